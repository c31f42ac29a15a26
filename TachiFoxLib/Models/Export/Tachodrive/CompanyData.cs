using System.Xml.Serialization;

namespace TachiFoxLib.Models.Export.Tachodrive
{
    /// <summary>
    /// The content of a company-card file as DataFileReader writes it (XML root CompanyData).
    /// </summary>
    [XmlRoot("CompanyData")]
    public class CompanyData
    {
        public CardChipIdentification CardChipIdentification { get; set; }

        public CardIdentification CardIdentification { get; set; }

        public CompanyCardHolderIdentification CompanyCardHolderIdentification { get; set; }
    }

    public class CompanyCardHolderIdentification
    {
        [XmlAttribute]
        public string CompanyName { get; set; }

        [XmlAttribute]
        public string CompanyAddress { get; set; }

        [XmlAttribute]
        public string CardHolderPreferredLanguage { get; set; }
    }
}
