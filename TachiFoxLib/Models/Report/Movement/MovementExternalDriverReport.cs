/*
 * Lists, per vehicle and day, the cards inserted whose owner driver identification matches no
 * stored user's card. Fill first builds the set of the company's driver identifications from users
 * that have a card number. It then loads each vehicle's activities in the period and groups them
 * by day. For each day it takes the card insertions of the downloads those activities came from
 * and keeps the foreign ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachiFoxLib.Models.Report.ReportModel;
using TachiFoxLib.Models.TachoDrive.InternalData.DataTypes;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Report.Movement
{
    /// <summary>
    /// The drivers that are not the company's (no stored driver with the card) who drove the
    /// company's vehicles, vehicles not in use only when includeInactive.
    /// </summary>
    public class MovementExternalDriverReport : BaseReport
    {
        /// <summary>
        /// Passed inverted to VIN.LoadAll.
        /// </summary>
        private readonly bool _includeInactive;

        /// <summary>
        /// No user and time model 0: the report covers all vehicles rather than one driver.
        /// </summary>
        public MovementExternalDriverReport(DateTime startDate, DateTime endDate, ReportTime reportTime, bool includeInactive)
            : base(null, startDate, endDate, 0, reportTime)
        {
            _includeInactive = includeInactive;
        }

        protected override string TitleKey => "Report_ExternalDriverTitle";

        protected override void Fill(XmlStore store)
        {
            // Cards are matched by owner driver identification rather than by full card number.
            HashSet<string> drivers = new HashSet<string>(User.LoadCollection().Where(u => !string.IsNullOrEmpty(u.CardNumber))
                                                              .Select(u => new CardNumber(u.CardNumber).GetOwnerDriverIdentification()));
            XmlSection section = store.AddSection(Text("Report_ExternalDriver"), Text("Report_Vehicle"), Text("Report_Date"), Text("Report_Driver"), Text("Report_CardNumber"));
            // A null result from LoadAll gives an empty section.
            foreach (VIN vin in VIN.LoadAll(!_includeInactive) ?? new List<VIN>())
            {
                foreach (IGrouping<DateTime, Activity> day in PRDT_Activities.LoadActivities((int)vin.ID, -1, StartDate, EndDate, false, false, false, ActivityStatus.All, ReportTime)
                                                                            .GroupBy(a => a.Zeit.Date))
                {
                    // Grouping by card number keeps one row per card and day even when the card
                    // was inserted several times that day.
                    foreach (VuCardIWRecord card in MovementReportBase.CardInsertions(day, (int)vin.ID).Where(c => !drivers.Contains(c.getFullCardNumber().cardNumber.GetOwnerDriverIdentification()))
                                                         .GroupBy(c => c.getFullCardNumber().cardNumber.Number).Select(g => g.First()))
                    {
                        section.AddRow(vin.VehicleRegistrationNumber.vehicleRegNumber, FormatDate(day.Key), MovementReportBase.DriverName(card.getHolderName()),
                                       card.getFullCardNumber().cardNumber.Number);
                    }
                }
            }
        }
    }
}
