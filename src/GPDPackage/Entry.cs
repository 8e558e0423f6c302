namespace Rennetix.GPDPackage
{
    /// <summary>
    /// One entry of the entry table: namespace, ID, and where its data lies.
    /// </summary>
    public class Entry
    {
        /// <summary>
        /// _Offset is relative to the data area; Offset adds HeaderSize.
        /// </summary>
        internal ushort _Namespace;
        internal ulong _ID;
        internal uint _Offset;
        internal uint _Length;
        internal GPD _XIO;

        /// <summary>
        /// Entry Constructor
        /// </summary>
        /// <param name="nameSpace">Namespace of the entry</param>
        /// <param name="id">Entry ID</param>
        /// <param name="offset">Offset relative to the data area</param>
        /// <param name="length">Length of the entry data</param>
        /// <param name="xio">The GPD holding the entry</param>
        public Entry(ushort nameSpace, ulong id, uint offset, uint length, GPD xio)
        {
            _Namespace = nameSpace;
            _ID = id;
            _Offset = offset;
            _Length = length;
            _XIO = xio;
        }

        /// <summary>
        /// Entry Constructor, copying another entry
        /// </summary>
        /// <param name="entry"></param>
        public Entry(Entry entry)
            : this(entry._Namespace, entry._ID, entry._Offset, entry._Length, entry._XIO)
        {
        }

        public ushort XNameSpace
        {
            get { return _Namespace; }
        }

        public ulong ID
        {
            get { return _ID; }
        }

        public uint Length
        {
            get { return _Length; }
        }

        /// <summary>
        /// Offset Value with Headersize Added
        /// </summary>
        public uint Offset
        {
            get { return ((uint)(_Offset + _XIO.HeaderSize)); }
        }

        /// <summary>
        /// Returns the entry's data; the stream's position is left where it was.
        /// </summary>
        public byte[] Extract()
        {
            long position = _XIO.IO.Position;
            _XIO.IO.Position = Offset;
            byte[] buffer = _XIO.IO.ReadBytes((int)Length);
            _XIO.IO.Position = position;
            return buffer;
        }
    }
}
