/*
 * Carries the values of one status reply, fixed at construction: a type, an affected-row count, a
 * warning count, a server status and a reserved value. Getters expose the row count, the status
 * and the warnings.
 */
namespace SqlFunctions
{
    /// <summary>
    /// Status values reported by the server.
    /// </summary>
    internal class StatusPacket : PacketHeader
    {
        private short packetType;
        private int affectedRows;

        private short warnings;
        private short serverStatus;
        private short reserved;

        public StatusPacket(short type, int rows, short warningCount, short status, short reservedValue)
        {
            this.packetType = type;
            this.affectedRows = rows;
            this.warnings = warningCount;
            this.serverStatus = status;
            this.reserved = reservedValue;
        }

        public int GetAffectedRows()
        {
            int result = this.affectedRows;
            return (result);
        }

        public short GetServerStatus()
        {
            short result = this.serverStatus;
            return (result);
        }

        public short GetWarnings()
        {
            short result = this.warnings;
            return (result);
        }
    }
}
