using Rennetix.IOPackage;

namespace Rennetix.GPDPackage
{
    public class Strings : Entry
    {
        // Fields
        internal string _Value;
        public Strings(Entry entry) : base(entry)
        {

            _XIO.IO.Position = Offset;
            // The whole entry is read as UTF-16 and the trailing NUL padding is dropped.
            _Value = _XIO.IO.ReadString(StringType.Unicode, (int)entry.Length).Replace("\0", "");
        }
        public string Title
        {
            get
            {
                return _Value;
            }
            set
            {
                // Null or empty values are ignored and the old text is kept.
                if (!string.IsNullOrEmpty(value))
                    _Value = value;                  
            }
        }
        public bool Update()
        {
            try
            {
                long position = _XIO.IO.Position;
                _XIO.IO.Position = Offset;
                // Zero-fills the entire entry first, so a shorter new string leaves no old
                // characters and ends NUL-terminated.
                _XIO.IO.WriteBytes(new byte[(int)Length]);
                _XIO.IO.Position = Offset;
                // The length is fixed; no sync record or table rewrite is made here.
                _XIO.IO.WriteString(Title, StringType.Unicode, (Title.Replace("\0", "").Length));
                _XIO.IO.Flush();
                _XIO.IO.Position = position;

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }      
    }
}
