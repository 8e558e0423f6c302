using System.Text;
using Rennetix.Algorithms;
using Xunit;

namespace Rennetix.Tests
{
    public class ChecksumTests
    {
        [Fact]
        public void Crc32JamGivesCheckValue()
        {
            Assert.Equal(new byte[] {0x34, 0x0B, 0xC6, 0xD9}, Crc32Jam.Compute(Encoding.ASCII.GetBytes("123456789")));
        }
    }
}
