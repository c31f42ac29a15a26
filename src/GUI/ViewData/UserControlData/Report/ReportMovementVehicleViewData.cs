/*
 * Prepares the movement-report dialog for one vehicle ID. Construction loads the vehicle's
 * activities over a 20-year block and drops days on which the vehicle history marks it inactive or
 * that are replacement-limit days. The remaining activity days become calendar highlights, and the
 * dialog offers the driver-independent and driver-dependent report types. A handler on the
 * object's own PropertyChanged drives everything after construction. Choosing driver-dependent
 * builds a driver list from card records of the imports in the selected range, picking a driver
 * makes the type driver-specific, and date changes rebuild the radio choices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

using TachiFox.Models;
using TachiFox.GUI.ViewData.List;
using vhCalendar;

using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using TVU = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;

namespace TachiFox.GUI.ViewData.UserControlData.Report
{
    internal class ReportMovementVehicleViewData : ReportMovementBaseViewData
    {
        #region Member

        private RelayCommand _showCommand;
        private RelayCommand _cancelCommand;
        private ListBoxItem _selectedRadioButton;
        /// <summary>
        /// Both dates start at the current time, so at construction SetActivities picks the 20-year
        /// block that contains the current year.
        /// </summary>
        private DateTime _selectedStartDate = DateTime.Now;
        private DateTime _selectedEndDate = DateTime.Now;
        private ReportTime _reportTime = ReportTime.UTC;
        /// <summary>
        /// Days whose activities are hidden. Kept only by the three-argument constructor, and only
        /// for a vehicle that is not Available.
        /// </summary>
        private List<DateTime> _replVehicleLimitDays;
        private bool _hasItems;

        /// <summary>
        /// Filtered activities collected by SetActivities and read by SetHighlightedDates and
        /// SetItems. Nothing here clears it, and SetActivities runs once per constructor.
        /// </summary>
        private ActivityCollection _activities = new ActivityCollection();

        private int _currentID;
        private TVU.VIN _currentVIN;

        private ComboBoxItem _selectedItemValue;
        private List<ListBoxItem> _radioButtonListItems = new List<ListBoxItem>();
        /// <summary>
        /// -1 means no driver entry has been selected yet.
        /// </summary>
        private int _selectedItemIdx = -1;
        private List<ComboBoxItem> _items = new List<ComboBoxItem>();

        #endregion Member

        public List<TVU.VIN_History> VinHistoryList { get; set; }

        #region Constructors

        public ReportMovementVehicleViewData()
        {
            SetActivities();
        }

        public ReportMovementVehicleViewData(int vinID, ReportTime reportTime)
        {
            // This constructor never loads the vehicle, so _currentVIN stays null and no vehicle
            // state check or limit days apply.
            this._currentID = vinID;
            this._reportTime = reportTime;

            this._hasItems = Items != null && Items.Count > 0;

            // Order matters: the activities must be loaded before the highlighted dates are
            // derived from them.
            SetActivities();

            // set calendar highlighted dates
            SetHighlightedDates();

            SetRadioButtonItems();

            this.Title = String.Format(Properties.Resources.Window_Title_Program, Properties.Resources.ReportMovement);
            this.InfoTextTop = Properties.Resources.ReportMovement_SelectDate;
            this.ComboBoxText = Properties.Resx.TFPro.TFProUIStrings.DriverFilter;
            this.RadioButtonListText = Properties.Resx.TFPro.TFProUIStrings.ReportMovement_SelectInfo;

            // Listening to its own notifications lets the setters stay simple, while report type
            // and driver list react to selection changes in the handler below.
            this.PropertyChanged += new PropertyChangedEventHandler(ReportMovementVehicleViewData_PropertyChanged);
        }

        public ReportMovementVehicleViewData(int vinID, ReportTime reportTime, List<DateTime> replVehicleLimitDays)
        {
            this._currentID = vinID;

            // SetActivities repeats the Available check and clears the limit days for such a
            // vehicle.
            _currentVIN = TVU.VIN.GetByID(vinID);
            if (_currentVIN != null && _currentVIN.State != TVU.VIN.StateOfVehicle.Available)
            {
                _replVehicleLimitDays = replVehicleLimitDays;
            }

            this._reportTime = reportTime;

            this._hasItems = Items != null && Items.Count > 0;

            SetActivities();

            // set calendar highlighted dates
            SetHighlightedDates();

            SetRadioButtonItems();

            this.Title = String.Format(Properties.Resources.Window_Title_Program, Properties.Resources.ReportMovement);
            this.InfoTextTop = Properties.Resources.ReportMovement_SelectDate;
            this.ComboBoxText = Properties.Resx.TFPro.TFProUIStrings.DriverFilter;
            this.RadioButtonListText = Properties.Resx.TFPro.TFProUIStrings.ReportMovement_SelectInfo;

            this.PropertyChanged += new PropertyChangedEventHandler(ReportMovementVehicleViewData_PropertyChanged);
        }

        #endregion Constructors

        #region Properties

        public override List<ListBoxItem> RadioButtonListItems
        {
            get { return _radioButtonListItems; }
            set
            {
                if (_radioButtonListItems == value) return;

                _radioButtonListItems = value;
                OnPropertyChanged("RadioButtonListItems");
            }
        }

        public override ListBoxItem SelectedRadioButton
        {
            get { return _selectedRadioButton; }
            set
            {
                if (_selectedRadioButton == value) return;

                _selectedRadioButton = value;
                OnPropertyChanged("SelectedRadioButton");
            }
        }

        public override DateTime SelectedStartDate
        {
            get { return _selectedStartDate; }
            set
            {
                if (_selectedStartDate == value) return;

                _selectedStartDate = value;
                // Validation runs before the notification. If it moves the end date, the change
                // for SelectedEndDate is raised before the change for SelectedStartDate.
                ValidateSelectedStartDate();
                OnPropertyChanged("SelectedStartDate");
            }
        }

        public override DateTime SelectedEndDate
        {
            get { return _selectedEndDate; }
            set
            {
                if (_selectedEndDate == value) return;

                _selectedEndDate = value;
                ValidateSelectedEndDate();
                OnPropertyChanged("SelectedEndDate");
            }
        }

        public override int SelectedItemIdx
        {
            get { return _selectedItemIdx; }
            set
            {
                if (_selectedItemIdx == value) return;

                _selectedItemIdx = value;
                OnPropertyChanged("SelectedItemIdx");
            }
        }

        public override ComboBoxItem SelectedItemValue
        {
            get { return _selectedItemValue; }
            set
            {
                // Null is ignored, so once a driver item is chosen this property cannot be cleared
                // back to null.
                if (_selectedItemValue != value && value != null)
                {
                    _selectedItemValue = value;
                    OnPropertyChanged("SelectedItemValue");
                }
            }
        }

        public override List<ComboBoxItem> Items
        {
            get { return _items; }
            set
            {
                if (_items == value) return;

                _items = value;
                OnPropertyChanged("Items");
            }
        }

        #endregion Properties

        #region Commands

        public override ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    // Commands are created lazily and cached, so bindings always get the same
                    // instance.
                    _cancelCommand = new RelayCommand(param => this.Cancel());
                }
                return _cancelCommand;
            }
        }

        public override ICommand ShowCommand
        {
            get
            {
                if (_showCommand == null)
                {
                    // Show is enabled only while CanShow holds, that is, once a report type radio
                    // button is selected.
                    _showCommand = new RelayCommand(param => this.Show(), param => this.CanShow);
                }
                return _showCommand;
            }
        }

        public override Boolean CanShow
        {
            get { return this._selectedRadioButton != null; }
        }

        #endregion Commands

        #region Methods

        private void SetActivities()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // The load window is aligned to 20-year blocks. firstYear is rounded down to a
                // multiple of 20, and the window runs from 1 January of that year to 31 December
                // nineteen years later. A year whose remainder by 20 is 7 moves back 7 years.
                int firstYear = SelectedStartDate.Year;
                int yearSpan = 19;
                int yearMod = firstYear % 20;
                firstYear += -yearMod;

                // get the current data by selected year
                DateTime startDate = new DateTime(firstYear, 1, 1);
                DateTime endDate = new DateTime(firstYear + yearSpan, 12, 31);
                // Earlier activities of the vehicle are loaded too.
                List<int> years = TVU.PRDT_Activities.GetYearsByID(_currentID);
                // Only the start is widened: if the first year returned lies before the block,
                // loading begins on 1 January of that year, and the end stays on the block's last
                // day.
                if (years.Count > 0 && years[0] < firstYear) startDate = new DateTime(years[0], 1, 1);

                ActivityCollection activities = TVU.PRDT_Activities.LoadActivitiesCompact(_currentID,
                                                                                          startDate, endDate,
                                                                                          false,
                                                                                          ActivityStatus.Tat,
                                                                                          _reportTime);

                // Available vehicles never use replacement-limit days, whatever the constructor
                // received.
                if ((_currentVIN != null) && (_currentVIN.State == TVU.VIN.StateOfVehicle.Available))
                {
                    _replVehicleLimitDays = null;
                }

                VinHistoryList = TVU.VIN_History.GetByVinID(_currentID);
                // Holds the last day already accepted. Its default value matches no real activity
                // day, so the first activity is always checked.
                DateTime lastSetDate = new DateTime();
                foreach (Activity activity in activities)
                {
                    // same date, no need to tests the activity
                    if (lastSetDate.Date == activity.Zeit.Date)
                    {
                        _activities.Add(activity);
                        continue;
                    }

                    if (TVU.VIN_History.IsActivityDateTimeOnInactiveState(VinHistoryList, activity.Zeit.Date, activity.Zeit.Date) ||
                        TachiFox.Models.Licence.IsDateTimeOnReplVehicleLimitDays(_replVehicleLimitDays, activity.Zeit.Date, activity.Zeit.Date))
                        continue;

                    _activities.Add(activity);
                    lastSetDate = activity.Zeit.Date;
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        protected override void SetHighlightedDates()
        {
            try
            {
                // The finally block restores the cursor even on the early return, which leaves
                // HighlightedDates as an empty collection rather than null.
                Mouse.OverrideCursor = Cursors.Wait;
                HighlightedDates = new ObservableCollection<DateRangeHelper>();

                if (this._activities == null || !this._activities.Any()) return;

                DateTime lastSetDate = new DateTime();
                // Adds one single-day range for each run of equal dates. With activities grouped
                // by day each day appears once, but a day that recurs after another day would be
                // added again.
                foreach (Activity activity in this._activities)
                {
                    // same date, no need to tests the activity
                    if (lastSetDate.Date != activity.Zeit.Date)
                    {
                        this.HighlightedDates.Add(new DateRangeHelper(activity.Zeit.Date));
                    }

                    lastSetDate = activity.Zeit.Date;
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        protected override void SetRadioButtonItems()
        {
            // Always replaces the list with a new instance holding only the two driver-related
            // types. The setter's reference check therefore passes and raises a change
            // notification; the handler calls this on every date change.
            this.RadioButtonListItems = new List<ListBoxItem>()
                {
                    new ListBoxItem() { Content = Properties.Resx.TFPro.TFProUIStrings.ReportMovement_Type_DriverIndependent,
                                        Tag = ReportMovementBaseViewData.ReportType.DriverIndependent },
                    new ListBoxItem() { Content = Properties.Resx.TFPro.TFProUIStrings.ReportMovement_Type_DriverDependent,
                                        Tag = ReportMovementBaseViewData.ReportType.DriverDependent }
                };
        }

        protected override void SetItems()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                List<ComboBoxItem> items = new List<ComboBoxItem>();

                // The "All" entry with Tag 0 is always first and is the only entry on every early
                // return. HasItems is updated only on the full path, so the early returns keep its
                // previous value.
                items.Add(new ComboBoxItem { Content = Properties.Resx.TFPro.TFProUIStrings.All, Tag = 0 });
                // get the current data
                if (_activities == null || _activities.Count == 0)
                {
                    Items.Clear();
                    Items = items;
                    return;
                }

                ActivityCollection currActivities =
                    new ActivityCollection();

                // Keeps activities whose day lies within the selected days, inclusive, with times
                // ignored. Each kept activity's import must also contain an activity of status Tat
                // somewhere in _activities.
                currActivities.AddRange(_activities.Where(a => (a.Zeit.Date >= this.SelectedStartDate.Date &&
                                                                a.Zeit.Date <= this.SelectedEndDate.Date) &&
                _activities.Any(c => c.ImportID == a.ImportID && c.TatArt == ActivityStatus.Tat)).ToList());

                if (currActivities == null || currActivities.Count == 0)
                {
                    Items.Clear();
                    Items = items;
                    return;
                }

                // check if we have a driver card, cause we can't filter FT, card between
                var iwRecords = new List<TachiFoxLib.Models.TachoDrive.InternalData.DataTypes.VuCardIWRecord>();
                List<TachiFoxLib.Models.TachoDrive.InternalData.DataTypes.VuCardIWRecord> cardIwRecords = null;
                // Card records are fetched once per run of equal import IDs. A repeated ID reuses
                // the previous result, and a null or empty result skips that activity.
                long lastImportID = 0;
                foreach (var activity in currActivities)
                {
                    if (lastImportID != activity.ImportID)
                    {
                        cardIwRecords = TachiFoxLib.Models.TachoDrive.InternalData.DataTypes.VuCardIWData.GetVuCardIWDataByActivityID(activity.ImportID, _currentID, false);
                    }
                    lastImportID = activity.ImportID;

                    if (cardIwRecords == null || cardIwRecords.Count <= 0)
                        continue;

                    foreach (var rec in cardIwRecords)
                    {
                        // Deduplicates by the card owner's driver identification, so one driver
                        // appears once even across several imports.
                        if (!iwRecords.Exists(p => p.getFullCardNumber().cardNumber.GetOwnerDriverIdentification() == rec.getFullCardNumber().cardNumber.GetOwnerDriverIdentification()))
                        {
                            iwRecords.Add(rec);
                        }
                    }
                }

                if (iwRecords == null || !iwRecords.Any())
                {
                    Items.Clear();
                    Items = items;
                    return;
                }

                // Sorted by surname and then first names, and grouped on the exact name pair, so
                // records with the same untrimmed name are adjacent.
                var query = iwRecords
                            .OrderBy(driver => driver.getHolderName().getHolderSurname().name) // sort by lastname - 1. order part
                            .ThenBy(driver => driver.getHolderName().getHolderFirstNames().name) // sort by firstname - 2. order part
                            .GroupBy(driver => new //sort by lastname, firstname - 3. order part
                            {
                                Lastname = driver.getHolderName().getHolderSurname().name,
                                Firstname = driver.getHolderName().getHolderFirstNames().name
                            }
                                   )
                            .Select(d => new
                            {
                                Drivers = d
                            });

                // count advances for every driver record, including skipped duplicate names, so
                // Tags can have gaps. Drivers A, B, B and C get Tags 1, 2 and 4, with the second B
                // skipped.
                int count = 1;
                foreach (var drivers in query)
                {
                    foreach (var driver in drivers.Drivers)
                    {
                        var driverName = driver.getHolderName();
                        string completeName = driverName.getHolderSurname().name.Trim() + ", " +
                                              driverName.getHolderFirstNames().name.Trim();

                        if (!items.Any(v => v.Content.ToString() == completeName))
                        {
                            items.Add(new ComboBoxItem { Content = completeName, Tag = count });
                        }
                        count++;
                    }
                }

                // Clearing the old list before swapping in the new one empties it for anything
                // still holding that reference; the setter then raises Items.
                Items.Clear();
                Items = items;

                // Drivers are found only with an entry besides "All".
                this.HasItems = items != null && items.Count > 1;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        #endregion Methods

        #region Event Handlers

        private void ReportMovementVehicleViewData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedRadioButton")
            {
                if (SelectedRadioButton == null) return;

                // The Tag holds a ReportType, converted through its byte value.
                this.SelectedReportType = (ReportType)Convert.ToByte(SelectedRadioButton.Tag);

                // Only the driver-dependent type needs the driver list, built from the current
                // date range. SetItems always leaves at least the All entry, so index 0 is
                // selected. If the index was not already 0, the SelectedItemIdx branch below then
                // sets the type to DriverDependent again.
                if (this.SelectedReportType == ReportType.DriverDependent)
                {
                    this.SetItems();
                    if (Items.Count > 0)
                    {
                        SelectedItemIdx = 0;
                    }
                }
            }

            if (e.PropertyName == "SelectedStartDate" ||
                e.PropertyName == "SelectedEndDate")
            {
                // The driver list is not rebuilt here; in this class SetItems runs only from the
                // DriverDependent branch above.
                SetRadioButtonItems();
            }

            if (e.PropertyName == "SelectedItemIdx")
            {
                // An index of 1 or more picks one driver and makes the report DriverSpecific.
                // Index 0 (All) or -1 falls back to DriverDependent, whichever radio button is
                // selected.
                this.SelectedReportType = (SelectedItemIdx >= 1) ? ReportType.DriverSpecific : ReportType.DriverDependent;
            }
        }

        #endregion Event Handlers
    }
}
