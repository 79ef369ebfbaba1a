/*
 * Declares the state and operations of a socket-based connection object. This covers the socket
 * and its local and remote host and port, and options such as no-delay, linger, keep-alive, buffer
 * sizes and IP version. It also covers blocking, pause, suspend and SSL flags, send and disconnect
 * calls, a stream handler, and the callbacks that connection events arrive on.
 */
namespace Asn1Codec
{
    using System.Runtime.CompilerServices;

    internal interface IPropertyBag
    {
        /// <summary>
        /// The socket is typed as object, so callers must cast it to whatever concrete type their
        /// implementation stores.
        /// </summary>
        object GetSocket();
        void ResetSocket(object socket);
        /// <summary>
        /// Settings come as read and write pairs in two styles. Some are overload pairs, such as
        /// LocalPort() and LocalPort(int), where the parameterless form reads and the one-argument
        /// form writes. Others are Get, Is or Set methods, such as GetNoDelay and SetNoDelay. Each
        /// pair has to be matched by name, because both styles are mixed through this block.
        /// </summary>
        string LocalHost();
        void LocalHost(string value);
        int LocalPort();
        void LocalPort(int value);
        string RemoteHost();
        void RemoteHost(string value);
        int RemotePort();
        void RemotePort(int value);
        bool IsConnected();
        bool GetNoDelay();
        void SetNoDelay(bool value);
        bool IsBlocking();
        void SetBlocking2(bool value);
        long GetRateThreshold();
        void SetRateThreshold(long value);
        bool GetIsReadable();
        void SetIsReadable(bool value);
        bool GetBlocking();
        void SetBlocking(bool value);
        bool UseIPv6();
        void UseIPv6(bool value);
        int IPVersion();
        void IPVersion(int value);
        bool GetIsPaused();
        void SetIsPaused(bool value);
        int GetBufferLimit();
        void SetBufferLimit(int value);
        bool GetUseSsl();
        void SetUseSsl(bool value);
        bool LingerEnabled();
        void LingerEnabled(bool value);
        int LingerTime();
        void LingerTime(int value);
        bool OutOfBandInline();
        void OutOfBandInline(bool value);
        bool DebugMode();
        void DebugMode(bool value);
        bool KeepAlive();
        void KeepAlive(bool value);
        int KeepAliveTime();
        void KeepAliveTime(int value);
        int KeepAliveInterval();
        void KeepAliveInterval(int value);
        int RecvBufferSize();
        void RecvBufferSize(int value);
        int SendBufferSize();
        void SendBufferSize(int value);
        byte[] GetSendBuffer();
        void SetSendBuffer(byte[] value);
        int GetReadSize();
        void SetReadSize(int value);
        bool GetIsSuspended();
        void SetSuspended(bool value);
        bool GetKeepOpen();
        void SetKeepOpen(bool value);
        bool GetPendingFlag();
        void SetOverflow(bool value);
        bool GetOverflow();
        void SetUseSslFlag(bool value);
        bool GetHasData();
        void SetHasData(bool value);
        /// <summary>
        /// From here on the members are actions, not settings: several send forms, disconnect with
        /// graceful and notify flags, and starting, stopping and reading back an IStreamAdapter
        /// handler.
        /// </summary>
        void ProcessSend();
        void SetConnected(bool value);
        void Disconnect(bool graceful, bool notify);
        void SendUrgentData(byte[] data);
        void SendChecked(byte[] data, int offset, int count);
        void SendAsync(byte[] data, int offset, int count, int sequence);
        int GetSequence();
        void SendAll(byte[] data);
        void StopHandler();
        void StartHandler(IStreamAdapter handler);
        IStreamAdapter GetHandler();
        void OnWrite();
        /// <summary>
        /// The On methods are callbacks raised by the connection; errors come as OpmlException.
        /// </summary>
        void OnError(OpmlException error);
        void OnClose(OpmlException error);
        void OnReceived(byte[] data, bool isLast);
        void OnFault(OpmlException error);
        void OnConnected();
        void OnReceivedPacket(int type, byte[] data);
    }
}
