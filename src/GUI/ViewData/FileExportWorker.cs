/*
 * Builds an export archive of the program's data in the background behind a progress window.
 * DoWork stages copies of the card archive, database, download key archive and backup folders
 * under ToExport\ProgramData\ and zips them into Data.zip using the installation code. It then
 * writes a signature file built by IniBuilder from that zip's path and bytes, zips the ToExport
 * folder into TempExport.zip in the data path, and removes the staging folder. The result is true
 * only if that final zip exists. The completion handler reports a false result or an error, then
 * raises FileExportWorkerCompleted unless an exception escaped DoWork.
 */
using System;



using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;

using System.Windows;

using TachiFox.GUI.View;
using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFox.Helpers;

using TachiFoxLib.Models.INI;
using TachiFoxLib.Models;

using WPFControls;

using NLog;
using TachiFoxLib;
using System.Diagnostics;
using TachiFox.Properties;
using TachiFox.Builders.INI;


namespace TachiFox.GUI.ViewData {
    public class FileExportWorker {
        #region Fields
        private ProgressBar _progressBar;
        private ProgressBarViewData _progressBarViewData;
        private BackgroundWorker _fileWorker;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// These names are used inside the export folder, except TempZipFileName, which sits
        /// directly in the data path. The completion handler builds the same path to report a
        /// missing file.
        /// </summary>
        private static string SignatureFileName = "Data_Key.xml";
        private static string DataFileName = "Data.zip";
        private static string TempZipFileName = "TempExport.zip";
        private string _dialogTitle = string.Empty;

        /// <summary>
        /// Raised after a run that no exception escaped, including runs whose result is false.
        /// </summary>
        public event FileExportWorkerCompletedEventHandler FileExportWorkerCompleted;
        public delegate void FileExportWorkerCompletedEventHandler(object sender, EventArgs args);
        #endregion

        #region Constructor
        public FileExportWorker(string dialogTitle) {
            if (_fileWorker == null) {
                _fileWorker = new BackgroundWorker();
                this._fileWorker.WorkerReportsProgress = true;
                _fileWorker.DoWork += new DoWorkEventHandler(FileWorker_DoWork);
                _fileWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(FileWorker_RunWorkerCompleted);
                _fileWorker.ProgressChanged += new ProgressChangedEventHandler(FileWorker_ProgressChanged);
            }
            // Created here so the first RunWorker finds it; after each run the completion handler
            // nulls it and RunWorker builds a new one.
            this._progressBarViewData = new ProgressBarViewData();
            _dialogTitle = dialogTitle;
        }

        #endregion

        #region public methods
        public void RunWorker() {
            // While an export is running, another call only shows a message.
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
                _progressBarViewData.RequestClose += new Action(sw.Close);

                this._progressBar.DataContext = _progressBarViewData;
                sw.MainGrid.Children.Clear();
                sw.MainGrid.Children.Add(this._progressBar);
                sw.MainGrid.VerticalAlignment = VerticalAlignment.Center;
                sw.Height = 100;
                sw.Width = 250;
                sw.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                this._fileWorker.RunWorkerAsync();
                sw.Show();
            }else {
                WPFMessageBox.Show(this._dialogTitle, Resources.MsgProcessIsStillRunning, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Information);
            }
        }
        #endregion

        #region BackgroundWorker Eventhandling
        private void FileWorker_DoWork(object sender, DoWorkEventArgs e) {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (worker == null) {
                return;
            }

            if (TachiFox.Common.Settings.Language == (int)TachiFox.Common.ProgramLanguage.FR) {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
            }

            // The Paths construction, the registry lookup and Activation.Load run outside the try.
            // Their exceptions reach the completion handler as e.Error, which shows them and skips
            // the completed event.
            Paths p = new Paths(Resources.ProgramNameInternal);
            string backupPath = RegistryProvider.GetValueFromHKLMSubKeyEntry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserBackupPath");
            string exportdir = p.DataPath + @"ToExport\";
            string installationCode = string.Empty;
                installationCode = TachiFoxLib.Models.Activation.Load().Installation;
                try {
                    //Verzeichnis komplett löschen falls es schon vorhanden ist
                    if (Directory.Exists(exportdir)) {
                        // Files left from an earlier run would otherwise be zipped again.
                        Directory.Delete(exportdir, true);
                    }
                    //Exportordner anlegen
                    DirectoryInfo exportDirInfo = Directory.CreateDirectory(exportdir);
                    //Elternverzeichnis
                    string parentDir = exportdir + @"ProgramData\";
                    // Progress steps are fixed at 20, 40, 60, 80 and 100, however much data is
                    // copied.
                    worker.ReportProgress(20);
                    // Any exception thrown by these copies lands in the catch below and ends the
                    // run with false.
                    FileManager.DirectoryCopy(p.CardArchivPath, parentDir + @"CardArchiv\", true);
                    FileManager.DirectoryCopy(p.DataBasePath, parentDir + @"DataBase\", true);
                    FileManager.DirectoryCopy(p.DownloadKeyArchivPath, parentDir + @"DownloadKeyArchiv\", true);
                    FileManager.DirectoryCopy(backupPath, parentDir + @"Backup\", true);
                    worker.ReportProgress(40);
                    ZipManager.ZipFilesPass(parentDir, exportdir + DataFileName, installationCode, 5);
                    // The staging folder is zipped first and then deleted, so the outer archive
                    // holds only Data.zip and the signature file.
                    Directory.Delete(parentDir, true);
                    worker.ReportProgress(60);
                    //Sig-File
                    //Ini-Instanzieren
                    byte[] dataBytes = File.ReadAllBytes(exportdir + DataFileName);
                    TachiFoxLib.Models.INI.IniSignature sig =IniBuilder.BuildIniSignature("TachiFoxPro", exportdir + DataFileName,null, dataBytes);
                    sig.FilePath = exportdir + SignatureFileName;
                    sig.WriteToFile();
                    worker.ReportProgress(80);
                    // Written outside exportdir, so deleting the export folder next does not
                    // remove it.
                    ZipManager.ZipFilesPass(exportdir, p.DataPath + TempZipFileName, installationCode, 5);
                    worker.ReportProgress(100);
                    exportDirInfo.Delete(true);
                    // Success is judged only by the outer zip being present after the folder
                    // cleanup.
                    if (!File.Exists(p.DataPath + TempZipFileName)) {
                        e.Result = false;
                        logger.Warn("Zipfile was not created in {0}", p.DataPath + TempZipFileName);
                        return;
                    }
                    logger.Trace("Zipfile created in {0}", p.DataPath + TempZipFileName);
                    e.Result = true;
                } catch (Exception ex) {
                    logger.Error(ex);
                    // Every failure inside the try becomes false, which the completion handler
                    // reports as a missing file.
                    e.Result = false;
                    return;
                }
        }

        private void FileWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            Paths p = new Paths(Resources.ProgramNameInternal);
            try {
                if (this._progressBarViewData != null) {
                    this._progressBarViewData.Close();
                    this._progressBarViewData = null;
                }
                if (this._progressBar != null) {
                    this._progressBar = null;
                }

                // Checked before e.Result, because reading Result while Error is set throws.
                if (e.Error != null) {
                    WPFMessageBox.Show(
                        this._dialogTitle,
                        e.Error.Message,
                        WPFMessageBoxButtons.OK,
                        WPFMessageBoxImage.Error);
                    logger.Error(e.Error);
                    return;
                }
                if (!(bool)e.Result) {
                    WPFMessageBox.Show(
                        Resources.Export,
                        Resources.File_NotFound + ": " + p.DataPath + TempZipFileName,
                        string.Empty,
                        WPFMessageBoxButtons.OK,
                        WPFMessageBoxImage.Exclamation);
                    logger.Info("File {0} not found.", p.DataPath + TempZipFileName);
                }
                // Reached for true and false results alike, so subscribers get the event even when
                // no archive exists.
                this.OnFileWorkerCompleted();
            } catch (Exception ex) {
                logger.Error(ex);

                WPFMessageBox.Show(
                    string.Format(TachiFox.Properties.Resources.Window_Title_Program,TachiFox.Properties.Resources.Extra_CardArchiv),
                    ex.Message,
                    ex.ToString(),
                    WPFMessageBoxButtons.OK,
                    WPFMessageBoxImage.Error);
            } finally {
                // Runs on every path; after the normal cleanup both fields are already null and
                // nothing happens.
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

        private void OnFileWorkerCompleted() {
            // Copied into a local so that a subscriber removed between the null check and the call
            // cannot cause a null reference.
            FileExportWorkerCompletedEventHandler handler = this.FileExportWorkerCompleted;
            EventArgs e = new EventArgs();
            if (handler != null) {
                handler(this, e);
            }
        }
    }
}
