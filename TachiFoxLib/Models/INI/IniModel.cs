using System;
using System.Globalization;

namespace TachiFoxLib.Models.INI.IniModel
{
    /// <summary>
    /// The licence of the installation, as the portal grants it: numbers of drivers and vehicles
    /// with their factors, the date of the next portal contact and the expiry date
    /// (Base.ShortDatePattern texts). The name given to the Create methods of the sections is
    /// the element name that the INI format fixes.
    /// </summary>
    public class Ini_Installation
    {
        public int Version { get; set; }

        public string InstNumber { get; set; }

        public string Product { get; set; }

        public string VersionCode { get; set; }

        public int MaxUser { get; set; }

        public int MaxVehicle { get; set; }

        public string NextCommDate { get; set; }

        public string ExpireDate { get; set; }

        public string MacAddress { get; set; }

        public string MachineName { get; set; }

        public string OSVersion { get; set; }

        public string Culture { get; set; }

        public string Program { get; set; }

        public string InstVersion { get; set; }

        /// <summary>
        /// Replacement days per licensed vehicle and year.
        /// </summary>
        public int VehicleFactor { get; set; }

        /// <summary>
        /// Stored drivers per licensed user.
        /// </summary>
        public int DriverFactor { get; set; }

        /// <summary>
        /// The next portal contact is due (today or earlier, or no valid date).
        /// </summary>
        public bool IsNextCommNeeded => !TryParseDate(NextCommDate, out DateTime date) || date <= DateTime.Today;

        /// <summary>
        /// The licence has expired (before today, or no valid date).
        /// </summary>
        public bool IsExpired => !TryParseDate(ExpireDate, out DateTime date) || date < DateTime.Today;

        public static Ini_Installation CreateInstallation(string name, int version, string instNumber, string product,
            string versionCode, int maxUser, int maxVehicle, string nextCommDate, string expireDate, string macAddress,
            string machineName, string osVersion, string culture, string program, string instVersion, int vehicleFactor,
            int driverFactor)
        {
            return new Ini_Installation
            {
                Version = version, InstNumber = instNumber, Product = product, VersionCode = versionCode,
                MaxUser = maxUser, MaxVehicle = maxVehicle, NextCommDate = nextCommDate, ExpireDate = expireDate,
                MacAddress = macAddress, MachineName = machineName, OSVersion = osVersion, Culture = culture,
                Program = program, InstVersion = instVersion, VehicleFactor = vehicleFactor, DriverFactor = driverFactor
            };
        }

        private static bool TryParseDate(string text, out DateTime date)
        {
            return DateTime.TryParseExact(text, Base.ShortDatePattern, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }
    }

    /// <summary>
    /// The state of the portal contact; Authorized 0 means the subscription has ended.
    /// </summary>
    public class Ini_Status
    {
        public int CommState { get; set; }

        public short Authorized { get; set; }

        public static Ini_Status CreateStatus(string name, int commState, short authorized)
        {
            return new Ini_Status { CommState = commState, Authorized = authorized };
        }
    }

    /// <summary>
    /// When and by which program the file was made.
    /// </summary>
    public class Ini_IniFile
    {
        public string Date { get; set; }

        public string Time { get; set; }

        public string Creator { get; set; }

        public static Ini_IniFile CreateIniFile(string name, string date, string time, string creator)
        {
            return new Ini_IniFile { Date = date, Time = time, Creator = creator };
        }
    }

    /// <summary>
    /// The customer, as entered in the activation window.
    /// </summary>
    public class Ini_Client
    {
        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string Commune { get; set; }

        public string PostCode { get; set; }

        public string Country { get; set; }

        public string Language { get; set; }

        public string Email { get; set; }

        public short Newsletter { get; set; }

        public string CompanyName { get; set; }

        public static Ini_Client CreateClient(string name, string lastName, string firstName, string commune, string postCode,
            string country, string language, string email, short newsletter, string companyName)
        {
            return new Ini_Client
            {
                LastName = lastName, FirstName = firstName, Commune = commune, PostCode = postCode, Country = country,
                Language = language, Email = email, Newsletter = newsletter, CompanyName = companyName
            };
        }
    }

    /// <summary>
    /// The portal's address without the web service extension.
    /// </summary>
    public class Ini_Portal
    {
        public string URL { get; set; }

        public static Ini_Portal CreatePortal(string name, string url)
        {
            return new Ini_Portal { URL = url };
        }
    }
}
