/*
 * Gives IHashEvents empty handlers, so a subclass overrides only what it needs.
 */
namespace kwo170n
{

  internal abstract class HashEvents : IHashEvents
  {
    public virtual void oY(int code, string message)
    {
    }

    public virtual void ok(long count, int percent)
    {
    }
  }
}
