using System;
using System.IO;
using System.Globalization;

namespace Rennetix.FTP
{
    /// <summary>
    /// Объект представляющий файл/папку на FTP-сервере
    /// </summary>
    public class RemoteFile
    {
        private const string unixSymLinkPathSeparator = " -> ";
        /// <summary>
        /// Создание экземпляра класса на основе строки из сетевого потока
        /// </summary>
        /// <param name="item">Строка из сетевого потока с описанием файла/папки в требуемом формате</param>
        /// <param name="path">Путь к файлу/папки</param>
        /// <param name="style">Формат описания файла/папки в item</param>
        public RemoteFile(string item, string path, EnumListingStyle style)
        {
            switch (style)
            {
                case EnumListingStyle.UnixStyle:
                    unix(item, path);
                    break;
                case EnumListingStyle.WindowsStyle:
                    win(item, path);
                    break;
                // Any style other than Unix or Windows is parsed by ukn.
                default:
                    ukn(item, path);
                    break;
            }
        }

        private void unix(string item, string path)
        {
            string data = item.Trim();
            //File perms
            _flags = data.Substring(0, 9);
            //Is this a directory
            _isDirectory = (_flags[0] == 'd');
            _isSymLink = (_flags[0] == 'l');
            //Remove field
            data = data.Substring(11).Trim();
            //Get link count
            CutSubstringFromStringWithTrim(ref data, " ", 0);
            //Get Owner
            _owner = CutSubstringFromStringWithTrim(ref data, " ", 0);
            //Get Group
            _group = CutSubstringFromStringWithTrim(ref data, " ", 0);
            //Get size
            _size = ulong.Parse(CutSubstringFromStringWithTrim(ref data, " ", 0));
            //Get modified time
            string dateStr = CutSubstringFromStringWithTrim(ref data, " ", 8);
            String format;
            if (dateStr.IndexOf(':') < 0)
            {
                format = "MMM dd yyyy";
            }
            else
            {
                // A time shows no year, so ParseExact fills in the current year; a date that
                // lands in the future belongs to the year before.
                format = "MMM dd H:mm";
            }
            //correction for unix time like "Jul  3 11:09"
            if (dateStr[4] == ' ')
            {
                dateStr = string.Format("{0}0{1}", dateStr.Substring(0, 4), dateStr.Substring(5));
            }

            _date = DateTime.ParseExact(dateStr, format, CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.AllowWhiteSpaces);
            if (format == "MMM dd H:mm" && _date > DateTime.Now) _date = _date.AddYears(-1);
            //Get name
            if (_isSymLink && data.IndexOf(unixSymLinkPathSeparator) > 0)
            {
                _name = CutSubstringFromStringWithTrim(ref data, unixSymLinkPathSeparator, 0);
                _symLinkTargetPath = data;
            }
            else
            {
                _name = data;
            }

            //Полный путь к объекту
            _fullname = path + _name;
            _path = path;
            //узнаем расширение
            if (_name.Contains("."))
            {
                string[] r = _name.Split('.');
                _exstension = r[r.Length - 1];
            }
        }

        private void win(string item, string path)
        {
            string data = item.Trim();
            //Date
            string dateStr = data.Substring(0, 8);
            data = data.Substring(8, data.Length - 8).Trim();

            //Time
            string timeStr = data.Substring(0, 7);
            data = data.Substring(7, data.Length - 7).Trim();

            _date = DateTime.Parse(string.Format("{0} {1}", dateStr, timeStr), CultureInfo.GetCultureInfo("en-US"));

            // "<DIR>" marks a folder, and its size stays 0.
            if (data.Substring(0, 5) == "<DIR>")
            {
                _isDirectory = true;
                data = data.Substring(5, data.Length - 5).Trim();
            }
            else
            {
                _isDirectory = false;
                int pos = data.IndexOf(' ');
                _size = ulong.Parse(data.Substring(0, pos));
                // The name is everything after the first space following the size, so spaces
                // inside the name are kept.
                data = data.Substring(pos + 1);
            }
            //Name
            _name = data;
            //Полный путь к объекту
            _fullname = path + _name;
            _path = path;
            //узнаем расширение
            if (_name.Contains("."))
            {
                String[] r = _name.Split('.');
                _exstension = r[r.Length - 1];
            }
        }

        private void ukn(string item, string path)
        {
            // Splitting on a single space keeps empty entries for repeated spaces, so the fixed
            // indices below count them.
            string[] strs = item.Split(' ');
            if (strs.Length <= 2)
            {
                _name = strs[0];
                return;
            }
            // Lines of 3 to 14 pieces leave every field at its default.
            if (strs.Length < 15)
            {
                return;
            }
            _size = ulong.Parse(strs[10], System.Globalization.NumberStyles.Integer);
            String format;
            string dateStr = string.Format("{0} {1} {2}", strs[11], strs[12], strs[13]);
            if (dateStr.IndexOf(':') < 0)
            {
                format = "MMM dd yyyy";
            }
            else
            {
                format = "MMM dd H:mm";
            }
            if (dateStr[4] == ' ')
            {
                dateStr = string.Format("{0}0{1}", dateStr.Substring(0, 4), dateStr.Substring(5));
            }
            _date = DateTime.ParseExact(dateStr, format, CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.AllowWhiteSpaces);
            if (format == "MMM dd H:mm" && _date > DateTime.Now) _date = _date.AddYears(-1);
            // Name pieces are joined without spaces, so spaces in the name are lost.
            for (int i = 14; i <= strs.Length - 1; i++)
            {
                this._name = this._name + strs[i];
            }
            //Полный путь к объекту
            _fullname = string.Format("{0}/{1}", path, _name);
            _path = path;
            //узнаем расширение
            if (_name.Contains("."))
            {
                String[] r = _name.Split('.');
                _exstension = r[r.Length - 1];
            }
        }

        #region Utils
        /// <summary>
        /// Returns the text before the first str found at or after startIndex, then drops that text
        /// and the separator from s and trims the rest. If str is not found, IndexOf gives -1 and
        /// Substring throws.
        /// </summary>
        private string CutSubstringFromStringWithTrim(ref string s, string str, int startIndex)
        {
            int pos1 = s.IndexOf(str, startIndex);
            string retVal = s.Substring(0, pos1);
            s = s.Substring(pos1 + str.Length).Trim();
            return retVal;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Имя объекта
        /// </summary>
        public string Name { get { return _name; } }

        /// <summary>
        /// Путь к объекту
        /// </summary>
        public string Path { get { return _path; } }

        /// <summary>
        /// Расширение (последняя часть имени), для папки - null
        /// </summary>
        public string Exstention { get { return _exstension; } }

        /// <summary>
        /// Размер объекта
        /// </summary>
        public ulong Size { get { return _size; } }

        /// <summary>
        /// Дата/время модификации объекта
        /// </summary>
        public DateTime Modefied { get { return _date; } }

        /// <summary>
        /// Является ли экземпляр папкой
        /// </summary>
        public bool IsDirectory { get { return _isDirectory; } }

        /// <summary>
        /// Путь указываемый символической ссылкой
        /// </summary>
        public string SymLinkTargetPath { get { return _symLinkTargetPath; } }

        /// <summary>
        /// Права для объекта
        /// </summary>
        public string Flags { get { return _flags; } }

        /// <summary>
        /// Владелец
        /// </summary>
        public string Owner { get { return _owner; } }

        /// <summary>
        /// Группа
        /// </summary>
        public string Group { get { return _group; } }

        /// <summary>
        /// Является ли объект символической ссылкой
        /// </summary>
        public bool IsSymLink { get { return _isSymLink; } }

        /// <summary>
        /// Имя со всем путём
        /// </summary>
        public string FullName { get { return _fullname; } }
        #endregion

        #region Variables
        private string _flags;
        private string _owner;
        private string _group;
        private string _name;
        private string _exstension;
        private string _fullname;
        private string _path;
        private string _symLinkTargetPath;

        private bool _isDirectory;
        private bool _isSymLink;

        private ulong _size;
        private DateTime _date;
        #endregion
    }
}
