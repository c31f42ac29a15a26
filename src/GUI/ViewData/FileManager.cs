using System;
using System.IO;
using Microsoft.Win32;
using NLog;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFox.Properties;
using TachiFoxLib.Models;
using WPFControls;

namespace TachiFox.GUI.ViewData
{
    /// <summary>
    /// Export of all data to a package bound to the installation, and its import.
    /// </summary>
    public static class FileManager
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The package FileExportWorker builds under the data path.
        /// </summary>
        private const string ExportFileName = "TempExport.zip";

        /// <summary>
        /// Builds the package in the background; when it is there, the user saves a copy of it.
        /// </summary>
        public static void ExportAll()
        {
            FileExportWorker worker = new FileExportWorker(string.Format(Resources.Window_Title_Program, Resources.Export));
            worker.FileExportWorkerCompleted += (sender, args) => SaveExport();
            worker.RunWorker();
        }

        /// <summary>
        /// Lets the user pick a package and, once it is confirmed that the data is overwritten,
        /// imports it; after a successful import the workspace is rebuilt on the new data.
        /// </summary>
        public static void ImportAll(MainViewData main)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog {
                Title = Resources.ImportDbData_ChooseText,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                Filter = "ZIP Files (.zip)|*.zip"
            };
            if (openFileDialog.ShowDialog() != true)
            {
                return;
            }

            if (WPFMessageBox.Show(Resources.ImportDbData_Title, Resources.Import_Overwrite, WPFMessageBoxButtons.YesNo, WPFMessageBoxImage.Question) != WPFMessageBoxResult.Yes)
            {
                return;
            }

            logger.Info("Import of {0} started.", openFileDialog.FileName);
            FileImportWorker worker = new FileImportWorker(Resources.ImportDbData_Title, openFileDialog.FileName);
            worker.FileImportWorkerCompleted += (sender, args) => {
                main.RefreshWorkspace();
                WPFMessageBox.Show(Resources.ImportDbData_Title, Resources.Import_SuccessfullyCompleted, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Information);
            };
            worker.RunWorker();
        }

        /// <summary>
        /// Copies the files of sourceDirName into destDirName (created when missing), over files of
        /// the same name, and with copySubDirs its subfolders too, as the storage dialog copies the
        /// data folder. A folder that is not there, or no target, has nothing to copy (e.g. no
        /// backup folder chosen yet).
        /// </summary>
        public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            if (string.IsNullOrEmpty(sourceDirName) || string.IsNullOrEmpty(destDirName) || !Directory.Exists(sourceDirName))
            {
                logger.Trace("Nothing copied from {0} to {1}.", sourceDirName, destDirName);
                return;
            }

            DirectoryInfo source = new DirectoryInfo(sourceDirName);
            if (copySubDirs)
            {
                UserStorageViewData.CopyAll(source, new DirectoryInfo(destDirName));
                return;
            }

            Directory.CreateDirectory(destDirName);
            foreach (FileInfo file in source.GetFiles())
            {
                file.CopyTo(Path.Combine(destDirName, file.Name), true);
            }
        }

        /// <summary>
        /// The worker also reports completion when it built no package; then there is nothing to save.
        /// </summary>
        private static void SaveExport()
        {
            string package = new Paths(Resources.ProgramNameInternal).DataPath + ExportFileName;
            if (!File.Exists(package))
            {
                return;
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog {
                Title = Resources.Export_SaveFile_Title,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                FileName = DateTime.Now.ToString("yyyyMMdd_HHmm") + "_" + Resources.ProgramNameInternal + "_Data",
                Filter = "ZIP Files (.zip)|*.zip"
            };
            if (saveFileDialog.ShowDialog() == true)
            {
                File.Copy(package, saveFileDialog.FileName, true);
                logger.Info("Export saved to {0}.", saveFileDialog.FileName);
                WPFMessageBox.Show(Resources.Export, Resources.Export_SuccessfullyCompleted, WPFMessageBoxButtons.OK, WPFMessageBoxImage.Information);
            }

            // A package left behind would be offered again after an export that built none.
            File.Delete(package);
        }
    }
}
