/*
 * Static helpers for the current Unix time in milliseconds and for copying between arrays.
 */
using System;

namespace SqlFunctions
{ 
internal sealed class SystemHelper 
{
  static internal long NowUnixMillis() {
    // Ticks are 100 ns each, so dividing the offset-adjusted ticks by 10000 gives milliseconds;
    // UtcNow keeps the result independent of the local time zone.
    long millis = (DateTime.UtcNow.Ticks - 621355968000000000L) / 10000L;
    return millis;
  }
  static internal void CopyArray(Array source, int sourceIndex, Array destination, int destinationIndex, int length) {
    Array.Copy(source, sourceIndex, destination, destinationIndex, length);
  }
}
}
