using System;
using System.Collections.Generic;
using System.Linq;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Report
{
    /// <summary>
    /// The checks of the driving, work and rest time rules of a time model (0 ARV 2011, 1 EU 2006,
    /// 2 ARV 1995) over the days of a week, each named by its resource key with its result:
    /// true kept, false not kept, null not tested (the rule does not belong to the time model or
    /// the period is not a whole week).
    /// </summary>
    public class TimeModelCheck
    {
        public static readonly TimeSpan MaxDriveDay = TimeSpan.FromHours(10);
        public static readonly TimeSpan DriveDayExtended = TimeSpan.FromHours(9);
        public static readonly TimeSpan MaxDriveWeek = TimeSpan.FromHours(56);
        public static readonly TimeSpan MaxDriveWithoutBreak = TimeSpan.FromHours(4.5);
        public static readonly TimeSpan DriveBreak = TimeSpan.FromMinutes(45);
        public static readonly TimeSpan MaxWorkWithoutBreak = TimeSpan.FromHours(6);
        public static readonly TimeSpan WorkBreak = TimeSpan.FromMinutes(30);
        public static readonly TimeSpan DailyRest = TimeSpan.FromHours(11);
        public static readonly TimeSpan ReducedDailyRest = TimeSpan.FromHours(9);
        public static readonly TimeSpan WeeklyRest = TimeSpan.FromHours(45);
        public static readonly TimeSpan MaxWorkWeek = TimeSpan.FromHours(60);

        public string Key { get; set; }

        public bool? Result { get; set; }

        /// <summary>
        /// The days that broke the rule.
        /// </summary>
        public List<DateTime> Days { get; set; } = new List<DateTime>();

        public static string ModelPrefix(int timeModel)
        {
            switch (timeModel)
            {
                case 1:
                    return "EU2006";
                case 2:
                    return "ARV1995";
                default:
                    return "ARV2011";
            }
        }

        /// <summary>
        /// The checks of the time model over the days; the weekly rules only when wholeWeek.
        /// </summary>
        public static List<TimeModelCheck> Check(int timeModel, List<DayTimes> days, List<ActivityPeriod> periods, bool wholeWeek)
        {
            bool arv1995 = timeModel == 2;
            return new List<TimeModelCheck>
            {
                Daily("DriveTimeDay10", days, d => d.Drive <= MaxDriveDay),
                Weekly("DriveTimeDay2x9", wholeWeek, days, days.Count(d => d.Drive > DriveDayExtended) <= 2, d => d.Drive > DriveDayExtended),
                arv1995 ? new TimeModelCheck { Key = "DriveTimeWeek" } : Weekly("DriveTimeWeek", wholeWeek, days, days.Sum(d => d.Drive.Ticks) <= MaxDriveWeek.Ticks, null),
                Without("DriveTimeRest", periods, s => s == ActivityStatus.Drive, MaxDriveWithoutBreak, DriveBreak),
                Daily("RestTimeDay9", days.Where(d => d.Total > TimeSpan.Zero).ToList(), d => d.LongestRest >= ReducedDailyRest),
                Weekly("RestTimeDay3x11", wholeWeek, days, days.Count(d => d.Total > TimeSpan.Zero && d.LongestRest < DailyRest) <= 3,
                       d => d.Total > TimeSpan.Zero && d.LongestRest < DailyRest),
                Without("WorkTimeRest", periods, s => s == ActivityStatus.Drive || s == ActivityStatus.Work, MaxWorkWithoutBreak, WorkBreak),
                arv1995 ? new TimeModelCheck { Key = "WorkTimeRest45" } : Weekly("WorkTimeRest45", wholeWeek, days, days.Max(d => d.LongestRest) >= WeeklyRest, null),
                Weekly("WorkTimeWeek", wholeWeek, days, days.Sum(d => d.WorkingTime.Ticks) <= MaxWorkWeek.Ticks, null)
            };
        }

        private static TimeModelCheck Daily(string key, List<DayTimes> days, Func<DayTimes, bool> kept)
        {
            TimeModelCheck check = new TimeModelCheck { Key = key };
            check.Days.AddRange(days.Where(d => !kept(d)).Select(d => d.Day));
            check.Result = check.Days.Count == 0;
            return check;
        }

        private static TimeModelCheck Weekly(string key, bool wholeWeek, List<DayTimes> days, bool kept, Func<DayTimes, bool> broken)
        {
            TimeModelCheck check = new TimeModelCheck { Key = key };
            if (wholeWeek)
            {
                check.Result = kept;
                if (!kept && broken != null)
                {
                    check.Days.AddRange(days.Where(broken).Select(d => d.Day));
                }
            }

            return check;
        }

        /// <summary>
        /// Not kept when the activities that 'counts' takes add up to more than 'max' without a
        /// pause (any other activity) of at least 'pause' in between.
        /// </summary>
        private static TimeModelCheck Without(string key, List<ActivityPeriod> periods, Func<ActivityStatus, bool> counts, TimeSpan max, TimeSpan pause)
        {
            TimeModelCheck check = new TimeModelCheck { Key = key };
            TimeSpan sum = TimeSpan.Zero;
            TimeSpan rest = TimeSpan.Zero;
            foreach (ActivityPeriod period in periods)
            {
                if (counts(period.Status))
                {
                    sum += period.Duration;
                    rest = TimeSpan.Zero;
                    if (sum > max && !check.Days.Contains(period.Start.Date))
                    {
                        check.Days.Add(period.Start.Date);
                    }
                }
                else
                {
                    rest += period.Duration;
                    if (rest >= pause)
                    {
                        sum = TimeSpan.Zero;
                    }
                }
            }

            check.Result = check.Days.Count == 0;
            return check;
        }
    }
}
