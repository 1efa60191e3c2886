using System;
using System.IO;
using Xunit;

namespace VeltaNo.Tests
{
    // Points the stand-ins of stubs/ at a fresh folder; the tests that use them run one at a time.
    [CollectionDefinition("StandInState")]
    public class StandInState
    {
        public static string Create()
        {
            // A random name gives every call an empty folder. Earlier folders are left in place.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "services"));
            // The variable is process-wide, which is why the tests that set it share one
            // collection.
            Environment.SetEnvironmentVariable("STANDIN_STATE", dir);
            return dir;
        }
    }
}
