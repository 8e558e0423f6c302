/*
 * Wraps a single HMACMD5 instance that holds the key; until Key is set, Compute hashes with the
 * random key the parameterless constructor generates.
 */
using System;
using System.Security.Cryptography;

namespace Rennetix.Algorithms
{ 
    public class Hmacmd5
    {
        #region Fields

        private readonly HMACMD5 _hash;

        #endregion
        #region Constructors

        public Hmacmd5()
        {
            _hash = new HMACMD5();
        }

        #endregion
        #region Properties

        public byte[] Key
        {
            // A null key is ignored, keeping the current key.
            set{if (value != null) _hash.Key = value;}
            get{return _hash.Key;}
        }

        #endregion

        public byte[] Compute(byte[] buffer, long offset, int length)
        {
            // Offsets beyond int range make Convert.ToInt32 throw.
            return _hash.ComputeHash(buffer, Convert.ToInt32(offset), length);
        }

    
        public byte[] Compute(byte[] buffer)
        {
            return _hash.ComputeHash(buffer);
        }
    }
}
