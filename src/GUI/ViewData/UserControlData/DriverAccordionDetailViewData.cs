/*
 * Backs a driver's day-detail panel. Setting SelectedActivityDateTime raises PropertyChanged, and
 * the instance's own handler catches it to rebuild the activity rows and both 26-week collections
 * for that user and date, then notifies the bound lists. Activity rows come from merging
 * consecutive same-state activities of the day into start, end and duration entries. The last
 * entry is closed at the day's midnight in UTC or local time, and one row per vehicle used that
 * day is appended. The user and report time are fixed at construction; the lists are replaced only
 * by the change handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TachiFoxLib.Models;
using TachiFoxLib;
using static TachiFoxLib.Models.Base;

namespace TachiFox.GUI.ViewData.UserControlData
{
    public class DriverAccordionDetailViewData : BaseViewData
    {
        /// <summary>
        /// Compared in the setter, so assigning the same date again triggers no reload.
        /// </summary>
        private DateTime _selectedActivityDateTime;
        private readonly User _user;
        private readonly ReportTime _reportTime;

        /// <summary>
        /// These three start empty, so the view sees empty content until a date is first selected;
        /// the handler then replaces the instances instead of filling them.
        /// </summary>
        private List<ActivityDetailItem> _activityDetailItemList = new List<ActivityDetailItem>();
        private Data26WeekGUICollection _date26WeekTrend = new Data26WeekGUICollection();
        private Data26WeekGUICollection _date26WeekPrev = new Data26WeekGUICollection();
        private bool _isARV26WeekVisible = true;

        public DriverAccordionDetailViewData(User user, ReportTime reportTime)
        {
            _user = user;
            _reportTime = reportTime;
            // Subscribing to its own event routes every date change through
            // DriverAccordionDetailViewData_PropertyChanged, which does all the loading.
            PropertyChanged += DriverAccordionDetailViewData_PropertyChanged;
        }

        public bool IsARV26WeekVisible
        {
            get { return _isARV26WeekVisible; }
            set { _isARV26WeekVisible = value; }
        }

        public DateTime SelectedActivityDateTime
        {
            get { return _selectedActivityDateTime; }
            set
            {
                if (value != _selectedActivityDateTime)
                {
                    _selectedActivityDateTime = value;
                    OnPropertyChanged("SelectedActivityDateTime");
                }
            }
        }


        public Data26WeekGUICollection Date26WeekTrend
        {
            get { return _date26WeekTrend; }
        }

        public Data26WeekGUICollection Date26WeekPrev
        {
            get { return _date26WeekPrev; }
        }

        public List<ActivityDetailItem> ActivityDetailList
        {
            get { return _activityDetailItemList; }
        }

        public Report.ReportMainViewData ReportMainData
        {
            get
            {
                // A new report view model is built on every read, loading settings and activation
                // data each time and using the currently selected date.
                Common.Settings settings = new Common.Settings();
                Activation activation = Activation.Load();

                return new Report.ReportMainViewData(_user, settings, SelectedActivityDateTime)
                {
                    IsVehicleReportIconsVisible = false,
                    CompanyName = activation.CompanyName
                };
            }
        }

        /// <summary>
        /// Builds the full row list: activity rows from CreateActivityDetails come first, then one
        /// row per vehicle. Only the first vehicle row gets a distance, so with two vehicles the
        /// second row has none.
        /// </summary>
        private static List<ActivityDetailItem> LoadActivityDetails(int userID, DateTime currentActivityDate,
                                                                    ReportTime reportTime)
        {
            List<ActivityDetailItem> activityDetailList = null;

            if (activityDetailList == null)
            {
                activityDetailList = new List<ActivityDetailItem>(CreateActivityDetails(userID, currentActivityDate, reportTime));
                VehicleCollection vehicleCol = CreateVehicleDetails(userID, currentActivityDate, reportTime);

                int vehicleIndex = 0;
                foreach (Vehicle vehicle in vehicleCol)
                {
                    ActivityDetailItem v = new ActivityDetailItem();
                    if (vehicleIndex == 0)
                    {
                        v.Distance = vehicle.VuDistance.ToString();
                    }
                    v.ActivityText = string.Empty;
                    v.ActivityState = string.Empty;
                    // The vehicle label is the short nation code and the registration number
                    // joined by a space. The time and activity columns stay empty, and
                    // ReportTimeValue stays 0.
                    v.Vehicle = vehicle.VuRegistrationNationShort + " " + vehicle.VuRegistrationNumber;
                    v.StartDate = string.Empty;
                    v.EndDate = string.Empty;
                    v.Duration = string.Empty;
                    activityDetailList.Add(v);
                    vehicleIndex++;
                }
            }
            return activityDetailList;
        }

        /// <summary>
        /// Walks the day's activities in order and emits one row per run of equal TatArt. A row
        /// starts at the first activity of a run and ends at the first later activity with a
        /// different state.
        /// </summary>
        private static List<ActivityDetailItem> CreateActivityDetails(int userID, DateTime startDate,
                                                                        ReportTime reportTime)
        {
            int i = 0;

            ActivityCollection activityColl = ActivityCollection.CreateActivityCollection(userID, reportTime, startDate, startDate);
            List<ActivityDetailItem> activityList = new List<ActivityDetailItem>();
            ActivityDetailItem activityItem = null;
            // In UTC mode the day ends at 24 h; local mode replaces this below.
            TimeSpan midnight = new TimeSpan(24, 0, 0);
            TimeSpan oneDay = new TimeSpan(1, 0, 0, 0);

            bool lastElement = false;
            int midnightExtClock = 24;
            int reportTimeShift = 0;

            if (reportTime == ReportTime.Local)
            {
                // Moves the day's end by the hour difference between local time and startDate. For
                // example, a start at 00:00 that converts to 02:00 local gives 24 + 2 = 26, so
                // midnight becomes 26 hours.
                midnightExtClock = midnightExtClock + (startDate.ToLocalTime().Hour - startDate.Hour);

                // If the shifted hour is below the start's own hour, a whole extra day is added to
                // the span.
                if (midnightExtClock < startDate.Hour)
                {
                    midnight = new TimeSpan(1, midnightExtClock, 0, 0);
            }
            else
            {
                    midnight = new TimeSpan(0, midnightExtClock, 0, 0);
                }
            }

            for (int firstIndex = 0; firstIndex < activityColl.Count(); firstIndex++)
            {
                Activity activityFirst = activityColl.ElementAt(firstIndex);
                lastElement = false;
                if (reportTime == ReportTime.Local)
                {
                    // The shift is the difference between local and UTC for this activity, in whole
                    // hours, and is stored on each row.
                    reportTimeShift = (int)(activityFirst.Zeit - activityFirst.Zeit.ToUniversalTime()).TotalHours;
                }
                // Searches forward only for the first state change; later activities with the same
                // state are passed over and folded into the current row.
                for (i = firstIndex + 1; i < activityColl.Count(); i++)
                {
                    Activity activitySecond = activityColl.ElementAt(i);

                    if (activityFirst.TatArt != activitySecond.TatArt)
                    {
                        TimeSpan duration = new TimeSpan();

                        // A change that falls on a later calendar date gets 24 hours added: 23:00
                        // to 01:00 next day gives -22 h + 24 h = 2 h.
                        if (activitySecond.Zeit.Date > activityFirst.Zeit.Date)
                        {
                            duration = (activitySecond.Zeit.TimeOfDay.Subtract(activityFirst.Zeit.TimeOfDay))
                                .Add(new TimeSpan(24, 0, 0));
                        }
                        else
                        {
                            duration = activitySecond.Zeit.TimeOfDay.Subtract(activityFirst.Zeit.TimeOfDay);
                        }

                        activityItem = new ActivityDetailItem();
                        activityItem.StartDate = activityFirst.Zeit.TimeOfDay.ToString24TimeFormat();
                        activityItem.EndDate = activitySecond.Zeit.TimeOfDay.ToString24TimeFormat();
                        activityItem.Duration = duration.ToString24TimeFormat();
                        activityItem.ActivityState = activityFirst.TatArt.ToString();
                        activityItem.ActivityText = GetTextFromActivityStatus(activityFirst.TatArt);
                        activityItem.Vehicle = string.Empty;
                        activityItem.Distance = string.Empty;
                        activityItem.ReportTimeValue = reportTimeShift;

                        activityList.Add(activityItem);

                        // Setting firstIndex to i - 1 lets the outer loop's increment resume at i,
                        // the activity that changed state, so that activity opens the next row.
                        firstIndex = i - 1;
                        lastElement = true;
                        break;
                    }
                }

                // No later state change means the rest of the day stays in this state. The row
                // runs to midnight and the outer loop stops here, since every remaining activity
                // shares that state.
                if (false == lastElement)
                {
                    TimeSpan duration = midnight.Subtract(activityFirst.Zeit.TimeOfDay);

                    // Trims spans longer than a day: with midnight at 26 h, an activity at 01:00
                    // gives 25 h, which is reduced to 1 h.
                    if (duration > new TimeSpan(24, 0, 0))
                    {
                        duration = duration.Subtract(new TimeSpan(24, 0, 0));
                    }

                    activityItem = new ActivityDetailItem();

                    activityItem.StartDate = activityFirst.Zeit.TimeOfDay.ToString24TimeFormat();
                    // UTC shows the 24 h midnight. Local shows midnight less one day, so a 26 h
                    // midnight is shown as 02:00.
                    activityItem.EndDate = (reportTime == ReportTime.UTC) ? (midnight).ToString24TimeFormat() : (midnight.Subtract(oneDay)).ToString24TimeFormat();
                    activityItem.Duration = duration.ToString24TimeFormat();
                    activityItem.ActivityState = activityFirst.TatArt.ToString();
                    activityItem.ActivityText = GetTextFromActivityStatus(activityFirst.TatArt);
                    activityItem.Vehicle = string.Empty;
                    activityItem.Distance = string.Empty;
                    activityItem.ReportTimeValue = reportTimeShift;

                    activityList.Add(activityItem);
                    break;
                }

            }

            return activityList;
        }

        private static VehicleCollection CreateVehicleDetails(int userID, DateTime startDate,
                                                                    ReportTime reportTime)
        {
            return Vehicle.LoadVehicles(userID, startDate, reportTime);
        }

        /// <summary>
        /// Maps the four known states to localized captions; any other status yields an empty
        /// string.
        /// </summary>
        private static string GetTextFromActivityStatus(ActivityStatus status)
        {
            string text = string.Empty;
            switch (status)
            {
                case ActivityStatus.Aktiv:
                    text = Properties.Resources.CaptionWork;
                    break;
                case ActivityStatus.Fahren:
                    text = Properties.Resources.CaptionDrive;
                    break;
                case ActivityStatus.Ruhezeit:
                    text = Properties.Resources.CaptionRest;
                    break;
                case ActivityStatus.Bereitschaft:
                    text = Properties.Resources.CaptionStandBy;
                    break;
            }

            return text;
        }

        private void DriverAccordionDetailViewData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a SelectedActivityDateTime change reloads. The new data is stored in the fields
            // before the three notifications, so the bound views read the fresh instances. The 9
            // is passed unchanged to both 26-week loaders.
            if(e.PropertyName == "SelectedActivityDateTime")
            {
                DriverAccordionDetailViewData self = sender as DriverAccordionDetailViewData;
                if (self != null)
                {
                    _activityDetailItemList = LoadActivityDetails(_user.ID, self.SelectedActivityDateTime, _reportTime);

                    _date26WeekPrev = Data26WeekGUI.LoadCollectionPrev(_user.ID, self.SelectedActivityDateTime, 9);
                    _date26WeekTrend = Data26WeekGUI.LoadCollectionTrend(_user.ID, self.SelectedActivityDateTime, 9);
                    OnPropertyChanged("ActivityDetailList");
                    OnPropertyChanged("Date26WeekPrev");
                    OnPropertyChanged("Date26WeekTrend");
                }
            }
        }
    }

    /// <summary>
    /// One table row. Activity rows fill the time, duration and state columns; vehicle rows fill
    /// Vehicle and, for the first vehicle only, Distance.
    /// </summary>
    public class ActivityDetailItem
    {
        public long ID { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string Duration { get; set; }
        public string ActivityState { get; set; }
        public string ActivityText { get; set; }
        public string Distance { get; set; }
        public string DistanceMidnight { get; set; }
        public string Vehicle { get; set; }
        /// <summary>
        /// Local-minus-UTC hours for the activity; it is 0 in UTC mode and on vehicle rows.
        /// </summary>
        public int ReportTimeValue { get; set; }
    }

}
