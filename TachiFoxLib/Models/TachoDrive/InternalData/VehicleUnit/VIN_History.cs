using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NLog;

namespace TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit
{
    /// <summary>
    /// One period of a vehicle's state (table VIN_History): from BeginDate, until EndDate or, while
    /// EndDate is null, until now. A vehicle is inactive in a period whose state is not in use
    /// (StateID above 1); its days there are left out of the views and exports.
    /// </summary>
    public class VIN_History : BaseModelData
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Vehicle states under the names the views test them with.
        /// </summary>
        public static class VehicleState
        {
            /// <summary>
            /// The state in which the replacement-day limit is off: a licensed (Active) vehicle.
            /// </summary>
            public const VIN.StateOfVehicle Off = VIN.StateOfVehicle.Active;
        }

        public long ID { get; set; }

        public long VinID { get; set; }

        public VIN.StateOfVehicle State { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime? EndDate { get; set; }

        /// <summary>
        /// The periods of a vehicle, oldest first; empty when it has none.
        /// </summary>
        public static List<VIN_History> GetByVinID(long vinID)
        {
            List<VIN_History> history = new List<VIN_History>();
            try
            {
                if (!Database.IsValid)
                {
                    return history;
                }

                DataTable table = Database.Query("SELECT HistoryID, VIN_ID, VinState, BeginDate, EndDate FROM VIN_History WHERE VIN_ID = @vinID ORDER BY BeginDate, HistoryID", vinID);
                foreach (DataRow row in table.Rows)
                {
                    history.Add(new VIN_History
                    {
                        ID = RowValue.Long(row["HistoryID"]),
                        VinID = RowValue.Long(row["VIN_ID"]),
                        State = (VIN.StateOfVehicle)RowValue.Int(row["VinState"]),
                        BeginDate = RowValue.Date(row["BeginDate"]) ?? default(DateTime),
                        EndDate = RowValue.Date(row["EndDate"])
                    });
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return history;
        }

        /// <summary>
        /// True when the days from fromDate to toDate all lie in one inactive period of the vehicle.
        /// </summary>
        public static bool IsActivityDateTimeOnInactiveState(long vinID, DateTime fromDate, DateTime toDate)
        {
            return IsActivityDateTimeOnInactiveState(GetByVinID(vinID), fromDate, toDate);
        }

        /// <summary>
        /// True when the days from fromDate to toDate all lie in one inactive period of the list.
        /// </summary>
        public static bool IsActivityDateTimeOnInactiveState(List<VIN_History> history, DateTime fromDate, DateTime toDate)
        {
            if (history == null)
            {
                return false;
            }

            return history.Any(h => !VIN.IsActiveState(h.State) && h.Covers(fromDate) && h.Covers(toDate));
        }

        /// <summary>
        /// The state of the vehicle on a day by this history, or null when no period holds the day.
        /// </summary>
        internal static VIN.StateOfVehicle? GetStateOnDay(List<VIN_History> history, DateTime day)
        {
            VIN_History period = history?.Where(h => h.Covers(day)).OrderBy(h => h.BeginDate).ThenBy(h => h.ID).LastOrDefault();
            return period?.State;
        }

        /// <summary>
        /// Ends the open period of a vehicle the day before and opens one in the state from the
        /// day on.
        /// </summary>
        internal static void Open(long vinID, VIN.StateOfVehicle state, DateTime day)
        {
            Database.Execute("UPDATE VIN_History SET EndDate = @endDate WHERE VIN_ID = @vinID AND EndDate IS NULL", day.Date.AddDays(-1), vinID);
            Database.Execute("INSERT INTO VIN_History (HistoryID, VIN_ID, VinState, BeginDate, EndDate) VALUES (@id, @vinID, @state, @beginDate, NULL)",
                             Database.NextId("VIN_History", "HistoryID"),
                             vinID,
                             state,
                             day.Date);
        }

        /// <summary>
        /// True when the day lies in this period.
        /// </summary>
        private bool Covers(DateTime day)
        {
            return day.Date >= BeginDate.Date && (!EndDate.HasValue || day.Date <= EndDate.Value.Date);
        }
    }
}
