using System;
using System.Net;
using System.Net.Sockets;

namespace Asn1Codec
{
	/// <summary>
	/// Socket decorator that records every call, its result and the bytes sent and received
	/// to the trace log
	/// </summary>
	internal sealed class LoggingSocket : SocketBase
	{
		// Underlying socket
		internal SocketBase inner;
		// Buffer of the pending receive
		private byte[] receiveBuffer = null;
		// Length of the pending receive
		private int receiveLength;
		/// <summary>
		/// Specify the socket to decorate and the trace writer
		/// </summary>
		/// <param name="socket"></param>
		/// <param name="writer"></param>
		internal LoggingSocket(SocketBase socket, TraceLogWriter writer)
			: base(socket)
		{
			// Every call is logged as a start record and then a success or error record around the
			// call to the inner socket.
			inner = socket;
			// Records go to the shared writer, so all sockets of a session log into one trace.
			this.y = writer;
		}

		public override void Bind(EndPoint endPoint)
		{
			this.y.BeginCall("Bind");
			try
			{
				this.inner.Bind(endPoint);
				this.y.LogSuccess("Bind");
			}
			catch (Exception error)
			{
				this.y.LogError("Bind", error);
				// Rethrown after logging so the caller sees the same failure as without tracing.
				throw error;
			}
		}

		public override void Connect(EndPoint endPoint)
		{
			this.y.BeginCall("Connect");
			try
			{
				this.inner.Connect(endPoint);
				this.y.LogSuccess("Connect");
			}
			catch (Exception error)
			{
				this.y.LogError("Connect", error);
				throw error;
			}
		}

		public override System.IAsyncResult BeginConnect(EndPoint endPoint, AsyncCallback callback, object state)
		{
			this.y.BeginCall("BeginConnect");
			try
			{
				System.IAsyncResult result = this.inner.BeginConnect(endPoint, callback, state);
				this.y.LogSuccess("BeginConnect");
				return result;
			}
			catch (Exception error)
			{
				this.y.LogError("BeginConnect", error);
				throw error;
			}
		}

		public override void EndConnect(System.IAsyncResult asyncResult)
		{
			this.y.BeginCall("EndConnect");
			try
			{
				this.inner.EndConnect(asyncResult);
				this.y.LogSuccess("EndConnect");
			}
			catch (Exception error)
			{
				this.y.LogError("EndConnect", error);
				throw error;
			}
		}

		public override System.IAsyncResult BeginReceive(byte[] buffer, int offset, int size, SocketFlags flags, AsyncCallback callback, object state)
		{
			// Only one receive may be pending; receiveBuffer being set marks a receive that has
			// not ended yet.
			if (this.receiveBuffer != null)
			{
				throw new Exception("Call out of sequence [BeginReceive].");
			}
			this.y.BeginCall("BeginReceive");
			try
			{
				// The buffer and offset are kept so EndReceive can log the bytes that landed in
				// them.
				this.receiveBuffer = buffer;
				this.P = offset;
				this.receiveLength = size;
				IAsyncResult result = this.inner.BeginReceive(buffer, offset, size, flags, callback, state);
				this.y.LogSuccess("BeginReceive");
				return result;
			}
			catch (Exception error)
			{
				// Cleared on failure so a later BeginReceive is not rejected as out of sequence.
				this.receiveBuffer = null;
				this.y.LogError("BeginReceive", error);
				throw error;
			}
		}

		public override int EndReceive(System.IAsyncResult asyncResult)
		{
			if (this.receiveBuffer == null)
			{
				throw new Exception("Call out of sequence [EndReceive].");
			}
			this.y.BeginCall("EndReceive");
			try
			{
				int received = this.inner.EndReceive(asyncResult);
				// DataChunkSize tells the reader how many raw bytes follow this line; a receive of
				// 0 writes an empty chunk.
				this.y.LogDetails("EndReceive", new string[] {
					"Return", received.ToString(), "DataChunkSize", received.ToString()
				});
				this.y.WriteData(this.receiveBuffer, this.P, received);
				return received;
			}
			catch (Exception error)
			{
				this.y.LogError("EndReceive", error);
				throw error;
			}
			finally
			{
				// Cleared on both success and failure, which ends the pending receive.
				this.receiveBuffer = null;
			}
		}

		public override int Send(byte[] buffer, int offset, int size, SocketFlags flags)
		{
			this.y.BeginCall("Send");
			try
			{
				int sent = this.inner.Send(buffer, offset, size, flags);
				// Only the bytes actually sent are logged, e.g. 100 requested and 60 sent gives
				// DataChunkSize=60.
				this.y.LogDetails("Send", new string[] { "Return", sent.ToString(),
				"DataChunkSize", sent.ToString() });
				this.y.WriteData(buffer, offset, sent);
				return sent;
			}
			catch (Exception error)
			{
				this.y.LogError("Send", error);
				throw error;
			}
		}

		public override void Shutdown(SocketShutdown how)
		{
			this.y.BeginCall("Shutdown");
			try
			{
				this.inner.Shutdown(how);
				this.y.LogSuccess("Shutdown");
			}
			catch (Exception error)
			{
				this.y.LogError("Shutdown", error);
				throw error;
			}
		}

		public override void Close()
		{
			this.y.BeginCall("Close");
			try
			{
				this.inner.Close();
				this.y.LogSuccess("Close");
			}
			catch (Exception error)
			{
				this.y.LogError("Close", error);
				throw error;
			}
		}

		public override bool Blocking
		{

			get
			{
				return this.inner.Blocking;
			}

			set
			{
				this.inner.Blocking = value;
			}
		}

		public override bool Connected
		{
			get
			{
				return this.inner.Connected;
			}
		}

		/// <summary>
		/// Passed on to the underlying socket
		/// </summary>
		/// <param name="level"></param>
		/// <param name="optionName"></param>
		/// <returns></returns>
		public override object GetSocketOption(SocketOptionLevel level, SocketOptionName optionName)
		{
			return this.inner.GetSocketOption(level, optionName);
		}

		public override EndPoint LocalEndPoint
		{
			get
			{
				return this.inner.LocalEndPoint;
			}
		}

		public override bool Poll(int microSeconds, SelectMode mode)
		{
			return this.inner.Poll(microSeconds, mode);
		}

		public override EndPoint RemoteEndPoint
		{
			get
			{
				return this.inner.RemoteEndPoint;
			}
		}

		public override void SetSocketOption(SocketOptionLevel level, SocketOptionName optionName, int optionValue)
		{
			this.inner.SetSocketOption(level, optionName, optionValue);
		}

		public override void SetSocketOption(SocketOptionLevel level, SocketOptionName optionName, object optionValue)
		{
			this.inner.SetSocketOption(level, optionName, optionValue);
		}
	}
}
