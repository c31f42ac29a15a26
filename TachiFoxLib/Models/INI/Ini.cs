using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using TachiFoxLib.Models.INI.IniModel;

namespace TachiFoxLib.Models.INI
{
    /// <summary>
    /// The licence file of the installation (in the user storage folder): XML with the sections
    /// Installation, Status, IniFile, Client and Portal. The portal writes it; its signature
    /// (IniSignature) is made over the bytes of WriteToFileBytes.
    /// </summary>
    [XmlRoot("TachiFox")]
    public class Ini
    {
        public static readonly string FileName = "TachiFox.ini";

        internal const string RegistryValueName = "Data";

        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(Ini));

        public Ini()
        {
        }

        public Ini(string filePath)
        {
            FilePath = filePath;
        }

        [XmlAttribute]
        public string Version { get; set; }

        public Ini_Installation Installation { get; set; }

        public Ini_Status Status { get; set; }

        public Ini_IniFile IniFile { get; set; }

        public Ini_Client Client { get; set; }

        public Ini_Portal Portal { get; set; }

        [XmlIgnore]
        public string FilePath { get; set; }

        [XmlIgnore]
        public bool IsExist => File.Exists(FilePath);

        /// <summary>
        /// The root element and the version attribute are the format's own ("TachiFox", "Version").
        /// </summary>
        public static Ini CreateIni(string filePath, string rootName, string versionAttribute, string version,
            Ini_Installation installation, Ini_Status status, Ini_IniFile iniFile, Ini_Client client, Ini_Portal portal)
        {
            return new Ini(filePath)
            {
                Version = version, Installation = installation, Status = status, IniFile = iniFile, Client = client,
                Portal = portal
            };
        }

        /// <summary>
        /// True when the signature built over this INI has the code of the stored one.
        /// </summary>
        public bool IsValid(IniSignature builtSignature, IniSignature storedSignature)
        {
            return builtSignature?.Info?.Code != null && builtSignature.Info.Code == storedSignature?.Info?.Code;
        }

        public static Ini ReadFromFile(string filePath)
        {
            Ini ini = ReadFromBytes(File.ReadAllBytes(filePath));
            ini.FilePath = filePath;
            return ini;
        }

        public static Ini ReadFromBytes(byte[] bytes)
        {
            return (Ini)Deserialize(serializer, bytes);
        }

        public void WriteToFile()
        {
            File.WriteAllBytes(FilePath, WriteToFileBytes());
        }

        /// <summary>
        /// The bytes the file holds (UTF-8 XML).
        /// </summary>
        public byte[] WriteToFileBytes()
        {
            return Serialize(serializer, this);
        }

        /// <summary>
        /// The bytes sent to the portal: the same as the file's.
        /// </summary>
        public byte[] WriteToBytes()
        {
            return WriteToFileBytes();
        }

        /// <summary>
        /// Keeps an encrypted copy in HKLM\subKey (needs administrator rights).
        /// </summary>
        public bool SaveToRegistry(string subKey, string cryptoKey)
        {
            return RegistryProvider.SetHKLMSubKeyEntryValue(subKey, RegistryValueName,
                RegistryCipher.Encrypt(WriteToFileBytes(), cryptoKey));
        }

        internal static byte[] Serialize(XmlSerializer xmlSerializer, object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true };
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    xmlSerializer.Serialize(writer, value);
                }

                return stream.ToArray();
            }
        }

        internal static object Deserialize(XmlSerializer xmlSerializer, byte[] bytes)
        {
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                return xmlSerializer.Deserialize(stream);
            }
        }
    }
}
