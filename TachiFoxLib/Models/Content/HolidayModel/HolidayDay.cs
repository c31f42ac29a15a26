using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace TachiFoxLib.Models.Content.HolidayModel
{
    /// <summary>
    /// One public holiday of a holiday year, stored in the table HolidayDays. Share is the part of
    /// a full working day it frees (1 a whole day, 0.5 a half day).
    /// </summary>
    public class HolidayDay : BaseModelData
    {
        internal const string Columns = "DayID, YearID, HolidayDate, NameDE, NameFR, Share";

        private string _displayName;
        private DateTime _date;

        public HolidayDay()
        {
            Share = 1;
        }

        public long ID { get; set; }

        /// <summary>
        /// The holiday year the day belongs to.
        /// </summary>
        public long ID_FeiertagJahr { get; set; }

        public Guid ID_GUID { get; set; }

        public Guid ID_Scheme_GUID { get; set; }

        /// <summary>
        /// The name in the program language.
        /// </summary>
        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }

        public string NameDE { get; set; }

        public string NameFR { get; set; }

        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                OnPropertyChanged(nameof(Date));
            }
        }

        public double Share { get; set; }

        public Language ProgramLanguage { get; set; }

        /// <summary>
        /// Set by the view when the same year holds a day with the same name on the same date.
        /// </summary>
        public bool IsDescriptionExist { get; set; }

        public bool IsValid => GetValidationError(nameof(DisplayName)) == null;

        public override string GetValidationError(string propertyName)
        {
            string result = null;
            if (propertyName == nameof(DisplayName))
            {
                if (IsStringMissing(DisplayName))
                {
                    result = Properties.Resources.MsgValueMissing;
                }
                else if (IsDescriptionExist)
                {
                    result = Properties.Resources.MsgHolidayDayExists;
                }
            }

            ErrorMessage = result;
            return result;
        }

        /// <summary>
        /// Stores the day as a new row of the year and gives it its ID; 1 when stored, else 0.
        /// </summary>
        public int Save(long yearId, bool setDisplayName)
        {
            if (!Database.IsValid)
            {
                return 0;
            }

            ID_FeiertagJahr = yearId;
            ID = Database.NextId("HolidayDays", "DayID");
            Database.Execute("INSERT INTO HolidayDays (" + Columns + ") VALUES (@id, @yearId, @date, @nameDE, @nameFR, @share)",
                             (int)ID, (int)yearId, Date.Date, NameDE, NameFR, Share);
            if (setDisplayName)
            {
                SetDisplayName(ProgramLanguage);
            }

            return 1;
        }

        /// <summary>
        /// Writes date, names and share of the stored day; 1 when stored, else 0.
        /// </summary>
        public int Update(long yearId)
        {
            if (!Database.IsValid)
            {
                return 0;
            }

            return Database.Execute("UPDATE HolidayDays SET YearID = @yearId, HolidayDate = @date, NameDE = @nameDE, NameFR = @nameFR, Share = @share WHERE DayID = @id",
                                    (int)yearId, Date.Date, NameDE, NameFR, Share, (int)ID) > 0 ? 1 : 0;
        }

        /// <summary>
        /// Deletes the stored day and the special days made from it.
        /// </summary>
        public static bool Delete(long id)
        {
            if (!Database.IsValid || Database.Execute("DELETE FROM HolidayDays WHERE DayID = @id", (int)id) == 0)
            {
                return false;
            }

            Database.Execute("DELETE FROM SpecialDays WHERE HolidayID = @id", (int)id);
            return true;
        }

        /// <summary>
        /// All days of the scheme's years, by date.
        /// </summary>
        public static HolidayDayCollection LoadCollectionBySchemeId(long schemeId)
        {
            HolidayDayCollection days = new HolidayDayCollection();
            if (Database.IsValid)
            {
                days.AddRange(Load("YearID IN (SELECT YearID FROM HolidayYears WHERE SchemeID = @schemeId)", (int)schemeId));
            }

            return days;
        }

        /// <summary>
        /// Shows the French name in French (where there is one), else the German one.
        /// </summary>
        internal HolidayDay SetDisplayName(Language language)
        {
            ProgramLanguage = language;
            _displayName = language == Language.French && !IsStringMissing(NameFR) ? NameFR : NameDE;
            return this;
        }

        /// <summary>
        /// The program language as stored in the settings.
        /// </summary>
        internal static Language StoredLanguage => (Language)Convert.ToInt32(Setting.LoadValue("Language"));

        internal static HolidayDay[] Load(string where, params object[] values)
        {
            Language language = StoredLanguage;
            return Database.Query("SELECT " + Columns + " FROM HolidayDays WHERE " + where + " ORDER BY HolidayDate, DayID", values).Rows
                           .Cast<DataRow>()
                           .Select(row => new HolidayDay
                           {
                               ID = RowValue.Long(row["DayID"]),
                               ID_FeiertagJahr = RowValue.Long(row["YearID"]),
                               ID_GUID = Guid.NewGuid(),
                               Date = RowValue.DateOrDefault(row["HolidayDate"]),
                               NameDE = RowValue.Text(row["NameDE"]),
                               NameFR = RowValue.Text(row["NameFR"]),
                               Share = row["Share"] == DBNull.Value ? 1 : Convert.ToDouble(row["Share"])
                           }.SetDisplayName(language))
                           .ToArray();
        }
    }

    /// <summary>
    /// The days of a holiday year or of a scheme.
    /// </summary>
    public class HolidayDayCollection : System.Collections.Generic.List<HolidayDay>
    {
    }
}
