/*
 * Zips one folder with a password into a fresh temporary root and unzips it with the same
 * password. It compares the bytes, then expects a different password to throw. The root is created
 * per test instance and deleted in Dispose.
 */
using System;
using System.IO;
using TachiFox.Helpers;
using Xunit;

namespace TachiFox.Tests
{
    public class ZipManagerTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "tf-zip-" + Guid.NewGuid().ToString("N"));

        public ZipManagerTests()
        {
            Directory.CreateDirectory(Path.Combine(_root, "in"));
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public void PasswordZipComesBackByteEqualAndWrongPasswordFails()
        {
            byte[] content = new byte[5000];
            // A fixed seed gives the same 5000 random bytes on every run. Random content also
            // means the round trip must be exact byte for byte.
            new Random(7).NextBytes(content);
            File.WriteAllBytes(Path.Combine(_root, "in", "M_20260101_1200_ZH123.DDD"), content);
            string zip = Path.Combine(_root, "export.zip");

            ZipManager.ZipFilesPass(Path.Combine(_root, "in"), zip, "secret", 9);
            string outDir = Path.Combine(_root, "out");
            ZipManager.UnZipFilesPass(zip, outDir, "secret", false);

            // The extracted path contains the "in" folder, so the archive keeps the source
            // folder's name above its files.
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(outDir, "in", "M_20260101_1200_ZH123.DDD")));
            Assert.ThrowsAny<Exception>(() => ZipManager.UnZipFilesPass(zip, Path.Combine(_root, "wrong"), "other", false));
        }
    }
}
