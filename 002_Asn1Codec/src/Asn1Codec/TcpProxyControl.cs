/*
 * Runs a TCP client connection that reaches its target directly or through an HTTP CONNECT tunnel
 * (Basic, NTLM/Negotiate or Digest) or a SOCKS 4, 4a or 5 proxy, and can then negotiate TLS before
 * the connection is reported open. Connect and ConnectInternal point the Transport2 session at the
 * target or at the proxy. OnFirewallDisconnect, OnDataReceived and OnConnectFailed then drive the
 * proxy handshake through firewallStage, and CompleteConnection hands over to StartSsl and
 * NegotiateSsl. connectionState (0 closed, 1 connecting, 2 open, 3 while a disconnect is under
 * way) gates the setters and sends, many of which lock SyncRoot. Events go to the sink given to
 * SetEventSink, and callbacks made off WorkerThread are queued on the dispatcher and waited for.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;

namespace Asn1Codec
{
	/// <summary> 
	/// A TCP client component that supports HTTP or SOCKS firewalls.
	/// </summary> 
	internal class TcpProxyControl : ExpectSession, ISocketEvents, AlertSinkBase
	{
		/// <summary>
		/// Numeric codes carried by MimeCodecException. Among these, the code below throws 100,
		/// 101, 104, 106, 107, 211, 212, 223, 281, 1105 and 1117 from the matching setters and
		/// state checks, and 32000 when the connection closes during a wait.
		/// </summary>
		public const int RemotePortErrorCode = 100;
		public const int RemoteHostErrorCode = 101;
		public const int ConnectedErrorCode = 102;
		public const int ConnectingErrorCode = 104;
		public const int SetStatusText = 106;
		public const int LocalHostErrorCode = 107;
		public const int ErrorCode109 = 109;
		public const int ErrorCode112 = 112;
		public const int ErrorCode113 = 113;
		public const int ErrorCode116 = 116;
		public const int ErrorCode117 = 117;
		public const int ErrorCode135 = 135;
		public const int ErrorCode143 = 143;
		public const int InvalidStateErrorCode = 211;
		public const int ConnectedStateErrorCode = 212;
		public const int MissingPrivateKeyErrorCode = 223;
		public const int ErrorCode276 = 276;
		public const int MissingCertificateErrorCode = 281;
		public const int ErrorCode282 = 282;
		public const int MillisecondsPerSecond = 1000;
		public const int AlreadyConnectingErrorCode = 1105;
		public const int NotConnectedErrorCode = 1117;
		public const int ErrorCode1118 = 1118;
		public const int ErrorCode1120 = 1120;
		public const int ErrorCode13001 = 13001;
		public const int ModuleCountCode = 13003;
		public const int ConnectionClosedCode = 32000;
		/// <summary>
		/// FirewallErrorCode (118) is the code for the proxy-handshake failures detected below. The
		/// Firewall* values are the proxy types that OnFirewallDisconnect and OnDataReceived switch
		/// on, with 0 meaning a direct connection.
		/// </summary>
		public const int FirewallErrorCode = 118;
		public const int FirewallNone = 0;
		public const int FirewallTunnel = 1;
		public const int FirewallSocks4 = 2;
		public const int FirewallSocks5 = 3;
		public const int FirewallNtlm = 4;
		public const int FirewallNegotiate = 5;
		public const int FirewallDigest = 8;
		public const int FirewallSocks4a = 6;
		public const int FirewallOther = 7;
		/// <summary>
		/// Each protocol flag occupies two adjacent bits (SSL 2 is 0xC, TLS 1.3 is 0x3000), so a
		/// combined value is a bitwise OR. SetSslEnabledProtocols tests the whole TLS 1.3 pair.
		/// </summary>
		public const int ProtocolSsl2 = 12;
		public const int ProtocolSsl3 = 48;
		public const int ProtocolTls1 = 192;
		public const int ProtocolTls11 = 768;
		public const int ProtocolTls12 = 3072;
		public const int ProtocolTls13 = 12288;
		/// <summary>
		/// Values for firewallStartMode and startMode. UpdateState turns 0 into 1, and StartSsl
		/// treats 1 as TLS at once, 2 as TLS after an explicit phase change and 3 as no TLS.
		/// </summary>
		public const int SslStartAutomatic = 0;
		public const int SslStartImplicit = 1;
		public const int SslStartExplicit = 2;
		public const int SslStartNone = 3;
		/// <summary>
		/// Type bytes that EncodeAddress writes at index 0; they match the SOCKS 5 address types
		/// for IPv4 and host name.
		/// </summary>
		private const byte AddressIPv4 = 1;
		private const byte AddressDomain = 3;
		/// <summary>
		/// Named forms of the connectionState values; the code below compares against the bare
		/// numbers. The value 3 is what ConnectInternal assigns while a disconnect is in progress.
		/// </summary>
		private const int StateClosed = 0;
		private const int StateConnecting = 1;
		private const int StateConnected = 2;
		private const int StateListening = 3;
		/// <summary>
		/// Named forms of connectionPhase. NegotiateSsl and RaiseConnectedIfReady wait for 3,
		/// StartSsl moves an explicit start from 1 to 2, and CloseForRetry, ResetSslPhase and
		/// disconnects return it to 0.
		/// </summary>
		private const int SslPhaseNone = 0;
		private const int SslPhaseRequested = 1;
		private const int SslPhaseNegotiating = 2;
		private const int SslPhaseComplete = 3;
		private const int SslPhaseClosed = 4;
		/// <summary>
		/// Named forms of firewallStage. The NTLM handler reads a chunk length in stage 6 and the
		/// digest handler reads one in stage 7.
		/// </summary>
		private const int StageIdle = 0;
		private const int StageStatusLine = 1;
		private const int StageHeaders = 2;
		private const int StageBody = 3;
		private const int StageConnect = 4;
		private const int StageFinal = 5;
		private const int StageDone = 6;
		private const int DigestIdle = 0;
		private const int DigestStatusLine = 1;
		private const int DigestHeaders = 2;
		private const int DigestBody = 3;
		private const int DigestConnect = 4;
		private const int DigestFinal = 5;
		private const int DigestDone = 6;
		private const int DigestChunkLength = 7;
		/// <summary>
		/// connectMode is 1 when ConnectInternal was told to wait for the state change and 2
		/// otherwise. Failures during the proxy handshake reset connectionState to 0 only in mode
		/// 1.
		/// </summary>
		private const int ConnectModeBlocking = 1;
		private const int ConnectModeAsync = 2;
		private const string HttpVersion = "HTTP/1.0";
		/// <summary>
		/// SOCKS 4 reply code for a granted request. Other reply codes index socks4Errors after
		/// this value is subtracted.
		/// </summary>
		private const int Socks4Granted = 90;
		private const string InternalProvider = "Internal";
		/// <summary>
		/// Reply-text tables built in the static constructor. wildcardBytes is the encoded "*" that
		/// Authorize treats as accepting any certificate.
		/// </summary>
		private static string[] socks5Errors;
		private static string[] socks4Errors;
		private static byte[] wildcardBytes;
		/// <summary>
		/// Requested read state. It is applied to Transport2 at once only while open (state 2);
		/// otherwise StartSsl applies it when the connection completes.
		/// </summary>
		private bool receiveEnabled;
		private bool singleLineMode;
		private string remoteHost;
		protected internal int localPort;
		protected internal string localHost;
		protected internal bool GracefulShutdown;
		/// <summary>
		/// Partial text of a SOCKS 5 bound address, kept between ParseSocks5Address and
		/// HandleSocks5Address. It is null when no address is wanted, empty for a host name, an
		/// IPv4 first octet plus a dot, or an IPv6 first byte in hex plus a colon.
		/// </summary>
		private string socksBoundHost;
		protected ISocketSession Transport2;
		protected internal string Domain;
		/// <summary>
		/// Created on the first BuildNtlmToken call and reused for later tokens. The log, unwrap
		/// and wrap methods depend on it existing.
		/// </summary>
		private NtlmClient ntlmClient;
		protected internal bool useSystemSspi;
		protected internal bool extendedProtection;
		protected internal int reconnectPort;
		protected internal FirewallSettings2 firewallSettings;
		/// <summary>
		/// Transport line-mode flag saved by OnFirewallDisconnect before proxy negotiation. It is
		/// restored together with savedEol when the digest proxy accepts the tunnel.
		/// </summary>
		private bool savedQueueBusy;
		/// <summary>
		/// Collects incoming bytes both for a pending ReceiveText and for each line of a proxy
		/// reply, so the paths clear it before use.
		/// </summary>
		private ByteBuffer6 lineBuffer;
		/// <summary>
		/// Holds the HTTP tunnel's status line while it is read. For NTLM it holds the challenge
		/// token from Proxy-Authenticate that ProcessNtlmBody answers.
		/// </summary>
		private ByteBuffer6 proxyBuffer;
		private bool firewallListener;
		private bool statusFromMainThread;
		private OutputStream outputStream;
		protected internal bool closeStreamAfterTransfer;
		private bool sendEnabled;
		private bool readingFile;
		private bool sslBlocking;
		/// <summary>
		/// Backs GetSslCipherStrength, which NegotiateSsl passes to SslConnection; 40 by default.
		/// </summary>
		internal int maxLineLength;
		internal int sslSecurityFlags;
		internal int certChainFlags;
		/// <summary>
		/// True while NegotiateSsl runs. ConnectInternal's wait loop keeps waiting while it is set,
		/// even after connectionState has changed.
		/// </summary>
		private bool negotiatingSsl;
		/// <summary>
		/// Last handler session object kept by OnSslHandshakeComplete. It is disposed when replaced
		/// and in CheckInterrupt.
		/// </summary>
		private object sessionObject;

		public string sslCipherList;
		/// <summary>
		/// Holds the enabled-protocol flags that GetSslEnabledProtocols returns and NegotiateSsl
		/// passes to SetEnabledVersions. The default 4032 is 192 + 768 + 3072, the TLS 1.0, 1.1 and
		/// 1.2 flags OR'd together.
		/// </summary>
		public int receiveBufferSize;
		/// <summary>
		/// Backs GetConnectionTimeout and SetConnectionTimeout, and is passed to HandshakeSession
		/// through K; 1024 by default.
		/// </summary>
		public int maxTransferRate;
		private string alpnProtocols;
		private string dheGroups;
		public string sslProviderName;
		private Certificate clientCertificate;
		protected internal Certificate serverCertificate;
		protected internal Certificate sslCertificateStore;
		protected internal int connectionPhase;
		protected internal int startMode;
		private bool sslClientMode;
		private bool reuseSslSession;
		private bool acceptAnyServerCert;
		private bool sslRenegotiation;
		private AlertSinkBase alertSink;
		/// <summary>
		/// Null while ReceiveText waits; OnDataReceived fills it. While it is non-null, incoming
		/// data goes to outputStream instead of lineBuffer.
		/// </summary>
		protected internal string responseLine;
		private string responseEncoding;
		protected internal bool useDefaultCredentials;
		/// <summary>
		/// Byte count that completes a pending ReceiveText before a line end arrives. 0 means the
		/// read waits for the line end only.
		/// </summary>
		private int expectedLength;
		private ByteBuffer6 chunkBuffer;
		private bool resetState;

		private int connectionState;
		/// <summary>
		/// Step of the current proxy handshake. Each handler reads and advances it, and
		/// ConnectInternal resets it to 0 on every connect.
		/// </summary>
		private int firewallStage;
		private string kerberosSpn;
		private byte[] firewallData;
		private byte[] savedEol;
		private DigestAuthenticator2 digest;
		private string proxyExceptions;
		/// <summary>
		/// Body bookkeeping for a proxy's 401/407 reply: contentLength is the announced or chunk
		/// length, chunkBytesRead the bytes counted so far, and chunked whether Transfer-Encoding
		/// is chunked.
		/// </summary>
		private int contentLength;
		private bool chunked;
		private byte[] proxyResponse;
		private OperationDispatcher dispatcher;
		private CertificateBase remoteCertificate;
		private SessionStore sessionStore;
		/// <summary>
		/// Session object from the last handshake, handed to the next handler for reuse.
		/// NegotiateSsl drops it if it belongs to the other TLS engine.
		/// </summary>
		private object sslSession;
		private string tls12SignatureAlgorithms;
		private bool allowWeakDhKeys;
		private bool sslUseDefaultCredentials;
		private bool includeCertChain;
		/// <summary>
		/// Receives every Raise* event. It is null after Finish, which silences those events.
		/// </summary>
		private ISocketEventSink eventSink;
		private bool proxyAuthEnabled;
		private bool processingChunks;
		private string errorEncoding;
		protected internal int remotePort;
		protected internal int bufferSize;
		protected internal int connectMode;
		protected internal int firewallStartMode;
		protected internal int connectionTimeout;
		/// <summary>
		/// connectTimeoutTicks is the timeout used by timed operations, and connectTimeoutSet is
		/// non-zero while a deadline is in force. The connect, send and read wrappers call
		/// CloseForRetry only when connectTimeoutSet is 0, and zero it again afterwards.
		/// </summary>
		protected internal int connectTimeoutTicks;
		protected internal long connectTimeoutSet;
		protected internal int readCount;
		/// <summary>
		/// When positive, incoming data is re-cut into blocks of exactly this size before
		/// RaiseDataReceived; chunkBuffer holds the remainder.
		/// </summary>
		protected internal int chunkSize;
		protected internal int chunkBytesRead;
		protected internal bool useNtlmV2Flag;
		protected internal bool noLmResponseNtlmV1;


		/// <summary> 
		/// Initializes a new instance of the class. 
		/// </summary> 
		public TcpProxyControl(object ac, object ad) : this(ac, (Socket)null, ad)
		{
		}

		/// <summary> 
		/// Initializes a new instance of the class with an existing socket.
		/// </summary>
		public TcpProxyControl(object ac, Socket ad, object af) : base(af)
		{
			// Fields are set one by one to their defaults before any transport exists.
			// SetEventSink, the dispatcher and Transport2 come last, with the dispatcher created
			// before the RelayConnection that receives this instance.
			connectionState = 0;
			firewallStage = 0;
			connectMode = 0;
			this.receiveEnabled = true;
			base.ReceiveBuffer = EmptyByteArrays.bcg;
			this.bufferSize = 2048;
			remotePort = 0;
			this.remoteHost = "";
			localPort = 0;
			this.localHost = "";
			this.GracefulShutdown = false;
			this.socksBoundHost = "";
			this.Transport2 = null;
			this.Domain = "";
			this.ntlmClient = null;
			noLmResponseNtlmV1 = true;
			this.useSystemSspi = false;
			this.extendedProtection = false;
			reconnectPort = 0;
			kerberosSpn = "";
			this.firewallSettings = new FirewallSettings2();
			firewallData = EmptyByteArrays.bcg;
			this.savedQueueBusy = false;
			savedEol = EmptyByteArrays.bcg;
			digest = new DigestAuthenticator2();
			proxyExceptions = "";
			this.lineBuffer = new ByteBuffer6();
			this.proxyBuffer = new ByteBuffer6();
			contentLength = 0;
			chunkBytesRead = 0;
			chunked = false;
			proxyResponse = EmptyByteArrays.bcg;
			this.firewallListener = false;
			dispatcher = null;
			this.statusFromMainThread = false;
			this.outputStream = null;
			this.closeStreamAfterTransfer = true;
			this.sendEnabled = true;
			this.readingFile = false;
			this.sslBlocking = false;
			readCount = 0;
			connectionTimeout = 0;
			this.maxLineLength = 40;
			this.sslSecurityFlags = 0;
			this.certChainFlags = 0;
			this.negotiatingSsl = false;
			this.sessionObject = null;
			this.sslCipherList = "*";
			receiveBufferSize = 4032;
			this.maxTransferRate = 1024;
			remoteCertificate = null;
			sessionStore = null;
			sslSession = null;
			tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha224-rsa,sha224-dsa,sha256-rsa,sha256-dsa,sha384-rsa,sha384-dsa,sha512-rsa,sha512-dsa";
			this.alpnProtocols = "";
			ServerBanner = "";
			allowWeakDhKeys = false;
			ClientBanner = "rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512";
			this.dheGroups = "ffdhe_2048,ffdhe_3072";
			this.sslProviderName = "*";
			this.clientCertificate = null;
			this.serverCertificate = null;
			this.sslCertificateStore = null;
			connectionPhase = 0;
			// 3 means no TLS, so a new control connects in plain TCP until another start mode is
			// set.
			this.firewallStartMode = 3;
			startMode = 3;
			this.sslClientMode = true;
			sslUseDefaultCredentials = false;
			this.reuseSslSession = false;
			useNtlmV2Flag = false;
			includeCertChain = true;
			this.acceptAnyServerCert = false;
			this.sslRenegotiation = true;
			this.alertSink = null;
			this.responseLine = "";
			this.responseEncoding = null;
			eventSink = null;
			this.useDefaultCredentials = true;
			proxyAuthEnabled = false;
			expectedLength = 0;
			chunkSize = 0;
			this.chunkBuffer = new ByteBuffer6();
			processingChunks = false;
			errorEncoding = "UTF-8";
			// LogPrefix carries the semicolon-separated CA bundle paths. The CACertFilePaths
			// option reads and writes it, and NegotiateSsl passes it to HandshakeSession.
			base.LogPrefix = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
			this.resetState = false;
			SetEventSink(ac);
			this.firewallStartMode = 3;
			dispatcher = new OperationDispatcher(this);
			// ad may be null. With a socket, the remote host and port are taken from it through
			// ArrayCopyHelper so the getters reflect the existing connection.
			Transport2 = new RelayConnection(this, ad, af);
			if (ad != null)
			{
				remoteHost = ArrayCopyHelper.U(ad);
				remotePort = ArrayCopyHelper.w(ad);
			}
			// ap is true off Windows NT, on major versions below 6 and on exactly 6.0. For
			// example, 6.1 gives ap false, so extendedProtection, which BuildNtlmToken passes to
			// NtlmClient, starts enabled on 6.1 and later.
			bool ap = Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version.Major <= 6
				&& (Environment.OSVersion.Version.Major != 6 || !(Environment.OSVersion.Version.Minor > 0));
			if (!ap)
			{
				extendedProtection = true;
			}
		}


		/// <summary>
		/// Puts the configuration back to the constructor's defaults while keeping Transport2, the
		/// dispatcher and both event sinks. Unlike the constructor, it also clears singleLineMode,
		/// TimeoutCounter and LastActivityTime.
		/// </summary>
		public virtual void ResetDefaults()
		{
			connectionState = 0;
			firewallStage = 0;
			connectMode = 0;
			this.receiveEnabled = true;
			base.ReceiveBuffer = EmptyByteArrays.bcg;
			this.bufferSize = 2048;
			this.singleLineMode = false;
			remotePort = 0;
			this.remoteHost = "";
			localPort = 0;
			this.localHost = "";
			this.GracefulShutdown = false;
			this.socksBoundHost = "";
			this.Domain = "";
			this.ntlmClient = null;
			noLmResponseNtlmV1 = true;
			this.useSystemSspi = false;
			this.extendedProtection = false;
			reconnectPort = 0;
			kerberosSpn = "";
			this.firewallSettings = new FirewallSettings2();
			firewallData = EmptyByteArrays.bcg;
			this.savedQueueBusy = false;
			savedEol = EmptyByteArrays.bcg;
			digest = new DigestAuthenticator2();
			proxyExceptions = "";
			this.lineBuffer = new ByteBuffer6();
			this.proxyBuffer = new ByteBuffer6();
			contentLength = 0;
			chunkBytesRead = 0;
			chunked = false;
			proxyResponse = EmptyByteArrays.bcg;
			this.firewallListener = false;
			this.statusFromMainThread = false;
			this.outputStream = null;
			this.closeStreamAfterTransfer = true;
			this.sendEnabled = true;
			this.readingFile = false;
			this.sslBlocking = false;
			readCount = 0;
			connectionTimeout = 0;
			TimeoutCounter = 0;
			LastActivityTime = 0L;
			this.maxLineLength = 40;
			this.sslSecurityFlags = 0;
			this.certChainFlags = 0;
			this.negotiatingSsl = false;
			this.sessionObject = null;
			this.sslCipherList = "*";
			receiveBufferSize = 4032;
			this.maxTransferRate = 1024;
			remoteCertificate = null;
			sessionStore = null;
			sslSession = null;
			tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha224-rsa,sha224-dsa,sha256-rsa,sha256-dsa,sha384-rsa,sha384-dsa,sha512-rsa,sha512-dsa";
			alpnProtocols = "";
			ServerBanner = "";
			allowWeakDhKeys = false;
			ClientBanner = "rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512";
			dheGroups = "ffdhe_2048,ffdhe_3072";
			this.sslProviderName = "*";
			this.clientCertificate = null;
			this.serverCertificate = null;
			this.sslCertificateStore = null;
			connectionPhase = 0;
			this.firewallStartMode = 3;
			startMode = 3;
			this.sslClientMode = true;
			sslUseDefaultCredentials = false;
			this.reuseSslSession = false;
			useNtlmV2Flag = false;
			includeCertChain = true;
			this.acceptAnyServerCert = false;
			this.sslRenegotiation = true;
			this.responseLine = "";
			this.responseEncoding = null;
			useDefaultCredentials = true;
			proxyAuthEnabled = false;
			expectedLength = 0;
			chunkSize = 0;
			this.chunkBuffer = new ByteBuffer6();
			errorEncoding = "UTF-8";
			base.LogPrefix = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
			this.resetState = false;
		}


		/// <summary>
		/// Hands the same object to this instance's SetSyncRoot and, when Transport2 also derives
		/// from EmptyByteArrays, to the transport, so both are given one shared object.
		/// </summary>
		public void NotifySettings(object ac) 
		{
			((EmptyByteArrays)this).SetSyncRoot(ac);
			if (Transport2 != null && Transport2 is EmptyByteArrays)
			{
				((EmptyByteArrays)(object)Transport2).SetSyncRoot(ac);
			}
		}


		/// <summary> 
		/// Sets an event sink.</summary> 
		public virtual void SetEventSink(object ac)
		{
			// ac may implement either interface, both or neither. Each match replaces its sink
			// independently, and a non-matching ac leaves the current sinks in place.
			if (ac is ISocketEventSink)
			{
				eventSink = (ISocketEventSink)ac;
			}
			if (ac is AlertSinkBase) 
			{
				alertSink = (AlertSinkBase)ac;
			} 
		}


		/// <summary>
		/// With both sinks null, every Raise* method and the alert-sink calls do nothing, since
		/// each checks for null first.
		/// </summary>
		public virtual void Finish()
		{
			eventSink = null;
			alertSink = null;
		}


		public override void CheckInterrupt(bool ac)
		{
			// When ac is true and SkipValidation is off, this disconnects first and ignores any
			// failure, so disposal still runs. The transport and the last session object are
			// disposed before the base class gets the call.
			if (ac && !SkipValidation) 
			{
				try 
				{
					ConnectInternal(false, false);
				} 
				catch (Exception) 
				{
				}
			}
			if (Transport2 != null && Transport2 is IDisposable)
			{
				((IDisposable)Transport2).Dispose();
			}
			if (sessionObject is IDisposable)
			{
				((IDisposable)sessionObject).Dispose();
			}
			base.CheckInterrupt(ac);
		}

		public void SetResetState(bool ac)
		{
			this.resetState = ac;
		}

		public bool ResetState()
		{
			return this.resetState;
		}

		public void SetSendEnabled(bool ac)
		{
			this.sendEnabled = ac;
		}

		public bool IsSendEnabled()
		{
			return this.sendEnabled;
		}

		public void SetServerBanner(string ac)
		{
			ServerBanner = ac;
		}

		public string GetSourcePath()
		{
			return ServerBanner;
		}

		public string GetNtlmLog()
		{
			// Precondition: BuildNtlmToken has run, because that is the only place ntlmClient is
			// created.
			return ntlmClient.GetLog();
		}


		/// <summary> 
		/// Uses a named option to get or set a connection property.
		/// </summary> 
		protected internal override string ApplyOption(ConnectionOptions7 ac) 
		{ 
			// Matches the option name with ac.M. For each known name, it returns the current value
			// as text when ac.a() is true and stores a value taken from ac otherwise. Stores
			// return "", and unknown names go to the base class. Some names map onto fields with
			// other names; for example, RaiseProxyReadErrors maps onto useDefaultCredentials,
			// which DetectProxy passes to HttpAuthSettings.
			string ad = "";
			if (ac.M("Domain")) 
			{
				if (ac.a()) 
				{
					ad = Domain;
				} 
				else 
				{ 
					Domain = ac.w();
				} 
			} 
			else if (ac.M("ShareLocalPort")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(Transport2.IsWriteBlocked());
				} 
				else 
				{ 
					Transport2.SetWriteBlocked(ac.U());
				} 
			} 
			else if (ac.M("LocalHost")) 
			{ 
				if (ac.a()) 
				{ 
					ad = GetLocalHost();
				} 
				else 
				{ 
					SetLocalHost(ac.i());
				} 
			} 
			else if (ac.M("LocalPort")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetLocalPort());
				} 
				else 
				{ 
					SetLocalPort(ac.H());
				} 
			} 
			else if (ac.M("FirewallData")) 
			{ 
				if (ac.a()) 
				{ 
					ad = PemEncodingHelper.DecodeDefault(GetPayloadBytes());
				} 
				else 
				{ 
					SetPayloadBytes(PemEncodingHelper.EncodeDefault(ac.w()));
				} 
			} 
			else if (ac.M("FirewallListener")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(IsFirewallListener());
				} 
				else 
				{ 
					SetFirewallListener(ac.U());
				} 
			} 
			else if (ac.M("SingleLineMode")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(IsSingleLineMode());
				} 
				else 
				{ 
					SetSingleLineMode(ac.U());
				} 
			} 
			else if (ac.M("TcpNoDelay")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(IsTcpNoDelay());
				} 
				else 
				{ 
					SetTcpNoDelay(ac.U());
				} 
			} 
			else if (ac.M("InBufferSize")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetInBufferSize());
				} 
				else 
				{ 
					SetInBufferSize(ac.H());
				} 
			} 
			else if (ac.M("OutBufferSize")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetOutBufferSize());
				} 
				else 
				{ 
					SetOutBufferSize(ac.H());
				} 
			} 
			else if (ac.M("MaxLineLength")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetBufferSize());
				} 
				else 
				{ 
					SetBufferSize(ac.H());
				} 
			} 
			else if (ac.M("UseHTTPPolicyFileMethod")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetNtlmFlag());
				} 
				else 
				{ 
					SetUseHttpPolicyMethod(ac.U());
				} 
			} 
			else if (ac.M("hf13FireConnectionStatusFromMainThread")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(statusFromMainThread);
				} 
				else 
				{ 
					statusFromMainThread = ac.U();
				} 
			} 
			else if (ac.M("HF12FireFromMasterThread")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetUseMasterThread());
				} 
				else 
				{ 
					SetUseMasterThread(ac.U());
				} 
			} 
			else if (ac.M("UseIPv6")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetUseIPv6());
				} 
				else 
				{ 
					// A value of "2" is routed to SetFirewallPort, which forwards it to
					// Transport2.SetIPVersion, instead of changing the IPv6 flag.
					if (ac.i().Trim() == "2")
					{
						SetFirewallPort(ac.H());
					} 
					else 
					{ 
						SetUseIPv6(ac.U());
					} 
				} 
			} 
			else if (ac.M("MaxTransferRate")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetMaxTransferRate());
				} 
				else 
				{ 
					SetMaxTransferRate(ac.c());
				} 
			} 
			else if (ac.M("RaiseProxyReadErrors")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(useDefaultCredentials);
				} 
				else 
				{ 
					useDefaultCredentials = ac.U();
				} 
			} 
			else if (ac.M("RecvBufferSize")) 
			{ 
				// Only a RelayConnection transport supports this option. With any other transport,
				// both the read and the write do nothing and the read returns "".
				if (Transport2 is RelayConnection) 
				{ 
					RelayConnection aa = (RelayConnection)Transport2;
					if (ac.a()) 
					{ 
						ad = Convert.ToString(aa.GetReceiveBufferLength());
					} 
					else 
					{ 
						aa.ResizeReceiveBuffers(ac.H());
					} 
				} 
			} 
			else if (ac.M("IgnoreResetErrors")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(Transport2.IsNonBlocking());
				} 
				else 
				{ 
					Transport2.SetNonBlocking(ac.U());
				} 
			} 
			else if (ac.M("MustUseThreadPool")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(Transport2.IsKeepAlive());
				} 
				else 
				{ 
					Transport2.SetKeepAlive2(ac.U());
				} 
			} 
			else if (ac.M("Blocking")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(Transport2.GetBlockingMode());
				} 
				else 
				{ 
					Transport2.SetBlockingMode(ac.U());
				} 
			} 
			else if (ac.M("ForceDisconnectOnSSLExpiredContext")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetForceDisconnect());
				} 
				else 
				{ 
					SetAbsoluteTimeout(ac.U());
				} 
			} 
			else if (ac.M("CertChainFlags")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(certChainFlags);
				} 
				else 
				{ 
					certChainFlags = ac.H();
				} 
			} 
			else if (ac.M("GracefullyShutDownSSL")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(Transport2.IsClosing());
				} 
				else 
				{ 
					Transport2.SetClosing(ac.U());
				} 
			} 
			else if (ac.M("SSLAlgorithmList")) 
			{ 
				if (ac.a()) 
				{ 
					ad = GetSslCipherSuites();
				} 
				else 
				{ 
					SetSslCipherSuites(ac.w());
				} 
			} 
			else if (ac.M("SSLSecurityFlags")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetSslSecurityFlags());
				} 
				else 
				{ 
					SetSslSecurityFlags(ac.H());
				} 
			} 
			else if (ac.M("CurrentNTLMUser") && ac.a()) 
			{ 
				// Read-only: a write with this name fails the a() test and falls through the
				// remaining branches to the base class.
				ad = ntlmClient == null ? "" : ntlmClient.GetSessionKey();
			} 
			else if (ac.M("TLS12SignatureAlgorithms")) 
			{ 
				if (ac.a()) 
				{ 
					ad = tls12SignatureAlgorithms;
				} 
				else 
				{ 
					// Validated first, so an invalid list throws code 202 and leaves the previous
					// value in place.
					tls12SignatureAlgorithms = ValidateTls12SignatureAlgorithms(ac.i());
				} 
			} 
			else if (ac.M("ALPNExtension")) 
			{ 
				if (ac.a()) 
				{ 
					ad = alpnProtocols;
				} 
				else 
				{ 
					alpnProtocols = ac.i();
				} 
			} 
			else if (ac.M("AllowWeakDHKeys")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(allowWeakDhKeys);
				} 
				else 
				{ 
					allowWeakDhKeys = ac.U();
				} 
			} 
			else if (ac.M("SSLIncludeCertChain")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetSslIncludeCertChain());
				} 
				else 
				{ 
					SetSslIncludeCertChain(ac.U());
				} 
			} 
			else if (ac.M("SSLEnabledCipherSuites")) 
			{ 
				if (ac.a()) 
				{ 
					ad = GetSslCipherSuites();
				} 
				else 
				{ 
					SetSslCipherSuites(ac.w());
				} 
			} 
			else if (ac.M("ReuseSSLSession")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetReuseSslSession());
				} 
				else 
				{ 
					SetReuseSslSession(ac.U());
				} 
			} 
			else if (ac.M("SSLProvider")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetSslProviderName());
				} 
				else 
				{ 
					SetSslProviderName(ac.i());
				} 
			} 
			else if (ac.M("SSLCipherStrength")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetSslCipherStrength());
				} 
				else 
				{ 
					SetSslCipherStrength(ac.H());
				} 
			} 
			else if (ac.M("SSLEnabledProtocols")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetSslEnabledProtocols());
				} 
				else 
				{ 
					SetSslEnabledProtocols(ac.H());
				} 
			} 
			else if (ac.M("SSLClientMode")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(IsSslClientMode());
				} 
				else 
				{ 
					SetSslClientMode(ac.U());
				} 
			} 
			else if (ac.M("UseDefaultCredentials")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetUseDefaultCredentials());
				} 
				else 
				{ 
					SetUseDefaultCredentials(ac.U());
				} 
			} 
			else if (ac.M("AcceptAnyServerCert")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetAcceptAnyServerCert());
				} 
				else 
				{ 
					SetAcceptAnyServerCert(ac.U());
				} 
			} 
			else if (ac.M("SSLEnableRenegotiation")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetSslRenegotiation());
				} 
				else 
				{ 
					SetSslRenegotiation(ac.U());
				} 
			} 
			else if (ac.M("ExtendedProtection")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(extendedProtection);
				} 
				else 
				{ 
					extendedProtection = ac.U();
				} 
			} 
			else if (ac.M("FirewallAutoDetect")) 
			{ 
				// firewallSettings can be null after SetFirewallSettings(null), so each Firewall*
				// option recreates a default instance before using it.
				if (firewallSettings == null) 
				{ 
					firewallSettings = new FirewallSettings2();
				} 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(firewallSettings.IsAutoDetect());
				} 
				else 
				{ 
					firewallSettings.SetAutoDetect(ac.U());
				} 
			} 
			else if (ac.M("FirewallType")) 
			{ 
				if (firewallSettings == null) 
				{ 
					firewallSettings = new FirewallSettings2();
				} 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(firewallSettings.GetFirewallType());
				} 
				else 
				{ 
					firewallSettings.SetFirewallType(ac.H());
				} 
			} 
			else if (ac.M("FirewallHost")) 
			{ 
				if (firewallSettings == null) 
				{ 
					firewallSettings = new FirewallSettings2();
				} 
				if (ac.a()) 
				{ 
					ad = firewallSettings.GetHost();
				} 
				else 
				{ 
					firewallSettings.SetHost(ac.i());
				} 
			} 
			else if (ac.M("FirewallPort")) 
			{ 
				if (firewallSettings == null) 
				{ 
					firewallSettings = new FirewallSettings2();
				} 
				if (ac.a()) 
				{ 
					// FirewallPort reads back through GetOperatingSystemMajor, the same getter
					// ConnectInternal uses as the proxy port.
					ad = Convert.ToString(firewallSettings.GetOperatingSystemMajor());
				} 
				else 
				{ 
					firewallSettings.SetPort(ac.H());
				} 
			} 
			else if (ac.M("FirewallUser")) 
			{ 
				if (firewallSettings == null) 
				{ 
					firewallSettings = new FirewallSettings2();
				} 
				if (ac.a()) 
				{ 
					// FirewallUser reads back through GetFrameworkName, the same getter the proxy
					// handlers use as the user name.
					ad = firewallSettings.GetFrameworkName();
				} 
				else 
				{ 
					firewallSettings.SetUser(ac.i());
				} 
			} 
			else if (ac.M("FirewallPassword")) 
			{ 
				if (firewallSettings == null) 
				{ 
					firewallSettings = new FirewallSettings2();
				} 
				if (ac.a()) 
				{ 
					ad = firewallSettings.GetPassword();
				} 
				else 
				{ 
					firewallSettings.SetPassword(ac.i());
				} 
			} 
			else if (ac.M("FirewallAuthorization")) 
			{ 
				if (firewallSettings == null) 
				{ 
					firewallSettings = new FirewallSettings2();
				} 
				if (ac.a()) 
				{ 
					ad = firewallSettings.GetAuthorization();
				} 
				else 
				{ 
					firewallSettings.SetAuthorization(ac.i());
				} 
			} 
			else if (ac.M("CloseStreamAfterTransfer")) 
			{ 
				if (ac.a()) 
				{ 
					ad = closeStreamAfterTransfer.ToString();
				} 
				else 
				{ 
					closeStreamAfterTransfer = ac.U();
				} 
			} 
			else if (ac.M("UseSystemSSPI")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(useSystemSspi);
				} 
				else 
				{ 
					useSystemSspi = ac.U();
				} 
			} 
			else if (ac.M("KerberosSPN")) 
			{ 
				if (ac.a()) 
				{ 
					ad = kerberosSpn;
				} 
				else 
				{ 
					kerberosSpn = ac.i();
				} 
			} 
			else if (ac.M("TCPKeepAlive")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(IsTcpKeepAlive());
				} 
				else 
				{ 
					SetTcpKeepAlive(ac.U());
				} 
			} 
			else if (ac.M("KeepAliveTime")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetKeepAliveTime());
				} 
				else 
				{ 
					SetKeepAliveTime(ac.H());
				} 
			} 
			else if (ac.M("KeepAliveInterval")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetKeepAliveInterval());
				} 
				else 
				{ 
					SetKeepAliveInterval(ac.H());
				} 
			} 
			else if (ac.M("LingerTime")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(GetLingerTime());
				} 
				else 
				{ 
					SetLingerTime(ac.H());
				} 
			} 
			else if (ac.M("Linger")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(IsLinger());
				} 
				else 
				{ 
					SetLinger(ac.U());
				} 
			} 
			else if (ac.M("NoLMResponseNTLMv1")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(noLmResponseNtlmV1);
				} 
				else 
				{ 
					noLmResponseNtlmV1 = ac.U();
				} 
			} 
			else if (ac.M("UseNTLMV2")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(IsProxyAuthEnabled());
				} 
				else 
				{ 
					SetProxyAuthEnabled(ac.U());
				} 
			} 
			else if ((ac.M("KerberosLog") || ac.M("NegotiateLog")) && ac.a()) 
			{ 
				// Read-only like CurrentNTLMUser. It returns "" until an NTLM or Negotiate
				// exchange has created ntlmClient.
				if (ntlmClient != null) 
				{ 
					ad = ntlmClient.GetLog();
				} 
			} 
			else if (ac.M("HTTPErrorEncoding")) 
			{ 
				if (ac.a()) 
				{ 
					ad = errorEncoding;
				} 
				else 
				{ 
					errorEncoding = ac.i();
				} 
			} 
			else if (ac.M("ConnectionTimeout")) 
			{ 
				if (ac.a()) 
				{ 
					ad = Convert.ToString(connectionTimeout);
				} 
				else 
				{ 
					connectionTimeout = ac.H();
				} 
			} 
			else if (ac.M("CACertFilePaths")) 
			{ 
				if (ac.a()) 
				{ 
					ad = "" + base.LogPrefix;
				} 
				else 
				{ 
					base.LogPrefix = ac.w();
				} 
			} 
			else if (ac.M("TLS13SignatureAlgorithms")) 
			{ 
				if (ac.a()) 
				{ 
					ad = base.ClientBanner;
				} 
				else 
				{ 
					// base.ClientBanner holds the TLS 1.3 signature list that NegotiateSsl passes
					// to HandshakeSession. Each entry is checked against the fixed list before it
					// is stored.
					base.ClientBanner = ValidateTls13SignatureAlgorithms(ac.i());
				} 
			}
			else if (ac.M("TLS13DHEGroups")) 
			{ 
				if (ac.a()) 
				{ 
					ad = dheGroups;
				} 
				else 
				{ 
					dheGroups = ValidateTls13DheGroups(ac.i());
				} 
			}
			else if (ac.M("ProxyExceptionsList"))
			{
				if (ac.a())
				{
					ad = GetProxyExceptionsList();
				}
				else 
				{ 
					SetProxyExceptionsList(ac.w());
				} 
			}
			else 
			{ 
				// Names not handled above, including writes to the read-only names, reach the base
				// class, and its result becomes the return value.
				ad = base.ApplyOption(ac);
			} 
			return ad;
		}

		internal void SetSynchronizeEvents(bool ac)
		{
			// SynchronizeEvents here is the transport's blocking mode, the same flag the Blocking
			// option and SetAttempts change.
			Transport2.SetBlockingMode(ac);
		}

		internal bool GetSynchronizeEvents()
		{
			return Transport2.GetBlockingMode();
		}

		internal bool GetForceDisconnect()
		{
			// GetForceDisconnect and SetAbsoluteTimeout both work on the transport's half-open
			// flag, as does the ForceDisconnectOnSSLExpiredContext option.
			return Transport2.IsHalfOpen();
		}

		internal void SetAbsoluteTimeout(bool ac)
		{
			Transport2.SetHalfOpen(ac);
		}

		public void SetConnectTimeoutSeconds(int ac)
		{
			connectionTimeout = ac;
		}

		public int GetConnectTimeoutSeconds()
		{
			return connectionTimeout;
		}

		public object GetOffset()
		{
			// sslSession is exposed directly. NegotiateSsl hands it to the next handler, and
			// OnSslHandshakeComplete replaces it.
			return sslSession;
		}

		public void SetOffset(object ac)
		{
			sslSession = ac;
		}

		/// <summary> 
		/// Gets the TLS 1.2 signature algorithms offered by the client.
		/// </summary> 
		public string AttachCurrentThread()
		{
			return tls12SignatureAlgorithms;
		}

		public void SetTls12SignatureAlgorithms(string ac)
		{
			tls12SignatureAlgorithms = ac;
		}

		public string GetSslVersionString()
		{
			// base.ClientBanner is the TLS 1.3 signature list that the TLS13SignatureAlgorithms
			// option validates before storing.
			return base.ClientBanner;
		}

		public void SetSslVersionString(string ac)
		{
			base.ClientBanner = ac;
		}

		public string GetSslServerName()
		{
			// dheGroups is the TLS 1.3 DHE group list that NegotiateSsl passes to
			// HandshakeSession.
			return dheGroups;
		}

		public void SetSslServerName(string ac)
		{
			dheGroups = ac;
		}

		/// <summary> 
		/// Gets the protocols that the client wants to negotiate. 
		/// </summary> 
		public string GetSslHostName()
		{
			return alpnProtocols;
		}

		public void SetSslHostName(string ac)
		{
			alpnProtocols = ac;
		}

		public bool IsSslCertSet()
		{
			// allowWeakDhKeys is passed to HandshakeSession.SetVerifyPeer by NegotiateSsl.
			return allowWeakDhKeys;
		}

		public void SetSslCertSet(bool ac)
		{
			allowWeakDhKeys = ac;
		}

		public int GetConnectionTimeout()
		{
			// Reads maxTransferRate, the value NegotiateSsl passes to HandshakeSession through K.
			// The MaxTransferRate option works on Transport2 instead.
			return maxTransferRate;
		}

		public void SetConnectionTimeout(int ac)
		{
			maxTransferRate = ac;
		}


		public void SetProxyAuthEnabled(bool ac)
		{
			proxyAuthEnabled = ac;
		}

		public bool IsProxyAuthEnabled()
		{
			return proxyAuthEnabled;
		}


		public void SetUseIPv6(bool ac)
		{
			Transport2.SetUseIPv6(ac);
		}

		public bool GetUseIPv6()
		{
			return Transport2.GetUseIPv6();
		}


		public int GetFirewallPort()
		{
			// Reports the transport's IP version, the same setting the UseIPv6 option changes when
			// given "2".
			return Transport2.GetIPVersion();
		}

		public void SetFirewallPort(int ac)
		{
			Transport2.SetIPVersion(ac);
		}

		public void SetCaCertFilePaths(string ac)
		{
			// Stores errorEncoding, the charset HandleHttpResponse uses to decode a proxy's error
			// status line; the HTTPErrorEncoding option uses the same field.
			errorEncoding = ac;
		}

		public string GetCaCertFilePaths()
		{
			return errorEncoding;
		}


		internal void CloseIfNotLogging()
		{
			// PopThread runs first. The dispatcher is drained inline only when no WorkerThread is
			// set, because WaitFor drains it when called on WorkerThread.
			PopThread();
			if (WorkerThread == null) 
			{ 
				dispatcher.Execute();
			}
		}


		internal override void WaitFor(int ac)
		{
			try
			{
				base.WaitFor(ac);
				// The idle check runs only when an idle limit (TimeoutCounter) and a last-activity
				// time exist and the connection is open.
				if (TimeoutCounter > 0 && LastActivityTime > 0L && IsConnected3())
				{
					// Time left before the idle limit: last activity + TimeoutCounter ×
					// TimeoutInMilliseconds − now. At zero or below the connection is closed.
					long ad = LastActivityTime + TimeoutCounter * TimeoutInMilliseconds - Clock.F();
					// Example: last activity 5000, TimeoutCounter 3, TimeoutInMilliseconds 1000
					// and Clock.F() at 8200 give ad = -200, so the connection is dropped.
					if (ad <= 0L)
					{
						ConnectInternal(false, false);
					}
				}
			}
			finally
			{
				// The finally block runs even when the wait or the disconnect throws. On
				// WorkerThread, it pumps Transport2 under SyncRoot and then drains the dispatcher,
				// so queued events are handled on that thread.
				if ((object)ArrayCopyHelper.T() == (object)WorkerThread)
				{
					lock (SyncRoot)
					{
						this.Transport2.PumpAll();
					}
					dispatcher.Execute();
					this.Z();
				}
			}
		}

		public bool GetCloseStreamAfterTransfer()
		{
			return closeStreamAfterTransfer;
		}

		public void SetCloseStreamAfterTransfer(bool ac)
		{
			closeStreamAfterTransfer = ac;
		}

		public bool IsSingleLineMode()
		{
			return singleLineMode;
		}

		public void SetSingleLineMode(bool ac)
		{
			lock (SyncRoot)
			{
				this.singleLineMode = ac;
				// Turning line mode on while sending is enabled also switches reception off. The
				// flag reaches the transport only while open; RestoreReceiveSettings applies it
				// when a connection opens.
				if (ac && sendEnabled)
				{
					SetReceiveEnabled(false);
				}
				if (connectionState == 2)
				{
					Transport2.SetQueueBusy(ac);
				}
			}
		}

		public void SetFirewallListener(bool ac)
		{
			lock (SyncRoot)
			{
				// Only allowed while closed (0) or disconnecting (3), because SendSocks5Request
				// reads the flag during the handshake to choose BIND over CONNECT.
				if (connectionState == 0 || connectionState == 3)
				{
					firewallListener = ac;
				}
				else
				{
					throw new MimeCodecException(211, "Action impossible in control's present state.");
				}
			}
		}

		/// <summary>
		/// Gets whether to listen on a firewall.
		/// </summary>
		public bool IsFirewallListener()
		{
			return firewallListener;
		}

		public void SetProxyExceptionsList(string ac)
		{
			// ConnectInternal matches the target against this list through HttpAuthSettings and
			// connects directly on a match.
			proxyExceptions = ac;
		}

		public string GetProxyExceptionsList()
		{
			return proxyExceptions;
		}

		public string GetProxyCredentialsEncoded()
		{
			return kerberosSpn;
		}

		public bool GetSslIncludeCertChain()
		{
			// Two backing fields: includeCertChain when base.i() is true and useNtlmV2Flag
			// otherwise. NegotiateSsl picks the same field for SetClientCertRequested, and
			// CopySettingsFrom copies both.
			return base.i() ? includeCertChain : useNtlmV2Flag;
		}

		public void SetSslIncludeCertChain(bool ac)
		{
			if (base.i())
			{
				includeCertChain = ac;
			}
			else
			{
				useNtlmV2Flag = ac;
			}
		}

		public void CopySettingsFrom(TcpProxyControl ac)
		{
			useNtlmV2Flag = ac.useNtlmV2Flag;
			includeCertChain = ac.includeCertChain;
		}

		/// <summary>
		/// Gets whether to reuse an SSL session for new SSL connections.
		/// </summary>
		public bool GetReuseSslSession()
		{
			return reuseSslSession;
		}

		public void SetReuseSslSession(bool ac)
		{
			reuseSslSession = ac;
		}

		public void SetFirewallStartMode(int ac)
		{
			lock (SyncRoot)
			{
				// Changing the start mode is refused while connecting or open (code 212).
				// OnSslReady, empty here, is called only when the value actually changes.
				if (connectionState == 1 || connectionState == 2)
				{
					throw new MimeCodecException(212, "Action impossible while connected.");
				}
				if (ac != firewallStartMode)
				{
					firewallStartMode = ac;
					OnSslReady();
				}
			}
		}

		public int GetFirewallStartMode()
		{
			return firewallStartMode;
		}

		public bool IsFirewallEnabled()
		{
			return (firewallStartMode != 3);
		}

		public void SetFirewallEnabled(bool ac)
		{
			if (IsFirewallEnabled() != ac)
			{
				// Enabling uses reconnectPort as the new mode, and its default 0 becomes 1 (TLS at
				// once) in UpdateState. Disabling sets 3.
				SetFirewallStartMode(ac ? reconnectPort : 3);
			}
		}

		internal virtual void UpdateState()
		{
			// Called at the start of each connect. startMode follows firewallStartMode, except
			// that 0 is treated as 1, so StartSsl never sees 0 from here.
			startMode = (firewallStartMode == 0) ? 1 : firewallStartMode;
		}

		public bool IsSslClientMode()
		{
			return sslClientMode;
		}

		public void SetSslClientMode(bool ac)
		{
			sslClientMode = ac;
		}

		public bool GetSslRenegotiation()
		{
			return sslRenegotiation;
		}

		public void SetSslRenegotiation(bool ac)
		{
			sslRenegotiation = ac;
		}

		public bool GetUseDefaultCredentials()
		{
			// sslUseDefaultCredentials is passed to SslConnection. The RaiseProxyReadErrors option
			// uses the separate useDefaultCredentials field.
			return sslUseDefaultCredentials;
		}

		public void SetUseDefaultCredentials(bool ac)
		{
			sslUseDefaultCredentials = ac;
		}

		/// <summary>
		/// Starts SSL/TLS negotiation.
		/// </summary>
		public void StartSslAsync()
		{
			// Uses the timeout that StartSslDefault chooses.
			StartSslDefault();
		}


		internal void ResetSslPhase()
		{
			// Calls ReleaseHandler on the transport and puts connectionPhase back to 0 so a later
			// negotiation starts from the beginning.
			Transport2.ReleaseHandler();
			connectionPhase = 0;
		}


		internal void StartSslDefault()
		{
			// Uses connectTimeoutTicks when a deadline is already set and 20 seconds otherwise.
			// For example, with no deadline NegotiateSsl's wait ends at Clock.F() + 20000.
			StartSslWithTimeout((connectTimeoutSet != 0L) ? connectTimeoutTicks : 20);
		}

		internal void StartSslWithTimeout(int ac)
		{
			lock (SyncRoot)
			{
				// TLS can only start on an open connection. On a MimeCodecException the connection
				// is dropped quietly and the original exception is rethrown, so the caller sees
				// the negotiation failure rather than a close error.
				if (!this.IsConnected3()) 
				{
					throw new MimeCodecException(211, "StartSSL can only be invoked while the control is connected.");
				}
				try 
				{
					NegotiateSsl(ac);
				} 
				catch (MimeCodecException oe) 
				{
					try 
					{
						ConnectInternal(false, false);
					} 
					catch (MimeCodecException)
					{
					}
					throw oe;
				}
			}
		}

		public void SetClientCertificate(Certificate ac)
		{
			clientCertificate = ac;
		}

		public Certificate GetClientCertificate()
		{
			return clientCertificate;
		}

		public Certificate GetSslCertificate()
		{
			Certificate ac;
			ac = sslCertificateStore;
			return ac;
		}

		public void SetSslCertificate(Certificate ac)
		{
			// null clears the certificate. A non-null certificate must pass ac.fS() (otherwise
			// code 223) and, when EmptyByteArrays.SslCertValid is set, have a non-zero QD() handle
			// (otherwise code 281).
			if (ac != null)
			{
				if (!ac.fS())
				{
					throw new MimeCodecException(223, "SSLCert must have a private key.");
				}
				if (EmptyByteArrays.SslCertValid && ac.QD() == IntPtr.Zero)
				{
					throw new MimeCodecException(281, "SSLCert must have an X509 certificate.");
				}
			}
			sslCertificateStore = ac;
		}


		/// <summary> 
		/// Sets the provider used when authenticating SSL.</summary>
		public void SetSslProviderName(string ac)
		{
			lock (SyncRoot)
			{
				// The name "Internal" (any case) only clears EmptyByteArrays.SslCertValid and
				// returns without storing a name. Any other value sets the flag and is stored,
				// with null becoming "". The flag is reached through the type name, so it is
				// shared by every instance.
				if (ByteConverter.EqualsOrdinalIgnoreCase(ac, "Internal"))
				{
					EmptyByteArrays.SslCertValid = false;
					return;
				}
				EmptyByteArrays.SslCertValid = true;
				sslProviderName = PemEncodingHelper.NullToEmptyString(ac);
			}
		}

		public string GetSslProviderName()
		{
			string ac;
			// Reports "Internal" whenever base.i() is true. The default "*" is reported as a fixed
			// provider name, and any other value as stored.
			if (base.i())
			{
				ac = "Internal";
			}
			else if (sslProviderName == "*")
			{
				ac = "Microsoft Unified Security Protocol Provider";
			}
			else
			{
				ac = sslProviderName;
			}
			return ac;
		}

		/// <summary> 
		/// Sets whether to accept any server certificate, valid or not.
		/// </summary>
		public void SetAcceptAnyServerCert(bool ac)
		{
			acceptAnyServerCert = ac;
		}

		public bool GetAcceptAnyServerCert()
		{
			return acceptAnyServerCert;
		}

		/// <summary>
		/// Empty hook reached through ISocketEvents.SetSslCertPresent.
		/// </summary>
		public virtual void OnSslOptionChanged(bool ac) 
		{
		}

		public virtual bool IsSslCertPresent()
		{
			// NegotiateSsl passes this value to the handler's SetVerifyFlag; false unless
			// overridden.
			return false;
		}

		void ISocketEvents.SetSslCertPresent(bool ac)
		{
			// The explicit ISocketEvents members forward to this class: the certificate flag to
			// OnSslOptionChanged, the active check to IsFirewallEnabled (start mode other than 3)
			// and the negotiated check to IsConnected3.
			OnSslOptionChanged(ac);
		}

		bool ISocketEvents.IsSslActive()
		{
			return IsFirewallEnabled();
		}

		bool ISocketEvents.IsSslNegotiated()
		{
			return IsConnected3();
		}

		public Certificate GetServerCertificate()
		{
			// remoteCertificate is set by Authorize. The cast yields null if nothing has been
			// authorized yet or the stored object is not a Certificate.
			CertificateBase ac = remoteCertificate;
			return (object)ac as Certificate;
		}

		public void SetSslCipherStrength(int ac)
		{
			maxLineLength = ac;
		}

		public int GetSslCipherStrength()
		{
			return maxLineLength;
		}

		public string GetSslCipherSuites()
		{
			// The SSLAlgorithmList and SSLEnabledCipherSuites options both map onto this list,
			// which NegotiateSsl passes to SetCipherFilter.
			return this.sslCipherList;
		}

		public void SetSslCipherSuites(string ac)
		{
			this.sslCipherList = ac;
		}

		public void SetSslEnabledProtocols(int ac)
		{
			// The TLS 1.3 test needs both bits of its pair. 15360 (TLS 1.2 | TLS 1.3) triggers
			// base.U(true), while 4096 alone does not, since 4096 & 12288 is 4096. The value is
			// kept in receiveBufferSize for NegotiateSsl.
			if ((ac & ProtocolTls13) == ProtocolTls13)
			{
				base.U(true);
			}
			receiveBufferSize = ac;
		}

		public int GetSslEnabledProtocols()
		{
			return receiveBufferSize;
		}

		public void SetSslSecurityFlags(int ac)
		{
			sslSecurityFlags = ac;
		}

		public int GetSslSecurityFlags()
		{
			return sslSecurityFlags;
		}


		public bool TryLoadSslProvider()
		{
			try 
			{
				// Any exception from the check counts as false, so DetectProxy falls back to the
				// system proxy settings.
				return CheckCacheCommand.O(595, 'ȧ');
			} 
			catch (Exception) 
			{
				return false;
			}
		}


		/// <summary>
		/// Parses out the host and port from a proxy address.
		/// </summary>
		public void ParseProxyAddress(string ac, ref string ad, ref int af)
		{
			try 
			{
				// Errors are swallowed. DetectProxy starts ad and af at "" and -1 and uses the
				// result only when it has a non-empty host and a port of at least 0.
				ProxyShake.ResolveProxy<string>(ac, ref ad, ref af, 875, '̞');
			} 
			catch (Exception) 
			{
			}
		}

		public void SetSslCertificateStore(SessionStore ac)
		{
			// sessionStore is passed to the handler through SetCertificateRequest by NegotiateSsl.
			sessionStore = ac;
		}

		/// <summary> 
		/// Initializes the connection with an existing socket.
		/// </summary>
		public virtual void SetSocket(Socket ac)
		{
			lock (SyncRoot)
			{
				// Replacing the socket is allowed only while fully closed (state 0), unlike the
				// host, port and proxy setters, which also accept 3.
				if (connectionState != 0)
				{
					throw new MimeCodecException(211, "Action impossible in control's present state.");
				}
				Transport2.ReplaceSocket(ac);
			}
		}

		/// <summary> 
		/// Connects the client to the remote host using the specified Host and Port.
		/// </summary> 
		public void ConnectTo(string ac, int ad)
		{
			// Host and port are set first, so during a connection this throws 101 before Connect
			// is reached.
			SetRemoteHost(ac);
			SetRemotePort(ad);
			Connect(true);
		}

		/// <summary> 
		/// Disconnects from the remote host.
		/// </summary>
		public void Disconnect()
		{
			// Disconnects through Connect(false), which skips the connect-only state checks.
			Connect(false);
		}

		/// <summary> 
		/// Returns the first line of a reply from the host (without CRLF).
		/// </summary> 
		public string ReceiveLine()
		{
			lock (SyncRoot)
			{
				// Requires an open connection. The timeout state is reset with CloseForRetry
				// before the read, and with SynchronizeEvents on, CloseIfNotLogging runs
				// afterwards even if the read throws.
				if (connectionState != 2)
				{
					throw new MimeCodecException(1117, "Action impossible while not connected.");
				}
				CloseForRetry();
				try 
				{
					return ReceiveLineInternal();
				}
				finally
				{
					if (SynchronizeEvents) 
					{ 
						CloseIfNotLogging();
					}
				}
			}
		}

		internal string ReceiveLineInternal()
		{
			return ReceiveString(0);
		}

		internal string ReceiveString(int ac) 
		{
			// Passing null keeps the default ToText decoding in OnDataReceived.
			return ReceiveText(ac, null);
		}

		/// <summary>
		/// Returns a reply from the host.
		/// </summary>
		internal string ReceiveText(int ac, string ad)
		{
			// Setting responseLine to null diverts OnDataReceived into lineBuffer, and the loop
			// waits until that method fills responseLine. With ac = 0 the read completes on a line
			// end only; with ac = 10 it also completes once 10 bytes are buffered. If the
			// connection closes first, PendingError or code 32000 is thrown.
			if (connectionState != 2)
			{
				throw new MimeCodecException(1117, "Action impossible while not connected.");
			}
			expectedLength = ac;
			responseEncoding = ad;
			responseLine = null;
			lineBuffer.Clear();
			lineBuffer.SetEncoding(Buffer.UnixTimeSeconds());
			// Reception is switched on for the read; OnDataReceived switches it off again once
			// responseLine is set.
			SetReceiveEnabled(true);
			while (responseLine == null)
			{
				if (!IsConnected3()) 
				{
					throw PendingError == null ? new MimeCodecException(ConnectionClosedCode, "Connection closed.") : PendingError;
				}
				WaitRemaining();
			}
			expectedLength = 0;
			responseEncoding = null;
			return responseLine;
		}

		public void WriteBytes(byte[] ac)
		{
			SendBytes(ac);
		}

		/// <summary>
		/// Sends a line of text to the host.
		/// </summary>
		public void WriteString(string ac)
		{
			// Appends CR LF before encoding, so the host receives one complete line.
			SendBytes(Buffer.ParseIntOrZero(ac + "\r\n"));
		}

		public virtual FirewallSettings2 GetFirewallSettings()
		{
			return firewallSettings;
		}


		public virtual void SetFirewallSettings(FirewallSettings2 ac)
		{
			lock (SyncRoot)
			{
				if (connectionState == 0 || connectionState == 3)
				{
					// Stores a clone when Clone works, or the given instance if Clone throws, then
					// marks it not connected. null makes ConnectInternal connect directly.
					if (ac != null)
					{
						try 
						{
							firewallSettings = (FirewallSettings2)ac.Clone();
						} 
						catch (Exception) 
						{
							firewallSettings = ac;
						}
						firewallSettings.SetConnected(false);
					}
					else
					{
						firewallSettings = null;
					}
				}
				else
				{
					throw new MimeCodecException(211, "Action impossible in control's present state.");
				}
			}
		}

		/// <summary> 
		/// Gets the firewall data. 
		/// </summary> 
		public byte[] GetPayloadBytes()
		{
			return firewallData;
		}

		/// <summary> 
		/// Sets the firewall data.
		/// </summary> 
		public void SetPayload(byte[] ac, int ad, int af)
		{
			lock (SyncRoot)
			{
				// Only allowed in state 0 or 3. The HTTP, NTLM and digest CONNECT requests send
				// these bytes raw after their headers. A null array clears them; otherwise af
				// bytes from offset ad go into a new array through Clock.c.
				if (connectionState == 0 || connectionState == 3)
				{
					if (ac == null)
					{
						firewallData = EmptyByteArrays.bcg;
					}
					else
					{
						firewallData = new byte[af];
						Clock.c(ac, ad, firewallData, 0, af);
					}
				}
				else
				{
					throw new MimeCodecException(211, "Action impossible in control's present state.");
				}
			}
		}

		/// <summary> 
		/// Sets the firewall data.
		/// </summary> 
		public void SetPayloadBytes(byte[] ac)
		{
			// Whole-array form; a null array clears the data.
			SetPayload(ac, 0, ac == null ? 0 : ac.Length);
		}


		/// <summary> 
		/// Sets the LocalHost property. It cannot be changed while a connection is in progress.
		/// </summary> 
		public virtual void SetLocalHost(string ac)
		{
			lock (SyncRoot)
			{
				if (connectionState == 0 || connectionState == 3)
				{
					localHost = ac;
					Transport2.SetLocalHost(PemEncodingHelper.NullToEmptyString(ac));
				}
				else
				{
					object ad = "Cannot change the LocalHost at this time. A connection is in progress.";
					throw new MimeCodecException(107, Convert.ToString(ad));
				}
			}
		}

		/// <summary> 
		/// Gets the current value of the LocalHost property.
		/// </summary> 
		public virtual string GetLocalHost()
		{
			lock (SyncRoot)
			{
				// While open, a non-empty localHost wins; this is where a SOCKS 5 BIND stores its
				// bound address. Otherwise the transport's own value is reported.
				object ac = (connectionState == 2 && localHost.Length > 0) ? localHost : Transport2.GetLocalHost();
				return Convert.ToString(ac);
			}
		}

		/// <summary> 
		/// Sets the LocalPort property. It cannot be changed while a connection is in progress.
		/// </summary> 
		public virtual void SetLocalPort(int ac)
		{
			lock (SyncRoot)
			{
				if (connectionState == 0 || connectionState == 3)
				{
					Transport2.SetLocalPort(ac);
				}
				else
				{
					object ad = "Cannot change the LocalPort at this time. A connection is in progress.";
					throw new MimeCodecException(106, Convert.ToString(ad));
				}
			}
		}

		/// <summary> 
		/// Gets the current value of the LocalPort property.
		/// </summary> 
		public virtual int GetLocalPort()
		{
			int ac;
			lock (SyncRoot)
			{
				// Same rule as GetLocalHost: a non-zero localPort from a SOCKS 5 BIND wins while
				// open.
				ac = (connectionState == 2 && localPort != 0) ? localPort : Transport2.GetLocalPort();
			}
			return ac;
		}

		public void SetRemoteHost(string ac)
		{
			lock (SyncRoot)
			{
				if (connectionState == 0 || connectionState == 3)
				{
					remoteHost = PemEncodingHelper.NullToEmptyString(ac);
				}
				else
				{
					object ad = "Cannot change the RemoteHost at this time. A connection is in progress.";
					throw new MimeCodecException(101, Convert.ToString(ad));
				}
			}
		}
		
		/// <summary>
		/// Gets the value of the RemoteHost property.
		/// </summary>
		public string GetRemoteHost()
		{
			return this.remoteHost;
		}

		/// <summary>
		/// Returns the remote address of the underlying connection.
		/// </summary>
		public string GetRemoteAddress()
		{
			try
			{
				// A null transport, or any failure reading from it, yields "". With a proxy in use
				// this is the proxy's address, because ConnectInternal points the transport at the
				// proxy.
				if (Transport2 != null)
				{
					return Transport2.GetRemoteHost();
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		public void SetRemotePort(int ac)
		{
			lock (SyncRoot)
			{
				if (connectionState == 0 || connectionState == 3)
				{
					this.remotePort = ac;
				}
				else
				{
					object ad = "Cannot change the RemotePort at this time. A connection is in progress.";
					throw new MimeCodecException(100, Convert.ToString(ad));
				}
			}
		}

		public int GetRemotePort()
		{
			return this.remotePort;
		}

		internal void CloseForRetry()
		{
			Reset();
			connectionPhase = 0;
		}
		
		public void Connect(bool ac)
		{
			lock (SyncRoot)
			{
				// ad (a timed call) holds when a connect timeout is running or, for a connect,
				// when connectionTimeout is set. ae adds that no deadline is in force yet, and
				// only then is CloseForRetry called here and connectTimeoutSet cleared in the
				// finally block. Example: connectionTimeout 30 with nothing set makes both true.
				bool ad = (connectTimeoutTicks > 0 || (ac && connectionTimeout > 0));
				bool ae = (ad && connectTimeoutSet == 0L);
				if (ac)
				{
					// A second connect is refused while connecting (1105) or open (104); a
					// disconnect request skips these checks.
					if (connectionState == 1)
					{
						throw new MimeCodecException(1105, "Already connecting. If you want to reconnect, close the current connection first.");
					}
					if (connectionState == 2)
					{
						throw new MimeCodecException(104, "Already connected. If you want to reconnect, close the current connection first.");
					}
					if (ae)
					{
						CloseForRetry();
					}
					else
					{
						connectionPhase = 0;
					}
				}
				try
				{
					ConnectInternal(ac, ad);
				}
				finally
				{
					if (ae)
					{
						connectTimeoutSet = 0L;
						if (SynchronizeEvents)
						{
							CloseIfNotLogging();
						}
					}
				}
			}
		}

		internal void ConnectInternal(bool ac, bool ad)
		{
			int af = connectTimeoutTicks;
			long ag = connectTimeoutSet;
			bool ah = false;
			// A timed connect with connectionTimeout set swaps that value in as
			// connectTimeoutTicks for the duration. The finally block restores the old ticks, and
			// restores the old connectTimeoutSet only when AbsoluteTimeout is on.
			if (ac && ad && connectionTimeout > 0)
			{
				connectTimeoutTicks = connectionTimeout;
				ah = true;
				CloseForRetry();
			}
			try
			{
				if (ac)
				{
					UpdateState();
					// Auto-detection runs only when not already open and the settings ask for it.
					// A target that the system proxy rules bypass is forced to type 0 (direct).
					if (!IsConnected3() && firewallSettings != null && firewallSettings.IsAutoDetect())
					{
						if (!HttpAuthSettings.IsProxyBypassed(remoteHost, remotePort, null))
						{
							DetectProxy();
						}
						else
						{
							firewallSettings.SetFirewallType(0);
						}
					}
					// A target matching the exceptions list disables the proxy for this connection
					// even when a type is set. The transport then dials the target itself;
					// otherwise it dials the proxy host and the port from GetOperatingSystemMajor.
					bool ai = HttpAuthSettings.MatchesProxyOverride(GetProxyExceptionsList(), remoteHost, remotePort, null);
					if (firewallSettings != null)
					{
						firewallSettings.SetEnabled(!ai);
					}
					if (firewallSettings == null || firewallSettings.GetFirewallType() == 0 || ai)
					{
						Transport2.SetRemoteHost(remoteHost);
						Transport2.SetRemotePort(remotePort);
					}
					else
					{
						Transport2.SetRemoteHost(firewallSettings.GetHost());
						Transport2.SetRemotePort(firewallSettings.GetOperatingSystemMajor());
					}
					// Per-connection state is cleared before the transport starts: ServerBanner,
					// firewallStage and lineBuffer.
					ServerBanner = "";
					connectionState = 1;
					firewallStage = 0;
					lineBuffer.Clear();
					c(null);
					Transport2.SetReadEnabled(true);
				}
				else
				{
					// Disconnecting an already closed control only closes the transport and
					// returns without waiting.
					if (connectionState == 0)
					{
						Transport2.ConnectCore(false, false);
						return;
					}
					connectionState = 3;
				}
				// Blocking mode (1) is chosen for timed calls. The snapshot in local60 lets the
				// wait loop end as soon as a callback moves connectionState, for example from 1 to
				// 2 in OnDisconnect(null) or to 0 on failure.
				connectMode = ad ? 1 : 2;
				int local60 = connectionState;
				try
				{
					Transport2.ConnectCore(ac, ad);
				}
				catch (MimeCodecException we)
				{
					// A synchronous transport failure leaves the control closed before the
					// exception is rethrown.
					connectionState = 0;
					throw we;
				}
				if (connectMode == 1)
				{
					// negotiatingSsl keeps the loop alive while NegotiateSsl runs, even if the
					// state already changed. A failed wait closes the transport and sets state 0
					// before rethrowing.
					while (local60 == connectionState || negotiatingSsl)
					{
						try
						{
							WaitRemaining();
						}
						catch (MimeCodecException xe)
						{
							connectionState = 0;
							Transport2.ConnectCore(false, false);
							throw xe;
						}
					}
				}
			}
			finally
			{
				if (ah)
				{
					connectTimeoutTicks = af;
					if (base.AbsoluteTimeout)
					{
						connectTimeoutSet = ag;
					}
				}
			}
		}

		private string ValidateTls12SignatureAlgorithms(string ac)
		{
			// Each comma-separated entry must be hash-signature, with both names from the fixed
			// sets, compared after trimming and lowercasing. "SHA256-RSA" passes, while "sha256"
			// (one part) and "sha999-rsa" throw code 202. Null or blank input gives "", and a
			// valid list is returned trimmed but otherwise unchanged.
			if (ac == null)
			{
				return "";
			}
			ac = ac.Trim();
			if (ac.Length == 0)
			{
				return "";
			}
			string[] ae = PemEncodingHelper.SplitString(ac, ",", true, false);
			for (int af = 0; af < ae.Length; af++)
			{
				string[] ag = PemEncodingHelper.SplitString(ae[af], "-", true, false);
				if (ag.Length == 2)
				{
					string ah = ag[0].Trim().ToLower();
					string ai = ag[1].Trim().ToLower();
					if (ah != "none" &&
						ah != "md5" &&
						ah != "sha1" &&
						ah != "sha224" &&
						ah != "sha256" &&
						ah != "sha384" &&
						ah != "sha512" &&
						ah != "all" ||
						ai != "anonymous" &&
						ai != "rsa" &&
						ai != "dsa" &&
						ai != "ecdsa" &&
						ai != "all")
					{
						throw new MimeCodecException(202, "Invalid TLS12SignatureAlgorithms value '" + ae[af] + "'.");
					}
				}
				else
				{
					throw new MimeCodecException(202, "Invalid TLS12SignatureAlgorithms value '" + ae[af] + "'.");
				}
			}
			return ac;
		}

		private string ValidateTls13SignatureAlgorithms(string ac)
		{
			// Null or blank input yields "". Otherwise each comma-separated entry is checked
			// against the fixed TLS 1.3 list, and an unknown entry throws code 202.
			if (ac == null)
			{
				return "";
			}
			ac = ac.Trim();
			if (ac.Length == 0)
			{
				return "";
			}
			string[] ad = PemEncodingHelper.SplitString(ac, ",", true, false);
			for (int ae = 0; ae < ad.Length; ae++)
			{
				if (!"rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512".Contains(ad[ae]))
				{
					throw new MimeCodecException(202, "Invalid TLS13SignatureAlgorithms value '" + ad[ae] + "'.");
				}
			}
			return ac;
		}

		private string ValidateTls13DheGroups(string ac)
		{
			// Same pattern for the TLS 1.3 DHE groups: "ffdhe_4096" passes and "ffdhe_1024" throws
			// code 202.
			if (ac == null)
			{
				return "";
			}
			ac = ac.Trim();
			if (ac.Length == 0)
			{
				return "";
			}
			string[] ad = PemEncodingHelper.SplitString(ac, ",", true, false);
			for (int ae = 0; ae < ad.Length; ae++)
			{
				if (!"ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192".Contains(ad[ae]))
				{
					throw new MimeCodecException(202, "Invalid TLS13DHEGroups value '" + ad[ae] + "'.");
				}
			}
			return ac;
		}

		private void DetectProxy()
		{
			if (EmptyByteArrays.x())
			{
				if (TryLoadSslProvider()) 
				{
					string url = "";
					int port = -1;
					this.ParseProxyAddress("https://" + remoteHost, ref url, ref port);
					if (url.Length > 0 && port > -1)
					{
						firewallSettings.SetHost(url);
						firewallSettings.SetPort(port);
						firewallSettings.SetFirewallType(1);
						return;
					}
					this.ParseProxyAddress("socks://" + remoteHost + ":" + Convert.ToString(remotePort), ref url, ref port);
					if (url.Length > 0 && port > -1)
					{
						firewallSettings.SetHost(url);
						firewallSettings.SetPort(port);
						firewallSettings.SetFirewallType(3);
						return;
					}
				}
			}
			// Fallback: the system proxy string is split on ";" and the last "socks=host:port"
			// token wins. For "http=p1:80;socks=p2:1080" this sets host p2, port 1080 and type 3.
			// Without such a token the settings are left unchanged, and a non-numeric port makes
			// int.Parse throw.
			if (!HttpAuthSettings.IsProxyEnabled(useDefaultCredentials))
			{
				return;
			}
			Tokenizer w = new Tokenizer(HttpAuthSettings.GetProxyServer(useDefaultCredentials), ";");
			string ag = "";
			int ah = -1;
			while (w.HasMoreTokens())
			{
				string p = w.ReadToken();
				int ai = p.IndexOf("=");
				int aj = p.IndexOf(":");
				if (ai > -1 && aj > -1 && p.StartsWith("socks="))
				{
					ag = PemEncodingHelper.SubstringRange(p, ai + 1, aj);
					ah = int.Parse(PemEncodingHelper.SubstringFrom(p, aj + 1).Trim());
				}
			}
			if (ag.Length > 0 && ah > -1)
			{
				firewallSettings.SetHost(ag);
				firewallSettings.SetPort(ah);
				firewallSettings.SetFirewallType(3);
			}
		}

		public bool GetSslBlocking()
		{
			return sslBlocking;
		}

		public void SetSslBlocking(bool ac)
		{
			sslBlocking = ac;
		}

		public bool IsDisconnected()
		{
			bool ac = connectionState == 0; // Closed
			return ac;
		}

		public bool IsConnecting()
		{
			bool ac = connectionState == 1; // Connecting
			return ac;
		}

		public bool IsConnected3()
		{
			bool ac = connectionState == 2; // Open
			return ac;
		}

		public bool IsDisconnecting()
		{
			bool ac = connectionState == 3; // Listening
			return ac;
		}


		public void SetReceiveEnabled(bool ac)
		{
			lock (SyncRoot)
			{
				// The stored flag is applied to the transport only while open; StartSsl applies it
				// when the connection completes.
				receiveEnabled = ac;
				if (connectionState == 2)
				{
					Transport2.SetReadEnabled(ac);
				}
			}
		}

		public bool IsReceiveEnabled()
		{
			return receiveEnabled;
		}

		/// <summary>
		/// Sets the end-of-line characters.
		/// </summary>
		public void SetSslPayload(byte[] ac)
		{
			lock (SyncRoot)
			{
				// Stores a copy in base.ReceiveBuffer, which RestoreReceiveSettings hands to the
				// transport as its pending buffer at connect time. While open, it is applied at
				// once.
				base.ReceiveBuffer = PemEncodingHelper.CloneBytes(ac);
				if (connectionState == 2)
				{
					Transport2.SetPendingBuffer(base.ReceiveBuffer);
				}
			}
		}

		public void SetLineMode(byte[] ac, int ad, bool af)
		{
			bool ag;
			lock (SyncRoot)
			{
				// Reception is paused while the buffer, length and line mode change together, then
				// put back to its earlier state, so no data is handled under a half-applied
				// setting.
				ag = IsReceiveEnabled();
				this.SetReceiveEnabled(false);
				SetSslPayload(ac);
				SetBufferSize(ad);
				this.SetSingleLineMode(af);
				this.SetReceiveEnabled(ag);
			}
		}

		public void SetSslPayloadRange(byte[] ac, int ad, int af)
		{
			// Copies the given range before storing it.
			SetSslPayload(PemEncodingHelper.CopyRange(ac, ad, af));
		}

		public byte[] GetSslCertBytes()
		{
			return base.ReceiveBuffer;
		}

		/// <summary>
		/// Sends the contents of the file at the given path to the host.
		/// </summary> 
		public void ReadFile(string ac)
		{
			try
			{
				// readingFile makes GetReadCount report readCount, which OnBlockingRead increases
				// per chunk. The file wrapper is always closed afterwards, and an IOException
				// becomes code 303.
				readingFile = true;
				readCount = 0;
				OnBlockingRead(new LockHandle(ac), true);
			}
			catch (IOException ex)
			{
				string ad = "Could not open file: " + MimeCodecException.GetExceptionText(ex);
				throw new MimeCodecException(303, ad);
			}
		}

		/// <summary>
		/// Sends data from a stream to the host.
		/// </summary>
		public void ReadStream(OutputStream ac)
		{
			// Stream transfers are not counted in readCount, and the stream is closed afterwards
			// only when closeStreamAfterTransfer is set.
			readingFile = false;
			OnBlockingRead(ac, closeStreamAfterTransfer);
		}

		public virtual void OnBlockingRead(OutputStream ac, bool ad)
		{
			bool ae = false;
			try
			{
				// Refused with code EmptyByteArrays.A when the transport is non-blocking and
				// GetAttempts() is 0. SetAttempts with a positive count switches the transport to
				// blocking.
				if (!Transport2.GetBlockingMode() && GetAttempts() == 0)
				{
					throw new MimeCodecException(EmptyByteArrays.A, "This operation cannot be performed in a non-blocking manner.");
				}
				ae = connectTimeoutTicks > 0 && connectTimeoutSet == 0L;
				if (ae)
				{
					CloseForRetry();
				}
				try
				{
					// The read buffer matches the transport's send buffer size, or
					// EmptyByteArrays.m when that size is 0. Each positive count from ac.n is sent
					// from ai through SendRangeChunked with flag 1, under SyncRoot per piece.
					byte[] ai = new byte[GetOutBufferSize() == 0 ? EmptyByteArrays.m : GetOutBufferSize()];
					int local36 = -1;
					while ((local36 = ac.n(ai, 0, ai.Length)) > 0)
					{
						lock (SyncRoot)
						{
							SendRangeChunked(ai, 0, local36, 1);
							if (readingFile)
							{
								readCount += local36;
							}
						}
					}
				}
				finally
				{
					if (ae)
					{
						connectTimeoutSet = 0L;
						if (SynchronizeEvents)
						{
							CloseIfNotLogging();
						}
					}
				}
			}
			catch (IOException ex)
			{
				throw new MimeCodecException(EmptyByteArrays.I, "Cannot read from stream: " + MimeCodecException.GetExceptionText(ex));
			}
			finally
			{
				try
				{
					// ac.y() runs when ad is true even after a failure, and an IOException from it
					// is ignored so the original error is kept.
					if (ad && ac != null)
					{
						ac.y();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		/// <summary>
		/// Sets the stream that receives incoming data.
		/// </summary>
		public void SetOutputStream(OutputStream ac)
		{
			// OnDataReceived writes to this stream when no read is pending.
			outputStream = ac;
		}

		protected internal virtual void OnReconnectRequest()
		{
			// Disconnects and ignores any MimeCodecException.
			try
			{
				ConnectInternal(false, false);
			}
			catch (MimeCodecException)
			{
			}
		}

		/// <summary>
		/// Sends urgent data on the socket.
		/// </summary>
		public void SendUrgent(byte[] ac)
		{
			// Empty or null data is ignored rather than sent.
			if (ac != null && ac.Length > 0)
			{
				Transport2.SendUrgentData(ac);
			}
		}

		/// <summary>
		/// Sends data to the host.
		/// </summary>
		public void SendBytes(byte[] ac)
		{
			if (ac == null || ac.Length == 0)
			{
				return;
			}
			SendRange(ac, 0, ac.Length);
		}

		public virtual void SendRange(byte[] ac, int ad, int af)
		{
			// Any ordinary send clears readingFile, so GetReadCount then reports the transport's
			// status instead of the file count. Sending requires an open connection (1117).
			readingFile = false;
			if (ac != null && af != 0)
			{
				lock (SyncRoot)
				{
					if (connectionState == 2)
					{
						// Same timed-call wrapper as Connect: CloseForRetry runs only when a
						// timeout is configured and no deadline is set. connectTimeoutSet is then
						// cleared and, with SynchronizeEvents, CloseIfNotLogging runs even if the
						// send throws.
						bool ag = connectTimeoutTicks > 0 && connectTimeoutSet == 0L;
						if (ag)
						{
							CloseForRetry();
						}
						try
						{
							Transport2.SendChecked(ac, ad, af);
						}
						finally
						{
							if (ag)
							{
								connectTimeoutSet = 0L;
								if (SynchronizeEvents)
								{
									CloseIfNotLogging();
								}
							}
						}
					}
					else
					{
						throw new MimeCodecException(1117, "Action impossible while not connected.");
					}
				}
			}
		}

		internal void SendAllChunked(byte[] ac, int ad, int af)
		{
			// Sends the whole array; ad is passed on as the SendRaw flag and af as the piece size.
			this.SendChunked(ac, 0, ac.Length, ad, af);
		}

		internal void SendChunked(byte[] ac, int ad, int af, int aj, int an)
		{
			lock (SyncRoot)
			{
				// Splits af bytes into pieces of at most an; for example, 10000 bytes with an =
				// 4096 go out as 4096, 4096 and 1808. The state is checked before each piece, so a
				// disconnect midway throws 1117 after the earlier pieces were sent.
				while (af > 0)
				{
					if (connectionState != 2)
					{
						throw new MimeCodecException(1117, "Action impossible while not connected.");
					}
					int ap = af > an ? an : af;
					Transport2.SendRaw(ac, ad, ap, aj);
					ad += ap;
					af -= ap;
				}
			}
		}

		internal void SendAll(byte[] ac, int ad)
		{
			// Uses EmptyByteArrays.m as the piece size.
			this.SendChunked(ac, 0, ac.Length, ad, EmptyByteArrays.m);
		}

		internal void SendRangeChunked(byte[] ac, int ad, int af, int aj)
		{
			this.SendChunked(ac, ad, af, aj, EmptyByteArrays.m);
		}

		public int GetReadCount()
		{
			int ac;
			lock (SyncRoot)
			{
				// Returns 0 when not open, the file byte count during ReadFile, and
				// Transport2.GetLastStatus() otherwise.
				if (connectionState != 2)
				{
					ac = 0;
				}
				else if (readingFile)
				{
					ac = readCount;
				}
				else
				{
					ac = Transport2.GetLastStatus();
				}
				return ac;
			}
		}

		public bool IsGracefulShutdown()
		{
			return GracefulShutdown;
		}

		public void SetBufferSize(int ac)
		{
			lock (SyncRoot)
			{
				// bufferSize is also what RestoreReceiveSettings gives back to the transport after
				// a proxy handshake used its own limits.
				bufferSize = ac;
				Transport2.SetMaxBufferLength(ac);
			}
		}

		public int GetBufferSize()
		{
			return bufferSize;
		}

		public void SetChunkSize(int ac)
		{
			lock (SyncRoot)
			{
				chunkSize = ac;
				// When not already inside ProcessChunks, this re-runs it with no new data so bytes
				// already buffered are cut to the new size at once. The flag prevents re-entry
				// when an event handler changes the size.
				if (!processingChunks)
				{
					ProcessChunks(EmptyByteArrays.bcg, false);
				}
			}
		}

		public int GetChunkSize()
		{
			return chunkSize;
		}

		public bool GetNtlmFlag()
		{
			// GetNtlmFlag and SetUseHttpPolicyMethod both use the transport's auto-reset flag, as
			// does the UseHTTPPolicyFileMethod option.
			return Transport2.IsAutoReset();
		}

		public void SetUseHttpPolicyMethod(bool ac)
		{
			lock (SyncRoot)
			{
				Transport2.SetAutoReset(ac);
			}
		}

		public void SetLinger(bool ac)
		{
			lock (SyncRoot)
			{
				Transport2.SetLingerEnabled(ac);
			}
		}

		public bool IsLinger()
		{
			return Transport2.GetLingerEnabled();
		}

		public void SetLingerTime(int ac)
		{
			lock (SyncRoot)
			{
				Transport2.SetLingerTime(ac);
			}
		}

		public int GetLingerTime()
		{
			return Transport2.GetLingerTime();
		}

		public void SetAllowWeakDhKeys(bool ac)
		{
			lock (SyncRoot)
			{
				// SetAllowWeakDhKeys and IsNagleEnabled work on the transport's out-of-band-inline
				// flag, not on the allowWeakDhKeys field.
				Transport2.SetOutOfBandInline(ac);
			}
		}

		public bool IsNagleEnabled()
		{
			return Transport2.GetOutOfBandInline();
		}

		public void SetTcpNoDelay(bool ac)
		{
			lock (SyncRoot)
			{
				// TcpNoDelay maps onto the transport's SetDebug and GetDebug pair.
				Transport2.SetDebug(ac);
			}
		}

		public bool IsTcpNoDelay()
		{
			return Transport2.GetDebug();
		}

		public void SetTcpKeepAlive(bool ac)
		{
			lock (SyncRoot)
			{
				Transport2.SetKeepAlive(ac);
			}
		}

		public bool IsTcpKeepAlive()
		{
			return Transport2.GetKeepAlive();
		}

		public void SetKeepAliveTime(int ac)
		{
			lock (SyncRoot)
			{
				Transport2.SetKeepAliveTime(ac);
			}
		}

		public int GetKeepAliveTime()
		{
			return Transport2.GetKeepAliveTime();
		}

		public void SetKeepAliveInterval(int ac)
		{
			lock (SyncRoot)
			{
				Transport2.SetKeepAliveInterval(ac);
			}
		}

		public int GetKeepAliveInterval()
		{
			return Transport2.GetKeepAliveInterval();
		}

		public virtual void SetInBufferSize(int ac)
		{
			lock (SyncRoot)
			{
				Transport2.SetRecvBufferSize(ac);
			}
		}

		public int GetInBufferSize()
		{
			return Transport2.GetRecvBufferSize();
		}

		public virtual void SetOutBufferSize(int ac)
		{
			lock (SyncRoot)
			{
				Transport2.SetSendBufferSize(ac);
			}
		}

		public int GetOutBufferSize()
		{
			return Transport2.GetSendBufferSize();
		}

		internal void SetMaxTransferRate(long ac)
		{
			lock (SyncRoot)
			{
				// The transfer-rate setting maps onto the transport's timeout ticks.
				Transport2.SetTimeoutTicks(ac);
			}
		}

		internal long GetMaxTransferRate()
		{
			return Transport2.GetTimeoutTicks();
		}


		public override void SetAttempts(int ac)
		{
			base.SetAttempts(ac);
			// A positive attempt count turns on the transport's blocking mode, which
			// OnBlockingRead requires.
			Transport2.SetBlockingMode(ac > 0);
		}


		/// <summary>
		/// Gets the User-Agent header line for the firewall.
		/// </summary>
		private string GetUserAgentHeader()
		{
			// The realm value from the firewall settings is sent as the User-Agent header; null or
			// empty produces no header line.
			string ac = firewallSettings.GetRealm();
			string ad;
			if (!PemEncodingHelper.IsNullOrZeroLength(ac))
			{
				ad = "User-Agent: " + ac + "\r\n";
			}
			else
			{
				ad = "";
			}
			return ad;
		}


		/// <summary>
		/// Initialize an HTTP tunnel connection.
		/// </summary>
		private void SendHttpConnect()
		{
			// Builds the tunnel request. The authorization value is inserted as stored after
			// "Basic ", with no encoding here. Firewall data follows the headers, then
			// EmptyByteArrays.bci.
			string ac = "CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\n";
			string ad = firewallSettings.GetAuthorization();
			if (ad.Length > 0)
			{
				ac = ac + "Proxy-Authorization: Basic " + ad + "\r\n";
			}
			ac = ac + GetUserAgentHeader();
			SendToProxy(PemEncodingHelper.EncodeDefault(ac));
			if (firewallData.Length > 0)
			{
				SendToProxy(firewallData);
			}
			SendToProxy(EmptyByteArrays.bci);
		}

		/// <summary>
		/// Handles the response of an HTTP tunnel firewall.
		/// </summary>
		private void HandleHttpResponse(byte[] ac, bool ad)
		{
			// Reads the proxy's reply, with ad marking a line end. Until proxyResponse is set,
			// bytes collect in proxyBuffer, and the first complete line becomes proxyResponse with
			// a trailing CR (13) removed; af shrinks by one so OnFirewallData gets the trimmed
			// chunk too. The status is judged only at the first later line that is empty or starts
			// with CR, which is the end of the headers.
			int af = ac.Length;
			if (proxyResponse == null)
			{
				if (ad)
				{
					proxyBuffer.AppendRange(ac, 0, ac.Length);
					int aj = proxyBuffer.GetLength();
					if (proxyBuffer.ByteAt(aj - 1) == 13)
					{
						aj--;
						af--;
					}
					proxyResponse = proxyBuffer.GetRange(0, aj);
				}
				else
				{
					proxyBuffer.AssignOrAppend(ac);
				}
			}
			else if (ad && (ac.Length == 0 || ac[0] == 13))
			{
				try 
				{
					// Offset 9 is the first digit of the status code after "HTTP/1.x ". 50 is '2'
					// (tunnel established); any other status is an error. A status line too short to index lands
					// in the catch and is reported as a firewall error.
					if (proxyResponse[9] == 50)
					{
						CompleteConnection();
					}
					else
					{
						throw new MimeCodecException(FirewallErrorCode, "Firewall error. " + PemEncodingHelper.DecodeWithCharsetStrict(proxyResponse, errorEncoding) + ".");
					}
				}
				catch (Exception)
				{
					// The non-2xx throw above is caught here too and replaced by the same message,
					// with the status line decoded using errorEncoding.
					throw new MimeCodecException(FirewallErrorCode, "Firewall error. " + PemEncodingHelper.DecodeWithCharsetStrict(proxyResponse, errorEncoding) + ".");
				}
			}
			// Every reply chunk is also passed to OnFirewallData, trimmed when a CR was dropped
			// above.
			if (af == ac.Length)
			{
				OnFirewallData(ac);
			}
			else
			{
				OnFirewallData(PemEncodingHelper.CopyRange(ac, 0, af));
			}
		}

		private string GetAuthScheme()
		{
			// Type 4 uses the NTLM scheme name and any other type, in practice 5, uses Negotiate.
			// The name is used in headers and to skip the scheme prefix in Proxy-Authenticate.
			return firewallSettings.GetFirewallType() == 4 ? "NTLM" : "Negotiate";
		}

		private object GetChannelBindingState()
		{
			// Passes null to Authenticate when no TLS handler is attached.
			return Transport2.GetHandler() == null ? null : Transport2.GetHandler().GetNullState();
		}

		/// <summary>
		/// Builds the NTLM or Negotiate token for the firewall.
		/// </summary>
		internal string BuildNtlmToken(string ac, string ad, string af, string aj, string an)
		{
			// The client is created once with useSystemSspi and extendedProtection, signing set
			// from IsProxyAuthEnabled (the UseNTLMV2 option) and bindings from the server
			// certificate; later calls reuse it. Each call resets the session flag and decodes the
			// base64 challenge an, which is "" for the first message. It returns the token as text
			// with CR LF removed so it fits one header line, or "" when Authenticate returns null.
			// Errors become code 0.
			if (ntlmClient == null)
			{
				ntlmClient = new NtlmClient(false, useSystemSspi, extendedProtection);
				ntlmClient.SetAlwaysSign(IsProxyAuthEnabled());
				ntlmClient.SetChannelBindings(GetServerCertificate());
			}
			try
			{
				ntlmClient.SetNewSession(noLmResponseNtlmV1);
				byte[] ap = PemEncodingHelper.DecodeBase64Bytes(PemEncodingHelper.EncodeAsciiOrLatin(an));
				var @as = ntlmClient.Authenticate(ac, ad, Domain, af, aj, ap, GetChannelBindingState());
				if (@as == null)
				{
					return "";
				}
				string at = PemEncodingHelper.DecodeAsciiText(PemEncodingHelper.InflateAll(@as));
				return at.Replace("\r\n", "");
			}
			catch (Exception oe)
			{
				throw new MimeCodecException(0, MimeCodecException.GetExceptionText(oe));
			}
		}

		internal string UnwrapToken(string ac, int ad, bool[] af)
		{
			// Returns "" without a client. Otherwise it decodes base64 ac, unwraps it with
			// ntlmClient and returns the result as ASCII text; errors become code 0.
			if (ntlmClient == null)
			{
				return "";
			}
			try
			{
				byte[] ag = PemEncodingHelper.DecodeBase64Bytes(PemEncodingHelper.EncodeAsciiOrLatin(ac));
				var ah = ntlmClient.Unwrap(ag, ad, af);
				return PemEncodingHelper.DecodeAsciiText(PemEncodingHelper.InflateAll(ah));
			}
			catch (Exception oe)
			{
				throw new MimeCodecException(0, MimeCodecException.GetExceptionText(oe));
			}
		}

		internal string WrapToken(byte[] ac, int ad, bool af)
		{
			// Returns "" without a client. The wrapped result has CR LF removed, like
			// BuildNtlmToken's tokens.
			if (ntlmClient == null)
			{
				return "";
			}
			try
			{
				var ag = ntlmClient.Wrap(ac, ad, af);
				string ah = PemEncodingHelper.DecodeAsciiText(PemEncodingHelper.InflateAll(ag));
				return ah.Replace("\r\n", "");
			}
			catch (Exception oe)
			{
				throw new MimeCodecException(0, MimeCodecException.GetExceptionText(oe));
			}
		}

		internal string BuildWrappedReply(string ac, string ad)
		{
			if (ntlmClient == null)
			{
				return "";
			}
			// The unwrap result is discarded. The reply is a 4-byte header whose first byte is 1,
			// followed by ad's bytes from offset 4; for example, "abc" gives 1,0,0,0,'a','b','c'
			// before wrapping.
			var af = new bool[1];
			UnwrapToken(ac, 0, af);
			byte[] ag = PemEncodingHelper.EncodeDefault(ad);
			byte[] ah = new byte[4 + ag.Length];
			ah[0] = 1;
			Clock.c(ag, 0, ah, 4, ag.Length);
			return WrapToken(ah, 0, true);
		}

		protected virtual void SendToProxy(byte[] ac)
		{
			// Virtual; every proxy handshake message passes through here.
			Transport2.Send(ac);
		}

		/// <summary>
		/// Initialize an NTLM or Negotiate firewall connection.
		/// </summary>
		private void SendNtlmConnect()
		{
			// First NTLM/Negotiate message: a token built from an empty challenge, sent with
			// Keep-Alive because the challenge and the answer travel on the same connection.
			// firewallStage 1 then waits for the status line.
			string ad = BuildNtlmToken(GetAuthScheme(), firewallSettings.GetFrameworkName(), firewallSettings.GetPassword(), GetRemoteHost(), "");
			string ac = "CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\nProxy-Authorization: "
				+ GetAuthScheme() + " " + ad + "\r\nProxy-Connection: Keep-Alive\r\n"
				+ GetUserAgentHeader() + "\r\n";
			SendToProxy(PemEncodingHelper.EncodeDefault(ac));
			if (firewallData.Length > 0)
			{
				SendToProxy(firewallData);
			}
			firewallStage = 1;
		}

		/// <summary>
		/// Initialize a digest firewall connection.
		/// </summary>
		private void SendDigestRequest()
		{
			// Sends an unauthenticated CONNECT to obtain the Digest challenge; stage 1 waits for
			// the status line.
			string ac = "CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\nHost: " + remoteHost + ":" + remotePort
				+ "\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\n"
				+ GetUserAgentHeader() + "\r\n";
			SendToProxy(PemEncodingHelper.EncodeDefault(ac));
			if (firewallData.Length > 0)
			{
				SendToProxy(firewallData);
			}
			firewallStage = 1;
		}

		/// <summary>
		/// Sends the CONNECT request with the digest authorization.
		/// </summary>
		private void SendDigestAuthorization()
		{
			// Uses the proxy user, the password and the URI from GetDotNetVersionLabel to build
			// the Proxy-Authorization value. Stage 5 then waits for the final status.
			digest.SetCredentials(firewallSettings.GetFrameworkName(), firewallSettings.GetPassword());
			digest.SetRequestInfo("CONNECT", firewallSettings.GetDotNetVersionLabel(), EmptyByteArrays.bcg);
			object bc = digest.BuildAuthorizationHeader();
			string bd = string.Concat(new object[] {
				"CONNECT ", GetRemoteHost(), ":", GetRemotePort(),
				" HTTP/1.0\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\nProxy-Authorization: ",
				bc as string, "\r\n", GetUserAgentHeader(), "\r\n" });
			SendToProxy(PemEncodingHelper.EncodeDefault(bd));
			firewallStage = 5;
		}

		/// <summary>
		/// Handles the responses of a digest firewall connection.
		/// </summary>        
		private void HandleDigestResponse(byte[] ac, bool ad)
		{
			// Works line by line while the transport is in line mode (IsQueueBusy). Once the
			// headers end, it leaves line mode and counts raw body bytes. lineBuffer is cleared
			// after every handled call.
			lineBuffer.AssignOrAppend(ac);
			if (!ad && Transport2.IsQueueBusy())
			{
				return;
			}

			string ae = "";
			int af = 0;
			int ag = 0;
			string ah = "";
			string ai = "";
			switch (firewallStage)
			{
				case 1:
				{
					ae = lineBuffer.DecodeAll();
					af = ae.IndexOf(" ");
					ag = ae.IndexOf(" ", af + 1);
					ah = ByteConverter.Substring(ae, af + 1, ag);
					ai = ByteConverter.SubstringFrom(ae, ag + 1);
					// 401 and 407 carry a challenge and a 2xx means no authentication is needed.
					// Any other code closes the connection, raises an error event and throws 118;
					// for example, "HTTP/1.0 407 ..." gives ah = "407".
					int aj = int.Parse(ah.Trim());
					if (aj != 401 && aj != 407 && ah[0] != '2')
					{
						ConnectInternal(false, false);
						RaiseErrorCode(FirewallErrorCode, ae);
						throw new MimeCodecException(FirewallErrorCode, "Firewall error while attempting digest authentication. Expected 401 or 407 but got: " + aj + " " + ai);
					}
					lineBuffer.Clear();
					if (ah[0] == '2')
					{ // Done if firewall doesn't ask for authentication.
						firewallStage = 6;
						// Restoring the saved line-mode flag and pending buffer returns the
						// transport to the settings it had before negotiation.
						Transport2.SetQueueBusy(savedQueueBusy);
						Transport2.SetPendingBuffer(savedEol);
						CompleteConnection();
					}
					else
					{
						firewallStage = 2;
					}
					break;
				}
				case 2:
				{
					ae = lineBuffer.DecodeAll();
					// An empty line ends the headers. A chunked body goes to stage 7; otherwise
					// raw mode starts and, with no body, the authorization is sent at once. The
					// empty line then also passes through the header lookups below.
					if (ae.Length == 0)
					{
						if (chunked)
						{
							firewallStage = 7;
							break;
						}
						firewallStage = 3;
						Transport2.SetQueueBusy(false);
						Transport2.SetPendingBuffer(EmptyByteArrays.bcg);
						if (contentLength == 0)
						{
							firewallStage = 4;
							SendDigestAuthorization();
						}
					}
					string ak = HeaderCollection.GetHeaderName(ae);
					string al = HeaderCollection.GetHeaderValue(ae);
					if (ByteConverter.EqualsOrdinalIgnoreCase(ak, "Content-Length"))
					{
						contentLength = int.Parse(al.Trim());
						chunkBytesRead = 0;
						chunked = false;
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(ak, "Proxy-Authenticate"))
					{
						if (al.ToLower().Trim().StartsWith("digest"))
						{
							digest.ParseChallenge(al);
						}
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(ak, "Transfer-Encoding"))
					{
						if (al.Length > 0 && ByteConverter.EqualsOrdinalIgnoreCase(al, "Chunked"))
						{
							chunked = true;
						}
					}
					break;
				}
				case 7:
					try
					{
						// Chunk sizes are hex, so "1a" means 26 bytes. "0" ends the body, switches
						// to raw mode and waits in stage 4 for the next data before sending the
						// authorization. A malformed size becomes code 118.
						contentLength = int.Parse(lineBuffer.DecodeAll().Trim(), NumberStyles.HexNumber);
						chunkBytesRead = 0;
						if (contentLength == 0)
						{
							Transport2.SetQueueBusy(false);
							Transport2.SetPendingBuffer(EmptyByteArrays.bcg);
							firewallStage = 4;
						}
						else
						{
							firewallStage = 3;
						}
					}
					catch (Exception oe)
					{
						throw new MimeCodecException(FirewallErrorCode, "Failed to parse trunked length: " + MimeCodecException.GetExceptionText(oe));
					}
					break;
				case 3:
					// Counts raw body bytes. For example, Content-Length 120 arriving as 100 and
					// then 20 bytes sends the authorization on the second chunk.
					chunkBytesRead += ac.Length;
					if (!chunked && chunkBytesRead < contentLength)
					{
						break;
					}
					if (chunked)
					{
						if (chunkBytesRead >= contentLength)
						{
							firewallStage = 7;
						}
						else
						{
							chunkBytesRead += 2;
						}
						break;
					}
					firewallStage = 4;
					SendDigestAuthorization();
					break;
				case 4:
					SendDigestAuthorization();
					break;
				case 5:
				{
					ae = lineBuffer.DecodeAll();
					af = ae.IndexOf(" ");
					ag = ae.IndexOf(" ", af + 1);
					ah = ByteConverter.Substring(ae, af + 1, ag);
					ai = ByteConverter.SubstringFrom(ae, ag + 1);
					// Only a 2xx after authenticating completes the tunnel. Otherwise the
					// connection is closed and the error event carries proxyBuffer's text.
					if (ah[0] != '2')
					{
						ConnectInternal(false, false);
						RaiseErrorCode(FirewallErrorCode, proxyBuffer.DecodeAll());
						throw new MimeCodecException(FirewallErrorCode, "Firewall error after digest authentication. Expected a status code beginning with 2 but got: " + ah + " " + ai);
					}
					lineBuffer.Clear();
					firewallStage = 6;
					Transport2.SetQueueBusy(savedQueueBusy);
					Transport2.SetPendingBuffer(savedEol);
					CompleteConnection();
					break;
				}
				default:
					break;
			}
			lineBuffer.Clear();
		}

		/// <summary>
		/// Handles the responses of an NTLM or Negotiate firewall connection.
		/// </summary>
		private void HandleNtlmResponse(byte[] ac, bool ad)
		{
			// Handles one line per call once ad marks its end. Stage 1 reads the status, 2 the
			// headers, 3 the body, 6 a chunk length, 4 the status after the answer, and 5 the
			// remaining headers up to the blank line, which completes the connection.
			lineBuffer.AssignOrAppend(ac);
			if (!ad)
			{
				return;
			}

			string ae = "";
			int af = 0;
			int ag = 0;
			string ah = "";
			string ai = "";
			switch (firewallStage)
			{
				case 1: // First response
				{
					ae = lineBuffer.DecodeAll();
					af = ae.IndexOf(" ");
					ag = ae.IndexOf(" ", af + 1);
					ah = ByteConverter.Substring(ae, af + 1, ag);
					ai = ByteConverter.SubstringFrom(ae, ag + 1);
					int aj = int.Parse(ah.Trim());
					if (aj != 401 && aj != 407 && ah[0] != '2')
					{
						ConnectInternal(false, false);
						RaiseErrorCode(FirewallErrorCode, ae);
						throw new MimeCodecException(FirewallErrorCode, "Firewall error while attempting NTLM authentication. Expected 401 or 407 but got: " + aj + " " + ai);
					}
					lineBuffer.Clear();
					// A 2xx skips authentication and goes to 5 to drain the headers; 401 and 407
					// go to 2.
					firewallStage = ah[0] == '2' ? 5 : 2;
					break;
				}
				case 2: // Headers of the challenge
				{
					ae = lineBuffer.DecodeAll();
					string ak = HeaderCollection.GetHeaderName(ae);
					string al = HeaderCollection.GetHeaderValue(ae);
					if (ByteConverter.EqualsOrdinalIgnoreCase(ak, "Content-Length"))
					{
						contentLength = int.Parse(al.Trim());
						chunkBytesRead = 0;
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(ak, "Proxy-Authenticate"))
					{
						string am = GetAuthScheme();
						if (al.Length > am.Length + 1)
						{
							// Keeps the token after the scheme name and one space; for example,
							// "NTLM abc" yields "abc". A value no longer than the scheme plus a
							// space leaves proxyBuffer unchanged.
							proxyBuffer.AssignString(ByteConverter.SubstringFrom(al, am.Length + 1));
						}
					}
					else if (ByteConverter.EqualsOrdinalIgnoreCase(ak, "Transfer-Encoding"))
					{
						if (al.Length > 0 && ByteConverter.EqualsOrdinalIgnoreCase(al, "Chunked"))
						{
							chunked = true;
						}
					}
					// An empty completed line ends the headers. The body is read next, or a chunk
					// length first when chunked; with no body, the answer is sent right away.
					if (ad && ac.Length == 0)
					{
						firewallStage = chunked ? 6 : 3;
					}
					lineBuffer.Clear();
					if (firewallStage == 3 && contentLength == 0)
					{
						ProcessNtlmBody();
					}
					break;
				}
				case 3: // Body of the challenge
					ProcessNtlmBody();
					break;
				case 6: // Chunk length
					if (lineBuffer.GetLength() > 0)
					{
						// Hex chunk length. An empty line here, such as the one after chunk data,
						// is skipped without changing the stage.
						contentLength = int.Parse(lineBuffer.DecodeAll().Trim(), NumberStyles.HexNumber);
						chunkBytesRead = 0;
						firewallStage = 3;
					}
					lineBuffer.Clear();
					break;
				case 4: // Server's final response
				{
					ae = lineBuffer.DecodeAll();
					af = ae.IndexOf(" ");
					ag = ae.IndexOf(" ", af + 1);
					ah = ByteConverter.Substring(ae, af + 1, ag);
					ai = ByteConverter.SubstringFrom(ae, ag + 1);
					if (ah[0] != '2')
					{
						ConnectInternal(false, false);
						RaiseErrorCode(FirewallErrorCode, proxyBuffer.DecodeAll());
						throw new MimeCodecException(FirewallErrorCode, "Firewall error after NTLM authentication. Expected a status code beginning with 2 but got: " + ah + " " + ai);
					}
					lineBuffer.Clear();
					firewallStage = 5;
					break;
				}
				case 5:
					lineBuffer.Clear();
					// Headers after the 2xx are discarded until the blank line, and then the
					// tunnel is complete.
					if (ad && ac.Length == 0)
					{
						CompleteConnection();
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Counts the body of the NTLM challenge and answers it once it is complete.
		/// </summary>
		private void ProcessNtlmBody()
		{
			// Each body line counts its length plus 2 for the CR LF that the line split removed;
			// for example, Content-Length 20 with lines of 10 and 8 bytes counts 12 and then 22,
			// which completes the body. A finished chunk of a chunked body returns to stage 6 for
			// the next size. A complete plain body, or the zero-length chunk, sends the answer
			// CONNECT with the token built from proxyBuffer and resets the counters.
			chunkBytesRead += lineBuffer.GetLength() + 2;
			lineBuffer.Clear();

			if (chunkBytesRead >= contentLength)
			{
				if (chunked && contentLength > 0)
				{
					firewallStage = 6;
					return;
				}

				string an = BuildNtlmToken(GetAuthScheme(), firewallSettings.GetFrameworkName(), firewallSettings.GetPassword(), GetRemoteHost(), proxyBuffer.DecodeAll());
				string ao = "CONNECT " + GetRemoteHost() + ":" + GetRemotePort() + " HTTP/1.0\r\nProxy-Authorization: "
					+ GetAuthScheme() + " " + an + "\r\nProxy-Connection: Keep-Alive\r\n"
					+ GetUserAgentHeader() + "\r\n";
				SendToProxy(PemEncodingHelper.EncodeDefault(ao));
				chunked = false;
				chunkBytesRead = contentLength = 0;
				firewallStage = 4;
			}
		}

		/// <summary>
		/// Initialize a SOCKS 4 firewall connection.
		/// </summary>
		private void SendSocks4Connect()
		{
			byte[] ac = EncodeAddress(remoteHost);

			if (ac[0] != 1)
			{ // Try resolving the name to an ip address if firewall doesn't accept host names.
				try 
				{ 
					remoteHost = ArrayCopyHelper.d(remoteHost, GetUseIPv6());
					ac = EncodeAddress(remoteHost);
				} 
				catch (Exception)
				{
					throw new MimeCodecException(FirewallErrorCode, "Firewall error. Only resolved ip addresses are accepted.");
				}
			}

			// Request layout per SOCKS 4: version 4, command 1 (CONNECT), port high byte then low
			// byte (8080 gives 31, 144), the four address bytes after EncodeAddress's type byte at
			// offsets 4–7, the user name from offset 8 and a closing zero. The array is therefore
			// the name length plus 9.
			byte[] username = PemEncodingHelper.EncodeDefault(firewallSettings.GetFrameworkName());
			byte[] tmp = new byte[username.Length + 9];
			tmp[0] = 4;
			tmp[1] = 1;
			tmp[2] = (byte)(remotePort >> 8);
			tmp[3] = (byte)(remotePort & 255);
			Clock.c(ac, 1, tmp, 4, 4);
			Clock.c(username, 0, tmp, 8, username.Length);
			tmp[tmp.Length - 1] = 0;
			SendToProxy(tmp);
		}

		/// <summary>
		/// Handles the response of a SOCKS 4 firewall.
		/// </summary>
		private void HandleSocks4Response(byte[] ac, bool ad)
		{
			// The reply's second byte is the status, and 90 completes the connection. Other codes
			// map into socks4Errors after subtracting 90, so 91 gives "Request rejected or
			// failed."; a code outside 91–93 hits the catch and is shown as not known.
			if (ac[1] == Socks4Granted)
			{
				CompleteConnection();
			}
			else
			{
				string ae;
				try 
				{
					ae = ac[1] + ": " + socks4Errors[ac[1] - Socks4Granted];
				} 
				catch (Exception)
				{
					ae = ac[1] + ": <not known>";
				}
				throw new MimeCodecException(FirewallErrorCode, "Firewall error. " + ae + ".");
			}
		}

		/// <summary>
		/// Initialize a SOCKS 4a firewall connection.
		/// </summary>
		private void SendSocks4aConnect()
		{
			// Tries plain SOCKS 4 first. Only when that fails with 118, meaning the host could not
			// be turned into an IPv4 address, is a SOCKS 4a request sent with the host name
			// instead.
			try
			{
				SendSocks4Connect();
			}
			catch (MimeCodecException oe)
			{
				if (oe.GetErrorCode() == FirewallErrorCode)
				{
					byte[] ac = PemEncodingHelper.EncodeDefault(firewallSettings.GetFrameworkName());
					byte[] ad = EncodeAddress(remoteHost);
					int ae = ad.Length;
					byte[] af = new byte[8 + ac.Length + 1 + (ae - 2) + 1];
					af[0] = 4;
					af[1] = 1;
					af[2] = (byte)(remotePort >> 8);
					af[3] = (byte)(remotePort & 255);
					af[4] = af[5] = af[6] = 0;
					af[7] = 1;
					Clock.c(ac, 0, af, 8, ac.Length);
					af[8 + ac.Length] = 0;
					Clock.c(ad, 2, af, 9 + ac.Length, ae - 2);
					af[af.Length - 1] = 0;
					SendToProxy(af);
				}
				else
				{
					throw oe;
				}
			}
		}

		private void SendSocks5Greeting()
		{
			// Offers two methods, 0 (no authentication) and 2 (user name and password). The 2-byte
			// reply is handled in stage 1 of HandleSocks5Response.
			byte[] ac = new byte[4];
			ac[0] = 5;
			ac[1] = 2;
			ac[2] = 0;
			ac[3] = 2;
			SendToProxy(ac);
		}

		private void SendSocks5Credentials()
		{
			byte[] ac = PemEncodingHelper.EncodeDefault(firewallSettings.GetFrameworkName());
			byte[] ad = PemEncodingHelper.EncodeDefault(firewallSettings.GetPassword());
			// User name/password sub-negotiation: version 1, the name length and name, then the
			// password length and password. For example, "bob"/"pw" gives
			// 1,3,'b','o','b',2,'p','w'.
			byte[] ae = new byte[3 + ac.Length + ad.Length];
			ae[0] = 1;
			ae[1] = (byte)ac.Length;
			Clock.c(ac, 0, ae, 2, ac.Length);
			ae[2 + ac.Length] = (byte)ad.Length;
			Clock.c(ad, 0, ae, 3 + ac.Length, ad.Length);
			SendToProxy(ae);
		}

		/// <summary>
		/// Encodes a host as a SOCKS address: an IPv4 address or a host name.
		/// </summary>
		private byte[] EncodeAddress(string ac)
		{
			Tokenizer ad = new Tokenizer(ac, ".");
			byte[] ae = new byte[5];
			ae[0] = 1;

			int af = 1;
			while (ad.HasMoreTokens())
			{
				try 
				{
					if (af > 4)
					{
						af = 6;
						break;
					}
					ae[af++] = (byte)int.Parse(ad.ReadToken().Trim());
				} 
				catch (FormatException)
				{
					af = 6;
				}
			}

			if (af == 1 || af == 6)
			{ // Host name
				byte length = (byte)ac.Length;
				ae = new byte[length + 2];
				ae[0] = 3;
				ae[1] = length;
				Clock.c(PemEncodingHelper.EncodeDefault(ac), 0, ae, 2, length);
			}
			return ae;
		}

		private void SendSocks5Request()
		{
			// socksBoundHost null means a CONNECT reply needs no address kept. The 5-byte read
			// covers the reply header plus the first address byte, which ParseSocks5Address uses
			// to size the rest. In listener mode the host and port fields are cleared so
			// HandleSocks5Address stores the two BIND replies in order.
			socksBoundHost = null;
			Transport2.SetMaxBufferLength(5);
			if (firewallListener)
			{
				localHost = "";
				localPort = 0;
				remoteHost = "";
				remotePort = 0;
				SendSocks5Bind();
			}
			else
			{
				SendSocks5Connect();
			}
		}

		/// <summary>
		/// Sends a SOCKS 5 CONNECT request.
		/// </summary>
		private void SendSocks5Connect()
		{
			byte[] ac = EncodeAddress(remoteHost);
			int ae = ac.Length;
			byte[] ad = new byte[ae + 5];
			ad[0] = 5;
			ad[1] = 1;
			ad[2] = 0;
			Clock.c(ac, 0, ad, 3, ae);
			ad[3 + ae] = (byte)(remotePort >> 8);
			ad[4 + ae] = (byte)(remotePort & 255);
			SendToProxy(ad);
		}

		/// <summary>
		/// Sends a SOCKS 5 BIND request.
		/// </summary>
		private void SendSocks5Bind()
		{
			// BIND request (command 2) with the address from EncodeAddress("") and port 0.
			byte[] ac = EncodeAddress("");
			int ae = ac.Length;
			byte[] ad = new byte[ae + 5];
			ad[0] = 5;
			ad[1] = 2;
			ad[2] = 0;
			Clock.c(ac, 0, ad, 3, ae);
			ad[3 + ae] = 0;
			ad[4 + ae] = 0;
			SendToProxy(ad);
		}

		/// <summary>
		/// Parses the address type of a SOCKS 5 reply.
		/// </summary>
		private void ParseSocks5Address(byte ac, byte ad)
		{
			// ac is the address type and ad the first address byte from the 5-byte header; af is
			// how many bytes remain to read. IPv4 needs 3 more plus a 2-byte port (5), a host name
			// uses ad as its length (9 gives 11), and IPv6 needs 15 plus 2 (17). Any other type
			// throws 118 with proxyResponse in hex.
			int af;
			string aj;
			switch (ac)
			{
				case 1:
					aj = (ad & 255) + ".";
					af = 5;
					break;
				case 3:
					aj = "";
					af = (byte)(ad + 2);
					break;
				case 4:
					aj = PemEncodingHelper.ToHexPair(ad) + ":";
					af = 17;
					break;
				default:
					throw new MimeCodecException(FirewallErrorCode, "Firewall error. " + PemEncodingHelper.HexJoinSpaces(proxyResponse) + ".");
			}
			// The first byte is kept as the start of the bound address only in listener mode. For
			// CONNECT, socksBoundHost stays null and HandleSocks5Address just completes the
			// connection.
			if (firewallListener)
			{
				socksBoundHost = aj;
			}
			firewallStage = 4;
			Transport2.SetMaxBufferLength(af);
		}

		private void HandleSocks5Address(byte[] ac)
		{
			// null means a CONNECT reply, so the rest is not parsed.
			if (socksBoundHost == null)
			{
				CompleteConnection();
				return;
			}
			int ad;
			int af;
			try
			{
				if (socksBoundHost.EndsWith("."))
				{ // IPv4
					af = 3;
					socksBoundHost = string.Concat(new object[] { socksBoundHost, ac[0] & 255, ".", ac[1] & 255, ".", ac[2] & 255 });
				}
				else if (socksBoundHost.Length == 0)
				{ // Host name
					// Host name: everything except the last two bytes is the name, and the port
					// follows it.
					af = ac.Length - 2;
					socksBoundHost = PemEncodingHelper.DecodeAsciiRange(ac, 0, af);
				}
				else
				{ // IPv6
					// IPv6: the 15 remaining address bytes are appended as ToHexPair text
					// separated by colons, and the port starts at index 15.
					for (af = 0; af < 15; af++)
					{
						socksBoundHost = socksBoundHost + PemEncodingHelper.ToHexPair(ac[af]);
						if (af < 14)
						{
							socksBoundHost = socksBoundHost + ":";
						}
					}
				}
				// The port is big-endian: the high byte shifted left 8, OR the low byte.
				ad = (ac[af] & 255) << 8 | ac[af + 1] & 255;
			}
			catch (Exception)
			{
				throw new MimeCodecException(FirewallErrorCode, "Firewall error. " + PemEncodingHelper.HexJoinSpaces(proxyResponse) + ".");
			}
			// The first BIND reply finds localHost empty, because SendSocks5Request cleared it,
			// and stores the proxy's listening address; stage 3 then waits for the second reply.
			// That second reply gives the connecting peer as remoteHost and remotePort and
			// completes the connection.
			if (localHost.Length == 0)
			{
				localHost = socksBoundHost;
				localPort = ad;
				firewallStage = 3;
			}
			else
			{
				remoteHost = socksBoundHost;
				remotePort = ad;
				CompleteConnection();
			}
			socksBoundHost = null;
		}

		/// <summary>
		/// Handles the replies of a SOCKS 5 firewall connection.
		/// </summary>
		private void HandleSocks5Response(byte[] ac, bool ad)
		{
			switch (firewallStage)
			{
				case 1:
				{ // Method selection
					// ac[1] is the method the proxy chose: 2 sends credentials, 0 goes straight to
					// the request, and 255 means no method was accepted. Any other value is also
					// rejected.
					if (ac[1] == 2)
					{ // Password authentication.
						firewallStage = 2;
						SendSocks5Credentials();
					}
					else if (ac[1] == 0)
					{ // No authentication.
						firewallStage = 3;
						SendSocks5Request();
					}
					else if (ac[1] == 255)
					{ // No acceptable methods.
						firewallStage = 0;
						throw new MimeCodecException(FirewallErrorCode, "Firewall error. Authentication method not accepted by server.");
					}
					else
					{
						throw new MimeCodecException(FirewallErrorCode, "Firewall error. Authentication method not accepted by server.");
					}
					break;
				}				
				case 2:
				{ // Password response
					if (ac[1] == 0)
					{
						firewallStage = 3;
						SendSocks5Request();
					}
					else
					{
						throw new MimeCodecException(FirewallErrorCode, "Firewall error. User " + firewallSettings.GetFrameworkName() + " not accepted.");
					}
					break;
				}
				case 3:
				{ // Command reply
					if (ac[1] == 0)
					{
						ParseSocks5Address(ac[3], ac[4]);
					}
					else
					{
						string ae;
						try 
						{
							// Reply codes index socks5Errors directly, so 5 gives "Connection
							// refused."; codes 9 and above fall into the catch as Unassigned.
							ae = ac[1] + ": " + socks5Errors[ac[1]];
						} 
						catch (Exception)
						{
							ae = ac[1] + ": Unassigned";
						}
						throw new MimeCodecException(FirewallErrorCode, "Firewall error." + ae + ".");
					}
					break;
				}
				case 4:
				{ // Bound address
					HandleSocks5Address(ac);
					break;
				}
			}
		}
		
		private void RestoreReceiveSettings()
		{
			// Gives the transport back the caller's pending buffer, line length and line mode
			// after the handshake used its own values. StartSsl calls this before reporting the
			// connection open.
			Transport2.SetPendingBuffer(base.ReceiveBuffer);
			Transport2.SetMaxBufferLength(bufferSize);
			Transport2.SetQueueBusy(singleLineMode);
		}

		internal void OnFirewallDisconnect(MimeCodecException ex)
		{
			if (ex != null)
			{ // We couldn't connect since the remote host is closed.
				RaiseStatus("Remote host disconnected.", ex);
				c(ex);
				OnDisconnect(ex);
				return;
			}
			// The TCP connection is up at this point. Without an active proxy it is complete at
			// once. Otherwise the transport's line-mode flag and pending buffer are saved and line
			// mode is turned off before the type-specific first message.
			UpdateLastActivity();
			OpenRecordFile();
			try
			{
				if (firewallSettings == null || firewallSettings.GetFirewallType() == 0 || !firewallSettings.IsEnabled())
				{ // Normal connection.
					CompleteConnection();
				}
				else
				{ // Start firewall negotiation.
					this.savedQueueBusy = Transport2.IsQueueBusy();
					savedEol = Transport2.GetPendingBuffer();
					Transport2.SetQueueBusy(false);
					switch (firewallSettings.GetFirewallType())
					{
						case 1:
						{ // HTTP tunnel.
							// The HTTP tunnel uses pending buffer bch. The NTLM and digest cases
							// turn line mode back on, and the SOCKS cases read raw with the
							// maximum length set to the fixed reply sizes: 8 for SOCKS 4 and 2 for
							// the SOCKS 5 method reply.
							Transport2.SetPendingBuffer(EmptyByteArrays.bch);
							proxyBuffer.Clear();
							proxyResponse = null;
							SendHttpConnect();
							break;
						}
						case 8:
						{ // Digest.
							Transport2.SetQueueBusy(true);
							proxyBuffer.Clear();
							proxyResponse = null;
							digest.ResetAll();
							SendDigestRequest();
							break;
						}
						case 4:
						case 5:
						{ // NTLM or Negotiate.
							Transport2.SetQueueBusy(true);
							proxyBuffer.Clear();
							proxyResponse = null;
							SendNtlmConnect();
							break;
						}
						case 2:
						{ // SOCKS 4.
							Transport2.SetPendingBuffer(EmptyByteArrays.bcg);
							Transport2.SetMaxBufferLength(8);
							SendSocks4Connect();
							break;
						}
						case 6:
						{ // SOCKS 4a.
							Transport2.SetPendingBuffer(EmptyByteArrays.bcg);
							Transport2.SetMaxBufferLength(8);
							SendSocks4aConnect();
							break;
						}
						case 3:
						{ // SOCKS 5.
							firewallStage = 1;
							Transport2.SetPendingBuffer(EmptyByteArrays.bcg);
							Transport2.SetMaxBufferLength(2);
							SendSocks5Greeting();
							break;
						}
						default:
							break;
					}
				}
			}
			catch (MimeCodecException oe)
			{
				// A failed first message records the error, marks the control closed only in
				// blocking connect mode, and closes the transport, ignoring any close failure.
				c(oe);
				if (connectMode == 1)
				{
					connectionState = 0; //closed
				}
				try
				{
					Transport2.ConnectCore(false, false);
				}
				catch (MimeCodecException)
				{
				}
			}
		}

		internal void OnDataReceived(byte[] ac, bool ad)
		{
			// Once an error is pending, all further data is dropped.
			if (this.PendingError != null)
			{
				return;
			}
			if (connectionState == 2)
			{
				if (this.responseLine == null)
				{ // Save incoming data for a pending read.
					this.lineBuffer.AssignOrAppend(ac);
					// A pending read completes on a line end, or earlier when expectedLength is
					// positive and reached; until then the bytes stay in lineBuffer.
					if (!ad && (this.expectedLength <= 0 || this.lineBuffer.GetLength() < this.expectedLength))
					{
						return;
					}
				}

				if (this.responseLine == null)
				{
					// Decoded with ToText by default or with the charset given to ReceiveText.
					// Reception is then switched off so no later data is taken before the caller
					// reads the result.
					if (this.responseEncoding == null)
					{
						this.responseLine = this.lineBuffer.ToText();
					}
					else
					{
						this.responseLine = PemEncodingHelper.DecodeWithCharsetStrict(this.lineBuffer.ToArray(), this.responseEncoding);
					}
					this.lineBuffer.Clear();
					SetReceiveEnabled(false);
				}
				else
				{
					try 
					{
						// Without a pending read, data also goes to the output stream when one is
						// set; a write failure is passed to c rather than thrown.
						if (outputStream != null)
						{
							outputStream.u(ac);
						}
					} 
					catch (Exception me)
					{
						c(me);
					}
				}

				// In both cases the data is also raised as an event, re-cut into chunkSize blocks
				// when chunkSize is positive.
				if (chunkSize > 0)
				{
					ProcessChunks(ac, ad);
				}
				else
				{
					RaiseDataReceived(ac, ad);
				}
			}
			else
			{ // handle firewall data.
				try
				{
					// Data that arrives before the open state on a direct connection is held. The
					// loop repeats ArrayCopyHelper.B(SyncRoot, 100) until the state becomes 2,
					// then delivers the data by re-entering this method. It gives up if the
					// transport's socket object changes or a disconnect starts (state 3).
					if (firewallSettings == null || firewallSettings.GetFirewallType() == 0 || !firewallSettings.IsEnabled())
					{
						object ld1 = Transport2.GetSocket();
						while (ld1 == Transport2.GetSocket() && connectionState != 3)
						{
							ArrayCopyHelper.B(SyncRoot, 100);
							if (connectionState == 2)
							{
								OnDataReceived(ac, ad);
								break;
							}
						}
					}
					else
					{
						// HTTP tunnel replies reach OnFirewallData from HandleHttpResponse, which
						// may trim a CR; every other proxy type passes the raw chunk here first.
						if (firewallSettings.GetFirewallType() != 1)
						{
							OnFirewallData(ac);
						}
						switch (firewallSettings.GetFirewallType())
						{ // Handle firewall specific calls.
							case 1:
								HandleHttpResponse(ac, ad);
								break;
							case 8:
								HandleDigestResponse(ac, ad);
								break;
							case 4:
							case 5:
								HandleNtlmResponse(ac, ad);
								break;
							case 2:
							case 6:
								HandleSocks4Response(ac, ad);
								break;
							case 3:
								HandleSocks5Response(ac, ad);
								break;
							default:
								break;
						}
					}
				}
				catch (MimeCodecException oe)
				{
					// Handshake failures are handled as in OnFirewallDisconnect: the error is
					// recorded, the control is marked closed in blocking mode, and the transport
					// is closed.
					c(oe);
					if (connectMode == 1)
					{
						connectionState = 0; //closed
					}
					try
					{
						Transport2.ConnectCore(false, false);
					}
					catch (MimeCodecException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Hook for every proxy reply chunk; empty here.
		/// </summary>
		protected virtual void OnFirewallData(byte[] ac)
		{
		}

		internal void OnConnectFailed(MimeCodecException ac)
		{
			// Records the error, closes the record file and resets the TLS phase. A failure while
			// connecting is reported as a failed connect (PendingError or 32000), a failure in any
			// other non-closed state as a remote disconnect, and the proxy settings are marked not
			// connected.
			if (ac != null)
			{
				c(ac);
			}
			CloseRecordFile();
			connectionPhase = 0;
			if (connectionState == 1)
			{
				OnDisconnect(PendingError == null ? new MimeCodecException(ConnectionClosedCode, "Could not establish connection.") : PendingError);
			}
			else if (connectionState != 0)
			{
				OnRemoteDisconnect(PendingError);
			}
			if (firewallSettings != null)
			{
				firewallSettings.SetConnected(false);
			}
		}

		internal void OnSslError(MimeCodecException ac)
		{
			// Errors outside the open state are not recorded here.
			if (connectionState == 2)
			{
				SetLastError(ac);
			}
		}

		internal void RaiseConnectedIfReady()
		{
			// With firewallStartMode 1, the connection counts as ready only after the handshake
			// (phase 3); otherwise it counts as ready when open.
			bool ac = (connectionState == 2);
			if (firewallStartMode == 1)
			{
				ac = (connectionPhase == 3);
			}
			if (ac)
			{
				MarkGracefulShutdown();
			}
		}

		internal void ResetGracefulShutdown()
		{
			this.GracefulShutdown = false;
		}

		/// <summary>
		/// Negotiates SSL/TLS on the connection.
		/// </summary>
		/// <param name="ac">Number of seconds to wait for the negotiation.</param>
		private bool NegotiateSsl(int ac)
		{
			bool ad;

			lock (SyncRoot)
			{
				// base.i() selects the engine: false builds an SslConnection, true a
				// HandshakeSession fed the TLS 1.2 and 1.3 signature lists, DHE groups, ALPN list,
				// weak-key flag, maxTransferRate and CA paths. A cached sslSession of the other
				// engine's type is discarded so it is never handed to the wrong one.
				ad = base.i();

				try
				{
					negotiatingSsl = true;
					IProtocolHandler dk9 = null;
					if (!ad)
					{
						SslConnection ae2 = new SslConnection(sslClientMode, sslUseDefaultCredentials, GetSslCipherStrength(), GetSslProviderName(), GetSslSecurityFlags(), reuseSslSession, certChainFlags, useNtlmV2Flag);
						ae2.SetAlpnProtocols(alpnProtocols);
						if (sslSession != null && !(sslSession is SecurityContextHandle2))
						{
							sslSession = null;
						}
						dk9 = ae2;
					}
					else
					{
						HandshakeSession ae2 = new HandshakeSession(sslClientMode, GetSslSecurityFlags());
						ae2.T(tls12SignatureAlgorithms);
						ae2.i(base.ClientBanner);
						ae2.Y(dheGroups);
						ae2.g(alpnProtocols);
						ae2.SetVerifyPeer(allowWeakDhKeys);
						ae2.K(maxTransferRate);
						ae2.r(base.LogPrefix);
						if (sslSession != null && !(sslSession is CacheEntry2))
						{
							sslSession = null;
						}
						dk9 = ae2;
					}
					// Common settings go to whichever handler was built, and attaching it to
					// Transport2 starts the negotiation. For the expected host name, a client uses
					// the remote host and a server uses the local host.
					dk9.SetAlertSink(this);
					dk9.SetCertificate(sslCertificateStore);
					dk9.SetVerifyFlag(IsSslCertPresent());
					dk9.SetClientCertificate(sslSession);
					dk9.SetCertificateRequest(sessionStore);
					dk9.SetEnabledVersions(receiveBufferSize);
					dk9.SetExpectedHostName(sslClientMode ? GetRemoteHost() : GetLocalHost());
					dk9.SetRenegotiationAllowed(reuseSslSession);
					dk9.SetClientCertRequested(ad ? includeCertChain : useNtlmV2Flag);
					dk9.SetCipherFilter(this.sslCipherList);
					dk9.SetAllowRenegotiation(sslRenegotiation);
					Transport2.AttachHandler(dk9);
					// With ac ≤ 0 the method returns right after attaching. Otherwise the deadline
					// is Clock.F() + ac × 1000 (ac = 20 adds 20000), and the loop waits until
					// phase 3 or a state change; a closed state throws the handler's error or
					// 32000.
					if (ac > 0)
					{
						long ed = Clock.F() + ac * MillisecondsPerSecond;
						int ah = connectionState;

						while (connectionPhase != 3 && connectionState == ah)
						{
							WaitFor((int)(ed - Clock.F()));
						}
						if (connectionState == 0)
						{ // ssl closed
							if (!ad)
							{
								SslConnection ap = (SslConnection)dk9;
								if (((EmptyByteArrays)ap).GetError() != null)
								{
									throw ((EmptyByteArrays)ap).GetError();
								}
							}
							else
							{
								HandshakeSession @as = (HandshakeSession)dk9;
								if (@as.PendingError != null)
								{
									throw @as.PendingError;
								}
							}
							throw new MimeCodecException(ConnectionClosedCode, "Remote host disconnected during SSL negotiation.");
						}
						// ServerBanner receives SslConnection.GetAlpnProtocols() or
						// HandshakeSession.T(), depending on the engine.
						if (!ad)
						{
							ServerBanner = ((SslConnection)dk9).GetAlpnProtocols();
						}
						else
						{
							ServerBanner = ((HandshakeSession)dk9).T();
						}
					}
					return true;
				}
				finally
				{
					// Cleared in finally so ConnectInternal's wait loop cannot keep waiting on it
					// after a failure.
					this.negotiatingSsl = false;
				}
			}
		}

		private void CompleteConnection()
		{
			// Reports the proxy step, when one was used, and the TCP step as status events, then
			// moves on to TLS or to the open state through StartSsl.
			UpdateLastActivity();
			if (firewallSettings != null && firewallSettings.GetFirewallType() != 0 && firewallSettings.IsEnabled())
			{
				RaiseStatus("Firewall connection complete.", null);
			}
			RaiseStatus("Remote host connection complete.", null);
			StartSsl();
		}

		private void StartSsl()
		{
			try
			{
				// Reads stay off while TLS is decided. The timeout is 20 seconds, or
				// connectTimeoutTicks when a deadline is set, and a positive connectionTimeout
				// overrides both; for example, connectionTimeout 45 gives 45.
				Transport2.SetReadEnabled(false);
				bool ac = true;
				int ad = connectTimeoutSet != 0L ? connectTimeoutTicks : 20;
				if (GetConnectTimeoutSeconds() > 0)
				{
					ad = GetConnectTimeoutSeconds();
				}
				switch (startMode)
				{
					case 3:
					{ // no SSL
						break;
					}
					case 1:
					{ // implicit SSL
						ac = NegotiateSsl(ad);
						break;
					}
					case 2:
					{ // explicit SSL
						// Explicit mode: phase 1 moves to 2, sets pending buffer bci, re-enables
						// plain reads and returns without reporting the connection; phase 2
						// negotiates. Phase 0 falls through and reports the connection with no
						// TLS.
						switch (connectionPhase)
						{
							case 1:
							{
								connectionPhase = 2;
								Transport2.SetPendingBuffer(EmptyByteArrays.bci);
								Transport2.SetReadEnabled(true);
								return;
							}
							case 2:
							{
								ac = NegotiateSsl(ad);
								break;
							}
						}
						break;
					}
				}
				// Success restores the caller's receive settings, reports the open state through
				// OnDisconnect(null) and applies the requested read state.
				if (ac)
				{
					RestoreReceiveSettings();
					OnDisconnect(null);
					Transport2.SetReadEnabled(receiveEnabled);
					ArrayCopyHelper.N(SyncRoot);
				}
			}
			catch (Exception oe)
			{
				// Any failure, not only a MimeCodecException, is recorded and reported as a closed
				// connection with the recorded error, and the transport is closed quietly.
				c(oe);
				OnDisconnect(((EmptyByteArrays)this).GetError());
				try
				{
					Transport2.ConnectCore(false, false);
				}
				catch (MimeCodecException)
				{
				}
			}
		}

		internal void WaitForDispatcher()
		{
			// Waits for work queued on the dispatcher by another thread, repeating
			// ArrayCopyHelper.B(SyncRoot, 20) until the dispatcher is idle or an error is pending.
			ArrayCopyHelper.N(SyncRoot);
			while (PendingError == null && !dispatcher.IsIdle())
			{
				ArrayCopyHelper.B(SyncRoot, 20);
			}
		}

		private void ProcessChunks(byte[] ac, bool ad)
		{
			// Example with chunkSize 4: 10 buffered bytes raise two 4-byte events with the flag
			// false and keep 2. With chunkSize 0 the whole buffer is raised once with the caller's
			// flag. processingChunks guards against re-entry from SetChunkSize.
			processingChunks = true;
			try
			{
				if (ac != null && ac.Length > 0)
				{
					chunkBuffer.AppendBytes(ac);
				}

				while (chunkBuffer.GetLength() >= chunkSize && chunkBuffer.GetLength() > 0)
				{
					if (chunkSize > 0)
					{
						byte[] eg = chunkBuffer.GetRange(0, chunkSize);
						chunkBuffer = chunkBuffer.RemoveRange(0, chunkSize);
						RaiseDataReceived(eg, false);
					}
					else
					{
						ac = chunkBuffer.ToArray();
						chunkBuffer.Clear();
						RaiseDataReceived(ac, ad);
					}
				}
			}
			finally
			{
				processingChunks = false;
			}
		}

		public override void Interrupt()
		{
			// Disconnects under the lock, ignoring errors, and then calls ThrowInterrupted.
			lock (SyncRoot)
			{
				try
				{
					ConnectInternal(false, false);
				}
				catch (MimeCodecException)
				{
				}
				ThrowInterrupted();
			}
		}

		internal void ReceiveCookies(string ac)
		{
			AddCookies(ac);
		}

		public virtual void OnSslReady()
		{
		}

		public virtual void AddCookies(string ac)
		{
			// Same thread rule as the other callbacks: this runs inline when there is no
			// WorkerThread or it matches ArrayCopyHelper.T(). Otherwise the call is queued on the
			// dispatcher and the caller waits for it.
			if (WorkerThread == null || (object)ArrayCopyHelper.T() == (object)WorkerThread)
			{
				if (alertSink != null)
				{
					alertSink.AddCookies(ac);
				}
			}
			else
			{
				dispatcher.BeginMessage(ac);
				WaitForDispatcher();
			}
		}

		internal void ValidateCertificate(byte[] ac, string ad, string af, string aj, bool[] an)
		{
			this.Authorize(ac, ad, af, aj, an);
		}
		
		/// <summary>
		/// Decides whether the server certificate is accepted.
		/// </summary>
		public virtual void Authorize(byte[] ac, string ad, string af, string aj, bool[] an)
		{
			// an[0] is the in/out verdict, and acceptAnyServerCert forces it to true. Otherwise,
			// while the verdict is still false, the c() bytes of the client-certificate field and
			// then of serverCertificate are checked: "*" accepts, and any other value must equal
			// the received certificate's. The certificate is stored for GetServerCertificate
			// before the alert sink may change the verdict.
			if (WorkerThread == null || (object)ArrayCopyHelper.T() == (object)WorkerThread)
			{
				Certificate ap = GetClientCertificate();
				Certificate bq5 = new Certificate(ac);
				if (acceptAnyServerCert)
				{
					an[0] = true;
				}
				else if (ap != null)
				{
					byte[] bwo = ap.c();
					if (an[0] == false && bwo.Length > 0)
					{
						if (PemEncodingHelper.BytesEqual(bwo, wildcardBytes))
						{
							an[0] = true;
						}
						else
						{
							an[0] = PemEncodingHelper.CertificatesEqual(bwo, bq5.c());
						}
					}
				}
				if (an[0] == false && serverCertificate != null)
				{
					byte[] bwo = serverCertificate.c();
					if (bwo.Length > 0)
					{
						if (PemEncodingHelper.BytesEqual(bwo, wildcardBytes))
						{
							an[0] = true;
						}
						else
						{
							an[0] = PemEncodingHelper.CertificatesEqual(bwo, bq5.c());
						}
					}
				}
				remoteCertificate = bq5;
				if (alertSink != null)
				{
					alertSink.Authorize(ac, ad, af, aj, an);
				}
			}
			else
			{
				dispatcher.BeginTransmit(ac, ad, af, aj, an);
				WaitForDispatcher();
			}
		}

		internal void OnSslHandshakeComplete(MimeCodecException ex)
		{
			if (WorkerThread == null || (object)ArrayCopyHelper.T() == (object)WorkerThread)
			{
				// On success, the handler's object becomes sslSession for reuse, and when it
				// differs from the previous one the old sessionObject is disposed and replaced. On
				// failure, the error is recorded and the connection is dropped quietly.
				if (ex == null)
				{
					RaiseStatus("SSL handshake complete.", PendingError);
					if (Transport2.GetHandler() != null)
					{
						object bh = Transport2.GetHandler().GetClientCertificate();
						if (bh != null && !object.Equals(bh, sslSession))
						{
							if (sessionObject is IDisposable)
							{
								((IDisposable)sessionObject).Dispose();
							}
							sessionObject = bh;
						}
						sslSession = bh;
					}
				}
				else
				{
					c(ex);
					RaiseStatus("SSL connection broken.", PendingError);
					try
					{
						ConnectInternal(false, false);
					}
					catch (MimeCodecException)
					{
					}
				}
				// Reports the open state or the failure, and phase 3 ends NegotiateSsl's wait.
				if (connectionState == 2 || ex != null)
				{
					OnDisconnect(ex);
				}
				connectionPhase = 3;
			}
			else
			{
				dispatcher.BeginDispose(ex);
				WaitForDispatcher();
			}
		}

		internal void ClearConnectionPhase()
		{
			connectionPhase = 0;
		}

		internal void OnSslShutdown(MimeCodecException ex, object ad, object af)
		{
			// Runs inline or through the dispatcher like the other callbacks; FinishSslShutdown
			// does the state work.
			if (WorkerThread == null || (object)ArrayCopyHelper.T() == (object)WorkerThread)
			{
				if (ex != null)
				{
					c(ex);
					RaiseStatus("SSL connection broken.", PendingError);
				}
				else
				{
					RaiseStatus("SSL handshake complete.", PendingError);
				}
				FinishSslShutdown(ex, ad, af, false);
			}
			else
			{
				dispatcher.BeginInvoke(ex, ad, af);
				WaitForDispatcher();
			}
		}

		internal void OnSslShutdownComplete(MimeCodecException ex, object ad, object af)
		{
			// Always runs inline, unlike OnSslShutdown.
			if (ex != null)
			{
				c(ex);
				RaiseStatus("SSL connection broken.", PendingError);
			}
			else
			{
				RaiseStatus("SSL handshake complete.", PendingError);
			}
			FinishSslShutdown(ex, ad, af, true);
		}

		internal void FinishSslShutdown(MimeCodecException ex, object ad, object af, bool er2)
		{
			// With no pending error, the transport is marked established and told it is ready;
			// otherwise the connection is dropped, ignoring close errors.
			if (PendingError == null)
			{
				Transport2.SetEstablished(true);
				Transport2.OnReady();
			}
			else
			{
				try
				{
					ConnectInternal(false, false);
				}
				catch (MimeCodecException)
				{
				}
			}

			if (PendingError == null)
			{
				Transport2.SetEstablished(true);
				Transport2.OnReady();
			}
			else
			{
				try
				{
					ConnectInternal(false, false);
				}
				catch (MimeCodecException)
				{
				}
			}
			// Reports the open state or the error, then sets phase 3.
			if (connectionState == 2 || ex != null)
			{
				OnDisconnect(ex);
			}
			connectionPhase = 3;
		}

		private void MarkGracefulShutdown()
		{
			// Sets GracefulShutdown and raises the ready-to-send event. RaiseConnectedIfReady and,
			// for a proxied connection, OnDisconnect both come here.
			GracefulShutdown = true;
			RaiseConnected();
		}

		public void RaiseStatus(string ac, MimeCodecException ad)
		{
			// Raised inline unless statusFromMainThread is on and the caller is not WorkerThread,
			// in which case the dispatcher carries it. A null error reports code 0 with "OK".
			if (!statusFromMainThread || WorkerThread == null || (object)ArrayCopyHelper.T() == (object)WorkerThread)
			{
				if (ad == null)
				{
					RaiseInformation(ac, 0, "OK", "");
				}
				else
				{
					RaiseInformation(ac, ad.GetErrorCode(), ad.GetErrorMessage(), "");
				}
			}
			else
			{ // Fire from the worker thread.
				dispatcher.BeginOpen(ac, ad);
				WaitForDispatcher();
			}
		}

		public void OnDisconnect(MimeCodecException ac)
		{
			if (WorkerThread == null || (object)ArrayCopyHelper.T() == (object)WorkerThread)
			{
				// A null ac records the open state (2) and an error records the closed state (0).
				// A proxied open also raises ready-to-send through MarkGracefulShutdown.
				connectionState = (ac == null) ? 2 : 0; //open : closed
				if (firewallSettings != null)
				{
					firewallSettings.SetConnected(connectionState == 2);
				}
				if (ac != null)
				{
					RaiseConnectionStatus(ac.GetErrorCode(), ac.GetErrorMessage());
				}
				else
				{
					RaiseConnectionStatus(0, "OK");
					if (firewallSettings != null && firewallSettings.GetFirewallType() != 0 && firewallSettings.IsEnabled())
					{
						MarkGracefulShutdown();
					}
				}
			}
			else
			{
				dispatcher.BeginReceive(ac);
				WaitForDispatcher();
			}
		}

		public void OnRemoteDisconnect(MimeCodecException ac)
		{
			if (WorkerThread == null || (object)ArrayCopyHelper.T() == (object)WorkerThread)
			{
				// Resets the phase and sets the state to closed, marks the proxy settings not
				// connected, then raises a status event and the disconnected event, using 0 and
				// "OK" when ac is null.
				connectionPhase = 0;
				connectionState = 0; //closed
				if (firewallSettings != null)
				{
					firewallSettings.SetConnected(false);
				}
				RaiseStatus("Remote host disconnected.", ac);
				if (ac != null)
				{
					RaiseDisconnected(ac.GetErrorCode(), ac.GetErrorMessage());
				}
				else
				{
					RaiseDisconnected(0, "OK");
				}
			}
			else
			{
				dispatcher.BeginClose(ac);
				WaitForDispatcher();
			}
		}

		public virtual void RaiseConnectionStatus(int ac, string ad)
		{
			// Each Raise* method forwards to eventSink only when one is set; this one calls
			// OnConnected.
			if (eventSink != null)
			{
				eventSink.OnConnected(ac, ad);
			}
		}

		public virtual void RaiseInformation(string ac, int ad, string af, string aj)
		{
			// aj is not forwarded to the sink.
			if (eventSink != null)
			{
				eventSink.OnConnectionStatus(ac, ad, af);
			}
		}

		public virtual void RaiseDataReceived(byte[] ac, bool ad)
		{
			if (eventSink != null)
			{
				eventSink.OnDataIn(ac, ad);
			}
		}

		public virtual void OnProgress(int ac, byte[] ad)
		{
		}

		public override void EmitTokenRaw(int ac, string ad)
		{
			// Routes base-class token errors to the OnError event.
			RaiseErrorCode(ac, ad);
		}

		public virtual void RaiseErrorCode(int ac, string ad)
		{
			if (eventSink != null)
			{
				eventSink.OnError(ac, ad);
			}
		}

		public virtual void RaiseConnected()
		{
			if (eventSink != null)
			{
				eventSink.OnReadyToSend();
			}
		}

		public virtual void RaiseDisconnected(int ac, string ad)
		{
			if (eventSink != null)
			{
				eventSink.OnDisconnected(ac, ad);
			}
		}
		
		static TcpProxyControl()
		{
			// socks5Errors is indexed by the SOCKS 5 reply code, with index 0 (success) empty.
			// socks4Errors is indexed by the SOCKS 4 code minus 90, so codes 91–93 map to indexes
			// 1–3.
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
			// The "*" value that Authorize treats as matching any certificate.
			wildcardBytes = PemEncodingHelper.EncodeDefault("*");
		}
	}
}
