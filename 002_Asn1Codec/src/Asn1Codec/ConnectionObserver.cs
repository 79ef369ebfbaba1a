/*
 * Adapts IConnectionObserver callbacks to virtual methods with empty bodies, so a subclass
 * overrides only the events it handles. Each explicit interface member passes its arguments
 * unchanged, with OnStartTransfer's percent going to OnProgress and OnEndTransfer's status going
 * to OnStatusChanged.
 */
using MelmeTro;

namespace Asn1Codec
{
public abstract partial class ConnectionObserver : IConnectionObserver
{
    void IConnectionObserver.OnEndTransfer(int status) { this.OnStatusChanged(status); }
    void IConnectionObserver.OnError(int code, string message) { this.OnMessage(code, message); }
    void IConnectionObserver.OnStartTransfer(int percent) { this.OnProgress(percent); }
    void IConnectionObserver.OnTransfer(int blockNumber, long offset, int length, byte[] data) { this.OnBlockReceived(blockNumber, offset, length, data); }
    public virtual void OnStatusChanged(int status)
    {
    }

    public virtual void OnMessage(int code, string message)
    {
    }

    public virtual void OnProgress(int percent)
    {
    }

    public virtual void OnBlockReceived(int blockNumber, long offset, int length, byte[] data)
    {
    }
}
}
