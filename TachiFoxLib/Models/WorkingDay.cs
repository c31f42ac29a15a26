using System;
using System.Globalization;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// A working day of a driver (the daily records of the driver card: date, distance and
    /// presence counter), stored in the table DriverWorkingDays.
    /// </summary>
    public class WorkingDay : BaseModelData
    {
        /// <summary>
        /// The driver's last working day; default when there is none.
        /// </summary>
        public static DateTime GetLastDate(int userId)
        {
            object last = Database.IsValid ? Database.Scalar("SELECT MAX(Datum) FROM DriverWorkingDays WHERE FK_UserID = @userID", userId) : null;
            if (last == null)
            {
                return default(DateTime);
            }

            return last is DateTime date ? date : DateTime.Parse(Convert.ToString(last, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Deletes the working days of a driver up to and including the day of tillDate.
        /// </summary>
        /// <returns>The number of rows deleted.</returns>
        public static int DeleteRecs(int userId, DateTime tillDate)
        {
            if (!Database.IsValid)
            {
                return 0;
            }

            return Database.Execute("DELETE FROM DriverWorkingDays WHERE FK_UserID = @userID AND Datum < @till", userId, tillDate.Date.AddDays(1));
        }

        /// <summary>
        /// Stores a working day of the driver unless the day is stored already.
        /// </summary>
        /// <returns>False when the day is stored already.</returns>
        public static bool SaveNew(int userId, long importId, DateTime day, int distance, int presenceCounter)
        {
            if (!Database.IsValid || Convert.ToInt32(Database.Scalar("SELECT COUNT(*) FROM DriverWorkingDays WHERE FK_UserID = @userID AND Datum >= @from AND Datum < @to",
                                                                     userId, day.Date, day.Date.AddDays(1))) > 0)
            {
                return false;
            }

            // Jet takes no 64-bit parameters: the ImportID goes in as int.
            Database.Execute("INSERT INTO DriverWorkingDays (RecID, FK_UserID, ImportID, Datum, Distance, PresenceCounter) VALUES (@id, @userID, @importID, @datum, @distance, @presence)",
                             Database.NextId("DriverWorkingDays", "RecID"), userId, (int)importId, day.Date, distance, presenceCounter);
            return true;
        }
    }
}
