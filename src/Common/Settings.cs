/*
 * Holds the program's integer settings as key/value rows through Setting. The constructor loads
 * seven values into properties, and Save writes those same seven back under the same keys, so a
 * new instance that is changed and saved keeps the other stored values. Language is handled apart
 * from the instance: it reads or writes its own row on each access. Read and Write are the only
 * places where stored text and ints are converted.
 */
using System;
using System.Collections.Generic;
using TachiFoxLib.Models;

namespace TachiFox.Common
{
    /// <summary>
    /// The program's settings, stored as key/value rows. A new instance holds the stored
    /// values, so saving it keeps what it did not change.
    /// </summary>
    public class Settings
    {
        public enum LanguageType
        {
            DE = 1,
            FR = 2
        }

        public Settings()
        {
            // The keys come from nameof, so renaming a property changes its stored key and leaves
            // its saved value unread.
            TimeModel = Read(nameof(TimeModel));
            RapportTime = Read(nameof(RapportTime));
            TachographDownloadWarning = Read(nameof(TachographDownloadWarning));
            CompanyCardExpiryWarning = Read(nameof(CompanyCardExpiryWarning));
            CompanyCardReadoutWarning = Read(nameof(CompanyCardReadoutWarning));
            DriverCardReadoutWarning = Read(nameof(DriverCardReadoutWarning));
            DriverCardExpiryWarning = Read(nameof(DriverCardExpiryWarning));
        }

        /// <summary>
        /// 1 German, 2 French.
        /// </summary>
        public static int Language
        {
            // Nothing is cached, so each get reads the stored row; Save never writes Language.
            get => Read(nameof(Language));
            set => Write(nameof(Language), value);
        }

        public int TimeModel { get; set; }

        public int RapportTime { get; set; }

        /// <summary>
        /// The warning periods, in days.
        /// </summary>
        public int TachographDownloadWarning { get; set; }

        public int CompanyCardExpiryWarning { get; set; }

        public int CompanyCardReadoutWarning { get; set; }

        public int DriverCardReadoutWarning { get; set; }

        public int DriverCardExpiryWarning { get; set; }

        public void Save()
        {
            Write(nameof(TimeModel), TimeModel);
            Write(nameof(RapportTime), RapportTime);
            Write(nameof(TachographDownloadWarning), TachographDownloadWarning);
            Write(nameof(CompanyCardExpiryWarning), CompanyCardExpiryWarning);
            Write(nameof(CompanyCardReadoutWarning), CompanyCardReadoutWarning);
            Write(nameof(DriverCardReadoutWarning), DriverCardReadoutWarning);
            Write(nameof(DriverCardExpiryWarning), DriverCardExpiryWarning);
        }

        public static List<Setting> LoadSetting()
        {
            return Setting.LoadAll();
        }

        public static void SaveSetting(Setting setting)
        {
            setting.Save();
        }

        private static int Read(string key)
        {
            // Convert.ToInt32 turns a null into 0, and stored text that is no integer makes it
            // throw a FormatException.
            return Convert.ToInt32(Setting.LoadValue(key));
        }

        private static void Write(string key, int value)
        {
            // A new row is built for each write instead of loading the stored one; its Value is
            // the int's text, e.g. "30" for a 30-day warning.
            new Setting { Key = key, Value = value.ToString() }.Save();
        }
    }
}
