/*
 * Gives IIdeaEvents empty handlers to override selectively, plus a helper that sets a web
 * request's PreAuthenticate only when key XOR seed equals 47.
 */
namespace kwo170n
{
  using System.Net;

  internal abstract class IdeaEvents : IIdeaEvents
  {
    public virtual void ot(int code, string message)
    {
    }

    public virtual void oU(long count, int percent)
    {
    }

    internal static void T<T0>(T0 request, bool value, int key, short seed)
      where T0 : WebRequest
    {
      if (((key ^ seed) - 47) != 0)
        return;
      request.PreAuthenticate = value;
    }
  }
}
