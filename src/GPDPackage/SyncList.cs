using System.Collections.Generic;

namespace Rennetix.GPDPackage
{
    public class SyncList : Entry
    {
        public List<Vars> XSyncList = new List<Vars>();
        public struct Vars
        {
            public long _EntryID;
            public long _SyncID;
        }

        //Methods
        public SyncList(List<Vars> Syncl, Entry entry)
            : base(entry)
        {
            XSyncList = Syncl;
        }
        /// <summary>
        /// Each record is 16 bytes, an entry ID then a sync ID. Length 48 gives 3 records.
        /// </summary>
        public SyncList(Entry entry) : base(entry)
        {
            Vars XVar = new Vars();
            _XIO.IO.Position = Offset;
            for (int i = 0; i < entry.Length / 16; i++)
            {
                XVar._EntryID = _XIO.IO.ReadInt64();
                XVar._SyncID = _XIO.IO.ReadInt64();
                XSyncList.Add(XVar);
            }
        }


        public List<Vars> xSyncList { get { return XSyncList; } }


        /// <summary>
        /// Updates Sync Data
        /// </summary>
        /// <returns></returns>
        public bool Update()
        {
            try
            {
                int DataLength = XSyncList.Count * 16;

                // Shrinking: the tail past the new data is returned to free space, and the entry
                // keeps its offset.
                if (Length > DataLength)
                {
                    _XIO.xFreeSpaceEntries.Add(new FreeSpaceEntry((uint)(_Offset + DataLength), (Length - (uint)DataLength), _XIO));
                    _XIO.FreeSort();
                }
                else if (Length < DataLength)
                {
                    // Growing: new space is allocated before the old block is freed, so the old
                    // block cannot be handed back for this data.
                    int _offset = _XIO.AllocateData(DataLength);
                    if (_offset == -1) return false;

                    // _Offset is relative, which is the form FreeSpaceEntry expects.
                    _XIO.xFreeSpaceEntries.Add(new FreeSpaceEntry(_Offset, Length, _XIO));
                    _XIO.FreeSort();

                    _Offset = (uint)_offset;
                }

                long position = _XIO.IO.Position;
                _XIO.IO.Position = Offset;
                foreach (Vars XVariable in XSyncList)
                {
                    _XIO.IO.WriteInt64(XVariable._EntryID);
                    _XIO.IO.WriteInt64(XVariable._SyncID);
                }
                _XIO.IO.Position = position;
                _XIO.IO.Flush();

                // The table is rewritten whenever the length changed, and so whenever the entry
                // moved; the table written must already hold the new length.
                bool resized = DataLength != Length;
                _Length = (uint)DataLength;
                if (resized) _XIO.UpdateXDBF();
                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
