/*
 * Runs the client side of an SSH connection on top of SshSession: connecting, key exchange,
 * host-key checks, user authentication, channel requests and automatic reconnection. Connect(true)
 * calls OnConnected, which drives the handshake and then AuthenticateUser. While KexState is not
 * complete, incoming packets pass through HandleUserAuthMessage to HandleKexMessage, which calls
 * HandleDhGroupReply and HandleDhReply and advances KexState. Settings arrive as key/value pairs
 * in ApplyConfigProperty, and several of them are kept in the shared options section.
 * WaitForMilliseconds, HandleRetry and TryConnectOnce share retryCount, nextRetryTime and
 * reconnectEnabled to re-establish a lost connection.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal class SshClientSession : SshSession
	{

		/// <summary>
		/// Error codes 1030 to 1038 are carried in thrown OpmlExceptions and error events. For
		/// example, a rejected or changed server host key raises KexDhGroupFailed, a failed
		/// exchange-hash signature check raises HostKeyVerifyFailed, and stopping after
		/// MaxRetryCount raises ReconnectStopped.
		/// </summary>
		public const int KexDhGroupFailed = 1030;

		public const int HostKeyVerifyFailed = 1031;

		public const int ChannelOpenFailed = 1032;

		public const int ChannelRequestFailed = 1033;

		public const int KexGroupFailed = 1034;

		public const int UserAuthFailed = 1035;

		public const int ConnectFailed = 1036;

		public const int ReconnectStopped = 1037;

		public const int KexEcdhFailed = 1038;

		/// <summary>
		/// These are values for sessionMode. AuthenticateUser compares sessionMode with 6 for
		/// custom authentication and with 5 for GSS-API with MIC. Its attempted array uses index 2
		/// for password, 3 for public key, 4 for keyboard-interactive and 5 for GSS-API.
		/// </summary>
		public const int AuthModeNone = 0;

		public const int AuthModeMultiFactor = 1;

		public const int DhGroupSetting = 2;

		public const int AuthModePublicKey = 3;

		public const int AuthModeKeyboardInteractive = 4;

		public const int AuthModeGssapiWithMic = 5;

		public const int AuthModeCustom = 6;

		public const int AuthModeGssapiKeyExchange = 7;

		public const int KexDhGroup = 0;

		public const int KexGroupExchange = 1;

		public const int KexPreferredBits = 2;

		public const int RetryCountDefault = 0;

		public const int RetryIntervalDefault = 5;

		/// <summary>
		/// These are values for autoReconnect. SendTerminalRequest checks for 2 so that
		/// reconnection stays armed even when the first connect fails. WaitForMilliseconds retries
		/// only while the value is above 0.
		/// </summary>
		public const int ReconnectDisabled = 0;

		public const int ReconnectAfterConnect = 1;

		public const int ReconnectAlways = 2;

		public const int StateInactive = 0;

		public const int StateActive = 1;

		/// <summary>
		/// This is the default for the SSHPubKeyAuthSigAlgorithms setting. SelectSignatureAlgorithm
		/// walks the comma list in order and returns the first name that fits the client key type.
		/// </summary>
		private const string DefaultSigAlgorithms = "ssh-rsa,ssh-dss,ecdsa-sha2-nistp256,ecdsa-sha2-nistp384,ecdsa-sha2-nistp521";

		/// <summary>
		/// This is the key the server is expected to present. When it is set, HandleDhReply
		/// replaces the acceptAnyServerKey starting value with an equality check against it.
		/// </summary>
		private Certificate trustedHostKey;

		private bool acceptAnyServerKey;

		/// <summary>
		/// Holds comma-separated fingerprints from SSHAcceptServerHostKeyFingerPrint. A
		/// case-insensitive match with any one of them accepts the host key.
		/// </summary>
		private string acceptedFingerprints;

		private int sessionMode;

		private bool allowRejectedSignature;

		private int autoReconnect;

		private int retryInterval;

		private string sigAlgorithms;

		private int preferredDhGroupBits;

		private string userName;

		private string password;

		/// <summary>
		/// Holds the host key from the first key exchange of a connection. OnConnected clears it,
		/// so the next HandleDhReply treats the key as new. A later re-exchange must present a key
		/// equal to this one.
		/// </summary>
		private Certificate serverHostKey;

		private string passwordPrompt;

		/// <summary>
		/// When true, the first userauth request names the "none" method. Otherwise that request
		/// carries an empty method name followed by a false flag.
		/// </summary>
		private bool useNone;

		/// <summary>
		/// When true, a method is marked as tried after one use. A partial-success reply then moves
		/// AuthenticateUser on to a different method instead of the same one.
		/// </summary>
		private bool doNotRepeatAuthMethods;

		private string kerberosRealm;

		private int gssapiMechanisms;

		private int maxRetryCount;

		/// <summary>
		/// HandleRetry makes no attempt while ArrayCopier2.x() is below this value. After each
		/// attempt it is set to ArrayCopier2.x() plus retryInterval times 1000.
		/// </summary>
		private long nextRetryTime;

		/// <summary>
		/// Counts consecutive failed reconnect attempts. A successful connect resets it to 0, and
		/// HandleRetry compares it with maxRetryCount.
		/// </summary>
		private int retryCount;

		/// <summary>
		/// Gates automatic reconnection. A successful Connect(true) sets it, and so does
		/// SendTerminalRequest with autoReconnect 2. A disconnect through Connect(false), a
		/// cancelled attempt, an interrupted attempt or reaching maxRetryCount clears it.
		/// </summary>
		private bool reconnectEnabled;

		private bool authenticated;

		/// <summary>
		/// clientEvents receives log, prompt and host-key callbacks. channelEvents receives error,
		/// status, close, signing and per-channel callbacks.
		/// </summary>
		private IGroupBase clientEvents;

		private IGroupWriter channelEvents;

		internal string serverVersion;

		internal bool verbose;

		/// <summary>
		/// This section holds several unrelated settings. Content is the fingerprint hash name,
		/// Header is the CA key from SSHAcceptServerCAKey, and Footer is the SignedSSHCert text.
		/// IsPrivate is the Kerberos delegation flag. IsEncrypted is raised while HandleRetry runs,
		/// so a wait nested inside the retry does not start a second retry.
		/// </summary>
		private DsaKeyData.PemSection options;

		/// <summary>
		/// The base gets no socket here. The owner may implement either callback interface, both,
		/// or neither.
		/// </summary>
		public SshClientSession(object owner, object eventSink) : base(owner, (Socket)null, eventSink)
		{
			// options must exist before InitializeDefaults, which writes its Header, Footer,
			// IsPrivate and IsEncrypted. Content is set only here, so ResetState keeps the
			// fingerprint hash setting.
			options = new DsaKeyData.PemSection();
			options.Content = "";
			if (owner is IGroupWriter)
			{
				channelEvents = (IGroupWriter)owner;
			}
			if (owner is IGroupBase)
			{
				clientEvents = (IGroupBase)owner;
			}

			InitializeDefaults();
		}

		/// <summary>
		/// Restores the connection, authentication and reconnect settings to their starting values.
		/// The constructor and ResetState both call it, so a reset session behaves like a new one,
		/// except for options.Content.
		/// </summary>
		private void InitializeDefaults()
		{
			trustedHostKey = null;
			acceptAnyServerKey = false;
			acceptedFingerprints = "";
			options.Header = "";
			options.Footer = "";
			userName = "";
			password = "";
			serverHostKey = null;
			passwordPrompt = "";
			sessionMode = 2;
			useNone = true;
			doNotRepeatAuthMethods = true;
			kerberosRealm = null;
			options.IsPrivate = true;
			allowRejectedSignature = false;
			gssapiMechanisms = 0;
			autoReconnect = 0;
			maxRetryCount = 0;
			retryInterval = 5;
			nextRetryTime = 0L;
			retryCount = 0;
			reconnectEnabled = false;
			options.IsEncrypted = false;
			sigAlgorithms = DefaultSigAlgorithms;
			SetRemoteVersion("SSH-2.0-IP*Works! SSH Client 2016");
			// The preferred group size starts at DefaultBufferSize, which is also the minimum that
			// SendDhGroupInit sends. By default the two numbers in that request are therefore
			// equal.
			this.preferredDhGroupBits = SshSession.DefaultBufferSize;
			authenticated = false;
		}

		/// <summary>
		/// Each reference is replaced only when the new sink implements that interface; otherwise
		/// the previous reference stays.
		/// </summary>
		public override void AssignCallbacks(object eventSink)
		{
			if (eventSink is IGroupWriter)
			{
				channelEvents = (IGroupWriter)eventSink;
			}
			if (eventSink is IGroupBase)
			{
				clientEvents = (IGroupBase)eventSink;
			}
			base.AssignCallbacks(eventSink);
		}

		/// <summary>
		/// Both callback references are dropped before the base runs. From then on, every event
		/// override here sees null and forwards nothing.
		/// </summary>
		public override void GetRecordFile()
		{
			channelEvents = null;
			clientEvents = null;
			base.GetRecordFile();
		}

		public bool IsAuthenticated()
		{
			return this.authenticated;
		}

		public int GetAutoReconnect()
		{
			return this.autoReconnect;
		}

		public int GetMaxRetryCount()
		{
			return this.maxRetryCount;
		}

		public int GetRetryInterval()
		{
			return this.retryInterval;
		}

		public Certificate GetHostKey()
		{
			return this.trustedHostKey;
		}

		/// <summary>
		/// Returns acceptAnyServerKey, the flag behind the AcceptAnyServerCert and
		/// SSHAcceptAnyServerHostKey settings. The useNone field is separate and is read through
		/// the UseNone setting.
		/// </summary>
		public bool GetUseNone()
		{
			return this.acceptAnyServerKey;
		}

		public string GetUserName()
		{
			return this.userName;
		}

		public string GetPassword()
		{
			return this.password;
		}

		public int GetSessionMode()
		{
			return this.sessionMode;
		}

		public int GetGssapiMechanisms()
		{
			return this.gssapiMechanisms;
		}

		public string GetServerHostKeyAlgo()
		{
			return this.options.Header;
		}

		public void SetAutoReconnect(int value)
		{
			this.autoReconnect = value;
		}

		public void SetMaxRetryCount(int value)
		{
			this.maxRetryCount = value;
		}

		public void SetRetryInterval(int value)
		{
			this.retryInterval = value;
		}

		public void SetHostKey(Certificate value)
		{
			this.trustedHostKey = value;
		}

		public void SetUseNone(bool value)
		{
			this.acceptAnyServerKey = value;
		}

		public void SetUserName(string value)
		{
			this.userName = value;
		}

		public void SetPassword(string value)
		{
			this.password = value;
		}

		public void SetSessionMode(int value)
		{
			this.sessionMode = value;
		}

		/// <summary>
		/// Stores into gssapiMechanisms. The GSSAPIMechanisms setting calls this, and
		/// AuthenticateUser turns the value into OIDs through BuildGssMechanismOids.
		/// </summary>
		public void SetMaxRetryCountValue(int value)
		{
			this.gssapiMechanisms = value;
		}

		public void SetServerCaKey(string caKey)
		{
			options.Header = caKey;
			string[] algorithms = base.HandleRetry();
			EntryList ordered = new EntryList();
			if (!PemEncodingHelper.IsNullOrZeroLength(caKey))
			{
				ordered.Add("ssh-rsa-cert-v01@openssh.com");
			}
			for (int i = 0; i < algorithms.Length; i++)
			{
				if (!PemEncodingHelper.EqualsIgnoreCase(algorithms[i], "ssh-rsa-cert-v01@openssh.com"))
				{
					ordered.Add(algorithms[i]);
				}
			}
			algorithms = new string[ordered.GetCount()];
			for (int i = 0; i < ordered.GetCount(); i++)
			{
				algorithms[i] = (string)ordered.PeekItem(i);
			}
			this.SetPublicKeyAlgorithmArray(algorithms);
		}

		public void SetFingerprintHashAlgorithm(string value)
		{
			this.options.Content = value;
		}

		public string GetFingerprintHashAlgorithm()
		{
			// When no name is set, this falls back to SHA256 if SessionBase.Sha256Available is
			// true, else to MD5. HandleDhReply uses the result for the fingerprint it matches and
			// reports.
			if (PemEncodingHelper.IsNullOrZeroLength(options.Content))
			{
				return SessionBase.Sha256Available ? "SHA256" : "MD5";
			}
			return options.Content;
		}

		public override void ResetState()
		{
			// The base state is cleared first, then this class's settings, so the defaults here
			// are the final values.
			base.ResetState();
			InitializeDefaults();
		}

		protected internal virtual void OnReconnected()
		{
		}

		protected internal virtual void OnReconnectFailed(int code, string message, int attempt, int remaining)
		{
		}

		/// <summary>
		/// Makes one reconnect attempt. It does nothing when already connected, lets
		/// OnReconnectAttempt cancel, and otherwise runs a full Connect(true) under SyncRoot.
		/// Failures are rethrown to HandleRetry.
		/// </summary>
		protected internal virtual void TryConnectOnce()
		{
			if (IsConnected())
			{
				return;
			}

			bool[] cancel = new bool[1];
			// Example: maxRetryCount 3 and retryCount 0 give remaining 2 for attempt 1. A
			// maxRetryCount of 0 or less means no limit and passes -1.
			int remaining = GetMaxRetryCount() <= 0 ? -1 : GetMaxRetryCount() - retryCount - 1;
			// The base class's GetAutoReconnect and IsAuthenticated results fill the host and port
			// parameters. A handler sets cancel[0] to true to stop reconnecting altogether.
			OnReconnectAttempt(base.GetAutoReconnect(), base.IsAuthenticated(), retryCount + 1, remaining, GetMaxRetryCount(), GetRetryInterval(), 0, 0, cancel);
			if (cancel[0])
			{
				reconnectEnabled = false;
				return;
			}

			lock (SyncRoot)
			{
				try
				{
					Connect(true);
					if (IsConnected())
					{
						// Only a connect that leaves the session connected clears the failure
						// count and raises OnReconnected.
						retryCount = 0;
						OnReconnected();
					}
				}
				catch (Exception ex)
				{
					// The error and failure events fire only if the attempt left the session
					// unconnected. Either way the wrapped exception goes on to HandleRetry, which
					// counts it.
					if (!IsConnected())
					{
						OnErrorReported(OpmlException.GetErrorCode(ex), OpmlException.GetErrorText(ex));
						OnReconnectFailed(OpmlException.GetErrorCode(ex), OpmlException.GetErrorText(ex), retryCount + 1, remaining);
					}
					throw new OpmlException(ex);
				}
			}
		}

		/// <summary>
		/// Runs at most one reconnect attempt per retryInterval, counting failures and disarming
		/// reconnection once maxRetryCount is reached. Example with maxRetryCount 2: the first
		/// failure sets retryCount to 1. The second sets it to 2, clears reconnectEnabled and
		/// reports ReconnectStopped. After that, the guard below skips all further attempts.
		/// </summary>
		protected internal virtual void HandleRetry()
		{
			// IsEncrypted is raised at the start of an attempt. Returning here keeps a wait inside
			// that attempt from re-entering the retry.
			if (options.IsEncrypted)
			{
				return;
			}
			if (GetMaxRetryCount() > 0 && retryCount >= GetMaxRetryCount())
			{
				return;
			}
			if (ArrayCopier2.x() < nextRetryTime)
			{
				return;
			}

			try
			{
				try
				{
					options.IsEncrypted = true;
					TryConnectOnce();
					retryCount = 0;
				}
				catch (Exception ex)
				{
					retryCount++;
					// An interrupted attempt is not counted as a failure. Instead it stops
					// reconnection and clears the count.
					if (ex is OpmlException && ((OpmlException)ex).GetCode() == SessionBase.InterruptedErrorCode)
					{
						reconnectEnabled = false;
						retryCount = 0;
					}
				}
			}
			finally
			{
				// This runs after success as well as failure, so the limit check and the
				// rescheduling happen on every attempt.
				if (reconnectEnabled && GetMaxRetryCount() > 0 && retryCount >= GetMaxRetryCount())
				{
					reconnectEnabled = false;
					if (!IsConnected())
					{
						OnErrorReported(ReconnectStopped, "Reconnection attempts stopped. MaxRetryCount reached.");
					}
				}
				// The next attempt waits for the interval whether this one succeeded or failed.
				// Lowering IsEncrypted afterwards allows retries again.
				nextRetryTime = ArrayCopier2.x() + retryInterval * 1000;
				options.IsEncrypted = false;
			}
		}

		/// <summary>
		/// Waits through the base and catches any error from it. While reconnection is armed, the
		/// error is reported and a retry runs in its place; otherwise the error is rethrown
		/// wrapped.
		/// </summary>
		internal override void WaitForMilliseconds(int timeout)
		{
			Exception error = null;
			try
			{
				base.WaitForMilliseconds(timeout);
			}
			catch (Exception ex)
			{
				error = ex;
			}

			// HandleRetry also runs on waits that ended without error. On a connected session it
			// only resets retryCount and schedules the next check, because TryConnectOnce returns
			// at once.
			if (!options.IsEncrypted && reconnectEnabled && GetAutoReconnect() > 0)
			{
				if (error != null)
				{
					OnErrorReported(OpmlException.GetErrorCode(error), OpmlException.GetErrorText(error));
					CloseForReconnect();
				}
				lock (SyncRoot)
				{
					HandleRetry();
				}
			}
			else if (error != null)
			{
				throw new OpmlException(error);
			}
		}

		/// <summary>
		/// Each known key follows one pattern. A key given without a value returns the current
		/// setting as text, and a key with a value stores it and returns "". Booleans read back as
		/// "True" or "False" through string concatenation. Keys not matched here go to the base
		/// class.
		/// </summary>
		protected internal override string ApplyConfigProperty(IConfigReader setting)
		{
			if (setting.MatchesKey("UseNone"))
			{
				if (setting.IsFlagOnly())
				{
					return "" + useNone;
				}
				useNone = setting.ParseBool();
			}
			else if (setting.MatchesKey("AcceptAnyServerCert") || setting.MatchesKey("SSHAcceptAnyServerHostKey"))
			{
				if (setting.IsFlagOnly())
				{
					return "" + GetUseNone();
				}
				SetUseNone(setting.ParseBool());
			}
			else if (setting.MatchesKey("SSHAcceptServerHostKeyFingerPrint"))
			{
				if (setting.IsFlagOnly())
				{
					return acceptedFingerprints;
				}
				acceptedFingerprints = setting.GetValue();
			}
			else if (setting.MatchesKey("SSHAcceptServerCAKey"))
			{
				if (setting.IsFlagOnly())
				{
					return GetServerHostKeyAlgo();
				}
				SetServerCaKey(setting.GetValue());
			}
			else if (setting.MatchesKey("DoNotRepeatAuthMethods"))
			{
				if (setting.IsFlagOnly())
				{
					return "" + doNotRepeatAuthMethods;
				}
				doNotRepeatAuthMethods = setting.ParseBool();
			}
			else if (setting.MatchesKey("ClientSSHVersion") || setting.MatchesKey("ClientSSHVersionString"))
			{
				if (setting.IsFlagOnly())
				{
					return GetRemoteVersion();
				}
				SetRemoteVersion(setting.GetValue());
			}
			else if (setting.MatchesKey("KerberosRealm"))
			{
				if (setting.IsFlagOnly())
				{
					return kerberosRealm;
				}
				kerberosRealm = setting.GetText();
			}
			else if (setting.MatchesKey("KerberosDelegation"))
			{
				if (setting.IsFlagOnly())
				{
					return "" + options.IsPrivate;
				}
				options.IsPrivate = setting.ParseBool();
			}
			else if (setting.MatchesKey("GSSAPIMechanisms"))
			{
				if (setting.IsFlagOnly())
				{
					return "" + GetGssapiMechanisms();
				}
				SetMaxRetryCountValue(setting.ParseInt());
			}
			else if (setting.MatchesKey("KerberosCacheCredentials"))
			{
				if (setting.IsFlagOnly())
				{
					return "" + KerberosClient.ReadOption();
				}
				KerberosClient.ApplyOption(setting.ParseBool());
			}
			else if (setting.MatchesKey("KerberosCacheExpiration"))
			{
				if (setting.IsFlagOnly())
				{
					return "" + KerberosClient.ReadCount();
				}
				KerberosClient.ApplyLimit(setting.ParseInt());
			}
			else if (setting.MatchesKey("KerberosReleaseCachedCredentials"))
			{
				// This key acts whether or not a value is given and always returns "".
				KerberosClient.RaiseAlert();
			}
			else if (setting.MatchesKey("PreferredDHGroupBits"))
			{
				if (setting.IsFlagOnly())
				{
					return "" + this.preferredDhGroupBits;
				}
				// The value is normalized before it is stored, so reading it back can give a
				// different number than was set.
				this.preferredDhGroupBits = SshAlgorithms.NormalizeDhGroupBits(setting.ParseInt());
			}
			else if (setting.MatchesKey("AllowRejectedSignature"))
			{
				if (setting.IsFlagOnly())
				{
					return "" + allowRejectedSignature;
				}
				allowRejectedSignature = setting.ParseBool();
			}
			else if (setting.MatchesKey("UpdateTerminalSize") && !setting.IsFlagOnly())
			{
				// The value has the form "channelId,width,height,pixels". For example,
				// "3,120,40,false" sets channel 3 to 120 by 40 character cells. A different part
				// count is ignored. A query without a value fails the test above and continues
				// down the chain to the base class.
				string[] parts = PemEncodingHelper.SplitDefault(setting.GetValue(), ",");
				if (parts.Length == 4)
				{
					UpdateTerminalSize(GetChannel(parts[0]), (int)PemEncodingHelper.ParseLong(parts[1]), (int)PemEncodingHelper.ParseLong(parts[2]), CompareStrings(parts[3], "true") == 0);
				}
			}
			else if (setting.MatchesKey("SignedSSHCert"))
			{
				if (setting.IsFlagOnly())
				{
					return "" + options.Footer;
				}
				options.Footer = setting.GetValue();
			}
			else if (setting.MatchesKey("SSHPubKeyAuthSigAlgorithms"))
			{
				if (setting.IsFlagOnly())
				{
					return "" + sigAlgorithms;
				}
				sigAlgorithms = setting.GetText();
			}
			else if (setting.MatchesKey("PasswordPrompt"))
			{
				if (setting.IsFlagOnly())
				{
					return passwordPrompt;
				}
				passwordPrompt = setting.GetValue();
			}
			else if (setting.MatchesKey("AutoReconnect"))
			{
				if (setting.IsFlagOnly())
				{
					return "" + autoReconnect;
				}
				autoReconnect = setting.ParseInt();
			}
			else if (setting.MatchesKey("MaxRetryCount"))
			{
				if (setting.IsFlagOnly())
				{
					return "" + maxRetryCount;
				}
				maxRetryCount = setting.ParseInt();
			}
			else if (setting.MatchesKey("RetryInterval"))
			{
				if (setting.IsFlagOnly())
				{
					return "" + retryInterval;
				}
				retryInterval = setting.ParseInt();
			}
			else if (setting.MatchesKey("SSHFingerprintHashAlgorithm"))
			{
				if (setting.IsFlagOnly())
				{
					return GetFingerprintHashAlgorithm();
				}
				SetFingerprintHashAlgorithm(setting.GetValue());
			}
			else
			{
				return base.ApplyConfigProperty(setting);
			}
			return "";
		}

		/// <summary>
		/// Sets the target and connects under SyncRoot. With autoReconnect 2, reconnectEnabled is
		/// set even when Connect throws, so later waits keep retrying. FinishConnectCleanup runs in
		/// every outcome.
		/// </summary>
		public void SendTerminalRequest(string host, int port)
		{
			lock (SyncRoot)
			{
				try
				{
					SetHost(host);
					this.SetPort(port);
					Connect(true);
				}
				finally
				{
					if (GetAutoReconnect() == 2)
					{
						reconnectEnabled = true;
					}
					FinishConnectCleanup();
				}
			}
		}

		/// <summary>
		/// Connects when connect is true and disconnects when it is false. Both paths run under
		/// SyncRoot, so they cannot overlap with a retry or with each other.
		/// </summary>
		public void Connect(bool connect)
		{
			lock (SyncRoot)
			{
				if (connect)
				{
					if (IsConnected())
					{
						// A second Connect(true) on a live session is refused with code 104
						// instead of opening another connection.
						throw new OpmlException(104, "Already connected. If you want to reconnect, close the current connection first.");
					}
					try
					{
						this.OnConnected();
						reconnectEnabled = true;
					}
					catch (Exception ex)
					{
						// A failed handshake tears the connection down with StartConnection(false)
						// first. An OpmlException is wrapped again; any other exception becomes
						// ConnectFailed with its text appended.
						StartConnection(false);
						if (ex is OpmlException)
						{
							throw new OpmlException(ex);
						}
						throw new OpmlException(ex, SshClientSession.ConnectFailed, "SSH connection failed: " + OpmlException.GetErrorText(ex));
					}
				}
				else
				{
					if (IsConnected())
					{
						// Reconnection is disarmed before closing, so the disconnect is not undone
						// by the next wait. When the session is not connected, this branch does
						// nothing.
						reconnectEnabled = false;
						Channels.Clear();
						StartConnection(false);
					}
				}
			}
		}

		/// <summary>
		/// Runs the whole connect sequence in order. It clears per-connection state, sets the CR LF
		/// send payload, runs ProcessConnection and the base handshake, authenticates for
		/// "ssh-connection" and then cleans up. An exception at any step propagates to
		/// Connect(true).
		/// </summary>
		protected internal override void OnConnected()
		{
			authenticated = false;
			CloseForReconnect();
			// Clearing the key makes HandleDhReply run the first-time acceptance checks. Without
			// this, a key left from an earlier connection would be required to match.
			serverHostKey = null;
			SetSendPayload(SessionBase.CrLfBytes);
			SetReadEnabled(false);
			this.ProcessConnection(true, true);
			base.OnConnected();
			AuthenticateUser("ssh-connection");
			FinishConnectCleanup();
		}

		/// <summary>
		/// Passes false, so this overload takes the disconnect branch of Connect(bool).
		/// </summary>
		public void Connect()
		{
			Connect(false);
		}

		public void Reconnect()
		{
			// Starts a new key exchange on the live connection. serverHostKey is kept, so
			// HandleDhReply requires the server to present the same host key.
			BeginKeyExchange();
		}

		public string ExecuteCommand(string command)
		{
			ArmorStates channel = OpenChannelWithArgs(command, null);
			// The channel id is returned as text. It is the form the string-id overloads below
			// resolve with GetChannel.
			return "" + channel.GetId();
		}

		public string OpenTcpChannel(string host, int port, string originHost, int originPort)
		{
			ArmorStates channel = CreateTcpipChannel(host, port, originHost, originPort);
			return "" + channel.GetId();
		}

		public void OpenTerminal(string channelId, string terminal, int width, int height, bool pixels, string modes)
		{
			OpenTerminal(GetChannel(channelId), terminal, width, height, pixels, modes);
		}

		public void StartService(string channelId, string service, string parameter)
		{
			StartService(GetChannel(channelId), service, parameter);
		}

		/// <summary>
		/// Clears credentials, host keys and the target, putting the port back to 22 and the local
		/// port to 0. The KerberosSPN setting is emptied through QueryProperty.
		/// </summary>
		protected internal void Reset()
		{
			userName = "";
			password = "";
			serverHostKey = null;
			sessionMode = 2;
			trustedHostKey = null;
			SetLocalPort(0);
			SetLocalHost("");
			SetHost("");
			this.SetPort(22);
			this.SetCertificate(null);
			QueryProperty("KerberosSPN=");
			SetFirewallSettings(null);
		}

		protected internal virtual void ApplyDefaultPort()
		{
			SetRemotePort(22);
		}

		protected internal override string NegotiateAlgorithm(string[] clientAlgorithms, string[] serverAlgorithms)
		{
			// The client's list is passed first to FindCommonAlgorithm.
			return SshSession.FindCommonAlgorithm(clientAlgorithms, serverAlgorithms);
		}

		public override void SetSessionId(BigNumber value)
		{
			base.SessionIdValue = value;
		}

		public override void SetKeySet(BigNumber value)
		{
			// HandleDhReply passes the server's exchange value here. RemoteCookie is then the peer
			// value that ComputeKeys combines with the local secret.
			RemoteCookie = value;
		}

		/// <summary>
		/// Computes the shared secret into LocalCookie. ECDH algorithms combine the local key with
		/// the server's point. All other algorithms use modular exponentiation over DhPrime.
		/// </summary>
		public override void ComputeKeys()
		{
			if (SshAlgorithms.IsEcdhKex(base.KexAlgorithm))
			{
				byte[] secret = null;
				EccParameters peerKey = new EccParameters();
				// The server value is split into two equal coordinates after one leading byte. For
				// example, a 65-byte array gives (65 - 1) / 2 = 32 bytes each for x and y.
				int length = (RemoteCookie.ToByteArray().Length - 1) / 2;
				byte[] x = new byte[length];
				byte[] y = new byte[length];
				CryptoEngine.DecodePoint(RemoteCookie.ToByteArray(), ref x, ref y);
				// The decoded x and y are stored in PointY and PrivateScalar of peerKey. That
				// object is then handed to ComputeSharedSecret with the local Keys.PointX.
				peerKey.PointY = x;
				peerKey.PrivateScalar = y;
				peerKey.CurveType = base.Keys.CurveType;
				try
				{
					secret = CryptoEngine.ComputeSharedSecret(base.Keys.PointX, peerKey, false);
				}
				catch (Exception ex)
				{
					throw new OpmlException(SshClientSession.KexEcdhFailed, OpmlException.GetErrorText(ex));
				}
				// A null or empty result is treated as a failed exchange, just like an exception
				// from the curve code.
				if (secret == null || secret.Length == 0)
				{
					throw new OpmlException(SshClientSession.KexEcdhFailed, "Cannot compute ECDH shared secret.");
				}
				LocalCookie = new BigNumber(1, secret);
			}
			else
			{
				// K = f^x mod p: f is the server value in RemoteCookie, x is LocalExchangeValue
				// and p is DhPrime.
				LocalCookie = RemoteCookie.modPow(base.LocalExchangeValue, DhPrime);
			}
		}

		public override void SetServerVersion(string version)
		{
			base.LocalIdentification = version;
		}

		public override void SetClientVersion(string version)
		{
			RemoteIdentification = version;
		}

		public override string GetClientVersion()
		{
			return RemoteIdentification;
		}

		public override void SetClientKexInit(byte[] data)
		{
			LocalKexInit = data;
		}

		public override void SetServerKexInit(byte[] data)
		{
			RemoteKexInit = data;
		}

		protected internal override void ReadAlgorithmList(ByteBuffer packet)
		{
			// Once the base has read the algorithm lists, the chosen key-exchange family decides
			// the first client message. Group exchange sends a group request, ECDH sends its
			// public point, and anything else sends KEXDH_INIT for a fixed group.
			base.ReadAlgorithmList(packet);
			if (SshAlgorithms.IsGroupExchangeKex(base.KexAlgorithm))
			{
				SendDhGroupInit();
			}
			else if (SshAlgorithms.IsEcdhKex(base.KexAlgorithm))
			{
				SendEcdhInit();
			}
			else
			{
				InitDhGroup();
				this.LogMessage("Sending Diffie-Hellman key exchange initialization request.");
				// Message 30 is KEXDH_INIT. It carries the GetRemoteCookie() value, prepared by
				// InitDhGroup just before.
				packet = SshSession.CreatePacket(30);
				packet.WriteByteArray(GetRemoteCookie().ToByteArray());
				WritePacket(packet, true);
			}
		}

		/// <summary>
		/// Sends the group-exchange request, message 34, as minimum, preferred and maximum bits.
		/// With the default settings, minimum and preferred are both DefaultBufferSize and the
		/// maximum is 8192. The server answers with message 31, handled in HandleDhGroupReply.
		/// </summary>
		protected internal void SendDhGroupInit()
		{
			this.LogMessage("Sending Diffie-Hellman Group key exchange initialization request.");
			ByteBuffer packet = SshSession.CreatePacket(34);
			packet.WriteInt32(SshSession.DefaultBufferSize);
			// The exchange hash reads the size asked for from the session's GexPreferredBits.
			GexPreferredBits = this.preferredDhGroupBits;
			packet.WriteInt32(GexPreferredBits);
			packet.WriteInt32(8192);
			WritePacket(packet, true);
		}

		protected internal void SendEcdhInit()
		{
			this.LogMessage("Sending ECDH key exchange initialization request.");
			try
			{
				ByteBuffer packet = SshSession.CreatePacket(30);
				CryptoEngine agreement = (CryptoEngine)CryptoHelper.CreateAsymmetricAlgorithm("ecdh");
				// The curve id and exchange-hash algorithm are picked by exact algorithm name. A
				// name other than these three leaves both as they were.
				if (base.KexAlgorithm == "ecdh-sha2-nistp256")
				{
					agreement.SetCurveId(0);
					ExchangeHashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA256");
				}
				else if (base.KexAlgorithm == "ecdh-sha2-nistp384")
				{
					agreement.SetCurveId(1);
					ExchangeHashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA384");
				}
				else if (base.KexAlgorithm == "ecdh-sha2-nistp521")
				{
					agreement.SetCurveId(2);
					ExchangeHashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA512");
				}
				base.Keys = agreement.ExportCurveParameters(true);
				// The local public point is encoded and kept in SessionIdValue, which is the value
				// the ECDH init message sends. A CryptographicException here becomes
				// KexEcdhFailed; other exceptions pass through unchanged.
				base.SessionIdValue = new BigNumber(1, CryptoEngine.EncodePoint(false, base.Keys.PointY, base.Keys.PrivateScalar));
				packet.WriteByteArray(base.SessionIdValue.ToByteArray());
				WritePacket(packet, true);
			}
			catch (CryptographicException ex)
			{
				throw new OpmlException(SshClientSession.KexEcdhFailed, OpmlException.GetErrorText(ex));
			}
		}

		/// <summary>
		/// Handles the server's group message. It reads the prime and generator, picks SHA256 for
		/// KexGroupExchangeSha256 and SHA1 otherwise, and draws a random exponent as long as the
		/// prime. Example: a 2048-bit prime gives 2048 / 8 = 256 random bytes. It then sends
		/// message 32 with SessionIdValue.
		/// </summary>
		protected internal void HandleDhGroupReply(ByteBuffer packet)
		{
			DhPrime = new BigNumber(1, packet.ReadPrefixedBytes());
			DhGenerator = new BigNumber(1, packet.ReadPrefixedBytes());
			int bits = DhPrime.BitLength();
			try
			{
				if (base.KexAlgorithm == SshAlgorithms.KexGroupExchangeSha256)
				{
					ExchangeHashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA256");
				}
				else
				{
					ExchangeHashAlgorithm = CryptoHelper.CreateHashAlgorithm("SHA1");
				}
			}
			catch (CryptographicException ex)
			{
				throw new OpmlException(KexGroupFailed, "Cannot set diffie-hellman group: " + OpmlException.GetErrorText(ex));
			}
			SetLocalExchangeValue(new BigNumber(1, CryptoHelper.GenerateRandomBytes(bits / 8)));
			this.LogMessage("Sending Diffie-Hellman group exchange init message. Server selected safe prime with order of " + bits + " bits.");
			packet = SshSession.CreatePacket(32);
			packet.WriteByteArray(base.SessionIdValue.ToByteArray());
			WritePacket(packet, true);
		}

		/// <summary>
		/// Checks the server's reply and finishes the exchange. It decides whether the host key is
		/// acceptable, or on a re-exchange that it is unchanged. It then reads the server value,
		/// computes the exchange hash and verifies the host key's signature over it. After that it
		/// derives keys and sends NEWKEYS unless RekeyRequested is set.
		/// </summary>
		protected internal void HandleDhReply(ByteBuffer packet)
		{
			this.LogMessage("Verifying server's Diffie-Hellman key exchange response.");
			byte[] hostKeyBlob = packet.ReadPrefixedBytes();
			SetServerHostKeyBlob(hostKeyBlob);
			byte[] caKey = SessionBase.EmptyBytes;
			bool signedKeyValid = false;
			string certSubject = "";
			string certIssuer = "";
			Certificate hostKey = null;

			if (PemEncodingHelper.EqualsIgnoreCase(HostKeyAlgorithm, "ssh-rsa-cert-v01@openssh.com"))
			{
				// For an RSA host certificate, ParseSignedHostKey gives the plain key and the CA
				// key. Its Result is "true" only when the validity window, host-certificate type,
				// principals and CA signature all checked out.
				Hashtable parsed = ParseSignedHostKey(hostKeyBlob);
				hostKey = new Certificate(10, (byte[])parsed["HostKey"], "", "");
				caKey = (byte[])parsed["CAKey"];
				signedKeyValid = PemEncodingHelper.EqualsIgnoreCase("true", (string)parsed["Result"]);
			}
			else if (SshSession.IsX509Algorithm(HostKeyAlgorithm))
			{
				hostKey = new Certificate(hostKeyBlob);
				certSubject = hostKey.GetSubject();
				certIssuer = hostKey.GetIssuer();
			}
			else
			{
				hostKey = new Certificate(10, hostKeyBlob, "", "");
			}

			if (serverHostKey == null)
			{
				serverHostKey = hostKey;
				// The decision starts from acceptAnyServerKey and is then adjusted in order:
				// trusted-key equality, then fingerprints, then the CA key, then the
				// OnHostKeyPrompt handler.
				bool[] accept = new bool[] { acceptAnyServerKey };
				if (trustedHostKey != null)
				{
					IBytesSource trusted = trustedHostKey.GetPublicKeyData();
					IBytesSource received = serverHostKey.GetPublicKeyData();
					// A configured trusted key overrides the starting value when the key data
					// types fit. A mismatch therefore rejects the key even when acceptAnyServerKey
					// is on, unless a later check accepts it.
					if (trusted is IKeyProvider && (IKeyProvider)received != null)
					{
						accept[0] = object.Equals(trusted, received);
					}
				}

				string fingerprint = serverHostKey.GetFingerprint(GetFingerprintHashAlgorithm());
				if (acceptedFingerprints != null && acceptedFingerprints.Length > 0)
				{
					string[] fingerprints = PemEncodingHelper.SplitString(acceptedFingerprints, ",", true, false);
					for (int i = 0; fingerprints != null && i < fingerprints.Length; i++)
					{
						// Fingerprints are OR-ed in, so one listed fingerprint accepts the key
						// even after a trusted-key mismatch.
						accept[0] = accept[0] | PemEncodingHelper.EqualsIgnoreCase(fingerprint, fingerprints[i]);
					}
				}

				// The CA check runs only when nothing has accepted the key yet, the certificate
				// verified, and a CA key is configured in options.Header. The CA key bytes in the
				// certificate must equal the decoded configured key.
				if (!accept[0] && signedKeyValid && caKey.Length > 0 && !PemEncodingHelper.IsNullOrZeroLength(options.Header))
				{
					if (PemEncodingHelper.BytesEqual(caKey, ParseSignedCert(options.Header, null)))
					{
						accept[0] = true;
					}
				}

				// The handler sees the decision made so far and can change it. A false result
				// after the handler aborts the exchange with KexDhGroupFailed.
				OnHostKeyPrompt(hostKeyBlob, fingerprint, HostKeyAlgorithm, certSubject, certIssuer, "", accept);
				if (!accept[0])
				{
					throw new OpmlException(KexDhGroupFailed, "Server's host key has been rejected by user.");
				}
			}
			else
			{
				this.LogMessage("Verifying that server's host key matches original.");
				// On a re-exchange, no handler is consulted. The key data must be equal to the
				// first key's, or the exchange fails.
				IBytesSource current = hostKey.GetPublicKeyData();
				IBytesSource original = serverHostKey.GetPublicKeyData();
				bool matched = false;
				if ((IKeyProvider)current != null && original as IKeyProvider != null)
				{
					matched = object.Equals(current, original);
				}
				if (!matched)
				{
					throw new OpmlException(KexDhGroupFailed, "Server's host key was different during key renegotiation.");
				}
				this.LogMessage("Verified server's host key matched original.");
			}

			// The server's exchange value must be stored before ComputeExchangeHash runs, and the
			// signature that follows it is checked against GetSessionId().
			SetKeySet(new BigNumber(1, packet.ReadPrefixedBytes()));
			byte[] signature = packet.ReadPrefixedBytes();
			ComputeExchangeHash();
			// Certificate host keys sign with plain "ssh-rsa", so the certificate algorithm name
			// is mapped down before verification.
			string signatureAlgorithm = HostKeyAlgorithm == "ssh-rsa-cert-v01@openssh.com" ? "ssh-rsa" : HostKeyAlgorithm;
			if (!VerifySignatureWithKey(serverHostKey, signatureAlgorithm, signature, GetSessionId()))
			{
				throw new OpmlException(HostKeyVerifyFailed, "Cannot verify server host key.");
			}
			this.LogMessage("Diffie-Hellman key exchange complete. Calculating key sets.");
			DeriveAllKeys();
			if (!RekeyRequested)
			{
				this.SendNewKeys();
			}
		}

		protected internal override void SendNewKeys()
		{
			this.LogMessage("Sending new key packet to server. Setting client keys.");
			// NEWKEYS (message 21) is written before the outbound cipher changes, so it still goes
			// out under the old keys.
			WritePacket(SshSession.CreatePacket(21), true);
			InitEncryption(ClientCipherName, ClientIv, ClientKey, ClientMacName, ClientMacKey, ClientCompression);
		}

		protected internal override void ReceiveNewKeys()
		{
			this.LogMessage("Received new key packet from server. Setting server keys.");
			// Only the inbound direction switches here, after the server's NEWKEYS, independent of
			// when the client switched its outbound side.
			InitDecryption(ServerCipherName, ServerIv, ServerKey, ServerMacName, ServerMacKey, ServerCompression);
		}

		/// <summary>
		/// Picks the public-key signing algorithm for the client key. GetKeyType 1 is RSA, 2 is DSA
		/// and 3 is ECDSA. Example: the list "ssh-dss,ssh-rsa" with an RSA key skips "ssh-dss" and
		/// returns "ssh-rsa" on the second entry. No match throws code 1032, naming the configured
		/// list when there is one.
		/// </summary>
		private string SelectSignatureAlgorithm()
		{
			string list = ",";
			if (sigAlgorithms != null)
			{
				list = sigAlgorithms + list;
			}
			string[] names = PemEncodingHelper.SplitString(list, ",", true, true);
			for (int i = 0; i < names.Length; i++)
			{
				string name = names[i].Trim();
				// With a null or empty list, every entry the split yields matches by key type
				// alone.
				bool listEmpty = PemEncodingHelper.IsNullOrZeroLength(sigAlgorithms);
				if ((listEmpty || PemEncodingHelper.EqualsIgnoreCase(name, "ssh-rsa")) && GetKeyType() == 1)
				{
					return "ssh-rsa";
				}
				if ((listEmpty || PemEncodingHelper.EqualsIgnoreCase(name, "ssh-dss")) && GetKeyType() == 2)
				{
					return "ssh-dss";
				}
				if ((listEmpty || PemEncodingHelper.EqualsIgnoreCase(name, "ecdsa-sha2-nistp256") || PemEncodingHelper.EqualsIgnoreCase(name, "ecdsa-sha2-nistp384") || PemEncodingHelper.EqualsIgnoreCase(name, "ecdsa-sha2-nistp521")) && GetKeyType() == 3)
				{
					// For ECDSA, the returned name is the first string of the key blob, so the
					// curve-specific name always follows the actual key.
					ByteBuffer keyBlob = new ByteBuffer(BuildRsaOrDsaBlob());
					return keyBlob.ReadDefaultString();
				}
				// X.509 names are chosen only when listed explicitly, and only for keys that are
				// not on hardware.
				if (PemEncodingHelper.EqualsIgnoreCase(name, "x509v3-sign-rsa") && GetKeyType() == 1 && !GetClientCertificate().IsHardwareKey())
				{
					return "x509v3-sign-rsa";
				}
				if (PemEncodingHelper.EqualsIgnoreCase(name, "x509v3-sign-dss") && GetKeyType() == 2 && !GetClientCertificate().IsHardwareKey())
				{
					return "x509v3-sign-dss";
				}
			}

			if (PemEncodingHelper.IsNullOrZeroLength(sigAlgorithms))
			{
				throw new OpmlException(1032, "Can not find a valid client signing algorithm.");
			}
			throw new OpmlException(1032, "The client signing algorithm is not available: " + sigAlgorithms);
		}

		/// <summary>
		/// Requests the userauth service, then loops over methods until the server sends SUCCESS
		/// (message 52). Each pass tries one method in a fixed preference: custom mode, public key,
		/// GSS-API with MIC, password, then keyboard-interactive. A FAILURE (message 51) without
		/// partial success throws. A partial success reads the new method list and continues.
		/// </summary>
		protected internal void AuthenticateUser(string service)
		{
			this.RequestService("ssh-userauth");
			this.LogMessage("Authenticating user for service \"" + service + "\".");
			ByteBuffer request = SshSession.CreatePacket(50);
			request.WriteEncodedString(userName, "UTF-8");
			request.WriteEncodedString(service, "US-ASCII");
			if (useNone)
			{
				request.WriteEncodedString("none", "US-ASCII");
			}
			else
			{
				request.WriteString("");
				request.WriteBool(false);
			}

			this.LogMessage("Requesting user's authentication mechanism list from SSH host.");
			// An immediate SUCCESS skips the loop entirely. A FAILURE carries the comma list of
			// methods the server will accept.
			ByteBuffer response = SendAndWait(request, new byte[] { 52, 51 });
			string methods = "";
			if (GetMessageType(response) != 52)
			{
				methods = response.ReadDefaultString();
			}

			bool[] attempted = new bool[7];
			// Index 0 stands for "none", which is already used by the first request.
			attempted[0] = true;

			while (GetMessageType(response) != 52)
			{
				string[] available = PemEncodingHelper.SplitDefault(methods, ",");
				string method = "Anonymous";
				request = SshSession.CreatePacket(50);
				request.WriteEncodedString(userName, "UTF-8");
				request.WriteEncodedString(service, "US-ASCII");

				if (GetSessionMode() == 6)
				{
					this.LogMessage("Attempting custom authentication.");
					do
					{
						// The decoded raw response is passed to OnCustomPrompt. Its answer is sent
						// in a bare buffer of an int 0, a byte 0 and the token bytes. The empty
						// expected-type set is passed to SendAndWait, and the exchange repeats
						// until SUCCESS or FAILURE arrives.
						string[] token = new string[] { this.DecodeBytesToString(response.ToArray()) };
						OnCustomPrompt(token);
						request = new ByteBuffer();
						request.WriteInt32(0);
						request.WriteByte(0);
						request.WriteBytes(EncodeStringToBytes(token[0]));
						response = SendAndWait(request, SessionBase.EmptyBytes);
					}
					while (GetMessageType(response) != 52 && GetMessageType(response) != 51);
				}
				else if (PemEncodingHelper.ContainsObject(available, "publickey") && GetKeyType() != 0 && !attempted[3])
				{
					method = "Public key";
					this.LogMessage("Attempting public key authentication.");
					byte[] keyBlob = SessionBase.EmptyBytes;
					string algorithm = "";
					// A SignedSSHCert value of the form "algorithm base64 comment" replaces the
					// normal key. A value that does not parse still sends an empty blob; the
					// failure is only logged.
					if (!PemEncodingHelper.IsNullOrZeroLength(options.Footer))
					{
						string[] certAlgorithm = new string[1];
						keyBlob = ParseSignedCert(options.Footer, certAlgorithm);
						algorithm = certAlgorithm[0];
						if (keyBlob.Length == 0)
						{
							this.LogMessage("Failed to parse 'SignedSSHCert': \"" + options.Footer + "\".");
						}
					}
					else
					{
						algorithm = SelectSignatureAlgorithm();
						keyBlob = this.GetHostKeyBlob(algorithm);
					}
					// The first request has no signature and asks whether the key is acceptable.
					// Message 60, PK_OK, means the signed request may follow.
					request.WriteEncodedString("publickey", "US-ASCII");
					request.WriteBool(false);
					request.WriteString(algorithm);
					request.WriteByteArray(keyBlob);
					response = SendAndWait(request, new byte[] { 60, 51, 52 });
					if (GetMessageType(response) == 60)
					{
						request = SshSession.CreatePacket(50);
						request.WriteEncodedString(userName, "UTF-8");
						request.WriteEncodedString(service, "US-ASCII");
						request.WriteEncodedString("publickey", "US-ASCII");
						request.WriteBool(true);
						request.WriteString(algorithm);
						request.WriteByteArray(keyBlob);
						// The signed data is the exchange hash as a string, followed by the
						// request bytes from offset 5 on. SignData then adds the signature to the
						// request.
						ByteBuffer signedData = new ByteBuffer();
						signedData.WriteByteArray(GetExchangeHash());
						signedData.WriteBytes(request.CopyFrom(5));
						this.SignData(request, signedData.ToArray(), algorithm);
						response = SendAndWait(request, new byte[] { 52, 51 });
						// With allowRejectedSignature, a FAILURE after signing is replaced by a
						// new SUCCESS packet. The loop then ends as if the server had accepted.
						if (GetMessageType(response) == 51 && allowRejectedSignature)
						{
							response = SshSession.CreatePacket(52);
						}
					}
					if (doNotRepeatAuthMethods)
					{
						attempted[3] = true;
					}
				}
				else if (SessionBase.GssapiAvailable && PemEncodingHelper.ContainsObject(available, "gssapi-with-mic") && GetSessionMode() == 5 && !attempted[5])
				{
					method = "GSS-API with MIC";
					this.LogMessage("Attempting GSS-API with MIC authentication.");
					request.WriteEncodedString("gssapi-with-mic", "US-ASCII");
					KerberosClient kerberos = new KerberosClient();
					try
					{
						// Offers every configured mechanism as a BER-encoded object identifier.
						// Message 60 means the server chose one; FAILURE falls through to the
						// check after the method chain.
						string[] mechanisms = SshAlgorithms.BuildGssMechanismOids(GetGssapiMechanisms());
						request.WriteInt32(mechanisms.Length);
						for (int i = 0; i < mechanisms.Length; i++)
						{
							BerCodec oid = new BerCodec();
							oid.WriteObjectId(mechanisms[i]);
							request.WriteByteArray(oid.ToBytes());
						}
						response = SendAndWait(request, new byte[] { 60, 51 });
						if (GetMessageType(response) == 60)
						{
							bool useRealm = true;
							string realm = kerberosRealm;
							kerberos.SetTarget(SshAlgorithms.GetGssMechanismName(response.ReadPrefixedBytes()));
							useRealm = kerberos.IsConnected();
							bool hasPassword = GetPassword() != null && GetPassword().Length > 0;
							bool skipRealmLookup;
							// A realm lookup happens only when IsConnected() returned true and no
							// realm is set, unless an SPN is set and no password is given.
							// Example: no realm, no SPN and a password give a lookup.
							if (useRealm && (realm == null || realm.Length == 0))
							{
								skipRealmLookup = GetKerberosSpn() != null && GetKerberosSpn().Length != 0 && !hasPassword;
							}
							else
							{
								skipRealmLookup = true;
							}
							if (!skipRealmLookup)
							{
								this.LogMessage("Looking up default Kerberos Realm.");
								realm = kerberos.LookupPrincipal(null);
							}
							if (realm != null && realm.Length != 0)
							{
								this.LogMessage("Using Kerberos Realm '" + realm + "'.");
							}
							if (hasPassword)
							{
								// With a password, the principal is the user name plus "@realm"
								// when a realm is in use.
								kerberos.SetCredentials(this.GetUserName() + (useRealm ? "@" + realm : ""), (string)null, GetPassword());
							}
							string servicePrincipal = GetKerberosSpn();
							// Without a configured SPN, the service principal is "host/" +
							// base.GetAutoReconnect() + "@" + realm.
							if (useRealm && (servicePrincipal == null || servicePrincipal.Length == 0))
							{
								servicePrincipal = "host/" + base.GetAutoReconnect() + "@" + realm;
							}
							if (useRealm)
							{
								this.LogMessage("Acquiring client Kerberos credentials with service principal '" + servicePrincipal + "'.");
							}

							// The MIC covers the exchange hash, the userauth request code 50, the
							// user name, the service and the method name.
							ByteBuffer micData = new ByteBuffer();
							micData.WriteByteArray(GetExchangeHash());
							micData.WriteUByte(50);
							micData.WriteEncodedString(userName, "UTF-8");
							micData.WriteEncodedString(service, "US-ASCII");
							micData.WriteString("gssapi-with-mic");
							kerberos.SetStringFlag(servicePrincipal, false);

							byte[] serverToken = null;
							byte[] clientToken = null;
							bool continueNeeded = true;
							// Tokens are exchanged through message 61 while ProcessToken asks to
							// continue. Any reply other than 61 stops the exchange early.
							while (continueNeeded)
							{
								this.LogMessage("Calling InitializeSecurityContext." + (serverToken != null ? " Server Token has " + serverToken.Length + " bytes." : ""));
								continueNeeded = kerberos.ProcessToken(servicePrincipal, options.IsPrivate, false, serverToken, out clientToken);
								if (continueNeeded)
								{
									request = SshSession.CreatePacket(61);
									request.WriteByteArray(clientToken);
									response = SendAndWait(request, new byte[] { 61, 51 });
									if (GetMessageType(response) != 61)
									{
										this.LogMessage("GSSAPI-WITH-MIC authentication failed - invalid server response");
										break;
									}
									serverToken = response.ReadPrefixedBytes();
								}
							}
							// A last token produced when the context completes is sent without
							// waiting for a reply.
							if (clientToken != null && clientToken.Length > 0)
							{
								request = SshSession.CreatePacket(61);
								request.WriteByteArray(clientToken);
								SendPacket(request);
							}
							this.LogMessage("Authenticating with username '" + kerberos.GetRealm() + "'.");
							this.LogMessage("Signing GSSAPI MIC packet.");
							byte[] mic = kerberos.ReadTicket(micData.ToArray());
							request = SshSession.CreatePacket(66);
							request.WriteByteArray(mic);
							// The MIC goes out as message 66. The reply may be SUCCESS, FAILURE or
							// 64, a GSS-API error.
							response = SendAndWait(request, new byte[] { 52, 51, 64 });
						}
					}
					finally
					{
						// Connect() on the Kerberos object runs in every outcome of the attempt,
						// including exceptions.
						kerberos.Connect();
					}
					if (doNotRepeatAuthMethods)
					{
						attempted[5] = true;
					}
				}
				else if (PemEncodingHelper.ContainsObject(available, "password") && password != null && password.Length > 0 && !attempted[2])
				{
					method = "Password";
					this.LogMessage("Attempting password authentication.");
					request.WriteEncodedString("password", "US-ASCII");
					request.WriteBool(false);
					request.WriteEncodedString(password, "UTF-8");
					response = SendAndWait(request, new byte[] { 52, 51, 60 });
					// Message 60 here is a password-change request. The new password is collected
					// through OnKeyboardPrompt, and null becomes "".
					if (GetMessageType(response) == 60)
					{
						this.LogMessage("SSHHost has requested that the user change their password.");
						string[] newPassword = { "" };
						OnKeyboardPrompt("", "Please enter a new password.", "New password: ", newPassword, true);
						if (newPassword[0] == null)
						{
							newPassword[0] = "";
						}
						this.LogMessage("Requesting new user password.");
						request = SshSession.CreatePacket(50);
						request.WriteEncodedString(userName, "UTF-8");
						request.WriteEncodedString(service, "US-ASCII");
						request.WriteEncodedString("password", "US-ASCII");
						request.WriteBool(true);
						request.WriteEncodedString(password, "UTF-8");
						request.WriteEncodedString(newPassword[0], "UTF-8");
						response = SendAndWait(request, new byte[] { 52, 51 });
						// The stored password is replaced by the new one unless the change was
						// refused with FAILURE.
						if (GetMessageType(response) != 51)
						{
							password = newPassword[0];
						}
					}
					if (doNotRepeatAuthMethods)
					{
						attempted[2] = true;
					}
				}
				else if (PemEncodingHelper.ContainsObject(available, "keyboard-interactive") && !attempted[4])
				{
					method = "Keyboard-Interactive";
					this.LogMessage("Attempting keyboard-interactive authentication.");
					request.WriteEncodedString("keyboard-interactive", "US-ASCII");
					request.WriteString("");
					request.WriteString("");
					response = SendAndWait(request, new byte[] { 52, 60, 51 });
					// Each INFO_REQUEST (message 60) is answered with one response per prompt, and
					// this repeats until SUCCESS or FAILURE. The language field is read and
					// discarded.
					while (GetMessageType(response) == 60)
					{
						string name = response.ReadDefaultString();
						string instruction = response.ReadDefaultString();
						response.ReadDefaultString();
						int promptsCount = response.ReadInt32();
						string[] passcode = { "" };
						request = SshSession.CreatePacket(61);
						request.WriteInt32(promptsCount);
						// With no prompts, the callback still runs once, so the handler sees the
						// name and instruction. The response then carries a count of 0.
						if (promptsCount == 0)
						{
							OnKeyboardPrompt(name, instruction, "", passcode, false);
						}
						else
						{
							for (int p = 0; p < promptsCount; p++)
							{
								string prompt = response.ReadDefaultString();
								bool echo = response.ReadBool();
								// A prompt matching the PasswordPrompt pattern, both sides
								// lowercased, is pre-filled with the stored password. The handler
								// can still change that answer.
								if (WildcardMatcher.MatchPattern(prompt.ToLower().Trim(), passwordPrompt.ToLower()))
								{
									passcode[0] = password;
								}
								OnKeyboardPrompt(name, instruction, prompt, passcode, echo);
								if (passcode[0] == null)
								{
									passcode[0] = "";
								}
								request.WriteString(passcode[0]);
								// Clearing the answer keeps one prompt's reply from pre-filling
								// the next.
								passcode[0] = "";
							}
						}
						response = SendAndWait(request, new byte[] { 52, 60, 51 });
					}
					if (doNotRepeatAuthMethods)
					{
						attempted[4] = true;
					}
				}
				else
				{
					// None of the offered methods can be used with the current credentials and the
					// methods already tried.
					throw new OpmlException(1032, "Cannot authenticate with provided credentials. The following authentication methods are available for this user: " + methods + ".");
				}

				// On partial success the new method list feeds the next pass. The log below also
				// reports success for a partial result.
				if (GetMessageType(response) == 51)
				{
					methods = response.ReadDefaultString();
					bool partialSuccess = response.ReadBool();
					if (!partialSuccess)
					{
						throw new OpmlException(1032, method + " authentication failed. The following authentication methods are available for this user: " + methods + ".");
					}
				}
				this.LogMessage(method + " authentication succeeded.");
			}

			if (ServerCompression.Equals("zlib@openssh.com"))
			{
				ResetReadState();
			}
			this.LogMessage("Successfully authenticated user for service \"" + service + "\".");
			authenticated = true;
		}

		/// <summary>
		/// Sends a pty-req with want-reply true and throws code 1033 on CHANNEL_FAILURE (message
		/// 100). The pixels flag picks which pair of sizes is filled. Example: 80 by 24 with pixels
		/// false sends 80, 24, 0, 0; with pixels true it sends 0, 0, 80, 24.
		/// </summary>
		protected internal void OpenTerminal(ArmorStates channel, string terminal, int width, int height, bool pixels, string modes)
		{
			int channelId = channel.GetId();
			this.LogMessage("Attempting to open " + terminal + " terminal for channel [" + channelId + "].");
			ByteBuffer request = SshSession.CreatePacket(98);
			request.WriteInt32(channel.GetRemoteId());
			request.WriteString("pty-req");
			request.WriteBool(true);
			request.WriteString(terminal);
			request.WriteInt32(pixels ? 0 : width);
			request.WriteInt32(pixels ? 0 : height);
			request.WriteInt32(pixels ? width : 0);
			request.WriteInt32(pixels ? height : 0);
			request.WriteString(modes);
			ByteBuffer response = SendAndWait(request, new byte[] { 99, 100 });
			if (GetMessageType(response) == 100)
			{
				throw new OpmlException(1033, "Could not open " + terminal + " terminal for channel [" + channelId + "].");
			}
			this.LogMessage("Successfully opened " + terminal + " terminal for channel [" + channelId + "].");
		}

		protected internal void UpdateTerminalSize(ArmorStates channel, int width, int height, bool pixels)
		{
			int channelId = channel.GetId();
			this.LogMessage("Attempting to update terminal size for channel [" + channelId + "].");
			ByteBuffer request = SshSession.CreatePacket(98);
			request.WriteInt32(channel.GetRemoteId());
			request.WriteString("window-change");
			// window-change asks for no reply, so the packet is sent without waiting and the log
			// reports success unconditionally.
			request.WriteBool(false);
			request.WriteInt32(pixels ? 0 : width);
			request.WriteInt32(pixels ? 0 : height);
			request.WriteInt32(pixels ? width : 0);
			request.WriteInt32(pixels ? height : 0);
			SendPacket(request);
			this.LogMessage("Successfully update terminal size for channel [" + channelId + "].");
		}

		/// <summary>
		/// Sends a channel request naming service, with want-reply true. The parameter is added
		/// only when non-empty, encoded in GetCharset(). Example: service "subsystem" with
		/// parameter "sftp" logs "sftp subsystem"; "exec" with a command logs "exec".
		/// </summary>
		protected internal void StartService(ArmorStates channel, string service, string parameter)
		{
			string description = "";
			if (PemEncodingHelper.EqualsIgnoreCase(service, "subsystem") && parameter != null && parameter.Length > 0)
			{
				description = description + parameter + " ";
			}
			description = description + service;
			int channelId = channel.GetId();
			this.LogMessage("Attempting to start service \"" + description + "\" on channel [" + channelId + "].");
			ByteBuffer request = SshSession.CreatePacket(98);
			request.WriteInt32(channel.GetRemoteId());
			request.WriteString(service);
			request.WriteBool(true);
			if (parameter != null && parameter.Length > 0)
			{
				request.WriteEncodedString(parameter, GetCharset());
			}
			ByteBuffer response = SendAndWait(request, new byte[] { 99, 100 });
			if (GetMessageType(response) == 100)
			{
				throw new OpmlException(1033, "Channel request failed: could not start \"" + description + "\".");
			}
			this.LogMessage("Successfully started service \"" + description + "\" on channel [" + channelId + "].");
		}

		protected internal override bool HandleUserAuthMessage(ByteBuffer packet)
		{
			// Until key exchange completes, packets go to HandleKexMessage. After that, banners
			// are logged, GSS-API errors are reported, and everything else goes to the base class.
			if (KexState != KexStateComplete)
			{
				return HandleKexMessage(packet);
			}

			switch (GetMessageType(packet))
			{
				case 53:
					this.LogMessage("Userauth banner: " + packet.ReadEncodedString("UTF-8"));
					break;
				case 64:
					// A GSS-API error carries major and minor status codes and a message. They are
					// reported as code 1032 in the form "(major.minor) message".
					OnErrorReported(1032, "(" + packet.ReadInt32() + "." + packet.ReadInt32() + ") " + packet.ReadEncodedString("UTF-8"));
					break;
				default:
					return base.HandleUserAuthMessage(packet);
			}
			return true;
		}

		/// <summary>
		/// Reads an OpenSSH public-key line with exactly three space-separated parts: algorithm,
		/// base64 key and comment. It returns the decoded key and writes the algorithm into
		/// algorithm[0] when a slot is given. Any other shape or any exception gives the empty byte
		/// array.
		/// </summary>
		protected internal byte[] ParseSignedCert(string signedCert, string[] algorithm)
		{
			try
			{
				if (PemEncodingHelper.IsNullOrZeroLength(signedCert))
				{
					return SessionBase.EmptyBytes;
				}
				string[] parts = PemEncodingHelper.SplitString(signedCert, " ", true, false);
				if (parts.Length != 3)
				{
					return SessionBase.EmptyBytes;
				}
				if (algorithm != null && algorithm.Length > 0)
				{
					algorithm[0] = parts[0];
				}
				return PemEncodingHelper.Base64DecodeToBytes(parts[1]);
			}
			catch (Exception)
			{
				return SessionBase.EmptyBytes;
			}
		}

		/// <summary>
		/// Formats seconds since 1970-01-01 UTC as "yyyy-MM-dd HH:mm:ss"; it is used only in the
		/// expiry log message.
		/// </summary>
		private string FormatUnixTime(long seconds)
		{
			DateValue time = new DateValue("19700101000000+00:00").AddSeconds((int)seconds);
			return time.FormatPattern("yyyy-MM-dd HH:mm:ss");
		}

		/// <summary>
		/// Parses an RSA host certificate field by field and returns HostKey, CAKey and Result. A
		/// parse error leaves HostKey as the raw blob and sets Result to "False". Once parsing
		/// succeeds, HostKey becomes a plain "ssh-rsa" blob and CAKey the signing key, even when a
		/// check has failed.
		/// </summary>
		protected internal Hashtable ParseSignedHostKey(byte[] keyBytes)
		{
			Hashtable result = new Hashtable();
			result["HostKey"] = keyBytes;
			result["CAKey"] = SessionBase.EmptyBytes;
			result["Result"] = "True";
			try
			{
				ByteBuffer reader = new ByteBuffer(keyBytes);
				reader.ReadDefaultString();
				reader.ReadPrefixedBytes();
				byte[] exponent = reader.ReadPrefixedBytes();
				byte[] modulus = reader.ReadPrefixedBytes();
				reader.ReadBytes(8);
				int certType = reader.ReadInt32();
				reader.ReadDefaultString();
				// The names the certificate is valid for; none means any host.
				ByteBuffer principals = new ByteBuffer(reader.ReadPrefixedBytes());
				// An empty principal list counts as naming every host. Otherwise one name must
				// equal GetRemoteHost() case-insensitively.
				bool hostNamed = principals.GetRemaining() == 0;
				while (principals.GetRemaining() > 0)
				{
					hostNamed |= PemEncodingHelper.EqualsIgnoreCase(principals.ReadDefaultString(), GetRemoteHost());
				}
				long validAfter = reader.ReadInt64();
				long validBefore = reader.ReadInt64();
				reader.ReadPrefixedBytes();
				reader.ReadPrefixedBytes();
				reader.ReadPrefixedBytes();
				byte[] caKey = reader.ReadPrefixedBytes();
				ByteBuffer caReader = new ByteBuffer(caKey);
				caReader.ReadDefaultString();
				byte[] caExponent = caReader.ReadPrefixedBytes();
				byte[] caModulus = caReader.ReadPrefixedBytes();
				long now = PemEncodingHelper.UnixTimeSeconds();
				// The times are compared as unsigned, so an all-ones "valid before" (read as -1)
				// is the largest value and never expires.
				if ((ulong)now < (ulong)validAfter || (ulong)now > (ulong)validBefore)
				{
					this.LogMessage("The server host key is expired.(valid after: " + FormatUnixTime(validAfter) + "  valid before: " + FormatUnixTime(validBefore) + ").");
					result["Result"] = "False";
				}
				else if (certType != 2 || !hostNamed)
				{
					// Type 2 marks a host certificate, and any other type is refused here, as is a
					// certificate that does not name this host.
					this.LogMessage("The server host key is not a host certificate for \"" + GetRemoteHost() + "\".");
					result["Result"] = "False";
				}
				else
				{
					// The signed part is every byte from the start up to the signature field, so
					// it is re-read from the beginning by length.
					int signedLength = reader.GetPosition();
					reader.Rewind();
					byte[] signedData = reader.ReadBytes(signedLength);
					byte[] signatureBlob = reader.ReadPrefixedBytes();
					ByteBuffer signatureReader = new ByteBuffer(signatureBlob);
					signatureReader.ReadDefaultString();
					byte[] signature = signatureReader.ReadPrefixedBytes();
					RSAParameters caParameters = new RSAParameters() { Exponent = caExponent, Modulus = caModulus };
					// The CA signature is checked as RSA over SHA1 with the CA key's exponent and
					// modulus.
					if (!CryptoHelper.VerifyData(caParameters, signature, signedData, "SHA1"))
					{
						this.LogMessage("Failed to verify signed host key.");
						result["Result"] = "False";
					}
				}
				ByteBuffer hostKey = new ByteBuffer();
				hostKey.WriteString("ssh-rsa");
				hostKey.WriteByteArray(exponent);
				hostKey.WriteByteArray(modulus);
				result["HostKey"] = hostKey.ToArray();
				result["CAKey"] = caKey;
			}
			catch (Exception ex)
			{
				this.LogMessage("Failed to parse signed host key: " + OpmlException.GetErrorText(ex));
				result["Result"] = "False";
			}
			return result;
		}

		/// <summary>
		/// Enforces message order during key exchange. For group exchange, 31 (GEX_GROUP) must
		/// arrive in KexStateNegotiated and 33 (GEX_REPLY) in KexStateExchanging. For other kinds,
		/// 31 is the server reply and must arrive in KexStateNegotiated. Out-of-order messages
		/// throw 13003, and other message types go to the base class.
		/// </summary>
		private bool HandleKexMessage(ByteBuffer packet)
		{
			if (SshAlgorithms.IsGroupExchangeKex(base.KexAlgorithm))
			{
				switch (GetMessageType(packet))
				{
					case 31:
						if (KexState != KexStateNegotiated)
						{
							throw new OpmlException(13003, "Received unexpected message SSH_MSG_KEX_DH_GEX_GROUP from server.");
						}
						HandleDhGroupReply(packet);
						KexState = KexStateExchanging;
						break;
					case 33:
						if (KexState != KexStateExchanging)
						{
							throw new OpmlException(13003, "Received unexpected message SSH_MSG_KEX_DH_GEX_REPLY from server.");
						}
						HandleDhReply(packet);
						KexState = KexStateAwaitingNewKeys;
						break;
					default:
						return base.HandleUserAuthMessage(packet);
				}
			}
			else
			{
				if (GetMessageType(packet) != 31)
				{
					return base.HandleUserAuthMessage(packet);
				}
				if (KexState != KexStateNegotiated)
				{
					throw new OpmlException(13003, "Received unexpected message SSH_MSG_KEXDH_REPLY from server.");
				}
				HandleDhReply(packet);
				KexState = KexStateAwaitingNewKeys;
			}
			return true;
		}

		protected internal virtual void OnReconnectAttempt(string host, int port, int attempt, int remaining, int maxRetries, int interval, int reserved1, int reserved2, bool[] cancel)
		{
		}

		public override void RaiseConnectionError(int code, string text)
		{
			// The base handles the error first; the code and text then go to the channelEvents
			// status callback.
			base.RaiseConnectionError(code, text);
			if (channelEvents != null)
			{
				channelEvents.OnStatus(code, text);
			}
		}

		public override void RaiseStatus(string text, int code, string host, string extra)
		{
			// Only forwards text, code and host; the extra argument and the base class are not
			// used.
			if (channelEvents != null)
			{
				channelEvents.OnLog(text, code, host);
			}
		}

		/// <summary>
		/// After the base and the warning callback run, the session is marked unauthenticated and
		/// every channel entry is removed.
		/// </summary>
		public override void RaiseClosed(int code, string text)
		{
			base.RaiseClosed(code, text);
			if (channelEvents != null)
			{
				channelEvents.OnWarning(code, text);
			}
			authenticated = false;
			Hashtable channelTable = GetChannels();
			IEnumerator keys = HashtableUtil.GetKeys(channelTable);
			while (keys.MoveNext())
			{
				channelTable.Remove((string)keys.Current);
			}
		}

		public override void OnErrorReported(int code, string text)
		{
			if (channelEvents != null)
			{
				channelEvents.OnError(code, text);
			}
		}

		protected internal override void OnChannelClosed(ArmorStates channel)
		{
			if (channelEvents != null)
			{
				channelEvents.OnEnd("" + channel.GetId());
			}
		}

		protected internal override void OnChannelEof(ArmorStates channel)
		{
			if (channelEvents != null)
			{
				channelEvents.OnText("" + channel.GetId());
			}
		}

		protected internal override void OnChannelOpened(ArmorStates channel)
		{
			if (channelEvents != null)
			{
				channelEvents.OnBegin("" + channel.GetId());
			}
		}

		protected internal override void OnChannelData(ArmorStates channel, ByteBuffer data)
		{
			// The payload is read as a length-prefixed block before it is handed to OnData.
			if (channelEvents != null)
			{
				channelEvents.OnData(channel.GetChannelId(), data.ReadPrefixedBytes());
			}
		}

		protected internal override void OnChannelRequest(ArmorStates channel, string requestType, ByteBuffer data, bool[] accept)
		{
			if (channelEvents != null)
			{
				channelEvents.OnVerify(channel.GetChannelId(), requestType, data.ToArray(), accept);
			}
		}

		protected internal override void OnChannelExtendedData(ArmorStates channel, string dataType, ByteBuffer data)
		{
			if (channelEvents != null)
			{
				channelEvents.OnKey(channel.GetChannelId(), dataType, data.ToArray());
			}
		}

		/// <summary>
		/// The handler may overwrite token[0], and AuthenticateUser sends that answer.
		/// </summary>
		protected internal virtual void OnCustomPrompt(string[] token)
		{
			if (clientEvents != null)
			{
				clientEvents.OnList(token);
			}
		}

		/// <summary>
		/// The handler may change accept[0]. HandleDhReply reads it afterwards as the final
		/// decision.
		/// </summary>
		protected internal virtual void OnHostKeyPrompt(byte[] hostKey, string fingerprint, string keyAlgorithm, string certSubject, string certIssuer, string extra, bool[] accept)
		{
			if (clientEvents != null)
			{
				clientEvents.OnBlock(hostKey, fingerprint, keyAlgorithm, certSubject, certIssuer, extra, accept);
			}
		}

		protected internal override void LogMessage(string message)
		{
			if (clientEvents != null)
			{
				clientEvents.OnMessage(message);
			}
		}

		/// <summary>
		/// The handler writes its answer into response[0]. A null answer is replaced with "" by the
		/// callers in AuthenticateUser.
		/// </summary>
		protected internal virtual void OnKeyboardPrompt(string name, string instruction, string prompt, string[] response, bool echo)
		{
			if (clientEvents != null)
			{
				clientEvents.OnRecord(name, instruction, prompt, response, echo);
			}
		}

		/// <summary>
		/// Forwards a signing request to channelEvents. The handler marks it done through
		/// handled[0].
		/// </summary>
		protected internal override void OnSignature(string algorithm, string keyName, byte[] data, bool[] handled)
		{
			if (channelEvents != null)
			{
				channelEvents.OnSign(algorithm, keyName, data, handled);
			}
		}
	}
}
