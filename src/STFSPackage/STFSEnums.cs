namespace Rennetix.STFSPackage
{
    /// <summary>Used to identify the hierarchy level in a hash table.</summary>
    internal enum TreeLevel : byte
    {
        L0 = 0,
        L1 = 1,
        L2 = 2,
        Lt = 0x03
    }

    /// <summary>Enumerator defining the type of an STFS file</summary>
    /// <remarks>It is found at the beginning of an STFS file, to identify the file type.</remarks>
    public enum SignatureType : uint
    {
        /// <summary>
        /// Each value is the four ASCII tag bytes read as a big-endian uint. The CON tag ends in a
        /// space, 0x20.
        /// </summary>
        Con = 0x434F4E20, // Hex value for: CON
        Live = 0x4C495645, // Hex value for: LIVE
        Pirs = 0x50495253, // Hex value for: PIRS
        Unknown = 0xFFFFFFFF
    }

    /// <summary>Reference to the different content types available.</summary>
    /// <remarks>This enumeration is acessible on every STFS File. It dictates what type of 
    /// content a user is dealing with. It is a more complete identifier for the above 
    /// enumeration: SignatureType</remarks>
    public enum ContentType : uint
    {
        /// <summary>
        /// The values are not contiguous. Casting any other uint gives an unnamed value rather than
        /// an error.
        /// </summary>
        SavedGame = 0x00000001,
        HddInstalledGame = 0x00004000,
        OriginalXboxGame = 0x00005000,
        GamesOnDemand = 0x00007000,
        SocialTitle = 0x00006000
    }

    /// <summary>Language Support in an STFS Package</summary>
    public enum LanguagesType : uint
    {
        English = 0x00000000,
        Japanese = 0x00000001,
        German = 0x00000002,
        French = 0x00000003,
        Spanish = 0x00000004,
        Italian = 0x00000005,
        Korean = 0x00000006,
        Chinese = 0x00000007,
        Portuguese = 0x00000008
    }

    /// <summary>Enumerating the Xbox specific structures.</summary>
    internal enum StructureType
    {
        Type0 = 0,  // Xbox.
        Type1 = 1   // Xbox 360.
    }

    /// <summary>Identifies the endianness of an STFS package</summary>
    public enum Endian
    {
        /// <summary>
        /// Big is 0, so a default Endian means big-endian.
        /// </summary>
        Big = 0,
        Little = 1
    }
}
