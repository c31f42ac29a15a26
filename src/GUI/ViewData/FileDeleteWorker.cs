/*
 * Deletes a list of files on a BackgroundWorker while a small window shows a progress bar and
 * status text. RunWorker builds the window around the shared ProgressBarViewData and starts the
 * worker. DoWork deletes the files one by one and reports progress, which ProgressChanged copies
 * into the view data. The completion handler closes and drops the view data and the bar, so the
 * next RunWorker call creates fresh ones, and it shows any exception from DoWork in a message box.
 * The IsBusy check keeps each instance to one deletion at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;


using NLog;

using TachiFox.GUI.View;
using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.ViewData.UserControlData;

using WPFControls;


namespace TachiFox.GUI.ViewData {
    public class FileDeleteWorker {

        #region Fields
        private ProgressBar _progressBar;
        private ProgressBarViewData _progressBarViewData;
        private readonly BackgroundWorker _fileWorker;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly string _dialogTitle = string.Empty;
        #endregion

        #region Constructor
        /// <summary>
        /// Handlers are attached once per instance, and the same worker serves every later
        /// RunWorker call.
        /// </summary>
        public FileDeleteWorker(string dialogTitle) {
            if (_fileWorker == null) {
                _fileWorker = new BackgroundWorker();
                this._fileWorker.WorkerReportsProgress = true;
                _fileWorker.DoWork += new DoWorkEventHandler(FileWorker_DoWork);
                _fileWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(FileWorker_RunWorkerCompleted);
                _fileWorker.ProgressChanged += new ProgressChangedEventHandler(FileWorker_ProgressChanged);
            }
            this._progressBarViewData = new ProgressBarViewData();
            _dialogTitle = dialogTitle;
        }
        
        #endregion

        #region public methods
        public void RunWorker(List<string> files) {
            // A call made while a deletion is still running only shows a message; the list is not
            // queued.
            if (!_fileWorker.IsBusy) {

                StandardWindow sw = new StandardWindow();
                sw.Title = this._dialogTitle;
                //Control instanzieren falls nicht vorhanden
                if (this._progressBar == null) {
                    this._progressBar = new ProgressBar();
                }
                //ViewData-Element
                if (this._progressBarViewData == null) {
                    this._progressBarViewData = new ProgressBarViewData();
                }
                _progressBarViewData.Width = 230;
                _progressBarViewData.Height = 15;
                _progressBarViewData.ProgressVisibility = Visibility.Visible;
                _progressBarViewData.CurrentProgress = 0;
                // The window is closed through the view data's RequestClose event, since no field
                // keeps a reference to it.
                _progressBarViewData.RequestClose += new Action(sw.Close);

                this._progressBar.DataContext = _progressBarViewData;
                sw.MainGrid.Children.Clear();
                sw.MainGrid.Children.Add(this._progressBar);
                sw.MainGrid.VerticalAlignment = VerticalAlignment.Center;
                sw.Height = 100;
                sw.Width = 250;
                sw.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                
                this._fileWorker.RunWorkerAsync(files);
                sw.Show();
            } else {
                WPFMessageBox.Show(this._dialogTitle, TachiFox.Properties.Resources.MsgProcessIsStillRunning, 
                                    WPFMessageBoxButtons.OK, WPFMessageBoxImage.Information);
            }
        }
        #endregion

        #region BackgroundWorker Eventhandling
        private static void FileWorker_DoWork(object sender, DoWorkEventArgs e) {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (worker == null) {
                return;
            }

            // DoWork runs on a pool thread. Its UI culture is set here so that the resource
            // strings formatted below come out in French when that language is chosen.
            if (TachiFox.Common.Settings.Language == (int)TachiFox.Common.ProgramLanguage.FR) {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
            }

            var files = e.Argument as List<string>;
            if (files == null) {
                // Exceptions thrown in DoWork reach RunWorkerCompleted as e.Error and are shown
                // there.
                throw new ArgumentNullException("List<string> is null");
            }

            int allCount = files.Count;

            // A failing File.Delete ends the loop, leaves the remaining files in place and
            // surfaces as e.Error.
            for (int i = 0; i < allCount; i++) {
                //Datei löschen
                File.Delete(files[i]);
                //Fortschritt
                int progress = 98 - ((allCount - i) * 98 / allCount);

                // The arithmetic is integer: for 4 files the loop reports 0, 25, 49 and 74, never
                // 98, and 99 comes after the loop. An empty list skips the loop, so no division by
                // zero occurs. i is zero-based, so the first message shows 0 of allCount.
                worker.ReportProgress(progress, string.Format(TachiFox.Properties.Resources.DeleteOldData_Text_DeleteFiles, i, allCount));
                // Each file adds 250 ms, so 40 files take at least ten seconds, plus the 300 ms
                // after the loop.
                Thread.Sleep(250);
            }
            Thread.Sleep(150);
            //Löschen abgeschlossen
            worker.ReportProgress(99, string.Format(TachiFox.Properties.Resources.DeleteOldData_Text_DeletedFiles, allCount, allCount));
            Thread.Sleep(150);
            // The count is stored as the result, but the completion handler does not read it.
            e.Result = allCount;
        }

        private void FileWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            try {
                // Nulling the view data makes late ProgressChanged calls return early. It also
                // lets the next run build a new instance with a single RequestClose subscription.
                if (this._progressBarViewData != null) {
                    this._progressBarViewData.Close();
                    this._progressBarViewData = null;
                }
                if (this._progressBar != null) {
                    this._progressBar = null;
                }

                if (e.Error != null) {
                    WPFMessageBox.Show(
                        this._dialogTitle,
                        e.Error.Message,
                        WPFMessageBoxButtons.OK,
                        WPFMessageBoxImage.Error);
                    return;
                }
            } catch (Exception ex) {
                logger.Error(ex);

                WPFMessageBox.Show(
                    string.Format(TachiFox.Properties.Resources.Window_Title_Program, TachiFox.Properties.Resources.Extra_CardArchiv), 
                    ex.Message, 
                    ex.ToString(), 
                    WPFMessageBoxButtons.OK, 
                    WPFMessageBoxImage.Error);
            } finally {
                // Repeats the cleanup for the case where the try block threw before it; after a
                // normal pass both fields are already null.
                if (this._progressBarViewData != null) {
                    this._progressBarViewData.Close();
                    this._progressBarViewData = null;
                }
                if (this._progressBar != null) {
                    this._progressBar = null;
                }
            }
        }

        private void FileWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            if (this._progressBarViewData == null) return;
            this._progressBarViewData.CurrentProgress = e.ProgressPercentage;
            if (e.UserState != null) {
                this._progressBarViewData.StatusText = e.UserState as string;
            }
        }
        #endregion
    }
}
