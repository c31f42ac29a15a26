using System.Collections.Generic;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// The vehicles a driver used.
    /// </summary>
    public class VehicleCollection : List<Vehicle>
    {
    }
}
