using System;
using System.Collections.Generic;
using TachiFoxLib.Models.Report;
using TachiFoxLib.Models.Report.ARV;
using TachiFoxLib.Models.Report.Content;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// One week of the 26-week history of a driver as the activity view shows it: the week, its
    /// working time and the average of the 26 weeks that end with it (by the rules of ARV26Report).
    /// </summary>
    public class Data26WeekGUI
    {
        public DateTime StartDate { get; set; }

        public string Week { get; set; }

        public TimeSpan WorkTime { get; set; }

        public TimeSpan Average { get; set; }

        public string WorkTimeText => BaseReport.FormatDuration(WorkTime);

        public string AverageText => BaseReport.FormatDuration(Average);

        /// <summary>
        /// True when the 26-week average is above ARV26Report.WorkTimeMaxPerWeek.
        /// </summary>
        public bool IsOverLimit => Average > ARV26Report.WorkTimeMaxPerWeek;

        /// <summary>
        /// The 'count' weeks up to and with the week of the day.
        /// </summary>
        public static Data26WeekGUICollection LoadCollectionPrev(int userID, DateTime day, int count)
        {
            return LoadCollection(userID, ARV26Report.WeekStart(day).AddDays(-7 * (count - 1)), count);
        }

        /// <summary>
        /// The 'count' weeks after the week of the day: how the average goes on when no more work
        /// is added.
        /// </summary>
        public static Data26WeekGUICollection LoadCollectionTrend(int userID, DateTime day, int count)
        {
            return LoadCollection(userID, ARV26Report.WeekStart(day).AddDays(7), count);
        }

        private static Data26WeekGUICollection LoadCollection(int userID, DateTime firstWeek, int count)
        {
            int weeks = ARV26Report.Weeks;
            DateTime from = firstWeek.AddDays(-7 * (weeks - 1));
            List<TimeSpan> work = ARV26Report.WorkPerWeek(userID, from, weeks - 1 + count, ReportTime.UTC, SpecialDayEntry.StoredFullTimeWorkHours());
            Data26WeekGUICollection collection = new Data26WeekGUICollection();
            for (int i = 0; i < count; i++)
            {
                long sum = 0;
                for (int j = i; j < i + weeks; j++)
                {
                    sum += work[j].Ticks;
                }

                DateTime start = firstWeek.AddDays(7 * i);
                collection.Add(new Data26WeekGUI
                {
                    StartDate = start,
                    Week = ARV26Report.WeekName(start),
                    WorkTime = work[i + weeks - 1],
                    Average = new TimeSpan(sum / weeks)
                });
            }

            return collection;
        }
    }
}
