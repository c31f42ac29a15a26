using System;
using System.IO;
using System.Security.Cryptography;
using System.Xml.Serialization;
using TachiFoxLib.Models.INI.IniSignatureModel;

namespace TachiFoxLib.Models.INI
{
    /// <summary>
    /// The signature of the INI file (file beside it and an encrypted registry copy): its Info.Code
    /// is an HMAC-SHA256 over the INI bytes with a key from IniReader.BuildKey. The same signs the
    /// data export packages.
    /// </summary>
    [XmlRoot("TachiFoxSignature")]
    public class IniSignature
    {
        public static readonly string FileName = "TachiFox.sig";

        private static readonly XmlSerializer serializer = new XmlSerializer(typeof(IniSignature));

        /// <summary>
        /// Who made the signature (IniSign_Info.Creator); the portal's signatures are marked 2.
        /// </summary>
        public enum CreatorOfSignature
        {
            Client = 1
        }

        public IniSignature()
        {
        }

        public IniSignature(string filePath)
        {
            FilePath = filePath;
        }

        [XmlAttribute]
        public string Version { get; set; }

        public IniSign_Info Info { get; set; }

        [XmlIgnore]
        public string FilePath { get; set; }

        public static string CreateSignatureCode(byte[] data, byte[] key)
        {
            using (HMACSHA256 hmac = new HMACSHA256(key))
            {
                return BitConverter.ToString(hmac.ComputeHash(data)).Replace("-", string.Empty);
            }
        }

        public static IniSignature CreateIniSignature(string filePath, string version, IniSign_Info info)
        {
            return new IniSignature(filePath) { Version = version, Info = info };
        }

        public static IniSignature ReadFromFile(string filePath)
        {
            IniSignature signature = ReadFromBytes(File.ReadAllBytes(filePath));
            signature.FilePath = filePath;
            return signature;
        }

        public static IniSignature ReadFromBytes(byte[] bytes)
        {
            return (IniSignature)Ini.Deserialize(serializer, bytes);
        }

        /// <summary>
        /// The signature stored in HKLM\subKey, or null when there is none that opens with this key.
        /// </summary>
        public static IniSignature ReadFromRegistry(string subKey, string cryptoKey)
        {
            string text = RegistryProvider.GetValueFromHKLMSubKeyEntry(subKey, Ini.RegistryValueName);
            byte[] bytes = string.IsNullOrEmpty(text) ? null : RegistryCipher.Decrypt(text, cryptoKey);
            return bytes == null ? null : ReadFromBytes(bytes);
        }

        public void WriteToFile()
        {
            File.WriteAllBytes(FilePath, Ini.Serialize(serializer, this));
        }

        public bool SaveToRegistry(string subKey, string cryptoKey)
        {
            return RegistryProvider.SetHKLMSubKeyEntryValue(subKey, Ini.RegistryValueName,
                RegistryCipher.Encrypt(Ini.Serialize(serializer, this), cryptoKey));
        }

        /// <summary>
        /// Also records Info.Creator in the value creatorValueName.
        /// </summary>
        public bool SaveToRegistry(string subKey, string cryptoKey, string creatorValueName)
        {
            return SaveToRegistry(subKey, cryptoKey)
                   && RegistryProvider.SetHKLMSubKeyEntryValue(subKey, creatorValueName, Info?.Creator.ToString());
        }
    }
}
