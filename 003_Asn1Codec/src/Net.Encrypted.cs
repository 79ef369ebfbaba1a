using System;
using System.IO.Compression;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Security.Authentication.ExtendedProtection;
using System.Security.AccessControl;


namespace Asn1Codec
{
	internal sealed class SocketConnection : FirewallClient, System.ICloneable
	{
		protected internal bool IsStarted;
		protected internal string RemoteHost;

		private byte[] buffer;

		private ExtensionCollection.SignerHolder owner;

		/// <summary>
		/// All connection events are forwarded to the owning server with RemoteHost as the key, so
		/// remoteHost should identify this connection to that server.
		/// </summary>
		internal SocketConnection(TlsServer server, System.Net.Sockets.Socket socket, object state, string remoteHost)
		: base((object)null, socket, state) {
			owner = new ExtensionCollection.SignerHolder();
			SocketListenerBase listener = null;
			owner.SignerValue = (TlsServer)(object)listener;
			probeCounter = 0;
			IsStarted = false;
			RemoteHost = null;
			buffer = BufferDefaults.EmptyBuffer;
			object serverObject = server;
			owner.SignerValue = (TlsServer)serverObject;
			RemoteHost = remoteHost;
		}

		public override void OnBlockingChanged(bool value) {
			IsStarted = value;
		}

		public override bool GetDefaultSslFlag() {
			return IsStarted;
		}

		public void Send(BufferedStreamBase stream) {
			SendStream(stream);
		}

		public string GetHost() {
			return RemoteHost;
		}

		public byte[] IsIndenting() {
			return buffer;
		}

		public void SetBuffer4(byte[] data) {
			buffer = data;
		}

		/// <summary>
		/// Stores a copy of the given segment, so later changes to the caller's array do not reach
		/// this buffer.
		/// </summary>
		public void SetEncodedBuffer(byte[] data, int offset, int count) {
			SetBuffer4(TextCodec3.CopySegment(data, offset, count));
		}

		public string GetCompressionLevel() {
			return GetLocalHost() as string;
		}

		/// <summary>
		/// A value of 16 arms the one-time header check in OnReceived. Zero disables it.
		/// </summary>
		public override void OnConnecting() {
			probeCounter = IsProbeActive() ? 16 : 0;
		}

		public override void OnConnected(int code, string description) {
			owner.SignerValue.RemoveConnection((object)RemoteHost, code, description);
		}

		public override void OnConnectionClosed() {
			owner.SignerValue.HandleRemoteClose(RemoteHost);
		}

		public override void OnReceived(byte[] data, bool complete) {
			// Only the first packet after OnConnecting can be dropped, and only when its first
			// four bytes are 20, 0, 0, 12. probeCounter is then cleared on both paths. The header
			// bytes are read only when probeCounter is positive, so shorter packets are otherwise
			// forwarded untouched.
			bool forward = probeCounter <= 0 || data[0] != 20 || data[1] != 0 || data[2] != 0 || !(data[3] == 12);
			if (!forward) {
				probeCounter = 0;
			}
			else {
				probeCounter = 0;
				owner.SignerValue.SendData(RemoteHost, data, complete);
			}
		}

		public override void OnDisconnected(int code, string description) {
			owner.SignerValue.DisposeConnection(RemoteHost, code, description);
		}

		public override void ReportMessage(int code, string message) {
			owner.SignerValue.ReportError((object)RemoteHost, code, message);
		}

		public override void VerifyRecord(byte[] data, string first, string second, string third, bool[] results) {
			owner.SignerValue.ForwardResponse((object)RemoteHost, data, first, second, third, results);
		}

		public override void SetLinesFromText(string text) {
			owner.SignerValue.ForwardCommand(RemoteHost, text);
		}

		/// <summary>
		/// Cloning is always refused, even though the type declares ICloneable.
		/// </summary>
		public object Clone() {
			throw new PgpException(BufferDefaults.ErrorNotSupported, "Clone is not supported by Connection.");
		}

		internal static void ConfigureCipherKey<T0>(T0 algorithm, int key, short salt) where T0 : System.Security.Cryptography.SymmetricAlgorithm {
			algorithm.GenerateKey();
		}
	}
}
