using System;
using System.Collections.Generic;
using System.Linq;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Report
{
    /// <summary>
    /// One continuous period of one activity type within one day: an activity lasts until the
    /// next change, the last one until the end of its day; periods are cut at midnight.
    /// </summary>
    public class ActivityPeriod
    {
        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public ActivityStatus Status { get; set; }

        public TimeSpan Duration => End - Start;

        /// <summary>
        /// The periods of the activities (sorted by Zeit) from the day of 'from' to the end of the
        /// day of 'to'; a change after them (e.g. the next stored one) ends the last of them.
        /// A change of the co-driver slot is taken like one of the driver slot.
        /// </summary>
        public static List<ActivityPeriod> Create(IEnumerable<Activity> activities, DateTime from, DateTime to)
        {
            DateTime begin = from.Date;
            DateTime end = to.Date.AddDays(1);
            List<Activity> sorted = activities.OrderBy(a => a.Zeit).ToList();
            List<ActivityPeriod> periods = new List<ActivityPeriod>();
            for (int i = 0; i < sorted.Count && sorted[i].Zeit < end; i++)
            {
                DateTime start = sorted[i].Zeit < begin ? begin : sorted[i].Zeit;
                DateTime stop = i + 1 < sorted.Count ? sorted[i + 1].Zeit : sorted[i].Zeit.Date.AddDays(1);
                if (stop > end)
                {
                    stop = end;
                }

                while (start < stop)
                {
                    DateTime cut = start.Date.AddDays(1) < stop ? start.Date.AddDays(1) : stop;
                    periods.Add(new ActivityPeriod { Start = start, End = cut, Status = sorted[i].TatArt });
                    start = cut;
                }
            }

            return periods;
        }
    }

    /// <summary>
    /// The driving, work, standby and rest times of one day.
    /// </summary>
    public class DayTimes
    {
        public DateTime Day { get; set; }

        public TimeSpan Drive { get; set; }

        public TimeSpan Work { get; set; }

        public TimeSpan StandBy { get; set; }

        public TimeSpan Rest { get; set; }

        /// <summary>
        /// The longest continuous rest that begins on the day: a rest over midnight counts whole on the day it begins.
        /// </summary>
        public TimeSpan LongestRest { get; set; }

        public TimeSpan Total => Drive + Work + StandBy;

        /// <summary>
        /// Driving and other work: the working time.
        /// </summary>
        public TimeSpan WorkingTime => Drive + Work;

        /// <summary>
        /// One entry for each day from the day of 'from' to the day of 'to', also for days without
        /// activities. A pause while driving counts as rest.
        /// </summary>
        public static List<DayTimes> Create(List<ActivityPeriod> periods, DateTime from, DateTime to)
        {
            List<DayTimes> days = new List<DayTimes>();
            for (DateTime day = from.Date; day <= to.Date; day = day.AddDays(1))
            {
                DayTimes times = new DayTimes { Day = day };
                foreach (ActivityPeriod period in periods.Where(p => p.Start.Date == day))
                {
                    switch (period.Status)
                    {
                        case ActivityStatus.Drive:
                            times.Drive += period.Duration;
                            break;
                        case ActivityStatus.Work:
                            times.Work += period.Duration;
                            break;
                        case ActivityStatus.StandBy:
                            times.StandBy += period.Duration;
                            break;
                        case ActivityStatus.Rest:
                        case ActivityStatus.DrivePause:
                            times.Rest += period.Duration;
                            break;
                    }
                }

                days.Add(times);
            }

            bool IsRest(int i) => periods[i].Status == ActivityStatus.Rest || periods[i].Status == ActivityStatus.DrivePause;
            TimeSpan rest = TimeSpan.Zero;
            for (int i = 0; i < periods.Count; i++)
            {
                rest = IsRest(i) ? rest + periods[i].Duration : TimeSpan.Zero;
                if (rest > TimeSpan.Zero && (i + 1 == periods.Count || !IsRest(i + 1)))
                {
                    foreach (DayTimes times in days.Where(d => d.Day == (periods[i].End - rest).Date && d.LongestRest < rest))
                    {
                        times.LongestRest = rest;
                    }
                }
            }

            return days;
        }
    }
}
