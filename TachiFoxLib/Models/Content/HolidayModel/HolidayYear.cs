using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TachiFoxLib.Models.Content.HolidayModel
{
    /// <summary>
    /// One year of a holiday calendar with its days, stored in the table HolidayYears. A scheme
    /// stores only its active (selected) years.
    /// </summary>
    public class HolidayYear : BaseModelData, ICloneable
    {
        private bool _isActive;

        public HolidayYear()
        {
            ID_GUID = Guid.NewGuid();
            HolidayDays = new ObservableCollection<HolidayDay>();
        }

        public long ID { get; set; }

        public int Year { get; set; }

        /// <summary>
        /// The year is selected for the scheme.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            set
            {
                _isActive = value;
                OnPropertyChanged(nameof(IsActive));
            }
        }

        public Guid ID_GUID { get; set; }

        public Guid ID_Scheme_GUID { get; set; }

        public ObservableCollection<HolidayDay> HolidayDays { get; set; }

        /// <summary>
        /// A copy of the year with copies of its days, with a GUID of its own.
        /// </summary>
        public object Clone()
        {
            return new HolidayYear
            {
                ID = ID,
                Year = Year,
                _isActive = _isActive,
                ID_Scheme_GUID = ID_Scheme_GUID,
                HolidayDays = new ObservableCollection<HolidayDay>(HolidayDays.Select(day => new HolidayDay
            {
                ID = day.ID,
                ID_FeiertagJahr = day.ID_FeiertagJahr,
                ID_GUID = Guid.NewGuid(),
                DisplayName = day.DisplayName,
                NameDE = day.NameDE,
                NameFR = day.NameFR,
                Date = day.Date,
                Share = day.Share,
                ProgramLanguage = day.ProgramLanguage
            }))
            };
        }

        /// <summary>
        /// The scheme of the stored year, 0 when there is none.
        /// </summary>
        public static long GetSchemeIdById(long yearId)
        {
            return Database.IsValid ? RowValue.Long(Database.Scalar("SELECT SchemeID FROM HolidayYears WHERE YearID = @id", (int)yearId)) : 0;
        }

        /// <summary>
        /// Stores the year for the scheme and then its days.
        /// </summary>
        internal void Save(long schemeId)
        {
            ID = Database.NextId("HolidayYears", "YearID");
            Database.Execute("INSERT INTO HolidayYears (YearID, SchemeID, HolidayYear) VALUES (@id, @schemeId, @year)", (int)ID, (int)schemeId, Year);
            foreach (HolidayDay day in HolidayDays)
            {
                day.Save(ID, false);
            }
        }

        /// <summary>
        /// The stored years of the schemes that match the condition (on HolidayYears), by year.
        /// </summary>
        internal static List<KeyValuePair<long, HolidayYear>> Load(string where, bool withDays, params object[] values)
        {
            List<KeyValuePair<long, HolidayYear>> years = new List<KeyValuePair<long, HolidayYear>>();
            foreach (System.Data.DataRow row in Database.Query("SELECT YearID, SchemeID, HolidayYear FROM HolidayYears WHERE " + where + " ORDER BY HolidayYear", values).Rows)
            {
                HolidayYear year = new HolidayYear { ID = RowValue.Long(row["YearID"]), Year = RowValue.Int(row["HolidayYear"]), _isActive = true };
                if (withDays)
                {
                    year.HolidayDays = new ObservableCollection<HolidayDay>(HolidayDay.Load("YearID = @id", (int)year.ID));
                }

                years.Add(new KeyValuePair<long, HolidayYear>(RowValue.Long(row["SchemeID"]), year));
            }

            return years;
        }

        /// <summary>
        /// Deletes the stored years that match the condition (on HolidayYears), with their days and
        /// the special days made from those.
        /// </summary>
        internal static void Delete(string where, params object[] values)
        {
            string days = "SELECT DayID FROM HolidayDays WHERE YearID IN (SELECT YearID FROM HolidayYears WHERE " + where + ")";
            Database.Execute("DELETE FROM SpecialDays WHERE HolidayID IN (" + days + ")", values);
            Database.Execute("DELETE FROM HolidayDays WHERE YearID IN (SELECT YearID FROM HolidayYears WHERE " + where + ")", values);
            Database.Execute("DELETE FROM HolidayYears WHERE " + where, values);
        }
    }

    /// <summary>
    /// A list of years; as text, the active years in order ("2026, 2027").
    /// </summary>
    public class HolidayYearList : List<HolidayYear>
    {
        public override string ToString()
        {
            return string.Join(", ", this.Where(year => year.IsActive).Select(year => year.Year).Distinct().OrderBy(year => year));
        }
    }
}
