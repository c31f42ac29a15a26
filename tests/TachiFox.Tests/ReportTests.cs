/*
 * Stores drivers, driver activities, vehicles, vehicle day records, card insertions and special
 * days in the test database through the private helpers. It then creates week, month, ARV26,
 * special-day and movement reports and week and month exports, and compares the text of their
 * sections, which it finds by title. Activities are stored as changes: each status lasts until the
 * next stored change, which is why several tests store a change on a later day to close the last
 * span. The constructor sets German as the report language, so titles, check names and results are
 * matched as German strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MiniExcelLibs;
using TachiFox.Builders.Report;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Content.SpecialDayModel;
using TachiFoxLib.Models.Export;
using TachiFoxLib.Models.Report;
using TachiFoxLib.Models.Report.ARV;
using TachiFoxLib.Models.Report.Content;
using TachiFoxLib.Models.Report.Month;
using TachiFoxLib.Models.Report.Movement;
using TachiFoxLib.Models.Report.ReportModel;
using TachiFoxLib.Models.Report.Week;
using TachiFoxLib.Models.TachoDrive.InternalData.DataTypes;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;
using Xunit;
using static TachiFoxLib.Models.Base;

namespace TachiFox.Tests
{
    public class ReportTests : TempDataDirectory
    {
        /// <summary>
        /// Passed as the same constructor argument to every report and export below.
        /// </summary>
        private const int EU2006 = 1;

        public ReportTests()
        {
            // xUnit builds a new instance for each test, so this static is set again before every
            // one.
            BaseReport.ProgramLanguageID = (int)Language.German;
        }

        [Fact]
        public void WeekReportHoldsTheDayTotalsAndMarksTooLongDrivingAndBecomesAPdf()
        {
            User driver = SaveDriver("C1", "Aebi");
            DateTime monday = new DateTime(2024, 3, 4);
            // Monday: 4 h and 7 h driving (11 h, over the 10 h of a day), 13 h rest; Tuesday: 2 h work, 3 h driving; the next change the Monday after.
            SaveActivities(driver.ID, monday, (0, ActivityStatus.Rest), (6, ActivityStatus.Drive), (10, ActivityStatus.Rest),
                           (11, ActivityStatus.Drive), (18, ActivityStatus.Rest), (31, ActivityStatus.Work), (33, ActivityStatus.Drive),
                           (36, ActivityStatus.Rest), (7 * 24 + 5, ActivityStatus.Drive));

            WeekReport report = new WeekReport(driver, monday, monday.AddDays(6), EU2006, ReportTime.UTC);
            // This is set before the XML is written, and the root's ProgramName element is read
            // back from it.
            BaseReport.ProgramName = "Transporte AG";
            string xmlPath = Path + "WochenRapport.xml";
            new ReportBuilder { FilePath = xmlPath }.Write(report.XmlStore);

            XElement root = XDocument.Load(xmlPath).Root;
            Assert.Equal("Transporte AG", (string)root.Element("ProgramName"));
            // Monday is row 1, Sunday row 7 and the Total row is row 8.
            List<string[]> times = Rows(root, "Wochenzeiten");
            // Date, driving, work, standby, rest, total of the day.
            Assert.Equal(new[] { "11:00", "0:00", "0:00", "13:00", "11:00" }, times[1].Skip(1));
            Assert.EndsWith("04.03.2024", times[1][0]);
            // On Tuesday the Monday rest runs to 7:00 and a new rest runs from 12:00 to midnight,
            // so 7 h + 12 h = 19 h of rest; 3 h driving plus 2 h work give 5 h.
            Assert.Equal(new[] { "3:00", "2:00", "0:00", "19:00", "5:00" }, times[2].Skip(1));
            // The last change of the week lasts until the next stored change, past the end of the week.
            Assert.Equal(new[] { "0:00", "0:00", "0:00", "24:00", "0:00" }, times[7].Skip(1));
            // Rest is 152 h = 13 + 19 + 5 × 24 for Wednesday to Sunday, and driving is 11 + 3 = 14
            // h.
            Assert.Equal(new[] { "Total", "14:00", "2:00", "0:00", "152:00", "16:00" }, times[8]);

            Dictionary<string, string[]> checks = Rows(root, "Durchgeführte Prüfung").ToDictionary(r => r[0]);
            // The 11 h on Monday break the 10 h limit, and the cell after the result names the
            // day.
            Assert.Equal(new[] { "Nicht eingehalten", "04.03.2024" }, checks["Tageslenkzeit max. 10 Std."].Skip(1));
            Assert.Equal("Eingehalten", checks["Wöchentliche Lenkzeit"][1]);
            Assert.Equal("Eingehalten", checks["Wöchentliche Ruhezeit 45 Std."][1]);

            string pdfPath = Path + "WochenRapport.pdf";
            new iTextSharpExpt.Form1().CreatePDF(xmlPath, string.Empty, Path + "PIC" + System.IO.Path.DirectorySeparatorChar, pdfPath);
            // The first four bytes of every PDF file are the header %PDF.
            Assert.Equal("%PDF", new string(File.ReadAllBytes(pdfPath).Take(4).Select(b => (char)b).ToArray()));
        }

        [Fact]
        public void WeekReportCountsARestOverMidnightAsOneRest()
        {
            User driver = SaveDriver("C1", "Aebi");
            DateTime monday = new DateTime(2024, 3, 4);
            // Work from 5:00 to 16:00, Monday to Thursday: 13 h rest from 16:00 to 5:00, 8 h of it before midnight.
            for (int day = 0; day < 4; day++)
            {
                // Each 13 h rest begins at 16:00, with 8 h before midnight. Counted per calendar
                // day, that 8 h part would fall under the 9 h of a reduced rest, so the kept check
                // shows that the rest is taken whole.
                SaveActivities(driver.ID, monday.AddDays(day), (5, ActivityStatus.Work), (16, ActivityStatus.Rest));
            }

            // Sunday from 8:00 to 20:00, then 11 h rest into the next week. The next week: work from 7:00 to 17:00
            // Monday to Friday, Saturday from 3:00 to 7:00, then 48 h weekly rest to Monday 7:00.
            SaveActivities(driver.ID, monday.AddDays(6), (8, ActivityStatus.Work), (20, ActivityStatus.Rest));
            for (int day = 7; day < 12; day++)
            {
                SaveActivities(driver.ID, monday.AddDays(day), (7, ActivityStatus.Work), (17, ActivityStatus.Rest));
            }

            // Friday 17:00 to Saturday 3:00 is 10 h of rest. The rest from Saturday 7:00 to hour
            // 55, which is Monday 7:00, is the 48 h weekly rest that the second week is checked
            // for.
            SaveActivities(driver.ID, monday.AddDays(12), (3, ActivityStatus.Work), (7, ActivityStatus.Rest), (55, ActivityStatus.Work));

            // Builds the week from the given Monday and indexes its checks by the label in their
            // first cell.
            Dictionary<string, string[]> Checks(DateTime first) => Rows(new WeekReport(driver, first, first.AddDays(6), EU2006, ReportTime.UTC).XmlStore, "Durchgeführte Prüfung")
                .ToDictionary(r => r[0]);
            Dictionary<string, string[]> checks = Checks(monday);
            Assert.Equal("Eingehalten", checks["Verkürzte tägliche Ruhezeit 9 Std."][1]);
            Assert.Equal("Eingehalten", checks["Tägliche Ruhezeit 11 Std. (max. 3x pro Woche verkürzt)"][1]);
            Assert.Equal("Eingehalten", Checks(monday.AddDays(7))["Wöchentliche Ruhezeit 45 Std."][1]);
        }

        [Fact]
        public void WeekAndMonthReportsTakeADaysRestFromTheRestsThatBeginOnIt()
        {
            User driver = SaveDriver("C1", "Aebi");
            // Hours count from Thursday 29.2 at 0:00. Rest 12–36 is the 24 h into Friday, and
            // 47–55 is Friday's 8 h from 23:00. Rest 114–127 is Monday's 13 h, 143–149 is
            // Tuesday's 6 h and 153–175 is Wednesday's 22 h.
            DateTime thursday = new DateTime(2024, 2, 29);
            // 24 h rest from Thursday into Friday 1.3 (the month cuts it at 12 h), Friday's own 8 h; Monday night 13 h, Tuesday night 6 h, Wednesday 22 h.
            SaveActivities(driver.ID, thursday, (12, ActivityStatus.Rest), (36, ActivityStatus.Work), (47, ActivityStatus.Rest), (55, ActivityStatus.Work),
                           (58, ActivityStatus.Rest), (103, ActivityStatus.Work), (114, ActivityStatus.Rest), (127, ActivityStatus.Work),
                           (143, ActivityStatus.Rest), (149, ActivityStatus.Work), (153, ActivityStatus.Rest), (175, ActivityStatus.Work), (177, ActivityStatus.Rest));

            DateTime monday = new DateTime(2024, 3, 4);
            // Joins the cells after the check label: the result, then the flagged dates.
            string Flagged(WeekReport report) => string.Join(" ", Rows(report.XmlStore, "Durchgeführte Prüfung").Single(r => r[0] == "Verkürzte tägliche Ruhezeit 9 Std.").Skip(1));
            // In this week only Tuesday's 6 h falls under 9 h.
            Assert.Equal("Nicht eingehalten 05.03.2024", Flagged(new WeekReport(driver, monday, monday.AddDays(6), EU2006, ReportTime.UTC)));
            // The month also flags Friday 1.3. The 24 h rest began on Thursday, so Friday is
            // judged by its own 8 h, which begins on it.
            Assert.Equal("Nicht eingehalten 01.03.2024, 05.03.2024", Flagged(new MonthReport(driver, new DateTime(2024, 3, 1), new DateTime(2024, 3, 31), EU2006, ReportTime.UTC)));
        }

        [Fact]
        public void Arv26CountsTheWorkOfTheTwentySixWeeksAndTheirSpecialDays()
        {
            User driver = SaveDriver("C1", "Aebi");
            // The 26 weeks up to the week of 12.6.2024 begin on Monday 18.12.2023.
            SaveActivities(driver.ID, new DateTime(2023, 12, 11), (8, ActivityStatus.Work), (18, ActivityStatus.Rest));
            // The work of 11.12.2023 falls before the 26 weeks and is left out; this day gives 4 h
            // driving and 4 h work.
            SaveActivities(driver.ID, new DateTime(2024, 1, 10), (8, ActivityStatus.Drive), (12, ActivityStatus.Work), (16, ActivityStatus.Rest));
            // Holidays (type 11) count for the 26 weeks, night-work compensation (type 17) does not.
            SaveSpecialDay(driver, new DateTime(2024, 3, 1), 11, true, TimeSpan.Zero);
            SaveSpecialDay(driver, new DateTime(2024, 3, 4), 17, true, TimeSpan.Zero);
            // Start and end are the same day, and the report reaches back 26 weeks from that day's
            // week.
            ARV26Report report = new ARV26Report(driver, new DateTime(2024, 6, 12), new DateTime(2024, 6, 12), EU2006, ReportTime.UTC);

            List<string[]> history = Rows(report.XmlStore, "26-Wochen-Verlauf");
            // There is one row per week plus three more, and the first week sits at index 1.
            Assert.Equal(26 + 3, history.Count);
            Assert.EndsWith("18.12.2023 - 24.12.2023", history[1][1]);
            // 8 h of the day inside and the full special day (8:30).
            Assert.Equal("16:30", history.Single(r => r[0] == "Total")[2]);
        }

        [Fact]
        public void SpecialDayReportCountsFullDaysAsFullTimeWorkHoursAndPartDaysByDuration()
        {
            User driver = SaveDriver("C1", "Aebi");
            SaveSpecialDay(driver, new DateTime(2024, 5, 2), 11, true, TimeSpan.Zero);
            SaveSpecialDay(driver, new DateTime(2024, 5, 3), 12, false, new TimeSpan(2, 15, 0));
            // This day is outside the 2024 range of the report, so it adds no row.
            SaveSpecialDay(driver, new DateTime(2025, 1, 2), 11, true, TimeSpan.Zero);
            SpecialDayReport report = new SpecialDayReport(driver, new DateTime(2024, 1, 1), new DateTime(2024, 12, 31), EU2006, ReportTime.UTC)
            {
                FullTimeWorkHours = new TimeSpan(8, 0, 0)
            };

            List<string[]> rows = Rows(report.XmlStore, "Sondertage");
            // In column 3 the full day counts as the 8 h of FullTimeWorkHours and the part day as
            // its 2:15. The last row sums them to 10:15.
            Assert.Equal(new[] { "8:00", "2:15", "10:15" }, rows.Skip(1).Select(r => r[3]));
        }

        [Fact]
        public void MovementReportOfAVehicleListsTheDriversOfTheCardInsertions()
        {
            VIN vin = SaveVin();
            DateTime day = new DateTime(2024, 4, 9);
            // The card goes in at 6:30 with the odometer at 1000, before the 7:00–9:00 drive, so
            // that drive is reported under this holder.
            SaveInsertion(vin, SaveVehicleDay(vin, day, 1000, (7, ActivityStatus.Drive, false), (9, ActivityStatus.Rest, false)), "Muster", day.AddHours(6.5), 1000);

            ActivityCollection activities = PRDT_Activities.LoadActivities((int)vin.ID, day, day, true, false, false);
            MovementReportBase report = new MovementAllDriverReport((int)vin.ID, activities, day, day, EU2006);

            XmlSection section = report.XmlStore.Sections.Single();
            // The section title carries the holder as surname, then first name.
            Assert.Equal("Bewegungen: Muster, Hans", section.Title);
            Assert.Equal(new[] { "07:00", "09:00", "2:00", "0:00", "Muster, Hans" }, section.Rows[1].Cells.Skip(1).Take(5));
        }

        [Fact]
        public void MovementReportCountsTheKilometresOfAUseOnceAndTheLastDayOfAVehicleUpToTheNextStoredDay()
        {
            User driver = SaveDriver("C1", "Aebi");
            DateTime day = new DateTime(2024, 4, 10);
            SaveActivities(driver.ID, day, (8, ActivityStatus.Drive), (18, ActivityStatus.Rest), (32, ActivityStatus.Drive), (40, ActivityStatus.Rest));
            // 500 km from 10.04 8:00 to 11.04 10:00, then 150 km on 11.04.
            Assert.True(Vehicle.SaveNew(driver.ID, 1, day.AddHours(8), day.AddHours(34), 1000, 1500, "CH", "ZH 1234"));
            Assert.True(Vehicle.SaveNew(driver.ID, 1, day.AddHours(35), day.AddHours(40), 1500, 1650, "CH", "ZH 1234"));
            // The uses of 500 km (10.4 8:00 to 11.4 10:00) and 150 km add up to 650 over the two
            // days. The use that spans midnight is counted once.
            Assert.Equal("650", new MovementDayReport(driver, day, day.AddDays(1), EU2006, ReportTime.UTC).XmlStore.Sections.Single().Rows.Last().Cells.Last());

            VIN vin = SaveVin();
            SaveVehicleDay(vin, day, 1000, (7, ActivityStatus.Drive, false), (9, ActivityStatus.Rest, false));
            // The next stored day is 12.4 at 1300 km, so the last day, 10.4, counts 1300 − 1000 =
            // 300 km across the day that has no record.
            SaveVehicleDay(vin, day.AddDays(2), 1300, (0, ActivityStatus.Rest, false));
            ActivityCollection activities = PRDT_Activities.LoadActivities((int)vin.ID, day, day, true, false, false);
            Assert.Equal("300", new MovementDriverDayReport((int)vin.ID, activities, day, day, EU2006).XmlStore.Sections.Single().Rows.Last().Cells.Last());
        }

        [Fact]
        public void MovementReportSectionsPerVehicleOrDriverHoldTheirShareOfTheDay()
        {
            User driver = SaveDriver("C1", "Aebi");
            DateTime day = new DateTime(2024, 4, 10);
            SaveActivities(driver.ID, day, (7, ActivityStatus.Drive), (11, ActivityStatus.Rest), (12, ActivityStatus.Drive), (16, ActivityStatus.Rest));
            // Each drive takes the vehicle whose use covers it. The 7–11 drive falls in the
            // 6:00–11:30 use of 100 km, and the 12–16 drive in the 11:30–17:00 use of 120 km.
            Assert.True(Vehicle.SaveNew(driver.ID, 1, day.AddHours(6), day.AddHours(11.5), 1000, 1100, "CH", "BE 5678"));
            Assert.True(Vehicle.SaveNew(driver.ID, 1, day.AddHours(11.5), day.AddHours(17), 5000, 5120, "CH", "AG 4711"));
            List<XmlSection> sections = new MovementAllVehicleReport(driver, day, day, EU2006, ReportTime.UTC).XmlStore.Sections;
            // Begin, end, driving, work, vehicle, km.
            Assert.Equal(new[] { "12:00", "16:00", "4:00", "0:00", "CH AG 4711", "120" }, sections[0].Rows[1].Cells.Skip(1));
            Assert.Equal(new[] { "07:00", "11:00", "4:00", "0:00", "CH BE 5678", "100" }, sections[1].Rows[1].Cells.Skip(1));
            // The report of one vehicle takes the same share.
            Assert.Equal(sections[1].Rows[1].Cells, new MovementVehicleReport(driver, day, day, EU2006, ReportTime.UTC, "BE 5678").XmlStore.Sections.Single().Rows[1].Cells);

            VIN vin = SaveVin();
            long record = SaveVehicleDay(vin, day, 1000, (7, ActivityStatus.Drive, false), (9, ActivityStatus.Rest, false), (13, ActivityStatus.Drive, false),
                                         (15, ActivityStatus.Rest, false));
            // The insertions at 6:30 and 12:00 split the day. Each holder gets the drive after
            // their insertion, and the kilometres from their odometer reading to the next one.
            SaveInsertion(vin, record, "Muster", day.AddHours(6.5), 1000);
            SaveInsertion(vin, record, "Keller", day.AddHours(12), 1100);
            SaveVehicleDay(vin, day.AddDays(1), 1250, (0, ActivityStatus.Rest, false));
            ActivityCollection activities = PRDT_Activities.LoadActivities((int)vin.ID, day, day, true, false, false);
            sections = new MovementAllDriverReport((int)vin.ID, activities, day, day, EU2006).XmlStore.Sections;
            // 150 = 1250 at the next stored day − 1100 at the second insertion; in the row below,
            // 100 = 1100 − 1000.
            Assert.Equal(new[] { "13:00", "15:00", "2:00", "0:00", "Keller, Hans", "150" }, sections[0].Rows[1].Cells.Skip(1));
            Assert.Equal(new[] { "07:00", "09:00", "2:00", "0:00", "Muster, Hans", "100" }, sections[1].Rows[1].Cells.Skip(1));
            Assert.Equal(sections[1].Rows[1].Cells, new MovementDriverReport((int)vin.ID, activities, day, day, EU2006, new HolderName("Muster", "Hans")).XmlStore.Sections.Single().Rows[1].Cells);
        }

        [Fact]
        public void VehicleReportAndExportLeaveTheCoDriverSlotOut()
        {
            VIN vin = SaveVin();
            DateTime day = new DateTime(2024, 4, 9);
            // The co-driver entries (work 8–9 and rest from 9) are left out. The driver slot's
            // drive therefore runs from 7:00 to the next driver-slot change at 10:30, which is
            // 3:30.
            SaveVehicleDay(vin, day, 1000, (7, ActivityStatus.Drive, false), (8, ActivityStatus.Work, true), (9, ActivityStatus.Rest, true),
                           (10.5, ActivityStatus.Rest, false));

            ActivityCollection activities = PRDT_Activities.LoadActivities((int)vin.ID, day, day, true, false, false);
            Assert.Equal("3:30", new MovementDriverDayReport((int)vin.ID, activities, day, day, EU2006).XmlStore.Sections.Single().Rows.Last().Cells[3]);
            // As the export handler loads them: by the days of the day records.
            activities = PRDT_Activities.LoadActivities((int)vin.ID, day, day.AddDays(6), true, true, true);
            Assert.Equal("09.04.2024 07:00 Lenken 3:30", string.Join(" ", new WeekExport(activities, day, day.AddDays(6), EU2006).Table.Rows[0].ItemArray));
            // The month export takes the whole month of the day picked.
            var month = new GUI.ViewData.UserControlData.SelectExportMonthViewData((int)vin.ID, ReportTime.UTC, GUI.ViewData.BaseViewData.DataContextType.Vehicles, null) { SelectedDate = day };
            Assert.Equal(new[] { new DateTime(2024, 4, 1), new DateTime(2024, 4, 30) }, new[] { month.StartDate, month.EndDate });
        }

        [Fact]
        public void MonthExportOfADriverWritesOneRowPerActivityToExcel()
        {
            User driver = SaveDriver("C1", "Aebi");
            // Hours count from 29.2. Rest runs from 22:00, then on 1.3 there is a drive 6:00–9:30
            // and work 9:30–12:00. Rest runs from 12:00 until the next change on 1.4 at 6:00.
            SaveActivities(driver.ID, new DateTime(2024, 2, 29), (22, ActivityStatus.Rest), (30, ActivityStatus.Drive), (33.5, ActivityStatus.Work),
                           (36, ActivityStatus.Rest), (31 * 24 + 30, ActivityStatus.Drive));

            MonthExport export = new MonthExport(driver, new DateTime(2024, 3, 15), EU2006, ReportTime.UTC);
            string path = Path + "export.xlsx";
            ExportBuilder.Write(export.Table, path);

            List<IDictionary<string, object>> rows = MiniExcel.Query(path, true).Cast<IDictionary<string, object>>().ToList();
            // The rest begun on 29.2 gives no row. The rest from 12:00 shows 12:00, its span to
            // the end of 1.3.
            Assert.Equal(new[] { "01.03.2024 06:00 Lenken 3:30", "01.03.2024 09:30 Arbeit 2:30", "01.03.2024 12:00 Ruhe 12:00" },
                         rows.Select(r => string.Join(" ", r.Values)));
        }

        private static User SaveDriver(string cardNumber, string lastName)
        {
            User driver = new User { CardNumber = cardNumber, LastName = lastName, FirstName = "Anna" };
            Assert.True(driver.Save());
            return driver;
        }

        /// <summary>
        /// Each tuple is an hour offset from day and may exceed 24 to reach later days. TatArt and
        /// TatArtID are both set from the status.
        /// </summary>
        private static void SaveActivities(int userID, DateTime day, params (double Hours, ActivityStatus Status)[] changes)
        {
            foreach ((double hours, ActivityStatus status) in changes)
            {
                Assert.True(new Activity { FK_UserID = userID, Zeit = day.AddHours(hours), TatArt = status, TatArtID = (int)status }.SaveNewActivity());
            }
        }

        private static VIN SaveVin()
        {
            VIN vin = new VIN { BeginDate = new DateTime(2024, 1, 1), EndDate = new DateTime(2024, 1, 1), State = VIN.StateOfVehicle.Active, IsActive = true };
            // The registration number sits on a nested object and is set before Save.
            vin.VehicleRegistrationNumber.vehicleRegNumber = "ZH 1234";
            Assert.True(vin.Save());
            return vin;
        }

        /// <summary>
        /// Stores one day record of a vehicle with its odometer at midnight, which the movement
        /// reports use for kilometres. It returns the record ID for SaveInsertion, and the CoDriver
        /// flag goes into Platz as its string form.
        /// </summary>
        private static long SaveVehicleDay(VIN vin, DateTime day, long odometer, params (double Hours, ActivityStatus Status, bool CoDriver)[] changes)
        {
            PRDT_Activities record = new PRDT_Activities { VinID = vin.ID, ActivityDate = day, OdoMeterValueMidnight = odometer };
            record.Activities.AddRange(changes.Select(c => new Activity { Zeit = day.AddHours(c.Hours), TatArt = c.Status, Platz = c.CoDriver.ToString() }));
            Assert.True(record.Save());
            return record.ID;
        }

        private static void SaveInsertion(VIN vin, long record, string surname, DateTime time, long odometer)
        {
            // The card number is 10000000 followed by the surname padded with zeros to eight
            // characters. Each surname of up to eight letters therefore gets its own 16-character
            // number.
            VuCardIWData.Save(record, vin.ID, new VuCardIWRecord(new HolderName(surname, "Hans"), new FullCardNumber("10000000" + surname.PadRight(8, '0')),
                                                                 new TimeReal(time), new OdometerShort(odometer)));
        }

        private static void SaveSpecialDay(User driver, DateTime day, long typeID, bool isFullDay, TimeSpan duration)
        {
            // Save returns a number, and success is taken as a value above zero.
            Assert.True(new SpecialDay { UserID = driver.ID, SpecialDayTypeID = typeID, StartDate = day, EndDate = day, IsFullDay = isFullDay, Duration = duration }.Save() > 0);
        }

        private static List<string[]> Rows(XElement root, string title)
        {
            // Single throws when no section, or more than one, has the title, so a renamed title
            // fails the test at once.
            return root.Elements("Section").Single(s => (string)s.Element("Title") == title).Elements("Row")
                       .Select(r => r.Elements("Cell").Select(c => (string)c).ToArray()).ToList();
        }

        private static List<string[]> Rows(XmlStore store, string title)
        {
            // The same lookup as above, on an XmlStore that has not been written to XML.
            return store.Sections.Single(s => s.Title == title).Rows.Select(r => r.Cells.ToArray()).ToList();
        }
    }
}
