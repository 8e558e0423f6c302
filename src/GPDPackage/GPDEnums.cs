using System;

namespace Rennetix.GPDPackage
{
    /// <summary>Enumerating all name spaces as specified</summary>
    public enum NameSpaces : ushort
    {
        /// <summary>
        /// Nothing is 0, so a default NameSpaces value means no name space.
        /// </summary>
        Nothing = 0,
        Achievement = 1,
        Image = 2,
        Settings = 3,
        Title = 4,
        String = 5,
        AvatarAward = 6
    }

    /// <summary>Enumerating all the unique IDs as specified</summary>
    public enum IDs : long
    {
        /// <summary>
        /// In most of these IDs the top hex digit matches a DataTypes value and the next three hex
        /// digits match a byte width. For example, 0x10040003 pairs Int32 (1) with 4, and
        /// 0x700803F4 pairs DateTime (7) with 8. String IDs such as 0x402C0011 carry 0x2C (44) in
        /// those digits.
        /// </summary>
        UserGamerType = 0x10040001,
        UserYAxisInversion = 0x10040002,
        UserControllerVibration = 0x10040003,
        GCardZone = 0x10040004,
        GCardRegion = 0x10040005,
        GCardCredit = 0x10040006,
        UserPermissions = 0x10040000,
        GCardHasVision = 0x10040008,
        UserPresenceState = 0x10040007,
        GCardMotto = 0x402C0011,
        GCardPictureKey = 0x4064000F,
        GCardPersonalPicture = 0x40640010,
        GCardRep = 0x5004000B,
        GCardName = 0x41040040,
        GCardUserBio = 0x43E80043,
        GCardUserLocale = 0x40520041,
        GCardUserURL = 0x41900042,
        GCardServiceType = 0x1004003F,
        GCardTitlesPlayed = 0x10040012,
        GCardDifficulty = 0x10040015,
        GCardTitleCreditEarned = 0x10040038,
        GCardTitleAchievementsEarned = 0x10040039,
        GCardAchievementsEarned = 0x10040013,
        UserPreferredColor1 = 0x1004001D,
        UserPreferredColor2 = 0x1004001E,
        UserControlSensitivity = 0x10040018,
        UserCruxBGLargePublic = 0x406403FE,
        UserCruxBGSmallPublic = 0x406403FD,
        UserCruxBio = 0x43E803FA,
        UserCruxLastChangeTime = 0x700803F4,
        UserCruxMotto = 0x410003F6,
        UserCruxMediaPic = 0x406403E8,
        UserCruxMediaStyle1 = 0x100403EA,
        UserCruxMediaStyle2 = 0x100403EB,
        UserCruxMediaStyle3 = 0x100403EC,
        UserCruxOfflineID = 0x603403F2,
        UserCruxTopAlbum1 = 0x100403ED,
        UserCruxTopAlbum2 = 0x100403EE,
        UserCruxTopAlbum3 = 0x100403EF,
        UserCruxTopAlbum4 = 0x100403F0,
        UserCruxTopAlbum5 = 0x100403F1,
        UserCruxTopMediaID1 = 0x601003F7,
        UserCruxTopMediaID2 = 0x601003F8,
        UserCruxTopMediaID3 = 0x601003F9,
        UserCruxTopMusic = 0x60A803F5,
        UserCruxBKGDImage = 0x100403F3,
        UserVoiceMuted = 0x1004000C,
        UserVoiceThruSpeakers = 0x1004000D,
        UserVoiceVolume = 0x1004000E,
        UserRaceBrakeControl = 0x10040028,
        UserRaceAccelControl = 0x10040029,
        UserRaceCamPosition = 0x10040027,
        UserRaceTransmission = 0x10040026,
        UserAutoCenter = 0x10040023,
        UserAutoAim = 0x10040022,
        UserActionMovementControl = 0x10040024,
        UserMessangerSignUpState = 0x1004003B,
        UserMessangerAutoSignIn = 0x1004003C,
        UserSaveLIVEPassword = 0x1004003D,
        UserShowFriends = 0x1004003E,
        WebFavGenre = 0x10042003,
        WebConnectionSpeed = 0x1004200B,
        WebEmailFormat = 0x10042000,
        WebFavGame = 0x10042004,
        WebFavGame1 = 0x10042005,
        WebFavGame2 = 0x10042006,
        WebFavGame3 = 0x10042007,
        WebFavGame4 = 0x10042008,
        WebFavGame5 = 0x10042009,
        WebFlags = 0x10042001,
        WebSpam = 0x10042002,
        WebPlatformsOwned = 0x1004200A,
        UserTier = 0x1004003A,
        WebFlash = 0x1004200C,
        WebVideoPref = 0x1004200D,
        TitleInformation = 0x8000,
        TitleSpecific1 = 0x63E83FFF,
        TitleSpecific2 = 0x63E83FFE,
        TitleSpecific3 = 0x63E83FFD,
        AvatarInformation = 0x63E80044,

        /// <summary>
        /// These two values need more than 32 bits, which is why the enum is backed by long. They
        /// cannot be cast to a uint or int ID without losing the high bits.
        /// </summary>
        SyncList = 0x100000000,
        SyncData = 0x200000000
    }

    /// <summary>Enumerating all the GamerZones as specified</summary>
    public enum GamerZone : uint
    {
        Xbox = 0,
        Recreation = 1,
        Pro = 2,
        Family = 3,
        Underground = 4,
        Cheater = 5,
        /// <summary>
        /// Unknown sits at 255, apart from the 0 to 5 range of the named zones.
        /// </summary>
        Unknown = 255
    }

    /// <summary>
    /// The various available membership tiers.
    /// </summary>    
    public enum Membership : byte
    {
        /// <summary>
        /// The tier is held in one byte, and default(Membership) is None, not Silver.
        /// </summary>
        Silver = 0x30,
        Gold = 0x60,
        None = 0x00
    }

    /// <summary>
    /// The various available colors as specified:
    /// Format: PrefferedColor = {0, [1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 => Colors], 4}
    /// </summary>    
    public enum GeneralColor : uint
    {
        /// <summary>
        /// None is 0, so a zero color setting names no color.
        /// </summary>
        None = 0,
        Black = 1,
        White = 2,
        Yellow = 3,
        Orange = 4,
        Pink = 5,
        Red = 6,
        Purple = 7,
        Blue = 8,
        Green = 9,
        Brown = 10,
        Silver = 11
    }

    /// <summary>
    /// The various available difficulties as specified:
    /// Format: GCardDifficulty = {0, [0 => Normal, 1 => Easy, 2 => Hard], 4}
    /// </summary>    
    public enum GeneralDifficulty : uint
    {
        Normal = 0,
        Easy = 1,
        Hard = 2
    }

    /// <summary>
    /// The various available sensitivities as specified:
    /// Format: UserControlSensitivity = {0, [0 => Medium, 1 => Low, 2 => High], 4}
    /// </summary>    
    public enum GeneralSensitivity : uint
    {
        Medium = 0,
        Low = 1,
        High = 2
    }

    /// <summary>
    /// The various available voice options.
    /// </summary>    
    public enum VoiceOptions : uint
    {
        OnlyHeadset = 0,
        OnlySpeaker = 1,
        Both = 2
    }

    /// <summary>
    /// The various transition options for RaceBrakeControl as specified:
    /// Format: UserRaceTransmission = {0, [0 => Automatic, 1 => Manual], 4}
    /// </summary>
    public enum RaceTransition : uint
    {
        Automatic = 0,
        Manual = 1
    }

    /// <summary>
    /// The various camera locations available as specified:
    /// Format: UserRaceCamPosition = {0, [0 => Behind, 1 => Infront, 2 => Inside], 4} 
    /// </summary>
    public enum RaceCamLocation : uint
    {
        Behind = 0,
        InFront = 1,
        Inside = 2
    }

    /// <summary>
    /// The various brake control options for RaceBrakeControl as specified:
    /// Format: UserRaceBrakeControl = {0, [1 => Button, 2 => Trigger], 4}
    /// </summary>
    public enum RaceBrakeControl : uint
    {
        /// <summary>
        /// There is no member for 0, so default(RaceBrakeControl) has no name and a zero setting
        /// has to be handled apart.
        /// </summary>
        Button = 1,
        Trigger = 2
    }

    /// <summary>
    /// The various speed control options for RaceSpeedControl as specified:
    /// Format: UserRaceAccelControl = {0, [0 => Trigger, 1 => Button], 4}
    /// </summary>
    public enum RaceSpeedControl : uint
    {
        /// <summary>
        /// The order is the reverse of RaceBrakeControl. Here Trigger is 0 and Button is 1, while
        /// there Button is 1 and Trigger is 2, so values cannot be carried from one enum to the
        /// other.
        /// </summary>
        Button = 1,
        Trigger = 0
    }

    /// <summary>
    /// The various movement control options for ActionMovementControl as specified:
    /// Format: UserActionMovementControl = {0, [0 => LeftStick, 1 => RightStick], 4}
    /// </summary>
    public enum ActionMovementStick : uint
    {
        LeftStick = 0,
        RightStick = 1
    }

    /// <summary>
    /// The various available achievement types as specified.
    /// </summary>    
    public enum AchievementTypes : byte
    {
        /// <summary>
        /// Values start at 1, so a zero type byte has no name.
        /// </summary>
        Completion = 0x01,
        Leveling = 0x02,
        Unlock = 0x03,
        Event = 0x04,
        Tournament = 0x05,
        Checkpoint = 0x06,
        Other = 0x07
    }

    /// <summary>
    /// The different flags present in a GameCard or every XDBF file. They are applicable for the FILETIME 
    /// XDBF Entry.
    /// </summary>
    [Flags]
    public enum Flags : uint
    {
        /// <summary>The achievement is unlocked (earned) in offline mode.</summary>
        AchievementUnlockedOffline = 0x00000001,
        /// <summary>The achievement is unlocked (earned) online.</summary>
        AchievementUnlocked = 0x00000002,
        /// <summary>The AvatarAward is unlocked.</summary>
        AvatarAwardUnlocked = 0x0000000A

    }

    /// <summary>A field to specify whether an entry is locked or 
    /// unlocked. Used only in the entry table.</summary>
    public enum UnlockType
    {
        /// <summary>
        /// This is not a flags enum. Only 0, 18 and 19 have names, so compare with == rather than
        /// by bits.
        /// </summary>
        Locked = 0,
        UnlockedOffline = 18,
        UnlockedOnline = 19
    }

    /// <summary>The sync state of an entry. Used only in the entry table.</summary>
    public enum SyncType : byte
    {
        None = 0,
        Server = 1,
        Locale = 2
    }

    /// <summary>The data type that identifies the entry. Used only in the entry table.</summary>
    public enum DataTypes : byte
    {
        Context = 0,
        Int32 = 1,
        Int64 = 2,
        Double = 3,
        String = 4,
        Float = 5,
        Binary = 6,
        DateTime = 7,
        /// <summary>
        /// Null is 0xFF, outside the 0 to 7 range of the other types, so a byte from 8 to 254 has
        /// no name.
        /// </summary>
        Null = 0xFF
    }

    /// <summary>The kind of source a file is read from.</summary>
    public enum StreamType
    {
        LocalFile = 0,
        Buffer = 1,
        Stream = 2
    }
}
