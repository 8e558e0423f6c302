/*
 * Provides two static file-system helpers: one copies a file to a sibling backup, the other
 * creates a folder under the current directory and reports success as a boolean.
 */
namespace Rennetix.IOPackage
{
    #region using

    using System;
    using System.IO;

    #endregion

    public class FileAndFolder
    {
        #region Methods

        public static void SimpleBackup(string path, bool overwrite = true)
        {
            try
            {
                // The backup name is the path plus ".bk", so "a.dat" becomes "a.dat.bk"; with
                // overwrite false, an existing backup is left as is.
                string tmp = path + ".bk";
                if (File.Exists(tmp))
                {
                    if (overwrite)
                    {
                        File.Delete(tmp);
                        File.Copy(path, tmp);
                    }
                }
                else
                    File.Copy(path, tmp);
            }

            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception with only the original message.
                throw new Exception(ex.Message);
            }
        }

        public static bool CreateDirectory(string directoryName)
        {
            try
            {
                // No separator is inserted, so directoryName must begin with one.
                string tmppath = Directory.GetCurrentDirectory() + directoryName;
                Directory.CreateDirectory(tmppath);
                return true;
            }
            catch (Exception)
            {
                // Any failure returns false rather than throwing.
                return false;
            }
        }

        #endregion
    }
}
