/*
 * Exposes a proxy, certificate and session configuration surface over one SnppPagerClient
 * instance, which the class creates in its constructor and keeps in context.Owner. Nearly every
 * public method is a one-line pass-through, either to the owner itself, to its firewall settings
 * object, or to one of three certificate holders reached through GetClientCertificate, GetOwner
 * and GetCachedSslCertificate. Plain getters call straight through, while setters and actions
 * catch OpmlException and rethrow it wrapped in AgentWrapperException, and other exception types
 * pass through untouched. Integer enum values are turned into names and back by switch statements
 * and lazily built dictionaries. The class also implements IBaseSink, whose virtual methods
 * forward events to an optional ProxyListener.
 */
namespace Asn1Codec
{
	/// <summary>
	/// Holds no state of its own besides the listener and the context wrapper; everything readable
	/// through the getters lives in context.Owner, so all members other than the constructors,
	/// Dispose and SetListener need a live owner, and none of them should be called after Dispose
	/// has set the owner to null.
	/// </summary>
	public class ProxyClient2 : ProxyBase, IBaseSink, System.IDisposable
	{
		/// <summary>
		/// These four values are the only ones GetProxyTypeName and SetProxyTypeName understand: 0
		/// maps to "NONE", 1 to "TUNNEL", 2 to "SOCKS4" and 3 to "SOCKS5", and any other stored
		/// value makes GetProxyTypeName throw.
		/// </summary>
		public const int NoProxy = 0;
		public const int TunnelProxy = 1;
		public const int Socks4Proxy = 2;
		public const int Socks5Proxy = 3;
		
		/// <summary>
		/// Receiver for the IBaseSink callbacks at the end of the class; it may be null, in which
		/// case each callback does nothing.
		/// </summary>
		private ProxyListener listener;
		/// <summary>
		/// Carries the owning SnppPagerClient in its Owner field; Dispose clears that field, and
		/// every pass-through method dereferences it.
		/// </summary>
		private NextMonthsRange.PostBackContext context;
		
		/// <summary>
		/// Builds an instance with no listener, so callbacks are dropped until SetListener is
		/// called.
		/// </summary>
		public ProxyClient2() : this((ProxyListener) null) {
		}
		
		/// <summary>
		/// Creates the owner, passes this instance to it as both constructor arguments, then seeds
		/// its starting values; the listener is stored before the owner exists, so it is already in
		/// place when the owner is built.
		/// </summary>
		public ProxyClient2(ProxyListener listener) {
			this.context = new NextMonthsRange.PostBackContext();
			// Owner starts as null, so if the SnppPagerClient constructor throws OpmlException,
			// Owner stays null after the catch below.
			FileTransferClient none = null;
			this.context.Owner = none as SnppPagerClient;
			this.listener = null;
			// The listener argument may be null; the notify methods check for that before each
			// use.
			this.listener = listener;
			// Any OpmlException thrown while creating or seeding the owner is swallowed here, so
			// construction finishes even if only some of the starting values below were applied.
			try {
				ProxyClient2 self = this;
				// This instance is handed over twice, once per constructor parameter; the cast on
				// the next line narrows the FileTransferClient reference back to SnppPagerClient
				// so it fits the Owner field.
				FileTransferClient client = new SnppPagerClient(this, this);
				self.context.Owner = (SnppPagerClient) client;
				// These four calls are the same owner members used by SetHostName, SetProxyHeader,
				// SetProxyLabel and SetProxyScheme, so each of those values starts as the empty
				// string.
				this.context.Owner.SetCallerId("");
				this.context.Owner.ParseInteger("");
				this.context.Owner.SetPagerId("");
				this.context.Owner.WriteRaw("");
				// Connection mode 3 is what GetAuthModeName reports as "NONE", so a fresh instance
				// reads back GetAuthMode() == 3 and GetAuthModeName() == "NONE".
				this.context.Owner.SetConnectionMode(3);
				// The same setter SetProxyTimeout uses, so the timeout is 60 until a caller
				// changes it.
				this.context.Owner.SetTimeoutValue(60);
			} catch (OpmlException) {
			}
		}
		
		/// <summary>
		/// Disposes the owner once and then clears it; a second call finds Owner null and does
		/// nothing, so repeated Dispose calls are harmless.
		/// </summary>
		public void Dispose() {
			// Also skips work when the constructor failed to create an owner.
			bool disposed = this.context.Owner == null;
			if (!disposed) {
				this.context.Owner.Dispose();
				ProxyClient2 self = this;
				object none = null;
				// After this point every pass-through member would dereference a null Owner.
				self.context.Owner = (SnppPagerClient) none;
			}
		}
		
		/// <summary>
		/// Replaces or clears the callback receiver; passing null silences all five notify methods.
		/// </summary>
		public void SetListener(ProxyListener listener) {
			this.listener = listener;
		}
		
		/// <summary>
		/// Reads the owner's IsRunningOnMono, the string-returning member, while SetHostName below
		/// writes through SetCallerId.
		/// </summary>
		public string GetHostName() {
			return this.context.Owner.IsRunningOnMono();
		}
		
		/// <summary>
		/// Pattern shared by the setters: only OpmlException is caught, and it is wrapped as the
		/// inner cause of a new AgentWrapperException, so callers see one exception type for owner
		/// failures.
		/// </summary>
		public void SetHostName(string value) {
			try {
				this.context.Owner.SetCallerId(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		
		/// <summary>
		/// Forwards to ToCharSequence on the owner; this class has no matching getter for the
		/// value.
		/// </summary>
		public void SetPassword(string value) {
			try {
				this.context.Owner.ToCharSequence(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException)error);
			}
		}
		
		/// <summary>
		/// Reads IsConnected on the owner, while SetEnabled writes through StartConnection.
		/// </summary>
		public bool IsEnabled() {
			return this.context.Owner.IsConnected();
		}
		
		/// <summary>
		/// Passes the flag to StartConnection; whatever that starts or stops happens inside the
		/// owner, and its OpmlException comes back wrapped.
		/// </summary>
		public void SetEnabled(bool value) {
			try {
				this.context.Owner.StartConnection(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Replaces the owner's firewall settings with null; the proxy getters and setters below
		/// all call GetFirewallSettings() and then a member on its result.
		/// </summary>
		public void ClearCertificate() {
			try {
				this.context.Owner.SetFirewallSettings(null);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		/// <summary>
		/// Installs a new FirewallSettings instance in place of the current one, so values set
		/// earlier through SetProxyUser, SetProxyPort and the rest no longer apply to the owner.
		/// </summary>
		public void ResetCertificate() {
			try {
				this.context.Owner.SetFirewallSettings(new FirewallSettings());
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		/// <summary>
		/// Reports the firewall settings' auto-detect flag; SetAuthRequired writes the same flag.
		/// </summary>
		public bool IsAuthRequired() {
			return this.context.Owner.GetFirewallSettings().GetAutoDetect();
		}
		
		public void SetAuthRequired(bool value) {
			try {
				this.context.Owner.GetFirewallSettings().SetAutoDetect(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Returns the raw firewall type integer; GetProxyTypeName turns it into one of the four
		/// names paired with the constants at the top of the class.
		/// </summary>
		public int GetProxyType() {
			return this.context.Owner.GetFirewallSettings().GetFirewallType();
		}
		
		/// <summary>
		/// Converts the stored proxy type into its name, throwing for any value outside 0 to 3.
		/// </summary>
		public string GetProxyTypeName() {
			int type;
			object error;
			System.IComparable<string> name;
			try {
				type = this.GetProxyType();
				int current = type;
				// Example: a stored type of 2 matches Socks4Proxy and the method returns "SOCKS4";
				// a stored type of 7 falls to the default branch.
				switch (current) {
					case ProxyClient2.NoProxy:
						name = "NONE";
						break;
					case ProxyClient2.TunnelProxy:
						name = "TUNNEL";
						break;
					case ProxyClient2.Socks4Proxy:
						name = "SOCKS4";
						break;
					case ProxyClient2.Socks5Proxy:
						name = "SOCKS5";
						break;
					// The OpmlException thrown here is caught by this method's own handler and
					// surfaces as AgentWrapperException; its message is built by
					// MessageFormatter2.Format from the rejected value.
					default:
						throw new OpmlException(MessageFormatter2.Format<object, object, object>("The Enum value '", (object) type, "' is invalid.", 'Ʀ', 'Ư'));
				}
			} catch (OpmlException ex) {
				error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
			// Every branch that reaches here assigned a string literal, so this conversion returns
			// that string and never null.
			return name as string;
		}
		
		/// <summary>
		/// Stores any integer without range checking here, so a value outside 0 to 3 is accepted
		/// now and only rejected later by GetProxyTypeName.
		/// </summary>
		public void SetProxyType(int value) {
			try {
				this.context.Owner.GetFirewallSettings().SetFirewallType(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Maps a name to a proxy type constant and stores it through SetProxyType; null, a null
		/// normalized value, or an unmatched name all end in the exception at the bottom.
		/// </summary>
		public void SetProxyTypeName(string value) {
			object error;
			try {
				// Null is rejected before normalizing, with its own message distinct from the
				// invalid-name one.
				bool notNull = !(value == null);
				if (!notNull) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				// The input goes through NormalizeName before comparison, and the four tests below
				// compare that result, not the raw string, with StringsEqual.
				System.IComparable<string> normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 729, 655);
				System.Collections.Generic.IEnumerable<char> name = normalized as string;
				// If normalization yields null, all comparisons are skipped and the method reports
				// the original value as invalid.
				if (name != null) {
					// Example: a value that normalizes to "NONE" calls SetProxyType(0) and returns
					// at once; the tests run in the order NONE, TUNNEL, SOCKS4, SOCKS5 and stop at
					// the first match.
					bool isNone = MelmeTro.unauth_rst.StringsEqual<string, string>(name as string, "NONE", 405, 491);
					if (isNone) {
						this.SetProxyType(ProxyClient2.NoProxy);
						return;
					}
					bool isTunnel = MelmeTro.unauth_rst.StringsEqual<string, string>(name as string, "TUNNEL", 1014, 904);
					if (isTunnel) {
						this.SetProxyType(ProxyClient2.TunnelProxy);
						return;
					}
					bool isSocks4 = MelmeTro.unauth_rst.StringsEqual<string, string>(name as string, "SOCKS4", 13, 115);
					if (isSocks4) {
						this.SetProxyType(ProxyClient2.Socks4Proxy);
						return;
					}
					bool isSocks5 = MelmeTro.unauth_rst.StringsEqual<string, string>(name as string, "SOCKS5", 337, 303);
					if (isSocks5) {
						this.SetProxyType(ProxyClient2.Socks5Proxy);
						return;
					}
				}
				// Reached when no name matched; the message quotes the caller's original value,
				// not the normalized one.
				throw new OpmlException("The Enum string value '" + value + "' is invalid.");
			} catch (OpmlException ex) {
				// SetProxyType wraps its own failures already, so only the null and invalid-name
				// exceptions of this method are converted here.
				error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		
		/// <summary>
		/// Returns the firewall settings' host value; SetProxyUser writes the same field through
		/// SetHost.
		/// </summary>
		public string GetProxyUser() {
			return this.context.Owner.GetFirewallSettings().GetHost();
		}
		
		public void SetProxyUser(string value) {
			try {
				this.context.Owner.GetFirewallSettings().SetHost(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Reads GetPassword2, while SetProxyPassword writes through SetPassword on the same
		/// firewall settings object.
		/// </summary>
		public string GetProxyPassword() {
			return this.context.Owner.GetFirewallSettings().GetPassword2();
		}
		
		public void SetProxyPassword(string value) {
			try {
				this.context.Owner.GetFirewallSettings().SetPassword(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Reads GetRoot on the firewall settings, while SetProxyPort writes through SetPort.
		/// </summary>
		public int GetProxyPort() {
			return this.context.Owner.GetFirewallSettings().GetRoot();
		}
		
		public void SetProxyPort(int value) {
			try {
				this.context.Owner.GetFirewallSettings().SetPort(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		
		/// <summary>
		/// Returns the firewall settings' user value; SetProxyServer writes the same field through
		/// SetUser.
		/// </summary>
		public string GetProxyServer() {
			return this.context.Owner.GetFirewallSettings().GetUser();
		}
		
		public void SetProxyServer(string value) {
			try {
				this.context.Owner.GetFirewallSettings().SetUser(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Reads ReceiveLoop on the owner; there is no setter for this value in the class.
		/// </summary>
		public bool IsProxyEnabled() {
			return this.context.Owner.ReceiveLoop();
		}
		
		/// <summary>
		/// Read-only pass-through to the owner's IsSecurityBypassed, which returns a string here.
		/// </summary>
		public string GetProxyDomain() {
			return this.context.Owner.IsSecurityBypassed();
		}
		
		/// <summary>
		/// Paired with SetProxyRealm; both read and write the owner's local host value.
		/// </summary>
		public string GetProxyRealm() {
			return this.context.Owner.GetLocalHost();
		}
		
		public void SetProxyRealm(string value) {
			try {
				this.context.Owner.SetLocalHost(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Reads GetThreadCulture, while SetProxyHeader writes through ParseInteger, the member the
		/// constructor seeds with an empty string.
		/// </summary>
		public string GetProxyHeader() {
			return this.context.Owner.GetThreadCulture();
		}
		
		public void SetProxyHeader(string value) {
			try {
				this.context.Owner.ParseInteger(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Reads AreEventsSynchronized, while SetProxyLabel writes through SetPagerId.
		/// </summary>
		public string GetProxyLabel() {
			return this.context.Owner.AreEventsSynchronized();
		}
		
		public void SetProxyLabel(string value) {
			try {
				this.context.Owner.SetPagerId(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Reads GetSessionObject, while SetProxyScheme writes through WriteRaw.
		/// </summary>
		public string GetProxyScheme() {
			return this.context.Owner.GetSessionObject();
		}
		
		public void SetProxyScheme(string value) {
			try {
				this.context.Owner.WriteRaw(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Reads GetRecordFile, while SetProxyFlags writes through SetConnectTimeout, so a value
		/// stored by the setter is not what this getter reads.
		/// </summary>
		public int GetProxyFlags() {
			return this.context.Owner.GetRecordFile();
		}
		
		/// <summary>
		/// Passes the integer to SetConnectTimeout with no range check here.
		/// </summary>
		public void SetProxyFlags(int value) {
			try {
				this.context.Owner.SetConnectTimeout(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Client credential group: each method from here to SetProxyCredentialBlobPairAndFlag
		/// builds a CertificateHolder, or null, and hands it to SetClientCertificate, replacing the
		/// whole client certificate; the GetClientCertificate accessors below then read from that
		/// holder.
		/// </summary>
		public void ClearProxyCredential() {
			try {
				this.context.Owner.SetClientCertificate(null);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// The parameterless CertificateHolder gives an empty holder, unlike ClearProxyCredential,
		/// which leaves the owner with null.
		/// </summary>
		public void ResetProxyCredential() {
			try {
				this.context.Owner.SetClientCertificate(new CertificateHolder());
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		/// <summary>
		/// The overloads differ only in which CertificateHolder constructor they call; the flag,
		/// when present, is always the last argument.
		/// </summary>
		public void SetProxyCredentialFlag(bool flag) {
			try {
				this.context.Owner.SetClientCertificate(new CertificateHolder(flag));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		
		public void SetProxyCredentialName(string name) {
			try {
				this.context.Owner.SetClientCertificate(new CertificateHolder(name));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		
		public void SetProxyCredentialNameAndFlag(string name, bool flag) {
			try {
				this.context.Owner.SetClientCertificate(new CertificateHolder(name, flag));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		/// <summary>
		/// Null data is passed on as null; a non-null array first goes through
		/// EncryptingStream.CloneValue and the result is cast back to byte[] before the holder is
		/// built.
		/// </summary>
		public void SetProxyCredentialData(byte[] data) {
			try {
				// The two integer arguments to CloneValue vary from call to call across the class;
				// they are passed as they stand.
				this.context.Owner.SetClientCertificate(new CertificateHolder((data == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(data, 146, 213))));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetProxyCredentialDataAndFlag(byte[] data, bool flag) {
			try {
				this.context.Owner.SetClientCertificate(new CertificateHolder((data == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(data, 184, 255)), flag));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Store type, store path or name, password and subject are forwarded unchanged; the
		/// integer store type uses the same 0 to 17 numbering that
		/// GetClientCertificateStoreTypeName names.
		/// </summary>
		public void SetProxyCredentialFull(int storeType, string store, string password, string subject) {
			try {
				this.context.Owner.SetClientCertificate(new CertificateHolder(storeType, store, password, subject));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetProxyCredentialFullAndFlag(int storeType, string store, string password, string subject, bool flag) {
			try {
				this.context.Owner.SetClientCertificate(new CertificateHolder(storeType, store, password, subject, flag));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Same as the full overload, but the last value is an encoded byte array rather than a
		/// subject string, with the same null handling as the data overloads.
		/// </summary>
		public void SetProxyCredentialFullData(int storeType, string store, string password, byte[] encoded) {
			try {
				this.context.Owner.SetClientCertificate(new CertificateHolder(storeType, store, password, (encoded == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 876, 811))));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		public void SetProxyCredentialFullDataAndFlag(int storeType, string store, string password, byte[] encoded, bool flag) {
			try {
				this.context.Owner.SetClientCertificate(new CertificateHolder(storeType, store, password, (encoded == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 147, 212)), flag));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		
		/// <summary>
		/// Here the store itself arrives as bytes instead of a path, again passed through
		/// CloneValue when non-null.
		/// </summary>
		public void SetProxyCredentialBlobFull(int storeType, byte[] storeData, string password, string subject) {
			try {
				this.context.Owner.SetClientCertificate(new CertificateHolder(storeType, (storeData == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(storeData, 759, 688)), password, subject));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetProxyCredentialBlobFullAndFlag(int storeType, byte[] storeData, string password, string subject, bool flag) {
			try {
				this.context.Owner.SetClientCertificate(new CertificateHolder(storeType, (storeData == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(storeData, 225, 166)), password, subject, flag));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		
		/// <summary>
		/// Both the store bytes and the encoded bytes get the null check and CloneValue step
		/// independently, so either may be null without affecting the other.
		/// </summary>
		public void SetProxyCredentialBlobPair(int storeType, byte[] storeData, string password, byte[] encoded) {
			try {
				this.context.Owner.SetClientCertificate(new CertificateHolder(storeType, (storeData == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(storeData, 319, 376)), password, (encoded == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 809, 878))));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		public void SetProxyCredentialBlobPairAndFlag(int storeType, byte[] storeData, string password, byte[] encoded, bool flag) {
			try {
				this.context.Owner.SetClientCertificate(new CertificateHolder(storeType, (storeData == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(storeData, 262, 321)), password, (encoded == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 707, 644)), flag));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// From here, each client certificate accessor calls GetClientCertificate() again and
		/// forwards one member; this one returns GetEffectiveDate.
		/// </summary>
		public string GetClientCertificateSubject() {
			return this.context.Owner.GetClientCertificate().GetEffectiveDate();
		}
		
		/// <summary>
		/// Returns whatever array GetEncoded hands back; the setters apply CloneValue on the way
		/// in, but this getter does no such step on the way out.
		/// </summary>
		public byte[] GetClientCertificateRaw() {
			return this.context.Owner.GetClientCertificate().GetEncoded();
		}
		
		/// <summary>
		/// Replaces the encoded bytes of the current client certificate holder rather than
		/// installing a new holder, so other holder values stay as they were.
		/// </summary>
		public void SetClientCertificateRaw(byte[] value) {
			try {
				this.context.Owner.GetClientCertificate().SetEncoded((value == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(value, 1019, 956)));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		
		/// <summary>
		/// The slice is taken by BufferHelper.CopyRange from data, offset and length with no bounds
		/// check in this class.
		/// </summary>
		public void SetClientCertificateRawSegment(byte[] data, int offset, int length) {
			try {
				this.context.Owner.GetClientCertificate().SetEncoded(BufferHelper.CopyRange(data, offset, length));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		/// <summary>
		/// The text is turned into bytes by BufferHelper.ToBytes before being stored as the encoded
		/// value.
		/// </summary>
		public void SetClientCertificateRawText(string text) {
			try {
				this.context.Owner.GetClientCertificate().SetEncoded(BufferHelper.ToBytes(text));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Returns GetExpirationDate of the client certificate holder; the IEquatable local only
		/// holds the string until the conversion back.
		/// </summary>
		public string GetClientCertificateThumbprint() {
			System.IEquatable<string> result = this.context.Owner.GetClientCertificate().GetExpirationDate();
			return result as string;
		}
		
		public string GetClientCertificateSerial() {
			return this.context.Owner.GetClientCertificate().GetExtendedKeyUsage();
		}
		
		/// <summary>
		/// Writes through SetExtendedKeyUsage, the same member GetClientCertificateSerial reads.
		/// </summary>
		public void SetClientCertificateFile(string value) {
			try {
				this.context.Owner.GetClientCertificate().SetExtendedKeyUsage(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Returns GetFingerprint; the next getter returns GetIssuer.
		/// </summary>
		public string GetClientCertificateIssuer() {
			return this.context.Owner.GetClientCertificate().GetFingerprint();
		}
		
		public string GetClientCertificateName() {
			return this.context.Owner.GetClientCertificate().GetIssuer();
		}
		
		public string GetClientCertificateAlias() {
			return this.context.Owner.GetClientCertificate().GetPrivateKey();
		}
		
		/// <summary>
		/// True when the client certificate holder's HasPrivateKey reports true.
		/// </summary>
		public bool IsClientCertificateValid() {
			return this.context.Owner.GetClientCertificate().HasPrivateKey();
		}
		
		/// <summary>
		/// Reads GetPrivateKeyContainer, while SetClientCertificatePassword writes
		/// SetPublicKeyAlgorithm, which GetClientCertificateStore reads.
		/// </summary>
		public string GetClientCertificatePassword() {
			return this.context.Owner.GetClientCertificate().GetPrivateKeyContainer();
		}
		
		public string GetClientCertificateKeyId() {
			return this.context.Owner.GetClientCertificate().GetPublicKey();
		}
		
		public string GetClientCertificateStore() {
			return this.context.Owner.GetClientCertificate().GetPublicKeyAlgorithm();
		}
		
		/// <summary>
		/// Writes the public key algorithm field of the client certificate holder.
		/// </summary>
		public void SetClientCertificatePassword(string value) {
			try {
				this.context.Owner.GetClientCertificate().SetPublicKeyAlgorithm(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public int GetClientCertificateFormat() {
			return this.context.Owner.GetClientCertificate().GetPublicKeyLength();
		}
		
		public string GetClientCertificateAlgorithm() {
			return this.context.Owner.GetClientCertificate().GetSerialNumber();
		}
		
		public string GetClientCertificateUsage() {
			return this.context.Owner.GetClientCertificate().GetSignatureAlgorithm();
		}
		
		/// <summary>
		/// Returns the holder's store bytes as given by GetStore; the three setters below replace
		/// them.
		/// </summary>
		public byte[] GetClientCertificateKey() {
			return this.context.Owner.GetClientCertificate().GetStore();
		}
		
		/// <summary>
		/// Null passes through as null; otherwise the array goes through CloneValue before
		/// SetStore.
		/// </summary>
		public void SetClientCertificateKey(byte[] value) {
			try {
				this.context.Owner.GetClientCertificate().SetStore((value == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(value, 659, 724)));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetClientCertificateKeySegment(byte[] data, int offset, int length) {
			try {
				this.context.Owner.GetClientCertificate().SetStore(BufferHelper.CopyRange(data, offset, length));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		public void SetClientCertificateKeyText(string text) {
			try {
				this.context.Owner.GetClientCertificate().SetStore(BufferHelper.ToBytes(text));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		
		/// <summary>
		/// Reads GetStorePassword; SetClientCertificateLocation writes the same field.
		/// </summary>
		public string GetClientCertificateExtension() {
			return this.context.Owner.GetClientCertificate().GetStorePassword();
		}
		
		public void SetClientCertificateLocation(string value) {
			try {
				this.context.Owner.GetClientCertificate().SetStorePassword(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Raw store type number of the client certificate; the name methods below translate it.
		/// </summary>
		public int GetClientCertificateStoreType() {
			return this.context.Owner.GetClientCertificate().GetStoreType();
		}
		
		/// <summary>
		/// Converts the client certificate store type into its name using the fixed 0 to 17 table
		/// also used for server and signing certificates.
		/// </summary>
		public string GetClientCertificateStoreTypeName() {
			int storeType;
			object error, name;
			try {
				storeType = this.GetClientCertificateStoreType();
				int current = storeType;
				switch (current) {
					case 0:
						name = "USER";
						break;
					case 1:
						name = "MACHINE";
						break;
					case 2:
						name = "PFXFILE";
						break;
					case 3:
						name = "PFXBLOB";
						break;
					case 4:
						name = "JKSFILE";
						break;
					case 5:
						name = "JKSBLOB";
						break;
					case 6:
						name = "PEMKEY_FILE";
						break;
					case 7:
						name = "PEMKEY_BLOB";
						break;
					case 8:
						name = "PUBLIC_KEY_FILE";
						break;
					case 9:
						name = "PUBLIC_KEY_BLOB";
						break;
					case 10:
						name = "SSHPUBLIC_KEY_BLOB";
						break;
					case 11:
						name = "P7BFILE";
						break;
					case 12:
						name = "P7BBLOB";
						break;
					case 13:
						name = "SSHPUBLIC_KEY_FILE";
						break;
					case 14:
						name = "PPKFILE";
						break;
					case 15:
						name = "PPKBLOB";
						break;
					case 16:
						name = "XMLFILE";
						break;
					case 17:
						name = "XMLBLOB";
						break;
					// Values below 0 or above 17 land here and come back as AgentWrapperException
					// through the handler below.
					default:
						throw new OpmlException(MessageFormatter2.Format<object, object, object>("The Enum value '", (object) storeType, "' is invalid.", 'ȯ', 'Ȧ'));
				}
			} catch (OpmlException ex) {
				error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
			return name as string;
		}
		
		public void SetClientCertificateStoreType(int value) {
			try {
				this.context.Owner.GetClientCertificate().SetStoreType(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		
		/// <summary>
		/// Accepts a store type name, rejects null, normalizes it, looks it up in a cached table
		/// and stores the matching number through SetClientCertificateStoreType.
		/// </summary>
		public void SetClientCertificateStoreTypeName(string value) {
			object error;
			try {
				bool notNull = !(value == null);
				if (!notNull) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				// The dictionary lookup below uses the normalized string, so only a normalization
				// result that exactly matches one of the 18 keys is accepted.
				System.IComparable<string> normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 311, 353);
				System.Collections.Generic.IEnumerable<char> name = normalized as string;
				if (name != null) {
					// The name table is built on first use and kept in the static
					// EnumCache.ClientStoreTypes field, so later calls skip construction.
					bool missing = (EnumCache.ClientStoreTypes == null);
					if (missing) {
						// Capacity 18 matches the 18 names added below, numbered 0 through 17 in
						// the same order as the switch in GetClientCertificateStoreTypeName, so a
						// name and its number map both ways.
						System.Collections.Generic.Dictionary<string, int> storeTypes = new System.Collections.Generic.Dictionary<string, int>(18);
						storeTypes.Add("USER", 0);
						storeTypes.Add("MACHINE", 1);
						storeTypes.Add("PFXFILE", 2);
						storeTypes.Add("PFXBLOB", 3);
						storeTypes.Add("JKSFILE", 4);
						storeTypes.Add("JKSBLOB", 5);
						storeTypes.Add("PEMKEY_FILE", 6);
						storeTypes.Add("PEMKEY_BLOB", 7);
						storeTypes.Add("PUBLIC_KEY_FILE", 8);
						storeTypes.Add("PUBLIC_KEY_BLOB", 9);
						storeTypes.Add("SSHPUBLIC_KEY_BLOB", 10);
						storeTypes.Add("P7BFILE", 11);
						storeTypes.Add("P7BBLOB", 12);
						storeTypes.Add("SSHPUBLIC_KEY_FILE", 13);
						storeTypes.Add("PPKFILE", 14);
						storeTypes.Add("PPKBLOB", 15);
						storeTypes.Add("XMLFILE", 16);
						storeTypes.Add("XMLBLOB", 17);
						EnumCache.ClientStoreTypes = storeTypes;
					}
					int storeType;
					// Dictionary lookups with the default comparer are ordinal and case-sensitive:
					// "PFXFILE" finds 2, while "pfxfile" is found only if NormalizeName turns it
					// into "PFXFILE".
					bool found = EnumCache.ClientStoreTypes.TryGetValue(name as string, out storeType);
					if (found) {
						// Every value the table holds has a case here, and each passes the same
						// number on; example: "JKSBLOB" gives 5 and calls
						// SetClientCertificateStoreType(5).
						switch (storeType) {
							case 0:
								this.SetClientCertificateStoreType(0);
								return;
							case 1:
								this.SetClientCertificateStoreType(1);
								return;
							case 2:
								this.SetClientCertificateStoreType(2);
								return;
							case 3:
								this.SetClientCertificateStoreType(3);
								return;
							case 4:
								this.SetClientCertificateStoreType(4);
								return;
							case 5:
								this.SetClientCertificateStoreType(5);
								return;
							case 6:
								this.SetClientCertificateStoreType(6);
								return;
							case 7:
								this.SetClientCertificateStoreType(7);
								return;
							case 8:
								this.SetClientCertificateStoreType(8);
								return;
							case 9:
								this.SetClientCertificateStoreType(9);
								return;
							case 10:
								this.SetClientCertificateStoreType(10);
								return;
							case 11:
								this.SetClientCertificateStoreType(11);
								return;
							case 12:
								this.SetClientCertificateStoreType(12);
								return;
							case 13:
								this.SetClientCertificateStoreType(13);
								return;
							case 14:
								this.SetClientCertificateStoreType(14);
								return;
							case 15:
								this.SetClientCertificateStoreType(15);
								return;
							case 16:
								this.SetClientCertificateStoreType(16);
								return;
							case 17:
								this.SetClientCertificateStoreType(17);
								return;
						}
					}
				}
				// Reached for a null normalized value or a name not in the table; the message is
				// built by MessageFormatter.FormatMessage from the caller's original value.
				throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", value, "' is invalid.", '̥', 777));
			} catch (OpmlException ex) {
				error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		
		/// <summary>
		/// Returns GetSubject; SetClientCertificateAccess writes the same subject field.
		/// </summary>
		public string GetClientCertificateAccess() {
			return this.context.Owner.GetClientCertificate().GetSubject();
		}
		
		public void SetClientCertificateAccess(string value) {
			try {
				this.context.Owner.GetClientCertificate().SetSubject(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public string GetClientCertificateDigest() {
			return this.context.Owner.GetClientCertificate().GetSubjectAltNames();
		}
		
		public string GetClientCertificateSignature() {
			return this.context.Owner.GetClientCertificate().GetThumbprintMd5();
		}
		
		public string GetClientCertificateHash() {
			return this.context.Owner.GetClientCertificate().GetThumbprintSha1();
		}
		
		public string GetClientCertificateOwner() {
			return this.context.Owner.GetClientCertificate().GetThumbprintSha256();
		}
		
		public string GetClientCertificateIssuerName() {
			return this.context.Owner.GetClientCertificate().GetUsage();
		}
		
		/// <summary>
		/// Writes SetUsage, the field GetClientCertificateIssuerName reads.
		/// </summary>
		public void SetClientCertificateOwner(string value) {
			try {
				this.context.Owner.GetClientCertificate().SetUsage(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Reads GetUsageFlags; SetClientCertificateVersion writes the same integer.
		/// </summary>
		public int GetClientCertificateVersion() {
			return this.context.Owner.GetClientCertificate().GetUsageFlags();
		}
		
		public void SetClientCertificateVersion(int value) {
			try {
				this.context.Owner.GetClientCertificate().SetUsageFlags(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public string GetClientCertificateComment() {
			return this.context.Owner.GetClientCertificate().GetVersion();
		}
		
		/// <summary>
		/// Server credential group: these methods mirror the client group but install the holder
		/// through SetOwner, and the GetServerCertificate accessors read it back through GetOwner.
		/// </summary>
		public void ClearRemoteCredential() {
			try {
				this.context.Owner.SetOwner(null);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Installs an empty holder, in contrast to ClearRemoteCredential, which sets null.
		/// </summary>
		public void ResetRemoteCredential() {
			try {
				this.context.Owner.SetOwner(new CertificateHolder());
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Overloads differ only in the CertificateHolder constructor used, with the same
		/// null-then-CloneValue handling of byte arrays as the client group.
		/// </summary>
		public void SetRemoteCredentialFlag(bool flag) {
			try {
				this.context.Owner.SetOwner(new CertificateHolder(flag));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetRemoteCredentialName(string name) {
			try {
				this.context.Owner.SetOwner(new CertificateHolder(name));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetRemoteCredentialNameAndFlag(string name, bool flag) {
			try {
				this.context.Owner.SetOwner(new CertificateHolder(name, flag));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// A null array stays null; otherwise CloneValue is applied before the holder is built.
		/// </summary>
		public void SetRemoteCredentialData(byte[] data) {
			try {
				this.context.Owner.SetOwner(new CertificateHolder((data == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(data, 1009, 950))));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		public void SetRemoteCredentialDataAndFlag(byte[] data, bool flag) {
			try {
				this.context.Owner.SetOwner(new CertificateHolder((data == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(data, 896, 967)), flag));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Store type follows the 0 to 17 numbering named by GetServerCertificateStoreTypeName.
		/// </summary>
		public void SetRemoteCredentialFull(int storeType, string store, string password, string subject) {
			try {
				this.context.Owner.SetOwner(new CertificateHolder(storeType, store, password, subject));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetRemoteCredentialFullAndFlag(int storeType, string store, string password, string subject, bool flag) {
			try {
				this.context.Owner.SetOwner(new CertificateHolder(storeType, store, password, subject, flag));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		public void SetRemoteCredentialFullData(int storeType, string store, string password, byte[] encoded) {
			try {
				this.context.Owner.SetOwner(new CertificateHolder(storeType, store, password, (encoded == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 457, 398))));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetRemoteCredentialFullDataAndFlag(int storeType, string store, string password, byte[] encoded, bool flag) {
			try {
				this.context.Owner.SetOwner(new CertificateHolder(storeType, store, password, (encoded == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 830, 889)), flag));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Store contents arrive as bytes; a null array is passed on as null without calling
		/// CloneValue.
		/// </summary>
		public void SetRemoteCredentialBlobFull(int storeType, byte[] storeData, string password, string subject) {
			try {
				this.context.Owner.SetOwner(new CertificateHolder(storeType, (storeData == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(storeData, 687, 744)), password, subject));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		public void SetRemoteCredentialBlobFullAndFlag(int storeType, byte[] storeData, string password, string subject, bool flag) {
			try {
				this.context.Owner.SetOwner(new CertificateHolder(storeType, (storeData == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(storeData, 896, 967)), password, subject, flag));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetRemoteCredentialBlobPair(int storeType, byte[] storeData, string password, byte[] encoded) {
			try {
				this.context.Owner.SetOwner(new CertificateHolder(storeType, (storeData == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(storeData, 252, 187)), password, (encoded == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 720, 663))));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		public void SetRemoteCredentialBlobPairAndFlag(int storeType, byte[] storeData, string password, byte[] encoded, bool flag) {
			try {
				this.context.Owner.SetOwner(new CertificateHolder(storeType, (storeData == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(storeData, 140, 203)), password, (encoded == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(encoded, 598, 529)), flag));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Each server certificate accessor calls GetOwner() afresh and forwards one member,
		/// matching the client accessor of the same suffix.
		/// </summary>
		public string GetServerCertificateSubject() {
			return this.context.Owner.GetOwner().GetEffectiveDate();
		}
		
		public byte[] GetServerCertificateRaw() {
			return this.context.Owner.GetOwner().GetEncoded();
		}
		
		/// <summary>
		/// Replaces only the encoded bytes of the current server holder, applying CloneValue to
		/// non-null input.
		/// </summary>
		public void SetServerCertificateRaw(byte[] value) {
			try {
				this.context.Owner.GetOwner().SetEncoded((value == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(value, 19, 84)));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		public void SetServerCertificateRawSegment(byte[] data, int offset, int length) {
			try {
				this.context.Owner.GetOwner().SetEncoded(BufferHelper.CopyRange(data, offset, length));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetServerCertificateRawText(string text) {
			try {
				this.context.Owner.GetOwner().SetEncoded(BufferHelper.ToBytes(text));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Returns GetExpirationDate of the server holder, converted from the IEquatable local back
		/// to string.
		/// </summary>
		public string GetServerCertificateThumbprint() {
			System.IEquatable<string> result = this.context.Owner.GetOwner().GetExpirationDate();
			return result as string;
		}
		
		public string GetServerCertificateSerial() {
			return this.context.Owner.GetOwner().GetExtendedKeyUsage();
		}
		
		public void SetServerCertificateFile(string value) {
			try {
				this.context.Owner.GetOwner().SetExtendedKeyUsage(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public string GetServerCertificateIssuer() {
			return this.context.Owner.GetOwner().GetFingerprint();
		}
		
		public string GetServerCertificateName() {
			return this.context.Owner.GetOwner().GetIssuer();
		}
		
		public string GetServerCertificateAlias() {
			return this.context.Owner.GetOwner().GetPrivateKey();
		}
		
		/// <summary>
		/// True when the server holder's HasPrivateKey reports true.
		/// </summary>
		public bool IsServerCertificateValid() {
			return this.context.Owner.GetOwner().HasPrivateKey();
		}
		
		public string GetServerCertificatePassword() {
			return this.context.Owner.GetOwner().GetPrivateKeyContainer();
		}
		
		public string GetServerCertificateKeyId() {
			return this.context.Owner.GetOwner().GetPublicKey();
		}
		
		public string GetServerCertificateStore() {
			return this.context.Owner.GetOwner().GetPublicKeyAlgorithm();
		}
		
		public void SetServerCertificatePassword(string value) {
			try {
				this.context.Owner.GetOwner().SetPublicKeyAlgorithm(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public int GetServerCertificateFormat() {
			return this.context.Owner.GetOwner().GetPublicKeyLength();
		}
		
		public string GetServerCertificateAlgorithm() {
			return this.context.Owner.GetOwner().GetSerialNumber();
		}
		
		public string GetServerCertificateUsage() {
			return this.context.Owner.GetOwner().GetSignatureAlgorithm();
		}
		
		/// <summary>
		/// Returns GetStore of the server holder as-is; the setters below replace it.
		/// </summary>
		public byte[] GetServerCertificateKey() {
			return this.context.Owner.GetOwner().GetStore();
		}
		
		public void SetServerCertificateKey(byte[] value) {
			try {
				this.context.Owner.GetOwner().SetStore((value == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(value, 981, 914)));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetServerCertificateKeySegment(byte[] data, int offset, int length) {
			try {
				this.context.Owner.GetOwner().SetStore(BufferHelper.CopyRange(data, offset, length));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		public void SetServerCertificateKeyText(string text) {
			try {
				this.context.Owner.GetOwner().SetStore(BufferHelper.ToBytes(text));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public string GetServerCertificateExtension() {
			return this.context.Owner.GetOwner().GetStorePassword();
		}
		
		public void SetServerCertificateLocation(string value) {
			try {
				this.context.Owner.GetOwner().SetStorePassword(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Raw server store type, translated by the next method.
		/// </summary>
		public int GetServerCertificateStoreType() {
			return this.context.Owner.GetOwner().GetStoreType();
		}
		
		/// <summary>
		/// Same 0 to 17 table as the client version; example: a stored 13 returns
		/// "SSHPUBLIC_KEY_FILE", and 18 or -1 throw.
		/// </summary>
		public string GetServerCertificateStoreTypeName() {
			int storeType;
			object error;
			System.IEquatable<string> name;
			try {
				storeType = this.GetServerCertificateStoreType();
				int current = storeType;
				switch (current) {
					case 0:
						name = "USER";
						break;
					case 1:
						name = "MACHINE";
						break;
					case 2:
						name = "PFXFILE";
						break;
					case 3:
						name = "PFXBLOB";
						break;
					case 4:
						name = "JKSFILE";
						break;
					case 5:
						name = "JKSBLOB";
						break;
					case 6:
						name = "PEMKEY_FILE";
						break;
					case 7:
						name = "PEMKEY_BLOB";
						break;
					case 8:
						name = "PUBLIC_KEY_FILE";
						break;
					case 9:
						name = "PUBLIC_KEY_BLOB";
						break;
					case 10:
						name = "SSHPUBLIC_KEY_BLOB";
						break;
					case 11:
						name = "P7BFILE";
						break;
					case 12:
						name = "P7BBLOB";
						break;
					case 13:
						name = "SSHPUBLIC_KEY_FILE";
						break;
					case 14:
						name = "PPKFILE";
						break;
					case 15:
						name = "PPKBLOB";
						break;
					case 16:
						name = "XMLFILE";
						break;
					case 17:
						name = "XMLBLOB";
						break;
					default:
						throw new OpmlException(MessageFormatter2.Format<object, object, object>("The Enum value '", (object) storeType, "' is invalid.", 'Ț', 'ȓ'));
				}
			} catch (OpmlException ex) {
				error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
			return (string) name;
		}
		
		public void SetServerCertificateStoreType(int value) {
			try {
				this.context.Owner.GetOwner().SetStoreType(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		/// <summary>
		/// Same flow as SetClientCertificateStoreTypeName, but with its own cache field and storing
		/// through SetServerCertificateStoreType.
		/// </summary>
		public void SetServerCertificateStoreTypeName(string value) {
			object error;
			try {
				bool notNull = !(value == null);
				if (!notNull) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				// Normalization happens before the cache lookup, so the stored keys must match its
				// output exactly.
				System.IComparable<string> normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 264, 350);
				System.IComparable<string> name = normalized;
				if (name != null) {
					// Uses EnumCache.ServerStoreTypes, separate from the client and signing caches
					// though built with identical contents.
					bool missing = (EnumCache.ServerStoreTypes == null);
					if (missing) {
						System.Collections.Generic.Dictionary<string, int> storeTypes = new System.Collections.Generic.Dictionary<string, int>(18);
						storeTypes.Add("USER", 0);
						storeTypes.Add("MACHINE", 1);
						storeTypes.Add("PFXFILE", 2);
						storeTypes.Add("PFXBLOB", 3);
						storeTypes.Add("JKSFILE", 4);
						storeTypes.Add("JKSBLOB", 5);
						storeTypes.Add("PEMKEY_FILE", 6);
						storeTypes.Add("PEMKEY_BLOB", 7);
						storeTypes.Add("PUBLIC_KEY_FILE", 8);
						storeTypes.Add("PUBLIC_KEY_BLOB", 9);
						storeTypes.Add("SSHPUBLIC_KEY_BLOB", 10);
						storeTypes.Add("P7BFILE", 11);
						storeTypes.Add("P7BBLOB", 12);
						storeTypes.Add("SSHPUBLIC_KEY_FILE", 13);
						storeTypes.Add("PPKFILE", 14);
						storeTypes.Add("PPKBLOB", 15);
						storeTypes.Add("XMLFILE", 16);
						storeTypes.Add("XMLBLOB", 17);
						EnumCache.ServerStoreTypes = storeTypes;
					}
					int storeType;
					// The normalized value is converted to string for the lookup; a match yields a
					// number from 0 to 17.
					bool found = EnumCache.ServerStoreTypes.TryGetValue(name as string, out storeType);
					if (found) {
						switch (storeType) {
							case 0:
								this.SetServerCertificateStoreType(0);
								return;
							case 1:
								this.SetServerCertificateStoreType(1);
								return;
							case 2:
								this.SetServerCertificateStoreType(2);
								return;
							case 3:
								this.SetServerCertificateStoreType(3);
								return;
							case 4:
								this.SetServerCertificateStoreType(4);
								return;
							case 5:
								this.SetServerCertificateStoreType(5);
								return;
							case 6:
								this.SetServerCertificateStoreType(6);
								return;
							case 7:
								this.SetServerCertificateStoreType(7);
								return;
							case 8:
								this.SetServerCertificateStoreType(8);
								return;
							case 9:
								this.SetServerCertificateStoreType(9);
								return;
							case 10:
								this.SetServerCertificateStoreType(10);
								return;
							case 11:
								this.SetServerCertificateStoreType(11);
								return;
							case 12:
								this.SetServerCertificateStoreType(12);
								return;
							case 13:
								this.SetServerCertificateStoreType(13);
								return;
							case 14:
								this.SetServerCertificateStoreType(14);
								return;
							case 15:
								this.SetServerCertificateStoreType(15);
								return;
							case 16:
								this.SetServerCertificateStoreType(16);
								return;
							case 17:
								this.SetServerCertificateStoreType(17);
								return;
						}
					}
				}
				// An unknown or null normalized name ends here and is wrapped by the handler
				// below.
				throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", value, "' is invalid.", 'r', 94));
			} catch (OpmlException ex) {
				error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		
		public string GetServerCertificateAccess() {
			return this.context.Owner.GetOwner().GetSubject();
		}
		
		public void SetServerCertificateAccess(string value) {
			try {
				this.context.Owner.GetOwner().SetSubject(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public string GetServerCertificateDigest() {
			return this.context.Owner.GetOwner().GetSubjectAltNames();
		}
		
		public string GetServerCertificateSignature() {
			return this.context.Owner.GetOwner().GetThumbprintMd5();
		}
		
		public string GetServerCertificateHash() {
			return this.context.Owner.GetOwner().GetThumbprintSha1();
		}
		
		public string GetServerCertificateOwner() {
			return this.context.Owner.GetOwner().GetThumbprintSha256();
		}
		
		public string GetServerCertificateIssuerName() {
			return this.context.Owner.GetOwner().GetUsage();
		}
		
		public void SetServerCertificateOwner(string value) {
			try {
				this.context.Owner.GetOwner().SetUsage(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		public int GetServerCertificateVersion() {
			return this.context.Owner.GetOwner().GetUsageFlags();
		}
		
		public void SetServerCertificateVersion(int value) {
			try {
				this.context.Owner.GetOwner().SetUsageFlags(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public string GetServerCertificateComment() {
			return this.context.Owner.GetOwner().GetVersion();
		}
		
		/// <summary>
		/// Reads IsModeActive on the owner; SetSessionActive writes the same value through
		/// SetModeActive.
		/// </summary>
		public bool IsSessionActive() {
			return this.context.Owner.IsModeActive();
		}
		
		public void SetSessionActive(bool value) {
			try {
				this.context.Owner.SetModeActive(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Signing certificate group: every accessor from here reads or changes the holder returned
		/// by GetCachedSslCertificate; unlike the other two groups, this class has no method that
		/// swaps in a new holder.
		/// </summary>
		public string GetSigningCertificateSubject() {
			return this.context.Owner.GetCachedSslCertificate().GetEffectiveDate();
		}
		
		public byte[] GetSigningCertificateRaw() {
			return this.context.Owner.GetCachedSslCertificate().GetEncoded();
		}
		
		/// <summary>
		/// Replaces only the encoded bytes of the cached holder, with CloneValue applied to
		/// non-null input.
		/// </summary>
		public void SetSigningCertificateRaw(byte[] value) {
			try {
				this.context.Owner.GetCachedSslCertificate().SetEncoded((value == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(value, 978, 917)));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetSigningCertificateRawSegment(byte[] data, int offset, int length) {
			try {
				this.context.Owner.GetCachedSslCertificate().SetEncoded(BufferHelper.CopyRange(data, offset, length));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetSigningCertificateRawText(string text) {
			try {
				this.context.Owner.GetCachedSslCertificate().SetEncoded(BufferHelper.ToBytes(text));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Returns GetExpirationDate of the cached holder via an IComparable local cast back to
		/// string.
		/// </summary>
		public string GetSigningCertificateThumbprint() {
			System.IComparable<string> result = this.context.Owner.GetCachedSslCertificate().GetExpirationDate();
			return (string) result;
		}
		
		public string GetSigningCertificateSerial() {
			return this.context.Owner.GetCachedSslCertificate().GetExtendedKeyUsage();
		}
		
		public void SetSigningCertificateFile(string value) {
			try {
				this.context.Owner.GetCachedSslCertificate().SetExtendedKeyUsage(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		public string GetSigningCertificateIssuer() {
			return this.context.Owner.GetCachedSslCertificate().GetFingerprint();
		}
		
		public string GetSigningCertificateName() {
			return this.context.Owner.GetCachedSslCertificate().GetIssuer();
		}
		
		public string GetSigningCertificateAlias() {
			return this.context.Owner.GetCachedSslCertificate().GetPrivateKey();
		}
		
		public bool IsSigningCertificateValid() {
			return this.context.Owner.GetCachedSslCertificate().HasPrivateKey();
		}
		
		public string GetSigningCertificatePassword() {
			return this.context.Owner.GetCachedSslCertificate().GetPrivateKeyContainer();
		}
		
		public string GetSigningCertificateKeyId() {
			return this.context.Owner.GetCachedSslCertificate().GetPublicKey();
		}
		
		public string GetSigningCertificateStore() {
			return this.context.Owner.GetCachedSslCertificate().GetPublicKeyAlgorithm();
		}
		
		public void SetSigningCertificatePassword(string value) {
			try {
				this.context.Owner.GetCachedSslCertificate().SetPublicKeyAlgorithm(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		
		public int GetSigningCertificateFormat() {
			return this.context.Owner.GetCachedSslCertificate().GetPublicKeyLength();
		}
		
		public string GetSigningCertificateAlgorithm() {
			return this.context.Owner.GetCachedSslCertificate().GetSerialNumber();
		}
		
		public string GetSigningCertificateUsage() {
			return this.context.Owner.GetCachedSslCertificate().GetSignatureAlgorithm();
		}
		
		public byte[] GetSigningCertificateKey() {
			return this.context.Owner.GetCachedSslCertificate().GetStore();
		}
		
		public void SetSigningCertificateKey(byte[] value) {
			try {
				this.context.Owner.GetCachedSslCertificate().SetStore((value == null) ? null : ((byte[]) EncryptingStream.CloneValue<System.Array>(value, 568, 639)));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetSigningCertificateKeySegment(byte[] data, int offset, int length) {
			try {
				this.context.Owner.GetCachedSslCertificate().SetStore(BufferHelper.CopyRange(data, offset, length));
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public void SetSigningCertificateKeyText(string text) {
			try {
				this.context.Owner.GetCachedSslCertificate().SetStore(BufferHelper.ToBytes(text));
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException(error as OpmlException);
			}
		}
		
		public string GetSigningCertificateExtension() {
			return this.context.Owner.GetCachedSslCertificate().GetStorePassword();
		}
		
		public void SetSigningCertificateLocation(string value) {
			try {
				this.context.Owner.GetCachedSslCertificate().SetStorePassword(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Raw store type of the cached holder, named by the next method.
		/// </summary>
		public int GetSigningCertificateStoreType() {
			return this.context.Owner.GetCachedSslCertificate().GetStoreType();
		}
		
		/// <summary>
		/// Same 0 to 17 name table as the client and server versions, with the out-of-range value
		/// wrapped as AgentWrapperException.
		/// </summary>
		public string GetSigningCertificateStoreTypeName() {
			int storeType;
			System.Exception error;
			object name;
			try {
				storeType = this.GetSigningCertificateStoreType();
				int current = storeType;
				switch (current) {
					case 0:
						name = "USER";
						break;
					case 1:
						name = "MACHINE";
						break;
					case 2:
						name = "PFXFILE";
						break;
					case 3:
						name = "PFXBLOB";
						break;
					case 4:
						name = "JKSFILE";
						break;
					case 5:
						name = "JKSBLOB";
						break;
					case 6:
						name = "PEMKEY_FILE";
						break;
					case 7:
						name = "PEMKEY_BLOB";
						break;
					case 8:
						name = "PUBLIC_KEY_FILE";
						break;
					case 9:
						name = "PUBLIC_KEY_BLOB";
						break;
					case 10:
						name = "SSHPUBLIC_KEY_BLOB";
						break;
					case 11:
						name = "P7BFILE";
						break;
					case 12:
						name = "P7BBLOB";
						break;
					case 13:
						name = "SSHPUBLIC_KEY_FILE";
						break;
					case 14:
						name = "PPKFILE";
						break;
					case 15:
						name = "PPKBLOB";
						break;
					case 16:
						name = "XMLFILE";
						break;
					case 17:
						name = "XMLBLOB";
						break;
					default:
						throw new OpmlException(MessageFormatter2.Format<object, object, object>("The Enum value '", (object) storeType, "' is invalid.", 'ñ', 'ø'));
				}
			} catch (OpmlException ex) {
				error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
			return name as string;
		}
		
		public void SetSigningCertificateStoreType(int value) {
			try {
				this.context.Owner.GetCachedSslCertificate().SetStoreType(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Mirrors the client and server name setters, using EnumCache.SigningStoreTypes and
		/// storing through SetSigningCertificateStoreType.
		/// </summary>
		public void SetSigningCertificateStoreTypeName(string value) {
			object error;
			try {
				bool notNull = !(value == null);
				if (!notNull) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				// The normalized value is kept in an IEquatable local and converted to string for
				// the dictionary lookup.
				System.IEquatable<string> name = MelmeTro.unauth_rst.NormalizeName<string>(value, 494, 440);
				if (name != null) {
					bool missing = (EnumCache.SigningStoreTypes == null);
					if (missing) {
						System.Collections.Generic.Dictionary<string, int> storeTypes = new System.Collections.Generic.Dictionary<string, int>(18);
						storeTypes.Add("USER", 0);
						storeTypes.Add("MACHINE", 1);
						storeTypes.Add("PFXFILE", 2);
						storeTypes.Add("PFXBLOB", 3);
						storeTypes.Add("JKSFILE", 4);
						storeTypes.Add("JKSBLOB", 5);
						storeTypes.Add("PEMKEY_FILE", 6);
						storeTypes.Add("PEMKEY_BLOB", 7);
						storeTypes.Add("PUBLIC_KEY_FILE", 8);
						storeTypes.Add("PUBLIC_KEY_BLOB", 9);
						storeTypes.Add("SSHPUBLIC_KEY_BLOB", 10);
						storeTypes.Add("P7BFILE", 11);
						storeTypes.Add("P7BBLOB", 12);
						storeTypes.Add("SSHPUBLIC_KEY_FILE", 13);
						storeTypes.Add("PPKFILE", 14);
						storeTypes.Add("PPKBLOB", 15);
						storeTypes.Add("XMLFILE", 16);
						storeTypes.Add("XMLBLOB", 17);
						EnumCache.SigningStoreTypes = storeTypes;
					}
					int storeType;
					// Example: "XMLBLOB" gives 17 and calls SetSigningCertificateStoreType(17); a
					// miss falls through to the exception after the switch.
					bool found = EnumCache.SigningStoreTypes.TryGetValue(name as string, out storeType);
					if (found) {
						switch (storeType) {
							case 0:
								this.SetSigningCertificateStoreType(0);
								return;
							case 1:
								this.SetSigningCertificateStoreType(1);
								return;
							case 2:
								this.SetSigningCertificateStoreType(2);
								return;
							case 3:
								this.SetSigningCertificateStoreType(3);
								return;
							case 4:
								this.SetSigningCertificateStoreType(4);
								return;
							case 5:
								this.SetSigningCertificateStoreType(5);
								return;
							case 6:
								this.SetSigningCertificateStoreType(6);
								return;
							case 7:
								this.SetSigningCertificateStoreType(7);
								return;
							case 8:
								this.SetSigningCertificateStoreType(8);
								return;
							case 9:
								this.SetSigningCertificateStoreType(9);
								return;
							case 10:
								this.SetSigningCertificateStoreType(10);
								return;
							case 11:
								this.SetSigningCertificateStoreType(11);
								return;
							case 12:
								this.SetSigningCertificateStoreType(12);
								return;
							case 13:
								this.SetSigningCertificateStoreType(13);
								return;
							case 14:
								this.SetSigningCertificateStoreType(14);
								return;
							case 15:
								this.SetSigningCertificateStoreType(15);
								return;
							case 16:
								this.SetSigningCertificateStoreType(16);
								return;
							case 17:
								this.SetSigningCertificateStoreType(17);
								return;
						}
					}
				}
				throw new OpmlException(MessageFormatter.FormatMessage<string, string, string>("The Enum string value '", value, "' is invalid.", 'Ǡ', 460));
			} catch (OpmlException ex) {
				error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public string GetSigningCertificateAccess() {
			return this.context.Owner.GetCachedSslCertificate().GetSubject();
		}
		
		public void SetSigningCertificateAccess(string value) {
			try {
				this.context.Owner.GetCachedSslCertificate().SetSubject(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public string GetSigningCertificateDigest() {
			return this.context.Owner.GetCachedSslCertificate().GetSubjectAltNames();
		}
		
		public string GetSigningCertificateSignature() {
			return this.context.Owner.GetCachedSslCertificate().GetThumbprintMd5();
		}
		
		public string GetSigningCertificateHash() {
			return this.context.Owner.GetCachedSslCertificate().GetThumbprintSha1();
		}
		
		public string GetSigningCertificateOwner() {
			return this.context.Owner.GetCachedSslCertificate().GetThumbprintSha256();
		}
		
		public string GetSigningCertificateIssuerName() {
			return this.context.Owner.GetCachedSslCertificate().GetUsage();
		}
		
		public void SetSigningCertificateOwner(string value) {
			try {
				this.context.Owner.GetCachedSslCertificate().SetUsage(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public int GetSigningCertificateVersion() {
			return this.context.Owner.GetCachedSslCertificate().GetUsageFlags();
		}
		
		public void SetSigningCertificateVersion(int value) {
			try {
				this.context.Owner.GetCachedSslCertificate().SetUsageFlags(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		public string GetSigningCertificateComment() {
			return this.context.Owner.GetCachedSslCertificate().GetVersion();
		}
		
		/// <summary>
		/// Returns the owner's connection mode, which the constructor set to 3.
		/// </summary>
		public int GetAuthMode() {
			return this.context.Owner.GetConnectionMode();
		}
		
		/// <summary>
		/// Names the connection mode: 0 "AUTOMATIC", 1 "IMPLICIT", 2 "EXPLICIT", 3 "NONE"; anything
		/// else throws.
		/// </summary>
		public string GetAuthModeName() {
			int mode;
			System.Exception error;
			System.Collections.Generic.IEnumerable<char> name;
			try {
				mode = this.GetAuthMode();
				int current = mode;
				switch (current) {
					case 0:
						name = "AUTOMATIC";
						break;
					case 1:
						name = "IMPLICIT";
						break;
					case 2:
						name = "EXPLICIT";
						break;
					// Value 3 is the constructor's starting mode, so a fresh instance reports
					// "NONE".
					case 3:
						name = "NONE";
						break;
					default:
						throw new OpmlException(MessageFormatter2.Format<object, object, object>("The Enum value '", (object) mode, "' is invalid.", '1', '8'));
				}
			} catch (OpmlException ex) {
				error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
			return name as string;
		}
		
		public void SetAuthMode(int value) {
			try {
				this.context.Owner.SetConnectionMode(value);
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Maps AUTOMATIC, IMPLICIT, EXPLICIT and NONE to 0 through 3 by comparing the normalized
		/// input in that order and stores the first match through SetAuthMode.
		/// </summary>
		public void SetAuthModeName(string value) {
			object error;
			try {
				bool notNull = !(value == null);
				if (!notNull) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				// Normalization runs before the comparisons, and a null result skips them all and
				// falls to the invalid-value exception.
				System.IComparable<string> normalized = MelmeTro.unauth_rst.NormalizeName<string>(value, 808, 894);
				System.Collections.Generic.IEnumerable<char> name = normalized as string;
				if (name != null) {
					bool isAutomatic = MelmeTro.unauth_rst.StringsEqual<string, string>(name as string, "AUTOMATIC", 660, 746);
					if (isAutomatic) {
						this.SetAuthMode(0);
						return;
					}
					bool isImplicit = MelmeTro.unauth_rst.StringsEqual<string, string>(name as string, "IMPLICIT", 483, 413);
					if (isImplicit) {
						this.SetAuthMode(1);
						return;
					}
					bool isExplicit = MelmeTro.unauth_rst.StringsEqual<string, string>(name as string, "EXPLICIT", 489, 407);
					if (isExplicit) {
						this.SetAuthMode(2);
						return;
					}
					// "NONE" here means mode 3, a different number from the proxy type "NONE",
					// which is 0.
					bool isNone = MelmeTro.unauth_rst.StringsEqual<string, string>(name as string, "NONE", 811, 853);
					if (isNone) {
						this.SetAuthMode(3);
						return;
					}
				}
				// The message quotes the caller's original value, not the normalized one.
				throw new OpmlException("The Enum string value '" + value + "' is invalid.");
			} catch (OpmlException ex) {
				error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// The cast to ScriptSession calls the IsRunningOnMono seen through that type, which
		/// returns int here, not the string member GetHostName calls on the owner directly.
		/// </summary>
		public int GetProxyStatus() {
			return ((ScriptSession) this.context.Owner).IsRunningOnMono();
		}
		
		/// <summary>
		/// Same owner setter the constructor uses to set the starting timeout of 60.
		/// </summary>
		public void SetProxyTimeout(int value) {
			try {
				this.context.Owner.SetTimeoutValue(value);
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((object) error as OpmlException);
			}
		}
		
		/// <summary>
		/// Passes the host string to the owner's QueryProperty and returns its result; an
		/// OpmlException comes back wrapped as AgentWrapperException.
		/// </summary>
		public string ResolveHost(string host) {
			System.Exception error;
			System.IComparable<string> result;
			try {
				result = this.context.Owner.QueryProperty(host);
			} catch (OpmlException ex) {
				error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
			return (string) result;
		}
		
		/// <summary>
		/// Action methods from here each call one owner member for its effect and discard any
		/// result, wrapping OpmlException the same way as the setters.
		/// </summary>
		public void Connect() {
			try {
				this.context.Owner.GetAuthHeader();
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Calls the owner's GetError for its effect; nothing is returned to the caller.
		/// </summary>
		public void Disconnect() {
			try {
				this.context.Owner.GetError();
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Forwards to the owner's WaitBriefly.
		/// </summary>
		public void ResetSession() {
			try {
				this.context.Owner.WaitBriefly();
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Forwards to the owner's Interrupt.
		/// </summary>
		public void FlushSession() {
			try {
				this.context.Owner.Interrupt();
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Forwards to the owner's ResetState; the firewall settings and certificate holders are
		/// replaced only by the Clear and Reset methods above.
		/// </summary>
		public void RenewSession() {
			try {
				this.context.Owner.ResetState();
			} catch (OpmlException ex) {
				object error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// Forwards to the owner's AcquireMasterThread, with failures surfacing as
		/// AgentWrapperException.
		/// </summary>
		public void OpenSession() {
			try {
				this.context.Owner.AcquireMasterThread();
			} catch (OpmlException ex) {
				System.Exception error = ex;
				throw new AgentWrapperException((OpmlException) error);
			}
		}
		
		/// <summary>
		/// IBaseSink callbacks: each one checks the listener field at call time and forwards the
		/// arguments unchanged, so a listener set later through SetListener receives events from
		/// then on; this one maps to OnConnectionStatus.
		/// </summary>
		public virtual void NotifyStatus(string source, int code, string message) {
			bool noListener = this.listener == null;
			if (!noListener) {
				this.listener.OnConnectionStatus(source, code, message);
			}
		}
		
		/// <summary>
		/// Forwards code and message to the listener's OnError.
		/// </summary>
		public virtual void NotifyProgress(int code, string message) {
			bool noListener = this.listener == null;
			if (!noListener) {
				this.listener.OnError(code, message);
			}
		}
		
		/// <summary>
		/// Forwards code and message to the listener's OnPITrail.
		/// </summary>
		public virtual void NotifyMessage(int code, string message) {
			bool noListener = this.listener == null;
			if (!noListener) {
				this.listener.OnPITrail(code, message);
			}
		}
		
		/// <summary>
		/// Passes the byte array, the three strings and the bool array to OnSslServerAuthentication
		/// as the same references, so changes the listener makes to flags are visible to whoever
		/// called this method.
		/// </summary>
		public virtual void WriteBaseBinary(byte[] data, string first, string second, string third, bool[] flags) {
			bool noListener = this.listener == null;
			if (!noListener) {
				this.listener.OnSslServerAuthentication(data, first, second, third, flags);
			}
		}
		
		/// <summary>
		/// Forwards the text to the listener's OnSslStatus; without a listener it is dropped.
		/// </summary>
		public virtual void WriteBase(string text) {
			bool noListener = this.listener == null;
			if (!noListener) {
				this.listener.OnSslStatus(text);
			}
		}
	}
}
