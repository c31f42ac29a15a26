using System;
using System.Collections.Generic;
using System.Data;
using NLog;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;

namespace TachiFoxLib.Models.TachoDrive.InternalData.DataTypes
{
    /// <summary>
    /// The card insertions stored with the day records of a vehicle unit (table VuCardIW). The
    /// activity ID is the ID of the day record (Activity.ImportID).
    /// </summary>
    public static class VuCardIWData
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private const string SelectColumns = "SELECT HolderSurname, HolderFirstNames, CardNumber, CardInsertionTime, OdometerAtInsertion FROM VuCardIW ";

        /// <summary>
        /// The card insertions of one day record, by insertion time (newest first when
        /// latestFirst); an empty list when there are none.
        /// </summary>
        public static List<VuCardIWRecord> GetVuCardIWDataByActivityID(long activityID, bool latestFirst)
        {
            return Load(SelectColumns + "WHERE PRDT_ID = @activityID", latestFirst, activityID);
        }

        /// <summary>
        /// As above, limited to the day records of one vehicle.
        /// </summary>
        public static List<VuCardIWRecord> GetVuCardIWDataByActivityID(long activityID, int vinID, bool latestFirst)
        {
            return Load(SelectColumns + "WHERE PRDT_ID = @activityID AND VIN_ID = @vinID", latestFirst, activityID, vinID);
        }

        /// <summary>
        /// Stores one card insertion of a day record.
        /// </summary>
        public static void Save(long activityID, long vinID, VuCardIWRecord record)
        {
            OleDatabase database = BaseModelData.Database;
            database.Execute("INSERT INTO VuCardIW (RecordID, PRDT_ID, VIN_ID, HolderSurname, HolderFirstNames, CardNumber, CardInsertionTime, OdometerAtInsertion) "
                             + "VALUES (@id, @activityID, @vinID, @surname, @firstNames, @cardNumber, @insertionTime, @odometer)",
                             database.NextId("VuCardIW", "RecordID"),
                             activityID,
                             vinID,
                             record.getHolderName().getHolderSurname().name,
                             record.getHolderName().getHolderFirstNames().name,
                             record.getFullCardNumber().cardNumber.Number,
                             RowValue.ToDb(record.getCardInsertionTime().GetTimeReal()),
                             record.getVehicleOdometerValueAtInsertion().getOdometerShort());
        }

        private static List<VuCardIWRecord> Load(string sql, bool latestFirst, params object[] values)
        {
            List<VuCardIWRecord> records = new List<VuCardIWRecord>();
            try
            {
                DataTable table = BaseModelData.Database.Query(sql + " ORDER BY CardInsertionTime" + (latestFirst ? " DESC" : string.Empty) + ", RecordID", values);
                foreach (DataRow row in table.Rows)
                {
                    records.Add(new VuCardIWRecord(
                        new HolderName(row["HolderSurname"] as string, row["HolderFirstNames"] as string),
                        new FullCardNumber(row["CardNumber"] as string),
                        new TimeReal(RowValue.Date(row["CardInsertionTime"]) ?? default(DateTime)),
                        new OdometerShort(RowValue.Long(row["OdometerAtInsertion"]))));
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return records;
        }
    }
}
