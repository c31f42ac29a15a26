using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using NLog;
using TachiFoxLib.Models.Export.Tachodrive;
using TachiFoxLib.Properties;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.SmartCard
{
    /// <summary>
    /// What the card check or the card read found.
    /// </summary>
    public enum CardRespType
    {
        NoCard,
        ValidCard,
        ValidCompanyCard,
        WrongCard,
        InvalidCard,
        FileConvertError,
        /// <summary>A company card that is not stored yet is in the reader.</summary>
        NewCardInserted,
        /// <summary>A company-card file of a card that is not stored yet.</summary>
        CompanyDataFound,
        /// <summary>A company-card file of a stored card.</summary>
        NewCardDataFoundInDb
    }

    /// <summary>
    /// The tachograph card in the reader (first generation): checks it, reads it into a card file
    /// and stores the card data. A card read is written as a card file (.ddd layout) into the
    /// card-data folders FromCard and CardArchiv and converted like an imported .ddd file.
    /// </summary>
    public class Card
    {
        private const byte DriverCardType = 1, CompanyCardType = 4;
        private const int IccFid = 0x0002, IcFid = 0x0005, ApplicationFid = 0x0501, IdentificationFid = 0x0520;
        private const int ActivityFid = 0x0504, VehiclesUsedFid = 0x0505, CardDownloadFid = 0x050E;
        private const int ReadChunk = 200;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly string _dataFolder;

        /// <summary>
        /// A card for storing card data only.
        /// </summary>
        public Card()
        {
        }

        private Card(string dataFolder)
        {
            _dataFolder = dataFolder;
        }

        public CardRespType CardResponse { get; private set; }

        /// <summary>
        /// True when a driver card is in the reader.
        /// </summary>
        public bool IsCardAvailable => CheckCard(DriverCardType, CardRespType.ValidCard, CardRespType.WrongCard);

        /// <summary>
        /// True when a company card is in the reader.
        /// </summary>
        public bool IsCompanyCardAvailable => CheckCard(CompanyCardType, CardRespType.ValidCompanyCard, CardRespType.InvalidCard);

        /// <summary>
        /// A card whose files go into the card-data folders under dataFolder (the Data\ folder).
        /// PC/SC needs no administrator rights, so runAsAdministrator changes nothing.
        /// </summary>
        public static Card CreateCard(string dataFolder, bool runAsAdministrator = false)
        {
            return new Card(dataFolder);
        }

        public static string GetResponseMessage(CardRespType response)
        {
            switch (response)
            {
                case CardRespType.NoCard:
                    return Resources.MsgCardNoCard;
                case CardRespType.ValidCard:
                    return Resources.MsgCardValidCard;
                case CardRespType.WrongCard:
                    return Resources.MsgCardWrongCard;
                case CardRespType.InvalidCard:
                    return Resources.MsgCardInvalidCard;
                case CardRespType.FileConvertError:
                    return Resources.MsgCardFileConvertError;
                case CardRespType.NewCardDataFoundInDb:
                    return Resources.MsgCardOwnCard;
                default:
                    return Resources.MsgCardValidCompanyCard;
            }
        }

        /// <summary>
        /// Reads the driver card: its card file goes into FromCard and, named with the reading
        /// date (yyyyMMdd_HHmmss_card number_DriverCardData.ddd), into CardArchiv. Throws with the
        /// message of CardResponse when no driver card could be read.
        /// </summary>
        public DriverCardDataType ReadCard()
        {
            string file = ReadCardFile(DriverCardType, "DriverCardData");
            if (file == null)
            {
                throw new Exception(GetResponseMessage(CardResponse));
            }

            DriverCardDataType data = DriverCard.ReadCardFile(file);
            if (data == null)
            {
                CardResponse = CardRespType.FileConvertError;
                throw new Exception(GetResponseMessage(CardResponse));
            }

            string archive = _dataFolder + "CardArchiv\\";
            System.IO.Directory.CreateDirectory(archive);
            File.Copy(file, archive + Path.GetFileName(file), true);
            return data;
        }

        /// <summary>
        /// Reads the company card in the reader (dddFile empty; its card file goes into FromCard) or
        /// the company-card file dddFile. The card is recognised by its chip: CardResponse is
        /// NewCardInserted / CompanyDataFound for a card not stored yet, ValidCompanyCard /
        /// NewCardDataFoundInDb for a stored one. Null when nothing could be read.
        /// </summary>
        public DBCard ReadCompanyCard(string dddFile)
        {
            bool fromReader = string.IsNullOrEmpty(dddFile);
            string file = fromReader ? ReadCardFile(CompanyCardType, "CompanyCardData") : dddFile;
            if (file == null)
            {
                return null;
            }

            DBCard card;
            try
            {
                card = DBCard.convertFrom((CompanyData)DriverCard.Convert(DataFileReader.ComapanyDataFile.Create(), typeof(CompanyData), file));
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                CardResponse = CardRespType.FileConvertError;
                return null;
            }

            bool stored = CardDBManager.isEntryInDb(card.CardChipIC);
            CardResponse = fromReader ? (stored ? CardRespType.ValidCompanyCard : CardRespType.NewCardInserted)
                                      : (stored ? CardRespType.NewCardDataFoundInDb : CardRespType.CompanyDataFound);
            return card;
        }

        /// <summary>
        /// Stores a driver card: the driver (a new one, or the new card number of a stored one), the
        /// reading, and the days with their activities and the vehicles that are not stored yet.
        /// IsEntryExist: this reading was stored already, nothing is stored.
        /// </summary>
        public SaveResult SaveCardData(DriverCardDataType data)
        {
            List<CardActivityDailyRecord> days = data.driverActivity?.DailyRecords ?? new List<CardActivityDailyRecord>();
            SaveResult result = new SaveResult { ImportDate = data.cardReadingDate.ToString(ShortDatePattern + " HH:mm:ss", CultureInfo.InvariantCulture) };
            User user = StoreUser(data.driverInfo);
            long importID = Import.SaveNew(user.ID, data.cardReadingDate, data.driverActivity?.dtFirstEvent, data.driverActivity?.dtLastEvent);
            if (importID == 0)
            {
                result.IsEntryExist = true;
                result.NbrWorkingDayNotStored = days.Count;
                result.NbrActivityNotStored = days.Sum(day => day.ActivityChanges.Count);
                return result;
            }

            foreach (CardActivityDailyRecord day in days)
            {
                if (!WorkingDay.SaveNew(user.ID, importID, day.Date, day.Distance, day.DailyPresenceCounter))
                {
                    result.NbrWorkingDayNotStored++;
                    result.NbrActivityNotStored += day.ActivityChanges.Count;
                    continue;
                }

                result.NbrWorkingDayStored++;
                foreach (ActivityChangeInfo change in day.ActivityChanges)
                {
                    // A period without the card whose activity was not entered by hand (rest, the
                    // default) has an unknown status; the user qualifies it later.
                    ActivityStatus status = change.CardStatus == 1 && change.Activity == (int)ActivityStatus.Rest ? ActivityStatus.PeriodWithUnknownStatus : (ActivityStatus)change.Activity;
                    new Activity
                    {
                        FK_UserID = user.ID,
                        ImportID = importID,
                        Zeit = day.Date.AddMinutes(change.Minutes),
                        Datum = day.Date,
                        TatArt = status,
                        TatArtOrgin = status,
                        TatArtID = (int)status,
                        KStat = (byte)change.CardStatus,
                        Platz = (change.Slot == 1).ToString(),
                        CopyState = RecordState.IsSafed
                    }.SaveNewActivity();
                    result.NbrActivityStored++;
                }
            }

            foreach (CardVehicleRecord vehicle in data.vehiclesUsed?.Records ?? new List<CardVehicleRecord>())
            {
                Vehicle.SaveNew(user.ID, importID, vehicle.FirstUse, DriverCardDataType.ParseTime(vehicle.LastUse), vehicle.OdometerBegin, vehicle.OdometerEnd,
                                vehicle.RegistrationNation, vehicle.RegistrationNumber);
            }

            return result;
        }

        /// <summary>
        /// Stores a company card that is not stored yet and records the reading.
        /// </summary>
        public SaveResult SaveCardData(CompanyCardDataType data)
        {
            CardDBManager manager = new CardDBManager();
            SaveResult result = new SaveResult
            {
                ImportDate = DateTime.Now.ToString(ShortDatePattern + " HH:mm:ss", CultureInfo.InvariantCulture),
                IsEntryExist = CardDBManager.isEntryInDb(data.companyInfo.CardChipIC)
            };
            if (!result.IsEntryExist)
            {
                manager.SaveCard(data.companyInfo);
            }

            manager.SaveCardImport(new CardImport { CardNumber = data.companyInfo.CardNumber, TimeStamp = DateTime.Now });
            return result;
        }

        /// <summary>
        /// The stored driver of the card: stored now when new (the card read has stored it through
        /// the licence check before), with the new card number when it had another card.
        /// </summary>
        private static User StoreUser(User user)
        {
            User stored = user.ID > 0 ? User.LoadUserById(user.ID) : null;
            if (stored == null)
            {
                stored = User.CreateUser(user.CardNumber, null, null, null, null, default(DateTime), default(DateTime), 0);
                stored = stored.ID > 0 ? User.LoadUserById(stored.ID) : null;
            }

            if (stored == null)
            {
                user.Save();
                return user;
            }

            if (stored.CardNumber != user.CardNumber || stored.CardExpiryDate != user.CardExpiryDate)
            {
                stored.CardNumber = user.CardNumber;
                stored.CardExpiryDate = user.CardExpiryDate;
                stored.Update();
            }

            user.ID = stored.ID;
            return stored;
        }

        /// <summary>
        /// Checks that a card of the type is in the reader and sets CardResponse.
        /// </summary>
        private bool CheckCard(byte cardType, CardRespType valid, CardRespType otherType)
        {
            CardResponse = CardRespType.NoCard;
            CardReader.CardConnection connection;
            if (!new CardReader().Connect(out connection))
            {
                return false;
            }

            using (connection)
            {
                byte[] application = SelectTachograph(connection) ? ReadFile(connection, ApplicationFid, 1) : null;
                CardResponse = application == null ? CardRespType.InvalidCard : application[0] == cardType ? valid : otherType;
            }

            return CardResponse == valid;
        }

        /// <summary>
        /// Reads the card's files into a card file in FromCard, named
        /// yyyyMMdd_HHmmss_card number_kind.ddd after the reading time (UTC). The driver card's
        /// Card_Download block carries the reading time, as a download records it.
        /// </summary>
        private string ReadCardFile(byte cardType, string kind)
        {
            DateTime readingTime = DateTime.UtcNow;
            readingTime = readingTime.AddTicks(-(readingTime.Ticks % TimeSpan.TicksPerSecond));
            List<KeyValuePair<int, byte[]>> blocks = new List<KeyValuePair<int, byte[]>>();
            CardReader.CardConnection connection;
            if (!new CardReader().Connect(out connection))
            {
                CardResponse = CardRespType.NoCard;
                return null;
            }

            using (connection)
            {
                byte[] application = null;
                if (connection.Transmit(0x00, 0xA4, 0x00, 0x0C, 0x02, 0x3F, 0x00) != null)
                {
                    blocks.Add(new KeyValuePair<int, byte[]>(IccFid, ReadFile(connection, IccFid, 25)));
                    blocks.Add(new KeyValuePair<int, byte[]>(IcFid, ReadFile(connection, IcFid, 8)));
                    application = SelectTachograph(connection) ? ReadFile(connection, ApplicationFid, cardType == DriverCardType ? 10 : 5) : null;
                }

                if (application == null || application[0] != cardType)
                {
                    CardResponse = application == null ? CardRespType.InvalidCard : CardRespType.WrongCard;
                    return null;
                }

                blocks.Add(new KeyValuePair<int, byte[]>(ApplicationFid, application));
                blocks.Add(new KeyValuePair<int, byte[]>(IdentificationFid, ReadFile(connection, IdentificationFid, cardType == DriverCardType ? 143 : 139)));
                if (cardType == DriverCardType)
                {
                    int activityLength = (application[5] << 8) | application[6];
                    int vehicleRecords = (application[7] << 8) | application[8];
                    long seconds = (long)(readingTime - new DateTime(1970, 1, 1)).TotalSeconds;
                    blocks.Add(new KeyValuePair<int, byte[]>(ActivityFid, ReadFile(connection, ActivityFid, 4 + activityLength)));
                    blocks.Add(new KeyValuePair<int, byte[]>(VehiclesUsedFid, ReadFile(connection, VehiclesUsedFid, 2 + vehicleRecords * 31)));
                    blocks.Add(new KeyValuePair<int, byte[]>(CardDownloadFid, BitConverter.GetBytes((uint)seconds).Reverse().ToArray()));
                }
            }

            if (blocks.Any(block => block.Value == null))
            {
                CardResponse = CardRespType.InvalidCard;
                return null;
            }

            string cardNumber = Encoding.ASCII.GetString(blocks.First(block => block.Key == IdentificationFid).Value, 1, 16).Trim();
            string folder = _dataFolder + "FromCard\\";
            System.IO.Directory.CreateDirectory(folder);
            string file = folder + readingTime.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + "_" + cardNumber + "_" + kind + ".ddd";
            using (FileStream stream = File.Create(file))
            {
                foreach (KeyValuePair<int, byte[]> block in blocks)
                {
                    stream.Write(new[] { (byte)(block.Key >> 8), (byte)block.Key, (byte)0, (byte)(block.Value.Length >> 8), (byte)block.Value.Length }, 0, 5);
                    stream.Write(block.Value, 0, block.Value.Length);
                }
            }

            return file;
        }

        private static bool SelectTachograph(CardReader.CardConnection connection)
        {
            return connection.Transmit(0x00, 0xA4, 0x04, 0x0C, 0x06, 0xFF, 0x54, 0x41, 0x43, 0x48, 0x4F) != null;
        }

        /// <summary>
        /// Selects the elementary file and reads its first length bytes; null on failure.
        /// </summary>
        private static byte[] ReadFile(CardReader.CardConnection connection, int fid, int length)
        {
            if (connection.Transmit(0x00, 0xA4, 0x02, 0x0C, 0x02, (byte)(fid >> 8), (byte)fid) == null)
            {
                return null;
            }

            byte[] content = new byte[length];
            for (int offset = 0; offset < length; offset += ReadChunk)
            {
                byte[] chunk = connection.Transmit(0x00, 0xB0, (byte)(offset >> 8), (byte)offset, (byte)Math.Min(ReadChunk, length - offset));
                if (chunk == null || chunk.Length != Math.Min(ReadChunk, length - offset))
                {
                    return null;
                }

                Array.Copy(chunk, 0, content, offset, chunk.Length);
            }

            return content;
        }
    }
}
