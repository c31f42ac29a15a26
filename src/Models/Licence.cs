/*
 * Holds licence limits and works out, for each activity year, the day on which vehicle replacement
 * days reach their allowance. The allowance is MaxVehicles times FactorOfVehicleReplDays, and the
 * lookup of the actual day is done by PRDT_Activities.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;

namespace TachiFox.Models
{
	class Licence
	{
		#region Properties
		public int MaxUsers { get; set; }
		public int MaxVehicles { get; set; }
		public int FactorOfVehicleReplDays { get; set; }
		public int FactorOfMaxUsers { get; set; }
		#endregion

		#region Construct
		public static Licence Create(int maxUsers, int maxVehicles, int factorOfVehicleReplDays, int factorOfMaxUsers)
		{
			return new Licence { MaxUsers = maxUsers, MaxVehicles = maxVehicles, 
				FactorOfVehicleReplDays = factorOfVehicleReplDays, FactorOfMaxUsers = factorOfMaxUsers };
		}
		#endregion

		#region Methods
		public static int CalcVehicleReplacementDays(int nbrOfRootVehicles, int factor)
		{
			return nbrOfRootVehicles * factor;
		}

		/// <summary>
		/// Returns true when some limit date lies in the same calendar year as both fromDate and
		/// toDate and on or before both. For example, a limit on 10 March with a range from 1 April
		/// to 1 May of that year gives true, while a range starting 1 March gives false. A null or
		/// empty list gives false.
		/// </summary>
		public static bool IsDateTimeOnReplVehicleLimitDays(List<DateTime> limitDateTimes, DateTime fromDate,
			                                                DateTime toDate)
		{
			if (limitDateTimes != null && limitDateTimes.Any())
			{
				var vehicleLimitDates = limitDateTimes.OrderBy(p => p.Date)
					.Where(p => p.Date.Year == fromDate.Year
						&& p.Date.Year == toDate.Year
						&& fromDate.Date >= p.Date
						&& toDate.Date >= p.Date);

				if (vehicleLimitDates.Any())
				{
					return true;
				}
			}

			return false;
		}

		public bool CheckHasVehicleLimitDays(int year)
		{
			var vehicleLimitDays = GetVehicleLimitDays(year);

			return vehicleLimitDays != null && vehicleLimitDays.Count > 0;
		}

		public List<DateTime> GetVehicleLimitDays()
		{
			return GetVehicleLimitDays(-1, new DateTime());
		}

		public List<DateTime> GetVehicleLimitDays(int year)
		{
			return GetVehicleLimitDays(year, new DateTime());
		}

		public List<DateTime> GetVehicleLimitDays(int year, DateTime startDate)
		{
			List<int> years = null;

			// A year of zero or below, such as the -1 passed by the parameterless overload, means
			// every year that has activities.
			if (year > 0)
			{
				years = new List<int>();
				years.Add(year);
			}
			else
			{
				// Alle Aktivitäten-Jahre holen
				years = PRDT_Activities.GetYears();
			}

			if (years == null || years.Count == 0)
			{
				return null;
			}


			// For example, 3 vehicles with a factor of 10 allow 30 replacement days per year.
			int nbrOfMaxDays = CalcVehicleReplacementDays(MaxVehicles, FactorOfVehicleReplDays);

			var days = new List<DateTime>();
			var noTime = new DateTime();

			var date = new DateTime();

			foreach (int yearI in years)
			{
				date = PRDT_Activities.GetVehicleLimitDay(nbrOfMaxDays, VIN.StateOfVehicle.InService,
															new DateTime(yearI, 1, 1), new DateTime(yearI, 12, 31));
				// A default DateTime result means there is no limit day in that year, so it is
				// skipped; days already in the list are also skipped.
				if (date != noTime && !days.Contains(date))
				{
					days.Add(date);
				}
			}

			return days;
		}
		#endregion
	}
}
