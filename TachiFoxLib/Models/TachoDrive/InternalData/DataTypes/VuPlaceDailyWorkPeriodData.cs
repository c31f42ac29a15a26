using System;
using System.Collections.Generic;
using System.Data;
using NLog;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;

namespace TachiFoxLib.Models.TachoDrive.InternalData.DataTypes
{
    /// <summary>
    /// The place entries stored with the day records of a vehicle unit (table VuPlaceDailyWorkPeriod).
    /// The activity ID is the ID of the day record (Activity.ImportID).
    /// </summary>
    public static class VuPlaceDailyWorkPeriodData
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The place entries of one day record, by entry time (newest first when latestFirst);
        /// an empty list when there are none.
        /// </summary>
        public static List<VuPlaceDailyWorkPeriodRecord> GetVuPlaceDailyWorkPeriodRecordByActivityID(long activityID, bool latestFirst)
        {
            List<VuPlaceDailyWorkPeriodRecord> records = new List<VuPlaceDailyWorkPeriodRecord>();
            try
            {
                DataTable table = BaseModelData.Database.Query("SELECT EntryTime, VehicleOdometerValue FROM VuPlaceDailyWorkPeriod WHERE PRDT_ID = @activityID ORDER BY EntryTime"
                                                               + (latestFirst ? " DESC" : string.Empty) + ", RecordID", activityID);
                foreach (DataRow row in table.Rows)
                {
                    records.Add(new VuPlaceDailyWorkPeriodRecord(new PlaceRecord(
                        new TimeReal(RowValue.Date(row["EntryTime"]) ?? default(DateTime)),
                        RowValue.Long(row["VehicleOdometerValue"]))));
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return records;
        }

        /// <summary>
        /// Stores one place entry of a day record.
        /// </summary>
        public static void Save(long activityID, long vinID, VuPlaceDailyWorkPeriodRecord record)
        {
            OleDatabase database = BaseModelData.Database;
            database.Execute("INSERT INTO VuPlaceDailyWorkPeriod (RecordID, PRDT_ID, VIN_ID, EntryTime, VehicleOdometerValue) VALUES (@id, @activityID, @vinID, @entryTime, @odometer)",
                             database.NextId("VuPlaceDailyWorkPeriod", "RecordID"),
                             activityID,
                             vinID,
                             RowValue.ToDb(record.placeRecord.getEntryTime().GetTimeReal()),
                             record.placeRecord.getVehicleOdometerValue());
        }
    }
}
