/*
 * Runs a TCP listening socket for subclasses. jp(true) picks the local address, then creates and
 * configures the socket. It binds the socket, trying each port of an optional range until one
 * works, and starts a thread running f. That thread accepts clients and hands each to the
 * subclass's jn when ss allows. K is the listening flag shared by that thread and its callers;
 * most reads and changes of it, and of the socket, happen under the lock on ComponentCore.A,
 * released in finally blocks. L stops listening by closing the socket, which ends the accept loop,
 * and f then clears the socket and R.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace kwo170n
{
    internal abstract class RLL : RdL
    {
        /// <summary>
        /// Listener thread, set by jp and cleared at the end of f; L(true) waits for it to be
        /// cleared.
        /// </summary>
        public Thread R;
        private Socket m_socket;
        /// <summary>
        /// Exclusive binding flag, true by default. True asks for ExclusiveAddressUse and turns
        /// ReuseAddress off.
        /// </summary>
        protected internal bool e;
        /// <summary>
        /// Listen backlog; 0 means the default of 50.
        /// </summary>
        protected internal int gwx;
        /// <summary>
        /// True while the accept loop runs. f sets it and L clears it.
        /// </summary>
        protected internal bool K;
        /// <summary>
        /// When set, bo falls back to v() for the local host if none is configured.
        /// </summary>
        protected internal bool j;
        /// <summary>
        /// Turns on the second socket attempt from the local host address.
        /// </summary>
        protected internal bool gwy;
        /// <summary>
        /// Last port bound or tried from the range. It is -1 until a range is used and is reset by
        /// u.
        /// </summary>
        private int m_lastPort;
        /// <summary>
        /// F holds a comma-separated list of ports or ranges, for example "5000-5002,6000".
        /// </summary>
        private EdY.SharedText m_portRange;
        internal RLS b;
        internal StreamWrapperBase gwz;
        internal bool gxa;
        internal int N;
        internal bool W;
        internal int Y;
        internal string x;

        protected internal abstract bool ss();
        protected internal abstract bool jn(Socket socket);

        internal RLL(object owner, object cookie)
            : base(owner, cookie)
        {
            m_portRange = new EdY.SharedText();
            R = null;
            m_socket = null;
            e = true;
            gwx = 0;
            K = false;
            j = false;
            gwy = false;
            m_portRange.F = "";
            m_lastPort = -1;
            F = false;
        }

        internal RLL(object cookie)
            : this(null, cookie)
        {
        }

        /// <summary>
        /// Gets or sets the named settings. A get returns the value as text; a set applies
        /// property.B() and returns empty text. ShareLocalPort is the inverse of BindExclusively,
        /// ServerSocketHandle can only be read, and other names go to the base.
        /// </summary>
        protected internal override string dx(RTZ property)
        {
            if (property.y("BindExclusively"))
            {
                if (property.a())
                {
                    return ConcatProxy.K<object, object>("", this.T(), 'ƹ', 'ǆ') as string;
                }

                Q(property.B());
            }
            else if (property.y("ShareLocalPort"))
            {
                if (property.a())
                {
                    return this.T() ? "false" : "true";
                }

                Q(!property.B());
            }
            else if (property.y("ServerSocketHandle") && property.a())
            {
                return m_socket != null && FBB.K(EQF.F<Socket>(m_socket, 611, 569), IntPtr.Zero, 981, '΄') ? EQF.F<Socket>(m_socket, 156, 198).ToString() : "";
            }
            else if (property.y("UseBackgroundThread"))
            {
                if (property.a())
                {
                    return ConcatProxy.K<object, object>("", F, 'ͨ', '̗') as string;
                }

                F = property.B();
            }
            else
            {
                return base.dx(property);
            }

            return "";
        }

        /// <summary>
        /// Port changes are refused with code 106 while listening. Until the listener stops, bq
        /// reports the socket's value instead of the stored setting.
        /// </summary>
        public override void @do(int value)
        {
            object syncRoot = ((ComponentCore)this).A;
            Yd.w<object>(syncRoot, 994, 981);
            try
            {
                if (K)
                {
                    throw new CodedException(106, "Cannot change LocalPort when Listening is true.");
                }

                base.@do(value);
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 44, 'X');
            }
        }

        /// <summary>
        /// The same guard uses code 107 for the host, and a new value is also passed to ghv.bb
        /// after TextByteUtil.H.
        /// </summary>
        public override void dn(string value)
        {
            object syncRoot = ((ComponentCore)this).A;
            Yd.w<object>(syncRoot, 498, 453);
            try
            {
                if (K)
                {
                    throw new CodedException(107, "Cannot change LocalHost when Listening is true.");
                }

                base.W = value;
                ghv.bb(TextByteUtil.H(value));
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 703, 'ˋ');
            }
        }

        public override int bq()
        {
            object syncRoot = ((ComponentCore)this).A;
            Yd.w<object>(syncRoot, 148, 163);
            try
            {
                // While listening, the value comes from HashtableProxy.u on the socket rather than
                // from the stored setting.
                return K ? HashtableProxy.u(m_socket) : base.bq();
            }
            finally
            {
                MonitorExitProxy.e<object>(syncRoot, 108, '\u0018');
            }
        }

        /// <summary>
        /// Precedence is: the socket's address while listening, then a configured host for which
        /// aR.h is positive, then v() when j is set, and otherwise empty text.
        /// </summary>
        public override string bo()
        {
            object syncRoot = ((ComponentCore)this).A;
            Yd.w<object>(syncRoot, 756, 707);
            try
            {
                if (K)
                {
                    return HashtableProxy.m(m_socket);
                }

                if (base.W != null && aR.h<string>(base.W, 'ǚ', 'ƿ') > 0)
                {
                    return base.W;
                }

                if (j)
                {
                    return v();
                }

                return "";
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        protected internal virtual string v()
        {
            return HashtableProxy.O();
        }

        /// <summary>
        /// Negative values are clamped to 0, which Listen later turns into 50.
        /// </summary>
        public void i(int value)
        {
            gwx = value > 0 ? value : 0;
        }

        public int X()
        {
            return gwx;
        }

        public void Q(bool value)
        {
            e = value;
        }

        public bool T()
        {
            return e;
        }

        public string L()
        {
            return m_portRange.F;
        }

        /// <summary>
        /// Null becomes empty text, which turns ranges off. m_lastPort is reset so the next
        /// activation starts at the first port again.
        /// </summary>
        public void u(string value)
        {
            m_lastPort = -1;
            m_portRange.F = value == null ? "" : value;
        }

        public bool P()
        {
            return K;
        }

        /// <summary>
        /// Starting first tears down any running listener and waits for its thread. For br() 0 or
        /// 1, a certificate from bW() is required; without one, error 282 is thrown before any
        /// socket exists.
        /// </summary>
        public virtual void jp(bool value)
        {
            if (value)
            {
                if (K)
                {
                    D();
                }

                bn();
                if (br() == 1 || br() == 0)
                {
                    if (bW() == null)
                    {
                        throw new CodedException(282, "A valid certificate is required before the server can be activated.");
                    }

                    WU(((ComponentCore)this).u(), mU());
                }

                IPAddress address = null;
                string localHost = bo();
                int localPort = bq();
                Exception createError = null;
                try
                {
                    // The wildcard address of the family chosen by bC() is the start. It is
                    // replaced by the configured host when ContentEncryptionAlgorithmIdentifier.u
                    // parses it. Otherwise it is replaced by the resolved entry's first address of
                    // the wanted family, or else by its first address.
                    address = bC() ? IPAddress.IPv6Any : IPAddress.Any;
                    if (aR.h<string>(localHost, 'ŵ', 'Đ') > 0)
                    {
                        bool notParsed = !ContentEncryptionAlgorithmIdentifier.u<string>(SE.V<string>(localHost, 99, 83), ref address, 'Σ', 'Γ');
                        IPHostEntry hostEntry = notParsed ? (IPHostEntry)nnv.K<string>(localHost, '̜', '̌') : null;
                        if (hostEntry != null && ConnectionDescriptorFragments.T<IPHostEntry>(hostEntry, 'ʥ', 709).Length > 0)
                        {
                            address = ConnectionDescriptorFragments.T<IPHostEntry>(hostEntry, 'ʭ', 717)[0];
                            for (int index = 0; index < ConnectionDescriptorFragments.T<IPHostEntry>(hostEntry, 'ĉ', 361).Length; index++)
                            {
                                if (pC.r<IPAddress>(ConnectionDescriptorFragments.T<IPHostEntry>(hostEntry, '\u0093', 243)[index], 356, 259) == (bC() ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
                                {
                                    address = ConnectionDescriptorFragments.T<IPHostEntry>(hostEntry, '\u000B', 107)[index];
                                    break;
                                }
                            }
                        }
                    }

                    // The socket family follows the chosen address. A host that resolves only to
                    // IPv4 therefore gives an IPv4 socket even when bC() asks for IPv6.
                    m_socket = new Socket(pC.r<IPAddress>(address, 73, 46), SocketType.Stream, ProtocolType.Tcp);
                }
                catch (Exception ex)
                {
                    m_socket = null;
                    // The error is kept so that the failure message below can include it.
                    createError = ex;
                }

                // Fallback used only when no host was configured and gwy is set: if the first
                // socket could not be created, a second family from the local host address is tried.
                try
                {
                    if (m_socket == null && (localHost == null || aR.h<string>(localHost, 'ˤ', 'ʁ') == 0) && gwy)
                    {
                        address = Asn1Codec.IpAddressResolver.GetLocalHostAddress();
                        m_socket = new Socket(pC.r<IPAddress>(address, 94, 57), SocketType.Stream, ProtocolType.Tcp);
                    }
                }
                catch (Exception ex)
                {
                    m_socket = null;
                    createError = ex;
                }

                if (m_socket == null)
                {
                    string message = "Could not create server socket";
                    if (createError != null)
                    {
                        message = RvB.J<string, string, string>(message, ": ", CodedException.P(createError), '¨', 158);
                    }
                    else
                    {
                        message = TwoPartConcatProxy.B<string, string>(message, ".", 'Ͷ', 870);
                    }

                    // The code comes from the SocketException when there is one, and is 0
                    // otherwise.
                    throw new CodedException(createError is SocketException ? CodedException.u(createError) : 0, message);
                }

                try
                {
                    try
                    {
                        // For an IPv6 address with bS() equal to 2, IPv6Only is turned off so IPv4
                        // clients can also connect. A failure here is ignored.
                        if (pC.r<IPAddress>(address, 304, 343) == AddressFamily.InterNetworkV6 && bS() == 2)
                        {
                            MelmeTro.BeldeVio.ReadItem.t<Socket>(m_socket, SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false, 822, 862);
                        }
                    }
                    catch (Exception)
                    {
                    }

                    // ExclusiveAddressUse is set only when gF.B gives null for "Mono.Runtime".
                    if (dbops.MySQLDataAccess.gF.B<string>("Mono.Runtime", false, 'ʂ', 'ʈ') == null)
                    {
                        MelmeTro.ApiOps.Update.x<Socket>(m_socket, SocketOptionLevel.Socket, SocketOptionName.ExclusiveAddressUse, e ? 1 : 0, 614, 556);
                    }

                    // ReuseAddress must end up opposite to e. For example, with e true and
                    // ReuseAddress at 1, reuseDisabled is false and differs from e, so the option
                    // is set to 0. If it were already 0, nothing would be written.
                    bool reuseDisabled = (int)up.T<Socket>(m_socket, SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 'ʕ', 'ˢ') != 1;
                    if (reuseDisabled != e)
                    {
                        MelmeTro.ApiOps.Update.x<Socket>(m_socket, SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, e ? 0 : 1, 155, 209);
                    }
                }
                catch (Exception ex)
                {
                    // Any configuration error drops the socket and fails activation.
                    m_socket = null;
                    string message = TwoPartConcatProxy.B<string, string>("Could not configure server socket: ", CodedException.P(ex), '\t', 25);
                    throw new CodedException(ex is SocketException ? CodedException.u(ex) : 0, message);
                }

                // With a range, the first activation starts at the range's first port. Later
                // activations try the last bound port first, because m_lastPort keeps it.
                if (m_portRange.F != null && aR.h<string>(m_portRange.F, 'ϴ', 'Α') > 0)
                {
                    if (m_lastPort == -1)
                    {
                        m_lastPort = NextPortInRange(m_portRange.F, m_lastPort);
                    }

                    localPort = m_lastPort;
                }

                // Binds and listens, moving to the next port of the range after each failure. Each
                // skipped port is reported through YI. With no range set, or when NextPortInRange
                // returns -1, the last error is thrown with its code.
                while (true)
                {
                    try
                    {
                        SocketBindProxy.E<EndPoint, Socket>(m_socket, new IPEndPoint(address, localPort), 654, 757);
                        SocketListenProxy.t<Socket>(m_socket, gwx == 0 ? 50 : gwx, 207, '\u009F');
                        m_lastPort = localPort;
                        break;
                    }
                    catch (Exception ex)
                    {
                        int errorCode = CodedException.u(ex);
                        string message = TwoPartConcatProxy.B<string, string>("Could not bind server socket: ", CodedException.P(ex), 'Μ', 908);
                        if (m_portRange.F == null || aR.h<string>(m_portRange.F, 'ȡ', 'Ʉ') == 0 || (m_lastPort = NextPortInRange(m_portRange.F, m_lastPort)) == -1)
                        {
                            m_socket = null;
                            throw new CodedException(errorCode, message);
                        }

                        localPort = m_lastPort;
                        YI(errorCode, message);
                    }
                }

                try
                {
                    // The accept thread runs as a background thread when F (UseBackgroundThread)
                    // is set.
                    R = new Thread(new ThreadStart(f));
                    R.IsBackground = F;
                    R.Start();
                    // jp returns only once f has raised K and accepting has begun. A
                    // CodedException here stops the listener before it is rethrown.
                    while (!K)
                    {
                        tK();
                    }
                }
                catch (CodedException ex)
                {
                    D();
                    throw ex;
                }
            }
            else
            {
                if (K)
                {
                    D();
                }
            }
        }

        /// <summary>
        /// Returns the next port after lastPort in a list such as "5000-5002,6000", or -1 when none
        /// is left. Each entry gives its first bound if that is above lastPort, or lastPort + 1 if
        /// lastPort is below its upper bound. Reading the bounds as the ports they spell: -1 gives
        /// 5000, 5000 gives 5001, 5002 passes the first entry and gives 6000, and 6000 gives -1.
        /// Entries where aR.h gives 0, or where it throws, are skipped.
        /// </summary>
        private static int NextPortInRange(string portRange, int lastPort)
        {
            string[] ranges = (string[])TextByteUtil.SR(portRange, ",", true);
            for (int index = 0; index < ranges.Length; index++)
            {
                if (aR.h<string>(ranges[index], 'ͬ', '̉') == 0)
                {
                    continue;
                }

                string[] bounds = (string[])TextByteUtil.SR(ranges[index], "-", true);
                int firstPort = 0;
                int finalPort = 0;
                try
                {
                    if (bounds.Length > 0)
                    {
                        firstPort = aR.h<string>(bounds[0], '͐', '̶');
                        if (firstPort > lastPort)
                        {
                            return firstPort;
                        }
                    }

                    if (bounds.Length > 1)
                    {
                        finalPort = aR.h<string>(bounds[1], '\u0094', 'ò');
                        if (lastPort < finalPort)
                        {
                            return lastPort + 1;
                        }
                    }
                    else
                    {
                        if (firstPort == lastPort)
                        {
                            continue;
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return -1;
        }

        /// <summary>
        /// Stops listening and waits for the accept thread to finish.
        /// </summary>
        protected internal void D()
        {
            this.L(true);
        }

        /// <summary>
        /// Returns at once when K is clear and no thread exists. Otherwise it clears K and shuts
        /// down and closes the listening socket, so the blocked accept in f fails and its loop
        /// ends. With wait set, it spins on tK until f has cleared R.
        /// </summary>
        protected internal virtual void L(bool wait)
        {
            object syncRoot = ((ComponentCore)this).A;
            Yd.w<object>(syncRoot, 163, 148);
            try
            {
                if (!K && R == null)
                {
                    return;
                }

                K = false;
                if (m_socket != null)
                {
                    try
                    {
                        // Errors from the shutdown are ignored so that the close below still runs.
                        FFE.e<Socket>(m_socket, SocketShutdown.Receive, 781, 877);
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        HT.f<Socket>(m_socket, 869, '̆');
                    }
                    catch (IOException)
                    {
                    }
                }

                HashtableProxy.S(((ComponentCore)this).A);
                if (wait)
                {
                    while (R != null)
                    {
                        tK();
                    }
                }
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }
        }

        /// <summary>
        /// Accept loop run on R. K is read under the lock before each accept. Each accepted client
        /// is handled under the lock and closed when ss refuses it, when jn returns false, or when
        /// jn throws. SocketException and IOException are swallowed without logging; other errors
        /// are logged through YI, and the loop goes on while K holds.
        /// </summary>
        protected internal virtual void f()
        {
            K = true;
            object syncRoot;
            while (K)
            {
                bool listening;
                syncRoot = ((ComponentCore)this).A;
                Yd.w<object>(syncRoot, 482, 469);
                try
                {
                    listening = K;
                }
                finally
                {
                    MonitorExitProxy.e<object>(syncRoot, 538, 'ɮ');
                }

                if (!listening)
                {
                    break;
                }

                try
                {
                    Socket client = FYM.e<Socket>(m_socket, 'Ĵ', 336) as Socket;
                    syncRoot = ((ComponentCore)this).A;
                    Yd.w<object>(syncRoot, 128, 183);
                    try
                    {
                        // A refused client is logged as out of connection slots and closed at
                        // once.
                        if (!ss())
                        {
                            YI(0, "Out of connection slots.");
                            try
                            {
                                FFE.e<Socket>(client, SocketShutdown.Both, 1003, 907);
                            }
                            catch (Exception)
                            {
                            }

                            try
                            {
                                HT.f<Socket>(client, 854, '̵');
                            }
                            catch (Exception)
                            {
                            }
                        }
                        else
                        {
                            try
                            {
                                if (!this.jn(client))
                                {
                                    try
                                    {
                                        FFE.e<Socket>(client, SocketShutdown.Both, 801, 833);
                                    }
                                    catch (Exception)
                                    {
                                    }

                                    try
                                    {
                                        HT.f<Socket>(client, 135, 'ä');
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // When jn throws, the client is closed and the error is both
                                // logged and passed to dl.
                                try
                                {
                                    FFE.e<Socket>(client, SocketShutdown.Both, 718, 686);
                                }
                                catch (Exception)
                                {
                                }

                                try
                                {
                                    HT.f<Socket>(client, 728, 'ʻ');
                                }
                                catch (Exception)
                                {
                                }

                                string message = TwoPartConcatProxy.B<string, string>("Listening error: ", CodedException.P(ex), 'Α', 897);
                                YI(0, message);
                                dl(ex);
                            }
                        }
                    }
                    finally
                    {
                        MonitorExitProxy.e<object>(syncRoot, 28, 'h');
                    }
                }
                catch (SocketException)
                {
                }
                catch (IOException)
                {
                }
                catch (Exception ex)
                {
                    YI(0, CodedException.P(ex));
                }
            }

            // After the loop, the socket reference is dropped under the lock. R is cleared last,
            // which lets a waiting L(true) return.
            syncRoot = ((ComponentCore)this).A;
            Monitor.Enter(syncRoot);
            try
            {
                m_socket = null;
                HashtableProxy.S(((ComponentCore)this).A);
            }
            finally
            {
                Monitor.Exit(syncRoot);
            }

            R = null;
        }
    }
}
