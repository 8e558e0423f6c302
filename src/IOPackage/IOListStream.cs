/*
 * Presents a List<byte> as a seekable, writable Stream and adds typed reads, peeks and writes in a
 * chosen byte order, along with byte search, replace, insert and delete. Typed reads go through
 * ReadBytes or PeekBytes into Read, and typed writes go through WriteBytes into Write. Each of
 * these moves the position through the Position setter, which also records the previous position
 * for LastPosition and Jumpback. Callers see positions relative to an origin index into the list,
 * while the list itself is indexed absolutely, and a separate end index bounds ToArray, WriteTo
 * and seeks from the end. Searches run on a worker thread while the calling thread pumps Windows
 * Forms messages, and they move the stream position; closing drops the list, after which the
 * members that check the open flag throw.
 */
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading;
using System.Windows.Forms;
namespace Rennetix.IOPackage
{
    /// <summary>
    /// Typed values are turned into bytes with BitConverter, least significant byte first. A Big
    /// endian request reverses those bytes on their way into or out of the list.
    /// </summary>
    [ComVisible(true), Serializable()]
    public class IOListStream : Stream
    {

        /* Based on the System.IO.MemoryStream class */

        #region Constants

        private const int StreamMaxLength = int.MaxValue;

        #endregion

        #region Variables

        /// <summary>
        /// Position from before the last move through the Position setter.
        /// </summary>
        private long XLast;
        /// <summary>
        /// Absolute index into xData; the Position property reports it minus xorigin, so a caller
        /// at Position 0 of a window starting at list index 4 has Xposition 4.
        /// </summary>
        private long Xposition; // current position in stream
        private EndianType xCurrentEndian; // sets the value for the stream endian
        /// <summary>
        /// Holds the list passed to a constructor itself, so writes through the stream and changes
        /// made by the caller through the Data property are seen by both sides.
        /// </summary>
        private List<byte> xData; // the Actual Data class
        private bool xisOpen; // if the stream is open
        /// <summary>
        /// Absolute list index one past the stream's end rather than a count from the origin: 0 for
        /// a new stream, Data.Count for a wrapped list, index + count for a window.
        /// </summary>
        private int xlength; // the length in bytes of the stream
        /// <summary>
        /// Changing this through Origin leaves Xposition as it is, so the same byte then reports a
        /// different Position.
        /// </summary>
        private int xorigin; // from the first byte the stream starts.
        /// <summary>
        /// Holds the worker of the latest search; SearchBytes and ReplaceBytes create it, poll its
        /// state, and xSearchBytes checks it when it finishes.
        /// </summary>
        private Thread xthread;

        #endregion

        #region bytemanipulation
        
        /// <summary>
        /// Starts with an empty list, with position and end both at 0. WriteBytes refuses an empty
        /// list, so the first bytes must arrive through Write or SetLength.
        /// </summary>
        public IOListStream(EndianType Endian = EndianType.Big)
        {

            /* Initilizes the stream */
            xData = new List<byte>();
            xCurrentEndian = Endian;
            xorigin = 0;
            xisOpen = true;
        }

        /// <summary>
        /// Wraps the whole of the given list with position 0 and the end at its current count.
        /// </summary>
        public IOListStream(List<byte> Data, EndianType Endian = EndianType.Big)
        {
            if (Data == null)
            {
                throw new ArgumentNullException("Data", "Data Cannot be Null!");
            }

            xData = Data;
            xCurrentEndian = Endian;
            xlength = xData.Count;
            xorigin = 0;
            xisOpen = true;
        }

        /// <summary>
        /// Opens a window of count bytes starting at list index index. Position 0 maps to list
        /// index index, and ToArray and WriteTo cover only the window.
        /// </summary>
        public IOListStream([In(), Out()]
        List<byte> Data, int index, int count, EndianType Endian = EndianType.Big)
        {
            if (Data == null)
            {
                throw new ArgumentNullException("Data", "Data Cannot be Null!");
            }

            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "The Index is out of Range!");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("index", "The Index is out of Range!");
            }

            // For example, with 10 bytes and index 4, count may be at most 6; a count of 7 would
            // run past the list and is rejected.
            if (Data.Count - index < count)
            {
                throw new ArgumentException("Invalid OffsetLength!");
            }

            xData = Data;
            xCurrentEndian = Endian;
            xorigin = index;
            // Starts at the window's first byte, so Position reads 0 here.
            Xposition = index;
            xlength = index + count;
            xisOpen = true;
        }

        /// <summary>
        /// Consumes Length bytes from the current position. Read copies at most the bytes left in
        /// the list and the return value is not checked, so near the end the tail of Results stays
        /// zero. Big reverses the array, which lets BitConverter, reading least significant byte
        /// first, decode big-endian data.
        /// </summary>
        public byte[] ReadBytes(int Length, EndianType Endian)
        {
            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }

            byte[] Results = new byte[Length];
            XLast = Position;
            Read(Results, 0, Length);
            if (Endian == EndianType.Big)
            {
                Array.Reverse(Results);
            }

            return Results;
        }

        public byte[] ReadBytes(int length)
        {
            return ReadBytes(length, xCurrentEndian);
        }

        public byte ReadUInt8()
        {
            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }
            // One byte is unaffected by the reversal in ReadBytes; at the end of the data Read
            // copies nothing and this returns 0 rather than throwing.
            return ReadBytes(1)[0];
        }

        public bool ReadBoolean()
        {
            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }
            // Any non-zero byte reads as true.
            return Convert.ToBoolean(ReadBytes(1)[0]);
        }

        public sbyte ReadInt8()
        {
            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }
            return (sbyte)ReadBytes(1)[0];
        }

        /// <summary>
        /// Worked example: stored bytes 00 01 read as Big are reversed to 01 00 and give 1, while
        /// Little leaves them as 00 01 and gives 256.
        /// </summary>
        public ushort ReadUint16(EndianType endian)
        {
            return BitConverter.ToUInt16(ReadBytes(2, endian), 0);
        }

        public short ReadInt16(EndianType endian)
        {
            return BitConverter.ToInt16(ReadBytes(2, endian), 0);
        }

        public ushort ReadUint16()
        {
            return ReadUint16(xCurrentEndian);
        }

        public short ReadInt16()
        {
            return ReadInt16(xCurrentEndian);
        }

        /// <summary>
        /// The three bytes fill bits 0 to 23 with nothing above, so the result is never negative:
        /// stored bytes FF FF FE read as Big give 0xFFFFFE, that is 16777214.
        /// </summary>
        public int ReadInt24(EndianType Endian)
        {
            byte[] Bytes = ReadBytes(3, Endian);
            return Bytes[2] << 16 | Bytes[1] << 8 | Bytes[0];
        }

        public uint ReadUInt24(EndianType Endian)
        {
            byte[] Bytes = ReadBytes(3, Endian);
            return (uint)Bytes[2] << 16 | (uint)Bytes[1] << 8 | Bytes[0];
        }

        public int ReadInt24()
        {
            return ReadInt24(xCurrentEndian);
        }

        public uint ReadUInt24()
        {
            return ReadUInt24(xCurrentEndian);
        }

        public int ReadInt32(EndianType Endian)
        {
            return BitConverter.ToInt32(ReadBytes(4, Endian), 0);
        }

        public uint ReadUInt32(EndianType Endian)
        {
            return BitConverter.ToUInt32(ReadBytes(4, Endian), 0);
        }

        public int ReadInt32()
        {
            return ReadInt32(xCurrentEndian);
        }

        public uint ReadUInt32()
        {
            return ReadUInt32(xCurrentEndian);
        }

        public long ReadInt64(EndianType Endian)
        {
            return BitConverter.ToInt64(ReadBytes(8, Endian), 0);
        }

        public ulong ReadUInt64(EndianType Endian)
        {
            return BitConverter.ToUInt64(ReadBytes(8, Endian), 0);
        }

        public long ReadInt64()
        {
            return BitConverter.ToInt64(ReadBytes(8, xCurrentEndian), 0);
        }

        public ulong ReadUInt64()
        {
            return BitConverter.ToUInt64(ReadBytes(8, xCurrentEndian), 0);
        }

        /// <summary>
        /// The 64-bit value is taken as a Windows file time, counted in 100-nanosecond ticks since
        /// 1601 in UTC.
        /// </summary>
        public DateTime ReadFileTime(EndianType Endian)
        {
            return DateTime.FromFileTimeUtc((long)ReadUInt64(Endian));
        }

        public DateTime ReadFileTime()
        {
            return DateTime.FromFileTimeUtc((long)ReadUInt64(xCurrentEndian));
        }

        public float ReadSingle(EndianType Endian)
        {
            return BitConverter.ToSingle(ReadBytes(4, Endian), 0);
        }

        public float ReadSingle()
        {
            return BitConverter.ToSingle(ReadBytes(4, xCurrentEndian), 0);
        }

        public string ReadString(StringType Stringtype, int Length, EndianType Endian)
        {
            // Text is read in stored order; BytesToString picks UTF-16's byte order.
            return BytesToString(ReadBytes(Length, EndianType.Little), Stringtype);
        }

        public string ReadString(StringType Stringtype, int Length)
        {
            return ReadString(Stringtype, Length, xCurrentEndian);
        }


        #endregion
        #region ByteSearching
        /// <summary>
        /// Runs on the worker thread and appends absolute list indices to the shared Results list.
        /// Criteria must hold at least one byte, because Criteria[0] is read first. Each candidate
        /// is read back with Read from its list index, so the search moves the stream position.
        /// </summary>
        private void xSearchBytes(byte[] Criteria, int StartPosition, bool FirstStop, int EndPosition, List<long> Results)
        {
            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }
            // Candidates are found by the first pattern byte only, and the full comparison follows
            // below.
            int Address = xData.IndexOf(Criteria[0], StartPosition);
            byte[] Section = new byte[Criteria.Length];
            // A match must end by EndPosition: with 10 bytes and a 3-byte pattern the last start
            // checked is 7.
            while (Address > -1 && Address <= EndPosition - Criteria.Length)
            {
                if (Results.Count > 0)
                {
                    if (FirstStop)
                    {
                        break;
                    }
                }
                // Sets the absolute index directly, bypassing the Position setter, and Read then
                // advances from there; the stream is left just past the last bytes compared.
                Xposition = Address;
                Read(Section, 0, Criteria.Length);
                if (CompareBytes(Section, Criteria))
                {
                    Results.Add(Address);
                    // Continuing after the whole match means matches never overlap: searching AA
                    // AA AA for AA AA finds only index 0.
                    Address = xData.IndexOf(Criteria[0], Address + Criteria.Length);
                }
                else
                {
                    // On a mismatch the search resumes one byte later, so a match starting inside
                    // the compared bytes is still found.
                    Address = xData.IndexOf(Criteria[0], Address + 1);
                }
                if (Results.Count > 0)
                {
                    if (FirstStop)
                    {
                        break;
                    }
                }
            }
            if (xthread.ThreadState == ThreadState.Running)
            {
                xthread.Abort();
            }
        }

        /// <summary>
        /// Indices returned are absolute list indices, not positions relative to Origin. An
        /// Endposition of -1 means the end of the list, and ReturnOnFirst stops after one match.
        /// </summary>
        public List<long> SearchBytes(byte[] Criteria, int StartPosition = 0, bool ReturnOnFirst = false, int Endposition = -1)
        {
            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }
            if (Endposition == -1)
            {
                Endposition = xData.Count;
            }
            // The worker fills this list and the caller reads it only once the worker is no longer
            // running.
            var Results = new List<long>();
            xthread = new Thread(() => xSearchBytes(Criteria, StartPosition, ReturnOnFirst, Endposition, Results));
            xthread.Start();
            // Keeps the form's message loop running while waiting, so the interface keeps
            // repainting during long searches.
            while (xthread.ThreadState == ThreadState.Running)
            {
                Application.DoEvents();
            }
            return Results;
        }

        #endregion


        #region Streambase

        /// <summary>
        /// Copies from the list starting at the current absolute index up to the list's end, not to
        /// the stream's end index, and returns how many bytes were copied, which is 0 once the
        /// position has reached the end of the list.
        /// </summary>
        public override int Read(byte[] buffer, int Index, int count)
        {
            if (buffer == null)
            {
                buffer = new byte[count];
            }

            if (buffer.Length < count)
            {
                Array.Resize(ref buffer, count);
            }

            if (Index < 0)
            {
                throw new ArgumentOutOfRangeException("offset", "Offset Cannot be negative!");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Count Cannot be Negative");
            }

            if (buffer.Length - Index < count)
            {
                throw new ArgumentException("Invalid Offset and Count!");
            }

            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }

            // Worked example: 10 bytes in the list, position 8 and count 4 give 2 bytes left, so 2
            // bytes are copied and 2 is returned.
            int bytesleft = (int)(xData.Count - Xposition);
            if (bytesleft > count)
            {
                bytesleft = count;
            }

            if (bytesleft <= 0)
            {
                return 0;
            }

            for (int Counter = 0; Counter < bytesleft; Counter++)
            {
                buffer[Index + Counter] = xData[(int)(Xposition + Counter)];
            }

            // Moving through the setter also records the position before the read as LastPosition.
            Position += bytesleft;
            return bytesleft;
        }

        /// <summary>
        /// Begin and Current work in positions relative to the origin, and End counts from the
        /// stream's end index; the result is the new relative position.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            if (!xisOpen)
            {
                throw new IOException("Stream has been Closed!");
            }

            if (offset > StreamMaxLength)
            {
                throw new ArgumentOutOfRangeException("offset", "Offset Out of Range!");
            }

            int tempposition;
            int tempposition1;
            int tempposition2;
            switch (origin)
            {
                case SeekOrigin.Begin:
                    {
                        tempposition = (int)(xorigin + offset);
                        if (offset < 0L || tempposition < xorigin)
                        {
                            throw new IOException("Seek Before the beginning of the Data!");
                        }
                        // The same as assigning Position, so offset 0 is the origin's byte and the
                        // setter rejects offsets past the list's end.
                        Position = offset;
                        break;
                    }

                case SeekOrigin.Current:
                    {
                        // The offset is added to the relative position, so a negative offset moves
                        // back.
                        tempposition1 = (int)(Position + offset);
                        if (Position + offset < 0L || tempposition1 < 0)
                        {
                            throw new IOException("Seek Before the beginning of the stream!");
                        }
                        Position = tempposition1;
                        break;
                    }

                case SeekOrigin.End:
                    {
                        // Worked example: a window with origin 4 and count 10 has end index 14;
                        // offset -2 gives 12, and the new Position is 12 - 4 = 8.
                        tempposition2 = xlength + (int)offset;
                        if (xlength + offset < xorigin || tempposition2 < xorigin)
                        {
                            throw new IOException("Seek Before the beginning of the stream!");
                        }
                        Position = tempposition2 - xorigin;
                        break;
                    }

                default:
                    {
                        throw new ArgumentException("Invalid Seek origin!");
                    }
            }
            return (int)Position;
        }
        #endregion

        #region Peeking

        /// <summary>
        /// Reads like ReadBytes and then puts the position back. The restore goes through the
        /// setter, so LastPosition afterwards holds the position just past the peeked bytes.
        /// </summary>
        public byte[] PeekBytes(int Length, EndianType Endian)
        {
            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }
            var position = Position;

            var Results = new byte[Length];

            Read(Results, 0, Length);

            Position = position;
            if (Endian == EndianType.Big)
            {
                Array.Reverse(Results);
            }

            return Results;
        }

        public byte[] PeekBytes(int length)
        {
            return PeekBytes(length, xCurrentEndian);
        }

        public byte PeekUInt8()
        {
            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }

            // Reads the list directly without moving the position; at the end of the list the List
            // indexer throws instead of returning 0.
            return xData[(int)Xposition];
        }

        public sbyte PeekInt8()
        {
            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }

            return (sbyte)PeekUInt8();
        }

        public ushort PeekUint16(EndianType endian)
        {
            return BitConverter.ToUInt16(PeekBytes(2, endian), 0);
        }

        public short PeekInt16(EndianType endian)
        {
            return BitConverter.ToInt16(PeekBytes(2, endian), 0);
        }

        public ushort PeekUint16()
        {
            return PeekUint16(xCurrentEndian);
        }

        public short PeekInt16()
        {
            return PeekInt16(xCurrentEndian);
        }

        public int PeekInt24(EndianType Endian)
        {
            byte[] Bytes = PeekBytes(3, Endian);
            return Bytes[2] << 16 | Bytes[1] << 8 | Bytes[0];
        }

        public uint PeekUInt24(EndianType Endian)
        {
            byte[] Bytes = PeekBytes(3, Endian);
            return (uint)Bytes[2] << 16 | (uint)Bytes[1] << 8 | Bytes[0];
        }

        public int PeekInt24()
        {
            return PeekInt24(xCurrentEndian);
        }

        public uint PeekUInt24()
        {
            return PeekUInt24(xCurrentEndian);
        }

        public int PeekInt32(EndianType Endian)
        {
            return BitConverter.ToInt32(PeekBytes(4, Endian), 0);
        }

        public uint PeekUInt32(EndianType Endian)
        {
            return BitConverter.ToUInt32(PeekBytes(4, Endian), 0);
        }

        public int PeekInt32()
        {
            return PeekInt32(xCurrentEndian);
        }

        public uint PeekUInt32()
        {
            return PeekUInt32(xCurrentEndian);
        }

        public long PeekInt64(EndianType Endian)
        {
            return BitConverter.ToInt64(PeekBytes(8, Endian), 0);
        }

        public ulong PeekUInt64(EndianType Endian)
        {
            return BitConverter.ToUInt64(PeekBytes(8, Endian), 0);
        }

        public long PeekInt64()
        {
            return BitConverter.ToInt64(PeekBytes(8, xCurrentEndian), 0);
        }

        public ulong PeekUInt64()
        {
            return BitConverter.ToUInt64(PeekBytes(8, xCurrentEndian), 0);
        }

        public DateTime PeekFileTime(EndianType Endian)
        {
            return DateTime.FromFileTimeUtc((long)PeekUInt64(Endian));
        }

        public DateTime PeekFileTime()
        {
            return DateTime.FromFileTimeUtc((long)PeekUInt64(xCurrentEndian));
        }

        public float PeekSingle(EndianType Endian)
        {
            return BitConverter.ToSingle(PeekBytes(4, Endian), 0);
        }

        public float PeekSingle()
        {
            return BitConverter.ToSingle(PeekBytes(4, xCurrentEndian), 0);
        }

        /// <summary>
        /// Like ReadString, takes the bytes in stored order and leaves UTF-16 byte order to
        /// BytesToString.
        /// </summary>
        public string PeekString(StringType Stringtype, int Length, EndianType Endian)
        {
            return BytesToString(PeekBytes(Length, EndianType.Little), Stringtype);
        }

        public string PeekString(StringType Stringtype, int Length)
        {
            return PeekString(Stringtype, Length, xCurrentEndian);
        }


        #endregion


        #region ByteWriting

        /// <summary>
        /// Writes length bytes of buffer, from SourceIndex, at Destinationindex, which is a
        /// position relative to the origin. Afterwards the position sits just past the written
        /// bytes and LastPosition holds Destinationindex, since Write records it when it moves on.
        /// </summary>
        public void WriteBytes(byte[] buffer, int SourceIndex, EndianType endian, int Destinationindex, int length)
        {
            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }

            // A list with no bytes yet is refused here, which is why a new empty stream needs
            // Write or SetLength first.
            if (xData == null || xData.Count == 0)
            {
                throw new Exception("Data List Is Empty !");
            }

            XLast = Position;
            var Temparray = new byte[length];
            Array.Copy(buffer, SourceIndex, Temparray, 0, length);
            // The slice is reversed as a whole, so a typed value given in BitConverter order lands
            // most significant byte first.
            if (endian == EndianType.Big)
            {
                Array.Reverse(Temparray);
            }

            // The setter rejects a destination past the end of the list; the end itself is
            // allowed, which appends.
            Position = Destinationindex;
            Write(Temparray, 0, length);
        }

        /// <summary>
        /// Overwrites bytes from the current position and appends once it passes the last list
        /// index, so the list grows by exactly the part past the end.
        /// </summary>
        public override void Write(byte[] buffer, int Index, int count)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer", "Buffer Cannot be Null!");
            }

            // Index must point inside buffer, so an empty buffer is rejected even with a count of
            // 0.
            if (Index < 0 || Index > buffer.Length - 1)
            {
                throw new ArgumentOutOfRangeException("offset", "Offset Cannot be Negative!, or larger then the stream");
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException("count", "Count cannot be Negative!");
            }

            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }

            // Array.Resize hands back a new zero-padded array, so for buffer {1, 2}, Index 0 and
            // count 4 the bytes 1, 2, 0, 0 are written and the caller's array is left as it was.
            if (count > buffer.Length)
            {
                Array.Resize(ref buffer, count);
            }

            // Worked example: 10 bytes, position 8 and count 4 overwrite indices 8 and 9 and
            // append two bytes, leaving 12. The setter never lets the position pass the list's
            // end, so appends always follow on directly.
            for (int Counter = 0; Counter < count; Counter++)
            {
                if (Xposition + Counter > xData.Count - 1)
                {
                    xData.Add(buffer[Index + Counter]);
                }
                else
                {
                    xData[(int)(Xposition + Counter)] = buffer[Index + Counter];
                }
            }

            Position += count;
            // Data written past the stream's end extends it, so ToArray and WriteTo copy it too.
            if (Xposition > xlength)
            {
                xlength = (int)Xposition;
            }
        }

        public virtual void WriteTo(Stream stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream", "target Stream cannot be Null!");
            }

            if (!xisOpen)
            {
                throw new Exception("Stream has been Closed!");
            }

            if (!stream.CanWrite)
            {
                throw new Exception("Stream is not accesable for writing!");
            }
            // Copies from the origin up to the end index, the same bytes ToArray returns.
            stream.Write(xData.ToArray(), xorigin, xlength - xorigin);
        }

        public void WriteBytes(byte[] buffer, EndianType endian, int Destinationindex)
        {
            WriteBytes(buffer, 0, endian, Destinationindex, buffer.Length);
        }

        public void WriteBytes(byte[] buffer, EndianType endian)
        {
            WriteBytes(buffer, 0, endian, (int)Position, buffer.Length);
        }

        public void WriteBytes(byte[] buffer)
        {
            WriteBytes(buffer, 0, xCurrentEndian, (int)Position, buffer.Length);
        }

        /// <summary>
        /// Unlike Write, this and the two single-byte writers below overwrite one byte in place and
        /// cannot extend the data: at the end of the list the indexer throws, and the end index is
        /// not moved.
        /// </summary>
        public void WriteBoolean(bool Value)
        {

            /* THis Section Does NOT Respect the Endian As there is only 1 byte */

            xData[(int)Xposition] = Convert.ToByte(Value);
            Position += 1L;
        }

        public void WriteInt8(sbyte value)
        {

            /* THis Section Does NOT Respect the Endian As there is only 1 byte */

            xData[(int)Xposition] = (byte)value;
            Position += 1L;
        }

        public void WriteUInt8(byte value)
        {

            /* THis Section Does NOT Respect the Endian As there is only 1 byte */

            xData[(int)Xposition] = value;
            Position += 1L;
        }

        public void WriteInt16(short Value)
        {
            WriteBytes(BitConverter.GetBytes(Value), xCurrentEndian);
        }

        public void WriteUInt16(ushort Value)
        {
            WriteBytes(BitConverter.GetBytes(Value), xCurrentEndian);
        }

        public void WriteInt16(short Value, EndianType Endian)
        {
            WriteBytes(BitConverter.GetBytes(Value), Endian);
        }

        public void WriteUInt16(ushort Value, EndianType Endian)
        {
            WriteBytes(BitConverter.GetBytes(Value), Endian);
        }

        public void WriteInt24(int Value)
        {
            WriteInt24(Value, xCurrentEndian);
        }

        public void WriteUInt24(uint Value)
        {
            WriteInt24((int)Value, xCurrentEndian);
        }

        public void WriteInt24(int Value, EndianType Endian)
        {
            // Int24ToBytes puts the most significant byte first, while WriteBytes takes
            // BitConverter's order, least significant first, as the other typed writes pass it.
            byte[] Bytes = Int24ToBytes(Value);
            Array.Reverse(Bytes);
            WriteBytes(Bytes, Endian);
        }

        public void WriteUInt24(uint Value, EndianType Endian)
        {
            WriteInt24((int)Value, Endian);
        }

        public void WriteInt32(int Value)
        {
            WriteBytes(BitConverter.GetBytes(Value), xCurrentEndian);
        }

        public void WriteUInt32(uint Value)
        {
            WriteBytes(BitConverter.GetBytes(Value), xCurrentEndian);
        }

        public void WriteInt32(int Value, EndianType Endian)
        {
            WriteBytes(BitConverter.GetBytes(Value), Endian);
        }

        public void WriteUInt32(uint Value, EndianType Endian)
        {
            WriteBytes(BitConverter.GetBytes(Value), Endian);
        }

        public void WriteInt64(long Value)
        {
            WriteBytes(BitConverter.GetBytes(Value), xCurrentEndian);
        }

        public void WriteUInt64(ulong Value)
        {
            WriteBytes(BitConverter.GetBytes(Value), xCurrentEndian);
        }

        public void WriteInt64(long Value, EndianType Endian)
        {
            WriteBytes(BitConverter.GetBytes(Value), Endian);
        }

        public void WriteUInt64(ulong Value, EndianType Endian)
        {
            WriteBytes(BitConverter.GetBytes(Value), Endian);
        }

        /// <summary>
        /// Stores the time as a 64-bit Windows file time in UTC, which ReadFileTime reads back.
        /// </summary>
        public void WriteFileTime(DateTime time)
        {
            WriteInt64(time.ToFileTimeUtc());
        }

        public void WriteFileTime(DateTime time, EndianType Endian)
        {
            WriteInt64(time.ToFileTimeUtc(), Endian);
        }

        public void WriteSingle(float value)
        {
            WriteBytes(BitConverter.GetBytes(value), xCurrentEndian);
        }

        public void WriteSingle(float value, EndianType Endian)
        {
            WriteBytes(BitConverter.GetBytes(value), Endian);
        }

        public void WriteString(string value, StringType Type)
        {
            WriteString(value, Type, xCurrentEndian);
        }

        public void WriteString(string value, StringType Type, EndianType Endian)
        {
            // Text is written in stored order; StringToBytes picks UTF-16's byte order.
            WriteBytes(StringToBytes(value, Type), EndianType.Little);
        }

        /// <summary>
        /// Writes count zero bytes at the current position. A count of 0 gives an empty array,
        /// which Write rejects.
        /// </summary>
        public void WriteNull(int count)
        {
            var NullArray = new byte[count];
            WriteBytes(NullArray);
        }


        #endregion

        #region PropertiesAndOperators

        /// <summary>
        /// Relative to Origin both ways: the getter subtracts it and the setter adds it. Valid
        /// values run from 0 to the list's count minus the origin, so the position may rest just
        /// past the last byte.
        /// </summary>
        public override long Position
        {
            get
            {

                if (!xisOpen)
                {
                    throw new Exception("Stream has been Closed!");
                }

                // The absolute index can fall below the origin only when Origin has been raised
                // past the current byte; the absolute index is then returned instead of a negative
                // number.
                if (Xposition - xorigin < 0L)
                {
                    return Xposition;
                }
                return (int)(Xposition - xorigin);
            }

            set
            {
                if (value < 0L | value + Origin > xData.Count)
                {
                    throw new ArgumentOutOfRangeException("value", "Value cannot be Negative!, Or Larger then the stream length");
                }

                if (!xisOpen)
                {
                    throw new Exception("Stream has been Closed!");
                }

                if (value > StreamMaxLength)
                {
                    throw new ArgumentOutOfRangeException("value", "Value is too large!");
                }

                // Every assignment, including those made inside Read, Write and searching, records
                // the position it leaves here. Jumpback() returns to it.
                XLast = Position;
                // An int cast is safe here because the value was checked against StreamMaxLength
                // above.
                Xposition = xorigin + (int)value;
            }
        }

        /// <summary>
        /// Each Position assignment overwrites this, so it names the position before the most
        /// recent move, including moves made inside Read, Write, peeks and searches.
        /// </summary>
        public long LastPosition
        {
            get
            {
                return XLast;
            }
        }

        public bool IsOpen
        {
            get
            {
                return xisOpen;
            }
        }

        public EndianType CurrentEndian
        {
            get
            {
                return xCurrentEndian;
            }
            set
            {
                xCurrentEndian = value;
            }
        }

        /// <summary>
        /// The whole list's count, regardless of Origin or the stream's end index.
        /// </summary>
        public override long Length
        {
            get
            {
                if (!xisOpen)
                {
                    throw new Exception("Stream Has Been Closed!");
                }

                return xData.Count;
            }
        }

        public int Origin
        {
            get
            {
                return xorigin;
            }

            // Values at or past the list's count are ignored without any error.
            set
            {
                if (value < xData.Count)
                {
                    xorigin = value;
                }
            }
        }

        public override bool CanRead
        {
            get
            {
                return xisOpen;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return xisOpen;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return xisOpen;
            }
        }
        /// <summary>
        /// The list's capacity; going below the current count throws, and SetLength is used to
        /// shrink instead.
        /// </summary>
        public int Capacity
        {
            get
            {

                return xData.Capacity;
            }

            set
            {
                if (value < xData.Count)
                {
                    throw new Exception("U cannot set the capacity below the original length ! , use the 'Setlength' function instead.");
                }

                if (value > -1)
                {
                    xData.Capacity = value;
                }
            }
        }

        /// <summary>
        /// The live list rather than a copy, so changes made through it bypass the stream's end
        /// index.
        /// </summary>
        public List<byte> Data
        {
            get
            {
                return xData;
            }
        }

        #endregion

        #region Tools

        /// <summary>
        /// Returns false if either array is null, including when both are, and also when the
        /// lengths differ.
        /// </summary>
        public static bool CompareBytes(byte[] First, byte[] Second)
        {
            if (First == null | Second == null)
            {
                return false;
            }

            if (First.Length != Second.Length)
            {
                return false;
            }

            for (int Counter = 0; Counter < First.Length; Counter++)
            {
                if (First[Counter] != Second[Counter])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns the value's low 24 bits, most significant first: 0x123456 gives {0x12, 0x34,
        /// 0x56}. Negative values keep their two's-complement bits, so -1 gives FF FF FF.
        /// </summary>
        public byte[] Int24ToBytes(int value)
        {
            // Accepts the signed and the unsigned 24-bit range, as WriteInt24 and WriteUInt24 both
            // pass through here.
            if (value < -8388608 || value > 0xFFFFFF)
            {
                throw new Exception("Invalid value");
            }

            byte[] returnArray = new byte[3];
            returnArray[2] = (byte)(value & 0xFF);
            returnArray[1] = (byte)(value >> 8 & 0xFF);
            returnArray[0] = (byte)(value >> 16 & 0xFF);
            return returnArray;
        }

        /// <summary>
        /// Returning goes through the setter, which records the position being left, so two calls
        /// in a row switch between the same two positions.
        /// </summary>
        public void Jumpback()
        {
            Position = XLast;
        }

        public void Jumpback(int count)
        {
            // Moves back count bytes from the current position; going below 0 throws in the
            // setter.
            Position = Position - count;
        }

        /// <summary>
        /// Inserts Length bytes at absolute list index DestinationIndex, taking them from Source
        /// starting at SourceIndex; bytes past Source's end are inserted as zero. The current
        /// position keeps its index, so it may now point at different bytes.
        /// </summary>
        public void InsertBytes(byte[] Source, uint SourceIndex, uint DestinationIndex, uint Length)
        {
            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }

            // Each byte goes one index after the previous one, which keeps Source's order. Worked
            // example: Source {1, 2}, SourceIndex 1 and Length 3 insert 2, 0, 0. A Length of 0
            // wraps Length - 1 to uint.MaxValue, which casts to -1, so nothing is inserted.
            for (int Counter = 0, loopTo = (int)(Length - 1U); Counter <= loopTo; Counter++)
                xData.Insert((int)(DestinationIndex + Counter), (int)SourceIndex + Counter <= Source.Length - 1 ? Source[(int)SourceIndex + Counter] : (byte)0);
            // Bytes inserted up to the stream's end move that end along.
            if (DestinationIndex <= xlength)
                xlength += (int)Length;
        }

        public void InsertBytes(byte[] Source, uint DestinationIndex)
        {
            InsertBytes(Source, 0U, DestinationIndex, (uint)Source.Length);
        }

        /// <summary>
        /// Removes up to Length bytes starting at absolute index Index; later bytes move down to
        /// close the gap.
        /// </summary>
        public void DeleteBytes(uint Index, uint Length)
        {
            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }

            // Clamps to the list's end: with 10 bytes, Index 8 and Length 5 remove only 2 bytes.
            var byteLength = Index + Length > xData.Count ? (int)((ulong)xData.Count - Index) : (int)Length;
            for (int Counter = 0; Counter < byteLength; Counter++)
                xData.RemoveAt((int)Index);
            // The stream's end moves back by the bytes removed before it.
            if (Index < xlength)
                xlength = Math.Max((int)Index, xlength - byteLength);
        }

        /// <summary>
        /// Converts text for writing; StringType values outside the three handled ones give null.
        /// </summary>
        public byte[] StringToBytes(string Value, StringType stringtype)
        {
            switch (stringtype)
            {
                case StringType.ASCII:
                {
                    return Encoding.ASCII.GetBytes(Value);
                }

                case StringType.HexString:
                {
                    if (!IsValidHex(Value))
                    {
                        throw new Exception("Invalid Hex Input !");
                    }

                    // Each pair of hex digits becomes one byte: "0A1B" gives {0x0A, 0x1B}. An
                    // empty string passes the check and yields an empty array.
                    var Results = new byte[Value.Length / 2];
                    for (int Counter = 0; Counter < Value.Length / 2; Counter++)
                        Results[Counter] = Convert.ToByte(Value.Substring(Counter * 2, 2), 16);

                    return Results;
                }

                // The UTF-16 byte order follows the stream's current endian setting, not any
                // endian argument of the caller.
                case StringType.Unicode:
                {
                    if (xCurrentEndian == EndianType.Big)
                    {
                        return Encoding.BigEndianUnicode.GetBytes(Value);
                    }
                    else
                    {
                        return Encoding.Unicode.GetBytes(Value);
                    }
                }

                default:
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Requires an even number of characters, each a hex digit; the empty string counts as
        /// valid.
        /// </summary>
        public bool IsValidHex(string value)
        {
            if (value.Length % 2 != 0)
            {
                return false;
            }

            return new Regex("^[A-Fa-f0-9]*$", RegexOptions.IgnoreCase).IsMatch(value);
        }

        public string BytesToString(byte[] buffer, StringType stringtype)
        {
            switch (stringtype)
            {
                case StringType.ASCII:
                {
                    return Encoding.ASCII.GetString(buffer);
                }

                case StringType.Unicode:
                {
                    if (xCurrentEndian == EndianType.Big)
                    {
                        return Encoding.BigEndianUnicode.GetString(buffer);
                    }
                    else
                    {
                        return Encoding.Unicode.GetString(buffer);
                    }
                }

                // Uppercase digits with the separators removed: {0x0A, 0x1B} gives "0A1B".
                case StringType.HexString:
                {
                    return BitConverter.ToString(buffer).Replace("-", "");
                }

                default:
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Searches the whole list for ArrayToReplace on a worker thread, then writes Source at
        /// each match and returns how many places were written. Source need not match the pattern's
        /// length: a longer one runs over the following bytes or extends the data, and a shorter
        /// one leaves the rest of the match as it was.
        /// </summary>
        public int ReplaceBytes(byte[] Source, byte[] ArrayToReplace, EndianType Endian, bool ReplaceFirstOnly = false)
        {
            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }
            var Results = new List<long>();
            // ReplaceFirstOnly is passed on as the search's stop-after-first flag, so the search
            // finds at most one match in that case.
            xthread = new Thread(() => xSearchBytes(ArrayToReplace, 0, ReplaceFirstOnly, xData.Count, Results));
            xthread.Start();
            while (xthread.ThreadState == ThreadState.Running)
            {
                Application.DoEvents();
            }

            if (Results.Count > 0)
            {
                if (ReplaceFirstOnly)
                {
                    WriteBytes(Source, 0, Endian, (int)Results[0], Source.Length);
                    return 1;
                }
                else
                {
                    // Matches were all found before any writing began, so a replacement cannot
                    // create or remove a match that is written afterwards.
                    foreach (var Current in Results)
                    {
                        WriteBytes(Source, 0, Endian, (int)Current, Source.Length);
                    }

                    return Results.Count;
                }
            }
            else
            {
                return 0;
            }
        }

        public int ReplaceBytes(byte[] Source, byte[] ArrayToReplace, bool ReplaceFirstOnly = false)
        {
            // The replacement is written in stored order, as the search matches the pattern.
            return ReplaceBytes(Source, ArrayToReplace, EndianType.Little, ReplaceFirstOnly);
        }

        public virtual byte[] ToArray()
        {
            if (!xisOpen)
            {
                throw new Exception("Stream Has Been Closed!");
            }
            // Holds xlength - xorigin bytes: the window, or all the data written from the origin.
            var Results = new byte[xlength - xorigin];
            Buffer.BlockCopy(xData.ToArray(), xorigin, Results, 0, xlength - xorigin);
            return Results;
        }

        /// <summary>
        /// Cuts or pads the list to exactly value bytes and sets the stream's end index to value,
        /// then pulls the position back if it now lies past the end.
        /// </summary>
        public override void SetLength(long value)
        {
            if (value > StreamMaxLength || value < 0L)
            {
                throw new Exception("Length is not Valid!");
            }

            var count = xData.Count - 1;
            // Removing from the last index downwards means no byte moves while the tail is cut:
            // with 10 bytes, SetLength(6) removes indices 9, 8, 7 and 6.
            if (value < xData.Count)
            {
                for (int Counter = count; Counter >= value; Counter--)
                {
                    xData.RemoveAt(Counter);
                }
            }
            else
            {
                // Growing adds zero bytes up to the new length.
                xData.Capacity = (int)value;
                xData.AddRange(new byte[value - xData.Count]);
            }
            xlength = (int)value;

            // Length is the list's count, so after shrinking the position is clamped to the new
            // end.
            if (Position > Length)
            {
                Position = Length;
            }
        }


        /// <summary>
        /// The bytes live only in the list, so there is nothing to pass on.
        /// </summary>
        public override void Flush()
        {
        }

        /// <summary>
        /// Clearing the open flag before base.Close matters: Stream.Close calls Dispose(true),
        /// which calls back into Close(false) and finds the stream already closed instead of
        /// looping.
        /// </summary>
        public void Close(bool dispose)
        {
            if (xisOpen)
            {
                xData = null;
                // From here on CanRead, CanSeek and CanWrite report false, and the members that
                // check this flag throw.
                xisOpen = false;
                base.Close();
                if (dispose)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Dispose() on a Stream runs Close, which ends up here, so both paths drop the list once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    Close(false);
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion


        #region Types

        /// <summary>
        /// Big is listed first, so it is the default value of the type, the constructors' default,
        /// and the value that triggers the byte reversal.
        /// </summary>
        public enum EndianType
        {
            Big,
            Little
        }

        /// <summary>
        /// Selects ASCII, UTF-16 in the stream's current byte order, or hex digits, both for
        /// reading and for writing text.
        /// </summary>
        public enum StringType
        {
            ASCII,
            Unicode,
            HexString
        }

        #endregion

    }
}
