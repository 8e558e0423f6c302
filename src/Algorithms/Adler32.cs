using System;
using System.Linq;
using System.Text;
using System.IO;
using Rennetix.IOPackage;

namespace Rennetix.Algorithms
{
    /// <summary>
    /// Adler-32 checksum. Every overload returns 4 bytes, big-endian, with b in the high half and a
    /// in the low half.
    /// </summary>
    public class Adler32
    {
        /// <summary>
        /// Returns the Adler Checksum for Byte
        /// </summary>
        /// <returns>Byte[]</returns>
        /// <param name="buffer">Byte</param>
        public static byte[] Compute(byte[] buffer)
        {
            // 65521 is the Adler-32 modulus. Reducing at each step keeps a and b below it, so the
            // sums never overflow a uint.
            const uint baseValue = 65521;
            var a = 1U;
            uint b = 0;

            // A null buffer counts as empty and gives 00 00 00 01. Example: the single byte 0x61
            // gives a = 98 and b = 98, so 00 62 00 62.
            if (buffer != null)
            {
                foreach (var value in buffer)
                {
                    a = (a + value)%baseValue;
                    b = (b + a)%baseValue;
                }
            }
            var returnbuffer = BitConverter.GetBytes(b << 16 | a);
            // BitConverter gives little-endian bytes here, and reversing them makes the result
            // big-endian.
            Array.Reverse(returnbuffer);
            return returnbuffer;
        }

        /// <summary>
        /// Returns the Adler Checksum for Byte from location with a count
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
            // ReadBytes returns fewer bytes when the range passes the end, so a short range is
            // checksummed as it is.
            var byteBuffer = br.ReadBytes(count);
            ms.Close();
            br.Close();
            return Compute(byteBuffer);
        }

        /// <summary>
        /// Returns the Adler Checksum for a Stream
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
        /// Returns the Adler Checksum for a Stream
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
