/*
 * Works with the removable tacho drive stick: locating and validating it, writing configuration
 * files onto it, and importing its .DDD files on a background worker with a progress window. Stick
 * operations first call TestTachoDrive, which looks the drive up by name, shows failures as
 * message boxes and returns false so callers just stop. ReadAllDriverData creates a fresh worker
 * and progress objects, then RunWorker shows the window and starts it. The worker sorts the files,
 * runs each import on the UI dispatcher and copies files to archive and backup folders; completion
 * closes the progress view, shows a result and raises RunWorkerCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using TachiFoxLib.Models;
using TachiFoxLib.Models.TachoDrive;
using TachiFox.Helpers.TachoDrive;
using WPFControls;
using TachiFox.GUI.View;
using TachiFox.Properties;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFox.Properties.Resx.TFPro;
using Microsoft.Win32;
using System.IO;
using NLog;
using TachiFoxLib;
using TachiFoxLib.OS.IO;

namespace TachiFox.GUI.ViewData
{
    public class TachodriveHelper
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Source of the Paths used to find the configuration files for ConfigureDLStick.
        /// </summary>
        MainViewData _mainViewData;

        /// <summary>
        /// Replaced by each ReadAllDriverData call; RunWorker reads it directly, so RunWorker can
        /// only be called after ReadAllDriverData has created one.
        /// </summary>
        BackgroundWorker worker;

        ProgressBar _progressBar = null;

        /// <summary>
        /// Recreated per import and cleared by the completion handler; ProgressChanged checks this
        /// field for null before touching either progress object.
        /// </summary>
        ProgressBarViewData _progressBarViewData = null;

        public TachodriveHelper(MainViewData mainViewData)
        {
            _mainViewData = mainViewData;
        }

        /// <summary>
        /// Lets the user pick any .CNG file and writes it onto the stick; the stick check
        /// suppresses its success text but keeps its error messages, so a failed check ends here
        /// after the user has seen why.
        /// </summary>
        public void ConfigureChooserDLStick()
        {
            try
            {
                TachiFoxLib.Models.TachoDrive.TachoDrive objDownloadKey = null;

                // The ref argument receives the drive that TestTachoDrive found; it is used only
                // when the check returned true.
                if (!TestTachoDrive(ref objDownloadKey, RemovableDrive.TACHODRIVE_CMD.TD_PROTECT, true))
                {
                    return;
                }

                var fileDialog = new OpenFileDialog() {
                    FileName = "*.CNG",
                    DefaultExt = ".CNG",
                    Filter = "Configuration Files (.CNG)|*.CNG"
                };

                // ShowDialog returns a nullable bool; both false and null end the method without a
                // message.
                if (!fileDialog.ShowDialog().GetValueOrDefault())
                {
                    return;
                }

                var fileName = fileDialog.FileName;

                objDownloadKey.SetConfigurationFileOnStick(fileName);
            }
            catch (Exception exc)
            {
                WPFMessageBox.Show(String.Format(Resources.Window_Title_Program, TFProUIStrings.WinTitleTestDownloadKey),
                                   exc.Message, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
            }
        }

        public void ConfigureDLStick(object parameter)
        {
            // The parameter, for example the string "2" or the int 2, becomes the ConfigFile value
            // 2; this conversion sits outside the try, so a non-numeric parameter throws to the
            // caller instead of showing a message box.
            var config = (ConfigFile)Convert.ToInt32(parameter);

            try
            {
                TachiFoxLib.Models.TachoDrive.TachoDrive objDownloadKey = null;

                if (!TestTachoDrive(ref objDownloadKey, RemovableDrive.TACHODRIVE_CMD.TD_PROTECT, true))
                {
                    return;
                }

                string path = _mainViewData.Paths.DownloadKeyConfigFilesPath;

                // The && makes the second call run only when SetConfigFile returned true; either
                // one returning false ends the method without a message.
                if (!(objDownloadKey.SetConfigFile(path, config) && objDownloadKey.SetConfigSolmeniaFile()))
                {
                    return;
                }

                try
                {
                    // The wait cursor covers the cleanup; the finally restores it even when
                    // cleanup throws, and that exception then reaches the outer catch.
                    Mouse.OverrideCursor = Cursors.Wait;
                    // The cleanup result is only logged; the success message below appears whether
                    // it returned true or false.
                    logger.Info(objDownloadKey.CleanUpForFirstUse() ? "TachoDrive.CleanUpForFirstUse - wurde erfolgreich ausgeführt" : "TachoDrive.CleanUpForFirstUse - wurde NICHT erfolgreich ausgeführt");
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }

                WPFMessageBox.Show(String.Format(Resources.Window_Title_Program, TFProUIStrings.DownloadKey_Config),
                                   TFProUIStrings.DownloadKey_ConfigFileCopied, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Information);
            }
            catch (Exception exc)
            {
                WPFMessageBox.Show(String.Format(Resources.Window_Title_Program, TFProUIStrings.DownloadKey_Config),
                                   exc.Message, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Shows the validation text and any error message; the bool outcome is discarded, so
        /// callers of this overload learn the result only through drive.
        /// </summary>
        public void TestTachoDrive(ref TachiFoxLib.Models.TachoDrive.TachoDrive drive, RemovableDrive.TACHODRIVE_CMD cmd)
        {
            TestTachoDrive(ref drive, cmd, false);
        }

        /// <summary>
        /// Keeps error messages and lets the caller decide whether the validation text is shown.
        /// </summary>
        public bool TestTachoDrive(ref TachiFoxLib.Models.TachoDrive.TachoDrive drive, RemovableDrive.TACHODRIVE_CMD cmd, Boolean doSupressDefaultMsg)
        {
            return TestTachoDrive(ref drive, cmd, doSupressDefaultMsg, false);
        }

        /// <summary>
        /// Returns true whenever lookup and validation throw nothing; the text from
        /// ValidateTachoDrive is only displayed, not checked, so the return value reflects
        /// exceptions alone.
        /// </summary>
        internal bool TestTachoDrive(ref TachiFoxLib.Models.TachoDrive.TachoDrive drive, RemovableDrive.TACHODRIVE_CMD cmd, Boolean doSupressDefaultMsg, Boolean doSupressErrorMsg)
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                string result;

                try
                {
                    // The lookup accepts a stick under any of the three names.
                    drive = TachiFoxLib.Models.TachoDrive.TachoDrive.GetByName("TACHODRIVE", "TD ONE", "TACHODRIVE4");
                }
                catch (ArgumentNullException exc)
                {
                    // An ArgumentNullException from the lookup is logged and replaced by a plain
                    // Exception carrying the not-connected text, which the general catch below
                    // shows as an error box.
                    logger.Error(exc);
                    // Correct missleading message
                    throw new Exception(TFProValidationStrings.DownloadKeyIsNotConnected);
                }
                result = TachoDriveHelper.ValidateTachoDrive(drive, cmd);

                // The cursor is reset before the message so the box is not shown with the wait
                // cursor.
                Mouse.OverrideCursor = null;

                if (!doSupressDefaultMsg)
                {
                    WPFMessageBox.Show(String.Format(Resources.Window_Title_Program, TFProUIStrings.WinTitleTestDownloadKey),
                                       result, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Information);
                }

                return true;
            }
            catch (FileNotFoundException exc)
            {
                // A missing file gets a warning icon and every other exception an error icon; both
                // return false.
                Mouse.OverrideCursor = null;

                if (!doSupressErrorMsg)
                {
                    WPFMessageBox.Show(String.Format(Resources.Window_Title_Program, TFProUIStrings.WinTitleTestDownloadKey),
                                       exc.Message, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Warning);
                }

                return false;
            }
            catch (Exception exc)
            {
                Mouse.OverrideCursor = null;

                if (!doSupressErrorMsg)
                {
                    WPFMessageBox.Show(String.Format(Resources.Window_Title_Program, TFProUIStrings.WinTitleTestDownloadKey),
                                       exc.Message, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
                }

                return false;
            }
            finally
            {
                // Runs on every path, including exceptions thrown by a message box.
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Raised at the end of every import run with the worker's outcome, with this helper as
        /// sender.
        /// </summary>
        public event RunWorkerCompletedEventHandler RunWorkerCompleted;

        /// <summary>
        /// A fresh worker is created on each call, so handlers from earlier runs are not on it.
        /// While an import is still running, RunWorker only tells the user so.
        /// </summary>
        public void ReadAllDriverData(ref TachiFoxLib.Models.TachoDrive.TachoDrive drive)
        {
            if (worker != null && worker.IsBusy)
            {
                // Passing null works here because the busy worker makes RunWorker show only the
                // still-running message.
                RunWorker(null);
                return;
            }

            worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.WorkerSupportsCancellation = true;

            // The drive goes in at index 0, which worker_DoWork reads back by position.
            List<object> args = new List<object>();
            args.Add(drive);

            worker.DoWork += worker_DoWork;
            worker.RunWorkerCompleted += worker_RunWorkerCompleted;
            worker.ProgressChanged += worker_ProgressChanged;

            // New progress objects are needed per run because the previous completion set both to
            // null.
            _progressBarViewData = new ProgressBarViewData();
            _progressBar = new ProgressBar();

            RunWorker(args);
        }

        /// <summary>
        /// Runs on a thread-pool thread; the imports are pushed to the UI thread, so this loop
        /// mainly lists files, reports progress and waits.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (worker != null)
            {
                string userBackupPath = RegistryProvider.GetValueFromHKLMSubKeyEntry(
                                        "SOFTWARE\\Solmenia\\TachiFox\\Pro",
                                        "UserBackupPath");
                // The archive folder is built from the UserStoragePath registry value by
                // concatenation, so that value has to end with a separator.
                string userArchivPath =
                RegistryProvider.GetValueFromHKLMSubKeyEntry(
                "SOFTWARE\\Solmenia\\TachiFox\\Pro",
                "UserStoragePath") + "Data\\" + "DownloadKeyArchiv\\";

                List<object> arguments = e.Argument as List<object>;

                TachiFoxLib.Models.TachoDrive.TachoDrive drive = (TachiFoxLib.Models.TachoDrive.TachoDrive)arguments[0];

                var collFileList = new List<string>();

                // A TACHODRIVE4 stick is searched under DownloadPathCard and any other name under
                // DownloadPathOne, subfolders included; a missing folder leaves the list empty.
                if (drive.DriveName != "TACHODRIVE4") {
                    
                    if (Directory.Exists(drive.DownloadPathOne))
                        collFileList.AddRange(Directory.GetFiles(drive.DownloadPathOne, "*.DDD", SearchOption.AllDirectories).ToList());
                }
                else
                {
                    if (Directory.Exists(drive.DownloadPathCard))
                        collFileList.AddRange(Directory.GetFiles(drive.DownloadPathCard, "*.DDD", SearchOption.AllDirectories).ToList());
                }

                var counter = 1;
                var marksMax = collFileList.Count;

                // With 8 files each is worth 12.5; with no files this divides to infinity, but the
                // loop then never runs and the value is not used.
                var percentPerFile = (double)100 / marksMax;

                // This sorts the driveFiles before importing into database. This is needed because there were errors when importing the files into the database.
                // Bringing them in the correct order prevent this errors.
                foreach (string file in collFileList.OrderByDescending(x => x))
                {
                    // Math.Round rounds halves to even: with 8 files the third reports 37.5 as 38,
                    // the fifth 62.5 as 62, and the eighth reports 100.
                    var progressBarpercentage = Convert.ToInt32(Math.Round(percentPerFile * counter));
                    worker.ReportProgress(progressBarpercentage, file);

                    // Every listed file waits 300 ms here, including those skipped below.
                    System.Threading.Thread.Sleep(300);

                    var fileName = Path.GetFileName(file);
                    var archiveFile = Path.Combine(userArchivPath, fileName);
                    var backupFile = Path.Combine(userBackupPath, fileName);

                    // File names containing C_ are driver-card files and those containing M_ are
                    // vehicle files. Anything else is skipped. A file counts as already imported
                    // when an archive copy exists and the backup copy has the same length; a
                    // missing backup copy makes it count as new, so it is imported and copied.
                    if (file.Contains("C_"))
                    {
                        if (File.Exists(archiveFile) && File.Exists(backupFile))
                        { 
                            var f1 = new FileInfo(file);
                            var f2 = new FileInfo(backupFile);
                            if (f1.Length == f2.Length) continue;
                        }

                        // Invoke blocks this thread until the UI thread has imported the file and
                        // made the copies; an exception there is rethrown on this thread, ends
                        // DoWork and arrives as e.Error.
                        System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => 
                        {
                            MainViewData.HandleImportDDDFile(file);

                            // Copies are made only where none exists, so a backup whose length
                            // differs from the stick file leads to a new import but the old backup
                            // is kept.
                            if (!File.Exists(archiveFile))
                            {
                                File.Copy(file, archiveFile, true);
                            }

                            if (!File.Exists(backupFile))
                            {
                                File.Copy(file, backupFile, true);
                            }
                        }));
                    }
                    else
                    {
                        // Checked only when the name lacks C_, so a name containing both goes to
                        // the driver-card import.
                        if (file.Contains("M_"))
                        {
                            if (File.Exists(archiveFile) && File.Exists(backupFile))
                            {
                                var f1 = new FileInfo(file);
                                var f2 = new FileInfo(backupFile);
                                if (f1.Length == f2.Length) continue;
                            }

                            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => 
                            {
                                MainViewData.HandleImportVehicleDDDFile(file);

                                if (!File.Exists(archiveFile))
                                {
                                    File.Copy(file, archiveFile, true);
                                }

                                if (!File.Exists(backupFile))
                                {
                                    File.Copy(file, backupFile, true);
                                }
                            }));
                        }
                    }

                    // Files skipped by continue do not reach this line, so the next file reports
                    // the same percentage again; files matching neither pattern do advance it.
                    counter++;
                }
            }
        }

        /// <summary>
        /// The percentage goes straight to the control's Value while the status text, the full file
        /// path, goes to the view data.
        /// </summary>
        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (_progressBarViewData != null)
            {
                _progressBar.Value = e.ProgressPercentage;

                if (e.UserState != null)
                {
                    _progressBarViewData.StatusText = e.UserState as String;
                }
            }
        }

        /// <summary>
        /// There is no branch for Cancelled, so every run that ends without an error shows the
        /// success message.
        /// </summary>
        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (_progressBarViewData != null)
                {
                    _progressBarViewData.Close();
                    _progressBarViewData = null;
                }

                if (_progressBar != null)
                {
                    _progressBar = null;
                }

                if (e.Error != null)
                {
                    WPFMessageBox.Show(String.Format(Resources.Window_Title_Program, "Error"), e.Error.Message,
                                       WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
                    return;
                }
                WPFMessageBox.Show(String.Format(Resources.Window_Title_Program, Resources.SuccessTitle),
                                   Resources.Process_Sucessful,
                                   WPFMessageBoxButtons.OK, WPFMessageBoxImage.Information);
            }
            catch (Exception exc)
            {
                logger.Error(exc);

                WPFMessageBox.Show(String.Format(Resources.Window_Title_Program, "Error"), exc.Message, exc.ToString(),
                                   WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
            }
            finally
            {
                // The fields were cleared at the start of the try, so this only does work when
                // Close threw there.
                if (_progressBarViewData != null)
                {
                    _progressBarViewData.Close();
                    _progressBarViewData = null;
                }

                if (_progressBar != null)
                {
                    _progressBar = null;
                }

                // Raised from finally, so listeners hear about every outcome, including errors and
                // exceptions thrown while showing the message. Result throws after an error or a
                // cancel, so it is passed on only after a run that ended normally.
                OnRunWorkerCompleted(e.Error == null && !e.Cancelled ? e.Result : null, e.Error, e.Cancelled);
            }
        }

        /// <summary>
        /// Builds new args carrying the same result, error and cancel flag, with this helper as
        /// sender instead of the worker.
        /// </summary>
        private void OnRunWorkerCompleted(object result, Exception error, Boolean cancelled)
        {
            RunWorkerCompletedEventHandler handler = RunWorkerCompleted;
            RunWorkerCompletedEventArgs e = new RunWorkerCompletedEventArgs(result, error, cancelled);

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The arguments are forwarded to DoWork as e.Argument; a busy worker only gets the
        /// still-running message.
        /// </summary>
        public void RunWorker(List<object> arguments)
        {
            if (!worker.IsBusy)
            {
                StandardWindow progressWindow = new StandardWindow
                {
                    Title = Resources.BackgroundWorker_DDDImport_Title,
                };

                if (_progressBar == null)
                {
                    _progressBar = new ProgressBar();
                }

                if (_progressBarViewData == null)
                {
                    _progressBarViewData = new ProgressBarViewData();
                }

                // The view data, the control and the window all use a width of 250.
                _progressBarViewData.Width = 250;
                _progressBarViewData.Height = 15;
                _progressBarViewData.ProgressVisibility = Visibility.Visible;
                _progressBarViewData.CurrentProgress = 0;
                _progressBarViewData.RequestClose +=
                    (progressWindow.Close);

                _progressBar.DataContext = _progressBarViewData;
                _progressBar.Height = 15;
                _progressBar.Width = 250;

                progressWindow.MainGrid.Children.Clear();
                progressWindow.MainGrid.VerticalAlignment = VerticalAlignment.Center;
                progressWindow.Height = 100;
                progressWindow.Width = 250;
                progressWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                progressWindow.MainGrid.Children.Add(_progressBar);
                progressWindow.InitializeComponent();

                // The worker starts before Show, but its progress and completion events are posted
                // to the UI thread and cannot run before this method returns.
                worker.RunWorkerAsync(arguments);
                progressWindow.Show();
            }
            else
            {
                WPFMessageBox.Show(
                    String.Format(Resources.Window_Title_Program,
                                  Resources.Card_Title_ReadCardData),
                    Resources.MsgProcessIsStillRunning, WPFMessageBoxButtons.OK,
                    WPFMessageBoxImage.Asterisk);
            }
        }
    }
}
