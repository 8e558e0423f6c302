using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Rennetix.Functions;

namespace Rennetix.IOPackage {

    /// <summary>
    /// Binary Reader
    /// </summary>
    public class Reader : IDisposable {
        #region Variables
        /// <summary>
        /// Set by every constructor and cleared by Close and Dispose. Dispose and Close check it
        /// before touching the stream.
        /// </summary>
        private bool _accessed;
        private BinaryReader _bReader;
        private Stream _fStream;
        /// <summary>
        /// The default byte order for every overload that does not take one. Changing IsBigEndian
        /// affects all later reads and string decoding.
        /// </summary>
        private bool _isBigEndian;
        /// <summary>
        /// Holds the position from just before the most recent move through the Position setter,
        /// including moves made internally by peeks and searches.
        /// </summary>
        private long _lastPosition;
        #endregion

        #region Constructors
        /// <summary>
        /// Reader constructor
        /// </summary>
        /// <param name="byteArray">Array of bytes</param>
        /// <param name="isBigEndian">Is data big endian</param>
        public Reader(byte[] byteArray, bool isBigEndian) {
            try {
                // MemoryStream wraps the given array without copying it, so changes to the array
                // show up in later reads. The stream is fixed-size, so setting Length to anything
                // other than the array length throws.
                _fStream = new MemoryStream(byteArray);
                _bReader = new BinaryReader(_fStream);
                _isBigEndian = isBigEndian;
                _accessed = true;
            } catch(Exception ex) {
                // Failures are rethrown as a plain Exception carrying only the message. Callers
                // therefore cannot catch by the original type, such as ArgumentNullException for a
                // null array. This wrapping is used throughout the class.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Reader constructor
        /// </summary>
        /// <param name="stream">Stream to access</param>
        /// <param name="isBigEndian">Is data big endian</param>
        public Reader(Stream stream, bool isBigEndian) {
            // Only read access is required, as this class only reads.
            if(!stream.CanRead) {
                throw new Exception("Stream does not have read access!");
            }
            // The stream is used from its current position; it is not rewound to zero.
            _fStream = stream;
            _bReader = new BinaryReader(_fStream);
            _isBigEndian = isBigEndian;
            _accessed = true;
        }

        /// <summary>
        /// Reader constructor
        /// </summary>
        /// <param name="path">File path to read</param>
        /// <param name="isBigEndian">Is data big endian</param>
        public Reader(string path, bool isBigEndian) {
            // File.Exists returns false rather than throwing for a null, empty or inaccessible
            // path, so all of those end up in this one message.
            if(!File.Exists(path)) {
                throw new Exception("File does not exist!");
            }
            // FileShare.Read lets other handles read the file at the same time, but blocks writers
            // for as long as this reader is open.
            _fStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            _bReader = new BinaryReader(_fStream);
            _isBigEndian = isBigEndian;
            _accessed = true;
        }

        /// <summary>
        /// Reader constructor
        /// </summary>
        /// <param name="path">File path to read</param>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <param name="fileShare">What file sharing can be used</param>
        public Reader(string path, bool isBigEndian, FileShare fileShare) {
            if(!File.Exists(path)) {
                throw new Exception("File does not exist!");
            }
            // The caller chooses the sharing mode. Access is still read-only, so the Length setter
            // throws on this stream too.
            _fStream = new FileStream(path, FileMode.Open, FileAccess.Read, fileShare);
            _bReader = new BinaryReader(_fStream);
            _isBigEndian = isBigEndian;
            _accessed = true;
        }
        #endregion

        #region Functions

        #region ReadBytes
        /// <summary>
        /// Reads bytes
        /// </summary>
        /// <param name="length">Length of bytes</param>
        /// <returns></returns>
        public byte[] ReadBytes(int length) {
            return ReadBytes(length, _isBigEndian);
        }
        
        /// <summary>
        /// Reads bytes
        /// </summary>
        /// <param name="length">Length of bytes</param>
        /// <param name="isBigEndien">Is data big endian</param>
        /// <returns></returns>
        public byte[] ReadBytes(int length, bool isBigEndien) {
            try {
                // The end check runs before the zero-length check, so even a request for zero
                // bytes throws when the position is at the end.
                if(Position == Length) {
                    throw new Exception("Cannot move position past file size");
                }
                if(length == 0) {
                    return new byte[0];
                }
                byte[] ret = new byte[length];
                // The count returned by Read is not checked. If fewer than length bytes remain,
                // the unfilled slots stay zero, and after a little-endian reversal those zeros sit
                // at the front. Only Position exactly equal to Length throws.
                _fStream.Read(ret, 0, length);
                // When the data is little endian the bytes are reversed, so the converters always
                // get the most significant byte first. For example, a 16-bit value stored as 34 12
                // comes back as 12 34. Callers of ReadBytes get the reversed order too.
                if(!isBigEndien) {
                    Array.Reverse(ret);
                }
                return ret;
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadDouble
        /// <summary>
        /// Reads a double value
        /// </summary>
        /// <returns></returns>
        public double ReadDouble() {
            try {
                return ReadDouble(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Reads a double value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public double ReadDouble(bool isBigEndian) {
            try {
                // Eight bytes are read. In little-endian mode they are reversed by ReadBytes
                // before conversion.
                return IsoFunctions.ByteArrayToDouble(ReadBytes(8, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadHexString
        /// <summary>
        /// Read a hex string
        /// </summary>
        /// <param name="length">Length of bytes</param>
        /// <returns></returns>
        public string ReadHexString(int length) {
            try {
                // The hex text follows the reader-wide byte order. In little-endian mode the bytes
                // appear reversed, so 01 02 in the data reads back as the text for 02 01.
                return IsoFunctions.ByteArrayToHexString(ReadBytes(length, _isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadInt16

        /// <summary>
        /// Read an Int16 value
        /// </summary>
        /// <returns></returns>
        public short ReadInt16() {
            try {
                return ReadInt16(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an Int16 value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public short ReadInt16(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToInt16(ReadBytes(2, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadInt24
        /// <summary>
        /// Read an Int24 value
        /// </summary>
        /// <returns></returns>
        public int ReadInt24() {
            try {
                return ReadInt24(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an Int24 value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public int ReadInt24(bool isBigEndian) {
            try {
                // Three bytes are read, so a 24-bit value near the end comes back with zero
                // padding rather than throwing, as in ReadBytes.
                return IsoFunctions.ByteArrayToInt24(ReadBytes(3, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadInt32
        /// <summary>
        /// Read an Int32 value
        /// </summary>
        /// <returns></returns>
        public int ReadInt32() {
            try {
                return ReadInt32(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an Int32 value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public int ReadInt32(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToInt32(ReadBytes(4, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadInt40
        /// <summary>
        /// Read an Int40 value
        /// </summary>
        /// <returns></returns>
        public long ReadInt40() {
            try {
                return ReadInt40(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an Int40 value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public long ReadInt40(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToInt40(ReadBytes(5, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadInt48
        /// <summary>
        /// Read an Int48 value
        /// </summary>
        /// <returns></returns>
        public long ReadInt48() {
            try {
                return ReadInt48(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an Int48 value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public long ReadInt48(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToInt48(ReadBytes(6, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadInt56
        /// <summary>
        /// Read an Int56 value
        /// </summary>
        /// <returns></returns>
        public long ReadInt56() {
            try {
                return ReadInt56(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an Int56 value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public long ReadInt56(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToInt56(ReadBytes(7, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadInt64

        /// <summary>
        /// Read an Int64 value
        /// </summary>
        /// <returns></returns>
        public long ReadInt64() {
            try {
                return ReadInt64(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an Int64 value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public long ReadInt64(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToInt64(ReadBytes(8, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadInt8
        /// <summary>
        /// Read an Int8 value
        /// </summary>
        /// <returns></returns>
        public sbyte ReadInt8() {
            try {
                // This bypasses ReadBytes, so there is no end check of its own and no byte order
                // applies. At the end, BinaryReader throws EndOfStreamException, which is rethrown
                // as a plain Exception.
                return _bReader.ReadSByte();
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadSingle

        /// <summary>
        /// Read a single value
        /// </summary>
        /// <returns></returns>
        public float ReadSingle() {
            try {
                return ReadSingle(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read a single value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public float ReadSingle(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToSingle(ReadBytes(4, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadStream
        /// <summary>
        /// Reads entire stream of data
        /// </summary>
        /// <returns>Array of bytes</returns>
        public byte[] ReadStream() {
            try {
                // Reads the whole stream from offset 0 one byte at a time, then puts the position
                // back. For example, at position 40 of a 100-byte stream, this returns all 100
                // bytes and leaves Position at 40. LastPosition ends up as 100.
                byte[] ret = new byte[Length];
                long curPos = Position;
                Position = 0;
                for(long i = 0; i < ret.Length; i++) {
                    ret[i] = ReadUInt8();
                }
                Position = curPos;
                return ret;
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadString
        /// <summary>
        /// Read a string
        /// </summary>
        /// <param name="stringType">String type to read</param>
        /// <param name="length">Length of bytes used for the string</param>
        /// <returns></returns>
        public string ReadString(StringType stringType, int length) {
            // Undefined enum values, such as a cast integer, are rejected before the position is
            // checked or moved.
            if(!Enum.IsDefined(typeof(StringType), stringType)) {
                throw new Exception("Invalid parameters");
            }

            // Returns an empty string when no byte is left, before anything is read.
            if(Position >= Length) {
                return "";
            }

            // length counts bytes, not characters. A Unicode string of 4 characters needs length
            // 8. The bytes are taken in stored order; the reader-wide IsBigEndian setting picks
            // the decoder, so there is no per-call byte order.
            byte[] data = ReadBytes(length, true);

            // For Unicode, the big- or little-endian UTF-16 decoder is chosen from IsBigEndian.
            // Any other defined StringType is decoded as ASCII.
            if(stringType == StringType.Unicode) {
                if(IsBigEndian) {
                    return Encoding.BigEndianUnicode.GetString(data);
                }
                return Encoding.Unicode.GetString(data);
            }
            return Encoding.ASCII.GetString(data);
        }
        #endregion

        #region ReadUInt16
        /// <summary>
        /// Read an UInt16 value
        /// </summary>
        /// <returns></returns>
        public ushort ReadUInt16() {
            try {
                return ReadUInt16(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an UInt16 value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public ushort ReadUInt16(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToUInt16(ReadBytes(2, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadUInt24
        /// <summary>
        /// Read an UInt24 value
        /// </summary>
        /// <returns></returns>
        public uint ReadUInt24() {
            try {
                return ReadUInt24(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an UInt24 value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public uint ReadUInt24(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToUInt24(ReadBytes(3, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadUInt32
        /// <summary>
        /// Read an UInt32 value
        /// </summary>
        /// <returns></returns>
        public uint ReadUInt32() {
            try {
                return ReadUInt32(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an UInt32 value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public uint ReadUInt32(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToUInt32(ReadBytes(4, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadUInt40
        /// <summary>
        /// Read an UInt40 value
        /// </summary>
        /// <returns></returns>
        public ulong ReadUInt40() {
            try {
                return ReadUInt40(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an UInt40 value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public ulong ReadUInt40(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToUInt40(ReadBytes(5, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadUInt48
        /// <summary>
        /// Read an UInt48 value
        /// </summary>
        /// <returns></returns>
        public ulong ReadUInt48() {
            try {
                return ReadUInt48(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an UInt48 value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public ulong ReadUInt48(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToUInt48(ReadBytes(6, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadUInt56
        /// <summary>
        /// Read an UInt56 value
        /// </summary>
        /// <returns></returns>
        public ulong ReadUInt56() {
            try {
                return ReadUInt56(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an UInt56 value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public ulong ReadUInt56(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToUInt56(ReadBytes(7, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadUInt64
        /// <summary>
        /// Read an UInt64 value
        /// </summary>
        /// <returns></returns>
        public ulong ReadUInt64() {
            try {
                return ReadUInt64(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an UInt64 value
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public ulong ReadUInt64(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToUInt64(ReadBytes(8, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region ReadUInt8
        /// <summary>
        /// Read an UInt8 value
        /// </summary>
        /// <returns></returns>
        public byte ReadUInt8() {
            try {
                // Single bytes also bypass ReadBytes. Reading at the end throws instead of
                // returning zero.
                return _bReader.ReadByte();
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region SearchString

        /// <summary>
        /// Searchs the file for a given string
        /// </summary>
        /// <param name="value">Value to search for</param>
        /// <param name="type">String type to search for</param>
        /// <param name="startposition">Position to begin seraching otherwise the start of the file</param>
        /// <returns></returns>
        public int SearchString(string value, StringType type, long startposition = 0) {
            // A start equal to Length is allowed and simply finds nothing. Only a start past the
            // end throws.
            if(startposition > Length) {
                throw new Exception("Argument out of Range");
            }
            byte[] searchbytes = null;
            switch(type) {
                case StringType.Ascii:
                    searchbytes = Encoding.ASCII.GetBytes(value.ToCharArray());
                    break;
                case StringType.Unicode:
                    searchbytes = IsBigEndian ? Encoding.BigEndianUnicode.GetBytes(value.ToCharArray()) : Encoding.Unicode.GetBytes(value.ToCharArray());
                    break;
            }
            // startposition is cast to int, so starts above int.MaxValue do not survive the cast.
            // The return value is an int offset, or -1 when nothing is found.
            for(int i = (int)startposition; i < Length; i++) {
                // The scan gives up once a window starting at i would run past the last byte. For
                // example, with Length 10 and a 3-byte pattern the last start tried is 7.
                if(searchbytes != null && ((i + searchbytes.Length) > Length)) {
                    return -1;
                }
                // The search moves the real stream position and does not restore it. After a call,
                // Position points just past the last window read.
                Position = i;
                if(searchbytes != null) {
                    byte[] temp = ReadBytes(searchbytes.Length, _isBigEndian);
                    // A window counts as a match in either byte order. This accepts the pattern as
                    // read and also with its bytes swapped, after any reversal that ReadBytes has
                    // already done for little-endian data.
                    if(!BytesEqual(searchbytes, temp) && !BytesEqual(searchbytes, IsoFunctions.EndianSwap(temp))) {
                        continue;
                    }
                }
                return i;
            }
            return -1;
        }

        private static bool BytesEqual(byte[] first, byte[] second) {
            // A null array, or arrays of different lengths, never compare equal. This makes a
            // short window near the end count as a mismatch.
            if(first == null || second == null || first.Length != second.Length) {
                return false;
            }
            for(int i = 0; i < first.Length; i++) {
                if(first[i] != second[i]) {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region SearchHexString
        /// <summary>
        /// Searches for a pattern
        /// </summary>
        /// <param name="data">Data pattern to search for</param>
        /// <param name="firstFind">Find first occurrence</param>
        /// <param name="startPosition">Start position</param>
        /// <returns></returns>
        public long[] SearchHexString(string data, bool firstFind, long startPosition = 0) {
            try {
                List<long> retVal = new List<long>();
                // Offsets are collected in ascending order. Because i stays below Length,
                // ReadBytes never sees Position equal to Length here. Windows near the end are
                // short and padded with zero, as in ReadBytes.
                for(long i = startPosition; i < Length; i++) {
                    Position = i;
                    // The window is data.Length / 2 bytes, using integer division. An odd-length
                    // pattern such as "ABC" reads one byte, and that byte can never equal the
                    // three-character pattern. Patterns must be written exactly as
                    // ByteArrayToHexString formats bytes, since the comparison is an ordinary
                    // string equality.
                    byte[] check = ReadBytes(data.Length/2, _isBigEndian);
                    if(data == IsoFunctions.ByteArrayToHexString(check)) {
                        retVal.Add(i);
                        // With firstFind the result holds at most one offset. Otherwise every
                        // offset that matches is returned, and overlapping matches are included.
                        if(firstFind) {
                            break;
                        }
                    }
                }
                return retVal.ToArray();
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Searches for a pattern
        /// </summary>
        /// <param name="data">Data pattern to search for</param>
        /// <returns></returns>
        public long SearchHexString(string data) {
            try {
                long i = Position;
                // The scan starts at the current position. When nothing matches, the loop runs out
                // and the method returns Length, not -1, so callers must compare the result with
                // Length.
                for(; i < Length; i++) {
                    // Each step seeks to i and reads a window, so the position ends after the last
                    // window read and is not restored.
                    Position = i;
                    byte[] check = ReadBytes(data.Length / 2, _isBigEndian);
                    if(data == IsoFunctions.ByteArrayToHexString(check)) {
                        break;
                    }
                }
                return i;
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion
        
        #region PeekBytes
        /// <summary>
        /// Reads a byte array without changing the current file position
        /// </summary>
        /// <param name="length">Length of bytes</param>
        /// <returns></returns>
        public byte[] PeekBytes(int length) {
            return PeekBytes(length, _isBigEndian);
        }

        /// <summary>
        /// Reads a byte array without changing the current file position
        /// </summary>
        /// <param name="length">Length of bytes</param>
        /// <param name="isBigEndien">Is data big endian</param>
        /// <returns></returns>
        public byte[] PeekBytes(int length, bool isBigEndien) {
            try {
                long curPos = Position;
                // Same rules as ReadBytes: this throws only when the position equals Length, and a
                // short read leaves zero bytes in the result.
                if(Position == Length) {
                    throw new Exception("Cannot move position past file size");
                }
                if(length == 0) {
                    return new byte[0];
                }
                byte[] ret = new byte[length];
                _fStream.Read(ret, 0, length);
                // The position is restored before the optional reversal, so the stream is back
                // where it started whatever byte order is chosen. If Read throws, the restore is
                // skipped and the position is left wherever the stream put it.
                Position = curPos;
                if(!isBigEndien) {
                    Array.Reverse(ret);
                }
                return ret;
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekDouble
        /// <summary>
        /// Reads a double value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public double PeekDouble() {
            try {
                return PeekDouble(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Reads a double value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public double PeekDouble(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToDouble(PeekBytes(8, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekHexString
        /// <summary>
        /// Read a hex string without changing the current file position
        /// </summary>
        /// <param name="length">Length of bytes</param>
        /// <returns></returns>
        public string PeekHexString(int length) {
            try {
                // Same ordering as ReadHexString: in little-endian mode the hex text is built from
                // reversed bytes.
                return IsoFunctions.ByteArrayToHexString(PeekBytes(length, _isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekInt16

        /// <summary>
        /// Read an Int16 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public short PeekInt16() {
            try {
                return PeekInt16(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an Int16 value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public short PeekInt16(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToInt16(PeekBytes(2, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekInt24
        /// <summary>
        /// Read an Int24 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public int PeekInt24() {
            try {
                return PeekInt24(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an Int24 value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public int PeekInt24(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToInt24(PeekBytes(3, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekInt32
        /// <summary>
        /// Read an Int32 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public int PeekInt32() {
            try {
                return PeekInt32(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an Int32 value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public int PeekInt32(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToInt32(PeekBytes(4, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekInt40
        /// <summary>
        /// Read an Int40 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public long PeekInt40() {
            try {
                return PeekInt40(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an Int40 value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public long PeekInt40(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToInt40(PeekBytes(5, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekInt48
        /// <summary>
        /// Read an Int48 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public long PeekInt48() {
            try {
                return PeekInt48(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an Int48 value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public long PeekInt48(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToInt48(PeekBytes(6, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekInt56
        /// <summary>
        /// Read an Int56 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public long PeekInt56() {
            try {
                return PeekInt56(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an Int56 value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public long PeekInt56(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToInt56(PeekBytes(7, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekInt64

        /// <summary>
        /// Read an Int64 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public long PeekInt64() {
            try {
                return PeekInt64(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an Int64 value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public long PeekInt64(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToInt64(PeekBytes(8, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekInt8
        /// <summary>
        /// Read an Int8 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public sbyte PeekInt8() {
            try {
                long curPos = Position;
                // The position is saved before the read and restored afterwards. If the read
                // throws at the end of the data, the restore is skipped.
                sbyte ret = _bReader.ReadSByte();
                Position = curPos;
                return ret;
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekSingle

        /// <summary>
        /// Read a single value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public float PeekSingle() {
            try {
                return PeekSingle(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read a single value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public float PeekSingle(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToSingle(PeekBytes(4, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekString
        /// <summary>
        /// Read a string without changing the current file position
        /// </summary>
        /// <param name="stringType">String type to read</param>
        /// <param name="length">Length of bytes used for the string</param>
        /// <returns></returns>
        public string PeekString(StringType stringType, int length) {
            if(!Enum.IsDefined(typeof(StringType), stringType)) {
                throw new Exception("Invalid parameters");
            }

            // Returns an empty string with no byte left, as ReadString does.
            if(Position >= Length) {
                return "";
            }

            // Uses the same length and end rules as ReadString. PeekBytes puts the position back,
            // so repeated calls return the same text.
            byte[] data = PeekBytes(length, true);

            if(stringType == StringType.Unicode) {
                if(IsBigEndian) {
                    return Encoding.BigEndianUnicode.GetString(data);
                }
                return Encoding.Unicode.GetString(data);
            }
            return Encoding.ASCII.GetString(data);
        }
        #endregion

        #region PeekUInt16
        /// <summary>
        /// Read an UInt16 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public ushort PeekUInt16() {
            try {
                return PeekUInt16(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an UInt16 value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public ushort PeekUInt16(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToUInt16(PeekBytes(2, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekUInt24
        /// <summary>
        /// Read an UInt24 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public uint PeekUInt24() {
            try {
                return PeekUInt24(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an UInt24 value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public uint PeekUInt24(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToUInt24(PeekBytes(3, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekUInt32
        /// <summary>
        /// Read an UInt32 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public uint PeekUInt32() {
            try {
                return PeekUInt32(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an UInt32 value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public uint PeekUInt32(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToUInt32(PeekBytes(4, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekUInt40
        /// <summary>
        /// Read an UInt40 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public ulong PeekUInt40() {
            try {
                return PeekUInt40(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an UInt40 value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public ulong PeekUInt40(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToUInt40(PeekBytes(5, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekUInt48
        /// <summary>
        /// Read an UInt48 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public ulong PeekUInt48() {
            try {
                return PeekUInt48(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an UInt48 value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public ulong PeekUInt48(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToUInt48(PeekBytes(6, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekUInt56
        /// <summary>
        /// Read an UInt56 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public ulong PeekUInt56() {
            try {
                return PeekUInt56(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an UInt56 value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public ulong PeekUInt56(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToUInt56(PeekBytes(7, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekUInt64
        /// <summary>
        /// Read an UInt64 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public ulong PeekUInt64() {
            try {
                return PeekUInt64(_isBigEndian);
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Read an UInt64 value without changing the current file position
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <returns></returns>
        public ulong PeekUInt64(bool isBigEndian) {
            try {
                return IsoFunctions.ByteArrayToUInt64(PeekBytes(8, isBigEndian));
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region PeekUInt8
        /// <summary>
        /// Read an UInt8 value without changing the current file position
        /// </summary>
        /// <returns></returns>
        public byte PeekUInt8() {
            try {
                long curPos = Position;
                // Same pattern as PeekInt8: the position is restored only when the read succeeds.
                byte ret = _bReader.ReadByte();
                Position = curPos;
                return ret;
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Dispose of the object
        /// </summary>
        public void Dispose() {
            try {
                // Disposes the underlying stream and clears _accessed, so a later Close does
                // nothing.
                if(_accessed && _bReader != null) {
                    // The reader owns the stream it was given. Disposing it here also closes a
                    // stream passed into the Stream constructor.
                    _bReader.BaseStream.Dispose();
                    _accessed = false;
                }
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region Close
        /// <summary>
        /// Close the stream/binary reader
        /// </summary>
        public void Close() {
            try {
                // A second Close, or a Close after one has finished, is a no-op. After Close the
                // fields are null, so any read, Position or Length call fails with an Exception.
                if(_accessed) {
                    // Flush runs first, while both the reader and the stream are still set,
                    // because it uses both of them.
                    Flush();
                    _bReader.Close();
                    _bReader = null;
                    _fStream.Close();
                    _fStream = null;
                    _accessed = false;
                    // By now _accessed is false, so this Dispose call does nothing. The stream was
                    // already closed above.
                    Dispose();
                }
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #region Flush
        /// <summary>
        /// Flush the stream
        /// </summary>
        public void Flush() {
            try {
                // Flushes the reader's base stream and then the stored stream. Both refer to the
                // same stream unless one of them was replaced, so the second flush normally has
                // nothing left to write.
                _bReader.BaseStream.Flush();
                _fStream.Flush();
            } catch(Exception ex) {
                throw new Exception(ex.Message);
            }
        }
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// If the stream is accessible or not
        /// </summary>
        public bool Accessed {
            get {
                return _accessed;
            }
        }

        /// <summary>
        /// Big endian status, true = big endian, false = little endian
        /// </summary>
        public bool IsBigEndian {
            get {
                return _isBigEndian;
            }
            set {
                _isBigEndian = value;
            }
        }


        /// <summary>
        /// Get the last set potition
        /// </summary>
        public long LastPosition {
            // Starts at 0 until the position is first set.
            get {
                try {
                    return _lastPosition;
                } catch(Exception ex) {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// File length/size
        /// </summary>
        public long Length {
            get {
                try {
                    // Reads the live stream length, so it follows any growth or shrinking of a
                    // caller-supplied stream.
                    return _fStream.Length;
                } catch(Exception ex) {
                    throw new Exception(ex.Message);
                }
            }
            set {
                try {
                    // SetLength needs a stream that can both write and seek. On a file opened by
                    // the path constructors, which use FileAccess.Read, it throws.
                    _fStream.SetLength(value);
                } catch(Exception ex) {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// File position
        /// </summary>
        public long Position {
            get {
                // Not wrapped. After Close this throws a NullReferenceException directly.
                return _fStream.Position;
            }
            set {
                try {
                    // Every accepted set first stores the old position in LastPosition. Peeks and
                    // searches move through this setter too, so they also overwrite LastPosition.
                    // For example, a PeekInt32 at position 10 leaves Position at 10 but
                    // LastPosition at 14.
                    if(value != _fStream.Position || value <= _fStream.Length) {
                        _lastPosition = _fStream.Position;
                        _fStream.Position = value;
                    }
                } catch(Exception ex) {
                    throw new Exception(ex.Message);
                }
            }
        }
        #endregion
    }
}
