/*
 * Opens a client TCP connection, optionally tunnels it through an HTTP CONNECT, digest,
 * NTLM/Negotiate, SOCKS4, SOCKS4a or SOCKS5 proxy, and can negotiate TLS before the connection is
 * reported as established. BeginConnect and OpenSocket choose the target (the remote host or the
 * proxy), set connectionState to 1 and start the Transport handler. The transport then calls back
 * into HandleProxyConnected, ProcessIncomingData, HandleConnectFailure and the SSL result methods,
 * which advance proxyStep and connectionState. When the tunnel is open, CompleteConnection calls
 * BeginSecureSession, which either runs NegotiateSsl or goes straight to SetConnectionResult, and
 * that sets connectionState to 2. Callbacks that arrive off the owner thread are queued on the
 * deferred helper and run by WaitAndPump, and the setters that touch connection state hold the
 * SyncRoot monitor.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using nsoftware.Sys.Internal.Public;

namespace SqlFunctions
{
	internal class ProxiedSocketClient : ExpectSession, IColumnDescriptor, IClientEvents
	{
		/// <summary>
		/// Reply texts for SOCKS errors, filled in the static constructor at the end of the class.
		/// socks5Errors is indexed directly by the SOCKS5 reply code. socks4Errors is indexed by
		/// the SOCKS4 reply code minus 90, so code 91 reads slot 1.
		/// </summary>
		private static string[] socks5Errors;
		private static string[] socks4Errors;
		/// <summary>
		/// Bytes of the string "*". A pinned server certificate whose encoding equals these bytes
		/// makes ValidateServerCertificate accept any certificate.
		/// </summary>
		private static byte[] wildcardBytes;
		/// <summary>
		/// Mirrors the transport's single-line flag (SetDeleted). It is pushed to the transport at
		/// once only while connected; otherwise RestoreLineSettings applies it when the connection
		/// completes.
		/// </summary>
		private bool singleLineMode;
		public ProxiedSocketClient(object owner, object config) : this(owner, (Socket)null, config) { }
		/// <summary>
		/// 0 is idle, 1 is connecting (set by OpenSocket), 2 is connected (set by
		/// SetConnectionResult with no error, and the only value IsConnected accepts), and 3 is
		/// closing. Most endpoint and proxy setters refuse changes unless the state is 0 or 3.
		/// </summary>
		private int connectionState = 0;
		/// <summary>
		/// Position inside the current proxy handshake. Each proxy handler gives the numbers its
		/// own meaning, and HandleProxyConnected or the first request sets the starting value.
		/// </summary>
		private int proxyStep = 0;
		/// <summary>
		/// 1 when OpenSocket was asked to wait for the state change, 2 otherwise. On a proxy or
		/// transport failure, only mode 1 drops connectionState back to 0 directly.
		/// </summary>
		private int connectMode = 0;
		private bool readEnabled = true;
		/// <summary>
		/// Line terminator for incoming data. SetOutgoingData stores a clone of the caller's array
		/// here, and the transport receives it while connected or through RestoreLineSettings.
		/// </summary>
		private byte[] eolBytes = SessionBase.EmptyBytes;
		/// <summary>
		/// The user's line-length limit. Proxy handshakes temporarily set the transport width to
		/// fixed record sizes (2, 5 or 8 bytes), and RestoreLineSettings puts this value back.
		/// </summary>
		private int maxLineLength = 2048;
		private int remotePort = 0;
		private string remoteHost = "";
		protected internal int LocalPort = 0;
		protected internal string LocalHostName = "";
		protected internal bool Completed = false;
		/// <summary>
		/// Address text assembled from SOCKS5 replies. SendSocks5Request sets it to null, and
		/// HandleSocks5AddressType fills in a prefix only in listener (BIND) mode. A null value
		/// therefore tells HandleSocks5BoundAddress that the reply belongs to a plain CONNECT.
		/// </summary>
		private string socksBoundAddress = "";
		protected IFieldStore Transport = null;
		protected internal string DomainName = "";
		private NtlmAuthenticator ntlmAuthenticator = null;
		private bool noLmResponse = true;
		protected internal bool UseSystemSspi = false;
		protected internal bool ExtendedProtection = false;
		protected internal int PendingFlags = 0;
		private string kerberosSpn = "";
		protected internal ProxySettings FirewallSettings = new ProxySettings();
		private byte[] firewallData = SessionBase.EmptyBytes;
		/// <summary>
		/// Transport line settings captured in HandleProxyConnected before the proxy handshake
		/// changes them. The digest handler restores them once the proxy answers with 2xx.
		/// </summary>
		private bool savedSingleLineMode = false;
		private byte[] savedEolBytes = SessionBase.EmptyBytes;
		private DigestAuthenticator digestAuthenticator = new DigestAuthenticator();
		private string proxyExceptions = "";
		/// <summary>
		/// Shared buffer. During a proxy handshake it collects header lines, and while connected it
		/// collects the reply that ExecuteCommand waits for. OpenSocket resets it on every connect.
		/// </summary>
		private ByteBuilder receiveBuffer = new ByteBuilder();
		/// <summary>
		/// For HTTP CONNECT this holds the status line as it is assembled. For NTLM it holds the
		/// challenge taken from Proxy-Authenticate, and the error paths report it as the response
		/// text.
		/// </summary>
		private ByteBuilder proxyResponse = new ByteBuilder();
		/// <summary>
		/// Body framing of a 401/407 proxy reply. contentLength is either the Content-Length value
		/// or the current chunk size in hex-decoded form, and bodyBytesRead counts how much of it
		/// has been consumed.
		/// </summary>
		private int contentLength = 0;
		private int bodyBytesRead = 0;
		private bool isChunked = false;
		/// <summary>
		/// null means the HTTP CONNECT status line has not arrived yet. HandleProxyConnected sets
		/// it to null before sending the request.
		/// </summary>
		private byte[] proxyStatusLine = SessionBase.EmptyBytes;
		private bool firewallListener = false;
		/// <summary>
		/// Queue of callbacks raised off the owner thread. They are executed by NotifyConnected or
		/// WaitAndPump on the owner thread.
		/// </summary>
		private DeferredOperation deferred = null;
		private bool fireStatusFromMainThread = false;
		private StreamWrapper2 outputStream = null;
		protected internal bool CloseAfterTransfer = true;
		private bool disableReadInSingleLineMode = true;
		private bool countStreamedBytes = false;
		private bool needsResend = false;
		/// <summary>
		/// Bytes written by ReadStream, counted only while countStreamedBytes is true.
		/// GetPendingBytes reports this total in place of the transport's own count.
		/// </summary>
		private int streamedBytes = 0;
		/// <summary>
		/// When above zero, this replaces timeout during a waited connect (OpenSocket) and during
		/// the TLS negotiation started by BeginSecureSession.
		/// </summary>
		private int connectionTimeout = 0;
		internal int CipherStrength = 40;
		internal int SecurityFlags = 0;
		internal int CertChainFlags = 0;
		private bool negotiating = false;
		private object previousSslSession = null;
		public string SslAlgorithmList = "*";
		public int EnabledProtocols = 4032;
		public int MaxPacketSize = 1024;
		private CertificateInfo serverCertificate = null;
		private EntryCache sessionCache = null;
		private object sslSession = null;
		private string tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
		private string tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
		private string alpnExtension = "";
		private string negotiatedProtocol = "";
		private bool allowWeakDhKeys = false;
		private string tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512";
		private string tls13SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
		private string tls13KeyShareGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
		public string SslProviderName = "*";
		private CertificateInfo acceptedServerCert = null;
		protected internal CertificateInfo ServerCertChain = null;
		protected internal CertificateInfo SslCertificate = null;
		/// <summary>
		/// BeginConnect sets 0. In SSL mode 2, BeginSecureSession moves 1 to 2, and the handshake
		/// result methods set 3, which ends the wait loop in NegotiateSsl.
		/// </summary>
		protected internal int HandshakeState = 0;
		/// <summary>
		/// Requested SSL start mode, 3 by default. ResolveSslMode copies it into EffectiveSslMode,
		/// turning 0 into 1, and IsSslModeSet tests whether it differs from 3.
		/// </summary>
		private int sslStartMode = 3;
		protected internal int EffectiveSslMode = 3;
		private bool sslClientMode = true;
		private bool useDefaultCredentials = false;
		private bool reuseSslSession = false;
		private bool includeCertChain = false;
		private bool includeCertChainInternal = true;
		private bool acceptAnyServerCert = false;
		private bool sslRenegotiation = true;
		private IClientEvents eventSink = null;
		protected internal string ResponseText = "";
		private string responseEncoding = null;
		private IClientListener listener = null;
		protected internal bool RaiseProxyReadErrors = true;
		private bool useNtlmV2 = false;
		/// <summary>
		/// When above zero, a waiting ExecuteCommand completes as soon as this many bytes are
		/// buffered, even before a line ends.
		/// </summary>
		private int expectedLength = 0;
		/// <summary>
		/// When above zero, ProcessIncomingData routes data through DeliverInChunks so that
		/// listeners receive pieces of exactly this size.
		/// </summary>
		private int chunkSize = 0;
		private ByteBuilder pendingBuffer = new ByteBuilder();
		private bool deliveringChunks = false;
		private string httpErrorEncoding = "UTF-8";
		private string caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
		private bool reservedFlag = false;

		/// <summary>
		/// Binds the owner's listener interfaces before building the transport, so events raised
		/// while the transport is being set up can already reach the owner. An accepted socket
		/// passed in here fills remoteHost and remotePort from its peer.
		/// </summary>
		public ProxiedSocketClient(object owner, Socket socket, object config) : base(config)
		{
			BindListeners(owner);
			sslStartMode = 3;
			deferred = new DeferredOperation(this);
			Transport = new SocketChannelHandler(this, socket, config);
			if (socket != null)
			{
				remoteHost = HashtableUtils.GetRemoteAddress(socket);
				remotePort = HashtableUtils.GetRemotePort(socket);
			}
			// Windows NT 6.1 or later turns ExtendedProtection on. Version 6.0 fails both tests,
			// while 6.1 passes the second one and 10.0 passes the first.
			bool newerThanVista = Environment.OSVersion.Platform == PlatformID.Win32NT && (Environment.OSVersion.Version.Major > 6 || Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor > 0);
			if (newerThanVista)
			{
				ExtendedProtection = true;
			}
		}

		/// <summary>
		/// Returns the fields to the same defaults as their initializers. The transport, the
		/// listeners and the deferred queue are left untouched. ExtendedProtection becomes false
		/// here even on the Windows versions where the constructor set it to true.
		/// </summary>
		public virtual void ResetState()
		{
			connectionState = 0;
			proxyStep = 0;
			connectMode = 0;
			readEnabled = true;
			eolBytes = SessionBase.EmptyBytes;
			maxLineLength = 2048;
			singleLineMode = false;
			remotePort = 0;
			remoteHost = "";
			LocalPort = 0;
			LocalHostName = "";
			Completed = false;
			socksBoundAddress = "";
			DomainName = "";
			ntlmAuthenticator = null;
			noLmResponse = true;
			UseSystemSspi = false;
			ExtendedProtection = false;
			PendingFlags = 0;
			kerberosSpn = "";
			FirewallSettings = new ProxySettings();
			firewallData = SessionBase.EmptyBytes;
			savedSingleLineMode = false;
			savedEolBytes = SessionBase.EmptyBytes;
			digestAuthenticator = new DigestAuthenticator();
			proxyExceptions = "";
			receiveBuffer = new ByteBuilder();
			proxyResponse = new ByteBuilder();
			contentLength = 0;
			bodyBytesRead = 0;
			isChunked = false;
			proxyStatusLine = SessionBase.EmptyBytes;
			firewallListener = false;
			fireStatusFromMainThread = false;
			outputStream = null;
			CloseAfterTransfer = true;
			disableReadInSingleLineMode = true;
			countStreamedBytes = false;
			needsResend = false;
			streamedBytes = 0;
			connectionTimeout = 0;
			base.interval = 0;
			intervalStartTicks = 0;
			CipherStrength = 40;
			SecurityFlags = 0;
			CertChainFlags = 0;
			negotiating = false;
			previousSslSession = null;
			SslAlgorithmList = "*";
			EnabledProtocols = 4032;
			MaxPacketSize = 1024;
			serverCertificate = null;
			sessionCache = null;
			sslSession = null;
			tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
			tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
			alpnExtension = "";
			negotiatedProtocol = "";
			allowWeakDhKeys = false;
			tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512";
			tls13SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
			tls13KeyShareGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
			SslProviderName = "*";
			acceptedServerCert = null;
			ServerCertChain = null;
			SslCertificate = null;
			HandshakeState = 0;
			sslStartMode = 3;
			EffectiveSslMode = 3;
			sslClientMode = true;
			useDefaultCredentials = false;
			reuseSslSession = false;
			includeCertChain = false;
			includeCertChainInternal = true;
			acceptAnyServerCert = false;
			sslRenegotiation = true;
			ResponseText = "";
			responseEncoding = null;
			RaiseProxyReadErrors = true;
			useNtlmV2 = false;
			expectedLength = 0;
			chunkSize = 0;
			pendingBuffer = new ByteBuilder();
			httpErrorEncoding = "UTF-8";
			caCertFilePaths = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
			reservedFlag = false;
		}

		/// <summary>
		/// An owner may implement either interface, both or neither. When it implements neither,
		/// the previously bound listeners stay in place.
		/// </summary>
		public virtual void BindListeners(object owner)
		{
			if (owner is IClientListener)
			{
				listener = (IClientListener)owner;
			}
			if (owner is IClientEvents)
			{
				eventSink = (IClientEvents)owner;
			}
		}

		public virtual void ClearListeners()
		{
			listener = null;
			eventSink = null;
		}

		/// <summary>
		/// Closes the connection first, ignoring any error, so the transport is stopped before it
		/// is disposed. The last kept SSL session is then released along with it.
		/// </summary>
		public override void DisposeCore(bool disposing)
		{
			if (disposing && !base.IsDisposed)
			{
				try
				{
					OpenSocket(false, false);
				}
				catch (Exception)
				{
				}
			}
			// The transport and the previous SSL session are disposed whether or not disposing is
			// true, as long as they implement IDisposable.
			if (Transport is IDisposable)
			{
				((IDisposable)Transport).Dispose();
			}
			if (previousSslSession is IDisposable)
			{
				((IDisposable)previousSslSession).Dispose();
			}
			base.DisposeCore(disposing);
		}

		public void SetSessionId(string value)
		{
			negotiatedProtocol = value;
		}

		/// <summary>
		/// Returns the protocol reported by the last TLS handshake. NegotiateSsl sets it,
		/// OpenSocket clears it on each connect, and SetSessionId overwrites it.
		/// </summary>
		public string GetDoubleByteFlag()
		{
			return negotiatedProtocol;
		}

		public string GetUseMasterThread()
		{
			return ntlmAuthenticator.GetLog();
		}

		/// <summary>
		/// Handles one configuration entry. A bare key, with no value, returns the current setting
		/// as text, while a key with a value applies it and returns an empty string. Names not
		/// matched here go to the base class, and so do the read-only keys (CurrentNTLMUser,
		/// KerberosLog, NegotiateLog) when they are given a value, because their tests also require
		/// a bare key.
		/// </summary>
		protected internal override string ApplyConfig(AttributeParser option)
		{
			if (option.NameEquals("Domain"))
			{
				if (option.IsBareKey()) return DomainName;
				DomainName = option.GetRawValue();
			}
			else if (option.NameEquals("ShareLocalPort"))
			{
				if (option.IsBareKey()) return "" + Transport.IsCompressed();
				Transport.SetCompressed(option.AsBool());
			}
			else if (option.NameEquals("LocalHost"))
			{
				if (option.IsBareKey()) return GetLocalHost();
				SetLocalHost(option.GetValue());
			}
			else if (option.NameEquals("LocalPort"))
			{
				if (option.IsBareKey()) return "" + GetLocalPort();
				SetLocalPort(option.AsInt());
			}
			else if (option.NameEquals("FirewallData"))
			{
				if (option.IsBareKey()) return ByteUtils.ToText(GetConnectPayload());
				SetConnectPayloadFull(ByteUtils.GetBytes(option.GetRawValue()));
			}
			else if (option.NameEquals("FirewallListener"))
			{
				if (option.IsBareKey()) return "" + GetPromptUser();
				SetPromptUser(option.AsBool());
			}
			else if (option.NameEquals("SingleLineMode"))
			{
				if (option.IsBareKey()) return "" + GetAbsoluteTimeout();
				SetKeepOpen(option.AsBool());
			}
			else if (option.NameEquals("TcpNoDelay"))
			{
				if (option.IsBareKey()) return "" + GetTcpNoDelay();
				SetTcpNoDelay(option.AsBool());
			}
			else if (option.NameEquals("InBufferSize"))
			{
				if (option.IsBareKey()) return "" + GetInBufferSize();
				SetInBufferSize(option.AsInt());
			}
			else if (option.NameEquals("OutBufferSize"))
			{
				if (option.IsBareKey()) return "" + GetOutBufferSize();
				SetOutBufferSize(option.AsInt());
			}
			else if (option.NameEquals("MaxLineLength"))
			{
				if (option.IsBareKey()) return "" + GetMaxLineLength();
				SetMaxLineLength(option.AsInt());
			}
			else if (option.NameEquals("UseHTTPPolicyFileMethod"))
			{
				if (option.IsBareKey()) return "" + CanWriteSocket();
				SetTransportFlag(option.AsBool());
			}
			else if (option.NameEquals("hf13FireConnectionStatusFromMainThread"))
			{
				if (option.IsBareKey()) return "" + fireStatusFromMainThread;
				fireStatusFromMainThread = option.AsBool();
			}
			else if (option.NameEquals("HF12FireFromMasterThread"))
			{
				if (option.IsBareKey()) return "" + base.GetUseMasterThread();
				base.SetUseMasterThread(option.AsBool());
			}
			else if (option.NameEquals("UseIPv6"))
			{
				if (option.IsBareKey()) return "" + IsWindowsPlatform();
				// A value of exactly "2" is passed as a number to the transport's flags. Any other
				// value is read as a boolean IPv6 switch, so "true" and "2" go down different
				// paths.
				if (option.GetValue().Trim().Equals("" + 2))
				{
					SetIpVersion(option.AsInt());
				}
				else
				{
					SetUseIpv6(option.AsBool());
				}
			}
			else if (option.NameEquals("MaxTransferRate"))
			{
				if (option.IsBareKey()) return "" + GetMaxTransferRate();
				SetMaxTransferRate(option.AsLong());
			}
			else if (option.NameEquals("RaiseProxyReadErrors"))
			{
				if (option.IsBareKey()) return "" + RaiseProxyReadErrors;
				RaiseProxyReadErrors = option.AsBool();
			}
			else if (option.NameEquals("RecvBufferSize"))
			{
				// Takes effect only when the transport is a SocketChannelHandler. With any other
				// transport, both reading and setting this key return an empty string.
				if (Transport is SocketChannelHandler)
				{
					SocketChannelHandler handler = (SocketChannelHandler)Transport;
					if (option.IsBareKey()) return "" + handler.GetReceiveBufferSize();
					handler.SetReceiveBufferSize(option.AsInt());
				}
			}
			else if (option.NameEquals("IgnoreResetErrors"))
			{
				if (option.IsBareKey()) return "" + Transport.IsReadOnlyFlag();
				Transport.SetReadOnly(option.AsBool());
			}
			else if (option.NameEquals("MustUseThreadPool"))
			{
				if (option.IsBareKey()) return "" + Transport.IsNullable();
				Transport.SetNullable(option.AsBool());
			}
			else if (option.NameEquals("Blocking"))
			{
				if (option.IsBareKey()) return "" + Transport.IsHidden();
				Transport.SetHidden(option.AsBool());
			}
			else if (option.NameEquals("ForceDisconnectOnSSLExpiredContext"))
			{
				if (option.IsBareKey()) return "" + GetTransportFlag();
				SetForceDisconnect(option.AsBool());
			}
			else if (option.NameEquals("CertChainFlags"))
			{
				if (option.IsBareKey()) return "" + CertChainFlags;
				CertChainFlags = option.AsInt();
			}
			else if (option.NameEquals("GracefullyShutDownSSL"))
			{
				if (option.IsBareKey()) return "" + Transport.IsEncrypted();
				Transport.SetEncrypted(option.AsBool());
			}
			else if (option.NameEquals("SSLAlgorithmList"))
			{
				if (option.IsBareKey()) return GetSslAlgorithmList();
				SetSslAlgorithmList(option.GetRawValue());
			}
			else if (option.NameEquals("SSLSecurityFlags"))
			{
				if (option.IsBareKey()) return "" + GetScale();
				SetScale(option.AsInt());
			}
			else if (option.NameEquals("CurrentNTLMUser") && option.IsBareKey())
			{
				return ntlmAuthenticator == null ? "" : ntlmAuthenticator.GetSessionKey();
			}
			else if (option.NameEquals("TLS12SignatureAlgorithms"))
			{
				if (option.IsBareKey()) return tls12SignatureAlgorithms;
				tls12SignatureAlgorithms = ValidateTls12SignatureAlgorithms(option.GetValue());
			}
			else if (option.NameEquals("ALPNExtension"))
			{
				if (option.IsBareKey()) return alpnExtension;
				alpnExtension = option.GetValue();
			}
			else if (option.NameEquals("AllowWeakDHKeys"))
			{
				if (option.IsBareKey()) return "" + allowWeakDhKeys;
				allowWeakDhKeys = option.AsBool();
			}
			else if (option.NameEquals("SSLIncludeCertChain"))
			{
				// Two stored flags exist: one for the internal TLS provider and one for the
				// platform provider. IsSecurityBypassed decides which flag is read or written, so
				// switching SSLProvider later picks up the other flag.
				if (option.IsBareKey()) return "" + UpdateIntervalStart();
				SetUseCustomAwtEventQueue(option.AsBool());
			}
			else if (option.NameEquals("SSLEnabledCipherSuites"))
			{
				// An alias of SSLAlgorithmList. Both keys read and write the same SslAlgorithmList
				// string.
				if (option.IsBareKey()) return GetSslAlgorithmList();
				SetSslAlgorithmList(option.GetRawValue());
			}
			else if (option.NameEquals("ReuseSSLSession"))
			{
				if (option.IsBareKey()) return "" + GetReuseSslSession();
				SetReuseSslSession(option.AsBool());
			}
			else if (option.NameEquals("SSLProvider"))
			{
				if (option.IsBareKey()) return GetName() ?? "";
				SetName(option.GetValue());
			}
			else if (option.NameEquals("SSLCipherStrength"))
			{
				if (option.IsBareKey()) return "" + GetSize();
				SetSize(option.AsInt());
			}
			else if (option.NameEquals("SSLEnabledProtocols"))
			{
				if (option.IsBareKey()) return "" + GetPrecision();
				SetPrecision(option.AsInt());
			}
			else if (option.NameEquals("SSLClientMode"))
			{
				if (option.IsBareKey()) return "" + IsReadOnly();
				SetUseMasterThread(option.AsBool());
			}
			else if (option.NameEquals("UseDefaultCredentials"))
			{
				if (option.IsBareKey()) return "" + IsKey();
				SetUseDefaultCredentials(option.AsBool());
			}
			else if (option.NameEquals("AcceptAnyServerCert"))
			{
				if (option.IsBareKey()) return "" + GetAcceptAnyServerCert();
				SetAcceptAnyServerCert(option.AsBool());
			}
			else if (option.NameEquals("SSLEnableRenegotiation"))
			{
				if (option.IsBareKey()) return "" + GetSslRenegotiation();
				SetSslRenegotiation(option.AsBool());
			}
			else if (option.NameEquals("ExtendedProtection"))
			{
				if (option.IsBareKey()) return "" + ExtendedProtection;
				ExtendedProtection = option.AsBool();
			}
			else if (option.NameEquals("FirewallAutoDetect"))
			{
				// The firewall keys recreate FirewallSettings when SetFirewallSettings(null) has
				// cleared it, so configuring any proxy key always leaves a settings object in
				// place.
				if (FirewallSettings == null) FirewallSettings = new ProxySettings();
				if (option.IsBareKey()) return "" + FirewallSettings.GetAutoDetect();
				FirewallSettings.SetAutoDetect(option.AsBool());
			}
			else if (option.NameEquals("FirewallType"))
			{
				if (FirewallSettings == null) FirewallSettings = new ProxySettings();
				if (option.IsBareKey()) return "" + FirewallSettings.GetProxyType();
				FirewallSettings.SetProxyType(option.AsInt());
			}
			else if (option.NameEquals("FirewallHost"))
			{
				if (FirewallSettings == null) FirewallSettings = new ProxySettings();
				if (option.IsBareKey()) return FirewallSettings.GetHost();
				FirewallSettings.SetHost(option.GetValue());
			}
			else if (option.NameEquals("FirewallPort"))
			{
				if (FirewallSettings == null) FirewallSettings = new ProxySettings();
				if (option.IsBareKey()) return "" + FirewallSettings.GetPort();
				FirewallSettings.SetPort(option.AsInt());
			}
			else if (option.NameEquals("FirewallUser"))
			{
				if (FirewallSettings == null) FirewallSettings = new ProxySettings();
				if (option.IsBareKey()) return FirewallSettings.GetUser();
				FirewallSettings.SetUser(option.GetValue());
			}
			else if (option.NameEquals("FirewallPassword"))
			{
				if (FirewallSettings == null) FirewallSettings = new ProxySettings();
				if (option.IsBareKey()) return FirewallSettings.GetPassword();
				FirewallSettings.SetPassword(option.GetValue());
			}
			else if (option.NameEquals("FirewallAuthorization"))
			{
				if (FirewallSettings == null) FirewallSettings = new ProxySettings();
				if (option.IsBareKey()) return FirewallSettings.GetAuthorization();
				FirewallSettings.SetAuthorization(option.GetValue());
			}
			else if (option.NameEquals("CloseStreamAfterTransfer"))
			{
				if (option.IsBareKey()) return "" + CloseAfterTransfer;
				CloseAfterTransfer = option.AsBool();
			}
			else if (option.NameEquals("UseSystemSSPI"))
			{
				if (option.IsBareKey()) return "" + UseSystemSspi;
				UseSystemSspi = option.AsBool();
			}
			else if (option.NameEquals("KerberosSPN"))
			{
				if (option.IsBareKey()) return kerberosSpn;
				kerberosSpn = option.GetValue();
			}
			else if (option.NameEquals("TCPKeepAlive"))
			{
				if (option.IsBareKey()) return "" + GetTcpKeepAlive();
				SetTcpKeepAlive(option.AsBool());
			}
			else if (option.NameEquals("KeepAliveTime"))
			{
				if (option.IsBareKey()) return "" + GetKeepAliveTime();
				SetKeepAliveTime(option.AsInt());
			}
			else if (option.NameEquals("KeepAliveInterval"))
			{
				if (option.IsBareKey()) return "" + GetKeepAliveInterval();
				SetKeepAliveInterval(option.AsInt());
			}
			else if (option.NameEquals("LingerTime"))
			{
				if (option.IsBareKey()) return "" + GetLingerTime();
				SetLingerTime(option.AsInt());
			}
			else if (option.NameEquals("Linger"))
			{
				if (option.IsBareKey()) return "" + GetLingerEnabled();
				SetLingerEnabled(option.AsBool());
			}
			else if (option.NameEquals("NoLMResponseNTLMv1"))
			{
				if (option.IsBareKey()) return "" + noLmResponse;
				noLmResponse = option.AsBool();
			}
			else if (option.NameEquals("UseNTLMV2"))
			{
				if (option.IsBareKey()) return "" + GetEncoding();
				SetUseNtlmV2(option.AsBool());
			}
			else if ((option.NameEquals("KerberosLog") || option.NameEquals("NegotiateLog")) && option.IsBareKey())
			{
				if (ntlmAuthenticator != null)
				{
					return ntlmAuthenticator.GetLog();
				}
			}
			else if (option.NameEquals("HTTPErrorEncoding"))
			{
				if (option.IsBareKey()) return httpErrorEncoding;
				httpErrorEncoding = option.GetValue();
			}
			else if (option.NameEquals("ConnectionTimeout"))
			{
				if (option.IsBareKey()) return "" + connectionTimeout;
				connectionTimeout = option.AsInt();
			}
			else if (option.NameEquals("CACertFilePaths"))
			{
				if (option.IsBareKey()) return caCertFilePaths ?? "";
				caCertFilePaths = option.GetRawValue();
			}
			else if (option.NameEquals("TLS13SignatureAlgorithms"))
			{
				if (option.IsBareKey()) return tls13SignatureAlgorithms;
				tls13SignatureAlgorithms = ValidateTls13SignatureAlgorithms(option.GetValue());
			}
			else if (option.NameEquals("TLS13KeyShareGroups"))
			{
				if (option.IsBareKey()) return tls13KeyShareGroups;
				tls13KeyShareGroups = ValidateSupportedGroups(option.GetValue(), true);
			}
			else if (option.NameEquals("TLS13SupportedGroups"))
			{
				if (option.IsBareKey()) return tls13SupportedGroups;
				tls13SupportedGroups = ValidateSupportedGroups(option.GetValue(), true);
			}
			else if (option.NameEquals("TLS12SupportedGroups"))
			{
				if (option.IsBareKey()) return tls12SupportedGroups;
				tls12SupportedGroups = ValidateSupportedGroups(option.GetValue(), false);
			}
			else if (option.NameEquals("ProxyExceptionsList"))
			{
				if (option.IsBareKey()) return GetRecordToFile();
				SetCustomText(option.GetRawValue());
			}
			else
			{
				return base.ApplyConfig(option);
			}
			return "";
		}

		internal bool GetTransportFlag()
		{
			return Transport.IsMarked();
		}

		internal void SetForceDisconnect(bool value)
		{
			Transport.SetMarked(value);
		}

		/// <summary>
		/// Returns connectionTimeout. BeginSecureSession uses a positive value in place of the
		/// default TLS timeout.
		/// </summary>
		public int ReleaseMasterThread()
		{
			return connectionTimeout;
		}

		public void SetUseNtlmV2(bool value)
		{
			useNtlmV2 = value;
		}

		public bool GetEncoding()
		{
			return useNtlmV2;
		}

		public void SetUseIpv6(bool value)
		{
			Transport.SetIndexed(value);
		}

		public bool IsWindowsPlatform()
		{
			return Transport.IsIndexed();
		}

		public void SetIpVersion(int value)
		{
			Transport.SetFlags(value);
		}

		public string GetSynchronizeEvents()
		{
			return httpErrorEncoding;
		}

		/// <summary>
		/// With no owner thread there is no later pump, so callbacks queued so far are run
		/// immediately on the calling thread.
		/// </summary>
		internal void NotifyConnected()
		{
			GetError();
			if (ownerThread == null)
			{
				deferred.Execute();
			}
		}

		/// <summary>
		/// Waits on the base class, then closes the connection once an idle interval has run out.
		/// The finally block always runs the queued callbacks and rethrows any stored error on the
		/// owner thread, even when the wait itself threw.
		/// </summary>
		internal override void WaitAndPump(int milliseconds)
		{
			try
			{
				base.WaitAndPump(milliseconds);
				if (interval > 0 && intervalStartTicks > 0 && IsConnected())
				{
					// Deadline equals start ticks plus interval times millisecondsPerUnit. For
					// example, with interval 5, millisecondsPerUnit 1000 and a start of 10000, the
					// deadline is 15000, so a current time of 15000 or later gives remaining ≤ 0
					// and closes the socket.
					long remaining = intervalStartTicks + interval * millisecondsPerUnit - ArrayUtils.CurrentTimeMillis();
					if (remaining <= 0)
					{
						OpenSocket(false, false);
					}
				}
			}
			finally
			{
				// Only the owner thread resets the transport and executes the deferred queue.
				// Other threads that call this only wait.
				if (HashtableUtils.CurrentThread() == ownerThread)
				{
					object syncRoot;
					Monitor.Enter(syncRoot = SyncRoot);
					try
					{
						Transport.Reset();
					}
					finally
					{
						Monitor.Exit(syncRoot);
					}
					deferred.Execute();
					((SessionBase)this).ThrowPendingError();
				}
			}
		}

		public bool GetCloseAfterTransfer()
		{
			return CloseAfterTransfer;
		}

		public bool GetAbsoluteTimeout()
		{
			return singleLineMode;
		}

		/// <summary>
		/// Sets single-line mode under the lock. Turning it on also stops reading while
		/// disableReadInSingleLineMode is true, which is its default.
		/// </summary>
		public void SetKeepOpen(bool value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				singleLineMode = value;
				if (value && disableReadInSingleLineMode)
				{
					SetReadEnabled(false);
				}
				// Before the connection is established the transport is left alone.
				// RestoreLineSettings applies the stored value once the connection completes.
				if (connectionState == 2)
				{
					Transport.SetDeleted(value);
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		/// <summary>
		/// When true, SendSocks5Request issues a SOCKS5 BIND instead of a CONNECT. The value can
		/// only change while idle or closing.
		/// </summary>
		public void SetPromptUser(bool value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (connectionState != 0 && connectionState != 3)
				{
					throw new AuthException(211, "Action impossible in control's present state.");
				}
				firewallListener = value;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public bool GetPromptUser()
		{
			return firewallListener;
		}

		public void SetCustomText(string value)
		{
			proxyExceptions = value;
		}

		public string GetRecordToFile()
		{
			return proxyExceptions;
		}

		public string GetKerberosSpn()
		{
			return kerberosSpn;
		}

		/// <summary>
		/// Reads the certificate-chain flag that belongs to the provider currently in use.
		/// SetUseCustomAwtEventQueue writes the same pair of flags.
		/// </summary>
		public bool UpdateIntervalStart()
		{
			return ((SessionBase)this).IsSecurityBypassed() ? includeCertChainInternal : includeCertChain;
		}

		public void SetUseCustomAwtEventQueue(bool value)
		{
			if (((SessionBase)this).IsSecurityBypassed())
			{
				includeCertChainInternal = value;
			}
			else
			{
				includeCertChain = value;
			}
		}

		public bool GetReuseSslSession()
		{
			return reuseSslSession;
		}

		public void SetReuseSslSession(bool value)
		{
			reuseSslSession = value;
		}

		/// <summary>
		/// Refused while connecting or connected. OnModeChanged is called only when the mode
		/// actually changes, so setting the same value twice has no side effect.
		/// </summary>
		public void SetSslMode(int mode)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (connectionState == 1 || connectionState == 2)
				{
					throw new AuthException(212, "Action impossible while connected.");
				}
				if (mode != sslStartMode)
				{
					sslStartMode = mode;
					OnModeChanged();
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public int GetSslMode()
		{
			return sslStartMode;
		}

		public bool IsSslModeSet()
		{
			return sslStartMode != 3;
		}

		/// <summary>
		/// Mode 0 is treated as 1, and other values pass through unchanged. Mode 3, for instance,
		/// has no case in BeginSecureSession, so the connection is reported without TLS.
		/// </summary>
		internal virtual void ResolveSslMode()
		{
			EffectiveSslMode = sslStartMode == 0 ? 1 : sslStartMode;
		}

		public bool IsReadOnly()
		{
			return sslClientMode;
		}

		public void SetUseMasterThread(bool value)
		{
			sslClientMode = value;
		}

		public bool GetSslRenegotiation()
		{
			return sslRenegotiation;
		}

		public void SetSslRenegotiation(bool value)
		{
			sslRenegotiation = value;
		}

		public bool IsKey()
		{
			return useDefaultCredentials;
		}

		public void SetUseDefaultCredentials(bool value)
		{
			useDefaultCredentials = value;
		}

		public void StartSsl()
		{
			StartSslInternal();
		}

		internal void StartSslInternal()
		{
			// While a timed call is in progress (timeoutStartTicks is not 0), the configured
			// timeout is used. Otherwise TLS negotiation gets 20 seconds.
			StartSslWithTimeout(timeoutStartTicks != 0 ? timeout : 20);
		}

		/// <summary>
		/// Requires an established connection. If negotiation fails, the socket is closed, any
		/// close error is ignored, and the original negotiation error is rethrown.
		/// </summary>
		internal void StartSslWithTimeout(int seconds)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (!IsConnected())
				{
					throw new AuthException(211, "StartSSL can only be invoked while the control is connected.");
				}
				try
				{
					NegotiateSsl(seconds);
				}
				catch (AuthException ex)
				{
					try
					{
						OpenSocket(false, false);
					}
					catch (AuthException)
					{
					}
					throw ex;
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public CertificateInfo GetPendingCertificate()
		{
			return acceptedServerCert;
		}

		public CertificateInfo GetMeta()
		{
			return SslCertificate;
		}

		/// <summary>
		/// null clears the client certificate. A non-null certificate must carry a private key, and
		/// with the platform provider it must also have a native certificate context.
		/// </summary>
		public void SetMeta(CertificateInfo certificate)
		{
			if (certificate != null)
			{
				if (!certificate.HasPrivateKey())
				{
					throw new AuthException(223, "SSLCert must have a private key.");
				}
				if (SessionBase.PlatformSecurityEnabled && certificate.GetCertContext() == IntPtr.Zero)
				{
					throw new AuthException(281, "SSLCert must have an X509 certificate.");
				}
			}
			SslCertificate = certificate;
		}

		/// <summary>
		/// "Internal", compared without case, turns off the static PlatformSecurityEnabled flag and
		/// leaves SslProviderName unchanged. Any other name turns the flag on and stores the
		/// normalized name. Because the flag is static, the choice applies to every instance.
		/// </summary>
		public void SetName(string provider)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (ByteUtils.EqualsIgnoreCase(provider, "Internal"))
				{
					SessionBase.PlatformSecurityEnabled = false;
					return;
				}
				SessionBase.PlatformSecurityEnabled = true;
				SslProviderName = ByteUtils.Normalize(provider);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		/// <summary>
		/// Reports "Internal" when the internal provider is active. The "*" wildcard is reported as
		/// the default platform provider name, and any other value is returned as stored.
		/// </summary>
		public string GetName()
		{
			if (((SessionBase)this).IsSecurityBypassed())
			{
				return "Internal";
			}
			if (SslProviderName.Equals("*"))
			{
				return "Microsoft Unified Security Protocol Provider";
			}
			return SslProviderName;
		}

		public void SetAcceptAnyServerCert(bool value)
		{
			acceptAnyServerCert = value;
		}

		public bool GetAcceptAnyServerCert()
		{
			return acceptAnyServerCert;
		}

		public virtual void SetNullable(bool value)
		{
		}

		public virtual bool IsNullable()
		{
			return false;
		}

		public CertificateInfo GetServerCertificate()
		{
			return serverCertificate;
		}

		public void SetSize(int value)
		{
			CipherStrength = value;
		}

		public int GetSize()
		{
			return CipherStrength;
		}

		public string GetSslAlgorithmList()
		{
			return SslAlgorithmList;
		}

		public void SetSslAlgorithmList(string value)
		{
			SslAlgorithmList = value;
		}

		/// <summary>
		/// When both bits 0x1000 and 0x2000 of the mask are set, SetSuppressed(true) is called
		/// before the mask is stored. Other masks are stored without that call.
		/// </summary>
		public void SetPrecision(int protocols)
		{
			if ((protocols & 12288) == 12288)
			{
				SetSuppressed(true);
			}
			EnabledProtocols = protocols;
		}

		public int GetPrecision()
		{
			return EnabledProtocols;
		}

		public void SetScale(int value)
		{
			SecurityFlags = value;
		}

		public int GetScale()
		{
			return SecurityFlags;
		}

		/// <summary>
		/// Any exception from the native lookup means the proxy API is treated as unavailable.
		/// TryGetMacProxy likewise leaves host and port unchanged when the lookup throws.
		/// </summary>
		public bool IsMacProxyAvailable()
		{
			try
			{
				return CFLib.IsCFAvailable();
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void TryGetMacProxy(string url, ref string host, ref int port)
		{
			try
			{
				CFLib.GetMacProxy(url, ref host, ref port);
			}
			catch (Exception)
			{
			}
		}

		public bool TryGetCipherName(string name, ref uint code)
		{
			return CertLib.TransCipherName(name, ref code);
		}

		/// <summary>
		/// Hands an existing socket to the transport. This is only allowed when fully idle (state
		/// 0), not while closing.
		/// </summary>
		public virtual void SetSocket(Socket socket)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (connectionState != 0)
				{
					throw new AuthException(211, "Action impossible in control's present state.");
				}
				Transport.SetValue(socket);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		/// <summary>
		/// Passes false, so OpenSocket takes its disconnect branch instead of opening a connection.
		/// </summary>
		public void OpenConnection()
		{
			BeginConnect(false);
		}

		/// <summary>
		/// Sends nothing. It arms ProcessIncomingData to collect the next reply and blocks until
		/// that reply is stored. ResponseText set to null is the signal that a reply is wanted.
		/// </summary>
		internal string ExecuteCommand(int length, string encoding)
		{
			if (connectionState != 2)
			{
				throw new AuthException(1117, "Action impossible while not connected.");
			}
			expectedLength = length;
			responseEncoding = encoding;
			ResponseText = null;
			receiveBuffer.Reset();
			receiveBuffer.SetEncoding(((SessionBase)this).Options.GetCharset());
			SetReadEnabled(true);
			// Each loop waits on the base timeout. If the connection drops, the stored error is
			// thrown, or 32000 "Connection closed." when there is none.
			while (ResponseText == null)
			{
				if (!IsConnected())
				{
					throw base.Error == null ? new AuthException(32000, "Connection closed.") : base.Error;
				}
				WaitForTimeout();
			}
			// Reached only on success. On a thrown exception, expectedLength and responseEncoding
			// keep their values until the next call overwrites them.
			expectedLength = 0;
			responseEncoding = null;
			return ResponseText;
		}

		public void SendRaw(byte[] data)
		{
			SendPayload(data);
		}

		public virtual ProxySettings GetFirewallSettings()
		{
			return FirewallSettings;
		}

		/// <summary>
		/// Allowed only while idle or closing. The settings are cloned, so later edits by the
		/// caller do not affect a connection. If Clone throws, the caller's own instance is used,
		/// and in both cases it is marked as not connected.
		/// </summary>
		public virtual void SetFirewallSettings(ProxySettings settings)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (connectionState != 0 && connectionState != 3)
				{
					throw new AuthException(211, "Action impossible in control's present state.");
				}
				if (settings != null)
				{
					try
					{
						FirewallSettings = (ProxySettings)settings.Clone();
					}
					catch (Exception)
					{
						FirewallSettings = settings;
					}
					FirewallSettings.SetConnected(false);
				}
				else
				{
					FirewallSettings = null;
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public byte[] GetConnectPayload()
		{
			return firewallData;
		}

		/// <summary>
		/// Stores a copy of the given range, and null stores an empty array. The HTTP, digest and
		/// NTLM CONNECT senders write this payload after their request headers.
		/// </summary>
		public void SetConnectPayload(byte[] data, int offset, int length)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (connectionState != 0 && connectionState != 3)
				{
					throw new AuthException(211, "Action impossible in control's present state.");
				}
				if (data == null)
				{
					firewallData = SessionBase.EmptyBytes;
				}
				else
				{
					firewallData = new byte[length];
					ArrayUtils.Copy(data, offset, firewallData, 0, length);
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public void SetConnectPayloadFull(byte[] data)
		{
			SetConnectPayload(data, 0, data == null ? 0 : data.Length);
		}

		public virtual void SetLocalHost(string host)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (connectionState != 0 && connectionState != 3)
				{
					throw new AuthException(107, "Cannot change the LocalHost at this time. A connection is in progress.");
				}
				LocalHostName = host;
				Transport.SetText(ByteUtils.Normalize(host));
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		/// <summary>
		/// While connected, a local name learned from a SOCKS5 BIND reply takes precedence.
		/// Otherwise the value configured on the transport is returned. GetLocalPort applies the
		/// same rule to LocalPort.
		/// </summary>
		public virtual string GetLocalHost()
		{
			string host;
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				host = connectionState == 2 && LocalHostName.Length > 0 ? LocalHostName : Transport.GetText();
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
			return host;
		}

		public virtual void SetLocalPort(int port)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (connectionState != 0 && connectionState != 3)
				{
					throw new AuthException(106, "Cannot change the LocalPort at this time. A connection is in progress.");
				}
				Transport.SetIndex(port);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public virtual int GetLocalPort()
		{
			int port;
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				port = connectionState == 2 && LocalPort != 0 ? LocalPort : Transport.GetIndex();
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
			return port;
		}

		public void SetRemoteHost(string host)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (connectionState != 0 && connectionState != 3)
				{
					throw new AuthException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
				}
				remoteHost = ByteUtils.Normalize(host);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public string GetRemoteHost()
		{
			return remoteHost;
		}

		public void SetRemotePort(int port)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (connectionState != 0 && connectionState != 3)
				{
					throw new AuthException(100, "Cannot change the RemotePort at this time. A connection is in progress.");
				}
				remotePort = port;
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public int GetRemotePort()
		{
			return remotePort;
		}

		/// <summary>
		/// Any stored error is thrown first, so a failure left by an earlier operation surfaces
		/// before a new timed operation resets the handshake state.
		/// </summary>
		internal void ResetHandshake()
		{
			ThrowPendingError();
			HandshakeState = 0;
		}

		/// <summary>
		/// Entry point for connecting (true) and closing (false). It holds SyncRoot across
		/// OpenSocket so that state checks and the state change happen as one step.
		/// </summary>
		public void BeginConnect(bool connect)
		{
			bool useTimeout, startedTimer;
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				// A timer is needed when timeout is positive, or when connecting with a positive
				// connectionTimeout. For example, timeout 0 with connectionTimeout 10 on a connect
				// gives true.
				useTimeout = timeout > 0 || connect && connectionTimeout > 0;
				// Only the outermost timed call starts the timer. A nested call sees
				// timeoutStartTicks already set, and this call then leaves it for the outer call
				// to clear.
				startedTimer = useTimeout && timeoutStartTicks == 0;
				if (connect)
				{
					if (connectionState == 1)
					{
						throw new AuthException(1105, "Already connecting. If you want to reconnect, close the current connection first.");
					}
					if (connectionState == 2)
					{
						throw new AuthException(104, "Already connected. If you want to reconnect, close the current connection first.");
					}
					if (startedTimer)
					{
						ResetHandshake();
					}
					else
					{
						HandshakeState = 0;
					}
				}
				try
				{
					OpenSocket(connect, useTimeout);
				}
				finally
				{
					// Clears the timer only if this call started it, then lets the owner run
					// queued events when synchronizeEventsFlag is set.
					if (startedTimer)
					{
						timeoutStartTicks = 0;
						if (synchronizeEventsFlag)
						{
							NotifyConnected();
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		/// <summary>
		/// connect=true prepares the target and state 1, and connect=false closes (state 3) or just
		/// stops the transport when already idle. With wait=true the method blocks until
		/// connectionState leaves its starting value and no TLS negotiation is running. A
		/// connectionTimeout override of timeout is undone in finally.
		/// </summary>
		internal void OpenSocket(bool connect, bool wait)
		{
			int savedTimeout = timeout;
			long savedStartTicks = timeoutStartTicks;
			bool timeoutOverridden = false;
			// The override applies only to a connect that waits. ResetHandshake then throws any
			// earlier error before the new attempt starts.
			if (connect && wait && connectionTimeout > 0)
			{
				timeout = connectionTimeout;
				timeoutOverridden = true;
				ResetHandshake();
			}
			try
			{
				if (connect)
				{
					ResolveSslMode();
					// Automatic detection runs only before the connection is established. A host
					// that the system bypass list covers is forced to a direct connection (proxy
					// type 0).
					if (!IsConnected() && FirewallSettings != null && FirewallSettings.GetAutoDetect())
					{
						if (!ProxyConfig.IsBypassedBySystem(remoteHost, remotePort, (string)null))
						{
							DetectSystemProxy();
						}
						else
						{
							FirewallSettings.SetProxyType(0);
						}
					}
					// The ProxyExceptionsList check sets AllowFallback to its negation. Every
					// proxy branch later requires GetAllowFallback, so an excepted host connects
					// directly even with a proxy type configured.
					bool bypassProxy = ProxyConfig.MatchesBypassList(GetRecordToFile(), remoteHost, remotePort, (string)null);
					if (FirewallSettings != null)
					{
						FirewallSettings.SetAllowFallback(!bypassProxy);
					}
					// The transport dials the real host when no proxy applies, and the proxy's
					// host and port otherwise.
					if (FirewallSettings == null || FirewallSettings.GetProxyType() == 0 || bypassProxy)
					{
						Transport.SetTitle(remoteHost);
						Transport.SetOrdinal(remotePort);
					}
					else
					{
						Transport.SetTitle(FirewallSettings.GetHost());
						Transport.SetOrdinal(FirewallSettings.GetPort());
					}
					negotiatedProtocol = "";
					// Resets the per-connection state before the transport starts, so that
					// callbacks from the new socket see a clean handshake step, an empty buffer
					// and no stored error.
					connectionState = 1;
					proxyStep = 0;
					receiveBuffer.Reset();
					SetError(null);
					Transport.SetRetained(true);
				}
				else
				{
					// Closing while already idle just stops the transport, without entering state
					// 3 or waiting.
					if (connectionState == 0)
					{
						Transport.SetModes(false, false);
						return;
					}
					connectionState = 3;
				}
				// Recorded before the transport starts, because callbacks such as
				// HandleProxyConnected read connectMode to decide whether to reset the state on
				// failure.
				connectMode = wait ? 1 : 2;
				int startState = connectionState;
				try
				{
					Transport.SetModes(connect, wait);
				}
				catch (AuthException ex)
				{
					connectionState = 0;
					throw ex;
				}
				if (connectMode == 1)
				{
					// negotiating keeps the loop waiting while NegotiateSsl runs, even after
					// SetConnectionResult has already moved the state to 2.
					while (startState == connectionState || negotiating)
					{
						try
						{
							WaitForTimeout();
						}
						catch (AuthException ex)
						{
							connectionState = 0;
							Transport.SetModes(false, false);
							throw ex;
						}
					}
				}
			}
			finally
			{
				// The start ticks are restored only when isMasterThreadFlag is set. In the other
				// case only the timeout value is put back.
				if (timeoutOverridden)
				{
					timeout = savedTimeout;
					if (isMasterThreadFlag)
					{
						timeoutStartTicks = savedStartTicks;
					}
				}
			}
		}

		/// <summary>
		/// Each comma-separated entry must be a hash-signature pair, where the hash is none, md5,
		/// sha1, sha224, sha256, sha384, sha512 or all, and the signature is anonymous, rsa, dsa,
		/// ecdsa or all. For example, "sha256-rsa" passes, while "sha256" alone has one part and
		/// throws 202. Null or blank input yields an empty string, and otherwise the trimmed input
		/// is returned unchanged.
		/// </summary>
		private string ValidateTls12SignatureAlgorithms(string value)
		{
			if (value == null)
			{
				return "";
			}
			value = value.Trim();
			if (value.Length == 0)
			{
				return "";
			}
			string[] entries = ByteUtils.Split(value, ",", true, false);
			for (int index = 0; index < entries.Length; index++)
			{
				string[] parts = ByteUtils.Split(entries[index], "-", true, false);
				if (parts.Length != 2)
				{
					throw new AuthException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[index] + "'.");
				}
				string hash = parts[0].Trim().ToLower();
				string signature = parts[1].Trim().ToLower();
				bool validHash = hash.Equals("none") || hash.Equals("md5") || hash.Equals("sha1") || hash.Equals("sha224") || hash.Equals("sha256") || hash.Equals("sha384") || hash.Equals("sha512") || hash.Equals("all");
				bool validSignature = signature.Equals("anonymous") || signature.Equals("rsa") || signature.Equals("dsa") || signature.Equals("ecdsa") || signature.Equals("all");
				if (!validHash || !validSignature)
				{
					throw new AuthException(202, "Invalid TLS12SignatureAlgorithms value '" + entries[index] + "'.");
				}
			}
			return value;
		}

		private string ValidateTls13SignatureAlgorithms(string value)
		{
			if (value == null)
			{
				return "";
			}
			value = value.Trim();
			if (value.Length == 0)
			{
				return "";
			}
			string[] entries = ByteUtils.Split(value, ",", true, false);
			for (int index = 0; index < entries.Length; index++)
			{
				// Each entry is tested with string.Contains against the default TLS 1.3 scheme
				// list. The first entry that fails this test throws error 202.
				if (!"rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512".Contains(entries[index]))
				{
					throw new AuthException(202, "Invalid TLS13SignatureAlgorithms value '" + entries[index] + "'.");
				}
			}
			return value;
		}

		private string ValidateSupportedGroups(string value, bool tls13)
		{
			if (value == null)
			{
				return "";
			}
			value = value.Trim();
			if (value.Length == 0)
			{
				return "";
			}
			string[] entries = ByteUtils.Split(value, ",", true, false);
			// TLS 1.3 allows the ECDHE curves and the FFDHE groups, while TLS 1.2 allows only the
			// three ECDHE curves. For example, "ffdhe_2048" passes for TLS13SupportedGroups but
			// throws for TLS12SupportedGroups.
			string allowed = tls13 ? "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192" : "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
			for (int index = 0; index < entries.Length; index++)
			{
				if (!allowed.Contains(entries[index]))
				{
					throw new AuthException(202, "Invalid TLSSupportedGroups value '" + entries[index] + "'.");
				}
			}
			return value;
		}

		/// <summary>
		/// Fills FirewallSettings from the operating system's proxy settings. It is called only
		/// when automatic detection is on and the host is not bypassed. If nothing usable is found,
		/// the settings stay as they were.
		/// </summary>
		private void DetectSystemProxy()
		{
			// Under Mono with the CF proxy API available, an HTTPS proxy found for the host
			// becomes type 1 (HTTP CONNECT). Failing that, a SOCKS proxy becomes type 3. If
			// neither is found, the code falls through to the system proxy string.
			if (SessionBase.IsMonoRuntime() && IsMacProxyAvailable())
			{
				string proxyHost = "";
				int proxyPort = -1;
				TryGetMacProxy("https://" + remoteHost, ref proxyHost, ref proxyPort);
				if (proxyHost.Length > 0 && proxyPort > -1)
				{
					FirewallSettings.SetHost(proxyHost);
					FirewallSettings.SetPort(proxyPort);
					FirewallSettings.SetProxyType(1);
					return;
				}
				TryGetMacProxy("socks://" + remoteHost + ":" + remotePort, ref proxyHost, ref proxyPort);
				if (proxyHost.Length > 0 && proxyPort > -1)
				{
					FirewallSettings.SetHost(proxyHost);
					FirewallSettings.SetPort(proxyPort);
					FirewallSettings.SetProxyType(3);
					return;
				}
			}
			if (!ProxyConfig.IsSystemProxyEnabled(RaiseProxyReadErrors))
			{
				return;
			}
			// The system proxy string is split on ';' and only "socks=host:port" entries are used,
			// so HTTP entries are ignored. For "http=p:8080;socks=s:1080" the host is the text
			// between '=' and ':' ("s"), the port is 1080, and the type becomes 3. When several
			// socks entries exist, the last one wins.
			PathStep tokens = new PathStep(ProxyConfig.GetSystemProxyServer(RaiseProxyReadErrors), ";");
			string socksHost = "";
			int socksPort = -1;
			while (tokens.HasMoreTokens())
			{
				string entry = tokens.NextToken();
				int equalsIndex = entry.IndexOf("=");
				int colonIndex = entry.IndexOf(":");
				if (equalsIndex > -1 && colonIndex > -1 && entry.StartsWith("socks="))
				{
					socksHost = ByteUtils.Substring(entry, equalsIndex + 1, colonIndex);
					socksPort = int.Parse(ByteUtils.SubstringFrom(entry, colonIndex + 1).Trim());
				}
			}
			if (socksHost.Length > 0 && socksPort > -1)
			{
				FirewallSettings.SetHost(socksHost);
				FirewallSettings.SetPort(socksPort);
				FirewallSettings.SetProxyType(3);
			}
		}

		public void SetNeedsResend(bool value)
		{
			needsResend = value;
		}

		public bool IsConnected()
		{
			return connectionState == 2;
		}

		/// <summary>
		/// Reading is switched on the transport only while connected. During connection setup,
		/// BeginSecureSession applies the stored value once the connection completes.
		/// </summary>
		public void SetReadEnabled(bool value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				readEnabled = value;
				if (connectionState == 2)
				{
					Transport.SetRetained(value);
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public bool IsReadEnabled()
		{
			return readEnabled;
		}

		public void SetOutgoingData(byte[] value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				eolBytes = ByteUtils.CloneBytes(value);
				if (connectionState == 2)
				{
					Transport.SetData(eolBytes);
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public byte[] GetOutgoingData()
		{
			return eolBytes;
		}

		/// <summary>
		/// Copies a stream to the socket in buffer-sized reads, holding the lock only around each
		/// write so other threads can act between blocks. The source is closed at the end when
		/// closeSource is true, and close errors are ignored.
		/// </summary>
		public virtual void ReadStream(StreamWrapper2 source, bool closeSource)
		{
			try
			{
				// Needs a blocking transport (IsHidden), unless the integer IsSecurityBypassed()
				// overload returns nonzero.
				if (!Transport.IsHidden() && IsSecurityBypassed() == 0)
				{
					throw new AuthException(702, "This operation cannot be performed in a non-blocking manner.");
				}
				bool startedTimer = timeout > 0 && timeoutStartTicks == 0;
				if (startedTimer)
				{
					ResetHandshake();
				}
				try
				{
					// The buffer uses the out-buffer size, or 65536 bytes when that size is 0.
					byte[] buffer = new byte[GetOutBufferSize() == 0 ? 65536 : GetOutBufferSize()];
					int count;
					while ((count = source.ReadRange(buffer, 0, buffer.Length)) > 0)
					{
						object syncRoot;
						Monitor.Enter(syncRoot = SyncRoot);
						try
						{
							WriteSegment(buffer, 0, count, 1);
							if (countStreamedBytes)
							{
								streamedBytes += count;
							}
						}
						finally
						{
							Monitor.Exit(syncRoot);
						}
					}
				}
				finally
				{
					if (startedTimer)
					{
						timeoutStartTicks = 0;
						if (synchronizeEventsFlag)
						{
							NotifyConnected();
						}
					}
				}
			}
			catch (IOException ex)
			{
				throw new AuthException(305, "Cannot read from stream: " + AuthException.GetMessage(ex));
			}
			finally
			{
				try
				{
					if (closeSource && source != null)
					{
						source.Close();
					}
				}
				catch (IOException)
				{
				}
			}
		}

		protected internal virtual void CloseConnection()
		{
			try
			{
				OpenSocket(false, false);
			}
			catch (AuthException)
			{
			}
		}

		public void SendPayload(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return;
			}
			WriteBytes(data, 0, data.Length);
		}

		public virtual void WriteBytes(byte[] data, int offset, int length)
		{
			// Any direct write clears countStreamedBytes, so GetPendingBytes goes back to the
			// transport's own count.
			countStreamedBytes = false;
			if (data == null || length == 0)
			{
				return;
			}
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (connectionState != 2)
				{
					throw new AuthException(1117, "Action impossible while not connected.");
				}
				bool startedTimer = timeout > 0 && timeoutStartTicks == 0;
				if (startedTimer)
				{
					ResetHandshake();
				}
				try
				{
					Transport.WriteBuffer(data, offset, length);
				}
				finally
				{
					if (startedTimer)
					{
						timeoutStartTicks = 0;
						if (synchronizeEventsFlag)
						{
							NotifyConnected();
						}
					}
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		/// <summary>
		/// Splits a write into pieces no larger than chunkLimit and checks the connection before
		/// each piece. For example, 150000 bytes with a limit of 65536 go out as 65536, 65536 and
		/// 18928 bytes.
		/// </summary>
		internal void WriteChunks(byte[] data, int offset, int length, int flags, int chunkLimit)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				while (length > 0)
				{
					if (connectionState != 2)
					{
						throw new AuthException(1117, "Action impossible while not connected.");
					}
					int size = length > chunkLimit ? chunkLimit : length;
					Transport.WriteSegment(data, offset, size, flags);
					offset += size;
					length -= size;
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		internal void WriteDefault(byte[] data, int flags)
		{
			WriteChunks(data, 0, data.Length, flags, 65536);
		}

		internal void WriteSegment(byte[] data, int offset, int length, int flags)
		{
			WriteChunks(data, offset, length, flags, 65536);
		}

		/// <summary>
		/// Returns 0 when not connected, and also when IsSecurityBypassed() is nonzero. Otherwise
		/// it reports the streamed-byte count or the transport's sequence.
		/// </summary>
		public int GetPendingBytes()
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				if (connectionState != 2)
				{
					return 0;
				}
				if (countStreamedBytes)
				{
					return streamedBytes;
				}
				if (IsSecurityBypassed() != 0)
				{
					return 0;
				}
				return Transport.GetSequence();
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public virtual bool IsCompleted()
		{
			return Completed;
		}

		public void SetMaxLineLength(int value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				maxLineLength = value;
				Transport.SetWidth(value);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public int GetMaxLineLength()
		{
			return maxLineLength;
		}

		public bool CanWriteSocket()
		{
			return Transport.IsVisible();
		}

		public void SetTransportFlag(bool value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				Transport.SetVisible(value);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public void SetLingerEnabled(bool value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				Transport.SetSorted(value);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public bool GetLingerEnabled()
		{
			return Transport.IsSorted();
		}

		public void SetLingerTime(int value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				Transport.SetPosition(value);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public int GetLingerTime()
		{
			return Transport.GetPosition();
		}

		public void SetTcpNoDelay(bool value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				Transport.SetEnabled(value);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public bool GetTcpNoDelay()
		{
			return Transport.IsEnabled();
		}

		public void SetTcpKeepAlive(bool value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				Transport.SetValid(value);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public bool GetTcpKeepAlive()
		{
			return Transport.IsValid();
		}

		public void SetKeepAliveTime(int value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				Transport.SetCount(value);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public int GetKeepAliveTime()
		{
			return Transport.GetCount();
		}

		public void SetKeepAliveInterval(int value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				Transport.SetCapacity(value);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public int GetKeepAliveInterval()
		{
			return Transport.GetCapacity();
		}

		public virtual void SetInBufferSize(int value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				Transport.SetSize(value);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public int GetInBufferSize()
		{
			return Transport.GetSize();
		}

		public virtual void SetOutBufferSize(int value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				Transport.SetLimit(value);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		public int GetOutBufferSize()
		{
			return Transport.GetLimit();
		}

		internal void SetMaxTransferRate(long value)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				Transport.SetLength(value);
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		internal long GetMaxTransferRate()
		{
			return Transport.GetLength();
		}

		/// <summary>
		/// Any positive timeout also switches the transport to blocking (SetHidden), and 0 switches
		/// it back. This is the same flag that the "Blocking" key sets.
		/// </summary>
		public override void SetTimeout(int value)
		{
			base.SetTimeout(value);
			Transport.SetHidden(value > 0);
		}

		/// <summary>
		/// Uses the proxy scheme string as the agent value. An empty or null scheme omits the
		/// header altogether.
		/// </summary>
		private string BuildUserAgentHeader()
		{
			string agent = FirewallSettings.GetProxyScheme();
			if (!ByteUtils.IsNullOrEmpty(agent))
			{
				return "User-Agent: " + agent + "\r\n";
			}
			return "";
		}

		/// <summary>
		/// Builds an HTTP/1.0 CONNECT with an optional Basic header. The stored authorization is
		/// sent as given, without further encoding. Any firewall payload goes after the headers,
		/// and the final CRLF ends the request.
		/// </summary>
		private void SendHttpConnect()
		{
			string request = "CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\n";
			string authorization = FirewallSettings.GetAuthorization();
			if (authorization.Length > 0)
			{
				request += "Proxy-Authorization: Basic " + authorization + "\r\n";
			}
			request += BuildUserAgentHeader();
			SendToSocket(ByteUtils.GetBytes(request));
			if (firewallData.Length > 0)
			{
				SendToSocket(firewallData);
			}
			SendToSocket(SessionBase.CrLfBytes);
		}

		/// <summary>
		/// The transport delivers lines ending in LF (set in HandleProxyConnected). The first
		/// complete line becomes the status line with its trailing CR removed, and earlier
		/// fragments gather in proxyResponse. Later header lines are ignored until an empty line,
		/// or a lone CR, ends the response and decides the outcome from the status line.
		/// </summary>
		private void HandleHttpProxyResponse(byte[] data, bool lineComplete)
		{
			int length = data.Length;
			if (proxyStatusLine == null)
			{
				if (lineComplete)
				{
					proxyResponse.AppendSegment(data, 0, data.Length);
					int statusLength = proxyResponse.Length();
					// 13 is CR. Trimming it from both the stored line and the forwarded length
					// means that OnDataReceived also gets the status line without the CR.
					if (proxyResponse.ByteAt(statusLength - 1) == 13)
					{
						statusLength--;
						length--;
					}
					proxyStatusLine = proxyResponse.Slice(0, statusLength);
				}
				else
				{
					proxyResponse.AppendOrSet(data);
				}
			}
			else if (lineComplete && (data.Length == 0 || data[0] == 13))
			{
				try
				{
					// Byte 9 of the status line is the first digit of the status code, just after
					// "HTTP/1.x ". For "HTTP/1.0 200 Connection established" it is '2' (50), which
					// opens the tunnel. Any other first digit, such as a 4xx or 3xx, is turned into
					// a firewall error. A status line shorter than 10 bytes throws inside the try
					// and is reported as the same firewall error.
					if (proxyStatusLine[9] == 50)
					{
						CompleteConnection();
					}
					else
					{
						throw new AuthException(118, "Firewall error. " + ByteUtils.Decode(proxyStatusLine, httpErrorEncoding) + ".");
					}
				}
				catch (Exception)
				{
					throw new AuthException(118, "Firewall error. " + ByteUtils.Decode(proxyStatusLine, httpErrorEncoding) + ".");
				}
			}
			// Every piece of the proxy reply is forwarded to OnDataReceived. Only the status line
			// can arrive shortened.
			if (length == data.Length)
			{
				OnDataReceived(data);
			}
			else
			{
				OnDataReceived(ByteUtils.CopyRange(data, 0, length));
			}
		}

		private string GetNegotiateScheme()
		{
			return FirewallSettings.GetProxyType() == 4 ? "NTLM" : "Negotiate";
		}

		private object GetSslContext()
		{
			return Transport.GetStream() == null ? null : Transport.GetStream().GetState();
		}

		/// <summary>
		/// One authenticator is created per connection and reused, so that the second call answers
		/// the challenge from the same context that produced the first token. Passing an empty
		/// challenge yields the initial negotiate token.
		/// </summary>
		internal string ComputeNtlmToken(string scheme, string user, string password, string host, string challenge)
		{
			if (ntlmAuthenticator == null)
			{
				ntlmAuthenticator = new NtlmAuthenticator(false, UseSystemSspi, ExtendedProtection);
				ntlmAuthenticator.SetSessionSecurityEnabled(GetEncoding());
				ntlmAuthenticator.SetChannelBindings(GetServerCertificate());
			}
			try
			{
				ntlmAuthenticator.SetNtlmResponseMode(noLmResponse);
				byte[] challengeBytes = ByteUtils.DecodeBase64(ByteUtils.AsciiToBytes(challenge));
				byte[] token = ntlmAuthenticator.GetAuthenticationToken(scheme, user, DomainName, password, host, challengeBytes, GetSslContext());
				if (token == null)
				{
					return "";
				}
				string encoded = ByteUtils.BytesToAscii(ByteUtils.EncodeBase64(token));
				// The Base64 output may contain line breaks, and they are removed so the token
				// fits on one Proxy-Authorization header line. A null token becomes an empty
				// string, and any failure is rethrown as AuthException with code 0.
				return encoded.Replace("\r\n", "");
			}
			catch (Exception ex)
			{
				throw new AuthException(0, AuthException.GetMessage(ex));
			}
		}

		/// <summary>
		/// All proxy handshake bytes pass through this virtual hook, which writes them straight to
		/// the transport.
		/// </summary>
		protected virtual void SendToSocket(byte[] data)
		{
			Transport.PutBytes(data);
		}

		/// <summary>
		/// Sends the first NTLM or Negotiate CONNECT with the initial token. proxyStep 1 makes
		/// HandleNtlmProxyResponse expect the status line next.
		/// </summary>
		private void SendNtlmConnect()
		{
			string token = ComputeNtlmToken(GetNegotiateScheme(), FirewallSettings.GetUser(), FirewallSettings.GetPassword(), GetRemoteHost(), "");
			string request = "CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\nProxy-Authorization: " + GetNegotiateScheme() + " " + token + "\r\nProxy-Connection: Keep-Alive\r\n" + BuildUserAgentHeader() + "\r\n";
			SendToSocket(ByteUtils.GetBytes(request));
			if (firewallData.Length > 0)
			{
				SendToSocket(firewallData);
			}
			proxyStep = 1;
		}

		/// <summary>
		/// Sends the CONNECT without credentials only to draw a 401/407 digest challenge. proxyStep
		/// 1 makes HandleDigestProxyResponse read the status line next.
		/// </summary>
		private void SendDigestConnect()
		{
			string request = "CONNECT " + remoteHost + ":" + remotePort + " HTTP/1.0\r\n" + "Host: " + remoteHost + ":" + remotePort + "\r\n" + "Content-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\n" + BuildUserAgentHeader() + "\r\n";
			SendToSocket(ByteUtils.GetBytes(request));
			if (firewallData.Length > 0)
			{
				SendToSocket(firewallData);
			}
			proxyStep = 1;
		}

		/// <summary>
		/// Steps: 1 reads the status line, 2 reads headers, 7 reads a chunk-size line, 3 counts
		/// body bytes, 4 sends the authenticated CONNECT, 5 reads the final status, and 6 is done.
		/// receiveBuffer is cleared at the end of every pass, so each call sees one line or one
		/// body block.
		/// </summary>
		private void HandleDigestProxyResponse(byte[] data, bool lineComplete)
		{
			receiveBuffer.AppendOrSet(data);
			// Incomplete data is dropped only while the transport is in single-line mode. In raw
			// body mode each block is processed as it arrives.
			if (!lineComplete && Transport.IsDeleted())
			{
				return;
			}
			string line;
			int firstSpace, secondSpace, code;
			string statusCode, statusText, headerName, headerValue, authorization, request;
			switch (proxyStep)
			{
				// For a status line such as "HTTP/1.0 407 Proxy Authentication Required", the text
				// between the first two spaces is "407". A 401 or 407 continues to the headers,
				// and any other code that does not start with 2 closes the socket and throws 118.
				case 1:
					line = receiveBuffer.ToTextWithEncoding();
					firstSpace = line.IndexOf(" ");
					secondSpace = line.IndexOf(" ", firstSpace + 1);
					statusCode = ByteUtils.Substring(line, firstSpace + 1, secondSpace);
					statusText = ByteUtils.SubstringFrom(line, secondSpace + 1);
					code = int.Parse(statusCode.Trim());
					if (code != 401 && code != 407 && statusCode[0] != '2')
					{
						OpenSocket(false, false);
						OnResult(118, line);
						throw new AuthException(118, "Firewall error while attempting digest authentication. Expected 401 or 407 but got: " + code + " " + statusText);
					}
					receiveBuffer.Reset();
					// A 2xx without authentication opens the tunnel at once, with the saved line
					// settings restored.
					if (statusCode[0] == '2')
					{
						proxyStep = 6;
						Transport.SetDeleted(savedSingleLineMode);
						Transport.SetData(savedEolBytes);
						CompleteConnection();
					}
					else
					{
						proxyStep = 2;
					}
					break;

				// An empty line ends the headers. Chunked bodies go to step 7 to read a size line.
				// Otherwise the transport switches to raw mode for the body, and a Content-Length
				// of 0 jumps straight to sending the authenticated request.
				case 2:
					line = receiveBuffer.ToTextWithEncoding();
					if (line.Length == 0)
					{
						if (isChunked)
						{
							proxyStep = 7;
							break;
						}
						proxyStep = 3;
						Transport.SetDeleted(false);
						Transport.SetData(SessionBase.EmptyBytes);
						if (contentLength == 0)
						{
							proxyStep = 4;
							goto case 4;
						}
					}
					headerName = HeaderParser.ParseName(line);
					headerValue = HeaderParser.ParseValue(line);
					if (ByteUtils.EqualsIgnoreCase(headerName, "Content-Length"))
					{
						contentLength = int.Parse(headerValue.Trim());
						bodyBytesRead = 0;
						isChunked = false;
					}
					else if (ByteUtils.EqualsIgnoreCase(headerName, "Proxy-Authenticate"))
					{
						if (headerValue.ToLower().Trim().StartsWith("digest"))
						{
							digestAuthenticator.ParseChallenge(headerValue);
						}
					}
					else if (ByteUtils.EqualsIgnoreCase(headerName, "Transfer-Encoding"))
					{
						if (headerValue.Length > 0 && ByteUtils.EqualsIgnoreCase(headerValue, "Chunked"))
						{
							isChunked = true;
						}
					}
					break;

				// The size line is hexadecimal, so "1a" means 26 bytes. Size 0 is the last chunk:
				// the transport goes back to raw mode and step 4 is set.
				case 7:
					try
					{
						contentLength = int.Parse(receiveBuffer.ToTextWithEncoding().Trim(), NumberStyles.HexNumber);
						bodyBytesRead = 0;
						if (contentLength == 0)
						{
							Transport.SetDeleted(false);
							Transport.SetData(SessionBase.EmptyBytes);
							proxyStep = 4;
						}
						else
						{
							proxyStep = 3;
						}
					}
					catch (Exception ex)
					{
						throw new AuthException(118, "Failed to parse trunked length: " + AuthException.GetMessage(ex));
					}
					break;

				// A plain body waits until contentLength bytes have arrived. In chunked mode, once
				// the chunk is used up the next size line is read (step 7); otherwise 2 more bytes
				// are counted for the chunk's CRLF.
				case 3:
				case 4:
					if (proxyStep == 3)
					{
						bodyBytesRead += data.Length;
						if (!isChunked && bodyBytesRead < contentLength)
						{
							break;
						}
						if (isChunked)
						{
							if (bodyBytesRead >= contentLength)
							{
								proxyStep = 7;
							}
							else
							{
								bodyBytesRead += 2;
							}
							break;
						}
						proxyStep = 4;
					}
					// The digest header is built from the proxy credentials, with
					// FirewallSettings.GetNoProxy() passed as the request target and an empty
					// body.
					digestAuthenticator.SetCredentials(FirewallSettings.GetUser(), FirewallSettings.GetPassword());
					digestAuthenticator.SetRequest("CONNECT", FirewallSettings.GetNoProxy(), SessionBase.EmptyBytes);
					authorization = digestAuthenticator.BuildHeader();
					request = "CONNECT " + GetRemoteHost() + ":" + GetRemotePort() + " HTTP/1.0\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\nProxy-Authorization: " + authorization + "\r\n" + BuildUserAgentHeader() + "\r\n";
					SendToSocket(ByteUtils.GetBytes(request));
					proxyStep = 5;
					break;

				// The reply to the authenticated CONNECT must be 2xx. Success restores the saved
				// line settings and completes the connection, while failure closes the socket and
				// reports the text held in proxyResponse.
				case 5:
					line = receiveBuffer.ToTextWithEncoding();
					firstSpace = line.IndexOf(" ");
					secondSpace = line.IndexOf(" ", firstSpace + 1);
					statusCode = ByteUtils.Substring(line, firstSpace + 1, secondSpace);
					statusText = ByteUtils.SubstringFrom(line, secondSpace + 1);
					if (statusCode[0] != '2')
					{
						OpenSocket(false, false);
						OnResult(118, proxyResponse.ToTextWithEncoding());
						throw new AuthException(118, "Firewall error after digest authentication. Expected a status code beginning with 2 but got: " + statusCode + " " + statusText);
					}
					receiveBuffer.Reset();
					proxyStep = 6;
					Transport.SetDeleted(savedSingleLineMode);
					Transport.SetData(savedEolBytes);
					CompleteConnection();
					break;
			}
			receiveBuffer.Reset();
		}

		/// <summary>
		/// Steps: 1 reads the status line, 2 reads headers, 6 reads a chunk-size line, 3 counts
		/// body bytes, 4 reads the status after authentication, and 5 reads the final headers until
		/// the empty line completes the connection. Unlike the digest handler, every step waits for
		/// a complete line.
		/// </summary>
		private void HandleNtlmProxyResponse(byte[] data, bool lineComplete)
		{
			receiveBuffer.AppendOrSet(data);
			if (!lineComplete)
			{
				return;
			}
			string line;
			int firstSpace, secondSpace, code;
			string statusCode, statusText, headerName, headerValue, scheme, token, request;
			switch (proxyStep)
			{
				case 1:
					line = receiveBuffer.ToTextWithEncoding();
					firstSpace = line.IndexOf(" ");
					secondSpace = line.IndexOf(" ", firstSpace + 1);
					statusCode = ByteUtils.Substring(line, firstSpace + 1, secondSpace);
					statusText = ByteUtils.SubstringFrom(line, secondSpace + 1);
					code = int.Parse(statusCode.Trim());
					if (code != 401 && code != 407 && statusCode[0] != '2')
					{
						OpenSocket(false, false);
						OnResult(118, line);
						throw new AuthException(118, "Firewall error while attempting NTLM authentication. Expected 401 or 407 but got: " + code + " " + statusText);
					}
					receiveBuffer.Reset();
					// A 2xx on the first CONNECT needs no authentication, so the code goes to step
					// 5 and completes on the empty line that follows.
					proxyStep = statusCode[0] == '2' ? 5 : 2;
					return;

				case 2:
				case 3:
					if (proxyStep == 2)
					{
						line = receiveBuffer.ToTextWithEncoding();
						headerName = HeaderParser.ParseName(line);
						headerValue = HeaderParser.ParseValue(line);
						if (ByteUtils.EqualsIgnoreCase(headerName, "Content-Length"))
						{
							contentLength = int.Parse(headerValue.Trim());
							bodyBytesRead = 0;
						}
						else if (ByteUtils.EqualsIgnoreCase(headerName, "Proxy-Authenticate"))
						{
							// The challenge is the header value after the scheme name and one
							// space. For example, "NTLM abc" with scheme "NTLM" (4 characters)
							// keeps the text from index 5 onward, which is "abc".
							scheme = GetNegotiateScheme();
							if (headerValue.Length > scheme.Length + 1)
							{
								proxyResponse.SetText(ByteUtils.SubstringFrom(headerValue, scheme.Length + 1));
							}
						}
						else if (ByteUtils.EqualsIgnoreCase(headerName, "Transfer-Encoding"))
						{
							if (headerValue.Length > 0 && ByteUtils.EqualsIgnoreCase(headerValue, "Chunked"))
							{
								isChunked = true;
							}
						}
						// The empty line ends the headers: a chunked reply goes to step 6 for a
						// size line, and any other reply goes to step 3 for the body. With
						// Content-Length 0 the code falls through at once and sends the second
						// CONNECT.
						if (lineComplete && data.Length == 0)
						{
							proxyStep = isChunked ? 6 : 3;
						}
						receiveBuffer.Reset();
						if (proxyStep != 3 || contentLength != 0)
						{
							return;
						}
					}
					// Each body line counts its length plus 2 for the line break. For example,
					// with Content-Length 10, one 8-byte line reaches 10 and triggers the
					// authenticated request.
					bodyBytesRead += receiveBuffer.Length() + 2;
					receiveBuffer.Reset();
					if (bodyBytesRead >= contentLength)
					{
						// A chunk that was fully read leads to the next size line. A zero-size
						// final chunk leaves contentLength at 0 and goes on to send the request.
						if (isChunked && contentLength > 0)
						{
							proxyStep = 6;
							return;
						}
						token = ComputeNtlmToken(GetNegotiateScheme(), FirewallSettings.GetUser(), FirewallSettings.GetPassword(), GetRemoteHost(), proxyResponse.ToTextWithEncoding());
						request = "CONNECT " + GetRemoteHost() + ":" + GetRemotePort() + " HTTP/1.0\r\nProxy-Authorization: " + GetNegotiateScheme() + " " + token + "\r\nProxy-Connection: Keep-Alive\r\n" + BuildUserAgentHeader() + "\r\n";
						SendToSocket(ByteUtils.GetBytes(request));
						isChunked = false;
						bodyBytesRead = contentLength = 0;
						proxyStep = 4;
					}
					return;

				// An empty line is skipped and leaves the step unchanged. A hexadecimal size such
				// as "10" means 16 bytes of chunk body follow.
				case 6:
					if (receiveBuffer.Length() > 0)
					{
						contentLength = int.Parse(receiveBuffer.ToTextWithEncoding().Trim(), NumberStyles.HexNumber);
						bodyBytesRead = 0;
						proxyStep = 3;
					}
					receiveBuffer.Reset();
					return;

				// The reply to the authenticated CONNECT must start with 2. Otherwise the socket
				// is closed and the challenge text held in proxyResponse is reported with error
				// 118.
				case 4:
					line = receiveBuffer.ToTextWithEncoding();
					firstSpace = line.IndexOf(" ");
					secondSpace = line.IndexOf(" ", firstSpace + 1);
					statusCode = ByteUtils.Substring(line, firstSpace + 1, secondSpace);
					statusText = ByteUtils.SubstringFrom(line, secondSpace + 1);
					if (statusCode[0] != '2')
					{
						OpenSocket(false, false);
						OnResult(118, proxyResponse.ToTextWithEncoding());
						throw new AuthException(118, "Firewall error after NTLM authentication. Expected a status code beginning with 2 but got: " + statusCode + " " + statusText);
					}
					receiveBuffer.Reset();
					proxyStep = 5;
					return;

				// Clears the buffer, and the empty line that ends the final 2xx headers completes
				// the connection.
				case 5:
					break;

				default:
					return;
			}
			receiveBuffer.Reset();
			if (lineComplete && data.Length == 0)
			{
				CompleteConnection();
			}
		}

		/// <summary>
		/// SOCKS4 carries only IPv4 addresses. A host that is not in dotted form is resolved first,
		/// and a resolution failure becomes error 118, which SendSocks4aConnect catches to switch
		/// forms.
		/// </summary>
		private void SendSocks4Connect()
		{
			byte[] address = EncodeSocksAddress(remoteHost);
			if (address[0] != 1)
			{
				try
				{
					remoteHost = HashtableUtils.ResolveHost(remoteHost, IsWindowsPlatform());
					address = EncodeSocksAddress(remoteHost);
				}
				catch (Exception)
				{
					throw new AuthException(118, "Firewall error. Only resolved ip addresses are accepted.");
				}
			}
			byte[] user = ByteUtils.GetBytes(FirewallSettings.GetUser());
			// Request layout: version 4, command 1 (connect), port in network byte order, four
			// address bytes, the user id and a terminating 0. Port 8080, for example, is sent as
			// 0x1F then 0x90, and the total length is the user id length plus 9.
			byte[] request = new byte[user.Length + 9];
			request[0] = 4;
			request[1] = 1;
			request[2] = (byte)(remotePort >> 8);
			request[3] = (byte)(remotePort & 0xff);
			ArrayUtils.Copy(address, 1, request, 4, 4);
			ArrayUtils.Copy(user, 0, request, 8, user.Length);
			request[request.Length - 1] = 0;
			SendToSocket(request);
		}

		/// <summary>
		/// The transport width is 8, so data is the fixed 8-byte SOCKS4 reply. Code 90 means
		/// granted. Codes 91 to 93 map to socks4Errors[1..3], and any other code raises an index
		/// error and is reported as "&lt;not known&gt;".
		/// </summary>
		private void HandleSocks4Response(byte[] data, bool lineComplete)
		{
			string reason;
			if (data[1] == 90)
			{
				CompleteConnection();
			}
			else
			{
				try
				{
					reason = data[1] + ": " + socks4Errors[data[1] - 90];
				}
				catch (Exception)
				{
					reason = data[1] + ": <not known>";
				}
				throw new AuthException(118, "Firewall error. " + reason + ".");
			}
		}

		private void SendSocks4aConnect()
		{
			try
			{
				SendSocks4Connect();
			}
			catch (AuthException ex)
			{
				if (ex.GetCode() != 118)
				{
					throw ex;
				}
				byte[] user = ByteUtils.GetBytes(FirewallSettings.GetUser());
				byte[] address = EncodeSocksAddress(remoteHost);
				int addressLength = address.Length;
				// EncodeSocksAddress returns [3, length, name...] for a name, so addressLength - 2
				// is the name's length. For example, user "u" and host "abc.test" give 8 + 1 + 1 +
				// 8 + 1 = 19 bytes.
				byte[] request = new byte[8 + user.Length + 1 + (addressLength - 2) + 1];
				request[0] = 4;
				request[1] = 1;
				request[2] = (byte)(remotePort >> 8);
				request[3] = (byte)(remotePort & 0xff);
				request[4] = 0;
				request[5] = 0;
				request[6] = 0;
				request[7] = 1;
				ArrayUtils.Copy(user, 0, request, 8, user.Length);
				request[8 + user.Length] = 0;
				ArrayUtils.Copy(address, 2, request, 9 + user.Length, addressLength - 2);
				request[request.Length - 1] = 0;
				SendToSocket(request);
			}
		}

		/// <summary>
		/// SOCKS5 greeting: version 5, two methods offered, 0 (no authentication) and 2
		/// (username/password). The transport width was set to 2, so the reply arrives as the
		/// 2-byte method choice.
		/// </summary>
		private void SendSocks5Greeting()
		{
			byte[] greeting = new byte[4];
			greeting[0] = 5;
			greeting[1] = 2;
			greeting[2] = 0;
			greeting[3] = 2;
			SendToSocket(greeting);
		}

		/// <summary>
		/// Username/password subnegotiation version 1 with length-prefixed fields. For example,
		/// user "ann" and password "pw" give 1, 3, 'a', 'n', 'n', 2, 'p', 'w'. Each length is
		/// stored in one byte.
		/// </summary>
		private void SendSocks5Credentials()
		{
			byte[] user = ByteUtils.GetBytes(FirewallSettings.GetUser());
			byte[] password = ByteUtils.GetBytes(FirewallSettings.GetPassword());
			byte[] request = new byte[3 + user.Length + password.Length];
			request[0] = 1;
			request[1] = (byte)user.Length;
			ArrayUtils.Copy(user, 0, request, 2, user.Length);
			request[2 + user.Length] = (byte)password.Length;
			ArrayUtils.Copy(password, 0, request, 3 + user.Length, password.Length);
			SendToSocket(request);
		}

		/// <summary>
		/// A host of up to four numeric dot-separated parts gives type 1 followed by four bytes,
		/// and missing parts stay 0, so "10.1" gives 1, 10, 1, 0, 0. A fifth part or a non-numeric
		/// part sets position to 6 and switches to the domain form.
		/// </summary>
		private byte[] EncodeSocksAddress(string host)
		{
			PathStep tokens = new PathStep(host, ".");
			byte[] encoded = new byte[] { 1, 0, 0, 0, 0 };
			int position = 1;
			while (tokens.HasMoreTokens())
			{
				if (position > 4)
				{
					position = 6;
					break;
				}
				try
				{
					encoded[position++] = (byte)int.Parse(tokens.NextToken().Trim());
				}
				catch (FormatException)
				{
					position = 6;
					break;
				}
			}
			// Domain form: type 3, a one-byte length, then the host bytes.
			if (position == 1 || position == 6)
			{
				byte length = (byte)host.Length;
				encoded = new byte[length + 2];
				encoded[0] = 3;
				encoded[1] = length;
				ArrayUtils.Copy(ByteUtils.GetBytes(host), 0, encoded, 2, length);
			}
			return encoded;
		}

		/// <summary>
		/// Sets the transport width to 5 so the reply's first read holds the version, reply code,
		/// reserved byte, address type and first address byte. Listener mode clears the local and
		/// remote endpoints, so the two BIND replies can fill them.
		/// </summary>
		private void SendSocks5Request()
		{
			socksBoundAddress = null;
			Transport.SetWidth(5);
			if (firewallListener)
			{
				LocalHostName = "";
				LocalPort = 0;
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
		/// SOCKS5 CONNECT: version 5, command 1, reserved 0, the encoded address, then the port
		/// with its high byte first. For port 443 the last two bytes are 1 and 187.
		/// </summary>
		private void SendSocks5Connect()
		{
			byte[] address = EncodeSocksAddress(remoteHost);
			int addressLength = address.Length;
			byte[] request = new byte[addressLength + 5];
			request[0] = 5;
			request[1] = 1;
			request[2] = 0;
			ArrayUtils.Copy(address, 0, request, 3, addressLength);
			request[3 + addressLength] = (byte)(remotePort >> 8);
			request[4 + addressLength] = (byte)(remotePort & 0xff);
			SendToSocket(request);
		}

		/// <summary>
		/// SOCKS5 BIND (command 2) with port 0. The proxy answers twice: first with its listening
		/// endpoint, then with the peer that connected.
		/// </summary>
		private void SendSocks5Bind()
		{
			byte[] address = EncodeSocksAddress("");
			int addressLength = address.Length;
			byte[] request = new byte[addressLength + 5];
			request[0] = 5;
			request[1] = 2;
			request[2] = 0;
			ArrayUtils.Copy(address, 0, request, 3, addressLength);
			request[3 + addressLength] = 0;
			request[4 + addressLength] = 0;
			SendToSocket(request);
		}

		/// <summary>
		/// Sets how many bytes remain after the 5 already read: the rest of the address plus 2 port
		/// bytes. An IPv4 address needs 3 + 2 = 5 and an IPv6 address 15 + 2 = 17. A domain needs
		/// its length byte plus 2, so a length of 9 gives 11.
		/// </summary>
		private void HandleSocks5AddressType(byte addressType, byte firstByte)
		{
			int remaining;
			string prefix;
			switch (addressType)
			{
				case 1:
					prefix = (firstByte & 0xff) + ".";
					remaining = 5;
					break;

				case 3:
					prefix = "";
					remaining = (byte)(firstByte + 2);
					break;

				case 4:
					prefix = ByteUtils.ToHex((int)firstByte) + ":";
					remaining = 17;
					break;

				default:
					throw new AuthException(118, "Firewall error. " + ByteUtils.DescribeBytes(proxyStatusLine) + ".");
			}
			// The address prefix is kept only in listener mode. On a CONNECT, socksBoundAddress
			// stays null, so HandleSocks5BoundAddress completes without parsing.
			if (firewallListener)
			{
				socksBoundAddress = prefix;
			}
			proxyStep = 4;
			Transport.SetWidth(remaining);
		}

		/// <summary>
		/// Parses the remainder of a BIND reply. The prefix form selects how: a prefix ending in
		/// '.' is IPv4 (3 more bytes, port at offset 3), an empty prefix is a domain (the text up
		/// to the last 2 bytes), and anything else is IPv6 in hex. For example, an IPv4 remainder
		/// ending in 0x1F, 0x90 gives port 8080.
		/// </summary>
		private void HandleSocks5BoundAddress(byte[] data)
		{
			int port, offset;
			if (socksBoundAddress == null)
			{
				CompleteConnection();
				return;
			}
			try
			{
				if (socksBoundAddress.EndsWith("."))
				{
					offset = 3;
					socksBoundAddress += (data[0] & 0xff) + "." + (data[1] & 0xff) + "." + (data[2] & 0xff);
				}
				else if (socksBoundAddress.Length == 0)
				{
					offset = data.Length - 2;
					socksBoundAddress = ByteUtils.ToTextRange(data, 0, offset);
				}
				else
				{
					for (offset = 0; offset < 15; offset++)
					{
						socksBoundAddress += ByteUtils.ToHex((int)data[offset]);
						if (offset < 14)
						{
							socksBoundAddress += ":";
						}
					}
				}
				port = (data[offset] & 0xff) << 8 | data[offset + 1] & 0xff;
			}
			catch (Exception)
			{
				throw new AuthException(118, "Firewall error. " + ByteUtils.DescribeBytes(proxyStatusLine) + ".");
			}
			// SendSocks5Request cleared LocalHostName, so the first reply fills the proxy's
			// listening endpoint and step 3 waits for the second reply. The second reply names the
			// connecting peer as the remote endpoint and completes the connection.
			if (LocalHostName.Length == 0)
			{
				LocalHostName = socksBoundAddress;
				LocalPort = port;
				proxyStep = 3;
			}
			else
			{
				remoteHost = socksBoundAddress;
				remotePort = port;
				CompleteConnection();
			}
			socksBoundAddress = null;
		}

		/// <summary>
		/// Dispatches SOCKS5 replies by step: 1 is the method choice, 2 is the credential result, 3
		/// is the request reply header, and 4 is the rest of the bound address.
		/// </summary>
		private void HandleSocks5Response(byte[] data, bool lineComplete)
		{
			string reason;
			switch (proxyStep)
			{
				// The proxy chose either method 2 (credentials are sent next) or method 0 (the
				// request is sent at once). Any other choice, 255 included, throws 118.
				case 1:
					if (data[1] == 2)
					{
						proxyStep = 2;
						SendSocks5Credentials();
					}
					else if (data[1] == 0)
					{
						proxyStep = 3;
						SendSocks5Request();
					}
					else
					{
						if (data[1] == 255)
						{
							proxyStep = 0;
							throw new AuthException(118, "Firewall error. Authentication method not accepted by server.");
						}
						throw new AuthException(118, "Firewall error. Authentication method not accepted by server.");
					}
					break;

				case 2:
					if (data[1] == 0)
					{
						proxyStep = 3;
						SendSocks5Request();
					}
					else
					{
						throw new AuthException(118, "Firewall error. User " + FirewallSettings.GetUser() + " not accepted.");
					}
					break;

				// Reply code 0 is success, and data[3] and data[4] are the address type and its
				// first byte. Codes 1 to 8 map to socks5Errors, and higher codes raise an index
				// error that is reported as "Unassigned".
				case 3:
					if (data[1] == 0)
					{
						HandleSocks5AddressType(data[3], data[4]);
					}
					else
					{
						try
						{
							reason = data[1] + ": " + socks5Errors[data[1]];
						}
						catch (Exception)
						{
							reason = data[1] + ": Unassigned";
						}
						throw new AuthException(118, "Firewall error." + reason + ".");
					}
					break;

				case 4:
					HandleSocks5BoundAddress(data);
					break;
			}
		}

		/// <summary>
		/// Puts back the user's terminator, line length and single-line mode after a proxy
		/// handshake changed the transport's framing.
		/// </summary>
		private void RestoreLineSettings()
		{
			Transport.SetData(eolBytes);
			Transport.SetWidth(maxLineLength);
			Transport.SetDeleted(singleLineMode);
		}

		/// <summary>
		/// Called when the socket to the target or the proxy has connected, or has failed with an
		/// error. With no proxy in use the connection completes at once. Otherwise the transport's
		/// framing is switched for the chosen proxy protocol and the first request is sent.
		/// </summary>
		internal void HandleProxyConnected(AuthException error)
		{
			if (error != null)
			{
				LogStatus("Remote host disconnected.", error);
				SetError(error);
				SetConnectionResult(error);
				return;
			}
			((ExpectSession)this).UpdateIntervalStart();
			OpenRecordFile();
			try
			{
				// This is the same test used in ProcessIncomingData and CompleteConnection, so all
				// three agree on whether a proxy handshake is in progress.
				if (!(FirewallSettings != null && FirewallSettings.GetProxyType() != 0 && FirewallSettings.GetAllowFallback()))
				{
					CompleteConnection();
				}
				else
				{
					savedSingleLineMode = Transport.IsDeleted();
					savedEolBytes = Transport.GetData();
					Transport.SetDeleted(false);
					switch (FirewallSettings.GetProxyType())
					{
						// HTTP CONNECT reads LF-terminated lines, while digest and NTLM use
						// single-line mode with the transport's existing terminator.
						case 1:
							Transport.SetData(SessionBase.LineFeedBytes);
							proxyResponse.Reset();
							proxyStatusLine = null;
							SendHttpConnect();
							break;

						case 8:
							Transport.SetDeleted(true);
							proxyResponse.Reset();
							proxyStatusLine = null;
							digestAuthenticator.ClearAll();
							SendDigestConnect();
							break;

						case 4:
						case 5:
							Transport.SetDeleted(true);
							proxyResponse.Reset();
							proxyStatusLine = null;
							SendNtlmConnect();
							break;

						// SOCKS4 and SOCKS4a replies are a fixed 8 bytes, so the transport reads
						// by width with no terminator.
						case 2:
							Transport.SetData(SessionBase.EmptyBytes);
							Transport.SetWidth(8);
							SendSocks4Connect();
							break;

						case 6:
							Transport.SetData(SessionBase.EmptyBytes);
							Transport.SetWidth(8);
							SendSocks4aConnect();
							break;

						// SOCKS5 starts at step 1 with a width of 2 for the method-choice reply.
						case 3:
							proxyStep = 1;
							Transport.SetData(SessionBase.EmptyBytes);
							Transport.SetWidth(2);
							SendSocks5Greeting();
							break;
					}
				}
			}
			catch (AuthException ex)
			{
				// A failure in sending the first request is stored, the state drops to idle for
				// waiting connects, and the transport is stopped, with any error from stopping
				// ignored.
				SetError(ex);
				if (connectMode == 1)
				{
					connectionState = 0;
				}
				try
				{
					Transport.SetModes(false, false);
				}
				catch (AuthException)
				{
				}
			}
		}

		/// <summary>
		/// Entry point for incoming bytes. After an error, nothing more is processed. While
		/// connected, data either answers a pending ExecuteCommand or goes to outputStream, and it
		/// is always passed on to the listener. Before that, the bytes drive the proxy handshake.
		/// </summary>
		internal void ProcessIncomingData(byte[] data, bool lineComplete)
		{
			if (base.Error != null)
			{
				return;
			}
			if (connectionState == 2)
			{
				// ResponseText is null only while ExecuteCommand waits. The reply is complete on a
				// line end or once expectedLength bytes are buffered, and reading then stops until
				// the next command re-enables it.
				if (ResponseText == null)
				{
					receiveBuffer.AppendOrSet(data);
					if (lineComplete || expectedLength > 0 && receiveBuffer.Length() >= expectedLength)
					{
						if (responseEncoding == null)
						{
							ResponseText = receiveBuffer.ToText();
						}
						else
						{
							ResponseText = ByteUtils.Decode(receiveBuffer.ToArray(), responseEncoding);
						}
						receiveBuffer.Reset();
						SetReadEnabled(false);
					}
				}
				else
				{
					try
					{
						if (outputStream != null)
						{
							outputStream.WriteBytes(data);
						}
					}
					catch (Exception ex)
					{
						SetError(ex);
					}
				}
				if (chunkSize > 0)
				{
					DeliverInChunks(data, lineComplete);
				}
				else
				{
					OnDataAvailable(data, lineComplete);
				}
			}
			else
			{
				// Data can arrive before the connection is reported as established. Without a
				// proxy, the thread waits in 100 ms steps on SyncRoot while the transport's socket
				// is unchanged and no close has started, then processes the data again once the
				// state becomes 2.
				try
				{
					if (!(FirewallSettings != null && FirewallSettings.GetProxyType() != 0 && FirewallSettings.GetAllowFallback()))
					{
						object marker = Transport.GetValue();
						while (marker == Transport.GetValue() && connectionState != 3)
						{
							HashtableUtils.Wait(SyncRoot, 100);
							if (connectionState == 2)
							{
								ProcessIncomingData(data, lineComplete);
								break;
							}
						}
					}
					else
					{
						// The HTTP handler forwards its own data so it can strip the status line's
						// CR. Every other proxy type forwards the raw bytes here.
						if (FirewallSettings.GetProxyType() != 1)
						{
							OnDataReceived(data);
						}
						switch (FirewallSettings.GetProxyType())
						{
							case 1:
								HandleHttpProxyResponse(data, lineComplete);
								break;

							case 8:
								HandleDigestProxyResponse(data, lineComplete);
								break;

							case 4:
							case 5:
								HandleNtlmProxyResponse(data, lineComplete);
								break;

							case 2:
							case 6:
								HandleSocks4Response(data, lineComplete);
								break;

							case 3:
								HandleSocks5Response(data, lineComplete);
								break;
						}
					}
				}
				catch (AuthException ex)
				{
					SetError(ex);
					if (connectMode == 1)
					{
						connectionState = 0;
					}
					try
					{
						Transport.SetModes(false, false);
					}
					catch (AuthException)
					{
					}
				}
			}
		}

		protected virtual void OnDataReceived(byte[] data)
		{
		}

		/// <summary>
		/// A failure while connecting is reported as a failed connect result, using 32000 when no
		/// error was stored. A failure after that point is reported as a disconnect.
		/// </summary>
		internal void HandleConnectFailure(AuthException error)
		{
			if (error != null)
			{
				SetError(error);
			}
			CloseRecordFile();
			HandshakeState = 0;
			if (connectionState == 1)
			{
				SetConnectionResult(base.Error == null ? new AuthException(32000, "Could not establish connection.") : base.Error);
			}
			else if (connectionState != 0)
			{
				HandleDisconnect(base.Error);
			}
			if (FirewallSettings != null)
			{
				FirewallSettings.SetConnected(false);
			}
		}

		/// <summary>
		/// SSL failures are reported only once the connection is established. Earlier failures
		/// reach the caller through the connect result.
		/// </summary>
		internal void HandleSslFailure(AuthException error)
		{
			if (connectionState == 2)
			{
				ReportResult(error);
			}
		}

		/// <summary>
		/// In SSL mode 1 the handshake must be finished (state 3). In other modes an established
		/// connection is enough to mark the session completed and raise ready-to-send.
		/// </summary>
		internal void TryStartSslSession()
		{
			bool ready = connectionState == 2;
			if (sslStartMode == 1)
			{
				ready = HandshakeState == 3;
			}
			if (ready)
			{
				MarkCompleted();
			}
		}

		internal void ClearCompletedFlag()
		{
			Completed = false;
		}

		/// <summary>
		/// Builds a handshake object for either the platform provider or the internal TLS stack and
		/// installs it on the transport. If seconds is above zero, it waits here for the result. A
		/// cached session that belongs to the other provider is discarded, because it cannot be
		/// resumed.
		/// </summary>
		private bool NegotiateSsl(int seconds)
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				bool internalProvider = ((SessionBase)this).IsSecurityBypassed();
				try
				{
					negotiating = true;
					IBufferStream stream;
					SslHandshake handshake = null;
					TlsHandshakeProtocol protocol = null;
					if (!internalProvider)
					{
						handshake = new SslHandshake(sslClientMode, useDefaultCredentials, GetSize(), GetName(), GetScale(), reuseSslSession, CertChainFlags, includeCertChain);
						handshake.SetAlpnProtocols(alpnExtension);
						stream = handshake;
						if (sslSession != null && !(sslSession is CredentialHandle))
						{
							sslSession = null;
						}
					}
					else
					{
						protocol = new TlsHandshakeProtocol(sslClientMode, GetScale());
						protocol.SetSignatureAlgorithms(tls12SignatureAlgorithms);
						protocol.SetEcGroupList(tls12SupportedGroups);
						protocol.SetSignatureSchemes(tls13SignatureAlgorithms);
						protocol.SetSupportedGroups(tls13SupportedGroups);
						protocol.SetKeyShareGroups(tls13KeyShareGroups);
						protocol.SetApplicationProtocols(alpnExtension);
						protocol.SetAllowWeakDhKeys(allowWeakDhKeys);
						protocol.SetEphemeralKeySize(MaxPacketSize);
						protocol.SetTrustStorePath(caCertFilePaths);
						stream = protocol;
						if (sslSession != null && !(sslSession is CacheEntry5))
						{
							sslSession = null;
						}
					}
					// The cipher list is checked before the stream is installed, so an invalid
					// name throws without changing the transport.
					ValidateCipherSuites(internalProvider, SslAlgorithmList);
					stream.Bind(this);
					stream.SetMetaInfo(SslCertificate);
					stream.SetFlush(IsNullable());
					stream.SetPayload(sslSession);
					stream.Subscribe(sessionCache);
					stream.SetCapacity(EnabledProtocols);
					// The client sends the remote host name, and in server mode the local host
					// name is used instead.
					stream.SetPath(sslClientMode ? GetRemoteHost() : GetLocalHost());
					stream.SetTagEnabled(reuseSslSession);
					stream.SetStateFlag(internalProvider ? includeCertChainInternal : includeCertChain);
					stream.SetLabel(SslAlgorithmList);
					stream.SetSeekable(sslRenegotiation);
					Transport.SetStream(stream);
					// When seconds is 0 or less, the method returns immediately and the handshake
					// finishes through the SSL callbacks. Otherwise it waits until the deadline,
					// for example 1000 + 20 × 1000 = 21000 ms for a start of 1000 and 20 seconds,
					// until the handshake finishes or the state changes.
					if (seconds > 0)
					{
						long deadline = ArrayUtils.CurrentTimeMillis() + seconds * 1000;
						int startState = connectionState;
						while (HandshakeState != 3 && connectionState == startState)
						{
							WaitAndPump((int)(deadline - ArrayUtils.CurrentTimeMillis()));
						}
						// A drop to idle during the handshake throws the handshake's own error if
						// it has one, and otherwise 32000.
						if (connectionState == 0)
						{
							if (!internalProvider)
							{
								if (((SessionBase)handshake).GetError() != null)
								{
									throw ((SessionBase)handshake).GetError();
								}
							}
							else
							{
								if (protocol.lastError != null)
								{
									throw protocol.lastError;
								}
							}
							throw new AuthException(32000, "Remote host disconnected during SSL negotiation.");
						}
						if (!internalProvider)
						{
							negotiatedProtocol = handshake.GetNegotiatedProtocol();
						}
						else
						{
							negotiatedProtocol = protocol.GetNegotiatedProtocol();
						}
					}
					return true;
				}
				finally
				{
					negotiating = false;
				}
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		/// <summary>
		/// "*" accepts every suite. Otherwise each ';'-separated name must be known: the internal
		/// provider looks up a cipher code above 0, and the platform provider looks up the
		/// upper-cased name. The first unknown name throws 202.
		/// </summary>
		public void ValidateCipherSuites(bool internalProvider, string suites)
		{
			if (ByteUtils.EqualsIgnoreCase(suites.Trim(), "*"))
			{
				return;
			}
			string[] names = ByteUtils.SplitTokens(suites, ";", true);
			for (int index = 0; index < names.Length; index++)
			{
				bool valid;
				if (internalProvider)
				{
					valid = CipherSuite.FindCodeByName(names[index]) > 0;
				}
				else
				{
					uint code = 0;
					valid = TryGetCipherName(names[index].ToUpper(), ref code);
				}
				if (!valid)
				{
					throw new AuthException(202, "Invalid SSLEnabledCipherSuites Value: " + names[index] + ".");
				}
			}
		}

		/// <summary>
		/// Runs once the direct socket or the proxy tunnel is ready. The firewall message is logged
		/// only when a proxy was in use.
		/// </summary>
		private void CompleteConnection()
		{
			((ExpectSession)this).UpdateIntervalStart();
			if (FirewallSettings != null && FirewallSettings.GetProxyType() != 0 && FirewallSettings.GetAllowFallback())
			{
				LogStatus("Firewall connection complete.", null);
			}
			LogStatus("Remote host connection complete.", null);
			BeginSecureSession();
		}

		/// <summary>
		/// Pauses reading, runs TLS if the effective mode asks for it, and then reports the
		/// connection. The TLS timeout is the running timer's timeout or 20 seconds, replaced by
		/// connectionTimeout when that is positive.
		/// </summary>
		private void BeginSecureSession()
		{
			try
			{
				Transport.SetRetained(false);
				bool ready = true;
				int seconds = timeoutStartTicks != 0 ? timeout : 20;
				if (ReleaseMasterThread() > 0)
				{
					seconds = ReleaseMasterThread();
				}
				switch (EffectiveSslMode)
				{
					case 1:
						ready = NegotiateSsl(seconds);
						break;

					// In mode 2 the first pass moves HandshakeState from 1 to 2, switches to CRLF
					// lines and resumes reading without reporting the connection. A later pass
					// with state 2 negotiates TLS, while state 0 reports the connection without
					// TLS.
					case 2:
						if (HandshakeState == 1)
						{
							HandshakeState = 2;
							Transport.SetData(SessionBase.CrLfBytes);
							Transport.SetRetained(true);
							return;
						}
						if (HandshakeState == 2)
						{
							ready = NegotiateSsl(seconds);
						}
						break;
				}
				// Restores the user's framing, sets state 2 through SetConnectionResult, resumes
				// reading according to readEnabled and wakes the OpenSocket wait loop.
				if (ready)
				{
					RestoreLineSettings();
					SetConnectionResult(null);
					Transport.SetRetained(readEnabled);
					HashtableUtils.PulseAll(SyncRoot);
				}
			}
			catch (Exception ex)
			{
				SetError(ex);
				SetConnectionResult(((SessionBase)this).GetError());
				try
				{
					Transport.SetModes(false, false);
				}
				catch (AuthException)
				{
				}
			}
		}

		/// <summary>
		/// Wakes the owner thread, then blocks in 20 ms steps until the deferred queue is empty or
		/// an error is stored. This is how a worker thread waits for its queued callback to be
		/// handled.
		/// </summary>
		internal void WaitForEvents()
		{
			HashtableUtils.PulseAll(SyncRoot);
			while (base.Error == null && !deferred.IsIdle())
			{
				HashtableUtils.Wait(SyncRoot, 20);
			}
		}

		/// <summary>
		/// Buffers incoming data and hands it out in pieces of exactly chunkSize, each with
		/// lineComplete false. For example, with chunkSize 4 and 10 bytes, two 4-byte pieces go out
		/// and 2 bytes wait for more data.
		/// </summary>
		private void DeliverInChunks(byte[] data, bool lineComplete)
		{
			deliveringChunks = true;
			try
			{
				if (data != null && data.Length > 0)
				{
					pendingBuffer.AppendBytes(data);
				}
				while (pendingBuffer.Length() >= chunkSize && pendingBuffer.Length() > 0)
				{
					if (chunkSize > 0)
					{
						byte[] chunk = pendingBuffer.Slice(0, chunkSize);
						pendingBuffer = pendingBuffer.RemoveRange(0, chunkSize);
						OnDataAvailable(chunk, false);
					}
					else
					{
						data = pendingBuffer.ToArray();
						pendingBuffer.Reset();
						OnDataAvailable(data, lineComplete);
					}
				}
			}
			finally
			{
				deliveringChunks = false;
			}
		}

		/// <summary>
		/// Closes the connection and wakes every waiter under the lock, so blocked calls return
		/// instead of waiting out their timeout.
		/// </summary>
		public override void Interrupt()
		{
			object syncRoot;
			Monitor.Enter(syncRoot = SyncRoot);
			try
			{
				try
				{
					OpenSocket(false, false);
				}
				catch (AuthException)
				{
				}
				InterruptWaiters();
			}
			finally
			{
				Monitor.Exit(syncRoot);
			}
		}

		internal void ForwardStatus(string message)
		{
			NotifyMessage(message);
		}

		public virtual void OnModeChanged()
		{
		}

		/// <summary>
		/// Off the owner thread the message is queued and this call blocks until it is delivered.
		/// On the owner thread it goes straight to the event sink, if one is bound.
		/// </summary>
		public virtual void NotifyMessage(string message)
		{
			if (ownerThread != null && HashtableUtils.CurrentThread() != ownerThread)
			{
				deferred.QueueMessage(message);
				WaitForEvents();
			}
			else if (eventSink != null)
			{
				eventSink.NotifyMessage(message);
			}
		}

		internal void ForwardCertificateCheck(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			ValidateServerCertificate(certificate, subject, issuer, status, accept);
		}

		/// <summary>
		/// Decides whether to accept the server certificate, writing the decision into accept[0],
		/// which the caller may already have set. Off the owner thread the check is queued and this
		/// call waits for it.
		/// </summary>
		public virtual void ValidateServerCertificate(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			bool onOwnerThread = ownerThread == null || HashtableUtils.CurrentThread() == ownerThread;
			if (!onOwnerThread)
			{
				deferred.QueueWrite(certificate, subject, issuer, status, accept);
				WaitForEvents();
				return;
			}
			CertificateInfo expected = GetPendingCertificate();
			CertificateInfo received = new CertificateInfo(certificate);
			byte[] expectedBytes;
			// AcceptAnyServerCert wins outright. Next, an explicitly accepted certificate is
			// tried, either as "*" or by a byte match with the received one, and only when
			// accept[0] is still false.
			if (acceptAnyServerCert)
			{
				accept[0] = true;
			}
			else if (expected != null)
			{
				expectedBytes = expected.GetEncoded();
				if (!accept[0] && expectedBytes.Length > 0)
				{
					if (ByteUtils.BytesEqual(expectedBytes, wildcardBytes))
					{
						accept[0] = true;
					}
					else
					{
						accept[0] = ByteUtils.MatchesCertificate(expectedBytes, received.GetEncoded());
					}
				}
			}
			// The configured server certificate chain gets the same "*" or byte-match test when
			// nothing has accepted yet.
			if (!accept[0] && ServerCertChain != null)
			{
				expectedBytes = ServerCertChain.GetEncoded();
				if (expectedBytes.Length > 0)
				{
					if (ByteUtils.BytesEqual(expectedBytes, wildcardBytes))
					{
						accept[0] = true;
					}
					else
					{
						accept[0] = ByteUtils.MatchesCertificate(expectedBytes, received.GetEncoded());
					}
				}
			}
			// The received certificate is recorded before the event sink runs, so the sink sees
			// the decision so far and can still change accept[0].
			serverCertificate = received;
			if (eventSink != null)
			{
				eventSink.ValidateServerCertificate(certificate, subject, issuer, status, accept);
			}
		}

		/// <summary>
		/// Off the owner thread the result is queued. On success the handshake's session is kept
		/// for reuse. On failure the error is stored and the socket closed. Setting HandshakeState
		/// to 3 ends the wait loop in NegotiateSsl.
		/// </summary>
		internal void HandleSslHandshakeResult(AuthException error)
		{
			if (ownerThread != null && HashtableUtils.CurrentThread() != ownerThread)
			{
				deferred.QueueDispose(error);
				WaitForEvents();
				return;
			}
			if (error == null)
			{
				LogStatus("SSL handshake complete.", base.Error);
				if (Transport.GetStream() != null)
				{
					object session = Transport.GetStream().GetTag();
					// A session different from the current one replaces previousSslSession, and
					// the one it replaces is disposed. DisposeCore releases the last one kept.
					if (session != null && !session.Equals(sslSession))
					{
						if (previousSslSession is IDisposable)
						{
							((IDisposable)previousSslSession).Dispose();
						}
						previousSslSession = session;
					}
					sslSession = session;
				}
			}
			else
			{
				SetError(error);
				LogStatus("SSL connection broken.", base.Error);
				try
				{
					OpenSocket(false, false);
				}
				catch (AuthException)
				{
				}
			}
			// A result is reported once the connection is established or when an error occurred. A
			// successful handshake before state 2 is left for BeginSecureSession to report.
			if (connectionState == 2 || error != null)
			{
				SetConnectionResult(error);
			}
			HandshakeState = 3;
		}

		internal void CompleteSslHandshake(AuthException error, object context, object state)
		{
			if (error != null)
			{
				SetError(error);
				LogStatus("SSL connection broken.", base.Error);
			}
			else
			{
				LogStatus("SSL handshake complete.", base.Error);
			}
			FinishSslHandshake(error, context, state, true);
		}

		/// <summary>
		/// With no stored error the transport is pinned and detached from this client. With an
		/// error the connection is closed and close errors are ignored. The result is then reported
		/// as in HandleSslHandshakeResult.
		/// </summary>
		internal void FinishSslHandshake(AuthException error, object context, object state, bool notify)
		{
			if (base.Error == null)
			{
				Transport.SetPinned(true);
				Transport.Detach();
			}
			else
			{
				try
				{
					OpenSocket(false, false);
				}
				catch (AuthException)
				{
				}
			}
			if (base.Error == null)
			{
				Transport.SetPinned(true);
				Transport.Detach();
			}
			else
			{
				try
				{
					OpenSocket(false, false);
				}
				catch (AuthException)
				{
				}
			}
			if (connectionState == 2 || error != null)
			{
				SetConnectionResult(error);
			}
			HandshakeState = 3;
		}

		/// <summary>
		/// Sets Completed and raises the listener's ready-to-send event.
		/// </summary>
		private void MarkCompleted()
		{
			Completed = true;
			OnSecureEstablished();
		}

		/// <summary>
		/// When fireStatusFromMainThread is set, messages from other threads are queued for the
		/// owner thread. Otherwise the status event fires on the current thread, with code 0 and
		/// "OK" when there is no error.
		/// </summary>
		public void LogStatus(string message, AuthException error)
		{
			if (fireStatusFromMainThread && ownerThread != null && HashtableUtils.CurrentThread() != ownerThread)
			{
				deferred.QueueWithName(message, error);
				WaitForEvents();
			}
			else if (error == null)
			{
				OnStatusMessage(message, 0, "OK", "");
			}
			else
			{
				OnStatusMessage(message, error.GetCode(), error.GetDescription(), "");
			}
		}

		/// <summary>
		/// Final connect outcome. Off the owner thread it is queued. On the owner thread it sets
		/// state 2 on success or 0 on failure, updates the proxy's connected flag and raises the
		/// connect event.
		/// </summary>
		public void SetConnectionResult(AuthException error)
		{
			if (ownerThread != null && HashtableUtils.CurrentThread() != ownerThread)
			{
				deferred.QueueOpen(error);
				WaitForEvents();
				return;
			}
			connectionState = error == null ? 2 : 0;
			if (FirewallSettings != null)
			{
				FirewallSettings.SetConnected(connectionState == 2);
			}
			if (error != null)
			{
				OnConnectComplete(error.GetCode(), error.GetDescription());
			}
			else
			{
				OnConnectComplete(0, "OK");
				// Through a proxy, the session is marked ready to send right after the connect
				// event, without waiting for TryStartSslSession.
				if (FirewallSettings != null && FirewallSettings.GetProxyType() != 0 && FirewallSettings.GetAllowFallback())
				{
					MarkCompleted();
				}
			}
		}

		/// <summary>
		/// Off the owner thread the event is queued. On the owner thread it clears the handshake
		/// and connection state before raising the status and disconnect events, so handlers
		/// already see the connection as closed.
		/// </summary>
		public void HandleDisconnect(AuthException error)
		{
			if (ownerThread != null && HashtableUtils.CurrentThread() != ownerThread)
			{
				deferred.QueueRead(error);
				WaitForEvents();
				return;
			}
			HandshakeState = 0;
			connectionState = 0;
			if (FirewallSettings != null)
			{
				FirewallSettings.SetConnected(false);
			}
			LogStatus("Remote host disconnected.", error);
			if (error == null)
			{
				OnDisconnect(0, "OK");
			}
			else
			{
				OnDisconnect(error.GetCode(), error.GetDescription());
			}
		}

		/// <summary>
		/// These virtual hooks forward events to the bound listener when there is one, and
		/// subclasses can override them to intercept events.
		/// </summary>
		public virtual void OnConnectComplete(int code, string description)
		{
			if (listener != null)
			{
				listener.OnConnected(code, description);
			}
		}

		public virtual void OnStatusMessage(string message, int code, string description, string detail)
		{
			if (listener != null)
			{
				listener.OnConnectionStatus(message, code, description);
			}
		}

		public virtual void OnDataAvailable(byte[] data, bool lineComplete)
		{
			if (listener != null)
			{
				listener.OnDataIn(data, lineComplete);
			}
		}

		public virtual void OnReadyData(int code, byte[] data)
		{
		}

		public override void OnResult(int code, string description)
		{
			if (listener != null)
			{
				listener.OnError(code, description);
			}
		}

		public virtual void OnSecureEstablished()
		{
			if (listener != null)
			{
				listener.OnReadyToSend();
			}
		}

		public virtual void OnDisconnect(int code, string description)
		{
			if (listener != null)
			{
				listener.OnDisconnected(code, description);
			}
		}

		/// <summary>
		/// Fills the error tables once per process. Slot 0 of each table is empty, so an index that
		/// lands on a success code yields no text.
		/// </summary>
		static ProxiedSocketClient()
		{
			socks5Errors = new string[] { "", "General SOCKS server failure.", "Connection not allowed by ruleset.", "Network unreachable.", "Host unreachable.", "Connection refused.", "TTL expired.", "Command not supported.", "Address type not supported." };
			socks4Errors = new string[] { "", "Request rejected or failed.", "Request rejected because SOCKS server cannot connect to identd on the client.", "Request rejected because the client program and identd report different user-ids." };
			wildcardBytes = ByteUtils.GetBytes("*");
		}
	}
}
