using System;
using System.Collections.Generic;
using TachiFoxLib.Models.Report.ReportModel;
using TachiFoxLib.Models.TachoDrive.InternalData.DataTypes;

namespace TachiFoxLib.Models.Report.Movement
{
    /// <summary>
    /// The movements of one driver (by the holder name of the card) in a vehicle: the driver's share of each day.
    /// </summary>
    public class MovementDriverReport : MovementReportBase
    {
        private readonly string _driverName;

        public MovementDriverReport(int vinID, ActivityCollection activities, DateTime startDate, DateTime endDate, int timeModel, HolderName holderName)
            : base(vinID, activities, startDate, endDate, timeModel)
        {
            _driverName = DriverName(holderName ?? new HolderName());
        }

        protected override void AddSections(XmlStore store, List<MovementDay> days)
        {
            AddSection(store, Text("Report_Movement") + ": " + _driverName, Shares(days, n => n == _driverName));
        }
    }
}
