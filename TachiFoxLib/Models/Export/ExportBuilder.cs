using System.Data;
using MiniExcelLibs;

namespace TachiFoxLib.Models.Export
{
    /// <summary>
    /// Writes an export table to an Excel file (.xlsx).
    /// </summary>
    public static class ExportBuilder
    {
        /// <summary>
        /// Writes the table with its column names as the first row; an existing file is replaced.
        /// </summary>
        public static void Write(DataTable table, string path)
        {
            MiniExcel.SaveAs(path, table, true, "Sheet1", ExcelType.XLSX, null, true);
        }
    }
}
