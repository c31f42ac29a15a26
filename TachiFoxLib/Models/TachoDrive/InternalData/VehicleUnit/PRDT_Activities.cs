using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using NLog;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit
{
    /// <summary>
    /// One day record of a vehicle unit (table PRDT_Activities): the day, the odometer at its
    /// midnight and the activity changes of both slots (table PRDT_ActivityChanges, times in UTC).
    /// The loaders hand the changes out as Activity objects whose ImportID is the day record's ID.
    /// </summary>
    public class PRDT_Activities : BaseModelData
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private const string ChangeColumns = "SELECT c.RecID, c.PRDT_ID, c.Zeit, c.TatArt, c.KStat, c.Platz, a.ActivityDate, a.OdoMeterValueMidnight "
                                             + "FROM PRDT_ActivityChanges c INNER JOIN PRDT_Activities a ON c.PRDT_ID = a.PRDT_ID WHERE c.VIN_ID = @vinID";

        public PRDT_Activities()
        {
            Activities = new ActivityCollection();
        }

        public long ID { get; set; }

        public long VinID { get; set; }

        /// <summary>
        /// The day of the record (UTC).
        /// </summary>
        public DateTime ActivityDate { get; set; }

        public long OdoMeterValueMidnight { get; set; }

        /// <summary>
        /// The activity changes of the day, in UTC (Zeit, TatArt, KStat, Platz are stored).
        /// </summary>
        public ActivityCollection Activities { get; set; }

        /// <summary>
        /// The years with day records of the vehicle.
        /// </summary>
        public static List<int> GetYearsByID(int vinID)
        {
            return GetDates("VIN_ID = @vinID", vinID).Select(d => d.Year).Distinct().OrderBy(y => y).ToList();
        }

        /// <summary>
        /// The months (1-12) of a year with day records of the vehicle.
        /// </summary>
        public static List<int> GetMonthsByYear(int vinID, int year)
        {
            return GetDates("VIN_ID = @vinID AND ActivityDate >= @from AND ActivityDate < @to", vinID, new DateTime(year, 1, 1), new DateTime(year + 1, 1, 1))
                   .Select(d => d.Month).Distinct().OrderBy(m => m).ToList();
        }

        /// <summary>
        /// The days of a month with day records of the vehicle.
        /// </summary>
        public static List<int> GetDaysByMonthAndYear(int vinID, int year, int month)
        {
            DateTime first = new DateTime(year, month, 1);
            return GetDates("VIN_ID = @vinID AND ActivityDate >= @from AND ActivityDate < @to", vinID, first, first.AddMonths(1))
                   .Select(d => d.Day).Distinct().OrderBy(d => d).ToList();
        }

        /// <summary>
        /// The years with day records of any vehicle.
        /// </summary>
        public static List<int> GetYears()
        {
            return GetDates("1 = 1").Select(d => d.Year).Distinct().OrderBy(y => y).ToList();
        }

        /// <summary>
        /// The activities of a vehicle from the day of 'from' to the day of 'to' (inclusive) in UTC,
        /// sorted by time; the flags as in the full overload.
        /// </summary>
        public static ActivityCollection LoadActivities(int vinID, DateTime from, DateTime to, bool activeOnly, bool groupByParentDate, bool importedOnly)
        {
            return LoadActivities(vinID, -1, from, to, activeOnly, groupByParentDate, importedOnly, ActivityStatus.All, ReportTime.UTC);
        }

        /// <summary>
        /// The activities of a vehicle from the day of 'from' to the day of 'to' (inclusive), sorted
        /// by time, in the report time. importID limits them to one day record (-1: all). The days
        /// are those of the report time; with groupByParentDate those of the day records.
        /// activeOnly: nothing for a vehicle that is not in use (VIN.IsActive). importedOnly: a
        /// vehicle unit's activities are all imported, so it leaves none out. status All takes
        /// every type, Approved every type but PeriodWithUnknownStatus, any other value that type.
        /// </summary>
        public static ActivityCollection LoadActivities(int vinID, int importID, DateTime from, DateTime to, bool activeOnly, bool groupByParentDate,
                                                        bool importedOnly, ActivityStatus status, ReportTime reportTime)
        {
            StringBuilder where = new StringBuilder();
            List<object> values = new List<object> { vinID };
            if (importID >= 0)
            {
                where.Append(" AND c.PRDT_ID = @importID");
                values.Add(importID);
            }

            if (activeOnly)
            {
                where.Append(" AND c.VIN_ID IN (SELECT VIN_ID FROM VIN WHERE IsActive = 1)");
            }

            Activity.AddStatus(where, values, "c.TatArt", status);

            if (groupByParentDate)
            {
                Activity.AddRange(where, values, "a.ActivityDate", from.Date, to.Date, 0);
                return Load(where.ToString(), values, reportTime, DateTime.MinValue, DateTime.MaxValue);
            }

            // The UTC range is one day wider on each side; the exact days are picked after the shift.
            Activity.AddRange(where, values, "c.Zeit", from.Date, to.Date, 1);
            return Load(where.ToString(), values, reportTime, from.Date, to.Date);
        }

        /// <summary>
        /// The activities of a vehicle from the day of 'from' to the day of 'to' in the report
        /// time, compacted: unless status is All every change that is not Rest takes the type
        /// status (e.g. Tat: the vehicle is in use), and a change of the same type as the one
        /// before it in its slot and day record is left out. activeOnly as in LoadActivities.
        /// </summary>
        public static ActivityCollection LoadActivitiesCompact(int vinID, DateTime from, DateTime to, bool activeOnly, ActivityStatus status, ReportTime reportTime)
        {
            ActivityCollection activities = LoadActivities(vinID, -1, from, to, activeOnly, false, false, ActivityStatus.All, reportTime);
            ActivityCollection compact = new ActivityCollection();
            foreach (IGrouping<string, Activity> run in activities.GroupBy(a => a.ImportID + "/" + a.Platz))
            {
                Activity previous = null;
                foreach (Activity activity in run)
                {
                    if (status != ActivityStatus.All && activity.TatArt != ActivityStatus.Rest)
                    {
                        activity.TatArt = status;
                        activity.TatArtID = (int)status;
                    }

                    if (previous == null || previous.TatArt != activity.TatArt)
                    {
                        compact.Add(activity);
                        previous = activity;
                    }
                }
            }

            compact.Sort((a, b) => a.Zeit != b.Zeit ? a.Zeit.CompareTo(b.Zeit) : a.RecID.CompareTo(b.RecID));
            return compact;
        }

        /// <summary>
        /// The days with activities of all vehicles from 'from' to 'to' (inclusive, UTC): one
        /// activity per day. status All takes every type, Approved every type but
        /// PeriodWithUnknownStatus, any other value that type.
        /// </summary>
        public static ActivityCollection GetActivitiesDates(DateTime from, DateTime to, ActivityStatus status)
        {
            ActivityCollection days = new ActivityCollection();
            try
            {
                if (!Database.IsValid)
                {
                    return days;
                }

                StringBuilder where = new StringBuilder("Zeit >= @from AND Zeit < @to");
                List<object> values = new List<object> { from.Date, to.Date.AddDays(1) };
                Activity.AddStatus(where, values, "TatArt", status);

                HashSet<DateTime> seen = new HashSet<DateTime>();
                foreach (DataRow row in Database.Query("SELECT Zeit, TatArt FROM PRDT_ActivityChanges WHERE " + where + " ORDER BY Zeit", values.ToArray()).Rows)
                {
                    DateTime zeit = RowValue.Date(row["Zeit"]) ?? default(DateTime);
                    if (seen.Add(zeit.Date))
                    {
                        ActivityStatus tatArt = (ActivityStatus)RowValue.Int(row["TatArt"]);
                        days.Add(new Activity { Zeit = zeit, Datum = zeit.Date, TatArt = tatArt, TatArtOrgin = tatArt, TatArtID = (int)tatArt, TimeFormat = ReportTime.UTC });
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return days;
        }

        /// <summary>
        /// The day record as an activity (Zeit and Datum its day, ImportID its ID, its midnight
        /// odometer), or null when the vehicle has no such record.
        /// </summary>
        public static Activity GetActivityByID(long vinID, long id)
        {
            return LoadRecords("VIN_ID = @vinID AND PRDT_ID = @id", vinID, id).FirstOrDefault();
        }

        /// <summary>
        /// The vehicle's newest day record as an activity (see GetActivityByID), or null.
        /// </summary>
        public static Activity GetLatestActivityByID(long vinID)
        {
            return LoadRecords("VIN_ID = @vinID", vinID).LastOrDefault();
        }

        /// <summary>
        /// The vehicle's first day record after the day as an activity (see GetActivityByID), or null.
        /// </summary>
        public static Activity GetNextActivityByID(long vinID, DateTime day)
        {
            return LoadRecords("VIN_ID = @vinID AND ActivityDate > @day", vinID, day.Date).FirstOrDefault();
        }

        /// <summary>
        /// The day of the vehicle's newest day record; default(DateTime) when it has none.
        /// </summary>
        public static DateTime GetLastDate(long vinID)
        {
            Activity latest = GetLatestActivityByID(vinID);
            return latest == null ? default(DateTime) : latest.Datum;
        }

        /// <summary>
        /// The day on which the given number of vehicle days in the state is used up from start
        /// to end: a vehicle uses a day when it drives on it while in that state (by its state
        /// history, else its present state). default(DateTime) when the days are not used up.
        /// </summary>
        public static DateTime GetVehicleLimitDay(int days, VIN.StateOfVehicle state, DateTime start, DateTime end)
        {
            try
            {
                List<VIN> vins = VIN.LoadAll();
                if (vins == null)
                {
                    return default(DateTime);
                }

                Dictionary<long, VIN> vinsById = vins.ToDictionary(v => v.ID);
                Dictionary<long, List<VIN_History>> histories = new Dictionary<long, List<VIN_History>>();
                DataTable table = Database.Query("SELECT DISTINCT VIN_ID, ActivityDate FROM PRDT_Activities WHERE ActivityDate >= @from AND ActivityDate < @to "
                                                 + "AND PRDT_ID IN (SELECT PRDT_ID FROM PRDT_ActivityChanges WHERE TatArt = @drive) ORDER BY ActivityDate, VIN_ID",
                                                 start.Date, end.Date.AddDays(1), ActivityStatus.Drive);
                int used = 0;
                foreach (DataRow row in table.Rows)
                {
                    long vinID = RowValue.Long(row["VIN_ID"]);
                    DateTime day = (RowValue.Date(row["ActivityDate"]) ?? default(DateTime)).Date;
                    if (!vinsById.TryGetValue(vinID, out VIN vin))
                    {
                        continue;
                    }

                    if (!histories.TryGetValue(vinID, out List<VIN_History> history))
                    {
                        history = VIN_History.GetByVinID(vinID);
                        histories[vinID] = history;
                    }

                    VIN.StateOfVehicle stateOnDay = VIN_History.GetStateOnDay(history, day) ?? vin.State;
                    if (stateOnDay == state && ++used >= days)
                    {
                        return day;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return default(DateTime);
        }

        /// <summary>
        /// True when the vehicle unit data cannot be read or do not hang together: activity
        /// changes without their day record, or day records without their vehicle.
        /// </summary>
        public bool ErrorsInDb()
        {
            try
            {
                if (!Database.IsValid)
                {
                    return true;
                }

                object orphanChanges = Database.Scalar("SELECT COUNT(*) FROM PRDT_ActivityChanges WHERE PRDT_ID NOT IN (SELECT PRDT_ID FROM PRDT_Activities)");
                object orphanDays = Database.Scalar("SELECT COUNT(*) FROM PRDT_Activities WHERE VIN_ID NOT IN (SELECT VIN_ID FROM VIN)");
                return Convert.ToInt32(orphanChanges) > 0 || Convert.ToInt32(orphanDays) > 0;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return true;
            }
        }

        /// <summary>
        /// True when there are day records and every one with a card inserted also holds its card
        /// insertions, so the drivers of the movement reports are known.
        /// </summary>
        public bool AllDriverDataAvailable()
        {
            try
            {
                if (!Database.IsValid || Convert.ToInt32(Database.Scalar("SELECT COUNT(*) FROM PRDT_Activities")) == 0)
                {
                    return false;
                }

                object missing = Database.Scalar("SELECT COUNT(*) FROM PRDT_Activities WHERE PRDT_ID IN (SELECT PRDT_ID FROM PRDT_ActivityChanges WHERE KStat = @inserted) "
                                                 + "AND PRDT_ID NOT IN (SELECT PRDT_ID FROM VuCardIW)", 0);
                return Convert.ToInt32(missing) == 0;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Stores the day record and its activity changes (Zeit in UTC); gives it its ID.
        /// </summary>
        public bool Save()
        {
            try
            {
                ID = Database.NextId("PRDT_Activities", "PRDT_ID");
                Database.Execute("INSERT INTO PRDT_Activities (PRDT_ID, VIN_ID, ActivityDate, OdoMeterValueMidnight) VALUES (@id, @vinID, @activityDate, @odometer)",
                                 ID, VinID, ActivityDate.Date, OdoMeterValueMidnight);
                foreach (Activity activity in Activities)
                {
                    activity.RecID = Database.NextId("PRDT_ActivityChanges", "RecID");
                    activity.ImportID = ID;
                    Database.Execute("INSERT INTO PRDT_ActivityChanges (RecID, PRDT_ID, VIN_ID, Zeit, TatArt, KStat, Platz) VALUES (@recID, @id, @vinID, @zeit, @tatArt, @kStat, @platz)",
                                     activity.RecID, ID, VinID, activity.Zeit, activity.TatArt, (int)activity.KStat, activity.Platz ?? bool.FalseString);
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        private static List<DateTime> GetDates(string where, params object[] values)
        {
            List<DateTime> dates = new List<DateTime>();
            try
            {
                if (!Database.IsValid)
                {
                    return dates;
                }

                foreach (DataRow row in Database.Query("SELECT ActivityDate FROM PRDT_Activities WHERE " + where, values).Rows)
                {
                    DateTime? date = RowValue.Date(row["ActivityDate"]);
                    if (date.HasValue)
                    {
                        dates.Add(date.Value.Date);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return dates;
        }

        private static List<Activity> LoadRecords(string where, params object[] values)
        {
            List<Activity> records = new List<Activity>();
            try
            {
                if (!Database.IsValid)
                {
                    return records;
                }

                foreach (DataRow row in Database.Query("SELECT PRDT_ID, ActivityDate, OdoMeterValueMidnight FROM PRDT_Activities WHERE " + where + " ORDER BY ActivityDate, PRDT_ID", values).Rows)
                {
                    DateTime day = (RowValue.Date(row["ActivityDate"]) ?? default(DateTime)).Date;
                    records.Add(new Activity
                    {
                        ImportID = RowValue.Long(row["PRDT_ID"]),
                        Zeit = day,
                        Datum = day,
                        OdoMeterValueMidnight = RowValue.Long(row["OdoMeterValueMidnight"]),
                        Platz = bool.FalseString,
                        TimeFormat = ReportTime.UTC
                    });
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return records;
        }

        private static ActivityCollection Load(string where, List<object> values, ReportTime reportTime, DateTime fromDay, DateTime toDay)
        {
            ActivityCollection activities = new ActivityCollection();
            try
            {
                if (!Database.IsValid)
                {
                    return activities;
                }

                foreach (DataRow row in Database.Query(ChangeColumns + where + " ORDER BY c.Zeit, c.RecID", values.ToArray()).Rows)
                {
                    DateTime zeitUtc = RowValue.Date(row["Zeit"]) ?? default(DateTime);
                    TimeSpan offset = reportTime == ReportTime.Local ? TimeZoneInfo.Local.GetUtcOffset(DateTime.SpecifyKind(zeitUtc, DateTimeKind.Utc)) : TimeSpan.Zero;
                    DateTime zeit = DateTime.SpecifyKind(zeitUtc + offset, DateTimeKind.Unspecified);
                    if (zeit.Date < fromDay || zeit.Date > toDay)
                    {
                        continue;
                    }

                    ActivityStatus tatArt = (ActivityStatus)RowValue.Int(row["TatArt"]);
                    activities.Add(new Activity
                    {
                        RecID = RowValue.Int(row["RecID"]),
                        ImportID = RowValue.Long(row["PRDT_ID"]),
                        Zeit = zeit,
                        Datum = (RowValue.Date(row["ActivityDate"]) ?? default(DateTime)).Date,
                        TatArt = tatArt,
                        TatArtOrgin = tatArt,
                        TatArtID = (int)tatArt,
                        KStat = (byte)RowValue.Int(row["KStat"]),
                        Platz = row["Platz"] as string ?? bool.FalseString,
                        OdoMeterValueMidnight = RowValue.Long(row["OdoMeterValueMidnight"]),
                        CopyState = RecordState.IsSafed,
                        TimeFormat = reportTime,
                        TimeZoneOffset = offset
                    });
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return activities;
        }
    }
}
