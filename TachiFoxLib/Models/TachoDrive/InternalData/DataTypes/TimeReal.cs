using System;

namespace TachiFoxLib.Models.TachoDrive.InternalData.DataTypes
{
    /// <summary>
    /// A point in time as the tachograph records it (UTC).
    /// </summary>
    public class TimeReal
    {
        private readonly DateTime _time;

        public TimeReal(DateTime time)
        {
            _time = time;
        }

        public DateTime GetTimeReal()
        {
            return _time;
        }
    }
}
