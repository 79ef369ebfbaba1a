using System;

namespace SqlFunctions
{
    /// <summary>
    /// Array copies and the clock in milliseconds since 1970 (UTC), as their callers use them
    /// (NTLM timestamps, cache ages, timeouts); the same calls as SystemHelper's.
    /// </summary>
    internal static class ArrayUtils
    {
        public static void Copy(Array source, int sourceIndex, Array destination, int destinationIndex, int length)
        {
            Array.Copy(source, sourceIndex, destination, destinationIndex, length);
        }

        public static void g(Array source, int sourceIndex, Array destination, int destinationIndex, int length)
        {
            Array.Copy(source, sourceIndex, destination, destinationIndex, length);
        }

        public static long CurrentTimeMillis()
        {
            return SystemHelper.NowUnixMillis();
        }

        public static long J()
        {
            return SystemHelper.NowUnixMillis();
        }
    }
}
