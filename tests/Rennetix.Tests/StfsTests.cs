/*
 * Builds small STFS package images in memory, one marked LIVE with one hash table per level and
 * one marked CON with two, writes them to temporary files and checks that Stfs reads their header,
 * lists folders and files, follows block chains, replaces a file in place and writes header edits
 * back. Each image is made by BigEndianWriter jumping to fixed offsets, so every byte not written
 * stays zero. Tests reopen a package where they must show that a change reached the disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Rennetix.IOPackage;
using Rennetix.STFSPackage;
using Xunit;
using static Rennetix.Tests.TestFiles;

namespace Rennetix.Tests
{
    public class StfsTests
    {
        private const uint TitleId = 0x4D5307E6;
        private static readonly byte[] DeviceId = Enumerable.Range(1, 20).Select(i => (byte)i).ToArray();
        private static readonly DateTime Stamp = new DateTime(2020, 5, 17, 13, 45, 30);
        /// <summary>
        /// Lengths are chosen against 0x1000-byte blocks: 100 fits one block, 5000 needs two with
        /// 904 bytes in the second, and 4106 needs two with only 10 bytes in the second, so a chain
        /// that stops early shows up as missing bytes.
        /// </summary>
        private static readonly byte[] Small = Content(100, 1), Big = Content(5000, 2), Con = Content(4106, 3);

        private static byte[] Content(int length, int seed)
        {
            // Each byte is i * 7 + seed cut to a byte, so the seed keeps the contents of different
            // files apart.
            return Enumerable.Range(0, length).Select(i => (byte)(i * 7 + seed)).ToArray();
        }

        private static byte[] Slot(string text)
        {
            // A 0x80-byte field holds at most 64 UTF-16 characters; longer text makes CopyTo
            // throw.
            var slot = new byte[0x80];
            Encoding.BigEndianUnicode.GetBytes(text).CopyTo(slot, 0);
            return slot;
        }

        /// <summary>
        /// The header fields at the offsets HeaderData and Descriptor read, with a file table of
        /// one block at block 0.
        /// </summary>
        private static BigEndianWriter Header(string magic, uint headerSize, byte descriptorFlags, uint allocatedBlocks)
        {
            byte[] packageImage = Png(5, 5), contentImage = Png(7, 7);
            return new BigEndianWriter().Bytes(Encoding.ASCII.GetBytes(magic))
                .At(0x340).U32(headerSize).U32(1).U32(2).U64(0x1000).U32(0xAABBCCDD).U32(1).U32(0).U32(TitleId).U32(0).U32(0)
                .Bytes(1, 2, 3, 4, 5).U64(0xE000112233445566)
                .Bytes(0x24, 0, descriptorFlags, 1, 0, 0, 0, 0).Bytes(new byte[20]).U32(allocatedBlocks).U32(0)
                .At(0x3FD).Bytes(DeviceId).Bytes(Slot("My Save"))
                .At(0xD11).Bytes(Slot("A description"))
                .At(0x1611).Bytes(Slot("Publisher")).Bytes(Slot("Test Game"))
                .At(0x1712).U32((uint)packageImage.Length).U32((uint)contentImage.Length).Bytes(packageImage)
                .At(0x571A).Bytes(contentImage);
        }

        /// <summary>
        /// A file table record: name, flag byte (folder bit and name length), block count twice,
        /// starting block (little-endian), parent, size and two FAT time stamps.
        /// </summary>
        private static byte[] Record(string name, byte flags, int blocks, int start, ushort parent, int size)
        {
            var name28 = new byte[0x28];
            Encoding.ASCII.GetBytes(name).CopyTo(name28, 0);
            // FAT date and time in one value: year since 1980 from bit 25, then month, day, hour
            // and minute, with seconds halved in the low five bits. For this stamp, 2020 gives 40
            // and 30 seconds gives 15, so the even seconds survive the two-second resolution
            // exactly.
            uint stamp = (uint)((Stamp.Year - 1980) << 25 | Stamp.Month << 21 | Stamp.Day << 16 | Stamp.Hour << 11 | Stamp.Minute << 5 | Stamp.Second / 2);
            // Only the low byte of each three-byte little-endian count and start is set, so this
            // helper handles values under 256 only.
            return new BigEndianWriter().Bytes(name28).Bytes(flags)
                .Bytes((byte)blocks, 0, 0, (byte)blocks, 0, 0, (byte)start, 0, 0)
                .U16(parent).U32((uint)size).U32(stamp).U32(stamp).ToArray();
        }

        /// <summary>
        /// A LIVE package, one table per level: the level-0 hash table at 0xB000 and data block n
        /// at 0xB000 + (n + 1) x 0x1000. Block 0 holds the file table: the folder "Saves",
        /// "small.txt" in it, an unused record, then "big.bin" at the root, whose chain runs from
        /// block 3 to block 2.
        /// </summary>
        private static byte[] LivePackage()
        {
            Func<int, long> data = n => 0xB000 + (n + 1) * 0x1000;
            // Each hash entry is 24 bytes, and the 32-bit value at offset 0x14 in it carries the
            // next block: block 3 points to block 2, while the others hold 0xFFFFFF in their low
            // 24 bits, which ends their chains.
            Func<int, long> hash = n => 0xB000 + 24 * n + 0x14;
            return Header("LIVE", 0xAD0E, 0x01, 4)
                .At(hash(0)).U32(0x80FFFFFF).At(hash(1)).U32(0x80FFFFFF).At(hash(2)).U32(0x80FFFFFF).At(hash(3)).U32(0x80000002)
                .At(data(0)).Bytes(Record("Saves", 0x85, 0, 0, 0xFFFF, 0))
                .Bytes(Record("small.txt", 9, 1, 1, 0, Small.Length))
                .Bytes(Record("deleted.bin", 0, 1, 1, 0xFFFF, 10))
                .Bytes(Record("big.bin", 7, 2, 3, 0xFFFF, Big.Length))
                .At(data(1)).Bytes(Small)
                .At(data(3)).Bytes(Big.Take(0x1000).ToArray())
                .At(data(2)).Bytes(Big.Skip(0x1000).ToArray()).ToArray();
        }

        /// <summary>
        /// A CON package whose header size 0x971A gives two tables per level: the descriptor marks
        /// the second level-0 table (0xB000) live, and the first one (0xA000) holds stale entries
        /// that end every chain at once. Data block n lies at 0xA000 + (n + 2) x 0x1000.
        /// </summary>
        private static byte[] ConPackage()
        {
            // Block 0 lands at 0xC000 here too, but only the table at 0xB000 says block 1
            // continues to block 2; reading the stale table at 0xA000 instead would end data.bin
            // after 4096 of its 4106 bytes.
            Func<int, long> data = n => 0xA000 + (n + 2) * 0x1000;
            Func<int, long> live = n => 0xB000 + 24 * n + 0x14;
            Func<int, long> stale = n => 0xA000 + 24 * n + 0x14;
            return Header("CON ", 0x971A, 0x02, 3)
                .At(stale(0)).U32(0x80FFFFFF).At(stale(1)).U32(0x80FFFFFF).At(stale(2)).U32(0x80FFFFFF)
                .At(live(0)).U32(0x80FFFFFF).At(live(1)).U32(0x80000002).At(live(2)).U32(0x80FFFFFF)
                .At(data(0)).Bytes(Record("data.bin", 8, 2, 1, 0xFFFF, Con.Length))
                .At(data(1)).Bytes(Con.Take(0x1000).ToArray())
                .At(data(2)).Bytes(Con.Skip(0x1000).ToArray()).ToArray();
        }

        private static Entries File(Stfs stfs, string name)
        {
            // Single throws when no file has the name or several share it.
            return stfs.FileDirectory.Single(f => f.Name == name);
        }

        [Fact]
        public void ReadsHeaderAndRefusesUnknownMagic()
        {
            string path = TempPath(LivePackage());
            var stfs = new Stfs(path);
            HeaderData header = stfs.HeaderData;
            Assert.Equal(SignatureType.Live, header.SignatureHeaderType);
            Assert.Equal(ContentType.SavedGame, header.ContentType);
            Assert.Equal("4D5307E6", header.TitleID);
            Assert.Equal("Test Game", header.TitleName);
            Assert.Equal("My Save", header.DisplayName);
            Assert.Equal("A description", header.Description);
            Assert.Equal("Publisher", header.PublisherName);
            Assert.Equal("0102030405", header.ConsoleID);
            Assert.Equal("E000112233445566", header.ProfileID);
            Assert.Equal("0102030405060708090A0B0C0D0E0F1011121314", header.DeviceID);
            Assert.Equal(5, header.PackageImage.Width);
            Assert.Equal(7, header.ContentImage.Width);
            stfs.Close();

            // An unknown magic with room for a full header must make the constructor throw;
            // Assert.Throws requires the exact type Exception, not a subclass.
            System.IO.File.WriteAllBytes(path, Encoding.ASCII.GetBytes("XXXX").Concat(new byte[0xC000]).ToArray());
            Assert.Throws<Exception>(() => new Stfs(path));
            System.IO.File.Delete(path);
        }

        [Fact]
        public void ListsFoldersAndFiles()
        {
            string path = TempPath(LivePackage());
            var stfs = new Stfs(path);
            Assert.Equal(new[] {"Saves"}, stfs.FolderDirectory.Select(f => f.Name));
            Assert.Equal(new[] {"small.txt", "big.bin"}, stfs.FileDirectory.Select(f => f.Name));
            // Parent index 0 refers to the first record, Saves, while 0xFFFF stands for the root.
            Assert.Equal("Saves", File(stfs, "small.txt").ParentFolder.Name);
            Assert.Equal("Root", File(stfs, "big.bin").ParentFolder.Name);
            Assert.Equal("100 Bytes", File(stfs, "small.txt").Size);
            // 5000 bytes is 4.8828 KB at 1024 bytes per KB, shown rounded to two places.
            Assert.Equal("4.88 KB", File(stfs, "big.bin").Size);
            Assert.Equal(Stamp, File(stfs, "big.bin").Created);
            Assert.Equal(Stamp, File(stfs, "big.bin").Accessed);
            stfs.Close();
            System.IO.File.Delete(path);
        }

        [Fact]
        public void ExtractsFilesFromBothPackages()
        {
            string live = TempPath(LivePackage()), con = TempPath(ConPackage());
            var stfs = new Stfs(live);
            Assert.Equal(Small, stfs.ExtractFile(File(stfs, "small.txt")));
            Assert.Equal(Big, stfs.ExtractFile(File(stfs, "big.bin")));
            stfs.Close();

            stfs = new Stfs(con);
            Assert.Equal(Con, stfs.ExtractFile(File(stfs, "data.bin")));
            stfs.Close();
            System.IO.File.Delete(live);
            System.IO.File.Delete(con);
        }

        [Fact]
        public void ReplacesFileWithinItsBlocks()
        {
            string path = TempPath(LivePackage());
            var stfs = new Stfs(path);
            byte[] same = Content(4500, 4), shorter = Content(300, 5);
            // 4500 bytes still fits the two blocks big.bin owns, and 300 fits in the first, so
            // both replacements succeed and the size field follows the new length.
            Assert.True(stfs.ReplaceFile(File(stfs, "big.bin"), new RWStream(same, true, true)));
            Assert.Equal(same, stfs.ExtractFile(File(stfs, "big.bin")));
            Assert.True(stfs.ReplaceFile(File(stfs, "big.bin"), new RWStream(shorter, true, true)));
            Assert.Equal("300 Bytes", File(stfs, "big.bin").Size);
            stfs.Close();

            // Taken after closing so the failed replacement below can be shown to leave the file
            // unchanged byte for byte.
            byte[] before = System.IO.File.ReadAllBytes(path);
            stfs = new Stfs(path);
            Assert.Equal(shorter, stfs.ExtractFile(File(stfs, "big.bin")));
            // 9000 bytes would need three blocks, more than the two allocated, so ReplaceFile
            // returns false.
            Assert.False(stfs.ReplaceFile(File(stfs, "big.bin"), new RWStream(Content(9000, 6), true, true)));
            stfs.Close();
            Assert.Equal(before, System.IO.File.ReadAllBytes(path));
            System.IO.File.Delete(path);
        }

        [Fact]
        public void WritesHeaderBack()
        {
            string path = TempPath(ConPackage());
            var stfs = new Stfs(path);
            stfs.HeaderData.DisplayName = "Renamed";
            stfs.HeaderData.TitleName = "Other Game";
            stfs.HeaderData.ConsoleID = "0A0B";
            RWStream io = stfs.MainIo;
            Assert.True(stfs.HeaderData.Write(ref io));
            stfs.Close();

            stfs = new Stfs(path);
            Assert.Equal("Renamed", stfs.HeaderData.DisplayName);
            Assert.Equal("Other Game", stfs.HeaderData.TitleName);
            Assert.Equal("Publisher", stfs.HeaderData.PublisherName);
            // The two-byte ConsoleID goes into the five-byte field with leading zeros, so it reads
            // back as 0000000A0B; fields not set, such as publisher, profile and content image,
            // must survive the rewrite.
            Assert.Equal("0000000A0B", stfs.HeaderData.ConsoleID);
            Assert.Equal("E000112233445566", stfs.HeaderData.ProfileID);
            Assert.Equal(7, stfs.HeaderData.ContentImage.Width);
            stfs.Close();
            System.IO.File.Delete(path);
        }
    }
}
