/*
 * Tests the RC4 class against a known key and plaintext. RC4 is symmetric, so a fresh instance
 * with the same key turns the ciphertext back into plaintext. An empty key must be rejected when
 * it is set.
 */
using System.Security.Cryptography;
using System.Text;
using Rennetix.Encryptions;
using Xunit;

namespace Rennetix.Tests
{
    public class RC4Tests
    {
        [Fact]
        public void EncryptsKnownVectorAndFreshInstanceDecrypts()
        {
            byte[] key = Encoding.ASCII.GetBytes("Key");
            byte[] data = Encoding.ASCII.GetBytes("Plaintext");

            // The data array is encrypted in place.
            new RC4(ref key).TransformBlock(ref data);
            Assert.Equal(new byte[] {0xBB, 0xF3, 0x16, 0xE8, 0xD9, 0x40, 0xAF, 0x0A, 0xD3}, data);

            // A new instance is needed: its keystream starts from the beginning, while the first
            // instance's keystream has already moved past these bytes.
            new RC4(ref key).TransformFinalBlock(ref data);
            Assert.Equal("Plaintext", Encoding.ASCII.GetString(data));
        }

        [Fact]
        public void EmptyKeyIsRefused()
        {
            var rc4 = new RC4();
            // Setting an empty key throws CryptographicException.
            Assert.Throws<CryptographicException>(() => rc4.Key = new byte[0]);
        }
    }
}
