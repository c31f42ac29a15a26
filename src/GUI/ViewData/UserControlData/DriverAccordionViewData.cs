/*
 * Builds a three-level year, month and day accordion from one user's activity records and fills
 * each level only when the level above it is selected. The constructor loads all activities once
 * and creates the year items eagerly. After that, a chain of PropertyChanged handlers does the
 * rest: selecting a year builds its months and subscribes to that year item; selecting a month
 * builds its days from that year's activities and subscribes to the month item; selecting a day
 * attaches detail view data. The static helpers group, filter and time-slice an
 * ActivityCollection, and CalculateDelta's result depends on the shared static report-time
 * setting.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using TachiFox.GUI.ViewData.UserControlData.Accordion;
using TachiFoxLib;
using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using TachiFox.Common;

#endregion

namespace TachiFox.GUI.ViewData.UserControlData
{
    /// <summary>
    ///     UserControlData
    ///     DriverAccordionViewData.cs
    /// </summary>
    public class DriverAccordionViewData : BaseViewData
    {
        #region Properties

        #region Public Properties

        /// <summary>
        ///     Gets or sets the selected year.
        /// </summary>
        /// <value>
        ///     The selected year.
        /// </value>
        public AccordionYearItem SelectedYear
        {
            get { return _selectedYear; }
            set
            {
                // Null or the same item returns before any notification, so the month list for the
                // current year is not rebuilt.
                if (_selectedYear == value || value == null) return;
                _selectedYear = value;
                // This name must match the string tested in
                // DriverAccordionViewData_PropertyChanged; if either changes alone, selecting a
                // year no longer loads its months.
                OnPropertyChanged("SelectedYear");
            }
        }

        /// <summary>
        ///     Gets or sets the years.
        /// </summary>
        /// <value>
        ///     The years.
        /// </value>
        public ObservableCollection<AccordionYearItem> Years
        {
            get { return _years; }
            set
            {
                // Only the reference is compared. SetYears fills _years in place and then assigns
                // it back, which stops here, so observers learn of the new years only through the
                // collection's own change events.
                if (_years == value) return;
                _years = value;
                OnPropertyChanged("Years");
            }
        }

        #endregion Public Properties

        #endregion Properties

        #region Private Fields

        #region DataModel Fields

        /// <summary>
        /// Holds the user's full activity set, loaded once; every year range is filtered from it.
        /// It stays null when the parameterless constructor is used.
        /// </summary>
        private readonly ActivityCollection _activityCollection;

        private ObservableCollection<AccordionYearItem> _years;
        /// <summary>
        /// Replaced each time GetMonthsFromActivitiesOfYear runs, so it holds only the most
        /// recently built month list; the year items keep their own references.
        /// </summary>
        private ObservableCollection<AccordionMonthItem> _months;
        /// <summary>
        /// Replaced the same way by GetDaysFromActivitiesOfMonth, which runs once per selected
        /// month.
        /// </summary>
        private ObservableCollection<AccordionDayItem> _days = new ObservableCollection<AccordionDayItem>();

        private AccordionYearItem _selectedYear;

        #endregion DataModel Fields

        #region PropertyChanged Fields

        /// <summary>
        /// Kept so GetDetailViewData can load the user again for each selected day.
        /// </summary>
        private readonly int _userID;

        #endregion

        #endregion Fields

        #region Public Methods and Operators

        /// <summary>
        ///     Initializes a new instance of the <see cref="DriverAccordionViewData" /> class.
        /// </summary>
        public DriverAccordionViewData()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DriverAccordionViewData" /> class.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <param name="reportTime">The report time.</param>
        public DriverAccordionViewData(int userID, ReportTime reportTime)
        {
            // The collection must exist before SetYears runs, because the year helpers throw on
            // null.
            _activityCollection = ActivityCollection.CreateActivityCollection(userID, reportTime);
            _years = new ObservableCollection<AccordionYearItem>();
            _months = new ObservableCollection<AccordionMonthItem>();
            // The field is static, so this overwrites the value seen by every instance and by the
            // static CalculateDelta.
            _reportTime = reportTime;
            _userID = userID;

            SetYears();

            // Subscribed after SetYears, so nothing raised during construction reaches the
            // handler; this is where the lazy loading chain starts.
            PropertyChanged += DriverAccordionViewData_PropertyChanged;
        }

        /// <summary>
        /// Defaults to UTC until some instance is built with the two-argument constructor.
        /// </summary>
        private static ReportTime _reportTime = ReportTime.Utc;

        #endregion

        #region Private Methods and Operators

        /// <summary>
        ///     Sets the years.
        /// </summary>
        private void SetYears()
        {
            // Years arrive newest first, so the accordion lists the latest year at the top.
            List<int> years = GetYearFromCollection(_activityCollection);

            if (years == null)
            {
                return;
            }

            if (_years == null)
            {
                _years = new ObservableCollection<AccordionYearItem>();
            }

            // Clearing first means a repeated call rebuilds the list instead of adding duplicate
            // years.
            _years.Clear();

            foreach (int year in years)
            {
                // The range is compared by date only, so every time on the last day of the year
                // still falls inside it.
                var start = new DateTime(year, 1, 1);
                var end = new DateTime(year, 12, 31);

                ActivityCollection actRange = GetRangeFromCollection(start, end, _activityCollection);

                // Header carries the year number as text; the handlers later parse it back with
                // Convert.ToInt16.
                _years.Add(new AccordionYearItem { Header = year.ToString(), Activities = actRange });
            }

            Years = _years;
        }

        /// <summary>
        ///     Gets the months from activities of year.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <param name="year">The year.</param>
        /// <param name="activities">The activities.</param>
        /// <returns></returns>
        private ObservableCollection<AccordionMonthItem> GetMonthsFromActivitiesOfYear(int userID, int year, ActivityCollection activities)
        {
            // Months come back in descending order, so the latest month is listed first.
            List<int> months = GetMonthFromCollection(year, activities);

            if (months == null)
            {
                return null;
            }

            // Each year item gets its own collection of months.
            _months = new ObservableCollection<AccordionMonthItem>();

            string monthName = string.Empty;
            foreach (var month in months)
            {
                // Month 3, for example, looks up the key "Month3"; ResourceManager.GetString
                // returns null when the key is missing.
                string resourceName = string.Format("Month{0}", month);
                monthName = Properties.Resources.ResourceManager.GetString(resourceName);

                // Header keeps the month number for parsing in AccordionYearItem_PropertyChanged,
                // while NameOfMonth is only display text.
                _months.Add(new AccordionMonthItem { NameOfMonth = monthName, Header = month.ToString() });
            }

            return _months;
        }

        /// <summary>
        ///     Gets the days from activities of month.
        /// </summary>
        /// <param name="year">The year.</param>
        /// <param name="month">The month.</param>
        /// <param name="activities">The activities.</param>
        /// <returns></returns>
        private ObservableCollection<AccordionDayItem> GetDaysFromActivitiesOfMonth(int year, int month, ActivityCollection activities)
        {
            // The helper takes month before year, the reverse of this method's parameters.
            List<int> daysOfMonth = GetDaysFromCollection(month, year, activities);

            if (daysOfMonth == null)
            {
                return null;
            }

            // As with months, each month item gets its own collection of days.
            _days = new ObservableCollection<AccordionDayItem>();

            var date = default(DateTime);

            foreach (int day in daysOfMonth)
            {
                date = new DateTime(year, month, day);

                // Each day gets its own time-sliced subset, which the four duration sums below all
                // scan.
                ActivityCollection delta = CalculateDelta(activities, date);

                // DayOfWeek runs from 0 for Sunday to 6 for Saturday, so the keys used are
                // "DayOfWeek0" to "DayOfWeek6".
                int resourceNameCounter = (int)date.DayOfWeek;
                if (resourceNameCounter == 7)
                {
                    resourceNameCounter = 0;
                }

                // Substring(0, 3) keeps a three-letter abbreviation and throws if the resource
                // string is missing or shorter than three characters.
                _days.Add(new AccordionDayItem
                {
                    Day = date,
                    Header = day.ToString(CultureInfo.InvariantCulture),
                    DayOfWeek = Properties.Resources.ResourceManager.GetString(string.Format("DayOfWeek{0}", resourceNameCounter)).Substring(0, 3),
                    DurationDrive = CalculateDurationOfActivities(delta, ActivityStatus.Drive),
                    DurationWork = CalculateDurationOfActivities(delta, ActivityStatus.Work),
                    DurationStandBy = CalculateDurationOfActivities(delta, ActivityStatus.StandBy),
                    DurationRest = CalculateDurationOfActivities(delta, ActivityStatus.Rest),
                });
            }

            return _days;
        }

        private DriverAccordionDetailViewData GetDetailViewData(DateTime day)
        {
            // The report time for the detail view comes from the settings, not from the value
            // passed to this instance's constructor.
            var settings = new Settings();

            return new DriverAccordionDetailViewData(User.LoadUserById(_userID), (ReportTime)settings.RapportTime) { SelectedActivityDateTime = day };
        }

        /// <summary>
        ///     Gets the year from collection.
        /// </summary>
        /// <param name="activityCollection">The activity collection.</param>
        /// <returns></returns>

        private static List<int> GetYearFromCollection(ActivityCollection activityCollection)
        {
            if (activityCollection == null)
            {
                throw new NullReferenceException();
            }

            // Grouping on Jahr yields each year once; an empty collection yields an empty list,
            // not null.
            return activityCollection.GroupBy(dColl => dColl.Jahr).OrderByDescending(tmp => tmp.Key).Select(tmp => tmp.Key).ToList();
        }

        /// <summary>
        ///     Gets the months from collection.
        /// </summary>
        /// <param name="year">The year.</param>
        /// <param name="activityCollection">The activity collection.</param>
        /// <returns></returns>
        public static List<int> GetMonthFromCollection(int year, ActivityCollection activityCollection)
        {
            if (activityCollection == null)
            {
                throw new NullReferenceException();
            }

            // Only records of the given year are kept, then each month number appears once, in
            // descending order.
            return activityCollection.Where(dColl => dColl.Jahr == year).GroupBy(dColl => dColl.Monat).OrderByDescending(tmp => tmp.Key).Select(tmp => tmp.Key).ToList();
        }

        /// <summary>
        ///     Gets the days from collection.
        /// </summary>
        /// <param name="month">The month.</param>
        /// <param name="year">The year.</param>
        /// <param name="activityCollection">The activity collection.</param>
        /// <returns></returns>
        public static List<int> GetDaysFromCollection(int month, int year, ActivityCollection activityCollection)
        {
            if (activityCollection == null)
            {
                throw new NullReferenceException();
            }

            // Same pattern, narrowed to one month, giving distinct day numbers, newest first.
            return activityCollection.Where(dColl => dColl.Jahr == year && dColl.Monat == month).GroupBy(dColl => dColl.Tag).OrderByDescending(tmp => tmp.Key).Select(tmp => tmp.Key).ToList();
        }

        /// <summary>
        ///     Gets the range from collection.
        /// </summary>
        /// <param name="startDate">The start date.</param>
        /// <param name="endDate">The end date.</param>
        /// <param name="activityCollection">The activity collection.</param>
        /// <returns></returns>
        public static ActivityCollection GetRangeFromCollection(DateTime startDate, DateTime endDate, ActivityCollection activityCollection)
        {
            ActivityCollection actCol = null;

            if (activityCollection == null)
            {
                throw new NullReferenceException();
            }

            // Both ends are inclusive and compared on the date part only.
            IEnumerable<Activity> result = activityCollection.Where(activity => (activity.Zeit.Date >= startDate.Date && activity.Zeit.Date <= endDate.Date));
            // Materializing once keeps the Any check and the copy loop from each running the
            // filter again.
            IList<Activity> activities = result as IList<Activity> ?? result.ToList();

            // No match gives null, not an empty collection; GetMonthFromCollection and
            // GetDaysFromCollection throw when given that null.
            if (!activities.Any())
            {
                return null;
            }

            actCol = new ActivityCollection();
            foreach (Activity act in activities)
            {
                actCol.Add(act);
            }

            return actCol;
        }

        /// <summary>
        ///     Calculates the duration of activities.
        /// </summary>
        /// <param name="activities">The activities.</param>
        /// <param name="type">The type.</param>
        /// <returns></returns>
        public static string CalculateDurationOfActivities(ActivityCollection activities, ActivityStatus type)
        {
            TimeSpan duration = default(TimeSpan);
            string result = string.Empty;

            // Null or empty input gives an empty string rather than a zero-length duration.
            if (activities == null || !activities.Any())
            {
                return result;
            }

            // Sums Delta for matching entries only; two Drive entries of 1:30 and 0:45 give 2:15
            // before formatting.
            for (int i = 0; i < activities.Count(); i++)
            {
                if (activities.ElementAt(i).TatArt == type)
                {
                    duration += activities.ElementAt(i).Delta;
                }
            }

            result = duration.ToString24TimeFormat();

            return result;
        }

        /// <summary>
        ///     Calculates the delta.
        /// </summary>
        /// <param name="activities">The activities.</param>
        /// <param name="date">The date.</param>
        /// <exception cref="System.Exception"></exception>


        public static ActivityCollection CalculateDelta(ActivityCollection activities, DateTime date)
        {
            ActivityCollection delta = null;
            // The last hour of the day; end of day is built from it below.
            int stopTime = 23;

            try
            {
                if (activities != null && activities.Any())
                {
                    // Keeps only entries on the given date, sorted by time. The query is lazy and
                    // is evaluated again on each Count and ElementAt call.
                    IOrderedEnumerable<Activity> activs =
                        activities.Where(
                            actColl => actColl.Zeit.Date >= date.Date && actColl.Zeit.Date <= date.Date)
                            .OrderBy(actColl => actColl.Zeit);

                    if (activs.Any())
                    {
                        int max = activs.Count();

                        for (int i = 0; i < max; i++)
                        {
                            if (activs.Count() > i + 1)
                            {
                                // Delta24 of each entry but the last is the gap to the next one;
                                // entries at 08:00 and 10:30 give the first 2:30.
                                activs.ElementAt(i).Delta24 = activs.ElementAt(i + 1).Zeit - activs.ElementAt(i).Zeit;
                            }
                        }

                        DateTime endTime = activs.ElementAt(max - 1).Zeit;
                        if (_reportTime == ReportTime.Local)
                        {
                            // Shifts stopTime by the hour difference between local and raw time;
                            // when that wraps below the last entry's hour, the end moves to the
                            // next day.
                            stopTime += endTime.ToLocalTime().Hour - endTime.Hour;
                            if (stopTime < endTime.Hour)
                            {
                                endTime = endTime.AddDays(1);
                            }
                        }

                        // With UTC and a last entry at 18:42:10, the hour becomes 23:42:10, the
                        // minutes 23:59:10, and the seconds step to midnight after the day.
                        endTime = endTime.AddHours(stopTime - endTime.Hour);
                        endTime = endTime.AddMinutes(59 - endTime.Minute);
                        endTime = endTime.AddSeconds(60 - endTime.Second);

                        // The last entry's Delta24 runs up to that computed end of day.
                        activs.ElementAt(max - 1).Delta24 = endTime - activs.ElementAt(max - 1).Zeit;

                        delta = new ActivityCollection();

                        for (int i = 0; i < max; i++)
                        {
                            // In local mode, entries whose time of day is before endTime's time of
                            // day are left out of the result.
                            if (_reportTime == ReportTime.Local && activs.ElementAt(i).Zeit.TimeOfDay < endTime.TimeOfDay)
                            {
                                continue;
                            }

                            // Each kept entry gets the gap to the next entry in the full sorted
                            // list, even when that next entry was skipped.
                            if (i + 1 < max)
                            {
                                activs.ElementAt(i).Delta = activs.ElementAt(i + 1).Zeit - activs.ElementAt(i).Zeit;

                                delta.Add(activs.ElementAt(i));
                            }
                            else
                            {
                                // The last entry's duration runs to endTime, so one day's totals
                                // cover the day up to that end.
                                activs.ElementAt(i).Delta = endTime - activs.ElementAt(i).Zeit;

                                delta.Add(activs.ElementAt(i));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            // Null when the input is null or empty or has no entry on the date.
            return delta;
        }

        private void DriverAccordionViewData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a year selection starts month loading; other notifications from this object
            // pass through.
            if (e.PropertyName != "SelectedYear")
                return;

            try
            {
                // Throws if no year with the selected header exists. The handler is taken off
                // before it is added, so re-selecting a year subscribes it once.
                AccordionYearItem yitem = Years.First(x => x.Header == SelectedYear.Header);
                // Removing before adding keeps a single subscription when the same year is
                // selected again.
                yitem.PropertyChanged -= AccordionYearItem_PropertyChanged;
                yitem.PropertyChanged += AccordionYearItem_PropertyChanged;

                // The header text is parsed back to the year number that SetYears wrote into it.
                var start = new DateTime(Convert.ToInt16(yitem.Header), 1, 1);
                var end = new DateTime(Convert.ToInt16(yitem.Header), 12, 31);

                ActivityCollection act = GetRangeFromCollection(start, end, _activityCollection);
                // Setting Months raises "Months" on the year item, which the year handler ignores;
                // each selection builds fresh month items.
                yitem.Months = GetMonthsFromActivitiesOfYear(_userID, Convert.ToInt16(yitem.Header), act);
            }
            finally
            {
            }
        }


        private void AccordionYearItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SelectedMonth")
                return;

            // The sender is the year item subscribed in DriverAccordionViewData_PropertyChanged.
            var year = (AccordionYearItem)sender;

            try
            {
                if (year == null)
                {
                    return;
                }

                // Throws if the selected month is not in the list. The day handler is added to the
                // month item once.
                AccordionMonthItem mitem = year.Months.First(x => x.Header == year.SelectedMonth.Header);
                // As with years, removing before adding prevents duplicate day handlers on
                // repeated selection.
                mitem.PropertyChanged -= AccordionMonthItem_PropertyChanged;
                mitem.PropertyChanged += AccordionMonthItem_PropertyChanged;

                int month = Convert.ToInt16(mitem.Header);
                int yearNo = Convert.ToInt16(year.Header);

                var start = new DateTime(yearNo, month, 1);

                // DaysInMonth gives the real last day, such as 29 for February in a leap year.
                var end = new DateTime(yearNo, month, DateTime.DaysInMonth(yearNo, month));
                
                // Filters from the year item's own Activities, which SetYears already limited to
                // that year.
                ActivityCollection act = GetRangeFromCollection(start, end, year.Activities);
                // The wait cursor covers building the days; the finally block resets it even when
                // parsing or First throws.
                Mouse.OverrideCursor = Cursors.Wait;
                mitem.Days = GetDaysFromActivitiesOfMonth(yearNo, month, act);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void AccordionMonthItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SelectedDay")                
                return;

            var month = (AccordionMonthItem)sender;

            try
            {
                if (month == null)
                {
                    return;
                }

                Mouse.OverrideCursor = Cursors.Wait;
                // Days are matched by their Header, which holds the day number as
                // invariant-culture text.
                AccordionDayItem ditem = month.Days.First(x => x.Header == month.SelectedDay.Header);
                // A new detail view is built on each day selection, loading the user again; the
                // DetailViewData setter ignores null.
                ditem.DetailViewData = GetDetailViewData(ditem.Day);
            }
            finally
            {
                // Reset in finally so the wait cursor never stays on after a failed lookup.
                Mouse.OverrideCursor = null;
            }
        }

        #endregion Methods
    }
}
