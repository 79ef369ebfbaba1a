/*
 * Exposes a TftpSession through a connection-style API of getters, setters and actions, and relays
 * events to an optional ConnectionObserver. The constructor creates the session and writes its
 * defaults. Each setter and action then makes one session call and rewraps any OpmlException as
 * AgentWrapperException, while getters call the session directly without wrapping. The Notify
 * methods pass their arguments to whatever listener is current, so SetListener can swap the
 * listener at any time. After Dispose the session field is null, so any later member that uses the
 * session throws NullReferenceException.
 */
using System;
using System.IO;
using MelmeTro;

namespace Asn1Codec
{
public partial class DatabaseConnection : ConnectionWrapperBase, IDisposable
{
    /// <summary>
    /// Null after Dispose, or when the constructor's creation of the session threw.
    /// </summary>
    TftpSession session;
    /// <summary>
    /// Holds the listener in its Material member; a null listener is allowed and makes the Notify
    /// methods do nothing.
    /// </summary>
    RsaSplitKey.RsaKeyHolder listenerHolder;

    public DatabaseConnection()
        : this(null)
    {
    }

    public DatabaseConnection(ConnectionObserver listener)
    {
        listenerHolder = new RsaSplitKey.RsaKeyHolder();

        session = null;
        listenerHolder.Material = listener;

        // The setters later overwrite the defaults written here: for example, SetTimeout replaces
        // the in-buffer size of 3, SetPort replaces the QoS flags of 5 and SetRetryCount replaces
        // the timeout value of 60. An OpmlException is swallowed, so a failing TftpSession
        // constructor leaves session null, and a setter that fails leaves the defaults after it
        // unwritten.
        try
        {
            session = new TftpSession(this, this);
            session.SetLocalFileName("");
            session.SetInBufferSize(3);
            session.SetRemoteFileName("");
            session.SetQosFlags(5);
            session.SetHostName("");
            session.SetTimeoutValue(60);
        }
        catch (OpmlException)
        {
        }
    }

    /// <summary>
    /// Because the field is cleared after the first call, repeated calls do nothing.
    /// </summary>
    public void Dispose()
    {
        if (session != null)
        {
            session.Dispose();
            session = null;
        }
    }

    public void SetListener(ConnectionObserver listener)
    {
        listenerHolder.Material = listener;
    }

    /// <summary>
    /// Returns the session's IsIdle result; like every getter here, it does not wrap OpmlException.
    /// </summary>
    public bool IsConnected()
    {
        return session.IsIdle();
    }

    public string GetName()
    {
        return session.GetLocalFileName();
    }

    /// <summary>
    /// Writes the session's local file name, which the constructor set to an empty string.
    /// </summary>
    public void ConnectTo(string target)
    {
        try
        {
            session.SetLocalFileName(target);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public string GetVersion()
    {
        return session.GetLocalHost();
    }

    public void SetName(string name)
    {
        try
        {
            session.SetLocalHost(name);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public int GetTimeout()
    {
        return session.IsMasterThreadEnabled();
    }

    public void SetTimeout(int timeout)
    {
        try
        {
            session.SetInBufferSize(timeout);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public string GetCatalog()
    {
        return session.GetThreadUICulture();
    }

    public void SetCatalog(string catalog)
    {
        try
        {
            session.SetRemoteFileName(catalog);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public int GetPort()
    {
        return session.IsWindowsPlatform();
    }

    public void SetPort(int port)
    {
        try
        {
            session.SetQosFlags(port);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public int GetBatchSize()
    {
        return session.GetPort();
    }

    public void SetBatchSize(int batchSize)
    {
        try
        {
            session.SetPort(batchSize);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public string GetUser()
    {
        return session.IsActive();
    }

    public void SetUser(string user)
    {
        try
        {
            session.SetHostName(user);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public int GetRetryCount()
    {
        return session.IsRunningOnMono();
    }

    public void SetRetryCount(int retryCount)
    {
        try
        {
            session.SetTimeoutValue(retryCount);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    /// <summary>
    /// Returns QueryProperty's result for the given text unchanged.
    /// </summary>
    public string Execute(string command)
    {
        try
        {
            return session.QueryProperty(command);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public void Commit()
    {
        try
        {
            session.WaitBriefly();
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public void Rollback()
    {
        try
        {
            // Calls GetSyncRoot and discards the value it returns.
            session.GetSyncRoot();
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public void BeginTransaction()
    {
        try
        {
            session.Interrupt();
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public void Disconnect()
    {
        try
        {
            session.BeginDownload();
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public void ResetSession()
    {
        try
        {
            session.ResetOptions();
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    /// <summary>
    /// The cast throws InvalidCastException for any Stream that is not a StreamAdapter, and that
    /// exception reaches the caller unwrapped because only OpmlException is caught. A null stream
    /// passes the cast as null.
    /// </summary>
    public void ReadStream(Stream stream)
    {
        try
        {
            session.SetUploadStream((StreamAdapter)stream);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public void WriteStream(Stream stream)
    {
        try
        {
            session.SetDownloadStream((StreamAdapter)stream);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    /// <summary>
    /// Each Notify method checks the listener on every call, so events sent while no listener is
    /// set are dropped rather than queued.
    /// </summary>
    public virtual void NotifyStatus(int status)
    {
        if (listenerHolder.Material != null)
        {
            listenerHolder.Material.OnStatusChanged(status);
        }
    }

    public virtual void NotifyMessage(int code, string message)
    {
        if (listenerHolder.Material != null)
        {
            listenerHolder.Material.OnMessage(code, message);
        }
    }

    public virtual void NotifyProgress(int percent)
    {
        if (listenerHolder.Material != null)
        {
            listenerHolder.Material.OnProgress(percent);
        }
    }

    public virtual void NotifyBlock(int blockNumber, long offset, int length, byte[] data)
    {
        if (listenerHolder.Material != null)
        {
            listenerHolder.Material.OnBlockReceived(blockNumber, offset, length, data);
        }
    }

}
}
