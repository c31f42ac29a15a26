using System;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Export
{
    /// <summary>
    /// The activities of the month of the given day of a driver or a vehicle.
    /// </summary>
    public class MonthExport : BaseExport
    {
        public MonthExport(User user, DateTime day, int timeModel, ReportTime reportTime)
            : base(user, FirstDay(day), FirstDay(day).AddMonths(1).AddDays(-1), timeModel, reportTime)
        {
        }

        public MonthExport(ActivityCollection activities, DateTime day, int timeModel, ReportTime reportTime)
            : base(activities, FirstDay(day), FirstDay(day).AddMonths(1).AddDays(-1), timeModel, reportTime)
        {
        }

        private static DateTime FirstDay(DateTime day)
        {
            return new DateTime(day.Year, day.Month, 1);
        }
    }
}
