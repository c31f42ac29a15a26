namespace TachiFoxLib.Models.TachoDrive.InternalData.DataTypes
{
    /// <summary>
    /// A place entry recorded by a vehicle unit.
    /// </summary>
    public class VuPlaceDailyWorkPeriodRecord
    {
        public VuPlaceDailyWorkPeriodRecord(PlaceRecord placeRecord)
        {
            this.placeRecord = placeRecord;
        }

        public PlaceRecord placeRecord { get; }
    }
}
