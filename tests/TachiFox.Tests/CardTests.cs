/*
 * Writes driver and company card files byte by byte, reads them back through DataFileReader or the
 * card classes, and checks what ends up in the database: the driver, activities, vehicle and
 * reading date, a repeated import, the company card, archive restore and deletion up to a date.
 * The helpers at the end compose each file: Word and Time give big-endian numbers, Text gives
 * padded ASCII fields with an optional leading code-page byte, and Block puts a header in front of
 * each field. WriteDriverCardFile lays out one card with two days and one vehicle, and
 * ReadDriverCardFile turns such a file into the DriverCardDataType that the save methods take.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using DataFileReader;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Directory;
using TachiFoxLib.Models.Export.Tachodrive;
using TachiFoxLib.Models.SmartCard;
using Xunit;
using static TachiFoxLib.Models.Base;

namespace TachiFox.Tests
{
    /// <summary>
    /// Driver and company cards through the card files, built here in the first-generation card-file
    /// layout (blocks of file id, type, length, data).
    /// </summary>
    public class CardTests : TempDataDirectory
    {
        /// <summary>
        /// The same number goes into the identification block and into the archive file names, so
        /// the stored user and the archive search match.
        /// </summary>
        private const string CardNumber = "S000012345678001";
        private static readonly DateTime Day1 = new DateTime(2026, 11, 2), Day2 = new DateTime(2026, 11, 3);
        /// <summary>
        /// Written as the card's last reading time; the tests expect it back as the import date and
        /// in the restored data.
        /// </summary>
        private static readonly DateTime Reading = Day2.AddHours(18);

        [Fact]
        public void ADriverCardFileStoresItsDriverActivitiesAndVehiclesOnce()
        {
            string file = WriteDriverCardFile(Path + "C_card.DDD");

            DriverCardDataType data = ReadDriverCardFile(file);
            // The database starts empty, so this driver is new.
            Assert.True(data.driverInfo.IsNewUser);
            Assert.Equal(Day1.AddHours(6), data.driverActivity.dtFirstEvent);
            Assert.Equal(Day2.AddHours(12), data.driverActivity.dtLastEvent);
            SaveResult result = new Card().SaveCardData(data);
            // Two working days and six activity changes, three per day, all stored on the first
            // save.
            Assert.Equal(new[] { 2, 6, 0 }, new[] { result.NbrWorkingDayStored, result.NbrActivityStored, result.NbrActivityNotStored });

            User user = User.LoadCollection().Single();
            Assert.Equal(new[] { CardNumber, "Muster", "Hans", "1980-05-17" }, new[] { user.CardNumber, user.LastName, user.FirstName, user.DateOfBirth });
            // The import date comes from the reading-time block, not from the activities.
            Assert.Equal(Reading, Import.GetLastImportDate(user.ID));
            ActivityCollection activities = Activity.LoadActivities(user.ID, ReportTime.UTC);
            // Times are the minutes carried in each change word: 360, 600 and 660 on day 1 give
            // 06:00, 10:00 and 11:00; 0, 420 and 720 on day 2 give 00:00, 07:00 and 12:00.
            Assert.Equal(new[] { Day1.AddHours(6), Day1.AddHours(10), Day1.AddHours(11), Day2, Day2.AddHours(7), Day2.AddHours(12) }, activities.Select(a => a.Zeit));
            // The card-withdrawn change at 00:00 of day 2 comes back as the unknown status.
            Assert.Equal(new[] { ActivityStatus.Drive, ActivityStatus.Work, ActivityStatus.Rest, ActivityStatus.PeriodWithUnknownStatus, ActivityStatus.Drive, ActivityStatus.Rest }
                         .Cast<int>(), activities.Select(a => a.TatArtID));
            Assert.Equal("BE 12345", Vehicle.LoadVehicles(user.ID, Day1, ReportTime.UTC).Single().VuRegistrationNumber);

            // The same card again: the driver is known and nothing is added.
            data = ReadDriverCardFile(file);
            Assert.True(data.driverInfo.CardNumberExist);
            result = new Card().SaveCardData(data);
            Assert.True(result.IsEntryExist);
            // On the second save all six changes are reported as not stored, and the table still
            // holds six rows.
            Assert.Equal(new[] { 0, 6 }, new[] { result.NbrActivityStored, result.NbrActivityNotStored });
            Assert.Equal(6, Activity.LoadActivities(user.ID, ReportTime.UTC).Count());
            Assert.Single(User.LoadCollection());
        }

        [Fact]
        public void ADriverCardFileWhoseNewDriverIsNotLetInStoresNothing()
        {
            // The import's driver check finds no licence here (no storage folder is registered) and
            // cannot show its dialogs: the new driver is refused as at the driver limit.
            UserInfoViewData.ImportDriverDDD(WriteDriverCardFile(Path + "C_card.DDD"), Path);

            Assert.Empty(User.LoadCollection());
            // The activity table is counted directly, so no row can go unseen because no user was
            // created.
            Assert.Equal(0, Convert.ToInt32(BaseModelData.Database.Scalar("SELECT COUNT(*) FROM DriverActivities")));
        }

        [Fact]
        public void ACompanyCardFileGivesItsCardWhichIsStoredOnce()
        {
            // Company holder: name and address of 36 bytes each with their code page, then a
            // two-byte language.
            byte[] holder = Text("Transport AG", 36, true).Concat(Text("Bahnhofstrasse 1, Bern", 36, true)).Concat(Text("de", 2, false)).ToArray();
            string file = Path + "COMPANY_card.DDD";
            // The first four bytes of the first block come back as the chip IC "12345678"; the
            // second block is the identification with the company holder.
            File.WriteAllBytes(file, Block(0x0005, new byte[] { 0x12, 0x34, 0x56, 0x78, 1, 2, 3, 4 })
                                     .Concat(Block(0x0520, Identification("C000098765432100", holder))).ToArray());

            Card card = Card.CreateCard(file, true);
            DBCard dbCard = card.ReadCompanyCard(file);
            Assert.Equal(CardRespType.CompanyDataFound, card.CardResponse);
            Assert.Equal(new[] { "12345678", "C000098765432100", "Transport AG" }, new[] { dbCard.CardChipIC, dbCard.CardNumber, dbCard.CompanyName });
            // Not yet stored, so the first read reports CompanyDataFound; after SaveCard the same
            // file reports NewCardDataFoundInDb.
            Assert.False(CardDBManager.isEntryInDb(dbCard.CardChipIC));

            Assert.True(new CardDBManager().SaveCard(dbCard));
            Assert.True(CardDBManager.isEntryInDb(dbCard.CardChipIC));
            card.ReadCompanyCard(file);
            Assert.Equal(CardRespType.NewCardDataFoundInDb, card.CardResponse);
        }

        [Fact]
        public void ANewCompanyCardWhoseValidityBeginsAfterItsExpiryCannotBeSaved()
        {
            ManageCompanyCardViewData data = new ManageCompanyCardViewData("12345678");
            // As the binding engine does, each changed property is validated again.
            data.PropertyChanged += (sender, e) => _ = data[e.PropertyName];
            data.CardExpiryDate = new DateTime(2027, 1, 1);
            data.CardValidityBegin = new DateTime(2026, 1, 1);
            // A validity start before the expiry passes every check.
            Assert.True(data.CanSave);

            data.CardValidityBegin = new DateTime(2027, 6, 1);
            // June 2027 lies after the January 2027 expiry, so saving is refused.
            Assert.False(data.CanSave);
            // A validation attribute without its own message still fails with the default one.
            Assert.NotEmpty(new Required()[nameof(Required.Name)]);
        }

        /// <summary>
        /// A minimal IDataErrorInfo whose only property carries a Required attribute with no
        /// message; its indexer runs InputValidation on a Name left null.
        /// </summary>
        public class Required : System.ComponentModel.IDataErrorInfo
        {
            [System.ComponentModel.DataAnnotations.Required]
            public string Name { get; set; }
            public string Error => null;
            public string this[string columnName] => GUI.ViewData.UserControlData.CardNS.InputValidation<Required>.Validate(this, columnName);
        }

        [Fact]
        public void RestoreBinaryFilesGivesTheArchivedCardsData()
        {
            CardArchiv archive = new CardArchiv(Path + "CardArchiv\\");
            archive.Create();
            string archived = WriteDriverCardFile(archive.Path + "20261103_180000_" + CardNumber + "_DriverCardData.ddd");
            // A second copy outside the archive, with the same file name.
            File.Copy(archived, Path + System.IO.Path.GetFileName(archived));

            // The Day2 archive files under the card-data filter plus the outside copy: two paths
            // that share one file name.
            string[] files = archive.GetFilesWithPattern(Day2, Day2, BaseDirectory.CardDataFileFilter).Concat(new[] { Path + System.IO.Path.GetFileName(archived) }).ToArray();
            // Filtering on the time stamps in the names leaves one of the two paths.
            DriverCard.FilterFilterPathWithTimeStamp(ref files);
            Assert.Single(files);

            // The returned list mixes types; the test picks the activity, the reading date and the
            // user by type, each exactly once.
            List<object> restored = new DriverCard(string.Empty, false).RestoreBinaryFiles(files, false);
            DriverCardDataType imported = ReadDriverCardFile(archived);
            DriverActivityType activity = restored.OfType<DriverActivityType>().Single();
            Assert.Equal(new[] { imported.driverActivity.dtFirstEvent, imported.driverActivity.dtLastEvent, Reading },
                         new[] { activity.dtFirstEvent, activity.dtLastEvent, restored.OfType<DateTime>().Single() });
            Assert.Equal(imported.driverInfo.CompleteName, restored.OfType<User>().Single().CompleteName);
        }

        [Fact]
        public void DeletingOldDataRemovesTheDriversRowsAndArchiveFilesUpToTheDate()
        {
            string file = WriteDriverCardFile(Path + "card.DDD");
            new Card().SaveCardData(ReadDriverCardFile(file));
            int userID = User.LoadCollection().Single().ID;
            CardArchiv archive = new CardArchiv(Path + "CardArchiv\\");
            archive.Create();
            // Two archive copies, stamped with Day1 and with Day2 in their names.
            File.Copy(file, archive.Path + "20261102_180000_" + CardNumber + "_DriverCardData.ddd");
            File.Copy(file, archive.Path + "20261103_180000_" + CardNumber + "_DriverCardData.ddd");

            // What CardDataWorker does for the cut-off date.
            Activity.DeleteRecs(userID, Day1);
            WorkingDay.DeleteRecs(userID, Day1);
            // The search runs from the earliest date to Day1, so only the 20261102 file matches.
            foreach (FileInfo old in archive.GetFileInfosWithPattern(default(DateTime), Day1, new List<string> { "*DriverCardData*.???" }, archive.FilesStartsWith))
            {
                archive.DeleteOldFile(old.FullName);
            }

            // Day1's rows go even though they fall after its midnight, so the cut-off day counts
            // whole.
            Assert.True(Activity.LoadActivities(userID, ReportTime.UTC).All(a => a.Zeit >= Day2));
            Assert.Equal(Day2, WorkingDay.GetLastDate(userID));
            Assert.Equal(new[] { "20261103" }, archive.Files.Select(f => f.Name.Substring(0, 8)));
        }

        [Fact]
        public void WithoutAReaderTheReaderAndTheCardSaySo()
        {
            CardReader reader = new CardReader();
            // Runs where no reader is attached; either failure response is accepted, but each must
            // map to its own resource message.
            Assert.False(reader.IsCardReaderAvailable);
            Assert.Contains(reader.CardReaderResponse, new[] { CardReaderRespType.NoCardReader, CardReaderRespType.InitError });
            Assert.Equal(reader.CardReaderResponse == CardReaderRespType.NoCardReader ? TachiFoxLib.Properties.Resources.MsgCardReaderNoCardReader
                             : TachiFoxLib.Properties.Resources.MsgCardReaderInitError,
                         CardReader.GetResponseMessage(reader.CardReaderResponse));

            Card card = Card.CreateCard(Path);
            Assert.False(card.IsCardAvailable);
            // Without a card, ReadCard throws a plain Exception carrying the no-card message and
            // sets the response to NoCard.
            Assert.Equal(TachiFoxLib.Properties.Resources.MsgCardNoCard, Assert.Throws<Exception>(() => card.ReadCard()).Message);
            Assert.Equal(CardRespType.NoCard, card.CardResponse);
        }

        /// <summary>
        /// The driver-card file through DataFileReader and its XML, as the .ddd import reads it.
        /// </summary>
        private static DriverCardDataType ReadDriverCardFile(string file)
        {
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                // Disposing the writer at the end of the using block flushes the XML into the
                // builder before it is read below.
                DriverCardDataFile.Create().Process(file, writer);
            }

            using (StringReader reader = new StringReader(xml.ToString()))
            {
                // The XML is deserialized as DriverData and converted to the model type that
                // Card.SaveCardData takes.
                return DriverCardDataType.ConvertFrom((DriverData)new XmlSerializer(typeof(DriverData)).Deserialize(reader));
            }
        }

        /// <summary>
        /// Hans Muster's card: day 1 drive 06:00, work 10:00, rest 11:00; day 2 card withdrawn
        /// (rest) 00:00, drive 07:00, rest 12:00, in a cyclic buffer where both records wrap; one
        /// vehicle; read at Reading.
        /// </summary>
        private static string WriteDriverCardFile(string file)
        {
            // Holder: last and first name, 36 bytes each, then four date bytes that the test
            // expects back as 1980-05-17, then the language.
            byte[] holder = Text("Muster", 36, true).Concat(Text("Hans", 36, true)).Concat(new byte[] { 0x19, 0x80, 0x05, 0x17 }).Concat(Text("de", 2, false)).ToArray();
            // Each change ORs activity bits onto minutes after midnight: 0x1800 | 360 is drive at
            // 06:00, 0x1000 | 600 is work at 10:00, and 660 alone is rest at 11:00.
            byte[] day1 = DailyRecord(Day1, 0x1800 | 360, 0x1000 | 600, 660);
            // 0x2000 with minute 0 is the card-withdrawn change at 00:00.
            byte[] day2 = DailyRecord(Day2, 0x2000, 0x1800 | 420, 720);
            byte[] records = day1.Concat(day2).ToArray();
            // Each record is 18 bytes (12 plus two per change), so size is 36 and oldest is 36 -
            // 18 - 3 = 15. Day 1 fills bytes 15 to 32; day 2 starts at 33 and its last 15 bytes
            // wrap to the front.
            int size = records.Length, oldest = size - day1.Length - 3;
            byte[] buffer = new byte[size];
            for (int i = 0; i < size; i++)
            {
                // Record byte i goes to (oldest + i) % size, which rotates the records into the
                // cyclic buffer.
                buffer[(oldest + i) % size] = records[i];
            }

            // Two words go ahead of the buffer: the oldest record at 15 and the newest at (15 +
            // 18) % 36 = 33.
            byte[] activity = Word(oldest).Concat(Word((oldest + day1.Length) % size)).Concat(buffer).ToArray();
            // One vehicle used from Day1 05:30 to 17:00 with registration BE 12345, after a zero
            // word and six fixed bytes.
            byte[] vehicles = Word(0).Concat(new byte[] { 0, 0x03, 0xE8, 0, 0x05, 0x46 }).Concat(Time(Day1.AddHours(5.5))).Concat(Time(Day1.AddHours(17)))
                                     .Concat(new byte[] { 0x0A }).Concat(Text("BE 12345", 14, true)).Concat(Word(1)).Concat(new byte[31]).ToArray();
            // Four blocks in order: identification, activity buffer, vehicles and reading time.
            File.WriteAllBytes(file, Block(0x0520, Identification(CardNumber, holder)).Concat(Block(0x0504, activity)).Concat(Block(0x0505, vehicles))
                                     .Concat(Block(0x050E, Time(Reading))).ToArray());
            return file;
        }

        /// <summary>
        /// A daily record with its activity changes (slot, crew, card status, activity, minutes).
        /// </summary>
        private static byte[] DailyRecord(DateTime day, params int[] changes)
        {
            // The second word is the record length, 12 header bytes plus two per change: 18 for
            // three changes.
            return Word(0).Concat(Word(12 + 2 * changes.Length)).Concat(Time(day)).Concat(new byte[] { 0x00, 0x01 }).Concat(Word(350))
                          .Concat(changes.SelectMany(Word)).ToArray();
        }

        private static byte[] Identification(string cardNumber, byte[] holder)
        {
            return new byte[] { 0x0A }.Concat(Text(cardNumber, 16, false)).Concat(Text("ASTRA", 36, true)).Concat(Time(Day1)).Concat(Time(Day1))
                                      .Concat(Time(Day1.AddYears(5))).Concat(holder).ToArray();
        }

        private static byte[] Block(int fid, byte[] data)
        {
            // Header: a two-byte file id, a zero type byte and a two-byte length; the length keeps
            // only its low 16 bits.
            return Word(fid).Concat(new byte[] { 0 }).Concat(Word(data.Length)).Concat(data).ToArray();
        }

        private static byte[] Word(int value)
        {
            // Big-endian, keeping only the low 16 bits of value.
            return new[] { (byte)(value >> 8), (byte)value };
        }

        private static byte[] Time(DateTime time)
        {
            // Seconds from 1970-01-01 to the unzoned DateTime, written big-endian in four bytes;
            // the tests expect these times back unchanged.
            uint seconds = (uint)(time - new DateTime(1970, 1, 1)).TotalSeconds;
            return new[] { (byte)(seconds >> 24), (byte)(seconds >> 16), (byte)(seconds >> 8), (byte)seconds };
        }

        private static byte[] Text(string text, int length, bool withCodePage)
        {
            // With a code page, the field is a byte 1 plus the text padded to length - 1, so it is
            // length bytes; without one, the text is padded to length. PadRight never shortens, so
            // longer text gives a longer field.
            return (withCodePage ? new byte[] { 1 } : new byte[0]).Concat(Encoding.ASCII.GetBytes(text.PadRight(withCodePage ? length - 1 : length))).ToArray();
        }
    }
}
