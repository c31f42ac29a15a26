using System;
using System.Collections.Generic;
using System.Data;
using NLog;
using TachiFoxLib.Models.TachoDrive.InternalData.DataTypes;

namespace TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit
{
    /// <summary>
    /// A vehicle whose vehicle unit is read (table VIN): its identity, alias, period of use and
    /// licence state.
    /// </summary>
    public class VIN : BaseModelData
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private const string SelectColumns = "SELECT VIN_ID, VehicleIdentificationNumber, VehicleRegistrationNumber, VinAlias, BeginDate, EndDate, VinState, IsActive, VinDescription FROM VIN";

        /// <summary>
        /// The state of a vehicle; the values are the stored state and the StateID of the
        /// vehicle lists (2 and above: not in use). Active vehicles count against the licence and
        /// are exempt from the replacement-day limit, which the views and reports also test
        /// under the names Available and Normal. Vehicles beyond the licence are imported
        /// InActive, and the replacement-day budget counts them under the name InService.
        /// </summary>
        public enum StateOfVehicle
        {
            Active = 0,
            Available = Active,
            Normal = Active,
            InActive = 1,
            InService = InActive
        }

        public long ID { get; set; }

        public VehicleRegistrationNumber VehicleRegistrationNumber { get; set; } = new VehicleRegistrationNumber();

        public VehicleIdentificationNumber VehicleIdentificationNumber { get; set; } = new VehicleIdentificationNumber();

        public string Alias { get; set; }

        public bool HasAlias => !string.IsNullOrEmpty(Alias);

        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        public StateOfVehicle State { get; set; }

        /// <summary>
        /// True while the vehicle is in use: its state is Active or InActive (StateID 0 or 1).
        /// Only these are listed by LoadAll(true).
        /// </summary>
        public bool IsActive { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Not stored: the vehicle unit files of this vehicle on the download key.
        /// </summary>
        public List<string> DDDFilenames { get; set; }

        /// <summary>
        /// True for the states of a vehicle in use (StateID 0 and 1).
        /// </summary>
        internal static bool IsActiveState(StateOfVehicle state)
        {
            return (int)state <= (int)StateOfVehicle.InActive;
        }

        public static VIN GetByID(long id)
        {
            return GetByID(id, false);
        }

        /// <summary>
        /// The stored vehicle, or null; with onlyActive only a vehicle in use.
        /// </summary>
        public static VIN GetByID(long id, bool onlyActive)
        {
            List<VIN> vins = Load(SelectColumns + " WHERE VIN_ID = @id" + (onlyActive ? " AND IsActive = 1" : string.Empty), id);
            return vins == null ? null : vins[0];
        }

        public static List<VIN> LoadAll()
        {
            return LoadAll(false);
        }

        /// <summary>
        /// All stored vehicles (with onlyActive the vehicles in use), or null when there is none:
        /// the download-key import treats null as "every vehicle is new" and then applies the
        /// vehicle limit.
        /// </summary>
        public static List<VIN> LoadAll(bool onlyActive)
        {
            return Load(SelectColumns + (onlyActive ? " WHERE IsActive = 1" : string.Empty) + " ORDER BY VIN_ID");
        }

        /// <summary>
        /// The number of stored vehicles in the state (with onlyActive only vehicles in use):
        /// the vehicle limit counts the Active ones.
        /// </summary>
        public static int CountByParam(StateOfVehicle state, bool onlyActive)
        {
            if (!Database.IsValid)
            {
                return 0;
            }

            object count = Database.Scalar("SELECT COUNT(*) FROM VIN WHERE VinState = @state" + (onlyActive ? " AND IsActive = 1" : string.Empty), state);
            return count == null ? 0 : Convert.ToInt32(count);
        }

        /// <summary>
        /// Stores a new vehicle and opens its state history.
        /// </summary>
        public bool Save()
        {
            try
            {
                ID = Database.NextId("VIN", "VIN_ID");
                Database.Execute("INSERT INTO VIN (VIN_ID, VehicleIdentificationNumber, VehicleRegistrationNumber, VinAlias, BeginDate, EndDate, VinState, IsActive, VinDescription) "
                                 + "VALUES (@id, @vin, @regNumber, @alias, @beginDate, @endDate, @state, @isActive, @description)",
                                 ID,
                                 VehicleIdentificationNumber?.VehicleIdentificationNumberValue,
                                 VehicleRegistrationNumber?.vehicleRegNumber,
                                 Alias,
                                 RowValue.ToDb(BeginDate),
                                 RowValue.ToDb(EndDate),
                                 State,
                                 IsActive,
                                 Description);
                VIN_History.Open(ID, State, BeginDate == default(DateTime) ? DateTime.Today : BeginDate.Date);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                ErrorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Stores alias, dates, state and description. A changed state starts a new period of
        /// the state history today, and IsActive follows the state.
        /// </summary>
        public bool Update()
        {
            try
            {
                VIN stored = GetByID(ID);
                IsActive = IsActiveState(State);
                Database.Execute("UPDATE VIN SET VinAlias = @alias, BeginDate = @beginDate, EndDate = @endDate, VinState = @state, IsActive = @isActive, VinDescription = @description WHERE VIN_ID = @id",
                                 Alias,
                                 RowValue.ToDb(BeginDate),
                                 RowValue.ToDb(EndDate),
                                 State,
                                 IsActive,
                                 Description,
                                 ID);
                if (stored != null && stored.State != State)
                {
                    VIN_History.Open(ID, State, DateTime.Today);
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                ErrorMessage = ex.Message;
                return false;
            }
        }

        private static List<VIN> Load(string sql, params object[] values)
        {
            if (!Database.IsValid)
            {
                return null;
            }

            List<VIN> vins = new List<VIN>();
            foreach (DataRow row in Database.Query(sql, values).Rows)
            {
                vins.Add(new VIN
                {
                    ID = RowValue.Long(row["VIN_ID"]),
                    VehicleIdentificationNumber = new VehicleIdentificationNumber { VehicleIdentificationNumberValue = RowValue.Text(row["VehicleIdentificationNumber"]) },
                    VehicleRegistrationNumber = new VehicleRegistrationNumber { vehicleRegNumber = RowValue.Text(row["VehicleRegistrationNumber"]) },
                    Alias = row["VinAlias"] as string,
                    BeginDate = RowValue.Date(row["BeginDate"]) ?? default(DateTime),
                    EndDate = RowValue.Date(row["EndDate"]) ?? default(DateTime),
                    State = (StateOfVehicle)RowValue.Int(row["VinState"]),
                    IsActive = RowValue.Flag(row["IsActive"]),
                    Description = row["VinDescription"] as string
                });
            }

            return vins.Count == 0 ? null : vins;
        }
    }
}
