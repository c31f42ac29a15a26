using System;
using System.IO;
using System.Linq;
using TachiFox.Builders.INI;
using TachiFox.GUI.ViewData;
using TachiFox.Helpers;
using TachiFox.Helpers.Database;
using TachiFoxLib.Models;
using TachiFoxLib.Models.INI;
using Xunit;

namespace TachiFox.Tests
{
    /// <summary>
    /// The package of "export all data" and its import, made with the steps of FileExportWorker
    /// and FileImportWorker (the workers themselves hold a WPF progress bar).
    /// </summary>
    public class PackageTests : TempDataDirectory
    {
        private const string Password = "INST-0001";
        private const string CardFile = "20260310_101010_DriverCardData_123.bin";

        [Fact]
        public void ExportedPackageRestoresCardArchiveAndDatabaseIntoAnEmptyStorageFolder()
        {
            string package = Export();

            Paths target = UseStorage(Path + "target/");
            Assert.Empty(User.LoadCollection());
            string data = Import(package, target);

            Assert.NotNull(data);
            FileManager.DirectoryCopy(data + "CardArchiv/", Dir(target.CardArchivPath), true);
            Assert.True(DataBaseManager.MoveDataBase(data + "DataBase/", Dir(target.DataBasePath)));

            Assert.Equal(CardFile, File.ReadAllText(Dir(target.CardArchivPath) + "2026/" + CardFile));
            Assert.Equal(new[] { "Aebi" }, User.LoadCollection().Select(u => u.LastName));
            // A folder without the program's database is not taken.
            Assert.False(DataBaseManager.MoveDataBase(data + "CardArchiv/", Dir(target.DataBasePath)));
        }

        [Fact]
        public void PackageWhoseDataZipWasChangedAfterSigningIsRefused()
        {
            string package = Export();
            string changed = Path + "changed/";
            ZipManager.UnZipFilesPass(package, changed, Password, false);
            using (FileStream dataZip = File.OpenWrite(changed + "Data.zip"))
            {
                dataZip.Seek(0, SeekOrigin.End);
                dataZip.WriteByte(0);
            }

            ZipManager.ZipFilesPass(changed, Path + "changed.zip", Password, 5);

            Assert.Null(Import(Path + "changed.zip", UseStorage(Path + "target/")));
        }

        /// <summary>
        /// A storage folder with a card file in a subfolder of the archive and a driver in the
        /// database, packed as FileExportWorker packs it.
        /// </summary>
        private string Export()
        {
            Paths source = UseStorage(Path + "source/");
            Directory.CreateDirectory(Dir(source.CardArchivPath) + "2026");
            File.WriteAllText(Dir(source.CardArchivPath) + "2026/" + CardFile, CardFile);
            Assert.True(new User { CardNumber = "C1", LastName = "Aebi", FirstName = "Anna" }.Save());

            string exportdir = Dir(source.DataPath) + "ToExport/";
            string parentDir = exportdir + "ProgramData/";
            FileManager.DirectoryCopy(Dir(source.CardArchivPath), parentDir + "CardArchiv/", true);
            FileManager.DirectoryCopy(Dir(source.DataBasePath), parentDir + "DataBase/", true);
            FileManager.DirectoryCopy(Dir(source.DownloadKeyArchivPath), parentDir + "DownloadKeyArchiv/", true);
            // No backup folder chosen: nothing to copy.
            FileManager.DirectoryCopy(null, parentDir + "Backup/", true);
            ZipManager.ZipFilesPass(parentDir, exportdir + "Data.zip", Password, 5);
            Directory.Delete(parentDir, true);
            IniSignature sig = IniBuilder.BuildIniSignature("TachiFoxPro", exportdir + "Data.zip", null, File.ReadAllBytes(exportdir + "Data.zip"));
            sig.FilePath = exportdir + "Data_Key.xml";
            sig.WriteToFile();
            ZipManager.ZipFilesPass(exportdir, Dir(source.DataPath) + "TempExport.zip", Password, 5);
            return Dir(source.DataPath) + "TempExport.zip";
        }

        /// <summary>
        /// FileImportWorker's check: the folder of the unpacked data, or null when the signature
        /// does not match Data.zip.
        /// </summary>
        private static string Import(string package, Paths target)
        {
            string tempPath = Dir(target.DataPath) + "ToImport/";
            ZipManager.UnZipFilesPass(package, tempPath, Password, false);
            IniSignature fromFile = IniSignature.ReadFromFile(tempPath + "Data_Key.xml");
            IniSignature created = IniBuilder.BuildIniSignature("TachiFoxPro", tempPath + "Data.zip", null, File.ReadAllBytes(tempPath + "Data.zip"));
            if (fromFile.Info.Code != created.Info.Code)
            {
                return null;
            }

            ZipManager.UnZipFilesPass(tempPath + "Data.zip", tempPath + "Data/", Password, false);
            return tempPath + "Data/";
        }

        /// <summary>
        /// The storage folder's database becomes the one the library uses.
        /// </summary>
        private static Paths UseStorage(string folder)
        {
            Directory.CreateDirectory(folder);
            Paths paths = Paths.CreatePaths(folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", Dir(paths.DataBasePath));
            return paths;
        }

        /// <summary>
        /// The program's folders end with a backslash; the sqlite file and the zip entry names
        /// need the separator of the system the test runs on.
        /// </summary>
        private static string Dir(string path)
        {
            return path.Replace('\\', System.IO.Path.DirectorySeparatorChar);
        }
    }
}
