using System.IO;

namespace Rennetix.Algorithms
{
    using System;

    using Rennetix.IOPackage;

    /// <summary>
    ///     Class para computar o Checksum32 de arrays de dados.
    /// </summary>
    public class Checksum32
    {
        #region Methods

        /// <summary>
        ///     Computa o Checksum32 para o array em questão.
        /// </summary>
        /// <param name="buffer">Array para Checksum32 ser computado.</param>
        /// <returns>Checksum32 do array que foi passado.</returns>
        public static byte[] Compute(byte[] buffer)
        {
            // A plain byte sum that wraps modulo 2^32. For example, {1, 2, 255} gives 258,
            // returned as 00 00 01 02. An empty buffer gives four zero bytes.
            uint checksum = 0;
            foreach (byte b in buffer)
            {
                checksum += b;
            }

            // BitConverter uses host byte order. Reversing it makes the result big-endian on
            // little-endian hosts.
            buffer = BitConverter.GetBytes(checksum);
            Array.Reverse(buffer);
            return buffer;
        }

        public static byte[] Compute(byte[] value, long offset, int count)
        {
            var ms = new MemoryStream(value);
            var br = new BinaryReader(ms);
            br.BaseStream.Position = offset;
            // ReadBytes returns fewer bytes near the end, and the sum covers only those.
            byte[] buffer = br.ReadBytes(count);
            ms.Close();
            br.Close();
            return Compute(buffer);
        }

        public static byte[] Compute(Stream stream, long offset, int count)
        {
            // Disposing the reader also closes the caller's stream.
            using (var br = new BinaryReader(stream))
            {
                br.BaseStream.Position = offset;
                var buffer = br.ReadBytes(count);
                br.Close();

                return Compute(buffer);
            }
        }

        public static byte[] Compute(RWStream stream, long offset, int count)
        {
            // Leaves the shared stream positioned just after the summed range.
            stream.Position = offset;
            byte[] buffer = stream.ReadBytes(count);

            return Compute(buffer);
        }

        #endregion
    }
}
