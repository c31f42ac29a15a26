/*
 * Builds an archive folder of download, card-data and trace files, each dated in its file name,
 * and checks which of them the March 2026 range selects. The constructor writes all the files
 * before each test. The first test checks how many files the export view data counts, then zips
 * what the archive search returns for the download patterns. The second test runs the support
 * search directly with its own patterns and prefix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFox.Helpers;
using TachiFoxLib.Models.Directory;
using Xunit;
using static TachiFoxLib.Models.Base;

namespace TachiFox.Tests
{
    public class ArchiveExportTests : TempDataDirectory
    {
        /// <summary>
        /// The first three are the in-range M_, C_ and S_ downloads. Indexes 3 and 4 are in-range
        /// card-data and trace files. The last four lie on 28 February or 1 April, so both searches
        /// must leave them out.
        /// </summary>
        private static readonly string[] Files =
        {
            "M_20260301_0800_ZH1.DDD", "C_20260315_1000_Muster.DDD", "S_20260331_2300_Muster.DDD", "20260310_101010_DriverCardData_123.bin",
            "2026-03-20_TachiFox-ProTrace.txt", "M_20260228_0800_ZH1.DDD", "C_20260401_0000_Muster.DDD", "20260401_101010_DriverCardData_123.bin",
            "2026-02-28_TachiFox-ProTrace.txt"
        };

        private static readonly DateTime Start = new DateTime(2026, 3, 1);
        private static readonly DateTime End = new DateTime(2026, 3, 31);

        public ArchiveExportTests()
        {
            Directory.CreateDirectory(Path + "Archiv");
            foreach (string name in Files)
            {
                // Each file holds its own name as text only so that it has content; the tests
                // check file names alone.
                File.WriteAllText(Path + "Archiv/" + name, name);
            }
        }

        [Fact]
        public void AuthorityExportZipsTheDownloadFilesOfTheRangeOnly()
        {
            CardArchiv archive = new CardArchiv(Path + "Archiv");
            RawFileExportViewData viewData = new RawFileExportViewData(0, ReportTime.UTC, new List<BaseDirectory> { archive, new ToSupport(Path + "Archiv") });
            viewData.SelectedStartDate = Start;
            viewData.SelectedEndDate = End;

            // Three: the M_, C_ and S_ files of 1, 15 and 31 March, so both ends of the range
            // count. The in-range card-data and trace files match none of the download patterns.
            Assert.Equal(3, viewData.FoundItems);
            Assert.True(viewData.CanSave);

            // The files the view data found, as its Save zips them.
            Dictionary<string, string> filter = new Dictionary<string, string> { { "M_", "M*.DDD" }, { "C_", "C*.DDD" }, { "S_", "S*.DDD" } };
            string zip = Path + "TempZip.zip";
            ZipManager.ZipFiles(archive.GetFilesWithPattern(Start, End, filter).ToArray(), zip);
            using (ZipFile zipFile = new ZipFile(zip))
            {
                // Both sides are sorted, so the order in which the zip stores its entries does not
                // matter.
                Assert.Equal(Files.Take(3).OrderBy(n => n), zipFile.Cast<ZipEntry>().Select(e => e.Name).OrderBy(n => n));
            }
        }

        [Fact]
        public void SupportFilesAreTheCardAndTraceFilesOfTheRange()
        {
            // SupportViewData holds a FileCopyWorker (a WPF progress bar), so its search is made
            // here as it makes it: these patterns, dates after "M_".
            List<string> found = new CardArchiv(Path + "Archiv").GetFilesWithPattern(Start, End, new List<string> { "M*.DDD", "*DriverCardData*.*", "*TachiFox-ProTrace.txt" }, "M_");

            // The expected order follows the pattern list (M*.DDD, card data, trace); the 1 April
            // card-data file and the 28 February trace file are left out.
            Assert.Equal(new[] { Files[0], Files[3], Files[4] }, found.Select(System.IO.Path.GetFileName));
        }
    }
}
