using System;
using System.Collections.Generic;
using System.Linq;
using Rennetix.IOPackage;
using System.IO;
using System.Drawing;

namespace Rennetix.GPDPackage
{
    /// <summary>
    /// GPD class, 
    /// Editable GPD, 
    /// </summary>
    public class GPD
    {
        /// <summary>
        /// The trailing record of the free-space table: the data length and its complement, as
        /// UpdateXDBF writes them.
        /// </summary>
        public struct FreeSpaceInfo
        {
            public int NegativeTotalLength;
            public uint TotalLength;
        }

        public Header Headers;

        public List<Title> GPDStorage = new List<Title>();
        public List<ImageEntry> ImageList = new List<ImageEntry>();
        public List<SyncData> SyncDataList = new List<SyncData>();
        public List<SyncList> Synclist = new List<SyncList>();
        public List<Achievement> xAchievements = new List<Achievement>();
        public List<SettingEntry> xSettings = new List<SettingEntry>();
        public List<Strings> xStrings = new List<Strings>();
        public List<AvatarAward> xavatarAwards = new List<AvatarAward>();

        public RWStream IO;

        public bool IsErase = false;

        /// <summary>
        /// Open a GPD file with the desired TitleID, and opens it for modifiying
        /// </summary>
        /// <param name="GPDFile">Source</param>
        /// <param name="_TitleId">TitleID</param>
        public GPD(string GPDFile, uint _TitleId)
        {
            // Opened with FileShare.ReadWrite, so other handles may read and write the file while
            // this one edits it.
            IO = new RWStream(GPDFile, true, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            XStreamType = StreamType.LocalFile;
            xTitleID = _TitleId;
            try
            {
                Initialize();
            }
            catch
            {
                // The file this constructor opened is released when it is not a valid GPD.
                IO.Close();
                throw;
            }
        }

        /// <summary>
        /// Processes GPD data with the desired TitleID, and opens it for modifiying
        /// </summary>
        /// <param name="GpdData">GPD Source Data</param>
        /// <param name="_TitleID">TitleID</param>
        public GPD(List<byte> GpdData, uint _TitleID)
        {
            IO = new RWStream(new IOListStream(GpdData, IOListStream.EndianType.Little), true);
            XStreamType = StreamType.Buffer;
            xTitleID = _TitleID;
            Initialize();
        }

        /// <summary>
        /// Processes GPD stream with the desired TitleID, and opens it for modifiying
        /// </summary>
        /// <param name="GpdStream">The RW GPD stream</param>
        /// <param name="_TitleID">TItleID</param>
        public GPD(RWStream GpdStream, uint _TitleID)
        {
            // The caller's stream object itself is switched to big-endian, and the caller sees
            // that change. Like the other non-file constructors, this one does not close the
            // source if Initialize throws.
            IO = GpdStream;
            IO.IsBigEndian = true;
            XStreamType = StreamType.Stream;
            xTitleID = _TitleID;
            Initialize();
        }
        /// <summary>
        /// Processes gpd Stream with the desired TitleID, and opens it for modifiying
        /// </summary>
        /// <param name="gpdstream">The GPD Stream object</param>
        /// <param name="_TitleID">The TitleID</param>
        public GPD(Stream gpdstream, uint _TitleID)
        {
            IO = new RWStream(gpdstream, true);
            XStreamType = StreamType.Stream;
            xTitleID = _TitleID;
            Initialize();
        }

        public List<FreeSpaceEntry> xFreeSpaceEntries;
        public FreeSpaceInfo _FreespaceInfo;


        #region Functions you can simply perform in GPD
        /// <summary>
        /// Add/overwrite a setting in the GPD
        /// </summary>
        /// <param name="ID">Setting ID</param>
        /// <param name="Data">Setting Data</param>
        /// <param name="AutomaticOverwrite">Setting to determine if you want to automatically overwrite</param>
        /// <param name="xSync">If you want to update settings, make a new setting or delete the old one, then use your sync type here (if you need a custom, use other)</param>
        /// <returns>Whether or not the action was successful</returns>
        public bool AddSetting(IDs ID, object Data, bool AutomaticOverwrite, SyncType xSync)
        {
            try
            {
                int settingExists = ContainsSetting(ID);

                if (settingExists != -1 && !AutomaticOverwrite)
                    return false;

                DataTypes Type = DataTypes.Null; int Size = GetxSettingsize(Data, ref Type);
                if (Type == DataTypes.Null) return false;

                // The old setting's space is freed before allocating, so the new value may reuse
                // those bytes.
                if (settingExists != -1)
                {
                    xFreeSpaceEntries.Add(new FreeSpaceEntry(xSettings[settingExists]));
                    FreeSort();
                    xSettings.RemoveAt(settingExists);
                }
                int Offset = AllocateData(Size);
                if (Offset == -1) return false;
                

                // Record layout: 4-byte ID, 4 zero bytes, 1 type byte, 7 zero bytes, then an
                // 8-byte value. For binary and string, the 8 bytes hold length and padding, and
                // the payload follows. Fixed-size types therefore always take 24 bytes.
                IO.Position = Offset + HeaderSize;

                IO.WriteUInt32((uint)ID);
                IO.WriteBytes(new byte[4]);
                IO.WriteUInt8(Convert.ToByte(Type));
                IO.WriteBytes(new byte[7]);
                //process data
                switch (Type)
                {
                    case DataTypes.Float:
                        {
                            IO.WriteSingle((float)Data);
                            // Pads the 4-byte float to fill the 8-byte value field.
                            IO.WriteUInt32(0);
                        }
                        break;
                    case DataTypes.Double:
                        {
                            IO.WriteDouble((double)Data);
                        }
                        break;
                    case DataTypes.Int32:
                        {
                            // A uint above Int32.MaxValue makes Convert.ToInt32 throw
                            // OverflowException, which the catch turns into false. The extra Int32
                            // below pads to the 8-byte field.
                            IO.WriteInt32(Convert.ToInt32(Data));
                            IO.WriteInt32(0);
                        }
                        break;
                    case DataTypes.Int64:
                        {
                            IO.WriteInt64((long)Data);
                        }
                        break;
                    case DataTypes.DateTime:
                        {
                            // Stored as a Windows file time: 100-nanosecond ticks since 1601, UTC.
                            // ToFileTime converts local times to UTC first.
                            IO.WriteInt64(Convert.ToDateTime(Data).ToFileTime());
                        }
                        break;
                    case DataTypes.Binary:
                        {
                            byte[] Bytes = (byte[])Data;
                            IO.WriteInt32(Bytes.Length);
                            IO.WriteBytes(new byte[4]);
                            IO.WriteBytes(Bytes);
                        }
                        break;
                    case DataTypes.String:
                        {
                            string toWrite = Convert.ToString(Data);
                            // Payload length in bytes, including the null terminator. For "abc",
                            // Size is 24 + 4*2 = 32, so 8 is written.
                            IO.WriteInt32((Size - 24));
                            IO.WriteBytes(new byte[4]);
                            IO.WriteString(toWrite, StringType.Unicode, toWrite.Length + 1);

                        }
                        break;
                    default:
                        return false;
                }
                IO.Flush();

                //entry crap
                xSettings.Add(new SettingEntry(new Entry((ushort)NameSpaces.Settings, (ulong)ID, (uint)Offset, (uint)Size, this)));
                if (xSync != SyncType.None)
                    UpdateSync((ushort)NameSpaces.Settings, (int)ID, xSync);

                // The table is written in whatever order IsErase selects.
                return UpdateXDBF(IsErase);
            }
            catch
            {
                return false;

            }
        }
        /// <summary>
        /// Add an image to the GPD
        /// </summary>
        /// <param name="ximage">The image source</param>
        /// <param name="ID">The ImageID</param>
        /// <param name="AutomaticOverWrite">Automatically overwrite from gpd</param>
        /// <returns>Whether or not the action was successful</returns>
        public bool AddImage(Image ximage, UInt32 ID, bool AutomaticOverWrite)
        {
            try
            {
                int imageIndex = -1;
                for (int i = 0; i <= ImageList.Count - 1; i++)
                {
                    if (ID == ImageList[i].ID)
                    {
                        if (AutomaticOverWrite == false) return false;
                        imageIndex = i;
                        break;
                    }
                }

                MemoryStream xms = new MemoryStream();

                ximage.Save(xms, System.Drawing.Imaging.ImageFormat.Png);

                byte[] ImageData = xms.ToArray();

                xms.Close();
                // The PNG bytes must fit in UInt16.MaxValue (65535) bytes; larger images are
                // refused before anything is allocated.
                if ((ImageData.LongLength > UInt16.MaxValue)) 
                    return false;

                // Space is allocated before the old image is freed, so the new PNG never lands on
                // the old image's bytes, and a failed allocation leaves the old image in place.
                int offset = AllocateData(ImageData.Length);
                if (offset == -1) return false;
                
                if (imageIndex != -1)
                {
                    xFreeSpaceEntries.Add(new FreeSpaceEntry(ImageList[imageIndex]));
                    FreeSort();
                    ImageList.RemoveAt(imageIndex);
                }

                IO.Position = offset + HeaderSize;
                IO.WriteBytes(ImageData);
                IO.Flush();
                ImageEntry Image = new ImageEntry(new Entry((ushort)NameSpaces.Image, ID, (uint)offset, (UInt32)ImageData.Length, this));
                if (!Image.Isvalid()) return false;
                ImageList.Add(Image);
                return UpdateXDBF();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes an image form the GPD
        /// </summary>
        /// <param name="imageid">The source image</param>
        /// <returns>Whether or not the action was successful</returns>
        public bool DeleteImage(UInt32 imageid)
        {
            try
            {
                // The title image cannot be removed here. An unknown ID gives index -1, the list
                // access throws, and the method returns false.
                if (imageid == (uint)IDs.TitleInformation) return false;
                int Index = GetImageIndex(imageid);
                xFreeSpaceEntries.Add(new FreeSpaceEntry(ImageList[Index]));
                ImageList.RemoveAt(Index);

                return (FreeSort() && UpdateXDBF());
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes a setting from the GPD
        /// </summary>
        /// <param name="ID">The setting ID to delete</param>
        /// <returns>Whether or not the action was successful</returns>
        public bool DeleteSetting(IDs ID)
        {
            try
            {
                for (int i = 0; i <= xSettings.Count - 1; i++)
                {
                    if (xSettings[i].Settings.SettingID == (int)ID)
                    {
                        xFreeSpaceEntries.Add(new FreeSpaceEntry(xSettings[i]));
                        xSettings.RemoveAt(i);
                    }
                }
                // Also drops the setting from every settings sync list, so no sync record points
                // at a deleted entry.
                foreach (SyncList xSync in Synclist)
                {
                    if (xSync.XNameSpace == (ushort)NameSpaces.Settings)
                    {
                        for (int i = 0; i <= xSync.XSyncList.Count - 1; i++)
                        {
                            if (i > xSync.XSyncList.Count - 1) break;
                            if (xSync.XSyncList[i]._EntryID == (long)ID)
                                xSync.XSyncList.RemoveAt(i);
                        }
                        xSync.Update();
                    }
                }
                return (FreeSort() && UpdateXDBF());
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if the GPD contains of setting of ID X
        /// </summary>
        /// <param name="ID"></param>
        /// <returns>If the GPD contains the setting (-1 = false)</returns>
        public int ContainsSetting(IDs ID)
        {
            for (int i = 0; i <= xSettings.Count - 1; i++)
            {
                if (xSettings[i].ID == (ulong)ID)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets a setting based on ID only
        /// </summary>
        /// <param name="xIDType">The setting ID</param>
        /// <returns></returns>
        public SettingEntry GetSetting(IDs xIDType)
        {
            foreach (SettingEntry xSetting in xSettings)
            {
                if (xSetting.ID == (ulong)xIDType)
                {
                    return xSetting;
                }
            }
            return null;
        }

        /// <summary>
        /// Gets a setting based on ID and Datatype (recommended)
        /// </summary>
        /// <param name="xIDType">The setting ID</param>
        /// <param name="Type">The setting datatype</param>
        /// <returns>The setting</returns>
        public SettingEntry GetSetting(IDs xIDType, DataTypes Type)
        {
            // An undefined DataTypes value finds nothing instead of throwing.
            if (Enum.IsDefined(typeof(DataTypes), Type))
            {
                foreach (SettingEntry xSetting in xSettings)
                {
                    if (xSetting._ID == (ulong)xIDType && xSetting.SettingType == Type)
                    {
                        return xSetting;
                    }
                }
            }
               return null;
        }

        /// <summary>
        /// Returns the data of an entry
        /// </summary>
        /// <param name="Entry">The source entry</param>
        /// <returns>The data</returns>
        public byte[] ExtractEntryData(Entry Entry)
        {
            return Entry.Extract();
        }

        /// <summary>
        /// Returns an gpd's image
        /// </summary>
        /// <param name="ImageID">The image source</param>
        /// <returns>Image (no image found or not a valid image id returns no image image)</returns>
        public System.Drawing.Image GetImage(UInt64 ImageID)
        {
            foreach (ImageEntry Element in ImageList)
            {
                if (ImageID == Element.ID)
                {
                    return Element.ExtractImage();
                }
            }
            // A missing image returns the placeholder from resources instead of null.
            return Rennetix.Properties.Resources.noImage;
        }

        /// <summary>
        /// Gets the image list index integer from an ImageID
        /// </summary>
        /// <param name="ImageID">The ImageID</param>
        /// <returns>The index</returns>
        public int GetImageIndex(UInt32 ImageID)
        {
            for (int i = 0; i <= ImageList.Count - 1; i++)
            {
                if (ImageList[i].ID == ImageID)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets the gpd titleimage
        /// </summary>
        /// <returns>The titleimage</returns>
        public Image GetTitleImage()
        {
            return GetImage((ulong)IDs.TitleInformation);
        }

        /// <summary>
        /// Gets a gpd string by StringID
        /// </summary>
        /// <param name="xID">The StringID</param>
        /// <returns>The string</returns>
        public string GetStringByID(IDs xID)
        {
            foreach (Strings xString in xStrings)
            {
                if (xString.ID == (UInt64)xID)
                {
                    return xString.Title;
                }
            }
            return null;
        }

        /// <summary>
        /// Allocates space for new data, from a free space entry or at the end of the data
        /// </summary>
        /// <param name="Size">The size to allocate</param>
        /// <returns>The offset of the allocated space (-1 = no room)</returns>
        public int AllocateData(int Size)
        {
            // Appending starts at the end of the data. Offsets returned here are relative to
            // HeaderSize, so callers add HeaderSize before seeking.
            int offset = (int)(IO.Length - HeaderSize);
            // First fit: the first free block at least Size long is used from its start. A block
            // that is used up exactly is removed.
            for (int i = 0; i <= xFreeSpaceEntries.Count - 1; i++)
            {
                if (xFreeSpaceEntries[i].Length >= Size)
                {
                    offset = (int)xFreeSpaceEntries[i]._offset;
                    xFreeSpaceEntries[i].Allocate(Size);
                    if (xFreeSpaceEntries[i].Length == 0) xFreeSpaceEntries.RemoveAt(i);
                    return offset;
                }
            }
            // Growing at the end needs a free slot in the entry table; reusing a free block above
            // does not test this.
            if (GetEntries().Count < Headers.EntryTableLength)
                return offset;
            return -1;
        }

        /// <summary>
        /// Gets the GPD's entry list
        /// </summary>
        /// <returns>All of the entries</returns>
        public List<Entry> GetEntries()
        {
            return GetEntries(IsErase);
        }

        /// <summary>
        /// Deallocates FreeSpaceEntries
        /// </summary>
        /// <returns>Whether or not the action was successful</returns>
        public bool FreeSort()
        {
            // Sorting by offset lets each block merge into the one before it when the two touch or
            // overlap. Blocks at 100 (20 bytes) and 120 (10 bytes) become one block at 100 of 30
            // bytes. i is stepped back so the merged block is compared with the next one.
            xFreeSpaceEntries.Sort(sortbyoffset);
            for (int i = 0; i <= xFreeSpaceEntries.Count - 1; i++)
            {
                if (i > FreeSpaceEntries.Length - 1) break;
                if (i != 0 && (xFreeSpaceEntries[i - 1].Offset) + xFreeSpaceEntries[i - 1].Length >= xFreeSpaceEntries[i].Offset)
                {
                    xFreeSpaceEntries[i - 1]._Length = (xFreeSpaceEntries[i].Offset) + (xFreeSpaceEntries[i].Length) - xFreeSpaceEntries[i - 1].Offset;
                    xFreeSpaceEntries.RemoveAt(i);
                    i--;
                }
            }
            return true;
        }

        /// <summary>
        /// Increases the maximum entry count of the GPD
        /// </summary>
        /// <param name="Count">The new xDBF Entry table size</param>
        /// <returns>Whether or not the action was successful</returns>
        public bool IncreaseMaxXDBFCount(ushort Count)
        {
            // Grows the entry table by Count slots, not to Count slots, by building the whole file
            // again in a new stream.
            RWStream newStream = new RWStream(true);
            try
            {
                // Entry data moves down by exactly the bytes the extra slots take, Count * 18.
                // Offsets are relative to the data start, so the copied data needs no fixup.
                // HeaderSize here and on the next lines still reflects the old table length,
                // because it is raised only below.
                newStream.Position = HeaderSize + (Count * 18); //move over 72 * x length space

                IO.Position = HeaderSize;
                int toCopySize = (int)(IO.Length - HeaderSize);
                newStream.WriteBytes(IO.ReadBytes(toCopySize));

                newStream.Position = 0;

                newStream.WriteUInt32(0x58444246); //Magic
                newStream.WriteUInt32(0x00010000); //Version
                // From here on, EntryTableLength and HeaderSize reflect the larger table. The slot
                // clearing and the end-of-data record below depend on that.
                Headers._Info.EntryTableLength = EntryTableLength + Count;
                newStream.WriteUInt32(EntryTableLength);
                newStream.WriteUInt32(EntryCount);
                newStream.WriteUInt32(FreespaceTableLength);
                newStream.WriteUInt32(FreeSpaceEntryCount);
                List<Entry> Entrylist = this.GetEntries();
                foreach (Entry xEntry in Entrylist) //write entries
                {
                    newStream.WriteUInt16(xEntry.XNameSpace);
                    newStream.WriteUInt64(xEntry.ID);
                    newStream.WriteUInt32(xEntry._Offset);
                    newStream.WriteUInt32(xEntry.Length);
                }
                newStream.WriteBytes(new byte[18 * (EntryTableLength - Entrylist.Count)]); //clear entry space
                foreach (FreeSpaceEntry xentry in xFreeSpaceEntries)
                {
                    if (xentry.Length != 0)
                    {
                        newStream.WriteUInt32(xentry._offset);
                        newStream.WriteUInt32(xentry.Length);
                    }
                }
                // Trailing free-space record: the data length and -1 minus it, the same pair
                // UpdateXDBF writes as UInt32.MaxValue minus the length.
                int nextStartOffset = (int)(newStream.Length - HeaderSize);

                newStream.WriteUInt32((uint)nextStartOffset);
                newStream.WriteInt32(-1 - nextStartOffset);

                newStream.WriteBytes(new byte[8 * (FreespaceTableLength - (xFreeSpaceEntries.Count + 1))]); //clear space
                newStream.Flush();

                string origFilepath = IO.Filepath;

                // A file-backed GPD is replaced on disk: the new temp file is copied over the
                // original path. If the current stream is itself a temp file, the new file is
                // opened directly instead. A stream without a path has the new bytes written over
                // it from position 0.
                if (origFilepath != null)
                {
                    newStream.Close(false);
                    newStream.Dispose();

                    string sPath = IO.Filepath;

                    IO.Close(true);

                    if (!IO.Istemp)
                    {
                        File.Copy(newStream.Filepath, sPath, true);
                        File.Delete(newStream.Filepath);
                        IO = new RWStream(sPath, true);
                    }
                    else
                    {
                        IO = new RWStream(newStream.Filepath, true);
                    }
                }
                else
                {
                    byte[] myData = newStream.ReadAllBytes();

                    newStream.Close(true);
                    newStream.Dispose();
                    IO.Position = 0;
                    IO.WriteBytes(myData);
                    myData = null;
                }
                return true;
            }
            catch
            {
                newStream.Close(true);
                newStream.Dispose();
                return false;
            }
        }

        /// <summary>
        /// Unlocks all GPD achievements
        /// </summary>
        /// <param name="MintesBetween">Length in minutes between each unlock</param>
        /// <param name="unlockOnline">Whether or not to unlock the achievement online</param>
        /// <returns>Whether or not the action was successful</returns>
        public bool UnlockAllAchievements(uint MintesBetween, bool unlockOnline)
        {
            try
            {

                // Sorted by ID so that unlock times rise with the ID. Each successful unlock moves
                // the clock on by MintesBetween: with 5 minutes, three unlocks get now, now + 5
                // and now + 10. A failed unlock does not advance it.
                DateTime xnow = DateTime.Now;
                xAchievements.Sort(sortbyid);
                foreach (Achievement achievement in xAchievements)
                {
                    if (achievement.UnlockAchievement(xnow, unlockOnline, true))
                    {
                        xnow = xnow.AddMinutes(MintesBetween);
                    }
                }
                // Recomputes the gamerscore and achievement-count settings from the new unlock
                // state.
                return UpdateGS();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Erases a GPD, deletes all Images (including the title image), changes last sync's, resets all achievements, and deletes all settings
        /// </summary>
        /// <returns></returns>
        public bool EraseGPD()
        {
            for (int i = 0; i <= ImageList.Count - 1; i++)
            {
                if (i > ImageList.Count - 1) break;
                // The title image is kept. i is stepped back after each removal so the shifted
                // element is not skipped.
                if (ImageList[i].ID != (ulong)IDs.TitleInformation)
                {
                    xFreeSpaceEntries.Add(new FreeSpaceEntry(ImageList[i]));
                    ImageList.RemoveAt(i);
                    i--;
                }
            }
            for (int i = 0; i <= SyncDataList.Count - 1; i++)
            {
                if (SyncDataList[i].XNameSpace == (ushort)NameSpaces.Achievement || SyncDataList[i].XNameSpace == (ushort)NameSpaces.Settings)
                {
                    SyncDataList[i].LastSyncID = 0;
                    SyncDataList[i].NextSyncID = 1;
                    // File time 0 is 1601-01-01 UTC, returned as local time.
                    SyncDataList[i].LastSyncTime = DateTime.FromFileTime(0);
                    SyncDataList[i].Update();
                }
            }
            foreach (Achievement Achievement in xAchievements)
            {
                if (Achievement.UnlockedOffline || Achievement.UnlockedOnline)
                {
                    Achievement.UnlockedOffline = false;
                    Achievement.UnlockedOnline = false;
                    Achievement.Update();
                }
            }
            // i never advances. Each pass deletes the first remaining setting, so the loop ends
            // only when Settings is empty.
            for (int i = 0; i <= Settings.Length - 1;)
            {
                if (i > Settings.Length - 1) break;
                DeleteSetting((IDs)Settings[i].ID);
            }

            for (int i = 0; i <= Synclist.Count - 1; i++)
            {
                if (i > Synclist.Count - 1) break;
                // The achievement sync list is kept but its records are reversed; the settings
                // sync list is freed.
                if (Synclist[i].XNameSpace == (ushort)NameSpaces.Achievement) {Synclist[i].XSyncList.Reverse(); Synclist[i].Update();}
                else if (Synclist[i]._Namespace == (ushort)NameSpaces.Settings)
                {
                    xFreeSpaceEntries.Add(new FreeSpaceEntry(Synclist[i]));
                    Synclist.RemoveAt(i);
                    i--;
                }
            }
            // Erase-mode order is forced here. IsErase itself is not changed, so later
            // UpdateXDBF() calls still use the value read from the file.
            return FreeSort() && UpdateXDBF(true);
        }

        /// <summary>
        /// Gets the Title Specific setting entries from the GPD
        /// </summary>
        /// <returns>The Title Specifics</returns>
        public SettingEntry[] GetTitleSpecifics()
        {
            List<SettingEntry> Settings = new List<SettingEntry>();

            SettingEntry Tempsetting = GetSetting(IDs.TitleSpecific1);
            if (Tempsetting != null) Settings.Add(Tempsetting);
            Tempsetting = GetSetting(IDs.TitleSpecific2);
            if (Tempsetting != null) Settings.Add(Tempsetting);
            Tempsetting = GetSetting(IDs.TitleSpecific3);
            if (Tempsetting != null) Settings.Add(Tempsetting);

            return Settings.ToArray();
        }
        /// <summary>
        /// Extracts ONLY the TitleSpecific settings from the GPD
        /// </summary>
        /// <param name="Outpath">The directory you want to save them to</param>
        /// <returns>Whether or not the action was successful</returns>
        public bool ExtractTitleSpecifics(string Outpath)
        {
            try
            {
                SettingEntry[] Xsettings = GetTitleSpecifics();
                if (Xsettings == null || Xsettings.Length == 0) return false;
                foreach (SettingEntry Setting in Xsettings)
                {
                    // One file per setting, named after its IDs value. A setting whose data is not
                    // a byte array makes the cast throw, and the method returns false; files
                    // already written stay in place.
                    File.WriteAllBytes(Outpath + "\\" + ((IDs)Setting.ID).ToString(), (byte[])Setting.vars.Data);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }



        /// <summary>
        /// Disposes and clears the GPD
        /// </summary>
        public void Close()
        {
            // Closes the stream first, then clears; Dispose repeats the clearing.
            IO.Close(true);
            Clear();
            Dispose();
        }
        #endregion

        #region Class stuff
        /// <summary>
        /// Reads the header, loads every entry into its namespace list, and reads the free-space
        /// table. The stream is left at position 0.
        /// </summary>
        private void Initialize() //do not touch unless you really need to
        {
            try
            {
                IO.Position = 0;

                if (IO.ReadUInt32() != 0x58444246) throw new InvalidDataException("Invalid GPD Data");

                Header.MainHeader xheader = new Header.MainHeader();
                
                xheader.Magic = 0x58444246;
                xheader.version = IO.ReadUInt32();
                xheader.EntryTableLength = IO.ReadUInt32();
                xheader.EntryCount = IO.ReadUInt32();
                xheader.FreeSpaceTableLength = IO.ReadUInt32();
                xheader.FreespaceTableEntryCount = IO.ReadUInt32();
                Headers = new Header(xheader);

                for (long i = 0; i < xheader.EntryCount; i++)
                {
                    // The fixed header is 0x18 bytes and each entry is 0x12 bytes: namespace, ID,
                    // offset, length. Entry 2 sits at 24 + 36 = 60.
                    IO.Position = 0x18 + (0x12 * i);
                    ushort Namespace = IO.ReadUInt16();
                    ulong ID = IO.ReadUInt64();
                    uint Offset = IO.ReadUInt32();
                    uint length = IO.ReadUInt32();

                    ReadNameSpace(new Entry(Namespace, ID, Offset, length, this));
                }

                // The free-space table starts after every entry slot, used or not, rather than
                // after the last used entry.
                IO.Position = 0x18 + (xheader.EntryTableLength * 18);

                xFreeSpaceEntries = new List<FreeSpaceEntry>();

                // The header count includes the trailing end-of-data record. So count - 1 ordinary
                // records are read here (i runs to count - 2), and the trailing one is read below.
                // A count of 1 reads no ordinary records.
                for (int i = 0; i <= (int)(xheader.FreespaceTableEntryCount - 2); i++)
                {
                    xFreeSpaceEntries.Add(new FreeSpaceEntry(IO.ReadUInt32(), IO.ReadUInt32(), this));
                }

                _FreespaceInfo.TotalLength = IO.ReadUInt32();
                _FreespaceInfo.NegativeTotalLength = IO.ReadInt32();

                IO.Position = 0;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Gets the GPD's entry list (pretty handy)
        /// </summary>
        /// <param name="EraseMode">Are we erasing the GPD?</param>
        /// <returns>All of the entries</returns>
        private List<Entry> GetEntries(bool EraseMode)
        {
            // Builds the table in a fixed order. Each group is sorted by ID, and only the first
            // sync list and sync data found per namespace is included. In erase mode the
            // achievements come before the achievement sync list and sync data; otherwise they
            // come after them.
            List<Entry> xEntry = new List<Entry>();

            if (EraseMode)
                xEntry.AddRange(SortID(xAchievements.ToArray()));


            foreach (SyncList xSyncList in Synclist)
            { if (xSyncList.XNameSpace == (ushort)NameSpaces.Achievement) { xEntry.Add(xSyncList); break; } }
            foreach (SyncData xSyncData in SyncDataList)
            { if (xSyncData.XNameSpace == (ushort)NameSpaces.Achievement) { xEntry.Add(xSyncData); break; } }

            if (EraseMode == false)
                xEntry.AddRange(SortID(xAchievements.ToArray()));



            xEntry.AddRange(SortID(ImageList.ToArray()));

            xEntry.AddRange(SortID(xSettings.ToArray()));
            foreach (SyncList xSyncList in Synclist)
            { if (xSyncList.XNameSpace == (ushort)NameSpaces.Settings) { xEntry.Add(xSyncList); break; } }
            foreach (SyncData xSyncData in SyncDataList)
            { if (xSyncData.XNameSpace == (ushort)NameSpaces.Settings) { xEntry.Add(xSyncData); break; } }

            xEntry.AddRange(SortID(GPDStorage.ToArray()));
            foreach (SyncList xSyncList in Synclist)
            { if (xSyncList.XNameSpace == (ushort)NameSpaces.Title) { xEntry.Add(xSyncList); break; } }
            foreach (SyncData xSyncData in SyncDataList)
            { if (xSyncData.XNameSpace == (ushort)NameSpaces.Title) { xEntry.Add(xSyncData); break; } }

            xEntry.AddRange(SortID(xStrings.ToArray()));

            xEntry.AddRange(SortID(xavatarAwards.ToArray()));

            return xEntry;
        }
        

        private void ReadNameSpace(Entry Entry)
        {
            try
            {
                // Zero-length entries are skipped, so they are kept in no list and UpdateXDBF does
                // not write them back.
                if (Entry.Length == 0) return;
                switch ((NameSpaces)Entry.XNameSpace)
                {
                    case NameSpaces.Achievement: //achievement
                        {
                            if (Entry.ID == (ulong)IDs.SyncData)
                            {
                                SyncDataList.Add(new SyncData(Entry));
                                // Set when the achievement sync data is met before any achievement
                                // has been read, which includes a file with no achievements at
                                // all. Later calls to UpdateXDBF() and GetEntries() without an
                                // argument use this flag.
                                if (xAchievements.Count == 0) IsErase = true;
                            }
                            else if (Entry.ID == (ulong)IDs.SyncList)
                            {
                                Synclist.Add(new SyncList(Entry));
                            }
                            else
                            {
                                xAchievements.Add(new Achievement(Entry));
                            }
                            break;
                        }
                    case NameSpaces.Image:
                        {
                            ImageList.Add(new ImageEntry(Entry));
                            break;
                        }
                    case NameSpaces.Settings: //settings
                        {
                            if (Entry.ID == (ulong)IDs.SyncData)
                            {
                                SyncDataList.Add(new SyncData(Entry));
                            }
                            else if (Entry.ID == (ulong)IDs.SyncList)
                            {
                                Synclist.Add(new SyncList(Entry));
                            }
                            else
                            {
                                xSettings.Add(new SettingEntry(Entry));
                            }
                            break;
                        }
                    case NameSpaces.Title:
                        {
                            if (Entry.ID == (ulong)IDs.SyncData)
                            {
                                SyncDataList.Add(new SyncData(Entry));
                            }
                            else if (Entry.ID == (ulong)IDs.SyncList)
                            {
                                Synclist.Add(new SyncList(Entry));
                            }
                            else
                            {
                                GPDStorage.Add(new Title(Entry));
                            }
                            break;
                        }
                    case NameSpaces.String:
                        {
                            xStrings.Add(new Strings(Entry));
                            break;
                        }
                    case NameSpaces.AvatarAward:
                        {
                            xavatarAwards.Add(new AvatarAward(Entry));
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion
        #region Internal Functions
        /// <summary>
        /// Updates the achievements earned counter in an xDbf using xSTVs
        /// </summary>
        /// <param name="value">The value to update to</param>
        /// <returns>Whether or not the action was successful</returns>
        private bool SetTotalAchieved(uint value)
        {
            // Looked up as Int32 only. A counter stored with another type is replaced by
            // AddSetting, which matches on ID alone and overwrites.
            SettingEntry sEntry = GetSetting(IDs.GCardTitleAchievementsEarned, DataTypes.Int32);

            if (sEntry == null)
                return AddSetting(IDs.GCardTitleAchievementsEarned, value, true, SyncType.Server);
            else
            {
                sEntry.vars.Data = (int)value;
                return sEntry.Update(SyncType.Server);
            }
        }

        /// <summary>
        /// Updates the GamerScore earned counter in an xDbf using xSTVs
        /// </summary>
        /// <param name="value">The value to update to</param>
        /// <returns>Whether or not the action was successful</returns>
        private bool SetTotalGS(uint value)
        {
            SettingEntry sEntry = GetSetting(IDs.GCardTitleCreditEarned, DataTypes.Int32);

            if (sEntry == null)
                return AddSetting(IDs.GCardTitleCreditEarned, value, true, SyncType.Server);
            else
            {
                sEntry.vars.Data = (int)value;
                return sEntry.Update(SyncType.Server);
            }
        }

        private int sortbyid(Entry x1, Entry x2)
        {
            return x1.ID.CompareTo(x2.ID);
        }
        
        /// <summary>
        /// Sorts free space entries from low to high by offset
        /// </summary>
        /// <param name="x1">Input 1</param>
        /// <param name="x2">Input 2</param>
        /// <returns>Whether or not the action was successful</returns>
        private int sortbyoffset(FreeSpaceEntry x1, FreeSpaceEntry x2)
        {
            return x1.Offset.CompareTo(x2.Offset);
        }

        /// <summary>
        /// Sorts by date, low to high
        /// </summary>
        /// <param name="x1">Item 1</param>
        /// <param name="x2">Item 2</param>
        /// <returns>Whether or not the action was successful</returns>
        private int SortDate(Achievement x1, Achievement x2)
        {
            return x1.Info.UnlockTime.CompareTo(x2.Info.UnlockTime);
        }

        /// <summary>
        /// Used to sort GPD entries by ID from
        /// </summary>
        /// <param name="xIn">Array to sort from</param>
        /// <returns>Sorted array</returns>
        private Entry[] SortID(Entry[] xIn)
        {
            List<Entry> newentry = new List<Entry>();

            newentry.AddRange(xIn);
            newentry.Sort(sortbyid);

            return newentry.ToArray();
        }

        private int SortID(Achievement x1, Achievement x2)
        {
            return x1.ID.CompareTo(x2.ID);
        }

        private int sortns(Entry x1, Entry x2)
        {
            return x1.XNameSpace.CompareTo(x2.XNameSpace);
        }

        /// <summary>
        /// Type is chosen from the runtime type's full name. uint is stored as Int32, and any other
        /// unlisted type gives Null, which AddSetting rejects. Fixed-size values take 24 bytes,
        /// byte arrays 24 plus their length, and strings 24 plus two bytes per character and
        /// terminator.
        /// </summary>
        private int GetxSettingsize(Object Data, ref DataTypes Type)
        {
            switch (Data.GetType().ToString().ToLower())
            {
                case "system.single":
                    {
                        Type = DataTypes.Float;
                        return 24;
                    }
                case "system.double":
                    {
                        Type = DataTypes.Double;
                        return 24;
                    }
                case "system.int32":
                    {
                        Type = DataTypes.Int32;
                        return 24;
                    }
                case "system.uint32":
                    {
                        Type = DataTypes.Int32;
                        return 24;
                    }
                case "system.int64":
                    {
                        Type = DataTypes.Int64;
                        return 24;
                    }
                case "system.datetime":
                    {
                        Type = DataTypes.DateTime;
                        return 24;
                    }
                case "system.byte[]":
                    {
                        Type = DataTypes.Binary;
                        return 24 + ((byte[])Data).Length;
                    }
                case "system.string":
                    {
                        Type = DataTypes.String;
                        return 24 + (((Convert.ToString(Data)).Length + 1) * 2);
                    }
                default:
                    {
                        Type = DataTypes.Null;
                        return 24;
                    }
            }
        }

        /// <summary>
        /// Updates the total GS earnde counter. Used to make sure you have the right value
        /// </summary>
        /// <returns>Whether or not the action was successful</returns>
        public bool UpdateGS()
        {
            return SetTotalGS(TotalUnlockedGS()) && SetTotalAchieved(TotalUnlockedAchievements());
        }

        #region Sync Stuff
        /// <summary>
        /// Used to update an xdbf Setting or Achievement's sync type
        /// </summary>
        /// <param name="NS">The namespace</param>
        /// <param name="ID">The entry ID</param>
        /// <param name="xType">The sync type</param>
        /// <returns>Whether or not the action was successful</returns>
        public bool UpdateSync(ushort NS, long ID, SyncType xType) //NS = Setting || Achievement
        {
            if (xType == SyncType.None) return true;
            SyncList.Vars xVar;
            int synclistdex = -1;
            int syncdatadex = -1;
            for (int i = 0; i <= Synclist.Count - 1; i++)
            {
                if (Synclist[i]._Namespace == NS)
                {
                    synclistdex = i;
                    break;
                }
            }
            for (int i = 0; i <= SyncDataList.Count - 1; i++)
            {
                if (SyncDataList[i]._Namespace == NS)
                {
                    syncdatadex = i;
                    break;
                }
            }
            if (synclistdex == -1 || syncdatadex == -1)
            {
                SyncList NewSyncList = null;
                SyncData NewSyncData = null;
                if (synclistdex == -1)
                {
                    int Size = 0;
                    // A new settings sync list starts as one 16-byte record. An achievement list
                    // gets one 16-byte record per achievement.
                    if (NS != (ushort)NameSpaces.Achievement)
                    {
                        Size = 16;
                    }
                    else
                    {
                        Size = 16 * xAchievements.Count;
                    }
                    int offset = AllocateData(Size);
                    if (offset == -1) return false;

                    // The list's bytes are taken now, so the sync data cannot be given the same offset.
                    IO.Position = offset + HeaderSize;
                    IO.WriteBytes(new byte[Size]);
                    NewSyncList = new SyncList(new List<SyncList.Vars>(), new Entry(NS, (ulong)IDs.SyncList, (uint)offset, (uint)Size, this));
                    if (NS == (ushort)NameSpaces.Achievement)
                    {
                        // Existing achievements get sync IDs 1..n, and the new sync data's
                        // NextSyncID becomes n + 1. With 3 achievements the list is 48 bytes with
                        // IDs 1, 2, 3, and the next ID is 4.
                        for (int i = 0; i <= xAchievements.Count - 1; i++)
                        {
                            xVar._EntryID = (int)xAchievements[i].ID;
                            xVar._SyncID = (i + 1);
                            NewSyncList.XSyncList.Add(xVar);
                        }
                    }
                }
                if (syncdatadex == -1)
                {
                    int offset = AllocateData(24);
                    if (offset == -1) return false;

                    NewSyncData = new SyncData(1, 0, 0, new Entry(NS, (ulong)IDs.SyncData, (uint)offset, 24, this));
                    if (NS == (ushort)NameSpaces.Achievement)
                    {
                        NewSyncData.LastSyncID = 0;
                        NewSyncData.NextSyncID = Convert.ToUInt64(xAchievements.Count + 1);
                    }
                }
                if (NewSyncList != null)
                {
                    // Lists are kept in namespace order, so the index is looked up again after
                    // sorting.
                    Synclist.Add(NewSyncList); Synclist.Sort(sortns);
                    synclistdex = Synclist.IndexOf(NewSyncList);
                }
                if (NewSyncData != null)
                {
                    SyncDataList.Add(NewSyncData); SyncDataList.Sort(sortns);
                    syncdatadex = SyncDataList.IndexOf(NewSyncData);
                }

            }

            ulong syncID = SyncDataList[syncdatadex].NextSyncID;

            // Any earlier record for this entry is removed, so the entry appears once with its new
            // sync ID.
            for (int i = 0; i <= Synclist[synclistdex].XSyncList.Count - 1; i++)
            {
                if (Synclist[synclistdex].XSyncList[i]._EntryID == ID)
                {
                    Synclist[synclistdex].XSyncList.RemoveAt(i);
                }
            }
            if (xType == SyncType.Server)
            {
                // The record takes the next sync ID, and the next one after it is stored.
                xVar._EntryID = (int)ID;
                xVar._SyncID = (int)syncID;
                syncID++;
                Synclist[synclistdex].XSyncList.Add(xVar);
            }
            else
            {
                xVar._EntryID = (int)ID;
                // Non-server sync types are recorded with sync ID 0 and do not use up a sync ID.
                xVar._SyncID = 0;
                Synclist[synclistdex].XSyncList.Add(xVar);
            }
            // NextSyncID is stored only after the list itself has been written.
            if (Synclist[synclistdex].Update())
            {
                SyncDataList[syncdatadex].NextSyncID = syncID;
                return SyncDataList[syncdatadex].Update();
            }
            return false;
        }
        #endregion
        #region Updating the GPD
        /// <summary>
        /// Updates the GPD (does not do a check to see if we are in erase mode)
        /// </summary>
        /// <param name="EraseMode">Whether or not we are in erase(have to specify this as it is a self-made option), this has cost me sanity.</param>
        /// <returns>Whether or not the action was successful</returns>
        public bool UpdateXDBF(bool EraseMode)
        {
            try
            {
                // Only the header and the two tables are rewritten from the in-memory lists;
                // callers write the entry data before this runs. Zero-length entries and entries
                // of namespaces not handled in ReadNameSpace are not in these lists, so they drop
                // out of the table here.
                List<Entry> currentEntry = GetEntries(EraseMode);
                IO.Position = 0;
                IO.WriteUInt32(0x58444246);
                IO.WriteUInt32(this.Headers.Version);
                IO.WriteUInt32(this.Headers.EntryTableLength);
                Headers._Info.EntryCount = (uint)currentEntry.Count;
                IO.WriteUInt32((uint)currentEntry.Count);
                IO.WriteUInt32(this.Headers.FreeSpaceTableLength);
                Headers._Info.FreespaceTableEntryCount = (uint)(xFreeSpaceEntries.Count + 1); //the +1 is the first free space entry we are not going to write to our table
                IO.WriteUInt32(Headers._Info.FreespaceTableEntryCount);

                foreach (Entry Entry in currentEntry) //write entries
                {
                    IO.WriteUInt16(Entry._Namespace);
                    IO.WriteUInt64(Entry._ID);
                    IO.WriteUInt32(Entry._Offset);
                    IO.WriteUInt32(Entry._Length);
                }

                // Unused entry slots are zeroed so that stale records from an earlier, longer
                // table are not left behind. If the lists hold more entries than EntryTableLength,
                // the array size is negative, the allocation throws and the method returns false.
                IO.WriteBytes(new byte[18 * (EntryTableLength - currentEntry.Count)]); //Clear out the left-over entry space
                

                foreach (FreeSpaceEntry xEntry in xFreeSpaceEntries)
                {
                    if (xEntry.Length != 0)
                    {
                        IO.WriteUInt32(xEntry._offset);
                        IO.WriteUInt32(xEntry._Length);
                    }
                }

                // The last free-space record covers everything from the end of the data onward.
                // Its offset is the current data length and its second field is UInt32.MaxValue
                // minus that length. For 0x2000 bytes of data this writes 0x2000 and 0xFFFFDFFF,
                // which reads back as the int -8193.
                uint total = (uint)(IO.Length - HeaderSize);

                _FreespaceInfo.TotalLength = total;
                _FreespaceInfo.NegativeTotalLength = (int)(UInt32.MaxValue - total);

                IO.WriteUInt32(total);
                IO.WriteInt32((int)(System.UInt32.MaxValue - total));

                IO.WriteBytes(new byte[8 * (FreespaceTableLength - (xFreeSpaceEntries.Count + 1))]); //Clear out the left-over space
                IO.Flush();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Updates the GPD
        /// </summary>
        /// <returns>Whether or not the action was successful</returns>
        public bool UpdateXDBF()
        {
            return UpdateXDBF(IsErase);
        }
        #endregion
        #endregion
        #region Closing, clearing, and disposing

        private void Clear()
        {
            xFreeSpaceEntries.Clear();
            Synclist.Clear();
            SyncDataList.Clear();
            xAchievements.Clear();
            GPDStorage.Clear();
            xStrings.Clear();
            xSettings.Clear();
            ImageList.Clear();
            xavatarAwards.Clear();
        }

        /// <summary>
        /// Disposes of the GPD class
        /// </summary>
        public void Dispose()
        {
            // Only clears the lists and leaves the stream open; Close is the call that releases
            // it.
            Clear();
            GC.Collect(GC.GetGeneration(this), GCCollectionMode.Default);
        }


        #endregion
        #region Achievements Stuff
        /// <summary>
        /// Returns the total GS unlocked
        /// </summary>
        /// <returns>The gamerscore</returns>
        public uint TotalUnlockedGS()
        {
            uint len = 0;
            foreach (Achievement A in Achievements)
            {
                // An achievement counts once whether it was unlocked offline, online or both.
                if (A.UnlockedOffline || A.UnlockedOnline) len += (uint)A.GamerScore;
            }
            return len;
        }

        /// <summary>
        /// Gets the total GamerScore available
        /// </summary>
        /// <returns>The GS</returns>
        public uint TotalGS()
        {
            uint len = 0;
            foreach (Achievement A in Achievements)
            {
                len += (uint)A.GamerScore;
            }
            return len;
        }

        /// <summary>
        /// Returns the total unlocked achievements
        /// </summary>
        /// <returns>The total unlocked achievements</returns>
        public uint TotalUnlockedAchievements()
        {
            uint len = 0;
            foreach (Achievement A in Achievements)
            {
                if (A.UnlockedOffline || A.UnlockedOnline) len += 1;
            }
            return len;
        }
        #endregion

        #region Getter&Setters
        public int HeaderSize
        {
            // Size of everything before the entry data. It is the 24-byte fixed header, plus 18
            // bytes per entry-table slot and 8 bytes per free-space slot, counted whether or not
            // the slots are filled. Entry offsets are relative to this point. With 512 entry slots
            // and 512 free-space slots, the data starts at 512*18 + 512*8 + 24 = 13336.
            get { return (int)(Headers._Info.EntryTableLength * 18) + (int)(Headers._Info.FreeSpaceTableLength * 8) + 24; }
        }
 
        /// <summary>
        /// Gets all the achievements in the GPD
        /// </summary>
        public Achievement[] Achievements
        {
            get { return xAchievements.ToArray(); }
        }

        /// <summary>
        /// Gets all the avatar awards in the GPD
        /// </summary>
        public AvatarAward[] AvatarAwards
        {
            get { return xavatarAwards.ToArray(); }
        }

        /// <summary>
        /// Gets all the free space entries in the GPD
        /// </summary>
        public FreeSpaceEntry[] FreeSpaceEntries
        {
            get { return xFreeSpaceEntries.ToArray(); }
        }

        /// <summary>
        /// Gets all the images in the GPD
        /// </summary>
        public ImageEntry[] Images
        {
            get { return ImageList.ToArray(); }
        }

        /// <summary>
        /// Gets all the settings in the GPD
        /// </summary>
        public SettingEntry[] Settings
        {
            get { return xSettings.ToArray(); }
        }

        /// <summary>
        /// Gets all the strings in the GPD
        /// </summary>
        public Strings[] Strings
        {
            get { return xStrings.ToArray(); }
        }

        /// <summary>
        /// Gets all the SyncDatas
        /// </summary>
        public SyncData[] SyncData
        {
            get { return SyncDataList.ToArray(); }
        }

        /// <summary>
        /// Gets all the SyncLists
        /// </summary>
        public SyncList[] xSyncList
        {
            get { return Synclist.ToArray(); }
        }

        /// <summary>
        /// Returns the GPD version
        /// </summary>
        public UInt32 Version {
            get { return Headers.Version; }
        }

        /// <summary>
        /// Gets the gpd entry table length
        /// </summary>
        public UInt32 EntryTableLength
        {
            get { return Headers.EntryTableLength; }
        }
        /// <summary>
        /// Gets the gpd entry count
        /// </summary>
        public UInt32 EntryCount
        {
            get { return Headers.EntryCount; }
        }
        /// <summary>
        /// Gets the gpd freespace table length
        /// </summary>
        public UInt32 FreespaceTableLength
        {
            get { return Headers.FreeSpaceTableLength; }
        }
        /// <summary>
        /// Gets the gpd free space entry count
        /// </summary>
        public UInt32 FreeSpaceEntryCount
        {
            get { return Headers.FreespaceTableEntryCount; }
        }

        /// <summary>
        /// Gets the gpd's stream type
        /// </summary>
        public StreamType CurrentStreamType
        {
            get { return XStreamType; }
        }

        public StreamType XStreamType;
        /// <summary>
        /// Gets the gpd's titleID
        /// </summary>
        public UInt32 TitleID
        {
            get { return xTitleID; }
        }
        public UInt32 xTitleID;

        /// <summary>
        /// Gets the interal RWStream of the GPD
        /// </summary>
        public RWStream Stream
        {
            get { return IO; }
        }
        #endregion

    }
}
