/*
 * Lets the user choose a date range of archived card data files and restore them into the activity
 * store. Changing either date keeps start no later than end and re-queries the archive through
 * SetRestoreFiles, which fills RestoreFiles, FoundItems, the prompt text and the cancel label; the
 * loaded command runs the same query on first display. Save resets the card folder through
 * _fromCard, hands the file list to a BinaryFileWorker and closes the dialog. When the worker
 * completes, FileWorker_WorkerCompleted gathers the drivers flagged as new, checks them, and only
 * if all pass stores each parsed card and shows its import result, then resets the card folder
 * again and compacts the Access database.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.ViewData.List;
using TachiFox.GUI.ViewData.SmartCard;
using TachiFox.Properties;
using TachiFoxLib;
using TachiFox.Models;
using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using TachiFoxLib.Models.Directory;
using TachiFoxLib.Models.SmartCard;
using TachiFoxLib.Models.SQL;
using vhCalendar;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData
{
    /// <summary>
    /// The archive, the card folder object and the report time come in through the constructor and
    /// are kept for the dialog's lifetime.
    /// </summary>
    public class RestoreActivityViewData : BaseViewData
    {
        #region CommandFields
        private RelayCommand _saveCommand;
        private RelayCommand _cancelCommand;
        private RelayCommand _loadedEvent;
        #endregion CommandFields

        #region PrivateFields
        private CardArchiv _cardArchiv;
        private FromCard _fromCard;
        private ReportTime _reportTime;
        /// <summary>
        /// Both dates start at the current moment, so the first query covers a single day.
        /// </summary>
        private DateTime _selectedStartDate = DateTime.Now;
        private DateTime _selectedEndDate = DateTime.Now;
        private int _foundItems;
        /// <summary>
        /// Same text as the zero-result branch of SetRestoreFiles, so the dialog reads the same
        /// before and after an empty search.
        /// </summary>
        private string _foundItemsText = String.Concat(String.Format(Resources.RestoreActivities_FoundItems, 0), Environment.NewLine, Environment.NewLine, Resources.RestoreActivities_NoFoundItems);
        private string _cancelText = Resources.Btn_Cancel;
        /// <summary>
        /// Processes the path list given to RunWorker and reports back through WorkerCompleted,
        /// whose Data is a list of DriverCardDataType.
        /// </summary>
        private BinaryFileWorker _fileWorker;
        private static Logger logger = LogManager.GetCurrentClassLogger();
        private CardWorker _storeWorker;
        #endregion PrivateFields

        #region CTOR
        
        public RestoreActivityViewData(CardArchiv cardArchiv, FromCard fromCard, ReportTime reportTime)
        {
            _reportTime = reportTime;
            _cardArchiv = cardArchiv;
            _fromCard = fromCard;
            _fileWorker = new BinaryFileWorker();
            _storeWorker = new CardWorker();
        }
        #endregion CTOR

        #region Properties
        public DateTime SelectedStartDate
        {
            get
            {
                return _selectedStartDate;
            }
            set
            {
                // The equality check ends the chain when the two validation methods set each
                // other's date, and skips a needless archive query.
                if (_selectedStartDate == value) return;
                _selectedStartDate = value;
                ValidateSelectedStartDate();
                OnPropertyChanged("SelectedStartDate");
                SetRestoreFiles();
            }
        }

        public DateTime SelectedEndDate
        {
            get
            {
                return _selectedEndDate;
            }
            set
            {
                if (_selectedEndDate == value) return;
                _selectedEndDate = value;
                ValidateSelectedEndDate();
                OnPropertyChanged("SelectedEndDate");
                SetRestoreFiles();
            }
        }
        public String InfoTextTop
        {
            get
            {
                return Resources.RestoreActivites_Info;
            }
        }
        /// <summary>
        /// Null until SetRestoreFiles first runs; Save passes this list straight to the worker.
        /// </summary>
        private List<String> RestoreFiles
        {
            get;
            set;
        }

        /// <summary>
        /// Each read returns a new empty collection, so the calendar gets no highlighted dates from
        /// this dialog.
        /// </summary>
        public ObservableCollection<DateRangeHelper> HighlightedDates
        {
            get
            {
                return new ObservableCollection<DateRangeHelper>();
            }
        }
        #endregion Properties
        #region CommandProperties
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                {
                    // Cancel decides whether to ask for confirmation before closing.
                    _cancelCommand = new RelayCommand(param => Cancel());
                }
                return _cancelCommand;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // The command's CanExecute is CanSave, so Save is only enabled while files
                    // were found.
                    _saveCommand = new RelayCommand(param => Save()
                        , param => this.CanSave
                        );
                }
                return _saveCommand;
            }
        }

        public ICommand LoadedEvent
        {
            get
            {
                if (_loadedEvent == null)
                {
                    // Runs the archive query once the view has loaded, using the default date
                    // range.
                    _loadedEvent = new RelayCommand(param => SetRestoreFiles());
                }
                return _loadedEvent;
            }
        }

        public Boolean CanSave
        {
            get
            {
                // Any positive count enables Save; FoundItems is set only by SetRestoreFiles.
                return FoundItems > 0;
            }
        }
        public int FoundItems
        {
            get
            {
                return _foundItems;
            }
            set
            {
                if (_foundItems == value) return;
                _foundItems = value;
                OnPropertyChanged("FoundItems");
            }
        }
        public String FoundItemsText
        {
            get
            {
                return _foundItemsText;
            }
            set
            {
                if (_foundItemsText == value)
                    return;
                _foundItemsText = value;
                OnPropertyChanged("FoundItemsText");
            }
        }
        public String CancelText
        {
            get
            {
                return _cancelText;
            }
            set
            {
                if (_cancelText == value) return;
                _cancelText = value;
                OnPropertyChanged("CancelText");
            }
        }
        #endregion CommandProperties

        #region Public Methods
        /// <summary>
        /// The create/delete/create sequence on _fromCard runs before the worker starts, so the
        /// worker writes into a freshly created card folder; the same sequence runs again after
        /// storing. Close does not wait for the worker, so the results appear in separate windows
        /// after the dialog is gone.
        /// </summary>
        public void Save()
        {
            // Kartendaten Ordner.
            _fromCard.Create();
            // Kontokarte löschen.
            _fromCard.Delete();
            // Anlegen zum schreiben in den Dateiordner.
            _fromCard.Create();

            _fileWorker.RunWorker(RestoreFiles);
            _fileWorker.WorkerCompleted += FileWorker_WorkerCompleted;
            Close();
        }
        public void Cancel()
        {
            // With nothing found there is nothing to lose, so the dialog closes without asking;
            // any answer other than Yes keeps it open.
            if (FoundItems > 0)
            {
                var result = WPFMessageBox.Show(String.Format(Resources.Window_Title_Program, Resources.Extra_CardArchiv), Resources.MsgCancel, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question);
                if (result != WPFMessageBoxResult.Yes)
                    return;
                logger.Info("Cancellation of 'Fahrerdatenarchiv einlesen'. Terminated by user.");
                Close();
            }
            else
                Close();
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Builds five rows for a new import, with totals as stored plus not stored: 3 stored and 2
        /// not stored working days give a total of 5 and 3 new. If the entry already exists, the
        /// list stays empty and only the replaced top text is shown.
        /// </summary>
        private void ShowImportResult(SaveResult result)
        {
            var listItems = new List<ListItem>();
            String topInfo = Resources.Card_StoreResult_TopInfo;
            if (!result.IsEntryExist)
            {
                listItems.Add(new ListItem(Resources.Import, result.ImportDate));
                listItems.Add(new ListItem(Resources.Card_StoreResult_TotalDays, Convert.ToString(result.NbrWorkingDayStored + result.NbrWorkingDayNotStored)));
                listItems.Add(new ListItem(Resources.Card_StoreResult_NewDays, Convert.ToString(result.NbrWorkingDayStored)));
                listItems.Add(new ListItem(Resources.Card_StoreResult_TotalActivities, Convert.ToString(result.NbrActivityStored + result.NbrActivityNotStored)));
                listItems.Add(new ListItem(Resources.Card_StoreResult_NewActivities, Convert.ToString(result.NbrActivityStored)));
            }
            else
                topInfo = Resources.Card_DataInfo_EntryExist;
            var importResult = ImportResultViewData.CreateImportResultInfo(topInfo, listItems, null,
                    Visibility.Hidden, Visibility.Hidden, Visibility.Visible, WPFMessageBoxImage.Information);
            var window = new View.StandardWindow();
            var adminView = new CardDataView();

            // Wiring RequestClose to the window lets the view data close its own host window.
            importResult.RequestClose += window.Close;
            adminView.DataContext = importResult;
            window.Title = Resources.Extra_CardArchiv;
            window.MainGrid.Children.Clear();
            window.MainGrid.Children.Add(adminView);
            // ShowDialog blocks, so when several cards are stored their results are shown one
            // after another.
            window.ShowDialog();
        }
        /// <summary>
        /// Queries the archive for files matching the card data filter in the selected range, then
        /// filters them again by path and time stamp. FoundItems counts what survives that filter,
        /// and the Cancel button reads No while a restore question is shown.
        /// </summary>
        private void SetRestoreFiles()
        {
            RestoreFiles = _cardArchiv.GetFilesWithPattern(SelectedStartDate, SelectedEndDate, BaseDirectory.CardDataFileFilter);
            if (RestoreFiles != null && RestoreFiles.Count > 0)
            {
                //IEnumerable Umwandlung in ein flachen Array. 
                var arrayFlat = RestoreFiles.ToArray();
                // The array is passed by ref so the helper can replace it; the list is then
                // rebuilt from that array so RestoreFiles and FoundItems agree.
                DriverCard.FilterFilterPathWithTimeStamp(ref arrayFlat);
                RestoreFiles.Clear();
                RestoreFiles.AddRange(arrayFlat);
                FoundItems = arrayFlat.Length;
                FoundItemsText = String.Concat(String.Format(Resources.RestoreActivities_FoundItems, FoundItems), Environment.NewLine, Environment.NewLine, Resources.RestoreActivities_RestoreQuest);
                CancelText = Resources.Btn_No;
            }
            else
            {
                // A null or empty result resets the count, text and cancel label to the no-files
                // state.
                FoundItems = 0;
                FoundItemsText = String.Concat(String.Format(Resources.RestoreActivities_FoundItems, 0), Environment.NewLine, Environment.NewLine, Resources.RestoreActivities_NoFoundItems);
                CancelText = Resources.Btn_Cancel;
            }
        }

        private Boolean CheckUser(User user)
        {
            // The && short-circuits, so ProcessUser is only called for users that are valid.
            return user.IsValid && UserInfoViewData.ProcessUser(user);
        }
        /// <summary>
        /// Returns default(SaveResult) untouched when the data or its driver info is null.
        /// Exceptions are logged and rethrown, so a failing card ends the completion handler's loop
        /// and the later reset and compaction are skipped.
        /// </summary>
        private SaveResult StoreData(DriverCardDataType data)
        {
            SaveResult saveResult = default(SaveResult);
            try
            {
                if (data != null && data.driverInfo != null)
                {
                    var storagePath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath");
                    // Plain concatenation, so the registry value must already end with a path
                    // separator.
                    var smartCardPath = storagePath + "Data\\";
                    var card = TachiFoxLib.Models.SmartCard.Card.CreateCard(smartCardPath);
                    saveResult = card.SaveCardData(data);
                    logger.Info("Result: {0}, Total Days: {1}, New Days: {2}, Total Activites: {3}, New Activities: {4}."
                        , saveResult.ImportDate, saveResult.NbrWorkingDayStored + saveResult.NbrWorkingDayNotStored, saveResult.NbrWorkingDayStored
                        , saveResult.NbrActivityStored + saveResult.NbrActivityNotStored, saveResult.NbrActivityStored);
                }
            }
            catch (Exception ex)
            {
                logger.Warn("Error saving the card data.");
                logger.Error(ex);
                throw ex;
            }
            return saveResult;
        }
        #endregion Private Methods

        #region Private EVENTS
        private void FileWorker_WorkerCompleted(object sender, BinaryFileWorkerCompletedEventArgs args)
        {
            // Without data the handler returns before resetting the card folder or compacting the
            // database.
            if (args == null || args.Data == null)
                return;

            List<DriverCardDataType> listDriverCardDataType = args.Data;
            var userColl = new UserCollection();
            try
            {
                foreach (DriverCardDataType driverCardDataType in listDriverCardDataType)
                {
                    // Each driver (by card number) is added once, and only when it is a new user or has a new card.
                    if((driverCardDataType.driverInfo.IsNewUser || driverCardDataType.driverInfo.HasNewCard) && !userColl.Any(u => u.CardNumber == driverCardDataType.driverInfo.CardNumber))
                        userColl.Add(driverCardDataType.driverInfo);
                }

                // Every user is checked; storing needs all of them to pass; with no users it stays
                // true.
                Boolean resultOfUserCheck = true;
                foreach(User user in userColl)
                {
                    // CheckUser comes first in the && so it is still called for every user after
                    // an earlier one has failed.
                    resultOfUserCheck = CheckUser(user) && resultOfUserCheck;
                }
                if(resultOfUserCheck)
                {
                    // All parsed entries are stored here, including drivers that were not added to
                    // userColl because they were neither new nor on a new card.
                    foreach (DriverCardDataType driverCardDataType in listDriverCardDataType)
                    {
                        var saveResult = StoreData(driverCardDataType);
                        ShowImportResult(saveResult);
                        System.Threading.Thread.Sleep(250);
                    }
                }

                // This reset and the compaction run even when the user check failed and nothing
                // was stored.
                _fromCard.Create();
                // Kontokarte löschen.
                _fromCard.Delete();
                // Anlegen zum schreiben in den Dateiordner.
                _fromCard.Create();

                // Datenbank komprimieren
                OleIO.CompactAccessDB();
            }
            finally
            {
                listDriverCardDataType = null;
                userColl = null;
            }
        }

        /// <summary>
        /// Example: with end 5 May, setting start to 10 May moves end to 10 May through its setter,
        /// which queries the archive; the start setter then queries a second time.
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

        #endregion Private EVENTS
    }
}
