/*
 * Implements a TCP client connection that wraps a channel object (ghv) and adds a connection state
 * machine, proxy traversal and optional TLS. The proxy kinds are an HTTP CONNECT tunnel with
 * Basic, Digest or NTLM/Negotiate authentication, SOCKS4, SOCKS4a and SOCKS5. A connect goes
 * Ft(true) → v → ghv.Yb; the channel then calls jP once TCP is up, and jP either completes at once
 * or sends the first proxy request. Replies come back through Wi, which routes them to the
 * matching proxy handler until CompleteConnection → StartSslIfNeeded → jr(null) sets qY to 2;
 * after that Wi serves line reads and data events. qY (0 disconnected, 1 connecting, 2 connected,
 * 3 disconnecting), qw (proxy handshake step) and hn (SSL progress, 3 = done) are shared by all of
 * these. Public mutators lock base.A, and events raised off the ggl thread are queued on state.o
 * and waited for with TC.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;

namespace kwo170n
{
    /// <summary>
    /// Connection component built on RdS. It also acts as an Ewa sink, so nU and j can be called on
    /// it and forwarded to eventSink, and a parent object passed to dp can be both the event
    /// listener (EYn) and the sink.
    /// </summary>
    internal class RdL : RdS, Rdv, Ewa
    {
        /// <summary>
        /// Several of these public codes match literal codes thrown below: 100 RemotePort change,
        /// 101 RemoteHost change, 104 already connected, 106 LocalPort change, 107 LocalHost
        /// change, 211 and 212 wrong state, 223 and 281 certificate checks, 1105 already
        /// connecting. e (1117) is the code for every "not connected" error.
        /// </summary>
        public const int gha = 100;

        public const int x = 101;

        public const int q = 102;

        public const int h = 104;

        public const int ghb = 106;

        public const int f = 107;

        public const int ghc = 109;

        public const int ghd = 112;

        public const int R = 113;

        public const int ghe = 116;

        public const int ghf = 117;

        public const int ghg = 135;

        public const int n = 143;

        public const int p = 211;

        public const int ghh = 212;

        public const int ghi = 223;

        public const int ghj = 276;

        public const int ghk = 281;

        public const int ghl = 282;

        public const int A = 1000;

        public const int ghm = 1105;

        public const int e = 1117;

        public const int Y = 1118;

        public const int ghn = 1120;

        public const int t = 13001;

        public const int gho = 13003;

        /// <summary>
        /// Code used for "Connection closed." when a line read loses the connection, and for failed
        /// connects and SSL disconnects when no stored error (gga) exists.
        /// </summary>
        public const int xK = 32000;

        /// <summary>
        /// Code carried by every proxy/firewall handshake failure, including SOCKS, tunnel, Digest
        /// and NTLM errors, and passed to YI with the offending status line.
        /// </summary>
        public const int xx = 118;

        public const int xq = 0;

        public const int xh = 1;

        public const int xm = 2;

        public const int xf = 3;

        public const int xC = 4;

        public const int xS = 5;

        /// <summary>
        /// The masks 3, 12, 48, 192, 768, 3072 and 12288 are two-bit fields at successive bit
        /// positions. Only xB (12288) is tested here, in dk, and xL is passed as an argument in
        /// ValidateTls12SignatureAlgorithms.
        /// </summary>
        public const int xR = 8;

        public const int xv = 6;

        public const int xO = 7;

        public const int xL = 12;

        public const int xn = 48;

        public const int xp = 192;

        public const int xi = 768;

        public const int xg = 3072;

        public const int xB = 12288;

        public const int xu = 0;

        public const int xD = 1;

        public const int xA = 2;

        public const int xJ = 3;

        /// <summary>
        /// EncodeSocksAddress writes the same address-type bytes: 1 for a dotted numeric address
        /// and 3 for a length-prefixed name. ReadSocks5AddressHeader also accepts 4 in SOCKS5
        /// replies.
        /// </summary>
        private const byte AddressTypeIPv4 = 1;

        private const byte AddressTypeDomain = 3;

        private const int SslStateNone = 0;

        private const int SslStateStarted = 1;

        private const int SslStatePending = 2;

        private const int SslStateComplete = 3;

        private const int Socks5StateNone = 0;

        private const int Socks5StateGreeting = 1;

        private const int Socks5StateAuthenticating = 2;

        private const int Socks5StateRequesting = 3;

        private const int Socks5StateReadingAddress = 4;

        private const int NtlmStateNone = 0;

        private const int NtlmStateRequestSent = 1;

        private const int NtlmStateReadingHeaders = 2;

        private const int NtlmStateReadingBody = 3;

        private const int NtlmStateAuthenticating = 4;

        private const int NtlmStateComplete = 5;

        private const int NtlmStateReadingChunkSize = 6;

        private const int DigestStateNone = 0;

        private const int DigestStateRequestSent = 1;

        private const int DigestStateReadingHeaders = 2;

        private const int DigestStateReadingBody = 3;

        private const int DigestStateSendingCredentials = 4;

        private const int DigestStateAuthenticating = 5;

        private const int DigestStateComplete = 6;

        private const int DigestStateReadingChunkSize = 7;

        /// <summary>
        /// connectMode is set to 1 by v when the caller waits inside v for the state to change, and
        /// to 2 when v returns at once. Handshake failures reset qY to 0 only in mode 1, so the
        /// waiting loop in v can exit.
        /// </summary>
        private const int ConnectModeBlocking = 1;

        private const int ConnectModeAsync = 2;

        private const string HttpVersion = "HTTP/1.0";

        /// <summary>
        /// A SOCKS4 reply byte of 90 means success. Codes above it index socks4Errors as code - 90,
        /// so 91 maps to entry 1.
        /// </summary>
        private const int Socks4RequestGranted = 90;

        /// <summary>
        /// An SSLProvider value equal to this (compared with TextByteUtil.Be) clears the static
        /// ComponentCore.l flag instead of storing a provider name. bc reports it whenever u() is
        /// true.
        /// </summary>
        private const string InternalProvider = "Internal";

        /// <summary>
        /// Indexed directly by the SOCKS5 reply code (1 to 8). Codes past the end raise an
        /// exception, which ProcessSocks5Response turns into "Unassigned".
        /// </summary>
        private static string[] socks5Errors;

        private static string[] socks4Errors;

        /// <summary>
        /// Bytes of "*". A trusted or stored certificate whose thumbprint equals these bytes
        /// accepts any server certificate in j.
        /// </summary>
        private static byte[] anyThumbprint;

        private int connectMode;

        /// <summary>
        /// The receive-enable setting the caller asked for. It is pushed to the channel only while
        /// connected, so the handshake code can switch receiving on and off freely;
        /// StartSslIfNeeded reapplies it once the connection completes.
        /// </summary>
        private bool acceptData;

        /// <summary>
        /// Defaults to 2048. FG pushes it to the channel at once, but the proxy handshakes
        /// overwrite the channel value with fixed block sizes, so RestoreTransferSettings puts this
        /// value back after the handshake.
        /// </summary>
        private int maxLineLength;

        /// <summary>
        /// The target host. SendSocks4Connect may replace it with a resolved address, and a SOCKS5
        /// BIND replaces it with the peer address from the second reply.
        /// </summary>
        private string remoteHost;

        /// <summary>
        /// Local port reported by bq while connected, when nonzero; SOCKS5 BIND fills it from the
        /// first reply.
        /// </summary>
        protected internal int hx;

        /// <summary>
        /// LocalHost as the caller set it; bo returns it while connected if non-empty. In BIND mode
        /// it receives the bound address from the first SOCKS5 reply, and an empty W is how
        /// ReadSocks5Address recognises that first reply.
        /// </summary>
        protected internal string W;

        /// <summary>
        /// Set by FireReadyToSend, cleared by TF and read by gm.
        /// </summary>
        protected internal bool ghu;

        /// <summary>
        /// The channel that performs all socket, buffering and TLS work. The constructor creates it
        /// as an RHC, GV disposes it, and almost every property below is a thin locked wrapper
        /// around one of its members.
        /// </summary>
        protected RHX ghv;

        /// <summary>
        /// Domain passed to the NTLM/Negotiate context each time B builds a token.
        /// </summary>
        protected internal string authDomain;

        /// <summary>
        /// Applied to the auth context through state.K.P before every token B produces; defaults to
        /// true.
        /// </summary>
        private bool noLmResponse;

        /// <summary>
        /// UseSystemSSPI flag. It is read only when B first creates the RTn context, so changing it
        /// later affects only a new context.
        /// </summary>
        protected internal bool U;

        /// <summary>
        /// Starts enabled or disabled according to the operating-system check in the constructor.
        /// Like U, it is captured when the RTn context is created.
        /// </summary>
        protected internal bool useExtendedProtection;

        /// <summary>
        /// The SSL start mode YD(true) switches to; YD(false) switches back to 3.
        /// </summary>
        protected internal int hq;

        private string kerberosSpn;

        /// <summary>
        /// Proxy settings. Its m() value selects the handshake in jP and Wi: 1 tunnel, 2 SOCKS4, 3
        /// SOCKS5, 4 or 5 NTLM/Negotiate, 6 SOCKS4a, 8 Digest, 0 none. Fe may set it to null, and
        /// the config-string paths recreate it on demand.
        /// </summary>
        protected internal RLg firewallConfig;

        private RHi digestAuth;

        /// <summary>
        /// Status line of the proxy's CONNECT reply. It is set to null when a handshake starts, so
        /// ProcessTunnelResponse can tell the first line from the header lines that follow.
        /// </summary>
        private byte[] tunnelResponse;

        protected internal bool closeStreamsAfterTransfer;

        /// <summary>
        /// True only while FL is sending a file. gb then reports hf, the running byte count,
        /// instead of the channel's pending count; cx and Fi clear it.
        /// </summary>
        private bool sendingFile;

        /// <summary>
        /// When positive, it replaces ggi for the duration of a waited connect in v and also
        /// becomes the SSL negotiation timeout in StartSslIfNeeded.
        /// </summary>
        private int connectionTimeout;

        /// <summary>
        /// Cipher strength, default 40, handed to the platform TLS engine.
        /// </summary>
        internal int hS;

        internal int hR;

        internal int hv;

        /// <summary>
        /// The SSL session object this instance is responsible for disposing. jh replaces it when
        /// the channel reports a different session, and GV disposes it.
        /// </summary>
        private object ownedSession;

        /// <summary>
        /// Cipher suite list, ';'-separated. "*" makes WU skip validation. Both SSLAlgorithmList
        /// and SSLEnabledCipherSuites read and write it.
        /// </summary>
        public string M;

        /// <summary>
        /// Enabled-protocol bit mask (default 4032), handed to the negotiator through sF; dk sets
        /// it.
        /// </summary>
        public int hO;

        public int hL;

        /// <summary>
        /// Session offered for resumption. NegotiateSsl discards it when its type does not belong
        /// to the engine in use (RiS for platform, TlsSessionEntry for internal).
        /// </summary>
        private object sslSession;

        private string tls12SignatureAlgorithms;

        private string tls12SupportedGroups;

        private string tls13SignatureAlgorithms;

        private string tls13SupportedGroups;

        /// <summary>
        /// Platform TLS provider name; "*" keeps the default, and bc turns it into a fixed display
        /// name.
        /// </summary>
        public string gij;

        /// <summary>
        /// Certificate whose thumbprint j compares with the server certificate when the trusted
        /// certificate did not already accept it.
        /// </summary>
        protected internal RSS gik;

        /// <summary>
        /// Client certificate handed to the negotiator; dW rejects one without a private key.
        /// </summary>
        protected internal RSS gil;

        /// <summary>
        /// SSL progress: 0 after a reset, 2 between the two steps of mode 2, and 3 once a handshake
        /// callback finishes. NegotiateSsl waits for 3, and TT holds back ready-to-send until 3 in
        /// mode 1.
        /// </summary>
        protected internal int hn;

        /// <summary>
        /// SSL start mode for the current connection, copied from state.n by bn at connect time.
        /// StartSslIfNeeded acts only on 1 (negotiate right after connecting) and 2 (two-step).
        /// </summary>
        protected internal int hi;

        private bool useDefaultCredentials;

        private bool enableRenegotiation;

        /// <summary>
        /// Secondary Ewa sink. nU and j forward here after their own handling.
        /// </summary>
        private Ewa eventSink;

        /// <summary>
        /// Result of the pending line read. i sets it to null while waiting and Wi fills it.
        /// Because it is otherwise non-null (initially ""), Wi sends received data to the stream
        /// state.M instead of the line buffer.
        /// </summary>
        protected internal string I;

        /// <summary>
        /// RaiseProxyReadErrors flag, passed to the RjL system-proxy helpers in DetectSystemProxy.
        /// </summary>
        protected internal bool gip;

        /// <summary>
        /// When positive, Wi delivers received data through DeliverInChunks in pieces of exactly
        /// this size.
        /// </summary>
        private int chunkSize;

        /// <summary>
        /// True while DeliverInChunks runs. FN checks it so that a size change made from inside a
        /// data event does not re-enter the delivery loop.
        /// </summary>
        private bool chunking;

        /// <summary>
        /// Holds many more settings and buffers. K is the auth context, F the line buffer, d the
        /// proxy challenge/status buffer, n the SSL start mode, o the cross-thread event queue, C
        /// the listener, and Y the status-marshalling flag.
        /// </summary>
        private FkL.akd state;

        internal bool F;

        internal string gir;

        internal int ie;

        internal int iT;

        internal int iD;

        internal int iv;

        internal int wC;

        internal int wx;

        internal int wQ;

        internal int wN;

        internal int wR;

        internal int wM;

        internal int wi;

        internal int ww;

        internal int wu;

        internal int wj;

        internal string b;

        internal byte gis;

        internal string SR;

        internal string SS;

        internal string SD;

        internal string SA;

        internal int we;

        internal bool git;

        internal int wh;

        internal int wT;

        internal int wa;

        /// <summary>
        /// Creates a connection with no adopted socket.
        /// </summary>
        public RdL(object ab, object ac) : this(ab, (Socket)null, ac)
        {
        }

        /// <summary>
        /// ab is the event target registered through dp. ac, when non-null, is an already-connected
        /// socket handed to the channel, and its remote host and port are copied into remoteHost
        /// and hK. ae goes to the base class.
        /// </summary>
        public RdL(object ab, Socket ac, object ae) : base(ae)
        {
            // Same defaults as bp, so the two must be kept in step.
            qY = 0;
            qw = 0;
            connectMode = 0;
            acceptData = true;
            base.e = ComponentCore.gfr;
            maxLineLength = 2048;
            hK = 0;
            remoteHost = "";
            hx = 0;
            W = "";
            ghu = false;
            this.k = "";
            ghv = null;
            authDomain = "";
            state.K = null;
            noLmResponse = true;
            U = false;
            useExtendedProtection = false;
            hq = 0;
            kerberosSpn = "";
            firewallConfig = new RLg();
            state.j = ComponentCore.gfr;
            ggo = false;
            base.U = ComponentCore.gfr;
            digestAuth = new RHi();
            state.u = "";
            state.F = new ByteArrayBuilder();
            state.d = new ByteArrayBuilder();
            hh = 0;
            hm = 0;
            base.d = false;
            tunnelResponse = ComponentCore.gfr;
            base.n = false;
            state.o = null;
            state.Y = false;
            state.M = null;
            closeStreamsAfterTransfer = true;
            ggp = true;
            sendingFile = false;
            state.X = false;
            hf = 0;
            connectionTimeout = 0;
            hS = 40;
            hR = 0;
            hv = 0;
            state.S = false;
            ownedSession = null;
            this.M = "*";
            hO = 4032;
            hL = 1024;
            state.h = null;
            state.v = null;
            sslSession = null;
            tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
            tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
            ggq = "";
            state.l = "";
            state.t = false;
            tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512";
            tls13SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
            state.g = "ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
            gij = "*";
            state.A = null;
            gik = null;
            gil = null;
            hn = 0;
            state.n = 3;
            hi = 3;
            state.w = true;
            useDefaultCredentials = false;
            state.Q = false;
            state.b = false;
            state.r = true;
            state.I = false;
            enableRenegotiation = true;
            eventSink = null;
            I = "";
            state.p = null;
            state.C = null;
            gip = true;
            c = false;
            state.Z = 0;
            chunkSize = 0;
            base.q = new ByteArrayBuilder();
            chunking = false;
            state.Ke = "UTF-8";
            state.KK = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
            state.Kj = false;
            // Registered after the defaults so the listener and sink fields set by dp are not
            // overwritten.
            this.dp(ab);
            state.n = 3;
            // state.o queues events so they can be raised on the ggl thread; nU, j, jh, jr and jL
            // push onto it and TC waits for it to drain.
            state.o = new RHu(this);
            ghv = new RHC(this, ac, ae);
            if (ac != null)
            {
                remoteHost = HashtableProxy.SR(ac);
                hK = HashtableProxy.SS(ac);
            }
            // The flag is true when the first helper result is not PlatformID.Win32NT, or when the
            // version values are at most 6 and either differ from 6 or Environment.OSVersion has
            // minor version 0. When the flag is false, extended protection starts enabled.
            bool extendedProtectionUnsupported = RMp.R<System.OperatingSystem>(REB.T(129, '¾'), 169, 133) != System.PlatformID.Win32NT || uS.x<System.Version>(nBd.G<System.OperatingSystem>(REB.T(635, 'Ʉ'), 947, 'Ϧ'), 'ĝ', 'ķ') <= 6 && (uS.x<System.Version>(nBd.G<System.OperatingSystem>(REB.T(784, '̯'), 347, 'Ď'), 'ʎ', 'ʤ') != 6 || !(System.Environment.OSVersion.Version.Minor > 0));
            if (!extendedProtectionUnsupported)
            {
                useExtendedProtection = true;
            }
        }

        /// <summary>
        /// Restores every setting to its constructor default without touching the channel,
        /// listener, sink or event queue. It also clears state.e, base.W and ggk, which the
        /// constructor leaves alone.
        /// </summary>
        public virtual void bp()
        {
            qY = 0;
            qw = 0;
            connectMode = 0;
            acceptData = true;
            base.e = ComponentCore.gfr;
            maxLineLength = 2048;
            state.e = false;
            hK = 0;
            remoteHost = "";
            hx = 0;
            W = "";
            ghu = false;
            this.k = "";
            authDomain = "";
            state.K = null;
            noLmResponse = true;
            U = false;
            useExtendedProtection = false;
            hq = 0;
            kerberosSpn = "";
            firewallConfig = new RLg();
            state.j = ComponentCore.gfr;
            ggo = false;
            base.U = ComponentCore.gfr;
            digestAuth = new RHi();
            state.u = "";
            state.F = new ByteArrayBuilder();
            state.d = new ByteArrayBuilder();
            hh = 0;
            hm = 0;
            base.d = false;
            tunnelResponse = ComponentCore.gfr;
            base.n = false;
            state.Y = false;
            state.M = null;
            closeStreamsAfterTransfer = true;
            ggp = true;
            sendingFile = false;
            state.X = false;
            hf = 0;
            connectionTimeout = 0;
            base.W = 0;
            ggk = 0L;
            hS = 40;
            hR = 0;
            hv = 0;
            state.S = false;
            ownedSession = null;
            this.M = "*";
            hO = 4032;
            hL = 1024;
            state.h = null;
            state.v = null;
            sslSession = null;
            tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
            tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
            ggq = "";
            state.l = "";
            state.t = false;
            tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512";
            tls13SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
            state.g = "ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
            gij = "*";
            state.A = null;
            gik = null;
            gil = null;
            hn = 0;
            state.n = 3;
            hi = 3;
            state.w = true;
            useDefaultCredentials = false;
            state.Q = false;
            state.b = false;
            state.r = true;
            state.I = false;
            enableRenegotiation = true;
            I = "";
            state.p = null;
            gip = true;
            c = false;
            state.Z = 0;
            chunkSize = 0;
            base.q = new ByteArrayBuilder();
            state.Ke = "UTF-8";
            state.KK = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
            state.Kj = false;
        }

        /// <summary>
        /// Applies ab to this component and also to the channel when the channel is a
        /// ComponentCore, so both stay configured alike.
        /// </summary>
        public void S(object ab)
        {
            this.a(ab);
            ComponentCore channel = (object)ghv as ComponentCore;
            if (channel != null)
            {
                channel.a(ab);
            }
        }

        /// <summary>
        /// An object may implement both interfaces and is then stored in both fields; an object of
        /// neither type changes nothing.
        /// </summary>
        public virtual void dp(object ab)
        {
            if (ab is EYn)
            {
                state.C = (EYn)ab;
            }
            if (ab is Ewa)
            {
                eventSink = (Ewa)ab;
            }
        }

        public virtual void m()
        {
            state.C = null;
            eventSink = null;
        }

        /// <summary>
        /// When ab is true and ggc is not set, it first attempts a disconnect and swallows any
        /// error, so disposal always continues. It then disposes the channel and the owned SSL
        /// session before the base class.
        /// </summary>
        public override void GV(bool ab)
        {
            if (ab && !ggc)
            {
                try
                {
                    v(false, false);
                }
                catch (Exception)
                {
                }
            }
            IDisposable channel = (object)ghv as IDisposable;
            if (channel != null)
            {
                channel.Dispose();
            }
            IDisposable session = ownedSession as IDisposable;
            if (session != null)
            {
                session.Dispose();
            }
            base.GV(ab);
        }

        public void P(bool ab)
        {
            state.Kj = ab;
        }

        public bool g()
        {
            return state.Kj;
        }

        public void B(bool ab)
        {
            ggp = ab;
        }

        public bool T()
        {
            return ggp;
        }

        public void X(string ab)
        {
            state.l = ab;
        }

        public string C()
        {
            return state.l;
        }

        /// <summary>
        /// Reads the log of the auth context, which exists only after B has created state.K.
        /// </summary>
        public string S()
        {
            return state.K.g();
        }

        /// <summary>
        /// Handles named configuration settings. ab.y tests the name, and ab.a() is true for a
        /// read, which returns the value as text; otherwise the value is applied and "" is
        /// returned. Names not listed fall through to base.dx.
        /// </summary>
        protected internal override string dx(RTZ ab)
        {
            if (ab.y("Domain"))
            {
                if (ab.a()) return authDomain;
                authDomain = ab.m();
            }
            else if (ab.y("ShareLocalPort"))
            {
                // ConcatProxy.K with "" turns the value into its text form; every numeric and
                // boolean read below uses the same pattern.
                if (ab.a()) return ConcatProxy.K<object, object>("", ghv.hR(), '˼', 'ʃ');
                ghv.bY(ab.B());
            }
            else if (ab.y("LocalHost"))
            {
                if (ab.a()) return bo();
                this.dn(ab.C());
            }
            else if (ab.y("LocalPort"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", bq(), 'į', 'Ő');
                @do(ab.yx());
            }
            else if (ab.y("FirewallData"))
            {
                if (ab.a()) return TextByteUtil.Hi(mw());
                this.FM(TextByteUtil.HP(ab.m()));
            }
            else if (ab.y("FirewallListener"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", bh(), 'ȥ', 'ɚ');
                Wv(ab.B());
            }
            else if (ab.y("SingleLineMode"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", bV(), '˭', 'ʒ');
                WN(ab.B());
            }
            else if (ab.y("TcpNoDelay"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", ge(), 'ͷ', '̈');
                this.jS(ab.B());
            }
            else if (ab.y("InBufferSize"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", this.gw(), 'Ĉ', 'ŷ');
                dq(ab.yx());
            }
            else if (ab.y("OutBufferSize"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", gV(), '¦', 'Ù');
                dG(ab.yx());
            }
            else if (ab.y("MaxLineLength"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", this.gg(), '̀', '̿');
                FG(ab.yx());
            }
            else if (ab.y("UseHTTPPolicyFileMethod"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", this.gF(), '̏', 'Ͱ');
                FA(ab.B());
            }
            else if (ab.y("hf13FireConnectionStatusFromMainThread"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", state.Y, 'ǝ', 'Ƣ');
                state.Y = ab.B();
            }
            else if (ab.y("HF12FireFromMasterThread"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", u(), 'Ê', 'µ');
                f(ab.B());
            }
            else if (ab.y("UseIPv6"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", bC(), '͕', '̪');
                // A value whose trimmed text equals "2" goes to WL as an integer mode; any other
                // value is read as a boolean and goes to Wr.
                if (StringEqualsProxy.Q<string, string>(SE.V<string>(ab.C(), 239, 223), ConcatProxy.K<object, object>(2, "", '\u0379', '̆'), 850, 872))
                {
                    WL(ab.yx());
                }
                else
                {
                    Wr(ab.B());
                }
            }
            else if (ab.y("MaxTransferRate"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", gh(), 'ų', 'Č');
                je(ab.yy());
            }
            else if (ab.y("RaiseProxyReadErrors"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", gip, 'ȹ', 'Ɇ');
                gip = ab.B();
            }
            else if (ab.y("RecvBufferSize"))
            {
                // Available only when the channel is an RHC. Otherwise neither a get nor a set
                // happens and "" is returned.
                RHC channel = (object)ghv as RHC;
                if (channel != null)
                {
                    if (ab.a()) return ConcatProxy.K<object, object>("", channel.K(), '\u0012', 'm');
                    channel.v(ab.yx());
                }
            }
            else if (ab.y("IgnoreResetErrors"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", ghv.hU(), 'ʠ', '˟');
                ghv.bU(ab.B());
            }
            else if (ab.y("MustUseThreadPool"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", ghv.hk(), 'Y', '&');
                ghv.bk(ab.B());
            }
            else if (ab.y("Blocking"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", ghv.Ml(), 'Ŋ', 'ĵ');
                ghv.bF(ab.B());
            }
            else if (ab.y("ForceDisconnectOnSSLExpiredContext"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", N(), 'ĵ', 'Ŋ');
                r(ab.B());
            }
            else if (ab.y("CertChainFlags"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", hv, '²', 'Í');
                hv = ab.yx();
            }
            else if (ab.y("GracefullyShutDownSSL"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", ghv.hb(), 'M', '2');
                ghv.bG(ab.B());
            }
            else if (ab.y("SSLAlgorithmList"))
            {
                // SSLAlgorithmList and SSLEnabledCipherSuites share the field M, so either name
                // reads or writes the same list.
                if (ab.a()) return mU();
                this.YC(ab.m());
            }
            else if (ab.y("SSLSecurityFlags"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", bY(), '\u034F', '̰');
                dt(ab.yx());
            }
            else if (ab.y("CurrentNTLMUser") && ab.a())
            {
                // The read test is part of the condition, so a write to this name does not match
                // here. It runs on down the chain and reaches base.dx.
                return state.K == null ? "" : state.K.C();
            }
            else if (ab.y("TLS12SignatureAlgorithms"))
            {
                if (ab.a()) return tls12SignatureAlgorithms;
                // The validator throws code 202 for a bad entry; null or blank input is stored as
                // "".
                tls12SignatureAlgorithms = this.ValidateTls12SignatureAlgorithms(ab.C());
            }
            else if (ab.y("ALPNExtension"))
            {
                if (ab.a()) return ggq;
                ggq = ab.C();
            }
            else if (ab.y("AllowWeakDHKeys"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", state.t, 'ɖ', 'ȩ');
                state.t = ab.B();
            }
            else if (ab.y("SSLIncludeCertChain"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", bP(), 'ϋ', 'δ');
                this.YS(ab.B());
            }
            else if (ab.y("SSLEnabledCipherSuites"))
            {
                if (ab.a()) return mU();
                this.YC(ab.m());
            }
            else if (ab.y("ReuseSSLSession"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", bD(), '͙', '̦');
                this.YB(ab.B());
            }
            else if (ab.y("SSLProvider"))
            {
                if (ab.a()) return TwoPartConcatProxy.B<string, string>("", bc(), 'ʪ', 698);
                this.dR(ab.C());
            }
            else if (ab.y("SSLCipherStrength"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", bI(), 'Ç', '¸');
                this.dY(ab.yx());
            }
            else if (ab.y("SSLEnabledProtocols"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", bR(), 'ʲ', 'ˍ');
                this.dk(ab.yx());
            }
            else if (ab.y("SSLClientMode"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", bt(), 'ŕ', 'Ī');
                Yr(ab.B());
            }
            else if (ab.y("UseDefaultCredentials"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", bU(), 'G', '8');
                this.Yi(ab.B());
            }
            else if (ab.y("AcceptAnyServerCert"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", mF(), '̐', 'ͯ');
                this.Yv(ab.B());
            }
            else if (ab.y("SSLEnableRenegotiation"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", mA(), '˯', 'ʐ');
                this.YL(ab.B());
            }
            else if (ab.y("ExtendedProtection"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", useExtendedProtection, 'ˌ', 'ʳ');
                useExtendedProtection = ab.B();
            }
            else if (ab.y("FirewallAutoDetect"))
            {
                // Fe may have set firewallConfig to null, so each Firewall* name recreates a
                // default config before reading or writing it.
                if (firewallConfig == null) firewallConfig = new RLg();
                if (ab.a()) return ConcatProxy.K<object, object>("", firewallConfig.S(), 'ģ', 'Ŝ');
                firewallConfig.w(ab.B());
            }
            else if (ab.y("FirewallType"))
            {
                if (firewallConfig == null) firewallConfig = new RLg();
                if (ab.a()) return ConcatProxy.K<object, object>("", firewallConfig.m(), 'Ŵ', 'ċ');
                firewallConfig.v(ab.yx());
            }
            else if (ab.y("FirewallHost"))
            {
                if (firewallConfig == null) firewallConfig = new RLg();
                if (ab.a()) return firewallConfig.D();
                firewallConfig.u(ab.C());
            }
            else if (ab.y("FirewallPort"))
            {
                if (firewallConfig == null) firewallConfig = new RLg();
                if (ab.a()) return ConcatProxy.K<object, object>("", firewallConfig.y(), 'ŗ', 'Ĩ');
                firewallConfig.S(ab.yx());
            }
            else if (ab.y("FirewallUser"))
            {
                if (firewallConfig == null) firewallConfig = new RLg();
                if (ab.a()) return firewallConfig.C();
                firewallConfig.g(ab.C());
            }
            else if (ab.y("FirewallPassword"))
            {
                if (firewallConfig == null) firewallConfig = new RLg();
                if (ab.a()) return firewallConfig.B();
                firewallConfig.X(ab.C());
            }
            else if (ab.y("FirewallAuthorization"))
            {
                if (firewallConfig == null) firewallConfig = new RLg();
                if (ab.a()) return firewallConfig.r();
                firewallConfig.K(ab.C());
            }
            else if (ab.y("CloseStreamAfterTransfer"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", closeStreamsAfterTransfer, '\u0083', 'ü');
                closeStreamsAfterTransfer = ab.B();
            }
            else if (ab.y("UseSystemSSPI"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", U, 'Ǔ', 'Ƭ');
                U = ab.B();
            }
            else if (ab.y("KerberosSPN"))
            {
                if (ab.a()) return kerberosSpn;
                kerberosSpn = ab.C();
            }
            else if (ab.y("TCPKeepAlive"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", this.gS(), '˙', 'ʦ');
                jW(ab.B());
            }
            else if (ab.y("KeepAliveTime"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", this.gX(), 'ʼ', '˃');
                this.jY(ab.yx());
            }
            else if (ab.y("KeepAliveInterval"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", gN(), 'ɛ', 'Ȥ');
                this.jF(ab.yx());
            }
            else if (ab.y("LingerTime"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", gU(), '±', 'Î');
                this.FC(ab.yx());
            }
            else if (ab.y("Linger"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", this.gj(), '\u001D', 'b');
                this.Fv(ab.B());
            }
            else if (ab.y("NoLMResponseNTLMv1"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", noLmResponse, 'Ψ', 'ϗ');
                noLmResponse = ab.B();
            }
            else if (ab.y("UseNTLMV2"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", bF(), 'ń', 'Ļ');
                WD(ab.B());
            }
            else if ((ab.y("KerberosLog") || ab.y("NegotiateLog")) && ab.a())
            {
                // Read-only. When no auth context exists yet, control leaves the chain and returns
                // "".
                if (state.K != null) return state.K.g();
            }
            else if (ab.y("HTTPErrorEncoding"))
            {
                if (ab.a()) return state.Ke;
                state.Ke = ab.C();
            }
            else if (ab.y("ConnectionTimeout"))
            {
                if (ab.a()) return ConcatProxy.K<object, object>("", connectionTimeout, 'Ŗ', 'ĩ');
                connectionTimeout = ab.yx();
            }
            else if (ab.y("CACertFilePaths"))
            {
                if (ab.a()) return TwoPartConcatProxy.B<string, string>("", state.KK, 'À', 208);
                state.KK = ab.m();
            }
            else if (ab.y("TLS13SignatureAlgorithms"))
            {
                if (ab.a()) return tls13SignatureAlgorithms;
                tls13SignatureAlgorithms = this.ValidateTls13SignatureAlgorithms(ab.C());
            }
            else if (ab.y("TLS13KeyShareGroups"))
            {
                if (ab.a()) return state.g;
                // Key-share groups are checked against the TLS 1.3 list, which also allows the
                // ffdhe groups.
                state.g = this.ValidateSupportedGroups(ab.C(), true);
            }
            else if (ab.y("TLS13SupportedGroups"))
            {
                if (ab.a()) return tls13SupportedGroups;
                tls13SupportedGroups = this.ValidateSupportedGroups(ab.C(), true);
            }
            else if (ab.y("TLS12SupportedGroups"))
            {
                if (ab.a()) return tls12SupportedGroups;
                // The TLS 1.2 list allows only the three ecdhe groups.
                tls12SupportedGroups = this.ValidateSupportedGroups(ab.C(), false);
            }
            else if (ab.y("ProxyExceptionsList"))
            {
                if (ab.a()) return bK();
                WC(ab.m());
            }
            else
            {
                return base.dx(ab);
            }
            return "";
        }

        /// <summary>
        /// Sets the same channel flag as the "Blocking" setting in dx.
        /// </summary>
        internal void D(bool ab)
        {
            ghv.bF(ab);
        }

        internal bool X()
        {
            return ghv.Ml();
        }

        internal bool N()
        {
            return ghv.hj();
        }

        internal void r(bool ab)
        {
            ghv.bq(ab);
        }

        public void L(int ab)
        {
            connectionTimeout = ab;
        }

        public int w()
        {
            return connectionTimeout;
        }

        public object K()
        {
            return sslSession;
        }

        public void i(object ab)
        {
            sslSession = ab;
        }

        public string O()
        {
            return tls12SignatureAlgorithms;
        }

        public void Q(string ab)
        {
            tls12SignatureAlgorithms = ab;
        }

        public string P()
        {
            return tls12SupportedGroups;
        }

        public void N(string ab)
        {
            tls12SupportedGroups = ab;
        }

        public string D()
        {
            return tls13SignatureAlgorithms;
        }

        public void v(string ab)
        {
            tls13SignatureAlgorithms = ab;
        }

        public string r()
        {
            return state.g;
        }

        public void C(string ab)
        {
            state.g = ab;
        }

        public string Z()
        {
            return tls13SupportedGroups;
        }

        public void WS(string ab)
        {
            tls13SupportedGroups = ab;
        }

        public string bm()
        {
            return ggq;
        }

        public void WP(string ab)
        {
            ggq = ab;
        }

        public bool bg()
        {
            return state.t;
        }

        public void WB(bool ab)
        {
            state.t = ab;
        }

        public int bT()
        {
            return hL;
        }

        public void WX(int ab)
        {
            hL = ab;
        }

        public void WD(bool ab)
        {
            c = ab;
        }

        public bool bF()
        {
            return c;
        }

        public void Wr(bool ab)
        {
            ghv.bV(ab);
        }

        public bool bC()
        {
            return ghv.Mx();
        }

        public int bS()
        {
            return ghv.Me();
        }

        public void WL(int ab)
        {
            ghv.bz(ab);
        }

        public void Wi(string ab)
        {
            state.Ke = ab;
        }

        public string bX()
        {
            return state.Ke;
        }

        /// <summary>
        /// Ends a timeout window through base.K. When no ggl thread exists, it then runs state.o.K
        /// directly.
        /// </summary>
        internal void bN()
        {
            base.K();
            if (ggl == null)
            {
                state.o.K();
            }
        }

        /// <summary>
        /// After base.dI it applies an idle limit while connected: remaining = ggk + base.W * ggj -
        /// RMO.v(), and zero or less disconnects. For example, ggk 10000, W 5 and ggj 1000 checked
        /// at 15001 gives -1, so the connection is closed.
        /// </summary>
        internal override void dI(int ab)
        {
            try
            {
                base.dI(ab);
                if (base.W > 0 && ggk > 0L && mI())
                {
                    long remaining = ggk + base.W * ggj - RMO.v();
                    if (remaining <= 0L)
                    {
                        v(false, false);
                    }
                }
            }
            finally
            {
                // Only the ggl thread services the channel (hW) and the queued events here; other
                // threads leave them to it.
                if ((object)HashtableProxy.H() == (object)ggl)
                {
                    object lockObject;
                    Yd.w<object>(lockObject = base.A, 333, 378);
                    try
                    {
                        ghv.hW();
                    }
                    finally
                    {
                        MonitorExitProxy.e<object>(lockObject, 337, 'ĥ');
                    }
                    state.o.K();
                    ((ComponentCore)this).B();
                }
            }
        }

        public bool bw()
        {
            return closeStreamsAfterTransfer;
        }

        public void WQ(bool ab)
        {
            closeStreamsAfterTransfer = ab;
        }

        public bool bV()
        {
            return state.e;
        }

        /// <summary>
        /// Setting single-line mode while ggp is set also pauses receiving. The channel is updated
        /// only while connected; otherwise RestoreTransferSettings applies state.e later.
        /// </summary>
        public void WN(bool ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 185, 142);
            try
            {
                state.e = ab;
                if (ab && ggp)
                {
                    Fh(false);
                }
                if (qY == 2)
                {
                    ghv.bx(ab);
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 373, 'ā');
            }
        }

        /// <summary>
        /// The listener flag (base.n) may change only while disconnected or disconnecting.
        /// SendSocks5Command reads it to choose BIND instead of CONNECT.
        /// </summary>
        public void Wv(bool ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 365, 346);
            try
            {
                if (qY == 0 || qY == 3)
                {
                    base.n = ab;
                }
                else
                {
                    throw new CodedException(211, "Action impossible in control's present state.");
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 435, 'Ǉ');
            }
        }

        public bool bh()
        {
            return base.n;
        }

        public void WC(string ab)
        {
            state.u = ab;
        }

        public string bK()
        {
            return state.u;
        }

        public string bO()
        {
            return kerberosSpn;
        }

        /// <summary>
        /// Two separate include-chain flags exist, r for the internal engine and b for the platform
        /// engine; u() picks which one this getter and YS use.
        /// </summary>
        public bool bP()
        {
            return ((ComponentCore)this).u() ? state.r : state.b;
        }

        public void YS(bool ab)
        {
            if (((ComponentCore)this).u())
            {
                state.r = ab;
            }
            else
            {
                state.b = ab;
            }
        }

        public void YP(RdL ab)
        {
            state.b = ab.state.b;
            state.r = ab.state.r;
        }

        public bool bD()
        {
            return state.Q;
        }

        public void YB(bool ab)
        {
            state.Q = ab;
        }

        /// <summary>
        /// Changes the SSL start mode, which is refused with code 212 while connecting or
        /// connected. bG runs only when the value really changes.
        /// </summary>
        public void YX(int ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 74, 125);
            try
            {
                if (qY == 1 || qY == 2)
                {
                    throw new CodedException(212, "Action impossible while connected.");
                }
                if (ab != state.n)
                {
                    state.n = ab;
                    bG();
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 428, 'ǘ');
            }
        }

        public int br()
        {
            return state.n;
        }

        /// <summary>
        /// True for any SSL start mode other than 3.
        /// </summary>
        public bool bZ()
        {
            return state.n != 3;
        }

        /// <summary>
        /// Switches between hq and 3 only when the current on/off state differs, so YD(true) with
        /// hq equal to 3 leaves SSL off.
        /// </summary>
        public void YD(bool ab)
        {
            if (bZ() != ab)
            {
                this.YX(ab ? hq : 3);
            }
        }

        /// <summary>
        /// Copies the mode for this connection, with 0 treated as 1, so modes 0 and 1 both
        /// negotiate as soon as the connection completes.
        /// </summary>
        internal virtual void bn()
        {
            hi = state.n == 0 ? 1 : state.n;
        }

        public bool bt()
        {
            return state.w;
        }

        public void Yr(bool ab)
        {
            state.w = ab;
        }

        public bool mA()
        {
            return enableRenegotiation;
        }

        public void YL(bool ab)
        {
            enableRenegotiation = ab;
        }

        public bool bU()
        {
            return useDefaultCredentials;
        }

        public void Yi(bool ab)
        {
            useDefaultCredentials = ab;
        }

        public void mb()
        {
            mg();
        }

        /// <summary>
        /// Resets the channel's SSL state and the progress counter together, so a later negotiation
        /// starts from 0.
        /// </summary>
        internal void mm()
        {
            ghv.hs();
            hn = 0;
        }

        /// <summary>
        /// Uses the running timeout ggi when a timeout window is already open (base.j nonzero),
        /// else 20. NegotiateSsl multiplies the value by 1000 against RMO.v().
        /// </summary>
        internal void mg()
        {
            this.YQ(base.j != 0L ? ggi : 20);
        }

        /// <summary>
        /// Requires the connected state. If negotiation fails, the connection is closed (close
        /// errors ignored) and the original error is rethrown.
        /// </summary>
        internal void YQ(int ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 937, 926);
            try
            {
                if (!mI())
                {
                    throw new CodedException(211, "StartSSL can only be invoked while the control is connected.");
                }
                try
                {
                    this.NegotiateSsl(ab);
                }
                catch (CodedException error)
                {
                    try
                    {
                        v(false, false);
                    }
                    catch (CodedException)
                    {
                    }
                    throw error;
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 340, 'Ġ');
            }
        }

        public void YN(RSS ab)
        {
            state.A = ab;
        }

        public RSS mT()
        {
            return state.A;
        }

        public RSS bW()
        {
            return gil;
        }

        /// <summary>
        /// Null clears the certificate. A non-null one must report a private key, and with the
        /// platform provider (ComponentCore.l set) its AP() value is also checked against
        /// IntPtr.Zero.
        /// </summary>
        public void dW(RSS ab)
        {
            if (ab != null)
            {
                if (!ab.Do())
                {
                    throw new CodedException(223, "SSLCert must have a private key.");
                }
                if (ComponentCore.l && EpY.M(ab.AP(), IntPtr.Zero, 324, 316))
                {
                    throw new CodedException(281, "SSLCert must have an X509 certificate.");
                }
            }
            gil = ab;
        }

        /// <summary>
        /// ComponentCore.l is static, so choosing "Internal" or a named provider here affects every
        /// instance. The provider name is kept only for the platform case.
        /// </summary>
        public void dR(string ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 379, 332);
            try
            {
                if (TextByteUtil.Be(ab, InternalProvider))
                {
                    ComponentCore.l = false;
                    return;
                }
                ComponentCore.l = true;
                gij = TextByteUtil.H(ab);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 241, '\u0085');
            }
        }

        public string bc()
        {
            if (((ComponentCore)this).u())
            {
                return InternalProvider;
            }
            if (StringEqualsProxy.Q<string, string>(gij, "*", 584, 626))
            {
                // "*" is reported as a fixed default provider name.
                return "Microsoft Unified Security Protocol Provider";
            }
            return gij;
        }

        public void Yv(bool ab)
        {
            state.I = ab;
        }

        public bool mF()
        {
            return state.I;
        }

        public virtual void dU(bool ab)
        {
        }

        public virtual bool bk()
        {
            return false;
        }

        public RSS mj()
        {
            return state.h;
        }

        public void dY(int ab)
        {
            hS = ab;
        }

        public int bI()
        {
            return hS;
        }

        public string mU()
        {
            return this.M;
        }

        public void YC(string ab)
        {
            this.M = ab;
        }

        /// <summary>
        /// When both bits of xB (12288) are present, ComponentCore.P(true) is called. For example,
        /// 4032|12288 = 16320 triggers it, while the default 4032 does not. Clearing the bits later
        /// does not undo it.
        /// </summary>
        public void dk(int ab)
        {
            if ((ab & xB) == xB)
            {
                ((ComponentCore)this).P(true);
            }
            hO = ab;
        }

        public int bR()
        {
            return hO;
        }

        public void dt(int ab)
        {
            hR = ab;
        }

        public int bY()
        {
            return hR;
        }

        /// <summary>
        /// Any failure of the system-proxy probe is reported as false.
        /// </summary>
        public bool mC()
        {
            try
            {
                return ECE.T();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Failures are swallowed, and callers rely on the values they passed in (DetectSystemProxy
        /// uses "" and -1) to tell that nothing was found.
        /// </summary>
        public void Q(string ab, ref string ac, ref int ae)
        {
            try
            {
                ECE.E(ab, ref ac, ref ae);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps a cipher suite name to its numeric id; WU uses this to validate names for the
        /// platform engine.
        /// </summary>
        public bool Q(string ab, ref uint ac)
        {
            return EMw.g(ab, ref ac);
        }

        public void FS(TlsSessionCache ab)
        {
            state.v = ab;
        }

        /// <summary>
        /// Hands an existing socket to the channel; only allowed while fully disconnected (qY 0).
        /// </summary>
        public virtual void FW(Socket ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 797, 810);
            try
            {
                if (qY != 0)
                {
                    throw new CodedException(211, "Action impossible in control's present state.");
                }
                ghv.jV(ab);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 769, '͵');
            }
        }

        /// <summary>
        /// Sets the target and then runs a connect that waits for completion.
        /// </summary>
        public void J(string ab, int ac)
        {
            this.Fk(ab);
            FP(ac);
            Ft(true);
        }

        public void me()
        {
            Ft(false);
        }

        /// <summary>
        /// Public line read. It opens a timeout window with mq and closes it with bN if the window
        /// ran out (base.x), even when the read throws.
        /// </summary>
        public string mS()
        {
            string line;
            object lockObject;
            Yd.w<object>(lockObject = base.A, 826, 781);
            try
            {
                if (qY != 2)
                {
                    throw new CodedException(e, "Action impossible while not connected.");
                }
                mq();
                try
                {
                    line = mX();
                }
                finally
                {
                    if (base.x)
                    {
                        bN();
                    }
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 443, 'Ǐ');
            }
            return line;
        }

        internal string mX()
        {
            return this.FY(0);
        }

        internal string FY(int ab)
        {
            return this.i(ab, (string)null);
        }

        /// <summary>
        /// ab caps the bytes to collect (0 = until a terminator) and ac names the text encoding
        /// (null = default decoding). It clears I, resets the line buffer, enables receiving and
        /// pumps tK until Wi fills I. If the connection drops first, it throws the stored error or
        /// code 32000.
        /// </summary>
        internal string i(int ab, string ac)
        {
            if (qY != 2)
            {
                throw new CodedException(e, "Action impossible while not connected.");
            }
            state.Z = ab;
            state.p = ac;
            I = null;
            state.F.y();
            state.F.T(gfz.E());
            Fh(true);
            while (I == null)
            {
                if (!mI())
                {
                    throw gga == null ? new CodedException(xK, "Connection closed.") : gga;
                }
                tK();
            }
            state.Z = 0;
            state.p = null;
            return I;
        }

        public void FF(byte[] ab)
        {
            FU(ab);
        }

        /// <summary>
        /// Appends CRLF and sends the text's bytes.
        /// </summary>
        public void Fj(string ab)
        {
            FU(gfz.S(TwoPartConcatProxy.B<string, string>(ab, "\r\n", '\u0099', 137)));
        }

        public virtual RLg mN()
        {
            return firewallConfig;
        }

        /// <summary>
        /// Stores a clone so later changes by the caller do not reach this connection; if cloning
        /// fails, the caller's object is kept. Z(false) clears the copy's connected flag, and null
        /// disables proxying.
        /// </summary>
        public virtual void Fe(RLg ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 177, 134);
            try
            {
                if (qY == 0 || qY == 3)
                {
                    if (ab != null)
                    {
                        try
                        {
                            firewallConfig = (RLg)ab.Clone();
                        }
                        catch (Exception)
                        {
                            firewallConfig = ab;
                        }
                        firewallConfig.Z(false);
                    }
                    else
                    {
                        firewallConfig = null;
                    }
                }
                else
                {
                    throw new CodedException(211, "Action impossible in control's present state.");
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 36, 'P');
            }
        }

        public byte[] mw()
        {
            return state.j;
        }

        /// <summary>
        /// Copies ae bytes starting at ac. SendTunnelConnect, SendNtlmConnect and SendDigestProbe
        /// send this data right after their CONNECT headers; null stores the default empty value.
        /// </summary>
        public void J(byte[] ab, int ac, int ae)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 243, 196);
            try
            {
                if (qY == 0 || qY == 3)
                {
                    if (ab == null)
                    {
                        state.j = ComponentCore.gfr;
                    }
                    else
                    {
                        state.j = new byte[ae];
                        RMO.y(ab, ac, state.j, 0, ae);
                    }
                }
                else
                {
                    throw new CodedException(211, "Action impossible in control's present state.");
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 718, 'ʺ');
            }
        }

        public void FM(byte[] ab)
        {
            J(ab, 0, ab == null ? 0 : ab.Length);
        }

        /// <summary>
        /// Changing LocalHost is refused with code 107 unless the state is 0 or 3.
        /// </summary>
        public virtual void dn(string ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 555, 540);
            try
            {
                if (qY == 0 || qY == 3)
                {
                    W = ab;
                    ghv.bb(TextByteUtil.H(ab));
                }
                else
                {
                    throw new CodedException(107, "Cannot change the LocalHost at this time. A connection is in progress.");
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 754, 'ʆ');
            }
        }

        /// <summary>
        /// While connected, a non-empty W (which also holds a SOCKS5 BIND address) wins over the
        /// channel's own value.
        /// </summary>
        public virtual string bo()
        {
            string host;
            object lockObject;
            Yd.w<object>(lockObject = base.A, 583, 624);
            try
            {
                host = qY == 2 && aR.h<string>(W, 'Ȝ', 'ɹ') > 0 ? W : ghv.hM();
            }
            finally
            {
                System.Threading.Monitor.Exit(lockObject);
            }
            return host;
        }

        public virtual void @do(int ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 608, 599);
            try
            {
                if (qY == 0 || qY == 3)
                {
                    ghv.bs(ab);
                }
                else
                {
                    throw new CodedException(106, "Cannot change the LocalPort at this time. A connection is in progress.");
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 1000, 'Μ');
            }
        }

        /// <summary>
        /// While connected, a nonzero hx (set by SOCKS5 BIND) wins over the channel's port.
        /// </summary>
        public virtual int bq()
        {
            int port;
            object lockObject;
            Yd.w<object>(lockObject = base.A, 774, 817);
            try
            {
                port = qY == 2 && hx != 0 ? hx : ghv.hF();
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 729, 'ʭ');
            }
            return port;
        }

        public void Fk(string ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 688, 647);
            try
            {
                if (qY == 0 || qY == 3)
                {
                    remoteHost = TextByteUtil.H(ab);
                }
                else
                {
                    throw new CodedException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 631, 'ȃ');
            }
        }

        public string mV()
        {
            return remoteHost;
        }

        /// <summary>
        /// Returns "" when the channel is missing or its call fails.
        /// </summary>
        public string mh()
        {
            try
            {
                if (ghv != null)
                {
                    return ghv.hV();
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        public void FP(int ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 477, 490);
            try
            {
                if (qY == 0 || qY == 3)
                {
                    hK = ab;
                }
                else
                {
                    throw new CodedException(100, "Cannot change the RemotePort at this time. A connection is in progress.");
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 825, '͍');
            }
        }

        public int mK()
        {
            return hK;
        }

        /// <summary>
        /// Opens a timeout window through base.S and also resets SSL progress, which Ft relies on
        /// when it starts a connect.
        /// </summary>
        internal void mq()
        {
            base.S();
            hn = 0;
        }

        /// <summary>
        /// ab true connects and false disconnects. A timeout applies if ggi is positive, or on a
        /// connect with connectionTimeout set. This call opens and closes the window itself only
        /// when none is already open (base.j 0). For example, ggi 0 with connectionTimeout 5 gives
        /// useTimeout and, with no outer window, manageTimeout.
        /// </summary>
        public void Ft(bool ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 442, 397);
            try
            {
                bool useTimeout = ggi > 0 || ab && connectionTimeout > 0;
                bool manageTimeout = useTimeout && base.j == 0L;
                if (ab)
                {
                    if (qY == 1)
                    {
                        throw new CodedException(1105, "Already connecting. If you want to reconnect, close the current connection first.");
                    }
                    if (qY == 2)
                    {
                        throw new CodedException(104, "Already connected. If you want to reconnect, close the current connection first.");
                    }
                    // Without a managed window, hn is reset directly, since mq would otherwise
                    // have done it.
                    if (manageTimeout)
                    {
                        mq();
                    }
                    else
                    {
                        hn = 0;
                    }
                }
                try
                {
                    v(ab, useTimeout);
                }
                finally
                {
                    if (manageTimeout)
                    {
                        base.j = 0L;
                        if (base.x)
                        {
                            bN();
                        }
                    }
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 178, 'Æ');
            }
        }

        /// <summary>
        /// Core connect/disconnect. On a waited connect with connectionTimeout set, ggi is swapped
        /// for that timeout and a fresh window opened. The finally block restores ggi, and restores
        /// base.j only when base.l is set.
        /// </summary>
        internal void v(bool ab, bool ac)
        {
            int savedTimeout = ggi;
            long savedStart = base.j;
            bool timeoutOverridden = false;
            if (ab && ac && connectionTimeout > 0)
            {
                ggi = connectionTimeout;
                timeoutOverridden = true;
                mq();
            }
            try
            {
                if (ab)
                {
                    bn();
                    // Auto-detection runs only when not yet connected. When RjL.i approves the
                    // target, the proxy type is set to 0 (no proxy); otherwise DetectSystemProxy
                    // fills in a proxy.
                    if (!mI() && firewallConfig != null && firewallConfig.S())
                    {
                        if (!RjL.i(remoteHost, hK, null))
                        {
                            DetectSystemProxy();
                        }
                        else
                        {
                            firewallConfig.v(0);
                        }
                    }
                    // Hosts in the exception list bypass the proxy. C(!bypassProxy) records
                    // whether the proxy is in use, and P() later tells jP and Wi whether to run a
                    // handshake.
                    bool bypassProxy = RjL.S(bK(), remoteHost, hK, (string)null);
                    if (firewallConfig != null)
                    {
                        firewallConfig.C(!bypassProxy);
                    }
                    if (firewallConfig != null && firewallConfig.m() != 0 && !bypassProxy)
                    {
                        ghv.bh(firewallConfig.D());
                        ghv.bM(firewallConfig.y());
                    }
                    else
                    {
                        ghv.bh(remoteHost);
                        ghv.bM(hK);
                    }
                    state.l = "";
                    // Enters connecting state with handshake step 0, an empty line buffer and no
                    // stored error, and enables receiving so proxy replies can arrive.
                    qY = 1;
                    qw = 0;
                    state.F.y();
                    dl(null);
                    ghv.jz(true);
                }
                else
                {
                    // Disconnecting while already disconnected only asks the channel to close and
                    // returns without waiting.
                    if (qY == 0)
                    {
                        ghv.Yb(false, false);
                        return;
                    }
                    qY = 3;
                }
                connectMode = ac ? 1 : 2;
                int previousState = qY;
                try
                {
                    ghv.Yb(ab, ac);
                }
                catch (CodedException error)
                {
                    qY = 0;
                    throw error;
                }
                // A waited call pumps events until qY leaves the state it had before the channel
                // call (for a connect, 1 becomes 2 or 0). It keeps pumping while an SSL
                // negotiation is running (state.S). If pumping fails, the state is reset, the
                // channel closed and the error rethrown.
                if (connectMode == 1)
                {
                    while (previousState == qY || state.S)
                    {
                        try
                        {
                            tK();
                        }
                        catch (CodedException error)
                        {
                            qY = 0;
                            ghv.Yb(false, false);
                            throw error;
                        }
                    }
                }
            }
            finally
            {
                if (timeoutOverridden)
                {
                    ggi = savedTimeout;
                    if (base.l)
                    {
                        base.j = savedStart;
                    }
                }
            }
        }

        /// <summary>
        /// Each comma entry must be "hash-signature", normalised, with a known hash and signature;
        /// "all" is allowed for either. For example, "sha256-rsa" passes, but "sha256" alone has
        /// one part and throws code 202. The trimmed input is returned as given.
        /// </summary>
        private string ValidateTls12SignatureAlgorithms(string ab)
        {
            if (ab == null)
            {
                return "";
            }
            ab = SE.V<string>(ab, 885, 837);
            if (aR.h<string>(ab, 'ǐ', 'Ƶ') == 0)
            {
                return "";
            }
            string[] algorithms = TextByteUtil.g(ab, ",", true, false);
            for (int index = 0; index < algorithms.Length; index++)
            {
                string[] parts = TextByteUtil.g(algorithms[index], "-", true, false);
                bool valid = false;
                if (parts.Length == 2)
                {
                    string hash = Http2ConnectionState.T<string>(SE.V<string>(parts[0], 280, 296), 617, 'Ɏ');
                    string signature = Http2ConnectionState.T<string>(SE.V<string>(parts[1], 890, 842), 497, 'ǖ');
                    valid = (StringEqualsProxy.Q<string, string>(hash, "none", 54, xL) || StringEqualsProxy.Q<string, string>(hash, "md5", 839, 893) || StringEqualsProxy.Q<string, string>(hash, "sha1", 134, 188) || StringEqualsProxy.Q<string, string>(hash, "sha224", 596, 622) || StringEqualsProxy.Q<string, string>(hash, "sha256", 115, 73) || StringEqualsProxy.Q<string, string>(hash, "sha384", 816, 778) || StringEqualsProxy.Q<string, string>(hash, "sha512", 316, 262) || StringEqualsProxy.Q<string, string>(hash, "all", 272, 298))
                        && (StringEqualsProxy.Q<string, string>(signature, "anonymous", 473, 483) || StringEqualsProxy.Q<string, string>(signature, "rsa", 187, 129) || StringEqualsProxy.Q<string, string>(signature, "dsa", 208, 234) || StringEqualsProxy.Q<string, string>(signature, "ecdsa", 127, 69) || signature.Equals("all"));
                }
                if (!valid)
                {
                    throw new CodedException(202, "Invalid TLS12SignatureAlgorithms value '" + algorithms[index] + "'.");
                }
            }
            return ab;
        }

        /// <summary>
        /// Each comma entry is checked with FRH.f against the fixed TLS 1.3 list, and the first
        /// failure throws code 202 naming the entry.
        /// </summary>
        private string ValidateTls13SignatureAlgorithms(string ab)
        {
            if (ab == null)
            {
                return "";
            }
            ab = SE.V<string>(ab, 133, 181);
            if (aR.h<string>(ab, 'ȏ', 'ɪ') == 0)
            {
                return "";
            }
            string[] algorithms = TextByteUtil.g(ab, ",", true, false);
            for (int index = 0; index < algorithms.Length; index++)
            {
                if (!FRH.f<string, string>("rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512", algorithms[index], 625, 'Ȯ'))
                {
                    throw new CodedException(202, RvB.J<string, string, string>("Invalid TLS13SignatureAlgorithms value '", algorithms[index], "'.", 'ɍ', 635));
                }
            }
            return ab;
        }

        /// <summary>
        /// ac selects the TLS 1.3 list, which adds the ffdhe groups; false allows only the ecdhe
        /// groups.
        /// </summary>
        private string ValidateSupportedGroups(string ab, bool ac)
        {
            if (ab == null)
            {
                return "";
            }
            ab = SE.V<string>(ab, 729, 745);
            if (aR.h<string>(ab, '̫', '͎') == 0)
            {
                return "";
            }
            string[] groups = TextByteUtil.g(ab, ",", true, false);
            string allowed = ac ? "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192" : "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
            for (int index = 0; index < groups.Length; index++)
            {
                if (!FRH.f<string, string>(allowed, groups[index], 550, 'ɹ'))
                {
                    throw new CodedException(202, RvB.J<string, string, string>("Invalid TLSSupportedGroups value '", groups[index], "'.", 'ȍ', 571));
                }
            }
            return ab;
        }

        /// <summary>
        /// First asks the system proxy helper for an https URL to the target, which gives an HTTP
        /// tunnel (type 1), then for a socks URL, which gives type 3. If neither yields a host and
        /// a non-negative port, it falls back to the proxy text from RjL.r.
        /// </summary>
        private void DetectSystemProxy()
        {
            if (ComponentCore.i() && mC())
            {
                string proxyHost = "";
                int proxyPort = -1;
                Q(TwoPartConcatProxy.B<string, string>("https://", remoteHost, '|', 108), ref proxyHost, ref proxyPort);
                if (aR.h<string>(proxyHost, 'Ȗ', 'ɳ') > 0 && proxyPort > -1)
                {
                    firewallConfig.u(proxyHost);
                    firewallConfig.S(proxyPort);
                    firewallConfig.v(1);
                    return;
                }
                Q(SystemCertificateStore.B(new object[] { "socks://", remoteHost, ":", hK }, 'ʑ', 693), ref proxyHost, ref proxyPort);
                if (aR.h<string>(proxyHost, '̬', '͉') > 0 && proxyPort > -1)
                {
                    firewallConfig.u(proxyHost);
                    firewallConfig.S(proxyPort);
                    firewallConfig.v(3);
                    return;
                }
            }
            if (!RjL.H(gip))
            {
                return;
            }
            // The fallback text is ';'-separated, and the last matching "socks=" entry wins. For
            // "socks=h:1080" the '=' is at 5 and the ':' at 7, so the host is the text between
            // them ("h") and the port comes from the text after the colon (1080).
            Asn1Codec.StringTokenizer entries = new Asn1Codec.StringTokenizer(RjL.r(gip), ";");
            string socksHost = "";
            int socksPort = -1;
            while (entries.HasMoreTokens())
            {
                string entry = entries.NextToken();
                int equalsIndex = MelmeTro.OdataOps.DeleteTable.t<string, string>(entry, "=", 721, 667);
                int colonIndex = MelmeTro.OdataOps.DeleteTable.t<string, string>(entry, ":", 689, 763);
                if (equalsIndex > -1 && colonIndex > -1 && Fwa.K<string, string>(entry, "socks=", 'Ǟ', 413))
                {
                    socksHost = TextByteUtil.Sk(entry, equalsIndex + 1, colonIndex);
                    socksPort = aR.h<string>(SE.V<string>(TextByteUtil.BI(entry, colonIndex + 1), 670, 686), 'Ρ', 'χ');
                }
            }
            if (aR.h<string>(socksHost, '\u007F', '\u001A') > 0 && socksPort > -1)
            {
                firewallConfig.u(socksHost);
                firewallConfig.S(socksPort);
                firewallConfig.v(3);
            }
        }

        public bool mY()
        {
            return state.X;
        }

        public void FD(bool ab)
        {
            state.X = ab;
        }

        /// <summary>
        /// qY values: 0 disconnected, 1 connecting, 2 connected, 3 disconnecting.
        /// </summary>
        public bool ml()
        {
            return qY == 0;
        }

        public bool mP()
        {
            return qY == 1;
        }

        public bool mI()
        {
            return qY == 2;
        }

        public bool mD()
        {
            return qY == 3;
        }

        /// <summary>
        /// Always records the wish in acceptData but touches the channel only while connected, so
        /// handshakes and SSL set-up keep control of receiving until StartSslIfNeeded reapplies it.
        /// </summary>
        public void Fh(bool ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 855, 864);
            try
            {
                acceptData = ab;
                if (qY == 2)
                {
                    ghv.jz(ab);
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 579, 'ȷ');
            }
        }

        public bool mr()
        {
            return acceptData;
        }

        /// <summary>
        /// The terminator is kept in base.e and pushed to the channel only while connected;
        /// RestoreTransferSettings reapplies it after a proxy handshake.
        /// </summary>
        public void Fr(byte[] ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, ComponentCore.s, 261);
            try
            {
                base.e = TextByteUtil.J(ab);
                if (qY == 2)
                {
                    ghv.be(base.e);
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 666, 'ˮ');
            }
        }

        /// <summary>
        /// Receiving is paused while terminator, maximum line length and single-line mode change,
        /// so no data is split under half-applied settings. The caller's receive setting is
        /// restored afterwards, even though WN may have paused it.
        /// </summary>
        public void i(byte[] ab, int ac, bool ae)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 691, 644);
            try
            {
                bool previousAcceptData = mr();
                Fh(false);
                Fr(ab);
                FG(ac);
                WN(ae);
                Fh(previousAcceptData);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 673, '˕');
            }
        }

        public void v(byte[] ab, int ac, int ae)
        {
            Fr(TextByteUtil.S(ab, ac, ae));
        }

        public byte[] mZ()
        {
            return base.e;
        }

        /// <summary>
        /// Counts sent bytes in hf so gb reports file progress, and always closes the file stream
        /// afterwards. An open failure becomes a CodedException with ComponentCore.c.
        /// </summary>
        public void FL(string ab)
        {
            try
            {
                sendingFile = true;
                hf = 0;
                this.YR((StreamWrapperBase)(Stream)new RCg((Stream)(StreamWrapperBase)new RiX(ab)), true);
            }
            catch (IOException error)
            {
                throw new CodedException(ComponentCore.c, TwoPartConcatProxy.B<string, string>("Could not open file: ", CodedException.P(error), 'ǯ', 511));
            }
        }

        /// <summary>
        /// Sends a caller's stream and closes it only when CloseStreamAfterTransfer is set.
        /// </summary>
        public void Fi(StreamWrapperBase ab)
        {
            sendingFile = false;
            this.YR(ab, closeStreamsAfterTransfer);
        }

        /// <summary>
        /// Refused in non-blocking mode when H() is 0. It reads blocks of the output buffer size
        /// (ComponentCore.b when that is 0) and sends each under the lock, so other sends may
        /// interleave between blocks. Read IOExceptions become code 305, and ac decides whether the
        /// stream is closed.
        /// </summary>
        public virtual void YR(StreamWrapperBase ab, bool ac)
        {
            try
            {
                try
                {
                    if (!ghv.Ml() && H() == 0)
                    {
                        throw new CodedException(ComponentCore.r, "This operation cannot be performed in a non-blocking manner.");
                    }
                    bool manageTimeout = ggi > 0 && base.j == 0L;
                    if (manageTimeout)
                    {
                        mq();
                    }
                    try
                    {
                        byte[] buffer = new byte[gV() == 0 ? ComponentCore.b : gV()];
                        int read;
                        while ((read = ab.cY(buffer, 0, buffer.Length)) > 0)
                        {
                            object lockObject;
                            Yd.w<object>(lockObject = base.A, 43, 28);
                            try
                            {
                                D(buffer, 0, read, 1);
                                if (sendingFile)
                                {
                                    hf += read;
                                }
                            }
                            finally
                            {
                                MonitorExitProxy.e<object>(lockObject, 625, 'ȅ');
                            }
                        }
                    }
                    finally
                    {
                        if (manageTimeout)
                        {
                            base.j = 0L;
                            if (base.x)
                            {
                                bN();
                            }
                        }
                    }
                }
                catch (IOException error)
                {
                    throw new CodedException(305, TwoPartConcatProxy.B<string, string>("Cannot read from stream: ", CodedException.P(error), '̶', 806));
                }
            }
            finally
            {
                try
                {
                    if (ac && ab != null)
                    {
                        ab.bF();
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Stream that Wi writes received data to whenever no line read is pending.
        /// </summary>
        public void Fo(StreamWrapperBase ab)
        {
            state.M = ab;
        }

        protected internal virtual void gA()
        {
            try
            {
                v(false, false);
            }
            catch (CodedException)
            {
            }
        }

        /// <summary>
        /// Non-empty data is handed to the channel's st; null or empty is ignored.
        /// </summary>
        public void FQ(byte[] ab)
        {
            if (ab != null && ab.Length > 0)
            {
                ghv.st(ab);
            }
        }

        public void FU(byte[] ab)
        {
            if (ab != null && ab.Length != 0)
            {
                cx(ab, 0, ab.Length);
            }
        }

        /// <summary>
        /// Main send path. It clears sendingFile so gb stops reporting file progress, ignores null
        /// or zero-length data, requires the connected state, and opens and closes its own timeout
        /// window if none is open.
        /// </summary>
        public virtual void cx(byte[] ab, int ac, int ae)
        {
            sendingFile = false;
            if (ab == null || ae == 0)
            {
                return;
            }
            object lockObject;
            Yd.w<object>(lockObject = base.A, 599, 608);
            try
            {
                if (qY != 2)
                {
                    throw new CodedException(e, "Action impossible while not connected.");
                }
                bool manageTimeout = ggi > 0 && base.j == 0L;
                if (manageTimeout)
                {
                    mq();
                }
                try
                {
                    ghv.cq(ab, ac, ae);
                }
                finally
                {
                    if (manageTimeout)
                    {
                        base.j = 0L;
                        if (base.x)
                        {
                            bN();
                        }
                    }
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 597, 'ȡ');
            }
        }

        internal void L(byte[] ab, int ac, int ae)
        {
            this.T(ab, 0, ab.Length, ac, ae);
        }

        /// <summary>
        /// Sends in pieces of at most ah bytes and checks the connected state before each piece.
        /// For example, 10000 bytes with ah 4096 go out as 4096, 4096 and 1808.
        /// </summary>
        internal void T(byte[] ab, int ac, int ae, int af, int ah)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 227, 212);
            try
            {
                while (ae > 0)
                {
                    if (qY != 2)
                    {
                        throw new CodedException(e, "Action impossible while not connected.");
                    }
                    int count = ae > ah ? ah : ae;
                    ghv.lp(ab, ac, count, af);
                    ac += count;
                    ae -= count;
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 447, 'ǋ');
            }
        }

        internal void O(byte[] ab, int ac)
        {
            this.T(ab, 0, ab.Length, ac, ComponentCore.b);
        }

        internal void D(byte[] ab, int ac, int ae, int af)
        {
            this.T(ab, ac, ae, af, ComponentCore.b);
        }

        /// <summary>
        /// Pending-send count: 0 when not connected or when H() is nonzero, the file byte count
        /// during FL, otherwise the channel's count.
        /// </summary>
        public int gb()
        {
            int count;
            object lockObject;
            Yd.w<object>(lockObject = base.A, 261, ComponentCore.s);
            try
            {
                if (qY != 2)
                {
                    count = 0;
                }
                else if (sendingFile)
                {
                    count = hf;
                }
                else if (H() != 0)
                {
                    count = 0;
                }
                else
                {
                    count = ghv.hY();
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 286, 'Ū');
            }
            return count;
        }

        public virtual bool gm()
        {
            return ghu;
        }

        public void FG(int ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 672, 663);
            try
            {
                maxLineLength = ab;
                ghv.bc(ab);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 854, '̢');
            }
        }

        public int gg()
        {
            return maxLineLength;
        }

        /// <summary>
        /// Setting a size outside a delivery flushes the buffer with an empty call, so switching to
        /// 0 or to a size at or below the buffered amount releases pending bytes at once.
        /// </summary>
        public void FN(int ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 611, 596);
            try
            {
                chunkSize = ab;
                if (!chunking)
                {
                    DeliverInChunks(ComponentCore.gfr, false);
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 189, 'É');
            }
        }

        public int gT()
        {
            return chunkSize;
        }

        public bool gF()
        {
            return ghv.hA();
        }

        public void FA(bool ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 764, 715);
            try
            {
                ghv.bl(ab);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 430, 'ǚ');
            }
        }

        public void Fv(bool ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 31, 40);
            try
            {
                ghv.sA(ab);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 379, 'ď');
            }
        }

        public bool gj()
        {
            return ghv.Mc();
        }

        public void FC(int ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 350, 361);
            try
            {
                ghv.sl(ab);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 439, 'ǃ');
            }
        }

        public int gU()
        {
            return ghv.MI();
        }

        public void Fz(bool ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 166, 145);
            try
            {
                ghv.sx(ab);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 329, 'Ľ');
            }
        }

        public bool gC()
        {
            return ghv.MR();
        }

        public void jS(bool ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 910, 953);
            try
            {
                ghv.se(ab);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 259, 'ŷ');
            }
        }

        public bool ge()
        {
            return ghv.MY();
        }

        public void jW(bool ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 420, 403);
            try
            {
                ghv.sc(ab);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 761, 'ʍ');
            }
        }

        public bool gS()
        {
            return ghv.Mk();
        }

        public void jY(int ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 383, 328);
            try
            {
                ghv.sI(ab);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 458, 'ƾ');
            }
        }

        public int gX()
        {
            return ghv.Mt();
        }

        public void jF(int ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 364, 347);
            try
            {
                ghv.sR(ab);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 749, 'ʙ');
            }
        }

        public int gN()
        {
            return ghv.MU();
        }

        public virtual void dq(int ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 845, 890);
            try
            {
                ghv.sY(ab);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 435, 'Ǉ');
            }
        }

        public int gw()
        {
            return ghv.MW();
        }

        public virtual void dG(int ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 977, 998);
            try
            {
                ghv.sk(ab);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 1000, 'Μ');
            }
        }

        public int gV()
        {
            return ghv.Mp();
        }

        internal void je(long ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 75, 124);
            try
            {
                ghv.bt(ab);
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 697, 'ˍ');
            }
        }

        internal long gh()
        {
            return ghv.ht();
        }

        /// <summary>
        /// A positive value also switches the channel to blocking.
        /// </summary>
        public override void de(int ab)
        {
            base.de(ab);
            ghv.bF(ab > 0);
        }

        /// <summary>
        /// Produces a User-Agent header line from the proxy config, or "" when none is set.
        /// </summary>
        private string UserAgentHeader()
        {
            string userAgent = firewallConfig.f();
            if (!TextByteUtil.ca(userAgent))
            {
                return RvB.J<string, string, string>("User-Agent: ", userAgent, "\r\n", 'ž', 328);
            }
            return "";
        }

        /// <summary>
        /// Sends "CONNECT host:port HTTP/1.0", a Basic Proxy-Authorization header when an
        /// authorization value is set, and a User-Agent header. FirewallData follows, then
        /// ComponentCore.U. All of it goes through dd, because qY is still 1.
        /// </summary>
        private void SendTunnelConnect()
        {
            string request = SystemCertificateStore.B(new object[] { "CONNECT ", remoteHost, ":", hK, " HTTP/1.0\r\n" }, '˛', 767);
            string authorization = firewallConfig.r();
            if (aR.h<string>(authorization, 'ξ', 'ϛ') > 0)
            {
                request = kwo170n.FL.t<string, string, string, string>(request, "Proxy-Authorization: Basic ", authorization, "\r\n", 587, 'ȟ');
            }
            request = TwoPartConcatProxy.B<string, string>(request, UserAgentHeader(), 'Ə', 415);
            this.dd(TextByteUtil.HP(nXk.Y<object>(request, 167, 'ê')));
            if (state.j.Length > 0)
            {
                this.dd(state.j);
            }
            this.dd(ComponentCore.U);
        }

        /// <summary>
        /// ac is true when the chunk ended a line. The first complete line is kept as the status
        /// line (a trailing CR, byte 13, is dropped). The next empty or CR-only line ends the
        /// headers, and the status is accepted when byte 9 is '2' (50). In "HTTP/1.0 200 OK" index
        /// 9 is '2'.
        /// </summary>
        private void ProcessTunnelResponse(byte[] ab, bool ac)
        {
            int length = ab.Length;
            if (tunnelResponse == null)
            {
                if (ac)
                {
                    state.d.B(ab, 0, ab.Length);
                    int statusLength = state.d.X();
                    if (state.d.TT(statusLength - 1) == 13)
                    {
                        statusLength--;
                        length--;
                    }
                    tunnelResponse = state.d.f(0, statusLength);
                }
                else
                {
                    state.d.N(ab);
                }
            }
            else if (ac && (ab.Length == 0 || ab[0] == 13))
            {
                // A status line too short for index 9, or any failure inside CompleteConnection,
                // is reported as the same firewall error with code 118.
                try
                {
                    if (tunnelResponse[9] == 50)
                    {
                        this.CompleteConnection();
                    }
                    else
                    {
                        throw new CodedException(xx, RvB.J<string, string, string>("Firewall error. ", TextByteUtil.BO(tunnelResponse, state.Ke), ".", 'ȡ', 535));
                    }
                }
                catch (Exception)
                {
                    throw new CodedException(xx, RvB.J<string, string, string>("Firewall error. ", TextByteUtil.BO(tunnelResponse, state.Ke), ".", 'ć', 305));
                }
            }
            // Every chunk also goes to the dj hook, minus the CR dropped from the status line.
            if (length == ab.Length)
            {
                this.dj(ab);
            }
            else
            {
                this.dj(TextByteUtil.S(ab, 0, length));
            }
        }

        /// <summary>
        /// Proxy type 4 uses "NTLM"; 5, the only other type that reaches here, uses "Negotiate".
        /// </summary>
        private string ProxyAuthScheme()
        {
            return firewallConfig.m() == 4 ? "NTLM" : "Negotiate";
        }

        /// <summary>
        /// Extended-protection binding data comes from the channel's SSL object when one exists,
        /// else null.
        /// </summary>
        private object ChannelBindingData()
        {
            return ghv.hd() == null ? null : ghv.hd().MF();
        }

        /// <summary>
        /// Creates the auth context on first use with the NTLMv2 flag and the server certificate
        /// from mj. It converts the challenge text (empty for the first message) to bytes and
        /// returns the next token as text with CRLFs removed, or "" when no token is produced. Any
        /// failure becomes a CodedException with code 0.
        /// </summary>
        internal string B(string ab, string ac, string ae, string af, string ah)
        {
            if (state.K == null)
            {
                state.K = new RTn(false, U, useExtendedProtection);
                state.K.f(bF());
                state.K.r(mj());
            }
            try
            {
                state.K.P(noLmResponse);
                byte[] challenge = TextByteUtil.u(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(ah));
                byte[] token = state.K.T(ab, ac, authDomain, ae, af, challenge, this.ChannelBindingData());
                if (token == null)
                {
                    return "";
                }
                string encoded = Asn1Codec.PemEncodingHelper.DecodeAsciiText(TextByteUtil.r(token));
                return jO.G<string, string, string>(encoded, "\r\n", "", 123, 'd');
            }
            catch (Exception error)
            {
                throw new CodedException(0, CodedException.P(error));
            }
        }

        /// <summary>
        /// Returns "" when no context exists; otherwise it passes the converted token to the
        /// context with ac and the flag array ae.
        /// </summary>
        internal string O(string ab, int ac, bool[] ae)
        {
            if (state.K == null)
            {
                return "";
            }
            try
            {
                byte[] token = TextByteUtil.u(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(ab));
                byte[] response = state.K.Q(token, ac, ae);
                return Asn1Codec.PemEncodingHelper.DecodeAsciiText(TextByteUtil.r(response));
            }
            catch (Exception error)
            {
                throw new CodedException(0, CodedException.P(error));
            }
        }

        internal string S(byte[] ab, int ac, bool ae)
        {
            if (state.K == null)
            {
                return "";
            }
            try
            {
                byte[] response = state.K.i(ab, ac, ae);
                string encoded = Asn1Codec.PemEncodingHelper.DecodeAsciiText(TextByteUtil.r(response));
                return jO.G<string, string, string>(encoded, "\r\n", "", 612, 'ɻ');
            }
            catch (Exception error)
            {
                throw new CodedException(0, CodedException.P(error));
            }
        }

        /// <summary>
        /// Feeds ab to the context through O and then sends ac's bytes through S. Byte 0 of that
        /// message is 1, bytes 1 to 3 are zero and the data follows.
        /// </summary>
        internal string a(string ab, string ac)
        {
            if (state.K == null)
            {
                return "";
            }
            bool[] flags = new bool[1];
            this.O(ab, 0, flags);
            byte[] data = TextByteUtil.HP(ac);
            byte[] message = new byte[4 + data.Length];
            message[0] = 1;
            RMO.y(data, 0, message, 4, data.Length);
            return S(message, 0, true);
        }

        /// <summary>
        /// Raw channel send with no state check, used by the proxy handshakes while qY is still 1.
        /// </summary>
        protected virtual void dd(byte[] ab)
        {
            ghv.bW(ab);
        }

        /// <summary>
        /// First NTLM/Negotiate request: a token built from an empty challenge, with Keep-Alive so
        /// the proxy keeps the socket for the second request. qw 1 makes ProcessNtlmResponse expect
        /// a status line next.
        /// </summary>
        private void SendNtlmConnect()
        {
            string token = B(this.ProxyAuthScheme(), firewallConfig.C(), firewallConfig.B(), mV(), "");
            string request = SystemCertificateStore.B(new object[] { "CONNECT ", remoteHost, ":", hK, " HTTP/1.0\r\nProxy-Authorization: ", this.ProxyAuthScheme(), " ", token, "\r\nProxy-Connection: Keep-Alive\r\n", UserAgentHeader(), "\r\n" }, '}', 89);
            this.dd(TextByteUtil.HP(nXk.Y<object>(request, 691, '˾')));
            if (state.j.Length > 0)
            {
                this.dd(state.j);
            }
            qw = 1;
        }

        /// <summary>
        /// Unauthenticated CONNECT whose only purpose is to make the proxy answer with a Digest
        /// challenge; qw 1 expects its status line.
        /// </summary>
        private void SendDigestProbe()
        {
            string request = SystemCertificateStore.B(new object[] { "CONNECT ", remoteHost, ":", hK, " HTTP/1.0\r\nHost: ", remoteHost, ":", hK, "\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\n", UserAgentHeader(), "\r\n" }, 'Ū', 334);
            this.dd(TextByteUtil.HP(nXk.Y<object>(request, 459, 'Ɔ')));
            if (state.j.Length > 0)
            {
                this.dd(state.j);
            }
            qw = 1;
        }

        /// <summary>
        /// Steps: 1 status, 2 headers, 7 chunk size, 3 body, 4 send credentials, 5 final status, 6
        /// done. In line mode (hl()), a chunk that did not end a line only accumulates.
        /// </summary>
        private void ProcessDigestResponse(byte[] ab, bool ac)
        {
            state.F.N(ab);
            if (!ac && ghv.hl())
            {
                return;
            }
            int step = qw;
            // The proxy must answer 401, 407 or 2xx. For "HTTP/1.0 407 Denied" the spaces are at 8
            // and 12, giving code "407". A 2xx needs no authentication, so line mode and
            // terminator saved in jP are restored and the connection completes.
            if (step == 1)
            {
                string line = state.F.H();
                int firstSpace = MelmeTro.OdataOps.DeleteTable.t<string, string>(line, " ", 580, 526);
                int secondSpace = EZn.y<string, string>(line, " ", firstSpace + 1, 1014, 901);
                string statusCode = TextByteUtil.Sk(line, firstSpace + 1, secondSpace);
                string statusText = TextByteUtil.BI(line, secondSpace + 1);
                int status = aR.h<string>(SE.V<string>(statusCode, 437, 389), '§', 'Á');
                bool expected = status == 401 || status == 407 || RBg.m<string>(statusCode, 0, 'Ƀ', 'ɏ') == '2';
                if (!expected)
                {
                    v(false, false);
                    YI(xx, line);
                    throw new CodedException(xx, SystemCertificateStore.B(new object[] { "Firewall error while attempting digest authentication. Expected 401 or 407 but got: ", status, " ", statusText }, 'æ', 194));
                }
                state.F.y();
                if (RBg.m<string>(statusCode, 0, 'c', 'o') == '2')
                {
                    qw = 6;
                    ghv.bx(ggo);
                    ghv.be(base.U);
                    this.CompleteConnection();
                }
                else
                {
                    qw = 2;
                }
            }
            else if (step == 2)
            {
                string line = state.F.H();
                bool parseHeader = true;
                // The blank line ends the headers. Chunked bodies go to step 7 to read a size
                // line; otherwise the channel switches to raw blocks with an empty terminator so
                // step 3 can count body bytes.
                if (aR.h<string>(line, 'è', '\u008D') == 0)
                {
                    if (base.d)
                    {
                        qw = 7;
                        parseHeader = false;
                    }
                    else
                    {
                        qw = 3;
                        ghv.bx(false);
                        ghv.be(ComponentCore.gfr);
                    }
                }
                if (parseHeader)
                {
                    string name = RjM.v(line);
                    string value = RjM.g(line);
                    if (TextByteUtil.Be(name, "Content-Length"))
                    {
                        // A Content-Length header also cancels chunked mode.
                        hh = aR.h<string>(SE.V<string>(value, 419, 403), 'δ', 'ϒ');
                        hm = 0;
                        base.d = false;
                    }
                    else if (TextByteUtil.Be(name, "Proxy-Authenticate"))
                    {
                        // Only Digest challenges are stored; other schemes offered by the proxy
                        // are ignored.
                        if (Fwa.K<string, string>(SE.V<string>(Http2ConnectionState.T<string>(value, 254, 'Ù'), 805, 789), "digest", '3', 112))
                        {
                            digestAuth.K(value);
                        }
                    }
                    else if (TextByteUtil.Be(name, "Transfer-Encoding"))
                    {
                        if (aR.h<string>(value, '˽', 'ʘ') > 0 && TextByteUtil.Be(value, "Chunked"))
                        {
                            base.d = true;
                        }
                    }
                }
            }
            else if (step == 7)
            {
                try
                {
                    // Parses the hex chunk size. A size of 0 ends the body: the channel goes raw
                    // and step 4 sends the credentials when the next data arrives. Any other size
                    // reads body bytes in step 3.
                    hh = Hd.K<string>(SE.V<string>(state.F.H(), 448, 496), NumberStyles.HexNumber, 208, 'Ü');
                    hm = 0;
                    if (hh == 0)
                    {
                        ghv.bx(false);
                        ghv.be(ComponentCore.gfr);
                        qw = 4;
                    }
                    else
                    {
                        qw = 3;
                    }
                }
                catch (Exception error)
                {
                    throw new CodedException(xx, TwoPartConcatProxy.B<string, string>("Failed to parse trunked length: ", CodedException.P(error), '̫', 827));
                }
            }
            else if (step == 3 || step == 4)
            {
                bool sendCredentials = true;
                if (step == 3)
                {
                    // Counts body bytes. For a chunked body it adds 2 for the chunk's CRLF until
                    // the chunk is done, then returns to step 7. For a plain body, once hh bytes
                    // have been seen (for example, Content-Length 20 arriving as 12 then 8) it
                    // falls through and sends in the same call.
                    hm += ab.Length;
                    if (base.d)
                    {
                        if (hm < hh)
                        {
                            hm += 2;
                        }
                        else
                        {
                            qw = 7;
                        }
                        sendCredentials = false;
                    }
                    else if (hm < hh)
                    {
                        sendCredentials = false;
                    }
                    else
                    {
                        qw = 4;
                    }
                }
                if (sendCredentials)
                {
                    // Builds the Digest response for "CONNECT" from the stored challenge and the
                    // proxy user and password, then sends the authenticated CONNECT; step 5 waits
                    // for its status.
                    digestAuth.r(firewallConfig.C(), firewallConfig.B());
                    digestAuth.f("CONNECT", firewallConfig.J(), ComponentCore.gfr);
                    string authorization = digestAuth.i();
                    string request = SystemCertificateStore.B(new object[] { "CONNECT ", mV(), ":", mK(), " HTTP/1.0\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\nProxy-Authorization: ", authorization, "\r\n", UserAgentHeader(), "\r\n" }, 'ʜ', 696);
                    this.dd(TextByteUtil.HP(request));
                    qw = 5;
                }
            }
            else if (step == 5)
            {
                string line = state.F.H();
                int firstSpace = MelmeTro.OdataOps.DeleteTable.t<string, string>(line, " ", 7, 77);
                int secondSpace = EZn.y<string, string>(line, " ", firstSpace + 1, 1021, 910);
                string statusCode = TextByteUtil.Sk(line, firstSpace + 1, secondSpace);
                string statusText = TextByteUtil.BI(line, secondSpace + 1);
                // After credentials only a 2xx is accepted. On success, line mode and terminator
                // are restored from ggo and base.U before completing.
                if (RBg.m<string>(statusCode, 0, '\u0092', '\u009E') != '2')
                {
                    v(false, false);
                    YI(xx, state.d.H());
                    throw new CodedException(xx, "Firewall error after digest authentication. Expected a status code beginning with 2 but got: " + statusCode + " " + statusText);
                }
                state.F.y();
                qw = 6;
                ghv.bx(ggo);
                ghv.be(base.U);
                this.CompleteConnection();
            }
            // The buffer is cleared after each processed call, so every step sees only the newest
            // line or block.
            state.F.y();
        }

        /// <summary>
        /// Acts only on complete lines. Steps: 1 status, 2 headers, 3 body, 6 chunk size, 4 status
        /// after the final token, 5 trailing headers before completion.
        /// </summary>
        private void ProcessNtlmResponse(byte[] ab, bool ac)
        {
            state.F.N(ab);
            if (!ac)
            {
                return;
            }
            if (qw == 1)
            {
                string line = state.F.H();
                int firstSpace = MelmeTro.OdataOps.DeleteTable.t<string, string>(line, " ", 354, 296);
                int secondSpace = EZn.y<string, string>(line, " ", firstSpace + 1, 307, 320);
                string statusCode = TextByteUtil.Sk(line, firstSpace + 1, secondSpace);
                string statusText = TextByteUtil.BI(line, secondSpace + 1);
                int status = aR.h<string>(SE.V<string>(statusCode, 813, 797), 'B', '$');
                bool expected = status == 401 || status == 407 || RBg.m<string>(statusCode, 0, 'Χ', 'Ϋ') == '2';
                if (!expected)
                {
                    v(false, false);
                    YI(xx, line);
                    throw new CodedException(xx, SystemCertificateStore.B(new object[] { "Firewall error while attempting NTLM authentication. Expected 401 or 407 but got: ", status, " ", statusText }, '̂', 806));
                }
                state.F.y();
                // A 2xx means the proxy needed no authentication, so it skips to step 5; 401 or
                // 407 goes on to read headers.
                qw = RBg.m<string>(statusCode, 0, 'ʇ', 'ʋ') == '2' ? 5 : 2;
                return;
            }
            if (qw == 2)
            {
                string line = state.F.H();
                string name = RjM.v(line);
                string value = RjM.g(line);
                if (TextByteUtil.Be(name, "Content-Length"))
                {
                    hh = aR.h<string>(SE.V<string>(value, 291, 275), 'ͱ', '̗');
                    hm = 0;
                }
                else if (TextByteUtil.Be(name, "Proxy-Authenticate"))
                {
                    string scheme = this.ProxyAuthScheme();
                    // Keeps the text after the scheme name and one space as the challenge. For
                    // example, scheme "NTLM" (length 4) and value "NTLM abc" leave "abc" in
                    // state.d.
                    if (aR.h<string>(value, 'ɑ', 'ȴ') > aR.h<string>(scheme, 'ȯ', 'Ɋ') + 1)
                    {
                        state.d.w(TextByteUtil.BI(value, aR.h<string>(scheme, '\u0015', 'p') + 1));
                    }
                }
                else if (TextByteUtil.Be(name, "Transfer-Encoding"))
                {
                    if (aR.h<string>(value, 'α', 'ϔ') > 0 && TextByteUtil.Be(value, "Chunked"))
                    {
                        base.d = true;
                    }
                }
                // The blank line ends the headers. Chunked goes to 6; otherwise 3, and with a zero
                // Content-Length control falls straight into step 3 in this same call.
                if (ac && ab.Length == 0)
                {
                    qw = base.d ? 6 : 3;
                }
                state.F.y();
                if (qw != 3 || hh != 0)
                {
                    return;
                }
            }
            if (qw == 3)
            {
                // Each line counts its length plus 2 for CRLF. When the body is used up, a chunked
                // body with a nonzero chunk returns to step 6. Otherwise (plain body, or the final
                // 0 chunk) the final token is built from the stored challenge and sent.
                hm += state.F.X() + 2;
                state.F.y();
                if (hm >= hh)
                {
                    if (base.d && hh > 0)
                    {
                        qw = 6;
                        return;
                    }
                    string token = B(this.ProxyAuthScheme(), firewallConfig.C(), firewallConfig.B(), mV(), state.d.H());
                    string request = SystemCertificateStore.B(new object[] { "CONNECT ", mV(), ":", mK(), " HTTP/1.0\r\nProxy-Authorization: ", this.ProxyAuthScheme(), " ", token, "\r\nProxy-Connection: Keep-Alive\r\n", UserAgentHeader(), "\r\n" }, '®', 138);
                    this.dd(TextByteUtil.HP(request));
                    base.d = false;
                    hm = hh = 0;
                    qw = 4;
                }
                return;
            }
            if (qw == 6)
            {
                // Blank lines (the CRLF after chunk data) are skipped. A size line sets hh from
                // hex, so "0" leads to the send in step 3 on the next blank line.
                if (state.F.X() > 0)
                {
                    hh = Hd.K<string>(SE.V<string>(state.F.H(), 947, 899), NumberStyles.HexNumber, 65, 'M');
                    hm = 0;
                    qw = 3;
                }
                state.F.y();
                return;
            }
            if (qw == 4)
            {
                string line = state.F.H();
                int firstSpace = MelmeTro.OdataOps.DeleteTable.t<string, string>(line, " ", 879, 805);
                int secondSpace = EZn.y<string, string>(line, " ", firstSpace + 1, 344, 299);
                string statusCode = TextByteUtil.Sk(line, firstSpace + 1, secondSpace);
                string statusText = TextByteUtil.BI(line, secondSpace + 1);
                // A non-2xx status after the final token closes the connection and reports
                // state.d's content through YI.
                if (RBg.m<string>(statusCode, 0, 'κ', 'ζ') != '2')
                {
                    v(false, false);
                    YI(xx, state.d.H());
                    throw new CodedException(xx, "Firewall error after NTLM authentication. Expected a status code beginning with 2 but got: " + statusCode + " " + statusText);
                }
                state.F.y();
                qw = 5;
                return;
            }
            // Trailing header lines are discarded until the blank line, which completes the
            // connection.
            if (qw == 5)
            {
                state.F.y();
                if (ab.Length == 0)
                {
                    this.CompleteConnection();
                }
            }
        }

        /// <summary>
        /// SOCKS4 carries only a four-byte address, so a name is first resolved (bC chooses IPv6)
        /// and remoteHost is replaced with the result. The request is version 4, command 1, port
        /// high then low byte, four address bytes, the user id and a 0; port 8080 is sent as 31,
        /// 144.
        /// </summary>
        private void SendSocks4Connect()
        {
            byte[] address = this.EncodeSocksAddress(remoteHost);
            if (address[0] != 1)
            {
                try
                {
                    remoteHost = HashtableProxy.L(remoteHost, bC());
                    address = this.EncodeSocksAddress(remoteHost);
                }
                catch (Exception)
                {
                    throw new CodedException(xx, "Firewall error. Only resolved ip addresses are accepted.");
                }
            }
            byte[] user = TextByteUtil.HP(firewallConfig.C());
            byte[] request = new byte[user.Length + 9];
            request[0] = 4;
            request[1] = 1;
            request[2] = (byte)(hK >> 8);
            request[3] = (byte)(hK & 255);
            RMO.y(address, 1, request, 4, 4);
            RMO.y(user, 0, request, 8, user.Length);
            request[request.Length - 1] = 0;
            this.dd(request);
        }

        /// <summary>
        /// The reply's second byte decides: 90 completes the connection. 91 to 93 map to
        /// socks4Errors, and codes that index outside the table become "&lt;not known&gt;".
        /// </summary>
        private void ProcessSocks4Response(byte[] ab, bool ac)
        {
            if (ab[1] == Socks4RequestGranted)
            {
                this.CompleteConnection();
                return;
            }
            string reason;
            try
            {
                reason = StringConcatProxy.K<object, object, object>(ab[1], ": ", socks4Errors[ab[1] - Socks4RequestGranted], 'ɪ', 570);
            }
            catch (Exception)
            {
                reason = ConcatProxy.K<object, object>(ab[1], ": <not known>", 'º', 'Å');
            }
            throw new CodedException(xx, "Firewall error. " + reason + ".");
        }

        private void SendSocks4aConnect()
        {
            try
            {
                SendSocks4Connect();
            }
            catch (CodedException error)
            {
                if (error.T() != xx)
                {
                    throw error;
                }
                byte[] user = TextByteUtil.HP(firewallConfig.C());
                byte[] address = this.EncodeSocksAddress(remoteHost);
                int addressLength = address.Length;
                byte[] request = new byte[8 + user.Length + 1 + (addressLength - 2) + 1];
                request[0] = 4;
                request[1] = 1;
                request[2] = (byte)(hK >> 8);
                request[3] = (byte)(hK & 255);
                request[4] = request[5] = request[6] = 0;
                request[7] = 1;
                RMO.y(user, 0, request, 8, user.Length);
                request[8 + user.Length] = 0;
                RMO.y(address, 2, request, 9 + user.Length, addressLength - 2);
                request[request.Length - 1] = 0;
                this.dd(request);
            }
        }

        /// <summary>
        /// Offers two methods: 0 (no authentication) and 2 (user name/password).
        /// ProcessSocks5Response reads the server's choice from the 2-byte reply.
        /// </summary>
        private void SendSocks5Greeting()
        {
            byte[] greeting = new byte[4];
            greeting[0] = 5;
            greeting[1] = 2;
            greeting[2] = 0;
            greeting[3] = 2;
            this.dd(greeting);
        }

        /// <summary>
        /// Version 1 sub-negotiation: a length byte and the user, then a length byte and the
        /// password. A length over 255 loses its high bits in the byte cast while all bytes are
        /// still copied.
        /// </summary>
        private void SendSocks5Credentials()
        {
            byte[] user = TextByteUtil.HP(firewallConfig.C());
            byte[] password = TextByteUtil.HP(firewallConfig.B());
            byte[] request = new byte[3 + user.Length + password.Length];
            request[0] = 1;
            request[1] = (byte)user.Length;
            RMO.y(user, 0, request, 2, user.Length);
            request[2 + user.Length] = (byte)password.Length;
            RMO.y(password, 0, request, 3 + user.Length, password.Length);
            this.dd(request);
        }

        private byte[] EncodeSocksAddress(string ab)
        {
            Asn1Codec.StringTokenizer parts = new Asn1Codec.StringTokenizer(ab, ".");
            byte[] address = new byte[5];
            address[0] = 1;
            int index = 1;
            while (parts.HasMoreTokens())
            {
                try
                {
                    if (index > 4)
                    {
                        index = 6;
                        break;
                    }
                    address[index++] = (byte)aR.h<string>(SE.V<string>(parts.NextToken(), 348, 364), 'o', '\t');
                }
                catch (FormatException)
                {
                    index = 6;
                }
            }
            if (index == 1 || index == 6)
            {
                byte length = (byte)aR.h<string>(ab, 'ė', 'Ų');
                address = new byte[length + 2];
                address[0] = 3;
                address[1] = length;
                RMO.y(TextByteUtil.HP(ab), 0, address, 2, length);
            }
            return address;
        }

        /// <summary>
        /// k null tells ReadSocks5Address that no address needs keeping. A block size of 5 makes
        /// the first reply block hold version, reply code, reserved byte, address type and first
        /// address byte.
        /// </summary>
        private void SendSocks5Command()
        {
            this.k = null;
            ghv.bc(5);
            // In BIND mode the local and remote fields are cleared, so the first reply fills W/hx
            // and the second fills remoteHost/hK.
            if (base.n)
            {
                W = "";
                hx = 0;
                remoteHost = "";
                hK = 0;
                SendSocks5Bind();
            }
            else
            {
                SendSocks5Connect();
            }
        }

        /// <summary>
        /// CONNECT request: version 5, command 1, reserved 0, encoded address, then the port high
        /// byte and low byte.
        /// </summary>
        private void SendSocks5Connect()
        {
            byte[] address = this.EncodeSocksAddress(remoteHost);
            int length = address.Length;
            byte[] request = new byte[length + 5];
            request[0] = 5;
            request[1] = 1;
            request[2] = 0;
            RMO.y(address, 0, request, 3, length);
            request[3 + length] = (byte)(hK >> 8);
            request[4 + length] = (byte)(hK & 255);
            this.dd(request);
        }

        /// <summary>
        /// BIND request: command 2 with an empty name address (3,0) and port 0.
        /// </summary>
        private void SendSocks5Bind()
        {
            byte[] address = this.EncodeSocksAddress("");
            int length = address.Length;
            byte[] request = new byte[length + 5];
            request[0] = 5;
            request[1] = 2;
            request[2] = 0;
            RMO.y(address, 0, request, 3, length);
            request[3 + length] = 0;
            request[4 + length] = 0;
            this.dd(request);
        }

        /// <summary>
        /// ab is the reply's address type and ac its first address byte. It sets how many bytes
        /// remain: IPv4 needs 3 more octets plus 2 port bytes (5), a name needs its length plus 2
        /// (length 9 gives 11), and type 4 needs 15 bytes plus 2 (17). The prefix started from ac
        /// is kept only in BIND mode.
        /// </summary>
        private void ReadSocks5AddressHeader(byte ab, byte ac)
        {
            int remaining;
            string prefix;
            switch (ab)
            {
                case 1:
                    prefix = ConcatProxy.K<object, object>(ac & 255, ".", 'ʉ', '˶');
                    remaining = 5;
                    break;
                case 3:
                    prefix = "";
                    remaining = (byte)(ac + 2);
                    break;
                case 4:
                    prefix = TwoPartConcatProxy.B<string, string>(TextByteUtil.Hc(ac), ":", 'j', 122);
                    remaining = 17;
                    break;
                default:
                    throw new CodedException(xx, RvB.J<string, string, string>("Firewall error. ", TextByteUtil.HY(tunnelResponse), ".", '͈', 894));
            }
            if (base.n)
            {
                this.k = prefix;
            }
            qw = 4;
            ghv.bc(remaining);
        }

        /// <summary>
        /// With no kept prefix, this was a CONNECT reply and the connection completes. Otherwise it
        /// finishes the address from the prefix kind: "." continues a dotted address with the port
        /// at index 3, "" takes a name with the port in the last two bytes, and anything else adds
        /// 15 hex bytes with the port at 15.
        /// </summary>
        private void ReadSocks5Address(byte[] ab)
        {
            if (this.k == null)
            {
                this.CompleteConnection();
                return;
            }
            int port;
            try
            {
                int index;
                if (FRC.F<string, string>(this.k, ".", 891, 833))
                {
                    index = 3;
                    this.k = SystemCertificateStore.B(new object[] { this.k, ab[0] & 255, ".", ab[1] & 255, ".", ab[2] & 255 }, 'η', 915);
                }
                else if (aR.h<string>(this.k, '͚', '̿') == 0)
                {
                    index = ab.Length - 2;
                    this.k = TextByteUtil.Sj(ab, 0, index);
                }
                else
                {
                    for (index = 0; index < 15; index++)
                    {
                        this.k = TwoPartConcatProxy.B<string, string>(this.k, TextByteUtil.Hc(ab[index]), 'Ʊ', 417);
                        if (index < 14)
                        {
                            this.k = TwoPartConcatProxy.B<string, string>(this.k, ":", 'ʠ', 688);
                        }
                    }
                }
                port = (ab[index] & 255) << 8 | ab[index + 1] & 255;
            }
            catch (Exception)
            {
                throw new CodedException(xx, RvB.J<string, string, string>("Firewall error. ", TextByteUtil.HY(tunnelResponse), ".", 'Ŧ', 336));
            }
            // The first BIND reply (W still empty) gives the bound address and returns to step 3
            // for the second reply; the second gives the peer and completes.
            if (aR.h<string>(W, '\u0091', 'ô') == 0)
            {
                W = this.k;
                hx = port;
                qw = 3;
            }
            else
            {
                remoteHost = this.k;
                hK = port;
                this.CompleteConnection();
            }
            this.k = null;
        }

        private void ProcessSocks5Response(byte[] ab, bool ac)
        {
            switch (qw)
            {
                // Method reply: 2 sends credentials, 0 goes straight to the command, and 255 (no
                // method accepted) resets the step before failing.
                case 1:
                    if (ab[1] == 2)
                    {
                        qw = 2;
                        this.SendSocks5Credentials();
                    }
                    else if (ab[1] == 0)
                    {
                        qw = 3;
                        SendSocks5Command();
                    }
                    else
                    {
                        if (ab[1] == 255)
                        {
                            qw = 0;
                        }
                        throw new CodedException(xx, "Firewall error. Authentication method not accepted by server.");
                    }
                    break;
                case 2:
                    if (ab[1] == 0)
                    {
                        qw = 3;
                        SendSocks5Command();
                    }
                    else
                    {
                        throw new CodedException(xx, RvB.J<string, string, string>("Firewall error. User ", firewallConfig.C(), " not accepted.", 'Ð', 230));
                    }
                    break;
                case 3:
                    // Reply code 0 moves on to address parsing; other codes index socks5Errors,
                    // and codes past its end read "Unassigned".
                    if (ab[1] == 0)
                    {
                        ReadSocks5AddressHeader(ab[3], ab[4]);
                    }
                    else
                    {
                        string reason;
                        try
                        {
                            reason = StringConcatProxy.K<object, object, object>(ab[1], ": ", socks5Errors[(int)ab[1]], '˃', 659);
                        }
                        catch (Exception)
                        {
                            reason = ConcatProxy.K<object, object>(ab[1], ": Unassigned", 'ɧ', 'Ș');
                        }
                        throw new CodedException(xx, RvB.J<string, string, string>("Firewall error.", reason, ".", '«', 157));
                    }
                    break;
                case 4:
                    this.ReadSocks5Address(ab);
                    break;
            }
        }

        /// <summary>
        /// Puts back the caller's terminator, maximum line length and single-line mode, which the
        /// proxy handshakes overwrote with their own block sizes and modes.
        /// </summary>
        private void RestoreTransferSettings()
        {
            ghv.be(base.e);
            ghv.bc(maxLineLength);
            ghv.bx(state.e);
        }

        /// <summary>
        /// The channel calls this when the TCP connect finishes. An error is reported and ends the
        /// connect through jr. Otherwise the connection completes at once with no proxy in use, or
        /// the proxy handshake for firewallConfig.m() starts.
        /// </summary>
        internal void jP(CodedException ab)
        {
            if (ab != null)
            {
                WF("Remote host disconnected.", ab);
                dl(ab);
                jr(ab);
                return;
            }
            tu();
            ty();
            try
            {
                if (firewallConfig == null || firewallConfig.m() == 0 || !firewallConfig.P())
                {
                    this.CompleteConnection();
                }
                else
                {
                    // The channel's line mode and terminator are saved so the Digest path can
                    // restore them on success.
                    ggo = ghv.hl();
                    base.U = ghv.hx();
                    ghv.bx(false);
                    switch (firewallConfig.m())
                    {
                        case 1:
                            ghv.be(ComponentCore.gft);
                            state.d.y();
                            tunnelResponse = null;
                            SendTunnelConnect();
                            break;
                        case 8:
                            ghv.bx(true);
                            state.d.y();
                            tunnelResponse = null;
                            digestAuth.u();
                            SendDigestProbe();
                            break;
                        case 4:
                        case 5:
                            ghv.bx(true);
                            state.d.y();
                            tunnelResponse = null;
                            SendNtlmConnect();
                            break;
                        // SOCKS replies are fixed-size: the block size is set to 8 for a SOCKS4
                        // reply and 2 for the SOCKS5 method reply, with no terminator.
                        case 2:
                            ghv.be(ComponentCore.gfr);
                            ghv.bc(8);
                            SendSocks4Connect();
                            break;
                        case 6:
                            ghv.be(ComponentCore.gfr);
                            ghv.bc(8);
                            SendSocks4aConnect();
                            break;
                        case 3:
                            qw = 1;
                            ghv.be(ComponentCore.gfr);
                            ghv.bc(2);
                            SendSocks5Greeting();
                            break;
                    }
                }
            }
            catch (CodedException error)
            {
                dl(error);
                // In waited mode qY is reset so v's loop stops. The channel is closed either way,
                // and close errors are ignored so the first error stays recorded.
                if (connectMode == 1)
                {
                    qY = 0;
                }
                try
                {
                    ghv.Yb(false, false);
                }
                catch (CodedException)
                {
                }
            }
        }

        /// <summary>
        /// The channel's data callback. Data is dropped once an error is stored (gga).
        /// </summary>
        internal void Wi(byte[] ab, bool ac)
        {
            if (gga != null)
            {
                return;
            }
            if (qY == 2)
            {
                if (I == null)
                {
                    state.F.N(ab);
                    if (ac || state.Z > 0 && state.F.X() >= state.Z)
                    {
                        if (state.p == null)
                        {
                            I = state.F.f();
                        }
                        else
                        {
                            I = TextByteUtil.BO(state.F.D(), state.p);
                        }
                        state.F.y();
                        Fh(false);
                    }
                }
                else
                {
                    // With no pending line, data goes to the stream set by Fo; a stream error is
                    // recorded but does not stop delivery.
                    try
                    {
                        if (state.M != null)
                        {
                            state.M.jY(ab);
                        }
                    }
                    catch (Exception error)
                    {
                        dl(error);
                    }
                }
                // Data also reaches the listener in every connected case, cut into chunkSize
                // pieces when that is set.
                if (chunkSize > 0)
                {
                    DeliverInChunks(ab, ac);
                }
                else
                {
                    this.Yk(ab, ac);
                }
            }
            else
            {
                try
                {
                    // Without a proxy, data can arrive before the completion path has set qY to 2.
                    // The loop waits in steps of 100 while the channel's sV() marker is unchanged
                    // and the state is not 3, then re-dispatches once connected.
                    if (firewallConfig == null || firewallConfig.m() == 0 || !firewallConfig.P())
                    {
                        object marker = ghv.sV();
                        while (marker == ghv.sV() && qY != 3)
                        {
                            HashtableProxy.P(base.A, 100);
                            if (qY == 2)
                            {
                                Wi(ab, ac);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Every proxy reply goes to the dj hook except tunnel replies, which
                        // ProcessTunnelResponse passes on itself after dropping a CR.
                        if (firewallConfig.m() != 1)
                        {
                            this.dj(ab);
                        }
                        switch (firewallConfig.m())
                        {
                            case 1:
                                ProcessTunnelResponse(ab, ac);
                                break;
                            case 8:
                                ProcessDigestResponse(ab, ac);
                                break;
                            case 4:
                            case 5:
                                ProcessNtlmResponse(ab, ac);
                                break;
                            case 2:
                            case 6:
                                ProcessSocks4Response(ab, ac);
                                break;
                            case 3:
                                ProcessSocks5Response(ab, ac);
                                break;
                        }
                    }
                }
                catch (CodedException error)
                {
                    dl(error);
                    if (connectMode == 1)
                    {
                        qY = 0;
                    }
                    try
                    {
                        ghv.Yb(false, false);
                    }
                    catch (CodedException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Hook that sees raw proxy handshake bytes; empty here.
        /// </summary>
        protected virtual void dj(byte[] ab)
        {
        }

        /// <summary>
        /// The channel's disconnect callback. A failure while connecting is reported through jr.
        /// Any other state except 0 is reported as a disconnection through jL, and the proxy's
        /// connected flag is cleared.
        /// </summary>
        internal void jt(CodedException ab)
        {
            if (ab != null)
            {
                dl(ab);
            }
            ta();
            hn = 0;
            if (qY == 1)
            {
                jr(gga == null ? new CodedException(xK, "Could not establish connection.") : gga);
            }
            else if (qY != 0)
            {
                this.jL(gga);
            }
            if (firewallConfig != null)
            {
                firewallConfig.Z(false);
            }
        }

        internal void jB(CodedException ab)
        {
            if (qY == 2)
            {
                B(ab);
            }
        }

        /// <summary>
        /// The channel's ready-to-send callback. It is forwarded while connected, but in SSL start
        /// mode 1 only after the handshake has finished (hn 3).
        /// </summary>
        internal void TT()
        {
            bool ready = qY == 2;
            if (state.n == 1)
            {
                ready = hn == 3;
            }
            if (ready)
            {
                this.FireReadyToSend();
            }
        }

        internal void TF()
        {
            ghu = false;
        }

        /// <summary>
        /// Builds the platform engine (Riv) or the internal engine (RwZ) according to u(),
        /// validates the cipher list through WU, configures the negotiator and hands it to the
        /// channel. state.S stays true throughout, so v keeps pumping a connect that is waiting on
        /// it.
        /// </summary>
        private bool NegotiateSsl(int ab)
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 683, 668);
            try
            {
                bool useInternal = ((ComponentCore)this).u();
                try
                {
                    state.S = true;
                    Rwu negotiator;
                    Riv platformSsl = null;
                    RwZ internalSsl = null;
                    if (!useInternal)
                    {
                        platformSsl = new Riv(state.w, useDefaultCredentials, bI(), bc(), bY(), state.Q, hv, state.b);
                        platformSsl.v(ggq);
                        // A stored session is reused only if it belongs to the engine in use;
                        // otherwise it is dropped.
                        if (sslSession != null && !(sslSession is RiS))
                        {
                            sslSession = null;
                        }
                        negotiator = (Rwu)(object)platformSsl;
                    }
                    else
                    {
                        internalSsl = new RwZ(state.w, bY());
                        internalSsl.P(tls12SignatureAlgorithms);
                        internalSsl.f(tls12SupportedGroups);
                        internalSsl.D(tls13SignatureAlgorithms);
                        internalSsl.E(tls13SupportedGroups);
                        internalSsl.r(state.g);
                        internalSsl.a(ggq);
                        internalSsl.K(state.t);
                        internalSsl.u(hL);
                        internalSsl.Q(state.KK);
                        if (sslSession != null && !(sslSession is TlsSessionEntry))
                        {
                            sslSession = null;
                        }
                        negotiator = (Rwu)(object)internalSsl;
                    }
                    WU(useInternal, this.M);
                    negotiator.hl(this);
                    negotiator.sh(gil);
                    negotiator.ss(bk());
                    negotiator.sM(sslSession);
                    negotiator.sV(state.v);
                    negotiator.sF(hO);
                    // The name given to the negotiator is the remote host in client mode and the
                    // local host in server mode.
                    negotiator.sb(state.w ? mV() : bo());
                    negotiator.sz(state.Q);
                    negotiator.hA(useInternal ? state.r : state.b);
                    negotiator.sj(this.M);
                    negotiator.hx(enableRenegotiation);
                    ghv.bd(negotiator);
                    // With a positive timeout it pumps dI with the remaining time until hn reaches
                    // 3 or qY changes. A drop to 0 throws the engine's own error when one exists.
                    // A timeout of 0 returns at once, and completion then arrives through jh, a or
                    // B.
                    if (ab > 0)
                    {
                        long deadline = RMO.v() + ab * 1000;
                        int startState = qY;
                        while (hn != 3 && qY == startState)
                        {
                            dI((int)(deadline - RMO.v()));
                        }
                        if (qY == 0)
                        {
                            if (!useInternal)
                            {
                                if (((ComponentCore)platformSsl).N() != null)
                                {
                                    throw ((ComponentCore)platformSsl).N();
                                }
                            }
                            else if (internalSsl.A != null)
                            {
                                throw internalSsl.A;
                            }
                            throw new CodedException(xK, "Remote host disconnected during SSL negotiation.");
                        }
                        if (!useInternal)
                        {
                            state.l = platformSsl.m();
                        }
                        else
                        {
                            state.l = internalSsl.L();
                        }
                    }
                    return true;
                }
                finally
                {
                    state.S = false;
                }
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 495, 'ƛ');
            }
        }

        /// <summary>
        /// Validates the ';'-separated cipher list unless it is "*". Internal names must get a
        /// positive id from RwO.f, and platform names must map through Q. The first bad entry
        /// throws code 202.
        /// </summary>
        public void WU(bool ab, string ac)
        {
            if (TextByteUtil.Be(SE.V<string>(ac, 491, 475), "*"))
            {
                return;
            }
            string[] suites = TextByteUtil.SR(ac, ";", true);
            for (int index = 0; index < suites.Length; index++)
            {
                bool valid;
                if (ab)
                {
                    valid = RwO.f(suites[index]) > 0;
                }
                else
                {
                    uint suiteId = 0u;
                    valid = Q(ResultColumn.F<string>(suites[index], 839, 'ͺ'), ref suiteId);
                }
                if (!valid)
                {
                    throw new CodedException(202, RvB.J<string, string, string>("Invalid SSLEnabledCipherSuites Value: ", suites[index], ".", 'ɍ', 635));
                }
            }
        }

        /// <summary>
        /// Reports proxy completion (when a proxy was used) and remote completion, then starts SSL
        /// or finishes the connect.
        /// </summary>
        private void CompleteConnection()
        {
            tu();
            if (firewallConfig != null && firewallConfig.m() != 0 && firewallConfig.P())
            {
                WF("Firewall connection complete.", null);
            }
            WF("Remote host connection complete.", null);
            StartSslIfNeeded();
        }

        /// <summary>
        /// Receiving is paused during set-up. The timeout is ggi inside an open window, otherwise
        /// 20, and a positive connectionTimeout overrides both.
        /// </summary>
        private void StartSslIfNeeded()
        {
            try
            {
                ghv.jz(false);
                bool proceed = true;
                int timeout = base.j != 0L ? ggi : 20;
                if (w() > 0)
                {
                    timeout = w();
                }
                switch (hi)
                {
                    case 1:
                        proceed = this.NegotiateSsl(timeout);
                        break;
                    // In mode 2 with hn 1, the terminator becomes ComponentCore.U, receiving
                    // resumes and the method returns early. With hn 2 it negotiates. Any other hn
                    // value proceeds without negotiating.
                    case 2:
                        if (hn == 1)
                        {
                            hn = 2;
                            ghv.be(ComponentCore.U);
                            ghv.jz(true);
                            return;
                        }
                        if (hn == 2)
                        {
                            proceed = this.NegotiateSsl(timeout);
                        }
                        break;
                }
                // Finishing restores the caller's transfer settings, sets the connected state
                // through jr(null), reapplies acceptData and calls HashtableProxy.S on base.A.
                if (proceed)
                {
                    this.RestoreTransferSettings();
                    jr(null);
                    ghv.jz(acceptData);
                    HashtableProxy.S(base.A);
                }
            }
            catch (Exception error)
            {
                // Any failure is recorded, reported as a failed connect with the component's
                // stored error, and the channel is closed with close errors ignored.
                dl(error);
                jr(((ComponentCore)this).N());
                try
                {
                    ghv.Yb(false, false);
                }
                catch (CodedException)
                {
                }
            }
        }

        /// <summary>
        /// After an event is queued for the ggl thread, this waits in steps of 20 until state.o.H()
        /// is true or an error is stored.
        /// </summary>
        internal void TC()
        {
            HashtableProxy.S(base.A);
            while (gga == null && !state.o.H())
            {
                HashtableProxy.P(base.A, 20);
            }
        }

        /// <summary>
        /// With chunkSize 4 and 10 bytes buffered, two 4-byte events fire with ac false and 2 bytes
        /// stay buffered for later. With chunkSize 0 the whole buffer goes out once with the
        /// caller's ac, which empties it and ends the loop.
        /// </summary>
        private void DeliverInChunks(byte[] ab, bool ac)
        {
            chunking = true;
            try
            {
                if (ab != null && ab.Length > 0)
                {
                    base.q.m(ab);
                }
                while (base.q.X() >= chunkSize && base.q.X() > 0)
                {
                    if (chunkSize > 0)
                    {
                        byte[] chunk = base.q.f(0, chunkSize);
                        base.q = base.q.w(0, chunkSize);
                        this.Yk(chunk, false);
                    }
                    else
                    {
                        ab = base.q.D();
                        base.q.y();
                        this.Yk(ab, ac);
                    }
                }
            }
            finally
            {
                chunking = false;
            }
        }

        /// <summary>
        /// Disconnects, ignoring errors, before be() runs.
        /// </summary>
        public override void bx()
        {
            object lockObject;
            Yd.w<object>(lockObject = base.A, 425, 414);
            try
            {
                try
                {
                    v(false, false);
                }
                catch (CodedException)
                {
                }
                be();
            }
            finally
            {
                MonitorExitProxy.e<object>(lockObject, 762, 'ʎ');
            }
        }

        internal void jD(string ab)
        {
            nU(ab);
        }

        public virtual void bG()
        {
        }

        /// <summary>
        /// Called off the ggl thread, it queues the message and waits for it to be raised;
        /// otherwise it passes the message to the sink.
        /// </summary>
        public virtual void nU(string ab)
        {
            if (ggl != null && (object)HashtableProxy.H() != (object)ggl)
            {
                state.o.v(ab);
                this.TC();
            }
            else if (eventSink != null)
            {
                eventSink.nU(ab);
            }
        }

        internal void L(byte[] ab, string ac, string ae, string af, bool[] ah)
        {
            j(ab, ac, ae, af, ah);
        }

        /// <summary>
        /// Server-certificate check; ah[0] carries the accept decision. AcceptAnyServerCert accepts
        /// outright. Otherwise a non-empty trusted thumbprint that is "*" accepts anything, and any
        /// other value must match the server's thumbprint.
        /// </summary>
        public virtual void j(byte[] ab, string ac, string ae, string af, bool[] ah)
        {
            if (ggl != null && (object)HashtableProxy.H() != (object)ggl)
            {
                state.o.r(ab, ac, ae, af, ah);
                this.TC();
                return;
            }
            RSS trustedCert = mT();
            RSS serverCert = new RSS(ab);
            if (state.I)
            {
                ah[0] = true;
            }
            else if (trustedCert != null)
            {
                byte[] trustedThumbprint = trustedCert.v();
                if (!ah[0] && trustedThumbprint.Length > 0)
                {
                    if (TextByteUtil.Bx(trustedThumbprint, anyThumbprint))
                    {
                        ah[0] = true;
                    }
                    else
                    {
                        ah[0] = TextByteUtil.BB(trustedThumbprint, serverCert.v());
                    }
                }
            }
            // gik is consulted only if not yet accepted, by the same "*" or match rule.
            if (!ah[0] && gik != null)
            {
                byte[] storedThumbprint = gik.v();
                if (storedThumbprint.Length > 0)
                {
                    if (TextByteUtil.Bx(storedThumbprint, anyThumbprint))
                    {
                        ah[0] = true;
                    }
                    else
                    {
                        ah[0] = TextByteUtil.BB(storedThumbprint, serverCert.v());
                    }
                }
            }
            // The server certificate is kept for mj and the NTLM context, and the sink gets the
            // last say on ah[0].
            state.h = serverCert;
            if (eventSink != null)
            {
                eventSink.j(ab, ac, ae, af, ah);
            }
        }

        /// <summary>
        /// Handshake-finished callback. On success it takes the session from the channel's SSL
        /// object and, when that is a different object, disposes the previously owned one and owns
        /// the new one. On failure it records the error and disconnects.
        /// </summary>
        internal void jh(CodedException ab)
        {
            if (ggl != null && (object)HashtableProxy.H() != (object)ggl)
            {
                state.o.T(ab);
                this.TC();
                return;
            }
            if (ab == null)
            {
                WF("SSL handshake complete.", gga);
                if (ghv.hd() != null)
                {
                    object session = ghv.hd().MM();
                    if (session != null && !EwT.t<object, object>(session, sslSession, 677, 664))
                    {
                        IDisposable previous = ownedSession as IDisposable;
                        if (previous != null)
                        {
                            previous.Dispose();
                        }
                        ownedSession = session;
                    }
                    sslSession = session;
                }
            }
            else
            {
                dl(ab);
                WF("SSL connection broken.", gga);
                try
                {
                    v(false, false);
                }
                catch (CodedException)
                {
                }
            }
            // Marks progress 3, which ends NegotiateSsl's wait and unblocks TT.
            if (qY == 2 || ab != null)
            {
                jr(ab);
            }
            hn = 3;
        }

        internal void Te()
        {
            hn = 0;
        }

        /// <summary>
        /// Variant that marshals to the ggl thread before reporting and finishing through u.
        /// </summary>
        internal void a(CodedException ab, object ac, object ae)
        {
            if (ggl != null && (object)HashtableProxy.H() != (object)ggl)
            {
                state.o.w(ab, ac, ae);
                this.TC();
                return;
            }
            if (ab != null)
            {
                dl(ab);
                WF("SSL connection broken.", gga);
            }
            else
            {
                WF("SSL handshake complete.", gga);
            }
            u(ab, ac, ae, false);
        }

        internal void B(CodedException ab, object ac, object ae)
        {
            if (ab != null)
            {
                dl(ab);
                WF("SSL connection broken.", gga);
            }
            else
            {
                WF("SSL handshake complete.", gga);
            }
            u(ab, ac, ae, true);
        }

        /// <summary>
        /// With no stored error, the channel's bj(true) and ho() are called; otherwise it
        /// disconnects, ignoring errors. It then reports through jr when connected or failed and
        /// marks SSL progress as 3.
        /// </summary>
        internal void u(CodedException ab, object ac, object ae, bool af)
        {
            if (gga == null)
            {
                ghv.bj(true);
                ghv.ho();
            }
            else
            {
                try
                {
                    v(false, false);
                }
                catch (CodedException)
                {
                }
            }
            if (gga == null)
            {
                ghv.bj(true);
                ghv.ho();
            }
            else
            {
                try
                {
                    v(false, false);
                }
                catch (CodedException)
                {
                }
            }
            if (qY == 2 || ab != null)
            {
                jr(ab);
            }
            hn = 3;
        }

        private void FireReadyToSend()
        {
            ghu = true;
            bd();
        }

        /// <summary>
        /// Connection-status event. It is marshalled to the ggl thread only when state.Y is set; no
        /// error reports code 0 and "OK".
        /// </summary>
        public void WF(string ab, CodedException ac)
        {
            if (state.Y && ggl != null && (object)HashtableProxy.H() != (object)ggl)
            {
                state.o.Q(ab, ac);
                this.TC();
            }
            else if (ac == null)
            {
                lY(ab, 0, "OK", "");
            }
            else
            {
                lY(ab, ac.T(), ac.B(), "");
            }
        }

        /// <summary>
        /// Sets the final connect state (2 on success, 0 on failure) and the proxy's connected
        /// flag, then reports it. A successful proxied connect also raises ready-to-send here.
        /// </summary>
        public void jr(CodedException ab)
        {
            if (ggl != null && (object)HashtableProxy.H() != (object)ggl)
            {
                state.o.S(ab);
                this.TC();
                return;
            }
            qY = ab == null ? 2 : 0;
            if (firewallConfig != null)
            {
                firewallConfig.Z(qY == 2);
            }
            if (ab != null)
            {
                this.YY(ab.T(), ab.B());
            }
            else
            {
                this.YY(0, "OK");
                if (firewallConfig != null && firewallConfig.m() != 0 && firewallConfig.P())
                {
                    this.FireReadyToSend();
                }
            }
        }

        /// <summary>
        /// Disconnected event: clears SSL progress and state, reports status, then calls YU with
        /// the error code or 0 "OK".
        /// </summary>
        public void jL(CodedException ab)
        {
            if (ggl != null && (object)HashtableProxy.H() != (object)ggl)
            {
                state.o.D(ab);
                this.TC();
                return;
            }
            hn = 0;
            qY = 0;
            if (firewallConfig != null)
            {
                firewallConfig.Z(false);
            }
            WF("Remote host disconnected.", ab);
            if (ab != null)
            {
                YU(ab.T(), ab.B());
            }
            else
            {
                YU(0, "OK");
            }
        }

        /// <summary>
        /// This and the event methods below forward to the listener set through dp and do nothing
        /// without one.
        /// </summary>
        public virtual void YY(int ab, string ac)
        {
            if (state.C != null)
            {
                state.C.Io(ab, ac);
            }
        }

        public virtual void lY(string ab, int ac, string ae, string af)
        {
            if (state.C != null)
            {
                state.C.el(ab, ac, ae);
            }
        }

        public virtual void Yk(byte[] ab, bool ac)
        {
            if (state.C != null)
            {
                state.C.Iq(ab, ac);
            }
        }

        public virtual void Yt(int ab, byte[] ac)
        {
        }

        public override void YI(int ab, string ac)
        {
            if (state.C != null)
            {
                state.C.Id(ab, ac);
            }
        }

        public virtual void bd()
        {
            if (state.C != null)
            {
                state.C.qp();
            }
        }

        public virtual void YU(int ab, string ac)
        {
            if (state.C != null)
            {
                state.C.IG(ab, ac);
            }
        }

        /// <summary>
        /// Entry 0 of each table is empty because it belongs to the success code, 0 for SOCKS5 and
        /// 90 for SOCKS4.
        /// </summary>
        static RdL()
        {
            socks5Errors = new string[]
            {
                "",
                "General SOCKS server failure.",
                "Connection not allowed by ruleset.",
                "Network unreachable.",
                "Host unreachable.",
                "Connection refused.",
                "TTL expired.",
                "Command not supported.",
                "Address type not supported."
            };
            socks4Errors = new string[]
            {
                "",
                "Request rejected or failed.",
                "Request rejected because SOCKS server cannot connect to identd on the client.",
                "Request rejected because the client program and identd report different user-ids."
            };
            anyThumbprint = TextByteUtil.HP("*");
        }

    }

}
