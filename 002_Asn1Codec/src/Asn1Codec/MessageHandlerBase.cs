/*
 * Adapts the ExecutionState callbacks to overridable methods. Each explicit interface
 * implementation here passes its arguments unchanged to one public virtual method with an empty
 * body, so a subclass overrides only the events it handles and the rest do nothing. The explicit
 * implementations are callable only through an ExecutionState reference.
 */
namespace Asn1Codec
{
  public abstract class MessageHandlerBase : ExecutionState
  {
    void ExecutionState.OnConnectionStatus(string name, int code, string value) { this.OnNamedValue(name, code, value); }
    void ExecutionState.OnDirList(string key, string value, bool flag, long position, string source) { this.OnRecordUpdated(key, value, flag, position, source); }
    void ExecutionState.OnEndTransfer(int code) { this.OnCodeReceived(code); }
    /// <summary>
    /// The names do not line up here: OnError is delivered to OnStatusChanged, while OnPITrail is
    /// delivered to OnErrorReported, so override by the forwarding target.
    /// </summary>
    void ExecutionState.OnError(int code, string message) { this.OnStatusChanged(code, message); }
    void ExecutionState.OnPITrail(int code, string message) { this.OnErrorReported(code, message); }
    void ExecutionState.OnSSLServerAuthentication(byte[] data, string name, string type, string encoding, bool[] flags) { this.OnBinaryPayload(data, name, type, encoding, flags); }
    void ExecutionState.OnSSLStatus(string text) { this.OnTextReceived(text); }
    void ExecutionState.OnStartTransfer(int index) { this.OnIndexChanged(index); }
    void ExecutionState.OnTransfer(int id, long offset, int length, byte[] data) { this.OnBlockReceived(id, offset, length, data); }
    public virtual void OnNamedValue(string name, int code, string value)
    {
    }

    public virtual void OnRecordUpdated(string key, string value, bool flag, long position, string source)
    {
    }

    public virtual void OnCodeReceived(int code)
    {
    }

    public virtual void OnStatusChanged(int code, string message)
    {
    }

    public virtual void OnErrorReported(int code, string message)
    {
    }

    public virtual void OnBinaryPayload(byte[] data, string name, string type, string encoding, bool[] flags)
    {
    }

    public virtual void OnTextReceived(string text)
    {
    }

    public virtual void OnIndexChanged(int index)
    {
    }

    public virtual void OnBlockReceived(int id, long offset, int length, byte[] data)
    {
    }

    /// <summary>
    /// Protected, so instances come only from subclasses.
    /// </summary>
    protected MessageHandlerBase()
    {
    }

  }
}
