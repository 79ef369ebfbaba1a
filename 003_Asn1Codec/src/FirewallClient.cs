/*
 * Runs a TCP client session that reaches its target directly or through a proxy (HTTP CONNECT
 * tunnel, Digest or NTLM/Negotiate authenticated CONNECT, SOCKS 4, 4a or 5), can negotiate
 * SSL/TLS, and hands received data out as lines, fixed-size blocks or raw chunks. SetConnection
 * and ChangeConnection point the ProxySession channel at the target or the proxy.
 * OnRemoteDisconnect with no error sends the first proxy request, and OnChannelData feeds each
 * reply to the matching handler, whose sub-state sits in state.x. OnFirewallConnected and
 * CompleteConnection then run SSL and raise the connected event. Mutators lock aqf, and events
 * raised outside the base.v context are queued on base.J and awaited.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Sockets;

namespace Asn1Codec
{
	/// <summary>
	/// Most mutators take lock(aqf) before touching state.M, which is compared against the State*
	/// constants throughout. The proxy handshake handlers share lineBuffer, responseBuffer, PP,
	/// bytesReceived and chunked, so those fields must be reset whenever a handshake starts.
	/// </summary>
	internal class FirewallClient : ScriptSession, IDataReader, IFileSink
	{
		/// <summary>
		/// Error codes carried by OpmlException. ErrorInvalidState, ErrorWhileConnected,
		/// ErrorNotConnected and the Cannot* codes are raised by setters and I/O calls that need a
		/// particular value of state.M. ErrorConnectionClosed is raised when the link drops while a
		/// read or handshake is still waiting.
		/// </summary>
		public const int ErrorCannotSetRemotePort = 100;

		public const int ErrorCannotSetRemoteHost = 101;

		public const int Error102 = 102;

		public const int ErrorAlreadyConnected = 104;

		public const int ErrorCannotSetLocalPort = 106;

		public const int ErrorCannotSetLocalHost = 107;

		public const int Error109 = 109;

		public const int Error112 = 112;

		public const int Error113 = 113;

		public const int Error116 = 116;

		public const int Error117 = 117;

		public const int Error135 = 135;

		public const int Error143 = 143;

		public const int ErrorInvalidState = 211;

		public const int ErrorWhileConnected = 212;

		public const int ErrorNoPrivateKey = 223;

		public const int Error276 = 276;

		public const int ErrorNoX509Certificate = 281;

		public const int Error282 = 282;

		public const int Error1000 = 1000;

		public const int ErrorAlreadyConnecting = 1105;

		public const int ErrorNotConnected = 1117;

		public const int Error1118 = 1118;

		public const int Error1120 = 1120;

		public const int Error13001 = 13001;

		public const int Error13003 = 13003;

		public const int ErrorConnectionClosed = 32000;

		/// <summary>
		/// Every proxy handshake failure uses this code. SendSocks4aRequest also depends on it:
		/// only this code from SendSocks4Request makes it fall back to the host-name request.
		/// </summary>
		public const int ErrorFirewall = 118;

		/// <summary>
		/// Values passed to FirewallSettings.SetType and switched on in OnRemoteDisconnect and
		/// OnChannelData. FirewallNone, like a null Firewall or a disabled one, sends connection
		/// completion straight to OnFirewallConnected. The numeric values are not in declaration
		/// order: FirewallSocks4a is 6 and FirewallDigest is 8.
		/// </summary>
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
		/// Bit flags that are OR-ed into SslEnabledProtocols. The default of 4032 is
		/// SslProtocolTls1 + SslProtocolTls11 + SslProtocolTls12 (192 + 768 + 3072), so TLS 1.3
		/// starts off. SetSslEnabledProtocols tests for TLS 1.3 by masking with SslProtocolTls13.
		/// </summary>
		public const int SslProtocolSsl2 = 12;

		public const int SslProtocolSsl3 = 48;

		public const int SslProtocolTls1 = 192;

		public const int SslProtocolTls11 = 768;

		public const int SslProtocolTls12 = 3072;

		public const int SslProtocolTls13 = 12288;

		/// <summary>
		/// Values of Py and activeSslStartMode. OverrideProtocolVersion turns Automatic into
		/// Implicit when connecting. CompleteConnection negotiates at once for Implicit, and for
		/// Explicit it steps through sslState. None, the constructor default, skips negotiation.
		/// </summary>
		public const int SslStartAutomatic = 0;

		public const int SslStartImplicit = 1;

		public const int SslStartExplicit = 2;

		public const int SslStartNone = 3;

		/// <summary>
		/// First byte of every array EncodeAddress returns. ParseSocks5Reply switches on the same
		/// values and also accepts 4, which it handles as a 16-byte address.
		/// </summary>
		private const byte AddressTypeIPv4 = 1;

		private const byte AddressTypeDomain = 3;

		/// <summary>
		/// Values of state.M. Setters for endpoints, proxy data and listener mode accept only
		/// Disconnected or Disconnecting and throw otherwise.
		/// </summary>
		private const int StateDisconnected = 0;

		private const int StateConnecting = 1;

		private const int StateConnected = 2;

		private const int StateDisconnecting = 3;

		/// <summary>
		/// Sub-states of the SOCKS5 exchange, stored in state.x and dispatched in
		/// ProcessSocks5Response.
		/// </summary>
		private const int Socks5Idle = 0;

		private const int Socks5Method = 1;

		private const int Socks5Auth = 2;

		private const int Socks5Request = 3;

		private const int Socks5Reply = 4;

		/// <summary>
		/// Sub-states of the NTLM/Negotiate CONNECT exchange, stored in state.x by SendNtlmRequest
		/// and ProcessNtlmResponse.
		/// </summary>
		private const int NtlmIdle = 0;

		private const int NtlmStatus = 1;

		private const int NtlmHeaders = 2;

		private const int NtlmBody = 3;

		private const int NtlmFinalStatus = 4;

		private const int NtlmDone = 5;

		private const int NtlmChunk = 6;

		/// <summary>
		/// Sub-states of the Digest CONNECT exchange, stored in state.x by SendDigestRequest and
		/// ProcessDigestResponse.
		/// </summary>
		private const int DigestIdle = 0;

		private const int DigestStatus = 1;

		private const int DigestHeaders = 2;

		private const int DigestBody = 3;

		private const int DigestSendAuth = 4;

		private const int DigestFinalStatus = 5;

		private const int DigestDone = 6;

		private const int DigestChunk = 7;

		/// <summary>
		/// Values stored in base.JX by ChangeConnection. With ModeBlocking, ChangeConnection keeps
		/// calling StartSession until state.M leaves the value it had when the request started.
		/// </summary>
		private const int ModeBlocking = 1;

		private const int ModeNonBlocking = 2;

		/// <summary>
		/// Only SendTunnelRequest uses this constant. The NTLM and Digest requests write the same
		/// version text inline.
		/// </summary>
		private const string HttpVersion = "HTTP/1.0";

		/// <summary>
		/// Reply code meaning "request granted" in a SOCKS4 reply. It is also the base subtracted
		/// from the reply code to index socks4Errors.
		/// </summary>
		private const int Socks4Granted = 90;

		/// <summary>
		/// SetSslProvider compares against this name, ignoring case, to choose the built-in TLS
		/// stack. GetSslProviderName reports it whenever the internal stack is active.
		/// </summary>
		private const string InternalProvider = "Internal";

		/// <summary>
		/// Indexed directly by the SOCKS5 reply code. Entry 0 is empty because code 0 is success. A
		/// code above 8 throws on lookup, and the caller turns that into "Unassigned".
		/// </summary>
		private static string[] socks5Errors;

		/// <summary>
		/// Indexed by the SOCKS4 reply code minus 90, so codes 91 to 93 map to entries 1 to 3. Any
		/// other code throws, and the caller reports it as "&lt;not known&gt;".
		/// </summary>
		private static string[] socks4Errors;

		/// <summary>
		/// Bytes of "*". A configured accepted or trusted certificate whose K() value equals this
		/// makes VerifyRecord accept any server certificate.
		/// </summary>
		private static byte[] anyCertificateHash;

		/// <summary>
		/// Mirrors the channel's buffer limit. The SOCKS handshakes shrink that limit to exact
		/// reply sizes, and RestoreChannelSettings puts this value back afterwards.
		/// </summary>
		private int maxLineLength;
		/// <summary>
		/// Filled from a SOCKS5 BIND reply. While connected, GetLocalPort and GetLocalHost prefer
		/// these values; otherwise they ask the channel.
		/// </summary>
		protected internal int LocalPort;
		protected internal string LocalHost;
		/// <summary>
		/// Set by FireReady, cleared by ClearReady and reported by IsSslClosing.
		/// </summary>
		protected internal bool readyNotified;
		/// <summary>
		/// The ProxySession created in the constructor. Nearly every socket option getter and
		/// setter below delegates to it.
		/// </summary>
		protected IPropertyBag channel;
		protected internal string domain;
		private bool noLmResponse;
		protected internal bool UseSystemSspi;
		protected internal bool ExtendedProtection;
		protected internal int enabledSslStartMode;
		protected internal FirewallSettings Firewall;
		/// <summary>
		/// The channel's paused flag, saved by OnRemoteDisconnect before a proxy handshake. The
		/// Digest success paths restore it, together with the send buffer saved in state.g.
		/// </summary>
		private bool savedPaused;
		private DigestAuthenticator digestAuth;
		/// <summary>
		/// Collects incoming bytes. During a proxy handshake it holds the current response line;
		/// after connecting it holds the reply that ReadData is assembling.
		/// </summary>
		private ByteBuffer3 lineBuffer;
		/// <summary>
		/// Holds the tunnel status line while it is read. For NTLM/Negotiate it holds the challenge
		/// token copied from Proxy-Authenticate.
		/// </summary>
		private ByteBuffer3 responseBuffer;
		/// <summary>
		/// Counts proxy response body bytes. The handlers compare it with PP, which holds the
		/// Content-Length or the current chunk size, to decide when the body is finished.
		/// </summary>
		private int bytesReceived;
		private bool chunked;
		/// <summary>
		/// When true, ReportStatus called outside the base.v context queues the status event on
		/// base.J instead of raising it directly.
		/// </summary>
		private bool fireStatusFromMainThread;
		protected internal bool CloseStreamAfterTransfer;
		internal int SslCipherStrength;
		internal int SslSecurityFlags;
		internal int certChainFlags;
		/// <summary>
		/// The SSL session object adopted by OnSslNegotiated. The previous object is disposed when
		/// a different one arrives, and OnOpenChanged disposes the current one.
		/// </summary>
		private object sslSession;
		public string SslAlgorithmList;
		public int SslEnabledProtocols;
		public int minDhKeySize;
		private string tls12SignatureAlgorithms;
		private string tls12SupportedGroups;
		private string tls13SignatureAlgorithms;
		private string tls13SupportedGroups;
		public string SslProviderName;
		protected internal ByteSource trustedCertificate;
		protected internal ByteSource sslCertificate;
		/// <summary>
		/// Reset to 0 by ResetTimer, ResetSslState and the disconnect paths. CompleteConnection
		/// uses the values 1 and 2 to stage an explicit SSL start. OnSslNegotiated and
		/// CompleteSslRenegotiation set it to 3, which ends NegotiateSsl's wait and lets
		/// NotifyReady fire under implicit start.
		/// </summary>
		protected internal int sslState;
		protected internal int activeSslStartMode;
		private bool useDefaultCredentials;
		/// <summary>
		/// ReadData sets this to null while it waits, and OnChannelData fills it once a terminated
		/// reply or Pl bytes have arrived. Any non-null value, including the initial empty string,
		/// sends incoming data to base.Q instead.
		/// </summary>
		protected internal string pendingLine;
		private IDataSink eventSink;
		/// <summary>
		/// Passed to the registry proxy readers in DetectFirewall.
		/// </summary>
		protected internal bool raiseProxyReadErrors;
		/// <summary>
		/// Guards DeliverFixedLength against re-entry. SetRecvBufferSize called from inside a
		/// delivery therefore only updates state.Q, and the running loop picks up the new size on
		/// its next pass.
		/// </summary>
		private bool inFixedRead;
		/// <summary>
		/// Encoding used to turn the proxy's status line into text for firewall error messages.
		/// </summary>
		private string httpErrorEncoding;
		/// <summary>
		/// Holds most per-connection values that the code reads as state.M, state.x, state.U and
		/// others. ResetState reinitialises them one by one.
		/// </summary>
		private EncryptedDataPacket.zw state;

		public FirewallClient(object aa, object ac)
			: this(aa, (Socket)null, ac)
		{
		}

		/// <summary>
		/// aa supplies the event targets. ad goes to the base class and to the ProxySession. A
		/// non-null socket ac is handed to the channel, and it also seeds aqt and state.U.
		/// </summary>
		public FirewallClient(object aa, Socket ac, object ad)
			: base(ad)
		{
			// Every default set here is repeated in ResetState. A new or changed default has to be
			// written in both places, or a reset object will differ from a new one.
			state = new EncryptedDataPacket.zw();
			state.M = StateDisconnected;
			state.x = 0;
			base.JX = 0;
			state.y = true;
			state.L = SessionBase.v;
			// Default buffer limit. SetMaxLineLength pushes a new value to the channel as well.
			maxLineLength = 2048;
			state.U = 0;
			aqt = "";
			LocalPort = 0;
			LocalHost = "";
			readyNotified = false;
			aqu = "";
			channel = null;
			domain = "";
			state.p = null;
			noLmResponse = true;
			UseSystemSspi = false;
			ExtendedProtection = false;
			enabledSslStartMode = 0;
			aqv = "";
			Firewall = new FirewallSettings();
			state.o = SessionBase.v;
			savedPaused = false;
			state.g = SessionBase.v;
			digestAuth = new DigestAuthenticator();
			state.f = "";
			lineBuffer = new ByteBuffer3();
			responseBuffer = new ByteBuffer3();
			PP = 0;
			bytesReceived = 0;
			chunked = false;
			aqw = SessionBase.v;
			state.I = false;
			base.J = null;
			fireStatusFromMainThread = false;
			base.Q = null;
			CloseStreamAfterTransfer = true;
			state.d = true;
			state.k = false;
			base.E = false;
			PN = 0;
			ConnectionTimeout = 0;
			SslCipherStrength = 40;
			SslSecurityFlags = 0;
			certChainFlags = 0;
			aqx = false;
			sslSession = null;
			SslAlgorithmList = "*";
			// TLS 1.0 to 1.2 are on by default; see the SslProtocol flags.
			SslEnabledProtocols = 4032;
			minDhKeySize = 1024;
			state.t = null;
			state.b = null;
			aqy = null;
			// Default TLS 1.2 signature list in hash-signature form. Values set through
			// ApplySetting must pass ValidateTls12SignatureAlgorithms.
			tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
			tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
			aqz = "";
			base.c = "";
			state.V = false;
			tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512";
			tls13SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
			state.W = "ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
			SslProviderName = "*";
			ara = null;
			trustedCertificate = null;
			sslCertificate = null;
			sslState = 0;
			Py = SslStartNone;
			activeSslStartMode = SslStartNone;
			base.t = true;
			useDefaultCredentials = false;
			arb = false;
			state.j = false;
			arc = true;
			ard = false;
			state.A = true;
			are = null;
			pendingLine = "";
			state.H = null;
			eventSink = null;
			raiseProxyReadErrors = true;
			state.S = false;
			Pl = 0;
			state.Q = 0;
			state.R = new ByteBuffer3();
			inFixedRead = false;
			httpErrorEncoding = "UTF-8";
			// Semicolon-separated list of CA bundle files. NegotiateSsl passes it to the internal
			// TlsConnection. It can be changed through the CACertFilePaths setting.
			state.N = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
			state.e = false;
			// Event targets must be known before the ProxySession is built. Py is reassigned
			// afterwards, so it always starts at SslStartNone.
			SetHandlers(aa);
			Py = SslStartNone;
			// Runner that queues event calls for the base.v context. ReleaseConnection,
			// WaitForData and the Fire* methods use it.
			base.J = new OperationRunner(this);
			channel = new ProxySession(this, ac, ad);
			if (ac != null)
			{
				// A supplied socket seeds the remote endpoint through HashtableUtil.r and
				// HashtableUtil.j, so GetRemoteHost and GetRemotePort report it before any Connect
				// call.
				aqt = HashtableUtil.r(ac);
				state.U = HashtableUtil.j(ac);
			}
			// The platform and OS version are read through helper calls and Environment.OSVersion.
			// Only when legacyPlatform comes out false does ExtendedProtection start enabled; the
			// ExtendedProtection setting can still change it later.
			bool legacyPlatform = IConfigReader.T<OperatingSystem>(NotationPacket.Y(166, 139), 703, 705) != PlatformID.Win32NT
				|| SafeBagSequence.v<Version>(ComboSelectedItemGetter.O<OperatingSystem>(NotationPacket.Y(647, 682), '\u0092', 163), 788, 827) <= 6
				&& (SafeBagSequence.v<Version>(ComboSelectedItemGetter.O<OperatingSystem>(NotationPacket.Y(679, 650), 'Ʋ', 387), 521, 550) != 6 || Environment.OSVersion.Version.Minor <= 0);
			if (!legacyPlatform)
			{
				ExtendedProtection = true;
			}
		}

		/// <summary>
		/// Resets state data for this object.
		/// </summary>
		public virtual void ResetState()
		{
			// Restores the constructor defaults and also clears aqs, aqn and base.B. It keeps
			// channel, eventSink, are and base.J. Firewall is replaced by a fresh
			// FirewallSettings, so any configured proxy is dropped.
			state.M = StateDisconnected;
			state.x = 0;
			base.JX = 0;
			state.y = true;
			state.L = SessionBase.v;
			maxLineLength = 2048;
			aqs = false;
			state.U = 0;
			aqt = "";
			LocalPort = 0;
			LocalHost = "";
			readyNotified = false;
			aqu = "";
			domain = "";
			state.p = null;
			noLmResponse = true;
			UseSystemSspi = false;
			ExtendedProtection = false;
			enabledSslStartMode = 0;
			aqv = "";
			Firewall = new FirewallSettings();
			state.o = SessionBase.v;
			savedPaused = false;
			state.g = SessionBase.v;
			digestAuth = new DigestAuthenticator();
			state.f = "";
			lineBuffer = new ByteBuffer3();
			responseBuffer = new ByteBuffer3();
			PP = 0;
			bytesReceived = 0;
			chunked = false;
			aqw = SessionBase.v;
			state.I = false;
			fireStatusFromMainThread = false;
			base.Q = null;
			CloseStreamAfterTransfer = true;
			state.d = true;
			state.k = false;
			base.E = false;
			PN = 0;
			ConnectionTimeout = 0;
			aqn = 0;
			base.B = 0L;
			SslCipherStrength = 40;
			SslSecurityFlags = 0;
			certChainFlags = 0;
			aqx = false;
			sslSession = null;
			SslAlgorithmList = "*";
			SslEnabledProtocols = 4032;
			minDhKeySize = 1024;
			state.t = null;
			state.b = null;
			aqy = null;
			tls12SignatureAlgorithms = "sha1-rsa,sha1-dsa,sha1-ecdsa,sha224-rsa,sha224-dsa,sha224-ecdsa,sha256-rsa,sha256-dsa,sha256-ecdsa,sha384-rsa,sha384-dsa,sha384-ecdsa,sha512-rsa,sha512-dsa,sha512-ecdsa";
			tls12SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
			aqz = "";
			base.c = "";
			state.V = false;
			tls13SignatureAlgorithms = "rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512";
			tls13SupportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192";
			state.W = "ecdhe_secp256r1,ecdhe_secp384r1,ffdhe_2048,ffdhe_3072";
			SslProviderName = "*";
			ara = null;
			trustedCertificate = null;
			sslCertificate = null;
			sslState = 0;
			Py = SslStartNone;
			activeSslStartMode = SslStartNone;
			base.t = true;
			useDefaultCredentials = false;
			arb = false;
			state.j = false;
			arc = true;
			ard = false;
			state.A = true;
			pendingLine = "";
			state.H = null;
			raiseProxyReadErrors = true;
			state.S = false;
			Pl = 0;
			state.Q = 0;
			state.R = new ByteBuffer3();
			httpErrorEncoding = "UTF-8";
			state.N = "/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem";
			state.e = false;
		}

		public void Initialize(object aa)
		{
			// Applies aa to this session and, when the channel is also a SessionBase, to the
			// channel.
			i(aa);
			if (channel != null && channel is SessionBase)
			{
				((SessionBase)(object)channel).i(aa);
			}
		}

		/// <summary>
		/// Sets the object to be used to fire events in this class.
		/// </summary>
		public virtual void SetHandlers(object obj)
		{
			// One object may serve as both targets. An object implementing neither interface
			// changes nothing; use ClearHandlers to detach.
			if (obj is IDataSink)
				eventSink = (IDataSink)obj;
			if (obj is IFileSink)
				are = (IFileSink)obj;
		}

		/// <summary>
		/// Removes the object currently linked to this class for event firing.
		/// </summary>
		public virtual void ClearHandlers()
		{
			eventSink = null;
			are = null;
		}

		public override void OnOpenChanged(bool aa)
		{
			// When aa is true and aqe is not set, any open connection is dropped first and errors
			// are ignored. The channel and the SSL session are disposed whatever aa is, and the
			// base class runs last.
			if (aa && !aqe)
			{
				try
				{
					ChangeConnection(false, false);
				}
				catch (Exception)
				{
				}
			}
			if (channel != null && channel is IDisposable)
				((IDisposable)channel).Dispose();
			if (sslSession is IDisposable)
				((IDisposable)sslSession).Dispose();
			base.OnOpenChanged(aa);
		}

		public void SetSecureFlag(bool aa)
		{
			state.e = aa;
		}

		public bool GetOutputPath()
		{
			return state.e;
		}

		public void Shutdown(bool aa)
		{
			state.d = aa;
		}

		public bool IsFlagSet()
		{
			return state.d;
		}

		public void ExtractHeader(string aa)
		{
			base.c = aa;
		}

		public string IsIndenting()
		{
			return base.c;
		}

		public string GetBacklog()
		{
			// state.p is the NtlmAuthenticator that BuildNtlmToken creates on first use.
			return state.p.GetUserNameText();
		}

		/// <summary>
		/// Each branch is picked by aa.X on a setting name. When aa.t() is true the branch returns
		/// the current value as text. Otherwise it stores the value taken from aa, and the method
		/// ends by returning an empty string. Names matching no branch go to base.ApplySetting.
		/// </summary>
		protected internal override string ApplySetting(IConfigReader aa)
		{
			if (aa.X("Domain"))
			{
				if (aa.t()) return domain;
				domain = aa.b();
			}
			else if (aa.X("ShareLocalPort"))
			{
				if (aa.t()) return channel.GetKeepOpen().ToString();
				channel.SetKeepOpen(aa.u());
			}
			else if (aa.X("LocalHost"))
			{
				if (aa.t()) return GetLocalHost();
				SetLocalHost(aa.W());
			}
			else if (aa.X("LocalPort"))
			{
				if (aa.t()) return GetLocalPort().ToString();
				SetLocalPort(aa.C());
			}
			else if (aa.X("FirewallData"))
			{
				// FirewallData travels as text through the default encoding, stored as bytes in
				// state.o. SetFirewallData throws unless the session is disconnected or
				// disconnecting.
				if (aa.t()) return PemEncodingHelper.DecodeDefaultText(GetOutgoingBytes());
				SetFirewallData(PemEncodingHelper.EncodeDefault(aa.b()));
			}
			else if (aa.X("FirewallListener"))
			{
				if (aa.t()) return GetFirewallListener().ToString();
				SetFirewallListener(aa.u());
			}
			else if (aa.X("SingleLineMode"))
			{
				if (aa.t()) return GetSingleLineMode().ToString();
				SetSingleLineMode(aa.u());
			}
			else if (aa.X("TcpNoDelay"))
			{
				if (aa.t()) return GetTcpNoDelay().ToString();
				SetTcpNoDelay(aa.u());
			}
			else if (aa.X("InBufferSize"))
			{
				if (aa.t()) return GetInBufferSize().ToString();
				// InBufferSize is written through SetProgressForwarding and OutBufferSize through
				// SetDataForwarding. Both set the channel's receive and send buffer sizes.
				SetProgressForwarding(aa.C());
			}
			else if (aa.X("OutBufferSize"))
			{
				if (aa.t()) return GetOutBufferLimit().ToString();
				SetDataForwarding(aa.C());
			}
			else if (aa.X("MaxLineLength"))
			{
				if (aa.t()) return GetMaxLineLength().ToString();
				SetMaxLineLength(aa.C());
			}
			else if (aa.X("UseHTTPPolicyFileMethod"))
			{
				if (aa.t()) return GetUseHttpPolicyFile().ToString();
				SetUseHttpPolicyFile(aa.u());
			}
			else if (aa.X("hf13FireConnectionStatusFromMainThread"))
			{
				if (aa.t()) return fireStatusFromMainThread.ToString();
				fireStatusFromMainThread = aa.u();
			}
			else if (aa.X("HF12FireFromMasterThread"))
			{
				if (aa.t()) return "" + base.IsIndenting();
				SetSkipRoot(aa.u());
			}
			else if (aa.X("UseIPv6"))
			{
				if (aa.t()) return IsIpv6Enabled().ToString();
				// A trimmed value of "2" selects the numeric IP version path. Any other value is
				// read as a boolean on/off switch.
				if (XmlName.AreEqual<string, string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(aa.W(), 'ņ', 367), "2", 289, 342))
				{
					SetIpVersion(aa.C());
				}
				else
				{
					SetUseIpv6(aa.u());
				}
			}
			else if (aa.X("MaxTransferRate"))
			{
				if (aa.t()) return GetMaxTransferRate().ToString();
				SetMaxTransferRate(aa.H());
			}
			else if (aa.X("RaiseProxyReadErrors"))
			{
				if (aa.t()) return raiseProxyReadErrors.ToString();
				raiseProxyReadErrors = aa.u();
			}
			else if (aa.X("RecvBufferSize"))
			{
				// This setting is handled only when the channel is a ProxySession. Otherwise both
				// query and set return an empty string without doing anything.
				if (channel is ProxySession)
				{
					ProxySession session = (ProxySession)(object)channel;
					if (aa.t()) return "" + session.GetHeaders();
					session.FlushWrite(aa.C());
				}
			}
			else if (aa.X("IgnoreResetErrors"))
			{
				if (aa.t()) return channel.GetIsReadable().ToString();
				channel.SetIsReadable(aa.u());
			}
			else if (aa.X("MustUseThreadPool"))
			{
				if (aa.t()) return channel.GetBlocking().ToString();
				channel.SetBlocking(aa.u());
			}
			else if (aa.X("Blocking"))
			{
				if (aa.t()) return channel.IsBlocking().ToString();
				channel.SetBlocking2(aa.u());
			}
			else if (aa.X("ForceDisconnectOnSSLExpiredContext"))
			{
				// This setting is read through GetHost and written through SetOverwrite, which use
				// the channel's overflow and SSL flags.
				if (aa.t()) return GetHost().ToString();
				SetOverwrite(aa.u());
			}
			else if (aa.X("CertChainFlags"))
			{
				if (aa.t()) return certChainFlags.ToString();
				certChainFlags = aa.C();
			}
			else if (aa.X("GracefullyShutDownSSL"))
			{
				if (aa.t()) return channel.GetPendingFlag().ToString();
				channel.SetOverflow(aa.u());
			}
			else if (aa.X("SSLAlgorithmList"))
			{
				if (aa.t()) return GetSslAlgorithmList();
				SetSslAlgorithmList(aa.b());
			}
			else if (aa.X("SSLSecurityFlags"))
			{
				if (aa.t()) return GetSslSecurityFlags().ToString();
				SetSslSecurityFlags(aa.C());
			}
			else if (aa.X("CurrentNTLMUser") && aa.t())
			{
				// This branch matches only on a query. Setting CurrentNTLMUser falls through the
				// later branches to base.ApplySetting.
				return state.p == null ? "" : state.p.GetSessionKeyText();
			}
			else if (aa.X("TLS12SignatureAlgorithms"))
			{
				if (aa.t()) return tls12SignatureAlgorithms;
				// The TLS list settings pass through validators that throw code 202 on any unknown
				// entry. A null or blank value becomes an empty string.
				tls12SignatureAlgorithms = ValidateTls12SignatureAlgorithms(aa.W());
			}
			else if (aa.X("ALPNExtension"))
			{
				if (aa.t()) return aqz;
				aqz = aa.W();
			}
			else if (aa.X("AllowWeakDHKeys"))
			{
				if (aa.t()) return state.V.ToString();
				state.V = aa.u();
			}
			else if (aa.X("SSLIncludeCertChain"))
			{
				if (aa.t()) return GetSslIncludeCertChain().ToString();
				SetSslIncludeCertChain(aa.u());
			}
			else if (aa.X("SSLEnabledCipherSuites"))
			{
				// SSLEnabledCipherSuites is an alias that reads and writes the same
				// SslAlgorithmList as SSLAlgorithmList.
				if (aa.t()) return GetSslAlgorithmList();
				SetSslAlgorithmList(aa.b());
			}
			else if (aa.X("ReuseSSLSession"))
			{
				if (aa.t()) return GetReuseSslSession().ToString();
				SetReuseSslSession(aa.u());
			}
			else if (aa.X("SSLProvider"))
			{
				if (aa.t()) return "" + GetSslProviderName();
				SetSslProvider(aa.W());
			}
			else if (aa.X("SSLCipherStrength"))
			{
				if (aa.t()) return GetSslCipherStrength().ToString();
				SetSslCipherStrength(aa.C());
			}
			else if (aa.X("SSLEnabledProtocols"))
			{
				if (aa.t()) return GetSslEnabledProtocols().ToString();
				SetSslEnabledProtocols(aa.C());
			}
			else if (aa.X("SSLClientMode"))
			{
				if (aa.t()) return GetSslClientMode().ToString();
				SetSslClientMode(aa.u());
			}
			else if (aa.X("UseDefaultCredentials"))
			{
				if (aa.t()) return GetUseDefaultCredentials().ToString();
				SetUseDefaultCredentials(aa.u());
			}
			else if (aa.X("AcceptAnyServerCert"))
			{
				if (aa.t()) return GetAcceptAnyServerCert().ToString();
				SetAcceptAnyServerCert(aa.u());
			}
			else if (aa.X("SSLEnableRenegotiation"))
			{
				if (aa.t()) return GetSslEnableRenegotiation().ToString();
				SetSslEnableRenegotiation(aa.u());
			}
			else if (aa.X("ExtendedProtection"))
			{
				if (aa.t()) return ExtendedProtection.ToString();
				ExtendedProtection = aa.u();
			}
			else if (aa.X("FirewallAutoDetect"))
			{
				// Each Firewall* setting first recreates FirewallSettings if
				// SetFirewallSettings(null) cleared it, so these settings never dereference null.
				if (Firewall == null)
				{
					Firewall = new FirewallSettings();
				}
				if (aa.t()) return Firewall.GetAutoDetect().ToString();
				Firewall.SetAutoDetect(aa.u());
			}
			else if (aa.X("FirewallType"))
			{
				if (Firewall == null)
				{
					Firewall = new FirewallSettings();
				}
				if (aa.t()) return "" + Firewall.GetType();
				Firewall.SetType(aa.C());
			}
			else if (aa.X("FirewallHost"))
			{
				if (Firewall == null)
				{
					Firewall = new FirewallSettings();
				}
				if (aa.t()) return Firewall.GetHost();
				Firewall.SetHost(aa.W());
			}
			else if (aa.X("FirewallPort"))
			{
				if (Firewall == null)
				{
					Firewall = new FirewallSettings();
				}
				// The proxy port is read through GetDnTag but written with SetPort.
				if (aa.t()) return "" + Firewall.GetDnTag();
				Firewall.SetPort(aa.C());
			}
			else if (aa.X("FirewallUser"))
			{
				if (Firewall == null)
				{
					Firewall = new FirewallSettings();
				}
				if (aa.t()) return Firewall.GetUser();
				Firewall.SetUser(aa.W());
			}
			else if (aa.X("FirewallPassword"))
			{
				if (Firewall == null)
				{
					Firewall = new FirewallSettings();
				}
				if (aa.t()) return Firewall.GetPassword();
				Firewall.SetPassword(aa.W());
			}
			else if (aa.X("FirewallAuthorization"))
			{
				if (Firewall == null)
				{
					Firewall = new FirewallSettings();
				}
				if (aa.t()) return Firewall.GetAuthorization();
				Firewall.SetAuthorization(aa.W());
			}
			else if (aa.X("CloseStreamAfterTransfer"))
			{
				if (aa.t()) return CloseStreamAfterTransfer.ToString();
				CloseStreamAfterTransfer = aa.u();
			}
			else if (aa.X("UseSystemSSPI"))
			{
				if (aa.t()) return UseSystemSspi.ToString();
				UseSystemSspi = aa.u();
			}
			else if (aa.X("KerberosSPN"))
			{
				if (aa.t()) return aqv;
				aqv = aa.W();
			}
			else if (aa.X("TCPKeepAlive"))
			{
				if (aa.t()) return GetTcpKeepAlive().ToString();
				SetTcpKeepAlive(aa.u());
			}
			else if (aa.X("KeepAliveTime"))
			{
				if (aa.t()) return GetKeepAliveTime().ToString();
				SetKeepAliveTime(aa.C());
			}
			else if (aa.X("KeepAliveInterval"))
			{
				if (aa.t()) return GetKeepAliveInterval().ToString();
				SetKeepAliveInterval(aa.C());
			}
			else if (aa.X("LingerTime"))
			{
				if (aa.t()) return GetLingerTime().ToString();
				SetLingerTime(aa.C());
			}
			else if (aa.X("Linger"))
			{
				if (aa.t()) return GetLinger().ToString();
				SetLinger(aa.u());
			}
			else if (aa.X("NoLMResponseNTLMv1"))
			{
				if (aa.t()) return noLmResponse.ToString();
				noLmResponse = aa.u();
			}
			else if (aa.X("UseNTLMV2"))
			{
				if (aa.t()) return GetUseNtlmV2().ToString();
				SetUseNtlmV2(aa.u());
			}
			else if ((aa.X("KerberosLog") || aa.X("NegotiateLog")) && aa.t())
			{
				if (state.p != null)
				{
					return state.p.GetUserNameText();
				}
			}
			else if (aa.X("HTTPErrorEncoding"))
			{
				if (aa.t()) return httpErrorEncoding;
				httpErrorEncoding = aa.W();
			}
			else if (aa.X("ConnectionTimeout"))
			{
				if (aa.t()) return ConnectionTimeout.ToString();
				ConnectionTimeout = aa.C();
			}
			else if (aa.X("CACertFilePaths"))
			{
				if (aa.t()) return "" + state.N;
				state.N = aa.b();
			}
			else if (aa.X("TLS13SignatureAlgorithms"))
			{
				if (aa.t()) return tls13SignatureAlgorithms;
				tls13SignatureAlgorithms = ValidateTls13SignatureAlgorithms(aa.W());
			}
			else if (aa.X("TLS13KeyShareGroups"))
			{
				if (aa.t()) return state.W;
				// Key-share groups are validated against the TLS 1.3 group list, which includes
				// the ffdhe groups.
				state.W = ValidateSupportedGroups(aa.W(), true);
			}
			else if (aa.X("TLS13SupportedGroups"))
			{
				if (aa.t()) return tls13SupportedGroups;
				tls13SupportedGroups = ValidateSupportedGroups(aa.W(), true);
			}
			else if (aa.X("TLS12SupportedGroups"))
			{
				if (aa.t()) return tls12SupportedGroups;
				tls12SupportedGroups = ValidateSupportedGroups(aa.W(), false);
			}
			else if (aa.X("ProxyExceptionsList"))
			{
				if (aa.t()) return GetProxyExceptionsList();
				SetProxyExceptionsList(aa.b());
			}
			else
			{
				return base.ApplySetting(aa);
			}
			return "";
		}

		internal void SetSocketBlocking(bool aa)
		{
			channel.SetBlocking2(aa);
		}

		internal bool GetResponseText()
		{
			return channel.IsBlocking();
		}

		internal bool GetHost()
		{
			return channel.GetOverflow();
		}

		internal void SetOverwrite(bool aa)
		{
			channel.SetUseSslFlag(aa);
		}

		public void SetConnectionTimeout(int aa)
		{
			ConnectionTimeout = aa;
		}

		public int GetCompressionId()
		{
			return ConnectionTimeout;
		}

		public object GetConnectionTimeout()
		{
			return aqy;
		}

		public void SetSessionObject(object aa)
		{
			aqy = aa;
		}

		/// <summary>
		/// These accessors store the TLS list fields directly. Unlike the ApplySetting path, they
		/// do not validate the value.
		/// </summary>
		public string ReceiveAll()
		{
			return tls12SignatureAlgorithms;
		}

		public void GetAttributeValue(string aa)
		{
			tls12SignatureAlgorithms = aa;
		}

		public string GetPasswordString()
		{
			return tls12SupportedGroups;
		}

		public void SetInputString(string aa)
		{
			tls12SupportedGroups = aa;
		}

		public string IsConnected()
		{
			return tls13SignatureAlgorithms;
		}

		public void SetRemotePath(string aa)
		{
			tls13SignatureAlgorithms = aa;
		}

		public string GetLevel()
		{
			return state.W;
		}

		public void SendText(string aa)
		{
			state.W = aa;
		}

		public string GetBuffer()
		{
			return tls13SupportedGroups;
		}

		public void SetStoreName(string aa)
		{
			tls13SupportedGroups = aa;
		}

		public string GetSyncFlag()
		{
			return aqz;
		}

		public void WriteString(string aa)
		{
			aqz = aa;
		}

		public bool GetState()
		{
			return state.V;
		}

		public void SetAllowWeakDhKeys(bool aa)
		{
			state.V = aa;
		}

		public int GetInBufferSizeValue()
		{
			return minDhKeySize;
		}

		public void SetMinDhKeySize(int aa)
		{
			minDhKeySize = aa;
		}

		public void SetUseNtlmV2(bool aa)
		{
			state.S = aa;
		}

		public bool GetUseNtlmV2()
		{
			return state.S;
		}

		public void SetUseIpv6(bool aa)
		{
			channel.UseIPv6(aa);
		}

		public bool IsIpv6Enabled()
		{
			return channel.UseIPv6();
		}

		public int GetOutBufferSize()
		{
			return channel.IPVersion();
		}

		public void SetIpVersion(int aa)
		{
			channel.IPVersion(aa);
		}

		public void ParseReferralUrl(string aa)
		{
			httpErrorEncoding = aa;
		}

		public string GetHttpErrorEncoding()
		{
			return httpErrorEncoding;
		}

		internal void ReleaseConnection()
		{
			// When base.v is null, the queued work on base.J runs here in the current context.
			base.GetSyncFlag();
			if (base.v == null)
			{
				base.J.Run();
			}
		}

		internal override void WaitForData(int aa)
		{
			try
			{
				// After waiting, an idle deadline is checked: base.B + aqn * base.g compared with
				// ArrayCopier.P(). For example, base.B = 10000, aqn = 5 and base.g = 1000 with P()
				// = 16000 gives -1000, which drops the connection.
				base.WaitForData(aa);
				if (aqn > 0 && base.B > 0L && IsConnected2())
				{
					long time = base.B + aqn * base.g - ArrayCopier.P();
					if (time <= 0L)
					{
						ChangeConnection(false, false);
					}
				}
			}
			finally
			{
				// Only when HashtableUtil.K() returns base.v does this flush pending channel sends
				// under aqf and drain base.J.
				if ((object)HashtableUtil.K() == (object)base.v)
				{
					lock (aqf)
					{
						channel.ProcessSend();
					}
					base.J.Run();
					((SessionBase)this).IsFlagSet();
				}
			}
		}

		public bool GetCloseStreamAfterTransfer()
		{
			return CloseStreamAfterTransfer;
		}

		public void SetCloseStreamAfterTransfer(bool aa)
		{
			CloseStreamAfterTransfer = aa;
		}

		public bool GetSingleLineMode()
		{
			return aqs;
		}

		public void SetSingleLineMode(bool aa)
		{
			// Turning the mode on while state.d is set also clears state.y via
			// SetSocksEnabled(false). On a live connection the channel's paused flag follows the
			// mode at once. Otherwise RestoreChannelSettings applies aqs when the connection
			// completes.
			lock (aqf)
			{
				aqs = aa;
				if (aa && state.d)
				{
					SetSocksEnabled(false);
				}
				if (state.M == StateConnected)
				{
					channel.SetIsPaused(aa);
				}
			}
		}

		public void SetFirewallListener(bool aa)
		{
			// state.I is what SendSocks5Command reads to send a SOCKS5 BIND instead of CONNECT. It
			// can change only while state.M is Disconnected or Disconnecting.
			lock (aqf)
			{
				if (state.M == StateDisconnected || state.M == StateDisconnecting)
				{
					state.I = aa;
				}
				else
				{
					throw new OpmlException(ErrorInvalidState, "Action impossible in control's present state.");
				}
			}
		}

		public bool GetFirewallListener()
		{
			return state.I;
		}

		public void SetProxyExceptionsList(string aa)
		{
			state.f = aa;
		}

		public string GetProxyExceptionsList()
		{
			return state.f;
		}

		public string GetKerberosSpn()
		{
			return aqv;
		}

		public bool GetSslIncludeCertChain()
		{
			// GetHeaders() selects the internal stack, which keeps this flag in arc. The external
			// provider keeps it in state.j. NegotiateSsl reads the same pair.
			return ((SessionBase)this).GetHeaders() ? arc : state.j;
		}

		public void SetSslIncludeCertChain(bool aa)
		{
			if (((SessionBase)this).GetHeaders())
			{
				arc = aa;
			}
			else
			{
				state.j = aa;
			}
		}

		public void CopySslIncludeCertChain(FirewallClient aa)
		{
			// Copies both stored values, so the copy holds whichever stack is chosen later.
			state.j = aa.state.j;
			arc = aa.arc;
		}

		public bool GetReuseSslSession()
		{
			return arb;
		}

		public void SetReuseSslSession(bool aa)
		{
			arb = aa;
		}

		public void SetSslStartMode(int aa)
		{
			// Refused while connecting or connected. OnSslSettingsChanged runs only when the mode
			// actually changes.
			lock (aqf)
			{
				if (state.M == StateConnecting || state.M == StateConnected)
				{
					throw new OpmlException(ErrorWhileConnected, "Action impossible while connected.");
				}
				if (aa != Py)
				{
					Py = aa;
					OnSslSettingsChanged();
				}
			}
		}

		public int GetConnectionState()
		{
			return Py;
		}

		public bool IsSslEnabled()
		{
			return Py != SslStartNone;
		}

		public void SetSslEnabled(bool aa)
		{
			// true restores enabledSslStartMode, which defaults to SslStartAutomatic; false
			// selects SslStartNone. Asking for the current state does nothing.
			if (IsSslEnabled() != aa)
			{
				SetSslStartMode(aa ? enabledSslStartMode : SslStartNone);
			}
		}

		internal virtual void OverrideProtocolVersion()
		{
			// Automatic resolves to Implicit at connect time. CompleteConnection switches on the
			// result, not on Py.
			activeSslStartMode = Py == SslStartAutomatic ? SslStartImplicit : Py;
		}

		public bool GetSslClientMode()
		{
			return base.t;
		}

		public void SetSslClientMode(bool aa)
		{
			base.t = aa;
		}

		public bool GetSslEnableRenegotiation()
		{
			return state.A;
		}

		public void SetSslEnableRenegotiation(bool aa)
		{
			state.A = aa;
		}

		public bool GetUseDefaultCredentials()
		{
			return useDefaultCredentials;
		}

		public void SetUseDefaultCredentials(bool aa)
		{
			useDefaultCredentials = aa;
		}

		public void StartSslHandshake()
		{
			StartSslDefault();
		}

		internal void ResetSslState()
		{
			// Stops the channel's SSL handler and returns sslState to 0.
			channel.StopHandler();
			sslState = 0;
		}

		internal void StartSslDefault()
		{
			// When base.T is 0 the handshake wait uses 20. Otherwise it uses base.o.
			StartSsl(base.T != 0L ? base.o : 20);
		}

		internal void StartSsl(int aa)
		{
			lock (aqf)
			{
				// A failed handshake closes the connection, ignoring close errors, and then
				// rethrows the original exception, so the caller never keeps a half-negotiated
				// link.
				if (!IsConnected2())
				{
					throw new OpmlException(ErrorInvalidState, "StartSSL can only be invoked while the control is connected.");
				}

				try
				{
					NegotiateSsl(aa);
				}
				catch (OpmlException e)
				{
					try
					{
						ChangeConnection(false, false);
					}
					catch (OpmlException)
					{
					}
					throw e;
				}
			}
		}

		public void SetAcceptedServerCertificate(ByteSource aa)
		{
			ara = aa;
		}

		public ByteSource GetSslCertificate()
		{
			return (object)ara as ByteSource;
		}

		public ByteSource GetLocalSslCertificate()
		{
			return sslCertificate;
		}

		public void SetSslCertificate(ByteSource aa)
		{
			// A certificate without a private key is always refused. With an external provider
			// (SessionBase.s) the certificate must also have a non-zero handle from JS(). null
			// clears the certificate.
			if (aa != null)
			{
				if (!aa.ql())
				{
					throw new OpmlException(ErrorNoPrivateKey, "SSLCert must have a private key.");
				}

				if (SessionBase.s && XPathEntry.IsSameHandle(aa.JS(), IntPtr.Zero, 'ȍ', 531))
				{
					throw new OpmlException(ErrorNoX509Certificate, "SSLCert must have an X509 certificate.");
				}
			}
			sslCertificate = aa;
		}

		public void SetSslProvider(string aa)
		{
			lock (aqf)
			{
				// "Internal", in any letter case, switches to the built-in stack and leaves
				// SslProviderName unchanged. Any other value, with null becoming empty, selects an
				// external provider by that name.
				if (PemEncodingHelper.EqualsIgnoreCase(aa, InternalProvider))
				{
					SessionBase.s = false;
					return;
				}
				SessionBase.s = true;
				SslProviderName = PemEncodingHelper.NullToEmptyText(aa);
			}
		}

		public string GetSslProviderName()
		{
			// "*" stands for the platform default provider, so its name is reported instead of the
			// asterisk.
			if (((SessionBase)this).GetHeaders())
			{
				return InternalProvider;
			}
			if (XmlName.AreEqual<string, string>(SslProviderName, "*", 607, 552))
			{
				return "Microsoft Unified Security Protocol Provider";
			}
			return SslProviderName;
		}

		public void SetAcceptAnyServerCert(bool aa)
		{
			ard = aa;
		}

		public bool GetAcceptAnyServerCert()
		{
			return ard;
		}

		public virtual void OnBlockingChanged(bool aa)
		{
		}

		public virtual bool GetDefaultSslFlag()
		{
			return false;
		}

		public ByteSource GetSslClientCertificate()
		{
			return state.t;
		}

		public void SetSslCipherStrength(int aa)
		{
			SslCipherStrength = aa;
		}

		public int GetSslCipherStrength()
		{
			return SslCipherStrength;
		}

		public string GetSslAlgorithmList()
		{
			return SslAlgorithmList;
		}

		public void SetSslAlgorithmList(string aa)
		{
			SslAlgorithmList = aa;
		}

		public void SetSslEnabledProtocols(int aa)
		{
			// For example, 15360 (Tls12 + Tls13) contains the 12288 mask and turns on the base
			// SetOverwrite flag. That flag is never turned off here when TLS 1.3 is later removed.
			if ((aa & SslProtocolTls13) == SslProtocolTls13)
			{
				base.SetOverwrite(true);
			}
			SslEnabledProtocols = aa;
		}

		public int GetSslEnabledProtocols()
		{
			return SslEnabledProtocols;
		}

		public void SetSslSecurityFlags(int aa)
		{
			SslSecurityFlags = aa;
		}

		public int GetSslSecurityFlags()
		{
			return SslSecurityFlags;
		}

		public bool CanAutoDetectProxy()
		{
			// Any exception from the check means auto-detection is unavailable.
			try
			{
				return FtpSession.CheckCfAvailable(450, 465);
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void ResolveProxy(string aa, ref string ac, ref int ad)
		{
			try
			{
				// Errors are swallowed, so ac and ad keep their incoming values. DetectFirewall
				// relies on this by starting from "" and -1.
				ElGamalCipher2.ApplyMacProxy<string>(aa, ref ac, ref ad, 795, '̍');
			}
			catch (Exception)
			{
			}
		}

		public bool MapCipherSuite(string aa, ref uint ac)
		{
			// Used by ValidateCipherSuites to check suite names for the external provider.
			return ElementRule.MapCipherName<string>(aa, ref ac, 'b', 15);
		}

		public void SetSessionCache(EntryCache aa)
		{
			state.b = aa;
		}

		public virtual void AttachSocket(Socket aa)
		{
			lock (aqf)
			{
				// Stricter than the endpoint setters: a socket can be attached only when fully
				// disconnected, not while disconnecting.
				if (state.M != StateDisconnected)
				{
					throw new OpmlException(ErrorInvalidState, "Action impossible in control's present state.");
				}
				channel.ResetSocket(aa);
			}
		}

		public void Connect(string aa, int ac)
		{
			// Both endpoint setters throw unless the session is disconnected or disconnecting, so
			// a live connection must be closed first.
			SetRemoteHost(aa);
			SetRemotePort(ac);
			SetConnection(true);
		}

		public void Disconnect()
		{
			SetConnection(false);
		}

		public string ReadLine()
		{
			lock (aqf)
			{
				if (state.M != StateConnected)
				{
					throw new OpmlException(ErrorNotConnected, "Action impossible while not connected.");
				}

				// Resets sslState before the read. If aqp is set, queued work is released
				// afterwards even when the read throws.
				ResetTimer();
				try
				{
					return ReadLineText();
				}
				finally
				{
					if (aqp)
					{
						ReleaseConnection();
					}
				}
			}
		}

		internal string ReadLineText()
		{
			// Pl = 0 means the read ends when OnChannelData receives data with its end flag set,
			// not at a byte count.
			return ReadFixed(0);
		}

		internal string ReadFixed(int aa)
		{
			return ReadData(aa, null);
		}

		internal string ReadData(int aa, string ac)
		{
			// Pl = aa asks for a fixed byte count, and a non-null ac decodes the reply with that
			// encoding. pendingLine = null marks the read as outstanding. lineBuffer starts with
			// the bytes from M.i(). StartSession is then pumped until OnChannelData fills
			// pendingLine. If the connection leaves StateConnected first, aqc is thrown, or a
			// ConnectionClosed error if aqc is null.
			if (state.M != StateConnected)
			{
				throw new OpmlException(ErrorNotConnected, "Action impossible while not connected.");
			}
			Pl = aa;
			state.H = ac;
			pendingLine = null;
			lineBuffer.O();
			lineBuffer.f(((SessionBase)this).M.i());
			// This sets state.y and the channel's connected flag. OnChannelData clears them again
			// once the reply is complete.
			SetSocksEnabled(true);
			while (pendingLine == null)
			{
				if (!IsConnected2())
				{
					throw aqc == null ? new OpmlException(ErrorConnectionClosed, "Connection closed.") : aqc;
				}
				StartSession();
			}
			Pl = 0;
			state.H = null;
			return pendingLine;
		}

		public void Write(byte[] aa)
		{
			SendBytes(aa);
		}

		public void WriteLine(string aa)
		{
			// Appends CRLF and converts through M.i() before sending. Empty output is skipped by
			// SendBytes.
			SendBytes(((SessionBase)this).M.i(AtomFeed.ConcatValues<string, string>(aa, "\r\n", 401, 424)));
		}

		public virtual FirewallSettings GetFirewallSettings()
		{
			return Firewall;
		}

		public virtual void SetFirewallSettings(FirewallSettings aa)
		{
			lock (aqf)
			{
				// The settings are cloned so later changes by the caller do not affect this
				// session. If Clone throws, the instance itself is kept. The copy is marked not
				// connected. null is allowed and means direct connections.
				if (state.M == StateDisconnected || state.M == StateDisconnecting)
				{
					if (aa != null)
					{
						try
						{
							Firewall = (FirewallSettings)aa.Clone();
						}
						catch (Exception)
						{
							Firewall = aa;
						}
						Firewall.SetConnected(false);
					}
					else
					{
						Firewall = null;
					}
				}
				else
				{
					throw new OpmlException(ErrorInvalidState, "Action impossible in control's present state.");
				}
			}
		}

		public byte[] GetOutgoingBytes()
		{
			return state.o;
		}

		public void SetFirewallData(byte[] aa, int ac, int ad)
		{
			lock (aqf)
			{
				if (state.M == StateDisconnected || state.M == StateDisconnecting)
				{
					// null resets state.o to SessionBase.v. Otherwise ad bytes starting at offset
					// ac are copied, so the caller's array can be reused.
					if (aa == null)
					{
						state.o = SessionBase.v;
					}
					else
					{
						state.o = new byte[ad];
						ArrayCopier.F(aa, ac, state.o, 0, ad);
					}
				}
				else
				{
					throw new OpmlException(ErrorInvalidState, "Action impossible in control's present state.");
				}
			}
		}

		public void SetFirewallData(byte[] aa)
		{
			SetFirewallData(aa, 0, aa == null ? 0 : aa.Length);
		}

		public virtual void SetLocalHost(string value)
		{
			lock (aqf)
			{
				if (state.M == StateDisconnected || state.M == StateDisconnecting)
				{
					LocalHost = value;
					channel.LocalHost(PemEncodingHelper.NullToEmptyText(value));
				}
				else
				{
					throw new OpmlException(ErrorCannotSetLocalHost, "Cannot change the LocalHost at this time. A connection is in progress.");
				}
			}
		}

		public virtual string GetLocalHost()
		{
			lock (aqf)
			{
				// A non-empty LocalHost set by a SOCKS5 BIND wins while connected. Otherwise the
				// channel's value is used. LocalPort follows the same rule.
				return state.M == StateConnected && StringLengthHelper.LengthOf<string>(LocalHost, 879, 844) > 0 ? LocalHost : channel.LocalHost();
			}
		}

		public virtual void SetLocalPort(int port)
		{
			lock (aqf)
			{
				if (state.M == StateDisconnected || state.M == StateDisconnecting)
				{
					channel.LocalPort(port);
				}
				else
				{
					throw new OpmlException(ErrorCannotSetLocalPort, "Cannot change the LocalPort at this time. A connection is in progress.");
				}
			}
		}

		public virtual int GetLocalPort()
		{
			lock (aqf)
			{
				return state.M == StateConnected && LocalPort != 0 ? LocalPort : channel.LocalPort();
			}
		}

		public void SetRemoteHost(string aa)
		{
			lock (aqf)
			{
				if (state.M == StateDisconnected || state.M == StateDisconnecting)
				{
					// null is stored as an empty string.
					aqt = PemEncodingHelper.NullToEmptyText(aa);
				}
				else
				{
					throw new OpmlException(ErrorCannotSetRemoteHost, "Cannot change the RemoteHost at this time. A connection is in progress.");
				}
			}
		}

		public string GetRemoteHost()
		{
			return aqt;
		}

		public string GetSocketStatus()
		{
			try
			{
				// Returns the channel's remote host, which is the proxy when one is in use. Any
				// exception gives an empty string.
				if (channel != null)
				{
					return channel.RemoteHost();
				}
			}
			catch (Exception)
			{
			}
			return "";
		}

		public void SetRemotePort(int aa)
		{
			lock (aqf)
			{
				if (state.M == StateDisconnected || state.M == StateDisconnecting)
				{
					state.U = aa;
				}
				else
				{
					throw new OpmlException(ErrorCannotSetRemotePort, "Cannot change the RemotePort at this time. A connection is in progress.");
				}
			}
		}

		public int GetRemotePort()
		{
			return state.U;
		}

		internal void ResetTimer()
		{
			// Besides the base IsFlagSet call, this resets sslState to 0.
			base.IsFlagSet();
			sslState = 0;
		}

		public void SetConnection(bool aa)
		{
			// passive, later passed on as blocking, is true when base.o is positive or when
			// connecting with ConnectionTimeout set. haltTimeout marks that base.T was 0, so the
			// call must start the timer through ResetTimer and return base.T to 0 in finally,
			// releasing queued work if aqp is set.
			bool passive, haltTimeout;
			lock (aqf)
			{
				passive = base.o > 0 || aa && ConnectionTimeout > 0;
				haltTimeout = passive && base.T == 0L;
				if (aa)
				{
					if (state.M == StateConnecting)
					{
						throw new OpmlException(ErrorAlreadyConnecting, "Already connecting. If you want to reconnect, close the current connection first.");
					}
					if (state.M == StateConnected)
					{
						throw new OpmlException(ErrorAlreadyConnected, "Already connected. If you want to reconnect, close the current connection first.");
					}
					if (haltTimeout)
					{
						ResetTimer();
					}
					else
					{
						sslState = 0;
					}
				}
				try
				{
					// Disconnect requests skip the already-connected checks. ChangeConnection
					// itself handles an already disconnected session.
					ChangeConnection(aa, passive);
				}
				finally
				{
					if (haltTimeout)
					{
						base.T = 0L;
						if (aqp)
						{
							ReleaseConnection();
						}
					}
				}
			}
		}

		internal void ChangeConnection(bool aa, bool ac)
		{
			// A blocking connect with ConnectionTimeout set swaps base.o to ConnectionTimeout for
			// this call and restores it in finally. base.T is restored only if aqm is set.
			int old_timeout = base.o;
			long old_start = base.T;
			bool timeout_change = false;
			if (aa && ac && ConnectionTimeout > 0)
			{
				base.o = ConnectionTimeout;
				timeout_change = true;
				ResetTimer();
			}

			try
			{
				if (aa)
				{
					OverrideProtocolVersion();
					// Auto-detection runs only if the Firewall exists and has AutoDetect set. A
					// registry bypass for the target forces FirewallNone instead of probing.
					if (!IsConnected2() && Firewall != null && Firewall.GetAutoDetect())
					{
						if (!ProxySettings.IsBypassedByRegistry(aqt, state.U, null))
						{
							DetectFirewall();
						}
						else
						{
							Firewall.SetType(FirewallNone);
						}
					}
					// A target on the exception list disables the firewall for this connection, so
					// the channel dials the target itself rather than the proxy.
					bool is_local = ProxySettings.IsHostBypassed(GetProxyExceptionsList(), aqt, state.U, null);
					if (Firewall != null)
					{
						Firewall.SetEnabled(!is_local);
					}
					if (Firewall == null || Firewall.GetType() == FirewallNone || is_local)
					{
						channel.RemoteHost(aqt);
						channel.RemotePort(state.U);
					}
					else
					{
						channel.RemoteHost(Firewall.GetHost());
						channel.RemotePort(Firewall.GetDnTag());
					}
					// The connect state is prepared before the channel is started, so proxy
					// replies find state.x at 0 and an empty lineBuffer.
					base.c = "";
					state.M = StateConnecting;
					state.x = 0;
					lineBuffer.O();
					ReportError(null);
					channel.SetConnected(true);
				}
				else if (state.M == StateDisconnected)
				{
					// Disconnecting an already disconnected session only makes sure the channel is
					// closed.
					channel.Disconnect(false, false);
					return;
				}
				else
				{
					state.M = StateDisconnecting;
				}
				base.JX = ac ? ModeBlocking : ModeNonBlocking;
				int old_status = state.M;
				try
				{
					// The same channel call serves both connect and disconnect. If it throws,
					// state.M is forced to Disconnected before rethrowing.
					channel.Disconnect(aa, ac);
				}
				catch (OpmlException e)
				{
					state.M = StateDisconnected;
					throw e;
				}
				if (base.JX == ModeBlocking)
				{
					// In blocking mode StartSession is pumped until state.M moves off the value it
					// had, and also while aqx is set during SSL negotiation. A failure closes the
					// channel and marks the session disconnected.
					while (old_status == state.M || aqx)
					{
						try
						{
							StartSession();
						}
						catch (OpmlException e)
						{
							state.M = StateDisconnected;
							channel.Disconnect(false, false);
							throw e;
						}
					}
				}
			}
			finally
			{
				if (timeout_change)
				{
					base.o = old_timeout;
					if (aqm)
					{
						base.T = old_start;
					}
				}
			}
		}

		/// <summary>
		/// Each comma-separated entry must be hash-signature with exactly one "-", for example
		/// "sha256-rsa". "sha256" alone, or an unknown hash such as "sha3-rsa", throws code 202.
		/// The trimmed input is returned unchanged.
		/// </summary>
		private string ValidateTls12SignatureAlgorithms(string aa)
		{
			if (aa == null)
			{
				return "";
			}

			aa = nsoftware.core.CHTTPContextWrapper.TrimString<string>(aa, '\u0383', 938);
			if (StringLengthHelper.LengthOf<string>(aa, 304, 275) == 0)
			{
				return "";
			}
			string[] typAlgs = PemEncodingHelper.H(aa, ",", true, false) as string[];
			for (int i = 0; i < typAlgs.Length; i++)
			{
				string[] parts = PemEncodingHelper.H(typAlgs[i], "-", true, false) as string[];
				if (parts.Length != 2)
				{
					throw new OpmlException(202, "Invalid TLS12SignatureAlgorithms value '" + typAlgs[i] + "'.");
				}

				string hash = FileServer.ToLowerText<string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(parts[0], 'ȯ', 518), 844, '̀');
				string spec = FileServer.ToLowerText<string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(parts[1], '(', 1), 585, 'Ʌ');

				if (!(XmlName.AreEqual<string, string>(hash, "none", 935, 976) || XmlName.AreEqual<string, string>(hash, "md5", 532, 611) || XmlName.AreEqual<string, string>(hash, "sha1", 921, 1006) || XmlName.AreEqual<string, string>(hash, "sha224", 980, 931) || XmlName.AreEqual<string, string>(hash, "sha256", 450, 437) || XmlName.AreEqual<string, string>(hash, "sha384", 158, 233) || XmlName.AreEqual<string, string>(hash, "sha512", 553, 606) || XmlName.AreEqual<string, string>(hash, "all", 463, 440)) ||
					!(XmlName.AreEqual<string, string>(spec, "anonymous", 639, 520) || XmlName.AreEqual<string, string>(spec, "rsa", 637, 522) || XmlName.AreEqual<string, string>(spec, "dsa", 649, 766) || XmlName.AreEqual<string, string>(spec, "ecdsa", 522, 637) || spec.Equals("all")))
				{
					throw new OpmlException(202, "Invalid TLS12SignatureAlgorithms value '" + typAlgs[i] + "'.");
				}
			}
			return aa;
		}

		/// <summary>
		/// Each comma-separated entry is checked against the built-in TLS 1.3 signature list with
		/// MatchStrings. Any miss throws code 202.
		/// </summary>
		private string ValidateTls13SignatureAlgorithms(string aa)
		{
			if (aa == null)
			{
				return "";
			}

			aa = nsoftware.core.CHTTPContextWrapper.TrimString<string>(aa, 'ĩ', 256);
			if (StringLengthHelper.LengthOf<string>(aa, 448, 483) == 0)
			{
				return "";
			}
			string[] algs = PemEncodingHelper.H(aa, ",", true, false) as string[];
			for (int i = 0; i < algs.Length; i++)
			{
				if (!TripleDesHelper.MatchStrings<string, string>("rsa_pss_sha256,rsa_pss_sha384,rsa_pss_sha512,rsa_pkcs1_sha256,rsa_pkcs1_sha384,rsa_pkcs1_sha512,ecdsa_secp256r1_sha256,ecdsa_secp384r1_sha384,ecdsa_secp521r1_sha512", algs[i], 553, 536))
				{
					throw new OpmlException(202, MessageBuilder.Format<string, string, string>("Invalid TLS13SignatureAlgorithms value '", algs[i], "'.", 88, '9'));
				}
			}

			return aa;
		}

		/// <summary>
		/// tls13 selects the longer list that includes the ffdhe groups. TLS 1.2 accepts only the
		/// three ecdhe curves, so "ffdhe_2048" is rejected there with code 202.
		/// </summary>
		private string ValidateSupportedGroups(string aa, bool tls13)
		{
			if (aa == null)
			{
				return "";
			}

			aa = nsoftware.core.CHTTPContextWrapper.TrimString<string>(aa, 'Ŵ', 349);
			if (StringLengthHelper.LengthOf<string>(aa, 379, 344) == 0)
			{
				return "";
			}
			string[] typAlgs = PemEncodingHelper.H(aa, ",", true, false) as string[];
			string list = tls13 ? "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192" : "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
			for (int i = 0; i < typAlgs.Length; i++)
			{
				if (!TripleDesHelper.MatchStrings<string, string>(list, typAlgs[i], 443, 394))
				{
					throw new OpmlException(202, MessageBuilder.Format<string, string, string>("Invalid TLSSupportedGroups value '", typAlgs[i], "'.", 388, 'ǥ'));
				}
			}

			return aa;
		}

		private void DetectFirewall()
		{
			// If the system lookup is usable, it first asks for an HTTPS proxy for the host, which
			// gives a tunnel, and then a SOCKS proxy for host:port, which gives SOCKS5. A result
			// counts only when the host is non-empty and the port is at least 0.
			if (SessionBase.GetAlgorithm())
			{
				if (CanAutoDetectProxy())
				{
					string status = "";
					int statusCode = -1;

					ResolveProxy(AtomFeed.ConcatValues<string, string>("https://", aqt, 51, 10), ref status, ref statusCode);
					if (StringLengthHelper.LengthOf<string>(status, 642, 673) > 0 && statusCode > -1)
					{
						Firewall.SetHost(status);
						Firewall.SetPort(statusCode);
						Firewall.SetType(FirewallTunnel);
						return;
					}

					ResolveProxy(TextValue2.JoinStrings(new object[] { "socks://", aqt, ":", state.U }, 284, 'č'), ref status, ref statusCode);
					if (StringLengthHelper.LengthOf<string>(status, 847, 876) > 0 && statusCode > -1)
					{
						Firewall.SetHost(status);
						Firewall.SetPort(statusCode);
						Firewall.SetType(FirewallSocks5);
						return;
					}
				}
			}

			// Otherwise, when the registry proxy is enabled, the server list is split on ";". The
			// entry matched by "socks=" supplies a host between "=" and ":" and a port after ":".
			// The last such entry wins, and it is applied as SOCKS5.
			if (ProxySettings.IsProxyEnabledInRegistry(raiseProxyReadErrors))
			{
				LineReader2 settings = new LineReader2(ProxySettings.GetRegistryProxyServer(raiseProxyReadErrors), ";");
				string host = "";
				int port = -1;
				while (settings.O())
				{
					string setting = settings.P() as string;
					int equalsPos = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(setting, "=", 725, '˾');
					int colonPos = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(setting, ":", 492, 'Ǉ');
					if (equalsPos > -1 && colonPos > -1 && TripleDesHelper.MatchStrings<string, string>(setting, "socks=", 794, 809))
					{
						host = PemEncodingHelper.SubstringRange(setting, equalsPos + 1, colonPos);
						port = KeyStoreEntry.LookupTableIndex<string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(PemEncodingHelper.SubstringFrom(setting, colonPos + 1), 'ǯ', 454), '͝', 808);
					}
				}

				if (StringLengthHelper.LengthOf<string>(host, 740, 711) > 0 && port > -1)
				{
					Firewall.SetHost(host);
					Firewall.SetPort(port);
					Firewall.SetType(FirewallSocks5);
				}
			}
		}

		public bool GetBlockingFlag()
		{
			return base.E;
		}

		public void SetBlockingFlag(bool aa)
		{
			base.E = aa;
		}

		public bool IsDisconnected()
		{
			return state.M == StateDisconnected;
		}

		public bool IsConnecting()
		{
			return state.M == StateConnecting;
		}

		public bool IsConnected2()
		{
			return state.M == StateConnected;
		}

		public bool IsDisconnecting()
		{
			return state.M == StateDisconnecting;
		}

		public void SetSocksEnabled(bool aa)
		{
			lock (aqf)
			{
				// state.y is also saved by CompleteConnection and reapplied to the channel once
				// connected. Changing it while disconnected only records the value.
				state.y = aa;
				if (state.M == StateConnected)
				{
					channel.SetConnected(aa);
				}
			}
		}

		public bool GetSocksEnabled()
		{
			return state.y;
		}

		public void SetHttpPolicy(byte[] value)
		{
			lock (aqf)
			{
				// The bytes are copied. A live connection gets them at once, and otherwise
				// RestoreChannelSettings applies state.L at connect.
				state.L = PemEncodingHelper.CopyBytesOrEmpty(value);
				if (state.M == StateConnected)
				{
					channel.SetSendBuffer(state.L);
				}
			}
		}

		public void SetLineMode(byte[] value, int dataLen, bool async)
		{
			lock (aqf)
			{
				// state.y is turned off while the three settings change and then returned to its
				// earlier value.
				bool savedBlock = GetSocksEnabled();
				SetSocksEnabled(false);
				SetHttpPolicy(value);
				SetMaxLineLength(dataLen);
				SetSingleLineMode(async);
				SetSocksEnabled(savedBlock);
			}
		}

		public void SetHttpPolicyRange(byte[] value, int pos, int length)
		{
			SetHttpPolicy(PemEncodingHelper.CopySegment(value, pos, length));
		}

		public byte[] GetHttpPolicy()
		{
			return state.L;
		}

		public void SendFromFile(string aa)
		{
			try
			{
				// state.k with PN = 0 makes GetAvailableBytes report the bytes sent from the file.
				// A failure to open becomes an OpmlException with code SessionBase.t.
				state.k = true;
				PN = 0;
				SendStream((StreamAdapter)(Stream)new InputStreamAdapter((Stream)(StreamAdapter)new FileStreamReader(aa)), true);
			}
			catch (IOException ioe)
			{
				string msg = AtomFeed.ConcatValues<string, string>("Could not open file: ", OpmlException.GetErrorText(ioe), 423, 414);
				throw new OpmlException(SessionBase.t, msg);
			}
		}

		public void SendStream(StreamAdapter aa)
		{
			// state.k is cleared so PN is not counted for streams that did not come from
			// SendFromFile.
			state.k = false;
			SendStream(aa, CloseStreamAfterTransfer);
		}

		public virtual void SendStream(StreamAdapter aa, bool ac)
		{
			bool associated;
			try
			{
				try
				{
					// Refused when the channel is not blocking and base.IsConnected() returns 0.
					if (!channel.IsBlocking() && base.IsConnected() == 0)
					{
						throw new OpmlException(SessionBase.r, "This operation cannot be performed in a non-blocking manner.");
					}

					associated = base.o > 0 && base.T == 0L;
					if (associated)
					{
						ResetTimer();
					}

					try
					{
						// Reads use the channel's send buffer size, or 65536 if that is 0. Each
						// block is sent under aqf through SendInChunks with action 1. The stream
						// is closed afterwards only when ac is true, and close errors are ignored.
						byte[] buffer = new byte[GetOutBufferLimit() == 0 ? 65536 : GetOutBufferLimit()];
						int count;
						while ((count = aa.ReadRange(buffer, 0, buffer.Length)) > 0)
						{
							lock (aqf)
							{
								SendInChunks(buffer, 0, count, 1);
								if (state.k)
								{
									PN += count;
								}
							}
						}
					}
					finally
					{
						if (associated)
						{
							base.T = 0L;
							if (aqp)
							{
								ReleaseConnection();
							}
						}
					}
				}
				catch (IOException ioe)
				{
					string msg = AtomFeed.ConcatValues<string, string>("Cannot read from stream: ", OpmlException.GetErrorText(ioe), 503, 462);
					throw new OpmlException(305, msg);
				}
			}
			finally
			{
				try
				{
					if (ac && aa != null)
					{
						aa.Close();
					}
				}
				catch (IOException) { }
			}
		}

		public void SetStreamSink(StreamAdapter value)
		{
			base.Q = value;
		}

		protected internal virtual void OnIdleTimeout()
		{
			try
			{
				// Closes the connection and ignores OpmlException.
				ChangeConnection(false, false);
			}
			catch (OpmlException)
			{ }
		}

		public void SendRawBytes(byte[] aa)
		{
			if (aa != null && aa.Length > 0)
			{
				// null or empty input sends nothing.
				channel.SendUrgentData(aa);
			}
		}

		public void SendBytes(byte[] aa)
		{
			if (aa == null || aa.Length == 0)
			{
				return;
			}
			Send(aa, 0, aa.Length);
		}

		public virtual void Send(byte[] aa, int base_pos, int buffer_length)
		{
			// state.k is cleared so GetAvailableBytes stops reporting file progress. null or
			// zero-length data returns without checking the connection.
			state.k = false;
			if (aa == null || buffer_length == 0)
			{
				return;
			}

			lock (aqf)
			{
				if (state.M == StateConnected)
				{
					// Same timer pattern as SetConnection: if base.o is positive and base.T is 0,
					// the timer is started for this send and base.T is returned to 0 afterwards.
					bool associated = base.o > 0 && base.T == 0L;
					if (associated)
					{
						ResetTimer();
					}
					try
					{
						channel.SendChecked(aa, base_pos, buffer_length);
					}
					finally
					{
						if (associated)
						{
							base.T = 0L;
							if (aqp)
							{
								ReleaseConnection();
							}
						}
					}
				}
				else
				{
					throw new OpmlException(ErrorNotConnected, "Action impossible while not connected.");
				}
			}
		}

		internal void StoreBuffer(byte[] aa, int action, int bufSize)
		{
			SendInChunks(aa, 0, aa.Length, action, bufSize);
		}

		internal void SendInChunks(byte[] aa, int pos, int length, int action, int bufSize)
		{
			lock (aqf)
			{
				// Splits into pieces of at most bufSize and checks the connection before each one.
				// For example, 150000 bytes with 65536 go out as 65536, 65536 and 18928.
				while (length > 0)
				{
					if (state.M != StateConnected)
					{
						throw new OpmlException(ErrorNotConnected, "Action impossible while not connected.");
					}
					int actualSize = length > bufSize ? bufSize : length;
					channel.SendAsync(aa, pos, actualSize, action);
					pos += actualSize;
					length -= actualSize;
				}
			}
		}

		internal void SendInChunks(byte[] aa, int action)
		{
			SendInChunks(aa, 0, aa.Length, action, 65536);
		}

		internal void SendInChunks(byte[] aa, int pos, int length, int action)
		{
			SendInChunks(aa, pos, length, action, 65536);
		}

		public int GetAvailableBytes()
		{
			lock (aqf)
			{
				// Returns 0 when not connected. During a file send it returns PN. It returns 0
				// when base.IsConnected() is non-zero, and otherwise the channel's GetSequence().
				if (state.M != StateConnected)
				{
					return 0;
				}
				if (state.k)
				{
					return PN;
				}
				if (base.IsConnected() != 0)
				{
					return 0;
				}
				return channel.GetSequence();
			}
		}

		public virtual bool IsSslClosing()
		{
			return readyNotified;
		}

		public void SetMaxLineLength(int aa)
		{
			lock (aqf)
			{
				// The channel receives the new limit at once. RestoreChannelSettings reapplies
				// maxLineLength after a handshake.
				maxLineLength = aa;
				channel.SetBufferLimit(aa);
			}
		}

		public int GetMaxLineLength()
		{
			return maxLineLength;
		}

		public void SetRecvBufferSize(int value)
		{
			lock (aqf)
			{
				// A new size flushes what is already buffered under the new rule. Inside a
				// delivery, inFixedRead defers the flush to the loop that is already running.
				state.Q = value;
				if (!inFixedRead)
				{
					DeliverFixedLength(SessionBase.v, false);
				}
			}
		}

		public int GetRecvBufferSize()
		{
			return state.Q;
		}

		public bool GetUseHttpPolicyFile()
		{
			// These getters and setters pass straight through to the channel; the setters take aqf
			// first.
			return channel.GetUseSsl();
		}

		public void SetUseHttpPolicyFile(bool aa)
		{
			lock (aqf)
			{
				channel.SetUseSsl(aa);
			}
		}

		public void SetLinger(bool aa)
		{
			lock (aqf)
			{
				channel.LingerEnabled(aa);
			}
		}

		public bool GetLinger()
		{
			return channel.LingerEnabled();
		}

		public void SetLingerTime(int aa)
		{
			lock (aqf)
			{
				channel.LingerTime(aa);
			}
		}

		public int GetLingerTime()
		{
			return channel.LingerTime();
		}

		public void SetIgnoreResetErrors(bool aa)
		{
			lock (aqf)
			{
				channel.OutOfBandInline(aa);
			}
		}

		public bool IsRecvBufferSet()
		{
			return channel.OutOfBandInline();
		}

		public void SetTcpNoDelay(bool aa)
		{
			lock (aqf)
			{
				channel.DebugMode(aa);
			}
		}

		public bool GetTcpNoDelay()
		{
			return channel.DebugMode();
		}

		public void SetTcpKeepAlive(bool aa)
		{
			lock (aqf)
			{
				channel.KeepAlive(aa);
			}
		}

		public bool GetTcpKeepAlive()
		{
			return channel.KeepAlive();
		}

		public void SetKeepAliveTime(int aa)
		{
			lock (aqf)
			{
				channel.KeepAliveTime(aa);
			}
		}

		public int GetKeepAliveTime()
		{
			return channel.KeepAliveTime();
		}

		public void SetKeepAliveInterval(int aa)
		{
			lock (aqf)
			{
				channel.KeepAliveInterval(aa);
			}
		}

		public int GetKeepAliveInterval()
		{
			return channel.KeepAliveInterval();
		}

		public virtual void SetProgressForwarding(int aa)
		{
			lock (aqf)
			{
				channel.RecvBufferSize(aa);
			}
		}

		public int GetInBufferSize()
		{
			return channel.RecvBufferSize();
		}

		public virtual void SetDataForwarding(int aa)
		{
			lock (aqf)
			{
				channel.SendBufferSize(aa);
			}
		}

		public int GetOutBufferLimit()
		{
			return channel.SendBufferSize();
		}

		internal void SetMaxTransferRate(long aa)
		{
			lock (aqf)
			{
				channel.SetRateThreshold(aa);
			}
		}

		internal long GetMaxTransferRate()
		{
			return channel.GetRateThreshold();
		}

		public override void SetTimeout(int aa)
		{
			base.SetTimeout(aa);
			// Any positive timeout also switches the channel's SetBlocking2 on; 0 switches it off.
			channel.SetBlocking2(aa > 0);
		}

		private string GetUserAgentHeader()
		{
			// The header is added only when Firewall.GetLabel() is not rejected by IsNullOrShort;
			// otherwise the result is empty.
			string ua = Firewall.GetLabel();
			if (!PemEncodingHelper.IsNullOrShort(ua))
			{
				return MessageBuilder.Format<string, string, string>("User-Agent: ", ua, "\r\n", 974, 'ί');
			}
			return "";
		}

		private void SendTunnelRequest()
		{
			// Builds "CONNECT host:port HTTP/1.0" from aqt and state.U, adds Basic
			// Proxy-Authorization if an authorization string is set, and adds the User-Agent line.
			// Any FirewallData bytes in state.o follow, then SessionBase.apw.
			string tmp = TextValue2.JoinStrings(new object[] { "CONNECT ", aqt, ":", state.U, " " + HttpVersion + "\r\n" }, 941, 'μ');

			string encodedAuth = Firewall.GetAuthorization();
			if (StringLengthHelper.LengthOf<string>(encodedAuth, 113, 82) > 0)
			{
				tmp = ErrorCodes3.JoinStrings<string, string, string, string>(tmp, "Proxy-Authorization: Basic ", encodedAuth, "\r\n", 822, 851);
			}

			tmp = AtomFeed.ConcatValues<string, string>(tmp, GetUserAgentHeader(), 517, 572);
			SendToChannel(PemEncodingHelper.EncodeDefault(PrimaryChannel.ConvertToString<object>(tmp, 269, 'ņ')));

			if (state.o.Length > 0)
			{
				SendToChannel(state.o);
			}

			SendToChannel(SessionBase.apw);
		}

		private void ProcessTunnelResponse(byte[] aa, bool ac)
		{
			// len follows how many bytes of aa are passed on to OnDataReceived. It drops by one
			// when a trailing carriage return (13) is trimmed from the status line.
			int len = aa.Length;

			// While aqw is null the status line is being collected. Partial chunks are appended
			// until ac is true. The line is then stored in aqw without its trailing carriage
			// return.
			if (aqw == null)
			{
				if (ac)
				{
					responseBuffer.j(aa, 0, aa.Length);
					int i = responseBuffer.j();
					if (responseBuffer.fw(i - 1) == 13)
					{
						i--;
						len--;
					}
					aqw = responseBuffer.d(0, i);
				}
				else
				{
					responseBuffer.V(aa);
				}
			}
			else if (ac && (aa.Length == 0 || aa[0] == 13))
			{
				try
				{
					if (aqw[9] == 50)
					{
						OnFirewallConnected();
					}
					else
					{
						throw new OpmlException(ErrorFirewall, MessageBuilder.Format<string, string, string>("Firewall error. ", PemEncodingHelper.fh(aqw, httpErrorEncoding), ".", 525, 'ɬ'));
					}
				}
				catch (Exception)
				{
					throw new OpmlException(ErrorFirewall, MessageBuilder.Format<string, string, string>("Firewall error. ", PemEncodingHelper.fh(aqw, httpErrorEncoding), ".", 146, 'ó'));
				}
			}

			if (len == aa.Length)
			{
				OnDataReceived(aa);
			}
			else
			{
				OnDataReceived(PemEncodingHelper.CopySegment(aa, 0, len));
			}
		}

		private string GetAuthScheme()
		{
			// FirewallNegotiate, and any other type, uses "Negotiate".
			return Firewall.GetType() == FirewallNtlm ? "NTLM" : "Negotiate";
		}

		private object GetSslSessionState()
		{
			// The SSL handler's empty state is passed to the authenticator, or null when no
			// handler is running.
			return channel.GetHandler() == null ? null : channel.GetHandler().GetEmptyState();
		}

		internal string BuildNtlmToken(string aa, string ac, string ad, string ae, string ag)
		{
			byte[] authValue;
			byte[] sendValue;

			// The authenticator is created once per session with the SSPI and extended-protection
			// settings. SetSigning receives the UseNTLMV2 value and SetCredentials the SSL client
			// certificate. SetNtlmV2 receives noLmResponse on every call.
			if (state.p == null)
			{
				state.p = new NtlmAuthenticator(false, UseSystemSspi, ExtendedProtection);
				state.p.SetSigning(GetUseNtlmV2());
				state.p.SetCredentials(GetSslClientCertificate());
			}

			try
			{
				state.p.SetNtlmV2(noLmResponse);

				// The challenge ag is base64-decoded from its ASCII/Latin-1 bytes. An empty ag is
				// what SendNtlmRequest passes for the first message. A null token from the
				// authenticator gives an empty string, and any failure is rethrown as
				// OpmlException code 0.
				authValue = PemEncodingHelper.DecodeBase64Bytes(PemEncodingHelper.EncodeAsciiOrLatin1Bytes(ag));
				sendValue = state.p.GetAuthenticationToken(aa, ac, domain, ad, ae, authValue, GetSslSessionState());
				if (sendValue == null)
				{
					return "";
				}
				string encoded = PemEncodingHelper.DecodeAsciiOrLatin1(PemEncodingHelper.ToBytesOrNull(sendValue));
				return MessageBuilder.Format<string, string, string>(encoded, "\r\n", "", 243, '\u0091');
			}
			catch (Exception e)
			{
				throw new OpmlException(0, OpmlException.GetErrorText(e));
			}
		}

		internal string ProcessNtlmChallenge(string aa, int ac, bool[] ad)
		{
			byte[] authValue;
			byte[] sendValue;
			// Returns empty without an authenticator. Otherwise the base64-decoded input goes
			// through Decrypt with ac and the ad flag array.
			if (state.p == null)
			{
				return "";
			}
			try
			{
				authValue = PemEncodingHelper.DecodeBase64Bytes(PemEncodingHelper.EncodeAsciiOrLatin1Bytes(aa));
				sendValue = state.p.Decrypt(authValue, ac, ad);
				return PemEncodingHelper.DecodeAsciiOrLatin1(PemEncodingHelper.ToBytesOrNull(sendValue));
			}
			catch (Exception e)
			{
				throw new OpmlException(0, OpmlException.GetErrorText(e));
			}
		}

		internal string EncodeNtlmMessage(byte[] buffer, int size, bool recv)
		{
			// Returns empty without an authenticator. Otherwise the buffer goes through Encrypt
			// and the result is converted to text.
			if (state.p == null)
			{
				return "";
			}

			try
			{
				byte[] sendValue = state.p.Encrypt(buffer, size, recv);
				string retVal = PemEncodingHelper.DecodeAsciiOrLatin1(PemEncodingHelper.ToBytesOrNull(sendValue));
				return MessageBuilder.Format<string, string, string>(retVal, "\r\n", "", 422, 'Ǆ');
			}
			catch (Exception e)
			{
				throw new OpmlException(0, OpmlException.GetErrorText(e));
			}
		}

		internal string WrapNtlmMessage(string aa, string ac)
		{
			if (state.p == null)
			{
				return "";
			}
			// The incoming token is run through ProcessNtlmChallenge and its result ignored. The
			// cleartext is then sent after a 4-byte prefix whose first byte is 1. For "abc" the
			// buffer is [1,0,0,0,'a','b','c'].
			bool[] ignored = new bool[1];
			ProcessNtlmChallenge(aa, 0, ignored);
			byte[] cleartext = PemEncodingHelper.EncodeDefault(ac);
			byte[] ct2 = new byte[4 + cleartext.Length];
			ct2[0] = 1;
			ArrayCopier.F(cleartext, 0, ct2, 4, cleartext.Length);
			return EncodeNtlmMessage(ct2, 0, true);
		}

		protected virtual void SendToChannel(byte[] aa)
		{
			// Every handshake request goes through this overridable method.
			channel.SendAll(aa);
		}

		private void SendNtlmRequest()
		{
			// The first CONNECT carries the token built from an empty challenge, with Keep-Alive
			// so the proxy keeps the link open for the second leg. It is followed by the state.o
			// bytes, and state.x moves to NtlmStatus.
			string token = BuildNtlmToken(GetAuthScheme(), Firewall.GetUser(), Firewall.GetPassword(), GetRemoteHost(), "");

			object[] toSend = new object[] {
					"CONNECT ",
					aqt,
					":",
					state.U,
					" HTTP/1.0\r\nProxy-Authorization: ",
					GetAuthScheme(),
					" ",
					token,
					"\r\nProxy-Connection: Keep-Alive\r\n",
					GetUserAgentHeader(),
					"\r\n"
			};
			string request = TextValue2.JoinStrings(toSend, 1010, 'ϣ');

			SendToChannel(PemEncodingHelper.EncodeDefault(PrimaryChannel.ConvertToString<object>(request, 121, '2')));
			if (state.o.Length > 0)
			{
				SendToChannel(state.o);
			}
			state.x = NtlmStatus;
		}

		private void SendDigestRequest()
		{
			// The first Digest CONNECT carries no credentials. The proxy's 401/407 reply supplies
			// the challenge that ProcessDigestResponse parses.
			string request = TextValue2.JoinStrings(new object[] {
					"CONNECT ",
					aqt,
					":",
					state.U,
					" HTTP/1.0\r\nHost: ",
					aqt,
					":",
					state.U,
					"\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\n",
					GetUserAgentHeader(),
					"\r\n"
			}, 822, '̧');
			SendToChannel(PemEncodingHelper.EncodeDefault(PrimaryChannel.ConvertToString<object>(request, 655, '˄')));
			if (state.o.Length > 0)
			{
				SendToChannel(state.o);
			}
			state.x = DigestStatus;
		}

		private void ProcessDigestResponse(byte[] aa, bool ac)
		{
			string recvLine;       // Line received from the firewall
			int space1;            // Location of the first space in the line
			int space2;            // Location of the second space in the line
			string statusCode;     // Status code in the line
			string statusDescr;    // Status description in the line
			int status;
			string header;
			string value;
			string message;

			// Each call appends to lineBuffer and clears it at the end. Without the end flag, data
			// is only buffered while the channel is paused.
			lineBuffer.V(aa);

			if (!ac && channel.GetIsPaused())
			{
				return;
			}

			switch (state.x)
			{
				case DigestStatus:
					recvLine = lineBuffer.a();
					space1 = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(recvLine, " ", 686, 'ʅ');
					space2 = ArticleInfo.FindIndex<string, string>(recvLine, " ", space1 + 1, 'ĳ', 'Ń');
					statusCode = PemEncodingHelper.SubstringRange(recvLine, space1 + 1, space2);
					statusDescr = PemEncodingHelper.SubstringFrom(recvLine, space2 + 1);
					status = KeyStoreEntry.LookupTableIndex<string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(statusCode, 'Ǹ', 465), '\u008E', 251);
					// 401 and 407 lead on to the challenge headers. A status starting with '2'
					// means the proxy needs no authentication. Anything else drops the connection,
					// reports the line and throws ErrorFirewall.
					if (status != 401 && status != 407 && CryptoHelpers.GetCharAt<string>(statusCode, 0, 295, 268) != '2')
					{
						ChangeConnection(false, false);
						ReportMessage(ErrorFirewall, recvLine);
						message = TextValue2.JoinStrings(new object[] { "Firewall error while attempting digest authentication. Expected 401 or 407 but got: ", status, " ", statusDescr }, 325, 'Ŕ');
						throw new OpmlException(ErrorFirewall, message);
					}
					lineBuffer.O();

					if (CryptoHelpers.GetCharAt<string>(statusCode, 0, 293, 270) == '2')
					{
						state.x = DigestDone;
						// The paused flag and send buffer saved in OnRemoteDisconnect are restored
						// before completing.
						channel.SetIsPaused(savedPaused);
						channel.SetSendBuffer(state.g);
						OnFirewallConnected();
					}
					else
					{
						state.x = DigestHeaders;
					}
					break;
				case DigestHeaders:
					recvLine = lineBuffer.a();

					// An empty line ends the headers. Chunked bodies go to DigestChunk. Otherwise
					// the body is counted in DigestBody with the channel unpaused and its send
					// buffer set to SessionBase.v.
					if (StringLengthHelper.LengthOf<string>(recvLine, 471, 500) == 0)
					{
						// End of the headers.
						if (chunked)
						{
							state.x = DigestChunk;
							break;
						}

						state.x = DigestBody;
						channel.SetIsPaused(false);
						channel.SetSendBuffer(SessionBase.v);
					}

					header = HeaderCollection.ExtractName(recvLine);
					value = HeaderCollection.ExtractValue(recvLine);
					// Content-Length sets PP and restarts the body count. A Proxy-Authenticate
					// value matched against "digest", after lower-casing and trimming, is parsed
					// as the challenge.
					if (PemEncodingHelper.EqualsIgnoreCase(header, "Content-Length"))
					{
						PP = KeyStoreEntry.LookupTableIndex<string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(value, 'X', 113), 'Ø', 173);
						bytesReceived = 0;
						chunked = false;
					}
					else if (PemEncodingHelper.EqualsIgnoreCase(header, "Proxy-Authenticate"))
					{
						if (TripleDesHelper.MatchStrings<string, string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(FileServer.ToLowerText<string>(value, 581, 'ɉ'), '«', 130), "digest", 241, 194))
						{
							digestAuth.ParseChallenge(value);
						}
					}
					else if (PemEncodingHelper.EqualsIgnoreCase(header, "Transfer-Encoding"))
					{
						if (StringLengthHelper.LengthOf<string>(value, 808, 779) > 0 && PemEncodingHelper.EqualsIgnoreCase(value, "Chunked"))
						{
							chunked = true;
						}
					}
					break;
				case DigestChunk:
					try
					{
						// The chunk-size line is hexadecimal, so "1a" sets PP to 26. Size 0 ends
						// the body and sends the authenticated request; a parse failure throws
						// ErrorFirewall.
						PP = HexParser.V<string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(lineBuffer.a(), '\u000F', 38), NumberStyles.HexNumber, 6, 'z');
						bytesReceived = 0;
						if (PP == 0)
						{
							channel.SetIsPaused(false);
							channel.SetSendBuffer(SessionBase.v);
							state.x = DigestSendAuth;
						}
						else
						{
							state.x = DigestBody;
						}
					}
					catch (Exception e)
					{
						throw new OpmlException(ErrorFirewall, AtomFeed.ConcatValues<string, string>("Failed to parse trunked length: ", OpmlException.GetErrorText(e), 335, 374));
					}
					break;
				case DigestBody:
					// A plain body waits until the Content-Length is reached. Chunked bodies add
					// two to the count while the current chunk is still unfinished, and go back to
					// DigestChunk once it is reached. A finished plain body falls through to
					// sending credentials.
					bytesReceived += aa.Length;
					if (!chunked && bytesReceived < PP)
					{
						break;
					}
					if (chunked)
					{
						if (bytesReceived >= PP)
						{
							state.x = DigestChunk;
						}
						else
						{
							bytesReceived += 2;
						}
						break;
					}
					state.x = DigestSendAuth;
					goto case DigestSendAuth;
				case DigestSendAuth:
					// Credentials and the CONNECT target from Firewall.GetTarget() feed the Digest
					// response, which is sent in a second CONNECT to the remote host and port.
					digestAuth.SetCredentials(Firewall.GetUser(), Firewall.GetPassword());
					digestAuth.SetRequestTarget("CONNECT", Firewall.GetTarget(), SessionBase.v);
					string authorization = digestAuth.BuildAuthorizationHeader();
					message = TextValue2.JoinStrings(new object[] {
							"CONNECT ",
							GetRemoteHost(),
							":",
							GetRemotePort(),
							" HTTP/1.0\r\nContent-Length: 0\r\nProxy-Connection: Keep-Alive\r\nPragma: no-cache\r\nProxy-Authorization: ",
							authorization,
							"\r\n",
							GetUserAgentHeader(),
							"\r\n"
					}, 561, 'Ƞ');
					SendToChannel(PemEncodingHelper.EncodeDefault(message));
					state.x = DigestFinalStatus;
					break;
				case DigestFinalStatus:
					recvLine = lineBuffer.a();

					space1 = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(recvLine, " ", 112, '[');
					space2 = ArticleInfo.FindIndex<string, string>(recvLine, " ", space1 + 1, 'm', '\u001D');
					statusCode = PemEncodingHelper.SubstringRange(recvLine, space1 + 1, space2);
					statusDescr = PemEncodingHelper.SubstringFrom(recvLine, space2 + 1);

					// Any status not starting with '2' drops the connection, reports
					// responseBuffer and throws ErrorFirewall. A 2xx restores the saved channel
					// settings and completes the connection.
					if (CryptoHelpers.GetCharAt<string>(statusCode, 0, 229, 206) != '2')
					{
						ChangeConnection(false, false);
						ReportMessage(ErrorFirewall, responseBuffer.a());
						message = string.Concat("Firewall error after digest authentication. Expected a status code beginning with 2 but got: ", statusCode, " ", statusDescr);
						throw new OpmlException(ErrorFirewall, message);
					}

					lineBuffer.O();
					state.x = DigestDone;
					channel.SetIsPaused(savedPaused);
					channel.SetSendBuffer(state.g);
					OnFirewallConnected();
					break;
			}

			lineBuffer.O();
		}

		private void ProcessNtlmResponse(byte[] aa, bool ac)
		{
			lineBuffer.V(aa);

			string recvLine;       // Line received from the firewall
			int space1;            // Location of the first space in the line
			int space2;            // Location of the second space in the line
			string statusCode;     // Status code in the line
			string statusDescr;    // Status description in the line
			int status;
			string header;         // Header name received from the firewall
			string value;          // Header value received from the firewall
			string scheme;
			string message;

			// This handler works on whole lines only, so chunks without the end flag just
			// accumulate in lineBuffer.
			if (!ac)
			{
				return;
			}

			switch (state.x)
			{
				case NtlmStatus:
					recvLine = lineBuffer.a();
					space1 = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(recvLine, " ", 518, 'ȭ');
					space2 = ArticleInfo.FindIndex<string, string>(recvLine, " ", space1 + 1, 'Ȳ', 'ɂ');
					statusCode = PemEncodingHelper.SubstringRange(recvLine, space1 + 1, space2);
					statusDescr = PemEncodingHelper.SubstringFrom(recvLine, space2 + 1);
					status = KeyStoreEntry.LookupTableIndex<string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(statusCode, '˫', 706), '˨', 669);
					// Same status rule as Digest. A 2xx moves straight to NtlmDone, which waits
					// for the blank line ending the headers before completing.
					if (status != 401 && status != 407 && CryptoHelpers.GetCharAt<string>(statusCode, 0, 959, 916) != '2')
					{
						ChangeConnection(false, false);
						ReportMessage(ErrorFirewall, recvLine);
						message = TextValue2.JoinStrings(new object[] { "Firewall error while attempting NTLM authentication. Expected 401 or 407 but got: ", status, " ", statusDescr }, 557, 'ȼ');
						throw new OpmlException(ErrorFirewall, message);
					}
					lineBuffer.O();
					state.x = CryptoHelpers.GetCharAt<string>(statusCode, 0, 108, 71) == '2' ? NtlmDone : NtlmHeaders;
					return;
				case NtlmHeaders:
					recvLine = lineBuffer.a();

					header = HeaderCollection.ExtractName(recvLine);
					value = HeaderCollection.ExtractValue(recvLine);
					if (PemEncodingHelper.EqualsIgnoreCase(header, "Content-Length"))
					{
						PP = KeyStoreEntry.LookupTableIndex<string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(value, 'ˢ', 715), 'ώ', 955);
						bytesReceived = 0;
					}
					else if (PemEncodingHelper.EqualsIgnoreCase(header, "Proxy-Authenticate"))
					{
						scheme = GetAuthScheme();
						// Only the token after "NTLM " or "Negotiate " is kept, and it is appended
						// to responseBuffer for the second leg. A value no longer than the scheme
						// plus the space is ignored.
						if (StringLengthHelper.LengthOf<string>(value, 86, 117) > StringLengthHelper.LengthOf<string>(scheme, 574, 541) + 1)
						{
							responseBuffer.G(PemEncodingHelper.SubstringFrom(value, StringLengthHelper.LengthOf<string>(scheme, 114, 81) + 1));
						}
					}
					else if (PemEncodingHelper.EqualsIgnoreCase(header, "Transfer-Encoding"))
					{
						if (StringLengthHelper.LengthOf<string>(value, 64, 99) > 0 && PemEncodingHelper.EqualsIgnoreCase(value, "Chunked"))
						{
							chunked = true;
						}
					}

					// An empty completed line ends the headers. With no body (PP of 0) the handler
					// jumps straight to building the second request.
					if (ac && aa.Length == 0)
					{
						state.x = chunked ? NtlmChunk : NtlmBody;
					}

					lineBuffer.O();

					if (state.x == NtlmBody && PP == 0)
					{
						goto case NtlmBody;
					}
					return;
				case NtlmBody:
					// Each body line counts as its buffered length plus two. When the count
					// reaches PP, a chunked body reads the next size line unless PP was 0.
					// Otherwise the challenge in responseBuffer produces the second CONNECT, and
					// the counters and chunked flag are reset.
					bytesReceived += lineBuffer.j() + 2;
					lineBuffer.O();

					if (bytesReceived >= PP)
					{
						if (chunked && PP > 0)
						{
							state.x = NtlmChunk;
							return;
						}

						string token = BuildNtlmToken(GetAuthScheme(), Firewall.GetUser(), Firewall.GetPassword(), GetRemoteHost(), responseBuffer.a());
						message = TextValue2.JoinStrings(new object[] {
								"CONNECT ",
								GetRemoteHost(),
								":",
								GetRemotePort(),
								" HTTP/1.0\r\nProxy-Authorization: ",
								GetAuthScheme(),
								" ",
								token,
								"\r\nProxy-Connection: Keep-Alive\r\n",
								GetUserAgentHeader(),
								"\r\n"
						}, 891, 'ͪ');
						SendToChannel(PemEncodingHelper.EncodeDefault(message));
						chunked = false;
						PP = bytesReceived = 0;
						state.x = NtlmFinalStatus;
					}
					return;
				case NtlmChunk:
					if (lineBuffer.j() > 0)
					{
						// A non-empty line is a hexadecimal chunk size for the next NtlmBody pass.
						// Blank lines are skipped.
						PP = HexParser.V<string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(lineBuffer.a(), 'Ā', 297), NumberStyles.HexNumber, 762, 'ʆ');
						bytesReceived = 0;
						state.x = NtlmBody;
					}
					lineBuffer.O();
					return;
				case NtlmFinalStatus:
					recvLine = lineBuffer.a();
					space1 = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(recvLine, " ", 894, '͕');
					space2 = ArticleInfo.FindIndex<string, string>(recvLine, " ", space1 + 1, '˃', 'ʳ');
					statusCode = PemEncodingHelper.SubstringRange(recvLine, space1 + 1, space2);
					statusDescr = PemEncodingHelper.SubstringFrom(recvLine, space2 + 1);

					// A non-2xx final status drops the connection, reports the collected
					// responseBuffer text and throws ErrorFirewall.
					if (CryptoHelpers.GetCharAt<string>(statusCode, 0, 357, 334) != '2')
					{
						ChangeConnection(false, false);
						ReportMessage(ErrorFirewall, responseBuffer.a());
						message = string.Concat("Firewall error after NTLM authentication. Expected a status code beginning with 2 but got: ", statusCode, " ", statusDescr);
						throw new OpmlException(ErrorFirewall, message);
					}

					lineBuffer.O();
					state.x = NtlmDone;
					return;
				case NtlmDone:
					// After success, the remaining header lines land here. Only the blank line
					// that ends them reaches OnFirewallConnected.
					break;
				default:
					return;
			}

			lineBuffer.O();
			if (ac && aa.Length == 0)
			{
				OnFirewallConnected();
			}
		}

		private void SendSocks4Request()
		{
			// SOCKS4 carries only IPv4. A host name is converted with HashtableUtil.m and encoded
			// again, and any failure becomes ErrorFirewall, which SendSocks4aRequest catches.
			byte[] destAddr = EncodeAddress(aqt);

			if (destAddr[0] != AddressTypeIPv4)
			{
				try
				{
					aqt = HashtableUtil.m(aqt, IsIpv6Enabled());
					destAddr = EncodeAddress(aqt);
				}
				catch (Exception)
				{
					throw new OpmlException(ErrorFirewall, "Firewall error. Only resolved ip addresses are accepted.");
				}
			}

			byte[] user = PemEncodingHelper.EncodeDefault(Firewall.GetUser());
			// Layout: version 4, command 1, port high and low bytes, four address bytes (skipping
			// EncodeAddress's type byte), the user name, and a closing zero. A 3-byte user gives
			// 12 bytes.
			byte[] buffer = new byte[user.Length + 9];

			buffer[0] = 4;
			buffer[1] = 1;
			buffer[2] = (byte)(state.U >> 8);
			buffer[3] = (byte)(state.U & 255);
			ArrayCopier.F(destAddr, 1, buffer, 4, 4);
			ArrayCopier.F(user, 0, buffer, 8, user.Length);
			buffer[buffer.Length - 1] = 0;

			SendToChannel(buffer);
		}

		private void ProcessSocks4Response(byte[] aa, bool ac)
		{
			// Byte 1 of the 8-byte reply is the status. 90 completes the connection; for example
			// 92 maps to socks4Errors[2], and codes outside 91 to 93 read "<not known>".
			if (aa[1] == Socks4Granted)
			{
				OnFirewallConnected();
			}
			else
			{
				object description;
				try
				{
					description = TemplateFormatter.X<object, object, object>((object)aa[1], ": ", socks4Errors[aa[1] - Socks4Granted], 553, 598);
				}
				catch (Exception)
				{
					description = NumberBlock.JoinPair<object, object>((object)aa[1], ": <not known>", 503, 434);
				}
				throw new OpmlException(ErrorFirewall, "Firewall error. " + (string)description + ".");
			}
		}

		private void SendSocks4aRequest()
		{
			try
			{
				SendSocks4Request();
			}
			catch (OpmlException e)
			{
				if (e.GetCode() == ErrorFirewall)
				{
					byte[] userID = PemEncodingHelper.EncodeDefault(Firewall.GetUser());
					byte[] ipAddress = EncodeAddress(aqt);
					int addressLength = ipAddress.Length;
					byte[] buffer = new byte[8 + userID.Length + 1 + (addressLength - 2) + 1];

					buffer[0] = 4;
					buffer[1] = 1;
					buffer[2] = (byte)(state.U >> 8);
					buffer[3] = (byte)(state.U & 255);
					buffer[4] = buffer[5] = buffer[6] = 0;
					buffer[7] = 1;
					ArrayCopier.F(userID, 0, buffer, 8, userID.Length);
					buffer[8 + userID.Length] = 0;
					ArrayCopier.F(ipAddress, 2, buffer, 9 + userID.Length, addressLength - 2);
					buffer[buffer.Length - 1] = 0;

					SendToChannel(buffer);
				}
				else
				{
					throw e;
				}
			}
		}

		private void SendSocks5Greeting()
		{
			// Version 5 offering two methods: 0, no authentication, and 2, user name and password.
			byte[] buffer = new byte[4];

			buffer[0] = 5;
			buffer[1] = 2;
			buffer[2] = 0;
			buffer[3] = 2;
			SendToChannel(buffer);
		}

		private void SendSocks5Credentials()
		{
			byte[] user = PemEncodingHelper.EncodeDefault(Firewall.GetUser());
			byte[] pass = PemEncodingHelper.EncodeDefault(Firewall.GetPassword());
			// Version 1 user/password message: [1, user length, user, password length, password].
			// A 3-byte user and 4-byte password give 10 bytes. Each length is written as a single
			// byte.
			byte[] buffer = new byte[3 + user.Length + pass.Length];

			buffer[0] = 1;
			buffer[1] = (byte)user.Length;
			ArrayCopier.F(user, 0, buffer, 2, user.Length);
			buffer[2 + user.Length] = (byte)pass.Length;
			ArrayCopier.F(pass, 0, buffer, 3 + user.Length, pass.Length);
			SendToChannel(buffer);
		}

		private byte[] EncodeAddress(string aa)
		{
			// A dotted value with up to four numeric parts yields [1, a, b, c, d]. A fifth part, a
			// part that throws FormatException, or no parts at all sets i to 6 or leaves it at 1,
			// which selects the host-name form [3, length, bytes].
			LineReader2 parts = new LineReader2(aa, ".");
			byte[] destAddr = new byte[5];
			destAddr[0] = AddressTypeIPv4;

			int i = 1;
			while (parts.O())
			{
				try
				{
					if (i > 4)
					{
						i = 6;
						break;
					}
					destAddr[i++] = (byte)KeyStoreEntry.LookupTableIndex<string>(nsoftware.core.CHTTPContextWrapper.TrimString<string>(parts.P() as string, 'ͣ', 842), 'Ι', 1004);
				}
				catch (FormatException)
				{
					i = 6;
				}
			}

			if (i == 1 || i == 6)
			{
				byte domainLen = (byte)StringLengthHelper.LengthOf<string>(aa, 269, 302);
				destAddr = new byte[domainLen + 2];

				destAddr[0] = AddressTypeDomain;
				destAddr[1] = domainLen;

				ArrayCopier.F(PemEncodingHelper.EncodeDefault(aa), 0, destAddr, 2, domainLen);
			}

			return destAddr;
		}

		private void SendSocks5Command()
		{
			// aqu = null marks a CONNECT. The buffer limit of 5 receives the reply's version,
			// status, reserved, address-type and first address bytes. For BIND, the endpoints are
			// cleared so that an empty LocalHost marks the first of the two replies.
			aqu = null;
			channel.SetBufferLimit(5);
			if (state.I)
			{
				LocalHost = "";
				LocalPort = 0;
				aqt = "";
				state.U = 0;
				SendSocks5Bind();
			}
			else
			{
				SendSocks5Connect();
			}
		}

		private void SendSocks5Connect()
		{
			// Layout: version 5, command 1, reserved 0, the typed address, then the port high and
			// low bytes. For IPv4 this is 10 bytes, and port 443 becomes 1 and 187.
			byte[] destAddr = EncodeAddress(aqt);
			int len = destAddr.Length;

			byte[] buffer = new byte[len + 5];

			buffer[0] = 5;
			buffer[1] = 1;
			buffer[2] = 0;
			ArrayCopier.F(destAddr, 0, buffer, 3, len);
			buffer[3 + len] = (byte)(state.U >> 8);
			buffer[4 + len] = (byte)(state.U & 255);
			SendToChannel(buffer);
		}

		private void SendSocks5Bind()
		{
			// Same layout with command 2 and port 0, carrying the address encoded from an empty
			// string.
			byte[] destAddr = EncodeAddress("");
			int len = destAddr.Length;

			byte[] buffer = new byte[len + 5];
			buffer[0] = 5;
			buffer[1] = 2;
			buffer[2] = 0;
			ArrayCopier.F(destAddr, 0, buffer, 3, len);
			buffer[3 + len] = 0;
			buffer[4 + len] = 0;
			SendToChannel(buffer);
		}

		private void ParseSocks5Reply(byte type, byte ipLen)
		{
			int expected;
			object address;
			// ipLen is the first address byte already received. The remaining bytes to read are 3
			// address bytes plus the 2-byte port for IPv4 (5), the name plus 2 for a domain whose
			// length byte is ipLen, and 15 plus 2 for a 16-byte address (17). Other types throw
			// ErrorFirewall.
			switch (type)
			{
				case AddressTypeIPv4:
					address = NumberBlock.JoinPair<object, object>((object)(ipLen & 255), ".", 400, 469);
					expected = 5;
					break;
				case AddressTypeDomain:
					address = "";
					expected = (byte)(ipLen + 2);
					break;
				case 4:
					address = AtomFeed.ConcatValues<string, string>(PemEncodingHelper.FormatHexByte(ipLen), ":", 186, 131);
					expected = 17;
					break;
				default:
					throw new OpmlException(ErrorFirewall, MessageBuilder.Format<string, string, string>("Firewall error. ", PemEncodingHelper.TL(aqw), ".", 740, 'ʅ'));
			}

			// Only in listener mode is the partial address kept in aqu for ProcessSocks5Address to
			// complete.
			if (state.I)
			{
				aqu = (string)address;
			}

			state.x = Socks5Reply;
			channel.SetBufferLimit(expected);
		}

		private void ProcessSocks5Address(byte[] aa)
		{
			int port;
			int index;
			// In CONNECT mode no address is kept, so the reply simply completes the connection.
			if (aqu == null)
			{
				OnFirewallConnected();
				return;
			}

			try
			{
				// A trailing dot means IPv4: the last three octets follow and the port sits at
				// index 3. An empty aqu means a domain name, with the port in the last two bytes.
				// Otherwise 15 more hex bytes are joined with colons and the port sits at index
				// 15.
				if (Poly1305Mac.EndsWithText<string, string>(aqu, ".", '\u0083', '«'))
				{
					index = 3;
					aqu = TextValue2.JoinStrings(new object[] {
							aqu,
							aa[0] & 255,
							".",
							aa[1] & 255,
							".",
							aa[2] & 255
					}, 252, 'í');
				}
				else if (StringLengthHelper.LengthOf<string>(aqu, 48, 19) == 0)
				{
					index = aa.Length - 2;
					aqu = PemEncodingHelper.DecodeAsciiOrLatin1Range(aa, 0, index);
				}
				else
				{
					for (index = 0; index < 15; index++)
					{
						aqu = AtomFeed.ConcatValues<string, string>(aqu, PemEncodingHelper.FormatHexByte(aa[index]), 506, 451);
						if (index < 14)
						{
							aqu = AtomFeed.ConcatValues<string, string>(aqu, ":", 1016, 961);
						}
					}
				}

				port = (aa[index] & 255) << 8 | aa[index + 1] & 255;
			}
			catch (Exception)
			{
				throw new OpmlException(ErrorFirewall, MessageBuilder.Format<string, string, string>("Firewall error. ", PemEncodingHelper.TL(aqw), ".", 698, '˛'));
			}

			// The first BIND reply gives the proxy's listening endpoint, stored as
			// LocalHost/LocalPort, and the exchange waits in Socks5Request. The second reply names
			// the connecting peer, which becomes aqt/state.U and completes the connection.
			if (StringLengthHelper.LengthOf<string>(LocalHost, 478, 509) == 0)
			{
				LocalHost = aqu;
				LocalPort = port;
				state.x = Socks5Request;
			}
			else
			{
				aqt = aqu;
				state.U = port;
				OnFirewallConnected();
			}
			aqu = null;
		}

		private void ProcessSocks5Response(byte[] aa, bool ac)
		{
			object status;
			switch (state.x)
			{
				// aa[1] is the method the proxy chose: 2 sends credentials, 0 goes straight to the
				// command, and 255 (no acceptable method) or any other value throws.
				case Socks5Method:
					if (aa[1] == 2)
					{
						state.x = Socks5Auth;
						SendSocks5Credentials();
					}
					else if (aa[1] == 0)
					{
						state.x = Socks5Request;
						SendSocks5Command();
					}
					else if (aa[1] == 255)
					{
						state.x = Socks5Idle;
						throw new OpmlException(ErrorFirewall, "Firewall error. Authentication method not accepted by server.");
					}
					else
					{
						throw new OpmlException(ErrorFirewall, "Firewall error. Authentication method not accepted by server.");
					}
					break;
				case Socks5Auth:
					if (aa[1] == 0)
					{
						state.x = Socks5Request;
						SendSocks5Command();
					}
					else
					{
						throw new OpmlException(ErrorFirewall, MessageBuilder.Format<string, string, string>("Firewall error. User ", Firewall.GetUser(), " not accepted.", 167, 'Æ'));
					}
					break;
				case Socks5Request:
					if (aa[1] == 0)
					{
						// Success passes the address type aa[3] and first address byte aa[4] on. A
						// failure code such as 5 is reported as "Connection refused.".
						ParseSocks5Reply(aa[3], aa[4]);
					}
					else
					{
						try
						{
							status = TemplateFormatter.X<object, object, object>((object)aa[1], ": ", socks5Errors[(int)aa[1]], 768, 895);
						}
						catch (Exception)
						{
							status = NumberBlock.JoinPair<object, object>((object)aa[1], ": Unassigned", 780, 841);
						}

						throw new OpmlException(ErrorFirewall, MessageBuilder.Format<string, string, string>("Firewall error.", (string)status, ".", 421, 'Ǆ'));
					}
					break;
				case Socks5Reply:
					ProcessSocks5Address(aa);
					break;
			}
		}

		private void RestoreChannelSettings()
		{
			// Reapplies state.L, maxLineLength and aqs, which the proxy handshakes changed, before
			// the connection is announced.
			channel.SetSendBuffer(state.L);
			channel.SetBufferLimit(maxLineLength);
			channel.SetIsPaused(aqs);
		}

		internal void OnRemoteDisconnect(OpmlException e)
		{
			// With an error, the connect attempt is reported as failed. Without one, the socket is
			// up: without an active firewall the connection completes at once. Otherwise the
			// channel's paused flag and send buffer are saved, and the first proxy request is
			// sent.
			if (e != null)
			{
				ReportStatus("Remote host disconnected.", e);
				ReportError(e);
				FireConnected(e);
			}
			else
			{
				ReadTextContentChars();
				GetDisplayValue();
				try
				{
					if (Firewall == null || Firewall.GetType() == FirewallNone || !Firewall.IsEnabled())
					{
						OnFirewallConnected();
						return;
					}

					savedPaused = channel.GetIsPaused();
					state.g = channel.GetSendBuffer();
					channel.SetIsPaused(false);
					switch (Firewall.GetType())
					{
						case FirewallTunnel:
							channel.SetSendBuffer(SessionBase.R);
							responseBuffer.O();
							aqw = null;
							SendTunnelRequest();
							break;
						case FirewallDigest:
							channel.SetIsPaused(true);
							responseBuffer.O();
							aqw = null;
							digestAuth.ResetState();
							SendDigestRequest();
							break;
						case FirewallNtlm:
						case FirewallNegotiate:
							channel.SetIsPaused(true);
							responseBuffer.O();
							aqw = null;
							SendNtlmRequest();
							break;
						// Buffer limits are set to exact reply sizes: 8 bytes for a SOCKS4 reply
						// and 2 for the SOCKS5 method choice.
						case FirewallSocks4:
							channel.SetSendBuffer(SessionBase.v);
							channel.SetBufferLimit(8);
							SendSocks4Request();
							break;
						case FirewallSocks4a:
							channel.SetSendBuffer(SessionBase.v);
							channel.SetBufferLimit(8);
							SendSocks4aRequest();
							break;
						case FirewallSocks5:
							state.x = Socks5Method;
							channel.SetSendBuffer(SessionBase.v);
							channel.SetBufferLimit(2);
							SendSocks5Greeting();
							break;
					}
				}
				catch (OpmlException e2)
				{
					// A failed first request is reported and the channel closed. In blocking mode
					// state.M is set to Disconnected so ChangeConnection's wait loop ends.
					ReportError(e2);

					if (base.JX == ModeBlocking)
					{
						state.M = StateDisconnected;
					}

					try
					{
						channel.Disconnect(false, false);
					}
					catch (OpmlException)
					{
					}
				}
			}
		}

		internal void OnChannelData(byte[] aa, bool ac)
		{
			// Once aqc is set, further data is ignored.
			if (aqc != null)
			{
				return;
			}

			if (state.M == StateConnected)
			{
				// A pending ReadData collects bytes until the end flag arrives or Pl bytes are
				// buffered. It then decodes with state.H if given, clears state.y, and stops the
				// channel's SetConnected. With no read pending, the bytes are written to base.Q,
				// and write errors are only reported.
				if (pendingLine == null)
				{
					lineBuffer.V(aa);
					if (ac || (Pl > 0 && lineBuffer.j() >= Pl))
					{
						if (state.H == null)
						{
							pendingLine = lineBuffer.u();
						}
						else
						{
							pendingLine = PemEncodingHelper.fh(lineBuffer.r(), state.H);
						}

						lineBuffer.O();
						SetSocksEnabled(false);
					}
				}
				else
				{
					try
					{
						if (base.Q != null)
						{
							base.Q.Write(aa);
						}
					}
					catch (Exception e)
					{
						ReportError(e);
					}
				}
				// Every received chunk also reaches the data event: as fixed-size blocks when
				// state.Q is positive, otherwise as it came.
				if (state.Q > 0)
				{
					DeliverFixedLength(aa, ac);
				}
				else
				{
					OnReceived(aa, ac);
				}
			}
			else
			{
				try
				{
					if (Firewall == null || Firewall.GetType() == FirewallNone || !Firewall.IsEnabled())
					{
						// Without a proxy, data that arrives before the connected state is set is
						// held: the loop waits on aqf in 100-unit steps until the state becomes
						// connected, then replays the chunk. It gives up if the socket changes or
						// a disconnect starts.
						object old_socket = channel.GetSocket();
						while (old_socket == channel.GetSocket() && state.M != StateDisconnecting)
						{
							HashtableUtil.X(aqf, 100);
							if (state.M == StateConnected)
							{
								OnChannelData(aa, ac);
								break;
							}
						}
					}
					else
					{
						// The tunnel handler calls OnDataReceived itself so it can trim the status
						// line. All other proxy types pass the raw chunk first.
						if (Firewall.GetType() != FirewallTunnel)
						{
							OnDataReceived(aa);
						}

						switch (Firewall.GetType())
						{
							case FirewallTunnel:
								ProcessTunnelResponse(aa, ac);
								break;
							case FirewallDigest:
								ProcessDigestResponse(aa, ac);
								break;
							case FirewallNtlm:
							case FirewallNegotiate:
								ProcessNtlmResponse(aa, ac);
								break;
							case FirewallSocks4:
							case FirewallSocks4a:
								ProcessSocks4Response(aa, ac);
								break;
							case FirewallSocks5:
								ProcessSocks5Response(aa, ac);
								break;
						}
					}
				}
				catch (OpmlException e)
				{
					ReportError(e);

					if (base.JX == ModeBlocking)
					{
						state.M = StateDisconnected;
					}

					try
					{
						channel.Disconnect(false, false);
					}
					catch (OpmlException)
					{
					}
				}
			}
		}

		protected virtual void OnDataReceived(byte[] aa)
		{ }

		internal void OnChannelClosed(OpmlException aa)
		{
			if (aa != null)
			{
				ReportError(aa);
			}
			// A close while connecting is reported as a failed connect, using aqc or "Could not
			// establish connection.". A close in any other live state raises the disconnected
			// event.
			BW();
			sslState = 0;
			if (state.M == StateConnecting)
			{
				FireConnected(aqc == null ? new OpmlException(ErrorConnectionClosed, "Could not establish connection.") : aqc);
			}
			else if (state.M != StateDisconnected)
			{
				FireDisconnected(aqc);
			}
			if (Firewall != null)
			{
				Firewall.SetConnected(false);
			}
		}

		internal void OnChannelError(OpmlException aa)
		{
			if (state.M == StateConnected)
			{
				// Errors are forwarded only while connected.
				Y(aa);
			}
		}

		internal void NotifyReady()
		{
			// Under implicit SSL, readiness waits for sslState 3, the finished handshake, instead
			// of the TCP connection.
			bool ready = state.M == StateConnected;

			if (Py == SslStartImplicit)
			{
				ready = sslState == 3;
			}
			if (ready)
			{
				FireReady();
			}
		}

		internal void ClearReady()
		{
			readyNotified = false;
		}

		private bool NegotiateSsl(int aa)
		{
			lock (aqf)
			{
				// aqx stays true for the whole call so ChangeConnection's blocking loop keeps
				// pumping. The external provider uses SecureChannel and the internal stack uses
				// TlsConnection, each taking its own TLS lists. A cached session object of the
				// wrong type for the chosen stack is discarded.
				bool is_internal = ((SessionBase)this).GetHeaders();
				try
				{
					aqx = true;

					IStreamAdapter handler;

					if (!is_internal)
					{
						SecureChannel secure = new SecureChannel(base.t, useDefaultCredentials,
							GetSslCipherStrength(), GetSslProviderName(), GetSslSecurityFlags(),
							arb, certChainFlags, state.j);

						secure.SetHostName(aqz);

						if (aqy != null && !(aqy is SecureHandle))
						{
							aqy = null;
						}
						handler = (IStreamAdapter)(object)secure;
					}
					else
					{
						TlsConnection tls = new TlsConnection(base.t, GetSslSecurityFlags());

						tls.N(tls12SignatureAlgorithms);
						tls.SetCipherList(tls12SupportedGroups);
						tls.j(tls13SignatureAlgorithms);
						tls.b(tls13SupportedGroups);
						tls.m(state.W);
						tls.Q(aqz);
						tls.t(state.V);
						tls.V(minDhKeySize);
						tls.O(state.N);

						if (aqy != null && !(aqy is CacheEntry))
						{
							aqy = null;
						}
						handler = (IStreamAdapter)(object)tls;
					}

					// The cipher list is checked before the handler starts, so a bad name fails
					// with code 202 without touching the connection.
					ValidateCipherSuites(is_internal, SslAlgorithmList);

					handler.SetLogger(this);
					handler.SetCertificate(sslCertificate);
					handler.SetRenegotiable(GetDefaultSslFlag());
					handler.SetSessionObject(aqy);
					handler.SetSessionCache(state.b);
					handler.SetRecordLimit(SslEnabledProtocols);
					// In client mode the remote host is used as the host-name filter; in server
					// mode the local host is used.
					handler.SetHostNameFilter(base.t ? GetRemoteHost() : GetLocalHost());
					handler.SetSessionResume(arb);
					handler.SetRenegotiation(is_internal ? arc : state.j);
					handler.SetAllowedHost(SslAlgorithmList);
					handler.SetTrustPolicy(state.A);

					channel.StartHandler(handler);

					// With a positive aa the call blocks: the deadline is ArrayCopier.P() + aa *
					// 1000. WaitForData runs until OnSslNegotiated sets sslState 3 or state.M
					// changes. With aa of 0 the handshake continues asynchronously.
					if (aa > 0)
					{
						long ticks = ArrayCopier.P() + aa * 1000;
						int oldStatus = state.M;

						while (sslState != 3 && state.M == oldStatus)
						{
							WaitForData((int)(ticks - ArrayCopier.P()));
						}

						// If the connection died, the handler's own error is thrown when it has
						// one. Otherwise "Remote host disconnected during SSL negotiation." is
						// thrown.
						if (state.M == StateDisconnected)
						{
							if (!is_internal)
							{
								SessionBase secureBase = (SessionBase)(object)handler;
								if (secureBase.GetCompressionId() != null)
								{
									throw secureBase.GetCompressionId();
								}
							}
							else
							{
								TlsConnection tlsFailed = (TlsConnection)(object)handler;
								if (tlsFailed.LastError != null)
								{
									throw tlsFailed.LastError;
								}
							}
							throw new OpmlException(ErrorConnectionClosed, "Remote host disconnected during SSL negotiation.");
						}

						if (!is_internal)
						{
							base.c = ((SecureChannel)(object)handler).IsFlagSet();
						}
						else
						{
							base.c = ((TlsConnection)(object)handler).r();
						}
					}

					return true;
				}
				finally
				{
					aqx = false;
				}
			}
		}

		public void ValidateCipherSuites(bool is_internal, string suites)
		{
			// "*", after trimming and ignoring case, means no restriction. Otherwise every
			// ";"-separated name must be known: by CipherSuite.FindByName for the internal stack
			// or by MapCipherSuite for the external one. The first unknown name throws code 202.
			if (PemEncodingHelper.EqualsIgnoreCase(nsoftware.core.CHTTPContextWrapper.TrimString<string>(suites, '¹', 144), "*"))
			{
				return;
			}

			string[] list = PemEncodingHelper.V(suites, ";", true) as string[];
			for (int i = 0; i < list.Length; i++)
			{
				bool match = true;
				if (is_internal)
				{
					match = CipherSuite.FindByName(list[i]) > 0;
				}
				else
				{
					uint id = 0u;
					match = MapCipherSuite(GeneralSettings.A<string>(list[i], 'ʪ', 756), ref id);
				}

				if (!match)
				{
					throw new OpmlException(202, MessageBuilder.Format<string, string, string>("Invalid SSLEnabledCipherSuites Value: ", list[i], ".", 137, 'è'));
				}
			}
		}

		private void OnFirewallConnected()
		{
			ReadTextContentChars();

			// The firewall message is sent only when a proxy was really used. The remote-host
			// message is always sent.
			if (Firewall != null && Firewall.GetType() != FirewallNone && Firewall.IsEnabled())
			{
				ReportStatus("Firewall connection complete.", null);
			}
			ReportStatus("Remote host connection complete.", null);

			CompleteConnection();
		}

		private void CompleteConnection()
		{
			try
			{
				// The handshake wait uses ConnectionTimeout when it is set, otherwise base.o or
				// 20. Implicit mode negotiates here. Explicit mode with sslState 1 moves to 2,
				// re-enables the channel and returns to await the peer; with 2 it negotiates.
				channel.SetConnected(false);

				bool started = true;
				int timeOut = base.T != 0L ? base.o : 20;
				if (GetCompressionId() > 0)
				{
					timeOut = GetCompressionId();
				}

				switch (activeSslStartMode)
				{
					case SslStartImplicit:
						started = NegotiateSsl(timeOut);
						break;
					case SslStartExplicit:
						switch (sslState)
						{
							case 1:
								sslState = 2;
								channel.SetSendBuffer(SessionBase.apw);
								channel.SetConnected(true);
								return;
							case 2:
								started = NegotiateSsl(timeOut);
								break;
						}
						break;
				}

				// Only after the settings are restored does the connected event fire and the
				// channel get state.y. Any failure reports the error, raises a failed connect with
				// SessionBase's recorded exception and closes the channel.
				if (started)
				{
					RestoreChannelSettings();

					FireConnected(null);
					channel.SetConnected(state.y);
					HashtableUtil.K(aqf);
				}
			}
			catch (Exception e)
			{
				ReportError(e);
				FireConnected(((SessionBase)this).GetCompressionId());
				try
				{
					channel.Disconnect(false, false);
				}
				catch (OpmlException)
				{
				}
			}
		}

		internal void WaitForDispatch()
		{
			// Signals aqf, then waits in 20-unit steps until base.J is idle or aqc is set. This
			// keeps a queued event from outliving the call that raised it.
			HashtableUtil.K(aqf);
			while (aqc == null && !base.J.IsIdle())
			{
				HashtableUtil.X(aqf, 20);
			}
		}

		private void DeliverFixedLength(byte[] aa, bool ac)
		{
			// For example, with state.Q = 4 and 10 bytes buffered, two 4-byte blocks go out with
			// the end flag false and 2 bytes stay. With state.Q = 0, everything buffered is
			// delivered in one piece carrying ac.
			inFixedRead = true;
			try
			{
				if (aa != null && aa.Length > 0)
				{
					state.R.K(aa);
				}
				while (state.R.j() >= state.Q && state.R.j() > 0)
				{
					if (state.Q > 0)
					{
						byte[] read = state.R.d(0, state.Q);
						state.R = state.R.i(0, state.Q);
						OnReceived(read, false);
					}
					else
					{
						aa = state.R.r();
						state.R.O();
						OnReceived(aa, ac);
					}
				}
			}
			finally
			{
				inFixedRead = false;
			}
		}

		/// <summary>
		/// Disconnects and closes the object.
		/// </summary>
		public override void CloseSession()
		{
			// Closes the connection, ignoring OpmlException, and then closes the object, all under
			// aqf.
			lock (aqf)
			{
				try
				{
					ChangeConnection(false, false);
				}
				catch (OpmlException)
				{
				}

				Close();
			}
		}

		internal void QueueLines(string aa)
		{
			SetLinesFromText(aa);
		}

		public virtual void OnSslSettingsChanged()
		{ }

		public virtual void SetLinesFromText(string aa)
		{
			// Outside the base.v context the text is queued on base.J and the call waits for it to
			// be dispatched. Otherwise it goes to the IFileSink target, if any.
			if (base.v != null && (object)HashtableUtil.K() != (object)base.v)
			{
				base.J.QueueMessage(aa);
				WaitForDispatch();
			}
			else if (are != null)
			{
				are.SetLinesFromText(aa);
			}
		}

		internal void VerifyServerCertificate(byte[] aa, string ac, string ad, string ae, bool[] ag)
		{
			VerifyRecord(aa, ac, ad, ae, ag);
		}

		public virtual void VerifyRecord(byte[] aa, string ac, string ad, string ae, bool[] ag)
		{
			// Same cross-context queuing as SetLinesFromText. ag[0] is the accept flag and may
			// arrive already set.
			if (base.v != null && (object)HashtableUtil.K() != (object)base.v)
			{
				base.J.QueueSend(aa, ac, ad, ae, ag);
				WaitForDispatch();
			}
			else
			{
				ByteSource validCert = GetSslCertificate();
				ByteSource incomingCertificate = new ByteSource(aa);

				// AcceptAnyServerCert accepts outright. Otherwise the accepted certificate (ara)
				// and then the trusted certificate are compared. A K() value equal to "*" accepts
				// any certificate, and an empty one is skipped.
				if (ard)
				{
					ag[0] = true;
				}
				else if (validCert != null)
				{
					byte[] validHash = validCert.K();
					if (!ag[0] && validHash.Length > 0)
					{
						if (PemEncodingHelper.BytesEqual(validHash, anyCertificateHash))
						{
							ag[0] = true;
						}
						else
						{
							ag[0] = PemEncodingHelper.SameCertificate(validHash, incomingCertificate.K());
						}
					}
				}

				if (!ag[0] && trustedCertificate != null)
				{
					byte[] certHash = trustedCertificate.K();
					if (certHash.Length > 0)
					{
						if (PemEncodingHelper.BytesEqual(certHash, anyCertificateHash))
						{
							ag[0] = true;
						}
						else
						{
							ag[0] = PemEncodingHelper.SameCertificate(certHash, incomingCertificate.K());
						}
					}
				}

				// The incoming certificate is kept, and GetSslClientCertificate returns it. The
				// IFileSink target runs last and can still change ag[0].
				state.t = incomingCertificate;
				if (are != null)
				{
					are.VerifyRecord(aa, ac, ad, ae, ag);
				}
			}
		}

		internal void OnSslNegotiated(OpmlException aa)
		{
			if (base.v != null && (object)HashtableUtil.K() != (object)base.v)
			{
				base.J.QueueRelease(aa);
				WaitForDispatch();
			}
			else
			{
				// On success the handler's session object is adopted, and the old sslSession is
				// disposed if it differs. On failure the error is reported and the connection
				// dropped. Either way sslState becomes 3, which ends NegotiateSsl's wait.
				if (aa == null)
				{
					ReportStatus("SSL handshake complete.", aqc);
					if (channel.GetHandler() != null)
					{
						object actual = channel.GetHandler().GetSessionObject();
						if (actual != null && !HeaderField.AreObjectsEqual<object, object>(actual, aqy, 56, 115))
						{
							if (sslSession is IDisposable)
							{
								((IDisposable)sslSession).Dispose();
							}
							sslSession = actual;
						}
						aqy = actual;
					}
				}
				else
				{
					ReportError(aa);
					ReportStatus("SSL connection broken.", aqc);
					try
					{
						ChangeConnection(false, false);
					}
					catch (OpmlException)
					{
					}
				}
				if (state.M == StateConnected || aa != null)
				{
					FireConnected(aa);
				}
				sslState = 3;
			}
		}

		internal void ClearSslState()
		{
			sslState = 0;
		}

		internal void OnSslRenegotiated(OpmlException aa, object ac, object ad)
		{
			// Queued like the other events when called outside the base.v context.
			if (base.v != null && (object)HashtableUtil.K() != (object)base.v)
			{
				base.J.QueueRequest(aa, ac, ad);
				WaitForDispatch();
			}
			else
			{
				if (aa != null)
				{
					ReportError(aa);
					ReportStatus("SSL connection broken.", aqc);
				}
				else
				{
					ReportStatus("SSL handshake complete.", aqc);
				}
				CompleteSslRenegotiation(aa, ac, ad, false);
			}
		}

		internal void OnSslRenegotiatedDirect(OpmlException aa, object ac, object ad)
		{
			// Same as OnSslRenegotiated, but always runs in the current context without queuing.
			if (aa != null)
			{
				ReportError(aa);
				ReportStatus("SSL connection broken.", aqc);
			}
			else
			{
				ReportStatus("SSL handshake complete.", aqc);
			}
			CompleteSslRenegotiation(aa, ac, ad, true);
		}

		internal void CompleteSslRenegotiation(OpmlException aa, object ac, object ad, bool verifyFlag)
		{
			// With no recorded error (aqc null) the channel is flagged as having data and OnWrite
			// is called; otherwise the connection is dropped, ignoring errors.
			if (aqc == null)
			{
				channel.SetHasData(true);
				channel.OnWrite();
			}
			else
			{
				try
				{
					ChangeConnection(false, false);
				}
				catch (OpmlException)
				{ }
			}

			if (aqc == null)
			{
				channel.SetHasData(true);
				channel.OnWrite();
			}
			else
			{
				try
				{
					ChangeConnection(false, false);
				}
				catch (OpmlException)
				{ }
			}

			// The connected event fires only while connected or to report an error. sslState 3
			// marks the handshake as finished.
			if (state.M == StateConnected || aa != null)
			{
				FireConnected(aa);
			}

			sslState = 3;
		}

		private void FireReady()
		{
			// readyNotified records the notification; OnConnectionClosed then raises the sink's
			// OnComplete event.
			readyNotified = true;
			OnConnectionClosed();
		}

		public void ReportStatus(string aa, OpmlException ac)
		{
			// Status events normally run in the calling context. Only with
			// fireStatusFromMainThread are they queued, and otherwise the error code and text come
			// from ac or default to 0 and "OK".
			if (fireStatusFromMainThread && base.v != null && (object)HashtableUtil.K() != (object)base.v)
			{
				base.J.QueueNamedSend(aa, ac);
				WaitForDispatch();
			}
			else if (ac == null)
			{
				OnMessageEvent(aa, 0, "OK", "");
			}
			else
			{
				OnMessageEvent(aa, ac.r(), ac.C(), "");
			}
		}

		public void FireConnected(OpmlException aa)
		{
			// Outside the base.v context the call is queued. Otherwise state.M becomes Connected
			// on success or Disconnected on error, the Firewall's connected flag is updated, and
			// OnConnected fires. A successful proxy connection also fires FireReady.
			if (base.v != null && (object)HashtableUtil.K() != (object)base.v)
			{
				base.J.QueueSuspend(aa);
				WaitForDispatch();
			}
			else
			{
				state.M = aa == null ? StateConnected : StateDisconnected;
				if (Firewall != null)
				{
					Firewall.SetConnected(state.M == StateConnected);
				}
				if (aa != null)
				{
					OnConnected(aa.r(), aa.C());
					return;
				}
				OnConnected(0, "OK");

				if (Firewall != null && Firewall.GetType() != FirewallNone && Firewall.IsEnabled())
				{
					FireReady();
				}
			}
		}

		public void FireDisconnected(OpmlException aa)
		{
			// Resets sslState and state.M, clears the Firewall's connected flag, and reports the
			// status before raising OnDisconnected.
			if (base.v != null && (object)HashtableUtil.K() != (object)base.v)
			{
				base.J.QueueResume(aa);
				WaitForDispatch();
			}
			else
			{
				sslState = 0;
				state.M = StateDisconnected;

				if (Firewall != null)
				{
					Firewall.SetConnected(false);
				}
				ReportStatus("Remote host disconnected.", aa);
				if (aa != null)
				{
					OnDisconnected(aa.r(), aa.C());
					return;
				}
				OnDisconnected(0, "OK");
			}
		}

		/// <summary>
		/// Each event hook forwards to the matching eventSink method when one is attached; with no
		/// sink the event is dropped.
		/// </summary>
		public virtual void OnConnected(int errorCode, string description)
		{
			if (eventSink != null)
			{
				eventSink.OnProgress(errorCode, description);
			}
		}

		public virtual void OnMessageEvent(string direction, int count, string text, string eol)
		{
			if (eventSink != null)
			{
				eventSink.OnDebugInfo(direction, count, text);
			}
		}

		public virtual void OnReceived(byte[] textB, bool eol)
		{
			if (eventSink != null)
			{
				eventSink.ReceiveData(textB, eol);
			}
		}

		public virtual void OnCode(int errorcode, byte[] textb)
		{
		}

		public override void ReportMessage(int errorCode, string description)
		{
			if (eventSink != null)
			{
				eventSink.OnErrorCode(errorCode, description);
			}
		}

		public virtual void OnConnectionClosed()
		{
			if (eventSink != null)
			{
				eventSink.OnComplete();
			}
		}

		public virtual void OnDisconnected(int errorCode, string description)
		{
			if (eventSink != null)
			{
				eventSink.OnWarning(errorCode, description);
			}
		}

		static FirewallClient()
		{
			// SOCKS5 reply texts indexed by code, and SOCKS4 texts indexed by code minus 90.
			// anyCertificateHash, the bytes of "*", serves as the wildcard certificate value in
			// VerifyRecord.
			socks5Errors = new string[9]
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

			socks4Errors = new string[4]
			{
				"",
				"Request rejected or failed.",
				"Request rejected because SOCKS server cannot connect to identd on the client.",
				"Request rejected because the client program and identd report different user-ids."
			};

			anyCertificateHash = PemEncodingHelper.EncodeDefault("*");
		}
	}
}
