/*
 * Writes a connections file mapping "/" to a localhost WebDAV path, then checks that the drive is
 * found by default but not when only another host alias is given.
 */
using System.IO;
using VeltaNo;
using Xunit;

namespace VeltaNo.Tests
{
    [Collection("StandInState")]
    public class WebDavMountHelperTests
    {
        [Fact]
        public void FindsDrivesMountedFromAliases()
        {
            File.WriteAllText(Path.Combine(StandInState.Create(), "connections"), "/\t\\\\localhost@8080\\DavWWWRoot\n");

            Assert.Equal(@"\\localhost@8080\DavWWWRoot", WebDavMountHelper.GetMountedTDrives()["/"]);
            Assert.Empty(WebDavMountHelper.GetMountedTDrives(new[] { "other.example" }));
        }
    }
}
