using System;
using System.ComponentModel;
using System.IO;
using NLog;
using TachiFoxLib.Models.Directory;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// The program's folders. Every data folder lies under &lt;UserStoragePath&gt;Data\ and ends with
    /// a backslash, so callers append file names directly.
    /// </summary>
    public class Paths : IDataErrorInfo
    {
        private const string RegistrySubKey = "SOFTWARE\\Solmenia\\TachiFox\\Pro";
        private const string UserStoragePathName = "UserStoragePath";
        private const string InstallationPathName = "InstallationPath";

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Starts on the storage path held in the registry, or on the default folder
        /// (%ProgramData%\Solmenia\TachiFox\Pro\) when the registry holds none.
        /// The folders are the same whatever the program name is.
        /// </summary>
        public Paths(string programNameInternal)
        {
            string userStoragePath = RegistryProvider.GetValueFromHKLMSubKeyEntry(RegistrySubKey, UserStoragePathName);
            UserStoragePath = string.IsNullOrEmpty(userStoragePath) ? DefaultUserStoragePath : userStoragePath;
        }

        /// <summary>
        /// The folders under the given storage path; a null or empty path gives the ones of the
        /// constructor.
        /// </summary>
        public static Paths CreatePaths(string userStoragePath)
        {
            Paths paths = new Paths(string.Empty);
            if (!string.IsNullOrEmpty(userStoragePath))
            {
                paths.UserStoragePath = userStoragePath;
            }

            return paths;
        }

        /// <summary>
        /// The installation folder (no trailing separator): the registry value InstallationPath of
        /// the key, else the folder of the running program.
        /// </summary>
        public static string InstallationPath(string registryKey)
        {
            string path = RegistryProvider.GetValueFromHKLMSubKeyEntry(registryKey, InstallationPathName);
            if (string.IsNullOrEmpty(path))
            {
                path = AppDomain.CurrentDomain.BaseDirectory;
            }

            return path.TrimEnd('\\', '/');
        }

        /// <summary>
        /// Writes a folder path to HKLM, ending with a backslash as the readers expect.
        /// </summary>
        public static bool SavePathToRegistry(string subKey, string name, string value)
        {
            bool result = RegistryProvider.SetHKLMSubKeyEntryValue(subKey, name, WithSeparator(value));
            if (!result)
            {
                logger.Warn("Path {0} could not be saved to the registry value {1}.", value, name);
            }

            return result;
        }

        /// <summary>
        /// Writes UserStoragePath to the value UserStoragePath of the key.
        /// </summary>
        public bool SaveUserPathToRegistry(string subKey)
        {
            return SavePathToRegistry(subKey, UserStoragePathName, UserStoragePath);
        }

        /// <summary>
        /// The user's data folder, as set (with or without a trailing separator).
        /// </summary>
        public string UserStoragePath { get; set; }

        /// <summary>
        /// The storage path is set and the folder exists.
        /// </summary>
        public bool IsValid
        {
            get { return GetUserStoragePathError() == null; }
        }

        /// <summary>
        /// The storage path lies on a drive letter mapped to a network share.
        /// </summary>
        public bool HasMappedDrive
        {
            get
            {
                if (string.IsNullOrEmpty(UserStoragePath) || UserStoragePath.StartsWith("\\\\"))
                {
                    return false;
                }

                try
                {
                    string root = Path.GetPathRoot(UserStoragePath);
                    return !string.IsNullOrEmpty(root) && new DriveInfo(root).DriveType == DriveType.Network;
                }
                catch (Exception ex)
                {
                    logger.Warn(ex, "Drive of {0} could not be determined.", UserStoragePath);
                    return false;
                }
            }
        }

        public string DataPath
        {
            get { return string.IsNullOrEmpty(UserStoragePath) ? string.Empty : WithSeparator(UserStoragePath) + "Data\\"; }
        }

        public string DataBasePath
        {
            get { return GetFolder("DataBase\\", true); }
        }

        public string CardArchivPath
        {
            get { return GetFolder("CardArchiv\\", true); }
        }

        public string FromCardPath
        {
            get { return GetFolder("FromCard\\", true); }
        }

        public string CardUnUsedPath
        {
            get { return GetFolder("CardUnUsed\\", true); }
        }

        public string TracePath
        {
            get { return GetFolder("Trace\\", true); }
        }

        public string DownloadKeyArchivPath
        {
            get { return GetFolder("DownloadKeyArchiv\\", true); }
        }

        /// <summary>
        /// The download key configuration files (&lt;n&gt;_&lt;name&gt;.cng).
        /// </summary>
        public string DownloadKeyConfigFilesPath
        {
            get { return GetFolder("DownloadKeyConfigFiles\\", false); }
        }

        /// <summary>
        /// The public holiday file Feiertage.xml.
        /// </summary>
        public string PublicHolidaysContentPath
        {
            get { return GetFolder("PublicHolidays\\", false); }
        }

        public string ToSupportPath
        {
            get { return GetFolder("ToSupport\\", false); }
        }

        /// <summary>
        /// The reports; its subfolders SRC\ (report XML) and PIC\ (pictures) are created with it.
        /// </summary>
        public string PDFPath
        {
            get
            {
                string path = GetFolder("PDF\\", true);
                if (!string.IsNullOrEmpty(path))
                {
                    CreateFolder(path + "SRC\\");
                    CreateFolder(path + "PIC\\");
                }

                return path;
            }
        }

        string IDataErrorInfo.Error
        {
            get { return GetUserStoragePathError(); }
        }

        /// <summary>
        /// Validates the storage path; the backup dialog shows it under the name BackupPath.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                if (columnName == "UserStoragePath" || columnName == "BackupPath")
                {
                    return GetUserStoragePathError();
                }

                return null;
            }
        }

        private static string DefaultUserStoragePath
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Solmenia\\TachiFox\\Pro\\"; }
        }

        private string GetUserStoragePathError()
        {
            if (string.IsNullOrWhiteSpace(UserStoragePath))
            {
                return Properties.Resources.MsgFolderNotSelected;
            }

            if (!System.IO.Directory.Exists(UserStoragePath))
            {
                return string.Format(Properties.Resources.MsgFolderNotExist, UserStoragePath);
            }

            return null;
        }

        /// <summary>
        /// DataPath + name; the folder is created when asked for and the storage folder exists.
        /// </summary>
        private string GetFolder(string name, bool create)
        {
            string dataPath = DataPath;
            if (string.IsNullOrEmpty(dataPath))
            {
                return string.Empty;
            }

            string path = dataPath + name;
            if (create && IsValid)
            {
                CreateFolder(path);
            }

            return path;
        }

        private static void CreateFolder(string path)
        {
            try
            {
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                    logger.Trace("Folder {0} created.", path);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Folder {0} could not be created.", path);
            }
        }

        private static string WithSeparator(string path)
        {
            if (string.IsNullOrEmpty(path) || path.EndsWith("\\") || path.EndsWith("/"))
            {
                return path;
            }

            return path + "\\";
        }
    }
}
