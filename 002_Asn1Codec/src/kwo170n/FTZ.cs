namespace kwo170n
{
  using XCb7C1A2;

  /// <summary>
  /// Listener base with empty default handlers for error (oY) and progress (ok) events; subclasses
  /// override only what they need.
  /// </summary>
  internal abstract class FTZ : FTu
  {
    public virtual void oY(int code, string message)
    {
    }

    public virtual void ok(long count, int percent)
    {
    }
  }
}
