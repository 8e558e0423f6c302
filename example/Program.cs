using System;
using System.IO;
using System.Text;
using Rennetix.Algorithms;
using Rennetix.Functions;
using Rennetix.GPDPackage;
using Rennetix.STFSPackage;

namespace Rennetix.Example
{
    /// <summary>
    /// Shows what the library reads from one file: a GPD's achievements or an STFS package's files,
    /// then the file's SHA-1 and CRC-32.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: Example.exe FILE");
                return 1;
            }

            byte[] data = File.ReadAllBytes(args[0]);
            // Math.Min keeps files under four bytes from throwing. The shorter string matches no
            // magic, so such a file goes to the "neither" branch.
            string magic = Encoding.ASCII.GetString(data, 0, Math.Min(4, data.Length));
            if (magic == "XDBF")
            {
                var gpd = new GPD(args[0], 0);
                Console.WriteLine("GPD: " + gpd.GetStringByID(IDs.TitleInformation));
                foreach (Achievement achievement in gpd.Achievements)
                {
                    Console.WriteLine("  Achievement {0}: {1} G, {2}", achievement.ID, achievement.GamerScore,
                        achievement.UnlockedOffline || achievement.UnlockedOnline ? "unlocked" : "locked");
                }
                gpd.Close();
            }
            else if (magic == "CON " || magic == "LIVE" || magic == "PIRS")
            {
                var stfs = new Stfs(args[0]);
                Console.WriteLine("STFS: {0}, title ID {1}", stfs.HeaderData.DisplayName, stfs.HeaderData.TitleID);
                foreach (Entries file in stfs.FileDirectory)
                {
                    Console.WriteLine("  {0}: {1}", file.Name, file.Size);
                }
                stfs.Close();
            }
            else
            {
                Console.WriteLine(args[0] + " is neither a GPD nor an STFS package.");
                // An unrecognised file still exits with 0 and prints no checksums. Only a wrong
                // argument count returns 1.
                return 0;
            }

            // Both checksums cover the bytes read at the start, not whatever the GPD or Stfs
            // objects did to the file afterwards.
            Console.WriteLine("SHA-1: " + IsoFunctions.ByteArrayToHexString(Sha1.Compute(data)));
            Console.WriteLine("CRC-32: " + IsoFunctions.ByteArrayToHexString(Crc32Bzip2.Compute(data)));
            return 0;
        }
    }
}
