using System;

namespace Rennetix.GPDPackage
{
    public class SyncData : Entry
    {
        // Fields
        private ulong _LastSyncID;
        private long _LastSyncTime;
        private ulong _NextSyncID;

        // Methods
        public SyncData(ulong nextid, ulong LastID, long LastTime, Entry entry)
            : base(entry)
        {
            _NextSyncID = nextid;
            _LastSyncID = LastID;
            _LastSyncTime = LastTime;
        }
        /// <summary>
        /// Three 64-bit values in order: next sync ID, last sync ID, last sync time as a FILETIME,
        /// 24 bytes in all.
        /// </summary>
        public SyncData(Entry entry) : base(entry)
        {
            _XIO.IO.Position = Offset;
            _NextSyncID = _XIO.IO.ReadUInt64();
            _LastSyncID = _XIO.IO.ReadUInt64();
            _LastSyncTime = _XIO.IO.ReadInt64();

        }

        public ulong NextSyncID { get { return _NextSyncID; } set { _NextSyncID = value; } }
        public ulong LastSyncID { get { return _LastSyncID; } set { _LastSyncID = value; } }
        /// <summary>
        /// Stored as a FILETIME; the conversion uses local time in both directions.
        /// </summary>
        public DateTime LastSyncTime { get { return DateTime.FromFileTime(_LastSyncTime); } set { _LastSyncTime = value.ToFileTime(); } }

        /// <summary>
        /// Writes only these 24 bytes in place; no sync record or table rewrite.
        /// </summary>
        public bool Update()
        {

            try
            {
                long position = _XIO.IO.Position;
                _XIO.IO.Position = Offset;
                _XIO.IO.WriteUInt64(_NextSyncID);
                _XIO.IO.WriteUInt64(_LastSyncID);
                _XIO.IO.WriteInt64(_LastSyncTime);
                _XIO.IO.Flush();
                _XIO.IO.Position = position;
                return true;
            }
            catch (Exception)
            {
                return false;
            }           
        }
    }

}
