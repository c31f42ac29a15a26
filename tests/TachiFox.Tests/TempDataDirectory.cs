using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TachiFox.Tests
{
    /// <summary>
    /// A fresh folder for the test's database: the library takes the application domain's
    /// DataDirectory as its database folder.
    /// </summary>
    public class TempDataDirectory : IDisposable
    {
        public TempDataDirectory()
        {
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "tf-test-" + Guid.NewGuid().ToString("N")) + System.IO.Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Path);
            AppDomain.CurrentDomain.SetData("DataDirectory", Path);
        }

        public string Path { get; }

        public void Dispose()
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", null);
            Directory.Delete(Path, true);
        }
    }
}
