/*
 * Distinguishes Unix-style and Windows-style listings, with Unknown as a third value.
 */
namespace Rennetix.FTP
{
    public enum EnumListingStyle
    {
        UnixStyle,
        WindowsStyle,
        Unknown
    }
}
