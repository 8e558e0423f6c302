namespace Rennetix.STFSPackage
{
    #region imports

    using System;
    using System.Collections.Generic;

    using Rennetix.IOPackage;

    #endregion

    /// <summary>
    /// An STFS package (CON, LIVE or PIRS) opened for reading and writing: its header, its
    /// descriptor and the folders and files of its file table.
    /// </summary>
    public sealed class Stfs
    {
        #region Fields

        private readonly RWStream _mainIo;
        private readonly HeaderData _headerData;
        private readonly Descriptor _descriptor;
        private readonly List<FolderEntries> _folderDirectory = new List<FolderEntries>();
        private readonly List<Entries> _fileDirectory = new List<Entries>();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Opens the package and reads its header, descriptor and file table.
        /// </summary>
        /// <param name="path">Path of the package.</param>
        public Stfs(string path)
        {
            _mainIo = new RWStream(path, true);
            _headerData = new HeaderData(_mainIo);
            _descriptor = new Descriptor(_mainIo);
            ReadFileTable();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the bytes of a listed file, or null when they can't be read.
        /// </summary>
        public byte[] ExtractFile(Entries file)
        {
            return file.Extract();
        }

        /// <summary>
        /// Writes new data into a file's blocks, then its new size into its record, and reads the
        /// file table again. False, with the package unchanged, when the data needs more blocks
        /// than the file has.
        /// </summary>
        public bool ReplaceFile(Entries file, RWStream data)
        {
            if (!file.Replace(data))
            {
                return false;
            }

            _mainIo.Position = file.SizeOffset;
            _mainIo.WriteInt32((int) data.Length);
            _mainIo.Flush();
            ReadFileTable();
            return true;
        }

        public void Close()
        {
            _mainIo.Close();
        }

        /// <summary>
        /// Follows a chain of blocks through the level-0 hash entries, at most count blocks,
        /// stopping early at 0xFFFFFF.
        /// </summary>
        internal void GetBlocks(uint count, uint start, out BlockRecord[] blocks)
        {
            var chain = new List<BlockRecord>();
            uint block = start;
            while (chain.Count < count && block != 0xFFFFFF)
            {
                _mainIo.Position = GenerateHashEntryOffset(block, TreeLevel.L0) + 0x14;
                var record = new BlockRecord(_mainIo.ReadUInt32()) {CurrentBlock = block};
                chain.Add(record);
                block = record.NextBlock;
            }

            blocks = chain.ToArray();
        }

        internal long GenerateDataOffset(uint block)
        {
            return _descriptor.GenerateDataOffset(block);
        }

        /// <summary>
        /// Writes the stream's bytes, from its start, into the blocks in order, 0x1000 bytes each.
        /// </summary>
        internal bool WriteEmbeddedFile(ref RWStream data, BlockRecord[] blocks)
        {
            if (data.Length > blocks.Length * 0x1000L)
            {
                return false;
            }

            data.Position = 0;
            for (int i = 0; data.Position < data.Length; i++)
            {
                _mainIo.Position = GenerateDataOffset(blocks[i].CurrentBlock);
                _mainIo.WriteBytes(data.ReadBytes((int) Math.Min(0x1000, data.Length - data.Position)));
            }

            _mainIo.Flush();
            return true;
        }

        /// <summary>
        /// Offset of a block's 24-byte entry in the live copy of its hash table. With two tables
        /// per level the live copy is 0x1000 bytes further on when its index bit is 1: the top
        /// table's bit is in the descriptor, a lower table's in its entry in the level above.
        /// </summary>
        private long GenerateHashEntryOffset(uint block, TreeLevel level)
        {
            long offset = _descriptor.GenerateHashOffset(block, level);
            if (_descriptor.Type == StructureType.Type0)
            {
                return offset;
            }

            uint count = _descriptor.BlockCount;
            TreeLevel top = count <= 170 ? TreeLevel.L0 : count <= 28900 ? TreeLevel.L1 : TreeLevel.L2;
            if (level == top)
            {
                return offset + (_descriptor.BlockRecord.Index << 12);
            }

            _mainIo.Position = GenerateHashEntryOffset(block, level + 1) + 0x14;
            return offset + (new BlockRecord(_mainIo.ReadUInt32()).Index << 12);
        }

        /// <summary>
        /// Reads every used record (name length not 0) of the file table: the n-th record has entry
        /// ID n. Folders come before the files that name them as parent.
        /// </summary>
        private void ReadFileTable()
        {
            _folderDirectory.Clear();
            _fileDirectory.Clear();
            BlockRecord[] blocks;
            GetBlocks(_descriptor.FileTableBlockCount, _descriptor.FileTableBlock, out blocks);
            for (int block = 0; block < blocks.Length; block++)
            {
                long blockOffset = GenerateDataOffset(blocks[block].CurrentBlock);
                for (int record = 0; record < 64; record++)
                {
                    long recordOffset = blockOffset + record * 0x40;
                    _mainIo.Position = recordOffset;
                    var entry = new EmbeddedFileEntry(_mainIo.ReadBytes(0x40), recordOffset, (ushort) (block * 64 + record), this);
                    if (entry.IsDeleted)
                    {
                        continue;
                    }

                    if (entry.FolderFlag)
                    {
                        _folderDirectory.Add(new FolderEntries(entry));
                    }
                    else
                    {
                        _fileDirectory.Add(new Entries(entry));
                    }
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The open package.
        /// </summary>
        public RWStream MainIo
        {
            get { return _mainIo; }
        }

        public HeaderData HeaderData
        {
            get { return _headerData; }
        }

        public Descriptor Descriptor
        {
            get { return _descriptor; }
        }

        /// <summary>
        /// The package's folders.
        /// </summary>
        public List<FolderEntries> FolderDirectory
        {
            get { return _folderDirectory; }
        }

        /// <summary>
        /// The package's files.
        /// </summary>
        public List<Entries> FileDirectory
        {
            get { return _fileDirectory; }
        }

        #endregion
    }
}
