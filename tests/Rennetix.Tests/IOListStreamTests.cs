/*
 * Tests IOListStream, a Stream backed by a List<byte>. Writes go into the caller's list,
 * overwriting at the position and extending it past the end. The tests cover typed reads and
 * writes in big-endian (the default) and little-endian order, ASCII and UTF-16 strings, peeking,
 * jumping back, windows set by an offset, inserting and deleting, and searching and replacing byte
 * patterns.
 */
using System.Collections.Generic;
using System.Text;
using Rennetix.IOPackage;
using Xunit;

namespace Rennetix.Tests
{
    public class IOListStreamTests
    {
        [Fact]
        public void WritesAndReadsBackTypedValuesInBothOrders()
        {
            // The list starts with one byte, and the first write overwrites it and then extends
            // the list.
            var list = new List<byte> {0};
            var io = new IOListStream(list);
            io.WriteUInt32(0x11223344);
            io.WriteInt16(-2);
            io.WriteUInt24(0x123456);
            io.WriteInt64(-5);
            io.WriteSingle(1.5f);
            io.WriteUInt32(0x11223344, IOListStream.EndianType.Little);
            io.WriteString("Hi", IOListStream.StringType.Unicode, IOListStream.EndianType.Little);

            // The default order is big-endian: -2 as an Int16 is FF FE, and UInt24 writes three
            // bytes.
            Assert.Equal(new byte[] {0x11, 0x22, 0x33, 0x44, 0xFF, 0xFE, 0x12, 0x34, 0x56}, list.GetRange(0, 9).ToArray());
            // The little-endian UInt32 starts at byte 21: 4 + 2 + 3 + 8 + 4 = 21.
            Assert.Equal(new byte[] {0x44, 0x33, 0x22, 0x11}, list.GetRange(21, 4).ToArray());

            io.Position = 0;
            Assert.Equal(0x11223344u, io.ReadUInt32());
            Assert.Equal(-2, io.ReadInt16());
            // PeekUInt24 does not move the position, so the following ReadUInt24 returns the same
            // value.
            Assert.Equal(0x123456u, io.PeekUInt24());
            Assert.Equal(0x123456u, io.ReadUInt24());
            Assert.Equal(-5L, io.ReadInt64());
            Assert.Equal(1.5f, io.ReadSingle());
            Assert.Equal(0x11223344u, io.ReadUInt32(IOListStream.EndianType.Little));
            // The length passed to ReadString counts bytes, not characters: "Hi" in UTF-16 takes 4
            // bytes.
            Assert.Equal("Hi", io.ReadString(IOListStream.StringType.Unicode, 4, IOListStream.EndianType.Little));
        }

        [Fact]
        public void WritesAndReadsTextInStoredOrder()
        {
            var list = new List<byte> {0};
            var io = new IOListStream(list);
            io.WriteString("hi", IOListStream.StringType.ASCII);
            io.WriteString("hi", IOListStream.StringType.Unicode);
            // The default Unicode order is big-endian, so "hi" becomes 00 68 00 69 after the two
            // ASCII bytes.
            Assert.Equal(new byte[] {0x68, 0x69, 0, 0x68, 0, 0x69}, list.ToArray());

            io.Position = 0;
            Assert.Equal("hi", io.PeekString(IOListStream.StringType.ASCII, 2));
            Assert.Equal("hi", io.ReadString(IOListStream.StringType.ASCII, 2));
            Assert.Equal("hi", io.ReadString(IOListStream.StringType.Unicode, 4));
        }

        [Fact]
        public void ReadsIntoTheCallersBufferAndJumpsBack()
        {
            var list = new List<byte> {1, 2, 3, 4, 5, 6, 7, 8};
            var io = new IOListStream(list);
            var buffer = new byte[5];
            // Read fills the caller's buffer starting at the given offset (index 1) and returns
            // the number of bytes read.
            Assert.Equal(2, io.Read(buffer, 1, 2));
            Assert.Equal(new byte[] {0, 1, 2, 0, 0}, buffer);
            io.ReadUInt32();
            // ReadUInt32 moved the position from 2 to 6. Jumpback returns it to where that last
            // read started.
            io.Jumpback();
            Assert.Equal(2L, io.Position);

            io.Position = 0;
            var copy = new System.IO.MemoryStream();
            io.CopyTo(copy);
            Assert.Equal(list.ToArray(), copy.ToArray());

            // SetLength extends both the stream and the array built from it to 10 bytes.
            io.SetLength(10);
            Assert.Equal(10L, io.Length);
            Assert.Equal(10, io.ToArray().Length);
        }

        [Fact]
        public void ReadsWritesAndSeeksWithinAWindow()
        {
            var list = new List<byte> {1, 2, 3, 4, 5, 6};
            // Position 0 of this stream is index 2 of the list, so reads and writes go to the list
            // shifted by 2.
            var io = new IOListStream(list, 2, 3);
            Assert.Equal(new byte[] {3, 4}, io.ReadBytes(2, IOListStream.EndianType.Little));
            io.Position = 0;
            io.WriteBytes(new byte[] {9}, IOListStream.EndianType.Little);
            Assert.Equal(new byte[] {1, 2, 9, 4, 5, 6}, list.ToArray());
            // Seek works in window positions: position 2 is list index 4, which holds 5.
            Assert.Equal(2L, io.Seek(2, System.IO.SeekOrigin.Begin));
            Assert.Equal(5, io.ReadUInt8());
        }

        [Fact]
        public void BuildsAStreamFromNothing()
        {
            // Without a list argument the stream starts empty and grows as it is written to.
            var io = new IOListStream();
            io.Write(new byte[] {1, 2, 3}, 0, 3);
            io.WriteUInt24(0xFEDCBA);
            Assert.Equal(new byte[] {1, 2, 3, 0xFE, 0xDC, 0xBA}, io.ToArray());
            io.Position = 3;
            Assert.Equal(0xFEDCBAu, io.ReadUInt24());
        }

        [Fact]
        public void InsertsAndDeletesBytes()
        {
            var list = new List<byte> {1, 2, 3, 4};
            var io = new IOListStream(list);
            // InsertBytes places the bytes before the given index and moves the rest along.
            io.InsertBytes(new byte[] {9, 8}, 1);
            Assert.Equal(new byte[] {1, 9, 8, 2, 3, 4}, list.ToArray());
            io.DeleteBytes(1, 2);
            Assert.Equal(new byte[] {1, 2, 3, 4}, list.ToArray());
            // Asking to delete 10 bytes from index 2 removes only the 2 bytes that remain.
            io.DeleteBytes(2, 10);
            Assert.Equal(new byte[] {1, 2}, list.ToArray());
            Assert.Equal(new byte[] {1, 2}, io.ToArray());
        }

        [Fact]
        public void SearchesAndReplacesBytes()
        {
            var list = new List<byte>(Encoding.ASCII.GetBytes("aaXYbbXYccXYdddd"));
            var io = new IOListStream(list);
            byte[] pattern = Encoding.ASCII.GetBytes("XY");

            // Matches are returned as start offsets within the stream: 2, 6 and 10 in
            // "aaXYbbXYccXYdddd".
            Assert.Equal(new List<long> {2, 6, 10}, io.SearchBytes(pattern));
            // Starting the search at 3 skips the match at 2, and true stops after the first match
            // found.
            Assert.Equal(new List<long> {6}, io.SearchBytes(pattern, 3, true));

            // With true only the first match is replaced, and the return value is the number of
            // replacements.
            Assert.Equal(1, io.ReplaceBytes(Encoding.ASCII.GetBytes("ZW"), pattern, IOListStream.EndianType.Little, true));
            Assert.Equal("aaZWbbXYccXYdddd", Encoding.ASCII.GetString(list.ToArray()));
            Assert.Equal(2, io.ReplaceBytes(Encoding.ASCII.GetBytes("QR"), pattern, IOListStream.EndianType.Little));
            Assert.Equal("aaZWbbQRccQRdddd", Encoding.ASCII.GetString(list.ToArray()));
            Assert.Equal(1, io.ReplaceBytes(Encoding.ASCII.GetBytes("UV"), Encoding.ASCII.GetBytes("ZW")));
            Assert.Equal("aaUVbbQRccQRdddd", Encoding.ASCII.GetString(list.ToArray()));
            // "dd" also starts at 12 and 13, but a search starting at 14 reports only the match at
            // 14.
            Assert.Equal(new List<long> {14}, io.SearchBytes(Encoding.ASCII.GetBytes("dd"), 14));
        }
    }
}
