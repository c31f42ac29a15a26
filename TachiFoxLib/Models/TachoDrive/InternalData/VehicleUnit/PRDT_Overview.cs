using System;
using System.Data;
using NLog;

namespace TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit
{
    /// <summary>
    /// The overview of one download of a vehicle unit (table PRDT_Overview): when it was
    /// downloaded and the company that holds the unit.
    /// </summary>
    public class PRDT_Overview : BaseModelData
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public long ID { get; set; }

        public long VinID { get; set; }

        public DateTime DownloadTime { get; set; }

        public string CompanyName { get; set; }

        /// <summary>
        /// The company of the vehicle's newest download (latest) or of its first one; an empty
        /// string when none is stored.
        /// </summary>
        public static string GetCompanyName(long vinID, bool latest)
        {
            try
            {
                if (!Database.IsValid)
                {
                    return string.Empty;
                }

                DataTable table = Database.Query("SELECT CompanyName FROM PRDT_Overview WHERE VIN_ID = @vinID ORDER BY DownloadTime" + (latest ? " DESC" : string.Empty) + ", OverviewID" + (latest ? " DESC" : string.Empty), vinID);
                return table.Rows.Count == 0 ? string.Empty : RowValue.Text(table.Rows[0]["CompanyName"]).Trim();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Stores the overview of a download.
        /// </summary>
        public bool Save()
        {
            try
            {
                ID = Database.NextId("PRDT_Overview", "OverviewID");
                Database.Execute("INSERT INTO PRDT_Overview (OverviewID, VIN_ID, DownloadTime, CompanyName) VALUES (@id, @vinID, @downloadTime, @companyName)",
                                 ID,
                                 VinID,
                                 RowValue.ToDb(DownloadTime),
                                 CompanyName);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }
    }
}
