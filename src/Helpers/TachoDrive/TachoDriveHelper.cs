using System;
using System.IO;
using TachiFox.Properties.Resx.TFPro;
using TachiFoxLib.OS.IO;

namespace TachiFox.Helpers.TachoDrive
{
    /// <summary>
    /// Checks the download key for what is to be done with it.
    /// </summary>
    public static class TachoDriveHelper
    {
        /// <summary>
        /// The status text of a key that is ready for the command. Throws an Exception when the
        /// key cannot be reached, a FileNotFoundException when the thorough test misses the
        /// program's configuration or the read finds no files.
        /// </summary>
        public static string ValidateTachoDrive(TachiFoxLib.Models.TachoDrive.TachoDrive drive, RemovableDrive.TACHODRIVE_CMD cmd)
        {
            if (drive == null || !Directory.Exists(drive.RootDirectory))
            {
                throw new Exception(TFProValidationStrings.DownloadKeyIsNotValid);
            }

            switch (cmd)
            {
                case RemovableDrive.TACHODRIVE_CMD.TD_TEST_THOUROUGH:
                    if (!drive.HasConfigSolmeniaFile)
                    {
                        throw new FileNotFoundException(TFProValidationStrings.DownloadKey_ConfigSolmeniaMissing);
                    }

                    return drive.HasDownloadFiles()
                               ? TFProValidationStrings.DownloadKeyIsReady
                               : TFProValidationStrings.DownloadKeyIsReady + Environment.NewLine + TFProValidationStrings.DownloadKeyHasNoDownloadFiles;
                case RemovableDrive.TACHODRIVE_CMD.TD_INSTALL:
                    if (!drive.HasDownloadFiles())
                    {
                        throw new FileNotFoundException(TFProValidationStrings.DownloadKeyHasNoFilesToDownload);
                    }

                    return TFProValidationStrings.DownloadKeyIsReady;
                default:
                    return TFProValidationStrings.DownloadKeyIsReady;
            }
        }
    }
}
