/*
 * Abstract view model behind a movement-report dialog. Derived classes supply the items,
 * radio-button choices, selected dates and commands, while this base holds the shared dialog flow.
 * Show checks HighlightedDates against the selected range and asks for confirmation when nothing
 * falls inside it. The dialog closes only with an OK result. Cancel asks for confirmation once a
 * report type has been chosen. The two date validators keep start no later than end by moving the
 * other date.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NLog;
using WPFControls;

using TachiFox.Models;
using TachiFox.GUI.ViewData.List;

using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using vhCalendar;

namespace TachiFox.GUI.ViewData.UserControlData.Report
{
    internal abstract class ReportMovementBaseViewData : BaseViewData
    {
        #region Enums

        /// <summary>
        /// The vehicle subclass stores these values in list item Tags and reads them back with
        /// Convert.ToByte, so each member's number must stay unique and fit in a byte.
        /// </summary>
        public enum ReportType : byte
        {
            VehicleIndependent = 1,
            VehicleDependent = 2,
            VehicleSpecific = 3,
            DriverIndependent = 4,
            DriverDependent = 5,
            DriverSpecific = 6,
            ExternalDriver = 7,
            ExternalRides = 8
        }

        #endregion Enums

        #region Members

        private static Logger logger = LogManager.GetCurrentClassLogger();

        private User _user;
        private bool _hasItems;

        #endregion Members

        #region Methods

        protected abstract void SetRadioButtonItems();
        protected abstract void SetItems();
        protected abstract void SetHighlightedDates();

        #endregion Methods

        #region Properties

        public bool HasItems
        {
            get { return _hasItems; }
            set
            {
                if (_hasItems == value) return;

                _hasItems = value;
                OnPropertyChanged("HasItems");
            }
        }

        public abstract List<ListBoxItem> RadioButtonListItems { get; set; }
        public abstract ListBoxItem SelectedRadioButton { get; set; }
        public abstract DateTime SelectedStartDate { get; set; }
        public abstract DateTime SelectedEndDate { get; set; }

        /// <summary>
        /// True only when some highlighted range lies wholly inside the selection. A range that
        /// starts before SelectedStartDate or ends after SelectedEndDate does not count, even if it
        /// overlaps. A null HighlightedDates gives false.
        /// </summary>
        public bool HasSelectedDateActivities
        {
            get { return HasCollectionActivities(SelectedStartDate, SelectedEndDate); }
        }

        public WPFMessageBoxResult DialogResult { get; set; }
        public ReportType SelectedReportType { get; protected set; }
        private ReportTime _reportTime = ReportTime.UTC;

        public String ComboBoxText { get; set; }
        public String RadioButtonListText { get; set; }
        public String Title { get; set; }
        public String InfoTextTop { get; set; }
        public ObservableCollection<DateRangeHelper> HighlightedDates { get; set; }
        public abstract Int32 SelectedItemIdx { get; set; }
        public abstract ComboBoxItem SelectedItemValue { get; set; }
        public abstract List<ComboBoxItem> Items { get; set; }

        #endregion Properties

        #region Commands

        public abstract ICommand CancelCommand { get; }
        public abstract ICommand ShowCommand { get; }
        public abstract Boolean CanShow { get; }

        #endregion Commands

        #region Constructors

        public ReportMovementBaseViewData()
        {
        }

        public ReportMovementBaseViewData(int userID, ReportTime reportTime)
        {
            this._user = User.LoadUserById(userID);
            this._reportTime = reportTime;

            // The abstract members run through virtual dispatch before any derived constructor
            // body, so a derived override sees only its field initializers here. Items is also
            // read before SetItems has filled it.
            this._hasItems = Items != null && Items.Count > 0;

            SetItems();
            SetRadioButtonItems();
        }

        public ReportMovementBaseViewData(User user, ReportTime reportTime)
        {
            this._user = user;
            this._reportTime = reportTime;

            this._hasItems = Items != null && Items.Count > 0;

            SetItems();
            SetRadioButtonItems();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Return true if we are having activities between the selected dates.
        /// </summary>
        /// <param name="startDate">first valid date</param>
        /// <param name="endDate">last valid date</param>
        /// <returns></returns>
        private Boolean HasCollectionActivities(DateTime startDate, DateTime endDate)
        {
            return HighlightedDates != null &&
                   HighlightedDates.Any(date => date.Start >= startDate && date.End <= endDate);
        }

        public void Show()
        {
            // OK is the default, so a selection with activities closes straight away; only the
            // no-activities path can turn it into Cancel.
            DialogResult = WPFMessageBoxResult.OK;

            if (!HasSelectedDateActivities)
            {
                // Yes in the prompt means create the report anyway and maps to OK; any other
                // answer maps to Cancel and leaves the dialog open.
                DialogResult = ShowNoActivitiesMsg() == WPFMessageBoxResult.Yes
                                    ? WPFMessageBoxResult.OK
                                    : WPFMessageBoxResult.Cancel;
            }

            if (DialogResult == WPFMessageBoxResult.OK)
            {
                Close();
            }
        }

        /// <summary>
        /// Displays a message box with a details prompt to create movement report
        /// between certain period.
        /// </summary>
        public WPFMessageBoxResult ShowNoActivitiesMsg()
        {
            // The prompt lists the selected range as short date strings in the current culture.
            var detail = new List<ListItem>()
            {
                new ListItem(Properties.Resources.From_Date, SelectedStartDate.ToShortDateString()),
                new ListItem(Properties.Resources.To_Date, SelectedEndDate.ToShortDateString())
            };
            var controlDateViewData = ControlDateViewData.Create(Properties.Resources.NoActivities_Database,
                                                   detail,
                                                   Properties.Resources.Report_NoActivities_CreateQuest,
                                                   Visibility.Visible,
                                                   Visibility.Visible,
                                                   Visibility.Collapsed,
                                                   WPFMessageBoxImage.Question);

            // Returns the button pressed in the shared dialog helper; Show compares it with Yes.
            return BaseViewData.ShowDialog(Title, controlDateViewData);
        }

        public void Cancel()
        {
            // With no report type chosen, the dialog closes at once with Cancel. Otherwise the
            // user must confirm with Yes, and any other answer returns early with DialogResult
            // unchanged.
            if (this.SelectedRadioButton != null)
            {
                WPFMessageBoxResult res = WPFMessageBox.Show(this.Title,
                                                    Properties.Resources.MsgCancel,
                                                    WPFMessageBoxButtons.YesNo,
                                                    WPFMessageBoxImage.Question);
                if (res != WPFMessageBoxResult.Yes)
                    return;
                
                logger.Info("Cancellation of Month Selection. Process terminated by user.");
                DialogResult = WPFMessageBoxResult.Cancel;
                Close();
            }
            else
            {
                DialogResult = WPFMessageBoxResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// Check if startdate is smaller than enddate.
        /// </summary>
        /// <returns></returns>
        protected void ValidateSelectedStartDate()
        {
            // Moves the end date up instead of rejecting the start. Example: setting start to the
            // 10th while end is the 5th makes end the 10th. In the vehicle subclass the end setter
            // then runs ValidateSelectedEndDate, which finds end equal to start and stops, so the
            // two validators do not loop.
            if (this.SelectedStartDate > this.SelectedEndDate)
            {
                this.SelectedEndDate = this.SelectedStartDate;
            }
        }

        /// <summary>
        /// Check if endDate is greater than startdate.
        /// </summary>
        /// <returns></returns>
        protected void ValidateSelectedEndDate()
        {
            // Mirror of the start rule: an end earlier than start pulls start down to it, so the
            // pair always ends with start no later than end.
            if (this.SelectedEndDate < this.SelectedStartDate)
            {
                this.SelectedStartDate = this.SelectedEndDate;
            }
        }

        #endregion Methods
    }
}
