/*
 * Covers holiday calendars and special days. The tests read the shipped holiday file, save and
 * update a scheme tree, and sync a scheme's days into a driver's special days. They also save
 * full-day series and part days through the edit view data, name calendars for the driver list,
 * and check that a duplicate place is refused. CreateYears and CreateScheme build the tree the
 * tests save: one country, region and community holding the given years, each year with New Year
 * and Christmas. Schemes are saved before users point at them, and the ids Save returns are what
 * users and loads refer to.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TachiFox.GUI.ViewData.UserControlData;
using TachiFoxLib;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Content.HolidayModel;
using TachiFoxLib.Models.Content.SpecialDayModel;
using Xunit;

namespace TachiFox.Tests
{
    public class HolidayTests : TempDataDirectory
    {
        [Fact]
        public void TheShippedTemplateIsCopiedToTheDataFolderAndReadIntoYearsWithDays()
        {
            // Where the template is expected inside the temporary data folder.
            string path = System.IO.Path.Combine(Path, "PublicHolidays", "Feiertage.xml");

            // After ReadFromFile the template file exists at that path, which the test checks
            // next.
            List<HolidayYear> years = HolidayScheme.ReadFromFile(path).GetYears();

            Assert.True(File.Exists(path));
            // The file must contain the current year, so this check depends on the clock.
            Assert.Contains(years, year => year.Year == DateTime.Now.Year);
            Assert.All(years, year =>
            {
                Assert.NotEmpty(year.HolidayDays);
                Assert.All(year.HolidayDays, day => Assert.Equal(year.Year, day.Date.Year));
                Assert.All(year.HolidayDays, day => Assert.False(string.IsNullOrEmpty(day.DisplayName)));
            });
        }

        [Fact]
        public void ASchemeKeepsItsActiveYearsWithTheirDaysAndUpdateDropsADeselectedYear()
        {
            // The seeded default calendar stays out of the day overview.
            HolidaySchemeFlat.CreateInstance(-1, "-", "0", "0", "0", "0", "0", "0", "0", DateTime.Now, DateTime.Now, "TF2-Pro", "", "default", null).Save();
            // Three years, of which only the first two are set active below.
            List<HolidayYear> years = CreateYears(2026, 2027, 2028);
            HolidayScheme scheme = CreateScheme(years);
            years[0].IsActive = years[1].IsActive = true;

            int id = scheme.Save();

            // Only the active years were stored, so 2028 is absent from the community.
            HolidayComunity stored = HolidayScheme.LoadScheme(-1, -1, true, true, true).HolidayCountries.Single().HolidayRegions.Single().HolidayComunities.Single();
            Assert.Equal("Zürich", stored.Description);
            Assert.Equal(new[] { 2026, 2027 }, stored.Years.Select(year => year.Year));
            Assert.All(stored.Years, year => Assert.Equal(new[] { new DateTime(year.Year, 1, 1), new DateTime(year.Year, 12, 25) },
                                                          year.HolidayDays.Select(day => day.Date)));

            years[0].IsActive = false;
            // Update on the saved id, with 2026 now deselected, returns a positive count.
            Assert.True(CreateScheme(years).Update(id) > 0);

            // Both the scheme's years and its day rows now hold 2027 alone.
            Assert.Equal(new[] { 2027 }, HolidaySchemeFlat.LoadScheme(id, -1, true, false).Single().HolidayYears.Select(year => year.Year));
            Assert.Equal(new[] { new DateTime(2027, 1, 1), new DateTime(2027, 12, 25) }, HolidayDay.LoadCollectionBySchemeId(id).Select(day => day.Date));
        }

        [Fact]
        public void SyncGivesTheDriverOneHolidayRowPerDayOfTheScheme()
        {
            List<HolidayYear> years = CreateYears(2027);
            years[0].IsActive = true;
            // A share of 0.5 halves this day's duration.
            years[0].HolidayDays[1].Share = 0.5;
            int schemeId = CreateScheme(years).Save();
            User user = new User { CardNumber = "C1", LastName = "Aebi", HolidaySchemeID = schemeId };
            user.Save();
            HolidayDayCollection days = HolidayDay.LoadCollectionBySchemeId(schemeId);

            // 8.5 hours is the full day: "08:30" for New Year and half of it, "04:15", for
            // Christmas.
            SpecialDay.SyncHolidayDaysByUserId(user.ID, days, 8.5);

            List<SpecialDay> rows = SpecialDay.Load(user.ID);
            // One row per holiday day, in the same order, linked by HolidayID.
            Assert.Equal(days.Select(day => day.ID), rows.Select(row => row.HolidayID));
            Assert.Equal(new[] { "08:30", "04:15" }, rows.Select(row => row.DurationString));
            // Every synced row is of the holiday type, full day and not active.
            Assert.All(rows, row => Assert.True(row.SpecialDayTypeID == (long)SpecialDayTypes.Holiday && row.IsFullDay && !row.IsActive));

            // One day is gone from the scheme, another is added.
            HolidayDay added = new HolidayDay { NameDE = "Bundesfeier", Date = new DateTime(2027, 8, 1) };
            // Saved under the holiday year of the existing days.
            added.Save(days[0].ID_FeiertagJahr, true);
            days.RemoveAt(0);
            days.Add(added);

            // This sync must drop the row of the removed New Year and add one for 1 August; ids
            // are compared sorted because the new row can come back in any position.
            SpecialDay.SyncHolidayDaysByUserId(user.ID, days, 8.5);

            rows = SpecialDay.Load(user.ID);
            Assert.Equal(days.Select(day => day.ID).OrderBy(id => id), rows.Select(row => row.HolidayID).OrderBy(id => id));
            Assert.Equal(new DateTime(2027, 8, 1), rows.Single(row => row.HolidayID == added.ID).StartDate);
        }

        [Fact]
        public void AFullDayEntryOverThreeDatesIsOneSeriesOfThreeRows()
        {
            User user = new User { CardNumber = "C1", LastName = "Aebi", FirstName = "Anna" };
            user.Save();
            DateTime start = new DateTime(2027, 3, 8);
            SpecialDay entry = new SpecialDay { UserID = user.ID, SpecialDayTypeID = 11, StartDate = start, EndDate = start.AddDays(2), Comment = "Kurs" };
            entry.IsFullDay = true;

            // A full-day entry from 8 to 10 March is saved as one row per date.
            SpecialDayEditViewData.Create("Sondertage", entry).Save();

            List<SpecialDay> rows = SpecialDay.Load(user.ID);
            Assert.Equal(new[] { start, start.AddDays(1), start.AddDays(2) }, rows.Select(row => row.StartDate));
            Assert.Equal(rows.Select(row => row.StartDate), rows.Select(row => row.EndDate));
            Assert.Single(rows.Select(row => row.SeriesIndex).Distinct());
            // After saving, the entry carries the series index that all its rows share.
            Assert.Equal(entry.SeriesIndex, rows[0].SeriesIndex);

            // Deleting by that index removes all three rows.
            Assert.True(SpecialDay.DeleteBySerieId(entry.SeriesIndex));
            Assert.Empty(SpecialDay.Load(user.ID));
        }

        [Fact]
        public void APartDayIsStoredWithItsTimeSpan()
        {
            User user = new User { CardNumber = "C1", LastName = "Aebi", FirstName = "Anna" };
            user.Save();
            DateTime day = new DateTime(2027, 3, 8);
            SpecialDay entry = new SpecialDay { UserID = user.ID, SpecialDayTypeID = 11, StartDate = day, EndDate = day, Comment = "Arzt" };
            SpecialDayEditViewData view = SpecialDayEditViewData.Create("Sondertage", entry);

            entry.StartTimeString = "08:00";
            entry.EndTimeString = "12:30";
            // The span from the time strings, 08:00 to 12:30, is stored as 04:30.
            view.Save();

            Assert.Equal("04:30", SpecialDay.Load(user.ID).Single().DurationString);
        }

        [Fact]
        public void AFullDaySeriesReopenedFromTheListAndExtendedKeepsItsDuration()
        {
            User user = new User { CardNumber = "C1", LastName = "Aebi", FirstName = "Anna" };
            user.Save();
            DateTime start = new DateTime(2027, 3, 16);
            // A full-day series with a set duration of 06:00.
            SpecialDay entry = new SpecialDay { UserID = user.ID, SpecialDayTypeID = 11, StartDate = start, EndDate = start.AddDays(2), DurationString = "06:00" };
            entry.IsFullDay = true;
            SpecialDayEditViewData.Create("Sondertage", entry).Save();

            // As the list shows a series: its first row, ending where the series ends, with the list's handler on it.
            List<SpecialDay> rows = SpecialDay.Load(user.ID);
            SpecialDay listed = rows[0];
            listed.EndDate = rows.Last().EndDate;
            new GUI.ViewData.UserControlData.SpecialDay.SpecialDayViewData().SpecialDays.Add(listed);
            SpecialDayEditViewData view = SpecialDayEditViewData.Create("Sondertage", listed);
            // The series is extended to a fourth day through the edit view.
            listed.EndDate = start.AddDays(3);
            view.Save();

            // The added day takes 06:00 too, not a full working day.
            Assert.Equal(new[] { "06:00", "06:00", "06:00", "06:00" }, SpecialDay.Load(user.ID).Select(row => row.DurationString));

            // A listed part day ticked full day takes the full working day.
            SpecialDay partDay = new SpecialDay { UserID = user.ID, SpecialDayTypeID = 11, StartDate = start.AddDays(7), EndDate = start.AddDays(7) };
            SpecialDayEditViewData partView = SpecialDayEditViewData.Create("Sondertage", partDay);
            partDay.StartTimeString = "13:00";
            partDay.EndTimeString = "17:15";
            partView.Save();
            listed = SpecialDay.Load(user.ID).Single(row => row.StartDate == partDay.StartDate);
            new GUI.ViewData.UserControlData.SpecialDay.SpecialDayViewData().SpecialDays.Add(listed);
            SpecialDayEditViewData.Create("Sondertage", listed);
            listed.IsFullDay = true;
            // The full-day duration replaces the 04:15 span of 13:00 to 17:15.
            Assert.Equal("08:30", listed.DurationString);
        }

        [Fact]
        public void TheDriverListNamesEachDriversOwnCalendarAndANewDriverStartsOnNone()
        {
            // The calendar "none" as the program seeds it, then two calendars.
            HolidaySchemeFlat.CreateInstance(-1, "keiner", "0", "0", "0", "0", "0", "0", "0", DateTime.Now, DateTime.Now, "TF2-Pro", "", "default", null).Save();
            CreateScheme(CreateYears(2027), "Bern").Save();
            int zurich = CreateScheme(CreateYears(2027)).Save();
            // Inactive, so only the list of all drivers includes this driver.
            new User { CardNumber = "C1", LastName = "Aebi", StateID = User.InactiveStateID, HolidaySchemeID = zurich }.Save();

            // The driver list (of all drivers) and the new-driver dialog name a calendar by its ID
            // among the stored calendars.
            Dictionary<long, string> calendars = HolidaySchemeFlat.LoadScheme(-1, -1, false, false).GetSchemeKeyPairs();
            // The driver's scheme id maps to the Zürich calendar, not to Bern or the seeded one.
            Assert.Equal("Zürich", calendars[User.LoadCollection().Single().HolidaySchemeID]);
            // The default holiday id maps to the seeded "keiner" calendar.
            Assert.Equal("keiner", calendars[AppConstants.DEFAULT_HOLIDAY_ID]);
        }

        [Fact]
        public void ASecondCalendarForTheSamePlaceIsRefused()
        {
            CreateScheme(CreateYears(2027)).Save();

            // The error code the calendar edit view reads as a duplicate index.
            Assert.Equal(unchecked((int)0x80004005), CreateScheme(CreateYears(2028)).Save());
            // Only the first Zürich calendar is stored.
            Assert.Equal(1, HolidaySchemeFlat.GetNbrOfDbItems());
        }

        private static List<HolidayYear> CreateYears(params int[] years)
        {
            // Each year gets New Year and Christmas, the two dates the save tests expect back.
            return years.Select(year => new HolidayYear
            {
                Year = year,
                HolidayDays = new System.Collections.ObjectModel.ObservableCollection<HolidayDay>
                {
                    new HolidayDay { NameDE = "Neujahr", Date = new DateTime(year, 1, 1) },
                    new HolidayDay { NameDE = "Weihnachten", Date = new DateTime(year, 12, 25) }
                }
            }).ToList();
        }

        /// <summary>
        /// The tree the calendar views build: one country, region and community with all years.
        /// </summary>
        private static HolidayScheme CreateScheme(List<HolidayYear> years, string place = "Zürich")
        {
            // The community code is the place in upper case, so different places give different
            // schemes: Bern and Zürich both save, but a second Zürich does not.
            HolidayComunity comunity = new HolidayComunity { Description = place, NameDE = place, Code = place.ToUpper() };
            years.ForEach(comunity.Years.Add);
            HolidayRegion region = new HolidayRegion { NameDE = "Zürich", Code = "ZÜRIC" };
            region.HolidayComunities.Add(comunity);
            HolidayCountry country = new HolidayCountry { NameDE = "Schweiz", Code = "CH" };
            country.HolidayRegions.Add(region);
            HolidayScheme scheme = new HolidayScheme();
            scheme.HolidayCountries.Add(country);
            return scheme;
        }
    }
}
