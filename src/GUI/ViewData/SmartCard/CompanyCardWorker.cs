/*
 * Runs two independent background jobs for company cards, reading a card and storing card data,
 * each with its own BackgroundWorker, progress window and progress view-data fields. The read path
 * goes RunReadCardWorker, then ReadCardWorker_DoWork (validate reader, validate card, ReadCard),
 * then ReadCardWorker_RunWorkerCompleted. That handler expects a user, an import and card data at
 * list positions 0 to 2 and passes them to ProcessResult, which raises WorkerCompleted only for a
 * valid user that UserInfoViewData.ProcessUser accepts. The store path goes RunStoreCardWorker,
 * then a database check and StoreData, then a modal import summary, after which
 * StoreCardWorkerCompleted is raised. Because the two jobs share no worker or progress fields,
 * both can be running at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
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
using static TachiFoxLib.Models.Base;
using TachiFoxLib.Models.SmartCard;
using WPFControls;
using Application = System.Windows.Application;
using Settings = TachiFox.Common.Settings;

namespace TachiFox.GUI.ViewData.SmartCard
{
    /// <summary>
    /// Reads and stores company card data in background workers
    /// </summary>
    public class CompanyCardWorker : BaseViewData
    {
        #region EventHandler

        /// <summary>
        /// The event args carry the user, the import and the company card data taken from the read
        /// result.
        /// </summary>
        public delegate void WorkerCompletedEventHandler(object sender, CompanyCardWorkerCompletedEventArgs args);

        /// <summary>
        /// Event handler when declare event
        /// </summary>
        public event WorkerCompletedEventHandler WorkerCompleted;

        /// <summary>
        /// Handle the event
        /// </summary>
        /// <param name="user"></param>
        /// <param name="import"></param>
        /// <param name="data"></param>
        private void OnReadCardWorkerCompleted(User user, Import import, CompanyCardDataType data)
        {
            // Copying the delegate to a local keeps the null check and the call on the same value
            // if a handler unsubscribes in between.
            var handler = WorkerCompleted;
            var e = new CompanyCardWorkerCompletedEventArgs(user, import, data);

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Carries no data; subscribers learn only that a store run ended, whether it succeeded or
        /// failed.
        /// </summary>
        public delegate void StoreCardWorkerCompletedEventHandler(object sender, EventArgs args);

        /// <summary>
        /// Event handler when declare event
        /// </summary>
        public event StoreCardWorkerCompletedEventHandler StoreCardWorkerCompleted;

        /// <summary>
        /// Handle the event
        /// </summary>
        private void OnStoreCardWorkerCompleted()
        {
            // Same local-copy pattern as the read event.
            var handler = StoreCardWorkerCompleted;

            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }


        #endregion EventHandler

        #region member

        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each worker is created once in the constructor and reused; IsBusy on it rejects
        /// overlapping runs of the same job.
        /// </summary>
        private readonly BackgroundWorker _readCardWorker;

        private readonly BackgroundWorker _storeCardWorker;

        /// <summary>
        /// The read job's control and view data; completion nulls both, and the next
        /// RunReadCardWorker recreates them.
        /// </summary>
        private ProgressBar _progressBar;

        private ProgressBarViewData _progressBarViewData;

        /// <summary>
        /// The store job's own pair, kept apart from the read pair so one job's cleanup cannot
        /// close the other job's window.
        /// </summary>
        private ProgressBar _progressBarStore;

        private ProgressBarViewData _progressBarViewDataStore;

        #endregion member

        public CompanyCardWorker() {
            if (_readCardWorker == null) {
                // WorkerReportsProgress is required on both workers, since ReportProgress throws
                // InvalidOperationException otherwise.
                _readCardWorker = new BackgroundWorker { WorkerReportsProgress = true };
                _readCardWorker.DoWork += ReadCardWorker_DoWork;
                _readCardWorker.RunWorkerCompleted += ReadCardWorker_RunWorkerCompleted;
                _readCardWorker.ProgressChanged += ReadCardWorker_ProgressChanged;
            }

            if (_storeCardWorker == null) {
                _storeCardWorker = new BackgroundWorker { WorkerReportsProgress = true };
                _storeCardWorker.DoWork += StoreCardWorker_DoWork;
                _storeCardWorker.RunWorkerCompleted += StoreCardWorker_RunWorkerCompleted;
                _storeCardWorker.ProgressChanged += StoreCardWorker_ProgressChanged;
            }

            // Both view data objects are ready before the first run; later runs recreate them
            // after completion nulls them.
            _progressBarViewData = new ProgressBarViewData();
            _progressBarViewDataStore = new ProgressBarViewData();
        }

        /// <summary>
        /// Start Background worker
        /// </summary>
        public void RunReadCardWorker() {
            // RunWorkerAsync on a busy worker throws InvalidOperationException, so a repeated
            // request only shows a message.
            if (_readCardWorker.IsBusy != false)
            {
                WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, Resources.Card_Title_ReadCardData), Resources.MsgProcessIsStillRunning, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Information);
                return;
            }

            var window = new StandardWindow { Title = string.Format("{0} {1}", Resources.CompanyCard, Resources.Card_Read_ThreadTxt_Title) };

            if (_progressBar == null) {
                _progressBar = new ProgressBar();
            }

            if (_progressBarViewData == null) {
                _progressBarViewData = new ProgressBarViewData();
            }
            _progressBarViewData.Width = 230;
            _progressBarViewData.Height = 15;

            _progressBarViewData.ProgressVisibility = Visibility.Visible;
            _progressBarViewData.CurrentProgress = 0;
            // Links this run's view data to this run's window.
            _progressBarViewData.RequestClose += window.Close;

            _progressBar.DataContext = _progressBarViewData;
            window.MainGrid.Children.Clear();
            window.MainGrid.Children.Add(_progressBar);
            window.MainGrid.VerticalAlignment = VerticalAlignment.Center;
            window.Height = 100;
            window.Width = 250;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Starts the read job before the non-modal Show, so this method returns immediately
            // and the work continues through the worker events.
            _readCardWorker.RunWorkerAsync();
            window.Show();
        }

        /// <summary>
        /// Read Card
        /// </summary>
        private List<Object> ReadCard() {
            try
            {
                const bool runAsAdministrator = true;
                logger.Trace("User initiates import of the company card");
                // The data folder is the storage path read from the registry with "Data\" appended
                // directly, so that value must end with a separator.
                var softwarePath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath");
                var dataFolder = softwarePath + @"Data\";

                // A separate Card instance from the one ValidateCard creates; both are built from
                // the same folder with the administrator flag set.
                var card = Card.CreateCard(dataFolder, runAsAdministrator);

                var cardData = card.ReadCompanyCard(string.Empty);

                // When the card reports a newly inserted card, ShowNewCompanyCard is called with
                // the chip value, and the card is then read a second time.
                if (card.CardResponse == CardRespType.NewCardInserted)
                {
                    // Dispatcher.Invoke is synchronous, so the worker thread waits here until the
                    // UI-thread call returns.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ShowNewCompanyCard(cardData.CardChipIC);
                    });
                    cardData = card.ReadCompanyCard(string.Empty);
                }


                var result = new List<object>();
                return result;


            }
            catch (Exception ex)
            {
                // "throw;" rethrows with the original stack, and BackgroundWorker then hands the
                // exception to the completion handler as e.Error.
                logger.Error(ex);
                throw;
            }
        }

        /// <summary>
        /// Processes the result of importing tachograph data
        /// </summary>
        /// <param name="user"></param>
        /// <param name="import"></param>
        /// <param name="cardData"></param>
        private void ProcessResult(User user, Import import, CompanyCardDataType cardData) {
            // An invalid user ends processing silently with no event; a null user throws here
            // instead, and that exception reaches the catch in the completion handler.
            if (user.IsValid == false)
                return;              
            
            // The event is raised only when ProcessUser returns true.
            if (UserInfoViewData.ProcessUser(user))
            {
                OnReadCardWorkerCompleted(user, import, cardData);
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Wird gestartet für den BackgroundWorker.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        private void ReadCardWorker_DoWork(object sender, DoWorkEventArgs e) {
            // Returning here leaves e.Result null, which completion treats as "no result".
            var worker = sender as BackgroundWorker;
            if (worker == null) return;

            // Resource strings used as progress text are looked up on this worker thread, so its
            // UI culture is set to French when that language is chosen.
            if (Settings.Language == (int)ProgramLanguage.FR)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
            }
            // Progress steps are fixed at 5, 20, 40, 70, 90 and 100, with short sleeps between
            // them; they do not measure real work done.
            worker.ReportProgress(5, Resources.Card_Read_ThreadTxt_CheckCardAndReader);
            Thread.Sleep(250);
            // Only the exception thrown on failure matters here; the returned message is ignored.
            // A failure ends the job, and its text is shown from e.Error.
            ValidateCardReader();

            // Runs after the reader check, so a missing reader is reported before a missing card.
            ValidateCard();
            worker.ReportProgress(20, Resources.Card_Read_ThreadTxt_CardAndReaderExist);
            Thread.Sleep(250);
            worker.ReportProgress(40, Resources.Card_Read_ThreadTxt_ReadDataStart);
            // The read result becomes e.Result before the remaining progress steps are reported.
            e.Result = ReadCard();
            worker.ReportProgress(70);
            Thread.Sleep(250);
            worker.ReportProgress(90);
            Thread.Sleep(250);
            worker.ReportProgress(100, Resources.Card_Read_ThreadTxt_ReadDataFinish);
            Thread.Sleep(500);
        }

        /// <summary>
        /// Arbeit ist beendet vom BackgroundWorker.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void ReadCardWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Declared outside the try so the finally block can clear it.
            List<object> result = null;
            
            try
            {
                // The progress window is closed first, so error boxes and subscriber work appear
                // without it.
                if (_progressBarViewData != null)
                {
                    _progressBarViewData.Close();
                    _progressBarViewData = null;
                }

                if (_progressBar != null)
                {
                    _progressBar = null;
                }

                // e.Error must be handled before e.Result is touched, because reading Result on a
                // failed run throws.
                if (e.Error != null)
                {
                    WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, Resources.Card_Title_ReadCardData), e.Error.Message, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Error);
                    return;
                }

                result = e.Result as List<object>;
                // Fewer than three entries means there is nothing to hand on, so no event is
                // raised.
                if (result == null || result.Count < 3)
                {
                    return;
                }

                // The "as" casts yield null for entries of the wrong type instead of throwing.
                var user = result[0] as User;
                var import = result[1] as Import;
                var cardData = result[2] as CompanyCardDataType;

                // Subscribers run synchronously inside ProcessResult, before the finally block
                // clears the list.
                ProcessResult(user, import, cardData);

            }
            catch (Exception ex)
            {
                logger.Error(ex);
                WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, Resources.Card_Title_ReadCardData), ex.Message, ex.ToString(), WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Error);
            }
            finally
            {
                // Covers exits by exception from the try; the null checks prevent a second Close.
                if (_progressBarViewData != null)
                {
                    _progressBarViewData.Close();
                    _progressBarViewData = null;
                }

                if (_progressBar != null)
                {
                    _progressBar = null;
                }

                if (result != null)
                {
                    result.Clear();
                    result = null;
                }
            }
        }

        /// <summary>
        /// Wird gestartet für Fortschrittänderung im BackgroundWorker.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ProgressChangedEventArgs"/> instance containing the event data.</param>
        private void ReadCardWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Reports that arrive after completion nulled the view data are ignored.
            if (_progressBarViewData == null)
                return;
            _progressBarViewData.CurrentProgress = e.ProgressPercentage;

            // Reports without text keep the previous status text.
            if (e.UserState != null)
                _progressBarViewData.StatusText = e.UserState as string;
        }


        /// <summary>
        /// Validates the card reader.
        /// </summary>
        /// <returns></returns>
        public string ValidateCardReader()
        {
            // Public so it can also be called outside the worker; on failure it throws an
            // Exception whose message is the reader's response text.
            var reader = new CardReader();
            if (!reader.IsCardReaderAvailable)
            {
                var message = CardReader.GetResponseMessage(reader.CardReaderResponse);
                logger.Warn(message);
                throw new Exception(message);
            }
            // On success it returns the response text for the current reader state.
            return CardReader.GetResponseMessage(reader.CardReaderResponse);
        }

        /// <summary>
        /// Validates the card.
        /// </summary>
        /// <returns></returns>
        public string ValidateCard() {
            const bool runAsAdministrator = true;
            var softwarePath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath");
            var dataFolder = softwarePath + @"Data\";

            // Builds a separate Card instance with the same folder and administrator flag as
            // ReadCard.
            var card = Card.CreateCard(dataFolder, runAsAdministrator);

            // Throws with the card's response text when no company card is present; otherwise it
            // returns that text.
            if (!card.IsCompanyCardAvailable)
            {
                var message = Card.GetResponseMessage(card.CardResponse);
                logger.Warn(message);
                throw new Exception(message);
            }
            return Card.GetResponseMessage(card.CardResponse);
        }

        #region Store data methods

        /// <summary>
        /// Start Background worker
        /// </summary>
        /// <param name="data"></param>
        public void RunStoreCardWorker(CompanyCardDataType data)
        {
            // Guards the store worker on its own, so a running read does not block storing.
            if (_storeCardWorker.IsBusy != false)
            {
                WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, Resources.Card_Title_ReadCardData), Resources.MsgProcessIsStillRunning, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Information);
                return;
            }

            var window = new StandardWindow { Title = Resources.Card_Save_ThreadTxt_Title };

            if (_progressBarStore == null)
            {
                _progressBarStore = new ProgressBar();
            }

            if (_progressBarViewDataStore == null)
            {
                _progressBarViewDataStore = new ProgressBarViewData();
            }
            _progressBarViewDataStore.Width = 230;
            _progressBarViewDataStore.Height = 15;

            _progressBarViewDataStore.ProgressVisibility = Visibility.Visible;
            _progressBarViewDataStore.CurrentProgress = 0;
            // Links this run's store view data to this run's window.
            _progressBarViewDataStore.RequestClose += window.Close;

            _progressBarStore.DataContext = _progressBarViewDataStore;
            window.MainGrid.Children.Clear();
            window.MainGrid.Children.Add(_progressBarStore);
            window.MainGrid.VerticalAlignment = VerticalAlignment.Center;
            window.Height = 100;
            window.Width = 250;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The data travels to DoWork as e.Argument.
            _storeCardWorker.RunWorkerAsync(data);
            window.Show();
        }

        /// <summary>
        /// Store Card data into database
        /// </summary>
        private static SaveResult StoreData(CompanyCardDataType data) {
            // Starts out as an empty result, which is what is returned when there is nothing to
            // save.
            var saveResult = new SaveResult();
            try
            {
               
                // Missing data or missing company info skips saving entirely; the empty result is
                // then shown like any other.
                if (data == null || data.companyInfo == null)
                    return saveResult;

                var softwarePath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserStoragePath");
                var dataFolder = softwarePath + @"Data\";

                // Built without the administrator flag, unlike the read path.
                var card = Card.CreateCard(dataFolder);
                saveResult = card.SaveCardData(data);

                // Totals are stored plus not stored. Example: 12 days stored and 3 not stored log
                // "Total Days: 15; New Days: 12".
                logger.Info("Import result: {0}; Total Days: {1}; New Days: {2}; Total Activities: {3}; New Activities: {4};", saveResult.ImportDate, saveResult.NbrWorkingDayStored + saveResult.NbrWorkingDayNotStored, saveResult.NbrWorkingDayStored, saveResult.NbrActivityStored + saveResult.NbrActivityNotStored, saveResult.NbrActivityStored);

            }
            catch (Exception ex)
            {
                // The exception is logged here and then rethrown, so it still reaches the
                // completion handler as e.Error.
                logger.Warn("Error saving card data");
                logger.Error(ex);
                throw ex;
            }
            return saveResult;
        }


        /// <summary>
        /// Wird gestartet für den BackgroundWorker.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        private static void StoreCardWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // It needs to be casted since the sender is an object
            var worker = sender as BackgroundWorker;
            // Returning here leaves e.Result null.
            if (worker == null) return;

            if (Settings.Language == (int)ProgramLanguage.FR)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
            }
            worker.ReportProgress(5, Resources.Card_Save_ThreadTxt_Init);

            worker.ReportProgress(20, Resources.Card_Save_ThreadTxt_CheckDB);

            // The database is checked before any save, and an invalid one fails the job with its
            // error message.
            var db = BaseModelData.Database;
            if (db.IsValid == false)
            {
                logger.Error(db.Error);
                throw new Exception(db.ErrorMessage);
            }
            worker.ReportProgress(30);

            worker.ReportProgress(40, Resources.Card_Save_ThreadTxt_DBExist);

            worker.ReportProgress(50);

            worker.ReportProgress(60, Resources.Card_Save_ThreadTxt_SaveDataStart);
            // "as" turns an argument of any other type into null, which StoreData answers with an
            // empty result.
            e.Result = StoreData(e.Argument as CompanyCardDataType);
            worker.ReportProgress(70);
            worker.ReportProgress(80);
            // The steps 5, 20, 30, 40, 50, 60, 70, 80 and 100 are fixed markers, not measured
            // progress.
            worker.ReportProgress(100, Resources.Card_Save_ThreadTxt_SaveDataFinish);
        }

        /// <summary>
        /// Arbeit ist beendet vom BackgroundWorker.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void StoreCardWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Starts as an empty result, so it has a value even when the run failed.
            var saveResult = new SaveResult();
            try
            {
                if (_progressBarViewDataStore != null)
                {
                    _progressBarViewDataStore.Close();
                    _progressBarViewDataStore = null;
                }

                if (_progressBarStore != null)
                {
                    _progressBarStore = null;
                }

                // On error only the message box is shown; the else branch keeps e.Result from
                // being read, since that read throws on a failed run.
                if (e.Error != null)
                {
                    logger.Error(e.Error);
                    WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, Resources.Card_Title_SaveCardData), e.Error.Message, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Error);
                }
                else
                {
                    // A direct cast, so a result of any other type throws here and is handled by
                    // the catch below.
                    saveResult = (SaveResult)e.Result;
                    ShowImportResult(saveResult);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, Resources.Card_Title_ReadCardData), ex.Message, ex.ToString(), WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Error);
            }
            finally
            {
                // Repeats the cleanup for exception paths; the null checks prevent a second Close.
                if (_progressBarViewDataStore != null)
                {
                    _progressBarViewDataStore.Close();
                    _progressBarViewDataStore = null;
                }

                if (_progressBarStore != null)
                {
                    _progressBarStore = null;
                }

                // Raised in finally, so subscribers hear about every store run: success, error, or
                // an exception in this handler.
                OnStoreCardWorkerCompleted();
            }
        }

        /// <summary>
        /// Wird gestartet für Fortschrittänderung im BackgroundWorker.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ProgressChangedEventArgs"/> instance containing the event data.</param>
        private void StoreCardWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (_progressBarViewDataStore == null)
                return;
            _progressBarViewDataStore.CurrentProgress = e.ProgressPercentage;

            if (e.UserState != null)
                _progressBarViewDataStore.StatusText = e.UserState as string;
        }

        /// <summary>
        /// Shows the result of importing data in a message box.
        /// </summary>
        /// <param name="result">The result.</param>
        private static void ShowImportResult(SaveResult result) {
            // Stays empty when the entry already exists, so the dialog then shows no figures.
            var values = new List<ListItem>();

            var title = string.Format(Resources.Window_Title_Program, Resources.Card_Save_ThreadTxt_Title);

            // A new import lists the import date with totals and new counts; an existing entry
            // only replaces the window title.
            if (!result.IsEntryExist)
            {
                values.Add(new ListItem(Resources.Import, result.ImportDate));
                // Total days are stored plus not stored. Example: 12 stored and 3 not stored show
                // total 15 and new 12. Activities are counted the same way.
                values.Add(new ListItem(Resources.Card_StoreResult_TotalDays, Convert.ToString(result.NbrWorkingDayStored + result.NbrWorkingDayNotStored)));
                values.Add(new ListItem(Resources.Card_StoreResult_NewDays, Convert.ToString(result.NbrWorkingDayStored)));
                values.Add(new ListItem(Resources.Card_StoreResult_TotalActivities, Convert.ToString(result.NbrActivityStored + result.NbrActivityNotStored)));
                values.Add(new ListItem(Resources.Card_StoreResult_NewActivities, Convert.ToString(result.NbrActivityStored)));
            }
            else
                title = Resources.Card_DataInfo_EntryExist;
            
            // The list of values and the fixed visibility and icon arguments set what the result
            // view shows.
            var cardDataViewData = ImportResultViewData.CreateImportResultInfo(Resources.Card_StoreResult_TopInfo, values, null, Visibility.Hidden, Visibility.Hidden, Visibility.Visible, WPFMessageBoxImage.Information);

            var window = new StandardWindow();
            var control = new CardDataView();

            // Closing the view data can close this window through RequestClose.
            cardDataViewData.RequestClose += window.Close;

            control.DataContext = cardDataViewData;

            window.Title = title;
            window.MainGrid.Children.Clear();
            window.MainGrid.Children.Add(control);

            // ShowDialog is modal, so the completion handler and the StoreCardWorkerCompleted
            // event wait until the user closes this dialog.
            window.ShowDialog();
        }
        #endregion Store data methods
    }
}
