// Stand-in for the outside DataFileReader assembly (no registry serves it): reads a first-generation
// tachograph card file (.ddd; Regulation (EU) 2016/799 Annex IC, appendices 1 and 7) and writes its
// content as XML. A card file is a row of blocks: file id (2 bytes), type (1 byte, 0 data,
// 1 signature), length (2 bytes), data; numbers are big-endian, times are seconds since
// 1970-01-01 UTC. The XML names the root after the card (DriverData, CompanyData); times are
// written as UTC without zone, activity times as minutes after midnight.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace DataFileReader
{
    /// <summary>
    /// A card file reader: Process writes the blocks it knows as XML and skips the others.
    /// </summary>
    public abstract class DataFile
    {
        /// <summary>EF ICC and EF IC lie in the master file, the others in the tachograph application.</summary>
        protected const int IccFid = 0x0002, IcFid = 0x0005, IdentificationFid = 0x0520;

        private static readonly string[] Nations =
        {
            "", "A", "AL", "AND", "ARM", "AZ", "B", "BG", "BIH", "BY", "CH", "CY", "CZ", "D", "DK", "E", "EST", "F", "FIN", "FL", "FR",
            "UK", "GE", "GR", "H", "HR", "I", "IRL", "IS", "KZ", "L", "LT", "LV", "M", "MC", "MD", "MK", "N", "NL", "P", "PL", "RO",
            "RSM", "RUS", "S", "SK", "SLO", "TM", "TR", "UA", "V", "YU"
        };

        /// <summary>The root element's name.</summary>
        protected abstract string Name { get; }

        /// <summary>
        /// Writes the card file's content to the writer; throws InvalidDataException when the file
        /// is no card file.
        /// </summary>
        public void Process(string file, XmlWriter writer)
        {
            byte[] bytes = File.ReadAllBytes(file);
            Dictionary<int, byte[]> blocks = new Dictionary<int, byte[]>();
            int position = 0;
            while (position + 5 <= bytes.Length)
            {
                int fid = Word(bytes, position);
                int length = Word(bytes, position + 3);
                if (position + 5 + length > bytes.Length)
                {
                    throw new InvalidDataException("Block " + fid.ToString("X4") + " runs past the end of " + file);
                }

                if (bytes[position + 2] == 0)
                {
                    byte[] data = new byte[length];
                    Array.Copy(bytes, position + 5, data, 0, length);
                    blocks[fid] = data;
                }

                position += 5 + length;
            }

            if (position != bytes.Length || !blocks.ContainsKey(IdentificationFid))
            {
                throw new InvalidDataException(file + " is no card file");
            }

            writer.WriteStartDocument();
            writer.WriteStartElement(Name);
            byte[] ic;
            if (blocks.TryGetValue(IcFid, out ic) && ic.Length >= 4)
            {
                writer.WriteStartElement("CardChipIdentification");
                writer.WriteAttributeString("IcSerialNumber", Hex(ic, 0, 4));
                writer.WriteAttributeString("IcManufacturingReferences", Hex(ic, 4, ic.Length - 4));
                writer.WriteEndElement();
            }

            byte[] icc;
            if (blocks.TryGetValue(IccFid, out icc) && icc.Length >= 9)
            {
                writer.WriteElementString("CardExtendedSerialNumber", Hex(icc, 1, 8));
            }

            byte[] identification = blocks[IdentificationFid];
            writer.WriteStartElement("CardIdentification");
            writer.WriteAttributeString("CardIssuingMemberState", identification[0].ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("CardNumber", Text(identification, 1, 16, false));
            writer.WriteAttributeString("CardIssuingAuthorityName", Text(identification, 17, 36, true));
            writer.WriteAttributeString("CardIssueDate", Time(identification, 53));
            writer.WriteAttributeString("CardValidityBegin", Time(identification, 57));
            writer.WriteAttributeString("CardExpiryDate", Time(identification, 61));
            writer.WriteEndElement();

            WriteHolder(writer, identification, 65);
            WriteData(writer, blocks);
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
        }

        /// <summary>Writes the card holder's identification that follows the card identification.</summary>
        protected abstract void WriteHolder(XmlWriter writer, byte[] identification, int offset);

        /// <summary>Writes the card type's own blocks.</summary>
        protected abstract void WriteData(XmlWriter writer, Dictionary<int, byte[]> blocks);

        protected static int Word(byte[] data, int offset)
        {
            return (data[offset] << 8) | data[offset + 1];
        }

        protected static int Number(byte[] data, int offset, int length)
        {
            int value = 0;
            for (int i = 0; i < length; i++)
            {
                value = (value << 8) | data[offset + i];
            }

            return value;
        }

        /// <summary>A TimeReal (seconds since 1970-01-01 00:00 UTC) as xs:dateTime without zone; empty for 0.</summary>
        protected static string Time(byte[] data, int offset)
        {
            long seconds = (uint)Number(data, offset, 4);
            return seconds == 0 ? string.Empty
                : new DateTime(1970, 1, 1).AddSeconds(seconds).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>A BCD number, e.g. the presence counter.</summary>
        protected static int Bcd(byte[] data, int offset, int length)
        {
            int value = 0;
            for (int i = 0; i < length; i++)
            {
                value = value * 100 + (data[offset + i] >> 4) * 10 + (data[offset + i] & 0x0F);
            }

            return value;
        }

        /// <summary>The short sign of a nation code, e.g. 0x0A "CH".</summary>
        protected static string Nation(byte code)
        {
            return code < Nations.Length ? Nations[code] : code.ToString("X2");
        }

        /// <summary>
        /// Text of a fixed length; withCodePage: the first byte names the ISO 8859 part of the rest
        /// (0 or 255: none).
        /// </summary>
        protected static string Text(byte[] data, int offset, int length, bool withCodePage)
        {
            Encoding encoding = Encoding.GetEncoding("iso-8859-1");
            if (withCodePage)
            {
                byte codePage = data[offset];
                if (codePage > 1 && codePage < 16 && codePage != 12)
                {
                    encoding = Encoding.GetEncoding("iso-8859-" + codePage);
                }

                offset++;
                length--;
            }

            return encoding.GetString(data, offset, length).Trim(' ', '\0', '\u00FF');
        }

        private static string Hex(byte[] data, int offset, int length)
        {
            return BitConverter.ToString(data, offset, length).Replace("-", string.Empty);
        }
    }
}
