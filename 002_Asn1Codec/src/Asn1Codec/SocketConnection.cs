/*
 * Keeps a receive queue in a ring buffer and cuts what arrives into pieces for OnReceive, and
 * sends data either through an attached protocol handler or through the OnSend hook. Enqueue,
 * AppendBytes and FlushPending write at writeOffset. ProcessReceived scans from readMark and
 * delivers everything from lineStart up to a split point. It splits at a CR or LF when IsQueueBusy
 * is set, else at the terminator bcu, else into blocks capped by the max length and read cursor.
 * Most state changes run under the inherited lock bcs, and connectionState (0, 1, 2) decides
 * whether a full pump reports OnReady or drains, resets and raises OnFault.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Asn1Codec {
	/// <summary>
	/// Abstract base: OnOpen, OnClose, OnReady, OnSend and TryRecover throw NotSupportedException
	/// here, so a subclass must override each of them that its path reaches; the other hooks do
	/// nothing by default.
	/// </summary>
	internal abstract class SocketConnection : EmptyByteArrays, ApplicationSinkBase {
		protected ExpectSession peer;
		protected Socket socket;
		protected Socket acceptedSocket;
		protected bool ignoreNextBlock = false;
		protected bool blockingMode = true;
		protected int lastStatus = 0;
		protected bool readEnabled = true;
		public const int StatusCode5001 = 5001;
		public const int StatusCode5002 = 5002;
		private const int StatusCode1000 = 1000;
		public const int ErrorAlreadyConnecting = 1105;
		protected const int ModeNone = 0;
		protected const int ModeRead = 1;
		/// <summary>
		/// Ring storage of the receive queue; lineStart is the first byte not yet delivered,
		/// readMark is how far the current scan got, writeOffset is where the next byte goes, and
		/// lineStart == writeOffset means empty.
		/// </summary>
		protected byte[] buffer = null;
		protected int lineStart = 0;
		protected int readMark = 0;
		protected int writeOffset = 0;
		/// <summary>
		/// Compared against literals: 1 makes IsWaitingForData true and a full pump call OnReady, 2
		/// makes a full pump drop unread data and then reset and raise OnFault.
		/// </summary>
		protected int connectionState = 0;
		protected const int StateIdle = 0;
		protected const int StateReading = 1;
		protected const int StateWriting = 2;
		protected bool established = false;
		protected bool waiting = false;
		protected Thread workerThread = null;
		protected MimeCodecException pendingError = null;
		protected bool remoteClosed = false;
		protected bool closeRequested = false;
		protected bool writeBlocked = false;
		protected bool nonBlocking = true;
		private bool drainRequested = false;
		private bool queueBusy = false;
		private int maxBufferLength = 2048;
		/// <summary>The line end that splits received data; empty passes data on as it comes.</summary>
		private byte[] bcu;
		/// <summary>The read cursor: how many bytes a read hands on at most (0: all there are).</summary>
		private int fP;
		/// <summary>The CR or LF that ended the last line, -1 when none.</summary>
		private int ff;
		protected long idleTicks = 0;
		protected long lastRateCheck = 0;
		/// <summary>
		/// One flags object holds several settings: IsRequired backs auto-reset, IsHidden
		/// keep-alive, MinValue the limit used by WaitForTimeout, MaxValue the start of the rate
		/// window, Level the connect mode.
		/// </summary>
		private TableInfo2.ColumnFlags flags = new TableInfo2.ColumnFlags();
		private bool processing = false;
		private bool halfOpen = false;
		private bool closing = false;
		protected bool pendingCopy = false;
		protected bool pendingFlag = false;
		protected IProtocolHandler handler = null;
		protected byte[] pendingBuffer = null;
		internal IPAddress remoteAddress = null;
		internal string remoteHost = null;
		internal WaitCallback readCallback = null;
		public const int StatusCode100 = 100;
		public const int StatusCode101 = 101;
		public const int StatusCode102 = 102;
		public const int ErrorAlreadyConnected = 104;
		public const int StatusCode106 = 106;
		public const int ErrorWouldBlock = 135;
		public const int ErrorNotConnected = 1117;
		public const int StatusCode1119 = 1119;
		public const int ErrorConnectionDropped = 1120;
		public const int DefaultTimeoutSeconds = 15;
		public const long OneMinuteMs = 60000;

		// инициализирует новый экземпляр класса SocketConnection.
		public SocketConnection(ExpectSession session, Socket accepted, object syncRoot) : base(syncRoot) {
			flags.IsRequired = false;
			fP = 0;
			ff = -1;
			flags.MinValue = 0;
			flags.MaxValue = 0;
			bcu = EmptyByteArrays.bcg;
			peer = session;
			socket = null;
			acceptedSocket = accepted;
			// 65537 bytes, of which GetFreeSpace always keeps one unused so a full queue is never
			// mistaken for an empty one.
			buffer = new byte[65537];
		}

		public void ReplaceSocket(object newSocket) {
			// With connect false this resets and raises OnFault only when a socket is still set,
			// then the newly accepted socket takes its place.
			ConnectCore(false, false);
			socket = null;
			acceptedSocket = (Socket)newSocket;
		}

		public void SetSocket(object value) {
			socket = (Socket)value;
		}

		public object GetSocket() {
			return socket;
		}

		public bool IsSocketNull() {
			return socket == null;
		}

		public bool IsReadEnabled() {
			lock (bcs) {
				return readEnabled;
			}
		}


		/// <summary>
		/// Turning reading back on runs a full pump at once, so data queued while it was off is
		/// delivered without waiting for new bytes.
		/// </summary>
		public void SetReadEnabled(bool value) {
			lock (bcs) {
				readEnabled = value;
				if (value)
					PumpAll();
			}
		}

		public bool IsDrainRequested() {
			return drainRequested;
		}

		public void SetDrainRequested(bool value) {
			drainRequested = value;
		}

		public bool IsAutoReset() {
			return flags.IsRequired;
		}

		public void SetAutoReset(bool value) {
			flags.IsRequired = value;
		}

		public bool IsQueueBusy() {
			return queueBusy;
		}

		public void SetQueueBusy(bool value) {
			lock (bcs) {
				queueBusy = value;
				if (readEnabled)
					PumpAll();
			}
		}

		public byte[] GetPendingBuffer() {
			lock (bcs) {
				return bcu;
			}
		}

		public void SetPendingBuffer(byte[] value) {
			lock (bcs) {
				bcu = value;
				if (readEnabled)
					PumpAll();
			}
		}

		public int GetMaxBufferLength() {
			lock (bcs) {
				return maxBufferLength;
			}
		}

		/// <summary>
		/// Clamped so a block always fits the ring with a slot to spare: asking for 70000 with the
		/// 65537-byte buffer stores 65536.
		/// </summary>
		public void SetMaxBufferLength(int length) {
			lock (bcs) {
				if (length >= buffer.Length)
					length = buffer.Length - 1; // leave one byte for safety
				maxBufferLength = length;
				if (readEnabled)
					PumpAll();
			}
		}

		public int GetReadCursor() {
			lock (bcs) {
				return fP;
			}
		}

		public void SetReadCursor(int value) {
			lock (bcs) {
				fP = value;
				if (readEnabled)
					PumpAll();
			}
		}


		public bool IsRemoteClosed() {
			return remoteClosed;
		}

		public void SetRemoteClosed(bool value) {
			// The deferred close at the end of ProcessReceived needs both remoteClosed and
			// closeRequested, so setting this flag also cancels a pending close request.
			closeRequested = false;
			remoteClosed = value;
		}

		public bool IsWriteBlocked() {
			return writeBlocked;
		}

		public void SetWriteBlocked(bool value) {
			this.writeBlocked = value;
		}

		public int GetLastStatus() {
			return lastStatus;
		}

		public bool IsKeepAlive() {
			return flags.IsHidden;
		}

		public void SetKeepAlive2(bool value) {
			flags.IsHidden = value;
		}

		public long GetTimeoutTicks() {
			return flags.MinValue;
		}

		public void SetTimeoutTicks(long value) {
			flags.MinValue = value;
		}

		public bool IsNonBlocking() {
			return nonBlocking;
		}

		public void SetNonBlocking(bool value) {
			nonBlocking = value;
		}


		//----------------------------------------------------------------------
		public void LoadBuffer(byte[] data, int length, bool enabled) {
			// Unlike the separate setters, this takes no lock and does not pump, so the new
			// framing only applies on the next pump.
			bcu = data;
			maxBufferLength = length;
			readEnabled = enabled;
		}

		//----------------------------------------------------------------------
		///	<summary>
		///		Puts raw data in the receive queue
		///	</summary>
		public int Enqueue(byte[] data, int offset, int count) {
			// Copies only what GetFreeSpace allows, so the return value can be less than count and
			// the caller must resubmit the rest.
			int copied = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count, GetFreeSpace(), 871, '͛');
			ArrayCopier.s<Array, Array>(data, offset, buffer, writeOffset, copied, 'Ǝ', 386);
			// The same bytes go to peer.SendRange with 1 as first argument, as in AppendBytes and
			// FlushPending, while SendInternal passes 0.
			peer.SendRange(1, data, offset, copied);
			writeOffset = this.WrapIndex(writeOffset, copied);
			// A partial pump: unlike AppendBytes, this skips the state-2 drain and OnReady but
			// also runs while connectionState is 0.
			PumpReceive();
			return copied;
		}

		//----------------------------------------------------------------------
		//	<summary>
		//		Processes received data to find complete lines, and raise the events
		//	</summary>
		public void PumpReceive() {
			ProcessReceived(false);
		}

		//----------------------------------------------------------------------
		public void PumpAll() {
			ProcessReceived(true);
		}

		#region Connection
		/// <summary> Connecting
		/// </summary>
		public void Connect(bool connect) {
			lock (bcs) {
				// Any existing socket refuses the call; IsSocketReady only picks between error 104
				// and 1105.
				if (connect && socket != null) {
					if (MelmeTro.AppOps.WebEnd.IsSocketReady<Socket>(socket, 79, 'w'))
						throw new MimeCodecException(ErrorAlreadyConnected, "Already connected. If you want to reconnect, close the current connection first.");
					else
						throw new MimeCodecException(1105, "Already connecting. If you want to reconnect, close the current connection first.");
				}

				ConnectCore(connect, peer.Attempts != 0);
			}
		}

		/// <summary>
		/// Level 0, used when the peer has attempts, makes this call block in peer.WaitRemaining
		/// until connectionState becomes 1, throwing 1120 if the socket is cleared meanwhile.
		/// </summary>
		public void ConnectCore(bool connect, bool hasAttempts) {
			if (connect) {
				flags.Level = hasAttempts ? 0 : 1; // connecting
				ignoreNextBlock = false;
				try {
					OnOpen();
					if (flags.Level == 0) {
						while (!IsWaitingForData()) {
							if (socket == null)
								throw new MimeCodecException(ErrorConnectionDropped, "Connection dropped by remote host.");
							peer.WaitRemaining();
						}
					}
				} catch (MimeCodecException error) {
					// Read before ResetState, because OnClose inside it may change the state or
					// the queue; OnFault is raised only for a state-2 connection that still held
					// unread data.
					bool fault = connectionState == 2 && HasPendingData();
					ResetState();
					if (fault)
						OnFault(pendingError);
					throw error;
				}
			} else if (socket != null) {
				ResetState();
				OnFault(pendingError);
			}
		}
		#endregion

		#region Sending
		public void Send(byte[] data) {
			SendChecked(data, 0, data.Length);
		}
		//----------------------------------------------------------------------
		public void SendChecked(byte[] data, int offset, int count) {
			lock (bcs) {
				// Only the connected check is locked; the send itself runs outside the lock.
				if (socket == null)
					throw new MimeCodecException(ErrorNotConnected, "Action impossible while not connected.");
			}

			SendInternal(data, offset, count, 1, blockingMode);
		}
		public void SendRaw(byte[] data, int offset, int count, int status) {
			SendInternal(data, offset, count, status, true);
		}
		public void SendInternal(byte[] data, int offset, int count, int status, bool blocking) {
			lock (bcs) {
				// A non-blocking send is refused with OnWouldBlock and error 135 unless
				// ignoreNextBlock is set, and any send that gets past this check clears the flag;
				// SendRaw always passes blocking true and is never refused here.
				if (!ignoreNextBlock && !blocking) {
					OnWouldBlock();
					throw new MimeCodecException(135, "Operation would block.");
				}
				ignoreNextBlock = false;
			}

			peer.SendRange(0, data, offset, count);
			// An attached handler takes the data in place of OnSend, together with the status.
			if (handler != null) {
				handler.WriteApplicationData(data, offset, count, status);
				return;
			}

			OnSend(data, offset, count, status, blocking);
		}
		#endregion



		#region RawData
		//---------------------------------------------------------------------- 
		protected void CopyFromBuffer(byte[] target, int count) {
			if (writeOffset > lineStart)
				ArrayCopier.s<Array, Array>(buffer, lineStart, target, 0, count, 'ʜ', 656);
			else if (lineStart + count <= buffer.Length) {
				ArrayCopier.s<Array, Array>(buffer, lineStart, target, 0, count, 'Ξ', 914);
			} else {
				ArrayCopier.s<Array, Array>(buffer, lineStart, target, 0, buffer.Length - lineStart, 'ʔ', 664);
				int rest = count - (buffer.Length - lineStart);
				Array.Copy(buffer, 0, target, buffer.Length - lineStart, rest);
			}
		}
		#endregion

		#region Access
		// Returns the received line of data and sets isEOB
		protected byte[] ReadUntilMatch(byte[] terminator, ref bool found) {
			int next = readMark;
			int step = 0;
			int length = terminator.Length;
			object result = null;

			int limit = GetMaxBufferLength();
			if (GetReadCursor() > 0)
				limit = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(GetReadCursor(), limit, 43, '\u0017');

			while ((next = FindCandidate(readMark, step, length)) != -1) {
				readMark = next;
				// Once the scanned distance from lineStart equals the limit, exactly limit bytes
				// are returned with found left false.
				if (limit > 0 && this.WrapIndex(readMark, -lineStart) == limit) {
					result = new byte[limit];
					CopyFromBuffer((byte[])result, limit);
					break;
				} else {
					int position = readMark;
					int matched;
					for (matched = 0; matched < length && buffer[position] == terminator[matched]; matched++)
						position = this.WrapIndex(position, 1);
					if (matched == length) {
						int size = this.WrapIndex(position, -lineStart) - length;
						result = new byte[size];
						CopyFromBuffer((byte[])result, size);
						readMark = position;
						found = true;
						break;
					} else
						step = 1;
				}
			}
			return result as byte[];
		}

		protected int FindCandidate(int position, int step, int required) {
			int candidate = this.WrapIndex(position, step);
			// The first argument to WrapIndex counts the queued bytes from candidate to
			// writeOffset; with required 0 the candidate is always returned, which ProcessReceived
			// uses to step over an LF.
			return this.WrapIndex(writeOffset, -candidate) >= required ? candidate : -1;
		}
		protected int WrapIndex(int position, int delta) {
			// Corrects a single wrap only, so callers keep delta within one buffer length.
			int index = position + delta;
			if (index < 0)
				index += buffer.Length;
			else if (index >= buffer.Length)
				index -= buffer.Length;

			return index;
		}

		/// <summary>
		/// Stops at the first CR or LF and returns the bytes before it, storing which one ended the
		/// line in ff; for "hi\r\n" it returns "hi", ff 13 and readMark 3, and the LF is skipped
		/// later by ProcessReceived.
		/// </summary>
		protected byte[] ReadLine() {
			int next = readMark;
			int step = 0;
			Array line = null;
			while ((next = FindCandidate(readMark, step, 1)) != -1) {
				readMark = next;
				int value = buffer[readMark];
				if ((0x0 + value == 10) || (0x0 + value == 13)) {
					readMark = this.WrapIndex(readMark, 1);
					int size = this.WrapIndex(readMark, -lineStart) - 1;
					line = new byte[size];
					CopyFromBuffer((byte[])line, size);
					ff = value;
					break;
				}
				step = 1;
			}
			return line as byte[];
		}

		protected byte[] ReadAvailable() {
			Array data;
			int limit = GetMaxBufferLength();
			if (GetReadCursor() > 0)
				limit = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(GetReadCursor(), limit, 886, '͊');

			// With enough queued bytes a block of exactly limit bytes is returned; otherwise all
			// queued bytes come out only when no terminator is set, and null means wait for more.
			if (this.WrapIndex(writeOffset, -lineStart) >= limit) {
				data = new byte[limit];
				CopyFromBuffer((byte[])(object)data, limit);
				readMark = this.WrapIndex(lineStart, limit);
				return (byte[])(object)data;
			} else if (bcu.Length == 0) {
				int size = this.WrapIndex(writeOffset, -lineStart);
				data = new byte[size];
				CopyFromBuffer((byte[])data, size);
				readMark = writeOffset;
				return data as byte[];
			}
			return null;
		}

		// Returns the total free space in the receive queue
		protected int GetFreeSpace() {
			// Counts only the contiguous run after writeOffset, so one copy never crosses the end:
			// with lineStart 0 and writeOffset 65530 it gives 65537 - 65530 - 1 = 6.
			int free = writeOffset >= lineStart ? buffer.Length - writeOffset - (lineStart == 0 ? 1 : 0) : lineStart - writeOffset - 1; return free;
		}

		protected bool HasPendingData() {
			return lineStart != writeOffset;
		}

		protected bool IsWaitingForData() {
			bool result;
			lock (bcs) {
				result = connectionState == 1;
			}
			return result;
		}

		protected void ResetState() {
			lock (bcs) {
				// The handler is asked to close its session only outside states 0 and 2; OnClose
				// runs whether or not a handler was set.
				if (handler != null) {
					if (connectionState != 0 && connectionState != 2)
						handler.CloseSession();
					handler = null;
					pendingBuffer = null;
					pendingFlag = pendingCopy = false;
				}
				OnClose();
			}
		}

		protected void CloseConnection() {
			// Level 0 is the blocking connect mode set in ConnectCore.
			if (flags.Level == 0)
				ArrayCopyHelper.N(bcs);
			peer.UpdateTimeout(0);
			OnError(null);
			if (socket != null)
				OnDisconnect();
		}

		protected void Fail(MimeCodecException error) {
			// Only the first error is kept in peer.bcq, and only in the blocking connect mode.
			if (flags.Level == 0 && peer.bcq == null)
				peer.bcq = error;
			OnError(error);
			ArrayCopyHelper.N(bcs);
		}

		protected void WaitForTimeout() {
			long rate = GetTransferRate();
			// A negative rate means flags.MinValue is not positive, so there is no limit and no
			// waiting.
			if (rate < 0) return;

			while (rate > flags.MinValue) {
				peer.WaitRemaining();
				rate = GetTransferRate();
			}
		}

		/// <summary>
		/// count is the number of new bytes; with a handler attached they go to it as handshake
		/// data, straight from the ring at lineStart when pendingCopy is set or else from
		/// pendingBuffer, and count drops to 0 so nothing enters the queue.
		/// </summary>
		protected void FlushPending(int count) {
			try {
				if (count > 0) {
					if (handler != null) {
						if (pendingCopy) {
							handler.WriteHandshakeData(buffer, lineStart, count);
							pendingCopy = false;
						} else {
							handler.WriteHandshakeData(pendingBuffer, 0, count);
						}
						count = 0;
					}
					// A pending release copies pendingBuffer into the ring at writeOffset, but the
					// count is already 0 when a handler took the bytes, and then the handler is
					// dropped.
					if (pendingFlag) {
						if (pendingBuffer != null) {
							ArrayCopier.s<Array, Array>(pendingBuffer, 0, buffer, writeOffset, count, '1', 61);
						} else {
							count = 0;
						}

						pendingFlag = false;
						handler = null;
						pendingBuffer = null;
					}

					if (handler == null)
						peer.SendRange(1, buffer, writeOffset, count);

					writeOffset = this.WrapIndex(writeOffset, count);
					established = true;
				} else if (connectionState != 0)
					connectionState = 2;

				PumpAll();
			} catch { }
		}

		private void ProcessReceived(bool flushAll) {
			if (flushAll && connectionState == 0)
				return;
			// A nested call, or a call from a thread other than the peer's worker, does not scan
			// and only calls ArrayCopyHelper.N on the lock.
			if (processing || (peer.WorkerThread != null && EncodingPacketBuffer.GetCurrentThread(483, 440) != peer.WorkerThread)) {
				ArrayCopyHelper.N(bcs);
				return;
			}

			processing = true;
			try {
				// The loop ends as soon as an OnReceive handler replaces or clears the socket.
				for (object current = socket; current == socket; ) {
					if (ff != -1) {
						if (!(HasPendingData()))
							break;
						// After a CR line, a following LF is skipped so CR LF yields one line; if
						// the LF has not arrived, ff stays set until more data comes.
						if (ff == 13 && buffer[readMark] == 10)
							lineStart = readMark = FindCandidate(readMark, 1, 0);
						ff = -1;
					}

					if (!readEnabled)
						break;

					if (HasPendingData()) {
						if (IsQueueBusy()) {
							object line = ReadLine();
							if (line as byte[] != null) {
								lineStart = readMark;
								peer.UpdateTimeout((line as byte[]).Length);
								OnReceive((byte[])line, true);
								continue;
							}
						}
						if (bcu.Length > 0) {
							bool found = false;
							object chunk = ReadUntilMatch(bcu, ref found);
							if (chunk as byte[] != null) {
								lineStart = readMark;
								peer.UpdateTimeout((chunk as byte[]).Length);
								OnReceive((byte[])chunk, found);
								continue;
							}
						}

						object block = ReadAvailable();
						if (block as byte[] != null) {
							lineStart = readMark;
							peer.UpdateTimeout(((byte[])block).Length);
							OnReceive((byte[])block, false);
							continue;
						}
					}
					// A full pump in state 2 discards whatever could not be framed, so the reset
					// below can happen.
					if (flushAll && connectionState == 2)
						lineStart = readMark = writeOffset;
					break;
				}
			} finally {
				processing = false;
				// The deferred close waits until every queued byte has been delivered.
				if (remoteClosed && closeRequested && !HasPendingData()) {
					closeRequested = false;
					ConnectCore(false, false);     // Closing connection
				}
			}

			if (flushAll && connectionState == 2 && !HasPendingData()) {
				ResetState();
				OnFault(pendingError);
				pendingError = null;
			}

			if (flushAll && connectionState == 1)
				OnReady();
		}

		private long GetTransferRate() {
			lock (bcs) {
				long now = Clock.F();
				if (now - lastRateCheck > 60000) {
					flags.MaxValue = lastRateCheck = now;
					idleTicks = 0;
				}
				// Returns -1 with no limit set, 0 at the window start, otherwise idleTicks per
				// elapsed time divided by 1000.0: 3000 over 2000 gives 1500; a window older than
				// 60000 restarts with idleTicks 0.
				return flags.MinValue <= 0 ? -1 : now - flags.MaxValue <= 0 ? 0 : idleTicks < 0 ? idleTicks = 0 : (long)(idleTicks / ((now - flags.MaxValue) / 1000.0));
			}
		}
		#endregion


		protected virtual bool TryRecover() {
			throw new NotSupportedException();
		}

		protected virtual void OnOpen() {
			throw new NotSupportedException();
		}

		protected virtual void OnClose() {
			throw new NotSupportedException();
		}

		public virtual void OnReady() {
			throw new NotSupportedException();
		}

		public virtual void OnSend(byte[] data, int offset, int count, int status, bool blocking) {
			throw new NotSupportedException();
		}

		public virtual void OnError(MimeCodecException error) {
		}

		public virtual void OnFault(MimeCodecException error) {
		}

		public virtual void OnReceive(byte[] data, bool endOfBlock) {

		}

		public virtual void OnFailure(MimeCodecException error) { }

		public virtual void OnDisconnect() { }

		public virtual void OnWouldBlock() { }


		public virtual void OnProgress(int status, byte[] data) { }

		public int AppendBytes(byte[] data, int offset, int count) {
			// Same as Enqueue, but the full pump afterwards may also call OnReady or drain a
			// state-2 connection.
			int copied = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count, GetFreeSpace(), 859, 'ͧ');
			ArrayCopier.s<Array, Array>(data, offset, buffer, writeOffset, copied, 'ˌ', 704);
			peer.SendRange(1, data, offset, copied);
			writeOffset = this.WrapIndex(writeOffset, copied);
			PumpAll();
			return copied;
		}
		public void SendWithStatus(byte[] data, int offset, int count, int status, int newStatus) {
			OnSend(data, offset, count, status, true);
			// Stored after OnSend returns; NotifyStatus passes this value to OnProgress.
			lastStatus = newStatus;
		}
		public void NotifyStatus(byte[] data) {
			OnProgress(lastStatus, data);
		}


		public void HandleError(MimeCodecException error) { }

		public void OnIdle() { }

		public void ResetConnection(bool finish) {
			lock (bcs) {
				// The handler is dropped with pendingFlag set, so the next FlushPending treats the
				// release as pending; only a half-open connection finishing moves to state 2.
				pendingFlag = true;
				pendingCopy = false;
				handler = null;
				ArrayCopyHelper.N(bcs);
			}
			if (finish && halfOpen)
				connectionState = 2;
		}

		public void WaitForPeer() {
			peer.WaitRemaining();
		}

		public IProtocolHandler GetHandler() {
			return handler;
		}

		public void SetHalfOpen(bool value) {
			halfOpen = value;
		}

		public bool IsHalfOpen() {
			return halfOpen;
		}

		public void SetClosing(bool value) {
			closing = value;
		}

		public bool IsClosing() {
			return closing;
		}


		public void AttachHandler(IProtocolHandler newHandler) {
			CachedResultTable.ConfigureSocket<Socket>(socket, true, 158, 'í');
			pendingBuffer = new byte[20480];
			// Before the first data has arrived the handler reads handshake bytes straight from
			// the ring, afterwards from the 20480-byte pendingBuffer.
			pendingCopy = !established;
			pendingFlag = false;
			handler = newHandler;
			handler.StartHandshake(this);
			// On a live connection processing is cleared before OnReady so that a pump started
			// from there is not taken for a nested call.
			if (established) {
				processing = false;
				OnReady();
			}
		}

		public void ReleaseHandler() {
			lock (bcs) {
				if (handler != null) {
					// While closing, the handler stays set and this loop waits until ResetState or
					// FlushPending clears it; otherwise it is detached at once.
					if (closing)
						handler.CloseSession();
					else {
						handler = null;
						pendingFlag = true;
						pendingCopy = false;
					}
				}

				while (handler != null)
					peer.WaitRemaining();
			}

			// Gives the socket back the class's blocking mode once the handler is gone.
			if (socket != null)
				socket.Blocking = blockingMode;
		}

		public bool IsEstablished() {
			return established;
		}
		public void SetEstablished(bool value) {
			established = value;
		}
	}
}
