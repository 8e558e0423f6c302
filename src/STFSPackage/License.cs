namespace Rennetix.STFSPackage
{
    /// <summary>
    /// One of the 16 licence records in the package header: an 8-byte ID, then bits and flags.
    /// </summary>
    public sealed class License
    {
        #region Fields

        private readonly long _licenseID;
        private readonly int _licenseBits;
        private readonly int _licenseFlags;

        #endregion

        #region Constructors and Destructors

        internal License(long licenseID, int licenseBits, int licenseFlags)
        {
            _licenseID = licenseID;
            _licenseBits = licenseBits;
            _licenseFlags = licenseFlags;
        }

        #endregion

        #region Properties

        public long LicenseID
        {
            get { return _licenseID; }
        }

        public int LicenseBits
        {
            get { return _licenseBits; }
        }

        public int LicenseFlags
        {
            get { return _licenseFlags; }
        }

        #endregion
    }
}
