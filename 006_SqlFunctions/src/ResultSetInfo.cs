/*
 * Holds the row count, column count, flags, a status value and an info text for one result, all
 * set together by Initialize, which always returns 0.
 */
namespace SqlFunctions
{
    /// <summary>
    /// Row and column counts and flags of a result.
    /// </summary>
    internal class ResultSetInfo : PacketHeader
    {
        public static int InitialState = 0;

        private int rowCount;
        private int columnCount;
        private short flags;

        private short status;

        private string info;

        public int Initialize(int rows, int columns, short flagValues, short statusValue, string infoText)
        {
            this.rowCount = rows;
            this.columnCount = columns;
            this.flags = flagValues;
            this.status = statusValue;
            this.info = infoText;
            int result = 0;
            return (result);
        }

        public int GetRowCount()
        {
            int result = this.rowCount;
            return (result);
        }

        public int GetColumnCount()
        {
            int result = this.columnCount;
            return (result);
        }

        /// <summary>
        /// True when any bit of flag is set in the stored flags; with flags 0x0006, a flag of
        /// 0x0003 gives true through the shared 0x0002 bit.
        /// </summary>
        public bool HasFlag(short flag)
        {
            bool result = (this.flags & flag) > 0;
            return (result);
        }
    }
}
