using System;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Export
{
    /// <summary>
    /// The activities of a year of a driver or a vehicle.
    /// </summary>
    public class YearExport : BaseExport
    {
        public YearExport(User user, int year, int timeModel, ReportTime reportTime)
            : base(user, new DateTime(year, 1, 1), new DateTime(year, 12, 31), timeModel, reportTime)
        {
        }

        public YearExport(ActivityCollection activities, int year, int timeModel, ReportTime reportTime)
            : base(activities, new DateTime(year, 1, 1), new DateTime(year, 12, 31), timeModel, reportTime)
        {
        }
    }
}
