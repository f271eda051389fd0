/*
 * Builds zip archives in memory with System.IO.Compression and reads them with the project's Zip.
 * The test checks entry names in order, one entry's text, and null for an absent name. It also
 * checks the sizes of entries written to a stream that cannot seek, where the sizes follow the
 * data.
 */
namespace ca.talvetec.tests.io
{
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Text;
    using ca.talvetec.utility;
    using Xunit;

    public class ZipTest
    {
        [Fact]
        public void ListsEntriesAndExtractsOne()
        {
            MemoryStream file = new MemoryStream();
            // leaveOpen is true so the stream stays usable after the archive is disposed, which is
            // when the archive finishes writing.
            using (ZipArchive archive = new ZipArchive(file, ZipArchiveMode.Create, true))
            {
                foreach (string name in new string[] { "readme.txt", "level/1.xml" })
                {
                    using (StreamWriter writer = new StreamWriter(archive.CreateEntry(name).Open()))
                        writer.Write(string.Concat(Enumerable.Repeat("contents of " + name + ";", 20)));
                }
            }
            // The stream is rewound so Zip reads from the archive's first byte.
            file.Position = 0;

            Zip zip = new Zip();
            zip.Open(file);

            Assert.Equal(new string[] { "readme.txt", "level/1.xml" }, zip.FileList.Select(h => h.Filename).ToArray());
            using (StreamReader reader = new StreamReader(zip.GetStream("level/1.xml")))
                Assert.Equal(string.Concat(Enumerable.Repeat("contents of level/1.xml;", 20)), reader.ReadToEnd());
            // An absent name gives null rather than an exception.
            Assert.Null(zip.GetStream("absent.txt"));
        }

        /// <summary>
        /// Unseekable only reports CanSeek as false and is still a MemoryStream, so ToArray can
        /// copy out what was written.
        /// </summary>
        private class Unseekable : MemoryStream
        {
            public override bool CanSeek
            {
                get { return false; }
            }
        }

        [Fact]
        public void ListsEntriesWhoseSizesFollowTheirData()
        {
            // Written to a stream it cannot seek, an archive gives each entry's sizes in a data
            // descriptor after its data, and zero in the entry's header.
            MemoryStream file = new Unseekable();
            using (ZipArchive archive = new ZipArchive(file, ZipArchiveMode.Create, true))
            {
                foreach (string name in new string[] { "a.txt", "b.txt", "c.txt" })
                {
                    using (StreamWriter writer = new StreamWriter(archive.CreateEntry(name).Open()))
                        writer.Write("contents of " + name);
                }
            }

            Zip zip = new Zip();
            // A copy in an ordinary MemoryStream is what Zip reads.
            zip.Open(new MemoryStream(file.ToArray()));

            Assert.Equal(new string[] { "a.txt", "b.txt", "c.txt" }, zip.FileList.Select(h => h.Filename).ToArray());
            // The header of c.txt says zero, so this size has to come from the descriptor after
            // its data.
            Assert.Equal("contents of c.txt".Length, zip.FileList[2].UncompressedSize);
        }
    }
}
