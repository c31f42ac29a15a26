using System;
using System.Collections.Generic;
using System.Linq;
using TachiFoxLib.Models.Report.ReportModel;
using TachiFoxLib.Models.TachoDrive.InternalData.DataTypes;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;
using static TachiFoxLib.Models.Base;

namespace TachiFoxLib.Models.Report.Movement
{
    /// <summary>
    /// Base of the movement reports: one row per day with activities (begin and end of the
    /// working day, driving and work time, the vehicles of a driver or the drivers of a vehicle,
    /// the kilometres), grouped into sections by the subclasses. Driver reports load the
    /// driver's activities and vehicles; vehicle reports take the vehicle unit's activities
    /// (filtered by the caller) without the co-driver slot and find the drivers from the card
    /// insertions.
    /// </summary>
    public abstract class MovementReportBase : BaseReport
    {
        protected MovementReportBase(User user, DateTime startDate, DateTime endDate, int timeModel, ReportTime reportTime)
            : base(user, startDate, endDate, timeModel, reportTime)
        {
        }

        protected MovementReportBase(int vinID, ActivityCollection activities, DateTime startDate, DateTime endDate, int timeModel)
            : base(null, startDate, endDate, timeModel, ReportTime.UTC)
        {
            VinID = vinID;
            Activities = new ActivityCollection();
            Activities.AddRange((activities ?? new ActivityCollection()).Where(a => !IsCoDriverSlot(a)));
        }

        public int VinID { get; }

        public ActivityCollection Activities { get; private set; }

        protected override string TitleKey => "Report_MovementTitle";

        /// <summary>
        /// One day of the report; Names are the vehicles (driver reports) or drivers (vehicle reports).
        /// </summary>
        protected class MovementDay
        {
            public DayTimes Times { get; set; }

            public DateTime? Begin { get; set; }

            public DateTime? End { get; set; }

            public List<string> Names { get; set; } = new List<string>();

            public long Distance { get; set; }

            /// <summary>
            /// The share of the day of each name: its times and kilometres while the driver was in the vehicle.
            /// </summary>
            public Dictionary<string, MovementDay> Shares { get; } = new Dictionary<string, MovementDay>();
        }

        protected override void Fill(XmlStore store)
        {
            if (User != null)
            {
                Activities = Activity.LoadActivities(User.ID, ReportTime, StartDate.AddDays(-1), EndDate, false, false, false);
            }
            else
            {
                VIN vin = VIN.GetByID(VinID);
                store.Header.Add(Text("Report_Vehicle") + ": " + (vin == null ? VinID.ToString() : vin.VehicleRegistrationNumber.vehicleRegNumber));
            }

            List<ActivityPeriod> periods = ActivityPeriod.Create(Activities, StartDate, EndDate);
            List<MovementDay> days = new List<MovementDay>();
            HashSet<(DateTime, string)> counted = new HashSet<(DateTime, string)>();
            foreach (DayTimes times in DayTimes.Create(periods, StartDate, EndDate).Where(d => d.Total > TimeSpan.Zero))
            {
                DateTime midnight = times.Day.AddDays(1);
                MovementDay day = Part(periods, times.Day, new[] { (times.Day, midnight) });
                // The vehicles (driver reports) or drivers (vehicle reports) of the day: from when to when, with their kilometres.
                List<(string Name, DateTime From, DateTime To, long Distance)> uses = new List<(string Name, DateTime From, DateTime To, long Distance)>();
                if (User != null)
                {
                    foreach (Vehicle vehicle in Vehicle.LoadVehicles(User.ID, times.Day, times.Day, ReportTime, null))
                    {
                        // A use over several days counts its kilometres on the first of them.
                        uses.Add((vehicle.VuRegistrationNationShort + " " + vehicle.VuRegistrationNumber, vehicle.VuFirstUse, vehicle.VuLastUse ?? DateTime.MaxValue,
                                  counted.Add((vehicle.VuFirstUse, vehicle.VuRegistrationNumber)) ? vehicle.VuDistance : 0));
                    }

                    day.Distance = uses.Sum(u => u.Distance);
                }
                else
                {
                    List<Activity> ofDay = Activities.Where(a => a.Zeit.Date == times.Day).ToList();
                    Activity next = Activities.FirstOrDefault(a => a.Zeit.Date > times.Day) ?? PRDT_Activities.GetNextActivityByID(VinID, times.Day);
                    long odometer = ofDay.Select(a => a.OdoMeterValueMidnight).FirstOrDefault();
                    long nextOdometer = next?.OdoMeterValueMidnight ?? 0;
                    day.Distance = Distance(odometer, nextOdometer);

                    // A driver's share runs from the insertion of his card to the next insertion.
                    List<VuCardIWRecord> cards = CardInsertions(ofDay, VinID).ToList();
                    for (int i = 0; i < cards.Count; i++)
                    {
                        DateTime from = cards[i].getCardInsertionTime().GetTimeReal();
                        DateTime to = i + 1 < cards.Count ? cards[i + 1].getCardInsertionTime().GetTimeReal() : DateTime.MaxValue;
                        bool last = to >= midnight;
                        uses.Add((DriverName(cards[i].getHolderName()), from, last ? DateTime.MaxValue : to,
                                  Distance(from < times.Day ? odometer : cards[i].getVehicleOdometerValueAtInsertion().getOdometerShort(),
                                           last ? nextOdometer : cards[i + 1].getVehicleOdometerValueAtInsertion().getOdometerShort())));
                    }
                }

                foreach (IGrouping<string, (string Name, DateTime From, DateTime To, long Distance)> use in uses.GroupBy(u => u.Name))
                {
                    MovementDay share = Part(periods, times.Day, use.Select(u => (u.From, u.To)));
                    share.Names.Add(use.Key);
                    share.Distance = use.Sum(u => u.Distance);
                    day.Shares[use.Key] = share;
                    day.Names.Add(use.Key);
                }

                days.Add(day);
            }

            AddSections(store, days);
        }

        /// <summary>
        /// The times of the day within the windows, with the begin and end of the work in them.
        /// </summary>
        private static MovementDay Part(List<ActivityPeriod> periods, DateTime day, IEnumerable<(DateTime From, DateTime To)> windows)
        {
            List<ActivityPeriod> part = periods.Where(p => p.Start.Date == day)
                                               .SelectMany(p => windows.Where(w => p.Start < w.To && p.End > w.From)
                                                                       .Select(w => new ActivityPeriod { Start = p.Start > w.From ? p.Start : w.From, End = p.End < w.To ? p.End : w.To, Status = p.Status }))
                                               .OrderBy(p => p.Start).ToList();
            List<ActivityPeriod> working = part.Where(p => p.Status != ActivityStatus.Rest && p.Status != ActivityStatus.DrivePause).ToList();
            return new MovementDay { Times = DayTimes.Create(part, day, day)[0], Begin = working.FirstOrDefault()?.Start, End = working.LastOrDefault()?.End };
        }

        private static long Distance(long odometer, long nextOdometer)
        {
            return odometer > 0 && nextOdometer > odometer ? nextOdometer - odometer : 0;
        }

        /// <summary>
        /// The card insertions of the vehicle unit downloads the activities come from.
        /// </summary>
        internal static IEnumerable<VuCardIWRecord> CardInsertions(IEnumerable<Activity> activities, int vinID)
        {
            return activities.Select(a => a.ImportID).Distinct().SelectMany(importID => VuCardIWData.GetVuCardIWDataByActivityID(importID, vinID, false));
        }

        /// <summary>
        /// "Surname, First names" as the driver combo of the movement dialog shows it.
        /// </summary>
        public static string DriverName(HolderName holderName)
        {
            return (holderName.getHolderSurname()?.name ?? string.Empty).Trim() + ", " + (holderName.getHolderFirstNames()?.name ?? string.Empty).Trim();
        }

        /// <summary>
        /// True for one section per vehicle (driver reports) or driver (vehicle reports) with its days.
        /// </summary>
        protected virtual bool SectionPerName => false;

        /// <summary>
        /// Adds the sections of the days; by default all days in one section, or one per name with
        /// its share of the days.
        /// </summary>
        protected virtual void AddSections(XmlStore store, List<MovementDay> days)
        {
            if (!SectionPerName)
            {
                AddSection(store, Text("Report_Movement"), days);
                return;
            }

            foreach (string name in days.SelectMany(d => d.Names).Distinct().OrderBy(n => n))
            {
                AddSection(store, Text("Report_Movement") + ": " + name, Shares(days, n => n == name));
            }
        }

        /// <summary>
        /// The shares of the days of the names that 'of' takes.
        /// </summary>
        protected static List<MovementDay> Shares(List<MovementDay> days, Func<string, bool> of)
        {
            return days.SelectMany(d => d.Shares.Where(s => of(s.Key)).Select(s => s.Value)).ToList();
        }

        protected void AddSection(XmlStore store, string title, List<MovementDay> days)
        {
            XmlSection section = store.AddSection(title, Text("Report_Date"), Text("Report_Begin"), Text("Report_End"), Text("Report_Drive"),
                                                  Text("Report_Work"), User != null ? Text("Report_Vehicle") : Text("Report_Driver"), Text("Report_Km"));
            foreach (MovementDay day in days)
            {
                section.AddRow(FormatDay(day.Times.Day), day.Begin.HasValue ? FormatTime(day.Begin.Value) : string.Empty,
                               day.End.HasValue ? (day.End.Value == day.Times.Day.AddDays(1) ? "24:00" : FormatTime(day.End.Value)) : string.Empty,
                               FormatDuration(day.Times.Drive), FormatDuration(day.Times.Work), string.Join("; ", day.Names), day.Distance.ToString());
            }

            section.AddRow(Text("Report_Total"), string.Empty, string.Empty, FormatDuration(new TimeSpan(days.Sum(d => d.Times.Drive.Ticks))),
                           FormatDuration(new TimeSpan(days.Sum(d => d.Times.Work.Ticks))), string.Empty, days.Sum(d => d.Distance).ToString());
        }
    }
}
