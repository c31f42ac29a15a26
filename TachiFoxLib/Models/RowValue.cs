using System;
using System.Globalization;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// Reads column values the same way from Jet and SQLite (Jet gives Int32 where SQLite gives
    /// Int64), and writes the dates Jet cannot hold as NULL.
    /// </summary>
    internal static class RowValue
    {
        public static long Long(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt64(value);
        }

        public static int Int(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        public static bool Flag(object value)
        {
            return Long(value) != 0;
        }

        public static string Text(object value)
        {
            return value == null || value == DBNull.Value ? string.Empty : Convert.ToString(value);
        }

        public static DateTime? Date(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return null;
            }

            return value is DateTime date ? date : DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A stored date, default(DateTime) where there is none.
        /// </summary>
        public static DateTime DateOrDefault(object value)
        {
            return Date(value) ?? default(DateTime);
        }

        /// <summary>
        /// A date for a parameter: default(DateTime) (no date) becomes NULL, as Jet holds no year 1.
        /// </summary>
        public static object ToDb(DateTime date)
        {
            return date == default(DateTime) ? null : (object)date;
        }

        public static object ToDb(DateTime? date)
        {
            return date.HasValue ? ToDb(date.Value) : null;
        }
    }
}
