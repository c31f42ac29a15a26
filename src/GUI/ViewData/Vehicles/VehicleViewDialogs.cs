/*
 * Static helpers that build and show modal vehicle-related windows and hand back what the user
 * chose. The two list dialogs wrap the items in a CheckBoxListData, create a ManageVehicleViewData
 * through one of its Create overloads, show a ManageVehicleWindow modally and read the selection
 * after it closes. The other two helpers show card data or the backup-path form in a
 * StandardWindow.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Windows;
using TachiFox.GUI.View;
using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.View.Vehicles;
using TachiFox.GUI.ViewData.List;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFox.Properties.Resx.TFPro;
using TachiFoxLib.Models;
using WPFControls;

namespace TachiFox.GUI.ViewData.Vehicles
{
    /// <summary>
    /// Used to launch and set dialogs-windows with vehicle managing-tasks
    /// </summary>
    internal sealed class VehicleViewDialogs
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Opens the window in Licence mode, with the top text formatted from the maximum and
        /// stored vehicle counts. After a cancel, the selection is set to null, which the setter
        /// turns into an empty list; null is returned only when no selection was ever tracked.
        /// </summary>
        public static List<CbxVehicleListItem> ShowLicenceInfo(string windowTitle, List<CbxVehicleListItem> items, int storedVehicles, int maxNbrOfVehicles)
        {
            UserControlData.CheckBoxListData<CbxVehicleListItem> cbxDataContext = new UserControlData.CheckBoxListData<CbxVehicleListItem>(items);
            cbxDataContext.IsColLastActivityVisible = false;

            ManageVehicleWindow window = new ManageVehicleWindow();
            ManageVehicleViewData viewData = ManageVehicleViewData.Create(
                                                    windowTitle,
                                                    string.Format(TFProUIStrings.LicenceInfo_NewVehicle, maxNbrOfVehicles, storedVehicles),
                                                    cbxDataContext,
                                                    TFProUIStrings.QuestReadData,
                                                    storedVehicles, maxNbrOfVehicles, ManageVehicleViewData.FunctionMode.Licence);

            // Save and Cancel close through RequestClose, which ends the modal ShowDialog call
            // below.
            viewData.RequestClose += window.Close;
            window.DataContext = viewData;
            window.ShowDialog();

            if (viewData.DialogResult == WPFMessageBoxResult.No && viewData.SelectedItems != null)
            {
                viewData.SelectedItems = null;
            }

            return viewData.SelectedItems;
        }

        /// <summary>
        /// Shows card-data content modally and returns the DialogResult the content set before
        /// closing; null content throws ArgumentNullException before any window is created.
        /// </summary>
        private static WPFMessageBoxResult ShowDialog(string dialogTitle, BaseCardDataViewData content)
        {
            if (content == null)
            {
                logger.Trace("Content is null");
                throw new ArgumentNullException("Content is null");
            }

            StandardWindow standardWindow = new StandardWindow();
            CardDataView cardDataView = new CardDataView();

            content.RequestClose += standardWindow.Close;
            cardDataView.DataContext = content;
            standardWindow.Title = dialogTitle;
            standardWindow.MainGrid.Children.Clear();
            standardWindow.MainGrid.Children.Add(cardDataView);

            standardWindow.ShowDialog();

            return content.DialogResult;
        }

        /// <summary>
        /// Opens the import overview with the list partly read-only and the last-activity column
        /// shown; its Create overload leaves Mode at Overview. After a cancel with a non-empty
        /// selection, an empty list is returned instead of the selection.
        /// </summary>
        public static List<CbxVehicleListItem> ShowImportOverview(string windowTitle, List<CbxVehicleListItem> items, int storedVehicles, int maxNbrOfVehicles)
        {
            UserControlData.CheckBoxListData<CbxVehicleListItem> cbxDataContext = new UserControlData.CheckBoxListData<CbxVehicleListItem>(items);
            cbxDataContext.IsReadOnlyPartial = true;
            cbxDataContext.IsColLastActivityVisible = true;

            ManageVehicleWindow window = new ManageVehicleWindow();
            ManageVehicleViewData viewData = ManageVehicleViewData.Create(
                                                                        windowTitle,
                                                                        TFProUIStrings.VehicleImportOverviewTopText,
                                                                        cbxDataContext,
                                                                        TFProUIStrings.VehicleManagementBottomText);
            viewData.RequestClose += window.Close;
            window.DataContext = viewData;
            window.ShowDialog();

            if (viewData.DialogResult == WPFMessageBoxResult.No && viewData.SelectedItems != null && viewData.SelectedItems.Count > 0)
            {
                viewData.SelectedItems = null;
            }

            return viewData.SelectedItems;
        }

        public static bool ShowBackupPathWindow()
        {
            bool isInitialized = false;

            // UserStoragePath is cleared and then set from the UserBackupPath value in HKLM when
            // that value is present. The form receives this same Paths object, and its IsValid is
            // read once the dialog closes.
            Paths infoFilePath = new Paths(Properties.Resources.ProgramNameInternal);

            try
            {
                StandardWindow standardWindow = new StandardWindow();
                standardWindow.Title = string.Format(Properties.Resources.Window_Title_Program, Properties.Resx.TFPro.TFProUIStrings.BackupPath_Title);

                string userBackupPath = TachiFoxLib.RegistryProvider.GetValueFromHKLMSubKeyEntry(
                        "SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserBackupPath");

                infoFilePath.UserStoragePath = string.Empty;

                if (string.IsNullOrEmpty(userBackupPath) == false)
                {
                    infoFilePath.UserStoragePath = userBackupPath;
                }

                UserBackup content = new UserBackup();
                UserBackupViewData userBackup = new UserBackupViewData(infoFilePath);
                userBackup.RequestClose += standardWindow.Close;
                content.DataContext = userBackup;

                standardWindow.MainGrid.Children.Clear();
                standardWindow.MainGrid.Children.Add(content);
                standardWindow.ShowDialog();

                isInitialized = infoFilePath.IsValid;
            }
            catch (Exception exc)
            {
                isInitialized = false;
                logger.Error(exc);
            }

            return isInitialized;
        }
    }

    
}
