// Stand-in for the outside DataFileReader assembly: the driver-card file (see DataFile.cs).

using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace DataFileReader
{
    /// <summary>
    /// Reads a driver-card file: identification, holder, the activity daily records with their
    /// activity changes, the vehicles used and the last download.
    /// </summary>
    public class DriverCardDataFile : DataFile
    {
        private const int ActivityFid = 0x0504, VehiclesUsedFid = 0x0505, CardDownloadFid = 0x050E;
        private const int VehicleRecordLength = 31;

        protected override string Name => "DriverData";

        public static DataFile Create()
        {
            return new DriverCardDataFile();
        }

        protected override void WriteHolder(XmlWriter writer, byte[] identification, int offset)
        {
            writer.WriteStartElement("DriverCardHolderIdentification");
            writer.WriteAttributeString("HolderSurname", Text(identification, offset, 36, true));
            writer.WriteAttributeString("HolderFirstNames", Text(identification, offset + 36, 36, true));
            writer.WriteAttributeString("CardHolderBirthDate", Bcd(identification, offset + 72, 2).ToString("0000", CultureInfo.InvariantCulture) + "-"
                                                               + Bcd(identification, offset + 74, 1).ToString("00", CultureInfo.InvariantCulture) + "-"
                                                               + Bcd(identification, offset + 75, 1).ToString("00", CultureInfo.InvariantCulture));
            writer.WriteAttributeString("CardHolderPreferredLanguage", Text(identification, offset + 76, 2, false));
            writer.WriteEndElement();
        }

        protected override void WriteData(XmlWriter writer, Dictionary<int, byte[]> blocks)
        {
            byte[] data;
            if (blocks.TryGetValue(ActivityFid, out data) && data.Length > 4)
            {
                writer.WriteStartElement("DriverActivityData");
                WriteDailyRecords(writer, data);
                writer.WriteEndElement();
            }

            if (blocks.TryGetValue(VehiclesUsedFid, out data))
            {
                writer.WriteStartElement("CardVehiclesUsed");
                for (int offset = 2; offset + VehicleRecordLength <= data.Length; offset += VehicleRecordLength)
                {
                    string firstUse = Time(data, offset + 6);
                    if (firstUse.Length == 0)
                    {
                        continue;
                    }

                    writer.WriteStartElement("CardVehicleRecord");
                    writer.WriteAttributeString("OdometerBegin", Number(data, offset, 3).ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("OdometerEnd", Number(data, offset + 3, 3).ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("FirstUse", firstUse);
                    writer.WriteAttributeString("LastUse", Time(data, offset + 10));
                    writer.WriteAttributeString("RegistrationNation", Nation(data[offset + 14]));
                    writer.WriteAttributeString("RegistrationNumber", Text(data, offset + 15, 14, true));
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            if (blocks.TryGetValue(CardDownloadFid, out data) && data.Length >= 4)
            {
                writer.WriteElementString("LastCardDownload", Time(data, 0));
            }
        }

        /// <summary>
        /// The records of the cyclic buffer (after the two pointers), from the oldest to the newest;
        /// a record may wrap round the buffer's end.
        /// </summary>
        private static void WriteDailyRecords(XmlWriter writer, byte[] data)
        {
            int size = data.Length - 4;
            int oldest = Word(data, 0), newest = Word(data, 2);
            byte[] record = new byte[size];
            for (int start = oldest, count = 0; start < size && count <= size / 12; count++)
            {
                for (int i = 0; i < 12; i++)
                {
                    record[i] = data[4 + (start + i) % size];
                }

                int length = Word(record, 2);
                if (length < 12 || length > size)
                {
                    break;
                }

                for (int i = 12; i < length; i++)
                {
                    record[i] = data[4 + (start + i) % size];
                }

                writer.WriteStartElement("CardActivityDailyRecord");
                writer.WriteAttributeString("Date", Time(record, 4));
                writer.WriteAttributeString("DailyPresenceCounter", Bcd(record, 8, 2).ToString(CultureInfo.InvariantCulture));
                writer.WriteAttributeString("Distance", Word(record, 10).ToString(CultureInfo.InvariantCulture));
                for (int i = 12; i + 1 < length; i += 2)
                {
                    int change = Word(record, i);
                    writer.WriteStartElement("ActivityChangeInfo");
                    writer.WriteAttributeString("Slot", (change >> 15).ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("Crew", ((change >> 14) & 1).ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("CardStatus", ((change >> 13) & 1).ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("Activity", ((change >> 11) & 3).ToString(CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("Minutes", (change & 0x07FF).ToString(CultureInfo.InvariantCulture));
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                if (start == newest)
                {
                    break;
                }

                start = (start + length) % size;
            }
        }
    }
}
