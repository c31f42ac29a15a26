/*
 * Edits a vehicle's state, alias and end date under a licence limit. Create loads the stored VIN
 * for the list item and records the number of licensed vehicles, the maximum, and whether the item
 * was in state 0 when opened. IsSaveable, used by both CanSave and Save, accepts any change unless
 * it moves the vehicle into state 0 while the licensed count has reached the maximum and the
 * vehicle was not in state 0 at opening; it also sets ShowWarning for that case. Save writes the
 * three values to the stored vehicle and closes the screen either way.
 */
using System.Collections.Generic;
using TachiFox.Common;
using TachiFox.GUI.ViewData.List;
using TachiFox.Properties;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;
using TachiFox.Properties.Resx.TFPro;
using System.Windows.Media.Imaging;
using TachiFoxLib;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData
{
    /// <summary>
    /// UserControlDataContext: TachiFox.GUI.ViewData.List.CbxVehicleListItem
    /// </summary>
    class VehicleEditViewData : BaseManageViewData
    {
        private VIN _originalVehicle;
        private int _nbOfLicencedVehicles = 0;
        private int _maxLicences = 0;

        /// <summary>
        /// Being in state 0 at opening exempts the vehicle from the licence check.
        /// </summary>
        private bool _isRootState = false;
        private bool _showWarning = false;

        internal static VehicleEditViewData Create(string displayName, object userControlDataContext , int nbOfLicencedVehicles , int maxLicences)
        {
            return new VehicleEditViewData()
            {
                DisplayName = displayName,
                UserControlDataContext = userControlDataContext,
                _originalVehicle = VIN.GetByID(((CbxVehicleListItem)userControlDataContext).ID, false),
                _nbOfLicencedVehicles = nbOfLicencedVehicles,
                _maxLicences = maxLicences,
                _isRootState = ((CbxVehicleListItem)userControlDataContext).StateID == 0
            };
        }

        /// <summary>
        /// E.g. 4 licensed of 5 gives true, 5 of 5 gives false.
        /// </summary>
        private bool IsNotExceedingMaxVehicles()
        {
            return _nbOfLicencedVehicles < _maxLicences;
        }

        private string _toolTip = string.Empty;

        public BitmapImage ImageWarning
        {
            get
            {
                return TachiFoxLib.CustomExtensions.ToBitmapImage(TachiFox.Properties.Resources.Warning_icon);
            }
        }

        public bool ShowWarning
        {
            get
            {
                return _showWarning;
            }

            set
            {
                if (_showWarning != value)
                {
                    _showWarning = value;
                    OnPropertyChanged("ShowWarning");
                }
            }
        }


        public string ToolTip
        {
            get
            {
                // Filled in at each read with the licensed count and the maximum.
                _toolTip = string.Format(TFProUIStrings.LicenceInfo_MaxVehicleSelected,_nbOfLicencedVehicles,_maxLicences);
                return _toolTip;
            }
        }

        public override void Cancel()
        {
            OnRequestClose();
        }

        public override bool CanSave
        {
            get
            {
                return IsSaveable();
            }
        }

        /// <summary>
        /// Example: 5 of 5 licences used and the state changed from 2 to 0 on a vehicle opened in
        /// state 2, so the warning shows and saving is refused; changing only the alias still
        /// saves.
        /// </summary>
        private bool IsSaveable()
        {
            CbxVehicleListItem vehicleItem = (CbxVehicleListItem) UserControlDataContext;
            bool endDateChanged = (vehicleItem.SelectedEndDate != _originalVehicle.EndDate);
            bool aliasChanged = (vehicleItem.Alias != _originalVehicle.Alias);
            
            bool stateChanged = (vehicleItem.StateID != ((int) _originalVehicle.State));
            bool newStateNotRoot = (vehicleItem.StateID != 0);

            // Set on each evaluation, so the warning follows every CanSave query.
            ShowWarning = (stateChanged && !newStateNotRoot && !IsNotExceedingMaxVehicles());
            
            return ((stateChanged || aliasChanged || endDateChanged)
                    && ((newStateNotRoot || IsNotExceedingMaxVehicles() || _isRootState) || !stateChanged));
        }

        public override void Save()
        {
            CbxVehicleListItem vehicleItem = (CbxVehicleListItem)UserControlDataContext;

            if (IsSaveable())
            {
                _originalVehicle.State = (VIN.StateOfVehicle)vehicleItem.StateID;
                _originalVehicle.Alias = vehicleItem.Alias;
                _originalVehicle.EndDate = vehicleItem.SelectedEndDate;

                _originalVehicle.Update();
            }

            OnRequestClose();
        }
    }
}
