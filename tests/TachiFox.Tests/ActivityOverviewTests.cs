using System;
using System.Linq;
using TachiFox.GUI.ViewData;
using TachiFoxLib.Models;
using Xunit;
using static TachiFoxLib.Models.Base;

namespace TachiFox.Tests
{
    /// <summary>
    /// The activity overview and day editor (EventOverviewViewData, EventDetailViewData) hold WPF
    /// images and do not load under Mono; these tests go through the models and ActivityHelper they use.
    /// </summary>
    public class ActivityOverviewTests : TempDataDirectory
    {
        private const int UserID = 7;
        private static readonly DateTime Day = new DateTime(2024, 3, 5);

        [Fact]
        public void AManualDayIsStoredEditedAndDeletedAgain()
        {
            Assert.True(new Activity { FK_UserID = UserID, Zeit = Day.AddDays(-1).AddHours(6), TatArt = ActivityStatus.Drive, TatArtOrgin = ActivityStatus.Drive, TatArtID = 3, CopyState = RecordState.IsSafed }.SaveNewActivity());
            // Stored as the overview's "new day" stores it: one manual rest entry at midnight.
            Assert.True(new Activity { FK_UserID = UserID, Zeit = Day, Datum = Day, CopyState = RecordState.HasDeleted, TatArtID = 0, LastModified = DateTime.Now }.SaveNewActivity());
            Assert.True(new Activity { FK_UserID = UserID, Zeit = Day.AddHours(8), Datum = Day, CopyState = RecordState.HasDeleted, TatArt = ActivityStatus.Work, TatArtID = 2 }.SaveNewActivity());

            // The overview's loader: the card day and the manual day, told apart by CopyState.
            ActivityCollection all = Activity.LoadActivities(UserID, ReportTime.UTC, DateTime.MinValue, false);
            Assert.Equal(new[] { RecordState.IsSafed, RecordState.HasDeleted, RecordState.HasDeleted }, all.Select(a => a.CopyState));

            // The day editor moves the 08:00 entry to 10:30 and makes it standby, then saves it.
            Activity moved = Activity.LoadActivities(UserID, ReportTime.UTC, Day, Day, false, true, false).Last();
            ActivityHelper helper = new ActivityHelper(moved);
            helper.ZeitString = "10:30";
            helper.TatArtID = 1;
            Assert.True(helper.HasChanged);
            moved.Zeit = helper.Zeit;
            moved.TatArt = helper.TatArt;
            moved.TatArtID = helper.TatArtID;
            Assert.True(moved.Update());

            ActivityCollection day = Activity.LoadActivities(UserID, ReportTime.UTC, Day, Day, false, true, false);
            Assert.Equal(new[] { Day, Day.AddHours(10.5) }, day.Select(a => a.Zeit));
            Assert.Equal(ActivityStatus.StandBy, day.Last().TatArt);

            // Deleting the day removes the manual entries and leaves the card day.
            foreach (Activity activity in day)
            {
                Assert.True(activity.Delete());
            }

            Assert.Equal(new[] { Day.AddDays(-1).AddHours(6) }, Activity.LoadActivities(UserID, ReportTime.UTC, DateTime.MinValue, false).Select(a => a.Zeit));
        }

        [Fact]
        public void OnlyAManualEntryAfterMidnightHasAnEditableTime()
        {
            Assert.False(new ActivityHelper(new Activity { Zeit = Day, CopyState = RecordState.HasDeleted }).IsTimeEditable);
            Assert.False(new ActivityHelper(new Activity { Zeit = Day.AddHours(8), CopyState = RecordState.IsSafed }).IsTimeEditable);

            ActivityHelper manual = new ActivityHelper(new Activity { Zeit = Day.AddHours(8), CopyState = RecordState.HasDeleted, TatArtID = 0 });
            Assert.True(manual.IsTimeEditable);
            Assert.False(manual.HasChanged);

            // A bad time is kept as text and reported; the time itself stays.
            manual.ZeitString = "25:61";
            Assert.False(manual.IsValid);
            Assert.Equal(Day.AddHours(8), manual.Zeit);
            // A bare number would parse as days; the date stays.
            manual.ZeitString = "1";
            Assert.Equal(Day.AddHours(8), manual.Zeit);

            // The type number and the type move together.
            manual.TatArtID = 2;
            Assert.Equal(ActivityStatus.Work, manual.TatArt);
            Assert.True(manual.HasChanged);
        }
    }
}
