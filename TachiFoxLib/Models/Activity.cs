using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// One activity change: the activity type from Zeit on. Driver activities are stored in the
    /// table DriverActivities with their time in UTC; the loaders hand the times out in UTC or in
    /// local time (ReportTime.Local). PRDT_Activities returns the activities of a vehicle unit as
    /// objects of this class too. Delta, Delta24 and ValidationStates are computed by the views
    /// and not stored.
    /// </summary>
    public class Activity : BaseModelData
    {
        private const string Columns = "RecID, FK_UserID, ImportID, Zeit, Datum, TatArt, TatArtOrgin, TatArtID, KStat, Platz, "
                                       + "OdoMeterValueMidnight, CopyState, ActivityComment, LastChange, TimeFormat, TimeZoneOffset";

        private int _recID;
        private int _userID;
        private long _importID;
        private DateTime _zeit;
        private DateTime _datum;
        private ActivityStatus _tatArt;
        private ActivityStatus _tatArtOrgin;
        private int _tatArtID;
        private byte _kStat;
        private string _platz;
        private long _odoMeterValueMidnight;
        private int _copyState;
        private string _comment;
        private DateTime _lastModified;
        private ReportTime _timeFormat;
        private TimeSpan _timeZoneOffset;
        private TimeSpan _delta;
        private TimeSpan _delta24;

        // Zeit as the loader handed it out and as it is stored (UTC): Update writes the time only
        // when it was changed after loading.
        private DateTime? _loadedZeit;
        private DateTime _storedZeit;

        public Activity()
        {
            ValidationStates = new List<ValidationState>();
        }

        /// <summary>
        /// The record id; 0 while the activity is not stored.
        /// </summary>
        public int RecID
        {
            get => _recID;
            set => Set(ref _recID, value, nameof(RecID));
        }

        public int FK_UserID
        {
            get => _userID;
            set => Set(ref _userID, value, nameof(FK_UserID));
        }

        /// <summary>
        /// The card reading (or vehicle unit record) the activity came with.
        /// </summary>
        public long ImportID
        {
            get => _importID;
            set => Set(ref _importID, value, nameof(ImportID));
        }

        /// <summary>
        /// Start of the activity, in the report time it was loaded in (TimeFormat).
        /// </summary>
        public DateTime Zeit
        {
            get => _zeit;
            set => Set(ref _zeit, value, nameof(Zeit));
        }

        /// <summary>
        /// The date of the working day the activity belongs to (its parent record).
        /// </summary>
        public DateTime Datum
        {
            get => _datum;
            set => Set(ref _datum, value, nameof(Datum));
        }

        public int Jahr => Zeit.Year;

        public int Monat => Zeit.Month;

        public int Tag => Zeit.Day;

        public ActivityStatus TatArt
        {
            get => _tatArt;
            set => Set(ref _tatArt, value, nameof(TatArt));
        }

        /// <summary>
        /// The type as recorded, so an edited type can be reset.
        /// </summary>
        public ActivityStatus TatArtOrgin
        {
            get => _tatArtOrgin;
            set => Set(ref _tatArtOrgin, value, nameof(TatArtOrgin));
        }

        /// <summary>
        /// The type as number: 0 rest, 1 standby, 2 work, 3 drive, the other ActivityStatus values.
        /// </summary>
        public int TatArtID
        {
            get => _tatArtID;
            set => Set(ref _tatArtID, value, nameof(TatArtID));
        }

        /// <summary>
        /// Card status of the recording: 0 card inserted, 1 not inserted.
        /// </summary>
        public byte KStat
        {
            get => _kStat;
            set => Set(ref _kStat, value, nameof(KStat));
        }

        /// <summary>
        /// The slot, "True" for the co-driver slot, "False" for the driver slot.
        /// </summary>
        public string Platz
        {
            get => _platz;
            set => Set(ref _platz, value, nameof(Platz));
        }

        public long OdoMeterValueMidnight
        {
            get => _odoMeterValueMidnight;
            set => Set(ref _odoMeterValueMidnight, value, nameof(OdoMeterValueMidnight));
        }

        /// <summary>
        /// The edit state, one of the RecordState values.
        /// </summary>
        public int CopyState
        {
            get => _copyState;
            set => Set(ref _copyState, value, nameof(CopyState));
        }

        public string Comment
        {
            get => _comment;
            set => Set(ref _comment, value, nameof(Comment));
        }

        public DateTime LastModified
        {
            get => _lastModified;
            set => Set(ref _lastModified, value, nameof(LastModified));
        }

        /// <summary>
        /// The report time Zeit is given in.
        /// </summary>
        public ReportTime TimeFormat
        {
            get => _timeFormat;
            set => Set(ref _timeFormat, value, nameof(TimeFormat));
        }

        /// <summary>
        /// Local time minus UTC at Zeit when TimeFormat is Local, else zero.
        /// </summary>
        public TimeSpan TimeZoneOffset
        {
            get => _timeZoneOffset;
            set => Set(ref _timeZoneOffset, value, nameof(TimeZoneOffset));
        }

        /// <summary>
        /// Time until the next activity change (computed by the views).
        /// </summary>
        public TimeSpan Delta
        {
            get => _delta;
            set => Set(ref _delta, value, nameof(Delta));
        }

        /// <summary>
        /// Time until the next activity change within the report day (computed by the views).
        /// </summary>
        public TimeSpan Delta24
        {
            get => _delta24;
            set => Set(ref _delta24, value, nameof(Delta24));
        }

        public List<ValidationState> ValidationStates { get; set; }

        /// <summary>
        /// All activities of a driver, sorted by time.
        /// </summary>
        public static ActivityCollection LoadActivities(int userID, ReportTime reportTime)
        {
            return LoadActivities(userID, reportTime, DateTime.MinValue, DateTime.MaxValue, false, false, false);
        }

        /// <summary>
        /// The activities of a driver from the day of 'from' on.
        /// </summary>
        public static ActivityCollection LoadActivities(int userID, ReportTime reportTime, DateTime from, bool activeOnly)
        {
            return LoadActivities(userID, reportTime, from, DateTime.MaxValue, activeOnly, false, false);
        }

        /// <summary>
        /// The activities of a driver from the day of 'from' to the day of 'to' (inclusive), sorted by
        /// time. The days are those of the report time; with groupByParentDate the days of the
        /// working days the activities belong to. activeOnly: nothing for a driver whose state is
        /// not relevant (User.LoadCollection(true)); importedOnly: without the entries made by hand.
        /// </summary>
        public static ActivityCollection LoadActivities(int userID, ReportTime reportTime, DateTime from, DateTime to,
                                                        bool activeOnly, bool groupByParentDate, bool importedOnly)
        {
            StringBuilder where = new StringBuilder("FK_UserID = @userID");
            List<object> values = new List<object> { userID };
            if (activeOnly)
            {
                where.Append(" AND FK_UserID IN (SELECT UserID FROM Users WHERE StateID <> @inactive)");
                values.Add(User.InactiveStateID);
            }

            if (importedOnly)
            {
                where.Append(" AND CopyState <> @manual");
                values.Add(RecordState.HasDeleted);
            }

            if (groupByParentDate)
            {
                AddRange(where, values, "Datum", from.Date, to.Date, 0);
                return Load(where.ToString(), values, reportTime, DateTime.MinValue, DateTime.MaxValue);
            }

            // The UTC range is one day wider on each side; the exact days are picked after the shift.
            AddRange(where, values, "Zeit", from.Date, to.Date, 1);
            return Load(where.ToString(), values, reportTime, from.Date, to.Date);
        }

        /// <summary>
        /// The days with activities of all drivers from 'from' to 'to' (inclusive): one activity per
        /// day. status All takes every type, Approved every type but PeriodWithUnknownStatus, any
        /// other value that type; activeOnly leaves out the drivers whose state is not relevant.
        /// </summary>
        public static ActivityCollection GetActivitiesDates(DateTime from, DateTime to, ReportTime reportTime,
                                                            ActivityStatus status, bool activeOnly)
        {
            StringBuilder where = new StringBuilder("1 = 1");
            List<object> values = new List<object>();
            AddStatus(where, values, "TatArt", status);

            if (activeOnly)
            {
                where.Append(" AND FK_UserID IN (SELECT UserID FROM Users WHERE StateID <> @inactive)");
                values.Add(User.InactiveStateID);
            }

            AddRange(where, values, "Zeit", from.Date, to.Date, 1);

            ActivityCollection days = new ActivityCollection();
            if (!Database.IsValid)
            {
                return days;
            }

            HashSet<DateTime> seen = new HashSet<DateTime>();
            foreach (DataRow row in Database.Query("SELECT DISTINCT Zeit FROM DriverActivities WHERE " + where + " ORDER BY Zeit", values.ToArray()).Rows)
            {
                Activity activity = new Activity();
                activity.SetLoadedTime(RowValue.DateOrDefault(row["Zeit"]), reportTime);
                if (activity.Zeit.Date >= from.Date && activity.Zeit.Date <= to.Date && seen.Add(activity.Zeit.Date))
                {
                    days.Add(activity);
                }
            }

            return days;
        }

        /// <summary>
        /// Deletes the activities of a driver up to the end of the day of tillDate.
        /// </summary>
        /// <returns>The number of rows deleted.</returns>
        public static int DeleteRecs(int userId, DateTime tillDate)
        {
            if (!Database.IsValid)
            {
                return 0;
            }

            return Database.Execute("DELETE FROM DriverActivities WHERE FK_UserID = @userID AND Zeit < @till", userId, tillDate.Date.AddDays(1));
        }

        /// <summary>
        /// Stores the activity as a new record (Zeit taken in its TimeFormat) and gives it its RecID.
        /// </summary>
        public bool SaveNewActivity()
        {
            if (!Database.IsValid)
            {
                return false;
            }

            DateTime zeitUtc = ToUtc();
            DateTime datum = Datum == default(DateTime) ? Zeit.Date : Datum.Date;
            RecID = Database.NextId("DriverActivities", "RecID");
            // Jet takes no 64-bit parameters: the long values go in as int.
            Database.Execute("INSERT INTO DriverActivities (" + Columns + ") VALUES (@recID, @userID, @importID, @zeit, @datum, @tatArt, "
                             + "@tatArtOrgin, @tatArtID, @kStat, @platz, @odoMeter, @copyState, @comment, @lastChange, @timeFormat, @timeZoneOffset)",
                             RecID, FK_UserID, (int)ImportID, zeitUtc, datum, TatArt, TatArtOrgin, TatArtID, (int)KStat, Platz, (int)OdoMeterValueMidnight,
                             CopyState, Comment, LastModifiedOrNow(), TimeFormat, (int)TimeZoneOffset.TotalMinutes);
            _loadedZeit = Zeit;
            _storedZeit = zeitUtc;
            return true;
        }

        /// <summary>
        /// Writes the edited fields: type, CopyState, comment (unless null) and LastModified; time
        /// and Datum only when Zeit was changed after loading.
        /// </summary>
        public bool Update()
        {
            if (!Database.IsValid)
            {
                return false;
            }

            StringBuilder sql = new StringBuilder("UPDATE DriverActivities SET TatArt = @tatArt, TatArtID = @tatArtID, CopyState = @copyState, LastChange = @lastChange");
            List<object> values = new List<object> { TatArt, TatArtID, CopyState, LastModifiedOrNow() };
            if (Comment != null)
            {
                sql.Append(", ActivityComment = @comment");
                values.Add(Comment);
            }

            DateTime zeitUtc = _storedZeit;
            if (_loadedZeit.HasValue && _loadedZeit.Value != Zeit)
            {
                zeitUtc = ToUtc();
                sql.Append(", Zeit = @zeit, Datum = @datum, TimeFormat = @timeFormat, TimeZoneOffset = @timeZoneOffset");
                values.Add(zeitUtc);
                values.Add(Datum == default(DateTime) ? Zeit.Date : Datum.Date);
                values.Add(TimeFormat);
                values.Add((int)TimeZoneOffset.TotalMinutes);
            }

            sql.Append(" WHERE RecID = @recID");
            values.Add(RecID);
            bool updated = Database.Execute(sql.ToString(), values.ToArray()) > 0;
            if (updated && _loadedZeit.HasValue)
            {
                _loadedZeit = Zeit;
                _storedZeit = zeitUtc;
            }

            return updated;
        }

        public bool Delete()
        {
            return Database.IsValid && Database.Execute("DELETE FROM DriverActivities WHERE RecID = @recID", RecID) > 0;
        }

        private static ActivityCollection Load(string where, List<object> values, ReportTime reportTime, DateTime fromDay, DateTime toDay)
        {
            ActivityCollection activities = new ActivityCollection();
            if (!Database.IsValid)
            {
                return activities;
            }

            foreach (DataRow row in Database.Query("SELECT " + Columns + " FROM DriverActivities WHERE " + where + " ORDER BY Zeit, RecID", values.ToArray()).Rows)
            {
                Activity activity = new Activity
                {
                    RecID = Convert.ToInt32(row["RecID"]),
                    FK_UserID = RowValue.Int(row["FK_UserID"]),
                    ImportID = row["ImportID"] == DBNull.Value ? 0 : Convert.ToInt64(row["ImportID"]),
                    Datum = RowValue.DateOrDefault(row["Datum"]),
                    TatArt = (ActivityStatus)RowValue.Int(row["TatArt"]),
                    TatArtOrgin = (ActivityStatus)RowValue.Int(row["TatArtOrgin"]),
                    TatArtID = RowValue.Int(row["TatArtID"]),
                    KStat = (byte)RowValue.Int(row["KStat"]),
                    Platz = row["Platz"] as string,
                    OdoMeterValueMidnight = row["OdoMeterValueMidnight"] == DBNull.Value ? 0 : Convert.ToInt64(row["OdoMeterValueMidnight"]),
                    CopyState = RowValue.Int(row["CopyState"]),
                    Comment = row["ActivityComment"] as string,
                    LastModified = RowValue.DateOrDefault(row["LastChange"])
                };
                activity.SetLoadedTime(RowValue.DateOrDefault(row["Zeit"]), reportTime);
                if (activity.Zeit.Date >= fromDay && activity.Zeit.Date <= toDay)
                {
                    activities.Add(activity);
                }
            }

            return activities;
        }

        /// <summary>
        /// Adds the activity type filter: All takes every type, Approved every type but
        /// PeriodWithUnknownStatus, any other value that type.
        /// </summary>
        internal static void AddStatus(StringBuilder where, List<object> values, string column, ActivityStatus status)
        {
            if (status == ActivityStatus.Approved)
            {
                where.Append(" AND " + column + " <> @status");
                values.Add(ActivityStatus.PeriodWithUnknownStatus);
            }
            else if (status != ActivityStatus.All)
            {
                where.Append(" AND " + column + " = @status");
                values.Add(status);
            }
        }

        /// <summary>
        /// Adds "column within the days fromDay..toDay" (widened by 'margin' days) where the days
        /// are not the open ends DateTime.MinValue/MaxValue.
        /// </summary>
        internal static void AddRange(StringBuilder where, List<object> values, string column, DateTime fromDay, DateTime toDay, int margin)
        {
            if (fromDay > DateTime.MinValue.AddDays(margin + 1))
            {
                where.Append(" AND " + column + " >= @from");
                values.Add(fromDay.AddDays(-margin));
            }

            if (toDay < DateTime.MaxValue.Date.AddDays(-margin - 1))
            {
                where.Append(" AND " + column + " < @to");
                values.Add(toDay.AddDays(margin + 1));
            }
        }

        /// <summary>
        /// Sets Zeit from the stored UTC time, shifted by the local offset at that instant when
        /// the report time is Local.
        /// </summary>
        private void SetLoadedTime(DateTime zeitUtc, ReportTime reportTime)
        {
            TimeSpan offset = TimeSpan.Zero;
            if (reportTime == ReportTime.Local)
            {
                offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.SpecifyKind(zeitUtc, DateTimeKind.Utc));
            }

            Zeit = DateTime.SpecifyKind(zeitUtc + offset, DateTimeKind.Unspecified);
            TimeFormat = reportTime;
            TimeZoneOffset = offset;
            _loadedZeit = Zeit;
            _storedZeit = zeitUtc;
        }

        /// <summary>
        /// Zeit in UTC. A local time is taken back with the local offset of that day, so also a
        /// time entered under another summer/winter time comes back unchanged; TimeZoneOffset is
        /// set to the offset used.
        /// </summary>
        private DateTime ToUtc()
        {
            DateTime zeit = DateTime.SpecifyKind(Zeit, DateTimeKind.Unspecified);
            if (TimeFormat != ReportTime.Local)
            {
                return zeit;
            }

            TimeZoneInfo zone = TimeZoneInfo.Local;
            TimeSpan offset = zone.GetUtcOffset(zeit);
            if (zone.IsAmbiguousTime(zeit) && Array.IndexOf(zone.GetAmbiguousTimeOffsets(zeit), TimeZoneOffset) >= 0)
            {
                offset = TimeZoneOffset;
            }

            TimeZoneOffset = offset;
            return zeit - offset;
        }

        private DateTime LastModifiedOrNow()
        {
            return LastModified == default(DateTime) ? DateTime.Now : LastModified;
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }
    }
}
