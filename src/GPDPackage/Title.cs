using System;
using Rennetix.IOPackage;

namespace Rennetix.GPDPackage
{
    public enum TitleFlags : uint
    {
        none = 0u, 
        HiddenFromGamesExplorer = 4u
    }
    public class Title : Entry
    {
        public struct GpdInfo
        {
            public int AchievementCount;
            public int AchievementUnlockCount;
            public byte AchievementUnlock_OnlineCount;
            public sbyte AvatarAssetsEarned;
            public sbyte AvatarAssetsMax;
            public sbyte FemaleAvatarAssetsEarned;
            public sbyte FemaleAvatarAssetsMax;
            public TitleFlags Flag;
            public int GameScoreTotal;
            public int GameScoreUnlocked;
            public DateTime LastPlayed;
            public sbyte MaleAvatarAssetsEarned;
            public sbyte MaleAvatarAssetsMax;
            public uint TitleID;
            public string TitleName;
            public byte Unknown;
        }
        // Fields
        public GpdInfo _Info;
      
        /// <summary>
        /// Fixed part: five int32 values (0x14), eight single bytes, a uint32 flag word and an
        /// int64 LastPlayed, so the name starts at 0x28. This matches the size DashGPD uses.
        /// </summary>
        public Title(Entry entry) : base(entry)
        {
            _XIO.IO.Position = Offset;
            _Info.TitleID = _XIO.IO.ReadUInt32();
            _Info.AchievementCount = _XIO.IO.ReadInt32();
            _Info.AchievementUnlockCount = _XIO.IO.ReadInt32();
            _Info.GameScoreTotal = _XIO.IO.ReadInt32();
            _Info.GameScoreUnlocked = _XIO.IO.ReadInt32();
            _Info.Unknown = _XIO.IO.ReadUInt8();
            _Info.AchievementUnlock_OnlineCount = _XIO.IO.ReadUInt8();
            _Info.AvatarAssetsEarned = _XIO.IO.ReadInt8();
            _Info.AvatarAssetsMax = _XIO.IO.ReadInt8();
            _Info.MaleAvatarAssetsEarned = _XIO.IO.ReadInt8();
            _Info.MaleAvatarAssetsMax = _XIO.IO.ReadInt8();
            _Info.FemaleAvatarAssetsEarned = _XIO.IO.ReadInt8();
            _Info.FemaleAvatarAssetsMax = _XIO.IO.ReadInt8();
            _Info.Flag = (TitleFlags)_XIO.IO.ReadUInt32();
            _Info.LastPlayed = DateTime.FromFileTime(_XIO.IO.ReadInt64());
            var strLength = 0;
            long pos = _XIO.IO.Position;
            // Counts UTF-16 units up to the zero terminator to get the name length in bytes ("AB"
            // gives 4). The stream is then rewound to read the name.
            while(_XIO.IO.ReadInt16()!=0)
            {
                strLength +=2;
            }
            _XIO.IO.Position = pos;
            _Info.TitleName = _XIO.IO.ReadString(StringType.Unicode, strLength).Replace("\0", "");
        }

        // Properties
        public GpdInfo TitleInfo
        {
            get
            {
                return _Info;
            }
            set
            {
                _Info = value;
                // The setter writes through at once; Update's result is discarded.
                this.Update();
            }
        }

        /// <summary>
        /// Rewrites only the fixed 0x28 bytes; TitleName is never written back.
        /// </summary>
        public bool Update()
        {
            try
            {
                _XIO.IO.Position = Offset;
                _XIO.IO.WriteUInt32(_Info.TitleID);
                _XIO.IO.WriteInt32(_Info.AchievementCount);
                _XIO.IO.WriteInt32(_Info.AchievementUnlockCount);
                _XIO.IO.WriteInt32(_Info.GameScoreTotal);
                _XIO.IO.WriteInt32(_Info.GameScoreUnlocked);
                _XIO.IO.WriteUInt8(_Info.Unknown);
                _XIO.IO.WriteUInt8(_Info.AchievementUnlock_OnlineCount);
                _XIO.IO.WriteInt8(_Info.AvatarAssetsEarned);
                _XIO.IO.WriteInt8(_Info.AvatarAssetsMax);
                _XIO.IO.WriteInt8(_Info.MaleAvatarAssetsEarned);
                _XIO.IO.WriteInt8(_Info.MaleAvatarAssetsMax);
                _XIO.IO.WriteInt8(_Info.FemaleAvatarAssetsEarned);
                _XIO.IO.WriteInt8(_Info.FemaleAvatarAssetsMax);
                _XIO.IO.WriteInt32((int)_Info.Flag);
                _XIO.IO.WriteInt64(_Info.LastPlayed.ToFileTime());
                _XIO.IO.Flush();

                // Queues a sync record for the title under 4; the entry table is not rewritten
                // here.
                return _XIO.UpdateSync((ushort)NameSpaces.Title, (int)ID, SyncType.Server);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
