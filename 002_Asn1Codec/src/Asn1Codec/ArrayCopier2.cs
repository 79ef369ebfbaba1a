using System;

namespace Asn1Codec
{
    internal static class ArrayCopier2
    {
        internal static void CopyArray(Array source, int sourceIndex, Array target, int targetIndex, int length)
        {
            Array.Copy(source, sourceIndex, target, targetIndex, length);
        }

        /// <summary>The current time in milliseconds.</summary>
        internal static long x()
        {
            return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        }
    }
}
