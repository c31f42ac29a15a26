using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;
using TachiFoxLib.OS.IO;

namespace TachiFoxLib.Models.TachoDrive
{
    /// <summary>
    /// The configurations of the download key: the position of a &lt;n&gt;_&lt;name&gt;.cng file in
    /// the configuration folder, ordered by n (as the configuration menu lists them).
    /// </summary>
    public enum ConfigFile
    {
        TD_CONFIG = 0
    }

    /// <summary>
    /// The USB download key: a removable drive holding its configuration (CONFIG.CNG), the
    /// program's mark (SOLMENIA.CNG) and the downloaded .DDD files (M_ vehicle units, C_ driver
    /// cards) in DOWNLOAD\, on the model TACHODRIVE4 in CARD\.
    /// </summary>
    public class TachoDrive : RemovableDrive
    {
        public const string ConfigFileName = "CONFIG.CNG";
        public const string ConfigSolmeniaFileName = "SOLMENIA.CNG";
        private const string CardModelName = "TACHODRIVE4";

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public TachoDrive(string rootDirectory, string driveName)
            : base(rootDirectory, driveName)
        {
        }

        public string DownloadPathOne
        {
            get { return Path.Combine(RootDirectory, "DOWNLOAD"); }
        }

        public string DownloadPathCard
        {
            get { return Path.Combine(RootDirectory, "CARD"); }
        }

        public bool HasConfigSolmeniaFile
        {
            get { return File.Exists(Path.Combine(RootDirectory, ConfigSolmeniaFileName)); }
        }

        /// <summary>
        /// The first plugged-in key with one of the volume labels; ArgumentNullException when
        /// there is none.
        /// </summary>
        public static TachoDrive GetByName(params string[] volumeLabels)
        {
            RemovableDrive drive = FindByLabel(volumeLabels);
            if (drive == null)
            {
                throw new ArgumentNullException(nameof(volumeLabels), "No download key " + string.Join(", ", volumeLabels) + " found.");
            }

            return new TachoDrive(drive.RootDirectory, drive.DriveName);
        }

        /// <summary>
        /// Copies the configuration cfg of the folder onto the key.
        /// </summary>
        public bool SetConfigFile(string configFolder, ConfigFile cfg)
        {
            try
            {
                string[] files = OrderConfigFiles(System.IO.Directory.GetFiles(configFolder, "*.cng", SearchOption.TopDirectoryOnly)).ToArray();
                SetConfigurationFileOnStick(files[(int)cfg]);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// The configuration files (&lt;n&gt;_&lt;name&gt;.cng) among the files, ordered by n; a file
        /// without a numeric prefix is no configuration.
        /// </summary>
        public static IEnumerable<string> OrderConfigFiles(IEnumerable<string> files)
        {
            return files.Where(f => ConfigNumber(f).HasValue).OrderBy(ConfigNumber);
        }

        /// <summary>
        /// The n of a file &lt;n&gt;_&lt;name&gt;; null without a numeric prefix.
        /// </summary>
        private static int? ConfigNumber(string file)
        {
            string name = Path.GetFileName(file);
            int separator = name.IndexOf('_');
            return separator > 0 && int.TryParse(name.Substring(0, separator), out int number) ? number : (int?)null;
        }

        /// <summary>
        /// Copies a configuration file onto the key (replacing the one there).
        /// </summary>
        public void SetConfigurationFileOnStick(string cngFile)
        {
            File.Copy(cngFile, Path.Combine(RootDirectory, ConfigFileName), true);
        }

        /// <summary>
        /// Marks the key as configured by this program.
        /// </summary>
        public bool SetConfigSolmeniaFile()
        {
            try
            {
                File.WriteAllText(Path.Combine(RootDirectory, ConfigSolmeniaFileName), "TachiFox" + Environment.NewLine + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Lays out the key for its first use: its download folder exists. Files on it stay.
        /// </summary>
        public bool CleanUpForFirstUse()
        {
            try
            {
                System.IO.Directory.CreateDirectory(GetDownloadPath(DriveName));
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        public bool HasDownloadFiles()
        {
            return GetDownloadFiles(DriveName).Count > 0;
        }

        /// <summary>
        /// The .DDD files in the download folder of the key model (subfolders included), the
        /// oldest first.
        /// </summary>
        public List<string> GetDownloadFiles(string driveName)
        {
            return GetFiles(GetDownloadPath(driveName), "*.DDD", true).OrderBy(f => File.GetLastWriteTimeUtc(f)).ThenBy(f => f).ToList();
        }

        /// <summary>
        /// One VIN per vehicle unit whose M_ files are in the download folder (with subFolders
        /// also in its subfolders), identified by the file's overview, with the files in
        /// DDDFilenames. A file that cannot be read is left out.
        /// </summary>
        public List<VIN> GetVehiclesFromDrive(bool subFolders)
        {
            List<VIN> vehicles = new List<VIN>();
            foreach (string file in GetFiles(GetDownloadPath(DriveName), "M_*.DDD", subFolders).OrderBy(f => f))
            {
                VehicleUnitData data = new VehicleUnitData { VIN = new VIN { IsActive = true } };
                DDDDataSource source = new DDDDataSource();
                source.SetSourceFile(file);
                if (!source.ProcessSourceFile(data, true))
                {
                    continue;
                }

                VIN vehicle = vehicles.FirstOrDefault(v => v.VehicleIdentificationNumber.VehicleIdentificationNumberValue == data.VIN.VehicleIdentificationNumber.VehicleIdentificationNumberValue
                                                           && v.VehicleRegistrationNumber.vehicleRegNumber == data.VIN.VehicleRegistrationNumber.vehicleRegNumber);
                if (vehicle == null)
                {
                    vehicle = data.VIN;
                    vehicle.DDDFilenames = new List<string>();
                    vehicles.Add(vehicle);
                }

                vehicle.DDDFilenames.Add(file);
            }

            return vehicles;
        }

        private string GetDownloadPath(string driveName)
        {
            return driveName == CardModelName ? DownloadPathCard : DownloadPathOne;
        }

        private static IEnumerable<string> GetFiles(string folder, string pattern, bool subFolders)
        {
            return System.IO.Directory.Exists(folder)
                       ? System.IO.Directory.GetFiles(folder, pattern, subFolders ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
                       : new string[0];
        }
    }
}
