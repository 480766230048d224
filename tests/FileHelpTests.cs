/*
 * Covers two file helpers. One builds a throwaway folder tree and checks which files
 * DirFile.GetSearchPatternFiles returns for a set of patterns, and in what order. The other checks
 * where FileSizeConvert.FormatBytes moves from one unit to the next.
 */
using System;
using System.IO;
using System.Linq;
using Common.FileHelp;
using Xunit;

namespace Common.Tests
{
    public class FileHelpTests
    {
        [Fact]
        public void SearchPatternFilesListsTopFolderMatchesGroupedByPattern()
        {
            // A GUID in the folder name keeps runs from sharing a folder, and the finally block
            // deletes the whole tree.
            string folder = Path.Combine(Path.GetTempPath(), "dirfile-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            try
            {
                foreach (string name in new[] { "a.jpg", "b.bmp", "c.txt", "d.jpg", "sub/e.jpg" })
                {
                    File.WriteAllText(Path.Combine(folder, name), name);
                }
                string[] Names(params string[] exts) => DirFile.GetSearchPatternFiles(folder, exts).Select(Path.GetFileName).ToArray();

                // b.bmp must come first because "*.bmp" is the first pattern given. The order of
                // the jpg files within their pattern is not fixed, so they are sorted before
                // comparing, and sub/e.jpg is absent because only the top folder is searched.
                string[] found = Names("*.bmp", "*.jpg");
                Assert.Equal("b.bmp", found[0]);
                Assert.Equal(new[] { "a.jpg", "d.jpg" }, found.Skip(1).OrderBy(n => n));
                // a.jpg matches both patterns and is listed once for each of them, so results are
                // not de-duplicated.
                Assert.Equal(new[] { "a.jpg", "a.jpg" }, Names("a.*", "a.jpg"));
                Assert.Empty(Names("*.png"));
                Assert.Empty(Names());
                // Entries are full paths rooted at the folder that was searched, not bare file
                // names.
                Assert.StartsWith(folder, DirFile.GetSearchPatternFiles(folder, "c.txt")[0]);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FormatBytesSwitchesUnitAtEach1024()
        {
            // The unit changes at each power of 1024: 1023 stays in whole bytes, and 1024 becomes
            // "1.00 KB" with two decimals.
            Assert.Equal("1023 B", FileSizeConvert.FormatBytes(1023));
            Assert.Equal("1.00 KB", FileSizeConvert.FormatBytes(1024));
            Assert.EndsWith(" KB", FileSizeConvert.FormatBytes(1024L * 1024 - 1));
            Assert.Equal("1.00 MB", FileSizeConvert.FormatBytes(1024L * 1024));
            Assert.EndsWith(" MB", FileSizeConvert.FormatBytes(1024L * 1024 * 1024 - 1));
            Assert.Equal("1.00 GB", FileSizeConvert.FormatBytes(1024L * 1024 * 1024));
        }
    }
}
