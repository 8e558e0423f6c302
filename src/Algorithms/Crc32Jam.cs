using System;
using System.Linq;
using System.Text;
using System.IO;
using Rennetix.IOPackage;

namespace Rennetix.Algorithms
{
    /// <summary>
    /// Reflected CRC-32 without a final inversion. The result bytes are big-endian.
    /// </summary>
    public class Crc32Jam
    {
        /// <summary>
        /// Returns the CRC32Jam for Byte
        /// </summary>
        /// <returns>Byte[]</returns>
        /// <param name="buffer">Byte</param>
        public static byte[] Compute(byte[] buffer)
        {
            var values = new uint[256];
            // The reflected CRC-32 table: each entry is its index shifted right eight times,
            // xoring 0xEDB88320 whenever the low bit is set.
            for (uint i = 0; i <= 255; i++)
            {
                var entry = i;
                for (var j = 0; j <= 7; j++)
                    entry = (entry & 1) != 0 ? entry >> 1 ^ 0xEDB88320 : entry >> 1;
                values[i] = entry;
            }
            // With no final xor, an empty buffer returns FF FF FF FF. A null buffer throws in the
            // loop.
            var crc = uint.MaxValue;

            foreach (var b in buffer)
            {
                // Bits go LSB first: the running value shifts right, and its low byte xored with
                // the input byte picks the table entry.
                crc = crc >> 8 ^ values[(crc ^ b) & 255];
            }
            buffer = BitConverter.GetBytes(crc);
            Array.Reverse(buffer);
            return buffer;
        }

        /// <summary>
        /// Returns the CRC32Jam for Byte from location with a count
        /// </summary>
        /// <returns>Byte[]</returns>
        /// <param name="value">Byte[]</param>
        /// <param name="offset">long</param>
        /// <param name="count">int</param>
        public static byte[] Compute(byte[] value, long offset, int count)
        {
            // ReadBytes stops at the end of the array, so an offset past the end checksums an
            // empty range.
            var ms = new MemoryStream(value);
            var br = new BinaryReader(ms);
            br.BaseStream.Position = offset;
            var byteBuffer = br.ReadBytes(count);
            ms.Close();
            br.Close();
            return Compute(byteBuffer);
        }
        /// <summary>
        /// Returns the CRC32Jam for a Stream
        /// </summary>
        /// <returns>Byte[]</returns>
        /// <param name="stream">Stream</param>
        public static byte[] Compute(Stream stream, long offset, int count)
        {
            // Disposing the reader also closes the caller's stream.
            using (var br = new BinaryReader(stream))
            {
                br.BaseStream.Position = offset;
                var result = br.ReadBytes(count);
                br.Close();
                return Compute(result);
            }
        }

        /// <summary>
        /// Returns the CRC32Jam for a Stream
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
