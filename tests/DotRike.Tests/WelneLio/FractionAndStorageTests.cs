/*
 * Fraction.ToProgress divides top by bottom and gives 0 for a zero bottom. The storage tests use a
 * fresh temporary root per test instance, which Dispose deletes.
 */
using System;
using System.IO;
using WelneLio.Common;
using WelneLio.Storage;
using Xunit;

namespace DotRike.Tests.WelneLioTests
{
    public class FractionTests
    {
        [Fact]
        public void ProgressIsTopOverBottom()
        {
            Assert.Equal(0.15, new Fraction<int>(3, 20).ToProgress(), 10);
            Assert.Equal(1.0, new Fraction<int>(20, 20).ToProgress(), 10);
            // A zero bottom yields 0.0 instead of an infinite or undefined ratio.
            Assert.Equal(0.0, new Fraction<int>(3, 0).ToProgress());
        }
    }

    public class StorageTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "welnelio-storage-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
        }

        [Fact]
        public void KeyValuesAreFilesInNestedFolders()
        {
            // Each OpenFolder call adds a subdirectory, and each key becomes a file of that name
            // holding the value as text.
            var storage = new LocalFolderKeyValueStorage(new LocalFolderStorage(_root).OpenFolder("Development").OpenFolder("DebugInfo"));

            // Reading a key that was never written returns null. Writing again replaces the old
            // value.
            Assert.Null(storage.Read("IsFps"));
            storage.Write("IsFps", "True");
            storage.Write("IsFps", "False");

            Assert.Equal("False", storage.Read("IsFps"));
            Assert.Equal("False", File.ReadAllText(Path.Combine(_root, "Development", "DebugInfo", "IsFps")));
        }

        [Fact]
        public void FilesAreWrittenReadAndDeleted()
        {
            var folder = new LocalFolderStorage(_root).OpenFolder("CloudStorage");
            using (var w = folder.OpenWrite("save")) w.Write(new byte[] { 1, 2, 3 }, 0, 3);

            Assert.True(folder.Exists("save"));
            Assert.Equal(Path.Combine(_root, "CloudStorage"), ((LocalFolderStorage)folder).BasePath);
            using (var r = folder.OpenRead("save")) Assert.Equal(3, r.Length);

            folder.Delete("save");
            // Deleting a file that is already gone does not throw.
            folder.Delete("save");
            Assert.False(folder.Exists("save"));
        }
    }
}
