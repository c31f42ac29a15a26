using System;
using System.Globalization;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// One reading of a driver card, stored in the table DriverImports (reading time and the
    /// first and last activity on the card). The times are shown as text.
    /// </summary>
    public class Import : BaseModelData
    {
        /// <summary>
        /// When the card was read, "dd.MM.yyyy HH:mm:ss".
        /// </summary>
        public string CardReadingDateTime { get; set; }

        /// <summary>
        /// The first activity on the card, "dd.MM.yyyy HH:mm".
        /// </summary>
        public string FirstActivityDateTime { get; set; }

        /// <summary>
        /// The last activity on the card, "dd.MM.yyyy HH:mm".
        /// </summary>
        public string LastActivityDateTime { get; set; }

        /// <summary>
        /// A reading with the given times (nothing is stored).
        /// </summary>
        public static Import CreateImport(string cardReadingDateTime, string firstActivityDateTime, string lastActivityDateTime)
        {
            return new Import
            {
                CardReadingDateTime = cardReadingDateTime,
                FirstActivityDateTime = firstActivityDateTime,
                LastActivityDateTime = lastActivityDateTime
            };
        }

        /// <summary>
        /// When the driver's card was last read; default when never.
        /// </summary>
        public static DateTime GetLastImportDate(int userId)
        {
            object last = Database.IsValid ? Database.Scalar("SELECT MAX(CardReadingDate) FROM DriverImports WHERE FK_UserID = @userID", userId) : null;
            return RowValue.DateOrDefault(last);
        }

        /// <summary>
        /// Deletes the readings of a driver up to the end of the day of tillDate.
        /// </summary>
        /// <returns>The number of rows deleted.</returns>
        public static int DeleteRecs(int userId, DateTime tillDate)
        {
            if (!Database.IsValid)
            {
                return 0;
            }

            return Database.Execute("DELETE FROM DriverImports WHERE FK_UserID = @userID AND CardReadingDate < @till", userId, tillDate.Date.AddDays(1));
        }

        /// <summary>
        /// Stores a reading of the driver's card (first and last activity may be unknown).
        /// </summary>
        /// <returns>The new ImportID; 0 when this reading (the same second) is stored already.</returns>
        public static long SaveNew(int userId, DateTime cardReadingDate, DateTime? firstActivity, DateTime? lastActivity)
        {
            if (!Database.IsValid || Convert.ToInt32(Database.Scalar("SELECT COUNT(*) FROM DriverImports WHERE FK_UserID = @userID AND CardReadingDate >= @from AND CardReadingDate < @to",
                                                                     userId, cardReadingDate, cardReadingDate.AddSeconds(1))) > 0)
            {
                return 0;
            }

            int id = Database.NextId("DriverImports", "ImportID");
            Database.Execute("INSERT INTO DriverImports (ImportID, FK_UserID, CardReadingDate, FirstActivityDate, LastActivityDate) VALUES (@id, @userID, @reading, @first, @last)",
                             id, userId, cardReadingDate, RowValue.ToDb(firstActivity), RowValue.ToDb(lastActivity));
            return id;
        }
    }
}
