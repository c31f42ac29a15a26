using System;

namespace TachiFoxLib.Models.TachoDrive.InternalData.DataTypes
{
    /// <summary>
    /// A place entry of a daily work period: when it was made and the odometer at that time.
    /// </summary>
    public class PlaceRecord
    {
        private readonly TimeReal _entryTime;
        private readonly long _vehicleOdometerValue;

        public PlaceRecord(TimeReal entryTime, long vehicleOdometerValue)
        {
            _entryTime = entryTime ?? new TimeReal(default(DateTime));
            _vehicleOdometerValue = vehicleOdometerValue;
        }

        public TimeReal getEntryTime()
        {
            return _entryTime;
        }

        public long getVehicleOdometerValue()
        {
            return _vehicleOdometerValue;
        }
    }
}
