using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TachiFoxLib.Models.Content.HolidayModel;

namespace TachiFoxLib.Models.Content.SpecialDayModel
{
    /// <summary>
    /// A special day of a driver (holiday, absence, training...), one row of the table SpecialDays
    /// per date. The rows of an entry over several dates share a SeriesIndex above 0; the rows made
    /// from the days of the driver's holiday calendar carry the day's ID in HolidayID. Times and
    /// the duration are "HH:mm".
    /// </summary>
    public class SpecialDay : BaseModelData
    {
        private const string Columns = "SpecialDayID, UserID, HolidayID, SpecialDayTypeID, StartDate, EndDate, StartTime, EndTime, Duration, "
                                       + "IsFullDay, IsActive, SeriesIndex, SpecialDayComment";

        private long _specialDayTypeID;
        private DateTime _startDate;
        private DateTime _endDate;
        private string _startTimeString = "00:00";
        private string _endTimeString = "00:00";
        private string _durationString = "00:00";
        private bool _isFullDay;
        private bool _isActive = true;
        private string _comment;

        public long ID { get; set; }

        public Guid ID_GUID { get; set; }

        public long UserID { get; set; }

        /// <summary>
        /// The holiday day the row was made from, 0 for the driver's own entries.
        /// </summary>
        public long HolidayID { get; set; }

        public long SpecialDayTypeID
        {
            get => _specialDayTypeID;
            set => Set(ref _specialDayTypeID, value, nameof(SpecialDayTypeID));
        }

        /// <summary>
        /// The type's name in the program language, filled by the view.
        /// </summary>
        public string SpecialDayTypeName { get; set; }

        public DateTime StartDate
        {
            get => _startDate;
            set => Set(ref _startDate, value, nameof(StartDate));
        }

        public DateTime EndDate
        {
            get => _endDate;
            set => Set(ref _endDate, value, nameof(EndDate));
        }

        public string StartTimeString
        {
            get => _startTimeString;
            set => Set(ref _startTimeString, value, nameof(StartTimeString));
        }

        public string EndTimeString
        {
            get => _endTimeString;
            set => Set(ref _endTimeString, value, nameof(EndTimeString));
        }

        public string DurationString
        {
            get => _durationString;
            set => Set(ref _durationString, value, nameof(DurationString));
        }

        public TimeSpan StartTime
        {
            get => ParseTime(StartTimeString) ?? TimeSpan.Zero;
            set => StartTimeString = value.ToString24TimeFormat();
        }

        public TimeSpan EndTime
        {
            get => ParseTime(EndTimeString) ?? TimeSpan.Zero;
            set => EndTimeString = value.ToString24TimeFormat();
        }

        public TimeSpan Duration
        {
            get => ParseTime(DurationString) ?? TimeSpan.Zero;
            set => DurationString = value.ToString24TimeFormat();
        }

        /// <summary>
        /// Raises its change when the value changes, and on every set to false: the edit views
        /// recompute a part day's duration on it.
        /// </summary>
        public bool IsFullDay
        {
            get => _isFullDay;
            set
            {
                bool changed = _isFullDay != value;
                _isFullDay = value;
                if (changed || !value)
                {
                    OnPropertyChanged(nameof(IsFullDay));
                }
            }
        }

        /// <summary>
        /// False for the read-only rows (those of the holiday calendar).
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set => Set(ref _isActive, value, nameof(IsActive));
        }

        public long SeriesIndex { get; set; }

        public string Comment
        {
            get => _comment;
            set => Set(ref _comment, value, nameof(Comment));
        }

        public bool IsValid => new[] { nameof(StartTimeString), nameof(EndTimeString), nameof(DurationString), nameof(EndDate) }
            .All(property => GetValidationError(property) == null);

        public override string GetValidationError(string propertyName)
        {
            string result = null;
            switch (propertyName)
            {
                case nameof(StartTimeString):
                case nameof(EndTimeString):
                case nameof(DurationString):
                    string time = (string)GetType().GetProperty(propertyName).GetValue(this);
                    result = ParseTime(time) == null ? Properties.Resources.MsgTimeInvalid : null;
                    break;
                case nameof(EndDate):
                    result = EndDate.Date < StartDate.Date ? Properties.Resources.MsgEndBeforeStart : null;
                    break;
            }

            ErrorMessage = result;
            return result;
        }

        /// <summary>
        /// All special days of the driver, in the order they were stored.
        /// </summary>
        public static List<SpecialDay> Load(long userId)
        {
            return Load("UserID = @userId", (int)userId);
        }

        /// <summary>
        /// The driver's special days that start from one date to the other (both whole days);
        /// withHolidays takes those of the holiday calendar too.
        /// </summary>
        public static List<SpecialDay> Load(long userId, DateTime from, DateTime to, bool withHolidays)
        {
            return Load("UserID = @userId AND StartDate >= @from AND StartDate < @to" + (withHolidays ? string.Empty : " AND HolidayID = 0"),
                        (int)userId, from.Date, to.Date.AddDays(1));
        }

        /// <summary>
        /// The first row made from the holiday day, or null.
        /// </summary>
        public static SpecialDay LoadByHolidayDayID(long holidayDayId)
        {
            return Load("HolidayID = @holidayId", (int)holidayDayId).FirstOrDefault();
        }

        /// <summary>
        /// The highest series index in use, 0 when there is none.
        /// </summary>
        public static long GetMaxSerieID()
        {
            return Database.IsValid ? RowValue.Long(Database.Scalar("SELECT MAX(SeriesIndex) FROM SpecialDays")) : 0;
        }

        /// <summary>
        /// Stores the special day as a new row and gives it its ID (a row without an end date ends
        /// on its start date); 1 when stored, else 0.
        /// </summary>
        public int Save()
        {
            if (!Database.IsValid)
            {
                return 0;
            }

            if (EndDate == default(DateTime))
            {
                EndDate = StartDate;
            }

            ID = Database.NextId("SpecialDays", "SpecialDayID");
            Database.Execute("INSERT INTO SpecialDays (" + Columns + ") VALUES (@id, @userId, @holidayId, @typeId, @startDate, @endDate, @startTime, "
                             + "@endTime, @duration, @isFullDay, @isActive, @seriesIndex, @comment)",
                             (int)ID, (int)UserID, (int)HolidayID, (int)SpecialDayTypeID, StartDate.Date, EndDate.Date, StartTimeString, EndTimeString,
                             DurationString, IsFullDay, IsActive, (int)SeriesIndex, Comment);
            return 1;
        }

        /// <summary>
        /// Writes the stored row with ID; 1 when stored, else 0.
        /// </summary>
        public int Update()
        {
            if (!Database.IsValid)
            {
                return 0;
            }

            return Database.Execute("UPDATE SpecialDays SET SpecialDayTypeID = @typeId, StartDate = @startDate, EndDate = @endDate, StartTime = @startTime, "
                                    + "EndTime = @endTime, Duration = @duration, IsFullDay = @isFullDay, IsActive = @isActive, SeriesIndex = @seriesIndex, "
                                    + "SpecialDayComment = @comment WHERE SpecialDayID = @id",
                                    (int)SpecialDayTypeID, StartDate.Date, EndDate.Date, StartTimeString, EndTimeString, DurationString, IsFullDay, IsActive,
                                    (int)SeriesIndex, Comment, (int)ID) > 0 ? 1 : 0;
        }

        /// <summary>
        /// Writes date, duration and comment to every row made from the same holiday day (the rows
        /// of all its drivers).
        /// </summary>
        public bool UpdateByHolidayDayID()
        {
            return Database.IsValid
                   && Database.Execute("UPDATE SpecialDays SET StartDate = @startDate, EndDate = @endDate, Duration = @duration, SpecialDayComment = @comment "
                                       + "WHERE HolidayID = @holidayId",
                                       StartDate.Date, StartDate.Date, DurationString, Comment, (int)HolidayID) > 0;
        }

        public static bool Delete(long id)
        {
            return Database.IsValid && Database.Execute("DELETE FROM SpecialDays WHERE SpecialDayID = @id", (int)id) > 0;
        }

        /// <summary>
        /// Deletes all rows of the series.
        /// </summary>
        public static bool DeleteBySerieId(long seriesIndex)
        {
            return Database.IsValid && seriesIndex > 0 && Database.Execute("DELETE FROM SpecialDays WHERE SeriesIndex = @seriesIndex", (int)seriesIndex) > 0;
        }

        /// <summary>
        /// Makes the driver's holiday rows match the days of the calendar: one full-day, read-only
        /// row per day, whose duration is the full working time times the day's share; the rows of
        /// days that are gone are deleted.
        /// </summary>
        public static void SyncHolidayDaysByUserId(long userId, HolidayDayCollection holidayDays, double fullTimeWorkHours)
        {
            if (!Database.IsValid)
            {
                return;
            }

            List<SpecialDay> stored = Load("UserID = @userId AND HolidayID > 0", (int)userId);
            foreach (SpecialDay row in stored.Where(row => holidayDays.All(day => day.ID != row.HolidayID)))
            {
                Delete(row.ID);
            }

            foreach (HolidayDay day in holidayDays)
            {
                SpecialDay row = stored.FirstOrDefault(r => r.HolidayID == day.ID)
                                 ?? new SpecialDay { UserID = userId, HolidayID = day.ID, SpecialDayTypeID = (long)SpecialDayTypes.Holiday, IsFullDay = true };
                row.StartDate = day.Date;
                row.EndDate = day.Date;
                row.Duration = TimeSpan.FromHours(fullTimeWorkHours * day.Share);
                row.Comment = day.DisplayName;
                row.IsActive = false;
                if (row.ID > 0)
                {
                    row.Update();
                }
                else
                {
                    row.Save();
                }
            }
        }

        private void Set<T>(ref T field, T value, string propertyName)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// "HH:mm" (hours may pass 24, a leading minus is allowed), null when it is none.
        /// </summary>
        private static TimeSpan? ParseTime(string value)
        {
            string[] parts = (value ?? string.Empty).TrimStart('-').Split(':');
            if (parts.Length != 2 || !int.TryParse(parts[0], out int hours) || !int.TryParse(parts[1], out int minutes) || hours < 0 || minutes < 0 || minutes > 59)
            {
                return null;
            }

            TimeSpan time = new TimeSpan(hours, minutes, 0);
            return value.StartsWith("-") ? time.Negate() : time;
        }

        private static List<SpecialDay> Load(string where, params object[] values)
        {
            List<SpecialDay> days = new List<SpecialDay>();
            if (!Database.IsValid)
            {
                return days;
            }

            foreach (DataRow row in Database.Query("SELECT " + Columns + " FROM SpecialDays WHERE " + where + " ORDER BY SpecialDayID", values).Rows)
            {
                days.Add(new SpecialDay
                {
                    ID = RowValue.Long(row["SpecialDayID"]),
                    ID_GUID = Guid.NewGuid(),
                    UserID = RowValue.Long(row["UserID"]),
                    HolidayID = RowValue.Long(row["HolidayID"]),
                    _specialDayTypeID = RowValue.Long(row["SpecialDayTypeID"]),
                    _startDate = RowValue.DateOrDefault(row["StartDate"]),
                    _endDate = RowValue.DateOrDefault(row["EndDate"]),
                    _startTimeString = RowValue.Text(row["StartTime"]),
                    _endTimeString = RowValue.Text(row["EndTime"]),
                    _durationString = RowValue.Text(row["Duration"]),
                    _isFullDay = RowValue.Flag(row["IsFullDay"]),
                    _isActive = RowValue.Flag(row["IsActive"]),
                    SeriesIndex = RowValue.Long(row["SeriesIndex"]),
                    _comment = RowValue.Text(row["SpecialDayComment"])
                });
            }

            return days;
        }
    }
}
