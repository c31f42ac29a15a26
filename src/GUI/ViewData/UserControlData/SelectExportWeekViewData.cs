/*
 * Backs a week picker for exporting a driver's or a vehicle's data, and highlights the days that
 * have activities. Each full constructor stores the ID, the report time and the context, sets the
 * texts, and calls SetSelectedDate last. SetSelectedDate snaps the selected day to its
 * Monday-to-Sunday week. It rebuilds the highlights only when the selected year differs from the
 * year of the previous StartDate. SetHighlightedDates loads a whole decade of activities and keeps
 * one entry per day. For vehicles it drops days marked inactive or listed in the
 * replacement-vehicle limit days.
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
    public class SelectExportWeekViewData : SelectBaseViewData
    {
        private ReportTime _reportTime;
        private int _currentID;
        /// <summary>
        /// Backing collection for HighlightedDates, created anew on each rebuild.
        /// </summary>
        private ObservableCollection<vhCalendar.DateRangeHelper> _coll;
        private DateTime _selectedDate = DateTime.Now;

        public SelectExportWeekViewData()
        {
        }

        public SelectExportWeekViewData(int id, ReportTime reportTime, BaseViewData.DataContextType ctxType)
        {
            this.DataCtxType = ctxType;
            this._currentID = id;
            this._reportTime = reportTime;
            this.Title = String.Format(Properties.Resources.Window_Title_Program,
                Properties.Resources.ExportWeek);
            this.InfoTextTop = Properties.Resources.ExportWeek_SelectDayOfWeek;
            this.NoActivitiesQuest = Properties.Resources.Export_NoActivities_CreateQuest;

            this.SetSelectedDate();
        }

        public SelectExportWeekViewData(int id, ReportTime reportTime, BaseViewData.DataContextType ctxType, List<DateTime> replVehicleLimitDays)
        {
            this.DataCtxType = ctxType;
            this._currentID = id;
            this._reportTime = reportTime;
            if (this.DataCtxType == BaseViewData.DataContextType.Vehicles)
            {
                this.CurrentVIN = VIN.GetByID(this._currentID);
                // Limit days are stored only for a vehicle that was found and whose state is not
                // OnlyActive.
                if (this.CurrentVIN != null && this.CurrentVIN.State != VehicleUnitStatus.OnlyActive)
                {
                    this._replVehicleLimitDays = replVehicleLimitDays;
                }
            }
            this.Title = String.Format(Properties.Resources.Window_Title_Program,
                Properties.Resources.ExportWeek);
            this.InfoTextTop = Properties.Resources.ExportWeek_SelectDayOfWeek;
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
            // Reset first, so if nothing loads, the early return leaves HighlightedDates null.
            this.HighlightedDates = null;

            this._coll = new ObservableCollection<vhCalendar.DateRangeHelper>();

            DateTime startDate;
            DateTime endDate;
            ActivityCollection activities = null;
            int year = this.StartDate.Year;
            int yearSpan = 9;
            // Rounds down to the decade. For 2024, i is 4, so the range runs from 1 Jan 2020 to 31
            // Dec 2029 and ten years of highlights come from one load.
            int i = year % 10;
            year -= i;
            startDate = new DateTime(year, 1, 1);
            endDate = new DateTime(year + yearSpan, 12, 31);

            if (ctxType == BaseViewData.DataContextType.Drivers)
            {
                activities = Activity.LoadActivities(this._currentID, this._reportTime,
                    startDate, endDate, true, false, false);
            }
            else if (ctxType == BaseViewData.DataContextType.Vehicles)
            {
                activities = PRDT_Activities.LoadActivities(this._currentID, startDate, endDate,
                    true, false, true);
            }

            if (activities == null || !activities.Any()) return;
            // One group per calendar day, however many activities fall on it.
            IEnumerable<IGrouping<System.DateTime, Activity>> dayGroups = activities.GroupBy(activity => activity.Zeit.Date);
            if (ctxType == BaseViewData.DataContextType.Vehicles && this.CurrentVIN != null)
            {
                // The filter is deferred and evaluated during Any and the foreach, one day at a
                // time, using that day as both start and end.
                dayGroups = dayGroups.Where(activity => !VIN_History.IsActivityDateTimeOnInactiveState(
                                                             this.CurrentVIN.ID, activity.Key.Date, activity.Key.Date) &&
                                                         !Licence.IsDateTimeOnReplVehicleLimitDays(this._replVehicleLimitDays, activity.Key.Date, activity.Key.Date));
            }
            if (dayGroups != null && dayGroups.Any())
            {
                foreach (IGrouping<System.DateTime, Activity> grp in dayGroups)
                {
                    this._coll.Add(new vhCalendar.DateRangeHelper(grp.Key.Date));
                }
            }
            this.HighlightedDates = this._coll;
        }

        public override void SetSelectedDate()
        {
            // DayOfWeek numbers Sunday as 0; mapping it to 7 makes weeks run Monday to Sunday.
            int dayOfWeek = Convert.ToInt32(this.SelectedDate.DayOfWeek);
            bool yearChange = false;
            if (dayOfWeek == 0)
            {
                dayOfWeek = 7;
            }

            // Checked before StartDate is overwritten below, so the comparison is against the
            // previously shown week.
            if (this.StartDate.Year != this.SelectedDate.Year)
            {
                yearChange = true;
            }

            // Example: Wednesday 13 Mar 2024 gives dayOfWeek 3 and StartDate 11 Mar. Sunday 17 Mar
            // gives 7 and the same Monday, with EndDate 17 Mar.
            this.StartDate = this.SelectedDate.AddDays(-dayOfWeek + 1);
            this.EndDate = this.StartDate.AddDays(6);

            if (yearChange)
            {
                // Uses the new StartDate's year, which can come before the selected year. Thursday
                // 2 Jan 2025 starts its week on Monday 30 Dec 2024, so the decade is taken from
                // 2024.
                this.SetHighlightedDates(this.DataCtxType);
            }
        }
    }
}
