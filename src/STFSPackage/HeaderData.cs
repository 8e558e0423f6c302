/*
 * Parses a package header from a stream at fixed offsets and writes the same fields back to the
 * same offsets. The constructor checks the leading magic against SignatureType. It then reads
 * license records, content metadata, 18 display names and 18 descriptions, publisher and title
 * names, and two images. Properties expose some fields as hex strings or Images. They cut text to
 * 0x80 characters and ignore images over 0x4000 bytes, so Write can always pad each image area out
 * to 0x4000. DisplayName and Description use the slot chosen by Language, which is slot 0 until
 * Language is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using Rennetix.Functions;
using Rennetix.IOPackage;

namespace Rennetix.STFSPackage
{
    public sealed class HeaderData
    {
        private readonly ContentType _contentType = ContentType.SavedGame;
        
        private readonly uint _baseVersion;
        
        private readonly uint _metaDataVersion = 2;
        private readonly uint _titleID = 0xFFFE07D1;
        private readonly long _dataFileCombinedSize;
        private readonly uint _dataFileCount;
        private readonly byte _discInSet;
        private readonly byte _discNumber;
        private readonly ushort _episodeNumber;
        private readonly byte _executableType;
        /// <summary>
        /// Filled with 16 records in stream order; Write emits them back in the same order, each 16
        /// bytes (8 + 4 + 4).
        /// </summary>
        private readonly List<License> _licenseEntry = new List<License>(15);
        private readonly SignatureType _magicType;
        private readonly uint _mediaID;
        private readonly byte _platform;
        private readonly long _reserved;
        private readonly uint _saveGameID;
        private readonly byte[] _seasonID;
        private readonly ushort _seasonNumber;
        private readonly byte[] _seriesID;
        private readonly byte _transferFlag;
        private readonly uint _version;
        /// <summary>
        /// One slot per language index, 18 in all, read back to back in the header.
        /// </summary>
        private readonly string[] _displayDescriptions = new string[18];
        private readonly string[] _displayName = new string[18];
        private byte[] _contentImage;
        private long _contentSize;
        private byte[] _deviceID = new byte[20];
        private LanguagesType _language;
        private byte[] _packageImage;
        private long _profileID;
        private string _publisherName;
        private byte[] _saveConsoleID;
        private string _titleName;

        internal HeaderData(RWStream stream)
        {
            try
            {
                stream.Position = 0;
                uint x = stream.ReadUInt32();
                if (Enum.IsDefined(typeof (SignatureType), x))
                {
                    _magicType = (SignatureType) x;
                }
                else
                {
                    // Unknown magic values stop parsing here; the message shows the value in hex.
                    throw new Exception("Invalid Package - #Magic: " + x.ToString("X4"));
                }

                // 16 records of 16 bytes each cover 0x22C up to 0x32C.
                stream.Position = 0x22C;
                for (byte i = 0; i < 0x10; i++)
                {
                    _licenseEntry.Add(new License(stream.ReadInt64(), stream.ReadInt32(), stream.ReadInt32()));
                }

                // Read in sequence from 0x344; Write must keep this exact field order and widths,
                // or values land in the wrong bytes.
                stream.Position = 0x344;
                _contentType = (ContentType) stream.ReadUInt32();
                _metaDataVersion = stream.ReadUInt32();
                _contentSize = stream.ReadInt64();
                _mediaID = stream.ReadUInt32();
                _version = stream.ReadUInt32();
                _baseVersion = stream.ReadUInt32();
                _titleID = stream.ReadUInt32();
                _platform = stream.ReadUInt8();
                _executableType = stream.ReadUInt8();
                _discNumber = stream.ReadUInt8();
                _discInSet = stream.ReadUInt8();
                _saveGameID = stream.ReadUInt32();
                _saveConsoleID = stream.ReadBytes(0x05);
                _profileID = stream.ReadInt64();

                stream.Position = 0x39D;
                _dataFileCount = stream.ReadUInt32();
                _dataFileCombinedSize = stream.ReadInt64();
                _reserved = stream.ReadInt64();
                _seriesID = stream.ReadBytes(0x10);
                _seasonID = stream.ReadBytes(0x10);
                _seasonNumber = stream.ReadUInt16();
                _episodeNumber = stream.ReadUInt16();
                // Skips 0x28 bytes between the episode number and the device ID; Write skips the
                // same gap, leaving those bytes as they already are in the target stream.
                stream.Position += 0x28;
                _deviceID = stream.ReadBytes(0x14);
                // Each string is read as 0x80 bytes of Unicode with NUL characters removed; names,
                // descriptions, publisher and title follow each other with no gaps.
                for (byte i = 0; i < _displayName.Length; i++)
                {
                    _displayName[i] = stream.ReadString(StringType.Unicode, 0x80).Replace("\0", "");
                }
                for (byte i = 0; i < _displayDescriptions.Length; i++)
                {
                    _displayDescriptions[i] = stream.ReadString(StringType.Unicode, 0x80).Replace("\0", "");
                }
                _publisherName = stream.ReadString(StringType.Unicode, 0x80).Replace("\0", "");
                _titleName = stream.ReadString(StringType.Unicode, 0x80).Replace("\0", "");

                // The transfer flag at 0x1711 is followed by the package image size at 0x1712 and
                // the content image size at 0x1716. The two image areas start at 0x171A and
                // 0x571A, each 0x4000 bytes long.
                stream.Position = 0x1711;
                _transferFlag = stream.ReadUInt8();
                int size = stream.ReadInt32();
                stream.Position = 0x171A;
                // Stored sizes above 0x4000 are capped, so a stored 0x5000 reads only 0x4000 bytes
                // and cannot run into the next area.
                _packageImage = stream.ReadBytes((size < 0x4000) ? size : 0x4000);

                stream.Position = 0x1716;
                size = stream.ReadInt32();
                stream.Position = 0x571A;
                _contentImage = stream.ReadBytes((size < 0x4000) ? size : 0x4000);
            }
            catch (Exception e)
            {
                // Any failure surfaces as a plain Exception carrying only the original message.
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Writes every field back at the offsets the constructor read them from; returns false if
        /// anything throws.
        /// </summary>
        public bool Write(ref RWStream stream)
        {
            try
            {
                stream.Position = 0;
                stream.WriteUInt32((uint) _magicType);
                if (stream == null || !stream.Accessed)
                    return false;
                stream.Position = 0x22C;
                foreach (License t in _licenseEntry)
                {
                    stream.WriteInt64(t.LicenseID);
                    stream.WriteInt32(t.LicenseBits);
                    stream.WriteInt32(t.LicenseFlags);
                }
                stream.Position = 0x344;
                stream.WriteUInt32((uint) _contentType);
                stream.WriteUInt32(_metaDataVersion);
                stream.WriteInt64(_contentSize);
                stream.WriteUInt32(_mediaID);
                stream.WriteUInt32(_version);
                stream.WriteUInt32(_baseVersion);
                stream.WriteUInt32(_titleID);
                stream.WriteUInt8(_platform);
                stream.WriteUInt8(_executableType);
                stream.WriteUInt8(_discNumber);
                stream.WriteUInt8(_discInSet);
                stream.WriteUInt32(_saveGameID);
                stream.WriteBytes(_saveConsoleID);
                stream.WriteInt64(_profileID);

                stream.Position = 0x39D;
                stream.WriteUInt32(_dataFileCount);
                stream.WriteInt64(_dataFileCombinedSize);
                stream.WriteInt64(_reserved);
                stream.WriteBytes(_seriesID);
                stream.WriteBytes(_seasonID);
                stream.WriteUInt16(_seasonNumber);
                stream.WriteUInt16(_episodeNumber);
                stream.Position += 0x28;
                stream.WriteBytes(_deviceID);
                for (int i = 0; i < _displayName.Length; i++)
                {
                    stream.WriteString(_displayName[i], StringType.Unicode, 0x40);
                }
                for (int i = 0; i < _displayDescriptions.Length; i++)
                {
                    stream.WriteString(_displayDescriptions[i], StringType.Unicode, 0x40);
                }
                stream.WriteString(_publisherName, StringType.Unicode, 0x40);
                stream.WriteString(_titleName, StringType.Unicode, 0x40);

                stream.Position = 0x1711;
                stream.WriteUInt8(_transferFlag);
                // The size field is taken from the current array, so the header and the image
                // bytes agree after an image is replaced.
                stream.WriteInt32(_packageImage.Length);
                stream.Position = 0x171A;
                stream.WriteBytes(_packageImage);
                // Zero-pads the image area to 0x4000 bytes. The padding length cannot go negative
                // because the constructor and the setters keep images at 0x4000 bytes or less.
                stream.WriteBytes(new byte[0x4000 - _packageImage.Length]);

                stream.Position = 0x1716;
                stream.WriteInt32(_contentImage.Length);
                stream.Position = 0x571A;
                stream.WriteBytes(_contentImage);
                stream.WriteBytes(new byte[0x4000 - _contentImage.Length]);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The getter decodes the stored bytes. The setter encodes the image as PNG and keeps the
        /// old bytes unchanged if the result exceeds 0x4000.
        /// </summary>
        public Image ContentImage
        {
            get { return IsoFunctions.ImageFromByteArray(ContentImageByte); }
            set
            {
                byte[] buffer = IsoFunctions.ImageToByteArray(value, ImageFormat.Png);
                if (buffer.Length <= 0x4000)
                    _contentImage = buffer;
            }
        }

        public byte[] ContentImageByte
        {
            get { return _contentImage; }
            set
            {
                if (value.Length <= 0x4000)
                    _contentImage = value;
            }
        }

        public long ContentSize
        {
            get { return _contentSize; }
            set { _contentSize = value; }
        }

        public string ContentSizeOnDisk
        {
            get { return IsoFunctions.GetSize(_contentSize); }
        }

        /// <summary>
        /// Reads and writes the description slot picked by Language; values longer than 0x80
        /// characters are truncated.
        /// </summary>
        public string Description
        {
            get { return _displayDescriptions[(byte) _language]; }
            set
            {
                if (value.Length > 0x80)
                    value = value.Substring(0, 0x80);
                _displayDescriptions[(byte) _language] = value;
            }
        }

        /// <summary>
        /// Shown as hex text; the setter decodes the hex and passes the bytes to SetByteArray
        /// together with the existing 20-byte array.
        /// </summary>
        public string DeviceID
        {
            get { return IsoFunctions.ByteArrayToHexString(_deviceID); }
            set
            {
                byte[] buffer = IsoFunctions.HexToBytes(value);
                IsoFunctions.SetByteArray(ref _deviceID, buffer);
            }
        }

        public Image PackageImage
        {
            get { return IsoFunctions.ImageFromByteArray(PackageImageByte); }
            set
            {
                byte[] buffer = IsoFunctions.ImageToByteArray(value, ImageFormat.Png);
                if (buffer.Length <= 0x4000)
                    _packageImage = buffer;
            }
        }

        public byte[] PackageImageByte
        {
            get { return _packageImage; }
            set
            {
                if (value.Length <= 0x4000)
                    _packageImage = value;
            }
        }

        /// <summary>
        /// Shown as hex text of the 64-bit value; the setter decodes the hex and converts the bytes
        /// to an Int64.
        /// </summary>
        public string ProfileID
        {
            get { return IsoFunctions.LongToHexString(_profileID); }
            set
            {
                byte[] buffer = IsoFunctions.HexToBytes(value);
                _profileID = IsoFunctions.ByteArrayToInt64(buffer);
            }
        }

        public string TitleID
        {
            get { return IsoFunctions.LongToHexString(_titleID); }
        }

        public string PublisherName
        {
            get { return _publisherName; }
            set
            {
                if (value.Length > 0x80)
                    value = value.Substring(0, 0x80);
                _publisherName = value;
            }
        }

        /// <summary>
        /// Write-only selector of which of the 18 slots DisplayName and Description use. A value
        /// whose byte cast is 18 or more makes those properties throw IndexOutOfRangeException.
        /// </summary>
        public LanguagesType Language
        {
            set { _language = value; }
        }

        public string ConsoleID
        {
            // Hex text of the 5-byte console ID.
            get { return IsoFunctions.ByteArrayToHexString(_saveConsoleID); }
            set
            {
                // Ten hex digits make the 5-byte console ID; fewer are padded with leading zeros.
                // Anything longer is replaced by all FF bytes instead of being rejected.
                if (value.Length > 10)
                    _saveConsoleID = IsoFunctions.HexToBytes("FFFFFFFFFF");
                else
                    _saveConsoleID = IsoFunctions.HexToBytes(value.PadLeft(10, '0'));
            }
        }

        public SignatureType SignatureHeaderType
        {
            get { return _magicType; }
        }

        /// <summary>
        /// Same slot selection and 0x80-character limit as Description, applied to the display
        /// names.
        /// </summary>
        public string DisplayName
        {
            get { return _displayName[(byte) _language]; }
            set
            {
                if (value.Length > 0x80)
                    value = value.Substring(0, 0x80);
                _displayName[(byte) _language] = value;
            }
        }

        public string TitleName
        {
            get { return _titleName; }
            set
            {
                if (value.Length > 0x80)
                    value = value.Substring(0, 0x80);
                _titleName = value;
            }
        }

        public string MediaID
        {
            get { return IsoFunctions.LongToHexString(_mediaID); }
        }

        public ContentType ContentType
        {
            get { return _contentType; }
        }
    }
}
