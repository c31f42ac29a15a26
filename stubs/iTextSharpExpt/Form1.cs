// Stand-in for the outside iTextSharpExpt assembly (no registry serves it): Form1.CreatePDF turns the
// report XML that ReportBuilder writes (XmlStore: title, header lines, sections of rows of cells) into a
// PDF through PDFsharp, page after page. The fonts come from the Windows font folder, else from the
// DejaVu fonts of Linux (fonts-dejavu-core), so it runs under Mono as well.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace iTextSharpExpt
{
    public class Form1
    {
        private const double Margin = 40;
        private const double LineHeight = 13;

        private PdfDocument _document;
        private PdfPage _page;
        private XGraphics _graphics;
        private double _y;
        private XFont _font;
        private XFont _bold;
        private XFont _title;
        private string _footer;

        /// <summary>
        /// Writes the PDF pdfPath from the report XML at xmlPath. The second argument is not used;
        /// picPath is the folder of the report pictures: a logo.png there is drawn on the first page.
        /// </summary>
        public void CreatePDF(string xmlPath, string unused, string picPath, string pdfPath)
        {
            ReportFontResolver.Register();
            XElement root = XDocument.Load(xmlPath).Root;
            _font = new XFont(ReportFontResolver.Family, 8);
            _bold = new XFont(ReportFontResolver.Family, 8, XFontStyleEx.Bold);
            _title = new XFont(ReportFontResolver.Family, 14, XFontStyleEx.Bold);
            _footer = (string)root.Element("ProgramName") + "   " + (string)root.Element("PrintDate");

            _document = new PdfDocument();
            _document.Info.Title = (string)root.Element("Title");
            NewPage();
            string logo = string.IsNullOrEmpty(picPath) ? null : Path.Combine(picPath, "logo.png");
            if (logo != null && File.Exists(logo))
            {
                using (XImage image = XImage.FromFile(logo))
                {
                    _graphics.DrawImage(image, _page.Width.Point - Margin - 80, Margin - 10, 80, 80 * image.PixelHeight / Math.Max(1, image.PixelWidth));
                }
            }

            _graphics.DrawString(_document.Info.Title ?? string.Empty, _title, XBrushes.Black, Margin, _y + 10);
            _y += 24;
            foreach (XElement line in root.Elements("Header").Elements("Line"))
            {
                WriteRow(new[] { (string)line }, _font);
            }

            foreach (XElement section in root.Elements("Section"))
            {
                _y += LineHeight / 2;
                if (_y > _page.Height.Point - Margin - 3 * LineHeight)
                {
                    NewPage();
                }

                WriteRow(new[] { (string)section.Element("Title") }, _bold);
                foreach (XElement row in section.Elements("Row"))
                {
                    WriteRow(row.Elements("Cell").Select(cell => (string)cell).ToArray(), (string)row.Attribute("Header") == "true" ? _bold : _font);
                }
            }

            _graphics.Dispose();
            _document.Save(pdfPath);
        }

        private void WriteRow(string[] cells, XFont font)
        {
            double width = (_page.Width.Point - 2 * Margin) / Math.Max(1, cells.Length);
            // A cell that is too wide for its column wraps onto more lines, except the only cell of a row.
            List<string>[] lines = cells.Select(c => cells.Length > 1 ? Wrap(c ?? string.Empty, font, width - 4) : new List<string> { c ?? string.Empty }).ToArray();
            int count = lines.Select(l => l.Count).Concat(new[] { 1 }).Max();
            if (_y > _page.Height.Point - Margin - count * LineHeight)
            {
                NewPage();
            }

            for (int i = 0; i < cells.Length; i++)
            {
                for (int j = 0; j < lines[i].Count; j++)
                {
                    _graphics.DrawString(lines[i][j], font, XBrushes.Black, Margin + i * width, _y + (j + 1) * LineHeight - 3);
                }
            }

            _y += count * LineHeight;
        }

        /// <summary>
        /// The lines of the text within the width: broken after the last space that fits, else inside the word.
        /// </summary>
        private List<string> Wrap(string text, XFont font, double width)
        {
            List<string> lines = new List<string>();
            while (text.Length > 0)
            {
                int length = text.Length;
                while (length > 1 && _graphics.MeasureString(text.Substring(0, length), font).Width > width)
                {
                    length--;
                }

                int space = length < text.Length ? text.LastIndexOf(' ', length) : -1;
                length = space > 0 ? space : length;
                lines.Add(text.Substring(0, length).TrimEnd());
                text = text.Substring(length).TrimStart();
            }

            return lines;
        }

        private void NewPage()
        {
            _graphics?.Dispose();
            _page = _document.AddPage();
            _graphics = XGraphics.FromPdfPage(_page);
            _y = Margin;
            _graphics.DrawString(_footer + "   " + _document.PageCount, _font, XBrushes.Gray, Margin, _page.Height.Point - Margin / 2);
        }

        /// <summary>
        /// Finds a sans-serif font file on this machine for PDFsharp: Arial on Windows, else DejaVu Sans.
        /// </summary>
        private class ReportFontResolver : IFontResolver
        {
            public const string Family = "Report Sans";

            private static readonly object Sync = new object();

            private static readonly Dictionary<string, string[]> Files = new Dictionary<string, string[]>
            {
                { "Regular", new[] { "arial.ttf", "DejaVuSans.ttf" } },
                { "Bold", new[] { "arialbd.ttf", "DejaVuSans-Bold.ttf" } }
            };

            public static void Register()
            {
                lock (Sync)
                {
                    if (!(GlobalFontSettings.FontResolver is ReportFontResolver))
                    {
                        GlobalFontSettings.FontResolver = new ReportFontResolver();
                    }
                }
            }

            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
            {
                return new FontResolverInfo(isBold ? "Bold" : "Regular");
            }

            public byte[] GetFont(string faceName)
            {
                string[] folders =
                {
                    Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
                    "/usr/share/fonts/truetype/dejavu",
                    "/usr/share/fonts/TTF",
                    "/usr/share/fonts/dejavu"
                };
                foreach (string file in Files[faceName])
                {
                    foreach (string folder in folders.Where(f => !string.IsNullOrEmpty(f)))
                    {
                        string path = Path.Combine(folder, file);
                        if (File.Exists(path))
                        {
                            return File.ReadAllBytes(path);
                        }
                    }
                }

                throw new FileNotFoundException("No font file found for the report: " + string.Join(", ", Files[faceName]));
            }
        }
    }
}
