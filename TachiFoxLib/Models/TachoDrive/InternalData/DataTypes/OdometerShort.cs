/*
 * Holds one odometer reading. Values read from a vehicle unit file come from three bytes, so they
 * lie between 0 and 16777215.
 */
namespace TachiFoxLib.Models.TachoDrive.InternalData.DataTypes
{
    /// <summary>
    /// An odometer reading in km.
    /// </summary>
    public class OdometerShort
    {
        private readonly long _odometer;

        public OdometerShort(long odometer)
        {
            _odometer = odometer;
        }

        public long getOdometerShort()
        {
            return _odometer;
        }
    }
}
