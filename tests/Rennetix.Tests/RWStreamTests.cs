/*
 * Tests RWStream, a typed reader and writer over a file. It is run once in each byte order over a
 * temporary file, writing numbers, bytes and fixed-length strings and reading them back. A second
 * test shows that closing a stream opened on the caller's file does not delete that file.
 */
using System.IO;
using Rennetix.IOPackage;
using Xunit;

namespace Rennetix.Tests
{
    public class RWStreamTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void WritesTypedValuesAndReadsThemBack(bool bigEndian)
        {
            var io = new RWStream(bigEndian);
            // Built from only a byte-order flag, the stream works on a temporary file.
            Assert.True(io.Istemp);
            io.WriteUInt8(0xAB);
            io.WriteInt8(-3);
            io.WriteUInt16(0x1234);
            io.WriteInt32(-100000);
            io.WriteUInt32(0xDEADBEEF);
            io.WriteInt64(-1234567890123L);
            io.WriteUInt64(0x0102030405060708UL);
            io.WriteSingle(2.5f);
            io.WriteDouble(-0.125);
            io.WriteBytes(new byte[] {1, 2, 3});
            // Writing an empty array must be harmless and leave the position where it was.
            io.WriteBytes(new byte[0]);
            // The last argument is a length in characters: "Hello" is cut to 3 characters, and
            // "Hi" is padded with NUL characters to 4.
            io.WriteString("Hello", StringType.Unicode, 3);
            io.WriteString("Hi", StringType.Unicode, 4);
            io.WriteString("AB", StringType.Ascii, 2);

            byte[] written = io.ReadAllBytes();
            // Bytes 2 and 3 hold the UInt16, so their order shows which byte order the stream
            // uses.
            Assert.Equal(bigEndian ? new byte[] {0x12, 0x34} : new byte[] {0x34, 0x12}, new[] {written[2], written[3]});
            io.Position = 0;
            Assert.Equal(0xAB, io.ReadUInt8());
            Assert.Equal(-3, io.ReadInt8());
            Assert.Equal(0x1234, io.ReadUInt16());
            Assert.Equal(-100000, io.ReadInt32());
            Assert.Equal(0xDEADBEEF, io.ReadUInt32());
            Assert.Equal(-1234567890123L, io.ReadInt64());
            Assert.Equal(0x0102030405060708UL, io.ReadUInt64());
            Assert.Equal(2.5f, io.ReadSingle());
            Assert.Equal(-0.125, io.ReadDouble());
            Assert.Equal(new byte[] {1, 2, 3}, io.ReadBytes(3));
            Assert.Equal("Hel", io.ReadString(StringType.Unicode, 6));
            Assert.Equal("Hi\0\0", io.ReadString(StringType.Unicode, 8));
            // The numbers take 40 bytes; the 3 raw bytes bring this to 43, then the strings add 3
            // * 2 = 6 and 4 * 2 = 8 bytes, giving 57.
            Assert.Equal(57L, io.Position);
            Assert.Equal("AB", io.ReadString(StringType.Ascii, 2));

            string path = io.Filepath;
            // Close(true) deletes the stream's temporary file.
            io.Close(true);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void CloseKeepsCallersFile()
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, new byte[] {1, 2, 3, 4});
            var io = new RWStream(path, true);
            // This overwrites the first two bytes of the existing file and leaves bytes 3 and 4 as
            // they were.
            io.WriteUInt16(0xFFEE);
            Assert.False(io.Istemp);
            // The same Close(true) leaves the caller's file in place, because this stream is not
            // temporary.
            io.Close(true);
            Assert.Equal(new byte[] {0xFF, 0xEE, 3, 4}, File.ReadAllBytes(path));
            File.Delete(path);
        }
    }
}
