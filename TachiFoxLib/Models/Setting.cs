using System;
using System.Collections.Generic;
using System.Data;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// One stored setting: a key and its value, with the range the settings view allows.
    /// </summary>
    public class Setting : BaseModelData
    {
        /// <summary>
        /// Values in force while a setting has no row of its own.
        /// </summary>
        public static readonly IDictionary<string, string> Defaults = new Dictionary<string, string>
        {
            { "Language", "1" },
            { "TimeModel", "0" },
            { "RapportTime", "0" },
            { "TachographDownloadWarning", "90" },
            { "CompanyCardExpiryWarning", "30" },
            { "CompanyCardReadoutWarning", "21" },
            { "DriverCardReadoutWarning", "21" },
            { "DriverCardExpiryWarning", "30" },
            { "FullTimeWorkHours", "8.5" }
        };

        private string _value;

        public string Key { get; set; }

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                OnPropertyChanged(nameof(Value));
                OnPropertyChanged(nameof(IsValid));
            }
        }

        public string ValueMin { get; set; }

        public string ValueMax { get; set; }

        /// <summary>
        /// A whole number within ValueMin..ValueMax where a range is given.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (string.IsNullOrEmpty(ValueMin) && string.IsNullOrEmpty(ValueMax))
                {
                    return Value != null;
                }

                return int.TryParse(Value, out int value)
                       && (string.IsNullOrEmpty(ValueMin) || value >= int.Parse(ValueMin))
                       && (string.IsNullOrEmpty(ValueMax) || value <= int.Parse(ValueMax));
            }
        }

        /// <summary>
        /// Every setting: the stored rows over the defaults.
        /// </summary>
        public static List<Setting> LoadAll()
        {
            Dictionary<string, string> values = new Dictionary<string, string>(Defaults);
            if (!Database.IsValid)
            {
                return ToSettings(values);
            }

            foreach (DataRow row in Database.Query("SELECT SettingKey, SettingValue FROM Settings").Rows)
            {
                values[(string)row["SettingKey"]] = row["SettingValue"] as string;
            }

            return ToSettings(values);
        }

        /// <summary>
        /// A stored value, else its default; the defaults alone while there is no database (before
        /// the user storage path is chosen).
        /// </summary>
        public static string LoadValue(string key)
        {
            object value = Database.IsValid ? Database.Scalar("SELECT SettingValue FROM Settings WHERE SettingKey = @key", key) : null;
            if (value != null)
            {
                return (string)value;
            }

            return Defaults.TryGetValue(key, out string defaultValue) ? defaultValue : null;
        }

        public bool Save()
        {
            if (Database.Execute("UPDATE Settings SET SettingValue = @value WHERE SettingKey = @key", Value, Key) == 0)
            {
                Database.Execute("INSERT INTO Settings (SettingKey, SettingValue) VALUES (@key, @value)", Key, Value);
            }

            return true;
        }

        private static List<Setting> ToSettings(Dictionary<string, string> values)
        {
            List<Setting> settings = new List<Setting>();
            foreach (KeyValuePair<string, string> value in values)
            {
                settings.Add(new Setting { Key = value.Key, _value = value.Value });
            }

            return settings;
        }
    }
}
