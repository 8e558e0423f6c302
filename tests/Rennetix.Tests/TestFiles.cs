/*
 * Supplies the byte-building helpers the tests share: a fluent writer that puts big-endian fields
 * at any offset, builders for XDBF files and the records inside them, a PNG generator, and a
 * helper that writes bytes to a new temporary file. The returned arrays nest, for example an
 * Achievement array passed as the data of an Entry given to Gpd.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace Rennetix.Tests
{
    /// <summary>
    /// Writes big-endian fields, for building test files from ../shared/FORMATS.md.
    /// </summary>
    internal sealed class BigEndianWriter
    {
        /// <summary>
        /// Setting Position past the end and writing leaves a zero-filled gap, and moving back
        /// overwrites, which is what lets callers use At in any order.
        /// </summary>
        private readonly MemoryStream _stream = new MemoryStream();

        public BigEndianWriter Bytes(params byte[] bytes)
        {
            _stream.Write(bytes, 0, bytes.Length);
            return this;
        }

        public BigEndianWriter U16(ushort value)
        {
            return Bytes((byte)(value >> 8), (byte)value);
        }

        public BigEndianWriter U32(uint value)
        {
            return Bytes((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        public BigEndianWriter U64(ulong value)
        {
            return U32((uint)(value >> 32)).U32((uint)value);
        }

        /// <summary>
        /// UTF-16BE text followed by a zero terminator.
        /// </summary>
        public BigEndianWriter Text(string value)
        {
            return Bytes(Encoding.BigEndianUnicode.GetBytes(value + "\0"));
        }

        public BigEndianWriter At(long position)
        {
            _stream.Position = position;
            return this;
        }

        public byte[] ToArray()
        {
            return _stream.ToArray();
        }
    }

    internal static class TestFiles
    {
        public const ulong SyncListId = 0x100000000;
        public const ulong SyncDataId = 0x200000000;

        public static byte[] Png(int width, int height)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// An XDBF file: header, entry table of entrySlots, free-space table of freeSlots holding only
        /// the closing entry, then each entry's data in order.
        /// </summary>
        public static byte[] Gpd(uint entrySlots, uint freeSlots, params Tuple<ushort, ulong, byte[]>[] entries)
        {
            // Six 32-bit header fields, 0x18 bytes in all, including both slot counts, the real
            // entry count and a free-entry count of 1.
            var header = new BigEndianWriter().U32(0x58444246).U32(0x00010000).U32(entrySlots).U32((uint)entries.Length).U32(freeSlots).U32(1);
            var data = new List<byte>();
            foreach (var entry in entries)
            {
                // Each entry record is 0x12 bytes: namespace, 64-bit id, offset and length, with
                // offsets counted from the start of the data area, so the first entry is at 0.
                header.U16(entry.Item1).U64(entry.Item2).U32((uint)data.Count).U32((uint)entry.Item3.Length);
                data.AddRange(entry.Item3);
            }
            // The single free entry starts where the data ends and claims the rest of the 32-bit
            // range: with 100 data bytes it is offset 100, length 0xFFFFFF9B.
            header.At(0x18 + 0x12 * entrySlots).U32((uint)data.Count).U32(0xFFFFFFFF - (uint)data.Count);
            // The data follows both tables: with 4 entry slots and 2 free slots it starts at 0x18
            // + 0x48 + 0x10 = 0x70. Entries beyond entrySlots would be overwritten by the
            // free-space table.
            header.At(0x18 + 0x12 * entrySlots + 8 * freeSlots).Bytes(data.ToArray());
            return header.ToArray();
        }

        public static Tuple<ushort, ulong, byte[]> Entry(ushort nameSpace, ulong id, byte[] data)
        {
            return Tuple.Create(nameSpace, id, data);
        }

        public static byte[] Achievement(uint id, int gamerScore, uint flags, long unlockTime)
        {
            // The first value, 0x1C, equals the 28 bytes of fixed fields before the three strings;
            // id is written twice.
            return new BigEndianWriter().U32(0x1C).U32(id).U32(id).U32((uint)gamerScore).U32(flags).U64((ulong)unlockTime)
                .Text("Name " + id).Text("Unlocked " + id).Text("Locked " + id).ToArray();
        }

        public static byte[] SettingInt(uint id, int value)
        {
            // Settings share one layout: id, a zero, a type byte padded to eight bytes, a 32-bit
            // value or length, then another zero; the type byte is 1, 4 or 6 across these
            // builders.
            return new BigEndianWriter().U32(id).U32(0).Bytes(1, 0, 0, 0, 0, 0, 0, 0).U32((uint)value).U32(0).ToArray();
        }

        public static byte[] SettingString(uint id, string value)
        {
            // The length counts UTF-16 bytes including the terminator that Text appends: "Hi"
            // gives 6.
            return new BigEndianWriter().U32(id).U32(0).Bytes(4, 0, 0, 0, 0, 0, 0, 0).U32((uint)(value.Length + 1) * 2).U32(0).Text(value).ToArray();
        }

        public static byte[] SettingBinary(uint id, byte[] value)
        {
            return new BigEndianWriter().U32(id).U32(0).Bytes(6, 0, 0, 0, 0, 0, 0, 0).U32((uint)value.Length).U32(0).Bytes(value).ToArray();
        }

        public static byte[] SyncList(params ulong[] entryAndSyncIds)
        {
            var writer = new BigEndianWriter();
            foreach (ulong value in entryAndSyncIds)
            {
                writer.U64(value);
            }
            return writer.ToArray();
        }

        public static byte[] SyncData(ulong next, ulong last)
        {
            return new BigEndianWriter().U64(next).U64(last).U64(0).ToArray();
        }

        /// <summary>
        /// A title record as Title reads it: five 32-bit values, eight bytes, flags, last played,
        /// then the name.
        /// </summary>
        public static byte[] Title(uint titleId, int achievements, int unlocked, int gamerScore, int unlockedScore, string name)
        {
            return new BigEndianWriter().U32(titleId).U32((uint)achievements).U32((uint)unlocked).U32((uint)gamerScore).U32((uint)unlockedScore)
                .Bytes(new byte[8]).U32(0).U64(0).Text(name).ToArray();
        }

        public static string TempPath(byte[] contents)
        {
            // GetTempFileName creates an empty file that the caller must delete.
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, contents);
            return path;
        }
    }
}
