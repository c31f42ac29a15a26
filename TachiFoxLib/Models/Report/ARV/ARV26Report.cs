/*
 * Builds the 26-week working-time report of one driver. Fill works out the first Monday, gets the
 * working time of each of the 26 weeks from WorkPerWeek, and writes one row per week followed by
 * the total and the average. It then compares the average with WorkTimeMaxPerWeek and shows what
 * is left of 26 × 48 hours. WorkPerWeek loads the activities and the special days once for the
 * whole span, then sums them week by week.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TachiFoxLib.Models.Report.Content;
using TachiFoxLib.Models.Report.ReportModel;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Report.ARV
{
    /// <summary>
    /// The 26-week report of a driver: the working time (driving and work, plus the special days
    /// that count for the 26 weeks) of each of the 26 weeks (Monday to Sunday) that end with the
    /// week of the chosen day, their average against WorkTimeMaxPerWeek and what remains.
    /// </summary>
    public class ARV26Report : BaseReport
    {
        public const int Weeks = 26;

        public static readonly TimeSpan WorkTimeMaxPerWeek = TimeSpan.FromHours(48);

        public ARV26Report(User user, DateTime startDate, DateTime endDate, int timeModel, ReportTime reportTime)
            : base(user, startDate, endDate, timeModel, reportTime)
        {
        }

        protected override string TitleKey => "Report_ARV26Title";

        /// <summary>
        /// The Monday of the week of the day.
        /// </summary>
        public static DateTime WeekStart(DateTime day)
        {
            // Maps Sunday (0) to 6 and Monday (1) to 0, so for example a Sunday goes back six days
            // to its Monday.
            return day.Date.AddDays(-(((int)day.DayOfWeek + 6) % 7));
        }

        /// <summary>
        /// The working time of each week from 'firstWeek' (a Monday) on, 'count' weeks.
        /// </summary>
        public static List<TimeSpan> WorkPerWeek(int userID, DateTime firstWeek, int count, ReportTime reportTime, TimeSpan fullTimeWorkHours)
        {
            // The last Sunday of the span: with count 26 this is 181 days after firstWeek.
            DateTime last = firstWeek.AddDays(7 * count - 1);
            ActivityCollection activities = Activity.LoadActivities(userID, reportTime, firstWeek.AddDays(-1), last, false, false, false);
            List<DayTimes> days = DayTimes.Create(ActivityPeriod.Create(activities, firstWeek, last), firstWeek, last);
            List<SpecialDayEntry> relevant = SpecialDayEntry.Load(userID, firstWeek, last).Where(d => d.Is26WeekRelevant).ToList();
            List<TimeSpan> weeks = new List<TimeSpan>();
            for (int i = 0; i < count; i++)
            {
                DateTime start = firstWeek.AddDays(7 * i);
                DateTime end = start.AddDays(7);
                // Each week is half-open, from its Monday up to the next Monday. Special days are
                // compared by their date only, so any time of day they carry does not matter.
                long ticks = days.Where(d => d.Day >= start && d.Day < end).Sum(d => d.WorkingTime.Ticks)
                             + relevant.Where(d => d.Day.Date >= start && d.Day.Date < end).Sum(d => d.Hours(fullTimeWorkHours).Ticks);
                weeks.Add(new TimeSpan(ticks));
            }

            return weeks;
        }

        protected override void Fill(XmlStore store)
        {
            // Going back 25 weeks from the Monday of EndDate's week makes the week that holds
            // EndDate the 26th and last row.
            DateTime firstWeek = WeekStart(EndDate).AddDays(-7 * (Weeks - 1));
            // Without a driver, the report still prints 26 rows of zero.
            List<TimeSpan> weeks = User == null ? Enumerable.Repeat(TimeSpan.Zero, Weeks).ToList()
                : WorkPerWeek(User.ID, firstWeek, Weeks, ReportTime, SpecialDayEntry.StoredFullTimeWorkHours());
            XmlSection history = store.AddSection(Text("ARV26WeekHistory"), Text("Report_Week"), Text("Report_Date"), Text("Report_WorkTime"));
            for (int i = 0; i < Weeks; i++)
            {
                DateTime start = firstWeek.AddDays(7 * i);
                history.AddRow(WeekName(start), FormatDate(start) + " - " + FormatDate(start.AddDays(6)), FormatDuration(weeks[i]));
            }

            TimeSpan total = new TimeSpan(weeks.Sum(w => w.Ticks));
            // Integer division of ticks, so any remainder smaller than a tick is dropped.
            TimeSpan average = new TimeSpan(total.Ticks / Weeks);
            history.AddRow(Text("Report_Total"), string.Empty, FormatDuration(total));
            history.AddRow(Text("Report_Average"), string.Empty, FormatDuration(average));

            // 26 × 48 h = 1248 h, minus what was worked; this is floored at zero when the total is
            // over the limit.
            TimeSpan remaining = new TimeSpan(Math.Max(0, WorkTimeMaxPerWeek.Ticks * Weeks - total.Ticks));
            XmlSection prognosis = store.AddSection(Text("ARV26WeekPrognosis"), Text("ARV_RealisedTest"), Text("ARV_TestResult"), Text("Report_WorkTime"));
            prognosis.AddRow(Text("WorkTimeMaxPerWeek") + " " + FormatDuration(WorkTimeMaxPerWeek),
                             average <= WorkTimeMaxPerWeek ? Text("ARV_TestResult_OK") : Text("ARV_TestResult_NotOK"), FormatDuration(average));
            prognosis.AddRow(Text("Report_Remaining"), string.Empty, FormatDuration(remaining));
        }

        public static string WeekName(DateTime monday)
        {
            // The Thursday of the week decides both the week number and the year, so a week
            // spanning New Year counts in the year that holds most of its days.
            int week = CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(monday.AddDays(3), CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
            return string.Format(CultureInfo.InvariantCulture, "{0} {1}/{2}", Text("Report_Week"), week, monday.AddDays(3).Year);
        }
    }
}
