/*
 * Deletes a user's old data up to a given date, first the database records and then matching files
 * in a set of directories, on a BackgroundWorker while a small progress window is shown.
 * RunDeleteOldDataAsync finds the directories that hold matching files, packs date, directories,
 * filters and user ID into a string-keyed dictionary and starts the worker. Right after that it
 * calls ShowThreadInfo to open the window. CardDataWorker_DoWork reads the dictionary back, and
 * its progress reports update the shared _progressBarViewData. When the worker ends, the
 * completion handler closes that view data, which also closes the window, and shows any error. The
 * event-argument classes at the end just carry a user, an import and card data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

using NLog;

using TachiFox.GUI.View;
using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFox.Common;
using TachiFoxLib;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Directory;
using TachiFoxLib.Models.SmartCard;
using WPFControls;

namespace TachiFox.GUI.ViewData.SmartCard
{
    public class CardDataWorker : BaseViewData
    {
        #region Variables

        /// <summary>
        /// Created once per instance, with all three handlers attached in the constructor. The
        /// IsBusy check in RunDeleteOldDataAsync keeps a second run from starting on the same
        /// worker.
        /// </summary>
        private readonly BackgroundWorker _cardDataWorker;
        private ProgressBar _progressBar;
        /// <summary>
        /// Shared between ShowThreadInfo, the progress handler and the completion handler. It is
        /// set to null when a run ends and rebuilt by ShowThreadInfo on the next run.
        /// </summary>
        private ProgressBarViewData _progressBarViewData;

        #endregion

        public CardDataWorker()
        {
            if (_cardDataWorker == null)
            {
                _cardDataWorker = new BackgroundWorker{WorkerReportsProgress = true};
                _cardDataWorker.RunWorkerCompleted += CardDataWorker_RunWorkerCompleted;
                _cardDataWorker.ProgressChanged += CardDataWorker_ProgressChanged;
                _cardDataWorker.DoWork += CardDataWorker_DoWork;
            }
            // A view data object is made here so the first ShowThreadInfo call reuses it instead
            // of creating one.
            _progressBarViewData = new ProgressBarViewData();
        }
       
        #region Properties

        /// <summary>
        /// Used as the progress window title and as the caption of every message box.
        /// ShowThreadInfo turns null into an empty title.
        /// </summary>
        public string WindowTitle { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Must be called on the UI thread, since it opens windows and message boxes. If a run is
        /// still active, it only shows a message and starts nothing.
        /// </summary>
        public void RunDeleteOldDataAsync(int userID, DateTime deleteDate, List<BaseDirectory> directories, List<String> filters)
        {
            if (!_cardDataWorker.IsBusy)
            {
                int total = 0;

                var removeableDirs = new List<BaseDirectory>();

                foreach (BaseDirectory directory in directories)
                {
                    foreach (String filter in filters)
                    {
                        // The prefix overload is used only when the directory defines a non-empty
                        // FilesStartsWith.
                        List<FileInfo> files = !String.IsNullOrEmpty(directory.FilesStartsWith)
                            ? directory.GetFileInfosWithPattern(deleteDate, filter, directory.FilesStartsWith)
                            : directory.GetFileInfosWithPattern(deleteDate, filter);
                        if (files == null || files.Count <= 0) continue;

                        total += files.Count;
                        // A directory is added once for each filter that yields files, so it can
                        // appear more than once. A directory with no matching files for any filter
                        // is not passed on.
                        removeableDirs.Add(directory);
                    }
                }
                // These keys must match the ones read in CardDataWorker_DoWork and checked in
                // GetValidationError.
                var args = new Dictionary<string, object>
                               {
                                   {"Date", deleteDate},
                                   {"Dirs", removeableDirs},
                                   {"Filter", filters},
                                   {"UserID", userID}
                               };

                _cardDataWorker.RunWorkerAsync(args);

                // The worker's progress reports reach the UI thread through its message queue, so
                // they are handled only after this call has returned and the window exists.
                ShowThreadInfo(WindowTitle);
            }
            else
            {
                WPFMessageBox.Show(WindowTitle, Properties.Resources.MsgProcessIsStillRunning, WPFMessageBoxButtons.OK,
                                   WPFMessageBoxImage.Information);
            }
        }

        #region Backgroundworker

        /// <summary>
        /// <see cref="http://msdn.microsoft.com/de-de/library/system.componentmodel.backgroundworker(v=vs.110).aspx"/>
        /// </summary>
        void CardDataWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The handler runs on a thread-pool thread. Anything thrown from here on reaches the
            // completion handler as e.Error and is shown in a message box.
            var backgroundWorker = sender as BackgroundWorker;

            if (backgroundWorker == null) return;

            // The UI culture of the worker thread is set when the French language setting is
            // active. Resource texts for progress are read on this thread.
            if (Settings.Language == (int)ProgramLanguage.FR)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
            }

            //e.Argument ist eine generische Liste von einfachen und den undeklarierten Datentypen(dynamic)
            //diesen müssen also, bevor man mit ihnen arbeiten kann, auch nur in unsere Argumente passende
            //Datentypen gecastet werden

            var args = e.Argument as Dictionary<string, object>;
            if (args == null)
            {
                logger.Warn("Args are null");
                throw new Exception("Der Vorgang kann nicht ausgeführt werden, da der Übergabeparameter null ist");
            }

            backgroundWorker.ReportProgress(5, Properties.Resources.DeleteOldData_Text_DeleteInit);
            Thread.Sleep(500);

            // Only the filter list can fail this check, because ValidateDateTime always returns
            // null. An empty or missing filter list aborts the run before anything is deleted.
            string validationError = GetValidationError(args);
            if (!String.IsNullOrEmpty(validationError))
            {
                throw new Exception(validationError);
            }

            var dirs = args["Dirs"] as List<BaseDirectory>;
            var filters = args["Filter"] as List<String>;
            var deleteTillDate = Convert.ToDateTime(args["Date"]);
            int userID = Convert.ToInt32(args["UserID"]);

            backgroundWorker.ReportProgress(15, Properties.Resources.DeleteOldData_DbRecs);
            Thread.Sleep(500);

            int totalDeleteRecs = 0;
            // Records in the four tables are removed before any directory is checked. If a
            // directory later turns out invalid, these deletions still stand.
            totalDeleteRecs = TachiFoxLib.Models.Activity.DeleteRecs(userID, deleteTillDate);
            totalDeleteRecs += TachiFoxLib.Models.WorkingDay.DeleteRecs(userID, deleteTillDate);
            totalDeleteRecs += TachiFoxLib.Models.Vehicle.DeleteRecs(userID, deleteTillDate);
            totalDeleteRecs += TachiFoxLib.Models.Import.DeleteRecs(userID, deleteTillDate);

            backgroundWorker.ReportProgress(30, string.Format(Properties.Resources.DeleteOldData_DbRecs_DeletedRecs, totalDeleteRecs));
            Thread.Sleep(1000);

            //Länge der Dateiverzeichnisse, aus denen Daten gelöscht werden können, auslesen
            //beim Löschen behandeln wir obere und untere Verzeichnisse gleich, da z.B. in der ADMIN-STATION das C-Verzeicherinis fest eingetragen ist,
            //die Vu selbst jedoch in ein Agentenverzeichnis kopiert und von dort aus eingelesen wird

            int totalFiles = 0;
            int deletedFiles = 0;

            if (dirs != null)
            {
                foreach (BaseDirectory dir in dirs)
                {
                    // An invalid directory stops the whole loop. Files already deleted in earlier
                    // directories stay deleted.
                    if (!dir.IsValid)
                    {
                        throw new Exception(dir.ErrorMessage);
                    }

                    // This runs again with all filters at once and the minimum DateTime as the
                    // first date, instead of reusing the per-filter lists built before the worker
                    // started.
                    var filesFilteredByDate = dir.GetFileInfosWithPattern(default(DateTime), deleteTillDate, filters, dir.FilesStartsWith);
                    if (filesFilteredByDate == null) continue;

                    var partilTotal = filesFilteredByDate.Count();
                    if (partilTotal <= 0) continue;

                    totalFiles += partilTotal;

                    backgroundWorker.ReportProgress(35, string.Format(Properties.Resources.DeleteOldData_Text_CountFiles, partilTotal));
                    int counter = 0;
                    foreach (var file in filesFilteredByDate)
                    {
                        dir.DeleteOldFile(file.FullName);
                        counter++;
                        deletedFiles++;
                        // Progress restarts for each directory and runs up to 90. For example,
                        // with 4 files it reports 22, 45, 67 and 90 (integer division), so it can
                        // drop below the 35 reported just before.
                        backgroundWorker.ReportProgress(((90 * counter) / partilTotal), string.Format(Properties.Resources.DeleteOldData_Text_DeleteFiles, counter, partilTotal));

                        // Each 75 ms pause holds the worker thread, so a large directory takes
                        // noticeably longer.
                        Thread.Sleep(75);
                    }
                }
            }

            // deletedFiles and totalFiles always end up equal here, because every counted file
            // goes through DeleteOldFile. Any failure leaves by an exception instead.
            backgroundWorker.ReportProgress(100, string.Format(Properties.Resources.DeleteOldData_Text_DeletedFiles, deletedFiles, totalFiles));
            Thread.Sleep(1000);
        }

        /// <summary>
        /// Runs on the UI thread. The progress window is closed first, so a following message box
        /// never sits behind it.
        /// </summary>
        void CardDataWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_progressBarViewData != null)
                {
                    // Closing raises RequestClose, which ShowThreadInfo wired to the window's
                    // Close.
                    _progressBarViewData.Close();
                    _progressBarViewData = null;
                }

                if (_progressBar != null)
                {
                    _progressBar = null;
                }

                if (e.Error != null)
                {
                    WPFMessageBox.Show(WindowTitle, e.Error.Message, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
                }
                else if (e.Result != null)
                {
                    WPFMessageBox.Show(WindowTitle, e.Result as string, WPFMessageBoxButtons.OK,
                                       WPFMessageBoxImage.Information);
                }
            }
            catch (Exception e2)
            {
                logger.Error(e2);

                WPFMessageBox.Show(WindowTitle, e2.Message, e2.ToString(), WPFMessageBoxButtons.OK,
                                   WPFMessageBoxImage.Error);
            }
            finally
            {
                // Repeats the cleanup in case the try block threw before reaching it. After the
                // first pass the null checks make this a no-op.
                if (_progressBarViewData != null)
                {
                    _progressBarViewData.Close();
                    _progressBarViewData = null;
                }

                if (_progressBar != null)
                {
                    _progressBar = null;
                }
            }
        }

        void CardDataWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Reports that arrive after the completion handler has cleared the view data are
            // ignored.
            if (_progressBarViewData == null) return;
            _progressBarViewData.CurrentProgress = e.ProgressPercentage;
            if (e.UserState != null)
            {
                // Only string states reach the status text. A non-string state becomes null and
                // clears it.
                _progressBarViewData.StatusText = e.UserState as string;
            }
        }

        /// <summary>
        /// Prüft die Dictionary nach Fehlern, und gibt ggf. einen Validierungsfehler zurück
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private string GetValidationError(Dictionary<string, object> args)
        {
            var errorMsg = string.Empty;

            // A null dictionary yields an empty message and passes. DoWork has already rejected
            // null before calling here.
            if (args == null)
            {
                return errorMsg;
            }

            // Each matched key overwrites errorMsg, so only the result of the last checked key is
            // returned and an earlier error can be lost. Keys other than Date and Filter are
            // ignored.
            foreach (var arg in args)
            {
                switch (arg.Key)
                {
                    case "Date":
                        {
                            errorMsg = ValidateDateTime(Convert.ToDateTime(arg.Value));
                            break;
                        }
                    case "Filter":
                        {
                            errorMsg = ValidateFilter(arg.Value as List<String>);
                            break;
                        }
                }
            }

            return errorMsg;
        }

        private static string ValidateFilter(ICollection filter)
        {
            // Both a null list and an empty one fail, so at least one filter is required.
            if (filter == null || filter.Count == 0)
            {
                return "Es wurde kein Filter übergeben";
            }
            return null;
        }

        /// <summary>
        /// Accepts every date and always returns null.
        /// </summary>
        public string ValidateDateTime(DateTime date)
        {
            return null;
        }

        #endregion

        //Zeigt ein Fortschrittsfenster an, solange die Hintergrundarbeit läuft.
        //Nach Beendigung der Hintergrundarbeit wird es automatisch geschlossen.

        private void ShowThreadInfo(string windowTitel)
        {
            if (windowTitel == null)
            {
                windowTitel = string.Empty;
            }
            // A new window is created on each call, while the progress bar and its view data may
            // be reused from before.
            var window = new StandardWindow{Title = windowTitel};

            if (_progressBar == null)
            {
                _progressBar = new ProgressBar();
            }

            if (_progressBarViewData == null)
            {
                _progressBarViewData = new ProgressBarViewData();
            }

            _progressBarViewData.Width = 230;
            _progressBarViewData.Height = 15;
            _progressBarViewData.ProgressVisibility = Visibility.Visible;
            _progressBarViewData.CurrentProgress = 0;
            // The handler is never removed, but the view data is dropped after completion, so the
            // window is not closed twice.
            _progressBarViewData.RequestClose += window.Close;

            _progressBar.DataContext = _progressBarViewData;

            window.MainGrid.Children.Clear();
            window.MainGrid.Children.Add(_progressBar);
            window.MainGrid.VerticalAlignment = VerticalAlignment.Center;
            window.Height = 100;
            window.Width = 250;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Show();
        }

        #endregion
        #region Logging

        /// <summary>
        /// Static, so all instances share one logger named after this class.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        #endregion
    }

    /// <summary>
    /// Argumenten Klasse wird für die Übergabe von Daten der Karte bei Beendigung der Hintergrundarbeit verwendet
    /// </summary>
    public class BinaryFileWorkerCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Set only through the constructor, so the list reference is fixed after creation.
        /// </summary>
        public List<DriverCardDataType> Data { get; private set; }

        public BinaryFileWorkerCompletedEventArgs(List<DriverCardDataType> data)
        {
            Data = data;
        }
    }

    /// <summary>
    /// Argumenten Klasse wird für die Übergabe von Daten der Karte bei Beendigung der Hintergrundarbeit verwendet
    /// </summary>
    public class WorkerCompletedEventArgs : EventArgs
    {
        public User User { get; private set; }
        public Import Import { get; private set; }
        public DriverCardDataType Data { get; private set; }

        public WorkerCompletedEventArgs(User user, Import import, DriverCardDataType data)
        {
            User = user;
            Import = import;
            Data = data;
        }
    }

    /// <summary>
    /// Same shape as WorkerCompletedEventArgs but carries company card data. All three values are
    /// fixed at construction.
    /// </summary>
    public class CompanyCardWorkerCompletedEventArgs : EventArgs
    {
        public User User { get; private set; }
        public Import Import { get; private set; }
        public CompanyCardDataType Data { get; private set; }

        public CompanyCardWorkerCompletedEventArgs(User user, Import import, CompanyCardDataType data)
        {
            User = user;
            Import = import;
            Data = data;
        }
    }
}
