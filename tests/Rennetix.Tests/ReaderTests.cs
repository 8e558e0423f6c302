/*
 * Checks Reader against one fixed byte array read in big-endian and then little-endian order,
 * against a read-only MemoryStream and against a temporary file, and also checks its string and
 * hex-pattern searches. Peeks must return a value without moving Position, and setting Position or
 * IsBigEndian partway through changes where later reads start and how they decode.
 */
using System.IO;
using System.Text;
using Rennetix.IOPackage;
using Xunit;

namespace Rennetix.Tests
{
    public class ReaderTests
    {
        /// <summary>
        /// Laid out for the big-endian reads below: 2 bytes, 3 bytes, 7 bytes, then 3F 80 00 00 as
        /// the single 1.0, with one spare byte at the end.
        /// </summary>
        private static readonly byte[] Data =
        {
            0x12, 0x34, 0xFF, 0xFE, 0xFD, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x3F, 0x80, 0x00, 0x00, 0x00
        };

        [Fact]
        public void ReadsAndPeeksByteArrayInBothOrders()
        {
            var reader = new Reader(Data, true);
            Assert.Equal(0x1234, reader.PeekUInt16());
            Assert.Equal(0L, reader.Position);
            Assert.Equal(0x1234, reader.ReadUInt16());
            // FF FE FD read as a signed 24-bit value is 0xFFFEFD minus 0x1000000, which is -259.
            Assert.Equal(-259, reader.ReadInt24());
            Assert.Equal(0x01020304050607UL, reader.PeekUInt56());
            Assert.Equal(0x01020304050607UL, reader.ReadUInt56());
            Assert.Equal(1.0f, reader.ReadSingle());

            // After rewinding in little-endian order each field comes out reversed: 12 34 becomes
            // 0x3412 and FF FE FD becomes 0xFDFEFF.
            reader.IsBigEndian = false;
            reader.Position = 0;
            Assert.Equal(0x3412, reader.ReadUInt16());
            Assert.Equal(0xFDFEFFu, reader.ReadUInt24());
            Assert.Equal(0x07060504030201UL, reader.ReadUInt56());
            reader.Close();

            reader = new Reader(new MemoryStream(Data, false), true);
            Assert.Equal(0x1234, reader.ReadUInt16());
            reader.Close();
        }

        [Fact]
        public void ReadsFile()
        {
            string path = Path.GetTempFileName();
            var bytes = new byte[] {0x78, 0x56, 0x34, 0x12, 0, 0, 0, 0, 0, 0, 0xF0, 0x3F, 0x41, 0x00, 0x42, 0x00, 0};
            File.WriteAllBytes(path, bytes);
            var reader = new Reader(path, false);
            Assert.Equal(0x12345678, reader.ReadInt32());
            // The eight bytes after the integer end in F0 3F, which little-endian is
            // 0x3FF0000000000000, the double 1.0; peeking leaves them in place for ReadInt64.
            Assert.Equal(1.0, reader.PeekDouble());
            Assert.Equal(0x3FF0000000000000L, reader.ReadInt64());
            Assert.Equal("AB", reader.PeekString(StringType.Unicode, 4));
            Assert.Equal("AB", reader.ReadString(StringType.Unicode, 4));
            reader.Close();
            File.Delete(path);
        }

        [Fact]
        public void SearchesStringsAndHexPatterns()
        {
            var reader = new Reader(Encoding.ASCII.GetBytes("xxHELLOxxHELLOxxxx"), true);
            Assert.Equal(2, reader.SearchString("HELLO", StringType.Ascii));
            Assert.Equal(9, reader.SearchString("HELLO", StringType.Ascii, 3));
            Assert.Equal(-1, reader.SearchString("WORLD", StringType.Ascii));
            Assert.Equal(14, reader.SearchString("xxxx", StringType.Ascii, 11));
            Assert.Equal(new long[] {2, 9}, reader.SearchHexString("48454C4C4F", false));
            Assert.Equal(new long[] {2}, reader.SearchHexString("48454C4C4F", true));
            reader.Position = 0;
            Assert.Equal(2L, reader.SearchHexString("48454C"));
        }
    }
}
