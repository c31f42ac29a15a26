using System;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Report.Movement
{
    /// <summary>
    /// The movements of a driver, one section per vehicle.
    /// </summary>
    public class MovementAllVehicleReport : MovementReportBase
    {
        public MovementAllVehicleReport(User user, DateTime startDate, DateTime endDate, int timeModel, ReportTime reportTime)
            : base(user, startDate, endDate, timeModel, reportTime)
        {
        }

        protected override bool SectionPerName => true;
    }
}
