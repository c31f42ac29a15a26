using System;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Report.Movement
{
    /// <summary>
    /// The movements of a driver day by day, whatever the vehicle.
    /// </summary>
    public class MovementDayReport : MovementReportBase
    {
        public MovementDayReport(User user, DateTime startDate, DateTime endDate, int timeModel, ReportTime reportTime)
            : base(user, startDate, endDate, timeModel, reportTime)
        {
        }
    }
}
