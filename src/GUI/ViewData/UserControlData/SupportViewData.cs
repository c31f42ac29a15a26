/*
 * Drives the dialog that gathers support files for a chosen date range. The constructor loads the
 * user and sorts the given directories into card archives, the support target and the program data
 * base. Every change to the start or end date, and the view's loaded command, rescans the archives
 * into SupportFiles and updates the count, the texts and whether saving is allowed. Save rebuilds
 * the support directory, hands source and destination pairs to a FileCopyWorker and closes the
 * dialog, and the worker's completion shows a result dialog with the file count. The calendar
 * highlights each day on which the user has activities.
 */
namespace TachiFox.GUI.ViewData.UserControlData {
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using GUI.View;
    using GUI.View.UserControls;

    using TachiFoxLib.Models;
    using static TachiFoxLib.Models.Base;
    using TachiFoxLib.Models.Directory;

    using vhCalendar;

    using WPFControls;

    #endregion

    public class SupportViewData : BaseViewData
    {
        #region Fields

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Patterns passed to each archive's GetFilesWithPattern, together with the date range and
        /// the "M_" argument.
        /// </summary>
        private static readonly List<string> _supportFileFilter = new List<string> { "M*.DDD", "*DriverCardData*.*", "*TachiFox-ProTrace.txt" };
        private RelayCommand _saveCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _loadedEvent;
        private readonly List<BaseDirectory> _dirs;
        private readonly User _user;
        /// <summary>
        /// Both dates start as DateTime.Now, including the time of day.
        /// </summary>
        private DateTime _selectedStartDate = DateTime.Now;
        private DateTime _selectedEndDate = DateTime.Now;
        private int _foundItems;
        /// <summary>
        /// Shows zero found items until SetSupportFiles writes the real count.
        /// </summary>
        private string _foundItemsText = string.Format(Properties.Resources.Support_Data_FoundItems, 0);
        private string _cancelText = Properties.Resources.Btn_Cancel;
        private readonly BaseDirectory _supportDir;
        private readonly BaseDirectory _baseDataDir;

        private readonly FileCopyWorker _fileCopyWorker;
        private readonly ReportTime _reportTime;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Leaves the user, the directories and the worker null. HighlightedDates then returns an
        /// empty set and SetSupportFiles finds nothing, while Save and the result dialog need the
        /// directories set by the other constructor.
        /// </summary>
        public SupportViewData() {
        }

        public SupportViewData(int userID, ReportTime reportTime, List<BaseDirectory> dirs) {
            if (dirs == null) {
                throw new ArgumentNullException("Parameter 'dirs' is null");
            }

            _user = User.LoadUserById(userID);

            _reportTime = reportTime;

            // The exact type comparison admits only CardArchiv itself and not subclasses, unlike
            // the is checks below.
            _dirs = dirs.Where(d => d.GetType() == typeof(CardArchiv)).ToList();

            // FirstOrDefault yields null when no ToSupport directory is passed in, and Save
            // depends on that directory.
            _supportDir = dirs.Where(d => d is ToSupport).ToList().FirstOrDefault();

            _baseDataDir = dirs.Where(d => d is ProgramDataDir).ToList().FirstOrDefault();

            _reportTime = reportTime;

            _fileCopyWorker = new FileCopyWorker(string.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Extra_CreateSupportFiles));
        }

        #endregion

        #region Public Properties

        public DateTime SelectedStartDate {
            get {
                return _selectedStartDate;
            }
            set {
                if (_selectedStartDate == value) {
                    return;
                }
                _selectedStartDate = value;
                // Validation may set SelectedEndDate itself. Example: the end is Mar 5 and the
                // start becomes Mar 10. Validation moves the end to Mar 10, whose setter finds the
                // end not before the start, notifies and rescans; then this setter notifies and
                // rescans again. The early return on equal values keeps the two setters from
                // calling each other endlessly.
                ValidateSelectedStartDate();
                OnPropertyChanged("SelectedStartDate");
                SetSupportFiles();
            }
        }

        public DateTime SelectedEndDate {
            get {
                return _selectedEndDate;
            }
            set {
                if (_selectedEndDate == value) {
                    return;
                }
                _selectedEndDate = value;
                // Mirrors the start setter: an end before the start pulls the start back to the
                // end, and that start setter notifies and rescans first.
                ValidateSelectedEndDate();
                OnPropertyChanged("SelectedEndDate");
                SetSupportFiles();
            }
        }

        public string InfoTextTop {
            get {
                return Properties.Resources.Support_Data_Info;
            }
        }

        /// <summary>
        /// Built anew on every read. It loads the user's activities for the report time and groups
        /// them by calendar day, so two activities at 08:00 and 17:30 on the same day give a single
        /// entry. It returns an empty collection when there is no user or no activities.
        /// </summary>
        public ObservableCollection<DateRangeHelper> HighlightedDates {
            get {
                var dates = new ObservableCollection<DateRangeHelper>();

                if (_user == null) {
                    return dates;
                }

                ActivityCollection activities = Activity.LoadActivities(_user.ID, _reportTime);

                if (activities == null || !activities.Any()) {
                    return dates;
                }

                IEnumerable<IGrouping<DateTime, Activity>> groupList = activities.GroupBy(activity => activity.Zeit.Date);

                foreach (IGrouping<DateTime, Activity> group in groupList) {
                    dates.Add(new DateRangeHelper(@group.Key.Date));
                }

                return dates;
            }
        }

        public ICommand CancelCommand {
            get {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand(param => Cancel()));
            }
        }

        public ICommand SaveCommand {
            get {
                // Save is enabled only while CanSave holds, that is, while at least one file was
                // found.
                return _saveCommand ?? (_saveCommand = new RelayCommand(param => Save(), param => CanSave));
            }
        }

        public ICommand LoadedEvent {
            get {
                // The first scan happens here, because the constructor never calls
                // SetSupportFiles.
                return _loadedEvent ?? (_loadedEvent = new RelayCommand(param => SetSupportFiles()));
            }
        }

        public bool CanSave {
            get {
                return FoundItems > 0;
            }
        }

        public int FoundItems {
            get {
                return _foundItems;
            }
            set {
                if (_foundItems == value) {
                    return;
                }
                _foundItems = value;
                OnPropertyChanged("FoundItems");
            }
        }

        public string FoundItemsText {
            get {
                return _foundItemsText;
            }
            set {
                if (_foundItemsText == value) {
                    return;
                }

                _foundItemsText = value;
                OnPropertyChanged("FoundItemsText");
            }
        }

        public string CancelText {
            get {
                return _cancelText;
            }
            set {
                if (_cancelText == value) {
                    return;
                }

                _cancelText = value;
                OnPropertyChanged("CancelText");
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Creating the directory, deleting it and creating it again leaves an empty support
        /// directory, with pauses between the file system steps. After that, each support file is
        /// paired with its destination under the support directory and the pairs are given to the
        /// worker.
        /// </summary>
        public void Save() {
            _supportDir.Create();

            System.Threading.Thread.Sleep(250);

            // Delete all outdated files so it is a bijection between SupportFiles and directory content.
            _supportDir.Delete();

            System.Threading.Thread.Sleep(1000);

            _supportDir.Create();

            System.Threading.Thread.Sleep(250);

            List<FileCopyInfo> fileCopyInfos = CreateFileCopyInfos(SupportFiles, _supportDir.Path, _baseDataDir.Path);

            _fileCopyWorker.RunWorker(fileCopyInfos);

            _fileCopyWorker.FileCopyWorkerCompleted += FileCopyWorker_WorkerCompleted;

            logger.Trace("Supportdaten erstellen. Vorgang wurde vom Benutzer gestartet!");

            // The dialog closes right after the copy starts, and the count is shown from the
            // completion handler.
            Close();
        }

        public void Cancel() {
            // With no files found, cancelling closes the dialog at once. Otherwise the user must
            // confirm, and answering No keeps the dialog open.
            if (FoundItems > 0) {
                WPFMessageBoxResult response = WPFMessageBox.Show(
                    string.Format(Properties.Resources.Window_Title_Program, Properties.Resources.Extra_CreateSupportFiles),
                    Properties.Resources.MsgCancel,
                    WPFMessageBoxButtons.YesNo,
                    WPFMessageBoxImage.Question);

                if (response != WPFMessageBoxResult.Yes) {
                    return;
                }

                logger.Info("Abbruch Supportdaten erstellen. Vorgang wurde vom Benutzer abgebrochen!");

                Close();
            }
            else {
                Close();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each destination comes from a case-sensitive string replace of the base data path with
        /// the support path. With base X:\Base and support X:\Sup, the file X:\Base\Arch\M1.DDD
        /// goes to X:\Sup\Arch\M1.DDD, and a file outside the base path keeps its own path as the
        /// destination.
        /// </summary>
        private static List<FileCopyInfo> CreateFileCopyInfos(List<string> files, string destinationPath, string baseDataPath) {
            return
                files.Select(file => new {
                    sourceFile = file,
                    destFilePath = file.Replace(baseDataPath, destinationPath)
                })
                    .Select(
                        a => new FileCopyInfo {
                            SourceFilePath = a.sourceFile,
                            DestionationFilePath = a.destFilePath
                        }).ToList();
        }

        private List<string> SupportFiles {
            get;
            set;
        }

        /// <summary>
        /// Clears and refills the same list, adding each archive's pattern matches for the current
        /// date range.
        /// </summary>
        private void SetSupportFiles() {
            if (SupportFiles == null) {
                SupportFiles = new List<string>();
            }

            SupportFiles.Clear();

            if (_dirs == null) {
                return;
            }

            foreach (BaseDirectory dir in _dirs) {
                SupportFiles.AddRange(dir.GetFilesWithPattern(SelectedStartDate, SelectedEndDate, _supportFileFilter, "M_"));

                // Datenbank-Files hinzufügen - tachiFox-pro.mdb
                if (!dir.Path.ToLower().Contains("database")) {
                    continue;
                }

                if (!dir.Files.Any()) {
                    continue;
                }

                // Matches "mdb" anywhere in the lowercased full path, not just in the extension.
                IEnumerable<System.IO.FileInfo> files = dir.Files.Where(file => file.FullName.ToLower().Contains("mdb"));

                foreach (System.IO.FileInfo file in files) {
                    SupportFiles.Add(file.FullName);
                }
            }

            // FoundItems counts list entries, so a path added twice is counted twice. When files
            // are found, the text asks whether to create the support data and the cancel button
            // reads No. When none are found, the text shows zero and the button reads Cancel.
            if (SupportFiles != null && SupportFiles.Count > 0) {
                FoundItems = SupportFiles.Count;

                FoundItemsText = string.Format(Properties.Resources.Support_Data_FoundItems, FoundItems) + Environment.NewLine + Environment.NewLine +
                                 Properties.Resources.Support_Data_CreateQuest;

                CancelText = Properties.Resources.Btn_No;
            }
            else {
                FoundItems = 0;

                FoundItemsText = string.Format(Properties.Resources.Support_Data_FoundItems, 0);

                CancelText = Properties.Resources.Btn_Cancel;
            }
        }

        private void ShowCopyResult(int result) {
            // The count shown is _foundItems as it stands when the worker finishes, not a figure
            // reported by the worker.
            string infoText = string.Format(Properties.Resources.Support_Data_ResultInfo, result, _supportDir.Path);

            var cardDataViewData = ImportResultViewData.CreateImportResultInfo(infoText, null, null, Visibility.Hidden, Visibility.Hidden, Visibility.Visible, WPFMessageBoxImage.Checkmark);

            var window = new StandardWindow();

            var dataView = new CardDataView();

            // The result window is closed through the view data's RequestClose event.
            cardDataViewData.RequestClose += window.Close;

            dataView.DataContext = cardDataViewData;

            window.Title = Properties.Resources.Extra_CreateSupportFiles;

            window.MainGrid.Children.Clear();

            window.MainGrid.Children.Add(dataView);

            // ShowDialog blocks until the result window is closed.
            window.ShowDialog();
        }

        private void FileCopyWorker_WorkerCompleted(object sender, EventArgs args) {
            // A null args skips the result dialog.
            if (args == null) {
                return;
            }

            try {
                ShowCopyResult(_foundItems);
            }
            finally {}
        }

        #region Date Validation

        /// <summary>
        /// Validates that the start is not after end.
        /// </summary>
        private void ValidateSelectedStartDate() {
            if (SelectedStartDate > SelectedEndDate) {
                // Pulls the end forward to the start, and the end setter then notifies and
                // rescans.
                SelectedEndDate = SelectedStartDate;
            }
        }

        /// <summary>
        /// Validates that the end is not before the start.
        /// </summary>
        private void ValidateSelectedEndDate() {
            if (SelectedEndDate < SelectedStartDate) {
                // Pulls the start back to the end, and the start setter then notifies and rescans.
                SelectedStartDate = SelectedEndDate;
            }
        }
        #endregion

        #endregion
    }
}
