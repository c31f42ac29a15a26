/*
 * Serializes an XmlStore to the file at FilePath as tab-indented XML with an XML declaration,
 * replacing any earlier contents. FilePath must be set before Write is called.
 */
namespace TachiFox.Builders.Report
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using TachiFoxLib.Models.Report.ReportModel;

    /// <summary>
    /// Report builder
    /// </summary>
    public class ReportBuilder
    {
        /// <summary>
        /// Gets or sets the file path.
        /// </summary>
        /// <value>
        /// The file path.
        /// </value>
        public string FilePath { get; set; }

        /// <summary>
        /// Writes the specified store object.
        /// </summary>
        /// <param name="store">The store.</param>
        /// <exception cref="System.Exception"></exception>
        public void Write(XmlStore store)
        {
            try
            {
                // If the file is missing, an empty one is created and closed at once, so no handle
                // stays open when the writer opens the same path below.
                if (!File.Exists(this.FilePath))
                {
                    File.Create(this.FilePath).Close();
                }

                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // xsi and xsd namespace declarations to the root element.
                ns.Add(string.Empty, string.Empty);

                XmlSerializer s = new XmlSerializer(typeof(XmlStore));

                // This StreamWriter constructor truncates an existing file, so each call replaces
                // the earlier report.
                using (StreamWriter writer = new StreamWriter(this.FilePath))
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Indent = true;
                    settings.IndentChars = "\t";
                    settings.OmitXmlDeclaration = false;

                    using (XmlWriter xw = XmlWriter.Create(writer, settings))
                    {
                        xw.WriteStartDocument();
                        s.Serialize(xw, store, ns);
                        xw.WriteEndDocument();

                        xw.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
