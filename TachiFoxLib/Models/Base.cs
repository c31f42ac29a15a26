using System.ComponentModel;

namespace TachiFoxLib.Models
{
    /// <summary>
    /// Base of the models and view data: change notification, validation for bindings, and the
    /// types and formats that the whole program shares (callers write Base.X or import them with
    /// using static).
    /// </summary>
    public class Base : INotifyPropertyChanged, IDataErrorInfo
    {
        public const string ShortDatePattern = "dd.MM.yyyy";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The last validation message (null when valid).
        /// </summary>
        public string ErrorMessage { get; set; }

        public virtual string Error => ErrorMessage;

        public virtual string this[string propertyName] => GetValidationError(propertyName);

        /// <summary>
        /// The message for an invalid property, null when it is valid; subclasses validate.
        /// </summary>
        public virtual string GetValidationError(string propertyName)
        {
            return null;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// True when a required text is null, empty or only white space.
        /// </summary>
        public static bool IsStringMissing(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// The program's languages; the values are the stored language setting.
        /// </summary>
        public enum Language
        {
            German = 1,
            French = 2
        }

        /// <summary>
        /// How times are shown: as recorded (UTC) or in local time. The values are the stored
        /// report time setting.
        /// </summary>
        public enum ReportTime
        {
            UTC = 0,
            Utc = UTC,
            Normal = UTC,
            Local = 1,
            MEZ = Local
        }

        /// <summary>
        /// Activity types; the first four are the tachograph's own codes, under their English
        /// and German names (Ruhe, Bereitschaft, Arbeit, Lenken are the bar chart's words).
        /// </summary>
        public enum ActivityStatus
        {
            Rest = 0,
            Ruhezeit = Rest,
            Ruhe = Rest,
            StandBy = 1,
            Bereitschaft = StandBy,
            Work = 2,
            Aktiv = Work,
            Arbeit = Work,
            Drive = 3,
            Fahren = Drive,
            Lenken = Drive,
            DrivePause = 4,
            Tat = 5,
            PeriodWithUnknownStatus = 6,
            AvailableWithActivity = 7,
            AvailableWithoutActivity = 8,
            Approved = 9,
            All = 10,
            ALL = All
        }

        /// <summary>
        /// What storing one card reading did.
        /// </summary>
        public class SaveResult
        {
            public bool IsEntryExist { get; set; }

            public string ImportDate { get; set; }

            public int NbrWorkingDayStored { get; set; }

            public int NbrWorkingDayNotStored { get; set; }

            public int NbrActivityStored { get; set; }

            public int NbrActivityNotStored { get; set; }
        }
    }
}
