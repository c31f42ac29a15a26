using System.Collections.Generic;
using System.Data;

namespace TachiFoxLib.Models.Content.SpecialDayModel
{
    /// <summary>
    /// The type IDs the program relies on.
    /// </summary>
    public enum SpecialDayTypes
    {
        /// <summary>
        /// A day of the driver's holiday calendar (read-only).
        /// </summary>
        Holiday = 20
    }

    /// <summary>
    /// A kind of special day, from the table SpecialDayTypes that the schema script fills.
    /// Is26WeekRelevant types count in the 26-week evaluation, as working time where IsWork,
    /// else as credited absence.
    /// </summary>
    public class SpecialDayType : BaseModelData
    {
        public long ID { get; set; }

        public string DescriptionDE { get; set; }

        public string DescriptionFR { get; set; }

        public bool Is26WeekRelevant { get; set; }

        public bool IsWork { get; set; }

        public static List<SpecialDayType> GetSpecialDayTypes()
        {
            List<SpecialDayType> types = new List<SpecialDayType>();
            if (!Database.IsValid)
            {
                return types;
            }

            foreach (DataRow row in Database.Query("SELECT TypeID, DescriptionDE, DescriptionFR, Is26WeekRelevant, IsWork FROM SpecialDayTypes ORDER BY TypeID").Rows)
            {
                types.Add(new SpecialDayType
                {
                    ID = RowValue.Long(row["TypeID"]),
                    DescriptionDE = RowValue.Text(row["DescriptionDE"]),
                    DescriptionFR = RowValue.Text(row["DescriptionFR"]),
                    Is26WeekRelevant = RowValue.Flag(row["Is26WeekRelevant"]),
                    IsWork = RowValue.Flag(row["IsWork"])
                });
            }

            return types;
        }
    }
}
