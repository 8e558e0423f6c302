namespace Rennetix.GPDPackage
{
    /// <summary>
    /// Read-only view of the header fields.
    /// </summary>
    public class Header
    {
        public MainHeader _Info;

        public Header(MainHeader MainHeaders)
        {
            // MainHeader is a struct, so this holds a copy; later changes to the caller's value do
            // not show here.
            _Info = MainHeaders;
        }

        public uint Magic
        {
            get
            {
                return _Info.Magic;
            }
        }

        public uint Version
        {
            get
            {
                return _Info.version;
            }
        }

        public uint EntryTableLength
        {
            get
            {
                return _Info.EntryTableLength;
            }
        }

        public uint EntryCount
        {
            get
            {
                return _Info.EntryCount;
            }
        }

        public uint FreeSpaceTableLength
        {
            get
            {
                return _Info.FreeSpaceTableLength;
            }
        }

        public uint FreespaceTableEntryCount
        {
            get
            {
                return _Info.FreespaceTableEntryCount;
            }
        }
        public struct MainHeader
        {
            public uint EntryCount;

            public uint EntryTableLength;

            public uint FreeSpaceTableLength;

            public uint FreespaceTableEntryCount;

            public uint Magic;

            public uint version;
        }
    }
}
