/*
 * Backs a month picker for reports and highlights the days that have activities. Constructors keep
 * a user, either given or loaded by ID, plus the report time and, optionally, the context and an
 * isDefault flag. They then call SetSelectedDate, which sets StartDate and EndDate to the month
 * and rebuilds the highlights using the stored flag. The private SetHighlightedDates either loads
 * all of the user's activities or, in default mode, queries the approved activity dates of the
 * selected year for drivers or vehicles. HighlightedDates is always replaced, and gets an empty
 * collection when nothing loads.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using vhCalendar;
using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using TachiFox.Models;
using TachiFoxLib.Models.TachoDrive.InternalData;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;

namespace TachiFox.GUI.ViewData.UserControlData
{
    public class SelectReportMonthViewData : SelectBaseViewData
    {
        private User _user;
        private ReportTime _reportTime;
        /// <summary>
        /// When true, highlights come from the approved-activity date queries, which take no user,
        /// instead of from one user's activities.
        /// </summary>
        private bool _isDefault;

        /// <summary>
        /// Constructor
        /// </summary>
        public SelectReportMonthViewData()
        {
            
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="user">User Object</param>
        /// <param name="reportTime">Report Time</param>
        public SelectReportMonthViewData(User user, ReportTime reportTime)
        {
            // This constructor leaves DataCtxType and _isDefault as they are, so the highlights
            // come from the given user's activities.
            this._user = user;
            this._reportTime = reportTime;
            this.Title = String.Format(Properties.Resources.Window_Title_Program,
                Properties.Resources.ReportMonth);
            this.InfoTextTop = Properties.Resources.ReportMonth_SelectMonth;
            this.InfoTextBottom = Properties.Resources.ReportMonth_SelectMonth_Confirm;
            this.NoActivitiesQuest = Properties.Resources.Report_NoActivities_CreateQuest;

            this.SetSelectedDate();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="userID">User-ID</param>
        /// <param name="reportTime">Report Time</param>
        public SelectReportMonthViewData(int userID, ReportTime reportTime, BaseViewData.DataContextType ctxType)
        {
            // If no user is loaded, the user branch below is skipped; unless isDefault is set, the
            // calendar then gets an empty collection.
            this._user = User.LoadUserById(userID);
            this._reportTime = reportTime;
            this.Title = String.Format(Properties.Resources.Window_Title_Program,
                Properties.Resources.ReportMonth);
            this.InfoTextTop = Properties.Resources.ReportMonth_SelectMonth;
            this.InfoTextBottom = Properties.Resources.ReportMonth_SelectMonth_Confirm;
            this.NoActivitiesQuest = Properties.Resources.Report_NoActivities_CreateQuest;
            this.DataCtxType = ctxType;

            this.SetSelectedDate();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="userID">User-ID</param>
        /// <param name="reportTime">Report Time</param>
        public SelectReportMonthViewData(int userID, ReportTime reportTime, BaseViewData.DataContextType ctxType, 
            bool isDefault)
        {
            this._user = User.LoadUserById(userID);
            this._reportTime = reportTime;
            this.Title = String.Format(Properties.Resources.Window_Title_Program,
                Properties.Resources.ReportMonth);
            this.InfoTextTop = Properties.Resources.ReportMonth_SelectMonth;
            this.InfoTextBottom = Properties.Resources.ReportMonth_SelectMonth_Confirm;
            this.NoActivitiesQuest = Properties.Resources.Report_NoActivities_CreateQuest;
            this.DataCtxType = ctxType;
            this._isDefault = isDefault;

            this.SetSelectedDate();
        }

        private void SetHighlightedDates(BaseViewData.DataContextType ctxType, bool isDefault)
        {
            ObservableCollection<vhCalendar.DateRangeHelper> coll = new ObservableCollection<vhCalendar.DateRangeHelper>();
            ActivityCollection activities = null;

            // These year bounds apply only to the default-mode queries; the user branch loads
            // without a date range.
            DateTime startDate = new DateTime(this.SelectedDate.Year, 1, 1);
            DateTime endDate = new DateTime(this.SelectedDate.Year, 12, 31);
            try
            {
                if (this._user != null && !isDefault)
                {
                    // Called with only the user ID and the report time, so every activity of the
                    // user is considered, not just the selected year.
                    activities = Activity.LoadActivities(this._user.ID, this._reportTime);
                }
                else if (isDefault)
                {
                    if (ctxType == DataContextType.Drivers)
                    {
                        activities = Activity.GetActivitiesDates(startDate, endDate, this._reportTime, ActivityStatus.Approved, true);
                    }
                    else
                    {
                        // Every context other than Drivers, vehicles included, takes this branch.
                        activities = PRDT_Activities.GetActivitiesDates(startDate, endDate, ActivityStatus.Approved);
                    }
                }

                // Grouping by date yields one highlight per day; for 5 activities on two days, two
                // entries are added.
                if (activities != null && activities.Count > 0)
                {
                    var dayGroups = activities.GroupBy(
                        activity => activity.Zeit.Date);

                    foreach (var grp in dayGroups)
                    {
                        coll.Add(new vhCalendar.DateRangeHelper(grp.Key.Date));
                    }
                }
            }
            finally
            {
                // Only clears the local reference. An exception from a loader still propagates and
                // leaves HighlightedDates unchanged.
                activities = null;
            }

            this.HighlightedDates = coll;
        }

        public override void SetHighlightedDates(BaseViewData.DataContextType ctxType)
        {
            // Always passes false, so calls through this override take the user branch even when
            // _isDefault is true; only SetSelectedDate passes the stored flag.
            this.SetHighlightedDates(ctxType, false);
        }
        
        public override void SetSelectedDate()
        {
            this.StartDate = new DateTime(this.SelectedDate.Year,
                                          this.SelectedDate.Month,
                                          1);
            this.EndDate = new DateTime(this.SelectedDate.Year,
                                        this.SelectedDate.Month,
                                        DateTime.DaysInMonth(this.SelectedDate.Year, this.SelectedDate.Month));
            // Rebuilds the highlights on every month change, with the flag fixed at construction.
            this.SetHighlightedDates(this.DataCtxType, this._isDefault);
        }
    }
}
