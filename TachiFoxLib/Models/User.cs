using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// A driver, stored in the table Users: the data of the driver card plus the planning data
    /// (begin and end, state, holiday calendar). A default date means "none".
    /// </summary>
    public class User : BaseModelData
    {
        /// <summary>
        /// StateID of a driver that is not relevant (the state list reads "active;not relevant");
        /// all other drivers count as active.
        /// </summary>
        public const int InactiveStateID = 1;

        private const string Columns = "UserID, UserGUID, CardNumber, CardExpiryDate, LastName, FirstName, DateOfBirth, UserLanguage, "
                                       + "BeginDate, EndDate, StateID, HolidaySchemeID";

        public int ID { get; set; }

        public Guid ID_GUID { get; set; }

        public string CardNumber { get; set; }

        public DateTime CardExpiryDate { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        /// <summary>
        /// First and last name, as shown to the user.
        /// </summary>
        public string CompleteName => ((FirstName ?? string.Empty) + " " + (LastName ?? string.Empty)).Trim();

        /// <summary>
        /// The birth date as read from the card.
        /// </summary>
        public string DateOfBirth { get; set; }

        /// <summary>
        /// The card holder's preferred language as read from the card.
        /// </summary>
        public new string Language { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// 0 active, 1 not relevant (InactiveStateID).
        /// </summary>
        public int StateID { get; set; }

        public long HolidaySchemeID { get; set; }

        /// <summary>
        /// True when the driver has a card number and a last name.
        /// </summary>
        public bool IsValid => !IsStringMissing(CardNumber) && !IsStringMissing(LastName);

        /// <summary>
        /// Set when a card is read: the driver is not stored yet.
        /// </summary>
        public bool IsNewUser { get; set; }

        /// <summary>
        /// Set when a card is read: the card number is stored already (ID is the stored driver).
        /// </summary>
        public bool CardNumberExist { get; set; }

        /// <summary>
        /// Set when a card is read: a stored driver comes with a new card number (ID is the stored
        /// driver).
        /// </summary>
        public bool HasNewCard { get; set; }

        /// <summary>
        /// The number of stored drivers, the figure the driver licence counts.
        /// </summary>
        public static int NumberOfStoredUser
        {
            get
            {
                return Database.IsValid ? Convert.ToInt32(Database.Scalar("SELECT COUNT(*) FROM Users")) : 0;
            }
        }

        /// <summary>
        /// The stored driver, or null.
        /// </summary>
        public static User LoadUserById(int id)
        {
            return Load("UserID = @id", id).FirstOrDefault();
        }

        /// <summary>
        /// All stored drivers, sorted by last and first name.
        /// </summary>
        public static UserCollection LoadCollection()
        {
            return LoadCollection(false, false);
        }

        /// <summary>
        /// The stored drivers; activeOnly leaves out those whose state is not relevant.
        /// </summary>
        public static UserCollection LoadCollection(bool activeOnly)
        {
            return LoadCollection(activeOnly, false);
        }

        /// <summary>
        /// The stored drivers, sorted by last and first name; activeOnly leaves out those whose
        /// state is not relevant, validOnly those that are not IsValid.
        /// </summary>
        public static UserCollection LoadCollection(bool activeOnly, bool validOnly)
        {
            List<User> users = activeOnly ? Load("StateID <> @inactive", InactiveStateID) : Load("1 = 1");
            UserCollection collection = new UserCollection();
            collection.AddRange(users.Where(user => !validOnly || user.IsValid));
            return collection;
        }

        /// <summary>
        /// The card number stored for the driver: that of the stored record with the driver's ID,
        /// else that of the stored driver with the same names and birth date (another card first).
        /// Null when there is none.
        /// </summary>
        public static string GetStoredCardNumber(User user)
        {
            if (user == null)
            {
                return null;
            }

            User stored = user.ID > 0 ? LoadUserById(user.ID) : null;
            if (stored == null)
            {
                stored = Load("LastName = @lastName AND FirstName = @firstName", user.LastName ?? string.Empty, user.FirstName ?? string.Empty)
                    .Where(candidate => candidate.DateOfBirth == user.DateOfBirth)
                    .OrderBy(candidate => candidate.CardNumber == user.CardNumber)
                    .FirstOrDefault();
            }

            return stored?.CardNumber;
        }

        /// <summary>
        /// A driver with the given data; its ID and ID_GUID are those of the stored driver with the
        /// card number (0 and empty when there is none). Nothing is stored.
        /// </summary>
        public static User CreateUser(string cardNumber, string lastName, string firstName, string dateOfBirth, string language,
                                      DateTime beginDate, DateTime endDate, int stateID)
        {
            User stored = cardNumber == null ? null : Load("CardNumber = @cardNumber", cardNumber).FirstOrDefault();
            return new User
            {
                ID = stored?.ID ?? 0,
                ID_GUID = stored?.ID_GUID ?? Guid.Empty,
                CardNumber = cardNumber,
                LastName = lastName,
                FirstName = firstName,
                DateOfBirth = dateOfBirth,
                Language = language,
                BeginDate = beginDate,
                EndDate = endDate,
                StateID = stateID
            };
        }

        /// <summary>
        /// The first stored driver (by ID) with the holiday calendar, or null.
        /// </summary>
        public static User GetUserByHolidaySchemeId(long holidaySchemeId)
        {
            return GetUsersByHolidaySchemeId(holidaySchemeId).OrderBy(user => user.ID).FirstOrDefault();
        }

        /// <summary>
        /// The stored drivers with the holiday calendar.
        /// </summary>
        public static List<User> GetUsersByHolidaySchemeId(long holidaySchemeId)
        {
            return Load("HolidaySchemeID = @holidaySchemeId", (int)holidaySchemeId);
        }

        /// <summary>
        /// Stores the driver as a new record and gives it its ID (and a GUID when it has none).
        /// </summary>
        public bool Save()
        {
            if (!Database.IsValid)
            {
                return false;
            }

            if (ID_GUID == Guid.Empty)
            {
                ID_GUID = Guid.NewGuid();
            }

            ID = Database.NextId("Users", "UserID");
            // Jet takes no 64-bit parameters: HolidaySchemeID goes in as int.
            Database.Execute("INSERT INTO Users (" + Columns + ") VALUES (@id, @guid, @cardNumber, @cardExpiryDate, @lastName, @firstName, "
                             + "@dateOfBirth, @language, @beginDate, @endDate, @stateID, @holidaySchemeID)",
                             ID, ID_GUID.ToString(), CardNumber, RowValue.ToDb(CardExpiryDate), LastName, FirstName, DateOfBirth, Language,
                             RowValue.ToDb(BeginDate), RowValue.ToDb(EndDate), StateID, (int)HolidaySchemeID);
            return true;
        }

        /// <summary>
        /// Writes card data, begin and end, state and holiday calendar of the stored driver with ID.
        /// </summary>
        public bool Update()
        {
            if (!Database.IsValid)
            {
                return false;
            }

            return Database.Execute("UPDATE Users SET CardNumber = @cardNumber, CardExpiryDate = @cardExpiryDate, LastName = @lastName, "
                                    + "FirstName = @firstName, DateOfBirth = @dateOfBirth, UserLanguage = @language, BeginDate = @beginDate, "
                                    + "EndDate = @endDate, StateID = @stateID, HolidaySchemeID = @holidaySchemeID WHERE UserID = @id",
                                    CardNumber, RowValue.ToDb(CardExpiryDate), LastName, FirstName, DateOfBirth, Language, RowValue.ToDb(BeginDate),
                                    RowValue.ToDb(EndDate), StateID, (int)HolidaySchemeID, ID) > 0;
        }

        private static List<User> Load(string where, params object[] values)
        {
            List<User> users = new List<User>();
            if (!Database.IsValid)
            {
                return users;
            }

            foreach (DataRow row in Database.Query("SELECT " + Columns + " FROM Users WHERE " + where + " ORDER BY LastName, FirstName, UserID", values).Rows)
            {
                string guid = row["UserGUID"] as string;
                users.Add(new User
                {
                    ID = Convert.ToInt32(row["UserID"]),
                    ID_GUID = string.IsNullOrEmpty(guid) ? Guid.Empty : new Guid(guid),
                    CardNumber = row["CardNumber"] as string,
                    CardExpiryDate = RowValue.DateOrDefault(row["CardExpiryDate"]),
                    LastName = row["LastName"] as string,
                    FirstName = row["FirstName"] as string,
                    DateOfBirth = row["DateOfBirth"] as string,
                    Language = row["UserLanguage"] as string,
                    BeginDate = RowValue.DateOrDefault(row["BeginDate"]),
                    EndDate = RowValue.DateOrDefault(row["EndDate"]),
                    StateID = row["StateID"] == DBNull.Value ? 0 : Convert.ToInt32(row["StateID"]),
                    HolidaySchemeID = row["HolidaySchemeID"] == DBNull.Value ? 0 : Convert.ToInt64(row["HolidaySchemeID"])
                });
            }

            return users;
        }
    }
}
