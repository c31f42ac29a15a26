namespace TachiFoxLib.Models.TachoDrive.InternalData.DataTypes
{
    /// <summary>
    /// The vehicle identification number (VIN, 17 characters).
    /// </summary>
    public class VehicleIdentificationNumber
    {
        public string VehicleIdentificationNumberValue { get; set; } = string.Empty;
    }
}
