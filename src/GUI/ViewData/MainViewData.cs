/*
 * Main window view model. Its commands take a string parameter from the view and dispatch it
 * through switch-based handlers. Each handler either starts a worker or builds a workspace view
 * model and passes it to ShowWorkspace. ShowWorkspace owns the Workspaces collection, and that
 * collection's change handler hooks each workspace's close request; closing the last workspace
 * brings back the home overview with its driver, vehicle and company card alert lists. The
 * constructor must set the INI path before OnCreated reads licence and holiday data, and
 * LoadedEvent then runs the portal and date checks. The static DDD import methods either use a
 * file dialog and message box or silently import one given path.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using System.Threading;

using NLog;

using TachiFoxLib.Models;
using TachiFoxLib.Models.Activate;
using TachiFoxLib.Models.Communication;
using TachiFoxLib.Models.Content;
using TachiFoxLib.Models.Content.HolidayModel;

using TachiFoxLib.Models.Directory;
using TachiFoxLib.Models.Export;
using TachiFoxLib.Models.INI;
using TachiFoxLib.Models.SmartCard;
using TachiFoxLib.Models.SQL;
using TachiFoxLib.Models.TachoDrive;

using TachiFoxLib.Models.TachoDrive.InternalData;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;
using TachiFoxLib.OS.IO;

using TachiFox.GUI.View;
using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.View.UserControls.Holiday;

using TachiFox.GUI.ViewData.TachoDrive;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFox.GUI.ViewData.UserControlData.Holiday;
using TachiFox.GUI.ViewData.UserControlData.Report;
using TachiFox.GUI.ViewData.UserControlData.SpecialDay;
using TachiFox.GUI.ViewData.List;
using TachiFox.GUI.ViewData.Menu;
using TachiFox.GUI.ViewData.Communication;
using TachiFox.GUI.ViewData.Vehicles;

using TachiFox.Common;
using TachiFox.GUI.ViewData.SmartCard;
using DataFileReader;

using TachiFox.Models.Communication;
using TachiFox.Properties.Resx.TFPro;

using TachiFoxLib;
using TachiFoxLib.Models.Export.Tachodrive;
using TachiFoxLib.Properties;
using Activity = TachiFoxLib.Models.Activity;
using FileDialog = Microsoft.Win32.FileDialog;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using Resources = TachiFox.Properties.Resources;
using TFPro = TachiFox.Properties.Resx.TFPro;

// ReSharper disable LoopCanBeConvertedToQuery
// ReSharper disable CheckNamespace
// ReSharper disable InconsistentNaming

namespace TachiFox.GUI.ViewData
{
	/// <summary>
	/// Data context of the main window. It holds the workspace list, the menu collections and the
	/// commands, and it reacts to the completion events of the driver card, company card and
	/// download key workers it creates itself.
	/// </summary>
	public class MainViewData : BaseViewData
	{
		#region Fields

		/// <summary>
		/// Backing field for Workspaces. Read it through the property: the property creates the
		/// collection on first use and attaches OnWorkspacesChanged, which gives every added
		/// workspace its close handler.
		/// </summary>
		private ObservableCollection<WorkspaceViewData> _workspaces;
		/// <summary>
		/// Filled on the first read of TimeModelMenuItems by copying from the menu view data. The
		/// time type, language and download key config collections below follow the same lazy
		/// pattern.
		/// </summary>
		private ObservableCollection<TimeModelMenuItem> _timeModelMenuItems;
		private ObservableCollection<TimeTypeMenuItem> _timeTypeMenuItem;
		private ObservableCollection<LanguageModelMenuItem> _languageModelMenuItems;
		private ObservableCollection<DLKeyConfigMenuItem> _downloadKeyConfigMenuItems;
		/// <summary>
		/// The field initializer builds a Paths for the internal program name, but the constructor
		/// then assigns the paths argument, so every handler uses the object that was passed in.
		/// RunTachoDriveWorker later changes that object's UserStoragePath in place.
		/// </summary>
		private readonly Paths _paths = new Paths(Resources.ProgramNameInternal);
	    private MainMenuViewData _mainMenuViewData;
		/// <summary>
		/// Built in OnCreated from the INI installation section. It supplies MaxVehicles, the
		/// vehicle limit days passed to vehicle exports and views, and the yearly limit-day check
		/// used in RunTachoDriveWorker.
		/// </summary>
		private TachiFox.Models.Licence _licence;
		/// <summary>
		/// Created in OnCreated. Its RunWorkerCompleted handler copies new .ddd files into the
		/// backup folder and then rebuilds the home view.
		/// </summary>
		private TachoDriveWorker _tachoDriveWorker;
		/// <summary>
		/// Years read from the public holiday XML in OnCreated. It stays null when that file yields
		/// no scheme, and it is handed to the holiday calendar editor as its default years.
		/// </summary>
		private List<HolidayYear> _yearsFromXml;
		private TachiFox.GUI.View.UserControls.ProgressBar _progressBar;
		/// <summary>
		/// Written by worker_RunWorkerCompleted and Worker_ProgressChanged. Only the progress
		/// handler checks it for null before writing to it.
		/// </summary>
		private ProgressBarViewData _progressBarViewData;

		private RelayCommand _exportXmlCommand;
		/// <summary>
		/// Driver card worker. The constructor subscribes to its read and store completion events;
		/// a read the user confirms starts the store step, and the store completion refreshes the
		/// workspace.
		/// </summary>
		private CardWorker _cardWorker;
		/// <summary>
		/// Company card counterpart of _cardWorker, with the same sequence: read, confirm, store,
		/// refresh.
		/// </summary>
		private CompanyCardWorker _companyCardWorker;
		/// <summary>
		/// Shared settings instance. Several handlers replace it with a new Settings before use, so
		/// that reports, exports and lists see what is stored. SaveTimeModel and SaveReportTime
		/// copy single saved values back into it.
		/// </summary>
		private TachiFox.Common.Settings _settings;
		/// <summary>
		/// Created last in the constructor, with this instance as its argument. Commands, the key
		/// clean-up and the download key read reach it through the TachodriveHelper property.
		/// </summary>
		private readonly TachodriveHelper _tachodriveHelper;
        /// <summary>
        /// Static because the static company import methods share it. ImportCompanyDDD sets it for
        /// each file to whether the card chip is already stored; HandleImportCompanyDDDFile reads
        /// it afterwards to pick the success text.
        /// </summary>
        private static bool _exist = false;

        private RelayCommand _readTachoDriveCommand;
        public ICommand ReadTachoDriveCommand
        {
            get
            {
                // Created on first read and then reused. Executing it runs RunTachoDriveWorker,
                // which leads the user through the backup path, licence and import dialogs before
                // the read worker is started.
                return _readTachoDriveCommand ?? (_readTachoDriveCommand = new RelayCommand(param =>
                                                                                            RunTachoDriveWorker()
                                                                                          ));
            }
        }

        private RelayCommand _testTachoDriveCommand;
        public ICommand TestTachoDriveCommand
        {
            get
            {
                if (_testTachoDriveCommand != null) return _testTachoDriveCommand;

                // The lambda captures this local, so one drive variable lives as long as the
                // command. TestTachoDrive receives it by ref, and whatever it stores there is
                // passed back in on the next execution.
                TachiFoxLib.Models.TachoDrive.TachoDrive drive = null;
                _testTachoDriveCommand = new RelayCommand(param =>
                                                          this.TachodriveHelper.TestTachoDrive(ref drive, RemovableDrive.TACHODRIVE_CMD.TD_TEST_THOUROUGH)
                                                         );

                return _testTachoDriveCommand;
            }
        }

        private RelayCommand _managementCommand;
        public ICommand ManagementCommand
        {
            get
            {
                // The parameter is cast with as. A non-string parameter therefore arrives as null,
                // and ManagementCommandHandler returns without doing anything.
                return _managementCommand ?? (_managementCommand = new RelayCommand(param =>
                                                                                    ManagementCommandHandler(param as string)
                                                                                   ));
            }
        }

        private RelayCommand _extraProCommand;
        public ICommand ExtraProCommand
        {
            get
            {
                // Same lazy pattern, for the backup path and download key clean-up entries that
                // ExtraProCommandHandler handles.
                return _extraProCommand ?? (_extraProCommand = new RelayCommand(param =>
                                                                                ExtraProCommandHandler(param as string)
                                                                               ));
            }
        }

        /// <summary>
        /// One NLog logger for the class. It is static, so the static import methods can log as
        /// well as the instance handlers.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();  

		#endregion

        #region Constructor

        public MainViewData(string iniFilePath, Paths paths)
        {
            // IniFilePath has to be set before OnCreated runs, because OnCreated reads the INI
            // file from this path to build the licence.
            IniFilePath = iniFilePath;
            _paths = paths;

            // Both card workers and their event subscriptions exist before any command can trigger
            // a read, so each completed read reaches the handlers in the Read card events region.
            _cardWorker = new CardWorker();
            _cardWorker.WorkerCompleted += CardWorker_ReadCardWorkerCompleted;
            _cardWorker.StoreCardWorkerCompleted += CardWorker_StoreCardWorkerCompleted;

            _companyCardWorker = new CompanyCardWorker();
            _companyCardWorker.WorkerCompleted += CompanyCardWorker_ReadCardWorkerCompleted;
            _companyCardWorker.StoreCardWorkerCompleted += CompanyCardWorker_StoreCardWorkerCompleted;

            _settings = new TachiFox.Common.Settings();
            _mainMenuViewData = new MainMenuViewData();

            // Creates the download key worker, the licence and, if needed, the default holiday
            // scheme. TachodriveHelper is still null while this runs, because it is assigned only
            // in the next step.
            OnCreated();

            // The field is readonly, so this constructor is the only place that sets it. The
            // helper receives this view model.
            _tachodriveHelper = new TachodriveHelper(this);
        }

        #endregion

        #region Properties

        public string WindowTitle
        {
            get { return Resources.ProgramName; }
        }

        /// <summary>
        /// Fixed version text. CheckCommunication also formats it into the title of the
        /// expired-communication warning.
        /// </summary>
        public string ProgramVersion
        {
            get { return "2.5.0"; }
        }

        public string DatabaseVersion
        {
            get { return "02.02.04"; }
        }

        /// <summary>
        /// Lazy creation is the only place where OnWorkspacesChanged is attached. Code must
        /// therefore reach the collection through this property, or close requests from the
        /// workspaces would not be handled.
        /// </summary>
        public ObservableCollection<WorkspaceViewData> Workspaces
        {
            get
            {
                if (_workspaces != null) return _workspaces;

                _workspaces = new ObservableCollection<WorkspaceViewData>();
                _workspaces.CollectionChanged += OnWorkspacesChanged;

                return _workspaces;
            }
        }

        private string IniFilePath { get; set; }

        #endregion

        #region Image Sources

        /// <summary>
        /// Each image getter converts its resource with ToBitmapImage on every read; nothing in
        /// this class caches the result.
        /// </summary>
        public BitmapImage ImageLeftSource
        {
            get { return Resources.TachifoxLogo.ToBitmapImage(); }
        }

        public BitmapImage ImageRightSource
        {
            get { return Resources.DortezaWimpel.ToBitmapImage(); }
        }

        public BitmapImage ImageHome
        {
            get { return Resources.ImageHome.ToBitmapImage(); }
        }

        public BitmapImage ImageActivities
        {
            get { return Resources.ImageActivities.ToBitmapImage(); }
        }

        public BitmapImage ImageReadCard
        {
            get { return Resources.ImageReadCard.ToBitmapImage(); }
        }

        public BitmapImage ImageReadCompanyCard
        {
            get { return Resources.ImageReadCompanyCard.ToBitmapImage(); }
        }

        public BitmapImage ImageReport
        {
            get { return Resources.ImageReport.ToBitmapImage(); }
        }

        public BitmapImage ImageCloseApp
        {
            get { return Resources.ImageSwitchOff.ToBitmapImage(); }
        }

        public BitmapImage ImageReportWeek
        {
            get { return Resources.ImageReportWeek.ToBitmapImage(); }
        }

        public BitmapImage ImageReportMonth
        {
            get { return Resources.ImageReportMonth.ToBitmapImage(); }
        }

        public BitmapImage ImageReportMovement
        {
            get { return Resources.ImageReportMovement.ToBitmapImage(); }
        }

        /// <summary>
        /// These two icons come from the TFProUIStrings resource class rather than from Resources.
        /// </summary>
        public BitmapImage ImageReportDriverSection
        {
            get { return TFProUIStrings.Icon_Driver_24x24.ToBitmapImage(); }
        }

        public BitmapImage ImageReportVehicleSection
        {
            get { return TFProUIStrings.Icon_Vehicle_24x24.ToBitmapImage(); }
        }

        public BitmapImage ImageReadDownloadKey
        {
            get { return Resources.ImageReadDownloadKey.ToBitmapImage(); }
        }

        /// <summary>
        /// Uses the same resource as ImageReportMovement, so both menu entries show the same
        /// picture.
        /// </summary>
        public BitmapImage ImageReportRides
        {
            get { return Resources.ImageReportMovement.ToBitmapImage(); }
        }

        public BitmapImage ImageReport26Week
        {
            get { return Resources.ImageReport26Week.ToBitmapImage(); }
        }

        public BitmapImage ImageReportSpecialDayPerYear
        {
            get { return Resources.ImageReportSpecialDayPerYear.ToBitmapImage(); }
        }

        public BitmapImage ImageReportExternalDriver
        {
            get { return Resources.ImageReportExternalDriver.ToBitmapImage(); }
        }

        public BitmapImage ImageReportExternalRides
        {
            get { return Resources.ImageReportExternalRides.ToBitmapImage(); }
        }

        #endregion

        #region Private worker methods

        /// <summary>
        /// Called once from the constructor. The order of steps matters: the licence needs the INI
        /// file, and the holiday XML path needs _paths, which the constructor has already set.
        /// </summary>
        private void OnCreated()
        {
            _tachoDriveWorker = new TachoDriveWorker();
            _tachoDriveWorker.RunWorkerCompleted += TachoDriveWorker_RunWorkerCompleted;

            Ini config = Ini.ReadFromFile(IniFilePath);
            // The four values come straight from the INI installation section. The resulting
            // licence drives the vehicle limits used throughout this class.
            _licence = TachiFox.Models.Licence.Create(config.Installation.MaxUser, config.Installation.MaxVehicle,
                                                      config.Installation.VehicleFactor, config.Installation.DriverFactor);

            // The default scheme (stored as the first, ID 1) is written only when no scheme exists,
            // so that drivers always have a holiday calendar to point at.
            if(HolidaySchemeFlat.GetNbrOfDbItems() <= 0)
            {
                // Stored with -1 as first argument and fixed texts. The default scheme exists so
                // that HandlePersons finds at least one calendar to offer drivers.
                HolidaySchemeFlat defaultHolidayScheme = HolidaySchemeFlat.CreateInstance(-1, TFProUIStrings.NotAny,
                                                                                          "0", "0", "0", "0", "0", "0", "0",
                                                                                          DateTime.Now, DateTime.Now,
                                                                                          "TF2-Pro", string.Empty,
                                                                                          "default",
                                                                                          null);
                // The default scheme keeps the UI language that is current when it is first
                // created.
                defaultHolidayScheme.ProgramLanguage = (TachiFoxLib.Models.Base.Language)Settings.Language;
                defaultHolidayScheme.Save();
            }

            // The file name is appended directly, so PublicHolidaysContentPath must end with a
            // directory separator.
            TachiFoxLib.Models.Content.HolidayModel.HolidayScheme holidayScheme = TachiFoxLib.Models.Content.HolidayModel.HolidayScheme.ReadFromFile(_paths.PublicHolidaysContentPath + "Feiertage.xml");
            if(holidayScheme != null)
            {
                // Kept for HandleHolidayCalendarEdit. When ReadFromFile returns null, the field
                // keeps its earlier value, which is null right after construction.
                _yearsFromXml = holidayScheme.GetYears();
            }
        }

        /// <summary>
        /// Builds the vehicle rows of the home overview. Each VIN becomes one row labelled "alias,
        /// registration", or just the registration, with State 1 when the last tachograph download
        /// is missing or older than the TachographDownloadWarning days.
        /// </summary>
        private List<VehicleDriverItem> CreateVehicleList()
        {
            List<TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN> vins = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.LoadAll(true);

            List<VehicleDriverItem> items = new List<VehicleDriverItem>();

            if(vins != null)
            {
                // Vehicles with an alias come first, then sorted by alias and registration. The
                // final sort below replaces this order except among rows with equal labels,
                // because OrderBy is stable.
                vins = vins.OrderByDescending(v => v.HasAlias).ThenBy(v => v.Alias).ThenBy(v => v.VehicleRegistrationNumber.vehicleRegNumber).ToList();

                foreach(TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN vin in vins)
                {
                    VehicleDriverItem item = new VehicleDriverItem {Identification = vin.VehicleRegistrationNumber.vehicleRegNumber};
                    if(!string.IsNullOrEmpty(vin.Alias))
                    {
                        item.Identification = $"{(vin.Alias)}, " + item.Identification;
                    }

                    // GetLastDate yields default(DateTime) when a vehicle has no download, and
                    // GetTimeAlert treats that value as an alert.
                    DateTime lastDate = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.PRDT_Activities.GetLastDate(vin.ID);
                    // Example: with a warning of 30 days and a last download 40 days ago, the last
                    // download plus 30 days lies ten days before today, so the row gets State 1.
                    item.State = GetTimeAlert(lastDate, _settings.TachographDownloadWarning) ? 1 : 0;
                    items.Add(item);
                }
            }

            if(items.Count > 0)
            {
                // Flagged rows (State above 0) move to the top, then rows sort by label. For
                // example, a flagged "B, XY1" comes before an unflagged "A, ZZ9".
                items = items.OrderBy(i => i.State > 0 ? 0 : 1).ThenBy(i => i.Identification).ToList();
            }
            return items;
        }

	    /// <summary>
	    /// Builds the company card rows of the home overview. Each card number gets one row, with
	    /// State 1 and a tooltip when the card expires soon, has never been read, or was last read
	    /// longer ago than the readout warning.
	    /// </summary>
	    private List<VehicleDriverItem> CreateCompanyCardsList()
	    {
	        CardDBManager cardMgr = new CardDBManager();
	        // The same manager instance is used below to look up the latest import of each card.
	        IEnumerable<DBCard> cards = cardMgr.LoadCards();

	        List<VehicleDriverItem> items = new List<VehicleDriverItem>();

	        if(cards != null)
	        {
	            foreach(DBCard card in cards)
	            {
	                VehicleDriverItem item = new VehicleDriverItem {Identification = card.CardNumber};
	                
	                // FirstOrDefault yields null when a card has no import at all, and that null
	                // selects the never-read branch below.
	                CardImport lastCardImport = cardMgr.LoadLastCardImport(card.CardNumber).FirstOrDefault();

                    // Companycard expiry
	                if(GetTimeAlert(card.CardExpiryDate ?? DateTime.MinValue, -_settings.CompanyCardExpiryWarning))
	                {
                        item.State = 1;
                        item.ToolTipInfo = "Karte läuft in weniger als 11 Tagen ab";
	                }

                    // Companycard readout
	                if(lastCardImport == null)
	                {
                        // When several conditions hold, the later assignment wins, so the readout
                        // tooltip replaces the expiry tooltip on the same row.
                        item.State = 1;
                        item.ToolTipInfo = "Karte wurde noch nie eingelesen";
	                }
	                else
	                {
                        // read in offset > setting
	                    if(GetTimeAlert(lastCardImport.TimeStamp ?? DateTime.MinValue, _settings.CompanyCardReadoutWarning))
	                    {
	                        item.State = 1;
	                        item.ToolTipInfo ="Karte wurde mehr als 11 Tage nicht mehr eingelesen";
	                    }
	                }

	                // Sometimes multiple identical company cards are in the database
	                // So we will check if item is already in list
	                bool alreadyExists = items.Any(x => x.Identification == card.CardNumber);
                    // Only the first row for a card number is kept, so its flags and tooltip come
                    // from the first matching database card.
                    if(!alreadyExists)
	                {
	                    items.Add(item);
	                }
	            }
	        }

	        if (items.Count > 0)
	        {
	            // Same ordering rule as the vehicle and driver lists: flagged rows first, then by
	            // card number.
	            items = items.OrderBy(i => i.State > 0 ? 0 : 1).ThenBy(i => i.Identification).ToList();
	        }
            return items;
	    }

        /// <summary>
        /// Builds combo box items for vehicle selectors, in the same alias-first order as the home
        /// list. Tag holds the VIN ID, which later handlers convert back to a number; Content holds
        /// the display label. A null result from LoadAll gives an empty list.
        /// </summary>
        private static List<ComboBoxItem> CreateVehicleListItems()
        {
            List<TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN> vins = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.LoadAll(true);
            List<ComboBoxItem> items = new List<ComboBoxItem>();
            if (vins == null) return items;

            vins = vins.OrderByDescending(v => v.HasAlias).ThenBy(v => v.Alias).ThenBy(v => v.VehicleRegistrationNumber.vehicleRegNumber).ToList();
            foreach(TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN vin in vins)
            {
                string identification = vin.VehicleRegistrationNumber.vehicleRegNumber;
                if(!string.IsNullOrEmpty(vin.Alias))
                {
                    identification = $"{(vin.Alias)}, " + identification;
                }

                items.Add(new ComboBoxItem { Tag = vin.ID, Content = identification });
            }

            return items;
        }

        /// <summary>
        /// Builds the driver rows of the home overview, labelled "last name, first name", with
        /// State made from two separate alert flags.
        /// </summary>
        private List<VehicleDriverItem> CreateDriverList()
        {
            UserCollection users = User.LoadCollection(true, true);
            // Sorting by name first gives a fixed order among rows whose labels are equal after
            // the final sort.
            IOrderedEnumerable<User> sortedUsers = users.OrderBy(u => u.LastName).ThenBy(u => u.FirstName);

            // The capacity is only a size hint taken from the loaded collection; the list starts
            // empty.
            List<VehicleDriverItem> items = new List<VehicleDriverItem>(users.Count());
            try
            {
                foreach(User user in sortedUsers)
                {
                    VehicleDriverItem item = new VehicleDriverItem { Identification = user.LastName + ", " + user.FirstName };    
                    DateTime readoutDate = Import.GetLastImportDate(user.ID);
			        // State is 1 for an overdue card readout, 2 for a card expiring within
			        // DriverCardExpiryWarning days, and 3 when both hold. Any non-zero value moves
			        // the row to the top below.
			        item.State = (GetTimeAlert(readoutDate, _settings.DriverCardReadoutWarning) ? 1 : 0) 
                        + (GetTimeAlert(user.CardExpiryDate, -_settings.DriverCardExpiryWarning) ? 2 : 0);
			        items.Add(item); 
                }

                // Same ordering rule as the vehicle list: flagged rows first, then by "last name,
                // first name".
                if (items.Count > 0)
                {
                    items = items.OrderBy(i => i.State > 0 ? 0 : 1).ThenBy(i => i.Identification).ToList();
                }
            }
            catch
            {
                // Exceptions pass through to the caller unchanged.
                throw;
            }

            return items;
        }

        private static List<ComboBoxItem> CreateDriverListItems()
	    {
	        // Passing null makes the overload load every user.
	        return CreateDriverListItems(null);
	    }

	    private static List<ComboBoxItem> CreateDriverListItems(List<User> users)
	    {
	        List<ComboBoxItem> items;
	        // A null list and an empty list both mean "load all users", so a caller cannot ask
	        // this overload for an empty selection.
	        if (users == null || users.Count == 0)
	        {
                users = User.LoadCollection(true, true).AsEnumerable().ToList(); 
	        }
	        var sortedUsers = users.OrderBy(u => u.LastName).ThenBy(u => u.FirstName);

	        items = new List<ComboBoxItem>(users.Count());
	        // Tag holds the user ID, which SelectReportViewData_RequestClose and the export
	        // handler convert back to load the user; Content is "last name, first name".
	        items.AddRange(sortedUsers.Select(user => new ComboBoxItem { Tag = user.ID, Content = user.LastName + ", " + user.FirstName }));

	        return items;
	    }

        /// <summary>
        /// Determines whether [is alert] [the specified check time].
        /// </summary>
        /// <param name="checkTime">The check time.</param>
        /// <param name="offset">The offset in days for readout warning.</param>
        /// <returns>
        ///   <c>true</c> if [is alert] [the specified check time]; otherwise, <c>false</c>.
        /// </returns>
        private static bool GetTimeAlert(DateTime checkTime, int offset)
        {
			// Starts as an alert so that a missing date, default(DateTime), is reported. Only a
			// set date whose shifted value lies after today clears the alert.
			bool isAlert = true;
	        try
	        {
		        // The default check also keeps AddDays from running on DateTime.MinValue, where a
		        // negative offset would throw ArgumentOutOfRangeException.
		        if(checkTime != default(DateTime))
		        {
					// A positive offset tests how old a date is; a negative one tests how near a
					// future date is. Example: a readout 20 days ago with offset 28 shifts to 8
					// days ahead, so no alert; one 30 days ago shifts to 2 days ago, so alert. The
					// bound is today's midnight, so a shifted time later today still counts as not
					// overdue.
					if (checkTime.AddDays(offset) > DateTime.Today)
			        {
				        isAlert = false;
			        }
			    }
	        }
	        catch
	        {
		        throw;
	        }

	        return isAlert;
        }

        // ReSharper disable CyclomaticComplexity
        private void ManagementCommandHandler(string cmdParam)
        {
            // Parameters come from the view's menu items and from the close handlers of edit
            // workspaces, which call back here to return to the list they were opened from.
            if (string.IsNullOrEmpty(cmdParam)) return;

            // Get current drivers
            List<User> currentDrivers = User.LoadCollection(true).AsEnumerable().ToList();
            
            // The driver list above is loaded for every command, but only specialDays passes it
            // on; persons loads its own collection with User.LoadCollection().
            switch (cmdParam)
            {
                case "persons":
                    HandlePersons(User.LoadCollection());
                    break;

                case "vehicles":
                    HandleVehicles();
                    break;

                case "holidayCalendarView":
                    HandleHolidayCalenderView();                        
                    break;

                case "holidayCalendarEdit":
                    HandleHolidayCalendarEdit();
                    break;

                case "specialDays":
                    HandleSpecialDays(currentDrivers);
                    break;

                case "settings":
                    HandleSettings();
                    break;

                case "importDDDDriverFile":
                    HandleImportDDDFile();
                    break;

                case "importDDDVehicleFile":
                    HandleImportVehicleDDDFile();
                    break;

                case "importDDDCompanyFile":
                    HandleImportCompanyDDDFile();
                    break;

                case "ExportAll":
                    HandleExportFiles();
                    break;

                case "ImportAll":
                    HandleImportFiles();
                    break;

                // Unknown parameters are ignored.
                default:
                    return;
            }
        }
        // ReSharper restore CyclomaticComplexity

        private void HandlePersons(List<User> currentDrivers)
        {
            // Returns without showing anything when the title resource string is null.
            if (TFProUIStrings.DriverManagementTitle == null) return;
            string windowTitle = string.Format(Resources.Window_Title_Program, TFProUIStrings.DriverManagementTitle);

            HolidaySchemeFlatCollection scheme = HolidaySchemeFlat.LoadScheme(-1, -1, false, false);
            List<Status> holidayCalendars = new List<Status>();

            // Each key/value pair of the scheme becomes a selectable calendar, with its key
            // narrowed from long to int.
            if (scheme != null)
            {
                Dictionary<long, string> schemeKeys = scheme.GetSchemeKeyPairs();

                holidayCalendars.AddRange(from schemeKeyPairs in schemeKeys
                                          select new Status
                                          {
                                              ID = (int)schemeKeyPairs.Key,
                                              Name = schemeKeyPairs.Value
                                          });
            }



            // Daten holen für Persons
            List<CbxDriverListItem> cbxEditList = new List<CbxDriverListItem>();

            foreach (User user in currentDrivers)
            {
                if (user == null) continue;

                // Drivers on scheme ID 1 are shown with the lowest-ID calendar in the list
                // instead. This changes only the in-memory User; nothing in this method saves it.
                // FirstOrDefault here relies on the list holding at least one calendar.
                if (user.HolidaySchemeID == 1)
			    {
				    user.HolidaySchemeID = holidayCalendars.OrderBy(item => item.ID).FirstOrDefault().ID;
			    }

                // Both lookups yield default(DateTime) when there is no data, and dt below holds
                // that same value as the "no date" marker for the texts.
                DateTime lastActivity = WorkingDay.GetLastDate(user.ID);
                DateTime lastMediaReading = Import.GetLastImportDate(user.ID);

				DateTime dt = new DateTime();

                // With no date, LastActivity shows the NotAny text, while the reading and expiry
                // fields stay empty; dates use the fixed dd.MM.yyyy format. The three alert flags
                // use the same GetTimeAlert rules as the home list, and the last activity uses the
                // readout warning days.
                cbxEditList.Add(new CbxDriverListItem
                {
                    Language = user.Language,
                    DateOfBirth = user.DateOfBirth,
                    ID = user.ID,
                    ID_GUID = user.ID_GUID,
                    CardNumber = user.CardNumber,
                    FirstName = user.FirstName,
                    LastName = user.LastName,
                    SelectedStartDate = user.BeginDate,
                    SelectedEndDate = user.EndDate,
                    StateID = user.StateID,
                    HolidayCalenders = holidayCalendars,
                    HolidayCalenderID = (int)user.HolidaySchemeID,
                    IsEditMode = true,
                    IsDatePickerFromDateEnabled = true,
                    IsDatePickerToDateEnabled = false,
                    LastActivity = lastActivity != dt ? lastActivity.ToString("dd.MM.yyyy") : TFProUIStrings.NotAny,
					LastMediaReading = lastMediaReading != dt ?  lastMediaReading.ToString("dd.MM.yyyy") : string.Empty,
					CardExpiryDate = user.CardExpiryDate != dt ? user.CardExpiryDate.ToString("dd.MM.yyyy") : string.Empty,
					IsLastMediaReadingAlert = GetTimeAlert(lastMediaReading, _settings.DriverCardReadoutWarning),
					IsCardExpiryDateAlert = GetTimeAlert(user.CardExpiryDate, -_settings.DriverCardExpiryWarning),
					IsLastActivityAlert = GetTimeAlert(lastActivity, _settings.DriverCardReadoutWarning)
                });
            }

            // Rows are sorted by last and first name after the loop, since the collection handed
            // in is not treated as ordered.
            if (cbxEditList.Count > 0)
            {
                cbxEditList = cbxEditList.OrderBy(i => i.LastName).ThenBy(i => i.FirstName).ToList();
            }
            
            // The wrapper gives the list view its check box list. An edit click opens
            // UserEditViewData, and closing that editor calls ManagementCommandHandler("persons")
            // to rebuild this list with fresh data.
            CheckBoxListData<CbxDriverListItem> editData = new CheckBoxListData<CbxDriverListItem>(cbxEditList);
            UserListViewData workspace = UserListViewData.Create(TFProUIStrings.DriverManagementTitle, editData);
            workspace.BtnEditItemClicked += UserListViewData_BtnEditItemClicked;
            // doResetBefore is true, so the user list replaces every open workspace, unless the
            // type check in ShowWorkspace stops it first.
            ShowWorkspace(workspace, true);
        }

        /// <summary>
        /// Builds the vehicle management list from every stored VIN, with its last download date,
        /// latest midnight odometer value and company name, and shows it as the only workspace.
        /// </summary>
        private void HandleVehicles()
        {
            string windowTitle = string.Format(Resources.Window_Title_Program, TFProUIStrings.VehicleManagementTitle);
            
            // LoadAll is called here without the true argument that the home and combo lists pass.
            List<TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN> vins = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.LoadAll();

            List<CbxVehicleListItem> cbxEditList = new List<CbxVehicleListItem>();
            if (vins != null)
            {
                foreach (TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN vin in vins)
                {
                    if (vin == null) continue;

                    // LastActivity and LastMediaReading are both filled from this one download
                    // date.
                    DateTime lastMediaReading = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.PRDT_Activities.GetLastDate(vin.ID);
                    // A null activity gives an odometer value of 0 in the row.
                    Activity activity = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.PRDT_Activities.GetLatestActivityByID(vin.ID);

                    cbxEditList.Add(new CbxVehicleListItem
                    {
                        ID = (int)vin.ID,
                        RegistrationNumber = vin.VehicleRegistrationNumber.vehicleRegNumber,
                        Alias = vin.Alias,
                        IsEditMode = true,
                        SelectedStartDate = vin.BeginDate,
                        SelectedEndDate = vin.EndDate,
                        StateID = (int)vin.State,
                        StateOrginID = (int)vin.State,
                        IsDatePickerFromDateEnabled = false,
                        IsDatePickerToDateEnabled = false,
                        LastActivity = lastMediaReading != new DateTime() ? lastMediaReading.ToString("dd.MM.yyyy") : TFProUIStrings.NotAny,
						LastMediaReading = lastMediaReading != new DateTime() ? lastMediaReading.ToString("dd.MM.yyyy") : string.Empty,
						IsLastMediaReadingAlert = GetTimeAlert(lastMediaReading, _settings.TachographDownloadWarning),
                        LastOdometerValue = activity != null ? activity.OdoMeterValueMidnight : 0,
                        CompanyName = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.PRDT_Overview.GetCompanyName(vin.ID, true)
                    });
                }
            }

            if (cbxEditList.Count > 0)
            {
                // Ordered by state ID first, then by registration, so vehicles of one state stay
                // together.
                cbxEditList = cbxEditList.OrderBy(i => i.StateID).ThenBy(i => i.RegistrationNumber).ToList();
            }
            CheckBoxListData<CbxVehicleListItem> editData = new CheckBoxListData<CbxVehicleListItem>(cbxEditList);
            
            VehicleListViewData workspace = VehicleListViewData.Create(TFProUIStrings.VehicleManagementTitle, editData);
            // Closing the vehicle editor calls ManagementCommandHandler("vehicles"), which
            // rebuilds this list.
            workspace.BtnEditItemClicked += VehicleListViewData_BtnEditItemClicked;
            ShowWorkspace(workspace, true);
        }

        private void HandleImportFiles()
        {
            // The import receives this view model; the export below needs no instance.
            FileManager.ImportAll(this);
        }

        private static void HandleExportFiles()
        {
            FileManager.ExportAll();
        }

        private void HandleSettings()
        {
            try
            {
                // The wait cursor is cleared in finally even when creating the settings view
                // throws; ShowWorkspace clears it as well.
                Mouse.OverrideCursor = Cursors.Wait;

                SettingsViewData workspace = new SettingsViewData
                {
                    DisplayName = TFProUIStrings.SettingsMenu
                };

                ShowWorkspace(workspace, true);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// A cancelled run and a failed run both drop the bar to 0; only a clean finish sets it to
        /// 100.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                _progressBarViewData.CurrentProgress = 0;
            }
            else if (e.Error != null)
            {
                _progressBarViewData.CurrentProgress = 0;
            }
            else
            {
                _progressBarViewData.CurrentProgress = 100;
            }
        }

        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (_progressBarViewData == null) return;

            _progressBarViewData.CurrentProgress = e.ProgressPercentage;
            if (e.UserState != null)
            {
                // UserState is applied only when it is not null; a non-string value then sets
                // StatusText to null through the as cast.
                _progressBarViewData.StatusText = e.UserState as string;
            }
        }

        /// <summary>
        /// Imports company .ddd files. With an empty companyFile it opens a multi-select dialog on
        /// the download key archive and ends with a message box; with a path it imports only that
        /// file and shows no box.
        /// </summary>
        public static void HandleImportCompanyDDDFile(string companyFile = "")
        {
            Mouse.OverrideCursor = Cursors.Wait;

            string finalFileName = string.Empty;
            bool result = false;
            // The registry value is concatenated directly, so it must end with a separator for the
            // archive path to be valid.
            string paths = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath") + "Data\\DownloadKeyArchiv\\";

            string message = string.Empty;
            string caption = string.Empty;
            bool errorOccurred = false;

            try
            {
                // Initialize OpenFileDialog
                Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();

                if (companyFile.IsNullOrEmpty())
                {
                    openFileDialog1.Multiselect = true;
                    openFileDialog1.RestoreDirectory = true;
                    // GetDirectoryName of a path ending in a separator returns that folder itself;
                    // for example, "X\Data\DownloadKeyArchiv\" gives "X\Data\DownloadKeyArchiv".
                    openFileDialog1.InitialDirectory = Path.GetDirectoryName(paths);
                    openFileDialog1.Filter = "Digital Tachograph File|COMPANY_*.DDD";

                    // ShowDialog returns a nullable bool. Cancelling gives false, which leads to
                    // the abort message.
                    result = (bool)openFileDialog1.ShowDialog();
                }
                else
                {
                    result = true;
                    // With a given path the dialog is never shown, so its FileNames stays empty
                    // and the loop below imports nothing more.
                    finalFileName = companyFile;
                }

                if (result)
                {
                    // Process input if the user clicked OK.
                    if (!finalFileName.IsNullOrEmpty())
                    {
                        ImportCompanyDDD(finalFileName, paths);
                    }

                    // Selected files are imported in descending order of their full path strings.
                    // The first exception leaves the loop, so files after it are not imported.
                    foreach (string fileName in openFileDialog1.FileNames.OrderByDescending(x => x))
                    {
                        ImportCompanyDDD(fileName, paths);
                    }
                }
                else
                {
                    message = TachiFoxLib.Properties.Resources.DDDAbortMessage;
                    caption = TachiFoxLib.Properties.Resources.DDDAbortTitle;
                    errorOccurred = true;
                }
            }
            catch (Exception ex)
            {
                // ImportCompanyDDD logs and rethrows, so the failing file's message ends up in the
                // message box, and the error is logged here as well.
                logger.Error(ex);
                message = ex.Message;
                caption = TachiFoxLib.Properties.Resources.DDDAbortTitle;
                errorOccurred = true;
            }
            finally
            {
                // The cursor is cleared before the message box, so the user does not see the wait
                // cursor while reading it.
                Mouse.OverrideCursor = null;

                MessageBoxButtons button = MessageBoxButtons.OK;
                // With the dialog path, the message reflects only the last file. A cancelled
                // dialog or a failed file sets errorOccurred and keeps its own message.
                if(!errorOccurred)
                {
                    if (companyFile.IsNullOrEmpty())
                    {
                        if (_exist)
                        {
                            message = TachiFoxLib.Properties.Resources.MsgDDDImportImportNotNecessary;
                            caption = TachiFoxLib.Properties.Resources.MsgDDDImportSuccess;
                        }
                        else
                        {
                            message = TachiFoxLib.Properties.Resources.MsgDDDCompanyImportSuccess;
                            caption = TachiFoxLib.Properties.Resources.MsgDDDImportSuccess;
                        }
                    }
                }

                // Display message box
                if (companyFile.IsNullOrEmpty())
                {
                    System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show(message, caption,
                                                                                                 button,
                                                                                                 MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Imports one company .ddd file. It parses the file into companydata.xml in the archive
        /// folder and deserializes that into CompanyData to get the chip ID. It then reads the file
        /// as a company card and, when the response reports company data, records in _exist whether
        /// that chip is already stored.
        /// </summary>
        private static void ImportCompanyDDD(string FinalFileName, string paths)
        {
            try
            {
                DataFile df = ComapanyDataFile.Create();

                const string xmlFileName = "companydata.xml";
                // The archive folder is made on its first use (a .ddd import before any key or card read).
                Directory.CreateDirectory(paths);

                if (!File.Exists(paths + xmlFileName))
			    {
				    FileStream stream = File.Create(paths + xmlFileName);
				    stream.Close();
                }
				
                // XmlWriter.Create on a path overwrites the file, so companydata.xml holds only
                // the current file's data. Closing the writer in finally flushes it before the
                // reader below opens the same file.
                XmlWriter writer = XmlWriter.Create(paths + xmlFileName);
			    try
			    {
			        df.Process(FinalFileName, writer);
			    }
			    finally
			    {
			        writer.Close();
			    }
			

				//deserialize

                string xmlpath = paths + xmlFileName;

				CompanyData cData = new CompanyData();
				XmlSerializer deserializer = new XmlSerializer(typeof(CompanyData));
                StreamReader reader = new StreamReader(xmlpath);
				// Closing the reader in finally releases the file, so the next import can
				// overwrite it.
				try
				{
					cData = (CompanyData)deserializer.Deserialize(reader);
				}
				finally
				{
					reader.Close();
				}

                // Only CardChipIC of the converted card is used below; it is copied onto the card
                // read from the file.
                DBCard dbCard = DBCard.convertFrom(cData);

			    Card card = Card.CreateCard(FinalFileName, true);
				DBCard ret = card.ReadCompanyCard(FinalFileName);
				// Any other response leaves _exist at its value from the previous file.
				if (card.CardResponse == CardRespType.CompanyDataFound || card.CardResponse == CardRespType.NewCardDataFoundInDb)
			    {
                    ret.CardChipIC = dbCard.CardChipIC;
					_exist = CardDBManager.isEntryInDb(ret.CardChipIC);
					if (!_exist)
					{
						// A chip not yet in the database opens the new company card view.
						ShowNewCompanyCard(ret.CardChipIC);
					}
				}
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                // Rethrown so that HandleImportCompanyDDDFile shows the message and stops its
                // loop.
                throw;
            }
        }

        /// <summary>
        /// Imports vehicle unit .ddd files (M_*.DDD) in the same two modes as the company import: a
        /// dialog plus a message box, or one given path shown silently.
        /// </summary>
        public static void HandleImportVehicleDDDFile(string vehicleFile = "")
        {
            Mouse.OverrideCursor = Cursors.Wait;

            // Built here only because importVehicleDDD takes a Paths parameter.
            Paths paths = new Paths(Resources.ProgramNameInternal);
            string archivPath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath") + "Data\\DownloadKeyArchiv\\";
            string finalFileName = string.Empty;
            bool result = false;

            string message = string.Empty;
            string caption = string.Empty;
            bool errorOccurred = false;

            try
            {
                // Initialize OpenFileDialog
                Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();

                if (vehicleFile.IsNullOrEmpty())
                {
                    openFileDialog1.Multiselect = true;
                    openFileDialog1.RestoreDirectory = true;
                    openFileDialog1.InitialDirectory = Path.GetDirectoryName(archivPath);
                    openFileDialog1.Filter = "Digital Tachograph File|M_*.DDD";

                    result = (bool)openFileDialog1.ShowDialog();
                }
                else
                {
                    result = true;
                    finalFileName = vehicleFile;
                }

                if (result)
                {
                    // Process input if the user clicked OK.
                    if (!finalFileName.IsNullOrEmpty())
                    {
                        // Unlike the company import, the else branch makes the single-file and
                        // dialog modes exclusive here.
                        importVehicleDDD(finalFileName, paths);
                    }
                    else
                    {
                        foreach (string fileName in openFileDialog1.FileNames.OrderByDescending(x => x))
                        {
                            importVehicleDDD(fileName, paths);
                        }
                    }
                }
                else
                {
                    message = TachiFoxLib.Properties.Resources.DDDAbortMessage;
                    caption = TachiFoxLib.Properties.Resources.DDDAbortTitle;

                    errorOccurred = true;
                }

                // Blocks the calling thread for two seconds after the files are processed, before
                // the message box appears.
                Thread.Sleep(2000);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
            finally
            {
                // errorOccurred is set only by a cancelled dialog, so every other outcome reports
                // the driver data success text.
                if (!errorOccurred)
                {
                    message = TachiFoxLib.Properties.Resources.MsgDDDDriverDataImportSuccess;
                    caption = TachiFoxLib.Properties.Resources.MsgDDDImportSuccess;
                }

                Mouse.OverrideCursor = null;

                MessageBoxButtons button = MessageBoxButtons.OK;

                // Display message box
                if (vehicleFile.IsNullOrEmpty())
                {
                    System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show(message, caption,
                                                                                                 button,
                                                                                                 MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Imports one vehicle unit file. A fresh active VIN dated now seeds the VehicleUnitData,
        /// DDDDataSource fills that data from the file, and then OleIO.CompactAccessDB compacts the
        /// database.
        /// </summary>
        private static void importVehicleDDD(string FinalFileName, Paths paths)
        {
			try
			{
				VIN defVin = new VIN
				{
					BeginDate = DateTime.Now,
					EndDate = DateTime.Now,
					IsActive = true
				};

				VehicleUnitData vuData = new VehicleUnitData {VIN = defVin};

				DDDDataSource source = new DDDDataSource();
				source.SetSourceFile(FinalFileName);

				// Info records the source file only when processing reports success.
				if (source.ProcessSourceFile(vuData, false))
				{
					vuData.Info = new Info() {source = FinalFileName};
				}
				// Compaction and a one-second pause follow each file that is processed without an
				// exception.
				OleIO.CompactAccessDB();
				Thread.Sleep(1000);

			}
			catch (Exception ex)
			{
				// Logged and swallowed, so one failing file does not stop the caller's loop over
				// the remaining files.
				logger.Error(ex);
			}
		}

        /// <summary>
        /// Imports driver card .ddd files (C_*.DDD) through UserInfoViewData.ImportDriverDDD, with
        /// the same dialog and single-path modes as the vehicle import.
        /// </summary>
        public static void HandleImportDDDFile(string driverFile = "")
        {
            bool result = false;
            string finalFileName = string.Empty;
            string paths = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath") + "Data\\DownloadKeyArchiv\\";
            string message = string.Empty;
            string caption = string.Empty;
            bool errorOccurred = false;
         
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // Initialize OpenFileDialog
                Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog();

                if (driverFile.IsNullOrEmpty())
                {
                    openFileDialog1.Multiselect = true;
                    openFileDialog1.RestoreDirectory = true;
                    openFileDialog1.InitialDirectory = Path.GetDirectoryName(paths);
                    openFileDialog1.Filter = "Digital Tachograph File|C_*.DDD";
                    result = (bool)openFileDialog1.ShowDialog();
                }
                else
                {
                    result = true;
                    finalFileName = driverFile;
                }

                if (result)
                {
                    // Process input if the user clicked OK.
                    if (!finalFileName.IsNullOrEmpty())
                    {
                        UserInfoViewData.ImportDriverDDD(finalFileName, paths);
                    }
                    else
                    {
                        foreach (string fileName in openFileDialog1.FileNames.OrderByDescending(x => x))
                        {
                            UserInfoViewData.ImportDriverDDD(fileName, paths);
                        }
                    }
                }
                else
                {
                    message = TachiFoxLib.Properties.Resources.DDDAbortMessage;
                    caption = TachiFoxLib.Properties.Resources.DDDAbortTitle;

                    errorOccurred = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions go to debug output only; the finally block then reports as usual.
                Debug.Print(ex.ToString());
            }
            finally
            {
                if (!errorOccurred)
                {
                    message = TachiFoxLib.Properties.Resources.MsgDDDDriverDataImportSuccess;
                    caption = TachiFoxLib.Properties.Resources.MsgDDDImportSuccess;
                }
                Mouse.OverrideCursor = null;

                MessageBoxButtons button = MessageBoxButtons.OK;

                // Display message box
                if (driverFile.IsNullOrEmpty())
                {
                    System.Windows.Forms.DialogResult res = System.Windows.Forms.MessageBox.Show(message, caption,
                                                                                                 button,
                                                                                                 MessageBoxIcon.Information);
                }
            }
        }

        #region Specialdays handler
        /// <summary>
        /// Opens the special day workspace with combo items for the given drivers, or for all users
        /// when that list is empty.
        /// </summary>
        private void HandleSpecialDays(List<User> currentDrivers)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                WorkspaceTemplateViewData<SpecialDayViewData> workspace = new WorkspaceTemplateViewData<SpecialDayViewData>(CreateDriverListItems(currentDrivers).ToArray(),Settings.Language)
                {
                    DisplayName = TFProUIStrings.SpecialDayMenu,
                    TextTop = TFProUIStrings.DriverSelectComboBoxInfo
                };

                // A null data context is taken to mean there is no user to choose from, and a
                // message box says so instead of opening an empty workspace.
                if (workspace.UserControlDataContext != null)
                {
                    ((SpecialDayViewData)workspace.UserControlDataContext).BtnEditItemClicked += MainViewData_BtnEditItemClicked;
                    // The data context can be replaced while the workspace is open;
                    // specialDayViewData_PropertyChanged subscribes the edit handler on each new
                    // context.
                    workspace.PropertyChanged += specialDayViewData_PropertyChanged;

                    ShowWorkspace(workspace, true);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(Resources.NoUserRegisteredText, Resources.NoUserRegisteredTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void HandleHolidayCalendarEdit()
        {
            // Opens the scheme list with the XML holiday years as defaults. An edit click opens
            // HolidayCalendarEditViewData, and closing that editor reopens this list through
            // ManagementCommandHandler.
            HolidayCalendarSchemeViewData viewData = HolidayCalendarSchemeViewData.Create(TFProUIStrings.HolidayCalendarMenu);
            viewData.DefaultYears = _yearsFromXml;
            viewData.ProgramLanguage = (TachiFoxLib.Models.Base.Language)Settings.Language;
            viewData.BtnEditItemClicked += ViewHolidayCalScheme_BtnEditItemClicked;

            ShowWorkspace(viewData, true);
        }

        private void HandleHolidayCalenderView()
        {
            // Read-only day view of the calendar, in the current UI language.
            HolidayCalendarDayViewData viewData = HolidayCalendarDayViewData.Create(TFProUIStrings.HolidayCalendarMenu);
            viewData.ProgramLanguage = (TachiFoxLib.Models.Base.Language)Settings.Language;
            ShowWorkspace(viewData, true);
        }
        #endregion

		/// <summary>
		/// Rebuilds the home overview. ShowWorkspace drops a workspace whose type is related to the
		/// first open one, so the empty placeholder first replaces everything; the new home view is
		/// then compared with the placeholder rather than with an older home view.
		/// </summary>
		public void RefreshWorkspace()
		{
			EmptyUserControlViewData viewData = EmptyUserControlViewData.Create();

			ShowWorkspace(viewData, true);
			ShowHomeWorkspace();
		}

	    public void ShowBackupDialog()
	    {
		    // Reuses the ExtraPro dispatch, so the backup path window opens the same way as from
		    // the menu.
		    ExtraProCommandHandler("ChooseBackupPath");
	    }

        #region Event Handler

        void ViewHolidayCalScheme_BtnEditItemClicked(object sender, EventArgs args)
        {
            // sender carries the scheme item chosen in the list and is passed to the editor
            // unchanged.
            HolidayCalendarEditViewData editViewData = HolidayCalendarEditViewData.Create(TFProUIStrings.HolidayCalendarMenu, sender);
            editViewData.RequestCloseEvent += EditHolidayCalScheme_RequestCloseEvent;
            ShowWorkspace(editViewData, true);
        }

        void EditHolidayCalScheme_RequestCloseEvent(object sender, CloseEventArgs args)
        {
            ManagementCommandHandler("holidayCalendarEdit");
        }

        void specialDayViewData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of UserControlDataContext matters here, because the new context needs
            // the edit handler attached.
            if (e.PropertyName != "UserControlDataContext") return;

            WorkspaceTemplateViewData<SpecialDayViewData> viewData = sender as WorkspaceTemplateViewData<SpecialDayViewData>;
            if (viewData != null) ((SpecialDayViewData)viewData.UserControlDataContext).BtnEditItemClicked += MainViewData_BtnEditItemClicked;
        }

        private void MainViewData_BtnEditItemClicked(object sender, EventArgs args)
        {
            // A hard cast: a sender of another type throws InvalidCastException, while a null
            // sender returns below.
            TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay specialDay = (TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay)sender;
            if (specialDay == null) return;

            SpecialDayEditViewData workspace = SpecialDayEditViewData.Create(TFProUIStrings.SpecialDayMenu, specialDay);
            workspace.RequestCloseEvent += sDayEditViewData_RequestCloseEvent;
            ShowWorkspace(workspace, true);
        }

        void EventOverviewViewData_BtnEditItemClicked(object sender, EventArgs args)
        {
            // The as cast makes this ignore any sender that is not an ActivityOverview.
            ActivityOverview activity = sender as ActivityOverview;
            if (activity == null) return;

            EventDetailViewData workspace = EventDetailViewData.Create(Resources.Activity + " " + Resources.Edit, activity);
            workspace.RequestCloseEvent += EventEditViewData_RequestCloseEvent;
            ShowWorkspace(workspace, true);
        }

        void EventEditViewData_RequestCloseEvent(object sender, CloseEventArgs args)
        {
            // Returns to the event overview after the detail editor closes.
            ExtraCommandHandler("ShowEventOverview");
        }

        void sDayEditViewData_RequestCloseEvent(object sender, CloseEventArgs args)
        {
            ManagementCommandHandler("specialDays");
        }

        private void UserListViewData_BtnEditItemClicked(object sender, EventArgs args)
        {
            // Hard cast to CbxListItem; a null sender returns without opening the editor.
            CbxListItem user = (CbxListItem)sender;
            if (user == null) return;

            UserEditViewData workspace = UserEditViewData.Create(TFProUIStrings.DriverManagementTitle, user);
            workspace.RequestCloseEvent += userEditViewData_RequestCloseEvent;
            ShowWorkspace(workspace, true);
        }

        private void VehicleListViewData_BtnEditItemClicked(object sender, EventArgs args)
        {
            CbxListItem vehicle = (CbxListItem)sender;
            if (vehicle == null) return;

            // The current active vehicle count and the licence maximum go to the editor, so it can
            // weigh a state change against the licence.
            int count = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.CountByParam(TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.StateOfVehicle.Active, false);
            int max = _licence.MaxVehicles;

            VehicleEditViewData editVehicle = VehicleEditViewData.Create(TFProUIStrings.VehicleManagementTitle, vehicle, count, max);
            editVehicle.RequestCloseEvent += vehicleEditViewData_RequestCloseEvent;
            ShowWorkspace(editVehicle, true);
        }

        private void userEditViewData_RequestCloseEvent(object sender, CloseEventArgs args)
        {
            ManagementCommandHandler("persons");
        }

        private void vehicleEditViewData_RequestCloseEvent(object sender, CloseEventArgs args)
        {
            ManagementCommandHandler("vehicles");
        }
        #endregion

        /// <summary>
        /// Handles the export menu. It builds driver and vehicle combo items, then opens the period
        /// selection for the requested week, month or year and for drivers or vehicles. The file
        /// itself is written when that selection closes, in SelectExportViewData_RequestClose.
        /// </summary>
        private void ExportXmlCommandHelper(string cmdParam)
        {
            Mouse.OverrideCursor = Cursors.Wait;

            string message = string.Empty;

            // Both lists are built for every export parameter, although the switch uses only one
            // of them.
            List<ComboBoxItem> drvItems = CreateDriverListItems();
            List<ComboBoxItem> vehItems = CreateVehicleListItems();

        	string driverTitle = TFProUIStrings.DriverTitle;
			string driverSelectText = TFProUIStrings.DriverSelectComboBoxInfo;
			string vehicleTitle = TFProUIStrings.VehicleTitle;
			string vehicleSelectText = TFProUIStrings.VehicleSelectComboBoxInfo;

            try
            {
                switch (cmdParam)
                {
                    case "week-driver":
						HandleExportWeekDriver(drvItems, driverTitle, driverSelectText);
                        break;
                    case "week-vehicle":
						HandleExportWeekVehicle(vehItems, vehicleTitle, vehicleSelectText);
                        break;
                    case "month-driver":
						HandleExportMonthDriver(drvItems, driverTitle, driverSelectText);
                        break;
                    case "month-vehicle":
						HandleExportMonthVehicle(vehItems, vehicleTitle, vehicleSelectText);
                        break;
                    case "year-driver":
						HandleExportYearDriver(drvItems, driverTitle, driverSelectText);
                        break;
                    case "year-vehicle":
						HandleExportYearVehicle(vehItems,  vehicleTitle,  vehicleSelectText);
                        break;
                }
            }
            catch (Exception ex)
            {
                // The exception text and its full details are shown in an error box and also
                // logged.
                WPFControls.WPFMessageBox.Show(message, ex.Message, ex.ToString(),
                                               WPFControls.WPFMessageBoxButtons.OK,
                                               WPFControls.WPFMessageBoxImage.Error);
                logger.Error(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

		private void HandleExportYearVehicle(List<ComboBoxItem> vehItems, string vehicleTitle, string vehicleSelectText)
		{
			// Vehicle selections receive the licence's vehicle limit days; the driver selections
			// are built without them.
			DateSelectionViewData<SelectExportYearViewData> vehicleWorkspace = new DateSelectionViewData<SelectExportYearViewData>(vehItems.ToArray(), DataContextType.Vehicles, _licence.GetVehicleLimitDays());
			// The display name joins the period word and the entity title with a hyphen, and
			// Window_Title_Program formats the window title around that name.
			string vehicleWindowTitle = Resources.ExportYear + "-" + vehicleTitle;
			vehicleWorkspace.Title = string.Format(Resources.Window_Title_Program, vehicleWindowTitle);
			vehicleWorkspace.DisplayName = vehicleWindowTitle;
			vehicleWorkspace.TextTop = vehicleSelectText;
			// All six export selections close into the same handler, which tells them apart by
			// their generic type.
			vehicleWorkspace.RequestCloseEvent += SelectExportViewData_RequestClose;

			ShowWorkspace(vehicleWorkspace, true);
		}

		private void HandleExportYearDriver(List<ComboBoxItem> drvItems, string driverTitle, string driverSelectText)
		{
			DateSelectionViewData<SelectExportYearViewData> drvWorkspace = new DateSelectionViewData<SelectExportYearViewData>(drvItems.ToArray(), DataContextType.Drivers);
			string drvWindowTitle = Resources.ExportYear + "-" + driverTitle;
			drvWorkspace.Title = string.Format(Resources.Window_Title_Program, drvWindowTitle);
			drvWorkspace.DisplayName = drvWindowTitle;
			drvWorkspace.TextTop = driverSelectText; 
			drvWorkspace.RequestCloseEvent += SelectExportViewData_RequestClose;
			
			ShowWorkspace(drvWorkspace, true);
		}

		private void HandleExportMonthVehicle(List<ComboBoxItem> vehItems, string vehicleTitle, string vehicleSelectText)
		{
			DateSelectionViewData<SelectExportMonthViewData> vehicleWorkspace = new DateSelectionViewData<SelectExportMonthViewData>(vehItems.ToArray(), DataContextType.Vehicles, _licence.GetVehicleLimitDays());
			string vehicleWindowTitle = Resources.ExportMonth + "-" + vehicleTitle;
			vehicleWorkspace.Title = string.Format(Resources.Window_Title_Program, vehicleWindowTitle);
			vehicleWorkspace.DisplayName = vehicleWindowTitle;
			vehicleWorkspace.TextTop = vehicleSelectText;
			vehicleWorkspace.RequestCloseEvent += SelectExportViewData_RequestClose;
			
			ShowWorkspace(vehicleWorkspace, true);
		}

		private void HandleExportMonthDriver(List<ComboBoxItem> drvItems, string driverTitle, string driverSelectText)
		{
			DateSelectionViewData<SelectExportMonthViewData> drvWorkspace = new DateSelectionViewData<SelectExportMonthViewData>(drvItems.ToArray(), DataContextType.Drivers);
			string drvWindowTitle = Resources.ExportMonth + "-" + driverTitle;
			drvWorkspace.Title = string.Format(Resources.Window_Title_Program, drvWindowTitle);
			drvWorkspace.DisplayName = drvWindowTitle;
			drvWorkspace.TextTop = driverSelectText;
			drvWorkspace.RequestCloseEvent += SelectExportViewData_RequestClose;

			ShowWorkspace(drvWorkspace, true);
		}

		private void HandleExportWeekVehicle(List<ComboBoxItem> vehItems, string vehicleTitle, string vehicleSelectText)
		{
			DateSelectionViewData<SelectExportWeekViewData> vehicleWorkspace = new DateSelectionViewData<SelectExportWeekViewData>(vehItems.ToArray(), DataContextType.Vehicles, _licence.GetVehicleLimitDays());
			string vehicleWindowTitle = Resources.ExportWeek + "-" + vehicleTitle;
			vehicleWorkspace.Title = string.Format(Resources.Window_Title_Program, vehicleWindowTitle);
			vehicleWorkspace.DisplayName = vehicleWindowTitle;
			vehicleWorkspace.TextTop = vehicleSelectText;
			vehicleWorkspace.RequestCloseEvent += SelectExportViewData_RequestClose;

			ShowWorkspace(vehicleWorkspace, true);
		}

		private void HandleExportWeekDriver(List<ComboBoxItem> drvItems, string driverTitle, string driverSelectText)
		{
			DateSelectionViewData<SelectExportWeekViewData> drvWorkspace = new DateSelectionViewData<SelectExportWeekViewData>(drvItems.ToArray(), DataContextType.Drivers);
			string drvWindowTitle = Resources.ExportWeek + "-" + driverTitle;
			drvWorkspace.Title = string.Format(Resources.Window_Title_Program, drvWindowTitle);
			drvWorkspace.DisplayName = drvWindowTitle;
			drvWorkspace.TextTop = driverSelectText;
			drvWorkspace.RequestCloseEvent += SelectExportViewData_RequestClose;

			ShowWorkspace(drvWorkspace, true);
		}

		// ReSharper disable CyclomaticComplexity
	    private void ExtraProCommandHandler(string cmdParam)
		{
			// Only ChooseBackupPath and CleanUpTachoDrive have actions; any other parameter does
			// nothing.
			if(string.IsNullOrEmpty(cmdParam)) return;

			switch (cmdParam)
			{
				case "ChooseBackupPath":
					HandleChooseBackupPath();
					break;

				case "CleanUpTachoDrive":
					HandleCleanUpTachoDrive();
					break;
			}
	    }
		// ReSharper restore

		private void HandleCleanUpTachoDrive()
		{
			// Frees space on the download key. It confirms the key with TD_DEINSTALL; then, when
			// free space is under 25 percent and the user agrees, it deletes download files from
			// the start of the key's list until they add up to at least a quarter of the total
			// size.
			TachiFoxLib.Models.TachoDrive.TachoDrive tachoDrive = null;
			// TestTachoDrive fills tachoDrive by ref. A false result means the key was not
			// confirmed, and nothing else happens.
			if(!TachodriveHelper.TestTachoDrive(ref tachoDrive, RemovableDrive.TACHODRIVE_CMD.TD_DEINSTALL, true))
			{
				return;
			}

			if(!tachoDrive.HasDownloadFiles())
			{
				WPFControls.WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, TFProUIStrings.DownloadKey_CleanUp),
				                               Resources.NoDataAvailable,
				                               string.Empty,
				                               WPFControls.WPFMessageBoxButtons.OK,
				                               WPFControls.WPFMessageBoxImage.Alert);
				return;
			}

			if(tachoDrive.FreeSpacePercentage < 25)
			{
				const int SPACE_TO_FREE_UP = 25;

				WPFControls.WPFMessageBoxResult result = WPFControls.WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, TFProUIStrings.DownloadKey_CleanUp),
				                                                                        TFProUIStrings.DownloadKey_CleanUpConfirm,	
				                                                                        string.Empty,
				                                                                        WPFControls.WPFMessageBoxButtons.OKCancel,
				                                                                        WPFControls.WPFMessageBoxImage.Question);
				// Both OK and Yes count as consent.
				if(result == WPFControls.WPFMessageBoxResult.OK || result == WPFControls.WPFMessageBoxResult.Yes)
				{
					logger.Trace("Cleanup TachoDrive - Start durch Benutzer");

					List<string> fileNames = tachoDrive.GetDownloadFiles(tachoDrive.DriveName);

					List<string> filesToDelete = new List<string>();
					long fileSize = 0;
					int fileCounter = 0;

					// The check runs before each file is added and uses integer percent. Example:
					// a total of 1000 MB and files of 100, 80 and 90 MB give 10, 18 and then 27
					// percent, so three files are chosen. The loop also ends when the list runs
					// out.
					while(((fileSize * 100) / tachoDrive.TotalSpace) < SPACE_TO_FREE_UP && fileCounter < fileNames.Count)
					{
						FileInfo fileInfo = new FileInfo(fileNames[fileCounter]);
						fileSize = fileSize + fileInfo.Length;
						filesToDelete.Add(fileNames[fileCounter]);

						fileCounter = fileCounter + 1;
					}

                    logger.Trace("Cleanuptachodrive - Anzahl Dateien zum löschen: {0}", filesToDelete.Count);

					// The deletion itself is done by FileDeleteWorker with the chosen paths.
					FileDeleteWorker worker = new FileDeleteWorker(string.Format(Resources.Window_Title_Program, TFProUIStrings.DownloadKey_CleanUp));
					worker.RunWorker(filesToDelete);
				}
				else
				{
					logger.Trace("Cleanup TachoDrive Abbruch.");
				}
			}
			else
			{
				// With enough free space nothing is deleted, and the user is told so.
				WPFControls.WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, TFProUIStrings.DownloadKey_CleanUp),
				                               TFProUIStrings.DownloadKey_FreeSpaceOK + Environment.NewLine + Environment.NewLine
				                               + TFProUIStrings.DownloadKey_NoFilesDeleted,
				                               string.Empty,
				                               WPFControls.WPFMessageBoxButtons.OK,
				                               WPFControls.WPFMessageBoxImage.Information);
				logger.Trace("No files deleted");
			}

		}

		private static void HandleChooseBackupPath()
		{
			// RunTachoDriveWorker reads the backup path from the registry after this window
			// returns true.
			VehicleViewDialogs.ShowBackupPathWindow();
		}

        // ReSharper disable CyclomaticComplexity
        private void ReportCommandHandler(string cmdParam)
        {
            // Report menu dispatch. An empty parameter returns before the cursor changes.
            if (string.IsNullOrEmpty(cmdParam)) return;

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                List<ComboBoxItem> drvItems = CreateDriverListItems();

            	string driverTitle = TFProUIStrings.DriverTitle;
				string driverSelectText = TFProUIStrings.DriverSelectComboBoxInfo;

				// Activation supplies the company name printed on the movement reports.
				Activation activation = Activation.Load();

				// Reloaded so that the report models see the stored time model and report time.
				_settings = new TachiFox.Common.Settings();
                
                // The driver and vehicle movement reports are created at once for every listed
                // item. The other entries open a period selection whose close handler builds the
                // report.
                switch (cmdParam)
                {
                    case "week-driver":
						HandleReportWeekDriver(drvItems, driverTitle, driverSelectText);
                        break;
                    case "month-driver":
						 HandleReportMonthDriver(drvItems, driverTitle, driverSelectText);
                        break;
                    case "26week-driver":
                        Handle26WeekDriver(drvItems, driverSelectText);
                        break;
                    case "specialdays-driver":
                        HandleSpecialDaysDriver(drvItems, driverSelectText);
                        break;
                    case "movement-driver":
						HandleReportMovementDriver(activation, drvItems);
                        break;
                    case "movement-vehicle":
						HandleReportMovementVehicle(activation);
                        break;
                    case "movement-external-rides":
						HandleReportMovementExternalRides(driverTitle);
                        break;
                    case "movement-external-driver":
						HandleReportMovementExternalDriver();
                        break;
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

		private void HandleReportMovementExternalDriver()
		{
			// The cursor is cleared before the selection opens, because the outer finally runs
			// only after this method returns.
			Mouse.OverrideCursor = null;
			string title = TFProUIStrings.ReportMovementExternalDriver + "-" + TFProUIStrings.VehicleTitle;
			// No combo items, plus a title argument. CloseEventParam carries the localized report
			// name, which SelectReportViewData_RequestClose compares to pick the external driver
			// report.
			DateSelectionViewData<SelectReportMonthViewData> workspace = new DateSelectionViewData<SelectReportMonthViewData>(null, DataContextType.Vehicles, false, title) { DisplayName = title, CbxIncludeInactivesText = TFProUIStrings.IncludeInactiveVehicles, CloseEventParam = TFProUIStrings.ReportMovementExternalDriver };

			workspace.RequestCloseEvent += SelectReportViewData_RequestClose;
			ShowWorkspace(workspace, true);
		}

		private void HandleReportMovementExternalRides(string driverTitle)
		{
			Mouse.OverrideCursor = null;
			string title = TFProUIStrings.ReportMovementExternalRides + "-" + driverTitle;
			// Like the external driver selection, but over drivers; its CloseEventParam selects
			// the external rides report.
			DateSelectionViewData<SelectReportMonthViewData> workspace = new DateSelectionViewData<SelectReportMonthViewData>(null, DataContextType.Drivers, false, title) { DisplayName = title, CbxIncludeInactivesText = TFProUIStrings.IncludeInactivePersons, CloseEventParam = TFProUIStrings.ReportMovementExternalRides };

			workspace.RequestCloseEvent += SelectReportViewData_RequestClose;
			ShowWorkspace(workspace, true);
		}

		private void HandleReportMovementVehicle(Activation activation)
		{
			Mouse.OverrideCursor = null;

			List<ComboBoxItem> vehItems = CreateVehicleListItems();
			ReportMainViewData reportModel = new ReportMainViewData(_settings, DataContextType.Vehicles)
			                                     {
			                                     	CompanyName = activation.CompanyName
			                                     };
			// default(DateTime) is passed as the report date, along with the licence limit days.
			reportModel.CreateMovementVehicleReport(vehItems.ToArray(), default(DateTime), _licence.GetVehicleLimitDays());
		}

		private void HandleReportMovementDriver(Activation activation, List<ComboBoxItem> drvItems)
		{
			Mouse.OverrideCursor = null;

			ReportMainViewData reportModel = new ReportMainViewData(_settings)
												 {
													 CompanyName = activation.CompanyName
												 };

			// One movement report covering every driver in the combo list.
			reportModel.CreateMovementReport(drvItems.ToArray());
		}

		private void HandleSpecialDaysDriver(List<ComboBoxItem> drvItems, string driverSelectText)
		{
			// A year selection; its CloseEventParam routes the close to CreateSpecialReport.
			DateSelectionViewData<SelectReportYearViewData> specialDayWorkspace = new DateSelectionViewData<SelectReportYearViewData>(drvItems.ToArray(), DataContextType.Drivers);
			string title = TFProUIStrings.ReportSpecialDaysPerYearAndUser;
			specialDayWorkspace.Title = string.Format(Resources.Window_Title_Program, title);
			specialDayWorkspace.DisplayName = title;
			specialDayWorkspace.TextTop = driverSelectText;
			specialDayWorkspace.CloseEventParam = TFProUIStrings.ReportSpecialDaysPerYearAndUser;
			specialDayWorkspace.RequestCloseEvent += SelectReportViewData_RequestClose;

			ShowWorkspace(specialDayWorkspace, true);
		}

		private void Handle26WeekDriver(List<ComboBoxItem> drvItems, string driverSelectText)
		{
			// A day selection; its CloseEventParam routes the close to CreateARV26Report.
			DateSelectionViewData<SelectReportDayViewData> wSchmalWorkspace = new DateSelectionViewData<SelectReportDayViewData>(drvItems.ToArray(), DataContextType.Drivers);

			string title = TFProUIStrings.Report26Week;

			wSchmalWorkspace.Title = string.Format(Resources.Window_Title_Program, title);
			wSchmalWorkspace.DisplayName = title;
			wSchmalWorkspace.TextTop = driverSelectText;
			wSchmalWorkspace.CloseEventParam = TFProUIStrings.Report26Week;
			wSchmalWorkspace.RequestCloseEvent += SelectReportViewData_RequestClose;

			ShowWorkspace(wSchmalWorkspace, true);
		}

		private void HandleReportMonthDriver(List<ComboBoxItem> drvItems, string driverTitle, string driverSelectText)
		{
			DateSelectionViewData<SelectReportMonthViewData> drvWorkspace = new DateSelectionViewData<SelectReportMonthViewData>(drvItems.ToArray(), DataContextType.Drivers);

			string drvWindowTitle = Resources.ReportMonth + "-" + driverTitle;
			drvWorkspace.Title = string.Format(Resources.Window_Title_Program, drvWindowTitle);
			drvWorkspace.DisplayName = drvWindowTitle;
			drvWorkspace.TextTop = driverSelectText; 
			// No CloseEventParam is set, so the close handler picks the month report by the
			// selection's type.
			drvWorkspace.RequestCloseEvent += SelectReportViewData_RequestClose;

			ShowWorkspace(drvWorkspace, true);
		}

		private void HandleReportWeekDriver(List<ComboBoxItem> drvItems, string driverTitle, string driverSelectText)
		{
			DateSelectionViewData<SelectReportWeekViewData> drvWorkspace = new DateSelectionViewData<SelectReportWeekViewData>(drvItems.ToArray(), DataContextType.Drivers);

			string drvWindowTitle = Resources.ReportWeek + "-" + driverTitle;
			drvWorkspace.Title = string.Format(Resources.Window_Title_Program, drvWindowTitle);
			drvWorkspace.DisplayName = drvWindowTitle;
			drvWorkspace.TextTop = driverSelectText;
			// The week selection type alone selects CreateWeekReport in the close handler.
			drvWorkspace.RequestCloseEvent += SelectReportViewData_RequestClose;

			ShowWorkspace(drvWorkspace, true);
		}

        #region Select Report Period Request close handler
        /// <summary>
        /// Builds the report chosen in any DateSelectionViewData. Properties are read by reflection
        /// because the generic types share no common base type here. The report runs only if the
        /// dialog returned Yes and has a view model.
        /// </summary>
        private void SelectReportViewData_RequestClose(object sender, CloseEventArgs e)
        {
            // Stays null when nothing is selected, and the report model is then built without a
            // user.
            TachiFoxLib.Models.User user = null;

            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                Activation activation = Activation.Load();

                Type type = sender.GetType();
                PropertyInfo propDialogResult = type.GetProperty("DialogResult");
                if (propDialogResult == null)
                {
                    return;
                }
                // The property value must be a WPFMessageBoxResult. Any value other than Yes ends
                // here without a report.
                WPFControls.WPFMessageBoxResult dr = (WPFControls.WPFMessageBoxResult)propDialogResult.GetValue(sender, null);
                if (dr != WPFControls.WPFMessageBoxResult.Yes)
                {
                    return;
                }

                PropertyInfo propSelectedItem = type.GetProperty("SelectedItem");
                if (propSelectedItem == null)
                {
                    return;
                }
                ComboBoxItem selectedItem = (ComboBoxItem)propSelectedItem.GetValue(sender, null);
                if (selectedItem != null)
                {
                    // Tag is the user ID that CreateDriverListItems stored.
                    user = User.LoadUserById(Convert.ToInt16(selectedItem.Tag));
                }

                PropertyInfo propUserControlDataContext = type.GetProperty("UserControlDataContext");
                SelectBaseViewData viewModel = (SelectBaseViewData)propUserControlDataContext.GetValue(sender, null);
                if (viewModel == null)
                {
                    return;
                }
                DateTime startDate = viewModel.StartDate;
                DateTime endDate = viewModel.EndDate;

                // A fresh Settings is used here instead of _settings.
                ReportMainViewData reportModel = new ReportMainViewData(user, new TachiFox.Common.Settings())
                {
                    CompanyName = activation.CompanyName
                };

                // Checks run in this order: the two CloseEventParam values first, then the week
                // type, then the month type with its own parameters. Param was set from the same
                // resource properties when the selection was opened. A sender of any other type
                // ends without a report.
                if (e != null && e.Param == TFProUIStrings.Report26Week)
                {
                    reportModel.CreateARV26Report(startDate, endDate);
                }
                else if (e != null && !string.IsNullOrEmpty(e.Param) && e.Param == TFProUIStrings.ReportSpecialDaysPerYearAndUser)
                {
                    reportModel.CreateSpecialReport(startDate, endDate);
                }
                else if (sender is DateSelectionViewData<SelectReportWeekViewData>)
                {
                    reportModel.CreateWeekReport(startDate, endDate);
                }
                else
                {
                    DateSelectionViewData<SelectReportMonthViewData> viewWorkspaces = sender as DateSelectionViewData<SelectReportMonthViewData>;

                    if (viewWorkspaces == null) return;

                    DateSelectionViewData<SelectReportMonthViewData> viewWorkspace = viewWorkspaces;
					// Only month selections carry the include-inactives check box that the two
					// external reports use.
					bool isCbxIncludeInactivesChecked = viewWorkspace.IsCbxIncludeInactivesChecked;

                    if (e != null && !string.IsNullOrEmpty(e.Param) && e.Param == TFProUIStrings.ReportMovementExternalRides)
                    {                        
                        reportModel.CreateMovementExternalRidesReport(startDate, endDate, isCbxIncludeInactivesChecked);
                    }
                    else if (e != null && !string.IsNullOrEmpty(e.Param) && e.Param == TFProUIStrings.ReportMovementExternalDriver)
                    {
                        reportModel.CreateMovementExternalDriverReport(startDate, endDate, isCbxIncludeInactivesChecked);
                    }
                    else
                    {
						// A month selection without a known parameter produces the plain month
						// report.
						reportModel.CreateMonthReport(startDate, endDate);
                    }
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        #endregion

        #region Select Report Period Request close handler

        /// <summary>
        /// Writes the export chosen in a DateSelectionViewData. Only a Yes result continues; a save
        /// dialog then picks an .xlsx file, the driver or vehicle data becomes a year, month or
        /// week export table, and ExportBuilder writes it. Leaving early skips the result message.
        /// </summary>
        private void SelectExportViewData_RequestClose(object sender, EventArgs e)
        {
        	Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog
														{
															Title = Resources.Export_SaveFile_Title,
															CheckPathExists = true,
															DefaultExt = ".xlsx",
															Filter = @"Excel | *.xlsx"
														};

			bool result = false;
			string message = string.Empty;

			// Local copy of the limit days; it is set to null for an active vehicle, so only the
			// inactive-state check removes days.
			List<DateTime> replVehicleLimitDays = _licence.GetVehicleLimitDays();

			// Reloaded so the export uses the stored time model and report time.
			_settings = new TachiFox.Common.Settings();

            SelectExportYearViewData exportYearVM;

			DateSelectionViewData<SelectExportYearViewData> viewExportYear = sender as DateSelectionViewData<SelectExportYearViewData>;
            if(viewExportYear != null)
			{
				DateSelectionViewData<SelectExportYearViewData> viewWorkspace = viewExportYear;
				if(viewWorkspace.DialogResult != WPFControls.WPFMessageBoxResult.Yes) return;

				bool? dlgResult = fileDialog.ShowDialog();
				// Only an explicit false stops here. The wait cursor is set after the dialog, so
				// the user does not see it while choosing a file.
				if(dlgResult == false)
				{
					return;
				}

				Mouse.OverrideCursor = Cursors.Wait;
				exportYearVM = (SelectExportYearViewData)viewWorkspace.UserControlDataContext;
				if (exportYearVM != null)
				{
					// Tag is the driver or VIN ID that the combo item builders stored.
					int currentId = Convert.ToInt32(viewWorkspace.SelectedItem.Tag);

					TachiFoxLib.Models.Export.YearExport exportData = null;
					switch (exportYearVM.DataCtxType)
					{
						case DataContextType.Drivers:
							exportData = new TachiFoxLib.Models.Export.YearExport(
								User.LoadUserById(currentId),
								exportYearVM.StartDate.Year, 
								_settings.TimeModel, 
								(Base.ReportTime) _settings.RapportTime);
							break;
						case DataContextType.Vehicles:
							// Loads the vehicle's activities for the selected range; the three
							// true flags are passed on as given.
							ActivityCollection activities = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.PRDT_Activities.LoadActivities(currentId, exportYearVM.StartDate, exportYearVM.EndDate,  true, true, true);
							TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN vin = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.GetByID(currentId);
							if(vin != null && vin.State == TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.StateOfVehicle.Active)
							{
								replVehicleLimitDays = null;
							}
							// Keeps only activities whose date is neither in an inactive period of
							// the vehicle's history nor on a licence limit day. The filtered list
							// then replaces the loaded collection.
							if (activities != null && activities.Count > 0)
							{
								// filter activities
								List<Activity> aList = activities.Where(activity => !TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN_History.IsActivityDateTimeOnInactiveState(currentId, activity.Zeit.Date, activity.Zeit.Date)
                                    && !TachiFox.Models.Licence.IsDateTimeOnReplVehicleLimitDays(replVehicleLimitDays, activity.Zeit.Date, activity.Zeit.Date) ).ToList();

								activities = new ActivityCollection();
								activities.AddRange(aList);
							}
							// Year exports use only StartDate.Year of the selection.
							exportData = new TachiFoxLib.Models.Export.YearExport(
								activities, 
								exportYearVM.StartDate.Year, 
								_settings.TimeModel,							
								(Base.ReportTime) _settings.RapportTime);
							break;
					}

					if (exportData != null) TachiFoxLib.Models.Export.ExportBuilder.Write(exportData.Table, fileDialog.FileName);
					
					message = viewWorkspace.Title;
					result = true;
				}
            } 
            else
            {
            	DateSelectionViewData<SelectExportMonthViewData> viewExportMonth = sender as DateSelectionViewData<SelectExportMonthViewData>;
				if (viewExportMonth != null)
				{
					DateSelectionViewData<SelectExportMonthViewData> viewWorkspace = viewExportMonth;
					if (viewWorkspace.DialogResult != WPFControls.WPFMessageBoxResult.Yes) return;

					bool? dlgResult = fileDialog.ShowDialog();
					if(dlgResult == false)
					{
						return;
					}

					Mouse.OverrideCursor = Cursors.Wait;
					SelectExportMonthViewData viewModel = (SelectExportMonthViewData)viewWorkspace.UserControlDataContext;
					if (viewModel != null)
					{
						int currentId = Convert.ToInt32(viewWorkspace.SelectedItem.Tag);

						TachiFoxLib.Models.Export.MonthExport exportData = null;
                        switch (viewModel.DataCtxType)
						{
							case DataContextType.Drivers:
								// Month driver exports take SelectedDate; vehicle activities are
								// loaded for the start to end range.
								exportData = new TachiFoxLib.Models.Export.MonthExport(
									User.LoadUserById(currentId), 
									viewModel.SelectedDate, 
									_settings.TimeModel, 
									(Base.ReportTime) _settings.RapportTime);
								break;
							case DataContextType.Vehicles:
								ActivityCollection activities = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.PRDT_Activities.LoadActivities(currentId, viewModel.StartDate, viewModel.EndDate,  true, true, true);

								TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN vin = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.GetByID(currentId);
								if(vin != null && vin.State == TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.StateOfVehicle.Active)
								{
									replVehicleLimitDays = null;
								}

								if (activities != null && activities.Count > 0)
								{
									// filter activities
									List<Activity> aList = activities.Where(activity => !TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN_History.IsActivityDateTimeOnInactiveState(currentId, activity.Zeit.Date, activity.Zeit.Date)
                                        && !TachiFox.Models.Licence.IsDateTimeOnReplVehicleLimitDays(replVehicleLimitDays, activity.Zeit.Date, activity.Zeit.Date) ).ToList();

									activities = new ActivityCollection();
									activities.AddRange(aList);
								}

								exportData = new TachiFoxLib.Models.Export.MonthExport(
									activities, 
									viewModel.SelectedDate, 
									_settings.TimeModel, 
									(Base.ReportTime) _settings.RapportTime);
								break;
						}

						if (exportData != null) TachiFoxLib.Models.Export.ExportBuilder.Write(exportData.Table, fileDialog.FileName);

						message = viewWorkspace.Title;
						result = true;
					}
				}
				else
				{
					DateSelectionViewData<SelectExportWeekViewData> viewExportWeek = sender as DateSelectionViewData<SelectExportWeekViewData>;
					if (viewExportWeek != null)
					{
						DateSelectionViewData<SelectExportWeekViewData> viewWorkspace = viewExportWeek;
						if (viewWorkspace.DialogResult != WPFControls.WPFMessageBoxResult.Yes) return;

						bool? dlgResult = fileDialog.ShowDialog();
						if (dlgResult == false)
						{
							return;
						}

						Mouse.OverrideCursor = Cursors.Wait;
						SelectExportWeekViewData viewModel = (SelectExportWeekViewData)viewWorkspace.UserControlDataContext;

						if (viewModel != null)
						{
							// -1 marks that nothing was chosen. Without a selection no export is
							// written, result stays false, and the failure message appears.
							int currentId = -1;
							if (viewWorkspace.SelectedItem != null)
							{

								currentId = Convert.ToInt32(viewWorkspace.SelectedItem.Tag);
								TachiFoxLib.Models.Export.WeekExport exportData = null;
								switch (viewModel.DataCtxType)
								{
									case DataContextType.Drivers:
										exportData = new TachiFoxLib.Models.Export.WeekExport(
											User.LoadUserById(currentId), 
											viewModel.StartDate, 
											viewModel.EndDate, 
											_settings.TimeModel, 
											(Base.ReportTime) _settings.RapportTime);
										break;
									case DataContextType.Vehicles:
										ActivityCollection activities = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.PRDT_Activities.LoadActivities(currentId, viewModel.StartDate, viewModel.EndDate,  true, true, true);

										TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN vin =
											TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.GetByID(currentId);
										if(vin != null && vin.State == TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.StateOfVehicle.Active)
										{
											replVehicleLimitDays = null;
										}

                                        if (activities != null && activities.Count > 0)
										{
											// filter activities
											List<Activity> aList = activities.Where(activity => !TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN_History.IsActivityDateTimeOnInactiveState(currentId, activity.Zeit.Date, activity.Zeit.Date)
                                                && !TachiFox.Models.Licence.IsDateTimeOnReplVehicleLimitDays(replVehicleLimitDays, activity.Zeit.Date, activity.Zeit.Date) ).ToList();

											activities = new ActivityCollection();
											activities.AddRange(aList);
										}

										// This vehicle week export is built without the report
										// time argument that the other exports pass.
										exportData = new TachiFoxLib.Models.Export.WeekExport(
											activities, 
											viewModel.StartDate, 
											viewModel.EndDate, 
											_settings.TimeModel);
										break;
								}

								if (exportData != null) TachiFoxLib.Models.Export.ExportBuilder.Write(exportData.Table, fileDialog.FileName);

								message = viewWorkspace.Title;
								result = true;
							}
						}
					}
				}
            }

        	// result becomes true once a branch has passed its selection checks; the workspace
        	// title is used as the message text.
        	if (result)
			{
				WPFControls.WPFMessageBox.Show(message, Resources.Export_SuccessfullyCompleted, string.Empty, WPFControls.WPFMessageBoxButtons.OK, WPFControls.WPFMessageBoxImage.Information);
				}
			else
				{
				WPFControls.WPFMessageBox.Show(message, Resources.Export_UnsuccessfullyCompleted, string.Empty, WPFControls.WPFMessageBoxButtons.OK, WPFControls.WPFMessageBoxImage.Error);
				}

			Mouse.OverrideCursor = null;
            }

        #endregion

        #region Read Data

        /// <summary>
        /// After the download key worker finishes, copies each .ddd file from the archive folder
        /// into the backup folder unless a file with that name is already there, then rebuilds the
        /// home view.
        /// </summary>
        private void TachoDriveWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // Copy ddd files to backup path if they are not there yet
                string path = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserBackupPath");
                // Both registry values are concatenated directly with names, so each must end with
                // a separator.
                string archivPath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath") + "Data\\DownloadKeyArchiv\\";
               
                DirectoryInfo dir = new DirectoryInfo(archivPath);
	            // The backup folder is created when missing, so the copies below have a target.
	            if (!Directory.Exists(path))
		            {
						Directory.CreateDirectory(path);
	                }
				
				foreach (FileInfo file in dir.GetFiles("*.ddd"))
		            {
						// Files are matched by name only. A file already present is left as it is,
						// since File.Copy with false would otherwise throw.
						if (!File.Exists(path + file.Name))
						{
							File.Copy(file.FullName, path + file.Name, false);
						}
					}
				
				RefreshWorkspace();   
            }
            catch (Exception ex)
            {
                // Any failure, in the copy or in RefreshWorkspace, is only logged.
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Runs The tacho drive worker.
        /// </summary>
        private void RunTachoDriveWorker()
        {
            // Compares the vehicles on the download key with the stored VINs and lets the user
            // choose which to read through the licence and import dialogs. It then starts the read
            // worker for that choice and finally offers to read all driver data from the key.
            List<TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN> vinList;
            List<TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN> vehicleList;

            TachiFoxLib.Models.TachoDrive.TachoDrive tachoDrive = null;

            List<CbxVehicleListItem> unknownVehicleList = new List<CbxVehicleListItem>();
            List<CbxVehicleListItem> limitVehicleList = new List<CbxVehicleListItem>();

            // Cleared when the join fallback builds the available list; that also skips the
            // licence dialog for missing vehicles.
            bool hasToShowResultDialog = true;
            // Set when the licence is full without limit days and missing vehicles were marked
            // inactive; their dialog rows then become read-only.
            bool isActiveStatusLimited = false;

            logger.Trace("Start DownloadKey einlesen.");

            // Without a stored backup path the backup window must succeed first, because both the
            // worker and its completion handler copy into that folder.
            if (!RegistryProvider.HasHKLMSubKeyEntryValue("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserBackupPath"))
            {
                if (!VehicleViewDialogs.ShowBackupPathWindow())
                {
                    return;
                }
            }

            // Confirms the key with TD_INSTALL; on success tachoDrive holds it.
            if (!TachodriveHelper.TestTachoDrive(ref tachoDrive, RemovableDrive.TACHODRIVE_CMD.TD_INSTALL, true)) return;
           
            string backupPath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserBackupPath");
            // Check if Backup folder exist            
            if (string.IsNullOrEmpty(backupPath) || new DirectoryInfo(backupPath).Exists == false)
            {
                // Thrown out of the command, with an empty Exception as inner exception.
                throw new DirectoryNotFoundException(string.Format(TFProValidationStrings.BackupPathNotFound, backupPath) + Environment.NewLine + Environment.NewLine + TFProUIStrings.BackupPath_Info_DataAreImportant, new Exception());
            }

            string myStoragePath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath");
            if (!string.IsNullOrEmpty(myStoragePath))
            {
                // Changes the shared Paths object, so DownloadKeyConfigFilesPath and
                // DownloadKeyArchivPath below follow the registry storage path.
                _paths.UserStoragePath = myStoragePath;
            }
            
            // read configfile from USB-Stick
            string configPath = _paths.DownloadKeyConfigFilesPath;            
            // The config file is set before GetVehiclesFromDrive reads the vehicles from the key.
            tachoDrive.SetConfigFile(configPath, ConfigFile.TD_CONFIG);

            vehicleList = tachoDrive.GetVehiclesFromDrive(true);
            
            // load active vehicles
            vinList = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.LoadAll();
            
            // available holds stored vehicles to offer for reading; missing holds key vehicles
            // without a stored match.
            List<TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN> availableVehicles = null;
            List<TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN> missingVehicles = null;

            // get all vehicles in vehicleunit not existing in our database
            if (vinList != null && vinList.Count > 0 && vehicleList != null && vehicleList.Count > 0)
            {                
                // A key vehicle counts as missing when no stored VIN has both the same
                // identification number and the same registration.
                missingVehicles = vehicleList.Where(veh => !(vinList.Exists(v => v.VehicleIdentificationNumber.VehicleIdentificationNumberValue == veh.VehicleIdentificationNumber.VehicleIdentificationNumberValue && v.VehicleRegistrationNumber.vehicleRegNumber == veh.VehicleRegistrationNumber.vehicleRegNumber))).ToList();
                if (missingVehicles != null && missingVehicles.Count > 0)
                {
                    List<TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN> vehicles = missingVehicles;
					// Stored vehicles get the DDD file names of the key vehicle that matches both
					// numbers, or null when there is none. Example: stored A, key A and B gives
					// missing [B] and available [A with its files].
					availableVehicles = vinList.Where(vl => !(vehicles.Contains(vl))).Select(vl => new TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN
						{ Alias = vl.Alias, 
							BeginDate = vl.BeginDate,
							DDDFilenames = vehicleList.Where(v => v.VehicleRegistrationNumber.vehicleRegNumber == vl.VehicleRegistrationNumber.vehicleRegNumber && v.VehicleIdentificationNumber.VehicleIdentificationNumberValue == vl.VehicleIdentificationNumber.VehicleIdentificationNumberValue).Select(v => v.DDDFilenames).FirstOrDefault(),
							Description = vl.Description, 
							EndDate = vl.EndDate, 
							ErrorMessage = vl.ErrorMessage, 
							ID = vl.ID, 
							IsActive = vl.IsActive, 
							State = vl.State, 
							VehicleIdentificationNumber = vl.VehicleIdentificationNumber,
							VehicleRegistrationNumber = vl.VehicleRegistrationNumber}).ToList();
                }
            }
            else if(vinList == null)
            {
                // No stored VINs at all: every key vehicle counts as missing.
                missingVehicles = vehicleList;
            }
            else
            {
                // Stored list empty, or key list null or empty: the key list itself, if any,
                // becomes available.
                availableVehicles = vehicleList;
            }

            // Active vehicle count, compared with the licence maximum below.
            int count = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.CountByParam(TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.StateOfVehicle.Active, true);

            // True when the licence has limit days for the current year.
            bool periodIsValid = _licence.CheckHasVehicleLimitDays(DateTime.Now.Year);

            if (count >= _licence.MaxVehicles)
            {
                if (periodIsValid)
                {
                    // With limit days and a full licence both lists are dropped. The join below
                    // then rebuilds available from stored vehicles that match the key, so only
                    // known vehicles can still be read.
                    availableVehicles = null;
                    missingVehicles = null;
                }
                else
                {
                    if (missingVehicles != null && missingVehicles.Count > 0)
                    {
                        // A Select with a side effect: the key's VIN objects themselves get the
                        // InActive state.
                        missingVehicles = missingVehicles.Select(v =>
                                                                            {
                                                                                v.State = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.StateOfVehicle.InActive;
                                                                                return v;
                                                                            }).ToList();

                        isActiveStatusLimited = true;
                    }
                }

            }

            // Reached when no stored vehicle got files above. Example: stored A and key A only
            // gives an empty missing list and a null available list, so this join yields A with
            // its key files, and the result dialog for missing vehicles is skipped.
            if ((availableVehicles == null || availableVehicles.Count == 0) && vinList != null && vehicleList != null)
            {
                // To handle special cases
                // see coding below (examine vehicle->set state)                    
                availableVehicles = vinList.SelectMany(vin => vehicleList, (vin, veh) => new {vin, veh})
                                           .Where(a => a.vin.VehicleIdentificationNumber.VehicleIdentificationNumberValue ==
                                                       a.veh.VehicleIdentificationNumber.VehicleIdentificationNumberValue
                                                       &&
                                                       a.vin.VehicleRegistrationNumber.vehicleRegNumber ==
                                                       a.veh.VehicleRegistrationNumber.vehicleRegNumber)
                                           .Select(a => new TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN { DDDFilenames = a.veh.DDDFilenames, Alias = a.vin.Alias, BeginDate = a.vin.BeginDate, EndDate = a.vin.EndDate, Description = a.vin.Description, ID = a.vin.ID, IsActive = a.vin.IsActive, State = a.vin.State, VehicleIdentificationNumber = a.vin.VehicleIdentificationNumber, VehicleRegistrationNumber = a.vin.VehicleRegistrationNumber }).ToList(); 
                hasToShowResultDialog = false;
            }

            if (availableVehicles != null && availableVehicles.Count > 0)
            {
                foreach (TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN item in availableVehicles)
                {
                    // Vehicles without download files on the key are left out.
                    if (item == null || item.DDDFilenames == null || item.DDDFilenames.Count == 0)
                    {
                        continue;
                    }

                    CbxVehicleListItem cbxItem = new CbxVehicleListItem
                    {
                        IdentificationNumber = item.VehicleIdentificationNumber.VehicleIdentificationNumberValue,
                        RegistrationNumber = item.VehicleRegistrationNumber.vehicleRegNumber,
                        Alias = item.Alias,
                        DDDFilenames = item.DDDFilenames,
                        StateID = (int)item.State,
                        StateOrginID = (int)item.State
                    };

                    // The key vehicle with the same numbers supplies the files, and the row
                    // becomes read-only with the stored dates. When no such vehicle exists, the
                    // row keeps only the basic fields.
                    TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN vinItem = vehicleList.FirstOrDefault(v => v.VehicleRegistrationNumber.vehicleRegNumber == cbxItem.RegistrationNumber && v.VehicleIdentificationNumber.VehicleIdentificationNumberValue == cbxItem.IdentificationNumber);
                    if(vinItem != null)
                    {
                        cbxItem.DDDFilenames = vinItem.DDDFilenames;
                        cbxItem.SelectedStartDate = item.BeginDate;
                        cbxItem.SelectedEndDate = item.EndDate;                        
                        cbxItem.StateID = (int)item.State;
                        cbxItem.IsDatePickerFromDateEnabled = false;
                        cbxItem.IsDatePickerToDateEnabled = false;
                        cbxItem.IsReadOnly = true;

                        DateTime lastMediaReading = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.PRDT_Activities.GetLastDate(item.ID);
                        cbxItem.LastActivity = lastMediaReading != new DateTime() ? lastMediaReading.ToString("dd.MM.yyyy") : TFProUIStrings.NotAny;                        
                    }
                    unknownVehicleList.Add(cbxItem);
                }

				// Ordered by state, then registration, then identification number.
				unknownVehicleList = unknownVehicleList.OrderBy(i => i.StateID).ThenBy(i => i.RegistrationNumber).ThenBy(i => i.IdentificationNumber).ToList();
            }

            List<CbxVehicleListItem> resultVehicleList = new List<CbxVehicleListItem>();
            // Has to be handled make visible if we want to check licence restrictions prior read in process
            if (hasToShowResultDialog && missingVehicles != null)
            {
                foreach (TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN item in missingVehicles)
                {
                    if (item == null) continue;
                    CbxVehicleListItem cbxItem = new CbxVehicleListItem
                    {
                        RegistrationNumber = item.VehicleRegistrationNumber.vehicleRegNumber,
                        IdentificationNumber = item.VehicleIdentificationNumber.VehicleIdentificationNumberValue,
                        Alias = item.Alias,
                        DDDFilenames = item.DDDFilenames,
                        StateID = (int)item.State,
						StateOrginID = (int)item.State,
                    };

                    // The non-short-circuit & gives the same result as && for these two bools.
                    if (!periodIsValid & isActiveStatusLimited)
                    {
                        cbxItem.StateID = (int)item.State;
                        cbxItem.IsReadOnly = true;
                    }

                    resultVehicleList.Add(cbxItem);
                }

                if (resultVehicleList.Count > 0)
                {
                    resultVehicleList = resultVehicleList.OrderBy(i => i.StateID).ThenBy(i => i.RegistrationNumber).ThenBy(i => i.IdentificationNumber).ToList();
                    limitVehicleList = VehicleViewDialogs.ShowLicenceInfo(string.Format(Resources.Window_Title_Program, TFProUIStrings.LicenceInfo), resultVehicleList, count, _licence.MaxVehicles);
                }
            }
            
            if (unknownVehicleList != null && unknownVehicleList.Count > 0)
            {
                // To handle special cases
                // see coding above (when vinList or availableVehicles is empty)                    
                unknownVehicleList = unknownVehicleList.Where(i => i.StateID != 2).OrderBy(i => i.StateID).ThenBy(i => i.RegistrationNumber).ThenBy(i => i.IdentificationNumber).ToList();
                List<CbxVehicleListItem> selectList = VehicleViewDialogs.ShowImportOverview(string.Format(Resources.Window_Title_Program, TFProUIStrings.VehicleImportOverviewTitle), unknownVehicleList, count, _licence.MaxVehicles);

                // A null return from the overview adds nothing; otherwise its choice joins the
                // licence dialog's choice.
                if (selectList != null)
                {
                    if (limitVehicleList == null)
                    {
                        limitVehicleList = new List<CbxVehicleListItem>();
                    }
	                limitVehicleList.AddRange(selectList);
                }
            }

            // Nothing chosen: only a trace entry is written, and no read starts.
            if (limitVehicleList == null || limitVehicleList.Count <= 0)
            {
                logger.Trace("Keine Fahrzeuge zum Einlesen gewählt.");
            }
            else
            {
                // Both paths are set on the worker before the read starts.
                _tachoDriveWorker.BackupPath = backupPath;
                _tachoDriveWorker.ArchivPath = _paths.DownloadKeyArchivPath;
                _tachoDriveWorker.RunReadData(limitVehicleList);
            }
            // Read all driver data
            WPFControls.WPFMessageBoxResult res = WPFControls.WPFMessageBox.Show(Resources.ReadInDriverDataTitel, Resources.ReadInDriverDataText,
                                                                   WPFControls.WPFMessageBoxButtons.OKCancel);
            // The driver data question comes in every case that gets this far, whether or not
            // vehicles were read.
            if(res == WPFControls.WPFMessageBoxResult.OK)
            {
                TachodriveHelper.ReadAllDriverData(ref tachoDrive);
            }
            else
            {
                WPFControls.WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, Resources.SuccessTitle),
                                               Resources.Process_Sucessful, WPFControls.WPFMessageBoxButtons.OK,
                                               WPFControls.WPFMessageBoxImage.Information);
            }
        }

        #endregion

        #region LicenceInfo

        private RelayCommand _configCommand;
	    
        public RelayCommand ConfigurationCommand
	    {
	        get
	        {
	            // The method group receives the command parameter, which
	            // DownloadKeyConfigMenuItems documents as the config item's index.
	            return _configCommand ?? (_configCommand = new RelayCommand(TachodriveHelper.ConfigureDLStick));
	        }
	    }
        private RelayCommand _configChooserCommand;

        public RelayCommand ConfigurationChooserCommand
        {
            get
            {
                // The chooser ignores the command parameter.
                return _configChooserCommand ?? (_configChooserCommand = new RelayCommand(param => TachodriveHelper.ConfigureChooserDLStick()));
            }
        }

	    #endregion
        
        #region Main application commands
        
        private XmlWriter writer;

		RelayCommand _reportCommand;
        RelayCommand _readCardCommand;
        RelayCommand _readCompanyCardCommand;
        RelayCommand _testCommand;       
        RelayCommand _quitCommand;
        RelayCommand _helpCommand;
        RelayCommand _extraCommand;
        RelayCommand _showButtonCommand;
        RelayCommand _loadedEvent;

        public ICommand ExportXmlCommand
        {
            get
            {
                // A non-string parameter becomes null and matches no export case.
                return _exportXmlCommand ?? (_exportXmlCommand = new RelayCommand(param => ExportXmlCommandHelper(param as string)));
            }
        }

        public ICommand ReadCardCommand
        {
            get
            {
                // Executing it runs RunWorker, which checks the backup path first.
                return _readCardCommand ?? (_readCardCommand = new RelayCommand(param => RunWorker()));
            }
        }

        public ICommand ReadCompanyCardCommand
        {
            get
            {
                return _readCompanyCardCommand ?? (_readCompanyCardCommand = new RelayCommand(param => RunCompanyCardWorker()));
            }
        }

        public ICommand HelpCommand
        {
            get
            {
                return _helpCommand ?? (_helpCommand = new RelayCommand(param => HelpCommandHandler(param as string)));
            }
        }

        public ICommand ExtraCommand
        {
            get
            {
                // Dispatches to ExtraCommandHandler; a null parameter returns there at once.
                return _extraCommand ?? (_extraCommand = new RelayCommand(param => ExtraCommandHandler(param as string)));
            }
        }

        public ICommand ReportCommand
        {
            get
            {
                return _reportCommand ?? (_reportCommand = new RelayCommand(param => ReportCommandHandler(param as string)));
            }
        }

        public ICommand TestCommand
        {
            get
            {
                // The parameter picks which reader or card test runs.
                return _testCommand ?? (_testCommand = new RelayCommand(param => TestCardReaderAndCard(param as string)));
            }
        }        

        public ICommand QuitCommand
        {
            get
            {
                return _quitCommand ?? (_quitCommand = new RelayCommand(param => Quit()));
            }
        }

        public ICommand ShowButtonCommand
        {
            get
            {
                return _showButtonCommand ?? (_showButtonCommand = new RelayCommand(param => ShowButtonHandler(param as string)));
            }
        }

        public ICommand LoadedEvent
        {
            // Bound to the window's loaded event; it runs the start-up checks in ValidateMain.
            get { return _loadedEvent ?? (_loadedEvent = new RelayCommand(param => ValidateMain())); }            
        }

        private void SaveTimeModel(string timeModelID)
        {
            if (timeModelID == null) return;

            // A separate Settings with only TimeModel set is saved, and the value is then copied
            // into _settings, so later handlers see it without reloading. Convert.ToInt16 throws
            // FormatException for a non-numeric parameter.
            TachiFox.Common.Settings timeModelOnly = new TachiFox.Common.Settings
                                                {
                                                    TimeModel = Convert.ToInt16(timeModelID)
                                                };

            timeModelOnly.Save();

            _settings.TimeModel = timeModelOnly.TimeModel;
        }

        private void SaveReportTime(string reportTimeID)
        {
            if (reportTimeID == null) return;

            // Same scheme as SaveTimeModel, for the report time value.
            TachiFox.Common.Settings reportTimeOnly = new TachiFox.Common.Settings
            {
                RapportTime = Convert.ToInt16(reportTimeID)
            };

            reportTimeOnly.Save();

            _settings.RapportTime = reportTimeOnly.RapportTime;
        }

        /// <summary>
        /// Runs the worker.
        /// </summary>
        private void RunWorker()
        {
            logger.Info("Start Fahrerkarte einlesen");
            // The card worker backs up into the backup path: as for the key, it must be known first.
            if (!RegistryProvider.HasHKLMSubKeyEntryValue("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserBackupPath") && !VehicleViewDialogs.ShowBackupPathWindow())
            {
                return;
            }

            // Completion goes to CardWorker_ReadCardWorkerCompleted, which asks the user before
            // storing.
            _cardWorker.RunReadCardWorker();
        }

        private void RunCompanyCardWorker()
        {
            logger.Info("Start Unternehmenskarte einlesen");
            // Unlike the driver card read, this path does not check for a backup path.
            _companyCardWorker.RunReadCardWorker();
        }

        /// <summary>
        /// Quits the application.
        /// </summary>
        private void Quit()
        {
            Close();
        }

        // ReSharper disable CyclomaticComplexity
        private void ShowButtonHandler(string cmdParam)
        {
            if (string.IsNullOrEmpty(cmdParam)) return;

            // Reloaded so the lists built here use the stored warning settings.
            _settings = new TachiFox.Common.Settings();

            switch (cmdParam)
            {
                case "home":
                    // When a home view is already the first workspace, ShowWorkspace drops this
                    // one; RefreshWorkspace forces a rebuild.
                    ShowHomeWorkspace();
                    break;
                case "activities":
                    try
                    {
                        Mouse.OverrideCursor = Cursors.Wait;

                        List<ComboBoxItem> drvItems = CreateDriverListItems();
                        WorkspaceTemplateViewData<DriverAccordionViewData> drvWorkspace = new WorkspaceTemplateViewData<DriverAccordionViewData>(drvItems.ToArray()) { DisplayName = Resources.MenuMain_Item3_SubItem1.TrimEnd('.'), TextTop = TFProUIStrings.DriverSelectComboBoxInfo };

						List<ComboBoxItem> vehItems = CreateVehicleListItems();
                        // The vehicle workspace gets the licence limit days. TrimEnd('.') drops
                        // trailing dots from the menu texts for the tab titles.
                        WorkspaceTemplateViewData<VehicleAccordionViewData> vehicleWorkspace = new WorkspaceTemplateViewData<VehicleAccordionViewData>(vehItems.ToArray(), _licence.GetVehicleLimitDays()) { DisplayName = Resources.MenuMain_Item3_SubItem2.TrimEnd('.'), TextTop = TFProUIStrings.VehicleSelectComboBoxInfo };

                        // The workspace added last becomes current. With no drivers but some
                        // vehicles the driver tab goes in first and the vehicle tab is current;
                        // otherwise the driver tab is current.
                        if (drvItems.Count == 0 && vehItems.Count > 0)
                        {
                            ShowWorkspace(drvWorkspace, true);
                            ShowWorkspace(vehicleWorkspace);
                        }
						else
                        {
                            ShowWorkspace(vehicleWorkspace, true);
                            ShowWorkspace(drvWorkspace);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors go to debug output only.
                        Debug.Print(ex.ToString());
                    }
                    finally
                    {
                        Mouse.OverrideCursor = null;
                    }
                    break;               
            }
        }
        // ReSharper restore

        /// <summary>
        /// Handles the help command.
        /// </summary>
        /// <param name="cmdParam">The cmd param.</param>
        private static void HelpCommandHandler(string cmdParam)
        {
            // The try wraps every branch, so the cursor set in any of them is cleared in finally.
            try
            {
            if (string.IsNullOrEmpty(cmdParam)) return;

            switch (cmdParam)
            {
                case "InstallationEdit":
                    Mouse.OverrideCursor = Cursors.Wait;

                    ActivationWindows activationWindow = new ActivationWindows();
                    ActivationViewData viewModel = new ActivationViewData(Activation.Load(),true);

                    // The activation window opens only when an installation text exists.
                    if (!string.IsNullOrEmpty(viewModel.Installation))
                    {
                        viewModel.RequestClose += activationWindow.Close;
                        activationWindow.DataContext = viewModel;

                        Mouse.OverrideCursor = null;
                        activationWindow.ShowDialog();
                    }
                    
                    break;

				case "ShowSupport":
					Mouse.OverrideCursor = Cursors.Wait;

				    ShowSupportInfo();

				    break;
                case "StartRemote":
                    
                    Mouse.OverrideCursor = Cursors.Wait;

                    string remotePath = System.Reflection.Assembly.GetExecutingAssembly().GetDirectoryPath();
                    remotePath = Path.Combine(remotePath, @"Remote");
                    // The name is "TVQS_" plus the name of the current language enum value plus
                    // ".exe", in the Remote folder next to the executing assembly.
                    string fileName = "TVQS_" + Enum.GetName( typeof( TachiFoxLib.Models.Base.Language ), (TachiFoxLib.Models.Base.Language)Settings.Language ) + ".exe";
                    string fullFileName = Path.Combine(remotePath, fileName);

                    if (!File.Exists(fullFileName))
                    {
                        // Propagates out of the command; the finally block still clears the
                        // cursor.
                        throw new FileNotFoundException(Resources.File_NotFound + ": " + fullFileName);
                    }

                    Process.Start(fullFileName);

                    break;

                case "PortalConnect":                    

                    PortalWorker worker = new PortalWorker();
                    // Starts the portal worker, with false and RP_6000 passed on as given.
                    worker.RunAsync(false, RequestParameterValues.RP_6000);

                    break;

                case "ShowInfo":
                    Mouse.OverrideCursor = Cursors.Wait;

                    ShowHelpInfo();
                    break;
            }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }


        // ReSharper disable NPathComplexity
        /// <summary>
        /// Handles the extra command.
        /// </summary>
        /// <param name="cmdParam">The cmd param.</param>
        private void ExtraCommandHandler(string cmdParam)
        {
            try
            {
                if (string.IsNullOrEmpty(cmdParam)) return;

                // The driver items and the four default folders are built for every parameter;
                // some handlers clear and replace the folder list.
                List<ComboBoxItem> drvItems = CreateDriverListItems();
                List<BaseDirectory> dirs = new List<BaseDirectory>();
                dirs.Add(new CardArchiv(_paths.CardArchivPath));
                dirs.Add(new FromCard(_paths.FromCardPath));
                dirs.Add(new TraceDir(_paths.TracePath));
                dirs.Add(new CardUnUsed(_paths.CardUnUsedPath));

                switch (cmdParam)
                {
                    case "DeleteOldFiles-Driver":
                        HandleDeleteOldFilesDriver(drvItems, dirs);
                        break;

                    case "DeleteOldFiles-Vehicle":
                        // Known parameter without an action.
                        break;

                    case "ReadCardDataArchive":
                        HandleReadCardDataArchive();
                        break;

                    case "CreateSupportFiles":
                        HandleCreateSupportFiles(dirs, drvItems);
                        break;

                    case "ValidateActivities":
                        HandleValidateActivities(drvItems);
                        break;

                    case "AuthorityExport":
                        HandleAuthorityExport(dirs);
                        break;

                    case "ShowEventOverview":                        
                        HandleShowEventOverview(drvItems);
                        break;
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        // ReSharper restore

        private void HandleShowEventOverview(List<ComboBoxItem> items)
        {
            // The data context is hard-cast to EventOverviewViewData to attach the edit handler;
            // PropertyChanged reattaches the handler to each new context.
            WorkspaceTemplateViewData<EventOverviewViewData> workspace = new WorkspaceTemplateViewData<EventOverviewViewData>(items.ToArray()) { IsDropDownVisbile = true, DisplayName = Resources.Activities, TextTop = Resources.Person };
            ((EventOverviewViewData)workspace.UserControlDataContext).BtnEditItemClicked += EventOverviewViewData_BtnEditItemClicked;
            workspace.PropertyChanged += EventOverviewViewData_PropertyChanged;
            ShowWorkspace(workspace, true);
        }

        private void HandleAuthorityExport(List<BaseDirectory> dirs)
        {
            // Only the download key archive is offered, and the workspace gets no combo items.
            dirs.Clear();
            dirs.Add(new CardArchiv(_paths.DownloadKeyArchivPath));

            WorkspaceTemplateViewData<RawFileExportViewData> workspace = new WorkspaceTemplateViewData<RawFileExportViewData>(null, dirs) { IsDropDownVisbile = false, DisplayName = Resources.Extra_AuthorityExport.TrimEnd('.') };
            workspace.RequestCloseEvent += OnWorkspacesRequestClose;
            ShowWorkspace(workspace, true);
        }

        private void HandleValidateActivities(List<ComboBoxItem> items)
        {
            WorkspaceTemplateViewData<ValidateActivityViewData> workspace = new WorkspaceTemplateViewData<ValidateActivityViewData>(items.ToArray()) { DisplayName = Resources.Extra_ValidateActivities.TrimEnd('.'), TextTop = TFProUIStrings.DriverSelectComboBoxInfo };
            workspace.RequestCloseEvent += OnWorkspacesRequestClose;
            ShowWorkspace(workspace, true);
        }

        private void HandleCreateSupportFiles(List<BaseDirectory> dirs, List<ComboBoxItem> items)
        {
            // Eight folders are offered for the support files, including the database, trace and
            // program data folders.
            dirs.Clear();
            dirs.Add(new CardArchiv(_paths.DataBasePath));
            dirs.Add(new CardArchiv(_paths.TracePath));
            dirs.Add(new CardArchiv(_paths.FromCardPath));
            dirs.Add(new CardArchiv(_paths.CardUnUsedPath));
            dirs.Add(new CardArchiv(_paths.CardArchivPath));
            dirs.Add(new CardArchiv(_paths.DownloadKeyArchivPath));
            dirs.Add(new ToSupport(_paths.ToSupportPath));
            dirs.Add(new ProgramDataDir(_paths.DataPath));

            WorkspaceTemplateViewData<SupportViewData> workspace = new WorkspaceTemplateViewData<SupportViewData>(items.ToArray(), dirs) { DisplayName = Resources.Extra_CreateSupportFiles.TrimEnd('.'), TextTop = TFProUIStrings.DriverSelectComboBoxInfo };
            workspace.RequestCloseEvent += OnWorkspacesRequestClose;
            ShowWorkspace(workspace, true);
        }

        private void HandleReadCardDataArchive()
        {
            // Opens as a modal window, not a workspace; ShowDialog returns after RequestClose
            // closes it.
            StandardDataWindow window = new StandardDataWindow();
            RestoreActivityViewData restoreActivityVM = new RestoreActivityViewData(new CardArchiv(_paths.CardArchivPath), new FromCard(_paths.FromCardPath), (Base.ReportTime)_settings.RapportTime);
            restoreActivityVM.RequestClose += window.Close;

            RestoreActivityView restoreActivityView = new RestoreActivityView { DataContext = restoreActivityVM };

            window.Title = string.Format(Resources.Window_Title_Program, Resources.Extra_CardArchiv);
            window.MainGrid.Children.Clear();
            window.MainGrid.Children.Add(restoreActivityView);
            window.ShowDialog();
        }

        private void HandleDeleteOldFilesDriver(List<ComboBoxItem> items, List<BaseDirectory> dirs)
        {
            // Uses the four default folders with the driver data context.
            WorkspaceTemplateViewData<DeleteOldDataViewData> workspace = new WorkspaceTemplateViewData<DeleteOldDataViewData>(items.ToArray(), dirs, DataContextType.Drivers) { DisplayName = Resources.Extra_DeleteOldFiles.TrimEnd('.'), TextTop = TFProUIStrings.DriverSelectComboBoxInfo };
            workspace.RequestCloseEvent += OnWorkspacesRequestClose;
            ShowWorkspace(workspace, true);
        }

        void EventOverviewViewData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "UserControlDataContext") return;

            WorkspaceTemplateViewData<EventOverviewViewData> viewData = sender as WorkspaceTemplateViewData<EventOverviewViewData>;
            if (viewData != null) ((EventOverviewViewData)viewData.UserControlDataContext).BtnEditItemClicked += EventOverviewViewData_BtnEditItemClicked;
        }
        #endregion

        #region Workspace

        /// <summary>
        /// Shows the home workspace.
        /// </summary>
        private void ShowHomeWorkspace()
        {
            HomeViewData homeViewData;
            try
            {
                // Builds the three alert lists into a HomeViewData and then shows it as the only
                // workspace. If building throws, the exception leaves this method before
                // ShowWorkspace is reached.
                Mouse.OverrideCursor = Cursors.Wait;

                List<VehicleDriverItem> drivers = CreateDriverList();
                List<VehicleDriverItem> vehicles = CreateVehicleList();
				List<VehicleDriverItem> companyCards = CreateCompanyCardsList();

                homeViewData = HomeViewData.Create(Resources.Home, vehicles, drivers, companyCards);

                PRDT_Activities pr = new PRDT_Activities();
                // The database error check runs on every home rebuild and only adds a warning box.
                if (pr.ErrorsInDb())
                {
                    WPFControls.WPFMessageBox.Show(Resources.BackgroundWorker_ErrorInDB_Title, Resources.BackgroundWorker_ErrorInDB, WPFControls.WPFMessageBoxButtons.OK,
                                                   WPFControls.WPFMessageBoxImage.Warning);
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            ShowWorkspace(homeViewData, true);
        }

        /// <summary>
        /// Shows the workspace.
        /// </summary>
        /// <param name="workspaceData">The workspace data.</param>
        private void ShowWorkspace(WorkspaceViewData workspaceData)
        {
            // Adds the workspace without clearing the others.
            ShowWorkspace(workspaceData, false);
        }

        /// <summary>
        /// Shows the workspace.
        /// </summary>
        /// <param name="workspaceData">The workspace data.</param>
        /// <param name="doResetBefore">if set to <c>true</c> [do reset before].</param>
        private void ShowWorkspace(WorkspaceViewData workspaceData, bool doResetBefore)
        {
            try
            {
                // A null workspace is ignored.
                if (workspaceData == null)
                {
                    return;
                }

                if (Workspaces.Count > 0)
                {
                    WorkspaceViewData ws = Workspaces.First();
                    Type t1 = workspaceData.GetType();
                    Type t2 = ws.GetType();

                    // Only the first open workspace is checked. A new workspace whose type equals,
                    // derives from or is a base of that type is dropped, even with doResetBefore.
                    if (t1.IsAssignableFrom(t2) || t2.IsAssignableFrom(t1))
                    {
                        return;
                    }
                }

                if (Workspaces != null && Workspaces.Count > 0)
                {
                    // Next, the first workspace with the same DisplayName is removed; only one is
                    // removed.
                    ObservableCollection<WorkspaceViewData> tmpWspaces =
                        Workspaces.Where(w => w.DisplayName == workspaceData.DisplayName).ToObservableCollection();

                    if (tmpWspaces != null && tmpWspaces.Count > 0)
                    {
                        Workspaces.Remove(tmpWspaces.ElementAt(0));
                    }
                }

                if (doResetBefore)
                {
                    // A reset then clears whatever is left.
                    Workspaces.Clear();
                }

                Workspaces.Add(workspaceData);
                // The added workspace becomes the current item.
                SetActiveWorkspace(workspaceData);
            }
            finally
            {
                // Every path clears the cursor, which callers such as HandleSettings and the
                // report handlers rely on.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Sets the active workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        private void SetActiveWorkspace(WorkspaceViewData workspace)
        {
            // Uses the collection's default view, which a bound tab control follows for its
            // selected item.
            System.ComponentModel.ICollectionView collectionView = System.Windows.Data.CollectionViewSource.GetDefaultView(Workspaces);
            if (collectionView != null)
            {
                collectionView.MoveCurrentTo(workspace);
            }
        }

        /// <summary>
        /// Handles changes of the workspace collection.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnWorkspacesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Additions and removals keep the close-request subscriptions in step with the
            // collection's members.
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (WorkspaceViewData workspace in e.NewItems)
                {
                    workspace.RequestCloseEvent += OnWorkspacesRequestClose;
                }
            }

            if (e.OldItems == null || e.OldItems.Count == 0) return;

            foreach (WorkspaceViewData workspace in e.OldItems)
            {
                workspace.RequestCloseEvent -= OnWorkspacesRequestClose;
            }
        }

        /// <summary>
        /// Handles the WorkspaceViewData's RequestClose event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnWorkspacesRequestClose(object sender, EventArgs e)
        {
            WorkspaceViewData workspace = sender as WorkspaceViewData;
            // A sender that is not a workspace becomes null, and Remove then finds nothing.
            Workspaces.Remove(workspace);

            // The home view comes back when the last workspace closes.
            if (Workspaces.Count == 0)
            {
                ShowHomeWorkspace();
            }
        }

        #endregion

        #region Additional properties

        /// <summary>
        /// The download key configurations (the .cng files); a click hands the item's index to ConfigurationCommand.
        /// </summary>
        public ObservableCollection<DLKeyConfigMenuItem> DownloadKeyConfigMenuItems
        {
            // Takes the menu view data's collection reference itself; no copy is made.
            get { return _downloadKeyConfigMenuItems ?? (_downloadKeyConfigMenuItems = _mainMenuViewData.DLKeyConfigMenuItems); }
        }

        /// <summary>
        /// Load the Menuitems with 12h or 24h
        /// </summary>
        public ObservableCollection<TimeModelMenuItem> TimeModelMenuItems
        {
            get
            {
                if (_timeModelMenuItems != null) return _timeModelMenuItems;

                _timeModelMenuItems = new ObservableCollection<TimeModelMenuItem>();
                // The handler is attached before the items are copied in, so each added item gets
                // its click handler through the change event.
                _timeModelMenuItems.CollectionChanged += OnTimeModelMenuItemsChanged;

                foreach (TimeModelMenuItem item in _mainMenuViewData.TimeMenuMenuItems)
                {
                    _timeModelMenuItems.Add(item);
                }

                return _timeModelMenuItems;
            }
        }

        public ObservableCollection<LanguageModelMenuItem> LanguageModelMenuItems
        {
            get 
            {
                if (_languageModelMenuItems != null) return _languageModelMenuItems;

                _languageModelMenuItems = new ObservableCollection<LanguageModelMenuItem>();
                // Same order for the language items: hook first, then copy, so each item gets
                // OnLanguageChangeClick.
                _languageModelMenuItems.CollectionChanged += OnLanguageMenuItemsChanged;

                foreach (LanguageModelMenuItem item in _mainMenuViewData.LanguageModelItems)
                {
                    _languageModelMenuItems.Add(item);
                }

                return _languageModelMenuItems;
            }
        }

        void OnLanguageMenuItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (LanguageModelMenuItem languageItem in e.NewItems)
                {
                    languageItem.RequestClick += OnLanguageChangeClick;
                }
            }

            if (e.OldItems != null && e.OldItems.Count != 0)
            {
                foreach (LanguageModelMenuItem languageItem in e.OldItems)
                {
                    languageItem.RequestClick -= OnLanguageChangeClick;
                }
            }
        }

        void OnLanguageChangeClick(object sender, MenuItemEventArgs e)
        {
            // "1" and "2" select the two languages; other parameters change nothing.
            switch(e.CommandParameter)
            {
                case "1":
					Settings.Language = (int)ProgramLanguage.DE;
                    break;
                case "2":
					Settings.Language = (int)ProgramLanguage.FR;
                    break;
            }
        }

    	private int _languageIndex;

        public int LanguageIndex
        {
            get
            {
                return _languageIndex;
            }
            set
            {
                // An equal value stores nothing and raises no change event.
                if(value == _languageIndex)
                    return;

                _languageIndex = value;
                // Settings keeps a one-based value: index 0 stores 1, index 1 stores 2.
                Settings.Language = _languageIndex + 1;
                OnPropertyChanged("LanguageIndex");
            }
        }


        public string[] LanguageList
        {
            get
            {
                // The resource text is split on semicolons on every read, giving a new array each
                // time.
                return Resources.LanguageList.Split(';');
            }
        }

        private void OnTimeModelMenuItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (TimeModelMenuItem menu in e.NewItems)
                {
                    menu.RequestClick += OnTimeModelMenuItemClick;
                }
            }

            if (e.OldItems == null || e.OldItems.Count == 0) return;

            foreach (TimeModelMenuItem menu in e.OldItems)
            {
                menu.RequestClick -= OnTimeModelMenuItemClick;
            }
        }

        private void OnTimeModelMenuItemClick(object sender, MenuItemEventArgs e)
        {
            // The menu item's parameter is saved as the time model ID.
            SaveTimeModel(e.CommandParameter);
        }

        #region Time Type (12h or 24h)

        /// <summary>
        /// Gets the time type menu items.
        /// </summary>
        /// <value>The time type menu items.</value>
        public ObservableCollection<TimeTypeMenuItem> TimeTypeMenuItems
        {
            get
            {
                if (_timeTypeMenuItem == null)
                {
                    // Created and filled the same way as the other menu collections: hook first,
                    // then copy.
                    _timeTypeMenuItem = new ObservableCollection<TimeTypeMenuItem>();
                    _timeTypeMenuItem.CollectionChanged += OnTimeTypeMenuItemsChanged;

                    foreach (TimeTypeMenuItem item in _mainMenuViewData.TimeTypeMenuItems)
                    {
                        _timeTypeMenuItem.Add(item);
                    }
                }
                return _timeTypeMenuItem;
            }
        }
        #endregion

        private void OnTimeTypeMenuItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (TimeTypeMenuItem menu in e.NewItems)
                {
                    menu.RequestClick += OnTimeTypeMenuItemClick;
                }
            }

            if (e.OldItems == null || e.OldItems.Count == 0) return;

            foreach (TimeTypeMenuItem menu in e.OldItems)
            {
                menu.RequestClick -= OnTimeTypeMenuItemClick;
            }
        }

        private void OnTimeTypeMenuItemClick(object sender, MenuItemEventArgs e)
        {
            // Time type items store their parameter as the report time.
            SaveReportTime(e.CommandParameter);
        }

	    public TachodriveHelper TachodriveHelper
	    {
		    get { return _tachodriveHelper; }
	    }

		public Paths Paths
		{
			get { return _paths; }
		}

        private void TestCardReaderAndCard(string param)
        {
            try
            {
                // Stays the shown message when the parameter matches none of the three cases.
                string message = Resources.MsgCardReaderFoundCardReader;

                Mouse.OverrideCursor = Cursors.Wait;

                switch (param)
                {
                    case "Reader":
                        message = _cardWorker.ValidateCardReader();
                        break;
                    case "Card":
                        // For a card test the reader check runs first and its message is
                        // discarded, so the card result is shown.
                        _cardWorker.ValidateCardReader();
                        message = _cardWorker.ValidateCard();
                        break;
                    case "EnterpriseCard":
                        _companyCardWorker.ValidateCardReader();
                        message = _companyCardWorker.ValidateCard();
                        break;
                }

                // Cleared before the box, so the cursor is normal while the user reads it.
                Mouse.OverrideCursor = null;

                WPFControls.WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, Resources.Card_Title_TestReaderAndCard),
                                               message, WPFControls.WPFMessageBoxButtons.OK,
                                               WPFControls.WPFMessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // Any exception from the checks is shown in an error box instead of the result.
                Mouse.OverrideCursor = null;
                WPFControls.WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, Resources.Card_Title_TestReaderAndCard), ex.Message,
                                               WPFControls.WPFMessageBoxButtons.OK,
                                               WPFControls.WPFMessageBoxImage.Error);
            }
            finally
            {
				Mouse.OverrideCursor = null;
			}
        }
        #endregion

        #region Main validation
        private void ValidateMain()
        {
            try
            {
                // Communication is checked first, then the date. The finally block shows home and
                // compacts the database even when either check throws or the date check has asked
                // to close.
                CheckCommunication();
                CheckAndValidateTime();
            }
            finally
            {
                ShowHomeWorkspace();
				OleIO.CompactAccessDB();
            }
        }

        /// <summary>
        /// Compares only the calendar date of internet time and local time. A mismatch opens the
        /// date dialog, and a result of No or NONE closes the application.
        /// </summary>
        private void CheckAndValidateTime()
        {
            InternetTimeProvider ip = InternetTimeProvider.Instance;
            DateTime internetTime = ip.InternetDateTime;
            DateTime systemTime = DateTime.Now;

            WPFControls.WPFMessageBoxResult result = WPFControls.WPFMessageBoxResult.NONE;
            // Only dates are compared. Local 00:01 against internet 23:59 of the day before
            // differ, so the dialog opens although the times are two minutes apart; equal dates
            // give OK.
            result = internetTime.Date == systemTime.Date ? WPFControls.WPFMessageBoxResult.OK : ShowDateControl();
            if (result == WPFControls.WPFMessageBoxResult.NONE || result == WPFControls.WPFMessageBoxResult.No)
            { 
                Close();
            }
        }

        // ReSharper disable once CyclomaticComplexity
        private void CheckCommunication()
        {
            string iniPath = IniFilePath;
            Ini ini = Ini.ReadFromFile(iniPath);

            string url = ini.Portal.URL;
            // Any other INI address is replaced with the fixed portal address, and an error is
            // logged.
            if (url != "https://portal.example/TachiFoxPortal")
            {
                url = "https://portal.example/TachiFoxPortal";
                logger.Log(NLog.LogLevel.Error, "INI-Pfad ohne HTTPS");
            }

            // The web service extension is appended only after this check.
            url += Portal.WebServiceExtension;

            Portal portal = new Portal(url);
            
            // The first communication runs only when the INI marks it as due and the portal
            // answers.
            if(ini.Installation.IsNextCommNeeded)
            {
                // check if pone is available (with internet timeout)
                if (portal.IsAvailable)
                {
                    PortalWorker worker = new PortalWorker();
                    worker.RunAsync(true, RequestParameterValues.RP_5000);

                    // lest laden
                    logger.Info(RequestParameterValues.RP_5000 + ": " + RequestParameterValues.RP_5000_Msg);
                    // The INI is re-read so that the expiry check below uses the file's current
                    // content.
                    ini = Ini.ReadFromFile(iniPath);
                }
            }

            if (!ini.Installation.IsExpired) return;

            // Expired: a background communication starts when the portal is reachable, and the
            // warning below is shown in either case.
            if (portal.IsAvailable)
            {
                //  PRUEFUNG 7 Wenn Portal erreichbar dann 2. Kommunikation im Hintergrundthread durchführen
                PortalWorker worker = new PortalWorker();
                worker.RunAsync(true, RequestParameterValues.RP_5050);
            }

            WPFControls.WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, ProgramVersion), string.Format(Resources.MsgValidationPortalCommExpired, Resources.ProgramName),
                                           WPFControls.WPFMessageBoxButtons.OK,
                                           WPFControls.WPFMessageBoxImage.Warning);
                logger.Info(RequestParameterValues.RP_5050 + ": " + RequestParameterValues.RP_5050_Msg);
        }
        #endregion

        #region Read card events
        private void CardWorker_ReadCardWorkerCompleted(object sender, WorkerCompletedEventArgs args)
        {
            // Missing args, import or data end the handler without storing anything.
            if (args == null) return;

            User user = args.User;
            Import import = args.Import;

            if (import == null) return;
            DriverCardDataType data = args.Data;

            if (data == null) return;

            // Card data is stored only after the user answers Yes in the card data dialog.
            if (ShowCardDataInfo(user, import) == WPFControls.WPFMessageBoxResult.Yes)
            {
                _cardWorker.RunStoreCardWorker(data);
            }
        }

        private void CardWorker_StoreCardWorkerCompleted(object sender, EventArgs args)
        {
			// A finished store rebuilds the home view and compacts the database.
			RefreshWorkspace();
			OleIO.CompactAccessDB();
        }

        private void CompanyCardWorker_ReadCardWorkerCompleted(object sender, CompanyCardWorkerCompletedEventArgs args)
        {
            if (args == null) return;

            User user = args.User;
            Import import = args.Import;

            if (import == null) return;

            CompanyCardDataType data = args.Data;

            if (data == null) return;

            // Same confirm-then-store rule as for driver cards.
            if (ShowCardDataInfo(user, import) == WPFControls.WPFMessageBoxResult.Yes)
            {
                _companyCardWorker.RunStoreCardWorker(data);
            }
        }

        private void CompanyCardWorker_StoreCardWorkerCompleted(object sender, EventArgs args)
        {
            // Same refresh and compaction as after a driver card store.
            RefreshWorkspace();
			OleIO.CompactAccessDB();
        }
        #endregion

        #endregion
    }
}
