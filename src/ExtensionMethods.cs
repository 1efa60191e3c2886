/*
 * Helpers for splitting strings on a whole-string separator and for filling zip archive entries
 * from byte arrays or from files on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace VeltaNo
{
    public static class ExtensionMethods
    {
        public static string[] Split(this string str, string separator)
        {
            // Empty pieces are kept, so "a,,b" split on "," gives a, an empty string and b.
            return str.Split(new string[] { separator }, StringSplitOptions.None);
        }

        public static void SetContent(this ZipArchiveEntry entry, byte[] fileContent)
        {
            using (Stream stream = entry.Open())
            {
                stream.Write(fileContent, 0, fileContent.Length);
            }
        }

        public static void SetContentFromFile(this ZipArchiveEntry entry, string fileName)
        {
            // FileShare.ReadWrite lets the file be read even while another process holds it open
            // for writing.
            using (Stream stream = entry.Open())
                using (FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    fs.CopyTo(stream);
        }

        public static void AddFileIfExists(this ZipArchive zip, string fileName, string baseDir = null)
        {
            // A missing file is skipped silently; with baseDir, every occurrence of baseDir is
            // removed, so C:\logs\a\b.txt with base C:\logs becomes the entry \a\b.txt.
            if (File.Exists(fileName))
                zip.CreateEntry(baseDir == null ? Path.GetFileName(fileName) : fileName.Replace(baseDir, "")).SetContentFromFile(fileName);
        }
    }
}
