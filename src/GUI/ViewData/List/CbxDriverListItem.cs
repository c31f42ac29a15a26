/*
 * Holds one driver row of the checkbox list: the name, the card number and the card expiry date
 * with an alert flag, plus the holiday calendar chosen from a combo box list. Each text and flag
 * setter raises PropertyChanged only when the value really changes, so bound views refresh without
 * redundant notifications; the calendar ID setter is the exception.
 */
using System;
using System.Linq;

namespace TachiFox.GUI.ViewData.List
{
    /// <summary>
    /// Helper to set Contextinfo on an CbxListItem
    /// </summary>
    internal class CbxDriverListItem : CbxListItem
    {
        private string _firstName = string.Empty;
        private string _lastName = string.Empty;
        private string _cardNumber = string.Empty;
        private string _cardExpiryDate = string.Empty;

        /// <summary>
        /// Stored apart from CardExpiryDate; setting the date never changes this flag.
        /// </summary>
        private bool _isCardExpiryDateAlert = false; 

        #region Properties

        /// <summary>
        /// ID_GUID sits beside the int ID inherited from the base item; neither is set in this
        /// class.
        /// </summary>
        public Guid ID_GUID { get; set; }

        public string Language { get; set; }

        public string DateOfBirth { get; set; }

        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    OnPropertyChanged("FirstName");
                }
            }
        }

        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    OnPropertyChanged("LastName");
                }
            }
        }

        public string CardNumber
        {
            get
            {
                return _cardNumber;
            }
            set
            {
                if (_cardNumber != value)
                {
                    _cardNumber = value;
                    OnPropertyChanged("CardNumber");
                }
            }
        }

        public string CardExpiryDate
        {
            get
            {
                return _cardExpiryDate;
            }
            set
            {
                if (_cardExpiryDate != value)
                {
                    _cardExpiryDate = value;
                    OnPropertyChanged("CardExpiryDate");
                }
            }
        }

        public bool IsCardExpiryDateAlert
        {
            get
            {
                return _isCardExpiryDateAlert;
            }
            set
            {
                if (_isCardExpiryDateAlert != value)
                {
                    _isCardExpiryDateAlert = value;
                    OnPropertyChanged("IsCardExpiryDateAlert");
                }
            }
        }

        int _holidayCalenderID;
        /// <summary>
        /// Choices for the calendar combo box; HolidayCalenderName looks the current ID up in this
        /// list.
        /// </summary>
        public System.Collections.Generic.List<Status> HolidayCalenders { get; set; }    // only a list for ComboBox 
        public int HolidayCalenderID
        {
            get { return _holidayCalenderID; }
            // Unlike the other setters, this one raises PropertyChanged on every assignment,
            // including one with the same ID, so bindings re-read the value each time.
            set
            {
                if (_holidayCalenderID != value)
                {
                    _holidayCalenderID = value;
                }
                OnPropertyChanged("HolidayCalenderID");
            }
        }

        /// <summary>
        /// The name of the calendar whose ID is HolidayCalenderID; HolidayCalenders must be set.
        /// </summary>
        public string HolidayCalenderName
        {
            // First throws InvalidOperationException when no calendar carries the current ID, for
            // instance while the field still holds its default 0 and the list has no entry with ID
            // 0.
            get { return HolidayCalenders.First(calendar => calendar.ID == _holidayCalenderID).Name; }
        }

        #endregion
    }
}
