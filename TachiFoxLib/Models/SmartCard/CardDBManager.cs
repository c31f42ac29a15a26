/*
 * Reads and writes company cards and the records of their readings in the CompanyCards and
 * CompanyCardImports tables, through the database held by BaseModelData. The loading methods
 * return at once when the database is not valid, and they log errors instead of throwing, so they
 * return an empty or partly filled list. The saving methods first take the next ID with NextId and
 * write it into the passed object, then insert the row, and report success as a bool. isEntryInDb
 * is static and is the one member here that lets query errors reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NLog;
using TachiFoxLib.Models.TachoDrive.InternalData.VehicleUnit;

namespace TachiFoxLib.Models.SmartCard
{
    /// <summary>
    /// Stores and loads the company cards and their readings.
    /// </summary>
    public class CardDBManager
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// This is read anew on each access, so it always gives whatever BaseModelData.Database
        /// holds at the time of the call.
        /// </summary>
        private static OleDatabase Database => BaseModelData.Database;

        /// <summary>
        /// All stored company cards, by card number; empty when there is none.
        /// </summary>
        public IEnumerable<DBCard> LoadCards()
        {
            // The list is filled row by row, so if a conversion or the query throws, the rows
            // added so far are still returned: a failure can give a partial list, not just an
            // empty one.
            List<DBCard> cards = new List<DBCard>();
            try
            {
                if (!Database.IsValid)
                {
                    return cards;
                }

                // Rows are sorted by card number and then by ID, so two entries with the same card
                // number, say IDs 7 and 3, come back as 3 then 7.
                DataTable table = Database.Query("SELECT CardID, CardChipIC, CardNumber, CardIssuingMemberState, CardIssuingAuthorityName, CardIssueDate, CardValidityBegin, CardExpiryDate, CompanyName, CompanyAddress, CardHolderPreferredLanguage "
                                                 + "FROM CompanyCards ORDER BY CardNumber, CardID");
                foreach (DataRow row in table.Rows)
                {
                    // Text columns use "as string", so a DBNull value becomes null; numbers and
                    // dates go through RowValue.
                    cards.Add(new DBCard
                    {
                        ID = RowValue.Long(row["CardID"]),
                        CardChipIC = row["CardChipIC"] as string,
                        CardNumber = row["CardNumber"] as string,
                        CardIssuingMemberState = RowValue.Int(row["CardIssuingMemberState"]),
                        CardIssuingAuthorityName = row["CardIssuingAuthorityName"] as string,
                        CardIssueDate = RowValue.Date(row["CardIssueDate"]),
                        CardValidityBegin = RowValue.Date(row["CardValidityBegin"]),
                        CardExpiryDate = RowValue.Date(row["CardExpiryDate"]),
                        CompanyName = row["CompanyName"] as string,
                        CompanyAddress = row["CompanyAddress"] as string,
                        CardHolderPreferredLanguage = row["CardHolderPreferredLanguage"] as string
                    });
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return cards;
        }

        /// <summary>
        /// The last reading of the card: one entry, or none when it was never read.
        /// </summary>
        public IEnumerable<CardImport> LoadLastCardImport(string cardNumber)
        {
            List<CardImport> imports = new List<CardImport>();
            try
            {
                if (!Database.IsValid)
                {
                    return imports;
                }

                // The newest import time comes first, and on equal times the higher ImportID comes
                // first; Take(1) keeps only that row, so of two imports at the same time with IDs
                // 4 and 9, the one with ID 9 is returned.
                DataTable table = Database.Query("SELECT ImportID, CardNumber, ImportTime FROM CompanyCardImports WHERE CardNumber = @cardNumber ORDER BY ImportTime DESC, ImportID DESC", cardNumber);
                imports.AddRange(table.Rows.Cast<DataRow>().Take(1).Select(row => new CardImport
                {
                    ID = RowValue.Long(row["ImportID"]),
                    CardNumber = row["CardNumber"] as string,
                    TimeStamp = RowValue.Date(row["ImportTime"])
                }));
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return imports;
        }

        /// <summary>
        /// True when a company card with this chip is stored.
        /// </summary>
        public static bool isEntryInDb(string chipIc)
        {
            // A null or empty chip number, or a database that is not valid, gives false without
            // any query.
            if (string.IsNullOrEmpty(chipIc) || !Database.IsValid)
            {
                return false;
            }

            object count = Database.Scalar("SELECT COUNT(*) FROM CompanyCards WHERE CardChipIC = @chipIc", chipIc);
            // Convert.ToInt32 accepts whichever numeric type comes back for COUNT(*), and a null
            // scalar counts as not found.
            return count != null && Convert.ToInt32(count) > 0;
        }

        /// <summary>
        /// Stores a new company card.
        /// </summary>
        public bool SaveCard(DBCard card)
        {
            try
            {
                // The ID is written into the caller's card before the insert, so after a failed
                // insert the card still carries the ID it took while the method returns false.
                card.ID = Database.NextId("CompanyCards", "CardID");
                Database.Execute("INSERT INTO CompanyCards (CardID, CardChipIC, CardNumber, CardIssuingMemberState, CardIssuingAuthorityName, CardIssueDate, CardValidityBegin, CardExpiryDate, CompanyName, CompanyAddress, CardHolderPreferredLanguage) "
                                 + "VALUES (@id, @chipIc, @cardNumber, @memberState, @authority, @issueDate, @validityBegin, @expiryDate, @companyName, @companyAddress, @language)",
                                 card.ID,
                                 card.CardChipIC,
                                 card.CardNumber,
                                 card.CardIssuingMemberState,
                                 card.CardIssuingAuthorityName,
                                 RowValue.ToDb(card.CardIssueDate),
                                 RowValue.ToDb(card.CardValidityBegin),
                                 RowValue.ToDb(card.CardExpiryDate),
                                 card.CompanyName,
                                 card.CompanyAddress,
                                 card.CardHolderPreferredLanguage);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Records a reading of a company card (what the home view's readout warning looks at).
        /// </summary>
        public bool SaveCardImport(CardImport cardImport)
        {
            try
            {
                // As in SaveCard, the ID is stored in the passed import even when the insert then
                // fails.
                cardImport.ID = Database.NextId("CompanyCardImports", "ImportID");
                // A missing TimeStamp is stored as the current local time, but the passed object's
                // TimeStamp stays null.
                Database.Execute("INSERT INTO CompanyCardImports (ImportID, CardNumber, ImportTime) VALUES (@id, @cardNumber, @importTime)",
                                 cardImport.ID,
                                 cardImport.CardNumber,
                                 RowValue.ToDb(cardImport.TimeStamp ?? DateTime.Now));
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }
    }
}
