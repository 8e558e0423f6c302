using System;
using System.Drawing;
using System.IO;

namespace Rennetix.GPDPackage
{
    public class ImageEntry : Entry
    {
        // Methods
        public ImageEntry(Entry entry)
            : base(entry)
        {
        }

        /// <summary>
        /// Valid means the bytes fully decode as an image, at the cost of one full extraction.
        /// </summary>
        public bool Isvalid()
        {
            try
            {
                ExtractImage().Dispose();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Image ExtractImage()
        {
            // The stream is shared, so its position is saved and restored around the read.
            long position = _XIO.IO.Position;
            _XIO.IO.Position = Offset;
            byte[] buffer = _XIO.IO.ReadBytes((int)Length);
            _XIO.IO.Position = position;
            // The MemoryStream stays open because Image.FromStream needs its stream for the life
            // of the image.
            return Image.FromStream(new MemoryStream(buffer));
        }
    }

}
