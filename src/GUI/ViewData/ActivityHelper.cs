/*
 * Wraps an Activity model as an editable, observable row. Each edited value lives in a local field
 * that is filled lazily from the model, with -1, DateTime.MinValue or TimeSpan.Zero meaning "not
 * loaded yet". Every change notification passes through the OnPropertyChanged override, which
 * compares Comment, TatArt, TatArtID and Zeit with the model and sets HasChanged. The time is
 * edited as text through ZeitString, which moves Zeit when the text parses and is checked against
 * an HH:mm pattern by GetValidationError and IsValid.
 */
using System;
using System.Text.RegularExpressions;
using System.Diagnostics;

using TachiFoxLib;
using TachiFoxLib.Models;


namespace TachiFox.GUI.ViewData {
    public class ActivityHelper : Base {
        #region class properties
        /// <summary>
        /// These are the names IsValid loops over and GetValidationError accepts; any other
        /// property reports no error.
        /// </summary>
        private static readonly string[] ValidatedProperties = {   
            "ZeitString"
        };
        private int _saveStatus = 0;
        private string _saveMessage = string.Empty;
        #endregion

        public bool IsNew { get; set; }

        TimeSpan _delta = TimeSpan.Zero;
        DateTime _zeit = DateTime.MinValue;
        string _comment = string.Empty;
        /// <summary>
        /// -1 is a marker that TatArt's getter replaces with the model's value on first read.
        /// </summary>
        TachiFoxLib.Models.Base.ActivityStatus _tatArt = (TachiFoxLib.Models.Base.ActivityStatus)(-1);
        int _tatArtID = -1;
        string _zeitString = string.Empty;

        TachiFoxLib.Models.Activity _currentActivity;
        bool _hasChanged = false;

        
        
        public ActivityHelper(TachiFoxLib.Models.Activity act) {
            if (act.TatArtID == (int)TachiFoxLib.Models.Base.ActivityStatus.Drive) { //Fahrtzeit
                // Mutates the passed model: for drive activities, a ValidationState with ID 3 is
                // appended to the model's list.
                act.ValidationStates.Add(new TachiFoxLib.Models.ValidationState() { ID = 3, Name = TachiFox.Properties.Resources.CaptionDrive});
            }
            // Must be assigned before Comment below, because the Comment setter runs
            // OnPropertyChanged, which reads CurrentActivity.
            _currentActivity = act;
            // Written to the field, not the property, so the initial text neither reparses into
            // Zeit nor raises a notification.
            this._zeitString = act.Zeit.ToString("HH:mm");
            this.Comment = act.Comment;
        }

        public string SaveMessage {
            get { return _saveMessage; }
            set {
                if (_saveMessage != value) {
                    _saveMessage = value;
                    OnPropertyChanged("SaveMessage");
                }
            }
        }

        public int SaveStatus {
            get { return _saveStatus; }
            set {
                if (_saveStatus != value) {
                    _saveStatus = value;
                    OnPropertyChanged("SaveStatus");
                    
                }
            }
        }
        
        public int TatArtID {
            get {
                // Loaded lazily from the model on first read; setting -1 makes the next read fetch
                // the model's value again.
                if (_tatArtID == -1) {
                    _tatArtID = this._currentActivity.TatArtID;
                }
                return _tatArtID;
            }
            set {
                if (_tatArtID != value) {
                    // The field is updated before TatArt is set. When TatArt's setter writes back
                    // the same number, the inequality check stops the two setters from calling
                    // each other endlessly.
                    _tatArtID = value;
                    //Updating TatArt
                    this.TatArt = (TachiFoxLib.Models.Base.ActivityStatus)value;
                    OnPropertyChanged("TatArtID");
                }
            }
        }

        public TachiFoxLib.Models.Base.ActivityStatus TatArt {
            get {
                if (_tatArt == (TachiFoxLib.Models.Base.ActivityStatus)(-1))
                    _tatArt = this.CurrentActivity.TatArt;
                return _tatArt;
            }
            set {
                if (_tatArt != value) {
                    _tatArt = value;
                    //Updating TatArtID
                    this.TatArtID = (int)value;
                    OnPropertyChanged("TatArt");
                }
            }
        }

        public string Comment {
            get { return _comment; }
            set {
                if (_comment != value) {
                    _comment = value;
                    OnPropertyChanged("Comment");
                }
            }
        }

        public DateTime Zeit {
            get {
                // Assigning MinValue does not stick, because the next read returns the model's
                // time again. Delta behaves the same way with TimeSpan.Zero.
                if (_zeit == DateTime.MinValue)
                    _zeit = this.CurrentActivity.Zeit;
                return _zeit;
            }
            set {
                if (_zeit != value) {
                    _zeit = value;
                    OnPropertyChanged("Zeit");
                }
            }
        }

        public TimeSpan Delta {
            get {
                if (_delta == TimeSpan.Zero)
                    _delta = this.CurrentActivity.Delta;
                return _delta;
            }
            set {
                if (_delta != value) {
                    _delta = value;
                    OnPropertyChanged("Delta");
                }
            }
        }

        public string DeltaString {
            get {
                return this.Delta.ToString24TimeFormat();
            }
        }

        public Activity CurrentActivity {
            get { return _currentActivity; }
        }

        public bool HasChanged {
            // A new helper reports a change whatever the compared values say.
            get { return _hasChanged || this.IsNew; }
            set { _hasChanged = value; }
        }

        public bool IsNotDriveTime { //Spezielle Property für andere Farbdarstellung
            get {
                if (this.CurrentActivity != null) {
                    if (this.CurrentActivity.TatArtID != (int)TachiFoxLib.Models.Base.ActivityStatus.Drive) {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsTimeEditable { //Editierbarkeit der Zeit
            get {
                if (this.CurrentActivity == null) return false;
                // Editable only when CopyState is 2 and the time is not exactly midnight; for
                // example, 08:30 qualifies and 00:00 does not.
                return (this.CurrentActivity.CopyState == 2 && this.CurrentActivity.Zeit != this.CurrentActivity.Zeit.Date); //Keine Tagestatus übergeordneten Aktivität
            }
        }

        protected override void OnPropertyChanged(string propertyName) {
            // Notifications for HasChanged and SaveStatus leave the flag alone. Every other
            // notification, including SaveMessage and Delta, re-runs the comparison, and its
            // getters also trigger the lazy loads. Delta is not among the compared values.
            if (propertyName != "HasChanged" && propertyName != "SaveStatus") {
                if (this.Comment != this.CurrentActivity.Comment) this.HasChanged = true;
                else if (this.TatArt != this.CurrentActivity.TatArt) this.HasChanged = true;
                else if (this.TatArtID != this.CurrentActivity.TatArtID) this.HasChanged = true;
                else if (this.Zeit != this.CurrentActivity.Zeit) this.HasChanged = true;
                else this.HasChanged = false;
            }
            // The flag is settled before base raises the event, so any handler reads an up-to-date
            // HasChanged.
            base.OnPropertyChanged(propertyName);
        }
        #region Validation
        public string ZeitString {
            get { return _zeitString; }
            set {
                if (_zeitString != value) {
                    _zeitString = value;
                    TimeSpan ts;
                    // Text that does not parse as a time of day (a bare number parses as days)
                    // leaves Zeit unchanged, while ZeitString keeps the text for validation to
                    // report.
                    if (TimeSpan.TryParse(value, out ts) && ts >= TimeSpan.Zero && ts < TimeSpan.FromDays(1)) {
                        // Example: with Zeit at 09:00 on some day and the text "14:30", the day is
                        // kept and Zeit becomes 14:30 on that day.
                        DateTime dtNew = this.Zeit;
                        dtNew = dtNew.Date; //Datum behalten
                        this.Zeit = dtNew.Add(ts);
                    }
                    OnPropertyChanged("ZeitString");
                }
            }
        }

        public bool IsValid {
            get {
                foreach (string property in ValidatedProperties) {
                    // Stops at the first failing property. Each check also overwrites ErrorMessage
                    // as a side effect of GetValidationError.
                    if (GetValidationError(property) != null)
                        return false;
                }
                return true;
            }
        }

        public override string GetValidationError(string propertyName) {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0) //Wenn keine zu validierende Eigenschaft
                return null;
            string error = null;
            switch (propertyName) {
                case "ZeitString":
                    error = this.ValidateHoursMinutesString(this.ZeitString);
                    break;
                default:
                    // Reachable only if ValidatedProperties gains a name with no matching case
                    // here.
                    Debug.Fail("Unerwartete SpecialDay-Eigenschaft soll validiert werden: " + propertyName);
                    break;
            }
            // Set on every validated call, so a passing check clears an earlier message to null.
            this.ErrorMessage = error;
            return error;
        }

        private string ValidateHoursMinutesString(string value) {
            // The whole text must be the time.
            string patternHoursMinutes = @"^([0-1]\d|2[0-3]):([0-5]\d)$";
            // "09:05" and "23:59" pass; "9:05", "24:00" and an empty string return the message.
            if (string.IsNullOrEmpty(value)
                || !Regex.IsMatch(value, patternHoursMinutes, RegexOptions.IgnoreCase)) {
                return "Zeit ist nicht korrekt";
            }
            return null;
        }
        #endregion

	}
}
