namespace TachiFoxLib.Models.TachoDrive.InternalData.DataTypes
{
    /// <summary>
    /// A name as the tachograph records it (surname, first names, company name).
    /// </summary>
    public class Name
    {
        public string name { get; set; } = string.Empty;
    }
}
