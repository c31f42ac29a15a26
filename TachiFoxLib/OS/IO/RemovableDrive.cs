using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TachiFoxLib.OS.IO
{
    /// <summary>
    /// A removable drive of the machine: its root folder, its volume label (DriveName) and its
    /// space. Everything works on the root folder, so any folder can stand for a drive.
    /// </summary>
    public class RemovableDrive
    {
        /// <summary>
        /// What a drive is checked for: configuring (TD_PROTECT), a thorough test
        /// (TD_TEST_THOUROUGH), reading its files (TD_INSTALL) and cleaning up its memory
        /// (TD_DEINSTALL).
        /// </summary>
        public enum TACHODRIVE_CMD
        {
            TD_PROTECT,
            TD_TEST_THOUROUGH,
            TD_INSTALL,
            TD_DEINSTALL
        }

        public RemovableDrive(string rootDirectory, string driveName)
        {
            RootDirectory = rootDirectory;
            DriveName = driveName;
        }

        /// <summary>
        /// The volume label of the drive.
        /// </summary>
        public string DriveName { get; }

        public string RootDirectory { get; }

        public long TotalSpace
        {
            get { return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(RootDirectory))).TotalSize; }
        }

        public long FreeSpace
        {
            get { return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(RootDirectory))).AvailableFreeSpace; }
        }

        /// <summary>
        /// The free space in percent of the total space (0-100).
        /// </summary>
        public double FreeSpacePercentage
        {
            get
            {
                long total = TotalSpace;
                return total <= 0 ? 0 : FreeSpace * 100.0 / total;
            }
        }

        /// <summary>
        /// The removable drives that are ready, with their volume labels.
        /// </summary>
        public static List<RemovableDrive> GetRemovableDrives()
        {
            return DriveInfo.GetDrives()
                            .Where(d => d.DriveType == DriveType.Removable && d.IsReady)
                            .Select(d => new RemovableDrive(d.RootDirectory.FullName, d.VolumeLabel))
                            .ToList();
        }

        /// <summary>
        /// The first ready removable drive with one of the volume labels (case ignored), or null.
        /// </summary>
        public static RemovableDrive FindByLabel(params string[] volumeLabels)
        {
            return GetRemovableDrives().FirstOrDefault(d => volumeLabels.Any(l => string.Equals(l, d.DriveName, StringComparison.OrdinalIgnoreCase)));
        }
    }
}
