/*
 * Turns one native row into managed endpoint, state and process values.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace VeltaNo
{
    public class TcpRow
    {
        public IPEndPoint LocalEndPoint { get; protected set; }
        public IPEndPoint RemoteEndPoint { get; protected set; }
        public TcpState State { get; protected set; }
        public int ProcessId { get; protected set; }

        public TcpRow(IpHelper.TcpRow tcpRow)
        {
            // The cast to short keeps the low 16 bits, and NetworkToHostOrder swaps their bytes,
            // so 0x901F becomes 8080 (0x1F90) on a little-endian host.
            LocalEndPoint = new IPEndPoint(tcpRow.localAddr, (ushort)IPAddress.NetworkToHostOrder((short)tcpRow.localPort));
            RemoteEndPoint = new IPEndPoint(tcpRow.remoteAddr, (ushort)IPAddress.NetworkToHostOrder((short)tcpRow.remotePort));
            // TcpState uses the same numbers as the native states, for example Listen = 2.
            State = (TcpState)tcpRow.state;
            ProcessId = (int)tcpRow.owningPid;
        }
    }
}
