using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TachiFoxLib.Models.Export.Tachodrive
{
    /// <summary>
    /// The content of a driver-card file as DataFileReader writes it (XML root DriverData). Times
    /// are UTC.
    /// </summary>
    [XmlRoot("DriverData")]
    public class DriverData
    {
        public CardChipIdentification CardChipIdentification { get; set; }

        public CardIdentification CardIdentification { get; set; }

        public DriverCardHolderIdentification DriverCardHolderIdentification { get; set; }

        [XmlArrayItem("CardActivityDailyRecord")]
        public List<CardActivityDailyRecord> DriverActivityData { get; set; }

        [XmlArrayItem("CardVehicleRecord")]
        public List<CardVehicleRecord> CardVehiclesUsed { get; set; }

        /// <summary>
        /// When the card was read ("last card download", xs:dateTime); empty when the file has none.
        /// </summary>
        public string LastCardDownload { get; set; }
    }

    public class CardChipIdentification
    {
        [XmlAttribute]
        public string IcSerialNumber { get; set; }
    }

    public class CardIdentification
    {
        [XmlAttribute]
        public int CardIssuingMemberState { get; set; }

        [XmlAttribute]
        public string CardNumber { get; set; }

        [XmlAttribute]
        public string CardIssuingAuthorityName { get; set; }

        [XmlAttribute]
        public string CardIssueDate { get; set; }

        [XmlAttribute]
        public string CardValidityBegin { get; set; }

        [XmlAttribute]
        public string CardExpiryDate { get; set; }
    }

    public class DriverCardHolderIdentification
    {
        [XmlAttribute]
        public string HolderSurname { get; set; }

        [XmlAttribute]
        public string HolderFirstNames { get; set; }

        /// <summary>
        /// yyyy-MM-dd.
        /// </summary>
        [XmlAttribute]
        public string CardHolderBirthDate { get; set; }

        [XmlAttribute]
        public string CardHolderPreferredLanguage { get; set; }
    }

    /// <summary>
    /// The activities of one day (Date is its 00:00 UTC).
    /// </summary>
    public class CardActivityDailyRecord
    {
        [XmlAttribute]
        public DateTime Date { get; set; }

        [XmlAttribute]
        public int DailyPresenceCounter { get; set; }

        [XmlAttribute]
        public int Distance { get; set; }

        [XmlElement("ActivityChangeInfo")]
        public List<ActivityChangeInfo> ActivityChanges { get; set; }
    }

    /// <summary>
    /// An activity change: from Minutes after midnight (UTC) on, Activity (0 rest, 1 availability,
    /// 2 work, 3 driving); Slot 1 is the co-driver slot, CardStatus 1 "card not inserted".
    /// </summary>
    public class ActivityChangeInfo
    {
        [XmlAttribute]
        public int Slot { get; set; }

        [XmlAttribute]
        public int Crew { get; set; }

        [XmlAttribute]
        public int CardStatus { get; set; }

        [XmlAttribute]
        public int Activity { get; set; }

        [XmlAttribute]
        public int Minutes { get; set; }
    }

    public class CardVehicleRecord
    {
        [XmlAttribute]
        public int OdometerBegin { get; set; }

        [XmlAttribute]
        public int OdometerEnd { get; set; }

        [XmlAttribute]
        public DateTime FirstUse { get; set; }

        /// <summary>
        /// Empty while the vehicle is in use.
        /// </summary>
        [XmlAttribute]
        public string LastUse { get; set; }

        [XmlAttribute]
        public string RegistrationNation { get; set; }

        [XmlAttribute]
        public string RegistrationNumber { get; set; }
    }
}
