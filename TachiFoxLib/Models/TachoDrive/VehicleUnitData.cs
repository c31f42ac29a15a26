using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;

namespace TachiFoxLib.Models.TachoDrive
{
    /// <summary>
    /// The data of one vehicle unit file: the vehicle it belongs to and where it came from.
    /// </summary>
    public class VehicleUnitData
    {
        public VIN VIN { get; set; }

        public Info Info { get; set; }
    }

    /// <summary>
    /// Where vehicle unit data came from.
    /// </summary>
    public class Info
    {
        public string source { get; set; }
    }
}
