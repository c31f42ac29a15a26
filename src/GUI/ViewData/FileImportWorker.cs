/*
 * Restores saved program data from a password-protected zip container on a background thread while
 * a small progress window is shown. The worker unpacks the container into a ToImport folder under
 * the data path and compares the code of the enclosed signature file with one rebuilt from the
 * inner Data.zip. It then unpacks that archive, copies its Backup, CardArchiv and
 * DownloadKeyArchiv folders into place and moves its database folder. Callers construct the object
 * and then call RunWorker; progress and completion handlers run on the UI thread, close the window
 * and show a message for each kind of failure. FileImportWorkerCompleted is raised only when the
 * database move succeeded.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using NLog;
using TachiFox.Builders.INI;
using TachiFox.GUI.View;
using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFox.Helpers;
using TachiFox.Helpers.Database;
using TachiFox.Properties;
using TachiFoxLib;
using TachiFoxLib.Models;
using TachiFoxLib.Models.INI;
using TachiFoxLib.Models.SQL;
using TachiFoxLib.Models.TachoDrive;
using WPFControls;
using ProgressBar = TachiFox.GUI.View.UserControls.ProgressBar;

namespace TachiFox.GUI.ViewData
{
    class FileImportWorker
    {
        #region private	fields

        private static Logger logger = LogManager.GetCurrentClassLogger();

        private string FinalFileName = String.Empty;

        /// <summary>
        /// Created lazily in RunWorker and set to null once a run finishes, so a later RunWorker on
        /// the same instance builds a new control.
        /// </summary>
        private ProgressBar _progressBar = null;

        /// <summary>
        /// Drives the progress control and, through its RequestClose subscription, the window; it
        /// is null after completion, which ProgressChanged checks before updating.
        /// </summary>
        private ProgressBarViewData _progressBarViewData = null;

        private string _dialogTitle = String.Empty;

        /// <summary>
        /// Path of the outer zip container that FileWorker_DoWork unpacks first.
        /// </summary>
        private string _importPath = String.Empty;

        private BackgroundWorker _fileWorker = null;

        /// <summary>
        /// File names expected at the top of the unpacked container: the signature file and the
        /// inner archive whose content it signs.
        /// </summary>
        private static string SignatureFileName = "Data_Key.xml";
        private static string DataFileName = "Data.zip";

        #endregion

        #region private	properties
        #endregion

        #region public	delegates

        public delegate void FileImportWorkerCompletedEventHandler(object sender, EventArgs args);

        #endregion

        #region public	events

        /// <summary>
        /// Raised from the completion handler only when DoWork set Result to true; errors, cancels
        /// and a false result end with a message box instead.
        /// </summary>
        public event FileImportWorkerCompletedEventHandler FileImportWorkerCompleted;

        #endregion

        #region ctor

        /// <summary>
        /// Only stores the title and path and wires the worker; nothing starts until RunWorker is
        /// called.
        /// </summary>
        public FileImportWorker(string dialogTitle, string pathToImportFile)
        {
            if (_fileWorker == null)
            {
                _fileWorker = new BackgroundWorker();
                _fileWorker.WorkerReportsProgress = true;
                _fileWorker.WorkerSupportsCancellation = true;
                // Handlers are added once per instance, so repeated RunWorker calls on one
                // instance do not add duplicate handlers.
                _fileWorker.DoWork += FileWorker_DoWork;
                _fileWorker.RunWorkerCompleted += FileWorker_RunWorkerCompleted;
                _fileWorker.ProgressChanged += FileWorker_ProgressChanged;
            }

            _progressBarViewData = new ProgressBarViewData();
            _dialogTitle = dialogTitle;
            _importPath = pathToImportFile;
        }

        #endregion	

        #region public	properties
        #endregion

        #region public	methods

        /// <summary>
        /// Builds a new progress window for each run while the worker is idle; a second call during
        /// a run only shows the still-running message.
        /// </summary>
        public void RunWorker()
        {
            if (!_fileWorker.IsBusy)
            {
                StandardWindow progressWindow = new StandardWindow();
                progressWindow.Title = _dialogTitle;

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
                // The window is not kept in a field; it is reached later only through this
                // RequestClose subscription on the view data.
                _progressBarViewData.RequestClose +=
                    (progressWindow.Close);

                _progressBar.DataContext = _progressBarViewData;
                progressWindow.MainGrid.Children.Clear();
                progressWindow.MainGrid.Children.Add(_progressBar);

                progressWindow.MainGrid.VerticalAlignment = VerticalAlignment.Center;
                progressWindow.Height = 100;
                progressWindow.Width = 250;
                progressWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                // The worker starts before Show, but its progress and completion events are posted
                // to the UI thread, so none of them can run until this method returns and the
                // window is shown.
                _fileWorker.RunWorkerAsync();
                progressWindow.Show();
            }
            else
            {
                WPFMessageBox.Show(_dialogTitle, Resources.MsgProcessIsStillRunning, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Asterisk);
            }
        }

        #endregion

        #region private	methods

        /// <summary>
        /// Runs on a thread-pool thread, so it touches no UI objects and reports only percentages;
        /// its outcome goes back through e.Result or e.Cancel.
        /// </summary>
        private void FileWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            if (worker != null)
            {
                // Sets French for resource lookups made on this worker thread when the language
                // setting asks for it.
                if (Common.Settings.Language == (int)Common.Settings.LanguageType.FR)
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
                }

            var paths = new Paths(Resources.ProgramNameInternal);
            // Target of the Backup folder copy below, read from a registry value rather than
            // derived from the data path.
            string backupPath = RegistryProvider.GetValueFromHKLMSubKeyEntry(
            "SOFTWARE\\Solmenia\\TachiFox\\Pro",
            "UserBackupPath");
            // Built by plain concatenation, so DataPath has to end with a path separator for this
            // folder to sit inside it.
            string tempPath = paths.DataPath + "ToImport\\";
            string zipPass = string.Empty;

            // The same password opens both the outer container and the inner Data.zip.
            zipPass = Activation.Load().Installation;

                try
                {
                    // Progress steps 20, 40, 60, 80, 90, 95 and 100 mark the stages; they are
                    // fixed values, not measured work.
                    worker.ReportProgress(20);
                    // A folder left by an earlier import is removed first, as the export does.
                    if (Directory.Exists(tempPath)) Directory.Delete(tempPath, true);
                    // A wrong password or damaged container throws here and ends in the catch
                    // below.
                    ZipManager.UnZipFilesPass(_importPath, tempPath, zipPass, false);
                    logger.Trace("Unzip the Zip-Container");
                    worker.ReportProgress(40);

                    // read Signature file
                    IniSignature iniSigFromFile = IniSignature.ReadFromFile(tempPath + SignatureFileName);

                    // create the real signature info
                    byte[] xmlData = File.ReadAllBytes(tempPath + DataFileName);
                    string info = "TachiFoxPro";

                    // Rebuilds a signature from the inner archive's path and bytes with the same
                    // info text; only Info.Code of the two signatures is compared below.
                    IniSignature iniSigCreated = IniBuilder.BuildIniSignature(
                        info,
                        tempPath + DataFileName,
                        null,
                        xmlData);

                    iniSigCreated.FilePath = tempPath + SignatureFileName;

                    // validate signature
                    if (iniSigFromFile.Info.Code != iniSigCreated.Info.Code)
                    {
                        // Setting Cancel makes RunWorkerCompleted see Cancelled and show the
                        // signature message; the ToImport folder stays until the next import
                        // deletes it first.
                        e.Cancel = true;
                        logger.Warn("Inner Zip file has been altered. Abort.");
                        return;
                    }

                    worker.ReportProgress(60);
                    // The inner archive is unpacked only after the codes matched, into a Data
                    // subfolder of ToImport.
                    ZipManager.UnZipFilesPass(tempPath + DataFileName, tempPath + "Data\\", zipPass, false);
                    logger.Trace("Unzipping inner file Data.zip successful");

                    // From here tempPath points at the unpacked data, and the Backup, CardArchiv,
                    // DownloadKeyArchiv and DataBase folder names below are relative to it.
                    tempPath = tempPath + "Data\\";

                    string dataPath = paths.DataPath;

                    worker.ReportProgress(80);
                    FileManager.DirectoryCopy(
                        tempPath + "Backup\\",
                        backupPath,
                        true);
                    logger.Trace("Backup folder moved with success.");

                    FileManager.DirectoryCopy(
                        tempPath + "CardArchiv\\",
                        dataPath + "CardArchiv\\",
                        true);
                    logger.Trace("CardArchiv Folder moved with success.");

                    FileManager.DirectoryCopy(
                        tempPath + "DownloadKeyArchiv\\",
                        dataPath + "DownloadKeyArchiv\\",
                        true);
                    logger.Trace("DownloadkeyArchiv Folder moved with success");

                    worker.ReportProgress(90);

                    string oldPath = tempPath + "DataBase\\";
                    string newPath = dataPath + "DataBase\\";

                    worker.ReportProgress(95);
                    // A false return is reported by the completion handler as an unsupported
                    // database version and leaves the ToImport folder in place.
                    var successful = DataBaseManager.MoveDataBase(oldPath, newPath);

                    if (successful)
                    {
                        // Compaction runs only after a successful move.
                        OleIO.CompactAccessDB();
                        worker.ReportProgress(100);

                        // Cleanup import directory
                        Directory.Delete(paths.DataPath + "ToImport", true);

                        e.Result = true;
                        logger.Info("Import succeeded");
                    }
                    else
                    {
                        e.Result = false;
                        logger.Info("Database could not be moved");
                    }
                }
                catch (Exception exc)
                {
                    logger.Error(exc);

                    // Any exception in the steps above becomes a cancel rather than e.Error, so
                    // the completion handler shows the same signature-not-valid message as a code
                    // mismatch.
                    e.Cancel = true;
                }
                finally
                {
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread after DoWork ends; the progress view is closed first so the window
        /// goes away on every outcome.
        /// </summary>
        private void FileWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            var paths = new Paths(Resources.ProgramNameInternal);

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

                // Error is set only when DoWork throws outside its own try, for example while
                // reading the paths, the registry value or the activation data.
                if (e.Error != null)
                {
                    WPFMessageBox.Show(_dialogTitle, e.Error.Message, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
                    logger.Error(e.Error);
                    return;
                }                
                else if (e.Cancelled)
                {
                    WPFMessageBox.Show(Resources.ImportDbData_Title,
                                       Resources.Import_SignatureNotValid,
                                       string.Empty,
                                       WPFMessageBoxButtons.OK,
                                       WPFMessageBoxImage.Warning);
                    logger.Trace("Import signature not valid");
                    return;
                }
                else if (!(Boolean)e.Result)
                {
                    WPFMessageBox.Show(Resources.ImportDbData_Title,
                                       Resources.DBVersionNotSupported,
                                       string.Empty,
                                       WPFMessageBoxButtons.OK,
                                       WPFMessageBoxImage.Warning);
                    logger.Trace("DB Version not supported");
                    return;
                }                

                OnFileWorkerCompleted();
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                WPFMessageBox.Show(
                    String.Format(Resources.Window_Title_Program, Resources.Extra_CardArchiv),
                    exc.Message, exc.ToString(),
                    WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
            }
            finally
            {
                // The fields were already cleared at the start of the try, so this only does work
                // when Close threw there.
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

        /// <summary>
        /// The null check skips updates once the completion handler has cleared the view data;
        /// DoWork passes no user state, so StatusText is left as it was.
        /// </summary>
        private void FileWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (_progressBarViewData != null)
            {
                _progressBarViewData.CurrentProgress = e.ProgressPercentage;

                if (e.UserState != null)
                {
                    _progressBarViewData.StatusText = e.UserState as String;
                }
            }
        }

        private void OnFileWorkerCompleted()
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null reference.
            FileImportWorkerCompletedEventHandler handler = FileImportWorkerCompleted;
            EventArgs e = new EventArgs();

            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion
    }
}
