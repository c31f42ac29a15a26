/*
 * View data for the holiday-day overview of the holiday calendar. Loading fetches the holiday
 * scheme, flattens its countries and regions into one list of communities, and subscribes to each
 * year's day list and to each day's property changes. Commands add a new day to a year, delete a
 * day after a confirmation box, and save a day by inserting or updating it together with its
 * linked special-day entries. When a day's name or date changes, the property handler flags it if
 * another day in the same year has the same name and date.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using TachiFox.Properties.Resx.TFPro;
using TachiFoxLib;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Content.HolidayModel;
using TachiFoxLib.Models.Content.SpecialDayModel;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData.Holiday
{
    class HolidayCalendarDayViewData : HolidayCalendarBaseViewData
    {
        private RelayCommand _clickCommand;
        private RelayCommand _loadedEvent;
        private RelayCommand _deleteCommand;
        private RelayCommand _saveCommand;

        /// <summary>
        /// DeleteHolidayDay removes days from this year. When it is null, it searches every year
        /// for the one holding the day.
        /// </summary>
        private HolidayYear _selectedHolidayYear = null;
        /// <summary>
        /// Created on first read and then only cleared and refilled, so views bound to this
        /// collection keep seeing the same instance.
        /// </summary>
        private ObservableCollection<HolidayComunity> _holidayComunities;
        private HolidayScheme _scheme;

        public int NbrOfStoredHolidayCalendar { get; set; }
        /// <summary>
        /// SaveHolidayDay copies this value onto the day and uses it to choose which name fields
        /// receive the display name.
        /// </summary>
        public Base.Language ProgramLanguage { get; set; } = Base.Language.German;
        public string InfoTextTop { get { return TFProUIStrings.HolidayCalendarDayOverviewTitle + ":"; } }
        public string BtnCreateNewText { get { return TFProUIStrings.HolidayCalendarMenuCreateDay; } }
        public BitmapImage ImageDeleteSymbol { get { return TFProUIStrings.DeleteSymbol.ToBitmapImage(); } }
        public BitmapImage ImageSaveSymbol { get { return TFProUIStrings.SaveSymbol.ToBitmapImage(); } }


        public static HolidayCalendarDayViewData Create(string displayName)
        {
            return new HolidayCalendarDayViewData { DisplayName = displayName };
        }

        public ObservableCollection<HolidayComunity> HolidayComunities
        {
            get
            {
                if (_holidayComunities == null)
                {
                    _holidayComunities = new ObservableCollection<HolidayComunity>();
                }

                return _holidayComunities;
            }
        }

        public HolidayYear SelectedHolidayYear
        {
            get
            {
                return _selectedHolidayYear;
            }

            set
            {
                if (_selectedHolidayYear == value) return;
                _selectedHolidayYear = value;
            }
        }

        public ICommand CreateNewClickCommand
        {
            get
            {
                // The command is built once on first read and then cached. The parameter is cast
                // with as, so any argument that is not a HolidayYear arrives as null, and
                // CreateNewClick ignores null.
                return _clickCommand ?? (_clickCommand = new RelayCommand(param => this.CreateNewClick(param as HolidayYear)));
            }
        }

        public ICommand LoadedEvent
        {
            get
            {
                return _loadedEvent ?? (_loadedEvent = new RelayCommand(param => this.OnLoaded()));
            }
        }

        private void OnLoaded()
        {
            try
            {
                // The finally block resets the wait cursor even when loading or filling throws.
                Mouse.OverrideCursor = Cursors.Wait;
                _scheme = HolidayScheme.LoadScheme(-1, -1, true, true, true);
                SetScheme(_scheme);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void SetScheme(HolidayScheme scheme)
        {
            // A null scheme leaves the list as it was instead of clearing it.
            if (scheme == null)
            {
                return;
            }

            HolidayComunities.Clear();
            foreach (HolidayCountry c in scheme.HolidayCountries)
            {
                foreach (HolidayRegion r in c.HolidayRegions)
                {
                    foreach (HolidayComunity cm in r.HolidayComunities)
                    {
                        // Every load gives each community a new GUID, so these identifiers are not
                        // stable from one load to the next.
                        cm.ID_GUID = Guid.NewGuid();
                        foreach (HolidayYear year in cm.Years)
                        {
                            // The year's own GUID becomes its scheme GUID; CreateNewClick copies
                            // that value onto new days.
                            year.ID_Scheme_GUID = year.ID_GUID;

                            // Days added to this collection later get the property handler through
                            // OnHolidayDay_CollectionChanged. Days already in the collection are
                            // subscribed directly in the loop below.
                            year.HolidayDays.CollectionChanged += this.OnHolidayDay_CollectionChanged;
                            foreach (HolidayDay day in year.HolidayDays)
                            {
                                day.PropertyChanged += this.OnHolidayDayPropertyChanged;
                            }
                        }

                        HolidayComunities.Add(cm);
                    }
                }
            }
        }

        //Löschen
        private void DeleteHolidayDay(HolidayDay day)
        {
            if (day == null)
            {
                return;
            }

            WPFMessageBoxResult result =
                WPFMessageBox.Show(String.Format(TachiFox.Properties.Resources.Window_Title_Program, TFProUIStrings.HolidayCalendarMenuDeleteDay),
                TFProUIStrings.HolidayCalendarMenuDeleteDayQuestion,
                WPFMessageBoxButtons.OKCancel,
                WPFMessageBoxImage.Question);
            if (result == WPFMessageBoxResult.OK)
            {
                // The day leaves its year's list when it was never stored or the database delete
                // succeeds; otherwise the error box is shown.
                if (day.ID <= 0 || HolidayDay.Delete(day.ID))
                {
                    // Takes the first year whose day list contains this day. Removing the day
                    // raises CollectionChanged, which unsubscribes the property handler.
                    HolidayYear year = SelectedHolidayYear ?? HolidayComunities.SelectMany(c => c.Years).FirstOrDefault(y => y.HolidayDays != null && y.HolidayDays.Contains(day));
                    if (year != null && year.HolidayDays != null)
                    {
                        year.HolidayDays.Remove(day);
                    }
                }
                else
                {
                    WPFMessageBox.Show(String.Format(TachiFox.Properties.Resources.Window_Title_Program, TFProUIStrings.HolidayCalendarMenuDeleteDay),
                        TFProUIStrings.HolidayCalendarMenuDeleteDayError + " " + TFProUIStrings.TryAgain,
                        WPFMessageBoxButtons.OK,
                        WPFMessageBoxImage.Error);
                }
            }
        }

        public ICommand DeleteEntryCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(param => this.DeleteHolidayDay(param as HolidayDay)));
            }
        }

        //Speichern
        private void SaveHolidayDay(HolidayDay day)
        {
            if (day == null)
            {
                return;
            }
            TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay specialDay = null;

            day.ProgramLanguage = ProgramLanguage;

            int res = 0;

            double fullTimeHours = 0;

            // The setting is parsed with the invariant culture, so "8.5" gives 8.5 hours. A
            // missing or empty value leaves 0, which makes every computed duration zero, and a
            // non-numeric value makes Double.Parse throw.
            string fullTimeWorkHours = SettingManager.Instance.Settings["FullTimeWorkHours"];

            if (!String.IsNullOrEmpty(fullTimeWorkHours))
            {
                fullTimeHours = Double.Parse(fullTimeWorkHours, CultureInfo.InvariantCulture);
            }

            if (!String.IsNullOrEmpty(day.DisplayName))
            {
                // NameFR takes the display name when the program runs in French; NameDE takes it in
                // German, and in French only while it is still empty.
                if (ProgramLanguage != Base.Language.French || String.IsNullOrEmpty(day.NameDE))
                    day.NameDE = day.DisplayName;
                if (ProgramLanguage == Base.Language.French)
                {
                    day.NameFR = day.DisplayName;
                }
            }


            #region Save data

            // An ID of 0 or lower marks a day not yet stored, so it is inserted. Any other day is
            // updated.
            if (day.ID <= 0)
            {
                res = day.Save(day.ID_FeiertagJahr,true);

                //UPDATE SPECIALDAY
                long idHolidayScheme = HolidayYear.GetSchemeIdById(day.ID_FeiertagJahr);

                // Special days are made only for a day that was stored.
                if (res > 0 && idHolidayScheme > 0)
                {
                    // One special day is created and saved for each valid user of the scheme. The
                    // result of each save is not checked, and these saves do not change res.
                    List<User> users = User.GetUsersByHolidaySchemeId(idHolidayScheme);
                    if (users != null)
                    {
                        foreach (User user in users)
                        {
                            if (user != null && user.IsValid)
                            {
                                // Zero start and end times with IsFullDay true. The duration is
                                // the full-time hours times the day's share, so 8 hours with a
                                // share of 0.5 gives 4 hours.
                                specialDay = new TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay { UserID = user.ID, HolidayID = day.ID, SpecialDayTypeID = (long)SpecialDayTypes.Holiday, StartDate = day.Date, StartTimeString = TimeSpan.Zero.ToString24TimeFormat(), EndTimeString = TimeSpan.Zero.ToString24TimeFormat(), DurationString = TimeSpan.FromHours(fullTimeHours * day.Share).ToString24TimeFormat(), IsFullDay = true, SeriesIndex = 0, Comment = day.DisplayName };
                                specialDay.Save();
                            }
                        }
                    }
                }
            }
            else
            {
                res = day.Update(day.ID_FeiertagJahr);

                //UPDATE SPECIALDAY
                if (res > 0)
                {
                    //WichtigeTermine aktualisieren
                    specialDay = TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.LoadByHolidayDayID(day.ID);
                    if (specialDay != null)
                    {
                        specialDay.Comment = day.DisplayName;
                        specialDay.StartDate = day.Date;
                        specialDay.DurationString = TimeSpan.FromHours(fullTimeHours * day.Share).ToString24TimeFormat();

                        specialDay.UpdateByHolidayDayID();
                    }
                }
            }

            // The message depends only on the day's insert or update result, not on the
            // special-day writes.
            if (res > 0)
            {
                WPFMessageBox.Show(String.Format(TachiFox.Properties.Resources.Window_Title_Program, TFProUIStrings.HolidayCalendarMenuCreateDay),
                    TachiFox.Properties.Resources.Process_Sucessful,
                    WPFMessageBoxButtons.OK,
                    WPFMessageBoxImage.Information);
            }
            else
            {
                WPFMessageBox.Show(String.Format(TachiFox.Properties.Resources.Window_Title_Program, TFProUIStrings.HolidayCalendarMenuCreateDay),
                    TachiFox.Properties.Resources.Process_Error + " " + TFProUIStrings.TryAgain,
                    WPFMessageBoxButtons.OK,
                    WPFMessageBoxImage.Error);
            }
            #endregion
        }

        public ICommand SaveCommand
        {
            get
            {
                
                // CanSave supplies the command's can-execute check, so saving is enabled only for
                // a non-null day whose IsValid is true.
                return _saveCommand ?? (_saveCommand = new RelayCommand(param => this.SaveHolidayDay(param as HolidayDay), param => this.CanSave(param as HolidayDay)));
            }
            
        }

        public bool CanSave(HolidayDay day)
        {
            if (day == null)
            {
                return false;
            }
            return day.IsValid;
        }

        private void CreateNewClick(HolidayYear year)
        {
            if (year == null || year.HolidayDays == null)
            {
                return;
            }

            // The new date keeps today's month and day but uses the holiday year, with the day
            // capped at that month's length. For example, 29 February with year 2025 becomes 28
            // February 2025, because DaysInMonth(2025, 2) is 28.
            DateTime dt = DateTime.Now;

            ObservableCollection<HolidayDay> collection = year.HolidayDays;

            // The new day has ID 0, so a later save inserts it. Adding it raises
            // CollectionChanged, which subscribes the property handler.
            collection.Add(new HolidayDay { ID_FeiertagJahr = year.ID, ID_GUID = Guid.NewGuid(), ID_Scheme_GUID = year.ID_Scheme_GUID, DisplayName = "", Date = new DateTime(year.Year, dt.Month, Math.Min(dt.Day, DateTime.DaysInMonth(year.Year, dt.Month))) });
        }

        private void OnHolidayDay_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (HolidayDay item in e.NewItems)
                {
                    //Watch property changes of the newly added day
                    item.PropertyChanged += OnHolidayDayPropertyChanged;
                }
            }

            if (e.OldItems != null && e.OldItems.Count != 0)
            {
                foreach (HolidayDay item in e.OldItems)
                {
                    //Stop watching property changes of the removed day
                    item.PropertyChanged -= OnHolidayDayPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Reacts only to DisplayName or Date changes. It scans every day of every year in every
        /// community for another day that has the same year ID, a different GUID, the same trimmed
        /// case-insensitive name and the same date.
        /// </summary>
        private void OnHolidayDayPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            HolidayDay day = (HolidayDay)sender;

            if (day == null)
            {
                return;
            }

            int count = 0;
            if (!(e.PropertyName == "DisplayName" || e.PropertyName == "Date"))
                return;
            if (HolidayComunities == null)
                return;
            foreach (HolidayComunity comunity in HolidayComunities)
            {
                foreach (HolidayYear year in comunity.Years)
                {
                    foreach (HolidayDay d in year.HolidayDays)
                    {
                        // For example, "Easter " and "easter" on the same date in the same year,
                        // with different GUIDs, count as a match.
                        if (d.ID_FeiertagJahr == day.ID_FeiertagJahr && d.ID_GUID != day.ID_GUID
                            && d.DisplayName.Trim().ToLower() == day.DisplayName.Trim().ToLower() && d.Date == day.Date)
                        {
                            ++count;
                        }
                        // The flag is reset on every pass and set to true only on the first match,
                        // which then returns at once. It ends false only after a full scan finds
                        // nothing. If there are no days at all, it keeps its old value.
                        day.IsDescriptionExist = false;
                        if (count <= 0)
                            continue;
                        day.IsDescriptionExist = true;
                        return;
                        
                    }
                }
            }
        }
    }
}
