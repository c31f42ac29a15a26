namespace TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit
{
    /// <summary>
    /// Vehicle states under the names the export dialogs test them with.
    /// </summary>
    public static class VehicleUnitStatus
    {
        /// <summary>
        /// A licensed (Active) vehicle: the replacement-day limit does not apply to it.
        /// </summary>
        public const VIN.StateOfVehicle OnlyActive = VIN.StateOfVehicle.Active;
    }
}
