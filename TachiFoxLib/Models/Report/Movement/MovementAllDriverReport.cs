using System;

namespace TachiFoxLib.Models.Report.Movement
{
    /// <summary>
    /// The movements of a vehicle, one section per driver (from the card insertions).
    /// </summary>
    public class MovementAllDriverReport : MovementReportBase
    {
        public MovementAllDriverReport(int vinID, ActivityCollection activities, DateTime startDate, DateTime endDate, int timeModel)
            : base(vinID, activities, startDate, endDate, timeModel)
        {
        }

        protected override bool SectionPerName => true;
    }
}
