/*
 * Restores driver card data from a list of binary files on a background thread while a small
 * progress window is shown, then passes the collected records to WorkerCompleted subscribers.
 * RunWorker builds the window around the shared progress view data and starts the worker with the
 * file paths. DoWork parses each file and reports progress, which ProgressChanged writes into the
 * view data on the UI thread. RunWorkerCompleted closes and nulls the view data and progress bar,
 * shows any error and raises the event. Because those fields are nulled after every run, the next
 * RunWorker call recreates them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using NLog;
using TachiFox.Common;
using TachiFox.GUI.View;
using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFox.Properties;
using TachiFoxLib.Models;
using TachiFoxLib.Models.SmartCard;
using WPFControls;
using Settings = TachiFox.Common.Settings;

namespace TachiFox.GUI.ViewData.SmartCard
{
    public class BinaryFileWorker {
        /// <summary>
        /// Shared by all instances; DoWork is static and can only log through this static field.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created lazily in RunWorker and dropped again in RunWorkerCompleted, so each run gets a
        /// fresh control.
        /// </summary>
        private ProgressBar _progressBar;
        /// <summary>
        /// Also read by ProgressChanged, which ignores reports once completion has set this field
        /// to null.
        /// </summary>
        private ProgressBarViewData _progressBarViewData;

        #region member

        /// <summary>
        /// Created once per instance and reused for every run; IsBusy on it guards against
        /// overlapping runs.
        /// </summary>
        readonly BackgroundWorker _fileWorker;

        #endregion member

        #region EventHandler

        /// <summary>
        /// The event args carry the list of DriverCardDataType records built in DoWork.
        /// </summary>
        public delegate void FileWorkerCompletedEventHandler(object sender, BinaryFileWorkerCompletedEventArgs args);

        /// <summary>
        /// Event handler when declare event
        /// </summary>
        public event FileWorkerCompletedEventHandler WorkerCompleted;

        #endregion EventHandler

        public BinaryFileWorker() {
            if (_fileWorker == null)
            {
                // WorkerReportsProgress must be true, because BackgroundWorker.ReportProgress
                // throws InvalidOperationException otherwise.
                _fileWorker = new BackgroundWorker { WorkerReportsProgress = true };
                _fileWorker.DoWork += FileWorker_DoWork;
                _fileWorker.RunWorkerCompleted += FileWorker_RunWorkerCompleted;
                _fileWorker.ProgressChanged += FileWorker_ProgressChanged;
            }

            // Created here so the first RunWorker call finds it ready; later runs recreate it
            // after completion nulls it.
            _progressBarViewData = new ProgressBarViewData();
        }

        
        /// <summary>
        /// Start Background worker
        /// </summary>
        public void RunWorker(List<string> files)
        {
            // Calling RunWorkerAsync on a busy BackgroundWorker throws InvalidOperationException,
            // so a second request only shows an information message and leaves the running job
            // alone.
            if (_fileWorker.IsBusy != false)
            {
                WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, Resources.Extra_CardArchiv), Resources.MsgProcessIsStillRunning, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Information);
                return;
            }

            var window = new StandardWindow { Title = Resources.Extra_CardArchiv };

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
            // Links this run's view data to this run's window, so closing the view data can close
            // the window.
            _progressBarViewData.RequestClose += window.Close;

            _progressBar.DataContext = _progressBarViewData;
            window.MainGrid.Children.Clear();
            window.MainGrid.Children.Add(_progressBar);
            window.MainGrid.VerticalAlignment = VerticalAlignment.Center;
            window.Height = 100;
            window.Width = 250;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The worker is started before Show, and Show is non-modal, so this method returns at
            // once; progress and completion then arrive through the worker events on the calling
            // thread.
            _fileWorker.RunWorkerAsync(files);
            window.Show();
        }
        

        #region private methods

        /// <summary>
        /// Restore activities
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        private static void FileWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Returning here leaves e.Result null, and the completion handler then raises no
            // event.
            var worker = sender as BackgroundWorker;
            if (worker == null) return;

            // The worker thread does not take its UI culture from the settings on its own, so
            // resource strings looked up on it (the progress text below) come out in French only
            // when this line runs.
            if (Settings.Language == (int)ProgramLanguage.FR)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
            }
            
            // A one-element array that is reused, so each RestoreBinaryFiles call sees exactly one
            // path and its result belongs to that file alone.
            var file = new string[1];
            var files = e.Argument as List<string>;
            // An exception thrown in DoWork is caught by BackgroundWorker and shows up as e.Error
            // in RunWorkerCompleted, where its message is displayed.
            if (files == null)
            {
                logger.Warn("files is null");
                throw new ArgumentNullException("List<System.IO.FileInfo> is null");
            }

            // One DriverCard instance serves every file in the list.
            var card = new DriverCard(string.Empty, false);
            var data = new List<DriverCardDataType>();
            var result = new List<Object>();
            var n = files.Count;
            for (var i = 0; i < n; i++)
            {
                file[0] = files[i];
                // Each file yields a mixed list of objects, from which the typed parts are picked
                // out below.
                result = card.RestoreBinaryFiles(file, false);
                // Pauses 100 ms per file, so n files take at least n × 100 ms.
                Thread.Sleep(100);
                if (result != null && result.Count > 0)
                {
                    using (var fileData = new DriverCardDataType())
                    {
                        // GetType() == typeof(...) matches only the exact type, not derived types;
                        // a missing entry leaves the field null.
                        fileData.driverActivity = result.FirstOrDefault(p => p != null && p.GetType() == typeof(DriverActivityType)) as DriverActivityType;
                        fileData.driverInfo = result.FirstOrDefault(p => p != null && p.GetType() == typeof(User)) as User;
                        fileData.vehiclesUsed = result.FirstOrDefault(p => p != null && p.GetType() == typeof(VehiclesUsed)) as VehiclesUsed;

                        // The date is stored boxed in the object list, so it is found with "is"
                        // and unboxed only when present.
                        var cardReadingDate = result.FirstOrDefault(p => p is DateTime);
                        if (cardReadingDate != null) fileData.cardReadingDate = (DateTime)cardReadingDate;

                        // A clone is stored because fileData itself is disposed when the using
                        // block ends.
                        data.Add(fileData.Clone() as DriverCardDataType);

                        result.Clear();
                        result = null;
                    }
                }
                // Scales the loop position to 0..98, leaving 99 for the final report. Example with
                // n = 4: i = 0 gives 98 - 4*98/4 = 0, i = 1 gives 98 - 294/4 = 98 - 73 = 25, i = 2
                // gives 49, i = 3 gives 98 - 24 = 74. With n = 0 the loop never runs, so nothing
                // is divided by zero.
                var progress = ((98 - ((n - i) * 98 / (n))));
                // The text shows i, the zero-based index of the file just handled, out of n.
                worker.ReportProgress(progress, string.Format(Resources.RestoreActivities_NbrOfInterpretedFiles, i, n));
            }
            Thread.Sleep(150);
            // The final report shows n of n, so with an empty list the text reads 0 of 0.
            worker.ReportProgress(99, string.Format(Resources.RestoreActivities_NbrOfInterpretedFiles, n, n));
            Thread.Sleep(150);
            // An empty list is still returned when no file produced data, so subscribers are
            // notified in that case too.
            e.Result = data;
        }

        /// <summary>
        /// Wird gestartet für den fileWorker BackgroundWorker.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void FileWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Declared outside the try so the finally block can empty it after the subscribers
            // have run.
            List<DriverCardDataType> result = null;

            try {

                // Closing the view data before anything else lets the progress window go away
                // before an error box or the subscribers' work appears.
                if (_progressBarViewData != null) {
                    _progressBarViewData.Close();
                    _progressBarViewData = null;
                }

                if (_progressBar != null) {
                    _progressBar = null;
                }

                // e.Result must not be read when e.Error is set, because BackgroundWorker then
                // throws on that access, so the method returns here.
                if (e.Error != null)
                {
                    WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, Resources.Extra_CardArchiv), e.Error.Message, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Error);
                    return;
                }

                result = e.Result as List<DriverCardDataType>;
                if (result == null)
                {
                    return;
                }

                // Subscribers run synchronously here, before the finally block clears the list, so
                // a handler that needs the records afterwards must copy them.
                OnFileWorkerCompleted(result);
            }
            catch (Exception ex) {
                logger.Error(ex);
                WPFMessageBox.Show(string.Format(Resources.Window_Title_Program, Resources.Extra_CardArchiv), ex.Message, ex.ToString(), WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Error);
            }
            finally {
                // Repeats the cleanup for paths that left the try early through an exception; the
                // null checks keep Close from being called twice.
                if (_progressBarViewData != null) {
                    _progressBarViewData.Close();
                    _progressBarViewData = null;
                }

                if (_progressBar != null) {
                    _progressBar = null;
                }

                if (result != null) {
                    result.Clear();
                }
            }
        }

        /// <summary>
        /// Wird gestartet für Fortschrittänderung im BackgroundWorker.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ProgressChangedEventArgs"/> instance containing the event data.</param>
        private void FileWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            // Late progress reports that arrive after completion has nulled the view data are
            // dropped.
            if (_progressBarViewData == null) return;

            _progressBarViewData.CurrentProgress = e.ProgressPercentage;

            // Reports without text, or with a non-string state, leave the previous status text in
            // place.
            if (e.UserState != null)
                _progressBarViewData.StatusText = e.UserState as string;
        }

        /// <summary>
        /// Handle the event
        /// </summary>
        /// <param name="data"></param>
        private void OnFileWorkerCompleted(List<DriverCardDataType> data)
        {
            // Copying the delegate to a local keeps the null check and the call on the same value,
            // even if the last handler unsubscribes in between.
            var handler = WorkerCompleted;
            var e = new BinaryFileWorkerCompletedEventArgs(data);

            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion private methods
    }
}
