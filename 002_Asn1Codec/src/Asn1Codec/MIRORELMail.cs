/*
 * Replays a recorded trace in place of a network socket. The constructor loads trace chunks:
 * chunks whose kind is not 1 are split into the lines the client is expected to send, and each
 * kind-1 chunk becomes payload for receive calls. Send compares outgoing bytes with the expected
 * lines one LF-terminated line at a time, holding partial lines on both sides between calls, and
 * may throw on a mismatch. Receives wait until the expected lines before a payload have been sent,
 * or until a 100 ms timer stops. Send, BeginReceive and the timer callback share one lock over
 * this state.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.InteropServices;

namespace Asn1Codec {
    internal sealed class MessageSocket : SocketBase {

		#region Private Members

		/// <summary>
		/// Read offset into current.payload; equal to its length once the chunk is used up.
		/// </summary>
		private int position;
		private TraceChunk current;
		private byte[] pendingSent;
		/// <summary>
		/// Receive requests that could not complete yet, retried by CompleteReceives in arrival
		/// order.
		/// </summary>
		private Queue pendingReceives;
		/// <summary>
		/// Timer ticks counted since the timer started; reset to zero when it stops.
		/// </summary>
		private int tickCount;
		private readonly object syncRoot = new object();
		[StructLayout(LayoutKind.Auto)]
		internal struct MapWorkState
		{
		  /// <summary>
		  /// items holds every trace chunk; O indexes the next chunk to consume. timer is non-null
		  /// while receives are being held back.
		  /// </summary>
		  internal TraceChunkReader source;
		  internal bool isDone;
		  internal bool isValid;
		  internal ArrayList items;
		  internal System.Threading.Timer timer;
		}

		private MapWorkState state;

		#endregion

		#region Constructors

		internal MessageSocket(TraceChunkReader reader, bool throwOnMismatch)
			: base(null) {
			// Line prefixes checked when a complete sent line and a complete expected line differ.
			this.S = new string[] { " ", "--boundary", "message-id: ", "authorization: ", "date: ", "content-type: ",
				"content-length: ", "helo", "ehlo" };
			this.state.isDone = false;
			base.t = false;
			this.state.isValid = false;
			this.n = true;
			this.q = new ArrayList();
			this.pendingSent = new byte[0];
			base.k = new byte[0];
			this.pendingReceives = new Queue(1);
			this.tickCount = 0;
			this.state.items = reader.ReadChunks();
			// When true, a mismatch not covered by S makes Send throw.
			this.state.isDone = throwOnMismatch;
			// Primes q or current from the first chunks so the first Send or receive has data.
			this.LoadNextChunk();
		}
		#endregion Constructors

		#region Public Methods

		public override void Bind(EndPoint e) {
		}

		public override void Connect(EndPoint e) {
		}

		/// <summary>
		/// Completes synchronously and runs the callback before returning; no real connection is
		/// made.
		/// </summary>
		public override IAsyncResult BeginConnect(EndPoint e, AsyncCallback callback, object asyncState) {
			AsyncSendState result = new AsyncSendState(asyncState);
			result.SyncFlag = result.DoneFlag = true;
			this.I = true;
			callback(result);
			return result;
		}

		public override void EndConnect(IAsyncResult result) {
		}
		#endregion Public Methods

		#region Properties

		public override bool Connected {
			get {
				return this.I;
			}
		}
		#endregion Properties

		#region Private Methods
		/// <summary>
		/// Each piece ends with LF, and any trailing bytes form a last piece without one: "a\nbc"
		/// gives "a\n" and "bc". An empty range gives an empty list.
		/// </summary>
		private ArrayList SplitLines(byte[] input, int start, int end) {
			ArrayList lines = new ArrayList();
			for (int i = start; i < end; i++) {
				if (input[i] != 10 && (i + 1) != end) continue;
				byte[] line = new byte[i + 1 - start];
				Array.Copy(input, start, line, 0, line.Length);
				start = i + 1;
				lines.Add(line);
			}
			return lines;
		}

		/// <summary>
		/// Returns b itself, not a copy, when a is empty.
		/// </summary>
		private byte[] Concat(byte[] a, byte[] b) {
			if (a.Length == 0)
				return b;
			byte[] result = new byte[a.Length + b.Length];
			Array.Copy(a, 0, result, 0, a.Length);
			Array.Copy(b, 0, result, a.Length, b.Length);
			return result;
		}

		private bool AreEqual(byte[] a, byte[] b) {
			int r = this.CommonPrefixLength(a, b);
			return r == a.Length && r == b.Length;
		}

		private bool IsPrefixOf(byte[] a, byte[] b) {
			int z = this.CommonPrefixLength(a, b);
			return z == a.Length;
		}

		private bool HasSuffix(byte[] suffix, byte[] data) {
			int idx = data.Length - suffix.Length;
			if (idx < 0)
				return false;

			for (int i = suffix.Length - 1; i >= 0; i--) {
				if (suffix[i] != data[idx + i])
					return false;
			}

			return true;
		}

		private int CommonPrefixLength(byte[] a, byte[] b) {
			int currentCharacter;
			for (currentCharacter = 0;
				 currentCharacter < a.Length
				 && currentCharacter < b.Length
				 && a[currentCharacter] == b[currentCharacter];
				 currentCharacter++) ;

			return currentCharacter;
		}

		/// <summary>
		/// True only for "\n" or "\r\n". Expects a non-empty array.
		/// </summary>
		private bool IsBlankLine(byte[] a) {
			bool test = a[a.Length - 1] == 10;
			if (!test) {
				return false;
			}

			test = a.Length != 1
				&& !(a.Length == 2 && a[0] == 13);
			bool result;

			if (test) result = false;
			else result = true;

			return result;
		}

		private string Decode(byte[] data) {
			return CryptoHelper2.SelectEncoding('¶', 'Ì').GetString(data, 0, data.Length);
		}

		private bool HasCurrentData() {
			return this.current != null && this.position != this.current.payload.Length;
		}

		/// <summary>
		/// Refuses while current still has unread bytes, expected lines remain in q, or the timer
		/// runs. Otherwise it moves non-kind-1 chunks into q, stopping at the first kind-1 chunk,
		/// which becomes current only if q is still empty.
		/// </summary>
		private bool LoadNextChunk() {
			if (this.O == this.state.items.Count
				|| !(this.current == null || this.position == this.current.payload.Length)
				|| this.q.Count != 0
				|| this.state.timer != null)
				return false;

			while (this.O != this.state.items.Count) {
				TraceChunk chunk = (TraceChunk)this.state.items[this.O];
				if (chunk.chunkKind != 1) {
					this.q.AddRange(this.SplitLines(chunk.payload, 0, chunk.payload.Length));
					this.O++;
					continue;
				}

				if (this.q.Count == 0) {
					this.position = 0;
					this.current = chunk;
					this.O++;
				}
				break;
			}

			return true;
		}

		private bool FillReceive(AsyncSendState request) {
			if (request.Position != request.End
				&& (this.HasCurrentData() || (this.LoadNextChunk() && this.HasCurrentData()))) {
				// Request of 10 bytes with 4 unread payload bytes: copies 4, so both positions
				// advance by 4.
				int num = Math.Min(request.End - request.Position, this.current.payload.Length - this.position);
				Array.Copy(this.current.payload, this.position, request.Data, request.Position, num);
				this.position += num;
				request.Position += num;
			}

			// Ready when nothing more is expected from the client and no timer is holding
			// receives, or when some bytes were copied.
			return this.state.timer == null && this.q.Count == 0 || request.Position != request.Start;
		}
		#endregion Private Methods

		#region Asynchronous Operations

		public override IAsyncResult BeginReceive(byte[] buffer, int offset, int size, SocketFlags flags, AsyncCallback callback, object asyncState) {
			AsyncSendState result = new AsyncSendState(callback, asyncState, buffer, offset, size);
			lock (this.syncRoot) {
				// Earlier queued requests are retried before this callback runs, inside the lock.
				if (this.FillReceive(result)) {
					this.CompleteReceives();
					result.SyncFlag = result.DoneFlag = true;
					callback(result);
				}
				else {
					this.pendingReceives.Enqueue(result);
				}
			}

			return result;
		}

		public override int EndReceive(IAsyncResult asyncResult) {
			AsyncSendState request = (AsyncSendState)asyncResult;
			return request.Position - request.Start;
		}

		/// <summary>
		/// Runs every 100 ms, and also directly from Send; the lock is re-entrant, so that nested
		/// call does not deadlock.
		/// </summary>
		private void OnTimer(object o) {
			lock (this.syncRoot) {
				if (this.state.timer == null)
					return;
				this.tickCount++;
				// Stops after 30 ticks, about 3 seconds, or once the buffered sent bytes are at
				// least as long as the partial expected line.
				if (this.tickCount == 30 || this.pendingSent.Length >= base.k.Length) {
					this.state.timer.Dispose();

					this.state.timer = null;
					this.tickCount = 0;
					this.CompleteReceives();
				}
			}
		}

		private void CompleteReceives() {
			// Loops over the count taken at entry, so a request that is put back is tried only
			// once per call.
			for (int i = this.pendingReceives.Count; i > 0; i--) {
				if (this.pendingReceives.Count == 0) {
					break;
				}

				AsyncSendState request = (AsyncSendState)this.pendingReceives.Dequeue();
				// Zero-length requests complete at once without touching the payload.
				if (request.End == request.Start || this.FillReceive(request)) {
					request.DoneFlag = true;
					request.Callback(request);
				} else this.pendingReceives.Enqueue(request);
			}
		}

		/// <summary>
		/// Returns only the bytes consumed, which can be fewer than size when nothing more is
		/// expected.
		/// </summary>
		public override int Send(byte[] buffer, int offset, int size, SocketFlags flags) {
			lock (this.syncRoot) {
			int start = offset;
			int end = offset + size;
			ArrayList lines = this.SplitLines(buffer, offset, end);
			while (offset != end) {
				bool ready = this.q.Count != 0 || this.HasSuffix(new byte[] { 10 }, base.k);
				if (!ready) {
					this.LoadNextChunk();
					// No expected lines left, so the remaining input is left unconsumed.
					if (this.q.Count == 0 && base.k.Length == 0)
						break;
				}

				byte[] sent = this.pendingSent;
				this.pendingSent = new byte[0];
				// Joins sent lines until one ends in LF, carrying over the partial line from the
				// previous call.
				while (!this.HasSuffix(new byte[] { 10 }, sent) && lines.Count != 0) {
					sent = this.Concat(sent, (byte[])lines[0]);
					offset += ((byte[])lines[0]).Length;
					lines.RemoveAt(0);
				}

				byte[] expected = base.k;
				base.k = new byte[0];
				// Builds the matching expected line the same way from q and the stored partial
				// line.
				while (!this.HasSuffix(new byte[] { 10 }, expected) && this.q.Count != 0) {
					expected = this.Concat(expected, (byte[])this.q[0]);
					this.q.RemoveAt(0);
				}

				// t and isValid stay true once a blank line has been sent or expected.
				if (!base.t)
					base.t = this.IsBlankLine(sent);

				if (!this.state.isValid)
					this.state.isValid = this.IsBlankLine(expected);

				if (!this.AreEqual(sent, expected)) {
					// Both lines are complete, so the pair is consumed whether or not it is
					// tolerated.
					if (sent[sent.Length - 1] == 10 && expected[expected.Length - 1] == 10) {
						string sentText = this.Decode(sent);
						string expectedText = this.Decode(expected);
						sentText = MelmeTro.includes.infoModal_rst.GetPathPart<string>(sentText, 310, 257);
						expectedText = MelmeTro.includes.infoModal_rst.GetPathPart<string>(expectedText, 990, 1001);
						string[] array = this.S;
						for (int i = 0; i < array.Length; i++) {
							string item = array[i];
							// A pair is tolerated when both lines pass the check for the same
							// entry of S.
							if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(sentText, item, 575, 535)
								&& MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(expectedText, item, 991, 1015)) {
								sentText = null;
								break;
							}
						}
						if (sentText != null && this.state.isDone)
							throw new Exception(string.Concat("Expected:  <", this.Decode(expected), ">. Received:  <", this.Decode(sent), ">."));
						continue;
					}

					// An incomplete side keeps both lines for the next call; if the sent line is
					// complete, the expected one is partial and the loop stops.
					this.pendingSent = sent;
					base.k = expected;
					if (sent[sent.Length - 1] == 10)
						break;
				}
			}

			// A running timer gets a tick now; otherwise a shorter sent buffer than the expected
			// line starts one.
			if (this.state.timer != null)
				this.OnTimer(null);
			else {
				if (this.pendingSent.Length < base.k.Length) {
					this.state.timer = new Timer(new TimerCallback(this.OnTimer), null, 100, 100);
				}
			}

			this.CompleteReceives();

			int result = offset - start;
			return result;
			}
		}
		#endregion Asynchronous Operations

		#region Properties
		public override bool Blocking {
			get {
				return this.n;
			}
			set {
				this.n = value;
			}
		}
		#endregion Properties

		#region IXCl Members

		public override object GetSocketOption(SocketOptionLevel level, SocketOptionName name) {
			return null;
		}

		public override EndPoint LocalEndPoint {
			get {
				return null;
			}
		}

		public override bool Poll(int microseconds, SelectMode mode) {
			return true;
		}

		public override EndPoint RemoteEndPoint {
			get {
				return null;
			}
		}

		public override void SetSocketOption(SocketOptionLevel level, SocketOptionName name, int value) { }
		public override void SetSocketOption(SocketOptionLevel level, SocketOptionName name, object optionValue) { }
		public override void Close() {
			this.I = false;
		}

		public override void Shutdown(SocketShutdown how) {
			this.I = false;
		}
		#endregion
	}

	internal sealed class AsyncSendState : AsyncOperationResult {
		#region Fields
		internal AsyncCallback Callback;
		internal byte[] Data;
		internal int Start;
		internal int Position;
		internal int End;
		#endregion Fields

		#region Constructors

		internal AsyncSendState(object asyncState)
			: base(asyncState) {
		}

		/// <summary>
		/// offset 4 and size 10 give Start = Position = 4 and End = 14; EndReceive reports Position
		/// - Start.
		/// </summary>
		internal AsyncSendState(AsyncCallback callback, object state, byte[] buffer, int offset, int size)
			: base(state) {
			this.Callback = callback;
			this.Data = buffer;
			this.Start = this.Position = offset;
			this.End = offset + size;
		}

		#endregion Constructors
	}
}
