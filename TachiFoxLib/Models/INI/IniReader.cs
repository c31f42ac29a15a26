using System.Security.Cryptography;
using System.Text;

namespace TachiFoxLib.Models.INI
{
    /// <summary>
    /// The signing key of the INI signatures.
    /// </summary>
    public class IniReader
    {
        /// <summary>
        /// The key for an identity (e.g. "TachiFoxPro") and key version: SHA-256 of both.
        /// </summary>
        public byte[] BuildKey(string ident, string version)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(ident + "|" + version));
            }
        }
    }
}
