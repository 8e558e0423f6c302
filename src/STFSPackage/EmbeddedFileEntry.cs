/*
 * Represents one entry of an STFS package's file table. An entry is parsed from its raw record,
 * copied from another entry, or built new for a file or folder. The flag byte packs the folder
 * bit, an unknown bit and the name length, and NameLength alone decides IsDeleted: a length of
 * zero marks a deleted or unreadable entry. Parsing looks up the parent folder in the package's
 * FolderDirectory and asks the package for the file's block chain to compute the data offset of
 * its first block.
 */
using System;
using System.Text;
using Rennetix.Functions;
using Rennetix.IOPackage;

namespace Rennetix.STFSPackage
{
    public class EmbeddedFileEntry
    {
        private readonly uint _amountOfDataBlocks;
        private readonly ushort _parentEntryId = 0xFFFF;
        private readonly int _created;
        private readonly Stfs _currentStfs;
        private readonly string _embeddedFileDataOffset;
        private readonly long _embeddedFileInfoOffset;
        private readonly ushort _entryId;
        private readonly int _itAccessed;
        private readonly string _name;
        private readonly FolderEntries _parentFolder;
        private readonly int _sizeOfFileInByte;
        private readonly long _sizeOfFileOffset;
        private byte _flag;

        /// <summary>
        /// Copies every field, then rebuilds the flag from the source's folder and unknown bits and
        /// the copied name's length, replacing the flag copied just above.
        /// </summary>
        internal EmbeddedFileEntry(EmbeddedFileEntry embeddedFileEntry)
        {
            _currentStfs = embeddedFileEntry.CurrentStfs;
            _name = embeddedFileEntry._name;
            _itAccessed = embeddedFileEntry._itAccessed;
            _created = embeddedFileEntry._created;
            _amountOfDataBlocks = embeddedFileEntry._amountOfDataBlocks;
            _embeddedFileInfoOffset = embeddedFileEntry._embeddedFileInfoOffset;
            _flag = embeddedFileEntry._flag;
            _entryId = embeddedFileEntry._entryId;
            _parentEntryId = embeddedFileEntry._parentEntryId;
            _parentFolder = embeddedFileEntry._parentFolder;
            _sizeOfFileOffset = embeddedFileEntry._sizeOfFileOffset;
            _sizeOfFileInByte = embeddedFileEntry._sizeOfFileInByte;
            StartingBlockNumberOfFile = embeddedFileEntry.StartingBlockNumberOfFile;
            _embeddedFileDataOffset = embeddedFileEntry._embeddedFileDataOffset;
            _flag =
                (byte)(((embeddedFileEntry.FolderFlag ? 0x1 : 0x0) << 7) |
                       ((embeddedFileEntry.UnknownFlag ? 0x1 : 0x0) << 6) |
                       _name.Length);
        }

        internal EmbeddedFileEntry(byte[] bufferOfEmbeddedFileInfo, long fileInfoOffset, ushort id, Stfs stfsPackage)
        {
            try
            {
                // The record holds a 40-byte name, then the flag byte at 0x28; the starting block,
                // parent id, size and two FAT timestamps follow from 0x2F.
                var currentReader = new RWStream(bufferOfEmbeddedFileInfo, true, true) { Position = 0x28 };
                _entryId = id;
                _currentStfs = stfsPackage;
                _flag = currentReader.ReadUInt8();
                // The low six bits can hold up to 63, but the name field is 40 bytes, so longer
                // lengths are clamped.
                if (NameLength > 40)
                    NameLength = 40;
                currentReader.Position = 0x00;
                BlockRecord[] currentBlockNumbers;
                // A zero length means a deleted slot; the remaining fields keep their defaults.
                if (NameLength == 0) return;
                _name = currentReader.ReadString(StringType.Ascii, NameLength);
                IsoFunctions.IsValidXboxName(_name);
                currentReader.Position = 0x2F;
                // Only the 24-bit starting block is little-endian; the parent id, size and
                // timestamps are read big-endian.
                currentReader.IsBigEndian = false;
                StartingBlockNumberOfFile = currentReader.ReadUInt24();
                currentReader.IsBigEndian = true;
                _parentEntryId = currentReader.ReadUInt16();
                // Defaults to a root placeholder with id 0xFFFF, replaced when a folder in the
                // package has the matching entry id.
                _parentFolder = new FolderEntries("Root", 0, 0xFFFF, 0xFFFF, stfsPackage);
                foreach (var currentFolder in stfsPackage.FolderDirectory)
                {
                    if (currentFolder.EntryId != _parentEntryId) continue;
                    _parentFolder = currentFolder;
                    break;
                }
                // Records where the size field sits in the package, e.g. fileInfoOffset 0x1000
                // plus position 0x34 gives 0x1034.
                _sizeOfFileOffset = fileInfoOffset + currentReader.Position;
                _sizeOfFileInByte = currentReader.ReadInt32();
                // Rounds up to 0x1000-byte blocks: 0x1000 bytes gives 1 block, 0x1001 gives 2; a
                // size of 0 also gives 1, since -1 / 0x1000 truncates to 0.
                _amountOfDataBlocks = (uint)(((_sizeOfFileInByte - 1) / 0x1000) + 1);
                _created = currentReader.ReadInt32();
                _itAccessed = currentReader.ReadInt32();
                _embeddedFileInfoOffset = fileInfoOffset;
                stfsPackage.GetBlocks(_amountOfDataBlocks, StartingBlockNumberOfFile, out currentBlockNumbers);
                // Stored as a hex string of the first block's offset: "0x" followed by uppercase
                // hex digits.
                _embeddedFileDataOffset = "0x" + stfsPackage.GenerateDataOffset(currentBlockNumbers[0].CurrentBlock).ToString("X");
                currentReader.Close(true);
            }
            catch (Exception)
            {
                // Any parse failure marks the entry deleted by zeroing the name length.
                NameLength = 0;
            }
        }

        internal EmbeddedFileEntry(string nameIn, int theSizeOfFileInByte, bool isFolder, ushort id,
            ushort thePathIndicator,
            Stfs stfsPackage)
        {
            _entryId = id;
            _currentStfs = stfsPackage;
            // The parent folder is left null when no folder in the package matches this id or the
            // package is null.
            _parentEntryId = thePathIndicator;
            if (stfsPackage != null)
                foreach (var currentFolder in stfsPackage.FolderDirectory)
                {
                    if (currentFolder.EntryId != _parentEntryId) continue;
                    _parentFolder = currentFolder;
                    break;
                }
            // Names longer than 40 characters are cut to 40 so the length fits the flag's low bits
            // and the record's name field.
            _name = nameIn.Length >= 40 ? nameIn.Substring(0, 40) : nameIn;
            _flag = (byte)(((isFolder ? 0x1 : 0x0) << 7) | (_name.Length));
            // Creation and access times both start as the current time in FAT integer form.
            _created = IsoFunctions.DateTimeToFatTimeInt(DateTime.Now);
            _itAccessed = _created;
            if (isFolder)
            {
                _sizeOfFileInByte = 0;
                StartingBlockNumberOfFile = 0;
                _amountOfDataBlocks = 0;
            }
            else
            {
                _sizeOfFileInByte = theSizeOfFileInByte;
                // A zero-size file keeps zero blocks, unlike the parsing constructor.
                if (_sizeOfFileInByte != 0)
                    _amountOfDataBlocks = (uint)(((_sizeOfFileInByte - 1) / 0x1000) + 1);
            }
        }

        public DateTime Accessed
        {
            get { return IsoFunctions.IntToFatTimeDateTime(_itAccessed); }
        }

        public DateTime Created
        {
            get { return IsoFunctions.IntToFatTimeDateTime(_created); }
        }

        public string DataOffset
        {
            get { return _embeddedFileDataOffset; }
        }

        public FolderEntries ParentFolder
        {
            get { return _parentFolder; }
        }

        public bool IsDeleted
        {
            get { return NameLength == 0; }
        }

        public string Name
        {
            get { return _name; }
        }

        public string Size
        {
            get { return IsoFunctions.GetSize(_sizeOfFileInByte); }
        }

        public long SizeOffset
        {
            get { return _sizeOfFileOffset; }
        }

        private ushort EntryId
        {
            get { return _entryId; }
        }

        private byte NameLength
        {
            get { return (byte)(_flag & 0x3F); }
            // Clamps to 40 and keeps the folder and unknown bits while replacing the low six bits.
            set
            {
                if (value < 0)
                    value = 0;
                else if (value > 40)
                    value = 40;
                _flag = (byte)(((FolderFlag ? 0x1 : 0x0) << 7) | ((UnknownFlag ? 0x1 : 0x0) << 6) | value);
            }
        }

        private bool UnknownFlag
        {
            get { return ((_flag >> 6) & 1) == 1; }
        }

        internal bool FolderFlag
        {
            get { return ((_flag >> 7) & 1) == 1; }
        }

        internal Stfs CurrentStfs
        {
            get { return _currentStfs; }
        }

        internal ushort ParentEntryId
        {
            get { return _parentEntryId; }
        }

        internal uint AmountOfDataBlocks
        {
            get { return _amountOfDataBlocks; }
        }

        internal int SizeOfFileInByte
        {
            get { return _sizeOfFileInByte; }
        }

        internal uint StartingBlockNumberOfFile { get; private set; }
    }
}
