/*
 * Packs a file twice, a missing file and raw bytes into an in-memory zip, then reopens the zip to
 * check the entry names and contents.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using VeltaNo;
using Xunit;

namespace VeltaNo.Tests
{
    public class ExtensionMethodsTests
    {
        [Fact]
        public void ZipHelpersAddFilesAndContent()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            string file = Path.Combine(dir, "sub", "a.txt");
            File.WriteAllText(file, "hello");

            var stream = new MemoryStream();
            // leaveOpen keeps the MemoryStream usable, so it can be read back below.
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                zip.AddFileIfExists(file);
                // Removing the folder prefix from the full path yields the entry name sub/a.txt;
                // without the prefix, the name is just the file name.
                zip.AddFileIfExists(file, dir + Path.DirectorySeparatorChar);
                // A missing file adds no entry, so only three entries are expected.
                zip.AddFileIfExists(Path.Combine(dir, "missing.txt"));
                zip.CreateEntry("b.bin").SetContent(new byte[] { 1, 2, 3 });
            }
            // Deleting the files first proves that the archive holds copies of their content.
            Directory.Delete(dir, true);

            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read))
            {
                // The entries keep the order in which they were added.
                Assert.Equal(new[] { "a.txt", Path.Combine("sub", "a.txt"), "b.bin" }, zip.Entries.Select(e => e.FullName));
                Assert.Equal("hello", new StreamReader(zip.Entries[1].Open()).ReadToEnd());
                var content = new MemoryStream();
                zip.Entries[2].Open().CopyTo(content);
                Assert.Equal(new byte[] { 1, 2, 3 }, content.ToArray());
            }
        }
    }
}
