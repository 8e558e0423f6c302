/*
 * Turns the raw text of a directory listing into RemoteFile entries for one path. The constructor
 * removes carriage returns, splits the text into lines and picks one listing style for the whole
 * text. It then builds a RemoteFile from each line it keeps, passing that same style.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rennetix.FTP
{
    public class RemoteDirectory
    {
        string _path;
        List<RemoteFile> _content = new List<RemoteFile>();

        public RemoteDirectory(string connectionstring, string path)
        {
            _path = path;

            //detect the format of the listing data and then create the 
            //RemoteFile object accordingly
            string[] recordList = connectionstring.Replace("\r", "").Split('\n');
            // The style is decided once, from the first line that looks like either format.
            EnumListingStyle style = GetDirectoryListingStyle(recordList);
            foreach (string line in recordList)
            {
                if (!(string.IsNullOrEmpty(line) || line == " "))
                {
                    // Any line containing ".." is dropped, so a name like "a..b.txt" is skipped as
                    // well as parent entries.
                    if (!line.Contains("..") && !line.ToLower().StartsWith("total "))
                        _content.Add(new RemoteFile(line, path, style));
                }
            }
        
        }

        /// Detect the format of the record passed.
        public EnumListingStyle GetDirectoryListingStyle(string[] recordList)
        {
            // try to match the record to the known styles
            foreach (string s in recordList)
            {
                // Each pattern is as long as its substring, so the whole prefix must match, e.g.
                // "drwxr-xr-x" or "01-15-20".
                if (s.Length > 10 && System.Text.RegularExpressions.Regex.IsMatch(s.Substring(0, 10), "(-|d)(-|r)(-|w)(-|x)(-|r)(-|w)(-|x)(-|r)(-|w)(-|x)"))
                {
                    return EnumListingStyle.UnixStyle;
                }
                else if (s.Length > 8 && System.Text.RegularExpressions.Regex.IsMatch(s.Substring(0, 8), "[0-9][0-9]-[0-9][0-9]-[0-9][0-9]"))
                {
                    return EnumListingStyle.WindowsStyle;
                }
            }
            // This is also the result for empty input.
            return EnumListingStyle.Unknown;
        }
        public List<RemoteFile> Content
        {
            get
            {
                return _content;
            }
        }
        public string Path
        {
            get
            {
                return _path;
            }
        }

    }
}
