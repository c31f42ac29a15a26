/*
 * Lists holiday calendar schemes and lets the user edit, save or delete them. LoadedEvent loads
 * the stored flat scheme rows and turns each one into a HolidayCalendarScheme in
 * HolidayCalendarSchemes. The commands then act on one row, found by its ID_GUID. Saving builds a
 * country, region and community tree from the row and either inserts it, or updates it and resyncs
 * the holiday days of each user that User.GetUsersByHolidaySchemeId returns for the scheme. The
 * collection's change handler subscribes to every added row's PropertyChanged, so a country change
 * resets the region and a description change flags duplicates. Edit and create requests go out to
 * listeners through the BtnEditItemClicked event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using NLog;
using TachiFox.Properties.Resx.TFPro;
using TachiFoxLib;
using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using TachiFoxLib.Models.Content.HolidayModel;
using TachiFoxLib.Models.Content.SpecialDayModel;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData.Holiday
{
    /// <summary>
    /// Rows are looked up in the commands by ID_GUID rather than by ID, because Save treats an ID
    /// of zero or below as a scheme that is not yet stored.
    /// </summary>
    class HolidayCalendarSchemeViewData : HolidayCalendarBaseViewData
    {
        #region privat Properties

        /// <summary>
        /// Used during loading to record stored country names that match no country item.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Backs CreateNewCommand, not a separate click command.
        /// </summary>
        private RelayCommand _clickCommand;
        private RelayCommand _loadedEvent;
        private RelayCommand _deleteEntryCommand;
        private RelayCommand _saveCommand;
        private RelayCommand _editCommand;
        private RelayCommand _createNewCommand;
        private ObservableCollection<HolidayCalendarBaseViewData.HolidayCalendarScheme> _holidayCalendarSchemes;

        /// <summary>
        /// Result of the last LoadScheme call made by OnLoaded.
        /// </summary>
        private HolidaySchemeFlatCollection _schemeItems;


        #endregion

        #region HolidayCalendarSchemeViewData

        /// <summary>
        /// Sets only DisplayName. DefaultYears is left unset here; whatever it holds when rows are
        /// built is passed to each row's SetDefaultYears.
        /// </summary>
        public static HolidayCalendarSchemeViewData Create(string displayName)
        {
            return new HolidayCalendarSchemeViewData()
                                    {
                                        DisplayName = displayName,
                                    };
        }

        /// <summary>
        /// Runs each time LoadedEvent executes. It clears the collection before refilling it, so a
        /// repeated Loaded does not add the rows twice. The finally block restores the normal
        /// cursor even when loading throws.
        /// </summary>
        void OnLoaded()
        {
            try
            {
                System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                _schemeItems = HolidaySchemeFlat.LoadScheme(-1, -1, true, false);
                HolidayCalendarSchemes.Clear();
                SetSchemeItems(_schemeItems);
            }
            finally
            {
                System.Windows.Input.Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// With null or no input it adds a single blank row through SetNewSchemeItem and stops.
        /// Otherwise each flat row becomes one scheme row. If every input row is skipped as
        /// "default", the collection stays empty.
        /// </summary>
        void SetSchemeItems(HolidaySchemeFlatCollection schemeItems)
        {
            HolidayCalendarBaseViewData.HolidayCalendarScheme scheme = null;
            HolidayYear year = null;

            try
            {
                if (schemeItems == null || !schemeItems.Any())
                {
                    SetNewSchemeItem();
                    return;
                }

                foreach (HolidaySchemeFlat schemeitem in schemeItems)
                {
                    // A Comment equal to "default", ignoring case and surrounding spaces, marks a
                    // row that is not shown in the list.
                    if (!string.IsNullOrEmpty(schemeitem.Comment))
                    {
                        if (schemeitem.Comment.ToLower().Trim() == "default")
                            continue;
                    }

                    scheme = new HolidayCalendarBaseViewData.HolidayCalendarScheme(false);
                    scheme.SetDefaultYears(this.DefaultYears, false);
                    scheme.ID = schemeitem.ID;
                    
                    // A new Guid is made on every load. A Guid held by the view only finds its row
                    // until the next reload.
                    scheme.ID_GUID = Guid.NewGuid();

                    scheme.Description = schemeitem.Description;
                    scheme.Region = schemeitem.RegionName;
                    scheme.City = schemeitem.ComunityName;
                    scheme.SelectedCountry = scheme.GetCountryItemByName(schemeitem.CountryName);

                    // If the stored country name has no match, the same country's name in the
                    // other language is tried. For example, a stored "Suisse" is looked up as
                    // "Schweiz", and "Deutschland" as "Allemagne".
                    if (scheme.SelectedCountry == null)
                    {
                        if (schemeitem.CountryName == "Schweiz")
                            scheme.SelectedCountry = scheme.GetCountryItemByName("Suisse");
                        if (schemeitem.CountryName == "Suisse")
                            scheme.SelectedCountry = scheme.GetCountryItemByName("Schweiz");
                        if (schemeitem.CountryName == "France")
                            scheme.SelectedCountry = scheme.GetCountryItemByName("Frankreich");
                        if (schemeitem.CountryName == "Frankreich")
                            scheme.SelectedCountry = scheme.GetCountryItemByName("France");
                        if (schemeitem.CountryName == "Allemagne")
                            scheme.SelectedCountry = scheme.GetCountryItemByName("Deutschland");
                        if (schemeitem.CountryName == "Deutschland")
                            scheme.SelectedCountry = scheme.GetCountryItemByName("Allemagne");
                    }

                    // A bare SelectionItem is the last resort, so SelectedCountry is not null
                    // after loading. The unmatched name is logged at Info level.
                    if (scheme.SelectedCountry == null)
                    {
                        scheme.SelectedCountry = new SelectionItem<int, string>();
                        logger.Info("Country {0} not defined", schemeitem.CountryName);
                    }

                    scheme.SelectedRegion = scheme.GetRegionItemByName(scheme.Region);
                    // RegionID becomes -1 when the region text matches no region item.
                    // OnSchemeItemPropertyChanged treats a negative RegionID on a Swiss row as
                    // unset.
                    scheme.RegionID = scheme.SelectedRegion != null ? scheme.SelectedRegion.ID : -1;

                    scheme.CreateDate = schemeitem.CreateDate;
                    scheme.Source = schemeitem.Source;
                    scheme.ChangeDate = schemeitem.ChangeDate;
                    scheme.Change = schemeitem.Change;
                    scheme.Comment = schemeitem.Comment;

                    // Each stored year either reuses the row's year item with the same Year or is
                    // added to Years. It then takes the stored ID, is marked active and goes into
                    // both SelectedYears and SelectedYearsOrgin. The two lists therefore start out
                    // equal, and Save compares them through CountDiffSelectedAndOrginYears.
                    if (schemeitem.HolidayYears != null && schemeitem.HolidayYears.Count > 0)
                    {
                        foreach (var schemeitemYear in schemeitem.HolidayYears)
                        {
                            year = scheme.GetYearItemByYear(schemeitemYear.Year);

                            if (year == null)
                            {
                                scheme.Years.Add(schemeitemYear);
                                year = schemeitemYear;
                            }

                            if (year != null)
                            {
                                year.ID = Convert.ToInt32(schemeitemYear.ID);
                                year.IsActive = true;
                                scheme.SelectedYears.Add(year);
                                scheme.SelectedYearsOrgin.Add(year);
                            }
                        }
                    }


                    HolidayCalendarSchemes.Add(scheme);
                }

            }
            finally
            {
                scheme = null;
                year = null;
            }

        }

        /// <summary>
        /// Appends an empty row whose City is the localized "All" text and whose years come from
        /// DefaultYears with the true flag. SetSchemeItems calls it when there is nothing to load.
        /// </summary>
        public void SetNewSchemeItem()
        {
            HolidayCalendarBaseViewData.HolidayCalendarScheme scheme = new HolidayCalendarBaseViewData.HolidayCalendarScheme();
            scheme.ID_GUID = Guid.NewGuid();
            scheme.City = TFProUIStrings.All;
            scheme.SetDefaultYears(this.DefaultYears, true);
            this.HolidayCalendarSchemes.Add(scheme);
        }

        #endregion

        #region BtnEditItemClicked

        public delegate void BtnEditItemClickedHandler(object sender, EventArgs args);
        /// <summary>
        /// Raised by EditCommand and CreateNewCommand. The scheme row is the sender, not this view
        /// model, and the EventArgs are empty.
        /// </summary>
        public event BtnEditItemClickedHandler BtnEditItemClicked;

        private void EditItem(HolidayCalendarBaseViewData.HolidayCalendarScheme holidayCalScheme)
        {
            // The delegate is copied to a local before the null check, so a handler removed
            // between the check and the call cannot cause a null invocation.
            BtnEditItemClickedHandler handler = BtnEditItemClicked;
            EventArgs e = new EventArgs();
            if (handler != null)
                handler(holidayCalScheme, e);
        }

        /// <summary>
        /// Runs for SaveCommand with a row's ID_GUID. It returns silently when no row matches or
        /// the row is not IsValid. It shows an error when another row has the same country, region
        /// and city. Otherwise it builds a one-branch HolidayScheme, HolidayCountry, HolidayRegion,
        /// HolidayComunity tree from the row and inserts or updates it.
        /// </summary>
        private void SaveScheme(Guid? guid)
        {
            if (!guid.HasValue)
                return;

            if (guid == null)
                return;

            HolidayCalendarBaseViewData.HolidayCalendarScheme scheme = HolidayCalendarSchemes.FirstOrDefault(i => i.ID_GUID == guid);

            if (scheme == null)
                return;

            if (!scheme.IsValid)
            {
                return;
            }

            // Duplicate check against the other rows in memory. Rows not shown in the list, such
            // as skipped "default" schemes, are not compared.
            if (this.IsSchemeIndexExist(scheme))
            {
                WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, TFProUIStrings.HolidayCalendarMenuUpdateScheme)
                                    , TFProUIStrings.MsgValidationIndexAlreadyExist
                                    , WPFMessageBoxButtons.Ok
                                    , WPFMessageBoxImage.Error
                                   );
                return;
            }

            // The view model's ProgramLanguage is stored with the scheme; it defaults to German.
            HolidayScheme scheme2Save = new HolidayScheme()
            {
                ID = scheme.ID,
                Version = scheme.Version,
                CreateDate = scheme.CreateDate,
                ChangeDate = scheme.ChangeDate,
                Change = scheme.Change,
                Comment = scheme.Comment,
                SourcePath = scheme.Source,
                ProgramLanguage = this.ProgramLanguage
            };
            // Code first holds the numeric country ID as text. The switch below replaces it for
            // the three known IDs.
            HolidayCountry holidayCountry = new HolidayCountry()
            {
                ID_Scheme = scheme.ID,
                Code = scheme.SelectedCountry.ID.ToString(),
                NameDE = scheme.SelectedCountry != null ? scheme.SelectedCountry.Title : scheme.SelectedCountry.ID.ToString()
            };
            


            if (String.IsNullOrEmpty(holidayCountry.NameDE) == false)
            {
                // Applies only when the country has a name. ID 1 becomes "CH", ID 2 "DE" and ID 3
                // "FR". Any other ID keeps its numeric text, so ID 7 stays "7".
                switch (scheme.SelectedCountry.ID)
                {
                    case 1:
                        holidayCountry.Code = "CH";
                        break;
                    case 2:
                        holidayCountry.Code = "DE";
                        break;
                    case 3:
                        holidayCountry.Code = "FR";
                        break;
                    default:
                        break;
                }
            }

            // For ID 1 (Switzerland) the region name comes from the selected region item. Other
            // countries use the typed Region text.
            HolidayRegion holidayRegion = new HolidayRegion()
            {
                ID_Scheme = scheme.ID,
                NameDE =  scheme.SelectedCountry.ID != 1  ? scheme.Region : scheme.SelectedRegion.Title,
            };
            // Code starts as the region name and stays null or empty when the name is.
            holidayRegion.Code = holidayRegion.NameDE;
            if (String.IsNullOrEmpty(holidayRegion.NameDE) == false)
            {
                holidayRegion.Code = holidayRegion.Code.ToUpper();

                // The region code is the upper-cased name, cut to its first five characters when
                // longer. "Bavaria" gives "BAVAR".
                if (holidayRegion.NameDE.Length > 5)
                {
                    holidayRegion.Code = holidayRegion.Code.Substring(0, 5);
                }
            }

            HolidayComunity holidayComunity = new HolidayComunity()
            {
                ID_Scheme = scheme.ID,
                Description = scheme.Description,
                NameDE = scheme.City
            };
            // The community code is the city name upper-cased with no length limit, so "Bern"
            // gives "BERN".
            holidayComunity.Code = holidayComunity.NameDE;
            if (String.IsNullOrEmpty(holidayComunity.NameDE) == false)
            {
                holidayComunity.Code = holidayComunity.Code.ToUpper();
            }

            // When at least one year is selected, every entry in Years is copied into the
            // community, not only the selected ones. With no year selected, the community's Years
            // is left as the model created it.
            if (scheme.SelectedYears != null && scheme.SelectedYears.Any())
            {
                holidayComunity.Years = new ObservableCollection<HolidayYear>();
                foreach (var year in scheme.Years)
                {
                    holidayComunity.Years.Add(year);
                }
            }

           

            // Each level gets its single child added, and the child list is created first when the
            // model left it null.
            if (holidayRegion.HolidayComunities == null)
            {
                holidayRegion.HolidayComunities = new List<HolidayComunity>();
            }
            holidayRegion.HolidayComunities.Add(holidayComunity);

            if (holidayCountry.HolidayRegions == null)
            {
                holidayCountry.HolidayRegions = new List<HolidayRegion>();

            }
            holidayCountry.HolidayRegions.Add(holidayRegion);

            if (scheme2Save.HolidayCountries == null)
            {
                scheme2Save.HolidayCountries = new List<HolidayCountry>();
            }
            scheme2Save.HolidayCountries.Add(holidayCountry);


            // Starts as Ok, so an update goes ahead without a prompt when no years changed.
            WPFMessageBoxResult answer = WPFMessageBoxResult.Ok;


            int saveResult = 0;
            // An ID of zero or below means the scheme is not stored yet, so Save inserts it. The
            // new ID is copied back to the row so that the next save updates instead.
            if (scheme.ID <= 0)
            {
                saveResult = scheme2Save.Save();
                scheme.ID = scheme2Save.ID;
            }
            else
            {
                // For a stored scheme, a positive number of changed years brings up a confirmation
                // naming the description and the count. Cancel returns without saving anything.
                int nbrOfYear = scheme.CountDiffSelectedAndOrginYears();
                if(nbrOfYear > 0)
                {
                    answer = WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, TFProUIStrings.HolidayCalendarMenuUpdateScheme),
                                                                string.Format(TFProUIStrings.HolidayCalendarMenuDeleteSchemeQuestionYear, scheme.Description, nbrOfYear) + Environment.NewLine + Environment.NewLine + TFProUIStrings.HolidayCalendarDaySaveQuestion + Environment.NewLine,
                                                                WPFMessageBoxButtons.OkCancel, WPFMessageBoxImage.Question);
                }

                 if (answer == WPFMessageBoxResult.Ok)
                 {
                     // As with Save, a result above zero counts as success.
                     saveResult = scheme2Save.Update(scheme.ID);
                     if (saveResult > 0)
                     {
                         // After a successful update, the scheme's holiday days are pushed to each
                         // user returned for the scheme through
                         // SpecialDay.SyncHolidayDaysByUserId.
                         HolidayDayCollection holidayDays =  HolidayDay.LoadCollectionBySchemeId(scheme.ID);
                         if (holidayDays != null)
                         {
                             // 8.5 hours is used when the FullTimeWorkHours setting is empty.
                             // Otherwise the setting is parsed with the invariant culture, so it
                             // must be written as "8.5", not "8,5". A value that is not a number
                             // throws, and nothing here catches it.
                             double fullTimeWorkHours = 8.5;
                             string value = SettingManager.Instance.Settings["FullTimeWorkHours"];
                             if (!string.IsNullOrEmpty(value))
                             {
                                 fullTimeWorkHours = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                             }

                             List<User> users = User.GetUsersByHolidaySchemeId(scheme.ID);
                             if (users != null)
                             {
                                 foreach (var user in users)
                                 {
                                             TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.SyncHolidayDaysByUserId(user.ID, holidayDays, fullTimeWorkHours);
                                 }
                             }
                         }

                         // The current selection becomes the new baseline, so the next save asks
                         // only about years changed after this one.
                         scheme.SelectedYearsOrgin = new HolidayYearList();
                         scheme.SelectedYearsOrgin.AddRange(scheme.SelectedYears);
                         WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, TFProUIStrings.HolidayCalendarMenuUpdateScheme),
                                          Properties.Resources.Process_Sucessful,
                                          WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Information);
                         // The update path returns here after its own success message. A failed
                         // update falls through to the warning below.
                         return;
                     }
                 }
                 else
                 {
                     return;
                 }
               
            }


            // Reached after an insert, or after an update that did not succeed. A positive result
            // shows the created message; anything else shows the retry warning.
            if (saveResult > 0)
            {
                WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, TFProUIStrings.HolidayCalendarMenuCreateScheme)
                                    , TFProUIStrings.HolidayCalendarSaveSchemeOk + Environment.NewLine
                                    , WPFMessageBoxButtons.Ok
                                    , WPFMessageBoxImage.Information
                                   );
            }
            else
            {
                WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, TFProUIStrings.HolidayCalendarMenuCreateScheme)
                                    , TFProUIStrings.HolidayCalendarSaveSchemeErrorAndTryAgain
                                    , WPFMessageBoxButtons.Ok
                                    , WPFMessageBoxImage.Warning
                                   );
            }

        }

       

        #endregion

        #region close

        public delegate void HolidayCalendarSchemeViewClose(object sender, EventArgs args);
        public event HolidayCalendarSchemeViewClose OnClose;   


        /// <summary>
        /// Raises OnClose with this view model as the sender.
        /// </summary>
        private void Closed()
        {
            HolidayCalendarSchemeViewClose handler = OnClose;
            EventArgs e = new EventArgs();
            if (handler != null)
                handler(this, e);
        }


        #endregion

        #region DeleteScheme

        /// <summary>
        /// Runs for DeleteEntryCommand with a row's ID_GUID. Deletion is refused with an alert when
        /// User.GetUserByHolidaySchemeId returns a user whose IsValid is true. The row leaves the
        /// list only when HolidaySchemeFlat.Delete reports success; otherwise it stays and a
        /// warning is shown.
        /// </summary>
        private void DeleteScheme(Guid? guid)
        {
            if (!guid.HasValue)
                return;

            if (guid == null)
                return;

            HolidayCalendarBaseViewData.HolidayCalendarScheme scheme =
               this.HolidayCalendarSchemes.FirstOrDefault(i => i.ID_GUID == guid);

            if (scheme == null)
                return;


            User user = User.GetUserByHolidaySchemeId(scheme.ID);
            if(user != null)
            {
                if (user.IsValid)
                {
                    WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, TFProUIStrings.HolidayCalendarMenuDeleteScheme)
                                      , TFProUIStrings.HolidayCalendarMenuDeleteSchemeIsRelatedToUser
                                      , WPFMessageBoxButtons.Ok
                                      , WPFMessageBoxImage.Alert
                                     );
                    return;
                }

            }

            if(HolidaySchemeFlat.Delete(scheme.ID))
            {
                // Removing the row also detaches its PropertyChanged handler through
                // OnHolidaySchemes_CollectionChanged.
                this.HolidayCalendarSchemes.Remove(scheme);
            }
            else
            {
                WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, TFProUIStrings.HolidayCalendarMenuDeleteScheme)
                                    , TFProUIStrings.HolidayCalendarMenuDeleteSchemeError + TFProUIStrings.TryAgain
                                    , WPFMessageBoxButtons.Ok
                                    , WPFMessageBoxImage.Warning
                                   );
            }
        }

        #endregion

        #region IsSchemeIndexExist

        /// <summary>
        /// Returns true as soon as another row, one with a different ID_GUID, has the same country
        /// title, region and city, all compared trimmed and lower-cased. For example, two rows with
        /// Schweiz, the same region item and "All" match, but a row never matches itself.
        /// </summary>
        private bool IsSchemeIndexExist(HolidayCalendarBaseViewData.HolidayCalendarScheme item)
        {
            if (this.HolidayCalendarSchemes == null)
            {
                return false;
            }

            int count = 0;
            string itemRegion = "";
            string calendarRegion = "";
            
            foreach (var calendar in this.HolidayCalendarSchemes)
            {
                // Swiss schemes compare the selected region titles, and ids above 1 compare the
                // typed Region text. For ids below 1, or a SelectedRegion that is null, the string
                // stays empty, so region does not affect the match.
                itemRegion = calendarRegion = "";
                if(item.SelectedCountry.ID == 1) // Schweiz
                {
                    if (item.SelectedRegion != null)
                    {
                        itemRegion = item.SelectedRegion.Title.Trim().ToLower();
                    }
                    if (calendar.SelectedRegion != null)
                    {
                        calendarRegion = calendar.SelectedRegion.Title.Trim().ToLower();
                    }
                }
                else if (item.SelectedCountry.ID > 1)// Deutschland || Frankreich
                {
                    itemRegion = item.Region.Trim().ToLower();
                    calendarRegion = calendar.Region.Trim().ToLower();
                }

                if (item.ID_GUID != calendar.ID_GUID
                    && item.SelectedCountry.Title.Trim().ToLower() == calendar.SelectedCountry.Title.Trim().ToLower()
                    && itemRegion == calendarRegion
                    && item.City.Trim().ToLower() == calendar.City.Trim().ToLower())
                {
                    count++;
                }

                // The row being checked loses its duplicate-description flag on each loop pass. A
                // later Description change sets it again through OnSchemeItemPropertyChanged.
                item.IsDescriptionExist = false;

                if(count > 0)
                {
                    return true;
                }
            }

            return false;
            
        }

        #endregion

        #region public Properties
        public int NbrOfStoredHolidayCalendar { get; set; }
        /// <summary>
        /// Read when rows are built in SetSchemeItems, in SetNewSchemeItem and on the first
        /// CreateNewCommand get.
        /// </summary>
        public List<HolidayYear> DefaultYears { get; set; }
        #endregion

        #region TFProUIStrings

        public string InfoTextTop
        {
            get{ return TFProUIStrings.HoldayCalendarTopText;}
        }

        public string BtnCreateNewText
        {
            get{return TFProUIStrings.HolidayCalendarMenuCreateScheme;}
        }
        #endregion
     
       

        #region ImageSources

        /// <summary>
        /// Each get calls ToBitmapImage again; nothing is cached here.
        /// </summary>
        public BitmapImage ImageSaveSymbol
        {
            get { return CustomExtensions.ToBitmapImage(TFProUIStrings.SaveSymbol); }
        }

        public BitmapImage ImageDeleteSymbol
        {
            get { return CustomExtensions.ToBitmapImage(TFProUIStrings.DeleteSymbol); }
        }

        public BitmapImage ImageMagGlass
        {
            get { return CustomExtensions.ToBitmapImage(Properties.Resources.magnifyGlass); }
        }

        #endregion



        /// <summary>
        /// Created on first access, and the change handler is attached only then. Every row added
        /// later, including through Insert, gets its PropertyChanged subscription.
        /// </summary>
        public ObservableCollection<HolidayCalendarScheme> HolidayCalendarSchemes
        {
            get
            {
                if (_holidayCalendarSchemes != null)
                    return _holidayCalendarSchemes;

                _holidayCalendarSchemes = new ObservableCollection<HolidayCalendarScheme>();
                _holidayCalendarSchemes.CollectionChanged += OnHolidaySchemes_CollectionChanged;

                return _holidayCalendarSchemes;
            }
        }

        #region ProgramLanguage

        private Language _language = Language.German;
        public Language ProgramLanguage
        {
            get { return _language; }
            set
            {
                _language = value;
            }
        }


        #endregion

        #region ICommand

        public System.Windows.Input.ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    // The parameter is cast with "as", so a parameter that is not a scheme raises
                    // the event with a null sender.
                    _editCommand = new RelayCommand((param) => EditItem(param as HolidayCalendarBaseViewData.HolidayCalendarScheme));
                }

                return _editCommand;
            }
        }

        /// <summary>
        /// The blank row is built once, on the first get, and captured by the command. Every
        /// execution passes that same object to BtnEditItemClicked, and it is never added to
        /// HolidayCalendarSchemes here.
        /// </summary>
        public System.Windows.Input.ICommand CreateNewCommand
        {
            get
            {
                if (_clickCommand == null)
                {
                    HolidayCalendarBaseViewData.HolidayCalendarScheme scheme = new HolidayCalendarBaseViewData.HolidayCalendarScheme();
                    scheme.ID_GUID = Guid.NewGuid();
                    scheme.City = TFProUIStrings.All;
                    scheme.SetDefaultYears(this.DefaultYears, true);
                    _clickCommand = new RelayCommand((param) => EditItem(scheme));
                }
                return _clickCommand;
            }
        }

        public System.Windows.Input.ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // "as Guid?" yields null for anything other than a boxed Guid, which CanSave
                    // and SaveScheme both treat as nothing to do.
                    _saveCommand = new RelayCommand((param) => SaveScheme(param as Guid?) , (param) => CanSave(param as Guid?));
                }
                return _saveCommand;
            }
        }

        /// <summary>
        /// Makes the save action available only for a matching row whose IsValid is true. The
        /// duplicate-index check runs later, inside SaveScheme.
        /// </summary>
        public bool CanSave(Guid? guid)
        {
            if (!guid.HasValue)
                return false;

            HolidayCalendarBaseViewData.HolidayCalendarScheme scheme = HolidayCalendarSchemes.FirstOrDefault(i => i.ID_GUID == guid);

            if (scheme == null)
            {
                return false;
            }

            return scheme.IsValid;
        }

        /// <summary>
        /// Gets the LoadedEvent
        /// </summary>
        public System.Windows.Input.ICommand LoadedEvent
        {
            get
            {
                // Created once. Each execution reloads everything from storage through OnLoaded.
                return _loadedEvent
                    ?? (_loadedEvent = new RelayCommand(param => this.OnLoaded()));
            }
        }


        /// <summary>
        /// Gets the DeleteEntryCommand
        /// </summary>
        public System.Windows.Input.ICommand DeleteEntryCommand
        {
            get
            {
                return _deleteEntryCommand
                    ?? (_deleteEntryCommand = new RelayCommand((param) => DeleteScheme(param as Guid?)));
            }
        }

        #endregion

     

        #region CreateNewCommand

        private void CreateNew(string param)
        {
            this.SetNewSchemeItem();
        }

        #endregion

        #region OnHolidaySchemes_CollectionChanged

        /// <summary>
        /// Keeps handler subscriptions in step with the collection's add and remove events: added
        /// rows get OnSchemeItemPropertyChanged, removed rows lose it.
        /// </summary>
        private void OnHolidaySchemes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // add listener for each new item
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (HolidayCalendarBaseViewData.HolidayCalendarScheme scheme in e.NewItems)
                {
                    scheme.PropertyChanged += OnSchemeItemPropertyChanged;
                }
            }

            // remove listener from removed item
            if (e.OldItems != null && e.OldItems.Count != 0)
            {
                foreach (HolidayCalendarBaseViewData.HolidayCalendarScheme scheme in e.OldItems)
                {
                    scheme.PropertyChanged -= OnSchemeItemPropertyChanged;
                }
            }
        }
        #endregion

        #region OnSchemeItemPropertyChanged

        /// <summary>
        /// A SelectedCountry change removes the row and inserts it again at the same index, which
        /// raises remove and add notifications for bound views. In between, a Swiss row with
        /// RegionID below 0 gets RegionID 1, and the typed Region text is cleared. A Description
        /// change sets IsDescriptionExist when another row has the same trimmed, lower-cased
        /// description.
        /// </summary>
        private void OnSchemeItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            HolidayCalendarBaseViewData.HolidayCalendarScheme scheme = (HolidayCalendarBaseViewData.HolidayCalendarScheme)sender;

            if (scheme != null)
            {
                if (e.PropertyName == "SelectedCountry")
                {
                    int index = HolidayCalendarSchemes.IndexOf(scheme);
                    // The remove and insert pass through OnHolidaySchemes_CollectionChanged, which
                    // detaches the handler and attaches it again, so it stays attached once.
                    HolidayCalendarSchemes.RemoveAt(index);

                    if(scheme.SelectedCountry.ID == 1 && scheme.RegionID < 0)
                    {
                        scheme.RegionID = 1;
                    }

                    scheme.Region = string.Empty;

                    HolidayCalendarSchemes.Insert(index, scheme);
                }
                else if (e.PropertyName == "Description")
                {
                    // The -1 takes the row itself out of the count. With three rows described
                    // "Bern", the count is 2 and the flag is set.
                    int count = this.HolidayCalendarSchemes.Count(i => (i.Description.Trim().ToLower() == scheme.Description.Trim().ToLower())) - 1;
                    scheme.IsDescriptionExist = (count) > 0 ? true : false;
                }
            }
        }

        #endregion
    }
}
