/*
 * Loads a user's activities, sorts them, works out how long each one lasts and sums those
 * durations per day and activity type into ActivityOverview entries. These entries back a
 * date-filtered list and a set of highlighted calendar dates. The two-argument constructor drives
 * the pipeline: SetActivities fills Activities, PrepareActivities computes durations,
 * PrepareCompactList builds CompactOverview, and setting SelectedStartDate runs SetActivityFilter
 * to fill FilteredCompactOverview. Selecting an overview copies its day into SelectedNeutralDate,
 * and the overridden OnPropertyChanged then recomputes DateNotExistsAlready and CanDelete for that
 * day. Create, edit and delete go through lazily built commands, and editing is handed on through
 * the BtnEditItemClicked event.
 */
namespace TachiFox.GUI.ViewData.UserControlData
{
	#region using

	using System;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Windows.Input;
	using System.Windows.Media.Imaging;

	using TachiFox.Properties;

	using TachiFoxLib;
	using TachiFoxLib.Models;
	using static TachiFoxLib.Models.Base;

	using vhCalendar;

	using WPFControls;
	#endregion

    /// <summary>
    /// Zuständig für die EventOverview
    /// </summary>
    internal class EventOverviewViewData : BaseViewData
    {
        #region FIELDS

        private ObservableCollection<Activity> _activities;
        private User _user;
        private ReportTime _reportTime;
	    private ActivityOverview _selectedActOverview;

	    /// <summary>
	    /// Both range ends start at construction time including the time of day, so the filter
	    /// bounds are not midnight values.
	    /// </summary>
	    private DateTime _selectedStartDate = DateTime.Now;
	    private DateTime _selectedEndDate = DateTime.Now;
	    private bool _dateNotExistsAlready;
	    /// <summary>
	    /// Holds one entry per calendar day that has activities; FilteredCompactOverview holds the
	    /// entries of this collection whose day falls inside the selected range.
	    /// </summary>
	    private Collection<ActivityOverview> _compactOverview = new Collection<ActivityOverview>();

	    private BitmapImage _imageMagGlass;
        private BitmapImage _imageWork;
        private BitmapImage _imageDrive;
        private BitmapImage _imageStandby;
        private BitmapImage _imageRelax;

	    private DateTime _selectedNeutralDate;
        private ObservableCollection<DateRangeHelper> _highlightedDates;
        private RelayCommand _editCommand;
        private RelayCommand _createNewCommand;
	    private RelayCommand _deleteCommand;
	    private bool _canDelete;

	    private ObservableCollection<ActivityOverview> _filteredCompactOverview;


        /// <summary>
        /// Raised with the ActivityOverview to edit as sender, after EditDay has filled in its user
        /// and report time.
        /// </summary>
        public event BtnEditItemClickedHandler BtnEditItemClicked;
        #endregion

        #region CONSTRUCTOR
        public EventOverviewViewData()
        {
	    }

	    /// <summary>
	    /// Order matters: the user and report time must be set before SetActivities loads data, and
	    /// SetHighlightedDates reads CompactOverview, which exists only once SetActivities has
	    /// built it.
	    /// </summary>
	    public EventOverviewViewData(int userID, ReportTime reportTime)
	    {
            _user = User.LoadUserById(userID);
	        _reportTime = reportTime;

            SetActivities();
            SetHighlightedDates();
	    }

	    #endregion


        /// <summary>
        /// Each command is created on first access and reused afterwards; the parameter is cast
        /// with as, so anything that is not an ActivityOverview reaches EditDay as null.
        /// </summary>
        public ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                    _editCommand = new RelayCommand(param => this.EditDay(param as ActivityOverview));

                return _editCommand;
            }
        }

        public ICommand CreateNewCommand
        {
            get
            {
                if (_createNewCommand == null)
                    _createNewCommand = new RelayCommand(param => this.CreateNew());

                return _createNewCommand;
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                    _deleteCommand = new RelayCommand(param => Delete(), param => this.CanDelete);

                return _deleteCommand;
            }
        }


        /// <summary>
        /// Kept up to date by OnPropertyChanged whenever SelectedNeutralDate or HighlightedDates
        /// changes.
        /// </summary>
        private bool CanDelete
        {
            get => _canDelete;
            set
            {
                if (_canDelete != value)
                {
                    _canDelete = value;
                    OnPropertyChanged(nameof(CanDelete));
                }
            }
        }


        /// <summary>
        /// Asks for confirmation, then removes every activity of SelectedNeutralDate, drops that
        /// day from CompactOverview and rebuilds the filtered list and highlights. The cursor shows
        /// a wait state until the finally block resets it.
        /// </summary>
        private void Delete()
        {
            try
            {
                var msgBoxResult = WPFMessageBox.Show(Resources.Activities, Resources.SureToDeleteDay, string.Empty, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question);
                if (msgBoxResult == WPFMessageBoxResult.No) return;

                Mouse.OverrideCursor = Cursors.Wait;

                // Activities are matched by their day only, so SelectedNeutralDate must hold a
                // midnight value, as set from an overview's Date.
                var result = Activities.Where(act => act.Zeit.Date == SelectedNeutralDate);
                var itemsToRemove = result.ToList();

                // The old position is taken before the lists are rebuilt, so a neighbour can be
                // selected afterwards.
                int oldIndex = FilteredCompactOverview.IndexOf(SelectedActivityOverview);


                foreach (var actItem in itemsToRemove)
                {
                    // Only activities in the HasDeleted state are removed from the list and
                    // deleted from storage; any other state stops the loop with
                    // NotSupportedException.
                    if (actItem.CopyState == RecordState.HasDeleted)
                    {
                        Activities.Remove(actItem);
                        actItem.Delete();
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                }


                // Remove Entry in CompactOverview
                foreach (var compactOverviewItem in CompactOverview)
                {
                    if (compactOverviewItem.Date == SelectedNeutralDate)
                    {
                        CompactOverview.Remove(compactOverviewItem);
                        // The break is required: removing from the collection inside its own
                        // foreach would make the next iteration throw.
                        break;
                    }
                }

                SetActivityFilter();

                // Replacing HighlightedDates raises a property change, which recomputes CanDelete
                // for the now empty day.
                SetHighlightedDates();

                if (FilteredCompactOverview.Count >= 1)
                {
                    // Selects the entry just before the old position. For example, with oldIndex 3
                    // and five remaining entries, index 2 is selected; with oldIndex 0 or a
                    // position past the end, the first entry is selected.
                    if (oldIndex > 0 && oldIndex < FilteredCompactOverview.Count)
                    {
                        SelectedActivityOverview = FilteredCompactOverview[oldIndex-1];
                    }
                    else
                    {
                        SelectedActivityOverview = FilteredCompactOverview[0];
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Inserts a Rest activity at midnight of the selected day, saves it and opens it for
        /// editing.
        /// </summary>
        private void CreateNew()
	    {
	        var insertNewActivity = new Activity
	        {
	            Zeit = SelectedNeutralDate.Date,
                CopyState = RecordState.HasDeleted,
                TatArtID = (int)ActivityStatus.Rest,
                FK_UserID = _user.ID,
                TimeFormat = _reportTime
	        };

            Activities.Add(insertNewActivity);

	        // Re-sorting by time places the new midnight activity before any other activity of the
	        // same day, so its index tells which neighbours it has.
	        Activities = Activities.OrderBy(act => act.Zeit).ToObservableCollection();

            int index = Activities.IndexOf(insertNewActivity);
        

            // The ImportID is copied from the next activity in time order, or from the previous
            // one when the new activity is last. If it is the only activity, no ImportID is
            // copied.
            if (index + 1 < Activities.Count)
            {
                insertNewActivity.ImportID = Activities[index + 1].ImportID;
            }
            else if (index + 1 >= Activities.Count && index > 0)
            {
                insertNewActivity.ImportID = Activities[index - 1].ImportID;
            }
            else if (index < 0)
            {
                throw new NotSupportedException();
            }

	        insertNewActivity.Datum = SelectedNeutralDate.Date;
	        insertNewActivity.LastModified = DateTime.Now;

            insertNewActivity.SaveNewActivity();


	        // Only the day, user and report time are set on this overview; its duration totals
	        // stay zero.
	        ActivityOverview newActivityOverview = new ActivityOverview();
	        newActivityOverview.CurrentUser = _user;
	        newActivityOverview.Date = insertNewActivity.Zeit;
	        newActivityOverview.ReportTime = _reportTime;

	        EditDay(newActivityOverview);
	    }

        /// <summary>
        /// Fills in the current user and report time, then hands the overview to the
        /// BtnEditItemClicked subscribers. A null overview is ignored.
        /// </summary>
        private void EditDay(ActivityOverview actOverview)
        {
            if (actOverview == null)
            {
                return;
            }

            actOverview.CurrentUser = _user;
            actOverview.ReportTime = _reportTime;

            // Copying the delegate to a local first means a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            var handler = BtnEditItemClicked;
            handler?.Invoke(actOverview, new EventArgs());
        }

	    public bool DateNotExistsAlready
	    {
		    get => _dateNotExistsAlready;
			set
	        {
		        if (_dateNotExistsAlready != value)
		        {
			        _dateNotExistsAlready = value;
					OnPropertyChanged(nameof(DateNotExistsAlready));
				}
	        }
		}

	    #region PROPERTIES & FIELDS

	    public BitmapImage ImageMagGlass
	    {
		    get
		    {
			    // The image is converted once and cached; the other image properties below use the
			    // same lazy pattern.
			    _imageMagGlass ??= Resources.magnifyGlass.ToBitmapImage();
			    return _imageMagGlass;
		    }
	    }

	    public BitmapImage ImageWork
	    {
	        get
	        {
	            if (_imageWork == null)
	                _imageWork = Resources.Arbeit.ToBitmapImage();
	            return _imageWork;
	        }
	    }

	    public BitmapImage ImageDrive
	    {
	        get
	        {
	            if (_imageDrive == null)
	                _imageDrive = Resources.Lenken.ToBitmapImage();
	            return _imageDrive;
	        }
	    }

	    public BitmapImage ImageStandby
	    {
	        get
	        {
	            if (_imageStandby == null)
	                _imageStandby = Resources.Bereitschaft.ToBitmapImage();
	            return _imageStandby;
	        }
	    }

	    public BitmapImage ImageRelax
	    {
	        get
	        {
	            if (_imageRelax == null)
	                _imageRelax = Resources.Ruhe.ToBitmapImage();
	            return _imageRelax;
	        }
	    }

	    public DateTime SelectedNeutralDate
	    {
	        get => _selectedNeutralDate;
	        set
	        {
	            if (_selectedNeutralDate != value)
	            {
	                _selectedNeutralDate = value;
	                OnPropertyChanged(nameof(SelectedNeutralDate));
	            }
	        }
	    }

	    public DateTime SelectedStartDate
	    {
	        get => _selectedStartDate;
	        set
	        {
	            // Returning early on an equal value stops the validation below from recursing
	            // endlessly between start and end.
	            if (_selectedStartDate == value)
	            {
	                return;
	            }

	            _selectedStartDate = value;
	            // Validation may push SelectedEndDate along, which runs that setter and its own
	            // filter pass before this one finishes.
	            ValidateSelectedStartDate();
	            OnPropertyChanged(nameof(SelectedStartDate));

	            SetActivityFilter();
	        }
	    }

	    public DateTime SelectedEndDate
	    {
	        get => _selectedEndDate;
	        set
	        {
	            if (_selectedEndDate == value)
	            {
	                return;
	            }

	            _selectedEndDate = value;
	            ValidateSelectedEndDate();
	            OnPropertyChanged(nameof(SelectedEndDate));

	            SetActivityFilter();
	        }
	    }

	    public ActivityOverview SelectedActivityOverview
	    {
	        get => _selectedActOverview;
	        set
	        {
	            if (_selectedActOverview != value)
	            {
	                _selectedActOverview = value;
	                OnPropertyChanged(nameof(SelectedActivityOverview));
	            }
	        }
	    }

	    public string InfoTextTop => Resources.SelectDatesForActivityList;

	    #endregion
	    /// <summary>
	    /// These two properties convert their resource again on every read rather than caching it.
	    /// </summary>
	    public BitmapImage ImageDeleteSymbol => Properties.Resx.TFPro.TFProUIStrings.DeleteSymbol.ToBitmapImage();
	    public BitmapImage ImagePlusSymbol => Resources.plus.ToBitmapImage();

	    public ObservableCollection<Activity> Activities
	    {
	        get
	        {
	            if (_activities == null) 
	                _activities = new ObservableCollection<Activity>();

	            return _activities;
	        }
	        set
	        {
	            if (_activities != value)
	            {
	                _activities = value;
	                OnPropertyChanged(nameof(Activities));
	            }
	        }
	    }


	    /// <summary>
	    /// The set of dates that should be highlighted.
	    /// </summary>
	    public ObservableCollection<DateRangeHelper> HighlightedDates
	    {
	        get
	        {
	            if (_highlightedDates == null)
	            {
	                _highlightedDates = new ObservableCollection<DateRangeHelper>();
					// Forwards changes to the collection's contents as a HighlightedDates property
					// change, so the date-dependent flags are also recomputed on Add or Remove.
					_highlightedDates.CollectionChanged += HighlightedDates_CollectionChanged;
				}

	            return _highlightedDates;
	        }
	        set
	        {
	            if (_highlightedDates != value)
	            {
	                _highlightedDates = value;
	                OnPropertyChanged(nameof(HighlightedDates));
	            }
	        }
	    }
	    private void HighlightedDates_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
		    OnPropertyChanged(nameof(HighlightedDates));
	    }


	    /// <summary>
	    /// Returns true only when a date is selected, at least one activity is loaded and none of
	    /// the activities falls on the selected day. It returns false for an unset date (MinValue)
	    /// and for an empty list.
	    /// </summary>
	    private bool CheckIfDateNotExists()
	    {
		    if (SelectedNeutralDate == DateTime.MinValue)
			    return false;

		    if (Activities.Count <= 0)
			    return false;

		    if (Activities.Where(act => act.Zeit.Date == SelectedNeutralDate).Any())
			    return false;

		    return true;
	    }

		/// <summary>
		/// Central hook for derived state. A change of SelectedNeutralDate or HighlightedDates
		/// recomputes both flags, and a new SelectedActivityOverview copies its day into
		/// SelectedNeutralDate, which re-enters this method through that setter.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName)
	    {
		    if (propertyName == nameof(SelectedNeutralDate) || propertyName == nameof(HighlightedDates))
		    {
                DateNotExistsAlready = CheckIfDateNotExists();

                var activitiesOfDay = Activities.Where(act => act.Zeit.Date == SelectedNeutralDate);
                var importedActivitiesOfDay = activitiesOfDay.Where(act2 => act2.CopyState == RecordState.IsSafed || act2.CopyState == RecordState.NeedSave);

                // Deletion is allowed only when the day has at least one activity and none of them
                // is in the IsSafed or NeedSave state.
                CanDelete = importedActivitiesOfDay.ToList().IsNullOrEmpty() &&
                               activitiesOfDay.ToList().IsNullOrEmpty() == false;
            }

            if (propertyName == nameof(SelectedActivityOverview))
            {
                if (SelectedActivityOverview != null)
                {
                    SelectedNeutralDate = SelectedActivityOverview.Date;
                }
            }

            base.OnPropertyChanged(propertyName);
	    }

        #region METHODS FOR FILTERING THE ACTIVITY OVERVIEWS
        /// <summary>
        /// Clears and refills the filtered list in place, keeping CompactOverview order. Because
        /// overview dates are midnight values while the bounds carry a time, a start of now minus
        /// seven days at 14:00 excludes the day seven days back, and an end of now at 14:00
        /// includes today.
        /// </summary>
        private void SetActivityFilter()
	    {
	        FilteredCompactOverview.Clear();

	        foreach (ActivityOverview actOverview in CompactOverview)
            {
                if (DateTime.Compare(actOverview.Date, SelectedStartDate) >= 0 && DateTime.Compare(actOverview.Date, SelectedEndDate) <= 0)
                {
                    FilteredCompactOverview.Add(actOverview);
                }
            }
        }
        #endregion

        #region HIGHLIGHT DAYS HELPER METHODS
        private void SetHighlightedDates()
        {
            HighlightedDates = GetHighlightedDates();
        }

        /// <summary>
        /// Builds a new collection with one single-day DateRangeHelper per CompactOverview entry.
        /// </summary>
        private ObservableCollection<DateRangeHelper> GetHighlightedDates()
        {
            var dateRange = new ObservableCollection<DateRangeHelper>();

            foreach (ActivityOverview actOverview in CompactOverview)
            {
                dateRange.Add(new DateRangeHelper(actOverview.Date));
            }

            return dateRange;
        }
        #endregion

        #region Activities

        /// <summary>
        /// Does nothing without a loaded user. Otherwise it replaces the contents of Activities
        /// with every activity the loader returns for MinValue as the start date, then prepares
        /// durations and the daily list.
        /// </summary>
        private void SetActivities()
        {
            if (_user == null)
            {
                return;
            }

            var result = Activity.LoadActivities(_user.ID, _reportTime, DateTime.MinValue, false);

            if (Activities != null && Activities.Count > 0)
            {
                Activities.Clear();
            }

            foreach (var activity in result)
            {
                Activities.Add(activity);
            }

            PrepareActivities();

            // Setting the start one week back runs the setter, which applies the filter for the
            // first time.
            SelectedStartDate = DateTime.Now-TimeSpan.FromDays(1*7);
        }

        /// <summary>
        /// Sorts the activities and gives each one a Delta lasting until the next activity on the
        /// same day, or until the following midnight if it is the last of its day. For example,
        /// 08:00 and 10:30 on one day give 2:30 and 13:30.
        /// </summary>
        private void PrepareActivities()
        {
            Activities = Activities.OrderBy(activity => activity.Zeit).ToObservableCollection();

            for (int i = 0; i < Activities.Count; i++)
            {
                Activity tempLastAct;
                if (i + 1 >= Activities.Count)
                {
                    // The temporary Activity only supplies the next midnight as an end point; it
                    // is never added to the list.
                    tempLastAct = new Activity { Zeit = Activities[i].Zeit.Date.AddDays(1) };
                    Activities[i].Delta = tempLastAct.Zeit.Subtract(Activities[i].Zeit);
                }
                else if (Activities[i].Zeit.Date != Activities[i + 1].Zeit.Date)
                {
                    tempLastAct = new Activity { Zeit = Activities[i].Zeit.Date.AddDays(1) };
                    Activities[i].Delta = tempLastAct.Zeit.Subtract(Activities[i].Zeit);
                }
                else
                {
                    Activities[i].Delta = Activities[i + 1].Zeit.Subtract(Activities[i].Zeit);
                }
            }

            PrepareCompactList();
        }

        /// <summary>
        /// Groups activities by calendar day and sums each activity type's Delta into one
        /// ActivityOverview per day, in ascending day order because Activities is already sorted.
        /// </summary>
        private void PrepareCompactList()
        {
            CompactOverview.Clear();

            var result = Activities.GroupBy(activity => activity.Zeit.Date);

            foreach (var item in result)
            {
                var actOverview = new ActivityOverview();
                var collection = item.ToList();
                // The group comes from a sorted list, so its first element is the day's earliest
                // activity.
                var firstActivityItem = collection.FirstOrDefault();

                if (firstActivityItem != null)
                {
                    // The overview Date is the day (midnight); filtering and deletion compare
                    // against this value.
                    actOverview.Date = firstActivityItem.Zeit.Date;

                    // For local report time, a day that starts after midnight gets a synthetic,
                    // unsaveable activity from midnight to the first entry, carrying that entry's
                    // type. A first Drive at 02:00 therefore adds two hours of drive time.
                    if (_reportTime == ReportTime.Local)
                    {
                        if (firstActivityItem.Zeit != firstActivityItem.Zeit.Date)
                        {
                            // The synthetic activity goes into the group's copied list only, so
                            // Activities itself is unchanged.
                            collection.Add(new Activity
                            {
                                Zeit = firstActivityItem.Zeit.Date,
                                Delta = firstActivityItem.Zeit - firstActivityItem.Zeit.Date,
                                TatArt = firstActivityItem.TatArt,
                                TatArtID = firstActivityItem.TatArtID,
                                CopyState = RecordState.UnSaveable,
                                Comment = Resources.LocalTimeOffset
                            });
                        }
                    }
                }

                // Activity types other than the four checked here add nothing to the day's totals.
                foreach (Activity activity in collection)
                {
                    if (activity.TatArtID == (int)ActivityStatus.Rest)
                        actOverview.RelaxTime += activity.Delta;
                    if (activity.TatArtID == (int)ActivityStatus.StandBy)
                        actOverview.StandByTime += activity.Delta;
                    if (activity.TatArtID == (int)ActivityStatus.Work)
                        actOverview.WorkTime += activity.Delta;
                    if (activity.TatArtID == (int)ActivityStatus.Drive)
                        actOverview.DriveTime += activity.Delta;
                }

                CompactOverview.Add(actOverview);
            }
        }

        public Collection<ActivityOverview> CompactOverview
        {
	        get => _compactOverview;
	        set
	        {
		        if (_compactOverview != value)
		        {
			        _compactOverview = value;
			        OnPropertyChanged(nameof(CompactOverview));
		        }
	        }
        }

        public ObservableCollection<ActivityOverview> FilteredCompactOverview
        {
            get
            {
                _filteredCompactOverview ??= new ObservableCollection<ActivityOverview>();
                return _filteredCompactOverview;
            }
            set
            {
                if (_filteredCompactOverview != value)
                {
                    _filteredCompactOverview = value;
                    OnPropertyChanged(nameof(FilteredCompactOverview));
                }
            }
        }
        #endregion

        #region SelectionPeriod Validation Logic

        /// <summary>
        /// Raising the start above the end moves the end up to match. The end setter then finds the
        /// two equal and stops the back-and-forth.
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
        #endregion

        #region Delegates
        public delegate void BtnEditItemClickedHandler(object sender, EventArgs args);

        #endregion
    }

    /// <summary>
    /// Per-day totals of drive, work, standby and rest time, plus the user and report time needed
    /// to open the day for editing. Its setters raise no change notifications, and the string
    /// properties format each total through ToString24TimeFormat.
    /// </summary>
    public class ActivityOverview
	{
		#region FIELDS
		private TimeSpan _driveTime;
		private TimeSpan _workTime;
		private TimeSpan _standByTime;
		private TimeSpan _relaxTime;
		#endregion

		#region CONSTRUCTOR
		public ActivityOverview()
		{
			DriveTime = new TimeSpan();
			WorkTime = new TimeSpan();
			StandByTime = new TimeSpan();
			RelaxTime = new TimeSpan();
		}
		#endregion

		#region PROPERTIES & FIELDS
		public DateTime Date { get; set; }

		public TimeSpan DriveTime
		{
			get => _driveTime;
			set
			{
				if (_driveTime != value)
					_driveTime = value;
			}
		}

		public User CurrentUser { get; set; }
		public ReportTime ReportTime { get; set; }

		public TimeSpan WorkTime
		{
			get => _workTime;
			set
			{
				if (_workTime != value)
					_workTime = value;
			}
		}

		public TimeSpan StandByTime
		{
			get => _standByTime;
			set
			{
				if (_standByTime != value)
					_standByTime = value;
			}
		}

		public TimeSpan RelaxTime
		{
			get => _relaxTime;
			set
			{
				if (_relaxTime != value)
					_relaxTime = value;
			}
		}

		public string StringDriveTime => _driveTime.ToString24TimeFormat();
		public string StringWorkTime => _workTime.ToString24TimeFormat();
		public string StringStandByTime => _standByTime.ToString24TimeFormat();
		public string StringRelaxTime => _relaxTime.ToString24TimeFormat();
		#endregion
	}
}
