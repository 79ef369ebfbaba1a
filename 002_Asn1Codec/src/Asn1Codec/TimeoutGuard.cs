/*
 * Reports whether Clock.F() minus StartTicks exceeds c times 1000, e.g. over 2000 when c is 2.
 */
namespace Asn1Codec
{
  internal sealed partial class TimeoutGuard
  {
    public long StartTicks;

    public object Tag;

    public bool IsTimedOut(int c)
    {
      long d = Clock.F() - StartTicks;
      bool e = d > c * 1000;
      return e;
    }
  }
}
