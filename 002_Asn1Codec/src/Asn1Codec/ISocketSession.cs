/*
 * Declares an internal socket session contract. Get and set pairs cover endpoints, blocking,
 * timeout, keep-alive, linger, buffer sizes, IP version and connection-state flags. It also has
 * send paths, a pending buffer with a read cursor, a pluggable IProtocolHandler, and On callbacks
 * for readiness, receipt, progress, errors and disconnect. The sends differ in taking a whole
 * array, a range, or a range plus a further length.
 */
namespace Asn1Codec
{
  internal interface ISocketSession
  {
    /// <summary>
    /// The socket is exchanged as object, so callers must cast it to use type-specific members.
    /// </summary>
    object GetSocket();

    void ReplaceSocket(object value);

    string GetLocalHost();

    void SetLocalHost(string value);

    int GetLocalPort();

    void SetLocalPort(int value);

    string GetRemoteHost();

    void SetRemoteHost(string value);

    int GetRemotePort();

    void SetRemotePort(int value);

    bool IsConnected();

    bool IsDrainRequested();

    void SetDrainRequested(bool value);

    bool GetBlockingMode();

    void SetBlockingMode(bool value);

    /// <summary>
    /// The timeout is held as a long, while the linger and keep-alive times further down are ints.
    /// </summary>
    long GetTimeoutTicks();

    void SetTimeoutTicks(long value);

    bool IsNonBlocking();

    void SetNonBlocking(bool value);

    bool IsKeepAlive();

    /// <summary>
    /// IsKeepAlive pairs with SetKeepAlive2, and this pair is separate from GetKeepAlive and
    /// SetKeepAlive below; both pairs take a bool, and an implementation supplies all four.
    /// </summary>
    void SetKeepAlive2(bool value);

    /// <summary>
    /// The IP choice is exposed twice, as a bool here and as an int through GetIPVersion and
    /// SetIPVersion.
    /// </summary>
    bool GetUseIPv6();

    void SetUseIPv6(bool value);

    int GetIPVersion();

    void SetIPVersion(int value);

    bool IsQueueBusy();

    void SetQueueBusy(bool value);

    int GetMaxBufferLength();

    void SetMaxBufferLength(int value);

    bool IsAutoReset();

    void SetAutoReset(bool value);

    bool GetLingerEnabled();

    void SetLingerEnabled(bool value);

    int GetLingerTime();

    void SetLingerTime(int value);

    bool GetOutOfBandInline();

    void SetOutOfBandInline(bool value);

    bool GetDebug();

    void SetDebug(bool value);

    bool GetKeepAlive();

    void SetKeepAlive(bool value);

    int GetKeepAliveTime();

    void SetKeepAliveTime(int value);

    int GetKeepAliveInterval();

    void SetKeepAliveInterval(int value);

    int GetRecvBufferSize();

    void SetRecvBufferSize(int value);

    int GetSendBufferSize();

    void SetSendBufferSize(int value);

    /// <summary>
    /// A byte array and an int cursor are exposed as separate get and set pairs.
    /// </summary>
    byte[] GetPendingBuffer();

    void SetPendingBuffer(byte[] value);

    int GetReadCursor();

    void SetReadCursor(int value);

    bool IsRemoteClosed();

    void SetRemoteClosed(bool value);

    bool IsWriteBlocked();

    void SetWriteBlocked(bool value);

    bool IsClosing();

    void SetClosing(bool value);

    bool IsHalfOpen();

    void SetHalfOpen(bool value);

    bool IsEstablished();

    void SetEstablished(bool value);

    void PumpAll();

    void SetReadEnabled(bool enabled);

    void ConnectCore(bool secure, bool wait);

    void SendUrgentData(byte [] buffer);

    void SendChecked(byte[] buffer, int offset, int size);

    /// <summary>
    /// Takes a further int named length after the offset and size range.
    /// </summary>
    void SendRaw(byte[] buffer, int offset, int size, int length);

    int GetLastStatus();

    void Send(byte[] buffer);

    void ReleaseHandler();

    /// <summary>
    /// AttachHandler takes an IProtocolHandler, GetHandler returns one, and ReleaseHandler takes no
    /// argument.
    /// </summary>
    void AttachHandler(IProtocolHandler handler);

    IProtocolHandler GetHandler();

    void OnReady();

    /// <summary>
    /// OnError, OnFault and OnFailure share one signature, each taking a MimeCodecException, the
    /// type ApplicationSinkBase.HandleError also receives.
    /// </summary>
    void OnError(MimeCodecException error);

    void OnFault(MimeCodecException error);

    /// <summary>
    /// Matches ISocketEventSink.OnDataIn: bytes plus an endOfLine flag.
    /// </summary>
    void OnReceive(byte[] buffer, bool endOfLine);

    void OnFailure(MimeCodecException error);

    void OnDisconnect();

    /// <summary>
    /// The int length comes before the buffer, the reverse of the range-taking sends.
    /// </summary>
    void OnProgress(int length, byte[] buffer);
  }
}
