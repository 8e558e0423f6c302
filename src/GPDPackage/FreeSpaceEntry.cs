using System;

namespace Rennetix.GPDPackage
{
    /// <summary>
    /// Simple Class
    /// </summary>
    public class FreeSpaceEntry
    {
        /// <summary>
        /// _offset is relative to the data area; Offset adds HeaderSize.
        /// </summary>
        internal uint _Length;
        internal GPD _XIO;
        internal uint _offset;

        /// <summary>
        /// Constructor Declare
        /// </summary>
        /// <param name="xOffset">Offset Accumulated, Then Added to Header Size Later</param>
        /// <param name="xlength">Length of Free Space Entry</param>
        /// <param name="xIO"></param>
        public FreeSpaceEntry(uint xOffset, uint xlength, GPD xIO)
        {
            _offset = xOffset;
            _Length = xlength;
            _XIO = xIO;
        }

        /// <summary>
        /// FreeSpaceEntry Constructor
        /// </summary>
        /// <param name="entry"></param>
        public FreeSpaceEntry(Entry entry)
        {
            _offset = entry._Offset;
            _Length = entry._Length;
            _XIO = entry._XIO;
        }

        /// <summary>
        /// Offset Value with Headersize Added
        /// </summary>
        public uint Offset
        {
            get { return ((uint)(_offset + _XIO.HeaderSize)); }
        }

        /// <summary>
        /// Length of Free Space Space Available
        /// </summary>
        public uint Length
        {
            get { return _Length; }
        }

        /// <summary>
        /// Allocates Specified length (Size) from FreeSpace
        /// </summary>
        /// <param name="Size">Size of Allocation</param>
        /// <returns></returns>
        public bool Allocate(int Size)
        {
            try
            {
                // Takes space from the front of the block. Offset 0x100 with length 0x40, after
                // Allocate(0x10), becomes offset 0x110 with length 0x30. Size 0 succeeds and
                // changes nothing.
                if (Size <= Length)
                {
                    _Length = Convert.ToUInt32(_Length - Size);
                    _offset = Convert.ToUInt32(_offset + Size);
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
