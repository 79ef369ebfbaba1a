using System;
using System.Globalization;
using System.Threading;
using System.Net;
using System.Net.Sockets;

namespace Asn1Codec
{
	#region Class Socket

	/// <summary>
	/// Internet Stream Socket implementation.
	/// </summary>
	internal class TcpConnection2 : SocketConnection, ISocketSession
	{
		/// <summary>
		/// A fresh token is stored before each queued lookup and cleared afterwards; the worker
		/// only writes its result when its state still matches, so a late lookup from an earlier
		/// call is dropped.
		/// </summary>
		private object LocalResolveToken = null;
		private object RemoteResolveToken = null;
		private string RemoteHostName = "";
		private IPAddress RemoteIP = null;
		private int RemotePortVar = 0;
		private int LocalPortVar = 0;
		private bool UseIPv6 = false;
		private int IPVersion = 0;
		private int RecvBufferSizeVar;
		private int SendBufferSizeVar;
		private bool LingerOptionEna = true;
		private int LingerTimeVar = 0;
		private bool DebugOption = false;
		private bool SendKeepAlives = false;
		private int KeepAliveTimeVar = 0;
		private int KeepAliveIntervalVar = 0;
		private bool IsResolving = false;
		private AsyncCallback recvCallback;
		private WaitCallback resolveRemoteCallback;
		private WaitCallback resolveLocalCallback;
		private WaitCallback sendWaitCallback;

		internal TcpConnection2(ExpectSession session, Socket existingSocket, object owner) : base(session, existingSocket, owner)
		{
			remoteAddress = null;
			remoteHost = "";
			// Before OS major version 6 the stock buffer size is used; later versions start with 1
			// MiB for receiving and 256 KiB for sending.
			RecvBufferSizeVar = ProtocolConstants.GetOperatingSystemMajor() < 6 ? EmptyByteArrays.DefaultSocketBufferSize : 1048576;
			SendBufferSizeVar = ProtocolConstants.GetOperatingSystemMajor() < 6 ? EmptyByteArrays.DefaultSocketBufferSize : 262144;
			recvCallback = new AsyncCallback(OnReceiveCompleted);
			resolveLocalCallback = new WaitCallback(ResolveLocalHost);
			resolveRemoteCallback = new WaitCallback(ResolveRemoteHost);
			sendWaitCallback = new WaitCallback(WaitForWritable);
			// readCallback runs BindAndConnect on a pool thread, so OnOpen returns before the
			// connect finishes.
			readCallback = new WaitCallback(BindAndConnect);
		}

		#region Public Properties

		/// <summary>
		/// The remote host name to connect to.
		/// </summary>
		public string GetRemoteHost()
		{
			lock (bcs)
			{
				if (socket != null && socket.RemoteEndPoint != null)
				{
					try { return ((IPEndPoint)socket.RemoteEndPoint).Address.ToString(); }
					catch (Exception e) { throw new MimeCodecException(e); }
				}
				return RemoteHostName;
			}
		}

		/// <summary>
		/// The remote host name to connect to.
		/// </summary>
		public void SetRemoteHost(string value)
		{
			lock (bcs)
			{
				if (socket != null) throw new MimeCodecException(101, "Cannot change the RemoteHost at this time. A connection is in progress.");

				RemoteHostName = (value == null)?"":value;

				RemoteIP = null;

				if (RemoteHostName.Length == 0) return; // no sense in setting the host to an empty string

				// A literal address needs no lookup. With IPVersion 2 the address family follows
				// the remote address, and a local address of the other family is dropped so the
				// bind can fall back to the matching Any address.
				if (IPAddress.TryParse(RemoteHostName, out RemoteIP))
				{
					if (IPVersion == 2)
					{
						UseIPv6 = RemoteIP.AddressFamily == AddressFamily.InterNetworkV6;
						if (remoteAddress != null && remoteAddress.AddressFamily != RemoteIP.AddressFamily) remoteAddress = null;
					}
					return;
				}
				else RemoteIP = null;

				// resolve it in the background
				RemoteResolveToken = new object();
				try
				{
					// The lock is held while waiting, so WaitRemaining has to release the lock for
					// ResolveRemoteHost to get in; it ends the loop by setting RemoteIP or
					// peer.bcq and pulsing.
					peer.Reset();
					ThreadPool.QueueUserWorkItem(resolveRemoteCallback, RemoteResolveToken);
					while (RemoteIP == null && peer.bcq == null)
						peer.WaitRemaining(); // wait for it to be resolved
				}
				finally
				{
					// Clearing the token makes a lookup that finishes after this call returns or
					// throws leave RemoteIP alone.
					RemoteResolveToken = null;
				}
			}
		}

		/// <summary>
		/// The port to connect to.
		/// </summary>
		public int GetRemotePort()
		{
			lock (bcs)
			{
				if (socket != null && socket.RemoteEndPoint != null)
				{
					try { return ((IPEndPoint)socket.RemoteEndPoint).Port; }
					catch (Exception e) { throw new MimeCodecException(e); }
				}
				return RemotePortVar;
			}
		}

		/// <summary>
		/// The port to connect to.
		/// </summary>
		public void SetRemotePort(int value)
		{
			lock (bcs)
			{
				if (socket != null) throw new MimeCodecException(100, "Cannot change the RemotePort at this time. A connection is in progress.");
				RemotePortVar = value;
			}
		}

		/// <summary>
		/// The local host name or address used to make the connection.
		/// </summary>
		public string GetLocalHost()
		{
			lock (bcs)
			{
				if (socket != null && socket.LocalEndPoint != null)
				{
					try { return ((IPEndPoint)socket.LocalEndPoint).Address.ToString(); }
					catch (Exception e) { throw new MimeCodecException(e); }
				}
				// remoteHost here holds the local host set through SetLocalHost; with none set the
				// machine name is reported.
				if (remoteHost.Length > 0) return remoteHost;
				return Dns.GetHostName();
			}
		}

		/// <summary>
		/// The local host name or address used to make the connection.
		/// </summary>
		public void SetLocalHost(string value)
		{
			lock (bcs)
			{
				if (socket != null) throw new MimeCodecException(1119, "Cannot change the LocalHost at this time. A connection is in progress.");

				if (value == null) value = "";
				remoteHost = value;

				remoteAddress = null;

				if (remoteHost.Length == 0) return; // no sense in setting the host to an empty string

				// A literal local address is used as is; otherwise the lookup below fills
				// remoteAddress.
				if (IPAddress.TryParse(remoteHost, out remoteAddress)) return;

				// resolve it in the background
				LocalResolveToken = new object();
				try
				{
					peer.Reset();
					ThreadPool.QueueUserWorkItem(resolveLocalCallback, LocalResolveToken);
					while (remoteAddress == null && peer.bcq == null)
						peer.WaitRemaining(); // wait for it to be resolved
				}
				finally
				{
					LocalResolveToken = null;
				}
			}
		}

		/// <summary>
		/// The local port used to make the connection.
		/// </summary>
		public int GetLocalPort()
		{
			lock (bcs)
			{
				if (socket != null && socket.LocalEndPoint != null)
				{
					try { return ((IPEndPoint)socket.LocalEndPoint).Port; }
					catch (Exception e) { throw new MimeCodecException(e); }
				}
				return LocalPortVar;
			}
		}

		/// <summary>
		/// The local port used to make the connection.
		/// </summary>
		public void SetLocalPort(int value)
		{
			lock (bcs)
			{
				if (socket != null) throw new MimeCodecException(106, "Cannot change the LocalPort at this time. A connection is in progress.");
				LocalPortVar = value;
			}
		}

		/// <summary>
		/// Set this to true to connect to a remote host with IPv6 enabled.  IPv4 and IPv6 can not be mixed.
		/// </summary>
		public void SetUseIPv6(bool value)
		{
			UseIPv6 = value;
			// IPVersion values: 0 is IPv4, 1 is IPv6, 2 takes the family of the resolved remote
			// address.
			IPVersion = value ? 1 : 0;
		}
		public bool GetUseIPv6() { return UseIPv6; }
		public void SetIPVersion(int value)
		{
			if (value != 0 && value != 1 && value != 2)
				throw new Exception("Invalid IPVersion value.");
			IPVersion = value;
			UseIPv6 = (value == 1 || value == 2);
		}
		public int GetIPVersion() { return IPVersion; }

		/// <summary>
		/// The size of the receive buffer in bytes.
		/// </summary>
		public int GetReceiveBufferLength()
		{
			lock (bcs) { return buffer.Length; }
		}

		/// <summary>
		/// Resizes the receive buffers.
		/// </summary>
		public void ResizeReceiveBuffers(int size)
		{
			lock (bcs)
			{
				if (socket != null && socket.Connected) throw new MimeCodecException(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");

				// The socket exists but is not connected yet, so the kernel buffer is set now;
				// both managed buffers are then rebuilt at the new size.
				if (socket != null)
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, size);

				this.RecvBufferSizeVar = size;

				buffer = new byte[size];
				pendingBuffer = new byte[size];
			}
		}

		/// <summary>
		/// The size of the available system buffer space for receiving TCP data in bytes.
		/// </summary>
		public void SetRecvBufferSize(int value)
		{
			lock (bcs)
			{
				if (socket != null && socket.Connected)
				{
					try {
						// Values of 2048 or less are only stored, never applied; a failure to
						// apply is ignored and the value is kept for the next connection.
						if (value > 2048) socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
					} catch {}
				}
				this.RecvBufferSizeVar = value;
			}
		}

		/// <summary>
		/// The size of the available system buffer space for receiving TCP data in bytes.
		/// </summary>
		public int GetRecvBufferSize() { lock (bcs) { return this.RecvBufferSizeVar; } }

		/// <summary>
		/// The size of the available system buffer space for sending TCP data in bytes.
		/// </summary>
		public void SetSendBufferSize(int value)
		{
			lock (bcs)
			{
				if (socket != null && socket.Connected)
				{
					try {
						if (value > 2048) socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
					} catch {}
				}
				this.SendBufferSizeVar = value;
			}
		}

		/// <summary>
		/// The size of the available system buffer space for sending TCP data in bytes.
		/// </summary>
		public int GetSendBufferSize() { lock (bcs) { return this.SendBufferSizeVar; } }

		/// <summary>
		/// Whether or not to receive OutOfBand data inline through this connection.
		/// </summary>
		public void SetOutOfBandInline(bool value)
		{
			lock (bcs)
			{
				// Out-of-band mode is only read or written while a socket is active; outside that
				// the setter does nothing and the getter returns false.
				if (IsWaitingForData())
				{
					try {
						socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, value ? 1 : 0);
					}
					catch (Exception e) { throw new MimeCodecException(202, "Could not set OutOfBand: " + e.Message); }
				}
			}
		}

		/// <summary>
		/// Whether or not to receive OutOfBand data inline through this connection.
		/// </summary>
		public bool GetOutOfBandInline()
		{
			lock (bcs)
			{
				if (IsWaitingForData())
					return (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline) != 0;
				return false; // cannot get it right now
			}
		}

		/// <summary>
		/// If true, indicates to linger for the time specified in LingerTime.
		/// </summary>
		public void SetLingerEnabled(bool value)
		{
			lock (bcs)
			{
				if (socket != null && socket.Connected)
				{
					try
					{
						LingerOption li = null;
						// Enabled with a time of 0 turns linger off, so Close returns at once;
						// disabled becomes linger on with 0 seconds, which resets the connection
						// when it closes.
						if (value)
						{
							if (LingerTimeVar == 0)
								li = new LingerOption(false, 0);
							else li = new LingerOption(true, LingerTimeVar);
						}
						else
							li = new LingerOption(true, 0);

						socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, li);
					}
					catch {}
				}
				LingerOptionEna = value;
			}
		}

		/// <summary>
		/// If true, indicates to linger for the time specified in LingerTime.
		/// </summary>
		public bool GetLingerEnabled()
		{
			lock (bcs) { return LingerOptionEna; }
		}

		/// <summary>
		/// The amount of time to linger for when a disconnect event occurs.
		/// </summary>
		public void SetLingerTime(int LingerTime) { LingerTimeVar = LingerTime; SetLingerEnabled(LingerOptionEna); }
		public int GetLingerTime() { lock (bcs) { return LingerTimeVar; } }

		/// <summary>
		/// Whether or not to send keep alive signals to the server.
		/// </summary>
		public void SetKeepAlive(bool value)
		{
			lock (bcs)
			{
				if (socket != null && socket.Connected)
				{
					try
					{
						// KeepAliveValues takes three 32-bit values: on/off, idle time in ms and
						// retry interval in ms. If either is 0 it is replaced with 2 hours
						// (7,200,000 ms) or 1000 ms. With neither set only the plain KeepAlive
						// flag is used.
						if (value && (KeepAliveTimeVar > 0 || KeepAliveIntervalVar > 0))
						{
							byte[] allv = new byte[12];
							BitConverter.GetBytes((uint)(value ? 1 : 0)).CopyTo(allv, 0);
							BitConverter.GetBytes((uint)(KeepAliveTimeVar > 0 ? KeepAliveTimeVar : 2 * 60 * 60 * 1000)).CopyTo(allv, 4);
							BitConverter.GetBytes((uint)(KeepAliveIntervalVar > 0 ? KeepAliveIntervalVar : 1000)).CopyTo(allv, 8);
							socket.IOControl(IOControlCode.KeepAliveValues, allv, null);
						}
						else
							socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, value ? 1 : 0);
					}
					catch {}
				}
				SendKeepAlives = value;
			}
		}

		/// <summary>
		/// Whether or not to send keep alive signals to the server.
		/// </summary>
		public bool GetKeepAlive()
		{
			lock (bcs)
			{
				return SendKeepAlives;
			}
		}

		/// <summary>
		/// The timeout in miliseconds to send the first keep-alive request.
		/// </summary>
		public void SetKeepAliveTime(int value)
		{
			lock (bcs)
			{
				KeepAliveTimeVar = value;
				// Any non-zero time or interval switches keep-alives on, and a switch that is
				// already on stays on.
				SetKeepAlive(value > 0 || KeepAliveIntervalVar > 0 || SendKeepAlives);
			}
		}

		public int GetKeepAliveTime()
		{
			lock (bcs) { return KeepAliveTimeVar; }
		}

		/// <summary>
		/// The timeout in miliseconds between keep-alive requests.
		/// </summary>
		public void SetKeepAliveInterval(int value)
		{
			lock (bcs)
			{
				KeepAliveIntervalVar = value;
				SetKeepAlive(KeepAliveTimeVar > 0 || value > 0 || SendKeepAlives);
			}
		}

		public int GetKeepAliveInterval()
		{
			lock (bcs) { return KeepAliveIntervalVar; }
		}

		/// <summary>
		/// Sets the Debug option of the socket.
		/// </summary>
		public void SetDebug(bool value)
		{
			lock (bcs)
			{
				if (socket != null && socket.Connected)
				{
					try { socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, value); }
					catch {}
				}
				DebugOption = value;
			}
		}

		public bool GetDebug()
		{
			lock (bcs) { return DebugOption; }
		}

		public void SetBlockingMode(bool value)
		{
			lock (bcs)
			{
				if (IsWaitingForData())
					socket.Blocking = value;
				blockingMode = value;
			}
		}

		public bool GetBlockingMode()
		{
			lock (bcs)
			{
				if (IsWaitingForData()) return socket.Blocking;
				return blockingMode;
			}
		}

		/// <summary>
		/// Indicates whether or not the connection is currently established.
		/// </summary>
		public bool IsConnected() { return HasPendingData(); }
		#endregion

		#region Object Routines

		/// <summary>
		/// This recurring function gets more data into the receive buffer.  This is done so data can continuously be received.
		/// </summary>
		public override void OnReady()
		{
			// established also acts as a flag that a receive is in flight. It is cleared before
			// BeginReceive and set again only when data has been handed on, so two receives never
			// overlap.
			if (!established) return;

			int r = GetFreeSpace();
			if (r <= 0)
				return;

			established = false;

			byte[] data = buffer;
			int offset = writeOffset;

			if (handler != null)
			{
				// Data already decoded by the handler is passed on without touching the socket.
				// Raw socket data goes into pendingBuffer from offset 0 so the handler can decode
				// it first.
				if (handler.HasPendingData())
				{
					int n = handler.ReadDecrypted(data, offset, r);
					peer.SendRange(1, data, offset, n);
					writeOffset = WrapIndex(writeOffset, n);
					established = true;
					PumpAll();
					return;
				}
				data = pendingBuffer;
				offset = 0;
				r = pendingBuffer.Length;
			}
			try { socket.BeginReceive(data, offset, r, SocketFlags.None, recvCallback, socket); }
			catch (Exception e)
			{
				OnFailure(new MimeCodecException(e));
				try
				{
					// If the peer has closed but data is still waiting, the close is put off until
					// that data has been read.
					if (remoteClosed && IsConnected())
						closeRequested = true;
					else
						ConnectCore(false, false);
				}
				catch {}
			}
		}

		/// <summary>
		/// This function is used for immediately sending TCP-urgent data.  If Data is null or zero length, nothing happens.
		/// </summary>
		public void SendUrgentData(byte[] Data)
		{
			if (Data != null && Data.Length > 0 && IsWaitingForData())
			{
				try { socket.Send(Data, 0, Data.Length, SocketFlags.OutOfBand); }
				catch (Exception e) { throw new MimeCodecException(0, "Error sending TCP urgent data: " + e.Message); }
			}
		}

		public override void OnSend(byte[] Data, int offset, int length, int mode, bool wait)
		{
			lastStatus = 0;

			try
			{
				waiting = true;
				workerThread = Thread.CurrentThread;

				object s = socket;

				while (length > 0)
				{
					lock (bcs)
					{
						// A blocking send polls writability for up to 1 ms, then waits. Leaving
						// the loop when the socket changes stops the send from writing to a new
						// connection.
						while (pendingError == null && wait && socket != null && (s as Socket) == socket)
						{
							if (socket.Poll(1000, SelectMode.SelectWrite))
								break;
							peer.WaitRemaining();
						}

						if (pendingError != null)
							throw pendingError;

						WaitForTimeout();

						if ((s as Socket) != socket || socket == null)
							throw new MimeCodecException(ErrorNotConnected, "Action impossible while not connected.");
					}

					try
					{
						int len = socket.Send(Data, offset, length, SocketFlags.None);

						peer.UpdateTimeout(len);

						if (mode != 1)
						{
							byte[] SendData;
							// A partial write reports only the bytes sent. For example, with 100
							// of 250 bytes sent from offset 50, the copy is 100 bytes starting at
							// offset 50.
							if (len < Data.Length) SendData = PemEncodingHelper.CopyRange(Data, offset, len);
							else SendData = Data;

							OnProgress(len, SendData);
						}

						lastStatus += len;

						offset += len;
						length -= len;

						lock (bcs) { lastRateCheck = Clock.CurrentTicks(); idleTicks += len; }

						if (!wait)
							break;
					}
					catch (Exception e)
					{
						// disconnect if there is an error
						if (!(e is SocketException) || MimeCodecException.ErrorCodeOf(e) != 10035)
						{
							MimeCodecException kx = new MimeCodecException(e);

							lock (bcs)
							{
								waiting = false;
								if (socket != null && socket.Connected)
								{
									OnClose();
									OnFault(kx);
								}
							}
							throw kx;
						}

						lock (bcs)
						{
							SendState state = new SendState(socket, wait);
							ThreadPool.QueueUserWorkItem(sendWaitCallback, state);

							if (!wait)
							{
								OnWouldBlock();
								throw new MimeCodecException(135, "Operation would block.");
							}

							// wait for it to send
							while (!ignoreNextBlock)
							{
								try { peer.WaitRemaining(); }
								catch (Exception)
								{
									// Marking the state as no longer pending tells WaitForWritable
									// that nobody is waiting, so it disconnects instead of
									// resuming.
									state.Pending = false;
									throw;
								}
							}
							ignoreNextBlock = false;
						}
					}
				}
				// On a clean finish the flag is left set so the next send does not wait.
				ignoreNextBlock = true;
			}
			finally
			{
				waiting = false;
				workerThread = null;
			}
		}

		protected override void OnOpen()
		{
			peer.bcq = null;

			lineStart = readMark = writeOffset = 0;
			connectionState = 0;

			if (RemoteIP == null)
				throw new MimeCodecException(102, "The RemoteHost address is invalid.");

			// With no local host given, the bind uses the Any address of the family chosen by
			// UseIPv6.
			if (remoteAddress == null)
				remoteAddress = UseIPv6 ? IPAddress.IPv6Any : IPAddress.Any;

			if (acceptedSocket != null)
			{
				socket = acceptedSocket;
				acceptedSocket = null;
			}
			else
			{
				socket = new Socket(RemoteIP.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

				// ReuseAddress has to be set before BindAndConnect binds the socket.
				if (IsWriteBlocked())
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
			}

			// this is done asynchronously - we don't wait until it connects
			if (!socket.Connected)
				ThreadPool.QueueUserWorkItem(readCallback, socket);
			else
				CompleteConnect(socket);
		}

		private void BindAndConnect(object o)
		{
			lock (bcs)
			{
				// A call queued for a socket that has since been replaced is ignored.
				if (o != socket)
					return;
				IsResolving = true;
			}

			try
			{
				if (!socket.Connected)
				{
					if (LocalPortVar == 0 && IsDrainRequested())
					{
						bool doConnect = false;
						// The local port is picked from 512 to 999, starting at a point based on
						// the clock. For example, ticks % 300 = 120 starts at port 632, and ports
						// in use are skipped.
						int port = 512 + (int)(Clock.CurrentTicks() % 300L);

						while (!doConnect && port < 1000)
						{
							try
							{
								socket.Bind(new IPEndPoint(remoteAddress, port));
								doConnect = true;
							}
							catch (SocketException) { peer.UpdateTimeout(0); }
							port++;
						}
						if (!doConnect)
							pendingError = new MimeCodecException(StatusCode5001, "All addresses are in use at this moment.");
					}
					else
					{
						try
						{
							socket.Bind(new IPEndPoint(remoteAddress, LocalPortVar));
						}
						catch (Exception e)
						{
							// Off Windows a failed bind to port 0 is ignored and the connect goes
							// ahead without it.
							if (!EmptyByteArrays.IsNonWindows() || LocalPortVar != 0)
							{
								if (LocalPortVar == 0)
									pendingError = new MimeCodecException(e, StatusCode5001, "Could not bind to LocalAddress.");
								else pendingError = new MimeCodecException(e, StatusCode5001, "Could not bind to LocalAddress or LocalPort.");
							}
						}
					}

					if (pendingError == null)
					{
						try
						{
							// attempt to connect
							socket.Connect(new IPEndPoint(RemoteIP, RemotePortVar));
						}
						catch (Exception e)
						{
							pendingError = new MimeCodecException(e, 700, "Connection failed: " + e.Message);
						}
					}
				}
				// CompleteConnect also runs after a failure, so the waiter gets either the
				// connection or pendingError.
				CompleteConnect(socket);
			}
			catch {}
		}

		private void ApplyOptions()
		{
			socket.Blocking = blockingMode;

			try { socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, DebugOption ? 1 : 0); }
			catch { try { DebugOption = (int)socket.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug) == 1; } catch {} }

			// When an option cannot be set, the value the socket reports is read back so the
			// getters show what is really in effect.
			try { SetKeepAlive(SendKeepAlives); }
			catch { try { SendKeepAlives = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive) == 1; } catch {} }

			try
			{
				if (RecvBufferSizeVar > 2048)
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, RecvBufferSizeVar);
			}
			catch { try { RecvBufferSizeVar = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer); } catch {} }

			try
			{
				if (SendBufferSizeVar > 2048)
					socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, SendBufferSizeVar);
			}
			catch { try { SendBufferSizeVar = (int)socket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer); } catch {} }

			LingerOption li = null;
			try
			{
				if (LingerOptionEna)
				{
					if (LingerTimeVar == 0)
						li = new LingerOption(false, 0);
					else li = new LingerOption(true, LingerTimeVar);
				}
				else
					li = new LingerOption(true, 0);

				socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, li);
			}
			catch {}
		}

		protected override void OnClose()
		{
			established = readEnabled = false;

			if (socket != null)
			{
				// A socket still in bind or connect on a pool thread is only closed, not shut
				// down. Between the two shutdowns the code waits for a send on another thread to
				// finish, and skips the wait if the caller is that sending thread.
				if (!IsResolving || socket.Connected)
				{
					try { socket.Shutdown(SocketShutdown.Receive); }
					catch (Exception e) { OnFailure(new MimeCodecException(e)); }

					while (waiting && connectionState != 0 && connectionState != 2)
					{
						if (workerThread == Thread.CurrentThread)
							break;
						peer.WaitRemaining();
					}

					try { socket.Shutdown(SocketShutdown.Send); }
					catch (Exception e) { OnFailure(new MimeCodecException(e)); }
				}

				try { socket.Close(); }
				catch (Exception e) { OnFailure(new MimeCodecException(e)); }

				socket = null;
			}

			lineStart = readMark = writeOffset = 0;
			connectionState = 0;
		}

		private void ResolveLocalHost(object state)
		{
			lock (bcs)
			{
				if (state != LocalResolveToken)
					return;

				try
				{
					IPHostEntry entry = Dns.GetHostEntry(remoteHost);
					// The first address is the fallback when no address of the wanted family is
					// returned. An empty list throws here and is stored as the resolve error.
					remoteAddress = entry.AddressList[0];
					for (int i = 0; i < entry.AddressList.Length; i++)
					{
						if (entry.AddressList[i].AddressFamily == (UseIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
						{
							remoteAddress = entry.AddressList[i];
							break;
						}
					}
				}
				catch (Exception e)
				{
					peer.bcq = new MimeCodecException(e);
				}

				LocalResolveToken = null;
				Monitor.PulseAll(bcs);
			}
		}

		private void ResolveRemoteHost(object state)
		{
			lock (bcs)
			{
				if (state != RemoteResolveToken)
					return;

				try
				{
					IPHostEntry entry = Dns.GetHostEntry(RemoteHostName);
					RemoteIP = entry.AddressList[0];
					for (int i = 0; i < entry.AddressList.Length; i++)
					{
						if (entry.AddressList[i].AddressFamily == (UseIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
						{
							RemoteIP = entry.AddressList[i];
							break;
						}
					}

					if (IPVersion == 2)
					{
						UseIPv6 = RemoteIP.AddressFamily == AddressFamily.InterNetworkV6;
						if (remoteAddress != null && remoteAddress.AddressFamily != RemoteIP.AddressFamily) remoteAddress = null;
					}
				}
				catch (Exception e)
				{
					peer.bcq = new MimeCodecException(e);
				}

				Monitor.PulseAll(bcs);
			}
		}

		private void OnReceiveCompleted(IAsyncResult result)
		{
			lock (bcs)
			{
				try
				{
					// Pool threads take the session's culture so that messages built here use it;
					// failures are ignored.
					if (!PemEncodingHelper.IsNullOrZeroLength(peer.GetThreadUICulture()))
						Thread.CurrentThread.CurrentUICulture = new CultureInfo(peer.GetThreadUICulture());
					if (!PemEncodingHelper.IsNullOrZeroLength(peer.GetThreadCulture()))
						Thread.CurrentThread.CurrentCulture = new CultureInfo(peer.GetThreadCulture());
				}
				catch {}

				// A receive finished for a socket that was closed or replaced is dropped.
				if (result.AsyncState != socket)
					return;

				int r = 0;
				try
				{
					r = socket.EndReceive(result);
				}
				catch (Exception e)
				{
					Exception error = e;
					if (IsNonBlocking() && error is SocketException)
					{
						switch (MimeCodecException.ErrorCodeOf(error))
						{
							// In non-blocking mode, aborted or reset receives (995 and 10052 to
							// 10054) are not reported unless a send is waiting on them.
							case 995:
							case 10052:
							case 10053:
							case 10054:
								if (!waiting)
									error = null;
								break;
						}
					}
					if (error != null)
						pendingError = new MimeCodecException(error);
				}

				// FlushPending is called even when r is 0 after an error, so the zero-byte result
				// is handled as well.
				FlushPending(r);
			}
		}

		private void WaitForWritable(object state)
		{
			SendState sendState = (SendState)state;
			object target = sendState.Socket;

			lock (bcs)
			{
				while (!ignoreNextBlock)
				{
					if (socket == null || target != socket)
						return;

					try
					{
						// Polls for up to 1 ms, then waits on the lock for up to 10 ms so that
						// senders and closers can run.
						ignoreNextBlock = socket.Poll(1000, SelectMode.SelectWrite);
						Monitor.Wait(bcs, 10);
						if (!sendState.Pending)
							peer.WaitFor(1);
					}
					catch (Exception) { }
				}

				if (target != socket)
					return;

				ignoreNextBlock = true;
				if (!sendState.Pending)
					OnDisconnect();
				Monitor.PulseAll(bcs);
			}
		}

		private void CompleteConnect(object o)
		{
			try
			{
				lock (bcs)
				{
					IsResolving = false;

					if (socket != null && socket.Connected)
					{
						ApplyOptions();

						connectionState = 1;

						ignoreNextBlock = established = true;

						CloseConnection();

						// A connect that finishes for an old socket applies nothing more beyond
						// this point.
						if (o != socket)
							return;

						PumpAll();
					}
					else
					{
						ResetState();
						Fail(pendingError);
						pendingError = null;
					}
					Monitor.PulseAll(bcs);
				}
			}
			catch {} // ignore any errors
		}

		/// <summary>
		/// Shared between a blocked sender and WaitForWritable. Pending false means the sender gave
		/// up or was not waiting.
		/// </summary>
		private sealed class SendState
		{
			public object Socket = null;
			public bool Pending = false;

			public SendState(object socket, bool pending)
			{
				Socket = socket;
				Pending = pending;
			}
		}
		#endregion
	}

	#endregion
}
