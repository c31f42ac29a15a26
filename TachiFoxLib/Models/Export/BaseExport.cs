using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using TachiFoxLib.Models.Report;
using TachiFoxLib.Properties;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Export
{
    /// <summary>
    /// Base of the Excel exports: Table holds one row per activity of the period with its date,
    /// time, activity and duration (until the next activity, the last one until the end of its
    /// day). Driver exports load the driver's activities (both slots); vehicle exports take the
    /// activities the caller has filtered, without the co-driver slot.
    /// </summary>
    public abstract class BaseExport
    {
        protected BaseExport(User user, DateTime startDate, DateTime endDate, int timeModel, ReportTime reportTime)
            : this(user == null ? new ActivityCollection() : Activity.LoadActivities(user.ID, reportTime, startDate, endDate, false, false, false), startDate, endDate)
        {
        }

        protected BaseExport(ActivityCollection activities, DateTime startDate, DateTime endDate, int timeModel, ReportTime reportTime)
            : this((activities ?? new ActivityCollection()).Where(a => !BaseReport.IsCoDriverSlot(a)), startDate, endDate)
        {
        }

        private BaseExport(IEnumerable<Activity> activities, DateTime startDate, DateTime endDate)
        {
            Table = CreateTable(activities.Where(a => a.Zeit.Date >= startDate.Date && a.Zeit.Date <= endDate.Date).OrderBy(a => a.Zeit).ToList());
        }

        public DataTable Table { get; }

        private static DataTable CreateTable(List<Activity> activities)
        {
            DataTable table = new DataTable("Activities");
            table.Columns.Add(Resources.Report_Date);
            table.Columns.Add(Resources.Report_Time);
            table.Columns.Add(Resources.Report_Activity);
            table.Columns.Add(Resources.Report_Duration);
            for (int i = 0; i < activities.Count; i++)
            {
                Activity activity = activities[i];
                DateTime end = i + 1 < activities.Count ? activities[i + 1].Zeit : activity.Zeit.Date.AddDays(1);
                table.Rows.Add(activity.Zeit.ToString(ShortDatePattern, CultureInfo.InvariantCulture),
                               activity.Zeit.ToString("HH:mm", CultureInfo.InvariantCulture),
                               BaseReport.StatusText(activity.TatArt),
                               BaseReport.FormatDuration(end - activity.Zeit));
            }

            return table;
        }
    }
}
