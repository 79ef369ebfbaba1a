/*
 * Wraps a TCP socket as a connection channel. Address, port, buffer, linger, keep-alive and
 * blocking settings are stored while no socket exists and copied onto the socket once it connects.
 * Host names that are not literal addresses are looked up on the thread pool while the setter
 * waits on the host. Connecting works the same way: OnConnecting queues ConnectInBackground, which
 * binds, connects and hands off to CompleteConnect. Reads start in OnWrite with BeginReceive and
 * finish in OnReceiveCompleted, while BeginSend writes synchronously. Almost every member locks
 * aqf, and each queued worker compares its token (the socket or a fresh object) with the current
 * one, so work queued for a replaced socket or a superseded lookup does nothing.
 */
namespace Asn1Codec
{
    using System;
    using System.Globalization;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    /// <summary>
    /// Several option setters share one pattern: when a connected socket exists the value is pushed
    /// to it at once and socket errors are ignored, and the value is stored in every case so that
    /// ApplySocketOptions can apply it on the next connect.
    /// </summary>
    internal class TcpConnection : SocketChannelBase, IPropertyBag
    {
        // Fields
        private object remoteResolveToken;
        /// <summary>
        /// Port used by ConnectInBackground, returned by RemotePort() only while the socket has no
        /// remote endpoint.
        /// </summary>
        private int remotePort;
        /// <summary>
        /// Name or literal address set through LocalHost(string); empty means OnConnecting binds to
        /// the wildcard address for the current IP family.
        /// </summary>
        private string localHost;
        private int localPort;
        /// <summary>
        /// Defaults to 65536 bytes when GetOsMajor() is below 6, otherwise BufferDefaults.D; it
        /// reaches the socket only when it is above 2048.
        /// </summary>
        private int recvBufferSize;
        /// <summary>
        /// Defaults to 65536 when GetOsMajor() is below 6, otherwise 0x40000 (262144); the same
        /// 2048 threshold applies.
        /// </summary>
        private int sendBufferSize;
        /// <summary>
        /// Seconds passed to LingerOption; with linger enabled, 0 turns lingering off rather than
        /// giving a zero timeout.
        /// </summary>
        private int lingerTime;
        /// <summary>
        /// Written at offset 8 of the KeepAliveValues buffer; 0 means the default 1000 is sent
        /// instead.
        /// </summary>
        private int keepAliveInterval;
        /// <summary>
        /// True from the moment ConnectInBackground claims the socket until CompleteConnect runs;
        /// OnClosing uses it to skip shutdown on a socket whose connect has not finished.
        /// </summary>
        private bool connectPending;
        /// <summary>
        /// The delegates are created once in the constructor: receiveCompleteCallback serves every
        /// BeginReceive and localResolveCallback every local lookup.
        /// </summary>
        private AsyncCallback receiveCompleteCallback;
        private WaitCallback localResolveCallback;
        /// <summary>
        /// Shared settings record. In this class port holds the IPVersion value, isSecure the IPv6
        /// preference, isBlocking the linger flag, connectCallback the remote lookup worker and
        /// receiveCallback the writability waiter.
        /// </summary>
        private WebSocketConnection.SocketOptions options;

        // Methods
        internal TcpConnection(CodecBase host, Socket socket, object owner) : base(host, socket, owner)
        {
            // Every field is reset explicitly, and then the five worker delegates are bound; the
            // lookups, the background connect and the writability wait all run through them on the
            // thread pool.
            this.options = new WebSocketConnection.SocketOptions();
            this.remoteResolveToken = null;
            this.options.remoteAddress = null;
            this.options.state = null;
            this.options.localAddress = null;
            this.options.host = "";
            this.remotePort = 0;
            this.options.isSecure = false;
            this.options.port = 0;
            this.localHost = "";
            this.localPort = 0;
            // Example: when GetOsMajor() returns 5, both buffer sizes start at 0x10000 (65536).
            // From 6 upward the receive size comes from BufferDefaults.D and the send size is
            // 0x40000 (262144).
            this.recvBufferSize = (ProtocolConstants.GetOsMajor() < 6) ? 0x10000 : BufferDefaults.D;
            this.sendBufferSize = (ProtocolConstants.GetOsMajor() < 6) ? 0x10000 : 0x40000;
            // isBlocking here is the LingerEnabled flag, so lingering starts enabled; with
            // lingerTime 0 that gives LingerOption(false, 0) at connect.
            this.options.isBlocking = true;
            this.lingerTime = 0;
            this.IsAsyncPending = false;
            this.options.keepAlive = false;
            // PendingLength holds the keep-alive time and IsAsyncPending the debug flag; both
            // start off.
            this.PendingLength = 0;
            this.keepAliveInterval = 0;
            this.options.noDelay = false;
            this.connectPending = false;
            this.receiveCompleteCallback = null;
            this.options.connectCallback = null;
            this.localResolveCallback = null;
            this.options.receiveCallback = null;
            this.ReadCallback = null;
            this.receiveCompleteCallback = new AsyncCallback(this.OnReceiveCompleted);
            this.localResolveCallback = new WaitCallback(this.ResolveLocalHost);
            this.options.connectCallback = new WaitCallback(this.ResolveRemoteHost);
            this.options.receiveCallback = new WaitCallback(this.WaitForWritable);
            this.ReadCallback = new WaitCallback(this.ConnectInBackground);
        }

        /// <summary>
        /// Reports the live peer address once the socket has a remote endpoint. Otherwise it
        /// returns the host text last given to the setter, which may be a name rather than an
        /// address. A failing endpoint cast is wrapped in PgpException.
        /// </summary>
        public string RemoteHost()
        {
            lock (this.aqf)
            {
                if ((this.ActiveSocket != null) && (this.ActiveSocket.RemoteEndPoint != null))
                {
                    try
                    {
                        return ((IPEndPoint) this.ActiveSocket.RemoteEndPoint).Address.ToString();
                    }
                    catch (Exception exception)
                    {
                        throw new PgpException(exception);
                    }
                }
                return this.options.host;
            }
        }

        /// <summary>
        /// Changing the host is refused while a socket exists. Null becomes an empty string, which
        /// clears the target, so OnConnecting later fails with code 0x66.
        /// </summary>
        public void RemoteHost(string value)
        {
            lock (this.aqf)
            {
                if (this.ActiveSocket != null)
                {
                    throw new PgpException(0x65, "Cannot change the RemoteHost at this time. A connection is in progress.");
                }
                this.options.host = (value == null) ? "" : value;
                this.options.remoteAddress = null;
                if (this.options.host.Length == 0)
                {
                    return;
                }
                // A literal address needs no lookup. In IPVersion mode 2 the IPv6 flag follows the
                // parsed address family, and a local address of the other family is dropped so
                // that OnConnecting picks a matching wildcard.
                if (IPAddress.TryParse(this.options.host, out this.options.remoteAddress))
                {
                    if (this.options.port == 2)
                    {
                        this.options.isSecure = this.options.remoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
                        if ((this.options.localAddress != null) && (this.options.localAddress.AddressFamily != this.options.remoteAddress.AddressFamily))
                        {
                            this.options.localAddress = null;
                        }
                    }
                    return;
                }
                // TryParse leaves the out field null on failure; it is cleared again anyway before
                // the lookup, and the wait below ends only when the worker stores an address.
                this.options.remoteAddress = null;
                // A fresh token per call lets ResolveRemoteHost ignore work items from an earlier
                // call. Clearing the token in finally makes a lookup that finishes after this
                // setter returns do nothing.
                this.remoteResolveToken = new object();
                try
                {
                    this.Host.IsFlagSet();
                    ThreadPool.QueueUserWorkItem(this.options.connectCallback, this.remoteResolveToken);
                    // The caller keeps calling Host.StartSession here until ResolveRemoteHost has
                    // stored an address.
                    while (this.options.remoteAddress == null)
                    {
                        this.Host.StartSession();
                    }
                }
                finally
                {
                    this.remoteResolveToken = null;
                }
            }
        }

        /// <summary>
        /// Same rule as RemoteHost(): the connected endpoint wins, otherwise the configured port is
        /// returned.
        /// </summary>
        public int RemotePort()
        {
            lock (this.aqf)
            {
                if ((this.ActiveSocket != null) && (this.ActiveSocket.RemoteEndPoint != null))
                {
                    try
                    {
                        return ((IPEndPoint) this.ActiveSocket.RemoteEndPoint).Port;
                    }
                    catch (Exception exception)
                    {
                        throw new PgpException(exception);
                    }
                }
                return this.remotePort;
            }
        }

        /// <summary>
        /// When there is no socket endpoint and no local host was set, the machine's own name from
        /// Dns.GetHostName is returned instead of an empty string.
        /// </summary>
        public string LocalHost()
        {
            lock (this.aqf)
            {
                if ((this.ActiveSocket != null) && (this.ActiveSocket.LocalEndPoint != null))
                {
                    try
                    {
                        return ((IPEndPoint) this.ActiveSocket.LocalEndPoint).Address.ToString();
                    }
                    catch (Exception exception)
                    {
                        throw new PgpException(exception);
                    }
                }
                if (this.localHost.Length > 0)
                {
                    return this.localHost;
                }
                return Dns.GetHostName();
            }
        }

        /// <summary>
        /// Mirrors RemoteHost(string) for the bind address, but without the IPVersion mode 2 step.
        /// Its wait also ends when a failed lookup stores an exception in Host.aqc.
        /// </summary>
        public void LocalHost(string value)
        {
            lock (this.aqf)
            {
                if (this.ActiveSocket != null)
                {
                    throw new PgpException(0x45f, "Cannot change the LocalHost at this time. A connection is in progress.");
                }
                if (value == null)
                {
                    value = "";
                }
                this.localHost = value;
                this.options.localAddress = null;
                if (this.localHost.Length == 0)
                {
                    return;
                }
                if (IPAddress.TryParse(this.localHost, out this.options.localAddress))
                {
                    return;
                }
                // options.state is the lookup token that ResolveLocalHost checks; a new object per
                // call makes stale work items return without touching localAddress.
                this.options.state = new object();
                try
                {
                    this.Host.IsFlagSet();
                    ThreadPool.QueueUserWorkItem(this.localResolveCallback, this.options.state);
                    // Because this loop also stops on Host.aqc, a failed lookup leaves
                    // localAddress null, and OnConnecting then falls back to the wildcard address.
                    while ((this.options.localAddress == null) && (this.Host.aqc == null))
                    {
                        this.Host.StartSession();
                    }
                }
                finally
                {
                    this.options.state = null;
                }
            }
        }

        /// <summary>
        /// Returns the bound port once a local endpoint exists, otherwise the configured value; 0
        /// leaves the port choice to ConnectInBackground.
        /// </summary>
        public int LocalPort()
        {
            lock (this.aqf)
            {
                if ((this.ActiveSocket != null) && (this.ActiveSocket.LocalEndPoint != null))
                {
                    try
                    {
                        return ((IPEndPoint) this.ActiveSocket.LocalEndPoint).Port;
                    }
                    catch (Exception exception)
                    {
                        throw new PgpException(exception);
                    }
                }
                return this.localPort;
            }
        }

        /// <summary>
        /// Accepted only while no socket exists. The value is not range checked here, so an
        /// out-of-range port makes the IPEndPoint constructor throw inside the connect try, where
        /// it is recorded as a connection failure.
        /// </summary>
        public void RemotePort(int value)
        {
            lock (this.aqf)
            {
                if (this.ActiveSocket == null)
                {
                    this.remotePort = value;
                }
                else
                {
                    throw new PgpException(100, "Cannot change the RemotePort at this time. A connection is in progress.");
                }
            }
        }

        /// <summary>
        /// 0 means no fixed port: ConnectInBackground then either tries its port range or binds to
        /// port 0.
        /// </summary>
        public void LocalPort(int value)
        {
            lock (this.aqf)
            {
                if (this.ActiveSocket != null)
                {
                    throw new PgpException(0x6a, "Cannot change the LocalPort at this time. A connection is in progress.");
                }
                this.localPort = value;
            }
        }

        /// <summary>
        /// Switching the IPv6 flag also resets the IPVersion value to 1 or 0, so an earlier mode 2
        /// setting is lost.
        /// </summary>
        public void UseIPv6(bool value)
        {
            this.options.isSecure = value;
            this.options.port = value ? 1 : 0;
        }

        public bool UseIPv6()
        {
            return this.options.isSecure;
        }

        /// <summary>
        /// Accepts 0, 1 or 2, and both 1 and 2 start with the IPv6 preference on. In mode 2,
        /// RemoteHost(string) and ResolveRemoteHost then replace the flag with the family of the
        /// chosen address. Example: IPVersion(2) followed by RemoteHost with an IPv4 literal leaves
        /// UseIPv6() false.
        /// </summary>
        public void IPVersion(int value)
        {
            if ((value != 0) && (value != 1) && (value != 2))
            {
                throw new Exception("Invalid IPVersion value.");
            }
            this.options.port = value;
            this.options.isSecure = (value == 1) || (value == 2);
        }

        public int IPVersion()
        {
            return this.options.port;
        }

        /// <summary>
        /// Returns the capacity of the receive buffer that FlushWrite(int) allocates, not the
        /// number of bytes buffered.
        /// </summary>
        public int GetHeaders()
        {
            int length;
            lock (this.aqf)
            {
                length = this.ReceiveBuffer.Length;
            }
            return length;
        }

        /// <summary>
        /// Resizes the receive side. It is refused once connected, and it applies the size to an
        /// unconnected socket if one exists, with no 2048 threshold and without catching errors.
        /// ReceiveBuffer and OverflowBuffer are both replaced by new arrays of the given size, so
        /// their contents are dropped.
        /// </summary>
        public void FlushWrite(int value)
        {
            lock (this.aqf)
            {
                if ((this.ActiveSocket != null) && this.ActiveSocket.Connected)
                {
                    throw new PgpException(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");
                }
                if (this.ActiveSocket != null)
                {
                    this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
                }
                this.recvBufferSize = value;
                this.ReceiveBuffer = new byte[value];
                this.OverflowBuffer = new byte[value];
            }
        }

        /// <summary>
        /// Unlike FlushWrite(int), this records only the socket option size and leaves
        /// ReceiveBuffer alone. Values of 2048 or less are stored but never sent to the socket.
        /// </summary>
        public void RecvBufferSize(int value)
        {
            lock (this.aqf)
            {
                if ((this.ActiveSocket != null) && this.ActiveSocket.Connected)
                {
                    try
                    {
                        if (value > 0x800)
                        {
                            this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
                        }
                    }
                    catch
                    {
                    }
                }
                this.recvBufferSize = value;
            }
        }

        public int RecvBufferSize()
        {
            int size;
            lock (this.aqf)
            {
                size = this.recvBufferSize;
            }
            return size;
        }

        /// <summary>
        /// Same threshold and error handling as RecvBufferSize(int); a value of 2048 or less leaves
        /// the socket's own size in place.
        /// </summary>
        public void SendBufferSize(int value)
        {
            lock (this.aqf)
            {
                if ((this.ActiveSocket != null) && this.ActiveSocket.Connected)
                {
                    try
                    {
                        if (value > 0x800)
                        {
                            this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
                        }
                    }
                    catch
                    {
                    }
                }
                this.sendBufferSize = value;
            }
        }

        public int SendBufferSize()
        {
            int size;
            lock (this.aqf)
            {
                size = this.sendBufferSize;
            }
            return size;
        }

        /// <summary>
        /// Nothing is stored: the option reaches the socket only while IsConnecting() is true, so a
        /// call made at another time has no lasting effect. Unlike most setters, a socket error
        /// here is thrown with code 0xca.
        /// </summary>
        public void OutOfBandInline(bool enabled)
        {
            lock (this.aqf)
            {
                if (this.IsConnecting())
                {
                    try
                    {
                        this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, enabled ? 1 : 0);
                    }
                    catch (Exception exception)
                    {
                        throw new PgpException(0xca, "Could not set OutOfBand: " + exception.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Returns false without querying the socket whenever IsConnecting() is false.
        /// </summary>
        public bool OutOfBandInline()
        {
            lock (this.aqf)
            {
                if (this.IsConnecting())
                {
                    // Read at Socket level, where the setter writes it.
                    return ((int) this.ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline)) != 0;
                }
            }
            return false;
        }

        /// <summary>
        /// With a connected socket there are three cases. Disabled gives LingerOption(true, 0), so
        /// close does not wait for unsent data and the connection is reset. Enabled with lingerTime
        /// 0 gives LingerOption(false, 0). Enabled with lingerTime n gives LingerOption(true, n),
        /// so close waits up to n seconds.
        /// </summary>
        public void LingerEnabled(bool value)
        {
            lock (this.aqf)
            {
                if ((this.ActiveSocket != null) && this.ActiveSocket.Connected)
                {
                    try
                    {
                        LingerOption optionValue = null;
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
                        this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, optionValue);
                    }
                    catch
                    {
                    }
                }
                // The flag is kept in options.isBlocking, which is the linger setting and not the
                // socket's blocking mode.
                this.options.isBlocking = value;
            }
        }

        public bool LingerEnabled()
        {
            bool enabled;
            lock (this.aqf)
            {
                enabled = this.options.isBlocking;
            }
            return enabled;
        }

        /// <summary>
        /// Stores the time and re-applies the current linger flag, so a new time takes effect on a
        /// connected socket at once; the field is written before LingerEnabled takes the lock.
        /// </summary>
        public void LingerTime(int value)
        {
            this.lingerTime = value;
            this.LingerEnabled(this.options.isBlocking);
        }

        public int LingerTime()
        {
            int time;
            lock (this.aqf)
            {
                time = this.lingerTime;
            }
            return time;
        }

        /// <summary>
        /// When enabling with a custom time or interval, the socket gets the KeepAliveValues
        /// control. Otherwise only the plain on/off option is set and the system timings apply.
        /// </summary>
        public void KeepAlive(bool value)
        {
            lock (this.aqf)
            {
                if ((this.ActiveSocket != null) && this.ActiveSocket.Connected)
                {
                    try
                    {
                        if (value && ((this.PendingLength > 0) || (this.keepAliveInterval > 0)))
                        {
                            // The 12-byte input holds three unsigned 32-bit values: on/off at
                            // offset 0, the time at offset 4 (PendingLength, or 0x6ddd00 =
                            // 7,200,000 when unset) and the interval at offset 8
                            // (keepAliveInterval, or 1000). Example: KeepAliveTime(5000) with no
                            // interval gives 1, 5000, 1000.
                            byte[] optionValue = new byte[12];
                            BitConverter.GetBytes((uint) (value ? 1 : 0)).CopyTo(optionValue, 0);
                            BitConverter.GetBytes((uint) ((this.PendingLength > 0) ? this.PendingLength : 0x6ddd00)).CopyTo(optionValue, 4);
                            BitConverter.GetBytes((uint) ((this.keepAliveInterval > 0) ? this.keepAliveInterval : 0x3e8)).CopyTo(optionValue, 8);
                            this.ActiveSocket.IOControl(IOControlCode.KeepAliveValues, optionValue, null);
                        }
                        else
                        {
                            this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, value ? 1 : 0);
                        }
                    }
                    catch
                    {
                    }
                }
                this.options.keepAlive = value;
            }
        }

        public bool KeepAlive()
        {
            bool keepAlive;
            lock (this.aqf)
            {
                keepAlive = this.options.keepAlive;
            }
            return keepAlive;
        }

        /// <summary>
        /// A positive time forces keep-alive on. Setting 0 keeps it on if an interval is set or it
        /// was already enabled, so this never turns keep-alive off. The nested call to KeepAlive
        /// takes the lock again, which Monitor allows on the same thread.
        /// </summary>
        public void KeepAliveTime(int value)
        {
            lock (this.aqf)
            {
                this.PendingLength = value;
                this.KeepAlive((value > 0) || (this.keepAliveInterval > 0) || this.options.keepAlive);
            }
        }

        public int KeepAliveTime()
        {
            int time;
            lock (this.aqf)
            {
                time = this.PendingLength;
            }
            return time;
        }

        /// <summary>
        /// Same as KeepAliveTime(int) for the interval: a positive value forces keep-alive on, and
        /// 0 never turns it off.
        /// </summary>
        public void KeepAliveInterval(int value)
        {
            lock (this.aqf)
            {
                this.keepAliveInterval = value;
                this.KeepAlive((this.PendingLength > 0) || (value > 0) || this.options.keepAlive);
            }
        }

        public int KeepAliveInterval()
        {
            int interval;
            lock (this.aqf)
            {
                interval = this.keepAliveInterval;
            }
            return interval;
        }

        /// <summary>
        /// Sets the TCP-level debug option; IsAsyncPending holds the flag between connections.
        /// </summary>
        public void DebugMode(bool value)
        {
            lock (this.aqf)
            {
                if ((this.ActiveSocket != null) && this.ActiveSocket.Connected)
                {
                    try
                    {
                        this.ActiveSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, value);
                    }
                    catch
                    {
                    }
                }
                this.IsAsyncPending = value;
            }
        }

        public bool DebugMode()
        {
            bool debug;
            lock (this.aqf)
            {
                debug = this.IsAsyncPending;
            }
            return debug;
        }

        /// <summary>
        /// The socket is changed only while IsConnecting() is true. BlockingMode is stored in every
        /// case, and ApplySocketOptions copies it to the socket after connect.
        /// </summary>
        public void SetBlocking2(bool value)
        {
            lock (this.aqf)
            {
                if (this.IsConnecting())
                {
                    this.ActiveSocket.Blocking = value;
                }
                this.BlockingMode = value;
            }
        }

        /// <summary>
        /// When a socket exists, its live value wins over the stored BlockingMode, so the two can
        /// differ if SetBlocking2 ran while IsConnecting() was false.
        /// </summary>
        public bool IsBlocking()
        {
            lock (this.aqf)
            {
                if (this.ActiveSocket != null)
                {
                    return this.ActiveSocket.Blocking;
                }
                return this.BlockingMode;
            }
        }

        /// <summary>
        /// The connection state comes from the base GetCompressionId().
        /// </summary>
        public bool IsConnected()
        {
            return this.GetCompressionId();
        }

        /// <summary>
        /// Starts the next read when HasData is set and GetFreeSpace() reports room. HasData is
        /// cleared before the read begins and is set again by the Handler path below and by
        /// CompleteConnect; while it is false, further calls do nothing.
        /// </summary>
        public override void OnWrite()
        {
            if (this.HasData)
            {
                int count = this.GetFreeSpace();
                if (count > 0)
                {
                    this.HasData = false;
                    byte[] buffer = this.ReceiveBuffer;
                    int offset = this.WritePosition;
                    // With a Handler, EI() picks the path. When it returns true, the receive
                    // buffer and WritePosition go to Handler.B, and its result is passed to Host.r
                    // and advances WritePosition through WrapIndex; ProcessSend then runs with no
                    // socket read. When it returns false, the socket read targets OverflowBuffer
                    // from offset 0 over its full length.
                    if (this.Handler != null)
                    {
                        if (this.Handler.EI())
                        {
                            int read = this.Handler.B(buffer, offset, count);
                            this.Host.r(1, buffer, offset, read);
                            this.WritePosition = this.WrapIndex(this.WritePosition, read);
                            this.HasData = true;
                            this.ProcessSend();
                            return;
                        }
                        buffer = this.OverflowBuffer;
                        offset = 0;
                        count = this.OverflowBuffer.Length;
                    }
                    try
                    {
                        // The socket is passed as the async state so that OnReceiveCompleted can
                        // drop a completion that belongs to a socket replaced since.
                        this.ActiveSocket.BeginReceive(buffer, offset, count, SocketFlags.None, this.receiveCompleteCallback, this.ActiveSocket);
                    }
                    catch (Exception exception)
                    {
                        this.OnFault(new PgpException(exception));
                        try
                        {
                            // A failed start is reported through OnFault and never thrown. A
                            // suspended but still connected channel is marked ResumePending
                            // instead of being disconnected.
                            if (this.IsSuspended && this.IsConnected())
                            {
                                this.ResumePending = true;
                            }
                            else
                            {
                                this.Disconnect(false, false);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends synchronously with the out-of-band flag. Null or empty data, or a call while
        /// IsConnecting() is false, is ignored silently, and socket errors are rethrown as
        /// PgpException with code 0.
        /// </summary>
        public void SendUrgentData(byte[] data)
        {
            if ((data != null) && (data.Length > 0) && this.IsConnecting())
            {
                try
                {
                    this.ActiveSocket.Send(data, 0, data.Length, SocketFlags.OutOfBand);
                }
                catch (Exception exception)
                {
                    throw new PgpException(0, "Error sending TCP urgent data: " + exception.Message);
                }
            }
        }

        /// <summary>
        /// Despite its name, this sends synchronously on the calling thread. It loops until count
        /// bytes are written, or stops after one Send when wait is false. Sequence counts the bytes
        /// written in this call, and IsClosing with ReceiveThread mark the send as in progress for
        /// OnClosing.
        /// </summary>
        public override void BeginSend(byte[] data, int offset, int count, int mode, bool wait)
        {
            this.Sequence = 0;
            try
            {
                this.IsClosing = true;
                this.ReceiveThread = HashtableUtil.K();
                // The socket is captured up front; if ActiveSocket is replaced or cleared during a
                // wait, the send fails with ErrorNotConnected rather than writing to a new
                // connection.
                IDisposable socket = this.ActiveSocket;
                while (count > 0)
                {
                    lock (this.aqf)
                    {
                        // Poll takes microseconds, so each pass waits up to 1 ms for writability
                        // before calling Host.StartSession. The loop ends on a stored LastError,
                        // when the socket changes, or at once when wait is false.
                        while ((this.LastError == null) && wait && (this.ActiveSocket != null) && ((object) socket == (object) this.ActiveSocket) && !this.ActiveSocket.Poll(1000, SelectMode.SelectWrite))
                        {
                            this.Host.StartSession();
                        }
                        if (this.LastError != null)
                        {
                            // An error recorded elsewhere, such as by a failed connect or receive,
                            // reaches the sender here.
                            throw this.LastError;
                        }
                        this.WaitForRate();
                        if (((object) (socket as Socket) != (object) this.ActiveSocket) || (this.ActiveSocket == null))
                        {
                            throw new PgpException(this.ErrorNotConnected, "Action impossible while not connected.");
                        }
                    }
                    try
                    {
                        // Send may write fewer bytes than asked; offset and count advance by the
                        // amount actually sent.
                        int sent = this.ActiveSocket.Send(data, offset, count, SocketFlags.None);
                        this.Host.ReportProgress(sent);
                        // Unless mode is 1, the written bytes go to OnReceivedPacket. When fewer
                        // bytes than the whole array were sent, CopySegment(data, offset, sent) is
                        // passed instead. Example: offset 0, a 100-byte array and 60 bytes sent
                        // passes the 60-byte segment.
                        if (mode != 1)
                        {
                            byte[] buffer = (sent < data.Length) ? TextCodec3.CopySegment(data, offset, sent) : data;
                            this.OnReceivedPacket(sent, buffer);
                        }
                        this.Sequence += sent;
                        offset += sent;
                        count -= sent;
                        lock (this.aqf)
                        {
                            this.windowTimestamp = ArrayCopier.P();
                            this.WindowBytes += sent;
                        }
                        if (!wait)
                        {
                            break;
                        }
                    }
                    catch (Exception exception)
                    {
                        // Only a SocketException whose code is 0x2733 is retried. Any other
                        // failure closes a connected socket through OnClosing and OnClose and is
                        // rethrown wrapped.
                        if (!((exception is SocketException) && (PgpException.d(exception) == 0x2733)))
                        {
                            PgpException error = new PgpException(exception);
                            lock (this.aqf)
                            {
                                this.IsClosing = false;
                                if ((this.ActiveSocket != null) && this.ActiveSocket.Connected)
                                {
                                    this.OnClosing();
                                    this.OnClose(error);
                                }
                            }
                            throw error;
                        }
                        lock (this.aqf)
                        {
                            // For that code, WaitForWritable is queued with the socket and the
                            // wait flag. Without wait, the caller gets code 0x87 right away after
                            // OnBlocked, and the queued worker later calls OnConnected once the
                            // socket is writable.
                            AsyncSendState state = new AsyncSendState(this.ActiveSocket, wait);
                            ThreadPool.QueueUserWorkItem(this.options.receiveCallback, state);
                            if (!wait)
                            {
                                this.OnBlocked();
                                throw new PgpException(0x87, "Operation would block.");
                            }
                            // With wait, the thread keeps calling Host.StartSession until
                            // WaitForWritable sets Blocked, then clears it and retries the Send.
                            // If StartSession throws, Completed is cleared so that the worker
                            // still calls OnConnected.
                            while (!this.Blocked)
                            {
                                try
                                {
                                    this.Host.StartSession();
                                }
                                catch (Exception e)
                                {
                                    state.Completed = false;
                                    throw e;
                                }
                            }
                            this.Blocked = false;
                        }
                    }
                }
                // Blocked ends true after a finished send, the same state CompleteConnect sets on
                // connect.
                this.Blocked = true;
            }
            finally
            {
                // The finally clears the in-progress markers even when the send throws, so
                // OnClosing does not wait on a send that has ended.
                this.IsClosing = false;
                this.ReceiveThread = null;
            }
        }

        /// <summary>
        /// Resets the positions and the host error, checks that RemoteHost produced an address, and
        /// picks the wildcard local address matching the IPv6 flag when none was set.
        /// </summary>
        protected override void OnConnecting()
        {
            this.Host.aqc = null;
            this.ReceiveStart = this.ReadPosition = this.WritePosition = 0;
            this.ConnectState = 0;
            if (this.options.remoteAddress == null)
            {
                throw new PgpException(0x66, "The RemoteHost address is invalid.");
            }
            if (this.options.localAddress == null)
            {
                this.options.localAddress = this.options.isSecure ? IPAddress.IPv6Any : IPAddress.Any;
            }
            // A socket in BaseSocket is used once and then cleared. Otherwise a new stream socket
            // is made in the remote address family, with ReuseAddress when GetKeepOpen() is true.
            if (this.BaseSocket != null)
            {
                this.ActiveSocket = this.BaseSocket;
                this.BaseSocket = null;
            }
            else
            {
                this.ActiveSocket = new Socket(this.options.remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                if (this.GetKeepOpen())
                {
                    this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
                }
            }
            // A socket that is already connected skips the background connect and goes straight to
            // CompleteConnect on this thread. Otherwise the socket itself is the token for
            // ConnectInBackground.
            if (!this.ActiveSocket.Connected)
            {
                ThreadPool.QueueUserWorkItem(this.ReadCallback, this.ActiveSocket);
            }
            else
            {
                this.CompleteConnect(this.ActiveSocket);
            }
        }

        /// <summary>
        /// Runs on the thread pool. The socket check under the lock drops a work item whose socket
        /// was replaced or closed before it started.
        /// </summary>
        private void ConnectInBackground(object state)
        {
            lock (this.aqf)
            {
                if (state != this.ActiveSocket)
                {
                    return;
                }
                this.connectPending = true;
            }
            try
            {
                if (!this.ActiveSocket.Connected)
                {
                    // With no fixed local port and GetNoDelay() true, ports are tried upward from
                    // 512 plus ArrayCopier.P() modulo 300 until one binds or 1000 is reached.
                    // Example: a remainder of 100 tries 612 through 999, and each failed bind
                    // calls Host.ReportProgress(0).
                    if ((this.localPort == 0) && this.GetNoDelay())
                    {
                        bool bound = false;
                        int port = 0x200 + (int) (ArrayCopier.P() % 300L);
                        while (!bound && (port < 0x3e8))
                        {
                            try
                            {
                                this.ActiveSocket.Bind(new IPEndPoint(this.options.localAddress, port));
                                bound = true;
                            }
                            catch (SocketException)
                            {
                                this.Host.ReportProgress(0);
                            }
                            port++;
                        }
                        if (!bound)
                        {
                            // If no port in the range binds, LastError is set and Connect is
                            // skipped; CompleteConnect then reports the failure.
                            this.LastError = new PgpException(0x1389, "All addresses are in use at this moment.");
                        }
                    }
                    else
                    {
                        try
                        {
                            this.ActiveSocket.Bind(new IPEndPoint(this.options.localAddress, this.localPort));
                        }
                        catch (Exception exception)
                        {
                            // With localPort 0, a bind failure is ignored when
                            // BufferDefaults.GetAlgorithm() is true, and Connect then runs on the
                            // unbound socket. With a fixed port the failure always becomes
                            // LastError.
                            if (!BufferDefaults.GetAlgorithm() || (this.localPort != 0))
                            {
                                if (this.localPort == 0)
                                {
                                    this.LastError = new PgpException(exception, 0x1389, "Could not bind to LocalAddress.");
                                }
                                else
                                {
                                    this.LastError = new PgpException(exception, 0x1389, "Could not bind to LocalAddress or LocalPort.");
                                }
                            }
                        }
                    }
                    if (this.LastError == null)
                    {
                        try
                        {
                            // Connect blocks this pool thread until it succeeds or fails; a
                            // failure is kept in LastError rather than thrown.
                            this.ActiveSocket.Connect(new IPEndPoint(this.options.remoteAddress, this.remotePort));
                        }
                        catch (Exception exception)
                        {
                            this.LastError = new PgpException(exception, BufferDefaults.l, "Connection failed: " + exception.Message);
                        }
                    }
                }
                // CompleteConnect runs whether the connect worked or not, with the socket as the
                // token. An exception escaping here is swallowed, because otherwise it would be
                // unhandled on the pool thread.
                this.CompleteConnect(this.ActiveSocket);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Copies the stored settings onto a newly connected socket and is called from
        /// CompleteConnect. Each option is tried separately. When setting one fails, its field is
        /// refreshed from the socket's actual value so the getters match the socket, and a failed
        /// read-back is ignored as well.
        /// </summary>
        private void ApplySocketOptions()
        {
            this.ActiveSocket.Blocking = this.BlockingMode;
            try
            {
                this.ActiveSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, this.IsAsyncPending ? 1 : 0);
            }
            catch
            {
                try
                {
                    this.IsAsyncPending = ((int) this.ActiveSocket.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug)) == 1;
                }
                catch
                {
                }
            }
            try
            {
                this.KeepAlive(this.options.keepAlive);
            }
            catch
            {
                try
                {
                    this.options.keepAlive = ((int) this.ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive)) == 1;
                }
                catch
                {
                }
            }
            try
            {
                // Sizes of 2048 or less are not applied, leaving the socket default, while the
                // field keeps the requested value.
                if (this.recvBufferSize > 0x800)
                {
                    this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, this.recvBufferSize);
                }
            }
            catch
            {
                try
                {
                    this.recvBufferSize = (int) this.ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
                }
                catch
                {
                }
            }
            try
            {
                if (this.sendBufferSize > 0x800)
                {
                    this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, this.sendBufferSize);
                }
            }
            catch
            {
                try
                {
                    this.sendBufferSize = (int) this.ActiveSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
                }
                catch
                {
                }
            }
            // Makes the same linger choice as LingerEnabled(bool), from the stored flag and
            // lingerTime.
            LingerOption optionValue = null;
            try
            {
                if (this.options.isBlocking)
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
                this.ActiveSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, optionValue);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Closes in order: stop receiving, wait for a send in progress, stop sending, then close.
        /// A socket whose background connect is still pending is only closed, since shutdown needs
        /// a connection.
        /// </summary>
        protected override void OnClosing()
        {
            this.HasData = this.IsOpen = false;
            if (this.ActiveSocket != null)
            {
                if (!(this.connectPending && !this.ActiveSocket.Connected))
                {
                    try
                    {
                        this.ActiveSocket.Shutdown(SocketShutdown.Receive);
                    }
                    catch (Exception exception)
                    {
                        this.OnFault(new PgpException(exception));
                    }
                    // The wait lasts while BeginSend has IsClosing set and ConnectState is neither
                    // 0 nor 2. It breaks early when HashtableUtil.K() returns the value BeginSend
                    // stored in ReceiveThread.
                    while (this.IsClosing && (this.ConnectState != 0) && (this.ConnectState != 2))
                    {
                        if (this.ReceiveThread == HashtableUtil.K())
                        {
                            break;
                        }
                        this.Host.StartSession();
                    }
                    try
                    {
                        this.ActiveSocket.Shutdown(SocketShutdown.Send);
                    }
                    catch (Exception exception)
                    {
                        this.OnFault(new PgpException(exception));
                    }
                }
                try
                {
                    this.ActiveSocket.Close();
                }
                catch (Exception exception)
                {
                    this.OnFault(new PgpException(exception));
                }
                // Errors from shutdown or close go to OnFault. The socket reference is cleared in
                // every case, which makes stale pool work items and receive completions return
                // early.
                this.ActiveSocket = null;
            }
            this.ReceiveStart = this.ReadPosition = this.WritePosition = 0;
            this.ConnectState = 0;
        }

        /// <summary>
        /// Pool worker for LocalHost(string). The first address returned is the fallback, and the
        /// first one matching the IPv6 flag replaces it. An empty address list throws on index 0
        /// and, like any lookup error, is stored in Host.aqc, which ends the setter's wait.
        /// </summary>
        private void ResolveLocalHost(object state)
        {
            lock (this.aqf)
            {
                if (state != this.options.state)
                {
                    return;
                }
                try
                {
                    IPHostEntry hostEntry = Dns.GetHostEntry(this.localHost);
                    this.options.localAddress = hostEntry.AddressList[0];
                    for (int i = 0; i < hostEntry.AddressList.Length; i++)
                    {
                        if (hostEntry.AddressList[i].AddressFamily == (this.options.isSecure ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                        {
                            this.options.localAddress = hostEntry.AddressList[i];
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    this.Host.aqc = new PgpException(e);
                }
                // Clearing the token makes any later work item for this call return early.
                this.options.state = null;
                HashtableUtil.K(this.aqf);
            }
        }

        /// <summary>
        /// Same selection as ResolveLocalHost, plus the IPVersion mode 2 step that sets the IPv6
        /// flag from the chosen address. Example: with the flag off and a list holding an IPv6
        /// address and then an IPv4 one, the IPv4 address is chosen; if only IPv6 is present, it
        /// stays as the fallback.
        /// </summary>
        private void ResolveRemoteHost(object state)
        {
            lock (this.aqf)
            {
                if (state != this.remoteResolveToken)
                {
                    return;
                }
                try
                {
                    IPHostEntry hostEntry = Dns.GetHostEntry(this.options.host);
                    this.options.remoteAddress = hostEntry.AddressList[0];
                    for (int i = 0; i < hostEntry.AddressList.Length; i++)
                    {
                        if (hostEntry.AddressList[i].AddressFamily == (this.options.isSecure ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                        {
                            this.options.remoteAddress = hostEntry.AddressList[i];
                            break;
                        }
                    }
                    if (this.options.port == 2)
                    {
                        this.options.isSecure = this.options.remoteAddress.AddressFamily == AddressFamily.InterNetworkV6;
                        if ((this.options.localAddress != null) && (this.options.localAddress.AddressFamily != this.options.remoteAddress.AddressFamily))
                        {
                            this.options.localAddress = null;
                        }
                    }
                }
                catch (Exception e)
                {
                    // On failure remoteAddress stays null. The token is not cleared here, unlike
                    // in ResolveLocalHost; the setter clears it in its finally.
                    this.Host.aqc = new PgpException(e);
                }
                HashtableUtil.K(this.aqf);
            }
        }

        /// <summary>
        /// Completion callback for the BeginReceive in OnWrite. It sets the pool thread's culture
        /// from host settings, drops completions for a replaced socket, and passes the byte count
        /// to base.FlushWrite, which gets 0 when the receive failed.
        /// </summary>
        private void OnReceiveCompleted(IAsyncResult result)
        {
            lock (this.aqf)
            {
                try
                {
                    // The culture names come from Host.GetOutputPath() and
                    // Host.GetCompressionLevel(). An invalid name throws and is ignored, leaving
                    // that culture unchanged.
                    if (!TextCodec3.IsNullOrShort(this.Host.GetOutputPath()))
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo(this.Host.GetOutputPath());
                    }
                    if (!TextCodec3.IsNullOrShort(this.Host.GetCompressionLevel()))
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(this.Host.GetCompressionLevel());
                    }
                }
                catch
                {
                }
                if (result.AsyncState != this.ActiveSocket)
                {
                    return;
                }
                int received = 0;
                try
                {
                    received = this.ActiveSocket.EndReceive(result);
                }
                catch (Exception exception)
                {
                    Exception e = exception;
                    // When GetIsReadable() is true, a SocketException with one of the four listed
                    // codes is ignored unless a send is in progress. Other errors are stored in
                    // LastError, where the next BeginSend throws them.
                    if (this.GetIsReadable() && (e is SocketException))
                    {
                        switch (PgpException.d(e))
                        {
                            case 0x3e3:
                            case 0x2744:
                            case 0x2745:
                            case 0x2746:
                                if (!this.IsClosing)
                                {
                                    e = null;
                                }
                                break;
                        }
                    }
                    if (e != null)
                    {
                        this.LastError = new PgpException(e);
                    }
                }
                base.FlushWrite(received);
            }
        }

        /// <summary>
        /// Pool worker queued by BeginSend after a send fails with code 0x2733. It polls for
        /// writability, up to 1 ms per try, until Blocked turns true, ignores poll errors, and
        /// exits at once if the socket it was queued for has been replaced or closed.
        /// </summary>
        private void WaitForWritable(object state)
        {
            AsyncSendState sendState = (AsyncSendState) state;
            object owner = sendState.Owner;
            lock (this.aqf)
            {
                while (!this.Blocked)
                {
                    if ((this.ActiveSocket == null) || (owner != this.ActiveSocket))
                    {
                        return;
                    }
                    try
                    {
                        this.Blocked = this.ActiveSocket.Poll(1000, SelectMode.SelectWrite);
                        HashtableUtil.X(this.aqf, 10);
                        // While Completed is false, meaning no sender is waiting in BeginSend,
                        // Host.WaitForData(1) is also called on each pass.
                        if (!sendState.Completed)
                        {
                            this.Host.WaitForData(1);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                if (owner != this.ActiveSocket)
                {
                    return;
                }
                this.Blocked = true;
                // Only a send that was not waiting, or whose wait was abandoned, gets the
                // OnConnected call once the socket is writable.
                if (!sendState.Completed)
                {
                    this.OnConnected();
                }
                HashtableUtil.K(this.aqf);
            }
        }

        /// <summary>
        /// Final connect step, called from ConnectInBackground or directly from OnConnecting. On
        /// success it applies the stored options, sets ConnectState to 1 and sets Blocked and
        /// HasData. On failure it resets state, passes LastError to FailWith and clears it so that
        /// BeginSend does not throw it again.
        /// </summary>
        private void CompleteConnect(object state)
        {
            try
            {
                lock (this.aqf)
                {
                    this.connectPending = false;
                    if ((this.ActiveSocket != null) && this.ActiveSocket.Connected)
                    {
                        this.ApplySocketOptions();
                        this.ConnectState = 1;
                        this.Blocked = this.HasData = true;
                        base.GetPasswordString();
                        // If the socket changed during setup, ProcessSend is skipped and the
                        // method returns before the final HashtableUtil.K call.
                        if (state != this.ActiveSocket)
                        {
                            return;
                        }
                        this.ProcessSend();
                    }
                    else
                    {
                        this.ResetState();
                        this.FailWith(this.LastError);
                        this.LastError = null;
                    }
                    HashtableUtil.K(this.aqf);
                }
            }
            catch
            {
            }
        }

        // Nested Types
        private sealed class AsyncSendState
        {
            // Fields
            public object Owner = null;
            /// <summary>
            /// Starts from the wait flag of BeginSend and is cleared when that wait is abandoned;
            /// WaitForWritable calls OnConnected only while it is false.
            /// </summary>
            public bool Completed = false;

            // Methods
            public AsyncSendState(object owner, bool completed)
            {
                this.Owner = owner;
                this.Completed = completed;
            }
        }
    }
}
