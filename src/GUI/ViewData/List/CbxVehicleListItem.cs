/*
 * A vehicle row of the checkbox list: registration, identification number, alias, company and
 * latest odometer reading, plus the names of the DDD files to read for it. The item listens to its
 * own PropertyChanged to keep the inherited date range ordered. Moving the start past the end, or
 * the end before the start, snaps the moved date onto the other one.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Collections.Generic;
using System.Globalization;

namespace TachiFox.GUI.ViewData.List
{
    /// <summary>
    /// Helper to set Contextinfo on an CbxListItem
    /// </summary>
    internal class CbxVehicleListItem : CbxListItem
    {
       
        private long _latestOdoMeterValue;
        private string _companyName = null;
        private string _registrationNumber = string.Empty;
        private string _identificationNumber = string.Empty;
        private string _alias = string.Empty;

        #region Constructor
        public CbxVehicleListItem()
        {
            // Subscribing to its own event makes every date change pass through the validation
            // handler below.
            this.PropertyChanged += CbxVehicleListItem_PropertyChanged;
        }

        #endregion

        #region Properties

   
        public long LastOdometerValue
        {
            get
            {
                return _latestOdoMeterValue;
            }
            set
            {
                if (_latestOdoMeterValue != value)
                {
                    _latestOdoMeterValue = value;
                    OnPropertyChanged("LastOdometerValue");
                    // LastOdometerString has no field of its own, so its change is raised here
                    // together with the value it formats.
                    OnPropertyChanged("LastOdometerString");
                }
            }
            
        }

        public string LastOdometerString
        {
            get
            {
                // Formats with Swiss German grouping regardless of the UI culture. The custom
                // format '0,0' keeps at least two digits, so 1234567 gets thousands separators and
                // 5 becomes '05'.
                return String.Format(new CultureInfo("de-CH"), "{0:0,0}", _latestOdoMeterValue);
            }
        }

        public string CompanyName
        {
            get
            {
                return _companyName;
            }
            set
            {
                if (_companyName != value)
                {
                    _companyName = value;
                    OnPropertyChanged("CompanyName");
                }
            }
        }

        public string RegistrationNumber
        {
            get
            {
                return _registrationNumber;
            }
            set
            {
                if (_registrationNumber != value)
                {
                     _registrationNumber = value;
                    OnPropertyChanged("RegistrationNumber");
                }
            }
        }

        public string IdentificationNumber
        {
            get
            {
                return _identificationNumber;
            }
            set
            {
                if (_identificationNumber == value) return;
                _identificationNumber = value;
                OnPropertyChanged("IdentificationNumber");
            }
        }

        public string Alias
        {
            get
            {
                return _alias;
            }
            set
            {
                if (_alias != value)
                {
                    _alias = value;
                    OnPropertyChanged("Alias");
                }
            }
        }

        /// <summary>
        /// Hilft beim Lesen mit dem Tool.
        /// </summary>
        public List<string> DDDFilenames { get; set; }


        #endregion

        #region Handler

        private void CbxVehicleListItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedStartDate")
            {
                ValidateSelectedStartDate();
            }
            else if (e.PropertyName == "SelectedEndDate")
            {
                ValidateSelectedEndDate();
            }
        }
        #endregion

        #region Methods
        private void ValidateSelectedStartDate()
        {
            // Example: with the end on the 5th, setting the start to the 12th resets the start to
            // the 5th. That assignment raises SelectedStartDate again, the test now fails, and the
            // recursion stops.
            if (SelectedStartDate > SelectedEndDate)
            {
                SelectedStartDate = SelectedEndDate;
            }
        }

        private void ValidateSelectedEndDate()
        {
            // Mirror case: an end set before the start is lifted to the start, so the range can
            // shrink to one instant but never invert.
            if (SelectedEndDate < SelectedStartDate)
            {
                SelectedEndDate = SelectedStartDate;
            }
        }
        #endregion
    }
}
