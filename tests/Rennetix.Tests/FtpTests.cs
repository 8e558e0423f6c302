/*
 * Tests how RemoteDirectory parses the text of an FTP directory listing. It covers both the Unix
 * "ls -l" style and the Windows/IIS style. Each line becomes a RemoteFile with a directory flag,
 * name, size, modified date and a full name built from the directory path passed in.
 */
using System;
using Rennetix.FTP;
using Xunit;

namespace Rennetix.Tests
{
    public class FtpTests
    {
        [Fact]
        public void ParsesUnixListing()
        {
            const string listing = "total 8\r\n" +
                                   "drwxr-xr-x 2 owner group 4096 Jan 05 2020 saves\r\n" +
                                   "-rw-r--r-- 1 owner group 1234 Mar 17 2021 profile.gpd\r\n";
            // The "total 8" header line produces no entry, which is why only two entries are
            // expected.
            var directory = new RemoteDirectory(listing, "/hdd/");

            Assert.Equal(2, directory.Content.Count);
            RemoteFile folder = directory.Content[0], file = directory.Content[1];
            Assert.True(folder.IsDirectory);
            Assert.Equal("saves", folder.Name);
            // A Unix date that gives a year and no time of day is read as midnight.
            Assert.Equal(new DateTime(2020, 1, 5), folder.Modefied);
            Assert.False(file.IsDirectory);
            Assert.Equal("profile.gpd", file.Name);
            Assert.Equal(1234UL, file.Size);
            // The full name is the given directory path followed by the entry name.
            Assert.Equal("/hdd/profile.gpd", file.FullName);
            Assert.Equal(new DateTime(2021, 3, 17), file.Modefied);
        }

        [Fact]
        public void ParsesWindowsListing()
        {
            // Windows lines use month-day-two-digit-year dates and 12-hour times with AM/PM.
            // "<DIR>" in the size column marks a directory.
            const string listing = "01-15-20  10:30AM       <DIR>          Content\r\n" +
                                   "02-20-21  03:45PM              5678 my file.bin\r\n";
            var directory = new RemoteDirectory(listing, "/");

            Assert.Equal(2, directory.Content.Count);
            RemoteFile folder = directory.Content[0], file = directory.Content[1];
            Assert.True(folder.IsDirectory);
            Assert.Equal("Content", folder.Name);
            // 10:30AM becomes 10:30 and 03:45PM becomes 15:45, and the two-digit years 20 and 21
            // become 2020 and 2021.
            Assert.Equal(new DateTime(2020, 1, 15, 10, 30, 0), folder.Modefied);
            Assert.False(file.IsDirectory);
            // A name containing a space is kept whole, so everything after the size column is
            // taken as the name.
            Assert.Equal("my file.bin", file.Name);
            Assert.Equal(5678UL, file.Size);
            Assert.Equal(new DateTime(2021, 2, 20, 15, 45, 0), file.Modefied);
        }
    }
}
