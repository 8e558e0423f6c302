using System;
using System.IO;
using Rennetix.IOPackage;

namespace Rennetix.GPDPackage
{
    public class SettingEntry : Entry
    {
        /// <summary>
        /// Each record starts with a 16-byte header: int32 ID, two uint16 values, a type byte and 7
        /// padding bytes. The data follows.
        /// </summary>
        public SettingEntry(Entry entry)
            : base(entry)
        {
            uint length=0;
            _XIO.IO.Position = Offset;
            vars.SettingID = _XIO.IO.ReadInt32();
            vars.Time = _XIO.IO.ReadUInt16();
            vars.Unknown = _XIO.IO.ReadUInt16();
            vars.DataType = (DataTypes)_XIO.IO.ReadInt8();
            vars.Null = _XIO.IO.ReadBytes(7);
            // For a type not listed here, Data stays null.
            switch (vars.DataType)
            {
                case DataTypes.String:
                    length = _XIO.IO.ReadUInt32();
                    // A corrupt length fails with InvalidDataException before any oversized read.
                    if (length > Length) throw new InvalidDataException("Setting data length exceeds entry length.");
                    vars.Unknown2 = _XIO.IO.ReadUInt32();
                    // Trailing NULs are stripped; Update writes the string back without them.
                    vars.Data = _XIO.IO.ReadString(StringType.Unicode, (int)length).Replace("\0", "");
                    break;
                case DataTypes.Float:
                    vars.Data = _XIO.IO.ReadSingle();
                    break;
                case DataTypes.Double:
                    vars.Data = _XIO.IO.ReadDouble();
                    break;
                case DataTypes.Context:
                    vars.Data =_XIO.IO.ReadUInt32();
                    break;           
                case DataTypes.Binary:
                    length=_XIO.IO.ReadUInt32();
                    if (length > Length) throw new InvalidDataException("Setting data length exceeds entry length.");
                    vars.Unknown2 = _XIO.IO.ReadUInt32();
                    vars.Data = _XIO.IO.ReadBytes((int)length);
                    break;
                case DataTypes.DateTime:
                    // Stored as a Windows FILETIME and converted to local time.
                    vars.Data = DateTime.FromFileTime(_XIO.IO.ReadInt64());
                    break;
                case DataTypes.Int64:
                    vars.Data = _XIO.IO.ReadInt64();
                    break;
                case DataTypes.Int32:
                    vars.Data = _XIO.IO.ReadInt32();
                    break;
                case DataTypes.Null:
                    vars.Data = _XIO.IO.ReadBytes(8);
                    break;
            }

        }

        public Setting vars;
        public struct Setting
        {
            public int SettingID;
            public ushort Time;
            public ushort Unknown;
            public DataTypes DataType;
            public byte[] Null;
            public object Data;
            public uint Unknown2;
        }

        public Setting Settings{ get { return vars;} set { vars=value;} }
        public int SettingID { get { return vars.SettingID; } }
        public ushort Time { get { return vars.Time; } }
        public ushort Unknown { get { return vars.Unknown; } }
        public DataTypes SettingType { get { return vars.DataType; } }
        public uint Unknown2 { get { return vars.Unknown2; } }
        public object Data { get { return vars.Data; } }


        /// <summary>
        /// Rewrites the record in place at the existing Offset. A binary or string value longer
        /// than the entry moves the record to newly allocated space and frees the old one.
        /// </summary>
        public bool Update(SyncType type)
        {
            try
            {
                long position = _XIO.IO.Position;

                int size = 24 + (vars.DataType == DataTypes.Binary ? ((byte[])vars.Data).Length
                    : vars.DataType == DataTypes.String ? (Convert.ToString(vars.Data).Length + 1) * 2 : 0);
                if (size > Length)
                {
                    // New space is allocated before the old record is freed, as SyncList.Update
                    // does; the table rewritten below holds the new offset and length.
                    int offset = _XIO.AllocateData(size);
                    if (offset == -1) return false;
                    _XIO.xFreeSpaceEntries.Add(new FreeSpaceEntry(this));
                    _XIO.FreeSort();
                    _Offset = (uint)offset;
                    _Length = (uint)size;
                }

                _XIO.IO.Position = Offset;

                _XIO.IO.WriteInt32(vars.SettingID);
                _XIO.IO.WriteUInt16(vars.Time);
                _XIO.IO.WriteUInt16(vars.Unknown);
                _XIO.IO.WriteUInt8((byte)vars.DataType);
                // Whatever was read into Null is replaced with zeros.
                _XIO.IO.WriteBytes(new byte[7]);
                switch (vars.DataType)
                {
                    case DataTypes.Binary:
                        // The length prefix comes from the array, so it always matches the bytes
                        // written.
                        _XIO.IO.WriteUInt32(Convert.ToUInt32(((byte[])vars.Data).Length));
                        _XIO.IO.WriteUInt32(vars.Unknown2);
                        _XIO.IO.WriteBytes((byte[])vars.Data);
                        break;
                    case DataTypes.Context:
                        _XIO.IO.WriteUInt32(Convert.ToUInt32(vars.Data));
                        _XIO.IO.WriteUInt32(vars.Unknown2);
                        break;
                    case DataTypes.DateTime:
                        _XIO.IO.WriteInt64(Convert.ToDateTime(vars.Data).ToFileTime());
                        break;
                    case DataTypes.Double:
                        _XIO.IO.WriteDouble(Convert.ToDouble(vars.Data));
                        break;
                    case DataTypes.Float:
                        _XIO.IO.WriteSingle(Convert.ToSingle(vars.Data));
                        _XIO.IO.WriteUInt32(vars.Unknown2);
                        break;
                    case DataTypes.Int32:
                        // Unboxing needs Data to hold exactly an int; any other boxed type throws
                        // and ends as false.
                        _XIO.IO.WriteInt32((int)vars.Data);
                        _XIO.IO.WriteUInt32(vars.Unknown2);
                        break;
                    case DataTypes.Int64:
                        // Data must hold exactly a boxed long.
                        _XIO.IO.WriteInt64((long)vars.Data);
                        break;
                    case DataTypes.Null:
                        _XIO.IO.WriteBytes(new byte[8]);
                        break;
                    case DataTypes.String:
                        // Byte count including the terminator: "abc" gives (3 + 1) * 2 = 8.
                        _XIO.IO.WriteUInt32(Convert.ToUInt32((Convert.ToString(vars.Data).Length + 1) * 2));
                        _XIO.IO.WriteUInt32(vars.Unknown2);
                        _XIO.IO.WriteString(Convert.ToString(vars.Data), StringType.Unicode, vars.Data.ToString().Length + 1);
                        break;
                }
                _XIO.IO.Position = position;
                _XIO.IO.Flush();

                // Settings sync under 3 and titles under 4. SyncType.None skips the sync record
                // but still rewrites the table.
                if (type != SyncType.None) { return _XIO.UpdateSync((ushort)NameSpaces.Settings, (int)ID, type)&& _XIO.UpdateXDBF(); }
                else { return _XIO.UpdateXDBF(); }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
