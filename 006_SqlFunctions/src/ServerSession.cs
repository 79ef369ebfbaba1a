namespace SqlFunctions {
	using System;
	using System.Data.Common;
	using System.Data.OleDb;
	using System.Data.SqlClient;
	using System.Net.Sockets;
	using System.Security.Permissions;
	using System.Text;
	using Asn1Codec;

	internal class ServerSession : ISocketEventSink, IDisposable {
		
		public ServerSession() : 
				this(null) {
		}

		private TcpProxyControl client = null;

		private IServerHandler handler = null;
		
		/// <summary>
		/// An error of the client during setup is swallowed here too, so client may be null after
		/// construction. Defaults set here: linger on, TCP keep-alive off, mode 3 and a timeout of
		/// 60.
		/// </summary>
		public ServerSession(IServerHandler e) {
			this.handler = e;
			try {
				this.client = new TcpProxyControl(this, this);
				this.client.SetSslPayload(new byte[0]);
				this.client.SetTcpKeepAlive(false);
				this.client.SetLinger(true);
				this.client.SetLocalPort(0);
				this.client.SetRemoteHost("");
				this.client.SetRemotePort(0);
				// Mode 3 is the number SetMode(string) assigns to "NONE".
				this.client.SetFirewallStartMode(3);
				this.client.SetAttempts(60);
			}
			catch (MimeCodecException) {
			}
		}
		
		public void Dispose() {
			bool e = client == null;
			if ((!(e))) {
				client.Dispose();
				client = null;
			}
		}
		
		public int GetCount() {
			return client.GetReadCount();
		}
		
		public void SetKeepAlive(bool e) {
			try {
				client.Connect(e);
			}
			catch (MimeCodecException h) {
				throw new ProviderException(h.Message, h);
			}
		}
		
		public void WriteInt(int e) {
			try {
				client.GetFirewallSettings().SetFirewallType(e);
			}
			catch (MimeCodecException h) {
				throw new ProviderException(h.Message, h);
			}
		}
		
		public void WriteString(string e) {
			try {
				client.GetFirewallSettings().SetHost(e);
			}
			catch (MimeCodecException h) {
				throw new ProviderException(h.Message, h);
			}
		}
		
		public void WriteLine(string e) {
			try {
				client.GetFirewallSettings().SetPassword(e);
			}
			catch (MimeCodecException h) {
				throw new ProviderException(h.Message, h);
			}
		}
		
		public void WriteNumber(int e) {
			try {
				client.GetFirewallSettings().SetPort(e);
			}
			catch (MimeCodecException h) {
				throw new ProviderException(h.Message, h);
			}
		}
		
		public void WriteText(string e) {
			try {
				client.GetFirewallSettings().SetUser(e);
			}
			catch (MimeCodecException h) {
				throw new ProviderException(h.Message, h);
			}
		}
		
		public void SetSecure(bool e) {
			try {
				client.SetTcpKeepAlive(e);
			}
			catch (MimeCodecException h) {
				throw new ProviderException(h.Message, h);
			}
		}
		
		public void SetRealm(string e) {
			try {
				client.SetRemoteHost(e);
			}
			catch (MimeCodecException h) {
				throw new ProviderException(h.Message, h);
			}
		}
		
		public void SetTimeout(int e) {
			try {
				client.SetRemotePort(e);
			}
			catch (MimeCodecException h) {
				throw new ProviderException(h.Message, h);
			}
		}
		
		public void Write(int e, string h, string i, string l) {
			try {
				client.SetSslCertificate(new Certificate(e, h, i, l));
			}
			catch (MimeCodecException m) {
				throw new ProviderException(m.Message, m);
			}
		}
		
		public void SetMode(int e) {
			try {
				client.SetFirewallStartMode(e);
			}
			catch (MimeCodecException h) {
				throw new ProviderException(h.Message, h);
			}
		}
		
		/// <summary>
		/// Maps a mode name to its number without regard to case: AUTOMATIC=0, IMPLICIT=1,
		/// EXPLICIT=2, NONE=3. Example: "explicit" becomes 2. Null and unknown names raise
		/// AuthException, which the catch below turns into ProviderException, so callers only ever
		/// see ProviderException.
		/// </summary>
		public void SetMode(string e) {
			try {
				bool i = !(e == null);
				if ((!(i))) {
					throw new AuthException("The Enum string value can\'t be null.");
				}
				// ToUpper uses the current culture, so case folding follows the thread culture.
				string l = e.ToUpper();
				switch (l) {
					case "AUTOMATIC":
						this.SetMode(0);
						break;
					case "IMPLICIT":
						this.SetMode(1);
						break;
					case "EXPLICIT":
						this.SetMode(2);
						break;
					case "NONE":
						this.SetMode(3);
						break;
					default:
						throw new AuthException(("The Enum string value \'" 
									+ (e + "\' is invalid.")));
				}
			}
			catch (AuthException h) {
				throw new ProviderException(h);
			}
		}
		
		public int GetMode() {
			return client.GetAttempts();
		}
		
		public void SetTimeoutSeconds(int e) {
			try {
				client.SetAttempts(e);
			}
			catch (MimeCodecException h) {
				throw new ProviderException(h.Message, h);
			}
		}
		
		public string Lookup(string e) {
			try {
				return client.ReadProperty(e);
			}
			catch (MimeCodecException h) {
				throw new ProviderException(h.Message, h);
			}
		}
		
		public void Flush() {
			try {
				client.WaitDefault();
			}
			catch (MimeCodecException e) {
				throw new ProviderException(e.Message, e);
			}
		}
		
		public void WriteBytes(byte[] e) {
			try {
				client.SendBytes(e);
			}
			catch (MimeCodecException h) {
				throw new ProviderException(h.Message, h);
			}
		}
		
		public void Close() {
			try {
				client.StartSslAsync();
			}
			catch (MimeCodecException e) {
				throw new ProviderException(e.Message, e);
			}
		}
		
		void ISocketEventSink.OnConnected(int e, string h) { OnMessage(e, h); }
		void ISocketEventSink.OnConnectionStatus(string e, int h, string i) { OnData(e, h, i); }
		void ISocketEventSink.OnDataIn(byte[] e, bool h) { OnBytes(e, h); }
		void ISocketEventSink.OnReadyToSend() { OnComplete(); }
		void ISocketEventSink.OnDisconnected(int e, string h) { OnStatus(e, h); }
		void AlertSinkBase.AddCookies(string e) { OnText(e); }
		void AlertSinkBase.Authorize(byte[] e, string h, string i, string l, bool[] m) { OnRecord(e, h, i, l, m); }

		/// <summary>
		/// Forwards client events to the handler; they are dropped when the handler is null.
		/// </summary>
		public virtual void OnMessage(int e, string h) {
			bool i = this.handler == null;
			if ((!(i))) {
				this.handler.D(e, h);
			}
		}
		
		public virtual void OnData(string e, int h, string i) {
			bool l = this.handler == null;
			if ((!(l))) {
				this.handler.R(e, h, i);
			}
		}
		
		public virtual void OnBytes(byte[] e, bool h) {
			bool i = this.handler == null;
			if ((!(i))) {
				this.handler.P(e, h);
			}
		}
		
		public virtual void OnStatus(int e, string h) {
			bool i = this.handler == null;
			if ((!(i))) {
				this.handler.q(e, h);
			}
		}
		
		public virtual void OnError(int e, string h) {
			bool i = this.handler == null;
			if ((!(i))) {
				this.handler.F(e, h);
			}
		}
		
		public virtual void OnComplete() {
			bool e = this.handler == null;
			if ((!(e))) {
				this.handler.e();
			}
		}
		
		public virtual void OnRecord(byte[] e, string h, string i, string l, bool[] m) {
			bool q = this.handler == null;
			if ((!(q))) {
				this.handler.n(e, h, i, l, m);
			}
		}
		
		public virtual void OnText(string e) {
			bool h = this.handler == null;
			if ((!(h))) {
				this.handler.w(e);
			}
		}
	}
}
