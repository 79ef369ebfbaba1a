/*
 * Runs a client TCP connection that can tunnel through an HTTP CONNECT proxy (Basic, Digest, NTLM
 * or Negotiate) or a SOCKS4, SOCKS4a or SOCKS5 proxy, and can then run a TLS handshake through
 * SslChannel or the internal TlsConnection. ProcessConnection starts or stops the transport held
 * in socketImpl. The transport then calls back OnFirewallConnected, which sends the first proxy
 * request, and ProcessIncoming, which passes each reply to the parser for the firewall type until
 * CompleteConnection and FinishConnection run the TLS step and mark the link connected. The state
 * field (0 idle, 1 connecting, 2 connected, 3 disconnecting) guards most setters. Callbacks that
 * arrive off WorkerThread are queued in eventQueue and run there through PumpEvents.
 */
using System;

namespace Asn1Codec
{
	/// <summary>
	/// Timing, error and event plumbing comes from the inherited session (SyncRoot, PendingError,
	/// WorkerThread, TimeoutValue, DeadlineTicks). Several inherited members hold proxy and TLS
	/// settings under unrelated names: ExpectedPattern holds the TLS 1.2 groups, LastOutput the TLS
	/// 1.3 key-share groups, Arguments the CA file list, ReadCount the remote port, Prompt the
	/// proxy exception list and TimeoutCounter the connection mode.
	/// </summary>
	internal class ProxySocket : ScriptSession, IFlagStore, IBaseSink
	{
		#region "Property Names"

		/// <summary>
		/// Codes carried by OpmlException and returned to callers through GetCode, so changing a
		/// value changes the error that callers receive.
		/// </summary>
		public const int RemotePortBusyError = 100;
		public const int RemoteHostBusyError = 101;
		public const int ListenBusyError = 102;
		public const int AlreadyConnectedError = 104;
		public const int LocalPortBusyError = 106;
		public const int LocalHostBusyError = 107;
		public const int ReadOnlyError = 109;
		public const int TimeoutError = 112;
		public const int InvalidStateError = 113;
		public const int AuthFailedError = 116;
		public const int ProtocolError = 117;
		public const int UnsupportedError = 135;
		public const int ProxyAuthError = 143;
		public const int ActionImpossibleError = 211;
		public const int ActionImpossibleConnectedError = 212;
		public const int InvalidCertError = 223;
		public const int SocketErrorCode = 276;
		public const int InvalidCertX509Error = 281;
		public const int CertChainError = 282;
		public const int GenericError = 1000;
		public const int ConnectingError = 1105;
		public const int NotConnectedError = 1117;
		public const int SendError = 1118;
		public const int ReceiveError = 1120;
		public const int DisposedError = 13001;
		public const int StreamError = 13003;
		public const int ConnectionClosedError = 32000;
		public const int FirewallError = 118;

		#endregion

		#region "Flags constants"

		/// <summary>
		/// Values of the state field. Setters that must not run during a connection accept only
		/// StateIdle or StateDisconnecting.
		/// </summary>
		public const int StateIdle = 0;
		public const int StateConnecting = 1;
		public const int StateConnected = 2;
		public const int StateDisconnecting = 3;
		public const int ProxyPhaseFour = 4;
		public const int ProxyPhaseFive = 5;
		public const int ProxyPhaseEight = 8;
		public const int ProxyPhaseSix = 6;
		public const int ProxyPhaseSeven = 7;
		public const int FlagPairMask = 12;
		public const int FlagMask48 = 48;
		public const int FlagMask192 = 192;
		public const int FlagMask768 = 768;
		public const int FlagMask3072 = 3072;
		/// <summary>
		/// SetWeight tests this mask. When both of its bits are set in the protocol value, security
		/// checks are turned off.
		/// </summary>
		public const int SslSecurityFlagsMask = 12288;

		public const int ProxyKindNone = 0;
		public const int ProxyKindSocks4 = 1;
		public const int ProxyKindSocks5 = 2;
		public const int ProxyKindHttp = 3;
		#endregion

		/// <summary>
		/// SOCKS4 reply code for a granted request. The rejection codes 91 to 93 index socks4Errors
		/// at the code minus this value.
		/// </summary>
		private const int Socks4Granted = 90;

		#region "Static variables"

		/// <summary>
		/// SOCKS5 reply texts, indexed directly by the reply code. Codes of 9 and above fall
		/// outside the array and are reported as Unassigned.
		/// </summary>
		private static string[] socks5Errors;
		/// <summary>
		/// SOCKS4 rejection texts, indexed by the reply code minus Socks4Granted. Index 0 is never
		/// reached for a rejection.
		/// </summary>
		private static string[] socks4Errors;
		/// <summary>
		/// The bytes of "*". In WriteBaseBinary, a trusted certificate whose g() bytes equal these
		/// accepts any server certificate.
		/// </summary>
		private static byte[] wildcardBytes;
		#endregion

		#region "Variable declarations"

		/// <summary>
		/// Connection state from 0 to 3. The proxy callbacks, SetConnectionClosed and
		/// OnRemoteClosed move it forward or back, and ProcessConnection waits on its changes.
		/// </summary>
		private int state;
		/// <summary>
		/// Set by ProcessConnection: 1 when the caller blocks until the state changes, 2 otherwise.
		/// After a proxy error, only a blocking connect drops state straight back to idle.
		/// </summary>
		private int connectKind;
		/// <summary>
		/// Single-line mode requested for application data. It reaches the transport only while
		/// connected; otherwise RestoreReadSettings applies it after the proxy and TLS steps.
		/// </summary>
		private bool singleLineMode;
		/// <summary>
		/// Target host. A SOCKS4 connect can replace it with the resolved form, and a SOCKS5 bind
		/// replaces it with the peer address that the proxy reports.
		/// </summary>
		private string remoteHost;
		protected internal int localPort;
		protected internal string localHost;
		/// <summary>
		/// Set by MarkPendingDisconnect whenever a disconnect-request event is raised, and cleared
		/// again by ClearPendingDisconnect.
		/// </summary>
		protected internal bool hasPendingDisconnect;
		/// <summary>
		/// The transport under this class, created in the constructor as a SocketEventForwarder.
		/// Most TCP options below are plain pass-throughs to its flags and values.
		/// </summary>
		protected IValueBag socketImpl;
		protected internal string domain;
		/// <summary>
		/// Created lazily by GenerateNtlmToken on the first NTLM or Negotiate exchange and kept for
		/// later seal and unseal calls. The NTLM helper methods return an empty string while it is
		/// null.
		/// </summary>
		private NtlmAuthenticator ntlmAuth;
		private bool noLmResponse;
		protected internal bool useSystemSspi;
		protected internal bool extendedProtection;
		protected internal int preferredMode;
		private string kerberosSpn;
		protected internal FirewallSettings firewallSettings;
		/// <summary>
		/// Bytes appended after the CONNECT request headers. SetExtraBytes replaces it with a fresh
		/// copy or an empty array, so the caller's buffer is not referenced.
		/// </summary>
		private byte[] firewallData;
		/// <summary>
		/// Holds callbacks raised on other threads so they can be replayed on WorkerThread.
		/// FinishConnectCleanup, WaitForMilliseconds and PumpEvents drain it.
		/// </summary>
		private OperationQueue eventQueue;
		/// <summary>
		/// When set, data received while connected and not taken by a pending ReadUntil is written
		/// to this stream.
		/// </summary>
		private StreamAdapter dataStream;
		/// <summary>
		/// Exposed as CloseStreamAfterTransfer. SendStream passes it as closeAfter, so true closes
		/// the caller's stream once sending ends.
		/// </summary>
		protected internal bool maintainConnection;
		private bool reuseConnection;
		/// <summary>
		/// Set by SendFile and cleared by SendStream and SendBuffer2. While it is set,
		/// GetAvailableBytes reports fileBytesSent instead of the transport's count.
		/// </summary>
		private bool sendingFile;
		private bool polling;
		private int fileBytesSent;
		/// <summary>
		/// Passed to SslChannel through GetPriority as the cipher strength. The default is 40.
		/// </summary>
		internal int cipherStrength;
		internal int sslSecurityFlags;
		internal int certChainFlags;
		/// <summary>
		/// The last TLS session object that differed from the one already held. It is disposed when
		/// a newer session replaces it and in ReleaseResources.
		/// </summary>
		private object disposableSession;
		public string sslCipherSuites;
		/// <summary>
		/// Protocol selection value handed to the TLS engine through SetPosition. See SetWeight for
		/// the side effect of the mask bits.
		/// </summary>
		public int sslProtocols;
		/// <summary>
		/// Despite its name, this value is passed to the internal TLS engine as the minimum DH key
		/// size. The RecvBufferSize accessors read and write it.
		/// </summary>
		public int maxPacketSize;
		private EntryCache credentialCache;
		/// <summary>
		/// TLS session state reused across handshakes. PerformSslHandshake drops it when its type
		/// does not belong to the engine chosen this time.
		/// </summary>
		private object sessionObject;
		private string tls12SignatureAlgorithms;
		/// <summary>
		/// Receives the protocol that the TLS engine selected during the handshake (the ALPN
		/// result). It is cleared at each connect.
		/// </summary>
		private string authHeader;
		private string tls13SignatureAlgorithms;
		private string tls13SupportedGroups;
		public string sslProviderName;
		/// <summary>
		/// WriteBaseBinary compares the server certificate it receives against this holder to
		/// decide acceptance.
		/// </summary>
		private CertificateHolder clientCertificate;
		protected internal CertificateHolder secondarySslCertificate;
		protected internal CertificateHolder sslCertificate;
		/// <summary>
		/// Progress of the TLS step. FinishConnection branches on 1 and 2 in mode 2, and 3 means
		/// the handshake ended, successfully or not, which ends the wait in PerformSslHandshake.
		/// </summary>
		protected internal int handshakeStep;
		/// <summary>
		/// Copy of the connection mode taken at connect time by UpdateEffectiveMode.
		/// FinishConnection runs the handshake at once for 1, uses the stepped flow for 2 and skips
		/// TLS otherwise.
		/// </summary>
		protected internal int effectiveMode;
		/// <summary>
		/// True makes the TLS engine act as client and label the session with the remote host;
		/// false uses the local host.
		/// </summary>
		private bool sslClientMode;
		private bool useDefaultCredentials;
		private bool includeCertChain;
		private bool acceptAnyServerCert;
		private bool sslRenegotiation;
		private IBaseSink baseSink;
		/// <summary>
		/// Null while ReadUntil is waiting. ProcessIncoming fills it when a line or readLimit bytes
		/// have arrived, which ends the wait.
		/// </summary>
		protected internal string serverResponse;
		protected internal bool raiseProxyReadErrors;
		private bool useNtlmV2;
		/// <summary>
		/// Byte count at which a pending ReadUntil completes even without a line end. 0 means the
		/// read waits for a complete line.
		/// </summary>
		private int readLimit;
		private string httpErrorEncoding;
		/// <summary>
		/// Shared handshake scratch state plus a few settings. Position is the proxy handshake
		/// step, Key holds the HTTP status line, Reader accumulates text, Cipher is the digest
		/// authenticator, Buffer and Offset are the application read settings that
		/// RestoreReadSettings reapplies, Options is the extended sink, Label is the ALPN list,
		/// IsFinal is the SOCKS5 listener flag and Remaining is the connection timeout.
		/// </summary>
		private CookiesObject.CookieBlockState proxyState;
		internal SecureServer authenticator;
		internal int receiveWindowSize;
		internal string proxyUserName;
		internal int sendWindowSize;
		internal int retryCount;
		internal int idleTimeout;
		internal int firewallPort;
		internal int firewallFlags;
		internal bool useSocks;
		internal CimdWriter sessionCache;
		internal int bufferLimit;
		internal byte socksVersionByte;
		internal byte socksAuthByte;
		internal string proxyPassword;
		internal int proxyPort;
		internal bool proxyEnabled;
		internal int proxyTimeout;
		internal ByteBuilder headerBuffer;
		internal string proxyHostName;
		internal int proxyMaxRetries;

		#endregion

		#region "Constructors"

		/// <summary>
		/// Creates an instance without an existing socket; the transport then opens its own
		/// connection.
		/// </summary>
		public ProxySocket(object owner, object eventSink) : this(owner, (System.Net.Sockets.Socket)null, eventSink)
		{
		}

		/// <summary>
		/// Sets every setting to its default, then wires the callbacks and the transport.
		/// AssignCallbacks must run after proxyState exists because it writes proxyState.Options.
		/// </summary>
		public ProxySocket(object owner, System.Net.Sockets.Socket client, object eventSink) : base(eventSink)
		{
			proxyState = new CookiesObject.CookieBlockState();
			state = 0;
			proxyState.Position = 0;
			connectKind = 0;
			IsOpen = true;
			proxyState.Buffer = SessionBase.EmptyBytes;
			// Default maximum line length of 2048 bytes, exposed as MaxLineLength through
			// GetSendBufferSize.
			proxyState.Offset = 2048;
			ReadCount = 0;
			remoteHost = "";
			localPort = 0;
			localHost = "";
			hasPendingDisconnect = false;
			CommandLine = "";
			socketImpl = null;
			domain = "";
			ntlmAuth = null;
			noLmResponse = true;
			useSystemSspi = false;
			extendedProtection = false;
			preferredMode = 0;
			kerberosSpn = "";
			firewallSettings = new FirewallSettings();
			firewallData = SessionBase.EmptyBytes;
			FileRecording = false;
			ReceivedBytes = SessionBase.EmptyBytes;
			proxyState.Cipher = new DigestAuthenticator2();
			Prompt = "";
			Recorder = new ByteBuilder();
			proxyState.Reader = new ByteBuilder();
			InputLength = 0;
			OutputLength = 0;
			IsRecordingEnabled = false;
			proxyState.Key = SessionBase.EmptyBytes;
			proxyState.IsFinal = false;
			eventQueue = null;
			proxyState.IsDone = false;
			dataStream = null;
			maintainConnection = true;
			reuseConnection = true;
			sendingFile = false;
			polling = false;
			fileBytesSent = 0;
			proxyState.Remaining = 0;
			cipherStrength = 40;
			sslSecurityFlags = 0;
			certChainFlags = 0;
			IsEchoEnabled = false;
			disposableSession = null;
			// "*" places no restriction on cipher suites, and ValidateCipherSuites skips its
			// checks for it.
			sslCipherSuites = "*";
			sslProtocols = 4032;
			maxPacketSize = 1024;
			proxyState.Writer = null;
			credentialCache = null;
			sessionObject = null;
			tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
			// Default TLS 1.2 supported groups. The same three curves are the only values
			// ValidateSupportedGroups accepts for TLS 1.2.
			ExpectedPattern = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
			proxyState.Label = "";
			authHeader = "";
			IsEof = false;
			tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512";
			tls13SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
			LastOutput = "ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
			sslProviderName = "*";
			clientCertificate = null;
			secondarySslCertificate = null;
			sslCertificate = null;
			handshakeStep = 0;
			TimeoutCounter = 3;
			effectiveMode = 3;
			sslClientMode = true;
			useDefaultCredentials = false;
			IsRunning = false;
			includeCertChain = false;
			IsReady = true;
			acceptAnyServerCert = false;
			sslRenegotiation = true;
			baseSink = null;
			serverResponse = "";
			SendBuffer = null;
			proxyState.Options = null;
			raiseProxyReadErrors = true;
			useNtlmV2 = false;
			readLimit = 0;
			ExpectCount = 0;
			OutputRecorder = new ByteBuilder();
			IsLoggingEnabled = false;
			httpErrorEncoding = "UTF-8";
			// Candidate CA bundle files for the internal TLS engine, separated by semicolons.
			// PerformSslHandshake passes them through SetCertificateStorePath.
			Arguments = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
			IsStopRequested = false;
			AssignCallbacks(owner);
			TimeoutCounter = 3;
			eventQueue = new OperationQueue(this);
			// The transport is created after AssignCallbacks and wraps the supplied socket, or
			// none.
			socketImpl = new SocketEventForwarder(this, client, eventSink);
			// When an existing socket is supplied, remoteHost and the remote port in ReadCount are
			// initialised from it.
			if (client != null)
			{
				remoteHost = SocketHelper.P(client);
				ReadCount = SocketHelper.z(client);
			}
			// Extended protection is turned on only when this combined platform check comes out
			// false. The check mixes the platform id with the OS version numbers.
			bool legacyOs = EvdeFen.Functions.STRTODATE.i<OperatingSystem>(AsymmetricKeyBase3.GetOperatingSystem('Ę', 263), 1011, 'Μ') != PlatformID.Win32NT
				|| ResponseListenerBase.s<Version>(HttpContextAdapter.c<OperatingSystem>(AsymmetricKeyBase3.GetOperatingSystem('ˣ', 764), 978, 900), 830, '̇') <= 6
				&& (ResponseListenerBase.s<Version>(HttpContextAdapter.c<OperatingSystem>(AsymmetricKeyBase3.GetOperatingSystem('ę', 262), 489, 447), 420, 'Ɲ') != 6 || !(Environment.OSVersion.Version.Minor > 0));
			if (!legacyOs)
				extendedProtection = true;
		}

		#endregion

		/// <summary>
		/// Returns the settings to their constructor defaults and also clears singleLineMode and
		/// the poll timing. It does not replace socketImpl, eventQueue, baseSink or
		/// proxyState.Options, so a reset instance keeps its transport and event sinks.
		/// </summary>
		public virtual void ResetState()
		{
			state = 0;
			proxyState.Position = 0;
			connectKind = 0;
			IsOpen = true;
			proxyState.Buffer = SessionBase.EmptyBytes;
			proxyState.Offset = 2048;
			singleLineMode = false;
			ReadCount = 0;
			remoteHost = "";
			localPort = 0;
			localHost = "";
			hasPendingDisconnect = false;
			CommandLine = "";
			domain = "";
			ntlmAuth = null;
			noLmResponse = true;
			useSystemSspi = false;
			extendedProtection = false;
			preferredMode = 0;
			kerberosSpn = "";
			firewallSettings = new FirewallSettings();
			firewallData = SessionBase.EmptyBytes;
			FileRecording = false;
			ReceivedBytes = SessionBase.EmptyBytes;
			proxyState.Cipher = new DigestAuthenticator2();
			Prompt = "";
			Recorder = new ByteBuilder();
			proxyState.Reader = new ByteBuilder();
			InputLength = 0;
			OutputLength = 0;
			IsRecordingEnabled = false;
			proxyState.Key = SessionBase.EmptyBytes;
			proxyState.IsFinal = false;
			proxyState.IsDone = false;
			dataStream = null;
			maintainConnection = true;
			reuseConnection = true;
			sendingFile = false;
			polling = false;
			fileBytesSent = 0;
			proxyState.Remaining = 0;
			PollInterval = 0;
			LastActivityTicks = 0L;
			cipherStrength = 40;
			sslSecurityFlags = 0;
			certChainFlags = 0;
			IsEchoEnabled = false;
			disposableSession = null;
			sslCipherSuites = "*";
			sslProtocols = 4032;
			maxPacketSize = 1024;
			proxyState.Writer = null;
			credentialCache = null;
			sessionObject = null;
			tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
			ExpectedPattern = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
			proxyState.Label = "";
			authHeader = "";
			IsEof = false;
			tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512";
			tls13SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
			LastOutput = "ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
			sslProviderName = "*";
			clientCertificate = null;
			secondarySslCertificate = null;
			sslCertificate = null;
			handshakeStep = 0;
			TimeoutCounter = 3;
			effectiveMode = 3;
			sslClientMode = true;
			useDefaultCredentials = false;
			IsRunning = false;
			includeCertChain = false;
			IsReady = true;
			acceptAnyServerCert = false;
			sslRenegotiation = true;
			serverResponse = "";
			SendBuffer = null;
			raiseProxyReadErrors = true;
			useNtlmV2 = false;
			readLimit = 0;
			ExpectCount = 0;
			OutputRecorder = new ByteBuilder();
			httpErrorEncoding = "UTF-8";
			Arguments = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
			IsStopRequested = false;
		}

		/// <summary>
		/// Hands the new owner to the transport as well, when the transport is a SessionBase, so
		/// both sides use the same sync root.
		/// </summary>
		public void SetOwner(object owner)
		{
			base.SetSyncRoot(owner);
			if (socketImpl != null && (object)socketImpl is SessionBase)
				((SessionBase)(object)socketImpl).SetSyncRoot(owner);
		}

		/// <summary>
		/// One object may implement both interfaces and then receives both kinds of event. An
		/// object that matches neither leaves the earlier sinks in place.
		/// </summary>
		public virtual void AssignCallbacks(object callbacks)
		{
			if (callbacks is IExtendedSink)
				proxyState.Options = (IExtendedSink)callbacks;

			if (callbacks is IBaseSink)
				baseSink = (IBaseSink)callbacks;
		}

		/// <summary>
		/// Detaches both event sinks. Afterwards the Raise methods and WriteBase deliver nothing.
		/// </summary>
		public virtual void GetRecordFile()
		{
			proxyState.Options = null;
			baseSink = null;
		}

		/// <summary>
		/// When disposing, closes the connection first and ignores any error. It then disposes the
		/// transport and the last TLS session before the base cleanup.
		/// </summary>
		public override void ReleaseResources(bool disposing)
		{
			if (disposing && !IsDisposed)
			{
				try
				{
					ProcessConnection(false, false);
				}
				catch (Exception)
				{
				}
			}

			if (socketImpl != null && (object)socketImpl is IDisposable)
				((IDisposable)(object)socketImpl).Dispose();

			if (disposableSession is IDisposable)
				((IDisposable)disposableSession).Dispose();

			base.ReleaseResources(disposing);
		}

		public void SetAbsoluteTimeout(bool value)
		{
			IsStopRequested = value;
		}

		public bool GetError()
		{
			return IsStopRequested;
		}

		public void SetReuseConnection(bool value)
		{
			reuseConnection = value;
		}

		/// <summary>
		/// Reports reuseConnection. SetSingleLineMode checks this flag before it turns reads off.
		/// </summary>
		public bool GetThreadUICulture()
		{
			return reuseConnection;
		}

		public void SetAuthHeader(string value)
		{
			authHeader = value;
		}

		public string GetAuthHeader()
		{
			return authHeader;
		}

		/// <summary>
		/// Returns the NTLM authenticator's log. ntlmAuth exists only after GenerateNtlmToken has
		/// run.
		/// </summary>
		public string IsRunningOnMono()
		{
			return ntlmAuth.GetLogText();
		}

		/// <summary>
		/// Handles one named setting. reader.r with the setting name picks the branch. In each
		/// branch a true reader.i() returns the current value as text; otherwise the new value is
		/// read and stored, and the method returns an empty string. Names not listed go to the base
		/// class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader reader)
		{
			if (reader.r("Domain"))
			{
				if (reader.i()) return domain;
				domain = reader.B();
			}
			else if (reader.r("ShareLocalPort"))
			{
				// The transport settings below are stored as flags on socketImpl, so they take
				// effect through the transport rather than in this class.
				if (reader.i()) return "" + socketImpl.HasFlagN();
				socketImpl.SetFlagN(reader.a());
			}
			else if (reader.r("LocalHost"))
			{
				if (reader.i()) return GetLocalHost();
				SetLocalHost(reader.K());
			}
			else if (reader.r("LocalPort"))
			{
				if (reader.i()) return "" + GetLocalPort();
				SetLocalPort(reader.c());
			}
			else if (reader.r("FirewallData"))
			{
				if (reader.i()) return BufferHelper.Us(GetExtraBytes());
				SetExtraBytesSimple(BufferHelper.Ux(reader.B()));
			}
			else if (reader.r("FirewallListener"))
			{
				if (reader.i()) return "" + IsFirewallListener();
				SetFirewallListener(reader.a());
			}
			else if (reader.r("SingleLineMode"))
			{
				if (reader.i()) return "" + IsSingleLineMode();
				SetSingleLineMode(reader.a());
			}
			else if (reader.r("TcpNoDelay"))
			{
				if (reader.i()) return "" + IsTcpNoDelay();
				SetTcpNoDelay(reader.a());
			}
			else if (reader.r("InBufferSize"))
			{
				if (reader.i()) return "" + GetInBufferSize();
				SetInBufferSize(reader.c());
			}
			else if (reader.r("OutBufferSize"))
			{
				if (reader.i()) return "" + GetOutBufferSize();
				SetOutBufferSize(reader.c());
			}
			else if (reader.r("MaxLineLength"))
			{
				if (reader.i()) return "" + GetSendBufferSize();
				SetSendBufferSize(reader.c());
			}
			else if (reader.r("UseHTTPPolicyFileMethod"))
			{
				if (reader.i()) return "" + IsUseHttpPolicy();
				SetUseHttpPolicy(reader.a());
			}
			else if (reader.r("hf13FireConnectionStatusFromMainThread"))
			{
				if (reader.i()) return "" + proxyState.IsDone;
				proxyState.IsDone = reader.a();
			}
			else if (reader.r("HF12FireFromMasterThread"))
			{
				if (reader.i()) return "" + base.IsMasterThreadEnabled();
				SetMasterThreadEnabled(reader.a());
			}
			else if (reader.r("UseIPv6"))
			{
				if (reader.i()) return "" + IsIPv6Enabled();
				// A value that equals "2" after NormalizeValue is stored as the transport's send
				// quota ordinal. Any other value sets the IPv6 flag as a boolean.
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(reader.K(), 454, 'Ƥ'), "2", 444, 449))
					SetSendQuota(reader.c());
				else
					SetIPv6Enabled(reader.a());
			}
			else if (reader.r("MaxTransferRate"))
			{
				if (reader.i()) return "" + GetMaxTransferRate();
				SetMaxTransferRate(reader.o());
			}
			else if (reader.r("RaiseProxyReadErrors"))
			{
				if (reader.i()) return "" + raiseProxyReadErrors;
				raiseProxyReadErrors = reader.a();
			}
			else if (reader.r("RecvBufferSize"))
			{
				// Only a SocketEventForwarder transport supports this setting. With any other
				// transport the setting is ignored and an empty string is returned.
				if ((object)socketImpl is SocketEventForwarder)
				{
					SocketEventForwarder forwarder = (SocketEventForwarder)(object)socketImpl;
					if (reader.i()) return "" + forwarder.a();
					forwarder.Q(reader.c());
				}
			}
			else if (reader.r("IgnoreResetErrors"))
			{
				if (reader.i()) return "" + socketImpl.HasFlagD();
				socketImpl.SetFlagD(reader.a());
			}
			else if (reader.r("MustUseThreadPool"))
			{
				if (reader.i()) return "" + socketImpl.HasFlagE();
				socketImpl.SetFlagE(reader.a());
			}
			else if (reader.r("Blocking"))
			{
				if (reader.i()) return "" + socketImpl.HasFlagC();
				socketImpl.SetFlagC(reader.a());
			}
			else if (reader.r("ForceDisconnectOnSSLExpiredContext"))
			{
				// This setting reads IsSslEnabled and writes SetSynchronizeEvents; both use
				// transport flag P.
				if (reader.i()) return "" + IsSslEnabled();
				SetSynchronizeEvents(reader.a());
			}
			else if (reader.r("CertChainFlags"))
			{
				if (reader.i()) return "" + certChainFlags;
				certChainFlags = reader.c();
			}
			else if (reader.r("GracefullyShutDownSSL"))
			{
				if (reader.i()) return "" + socketImpl.HasFlagO();
				socketImpl.SetFlagO(reader.a());
			}
			else if (reader.r("SSLAlgorithmList"))
			{
				// SSLAlgorithmList and SSLEnabledCipherSuites share sslCipherSuites, so setting
				// either one changes both.
				if (reader.i()) return GetSslCipherSuites();
				SetSslCipherSuites(reader.B());
			}
			else if (reader.r("SSLSecurityFlags"))
			{
				if (reader.i()) return "" + GetRank();
				SetRank(reader.c());
			}
			else if (reader.r("CurrentNTLMUser") && reader.i())
			{
				return ntlmAuth == null ? "" : ntlmAuth.GetCredentialsBlob();
			}
			else if (reader.r("TLS12SignatureAlgorithms"))
			{
				if (reader.i()) return tls12SignatureAlgorithms;
				// The list is validated before it is stored. An invalid entry throws error 202 and
				// keeps the previous list.
				tls12SignatureAlgorithms = ValidateTls12SignatureAlgorithms(reader.K());
			}
			else if (reader.r("ALPNExtension"))
			{
				if (reader.i()) return proxyState.Label;
				proxyState.Label = reader.K();
			}
			else if (reader.r("AllowWeakDHKeys"))
			{
				if (reader.i()) return "" + IsEof;
				IsEof = reader.a();
			}
			else if (reader.r("SSLIncludeCertChain"))
			{
				if (reader.i()) return "" + IsSslIncludeCertChain();
				SetSslIncludeCertChain(reader.a());
			}
			else if (reader.r("SSLEnabledCipherSuites"))
			{
				if (reader.i()) return GetSslCipherSuites();
				SetSslCipherSuites(reader.B());
			}
			else if (reader.r("ReuseSSLSession"))
			{
				if (reader.i()) return "" + IsReuseSslSession();
				SetReuseSslSession(reader.a());
			}
			else if (reader.r("SSLProvider"))
			{
				if (reader.i()) return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", GetLabel(), 115, 'J');
				SetLabel(reader.K());
			}
			else if (reader.r("SSLCipherStrength"))
			{
				if (reader.i()) return "" + GetPriority();
				SetPriority(reader.c());
			}
			else if (reader.r("SSLEnabledProtocols"))
			{
				if (reader.i()) return "" + GetWeight();
				SetWeight(reader.c());
			}
			else if (reader.r("SSLClientMode"))
			{
				if (reader.i()) return "" + IsVisible();
				SetSslClientMode(reader.a());
			}
			else if (reader.r("UseDefaultCredentials"))
			{
				if (reader.i()) return "" + IsLocked();
				SetUseDefaultCredentials(reader.a());
			}
			else if (reader.r("AcceptAnyServerCert"))
			{
				if (reader.i()) return "" + IsAcceptAnyServerCert();
				SetAcceptAnyServerCert(reader.a());
			}
			else if (reader.r("SSLEnableRenegotiation"))
			{
				if (reader.i()) return "" + IsSslRenegotiation();
				SetSslRenegotiation(reader.a());
			}
			else if (reader.r("ExtendedProtection"))
			{
				if (reader.i()) return "" + extendedProtection;
				extendedProtection = reader.a();
			}
			else if (reader.r("FirewallAutoDetect"))
			{
				// firewallSettings can be null after SetFirewallSettings(null), so each firewall
				// setting first recreates a default instance.
				if (firewallSettings == null) firewallSettings = new FirewallSettings();
				if (reader.i()) return "" + firewallSettings.GetAutoDetect();
				firewallSettings.SetAutoDetect(reader.a());
			}
			else if (reader.r("FirewallType"))
			{
				if (firewallSettings == null) firewallSettings = new FirewallSettings();
				if (reader.i()) return "" + firewallSettings.GetFirewallType();
				firewallSettings.SetFirewallType(reader.c());
			}
			else if (reader.r("FirewallHost"))
			{
				if (firewallSettings == null) firewallSettings = new FirewallSettings();
				if (reader.i()) return firewallSettings.GetHost();
				firewallSettings.SetHost(reader.K());
			}
			else if (reader.r("FirewallPort"))
			{
				if (firewallSettings == null) firewallSettings = new FirewallSettings();
				// The port is read back through GetRoot, the same getter ProcessConnection uses to
				// reach the proxy.
				if (reader.i()) return "" + firewallSettings.GetRoot();
				firewallSettings.SetPort(reader.c());
			}
			else if (reader.r("FirewallUser"))
			{
				if (firewallSettings == null) firewallSettings = new FirewallSettings();
				if (reader.i()) return firewallSettings.GetUser();
				firewallSettings.SetUser(reader.K());
			}
			else if (reader.r("FirewallPassword"))
			{
				if (firewallSettings == null) firewallSettings = new FirewallSettings();
				if (reader.i()) return firewallSettings.GetPassword2();
				firewallSettings.SetPassword(reader.K());
			}
			else if (reader.r("FirewallAuthorization"))
			{
				if (firewallSettings == null) firewallSettings = new FirewallSettings();
				if (reader.i()) return firewallSettings.GetAuthorization();
				firewallSettings.SetAuthorization(reader.K());
			}
			else if (reader.r("CloseStreamAfterTransfer"))
			{
				// CloseStreamAfterTransfer maps to maintainConnection, which SendStream uses to
				// decide whether to close the caller's stream.
				if (reader.i()) return "" + maintainConnection;
				maintainConnection = reader.a();
			}
			else if (reader.r("UseSystemSSPI"))
			{
				if (reader.i()) return "" + useSystemSspi;
				useSystemSspi = reader.a();
			}
			else if (reader.r("KerberosSPN"))
			{
				if (reader.i()) return kerberosSpn;
				kerberosSpn = reader.K();
			}
			else if (reader.r("TCPKeepAlive"))
			{
				if (reader.i()) return "" + IsTcpKeepAlive();
				SetTcpKeepAlive(reader.a());
			}
			else if (reader.r("KeepAliveTime"))
			{
				if (reader.i()) return "" + GetKeepAliveTime();
				SetKeepAliveTime(reader.c());
			}
			else if (reader.r("KeepAliveInterval"))
			{
				if (reader.i()) return "" + GetKeepAliveInterval();
				SetKeepAliveInterval(reader.c());
			}
			else if (reader.r("LingerTime"))
			{
				if (reader.i()) return "" + GetLingerTime();
				SetLingerTime(reader.c());
			}
			else if (reader.r("Linger"))
			{
				if (reader.i()) return "" + IsLinger();
				SetLinger(reader.a());
			}
			else if (reader.r("NoLMResponseNTLMv1"))
			{
				if (reader.i()) return "" + noLmResponse;
				noLmResponse = reader.a();
			}
			else if (reader.r("UseNTLMV2"))
			{
				if (reader.i()) return "" + GetNtlmV2();
				SetNtlmV2(reader.a());
			}
			else if ((reader.r("KerberosLog") || reader.r("NegotiateLog")) && reader.i())
			{
				if (ntlmAuth != null) return ntlmAuth.GetLogText();
			}
			else if (reader.r("HTTPErrorEncoding"))
			{
				if (reader.i()) return httpErrorEncoding;
				httpErrorEncoding = reader.K();
			}
			else if (reader.r("ConnectionTimeout"))
			{
				// Kept in proxyState.Remaining. When positive, it replaces TimeoutValue during a
				// blocking connect and sets the TLS timeout in FinishConnection.
				if (reader.i()) return "" + proxyState.Remaining;
				proxyState.Remaining = reader.c();
			}
			else if (reader.r("CACertFilePaths"))
			{
				if (reader.i()) return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("", Arguments, 527, 'ȶ');
				Arguments = reader.B();
			}
			else if (reader.r("TLS13SignatureAlgorithms"))
			{
				if (reader.i()) return tls13SignatureAlgorithms;
				tls13SignatureAlgorithms = ValidateTls13SignatureAlgorithms(reader.K());
			}
			else if (reader.r("TLS13KeyShareGroups"))
			{
				if (reader.i()) return LastOutput;
				// Key-share and TLS 1.3 groups may include the ffdhe groups. The TLS 1.2 list
				// below is limited to the three ecdhe curves.
				LastOutput = ValidateSupportedGroups(reader.K(), true);
			}
			else if (reader.r("TLS13SupportedGroups"))
			{
				if (reader.i()) return tls13SupportedGroups;
				tls13SupportedGroups = ValidateSupportedGroups(reader.K(), true);
			}
			else if (reader.r("TLS12SupportedGroups"))
			{
				if (reader.i()) return ExpectedPattern;
				ExpectedPattern = ValidateSupportedGroups(reader.K(), false);
			}
			else if (reader.r("ProxyExceptionsList"))
			{
				if (reader.i()) return GetProxyExceptions();
				SetProxyExceptions(reader.B());
			}
			else
			{
				// Unknown names are handled by the base class, which makes its return value the
				// result.
				return base.ApplyConfigProperty(reader);
			}

			return "";
		}

		/// <summary>
		/// The Blocking setting and SetTimeoutValue both write transport flag C, and
		/// AreEventsSynchronized reads that same flag.
		/// </summary>
		internal void SetBlocking(bool value)
		{
			socketImpl.SetFlagC(value);
		}

		internal bool AreEventsSynchronized()
		{
			return socketImpl.HasFlagC();
		}

		internal bool IsSslEnabled()
		{
			return socketImpl.HasFlagP();
		}

		internal void SetSynchronizeEvents(bool value)
		{
			socketImpl.SetFlagP(value);
		}

		/// <summary>
		/// Sets the connection timeout, the same value as the ConnectionTimeout setting, despite
		/// the method's name.
		/// </summary>
		public void IntToString(int timeout)
		{
			proxyState.Remaining = timeout;
		}

		public int GetConnectTimeout()
		{
			return proxyState.Remaining;
		}

		public object GetSessionObject()
		{
			return sessionObject;
		}

		public void SetSessionObject(object value)
		{
			sessionObject = value;
		}

		public string GetThreadCulture()
		{
			return tls12SignatureAlgorithms;
		}

		public void SetTls12SignatureAlgorithms(string value)
		{
			tls12SignatureAlgorithms = value;
		}

		public string IsMasterThreadEnabled()
		{
			return ExpectedPattern;
		}

		public void SetTls12SupportedGroups(string value)
		{
			ExpectedPattern = value;
		}

		public string AcquireMasterThread()
		{
			return tls13SignatureAlgorithms;
		}

		public void SetThreadUICulture(string value)
		{
			tls13SignatureAlgorithms = value;
		}

		public string GetTls13KeyShareGroups()
		{
			return LastOutput;
		}

		public void SetRecordFile(string value)
		{
			LastOutput = value;
		}

		public string IsSecurityBypassed()
		{
			return tls13SupportedGroups;
		}

		public void SetTls13SupportedGroups(string value)
		{
			tls13SupportedGroups = value;
		}

		public string GetAlpnExtension()
		{
			return proxyState.Label;
		}

		public void SetAlpnExtension(string value)
		{
			proxyState.Label = value;
		}

		public bool GetAllowWeakDhKeys()
		{
			return IsEof;
		}

		public void SetAllowWeakDhKeys(bool allow)
		{
			IsEof = allow;
		}

		public int GetRecvBufferSize()
		{
			return maxPacketSize;
		}

		public void SetRecvBufferSize(int size)
		{
			maxPacketSize = size;
		}

		public void SetNtlmV2(bool use)
		{
			useNtlmV2 = use;
		}

		public bool GetNtlmV2()
		{
			return useNtlmV2;
		}

		public void SetIPv6Enabled(bool value)
		{
			socketImpl.SetFlagF(value);
		}

		public bool IsIPv6Enabled()
		{
			return socketImpl.HasFlagF();
		}

		public int GetSendQuota()
		{
			return socketImpl.GetOrdinal();
		}

		public void SetSendQuota(int value)
		{
			socketImpl.SetOrdinal(value);
		}

		public void SetHttpErrorEncoding(string value)
		{
			httpErrorEncoding = value;
		}

		public string GetHttpErrorEncoding()
		{
			return httpErrorEncoding;
		}

		/// <summary>
		/// The tail of every timed operation (StartConnection, SendBuffer2, SendStreamInternal,
		/// ReadResponse). It runs ThrowPendingErrors, then, when there is no WorkerThread, runs the
		/// queued events on the calling thread.
		/// </summary>
		internal void FinishConnectCleanup()
		{
			ThrowPendingErrors();
			if (WorkerThread == null)
				eventQueue.Execute();
		}

		/// <summary>
		/// After the base wait, closes an idle connection. With PollInterval and LastActivityTicks
		/// set, the connection is closed once LastActivityTicks + PollInterval *
		/// TimeoutMilliseconds is not ahead of ArrayCopier2.x(). For example, PollInterval 3 and
		/// TimeoutMilliseconds 1000 close it 3000 units after the last activity.
		/// </summary>
		internal override void WaitForMilliseconds(int milliseconds)
		{
			try
			{
				base.WaitForMilliseconds(milliseconds);
				if (PollInterval > 0 && LastActivityTicks > 0L && IsConnected())
				{
					long remaining = LastActivityTicks + PollInterval * TimeoutMilliseconds - ArrayCopier2.x();
					if (remaining <= 0L)
						ProcessConnection(false, false);
				}
			}
			finally
			{
				// On the worker thread, the transport is reset under the lock and queued events
				// are replayed in the finally block, so events still fire when the wait itself
				// threw.
				if ((object)SocketHelper.P() == (object)WorkerThread)
				{
					lock (SyncRoot)
					{
						socketImpl.Reset();
					}
					eventQueue.Execute();
					((SessionBase)this).ThrowPendingErrors();
				}
			}
		}

		public bool IsMaintainConnection()
		{
			return maintainConnection;
		}

		public void SetMaintainConnection(bool value)
		{
			maintainConnection = value;
		}

		public bool IsSingleLineMode()
		{
			return singleLineMode;
		}

		/// <summary>
		/// Turning the mode on also turns reads off when reuseConnection is set. Transport flag G
		/// changes only while connected; before that, RestoreReadSettings applies it after the
		/// handshake.
		/// </summary>
		public void SetSingleLineMode(bool value)
		{
			lock (SyncRoot)
			{
				singleLineMode = value;
				if (value && reuseConnection)
					SetReadEnabled(false);
				if (state == 2)
					socketImpl.SetFlagG(value);
			}
		}

		/// <summary>
		/// The SOCKS5 listener (bind) flag can change only while idle or disconnecting, because
		/// SendSocks5Command reads it during the handshake.
		/// </summary>
		public void SetFirewallListener(bool value)
		{
			lock (SyncRoot)
			{
				if (state != 0 && state != 3)
					throw new OpmlException(ActionImpossibleError, "Action impossible in control's present state.");
				proxyState.IsFinal = value;
			}
		}

		public bool IsFirewallListener()
		{
			return proxyState.IsFinal;
		}

		public void SetProxyExceptions(string value)
		{
			Prompt = value;
		}

		public string GetProxyExceptions()
		{
			return Prompt;
		}

		public string GetKerberosSpn()
		{
			return kerberosSpn;
		}

		/// <summary>
		/// Two flags back this setting: IsReady for the internal TLS engine and includeCertChain
		/// for the platform engine. IsSecurityBypassed picks between them, matching the choice in
		/// PerformSslHandshake.
		/// </summary>
		public bool IsSslIncludeCertChain()
		{
			return base.IsSecurityBypassed() ? IsReady : includeCertChain;
		}

		public void SetSslIncludeCertChain(bool value)
		{
			if (base.IsSecurityBypassed())
				IsReady = value;
			else
				includeCertChain = value;
		}

		/// <summary>
		/// Copies both flags, so the copy is correct whichever engine is active later.
		/// </summary>
		public void CopySslSettings(ProxySocket other)
		{
			includeCertChain = other.includeCertChain;
			IsReady = ((ScriptSession)other).IsReady;
		}

		/// <summary>
		/// The inherited IsRunning flag holds session reuse. PerformSslHandshake passes it to the
		/// channel and to its SetFlagEnabled.
		/// </summary>
		public bool IsReuseSslSession()
		{
			return IsRunning;
		}

		public void SetReuseSslSession(bool value)
		{
			IsRunning = value;
		}

		/// <summary>
		/// Rejects changes while connecting or connected. OnModeChanged fires only when the mode
		/// actually changes.
		/// </summary>
		public void SetConnectionMode(int mode)
		{
			lock (SyncRoot)
			{
				if (state == 1 || state == 2)
					throw new OpmlException(ActionImpossibleConnectedError, "Action impossible while connected.");
				if (mode != TimeoutCounter)
				{
					TimeoutCounter = mode;
					OnModeChanged();
				}
			}
		}

		public int GetConnectionMode()
		{
			return TimeoutCounter;
		}

		/// <summary>
		/// Mode 3, the default, is the inactive value; any other mode counts as active.
		/// </summary>
		public bool IsModeActive()
		{
			return TimeoutCounter != 3;
		}

		/// <summary>
		/// Activating stores preferredMode and deactivating stores 3. Nothing is called when the
		/// mode already matches.
		/// </summary>
		public void SetModeActive(bool active)
		{
			if (IsModeActive() != active)
				SetConnectionMode(active ? preferredMode : 3);
		}

		/// <summary>
		/// Mode 0 becomes 1, so activating with the default preferredMode of 0 leads to an
		/// immediate handshake in FinishConnection. Modes 2 and 3 pass through unchanged.
		/// </summary>
		internal virtual void UpdateEffectiveMode()
		{
			effectiveMode = TimeoutCounter == 0 ? 1 : TimeoutCounter;
		}

		public bool IsVisible()
		{
			return sslClientMode;
		}

		public void SetSslClientMode(bool value)
		{
			sslClientMode = value;
		}

		public bool IsSslRenegotiation()
		{
			return sslRenegotiation;
		}

		public void SetSslRenegotiation(bool value)
		{
			sslRenegotiation = value;
		}

		public bool IsLocked()
		{
			return useDefaultCredentials;
		}

		public void SetUseDefaultCredentials(bool value)
		{
			useDefaultCredentials = value;
		}

		public void StartSslNow()
		{
			StartSsl();
		}

		internal void ResetHandshake()
		{
			socketImpl.Rewind();
			handshakeStep = 0;
		}

		/// <summary>
		/// Uses the session timeout while a deadline is running, and 20 otherwise.
		/// PerformSslHandshake multiplies the value by 1000 for its end time.
		/// </summary>
		internal void StartSsl()
		{
			StartSslWithTimeout(DeadlineTicks != 0L ? TimeoutValue : 20);
		}

		/// <summary>
		/// Works only while connected. On a handshake failure the connection is closed, close
		/// errors are ignored, and the original exception is rethrown.
		/// </summary>
		internal void StartSslWithTimeout(int timeout)
		{
			lock (SyncRoot)
			{
				if (!IsConnected())
					throw new OpmlException(ActionImpossibleError, "StartSSL can only be invoked while the control is connected.");
				try
				{
					PerformSslHandshake(timeout);
				}
				catch (OpmlException)
				{
					try
					{
						ProcessConnection(false, false);
					}
					catch (OpmlException)
					{
					}
					throw;
				}
			}
		}

		public void SetClientCertificate(CertificateHolder certificate)
		{
			clientCertificate = certificate;
		}

		public CertificateHolder GetClientCertificate()
		{
			return clientCertificate;
		}

		public CertificateHolder GetOwner()
		{
			return sslCertificate;
		}

		/// <summary>
		/// Null clears the certificate without checks. Otherwise certificate.Wz() must be true or
		/// InvalidCertError is thrown. With platform security enabled, a further check on
		/// certificate.Ts() can throw InvalidCertX509Error.
		/// </summary>
		public void SetOwner(CertificateHolder certificate)
		{
			if (certificate != null)
			{
				if (!certificate.Wz())
					throw new OpmlException(InvalidCertError, "SSLCert must have a private key.");
				if (SessionBase.PlatformSecurityEnabled && MelmeTro.BeldeVio.ReadItem.T(certificate.Ts(), IntPtr.Zero, 'ό', 'ε'))
					throw new OpmlException(InvalidCertX509Error, "SSLCert must have an X509 certificate.");
			}
			sslCertificate = certificate;
		}

		/// <summary>
		/// "Internal" selects the internal TLS engine by clearing the static
		/// PlatformSecurityEnabled, which affects every instance. Any other name enables the
		/// platform engine and stores the name.
		/// </summary>
		public void SetLabel(string provider)
		{
			lock (SyncRoot)
			{
				if (BufferHelper.EqualsOrdinal(provider, "Internal"))
				{
					SessionBase.PlatformSecurityEnabled = false;
					return;
				}
				SessionBase.PlatformSecurityEnabled = true;
				sslProviderName = BufferHelper.U(provider);
			}
		}

		/// <summary>
		/// The default "*" is reported under the platform provider's display name rather than as
		/// "*".
		/// </summary>
		public string GetLabel()
		{
			if (base.IsSecurityBypassed())
				return "Internal";
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(sslProviderName, "*", 0, 125))
				return "Microsoft Unified Security Protocol Provider";
			return sslProviderName;
		}

		public void SetAcceptAnyServerCert(bool value)
		{
			acceptAnyServerCert = value;
		}

		public bool IsAcceptAnyServerCert()
		{
			return acceptAnyServerCert;
		}

		/// <summary>
		/// Overridable hook, a no-op here. Its counterpart IsEnabled returns false, and
		/// PerformSslHandshake passes that result to the channel's SetFlag.
		/// </summary>
		public virtual void SetEnabled(bool value)
		{
		}

		public virtual bool IsEnabled()
		{
			return false;
		}

		public CertificateHolder GetCachedSslCertificate()
		{
			return proxyState.Writer;
		}

		public void SetPriority(int strength)
		{
			cipherStrength = strength;
		}

		public int GetPriority()
		{
			return cipherStrength;
		}

		public string GetSslCipherSuites()
		{
			return sslCipherSuites;
		}

		public void SetSslCipherSuites(string suites)
		{
			sslCipherSuites = suites;
		}

		/// <summary>
		/// For example, the default 4032 has neither bit of 12288 set, so checks stay on. A value
		/// with both bits set also calls SetDisableSecurityChecks(true), which this method never
		/// undoes.
		/// </summary>
		public void SetWeight(int protocols)
		{
			if ((protocols & SslSecurityFlagsMask) == SslSecurityFlagsMask)
				SetDisableSecurityChecks(true);
			sslProtocols = protocols;
		}

		public int GetWeight()
		{
			return sslProtocols;
		}

		public void SetRank(int flags)
		{
			sslSecurityFlags = flags;
		}

		public int GetRank()
		{
			return sslSecurityFlags;
		}

		/// <summary>
		/// Any exception from the check is treated as false.
		/// </summary>
		public bool IsRunningOnUnix()
		{
			try
			{
				return CheckCacheCommand.O(46, 'Z');
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Failures are swallowed and leave host and port as passed in. DetectSystemProxy starts
		/// port at -1 so it can tell when nothing was found.
		/// </summary>
		public void TryResolveProxy(string url, ref string host, ref int port)
		{
			try
			{
				ProxyShake.ResolveProxy<string>(url, ref host, ref port, 94, '+');
			}
			catch (Exception)
			{
			}
		}

		public bool TryParseUint(string source, ref uint value)
		{
			return TableTypeFormula.ApplyCipherName<string>(source, ref value, 'û', 'ê');
		}

		public void SetCredentials(EntryCache cache)
		{
			credentialCache = cache;
		}

		/// <summary>
		/// An existing socket can be attached only while idle.
		/// </summary>
		public virtual void AttachSocket(System.Net.Sockets.Socket socket)
		{
			lock (SyncRoot)
			{
				if (state != 0)
					throw new OpmlException(ActionImpossibleError, "Action impossible in control's present state.");
				socketImpl.SetObject(socket);
			}
		}

		/// <summary>
		/// Both setters throw unless the state is idle or disconnecting. StartConnection(true) then
		/// throws if a connection is already in progress or open.
		/// </summary>
		public void ConnectTo(string host, int port)
		{
			SetRemoteHost(host);
			SetRemotePort(port);
			StartConnection(true);
		}

		public void BeginDisconnect()
		{
			StartConnection(false);
		}

		/// <summary>
		/// Reads one line while connected and holds SyncRoot for the whole wait.
		/// FinishConnectCleanup then runs when IsThreadHeld.
		/// </summary>
		public string ReadResponse()
		{
			lock (SyncRoot)
			{
				if (state != 2)
					throw new OpmlException(NotConnectedError, "Action impossible while not connected.");
				CloseForReconnect();
				try
				{
					return ReadAllText();
				}
				finally
				{
					if (IsThreadHeld)
						FinishConnectCleanup();
				}
			}
		}

		internal string ReadAllText()
		{
			return ReadString(0);
		}

		internal string ReadString(int limit)
		{
			return ReadUntil(limit, (string)null);
		}

		internal void SetReadLimit(int limit) { readLimit = limit; }

		/// <summary>
		/// Arms a read: clears serverResponse and the recorder, sets the session charset and turns
		/// reads on, then waits until ProcessIncoming stores a response. A null encoding returns
		/// the raw text; otherwise the bytes are decoded with the given encoding. If the link
		/// drops, the pending error or a ConnectionClosedError is thrown.
		/// </summary>
		internal string ReadUntil(int limit, string encoding)
		{
			if (state != 2)
				throw new OpmlException(NotConnectedError, "Action impossible while not connected.");
			readLimit = limit;
			SendBuffer = encoding;
			serverResponse = null;
			Recorder.Reset();
			Recorder.SetEncoding(((SessionBase)this).Settings.GetCharset());
			SetReadEnabled(true);
			while (serverResponse == null)
			{
				if (!IsConnected())
					throw PendingError == null ? new OpmlException(ConnectionClosedError, "Connection closed.") : PendingError;
				WaitUntilDeadline();
			}
			readLimit = 0;
			SendBuffer = null;
			return serverResponse;
		}

		public void SendBytes(byte[] bytes)
		{
			SendBytesIfAny(bytes);
		}

		/// <summary>
		/// Appends CRLF and converts the text with the session charset, so an empty line still
		/// sends two bytes.
		/// </summary>
		public void SendLine(string line)
		{
			SendBytesIfAny(((SessionBase)this).Settings.TextToBytes(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(line, "\r\n", 414, 'Ƨ')));
		}

		public virtual FirewallSettings GetFirewallSettings()
		{
			return firewallSettings;
		}

		/// <summary>
		/// Allowed only while idle or disconnecting. Stores the result of Clone, falling back to
		/// the caller's object if cloning throws, and clears its connected flag either way. Null
		/// removes proxy use.
		/// </summary>
		public virtual void SetFirewallSettings(FirewallSettings settings)
		{
			lock (SyncRoot)
			{
				if (state != 0 && state != 3)
					throw new OpmlException(ActionImpossibleError, "Action impossible in control's present state.");
				if (settings != null)
				{
					try
					{
						firewallSettings = (FirewallSettings)settings.Clone();
					}
					catch (Exception)
					{
						firewallSettings = settings;
					}
					firewallSettings.SetConnected(false);
				}
				else
				{
					firewallSettings = null;
				}
			}
		}

		public byte[] GetExtraBytes()
		{
			return firewallData;
		}

		/// <summary>
		/// Null stores an empty array. Otherwise size bytes starting at offset are copied into a
		/// new array.
		/// </summary>
		public void SetExtraBytes(byte[] data, int offset, int size)
		{
			lock (SyncRoot)
			{
				if (state != 0 && state != 3)
					throw new OpmlException(ActionImpossibleError, "Action impossible in control's present state.");
				if (data == null)
				{
					firewallData = SessionBase.EmptyBytes;
				}
				else
				{
					firewallData = new byte[size];
					ArrayCopier2.CopyArray(data, offset, firewallData, 0, size);
				}
			}
		}

		public void SetExtraBytesSimple(byte[] data)
		{
			SetExtraBytes(data, 0, data == null ? 0 : data.Length);
		}

		public virtual void SetLocalHost(string host)
		{
			lock (SyncRoot)
			{
				if (state != 0 && state != 3)
					throw new OpmlException(LocalHostBusyError, "Cannot change the LocalHost at this time. A connection is in progress.");
				localHost = host;
				socketImpl.SetText(BufferHelper.U(host));
			}
		}

		/// <summary>
		/// While connected, a non-empty localHost (from SetLocalHost or a SOCKS5 bind reply) is
		/// returned; otherwise the transport's value is returned.
		/// </summary>
		public virtual string GetLocalHost()
		{
			lock (SyncRoot)
			{
				return state == 2 && ValueHelper.MeasureStringLength<string>(localHost, 226, 247) > 0 ? localHost : socketImpl.GetText();
			}
		}

		public virtual void SetLocalPort(int port)
		{
			lock (SyncRoot)
			{
				if (state != 0 && state != 3)
					throw new OpmlException(LocalPortBusyError, "Cannot change the LocalPort at this time. A connection is in progress.");
				socketImpl.SetInt(port);
			}
		}

		/// <summary>
		/// While connected, a localPort filled in by a SOCKS5 bind reply takes priority over the
		/// transport's value.
		/// </summary>
		public virtual int GetLocalPort()
		{
			lock (SyncRoot)
			{
				return state == 2 && localPort != 0 ? localPort : socketImpl.GetInt();
			}
		}

		public void SetRemoteHost(string host)
		{
			lock (SyncRoot)
			{
				if (state != 0 && state != 3)
					throw new OpmlException(RemoteHostBusyError, "Cannot change the RemoteHost at this time. A connection is in progress.");
				remoteHost = BufferHelper.U(host);
			}
		}

		public string GetRemoteHost()
		{
			return remoteHost;
		}

		public string GetSocketInfo()
		{
			try
			{
				if (socketImpl != null)
					return socketImpl.GetAltText();
			}
			catch (Exception)
			{
			}
			return "";
		}

		/// <summary>
		/// The remote port is stored in the inherited ReadCount, which the proxy requests read
		/// directly.
		/// </summary>
		public void SetRemotePort(int port)
		{
			lock (SyncRoot)
			{
				if (state != 0 && state != 3)
					throw new OpmlException(RemotePortBusyError, "Cannot change the RemotePort at this time. A connection is in progress.");
				ReadCount = port;
			}
		}

		public int GetRemotePort()
		{
			return ReadCount;
		}

		internal void CloseForReconnect()
		{
			GetSyncRoot();
			handshakeStep = 0;
		}

		/// <summary>
		/// timed is true when a session timeout is set, or for a connect with a ConnectionTimeout.
		/// resetDeadline is true only when no deadline is running yet, so the outermost timed call
		/// owns the deadline and clears DeadlineTicks at the end. For example, TimeoutValue 0 with
		/// Remaining 5 on a connect makes both true.
		/// </summary>
		public void StartConnection(bool connect)
		{
			lock (SyncRoot)
			{
				bool timed = TimeoutValue > 0 || connect && proxyState.Remaining > 0;
				bool resetDeadline = timed && DeadlineTicks == 0L;
				if (connect)
				{
					if (state == 1)
						throw new OpmlException(ConnectingError, "Already connecting. If you want to reconnect, close the current connection first.");
					if (state == 2)
						throw new OpmlException(AlreadyConnectedError, "Already connected. If you want to reconnect, close the current connection first.");
					if (resetDeadline)
						CloseForReconnect();
					else
						handshakeStep = 0;
				}
				try
				{
					ProcessConnection(connect, timed);
				}
				finally
				{
					if (resetDeadline)
					{
						DeadlineTicks = 0L;
						if (IsThreadHeld)
							FinishConnectCleanup();
					}
				}
			}
		}

		/// <summary>
		/// For a connect: resolves proxy use, points the transport at the proxy or the target,
		/// enters state 1 and starts the transport. For a disconnect: enters state 3, or only stops
		/// the transport when already idle. With blocking set, it then waits until the state leaves
		/// its starting value and no TLS handshake (IsEchoEnabled) is running.
		/// </summary>
		internal void ProcessConnection(bool connect, bool blocking)
		{
			int savedTimeout = TimeoutValue;
			long savedDeadline = DeadlineTicks;
			bool timeoutOverridden = false;
			// During a blocking connect, ConnectionTimeout replaces TimeoutValue. The finally
			// block restores it, and restores the old deadline only when IsBlocking.
			if (connect && blocking && proxyState.Remaining > 0)
			{
				TimeoutValue = proxyState.Remaining;
				timeoutOverridden = true;
				CloseForReconnect();
			}
			try
			{
				if (connect)
				{
					UpdateEffectiveMode();
					// Auto-detect runs only for a fresh connect. A host on the system bypass list
					// gets firewall type 0; otherwise the system proxy is looked up.
					if (!IsConnected() && firewallSettings != null && firewallSettings.GetAutoDetect())
					{
						if (AuthSettings.IsProxyBypassed(remoteHost, ReadCount, (string)null))
							firewallSettings.SetFirewallType(0);
						else
							DetectSystemProxy();
					}
					// A host that matches ProxyExceptionsList connects directly even with a
					// firewall configured, and SetEnabled records that choice.
					bool bypass = AuthSettings.MatchesBypassList(GetProxyExceptions(), remoteHost, ReadCount, (string)null);
					if (firewallSettings != null)
						firewallSettings.SetEnabled(!bypass);
					if (firewallSettings != null && firewallSettings.GetFirewallType() != 0 && !bypass)
					{
						socketImpl.SetAltText(firewallSettings.GetHost());
						socketImpl.SetIndex(firewallSettings.GetRoot());
					}
					else
					{
						socketImpl.SetAltText(remoteHost);
						socketImpl.SetIndex(ReadCount);
					}
					// Clears the previous negotiated protocol, handshake position, recorder and
					// error before the transport starts, so nothing carries over from an earlier
					// connection.
					authHeader = "";
					state = 1;
					proxyState.Position = 0;
					Recorder.Reset();
					SetError(null);
					socketImpl.SetFlagR(true);
				}
				else
				{
					if (state == 0)
					{
						socketImpl.SetFlagPair(false, false);
						return;
					}
					state = 3;
				}
				// Recorded before the transport starts because callbacks may arrive at once and
				// read it on failure.
				connectKind = blocking ? 1 : 2;
				int startState = state;
				try
				{
					// If starting the transport fails, the state returns to idle before the
					// exception is rethrown.
					socketImpl.SetFlagPair(connect, blocking);
				}
				catch (OpmlException)
				{
					state = 0;
					throw;
				}
				if (connectKind == 1)
				{
					// startState is 1 for a connect and 3 for a disconnect. Callbacks such as
					// SetConnectionClosed and OnRemoteClosed change the state and end the loop. On
					// a timeout or other error, the transport is stopped and the state set to
					// idle.
					while (startState == state || IsEchoEnabled)
					{
						try
						{
							WaitUntilDeadline();
						}
						catch (OpmlException)
						{
							state = 0;
							socketImpl.SetFlagPair(false, false);
							throw;
						}
					}
				}
			}
			finally
			{
				if (timeoutOverridden)
				{
					TimeoutValue = savedTimeout;
					if (IsBlocking)
						DeadlineTicks = savedDeadline;
				}
			}
		}

		/// <summary>
		/// Each comma-separated entry must form a hash-signature pair. The hash must be none, md5,
		/// sha1, sha224, sha256, sha384, sha512 or all, and the signature anonymous, rsa, dsa,
		/// ecdsa or all. The first bad entry throws 202 and names it. Null or blank input yields an
		/// empty string; otherwise the normalised text is returned.
		/// </summary>
		private string ValidateTls12SignatureAlgorithms(string value)
		{
			if (value == null)
				return "";

			value = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(value, 949, 'ϗ');
			if (ValueHelper.MeasureStringLength<string>(value, 201, 220) == 0)
				return "";

			string[] parts = BufferHelper.a(value, ",", true, false);
			for (int i = 0; i < parts.Length; i++)
			{
				string[] pair = BufferHelper.a(parts[i], "-", true, false);
				if (pair.Length != 2)
					throw new OpmlException(202, "Invalid TLS12SignatureAlgorithms value '" + parts[i] + "'.");

				string hashAlg = MelmeTro.includes.infoModal_rst.GetPathPart<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(pair[0], 164, 'Æ'), 478, 489);
				string signAlg = MelmeTro.includes.infoModal_rst.GetPathPart<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(pair[1], 473, 'ƻ'), 276, 291);
				bool hashValid =
					MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlg, "none", 947, 974) ||
					MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlg, "md5", 240, 141) ||
					MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlg, "sha1", 189, FlagMask192) ||
					MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlg, "sha224", 678, 731) ||
					MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlg, "sha256", 703, 706) ||
					MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlg, "sha384", 98, 31) ||
					MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlg, "sha512", 578, 575) ||
					MelmeTro.unauth_rst.StringsEqual<string, string>(hashAlg, "all", 751, 658);
				bool signValid =
					MelmeTro.unauth_rst.StringsEqual<string, string>(signAlg, "anonymous", 572, 577) ||
					MelmeTro.unauth_rst.StringsEqual<string, string>(signAlg, "rsa", 913, 1004) ||
					MelmeTro.unauth_rst.StringsEqual<string, string>(signAlg, "dsa", 440, 453) ||
					MelmeTro.unauth_rst.StringsEqual<string, string>(signAlg, "ecdsa", 17, 108) ||
					signAlg.Equals("all");
				if (!hashValid || !signValid)
					throw new OpmlException(202, "Invalid TLS12SignatureAlgorithms value '" + parts[i] + "'.");
			}
			return value;
		}

		/// <summary>
		/// Each comma-separated entry must be found by DsaSubjectKey.ContainsText in the built-in
		/// TLS 1.3 list. The first entry that is not found throws 202.
		/// </summary>
		private string ValidateTls13SignatureAlgorithms(string value)
		{
			if (value == null)
				return "";

			value = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(value, 451, 'ơ');
			if (ValueHelper.MeasureStringLength<string>(value, 717, 728) == 0)
				return "";

			string[] parts = BufferHelper.a(value, ",", true, false);
			for (int i = 0; i < parts.Length; i++)
			{
				if (!DsaSubjectKey.ContainsText<string, string>("rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512", parts[i], 127, 24))
					throw new OpmlException(202, MessageFormatter.y<string, string, string>("Invalid TLS13SignatureAlgorithms value '", parts[i], "'.", 'Â', 238));
			}
			return value;
		}

		/// <summary>
		/// includeFfdhe picks the allowed set: with it, the ecdhe curves plus the ffdhe groups;
		/// without it, the three ecdhe curves only.
		/// </summary>
		private string ValidateSupportedGroups(string value, bool includeFfdhe)
		{
			if (value == null)
				return "";

			value = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(value, 102, '\u0004');
			if (ValueHelper.MeasureStringLength<string>(value, 37, FlagMask48) == 0)
				return "";

			string[] parts = BufferHelper.a(value, ",", true, false);
			string validGroups = includeFfdhe ?
				"ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192" :
				"ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";

			for (int i = 0; i < parts.Length; i++)
			{
				if (!DsaSubjectKey.ContainsText<string, string>(validGroups, parts[i], 484, 387))
					throw new OpmlException(202, MessageFormatter.y<string, string, string>("Invalid TLSSupportedGroups value '", parts[i], "'.", 'Ț', 566));
			}
			return value;
		}

		/// <summary>
		/// On Mono under Unix, first asks TryResolveProxy for an https URL of the target and stores
		/// a hit as type 1, then tries a socks URL and stores a hit as type 3. Otherwise, or when
		/// neither resolves, it reads the system proxy value.
		/// </summary>
		private void DetectSystemProxy()
		{
			if (SessionBase.IsRunningOnMono() && IsRunningOnUnix())
			{
				string host = "";
				int port = -1;
				TryResolveProxy(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("https://", remoteHost, 120, 'A'), ref host, ref port);
				if (ValueHelper.MeasureStringLength<string>(host, 575, 554) > 0 && port > -1)
				{
					firewallSettings.SetHost(host);
					firewallSettings.SetPort(port);
					firewallSettings.SetFirewallType(1);
					return;
				}
				TryResolveProxy(ColumnLookup.a(new object[] { "socks://", remoteHost, ":", ReadCount }, '\u0012', 27), ref host, ref port);
				if (ValueHelper.MeasureStringLength<string>(host, 904, 925) > 0 && port > -1)
				{
					firewallSettings.SetHost(host);
					firewallSettings.SetPort(port);
					firewallSettings.SetFirewallType(3);
					return;
				}
			}

			// Nothing changes when the system proxy is off, so the configured firewall type stays
			// as it is.
			if (!AuthSettings.IsProxyEnabledRegistry(raiseProxyReadErrors))
				return;

			// Among the semicolon-separated entries, host and port come from the last entry that
			// starts with "socks=" and contains both '=' and ':'. The result is stored as type 3
			// only when both were found.
			StringTokenizer entries = new StringTokenizer(AuthSettings.GetProxyServerRegistry(raiseProxyReadErrors), ";");
			string proxyHost = "";
			int proxyPortValue = -1;
			while (entries.HasMoreTokens())
			{
				string entry = entries.NextToken();
				int equalIndex = StringIndexer.N<string, string>(entry, "=", 1008, 896);
				int colonIndex = StringIndexer.N<string, string>(entry, ":", 19, 99);
				if (equalIndex > -1 && colonIndex > -1 && MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(entry, "socks=", 13, 37))
				{
					proxyHost = BufferHelper.o(entry, equalIndex + 1, colonIndex);
					proxyPortValue = IntParser.A<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(BufferHelper.Substring2(entry, colonIndex + 1), 147, 'ñ'), '\u008F', 176);
				}
			}
			if (ValueHelper.MeasureStringLength<string>(proxyHost, 612, 625) > 0 && proxyPortValue > -1)
			{
				firewallSettings.SetHost(proxyHost);
				firewallSettings.SetPort(proxyPortValue);
				firewallSettings.SetFirewallType(3);
			}
		}

		public bool IsPolling()
		{
			return polling;
		}

		public void SetPolling(bool value)
		{
			polling = value;
		}

		public bool IsIdle()
		{
			return state == 0;
		}

		public bool IsConnecting()
		{
			return state == 1;
		}

		public bool IsConnected()
		{
			return state == 2;
		}

		public bool IsDisconnecting()
		{
			return state == 3;
		}

		/// <summary>
		/// IsOpen keeps the choice even when not connected, and FinishConnection reapplies it to
		/// the transport after the handshake.
		/// </summary>
		public void SetReadEnabled(bool enabled)
		{
			lock (SyncRoot)
			{
				IsOpen = enabled;
				if (state == 2)
					socketImpl.SetFlagR(enabled);
			}
		}

		public bool IsReadEnabled()
		{
			return IsOpen;
		}

		/// <summary>
		/// The value is always kept in proxyState.Buffer and sent to the transport at once only
		/// while connected; RestoreReadSettings applies it after a proxy handshake.
		/// </summary>
		public void SetSendPayload(byte[] payload)
		{
			lock (SyncRoot)
			{
				proxyState.Buffer = BufferHelper.e(payload);
				if (state == 2)
					socketImpl.SetData(proxyState.Buffer);
			}
		}

		/// <summary>
		/// Reads are paused while the three settings change and are then restored to their earlier
		/// state. This also undoes the read disable that SetSingleLineMode performs when
		/// reuseConnection is set.
		/// </summary>
		public void SendWithPolicy(byte[] payload, int size, bool singleLine)
		{
			lock (SyncRoot)
			{
				bool wasEnabled = IsReadEnabled();
				SetReadEnabled(false);
				SetSendPayload(payload);
				SetSendBufferSize(size);
				SetSingleLineMode(singleLine);
				SetReadEnabled(wasEnabled);
			}
		}

		public void SendRange(byte[] payload, int offset, int count)
		{
			SetSendPayload(BufferHelper.F(payload, offset, count));
		}

		public byte[] GetSendPayload()
		{
			return proxyState.Buffer;
		}

		/// <summary>
		/// Marks the send as a file send so GetAvailableBytes reports fileBytesSent. closeAfter is
		/// true, so the file is always closed. An IOException while opening the file becomes error
		/// 303.
		/// </summary>
		public void SendFile(string path)
		{
			try
			{
				sendingFile = true;
				fileBytesSent = 0;
				SendStreamInternal((StreamAdapter)(System.IO.Stream)new ChunkedStream((System.IO.Stream)(StreamAdapter)new FileStreamReader(path)), true);
			}
			catch (System.IO.IOException ex)
			{
				throw new OpmlException(303, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Could not open file: ", OpmlException.GetErrorText(ex), 683, 'ʒ'));
			}
		}

		public void SendStream(StreamAdapter stream)
		{
			sendingFile = false;
			SendStreamInternal(stream, maintainConnection);
		}

		/// <summary>
		/// Needs blocking mode unless base.IsRunningOnMono() is nonzero, and throws 702 otherwise.
		/// Copies the stream in blocks of the out-buffer size, or the default size when that is 0.
		/// Each block is written under the lock. Read errors become 305, and closeAfter closes the
		/// stream even after a failure, ignoring close errors.
		/// </summary>
		public virtual void SendStreamInternal(StreamAdapter stream, bool closeAfter)
		{
			try
			{
				try
				{
					if (!socketImpl.HasFlagC() && base.IsRunningOnMono() == 0)
						throw new OpmlException(702, "This operation cannot be performed in a non-blocking manner.");

					bool resetDeadline = TimeoutValue > 0 && DeadlineTicks == 0L;
					if (resetDeadline)
						CloseForReconnect();
					try
					{
						byte[] buffer = new byte[GetOutBufferSize() == 0 ? SessionBase.DefaultBufferSize : GetOutBufferSize()];
						int read;
						while ((read = stream.ReadBlock(buffer, 0, buffer.Length)) > 0)
						{
							lock (SyncRoot)
							{
								WriteSized(buffer, 0, read, 1);
								if (sendingFile)
									fileBytesSent += read;
							}
						}
					}
					finally
					{
						if (resetDeadline)
						{
							DeadlineTicks = 0L;
							if (IsThreadHeld)
								FinishConnectCleanup();
						}
					}
				}
				catch (System.IO.IOException ex)
				{
					throw new OpmlException(305, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Cannot read from stream: ", OpmlException.GetErrorText(ex), 679, 'ʞ'));
				}
			}
			finally
			{
				try
				{
					if (closeAfter && stream != null)
						stream.Close();
				}
				catch (System.IO.IOException)
				{
				}
			}
		}

		public void SetDataStream(StreamAdapter stream)
		{
			dataStream = stream;
		}

		/// <summary>
		/// Closes without blocking and swallows OpmlException, so callers can use it during
		/// teardown.
		/// </summary>
		protected internal virtual void ForceClose()
		{
			try
			{
				ProcessConnection(false, false);
			}
			catch (OpmlException)
			{
			}
		}

		/// <summary>
		/// Writes raw to the transport without a state check; null or empty input sends nothing.
		/// </summary>
		public void SendFirewallBytes(byte[] bytes)
		{
			if (bytes != null && bytes.Length > 0)
				socketImpl.WriteData(bytes);
		}

		public void SendBytesIfAny(byte[] bytes)
		{
			if (bytes != null && bytes.Length != 0)
				SendBuffer2(bytes, 0, bytes.Length);
		}

		/// <summary>
		/// Null bytes or a zero count return before the state check, so they never throw. Otherwise
		/// the call requires the connected state and handles the deadline the same way as
		/// StartConnection.
		/// </summary>
		public virtual void SendBuffer2(byte[] bytes, int offset, int count)
		{
			sendingFile = false;
			if (bytes == null || count == 0)
				return;

			lock (SyncRoot)
			{
				if (state != 2)
					throw new OpmlException(NotConnectedError, "Action impossible while not connected.");
				bool resetDeadline = TimeoutValue > 0 && DeadlineTicks == 0L;
				if (resetDeadline)
					CloseForReconnect();
				try
				{
					socketImpl.WriteDataRange(bytes, offset, count);
				}
				finally
				{
					if (resetDeadline)
					{
						DeadlineTicks = 0L;
						if (IsThreadHeld)
							FinishConnectCleanup();
					}
				}
			}
		}

		internal void WriteChunked(byte[] data, int flags, int chunkSize)
		{
			WriteRaw(data, 0, data.Length, flags, chunkSize);
		}

		/// <summary>
		/// Splits the data into pieces of at most chunkSize. For example, count 10000 with
		/// chunkSize 4096 writes 4096, 4096 and 1808 bytes. The connected check repeats for each
		/// piece, so a drop midway throws NotConnectedError.
		/// </summary>
		internal void WriteRaw(byte[] data, int offset, int count, int flags, int chunkSize)
		{
			lock (SyncRoot)
			{
				while (count > 0)
				{
					if (state != 2)
						throw new OpmlException(NotConnectedError, "Action impossible while not connected.");
					int length = count > chunkSize ? chunkSize : count;
					socketImpl.WriteDataBlock(data, offset, length, flags);
					offset += length;
					count -= length;
				}
			}
		}

		internal void WriteWithDefault(byte[] data, int flags)
		{
			WriteRaw(data, 0, data.Length, flags, SessionBase.DefaultBufferSize);
		}

		internal void WriteSized(byte[] data, int offset, int count, int flags)
		{
			WriteRaw(data, offset, count, flags, SessionBase.DefaultBufferSize);
		}

		/// <summary>
		/// Returns 0 when not connected. During a file send it returns the bytes sent so far, it
		/// returns 0 when base.IsRunningOnMono() is nonzero, and otherwise it returns the
		/// transport's position.
		/// </summary>
		public int GetAvailableBytes()
		{
			lock (SyncRoot)
			{
				if (state != 2)
					return 0;
				if (sendingFile)
					return fileBytesSent;
				if (base.IsRunningOnMono() != 0)
					return 0;
				return socketImpl.GetPosition();
			}
		}

		public virtual bool IsPendingDisconnect()
		{
			return hasPendingDisconnect;
		}

		/// <summary>
		/// Also kept in proxyState.Offset so RestoreReadSettings can reapply it after the SOCKS
		/// handshakes set their own widths.
		/// </summary>
		public void SetSendBufferSize(int size)
		{
			lock (SyncRoot)
			{
				proxyState.Offset = size;
				socketImpl.SetWidth(size);
			}
		}

		public int GetSendBufferSize()
		{
			return proxyState.Offset;
		}

		/// <summary>
		/// Sets the piece size for DeliverPendingInput. Unless a delivery is already running
		/// (IsLoggingEnabled), buffered input is flushed at once under the new limit; with a limit
		/// of 0, all of it is handed on in one piece.
		/// </summary>
		public void SetPendingInputLimit(int limit)
		{
			lock (SyncRoot)
			{
				ExpectCount = limit;
				if (!IsLoggingEnabled)
					DeliverPendingInput(SessionBase.EmptyBytes, false);
			}
		}

		public int GetPendingInputLimit()
		{
			return ExpectCount;
		}

		public bool IsUseHttpPolicy()
		{
			return socketImpl.HasFlagH();
		}

		public void SetUseHttpPolicy(bool value)
		{
			lock (SyncRoot)
			{
				socketImpl.SetFlagH(value);
			}
		}

		public void SetLinger(bool value)
		{
			lock (SyncRoot)
			{
				socketImpl.SetFlagI(value);
			}
		}

		public bool IsLinger()
		{
			return socketImpl.HasFlagI();
		}

		public void SetLingerTime(int value)
		{
			lock (SyncRoot)
			{
				socketImpl.SetHeight(value);
			}
		}

		public int GetLingerTime()
		{
			return socketImpl.GetHeight();
		}

		public void SetOobInline(bool value)
		{
			lock (SyncRoot)
			{
				socketImpl.SetFlagJ(value);
			}
		}

		public bool IsOobInline()
		{
			return socketImpl.HasFlagJ();
		}

		public void SetTcpNoDelay(bool value)
		{
			lock (SyncRoot)
			{
				socketImpl.SetFlagK(value);
			}
		}

		public bool IsTcpNoDelay()
		{
			return socketImpl.HasFlagK();
		}

		public void SetTcpKeepAlive(bool value)
		{
			lock (SyncRoot)
			{
				socketImpl.SetFlagL(value);
			}
		}

		public bool IsTcpKeepAlive()
		{
			return socketImpl.HasFlagL();
		}

		public void SetKeepAliveTime(int value)
		{
			lock (SyncRoot)
			{
				socketImpl.SetScale(value);
			}
		}

		public int GetKeepAliveTime()
		{
			return socketImpl.GetScale();
		}

		public void SetKeepAliveInterval(int value)
		{
			lock (SyncRoot)
			{
				socketImpl.SetPrecision(value);
			}
		}

		public int GetKeepAliveInterval()
		{
			return socketImpl.GetPrecision();
		}

		public virtual void SetInBufferSize(int size)
		{
			lock (SyncRoot)
			{
				socketImpl.SetLength(size);
			}
		}

		public int GetInBufferSize()
		{
			return socketImpl.GetLength();
		}

		public virtual void SetOutBufferSize(int size)
		{
			lock (SyncRoot)
			{
				socketImpl.SetCapacity(size);
			}
		}

		public int GetOutBufferSize()
		{
			return socketImpl.GetCapacity();
		}

		internal void SetMaxTransferRate(long rate)
		{
			lock (SyncRoot)
			{
				socketImpl.SetLong(rate);
			}
		}

		internal long GetMaxTransferRate()
		{
			return socketImpl.GetLong();
		}

		/// <summary>
		/// A positive timeout also switches the transport to blocking (flag C), and 0 switches it
		/// back.
		/// </summary>
		public override void SetTimeoutValue(int value)
		{
			base.SetTimeoutValue(value);
			socketImpl.SetFlagC(value > 0);
		}

		/// <summary>
		/// The agent text comes from GetPassphrase on the firewall settings. Empty text adds no
		/// header.
		/// </summary>
		private string BuildUserAgentHeader()
		{
			string agent = firewallSettings.GetPassphrase();
			if (!BufferHelper.IsNullOrEmpty(agent))
				return MessageFormatter.y<string, string, string>("User-Agent: ", agent, "\r\n", 'Ȃ', 558);
			return "";
		}

		/// <summary>
		/// Sends "CONNECT host:port HTTP/1.0", an optional Basic Proxy-Authorization carrying the
		/// stored authorization text, the User-Agent line, then firewallData, and finally the blank
		/// line that ends the headers.
		/// </summary>
		private void SendHttpConnect()
		{
			string request = ColumnLookup.a(new object[] { "CONNECT ", remoteHost, ":", ReadCount, " HTTP/1.0\r\n" }, '˕', 732);
			string authorization = firewallSettings.GetAuthorization();
			if (ValueHelper.MeasureStringLength<string>(authorization, 594, 583) > 0)
				request = ParameterHandlerBase.ConcatStrings<string, string, string, string>(request, "Proxy-Authorization: Basic ", authorization, "\r\n", '˥', 716);
			request = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(request, BuildUserAgentHeader(), 959, 'Ά');
			SendProxyBytes(BufferHelper.Ux(ValueHelper2.ConvertToString<object>(request, '̓', 864)));
			if (firewallData.Length > 0)
				SendProxyBytes(firewallData);
			SendProxyBytes(SessionBase.CrLfBytes);
		}

		/// <summary>
		/// Key starts null (OnFirewallConnected sets it) and first collects the status line. After
		/// that, a complete line that is empty or starts with CR marks the end of the headers: a
		/// 2xx status completes the connection, and any other status raises FirewallError.
		/// </summary>
		private void ProcessHttpProxyResponse(byte[] data, bool lineComplete)
		{
			int length = data.Length;
			if (proxyState.Key == null)
			{
				if (lineComplete)
				{
					proxyState.Reader.AppendSegment(data, 0, data.Length);
					int count = proxyState.Reader.GetLength();
					// A trailing CR is removed from the stored status line and from the length
					// passed on, so listeners receive the line without it.
					if (proxyState.Reader.ByteAt(count - 1) == 13)
					{
						count--;
						length--;
					}
					proxyState.Key = proxyState.Reader.Slice(0, count);
				}
				else
				{
					proxyState.Reader.Put(data);
				}
			}
			else if (lineComplete && (data.Length == 0 || data[0] == 13))
			{
				try
				{
					// Index 9 of a status line such as "HTTP/1.0 200 OK" holds the first digit of
					// the code, and 50 is ASCII '2'.
					if (proxyState.Key[9] == 50)
						CompleteConnection();
					else
						throw new OpmlException(FirewallError, MessageFormatter.y<string, string, string>("Firewall error. ", BufferHelper.hT(proxyState.Key, httpErrorEncoding), ".", 'Ȏ', 546));
				}
				catch (Exception)
				{
					// This catch also wraps the exception thrown just above and any failure inside
					// CompleteConnection, so all of them surface as FirewallError with the status
					// line.
					throw new OpmlException(FirewallError, MessageFormatter.y<string, string, string>("Firewall error. ", BufferHelper.hT(proxyState.Key, httpErrorEncoding), ".", 'Î', 226));
				}
			}

			// HTTP proxies forward their data here; the other proxy types are forwarded in
			// ProcessIncoming before parsing.
			if (length == data.Length)
				OnDataReceived(data);
			else
				OnDataReceived(BufferHelper.F(data, 0, length));
		}

		/// <summary>
		/// Firewall type 4 uses NTLM; type 5, the only other type that reaches this code, uses
		/// Negotiate.
		/// </summary>
		private string GetProxyAuthScheme()
		{
			return firewallSettings.GetFirewallType() == 4 ? "NTLM" : "Negotiate";
		}

		private object GetSslSessionValue()
		{
			return socketImpl.GetReader() == null ? null : socketImpl.GetReader().ReadValue();
		}

		/// <summary>
		/// On first use, builds the authenticator from the SSPI and extended-protection settings
		/// and the cached server certificate for channel binding. Later setting changes do not
		/// reach an existing authenticator. A null token gives an empty string, line breaks are
		/// removed so the token fits one header line, and any failure becomes an OpmlException with
		/// code 0.
		/// </summary>
		internal string GenerateNtlmToken(string scheme, string user, string password, string host, string challenge)
		{
			if (ntlmAuth == null)
			{
				ntlmAuth = new NtlmAuthenticator(false, useSystemSspi, extendedProtection);
				ntlmAuth.SetDivFlag(GetNtlmV2());
				ntlmAuth.SetChannelBindings(GetCachedSslCertificate());
			}
			try
			{
				ntlmAuth.SetAllowUnicode(noLmResponse);
				byte[] challengeBytes = BufferHelper.Y(BufferHelper.ToAsciiBytes(challenge));
				byte[] token = ntlmAuth.Authenticate(scheme, user, domain, password, host, challengeBytes, GetSslSessionValue());
				if (token == null)
					return "";
				string encoded = BufferHelper.Uk(BufferHelper.x(token));
				return ItemCollector2.ReplaceText<string, string, string>(encoded, "\r\n", "", 204, 132);
			}
			catch (Exception ex)
			{
				throw new OpmlException(0, OpmlException.GetErrorText(ex));
			}
		}

		/// <summary>
		/// Empty when no NTLM exchange has created the authenticator; otherwise the decoded data is
		/// sealed and returned encoded.
		/// </summary>
		internal string ProcessNtlmResponse(string data, int offset, bool[] flags)
		{
			if (ntlmAuth == null)
				return "";
			try
			{
				byte[] raw = BufferHelper.Y(BufferHelper.ToAsciiBytes(data));
				byte[] sealedData = ntlmAuth.Seal(raw, offset, flags);
				return BufferHelper.Uk(BufferHelper.x(sealedData));
			}
			catch (Exception ex)
			{
				throw new OpmlException(0, OpmlException.GetErrorText(ex));
			}
		}

		internal string ProcessNtlmBytes(byte[] data, int offset, bool final)
		{
			if (ntlmAuth == null)
				return "";
			try
			{
				byte[] unsealedData = ntlmAuth.Unseal(data, offset, final);
				string encoded = BufferHelper.Uk(BufferHelper.x(unsealedData));
				return ItemCollector2.ReplaceText<string, string, string>(encoded, "\r\n", "", 52, 124);
			}
			catch (Exception ex)
			{
				throw new OpmlException(0, OpmlException.GetErrorText(ex));
			}
		}

		/// <summary>
		/// Seals first with a one-element flags array and discards the result. It then unseals a
		/// buffer of 4 + payload length bytes, with byte 0 set to 1, bytes 1 to 3 set to 0 and the
		/// payload after them.
		/// </summary>
		internal string CompareNormalized(string first, string second)
		{
			if (ntlmAuth == null)
				return "";
			bool[] flags = new bool[1];
			ProcessNtlmResponse(first, 0, flags);
			byte[] payload = BufferHelper.Ux(second);
			byte[] buffer = new byte[4 + payload.Length];
			buffer[0] = 1;
			ArrayCopier2.CopyArray(payload, 0, buffer, 4, payload.Length);
			return ProcessNtlmBytes(buffer, 0, true);
		}

		/// <summary>
		/// Single exit point for handshake bytes, so subclasses can observe or redirect them.
		/// </summary>
		protected virtual void SendProxyBytes(byte[] bytes)
		{
			socketImpl.SetBytes(bytes);
		}

		/// <summary>
		/// The first CONNECT carries a token generated with an empty challenge. Position 1 makes
		/// ProcessNtlmProxyResponse expect the status line next.
		/// </summary>
		private void SendNtlmConnect()
		{
			string token = GenerateNtlmToken(GetProxyAuthScheme(), firewallSettings.GetUser(), firewallSettings.GetPassword2(), GetRemoteHost(), "");
			string request = ColumnLookup.a(new object[] { "CONNECT ", remoteHost, ":", ReadCount, " HTTP/1.0\r\nProxy-Authorization: ", GetProxyAuthScheme(), " ", token, "\r\nProxy-Connection: Keep-Alive\r\n", BuildUserAgentHeader(), "\r\n" }, '¸', 177);
			SendProxyBytes(BufferHelper.Ux(ValueHelper2.ConvertToString<object>(request, 'ř', 378)));
			if (firewallData.Length > 0)
				SendProxyBytes(firewallData);
			proxyState.Position = 1;
		}

		/// <summary>
		/// Sends an unauthenticated CONNECT to obtain the digest challenge. Position 1 waits for
		/// the status line.
		/// </summary>
		private void SendDigestConnect()
		{
			string request = ColumnLookup.a(new object[] { "CONNECT ", remoteHost, ":", ReadCount, " HTTP/1.0\r\nHost: ", remoteHost, ":", ReadCount, "\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\n", BuildUserAgentHeader(), "\r\n" }, 'Ɨ', 414);
			SendProxyBytes(BufferHelper.Ux(ValueHelper2.ConvertToString<object>(request, '\u0015', 54)));
			if (firewallData.Length > 0)
				SendProxyBytes(firewallData);
			proxyState.Position = 1;
		}

		/// <summary>
		/// Steps driven by proxyState.Position: 1 status line, 2 headers, 7 chunk size, 3 body, 4
		/// send credentials, 5 final status, 6 done. In line mode, partial data only accumulates.
		/// The recorder is reset at the end of every call, so each call handles one line or block.
		/// </summary>
		private void ProcessDigestResponse(byte[] data, bool lineComplete)
		{
			Recorder.Put(data);
			if (!lineComplete && socketImpl.HasFlagG())
				return;

			string line;
			int firstSpace, secondSpace;
			string statusCode, statusText;
			switch (proxyState.Position)
			{
				case 1:
				{
					line = Recorder.ToText();
					firstSpace = StringIndexer.N<string, string>(line, " ", 963, 947);
					secondSpace = XmlNamespaceDeclaration.E<string, string>(line, " ", firstSpace + 1, Socks4Granted, 34);
					statusCode = BufferHelper.o(line, firstSpace + 1, secondSpace);
					statusText = BufferHelper.Substring2(line, secondSpace + 1);
					int status = IntParser.A<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(statusCode, 209, '³'), '\n', 53);
					// For example, "HTTP/1.0 407 Proxy Authentication Required" gives code 407 and
					// continues, 200 means no authentication is needed, and 403 closes the
					// connection and throws.
					bool accepted = status == 401 || status == 407 || ColumnVisitor.ReadCharAt<string>(statusCode, 0, 'Ⱦ', 'ɑ') == '2';
					if (!accepted)
					{
						ProcessConnection(false, false);
						OnErrorReported(FirewallError, line);
						string message = ColumnLookup.a(new object[] { "Firewall error while attempting digest authentication. Expected 401 or 407 but got: ", status, " ", statusText }, 'ſ', 374);
						throw new OpmlException(FirewallError, message);
					}
					Recorder.Reset();
					if (ColumnVisitor.ReadCharAt<string>(statusCode, 0, 'ɮ', 'ȁ') == '2')
					{
						// Position 6 marks the handshake as done. The line mode and data setting
						// saved in OnFirewallConnected are given back to the transport.
						proxyState.Position = 6;
						socketImpl.SetFlagG(FileRecording);
						socketImpl.SetData(ReceivedBytes);
						CompleteConnection();
					}
					else
					{
						proxyState.Position = 2;
					}
					break;
				}
				case 2:
				{
					line = Recorder.ToText();
					// A blank line ends the headers. Chunked bodies move to size parsing (7);
					// otherwise the transport switches to raw data, and an empty body sends the
					// credentials at once.
					if (ValueHelper.MeasureStringLength<string>(line, 886, 867) == 0)
					{
						if (IsRecordingEnabled)
						{
							proxyState.Position = 7;
							break;
						}
						proxyState.Position = 3;
						socketImpl.SetFlagG(false);
						socketImpl.SetData(SessionBase.EmptyBytes);
						if (InputLength == 0)
						{
							proxyState.Position = 4;
							SendDigestAuthorization();
						}
					}
					string name = HeaderCollection.GetHeaderName(line);
					string value = HeaderCollection.GetHeaderValue(line);
					if (BufferHelper.EqualsOrdinal(name, "Content-Length"))
					{
						InputLength = IntParser.A<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(value, 561, 'ɓ'), 'ɶ', 585);
						OutputLength = 0;
						IsRecordingEnabled = false;
					}
					else if (BufferHelper.EqualsOrdinal(name, "Proxy-Authenticate"))
					{
						if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(value, 819, 772), 708, 'ʦ'), "digest", 513, 553))
							proxyState.Cipher.ParseChallenge(value);
					}
					else if (BufferHelper.EqualsOrdinal(name, "Transfer-Encoding"))
					{
						if (ValueHelper.MeasureStringLength<string>(value, 992, 1013) > 0 && BufferHelper.EqualsOrdinal(value, "Chunked"))
							IsRecordingEnabled = true;
					}
					break;
				}
				case 7:
				{
					try
					{
						// Chunk sizes are hexadecimal. A size of 0 ends the body and moves to step
						// 4 with raw reads.
						InputLength = (int)CacheChecker.CacheRecord.ParseInteger<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(Recorder.ToText(), 873, '̋'), System.Globalization.NumberStyles.HexNumber, '˵', 647);
						OutputLength = 0;
						if (InputLength == 0)
						{
							socketImpl.SetFlagG(false);
							socketImpl.SetData(SessionBase.EmptyBytes);
							proxyState.Position = 4;
						}
						else
						{
							proxyState.Position = 3;
						}
					}
					catch (Exception ex)
					{
						throw new OpmlException(FirewallError, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Failed to parse trunked length: ", OpmlException.GetErrorText(ex), 651, 'ʲ'));
					}
					break;
				}
				case 3:
				{
					// OutputLength counts body bytes. A fixed-length body sends the credentials
					// once InputLength is reached; a chunked body returns to size parsing after
					// the chunk.
					OutputLength += data.Length;
					if (!IsRecordingEnabled && OutputLength < InputLength)
						break;
					if (IsRecordingEnabled)
					{
						if (OutputLength >= InputLength)
							proxyState.Position = 7;
						else
							OutputLength += 2;
						break;
					}
					proxyState.Position = 4;
					SendDigestAuthorization();
					break;
				}
				// Any further data in step 4 triggers the authorised CONNECT, which moves on to
				// step 5.
				case 4:
					SendDigestAuthorization();
					break;
				// After the authorised CONNECT, only a 2xx status completes; anything else closes
				// the connection and throws FirewallError.
				case 5:
				{
					line = Recorder.ToText();
					firstSpace = StringIndexer.N<string, string>(line, " ", 252, 140);
					secondSpace = XmlNamespaceDeclaration.E<string, string>(line, " ", firstSpace + 1, 377, 257);
					statusCode = BufferHelper.o(line, firstSpace + 1, secondSpace);
					statusText = BufferHelper.Substring2(line, secondSpace + 1);
					if (ColumnVisitor.ReadCharAt<string>(statusCode, 0, '˱', 'ʞ') != '2')
					{
						ProcessConnection(false, false);
						OnErrorReported(FirewallError, proxyState.Reader.ToText());
						throw new OpmlException(FirewallError, string.Concat("Firewall error after digest authentication. Expected a status code beginning with 2 but got: ", statusCode, " ", statusText));
					}
					Recorder.Reset();
					proxyState.Position = 6;
					socketImpl.SetFlagG(FileRecording);
					socketImpl.SetData(ReceivedBytes);
					CompleteConnection();
					break;
				}
			}
			Recorder.Reset();
		}

		/// <summary>
		/// Passes the credentials and the request method and domain to the digest authenticator,
		/// which builds the header from the challenge parsed in step 2. Position 5 then waits for
		/// the final status.
		/// </summary>
		private void SendDigestAuthorization()
		{
			proxyState.Cipher.SetCredentials(firewallSettings.GetUser(), firewallSettings.GetPassword2());
			proxyState.Cipher.SetRequestInfo("CONNECT", firewallSettings.GetDomain(), SessionBase.EmptyBytes);
			string authorization = proxyState.Cipher.BuildAuthorizationHeader();
			string request = ColumnLookup.a(new object[] { "CONNECT ", GetRemoteHost(), ":", GetRemotePort(), " HTTP/1.0\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\nProxy-Authorization: ", authorization, "\r\n", BuildUserAgentHeader(), "\r\n" }, '͇', 846);
			SendProxyBytes(BufferHelper.Ux(request));
			proxyState.Position = 5;
		}

		/// <summary>
		/// Line-based steps: 1 status line, 2 headers, 6 chunk size, 3 body lines, 4 status after
		/// the authenticated CONNECT, and 5 skipping headers until the blank line that completes
		/// the connection.
		/// </summary>
		private void ProcessNtlmProxyResponse(byte[] data, bool lineComplete)
		{
			Recorder.Put(data);
			if (!lineComplete)
				return;

			string line;
			int firstSpace, secondSpace;
			string statusCode, statusText;
			switch (proxyState.Position)
			{
				case 1:
				{
					line = Recorder.ToText();
					firstSpace = StringIndexer.N<string, string>(line, " ", 382, 270);
					secondSpace = XmlNamespaceDeclaration.E<string, string>(line, " ", firstSpace + 1, 334, 310);
					statusCode = BufferHelper.o(line, firstSpace + 1, secondSpace);
					statusText = BufferHelper.Substring2(line, secondSpace + 1);
					int status = IntParser.A<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(statusCode, 468, 'ƶ'), 'ƴ', 395);
					bool accepted = status == 401 || status == 407 || ColumnVisitor.ReadCharAt<string>(statusCode, 0, 'ě', 'Ŵ') == '2';
					if (!accepted)
					{
						ProcessConnection(false, false);
						OnErrorReported(FirewallError, line);
						string message = ColumnLookup.a(new object[] { "Firewall error while attempting NTLM authentication. Expected 401 or 407 but got: ", status, " ", statusText }, '̬', 805);
						throw new OpmlException(FirewallError, message);
					}
					Recorder.Reset();
					// A 2xx status here means the proxy accepted without authentication, so only
					// its headers are skipped (step 5).
					proxyState.Position = ColumnVisitor.ReadCharAt<string>(statusCode, 0, 'ƈ', 'ǧ') == '2' ? 5 : 2;
					break;
				}
				case 2:
				{
					line = Recorder.ToText();
					string name = HeaderCollection.GetHeaderName(line);
					string value = HeaderCollection.GetHeaderValue(line);
					if (BufferHelper.EqualsOrdinal(name, "Content-Length"))
					{
						InputLength = IntParser.A<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(value, 445, 'ǟ'), '\u001F', 32);
						OutputLength = 0;
					}
					else if (BufferHelper.EqualsOrdinal(name, "Proxy-Authenticate"))
					{
						string scheme = GetProxyAuthScheme();
						// The challenge is the header value after the scheme name and one space.
						// For example, "Negotiate abc" with the 9-character scheme keeps "abc"
						// from index 10. Values no longer than the scheme plus one character are
						// ignored.
						if (ValueHelper.MeasureStringLength<string>(value, 159, 138) > ValueHelper.MeasureStringLength<string>(scheme, 229, 240) + 1)
							proxyState.Reader.AssignText(BufferHelper.Substring2(value, ValueHelper.MeasureStringLength<string>(scheme, 569, 556) + 1));
					}
					else if (BufferHelper.EqualsOrdinal(name, "Transfer-Encoding"))
					{
						if (ValueHelper.MeasureStringLength<string>(value, 643, 662) > 0 && BufferHelper.EqualsOrdinal(value, "Chunked"))
							IsRecordingEnabled = true;
					}
					// An empty line ends the headers and moves to chunk-size parsing (6) or body
					// counting (3).
					if (data.Length == 0)
						proxyState.Position = IsRecordingEnabled ? 6 : 3;
					Recorder.Reset();
					if (proxyState.Position == 3 && InputLength == 0)
						HandleNtlmBodyLine();
					break;
				}
				case 3:
					HandleNtlmBodyLine();
					break;
				case 6:
				{
					if (Recorder.GetLength() > 0)
					{
						InputLength = (int)CacheChecker.CacheRecord.ParseInteger<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(Recorder.ToText(), 985, 'λ'), System.Globalization.NumberStyles.HexNumber, 'Ξ', 1004);
						OutputLength = 0;
						proxyState.Position = 3;
					}
					Recorder.Reset();
					break;
				}
				case 4:
				{
					line = Recorder.ToText();
					firstSpace = StringIndexer.N<string, string>(line, " ", 323, 307);
					secondSpace = XmlNamespaceDeclaration.E<string, string>(line, " ", firstSpace + 1, 672, 728);
					statusCode = BufferHelper.o(line, firstSpace + 1, secondSpace);
					statusText = BufferHelper.Substring2(line, secondSpace + 1);
					if (ColumnVisitor.ReadCharAt<string>(statusCode, 0, 'Î', '¡') != '2')
					{
						ProcessConnection(false, false);
						OnErrorReported(FirewallError, proxyState.Reader.ToText());
						throw new OpmlException(FirewallError, string.Concat("Firewall error after NTLM authentication. Expected a status code beginning with 2 but got: ", statusCode, " ", statusText));
					}
					Recorder.Reset();
					proxyState.Position = 5;
					break;
				}
				case 5:
				{
					Recorder.Reset();
					if (data.Length == 0)
						CompleteConnection();
					break;
				}
			}
		}

		/// <summary>
		/// Counts each body line plus 2 for its CRLF. For example, Content-Length 10 with two
		/// 3-character lines gives 5 and then 10, so the second line triggers the reply. Once the
		/// body is done, the challenge is answered by a new CONNECT carrying the next token, the
		/// body counters are reset and step 4 waits for the status.
		/// </summary>
		private void HandleNtlmBodyLine()
		{
			OutputLength += Recorder.GetLength() + 2;
			Recorder.Reset();
			if (OutputLength < InputLength)
				return;
			if (IsRecordingEnabled && InputLength > 0)
			{
				proxyState.Position = 6;
				return;
			}
			string token = GenerateNtlmToken(GetProxyAuthScheme(), firewallSettings.GetUser(), firewallSettings.GetPassword2(), GetRemoteHost(), proxyState.Reader.ToText());
			string request = ColumnLookup.a(new object[] { "CONNECT ", GetRemoteHost(), ":", GetRemotePort(), " HTTP/1.0\r\nProxy-Authorization: ", GetProxyAuthScheme(), " ", token, "\r\nProxy-Connection: Keep-Alive\r\n", BuildUserAgentHeader(), "\r\n" }, 'ǜ', 469);
			SendProxyBytes(BufferHelper.Ux(request));
			IsRecordingEnabled = false;
			InputLength = 0;
			OutputLength = 0;
			proxyState.Position = 4;
		}

		/// <summary>
		/// SOCKS4 CONNECT: version 4, command 1, big-endian port, four address bytes, the user id
		/// and a terminating zero, so 9 bytes plus the user name. For example, port 8080 becomes
		/// 31, 144. A host that is not a dotted IPv4 literal is resolved first; a failed resolution
		/// throws FirewallError, which SendSocks4aRequest uses as its signal.
		/// </summary>
		private void SendSocks4Request()
		{
			byte[] address = EncodeSocksAddress(remoteHost);
			if (address[0] != 1)
			{
				try
				{
					remoteHost = SocketHelper.B(remoteHost, IsIPv6Enabled());
					address = EncodeSocksAddress(remoteHost);
				}
				catch (Exception)
				{
					throw new OpmlException(FirewallError, "Firewall error. Only resolved ip addresses are accepted.");
				}
			}
			byte[] user = BufferHelper.Ux(firewallSettings.GetUser());
			byte[] request = new byte[user.Length + 9];
			request[0] = 4;
			request[1] = 1;
			request[2] = (byte)(ReadCount >> 8);
			request[3] = (byte)(ReadCount & 255);
			ArrayCopier2.CopyArray(address, 1, request, 4, 4);
			ArrayCopier2.CopyArray(user, 0, request, 8, user.Length);
			request[request.Length - 1] = 0;
			SendProxyBytes(request);
		}

		/// <summary>
		/// data[1] is the reply code. 90 completes the connection; 91 to 93 select socks4Errors (92
		/// gives index 2). Codes outside that range hit the catch and read "&lt;not known&gt;".
		/// </summary>
		private void ProcessSocks4Response(byte[] data, bool lineComplete)
		{
			if (data[1] == Socks4Granted)
			{
				CompleteConnection();
				return;
			}
			string reason;
			try
			{
				reason = MessageFormatter2.r<object, object, object>((object)data[1], ": ", socks4Errors[data[1] - Socks4Granted], 'Ń', 'Ŋ');
			}
			catch (Exception)
			{
				reason = data[1] + ": <not known>";
			}
			throw new OpmlException(FirewallError, "Firewall error. " + reason + ".");
		}

		private void SendSocks4aRequest()
		{
			try
			{
				SendSocks4Request();
			}
			catch (OpmlException ex)
			{
				if (ex.GetCode() != FirewallError)
					throw;

				byte[] user = BufferHelper.Ux(firewallSettings.GetUser());
				byte[] address = EncodeSocksAddress(remoteHost);
				int addressLength = address.Length;
				byte[] request = new byte[8 + user.Length + 1 + (addressLength - 2) + 1];
				request[0] = 4;
				request[1] = 1;
				request[2] = (byte)(ReadCount >> 8);
				request[3] = (byte)(ReadCount & 255);
				request[4] = request[5] = request[6] = 0;
				request[7] = 1;
				ArrayCopier2.CopyArray(user, 0, request, 8, user.Length);
				request[8 + user.Length] = 0;
				ArrayCopier2.CopyArray(address, 2, request, 9 + user.Length, addressLength - 2);
				request[request.Length - 1] = 0;
				SendProxyBytes(request);
			}
		}

		/// <summary>
		/// Offers two methods, 0 (no authentication) and 2 (username and password).
		/// OnFirewallConnected set a width of 2 for the two-byte reply.
		/// </summary>
		private void SendSocks5Greeting()
		{
			byte[] request = new byte[4];
			request[0] = 5;
			request[1] = 2;
			request[2] = 0;
			request[3] = 2;
			SendProxyBytes(request);
		}

		/// <summary>
		/// Username and password message: version 1, a length-prefixed user and a length-prefixed
		/// password. For example, user "bob" and password "pw" give 8 bytes: 1, 3, b, o, b, 2, p,
		/// w.
		/// </summary>
		private void SendSocks5Credentials()
		{
			byte[] user = BufferHelper.Ux(firewallSettings.GetUser());
			byte[] password = BufferHelper.Ux(firewallSettings.GetPassword2());
			byte[] request = new byte[3 + user.Length + password.Length];
			request[0] = 1;
			request[1] = (byte)user.Length;
			ArrayCopier2.CopyArray(user, 0, request, 2, user.Length);
			request[2 + user.Length] = (byte)password.Length;
			ArrayCopier2.CopyArray(password, 0, request, 3 + user.Length, password.Length);
			SendProxyBytes(request);
		}

		private byte[] EncodeSocksAddress(string host)
		{
			StringTokenizer parts = new StringTokenizer(host, ".");
			byte[] result = new byte[5];
			result[0] = 1;
			int index = 1;
			while (parts.HasMoreTokens())
			{
				if (index > 4)
				{
					index = 6;
					break;
				}
				try
				{
					result[index++] = (byte)IntParser.A<string>(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(parts.NextToken(), 235, '\u0089'), 'Ϝ', 995);
				}
				catch (FormatException)
				{
					index = 6;
				}
			}
			if (index == 1 || index == 6)
			{
				byte length = (byte)ValueHelper.MeasureStringLength<string>(host, 946, 935);
				result = new byte[length + 2];
				result[0] = 3;
				result[1] = length;
				ArrayCopier2.CopyArray(BufferHelper.Ux(host), 0, result, 2, length);
			}
			return result;
		}

		/// <summary>
		/// Sets the reply width to 5 bytes (version, reply, reserved, address type and the first
		/// address byte). A null CommandLine makes ProcessSocks5Address complete at once. In
		/// listener mode, the local and remote endpoints are cleared so the bind replies can fill
		/// them.
		/// </summary>
		private void SendSocks5Command()
		{
			CommandLine = null;
			socketImpl.SetWidth(5);
			if (proxyState.IsFinal)
			{
				localHost = "";
				localPort = 0;
				remoteHost = "";
				ReadCount = 0;
				SendSocks5Bind();
			}
			else
			{
				SendSocks5Connect();
			}
		}

		/// <summary>
		/// Version 5, command 1, reserved 0, the encoded address, then the big-endian port.
		/// </summary>
		private void SendSocks5Connect()
		{
			byte[] address = EncodeSocksAddress(remoteHost);
			int length = address.Length;
			byte[] request = new byte[length + 5];
			request[0] = 5;
			request[1] = 1;
			request[2] = 0;
			ArrayCopier2.CopyArray(address, 0, request, 3, length);
			request[3 + length] = (byte)(ReadCount >> 8);
			request[4 + length] = (byte)(ReadCount & 255);
			SendProxyBytes(request);
		}

		/// <summary>
		/// Command 2 with the encoding of an empty host and port 0, so the proxy chooses the
		/// listening endpoint.
		/// </summary>
		private void SendSocks5Bind()
		{
			byte[] address = EncodeSocksAddress("");
			int length = address.Length;
			byte[] request = new byte[length + 5];
			request[0] = 5;
			request[1] = 2;
			request[2] = 0;
			ArrayCopier2.CopyArray(address, 0, request, 3, length);
			request[3 + length] = 0;
			request[4 + length] = 0;
			SendProxyBytes(request);
		}

		/// <summary>
		/// Sets the width of the rest of the reply: 5 for IPv4 (3 remaining address bytes plus the
		/// port), the name length plus 2 for a domain, and 17 for IPv6. In listener mode,
		/// CommandLine starts the address text from the byte already read. Position 4 passes the
		/// remainder to ProcessSocks5Address.
		/// </summary>
		private void ProcessSocks5ReplyHeader(byte addressType, byte firstByte)
		{
			string address;
			int remaining;
			switch (addressType)
			{
				case 1:
					address = (firstByte & 255) + ".";
					remaining = 5;
					break;
				case 3:
					address = "";
					remaining = (byte)(firstByte + 2);
					break;
				case 4:
					address = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(BufferHelper.UU(firstByte), ":", 350, 'ŧ');
					remaining = 17;
					break;
				default:
					throw new OpmlException(FirewallError, MessageFormatter.y<string, string, string>("Firewall error. ", BufferHelper.Ut(proxyState.Key), ".", 'Ȯ', 514));
			}
			if (proxyState.IsFinal)
				CommandLine = address;
			proxyState.Position = 4;
			socketImpl.SetWidth(remaining);
		}

		private void ProcessSocks5Address(byte[] data)
		{
			if (CommandLine == null)
			{
				CompleteConnection();
				return;
			}

			int port;
			int index;
			try
			{
				if (AuthenticatedAesStream.CheckSuffix<string, string>(CommandLine, ".", 451, SessionBase.SetupFailureCode))
				{
					index = 3;
					CommandLine = ColumnLookup.a(new object[] { CommandLine, data[0] & 255, ".", data[1] & 255, ".", data[2] & 255 }, 'ǟ', 470);
				}
				else if (ValueHelper.MeasureStringLength<string>(CommandLine, 424, 445) == 0)
				{
					index = data.Length - 2;
					CommandLine = BufferHelper.GF(data, 0, index);
				}
				else
				{
					for (index = 0; index < 15; index++)
					{
						CommandLine = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(CommandLine, BufferHelper.UU(data[index]), 354, 'ś');
						if (index < 14)
							CommandLine = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(CommandLine, ":", 125, 'D');
					}
				}
				port = (data[index] & 255) << 8 | data[index + 1] & 255;
			}
			catch (Exception)
			{
				throw new OpmlException(FirewallError, MessageFormatter.y<string, string, string>("Firewall error. ", BufferHelper.Ut(proxyState.Key), ".", '%', 9));
			}

			if (ValueHelper.MeasureStringLength<string>(localHost, 408, 397) == 0)
			{
				localHost = CommandLine;
				localPort = port;
				proxyState.Position = 3;
			}
			else
			{
				remoteHost = CommandLine;
				ReadCount = port;
				CompleteConnection();
			}
			CommandLine = null;
		}

		/// <summary>
		/// Step 1 is the method reply: 2 sends credentials, 0 skips them, and 255 means no method
		/// was accepted. Step 2 is the authentication status, step 3 the command reply and step 4
		/// the address remainder.
		/// </summary>
		private void ProcessSocks5Response(byte[] data, bool lineComplete)
		{
			switch (proxyState.Position)
			{
				case 1:
					if (data[1] == 2)
					{
						proxyState.Position = 2;
						SendSocks5Credentials();
					}
					else if (data[1] == 0)
					{
						proxyState.Position = 3;
						SendSocks5Command();
					}
					else
					{
						if (data[1] == 255)
							proxyState.Position = 0;
						throw new OpmlException(FirewallError, "Firewall error. Authentication method not accepted by server.");
					}
					break;
				case 2:
					if (data[1] != 0)
						throw new OpmlException(FirewallError, MessageFormatter.y<string, string, string>("Firewall error. User ", firewallSettings.GetUser(), " not accepted.", 'Ʌ', 617));
					proxyState.Position = 3;
					SendSocks5Command();
					break;
				case 3:
				{
					if (data[1] == 0)
					{
						ProcessSocks5ReplyHeader(data[3], data[4]);
						break;
					}
					string reason;
					try
					{
						// Codes of 9 and above fall outside socks5Errors, land in the catch and
						// are reported as Unassigned.
						reason = MessageFormatter2.r<object, object, object>((object)data[1], ": ", socks5Errors[(int)data[1]], '̅', '̌');
					}
					catch (Exception)
					{
						reason = data[1] + ": Unassigned";
					}
					throw new OpmlException(FirewallError, MessageFormatter.y<string, string, string>("Firewall error.", reason, ".", 'ɖ', 634));
				}
				case 4:
					ProcessSocks5Address(data);
					break;
			}
		}

		/// <summary>
		/// Reapplies the application's data setting, width and line mode after a proxy handshake
		/// has used its own framing.
		/// </summary>
		private void RestoreReadSettings()
		{
			socketImpl.SetData(proxyState.Buffer);
			socketImpl.SetWidth(proxyState.Offset);
			socketImpl.SetFlagG(singleLineMode);
		}

		/// <summary>
		/// Transport callback once the TCP link to the proxy or target is up, or failed when error
		/// is set. Without an active proxy it goes straight to CompleteConnection. Otherwise it
		/// saves the line mode and data setting into FileRecording and ReceivedBytes, sets framing
		/// for the proxy's reply (LineFeedBytes for HTTP, line mode for digest and NTLM, 8 bytes
		/// for SOCKS4, 2 for SOCKS5) and sends the first request.
		/// </summary>
		internal void OnFirewallConnected(OpmlException error)
		{
			if (error != null)
			{
				LogEvent("Remote host disconnected.", error);
				SetError(error);
				SetConnectionClosed(error);
				return;
			}

			UpdateLastActivity();
			OpenRecordFile();
			try
			{
				if (!(firewallSettings != null && firewallSettings.GetFirewallType() != 0 && firewallSettings.GetDivFlag()))
				{
					CompleteConnection();
				}
				else
				{
					FileRecording = socketImpl.HasFlagG();
					ReceivedBytes = socketImpl.GetData();
					socketImpl.SetFlagG(false);
					switch (firewallSettings.GetFirewallType())
					{
						case 1:
							socketImpl.SetData(SessionBase.LineFeedBytes);
							proxyState.Reader.Reset();
							proxyState.Key = null;
							SendHttpConnect();
							break;
						case 8:
							socketImpl.SetFlagG(true);
							proxyState.Reader.Reset();
							proxyState.Key = null;
							proxyState.Cipher.ResetAll();
							SendDigestConnect();
							break;
						case 4:
						case 5:
							socketImpl.SetFlagG(true);
							proxyState.Reader.Reset();
							proxyState.Key = null;
							SendNtlmConnect();
							break;
						case 2:
							socketImpl.SetData(SessionBase.EmptyBytes);
							socketImpl.SetWidth(8);
							SendSocks4Request();
							break;
						case 6:
							socketImpl.SetData(SessionBase.EmptyBytes);
							socketImpl.SetWidth(8);
							SendSocks4aRequest();
							break;
						case 3:
							proxyState.Position = 1;
							socketImpl.SetData(SessionBase.EmptyBytes);
							socketImpl.SetWidth(2);
							SendSocks5Greeting();
							break;
					}
				}
			}
			catch (OpmlException ex)
			{
				// A failure while sending the first request records the error, drops a blocking
				// connect to idle and stops the transport, ignoring errors while stopping.
				SetError(ex);
				if (connectKind == 1)
					state = 0;
				try
				{
					socketImpl.SetFlagPair(false, false);
				}
				catch (OpmlException)
				{
				}
			}
		}

		/// <summary>
		/// Transport callback for received data; nothing is done once an error is pending. While
		/// connected, a waiting ReadUntil takes the data until a line end or readLimit, and
		/// otherwise the data goes to dataStream. Listeners then get it, split by ExpectCount when
		/// that is set. Before that point, the data goes to the proxy parser.
		/// </summary>
		internal void ProcessIncoming(byte[] data, bool lineComplete)
		{
			if (PendingError != null)
				return;

			if (state == 2)
			{
				if (serverResponse == null)
				{
					Recorder.Put(data);
					if (lineComplete || readLimit > 0 && Recorder.GetLength() >= readLimit)
					{
						if (SendBuffer == null)
							serverResponse = Recorder.ToRawString();
						else
							serverResponse = BufferHelper.hT(Recorder.ToArray(), SendBuffer);
						Recorder.Reset();
						SetReadEnabled(false);
					}
				}
				else
				{
					try
					{
						if (dataStream != null)
							dataStream.WriteBytes(data);
					}
					catch (Exception ex)
					{
						SetError(ex);
					}
				}

				if (ExpectCount > 0)
					DeliverPendingInput(data, lineComplete);
				else
					RaiseDataReceived(data, lineComplete);
			}
			else
			{
				try
				{
					if (!(firewallSettings != null && firewallSettings.GetFirewallType() != 0 && firewallSettings.GetDivFlag()))
					{
						// Without an active proxy, data can arrive before the state becomes
						// connected. The loop waits until then and reprocesses the data, and it
						// stops early if the transport object changes or a disconnect starts.
						object marker = socketImpl.GetObject();
						while (marker == socketImpl.GetObject() && state != 3)
						{
							SocketHelper.x(SyncRoot, 100);
							if (state == 2)
							{
								ProcessIncoming(data, lineComplete);
								break;
							}
						}
					}
					else
					{
						// HTTP (type 1) forwards its own data after removing the CR, so it is
						// skipped here.
						if (firewallSettings.GetFirewallType() != 1)
							OnDataReceived(data);
						switch (firewallSettings.GetFirewallType())
						{
							case 1:
								ProcessHttpProxyResponse(data, lineComplete);
								break;
							case 8:
								ProcessDigestResponse(data, lineComplete);
								break;
							case 4:
							case 5:
								ProcessNtlmProxyResponse(data, lineComplete);
								break;
							case 2:
							case 6:
								ProcessSocks4Response(data, lineComplete);
								break;
							case 3:
								ProcessSocks5Response(data, lineComplete);
								break;
						}
					}
				}
				catch (OpmlException ex)
				{
					SetError(ex);
					if (connectKind == 1)
						state = 0;
					try
					{
						socketImpl.SetFlagPair(false, false);
					}
					catch (OpmlException)
					{
					}
				}
			}
		}

		protected virtual void OnDataReceived(byte[] data)
		{
		}

		/// <summary>
		/// A failure while connecting reports a closed connection with the pending error, or "Could
		/// not establish connection." when there is none. A drop in a later state is reported as a
		/// remote close.
		/// </summary>
		internal void OnConnectFailed(OpmlException error)
		{
			if (error != null)
				SetError(error);
			CloseRecordFile();
			handshakeStep = 0;
			if (state == 1)
				SetConnectionClosed(PendingError == null ? new OpmlException(ConnectionClosedError, "Could not establish connection.") : PendingError);
			else if (state != 0)
				OnRemoteClosed(PendingError);
			if (firewallSettings != null)
				firewallSettings.SetConnected(false);
		}

		/// <summary>
		/// Errors during a disconnect are reported only while the state is still connected.
		/// </summary>
		internal void OnDisconnectError(OpmlException error)
		{
			if (state == 2)
				ReportError(error);
		}

		/// <summary>
		/// In mode 1, a disconnect request is raised only after the TLS handshake has ended (step
		/// 3); otherwise only while connected.
		/// </summary>
		internal void CheckSslState()
		{
			bool raise = state == 2;
			if (TimeoutCounter == 1)
				raise = handshakeStep == 3;
			if (raise)
				MarkPendingDisconnect();
		}

		internal void ClearPendingDisconnect()
		{
			hasPendingDisconnect = false;
		}

		/// <summary>
		/// Builds the platform SslChannel, or the internal TlsConnection when IsSecurityBypassed.
		/// The internal engine gets the TLS 1.2 and 1.3 lists, ALPN, the weak-key policy,
		/// maxPacketSize as the minimum DH size and the CA paths. The engine is installed as the
		/// transport reader. With a positive timeout, the method waits until handshakeStep is 3 or
		/// the state changes. IsEchoEnabled stays true meanwhile, so a blocking ProcessConnection
		/// keeps waiting.
		/// </summary>
		private bool PerformSslHandshake(int timeout)
		{
			lock (SyncRoot)
			{
				bool internalTls = base.IsSecurityBypassed();
				try
				{
					IsEchoEnabled = true;
					IStreamReader channel;
					if (!internalTls)
					{
						channel = new SslChannel(sslClientMode, useDefaultCredentials, GetPriority(), GetLabel(), GetRank(), IsRunning, certChainFlags, includeCertChain);
						((SslChannel)channel).SetAlpnProtocols(proxyState.Label);
						// A cached session that belongs to the other engine type cannot be reused,
						// so it is dropped.
						if (sessionObject != null && !(sessionObject is SecurityContextHandle))
							sessionObject = null;
					}
					else
					{
						channel = new TlsConnection(sslClientMode, GetRank());
						TlsConnection tls = (TlsConnection)channel;
						tls.SetCipherSuites(tls12SignatureAlgorithms);
						tls.SetGroupList(ExpectedPattern);
						tls.SetSignatureSchemes(tls13SignatureAlgorithms);
						tls.SetPreferredGroups(tls13SupportedGroups);
						tls.SetOfferedCiphers(LastOutput);
						tls.SetAlpnList(proxyState.Label);
						tls.SetAllowWeakKeys(IsEof);
						tls.SetMinDhKeyBits(maxPacketSize);
						tls.SetCertificateStorePath(Arguments);
						if (sessionObject != null && !(sessionObject is CacheEntry))
							sessionObject = null;
					}
					// Checked after the engine is chosen because the two engines accept different
					// suite formats.
					ValidateCipherSuites(internalTls, sslCipherSuites);
					channel.SetSink(this);
					channel.SetOwner(sslCertificate);
					channel.SetFlag(IsEnabled());
					channel.SetObject(sessionObject);
					channel.SetCursor(credentialCache);
					channel.SetPosition(sslProtocols);
					channel.SetLabel(sslClientMode ? GetRemoteHost() : GetLocalHost());
					channel.SetFlagEnabled(IsRunning);
					channel.SetFlagVisible(internalTls ? IsReady : includeCertChain);
					channel.SetName(sslCipherSuites);
					channel.SetFlagStrict(sslRenegotiation);
					socketImpl.SetReader(channel);

					if (timeout > 0)
					{
						// For example, timeout 20 puts endTime 20000 units after ArrayCopier2.x(),
						// and each wait uses only the time left.
						long endTime = ArrayCopier2.x() + timeout * 1000;
						int startState = state;
						while (handshakeStep != 3 && state == startState)
							WaitForMilliseconds((int)(endTime - ArrayCopier2.x()));

						// A drop to idle during the wait rethrows the engine's own error when it
						// has one; otherwise it throws ConnectionClosedError.
						if (state == 0)
						{
							if (!internalTls)
							{
								SslChannel ssl = (SslChannel)channel;
								if (ssl.GetError() != null)
									throw ssl.GetError();
							}
							else
							{
								TlsConnection tls = (TlsConnection)channel;
								if (tls.lastError != null)
									throw tls.lastError;
							}
							throw new OpmlException(ConnectionClosedError, "Remote host disconnected during SSL negotiation.");
						}

						if (!internalTls)
							authHeader = ((SslChannel)channel).GetNegotiatedProtocol();
						else
							authHeader = ((TlsConnection)channel).GetSelectedAlpn();
					}
					return true;
				}
				finally
				{
					IsEchoEnabled = false;
				}
			}
		}

		/// <summary>
		/// "*" after NormalizeValue accepts any suite. Otherwise each semicolon-separated entry
		/// must be a known suite name for the internal engine, or be accepted by TryParseUint for
		/// the platform engine. The first bad entry throws 202.
		/// </summary>
		public void ValidateCipherSuites(bool internalTls, string suites)
		{
			if (BufferHelper.EqualsOrdinal(MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(suites, 120, '\u001A'), "*"))
				return;

			string[] list = BufferHelper.Y(suites, ";", true);
			for (int i = 0; i < list.Length; i++)
			{
				bool valid;
				if (internalTls)
				{
					valid = TlsCipherSuite.FindIdByName(list[i]) > 0;
				}
				else
				{
					uint cipherId = 0u;
					valid = TryParseUint(MelmeTro.unauth_rst.NormalizeName<string>(list[i], 406, 448), ref cipherId);
				}
				if (!valid)
					throw new OpmlException(202, MessageFormatter.y<string, string, string>("Invalid SSLEnabledCipherSuites Value: ", list[i], ".", 'ȳ', 543));
			}
		}

		/// <summary>
		/// Logs the firewall and remote connection events before the TLS step and the switch to the
		/// connected state.
		/// </summary>
		private void CompleteConnection()
		{
			UpdateLastActivity();
			if (firewallSettings != null && firewallSettings.GetFirewallType() != 0 && firewallSettings.GetDivFlag())
				LogEvent("Firewall connection complete.", null);
			LogEvent("Remote host connection complete.", null);
			FinishConnection();
		}

		/// <summary>
		/// Reads stay paused during the TLS step. The timeout is the session timeout while a
		/// deadline runs, otherwise 20, and a positive ConnectionTimeout overrides both. Mode 1
		/// runs the handshake now. Mode 2 at step 1 sets CrLfBytes as the transport data, turns
		/// reads on and returns to wait for a reply, then runs the handshake at step 2; at any
		/// other step it connects without TLS. Other modes skip TLS.
		/// </summary>
		private void FinishConnection()
		{
			try
			{
				socketImpl.SetFlagR(false);
				bool success = true;
				int timeout = DeadlineTicks != 0L ? TimeoutValue : 20;
				if (GetConnectTimeout() > 0)
					timeout = GetConnectTimeout();

				switch (effectiveMode)
				{
					case 1:
						success = PerformSslHandshake(timeout);
						break;
					case 2:
						switch (handshakeStep)
						{
							case 1:
								handshakeStep = 2;
								socketImpl.SetData(SessionBase.CrLfBytes);
								socketImpl.SetFlagR(true);
								return;
							case 2:
								success = PerformSslHandshake(timeout);
								break;
						}
						break;
				}

				if (success)
				{
					// On success, the application framing is restored, the state becomes connected
					// and reads resume according to IsOpen.
					RestoreReadSettings();
					SetConnectionClosed(null);
					socketImpl.SetFlagR(IsOpen);
					SocketHelper.J(SyncRoot);
				}
			}
			catch (Exception ex)
			{
				// Any failure records the error, reports the connection closed with that error and
				// stops the transport.
				SetError(ex);
				SetConnectionClosed(base.GetError());
				try
				{
					socketImpl.SetFlagPair(false, false);
				}
				catch (OpmlException)
				{
				}
			}
		}

		/// <summary>
		/// Loops on SyncRoot while no error is pending and eventQueue is not idle. Callers queue an
		/// event first, so they return only after the worker thread has run it.
		/// </summary>
		internal void PumpEvents()
		{
			SocketHelper.J(SyncRoot);
			while (PendingError == null && !eventQueue.IsIdle())
				SocketHelper.x(SyncRoot, 20);
		}

		/// <summary>
		/// Buffers data in OutputRecorder and hands it on in ExpectCount-sized pieces with
		/// lineComplete false. For example, ExpectCount 4 with 10 bytes buffered delivers 4 and 4
		/// bytes and keeps 2. With ExpectCount 0, everything goes out in one piece with the
		/// caller's flag. IsLoggingEnabled marks a delivery in progress, so SetPendingInputLimit
		/// does not re-enter.
		/// </summary>
		private void DeliverPendingInput(byte[] data, bool lineComplete)
		{
			IsLoggingEnabled = true;
			try
			{
				if (data != null && data.Length > 0)
					OutputRecorder.Append(data);

				while (OutputRecorder.GetLength() >= ExpectCount && OutputRecorder.GetLength() > 0)
				{
					if (ExpectCount > 0)
					{
						byte[] chunk = OutputRecorder.Slice(0, ExpectCount);
						OutputRecorder = OutputRecorder.RemoveRange(0, ExpectCount);
						RaiseDataReceived(chunk, false);
					}
					else
					{
						data = OutputRecorder.ToArray();
						OutputRecorder.Reset();
						RaiseDataReceived(data, lineComplete);
					}
				}
			}
			finally
			{
				IsLoggingEnabled = false;
			}
		}

		/// <summary>
		/// Closes without blocking, ignores errors and always raises the interrupted event.
		/// </summary>
		public override void Interrupt()
		{
			lock (SyncRoot)
			{
				try
				{
					ProcessConnection(false, false);
				}
				catch (OpmlException)
				{
				}
				RaiseInterrupted();
			}
		}

		internal void NotifyStatus(string text)
		{
			WriteBase(text);
		}

		public virtual void OnModeChanged()
		{
		}

		/// <summary>
		/// Off the worker thread, the text is queued and the caller waits until the worker has
		/// delivered it. On the worker thread, or with no worker, it goes straight to baseSink.
		/// </summary>
		public virtual void WriteBase(string text)
		{
			if (WorkerThread != null && (object)SocketHelper.P() != (object)WorkerThread)
			{
				eventQueue.QueueCancel(text);
				PumpEvents();
			}
			else if (baseSink != null)
			{
				baseSink.WriteBase(text);
			}
		}

		internal void ForwardVerify(byte[] certData, string first, string second, string third, bool[] accept)
		{
			WriteBaseBinary(certData, first, second, third, accept);
		}

		/// <summary>
		/// Decides server certificate acceptance in accept[0], keeping a true value set by the
		/// caller. acceptAnyServerCert accepts. Otherwise a non-empty clientCertificate, then
		/// secondarySslCertificate, accepts when its g() bytes equal the "*" bytes or the received
		/// certificate's bytes. The received certificate is cached for GetCachedSslCertificate, and
		/// the sink gets the last word on accept.
		/// </summary>
		public virtual void WriteBaseBinary(byte[] certData, string first, string second, string third, bool[] accept)
		{
			if (WorkerThread != null && (object)SocketHelper.P() != (object)WorkerThread)
			{
				eventQueue.QueueWrite(certData, first, second, third, accept);
				PumpEvents();
				return;
			}

			CertificateHolder trusted = GetClientCertificate();
			CertificateHolder received = new CertificateHolder(certData);
			if (acceptAnyServerCert)
			{
				accept[0] = true;
			}
			else if (trusted != null)
			{
				byte[] trustedBytes = trusted.g();
				if (!accept[0] && trustedBytes.Length > 0)
				{
					if (BufferHelper.c(trustedBytes, wildcardBytes))
						accept[0] = true;
					else
						accept[0] = BufferHelper.c(trustedBytes, received.g());
				}
			}

			if (!accept[0] && secondarySslCertificate != null)
			{
				byte[] secondaryBytes = secondarySslCertificate.g();
				if (secondaryBytes.Length > 0)
				{
					if (BufferHelper.c(secondaryBytes, wildcardBytes))
						accept[0] = true;
					else
						accept[0] = BufferHelper.c(secondaryBytes, received.g());
				}
			}

			proxyState.Writer = received;
			if (baseSink != null)
				baseSink.WriteBaseBinary(certData, first, second, third, accept);
		}

		/// <summary>
		/// On success, keeps the engine's session for reuse and disposes an earlier, different
		/// session. On failure, records the error and closes. In either case the outcome is
		/// reported, and handshakeStep 3 ends the wait in PerformSslHandshake.
		/// </summary>
		internal void OnSslHandshakeComplete(OpmlException error)
		{
			if (WorkerThread != null && (object)SocketHelper.P() != (object)WorkerThread)
			{
				eventQueue.QueueDetach(error);
				PumpEvents();
				return;
			}

			if (error == null)
			{
				LogEvent("SSL handshake complete.", PendingError);
				if (socketImpl.GetReader() != null)
				{
					object session = socketImpl.GetReader().ReadObject();
					if (session != null && !MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(session, sessionObject, 18, ReadOnlyError))
					{
						if (disposableSession is IDisposable)
							((IDisposable)disposableSession).Dispose();
						disposableSession = session;
					}
					sessionObject = session;
				}
			}
			else
			{
				SetError(error);
				LogEvent("SSL connection broken.", PendingError);
				try
				{
					ProcessConnection(false, false);
				}
				catch (OpmlException)
				{
				}
			}

			if (state == 2 || error != null)
				SetConnectionClosed(error);
			handshakeStep = 3;
		}

		internal void ResetHandshakeStep()
		{
			handshakeStep = 0;
		}

		/// <summary>
		/// Moves to the worker thread like the other callbacks, then logs the outcome and finishes
		/// through FinishSsl.
		/// </summary>
		internal void OnSslAuthResult(OpmlException error, object first, object second)
		{
			if (WorkerThread != null && (object)SocketHelper.P() != (object)WorkerThread)
			{
				eventQueue.QueueAttach(error, first, second);
				PumpEvents();
				return;
			}

			if (error != null)
			{
				SetError(error);
				LogEvent("SSL connection broken.", PendingError);
			}
			else
			{
				LogEvent("SSL handshake complete.", PendingError);
			}
			FinishSsl(error, first, second, false);
		}

		internal void OnSslFailure(OpmlException error, object first, object second)
		{
			if (error != null)
			{
				SetError(error);
				LogEvent("SSL connection broken.", PendingError);
			}
			else
			{
				LogEvent("SSL handshake complete.", PendingError);
			}
			FinishSsl(error, first, second, true);
		}

		/// <summary>
		/// With no pending error, sets transport flag Q and calls Seek; otherwise closes. The
		/// outcome is reported and handshakeStep is set to 3.
		/// </summary>
		internal void FinishSsl(OpmlException error, object first, object second, bool failure)
		{
			if (PendingError == null)
			{
				socketImpl.SetFlagQ(true);
				socketImpl.Seek();
			}
			else
			{
				try
				{
					ProcessConnection(false, false);
				}
				catch (OpmlException)
				{
				}
			}

			if (PendingError == null)
			{
				socketImpl.SetFlagQ(true);
				socketImpl.Seek();
			}
			else
			{
				try
				{
					ProcessConnection(false, false);
				}
				catch (OpmlException)
				{
				}
			}

			if (state == 2 || error != null)
				SetConnectionClosed(error);
			handshakeStep = 3;
		}

		private void MarkPendingDisconnect()
		{
			hasPendingDisconnect = true;
			RaiseDisconnectRequested();
		}

		/// <summary>
		/// Status events move to the worker thread only when hf13FireConnectionStatusFromMainThread
		/// (proxyState.IsDone) is on. A null error reports code 0 and "OK".
		/// </summary>
		public void LogEvent(string message, OpmlException error)
		{
			if (proxyState.IsDone && WorkerThread != null && (object)SocketHelper.P() != (object)WorkerThread)
			{
				eventQueue.QueueLookup(message, error);
				PumpEvents();
				return;
			}

			if (error == null)
				RaiseStatus(message, 0, "OK", "");
			else
				RaiseStatus(message, error.GetCode(), error.FormatMessage(), "");
		}

		/// <summary>
		/// Reports the result of a connect: a null error means connected (state 2), anything else
		/// means idle. After a successful proxy connection, a disconnect-request event is also
		/// raised through MarkPendingDisconnect.
		/// </summary>
		public void SetConnectionClosed(OpmlException error)
		{
			if (WorkerThread != null && (object)SocketHelper.P() != (object)WorkerThread)
			{
				eventQueue.QueueDescribe(error);
				PumpEvents();
				return;
			}

			state = error == null ? 2 : 0;
			if (firewallSettings != null)
				firewallSettings.SetConnected(state == 2);

			if (error != null)
			{
				RaiseConnectionError(error.GetCode(), error.FormatMessage());
			}
			else
			{
				RaiseConnectionError(0, "OK");
				if (firewallSettings != null && firewallSettings.GetFirewallType() != 0 && firewallSettings.GetDivFlag())
					MarkPendingDisconnect();
			}
		}

		/// <summary>
		/// Resets the handshake and state to idle before raising the closed event, so handlers see
		/// the instance ready for a new connect.
		/// </summary>
		public void OnRemoteClosed(OpmlException error)
		{
			if (WorkerThread != null && (object)SocketHelper.P() != (object)WorkerThread)
			{
				eventQueue.QueueDrop(error);
				PumpEvents();
				return;
			}

			handshakeStep = 0;
			state = 0;
			if (firewallSettings != null)
				firewallSettings.SetConnected(false);
			LogEvent("Remote host disconnected.", error);
			if (error != null)
				RaiseClosed(error.GetCode(), error.FormatMessage());
			else
				RaiseClosed(0, "OK");
		}

		/// <summary>
		/// The event methods forward to the extended sink only when one is registered. Subclasses
		/// can override them to receive events directly.
		/// </summary>
		public virtual void RaiseConnectionError(int code, string text)
		{
			if (proxyState.Options != null)
				proxyState.Options.WriteExtTag(code, text);
		}

		public virtual void RaiseStatus(string message, int code, string text, string extra)
		{
			if (proxyState.Options != null)
				proxyState.Options.WriteExtNamed(message, code, text);
		}

		public virtual void RaiseDataReceived(byte[] data, bool lineComplete)
		{
			if (proxyState.Options != null)
				proxyState.Options.WriteExtBytes(data, lineComplete);
		}

		/// <summary>
		/// Empty hook; this class never raises it.
		/// </summary>
		public virtual void RaiseFirewallEvent(int code, byte[] data)
		{
		}

		public override void OnErrorReported(int code, string text)
		{
			if (proxyState.Options != null)
				proxyState.Options.WriteExtValue(code, text);
		}

		public virtual void RaiseDisconnectRequested()
		{
			if (proxyState.Options != null)
				proxyState.Options.FlushExt();
		}

		public virtual void RaiseClosed(int code, string text)
		{
			if (proxyState.Options != null)
				proxyState.Options.WriteExtKey(code, text);
		}

		#region Static member initializers

		/// <summary>
		/// Builds the SOCKS reply texts used for error messages and the wildcard bytes used in
		/// certificate matching.
		/// </summary>
		static ProxySocket()
		{
			socks5Errors = new string[9];
			socks5Errors[0] = "";
			socks5Errors[1] = "General SOCKS server failure.";
			socks5Errors[2] = "Connection not allowed by ruleset.";
			socks5Errors[3] = "Network unreachable.";
			socks5Errors[4] = "Host unreachable.";
			socks5Errors[5] = "Connection refused.";
			socks5Errors[6] = "TTL expired.";
			socks5Errors[7] = "Command not supported.";
			socks5Errors[8] = "Address type not supported.";
			socks4Errors = new string[4];
			socks4Errors[0] = "";
			socks4Errors[1] = "Request rejected or failed.";
			socks4Errors[2] = "Request rejected because SOCKS server cannot connect to identd on the client.";
			socks4Errors[3] = "Request rejected because the client program and identd report different user-ids.";

			wildcardBytes = BufferHelper.Ux("*");
		}
		#endregion
	}
}
