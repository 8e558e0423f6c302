/*
 * Tests FileAndFolder.SimpleBackup, which copies a file to the same path with ".bk" appended. By
 * default it replaces an existing backup; passing false keeps the old one.
 */
using System.IO;
using Rennetix.IOPackage;
using Xunit;

namespace Rennetix.Tests
{
    public class FileAndFolderTests
    {
        [Fact]
        public void SimpleBackupCopiesAndKeepsExistingBackupWithoutOverwrite()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "first");
                FileAndFolder.SimpleBackup(path);
                Assert.Equal("first", File.ReadAllText(path + ".bk"));

                File.WriteAllText(path, "second");
                FileAndFolder.SimpleBackup(path, false);
                // With overwrite turned off, the existing backup still holds the first contents
                // even though the file has changed.
                Assert.Equal("first", File.ReadAllText(path + ".bk"));

                FileAndFolder.SimpleBackup(path);
                Assert.Equal("second", File.ReadAllText(path + ".bk"));
            }
            finally
            {
                // The finally block removes both the file and its backup even when an assertion
                // fails.
                File.Delete(path);
                File.Delete(path + ".bk");
            }
        }
    }
}
