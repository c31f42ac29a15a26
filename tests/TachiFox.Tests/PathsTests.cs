/*
 * Checks the folder layout that Paths.CreatePaths builds from a storage path. Also checks how
 * CardArchiv.GetFilesWithPattern filters files written into the temporary folder by date range and
 * name pattern.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Directory;
using Xunit;

namespace TachiFox.Tests
{
    public class PathsTests : TempDataDirectory
    {
        [Fact]
        public void EveryFolderLiesUnderTheStoragePathGiven()
        {
            Paths paths = Paths.CreatePaths(Path);

            Assert.True(paths.IsValid);
            // Reflection picks up every public property whose name ends in Path, except
            // UserStoragePath, so a new folder property is checked without changing this test.
            foreach (PropertyInfo property in typeof(Paths).GetProperties().Where(p => p.Name.EndsWith("Path") && p.Name != nameof(Paths.UserStoragePath)))
            {
                string folder = (string)property.GetValue(paths);
                Assert.StartsWith(Path + "Data\\", folder);
                Assert.EndsWith("\\", folder);
            }

            Assert.False(Paths.CreatePaths(Path + "missing\\").IsValid);
        }

        [Fact]
        public void GetFilesWithPatternKeepsTheFilesOfTheRangeAndFilter()
        {
            foreach (string name in new[] { "M_20260101_0800_ZH1.DDD", "M_20260115_0800_ZH1.DDD", "M_20260201_0800_ZH1.DDD", "C_20260110_0900_Muster.DDD", "20260112_101010_DriverCardData_123.bin" })
            {
                File.WriteAllText(System.IO.Path.Combine(Path, name), name);
            }

            BaseDirectory archive = new CardArchiv(Path);

            // January is searched with the M*.DDD pattern and the M_ prefix. The 1 February file
            // lies outside the range and the C_ file misses the pattern, which leaves two files.
            List<string> vehicleFiles = archive.GetFilesWithPattern(new DateTime(2026, 1, 1), new DateTime(2026, 1, 31), new List<string> { "M*.DDD" }, "M_");
            // A one-day range of 12 January with the card data filter keeps only the .bin file,
            // and none of the .DDD files.
            List<string> cardData = archive.GetFilesWithPattern(new DateTime(2026, 1, 12), new DateTime(2026, 1, 12), BaseDirectory.CardDataFileFilter);

            Assert.Equal(new[] { "M_20260101_0800_ZH1.DDD", "M_20260115_0800_ZH1.DDD" }, vehicleFiles.Select(System.IO.Path.GetFileName));
            Assert.Equal(new[] { "20260112_101010_DriverCardData_123.bin" }, cardData.Select(System.IO.Path.GetFileName));
        }
    }
}
