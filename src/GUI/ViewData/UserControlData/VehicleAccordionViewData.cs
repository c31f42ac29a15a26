/*
 * Builds a year, month and day tree of one VIN's recorded activities for an accordion view, and
 * loads each level only when the level above is selected. The constructor loads the VIN, its
 * history and the list of years. Selecting a year fills that year's months. Selecting a month
 * computes each day's drive, work, stand-by and rest totals, and selecting a day attaches a detail
 * view model. Every level drops periods that the VIN history marks inactive or that fall on the
 * replVehicleLimitDays dates.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using TachiFox.GUI.ViewData.UserControlData.Accordion;
using TachiFox.Models;
using TachiFoxLib;
using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;
using TachiFox.Properties;

namespace TachiFox.GUI.ViewData.UserControlData
{
    /// <summary>
    /// The three loading steps are chained through PropertyChanged: a SelectedYear change
    /// subscribes to that year item, the year's SelectedMonth change subscribes to that month item,
    /// and the month's SelectedDay change builds the detail. Each handler is removed before it is
    /// added, so selecting the same item twice leaves a single subscription.
    /// </summary>
    public class VehicleAccordionViewData : BaseViewData
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        #region Fields

        private ObservableCollection<AccordionYearItem> _years;
        /// <summary>
        /// Replaced each time a year loads, as _days is each time a month loads; the items keep
        /// their own collections, so these fields point only at the latest one.
        /// </summary>
        private ObservableCollection<AccordionMonthItem> _months;
        private ObservableCollection<AccordionDayItem> _days = new ObservableCollection<AccordionDayItem>();
        private AccordionYearItem _selectedYear;

        #endregion

        #region Properties

        public VIN CurrentVIN { get; set; }

        public ObservableCollection<AccordionYearItem> Years
        {
            get { return _years; }
            set
            {
                if (_years == value) return;
                _years = value;
                OnPropertyChanged("Years");
            }
        }

        public AccordionYearItem SelectedYear
        {
            get { return _selectedYear; }
            set
            {
                if (_selectedYear == value || value == null) return;
                _selectedYear = value;
                OnPropertyChanged("SelectedYear");
            }
        }

        #endregion
        /// <summary>
        /// Static, so all instances share it: each constructor overwrites it, and the static
        /// CalculateDelta reads whichever report time was set last.
        /// </summary>
        private static ReportTime _reportTime = ReportTime.Local;
        /// <summary>
        /// Set only by the three-argument constructor and only when the VIN exists and its State is
        /// not Off; otherwise it stays null and is passed to the Licence checks as null.
        /// </summary>
        private readonly List<DateTime> _replVehicleLimitDays;

        public List<VIN_History> VinHistoryList { get; set; }

        #region ctor

        /// <summary>
        /// An exception while loading is only printed to debug output, which leaves an instance
        /// holding whatever loaded before the failure and possibly no PropertyChanged handler.
        /// </summary>
        public VehicleAccordionViewData(int vinID, ReportTime reportTime)
        {
            try
            {
                _years = new ObservableCollection<AccordionYearItem>();
                _months = new ObservableCollection<AccordionMonthItem>();
                _reportTime = reportTime;
                CurrentVIN = VIN.GetByID(vinID);
                SetVinHistory(vinID);
                SetYears();
                PropertyChanged += VehicleAccordionViewData_PropertyChanged;
            }
            catch (Exception ex)
            {
                Debug.Print(ex.ToString());
            }
        }
        public VehicleAccordionViewData(int vinID, ReportTime reportTime, List<DateTime> replVehicleLimitDays)
        {
            try
            {
                _years = new ObservableCollection<AccordionYearItem>();
                _months = new ObservableCollection<AccordionMonthItem>();
                _reportTime = reportTime;
                CurrentVIN = VIN.GetByID(vinID);
                if (CurrentVIN != null && CurrentVIN.State != VIN_History.VehicleState.Off) _replVehicleLimitDays = replVehicleLimitDays;
                SetVinHistory(vinID);
                SetYears();
                PropertyChanged += VehicleAccordionViewData_PropertyChanged;
            }
            catch (Exception ex)
            {
                Debug.Print(ex.ToString());
            }
        }

        /// <summary>
        /// Leaves CurrentVIN, _years and _months null and subscribes no handler, so selecting a
        /// year triggers nothing.
        /// </summary>
        public VehicleAccordionViewData()
        {
        }
        #endregion


        #region methods

        /// <summary>
        /// A year is kept only if neither check flags its full range; for example, 2023 is tested
        /// from 2023-01-01 to 2023-12-31. Without a VIN or with a null year list it returns early,
        /// and Years stays unchanged.
        /// </summary>
        private void SetYears()
        {
            if (CurrentVIN == null) return;
            var years = PRDT_Activities.GetYearsByID((int)CurrentVIN.ID);

            if (years == null) return;

            if (_years == null)
            {
                _years = new ObservableCollection<AccordionYearItem>();
            }

            // Clearing instead of replacing keeps the bound instance, so a reload reaches the view
            // through collection-change events.
            _years.Clear();
            //prüfe Jahr, ob inaktiv
            var collection = years.Where(y => (!VIN_History.IsActivityDateTimeOnInactiveState(VinHistoryList, new DateTime(y, 1, 1), new DateTime(y, 12, 31)))).Where(y => !Licence.IsDateTimeOnReplVehicleLimitDays(_replVehicleLimitDays, new DateTime(y, 1, 1), new DateTime(y, 12, 31)));
            years = collection.OrderByDescending(y => y).ToList();
            
            if (years != null && years.Count > 0)
            {
                foreach (var year in years)
                {
                    _years.Add(new AccordionYearItem
                    {
                        Header = year.ToString(),
                        Activities = null
                    });
                }
            }

            // _years is already this instance, so the setter returns on its equality check and
            // raises no "Years" notification.
            Years = _years;
        }


        /// <summary>
        /// Returns a new _months collection, so each year item keeps its own months.
        /// </summary>
        private ObservableCollection<AccordionMonthItem> GetMonthsFromYear(int id, int year)
        {
            var months = PRDT_Activities.GetMonthsByYear(id, year);

            // A null month list gives the year item null Months rather than an empty collection.
            if (months == null) return null;

            _months = new ObservableCollection<AccordionMonthItem>();

            //prüfe Monat, ob inaktiv
            var collection = months.Where(m=> (!VIN_History.IsActivityDateTimeOnInactiveState(VinHistoryList, new DateTime(year, m, 1), new DateTime(year, m, DateTime.DaysInMonth(year, m))))).Where(m => !Licence.IsDateTimeOnReplVehicleLimitDays(_replVehicleLimitDays, new DateTime(year, m, 1), new DateTime(year, m, DateTime.DaysInMonth(year, m))));
            // Each month is tested over its whole length; for example, February 2024 runs 1 to 29
            // February because DaysInMonth returns 29. Kept months are sorted newest first.
            months = collection.OrderByDescending(m => m).ToList();
            var nameOfMonth = String.Empty;
            foreach (var monthNo in months)
            {
                // The name comes from the resource key "Month" plus the number, e.g. "Month3".
                // Header keeps the bare number, which the year handler parses back with
                // Convert.ToInt16.
                nameOfMonth = Resources.ResourceManager.GetString(string.Concat("Month", Convert.ToString(monthNo)));
                _months.Add(new AccordionMonthItem
                {
                    NameOfMonth = nameOfMonth,
                    Header = monthNo.ToString()
                });
            }

            return _months;
        }

        /// <summary>
        /// Loads the month's activities once, then computes every kept day's totals from that
        /// shared list. It returns an empty collection when there are no activities or none survive
        /// the Platz filter, but null when the day list itself is null.
        /// </summary>
        private ObservableCollection<AccordionDayItem> GetDaysFromActivitiesOfMonth(int id, int year, int month)
        {
            var firstDay = new DateTime(year, month, 1);
            var latestDay = new DateTime(year, month, DateTime.DaysInMonth(year, month));
            var activities = PRDT_Activities.LoadActivities(id, -1, firstDay, latestDay, true, false, true, ActivityStatus.All, _reportTime);
            //prüfe Aktivitäten, ob Fahrzeug im Berichtszeitraum bewegt wurde
            //alle Aktivitäten wurden schon vorher geladen
            if (activities == null) return new ObservableCollection<AccordionDayItem>();
            // Records whose Platz reads "true" in any letter case are left out of the durations,
            // and a null Platz throws here. If no record is left, the month has no days.
            List<Activity> befWegLst = activities.Where(a => (a.Platz.ToLower() != @"true")).ToList();
            if (befWegLst.Count == 0)
            return new ObservableCollection<AccordionDayItem>();

            //von neuem beginnen
            var days = PRDT_Activities.GetDaysByMonthAndYear(id, year, month);
            if (days == null) return null;

            var collection = days.Where(d => (!VIN_History.IsActivityDateTimeOnInactiveState(VinHistoryList, new DateTime(year, month, d), new DateTime(year, month, d)))).Where(d => !Licence.IsDateTimeOnReplVehicleLimitDays(_replVehicleLimitDays, new DateTime(year, month, d), new DateTime(year, month, d)));
            days = collection.OrderByDescending(d => d).ToList();

            // Each month keeps its own days.
            _days = new ObservableCollection<AccordionDayItem>();
            foreach (var dayNo in days)
            {
                var date = new DateTime(year, month, dayNo);
                // CalculateDelta may add a Rest record to befWegLst, remove a first Rest record
                // and set Delta on the shared Activity objects, so the list changes as the days
                // are processed newest first.
                var calculatedActivities = CalculateDelta(befWegLst, date);
                // DayOfWeek runs from 0 for Sunday to 6 for Saturday, giving keys "DayOfWeek0" to
                // "DayOfWeek6". Substring(0, 3) keeps three characters and throws if the resource
                // string is shorter.
                int indexDayName = (int)date.DayOfWeek;
                if (indexDayName == 7) indexDayName = 0;
                _days.Add(new AccordionDayItem
                {
                    Day = date,
                    Header = dayNo.ToString(),
                    DayOfWeek = Resources.ResourceManager.GetString(string.Concat("DayOfWeek", Convert.ToString(indexDayName))).Substring(0, 3),
                    DurationDrive = CalculateDurationOfActivities(calculatedActivities, ActivityStatus.Drive),
                    DurationWork = CalculateDurationOfActivities(calculatedActivities, ActivityStatus.Work),
                    DurationStandBy = CalculateDurationOfActivities(calculatedActivities, ActivityStatus.StandBy),
                    DurationRest = CalculateDurationOfActivities(calculatedActivities, ActivityStatus.Rest)
                });
            }
            return _days;
        }

        private VehicleAccordionDetailViewData GetDetailViewData(DateTime day)
        {
            return new VehicleAccordionDetailViewData((int)CurrentVIN.ID, _reportTime)
            {
                SelectedActivityDateTime = day
            };
        }

        private void SetVinHistory(int vinID)
        {
            VinHistoryList = VIN_History.GetByVinID(vinID);
        }

        /// <summary>
        /// Sums Delta over entries whose TatArt equals type, then formats the total. A null or
        /// empty collection gives an empty string, not a formatted zero. For example, drive entries
        /// of 1:30 and 0:45 sum to 2:15.
        /// </summary>
        public static string CalculateDurationOfActivities(ActivityCollection activities, ActivityStatus type)
        {
            var result = string.Empty;
            if (activities == null || !activities.Any()) return result;
            var duration = new TimeSpan();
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
        /// Turns one day's change records into durations: each record lasts until the next one, and
        /// the last lasts until the end of the report day. It changes the passed list and its
        /// Activity objects, returns null when the day has no records, and logs any exception
        /// before rethrowing it.
        /// </summary>
        public static ActivityCollection CalculateDelta(List<Activity> activities, DateTime date)
        {
            var timeStartReport = 23;
            ActivityCollection activityColl = null;
            bool reportTimeSetted = false;
            var shift = new TimeSpan(0, 0, 0);
            try
            {
                if (activities == null || !activities.Any()) return activityColl;
                //ersten Eintrag ermitteln
                var activityFirst = activities.Where(a => a.Zeit.Date == date.Date).OrderBy(a => a.Zeit.TimeOfDay).FirstOrDefault();
                var difference = 0;
                if (activityFirst != null && _reportTime == ReportTime.UTC)
                {
                    // In UTC mode the offset is the local time minus the UTC time of the first
                    // record, in whole hours. For example, 08:15 at UTC+2 becomes 06:15 UTC, giving
                    // difference 2. First records at hour 0 or 1 keep 0.
                    if (activityFirst.Zeit.Hour > 1) difference = (int)(activityFirst.Zeit - activityFirst.Zeit.ToUniversalTime()).TotalHours;
                    shift = shift.Add(new TimeSpan(difference, 0, 0));
                }
                // In local mode shift is zero, so a first record later than midnight gets a Rest
                // record placed before it at midnight; in UTC mode that record sits at midnight
                // plus difference hours. A first record that is itself Rest is removed, so the new
                // record replaces it and the rest starts at the beginning of the day.
                if (!reportTimeSetted && activityFirst != null && activityFirst.Zeit.TimeOfDay > shift)
                {
                    //eine neue Aktivität erstellen
                    var newFirstActivity = new Activity()
                    {
                        ImportID = activityFirst.ImportID,
                        TatArt = ActivityStatus.Rest,
                        Zeit = date.Date.AddHours(difference),
                        KStat = activityFirst.KStat,
                        Platz = activityFirst.Platz,
                        TatArtID = Convert.ToInt16(ActivityStatus.Rest),
                        TatArtOrgin = ActivityStatus.Rest,
                        OdoMeterValueMidnight = activityFirst.OdoMeterValueMidnight
                    };
                    if (activityFirst.TatArt == ActivityStatus.Rest)
                    {
                        activities.Remove(activityFirst);
                    }
                    activities.Add(newFirstActivity);
                }

                reportTimeSetted = true;
                // gefilterte und sortierte Liste aller Aktivitäten
                var activityCollection = activities.Where(actColl => actColl.Zeit.Date >= date.Date && actColl.Zeit.Date <= date.Date).OrderBy(actColl => actColl.Zeit).ToList();

                // Only records dated this day are used, in time order, so the added Rest record
                // counts and records of other days do not.
                if (!activityCollection.Any()) return activityColl;
                var count = activityCollection.Count();

                for (int i = 0; i < count; i++)
                {
                    if (activityCollection.Count() > i + 1)
                    {
                        activityCollection.ElementAt(i).Delta24 =
                            activityCollection.ElementAt(i + 1).Zeit -
                            activityCollection.ElementAt(i).Zeit;
                    }
                }
                var calculatedEndOfDate = activityCollection.ElementAt(count - 1).Zeit;

                // In UTC mode the end hour is 23 plus difference. With difference 2, a last record
                // at 17:42:10 ends at 02:00:00 the next day. With -5 the end hour is 18, so a last
                // record at 20:10:30 is first moved a day ahead and ends at 19:00:00 the next day.
                if (_reportTime == ReportTime.UTC)
                {
                    timeStartReport += difference;
                    if (timeStartReport < calculatedEndOfDate.Hour) calculatedEndOfDate = calculatedEndOfDate.AddDays(1);
                }

                // These steps move the last record's time to hour timeStartReport, then minute 59,
                // then the next full minute. In local mode 17:42:10 becomes 23:42:10, then
                // 23:59:10, then 00:00:00 the next day, which gives a Delta of 6:17:50.
                calculatedEndOfDate = calculatedEndOfDate.AddHours(timeStartReport - calculatedEndOfDate.Hour);
                calculatedEndOfDate = calculatedEndOfDate.AddMinutes(59 - calculatedEndOfDate.Minute);
                calculatedEndOfDate = calculatedEndOfDate.AddSeconds(60 - calculatedEndOfDate.Second);
                activityCollection.ElementAt(count - 1).Delta24 = calculatedEndOfDate - activityCollection.ElementAt(count - 1).Zeit;
                activityColl = new ActivityCollection();
                //berechne die effektiven Aktivitätszeiten
                for (int i = 0; i < count; i++)
                {
                    //schließe alle Datensätze aus der vorherigen Differenz aus
                    if (_reportTime == ReportTime.UTC && activityCollection.ElementAt(i).Zeit.TimeOfDay < calculatedEndOfDate.TimeOfDay) continue;

                    
                    // In UTC mode, records skipped just above (for example, those before 02:00
                    // when the end is 02:00) get no Delta and are not returned. Each kept record
                    // lasts until the next record, and the last one lasts until the computed end.
                    if (i + 1 < count)
                    {
                        activityCollection.ElementAt(i).Delta =
                            activityCollection.ElementAt(i + 1).Zeit -
                            activityCollection.ElementAt(i).Zeit;
                        activityColl.Add(activityCollection.ElementAt(i));
                    }
                    else
                    {
                        //der letzte Datensatz bis  23:59:59
                        activityCollection.ElementAt(i).Delta =
                            calculatedEndOfDate -
                            activityCollection.ElementAt(i).Zeit;
                        activityColl.Add(activityCollection.ElementAt(i));
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }

            return activityColl;
        }
        #endregion

        /// <summary>
        /// Rebuilds the months on every selection. The year is found in Years by Header, so First
        /// throws if no header matches.
        /// </summary>
        private void VehicleAccordionViewData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SelectedYear") return;
            try
            {
                var year = Years.First(x => x.Header == SelectedYear.Header);
                year.PropertyChanged -= AccordionYearItem_PropertyChanged;
                year.PropertyChanged += AccordionYearItem_PropertyChanged;
                year.Months = GetMonthsFromYear((int)CurrentVIN.ID, Convert.ToInt16(year.Header));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs under a wait cursor. Any failure, including a SelectedMonth that is null or matches
        /// no header, is logged and swallowed, and finally resets the cursor.
        /// </summary>
        private void AccordionYearItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SelectedMonth") return;
            var year = (AccordionYearItem)sender;
            try
            {
                if (year == null) return;
                var month = year.Months.First(x => x.Header == year.SelectedMonth.Header);

                month.PropertyChanged -= AccordionMonthItem_PropertyChanged;
                month.PropertyChanged += AccordionMonthItem_PropertyChanged;
                var monthNo = Convert.ToInt16(month.Header);
                var yearNo = Convert.ToInt16(year.Header);
                Mouse.OverrideCursor = Cursors.Wait;
                month.Days = GetDaysFromActivitiesOfMonth((int)CurrentVIN.ID, yearNo, monthNo);
            }
            catch (Exception ex)
            {
                logger.Error(ex);

            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Each selection attaches a new detail view to the day. Unlike in the month handler, an
        /// exception here propagates once the cursor is reset.
        /// </summary>
        private void AccordionMonthItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SelectedDay") return;
            var month = (AccordionMonthItem)sender;
            try
            {
                if (month == null) return;
                Mouse.OverrideCursor = Cursors.Wait;
                var day = month.Days.First(x => x.Header == month.SelectedDay.Header);

                day.DetailViewData = GetDetailViewData(day.Day);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
    }
}
