/*
 * Abstract base for calendar dialogs that pick a date or a range. A change to SelectedDate raises
 * PropertyChanged, and the base's own handler turns that into a call to SetSelectedDate. There
 * each subclass derives StartDate and EndDate and refreshes HighlightedDates through
 * SetHighlightedDates. HasSelectedDateActivities checks the highlights against that range.
 * ShowNoActivitiesMsg lists the range with NoActivitiesQuest as a question dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TachiFox.GUI.ViewData.List;
using static TachiFoxLib.Models.Base;
using VehicleUnit = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;
using vhCalendar;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData {
    public abstract class SelectBaseViewData : BaseViewData {
        #region Felder

        private ObservableCollection<DateRangeHelper> _highlightedDates;

        #endregion

        #region Konstruktoren

        public SelectBaseViewData()
	{
	    _highlightedDates = null;
	    // The class listens to its own notifications so that any SelectedDate change, including
	    // one from binding, recomputes the range.
	    PropertyChanged += SelectBaseViewData_PropertyChanged;
	}

        #endregion

        #region Eigenschaften - Public

        public VehicleUnit.VIN CurrentVIN { get; set; }

        public DataContextType DataCtxType { get; set; }

        public bool HasSelectedDateActivities {
            // Computed on every read from the current StartDate, EndDate and highlights; it raises
            // no change notification of its own.
            get { return HasCollectionActivities(StartDate, EndDate); }
        }

        public string Title { get; set; }
	 
	private DateTime _selectedDate = DateTime.Now;
        public DateTime SelectedDate {
            get { return _selectedDate; }
            set {
                // Skipping equal values avoids a notification and therefore a needless
                // SetSelectedDate and highlight reload.
                if (_selectedDate == value) {
                    return;
                }

                _selectedDate = value;
                OnPropertyChanged("SelectedDate");
            }
        }

        public DateTime StartDate { get; protected set; }

        public DateTime EndDate { get; protected set; }

        public string InfoTextTop { get; set; }

        public string InfoTextBottom { get; set; }

        public string NoActivitiesQuest { get; set; }

        public ObservableCollection<DateRangeHelper> HighlightedDates {
            get { return _highlightedDates; }
            set {
                if (_highlightedDates == value) {
                    return;
                }

                _highlightedDates = value;
                OnPropertyChanged("HighlightedDates");
            }
        }

        protected List<DateTime> _replVehicleLimitDays = null;

        #endregion

        #region Methoden

        public abstract void SetSelectedDate();

        /// <summary>
        /// A range counts only if it lies wholly inside startDate–endDate. For example, the 3rd–5th
        /// of a month counts for a window of the 1st–31st, but a range ending on the next month's
        /// 2nd does not. Null or empty highlights give false.
        /// </summary>
        protected bool HasCollectionActivities(DateTime startDate, DateTime endDate) {
            if (HighlightedDates == null || HighlightedDates.Count == 0)
                return false;

            return HighlightedDates.Any(date => date.Start >= startDate && date.End <= endDate);
        }

        public abstract void SetHighlightedDates(DataContextType ctxType);

        /// <summary>
        /// Shows the current StartDate and EndDate as short dates with NoActivitiesQuest. It
        /// returns the user's answer from ShowDialog under Title.
        /// </summary>
        public WPFMessageBoxResult ShowNoActivitiesMsg() {
            List<ListItem> listItems = new List<ListItem>() {
                new ListItem(Properties.Resources.From_Date, StartDate.ToShortDateString()),
                new ListItem(Properties.Resources.To_Date, EndDate.ToShortDateString())
            };

            var data = ControlDateViewData.Create(
                Properties.Resources.NoActivities_Database,
                listItems,
                NoActivitiesQuest,
                System.Windows.Visibility.Visible,
                System.Windows.Visibility.Visible,
                System.Windows.Visibility.Collapsed,
                WPFMessageBoxImage.Question
            );

            return ShowDialog(Title, data);
        }
        
        #endregion

        #region Event Handler

        /// <summary>
        /// Reacts only to SelectedDate, so changes to other properties leave the range untouched.
        /// </summary>
        void SelectBaseViewData_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName == "SelectedDate") {
                SetSelectedDate();
            }
        }

        #endregion
    }
}
