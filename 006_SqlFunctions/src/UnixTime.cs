/*
 * Converts DateTime tick counts to milliseconds since the Unix epoch, with the epoch offset
 * computed once in the static constructor.
 */
using System;

namespace SqlFunctions
{ 
internal sealed class UnixTime 
{
  static private long epochMillis;
  static UnixTime() {
    DateTime epoch = new DateTime(1970, 1, 1);
    DateTime start = new DateTime(1, 1, 1);
    epochMillis = (epoch - start).Ticks / 10000L;
  }
  static public long ToUnixMillis(long ticks) {
    DateTime time = new DateTime(ticks);
    // The ticks are treated as local time and shifted to UTC before the epoch offset is
    // subtracted.
    time = time.ToUniversalTime();
    long millis = (time.Ticks / 10000L) - epochMillis;
    return millis;
  }
}
}
