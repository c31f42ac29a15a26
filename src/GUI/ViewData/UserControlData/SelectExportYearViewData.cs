/*
 * Lets the user choose a year to export for a driver or a vehicle. Each constructor stores the ID,
 * report time, context type and texts, then SetSelectedDate fixes StartDate and EndDate to the
 * selected year and calls SetHighlightedDates. That method loads the activities of the whole
 * decade containing StartDate and publishes every day with at least one activity as a highlighted
 * date. For a vehicle with a known VIN, days on which the VIN history marks it inactive, or that
 * fall on the replacement-vehicle limit days, are left out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TachiFox.Properties;
using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using VehicleUnit = TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;
using vhCalendar;

namespace TachiFox.GUI.ViewData.UserControlData
{
    /// <summary>
    /// Year selection built on SelectBaseViewData; only the highlighted dates and the selected
    /// range are computed here.
    /// </summary>
    public class SelectExportYearViewData : SelectBaseViewData
    {
        private ObservableCollection<DateRangeHelper> _coll;
        /// <summary>
        /// Default used when the parameterless constructor runs.
        /// </summary>
        private ReportTime _reportTime = ReportTime.MEZ;
        private DateTime _selectedDate = DateTime.Now;
        
        /// <summary>
        /// Driver ID or vehicle ID, depending on DataCtxType.
        /// </summary>
        private Int32 _currentID;

        #region CTOR
        /// <summary>
        /// Leaves every default in place and loads nothing.
        /// </summary>
        public SelectExportYearViewData()
        {

        }
        public SelectExportYearViewData(Int32 id, ReportTime reportTime, DataContextType ctxType)
        {
            DataCtxType = ctxType;
            _currentID = id;
            _reportTime = reportTime;
            Title = String.Format(Resources.Window_Title_Program, Resources.ExportYear);
            InfoTextTop = Resources.ExportYear_SelectYear;
            NoActivitiesQuest = Resources.Export_NoActivities_CreateQuest;
            SetSelectedDate();
        }
        /// <summary>
        /// Also loads the VIN for vehicles; the limit days are kept only when that VIN exists and
        /// has a non-zero State.
        /// </summary>
        public SelectExportYearViewData(Int32 id, ReportTime reportTime, DataContextType ctxType, List<DateTime> replVehicleLimitDays)
        {
            DataCtxType = ctxType;
            _currentID = id;
            _reportTime = reportTime;
            if (DataCtxType == DataContextType.Vehicles)
            {
                CurrentVIN = VehicleUnit.VIN.GetByID(id);
                if (CurrentVIN != null && CurrentVIN.State != 0)
                {
                    _replVehicleLimitDays = replVehicleLimitDays;
                }
            }
            
            Title = String.Format(Resources.Window_Title_Program, Resources.ExportYear);
            InfoTextTop = Resources.ExportYear_SelectYear;
            NoActivitiesQuest = Resources.Export_NoActivities_CreateQuest;
            SetSelectedDate();
        }
        #endregion CTOR
        
        public override void SetHighlightedDates(DataContextType ctxType)
        {
            // The old collection is dropped and HighlightedDates set to null, so the later
            // assignment of the new collection is always a change.
            if (_coll != null)
            {
                _coll.Clear();
                _coll = null;
            }
            HighlightedDates = null;
            _coll = new ObservableCollection<DateRangeHelper>();

            DateTime dtFrom, dtTill;
            ActivityCollection activities = null;

            // Rounds down to the decade: 2017 gives rest 7, so the range is 1 Jan 2010 to 31 Dec
            // 2019.
            var currentYear = StartDate.Year;
            var yearSpan = 9;
            var rest = currentYear % 10;
            currentYear = currentYear + (-1 * rest);
            dtFrom = new DateTime(currentYear, 1, 1);
            dtTill = new DateTime(currentYear + yearSpan, 12, 31);
            // Any other context type leaves activities null, and the method returns with
            // HighlightedDates still null.
            if (ctxType == DataContextType.Drivers)
            {
                activities = Activity.LoadActivities(_currentID, _reportTime, dtFrom, dtTill, true, false, false);
            }
            else if (ctxType == DataContextType.Vehicles)
            {
                activities = VehicleUnit.PRDT_Activities.LoadActivities(_currentID, dtFrom, dtTill, true, false, true);
            }
            if (activities == null || !activities.Any())
                return;

            // One group per calendar day, keyed by the date.
            var thislist = activities.GroupBy(activity => activity.Zeit.Date);
            if (ctxType == DataContextType.Vehicles && CurrentVIN != null)
            {
                // The same day is passed as start and end, so each day is checked on its own.
                thislist = thislist.Where(activity => VehicleUnit.VIN_History.IsActivityDateTimeOnInactiveState(CurrentVIN.ID, activity.Key.Date, activity.Key.Date) == false 
                                                        && TachiFox.Models.Licence.IsDateTimeOnReplVehicleLimitDays(_replVehicleLimitDays, activity.Key.Date, activity.Key.Date) == false);
            }
            
            if (thislist != null && thislist.Any())
            {
                foreach (IGrouping<DateTime, Activity> item in thislist)
                {
                    _coll.Add(new DateRangeHelper(item.Key.Date));
                }
            }
            // Ein Abrugpunkt um einen Trigger zu wecken.
            HighlightedDates = _coll;
        }

        /// <summary>
        /// The selection spans the whole year, while the highlights cover the full decade so
        /// neighbouring years are marked too.
        /// </summary>
        public override void SetSelectedDate()
        {
            StartDate = new DateTime(SelectedDate.Year, 1, 1);
            EndDate = new DateTime(SelectedDate.Year, 12, 31);
            SetHighlightedDates(DataCtxType);
        }
    }
}
