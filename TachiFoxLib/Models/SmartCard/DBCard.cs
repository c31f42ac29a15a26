/*
 * Holds one company card as kept in the CompanyCards table, which CardDBManager loads and saves,
 * and builds such a card from the data of a read company-card file. convertFrom fills every field
 * except ID, which stays 0 until SaveCard assigns it.
 */
using System;
using TachiFoxLib.Models.Export.Tachodrive;

namespace TachiFoxLib.Models.SmartCard
{
    /// <summary>
    /// A stored company card (table CompanyCards).
    /// </summary>
    public class DBCard : BaseModelData
    {
        /// <summary>
        /// This is 0 until SaveCard sets it from NextId.
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// The chip's serial number: the card is recognised by it when it is read.
        /// </summary>
        public string CardChipIC { get; set; }

        public string CardNumber { get; set; }

        public int CardIssuingMemberState { get; set; }

        public string CardIssuingAuthorityName { get; set; }

        /// <summary>
        /// These dates are null when the file gives no text, through ParseTime; text that
        /// DateTime.Parse cannot read makes it throw out of convertFrom.
        /// </summary>
        public DateTime? CardIssueDate { get; set; }

        public DateTime? CardValidityBegin { get; set; }

        public DateTime? CardExpiryDate { get; set; }

        public string CompanyName { get; set; }

        public string CompanyAddress { get; set; }

        public string CardHolderPreferredLanguage { get; set; }

        /// <summary>
        /// The card of a company-card file read by DataFileReader (not stored).
        /// </summary>
        public static DBCard convertFrom(CompanyData companyData)
        {
            // Missing file sections are replaced by empty objects, so their fields come out with
            // default values instead of failing; a missing chip section leaves CardChipIC null.
            CardIdentification card = companyData.CardIdentification ?? new CardIdentification();
            CompanyCardHolderIdentification company = companyData.CompanyCardHolderIdentification ?? new CompanyCardHolderIdentification();
            return new DBCard
            {
                CardChipIC = companyData.CardChipIdentification?.IcSerialNumber,
                CardNumber = card.CardNumber,
                CardIssuingMemberState = card.CardIssuingMemberState,
                CardIssuingAuthorityName = card.CardIssuingAuthorityName,
                CardIssueDate = DriverCardDataType.ParseTime(card.CardIssueDate),
                CardValidityBegin = DriverCardDataType.ParseTime(card.CardValidityBegin),
                CardExpiryDate = DriverCardDataType.ParseTime(card.CardExpiryDate),
                CompanyName = company.CompanyName,
                CompanyAddress = company.CompanyAddress,
                CardHolderPreferredLanguage = company.CardHolderPreferredLanguage
            };
        }
    }
}
