/*
 * Provides the common base for view-data classes and static helpers that build and show modal WPF
 * dialogs. Most helpers fill a view-data object with resource strings and label/value rows, then
 * pass it to one of three window builders. Each builder creates a window, subscribes the window's
 * Close to the view data's RequestClose event, sets the view's DataContext and blocks in
 * ShowDialog. Card dialogs return the DialogResult left on the view data after the window closes,
 * while info dialogs return nothing. Subclasses close their window through Close and put cleanup
 * in OnDispose, which Dispose forwards to.
 */
using System;
using System.Collections.Generic;
using TachiFox.GUI.View;
using TachiFox.GUI.ViewData.List;
using System.Windows;
using System.Windows.Input;
using TachiFoxLib.Models;
using NLog;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFoxLib;
using TachiFox.Properties;


namespace TachiFox.GUI.ViewData
{
    /// <summary>
    /// BaseViewData
    /// </summary>
    public abstract class BaseViewData : Base, IDisposable
    {
        /// <summary>
        /// logger
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        #region enums
        /// <summary>
        /// Enum dataContext.
        /// </summary>
        public enum DataContextType
        {
            /// <summary>
            /// The values are explicit, so casting to or from int gives -1, 0 and 1.
            /// </summary>
            None = -1,
            Drivers = 0,
            Vehicles = 1,
        }

        /// <summary>
        /// Enum InfoImages.
        /// </summary>
        public enum InfoImage
        {
            SolmeniaLogo = 0,
            DortezaLogo = 1,
        }
        #endregion enums

        #region Events
        /// <summary>
        /// Raised by Close. The dialog builders below subscribe the hosting window's Close method
        /// here, so a view model can close its window without holding a reference to it.
        /// </summary>
        public event Action RequestClose;

        /// <summary>
        /// Close.
        /// </summary>
        public virtual void Close()
        {
            // With no subscriber the delegate is null, so this check keeps Close from throwing
            // when the view data is not hosted in a window.
            if (RequestClose != null)
            {
                RequestClose();
            }
        }
        #endregion Events

        #region Dialoge

        /// <summary>
        /// ShowSaveUserStoragePath
        /// </summary>
        /// <returns></returns>
        public static bool ShowSaveUserStoragePath()
        {
            // The method returns true at once when the storage path value is already in the
            // registry under HKLM. Otherwise it shows the storage dialog modally and reports
            // whether the Paths object ended up valid. Any exception is logged and turns into
            // false.
            bool result = false;

            try
            {
                // if reg.key UserStoragePath exist return true
                if (RegistryProvider.HasHKLMSubKeyEntryValue("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath"))
                    return true;

                // Clears any wait cursor set by the caller before the modal dialog appears.
                Mouse.OverrideCursor = null;

                // set view
                StandardWindow window = new StandardWindow();
                window.Title = string.Format(TachiFox.Properties.Resources.Window_Title_Program,
                    TachiFox.Properties.Resources.UserStorage_Title);

                View.UserControls.UserStorage view = new View.UserControls.UserStorage();

                // set viewData
                Paths paths = new Paths(TachiFox.Properties.Resources.ProgramNameInternal);
                // The view data gets the same Paths instance that is checked after the dialog
                // closes, so any change it makes is seen by the IsValid check below.
                UserControlData.UserStorageViewData viewData = new UserControlData.UserStorageViewData(paths);

                // wire events
                viewData.RequestClose += window.Close;

                // assign viewData to view
                view.DataContext = viewData;

                // add view to window
                window.MainGrid.Children.Clear();
                window.MainGrid.Children.Add(view);

                // ShowDialog blocks until the window closes, either by the user or by the view
                // data raising RequestClose.
                window.ShowDialog();

                result = paths.IsValid;
            }
            catch (Exception ex)
            {
                // Any failure, including one while building or showing the window, makes the
                // method report false.
                result = false;
                logger.Error<Exception>(ex);
            }

            return result;
        }

        /// <summary>
        /// ShowNewCardInfo.
        /// </summary>
        /// <param name="newUser">newUser</param>
        /// <param name="currentUser">currentUser</param>
        /// <returns>WPFMessageBoxResult</returns>
        public static WPFControls.WPFMessageBoxResult ShowNewCardInfo(TachiFoxLib.Models.User newUser,
            TachiFoxLib.Models.User currentUser)
        {
            // The message body is the yes-prompt text and the data-fusion text, separated by one
            // blank line, because the two NewLines end the first line and add an empty one.
            string msgText = TachiFox.Properties.Resources.Card_DataInfo_NewCard_Info_ClickYes + Environment.NewLine
                    + Environment.NewLine + TachiFox.Properties.Resources.Card_DataInfo_NewCard_Info_DataFusion;

            List<ListItem> infoItems = new List<ListItem>();
            // The rows are the new card number first and the current user's card number second.
            // Both users are dereferenced here, so neither may be null.
            infoItems.Add(new ListItem(TachiFox.Properties.Resources.Card_DataInfo_CardNoNew, newUser.CardNumber));
            infoItems.Add(new ListItem(TachiFox.Properties.Resources.Card_DataInfo_CardNoOwn, currentUser.CardNumber));

            NewCardDataViewData viewData = NewCardDataViewData.Create(
                TachiFox.Properties.Resources.Card_DataInfo_NewCard_TopInfo,
                infoItems,
                msgText,
                Visibility.Visible,
                Visibility.Visible,
                Visibility.Hidden,
                WPFControls.WPFMessageBoxImage.Question);
            
            // The title is the program title format filled with the read-card-data title. The
            // returned value is whatever DialogResult the view data holds once the window has
            // closed.
            return BaseViewData.ShowDialog(
                    String.Format(
                            TachiFox.Properties.Resources.Window_Title_Program,
                            TachiFox.Properties.Resources.Card_Title_ReadCardData
                        ),
                    viewData);
        }

        /// <summary>
        /// ShowCardDataInfo.
        /// </summary>
        /// <param name="user">user</param>
        /// <param name="import">import</param>
        /// <returns>WPFMessageBoxResult</returns>
        public static WPFControls.WPFMessageBoxResult ShowCardDataInfo(TachiFoxLib.Models.User user, Import import)
        {
            // Five label/value rows are built: the card number, the full name, then the reading
            // time and the first and last activity times taken from the import.
            List<ListItem> infoItems = new List<ListItem>();
            infoItems.Add(new ListItem(TachiFox.Properties.Resources.Card_DataInfo_CardNo, user.CardNumber));
            infoItems.Add(new ListItem(TachiFox.Properties.Resources.Card_DataInfo_FullName, user.CompleteName));
            infoItems.Add(new ListItem(TachiFox.Properties.Resources.Import, import.CardReadingDateTime));
            infoItems.Add(new ListItem(TachiFox.Properties.Resources.Card_DataInfo_FromDate, import.FirstActivityDateTime));
            infoItems.Add(new ListItem(TachiFox.Properties.Resources.Card_DataInfo_ToDate, import.LastActivityDateTime));

            // Null is passed as message text, so this dialog carries only the top info line and
            // the rows.
            CardDataViewData viewData = CardDataViewData.Create(
                    TachiFox.Properties.Resources.Card_DataInfo_TopInfo,
                    infoItems,
                    null,
                    Visibility.Visible,
                    Visibility.Visible,
                    Visibility.Hidden, WPFControls.WPFMessageBoxImage.Information);

            return BaseViewData.ShowDialog(
                String.Format(
                        TachiFox.Properties.Resources.Window_Title_Program,
                        TachiFox.Properties.Resources.Card_Title_ReadCardData
                    ),
                viewData);
        }

        /// <summary>
        /// ShowMaxUserInfo.
        /// </summary>
        /// <param name="storedUser">storedUser</param>
        /// <param name="maxNbrOfUser">maxNbrOfUser</param>
        /// <returns>WPFMessageBoxResult</returns>
        public static WPFControls.WPFMessageBoxResult ShowMaxUserInfo(int storedUser, int maxNbrOfUser)
        {
            // There is no top text and there are no rows, so the formatted message is the only
            // content. The maximum goes into placeholder {0} and the stored count into {1}. For
            // example, ShowMaxUserInfo(3, 10) fills {0} with 10 and {1} with 3.
            CardUserViewData viewData = CardUserViewData.Create(
                    String.Empty,
                    new List<ListItem>(),
                    string.Format(TachiFox.Properties.Resx.TFPro.TFProUIStrings.CardNewCard_Info_MaxUser, maxNbrOfUser, storedUser),
                    Visibility.Hidden,
                    Visibility.Hidden,
                    Visibility.Visible, WPFControls.WPFMessageBoxImage.Question);

            return BaseViewData.ShowDialog(
                String.Format(
                TachiFox.Properties.Resources.Window_Title_Program,
                TachiFox.Properties.Resources.Card_Title_ReadCardData
            ),
                viewData);
        }
        /// <summary>
        /// ShowDateControl.
        /// </summary>
        /// <returns>WPFMessageBoxResult</returns>
        public static WPFControls.WPFMessageBoxResult ShowDateControl()
        {
            string msgText = TachiFox.Properties.Resources.MsgDateControl;
            // Only the date part of the local time is used. It fills {0} as a short date string,
            // and the program name fills {1}.
            DateTime dt = DateTime.Now.Date;
            ControlDateViewData viewData = ControlDateViewData.Create(
                String.Format(msgText, dt.ToShortDateString(), TachiFox.Properties.Resources.ProgramName),
                new List<ListItem>(),
                String.Empty,
                Visibility.Visible,
                Visibility.Visible,
                Visibility.Collapsed,
                WPFControls.WPFMessageBoxImage.Information);

            return BaseViewData.ShowDialog(
                String.Format(
                        TachiFox.Properties.Resources.Window_Title_Program,
                        TachiFox.Properties.Resources.Init_Title_DateControl
                    ),
                viewData);
        }

        /// <summary>
        /// ShowSupportInfo
        /// </summary>
        public static void ShowSupportInfo()
        {
            string title = Resources.Support;

                // The first text part is the intro, a blank line, then the part-one text with the
                // program name filled in. The second part starts on a new line.
                string textPart1 = Resources.Support_Text_Intro + Environment.NewLine +
                    Environment.NewLine + String.Format(Resources.Support_Text_Part1, Common.Common.PROG_Name);

                string textPart2 = Environment.NewLine + Resources.Support_Text_Part2;

            // new Uri throws UriFormatException if the resource string is not an absolute URI, and
            // nothing in this method catches it.
            InfoViewData viewData = InfoViewData.Create(
                null,
                    textPart1,
                        textPart2,
                   Resources.Dorteza_UrlCaption,
                   Resources.Dorteza_Email_Support,
                   new Uri(Resources.Dorteza_NavigateUrl),
                   null,
                   null,
                   Visibility.Visible,
                   Visibility.Collapsed);

            BaseViewData.ShowHelpDialog(title, viewData);
        }

        /// <summary>
        /// Opens the company card dialog for the given chip number in a StandardDataWindow. The
        /// title is a fixed literal, not a resource string.
        /// </summary>
        public static void ShowNewCompanyCard(string chipIcNumber)
        {
            string title = "Neue Unternehmenskarte";

            ManageCompanyCardViewData companyCardViewData = new ManageCompanyCardViewData(chipIcNumber);

            BaseViewData.ShowNewCompanyCardDialog(title, companyCardViewData);            

        }
        
        /// <summary>
        /// ShowHelpInfo.
        /// </summary>
        public static void ShowHelpInfo()
        {
            string title = TachiFox.Properties.Resources.InfoText;
            
            string textPart1 = String.Format(TachiFox.Properties.Resources.CopyRightInfo, TachiFox.Properties.Resources.ProgramName);
            
            string textPart2 = String.Format(TachiFox.Properties.Resources.Help_Text_Info_Part1, TachiFox.Properties.Resources.ProgramName);

            // The storage path is read straight from HKLM and shown as is in the last detail row.
            string ustPath = RegistryProvider.GetValueFromHKLMSubKeyEntry(
                "SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath");

            // details
            List<ListItem> items = new List<ListItem>();
            items.Add(new ListItem(TachiFox.Properties.Resources.ProgramNameText, Common.Common.PROG_Name));
            items.Add(new ListItem(TachiFox.Properties.Resources.VersionText, "2.5.0"));
            items.Add(new ListItem(TachiFox.Properties.Resources.DatabaseVersionText, "02.02.04"));
            items.Add(new ListItem(TachiFox.Properties.Resources.UserStorage, ustPath));

            // viewData
            InfoViewData viewData = InfoViewData.Create(
                textPart1,
                textPart2,
                TachiFox.Properties.Resources.Help_Text_Info_Part2,
                TachiFox.Properties.Resources.Dorteza_UrlCaption,
                TachiFox.Properties.Resources.Solmenia_UrlCaption,
                new Uri(TachiFox.Properties.Resources.Dorteza_NavigateUrl),
                new Uri(TachiFox.Properties.Resources.Solmenia_NavigateUrl),
                items,
                Visibility.Visible);

            BaseViewData.ShowHelpDialog(title, viewData);
        }

        /// <summary>
        /// ShowDialog.
        /// </summary>
        /// <param name="dialogTitle">dialogTitle</param>
        /// <param name="content">content</param>
        /// <returns>WPFMessageBoxResult</returns>
        protected static WPFControls.WPFMessageBoxResult ShowDialog(string dialogTitle, UserControlData.BaseCardDataViewData content)
        {
            // A null content is rejected before any window is created.
            if (content == null)
                throw new ArgumentNullException("Content is null");

            StandardWindow window = new StandardWindow(); // new dialog box
            View.UserControls.CardDataView view = new View.UserControls.CardDataView(); // new user control dialog box content

            // wire events
            content.RequestClose += window.Close;
            view.DataContext = content; // associate viewData with user control

            // set display title
            window.Title = dialogTitle;

            window.MainGrid.Children.Clear();
            window.MainGrid.Children.Add(view); // add user control to window

            // Blocks until the window closes, whether it is closed by the user or through
            // RequestClose.
            window.ShowDialog();

            // The result is read after closing, so the view data must set DialogResult before
            // raising RequestClose for the caller to see the chosen answer.
            return content.DialogResult;
        }

        /// <summary>
        /// ShowHelpDialog.
        /// </summary>
        /// <param name="dialogTitle">dialogTitle</param>
        /// <param name="content">content</param>
        private static void ShowHelpDialog(string dialogTitle, BaseViewData content)
        {
            // This builder follows the same steps as ShowDialog, but it hosts InfoView, wraps the
            // title in the program title format and returns nothing.
            if (content == null)
                throw new ArgumentNullException("Content is null");

            StandardWindow window = new StandardWindow();
            View.UserControls.InfoView view = new View.UserControls.InfoView();

            // wire events
            content.RequestClose += window.Close;
            view.DataContext = content;

            // set display title
            window.Title = String.Format(TachiFox.Properties.Resources.Window_Title_Program, dialogTitle);

            window.MainGrid.Children.Clear();
            window.MainGrid.Children.Add(view);

            // Resets the cursor before the modal loop so a wait cursor left by the caller does not
            // stay over the dialog.
            Mouse.OverrideCursor = null;

            window.ShowDialog();
        }

        private static void ShowNewCompanyCardDialog(string dialogTitle, BaseViewData content)
        {
            if (content == null)
                throw new ArgumentNullException("Content is null");

            // The company card view is hosted in a StandardDataWindow instead of the
            // StandardWindow used by the other builders.
            StandardDataWindow window = new StandardDataWindow();
            View.UserControls.Card.ManageCompanyCardWindow view = new View.UserControls.Card.ManageCompanyCardWindow();

            // wire events
            content.RequestClose += window.Close;
            view.DataContext = content;

            // set display title
            window.Title = String.Format(TachiFox.Properties.Resources.Window_Title_Program, dialogTitle);

            window.MainGrid.Children.Clear();
            window.MainGrid.Children.Add(view);

            Mouse.OverrideCursor = null;

            window.ShowDialog();
        }

        #endregion Dialoge

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            // Dispose only forwards to OnDispose, where subclasses place their cleanup. It keeps
            // no flag, so each call reaches OnDispose again.
            OnDispose();
        }

        /// <summary>
        /// OnDispose.
        /// </summary>
        protected virtual void OnDispose()
        {
        }
    }
}
