/*
 * Loads one user's special days, resolves the name of the user's holiday scheme and offers the
 * list to a view sorted by start date. Rows that share a SeriesIndex are shown as one entry that
 * ends on the EndDate of the series member with the highest ID. Adding an item to SpecialDays
 * hooks its PropertyChanged event, so later edits run through OnSpecialDayPropertyChanged, which
 * keeps the dates in order, sets the full-day flag and sets the active flag. The edit and create
 * commands never change the list; they only raise BtnEditItemClicked with the day as sender.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using TachiFox.Properties.Resx.TFPro;
using TachiFoxLib;
using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using TachiFoxLib.Models.Content.HolidayModel;
using TachiFoxLib.Models.Content.SpecialDayModel;

namespace TachiFox.GUI.ViewData.UserControlData.SpecialDay
{
    internal class SpecialDayViewData : BaseViewData
    {
        #region Fields

        /// <summary>
        /// Midnight (00:00) is the default start, end and duration, and it also counts as "no time
        /// set" in the time checks of OnSpecialDayPropertyChanged.
        /// </summary>
        readonly TimeSpan _defaultTime = new TimeSpan(0, 0, 0);
        private RelayCommand _clickCommand;
        private RelayCommand _loadedEvent;
        private RelayCommand _editCommand;
        private List<SelectionItem<long, string>> _specialDayTypeList;
        private ObservableCollection<TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay> _specialDays;
        private ObservableCollection<Object> _specDays;
        /// <summary>
        /// SpecialDayTypeList compares this against Base.Language.German to choose between
        /// DescriptionDE and DescriptionFR; the parameterized constructor overwrites the default.
        /// </summary>
        int _languageID = 1;
        /// <summary>
        /// Stays -1 when the parameterless constructor is used, which loads nothing.
        /// </summary>
        int _userID = -1;
        string _currentHolidayScheme = String.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// languageID must be a boxed int, otherwise the unboxing cast throws. SetContent runs
        /// synchronously here, so SpecialDays is filled before any view binds to it.
        /// </summary>
        public SpecialDayViewData(int id, ReportTime reportTime, Object languageID)
        {
            _userID = id;
            _languageID = (int)languageID;
            SetContent();
        }

        /// <summary>
        /// The wait cursor is set and then cleared in finally straight away, so
        /// Mouse.OverrideCursor is null when this returns.
        /// </summary>
        static void OnLoaded()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        public SpecialDayViewData()
        {
        }

        #endregion

        #region Public and Private Members

        public string CurrentHolidayScheme
        {
            get { return _currentHolidayScheme; }
            set
            {
                // Assigning the same value raises no PropertyChanged.
                if (_currentHolidayScheme == value) return;
                _currentHolidayScheme = value;
                OnPropertyChanged("CurrentHolidayScheme");
            }
        }

        User CurrentUser { get; set; }

        /// <summary>
        /// The finally block clears the wait cursor on the early returns and on exceptions as well.
        /// </summary>
        void SetContent()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                CurrentUser = User.LoadUserById(_userID);

                List<TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay> listedDays;
                var schema = HolidaySchemeFlat.LoadScheme(-1, -1, false, false);
                var pairs = schema.GetSchemeKeyPairs();
                // If the user's scheme ID is not among the pairs, CurrentHolidayScheme stays an
                // empty string.
                if (pairs.ContainsKey(CurrentUser.HolidaySchemeID))
                {
                    CurrentHolidayScheme = pairs[CurrentUser.HolidaySchemeID];
                }

                var specialDays = TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.Load(_userID);
                var specialDayTypes = SpecialDayType.GetSpecialDayTypes();
                // A null result leaves SpecialDays empty; the finally block still resets the
                // cursor.
                if (specialDays == null) return;

                listedDays = new List<TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay>();

                // The first row of a series met in load order stands for that series. Example:
                // series 3 with rows ID 10, 11 and 12. Row 10 is listed and takes row 12's
                // EndDate; rows 11 and 12 are skipped by the check above.
                for (int i = 0; i < specialDays.Count; i++)
                {
                    TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay day = specialDays[i];
                    // Later rows of a series already listed are merged into its first row.
                    if (day.SeriesIndex > 0 && listedDays.Any(d => d.SeriesIndex == day.SeriesIndex))
                        continue;
                    // A new GUID is made on each load, so ID_GUID does not stay the same between
                    // loads.
                    day.ID_GUID = Guid.NewGuid();

                    // Unlike SpecialDayTypeList, which follows _languageID, the name here follows
                    // Common.Settings.Language. If no type matches, SpecialDayTypeName is left as
                    // it was.
                    foreach (SpecialDayType specialType in specialDayTypes)
                    {
                        if (specialType.ID != day.SpecialDayTypeID)
                            continue;
                        day.SpecialDayTypeName = specialType.DescriptionDE;
                        if (Common.Settings.Language == (int)Base.Language.French)
                            day.SpecialDayTypeName = specialType.DescriptionFR;
                    }

                    // The holiday type is shown inactive; OnSpecialDayPropertyChanged applies the
                    // same rule when the type changes, so both places must stay in step.
                    if (day.SpecialDayTypeID == (long)SpecialDayTypes.Holiday)
                    {
                        day.IsActive = false;
                    }

                    if (specialDays[i].SeriesIndex > 0)
                    {
                        // Only members with a higher ID than the listed row count, ordered by ID,
                        // so the last element is the member with the highest ID. The row is not
                        // yet in SpecialDays, so no PropertyChanged handler runs for this EndDate
                        // change and IsFullDay is not recalculated.
                        var overlaySeries = specialDays.Where(d => d.SeriesIndex == day.SeriesIndex && d.ID > day.ID).OrderBy(d => d.ID);
                        //last element of series
                        if (overlaySeries != null && overlaySeries.Any())
                        {
                            var count = overlaySeries.Count();
                            day.EndDate = overlaySeries.ElementAt(count - 1).EndDate;
                        }
                    }

                    //add first element of series or a single day element
                    listedDays.Add(day);
                }

                // OrderBy is stable, so days with equal start dates keep their load order.
                var sorted = listedDays.OrderBy(d => d.StartDate);
                if (sorted == null) return;
                foreach (var item in sorted)
                {
                    // Each Add raises CollectionChanged, which attaches
                    // OnSpecialDayPropertyChanged to the item. The collection is not cleared
                    // first; the constructor is the only caller of SetContent here.
                    SpecialDays.Add(item);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Built on first use and cached. The list is rebuilt whenever it is empty, so if
        /// GetSpecialDayTypes yields no types it is rebuilt on every get. Black marks types that
        /// are not 26-week relevant, blue marks relevant work and the red brush marks relevant
        /// absence.
        /// </summary>
        public List<SelectionItem<long, string>> SpecialDayTypeList
        {
            get
            {
                if (_specialDayTypeList != null && _specialDayTypeList.Count > 0)
                {
                    return (_specialDayTypeList);
                }

                _specialDayTypeList = new List<SelectionItem<long, string>>();

                var specialDayTypes = SpecialDayType.GetSpecialDayTypes();

                foreach (var specialType in specialDayTypes)
                {
                    Brush background = Brushes.Black;
                    var tooltip = TFProUIStrings.SpecialDayType_Tooltip_NotRelevant;
                    if (specialType.Is26WeekRelevant)
                    {
                        if (specialType.IsWork)
                        {
                            background = Brushes.Blue;
                            tooltip = TFProUIStrings.SpecialDayType_Tooltip_Work;
                        }
                        else
                        {
                            background = (Brush)new BrushConverter().ConvertFrom("#E61C24");
                            tooltip = TFProUIStrings.SpecialDayType_Tooltip_Absence;
                        }
                    }
                    // Title is German when _languageID equals German and French for any other
                    // value.
                    _specialDayTypeList.Add(new SelectionItem<long, string>()
                    {
                        ID = specialType.ID,
                        Title = _languageID == (int)Base.Language.German ? specialType.DescriptionDE : specialType.DescriptionFR,
                        Background = background,
                        ToolTip = tooltip,
                        IsSelected = false,
                    });
                }
                return _specialDayTypeList;
            }
        }

        public TimeSpan DefaultTime
        {
            get { return _defaultTime; }
        }

        public string InfoTextTop
        {
            get
            {
                return (TFProUIStrings.SpecialDayTopText);
            }
        }

        public string BtnCreateNewText
        {
            get { return (TFProUIStrings.SpecialDayMenuCreateDay); }
        }

        #region Images

        /// <summary>
        /// Each get calls ToBitmapImage again instead of caching the image.
        /// </summary>
        public BitmapImage ImageMagGlass
        {
            get { return Properties.Resources.magnifyGlass.ToBitmapImage(); }
        }

        public BitmapImage ImageSaveSymbol
        {
            get { return TFProUIStrings.SaveSymbol.ToBitmapImage(); }
        }

        public BitmapImage ImageDeleteSymbol
        {
            get { return TFProUIStrings.DeleteSymbol.ToBitmapImage(); }
        }
        #endregion

        #region SpecialDays

        /// <summary>
        /// Created lazily, and the CollectionChanged handler is subscribed once at creation, so
        /// every later Add or Remove also attaches or detaches the per-item handler.
        /// </summary>
        public ObservableCollection<TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay> SpecialDays
        {
            get
            {
                if (_specialDays == null)
                {
                    _specialDays = new ObservableCollection<TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay>();
                    _specialDays.CollectionChanged += this.OnSpecialDays_CollectionChanged;
                }
                return _specialDays;
            }
        }

        /// <summary>
        /// This ICommand-interface is connected to a Button in the GridStyle "TFoxActionButton".
        /// It will create a new "Sondertag" and hand it over for editing.
        /// </summary>
        public ICommand CreateNewClickCommand
        {
            get { return _clickCommand ?? (_clickCommand = new RelayCommand((param) => this.CreateNewClick(param as string))); }
        }

        public ICommand LoadedEvent
        {
            get { return _loadedEvent ?? (_loadedEvent = new RelayCommand((param) => OnLoaded())); }
        }

        public ICommand EditCommand
        {
            // A parameter that is not a SpecialDay becomes null and is passed on to subscribers as
            // the sender.
            get { return _editCommand ?? (_editCommand = new RelayCommand((param) => EditItem(param as TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay))); }
        }

        /// <summary>
        /// Subscribers receive the special day as sender, not this view model.
        /// </summary>
        public event BtnEditItemClickedHandler BtnEditItemClicked;

        #endregion

        void EditItem(TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay specialDay)
        {
            // Copying the delegate to a local before the null check means an unsubscribe between
            // the check and the call cannot make the call hit null.
            BtnEditItemClickedHandler handler = BtnEditItemClicked;
            EventArgs e = new EventArgs();
            if (handler != null)
            {
                handler(specialDay, e);
            }
        }

        void CreateNewClick(string param)
        {
            // The new day has ID 0, no series and 00:00 for all times. It is not added to
            // SpecialDays here, so it has no PropertyChanged handler until a subscriber adds it.
            TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay newSpecialDay = new TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay
            {
                ID_GUID = Guid.NewGuid(),
                ID = 0,
                UserID = _userID,
                SpecialDayTypeID = 11,
                StartDate = DateTime.Now.Date,
                StartTimeString = DefaultTime.ToString24TimeFormat(),
                EndDate = DateTime.Now.Date,
                EndTimeString = DefaultTime.ToString24TimeFormat(),
                DurationString = DefaultTime.ToString24TimeFormat(),
                IsFullDay = false,
                SeriesIndex = 0,
                Comment = "",
            };


            EditItem(newSpecialDay);
        }

        /// <summary>
        /// A Replace carries both NewItems and OldItems, so both branches can run for one event.
        /// </summary>
        void OnSpecialDays_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay specDay in e.NewItems)
                {
                    //Add ProperyChanged handler for each item  
                    specDay.PropertyChanged += this.OnSpecialDayPropertyChanged;
                }
            }

            if (e.OldItems != null && e.OldItems.Count != 0)
            {
                foreach (TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay specDay in e.OldItems)
                {
                    //Remove ProperyChanged handler for each item  
                    specDay.PropertyChanged -= this.OnSpecialDayPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Each assignment here can raise PropertyChanged again and re-enter this method. Example:
        /// start is 10 Mar and end is set to 8 Mar. StartDate becomes 8 Mar, the nested StartDate
        /// pass sees equal dates and clears IsFullDay, and the nested IsFullDay pass then
        /// recalculates DurationString.
        /// </summary>
        void OnSpecialDayPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The direct cast throws for a sender that is not a SpecialDay; the null check only
            // catches a null sender.
            TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay sd = (TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)sender;
            if (sd == null) return;

            switch (e.PropertyName)
            {
                case "EndDate":
                case "StartDate":
                    // After the order check, differing dates force a full day (1 Mar to 3 Mar
                    // gives true) and equal dates clear it.
                    if (e.PropertyName == "EndDate" && sd.EndDate.Date < sd.StartDate.Date)
                    {
                        sd.StartDate = sd.EndDate;
                    }
                    else if (e.PropertyName == "StartDate" && sd.StartDate.Date > sd.EndDate.Date)
                    {
                        sd.EndDate = sd.StartDate;
                    }
                    else if (sd.StartDate.Date != sd.EndDate.Date)
                    {
                        sd.IsFullDay = true;
                    }
                    else
                    {
                        sd.IsFullDay = false;
                    }
                    break;
                case "StartTimeString":
                case "StartTime":
                    // A time other than 00:00 on a single-day entry makes the entry partial; 00:00
                    // leaves IsFullDay as it is.
                    if (sd.StartDate.Date == sd.EndDate.Date && sd.StartTime != DefaultTime)
                    {
                        sd.IsFullDay = false;
                    }
                    break;
                case "EndTimeString":
                case "EndTime":
                    if (sd.StartDate.Date == sd.EndDate.Date && sd.EndTime != DefaultTime)
                    {
                        sd.IsFullDay = false;
                    }
                    break;
                case "IsFullDay":
                    // A multi-day entry cannot be partial, so clearing the flag is undone. For a
                    // single-day partial entry the duration is end minus start, so 08:00 to 12:30
                    // gives 04:30. Setting full day resets all three time strings to 00:00.
                    if (!sd.IsFullDay && sd.StartDate.Date != sd.EndDate.Date)
                    {
                        sd.IsFullDay = true;
                    }
                    else if (!sd.IsFullDay)
                    {
                        sd.DurationString = (sd.EndTime - sd.StartTime).ToString24TimeFormat();
                    }
                    else if (sd.IsFullDay)
                    {
                        sd.StartTimeString = DefaultTime.ToString24TimeFormat();
                        sd.EndTimeString = DefaultTime.ToString24TimeFormat();
                        sd.DurationString = DefaultTime.ToString24TimeFormat();
                    }
                    break;
                case "SpecialDayTypeID":
                    // A type change re-enables the entry unless the new type is the holiday type.
                    sd.IsActive = true;
                    if (sd.SpecialDayTypeID == (long)SpecialDayTypes.Holiday)
                    {
                        sd.IsActive = false;
                    }
                    break;
            }
        }

        #endregion

        /// <summary>
        /// The sender is the SpecialDay being edited or created; args is always an empty EventArgs.
        /// </summary>
        public delegate void BtnEditItemClickedHandler(object sender, EventArgs args);
    }
}
