using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using NLog;
using TachiFoxLib.Models.TachoDrive.InternalData.DataTypes;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.TachoDrive
{
    /// <summary>
    /// Reads a vehicle unit download file (.DDD, first generation tachograph, Annex 1B
    /// Appendix 7): the overview (vehicle, registration, company) and the activities of each day
    /// (card insertions and withdrawals, activity changes, places), and stores them. The blocks
    /// after the activities (events, speed, technical data) are not read.
    /// </summary>
    public class DDDDataSource : BaseModelData
    {
        private const byte BlockTag = 0x76;
        private const byte Overview = 0x01;
        private const byte Activities = 0x02;
        private const int CertificateLength = 194;
        private const int SignatureLength = 128;
        private const int NameLength = 36;
        private const int FullCardNumberLength = 18;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private string _sourceFile;
        private byte[] _data;
        private int _position;

        public event ProgressChangedEventHandler SaveProgressChanged;

        public void SetSourceFile(string sourceFile)
        {
            _sourceFile = sourceFile;
        }

        /// <summary>
        /// Reads the file. The vehicle gets the file's identification and registration number;
        /// with identifyOnly nothing more is done. Else the vehicle is stored when it is new
        /// (with the state, dates and alias that data.VIN holds), data.VIN becomes the stored
        /// vehicle, and the download overview and the days are stored: a day already stored
        /// with as many activity changes is skipped, one stored with fewer is replaced.
        /// False when the file cannot be read or the data cannot be stored.
        /// </summary>
        public bool ProcessSourceFile(VehicleUnitData data, bool identifyOnly)
        {
            try
            {
                _data = File.ReadAllBytes(_sourceFile);
                _position = 0;
                PRDT_Overview overview = null;
                List<PRDT_Activities> days = new List<PRDT_Activities>();
                List<List<VuCardIWRecord>> cards = new List<List<VuCardIWRecord>>();
                List<List<VuPlaceDailyWorkPeriodRecord>> places = new List<List<VuPlaceDailyWorkPeriodRecord>>();
                string vin = null;
                string registration = null;

                while (_position + 2 <= _data.Length && _data[_position] == BlockTag)
                {
                    byte block = _data[_position + 1];
                    _position += 2;
                    if (block == Overview)
                    {
                        overview = ReadOverview(out vin, out registration);
                    }
                    else if (block == Activities)
                    {
                        days.Add(ReadActivities(out List<VuCardIWRecord> dayCards, out List<VuPlaceDailyWorkPeriodRecord> dayPlaces));
                        cards.Add(dayCards);
                        places.Add(dayPlaces);
                    }
                    else
                    {
                        break;
                    }
                }

                if (overview == null)
                {
                    logger.Warn("{0} holds no vehicle unit overview.", _sourceFile);
                    return false;
                }

                data.VIN = data.VIN ?? new VIN { BeginDate = DateTime.Now, EndDate = DateTime.Now, IsActive = true };
                data.VIN.VehicleIdentificationNumber.VehicleIdentificationNumberValue = vin;
                data.VIN.VehicleRegistrationNumber.vehicleRegNumber = registration;
                if (identifyOnly)
                {
                    return true;
                }

                if (!Database.IsValid)
                {
                    return false;
                }

                VIN stored = VIN.LoadAll()?.Find(v => v.VehicleIdentificationNumber.VehicleIdentificationNumberValue == vin && v.VehicleRegistrationNumber.vehicleRegNumber == registration);
                if (stored != null)
                {
                    data.VIN = stored;
                }
                else if (!data.VIN.Save())
                {
                    return false;
                }

                overview.VinID = data.VIN.ID;
                if (Convert.ToInt32(Database.Scalar("SELECT COUNT(*) FROM PRDT_Overview WHERE VIN_ID = @vinID AND DownloadTime = @downloadTime",
                                                    overview.VinID, RowValue.ToDb(overview.DownloadTime))) == 0 && !overview.Save())
                {
                    return false;
                }

                for (int i = 0; i < days.Count; i++)
                {
                    days[i].VinID = data.VIN.ID;
                    if (StoreDay(days[i], cards[i], places[i]))
                    {
                        SaveProgressChanged?.Invoke(this, new ProgressChangedEventArgs((i + 1) * 100 / days.Count, null));
                    }
                    else
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Vehicle unit file {0} could not be processed.", _sourceFile);
                return false;
            }
        }

        private static bool StoreDay(PRDT_Activities day, List<VuCardIWRecord> cards, List<VuPlaceDailyWorkPeriodRecord> places)
        {
            DataTable stored = Database.Query("SELECT a.PRDT_ID, COUNT(c.RecID) AS Changes FROM PRDT_Activities a LEFT JOIN PRDT_ActivityChanges c ON c.PRDT_ID = a.PRDT_ID "
                                              + "WHERE a.VIN_ID = @vinID AND a.ActivityDate = @activityDate GROUP BY a.PRDT_ID", day.VinID, day.ActivityDate.Date);
            foreach (DataRow row in stored.Rows)
            {
                if (RowValue.Int(row["Changes"]) >= day.Activities.Count)
                {
                    return true;
                }

                long id = RowValue.Long(row["PRDT_ID"]);
                foreach (string table in new[] { "PRDT_ActivityChanges", "VuCardIW", "VuPlaceDailyWorkPeriod", "PRDT_Activities" })
                {
                    Database.Execute("DELETE FROM " + table + " WHERE PRDT_ID = @id", id);
                }
            }

            if (!day.Save())
            {
                return false;
            }

            cards.ForEach(c => VuCardIWData.Save(day.ID, day.VinID, c));
            places.ForEach(p => VuPlaceDailyWorkPeriodData.Save(day.ID, day.VinID, p));
            return true;
        }

        /// <summary>
        /// The overview: the download is made at the unit's current time; the company is the
        /// one of the newest company lock, else the one of the card that downloaded last.
        /// </summary>
        private PRDT_Overview ReadOverview(out string vin, out string registration)
        {
            _position += 2 * CertificateLength;
            vin = ReadText(17);
            _position += 1;                                     // registration nation
            registration = ReadName(14);
            PRDT_Overview overview = new PRDT_Overview { DownloadTime = ReadTime() };
            _position += 8 + 1 + 4 + FullCardNumberLength;      // downloadable period, card slots, last download time and card
            overview.CompanyName = ReadName(NameLength);
            DateTime newestLock = DateTime.MinValue;
            for (int count = ReadNumber(1); count > 0; count--)
            {
                DateTime lockIn = ReadTime();
                _position += 4;                                 // lock out
                string company = ReadName(NameLength);
                _position += NameLength + FullCardNumberLength; // address, card
                if (lockIn >= newestLock)
                {
                    newestLock = lockIn;
                    overview.CompanyName = company;
                }
            }

            Skip(ReadNumber(1) * 31);                           // controls
            _position += SignatureLength;
            return overview;
        }

        private PRDT_Activities ReadActivities(out List<VuCardIWRecord> cards, out List<VuPlaceDailyWorkPeriodRecord> places)
        {
            DateTime day = ReadTime().Date;
            PRDT_Activities record = new PRDT_Activities { ActivityDate = day, OdoMeterValueMidnight = ReadNumber(3) };

            cards = new List<VuCardIWRecord>();
            for (int count = ReadNumber(2); count > 0; count--)
            {
                HolderName holder = new HolderName(ReadName(NameLength), ReadName(NameLength));
                _position += 2;                                 // card type, issuing member state
                FullCardNumber cardNumber = new FullCardNumber(ReadText(16));
                _position += 4;                                 // card expiry date
                TimeReal insertion = new TimeReal(ReadTime());
                cards.Add(new VuCardIWRecord(holder, cardNumber, insertion, new OdometerShort(ReadNumber(3))));
                _position += 1 + 4 + 3 + 19 + 1;                // slot, withdrawal, previous vehicle, manual input
            }

            for (int count = ReadNumber(2); count > 0; count--)
            {
                // scpaattttttttttt: slot, crew, card not inserted, activity, minutes of the day
                int change = ReadNumber(2);
                ActivityStatus activity = (ActivityStatus)((change >> 11) & 3);
                record.Activities.Add(new Activity
                {
                    Zeit = day.AddMinutes(change & 0x7FF),
                    Datum = day,
                    TatArt = activity,
                    TatArtOrgin = activity,
                    TatArtID = (int)activity,
                    KStat = (byte)((change >> 13) & 1),
                    Platz = ((change >> 15) & 1) == 1 ? bool.TrueString : bool.FalseString,
                    TimeFormat = ReportTime.UTC
                });
            }

            places = new List<VuPlaceDailyWorkPeriodRecord>();
            for (int count = ReadNumber(1); count > 0; count--)
            {
                _position += FullCardNumberLength;
                TimeReal entryTime = new TimeReal(ReadTime());
                _position += 3;                                 // entry type, country, region
                places.Add(new VuPlaceDailyWorkPeriodRecord(new PlaceRecord(entryTime, ReadNumber(3))));
            }

            Skip(ReadNumber(2) * 5);                            // specific conditions
            _position += SignatureLength;
            return record;
        }

        /// <summary>
        /// Skips records whose count was just read (the count moves the position first).
        /// </summary>
        private void Skip(int length)
        {
            _position += length;
        }

        private int ReadNumber(int length)
        {
            int value = 0;
            for (int i = 0; i < length; i++)
            {
                value = (value << 8) | _data[_position++];
            }

            return value;
        }

        /// <summary>
        /// TimeReal: seconds since 1970-01-01 00:00 UTC.
        /// </summary>
        private DateTime ReadTime()
        {
            return new DateTime(1970, 1, 1).AddSeconds((uint)ReadNumber(4));
        }

        private string ReadText(int length)
        {
            if (_position + length > _data.Length)
            {
                throw new EndOfStreamException();
            }

            string text = Latin1.GetString(_data, _position, length);
            _position += length;
            return text.Trim(' ', '\0', '\xFF');
        }

        /// <summary>
        /// A name: its code page, then the text.
        /// </summary>
        private string ReadName(int length)
        {
            _position += 1;
            return ReadText(length - 1);
        }
    }
}
