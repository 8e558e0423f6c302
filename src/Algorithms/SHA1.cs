/*
 * Computes SHA-1 digests of a whole byte array, of a slice of one, or of a byte range taken from a
 * stream. The two stream overloads seek to the offset, read up to count bytes into a new array and
 * hash it through the single-array overload. Each call creates and disposes its own provider, so
 * no hashing state is shared between calls.
 */
using System.IO;
using System.Security.Cryptography;
using System.Diagnostics.CodeAnalysis;
using Rennetix.IOPackage;

namespace Rennetix.Algorithms
{
    [SuppressMessage("Microsoft.Design", "CA1020:AvoidNamespacesWithFewTypes", Justification = "My software.")]
    [SuppressMessage("Microsoft.Design", "CA1052:StaticHolderTypesShouldBeSealed", Justification = "I made it.")]
    public class Sha1
    {
        #region Methods
        public static byte[] Compute(byte[] buffer)
        {
            using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
            {
                return sha1.ComputeHash(buffer);
            }
        }
        public static byte[] Compute(byte[] buffer, int offset, int count)
        {
            using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
            {
                return sha1.ComputeHash(buffer, offset, count);
            }
        }
        public static byte[] Compute(Stream stream, long offset, int count)
        {
            BinaryReader reader = new BinaryReader(stream);
            reader.BaseStream.Position = offset;
            byte[] toHash = reader.ReadBytes(count);
            // Closing the reader also closes the caller's stream. ReadBytes returns fewer bytes at
            // end of stream, and only those bytes are hashed.
            reader.Close();
            return Compute(toHash);
        }
        public static byte[] Compute(RWStream stream, long offset, int count)
        {
            // Unlike the Stream overload, this one never closes the stream.
            stream.Position = offset;
            byte[] toHash = stream.ReadBytes(count);
            return Compute(toHash);
        }
        #endregion
    }
}
