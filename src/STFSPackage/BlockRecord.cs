/*
 * Holds a three-byte block number and a four-byte flags word read most-significant byte first, and
 * decodes fields from the flags by bit position.
 */
namespace Rennetix.STFSPackage
{
    #region usings

    using Rennetix.Functions;

    #endregion

    internal class BlockRecord
    {
        #region Fields

        private readonly byte[] _block;
        private byte[] _flags;

        #endregion

        #region Constructors and Destructors

        public BlockRecord()
        {
            _block = new byte[3];
            _flags = new byte[4];
        }

        public BlockRecord(uint flag)
        {
            _block = new byte[3];
            Flags = flag;
        }

        #endregion

        #region Properties

        public int BlocksFree
        {
            get
            {
                // Free count is bits 15 to 29 of the flags, so 0 to 32767; flags 0x00018000
                // shifted right 15 gives 3.
                return (int) (Flags >> 15 & 32767);
            }
        }

        private uint Flags
        {
            get
            {
                return (uint) _flags[0] << 24 | (uint) _flags[1] << 16 | (uint) _flags[2] << 8 | _flags[3];
            }

            set
            {
                _flags = IsoFunctions.UInt32ToBytesArray(value);
            }
        }

        public byte Index
        {
            get
            {
                // Indicator holds bits 31 and 30, and masking with 1 keeps bit 30.
                return (byte) (Indicator & 1);
            }
        }

        private byte Indicator
        {
            get
            {
                return (byte) (_flags[0] >> 6);
            }
        }

        public uint NextBlock
        {
            get
            {
                // Next block is the low 24 bits of the flags, skipping the first byte; bits 15 to
                // 23 overlap the free count.
                return (uint) _flags[1] << 16 | (uint) _flags[2] << 8 | _flags[3];
            }
        }

        public uint CurrentBlock
        {
            get
            {
                return (uint) _block[0] << 16 | (uint) _block[1] << 8 | _block[2];
            }

            set
            {
                // Stored most-significant byte first, so 0x012345 becomes 01, 23, 45; bits above
                // 24 are dropped.
                _block[0] = (byte) (value >> 16 & 255u);
                _block[1] = (byte) (value >> 8 & 255u);
                _block[2] = (byte) (value & 255u);
            }
        }

        #endregion
    }
}
