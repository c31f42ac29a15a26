using System;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Export
{
    /// <summary>
    /// The activities of a week (startDate to endDate) of a driver or a vehicle.
    /// </summary>
    public class WeekExport : BaseExport
    {
        public WeekExport(User user, DateTime startDate, DateTime endDate, int timeModel, ReportTime reportTime)
            : base(user, startDate, endDate, timeModel, reportTime)
        {
        }

        public WeekExport(ActivityCollection activities, DateTime startDate, DateTime endDate, int timeModel, ReportTime reportTime = ReportTime.UTC)
            : base(activities, startDate, endDate, timeModel, reportTime)
        {
        }
    }
}
