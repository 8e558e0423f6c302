using System;
using System.IO;
using System.Text;
using Rennetix.Functions;

namespace Rennetix.IOPackage {

    /// <summary>
    /// Binary reader and writer. Reads come from Reader; every write mirrors the read of the same
    /// name, in the stream's byte order.
    /// </summary>
    public class RWStream : Reader {
        #region Variables
        private readonly Stream _stream;
        /// <summary>
        /// The file behind the stream, null for a stream or buffer handed in. Kept after Close, so
        /// a closed temporary file can still be copied or deleted.
        /// </summary>
        private string _filepath;
        private bool _istemp;
        #endregion

        #region Constructors
        /// <summary>
        /// RWStream constructor
        /// </summary>
        /// <param name="path">File path to open</param>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <param name="fileMode">How the file is opened</param>
        /// <param name="fileAccess">Access to the file</param>
        /// <param name="fileShare">What file sharing can be used</param>
        public RWStream(string path, bool isBigEndian, FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
            : this(new FileStream(path, fileMode, fileAccess, fileShare), isBigEndian) {
            _filepath = path;
        }

        /// <summary>
        /// RWStream constructor, opening the file for reading and writing
        /// </summary>
        /// <param name="path">File path to open</param>
        /// <param name="isBigEndian">Is data big endian</param>
        public RWStream(string path, bool isBigEndian)
            : this(path, isBigEndian, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite) {
        }

        /// <summary>
        /// RWStream constructor
        /// </summary>
        /// <param name="stream">Stream to access, readable and writable</param>
        /// <param name="isBigEndian">Is data big endian</param>
        public RWStream(Stream stream, bool isBigEndian) : base(stream, isBigEndian) {
            _stream = stream;
        }

        /// <summary>
        /// RWStream constructor over an array of bytes
        /// </summary>
        /// <param name="buffer">Array of bytes; writes change it in place</param>
        /// <param name="isBigEndian">Is data big endian</param>
        /// <param name="writable">Whether the array can be written</param>
        public RWStream(byte[] buffer, bool isBigEndian, bool writable)
            : this(new MemoryStream(buffer, writable), isBigEndian) {
        }

        /// <summary>
        /// RWStream constructor over a new, empty temporary file
        /// </summary>
        /// <param name="isBigEndian">Is data big endian</param>
        public RWStream(bool isBigEndian) : this(Path.GetTempFileName(), isBigEndian) {
            _istemp = true;
        }
        #endregion

        #region Functions

        #region Close
        /// <summary>
        /// Close the stream
        /// </summary>
        /// <param name="deleteTemp">Also delete the file when it is a temporary one</param>
        public void Close(bool deleteTemp) {
            Close();
            // Only a file this class made is deleted, never one the caller opened.
            if(deleteTemp && _istemp) {
                File.Delete(_filepath);
            }
        }
        #endregion

        #region ReadAllBytes
        /// <summary>
        /// Reads the entire stream, leaving the position where it was
        /// </summary>
        /// <returns>Array of bytes</returns>
        public byte[] ReadAllBytes() {
            return ReadStream();
        }
        #endregion

        #region WriteBytes
        /// <summary>
        /// Writes bytes. In little-endian mode they are written reversed, as ReadBytes reverses
        /// them on reading. An empty array writes nothing.
        /// </summary>
        /// <param name="buffer">Bytes to write</param>
        public void WriteBytes(byte[] buffer) {
            WriteRaw(IsBigEndian ? buffer : IsoFunctions.EndianSwap(buffer));
        }

        private void WriteRaw(byte[] buffer) {
            if(buffer.Length != 0) {
                _stream.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Writes a value from BitConverter's bytes, most significant byte first before the stream's
        /// byte order is applied.
        /// </summary>
        private void WriteValue(byte[] hostBytes) {
            WriteBytes(BitConverter.IsLittleEndian ? IsoFunctions.EndianSwap(hostBytes) : hostBytes);
        }
        #endregion

        #region Typed writes
        public void WriteUInt8(byte value) {
            WriteRaw(new[] {value});
        }

        public void WriteInt8(sbyte value) {
            WriteUInt8((byte)value);
        }

        public void WriteUInt16(ushort value) {
            WriteValue(BitConverter.GetBytes(value));
        }

        public void WriteInt32(int value) {
            WriteValue(BitConverter.GetBytes(value));
        }

        public void WriteUInt32(uint value) {
            WriteValue(BitConverter.GetBytes(value));
        }

        public void WriteInt64(long value) {
            WriteValue(BitConverter.GetBytes(value));
        }

        public void WriteUInt64(ulong value) {
            WriteValue(BitConverter.GetBytes(value));
        }

        public void WriteSingle(float value) {
            WriteValue(BitConverter.GetBytes(value));
        }

        public void WriteDouble(double value) {
            WriteValue(BitConverter.GetBytes(value));
        }
        #endregion

        #region WriteString
        /// <summary>
        /// Write a string
        /// </summary>
        /// <param name="value">Text to write</param>
        /// <param name="stringType">Unicode is UTF-16 in the stream's byte order; any other type is ASCII</param>
        /// <param name="length">Length in characters: the text is cut or padded with zero characters to it</param>
        public void WriteString(string value, StringType stringType, int length) {
            string text = value.Length > length ? value.Substring(0, length) : value.PadRight(length, '\0');
            Encoding encoding = Encoding.ASCII;
            if(stringType == StringType.Unicode) {
                encoding = IsBigEndian ? Encoding.BigEndianUnicode : Encoding.Unicode;
            }
            WriteRaw(encoding.GetBytes(text));
        }
        #endregion

        #endregion

        #region Properties
        /// <summary>
        /// The file behind the stream, null when there is none
        /// </summary>
        public string Filepath {
            get {
                return _filepath;
            }
        }

        /// <summary>
        /// Whether the file behind the stream is a temporary one
        /// </summary>
        public bool Istemp {
            get {
                return _istemp;
            }
        }
        #endregion
    }
}
