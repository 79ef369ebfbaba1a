using System;
using System.Net;

namespace Asn1Codec
{
	/// <summary>
	/// Socket decorator that connects to the trace server instead of the requested end point
	/// </summary>
	internal sealed partial class ReplaySocket : SocketBase
	{
		private IPEndPoint serverEndPoint;
		internal ReplaySocket(SocketBase socket, TraceServerClient client)
			: base(socket)
		{
			// The server end point is read once here, so ReadParams must run before the socket is
			// built.
			this.serverEndPoint = client.remoteEndPoint;
		}

		public override void Connect(EndPoint endPoint)
		{
			// The requested end point is kept so RemoteEndPoint reports it and not the trace
			// server's address.
			this.X = (IPEndPoint)endPoint;
			base.Connect(serverEndPoint);
		}

		public override System.IAsyncResult BeginConnect(EndPoint endPoint, AsyncCallback callback, object state)
		{
			this.X = (IPEndPoint)endPoint;
			return base.BeginConnect(this.serverEndPoint, callback, state);
		}

		public override EndPoint RemoteEndPoint
		{
			get
			{
				Object endPoint = this.X;
				return (EndPoint)endPoint;
			}
		}
	}
}
