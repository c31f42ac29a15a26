using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using NLog;

namespace TachiFoxLib.Models.Content.HolidayModel
{
    /// <summary>
    /// Holiday calendars as a tree: countries, their regions, their communities (one community is
    /// one stored calendar), its years and their days.
    /// </summary>
    public class HolidayScheme : BaseModelData
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public HolidayScheme()
        {
            HolidayCountries = new List<HolidayCountry>();
        }

        public long ID { get; set; }

        public string Version { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ChangeDate { get; set; }

        public string Change { get; set; }

        public string Comment { get; set; }

        public string SourcePath { get; set; }

        public Language ProgramLanguage { get; set; }

        public List<HolidayCountry> HolidayCountries { get; set; }

        /// <summary>
        /// Stores each community of the tree as a new calendar with its active years and their
        /// days. The ID of the (last) new calendar, or the error code of the database (negative).
        /// </summary>
        public int Save()
        {
            try
            {
                int result = 0;
                foreach (HolidaySchemeFlat scheme in ToFlat())
                {
                    result = scheme.Save();
                    ID = scheme.ID;
                }

                return result > 0 ? (int)ID : result;
            }
            catch (DbException ex)
            {
                logger.Error(ex);
                return ex.ErrorCode < 0 ? ex.ErrorCode : -1;
            }
        }

        /// <summary>
        /// Writes the calendar with the ID from the (first) community of the tree: its fields, the
        /// newly active years with their days, and removes the years no longer active with their
        /// days. The ID, 0 when there is no such calendar, or the error code of the database
        /// (negative).
        /// </summary>
        public int Update(long id)
        {
            HolidaySchemeFlat scheme = ToFlat().FirstOrDefault();
            if (scheme == null || !Database.IsValid)
            {
                return 0;
            }

            try
            {
                scheme.ID = id;
                scheme.ChangeDate = DateTime.Now;
                if (scheme.Update() == 0)
                {
                    return 0;
                }

                List<HolidayYear> active = (scheme.HolidayYears ?? new List<HolidayYear>()).Where(year => year.IsActive).ToList();
                List<KeyValuePair<long, HolidayYear>> stored = HolidayYear.Load("SchemeID = @id", false, (int)id);
                foreach (HolidayYear year in stored.Select(pair => pair.Value).Where(year => active.All(a => a.Year != year.Year)))
                {
                    HolidayYear.Delete("YearID = @id", (int)year.ID);
                }

                HolidaySchemeFlat.SaveYears(id, active.Where(year => stored.All(pair => pair.Value.Year != year.Year)));
                return (int)id;
            }
            catch (DbException ex)
            {
                logger.Error(ex);
                return ex.ErrorCode < 0 ? ex.ErrorCode : -1;
            }
        }

        /// <summary>
        /// The stored calendars as a tree (schemeId and year -1: all), with their years and the
        /// years with their days; withoutDefault leaves out the calendar the program seeds.
        /// </summary>
        public static HolidayScheme LoadScheme(int schemeId, int year, bool withYears, bool withDays, bool withoutDefault)
        {
            HolidayScheme tree = new HolidayScheme { ProgramLanguage = HolidayDay.StoredLanguage };
            foreach (HolidaySchemeFlat scheme in HolidaySchemeFlat.LoadScheme(schemeId, year, withYears, withDays))
            {
                if (withoutDefault && scheme.Comment.Trim().ToLower() == "default")
                {
                    continue;
                }

                HolidayCountry country = tree.HolidayCountries.FirstOrDefault(c => c.NameDE == scheme.CountryName);
                if (country == null)
                {
                    country = new HolidayCountry { ID_Scheme = scheme.ID, Code = scheme.CountryCode, NameDE = scheme.CountryName };
                    tree.HolidayCountries.Add(country);
                }

                HolidayRegion region = country.HolidayRegions.FirstOrDefault(r => r.NameDE == scheme.RegionName);
                if (region == null)
                {
                    region = new HolidayRegion { ID_Scheme = scheme.ID, Code = scheme.RegionCode, NameDE = scheme.RegionName };
                    country.HolidayRegions.Add(region);
                }

                region.HolidayComunities.Add(new HolidayComunity
                {
                    ID_Scheme = scheme.ID,
                    Description = scheme.Description,
                    NameDE = scheme.ComunityName,
                    Code = scheme.ComunityCode,
                    Years = new ObservableCollection<HolidayYear>(scheme.HolidayYears)
                });
            }

            return tree;
        }

        /// <summary>
        /// Reads the holiday template (years of HolidayDay elements with Date, NameDE, NameFR and
        /// Share). A missing file is first copied from the template shipped in the program's
        /// PublicHolidays folder. Null when it cannot be read.
        /// </summary>
        public static HolidayScheme ReadFromFile(string path)
        {
            try
            {
                string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PublicHolidays", Path.GetFileName(path));
                if (!File.Exists(path) && File.Exists(shipped))
                {
                    System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path));
                    File.Copy(shipped, path);
                }

                XElement root = XDocument.Load(path).Root;
                Language language = HolidayDay.StoredLanguage;
                HolidayComunity comunity = new HolidayComunity
                {
                    Years = new ObservableCollection<HolidayYear>(root.Elements("HolidayYear").Select(year => new HolidayYear
                    {
                        Year = (int)year.Attribute("Year"),
                        HolidayDays = new ObservableCollection<HolidayDay>(year.Elements("HolidayDay").Select(day => new HolidayDay
                        {
                            ID_GUID = Guid.NewGuid(),
                            Date = DateTime.ParseExact((string)day.Attribute("Date"), "yyyy-MM-dd", CultureInfo.InvariantCulture),
                            NameDE = (string)day.Attribute("NameDE"),
                            NameFR = (string)day.Attribute("NameFR"),
                            Share = (double?)day.Attribute("Share") ?? 1
                        }.SetDisplayName(language)))
                    }))
                };
                HolidayRegion region = new HolidayRegion();
                region.HolidayComunities.Add(comunity);
                HolidayCountry country = new HolidayCountry();
                country.HolidayRegions.Add(region);
                HolidayScheme scheme = new HolidayScheme { Version = (string)root.Attribute("Version"), SourcePath = path, ProgramLanguage = language };
                scheme.HolidayCountries.Add(country);
                return scheme;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "The holiday template {0} could not be read.", path);
                return null;
            }
        }

        /// <summary>
        /// The years of all communities of the tree.
        /// </summary>
        public List<HolidayYear> GetYears()
        {
            return HolidayCountries.SelectMany(country => country.HolidayRegions)
                                   .SelectMany(region => region.HolidayComunities)
                                   .SelectMany(comunity => comunity.Years ?? Enumerable.Empty<HolidayYear>())
                                   .ToList();
        }

        private IEnumerable<HolidaySchemeFlat> ToFlat()
        {
            foreach (HolidayCountry country in HolidayCountries ?? new List<HolidayCountry>())
            {
                foreach (HolidayRegion region in country.HolidayRegions ?? new List<HolidayRegion>())
                {
                    foreach (HolidayComunity comunity in region.HolidayComunities ?? new List<HolidayComunity>())
                    {
                        HolidaySchemeFlat scheme = HolidaySchemeFlat.CreateInstance(ID, comunity.Description, Version, country.Code, country.NameDE,
                                                                                   region.Code, region.NameDE, comunity.Code, comunity.NameDE,
                                                                                   CreateDate == default(DateTime) ? DateTime.Now : CreateDate,
                                                                                   ChangeDate == default(DateTime) ? DateTime.Now : ChangeDate,
                                                                                   SourcePath, Change, Comment, comunity.Years?.ToList());
                        scheme.ProgramLanguage = ProgramLanguage;
                        yield return scheme;
                    }
                }
            }
        }
    }

    public class HolidayCountry
    {
        public HolidayCountry()
        {
            HolidayRegions = new List<HolidayRegion>();
        }

        public long ID_Scheme { get; set; }

        /// <summary>
        /// "CH", "DE", "FR", or the number of another country of the list.
        /// </summary>
        public string Code { get; set; }

        public string NameDE { get; set; }

        public List<HolidayRegion> HolidayRegions { get; set; }
    }

    public class HolidayRegion
    {
        public HolidayRegion()
        {
            HolidayComunities = new List<HolidayComunity>();
        }

        public long ID_Scheme { get; set; }

        public string Code { get; set; }

        public string NameDE { get; set; }

        public List<HolidayComunity> HolidayComunities { get; set; }
    }

    /// <summary>
    /// A community: one holiday calendar with its description and its years.
    /// </summary>
    public class HolidayComunity
    {
        public HolidayComunity()
        {
            Years = new ObservableCollection<HolidayYear>();
        }

        public long ID_Scheme { get; set; }

        public string Description { get; set; }

        public string Code { get; set; }

        public string NameDE { get; set; }

        public Guid ID_GUID { get; set; }

        public ObservableCollection<HolidayYear> Years { get; set; }
    }
}
