using System;
using System.IO;

namespace Asn1Codec {
	public class ConnectionWrapper2 : ConnectionBase2, IBaseSink, IDisposable
	{
		#region Local Members

		public const int AuthBasic = 0;
		public const int AuthDigest = 1;
		public const int AuthProprietary = 2;
		public const int AuthNone = 3;
		public const int AuthNtlm = 4;
		public const int AuthNegotiate = 5;
		public const int AuthOAuth = 6;
		public const int OptionFirst = 0;
		public const int OptionSecond = 1;
		public const int OptionThird = 2;
		private MultipartRequest request;
		private AuthSettings.SettingsHolder listenerHolder;
		#endregion

		#region Instantiation

		public ConnectionWrapper2() : this(null)
		{
		}

		public ConnectionWrapper2(IConnectionEvents listener)
		{
			listenerHolder = new AuthSettings.SettingsHolder();
			request = null;
			listenerHolder.Events = listener;

			try
			{
				request = new MultipartRequest(this, this);
				request.@in("");
				request.iJ("");
				request.@if(0);
				request.ic(0);
				request.ParseInteger("");
				request.iL("");
				request.SetTimeoutValue(60);
				request.iT(0L);
				request.hR("");
				request.iV("");
			}
			catch (OpmlException) { }
		}

		#endregion

		#region Cleanup

		public void Dispose()
		{
			if ( request != null )
			{
				request.Dispose();
				request = null;
			}
		}

		#endregion

		#region Properties

		public void SetEventListener(IConnectionEvents value) { this.listenerHolder.Events = value; }

		public string GetAccept() {
			return this.request.fE();
		}
		public void SetAccept(string value) {
			try {
				this.request.@in(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetAuthorization() {
			return this.request.fr();
		}
		public void SetAuthorization(string value) {
			try {
				this.request.iJ(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public int GetAuthSchemeIndex() {
			return this.request.fh();
		}
		public string GetAuthScheme() {
			try {
				int value = GetAuthSchemeIndex();
				switch (value) {
					case 0:
						return "BASIC";
					case 1:
						return "DIGEST";
					case 2:
						return "PROPRIETARY";
					case 3:
						return "NONE";
					case 4:
						return "NTLM";
					case 5:
						return "NEGOTIATE";
					case 6:
						return "OAUTH";
					default:
						throw new OpmlException("The Enum value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAuthScheme(int value) {
			try {
				this.request.@if(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAuthSchemeByName(string value) {
			try {
				if (value == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "BASIC":
						this.SetAuthScheme(0);
						break;
					case "DIGEST":
						this.SetAuthScheme(1);
						break;
					case "PROPRIETARY":
						this.SetAuthScheme(2);
						break;
					case "NONE":
						this.SetAuthScheme(3);
						break;
					case "NTLM":
						this.SetAuthScheme(4);
						break;
					case "NEGOTIATE":
						this.SetAuthScheme(5);
						break;
					case "OAUTH":
						this.SetAuthScheme(6);
						break;
					default:
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public bool GetBoolOption() {
			return this.request.IsConnected();
		}
		public void SetBoolOption(bool value) {
			try {
				this.request.StartConnection(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetContentType() {
			return this.request.fD();
		}
		public void SetContentType(string value) {
			try {
				this.request.hs(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void RemoveItemAt(int index) { this.request.QU().RemoveAt(index); }
		public void ClearCookies() { this.request.QU().Clear(); }
		public void AddCookieItem() { this.request.QU().Add(new Cookie()); }
		public void AddCookieItem(string name, string value) { this.request.QU().Add(new Cookie(name, value)); }
		public int GetItemCount() { return this.request.QU().Count; }
		public string GetTextItem(int index) { return ((Cookie)this.request.QU()[index]).GetDomain(); }
		public string GetCookieExpiration(int index) { return ((Cookie)this.request.QU()[index]).GetExpires(); }
		public string GetCookieName(int index) { return ((Cookie)this.request.QU()[index]).GetDivFlag(); }
		public void SetTextItem(int index, string value) {
			try {
				((Cookie)this.request.QU()[index]).SetName(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetCookiePath(int index) { return ((Cookie)this.request.QU()[index]).GetPath(); }
		public bool IsCookieSecure(int index) { return ((Cookie)this.request.QU()[index]).IsSecure(); }
		public string GetCookieValue(int index) { return ((Cookie)this.request.QU()[index]).GetValue(); }
		public void SetCookieValue(int index, string value) {
			try {
				((Cookie)this.request.QU()[index]).SetValue(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void RemoveFileVarAt(int index) { this.request.GetFileVars().RemoveAt(index); }
		public void ClearFileVars() { this.request.GetFileVars().Clear(); }
		public void AddFileVarItem() { this.request.GetFileVars().Add(new FileAttachment()); }
		public void AddFileVarItem(string name, string fileName) { this.request.GetFileVars().Add(new FileAttachment(name, fileName)); }
		public void AddFileVarItem(string name, Stream stream) { this.request.GetFileVars().Add(new FileAttachment(name, (StreamAdapter)stream)); }
		public void AddFileVarItem(string name, byte[] data) {
			this.request.GetFileVars().Add(new FileAttachment(name, data != null ? (byte[])data.Clone() : null));
		}
		public int GetFileVarCount() { return this.request.GetFileVars().Count; }
		public string GetFileVarContentType(int index) { return ((FileAttachment)this.request.GetFileVars()[index]).GetRoot(); }
		public void SetFileVarContentType(int index, string value) {
			try {
				((FileAttachment)this.request.GetFileVars()[index]).SetMediaType(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetFileVarFileName(int index) { return ((FileAttachment)this.request.GetFileVars()[index]).GetPassword(); }
		public void SetFileVarFileName(int index, string value) {
			try {
				((FileAttachment)this.request.GetFileVars()[index]).ParseDispositionParameters(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetFileVarData(int index, byte[] value) {
			try {
				((FileAttachment)this.request.GetFileVars()[index]).SetBytes(value != null ? (byte[])value.Clone() : null);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetFileVarData(int index, byte[] value, int offset, int length) {
			try {
				((FileAttachment)this.request.GetFileVars()[index]).SetBytes(BufferHelper.F(value, offset, length));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetFileVarData(int index, string value) {
			try {
				((FileAttachment)this.request.GetFileVars()[index]).SetBytes(BufferHelper.Ux(value));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public Stream GetFileVarStream(int index) {
			return (Stream)((FileAttachment)this.request.GetFileVars()[index]).GetContentStream();
		}
		public void SetFileVarStream(int index, Stream value) {
			try {
				((FileAttachment)this.request.GetFileVars()[index]).SetStream((StreamAdapter)value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetSecondaryText(int index) { return ((FileAttachment)this.request.GetFileVars()[index]).GetName(); }
		public void SetFileVarName(int index, string value) {
			try {
				((FileAttachment)this.request.GetFileVars()[index]).SetName(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void ClearFirewall() {
			try {
				this.request.SetFirewallSettings(null);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void ResetFirewall() {
			try {
				this.request.SetFirewallSettings(new FirewallSettings());
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public bool GetFirewallAutoDetect() {
			return this.request.GetFirewallSettings().GetAutoDetect();
		}
		public void SetFirewallAutoDetect(bool value) {
			try {
				this.request.GetFirewallSettings().SetAutoDetect(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public int GetFirewallTypeIndex() {
			return this.request.GetFirewallSettings().GetFirewallType();
		}
		public string GetFirewallType() {
			try {
				int value = GetFirewallTypeIndex();
				switch (value) {
					case 0:
						return "NONE";
					case 1:
						return "TUNNEL";
					case 2:
						return "SOCKS4";
					case 3:
						return "SOCKS5";
					default:
						throw new OpmlException("The Enum value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetFirewallTypeIndex(int value) {
			try {
				this.request.GetFirewallSettings().SetFirewallType(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetFirewallType(string value) {
			try {
				if (value == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "NONE":
						this.SetFirewallTypeIndex(0);
						break;
					case "TUNNEL":
						this.SetFirewallTypeIndex(1);
						break;
					case "SOCKS4":
						this.SetFirewallTypeIndex(2);
						break;
					case "SOCKS5":
						this.SetFirewallTypeIndex(3);
						break;
					default:
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetFirewallHost() {
			return this.request.GetFirewallSettings().GetHost();
		}
		public void SetFirewallHost(string value) {
			try {
				this.request.GetFirewallSettings().SetHost(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetFirewallPassword() {
			return this.request.GetFirewallSettings().GetPassword2();
		}
		public void SetFirewallPassword(string value) {
			try {
				this.request.GetFirewallSettings().SetPassword(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public int GetFirewallPort() {
			return this.request.GetFirewallSettings().GetRoot();
		}
		public void SetFirewallPort(int value) {
			try {
				this.request.GetFirewallSettings().SetPort(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetFirewallUser() {
			return this.request.GetFirewallSettings().GetUser();
		}
		public void SetFirewallUser(string value) {
			try {
				this.request.GetFirewallSettings().SetUser(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public int GetProxyAutoAuthIndex() {
			return this.request.QJ();
		}
		public string GetProxyAutoAuth() {
			try {
				int value = GetProxyAutoAuthIndex();
				switch (value) {
					case 0:
						return "NEVER";
					case 1:
						return "ALWAYS";
					case 2:
						return "SAME_SCHEME";
					default:
						throw new OpmlException("The Enum value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetProxyAutoAuthIndex(int value) {
			try {
				this.request.ic(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetProxyAutoAuth(string value) {
			try {
				if (value == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "NEVER":
						SetProxyAutoAuthIndex(0);
						break;
					case "ALWAYS":
						SetProxyAutoAuthIndex(1);
						break;
					case "SAME_SCHEME":
						SetProxyAutoAuthIndex(2);
						break;
					default:
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void RemoveFormVarAt(int index) { this.request.GetFormVars().RemoveAt(index); }
		public void ClearFormVars() { this.request.GetFormVars().Clear(); }
		public void AddFormVarItem() { this.request.GetFormVars().Add(new TextAttachment()); }
		public void AddFormVarItem(string name, string value) { this.request.GetFormVars().Add(new TextAttachment(name, value)); }
		public int GetFormVarCount() { return this.request.GetFormVars().Count; }
		public string GetFormVarContentType(int index) { return ((TextAttachment)this.request.GetFormVars()[index]).GetRoot(); }
		public void SetFormVarContentType(int index, string value) {
			try {
				((TextAttachment)this.request.GetFormVars()[index]).SetMediaType(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetFormVarName(int index) { return ((TextAttachment)this.request.GetFormVars()[index]).GetName(); }
		public void SetFormVarName(int index, string value) {
			try {
				((TextAttachment)this.request.GetFormVars()[index]).SetName(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetFormVarValue(int index) { return ((TextAttachment)this.request.GetFormVars()[index]).GetBoundary(); }
		public void SetFormVarValue(int index, string value) {
			try {
				((TextAttachment)this.request.GetFormVars()[index]).SetContent(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetFrom() {
			return this.request.fl();
		}
		public void SetFrom(string value) {
			try {
				this.request.iK(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public bool IsIdle() {
			return this.request.ff();
		}

		public string GetLocalFile() {
			return ((FileTransferClient)this.request).GetRecordFile();
		}
		public void SetLocalFile(string value) {
			try {
				this.request.ParseInteger(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetLocalHost() {
			return this.request.GetLocalHost();
		}
		public void SetLocalHost(string value) {
			try {
				this.request.SetLocalHost(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetOtherHeaders() {
			return this.request.QP();
		}
		public void SetOtherHeaders(string value) {
			try {
				this.request.iA(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public int GetParsedHeaderCount() { return this.request.Qi().Count; }
		public string GetParsedHeaderField(int index) { return ((TextAccumulator)this.request.Qi()[index]).GetName(); }
		public void SetParsedHeaderField(int index, string value) {
			try {
				((TextAccumulator)this.request.Qi()[index]).SetName(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetParsedHeaderValue(int index) { return ((TextAccumulator)this.request.Qi()[index]).GetValue(); }
		public void SetParsedHeaderValue(int index, string value) {
			try {
				((TextAccumulator)this.request.Qi()[index]).SetValue(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetPassword() {
			return this.request.fc();
		}
		public void SetPassword(string value) {
			try {
				this.request.iL(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void ClearProxy() {
			try {
				this.request.hp(null);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void ResetProxy() {
			try {
				this.request.hp(new AuthSettings());
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetProxy(string server, int port) {
			try {
				this.request.hp(new AuthSettings(server, port));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetProxy(string server, int port, string user, string password) {
			try {
				this.request.hp(new AuthSettings(server, port, user, password));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public int GetProxyAuthSchemeIndex() {
			return this.request.fW().GetScheme();
		}
		public string GetSslProviderType() {
			try {
				int value = GetProxyAuthSchemeIndex();
				switch (value) {
					case 0:
						return "BASIC";
					case 1:
						return "DIGEST";
					case 2:
						return "PROPRIETARY";
					case 3:
						return "NONE";
					case 4:
						return "NTLM";
					case 5:
						return "NEGOTIATE";
					default:
						throw new OpmlException("The Enum value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetProxyAuthSchemeIndex(int value) {
			try {
				this.request.fW().SetScheme(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetSslProviderType(string value) {
			try {
				if (value == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "BASIC":
						SetProxyAuthSchemeIndex(0);
						break;
					case "DIGEST":
						SetProxyAuthSchemeIndex(1);
						break;
					case "PROPRIETARY":
						SetProxyAuthSchemeIndex(2);
						break;
					case "NONE":
						SetProxyAuthSchemeIndex(3);
						break;
					case "NTLM":
						SetProxyAuthSchemeIndex(4);
						break;
					case "NEGOTIATE":
						SetProxyAuthSchemeIndex(5);
						break;
					default:
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public bool GetProxyAutoDetect() {
			return this.request.fW().IsOptionsFlagSet();
		}
		public void SetProxyAutoDetect(bool value) {
			try {
				this.request.fW().SetOptionsFlag(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetProxyPassword() {
			return this.request.fW().GetPassword3();
		}
		public void SetProxyPassword(string value) {
			try {
				this.request.fW().SetPassword(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public int GetProxyPort() {
			return this.request.fW().GetPassword();
		}
		public void SetProxyPort(int value) {
			try {
				this.request.fW().SetPort(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetProxyServer() {
			return this.request.fW().GetHostName();
		}
		public void SetProxyServer(string value) {
			try {
				this.request.fW().SetHostName(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public int GetProxyAuthTypeIndex() {
			return this.request.fW().GetOptionsMode();
		}
		public string GetProxyAuthType() {
			try {
				int value = GetProxyAuthTypeIndex();
				switch (value) {
					case 0:
						return "AUTOMATIC";
					case 1:
						return "ALWAYS";
					case 2:
						return "NEVER";
					case 3:
						return "TUNNEL";
					default:
						throw new OpmlException("The Enum value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetProxyAuthTypeIndex(int value) {
			try {
				this.request.fW().SetOptionsMode(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetProxyAuthType(string value) {
			try {
				if (value == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "AUTOMATIC":
						this.SetProxyAuthTypeIndex(0);
						break;
					case "ALWAYS":
						this.SetProxyAuthTypeIndex(1);
						break;
					case "NEVER":
						this.SetProxyAuthTypeIndex(2);
						break;
					case "TUNNEL":
						this.SetProxyAuthTypeIndex(3);
						break;
					default:
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetProxyUser() {
			return this.request.fW().GetUserName();
		}
		public void SetProxyUser(string value) {
			try {
				this.request.fW().SetUserName(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetReferer() {
			return this.request.fb();
		}
		public void SetReferer(string value) {
			try {
				this.request.iM(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void ClearAcceptCert() {
			try {
				this.request.SetClientCertificate(null);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void ResetAcceptCert() {
			try {
				this.request.SetClientCertificate(new CertificateHolder());
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCert(bool value) {
			try {
				this.request.SetClientCertificate(new CertificateHolder(value));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCert(string value) {
			try {
				this.request.SetClientCertificate(new CertificateHolder(value));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCert(string value, bool flag) {
			try {
				this.request.SetClientCertificate(new CertificateHolder(value, flag));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCert(byte[] value) {
			try {
				this.request.SetClientCertificate(new CertificateHolder(value != null ? (byte[])value.Clone() : null));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCert(byte[] value, bool flag) {
			try {
				this.request.SetClientCertificate(new CertificateHolder(value != null ? (byte[])value.Clone() : null, flag));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCert(int storeType, string store, string storePassword, string subject) {
			try {
				this.request.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCert(int storeType, string store, string storePassword, string subject, bool flag) {
			try {
				this.request.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, subject, flag));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCert(int storeType, string store, string storePassword, byte[] encoded) {
			try {
				this.request.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])encoded.Clone() : null));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCert(int storeType, string store, string storePassword, byte[] encoded, bool flag) {
			try {
				this.request.SetClientCertificate(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])encoded.Clone() : null, flag));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCert(int storeType, byte[] store, string storePassword, string subject) {
			try {
				this.request.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCert(int storeType, byte[] store, string storePassword, string subject, bool flag) {
			try {
				this.request.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject, flag));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCert(int storeType, byte[] store, string storePassword, byte[] encoded) {
			try {
				this.request.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, encoded != null ? (byte[])encoded.Clone() : null));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCert(int storeType, byte[] store, string storePassword, byte[] encoded, bool flag) {
			try {
				this.request.SetClientCertificate(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, encoded != null ? (byte[])encoded.Clone() : null, flag));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetAcceptCertEffectiveDate() {
			return this.request.GetClientCertificate().Wc();
		}
		public byte[] GetAcceptCertEncoded() {
			return this.request.GetClientCertificate().P();
		}
		public void SetAcceptCertEncoded(byte[] value) {
			try {
				this.request.GetClientCertificate().K(value != null ? (byte[])value.Clone() : null);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCertEncoded(byte[] value, int offset, int length) {
			try {
				this.request.GetClientCertificate().K(BufferHelper.F(value, offset, length));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCertEncoded(string value) {
			try {
				this.request.GetClientCertificate().K(BufferHelper.Ux(value));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetAcceptCertExpirationDate() {
			return this.request.GetClientCertificate().Wo();
		}
		public string GetAcceptCertExtendedKeyUsage() {
			return this.request.GetClientCertificate().WB();
		}
		public void SetAcceptCertExtendedKeyUsage(string value) {
			try {
				this.request.GetClientCertificate().l(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetAcceptCertFingerprint() {
			return this.request.GetClientCertificate().Tg();
		}
		public string GetAcceptCertFingerprintSha1() {
			return this.request.GetClientCertificate().WP();
		}
		public string GetAcceptCertFingerprintSha256() {
			return this.request.GetClientCertificate().TQ();
		}
		public bool IsAcceptCertPrivateKeyAvailable() {
			return this.request.GetClientCertificate().Wz();
		}
		public string GetAcceptCertPrivateKeyContainer() {
			return this.request.GetClientCertificate().WF();
		}
		public string GetAcceptCertPublicKey() {
			return this.request.GetClientCertificate().TW();
		}
		public string GetAcceptCertPublicKeyAlgorithm() {
			return this.request.GetClientCertificate().TB();
		}
		public void SetAcceptCertPublicKeyAlgorithm(string value) {
			try {
				this.request.GetClientCertificate().J(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public int GetAcceptCertPublicKeyLength() {
			return this.request.GetClientCertificate().Tm();
		}
		public string GetAcceptCertSerialNumber() {
			return this.request.GetClientCertificate().Ta();
		}
		public string GetAcceptCertSignatureAlgorithm() {
			return this.request.GetClientCertificate().Tc();
		}
		public byte[] GetAcceptCertStore() {
			return this.request.GetClientCertificate().c();
		}
		public void SetAcceptCertStore(byte[] value) {
			try {
				this.request.GetClientCertificate().c(value != null ? (byte[])value.Clone() : null);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCertStore(byte[] value, int offset, int length) {
			try {
				this.request.GetClientCertificate().c(BufferHelper.F(value, offset, length));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCertStore(string value) {
			try {
				this.request.GetClientCertificate().c(BufferHelper.Ux(value));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetAcceptCertStorePassword() {
			return this.request.GetClientCertificate().o();
		}
		public void SetAcceptCertStorePassword(string value) {
			try {
				this.request.GetClientCertificate().F(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public int GetAcceptCertStoreTypeIndex() {
			return this.request.GetClientCertificate().r();
		}
		public string GetCertificateStoreType() {
			try {
				int value = GetAcceptCertStoreTypeIndex();
				switch (value) {
					case 0:
						return "USER";
					case 1:
						return "MACHINE";
					case 2:
						return "PFXFILE";
					case 3:
						return "PFXBLOB";
					case 4:
						return "JKSFILE";
					case 5:
						return "JKSBLOB";
					case 6:
						return "PEMKEY_FILE";
					case 7:
						return "PEMKEY_BLOB";
					case 8:
						return "PUBLIC_KEY_FILE";
					case 9:
						return "PUBLIC_KEY_BLOB";
					case 10:
						return "SSHPUBLIC_KEY_BLOB";
					case 11:
						return "P7BFILE";
					case 12:
						return "P7BBLOB";
					case 13:
						return "SSHPUBLIC_KEY_FILE";
					case 14:
						return "PPKFILE";
					case 15:
						return "PPKBLOB";
					case 16:
						return "XMLFILE";
					case 17:
						return "XMLBLOB";
					default:
						throw new OpmlException("The Enum value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetAcceptCertStoreTypeIndex(int value) {
			try {
				this.request.GetClientCertificate().a(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCertificateStoreType(string value) {
			try {
				if (value == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "USER":
						SetAcceptCertStoreTypeIndex(0);
						break;
					case "MACHINE":
						SetAcceptCertStoreTypeIndex(1);
						break;
					case "PFXFILE":
						SetAcceptCertStoreTypeIndex(2);
						break;
					case "PFXBLOB":
						SetAcceptCertStoreTypeIndex(3);
						break;
					case "JKSFILE":
						SetAcceptCertStoreTypeIndex(4);
						break;
					case "JKSBLOB":
						SetAcceptCertStoreTypeIndex(5);
						break;
					case "PEMKEY_FILE":
						SetAcceptCertStoreTypeIndex(6);
						break;
					case "PEMKEY_BLOB":
						SetAcceptCertStoreTypeIndex(7);
						break;
					case "PUBLIC_KEY_FILE":
						SetAcceptCertStoreTypeIndex(8);
						break;
					case "PUBLIC_KEY_BLOB":
						SetAcceptCertStoreTypeIndex(9);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						SetAcceptCertStoreTypeIndex(10);
						break;
					case "P7BFILE":
						SetAcceptCertStoreTypeIndex(11);
						break;
					case "P7BBLOB":
						SetAcceptCertStoreTypeIndex(12);
						break;
					case "SSHPUBLIC_KEY_FILE":
						SetAcceptCertStoreTypeIndex(13);
						break;
					case "PPKFILE":
						SetAcceptCertStoreTypeIndex(14);
						break;
					case "PPKBLOB":
						SetAcceptCertStoreTypeIndex(15);
						break;
					case "XMLFILE":
						SetAcceptCertStoreTypeIndex(16);
						break;
					case "XMLBLOB":
						SetAcceptCertStoreTypeIndex(17);
						break;
					default:
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetAcceptCertSubject() {
			return this.request.GetClientCertificate().Wx();
		}
		public void SetAcceptCertSubject(string value) {
			try {
				this.request.GetClientCertificate().Y(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetAcceptCertSubjectAltNames() {
			return this.request.GetClientCertificate().WT();
		}
		public string GetAcceptCertThumbprintMd5() {
			return this.request.GetClientCertificate().TE();
		}
		public string GetAcceptCertThumbprintSha1() {
			return this.request.GetClientCertificate().TD();
		}
		public string GetAcceptCertThumbprintSha256() {
			return this.request.GetClientCertificate().To();
		}
		public string GetAcceptCertUsage() {
			return this.request.GetClientCertificate().Tr();
		}
		public void SetAcceptCertUsage(string value) {
			try {
				this.request.GetClientCertificate().o(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public int GetAcceptCertUsageFlags() {
			return this.request.GetClientCertificate().TH();
		}
		public void SetAcceptCertUsageFlags(int value) {
			try {
				this.request.GetClientCertificate().P(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetAcceptCertVersion() {
			return this.request.GetClientCertificate().Tu();
		}

		public void ClearCert() {
			try {
				this.request.SetOwner(null);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void ResetCert() {
			try {
				this.request.SetOwner(new CertificateHolder());
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCert(bool value) {
			try {
				this.request.SetOwner(new CertificateHolder(value));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCert(string value) {
			try {
				this.request.SetOwner(new CertificateHolder(value));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCert(string value, bool flag) {
			try {
				this.request.SetOwner(new CertificateHolder(value, flag));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCert(byte[] value) {
			try {
				this.request.SetOwner(new CertificateHolder(value != null ? (byte[])value.Clone() : null));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCert(byte[] value, bool flag) {
			try {
				this.request.SetOwner(new CertificateHolder(value != null ? (byte[])value.Clone() : null, flag));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCert(int storeType, string store, string storePassword, string subject) {
			try {
				this.request.SetOwner(new CertificateHolder(storeType, store, storePassword, subject));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCert(int storeType, string store, string storePassword, string subject, bool flag) {
			try {
				this.request.SetOwner(new CertificateHolder(storeType, store, storePassword, subject, flag));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCert(int storeType, string store, string storePassword, byte[] encoded) {
			try {
				this.request.SetOwner(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])encoded.Clone() : null));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCert(int storeType, string store, string storePassword, byte[] encoded, bool flag) {
			try {
				this.request.SetOwner(new CertificateHolder(storeType, store, storePassword, encoded != null ? (byte[])encoded.Clone() : null, flag));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCert(int storeType, byte[] store, string storePassword, string subject) {
			try {
				this.request.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCert(int storeType, byte[] store, string storePassword, string subject, bool flag) {
			try {
				this.request.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, subject, flag));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCert(int storeType, byte[] store, string storePassword, byte[] encoded) {
			try {
				this.request.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, encoded != null ? (byte[])encoded.Clone() : null));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCert(int storeType, byte[] store, string storePassword, byte[] encoded, bool flag) {
			try {
				this.request.SetOwner(new CertificateHolder(storeType, store != null ? (byte[])store.Clone() : null, storePassword, encoded != null ? (byte[])encoded.Clone() : null, flag));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetCertEffectiveDate() {
			return this.request.GetOwner().Wc();
		}
		public byte[] GetCertEncoded() {
			return this.request.GetOwner().P();
		}
		public void SetCertEncoded(byte[] value) {
			try {
				this.request.GetOwner().K(value != null ? (byte[])value.Clone() : null);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCertEncoded(byte[] value, int offset, int length) {
			try {
				this.request.GetOwner().K(BufferHelper.F(value, offset, length));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCertEncoded(string value) {
			try {
				this.request.GetOwner().K(BufferHelper.Ux(value));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetCertExpirationDate() {
			return this.request.GetOwner().Wo();
		}
		public string GetCertExtendedKeyUsage() {
			return this.request.GetOwner().WB();
		}
		public void SetCertExtendedKeyUsage(string value) {
			try {
				this.request.GetOwner().l(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetCertFingerprint() {
			return this.request.GetOwner().Tg();
		}
		public string GetCertFingerprintSha1() {
			return this.request.GetOwner().WP();
		}
		public string GetCertFingerprintSha256() {
			return this.request.GetOwner().TQ();
		}
		public bool IsCertPrivateKeyAvailable() {
			return this.request.GetOwner().Wz();
		}
		public string GetCertPrivateKeyContainer() {
			return this.request.GetOwner().WF();
		}
		public string GetCertPublicKey() {
			return this.request.GetOwner().TW();
		}
		public string GetCertPublicKeyAlgorithm() {
			return this.request.GetOwner().TB();
		}
		public void SetCertPublicKeyAlgorithm(string value) {
			try {
				this.request.GetOwner().J(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public int GetCertPublicKeyLength() {
			return this.request.GetOwner().Tm();
		}
		public string GetCertSerialNumber() {
			return this.request.GetOwner().Ta();
		}
		public string GetCertSignatureAlgorithm() {
			return this.request.GetOwner().Tc();
		}
		public byte[] GetCertStore() {
			return this.request.GetOwner().c();
		}
		public void SetCertStore(byte[] value) {
			try {
				this.request.GetOwner().c(value != null ? (byte[])value.Clone() : null);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCertStore(byte[] value, int offset, int length) {
			try {
				this.request.GetOwner().c(BufferHelper.F(value, offset, length));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCertStore(string value) {
			try {
				this.request.GetOwner().c(BufferHelper.Ux(value));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetCertStorePassword() {
			return this.request.GetOwner().o();
		}
		public void SetCertStorePassword(string value) {
			try {
				this.request.GetOwner().F(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public int GetCertStoreTypeIndex() {
			return this.request.GetOwner().r();
		}
		public string GetCertificateStoreName() {
			try {
				int value = GetCertStoreTypeIndex();
				switch (value) {
					case 0:
						return "USER";
					case 1:
						return "MACHINE";
					case 2:
						return "PFXFILE";
					case 3:
						return "PFXBLOB";
					case 4:
						return "JKSFILE";
					case 5:
						return "JKSBLOB";
					case 6:
						return "PEMKEY_FILE";
					case 7:
						return "PEMKEY_BLOB";
					case 8:
						return "PUBLIC_KEY_FILE";
					case 9:
						return "PUBLIC_KEY_BLOB";
					case 10:
						return "SSHPUBLIC_KEY_BLOB";
					case 11:
						return "P7BFILE";
					case 12:
						return "P7BBLOB";
					case 13:
						return "SSHPUBLIC_KEY_FILE";
					case 14:
						return "PPKFILE";
					case 15:
						return "PPKBLOB";
					case 16:
						return "XMLFILE";
					case 17:
						return "XMLBLOB";
					default:
						throw new OpmlException("The Enum value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCertStoreTypeIndex(int value) {
			try {
				this.request.GetOwner().a(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCertificateStoreTypeByName(string value) {
			try {
				if (value == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "USER":
						SetCertStoreTypeIndex(0);
						break;
					case "MACHINE":
						SetCertStoreTypeIndex(1);
						break;
					case "PFXFILE":
						SetCertStoreTypeIndex(2);
						break;
					case "PFXBLOB":
						SetCertStoreTypeIndex(3);
						break;
					case "JKSFILE":
						SetCertStoreTypeIndex(4);
						break;
					case "JKSBLOB":
						SetCertStoreTypeIndex(5);
						break;
					case "PEMKEY_FILE":
						SetCertStoreTypeIndex(6);
						break;
					case "PEMKEY_BLOB":
						SetCertStoreTypeIndex(7);
						break;
					case "PUBLIC_KEY_FILE":
						SetCertStoreTypeIndex(8);
						break;
					case "PUBLIC_KEY_BLOB":
						SetCertStoreTypeIndex(9);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						SetCertStoreTypeIndex(10);
						break;
					case "P7BFILE":
						SetCertStoreTypeIndex(11);
						break;
					case "P7BBLOB":
						SetCertStoreTypeIndex(12);
						break;
					case "SSHPUBLIC_KEY_FILE":
						SetCertStoreTypeIndex(13);
						break;
					case "PPKFILE":
						SetCertStoreTypeIndex(14);
						break;
					case "PPKBLOB":
						SetCertStoreTypeIndex(15);
						break;
					case "XMLFILE":
						SetCertStoreTypeIndex(16);
						break;
					case "XMLBLOB":
						SetCertStoreTypeIndex(17);
						break;
					default:
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetCertSubject() {
			return this.request.GetOwner().Wx();
		}
		public void SetCertSubject(string value) {
			try {
				this.request.GetOwner().Y(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetCertSubjectAltNames() {
			return this.request.GetOwner().WT();
		}
		public string GetCertThumbprintMd5() {
			return this.request.GetOwner().TE();
		}
		public string GetCertThumbprintSha1() {
			return this.request.GetOwner().TD();
		}
		public string GetCertThumbprintSha256() {
			return this.request.GetOwner().To();
		}
		public string GetCertUsage() {
			return this.request.GetOwner().Tr();
		}
		public void SetCertUsage(string value) {
			try {
				this.request.GetOwner().o(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public int GetCertUsageFlags() {
			return this.request.GetOwner().TH();
		}
		public void SetCertUsageFlags(int value) {
			try {
				this.request.GetOwner().P(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetCertVersion() {
			return this.request.GetOwner().Tu();
		}

		public string GetServerCertEffectiveDate() {
			return this.request.GetCachedSslCertificate().Wc();
		}
		public byte[] GetServerCertEncoded() {
			return this.request.GetCachedSslCertificate().P();
		}
		public void SetServerCertEncoded(byte[] value) {
			try {
				this.request.GetCachedSslCertificate().K(value != null ? (byte[])value.Clone() : null);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetServerCertEncoded(byte[] value, int offset, int length) {
			try {
				this.request.GetCachedSslCertificate().K(BufferHelper.F(value, offset, length));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetServerCertEncoded(string value) {
			try {
				this.request.GetCachedSslCertificate().K(BufferHelper.Ux(value));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetServerCertExpirationDate() {
			return this.request.GetCachedSslCertificate().Wo();
		}
		public string GetServerCertExtendedKeyUsage() {
			return this.request.GetCachedSslCertificate().WB();
		}
		public void SetServerCertExtendedKeyUsage(string value) {
			try {
				this.request.GetCachedSslCertificate().l(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetServerCertFingerprint() {
			return this.request.GetCachedSslCertificate().Tg();
		}
		public string GetServerCertFingerprintSha1() {
			return this.request.GetCachedSslCertificate().WP();
		}
		public string GetServerCertFingerprintSha256() {
			return this.request.GetCachedSslCertificate().TQ();
		}
		public bool IsServerCertPrivateKeyAvailable() {
			return this.request.GetCachedSslCertificate().Wz();
		}
		public string GetServerCertPrivateKeyContainer() {
			return this.request.GetCachedSslCertificate().WF();
		}
		public string GetServerCertPublicKey() {
			return this.request.GetCachedSslCertificate().TW();
		}
		public string GetServerCertPublicKeyAlgorithm() {
			return this.request.GetCachedSslCertificate().TB();
		}
		public void SetServerCertPublicKeyAlgorithm(string value) {
			try {
				this.request.GetCachedSslCertificate().J(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public int GetServerCertPublicKeyLength() {
			return this.request.GetCachedSslCertificate().Tm();
		}
		public string GetServerCertSerialNumber() {
			return this.request.GetCachedSslCertificate().Ta();
		}
		public string GetServerCertSignatureAlgorithm() {
			return this.request.GetCachedSslCertificate().Tc();
		}
		public byte[] GetServerCertStore() {
			return this.request.GetCachedSslCertificate().c();
		}
		public void SetServerCertStore(byte[] value) {
			try {
				this.request.GetCachedSslCertificate().c(value != null ? (byte[])value.Clone() : null);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetServerCertStore(byte[] value, int offset, int length) {
			try {
				this.request.GetCachedSslCertificate().c(BufferHelper.F(value, offset, length));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetServerCertStore(string value) {
			try {
				this.request.GetCachedSslCertificate().c(BufferHelper.Ux(value));
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetServerCertStorePassword() {
			return this.request.GetCachedSslCertificate().o();
		}
		public void SetServerCertStorePassword(string value) {
			try {
				this.request.GetCachedSslCertificate().F(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public int GetServerCertStoreTypeIndex() {
			return this.request.GetCachedSslCertificate().r();
		}
		public string GetCertificateStoreLocation() {
			try {
				int value = GetServerCertStoreTypeIndex();
				switch (value) {
					case 0:
						return "USER";
					case 1:
						return "MACHINE";
					case 2:
						return "PFXFILE";
					case 3:
						return "PFXBLOB";
					case 4:
						return "JKSFILE";
					case 5:
						return "JKSBLOB";
					case 6:
						return "PEMKEY_FILE";
					case 7:
						return "PEMKEY_BLOB";
					case 8:
						return "PUBLIC_KEY_FILE";
					case 9:
						return "PUBLIC_KEY_BLOB";
					case 10:
						return "SSHPUBLIC_KEY_BLOB";
					case 11:
						return "P7BFILE";
					case 12:
						return "P7BBLOB";
					case 13:
						return "SSHPUBLIC_KEY_FILE";
					case 14:
						return "PPKFILE";
					case 15:
						return "PPKBLOB";
					case 16:
						return "XMLFILE";
					case 17:
						return "XMLBLOB";
					default:
						throw new OpmlException("The Enum value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetServerCertStoreTypeIndex(int value) {
			try {
				this.request.GetCachedSslCertificate().a(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public void SetCertificateStoreLocation(string value) {
			try {
				if (value == null) {
					throw new OpmlException("The Enum string value can't be null.");
				}
				switch (value.ToUpper()) {
					case "USER":
						SetServerCertStoreTypeIndex(0);
						break;
					case "MACHINE":
						SetServerCertStoreTypeIndex(1);
						break;
					case "PFXFILE":
						SetServerCertStoreTypeIndex(2);
						break;
					case "PFXBLOB":
						SetServerCertStoreTypeIndex(3);
						break;
					case "JKSFILE":
						SetServerCertStoreTypeIndex(4);
						break;
					case "JKSBLOB":
						SetServerCertStoreTypeIndex(5);
						break;
					case "PEMKEY_FILE":
						SetServerCertStoreTypeIndex(6);
						break;
					case "PEMKEY_BLOB":
						SetServerCertStoreTypeIndex(7);
						break;
					case "PUBLIC_KEY_FILE":
						SetServerCertStoreTypeIndex(8);
						break;
					case "PUBLIC_KEY_BLOB":
						SetServerCertStoreTypeIndex(9);
						break;
					case "SSHPUBLIC_KEY_BLOB":
						SetServerCertStoreTypeIndex(10);
						break;
					case "P7BFILE":
						SetServerCertStoreTypeIndex(11);
						break;
					case "P7BBLOB":
						SetServerCertStoreTypeIndex(12);
						break;
					case "SSHPUBLIC_KEY_FILE":
						SetServerCertStoreTypeIndex(13);
						break;
					case "PPKFILE":
						SetServerCertStoreTypeIndex(14);
						break;
					case "PPKBLOB":
						SetServerCertStoreTypeIndex(15);
						break;
					case "XMLFILE":
						SetServerCertStoreTypeIndex(16);
						break;
					case "XMLBLOB":
						SetServerCertStoreTypeIndex(17);
						break;
					default:
						throw new OpmlException("The Enum string value '" + value + "' is invalid.");
				}
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetServerCertSubject() {
			return this.request.GetCachedSslCertificate().Wx();
		}
		public void SetServerCertSubject(string value) {
			try {
				this.request.GetCachedSslCertificate().Y(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetServerCertSubjectAltNames() {
			return this.request.GetCachedSslCertificate().WT();
		}
		public string GetServerCertThumbprintMd5() {
			return this.request.GetCachedSslCertificate().TE();
		}
		public string GetServerCertThumbprintSha1() {
			return this.request.GetCachedSslCertificate().TD();
		}
		public string GetServerCertThumbprintSha256() {
			return this.request.GetCachedSslCertificate().To();
		}
		public string GetServerCertUsage() {
			return this.request.GetCachedSslCertificate().Tr();
		}
		public void SetServerCertUsage(string value) {
			try {
				this.request.GetCachedSslCertificate().o(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public int GetServerCertUsageFlags() {
			return this.request.GetCachedSslCertificate().TH();
		}
		public void SetServerCertUsageFlags(int value) {
			try {
				this.request.GetCachedSslCertificate().P(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}
		public string GetServerCertVersion() {
			return this.request.GetCachedSslCertificate().Tu();
		}

		public string GetStatusLine() {
			return this.request.Qf();
		}

		public int GetTimeout() {
			return ((ScriptSession)this.request).IsRunningOnMono();
		}
		public void SetTimeout(int value) {
			try {
				this.request.SetTimeoutValue(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public byte[] GetTransferredData() {
			return this.request.Qo();
		}

		public long GetTransferredDataLimit() {
			return this.request.Qv();
		}
		public void SetTransferredDataLimit(long value) {
			try {
				this.request.iT(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetTransferredHeaders() {
			return this.request.QS();
		}

		public string GetUrl() {
			return this.request.fQ();
		}
		public void SetUrl(string value) {
			try {
				this.request.hR(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string GetUser() {
			return this.request.fm();
		}
		public void SetUser(string value) {
			try {
				this.request.iV(value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		#endregion

		#region Invoke methods

		public void AddCookie(string name, string value)
		{
			try {
				AddCookieItem(name, value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void AddFileVar(string name, string fileName)
		{
			try {
				this.request.AddFileField(name, fileName);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void AddFormVar(string name, string value)
		{
			try {
				this.request.AddFormField(name, value);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public string Config(string configurationString)
		{
			try {
				return this.request.QueryProperty(configurationString);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void DoEvents()
		{
			try {
				this.request.WaitBriefly();
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void Interrupt()
		{
			try {
				this.request.ResetSession();
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void Reset()
		{
			try {
				this.request.ResetState();
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void Submit()
		{
			try {
				this.request.BuildMultipart();
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		public void SubmitTo(string url)
		{
			try {
				this.request.SubmitTo(url);
			} catch (OpmlException e) { throw new AgentWrapperException(e); }
		}

		#endregion

		#region Event forwarding

		public virtual void OnItemChanged(int code, string text)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnConnected(code, text); }
		}

		public virtual void OnItemAdded(string name, int code, string text)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnConnectionStatus(name, code, text); }
		}

		public virtual void OnItemUpdated(int code, string text)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnDisconnected(code, text); }
		}

		public virtual void OnItemRemoved(int code)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnEndTransfer(code); }
		}

		public virtual void OnValueChanged(int code, string text)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnError(code, text); }
		}

		public virtual void OnNameChanged(string name, string value)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnHeader(name, value); }
		}

		public virtual void OnRangeChanged(int code, string first, string second)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnLog(code, first, second); }
		}

		public virtual void OnFlagsChanged(string text, bool[] flags)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnRedirect(text, flags); }
		}

		public virtual void OnRecordChanged(string first, string second, string third, string fourth, string fifth, bool flag)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnSetCookie(first, second, third, fourth, fifth, flag); }
		}

		public virtual void WriteBaseBinary(byte[] data, string first, string second, string third, bool[] flags)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnSSLServerAuthentication(data, first, second, third, flags); }
		}

		public virtual void WriteBase(string text)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnSSLStatus(text); }
		}

		public virtual void OnIndexChanged(int index)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnStartTransfer(index); }
		}

		public virtual void OnEntryChanged(string name, int code, string text)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnStatus(name, code, text); }
		}

		public virtual void OnPayloadChanged(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnTransfer(direction, bytesTransferred, percentDone, text); }
		}

		public virtual void OnCountChanged(int count)
		{
			if ( this.listenerHolder.Events != null ) { this.listenerHolder.Events.OnSignal(count); }
		}

		#endregion
	}
}
