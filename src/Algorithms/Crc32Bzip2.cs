using System;
using System.Linq;
using System.Text;
using System.IO;
using Rennetix.IOPackage;

namespace Rennetix.Algorithms
{
    /// <summary>
    /// CRC-32 processed MSB first, starting from all ones and inverted at the end. The result bytes
    /// are big-endian.
    /// </summary>
    public class Crc32Bzip2
    {
        /// <summary>
        /// Returns the CRC32Bzip2 for Byte
        /// </summary>
        /// <returns>Byte[]</returns>
        /// <param name="bytes">Byte</param>
        public static byte[] Compute(byte[] bytes)
        {
            // The 256-entry table is rebuilt on every call.
            var table = new uint[256];

            for (var i = 0; i <= 255; i++)
            {
                // Each entry starts with its index in the top byte and is shifted left eight
                // times, xoring 79764919 whenever the top bit (2147483648, i.e. 1 << 31) is set.
                var entry = (Convert.ToUInt32(i) << 24);
                for (var j = 0; j <= 7; j++)
                    if ((entry & 2147483648) != 0)
                        entry = ((entry << 1) ^ 79764919);
                    else entry = (entry << 1);
                table[i] = entry;
            }
            var result = uint.MaxValue;
            // A null array throws here. An empty one gives 00 00 00 00, because the all-ones start
            // is inverted straight back.
            foreach (var b in bytes)
            {
                // Since bits go MSB first, the index is the top byte of the running value xored
                // with the input byte.
                var tableLook = ((Convert.ToInt32(result >> 24) ^ b) & 255);
                result = result << 8 ^ table[tableLook];
            }
            result ^= uint.MaxValue;
            bytes = BitConverter.GetBytes(result);
            Array.Reverse(bytes);
            return bytes;
        }

        /// <summary>
        /// Returns the CRC32Bzip2 for Byte from location with a count
        /// </summary>
        /// <returns>Byte[]</returns>
        /// <param name="value">Byte[]</param>
        /// <param name="offset">long</param>
        /// <param name="count">int</param>
        public static byte[] Compute(byte[] value, long offset, int count)
        {
            var ms = new MemoryStream(value);
            var br = new BinaryReader(ms);
            br.BaseStream.Position = offset;
            var byteBuffer = br.ReadBytes(count);
            ms.Close();
            br.Close();
            return Compute(byteBuffer);
        }
        /// <summary>
        /// Returns the CRC32Bzip2 for a Stream
        /// </summary>
        /// <returns>Byte[]</returns>
        /// <param name="stream">Stream</param>
        public static byte[] Compute(Stream stream, long offset, int count)
        {
            // Disposing the reader also closes the caller's stream, so the stream can't be reused
            // after this call.
            using (var br = new BinaryReader(stream))
            {
                br.BaseStream.Position = offset;
                var result = br.ReadBytes(count);
                br.Close();
                return Compute(result);
            }
        }

        /// <summary>
        /// Returns the CRC32Bzip2 for a Stream
        /// </summary>
        /// <returns>Byte[]</returns>
        /// <param name="stream">Stream</param>
        public static byte[] Compute(RWStream stream, long offset, int count)
        {
            stream.Position = offset;
            var result = stream.ReadBytes(count);
            return Compute(result);
        }
    }
}
