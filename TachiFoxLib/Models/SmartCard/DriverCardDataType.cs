using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TachiFoxLib.Models.Export.Tachodrive;

namespace TachiFoxLib.Models.SmartCard
{
    /// <summary>
    /// The content of a driver card as the program uses it: the driver (with the flags that tell
    /// how it matches the stored drivers), the activities, the vehicles and when the card was read.
    /// </summary>
    public class DriverCardDataType : IDisposable, ICloneable
    {
        public User driverInfo;

        public DriverActivityType driverActivity;

        public VehiclesUsed vehiclesUsed;

        /// <summary>
        /// When the card was read (UTC).
        /// </summary>
        public DateTime cardReadingDate;

        /// <summary>
        /// The card data of a card file read by DataFileReader. The driver gets the ID of the stored
        /// driver with the card number (CardNumberExist) or, with another card number, of the
        /// stored driver with the same names and birth date (HasNewCard); else it is new
        /// (IsNewUser).
        /// </summary>
        public static DriverCardDataType ConvertFrom(DriverData driverData)
        {
            CardIdentification card = driverData.CardIdentification ?? new CardIdentification();
            DriverCardHolderIdentification holder = driverData.DriverCardHolderIdentification ?? new DriverCardHolderIdentification();
            User user = User.CreateUser(card.CardNumber, holder.HolderSurname, holder.HolderFirstNames, holder.CardHolderBirthDate,
                                        holder.CardHolderPreferredLanguage, default(DateTime), default(DateTime), 0);
            user.CardExpiryDate = ParseTime(card.CardExpiryDate) ?? default(DateTime);
            if (user.ID > 0)
            {
                user.CardNumberExist = true;
            }
            else
            {
                string storedCardNumber = User.GetStoredCardNumber(user);
                user.HasNewCard = storedCardNumber != null;
                user.IsNewUser = !user.HasNewCard;
                if (user.HasNewCard)
                {
                    User stored = User.CreateUser(storedCardNumber, null, null, null, null, default(DateTime), default(DateTime), 0);
                    user.ID = stored.ID;
                    user.ID_GUID = stored.ID_GUID;
                }
            }

            List<CardActivityDailyRecord> days = (driverData.DriverActivityData ?? new List<CardActivityDailyRecord>())
                .Where(day => day.ActivityChanges != null && day.ActivityChanges.Count > 0)
                .OrderBy(day => day.Date).ToList();
            DriverActivityType activity = new DriverActivityType { DailyRecords = days };
            if (days.Count > 0)
            {
                activity.dtFirstEvent = days[0].Date.AddMinutes(days[0].ActivityChanges.Min(change => change.Minutes));
                activity.dtLastEvent = days[days.Count - 1].Date.AddMinutes(days[days.Count - 1].ActivityChanges.Max(change => change.Minutes));
            }

            return new DriverCardDataType
            {
                driverInfo = user,
                driverActivity = activity,
                vehiclesUsed = new VehiclesUsed { Records = driverData.CardVehiclesUsed ?? new List<CardVehicleRecord>() },
                cardReadingDate = ParseTime(driverData.LastCardDownload) ?? activity.dtLastEvent
            };
        }

        /// <summary>
        /// An xs:dateTime of the card file; null when empty.
        /// </summary>
        internal static DateTime? ParseTime(string text)
        {
            return string.IsNullOrEmpty(text) ? (DateTime?)null : DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Holds no resources; the callers use it in using blocks.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The activities of a driver card: its daily records, and the first and last activity change
    /// (UTC).
    /// </summary>
    public class DriverActivityType
    {
        public DateTime dtFirstEvent;

        public DateTime dtLastEvent;

        public List<CardActivityDailyRecord> DailyRecords { get; set; }
    }

    /// <summary>
    /// The vehicles-used records of a driver card.
    /// </summary>
    public class VehiclesUsed
    {
        public List<CardVehicleRecord> Records { get; set; }
    }

    /// <summary>
    /// The content of a company card: the card as it is stored.
    /// </summary>
    public class CompanyCardDataType
    {
        public DBCard companyInfo;
    }
}
