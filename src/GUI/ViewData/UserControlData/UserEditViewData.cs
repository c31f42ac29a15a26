/*
 * Edits a driver's holiday calendar, state and start and end dates. Create loads the stored user
 * matching the list item's ID, CanSave compares the item with that user, and Save copies the four
 * values onto the user, updates it, then syncs the user's holiday special days with the calendar
 * of the chosen scheme before closing.
 */
using System.Collections.Generic;
using System.Globalization;
using TachiFox.Common;
using TachiFox.GUI.ViewData.List;
using TachiFox.Properties;
using TachiFox.Properties.Resx.TFPro;
using TachiFoxLib;
using TachiFoxLib.Models;
using TachiFoxLib.Models.Content.HolidayModel;
using TachiFoxLib.Models.Content.SpecialDayModel;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData
{
    /// <summary>
    /// UserControlDataContext: TachiFox.GUI.ViewData.List.CbxDriverListItem
    /// </summary>
    class UserEditViewData : BaseManageViewData
    {
        private User _originalUser = null;

        /// <summary>
        /// The stored user is loaded in the initializer, so CanSave and Save can rely on it; the
        /// context must be a CbxDriverListItem.
        /// </summary>
        internal static UserEditViewData Create(string displayName, object userControlDataContext)
        {
            return new UserEditViewData()
                       {
                           DisplayName = displayName,
                           UserControlDataContext = userControlDataContext,
                           _originalUser = User.LoadUserById(((CbxDriverListItem)userControlDataContext).ID)
                       };
        }

        public override void Cancel()
        {
            OnRequestClose();
        }

        public override bool CanSave
        {
            get
            {
                CbxDriverListItem modified = (CbxDriverListItem)UserControlDataContext;
                
                // Saving is possible once any of the four edited values differs from the stored
                // user.
                return modified.HolidayCalenderID != _originalUser.HolidaySchemeID || modified.StateID != _originalUser.StateID
                       || modified.SelectedStartDate != _originalUser.BeginDate || modified.SelectedEndDate != _originalUser.EndDate;
            }
        }

        public override void Save()
        {
            CbxDriverListItem userItem = (CbxDriverListItem) UserControlDataContext;
            
            _originalUser.HolidaySchemeID = userItem.HolidayCalenderID;
            _originalUser.StateID = userItem.StateID;
            _originalUser.BeginDate = userItem.SelectedStartDate;
            _originalUser.EndDate = userItem.SelectedEndDate;

            _originalUser.Update();

            // Runs after the update so the sync uses the newly chosen scheme; no collection means
            // no sync.
            HolidayDayCollection collection = HolidayDay.LoadCollectionBySchemeId(_originalUser.HolidaySchemeID);
            if (collection != null)
            {
                // Hours of a full work day: 8.5 unless the setting holds a value, parsed with the
                // invariant culture so "8.5" reads the same in every locale.
                double fullWorkTimeHours = 8.5;
                string fullTimeWorkHoursSetting = SettingManager.Instance.Settings["FullTimeWorkHours"];

                if (!string.IsNullOrEmpty(fullTimeWorkHoursSetting))
                {
                    fullWorkTimeHours = double.Parse(fullTimeWorkHoursSetting, CultureInfo.InvariantCulture);
                }

                TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.SyncHolidayDaysByUserId(_originalUser.ID , collection , fullWorkTimeHours);
            }

            OnRequestClose();
        }
    }
}
