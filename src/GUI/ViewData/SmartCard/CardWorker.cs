/*
 * Runs the driver-card workflow on two BackgroundWorkers, one that reads the card and one that
 * saves the read data, each shown in its own small progress window. The read result travels from
 * the worker thread to the UI thread as a three-element list. It reaches outside code only through
 * WorkerCompleted, and only once the driver has been accepted. A subscriber is then expected to
 * pass the card data to RunStoreCardWorker. When the store finishes, a summary dialog is shown and
 * StoreCardWorkerCompleted is raised. The progress bar fields are shared between the Run methods,
 * the progress handlers and the completed handlers; the completed handlers clear them, and the Run
 * methods create them again when needed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using NLog;
using TachiFox.Common;
using TachiFox.GUI.View;
using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.ViewData.List;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFox.Properties;
using TachiFoxLib;
using TachiFoxLib.Models;
using TachiFoxLib.Models.SmartCard;
using WPFControls;
using ProgressBar = TachiFox.GUI.View.UserControls.ProgressBar;
using SaveResult = TachiFoxLib.Models.Base.SaveResult;

namespace TachiFox.GUI.ViewData.SmartCard {
    /// <summary>
    /// Manage BackgroundWorkers when importing a driver card.
    /// Process Flow:
    /// 1. RunReadCardWorker. Initialize BackgroundWorker with thread method = ReadCardWorker_DoWork() and completed method ReadCardWorker_RunWorkerCompleted()
    /// 2. ReadCardWorker_DoWork()
    /// 2.1 ValidateCardReader. - Validate card reading device
    /// 2.2 ValidateCard. - Validate if a card is plugged in and available
    /// 2.3 ReadCard. - Info https://ec.europa.eu/transport/road_safety/digitalereader/digi_tacho_test_cards_en
    /// 3. ReadCardWorker_RunWorkerCompleted()
    /// 3.1 ProcessUser - Check if the driver already exists in the database
    /// 3.2 OnReadCardWorkerCompleted - Pass user, import and card data to the subscribers
    /// 4. RunStoreCardWorker - Store the card data
    /// 
    /// After reading, a backUp of the download key archive files will be done</summary>
    public class CardWorker : BaseViewData {
        #region Members

        /// <summary>
        /// One NLog logger shared by all instances, used by both the UI-thread handlers and the
        /// worker-thread methods.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Raised with the user, import summary and raw card data, which a subscriber needs before
        /// starting the store step.
        /// </summary>
        public delegate void WorkerCompletedEventHandler(object sender, WorkerCompletedEventArgs args);

        public delegate void StoreCardWorkerCompletedEventHandler(object sender, EventArgs args);
        
        /// <summary>
        /// Both workers are created once per instance, and their IsBusy flag is what keeps a second
        /// read or store from starting while one is running.
        /// </summary>
        private readonly BackgroundWorker _readCardWorker;
        private readonly BackgroundWorker _storeCardWorker;

        /// <summary>
        /// Built once at construction from the registry storage path; ReadCard uses it only to find
        /// the download key archive folder it backs up.
        /// </summary>
        private Paths _paths = Paths.CreatePaths(RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath"));

        #endregion MEMBERS

        #region Properties

        /// <summary>
        /// ProgressBar Control to ReadCard()</summary>
        private ProgressBar _progressBar;

        /// <summary>
        /// ViewData to ReadCard()</summary>
        private ProgressBarViewData _progressBarViewData;

        /// <summary>
        /// ProgressBar Control to StoreCardData()</summary>
        private ProgressBar _progressBarStore;

        /// <summary>
        /// ViewData to StoreCardData()</summary>
        private ProgressBarViewData _progressBarViewDataStore;

        #endregion Properties

        #region Events

        public event WorkerCompletedEventHandler WorkerCompleted;
        public event StoreCardWorkerCompletedEventHandler StoreCardWorkerCompleted;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor</summary>
        public CardWorker() {

            #region Read Card

            // The readonly fields are still null here, so both workers are always created. With a
            // BackgroundWorker, DoWork runs on a pool thread, while ProgressChanged and
            // RunWorkerCompleted are raised on the UI thread when the worker is started from it.
            if (_readCardWorker == null) {
                _readCardWorker = new BackgroundWorker {
                    WorkerReportsProgress = true
                };
                // The ReportProgress calls in DoWork only update the bar because
                // WorkerReportsProgress is set to true above.
                _readCardWorker.DoWork += ReadCardWorker_DoWork;
                _readCardWorker.RunWorkerCompleted += ReadCardWorker_RunWorkerCompleted;
                _readCardWorker.ProgressChanged += ReadCardWorker_ProgressChanged;
            }

            #endregion

            #region Store Card

            if (_storeCardWorker == null) {
                _storeCardWorker = new BackgroundWorker {
                    WorkerReportsProgress = true
                };
                _storeCardWorker.DoWork += StoreCardWorker_DoWork;
                _storeCardWorker.RunWorkerCompleted += StoreCardWorker_RunWorkerCompleted;
                _storeCardWorker.ProgressChanged += StoreCardWorker_ProgressChanged;
            }

            #endregion

            // Initial view data for the first runs; the completed handlers set these fields to
            // null, after which the Run methods create fresh ones.
            _progressBarViewData = new ProgressBarViewData();
            _progressBarViewDataStore = new ProgressBarViewData();
        }

        #endregion CONSTRUCTOR



        #region BackgroundWorker Methods

        /// <summary>
        /// Start ReadCardWorker</summary>
        public void RunReadCardWorker() {
            // Run if not is busy
            if (!_readCardWorker.IsBusy) {
                // A new progress window is created for each run, and it is reached later only
                // through the RequestClose subscription below.
                StandardWindow wnd = new StandardWindow {Title = $"{Resources.MenuMain_Item6_SubItem2} {Resources.Card_Read_ThreadTxt_Title}"};

                // Create progressbar
                if (_progressBar == null) {
                    // The control and view data are reused while they exist and recreated after a
                    // completed handler has cleared them.
                    _progressBar = new ProgressBar();
                }
                if (_progressBarViewData == null) {
                    _progressBarViewData = new ProgressBarViewData();
                }
                // The bar is sized to fit inside the 250-wide window set below.
                _progressBarViewData.Width = 230;
                _progressBarViewData.Height = 15;
                _progressBarViewData.ProgressVisibility = Visibility.Visible;
                _progressBarViewData.CurrentProgress = 0;
                // Subscribes this run's window to RequestClose. Because the completed handler
                // discards the view data, the next run starts from a new object rather than adding
                // a second window to the old one.
                _progressBarViewData.RequestClose += wnd.Close;
                _progressBar.DataContext = _progressBarViewData;

                // Create Window
                wnd.MainGrid.Children.Clear();
                // The grid is emptied first so the window shows only the progress bar.
                wnd.MainGrid.Children.Add(_progressBar);
                wnd.MainGrid.VerticalAlignment = VerticalAlignment.Center;
                wnd.Height = 100;
                wnd.Width = 250;
                wnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                // Start BG worker
                _readCardWorker.RunWorkerAsync();
                // The worker is started before the window is shown. Show is non-modal, so this
                // method returns at once and the rest happens in the worker's handlers.
                wnd.Show();
            } else {
                // A second click while a read is running only shows this information box; no new
                // read is queued.
                WPFMessageBox.Show(
                    string.Format(Resources.Window_Title_Program,
                        Resources.Card_Title_ReadCardData),
                    Resources.MsgProcessIsStillRunning,
                    WPFMessageBoxButtons.OK,
                    WPFMessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Read driver card data. Copy the files of the DownloadKeyArchivPath 
        /// folder to the backup folder</summary>
        private List<object> ReadCard() {
            // Runs on the worker thread. Any exception, including one from the backup step, is
            // logged and rethrown, so the worker reports it through e.Error and the read result is
            // discarded.
            try {
                logger.Trace("User initiates import of the driver card");

                // Get card
                string userStoragePath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath");
                string pathToData = $@"{userStoragePath}Data\";
                // The data path is the registry storage path with "Data\" appended directly, so a
                // value like "D:\Store\" gives "D:\Store\Data\"; the registry value must end with
                // a separator. This Card object is separate from the one used in ValidateCard.
                Card card = Card.CreateCard(pathToData, true);

                DriverCardDataType data = card.ReadCard();
                // ReadCard throws with the card's message when nothing was read. Stays null when the
                // card has no driver info; the completed handler passes it on as is.
                User user = null;
                // When the card has no driver info, user stays null and the completed handler
                // later passes that on.
                if (data != null && data.driverInfo != null) {
                    user = data.driverInfo;
                }

                Import imported = null;
                if (data != null && data.driverActivity != null) {
                    // Some resulting data
                    string cardReadingDate = data.cardReadingDate.ToString(Base.ShortDatePattern) + " " + data.cardReadingDate.ToString("HH:mm:ss");
                    string firstEvent = data.driverActivity.dtFirstEvent.ToString(Base.ShortDatePattern) + " " + data.driverActivity.dtFirstEvent.ToString("HH:mm");
                    string lastEvent = data.driverActivity.dtLastEvent.ToString(Base.ShortDatePattern) + " " + data.driverActivity.dtLastEvent.ToString("HH:mm");

                    // Fill Import
                    imported = Import.CreateImport(cardReadingDate, firstEvent, lastEvent);
                }

                // Return Values
                List<object> listResult = new List<object> {
                    user, // [0]
                    imported, // [1]
                    data // [2]
                };

                #region BackUp data

                // The backup folder comes from its own registry value, and it is created when
                // missing before any files are copied.
                string backupPath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserBackupPath");
                if (!System.IO.Directory.Exists(backupPath)) {
                    System.IO.Directory.CreateDirectory(backupPath);
                }

                // Copy KeyArchivPath contents to the Local Directory - [UserBackupPath]
                foreach (string newPath in System.IO.Directory.GetFiles(_paths.DownloadKeyArchivPath)) {
                    // Only files directly in the archive folder are considered, and a file whose
                    // name already exists in the backup is skipped. The overwrite flag therefore
                    // never replaces an existing backup.
                    if (!System.IO.File.Exists(System.IO.Path.Combine(backupPath, System.IO.Path.GetFileName(newPath)))) {
                        System.IO.File.Copy(newPath, System.IO.Path.Combine(backupPath, System.IO.Path.GetFileName(newPath)), true);
                    }
                }
                #endregion BackUp data

                // The list order (user, import, data) is what the completed handler reads by index
                // 0 to 2; any of the three may be null.
                return listResult;
            } catch (Exception ex) {
                logger.Error(ex);
                // A plain rethrow keeps the stack trace when the worker passes the exception on.
                throw;
            }
        }


        /// <summary>
        /// Responsible for processing the result of ReadCard()</summary>
        /// <param name="data">DriverCardDataType</param>
        private void ProcessResult(User user, Import import, DriverCardDataType data) {
            // Check card info; a card without driver info gives no user
            if (user == null || !user.IsValid) {
            } else {
                // Check if this driver already exist in database, otherwise user will be stored before continue
                if (UserInfoViewData.ProcessUser(user)) {
                    // Nothing is raised and no message is shown when the user is null or invalid.
                    // The data also reaches subscribers only when UserInfoViewData.ProcessUser
                    // returns true.
                    OnReadCardWorkerCompleted(user, import, data);
                }
            }
        }

        /// <summary>
        /// Responsible for importing a driver card</summary>
        private void ReadCardWorker_DoWork(object sender, DoWorkEventArgs e) {
            // DoWork is only wired to _readCardWorker, but the sender cast guards against any
            // other caller.
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker == null) return;

            // Set language again to read(current/display) language from main thread
            if (Common.Settings.Language == (int)ProgramLanguage.FR) {
                // Resources read on this thread use its own UI culture, so the progress texts are
                // French only when FR is the chosen language. Otherwise the thread keeps its
                // default culture.
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("fr");
            }

            // Notify User
            worker.ReportProgress(5, Resources.Card_Read_ThreadTxt_CheckCardAndReader);
            // The percentages are fixed steps (5, 20, 40, 70, 90, 100), not measured progress. The
            // sleeps only give the user time to read each message.
            Thread.Sleep(250);

            // Both checks throw on failure and their returned messages are ignored. A thrown
            // exception ends DoWork, and the BackgroundWorker reports it through e.Error.
            ValidateCardReader();
            ValidateCard();

            // Notify User
            worker.ReportProgress(20, Resources.Card_Read_ThreadTxt_CardAndReaderExist);
            Thread.Sleep(250);

            // Notify User
            worker.ReportProgress(40, Resources.Card_Read_ThreadTxt_ReadDataStart);
            // The result is set before the final progress steps, so it is in place however the
            // rest of DoWork runs.
            e.Result = ReadCard();

            // Notify User
            worker.ReportProgress(70);
            Thread.Sleep(250);
            worker.ReportProgress(90);
            Thread.Sleep(250);

            // Returned values
            worker.ReportProgress(100, Resources.Card_Read_ThreadTxt_ReadDataFinish);
            Thread.Sleep(500);
        }

        /// <summary>
        /// Run completed</summary>
        private void ReadCardWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Runs on the UI thread. The progress view data is closed and cleared first, so the
            // window is gone before any message box appears; the matching block in finally then
            // finds null and does nothing.
            List<object> result = null;
            try {
                // Close Window
                if (_progressBarViewData != null) {
                    _progressBarViewData.Close();
                    _progressBarViewData = null;
                }
                if (_progressBar != null) {
                    _progressBar = null;
                }

                // Error
                if (e.Error != null) {
                    // The error is checked before e.Result is touched, because reading Result on a
                    // worker that ended with an error throws.
                    WPFMessageBox.Show(
                        string.Format(Resources.Window_Title_Program,
                            Resources.Card_Title_ReadCardData),
                            e.Error.Message,
                        WPFMessageBoxButtons.OK,
                        WPFMessageBoxImage.Error);
                    return;
                }

                // Get result
                result = e.Result as List<object>;
                // A missing list or a list with fewer than three entries ends the handler
                // silently.
                if(result == null || result.Count < 3) {
                    return;
                }

                // The `as` casts turn any entry of an unexpected type into null instead of
                // throwing.
                User user = result[0] as User;
                Import import = result[1] as Import;
                DriverCardDataType data = result[2] as DriverCardDataType;
                // Process result
                ProcessResult(user, import, data);

            } catch (Exception ex) {
                logger.Error(ex);
                // Exceptions from ProcessResult or from WorkerCompleted subscribers land here and
                // are shown with their full text.
                WPFMessageBox.Show(
                    string.Format(Resources.Window_Title_Program,
                        Resources.Card_Title_ReadCardData),
                        ex.Message, ex.ToString(),
                    WPFMessageBoxButtons.OK,
                    WPFMessageBoxImage.Error);
            } finally {
                // Close Window
                if (_progressBarViewData != null) {
                    _progressBarViewData.Close();
                    _progressBarViewData = null;
                }
                if (_progressBar != null) {
                    _progressBar = null;
                }
                // Subscribers received the three objects themselves, so emptying the list here
                // does not affect them.
                if (result != null) {
                    result.Clear();
                    result = null;
                }
            }
        }

        /// <summary>
        /// Invokes WorkerCompletedEventHandler</summary>
        private void OnReadCardWorkerCompleted(User user, Import import, DriverCardDataType data) {
            // The handler delegate is copied before the null check so that an unsubscribe made in
            // between cannot cause a null call.
            WorkerCompletedEventHandler handler = WorkerCompleted;
            WorkerCompletedEventArgs args = new WorkerCompletedEventArgs(user, import, data);
            if (handler != null) {
                handler(this, args);
            }
        }

        /// <summary>
        /// Update the progressbar with the new progress</summary>
        private void ReadCardWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {

            // Internal progress bar
            if (_progressBarViewData != null) {
                // The null check is needed because the completed handler clears the view data,
                // while progress messages already queued can still arrive. A non-string UserState
                // would set the status text to null.
                _progressBarViewData.CurrentProgress = e.ProgressPercentage;
                if (e.UserState != null) {
                    _progressBarViewData.StatusText = e.UserState as string;
                }
            }
        }

        #endregion BackgroundWorker Methods

        #region Validate Card and Reader Methods

        /// <summary>
        /// Do some checks on the card reader</summary>
        public string ValidateCardReader() {
            // Returns the reader's response message when a reader is available and throws with
            // that same message otherwise. The return value is informational only.
            CardReader cardReader = new CardReader();
            if (cardReader.IsCardReaderAvailable) {
                return CardReader.GetResponseMessage(cardReader.CardReaderResponse);
            } else {
                string messageDisplay = CardReader.GetResponseMessage(cardReader.CardReaderResponse);
                logger.Warn(messageDisplay);
                throw new Exception(messageDisplay);
            }
        }

        /// <summary>
        /// Do some checks on the driver card</summary>
        /// <returns>Response message of the driver card</returns>
        public string ValidateCard() {
            // The Card is built the same way as in ReadCard; when no card is available, the card's
            // response message is logged and thrown.
            string userStoragePath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath");
            string pathToData = $@"{userStoragePath}Data\";
            Card card = Card.CreateCard(pathToData, true);
            if (!card.IsCardAvailable) {
                string message = Card.GetResponseMessage(card.CardResponse);
                logger.Warn(message);
                throw new Exception(message);
            }

            return Card.GetResponseMessage(card.CardResponse);
        }

        #endregion

        #region Store Card Methods

        /// <summary>
        /// Start StoreCardWorker</summary>
        public void RunStoreCardWorker(DriverCardDataType data) {

            // Run if not is busy
            if (!_storeCardWorker.IsBusy) {
                // The window and progress bar are set up just as in RunReadCardWorker, but with
                // the separate Store fields so that a read and a store can each have their own
                // bar.
                StandardWindow wnd = new StandardWindow {Title = Resources.Card_Save_ThreadTxt_Title};

                // Create progressbar
                if (_progressBarStore == null) {
                    _progressBarStore = new ProgressBar();
                }
                if (_progressBarViewDataStore == null) {
                    _progressBarViewDataStore = new ProgressBarViewData();
                }
                _progressBarViewDataStore.Width = 230;
                _progressBarViewDataStore.Height = 15;
                _progressBarViewDataStore.ProgressVisibility = Visibility.Visible;
                _progressBarViewDataStore.CurrentProgress = 0;
                _progressBarViewDataStore.RequestClose += wnd.Close;
                _progressBarStore.DataContext = _progressBarViewDataStore;

                // Create Window
                wnd.MainGrid.Children.Clear();
                wnd.MainGrid.Children.Add(_progressBarStore);
                wnd.MainGrid.VerticalAlignment = VerticalAlignment.Center;
                wnd.Height = 100;
                wnd.Width = 250;
                wnd.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                // Start BG worker
                _storeCardWorker.RunWorkerAsync(data);
                // As with reading, the window is shown after the worker has been started, and the
                // data travels to the worker as its argument.
                wnd.Show();
            } else {
                WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, Resources.Card_Title_ReadCardData),
                                    Resources.MsgProcessIsStillRunning, 
                                    WPFMessageBoxButtons.OK, 
                                    WPFMessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Import driver card files to database</summary>
        private static SaveResult StoreData(DriverCardDataType data) {
            // Stays a default SaveResult, with nothing saved, when data is null or has no driver
            // info.
            SaveResult saveResult = new SaveResult();

            try {
                if (data != null && data.driverInfo != null) {
                    string userStoragePath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath");
                    string pathToData = $@"{userStoragePath}Data\";
                    // Unlike the read path, the card is created here without the second argument.
                    Card card = Card.CreateCard(pathToData);

                    // Save data
                    saveResult = card.SaveCardData(data);
                    // Totals add stored and not-stored counts. For example, 12 days stored and 3
                    // already present log 15 total days and 12 new.
                    logger.Info("Import result: {0}; Total Days: {1}; New Days: {2}; Total Activities: {3}; New Activities: {4};",
                        saveResult.ImportDate,
                        saveResult.NbrWorkingDayStored + saveResult.NbrWorkingDayNotStored,
                        saveResult.NbrWorkingDayStored,
                        saveResult.NbrActivityStored + saveResult.NbrActivityNotStored,
                        saveResult.NbrActivityStored);
                }
            } catch (Exception ex) {
                logger.Warn("Error saving card data");
                logger.Error(ex);
                // The exception is logged twice, as a warning and as an error, and then thrown
                // again so the store worker reports it through e.Error.
                throw ex;
            }

            return saveResult;
        }

        /// <summary>
        /// Responsible for saving the card data to the db</summary>
        private static void StoreCardWorker_DoWork(object sender, DoWorkEventArgs e) {
            // Static because it touches no instance state; everything it needs arrives through
            // sender and e.Argument.
            BackgroundWorker worker = sender as BackgroundWorker;
            if (worker == null) return;

            // Set language again to read(current/display) language from main thread
            if (Common.Settings.Language == (int)ProgramLanguage.FR) {
                // Same culture step as in the read worker, so the store progress texts match the
                // chosen language.
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("fr");
            }

            // Notify User
            worker.ReportProgress(5, Resources.Card_Save_ThreadTxt_Init);
            worker.ReportProgress(20, Resources.Card_Save_ThreadTxt_CheckDB);

            OleDatabase database = BaseModelData.Database;
            // An invalid database stops the store before any data is written, and its error
            // message reaches the user through e.Error.
            if (!database.IsValid) {
                logger.Error(database.Error);
                throw new Exception(database.ErrorMessage);
            }

            worker.ReportProgress(30);

            // Notify User - Connected
            worker.ReportProgress(40, Resources.Card_Save_ThreadTxt_DBExist);
            worker.ReportProgress(50);

            // Save the card data to the database
            worker.ReportProgress(60, Resources.Card_Save_ThreadTxt_SaveDataStart);
            // An argument that is not a DriverCardDataType becomes null, which makes StoreData
            // return an empty result instead of saving.
            e.Result = StoreData(e.Argument as DriverCardDataType);

            // Notify User
            worker.ReportProgress(70);
            worker.ReportProgress(80);

            // Notify User - Saving completed
            worker.ReportProgress(100, Resources.Card_Save_ThreadTxt_SaveDataFinish);
        }

        /// <summary>
        /// Run completed</summary>
        private void StoreCardWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Starts as a default result and is replaced only when the worker finished without
            // error.
            SaveResult saveResult = new SaveResult();
            try {
                // Close Window
                if (_progressBarViewDataStore != null) {
                    // The progress view data is closed before the error or result dialog opens, as
                    // in the read handler.
                    _progressBarViewDataStore.Close();
                    _progressBarViewDataStore = null;
                }
                if (_progressBarStore != null) {
                    _progressBarStore = null;
                }

                // Error
                if (e.Error != null) {
                    // On error, only the message is shown and the summary dialog is skipped, but
                    // the finally block still raises the completion event.
                    logger.Error(e.Error);
                    WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, Resources.Card_Title_SaveCardData), 
                                        e.Error.Message, 
                                        WPFMessageBoxButtons.OK, 
                                        WPFMessageBoxImage.Error);
                    return;
                }

                // Get result
                saveResult = (SaveResult)e.Result;

                // Inform User
                ShowImportResult(saveResult);
            } catch (Exception ex) {
                // This catches failures from casting the result or from showing the summary.
                logger.Error(ex);
                WPFMessageBox.Show(
                    string.Format(Resources.Window_Title_Program, Resources.Card_Title_ReadCardData),
                    ex.Message, ex.ToString(), WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
            } finally {

                // Close Window
                if (_progressBarViewDataStore != null) {
                    _progressBarViewDataStore.Close();
                    _progressBarViewDataStore = null;
                }
                if (_progressBarStore != null) {
                    _progressBarStore = null;
                }

                // Raised from finally, so subscribers are told after success, error or exception
                // alike. After a success, it comes only once the modal summary dialog has been
                // closed.
                OnStoreCardWorkerCompleted();
            }
        }

        /// <summary>
        /// Update the progressbar with the new progress</summary>
        private void StoreCardWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // The same null guard as the read progress handler, since this view data is also
            // cleared on completion.
            if (_progressBarViewDataStore == null) return;
            _progressBarViewDataStore.CurrentProgress = e.ProgressPercentage;
            if (e.UserState != null) {
                _progressBarViewDataStore.StatusText = e.UserState as string;
            }
        }

        /// <summary>
        /// Raised without data; subscribers learn only that the store step is over, not whether it
        /// succeeded.
        /// </summary>
        private void OnStoreCardWorkerCompleted() {
            StoreCardWorkerCompletedEventHandler handler = StoreCardWorkerCompleted;
            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Information to the user about the result</summary>
        /// <param name="result"></param>
        private static void ShowImportResult(SaveResult result) {
            // Item to display
            List<ListItem> listItem = new List<ListItem>();
            // This default title is kept only when the import produced a new entry.
            string windowHeader = string.Format(Resources.Window_Title_Program, Resources.Card_Save_ThreadTxt_Title);

            // Check if the entry already exists
            if (!result.IsEntryExist) {
                // For a new entry, five rows are listed: import date, total days, new days, total
                // activities and new activities, with totals again being stored plus not stored.
                listItem.Add(new ListItem(Resources.Import, result.ImportDate));
                listItem.Add(new ListItem(Resources.Card_StoreResult_TotalDays,
                    Convert.ToString(result.NbrWorkingDayStored + result.NbrWorkingDayNotStored)));
                listItem.Add(new ListItem(Resources.Card_StoreResult_NewDays,
                    Convert.ToString(result.NbrWorkingDayStored)));
                listItem.Add(new ListItem(Resources.Card_StoreResult_TotalActivities,
                    Convert.ToString(result.NbrActivityStored + result.NbrActivityNotStored)));
                listItem.Add(new ListItem(Resources.Card_StoreResult_NewActivities,
                    Convert.ToString(result.NbrActivityStored)));

            } else {
                // When the entry already exists, the list stays empty and the window title becomes
                // the entry-exists message.
                windowHeader = Resources.Card_DataInfo_EntryExist;
            }

            // Create viewModel for Alert button dialog
            ImportResultViewData viewData = ImportResultViewData.CreateImportResultInfo(Resources.Card_StoreResult_TopInfo,
                                                                                        listItem, null,
                                                                                        Visibility.Hidden,
                                                                                        Visibility.Hidden,
                                                                                        Visibility.Visible,
                                                                                        WPFMessageBoxImage.OK);
            // A fresh window and view are created for each summary, with the window's Close
            // subscribed to the view data's RequestClose.
            StandardWindow wnd = new StandardWindow();
            CardDataView view = new CardDataView();

            // Close Window
            viewData.RequestClose += wnd.Close;

            // Show the MessageBox as a window
            view.DataContext = viewData;
            wnd.Title = windowHeader;
            wnd.MainGrid.Children.Clear();
            wnd.MainGrid.Children.Add(view);
            // ShowDialog is modal, so the completed handler waits here until the user closes the
            // summary.
            wnd.ShowDialog();
        }

        #endregion
    }
}
