using System;
using TachiFoxLib.Models.Report.Week;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Report.Month
{
    /// <summary>
    /// The month report of a driver: as the week report over the days of a month; the weekly
    /// rules are not tested.
    /// </summary>
    public class MonthReport : WeekReport
    {
        public MonthReport(User user, DateTime startDate, DateTime endDate, int timeModel, ReportTime reportTime)
            : base(user, startDate, endDate, timeModel, reportTime)
        {
        }

        protected override string TitleKey => "Report_MonthTitle";

        protected override string TimesKey => "Report_MonthTimes";
    }
}
