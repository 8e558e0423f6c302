/*
 * Tests the checksum, CRC, HMAC and SHA-1 classes against fixed expected results. Each digest is
 * computed twice: once over the whole input, and once through an offset overload reading the same
 * bytes from a padded buffer or stream. Matching results show that the offset and length arguments
 * pick out exactly the input bytes. The last test checks that reading through an RWStream gives
 * the same CRC as reading the plain byte array.
 */
using System.IO;
using System.Text;
using Rennetix.Algorithms;
using Rennetix.IOPackage;
using Xunit;

namespace Rennetix.Tests
{
    public class ChecksumTests
    {
        /// <summary>
        /// The nine ASCII digits shared by both CRC tests and the RWStream test.
        /// </summary>
        private static readonly byte[] CheckInput = Encoding.ASCII.GetBytes("123456789");

        /// <summary>
        /// The input placed at offset 3 of a larger buffer, for the offset overloads.
        /// </summary>
        private static byte[] Padded(byte[] data)
        {
            // Three zero bytes go before the data and two after it. For the nine-byte check input
            // this gives a 14-byte buffer with the data at indexes 3 to 11. Reading from offset 3
            // for data.Length bytes then covers the data only, and any overrun would pull in
            // padding and change the digest.
            var buffer = new byte[data.Length + 5];
            data.CopyTo(buffer, 3);
            return buffer;
        }

        [Fact]
        public void Adler32GivesKnownValue()
        {
            byte[] input = Encoding.ASCII.GetBytes("Wikipedia");
            var expected = new byte[] {0x11, 0xE6, 0x03, 0x98};
            Assert.Equal(expected, Adler32.Compute(input));
            // The stream overload is given the start offset and the length rather than relying on
            // the stream's position.
            Assert.Equal(expected, Adler32.Compute(new MemoryStream(Padded(input)), 3, input.Length));
        }

        [Fact]
        public void Checksum32SumsBytes()
        {
            var input = new byte[] {1, 2, 255};
            // The bytes are summed into a 32-bit value with the most significant byte first: 1 + 2
            // + 255 = 258 = 0x00000102, which gives {0, 0, 1, 2}.
            Assert.Equal(new byte[] {0, 0, 1, 2}, Checksum32.Compute(input));
            Assert.Equal(new byte[] {0, 0, 1, 2}, Checksum32.Compute(Padded(input), 3, input.Length));
        }

        [Fact]
        public void Crc32Bzip2GivesCheckValue()
        {
            var expected = new byte[] {0xFC, 0x89, 0x19, 0x18};
            // Crc32Bzip2 and Crc32Jam run over the same input with different expected results, so
            // each class is checked on its own.
            Assert.Equal(expected, Crc32Bzip2.Compute(CheckInput));
            Assert.Equal(expected, Crc32Bzip2.Compute(Padded(CheckInput), 3, CheckInput.Length));
        }

        [Fact]
        public void Crc32JamGivesCheckValue()
        {
            var expected = new byte[] {0x34, 0x0B, 0xC6, 0xD9};
            Assert.Equal(expected, Crc32Jam.Compute(CheckInput));
            Assert.Equal(expected, Crc32Jam.Compute(new MemoryStream(Padded(CheckInput)), 3, CheckInput.Length));
        }

        [Fact]
        public void Hmacmd5GivesRfc2104Value()
        {
            // RFC 2104's second test case.
            var hmac = new Hmacmd5 {Key = Encoding.ASCII.GetBytes("Jefe")};
            byte[] data = Encoding.ASCII.GetBytes("what do ya want for nothing?");
            var expected = new byte[] {0x75, 0x0c, 0x78, 0x3e, 0x6a, 0xb0, 0xb5, 0x03, 0xea, 0xa8, 0x6e, 0x31, 0x0a, 0x5d, 0xb7, 0x38};
            Assert.Equal(expected, hmac.Compute(data));
            // The key is set once through the initializer and kept across both Compute calls, so
            // both must give the same MAC.
            Assert.Equal(expected, hmac.Compute(Padded(data), 3, data.Length));
        }

        [Fact]
        public void Sha1GivesKnownValue()
        {
            byte[] input = Encoding.ASCII.GetBytes("abc");
            var expected = new byte[] {0xA9, 0x99, 0x3E, 0x36, 0x47, 0x06, 0x81, 0x6A, 0xBA, 0x3E, 0x25, 0x71, 0x78, 0x50, 0xC2, 0x6C, 0x9C, 0xD0, 0xD8, 0x9D};
            Assert.Equal(expected, Sha1.Compute(input));
            Assert.Equal(expected, Sha1.Compute(new MemoryStream(Padded(input)), 3, input.Length));
        }

        [Fact]
        public void RWStreamOverloadMatchesByteArrayResult()
        {
            byte[] buffer = Padded(CheckInput);
            // The stream wraps the padded buffer, so offset 3 must skip the three leading zero
            // bytes exactly as the byte-array overload does.
            var stream = new RWStream(buffer, true, true);
            Assert.Equal(Crc32Jam.Compute(CheckInput), Crc32Jam.Compute(stream, 3, CheckInput.Length));
            stream.Close();
        }
    }
}
