using System;

namespace TachiFoxLib.Models.SmartCard
{
    /// <summary>
    /// One reading of a company card (table CompanyCardImports).
    /// </summary>
    public class CardImport : BaseModelData
    {
        public long ID { get; set; }

        public string CardNumber { get; set; }

        public DateTime? TimeStamp { get; set; }
    }
}
