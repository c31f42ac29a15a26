/*
 * Finds the PC/SC smart-card readers once, in the constructor, and keeps a reader name only when
 * exactly one was found. Connect opens a context and a card handle for that reader and hands both
 * to a CardConnection, which owns them until it is disposed. Transmit on that connection sends one
 * command and returns the answer data without the status word. Context setup and reader listing go
 * through Check, which turns a nonzero result into an InvalidOperationException; the constructor
 * catches it and reports InitError.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using NLog;
using TachiFoxLib.Properties;

namespace TachiFoxLib.Models.SmartCard
{
    /// <summary>
    /// What the search for the smart-card reader found.
    /// </summary>
    public enum CardReaderRespType
    {
        FoundCardReader,
        NoCardReader,
        MultiCardReader,
        InitError
    }

    /// <summary>
    /// The smart-card reader, reached through PC/SC (winscard.dll). A new instance looks for the
    /// readers at once; the program works with exactly one.
    /// </summary>
    public class CardReader
    {
        private const uint ScopeUser = 0;
        private const uint ShareShared = 2;
        private const uint ProtocolT0OrT1 = 3;
        private const uint LeaveCard = 0;
        /// <summary>
        /// SCardListReaders returns this when no reader is attached, and ListReaders treats it as
        /// an empty list rather than an error.
        /// </summary>
        private const int NoReadersAvailable = unchecked((int)0x8010002E);

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public CardReader()
        {
            try
            {
                List<string> readers = ListReaders();
                // With two readers, for example, ReaderName stays null and the response is
                // MultiCardReader, so IsCardReaderAvailable is false and Connect refuses to
                // connect.
                ReaderName = readers.Count == 1 ? readers[0] : null;
                CardReaderResponse = readers.Count == 0 ? CardReaderRespType.NoCardReader
                    : readers.Count == 1 ? CardReaderRespType.FoundCardReader : CardReaderRespType.MultiCardReader;
            }
            catch (Exception ex)
            {
                // Also where there is no winscard.dll (DllNotFoundException).
                logger.Warn(ex);
                CardReaderResponse = CardReaderRespType.InitError;
            }
        }

        public CardReaderRespType CardReaderResponse { get; }

        public bool IsCardReaderAvailable => CardReaderResponse == CardReaderRespType.FoundCardReader;

        /// <summary>
        /// The reader's name when exactly one was found.
        /// </summary>
        public string ReaderName { get; }

        public static string GetResponseMessage(CardReaderRespType response)
        {
            switch (response)
            {
                case CardReaderRespType.FoundCardReader:
                    return Resources.MsgCardReaderFoundCardReader;
                case CardReaderRespType.NoCardReader:
                    return Resources.MsgCardReaderNoCardReader;
                case CardReaderRespType.MultiCardReader:
                    return Resources.MsgCardReaderMultiCardReader;
                default:
                    return Resources.MsgCardReaderInitError;
            }
        }

        /// <summary>
        /// Connects to the card in the reader; false when there is no reader or no card.
        /// </summary>
        internal bool Connect(out CardConnection connection)
        {
            connection = null;
            if (!IsCardReaderAvailable)
            {
                return false;
            }

            IntPtr context;
            // If setting up the context fails, Check throws out of Connect instead of Connect
            // returning false.
            Check(SCardEstablishContext(ScopeUser, IntPtr.Zero, IntPtr.Zero, out context));
            IntPtr card;
            uint protocol;
            // A nonzero result, for example when no card is inserted, releases the context at
            // once, so no handle is left open.
            if (SCardConnect(context, ReaderName, ShareShared, ProtocolT0OrT1, out card, out protocol) != 0)
            {
                SCardReleaseContext(context);
                return false;
            }

            // From here on the connection owns both handles, and the caller disposes it to
            // disconnect and release the context.
            connection = new CardConnection(context, card, protocol);
            return true;
        }

        private static List<string> ListReaders()
        {
            IntPtr context;
            Check(SCardEstablishContext(ScopeUser, IntPtr.Zero, IntPtr.Zero, out context));
            try
            {
                int length = 0;
                // This first call passes no buffer and only reports, in length, the size the
                // multi-string needs.
                int result = SCardListReaders(context, null, null, ref length);
                if (result == NoReadersAvailable)
                {
                    return new List<string>();
                }

                Check(result);
                byte[] names = new byte[length];
                Check(SCardListReaders(context, null, names, ref length));
                // The names are separated by NUL and ended by an extra NUL, so a buffer holding A,
                // NUL, B, NUL, NUL gives the list A, B once the empty pieces are dropped.
                return new List<string>(Encoding.ASCII.GetString(names, 0, length).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries));
            }
            finally
            {
                // This runs on every path, including a throw from Check, so the listing context is
                // always released.
                SCardReleaseContext(context);
            }
        }

        private static void Check(int result)
        {
            if (result != 0)
            {
                // A negative result is shown in its two's-complement form as eight hex digits, for
                // example 0x8010002E for NoReadersAvailable.
                throw new InvalidOperationException("PC/SC error 0x" + result.ToString("X8"));
            }
        }

        /// <summary>
        /// A connection to the card: sends commands (APDUs) and gives back the answers.
        /// </summary>
        internal class CardConnection : IDisposable
        {
            /// <summary>
            /// Both handles belong to this object from construction on and are released only in
            /// Dispose; _protocol is the protocol that SCardConnect made active, and it goes into
            /// each request header.
            /// </summary>
            private readonly IntPtr _context;
            private readonly IntPtr _card;
            private readonly uint _protocol;

            internal CardConnection(IntPtr context, IntPtr card, uint protocol)
            {
                _context = context;
                _card = card;
                _protocol = protocol;
            }

            /// <summary>
            /// Sends the command; the answer without its status word, null when the status is not
            /// 90 00.
            /// </summary>
            internal byte[] Transmit(params byte[] command)
            {
                IoRequest request = new IoRequest { Protocol = _protocol, PciLength = (uint)Marshal.SizeOf(typeof(IoRequest)) };
                // The buffer has room for 256 answer bytes plus the two status bytes; length goes
                // in as the buffer size and comes back as the number of bytes received.
                byte[] answer = new byte[258];
                int length = answer.Length;
                // An answer of 01 02 90 00 gives the two bytes 01 02, and a bare 90 00 gives an
                // empty array rather than null; any other last two bytes, a failed call or fewer
                // than two bytes give null.
                if (SCardTransmit(_card, ref request, command, command.Length, IntPtr.Zero, answer, ref length) != 0
                    || length < 2 || answer[length - 2] != 0x90 || answer[length - 1] != 0x00)
                {
                    return null;
                }

                byte[] data = new byte[length - 2];
                Array.Copy(answer, data, data.Length);
                return data;
            }

            public void Dispose()
            {
                // The card handle is closed before the context it was opened in.
                SCardDisconnect(_card, LeaveCard);
                SCardReleaseContext(_context);
            }
        }

        /// <summary>
        /// Sequential layout keeps the fields in the order the native side reads them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct IoRequest
        {
            public uint Protocol;
            public uint PciLength;
        }

        [DllImport("winscard.dll")]
        private static extern int SCardEstablishContext(uint scope, IntPtr reserved1, IntPtr reserved2, out IntPtr context);

        [DllImport("winscard.dll")]
        private static extern int SCardReleaseContext(IntPtr context);

        /// <summary>
        /// The ANSI entry point fills the buffer with single-byte characters, which is why
        /// ListReaders decodes it as ASCII.
        /// </summary>
        [DllImport("winscard.dll", EntryPoint = "SCardListReadersA", CharSet = CharSet.Ansi)]
        private static extern int SCardListReaders(IntPtr context, string groups, byte[] readers, ref int length);

        [DllImport("winscard.dll", EntryPoint = "SCardConnectA", CharSet = CharSet.Ansi)]
        private static extern int SCardConnect(IntPtr context, string reader, uint shareMode, uint preferredProtocols, out IntPtr card, out uint activeProtocol);

        [DllImport("winscard.dll")]
        private static extern int SCardDisconnect(IntPtr card, uint disposition);

        [DllImport("winscard.dll")]
        private static extern int SCardTransmit(IntPtr card, ref IoRequest sendPci, byte[] sendBuffer, int sendLength, IntPtr receivePci, byte[] receiveBuffer, ref int receiveLength);
    }
}
