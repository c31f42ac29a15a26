using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace TachiFoxLib.OS
{
    /// <summary>
    /// The machine the program runs on, as the INI file records it.
    /// </summary>
    public static class SystemChecker
    {
        /// <summary>
        /// The MAC address of the first working network adapter (not loopback), empty when none.
        /// </summary>
        public static string MacAdress
        {
            get
            {
                try
                {
                    NetworkInterface adapter = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
                        n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
                    return adapter == null ? string.Empty : adapter.GetPhysicalAddress().ToString();
                }
                catch (NetworkInformationException)
                {
                    return string.Empty;
                }
            }
        }

        public static string MachineName => Environment.MachineName;
    }
}
