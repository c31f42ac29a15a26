/*
 * Lets the user review periods with unknown status for one driver and mark each one as available
 * with or without activity. Construction loads the user and highlights days that already hold one
 * of those two statuses. Picking dates, or the loaded command, runs SetActivities, which loads the
 * range, reduces it through BuildValidateActivities to one new Activity per unknown period with
 * its duration, and fills Activities. Each item in Activities gets a PropertyChanged hook, and an
 * edit that sets TatArtID to one of the two availability statuses records the activity in
 * _changedActivities. Save calls Update on each recorded activity and closes; it is enabled only
 * when something was recorded.
 */
using NLog;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using TachiFox.Properties;
using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using vhCalendar;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData
{
    public class ValidateActivityViewData : BaseViewData
    {
        #region CommandFields
        private RelayCommand _saveCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _loadedEvent;
        #endregion CommandFields

        #region PrivateFields
        private DateTime _selectedStartDate = DateTime.Now;
        private DateTime _selectedEndDate = DateTime.Now;
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created lazily by the Activities getter, which also attaches the collection-changed
        /// handler.
        /// </summary>
        private ObservableCollection<Activity> _activities;
        /// <summary>
        /// Holds each edited activity at most once; Save writes exactly these.
        /// </summary>
        private ObservableCollection<Activity> _changedActivities;
        private User _user;
        private ReportTime _reportTime;
        private ObservableCollection<DateRangeHelper> _highlightedDates;
        #endregion PrivateFields

        #region CTOR

        /// <summary>
        /// Design-Time-CTOR
        /// </summary>
        public ValidateActivityViewData()
        {

        }
        /// <summary>
        /// If _user ends up null, both SetHighlightedDates and SetActivities do nothing.
        /// </summary>
        public ValidateActivityViewData(int userID, ReportTime reportTime)
        {
            _user = User.LoadUserById(userID);
            _reportTime = reportTime;
            _changedActivities = new ObservableCollection<Activity>();
            SetHighlightedDates();
        }
        public ValidateActivityViewData(User user, ReportTime reportTime)
        {
            _user = user;
            _reportTime = reportTime;
            _changedActivities = new ObservableCollection<Activity>();
            SetHighlightedDates();
        }

        #endregion CTOR

        #region Properties
        public DateTime SelectedStartDate
        {
            get
            {
                return _selectedStartDate;
            }
            set
            {
                // The equality check ends the chain when the two validation methods set each
                // other's date; moving start past end queries twice, once from each setter.
                if (_selectedStartDate == value) return;
                _selectedStartDate = value;
				ValidateSelectedStartDate();
                OnPropertyChanged("SelectedStartDate");
                SetActivities();
            }
        }

        public DateTime SelectedEndDate
        {
            get
            {
                return _selectedEndDate;
            }
            set
            {
                if (_selectedEndDate == value) return;
                _selectedEndDate = value;
				ValidateSelectedEndDate();
                OnPropertyChanged("SelectedEndDate");
                SetActivities();
            }
        }
        public String InfoTextTop
        {
            get
            {
                return Resources.SelectDatesForActivityList;
            }
        }
        /// <summary>
        /// Every add and remove on this collection passes through OnActivityCollectionChanged.
        /// </summary>
        public ObservableCollection<Activity> Activities
        {
            get
            {
                if (_activities == null)
                {
                    _activities = new ObservableCollection<Activity>();
                    _activities.CollectionChanged += OnActivityCollectionChanged;
                }
                return _activities;
            }
        }

        public ObservableCollection<DateRangeHelper> HighlightedDates
        {
            get
            {
                return _highlightedDates;
            }
            set
            {
                if (_highlightedDates == value)
                    return;
                _highlightedDates = value;
                OnPropertyChanged("HighlightedDates");
            }
        }
        #endregion Properties

        #region Eventhandling
        /// <summary>
        /// Hooks added activities and unhooks removed ones, so edits are tracked only for listed
        /// items.
        /// </summary>
        private void OnActivityCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (Activity activity in e.NewItems)
                {
                    activity.PropertyChanged += OnActivityPropertyChanged;
                }
            }
            if (e.OldItems != null && e.OldItems.Count != 0)
            {
                foreach (Activity activity in e.OldItems)
                {
                    activity.PropertyChanged -= OnActivityPropertyChanged;
                }
            }
        }
        /// <summary>
        /// Removing before any re-add keeps one entry per activity however often the handler runs.
        /// Only the two availability statuses are recorded; an activity changed to any other status
        /// drops out of the list. CopyState is 1 for available without activity and 0 for available
        /// with activity.
        /// </summary>
        private void OnActivityPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            Activity activity = (Activity)sender;
            if (activity == null)
                return;
            if (_changedActivities.Contains(activity))
            {
                _changedActivities.Remove(activity);
            }
            if (activity.TatArtID == (Int32)ActivityStatus.AvailableWithoutActivity)
            {
                activity.CopyState = 1;
                activity.TatArtID = (Int32)ActivityStatus.AvailableWithoutActivity;
                activity.TatArt = ActivityStatus.AvailableWithoutActivity;
                _changedActivities.Add(activity);
            }
            else if (activity.TatArtID == (Int32)ActivityStatus.AvailableWithActivity)
            {
                activity.CopyState = 0;
                activity.TatArtID = (Int32)ActivityStatus.AvailableWithActivity;
                activity.TatArt = ActivityStatus.AvailableWithActivity;
                _changedActivities.Add(activity);
            }
        }
        #endregion Eventhandling

        #region CommandProperties
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    _cancelCommand = new RelayCommand(param => Cancel());
                }
                return _cancelCommand;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(param => Save()
                        , param => this.CanSave
                        );
                }
                return _saveCommand;
            }
        }

        public ICommand LoadedEvent
        {
            get
            {
                if (_loadedEvent == null)
                {
                    _loadedEvent = new RelayCommand(param => SetActivities());
                }
                return _loadedEvent;
            }
        }

        /// <summary>
        /// True once at least one activity has been set to an availability status.
        /// </summary>
        public Boolean CanSave
        {
            get
            {
                return _changedActivities.Count > 0;
            }
        }
        #endregion CommandProperties

        #region Private Methods
        /// <summary>
        /// Highlights days holding at least one activity with either availability status. A null
        /// user leaves HighlightedDates unchanged; no activities publishes an empty collection.
        /// </summary>
        private void SetHighlightedDates()
        {
            var highlightedDates = new ObservableCollection<DateRangeHelper>();
            if (_user == null)
                return;
            ActivityCollection activities = Activity.LoadActivities(_user.ID, _reportTime);
            if (activities == null || activities.Count() == 0)
            {
                HighlightedDates = highlightedDates;
                return;
            }
            var dayGroups = from Activity activity in activities
                      where (activity.TatArtID == (Int32)ActivityStatus.AvailableWithActivity || activity.TatArtID == (Int32)ActivityStatus.AvailableWithoutActivity)
                      group activity by activity.Zeit.Date into grp
                      select grp;
            foreach (var item in dayGroups)
            {
                highlightedDates.Add(new DateRangeHelper(item.Key.Date));
            }
            // Ein Abrugpunkt um einen Trigger zu wecken.
            HighlightedDates = highlightedDates;
        }

        #endregion Private Methods

        #region Public Methods
        /// <summary>
        /// Writes each recorded activity through Update, then closes.
        /// </summary>
        public void Save()
        {
            foreach (Activity activity in _changedActivities)
            {
                activity.Update();
            }
            Close();
        }
        public void Cancel()
        {
            // Asks before closing when there are edits or listed activities; any answer other than
            // Yes keeps the dialog open.
            if (_changedActivities.Count > 0 || _activities.Count > 0)
            {
                var result = WPFMessageBox.Show(String.Format(Resources.Window_Title_Program, Resources.Extra_ValidateActivities), Resources.MsgCancel, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question);
                if (result == WPFMessageBoxResult.Yes)
                {
                    logger.Info("Cancellation of 'Fahrerdaten validieren'. Process terminated by user.");
                    Close();
                }
                return;
            }
            Close();
        }
        #endregion Public Methods

        /// <summary>
        /// Replaces the list contents with the reduced periods for the selected range.
        /// </summary>
        private void SetActivities()
        {
            if (_user == null)
                return;
            ActivityCollection activitiesColl = Activity.LoadActivities(_user.ID, _reportTime, SelectedStartDate, SelectedEndDate, false, false, false);
            if (Activities != null && Activities.Count > 0)
            {
                Activities.Clear();
            }

            activitiesColl = BuildValidateActivities(activitiesColl);
            foreach (Activity activity in activitiesColl)
            {
                Activities.Add(activity);
            }
        }
        /// <summary>
        /// First pass: each activity whose original status is unknown is taken, plus the next one
        /// if its current status is unknown (that index is then skipped), plus the following one
        /// with a known original status as the end point. Second pass: every unknown entry becomes
        /// a new Activity whose Delta runs to the next collected entry. Exceptions are logged and
        /// rethrown.
        /// </summary>
        private static ActivityCollection BuildValidateActivities(ActivityCollection activities)
        {
            var validateColl = new ActivityCollection();
            try
            {
                if (activities == null)
                    return null;
                var sortActivitiesColl = new ActivityCollection();
                for (int i = 0; i < activities.Count(); i++)
                {
                    var activity = activities.ElementAt(i);
                    if (activity.TatArtOrgin == ActivityStatus.PeriodWithUnknownStatus && activity.Zeit != default(DateTime))
                    {
                        sortActivitiesColl.Add(activity);

                        // Falls das letzte Element in der Sammlung ist wird die Schleife beendet
                        if ((i + 1) >= activities.Count())
                            continue;

                        var activityNext = activities.ElementAt(i + 1);
                        if (activityNext.TatArt == ActivityStatus.PeriodWithUnknownStatus && activityNext.Zeit != default(DateTime))
                        {
                            sortActivitiesColl.Add(activityNext);
                            // Wenn dies beiden Einträge schon untersucht worden
                            // dann kann weiter gemacht werden, ansonst nicht.
                            i++;
                        }
                        // Falls das letzte Element in der Sammlung ist wird die Schleife beendet
                        if ((i + 1) >= activities.Count())
                            continue;

                        activityNext = activities.ElementAt(i + 1);
                        if (activityNext.TatArtOrgin != ActivityStatus.PeriodWithUnknownStatus && activityNext.Zeit != default(DateTime) && (i + 1) < activities.Count())
                        {
                            sortActivitiesColl.Add(activityNext);
                        }
                    }
                }

                // Alte Methode, löscht alles bis auf PeriodWithUnknownStatus.
                for (int i = 0; i < sortActivitiesColl.Count(); i++)
                {
                    var activity = sortActivitiesColl.ElementAt(i);
                    if (activity.TatArtOrgin == ActivityStatus.PeriodWithUnknownStatus && activity.Zeit != default(DateTime))
                    {
                        var act = new Activity();
                        act.TatArtID = activity.TatArtID;
                        act.RecID = activity.RecID;
                        act.Zeit = activity.Zeit;
                        // Example: unknown at 08:00 and the next entry at 09:30 the same day gives
                        // a Delta of 1:30; if the next entry is on another day, Delta keeps its
                        // default.
                        if (i + 1 < sortActivitiesColl.Count())
                        {
                            var nextActivity = sortActivitiesColl.ElementAt(i + 1);
                            if (activity.Zeit.Date == nextActivity.Zeit.Date)
                                act.Delta = nextActivity.Zeit.TimeOfDay.Subtract(activity.Zeit.TimeOfDay);
                        }
                        else
                        {
                            // The last entry runs to midnight: 22:15 gives the next midnight minus
                            // 22:15, whose TimeOfDay is 1:45. An entry at exactly 00:00 gives a
                            // Delta of zero, not a full day.
                            var days = activity.Zeit.Date.AddDays(1);
                            var dayToMidnight = days.Subtract(activity.Zeit.TimeOfDay);
                            act.Delta = dayToMidnight.TimeOfDay;
                        }
                        act.TatArtOrgin = ActivityStatus.PeriodWithUnknownStatus;
                        act.TatArt = activity.TatArt;
                        // KStat is inverted: 0 becomes 1, and any non-zero value becomes 0.
                        if (activity.KStat == 0)
                            act.KStat = 1;
                        else
                            act.KStat = 0;
                        validateColl.Add(act);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw ex;
            }
            return validateColl;
        }
        /// <summary>
        /// Example: with end 5 May, setting start to 10 May moves end to 10 May through its setter
        /// before the start setter reloads the activities.
        /// </summary>
        private void ValidateSelectedStartDate()
        {
            if (SelectedStartDate > SelectedEndDate)
            {
                SelectedEndDate = SelectedStartDate;
            }
        }

        private void ValidateSelectedEndDate()
        {
            if (SelectedEndDate < SelectedStartDate)
            {
                SelectedStartDate = SelectedEndDate;
            }
        }
    }
}
