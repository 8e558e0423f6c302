/*
 * Tests DashGPD, the dashboard profile reader, using GPD images built by the TestFiles helpers.
 * The base image has one title plus a gamerscore setting of 20. Tests open it from a stream, a
 * byte list passed by ref, or a temporary file. Most tests change the dashboard, then reopen the
 * same list or file and check the result, so every assertion after a reopen depends on the change
 * having been written back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rennetix.GPDPackage;
using Xunit;
using static Rennetix.Tests.TestFiles;

namespace Rennetix.Tests
{
    public class DashGpdTests
    {
        /// <summary>
        /// The ID of the one title in the base dashboard, used both as the entry ID and inside its
        /// title record and sync list.
        /// </summary>
        private const uint OtherTitleId = 0x4D530001;

        /// <summary>
        /// A dashboard GPD with a gamerscore of 20 and one title: 2 of 5 achievements, 20 of 50
        /// gamerscore.
        /// </summary>
        private static byte[] DashBytes()
        {
            return Gpd(32, 16,
                Entry(3, (ulong)IDs.GCardCredit, SettingInt((uint)IDs.GCardCredit, 20)),
                Entry(4, OtherTitleId, Title(OtherTitleId, 5, 2, 50, 20, "Other Game")),
                Entry(4, SyncListId, SyncList(OtherTitleId, 1)),
                Entry(4, SyncDataId, SyncData(2, 1)));
        }

        [Fact]
        public void ReadsTitlesTotalsAndGamerscore()
        {
            // All the totals come from the single title record (5 achievements, 2 unlocked, 50
            // possible, 20 unlocked). The gamerscore comes from the credit setting, which is also
            // 20.
            var dash = new DashGPD(new MemoryStream(DashBytes()));
            Assert.Equal("Other Game", dash.Titles.Single().TitleInfo.TitleName);
            Assert.Equal(50u, dash.TotalGamerScore());
            Assert.Equal(20u, dash.TotalUnlockedGamerScore());
            Assert.Equal(2u, dash.TotalUnlockedGSCount());
            Assert.Equal(20u, dash.GetGamerscore());
            // Looking up a title by its number and by its hexadecimal text returns the same
            // object. An unknown ID returns null instead of throwing.
            Assert.Same(dash.GetGPDTitle(OtherTitleId), dash.GetGPDTitle("4D530001"));
            Assert.NotNull(dash.GetGPDTitle(OtherTitleId));
            Assert.Null(dash.GetGPDTitle(1));
        }

        [Fact]
        public void AddsGameFromItsGpdAndRefusesOthers()
        {
            var bytes = new List<byte>(DashBytes());
            var dash = new DashGPD(ref bytes);
            // This is refused because the GPD was opened with a title ID that differs from the
            // game's own ID.
            Assert.False(dash.AddGameViaGPD(new GPD(new List<byte>(GpdTests.GameGpd()), 0xFFFE07D1)));
            // This is refused because the game GPD stores its achievements before the achievement
            // sync data.
            Assert.False(dash.AddGameViaGPD(new GPD(new List<byte>(GpdTests.GameGpd(false)), GpdTests.GameTitleId)));
            var game = new GPD(new List<byte>(GpdTests.GameGpd()), GpdTests.GameTitleId);
            Assert.True(dash.AddGameViaGPD(game));
            // Adding a title that is already present throws instead of returning false.
            Assert.Throws<Exception>(() => dash.AddGameViaGPD(game));

            dash = new DashGPD(ref bytes);
            Title.GpdInfo info = dash.GetGPDTitle(GpdTests.GameTitleId).TitleInfo;
            Assert.Equal("Test Game", info.TitleName);
            // The game has 3 achievements; only the first is unlocked, worth 10, and the total is
            // 10 + 20 + 30 = 60.
            Assert.Equal(new[] {3, 1, 60, 10}, new[] {info.AchievementCount, info.AchievementUnlockCount, info.GameScoreTotal, info.GameScoreUnlocked});
            Assert.Equal(2, dash.Titles.Length);
            // The titles-played setting now counts both the original title and the added game.
            Assert.Equal(2, dash.GetSetting(IDs.GCardTitlesPlayed).Data);
        }

        [Fact]
        public void UpdatesTitleAndGamerscore()
        {
            string path = TempPath(DashBytes());
            var dash = new DashGPD(path);
            var game = new GPD(new List<byte>(GpdTests.GameGpd()), GpdTests.GameTitleId);
            Assert.True(dash.AddGameViaGPD(game));
            game.UnlockAllAchievements(1, false);
            // After every achievement is unlocked, UpdateTitle copies the game's new totals into
            // its title record. The gamerscore becomes 20 from the original title plus 60 from the
            // game, which is 80.
            Assert.True(dash.UpdateTitle(game));
            Assert.Equal(80u, dash.GetGamerscore());
            // Given an explicit value, UpdateGamerScore stores that value as is, without checking
            // it against the titles.
            Assert.True(dash.UpdateGamerScore(1234));
            Assert.Equal(1234u, dash.GetGamerscore());
            dash.Close();

            dash = new DashGPD(path);
            Assert.Equal(1234u, dash.GetGamerscore());
            Assert.Equal(60, dash.GetGPDTitle(GpdTests.GameTitleId).TitleInfo.GameScoreUnlocked);
            // Called without an argument, it recomputes the score from the titles' unlocked
            // scores, giving 80 again. This also shows that the 1234 read just before was a stored
            // value, not a computed one.
            Assert.True(dash.UpdateGamerScore());
            Assert.Equal(80u, dash.GetGamerscore());
            dash.Close();
            File.Delete(path);
        }

        [Fact]
        public void EditsTitleInfoAndTitleIdInPlace()
        {
            string path = TempPath(DashBytes());
            var dash = new DashGPD(path);
            Title title = dash.Titles[0];
            Title.GpdInfo info = title.TitleInfo;
            info.GameScoreUnlocked = 45;
            // The changed info is assigned back to the title. The edit must then be written out by
            // a later dashboard operation for the reopened file to show 45.
            title.TitleInfo = info;
            // This rewrites the ID of the title at index 0, the only title. Index 5 does not exist
            // in a one-title dashboard, so the second call returns false.
            Assert.True(dash.AddGameViaLiveHack(0x4D530099, 0));
            Assert.False(dash.AddGameViaLiveHack(0x4D530098, 5));
            dash.Close();

            dash = new DashGPD(path);
            Title edited = dash.GetGPDTitle(0x4D530099);
            Assert.Equal(45, edited.TitleInfo.GameScoreUnlocked);
            Assert.Equal(0x4D530099UL, edited.ID);
            Assert.Null(dash.GetGPDTitle(OtherTitleId));
            // The namespace-4 sync list keeps the old title ID and gains a record for the new one.
            Assert.Equal(new long[] {OtherTitleId, 0x4D530099}, dash.xSyncList.Single(s => s.XNameSpace == 4).XSyncList.Select(v => v._EntryID));
            dash.Close();
            File.Delete(path);
        }
    }
}
