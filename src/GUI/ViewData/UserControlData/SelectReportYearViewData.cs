/*
 * Picks a report year. The selected date is widened to the 1st of January through the 31st of
 * December of its year. The calendar highlights the start days of the user's special days across
 * the whole decade that contains that year. Highlights are loaded again whenever the selection
 * changes.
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
using TachiFoxLib.Models.Content.SpecialDayModel;
using vhCalendar;
using WPFControls;

namespace TachiFox.GUI.ViewData.UserControlData
{
    public class SelectReportYearViewData : SelectBaseViewData
    {
        #region Felder

        private User _user;
        private ReportTime _reportTime;
        #endregion

        #region Konstruktoren

        /// <summary>
        /// Leaves _user null and never calls SetSelectedDate, so no range or highlights are set.
        /// </summary>
        public SelectReportYearViewData()
        {
            
        }

        /// <summary>
        /// Calls SetSelectedDate last, so the range and highlights start from the year of the
        /// default SelectedDate. DataCtxType keeps its default here.
        /// </summary>
        public SelectReportYearViewData(User user, ReportTime reportTime)
        {
            _user = user;
            _reportTime = reportTime;

            Title = String.Format(Properties.Resources.Window_Title_Program, Properties.Resx.TFPro.TFProUIStrings.ReportSpecialDaysPerYearAndUser);
            InfoTextTop = Properties.Resx.TFPro.TFProUIStrings.ReportSpecialDaysPerYearAndUser_SelectYear;
            InfoTextBottom = Properties.Resx.TFPro.TFProUIStrings.ReportSpecialDaysPerYearAndUser_SelectConfirm;
            NoActivitiesQuest = Properties.Resources.Report_NoActivities_CreateQuest;
            SetSelectedDate();
        }

        /// <summary>
        /// DataCtxType is set before SetSelectedDate so the highlight load sees it.
        /// </summary>
        public SelectReportYearViewData(int userID, ReportTime reportTime, DataContextType ctxType)
        {
            _user = User.LoadUserById(userID);
            _reportTime = reportTime;

            Title = String.Format(Properties.Resources.Window_Title_Program, Properties.Resx.TFPro.TFProUIStrings.ReportSpecialDaysPerYearAndUser);
            InfoTextTop = Properties.Resx.TFPro.TFProUIStrings.ReportSpecialDaysPerYearAndUser_SelectYear;
            InfoTextBottom = Properties.Resx.TFPro.TFProUIStrings.ReportSpecialDaysPerYearAndUser_SelectConfirm;
            NoActivitiesQuest = Properties.Resources.Report_NoActivities_CreateQuest;
            DataCtxType = ctxType;
            SetSelectedDate();
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Reads StartDate, so SetSelectedDate must set the range before calling this.
        /// </summary>
        public override void SetHighlightedDates(DataContextType ctxType)
        {
            var highlightedDates = new ObservableCollection<DateRangeHelper>();

            if (_user == null)
                return;

            var year = StartDate.Year;
            const int severalYears = 9;
            // Rounds down to the decade. A year ending in 7 loses 7, and the window then runs from
            // the year ending in 0 to the 31st of December of the year ending in 9.
            var startYear = year - (year % 10);

            var startDate = new DateTime(startYear, 1, 1);
            var endDate = new DateTime(startYear + severalYears, 12, 31);

            List<TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay> specialDays = TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay.Load(_user.ID, startDate, endDate, true);

            // Early returns discard the new collection, leaving the earlier HighlightedDates in
            // place.
            if (specialDays == null || !specialDays.Any())
            {
                return;
            }

            // Groups by start day only, so a special day spanning several days highlights just its
            // first day, and several on one day give one highlight.
            IEnumerable<IGrouping<DateTime, TachiFoxLib.Models.Content.SpecialDayModel.SpecialDay>> grouping = specialDays.GroupBy(day => day.StartDate.Date);

            foreach (var group in grouping)
            {
                highlightedDates.Add(new DateRangeHelper(group.Key.Date));
            }

            HighlightedDates = highlightedDates;
        }

        public override void SetSelectedDate()
        {
            // Rebuilt from the year alone, so any day within a year gives the same full-year
            // range.
            StartDate = new DateTime(SelectedDate.Year, 1, 1);
            EndDate = new DateTime(SelectedDate.Year, 12, 31);
            SetHighlightedDates(DataCtxType);
        }

        #endregion
    }
}
