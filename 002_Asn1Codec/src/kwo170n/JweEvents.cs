/*
 * Gives IJweEvents empty handlers so subclasses override only what they use, and nests w, a holder
 * for a stream, three longs, an int and an object, all starting at zero or null.
 */
namespace kwo170n
{

  internal abstract class JweEvents : IJweEvents
  {
    public virtual void oW(int code, string message)
    {
    }

    public virtual void YW(string name, string value, int code)
    {
    }

    public virtual void op(string name, string value)
    {
    }

    internal sealed class w
    {
      internal StreamWrapperBase o = (StreamWrapperBase) null;
      internal long W = 0;
      internal int r = 0;
      internal long h = 0;
      internal long D = 0;
      internal object e = (object) null;
    }
  }
}
