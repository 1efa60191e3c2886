/*
 * Reads the IPv4 TCP listener table with owning process IDs from the native IP helper and copies
 * each native row into a managed TcpRow, returning them as a TcpTable.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Microsoft.Win32;

namespace VeltaNo
{
    public static class ManagedIpHelper
    {
        public static TcpTable GetExtendedTcpTable(bool sorted)
        {
            List<TcpRow> tcpRows = new List<TcpRow>();

            IntPtr tcpTable = IntPtr.Zero;
            int tcpTableLength = 0;

            // The first call passes no buffer and a zero length only to learn the required size; a
            // nonzero return is expected here, and if it returns zero an empty table is returned.
            if (IpHelper.GetExtendedTcpTable(tcpTable, ref tcpTableLength, sorted, AddressFamily.InterNetwork, IpHelper.TcpTableType.OwnerPidListener, 0) != 0)
            {
                try
                {
                    tcpTable = Marshal.AllocHGlobal(tcpTableLength);
                    // If this second call fails, the buffer is still freed in finally and an empty
                    // table is returned.
                    if (IpHelper.GetExtendedTcpTable(tcpTable, ref tcpTableLength, true, AddressFamily.InterNetwork, IpHelper.TcpTableType.OwnerPidListener, 0) == 0)
                    {
                        IpHelper.TcpTable table = (IpHelper.TcpTable)Marshal.PtrToStructure(tcpTable, typeof(IpHelper.TcpTable));

                        // Rows start right after the count field, so the pointer skips that
                        // field's size and then advances by one row size per entry.
                        IntPtr rowPtr = (IntPtr)((long)tcpTable + Marshal.SizeOf(table.length));
                        for (int i = 0; i < table.length; ++i)
                        {
                            tcpRows.Add(new TcpRow((IpHelper.TcpRow)Marshal.PtrToStructure(rowPtr, typeof(IpHelper.TcpRow))));
                            rowPtr = (IntPtr)((long)rowPtr + Marshal.SizeOf(typeof(IpHelper.TcpRow)));
                        }
                    }
                }
                finally
                {
                    if (tcpTable != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(tcpTable);
                    }
                }
            }

            return new TcpTable(tcpRows);
        }
    }
}
