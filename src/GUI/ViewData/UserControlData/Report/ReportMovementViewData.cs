/*
 * Backs a movement-report selection dialog for one user and report time. The calendar highlights
 * each day with recorded activity, and a combo box lists the vehicles seen in the chosen date
 * range under an "All" entry. Two radio entries pick vehicle-independent or vehicle-dependent
 * reporting. A PropertyChanged handler subscribed at the end of each loading constructor maps the
 * radio and combo choices onto SelectedReportType, and rebuilds the vehicle and radio lists
 * whenever either date changes. Because the constructors fill the lists before subscribing, those
 * initial notifications never reach the handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using TachiFox.Properties;
using TachiFoxLib.Models;
using ReportTime = TachiFoxLib.Models.Base.ReportTime;
using User = TachiFoxLib.Models.User;
using vhCalendar;

namespace TachiFox.GUI.ViewData.UserControlData.Report
{
    class ReportMovementViewData : ReportMovementBaseViewData
    {
        #region fields

        private TachiFoxLib.Models.User _user = null;
        private RelayCommand _showCommand = null;
        private RelayCommand _cancelCommand = null;
        private ListBoxItem _selectedRadioButton = null;
        private List<ListBoxItem> _radioButtonListItems = new List<ListBoxItem>();
        private bool _hasItems;
        private DateTime _selectedStartDate = DateTime.Now;
        private DateTime _selectedEndDate = DateTime.Now;
        private ComboBoxItem _selectedItemValue = null;
        /// <summary>
        /// -1 means no combo box entry is selected.
        /// </summary>
        private int _selectedItemIdx = -1;
        private List<ComboBoxItem> _items = new List<ComboBoxItem>();
        /// <summary>
        /// Passed to both the activity and vehicle loaders to scope what they return.
        /// </summary>
        private ReportTime _reportTime;

        #endregion fields

        #region constructors
        
        /// <summary>
        /// Leaves _user null, so the Set methods return early, and subscribes no handler.
        /// </summary>
        public ReportMovementViewData()
            : base()
        {
        }

        public ReportMovementViewData(int userID, ReportTime reportTime) {

            // The user is loaded before the Set methods run, because each of them returns early
            // while _user is null.
            _user = User.LoadUserById(userID);
            _reportTime = reportTime;

            // Evaluated before SetItems runs, so it reflects Items as it is at this point.
            _hasItems = this.Items != null && this.Items.Count > 0;

            this.SetHighlightedDates();
            this.SetItems();
            this.SetRadioButtonItems();

            this.Title = String.Format(TachiFox.Properties.Resources.Window_Title_Program, TachiFox.Properties.Resources.ReportMovement);
            this.ComboBoxText = TachiFox.Properties.Resx.TFPro.TFProUIStrings.VehicleFilter;
            this.InfoTextTop = TachiFox.Properties.Resources.ReportMovement_SelectDate;
            this.RadioButtonListText = TachiFox.Properties.Resx.TFPro.TFProUIStrings.ReportMovement_SelectInfo;
            
            // Subscribing last keeps the notifications raised while building the lists from
            // triggering the handler.
            this.PropertyChanged += ReportMovementViewData_PropertyChanged;
        }

        /// <summary>
        /// Takes an already loaded user and fills the same lists, but sets no title or prompt
        /// texts.
        /// </summary>
        public ReportMovementViewData(User user, ReportTime reportTime)
        {

            _user = user;
            _reportTime = reportTime;
            _hasItems = this.Items != null && this.Items.Count > 0;

            this.SetHighlightedDates();
            this.SetItems();
            this.SetRadioButtonItems();

            this.PropertyChanged += ReportMovementViewData_PropertyChanged;
        }

        #endregion constructors

        #region properties

        #region override properties

        public override List<ListBoxItem> RadioButtonListItems
        {
            get
            {
                return _radioButtonListItems;
            }
            set
            {
                if (_radioButtonListItems == value) return;

                _radioButtonListItems = value;
                this.OnPropertyChanged("RadioButtonListItems");
            }
        }

        public override ListBoxItem SelectedRadioButton
        {
            get
            {
                return _selectedRadioButton;
            }
            set
            {
                if (_selectedRadioButton == value) return;

                _selectedRadioButton = value;
                this.OnPropertyChanged("SelectedRadioButton");
            }
        }

        public override DateTime SelectedStartDate
        {
            get
            {
                return _selectedStartDate;
            }
            set
            {
                if (_selectedStartDate == value)
                    return;

                _selectedStartDate = value;
                // Validation runs before the notification, and the notification makes the handler
                // rebuild the vehicle and radio lists for the new range.
                this.ValidateSelectedStartDate();
                this.OnPropertyChanged("SelectedStartDate");
            }
        }

        public override DateTime SelectedEndDate
        {
            get
            {
                return _selectedEndDate;
            }
            set
            {
                if (_selectedEndDate == value)
                    return;

                _selectedEndDate = value;
                this.ValidateSelectedEndDate();
                this.OnPropertyChanged("SelectedEndDate");
            }
        }

        public override int SelectedItemIdx
        {
            get
            {
                return _selectedItemIdx;
            }
            set
            {
                if (_selectedItemIdx == value)
                    return;

                _selectedItemIdx = value;
                this.OnPropertyChanged("SelectedItemIdx");
            }
        }

        public override ComboBoxItem SelectedItemValue
        {
            get
            {
                return _selectedItemValue;
            }
            set
            {
                // A null value is ignored, so a binding cannot clear an existing selection through
                // this setter.
                if (_selectedItemValue != value && value != null)
                {
                    _selectedItemValue = value;
                    this.OnPropertyChanged("SelectedItemValue");
                }
            }
        }

        public override List<ComboBoxItem> Items
        {
            get
            {
                return this._items;
            }
            set
            {
                if (this._items == value) return;

                this._items = value;
                this.OnPropertyChanged("Items");
            }
        }

        public override ICommand CancelCommand
        {
            get
            {
                if (this._cancelCommand == null)
                {
                    this._cancelCommand = new RelayCommand(param => this.Cancel());
                }
                return this._cancelCommand;
            }
        }

        public override ICommand ShowCommand
        {
            get
            {
                if (this._showCommand == null)
                {
                    // Created on first access and then reused. Show is gated by CanShow, which
                    // requires a radio entry to be selected.
                    this._showCommand = new RelayCommand(param => this.Show(), param => this.CanShow);
                }
                return this._showCommand;
            }
        }

        public override bool CanShow
        {
            get
            {
                return this._selectedRadioButton != null;
            }
        }

        #endregion override properties

        #endregion properties

        #region methods

        #region override methods

        protected override void SetHighlightedDates()
        {
            // One DateRangeHelper is added per distinct calendar day. For example, activities at
            // 08:00 and 17:00 on one day and one on the next give two entries. With no user or no
            // activities it returns early, and HighlightedDates keeps its previous value.
            var highlightedDates = new System.Collections.ObjectModel.ObservableCollection<DateRangeHelper>();
            if (this._user == null) return;

            ActivityCollection activities = Activity.LoadActivities(this._user.ID, this._reportTime);
            if (activities == null || !activities.Any()) { return; }

            var activityDates = from activity in activities
                                      group activity by activity.Zeit.Date;

            foreach (var dayGroup in activityDates)
            {
                highlightedDates.Add(new DateRangeHelper(dayGroup.Key.Date));
            }

            this.HighlightedDates = highlightedDates;
        }

        protected override void SetRadioButtonItems()
        {
            string emptyText = null;
            if (!this.HasItems)
            {
                emptyText = TachiFox.Properties.Resources.NoVehiclesFound;
            }

            // Tags "1" and "2" are later turned into ReportType values by the handler. Replacing
            // the list also replaces the selectable items after a date change.
            this.RadioButtonListItems = new List<ListBoxItem>() {
                new ListBoxItem()
                {
                    Content = TachiFox.Properties.Resources.ReportMovement_Type_VehicleIndependent,
                    Tag = "1"
                },
                new ListBoxItem()
                {
                    Content = TachiFox.Properties.Resources.ReportMovement_Type_VehicleDependent,
                    Tag = "2",
                }
            };
        }

        protected override void SetItems()
        {
            if (this._user == null) return;

            // Vehicles are loaded for the current start and end dates, which is why both date
            // changes rebuild this list.
            VehicleCollection vehicles = Vehicle.LoadVehicles(this._user.ID, this.SelectedStartDate, this.SelectedEndDate, this._reportTime, null);

            var vehicleGroup = from vehicle in vehicles.OrderBy(vehicle => vehicle.VuRegistrationNationShort).ThenBy(vehicle => vehicle.VuRegistrationNumber).ThenBy(vehicle => vehicle.VuRegistrationNumber)
                               group vehicle by vehicle.VuRegistrationNumber into v select new { Vehicles = v };

            // idx advances for every vehicle, including ones skipped as duplicates, so tags can
            // have gaps. For example, vehicles "D AB1", "D AB1" and "F CD2" give All (0), D AB1
            // (1) and F CD2 (3).
            var idx = 1;
            List<ComboBoxItem> items = new List<ComboBoxItem>();
            items.Add(
                new ComboBoxItem()
                {
                    Content = TachiFox.Properties.Resx.TFPro.TFProUIStrings.All,
                    Tag = 0
                });
            foreach (var v in vehicleGroup)
            {
                foreach (var vehicle in v.Vehicles)
                {
                    string plate = vehicle.VuRegistrationNationShort + " " + vehicle.VuRegistrationNumber;
                    // Entries are kept unique by their displayed "nation number" text.
                    if (items.All(item => item.Content.ToString() != plate))
                    {
                        items.Add(
                            new ComboBoxItem()
                            {
                                Content = plate,
                                Tag = idx,
                            });
                    };
                    idx++;
                }
            }
            // Clearing the old list empties it for anything still holding that reference.
            // Assigning the new list raises Items, because it is always a different object.
            this.Items.Clear();
            this.Items = items;
            // The "All" entry is always added, so vehicles are found only with a second entry.
            this.HasItems = items != null && items.Count > 1;
        }

        #endregion override methods

        private void ReportMovementViewData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A list rebuilt after a date change clears the selection to null.
            if (e.PropertyName == "SelectedRadioButton" && this.SelectedRadioButton != null)
            {
                // The string tag is parsed by Convert.ToByte and cast to ReportType, so the tags
                // must match that enum's underlying values.
                this.SelectedReportType = (ReportType)Convert.ToByte(this.SelectedRadioButton.Tag);
                if (this.SelectedReportType == ReportType.VehicleDependent)
                {
                    // Reloads the vehicles and selects index 0, the "All" entry, which always
                    // exists after SetItems. If the index was already 0, no SelectedItemIdx
                    // notification follows.
                    SetItems();
                    if (this.Items.Count > 0)
                    {
                        this.SelectedItemIdx = 0;
                    }
                }
            }
            if (e.PropertyName == "SelectedStartDate" ||
                e.PropertyName == "SelectedEndDate")
            {
                //reset items to have elements in vehicle combobox
                this.SetItems();
                // Rebuilding the radio list leaves the user to choose a report type again for the
                // new range.
                this.SetRadioButtonItems();
            }
            if (e.PropertyName == "SelectedItemIdx")
            {
                // Index 0 ("All") and -1 (no selection) both give VehicleDependent, while any
                // specific vehicle gives VehicleSpecific.
                if (this.SelectedItemIdx >= 1)
                {
                    this.SelectedReportType = ReportType.VehicleSpecific;
                }
                else this.SelectedReportType = ReportType.VehicleDependent;
            }
        }

        #endregion methods
    }
}
