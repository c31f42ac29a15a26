namespace TachiFoxLib.Models.INI.IniSignatureModel
{
    /// <summary>
    /// What a signature says: the program and file, the INI's last write and the signing time,
    /// the code and who made it (IniSignature.CreatorOfSignature; 2 = the portal).
    /// </summary>
    public class IniSign_Info
    {
        public string Program { get; set; }

        public string SignatureFile { get; set; }

        public string IniLastWrite { get; set; }

        public string Created { get; set; }

        public string KeyVersion { get; set; }

        public string Code { get; set; }

        public int Creator { get; set; }

        public static IniSign_Info CreateInfo(string program, string signatureFile, string iniLastWrite, string created,
            string keyVersion, string code, IniSignature.CreatorOfSignature creator)
        {
            return new IniSign_Info
            {
                Program = program, SignatureFile = signatureFile, IniLastWrite = iniLastWrite, Created = created,
                KeyVersion = keyVersion, Code = code, Creator = (int)creator
            };
        }
    }
}
