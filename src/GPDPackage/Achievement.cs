using System;

namespace Rennetix.GPDPackage
{
    public class Achievement : Entry
    {
        /// <summary>
        /// Flag bit 0x00020000 marks an unlocked achievement, 0x00010000 one unlocked online; an
        /// achievement unlocked online has both set.
        /// </summary>
        private const uint UnlockedFlag = 0x00020000;
        private const uint UnlockedOnlineFlag = 0x00010000;

        public struct AchievementInfo
        {
            public uint StructSize;
            public uint AchievementID;
            public uint ImageID;
            public int GamerScore;
            public uint Flags;
            public DateTime UnlockTime;
        }
        // Fields
        public AchievementInfo _Info;

        /// <summary>
        /// Fixed part: structure size, achievement ID, image ID, gamerscore and flags as 32-bit
        /// values, then the unlock time as a FILETIME, 0x1C bytes. The name and descriptions follow.
        /// </summary>
        public Achievement(Entry entry) : base(entry)
        {
            _XIO.IO.Position = Offset;
            _Info.StructSize = _XIO.IO.ReadUInt32();
            _Info.AchievementID = _XIO.IO.ReadUInt32();
            _Info.ImageID = _XIO.IO.ReadUInt32();
            _Info.GamerScore = _XIO.IO.ReadInt32();
            _Info.Flags = _XIO.IO.ReadUInt32();
            _Info.UnlockTime = DateTime.FromFileTime(_XIO.IO.ReadInt64());
        }

        // Properties
        public AchievementInfo Info
        {
            get { return _Info; }
        }

        public int GamerScore
        {
            get { return _Info.GamerScore; }
        }

        /// <summary>
        /// The unlocked bit, set for every unlocked achievement.
        /// </summary>
        public bool UnlockedOffline
        {
            get { return (_Info.Flags & UnlockedFlag) != 0; }
            set { _Info.Flags = value ? _Info.Flags | UnlockedFlag : _Info.Flags & ~UnlockedFlag; }
        }

        /// <summary>
        /// The unlocked-online bit.
        /// </summary>
        public bool UnlockedOnline
        {
            get { return (_Info.Flags & UnlockedOnlineFlag) != 0; }
            set { _Info.Flags = value ? _Info.Flags | UnlockedOnlineFlag : _Info.Flags & ~UnlockedOnlineFlag; }
        }

        /// <summary>
        /// Unlocks the achievement at the given time, online too when asked.
        /// </summary>
        /// <returns>False when it was already unlocked, or when the write fails</returns>
        public bool UnlockAchievement(DateTime time, bool online, bool update)
        {
            if (UnlockedOffline || UnlockedOnline) return false;
            UnlockedOffline = true;
            UnlockedOnline = online;
            _Info.UnlockTime = time;
            return !update || Update();
        }

        /// <summary>
        /// Rewrites only the fixed 0x1C bytes and queues a sync record under 1.
        /// </summary>
        public bool Update()
        {
            try
            {
                long position = _XIO.IO.Position;
                _XIO.IO.Position = Offset;
                _XIO.IO.WriteUInt32(_Info.StructSize);
                _XIO.IO.WriteUInt32(_Info.AchievementID);
                _XIO.IO.WriteUInt32(_Info.ImageID);
                _XIO.IO.WriteInt32(_Info.GamerScore);
                _XIO.IO.WriteUInt32(_Info.Flags);
                _XIO.IO.WriteInt64(_Info.UnlockTime.ToFileTime());
                _XIO.IO.Position = position;
                _XIO.IO.Flush();

                return _XIO.UpdateSync((ushort)NameSpaces.Achievement, (int)ID, SyncType.Server);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
