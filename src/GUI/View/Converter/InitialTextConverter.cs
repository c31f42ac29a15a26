/*
 * Shows a non-empty HolidayYearList as its ToString text, with "Hallo" as the fallback, and builds
 * a new list back from comma-separated text.
 */
using System;
using System.Linq;
using System.Windows.Data;

using TachiFoxLib.Models.Content.HolidayModel;


namespace TachiFox.GUI.View.Converter {
	[ValueConversion(typeof(object), typeof(string))]
    public class InitialTextConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (value is HolidayYearList) {
                HolidayYearList list = (HolidayYearList)value;
                if (list != null && list.Count() > 0) {
                    return list.ToString();
                }
            }

            // Reached for null, for any other value type and for an empty list.
            return "Hallo";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            var ret = new HolidayYearList();
            string s = value as string;
            if (!string.IsNullOrEmpty(s)) {
                HolidayYear item = null;
                // One active HolidayYear is added per comma-separated segment, so "2023,2024"
                // gives two entries; null or empty text gives an empty list.
                foreach (string y in s.Split(',')) {
                    item = new HolidayYear();
                    item.IsActive = true;
                    ret.Add(item);
                }
            }

            return ret;
        }
    }
}
