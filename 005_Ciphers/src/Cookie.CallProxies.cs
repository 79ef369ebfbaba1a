using System;

namespace Ciphers
{
  internal sealed partial class Cookie
  {
    /// <summary>
    /// Returns the date's day of year only when selector XOR key is 44, otherwise the key itself.
    /// For example, selector 40 and key 4 give 40 ^ 4 = 44, so the day of year is returned.
    /// </summary>
    internal static int GetDayOfYearCode(ref DateTime date, int selector, int key) { return (selector ^ key) == 44 ? date.DayOfYear : key; }
  }
}
