using System;
using System.Collections.Generic;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// A list of activities, with the factories that load the activities of a driver.
    /// </summary>
    public class ActivityCollection : List<Activity>
    {
        /// <summary>
        /// All activities of the driver, sorted by time.
        /// </summary>
        public static ActivityCollection CreateActivityCollection(int userID, ReportTime reportTime)
        {
            return Activity.LoadActivities(userID, reportTime);
        }

        /// <summary>
        /// The activities of the driver from the day of 'from' to the day of 'to' (inclusive) of
        /// the report time, sorted by time.
        /// </summary>
        public static ActivityCollection CreateActivityCollection(int userID, ReportTime reportTime, DateTime from, DateTime to)
        {
            return Activity.LoadActivities(userID, reportTime, from, to, false, false, false);
        }
    }
}
