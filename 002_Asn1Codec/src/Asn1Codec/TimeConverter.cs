using System;

namespace Asn1Codec
{
    /// <summary>
    /// Converts between seconds since 1970-01-01 UTC (as OpenPGP packets store times) and the
    /// tick count of the same moment in local time (as DateValue holds it).
    /// </summary>
    internal sealed partial class TimeConverter
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        internal static long i(long seconds)
        {
            return epoch.AddSeconds(seconds).ToLocalTime().Ticks;
        }

        internal static long S(long ticks)
        {
            return (long)(new DateTime(ticks, DateTimeKind.Local).ToUniversalTime() - epoch).TotalSeconds;
        }
    }
}
