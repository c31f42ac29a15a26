using System.Collections.Generic;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// A list of drivers.
    /// </summary>
    public class UserCollection : List<User>
    {
    }
}
