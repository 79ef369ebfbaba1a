/*
 * Gives IMessageListener empty virtual handlers, so a subclass overrides only the callbacks it
 * needs and ignores the rest. It also nests an internal ParseSlot struct that groups a connection,
 * a position and a string list.
 */
namespace Asn1Codec
{
  #region ProviderEventsBase
  public abstract partial class ProviderEventsBase : IMessageListener
  {
    public virtual void OnLogMessage(int code, string message)
    {
    }

    public virtual void OnSignatureStarted(string name, string value, string detail, bool enabled, string data, int count)
    {
    }

    public virtual void OnHeadersReady(string name, string value, string[] headers)
    {
    }

    public virtual void OnTokenParsed(string first, string second, string third, string fourth, string fifth, string sixth, int start, int length)
    {
    }

    public virtual void OnTokenError(string message)
    {
    }

    public virtual void OnVerificationResult(string status, string source, string target, int level, int code, string type, string message, string detail, bool failed)
    {
    }

    #region Main Class
    /// <summary>
    /// Auto layout lets the runtime order these fields as it chooses, so no code may rely on their
    /// memory layout.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    internal struct ParseSlot
    {
      internal ApiServerConnectionBase Source;
      internal int Position;
      internal TypedList<string> Items;

    }
    #endregion
  }
  #endregion
}
