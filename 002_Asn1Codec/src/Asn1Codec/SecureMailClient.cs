using System;
using System.Collections.Generic;
using System.IO;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// Public wrapper over a Pop3Session. Calls that fail inside the session with OpmlException
	/// reach the caller as AgentWrapperException. Session events are forwarded to an optional
	/// IEntrySink.
	/// </summary>
	public class SecureMailClient : IOptionSink, IBaseSink, IDisposable
	{

		/// <summary>
		/// Authentication scheme codes. They match the codes used by GetAuthSchemeName and
		/// SetAuthSchemeName, so keep all three in step.
		/// </summary>
		public const int AuthUserPassword = 0;
		public const int AuthCramMd5 = 1;
		public const int AuthNtlm = 2;

		public const int AuthApop = 3;

		public const int AuthSaslPlain = 4;

		public const int AuthSaslDigestMd5 = 5;
		public const int AuthKerberos = 6;
		/// <summary>
		/// Firewall type codes. They match GetFirewallTypeName and SetFirewallTypeName.
		/// </summary>
		public const int FirewallNone = 0;
		public const int FirewallTunnel = 1;
		public const int FirewallSocks4 = 2;
		public const int FirewallSocks5 = 3;
		/// <summary>
		/// Creates a client with no event sink. Events are dropped until SetEventSink is called.
		/// </summary>
		public SecureMailClient() : this(null) {
		}
		private Pop3Session session = null;
		private IEntrySink sink = null;
		/// <summary>
		/// The session receives this object as both of its sink arguments, so the Write* methods
		/// below are the only way its events reach the caller's sink.
		/// </summary>
		public SecureMailClient(IEntrySink eventSink) {
			sink = eventSink;
			// These defaults run in this order right after the session is built. If any step
			// throws OpmlException, the exception is swallowed and the remaining defaults are not
			// applied. If the Pop3Session constructor itself throws, session stays null, and every
			// member that uses it will then throw NullReferenceException.
			try {
				session = new Pop3Session(this, this);
				session.SetStage(0);
				session.SetHeadersOnly(false);
				((FileTransferClient)session).ParseInteger("");
				session.SetTls12SignatureAlgorithms("");
				session.SetTopLines(0);
				session.SetMessageIndex(1);
				session.SetPassword("");

				// Connection mode 3 maps to "NONE" in GetSslModeName, so a new client starts with
				// that mode.
				session.SetConnectionMode(3);
				session.SetTimeoutValue(60);
				session.SetUserName("");

			}
			catch (OpmlException)
			{
			}
		}
		/// <summary>
		/// Calling this more than once is harmless because session is set to null after the first
		/// call. Any later member that touches session will throw NullReferenceException.
		/// </summary>
		public void Dispose()
		{
			if (session != null)
			{
				session.Dispose();
				session = null;
			}
		}
		/// <summary>
		/// The sink can be replaced or cleared (set to null) at any time. Events raised after that
		/// go to the new sink, or are dropped when it is null.
		/// </summary>
		public void SetEventSink(IEntrySink eventSink) {
			sink = eventSink;
		}
		/// <summary>
		/// Getters like this one have no try block. An OpmlException from the session reaches the
		/// caller unwrapped, unlike the setters, which wrap it.
		/// </summary>
		public int GetAuthSchemeCode() {
			return session.GetTls13KeyShareGroups();
		}
		/// <summary>
		/// Maps the code to its name. A code outside 0..6 raises AgentWrapperException and never
		/// returns a fallback string.
		/// </summary>
		public string GetAuthSchemeName() {
			try {
				int code = GetAuthSchemeCode();
				switch (code)
				{
					case 0: return "USER_PASSWORD";
					case 1: return "CRAMMD5";
					case 2: return "NTLM";
					case 3: return "APOP";
					case 4: return "SASLPLAIN";
					case 5: return "SASLDIGEST_MD5";
					case 6: return "KERBEROS";
					default: throw new OpmlException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetAuthSchemeCode(int value) {
			try
			{
				session.SetStage(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// A null value is rejected before any normalization happens. A value counts as valid only
		/// if its normalized form is a key in the lookup table.
		/// </summary>
		public void SetAuthSchemeName(string value) {
			try {
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				if (MelmeTro.unauth_rst.NormalizeName<string>(value, 710, 656) != null)
				{
					// The table is built lazily on first use and stored in a static field, so it
					// is shared by all instances. The capacity of 7 equals the number of entries.
					// Two threads doing the first build at the same time could both run Add on the
					// same table.
					if (EnumCache.ldi == null)
					{
						EnumCache.ldi = new Dictionary<string, int>(7);
						EnumCache.ldi.Add("USER_PASSWORD", 0);
						EnumCache.ldi.Add("CRAMMD5", 1);
						EnumCache.ldi.Add("NTLM", 2);
						EnumCache.ldi.Add("APOP", 3);
						EnumCache.ldi.Add("SASLPLAIN", 4);
						EnumCache.ldi.Add("SASLDIGEST_MD5", 5);
						EnumCache.ldi.Add("KERBEROS", 6);
					}
					int strSwitchVal;
					// Dictionary uses the default ordinal comparer, so the lookup is
					// case-sensitive after normalization. A missed lookup yields -1, which matches
					// no case and falls through to the invalid-value throw below.
					switch (EnumCache.ldi.TryGetValue(MelmeTro.unauth_rst.NormalizeName<string>(value, 710, 656), out strSwitchVal) ? strSwitchVal : -1)
					{
						case 0: SetAuthSchemeCode(0); return;
						case 1: SetAuthSchemeCode(1); return;
						case 2: SetAuthSchemeCode(2); return;
						case 3: SetAuthSchemeCode(3); return;
						case 4: SetAuthSchemeCode(4); return;
						case 5: SetAuthSchemeCode(5); return;
						case 6: SetAuthSchemeCode(6); return;
					}
				}
				// Reached when normalization returns null or the name is not found. It is wrapped
				// into AgentWrapperException by the catch below.
				throw new OpmlException("The Enum string value '" + value + "' is invalid.");
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetUserName(string value) {
			try
			{
				session.SendRawCommand(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public bool IsLoginRequired() {
			return session.IsConnected();
		}
		public void SetLoginRequired(bool value) {
			try
			{
				session.StartConnection(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// Passing null removes the firewall settings object. After this, the firewall getters and
		/// setters dereference null and throw NullReferenceException until ResetFirewallSettings
		/// installs a new one.
		/// </summary>
		public void ClearFirewallSettings() {
			try
			{
				session.SetFirewallSettings(null);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// Replaces any existing firewall configuration with a default FirewallSettings instance.
		/// </summary>
		public void ResetFirewallSettings() {
			try
			{
				session.SetFirewallSettings(new FirewallSettings());
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// Reads through GetFirewallSettings(), so it requires that settings are present (see
		/// ClearFirewallSettings).
		/// </summary>
		public bool IsFirewallEnabled() {
			return session.GetFirewallSettings().GetAutoDetect();
		}
		public void SetFirewallEnabled(bool value) {
			try
			{
				session.GetFirewallSettings().SetAutoDetect(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetFirewallType() {
			return session.GetFirewallSettings().GetFirewallType();
		}
		public string GetFirewallTypeName() {
			try {
				int code = GetFirewallType();
				switch (code)
				{
					case 0: return "NONE";
					case 1: return "TUNNEL";
					case 2: return "SOCKS4";
					case 3: return "SOCKS5";
					default: throw new OpmlException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetFirewallType(int value) {
			try
			{
				session.GetFirewallSettings().SetFirewallType(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetFirewallTypeName(string value) {
			try {
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				// Normalization is repeated before each comparison rather than stored once. Branch
				// order does not matter because the four names are distinct.
				if (MelmeTro.unauth_rst.NormalizeName<string>(value, 81, 7) is string)
				{
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(value, 81, 7), "NONE", 385, 511))
					{
						SetFirewallType(0);
					}
					else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(value, 81, 7), "TUNNEL", 388, 506))
					{
						SetFirewallType(1);
					}
					else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(value, 81, 7), "SOCKS4", 58, 68))
					{
						SetFirewallType(2);
					}
					else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(value, 81, 7), "SOCKS5", 1020, 898))
					{
						SetFirewallType(3);
					}
					else
					{
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
					}
				}
				else
				{
					throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// A direct cast throws InvalidCastException if the session returns a non-string object.
		/// Getters that use "as" return null in that case instead.
		/// </summary>
		public string GetFirewallHost() {
			return session.GetFirewallSettings().GetHost();
		}
		public void SetFirewallHost(string value) {
			try
			{
				session.GetFirewallSettings().SetHost(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetFirewallUser() {
			return session.GetFirewallSettings().GetPassword2();
		}
		public void SetFirewallUser(string value) {
			try
			{
				session.GetFirewallSettings().SetPassword(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetFirewallPort() {
			return session.GetFirewallSettings().GetRoot();
		}
		public void SetFirewallPort(int value) {
			try
			{
				session.GetFirewallSettings().SetPort(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetFirewallPassword() {
			return session.GetFirewallSettings().GetUser();
		}
		public void SetFirewallPassword(string value) {
			try
			{
				session.GetFirewallSettings().SetUser(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public bool IsSecureMode() {
			return session.IsIdle4();
		}
		public bool IsImplicitSsl() {
			return session.IsHeadersOnly();
		}
		public void SetImplicitSsl(bool value) {
			try
			{
				session.SetHeadersOnly(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// The cast throws InvalidCastException whenever the returned object is not a string or
		/// null.
		/// </summary>
		public string GetCertificateStore() {
			return session.IsSecurityBypassed();
		}
		public string GetPassphrase() {
			return ((FileTransferClient)session).GetRecordFile();
		}
		/// <summary>
		/// The session is cast to FileTransferClient to reach this member. The constructor uses the
		/// same call with an empty string as its default.
		/// </summary>
		public void SetPassphrase(string value) {
			try
			{
				((FileTransferClient)session).ParseInteger(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetDirectory() {
			return session.GetLocalHost();
		}
		public void SetDirectory(string value) {
			try
			{
				session.SetLocalHost(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetTimeout() {
			return session.GetServerResponseCode();
		}
		public void SetTimeout(int value) {
			try
			{
				session.ConnectTo(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetHeader() {
			return session.GetHostName();
		}
		public void SetHeader(string value) {
			try
			{
				session.SetTls12SignatureAlgorithms(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetBufferSize() {
			return session.GetTopLines();
		}
		public void SetBufferSize(int value) {
			try
			{
				session.SetTopLines(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public byte[] GetRawBytes() {
			return session.GetBodyBytes();
		}
		public string GetCharText() {
			return session.GetCc();
		}
		public int GetRecordCount() {
			return session.GetMessageNumber();
		}
		public string GetMessageId() {
			return session.GetDate();
		}
		public string GetSubjectLine() {
			return session.GetFrom();
		}
		/// <summary>
		/// Counts the header entries in the list from session.GetHeaders(). Indexes passed to the
		/// GetItem/SetItem methods are expected to fall within this count.
		/// </summary>
		public int GetItemCount() {
			return ColumnVisitor.CountItems<System.Collections.ArrayList>(session.GetHeaders(), 'ƴ', 'Ǜ');
		}
		/// <summary>
		/// Each list element is cast to TextAccumulator, so an element of another type throws
		/// InvalidCastException.
		/// </summary>
		public string GetItemName(int index) {
			return ((TextAccumulator)FileAttachment.GetListItem<System.Collections.ArrayList>(session.GetHeaders(), index, 'Ǥ', 385)).GetName();
		}
		public void SetItemValue(int index, string value) {
			try
			{
				((TextAccumulator)FileAttachment.GetListItem<System.Collections.ArrayList>(session.GetHeaders(), index, 'G', 34)).SetName(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetItemLabel(int index) {
			return ((TextAccumulator)FileAttachment.GetListItem<System.Collections.ArrayList>(session.GetHeaders(), index, 'ɩ', 524)).GetValue();
		}
		public void SetItemLabel(int index, string value) {
			try
			{
				((TextAccumulator)FileAttachment.GetListItem<System.Collections.ArrayList>(session.GetHeaders(), index, 'Ò', 183)).SetValue(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetBody() {
			return session.GetHeaderText();
		}
		public int GetFlags() {
			return session.GetMessageIndex();
		}
		public void SetFlags(int value) {
			try
			{
				session.SetMessageIndex(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// The attachment accessors all index into session.GetRecipientList() and cast each element
		/// to FilterCondition2.
		/// </summary>
		public int GetAttachmentCount() {
			return ColumnVisitor.CountItems<System.Collections.ArrayList>(session.GetRecipientList(), 'ɉ', 'Ȧ');
		}
		public string GetAttachmentName(int index) {
			return ((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(session.GetRecipientList(), index, 'Ƹ', 477)).GetOperator();
		}
		public void SetAttachmentName(int index, string value) {
			try
			{
				((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(session.GetRecipientList(), index, 'Α', 1012)).SetOperator(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetAttachmentPath(int index) {
			return ((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(session.GetRecipientList(), index, 'Ȳ', 599)).GetText4();
		}
		public void SetAttachmentPath(int index, string value) {
			try
			{
				((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(session.GetRecipientList(), index, 'ͣ', 774)).SetText(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetAttachmentType(int index) {
			return ((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(session.GetRecipientList(), index, 'Ⱥ', 607)).GetValueText();
		}
		public void SetAttachmentType(int index, string value) {
			try
			{
				((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(session.GetRecipientList(), index, '¸', 221)).SetValueText(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetAttachmentSize(int index) {
			return ((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(session.GetRecipientList(), index, 'Ł', 292)).GetPassword();
		}
		public void SetAttachmentSize(int index, int value) {
			try
			{
				((FilterCondition2)FileAttachment.GetListItem<System.Collections.ArrayList>(session.GetRecipientList(), index, 'Ĉ', 365)).SetFlags(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetSender() {
			return session.GetReplyTo();
		}
		public int GetPriority() {
			return session.GetMessageSize();
		}
		public string GetReplyTo() {
			return session.GetSubject();
		}
		public string GetRecipient() {
			return session.GetBodyString();
		}
		public string GetCc() {
			return session.GetTo();
		}
		public string GetBcc() {
			return session.GetUniqueId();
		}
		public string GetKeywords() {
			return session.GetPassword();
		}
		public void SetCharset(string value) {
			try
			{
				session.SetPassword(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void ClearCertificate() {
			try
			{
				session.SetClientCertificate(null);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// Installs an empty CertificateHolder, so the key accessors have an object to work on.
		/// </summary>
		public void ResetCertificate() {
			try
			{
				session.SetClientCertificate(new CertificateHolder());
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// Every SetCertificate* overload replaces the whole holder. Values set earlier through the
		/// key accessors are not carried over.
		/// </summary>
		public void SetCertificateFlag(bool value) {
			try
			{
				session.SetClientCertificate(new CertificateHolder(value));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetCertificatePath(string value) {
			try
			{
				session.SetClientCertificate(new CertificateHolder(value));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetCertificatePathAndFlag(string path, bool flag) {
			try
			{
				session.SetClientCertificate(new CertificateHolder(path, flag));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// The array goes through EncryptingStream.CloneValue before it is stored. A null array is
		/// passed as null without calling CloneValue.
		/// </summary>
		public void SetCertificateData(byte[] data) {
			try
			{
				session.SetClientCertificate(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 709, 642) : null));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetCertificateDataAndFlag(byte[] data, bool flag) {
			try
			{
				session.SetClientCertificate(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 51, 116) : null, flag));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// storeType uses the same codes as GetKeyStoreTypeName, 0..17.
		/// </summary>
		public void SetCertificateFields(int storeType, string store, string password, string subject) {
			try
			{
				session.SetClientCertificate(new CertificateHolder(storeType, store, password, subject));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetCertificateFieldsAndFlag(int storeType, string store, string password, string subject, bool flag) {
			try
			{
				session.SetClientCertificate(new CertificateHolder(storeType, store, password, subject, flag));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetCertificateBlob(int storeType, string store, string password, byte[] data) {
			try
			{
				session.SetClientCertificate(new CertificateHolder(storeType, store, password, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 383, 312) : null));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetCertificateBlobAndFlag(int storeType, string store, string password, byte[] data, bool flag) {
			try
			{
				session.SetClientCertificate(new CertificateHolder(storeType, store, password, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 187, 252) : null, flag));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetCertificateStoreBlob(int storeType, byte[] store, string password, string subject) {
			try
			{
				session.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 659, 724) : null, password, subject));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetCertificateStoreBlobAndFlag(int storeType, byte[] store, string password, string subject, bool flag) {
			try
			{
				session.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 483, 420) : null, password, subject, flag));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetCertificateStoreBlobs(int storeType, byte[] store, string password, byte[] data) {
			try
			{
				session.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 2, 69) : null, password, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 743, 672) : null));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetCertificateStoreBlobsAndFlag(int storeType, byte[] store, string password, byte[] data, bool flag) {
			try
			{
				session.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 744, 687) : null, password, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 482, 421) : null, flag));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// All accessors from here to GetKeyStoreSerial operate on the current client certificate
		/// holder, so one must be set first.
		/// </summary>
		public string GetPrivateKeyName() {
			return session.GetClientCertificate().Wc();
		}
		public byte[] GetPrivateKeyData() {
			return session.GetClientCertificate().P();
		}
		public void SetPrivateKeyData(byte[] value) {
			try
			{
				session.GetClientCertificate().K(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 682, 749) : null);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// BufferHelper.F receives value, offset and length as given, with no bounds check in this
		/// method.
		/// </summary>
		public void SetPrivateKeySlice(byte[] value, int offset, int length) {
			try
			{
				session.GetClientCertificate().K(BufferHelper.F(value, offset, length));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// The text is converted by BufferHelper.Ux before it is stored, through the same setter as
		/// SetPrivateKeyData.
		/// </summary>
		public void SetPrivateKeyText(string value) {
			try
			{
				session.GetClientCertificate().K(BufferHelper.Ux(value));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetPublicKeyName() {
			return session.GetClientCertificate().Wo();
		}
		public string GetPublicKeyLabel() {
			return session.GetClientCertificate().WB();
		}
		public void SetPublicKeyLabel(string value) {
			try
			{
				session.GetClientCertificate().l(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyPassword() {
			return session.GetClientCertificate().Tg();
		}
		public string GetKeyPassphrase() {
			return session.GetClientCertificate().WP();
		}
		public string GetKeyAlias() {
			return session.GetClientCertificate().TQ();
		}
		public bool IsKeyExportable() {
			return session.GetClientCertificate().Wz();
		}
		public string GetKeyAlgorithm() {
			return session.GetClientCertificate().WF();
		}
		public string GetKeyUsage() {
			return session.GetClientCertificate().TW();
		}
		public string GetKeyIssuer() {
			return session.GetClientCertificate().TB();
		}
		public void SetKeyIssuer(string value) {
			try
			{
				session.GetClientCertificate().J(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetKeyLength() {
			return session.GetClientCertificate().Tm();
		}
		public string GetKeySubject() {
			return session.GetClientCertificate().Ta();
		}
		public string GetKeyThumbprint() {
			return session.GetClientCertificate().Tc();
		}
		public byte[] GetKeyData() {
			return session.GetClientCertificate().c();
		}
		public void SetKeyData(byte[] value) {
			try
			{
				session.GetClientCertificate().c(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 634, 573) : null);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeySlice(byte[] value, int offset, int length) {
			try
			{
				session.GetClientCertificate().c(BufferHelper.F(value, offset, length));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyText(string value) {
			try
			{
				session.GetClientCertificate().c(BufferHelper.Ux(value));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreName() {
			return session.GetClientCertificate().o();
		}
		public void SetKeyStoreName(string value) {
			try
			{
				session.GetClientCertificate().F(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetKeyStoreType() {
			return session.GetClientCertificate().r();
		}
		/// <summary>
		/// Valid codes are 0..17. Any other code raises AgentWrapperException.
		/// </summary>
		public string GetKeyStoreTypeName() {
			try {
				int code = GetKeyStoreType();
				switch (code)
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
					default: throw new OpmlException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreType(int value) {
			try
			{
				session.GetClientCertificate().a(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreTypeName(string value) {
			try {
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				// Same lazy static table pattern as SetAuthSchemeName. The capacity of 18 equals
				// the number of entries, and unknown names fall through to the throw.
				if (MelmeTro.unauth_rst.NormalizeName<string>(value, 307, 357) != null)
				{
					if (EnumCache.ldj == null)
					{
						EnumCache.ldj = new Dictionary<string, int>(18);
						EnumCache.ldj.Add("USER", 0);
						EnumCache.ldj.Add("MACHINE", 1);
						EnumCache.ldj.Add("PFXFILE", 2);
						EnumCache.ldj.Add("PFXBLOB", 3);
						EnumCache.ldj.Add("JKSFILE", 4);
						EnumCache.ldj.Add("JKSBLOB", 5);
						EnumCache.ldj.Add("PEMKEY_FILE", 6);
						EnumCache.ldj.Add("PEMKEY_BLOB", 7);
						EnumCache.ldj.Add("PUBLIC_KEY_FILE", 8);
						EnumCache.ldj.Add("PUBLIC_KEY_BLOB", 9);
						EnumCache.ldj.Add("SSHPUBLIC_KEY_BLOB", 10);
						EnumCache.ldj.Add("P7BFILE", 11);
						EnumCache.ldj.Add("P7BBLOB", 12);
						EnumCache.ldj.Add("SSHPUBLIC_KEY_FILE", 13);
						EnumCache.ldj.Add("PPKFILE", 14);
						EnumCache.ldj.Add("PPKBLOB", 15);
						EnumCache.ldj.Add("XMLFILE", 16);
						EnumCache.ldj.Add("XMLBLOB", 17);
					}
					int strSwitchVal;
					switch (EnumCache.ldj.TryGetValue(MelmeTro.unauth_rst.NormalizeName<string>(value, 307, 357), out strSwitchVal) ? strSwitchVal : -1)
					{
						case 0: SetKeyStoreType(0); return;
						case 1: SetKeyStoreType(1); return;
						case 2: SetKeyStoreType(2); return;
						case 3: SetKeyStoreType(3); return;
						case 4: SetKeyStoreType(4); return;
						case 5: SetKeyStoreType(5); return;
						case 6: SetKeyStoreType(6); return;
						case 7: SetKeyStoreType(7); return;
						case 8: SetKeyStoreType(8); return;
						case 9: SetKeyStoreType(9); return;
						case 10: SetKeyStoreType(10); return;
						case 11: SetKeyStoreType(11); return;
						case 12: SetKeyStoreType(12); return;
						case 13: SetKeyStoreType(13); return;
						case 14: SetKeyStoreType(14); return;
						case 15: SetKeyStoreType(15); return;
						case 16: SetKeyStoreType(16); return;
						case 17: SetKeyStoreType(17); return;
					}
				}
				throw new OpmlException("The Enum string value '" + value + "' is invalid.");
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreLocation() {
			return session.GetClientCertificate().Wx();
		}
		public void SetKeyStoreLocation(string value) {
			try
			{
				session.GetClientCertificate().Y(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreProvider() {
			return session.GetClientCertificate().WT();
		}
		public string GetKeyStorePassword() {
			return session.GetClientCertificate().TE();
		}
		public string GetKeyStoreAlias() {
			return session.GetClientCertificate().TD();
		}
		public string GetKeyStoreSubject() {
			return session.GetClientCertificate().To();
		}
		public string GetKeyStoreIssuer() {
			return session.GetClientCertificate().Tr();
		}
		public void SetKeyStoreIssuer(string value) {
			try
			{
				session.GetClientCertificate().o(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetKeyStoreFlags() {
			return session.GetClientCertificate().TH();
		}
		public void SetKeyStoreFlags(int value) {
			try
			{
				session.GetClientCertificate().P(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreSerial() {
			return session.GetClientCertificate().Tu();
		}
		/// <summary>
		/// Same clear/reset/replace rules as the client certificate methods, but applied to the
		/// holder returned by session.GetOwner().
		/// </summary>
		public void ClearKeyStoreCert() {
			try
			{
				session.SetOwner(null);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void ResetKeyStoreCert() {
			try
			{
				session.SetOwner(new CertificateHolder());
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreCertFlag(bool value) {
			try
			{
				session.SetOwner(new CertificateHolder(value));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreCertPath(string value) {
			try
			{
				session.SetOwner(new CertificateHolder(value));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreCertPathAndFlag(string path, bool flag) {
			try
			{
				session.SetOwner(new CertificateHolder(path, flag));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreCertData(byte[] data) {
			try
			{
				session.SetOwner(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 429, 490) : null));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreCertDataAndFlag(byte[] data, bool flag) {
			try
			{
				session.SetOwner(new CertificateHolder(data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 68, 3) : null, flag));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreCertFields(int storeType, string store, string password, string subject) {
			try
			{
				session.SetOwner(new CertificateHolder(storeType, store, password, subject));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreCertFieldsAndFlag(int storeType, string store, string password, string subject, bool flag) {
			try
			{
				session.SetOwner(new CertificateHolder(storeType, store, password, subject, flag));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreCertBlob(int storeType, string store, string password, byte[] data) {
			try
			{
				session.SetOwner(new CertificateHolder(storeType, store, password, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 811, 876) : null));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreCertBlobAndFlag(int storeType, string store, string password, byte[] data, bool flag) {
			try
			{
				session.SetOwner(new CertificateHolder(storeType, store, password, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 1010, 949) : null, flag));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreBlob(int storeType, byte[] store, string password, string subject) {
			try
			{
				session.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 730, 669) : null, password, subject));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreBlobAndFlag(int storeType, byte[] store, string password, string subject, bool flag) {
			try
			{
				session.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 969, 910) : null, password, subject, flag));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreBlobs(int storeType, byte[] store, string password, byte[] data) {
			try
			{
				session.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 764, 699) : null, password, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 775, 832) : null));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreBlobsAndFlag(int storeType, byte[] store, string password, byte[] data, bool flag) {
			try
			{
				session.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])EncryptingStream.CloneValue<System.Array>(store, 53, 114) : null, password, data != null ? (byte[])EncryptingStream.CloneValue<System.Array>(data, 810, 877) : null, flag));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// Accessors from here to GetKeyStoreTitle require the GetOwner() holder to be non-null.
		/// </summary>
		public string GetKeyStoreUser() {
			return session.GetOwner().Wc();
		}
		public byte[] GetKeyStoreSecret() {
			return session.GetOwner().P();
		}
		public void SetKeyStoreSecret(byte[] value) {
			try
			{
				session.GetOwner().K(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 754, 693) : null);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreSecretSlice(byte[] value, int offset, int length) {
			try
			{
				session.GetOwner().K(BufferHelper.F(value, offset, length));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreSecretText(string value) {
			try
			{
				session.GetOwner().K(BufferHelper.Ux(value));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreDomain() {
			return session.GetOwner().Wo();
		}
		public string GetKeyStoreRealm() {
			return session.GetOwner().WB();
		}
		public void SetKeyStoreRealm(string value) {
			try
			{
				session.GetOwner().l(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreScope() {
			return session.GetOwner().Tg();
		}
		public string GetKeyStoreToken() {
			return session.GetOwner().WP();
		}
		public string GetKeyStoreTokenType() {
			return session.GetOwner().TQ();
		}
		public bool IsKeyStoreTokenValid() {
			return session.GetOwner().Wz();
		}
		public string GetKeyStoreVersion() {
			return session.GetOwner().WF();
		}
		public string GetKeyStoreRevision() {
			return session.GetOwner().TW();
		}
		public string GetKeyStoreLabel() {
			return session.GetOwner().TB();
		}
		public void SetKeyStoreLabel(string value) {
			try
			{
				session.GetOwner().J(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetKeyStoreOrder() {
			return session.GetOwner().Tm();
		}
		public string GetKeyStoreNote() {
			return session.GetOwner().Ta();
		}
		public string GetKeyStoreCode() {
			return session.GetOwner().Tc();
		}
		public byte[] GetKeyStoreBytes() {
			return session.GetOwner().c();
		}
		public void SetKeyStoreBytes(byte[] value) {
			try
			{
				session.GetOwner().c(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 49, 118) : null);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreBytesSlice(byte[] value, int offset, int length) {
			try
			{
				session.GetOwner().c(BufferHelper.F(value, offset, length));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreCode(string value) {
			try
			{
				session.GetOwner().c(BufferHelper.Ux(value));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreTag() {
			return session.GetOwner().o();
		}
		public void SetKeyStoreTag(string value) {
			try
			{
				session.GetOwner().F(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetKeyStoreIndex() {
			return session.GetOwner().r();
		}
		public string GetKeyStoreIndexName() {
			try {
				int code = GetKeyStoreIndex();
				switch (code)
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
					default: throw new OpmlException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreIndex(int value) {
			try
			{
				session.GetOwner().a(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreIndexName(string value) {
			try {
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				// Uses its own table, ldk, with the same 18 names and codes as ldj. Any change to
				// one table has to be made in all of them, ldi, ldj, ldk and ldl, where they share
				// entries.
				if (MelmeTro.unauth_rst.NormalizeName<string>(value, 906, 988) is string)
				{
					if (EnumCache.ldk == null)
					{
						EnumCache.ldk = new Dictionary<string, int>(18);
						EnumCache.ldk.Add("USER", 0);
						EnumCache.ldk.Add("MACHINE", 1);
						EnumCache.ldk.Add("PFXFILE", 2);
						EnumCache.ldk.Add("PFXBLOB", 3);
						EnumCache.ldk.Add("JKSFILE", 4);
						EnumCache.ldk.Add("JKSBLOB", 5);
						EnumCache.ldk.Add("PEMKEY_FILE", 6);
						EnumCache.ldk.Add("PEMKEY_BLOB", 7);
						EnumCache.ldk.Add("PUBLIC_KEY_FILE", 8);
						EnumCache.ldk.Add("PUBLIC_KEY_BLOB", 9);
						EnumCache.ldk.Add("SSHPUBLIC_KEY_BLOB", 10);
						EnumCache.ldk.Add("P7BFILE", 11);
						EnumCache.ldk.Add("P7BBLOB", 12);
						EnumCache.ldk.Add("SSHPUBLIC_KEY_FILE", 13);
						EnumCache.ldk.Add("PPKFILE", 14);
						EnumCache.ldk.Add("PPKBLOB", 15);
						EnumCache.ldk.Add("XMLFILE", 16);
						EnumCache.ldk.Add("XMLBLOB", 17);
					}
					int strSwitchVal;
					switch (EnumCache.ldk.TryGetValue(MelmeTro.unauth_rst.NormalizeName<string>(value, 906, 988), out strSwitchVal) ? strSwitchVal : -1)
					{
						case 0: SetKeyStoreIndex(0); return;
						case 1: SetKeyStoreIndex(1); return;
						case 2: SetKeyStoreIndex(2); return;
						case 3: SetKeyStoreIndex(3); return;
						case 4: SetKeyStoreIndex(4); return;
						case 5: SetKeyStoreIndex(5); return;
						case 6: SetKeyStoreIndex(6); return;
						case 7: SetKeyStoreIndex(7); return;
						case 8: SetKeyStoreIndex(8); return;
						case 9: SetKeyStoreIndex(9); return;
						case 10: SetKeyStoreIndex(10); return;
						case 11: SetKeyStoreIndex(11); return;
						case 12: SetKeyStoreIndex(12); return;
						case 13: SetKeyStoreIndex(13); return;
						case 14: SetKeyStoreIndex(14); return;
						case 15: SetKeyStoreIndex(15); return;
						case 16: SetKeyStoreIndex(16); return;
						case 17: SetKeyStoreIndex(17); return;
					}
				}
				throw new OpmlException("The Enum string value '" + value + "' is invalid.");
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreMark() {
			return session.GetOwner().Wx();
		}
		public void SetKeyStoreMark(string value) {
			try
			{
				session.GetOwner().Y(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStorePrefix() {
			return session.GetOwner().WT();
		}
		public string GetKeyStoreSuffix() {
			return session.GetOwner().TE();
		}
		public string GetKeyStoreHost() {
			return session.GetOwner().TD();
		}
		public string GetKeyStorePort() {
			return session.GetOwner().To();
		}
		public string GetKeyStoreServer() {
			return session.GetOwner().Tr();
		}
		public void SetKeyStoreServer(string value) {
			try
			{
				session.GetOwner().o(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetKeyStoreCount() {
			return session.GetOwner().TH();
		}
		public void SetKeyStoreCount(int value) {
			try
			{
				session.GetOwner().P(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreTitle() {
			return session.GetOwner().Tu();
		}
		public bool IsKeyStoreOpen() {
			return session.IsModeActive();
		}
		public void SetKeyStoreOpen(bool value) {
			try
			{
				session.SetModeActive(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// Accessors from here to GetKeyStoreEnd act on session.GetCachedSslCertificate(). There is
		/// no setter in this class for that holder.
		/// </summary>
		public string GetKeyStoreUri() {
			return session.GetCachedSslCertificate().Wc();
		}
		public byte[] GetKeyStoreHeader() {
			return session.GetCachedSslCertificate().P();
		}
		public void SetKeyStoreHeader(byte[] value) {
			try
			{
				session.GetCachedSslCertificate().K(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 189, 250) : null);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreHeaderSlice(byte[] value, int offset, int length) {
			try
			{
				session.GetCachedSslCertificate().K(BufferHelper.F(value, offset, length));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreHeaderText(string value) {
			try
			{
				session.GetCachedSslCertificate().K(BufferHelper.Ux(value));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreFooter() {
			return session.GetCachedSslCertificate().Wo();
		}
		public string GetKeyStoreBody() {
			return session.GetCachedSslCertificate().WB();
		}
		public void SetKeyStoreBody(string value) {
			try
			{
				session.GetCachedSslCertificate().l(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreEncoding() {
			return session.GetCachedSslCertificate().Tg();
		}
		public string GetKeyStoreCharset() {
			return session.GetCachedSslCertificate().WP();
		}
		public string GetKeyStoreLocale() {
			return session.GetCachedSslCertificate().TQ();
		}
		public bool IsKeyStoreReadOnly() {
			return session.GetCachedSslCertificate().Wz();
		}
		public string GetKeyStoreMode() {
			return session.GetCachedSslCertificate().WF();
		}
		public string GetKeyStoreOwner() {
			return session.GetCachedSslCertificate().TW();
		}
		public string GetKeyStoreGroup() {
			return session.GetCachedSslCertificate().TB();
		}
		public void SetKeyStoreGroup(string value) {
			try
			{
				session.GetCachedSslCertificate().J(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetKeyStoreLimit() {
			return session.GetCachedSslCertificate().Tm();
		}
		public string GetKeyStoreFilter() {
			return session.GetCachedSslCertificate().Ta();
		}
		public string GetKeyStoreQuery() {
			return session.GetCachedSslCertificate().Tc();
		}
		public byte[] GetKeyStoreRaw() {
			return session.GetCachedSslCertificate().c();
		}
		public void SetKeyStoreRaw(byte[] value) {
			try
			{
				session.GetCachedSslCertificate().c(value != null ? (byte[])EncryptingStream.CloneValue<System.Array>(value, 668, 731) : null);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreRawSlice(byte[] value, int offset, int length) {
			try
			{
				session.GetCachedSslCertificate().c(BufferHelper.F(value, offset, length));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreRawText(string value) {
			try
			{
				session.GetCachedSslCertificate().c(BufferHelper.Ux(value));
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreSource() {
			return session.GetCachedSslCertificate().o();
		}
		public void SetKeyStoreSource(string value) {
			try
			{
				session.GetCachedSslCertificate().F(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetKeyStoreFlagCode() {
			return session.GetCachedSslCertificate().r();
		}
		public string GetKeyStoreFlagName() {
			try {
				int code = GetKeyStoreFlagCode();
				switch (code)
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
					default: throw new OpmlException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreFlagCode(int value) {
			try
			{
				session.GetCachedSslCertificate().a(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetKeyStoreFlagName(string value) {
			try {
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				// Uses table ldl, which mirrors ldj and ldk.
				if (MelmeTro.unauth_rst.NormalizeName<string>(value, 345, 271) != null)
				{
					if (EnumCache.ldl == null)
					{
						EnumCache.ldl = new Dictionary<string, int>(18);
						EnumCache.ldl.Add("USER", 0);
						EnumCache.ldl.Add("MACHINE", 1);
						EnumCache.ldl.Add("PFXFILE", 2);
						EnumCache.ldl.Add("PFXBLOB", 3);
						EnumCache.ldl.Add("JKSFILE", 4);
						EnumCache.ldl.Add("JKSBLOB", 5);
						EnumCache.ldl.Add("PEMKEY_FILE", 6);
						EnumCache.ldl.Add("PEMKEY_BLOB", 7);
						EnumCache.ldl.Add("PUBLIC_KEY_FILE", 8);
						EnumCache.ldl.Add("PUBLIC_KEY_BLOB", 9);
						EnumCache.ldl.Add("SSHPUBLIC_KEY_BLOB", 10);
						EnumCache.ldl.Add("P7BFILE", 11);
						EnumCache.ldl.Add("P7BBLOB", 12);
						EnumCache.ldl.Add("SSHPUBLIC_KEY_FILE", 13);
						EnumCache.ldl.Add("PPKFILE", 14);
						EnumCache.ldl.Add("PPKBLOB", 15);
						EnumCache.ldl.Add("XMLFILE", 16);
						EnumCache.ldl.Add("XMLBLOB", 17);
					}
					int strSwitchVal;
					switch (EnumCache.ldl.TryGetValue(MelmeTro.unauth_rst.NormalizeName<string>(value, 345, 271), out strSwitchVal) ? strSwitchVal : -1)
					{
						case 0: SetKeyStoreFlagCode(0); return;
						case 1: SetKeyStoreFlagCode(1); return;
						case 2: SetKeyStoreFlagCode(2); return;
						case 3: SetKeyStoreFlagCode(3); return;
						case 4: SetKeyStoreFlagCode(4); return;
						case 5: SetKeyStoreFlagCode(5); return;
						case 6: SetKeyStoreFlagCode(6); return;
						case 7: SetKeyStoreFlagCode(7); return;
						case 8: SetKeyStoreFlagCode(8); return;
						case 9: SetKeyStoreFlagCode(9); return;
						case 10: SetKeyStoreFlagCode(10); return;
						case 11: SetKeyStoreFlagCode(11); return;
						case 12: SetKeyStoreFlagCode(12); return;
						case 13: SetKeyStoreFlagCode(13); return;
						case 14: SetKeyStoreFlagCode(14); return;
						case 15: SetKeyStoreFlagCode(15); return;
						case 16: SetKeyStoreFlagCode(16); return;
						case 17: SetKeyStoreFlagCode(17); return;
					}
				}
				throw new OpmlException("The Enum string value '" + value + "' is invalid.");
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreTarget() {
			return session.GetCachedSslCertificate().Wx();
		}
		public void SetKeyStoreTarget(string value) {
			try
			{
				session.GetCachedSslCertificate().Y(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreAnchor() {
			return session.GetCachedSslCertificate().WT();
		}
		public string GetKeyStoreSpan() {
			return session.GetCachedSslCertificate().TE();
		}
		public string GetKeyStoreTrail() {
			return session.GetCachedSslCertificate().TD();
		}
		public string GetKeyStoreTail() {
			return session.GetCachedSslCertificate().To();
		}
		public string GetKeyStoreStop() {
			return session.GetCachedSslCertificate().Tr();
		}
		public void SetKeyStoreStop(string value) {
			try
			{
				session.GetCachedSslCertificate().o(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetKeyStoreStart() {
			return session.GetCachedSslCertificate().TH();
		}
		public void SetKeyStoreStart(int value) {
			try
			{
				session.GetCachedSslCertificate().P(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public string GetKeyStoreEnd() {
			return session.GetCachedSslCertificate().Tu();
		}
		/// <summary>
		/// Connection mode codes: 0 AUTOMATIC, 1 IMPLICIT, 2 EXPLICIT, 3 NONE. The constructor sets
		/// 3.
		/// </summary>
		public int GetSslMode() {
			return session.GetConnectionMode();
		}
		public string GetSslModeName() {
			try {
				int code = GetSslMode();
				switch (code)
				{
					case 0: return "AUTOMATIC";
					case 1: return "IMPLICIT";
					case 2: return "EXPLICIT";
					case 3: return "NONE";
					default: throw new OpmlException("The Enum value '" + code + "' is invalid.");
				}
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetSslMode(int value) {
			try
			{
				session.SetConnectionMode(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void SetSslModeName(string value) {
			try {
				if (value == null)
				{
					throw new OpmlException("The Enum string value can't be null.");
				}
				if (MelmeTro.unauth_rst.NormalizeName<string>(value, 722, 644) is string)
				{
					if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(value, 722, 644), "AUTOMATIC", 198, 184))
					{
						SetSslMode(0);
					}
					else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(value, 722, 644), "IMPLICIT", 752, 654))
					{
						SetSslMode(1);
					}
					else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(value, 722, 644), "EXPLICIT", 598, 552))
					{
						SetSslMode(2);
					}
					else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.unauth_rst.NormalizeName<string>(value, 722, 644), "NONE", 1018, 900))
					{
						SetSslMode(3);
					}
					else
					{
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
					}
				}
				else
				{
					throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public int GetRetryCount() {
			// The session is cast to ScriptSession. If it is not one, InvalidCastException is
			// thrown unwrapped.
			int result = ((ScriptSession)session).IsRunningOnMono();
			return result;
		}
		public void SetRetryCount(int value) {
			try
			{
				// This is the same setter the constructor calls with 60.
				session.SetTimeoutValue(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public long GetLongTimeout() {
			return session.GetMailboxSize();
		}
		public string GetLogPath() {
			return session.GetUserName();
		}
		public void SetLogPath(string value) {
			try
			{
				session.SetUserName(value);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// A null or non-string property value comes back as null, not as an error.
		/// </summary>
		public string GetLogEntry(string name) {
			try {
				return session.QueryProperty(name);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// The result is cast with (string), so a non-string result throws InvalidCastException,
		/// which the catch does not handle.
		/// </summary>
		public string SendCommand(string command) {
			try {
				return session.ParseInteger(command);
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// Each action method below makes one session call. Only OpmlException is wrapped; other
		/// exception types pass through unchanged.
		/// </summary>
		public void Stop() {
			try
			{
				session.IsWindowsPlatform();
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void Open() {
			try
			{
				session.IsSslEnabled();
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void Close() {
			try
			{
				session.GetRecordFile();
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void Connect() {
			try
			{
				session.GetAuthHeader();
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void Disconnect() {
			try
			{
				session.WaitBriefly();
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void Reset() {
			try
			{
				session.Interrupt();
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void Flush() {
			try
			{
				session.IsMasterThreadEnabled();
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void Start() {
			try
			{
				session.ListUniqueIds();
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void Receive() {
			try
			{
				session.ResetState();
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		public void Abort() {
			try
			{
				session.ThrowPendingErrors();
			}
			catch (OpmlException _e)
			{
				throw new AgentWrapperException(_e);
			}
		}
		/// <summary>
		/// The stream must be a StreamAdapter. Any other stream throws InvalidCastException before
		/// the session is called, and that exception is not wrapped.
		/// </summary>
		public void AttachLogStream(System.IO.Stream stream) {
			try {
				session.ProcessMessage((StreamAdapter)stream);
				return;
			}
			catch (OpmlException exc)
			{
				throw new AgentWrapperException(exc);
			}
		}
		/// <summary>
		/// All sink callbacks forward unchanged when a sink is set and do nothing otherwise. They
		/// are virtual, so a subclass can intercept events even when no sink is set.
		/// </summary>
		public virtual void WriteOptionNamed(string name, int code, string text) {
			if (sink != null)
			{
				sink.WriteNamedEntry(name, code, text);
			}
		}
		public virtual void WriteOptionNumber(int value) {
			if (sink != null)
			{
				sink.WriteEntryCount(value);
			}
		}
		public virtual void WriteOptionKey(int code, string text) {
			if (sink != null)
			{
				sink.WriteEntryTag(code, text);
			}
		}
		public virtual void WriteOptionPair(string name, string value) {
			if (sink != null)
			{
				sink.WriteEntryPair(name, value);
			}
		}
		public virtual void WriteOptionRange(int code, string text, int length) {
			if (sink != null)
			{
				sink.WriteEntryRange(code, text, length);
			}
		}
		public virtual void WriteOptionTag(int code, string text) {
			if (sink != null)
			{
				sink.WriteEntryValue(code, text);
			}
		}
		public virtual void WriteBaseBinary(byte[] data, string first, string second, string third, bool[] flags) {
			if (sink != null)
			{
				sink.WriteEntryBinary(data, first, second, third, flags);
			}
		}
		public virtual void WriteBase(string text) {
			if (sink != null)
			{
				sink.WriteEntryText(text);
			}
		}
		public virtual void WriteOptionCount(int value) {
			if (sink != null)
			{
				sink.WriteEntryNumber(value);
			}
		}
		/// <summary>
		/// position is a long and length an int, and both are passed through unchanged.
		/// </summary>
		public virtual void WriteOptionBlock(int code, long position, int length, byte[] data, bool last) {
			if (sink != null)
			{
				sink.WriteEntryBlock(code, position, length, data, last);
			}
		}
	}
}
