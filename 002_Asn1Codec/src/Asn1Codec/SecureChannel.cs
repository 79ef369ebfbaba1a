using System;

namespace Asn1Codec
{
	/// <summary>
	/// Wraps one endpoint object and exposes its settings and actions. Every call that can raise
	/// OpmlException rethrows it as AgentWrapperException, so callers only need to catch that one
	/// type. Plain getters are not wrapped, and anything they throw passes through unchanged.
	/// </summary>
	public partial class SecureChannel : ChannelBase, IBaseSink, IDisposable
	{
		/// <summary>
		/// These values must stay in step with the numbers used by GetProxyTypeName and
		/// SetProxyTypeName.
		/// </summary>
		public const int ProxyNone = 0;
		public const int ProxyTunnel = 1;
		public const int ProxySocks4 = 2;
		public const int ProxySocks5 = 3;
		/// <summary>
		/// Stays null if the endpoint constructor throws, and is set to null again by Dispose.
		/// Every member below dereferences it without a check.
		/// </summary>
		private TelnetClient sovEndpoint;
		/// <summary>
		/// Only field c of this holder is used here. It stores the event listener, which may be
		/// null.
		/// </summary>
		private MelmeTro.FeedOps.Sort.SortClosure _properties;

		public SecureChannel() : this(null)
		{
		}

		/// <summary>
		/// The listener is stored before the endpoint is created, and it can be replaced later
		/// through SetEventListener.
		/// </summary>
		public SecureChannel(IEventListener listener)
		{
			_properties = new MelmeTro.FeedOps.Sort.SortClosure();
			sovEndpoint = null;
			// Assigned before the try block, so the listener is kept even if endpoint setup fails.
			_properties.c = listener;
			// An OpmlException anywhere in this block is swallowed. If the TelnetClient
			// constructor throws, sovEndpoint stays null. If a later setter throws, the endpoint
			// keeps only the defaults applied before that call.
			try
			{
				// This object is passed twice as the endpoint's callback targets, and the endpoint
				// reports back through the Raise* and Write* methods below.
				sovEndpoint = new TelnetClient(this, this);
				sovEndpoint.SetTcpKeepAlive(false);
				sovEndpoint.SetLinger(true);
				sovEndpoint.SetLocalPort(0);
				sovEndpoint.SetRemoteHost("");
				// Mode 3 is the value GetTlsModeName reports as "NONE", so a new channel starts
				// with that mode.
				sovEndpoint.SetConnectionMode(3);
				sovEndpoint.SetTimeoutValue(0);
				sovEndpoint.SetPaused(false);
			}
			catch (OpmlException)
			{
			}
		}

		/// <summary>
		/// Safe to call more than once, because the null check skips the second call. After
		/// disposal, every other member fails on the null endpoint.
		/// </summary>
		public void Dispose()
		{
			if (sovEndpoint != null)
			{
				sovEndpoint.Dispose();
				// Cleared so that a repeated Dispose does not dispose the endpoint again.
				sovEndpoint = null;
			}
		}

		/// <summary>
		/// Takes effect for the next event raised. Passing null silences all events.
		/// </summary>
		public void SetEventListener(IEventListener listener)
		{
			_properties.c = listener;
		}

		public bool IsConnected()
		{
			// Not inside a try block, so an OpmlException from the endpoint escapes unwrapped.
			return sovEndpoint.IsReadEnabled();
		}

		public void SetVerbose(bool value)
		{
			try
			{
				sovEndpoint.SetReadEnabled(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public int GetBufferSize()
		{
			return sovEndpoint.GetAvailableBytes();
		}

		public void SetBufferSize(int value)
		{
			try
			{
				sovEndpoint.SendCommandByte(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public bool IsSecured()
		{
			return sovEndpoint.IsConnected();
		}

		public void SetLogging(bool value)
		{
			try
			{
				sovEndpoint.StartConnection(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SendBytes(byte[] data)
		{
			try
			{
				sovEndpoint.SendBytesIfAny(data);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// The slice is produced by BufferHelper.F. Offset and length must describe a range within
		/// data.
		/// </summary>
		public void SendBytesRange(byte[] data, int offset, int length)
		{
			try
			{
				sovEndpoint.SendBytesIfAny(BufferHelper.F(data, offset, length));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// The text is encoded with the endpoint's charset as read at call time. Changing the
		/// charset changes the bytes that later calls send.
		/// </summary>
		public void SendText(string text)
		{
			try
			{
				sovEndpoint.SendBytesIfAny(TextBytes.F(text, sovEndpoint.GetCharset()));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetTimeout(int value)
		{
			try
			{
				sovEndpoint.SendDont(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetPort(int value)
		{
			try
			{
				sovEndpoint.SendDo(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// Sends through SendSubnegotiation, a different path from SendBytes and SendPacket.
		/// </summary>
		public void SendRawBytes(byte[] data)
		{
			try
			{
				sovEndpoint.SendSubnegotiation(data);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SendRawBytesRange(byte[] data, int offset, int length)
		{
			try
			{
				sovEndpoint.SendSubnegotiation(BufferHelper.F(data, offset, length));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SendRawText(string text)
		{
			try
			{
				sovEndpoint.SendSubnegotiation(TextBytes.F(text, sovEndpoint.GetCharset()));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// Passes null, so the endpoint has no firewall settings object afterwards. The proxy
		/// getters and setters below all call GetFirewallSettings without a null check.
		/// </summary>
		public void ClearEventHandler()
		{
			try
			{
				sovEndpoint.SetFirewallSettings(null);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// Installs a fresh FirewallSettings object. Any proxy host, port, user or type set before
		/// is dropped.
		/// </summary>
		public void SetEventHandler()
		{
			try
			{
				sovEndpoint.SetFirewallSettings(new FirewallSettings());
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// Like every proxy accessor, this reads the endpoint's current FirewallSettings object.
		/// Settings made before SetEventHandler replaced that object are not seen.
		/// </summary>
		public bool IsProxyEnabled()
		{
			return sovEndpoint.GetFirewallSettings().GetAutoDetect();
		}

		public void SetProxyEnabled(bool value)
		{
			try
			{
				sovEndpoint.GetFirewallSettings().SetAutoDetect(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public int GetProxyType()
		{
			return sovEndpoint.GetFirewallSettings().GetFirewallType();
		}

		/// <summary>
		/// Inverse of SetProxyTypeName. For example, type 2 gives "SOCKS4". Any value outside 0 to
		/// 3 throws, wrapped as AgentWrapperException.
		/// </summary>
		public string GetProxyTypeName()
		{
			try
			{
				int type = GetProxyType();
				switch (type)
				{
					case 0: return "NONE";
					case 1: return "TUNNEL";
					case 2: return "SOCKS4";
					case 3: return "SOCKS5";
					default:
						throw new OpmlException("The Enum value '" + type + "' is invalid.");
				}
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetProxyType(int value)
		{
			try
			{
				sovEndpoint.GetFirewallSettings().SetFirewallType(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// A null value is rejected before normalization. The input is normalized first, so the
		/// case labels only need the canonical spellings.
		/// </summary>
		public void SetProxyTypeName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 807, 881);
				switch (name)
				{
					case "NONE":
						// SetProxyType wraps its own errors. AgentWrapperException is not an
						// OpmlException, so the outer catch does not wrap it a second time.
						SetProxyType(0);
						break;
					case "TUNNEL":
						SetProxyType(1);
						break;
					case "SOCKS4":
						SetProxyType(2);
						break;
					case "SOCKS5":
						SetProxyType(3);
						break;
					default:
						// The message quotes the caller's original string, not the normalized one.
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string GetProxyHost()
		{
			return sovEndpoint.GetFirewallSettings().GetHost();
		}

		public void SetProxyHost(string host)
		{
			try
			{
				sovEndpoint.GetFirewallSettings().SetHost(host);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// Reads GetPassword2, while SetProxyUser writes through SetPassword. The two calls are a
		/// pair, so change both together.
		/// </summary>
		public string GetProxyUser()
		{
			return sovEndpoint.GetFirewallSettings().GetPassword2();
		}

		public void SetProxyUser(string value)
		{
			try
			{
				sovEndpoint.GetFirewallSettings().SetPassword(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public int GetProxyPort()
		{
			return sovEndpoint.GetFirewallSettings().GetRoot();
		}

		public void SetProxyPort(int port)
		{
			try
			{
				sovEndpoint.GetFirewallSettings().SetPort(port);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// Reads GetUser, while SetProxyPassword writes through SetUser. Keep this pairing when
		/// editing either method.
		/// </summary>
		public string GetProxyPassword()
		{
			return sovEndpoint.GetFirewallSettings().GetUser();
		}

		public void SetProxyPassword(string value)
		{
			try
			{
				sovEndpoint.GetFirewallSettings().SetUser(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public bool IsAuthenticated()
		{
			return sovEndpoint.IsTcpKeepAlive();
		}

		public void SetSynchronous(bool value)
		{
			try
			{
				sovEndpoint.SetTcpKeepAlive(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public bool IsSynchronous()
		{
			return sovEndpoint.IsLinger();
		}

		public void SetKeepAlive(bool value)
		{
			try
			{
				sovEndpoint.SetLinger(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string GetLocalAddress()
		{
			return sovEndpoint.GetLocalHost();
		}

		public void SetLocalAddress(string host)
		{
			try
			{
				sovEndpoint.SetLocalHost(host);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public int GetLocalPort()
		{
			return sovEndpoint.GetLocalPort();
		}

		public void SetLocalPort(int port)
		{
			try
			{
				sovEndpoint.SetLocalPort(port);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string GetRemoteAddress()
		{
			return sovEndpoint.GetRemoteHost();
		}

		public void SetRemoteAddress(string host)
		{
			try
			{
				sovEndpoint.SetRemoteHost(host);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public int GetRemotePort()
		{
			return sovEndpoint.GetRemotePort();
		}

		public void SetRemotePort(int port)
		{
			try
			{
				sovEndpoint.SetRemotePort(port);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// The client certificate slot is reached through SetClientCertificate and
		/// GetClientCertificate. ClearCertificate stores null there, and the Certificate* accessors
		/// below call the holder without a null check.
		/// </summary>
		public void ClearCertificate()
		{
			try
			{
				sovEndpoint.SetClientCertificate(null);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// Every SetCertificate* overload installs a new CertificateHolder. Values set earlier
		/// through the per-field setters do not carry over.
		/// </summary>
		public void ResetCertificate()
		{
			try
			{
				sovEndpoint.SetClientCertificate(new CertificateHolder());
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificateFlag(bool value)
		{
			try
			{
				sovEndpoint.SetClientCertificate(new CertificateHolder(value));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificatePath(string path)
		{
			try
			{
				sovEndpoint.SetClientCertificate(new CertificateHolder(path));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificatePathFlag(string path, bool flag)
		{
			try
			{
				sovEndpoint.SetClientCertificate(new CertificateHolder(path, flag));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// The array is cloned, so the caller's later edits do not reach the holder. A null array
		/// is passed through as null.
		/// </summary>
		public void SetCertificateBlob(byte[] blob)
		{
			try
			{
				sovEndpoint.SetClientCertificate(new CertificateHolder(blob != null ? (byte[])blob.Clone() : null));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificateBlobFlag(byte[] blob, bool flag)
		{
			try
			{
				sovEndpoint.SetClientCertificate(new CertificateHolder(blob != null ? (byte[])blob.Clone() : null, flag));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificateStoreEntry(int storeType, string store, string password, string subject)
		{
			try
			{
				sovEndpoint.SetClientCertificate(new CertificateHolder(storeType, store, password, subject));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificateStoreEntryFlag(int storeType, string store, string password, string subject, bool flag)
		{
			try
			{
				sovEndpoint.SetClientCertificate(new CertificateHolder(storeType, store, password, subject, flag));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// Only the byte array is copied. The string arguments are passed as they are.
		/// </summary>
		public void SetCertificateStoreBlob(int storeType, string store, string password, byte[] data)
		{
			try
			{
				sovEndpoint.SetClientCertificate(new CertificateHolder(storeType, store, password, data != null ? (byte[])data.Clone() : null));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificateStoreBlobFlag(int storeType, string store, string password, byte[] data, bool flag)
		{
			try
			{
				sovEndpoint.SetClientCertificate(new CertificateHolder(storeType, store, password, data != null ? (byte[])data.Clone() : null, flag));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificateKeyBlob(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				sovEndpoint.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificateKeyBlobFlag(int storeType, byte[] store, string password, string subject, bool flag)
		{
			try
			{
				sovEndpoint.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, password, subject, flag));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// The store and data arrays are cloned independently, and either may be null.
		/// </summary>
		public void SetCertificateKeyPair(int storeType, byte[] store, string password, byte[] data)
		{
			try
			{
				sovEndpoint.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, password, data != null ? (byte[])data.Clone() : null));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificateKeyPairFlag(int storeType, byte[] store, string password, byte[] data, bool flag)
		{
			try
			{
				sovEndpoint.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, password, data != null ? (byte[])data.Clone() : null, flag));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string CertificateSubject()
		{
			return sovEndpoint.GetClientCertificate().Wc();
		}

		public byte[] CertificateData()
		{
			return sovEndpoint.GetClientCertificate().P();
		}

		public void SetCertificateData(byte[] data)
		{
			try
			{
				// Replaces data on the existing holder instead of creating a new one, and requires
				// a holder to be installed already. The array is cloned before it is stored.
				sovEndpoint.GetClientCertificate().K(data != null ? (byte[])data.Clone() : null);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificateDataRange(byte[] data, int offset, int length)
		{
			try
			{
				sovEndpoint.GetClientCertificate().K(BufferHelper.F(data, offset, length));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificateText(string text)
		{
			try
			{
				// The text is first converted to bytes by BufferHelper.Ux.
				sovEndpoint.GetClientCertificate().K(BufferHelper.Ux(text));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string CertificateIssuer()
		{
			return sovEndpoint.GetClientCertificate().Wo();
		}

		public string CertificateThumbprint()
		{
			return sovEndpoint.GetClientCertificate().WB();
		}

		public void SetCertificateIssuer(string value)
		{
			try
			{
				sovEndpoint.GetClientCertificate().l(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string CertificatePassword()
		{
			return sovEndpoint.GetClientCertificate().Tg();
		}

		public string CertificatePath()
		{
			return sovEndpoint.GetClientCertificate().WP();
		}

		public string CertificateFriendlyName()
		{
			return sovEndpoint.GetClientCertificate().TQ();
		}

		public bool IsCertificateLoaded()
		{
			return sovEndpoint.GetClientCertificate().Wz();
		}

		public string CertificateSerial()
		{
			return sovEndpoint.GetClientCertificate().WF();
		}

		public string CertificateAlgorithm()
		{
			return sovEndpoint.GetClientCertificate().TW();
		}

		public string CertificateHash()
		{
			return sovEndpoint.GetClientCertificate().TB();
		}

		public void SetCertificatePassword(string value)
		{
			try
			{
				sovEndpoint.GetClientCertificate().J(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public int CertificateVersion()
		{
			return sovEndpoint.GetClientCertificate().Tm();
		}

		public string CertificateUsage()
		{
			return sovEndpoint.GetClientCertificate().Ta();
		}

		public string CertificateKeyName()
		{
			return sovEndpoint.GetClientCertificate().Tc();
		}

		public byte[] CertificateRaw()
		{
			return sovEndpoint.GetClientCertificate().c();
		}

		public void SetCertificateRaw(byte[] data)
		{
			try
			{
				sovEndpoint.GetClientCertificate().c(data != null ? (byte[])data.Clone() : null);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificateRawRange(byte[] data, int offset, int length)
		{
			try
			{
				sovEndpoint.GetClientCertificate().c(BufferHelper.F(data, offset, length));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificateRawText(string text)
		{
			try
			{
				sovEndpoint.GetClientCertificate().c(BufferHelper.Ux(text));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string CertificateDescription()
		{
			return sovEndpoint.GetClientCertificate().o();
		}

		public void SetCertificateDescription(string value)
		{
			try
			{
				sovEndpoint.GetClientCertificate().F(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public int CertificateStoreType()
		{
			return sovEndpoint.GetClientCertificate().r();
		}

		/// <summary>
		/// Maps 0 to 17 onto names, for example 2 gives "PFXFILE" and 17 gives "XMLBLOB". The same
		/// table appears for the trusted and public slots and in the three name setters, so all six
		/// must change together.
		/// </summary>
		public string CertificateStoreTypeName()
		{
			try
			{
				int type = CertificateStoreType();
				switch (type)
				{
					case 0: return "USER";
					case 1: return "MACHINE";
					case 2: return "PFXFILE";
					case 3: return "PFXBLOB";
					case 4: return "JKSFILE";
					case 5: return "JKSBLOB";
					case 6: return "PEMKEY_FILE";
					case 7: return "PEMKEY_BLOB";
					case 8: return "PUBLIC_KEY_FILE";
					case 9: return "PUBLIC_KEY_BLOB";
					case 10: return "SSHPUBLIC_KEY_BLOB";
					case 11: return "P7BFILE";
					case 12: return "P7BBLOB";
					case 13: return "SSHPUBLIC_KEY_FILE";
					case 14: return "PPKFILE";
					case 15: return "PPKBLOB";
					case 16: return "XMLFILE";
					case 17: return "XMLBLOB";
					default:
						// Thrown inside the try block, so callers receive it wrapped as
						// AgentWrapperException.
						throw new OpmlException("The Enum value '" + type + "' is invalid.");
				}
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetCertificateStoreType(int value)
		{
			try
			{
				sovEndpoint.GetClientCertificate().a(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// A null value is rejected before normalization. An unknown name throws with the caller's
		/// original string.
		/// </summary>
		public void SetCertificateStoreTypeName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 120, 46);
				switch (name)
				{
					case "USER": SetCertificateStoreType(0); break;
					case "MACHINE": SetCertificateStoreType(1); break;
					case "PFXFILE": SetCertificateStoreType(2); break;
					case "PFXBLOB": SetCertificateStoreType(3); break;
					case "JKSFILE": SetCertificateStoreType(4); break;
					case "JKSBLOB": SetCertificateStoreType(5); break;
					case "PEMKEY_FILE": SetCertificateStoreType(6); break;
					case "PEMKEY_BLOB": SetCertificateStoreType(7); break;
					case "PUBLIC_KEY_FILE": SetCertificateStoreType(8); break;
					case "PUBLIC_KEY_BLOB": SetCertificateStoreType(9); break;
					case "SSHPUBLIC_KEY_BLOB": SetCertificateStoreType(10); break;
					case "P7BFILE": SetCertificateStoreType(11); break;
					case "P7BBLOB": SetCertificateStoreType(12); break;
					case "SSHPUBLIC_KEY_FILE": SetCertificateStoreType(13); break;
					case "PPKFILE": SetCertificateStoreType(14); break;
					case "PPKBLOB": SetCertificateStoreType(15); break;
					case "XMLFILE": SetCertificateStoreType(16); break;
					case "XMLBLOB": SetCertificateStoreType(17); break;
					default:
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string CertificateContainer()
		{
			return sovEndpoint.GetClientCertificate().Wx();
		}

		public void SetCertificateContainer(string value)
		{
			try
			{
				sovEndpoint.GetClientCertificate().Y(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string CertificateProvider()
		{
			return sovEndpoint.GetClientCertificate().WT();
		}

		public string CertificateCommonName()
		{
			return sovEndpoint.GetClientCertificate().TE();
		}

		public string CertificateOrganization()
		{
			return sovEndpoint.GetClientCertificate().TD();
		}

		public string CertificateCountry()
		{
			return sovEndpoint.GetClientCertificate().To();
		}

		public string CertificateEmail()
		{
			return sovEndpoint.GetClientCertificate().Tr();
		}

		public void SetCertificateLocation(string value)
		{
			try
			{
				sovEndpoint.GetClientCertificate().o(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public int CertificateKeySize()
		{
			return sovEndpoint.GetClientCertificate().TH();
		}

		public void SetCertificateKeySize(int value)
		{
			try
			{
				sovEndpoint.GetClientCertificate().P(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string CertificateSignature()
		{
			return sovEndpoint.GetClientCertificate().Tu();
		}

		/// <summary>
		/// The trusted slot is reached through SetOwner and GetOwner, and the PrivateKey* accessors
		/// below read that same slot. Passing null leaves those accessors with no holder to call.
		/// </summary>
		public void ClearTrustedCertificate()
		{
			try
			{
				sovEndpoint.SetOwner(null);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// An empty holder replaces any trusted certificate set earlier.
		/// </summary>
		public void ResetTrustedCertificate()
		{
			try
			{
				sovEndpoint.SetOwner(new CertificateHolder());
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetTrustedCertificateFlag(bool value)
		{
			try
			{
				sovEndpoint.SetOwner(new CertificateHolder(value));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetTrustedCertificatePath(string path)
		{
			try
			{
				sovEndpoint.SetOwner(new CertificateHolder(path));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetTrustedCertificatePathFlag(string path, bool flag)
		{
			try
			{
				sovEndpoint.SetOwner(new CertificateHolder(path, flag));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// The array is cloned, so later changes by the caller do not affect the stored
		/// certificate.
		/// </summary>
		public void SetTrustedCertificateBlob(byte[] blob)
		{
			try
			{
				sovEndpoint.SetOwner(new CertificateHolder(blob != null ? (byte[])blob.Clone() : null));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetTrustedCertificateBlobFlag(byte[] blob, bool flag)
		{
			try
			{
				sovEndpoint.SetOwner(new CertificateHolder(blob != null ? (byte[])blob.Clone() : null, flag));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetTrustedCertificateStoreEntry(int storeType, string store, string password, string subject)
		{
			try
			{
				sovEndpoint.SetOwner(new CertificateHolder(storeType, store, password, subject));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetTrustedCertificateStoreEntryFlag(int storeType, string store, string password, string subject, bool flag)
		{
			try
			{
				sovEndpoint.SetOwner(new CertificateHolder(storeType, store, password, subject, flag));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetTrustedCertificateStoreBlob(int storeType, string store, string password, byte[] data)
		{
			try
			{
				sovEndpoint.SetOwner(new CertificateHolder(storeType, store, password, data != null ? (byte[])data.Clone() : null));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetTrustedCertificateStoreBlobFlag(int storeType, string store, string password, byte[] data, bool flag)
		{
			try
			{
				sovEndpoint.SetOwner(new CertificateHolder(storeType, store, password, data != null ? (byte[])data.Clone() : null, flag));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetTrustedCertificateKeyBlob(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				sovEndpoint.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetTrustedCertificateKeyBlobFlag(int storeType, byte[] store, string password, string subject, bool flag)
		{
			try
			{
				sovEndpoint.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, password, subject, flag));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetTrustedCertificateKeyPair(int storeType, byte[] store, string password, byte[] data)
		{
			try
			{
				sovEndpoint.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, password, data != null ? (byte[])data.Clone() : null));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetTrustedCertificateKeyPairFlag(int storeType, byte[] store, string password, byte[] data, bool flag)
		{
			try
			{
				sovEndpoint.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, password, data != null ? (byte[])data.Clone() : null, flag));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string PrivateKeySubject()
		{
			return sovEndpoint.GetOwner().Wc();
		}

		public byte[] PrivateKeyData()
		{
			return sovEndpoint.GetOwner().P();
		}

		public void SetPrivateKeyData(byte[] data)
		{
			try
			{
				sovEndpoint.GetOwner().K(data != null ? (byte[])data.Clone() : null);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetPrivateKeyDataRange(byte[] data, int offset, int length)
		{
			try
			{
				sovEndpoint.GetOwner().K(BufferHelper.F(data, offset, length));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetPrivateKeyText(string text)
		{
			try
			{
				sovEndpoint.GetOwner().K(BufferHelper.Ux(text));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string PrivateKeyIssuer()
		{
			return sovEndpoint.GetOwner().Wo();
		}

		public string PrivateKeyThumbprint()
		{
			return sovEndpoint.GetOwner().WB();
		}

		public void SetPrivateKeyIssuer(string value)
		{
			try
			{
				sovEndpoint.GetOwner().l(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string PrivateKeyPassword()
		{
			return sovEndpoint.GetOwner().Tg();
		}

		public string PrivateKeyPath()
		{
			return sovEndpoint.GetOwner().WP();
		}

		public string PrivateKeyFriendlyName()
		{
			return sovEndpoint.GetOwner().TQ();
		}

		public bool IsPrivateKeyLoaded()
		{
			return sovEndpoint.GetOwner().Wz();
		}

		public string PrivateKeySerial()
		{
			return sovEndpoint.GetOwner().WF();
		}

		public string PrivateKeyAlgorithm()
		{
			return sovEndpoint.GetOwner().TW();
		}

		public string PrivateKeyHash()
		{
			return sovEndpoint.GetOwner().TB();
		}

		public void SetPrivateKeyPassword(string value)
		{
			try
			{
				sovEndpoint.GetOwner().J(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public int PrivateKeyVersion()
		{
			return sovEndpoint.GetOwner().Tm();
		}

		public string PrivateKeyUsage()
		{
			return sovEndpoint.GetOwner().Ta();
		}

		public string PrivateKeyKeyName()
		{
			return sovEndpoint.GetOwner().Tc();
		}

		public byte[] PrivateKeyRaw()
		{
			return sovEndpoint.GetOwner().c();
		}

		public void SetPrivateKeyRaw(byte[] data)
		{
			try
			{
				sovEndpoint.GetOwner().c(data != null ? (byte[])data.Clone() : null);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetPrivateKeyRawRange(byte[] data, int offset, int length)
		{
			try
			{
				sovEndpoint.GetOwner().c(BufferHelper.F(data, offset, length));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetPrivateKeyRawText(string text)
		{
			try
			{
				sovEndpoint.GetOwner().c(BufferHelper.Ux(text));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string PrivateKeyDescription()
		{
			return sovEndpoint.GetOwner().o();
		}

		public void SetPrivateKeyDescription(string value)
		{
			try
			{
				sovEndpoint.GetOwner().F(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public int PrivateKeyStoreType()
		{
			return sovEndpoint.GetOwner().r();
		}

		/// <summary>
		/// Same table as CertificateStoreTypeName. Values outside 0 to 17 throw.
		/// </summary>
		public string PrivateKeyStoreTypeName()
		{
			try
			{
				int type = PrivateKeyStoreType();
				switch (type)
				{
					case 0: return "USER";
					case 1: return "MACHINE";
					case 2: return "PFXFILE";
					case 3: return "PFXBLOB";
					case 4: return "JKSFILE";
					case 5: return "JKSBLOB";
					case 6: return "PEMKEY_FILE";
					case 7: return "PEMKEY_BLOB";
					case 8: return "PUBLIC_KEY_FILE";
					case 9: return "PUBLIC_KEY_BLOB";
					case 10: return "SSHPUBLIC_KEY_BLOB";
					case 11: return "P7BFILE";
					case 12: return "P7BBLOB";
					case 13: return "SSHPUBLIC_KEY_FILE";
					case 14: return "PPKFILE";
					case 15: return "PPKBLOB";
					case 16: return "XMLFILE";
					case 17: return "XMLBLOB";
					default:
						throw new OpmlException("The Enum value '" + type + "' is invalid.");
				}
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetPrivateKeyStoreType(int value)
		{
			try
			{
				sovEndpoint.GetOwner().a(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// A null value is rejected. The name is normalized before matching, and unknown names
		/// throw with the original value.
		/// </summary>
		public void SetPrivateKeyStoreTypeName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 272, 326);
				switch (name)
				{
					case "USER": SetPrivateKeyStoreType(0); break;
					case "MACHINE": SetPrivateKeyStoreType(1); break;
					case "PFXFILE": SetPrivateKeyStoreType(2); break;
					case "PFXBLOB": SetPrivateKeyStoreType(3); break;
					case "JKSFILE": SetPrivateKeyStoreType(4); break;
					case "JKSBLOB": SetPrivateKeyStoreType(5); break;
					case "PEMKEY_FILE": SetPrivateKeyStoreType(6); break;
					case "PEMKEY_BLOB": SetPrivateKeyStoreType(7); break;
					case "PUBLIC_KEY_FILE": SetPrivateKeyStoreType(8); break;
					case "PUBLIC_KEY_BLOB": SetPrivateKeyStoreType(9); break;
					case "SSHPUBLIC_KEY_BLOB": SetPrivateKeyStoreType(10); break;
					case "P7BFILE": SetPrivateKeyStoreType(11); break;
					case "P7BBLOB": SetPrivateKeyStoreType(12); break;
					case "SSHPUBLIC_KEY_FILE": SetPrivateKeyStoreType(13); break;
					case "PPKFILE": SetPrivateKeyStoreType(14); break;
					case "PPKBLOB": SetPrivateKeyStoreType(15); break;
					case "XMLFILE": SetPrivateKeyStoreType(16); break;
					case "XMLBLOB": SetPrivateKeyStoreType(17); break;
					default:
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string PrivateKeyContainer()
		{
			return sovEndpoint.GetOwner().Wx();
		}

		public void SetPrivateKeyContainer(string value)
		{
			try
			{
				sovEndpoint.GetOwner().Y(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string PrivateKeyProvider()
		{
			return sovEndpoint.GetOwner().WT();
		}

		public string PrivateKeyCommonName()
		{
			return sovEndpoint.GetOwner().TE();
		}

		public string PrivateKeyOrganization()
		{
			return sovEndpoint.GetOwner().TD();
		}

		public string PrivateKeyCountry()
		{
			return sovEndpoint.GetOwner().To();
		}

		public string PrivateKeyEmail()
		{
			return sovEndpoint.GetOwner().Tr();
		}

		public void SetPrivateKeyLocation(string value)
		{
			try
			{
				sovEndpoint.GetOwner().o(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public int PrivateKeyKeySize()
		{
			return sovEndpoint.GetOwner().TH();
		}

		public void SetPrivateKeyKeySize(int value)
		{
			try
			{
				sovEndpoint.GetOwner().P(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string PrivateKeySignature()
		{
			return sovEndpoint.GetOwner().Tu();
		}

		public bool IsOpen()
		{
			return sovEndpoint.IsModeActive();
		}

		public void SetOpen(bool value)
		{
			try
			{
				sovEndpoint.SetModeActive(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// This slot is read from GetCachedSslCertificate. No method here replaces that holder, so
		/// the PublicKey* setters only change fields on it.
		/// </summary>
		public string PublicKeySubject()
		{
			return sovEndpoint.GetCachedSslCertificate().Wc();
		}

		public byte[] PublicKeyData()
		{
			return sovEndpoint.GetCachedSslCertificate().P();
		}

		public void SetPublicKeyData(byte[] data)
		{
			try
			{
				// The array is cloned before it is stored, and null is passed through.
				sovEndpoint.GetCachedSslCertificate().K(data != null ? (byte[])data.Clone() : null);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetPublicKeyDataRange(byte[] data, int offset, int length)
		{
			try
			{
				sovEndpoint.GetCachedSslCertificate().K(BufferHelper.F(data, offset, length));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetPublicKeyText(string text)
		{
			try
			{
				sovEndpoint.GetCachedSslCertificate().K(BufferHelper.Ux(text));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string PublicKeyIssuer()
		{
			return sovEndpoint.GetCachedSslCertificate().Wo();
		}

		public string PublicKeyThumbprint()
		{
			return sovEndpoint.GetCachedSslCertificate().WB();
		}

		public void SetPublicKeyIssuer(string value)
		{
			try
			{
				sovEndpoint.GetCachedSslCertificate().l(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string PublicKeyPassword()
		{
			return sovEndpoint.GetCachedSslCertificate().Tg();
		}

		public string PublicKeyPath()
		{
			return sovEndpoint.GetCachedSslCertificate().WP();
		}

		public string PublicKeyFriendlyName()
		{
			return sovEndpoint.GetCachedSslCertificate().TQ();
		}

		public bool IsPublicKeyLoaded()
		{
			return sovEndpoint.GetCachedSslCertificate().Wz();
		}

		public string PublicKeySerial()
		{
			return sovEndpoint.GetCachedSslCertificate().WF();
		}

		public string PublicKeyAlgorithm()
		{
			return sovEndpoint.GetCachedSslCertificate().TW();
		}

		public string PublicKeyHash()
		{
			return sovEndpoint.GetCachedSslCertificate().TB();
		}

		public void SetPublicKeyPassword(string value)
		{
			try
			{
				sovEndpoint.GetCachedSslCertificate().J(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public int PublicKeyVersion()
		{
			return sovEndpoint.GetCachedSslCertificate().Tm();
		}

		public string PublicKeyUsage()
		{
			return sovEndpoint.GetCachedSslCertificate().Ta();
		}

		public string PublicKeyKeyName()
		{
			return sovEndpoint.GetCachedSslCertificate().Tc();
		}

		public byte[] PublicKeyRaw()
		{
			return sovEndpoint.GetCachedSslCertificate().c();
		}

		public void SetPublicKeyRaw(byte[] data)
		{
			try
			{
				sovEndpoint.GetCachedSslCertificate().c(data != null ? (byte[])data.Clone() : null);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetPublicKeyRawRange(byte[] data, int offset, int length)
		{
			try
			{
				sovEndpoint.GetCachedSslCertificate().c(BufferHelper.F(data, offset, length));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetPublicKeyRawText(string text)
		{
			try
			{
				sovEndpoint.GetCachedSslCertificate().c(BufferHelper.Ux(text));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string PublicKeyDescription()
		{
			return sovEndpoint.GetCachedSslCertificate().o();
		}

		public void SetPublicKeyDescription(string value)
		{
			try
			{
				sovEndpoint.GetCachedSslCertificate().F(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public int PublicKeyStoreType()
		{
			return sovEndpoint.GetCachedSslCertificate().r();
		}

		/// <summary>
		/// Same table as CertificateStoreTypeName. Values outside 0 to 17 throw.
		/// </summary>
		public string PublicKeyStoreTypeName()
		{
			try
			{
				int type = PublicKeyStoreType();
				switch (type)
				{
					case 0: return "USER";
					case 1: return "MACHINE";
					case 2: return "PFXFILE";
					case 3: return "PFXBLOB";
					case 4: return "JKSFILE";
					case 5: return "JKSBLOB";
					case 6: return "PEMKEY_FILE";
					case 7: return "PEMKEY_BLOB";
					case 8: return "PUBLIC_KEY_FILE";
					case 9: return "PUBLIC_KEY_BLOB";
					case 10: return "SSHPUBLIC_KEY_BLOB";
					case 11: return "P7BFILE";
					case 12: return "P7BBLOB";
					case 13: return "SSHPUBLIC_KEY_FILE";
					case 14: return "PPKFILE";
					case 15: return "PPKBLOB";
					case 16: return "XMLFILE";
					case 17: return "XMLBLOB";
					default:
						throw new OpmlException("The Enum value '" + type + "' is invalid.");
				}
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetPublicKeyStoreType(int value)
		{
			try
			{
				sovEndpoint.GetCachedSslCertificate().a(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// A null value is rejected. The name is normalized before matching, and unknown names
		/// throw with the original value.
		/// </summary>
		public void SetPublicKeyStoreTypeName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 899, 981);
				switch (name)
				{
					case "USER": SetPublicKeyStoreType(0); break;
					case "MACHINE": SetPublicKeyStoreType(1); break;
					case "PFXFILE": SetPublicKeyStoreType(2); break;
					case "PFXBLOB": SetPublicKeyStoreType(3); break;
					case "JKSFILE": SetPublicKeyStoreType(4); break;
					case "JKSBLOB": SetPublicKeyStoreType(5); break;
					case "PEMKEY_FILE": SetPublicKeyStoreType(6); break;
					case "PEMKEY_BLOB": SetPublicKeyStoreType(7); break;
					case "PUBLIC_KEY_FILE": SetPublicKeyStoreType(8); break;
					case "PUBLIC_KEY_BLOB": SetPublicKeyStoreType(9); break;
					case "SSHPUBLIC_KEY_BLOB": SetPublicKeyStoreType(10); break;
					case "P7BFILE": SetPublicKeyStoreType(11); break;
					case "P7BBLOB": SetPublicKeyStoreType(12); break;
					case "SSHPUBLIC_KEY_FILE": SetPublicKeyStoreType(13); break;
					case "PPKFILE": SetPublicKeyStoreType(14); break;
					case "PPKBLOB": SetPublicKeyStoreType(15); break;
					case "XMLFILE": SetPublicKeyStoreType(16); break;
					case "XMLBLOB": SetPublicKeyStoreType(17); break;
					default:
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string PublicKeyContainer()
		{
			return sovEndpoint.GetCachedSslCertificate().Wx();
		}

		public void SetPublicKeyContainer(string value)
		{
			try
			{
				sovEndpoint.GetCachedSslCertificate().Y(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string PublicKeyProvider()
		{
			return sovEndpoint.GetCachedSslCertificate().WT();
		}

		public string PublicKeyCommonName()
		{
			return sovEndpoint.GetCachedSslCertificate().TE();
		}

		public string PublicKeyOrganization()
		{
			return sovEndpoint.GetCachedSslCertificate().TD();
		}

		public string PublicKeyCountry()
		{
			return sovEndpoint.GetCachedSslCertificate().To();
		}

		public string PublicKeyEmail()
		{
			return sovEndpoint.GetCachedSslCertificate().Tr();
		}

		public void SetPublicKeyLocation(string value)
		{
			try
			{
				sovEndpoint.GetCachedSslCertificate().o(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public int PublicKeyKeySize()
		{
			return sovEndpoint.GetCachedSslCertificate().TH();
		}

		public void SetPublicKeyKeySize(int value)
		{
			try
			{
				sovEndpoint.GetCachedSslCertificate().P(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public string PublicKeySignature()
		{
			return sovEndpoint.GetCachedSslCertificate().Tu();
		}

		public int GetTlsMode()
		{
			return sovEndpoint.GetConnectionMode();
		}

		/// <summary>
		/// 0 to 3 map to AUTOMATIC, IMPLICIT, EXPLICIT and NONE. Any other value throws, wrapped.
		/// </summary>
		public string GetTlsModeName()
		{
			try
			{
				int mode = GetTlsMode();
				switch (mode)
				{
					case 0: return "AUTOMATIC";
					case 1: return "IMPLICIT";
					case 2: return "EXPLICIT";
					case 3: return "NONE";
					default:
						throw new OpmlException("The Enum value '" + mode + "' is invalid.");
				}
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetTlsMode(int mode)
		{
			try
			{
				sovEndpoint.SetConnectionMode(mode);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// The name is normalized before matching, and must be one of the four names read back by
		/// GetTlsModeName.
		/// </summary>
		public void SetTlsModeName(string value)
		{
			try
			{
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				string name = MelmeTro.unauth_rst.NormalizeName<string>(value, 254, 168);
				switch (name)
				{
					case "AUTOMATIC":
						SetTlsMode(0);
						break;
					case "IMPLICIT":
						SetTlsMode(1);
						break;
					case "EXPLICIT":
						SetTlsMode(2);
						break;
					case "NONE":
						SetTlsMode(3);
						break;
					default:
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// Casts the endpoint to ScriptSession. If the endpoint is not of that type, this throws
		/// InvalidCastException, which is neither caught nor wrapped.
		/// </summary>
		public int GetAvailableBytes()
		{
			return ((ScriptSession)sovEndpoint).IsRunningOnMono();
		}

		public void SetMaxRetries(int value)
		{
			try
			{
				sovEndpoint.SetTimeoutValue(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public bool IsDataAvailable()
		{
			return sovEndpoint.GetTls13KeyShareGroups();
		}

		public void SetNoDelay(bool value)
		{
			try
			{
				sovEndpoint.SetPaused(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// Sends through SendBytes3, a separate path from SendBytes and SendSubnegotiation.
		/// </summary>
		public void SendPacket(byte[] data)
		{
			try
			{
				sovEndpoint.SendBytes3(data);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SendPacketRange(byte[] data, int offset, int length)
		{
			try
			{
				sovEndpoint.SendBytes3(BufferHelper.F(data, offset, length));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// Encoded with the endpoint charset as read at call time, like SendText.
		/// </summary>
		public void SendPacketText(string text)
		{
			try
			{
				sovEndpoint.SendBytes3(TextBytes.F(text, sovEndpoint.GetCharset()));
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetReadTimeout(int value)
		{
			try
			{
				sovEndpoint.SetPollInterval(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetWriteTimeout(int value)
		{
			try
			{
				sovEndpoint.SendWont(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// Returns the endpoint's result directly. Only OpmlException is wrapped.
		/// </summary>
		public string ReceiveText(string value)
		{
			try
			{
				return sovEndpoint.QueryProperty(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void SetConfigPath(string value)
		{
			try
			{
				sovEndpoint.SetTls12SignatureAlgorithms(value);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void Connect()
		{
			try
			{
				sovEndpoint.BeginDisconnect();
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void Terminate()
		{
			try
			{
				sovEndpoint.WaitBriefly();
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		public void Disconnect()
		{
			try
			{
				sovEndpoint.ResetState();
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// Passes the caller's array without cloning or slicing it.
		/// </summary>
		public void SendBlock(byte[] data)
		{
			try
			{
				sovEndpoint.SendBytes(data);
			}
			catch (OpmlException err)
			{
				throw new AgentWrapperException(err);
			}
		}

		/// <summary>
		/// Callback entry point used by the endpoint. It does nothing when no listener is set. It
		/// is virtual so a subclass can handle the event without a listener.
		/// </summary>
		public virtual void RaiseErrorCode(int code)
		{
			// The listener field is read fresh on each event, so a SetEventListener call between
			// events takes effect at once.
			if (_properties.c != null)
			{
				_properties.c.OnStatus(code);
			}
		}

		public virtual void RaiseMessage(int code, string text)
		{
			if (_properties.c != null)
			{
				_properties.c.OnText(code, text);
			}
		}

		public virtual void RaiseConnectionInfo(string host, int port, string text)
		{
			if (_properties.c != null)
			{
				_properties.c.OnLabel(host, port, text);
			}
		}

		public virtual void RaiseDataReceived(byte[] data)
		{
			if (_properties.c != null)
			{
				_properties.c.OnChunk(data);
			}
		}

		public virtual void RaiseStatusText(int code, string text)
		{
			if (_properties.c != null)
			{
				_properties.c.OnNotice(code, text);
			}
		}

		public virtual void RaiseProgress(int value)
		{
			if (_properties.c != null)
			{
				_properties.c.OnCount(value);
			}
		}

		public virtual void RaiseStateChange(int state)
		{
			if (_properties.c != null)
			{
				_properties.c.OnCode(state);
			}
		}

		public virtual void RaiseLogEntry(int level, string text)
		{
			if (_properties.c != null)
			{
				_properties.c.OnWarning(level, text);
			}
		}

		public virtual void RaiseCompleted()
		{
			if (_properties.c != null)
			{
				_properties.c.OnReset();
			}
		}

		/// <summary>
		/// Forwards all five arguments to OnFrame unchanged. The flags array is the caller's own
		/// instance, so changes the listener makes to it are visible to the endpoint.
		/// </summary>
		public virtual void WriteBaseBinary(byte[] data, string first, string second, string third, bool[] flags)
		{
			if (_properties.c != null)
			{
				_properties.c.OnFrame(data, first, second, third, flags);
			}
		}

		public virtual void WriteBase(string text)
		{
			if (_properties.c != null)
			{
				_properties.c.OnTag(text);
			}
		}

		/// <summary>
		/// Forwards the endpoint's array without copying it.
		/// </summary>
		public virtual void RaiseBinaryMessage(byte[] data)
		{
			if (_properties.c != null)
			{
				_properties.c.OnBlock(data);
			}
		}

		public virtual void RaiseCodeNotice(int code)
		{
			if (_properties.c != null)
			{
				_properties.c.OnLevel(code);
			}
		}

		public virtual void RaiseTimeoutEvent(int value)
		{
			if (_properties.c != null)
			{
				_properties.c.OnIndex(value);
			}
		}
	}
}
