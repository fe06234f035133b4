/*
 * Static helpers with no shared state: a timestamp prefix, a wait that keeps the message loop
 * running, lookups and display text for configuration file names, a licence check against network
 * adapter addresses, path shortening, the help file location and a version comparison. Each helper
 * works only on its arguments, the clock, the file system or the network interfaces.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Net.NetworkInformation;
using System.Text;

namespace S16Tool
{
    /// <summary>
    /// Utility class
    /// </summary>
    internal static class Utility
    {
        public static string TimeNow()
        {
            // The invariant culture keeps the format fixed whatever the regional settings; the
            // result ends with " --- " so text can follow directly.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff --- ", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static void WaitFor(int milliSeconds)
        {
            // Integer division sets the number of 10 ms steps: 25 ms gives 2 steps, about 20 ms,
            // and anything under 10 ms returns at once. DoEvents between the sleeps lets the
            // message loop handle UI events during the wait.
            for (int i = 0, delay = 10; i < (milliSeconds / delay); i++)
            {
                Thread.Sleep(delay);
                Application.DoEvents();
            }
        }

        public static int GetSelectedDeviceXmlIndex(string[] files, string targetFile)
        {
            // A target not found in the array falls back to index 0.
            int res = Array.IndexOf(files, targetFile);
            if (res < 0)
            {
                return 0;
            }

            return res;
        }


        /// <summary>
        /// Expects each file name to end in one character, 18 digits of DateTime ticks and a
        /// 4-character extension. For a 26-character name made of "cfg", "_", 18 digits and ".xml",
        /// indices 0–2 give "cfg", index 3 is skipped, indices 4–21 are the ticks and the extension
        /// is ignored. Each entry becomes the base name, a space and the ticks as a date in the
        /// current culture, and the entries are joined with commas. Shorter names or non-digit tick
        /// text make Convert.ToInt64 throw.
        /// </summary>
        public static string GetConfigNameListFromFileArray(string[] files)
        {
            string result = "";

            // The file names are rewritten in a copy, so the caller's array is left as it was.
            string[] copyFilesPath = new string[files.Length];
            System.Array.Copy(files, copyFilesPath, files.Length);

            for (int i = 0; i < copyFilesPath.Length; i++)
            {
                copyFilesPath[i] = Path.GetFileName(copyFilesPath[i]);
                for (int j = 0; j < (copyFilesPath[i].Length - 23); j++)
                {
                    result += copyFilesPath[i][j];
                }
                string ticksText = "";
                for (int j = copyFilesPath[i].Length - 22; j < (copyFilesPath[i].Length - 4); j++)
                {
                    ticksText += copyFilesPath[i][j];
                }
                long ticks = Convert.ToInt64(ticksText);
                result += " " + Convert.ToString(new DateTime(ticks));
                if (i < (copyFilesPath.Length - 1))
                {
                    result += ",";
                }
            }
            return result;
        }

        /// <summary>
        /// For each network interface, the physical address bytes are ANDed byte by byte with a
        /// fixed byte pattern, decoded as UTF-8 and compared with the first line of the licence
        /// file; a match on any interface makes the licence valid.
        /// </summary>
        public static bool IsValidLicence()
        {
            byte[] conv = Encoding.UTF8.GetBytes("SELTELOR");

            string licenceKey = GetLicenceKey();

            if (licenceKey == "")
            {
                return false;
            }

            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface nwif in interfaces)
            {
                byte[] encryptedMac;
                encryptedMac = nwif.GetPhysicalAddress().GetAddressBytes();

                if (encryptedMac.Length > conv.Length)
                {
                    return false;
                }

                for (int i = 0; i < encryptedMac.Length; i++)
                {
                    encryptedMac[i] = (byte)(encryptedMac[i] & conv[i]);
                }

                string decryptedString = Encoding.UTF8.GetString(encryptedMac);

                if (decryptedString == licenceKey)
                {
                    return true;
                }
            }
            return false;
        }

        public static string GetLicenceKey()
        {
            // A missing file and an I/O error both give an empty string, which IsValidLicence
            // treats as no licence.
            if (!System.IO.File.Exists(Path.Combine(FilePaths.BASE_DIRECTORY, "S16Tool.lic")))
            {
                return "";
            }

            string encryptedLicenceKey = "";
            try
            {
                using (StreamReader SR = new StreamReader(Path.Combine(FilePaths.BASE_DIRECTORY, "S16Tool.lic")))
                {
                    encryptedLicenceKey = SR.ReadLine();
                    SR.Close();
                }
            }
            catch (IOException)
            {
                return "";
            }
            return encryptedLicenceKey;
        }

        /// <summary>
        /// Paths shorter than 40 characters come back unchanged; otherwise everything between the
        /// second separator and the last one is replaced by "...". For example,
        /// "C:\data\projects\alpha\beta\gamma\file.txt" (42 characters) has its second separator at
        /// index 7 and its last at 33, which gives "C:\data\...\file.txt".
        /// </summary>
        public static string ShortenPath(string path)
        {
            if (path.Length < 40)
            {
                return path;
            }
            int firstSlash = path.IndexOf(Path.DirectorySeparatorChar);
            firstSlash = path.IndexOf(Path.DirectorySeparatorChar, firstSlash + 1);

            int secondSlash = path.LastIndexOf(Path.DirectorySeparatorChar);

            string toRemove;

            if (firstSlash > 0 && secondSlash > 0)
            {
                toRemove = path.Remove(firstSlash, secondSlash - firstSlash);
            }
            else
            {
                toRemove = path;
            }

            return toRemove.Insert(firstSlash + 1, "..." + Path.DirectorySeparatorChar);
        }

        public static string GetCurrentHelpPath()
        {
            // Builds a file URL to the help page in a subfolder named after the current UI
            // culture, next to the executable.
            return string.Format(
                       "file:///{0}/Help/{1}/S16Help.html",
                       Path.GetDirectoryName(Application.ExecutablePath),
                       Strings.Culture);
        }

        /// <summary>
        /// Only the part before the first '-' of each string is compared as a System.Version, so
        /// "2.1.0-beta" against "2.0" compares 2.1.0 with 2.0 and returns true; text that is not a
        /// valid version makes the Version constructor throw.
        /// </summary>
        public static bool MinimumVersionCheck(string actualVersion, string minimumVersion)
        {
            var actual = new Version(actualVersion.Split('-')[0]);
            var minimum = new Version(minimumVersion.Split('-')[0]);

            return (actual >= minimum);
        }
    }
}
