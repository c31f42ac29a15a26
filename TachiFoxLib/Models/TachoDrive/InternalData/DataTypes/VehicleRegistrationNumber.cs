namespace TachiFoxLib.Models.TachoDrive.InternalData.DataTypes
{
    /// <summary>
    /// The registration number (plate) of a vehicle.
    /// </summary>
    public class VehicleRegistrationNumber
    {
        public string vehicleRegNumber { get; set; } = string.Empty;
    }
}
