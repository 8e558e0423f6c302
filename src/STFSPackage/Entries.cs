/*
 * Reads a package entry's block list from its owning package when needed and uses it to copy the
 * entry's data out or to write new data over it. Extract runs EmbeddedDataExtraction into a
 * temporary stream and returns the bytes. Replace trims the block list to the size of the new data
 * and passes it to the package writer. The list is cached in _blocks, and each operation drops it
 * when done, so the next call reads it again.
 */
using System.Collections.Generic;
using Rennetix.Functions;
using Rennetix.IOPackage;

namespace Rennetix.STFSPackage
{
    public class Entries : EmbeddedFileEntry
    {
        /// <summary>
        /// Block records for this entry, filled by ReadBlocks from the owning package; null means
        /// the list has not been loaded or has been dropped.
        /// </summary>
        private BlockRecord[] _blocks;

        internal Entries(EmbeddedFileEntry entry) : base(entry)
        {
        }

        /// <summary>
        /// Counts as open only when a non-empty block list is loaded, so an entry whose list came
        /// back empty is never treated as loaded.
        /// </summary>
        private bool Opened
        {
            get { return _blocks != null && _blocks.Length > 0; }
        }

        private bool ClearBlocks()
        {
            try
            {
                _blocks = null;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the entry into a temporary stream, rewinds it and reads the whole length back as
        /// a byte array; returns null if extraction reports failure or anything throws, and closes
        /// the stream on every path.
        /// </summary>
        internal byte[] Extract()
        {
            var outStream = new RWStream(true);
            try
            {
                bool state = EmbeddedDataExtraction(outStream);
                var buffer = new byte[outStream.Length];
                if (state)
                {
                    outStream.Position = 0;
                    buffer = outStream.ReadBytes(buffer.Length);
                    outStream.Close(true);
                    return buffer;
                }
                outStream.Close(true);
                return null;
            }
            catch
            {
                outStream.Close(true);
                return null;
            }
        }

        /// <summary>
        /// Rejects a stream that is not accessed or whose length does not fit in 32 bits. On
        /// success or failure the cached block list is dropped afterwards.
        /// </summary>
        internal bool Replace(RWStream temporaryIo)
        {
            temporaryIo.IsBigEndian = true;
            if (!Opened)
                ReadBlocks();
            if (!temporaryIo.Accessed || temporaryIo.Length > 0xFFFFFFFF)
                return false;
            try
            {
                // Number of blocks the new data needs; the loop below cuts the existing list down
                // to at most this many.
                uint newBlockCount = IsoFunctions.BlockCountFile(temporaryIo);

                var keptBlocks = new List<BlockRecord>(_blocks);
                // Removing at i and then decrementing keeps i on the same index, so every record
                // from newBlockCount onward is dropped. With 5 existing blocks and 3 needed,
                // keptBlocks keeps 3. If more are needed than exist, nothing is dropped.
                for (uint i = newBlockCount; i < keptBlocks.Count; i++)
                {
                    keptBlocks.RemoveAt((int) i--);
                }

                bool success = CurrentStfs.WriteEmbeddedFile(ref temporaryIo, keptBlocks.ToArray());
                // The non-short-circuit & makes ClearBlocks run even when the write fails.
                return success & ClearBlocks();
            }
            catch
            {
                ClearBlocks();
                return false;
            }
        }

        /// <summary>
        /// Asks the package for AmountOfDataBlocks records starting at the entry's first block. A
        /// shorter list is discarded, so the result is true only when the full list is loaded.
        /// </summary>
        private bool ReadBlocks()
        {
            try
            {
                CurrentStfs.GetBlocks(AmountOfDataBlocks, StartingBlockNumberOfFile, out _blocks);
                if (_blocks.Length < AmountOfDataBlocks)
                    ClearBlocks();
                return Opened;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Each block is read from the offset the package computes for it. Every block but the last
        /// gives 4096 bytes, and the last gives ((size-1)%4096)+1 bytes: 5000 bytes gives 904, and
        /// 8192 gives a full 4096 rather than 0.
        /// </summary>
        private bool EmbeddedDataExtraction(RWStream input)
        {
            try
            {
                if (!Opened && !ReadBlocks())
                    return false;
                input.Position = 0;
                for (uint block = 0; block < AmountOfDataBlocks; block++)
                {
                    CurrentStfs.MainIo.Position = CurrentStfs.GenerateDataOffset(_blocks[block].CurrentBlock);
                    input.WriteBytes(block < (AmountOfDataBlocks - 1)
                        ? CurrentStfs.MainIo.ReadBytes(4096)
                        : CurrentStfs.MainIo.ReadBytes(((SizeOfFileInByte - 1)%4096) + 1));
                }
                input.Flush();
                // The block list is dropped after a successful copy too, so a later call reads it
                // again.
                ClearBlocks();
                return true;
            }
            catch
            {
                ClearBlocks();
                return false;
            }
        }
    }
}
