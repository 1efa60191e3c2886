/*
 * Drives ServiceHelper through the file-backed ServiceController, where each file holds the start
 * mode number followed by the status number.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using VeltaNo;
using Xunit;

namespace VeltaNo.Tests
{
    /// <summary>
    /// The environment variable is process-wide, so the tests that share this collection must not
    /// run in parallel.
    /// </summary>
    [Collection("StandInState")]
    public class ServiceHelperTests
    {
        /// <summary>
        /// The field initializer runs for each test instance, so every test gets a fresh, empty
        /// services folder.
        /// </summary>
        readonly string services = Path.Combine(StandInState.Create(), "services");

        [Fact]
        public void StatusOfExistingAndMissingService()
        {
            // "2 4" means Automatic and Running.
            File.WriteAllText(Path.Combine(services, "web"), "2 4");

            Assert.True(ServiceHelper.Exists("web"));
            Assert.True(ServiceHelper.IsRunning("web"));
            Assert.Equal(ServiceControllerStatus.Running, ServiceHelper.GetStatus("web"));
            Assert.False(ServiceHelper.Exists("missing"));
            Assert.Throws<ServiceNotExistsException>(() => ServiceHelper.GetStatus("missing"));
        }

        [Fact]
        public void RestartStartsStoppedService()
        {
            // "3 1" means Manual and Stopped; after Restart the status must be Running.
            File.WriteAllText(Path.Combine(services, "web"), "3 1");

            ServiceHelper.Restart("web");
            Assert.Equal(ServiceControllerStatus.Running, ServiceHelper.GetStatus("web"));
        }

        [Fact]
        public void StartModeIsReadAndChanged()
        {
            File.WriteAllText(Path.Combine(services, "web"), "3 4");

            Assert.Equal(ServiceStartMode.Manual, ServiceHelper.GetStartMode("web"));
            ServiceHelper.ChangeStartMode("web", ServiceStartMode.Disabled);
            Assert.Equal(ServiceStartMode.Disabled, ServiceHelper.GetStartMode("web"));
            // Changing the start mode must leave the running status intact.
            Assert.True(ServiceHelper.IsRunning("web"));
            // A missing service fails here with ExternalException and this exact message, not with
            // ServiceNotExistsException as GetStatus does.
            var e = Assert.Throws<ExternalException>(() => ServiceHelper.GetStartMode("missing"));
            Assert.Equal("Could not open Service!", e.Message);
        }
    }
}
