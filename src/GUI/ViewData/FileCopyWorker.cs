/*
 * Copies a list of files on a BackgroundWorker while a small non-modal window shows a progress bar
 * and a copied-count status line. RunWorker builds the window, binds the progress view data to it
 * and starts the worker; DoWork copies on the background thread and reports progress,
 * ProgressChanged pushes the percentage and text into the view data, and RunWorkerCompleted closes
 * that view data. The progress objects are discarded after each run and rebuilt by the next
 * RunWorker call. Subscribers of FileCopyWorkerCompleted are notified only when the copy finished
 * without an exception.
 */
namespace TachiFox.GUI.ViewData
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Threading;
    using System.Windows;

    using NLog;

    using TachiFox.Common;
    using TachiFox.GUI.View;
    using TachiFox.GUI.View.UserControls;
    using TachiFox.GUI.ViewData.UserControlData;
    using TachiFox.Properties;

    using WPFControls;

    /// <summary>
    /// Defines the <see cref="FileCopyWorker" />.
    /// </summary>
    public class FileCopyWorker
    {
        /// <summary>
        /// Defines the FileCopyWorkerWorkerCompletedEventHandler.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="args">The args<see cref="EventArgs"/>.</param>
        public delegate void FileCopyWorkerWorkerCompletedEventHandler(object sender, EventArgs args);

        /// <summary>
        /// Defines the _progressBar.
        /// </summary>
        private ProgressBar _progressBar;

        /// <summary>
        /// Defines the _dialogTitle.
        /// </summary>
        private readonly string _dialogTitle = string.Empty;

        /// <summary>
        /// Defines the _progressBarViewData.
        /// </summary>
        private ProgressBarViewData _progressBarViewData;

        /// <summary>
        /// Defines the _fileWorker.
        /// </summary>
        private readonly BackgroundWorker _fileWorker;

        /// <summary>
        /// Defines the _Logger.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Defines the FileCopyWorkerCompleted.
        /// </summary>
        public event FileCopyWorkerWorkerCompletedEventHandler FileCopyWorkerCompleted;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileCopyWorker"/> class.
        /// </summary>
        /// <param name="dialogTitle">The dialogTitle<see cref="string"/>.</param>
        public FileCopyWorker(string dialogTitle)
        {
            if (this._fileWorker == null)
            {
                // Progress reporting must be enabled here, otherwise ReportProgress in DoWork
                // would throw InvalidOperationException.
                this._fileWorker = new BackgroundWorker { WorkerReportsProgress = true };
                this._fileWorker.DoWork += FileWorker_DoWork;
                this._fileWorker.RunWorkerCompleted += this.FileWorker_RunWorkerCompleted;
                this._fileWorker.ProgressChanged += this.FileWorker_ProgressChanged;
            }

            this._progressBarViewData = new ProgressBarViewData();
            this._dialogTitle = dialogTitle;
        }

        /// <summary>
        /// The RunWorker.
        /// </summary>
        /// <param name="files">The files<see cref="List{FileCopyInfo}"/>.</param>
        public void RunWorker(List<FileCopyInfo> files)
        {
            // Only one copy run at a time: while the worker is busy a second call shows a message
            // and neither creates a window nor queues the files.
            if (!this._fileWorker.IsBusy)
            {
                StandardWindow standardWindow = new StandardWindow();
                standardWindow.Title = this._dialogTitle;
                if (this._progressBar == null)
                {
                    this._progressBar = new ProgressBar();
                }

                // Both progress objects are nulled when a run completes, so they are recreated
                // here for every run after the first.
                if (this._progressBarViewData == null)
                {
                    this._progressBarViewData = new ProgressBarViewData();
                }

                this._progressBarViewData.Width = 230;
                this._progressBarViewData.Height = 15;
                this._progressBarViewData.ProgressVisibility = Visibility.Visible;
                this._progressBarViewData.CurrentProgress = 0;
                // The window's Close is wired to the view data's RequestClose; RunWorkerCompleted
                // keeps no window reference of its own and only calls Close on the view data.
                this._progressBarViewData.RequestClose += standardWindow.Close;
                this._progressBar.DataContext = this._progressBarViewData;
                standardWindow.MainGrid.Children.Clear();
                standardWindow.MainGrid.Children.Add(this._progressBar);
                standardWindow.MainGrid.VerticalAlignment = VerticalAlignment.Center;
                standardWindow.Height = 100;
                standardWindow.Width = 250;
                standardWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                // The file list travels as the worker argument and is read back in DoWork from
                // e.Argument.
                this._fileWorker.RunWorkerAsync(files);

                standardWindow.Show();
            }
            else
            {
                _ = WPFMessageBox.Show(this._dialogTitle, Resources.MsgProcessIsStillRunning, WPFMessageBoxButtons.Ok);
            }
        }

        /// <summary>
        /// The FileWorker_DoWork.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="DoWorkEventArgs"/>.</param>
        private static void FileWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (sender is not BackgroundWorker worker)
            {
                return;
            }

            // When the French language setting is active the UI culture is set on the worker
            // thread, so resource strings formatted there, such as File_CopiedItems, come out in
            // French.
            if (TachiFox.Common.Settings.Language == (int)ProgramLanguage.FR)
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
            }

            List<FileCopyInfo> files = e.Argument as List<FileCopyInfo>;
            if (files == null)
            {
                // An exception thrown here or by the copy below ends DoWork; the worker passes it
                // to RunWorkerCompleted as e.Error, where its message is shown.
                throw new ArgumentNullException("List<FileCopyInfo> is null");
            }

            int count = files.Count;
            string dirPath = string.Empty;
            for (int i = 0; i < count; i++)
            {
                // The directory is everything before the last backslash, so "C:\a\b\f.txt" gives
                // "C:\a\b"; a destination path without a backslash makes Substring throw, which
                // ends the run with an error.
                dirPath = files[i].DestionationFilePath.Substring(
                    0,
                    files[i].DestionationFilePath.LastIndexOf("\\"));
                if (!Directory.Exists(dirPath))
                {
                    _ = Directory.CreateDirectory(dirPath);
                }

                // Existing destination files are overwritten.
                File.Copy(files[i].SourceFilePath, files[i].DestionationFilePath, true);

                // Progress spreads the files over 0 to 98 with integer division; with 4 files the
                // reports are 25, 49, 74 and 98, leaving 99 for the final report.
                int progress = 98 - ((count - i - 1) * 98 / count);
                worker.ReportProgress(progress, string.Format(Resources.File_CopiedItems, i + 1, count));
                // Sleep a bit
                Thread.Sleep(250);
            }

            Thread.Sleep(150);
            // The final report at 99 repeats the full count in the status text, with a 150 ms
            // pause before and after it.
            worker.ReportProgress(99, string.Format(Resources.File_CopiedItems, count, count));
            Thread.Sleep(150);
            e.Result = count;
        }

        /// <summary>
        /// The FileWorker_RunWorkerCompleted.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="RunWorkerCompletedEventArgs"/>.</param>
        public void FileWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (this._progressBarViewData != null)
                {
                    // The view data is closed and released first, so the next RunWorker builds
                    // fresh objects.
                    this._progressBarViewData.Close();
                    this._progressBarViewData = null;
                }

                if (this._progressBar != null)
                {
                    this._progressBar = null;
                }

                // On a worker exception only the message is shown and FileCopyWorkerCompleted is
                // not raised, so subscribers hear only about runs that finished.
                if (e.Error != null)
                {
                    _ = WPFMessageBox.Show(this._dialogTitle, e.Error.Message, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Error);
                    return;
                }

                this.OnFileWorkerCompleted();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                _ = WPFMessageBox.Show(
                    string.Format(Resources.Window_Title_Program, Resources.Extra_CardArchiv),
                    ex.Message,
                    ex.ToString(),
                    WPFMessageBoxButtons.Ok,
                    WPFMessageBoxImage.Error);
            }
            finally
            {
                // The release is repeated in finally so it also happens when showing the message
                // or a subscriber throws.
                if (this._progressBarViewData != null)
                {
                    this._progressBarViewData.Close();
                    this._progressBarViewData = null;
                }

                if (this._progressBar != null)
                {
                    this._progressBar = null;
                }
            }
        }

        /// <summary>
        /// The FileWorker_ProgressChanged.
        /// </summary>
        /// <param name="sender">The sender<see cref="object"/>.</param>
        /// <param name="e">The e<see cref="ProgressChangedEventArgs"/>.</param>
        private void FileWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Reports arriving after the view data was released are dropped.
            if (this._progressBarViewData == null)
            {
                return;
            }

            this._progressBarViewData.CurrentProgress = e.ProgressPercentage;
            // A report without user state keeps the previous status text.
            if (e.UserState != null)
            {
                this._progressBarViewData.StatusText = e.UserState as string;
            }
        }

        /// <summary>
        /// The OnFileWorkerCompleted.
        /// </summary>
        private void OnFileWorkerCompleted()
        {
            // The handler is copied to a local before the null check so an unsubscribe between
            // check and call cannot leave a null delegate.
            FileCopyWorkerWorkerCompletedEventHandler handler = this.FileCopyWorkerCompleted;
            EventArgs args = new EventArgs();
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
