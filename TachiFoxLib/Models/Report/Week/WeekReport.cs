using System;
using System.Collections.Generic;
using System.Linq;
using TachiFoxLib.Models.Report.ReportModel;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Report.Week
{
    /// <summary>
    /// The week report of a driver (Monday to Sunday): the times per day with their totals, the
    /// checks of the time model and the raw data.
    /// </summary>
    public class WeekReport : BaseReport
    {
        public WeekReport(User user, DateTime startDate, DateTime endDate, int timeModel, ReportTime reportTime)
            : base(user, startDate, endDate, timeModel, reportTime)
        {
        }

        protected override string TitleKey => "Report_WeekTitle";

        protected virtual string TimesKey => "Report_WeekTimes";

        protected override void Fill(XmlStore store)
        {
            // From the day before on, so the last change of the days lasts until the next stored one.
            ActivityCollection activities = User == null ? new ActivityCollection() : Activity.LoadActivities(User.ID, ReportTime, StartDate.AddDays(-1), false);
            // The days from the periods of the day before on to the day of the next change after them, so a rest begun
            // before the first day is not taken as one of its own and one begun on the last day lasts until that change.
            DateTime after = EndDate.Date.AddDays(1);
            List<ActivityPeriod> around = ActivityPeriod.Create(activities, StartDate.AddDays(-1), activities.FirstOrDefault(a => a.Zeit >= after)?.Zeit ?? EndDate);
            List<ActivityPeriod> periods = around.Where(p => p.Start >= StartDate.Date && p.Start < after).ToList();
            List<DayTimes> days = DayTimes.Create(around, StartDate, EndDate);

            store.Header.Add(Text("Report_TimeModel") + ": " + Text("Report_" + TimeModelCheck.ModelPrefix(TimeModel)));
            AddDayTimes(store, Text(TimesKey), days);
            AddChecks(store, TimeModelCheck.Check(TimeModel, days, periods, (EndDate - StartDate).Days == 6));
            AddRawData(store, periods);
        }

        protected static void AddChecks(XmlStore store, List<TimeModelCheck> checks)
        {
            XmlSection section = store.AddSection(Text("ARV_RealisedTest"), Text("ARV_RealisedTest"), Text("ARV_TestResult"), Text("Report_Date"));
            foreach (TimeModelCheck check in checks)
            {
                string result = check.Result == null ? Text("ARV_TestResult_NotTest") : check.Result.Value ? Text("ARV_TestResult_OK") : Text("ARV_TestResult_NotOK");
                section.AddRow(Text("Check_" + check.Key), result, string.Join(", ", check.Days.Select(FormatDate)));
            }
        }
    }
}
