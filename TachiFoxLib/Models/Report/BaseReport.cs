using System;
using System.Collections.Generic;
using System.Globalization;
using TachiFoxLib.Models.Report.ReportModel;
using TachiFoxLib.Properties;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Report
{
    /// <summary>
    /// Base of the reports: the program (company) name and language printed on every report, the
    /// driver or vehicle, the period, the time model and the report time. XmlStore is built when it
    /// is first read, so ProgramName may be set after the report is made.
    /// </summary>
    public abstract class BaseReport
    {
        private XmlStore _xmlStore;

        protected BaseReport(User user, DateTime startDate, DateTime endDate, int timeModel, ReportTime reportTime)
        {
            User = user;
            StartDate = startDate.Date;
            EndDate = endDate.Date;
            TimeModel = timeModel;
            ReportTime = reportTime;
        }

        /// <summary>
        /// The company name (or program name) printed on the reports.
        /// </summary>
        public static string ProgramName { get; set; }

        /// <summary>
        /// The language of the reports: 1 German, 2 French, else the UI language.
        /// </summary>
        public static int ProgramLanguageID { get; set; }

        public User User { get; }

        public DateTime StartDate { get; }

        /// <summary>
        /// The last day of the report (inclusive).
        /// </summary>
        public DateTime EndDate { get; }

        /// <summary>
        /// The time model: 0 ARV 2011, 1 EU 2006, 2 ARV 1995.
        /// </summary>
        public int TimeModel { get; }

        public ReportTime ReportTime { get; }

        public XmlStore XmlStore => _xmlStore ?? (_xmlStore = BuildXmlStore());

        /// <summary>
        /// Builds the report from the stored data.
        /// </summary>
        public XmlStore BuildXmlStore()
        {
            XmlStore store = new XmlStore
            {
                Title = Text(TitleKey),
                ProgramName = ProgramName,
                LanguageID = ProgramLanguageID,
                PrintDate = Text("Report_PrintDate") + ": " + DateTime.Now.ToString(ShortDatePattern + " HH:mm", CultureInfo.InvariantCulture)
            };
            if (User != null)
            {
                store.Header.Add(Text("Report_Driver") + ": " + User.CompleteName + " (" + User.CardNumber + ")");
            }

            store.Header.Add(Text("Report_Period") + ": " + FormatDate(StartDate) + " - " + FormatDate(EndDate)
                             + " (" + (ReportTime == ReportTime.Local ? Text("Report_LocalTime") : "UTC") + ")");
            Fill(store);
            return store;
        }

        protected abstract string TitleKey { get; }

        /// <summary>
        /// Adds the report's header lines and sections.
        /// </summary>
        protected abstract void Fill(XmlStore store);

        protected static CultureInfo Culture
        {
            get
            {
                switch (ProgramLanguageID)
                {
                    case (int)Language.German:
                        return new CultureInfo("de");
                    case (int)Language.French:
                        return new CultureInfo("fr");
                    default:
                        return CultureInfo.CurrentUICulture;
                }
            }
        }

        protected static string Text(string key)
        {
            return Resources.ResourceManager.GetString(key, Culture) ?? key;
        }

        protected static string FormatDate(DateTime day)
        {
            return day.ToString(ShortDatePattern, CultureInfo.InvariantCulture);
        }

        protected static string FormatDay(DateTime day)
        {
            return day.ToString("ddd", Culture) + " " + FormatDate(day);
        }

        /// <summary>
        /// Hours and minutes, e.g. "9:05" or "61:30".
        /// </summary>
        public static string FormatDuration(TimeSpan time)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}", (int)time.TotalHours, time.Minutes);
        }

        protected static string FormatTime(DateTime time)
        {
            return time.ToString("HH:mm", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The section of the times per day with their totals.
        /// </summary>
        protected static void AddDayTimes(XmlStore store, string title, List<DayTimes> days)
        {
            XmlSection section = store.AddSection(title, Text("Report_Date"), Text("Report_Drive"), Text("Report_Work"), Text("Report_StandBy"),
                                                  Text("Report_Rest"), Text("Report_TotalDay"));
            DayTimes total = new DayTimes();
            foreach (DayTimes day in days)
            {
                section.AddRow(FormatDay(day.Day), FormatDuration(day.Drive), FormatDuration(day.Work), FormatDuration(day.StandBy),
                               FormatDuration(day.Rest), FormatDuration(day.Total));
                total.Drive += day.Drive;
                total.Work += day.Work;
                total.StandBy += day.StandBy;
                total.Rest += day.Rest;
            }

            section.AddRow(Text("Report_Total"), FormatDuration(total.Drive), FormatDuration(total.Work), FormatDuration(total.StandBy),
                           FormatDuration(total.Rest), FormatDuration(total.Total));
        }

        /// <summary>
        /// The raw data: every activity change with its time, type and duration.
        /// </summary>
        protected static void AddRawData(XmlStore store, List<ActivityPeriod> periods)
        {
            XmlSection section = store.AddSection(Text("Report_RawData"), Text("Report_Date"), Text("Report_Begin"), Text("Report_End"),
                                                  Text("Report_Activity"), Text("Report_Duration"));
            foreach (ActivityPeriod period in periods)
            {
                section.AddRow(FormatDate(period.Start), FormatTime(period.Start), FormatTime(period.End), StatusText(period.Status), FormatDuration(period.Duration));
            }
        }

        /// <summary>
        /// True for a change of the co-driver slot, which vehicle data leave out of the driver's timeline.
        /// </summary>
        internal static bool IsCoDriverSlot(Activity activity)
        {
            return string.Equals(activity.Platz, bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }

        internal static string StatusText(ActivityStatus status)
        {
            switch (status)
            {
                case ActivityStatus.Drive:
                    return Text("Report_Drive");
                case ActivityStatus.Work:
                    return Text("Report_Work");
                case ActivityStatus.StandBy:
                    return Text("Report_StandBy");
                case ActivityStatus.Rest:
                case ActivityStatus.DrivePause:
                    return Text("Report_Rest");
                default:
                    return status.ToString();
            }
        }
    }
}
