using System;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;

namespace TachiFox.GUI.ViewData
{
    /// <summary>
    /// Starts the time query from the constructor, so creating an instance is what triggers a
    /// refresh.
    /// </summary>
    class InternetTimeWorker
    {
        BackgroundWorker _worker = null;
        InternetTimeProvider _timeProvider = InternetTimeProvider.Instance;

        public InternetTimeWorker()
        {
            if (_worker == null)
            {
                _worker = new BackgroundWorker();
                _worker.DoWork += Worker_DoWork;
            }

            _worker.RunWorkerAsync();
        }

        private void Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            // Reset first, so any failure leaves DateTime.MinValue as a marker meaning no network
            // time is available.
            _timeProvider.InternetDateTime = DateTime.MinValue;

            try
            {
                // Get the IP
                var addresses = Dns.GetHostEntry("0.ch.pool.ntp.org").AddressList;

                //The UDP port number assigned to NTP is 123
                var ntpEndPoint = new IPEndPoint(addresses[0], 123);

                //NTP uses UDP

                var ntpData = new byte[48]; //48 bytes is the minimum length for an NTP packet

                ntpData[0] = 0x1B; //set the first byte's bits to 00,011,011 for Leap Indicator = 0 (no warning), Version Number = 3 (IPv4 only), and Mode = 3 (Client Mode)
                //the rest can be left 0

                var s = new Socket(AddressFamily.InterNetwork,                  // Address family
                                   SocketType.Dgram,                            // Socket type
                                   ProtocolType.Udp);                           // Protocol type

                try
                {
                    s.Connect(ntpEndPoint);
                    // The 100 ms timeout is set after Connect but before Receive, so a slow or lost
                    // reply throws and is swallowed below, after the socket is closed.
                    s.ReceiveTimeout = 100;
                    s.Send(ntpData);
                    s.Receive(ntpData);
                }
                finally
                {
                    s.Close();
                }

                //Offset to get to the "Transmit Timestamp" field (time at which the reply departed the server for the client, in 64-bit timestamp format."
                const byte serverReplyTime = 40;

                //Get the seconds part
                ulong intPart = BitConverter.ToUInt32(ntpData, serverReplyTime);

                //And the fraction part
                ulong fractPart = BitConverter.ToUInt32(ntpData, serverReplyTime + 4);

                //Do some crazy bit-shifting magic on them
                intPart = SwapEndianness(intPart);
                fractPart = SwapEndianness(fractPart);

                // Seconds since 1900 become milliseconds. For example, a fraction of 0x80000000
                // out of 2^32 adds 500 ms.
                var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);

                //**UTC** time
                var networkDateTime = (new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc)).AddMilliseconds((long)milliseconds);

                // Store Time in InternetTimeProvider
                _timeProvider.InternetDateTime = networkDateTime.ToLocalTime();
            }
            catch(Exception) { }
        }

        /// <summary>
        /// NTP fields are big-endian, while BitConverter reads them in the machine's order
        /// (little-endian on x86). This reverses the four low bytes.
        /// </summary>
        static uint SwapEndianness(ulong x)
        {
            return (uint)(((x & 0x000000ff) << 24) +
                           ((x & 0x0000ff00) << 8) +
                           ((x & 0x00ff0000) >> 8) +
                           ((x & 0xff000000) >> 24));
        }
    }
}
