/*
 * Formats dates as dd.MM.yyyy for a WPF binding and parses typed text back using several
 * day.month.year spellings. DateTime.MinValue stands for "no date" in both directions, so an unset
 * date shows as an empty box and empty text becomes MinValue.
 */
using System;
using System.Windows.Data;
using System.Globalization;


using TachiFox.Helpers;
using TachiFox.GUI.ViewData;
using TachiFoxLib.Models;
using TachiFoxLib;
using TachiFox.GUI.View.UserControls;
using TachiFox.GUI.View.UserControls.Card;
using TachiFox.GUI.View;


namespace TachiFox.GUI.View.Converter {
    class DateTimeConverter : IValueConverter {

        #region IValueConverter Member

        /// <summary>
        /// ConvertBack tries these formats under the invariant culture; "5.3.24" matches d.M.yy and
        /// yields 5 March 2024.
        /// </summary>
        string[] formats = new string[] { "dd.MM.yyyy", "d.MM.yyyy", "dd.M.yyyy", "d.M.yyyy", "d.M.yy", "dd.MM.yy", "d.MM.yy", "dd.M.yy" };
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            DateTime? dt = value as DateTime?;
            if (dt == null) return "";
            if ((DateTime)dt == DateTime.MinValue) return "";
            else return ((DateTime)dt).ToString("dd.MM.yyyy");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            string dateString = value as string;
            if (string.IsNullOrEmpty(dateString)) return DateTime.MinValue;
            else {
                DateTime dt = DateTime.MinValue;
                // Text that matches none of the formats, such as "2024-03-05", gives MinValue
                // rather than an error.
                if (DateTime.TryParseExact(dateString, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt)) {
                    return dt;
                } else {
                    return DateTime.MinValue;
                }
            }
        }
        #endregion // IValueConverter Members
    }
}
