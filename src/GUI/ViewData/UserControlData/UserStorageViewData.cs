/*
 * Edits the folder where user data is kept. The view binds to UserStoragePath, whose value lives
 * in the Paths object passed in, and Paths also supplies the validation this class forwards
 * through IDataErrorInfo. Save is enabled only while Paths is valid: it resolves mapped drives,
 * checks write access and writes the path to the registry. If the chosen folder differs from the
 * default storage, Save also copies the Data folder across before closing the view. Choose opens a
 * folder picker, and Cancel asks for confirmation before closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using TachiFoxLib.Models;
using System.Windows;
using System.ComponentModel;
using NLog;
using TachiFox.Properties;
using WPFControls;
using TachiFoxLib;

using System.IO;

namespace TachiFox.GUI.ViewData.UserControlData
{
    public class UserStorageViewData : BaseViewData, IDataErrorInfo
    {   
        //Constructor
        public UserStorageViewData(Paths paths)
        {
            if (null == paths)
            {
                // Every member reads through _paths, so a null value is refused up front.
                throw new ArgumentNullException("paths");
            }

            _paths = paths;
        }

        private readonly Paths _paths;


        //Properties
        private static string Title
        {
            get { return String.Format(Properties.Resources.Window_Title_Program, Properties.Resources.UserStorage_Title); }
        }

        public string UserStoragePath
        {
            get { return _paths.UserStoragePath;}
            set
            {
                // An equal value returns before notifying, so picking the same folder again raises
                // no change.
                if (_paths.UserStoragePath == value)
                {
                    return;
                }

                _paths.UserStoragePath = value;
                OnPropertyChanged("UserStoragePath");
            }
        }

        public bool CanSave
        {
            get 
            {
                // Used as the Save command's CanExecute, so the button follows the validity
                // reported by Paths.
                if (_paths.IsValid)
                {
                    return true;
                }

                return false;
            }
        }

        #region Commands
        private RelayCommand _chooseCommand;
        public ICommand ChooseCommand
        {
            get
            {
                // Each command is created on first read and reused after that.
                if (null == _chooseCommand)
                {
                    return _chooseCommand = new RelayCommand(param => ChooseUserStoragePath());
                }
                return _chooseCommand;
            }
        }

        private RelayCommand _cancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (null == _cancelCommand)
                {
                    return _cancelCommand = new RelayCommand(param => Cancel());
                }
                return _cancelCommand;
            }
        }

        private RelayCommand _saveCommand;
        public ICommand SaveCommand
        {
            get
            {
                if (null == _saveCommand)
                {
                    return _saveCommand = new RelayCommand(param => Save(), param => CanSave);
                }
                return _saveCommand;
            }
        }
        #endregion

        #region Methods Private

        /// <summary>
        /// Recursively copies every file and subfolder, creating the target as needed and
        /// overwriting files with the same name.
        /// </summary>
        public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            if (Directory.Exists(target.FullName) == false)
            {
                Directory.CreateDirectory(target.FullName);
            }

            foreach (FileInfo fi in source.GetFiles())
            {
                logger.Trace("Kopie von {0} {1}", target.FullName, fi.Name);
                fi.CopyTo(Path.Combine(target.ToString(), fi.Name), true);
            }

            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }

        private void Save()
        {
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;

                // A mapped drive letter is replaced by its universal path. If that folder does not
                // exist, Save stops without a message and the view stays open.
                if (_paths.HasMappedDrive)
                {
                    string universalDir = TachiFoxLib.Models.Directory.BaseDirectory.GetUniversalName(UserStoragePath);

                    if (false == System.IO.Directory.Exists(universalDir))
                    {
                        Mouse.OverrideCursor = null;
                        return;
                    }
                    else
                    {
                        UserStoragePath = universalDir;
                    }

                }

                // Without write access the path is not saved, and the view stays open.
                if (TachiFoxLib.Models.Directory.BaseDirectory.IsWriteAccess(UserStoragePath) == false)
                {
                    Mouse.OverrideCursor = null;

                    WPFMessageBox.Show(Title, TachiFox.Properties.Resources.MsgRegistrySaveFailed, 
                                                    TachiFox.Properties.Resources.Path_NoWriteAccess,
                                                    WPFMessageBoxButtons.OK,
                                                    WPFMessageBoxImage.Error);
                    return;
                }

                // A failed registry write shows an error but does not stop the data copy or the
                // closing.
                if (_paths.SaveUserPathToRegistry(TachiFoxLib.AppConstants.RegistrySubKey) == false)
                {
                    Mouse.OverrideCursor = null;

                    WPFMessageBox.Show(Title, TachiFox.Properties.Resources.MsgRegistrySaveFailed, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
                }
                else
                {
                    logger.Info("Userdatapath saved to registry. Value: {0}", UserStoragePath);
                }

                string defaultUserStorage = RegistryProvider.GetValueFromHKLMSubKeyEntry(AppConstants.RegistrySubKey, AppConstants.RegistryDefaultUserStorageKey);
                if(false == String.IsNullOrEmpty(defaultUserStorage))
                {
                    // The comparison ignores case, surrounding spaces and a trailing backslash.
                    // For example, "C:\\Data\\" and "c:\\data" count as the same folder, so
                    // nothing is copied.
                    if (defaultUserStorage.ToLower().Trim().TrimEnd('\\') != UserStoragePath.ToLower().Trim().TrimEnd('\\'))
                    {
                        logger.Trace("Userstorage path {0} is not the same as the default one {1}", UserStoragePath, defaultUserStorage);
                        // Copy data folder
                        DirectoryInfo di = new DirectoryInfo(defaultUserStorage);

                        // Only a default folder that holds a Data subfolder is copied.
                        if (di.Exists && Directory.Exists(defaultUserStorage + "\\Data"))
                        {
                            CopyAll(new DirectoryInfo(defaultUserStorage + "\\Data"), new DirectoryInfo(UserStoragePath + "\\Data"));
                        }
                    }
                }

                // Closing happens only when every earlier step ran without an early return or
                // exception.
                Close();
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;

                WPFMessageBox.Show(Title, ex.Message, ex.ToString(), WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);

                logger.Error(ex);
            }
            finally
            {
                // Resets the cursor on every exit, including the early returns above.
                Mouse.OverrideCursor = null;
            }
        }

        private void Cancel()
        {
            // Answering No keeps the view open with the path unchanged.
            WPFMessageBoxResult messageResult = WPFMessageBox.Show(Title, TachiFox.Properties.Resources.MsgCancel, WPFMessageBoxButtons.YesNo,
                                                                    WPFMessageBoxImage.Question);
            if (messageResult == WPFMessageBoxResult.Yes)
            {
                logger.Info("Cancellation of defining a new userdata path. Process terminated by user.");
                Close();
            }
            else
            {
                return;
            }
        }

        private void ChooseUserStoragePath()
        {
            try
            {
                System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog
                {
                    RootFolder = System.Environment.SpecialFolder.MyComputer,
                    SelectedPath = UserStoragePath,
                    ShowNewFolderButton = false,
                    Description = TachiFox.Properties.Resources.UserStorage_Info

                };

                // The path is read back whichever button closed the dialog; an unchanged path is
                // ignored by the setter.
                dialog.ShowDialog();
                UserStoragePath = dialog.SelectedPath;
            }
            catch (Exception ex)
            {
                WPFMessageBox.Show(Title, ex.Message, ex.ToString(), WPFMessageBoxButtons.OK, WPFMessageBoxImage.Error);
                logger.Error(ex);
            }
        }

        // Inherited from IDataErrorInfo
        string IDataErrorInfo.Error
        {
            get { return ((IDataErrorInfo)_paths).Error; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // Each validation query also asks WPF to re-query CanExecute, so the Save button
                // updates as the path is edited.
                string error = ((IDataErrorInfo)_paths)[propertyName];
                CommandManager.InvalidateRequerySuggested();
                return error;
            }
        }
        #endregion

        #region Fields
        private static Logger logger = LogManager.GetCurrentClassLogger();
        #endregion
    }
}
