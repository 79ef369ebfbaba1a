using System.Net.Sockets;

namespace SqlFunctions
{
    /// <summary>
    /// The socket transport as ProxiedSocketClient drives it (implemented by SocketChannel).
    /// </summary>
    internal interface IFieldStore
    {
        // Socket options, kept and applied to the live socket.
        bool IsCompressed();              // ShareLocalPort (reuse address)
        void SetCompressed(bool value);
        bool IsReadOnlyFlag();            // IgnoreResetErrors
        void SetReadOnly(bool value);
        bool IsNullable();                // MustUseThreadPool
        void SetNullable(bool value);
        bool IsHidden();                  // Blocking
        void SetHidden(bool value);
        bool IsEncrypted();               // GracefullyShutDownSSL
        void SetEncrypted(bool value);
        bool IsMarked();                  // ForceDisconnectOnSSLExpiredContext
        void SetMarked(bool value);
        bool IsIndexed();                 // UseIPv6
        void SetIndexed(bool value);
        void SetFlags(int value);         // IP version (4 or 6; 0 either)
        bool IsSorted();                  // linger on
        void SetSorted(bool value);
        int GetPosition();                // linger time (seconds)
        void SetPosition(int value);
        bool IsEnabled();                 // TCP no delay
        void SetEnabled(bool value);
        bool IsValid();                   // TCP keep-alive
        void SetValid(bool value);
        int GetCount();                   // keep-alive time (ms)
        void SetCount(int value);
        int GetCapacity();                // keep-alive interval (ms)
        void SetCapacity(int value);
        int GetSize();                    // receive buffer size
        void SetSize(int value);
        int GetLimit();                   // send buffer size
        void SetLimit(int value);
        long GetLength();                 // maximum transfer rate (bytes a second, 0 = no limit)
        void SetLength(long value);

        // Endpoints.
        string GetText();                 // local host
        void SetText(string value);
        int GetIndex();                   // local port
        void SetIndex(int value);
        void SetTitle(string value);      // remote host
        void SetOrdinal(int value);       // remote port
        object GetValue();                // the socket in use (changes with every new socket)
        void SetValue(Socket socket);     // takes over a connected socket

        // Framing of incoming data.
        bool IsDeleted();                 // single line mode
        void SetDeleted(bool value);
        byte[] GetData();                 // end-of-line bytes
        void SetData(byte[] value);
        void SetWidth(int value);         // maximum line length
        void SetRetained(bool value);     // accept data (false pauses reading)

        // Connection and data.
        void SetModes(bool connect, bool wait);
        void Reset();                     // delivers the events queued for the owner
        bool IsVisible();                 // ready to send
        void SetVisible(bool value);
        int GetSequence();                // bytes still being sent
        void WriteBuffer(byte[] data, int offset, int count);
        void WriteSegment(byte[] data, int offset, int count, int flags);
        void PutBytes(byte[] data);

        // Security layer.
        IBufferStream GetStream();
        void SetStream(IBufferStream stream);
        void SetPinned(bool value);
        void Detach();
    }

    /// <summary>
    /// A security layer over the socket (TlsHandshakeProtocol), with the members its callers use.
    /// </summary>
    internal interface IBufferStream
    {
        object GetState();
        object GetTag();
        void SetPath(string name);
        void SetLabel(string cipherSuites);
        void SetTagEnabled(bool reuse);
        void SetStateFlag(bool flag);
        void SetSeekable(bool flag);
        void SetCapacity(int flags);
        void SetFlush(bool authenticate);
        void SetPayload(object session);
    }
}
