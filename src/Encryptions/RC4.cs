/*
 * Implements the RC4 stream cipher. Assigning a key copies it and runs key scheduling to fill a
 * 256-entry permutation table. Each transform then XORs one keystream byte into each selected byte
 * of the caller's array in place. The table and both indices persist between calls, so consecutive
 * transforms continue one keystream, and encrypting and decrypting are the same operation.
 */
using System;
using System.Security.Cryptography;

namespace Rennetix.Encryptions
{
    // RC4 implemetation
    public class RC4 : IDisposable, ICloneable
    {
        private uint[] Table;
        /// <summary>
        /// a and b are the keystream indices; they keep their values across calls and are cleared
        /// only by Reset.
        /// </summary>
        private int a;
        private int b;
        private byte[] xKey;

        // Constructor
        public RC4()
        {
            // Table stays null until Key is assigned, so Key must be set before any transform.
            xKey = null;
        }

        public RC4(ref byte[] Key)
        {
            this.Key = Key;
        }

        // Properties
        public byte[] Key
        {
            get { return xKey; }
            set
            {
                if ((value == null) || (value.Length == 0))
                {
                    throw new CryptographicException("Invalid key");
                }
                xKey = new byte[value.Length];
                Array.Copy(value, 0, xKey, 0, value.Length);
                GenerateTable();
            }
        }

        // Methods
        public object Clone()
        {
            // MemberwiseClone carries over a and b; the table and key are then duplicated so the
            // copy continues from the same keystream position without sharing state.
            var copy = (RC4)MemberwiseClone();
            copy.Table = Table == null ? null : (uint[])Table.Clone();
            copy.xKey = xKey == null ? null : (byte[])xKey.Clone();
            return copy;
        }

        public void Dispose()
        {
            Table = null;
            xKey = null;
            GC.Collect(GC.GetGeneration(this), GCCollectionMode.Default);
        }

        private void GenerateTable()
        {
            if ((xKey == null) || (xKey.Length == 0))
            {
                throw new CryptographicException("Invalid key");
            }
            Table = new uint[256];
            for (var t = 0x0; t <= 0xFF; t++)
            {
                Table[t] = Convert.ToUInt32(t);
            }
            uint v = 0;
            uint u = 0;
            for (var t = 0x0; t <= 0xFF; t++)
            {
                // Key bytes repeat cyclically: with a 5-byte key, t = 7 uses xKey[2].
                v = (v + Table[t] + xKey[t % xKey.Length]) % 0x100;
                u = Table[v];
                Table[v] = Table[t];
                Table[t] = u;
            }
        }

        private void Core(ref byte[] Data, int Index, int Count)
        {
            if ((Data == null) || (Data.Length == 0) || ((Index > Data.Length) || ((Index + Count) > Data.Length)))
            {
                throw new ArgumentException("Invalid arguments");
            }
            uint v = 0;
            // Processes Data[Index] through Data[Index + Count - 1]; a Count of zero runs the loop
            // zero times.
            for (var t = Index; t <= Index + Count - 0x1; t++)
            {
                // Each byte advances a, adds the entry at a into b, swaps the two entries, and
                // XORs the byte with the entry at the sum of both swapped values modulo 256.
                a = (a + 0x1) % 0x100;
                b = Convert.ToInt32(((b + Table[a])) % 0x100);
                v = Table[a];
                Table[a] = Table[b];
                Table[b] = v;
                Data[t] =
                    Convert.ToByte(Data[t] ^ Table[(Table[a] + Table[b]) % 0x100]);
            }
        }

        // Transformation Methods
        public void TransformBlock(ref byte[] Data, int Index, int Count)
        {
            Core(ref Data, Index, Count);
        }

        public void TransformBlock(ref byte[] Data, int Count)
        {
            TransformBlock(ref Data, 0x0, Count);
        }

        public void TransformBlock(ref byte[] Data)
        {
            TransformBlock(ref Data, 0, Data.Length);
        }

        public void TransformFinalBlock(ref byte[] Data, int Index, int Count)
        {
            Core(ref Data, Index, Count);
        }

        public void TransformFinalBlock(ref byte[] Data, int Count)
        {
            TransformFinalBlock(ref Data, 0, Count);
        }

        public void TransformFinalBlock(ref byte[] Data)
        {
            TransformFinalBlock(ref Data, 0, Data.Length);
        }

        /// <summary>
        /// Restarts the keystream from the beginning for the current key by clearing both indices
        /// and rebuilding the table.
        /// </summary>
        public void Reset()
        {
            a = 0;
            b = 0;
            GenerateTable();
        }
    }
}
