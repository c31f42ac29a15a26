using System.Collections.Generic;
using System.Xml.Serialization;

namespace TachiFoxLib.Models.Report.ReportModel
{
    /// <summary>
    /// A report as ReportBuilder writes it to XML and the PDF writer reads it: the title, the
    /// header lines (driver or vehicle, period, time model) and the sections of rows of cells.
    /// </summary>
    [XmlRoot("XmlStore")]
    public class XmlStore
    {
        public string Title { get; set; }

        public string ProgramName { get; set; }

        public int LanguageID { get; set; }

        public string PrintDate { get; set; }

        [XmlArray("Header")]
        [XmlArrayItem("Line")]
        public List<string> Header { get; set; } = new List<string>();

        [XmlElement("Section")]
        public List<XmlSection> Sections { get; set; } = new List<XmlSection>();

        /// <summary>
        /// Adds a section with the given title and, when given, its header row.
        /// </summary>
        public XmlSection AddSection(string title, params string[] headerCells)
        {
            XmlSection section = new XmlSection { Title = title };
            if (headerCells.Length > 0)
            {
                section.Rows.Add(new XmlRow { Header = true, Cells = new List<string>(headerCells) });
            }

            Sections.Add(section);
            return section;
        }
    }

    public class XmlSection
    {
        public string Title { get; set; }

        [XmlElement("Row")]
        public List<XmlRow> Rows { get; set; } = new List<XmlRow>();

        public void AddRow(params string[] cells)
        {
            Rows.Add(new XmlRow { Cells = new List<string>(cells) });
        }
    }

    public class XmlRow
    {
        [XmlAttribute]
        public bool Header { get; set; }

        [XmlElement("Cell")]
        public List<string> Cells { get; set; } = new List<string>();
    }
}
