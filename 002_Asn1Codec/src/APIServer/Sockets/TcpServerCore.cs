using System.Collections;
using Asn1Codec;
using kwo170n;

namespace APIServer.Sockets
{
	/// <summary>The server component's listener: the events its engine raises, per connection id.</summary>
	internal interface ITcpServerListener : ITcpServerEvents
	{
	}

	internal class PairMap<K, V> : TypedHashtable<K, V>
	{
	}

	internal static class ByteConvert
	{
		public static byte[] FromString(string value)
		{
			return value == null ? null : BufferHelper.Ux(value);
		}

		public static byte[] Range(byte[] value, int offset, int length)
		{
			return value == null ? null : BufferHelper.F(value, offset, length);
		}
	}

	/// <summary>
	/// The listening engine of SecureTcpServer: the built SecureServer under the names the component
	/// calls, its accepted connections (SocketClient) keyed by id, and its events handed to the
	/// component's ITcpServerEvents.
	/// </summary>
	internal class TcpServerCore : SecureServer
	{
		private readonly ITcpServerEvents events;

		public TcpServerCore(ITcpServerEvents events, object syncRoot) : base(events, syncRoot)
		{
			this.events = events;
		}

		public Hashtable GetConnections() { return GetError(); }
		public int GetConnectionBacklog() { return IsSecurityBypassed(); }
		public void SetConnectionBacklog(int value) { SetBacklog(value); }
		public byte[] GetDefaultEol() { return GetConnectTimeout(); }
		public void SetDefaultEol(byte[] value) { SetHostKey(value); }
		public int GetDefaultIdleTimeout() { return GetAuthHeader(); }
		public void SetDefaultIdleTimeout(int value) { SetConnectionTimeout(value); }
		public int GetDefaultMaxLineLength() { return UpdateDeadline(); }
		public void SetDefaultMaxLineLength(int value) { SetMaxLineLength(value); }
		public bool GetDefaultSingleLineMode() { return ThrowPendingErrors(); }
		public void SetDefaultSingleLineMode(bool value) { BooleanToDigit(value); }
		public int GetDefaultTimeout() { return GetThreadUICulture(); }
		public void SetDefaultTimeout(int value) { SetSessionLimit(value); }
		public bool GetKeepAlive() { return IsTcpKeepAlive(); }
		public void SetKeepAlive(bool value) { SetTcpKeepAlive(value); }
		public bool GetLinger() { return IsLinger(); }
		public bool GetListening() { return IsListening; }
		public void SetListening(bool value) { Activate(value); }
		public bool GetSslAuthenticateClients() { return IsEnabled(); }
		public void SetSslAuthenticateClients(bool value) { SetEnabled(value); }
		public Certificate GetSslCert() { return (Certificate)GetOwner(); }
		public void SetSslCert(Certificate value) { SetOwner(value); }
		public bool GetSslEnabled() { return IsModeActive(); }
		public void SetSslEnabled(bool value) { SetModeActive(value); }
		public int GetSslStartMode() { return GetConnectionMode(); }
		public void SetSslStartMode(int value) { SetConnectionMode(value); }
		public string GetCodePage() { return GetCharset(); }
		public string Config(string configurationString) { return QueryProperty(configurationString); }
		public void Send(string connectionId, byte[] data) { SendBytes(connectionId, data); }
		public void SendLine(string connectionId, string text) { SendLines(connectionId, text); }
		public void SendFile(string connectionId, string fileName) { SendText(connectionId, fileName); }
		public void Disconnect(string connectionId) { Abort(connectionId); }
		public void Interrupt(string connectionId) { SetThreadUICulture(connectionId); }
		public void StartSsl(string connectionId) { BeginConnection(connectionId); }
		public void Shutdown() { Stop(); }
		public void DoEvents() { WaitForMilliseconds(0); }
		public void Reset() { ResetState(); }

		protected internal override void RaiseAuthenticating(string address, int port, bool[] accept) { events.ConnectionRequest(address, port, accept); }
		protected internal override void RaiseClosed(string id, int code, string text) { events.Connected(id, code, text); }
		protected internal override void RaiseData(string id, byte[] data, bool eol) { events.DataIn(id, data, eol); }
		protected internal override void RaiseDisconnecting(string id, int code, string text) { events.Disconnected(id, code, text); }
		protected internal override void RaiseError(string id, int code, string text) { events.Error(id, code, text); }
		public override void RaiseLogout(string id) { events.ReadyToSend(id); }
		public override void NotifyListener(object id, string message) { events.SslStatus((string)id, message); }
		public override void NotifyListenerData(object id, byte[] cert, string subject, string issuer, string status, bool[] accept) { events.SslClientAuthentication((string)id, cert, subject, issuer, status, accept); }
	}
}
