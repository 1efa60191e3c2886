/*
 * Wraps a sequence of rows. Each enumeration calls Rows.GetEnumerator again, so a lazy query is
 * re-run every time.
 */
using System.Collections;
using System.Collections.Generic;

namespace VeltaNo
{
    public class TcpTable : IEnumerable<TcpRow>
    {
        public IEnumerable<TcpRow> Rows { get; protected set; }

        public TcpTable(IEnumerable<TcpRow> tcpRows)
        {
            Rows = tcpRows;
        }

        public IEnumerator<TcpRow> GetEnumerator()
        {
            return Rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
