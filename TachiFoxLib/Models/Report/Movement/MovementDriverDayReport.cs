using System;

namespace TachiFoxLib.Models.Report.Movement
{
    /// <summary>
    /// The movements of a vehicle day by day, whatever the driver.
    /// </summary>
    public class MovementDriverDayReport : MovementReportBase
    {
        public MovementDriverDayReport(int vinID, ActivityCollection activities, DateTime startDate, DateTime endDate, int timeModel)
            : base(vinID, activities, startDate, endDate, timeModel)
        {
        }
    }
}
