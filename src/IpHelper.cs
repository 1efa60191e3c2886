/*
 * Declares the Windows GetExtendedTcpTable entry point and structs laid out like the native TCP
 * table of owner PID rows. Callers first get the needed buffer size in tcpTableLength, then read
 * the count and the rows that follow it in memory.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace VeltaNo
{
    public static class IpHelper
    {
        [DllImport("iphlpapi.dll", SetLastError = true)]
        public static extern uint GetExtendedTcpTable(IntPtr tcpTable, ref int tcpTableLength, bool sort, AddressFamily ipVersion, TcpTableType tcpTableType, int reserved);

        public enum TcpTableType
        {
            /// <summary>
            /// The native value 3 asks for listening sockets only, each with its owning process id.
            /// </summary>
            OwnerPidListener = 3
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TcpTable
        {
            public uint length;
            /// <summary>
            /// Only the first row is declared; the remaining rows sit right after it in the same
            /// buffer.
            /// </summary>
            public TcpRow row;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TcpRow
        {
            public uint state;
            public uint localAddr;
            public uint localPort;
            public uint remoteAddr;
            public uint remotePort;
            public uint owningPid;
        }
    }
}
