/*
 * Holds flag constants and static tests that report whether bit 2, 8 or 16 is set in an int;
 * nested p only carries setting fields.
 */
namespace kwo170n {
  internal class ColumnFlagBits {
    public const int i = 0;
    public const int w = 2;
    public const int j = 8;
    public const int D = 16;

    /// <summary>
    /// A nonzero mask result means the bit is set: 10 gives true, 8 gives false.
    /// </summary>
    public static bool K(int b) {
      return (b & 2) > 0;
    }

    public static bool u(int b) {
      return (b & 8) > 0;
    }

    public static bool X(int b) {
      return (b & ColumnFlagBits.D) > 0;
    }

    internal sealed class p {
      internal bool f;
      internal System.Globalization.CultureInfo d;
      internal bool r;
      internal bool X;
      internal bool q;
      internal string L;
      internal bool m;
    }
  }
}
