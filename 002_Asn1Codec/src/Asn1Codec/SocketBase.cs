using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;

namespace Asn1Codec
{
	/// <summary>
	/// Socket that the trace decorators (LoggingSocket, ReplaySocket, MessageSocket) derive from:
	/// each call goes on to the wrapped SocketBase, or to the network socket at the end of the chain.
	/// </summary>
	internal class SocketBase
	{
		private SocketBase inner;
		private Socket socket;
		// State the decorators keep: the requested end point, the trace writer, the receive offset,
		// and the replay's prefixes, flags, queued lines, held bytes and chunk index.
		internal IPEndPoint X;
		internal TraceLogWriter y;
		internal int P;
		internal string[] S;
		internal bool t;
		internal bool n;
		internal ArrayList q;
		internal byte[] k;
		internal bool I;
		internal int O;

		internal SocketBase(SocketBase socket)
		{
			this.inner = socket;
		}

		internal SocketBase(AddressFamily family, SocketType type, ProtocolType protocol)
		{
			this.socket = new Socket(family, type, protocol);
		}

		public virtual void Bind(EndPoint endPoint) { if (inner != null) inner.Bind(endPoint); else socket.Bind(endPoint); }
		public virtual void Connect(EndPoint endPoint) { if (inner != null) inner.Connect(endPoint); else socket.Connect(endPoint); }
		public virtual IAsyncResult BeginConnect(EndPoint endPoint, AsyncCallback callback, object state)
		{
			return inner != null ? inner.BeginConnect(endPoint, callback, state) : socket.BeginConnect(endPoint, callback, state);
		}
		public virtual void EndConnect(IAsyncResult asyncResult) { if (inner != null) inner.EndConnect(asyncResult); else socket.EndConnect(asyncResult); }
		public virtual IAsyncResult BeginReceive(byte[] buffer, int offset, int size, SocketFlags flags, AsyncCallback callback, object state)
		{
			return inner != null ? inner.BeginReceive(buffer, offset, size, flags, callback, state) : socket.BeginReceive(buffer, offset, size, flags, callback, state);
		}
		public virtual int EndReceive(IAsyncResult asyncResult) { return inner != null ? inner.EndReceive(asyncResult) : socket.EndReceive(asyncResult); }
		public virtual IAsyncResult BeginSend(byte[] buffer, int offset, int size, SocketFlags flags, AsyncCallback callback, object state)
		{
			return inner != null ? inner.BeginSend(buffer, offset, size, flags, callback, state) : socket.BeginSend(buffer, offset, size, flags, callback, state);
		}
		public virtual int EndSend(IAsyncResult asyncResult) { return inner != null ? inner.EndSend(asyncResult) : socket.EndSend(asyncResult); }
		public virtual int Send(byte[] buffer, int offset, int size, SocketFlags flags) { return inner != null ? inner.Send(buffer, offset, size, flags) : socket.Send(buffer, offset, size, flags); }
		public virtual void Shutdown(SocketShutdown how) { if (inner != null) inner.Shutdown(how); else socket.Shutdown(how); }
		public virtual void Close() { if (inner != null) inner.Close(); else socket.Close(); }
		public virtual bool Blocking
		{
			get { return inner != null ? inner.Blocking : socket.Blocking; }
			set { if (inner != null) inner.Blocking = value; else socket.Blocking = value; }
		}
		public virtual bool Connected { get { return inner != null ? inner.Connected : socket.Connected; } }
		public virtual object GetSocketOption(SocketOptionLevel level, SocketOptionName optionName)
		{
			return inner != null ? inner.GetSocketOption(level, optionName) : socket.GetSocketOption(level, optionName);
		}
		public virtual EndPoint LocalEndPoint { get { return inner != null ? inner.LocalEndPoint : socket.LocalEndPoint; } }
		public virtual bool Poll(int microSeconds, SelectMode mode) { return inner != null ? inner.Poll(microSeconds, mode) : socket.Poll(microSeconds, mode); }
		public virtual EndPoint RemoteEndPoint { get { return inner != null ? inner.RemoteEndPoint : socket.RemoteEndPoint; } }
		public virtual void SetSocketOption(SocketOptionLevel level, SocketOptionName optionName, int optionValue)
		{
			if (inner != null) inner.SetSocketOption(level, optionName, optionValue); else socket.SetSocketOption(level, optionName, optionValue);
		}
		public virtual void SetSocketOption(SocketOptionLevel level, SocketOptionName optionName, object optionValue)
		{
			if (inner != null) inner.SetSocketOption(level, optionName, optionValue); else socket.SetSocketOption(level, optionName, optionValue);
		}
	}
}
