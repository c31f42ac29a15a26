/*
 * Base for the rows of the checkbox lists. It carries the selection, enabled, read-only and
 * edit-mode flags, the last activity and last media reading texts with their alert flags, a date
 * range with enable flags for its two pickers, and a status. Every setter except those of StateID
 * and StateOrginID raises PropertyChanged only on a real change. States builds its combo box
 * choices from resource strings each time it is read, picking the edit lists while IsEditMode is
 * true, and StateName resolves StateID against them.
 */
using System;
using TachiFoxLib.Models;
using System.Collections.Generic;
using TachiFox.Properties.Resx.TFPro;
using System.Windows.Controls;

namespace TachiFox.GUI.ViewData.List
{
    /// <summary>
    /// Helper to set Contextinfo on an CbxListItem in gui checkboxlist
    /// </summary>
    internal abstract class CbxListItem : BaseModelData
    {
        private static DataGridContextHelper dc = new DataGridContextHelper();
 
        private bool _isEnabled = true;
        /// <summary>
        /// Starts as empty text rather than null.
        /// </summary>
        private string _lastActivity = "";
        private string _lastMediaReading = string.Empty;

        private bool _isDatePickerFromDateEnabled = true;
        private bool _isDatePickerToDateEnabled = true;
        /// <summary>
        /// Both dates are taken at construction time, start first, so a new item begins with a
        /// range of about zero length.
        /// </summary>
        private DateTime _selectedStartDate = DateTime.Now;
        private DateTime _selectedEndDate = DateTime.Now;
 
        private bool _isLastMediaReadingAlert = false;
        private bool _isLastActivityAlert = false;
        private int _orginStateID = -1;             // beim Edit-Modus --> bearbeiten von Status alter Status
        private bool _isReadOnly = false;
        private bool _isSelected = false;

        private bool _isEditMode = false;
        /// <summary>
        /// One list instance is reused: each read of States clears and refills it, so any holder of
        /// an earlier result sees the new contents.
        /// </summary>
        private List<Status> _states = null;        //only a list for combobox with empty item
        private int _stateID = -1;                  // default -1 if unknown....else -->  for every vehicle --> new Driver or new Vehicle


        #region Properties    

        /// <summary>
        /// Plain int key with no change notification.
        /// </summary>
        public int ID { get; set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            // Notifies only on a real change; every other flag below follows this pattern.
            set { if (_isEnabled != value) 
                  {
                     _isEnabled = value;
                     OnPropertyChanged("IsEnabled");
                  }
            }
        }

        public string LastActivity
        {
            get
            {
                return _lastActivity;
            }
            set
            {
                if (_lastActivity != value)
                {
                    _lastActivity = value;
                    OnPropertyChanged("LastActivity");                   
                }
            }
        }

        public string LastMediaReading
        {
            get
            {
                return _lastMediaReading;
            }
            set
            {
                if (_lastMediaReading != value)
                {
                    _lastMediaReading = value;
                     OnPropertyChanged("LastMediaReading");
                }
            }
        }

        public bool IsLastMediaReadingAlert
        {
            get
            {
                return _isLastMediaReadingAlert;
            }
            set
            {
                if (_isLastMediaReadingAlert != value)
                {
                    _isLastMediaReadingAlert = value;
                    OnPropertyChanged("IsLastMediaReadingAlert");
                }
            }
        }

        public bool IsLastActivityAlert
        {
            get
            {
                return _isLastActivityAlert;
            }
            set
            {
                if (_isLastActivityAlert != value)
                {
                    _isLastActivityAlert = value;
                    OnPropertyChanged("IsLastActivityAlert");
                }
            }
        }

        public bool IsDatePickerFromDateEnabled
        {
            get
            {
                return _isDatePickerFromDateEnabled;
            }
            set
            {
                if (_isDatePickerFromDateEnabled != value)
                {
                    _isDatePickerFromDateEnabled = value;
                    OnPropertyChanged("IsDatePickerFromDateEnabled");
                }
            }
        }

        public bool IsDatePickerToDateEnabled
        {
            get
            {
                return _isDatePickerToDateEnabled;
            }
            set
            {
                if (_isDatePickerToDateEnabled != value)
                {
                    _isDatePickerToDateEnabled = value;
                    OnPropertyChanged("IsDatePickerToDateEnabled");
                }
            }
        }

    
        public bool IsReadOnly
        {
            get
            {
                return _isReadOnly;
            }
            set
            {
                if (_isReadOnly != value)
                {
                    _isReadOnly = value;
                    OnPropertyChanged("IsReadOnly");
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                 }
            }
        }

        /// <summary>
        /// Switching this flag changes which resource lists the next States read uses; it does not
        /// raise a change for States itself.
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                return _isEditMode;
            }
            set
            {
                if (_isEditMode != value)
                {
                    _isEditMode = value;
                    OnPropertyChanged("IsEditMode");
                }
            }
        }

        /// <summary>
        /// Nothing here keeps SelectedStartDate before SelectedEndDate; only the vehicle item
        /// clamps them.
        /// </summary>
        public DateTime SelectedStartDate
        {
            get
            {
                return _selectedStartDate;
            }
            set
            {
                if (_selectedStartDate != value)
                {
                    _selectedStartDate = value;
                    OnPropertyChanged("SelectedStartDate");
                }
            }
        }

        public DateTime SelectedEndDate
        {
            get
            {
                return _selectedEndDate;
            }
            set
            {
                if (_selectedEndDate != value)
                {
                    _selectedEndDate = value;
                    OnPropertyChanged("SelectedEndDate");
                }
            }
        }
         
        /// <summary>
        /// No setter: the list is derived wholly from resources and IsEditMode.
        /// </summary>
        public List<Status> States
        {
           get
            {
                // Names and their IDs come from two parallel ';'-separated resource strings and
                // are paired by position, so both lists must have the same number of entries in
                // the same order.
                string[] keys = TFProUIStrings.DriverStatusSelectionList.Split(new Char[] { ';' });
                string[] keyIndizes = TFProUIStrings.DriverStatusSelectionListIdx.Split(new Char[] { ';' });

                // The edit lists replace the default ones while IsEditMode is true; the defaults
                // are still split first and then discarded.
                if (IsEditMode == true)
                {
                    keys = TFProUIStrings.DriverStatusEditSelectionList.Split(new Char[] { ';' });
                    keyIndizes = TFProUIStrings.DriverStatusEditSelectionListIdx.Split(new Char[] { ';' });
                }
                   

                if (_states == null)
                {
                    _states = new List<Status>();
                }
                else
                {
                    _states.Clear();
                }

                // Example: names 'a;b' with IDs '3;7' give Status(3, 'a') and Status(7, 'b'). A
                // missing ID entry throws IndexOutOfRangeException, and an ID that is not a number
                // throws FormatException from Convert.ToInt16; an extra ID entry is ignored.
                for (int i = 0; i < keys.Length; i++)
                {
                    _states.Add(new Status() { ID = Convert.ToInt16(keyIndizes[i]), Name = keys[i] });
                }

                return _states;
            }
        }

        public int StateID
        {
            get { return _stateID; }
            set
            {
                if (_stateID != value)
                {
                    _stateID = value;
                }
                // Raised on every assignment, even when the ID did not change.
                OnPropertyChanged("StateID");
            }
        }

        /// <summary>
        /// The name of the state with this StateID; null for the default -1.
        /// </summary>
        public string StateName
        {
            // Rebuilds States on each read. Find returns null when no entry has this ID, and ?.
            // turns that into a null name.
            get { return States.Find(s => s.ID == _stateID)?.Name; }
        }

        /// <summary>
        /// The setter notifies on every assignment, like StateID's; nothing in this class compares
        /// it with StateID.
        /// </summary>
        public int StateOrginID
        {
            get { return _orginStateID; }
            set
            {
                if (_orginStateID != value)
                {
                    _orginStateID = value;
                }
                OnPropertyChanged("StateOrginID");
            }
        }

        #endregion
    }
}
