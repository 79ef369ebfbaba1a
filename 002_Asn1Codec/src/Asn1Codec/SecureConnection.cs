/*
 * Presents a UdpRequestBase through a connection-style API and relays its events to an optional
 * CertificateObserver. The constructor creates the socket and writes defaults for port, host and
 * TTL. Each setter and send method then makes one socket call and rewraps any OpmlException, while
 * getters call the socket without wrapping. NotifyBytes, NotifyText and NotifyComplete forward to
 * ProcessBytes, ProcessMessage and ProcessComplete on whichever owner SetOwner last stored. After
 * Dispose the socket field is null, so any later member that uses it throws
 * NullReferenceException.
 */
using System;
using MelmeTro;

namespace Asn1Codec
{
/// <summary>
/// Wraps a UdpRequestBase socket, turns its OpmlException into AgentWrapperException and forwards socket
/// events to the owner.
/// </summary>
public class SecureConnection : ConnectionHandle, IDisposable
{
    /// <summary>
    /// Null after Dispose, or when the constructor's creation of the socket threw.
    /// </summary>
    UdpRequestBase socket;
    /// <summary>
    /// Holds the owner in its state field; a null owner makes the Notify methods do nothing.
    /// </summary>
    FileAttachment.AttachmentState ownerState;

    public SecureConnection()
        : this(null)
    {
    }

    public SecureConnection(CertificateObserver owner)
    {
        ownerState = new FileAttachment.AttachmentState();

        socket = null;
        ownerState.state = owner;

        // Defaults of port 0, empty host and TTL 0 are applied inside a catch that swallows
        // failures; if UdpRequestBase creation throws, socket stays null and later calls fail with
        // NullReferenceException.
        try
        {
            socket = new UdpRequestBase(this, this);
            socket.SetLocalPort(0);
            socket.SetRemoteHost("");
            socket.SetRemotePort(0);
            socket.SetTimeToLive(0);
        }
        catch (OpmlException)
        {
        }
    }

    /// <summary>
    /// Because the field is cleared, a second call does nothing.
    /// </summary>
    public void Dispose()
    {
        if (socket != null)
        {
            socket.Dispose();
            socket = null;
        }
    }

    public void SetOwner(CertificateObserver owner)
    {
        ownerState.state = owner;
    }

    /// <summary>
    /// Reports the socket's IsReceiveEnabled value, the same flag that SetEncrypted writes.
    /// </summary>
    public bool IsOpen()
    {
        return socket.IsReceiveEnabled();
    }

    public void SetEncrypted(bool encrypted)
    {
        try
        {
            socket.SetReceiveEnabled(encrypted);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public bool IsEncrypted()
    {
        return socket.IsActive();
    }

    public void SetCompressed(bool compressed)
    {
        try
        {
            socket.SetMasterThreadEnabled(compressed);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    /// <summary>
    /// The data goes to SendBytes unchanged; a null array is not checked here.
    /// </summary>
    public void WriteBytes(byte[] data)
    {
        try
        {
            socket.SendBytes(data);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    /// <summary>
    /// No bounds are checked here; data, offset and count go to BufferHelper.F as given, and its
    /// result is sent with SendBytes.
    /// </summary>
    public void WriteBytesRange(byte[] data, int offset, int count)
    {
        try
        {
            socket.SendBytes(BufferHelper.F(data, offset, count));
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    /// <summary>
    /// The socket's current charset is fetched on each call and passed with the text to
    /// TextBytes.F, whose result is sent through SendBytes.
    /// </summary>
    public void WriteText(string text)
    {
        try
        {
            socket.SendBytes(TextBytes.F(text, socket.GetCharset()));
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public bool IsSecure()
    {
        return socket.IsWindowsPlatform();
    }

    public void SetSecure(bool secure)
    {
        try
        {
            socket.BooleanToDigit(secure);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public string GetServerLabel()
    {
        return socket.GetLocalHost();
    }

    public void SetServerName(string serverName)
    {
        try
        {
            socket.SetLocalHost(serverName);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public int GetLimit()
    {
        return socket.GetLocalPort();
    }

    /// <summary>
    /// SetLimit writes the local port, which the constructor set to 0 and GetLimit reads.
    /// </summary>
    public void SetLimit(int limit)
    {
        try
        {
            socket.SetLocalPort(limit);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    /// <summary>
    /// The as-cast yields null instead of throwing when GetRemoteHost returns something other than
    /// a string.
    /// </summary>
    public string GetSchema()
    {
        return socket.GetRemoteHost() as string;
    }

    public void SetSchema(string schema)
    {
        try
        {
            socket.SetRemoteHost(schema);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    /// <summary>
    /// GetOffset reads back the remote port that SetOffset writes and the constructor set to 0.
    /// </summary>
    public int GetOffset()
    {
        return socket.GetRemotePort();
    }

    public void SetOffset(int offset)
    {
        try
        {
            socket.SetRemotePort(offset);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public int GetPageSize()
    {
        return socket.GetReuseAddress();
    }

    public void SetPageSize(int pageSize)
    {
        try
        {
            socket.SetTimeToLive(pageSize);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public string Query(string name)
    {
        try
        {
            return socket.QueryProperty(name);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public void Flush()
    {
        try
        {
            socket.WaitBriefly();
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    public void Reset()
    {
        try
        {
            socket.ResetOptions();
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    /// <summary>
    /// Unlike WriteBytes, this calls the socket's Send rather than SendBytes.
    /// </summary>
    public void WriteRaw(byte[] data)
    {
        try
        {
            socket.Send(data);
        }
        catch (OpmlException ex)
        {
            throw new AgentWrapperException(ex);
        }
    }

    /// <summary>
    /// Each Notify method reads the owner at call time. An event raised while no owner is set is
    /// dropped, and replacing the owner redirects only later events.
    /// </summary>
    public virtual void NotifyBytes(byte[] data, string source, int length)
    {
        if (ownerState.state != null)
        {
            ownerState.state.ProcessBytes(data, source, length);
        }
    }

    public virtual void NotifyText(int code, string message)
    {
        if (ownerState.state != null)
        {
            ownerState.state.ProcessMessage(code, message);
        }
    }

    public virtual void NotifyComplete()
    {
        if (ownerState.state != null)
        {
            ownerState.state.ProcessComplete();
        }
    }
}
}
