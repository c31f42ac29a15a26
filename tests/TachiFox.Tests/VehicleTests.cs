/*
 * Checks the licence's replacement-day limit and vehicle counting against the temporary database.
 * Each vehicle is saved with a state, and IsActive is derived from that state. Each driving day is
 * stored as an activity record with a rest at midnight and a drive at 08:00. A Licence built with
 * a vehicle limit and a replacement-day factor then reports the days on which the allowance runs
 * out.
 */
using System;
using System.Collections.Generic;
using TachiFoxLib.Models;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;
using Xunit;
using static TachiFoxLib.Models.Base;

namespace TachiFox.Tests
{
    public class VehicleTests : TempDataDirectory
    {
        [Fact]
        public void TheLimitDayIsTheDayTheReplacementDaysAreUsedUp()
        {
            // A licensed vehicle drives first; its days do not count.
            long active = SaveVehicle("ZH 1", VIN.StateOfVehicle.Active);
            // The replacement vehicle drives on March 11 to 15, after the licensed one's March 1
            // to 5.
            long replacement = SaveVehicle("ZH 2", VIN.StateOfVehicle.InActive);
            for (int day = 1; day <= 5; day++)
            {
                SaveDrivingDay(active, new DateTime(2023, 3, day));
                SaveDrivingDay(replacement, new DateTime(2023, 3, day + 10));
            }

            // One licensed vehicle with 3 replacement days: used up on the third day.
            List<DateTime> limitDays = GetVehicleLimitDays(1, 3);

            // Counting only ZH 2's days from March 11, the third is March 13, the single expected
            // limit day.
            Assert.Equal(new[] { new DateTime(2023, 3, 13) }, limitDays);
        }

        [Fact]
        public void ThereIsNoLimitDayWhileReplacementDaysAreLeft()
        {
            long replacement = SaveVehicle("ZH 2", VIN.StateOfVehicle.InService);
            for (int day = 1; day <= 5; day++)
            {
                SaveDrivingDay(replacement, new DateTime(2023, 3, day));
            }

            // Five driving days of an InService vehicle give no limit day when the licence allows
            // two vehicles with factor 3.
            Assert.Empty(GetVehicleLimitDays(2, 3));
        }

        [Fact]
        public void CountByParamCountsOnlyActiveVehicles()
        {
            SaveVehicle("ZH 1", VIN.StateOfVehicle.Active);
            SaveVehicle("ZH 2", VIN.StateOfVehicle.Active);
            long replacement = SaveVehicle("ZH 3", VIN.StateOfVehicle.InActive);
            // Casting 2 gives a state with IsActive false, since its value exceeds 1. It must not
            // be counted as active.
            SaveVehicle("ZH 4", (VIN.StateOfVehicle)2);

            Assert.Equal(2, VIN.CountByParam(VIN.StateOfVehicle.Active, false));
            // Both values of the second argument give the same count for these four vehicles.
            Assert.Equal(2, VIN.CountByParam(VIN.StateOfVehicle.Active, true));

            VIN vehicle = VIN.GetByID(replacement);
            vehicle.State = VIN.StateOfVehicle.Active;
            // The count rises to 3 after Update, so CountByParam reads the stored state.
            Assert.True(vehicle.Update());

            Assert.Equal(3, VIN.CountByParam(VIN.StateOfVehicle.Active, false));
        }

        private static List<DateTime> GetVehicleLimitDays(int maxVehicles, int factorOfVehicleReplDays)
        {
            // Only the vehicle limit and the factor vary between tests. The other two arguments to
            // Licence.Create stay fixed.
            return TachiFox.Models.Licence.Create(5, maxVehicles, factorOfVehicleReplDays, 1).GetVehicleLimitDays();
        }

        private static long SaveVehicle(string registrationNumber, VIN.StateOfVehicle state)
        {
            // IsActive is true only for states with values 0 and 1. Begin and end date are the
            // same fixed day for every vehicle.
            VIN vehicle = new VIN { BeginDate = new DateTime(2023, 1, 1), EndDate = new DateTime(2023, 1, 1), State = state, IsActive = (int)state <= 1 };
            vehicle.VehicleRegistrationNumber.vehicleRegNumber = registrationNumber;
            Assert.True(vehicle.Save());
            return vehicle.ID;
        }

        private static void SaveDrivingDay(long vinID, DateTime day)
        {
            // One record per day with a fixed midnight odometer value. The drive at 08:00 makes it
            // a driving day.
            PRDT_Activities record = new PRDT_Activities { VinID = vinID, ActivityDate = day, OdoMeterValueMidnight = 1000 };
            record.Activities.Add(new Activity { Zeit = day, TatArt = ActivityStatus.Rest, Platz = bool.FalseString });
            record.Activities.Add(new Activity { Zeit = day.AddHours(8), TatArt = ActivityStatus.Drive, Platz = bool.FalseString });
            Assert.True(record.Save());
        }
    }
}
