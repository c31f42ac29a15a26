/*
 * Backs the editor for one special-day entry of a user. The SpecialDay model arrives through
 * UserControlDataContext, whose setter subscribes to the model's change notifications, fills in a
 * default duration and loads the owning user's name. Each later model change goes through
 * OnSpecialDayPropertyChanged, which marks the editor dirty, keeps dates, the full-day flag, times
 * and duration consistent, and recomputes which inputs can be edited. Save writes a multi-day
 * full-day range as one row per day sharing a series index, replacing any earlier row or series,
 * and writes a single day as one row. Delete removes the row or its whole series after a
 * confirmation and then closes the screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using TachiFox.Common;
using TachiFox.Properties;
using TachiFox.Properties.Resx.TFPro;
using TachiFoxLib;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Content.HolidayModel;
using TachiFoxLib.Models.Content.SpecialDayModel;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData
{
    /// <summary>
    /// UserControlDataContext: TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay
    /// </summary>
    class SpecialDayEditViewData : BaseManageViewData 
    {
        private bool IsNewEntry { get; set; }

        private RelayCommand _deleteCommand;
        
        /// <summary>
        /// Starts as the raw FullTimeWorkHours setting, a decimal hour count read with the
        /// invariant culture, and is replaced by its 24-hour formatted form once a context is
        /// bound; full-day entries with a zero duration receive the formatted value.
        /// </summary>
        string durationTime = SettingManager.Instance.Settings["FullTimeWorkHours"];

        private string _userName = string.Empty;

        private User _currentUser = null;

        private TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay _originalSpecialDay = null;

        /// <summary>
        /// Read once when the instance is created; it chooses German or French titles in
        /// SpecialDayTypeList.
        /// </summary>
        private readonly int _languageID = Common.Settings.Language;

        private bool _isDeletable = false;

        private bool _timeIsEditable = false;

        private bool _hasChanged = false;

        /// <summary>
        /// Hours parsed from the setting, e.g. "8.5" gives 8.5, which the context setter turns into
        /// a TimeSpan of 8 h 30 min before formatting.
        /// </summary>
        private double fullWorkTimeHours;

        private bool _canBeWholeDay = false;

        /// <summary>
        /// Midnight: full-day entries get it as both start and end time, and a start or end time
        /// equal to it does not clear the full-day flag.
        /// </summary>
        private TimeSpan _defaultTime = new TimeSpan(0, 0, 0);

        private List<SelectionItem<long, string>> _specialDayTypeList = null;

        public override object UserControlDataContext
        {
            get
            {
                return _userControlDataContext;
            }

            set
            {
                if (_userControlDataContext != value)
                {
                    _userControlDataContext = value;
                    // Raised before subscribing and under the UserControlDataContext name, so the
                    // handler resets HasChanged to false and computes DurationIsEditable and
                    // TimeIsEditable for the new entry.
                    OnSpecialDayPropertyChanged(value, new System.ComponentModel.PropertyChangedEventArgs("UserControlDataContext"));
                    ((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)_userControlDataContext).PropertyChanged += new PropertyChangedEventHandler(SpecialDayEditViewData_PropertyChanged);

                    // Loads the stored entries of the same user and keeps the one with this ID as
                    // the original; a new entry finds no match.
                    List<TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay> allWorkingHours = TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.Load(((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext).UserID);
                    IEnumerable<TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay> query = allWorkingHours.Where(specDay=>specDay.ID == ((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext).ID);

                    TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay workingHour = (TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay) UserControlDataContext;
                    // Times are editable only on active entries that do not span the whole day.
                    TimeIsEditable = workingHour.IsActive && !workingHour.IsFullDay;

                    // Equals compares full DateTime values, so matching date and time parts are
                    // needed to offer the whole-day option, and inactive entries never get it.
                    CanBeWholeDay = (workingHour.StartDate.Equals(workingHour.EndDate) && workingHour.IsActive);

                    if (!string.IsNullOrEmpty(durationTime))
                    {
                        fullWorkTimeHours = double.Parse(durationTime, CultureInfo.InvariantCulture);
                        durationTime = TimeSpan.FromHours(fullWorkTimeHours).ToString24TimeFormat();
                        // A zero duration is replaced by the full work time.
                        if (workingHour.DurationString == "00:00") workingHour.DurationString = durationTime;
                    }
                    if (workingHour.IsFullDay)
                    {
                        if (workingHour.DurationString == "00:00") workingHour.DurationString = SettingManager.Instance.Settings["FullTimeWorkHours"];
                    }

                    // Without a stored match, a snapshot of the current values serves as the
                    // original.
                    if (query.Any())
                    {
                        _originalSpecialDay = query.First();
                    }
                    else
                    {
                        _originalSpecialDay = new TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay()
                                                  {
                                                      Comment = ((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext).Comment,
                                                      DurationString = ((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext).DurationString,
                                                      StartDate = ((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext).StartDate,
                                                      StartTimeString = ((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext).StartTimeString,
                                                      EndDate = ((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext).EndDate,
                                                      EndTimeString = ((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext).EndTimeString,
                                                      HolidayID = ((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext).HolidayID,
                                                      IsFullDay = ((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext).IsFullDay
                                                  };
                    }

                    // UserID is cast to int for the lookup; the name is shown as "LastName,
                    // FirstName".
                    _currentUser = User.LoadUserById((int)((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext).UserID);
                    UserName = _currentUser.LastName + ", " + _currentUser.FirstName;
                }
            }
        }

        /// <summary>
        /// Routes every change raised by the bound model into the shared rule handler.
        /// </summary>
        void SpecialDayEditViewData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnSpecialDayPropertyChanged(sender,e);
        }

        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                }
            }
        }

        public bool IsDeletable
        {
            get
            {
                return _isDeletable;
            }
            set
            {
                if (_isDeletable != value)
                {
                    _isDeletable = value;
                    OnPropertyChanged("IsDeletable");
                }
            }
        }

        /// <summary>
        /// The as-cast gives null for anything that is not a SpecialDay; the object initializer
        /// runs the context setter before DisplayName is assigned.
        /// </summary>
        internal static SpecialDayEditViewData Create(string displayName, object userControlDataContext)
        {
            return new SpecialDayEditViewData()
                       {
                           UserControlDataContext = userControlDataContext as TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay,
                           DisplayName = displayName
                       };
        }

        public bool TimeIsEditable
        {
            get
            {
                return _timeIsEditable;
            }

            set
            {
                if (_timeIsEditable != value)
                {
                    _timeIsEditable = value;
                    OnPropertyChanged("TimeIsEditable");
                }
            }
        }

        /// <summary>
        /// Dirty flag read by CanSave; set on every model notification and reset only when a new
        /// context is bound. The setter raises the notification even when the value stays the same.
        /// </summary>
        private bool HasChanged
        {
            get
            {
                return _hasChanged;
            }
            set
            {
                 if(_hasChanged != value)
                    _hasChanged = value;
                OnPropertyChanged("HasChanged");
            }
        }

        /// <summary>
        /// Recomputed when the context is bound and on each IsFullDay change: true only for an
        /// active entry whose StartDate equals EndDate.
        /// </summary>
        public bool CanBeWholeDay
        {
            get
            {
                return _canBeWholeDay;
            }
            set
            {
                if (_canBeWholeDay != value)
                {
                    _canBeWholeDay = value;
                    OnPropertyChanged("CanBeWholeDay");
                }
            }
        }

        /// <summary>
        /// Built lazily and cached, but an empty result is not cached and is rebuilt on the next
        /// read; the filters read the current entry, so the context must be bound first.
        /// </summary>
        public List<SelectionItem<long, string>> SpecialDayTypeList
        {
            get
            {
                if (_specialDayTypeList != null && _specialDayTypeList.Count > 0)
                {
                    return _specialDayTypeList;
                }
                else
                {
                    _specialDayTypeList = new List<SelectionItem<long,string>>();
                    List<SpecialDayType> specialTypes = SpecialDayType.GetSpecialDayTypes();
                    string toolTip = string.Empty;

                    foreach (var item in specialTypes)
                    {
                        // The holiday type is offered only while the entry is inactive; choosing it
                        // makes the entry inactive, see the SpecialDayTypeID branch below.
                        if(item.ID == (long)SpecialDayTypes.Holiday && ((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext).IsActive)
                            continue;

                        // Work types appear only when they are already the entry's type, so an
                        // existing work entry keeps its selection while other entries cannot
                        // choose a work type.
                        if (item.IsWork && !(((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext).SpecialDayTypeID == item.ID))
                            continue;

                        // Types not relevant to the 26-week rule stay black with the not-relevant
                        // tooltip; relevant work types are blue, and relevant absences use the
                        // fixed colour parsed from the hex string.
                        Brush labelColor = Brushes.Black;
                        toolTip = TFProUIStrings.SpecialDayType_Tooltip_NotRelevant;

                        if (item.Is26WeekRelevant)
                        {
                            if (item.IsWork)
                            {
                                labelColor = Brushes.Blue; 
                                toolTip = TFProUIStrings.SpecialDayType_Tooltip_Work;
                            }
                            else
                            {
                                labelColor = (Brush)(new BrushConverter().ConvertFrom("#E61C24"));
                                toolTip = TFProUIStrings.SpecialDayType_Tooltip_Absence;
                            }
                        }

                        // German descriptions for the German UI language, French for any other.
                        _specialDayTypeList.Add(new SelectionItem<long, string>()
                                                    {
                                                        ID = item.ID,
                                                        Title = _languageID == (int)Base.Language.German ? item.DescriptionDE : item.DescriptionFR,
                                                        Background = labelColor , ToolTip = toolTip , IsSelected = false
                                                    });
                    }
                    return _specialDayTypeList;
                }
            }
        }

        /// <summary>
        /// Created once; it is enabled only while the entry is active, through CanDelete.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new RelayCommand(param => DeleteItem(), param => CanDelete);
                }
                return _deleteCommand;
            }
        }
        /// <summary>
        /// Asks OK/Cancel; on OK it removes the row or series and then closes the screen.
        /// </summary>
        private void DeleteItem()
        {
            WPFMessageBoxResult result = WPFMessageBox.Show(
                string.Format(Resources.Window_Title_Program, Resources.Delete),
                TFProUIStrings.SpecialDayMenuDeleteDayQuestion,
                WPFMessageBoxButtons.OKCancel, WPFMessageBoxImage.Question);

            if (result != WPFMessageBoxResult.OK) return;

            TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay day = (TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext;
            DeleteSpecialDay(day);
            goBack();
        }

        private bool CanDelete
        {
            get
            {
                return ((TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay) UserControlDataContext).IsActive;
            }
        }


        /// <summary>
        /// Saving needs an edit since binding, a valid model, an active entry (holiday-type entries
        /// are inactive) and a non-empty comment.
        /// </summary>
        public override bool CanSave
        {
            get
            {
                if (!HasChanged)
                    return false;

                TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay obj = (TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext;
                if (!obj.IsValid) return false;
                if (!obj.IsActive) return false;
                if (obj.Comment == string.Empty) return false;
                return true;
            }
        }

        public override void Save()
        {
            TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay result = (TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)UserControlDataContext;

            // Durations under ten minutes need confirmation: a Duration of 5 minutes shows the
            // value and asks whether to save anyway, while 10 minutes or more saves directly.
            if (result.Duration.TotalMinutes < 10)
            {
                WPFMessageBoxResult resultMessageBox = WPFMessageBox.Show(Resources.Portal_Connect_Update_Data_Validate,
                    TFProUIStrings.Special_Day_Working_Hours_Per_Day + " = " + result.DurationString + "\n" + TFProUIStrings.SaveNevertheless,
                    WPFMessageBoxButtons.OKCancel, WPFMessageBoxImage.Exclamation);

                if (resultMessageBox == WPFMessageBoxResult.OK)
                {
                    // A failed save keeps the screen open with the edits.
                    if (SaveSpecialDay(result))
                        goBack();
                }
                
            }
            else
            {
                if (SaveSpecialDay(result))
                    goBack();
            }
        }

        public override void Cancel()
        {
            goBack();
        }

        /// <summary>
        /// Closes the editor through the base class request; used by save, delete and cancel.
        /// </summary>
        public void goBack()
        {
            OnRequestClose();
        }

        public TimeSpan DefaultTime
        {
            get
            {
                return _defaultTime;
            }

            set
            {
                if (_defaultTime != value)
                {
                    _defaultTime = value;
                    OnPropertyChanged("DefaultTime");
                }
            }
        }

        private bool _durationIsEditable = false;

        /// <summary>
        /// True only for active full-day entries; set at the end of every model notification.
        /// </summary>
        public bool DurationIsEditable
        {
            get
            {
                return _durationIsEditable;
            }

            set
            {
                if (_durationIsEditable != value)
                {
                    _durationIsEditable = value;
                    OnPropertyChanged("DurationIsEditable");
                }
            }
        }

        /// <summary>
        /// Returns true when the last write reported a positive result; a null or invalid entry
        /// returns false without a message.
        /// </summary>
        private bool SaveSpecialDay(TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay day)
        {
            if (day != null && day.IsValid)
            {
                int saveResult = 0;
                // A full-day entry over several calendar days is stored as one row per day, all
                // sharing a new series index.
                if (day.IsFullDay && day.StartDate.Date != day.EndDate.Date)
                {
                    // Counts days between the dates, e.g. the 3rd to the 5th gives 2, and the loop
                    // from 0 to 2 writes three rows; a negative count writes nothing.
                    var nbOfDays = (day.EndDate.Date - day.StartDate.Date).Days;
                    if (nbOfDays > 0)
                    {
                        // One more than the highest stored series index, shared by every row
                        // written in this save.
                        long maxSerieID = TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.GetMaxSerieID() + 1;
                        bool isDeleted = false;
                        for (int i = 0; i <= nbOfDays; i++)
                        {
                            // Each row copies the entry's values with StartDate moved forward by i
                            // days.
                            TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay newDay = new TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay()
                                                {
                                                    UserID = day.UserID,
                                                    HolidayID = day.HolidayID,
                                                    SpecialDayTypeID = day.SpecialDayTypeID,
                                                    StartDate = day.StartDate.AddDays(i),
                                                    StartTimeString = day.StartTimeString,
                                                    EndTimeString = day.EndTimeString,
                                                    DurationString = day.DurationString,
                                                    IsFullDay = day.IsFullDay,
                                                    SeriesIndex = maxSerieID,
                                                    Comment = day.Comment,
                                                    IsActive = day.IsActive
                                                };

                            // A new entry saves each row, and after the last one the edited entry
                            // takes the series index and that row's ID; an entry with no ID but a
                            // series index matches neither branch and leaves saveResult at 0.
                            if (day.ID <= 0 && day.SeriesIndex <= 0)
                            {
                                saveResult = newDay.Save();

                                if (i == nbOfDays)
                                {
                                    day.SeriesIndex = maxSerieID;
                                    day.ID = newDay.ID;
                                }
                            }
                            else if (day.ID > 0)
                            {
                                // An existing entry first has its stored series removed, or its
                                // single row when it has no series, once before the first new row;
                                // the edited entry then follows the ID of each saved row.
                                if (!isDeleted)
                                {
                                    isDeleted = day.SeriesIndex > 0 ? TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.DeleteBySerieId(day.SeriesIndex) : TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.Delete(day.ID);
                                    isDeleted = true;
                                }
                                if(!isDeleted)
                                    continue;

                                saveResult = newDay.Save();
                                day.SeriesIndex = maxSerieID;
                                day.ID = newDay.ID;
                            }
                        }
                    }
                }
                else
                {
                    // Single-day or same-date entries: a new one is inserted.
                    if (day.ID <= 0)
                    {
                        saveResult = day.Save();
                    }
                    else
                    {
                        // An existing entry that belonged to a series has that whole series
                        // removed and is saved again as a standalone row with series index 0;
                        // other existing entries are updated in place.
                        if (day.SeriesIndex > 0)
                        {
                            TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.DeleteBySerieId(day.SeriesIndex);
                            day.SeriesIndex = 0;
                            saveResult = day.Save();
                        }
                        else
                        {
                            saveResult = day.Update();
                        }
                    }
                }

                // saveResult holds the result of the last write only; zero or less shows a warning
                // and reports failure.
                if (saveResult <= 0)
                {
                    WPFMessageBox.Show(
                    string.Format(Resources.Window_Title_Program, TFProUIStrings.SpecialDayMenuCreateDay),
                    Resources.Process_Error + " " + TFProUIStrings.TryAgain,
                    WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);
                }
                return saveResult > 0;
            }
            return false;
        }

        /// <summary>
        /// Removes the whole series when the entry has a series index above 0, otherwise its single
        /// row by ID; null is ignored.
        /// </summary>
        private void DeleteSpecialDay(TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay day)
        {
            if(day == null)
                return;

            bool res = day.SeriesIndex > 0 ? TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.DeleteBySerieId(day.SeriesIndex) : TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.Delete(day.ID);
        }

        /// <summary>
        /// Rule handler for model changes and the initial bind: it marks the editor dirty, applies
        /// the rules for the changed property, then recomputes which inputs can be edited.
        /// </summary>
        private void OnSpecialDayPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HasChanged = true;

            TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay obj = (TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay) sender;

            if (obj != null)
            {
                // Keeps StartDate no later than EndDate by moving the other date, e.g. setting
                // EndDate to the 8th while StartDate is the 10th moves StartDate to the 8th;
                // otherwise a range over several days forces full-day and a single day clears it.
                if (e.PropertyName == "StartDate" || e.PropertyName == "EndDate")
                {
                    if (e.PropertyName == "EndDate" && obj.EndDate.Date < obj.StartDate.Date)
                    {
                        obj.StartDate = obj.EndDate;
                    }
                    else if (e.PropertyName == "StartDate" && obj.StartDate.Date > obj.EndDate.Date)
                    {
                        obj.EndDate = obj.StartDate;
                    }
                    else if (obj.StartDate.Date != obj.EndDate.Date)
                    {
                        obj.IsFullDay = true;
                    }
                    else
                    {
                        obj.IsFullDay = false;
                    }
                }
                else if (e.PropertyName == "StartTime" || e.PropertyName == "StartTimeString")
                {
                    // On a single day, a start time other than midnight means part of the day, so
                    // full-day is cleared; the end-time branch below does the same.
                    if (obj.StartDate.Date == obj.EndDate.Date && obj.StartTime != DefaultTime)
                    {
                        obj.IsFullDay = false;
                    }
                }

                else if (e.PropertyName == "EndTime" || e.PropertyName == "EndTimeString")
                {
                    if (obj.StartDate.Date == obj.EndDate.Date && obj.EndTime != DefaultTime)
                    {
                        obj.IsFullDay = false;
                    }
                }
                else if (e.PropertyName == "IsFullDay")
                {
                    // CanBeWholeDay follows the new state first.
                    CanBeWholeDay = obj.StartDate.Equals(obj.EndDate) && obj.IsActive;

                    // Full-day cannot be switched off for a range over several days.
                    if (!obj.IsFullDay && obj.StartDate.Date != obj.EndDate.Date)
                    {
                        obj.IsFullDay = true;
                    }
                    else if (!obj.IsFullDay)
                    {
                        // A part day takes end minus start as its duration, e.g. 08:00 to 12:30
                        // gives 4 h 30 min before formatting.
                        obj.DurationString = (obj.EndTime - obj.StartTime).ToString24TimeFormat();

                    }
                    else if (obj.IsFullDay)
                    {
                        // A full day resets both times to midnight and fills a zero duration with
                        // the full work time.
                        obj.StartTimeString = DefaultTime.ToString24TimeFormat();
                        obj.EndTimeString = DefaultTime.ToString24TimeFormat();

                        if (obj.DurationString == "00:00") 
                            obj.DurationString = durationTime;
                    }
                }
                else if (e.PropertyName == "SpecialDayTypeID")
                {
                    // Selecting the holiday type makes the entry inactive, which disables times,
                    // duration, saving and deletion.
                    obj.IsActive = true;
                    if (obj.SpecialDayTypeID == (long)SpecialDayTypes.Holiday)
                    {
                        obj.IsActive = false;
                    }
                }
                else if (e.PropertyName == "UserControlDataContext")
                {
                    // Undoes the flag set at the start of this handler, so a freshly bound entry
                    // is not dirty.
                    HasChanged = false;
                }
            }

            if (obj == null)
                return;

            // Inactive entries allow neither input; active ones allow duration on a full day and
            // times otherwise.
            DurationIsEditable = obj.IsFullDay && obj.IsActive;
            TimeIsEditable = !obj.IsFullDay && obj.IsActive;
        }
    }
}
