/*
 * Lists a driver's special days in the report period, one row each with date, name, a full-day
 * mark and the counted hours, and ends with a total row. Fill takes the entries from
 * SpecialDayEntry.Load and converts each through SpecialDayEntry.Hours, so FullTimeWorkHours must
 * be set before Fill runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachiFoxLib.Models.Report.ReportModel;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Report.Content
{
    /// <summary>
    /// The special days of a driver in a year: each day with its hours (a full day counts as
    /// FullTimeWorkHours, a part day by its duration) and the total.
    /// </summary>
    public class SpecialDayReport : BaseReport
    {
        public SpecialDayReport(User user, DateTime startDate, DateTime endDate, int timeModel, ReportTime reportTime)
            : base(user, startDate, endDate, timeModel, reportTime)
        {
        }

        /// <summary>
        /// Counts 8:30 for each full day unless set before Fill runs.
        /// </summary>
        public TimeSpan FullTimeWorkHours { get; set; } = new TimeSpan(8, 30, 0);


        protected override string TitleKey => "Report_SpecialDaysTitle";

        protected override void Fill(XmlStore store)
        {
            // Without a user, the report still gets its header and an empty section whose total is
            // zero.
            List<SpecialDayEntry> days = (User == null ? new List<SpecialDayEntry>() : SpecialDayEntry.Load(User.ID, StartDate, EndDate));
            store.Header.Add(Text("Special_Day_Working_Hours_Per_Day") + ": " + FormatDuration(FullTimeWorkHours));
            XmlSection section = store.AddSection(Text("Report_SpecialDays"), Text("Report_Date"), Text("Report_SpecialDay"), Text("Special_Day_Complete_Day"),
                                                  Text("Report_Duration"));
            TimeSpan total = TimeSpan.Zero;
            // Rows run in date order whatever order Load returns them in.
            foreach (SpecialDayEntry day in days.Where(d => d.Day.Date >= StartDate && d.Day.Date <= EndDate).OrderBy(d => d.Day))
            {
                // With FullTimeWorkHours at 8:30, a full day adds 8:30 and a part day of 2:00 adds
                // 2:00, so the total is 10:30.
                TimeSpan hours = day.Hours(FullTimeWorkHours);
                total += hours;
                section.AddRow(FormatDay(day.Day), day.Name, day.IsFullDay ? "X" : string.Empty, FormatDuration(hours));
            }

            section.AddRow(Text("Report_Total"), string.Empty, string.Empty, FormatDuration(total));
        }
    }
}
