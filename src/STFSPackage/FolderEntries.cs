/*
 * A folder entry of an STFS package; both constructors only forward to EmbeddedFileEntry, the
 * second passing a fixed true.
 */
using System;

namespace Rennetix.STFSPackage
{
    public class FolderEntries : EmbeddedFileEntry
    {
        internal FolderEntries(EmbeddedFileEntry entry) : base(entry)
        {
        }

        internal FolderEntries(String inputName, int size, ushort id, ushort folderPathIndicator, Stfs stfsPackage)
            : base(inputName, size, true, id, folderPathIndicator, stfsPackage)
        {
        }
    }
}
