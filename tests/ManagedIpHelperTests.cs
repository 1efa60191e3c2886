/*
 * Opens a loopback listener and checks that the table reports it with Listen state and this
 * process's id.
 */
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using VeltaNo;
using Xunit;

namespace VeltaNo.Tests
{
    public class ManagedIpHelperTests
    {
        [Fact]
        public void TableHoldsOwnListener()
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                // Single also fails if more than one row uses that port.
                TcpRow row = ManagedIpHelper.GetExtendedTcpTable(true).Single(r => r.LocalEndPoint.Port == port);

                Assert.Equal(IPAddress.Loopback, row.LocalEndPoint.Address);
                Assert.Equal(TcpState.Listen, row.State);
                Assert.Equal(Process.GetCurrentProcess().Id, row.ProcessId);
            }
            finally
            {
                // The listener is stopped in finally so that a failed assertion still frees the
                // port.
                listener.Stop();
            }
        }
    }
}
