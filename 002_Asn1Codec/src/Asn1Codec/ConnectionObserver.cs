using MelmeTro;

namespace Asn1Codec
{
/// <summary>
/// Base class with empty hooks, so a listener overrides only the events it cares about and ignores
/// the rest.
/// </summary>
public abstract class ConnectionObserver : ConnectionListener
{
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
