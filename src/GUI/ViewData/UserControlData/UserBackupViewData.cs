/*
 * Lets the user choose the folder for user data backups. BackupPath reads and writes
 * UserStoragePath on the supplied Paths object itself, so edits change that object. Validation is
 * delegated to Paths through IDataErrorInfo, and each validation query asks WPF to re-evaluate
 * commands, so Save follows Paths.IsValid. Save turns a mapped-drive path into its UNC form,
 * checks write access, writes the path to the registry and closes. ChoosePath fills the path from
 * a folder browser, and Cancel clears it after confirmation.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using NLog;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Directory;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData
{
    public class UserBackupViewData : BaseViewData, IDataErrorInfo {

        # region Felder

        RelayCommand _chooseCommand;
        RelayCommand _cancelCommand;
        RelayCommand _saveCommand;
        /// <summary>
        /// The caller's Paths instance: every change made here is visible to the caller after the
        /// dialog closes.
        /// </summary>
        private readonly Paths _paths;
        
        # endregion

        # region Kostruktoren

        public UserBackupViewData(Paths paths) {
            if (paths == null) {
                throw new ArgumentNullException("paths");
            }
            _paths = paths;
        }

        # endregion

        # region Eigenschaften - Private - Ungerichtet
        
        /// <summary>
        /// Window title shared by every message box this class shows.
        /// </summary>
        static string Title {
            get { return String.Format(Properties.Resources.Window_Title_Program, Properties.Resx.TFPro.TFProUIStrings.BackupPath_Title); }
        }

        # endregion

        # region Eigenschaften - Public - Gerichtet
        
        public string BackupPath {
            get { return _paths.UserStoragePath; }
            set {
                if (_paths.UserStoragePath == value) {
                    return;
                }
                _paths.UserStoragePath = value; 
                OnPropertyChanged("BackupPath");
            }
        }

        # endregion

        # region Eigenschaften - Public - Ungerichtet

        public bool CanSave {
            get { return _paths.IsValid; }
        }

        public ICommand SaveCommand {
            get {
                // Created once on first access. CanSave re-reads Paths.IsValid whenever WPF
                // requeries commands.
                return _saveCommand ?? (_saveCommand = new RelayCommand((param) => Save(), (param) => CanSave));
            }
        }

        public ICommand CancelCommand {
            get {
                return _cancelCommand ?? (_cancelCommand = new RelayCommand((param) => Cancel()));
            }
        }

        public ICommand ChooseCommand {
            get {
                return _chooseCommand ?? (_chooseCommand = new RelayCommand((param) => ChoosePath()));
            }
        }

        # endregion

        # region Methoden - Privat - Ungerichtet

        void Save() {
            try {
                // A path on a mapped drive is converted to its UNC form. If that directory does
                // not exist, Save returns silently and the dialog stays open.
                if (_paths.HasMappedDrive) {
                    String uncDirPath = BaseDirectory.GetUniversalName(BackupPath);
                    if (!Directory.Exists(uncDirPath)) {
                        Mouse.OverrideCursor = null;
                        return;
                    }
                    // Goes through the setter, so Paths receives the UNC form and the binding is
                    // notified.
                    BackupPath = uncDirPath;
                }

                // check write permission for path for current user
                bool access = BaseDirectory.IsWriteAccess(BackupPath);
                // Without write access, the user is warned and the dialog stays open for another
                // choice.
                if (!access) {
                    Mouse.OverrideCursor = null;
                    WPFMessageBox.Show(Title, Properties.Resx.TFPro.TFProUIStrings.BackupPath_Title,
                        Properties.Resources.Path_NoWriteAccess,
                        WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);

                    return;
                }


                // save TachiFox USER DATA dir to registry
                bool resultReg = Paths.SavePathToRegistry("SOFTWARE\\Solmenia\\TachiFox\\Pro", "UserBackupPath", BackupPath);
                // A failed registry write only shows a warning. The dialog still closes, and the
                // path stays set on Paths.
                if (!resultReg) {
                    WPFMessageBox.Show(Title, Properties.Resources.MsgRegistrySaveFailed, 
                        WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);
                }
                else {
                    logger.Info("Backup-Path: {0} saved to registry.", BackupPath);
                }
                // close
                Close();

            } catch (Exception ex) {
                // Any exception is shown with its full text and logged, and the dialog stays open.
                WPFMessageBox.Show(Title, ex.Message, ex.ToString(),
                    WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);
                logger.Error(ex);
            }
        }

        void Cancel() {
            WPFMessageBoxResult msgResult = WPFMessageBox.Show(Title,
                Properties.Resources.MsgCancel,
                WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question);

            // Answering No keeps the dialog open with the path unchanged.
            if (msgResult != WPFMessageBoxResult.Yes) 
            {
                return;
            }

            logger.Info("Cancellation of Userdata path selection. Process terminated by user.");
            // Clears the path on Paths itself, so the caller sees an empty UserStoragePath after a
            // confirmed cancel.
            BackupPath = string.Empty;
            Close();
        }

        void ChoosePath() {
            try {
                var fbd = new System.Windows.Forms.FolderBrowserDialog();
                fbd.RootFolder = Environment.SpecialFolder.MyComputer;
                fbd.SelectedPath = BackupPath;
                fbd.ShowNewFolderButton = false;
                fbd.Description = Properties.Resx.TFPro.TFProUIStrings.BackupPath_Info;
                // The result is not checked. On cancel, SelectedPath keeps the value preloaded
                // from BackupPath, so the setter sees no change.
                fbd.ShowDialog();

                BackupPath = fbd.SelectedPath;

            } catch (Exception ex) {
                WPFMessageBox.Show(Title, ex.Message, ex.ToString(),
                    WPFMessageBoxButtons.Ok, WPFMessageBoxImage.Warning);
                logger.Error(ex);
            }
        }

        # endregion

        # region Events - Interface

        string IDataErrorInfo.Error {
            get { return ((IDataErrorInfo)_paths).Error; }
        }

        string IDataErrorInfo.this[string propertyName] {
            get {
                // Each validation query also triggers InvalidateRequerySuggested, so SaveCommand
                // re-checks CanSave whenever the bound path is validated.
                string dataError = ((IDataErrorInfo)_paths)[propertyName];
                // invoke CommandManager for to revalidate
                CommandManager.InvalidateRequerySuggested();
                return dataError;
            }
        }

        # endregion

        # region Felder

        /// <summary>
        /// Static, so all instances share one logger named after this class.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        # endregion
    }
}
