/*
 * Stores activities, users and related rows directly and checks how they are read back: a day
 * range in UTC and in local time, the driver day detail in local time, the active-only driver
 * list, and deletion up to a date for one driver. Each test writes into the temporary data
 * directory it inherits and reads through the models' load methods.
 */
using System;
using System.Linq;
using TachiFoxLib.Models;
using Xunit;
using static TachiFoxLib.Models.Base;

namespace TachiFox.Tests
{
    public class DriverTests : TempDataDirectory
    {
        [Fact]
        public void ActivitiesOfADayComeBackInUtcAndShiftedToLocalTime()
        {
            DateTime day = new DateTime(2024, 3, 5);
            // One entry before the day, three on it, and one at 06:00 the next day.
            DateTime[] stored = { day.AddHours(-1), day, day.AddHours(8), day.AddHours(12.5), day.AddDays(1).AddHours(6) };
            foreach (DateTime zeit in stored)
            {
                Assert.True(new Activity { FK_UserID = 7, Zeit = zeit, TatArt = ActivityStatus.Drive, TatArtID = 3 }.SaveNewActivity());
            }

            // The 23:00 entry of the day before and the next day's entry fall outside a one-day
            // range.
            Assert.Equal(new[] { day, day.AddHours(8), day.AddHours(12.5) },
                         Activity.LoadActivities(7, ReportTime.UTC, day, day, false, false, false).Select(a => a.Zeit));
            // The last day of a range counts whole.
            Assert.Equal(stored.Skip(1), Activity.LoadActivities(7, ReportTime.UTC, day, day.AddDays(1), false, false, false).Select(a => a.Zeit));

            // In local time each entry moves by the local offset at its instant, and the day is the local one.
            DateTime[] local = stored.Select(t => t + TimeZoneInfo.Local.GetUtcOffset(DateTime.SpecifyKind(t, DateTimeKind.Utc)))
                                     .Where(t => t.Date == day).ToArray();
            Assert.Equal(local, Activity.LoadActivities(7, ReportTime.Local, day, day, false, false, false).Select(a => a.Zeit));
        }

        [Fact]
        public void TheDayDetailOfADriverShiftsLocalTimeByTheUtcOffset()
        {
            User user = new User { CardNumber = "C1", LastName = "Aebi", FirstName = "Anna" };
            Assert.True(user.Save());
            // 23:30 UTC is 00:30 of the next day in local (winter) time.
            DateTime day = new DateTime(2024, 3, 5);
            Assert.True(new Activity { FK_UserID = user.ID, Zeit = day.AddMinutes(-30), TatArt = ActivityStatus.Drive, TatArtID = 3 }.SaveNewActivity());
            Assert.True(new Activity { FK_UserID = user.ID, Zeit = day.AddHours(5), TatArt = ActivityStatus.Rest, TatArtID = 0 }.SaveNewActivity());

            // With ReportTime.Local the detail list is shifted; setting the selected date below is
            // what loads it.
            var detail = new GUI.ViewData.UserControlData.DriverAccordionDetailViewData(user, ReportTime.Local);
            var changed = new System.Collections.Generic.List<string>();
            detail.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            detail.SelectedActivityDateTime = day;

            Assert.Contains("ActivityDetailList", changed);
            // The 05:00 rest row moves by the same hour to 06:00.
            Assert.Equal(new[] { "00:30", "06:00" }, detail.ActivityDetailList.Select(a => a.StartDate));
            // Each row carries the local report-time value 1.
            Assert.All(detail.ActivityDetailList, a => Assert.Equal(1, a.ReportTimeValue));
        }

        [Fact]
        public void ActiveOnlyLeavesOutInactiveDrivers()
        {
            Assert.True(new User { CardNumber = "C1", LastName = "Aebi", FirstName = "Anna", StateID = 0 }.Save());
            Assert.True(new User { CardNumber = "C2", LastName = "Brun", FirstName = "Beat", StateID = User.InactiveStateID }.Save());

            // With true, the row whose StateID is the inactive state is left out; with no
            // argument, both drivers come back.
            Assert.Equal(new[] { "Aebi" }, User.LoadCollection(true).Select(u => u.LastName));
            Assert.Equal(new[] { "Aebi", "Brun" }, User.LoadCollection().Select(u => u.LastName));
        }

        [Fact]
        public void DeleteRecsRemovesADriversRowsUpToTheDate()
        {
            DateTime till = new DateTime(2019, 3, 1);
            // Ten days before the cut-off, 23:00 on the cut-off day, and the day after it.
            DateTime[] dates = { till.AddDays(-10), till.AddHours(23), till.AddDays(1) };
            foreach (int userID in new[] { 1, 2 })
            {
                foreach (DateTime date in dates)
                {
                    new Activity { FK_UserID = userID, Zeit = date }.SaveNewActivity();
                    // Working days, imports and vehicles are inserted by SQL with ids from NextId:
                    // one row per date in each table, for each of two drivers.
                    int id = BaseModelData.Database.NextId("DriverWorkingDays", "RecID");
                    BaseModelData.Database.Execute("INSERT INTO DriverWorkingDays (RecID, FK_UserID, Datum) VALUES (@id, @user, @date)", id, userID, date.Date);
                    id = BaseModelData.Database.NextId("DriverImports", "ImportID");
                    BaseModelData.Database.Execute("INSERT INTO DriverImports (ImportID, FK_UserID, CardReadingDate) VALUES (@id, @user, @date)", id, userID, date);
                    id = BaseModelData.Database.NextId("DriverVehicles", "RecID");
                    BaseModelData.Database.Execute("INSERT INTO DriverVehicles (RecID, FK_UserID, VuFirstUse, VuLastUse, VuRegistrationNumber) VALUES (@id, @user, @first, @last, @number)",
                                                   id, userID, date.AddHours(-1), date, "BE 1");
                }
            }

            // Only driver 1 is deleted, up to till, in all four tables.
            int deleted = Activity.DeleteRecs(1, till) + WorkingDay.DeleteRecs(1, till) + Vehicle.DeleteRecs(1, till) + Import.DeleteRecs(1, till);

            // Two rows from each of the four tables: the 23:00 rows of the cut-off day go too,
            // while the next day's rows stay.
            Assert.Equal(8, deleted);
            Assert.Equal(new[] { dates[2] }, Activity.LoadActivities(1, ReportTime.UTC).Select(a => a.Zeit));
            Assert.Single(Vehicle.LoadVehicles(1, dates[0].AddDays(-1), dates[2], ReportTime.UTC, null));
            Assert.Equal(dates[2], WorkingDay.GetLastDate(1));
            Assert.Equal(dates[2], Import.GetLastImportDate(1));
            // Driver 2 keeps all three of its rows.
            Assert.Equal(3, Activity.LoadActivities(2, ReportTime.UTC).Count);
            Assert.Equal(3, Vehicle.LoadVehicles(2, dates[0].AddDays(-1), dates[2], ReportTime.UTC, null).Count);
        }
    }
}
