/*
 * Builds first-generation vehicle unit downloads byte by byte and feeds them to the import code
 * and the download-key code. The first test imports a file whose last day is cut short, then the
 * complete file twice. It expects one vehicle, eight activities, and the card and place records
 * tied to them. The second test lays out a folder as a download key and checks how files are
 * grouped under vehicles. It also checks what validation returns before and after the
 * configuration files are written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TachiFox.Helpers.TachoDrive;
using TachiFoxLib.Models;
using TachiFoxLib.Models.TachoDrive;
using TachiFoxLib.Models.TachoDrive.InternalData.DataTypes;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;
using TachiFoxLib.OS.IO;
using Xunit;
using static TachiFoxLib.Models.Base;

namespace TachiFox.Tests
{
    public class TachoDriveTests : TempDataDirectory
    {
        /// <summary>
        /// These are the two consecutive days the built files cover. Process also uses Day1 as the
        /// begin and end date of the vehicle it passes.
        /// </summary>
        private static readonly DateTime Day1 = new DateTime(2023, 5, 8);
        private static readonly DateTime Day2 = new DateTime(2023, 5, 9);

        [Fact]
        public void AVehicleUnitFileIsStoredOnceAndALaterDownloadCompletesItsLastDay()
        {
            // The first download was made on day 2 at 07:00: that day ends after two changes.
            string partial = WriteFile(Path + "M_partial.DDD", VehicleUnitFile("WDB9634031L123456", "ZH 4711", 3, Day1, Day2));
            // The two files share VIN and registration. They differ only in how many of the four
            // changes the last day holds: 3 in the partial file and 4 in the full one.
            string full = WriteFile(Path + "M_full.DDD", VehicleUnitFile("WDB9634031L123456", "ZH 4711", 4, Day1, Day2));

            Assert.True(Process(partial));
            // The full file is imported twice. The single vehicle and exactly eight activities
            // (two days of four) show that the repeat adds no duplicates.
            Assert.True(Process(full));
            Assert.True(Process(full));

            VIN vehicle = Assert.Single(VIN.LoadAll());
            Assert.Equal("WDB9634031L123456", vehicle.VehicleIdentificationNumber.VehicleIdentificationNumberValue);
            Assert.Equal("ZH 4711", vehicle.VehicleRegistrationNumber.vehicleRegNumber);
            Assert.Equal("Muster Transporte AG", PRDT_Overview.GetCompanyName(vehicle.ID, true));

            ActivityCollection activities = PRDT_Activities.LoadActivities((int)vehicle.ID, Day1, Day2, false, true, false);
            // Day 2's changes must come back in the order written, with type codes 0, 3, 2, 0. The
            // fourth change exists only in the full file, so the later download has completed the
            // partial day.
            Assert.Equal(new[] { 0, 3, 2, 0 }, activities.Where(a => a.Datum == Day2).Select(a => (int)a.TatArt));
            Assert.Equal(8, activities.Count);
            Activity drive = activities.First(a => a.TatArt == ActivityStatus.Drive);
            // The first drive is Day1 at 06:00, the second entry in the change list built below.
            Assert.Equal(Day1.AddHours(6), drive.Zeit);
            Assert.Equal(0, drive.KStat);
            Assert.Equal(bool.FalseString, drive.Platz);

            VuCardIWRecord card = Assert.Single(VuCardIWData.GetVuCardIWDataByActivityID(drive.ImportID, false));
            Assert.Equal("DCH0000012345600", card.getFullCardNumber().cardNumber.Number);
            Assert.Equal("Muster", card.getHolderName().getHolderSurname().name);
            // Day1 at 05:50 is the card insertion time written into every day's block.
            Assert.Equal(Day1.AddHours(5).AddMinutes(50), card.getCardInsertionTime().GetTimeReal());
            Assert.Single(VuPlaceDailyWorkPeriodData.GetVuPlaceDailyWorkPeriodRecordByActivityID(drive.ImportID, false));
        }

        [Fact]
        public void AFolderLaidOutAsAKeyGivesItsVehicleUnitsAndDownloadFiles()
        {
            TachoDrive drive = new TachoDrive(Directory.CreateDirectory(Path + "key").FullName, "TACHODRIVE");
            // The folder is still empty, so install validation throws instead of returning a
            // message.
            Assert.Throws<FileNotFoundException>(() => TachoDriveHelper.ValidateTachoDrive(drive, RemovableDrive.TACHODRIVE_CMD.TD_INSTALL));

            string download = drive.DownloadPathOne;
            Directory.CreateDirectory(download + "/2023");
            // a1 and a2 share VIN and registration. One sits at top level and one in the 2023
            // subfolder, so grouping must search subfolders and put both under one vehicle.
            string a1 = WriteFile(download + "/M_20230508_0700_ZH4711.DDD", VehicleUnitFile("WDB9634031L123456", "ZH 4711", 4, Day1));
            string a2 = WriteFile(download + "/2023/M_20230509_0700_ZH4711.DDD", VehicleUnitFile("WDB9634031L123456", "ZH 4711", 4, Day2));
            string b1 = WriteFile(download + "/M_20230508_0800_BE1.DDD", VehicleUnitFile("VF1234567890ABCDE", "BE 1", 4, Day1));
            // These three bytes under a C_ name are not a vehicle unit file. The file counts among
            // the download files but belongs to no vehicle.
            string card = WriteFile(download + "/C_20230508_0900_Muster.DDD", new byte[] { 1, 2, 3 });

            List<VIN> vehicles = drive.GetVehiclesFromDrive(true);

            Assert.Equal(2, vehicles.Count);
            // The file order within a vehicle is not fixed, so both sides are sorted before
            // comparing.
            Assert.Equal(new[] { a2, a1 }.OrderBy(f => f), vehicles.Single(v => v.VehicleRegistrationNumber.vehicleRegNumber == "ZH 4711").DDDFilenames.OrderBy(f => f));
            Assert.Equal(new[] { b1 }, vehicles.Single(v => v.VehicleIdentificationNumber.VehicleIdentificationNumberValue == "VF1234567890ABCDE").DDDFilenames);
            Assert.Equal(new[] { a1, a2, b1, card }.OrderBy(f => f), drive.GetDownloadFiles(drive.DriveName).OrderBy(f => f));
            Assert.True(drive.HasDownloadFiles());
            Assert.Equal(Properties.Resx.TFPro.TFProValidationStrings.DownloadKeyIsReady, TachoDriveHelper.ValidateTachoDrive(drive, RemovableDrive.TACHODRIVE_CMD.TD_INSTALL));

            // The thorough test asks for the program's configuration, which configuring writes.
            Assert.Throws<FileNotFoundException>(() => TachoDriveHelper.ValidateTachoDrive(drive, RemovableDrive.TACHODRIVE_CMD.TD_TEST_THOUROUGH));
            string configFolder = Directory.CreateDirectory(Path + "config").FullName;
            // The configuration comes from the Data folder copied next to the test binaries.
            File.Copy(AppDomain.CurrentDomain.BaseDirectory + "/Data/DownloadKeyConfigFiles/0_TD_CONFIG.cng", configFolder + "/0_TD_CONFIG.cng");
            // A file without a numeric prefix in the folder is no configuration.
            File.WriteAllText(configFolder + "/readme.cng", string.Empty);
            // Both setters must succeed. The byte comparison after them shows that the numbered
            // 0_TD_CONFIG.cng lands in the key folder under TachoDrive.ConfigFileName.
            Assert.True(drive.SetConfigFile(configFolder, ConfigFile.TD_CONFIG) && drive.SetConfigSolmeniaFile());
            Assert.Equal(File.ReadAllBytes(configFolder + "/0_TD_CONFIG.cng"), File.ReadAllBytes(Path + "key/" + TachoDrive.ConfigFileName));
            Assert.Equal(Properties.Resx.TFPro.TFProValidationStrings.DownloadKeyIsReady, TachoDriveHelper.ValidateTachoDrive(drive, RemovableDrive.TACHODRIVE_CMD.TD_TEST_THOUROUGH));
        }

        /// <summary>
        /// Imports one file through a new DDDDataSource. The VehicleUnitData carries an active VIN
        /// spanning only Day1, and the method returns what ProcessSourceFile reports.
        /// </summary>
        private static bool Process(string file)
        {
            DDDDataSource source = new DDDDataSource();
            source.SetSourceFile(file);
            return source.ProcessSourceFile(new VehicleUnitData { VIN = new VIN { BeginDate = Day1, EndDate = Day1, IsActive = true } }, false);
        }

        private static string WriteFile(string file, byte[] content)
        {
            // Creating the parent folder first lets callers write into folders that do not exist
            // yet.
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllBytes(file, content);
            return file;
        }

        /// <summary>
        /// A first-generation vehicle unit download (Annex 1B Appendix 7): the overview, then one
        /// activities block a day with one card insertion, the changes 00:00 rest, 06:00 drive,
        /// 10:00 work, 18:00 rest (the first 'changes' of them on the last day) and one place.
        /// </summary>
        private static byte[] VehicleUnitFile(string vin, string registration, int changes, params DateTime[] days)
        {
            // The header 0x76 0x01 opens the overview and 0x76 0x02 opens each day's block. Two
            // zeroed fields of 194 bytes each follow the header.
            List<byte> file = new List<byte> { 0x76, 0x01 };
            file.AddRange(new byte[2 * 194]);
            file.AddRange(Text(vin, 17));
            file.Add(0x2A);
            file.AddRange(Name(registration, 14));
            // The last day at 07:00 is written here and again two fields later. Between the two
            // copies sit zeroed bytes for the downloadable period and the slot status.
            file.AddRange(Number(Seconds(days.Last().AddHours(7)), 4));
            file.AddRange(new byte[8 + 1]);
            file.AddRange(Number(Seconds(days.Last().AddHours(7)), 4));
            file.AddRange(new byte[18]);
            // The company name written here is the one GetCompanyName must return for the imported
            // vehicle.
            file.AddRange(Name("Muster Transporte AG", 36));
            file.AddRange(new byte[] { 0, 0 });
            file.AddRange(new byte[128]);

            // These are the times of the four changes in minutes after midnight (00:00, 06:00,
            // 10:00, 18:00), paired index by index with their type codes.
            int[] minutes = { 0, 6 * 60, 10 * 60, 18 * 60 };
            int[] types = { 0, 3, 2, 0 };
            foreach (DateTime day in days)
            {
                // Earlier days always get all four changes. Only the last day is cut to the
                // requested count, so a count of 3 drops the 18:00 rest.
                int count = day == days.Last() ? changes : 4;
                file.AddRange(new byte[] { 0x76, 0x02 });
                file.AddRange(Number(Seconds(day), 4));
                file.AddRange(Number(100000, 3));
                // This block holds one card insertion record: holder surname and first name, card
                // type and nation bytes, the 16-character card number, expiry five years on, and
                // insertion at 05:50.
                file.AddRange(Number(1, 2));
                file.AddRange(Name("Muster", 36));
                file.AddRange(Name("Hans", 36));
                file.AddRange(new byte[] { 1, 0x2A });
                file.AddRange(Text("DCH0000012345600", 16));
                file.AddRange(Number(Seconds(day.AddYears(5)), 4));
                file.AddRange(Number(Seconds(day.AddHours(5).AddMinutes(50)), 4));
                file.AddRange(Number(100010, 3));
                // The remaining fixed-size card fields are zeroed. They are followed by the count
                // of activity changes.
                file.AddRange(new byte[1 + 4 + 3 + 19 + 1]);
                file.AddRange(Number(count, 2));
                for (int i = 0; i < count; i++)
                {
                    // Each change is a 16-bit word with the type shifted left by 11 and the minute
                    // of the day in the low bits. For example, drive at 06:00 gives (3 << 11) |
                    // 360 = 6504.
                    file.AddRange(Number((types[i] << 11) | minutes[i], 2));
                }

                // This adds one place record: a zeroed card number, an entry time of 06:00, then a
                // type byte, a nation byte and a region byte.
                file.Add(1);
                file.AddRange(new byte[18]);
                file.AddRange(Number(Seconds(day.AddHours(6)), 4));
                file.AddRange(new byte[] { 0, 0x2A, 0 });
                file.AddRange(Number(100012, 3));
                // The block ends with a zero count of specific-condition records and a zeroed
                // 128-byte signature.
                file.AddRange(Number(0, 2));
                file.AddRange(new byte[128]);
            }

            return file.ToArray();
        }

        private static long Seconds(DateTime time)
        {
            // Converts a time to seconds since 1 January 1970, the base of the file's 4-byte
            // times. The DateTime is used as it stands, without any time zone conversion.
            return (long)(time - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        private static byte[] Number(long value, int length)
        {
            // Writes big-endian, taking the most significant byte first. For example,
            // Number(100000, 3) gives 0x01 0x86 0xA0.
            return Enumerable.Range(0, length).Select(i => (byte)(value >> (8 * (length - 1 - i)))).ToArray();
        }

        private static byte[] Text(string text, int length)
        {
            // Pads the text with spaces to the length, encoded as ASCII. A longer text is not cut
            // and would shift every later field.
            return Encoding.ASCII.GetBytes(text.PadRight(length));
        }

        private static byte[] Name(string text, int length)
        {
            // Prefixes the code page byte 1 and pads the text to one byte less, so the result
            // totals length bytes.
            return new byte[] { 1 }.Concat(Text(text, length - 1)).ToArray();
        }
    }
}
