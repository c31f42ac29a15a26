// Stand-in for the outside vhCalendar assembly (no registry serves it): DateRangeHelper, one
// entry of a calendar's highlighted dates.

using System;

namespace vhCalendar
{
    /// <summary>A range of whole days, Start to End inclusive.</summary>
    public class DateRangeHelper
    {
        /// <summary>The single day of <paramref name="date"/>: Start and End are its midnight.</summary>
        public DateRangeHelper(DateTime date)
        {
            Start = date.Date;
            End = date.Date;
        }

        public DateTime Start { get; }

        public DateTime End { get; }
    }
}
