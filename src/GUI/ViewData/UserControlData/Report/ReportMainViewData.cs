/*
 * Turns report commands from the report screen into report files: each command fixes a date range,
 * builds a report model, writes its XML into a source folder and has it turned into a PDF that the
 * shell then opens. Week, month, ARV26, special-day and external reports run straight through from
 * ReportCommandHandler. The movement reports first show a modal dialog. With a date given, they
 * handle the dialog's answer once ShowDialog returns. Without one, they show a selection list and
 * build the report in ReportViewData_RequestCloseEvent when that list asks to close. The instance
 * fields carry the user or vehicle id, report time, time model, open window and
 * replacement-vehicle limit days from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using TachiFoxLib.Models.Report.Content;

using TachiFox.GUI.View;
using TachiFox.GUI.View.UserControls.Report;
using TachiFox.GUI.View.UserControls;
using TachiFox.Builders.Report;
using WPFControls;
using iTextSharpExpt;


namespace TachiFox.GUI.ViewData.UserControlData.Report
{
    /// <summary>
    /// View data behind the report screen: exposes the report command, the icon images and
    /// visibility flags, and holds the state that the report methods read.
    /// </summary>
    public class ReportMainViewData 
    {

        /// <summary>
        /// Starts as Normal, but every constructor overwrites it from the settings and
        /// ReportCommandHandler reads it again before each command.
        /// </summary>
        TachiFoxLib.Models.Base.ReportTime _reportTime = TachiFoxLib.Models.Base.ReportTime.Normal;
        /// <summary>
        /// Only the id constructor reads this, to decide whether its id names a user or a vehicle;
        /// it stays Drivers unless a constructor with a context argument sets it.
        /// </summary>
        BaseViewData.DataContextType _ctxType = BaseViewData.DataContextType.Drivers;

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// A field initializer runs before any constructor body, so each constructor can already
        /// read _paths.PDFPath; the paths are created again for every new instance.
        /// </summary>
        private TachiFoxLib.Models.Paths _paths = TachiFoxLib.Models.Paths.CreatePaths(TachiFoxLib.RegistryProvider.GetValueFromHKLMSubKeyEntry(@"SOFTWARE\Solmenia\TachiFox\Pro", "UserStoragePath"));
        /// <summary>
        /// Each report kind writes one fixed XML name into the source folder and one fixed PDF name
        /// into the base folder, so a new report of the same kind replaces the files of the
        /// previous one.
        /// </summary>
        private const string WEEK_SOURCE_FILE_NAME = "WochenRapport.xml";
        private const string WEEK_PDF_FILE_NAME = "WochenRapport.pdf";

        private const string MONTH_SOURCE_FILE_NAME = "MonatsRapport.xml";
        private const string MONTH_PDF_FILE_NAME = "MonatsRapport.pdf";

        private const string MOVEMENT_SOURCE_FILE_NAME = "FahrtenRapport.xml";
        private const string MOVEMENT_PDF_FILE_NAME = "FahrtenRapport.pdf";

        private const string ARV26_SOURCE_FILE_NAME = "ARV26Rapport.xml";
        private const string ARV26_PDF_FILE_NAME = "ARV26Rapport.pdf";

        private const string SPECIAL_YEAR_SOURCE_FILE_NAME = "SondertageRapport.xml";
        private const string SPECIAL_YEAR_PDF_FILE_NAME = "SondertageRapport.pdf";

        /// <summary>
        /// Both external reports use these same two names, so creating either one overwrites the
        /// files of the other.
        /// </summary>
        private const string EXTERNAL_SOURCE_FILE_NAME = "FremdRapport.xml";
        private const string EXTERNAL_PDF_FILE_NAME = "FremdRapport.pdf";

        /// <summary>
        /// Derived in every constructor by plain string concatenation, so PDFPath has to end in a
        /// separator: a base of X\ gives X\PIC\ for pictures and X\SRC\ for XML sources.
        /// </summary>
        private string _pdfBasePath;
        private string _pdfPicPath;
        private string _pdfSourcePath;

        private int _timeModelID;
        /// <summary>
        /// Vehicle id for the vehicle movement report; it stays 0 unless the id constructor runs
        /// with a non-driver context, and the vehicle path rejects only negative ids.
        /// </summary>
        private int _vinID;
        /// <summary>
        /// Null unless a constructor or the driver selection list sets it. The driver movement
        /// report stops when it is null, while the external reports never read it.
        /// </summary>
        private TachiFoxLib.Models.User _user;
        /// <summary>
        /// Set only when CreateMovementVehicleReport receives a List&lt;DateTime&gt;, and cleared
        /// when the chosen vehicle is in the Normal state, so otherwise a value from an earlier
        /// call stays in use.
        /// </summary>
        private List<DateTime> _replVehicleLimitDays;
        private ICommand _reportCommand;
        /// <summary>
        /// Left at default(DateTime) unless a constructor supplies it; with the default, the
        /// movement commands open the selection list instead of the single date dialog.
        /// </summary>
        private DateTime _selectedDate;
        /// <summary>
        /// The most recently opened dialog window; the close handler closes it and reacts only
        /// while it is still active.
        /// </summary>
        private StandardDataWindow _dataWin;

        /// <summary>
        /// Carries no user or vehicle, so only reports that do not need one can succeed from an
        /// instance built this way. Like every constructor here, it takes report time and time
        /// model from the settings and shows both icon sets.
        /// </summary>
        public ReportMainViewData(TachiFox.Common.Settings settings)            
        {
            _reportTime = (TachiFoxLib.Models.Base.ReportTime)settings.RapportTime;
            _timeModelID = settings.TimeModel;
            _pdfBasePath = _paths.PDFPath;
            _pdfPicPath = _pdfBasePath + "PIC\\";
            _pdfSourcePath = _pdfBasePath + "SRC\\";

            IsDriverReportIconsVisible = true;
            IsVehicleReportIconsVisible = true;
        }

        /// <summary>
        /// Same as the settings-only constructor, but also records the data context, which no
        /// method other than the id constructor reads.
        /// </summary>
        public ReportMainViewData(TachiFox.Common.Settings settings, BaseViewData.DataContextType ctxType)
        {
            _ctxType = ctxType;
            _reportTime = (TachiFoxLib.Models.Base.ReportTime)settings.RapportTime;
            _timeModelID = settings.TimeModel;
            _pdfBasePath = _paths.PDFPath;
            _pdfPicPath = _pdfBasePath + "PIC\\";
            _pdfSourcePath = _pdfBasePath + "SRC\\";

            IsDriverReportIconsVisible = true;
            IsVehicleReportIconsVisible = true;
        }

        /// <summary>
        /// Binds the reports to a known user; _selectedDate stays at its default, so movement
        /// commands go through the selection list.
        /// </summary>
        public ReportMainViewData(TachiFoxLib.Models.User user, TachiFox.Common.Settings settings)
        {
            _user = user;
            _reportTime = (TachiFoxLib.Models.Base.ReportTime)settings.RapportTime;
            _timeModelID = settings.TimeModel;
            _pdfBasePath = _paths.PDFPath;
            _pdfPicPath = _pdfBasePath + "PIC\\";
            _pdfSourcePath = _pdfBasePath + "SRC\\";

            IsDriverReportIconsVisible = true;
            IsVehicleReportIconsVisible = true;
        }

        /// <summary>
        /// Binds a user and a date; with the date set, the movement commands open the single date
        /// dialog instead of the list.
        /// </summary>
        public ReportMainViewData(TachiFoxLib.Models.User user, TachiFox.Common.Settings settings, DateTime selectedDate)
        {
            _user = user;
            _selectedDate = selectedDate;

            _reportTime = (TachiFoxLib.Models.Base.ReportTime)settings.RapportTime;
            _timeModelID = settings.TimeModel;
            _pdfBasePath = _paths.PDFPath;
            _pdfPicPath = _pdfBasePath + "PIC\\";
            _pdfSourcePath = _pdfBasePath + "SRC\\";

            IsDriverReportIconsVisible = true;
            IsVehicleReportIconsVisible = true;
        }

        /// <summary>
        /// The id means a user when the context is Drivers and is loaded right away; for any other
        /// context it is kept as the vehicle id and no user is loaded.
        /// </summary>
        public ReportMainViewData(int id, TachiFox.Common.Settings settings, DateTime selectedDate, BaseViewData.DataContextType ctxType)
        {
            _ctxType = ctxType;
            if (_ctxType == BaseViewData.DataContextType.Drivers) {
                _user = TachiFoxLib.Models.User.LoadUserById(id);
            } else {
                _vinID = id;
            }
            
            _selectedDate = selectedDate;

            _reportTime = (TachiFoxLib.Models.Base.ReportTime)settings.RapportTime;
            _timeModelID = settings.TimeModel;
            _pdfBasePath = _paths.PDFPath;
            _pdfPicPath = _pdfBasePath + "PIC\\";
            _pdfSourcePath = _pdfBasePath + "SRC\\";
            
            IsDriverReportIconsVisible = true;
            IsVehicleReportIconsVisible = true;
        }
        
        public ICommand ReportCommand
        {
            get
            {
                // Created once and cached. The lambda reads _selectedDate only when the command
                // runs, and a parameter that is not a string arrives as null, which the handler
                // ignores.
                return _reportCommand ?? (_reportCommand = new RelayCommand(param => this.ReportCommandHandler(param as string, _selectedDate)));
            }
        }

        /// <summary>
        /// Dispatches one report by its command string. Each case that computes a range sets the
        /// date on a selection view data object and reads StartDate and EndDate back from it
        /// afterwards, so the range comes from that object rather than from the raw date.
        /// </summary>
        private void ReportCommandHandler(string cmdParam, DateTime selectedDate)
        {
            if (string.IsNullOrEmpty(cmdParam)) return;

            // Settings are read again here, so changes made since construction take effect for
            // each command and replace the values the constructor stored.
            TachiFox.Common.Settings settings = new TachiFox.Common.Settings();
            _reportTime = (TachiFoxLib.Models.Base.ReportTime)settings.RapportTime;
            _timeModelID = settings.TimeModel;

            try {
                #region Cmd switch

                // Strings that match no case fall through to default and do nothing; the finally
                // block still clears the cursor.
                switch (cmdParam) {
                    case "week-driver": {
                            Mouse.OverrideCursor = Cursors.Wait;
                            SelectReportWeekViewData reportViewData = new SelectReportWeekViewData(_user, _reportTime);
                            reportViewData.SelectedDate = selectedDate;
                            CreateWeekReport(reportViewData.StartDate, reportViewData.EndDate);
                            break;
                        }

                    case "month-driver": {
                            Mouse.OverrideCursor = Cursors.Wait;
                            SelectReportMonthViewData reportViewData = new SelectReportMonthViewData(_user, _reportTime);
                            reportViewData.SelectedDate = selectedDate;
                            CreateMonthReport(reportViewData.StartDate, reportViewData.EndDate);
                            break;
                        }

                    // The movement cases set no wait cursor here because they open a modal dialog;
                    // the vehicle list path manages its own cursor.
                    case "movement-driver": {
                            CreateMovementReport(null, selectedDate);
                            break;
                        }

                    case "movement-vehicle": {
                            CreateMovementVehicleReport(null, selectedDate);
                            break;
                        }

                    case "26week-driver": {
                            Mouse.OverrideCursor = Cursors.Wait;
                            SelectReportDayViewData reportViewData = new SelectReportDayViewData(_user, _reportTime);
                            reportViewData.SelectedDate = selectedDate;
                            CreateARV26Report(reportViewData.StartDate, reportViewData.EndDate);
                            break;
                        }

                    case "specialdays-driver": {
                            Mouse.OverrideCursor = Cursors.Wait;
                            SelectReportYearViewData reportViewData = new SelectReportYearViewData(_user, _reportTime);
                            reportViewData.SelectedDate = selectedDate;
                            CreateSpecialReport(reportViewData.StartDate, reportViewData.EndDate);
                            break;
                        }

                    case "movement-external-rides" : {
                            Mouse.OverrideCursor = Cursors.Wait;
                            // The external reports cover data not tied to one driver, so the month
                            // range is taken with no user.
                            SelectReportMonthViewData reportViewData = new SelectReportMonthViewData(null, _reportTime);
                            reportViewData.SelectedDate = selectedDate;
                            CreateMovementExternalRidesReport(reportViewData.StartDate, reportViewData.EndDate, false);
                            break;
                        }

                    case "movement-external-driver": {
                            Mouse.OverrideCursor = Cursors.Wait;
                            SelectReportMonthViewData reportViewData = new SelectReportMonthViewData(null, _reportTime);
                            reportViewData.SelectedDate = selectedDate;
                            CreateMovementExternalDriverReport(reportViewData.StartDate, reportViewData.EndDate, false);
                            break;
                        }

                    default:
                        break;
                } 
                #endregion
            } finally {
                // Runs on every path, including exceptions thrown by the report methods, which
                // this method does not catch and which therefore still reach the caller.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Called when a selection list asks to close. It closes the dialog first and then builds
        /// the report for the chosen driver or vehicle, taking the dates and report type from the
        /// view data inside the list.
        /// </summary>
        private void ReportViewData_RequestCloseEvent(object sender, EventArgs e)
        {
            // Without an open, active window there is nothing to close and no report is built.
            if (_dataWin == null || !_dataWin.IsActive)
                return;

            _dataWin.Close();
            // The generic type of the sender decides the path: the driver list loads a user, while
            // the vehicle list passes the id on directly.
            if (sender is WorkspaceTemplateViewData<ReportMovementViewData>) {
                WorkspaceTemplateViewData<ReportMovementViewData> viewData = (WorkspaceTemplateViewData<ReportMovementViewData>)sender;

                // A missing selection or tag gives -1. The vehicle path rejects negative ids in
                // ProcessReportViewData. The driver path loads user -1 and stops there only if
                // that load returns null.
                int id = (viewData.SelectedItem == null || viewData.SelectedItem.Tag == null) ? -1 : Convert.ToInt32(viewData.SelectedItem.Tag);
                // This replaces any user given at construction, so later reports on the same
                // instance use the driver picked here.
                _user = TachiFoxLib.Models.User.LoadUserById(id);
                ProcessReportViewData((ReportMovementViewData)viewData.UserControlDataContext);
            } else if (sender is WorkspaceTemplateViewData<ReportMovementVehicleViewData>) {
                WorkspaceTemplateViewData<ReportMovementVehicleViewData> viewData = (WorkspaceTemplateViewData<ReportMovementVehicleViewData>)sender;
                
                // Same -1 fallback as the driver branch; ProcessReportViewData for vehicles
                // returns before building anything when the id is negative.
                int id = (viewData.SelectedItem == null || viewData.SelectedItem.Tag == null) ? -1 : Convert.ToInt32(viewData.SelectedItem.Tag);
                ProcessReportViewData(id, (ReportMovementVehicleViewData)viewData.UserControlDataContext);
            }
        }

        /// <summary>
        /// Passes the default date, so this overload always takes the selection list branch with
        /// the given items.
        /// </summary>
        public void CreateMovementReport(ComboBoxItem[] items)
        {
            CreateMovementReport(items, default(DateTime));
        }

        /// <summary>
        /// Checks the activity database first and then shows either a single date dialog or a
        /// driver selection list; a database warning answered with anything other than OK stops
        /// everything.
        /// </summary>
        public void CreateMovementReport(ComboBoxItem[] items, DateTime selectedDate)
        {
            TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.PRDT_Activities activities = new TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.PRDT_Activities();
            WPFMessageBoxResult result;

            // Errors in the database let the user choose to go on or cancel; missing driver data
            // only informs with an OK box, and the report goes on only if that box returns OK.
            if (activities.ErrorsInDb()) {
                result = WPFMessageBox.Show(
                    TachiFox.Properties.Resources.BackgroundWorker_ErrorInDB_Title,
                    TachiFox.Properties.Resources.BackgroundWorker_ErrorInDB,
                    WPFMessageBoxButtons.OKCancel,
                    WPFMessageBoxImage.Warning
                );
            } else if (!activities.AllDriverDataAvailable()) {
                result = WPFMessageBox.Show(
                    TachiFox.Properties.Resources.BackgroundWorker_DataMissingInDb_Title,
                    TachiFox.Properties.Resources.BackgroundWorker_DataMissingInDb,
                    WPFMessageBoxButtons.OK,
                    WPFMessageBoxImage.None
                );
            } else {
                result = WPFMessageBoxResult.OK;
            }

            if (result == WPFMessageBoxResult.OK) {
                ReportMovementView reportMovementView = null;
                ReportMovementViewData oReportMovementViewData = new ReportMovementViewData(_user, _reportTime);

                // Update Report Viewdata beforehand
                oReportMovementViewData.RadioButtonListText = TachiFox.Properties.Resx.TFPro.TFProUIStrings.ReportMovement_SelectInfo;
                // Fills the program title format with the movement report name; the list branch
                // reuses this title for its window.
                oReportMovementViewData.Title = string.Format(TachiFox.Properties.Resources.Window_Title_Program, TachiFox.Properties.Resources.ReportMovement);

                // NO ComBoBoxItem-List to select from
                // -----------------------------------
                if (selectedDate != default(DateTime) && items == null) {

                    // Single date dialog: it is shown modally, and once it closes the report is
                    // built from the answer it holds.
                    _dataWin = new StandardDataWindow();

                    oReportMovementViewData.InfoTextTop = TachiFox.Properties.Resources.ReportMovement_SelectDate;
                    oReportMovementViewData.ComboBoxText = TachiFox.Properties.Resx.TFPro.TFProUIStrings.VehicleFilter;
                    // Closing the window from the view data ends ShowDialog below, which lets
                    // ProcessReportViewData run.
                    oReportMovementViewData.RequestClose += new Action(_dataWin.Close);

                    reportMovementView = new ReportMovementView(selectedDate);
                    reportMovementView.DataContext = oReportMovementViewData;

                    _dataWin.Title = oReportMovementViewData.Title;
                    _dataWin.MainGrid.Children.Clear();
                    _dataWin.MainGrid.Children.Add(reportMovementView);
                    // Blocks until the window closes; ProcessReportViewData then reads
                    // DialogResult and returns without building anything unless the answer was OK.
                    _dataWin.ShowDialog();

                    ProcessReportViewData(oReportMovementViewData);

                // WITH ComBoBoxItem-List to select from
                // -------------------------------------
                } else {

                    // Selection list window with a fixed size. The report is built by
                    // ReportViewData_RequestCloseEvent, not by code after ShowDialog.
                    _dataWin = new StandardDataWindow(ResizeMode.CanMinimize, 500, 800);

                    WorkspaceTemplateViewData<ReportMovementViewData> workspaceViewData = new WorkspaceTemplateViewData<ReportMovementViewData>(items);
                    workspaceViewData.TextTop = TachiFox.Properties.Resx.TFPro.TFProUIStrings.DriverSelectComboBoxInfo;
                    // This subscription is what turns the driver choice into a report; without it,
                    // closing the list would produce nothing.
                    workspaceViewData.RequestCloseEvent += new WorkspaceViewData.CloseEventHandler(ReportViewData_RequestCloseEvent);

                    WorkspaceTemplateView workspaceView = new WorkspaceTemplateView();
                    workspaceView.DataContext = workspaceViewData;

                    _dataWin.Title = oReportMovementViewData.Title;
                    _dataWin.MainGrid.Children.Clear();
                    _dataWin.MainGrid.Children.Add(workspaceView);
                    _dataWin.ShowDialog();
                }
            } else {
                // nothing to do
            }
        }

        /// <summary>
        /// Forwards with no limit days, so _replVehicleLimitDays keeps whatever an earlier call
        /// stored.
        /// </summary>
        public void CreateMovementVehicleReport(ComboBoxItem[] items, DateTime selectedDate)
        {
            CreateMovementVehicleReport(items, selectedDate, null);
        }

        /// <summary>
        /// Vehicle counterpart of CreateMovementReport with no database check. The optional data,
        /// when it is exactly a List&lt;DateTime&gt;, gives the days for the replacement-vehicle
        /// limit filter used later in ProcessReportViewData.
        /// </summary>
        public void CreateMovementVehicleReport(ComboBoxItem[] items, DateTime selectedDate, object data)
        {
            ReportMovementView reportMovementView = null;
            if (selectedDate != default(DateTime) && items == null) {
                // Start movement report for one vehicle
                _dataWin = new StandardDataWindow();

                // Uses the vehicle id from the constructor, so this path needs an instance created
                // with a non-driver context.
                ReportMovementVehicleViewData oReportMovementViewData = new ReportMovementVehicleViewData(_vinID, _reportTime);

                oReportMovementViewData.RadioButtonListText = TachiFox.Properties.Resx.TFPro.TFProUIStrings.ReportMovement_SelectInfo;
                oReportMovementViewData.Title = string.Format(TachiFox.Properties.Resources.Window_Title_Program, TachiFox.Properties.Resources.ReportMovement);
                oReportMovementViewData.ComboBoxText = TachiFox.Properties.Resx.TFPro.TFProUIStrings.DriverFilter;
                oReportMovementViewData.InfoTextTop = TachiFox.Properties.Resources.ReportMovement_SelectDate;
                oReportMovementViewData.RequestClose += new Action(_dataWin.Close);

                reportMovementView = new ReportMovementView(selectedDate);
                reportMovementView.DataContext = oReportMovementViewData;

                _dataWin.Title = oReportMovementViewData.Title;
                _dataWin.MainGrid.Children.Clear();
                _dataWin.MainGrid.Children.Add(reportMovementView);
                _dataWin.ShowDialog();

                // Runs after the modal window has closed and returns early unless the answer was
                // OK and the id is not negative.
                ProcessReportViewData(_vinID, oReportMovementViewData);
            } else {
                // Start report for a date range


                Mouse.OverrideCursor = Cursors.Wait;
                // Wait cursor covers building the list; it is cleared before ShowDialog because
                // the modal window blocks until closed.
                _dataWin = new StandardDataWindow(ResizeMode.CanMinimize, 500, 800);

                // The exact type test means a subclass of List<DateTime> or any other type leaves
                // the stored limit days unchanged.
                if (data != null && data.GetType() == typeof(List<DateTime>)) {
                    _replVehicleLimitDays = data as List<DateTime>;
                }

                // The limit days go to the list as well as into the field, so the list and the
                // report filter see the same days.
                WorkspaceTemplateViewData<ReportMovementVehicleViewData> workspaceViewData = new WorkspaceTemplateViewData<ReportMovementVehicleViewData>(items, _replVehicleLimitDays);
                workspaceViewData.TextTop = TachiFox.Properties.Resx.TFPro.TFProUIStrings.VehicleSelectComboBoxInfo;
                workspaceViewData.RequestCloseEvent += new WorkspaceViewData.CloseEventHandler(ReportViewData_RequestCloseEvent);

                WorkspaceTemplateView workspaceView = new WorkspaceTemplateView();
                workspaceView.DataContext = workspaceViewData;

                _dataWin.Title = string.Format(TachiFox.Properties.Resources.Window_Title_Program, TachiFox.Properties.Resources.ReportMovement);
                _dataWin.MainGrid.Children.Clear();
                _dataWin.MainGrid.Children.Add(workspaceView);

                Mouse.OverrideCursor = null;
                _dataWin.ShowDialog();
            }
        }

        /// <summary>
        /// Builds the month report model for the current user and range, writes its XML to the
        /// fixed source file and converts that file to the fixed month PDF.
        /// </summary>
        public void CreateMonthReport(DateTime startDate, DateTime endDate)
        {
            // Write MonatsRapport.xml

            ReportBuilder reportWriter = new ReportBuilder();
            reportWriter.FilePath = _pdfSourcePath + MONTH_SOURCE_FILE_NAME;
            TachiFoxLib.Models.Report.Month.MonthReport oMonth = new TachiFoxLib.Models.Report.Month.MonthReport(_user, startDate, endDate, _timeModelID, _reportTime);
            // ProgramName is static and shared by all reports, so every report call sets it again;
            // an empty CompanyName falls back to the program name resource.
            TachiFoxLib.Models.Report.BaseReport.ProgramName = !string.IsNullOrEmpty(CompanyName) ? CompanyName : TachiFox.Properties.Resources.ProgramName;

            reportWriter.Write(oMonth.XmlStore);

            // Create PDF and Open it
            string pdfFileName = _pdfBasePath + MONTH_PDF_FILE_NAME;
            CreateAndOpenPDF(reportWriter.FilePath, _pdfPicPath, pdfFileName);
        }

        /// <summary>
        /// Same flow as the month report with the week model and week file names.
        /// </summary>
        public void CreateWeekReport(DateTime startDate, DateTime endDate)
        {
            // Write WochenRapport.xml

            ReportBuilder reportWriter = new ReportBuilder();
            reportWriter.FilePath = _pdfSourcePath + WEEK_SOURCE_FILE_NAME;
            TachiFoxLib.Models.Report.Week.WeekReport oWeek = new TachiFoxLib.Models.Report.Week.WeekReport(_user, startDate, endDate, _timeModelID, _reportTime);
            TachiFoxLib.Models.Report.BaseReport.ProgramName = !string.IsNullOrEmpty(CompanyName) ? CompanyName : TachiFox.Properties.Resources.ProgramName;

            reportWriter.Write(oWeek.XmlStore);

            // Create PDF and Open it
            string pdfFileName = _pdfBasePath + WEEK_PDF_FILE_NAME;
            CreateAndOpenPDF(reportWriter.FilePath, _pdfPicPath, pdfFileName);
        }

        /// <summary>
        /// Same flow with the ARV26 model and file names; the range comes from the day selection
        /// view data in the command handler.
        /// </summary>
        public void CreateARV26Report(DateTime startDate, DateTime endDate)
        {
            // Write ARV26Rapport.xml
            ReportBuilder reportWriter = new ReportBuilder();
            reportWriter.FilePath = _pdfSourcePath + ARV26_SOURCE_FILE_NAME;
            TachiFoxLib.Models.Report.ARV.ARV26Report oARV26 = new TachiFoxLib.Models.Report.ARV.ARV26Report(_user, startDate, endDate, _timeModelID, _reportTime);
            TachiFoxLib.Models.Report.BaseReport.ProgramName = !string.IsNullOrEmpty(CompanyName) ? CompanyName : TachiFox.Properties.Resources.ProgramName;

            reportWriter.Write(oARV26.XmlStore);

            // Create PDF and Open it
            string pdfFileName = _pdfBasePath + ARV26_PDF_FILE_NAME;
            CreateAndOpenPDF(reportWriter.FilePath, _pdfPicPath, pdfFileName);
        }

        /// <summary>
        /// Same flow with the special day model, and it also sets the static language id and the
        /// full-time work hours before the XML is written.
        /// </summary>
        public void CreateSpecialReport(DateTime startDate, DateTime endDate)
        {
            // Write SondertageRapport.xml
            ReportBuilder reportWriter = new ReportBuilder();
            reportWriter.FilePath = _pdfSourcePath + SPECIAL_YEAR_SOURCE_FILE_NAME;
            SpecialDayReport oSpecialDayReport = new SpecialDayReport(_user, startDate, endDate, _timeModelID, _reportTime);
            TachiFoxLib.Models.Report.BaseReport.ProgramName = !string.IsNullOrEmpty(CompanyName) ? CompanyName : TachiFox.Properties.Resources.ProgramName;
            TachiFoxLib.Models.Report.BaseReport.ProgramLanguageID = TachiFox.Common.Settings.Language;

            // The setting holds decimal hours in invariant format. For "8.5", Floor gives 8 hours
            // and 8.5 * 60 = 510, and 510 % 60 gives 30 minutes, so the result is 8:30. A text
            // that is not a number makes double.Parse throw out of this method.
            string doubleValueFullTimeWorkHours = TachiFoxLib.SettingManager.Instance.Settings["FullTimeWorkHours"];
            if (!string.IsNullOrEmpty(doubleValueFullTimeWorkHours)) {
                double doubleValue = double.Parse(doubleValueFullTimeWorkHours, NumberFormatInfo.InvariantInfo);
                oSpecialDayReport.FullTimeWorkHours = new TimeSpan(
                    Convert.ToInt32(Math.Floor(doubleValue)),
                    (Convert.ToInt32(doubleValue * 60)) % 60, 0
                );
            } else {
                // When the setting is missing or empty, the default is 8 hours 30 minutes.
                oSpecialDayReport.FullTimeWorkHours = new TimeSpan(8, 30, 0);
            }

            reportWriter.Write(oSpecialDayReport.XmlStore);

            // Create PDF and Open it
            string pdfFileName = _pdfBasePath + SPECIAL_YEAR_PDF_FILE_NAME;
            CreateAndOpenPDF(reportWriter.FilePath, _pdfPicPath, pdfFileName);
        }

        /// <summary>
        /// Not tied to a user; isIncludeInactive is passed on to the model, and the command handler
        /// always passes false.
        /// </summary>
        internal void CreateMovementExternalRidesReport(DateTime startDate, DateTime endDate, bool isIncludeInactive)
        {
            // Write FremdRapport.xml

            ReportBuilder reportWriter = new ReportBuilder();
            reportWriter.FilePath = _pdfSourcePath + EXTERNAL_SOURCE_FILE_NAME;
            TachiFoxLib.Models.Report.Movement.MovementExternalRidesReport oExternalRides = new TachiFoxLib.Models.Report.Movement.MovementExternalRidesReport(startDate, endDate, _reportTime, isIncludeInactive);
            TachiFoxLib.Models.Report.BaseReport.ProgramName = !string.IsNullOrEmpty(CompanyName) ? CompanyName : TachiFox.Properties.Resources.ProgramName;
            TachiFoxLib.Models.Report.BaseReport.ProgramLanguageID = TachiFox.Common.Settings.Language;
            // The XML comes from a BuildXmlStore call here rather than the XmlStore property that
            // the user reports use.
            reportWriter.Write(oExternalRides.BuildXmlStore());

            // Create PDF and Open it
            string pdfFileName = _pdfBasePath + EXTERNAL_PDF_FILE_NAME;
            CreateAndOpenPDF(reportWriter.FilePath, _pdfPicPath, pdfFileName);
        }

        /// <summary>
        /// Same flow as the external rides report, but with the driver model; it writes to the same
        /// shared source and PDF file names.
        /// </summary>
        internal void CreateMovementExternalDriverReport(DateTime startDate, DateTime endDate, bool isIncludeInactive)
        {
            // Write FremdRapport.xml

            ReportBuilder reportWriter = new ReportBuilder();
            reportWriter.FilePath = _pdfSourcePath + EXTERNAL_SOURCE_FILE_NAME;
            TachiFoxLib.Models.Report.Movement.MovementExternalDriverReport oExternalDriver = new TachiFoxLib.Models.Report.Movement.MovementExternalDriverReport(startDate, endDate, _reportTime, isIncludeInactive);
            TachiFoxLib.Models.Report.BaseReport.ProgramName = !string.IsNullOrEmpty(CompanyName) ? CompanyName : TachiFox.Properties.Resources.ProgramName;
            TachiFoxLib.Models.Report.BaseReport.ProgramLanguageID = TachiFox.Common.Settings.Language;
            reportWriter.Write(oExternalDriver.BuildXmlStore());

            // Create PDF and Open it
            string pdfFileName = _pdfBasePath + EXTERNAL_PDF_FILE_NAME;
            CreateAndOpenPDF(reportWriter.FilePath, _pdfPicPath, pdfFileName);
        }

        /// <summary>
        /// Builds the driver movement report from the dialog's dates and report type for the
        /// current _user. A null view data throws, and a non-OK answer or a missing user returns
        /// without writing anything.
        /// </summary>
        private void ProcessReportViewData(ReportMovementViewData moveViewData)
        {
            if (moveViewData == null) throw new ArgumentNullException("moveViewData");
            if (moveViewData.DialogResult != WPFMessageBoxResult.OK || _user == null)
                return;

            ReportBuilder appWrapper = new ReportBuilder();
            DateTime startDate = default(DateTime);
            DateTime endDate = default(DateTime);

            try {
                Mouse.OverrideCursor = Cursors.Wait;
                appWrapper.FilePath = _pdfSourcePath + MOVEMENT_SOURCE_FILE_NAME;
                startDate = moveViewData.SelectedStartDate;
                endDate = moveViewData.SelectedEndDate;

                // The report type picks the model: per vehicle, independent of vehicles, or for
                // the one vehicle chosen in the dialog.
                switch (moveViewData.SelectedReportType) {
                    case ReportMovementBaseViewData.ReportType.VehicleDependent: {
                            TachiFoxLib.Models.Report.Movement.MovementAllVehicleReport oAllVehicle =
                                new TachiFoxLib.Models.Report.Movement.MovementAllVehicleReport(_user, startDate, endDate, _timeModelID, _reportTime);
                            TachiFoxLib.Models.Report.BaseReport.ProgramName = !string.IsNullOrEmpty(CompanyName) ? CompanyName : TachiFox.Properties.Resources.ProgramName;

                            appWrapper.Write(oAllVehicle.XmlStore);
                            break;
                        }

                    case ReportMovementBaseViewData.ReportType.VehicleIndependent: {
                            TachiFoxLib.Models.Report.Movement.MovementDayReport oAlldays =
                                    new TachiFoxLib.Models.Report.Movement.MovementDayReport(_user, startDate, endDate, _timeModelID, _reportTime);
                            TachiFoxLib.Models.Report.BaseReport.ProgramName = !string.IsNullOrEmpty(CompanyName) ? CompanyName : TachiFox.Properties.Resources.ProgramName;

                            appWrapper.Write(oAlldays.XmlStore);
                            break;
                        }

                    case ReportMovementBaseViewData.ReportType.VehicleSpecific: {
                            string content = moveViewData.SelectedItemValue.Content as string;
                            if (content != null) {
                                // Everything after the first space is taken as the registration:
                                // "A XY1" gives index 2 and "XY1". Without a space, IndexOf gives
                                // -1, index becomes 0 and the whole text is used.
                                int index = content.IndexOf(' ') + 1;
                                string vehRegTrimmed = content.Substring(index, content.Length - index);

                                TachiFoxLib.Models.Report.Movement.MovementVehicleReport oVehicle =
                                    new TachiFoxLib.Models.Report.Movement.MovementVehicleReport(_user, startDate, endDate, _timeModelID, _reportTime, vehRegTrimmed);
                                TachiFoxLib.Models.Report.BaseReport.ProgramName = !string.IsNullOrEmpty(CompanyName) ? CompanyName : TachiFox.Properties.Resources.ProgramName;

                                appWrapper.Write(oVehicle.XmlStore);
                            }
                            break;
                        }

                    default:
                        break;
                }

                // Create PDF and Open it
                string pdfFileName = _pdfBasePath + MOVEMENT_PDF_FILE_NAME;
                // Same shared movement PDF name for both driver and vehicle movement reports.
                CreateAndOpenPDF(appWrapper.FilePath, _pdfPicPath, pdfFileName);

            } finally {
                // Clears the wait cursor even when a report model throws, since this method has no
                // catch.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Builds the vehicle movement report. It loads the vehicle's activities for the range,
        /// drops days on which the vehicle was inactive or which fall on replacement-vehicle limit
        /// days, and passes the filtered activities to the model chosen by the report type.
        /// </summary>
        private void ProcessReportViewData(int vinID, ReportMovementVehicleViewData viewData)
        {
            // Any answer other than OK, or a negative vehicle id, creates no report.
            if (viewData.DialogResult != WPFMessageBoxResult.OK || vinID < 0)
                return;

            ReportBuilder appWrapper = new ReportBuilder();
            DateTime startDate = default(DateTime);
            DateTime endDate = default(DateTime);
            // holder collects the activities that are kept; lastDate is the date of the last kept
            // activity and drives the once-per-day check below.
            List<TachiFoxLib.Models.Activity> holder = new List<TachiFoxLib.Models.Activity>();
            DateTime lastDate = default(DateTime);

            try {
                Mouse.OverrideCursor = Cursors.Wait;
                appWrapper.FilePath = _pdfSourcePath + MOVEMENT_SOURCE_FILE_NAME;
                startDate = viewData.SelectedStartDate;
                endDate = viewData.SelectedEndDate;

                TachiFoxLib.Models.ActivityCollection activityCollection = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.PRDT_Activities.LoadActivities(vinID, startDate, endDate, true, false, false);
                TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN vin = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.GetByID(vinID);

                // Only a vehicle in the Normal state clears the limit days, and this clears the
                // field itself, so later calls stay unfiltered until new days are supplied.
                if (vin != null && vin.State == TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN.StateOfVehicle.Normal ) {
                    _replVehicleLimitDays = null; // no evaluation
                }
                
                // remove inactive days and replacement vehicle limit days
                if (activityCollection != null && activityCollection.Count > 0) {
                    foreach (TachiFoxLib.Models.Activity activity in activityCollection) {
                        // The check runs only when the date differs from the last kept date. Once
                        // 3 May is kept, its later activities skip the check. If 3 May is
                        // rejected, lastDate does not move, so every activity on that day is
                        // checked and rejected.
                        if (lastDate.Date != activity.Zeit.Date) {
                            if (TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit.VIN_History.IsActivityDateTimeOnInactiveState(viewData.VinHistoryList, activity.Zeit.Date, activity.Zeit.Date) ||
                                TachiFox.Models.Licence.IsDateTimeOnReplVehicleLimitDays(_replVehicleLimitDays, activity.Zeit.Date, activity.Zeit.Date)) {
                                continue;
                            }
                        }

                        holder.Add(activity);
                        lastDate = activity.Zeit.Date;
                    }

                    // The filtered list replaces the loaded one; a null or empty result from
                    // LoadActivities is passed on to the report unchanged.
                    activityCollection = null;
                    activityCollection = new TachiFoxLib.Models.ActivityCollection();
                    activityCollection.AddRange(holder);
                }

                switch (viewData.SelectedReportType) {
                    case ReportMovementBaseViewData.ReportType.DriverDependent: {
                            TachiFoxLib.Models.Report.Movement.MovementAllDriverReport oAllDrivers = 
                                new TachiFoxLib.Models.Report.Movement.MovementAllDriverReport(vinID, activityCollection, startDate, endDate, _timeModelID);

                            TachiFoxLib.Models.Report.BaseReport.ProgramName = !string.IsNullOrEmpty(CompanyName) ? CompanyName : TachiFox.Properties.Resources.ProgramName;

                            appWrapper.Write(oAllDrivers.XmlStore);
                            break;
                        }

                    case ReportMovementBaseViewData.ReportType.DriverIndependent: {
                            TachiFoxLib.Models.Report.Movement.MovementDriverDayReport oAlldays =
                                    new TachiFoxLib.Models.Report.Movement.MovementDriverDayReport(vinID, activityCollection, startDate, endDate, _timeModelID);
                            TachiFoxLib.Models.Report.BaseReport.ProgramName = !string.IsNullOrEmpty(CompanyName) ? CompanyName : TachiFox.Properties.Resources.ProgramName;

                            appWrapper.Write(oAlldays.XmlStore);
                            break;
                        }

                    case ReportMovementBaseViewData.ReportType.DriverSpecific: {
                            // Stays empty unless the selected text contains a comma, in which case
                            // the driver report receives whatever surname and first names could be
                            // parsed.
                            TachiFoxLib.Models.TachoDrive.InternalData.DataTypes.HolderName holderName = new TachiFoxLib.Models.TachoDrive.InternalData.DataTypes.HolderName();

                            string content = viewData.SelectedItemValue.Content as string;
                            string[] names = null;
                            // "Doe, John" splits into surname "Doe" and first names "John", both
                            // trimmed; parts after a second comma are ignored.
                            if (!string.IsNullOrEmpty(content) && content.Contains(',')) {
                                names = content.Split(',');
                                if (names != null && names.Length >= 1) {
                                    holderName.setHolderSurname(new TachiFoxLib.Models.TachoDrive.InternalData.DataTypes.Name() { name = names[0].Trim() });
                                }
                                if (names != null && names.Length >= 2) {
                                    holderName.setHolderFirstNames(new TachiFoxLib.Models.TachoDrive.InternalData.DataTypes.Name() { name = names[1].Trim() });
                                }
                            }

                            TachiFoxLib.Models.Report.Movement.MovementDriverReport oDriver =
                                new TachiFoxLib.Models.Report.Movement.MovementDriverReport(vinID, activityCollection, startDate, endDate, _timeModelID, holderName);

                            TachiFoxLib.Models.Report.BaseReport.ProgramName = !string.IsNullOrEmpty(CompanyName) ? CompanyName : TachiFox.Properties.Resources.ProgramName;

                            appWrapper.Write(oDriver.XmlStore);
                            break;
                        }
                }

                // Create PDF and Open it
                string pdfFileName = _pdfBasePath + MOVEMENT_PDF_FILE_NAME;
                // Runs after the switch whatever the report type was, and writes to the same
                // source and PDF names as the driver movement report.
                CreateAndOpenPDF(appWrapper.FilePath, _pdfPicPath, pdfFileName);

            } finally {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Converts the XML at sourceFileName to pdfFileName, using picPath for pictures, and opens
        /// the result. Every exception is caught, logged and shown here, so callers never see a
        /// failure from this step.
        /// </summary>
        private void CreateAndOpenPDF(string sourceFileName, string picPath, string pdfFileName)
        {
            try {
                // A missing source file stops the conversion with a warning instead of producing a
                // PDF.
                if (!File.Exists(sourceFileName)) {
                    Mouse.OverrideCursor = null;
                    string reportCreationInfo = "Modul: MainViewData.CreatePDF" + "\n\n" + TachiFox.Properties.Resources.File_NotFound + ":\n" + "  - " + sourceFileName;

                    logger.Warn("File {0} not found", sourceFileName);
                    WPFMessageBox.Show(TachiFox.Properties.Resources.ProgramName, reportCreationInfo, "", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);

                    return;
                }

                logger.Trace("Creating PDF {0}, from Source: {1}", pdfFileName, sourceFileName);
                Form1 iText = new Form1();
                // The second argument is always empty in this class.
                iText.CreatePDF(sourceFileName, String.Empty, picPath, pdfFileName);
                logger.Trace("Created.");

                if (File.Exists(pdfFileName)) {
                    logger.Trace("Opening PDF File: {0}", pdfFileName);
                    // The quotes keep a path with spaces in one piece when the shell opens the
                    // file with its associated program.
                    pdfFileName = string.Format("\"{0}\"", pdfFileName);
                    Process.Start(pdfFileName);
                } else {
                    Mouse.OverrideCursor = null;
                    logger.Info("File not found: {0}", pdfFileName);
                    string reportCreationInfo = "Modul: CreatePDF" + "\n\n" + TachiFox.Properties.Resources.File_NotFound + ":\n" + "  - " + pdfFileName;

                    WPFMessageBox.Show(TachiFox.Properties.Resources.ProgramName, reportCreationInfo, "", WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);
                }

            } catch (Exception ex) {

                // Also clears the cursor, since the caller's finally block only runs after this
                // message box is closed.
                logger.Error(ex);

                Mouse.OverrideCursor = null;
                WPFMessageBox.Show(TachiFox.Properties.Resources.ProgramName, ex.Message, ex.ToString(), WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Each getter converts the resource again on every read, so each access returns a new
        /// image.
        /// </summary>
        public BitmapImage ImageReportWeek
        {
            get { return TachiFoxLib.CustomExtensions.ToBitmapImage(TachiFox.Properties.Resources.ImageReportWeek); }
        }

        public BitmapImage ImageReportMonth
        {
            get { return TachiFoxLib.CustomExtensions.ToBitmapImage(TachiFox.Properties.Resources.ImageReportMonth); }
        }

        public BitmapImage ImageReportMovement
        {
            get { return TachiFoxLib.CustomExtensions.ToBitmapImage(TachiFox.Properties.Resources.ImageReportMovement); }
        }

        public BitmapImage ImageReport26Week
        {
            get { return TachiFoxLib.CustomExtensions.ToBitmapImage(TachiFox.Properties.Resources.ImageReport26Week); }
        }

        public BitmapImage ImageReportSpecialDayPerYear
        {
            get { return TachiFoxLib.CustomExtensions.ToBitmapImage(TachiFox.Properties.Resources.ImageReportSpecialDayPerYear); }
        }

        public BitmapImage ImageReportExternalDriver
        {
            get { return TachiFoxLib.CustomExtensions.ToBitmapImage(TachiFox.Properties.Resources.ImageReportExternalDriver); }
        }

        public BitmapImage ImageReportExternalRides
        {
            get { return TachiFoxLib.CustomExtensions.ToBitmapImage(TachiFox.Properties.Resources.ImageReportExternalRides); }
        }

        /// <summary>
        /// Set to true in every constructor and nothing in this class changes them.
        /// </summary>
        public bool IsDriverReportIconsVisible { get; set; }

        public bool IsVehicleReportIconsVisible { get; set; }

        /// <summary>
        /// When it is null or empty, reports show the program name resource instead.
        /// </summary>
        public string CompanyName { get; set; }
    }
}
