using System.Net.Sockets;

namespace Asn1Codec
{
	/// <summary>
	/// One accepted connection of a SecureServer: a ProxySocket over the accepted socket that
	/// hands its events to the server under its connection id.
	/// </summary>
	internal sealed partial class SocketClient : ProxySocket
	{
		private readonly SecureServer server;
		private readonly string id;

		public SocketClient(SecureServer server, Socket socket, object syncRoot, string id) : base(null, socket, syncRoot)
		{
			this.server = server;
			this.id = id;
		}

		/// <summary>The object the connection's work is locked on.</summary>
		public new object GetSyncRoot()
		{
			return SyncRoot;
		}

		public override void RaiseDataReceived(byte[] data, bool lineComplete)
		{
			server.Write(id, data, lineComplete);
		}

		public override void RaiseConnectionError(int code, string text)
		{
			server.RemoveConnection(id, code, text);
		}

		public override void RaiseClosed(int code, string text)
		{
			server.CloseConnection(id, code, text);
		}

		public override void OnErrorReported(int code, string text)
		{
			server.SendError2(id, code, text);
		}

		/// <summary>The connection can send again.</summary>
		public override void RaiseDisconnectRequested()
		{
			server.LogoutConnection(id);
		}

		public override void WriteBase(string text)
		{
			server.NotifyListener(id, text);
		}

		public override void WriteBaseBinary(byte[] certData, string first, string second, string third, bool[] accept)
		{
			server.NotifyListenerData(id, certData, first, second, third, accept);
		}
	}
}
