#nullable disable
namespace kwo170n
{
  /// <summary>
  /// This holds one queued script run. Parameters, keys and output may be null.
  /// </summary>
  internal sealed class QueuedScriptRun
  {
    public string cwd = "";
    public IFeedElement f;
    public IFeedElement d;
    public IFeedElement r;
    public IItemCallback Q;

    public QueuedScriptRun(string script, IFeedElement parameters, IItemCallback context, IFeedElement keys, IFeedElement output)
    {
      this.f = parameters;
      this.cwd = script;
      this.Q = context;
      this.d = keys;
      this.r = output;
    }
  }
}
