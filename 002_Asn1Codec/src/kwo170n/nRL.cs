#nullable disable
namespace kwo170n
{
  /// <summary>
  /// This holds one queued script run. Parameters, keys and output may be null.
  /// </summary>
  internal sealed class nRL
  {
    public string cwd = "";
    public ZC f;
    public ZC d;
    public ZC r;
    public nRC Q;

    public nRL(string script, ZC parameters, nRC context, ZC keys, ZC output)
    {
      this.f = parameters;
      this.cwd = script;
      this.Q = context;
      this.d = keys;
      this.r = output;
    }
  }
}
