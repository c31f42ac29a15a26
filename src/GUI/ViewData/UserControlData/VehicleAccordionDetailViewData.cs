/*
 * Builds the activity breakdown of one day for one vehicle and its card holders, and reloads it
 * whenever SelectedActivityDateTime changes. CreateActivityDetails turns the day's activities into
 * rows of equal state with start, end and duration, adding a leading Rest row and a closing row up
 * to the end of the day. LoadActivityDetails then appends one row per card-holder name found in
 * those activities' card records, and puts a distance on the first of them. The report-time mode
 * is a static field, so all instances share it and the latest constructor call decides it for
 * every later load. ReportMainData wraps the same vehicle and date for a report view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TachiFox.GUI.ViewData.UserControlData.Report;
using TachiFox.Common;
using TachiFoxLib;
using TachiFoxLib.Models;
using static TachiFoxLib.Models.Base;
using TachiFoxLib.Models.TachoDrive.InternalData.DataTypes;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;

namespace TachiFox.GUI.ViewData.UserControlData
{
    public class VehicleAccordionDetailViewData : BaseViewData
    {
        /// <summary>
        /// Static and shared: the static loaders read it, and every constructor writes it.
        /// </summary>
        private static ReportTime _reportTime = ReportTime.UTC;
        
        private DateTime _selectedActivityDateTime;
        private List<ActivityDetailItem> _activityDetailItemList = new List<ActivityDetailItem>();
        
        /// <summary>
        /// Vehicle id used both for loading and for the report view; it is fixed at construction.
        /// </summary>
        readonly int _vinID;

        public VehicleAccordionDetailViewData(int vinID, ReportTime reportTime)
        {
            this._vinID = vinID;
            _reportTime = reportTime;
            // Listening to its own notifications is what ties a date change to a reload.
            PropertyChanged += VehicleAccordionDetailViewData_PropertyChanged;
        }
        
        private static List<ActivityDetailItem> LoadActivityDetails(int vinID, DateTime currentActivityDate)
        {
            ActivityDetailItem detail;
            List<VuCardIWRecord> iwRecords = new List<VuCardIWRecord>();
            List<VuPlaceDailyWorkPeriodRecord> placeDailyRecord;
            int i = 0;
            long tempActID = 0;

            var activityList = CreateActivityDetails(vinID, currentActivityDate);

            if (activityList == null)
                return null;

            var vuActivityDetailItems = new List<ActivityDetailItem>(activityList);

            // Where is evaluated lazily against tempActID, which is updated at the end of each
            // pass, so an activity whose ID equals the one just processed is skipped. Example: IDs
            // 5, 5 and 7 process 5, skip the second 5, then process 7.
            foreach (var activity in activityList.Where(activity => tempActID != activity.ID))
            {
                //Query the VuCardIWData
                var iwRecord = VuCardIWData.GetVuCardIWDataByActivityID(activity.ID, false);
                
                // Each card record becomes a candidate holder row; rows that repeat a name are
                // dropped below.
                foreach (var recIW in iwRecord)
                {
                    HolderName holder = recIW.getHolderName();

                    detail = new ActivityDetailItem();

                    //Load Distance only once (current activity date).
                    if (i == 0)
                    {
                        //Get current distance
                        detail.Distance = "0";
                        // The distance is this activity's midnight odometer value minus that of
                        // the activity with the preceding ID for the same vehicle. Example: 120500
                        // minus 120300 gives 200.
                        var prevAct = PRDT_Activities.GetActivityByID(Convert.ToInt64(vinID), (activity.ID - 1));
                        if (prevAct != null)
                        {
                            detail.Distance = (Convert.ToInt64(activity.DistanceMidnight) - prevAct.OdoMeterValueMidnight).ToString(CultureInfo.InvariantCulture);
                        }
                        else
                        {
                            //Get the Distance from Place Record
                            placeDailyRecord = VuPlaceDailyWorkPeriodData.GetVuPlaceDailyWorkPeriodRecordByActivityID(activity.ID, false);
                            // With no previous activity, the odometer reading at card insertion is
                            // used if the card went in on this same day. Otherwise the first place
                            // record of the daily work period is used, if there is one.
                            if (recIW.getCardInsertionTime().GetTimeReal().Date == currentActivityDate.Date)
                            {
                                detail.Distance = (Convert.ToInt64(activity.DistanceMidnight) - recIW.getVehicleOdometerValueAtInsertion().getOdometerShort()).ToString();
                            }
                            else if (placeDailyRecord != null && placeDailyRecord.Count > 0)
                            {
                                // Only a midnight value above the place record's odometer gives a
                                // distance; otherwise the row keeps 0. When there is no place
                                // record at all, the distance is a question mark.
                                if (Convert.ToInt64(activity.DistanceMidnight) > placeDailyRecord[0].placeRecord.getVehicleOdometerValue())
                                {
                                    detail.Distance = (Convert.ToInt64(activity.DistanceMidnight) -
                                                       placeDailyRecord[0].placeRecord.getVehicleOdometerValue()).ToString();
                                }

                            }
                            else
                            {
                                detail.Distance = "?";
                            }

                        }
                        // The counter rises after the first record overall, so later holder rows
                        // get no distance assigned here.
                        i++;
                    }

                    //Read meta-activity data from VuCardIW
                    detail.ActivityText = string.Empty;
                    detail.ActivityState = string.Empty;
                    // Vehicle holds the holder's name as surname, comma, first names, with both
                    // parts trimmed; the other text columns are emptied, so the row shows only the
                    // name and any distance.
                    detail.Vehicle = holder.getHolderSurname().name.Trim() + ", " + holder.getHolderFirstNames().name.Trim();
                    detail.StartDate = string.Empty;
                    detail.EndDate = string.Empty;
                    detail.Duration = string.Empty;

                    // The comparison uses the trimmed name. Activity rows carry an empty Vehicle,
                    // so a holder row can only be blocked by an earlier row for the same holder.
                    if (!vuActivityDetailItems.Exists(a => a.Vehicle.Trim() == detail.Vehicle.Trim()))
                    {
                        vuActivityDetailItems.Add(detail);
                    }

                }

                tempActID = activity.ID;
            }

            return vuActivityDetailItems;


        }

        private static List<ActivityDetailItem> CreateActivityDetails(int vinID, DateTime startDate)
        {
            List<ActivityDetailItem> activityDetailsList = new List<ActivityDetailItem>();
            // endTime starts at 24:00 and beginTime at 00:00; the Local branch below shifts both
            // by the local offset.
            TimeSpan endTime = new TimeSpan(24, 0, 0);
            TimeSpan beginTime = new TimeSpan(0, 0, 0);
            TimeSpan oneDay = new TimeSpan(1, 0, 0, 0);
            bool isNotFirstRun = false;

            //Query
            var acts = PRDT_Activities.LoadActivities(vinID, -1, startDate, startDate, true, false, false, ActivityStatus.ALL, _reportTime);
            // A null query result gives an empty list rather than null.
            if (acts == null)
                return activityDetailsList;

            //Copy to List because we need to insert rows and we can only use it in a list type.
            var activities = acts.Where(a => a.Platz.ToLower() != bool.TrueString.ToLower()).OrderBy(a => a.Zeit).ToList();

            // Rows whose Platz is the text true, in any letter case, have been dropped and the
            // rest ordered by Zeit. If none are left, the result is empty.
            if (activities.Count == 0)
                return activityDetailsList;

            int hoursToZone = 24;
            int reportHour = 0;

            //Convert hour when local time interesting.
            if (_reportTime == ReportTime.Local)
            {
                // The local offset is taken from startDate compared with its UTC form. Example: at
                // +2 hours, beginTime becomes 02:00, hoursToZone becomes 26 and endTime 26 hours.
                // At -5 hours, hoursToZone is 19, and a startDate hour of 20 or later makes
                // endTime one day plus 19 hours.
                TimeSpan d = startDate - startDate.ToUniversalTime();
                reportHour = d.Hours;
                beginTime = beginTime.Add(new TimeSpan(reportHour, 0, 0));
                hoursToZone += reportHour;
                if (hoursToZone < startDate.Hour)
                {
                    endTime = new TimeSpan(1, hoursToZone, 0, 0);
                }
                else
                {
                    endTime = new TimeSpan(0, hoursToZone, 0, 0);
                }

            }

            // The loop edits activities, inserting a synthetic entry and possibly removing one,
            // and the inner loop moves i forward, so the count is re-read on each pass.
            for (int i = 0; i < activities.Count(); i++)
            {
                var act = activities.ElementAt(i);
                bool isCycleContinue = false;

                //Insert synthetic first (Rest) full row.
                if (!isNotFirstRun && ((act.Zeit.TimeOfDay > beginTime) ))
                {
                    // This happens only on the first pass, and only when the day's first activity
                    // starts after beginTime; a Rest row then covers the gap from 00:00. Example
                    // in UTC: a first activity at 06:30 gives Rest from 00:00 to 06:30 with
                    // duration 06:30.
                    var first = new ActivityDetailItem
                    {
                        ID = act.ImportID,
                        StartDate = "00:00",
                        EndDate = act.Zeit.TimeOfDay.ToString24TimeFormat(),
                        Duration = act.Zeit.TimeOfDay.Subtract(beginTime).ToString24TimeFormat(),
                        ActivityState = ActivityStatus.Rest.ToString(),
                        ActivityText = GetTextFromActivityStatus(ActivityStatus.Rest),
                        Vehicle = string.Empty,
                        Distance = string.Empty,
                        DistanceMidnight = act.OdoMeterValueMidnight.ToString(),
                        ReportTimeValue = reportHour
                    };

                    activityDetailsList.Add(first);

                    // A Rest activity at midnight of the same day is put at the front of the list.
                    // If the first real activity is itself Rest, that activity is taken out of the
                    // list first.
                    Activity firstRest = new Activity
                    {                        
                        ImportID = act.ImportID,
                        TatArt = ActivityStatus.Rest,
                        Zeit = new DateTime(act.Zeit.Year, act.Zeit.Month, act.Zeit.Day, 0, 0, 0),
                        KStat = act.KStat,
                        Platz = act.Platz,
                        TatArtID = Convert.ToInt16(ActivityStatus.Rest),
                        TatArtOrgin = ActivityStatus.Rest,
                        OdoMeterValueMidnight = act.OdoMeterValueMidnight
                    };

                    if(act.TatArt == ActivityStatus.Rest)
                    {
                        activities.RemoveAt(i);                                                
                    }

                    activities.Insert(0, firstRest);

                }

                isNotFirstRun = true;

                //Looking for items with same ActivityState.
                for (int j = i + 1; j < activities.Count(); j++)
                {
                    var nextAct = activities.ElementAt(j);

                    // The row for act runs until the first later activity with a different state,
                    // so consecutive entries of the same state merge into one row. Setting i to j
                    // - 1 makes the outer i++ continue at that activity. Example: Drive 06:30,
                    // Drive 07:00 and Work 09:00 give one Drive row from 06:30 to 09:00, duration
                    // 02:30.
                    if (act.TatArt != nextAct.TatArt)
                    {
                        TimeSpan duration = nextAct.Zeit.TimeOfDay - act.Zeit.TimeOfDay;
                        var item = new ActivityDetailItem
                        {
                            ID = act.ImportID,
                            StartDate = act.Zeit.TimeOfDay.ToString24TimeFormat(),
                            EndDate = nextAct.Zeit.TimeOfDay.ToString24TimeFormat(),
                            Duration = duration.ToString24TimeFormat(),
                            ActivityState = act.TatArt.ToString(),
                            ActivityText = GetTextFromActivityStatus(act.TatArt),
                            Vehicle = string.Empty,
                            Distance = string.Empty,
                            DistanceMidnight = act.OdoMeterValueMidnight.ToString(),
                            ReportTimeValue = reportHour

                        };
                        activityDetailsList.Add(item);

                        i = j - 1;
                        isCycleContinue = true;
                        break;
                    }
                }

                //Insert last row if not found any row with new state.
                if (!isCycleContinue)
                {
                    // With no later state change, the last row runs to endTime and the loop stops.
                    // Example in UTC: Work from 09:00 gives a duration of 15:00.
                    TimeSpan duration = endTime.Subtract(act.Zeit.TimeOfDay);
                    var item = new ActivityDetailItem
                    {
                        ID = act.ImportID,
                        StartDate = act.Zeit.TimeOfDay.ToString24TimeFormat(),
                        EndDate = (_reportTime == ReportTime.UTC ? endTime : endTime.Subtract(oneDay)).ToString24TimeFormat(), //Because report will substract one hour later
                        Duration = duration.ToString24TimeFormat(),
                        ActivityState = act.TatArt.ToString(),
                        ActivityText = GetTextFromActivityStatus(act.TatArt),
                        Vehicle = string.Empty,
                        Distance = string.Empty,
                        DistanceMidnight = act.OdoMeterValueMidnight.ToString(),
                        ReportTimeValue = reportHour
                    };
                    activityDetailsList.Add(item);

                    break;
                }

            }

            return activityDetailsList;

        }

        private static string GetTextFromActivityStatus(ActivityStatus status)
        {
            //info: If change any condition think about to translate also the old report activity types !!!
            string res = string.Empty;

            // Any status other than these four gives an empty string.
            switch (status)
            {
                case ActivityStatus.Work:
                    res = Properties.Resources.CaptionWork;
                    break;
                case ActivityStatus.Drive:
                    res = Properties.Resources.CaptionDrive;
                    break;
                case ActivityStatus.Rest:
                    res = Properties.Resources.CaptionRest;
                    break;
                case ActivityStatus.StandBy:
                    res = Properties.Resources.CaptionStandBy;
                    break;
            }

            return res;
        }

        #region Publics

        /// <summary>
        /// State type of report call. True: ARV 26 Week List call.
        /// </summary>
        public bool IsARV26WeekVisible { get; set;}
        
        public DateTime SelectedActivityDateTime
        {
            get { return _selectedActivityDateTime; }
            set
            {
                // Setting the same date again does not reload the details.
                if (value == _selectedActivityDateTime) return;
                _selectedActivityDateTime = value;
                OnPropertyChanged("SelectedActivityDateTime");
            }
        }

        public List<ActivityDetailItem> ActivityDetailList
        {
            // A reload replaces this list object, so a reference taken earlier keeps the old rows.
            get { return this._activityDetailItemList; }
        }

        public ReportMainViewData ReportMainData
        {
            get
            {
                // Every read builds a new report view model for this vehicle and the selected
                // date, with freshly loaded Settings and activation data.
                var settings = new Settings();
                var activation = Activation.Load();

                return new ReportMainViewData(_vinID, settings, SelectedActivityDateTime, DataContextType.Vehicles)
                               {
                                   IsDriverReportIconsVisible = false,
                                   CompanyName = activation.CompanyName
                };
            }

        }

        #endregion Publics

        private void VehicleAccordionDetailViewData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SelectedActivityDateTime")
                return;

            var vm = sender as VehicleAccordionDetailViewData;
            if (vm != null)
            {
                // Rebuilds the detail list for the date that was just set.
                this._activityDetailItemList = LoadActivityDetails(_vinID, vm.SelectedActivityDateTime);
            }
        }
    }

}
