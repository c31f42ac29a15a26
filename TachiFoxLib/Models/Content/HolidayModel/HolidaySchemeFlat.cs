/*
 * Maps a holiday calendar to one row of the table HolidaySchemes and back, through the shared
 * Database of BaseModelData. LoadScheme reads the rows first, then, when asked, loads the stored
 * years in one query and hangs each year on the scheme whose ID is its key. Save takes the next
 * free ID, inserts the row and only then stores the active years under that ID, so the years
 * always get the scheme's new ID. Delete removes the years before the row. The public database
 * methods return 0, false or an empty list when the database is not valid.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TachiFoxLib.Models.Content.HolidayModel
{
    /// <summary>
    /// A holiday calendar as one row of the table HolidaySchemes: its description, its country,
    /// region and community, and its years.
    /// </summary>
    public class HolidaySchemeFlat : BaseModelData
    {
        /// <summary>
        /// Save passes its values in the order of this list, so a column added here needs a value
        /// at the same place there; LoadScheme reads the columns by name.
        /// </summary>
        private const string Columns = "SchemeID, SchemeDescription, SchemeVersion, CountryCode, CountryName, RegionCode, RegionName, ComunityCode, ComunityName, "
                                       + "CreateDate, ChangeDate, SchemeSource, ChangeText, SchemeComment";

        /// <summary>
        /// 0 until Save gives the row the next free SchemeID.
        /// </summary>
        public long ID { get; set; }

        public Guid? ID_GUID { get; set; }

        public string Description { get; set; }

        public string Version { get; set; }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public string RegionCode { get; set; }

        public string RegionName { get; set; }

        public string ComunityCode { get; set; }

        public string ComunityName { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ChangeDate { get; set; }

        public string Source { get; set; }

        public string Change { get; set; }

        /// <summary>
        /// "default" marks the scheme the program seeds, which the calendar list hides.
        /// </summary>
        public string Comment { get; set; }

        public List<HolidayYear> HolidayYears { get; set; }

        public Language ProgramLanguage { get; set; }

        public static HolidaySchemeFlat CreateInstance(long id, string description, string version, string countryCode, string countryName,
                                                       string regionCode, string regionName, string comunityCode, string comunityName,
                                                       DateTime createDate, DateTime changeDate, string source, string change, string comment,
                                                       List<HolidayYear> holidayYears)
        {
            // The years list is kept as given, not copied, so later changes to the caller's list
            // show in the scheme.
            return new HolidaySchemeFlat
            {
                ID = id,
                Description = description,
                Version = version,
                CountryCode = countryCode,
                CountryName = countryName,
                RegionCode = regionCode,
                RegionName = regionName,
                ComunityCode = comunityCode,
                ComunityName = comunityName,
                CreateDate = createDate,
                ChangeDate = changeDate,
                Source = source,
                Change = change,
                Comment = comment,
                HolidayYears = holidayYears
            };
        }

        /// <summary>
        /// The number of stored schemes.
        /// </summary>
        public static int GetNbrOfDbItems()
        {
            // An invalid database and an empty table both give 0.
            return Database.IsValid ? Convert.ToInt32(Database.Scalar("SELECT COUNT(*) FROM HolidaySchemes")) : 0;
        }

        /// <summary>
        /// The stored schemes by ID (schemeId -1 all), with their years (only those of the year
        /// unless it is -1) and the years with their days.
        /// </summary>
        public static HolidaySchemeFlatCollection LoadScheme(int schemeId, int year, bool withYears, bool withDays)
        {
            HolidaySchemeFlatCollection schemes = new HolidaySchemeFlatCollection();
            if (!Database.IsValid)
            {
                return schemes;
            }

            // A negative schemeId turns the filter into "1 = 1" with no parameter, so every row is
            // read; otherwise one value binds @id. For example, schemeId 3 gives "WHERE SchemeID =
            // @id ORDER BY SchemeID" with the value 3.
            foreach (DataRow row in Database.Query("SELECT " + Columns + " FROM HolidaySchemes WHERE " + (schemeId < 0 ? "1 = 1" : "SchemeID = @id") + " ORDER BY SchemeID",
                                                   schemeId < 0 ? new object[0] : new object[] { schemeId }).Rows)
            {
                schemes.Add(new HolidaySchemeFlat
                {
                    ID = RowValue.Long(row["SchemeID"]),
                    Description = RowValue.Text(row["SchemeDescription"]),
                    Version = RowValue.Text(row["SchemeVersion"]),
                    CountryCode = RowValue.Text(row["CountryCode"]),
                    CountryName = RowValue.Text(row["CountryName"]),
                    RegionCode = RowValue.Text(row["RegionCode"]),
                    RegionName = RowValue.Text(row["RegionName"]),
                    ComunityCode = RowValue.Text(row["ComunityCode"]),
                    ComunityName = RowValue.Text(row["ComunityName"]),
                    CreateDate = RowValue.DateOrDefault(row["CreateDate"]),
                    ChangeDate = RowValue.DateOrDefault(row["ChangeDate"]),
                    Source = RowValue.Text(row["SchemeSource"]),
                    Change = RowValue.Text(row["ChangeText"]),
                    Comment = RowValue.Text(row["SchemeComment"]),
                    HolidayYears = new List<HolidayYear>()
                });
            }

            // Years are loaded for all schemes in one query and not once per scheme; withDays is
            // passed on so the days come with them.
            if (withYears)
            {
                // A negative year reads every stored year. Any other value keeps only the rows of
                // that year, so year 2024 gives each scheme at most its 2024 entries.
                foreach (KeyValuePair<long, HolidayYear> stored in HolidayYear.Load(year < 0 ? "1 = 1" : "HolidayYear = @year", withDays,
                                                                                          year < 0 ? new object[0] : new object[] { year }))
                {
                    // The key of each pair is the ID of the year's scheme. When only one scheme
                    // was read, the years of the other schemes find no match and are dropped by
                    // the null check. The lookup is a linear search for each year.
                    schemes.FirstOrDefault(scheme => scheme.ID == stored.Key)?.HolidayYears.Add(stored.Value);
                }
            }

            return schemes;
        }

        /// <summary>
        /// Deletes the stored scheme with its years and days.
        /// </summary>
        public static bool Delete(long id)
        {
            if (!Database.IsValid)
            {
                return false;
            }

            // The years and their days go first and are deleted even when no scheme row exists.
            // The result only tells whether the scheme row itself was removed.
            HolidayYear.Delete("SchemeID = @id", (int)id);
            return Database.Execute("DELETE FROM HolidaySchemes WHERE SchemeID = @id", (int)id) > 0;
        }

        /// <summary>
        /// Stores the scheme as a new row with its active years and their days, and gives it its
        /// ID; 1 when stored, else 0.
        /// </summary>
        public int Save()
        {
            if (!Database.IsValid)
            {
                return 0;
            }

            // The ID is taken before the INSERT because the row and the years saved next both need
            // it.
            ID = Database.NextId("HolidaySchemes", "SchemeID");
            Database.Execute("INSERT INTO HolidaySchemes (" + Columns + ") VALUES (@id, @description, @version, @countryCode, @countryName, @regionCode, "
                             + "@regionName, @comunityCode, @comunityName, @createDate, @changeDate, @source, @change, @comment)",
                             (int)ID, Description, Version, CountryCode, CountryName, RegionCode, RegionName, ComunityCode, ComunityName,
                             RowValue.ToDb(CreateDate), RowValue.ToDb(ChangeDate), Source, Change, Comment);
            // Only the active years are stored. The method returns 1 without checking how many
            // rows the INSERT changed.
            SaveYears(ID, HolidayYears);
            return 1;
        }

        /// <summary>
        /// Writes the fields of the stored scheme with ID; 1 when stored, else 0.
        /// </summary>
        internal int Update()
        {
            // CreateDate is not written, so the stored creation date stays as it is. This method
            // does not check Database.IsValid; HolidayScheme.Update checks it before calling. The
            // values follow the SET clause, with ID last for the WHERE clause.
            return Database.Execute("UPDATE HolidaySchemes SET SchemeDescription = @description, SchemeVersion = @version, CountryCode = @countryCode, "
                                    + "CountryName = @countryName, RegionCode = @regionCode, RegionName = @regionName, ComunityCode = @comunityCode, "
                                    + "ComunityName = @comunityName, ChangeDate = @changeDate, SchemeSource = @source, ChangeText = @change, "
                                    + "SchemeComment = @comment WHERE SchemeID = @id",
                                    Description, Version, CountryCode, CountryName, RegionCode, RegionName, ComunityCode, ComunityName,
                                    RowValue.ToDb(ChangeDate), Source, Change, Comment, (int)ID) > 0 ? 1 : 0;
        }

        /// <summary>
        /// Stores the active years among the years, with their days.
        /// </summary>
        internal static void SaveYears(long schemeId, IEnumerable<HolidayYear> years)
        {
            // Null years count as none. Inactive years are skipped here, which keeps both Save and
            // HolidayScheme.Update from storing them.
            foreach (HolidayYear year in (years ?? Enumerable.Empty<HolidayYear>()).Where(year => year.IsActive))
            {
                year.Save(schemeId);
            }
        }
    }

    /// <summary>
    /// The stored holiday calendars.
    /// </summary>
    public class HolidaySchemeFlatCollection : List<HolidaySchemeFlat>
    {
        /// <summary>
        /// The description of each scheme by its ID.
        /// </summary>
        public Dictionary<long, string> GetSchemeKeyPairs()
        {
            // Two schemes with the same ID would make ToDictionary throw.
            return this.ToDictionary(scheme => scheme.ID, scheme => scheme.Description);
        }
    }
}
