/*
 * Picks a single report day. StartDate and EndDate are both set to the selected day, and the
 * calendar highlights every distinct day on which the user has at least one activity for the given
 * ReportTime. The highlights are loaded again on each date change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TachiFox.GUI.ViewData.List;
using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using vhCalendar;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData
{
    public class SelectReportDayViewData : SelectBaseViewData
    {
        #region Felder

        private User _user;
        private ReportTime _reportTime;
        #endregion

        #region Konstruktoren

        /// <summary>
        /// Leaves _user null and never calls SetSelectedDate, so no highlights are loaded.
        /// </summary>
        public SelectReportDayViewData()
        {
            
        }

        /// <summary>
        /// Calls SetSelectedDate last, so StartDate and EndDate come from the initial SelectedDate,
        /// which defaults to DateTime.Now. DataCtxType keeps its default here.
        /// </summary>
        public SelectReportDayViewData(User user, ReportTime reportTime)
        {
            _user = user;
            _reportTime = reportTime;

            Title = String.Format(Properties.Resources.Window_Title_Program, Properties.Resx.TFPro.TFProUIStrings.Report26Week);
            InfoTextTop = Properties.Resources.ReportWeek_SelectDayOfWeek;
            InfoTextBottom = "";
            NoActivitiesQuest = Properties.Resources.Report_NoActivities_CreateQuest;
            SetSelectedDate();
        }

        /// <summary>
        /// DataCtxType is set before SetSelectedDate so the highlight load sees it.
        /// </summary>
        public SelectReportDayViewData(int userID, ReportTime reportTime, DataContextType ctxType)
        {
            _user = User.LoadUserById(userID);
            _reportTime = reportTime;
            DataCtxType = ctxType;
            
            Title = String.Format(Properties.Resources.Window_Title_Program, Properties.Resx.TFPro.TFProUIStrings.Report26Week);
            InfoTextTop = Properties.Resources.ReportWeek_SelectDayOfWeek;
            InfoTextBottom = "";
            NoActivitiesQuest = Properties.Resources.Report_NoActivities_CreateQuest;
            SetSelectedDate();
        }

        #endregion

        #region Methoden

        public override void SetSelectedDate()
        {
            // The range is a single day, and it keeps the time of day that SelectedDate carries.
            StartDate = SelectedDate;
            EndDate = StartDate;

            SetHighlightedDates(DataCtxType);
        }

        public override void SetHighlightedDates(DataContextType ctxType)
        {
            var highlightedDates = new ObservableCollection<DateRangeHelper>();

            // Early returns discard the new collection, so HighlightedDates keeps whatever it held
            // before.
            if (_user == null)
                return;

            // Loaded by user ID and report time only, not by the selected day, so the highlights
            // do not depend on which day is picked.
            ActivityCollection activities = Activity.LoadActivities(_user.ID, _reportTime);

            if (activities == null || !activities.Any())
            {
                return;
            }

            // Groups by calendar date, so three activities on one day yield a single highlight for
            // that day.
            IEnumerable<IGrouping<DateTime, Activity>> grouping = activities.GroupBy(activity => activity.Zeit.Date);

            foreach (var group in grouping)
            {
                highlightedDates.Add(new DateRangeHelper(group.Key.Date));
            }

            HighlightedDates = highlightedDates;
        }

        #endregion
    }
}
