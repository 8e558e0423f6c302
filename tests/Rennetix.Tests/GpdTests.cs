/*
 * Tests the GPD class against a game GPD image assembled from TestFiles entries. The image holds
 * achievements, images, settings, sync lists and sync data, and the title name. Each test opens it
 * from a file path, a byte list or a growable stream, and reads entries or changes settings,
 * images, achievements or the entry table. It then reopens the same storage to check that the
 * changes were written. Shared helpers also supply game GPDs to the dashboard tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Rennetix.GPDPackage;
using Xunit;
using static Rennetix.Tests.TestFiles;

namespace Rennetix.Tests
{
    public class GpdTests
    {
        /// <summary>
        /// The title ID the GPD is opened with. The dashboard tests also use it as the title ID
        /// when adding this game.
        /// </summary>
        internal const uint GameTitleId = 0x4D5307E6;
        /// <summary>
        /// The unlock time stored on the first achievement, as a Windows file time. Tests check
        /// that it survives reading and that unlocking all achievements does not change it.
        /// </summary>
        private static readonly long FirstUnlock = new DateTime(2012, 8, 16, 12, 0, 0).ToFileTime();

        /// <summary>
        /// A game GPD: three achievements (the first unlocked offline), two images, three settings,
        /// sync lists and data for namespaces 1 and 3, and the title name. With syncFirst the
        /// achievement sync data stands before the achievements, as GPD writes it.
        /// </summary>
        internal static byte[] GameGpd(bool syncFirst = true)
        {
            var sync = new[] {Entry(1, SyncListId, SyncList(1, 1, 2, 2, 3, 3)), Entry(1, SyncDataId, SyncData(4, 3))};
            var achievements = new[]
            {
                Entry(1, 1, Achievement(1, 10, 0x00020009, FirstUnlock)),
                Entry(1, 2, Achievement(2, 20, 0x00000009, 0)),
                Entry(1, 3, Achievement(3, 30, 0x00000009, 0))
            };
            var rest = new[]
            {
                Entry(2, 0x8000, Png(8, 8)),
                Entry(2, 5, Png(4, 4)),
                Entry(3, (ulong)IDs.TitleSpecific1, SettingBinary((uint)IDs.TitleSpecific1, new byte[] {1, 2, 3})),
                Entry(3, (ulong)IDs.GCardMotto, SettingString((uint)IDs.GCardMotto, "Hello World")),
                Entry(3, (ulong)IDs.GCardZone, SettingInt((uint)IDs.GCardZone, 2)),
                Entry(3, SyncListId, SyncList((ulong)IDs.GCardZone, 1)),
                Entry(3, SyncDataId, SyncData(2, 1)),
                Entry(5, 0x8000, new BigEndianWriter().Text("Test Game").ToArray())
            };
            // Entry order matters: the dashboard refuses the game when syncFirst is false. The
            // namespace-3 sync list has one record, for the zone setting. 32 and 16 are passed to
            // Gpd; after IncreaseMaxXDBFCount(10) the entry table length is 42.
            return Gpd(32, 16, (syncFirst ? sync.Concat(achievements) : achievements.Concat(sync)).Concat(rest).ToArray());
        }

        private static Stream Writable(byte[] bytes)
        {
            // Bytes are written into an empty MemoryStream instead of wrapping them with new
            // MemoryStream(bytes). The wrapped form has a fixed size and could not grow when GPD
            // adds or moves entries.
            var stream = new MemoryStream();
            stream.Write(bytes, 0, bytes.Length);
            return stream;
        }

        [Theory]
        [InlineData("file")]
        [InlineData("list")]
        [InlineData("stream")]
        public void OpensAndReadsEveryPart(string form)
        {
            byte[] bytes = GameGpd();
            GPD gpd = form == "file" ? new GPD(TempPath(bytes), GameTitleId)
                : form == "list" ? new GPD(new List<byte>(bytes), GameTitleId)
                : new GPD(Writable(bytes), GameTitleId);

            // The first achievement in the image is unlocked, yet this image still has IsErase set
            // to true.
            Assert.True(gpd.IsErase);
            Assert.Equal(new ulong[] {1, 2, 3}, gpd.Achievements.Select(a => a.ID));
            // The achievements come back in stored order: IDs 1, 2, 3 with scores 10, 20, 30.
            Assert.Equal(new[] {10, 20, 30}, gpd.Achievements.Select(a => a.GamerScore));
            Assert.True(gpd.Achievements[0].UnlockedOffline);
            Assert.False(gpd.Achievements[0].UnlockedOnline);
            Assert.Equal(DateTime.FromFileTime(FirstUnlock), gpd.Achievements[0].Info.UnlockTime);
            Assert.False(gpd.Achievements[1].UnlockedOffline || gpd.Achievements[1].UnlockedOnline);
            // The total is 10 + 20 + 30 = 60. Only achievement 1 is unlocked, so the unlocked
            // score is 10 and the unlocked count is 1.
            Assert.Equal(60u, gpd.TotalGS());
            Assert.Equal(10u, gpd.TotalUnlockedGS());
            Assert.Equal(1u, gpd.TotalUnlockedAchievements());

            Assert.Equal(3, gpd.Settings.Length);
            // GetSetting can take the expected data type; here the zone setting is read as an
            // Int32 with value 2.
            Assert.Equal(2, gpd.GetSetting(IDs.GCardZone, DataTypes.Int32).Data);
            Assert.Equal("Hello World", gpd.GetSetting(IDs.GCardMotto).Data);
            Assert.Equal(new byte[] {1, 2, 3}, gpd.GetSetting(IDs.TitleSpecific1).Data);
            Assert.Equal("Test Game", gpd.GetStringByID(IDs.TitleInformation));
            // Images are listed in stored order. GetTitleImage returns the 8x8 image stored under
            // 0x8000, not the 4x4 image stored under 5.
            Assert.Equal(new ulong[] {0x8000, 5}, gpd.Images.Select(i => i.ID));
            Assert.Equal(8, gpd.GetTitleImage().Width);
            // NextSyncID matches the first argument given to each SyncData helper, 4 and 2, in
            // namespace order.
            Assert.Equal(new ulong[] {4, 2}, gpd.SyncData.Select(s => s.NextSyncID));
            Assert.Equal(3, gpd.xSyncList[0].XSyncList.Count);
            Assert.Equal((long)IDs.GCardZone, gpd.xSyncList[1].XSyncList[0]._EntryID);
            // The entry's Offset points into the raw file bytes, so the start of the extracted
            // data must equal the bytes found at that offset.
            Assert.Equal(bytes.Skip((int)gpd.Images[1].Offset).Take(4), gpd.ExtractEntryData(gpd.Images[1]).Take(4));
        }

        [Fact]
        public void RefusesDataWithoutMagic()
        {
            byte[] bytes = GameGpd();
            // Clearing the first byte breaks the file's magic, and the constructor rejects the
            // data with InvalidDataException.
            bytes[0] = 0;
            Assert.Throws<InvalidDataException>(() => new GPD(new List<byte>(bytes), GameTitleId));
        }

        [Fact]
        public void AddsOverwritesAndDeletesSettings()
        {
            string path = TempPath(GameGpd());
            var gpd = new GPD(path, GameTitleId);
            // The zone setting already exists, so adding it without overwrite fails. The next
            // call, with overwrite, replaces it.
            Assert.False(gpd.AddSetting(IDs.GCardZone, 5, false, SyncType.None));
            Assert.True(gpd.AddSetting(IDs.GCardZone, 5, true, SyncType.Server));
            Assert.True(gpd.AddSetting(IDs.GCardUserBio, "Bio text", false, SyncType.None));
            Assert.True(gpd.AddSetting(IDs.TitleSpecific2, new byte[] {9, 8, 7, 6}, false, SyncType.None));
            Assert.True(gpd.AddSetting(IDs.GCardRegion, 7u, false, SyncType.Server));
            // This fails even with overwrite on: TitleSpecific1 holds binary data and the new
            // value is a short. The original {1, 2, 3} is still there after reopening.
            Assert.False(gpd.AddSetting(IDs.TitleSpecific1, (short)4, true, SyncType.None));
            Assert.True(gpd.DeleteSetting(IDs.GCardMotto));
            gpd.Close();

            gpd = new GPD(path, GameTitleId);
            Assert.Equal(5, gpd.GetSetting(IDs.GCardZone).Data);
            Assert.Equal("Bio text", gpd.GetSetting(IDs.GCardUserBio).Data);
            Assert.Equal(new byte[] {9, 8, 7, 6}, gpd.GetSetting(IDs.TitleSpecific2).Data);
            // The region was added as 7u, and it reads back as the Int32 7.
            Assert.Equal(7, gpd.GetSetting(IDs.GCardRegion, DataTypes.Int32).Data);
            Assert.Null(gpd.GetSetting(IDs.GCardMotto));
            Assert.Equal(new byte[] {1, 2, 3}, gpd.GetSetting(IDs.TitleSpecific1).Data);
            // The count is 3 original settings + 3 added - 1 deleted = 5.
            Assert.Equal(5, gpd.Settings.Length);
            gpd.Close();
            File.Delete(path);
        }

        [Fact]
        public void AddsGetsAndDeletesImages()
        {
            var list = new List<byte>(GameGpd());
            var gpd = new GPD(list, GameTitleId);
            Assert.True(gpd.AddImage(new Bitmap(6, 3), 7, false));
            // ID 7 is already taken and overwrite is off, so the second image is refused.
            Assert.False(gpd.AddImage(new Bitmap(2, 2), 7, false));
            Assert.Equal(6, gpd.GetImage(7).Width);
            // A missing ID does not return null; it returns a 64-pixel-wide image.
            Assert.Equal(64, gpd.GetImage(99).Width);
            // Deleting the 0x8000 title image is refused, while the ordinary image 5 can be
            // deleted.
            Assert.False(gpd.DeleteImage(0x8000));
            Assert.True(gpd.DeleteImage(5));

            gpd = new GPD(list, GameTitleId);
            Assert.Equal(new ulong[] {7, 0x8000}, gpd.Images.Select(i => i.ID).OrderBy(id => id));
            Assert.Equal(3, gpd.GetImage(7).Height);
        }

        [Fact]
        public void UnlocksAllAchievementsSpacedByMinutes()
        {
            string path = TempPath(GameGpd());
            var gpd = new GPD(path, GameTitleId);
            Assert.True(gpd.UpdateGS());
            // UpdateGS writes the earned credit from the current unlocks, which is 10 before
            // anything more is unlocked.
            Assert.Equal(10, gpd.GetSetting(IDs.GCardTitleCreditEarned).Data);
            // The first argument is the gap in minutes between unlock times, and true marks the
            // new unlocks as online.
            Assert.True(gpd.UnlockAllAchievements(5, true));
            gpd.Close();

            gpd = new GPD(path, GameTitleId);
            Achievement[] achievements = gpd.Achievements.OrderBy(a => a.ID).ToArray();
            Assert.All(achievements, a => Assert.True(a.UnlockedOffline));
            Assert.Equal(new[] {false, true, true}, achievements.Select(a => a.UnlockedOnline));
            Assert.Equal(0x00030009u, achievements[2].Info.Flags);
            Assert.Equal(DateTime.FromFileTime(FirstUnlock), achievements[0].Info.UnlockTime);
            // The two new unlocks are exactly 5 minutes apart, as the first argument of
            // UnlockAllAchievements requested.
            Assert.Equal(TimeSpan.FromMinutes(5), achievements[2].Info.UnlockTime - achievements[1].Info.UnlockTime);
            // The earned settings now show all 60 points and all 3 achievements.
            Assert.Equal(60, gpd.GetSetting(IDs.GCardTitleCreditEarned).Data);
            Assert.Equal(3, gpd.GetSetting(IDs.GCardTitleAchievementsEarned).Data);
            gpd.Close();
            File.Delete(path);
        }

        [Fact]
        public void EraseLocksAchievementsAndDropsSettingsAndImages()
        {
            Stream stream = Writable(GameGpd());
            var gpd = new GPD(stream, GameTitleId);
            Assert.True(gpd.EraseGPD());

            // MemoryStream.ToArray returns the whole buffer whatever the stream position is, so
            // the erased image is reopened from a list.
            gpd = new GPD(new List<byte>(((MemoryStream)stream).ToArray()), GameTitleId);
            Assert.Equal(3, gpd.Achievements.Length);
            Assert.All(gpd.Achievements, a => Assert.False(a.UnlockedOffline || a.UnlockedOnline));
            Assert.Empty(gpd.Settings);
            // Erasing removes every setting and the image stored under 5. It keeps all three
            // achievements (now locked), the 0x8000 title image and the title string.
            Assert.Equal(new ulong[] {0x8000}, gpd.Images.Select(i => i.ID));
            SyncData achievementSync = gpd.SyncData.Single(s => s.XNameSpace == 1);
            Assert.Equal(0UL, achievementSync.LastSyncID);
            Assert.Equal("Test Game", gpd.GetStringByID(IDs.TitleInformation));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CreatesMissingSettingsSyncListAndData(bool erased)
        {
            // Both starting points must give the same result: an erased game GPD, and a bare
            // Gpd(8, 4) with no entries at all.
            var list = new List<byte>(erased ? GameGpd() : Gpd(8, 4));
            var gpd = new GPD(list, GameTitleId);
            if (erased) Assert.True(gpd.EraseGPD());
            // A server-synced setting needs a namespace-3 sync list and sync data. When they are
            // missing, AddSetting creates them.
            Assert.True(gpd.AddSetting(IDs.GCardZone, 5, true, SyncType.Server));

            gpd = new GPD(list, GameTitleId);
            SyncList.Vars record = gpd.xSyncList.Single(s => s.XNameSpace == 3).XSyncList.Single();
            Assert.Equal((long)IDs.GCardZone, record._EntryID);
            SyncData data = gpd.SyncData.Single(s => s.XNameSpace == 3);
            Assert.Equal(1L, record._SyncID);
            // The new record gets sync ID 1. The sync data then shows a next sync ID of 2 and a
            // last sync ID of 0.
            Assert.Equal(new ulong[] {2, 0}, new[] {data.NextSyncID, data.LastSyncID});
            Assert.Equal(5, gpd.GetSetting(IDs.GCardZone).Data);
        }

        [Fact]
        public void ReadsLargeBackgroundSettingAndEmptySyncList()
        {
            // The setting is stored under its raw ID, 0x406403FE, and is found by the named ID
            // UserCruxBGLargePublic.
            var gpd = new GPD(new List<byte>(Gpd(8, 4, Entry(3, 0x406403FE, SettingString(0x406403FE, "Large")))), GameTitleId);
            Assert.Equal("Large", gpd.GetSetting(IDs.UserCruxBGLargePublic).Data);
            // A SyncList built from a namespace-3 entry whose last two numeric arguments are 0 has
            // an empty record list.
            Assert.Empty(new SyncList(new Entry(3, SyncListId, 0, 0, gpd)).XSyncList);
        }

        [Fact]
        public void KeepsAvatarAwardsWhenTheTableIsRewritten()
        {
            var list = new List<byte>(Gpd(8, 4, Entry(6, 1, new byte[0x2C])));
            // Adding a setting makes GPD rewrite the entry table. The namespace-6 entry must still
            // be there afterwards as an avatar award.
            Assert.True(new GPD(list, GameTitleId).AddSetting(IDs.GCardZone, 5, false, SyncType.None));
            Assert.Single(new GPD(list, GameTitleId).AvatarAwards);
        }

        [Fact]
        public void ExtractsTitleSpecificsToFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            var gpd = new GPD(new List<byte>(GameGpd()), GameTitleId);
            Assert.True(gpd.ExtractTitleSpecifics(folder));
            // Each title-specific setting is written to a file named after its setting, holding
            // the setting's raw bytes.
            Assert.Equal(new byte[] {1, 2, 3}, File.ReadAllBytes(Path.Combine(folder, "TitleSpecific1")));
            Directory.Delete(folder, true);

            gpd.DeleteSetting(IDs.TitleSpecific1);
            // With TitleSpecific1 deleted the method returns false. By then the folder has also
            // been deleted.
            Assert.False(gpd.ExtractTitleSpecifics(folder));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void IncreasesEntryTableAndKeepsEntries(bool file)
        {
            var list = new List<byte>(GameGpd());
            string path = file ? TempPath(list.ToArray()) : null;
            GPD gpd = file ? new GPD(path, GameTitleId) : new GPD(list, GameTitleId);
            // Growing the table by 10 gives 32 + 10 = 42 entries. All data behind the table has to
            // move, and the title image must still read correctly straight away.
            Assert.True(gpd.IncreaseMaxXDBFCount(10));
            Assert.Equal(42u, gpd.EntryTableLength);
            Assert.Equal(8, gpd.GetTitleImage().Width);
            gpd.Close();

            gpd = file ? new GPD(path, GameTitleId) : new GPD(list, GameTitleId);
            Assert.Equal(42u, gpd.EntryTableLength);
            Assert.Equal(new[] {10, 20, 30}, gpd.Achievements.Select(a => a.GamerScore));
            Assert.Equal("Hello World", gpd.GetSetting(IDs.GCardMotto).Data);
            Assert.Equal("Test Game", gpd.GetStringByID(IDs.TitleInformation));
            Assert.Equal(4, gpd.GetImage(5).Width);
            Assert.Equal(2, gpd.xSyncList.Length);
            // Adding a setting after the table has grown checks that new entries can still be
            // allocated.
            Assert.True(gpd.AddSetting(IDs.GCardRegion, 1, false, SyncType.None));
            gpd.Close();
            if (file) File.Delete(path);
        }

        [Fact]
        public void EditsSettingStringAndSyncDataInPlace()
        {
            string path = TempPath(GameGpd());
            var gpd = new GPD(path, GameTitleId);
            SettingEntry zone = gpd.GetSetting(IDs.GCardZone);
            // The value is changed through vars, and Update writes the entry back with the chosen
            // sync type.
            zone.vars.Data = 9;
            Assert.True(zone.Update(SyncType.None));
            SettingEntry motto = gpd.GetSetting(IDs.GCardMotto);
            motto.vars.Data = "Hi";
            Assert.True(motto.Update(SyncType.Server));
            Strings name = gpd.Strings[0];
            name.Title = "New Game";
            Assert.True(name.Update());
            SettingEntry specific = gpd.GetSetting(IDs.TitleSpecific1);
            byte[] longer = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();
            // The new data is 16 bytes in place of 3, so this update has to handle an entry that
            // grows.
            specific.vars.Data = longer;
            Assert.True(specific.Update(SyncType.None));
            SyncData sync = gpd.SyncData.Single(s => s.XNameSpace == 1);
            sync.LastSyncID = 7;
            Assert.True(sync.Update());
            SyncList achievementList = gpd.xSyncList.Single(s => s.XNameSpace == 1);
            // Dropping the third record and calling Update leaves 2 records after reopening.
            achievementList.XSyncList.RemoveAt(2);
            Assert.True(achievementList.Update());
            gpd.Close();

            gpd = new GPD(path, GameTitleId);
            Assert.Equal(9, gpd.GetSetting(IDs.GCardZone).Data);
            Assert.Equal("Hi", gpd.GetSetting(IDs.GCardMotto).Data);
            Assert.Equal("New Game", gpd.GetStringByID(IDs.TitleInformation));
            Assert.Equal(7UL, gpd.SyncData.Single(s => s.XNameSpace == 1).LastSyncID);
            Assert.Equal(longer, gpd.GetSetting(IDs.TitleSpecific1).Data);
            Assert.Equal(2, gpd.xSyncList.Single(s => s.XNameSpace == 1).XSyncList.Count);
            gpd.Close();
            File.Delete(path);
        }
    }
}
