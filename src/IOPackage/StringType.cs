namespace Rennetix.IOPackage
{
    /// <summary>The encoding used when reading or writing a string.</summary>
    public enum StringType : byte
    {
        /// <summary>
        /// Values start at 1, so a zero byte names no member.
        /// </summary>
        Ascii = 1,
        Unicode = 2,
        HexString = 3
    }
}
