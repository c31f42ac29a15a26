using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TachiFoxLib.Models.Content.SpecialDayModel;

namespace TachiFoxLib.Models.Report.Content
{
    /// <summary>
    /// One special day of a driver as the reports count it: a full day (counted as the full-time
    /// work hours) or a part day of the given duration; Is26WeekRelevant adds it to the 26-week
    /// working time.
    /// </summary>
    public class SpecialDayEntry
    {
        public DateTime Day { get; set; }

        public string Name { get; set; }

        public bool IsFullDay { get; set; }

        public TimeSpan Duration { get; set; }

        public bool Is26WeekRelevant { get; set; }

        public TimeSpan Hours(TimeSpan fullTimeWorkHours)
        {
            return IsFullDay ? fullTimeWorkHours : Duration;
        }

        /// <summary>
        /// The full-time work hours of a day as set (key FullTimeWorkHours, decimal hours), 8:30
        /// when not set.
        /// </summary>
        public static TimeSpan StoredFullTimeWorkHours()
        {
            SettingManager.Instance.Settings.TryGetValue("FullTimeWorkHours", out string value);
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double hours)
                ? TimeSpan.FromMinutes(Math.Round(hours * 60)) : new TimeSpan(8, 30, 0);
        }

        /// <summary>
        /// The special days of a driver from the day of 'from' to the day of 'to', holidays included,
        /// named by their type in the report's language.
        /// </summary>
        public static List<SpecialDayEntry> Load(int userID, DateTime from, DateTime to)
        {
            Dictionary<long, SpecialDayType> types = SpecialDayType.GetSpecialDayTypes().ToDictionary(type => type.ID);
            return SpecialDay.Load(userID, from, to, true).Select(day =>
            {
                types.TryGetValue(day.SpecialDayTypeID, out SpecialDayType type);
                return new SpecialDayEntry
                {
                    Day = day.StartDate.Date,
                    Name = type == null ? day.Comment : BaseReport.ProgramLanguageID == (int)Base.Language.French ? type.DescriptionFR : type.DescriptionDE,
                    IsFullDay = day.IsFullDay,
                    Duration = day.Duration,
                    Is26WeekRelevant = type != null && type.Is26WeekRelevant
                };
            }).ToList();
        }
    }
}
