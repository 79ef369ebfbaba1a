/*
 * Manages one outbound TCP connection: setters store the remote and local host, port, IP version
 * and socket options while no socket exists, and getters report the live socket's endpoints once
 * one does. Host names that do not parse as literal addresses are resolved by worker callbacks
 * while the setter waits under SyncRoot, with a fresh token object for each request so that a
 * stale worker gives up. OnConnecting builds or adopts a socket and either passes it to
 * ConnectWorker to bind and connect, or goes straight to OnConnected, which applies the stored
 * options and starts reading. Receives finish in OnReceiveComplete, sends loop in SendOverride
 * with a WaitForWritable worker for would-block cases, and OnReset shuts the socket down. The
 * resolve, connect, send-wait and receive callbacks each take SyncRoot and compare a token with
 * the current request or socket before they act.
 */
namespace Asn1Codec
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using MelmeTro;

    /// <summary>
    /// A connection object whose properties are exposed through paired Get/Set and Has/Set methods.
    /// Endpoint setters refuse to run once activeSocket is set. Option setters store the value
    /// either way and push it to the socket when one is ready, and ApplyOptions pushes all stored
    /// values again after a connect.
    /// </summary>
    internal class TcpConnection : BufferedSocketBase, IValueBag
    {
        /// <summary>
        /// Resolved remote address. It is null until SetAltText parses or resolves remoteHost, and
        /// OnConnecting throws while it is still null.
        /// </summary>
        private IPAddress remoteAddress;
        /// <summary>
        /// Remote host text exactly as given to SetAltText, with null turned into an empty string.
        /// It is reported by GetAltText only while no socket is connected.
        /// </summary>
        private string remoteHost;
        /// <summary>
        /// Address family preference. True picks InterNetworkV6 entries during resolution and
        /// IPv6Any as the default local address; false picks InterNetwork entries and IPv4 Any.
        /// </summary>
        private bool useIPv6;
        /// <summary>
        /// Local port used for binding. Zero lets ConnectWorker either scan a port range (when
        /// HasFlagB is true) or bind to port 0.
        /// </summary>
        private int localPort;
        /// <summary>
        /// Stored send buffer size. It is pushed to the socket only when it is larger than 2048,
        /// and it is overwritten with the socket's real value if that push fails in ApplyOptions.
        /// </summary>
        private int sendBufferSize;
        /// <summary>
        /// Linger timeout handed to LingerOption when lingering is enabled. Zero means lingering is
        /// turned off entirely rather than set to a zero timeout.
        /// </summary>
        private int lingerTime;
        /// <summary>
        /// Backs SetFlagK/HasFlagK. The value is applied as the Tcp-level SocketOptionName.Debug
        /// option, both in SetFlagK and in ApplyOptions.
        /// </summary>
        private bool noDelay;
        /// <summary>
        /// True while ConnectWorker runs. OnReset uses it to skip the shutdown steps on a socket
        /// that is still connecting and not yet reported ready.
        /// </summary>
        private bool connecting;
        /// <summary>
        /// Completion delegate created once in the constructor and passed with every receive
        /// started in Seek, so every receive ends in OnReceiveComplete.
        /// </summary>
        private AsyncCallback receiveCallback;
        /// <summary>
        /// Delegate for ResolveRemoteHost, dispatched by SetAltText with the Context token.
        /// </summary>
        private WaitCallback resolveRemoteCallback;
        /// <summary>
        /// Shared record holding more of this connection's state: Context and Owner are the remote
        /// and local resolve tokens, Address and Host the local endpoint, Port the remote port,
        /// Timeout the IP version mode (0, 1 or 2), RetryCount the receive buffer size, IsConnected
        /// the linger flag, IsClosed the keep-alive flag, BufferSize the keep-alive interval, and
        /// OnReceive, OnSend and OnClose the worker delegates.
        /// </summary>
        private MelmeTro.Formatters.getdate.ConnectionState2 connState = new MelmeTro.Formatters.getdate.ConnectionState2();
        internal ProxySocket stateToken;

        /// <summary>
        /// Sets every field to its idle default and then builds the worker delegates once, so token
        /// checks can rely on the same delegate instances for the life of the object. OnReceive is
        /// bound to ResolveLocalHost, OnSend to WaitForWritable and OnClose to ConnectWorker, so
        /// the names of these delegates do not describe their targets.
        /// </summary>
        internal TcpConnection(ScriptSession session, Socket socket, object owner) : base(session, socket, owner)
        {
            this.connState.Context = null;
            this.remoteAddress = null;
            this.connState.Owner = null;
            this.connState.Address = null as IPAddress;
            this.remoteHost = "";
            this.connState.Port = 0;
            this.useIPv6 = false;
            this.connState.Timeout = 0;
            this.connState.Host = "";
            this.localPort = 0;
            // The receive buffer size (RetryCount) and the send buffer size below both depend on
            // whether Defaults.GetRoot() is below 6. The send size takes 262144 in the second
            // case.
            this.connState.RetryCount = (Defaults.GetRoot() < 6 ? SessionBase.DefaultBufferSize : SessionBase.MaxBufferSize);
            this.sendBufferSize = (Defaults.GetRoot() < 6 ? SessionBase.DefaultBufferSize : 262144);
            // IsConnected is the linger flag. Starting at true with lingerTime 0 means
            // ApplyOptions will set LingerOption(false, 0), so lingering is disabled by default.
            this.connState.IsConnected = true;
            this.lingerTime = 0;
            this.noDelay = false;
            this.connState.IsClosed = false;
            this.bookmark = 0;
            this.connState.BufferSize = 0;
            this.connecting = false;
            this.receiveCallback = null;
            this.resolveRemoteCallback = null;
            this.connState.OnReceive = null;
            this.connState.OnSend = null;
            this.connState.OnClose = null;
            this.receiveCallback = new AsyncCallback(this.OnReceiveComplete);
            this.connState.OnReceive = new WaitCallback(this.ResolveLocalHost);
            this.resolveRemoteCallback = new WaitCallback(this.ResolveRemoteHost);
            this.connState.OnSend = new WaitCallback(this.WaitForWritable);
            this.connState.OnClose = new WaitCallback(this.ConnectWorker);
        }

        /// <summary>
        /// Returns the remote IP of the connected socket when it has a remote endpoint. Otherwise
        /// it returns the configured remoteHost text, which may be a name rather than an address.
        /// </summary>
        public string GetAltText()
        {
            string result;
            object obj;
            lock (obj = this.SyncRoot)
            {
                if ((this.activeSocket != null) && (this.activeSocket.RemoteEndPoint != null))
                {
                    try
                    {
                        // A failing cast or endpoint read is wrapped in OpmlException so callers
                        // see one exception type.
                        IPEndPoint remoteEndPoint = (IPEndPoint) this.activeSocket.RemoteEndPoint;
                        return remoteEndPoint.Address.ToString();
                    }
                    catch (Exception exception)
                    {
                        object obj3 = exception;
                        throw new OpmlException((Exception) obj3);
                    }
                }
                result = this.remoteHost;
            }
            return result;
        }

        /// <summary>
        /// Stores the remote host and resolves it to remoteAddress before returning. The call
        /// blocks under SyncRoot until a name lookup finishes, and it is refused while a socket
        /// exists.
        /// </summary>
        public void SetAltText(string value)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                if (this.activeSocket != null)
                {
                    throw new OpmlException(0x65, "Cannot change the RemoteHost at this time. A connection is in progress.");
                }
                this.remoteHost = (value != null) ? value : "";
                // Cleared first so that an empty host string leaves no address, and OnConnecting
                // then fails with "RemoteHost address is invalid".
                this.remoteAddress = null;
                if (this.remoteHost.Length != 0)
                {
                    // A literal address is parsed in place into remoteAddress. Only a string that
                    // fails to parse goes to DNS resolution in the else branch.
                    if (MelmeTro.Formatters.json_min.TryParseAddress<string>(this.remoteHost, ref this.remoteAddress, 0x1f5, SessionBase.SetupFailureCode))
                    {
                        // In IP version mode 2 the family follows the address itself. For example,
                        // "::1" sets useIPv6 true, and a previously chosen IPv4 local address is
                        // dropped so that OnConnecting picks IPv6Any instead.
                        if (this.connState.Timeout == 2)
                        {
                            this.useIPv6 = this.remoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
                            if ((this.connState.Address != null) && (this.connState.Address.AddressFamily != this.remoteAddress.AddressFamily))
                            {
                                this.connState.Address = null;
                            }
                        }
                    }
                    else
                    {
                        this.remoteAddress = null;
                        // A new object serves as the request token. ResolveRemoteHost only acts
                        // when the token it receives is still the current Context, so a later call
                        // or the finally block below makes an older worker do nothing.
                        this.connState.Context = new object();
                        try
                        {
                            host.GetSyncRoot();
                            // Passes ResolveRemoteHost and the token to
                            // pg_mathvalueformatters_rst.y. The loop that follows relies on that
                            // worker setting remoteAddress.
                            MelmeTro.help.odata.pg_mathvalueformatters_rst.y<object, WaitCallback>(this.resolveRemoteCallback, this.connState.Context, '\u0149', '\u0163');
                            // Waits until the worker has set an address. An error the worker
                            // records in PendingError is thrown by WaitUntilDeadline.
                            while (this.remoteAddress == null)
                            {
                                host.WaitUntilDeadline();
                            }
                        }
                        finally
                        {
                            this.connState.Context = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the remote port of the connected socket, or the stored remote port
        /// (connState.Port) when there is no socket or endpoint.
        /// </summary>
        public int GetIndex()
        {
            int result;
            object obj;
            lock (obj = this.SyncRoot)
            {
                if ((this.activeSocket != null) && (this.activeSocket.RemoteEndPoint != null))
                {
                    try
                    {
                        IPEndPoint remoteEndPoint = (IPEndPoint)this.activeSocket.RemoteEndPoint;
                        return remoteEndPoint.Port;
                    }
                    catch (Exception exception)
                    {
                        object obj3 = exception;
                        throw new OpmlException((Exception)obj3);
                    }
                }
                result = this.connState.Port;
            }
            return result;
        }

        /// <summary>
        /// Returns the local address in use: the socket's bound address once connected, else the
        /// configured local host text, else the machine's host name from Dns.GetHostName when no
        /// local host was set.
        /// </summary>
        public string GetText()
        {
            string result;
            object obj;
            lock (obj = this.SyncRoot)
            {
                if ((this.activeSocket != null) && (this.activeSocket.LocalEndPoint != null))
                {
                    try
                    {
                        IPEndPoint localEndPoint = (IPEndPoint)this.activeSocket.LocalEndPoint;
                        return localEndPoint.Address.ToString();
                    }
                    catch (Exception exception)
                    {
                        object obj3 = exception;
                        throw new OpmlException(obj3 as Exception);
                    }
                }
                if (this.connState.Host.Length > 0)
                {
                    return this.connState.Host;
                }
                result = Dns.GetHostName();
            }
            return result;
        }

        /// <summary>
        /// Stores the local host and resolves it to connState.Address, in the same way SetAltText
        /// does for the remote side but with the Owner token and ResolveLocalHost.
        /// </summary>
        public void SetText(string value)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                if (this.activeSocket != null)
                {
                    throw new OpmlException(0x45f, "Cannot change the LocalHost at this time. A connection is in progress.");
                }
                if (value == null)
                {
                    value = "";
                }
                this.connState.Host = value;
                this.connState.Address = null;
                if (this.connState.Host.Length != 0)
                {
                    // Only a string that does not parse as a literal address is looked up through
                    // ResolveLocalHost.
                    if (!MelmeTro.Formatters.json_min.TryParseAddress<string>(this.connState.Host, ref this.connState.Address, 0x105, 0x10c))
                    {
                        this.connState.Owner = new object();
                        try
                        {
                            host.GetSyncRoot();
                            MelmeTro.help.odata.pg_mathvalueformatters_rst.y<object, WaitCallback>(this.connState.OnReceive, this.connState.Owner, '\u00ED', '\u00C7');
                            // Unlike the remote wait, this loop also ends when the worker records
                            // PendingError, leaving Address null. OnConnecting then falls back to
                            // Any or IPv6Any.
                            while ((this.connState.Address == null) && (host.PendingError == null))
                            {
                                host.WaitUntilDeadline();
                            }
                        }
                        finally
                        {
                            this.connState.Owner = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the socket's bound local port once connected, otherwise the configured
        /// localPort.
        /// </summary>
        public int GetInt()
        {
            int result;
            object obj;
            lock (obj = this.SyncRoot)
            {
                if ((this.activeSocket != null) && (this.activeSocket.LocalEndPoint != null))
                {
                    try
                    {
                        IPEndPoint localEndPoint = (IPEndPoint)this.activeSocket.LocalEndPoint;
                        return localEndPoint.Port;
                    }
                    catch (Exception exception)
                    {
                        object obj3 = exception;
                        throw new OpmlException((Exception)obj3);
                    }
                }
                result = this.localPort;
            }
            return result;
        }

        /// <summary>
        /// Sets the remote port used by ConnectWorker. The value is not range-checked here, so a
        /// bad port only fails when the endpoint is built.
        /// </summary>
        public void SetIndex(int value)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                if (this.activeSocket != null)
                {
                    throw new OpmlException(100, "Cannot change the RemotePort at this time. A connection is in progress.");
                }
                this.connState.Port = value;
            }
        }

        /// <summary>
        /// Sets the local port used for binding. Zero keeps the scan or port-0 behaviour of
        /// ConnectWorker.
        /// </summary>
        public void SetInt(int value)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                if (this.activeSocket != null)
                {
                    throw new OpmlException(0x6a, "Cannot change the LocalPort at this time. A connection is in progress.");
                }
                this.localPort = value;
            }
        }

        /// <summary>
        /// Boolean shortcut for the IP version: true sets mode 1 and false sets mode 0, so mode 2
        /// (follow the remote address family) can only be chosen through SetOrdinal.
        /// </summary>
        public void SetFlagF(bool value)
        {
            this.useIPv6 = value;
            this.connState.Timeout = value ? 1 : 0;
        }

        public bool HasFlagF()
        {
            return this.useIPv6;
        }

        /// <summary>
        /// Accepts only 0, 1 or 2. Modes 1 and 2 start with useIPv6 true, and mode 2 later
        /// overwrites it from the resolved remote address family.
        /// </summary>
        public void SetOrdinal(int value)
        {
            if (((value != 0) && (value != 1)) && (value != 2))
            {
                throw new Exception("Invalid IPVersion value.");
            }
            this.connState.Timeout = value;
            this.useIPv6 = (value == 1) || (value == 2);
        }

        public int GetOrdinal()
        {
            return this.connState.Timeout;
        }

        /// <summary>
        /// Returns the length of the receive buffer actually allocated. This can differ from
        /// GetLength, because SetLength changes the stored size without reallocating.
        /// </summary>
        public int GetReceiveBufferLength()
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                return this.buffer.Length;
            }
        }

        /// <summary>
        /// Changes the receive buffer size and reallocates both the receive and staging arrays at
        /// that length, so any data already buffered is discarded. A negative value makes the array
        /// allocation throw.
        /// </summary>
        public void IntToString(int value)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                // Refused while a ready socket exists, because the buffers are being read into. A
                // socket that is not yet ready only gets the new socket option.
                if ((this.activeSocket != null) && MelmeTro.AppOps.WebEnd.IsSocketReady(this.activeSocket, 959, '\u00B7'))
                {
                    throw new OpmlException(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");
                }
                if (this.activeSocket != null)
                {
                    this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
                }
                this.connState.RetryCount = value;
                this.buffer = new byte[value];
                this.stagingBuffer = new byte[value];
            }
        }

        /// <summary>
        /// Changes only the stored receive size (RetryCount), with no reallocation. On a ready
        /// socket the value is pushed only when it is above 2048, and a failure there is ignored.
        /// </summary>
        public void SetLength(int value)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                if ((this.activeSocket != null) && MelmeTro.AppOps.WebEnd.IsSocketReady(this.activeSocket, 954, '\u0382'))
                {
                    try
                    {
                        if (value > 0x800)
                        {
                            this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
                        }
                    }
                    catch
                    {
                    }
                }
                this.connState.RetryCount = value;
            }
        }

        public int GetLength()
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                return this.connState.RetryCount;
            }
        }

        /// <summary>
        /// Send-side counterpart of SetLength: sizes of 2048 or less are stored but not applied,
        /// and a socket error is ignored.
        /// </summary>
        public void SetCapacity(int value)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                if ((this.activeSocket != null) && MelmeTro.AppOps.WebEnd.IsSocketReady(this.activeSocket, 920, '\u03A0'))
                {
                    try
                    {
                        if (value > 0x800)
                        {
                            this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
                        }
                    }
                    catch
                    {
                    }
                }
                this.sendBufferSize = value;
            }
        }

        public int GetCapacity()
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                return this.sendBufferSize;
            }
        }

        /// <summary>
        /// Applies SocketOptionName.OutOfBandInline only while IsReadingState holds. Otherwise
        /// nothing is stored and HasFlagJ keeps reporting false.
        /// </summary>
        public void SetFlagJ(bool value)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                if (this.IsReadingState())
                {
                    try
                    {
                        this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, value ? 1 : 0);
                    }
                    catch (Exception exception)
                    {
                        object obj3 = exception;
                        object obj2 = "Could not set OutOfBand: " + OperationDispatcher.GetExceptionMessage((Exception) obj3, '\u0006', 41);
                        throw new OpmlException(0xca, (string) obj2);
                    }
                }
            }
        }

        public bool HasFlagJ()
        {
            bool flag;
            object obj;
            lock (obj = this.SyncRoot)
            {
                if (this.IsReadingState())
                {
                    // The option is read back from the socket each time, with nonzero taken as
                    // true.
                    return (((int) this.activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline)) != 0);
                }
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// Stores the linger flag and applies it to a ready socket. Mapping: true with lingerTime 0
        /// gives LingerOption(false, 0), true with lingerTime 30 gives LingerOption(true, 30), and
        /// false gives LingerOption(true, 0), which with socket linger semantics means a close that
        /// resets instead of draining.
        /// </summary>
        public void SetFlagI(bool value)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                if ((this.activeSocket != null) && MelmeTro.AppOps.WebEnd.IsSocketReady(this.activeSocket, 917, '\u03AD'))
                {
                    LingerOption optionValue = null;
                    try
                    {
                        if (value)
                        {
                            if (this.lingerTime == 0)
                            {
                                optionValue = new LingerOption(false, 0);
                            }
                            else
                            {
                                optionValue = new LingerOption(true, this.lingerTime);
                            }
                        }
                        else
                        {
                            optionValue = new LingerOption(true, 0);
                        }
                        // Errors from applying the option are swallowed, so the stored flag is
                        // updated even if the socket rejected it.
                        SequenceCodec.ApplySocketOption<Socket, object>(this.activeSocket, SocketOptionLevel.Socket, SocketOptionName.Linger, optionValue, 861, 843);
                    }
                    catch
                    {
                    }
                }
                this.connState.IsConnected = value;
            }
        }

        public bool HasFlagI()
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                return this.connState.IsConnected;
            }
        }

        /// <summary>
        /// Stores the linger timeout outside the lock and then re-runs SetFlagI with the current
        /// flag, so a ready socket picks up the new time at once.
        /// </summary>
        public void SetHeight(int value)
        {
            this.lingerTime = value;
            this.SetFlagI(this.connState.IsConnected);
        }

        public int GetHeight()
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                return this.lingerTime;
            }
        }

        /// <summary>
        /// Stores the keep-alive flag and applies it. When on and either a time (bookmark) or an
        /// interval (BufferSize) is set, it uses the KeepAliveValues IO control with its 12-byte
        /// block of three 32-bit values (on/off, time, interval). Otherwise it sets the plain
        /// KeepAlive option.
        /// </summary>
        public void SetFlagL(bool value)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                if ((this.activeSocket != null) && MelmeTro.AppOps.WebEnd.IsSocketReady(this.activeSocket, 191, '\u0087'))
                {
                    try
                    {
                        if (value && ((this.bookmark > 0) || (this.connState.BufferSize > 0)))
                        {
                            // Example: bookmark 30000 and BufferSize 0 pass 1, 30000 and 1000,
                            // with the offsets 0, 4 and 8 given to ProcessState.B. A zero field is
                            // replaced by 7200000 for the time or 1000 for the interval.
                            byte[] optionValue = new byte[12];
                            ProcessState.B<Array, Array>(ItemCollector2.GetUIntBytes(value ? ((uint) 1) : ((uint) 0), 684, 737), optionValue, 0, 647, 651);
                            ProcessState.B<Array, Array>(ItemCollector2.GetUIntBytes((this.bookmark > 0) ? ((uint) this.bookmark) : ((uint) 7200000), 271, 322), optionValue, 4, 908, 896);
                            ProcessState.B<Array, Array>(ItemCollector2.GetUIntBytes((this.connState.BufferSize > 0) ? ((uint) this.connState.BufferSize) : ((uint) 1000), 988, 913), optionValue, 8, 923, 919);
                            CommandBase.ControlSocket(this.activeSocket, IOControlCode.KeepAliveValues, optionValue, null, 203, '\u0097');
                        }
                        else
                        {
                            this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, value ? 1 : 0);
                        }
                    }
                    catch
                    {
                    }
                }
                this.connState.IsClosed = value;
            }
        }

        public bool HasFlagL()
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                return this.connState.IsClosed;
            }
        }

        /// <summary>
        /// Sets the keep-alive time and re-applies keep-alive. Any positive time or interval turns
        /// keep-alive on, and clearing both keeps it on only if it was already on.
        /// </summary>
        public void SetScale(int value)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                this.bookmark = value;
                this.SetFlagL(((this.bookmark > 0) || (this.connState.BufferSize > 0)) || this.connState.IsClosed);
            }
        }

        public int GetScale()
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                return this.bookmark;
            }
        }

        /// <summary>
        /// Sets the keep-alive interval. The same rule as SetScale decides whether keep-alive ends
        /// up on.
        /// </summary>
        public void SetPrecision(int value)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                this.connState.BufferSize = value;
                this.SetFlagL(((this.bookmark > 0) || (value > 0)) || this.connState.IsClosed);
            }
        }

        public int GetPrecision()
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                return this.connState.BufferSize;
            }
        }

        /// <summary>
        /// Applies and stores the Tcp-level SocketOptionName.Debug flag on a ready socket. Socket
        /// errors are ignored, so the stored value may differ from the socket's until ApplyOptions
        /// reads it back.
        /// </summary>
        public void SetFlagK(bool value)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                if ((this.activeSocket != null) && MelmeTro.AppOps.WebEnd.IsSocketReady(this.activeSocket, 642, '\u02BA'))
                {
                    try
                    {
                        this.activeSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, value);
                    }
                    catch
                    {
                    }
                }
                this.noDelay = value;
            }
        }

        public bool HasFlagK()
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                return this.noDelay;
            }
        }

        /// <summary>
        /// Stores the blocking mode. It is applied at once only in the reading state, and
        /// ApplyOptions applies it to every newly connected socket.
        /// </summary>
        public void SetFlagC(bool value)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                if (this.IsReadingState())
                {
                    this.activeSocket.Blocking = value;
                }
                this.blockingMode = value;
            }
        }

        /// <summary>
        /// With a socket present, the socket's own Blocking property is reported rather than the
        /// stored blockingMode.
        /// </summary>
        public bool HasFlagC()
        {
            bool result;
            object obj;
            lock (obj = this.SyncRoot)
            {
                if (this.activeSocket != null)
                {
                    return this.activeSocket.Blocking;
                }
                result = this.blockingMode;
            }
            return result;
        }

        /// <summary>
        /// Returns the result of ThrowPendingErrors. Seek uses it after a failed receive to decide
        /// whether to mark the connection for reconnection.
        /// </summary>
        public bool HasFlagA()
        {
            return this.ThrowPendingErrors();
        }

        /// <summary>
        /// Starts the next receive when hasWritten allows it. hasWritten is cleared first so only
        /// one receive is outstanding, and OnReceiveComplete's path is then responsible for the
        /// next call.
        /// </summary>
        public override void Seek()
        {
            if (!this.hasWritten)
            {
                return;
            }
            // The value from GetError is used as the number of bytes to request. Zero or less
            // starts nothing.
            int num = this.GetError();
            if (num > 0)
            {
                this.hasWritten = false;
                byte[] bytes = this.buffer;
                int n = this.dataEnd;
                if (this.activeHandler != null)
                {
                    // When the active handler reports end of stream, data comes from the handler
                    // instead of the socket. The bytes read into the receive buffer at dataEnd are
                    // passed to host.SendBytesRange, dataEnd advances through WrapIndex, and no
                    // socket receive is started.
                    if (this.activeHandler.IsEndOfStream())
                    {
                        int num3 = this.activeHandler.ReadBytes(bytes, n, num);
                        host.SendBytesRange(1, bytes, n, num3);
                        this.dataEnd = this.WrapIndex(this.dataEnd, num3);
                        this.hasWritten = true;
                        this.Reset();
                        return;
                    }
                    // With a handler that still has data, the socket receive goes into the whole
                    // staging buffer from offset 0 rather than into the main buffer.
                    bytes = this.stagingBuffer;
                    n = 0;
                    num = this.stagingBuffer.Length;
                }
                try
                {
                    // The activeSocket is passed as the async state, which lets OnReceiveComplete
                    // drop completions that belong to a socket replaced since then.
                    api_rst.l<Socket, object, AsyncCallback>(this.activeSocket, bytes, n, num, SocketFlags.None, this.receiveCallback, this.activeSocket, 663, 725);
                }
                catch (Exception exception)
                {
                    object obj2 = exception;
                    // A failure to start the receive is recorded through SetOutput. The connection
                    // is then marked for reconnect when an abort was requested and HasFlagA holds,
                    // and otherwise SetFlagPair(false, false) is called. Errors from this handling
                    // are swallowed.
                    this.SetOutput(new OpmlException((Exception) obj2));
                    try
                    {
                        if (this.abortRequested && this.HasFlagA())
                        {
                            this.needsReconnect = true;
                        }
                        else
                        {
                            this.SetFlagPair(false, false);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Sends the bytes with SocketFlags.OutOfBand, only in the reading state. Null or empty
        /// data is ignored, and any send error is rethrown as OpmlException code 0.
        /// </summary>
        public void WriteData(byte[] data)
        {
            if (((data != null) && (data.Length > 0)) && this.IsReadingState())
            {
                try
                {
                    DatabaseLockedException.l(this.activeSocket, data, 0, data.Length, SocketFlags.OutOfBand, '\u039D', '\u03C6');
                }
                catch (Exception exception)
                {
                    object obj3 = exception;
                    string message = "Error sending TCP urgent data: " + OperationDispatcher.GetExceptionMessage((Exception) obj3, '\u0300', 879);
                    throw new OpmlException(0, message);
                }
            }
        }

        /// <summary>
        /// Sends count bytes from offset, looping until all are sent in blocking mode or after one
        /// pass in non-blocking mode. pendingCount ends holding the total sent. isClosing and
        /// worker mark this thread as an active sender so that OnReset waits for it, except when
        /// OnReset runs on this same thread.
        /// </summary>
        public override void SendOverride(byte[] data, int offset, int count, int mode, bool blocking)
        {
            this.pendingCount = 0;
            try
            {
                this.isClosing = true;
                this.worker = SocketHelper.P();
                // The socket at entry is captured so that a reconnect during the send is detected
                // and reported as "not connected" instead of writing to the new socket.
                object socket = this.activeSocket;
                while (count > 0)
                {
                    lock (this.SyncRoot)
                    {
                        // In blocking mode, waits for the socket to poll writable, giving up early
                        // if an error is recorded or the socket changes.
                        while ((this.lastError == null) && blocking && (this.activeSocket != null) && (socket == this.activeSocket))
                        {
                            if (MelmeTro.help.odata.Connection_rst.PollSocket(this.activeSocket, 1000, SelectMode.SelectWrite, '\u033C', 844))
                            {
                                break;
                            }
                            host.WaitUntilDeadline();
                        }
                        if (this.lastError != null)
                        {
                            throw this.lastError;
                        }
                        this.WaitForFlush();
                        if ((socket != this.activeSocket) || (this.activeSocket == null))
                        {
                            throw new OpmlException(BufferedSocketBase.NotConnectedCode, "Action impossible while not connected.");
                        }
                    }
                    try
                    {
                        // The call's return value is taken as the number of bytes written. A
                        // partial write leaves the rest for the next pass of the loop.
                        int sent = DatabaseLockedException.l(this.activeSocket, data, offset, count, SocketFlags.None, '\u0289', '\u02D2');
                        host.RefreshDeadline(sent);
                        // Unless mode is 1, the written bytes are recorded through
                        // SetIndexedBytes. When sent is below data.Length, the value from
                        // BufferHelper.F(data, offset, sent) is recorded instead of the whole
                        // array.
                        if (mode != 1)
                        {
                            byte[] dataBuf;
                            if (sent < data.Length)
                            {
                                dataBuf = BufferHelper.F(data, offset, sent);
                            }
                            else
                            {
                                dataBuf = data;
                            }
                            this.SetIndexedBytes(sent, dataBuf);
                        }
                        this.pendingCount += sent;
                        offset += sent;
                        count -= sent;
                        lock (this.SyncRoot)
                        {
                            // Records a timestamp and the running byte count under the lock, for
                            // use by code that samples throughput.
                            this.lastSampleTicks = ArrayCopier2.x();
                            this.bytesSinceSample += sent;
                        }
                        if (!blocking)
                        {
                            break;
                        }
                    }
                    catch (Exception exception)
                    {
                        // 10035 is the Winsock would-block code. Every other failure shuts the
                        // connection down through OnReset when the socket is ready, records it
                        // with SetTarget, and is rethrown.
                        if (!((exception is SocketException) && (OpmlException.GetErrorCode(exception) == 10035)))
                        {
                            OpmlException error = new OpmlException(exception);
                            lock (this.SyncRoot)
                            {
                                this.isClosing = false;
                                if ((this.activeSocket != null) && MelmeTro.AppOps.WebEnd.IsSocketReady(this.activeSocket, 713, '\u02F1'))
                                {
                                    this.OnReset();
                                    this.SetTarget(error);
                                }
                            }
                            throw error;
                        }
                        lock (this.SyncRoot)
                        {
                            // For would-block, a PendingWrite carrying this socket is handed to
                            // WaitForWritable through OnSend. HasWaiter equals blocking, which
                            // tells the worker whether a sender is waiting for it.
                            TcpConnection.PendingWrite pending = new TcpConnection.PendingWrite(this.activeSocket, blocking);
                            MelmeTro.help.odata.pg_mathvalueformatters_rst.y<object, WaitCallback>(this.connState.OnSend, pending, '\u02F9', '\u02D3');
                            if (!blocking)
                            {
                                this.OnWouldBlock();
                                throw new OpmlException(135, "Operation would block.");
                            }
                            // The blocking sender waits until WaitForWritable sets sendBlocked
                            // true, then clears it before retrying. If the wait throws, HasWaiter
                            // is cleared so the worker calls Truncate itself instead of counting
                            // on this sender.
                            while (!this.sendBlocked)
                            {
                                try
                                {
                                    host.WaitUntilDeadline();
                                }
                                catch (Exception)
                                {
                                    pending.HasWaiter = false;
                                    throw;
                                }
                            }
                            this.sendBlocked = false;
                        }
                    }
                }
                // Leaves sendBlocked true after a completed send, so the next send's would-block
                // path starts from a known state.
                this.sendBlocked = true;
            }
            finally
            {
                this.isClosing = false;
                this.worker = null;
            }
        }

        /// <summary>
        /// Prepares a connect: clears PendingError and the buffer indexes, requires a resolved
        /// remote address, and defaults the local address to the wildcard of the chosen family.
        /// </summary>
        protected override void OnConnecting()
        {
            host.PendingError = null;
            this.dataStart = (this.scanPos = this.dataEnd = 0);
            this.state = StateIdle;
            if (this.remoteAddress == null)
            {
                throw new OpmlException(0x66, "The RemoteHost address is invalid.");
            }
            if (this.connState.Address == null)
            {
                this.connState.Address = this.useIPv6 ? IPAddress.IPv6Any : IPAddress.Any;
            }
            // A socket placed in pendingSocket beforehand is adopted as it is. Otherwise a new
            // stream socket is made in the remote address's family, so an IPv6 remote always gets
            // an IPv6 socket.
            if (this.pendingSocket != null)
            {
                this.activeSocket = this.pendingSocket;
                this.pendingSocket = null;
            }
            else
            {
                this.activeSocket = new Socket(this.remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                if (this.HasFlagN())
                {
                    MiscCommand.SetSocketOption(this.activeSocket, SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1, '\u0389', 955);
                }
            }
            // A socket that is not yet reported ready goes to ConnectWorker through the OnClose
            // delegate with the socket as token. A ready one skips binding and connecting.
            if (!MelmeTro.AppOps.WebEnd.IsSocketReady(this.activeSocket, 112, 'H'))
            {
                MelmeTro.help.odata.pg_mathvalueformatters_rst.y<object, WaitCallback>(this.connState.OnClose, this.activeSocket, '\u0325', '\u030F');
            }
            else
            {
                this.OnConnected(this.activeSocket);
            }
        }

        /// <summary>
        /// Binds and connects the socket, recording any failure in lastError, and always ends in
        /// OnConnected, which reports either success or that error. It does nothing if the socket
        /// was replaced before it ran.
        /// </summary>
        private void ConnectWorker(object token)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                if (token != this.activeSocket)
                {
                    return;
                }
                this.connecting = true;
            }
            try
            {
                if (!MelmeTro.AppOps.WebEnd.IsSocketReady(this.activeSocket, 524, '\u0234'))
                {
                    // With no local port and HasFlagB set, it tries ports upward from 512 plus
                    // (ArrayCopier2.x() mod 300) until one binds, below 1000. For example, a
                    // remainder of 100 tries 612 through 999, and if every bind fails lastError
                    // says that all addresses are in use.
                    if ((this.localPort == 0) && this.HasFlagB())
                    {
                        bool flag = false;
                        for (int port = 0x200 + ((int) (ArrayCopier2.x() % ((long) 300))); !flag && (port < 0x3e8); port++)
                        {
                            try
                            {
                                MelmeTro.FeedOps.Filter.BindSocket<Socket, EndPoint>(this.activeSocket, new IPEndPoint(this.connState.Address, port), 822, 801);
                                flag = true;
                            }
                            catch (SocketException)
                            {
                                host.RefreshDeadline(0);
                            }
                        }
                        if (!flag)
                        {
                            this.lastError = new OpmlException(BufferedSocketBase.EventSendCode, "All addresses are in use at this moment.");
                        }
                    }
                    else
                    {
                        try
                        {
                            MelmeTro.FeedOps.Filter.BindSocket<Socket, EndPoint>(this.activeSocket, new IPEndPoint(this.connState.Address, this.localPort), 730, 717);
                        }
                        catch (Exception exception2)
                        {
                            // On Mono a failed bind to port 0 is ignored and the connect still
                            // proceeds. Any other bind failure records an error whose message
                            // depends on whether a local port was given.
                            if (!SessionBase.IsRunningOnMono() || (this.localPort != 0))
                            {
                                if (this.localPort == 0)
                                {
                                    this.lastError = new OpmlException(exception2, BufferedSocketBase.EventSendCode, "Could not bind to LocalAddress.");
                                }
                                else
                                {
                                    this.lastError = new OpmlException(exception2, BufferedSocketBase.EventSendCode, "Could not bind to LocalAddress or LocalPort.");
                                }
                            }
                        }
                    }
                    if (this.lastError == null)
                    {
                        try
                        {
                            // The remote endpoint (remoteAddress with connState.Port) is passed to
                            // EndPointBinder.H only when binding left no error. Its failure is
                            // recorded with code 700 and the exception's message.
                            EndPointBinder.H<EndPoint, Socket>(this.activeSocket, new IPEndPoint(this.remoteAddress, this.connState.Port), 613, 613);
                        }
                        catch (Exception exception4)
                        {
                            this.lastError = new OpmlException(exception4, 700, "Connection failed: " + OperationDispatcher.GetExceptionMessage(exception4, '\u01C5', 490));
                        }
                    }
                }
                this.OnConnected(this.activeSocket);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Pushes every stored option onto a newly connected socket. Each option is set in its own
        /// try, and when setting fails, the socket's current value is read back into the field so
        /// the getters report what the socket really uses.
        /// </summary>
        private void ApplyOptions()
        {
            this.activeSocket.Blocking = this.blockingMode;
            try
            {
                MiscCommand.SetSocketOption(this.activeSocket, SocketOptionLevel.Tcp, SocketOptionName.Debug, this.noDelay ? 1 : 0, '\u011F', 301);
            }
            catch
            {
                try
                {
                    this.noDelay = ((int) this.activeSocket.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug)) == 1;
                }
                catch
                {
                }
            }
            try
            {
                // Goes through SetFlagL so the keep-alive time and interval rules there apply here
                // too.
                this.SetFlagL(this.connState.IsClosed);
            }
            catch
            {
                try
                {
                    this.connState.IsClosed = ((int) this.activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive)) == 1;
                }
                catch
                {
                }
            }
            try
            {
                // Only sizes above 2048 are applied. Smaller stored values leave the socket's own
                // default in place while the field keeps the stored number.
                if (this.connState.RetryCount > 0x800)
                {
                    this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.connState.RetryCount);
                }
            }
            catch
            {
                try
                {
                    this.connState.RetryCount = (int) this.activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
                }
                catch
                {
                }
            }
            try
            {
                if (this.sendBufferSize > 0x800)
                {
                    this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this.sendBufferSize);
                }
            }
            catch
            {
                try
                {
                    this.sendBufferSize = (int) this.activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
                }
                catch
                {
                }
            }
            // Same linger mapping as SetFlagI, but a failure here is ignored and the flag is not
            // read back.
            LingerOption optionValue = null;
            try
            {
                if (this.connState.IsConnected)
                {
                    if (this.lingerTime == 0)
                    {
                        optionValue = new LingerOption(false, 0);
                    }
                    else
                    {
                        optionValue = new LingerOption(true, this.lingerTime);
                    }
                }
                else
                {
                    optionValue = new LingerOption(true, 0);
                }
                this.activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, optionValue);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Tears down the current socket. Receive is shut down first, then it waits for a sender in
        /// another thread to finish, then shuts down send, and then passes the socket to
        /// NetworkConstants.ArrayUtil. Errors are recorded through SetOutput rather than thrown,
        /// and the socket reference and buffer indexes are always cleared.
        /// </summary>
        protected override void OnReset()
        {
            this.hasWritten = false;
            this.readEnabled = false;
            if (this.activeSocket != null)
            {
                // A socket still in ConnectWorker that is not ready skips both shutdown steps and
                // goes straight to the ArrayUtil call.
                if (!this.connecting || MelmeTro.AppOps.WebEnd.IsSocketReady(this.activeSocket, 317, '\u0105'))
                {
                    try
                    {
                        SocketShutdowner.B(this.activeSocket, SocketShutdown.Receive, 1005, 980);
                    }
                    catch (Exception exception)
                    {
                        object obj2 = exception;
                        this.SetOutput(new OpmlException((Exception) obj2));
                    }
                    // Waits while SendOverride is active and the state is neither idle nor
                    // writing. When OnReset is called from the sending thread itself (worker
                    // matches SocketHelper.P()), it breaks out instead of waiting on itself.
                    while (this.isClosing && (this.state != StateIdle) && (this.state != StateWriting))
                    {
                        if (this.worker == SocketHelper.P())
                        {
                            break;
                        }
                        host.WaitUntilDeadline();
                    }
                    try
                    {
                        SocketShutdowner.B(this.activeSocket, SocketShutdown.Send, 995, 986);
                    }
                    catch (Exception exception2)
                    {
                        object obj3 = exception2;
                        this.SetOutput(new OpmlException((Exception) obj3));
                    }
                }
                try
                {
                    NetworkConstants.ArrayUtil(this.activeSocket, '\u0333', 840);
                }
                catch (Exception exception4)
                {
                    object obj4 = exception4;
                    this.SetOutput(new OpmlException((Exception) obj4));
                }
                this.activeSocket = null;
            }
            this.dataStart = (this.scanPos = this.dataEnd = 0);
            this.state = StateIdle;
        }

        /// <summary>
        /// Worker that resolves the local host name into connState.Address and then clears the
        /// Owner token. A call whose token no longer matches Owner does nothing.
        /// </summary>
        private void ResolveLocalHost(object token)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                if (token != this.connState.Owner)
                {
                    return;
                }
                try
                {
                    // The first returned address is the fallback. The loop then prefers the first
                    // entry of the family given by useIPv6, so for a list holding an IPv6 entry
                    // then an IPv4 entry with useIPv6 false, the IPv4 entry wins. An empty list
                    // throws there and becomes PendingError.
                    IPHostEntry entry = Base64Decoder2.ResolveHost(this.connState.Host, 26, '%');
                    this.connState.Address = entry.AddressList[0];
                    for (int i = 0; i < entry.AddressList.Length; i++)
                    {
                        if (entry.AddressList[i].AddressFamily == (this.useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                        {
                            this.connState.Address = entry.AddressList[i];
                            break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    // The failure is stored in host.PendingError for the waiting setter to see.
                    host.PendingError = new OpmlException(exception);
                }
                this.connState.Owner = null;
                SocketHelper.J(this.SyncRoot);
            }
        }

        /// <summary>
        /// Worker for SetAltText: resolves remoteHost with the same family preference as
        /// ResolveLocalHost. It leaves Context for the setter's finally block to clear.
        /// </summary>
        private void ResolveRemoteHost(object token)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                if (token != this.connState.Context)
                {
                    return;
                }
                try
                {
                    IPHostEntry entry = Base64Decoder2.ResolveHost(this.remoteHost, 408, '\u01A7');
                    this.remoteAddress = entry.AddressList[0];
                    for (int i = 0; i < entry.AddressList.Length; i++)
                    {
                        if (entry.AddressList[i].AddressFamily == (this.useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                        {
                            this.remoteAddress = entry.AddressList[i];
                            break;
                        }
                    }
                    // Mode 2 re-derives useIPv6 from the resolved address and drops a local
                    // address of the other family, matching the literal-address path in
                    // SetAltText.
                    if (this.connState.Timeout == 2)
                    {
                        this.useIPv6 = this.remoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
                        if ((this.connState.Address != null) && (this.connState.Address.AddressFamily != this.remoteAddress.AddressFamily))
                        {
                            this.connState.Address = null;
                        }
                    }
                }
                catch (Exception exception)
                {
                    host.PendingError = new OpmlException(exception);
                }
                SocketHelper.J(this.SyncRoot);
            }
        }

        /// <summary>
        /// Completion for receives started in Seek. It finishes the receive and passes the byte
        /// count to FlushStaged. On failure the count stays 0, and the error is stored in lastError
        /// unless it was dropped below.
        /// </summary>
        private void OnReceiveComplete(IAsyncResult result)
        {
            object obj;
            lock (obj = this.SyncRoot)
            {
                try
                {
                    // Copies the host's UI culture and culture names onto the callback thread so
                    // later formatting matches the session. Bad names are ignored.
                    if (!BufferHelper.IsNullOrEmpty(host.GetThreadUICulture()))
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(host.GetThreadUICulture());
                    }
                    if (!BufferHelper.IsNullOrEmpty(host.GetThreadCulture()))
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo(host.GetThreadCulture());
                    }
                }
                catch
                {
                }
                // Completions from an earlier socket are dropped, so a receive that was still
                // pending across a reconnect cannot feed old data into the new connection.
                if (result.AsyncState != this.activeSocket)
                {
                    return;
                }
                int received = 0;
                try
                {
                    received = this.activeSocket.EndReceive(result);
                }
                catch (Exception exception)
                {
                    Exception error = exception;
                    if (this.HasFlagD() && (error is SocketException))
                    {
                        int code = OpmlException.GetErrorCode(error);
                        // With HasFlagD set, operation-aborted (995) and network/connection reset
                        // or abort codes (10052, 10053, 10054) are treated as a quiet close rather
                        // than an error, unless a send is in progress (isClosing).
                        if ((code == 995) || (code == 10052) || (code == 10053) || (code == 10054))
                        {
                            if (!this.isClosing)
                            {
                                error = null;
                            }
                        }
                    }
                    if (error != null)
                    {
                        this.lastError = new OpmlException(error);
                    }
                }
                this.FlushStaged(received);
            }
        }

        /// <summary>
        /// Worker started by SendOverride after a would-block. It polls until the captured socket
        /// is writable, and then sets sendBlocked true to release a waiting sender, or calls
        /// Truncate when no sender waits. If the socket is replaced or cleared it exits without
        /// doing either.
        /// </summary>
        private void WaitForWritable(object token)
        {
            TcpConnection.PendingWrite pending = (TcpConnection.PendingWrite)token;
            object socket = pending.TargetSocket;
            object obj;
            lock (obj = this.SyncRoot)
            {
                while (!this.sendBlocked)
                {
                    if ((this.activeSocket == null) || (socket != this.activeSocket))
                    {
                        return;
                    }
                    try
                    {
                        // Poll errors are swallowed and the loop retries. When no sender waits,
                        // each pass also waits one millisecond through host.WaitForMilliseconds.
                        this.sendBlocked = MelmeTro.help.odata.Connection_rst.PollSocket(this.activeSocket, 1000, SelectMode.SelectWrite, '\u0184', 500);
                        SocketHelper.x(this.SyncRoot, 10);
                        if (!pending.HasWaiter)
                        {
                            host.WaitForMilliseconds(1);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (socket != this.activeSocket)
                {
                    return;
                }
                this.sendBlocked = true;
                if (!pending.HasWaiter)
                {
                    this.Truncate();
                }
                SocketHelper.J(this.SyncRoot);
            }
        }

        /// <summary>
        /// Final step of every connect attempt. A ready socket gets its options, enters the reading
        /// state with both send and receive flags set, and starts reading through Reset. Otherwise
        /// the staged data is cleared and Fail reports lastError, which is then cleared for the
        /// next attempt.
        /// </summary>
        private void OnConnected(object token)
        {
            try
            {
                object obj;
                lock (obj = this.SyncRoot)
                {
                    this.connecting = false;
                    if ((this.activeSocket != null) && MelmeTro.AppOps.WebEnd.IsSocketReady(this.activeSocket, 147, '\u00AB'))
                    {
                        this.ApplyOptions();
                        this.state = StateReading;
                        this.sendBlocked = this.hasWritten = true;
                        this.Shutdown();
                        // Shutdown runs before this check, and a socket replaced in the meantime
                        // stops the method before Reset.
                        if (token != this.activeSocket)
                        {
                            return;
                        }
                        this.Reset();
                    }
                    else
                    {
                        this.ResetStaging();
                        this.Fail(this.lastError);
                        this.lastError = null;
                    }
                    SocketHelper.J(this.SyncRoot);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// State shared between a would-block send and its WaitForWritable worker: the socket the
        /// send targeted, and whether a blocking sender is still waiting.
        /// </summary>
        private sealed class PendingWrite
        {
            public object TargetSocket = null;
            /// <summary>
            /// Cleared by SendOverride when its wait throws, so the worker calls Truncate itself.
            /// </summary>
            public bool HasWaiter = false;

            public PendingWrite(object socket, bool hasWaiter)
            {
                this.TargetSocket = socket;
                this.HasWaiter = hasWaiter;
            }
        }
    }
}
