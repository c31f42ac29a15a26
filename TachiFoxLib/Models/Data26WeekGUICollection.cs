using System.Collections.Generic;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// A list of weeks of the 26-week history.
    /// </summary>
    public class Data26WeekGUICollection : List<Data26WeekGUI>
    {
    }
}
