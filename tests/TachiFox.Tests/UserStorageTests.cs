/*
 * Checks the user storage view data. Saving stays disabled for a path that does not exist and is
 * enabled once an existing folder is chosen. CopyAll must copy a folder tree with its subfolders
 * into another, overwriting files of the same name and keeping the target's other files.
 */
using System.IO;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFoxLib.Models;
using Xunit;

namespace TachiFox.Tests
{
    public class UserStorageTests : TempDataDirectory
    {
        [Fact]
        public void NewStorageFolderTakesTheDataFolderWithItsSubfoldersAndKeepsItsOwnFiles()
        {
            Directory.CreateDirectory(Path + "default/Data/CardArchiv");
            File.WriteAllText(Path + "default/Data/CardArchiv/M_20260301_0800_ZH1.DDD", "new");
            File.WriteAllText(Path + "default/Data/Feiertage.xml", "default");
            Directory.CreateDirectory(Path + "chosen/Data");
            File.WriteAllText(Path + "chosen/Data/Feiertage.xml", "old");
            File.WriteAllText(Path + "chosen/Data/own.txt", "own");
            UserStorageViewData viewData = new UserStorageViewData(Paths.CreatePaths(Path + "missing/"));
            Assert.False(viewData.SaveCommand.CanExecute(null));

            viewData.UserStoragePath = Path + "chosen/";
            // Feiertage.xml exists on both sides, so the default copy replaces the chosen folder's
            // "old" content. own.txt has no counterpart and survives. The CardArchiv subfolder is
            // created in the target along with its file.
            UserStorageViewData.CopyAll(new DirectoryInfo(Path + "default/Data"), new DirectoryInfo(Path + "chosen/Data"));

            Assert.True(viewData.SaveCommand.CanExecute(null));
            Assert.Equal("new", File.ReadAllText(Path + "chosen/Data/CardArchiv/M_20260301_0800_ZH1.DDD"));
            Assert.Equal("default", File.ReadAllText(Path + "chosen/Data/Feiertage.xml"));
            Assert.Equal("own", File.ReadAllText(Path + "chosen/Data/own.txt"));
        }
    }
}
