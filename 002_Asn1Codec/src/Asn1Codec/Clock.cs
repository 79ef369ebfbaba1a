using System;
using System.Reflection;

namespace Asn1Codec
{
    internal static class Clock
    {
        internal static void c(Array source, int sourceIndex, Array target, int targetIndex, int length)
        {
            Array.Copy(source, sourceIndex, target, targetIndex, length);
        }

        internal static void Copy(Array source, int sourceIndex, Array target, int targetIndex, int length)
        {
            Array.Copy(source, sourceIndex, target, targetIndex, length);
        }

        /// <summary>The current time in milliseconds since 1970-01-01 UTC (the file times' and NTLM's scale).</summary>
        internal static long F()
        {
            return (DateTime.UtcNow.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond;
        }

        internal static long GetTicks() { return F(); }
        internal static long CurrentTicks() { return F(); }
        internal static long CurrentMilliseconds() { return F(); }
        internal static long GetMilliseconds() { return F(); }
        internal static long CurrentMillis() { return F(); }
        internal static long CurrentTimeMillis() { return F(); }

        internal static Type Y<T>(T member, int key1, int key2) where T : MemberInfo
        {
            return member.DeclaringType;
        }
    }
}
