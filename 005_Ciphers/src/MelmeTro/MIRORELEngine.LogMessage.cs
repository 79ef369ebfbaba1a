using Asn1Codec;

namespace MelmeTro
{
  public partial class MIRORELEngine
  {
    /// <summary>Writes a message of the level given (debug, info, ...) for the script to the engine's log.</summary>
    public void LogMessage(string script, string level, string message)
    {
      if (host != null && host.GetRequestSink() != null)
        host.GetRequestSink().WriteEntry(script, level, message);
    }
  }
}
