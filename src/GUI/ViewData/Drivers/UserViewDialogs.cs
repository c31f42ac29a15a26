/*
 * Shows the driver selection dialog modally over a list of driver items and returns the drivers
 * the user checked, or no selection when the dialog ends with No.
 */
using System.Collections.Generic;
using TachiFox.GUI.View.Drivers;
using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.ViewData.List;
using TachiFox.GUI.ViewData.UserControlData;
using WPFControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace TachiFox.GUI.ViewData.Drivers
{
    /// <summary>
    /// Class for using CbxDriverListItems to maintain driver data.
    /// </summary>
    internal sealed class UserViewDialogs
    {
        /// <summary>
        /// Returns the checked items after a Yes. After a No with a non-empty selection it returns
        /// null, while an empty selection comes back as it was. max and current fill the
        /// placeholders of the top text.
        /// </summary>
        public static List<CbxDriverListItem> ShowLicenceInfo(string windowTitle, List<CbxDriverListItem> items, int max, int current)
        {
            CheckBoxListData<CbxDriverListItem> ctx = new CheckBoxListData<CbxDriverListItem>(items);
            ManageDriverViewData dlgCtx = new ManageDriverViewData();

            ctx.IsColToDataVisible = false;
            ctx.IsColLastActivityVisible = false;

            ManageDriverWindow dlg = new ManageDriverWindow();
            dlgCtx = ManageDriverViewData.Create(windowTitle, string.Format(Properties.Resx.TFPro.TFProUIStrings.LicenceInfo_NewDriver, max, current), ctx, Properties.Resx.TFPro.TFProUIStrings.QuestReadData);
            // Wiring RequestClose before ShowDialog lets Save and Cancel close the window.
            dlgCtx.RequestClose += dlg.Close;
            dlg.DataContext = dlgCtx;

            dlg.ShowDialog();

            if (dlgCtx.DialogResult == WPFMessageBoxResult.No)
            {
                if (dlgCtx.SelectedItems != null && dlgCtx.SelectedItems.Count > 0)
                {
                    dlgCtx.SelectedItems = null;
                }
            }


            return dlgCtx.SelectedItems;     // take all for all Drivers in Driver card
        }
 
    }
}
