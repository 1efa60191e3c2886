/*
 * Finds mapped network drives whose remote path points at one of a set of WebDAV hosts. Each drive
 * listed by DriveInfo is asked for its remote name through WNetGetConnection. Drives with no
 * remote name are dropped, and so are drives whose lookup throws; those failures go to the
 * optional ExceptionLogger. The remaining drives are kept when their remote name starts with a
 * double backslash, an alias and "@". They are returned keyed by drive name without the trailing
 * backslash.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace VeltaNo
{
    public static class WebDavMountHelper
    {
        /// <summary>
        /// Optional; when null, lookup failures are skipped without any report.
        /// </summary>
        public static Action<Exception, string> ExceptionLogger;

        [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int WNetGetConnection([MarshalAs(UnmanagedType.LPTStr)] string localName,
                                                   [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName,
                                                   ref int length);

        private static string[] GetUsableDriveLetters() => new[] { "T", "U", "V", "W", "X", "Y", "Z" };

        public static Dictionary<string, string> GetMountedTDrives(string[] aliases = null)
        {
            var all = DriveInfo.GetDrives()
                               .Select(x =>
                               {
                                   var localName = "<null>";
                                   try
                                   {
                                       // For example "Z:\" becomes "Z:", the form passed to
                                       // WNetGetConnection.
                                       localName = x.Name.TrimEnd('\\');

                                       var size = 256;
                                       var sb = new StringBuilder(size);
                                       // The return code is not checked; a drive counts as mapped
                                       // only when the buffer holds text afterwards.
                                       WNetGetConnection(localName, sb, ref size);
                                       var rn = sb.ToString();

                                       return string.IsNullOrEmpty(rn)
                                           ? null
                                           : new { localName, remoteName = rn };
                                   }
                                   catch (Exception error)
                                   {
                                       ExceptionLogger?.Invoke(error, $"Could not resolve drive {localName}'s remote name");
                                       return null;
                                   }
                               }).Where(x => x != null).ToArray();

            // When no aliases are given, these three hosts are matched.
            var tDriveAliases = aliases ?? new[] { "drive.zenlavo.example", "127.0.0.1", "localhost" };

            // Matching is case-sensitive, so a path starting with the alias "localhost" plus
            // "@SSL" matches, but "LOCALHOST@" or "localhostx@" does not.
            return all.Where(x => tDriveAliases.Any(alias => x.remoteName.StartsWith(@"\\" + alias + "@")))
                      .ToDictionary(x => x.localName, x => x.remoteName);
        }
    }
}
