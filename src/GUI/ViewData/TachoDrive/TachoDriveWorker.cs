/*
 * Reads the DDD files chosen for each vehicle on a BackgroundWorker while a modal progress window
 * is shown, and keeps copies of them in an archive folder and, when it exists, a backup folder.
 * RunReadData builds the window, starts the worker and blocks in ShowDialog. DoRead walks the
 * vehicles and their files and reports progress text, then compacts the database and sweeps
 * further DDD files into both folders. ProgressChanged and the completed handler share the
 * progress view data with RunReadData; the completed handler drops it and re-raises the outcome
 * through this class's own RunWorkerCompleted event. BackupPath and ArchivPath must be set before
 * a run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using WPFControls;

using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.View;
using TachiFox.GUI.ViewData.List;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFoxLib.Models;
using TachiFoxLib.Models.SQL;
using TachiFoxLib.Models.TachoDrive;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;
using NLog;

namespace TachiFox.GUI.ViewData.TachoDrive
{
    /// <summary>
    /// Files read with TachoDrive are processed and copied into the backup folder and the archive folder, together with the driver card files.
    /// </summary>
    internal class TachoDriveWorker
    {
        private static Logger logger = LogManager.GetCurrentClassLogger(); 
        /// <summary>
        /// A single worker per instance, so a second RunReadData call while it is busy only shows a
        /// message.
        /// </summary>
        private readonly BackgroundWorker _readDataWorker;
        private readonly string _winTitle = Properties.Resx.TFPro.TFProUIStrings.DownloadKey_ReadData;
        private ProgressBar _progressBar;
        /// <summary>
        /// Created in the constructor, cleared by the completed handler and recreated by
        /// RunReadData, so each later run starts from a fresh object.
        /// </summary>
        private ProgressBarViewData _progressBarViewData;
       
        #region Serializer Events

        /// <summary>
        /// Raised once per run after the window has been torn down, carrying the worker's result,
        /// error and cancel flag.
        /// </summary>
        public event RunWorkerCompletedEventHandler RunWorkerCompleted;

        #endregion

        public TachoDriveWorker()
        {
            if (_readDataWorker == null)
            {
                _readDataWorker = new BackgroundWorker() { WorkerReportsProgress = true };
                _readDataWorker.DoWork += TachoDriveWorker_DoRead;
                _readDataWorker.RunWorkerCompleted += TachoDriveWorker_RunWorkerCompleted;
                _readDataWorker.ProgressChanged += TachoDriveWorker_ProgressChanged;
            }

            _progressBarViewData = new ProgressBarViewData();
            
        }

        /// <summary>
        /// Joined to file names by plain concatenation, so the path has to end with a directory
        /// separator. If the folder does not exist, backups are skipped rather than the folder
        /// being created.
        /// </summary>
        public string BackupPath { get; set; }

        /// <summary>
        /// Also joined by concatenation, so it too needs a trailing separator; unlike BackupPath,
        /// this folder is created when missing.
        /// </summary>
        public string ArchivPath { get; set; }    

        internal void RunReadData(List<CbxVehicleListItem> items)
        {
            try
            {
                if (!_readDataWorker.IsBusy)
                {
                    StandardWindow dlg = new StandardWindow()
                    {
                        Title = _winTitle,
                    };

                    if (_progressBar == null)
                    {
                        _progressBar = new ProgressBar();         
                    }

                    if (_progressBarViewData == null)
                    {
                        _progressBarViewData = new ProgressBarViewData();
                    }

                    _progressBarViewData.Width = 430;           
                    _progressBarViewData.Height = 15;           
                    _progressBarViewData.ProgressVisibility = Visibility.Visible;
                    _progressBarViewData.CurrentProgress = 0;
                    // This wiring connects the view data's close request to the modal window; the
                    // completed handler calls Close on the view data when the run ends.
                    _progressBarViewData.RequestClose += dlg.Close;
                    _progressBar.DataContext = _progressBarViewData;

                    dlg.MainGrid.Children.Clear();
                    dlg.MainGrid.Children.Add(_progressBar);
                    dlg.MainGrid.VerticalAlignment = VerticalAlignment.Center;
                    dlg.Height = 150;
                    dlg.Width = 450;
                    dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                    // The worker has to start before ShowDialog, which blocks this method until
                    // the window is closed.
                    _readDataWorker.RunWorkerAsync(items);      
                    dlg.ShowDialog();
                }
                else
                {
                   WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, _winTitle), Properties.Resources.MsgProcessIsStillRunning, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                // Failures while setting up the window are shown in a message instead of
                // propagating.
                WPFMessageBox.Show(ex.Message, _winTitle, Properties.Resources.MsgProcessIsStillRunning, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Information);
            }
        }

        private void TachoDriveWorker_DoRead(object sender, DoWorkEventArgs e)
        {
            try
            {
                BackgroundWorker worker = sender as BackgroundWorker;

                List<CbxVehicleListItem> items = e.Argument as List<CbxVehicleListItem>;
                // A wrong argument type makes the run end without an error, so the completed
                // handler still reports success.
                if (worker == null || items == null) return;

                if (Common.Settings.Language == (int)Common.ProgramLanguage.FR)
                {
                    // Only the UI culture of the worker thread is changed, so resource texts in
                    // the progress messages come out in French; number and date formatting keep
                    // the thread's culture.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
                }

                VIN vIN;
                string src = string.Empty; string trg = string.Empty;
                VehicleUnitData dta = null;          
                for (int i = 0; i < items.Count; i++)
                {
                    // IsActive follows StateID: the default -1 and IDs up to 1 count as active,
                    // and 2 and above as inactive.
                    vIN = new VIN() { BeginDate = items[i].SelectedStartDate, 
                                      EndDate = items[i].SelectedEndDate,   
                                      Alias = items[i].Alias,               
                                      State = (VIN.StateOfVehicle)items[i].StateID,        
                                      IsActive = (items[i].StateID <= 1) ? true : false };  
                  
                    // DDDFilenames must be set for every item; the loop reads its Count directly.
                    for (int j = 0; j < items[i].DDDFilenames.Count; j++)
                    {
                         
                        //==> FileName vom Auto
                        src = items[i].DDDFilenames[j];

                        // show progress
                        string msg = string.Format(Properties.Resources.Step_Counter, i + 1, items.Count)
                                        + Environment.NewLine + string.Format(Properties.Resx.TFPro.TFProUIStrings.FileProgressInfo, j+1, items[i].DDDFilenames.Count) 
                                        + Environment.NewLine + string.Format(Properties.Resx.TFPro.TFProUIStrings.VehicleProgressInfo, items[i].RegistrationNumber);

                        // The percentage stays 0 for every file and only the text advances. With
                        // i=1 and j=0, the placeholders receive 2 of 3 vehicles and 1 of 4 files
                        // for the second vehicle's first file.
                        worker.ReportProgress(0, msg);

                        //==> Zielpfad Archiv
                        trg = ArchivPath  + Path.GetFileName(src);
 
                        // The size check runs only when the archive folder already existed; a
                        // folder just created cannot hold an earlier copy.
                        if (!Directory.Exists(ArchivPath)) 
                        {
                            Directory.CreateDirectory(ArchivPath);
                        }
                        else
                        {
                            if (File.Exists(trg))           // Datei schon da?...dann skip
                            {
                                FileInfo f = new FileInfo(src);
                                FileInfo fi = new FileInfo(trg);
                                // An archived file of the same length counts as already read, and
                                // continue skips both the processing and the copies for it. A
                                // different length reprocesses the file and, since the archive
                                // copy exists, copies it only to the backup.
                                if (f.Length == fi.Length)
                                {
                                    continue;
                                }
                            }
                         }

                        //==> Vehicle Unit data einlesen
                        DDDDataSource dataSource = new DDDDataSource();
                        dataSource.SetSourceFile(src);
                        dataSource.SaveProgressChanged += TachoDriveWorker_ProgressChanged;
                        dta = new VehicleUnitData() { VIN = vIN }; // Mit angeben damit, die Personalien, aber auch die VIN da sind!!!
       

                        // Info is set only when processing succeeds; the file is copied either
                        // way.
                        if (dataSource.ProcessSourceFile(dta, false))
                        {
                            dta.Info = new Info()
                            {
                                source = src                                      
                            };
                        }
                        // Kopiere die Datei
                        trg = Path.GetFileName(src);
                        trg = ArchivPath + trg;
                        if (!File.Exists(trg))
                        {
                            // Overwrite is requested, but the Exists test above means an existing
                            // archive file is never replaced.
                            File.Copy(src, trg, true);
                        }

                        // zum BackupPath
                        trg = Path.GetFileName(src);
                        trg = BackupPath + trg;
                        // The backup folder is never created here; without it the backup copy is
                        // skipped.
                        if (Directory.Exists(BackupPath))
                        {
                            if (!File.Exists(trg))
                            {
                                File.Copy(src, trg, true);
                            }
                        }
                    }
                }   // data file   

                // komprimieren

                worker.ReportProgress(98, Properties.Resources.Database_CompactDb);
            
                // Compaction runs once, after every file has been processed, not once per vehicle.
                OleIO.CompactAccessDB();
                Thread.Sleep(1000);

            
                // BackUp/Archivpfad dateien nachparsen....

                if (items.Count > 0 && items[0].DDDFilenames.Count > 0) 
                { 
                    // Only the folder of the first vehicle's first file is swept.
                    string activeUnitPath = Path.GetDirectoryName(items[0].DDDFilenames[0]);           // Die letzte Datei ist ggf. gerade gelesen worden

                    if (Directory.Exists(activeUnitPath))
                    {
                        // Every DDD file there that is missing from the backup or the archive is
                        // copied, including files not chosen for reading; none of them are
                        // processed.
                        string[] files = Directory.GetFiles(activeUnitPath, "*.DDD");
                        if (files != null && files.Length > 0)
                        {
                            worker.ReportProgress(98, "Backup...");
                            foreach (var item in files)
                            {
                                string Bkp = BackupPath + Path.GetFileName(item);
                                string Archiv = ArchivPath + Path.GetFileName(item);
                                // As above, a backup copy needs the backup folder.
                                if (Directory.Exists(BackupPath) && !File.Exists(Bkp))
                                {
                                    File.Copy(item, Bkp, true);
                                }
                                if (!File.Exists(Archiv))
                                {
                                    File.Copy(item, Archiv, true);
                                }
                            }
                        }
                    }
                }

                if (!Directory.Exists(ArchivPath)) // Wegen LastDriver benoetigt
                {
                    Directory.CreateDirectory(ArchivPath);
                }
                // Directory.GetFiles throws when the folder is missing, which is why it is created
                // just above; the pattern picks the archived files whose names start with C_.
                string[] fileList = Directory.GetFiles(ArchivPath, "C_*.DDD");      // Lebenszeitkarten
                if (fileList != null && fileList.Length > 0) 
                {
                    foreach (var item in fileList)
                    {
                        string Bkp = BackupPath + Path.GetFileName(item);
                        string Archiv = ArchivPath + Path.GetFileName(item);
                        // These files come from ArchivPath itself, so with a trailing separator
                        // the archive test finds each one present and only missing backup copies
                        // are made.
                        if (Directory.Exists(BackupPath) && !File.Exists(Bkp))
                        {
                            File.Copy(item, Bkp, true);
                        }
                        if (!File.Exists(Archiv))
                        {
                            File.Copy(item, Archiv, true);
                        }
                    }
                }

                // No state text is passed, so the last status text stays on screen at 100 percent.
                worker.ReportProgress(100);
                Thread.Sleep(500);
            }
            catch (Exception ex)
            {
                Debug.Print(ex.ToString());
                // Handed on to the completed handler as e.Error.
                throw;
            }
          }

        private void TachoDriveWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                try
                {
                    if (_progressBarViewData != null)
                    {
                        // RunReadData wired this view data's RequestClose to the window's Close.
                        // Clearing both fields makes the next run build fresh ones and stops later
                        // progress reports from touching this one.
                        _progressBarViewData.Close();
                        _progressBarViewData = null;
                    }
                    if (_progressBar != null)
                    {
                        _progressBar = null;
                    }

                    // An error of DoRead is shown instead of the success message.
                    if (e.Error != null)
                    {
                        // On the error path, return still runs the finally block, so the event is
                        // raised in this case too.
                        WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, _winTitle), e.Error.Message, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Error);
                        return;
                    }

                    WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, _winTitle), Properties.Resources.Process_Sucessful, WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Ok);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    // Failures of the message boxes themselves are logged and shown, and the
                    // finally block still runs.
                    WPFMessageBox.Show(string.Format(Properties.Resources.Window_Title_Program, _winTitle), ex.Message, ex.ToString(), WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Error);
                }
            }
            finally
            {
                // Repeats the cleanup in case the inner block threw before reaching it; when that
                // cleanup already ran, both fields are null and nothing happens.
                if (_progressBarViewData != null)
                {
                    _progressBarViewData.Close();
                    _progressBarViewData = null;
                }
                if (_progressBar != null)
                {
                    _progressBar = null;
                }
                // Result throws after an error or a cancel.
                OnRunWorkerCompleted(e.Error == null && !e.Cancelled ? e.Result : null, e.Error, e.Cancelled);
            }
        }

        private void TachoDriveWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // The field is null between runs, after the completed handler has cleared it; reports
            // then change nothing.
            if (_progressBarViewData != null)
            {
                _progressBarViewData.CurrentProgress = e.ProgressPercentage;
                if (e.UserState != null)
                {
                    // A non-string state gives null through as, which blanks the text.
                    _progressBarViewData.StatusText = e.UserState as string;
                }
            }
        }

        private void OnRunWorkerCompleted(Object result, System.Exception error, Boolean cancelled)
        {
            // Copying the delegate first means a handler removed between the null test and the
            // call cannot cause a null invocation.
            RunWorkerCompletedEventHandler handler = RunWorkerCompleted;
            RunWorkerCompletedEventArgs e = new RunWorkerCompletedEventArgs(result, error, cancelled);

            if (handler != null)
                handler(this, e);
        }    
    }
}
