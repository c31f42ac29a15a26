using System;
using System.Data;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// A vehicle a driver used (the vehicles-used records of the driver card), stored in the table
    /// DriverVehicles with the first and last use in UTC and the odometer at both.
    /// </summary>
    public class Vehicle : BaseModelData
    {
        /// <summary>
        /// Kilometres driven during this use of the vehicle.
        /// </summary>
        public long VuDistance { get; set; }

        /// <summary>
        /// The short sign of the registering nation, e.g. "CH".
        /// </summary>
        public string VuRegistrationNationShort { get; set; }

        public string VuRegistrationNumber { get; set; }

        /// <summary>
        /// The first and last use (report time); no last use while the vehicle is in use.
        /// </summary>
        public DateTime VuFirstUse { get; set; }

        public DateTime? VuLastUse { get; set; }

        /// <summary>
        /// The vehicles the driver used on the day (of the report time).
        /// </summary>
        public static VehicleCollection LoadVehicles(int userID, DateTime day, ReportTime reportTime)
        {
            return LoadVehicles(userID, day, day, reportTime, null);
        }

        /// <summary>
        /// The vehicles the driver used from the day of 'from' to the day of 'to' (inclusive, days of
        /// the report time), in the order of use; only those with the given registration number
        /// unless it is null.
        /// </summary>
        public static VehicleCollection LoadVehicles(int userID, DateTime from, DateTime to, ReportTime reportTime, string registrationNumber)
        {
            VehicleCollection vehicles = new VehicleCollection();
            if (!Database.IsValid)
            {
                return vehicles;
            }

            string sql = "SELECT VuRegistrationNationShort, VuRegistrationNumber, VuOdometerBegin, VuOdometerEnd, VuFirstUse, VuLastUse FROM DriverVehicles "
                         + "WHERE FK_UserID = @userID AND VuFirstUse < @end AND (VuLastUse > @begin OR VuLastUse IS NULL)";
            object[] values = { userID, ToUtc(to.Date.AddDays(1), reportTime), ToUtc(from.Date, reportTime) };
            if (registrationNumber != null)
            {
                sql += " AND VuRegistrationNumber = @registrationNumber";
                values = new object[] { values[0], values[1], values[2], registrationNumber };
            }

            foreach (DataRow row in Database.Query(sql + " ORDER BY VuFirstUse", values).Rows)
            {
                long begin = row["VuOdometerBegin"] == DBNull.Value ? 0 : Convert.ToInt64(row["VuOdometerBegin"]);
                long end = row["VuOdometerEnd"] == DBNull.Value ? 0 : Convert.ToInt64(row["VuOdometerEnd"]);
                vehicles.Add(new Vehicle
                {
                    VuRegistrationNationShort = row["VuRegistrationNationShort"] as string,
                    VuRegistrationNumber = row["VuRegistrationNumber"] as string,
                    VuDistance = Math.Max(0, end - begin),
                    VuFirstUse = FromUtc(RowValue.DateOrDefault(row["VuFirstUse"]), reportTime),
                    VuLastUse = row["VuLastUse"] == DBNull.Value ? (DateTime?)null : FromUtc(RowValue.DateOrDefault(row["VuLastUse"]), reportTime)
                });
            }

            return vehicles;
        }

        /// <summary>
        /// Deletes the vehicle uses of a driver that began up to the end of the day of tillDate and
        /// ended before it.
        /// </summary>
        /// <returns>The number of rows deleted.</returns>
        public static int DeleteRecs(int userId, DateTime tillDate)
        {
            if (!Database.IsValid)
            {
                return 0;
            }

            DateTime till = tillDate.Date.AddDays(1);
            return Database.Execute("DELETE FROM DriverVehicles WHERE FK_UserID = @userID AND VuFirstUse < @till AND (VuLastUse < @lastTill OR VuLastUse IS NULL)",
                                    userId, till, till);
        }

        /// <summary>
        /// A time of the report time in UTC (stored times are UTC).
        /// </summary>
        private static DateTime ToUtc(DateTime time, ReportTime reportTime)
        {
            return reportTime == ReportTime.Local ? time - TimeZoneInfo.Local.GetUtcOffset(DateTime.SpecifyKind(time, DateTimeKind.Unspecified)) : time;
        }

        private static DateTime FromUtc(DateTime time, ReportTime reportTime)
        {
            return reportTime == ReportTime.Local ? time + TimeZoneInfo.Local.GetUtcOffset(DateTime.SpecifyKind(time, DateTimeKind.Utc)) : time;
        }

        /// <summary>
        /// Stores a use of a vehicle by the driver (times in UTC; lastUse null while in use) unless
        /// the use with that first use and registration is stored already.
        /// </summary>
        /// <returns>False when it is stored already.</returns>
        public static bool SaveNew(int userId, long importId, DateTime firstUse, DateTime? lastUse, long odometerBegin, long odometerEnd,
                                   string nationShort, string registrationNumber)
        {
            if (!Database.IsValid || Convert.ToInt32(Database.Scalar("SELECT COUNT(*) FROM DriverVehicles WHERE FK_UserID = @userID AND VuFirstUse >= @from AND VuFirstUse < @to AND VuRegistrationNumber = @number",
                                                                     userId, firstUse, firstUse.AddSeconds(1), registrationNumber ?? string.Empty)) > 0)
            {
                return false;
            }

            // Jet takes no 64-bit parameters: the long values go in as int.
            Database.Execute("INSERT INTO DriverVehicles (RecID, FK_UserID, ImportID, VuFirstUse, VuLastUse, VuOdometerBegin, VuOdometerEnd, VuRegistrationNationShort, VuRegistrationNumber) "
                             + "VALUES (@id, @userID, @importID, @first, @last, @begin, @end, @nation, @number)",
                             Database.NextId("DriverVehicles", "RecID"), userId, (int)importId, firstUse, RowValue.ToDb(lastUse), (int)odometerBegin, (int)odometerEnd,
                             nationShort, registrationNumber ?? string.Empty);
            return true;
        }
    }
}
