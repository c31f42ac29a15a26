/*
 * Backs a month picker for exporting a driver's or a vehicle's data, and marks the days that have
 * activities. Each full constructor stores the ID, the report time and the context, then fills the
 * display texts. It then calls SetSelectedDate, which sets StartDate and EndDate to the chosen
 * month and rebuilds the highlights. SetHighlightedDates loads the whole calendar year of
 * StartDate and keeps one entry per day. For vehicles it also drops days that the vehicle history
 * marks inactive, and days that fall in the stored replacement-vehicle limit days.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using TachiFox.Models;
using vhCalendar;
using System.Collections.Generic;
using TachiFoxLib.Models.TachoDrive.InternalData;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;

namespace TachiFox.GUI.ViewData.UserControlData
{
    public sealed class SelectExportMonthViewData : SelectBaseViewData
    {
        /// <summary>
        /// Driver or vehicle ID passed to the activity loaders; which loader is used depends on
        /// DataCtxType.
        /// </summary>
        private int _currentID;
        private ReportTime _reportTime;
        /// <summary>
        /// Backing collection for HighlightedDates, replaced by a new instance on every
        /// SetHighlightedDates call.
        /// </summary>
        private ObservableCollection<vhCalendar.DateRangeHelper> _coll;
        private DateTime _selectedDate = DateTime.Now;
        
        public SelectExportMonthViewData()
        {}

        public SelectExportMonthViewData(int id, ReportTime reportTime, BaseViewData.DataContextType ctxType)
        {
            this.DataCtxType = ctxType;
            this._currentID = id;
            this._reportTime = reportTime;
            this.Title = String.Format(Properties.Resources.Window_Title_Program,
                Properties.Resources.ExportMonth);
            this.InfoTextTop = Properties.Resources.ExportMonth_SelectMonth;
            this.NoActivitiesQuest = Properties.Resources.Export_NoActivities_CreateQuest;

            // Must come last, because SetSelectedDate reads the ID, report time and context set
            // above in order to load activities.
            this.SetSelectedDate();
        }

        public SelectExportMonthViewData(int id, ReportTime reportTime, BaseViewData.DataContextType ctxType, List<DateTime> replVehicleLimitDays)
        {
            this.DataCtxType = ctxType;
            this._currentID = id;
            this._reportTime = reportTime;
            if (this.DataCtxType == BaseViewData.DataContextType.Vehicles)
            {
                this.CurrentVIN = VIN.GetByID(this._currentID);
                // Limit days are stored only when the vehicle is found and its state is not
                // OnlyActive; in every other case the caller's list is not kept.
                if (this.CurrentVIN != null && this.CurrentVIN.State != VehicleUnitStatus.OnlyActive)
                {
                    this._replVehicleLimitDays = replVehicleLimitDays;
                }
            }
            this.Title = String.Format(Properties.Resources.Window_Title_Program,
                Properties.Resources.ExportMonth);
            this.InfoTextTop = Properties.Resources.ExportMonth_SelectMonth;
            this.NoActivitiesQuest = Properties.Resources.Export_NoActivities_CreateQuest;

            this.SetSelectedDate();
        }

        public override void SetHighlightedDates(BaseViewData.DataContextType ctxType)
        {
            if (this._coll != null)
            {
                this._coll.Clear();
                this._coll = null;
            }
            // Reset first, so on the early return below HighlightedDates stays null instead of
            // keeping the previous month's days.
            this.HighlightedDates = null;

            this._coll = new ObservableCollection<vhCalendar.DateRangeHelper>();

            ActivityCollection activities = null;
            if (ctxType == BaseViewData.DataContextType.Drivers)
            {
                // Loads 1 Jan to 31 Dec of StartDate's year. Picking any month of 2024 therefore
                // highlights activity days across all of 2024, not only that month.
                activities = Activity.LoadActivities(this._currentID, this._reportTime,
                                                     new DateTime(this.StartDate.Year, 1, 1), new DateTime(this.StartDate.Year, 12, 31), true, false, false);
            }
            else if (ctxType == BaseViewData.DataContextType.Vehicles)
            {
                activities = PRDT_Activities.LoadActivities(this._currentID, new DateTime(this.StartDate.Year, 1, 1), new DateTime(this.StartDate.Year, 12, 31),
                    true, false, true);
            }

            if (activities == null || !activities.Any()) return; 
            // Grouping on the date part merges all activities of one day, so three entries on 3
            // Mar give a single highlighted day.
            IEnumerable<IGrouping<DateTime, Activity>> dayGroups = activities.GroupBy(activity => activity.Zeit.Date);
            if (ctxType == BaseViewData.DataContextType.Vehicles && this.CurrentVIN != null)
            {
                // The filter is deferred: the predicate runs when Any and the foreach enumerate
                // the groups, and each call checks one day passed as both range start and range
                // end.
                dayGroups =  dayGroups.Where(activity => !VIN_History.IsActivityDateTimeOnInactiveState(
                                                             this.CurrentVIN.ID, activity.Key.Date, activity.Key.Date) &&
                                                         !Licence.IsDateTimeOnReplVehicleLimitDays(this._replVehicleLimitDays, activity.Key.Date, activity.Key.Date));
            }

            if (dayGroups != null && dayGroups.Any())
            {
                foreach (IGrouping<DateTime, Activity> grp in dayGroups)
                {
                    this._coll.Add(new vhCalendar.DateRangeHelper(grp.Key.Date));
                }
            }
            this.HighlightedDates = this._coll;
        }

        /// <summary>
        /// StartDate is the first and EndDate the last day of the selected date's month, e.g.
        /// 14 Feb 2024 gives 1 Feb to 29 Feb.
        /// </summary>
        public override void SetSelectedDate()
        {
            this.StartDate = new DateTime(this.SelectedDate.Year, this.SelectedDate.Month, 1);
            this.EndDate = new DateTime(this.SelectedDate.Year,
                                        this.SelectedDate.Month,
                                        DateTime.DaysInMonth(this.SelectedDate.Year, this.SelectedDate.Month));
            // Runs on every month change, even within the same year, so the year's activities are
            // reloaded each time.
            this.SetHighlightedDates(this.DataCtxType);
        }
    }
}
