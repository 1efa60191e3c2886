/*
 * Runs a console demonstration of the library's helpers in a fixed order. Each check item is
 * checked, fixed when it fails and can be fixed, and then checked again. Next, the files named
 * after the first two arguments are packed into a new zip, and the listening TCP rows are printed.
 * Finally the named service is shown and restarted if it exists, and the WebDAV drives are listed.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace VeltaNo.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Both the service name and the zip path are required; the files to pack are optional.
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: Example <service> <zip file> [file ...]");
                return;
            }

            // 1.Equals(v) is true only for a boxed int 1, so a registry string "1" fails this
            // check; the fixer then supplies int 1.
            CheckItem[] items =
            {
                new RegistryCheckItem("Example value is 1", @"HKCU\Software\VeltaNoExample\Value", v => 1.Equals(v), v => 1),
                new InfoCheckItem("Machine name", () => Environment.MachineName),
                new CustomCheckItem("Temp folder exists", () => new CheckResult(Directory.Exists(Path.GetTempPath())))
            };
            foreach (CheckItem item in items)
            {
                CheckResult result = item.Check();
                Console.WriteLine("{0}: {1} ({2})", item.Name, result.Success, result.Value);
                // Only failures with some fix mode are fixed, and the second Check shows whether
                // Fix took effect.
                if (result.Success == CheckSuccess.Fail && item.FixMode != FixMode.CannotFix)
                {
                    item.Fix();
                    result = item.Check();
                    Console.WriteLine("{0} after fix: {1} ({2})", item.Name, result.Success, result.Value);
                }
            }

            // File.Create overwrites any existing zip, and disposing the archive writes it out and
            // closes the file.
            using (var zip = new ZipArchive(File.Create(args[1]), ZipArchiveMode.Update))
            {
                foreach (string file in args.Skip(2))
                    zip.AddFileIfExists(file);
                Console.WriteLine("Packed into {0}: {1}", args[1], string.Join(", ", zip.Entries.Select(e => e.FullName)));
            }

            foreach (TcpRow row in ManagedIpHelper.GetExtendedTcpTable(true))
                Console.WriteLine("Listening on {0}, process {1}", row.LocalEndPoint, row.ProcessId);

            string service = args[0];
            bool exists = ServiceHelper.Exists(service);
            Console.WriteLine("Service {0} exists: {1}", service, exists);
            if (exists)
            {
                Console.WriteLine("Status: {0}, start mode: {1}", ServiceHelper.GetStatus(service), ServiceHelper.GetStartMode(service));
                ServiceHelper.Restart(service);
                Console.WriteLine("Restarted, status: {0}", ServiceHelper.GetStatus(service));
            }

            foreach (var drive in WebDavMountHelper.GetMountedTDrives())
                Console.WriteLine("WebDAV drive {0} -> {1}", drive.Key, drive.Value);
        }
    }
}
