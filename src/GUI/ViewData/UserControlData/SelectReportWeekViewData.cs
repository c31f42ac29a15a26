/*
 * Backs a week picker for reports on one user's activities. Constructors keep the user, either
 * given or loaded by ID, and the report time, set the texts, and then call SetSelectedDate.
 * SetSelectedDate snaps the selection to its Monday-to-Sunday week and always reloads the
 * highlights. SetHighlightedDates loads the user's activities for the report time and marks each
 * day that has at least one.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using vhCalendar;
using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using TachiFox.Models;
using TachiFoxLib.Models.TachoDrive.InternalData;

namespace TachiFox.GUI.ViewData.UserControlData
{
    public class SelectReportWeekViewData : SelectBaseViewData
    {
        private User _user;
        private ReportTime _reportTime;

        /// <summary>
        /// Constructor
        /// </summary>
        public SelectReportWeekViewData()
        {
            
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="user">User Object</param>
        /// <param name="reportTime">Report Time</param>
        public SelectReportWeekViewData(User user, ReportTime reportTime)
        {
            this._user = user;
            this._reportTime = reportTime;
            this.Title = String.Format(Properties.Resources.Window_Title_Program,
                Properties.Resources.ReportWeek);
            this.InfoTextTop = Properties.Resources.ReportWeek_SelectDayOfWeek;
            this.InfoTextBottom = Properties.Resources.ReportWeek_SelectDayOfWeek_Confirm;
            this.NoActivitiesQuest = Properties.Resources.Report_NoActivities_CreateQuest;

            this.SetSelectedDate();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="userID">User-ID</param>
        /// <param name="reportTime">Report Time</param>
        public SelectReportWeekViewData(int userID, ReportTime reportTime, BaseViewData.DataContextType ctxType)
        {
            // If no user is loaded, SetHighlightedDates returns early and nothing is highlighted.
            this._user = User.LoadUserById(userID);
            this._reportTime = reportTime;
            this.DataCtxType = ctxType;
            this.Title = String.Format(Properties.Resources.Window_Title_Program,
                Properties.Resources.ReportWeek);
            this.InfoTextTop = Properties.Resources.ReportWeek_SelectDayOfWeek;
            this.InfoTextBottom = Properties.Resources.ReportWeek_SelectDayOfWeek_Confirm;
            this.NoActivitiesQuest = Properties.Resources.Report_NoActivities_CreateQuest;

            this.SetSelectedDate();
        }

        public override void SetSelectedDate()
        {
            // Sunday (0) becomes 7 so that weeks start on Monday. For example, Sunday 17 Mar 2024
            // gives StartDate 11 Mar and EndDate 17 Mar.
            int dayOfWeek = Convert.ToInt32(this.SelectedDate.DayOfWeek);
            if (dayOfWeek == 0)
            {
                dayOfWeek = 7;
            }
            
            this.StartDate = this.SelectedDate.AddDays(-dayOfWeek + 1);
            this.EndDate = this.StartDate.AddDays(6);
            
            // Reloads on every selection, even within the same week.
            this.SetHighlightedDates(this.DataCtxType);
        }

        public override void SetHighlightedDates(BaseViewData.DataContextType ctxType)
        {
            // Both early returns below skip the assignment at the end, so HighlightedDates keeps
            // its previous value rather than becoming empty.
            ObservableCollection<vhCalendar.DateRangeHelper> coll = new ObservableCollection<vhCalendar.DateRangeHelper>();
            if (this._user == null)
            {
                return;
            }

            // Loads the user's activities with no date range, so the highlights do not depend on
            // the week shown.
            ActivityCollection activities = Activity.LoadActivities(this._user.ID, this._reportTime);
            if (activities == null || activities.Count() == 0)
            {
                return;
            }

            // One group per calendar day, so several activities on one day mark it once.
            var dayGroups = activities.GroupBy(
                activity => activity.Zeit.Date);

            foreach (var grp in dayGroups)
            {
                coll.Add(new vhCalendar.DateRangeHelper(grp.Key.Date));
            }
            this.HighlightedDates = coll;
        }
    }
}
