/*
 * Lists each vehicle a stored driver used in the period whose registration number matches no
 * vehicle of the fleet. Each row holds the driver, the nation and number, and the kilometres. Fill
 * builds the set of fleet registration numbers once, then checks every loaded user's vehicles
 * against it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachiFoxLib.Models.Report.ReportModel;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Report.Movement
{
    /// <summary>
    /// The rides of the company's drivers in vehicles that are not the company's (no stored
    /// vehicle unit with that registration number), drivers that are not relevant only when
    /// includeInactive.
    /// </summary>
    public class MovementExternalRidesReport : BaseReport
    {
        /// <summary>
        /// Passed inverted to User.LoadCollection.
        /// </summary>
        private readonly bool _includeInactive;

        public MovementExternalRidesReport(DateTime startDate, DateTime endDate, ReportTime reportTime, bool includeInactive)
            : base(null, startDate, endDate, 0, reportTime)
        {
            _includeInactive = includeInactive;
        }

        protected override string TitleKey => "Report_ExternalRidesTitle";

        protected override void Fill(XmlStore store)
        {
            // Numbers are trimmed here and in the check below, so padded and unpadded forms match.
            HashSet<string> fleet = new HashSet<string>((VIN.LoadAll() ?? new List<VIN>()).Select(v => v.VehicleRegistrationNumber.vehicleRegNumber.Trim()));
            XmlSection section = store.AddSection(Text("Report_ExternalRides"), Text("Report_Driver"), Text("Report_Vehicle"), Text("Report_Km"));
            foreach (User user in User.LoadCollection(!_includeInactive))
            {
                // A null registration number is compared as an empty string.
                foreach (Vehicle vehicle in Vehicle.LoadVehicles(user.ID, StartDate, EndDate, ReportTime, null).Where(v => !fleet.Contains((v.VuRegistrationNumber ?? string.Empty).Trim())))
                {
                    // One row for each vehicle entry LoadVehicles returns, with no total row.
                    section.AddRow(user.CompleteName, vehicle.VuRegistrationNationShort + " " + vehicle.VuRegistrationNumber, vehicle.VuDistance.ToString());
                }
            }
        }
    }
}
