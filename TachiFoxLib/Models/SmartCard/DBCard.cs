using System;

namespace TachiFoxLib.Models.SmartCard
{
    /// <summary>
    /// A stored company card (table CompanyCards).
    /// </summary>
    public class DBCard : BaseModelData
    {
        public long ID { get; set; }

        /// <summary>
        /// The chip's serial number: the card is recognised by it when it is read.
        /// </summary>
        public string CardChipIC { get; set; }

        public string CardNumber { get; set; }

        public int CardIssuingMemberState { get; set; }

        public string CardIssuingAuthorityName { get; set; }

        public DateTime? CardIssueDate { get; set; }

        public DateTime? CardValidityBegin { get; set; }

        public DateTime? CardExpiryDate { get; set; }

        public string CompanyName { get; set; }

        public string CompanyAddress { get; set; }

        public string CardHolderPreferredLanguage { get; set; }
    }
}
