// Stand-in for the outside DataFileReader assembly: the company-card file (see DataFile.cs). The
// name is spelled as the callers spell it.

using System.Collections.Generic;
using System.Xml;

namespace DataFileReader
{
    /// <summary>
    /// Reads a company-card file: chip, identification and the company.
    /// </summary>
    public class ComapanyDataFile : DataFile
    {
        protected override string Name => "CompanyData";

        public static DataFile Create()
        {
            return new ComapanyDataFile();
        }

        protected override void WriteHolder(XmlWriter writer, byte[] identification, int offset)
        {
            writer.WriteStartElement("CompanyCardHolderIdentification");
            writer.WriteAttributeString("CompanyName", Text(identification, offset, 36, true));
            writer.WriteAttributeString("CompanyAddress", Text(identification, offset + 36, 36, true));
            writer.WriteAttributeString("CardHolderPreferredLanguage", Text(identification, offset + 72, 2, false));
            writer.WriteEndElement();
        }

        protected override void WriteData(XmlWriter writer, Dictionary<int, byte[]> blocks)
        {
        }
    }
}
