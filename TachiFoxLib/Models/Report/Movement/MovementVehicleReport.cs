using System;
using System.Collections.Generic;
using TachiFoxLib.Models.Report.ReportModel;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Report.Movement
{
    /// <summary>
    /// The movements of a driver in one vehicle (by its registration number): its share of each day.
    /// </summary>
    public class MovementVehicleReport : MovementReportBase
    {
        private readonly string _registrationNumber;

        public MovementVehicleReport(User user, DateTime startDate, DateTime endDate, int timeModel, ReportTime reportTime, string registrationNumber)
            : base(user, startDate, endDate, timeModel, reportTime)
        {
            _registrationNumber = registrationNumber ?? string.Empty;
        }

        protected override void AddSections(XmlStore store, List<MovementDay> days)
        {
            string suffix = " " + _registrationNumber.Trim();
            AddSection(store, Text("Report_Movement") + ":" + suffix, Shares(days, n => n.EndsWith(suffix)));
        }
    }
}
