/*
 * Stores a header value and a set of flag bits, both set together by Initialize, which always
 * returns 0, and answers whether given bits are present in the stored flags.
 */
namespace SqlFunctions
{
    /// <summary>
    /// Holds a set of flags and tests single flags.
    /// </summary>
    internal class CapabilityFlags : PacketHeader
    {
        private short header;

        private short flags;

        public static int MaxCapability = 0xfe;

        public int Initialize(short headerValue, short flagValues)
        {
            this.header = headerValue;
            this.flags = flagValues;
            int result = 0;
            return (result);
        }

        public short GetFlags()
        {
            short result = this.flags;
            return (result);
        }

        /// <summary>
        /// True when at least one bit of flag is also set in the stored flags; with flags 0x0005, a
        /// flag of 0x0004 gives true and 0x0002 gives false.
        /// </summary>
        public bool HasFlag(short flag)
        {
            bool result = (this.flags & flag) > 0;
            return (result);
        }
    }
}
