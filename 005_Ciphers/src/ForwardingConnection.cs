/*
 * Passes each socket event it overrides straight to the owning ProxyConnection, so the proxy
 * itself handles errors, close, data, connection, would-block and packet events.
 */
using System.Net.Sockets;
namespace Ciphers
{
	internal sealed class ForwardingConnection : TcpConnection
	{
		/// <summary>
		/// Kept typed as ProxyConnection so the callbacks can reach its methods. The base
		/// constructor receives the same object.
		/// </summary>
		private ProxyConnection owner;

		public ForwardingConnection(ProxyConnection owner, Socket socket, object state) : base(owner, socket, state)
		{
			this.owner = owner;
		}

		public override void OnError(CodecException error)
		{
			this.owner.rl(error);
		}

		public override void OnClose(CodecException error)
		{
			this.owner.rx(error);
		}

		public override void OnData(byte[] data, bool last)
		{
			this.owner.R(data, last);
		}

		public override void OnFailure(CodecException error)
		{
			this.owner.rH(error);
		}

		public override void OnConnected()
		{
			this.owner.Iq();
		}

		public override void OnWouldBlock()
		{
			this.owner.IM();
		}

		public override void OnPacket(int code, byte[] data)
		{
			this.owner.OnChunkReceived(code, data);
		}
	}
}
