using System;
using System.Collections.Generic;
using System.IO;
using Rennetix.IOPackage;

namespace Rennetix.GPDPackage
{
    /// <summary>
    /// A GPD bound to the dashboard title ID 0xFFFE07D1; every constructor passes that ID to the
    /// base.
    /// </summary>
    public class DashGPD : GPD
    {
        public DashGPD(string GPDFile)
            : base(GPDFile, 0xFFFE07D1)
        {
        }

        public DashGPD(ref List<byte> Gpd)
            : base(Gpd, 0xFFFE07D1)
        {
        }
        public DashGPD(RWStream gpdstream) : base(gpdstream, 0xFFFE07D1)
        {
        }
        public DashGPD(Stream gpdstream) : base(gpdstream, 0xFFFE07D1)
        {
        }

        /// <summary>
        /// Returns The game titles in the GPD
        /// </summary>
        public Title[] Titles
        {
            get { return GPDStorage.ToArray(); } 
        }

        /// <summary>
        /// Adds Game Titles to the GPD via Another GPD
        /// </summary>
        /// <param name="xTitle">new GPD to Source From</param>
        /// <returns></returns>
        public bool AddGameViaGPD(GPD xTitle)
        {
            // Zero, the dashboard's own ID and 0xFFFE07DE are never added as game entries.
            if (xTitle.TitleID == 0) return false;
            if (xTitle.TitleID == 0xFFFE07D1) return false;
            if (xTitle.TitleID == 0xFFFE07DE) return false;

            // This check runs outside the try, so a duplicate title ID reaches the caller as an
            // exception instead of false.
            foreach (var entry in GPDStorage)
            {
                if (xTitle.TitleID == entry.TitleInfo.TitleID) throw new Exception("Gpd Info Already Exists!");
            }

            try
            {
                //Lets do string
                string titlestring = xTitle.GetStringByID(IDs.TitleInformation);
                // Thrown inside the try, so it ends as false through the catch.
                if (titlestring == null) throw new Exception("String Does not Exist!");


                // Only a source with IsErase set is added; any other source returns false with
                // nothing written.
                if (xTitle.IsErase)
                {
                    // 0x14 for five uint32 values, 0x14 reserved bytes, then the UTF-16 name with
                    // its terminator. A 4-character name gives 0x28 + 5 * 2 = 0x32 bytes.
                    int sizeneeded = 0x28 + ((titlestring.Length + 1) * 2); //Name, Title ID, Achievement Count, Achievement Unlocked, GamerScore Total, GamerScore Unlocked, Unknown

                    // -1 means no space could be allocated; nothing has been written yet, so
                    // returning here leaves the file unchanged.
                    int _dataoffset = AllocateData(sizeneeded);
                    if (_dataoffset == -1) return false;


                    Entry NextEntry = new Entry((ushort)NameSpaces.Title, xTitle.TitleID, (uint)_dataoffset, (uint)sizeneeded, this);

                    // Entry offsets are relative to the data area, so the header size is added to
                    // reach the absolute position.
                    IO.Position = _dataoffset + HeaderSize;

                    IO.WriteUInt32(xTitle.TitleID); //Title id
                    IO.WriteUInt32(Convert.ToUInt32(xTitle.xAchievements.Count)); //achievement Count
                    IO.WriteUInt32(xTitle.TotalUnlockedAchievements()); //Unlocked Count
                    IO.WriteUInt32(xTitle.TotalGS());//Gamerscore Total
                    IO.WriteUInt32(xTitle.TotalUnlockedGS());//Gamerscore Unlocked
                    // These 0x14 zero bytes fill the fields Title reads after the totals: avatar
                    // counts zero, flags none, LastPlayed zero.
                    IO.WriteBytes(new byte[0x14]); //Unknown
                    IO.WriteString(titlestring, StringType.Unicode, titlestring.Length); //Title
                    // UTF-16 terminator; the Title constructor scans for it to find the name
                    // length.
                    IO.WriteUInt16(0);
                    IO.Flush();

                    // Title reads its fields back from the stream, so the record must be written
                    // and flushed before this line.
                    GPDStorage.Add(new Title(NextEntry));
                    SettingEntry xSetting = GetSetting(IDs.GCardTitlesPlayed, DataTypes.Context);
                    // Created after the Add, so the initial count already includes the new title.
                    if (xSetting == null) AddSetting(IDs.GCardTitlesPlayed, GPDStorage.Count, true, SyncType.Locale);
                    else
                    {
                        uint count = Convert.ToUInt32(xSetting.vars.Data);
                        ++count;
                        xSetting.vars.Data = count;
                        xSetting.Update(SyncType.Locale);
                    }
                    // Uses the same namespace as the entry created above and as Title.Update.
                    this.UpdateSync((ushort)NameSpaces.Title, xTitle.TitleID, SyncType.Server);
                    return UpdateXDBF();
                }
                return false;
            }
            catch
            {
                return false;
            }
        }



        /// <summary>
        /// Adds game to GPD via Title ID
        /// </summary>
        /// <param name="xTitleID">New Title ID</param>
        /// <returns></returns>
        public bool AddGameViaLiveHack(uint xTitleID, int TitleIndex)
        {
            if (xTitleID == 0) return false;
            if (xTitleID == 0xFFFE07D1) return false;
            if (xTitleID == 0xFFFE07DE) return false;

            foreach (var entry in GPDStorage)
            {
                if (xTitleID == entry.TitleInfo.TitleID) throw new Exception("Gpd TitleID Already Exists!");
            }
            try
            {
                // Any index outside the list ends as false, either here or through the catch when
                // the indexer throws.
                if (GPDStorage.Count == 0|TitleIndex>GPDStorage.Count) return false;
                // Replaces the title ID of an existing record in place; no space is allocated and
                // the name is not rewritten.
                GPDStorage[TitleIndex]._ID = xTitleID;
                GPDStorage[TitleIndex]._Info.TitleID = xTitleID;
                return GPDStorage[TitleIndex].Update();
            }
            catch
            {
                return false;
            }
            
        }


        /// <summary>
        /// Returns Total Unlocked Achievement Count
        /// </summary>
        /// <returns></returns>
        public uint TotalUnlockedGSCount()
        {
            // Sums unlocked achievement counts, not gamerscore.
            uint Count = 0;
            foreach (Title entry in GPDStorage)
            {
                Count +=((uint)entry.TitleInfo.AchievementUnlockCount);
            }
            return Count;
        }

        /// <summary>
        /// Returns TOTAL GS
        /// </summary>
        /// <returns></returns>
        public uint TotalGamerScore()
        {
            uint TotalGamerscore = 0;
            foreach (Title entry in GPDStorage)
            {
                // uint plus int is computed as long, so a running sum that goes negative or above
                // uint.MaxValue throws OverflowException.
                TotalGamerscore = Convert.ToUInt32((TotalGamerscore + entry.TitleInfo.GameScoreTotal));
            }
            return TotalGamerscore;
        }

        /// <summary>
        /// Returns Total Unlocked GS
        /// </summary>
        /// <returns></returns>
        public uint TotalUnlockedGamerScore()
        {
            uint TotalUGamerscore = 0;
            foreach (Title entry in GPDStorage)
            {
                TotalUGamerscore = Convert.ToUInt32((TotalUGamerscore + entry.TitleInfo.GameScoreUnlocked));
            }
            return TotalUGamerscore;
        }

        /// <summary>
        /// Returns Gamerscore
        /// </summary>
        /// <returns></returns>
        public uint GetGamerscore()
        {
            var entry = GetSetting(IDs.GCardCredit);
            // A missing credit setting reads as 0.
            return entry == null ? 0 : Convert.ToUInt32(entry.vars.Data);
        }

        /// <summary>
        /// Updates Gamerscore (Unlocked)
        /// </summary>
        /// <returns></returns>
        public bool UpdateGamerScore()
        {
            // Recomputed from the per-title unlocked gamerscore fields.
            return xUpdateGS(TotalUnlockedGamerScore());
        }

        /// <summary>
        /// Updates Gamerscore (Your Values)
        /// </summary>
        /// <param name="NewGS">New GS</param>
        /// <returns></returns>
        public bool UpdateGamerScore(uint NewGS)
        {
            return xUpdateGS(NewGS);
        }

        /// <summary>
        /// Updates Title Information
        /// </summary>
        /// <param name="xTitle">GPD Created From Xbox - Syncs information</param>
        /// <returns></returns>
        public bool UpdateTitle(GPD xTitle)
        {
            if (xTitle.TitleID == 0) return false;
            if (xTitle.TitleID == 0xFFFE07D1) return false;
            if (xTitle.TitleID == 0xFFFE07DE) return false;

            try
            {
                // Refreshes the source's totals before they are copied.
                xTitle.UpdateGS();
                var Found = false;
                foreach (Title xGPDTitle in GPDStorage)
                {
                    if (xGPDTitle.TitleInfo.TitleID == xTitle.TitleID)
                    {
                        xGPDTitle._Info.AchievementUnlockCount = (int)xTitle.TotalUnlockedAchievements();
                        xGPDTitle._Info.GameScoreTotal = (int)xTitle.TotalGS();
                        xGPDTitle._Info.GameScoreUnlocked = (int)xTitle.TotalUnlockedGS();
                        // Update's result is ignored; the return value reflects only the
                        // gamerscore write.
                        xGPDTitle.Update();
                        Found = true;
                        break;
                    }
                }
                // An unknown title leaves the stored gamerscore untouched.
                if (!Found) return false;
                return xUpdateGS(TotalUnlockedGamerScore());
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// xUpdateGS
        /// </summary>
        /// <param name="NewGS"></param>
        /// <returns></returns>
        bool xUpdateGS(uint NewGS)
        {
            try
            {
                SettingEntry XGamerScore = GetSetting(IDs.GCardCredit, DataTypes.Context);
                // Creates the credit setting on first use; both paths sync as Server.
                if (XGamerScore == null)
                    AddSetting(IDs.GCardCredit, NewGS, true, SyncType.Server);
                else
                {
                    XGamerScore.vars.Data = NewGS;
                    XGamerScore.Update(SyncType.Server);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Seacrhes GPD For game from Spesific GPD and Returns Game Info
        /// </summary>
        /// <param name="TitleID"></param>
        /// <returns></returns>
        public Title GetGPDTitle(uint TitleID)
        {

            foreach (Title entry in GPDStorage)
            {
                if (entry.TitleInfo.TitleID == TitleID)
                    return entry;
            }
            return null; //If not found return null
        }

        /// <summary>
        /// Seacrhes GPD For game from String ID Returns Game Info
        /// </summary>
        /// <param name="TitleID"></param>
        /// <returns></returns>
        public Title GetGPDTitle(string TitleID)
        {
            // The string is parsed as hexadecimal, e.g. "1A" is 26. Malformed input throws here,
            // because there is no catch.
            return GetGPDTitle(Convert.ToUInt32(TitleID, 16));
        }
    }
}
