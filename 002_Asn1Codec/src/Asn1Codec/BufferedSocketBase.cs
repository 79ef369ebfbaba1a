/*
 * Keeps received bytes in a ring buffer, cuts them into messages for a ScriptSession host, and
 * routes outgoing bytes and connection state. Bytes come in through AppendToBuffer, ReadBuffer or
 * FlushStaged. Each of these advances dataEnd and then runs ProcessIncoming. That loop frames
 * messages starting at dataStart, first by line ending, then by the PendingBytes delimiter, then
 * by fixed width. It passes each message to SetBytesFlag and moves dataStart past it. Sends go
 * through SendInternal, either to an attached IStreamReader or to SendOverride. The connecting,
 * reset, seek and send hooks throw NotSupportedException unless a subclass overrides them.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using MelmeTro;
namespace Asn1Codec
{
    abstract class BufferedSocketBase : SessionBase, IBufferStream {
		public const int CodeOpen = 100;
		public const int CodeConnecting = 101;
		public const int CodeClosed = 102;
		public const int CodeConnected = 104;
		public const int CodeListening = 106;
		/// <summary>
		/// CodeConnected, WouldBlockCode, ConnectingErrorCode, NotConnectedCode and
		/// RemoteDroppedCode are the codes of the OpmlException instances thrown below.
		/// </summary>
		public const int WouldBlockCode = 135;
		public const int EventSendCode = 5001;
		public const int EventRecvCode = 5002;
		public const int ConnectingErrorCode = 1105;
		public const int NotConnectedCode = 1117;
		public const int InvalidStateCode = 1119;
		public const int RemoteDroppedCode = 1120;
		public const int MaxRetries = 15;
		/// <summary>
		/// GetTransferRate starts a new byte-count window once more than this many ticks have
		/// passed since the last window began.
		/// </summary>
		public const long SampleWindowMs = 60000L;
		
		protected const int ModeNone3 = 0;
		protected const int ModeBlocking = 1;
		
		/// <summary>
		/// When Reset sees StateReading it calls Seek, and SetFlagPair's connect wait ends on it.
		/// When Reset sees StateWriting it discards unframed bytes and finishes tearing the
		/// connection down.
		/// </summary>
		protected const int StateIdle = 0;
		protected const int StateReading = 1;
		protected const int StateWriting = 2;

		// network connections
		protected ScriptSession host;
		/// <summary>
		/// A null activeSocket means not connected. ProcessIncoming stops looping as soon as this
		/// reference changes.
		/// </summary>
		protected Socket activeSocket, pendingSocket;
		/// <summary>
		/// When true, one send with blocking off may pass SendInternal. It is cleared after every
		/// accepted send.
		/// </summary>
		protected bool sendBlocked;
		protected bool blockingMode;
		protected int pendingCount;
		
		protected bool readEnabled;
		protected byte[] buffer;
		/// <summary>
		/// The ring holds unconsumed data from dataStart up to, but not including, dataEnd. scanPos
		/// is how far framing has searched, and dataStart == dataEnd means empty.
		/// </summary>
		protected int dataStart;
		protected int scanPos;
		protected int dataEnd, state;
		protected bool hasWritten;
		protected bool isClosing;
		protected Thread worker;
		protected OpmlException lastError;
		protected bool abortRequested;
		protected bool needsReconnect;
		protected bool flushing;
		
		protected bool keepAlive;
		/// <summary>
		/// 0 means SetFlagPair waits for StateReading and errors go to host.PendingError; 1 means
		/// no wait.
		/// </summary>
		private int connectMode;
		
		private bool flagB;
		private bool flagG;
		private bool flagE;
		protected long bytesSinceSample;
		
		protected long lastSampleTicks;
        private bool flagO;
		protected bool useStaging;
		protected bool isCancelled;
		protected IStreamReader activeHandler;
		protected byte[] stagingBuffer;
		/// <summary>
		/// readCount holds the last line terminator (-1 when none), startOffset the rate limit,
		/// endOffset the window start, and isBuffered guards ProcessIncoming against reentry.
		/// </summary>
		private FileReader.ReaderState readerState;
		            internal int bookmark;
		public BufferedSocketBase(ScriptSession ac, Socket ad, object af) : base(af)
		{
			host = null;
			activeSocket = null;
			pendingSocket = null;
			sendBlocked = false;
			blockingMode = true;
			pendingCount = 0;
			readEnabled = true;
			buffer = null;
			dataStart = 0;
			scanPos = 0;
			dataEnd = 0;
			state = StateIdle;
			hasWritten = false;
			isClosing = false;
			worker = null;
			lastError = null;
			abortRequested = false;
			needsReconnect = false;
			flushing = false;
			keepAlive = true;
			flagB = false;
			readerState.endReached = false;
			flagG = false;
			// The default fixed frame width, used when no delimiter matches within it.
			WaitCount = 2048;
			PendingCount = 0;
			readerState.readCount = -1;
			this.bytesSinceSample = 0;
			readerState.startOffset = 0;
			readerState.endOffset = 0;
			lastSampleTicks = 0;
			readerState.isBuffered = false;
			base.PendingBytes = SessionBase.EmptyBytes;
			readerState.isValid = false;
			flagO = false;
			useStaging = false;
			isCancelled = false;
			activeHandler = null;
			stagingBuffer = null;
			host = ac;
			pendingSocket = ad;
			// One slot always stays free so a full ring differs from an empty one, leaving 65536
			// usable bytes.
			buffer = new byte [65537];
		}
		
		/// <summary>
		/// Drops the current connection through SetFlagPair(false, false) before storing the new
		/// socket as pending.
		/// </summary>
		public void SetObject(object ac)
		{
			SetFlagPair(false, false);
			activeSocket = null;
			pendingSocket = (Socket)ac;
		}
		
		public void SetSocket(object ac)
		{
			activeSocket = (Socket)ac;
		}
		
		public object GetObject()
		{
			return activeSocket;
		}
		
		public bool IsRunningOnMono()
		{
			// Returns true whenever there is no active socket.
			return (activeSocket == null ? true : false);
		}
		
		public bool IsWindowsPlatform()
		{
			object ac;
			ItemForwarder.EnterLock<object>(ac = SyncRoot, 'ǽ', 405);
			try
			{
				return readEnabled;
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ac, 505, 497);
			}
		}
		
		public void SetFlagR(bool ac)
		{
			object ad;
			ItemForwarder.EnterLock<object>(ad = SyncRoot, '̎', 870);
			try
			{
				readEnabled = ac;
				// Enabling reads re-runs framing so bytes buffered while disabled are delivered.
				if (ac == true)
					Reset();
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ad, 676, 684);
			}
		}
		
		public bool HasFlagB()
		{
			return flagB;
		}
		
		public void SetFlagA(bool ac)
		{
			flagB = ac;
		}
		
		public bool HasFlagH()
		{
			return readerState.endReached;
		}
		
		public void SetFlagH(bool ac)
		{
			readerState.endReached = (ac);
		}

		public bool HasFlagG()
		{
			return flagG;
		}
		
		public void SetFlagG(bool ac)
		{
			object ad;
			ItemForwarder.EnterLock<object>(ad = SyncRoot, 'ǃ', 427);
			try
			{
				flagG = ac;
				// Setters of framing rules re-run framing under the new rule when reading is
				// enabled.
				if (readEnabled == true)
					Reset();
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ad, 511, 503);
			}
		}
		
		public byte[] GetData()
		{
			object ac;
			ItemForwarder.EnterLock<object>(ac = SyncRoot, 'ȓ', 635);
			try
			{
				return base.PendingBytes;
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ac, 622, 614);
			}
		}
		
		public void SetData(byte[] ac)
		{
			object ad;
			ItemForwarder.EnterLock<object>(ad = SyncRoot, 'φ', 942);
			try
			{
				base.PendingBytes = ac;
				if (readEnabled == true)
					Reset();
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ad, 39, 47);
			}
		}
		
		public int GetWidth()
		{
			object ac;
			ItemForwarder.EnterLock<object>(ac = SyncRoot, '΅', 1005);
			try
			{
				return WaitCount;
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ac, 73, 65);
			}
		}
		
		public void SetWidth(int ac)
		{
			object ad;
			ItemForwarder.EnterLock<object>(ad = SyncRoot, 'ʡ', 713);
			try
			{
				// The width is clamped below the ring size, for example 70000 becomes 65536, so a
				// full frame can fit.
				if (ac >= buffer.Length)
					ac = buffer.Length - 1;
				WaitCount = ac;
				if (readEnabled == true)
					Reset();
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ad, 480, 488);
			}
		}
		
		public int GetSize()
		{
			object ac;
			ItemForwarder.EnterLock<object>(ac = SyncRoot, '˗', 703);
			try
			{
				return PendingCount;
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ac, 160, 168);
			}
		}
		
		public void SetSize(int ac)
		{
			object ad;
			ItemForwarder.EnterLock<object>(ad = SyncRoot, '̪', 834);
			try
			{
				PendingCount = ac;
				if (readEnabled == true)
					Reset();
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ad, 726, 734);
			}
		}
		
		public bool HasFlagM()
		{
			return abortRequested;
		}

		public void SetFlagM(bool ac)
		{
			// Setting the abort flag always clears needsReconnect. ProcessIncoming disconnects
			// only when both flags are set.
			needsReconnect = false;
			abortRequested = ac;
		}
		
		public bool HasFlagN()
		{
			return flushing;
		}
		
		public void SetFlagN(bool ac)
		{
			flushing = ac;
		}
		
		public int GetPosition()
		{
			return pendingCount;
		}
		
		public bool HasFlagE()
		{
            return flagE;
		}
		
		public void SetFlagE(bool ac)
		{
            flagE = ac;
		}
		
		public long GetLong()
		{
			return readerState.startOffset;
		}
		
		public void SetLong(long ac)
		{
			readerState.startOffset = (ac);
		}
		
		public bool HasFlagD()
		{
			return keepAlive;
		}
		
		public void SetFlagD(bool ac)
		{
			keepAlive = ac;
		}
		
		/// <summary>
		/// Assigns the delimiter, width and read flag directly, without the Reset the individual
		/// setters perform.
		/// </summary>
		public void LoadBuffer(byte[] ac, int ad, bool af)
		{
			base.PendingBytes = ac;
			WaitCount = ad;
			readEnabled = af;
		}
		
		/// <summary>
		/// Copies at most the contiguous free space at dataEnd and returns how many bytes were
		/// accepted. For example, with 10 free and 25 offered it returns 10, and the caller must
		/// resubmit the rest.
		/// </summary>
		public int AppendToBuffer(byte[] ac, int ad, int af)
		{
			int ai;
			int aj;
			aj = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(af, GetError(), 568, 'Ȅ');
			ArrayCopier.s<System.Array, System.Array>(ac, ad, buffer, dataEnd, aj, 'Ź', 373);
			host.SendBytesRange(1, ac, ad, aj);
			ai = (WrapIndex(dataEnd, aj));
			dataEnd = ai;
			// Processing with false runs framing even when the state is idle, unlike Reset.
			IsSecurityBypassed();
			return aj;
		}
		
		public void IsSecurityBypassed()
		{
			this.ProcessIncoming(false);
		}
		
		public void Reset()
		{
			this.ProcessIncoming(true);
		}
		
		public void Connect(bool ac)
		{
			object ad;
			ItemForwarder.EnterLock<object>(ad = SyncRoot, 'ǚ', 434);
			try
			{
				// Refuses to connect over an existing socket, reporting connected or
				// still-connecting depending on IsSocketReady.
				if (ac == true && activeSocket != null)
				{
					if (MelmeTro.AppOps.WebEnd.IsSocketReady<Socket>(activeSocket, 214, 'î') == true)
						throw new OpmlException(CodeConnected, "Already connected. If you want to reconnect, close the current connection first.");
					else
						throw new OpmlException(ConnectingErrorCode, "Already connecting. If you want to reconnect, close the current connection first.");
				}
				else
					SetFlagPair(ac, (host.TimeoutValue == 0 ? false : true));
			}
			finally
			{
				Monitor.Exit(ad);
			}
		}
		
		public void SetFlagPair(bool ac, bool ad)
		{
			object af;
			bool aj;
			
			if (ac == true)
			{
				// A true wait flag selects mode 0, which blocks below until the subclass reaches
				// StateReading.
				connectMode = (ad == true ? 0 : 1);
				sendBlocked = (false);
				try
				{
					OnConnecting();
					if (connectMode == 0)
					{
						while (!IsReadingState())
						{
							// Losing the socket during the wait aborts the connect with
							// RemoteDroppedCode.
							if (activeSocket == null)
								throw new OpmlException(RemoteDroppedCode, "Connection dropped by remote host.");
							host.WaitUntilDeadline();
						}
					}
				}
				catch (OpmlException ai)
				{
					af = ai;

					// This is computed before ResetStaging, because the handler teardown must not
					// change whether pending data in a closing state is reported through
					// SetTarget.
					aj = state == StateWriting && this.ThrowPendingErrors();
					ResetStaging();
					if (aj != false)
						SetTarget(lastError);
					throw (OpmlException)(af);
				}
			}
			else
			{
				// Disconnecting does nothing when no socket is active.
				if (activeSocket != null)
				{
					ResetStaging();
					SetTarget(lastError);
				}
			}
		}
		
		public void SetBytes(byte[] ac)
		{
			WriteDataRange(ac, 0, ac.Length);
		}
		
		public void WriteDataRange(byte[] ac, int ad, int af)
		{
			object ai;
			ItemForwarder.EnterLock<object>(ai = SyncRoot, 'đ', 377);
			try
			{
				if (activeSocket == null)
					throw new OpmlException(NotConnectedCode, "Action impossible while not connected.");
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ai, 866, 874);
			}
			// The connection check is held under SyncRoot only for the test. The send itself runs
			// in SendInternal's own locked section.
			SendInternal(ac, ad, af, 1, blockingMode);
		}
		
		public void WriteDataBlock(byte[] ac, int ad, int af, int aj)
		{
			SendInternal(ac, ad, af, aj, true);
		}
		
		/// <summary>
		/// Sends proceed when the caller asks for blocking or sendBlocked grants a pass. Otherwise
		/// OnWouldBlock runs and WouldBlockCode is thrown. The host sees outgoing bytes with tag 0
		/// and incoming with tag 1.
		/// </summary>
		public void SendInternal(byte[] ac, int ad, int af, int aj, bool an)
		{
			object ai;
			ItemForwarder.EnterLock<object>(ai = SyncRoot, 'ʜ', 756);
			bool ap;
			try
			{
				if (!((ap = sendBlocked ? true : an)))
				{
					OnWouldBlock();
					throw new OpmlException(WouldBlockCode, "Operation would block.");
				}
				sendBlocked = (false);
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ai, 416, 424);
			}
			host.SendBytesRange(0, ac, ad, af);
			// An attached stream reader takes outgoing data instead of the subclass send.
			if (activeHandler != null)
				activeHandler.ReadBlockAt(ac, ad, af, aj);
			else
				SendOverride(ac, ad, af, aj, an);
		}
		
		/// <summary>
		/// Copies ad bytes starting at dataStart. When the data wraps past the array end, it copies
		/// the tail segment first, then the rest from index 0.
		/// </summary>
		protected void CopyFromBuffer(byte[] ac, int ad)
		{
			int ai;
			if (dataEnd > dataStart)
				ArrayCopier.s<System.Array, System.Array>(buffer, dataStart, ac, 0, ad, 'Ƈ', 395);
			else
			{
				if (dataStart + ad > buffer.Length)
				{
					ArrayCopier.s<System.Array, System.Array>(buffer, dataStart, ac, 0, buffer.Length - dataStart, 'Ú', 214);
					ai = ad - (buffer.Length - dataStart);
					System.Array.Copy((System.Array)buffer, 0, (System.Array)ac, buffer.Length - dataStart, ai);
				}
				else
					ArrayCopier.s<System.Array, System.Array>(buffer, dataStart, ac, 0, ad, 'ʊ', 646);
			}
		}
		
		/// <summary>
		/// Returns the bytes before the first match of ac, sets ad and moves scanPos past the
		/// delimiter. Returns a width-limited chunk without setting ad if the width is reached
		/// first. Returns null otherwise.
		/// </summary>
		protected byte[] FindPattern(byte[] ac, ref bool ad)
		{
			int af;
			int aj = 0;
			int an = ac.Length;
			byte[] ap = null;
			int ao = GetWidth();
			int at, av, aw;
			if (GetSize() > 0)
				ao = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(GetSize(), ao, 544, 'Ȝ');

			// Each pass needs at least ac.Length buffered bytes from the candidate position, and
			// the first pass tests scanPos itself.
			while ((af = this.IndexWithin(scanPos, aj, an)) != -1)
			{
				scanPos = af;

				// When the distance from dataStart reaches the width limit, a fixed-size chunk is
				// returned instead of continuing the search.
				if (ao > 0 && this.WrapIndex(scanPos, -dataStart) == ao)
				{ 
					ap = new byte [ao];
					CopyFromBuffer(ap, ao);
					break;
				}
				
				at = scanPos;
				av = 0;
				while (av < an && buffer[at] == ac[av])
				{
					at = WrapIndex(at, 1);
					av++;
				}

				if (av == an)
				{   
					// For example, with dataStart 0, "AB\r\n" and delimiter "\r\n", the match ends
					// at index 4, so the message length is 4 - 2 = 2 ("AB").
					aw = this.WrapIndex(at, -dataStart) - an;
					ap = new byte [aw];
					// get the message MINUS the terminating string
					CopyFromBuffer(ap, aw);
					scanPos = at;
					ad = true;
					break;
				}
				aj = 1;
			}
			return ap;
		}
		
		/// <summary>
		/// Returns ac+ad wrapped, or -1 when fewer than af bytes lie between that position and
		/// dataEnd. With af 0 it always succeeds.
		/// </summary>
		protected int IndexWithin(int ac, int ad, int af)
		{
			int ag = this.WrapIndex(ac, ad);
			return (this.WrapIndex(dataEnd, -ag) >= af) ? ag : -1;
		}
		
		/// <summary>
		/// A single wrap is enough because callers move by at most one ring length.
		/// </summary>
		protected int WrapIndex(int ac, int ad)
		{
			int ag = ac + ad;
			if (!(ag >= 0))
				ag = (ag + buffer.Length);
			else if (!(ag < buffer.Length))
				ag = (ag - buffer.Length);
			return ag;
		}
		
		/// <summary>
		/// Line framing finds the next LF or CR, returns the bytes before it, moves scanPos past it
		/// and records which terminator ended the line.
		/// </summary>
		protected byte[] GetSyncRoot()
		{
			int ac, aj, al;
			int ad = 0;
			byte[] af = null;

			while ((ac = this.IndexWithin(scanPos, ad, 1)) != -1)
			{
				scanPos = ac;

				aj = buffer[scanPos];
				if (((aj == 10) || (aj == 13)))
				{
					scanPos = WrapIndex(scanPos, 1);
					// For "hi\r" starting at 0, scanPos becomes 3 and the length is 3 - 1 = 2.
					al = WrapIndex(scanPos, -dataStart) - 1;
					af = new byte[al];
					CopyFromBuffer(af, al);
	                // ProcessIncoming uses this to drop an LF that directly follows a CR.
	                this.readerState.readCount = (aj);
					break;
				}
				ad = 1;
			}
			return af;
		}
		
		/// <summary>
		/// Returns exactly the width limit once that many bytes are buffered. Without a delimiter,
		/// it returns everything buffered. Otherwise it returns null so the loop waits for more
		/// data.
		/// </summary>
		protected byte[] GetTimeout2()
		{
			byte[] ac;
			int ad = GetWidth(), af;
			byte[] ak;
			if (GetSize() > 0)
				ad = (MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(GetSize(), ad, 672, 'ʜ'));
			if (ad > 0 && WrapIndex(dataEnd, -dataStart) >= ad)
			{
				ac = new byte [ad];
				CopyFromBuffer(ac, ad);
				scanPos = (WrapIndex(dataStart, ad));
				ak = ac;
			}
			else
			{
				if (base.PendingBytes.Length == 0)
				{
					af = this.WrapIndex(dataEnd, -dataStart);
					ac = new byte[af];
					CopyFromBuffer(ac, af);
					scanPos = (dataEnd);
					ak = ac;
				}
				else
					ak = null;
			}
			return ak;
		}
		
		/// <summary>
		/// Returns contiguous free space from dataEnd. For example, with a length of 65537, start 0
		/// and end 0 it gives 65536; with start 100 and end 50 it gives 49.
		/// </summary>
		protected int GetError()
		{
			int ag;
			if (!(dataEnd < dataStart))
			{
				ag = (buffer.Length - dataEnd);
				if (dataStart == 0)
					ag--;
			}
			else
				ag = (dataStart - dataEnd - 1);
			return ag;
		}
		
		/// <summary>
		/// True when the ring holds any unconsumed bytes.
		/// </summary>
		protected bool ThrowPendingErrors()
		{
			return !(dataStart == dataEnd);
		}

		protected bool IsReadingState()
		{
			object ac;
			ItemForwarder.EnterLock<object>(ac = SyncRoot, 'X', 48);
			try
			{
				return state == StateReading;
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ac, 793, 785);
			}
		}
		
		/// <summary>
		/// Detaches any stream reader, rewinding it only while neither idle nor closing. It always
		/// calls OnReset, which a subclass must override.
		/// </summary>
		protected void ResetStaging()
		{
			object ac;
			ItemForwarder.EnterLock<object>(ac = SyncRoot, 'ŧ', 271);
			try
			{
				if (activeHandler != null)
				{
					if (state != StateIdle && state != StateWriting)
						activeHandler.Rewind();
					activeHandler = null;
					stagingBuffer = null;
					isCancelled = (useStaging = false);
				}
				OnReset();
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ac, 868, 876);
			}
		}
		
		/// <summary>
		/// Clears the host deadline and stream, and calls Truncate only while a socket is active.
		/// </summary>
		protected void Shutdown()
		{
			if (connectMode == 0)
				SocketHelper.J(SyncRoot);
			host.RefreshDeadline(0);
			this.SetStream(null);
			if (activeSocket != null)
				Truncate();
		}
		
		protected void Fail(OpmlException ac)
		{
			if (connectMode == 0)
			{	
				// Only the first error is kept in the host.
				if (host.PendingError == null)
					host.PendingError = (ac);
			}
			this.SetStream(ac);
			SocketHelper.J(SyncRoot);
		}
		
		/// <summary>
		/// Waits while the measured rate exceeds the limit in readerState.startOffset. A rate of -1
		/// means no limit is set.
		/// </summary>
		protected void WaitForFlush()
		{
			long ac = GetTransferRate();
			if (ac >= 0)
			{
				while (ac > readerState.startOffset)
				{
					host.WaitUntilDeadline();
					ac = GetTransferRate();
				}
			}
		}
		
		/// <summary>
		/// Handles ac newly received bytes. A positive count is passed to a stream reader or
		/// appended to the ring. Zero or less moves a non-idle state to StateWriting. Framing then
		/// re-runs.
		/// </summary>
		protected void FlushStaged(int ac)
		{
			try
			{
				if (ac > 0)
				{
					if (activeHandler != null)
					{
						// Before anything was written to the ring, the reader consumes bytes
						// straight from it. After that, it uses the staging buffer, and the ring
						// is not advanced.
						if (useStaging == true)
						{
							activeHandler.ReadBlock(buffer, dataStart, ac);
							useStaging = (false);
						}
						else
							activeHandler.ReadBlock(stagingBuffer, 0, ac);
						ac = 0;
					}
					// A cancelled reader's staged bytes are moved into the ring so they are still
					// framed.
					if (isCancelled == true)
					{
						if (stagingBuffer != null)
							ArrayCopier.s<System.Array, System.Array>(stagingBuffer, 0, buffer, dataEnd, ac, 'ă', 271);
						else
							ac = 0;
						isCancelled = (false);
						activeHandler = (null);
						stagingBuffer = (null);
					}
					// The host is notified only of bytes that stay in the ring.
					if (activeHandler == null)
						host.SendBytesRange(1, buffer, dataEnd, ac);
					dataEnd = (this.WrapIndex(dataEnd, ac));
					hasWritten = true;
				}
				else
				{
					if (!(state == StateIdle))
						state = StateWriting;
				}
				Reset();
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Frames and delivers messages until none remain or the socket changes. With true (Reset)
		/// it runs only when the state is not idle.
		/// </summary>
		private void ProcessIncoming(bool ac)
		{
			Socket ad;
			byte[] af;
			bool aj;
			if (!ac || state != StateIdle)
			{
				// A nested call, or one from a thread other than the host worker, defers to
				// SocketHelper.J instead of framing here.
				if (readerState.isBuffered || (host.WorkerThread != null && (object)EncodingPacketBuffer.GetCurrentThread(892, 807) != (object)host.WorkerThread))
					SocketHelper.J(SyncRoot);
				else
				{
					readerState.isBuffered = true;
					try
					{
						ad = activeSocket;
						while (ad == activeSocket)
						{
							// A pending CR-then-LF skip is resolved only once a byte is available.
							// When the ring is empty, readCount is kept for the next call.
							if (readerState.readCount != -1)
							{
								if (!this.ThrowPendingErrors())
									break;
								if (readerState.readCount == 13 && buffer[scanPos] == 10)
									scanPos = dataStart = this.IndexWithin(scanPos, 1, 0);
								readerState.readCount = -1;
							}
							if (!readEnabled)
								break;
							if (this.ThrowPendingErrors())
							{
								// Each framed message is consumed by moving dataStart to scanPos,
								// and the loop continues until no rule yields a message.
								if (HasFlagG())
								{
									af = GetSyncRoot();
									if (af != null)
									{
										dataStart = (scanPos);
										host.RefreshDeadline(af.Length);
										SetBytesFlag(af, true);
										continue;
									}
								}
								if (base.PendingBytes.Length != 0)
								{
									aj = false;
									af = FindPattern(base.PendingBytes, ref aj);
									if (af != null)
									{
										dataStart = (scanPos);
										host.RefreshDeadline(af.Length);
										SetBytesFlag(af, (aj));
										continue;
									}
								}
								af = this.GetTimeout2();
								if (af != null)
								{
									dataStart = (scanPos);
									host.RefreshDeadline(af.Length);
									SetBytesFlag(af, false);
									continue;
								}
							}
							// While closing, leftover bytes that fit no frame are discarded.
							if (ac == true && state == StateWriting)
								dataStart = scanPos = dataEnd;
							break;
						}
					}
					finally
					{
						readerState.isBuffered = false;
						// A requested abort with reconnect pending disconnects only after the ring
						// has drained.
						if (abortRequested && needsReconnect && !this.ThrowPendingErrors())
						{
							needsReconnect = (false);
							SetFlagPair(false, false);
						}
					}
					if (ac && state == StateWriting && !this.ThrowPendingErrors())
					{
						ResetStaging();
						SetTarget(lastError);
						lastError = (null);
					}
					// Reaching StateReading during a reset hands over to the subclass Seek.
					if (ac && state == StateReading)
						Seek();
				}
			}
		}

		/// <summary>
		/// Returns bytesSinceSample divided by the elapsed window scaled by 1000, -1 when no limit
		/// is set, or 0 when no time has elapsed. For example, 5000 bytes over 2000 ticks gives
		/// 2500.
		/// </summary>
		private long GetTransferRate()
		{
			long ac, ad;
			object af;
			ItemForwarder.EnterLock<object>(af = SyncRoot, 'ȗ', 639);
			try
			{
				ad = ArrayCopier2.x();
				// An expired window restarts the count from zero.
				if (ad - lastSampleTicks > SampleWindowMs)
				{
					readerState.endOffset = lastSampleTicks = ad;
					this.bytesSinceSample = (0);
				}
				if (!(readerState.startOffset > 0))
					return -1;
				if (!(ad - readerState.endOffset > 0))
					return 0;
				if (this.bytesSinceSample < 0)
					this.bytesSinceSample = (0);
				ac = (long)(this.bytesSinceSample / ((ad - readerState.endOffset) / 1000D)); 
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(af, 608, 616);
			}
			return ac;
		}
		
		/// <summary>
		/// These hooks throw unless overridden, and the rest of the class calls OnConnecting,
		/// OnReset, Seek and SendOverride.
		/// </summary>
		protected virtual bool ReadPacket()
		{
			throw new System.NotSupportedException();
		}
		protected virtual void OnConnecting()
		{
			throw new System.NotSupportedException();
		}
		protected virtual void OnReset()
		{
			throw new System.NotSupportedException();
		}
		public virtual void Seek()
		{
			throw new System.NotSupportedException();
		}
		public virtual void SendOverride(byte[] ac, int ad, int af, int aj, bool an)
		{
			throw new System.NotSupportedException();
		}
		public virtual void SetStream(OpmlException ac)
		{
			
		}
		
		public virtual void SetTarget(OpmlException ac)
		{
			
		}
		
		public virtual void SetBytesFlag(byte[] ac, bool ad)
		{
			
		}
		
		public virtual void SetOutput(OpmlException ac)
		{
			
		}
		
		public virtual void Truncate()
		{
			
		}
		
		public virtual void OnWouldBlock()
		{
			
		}
		
		public virtual void SetIndexedBytes(int ac, byte[] ad)
		{
			
		}

		/// <summary>
		/// Works like AppendToBuffer, but framing runs through Reset, so nothing is framed while
		/// the state is idle.
		/// </summary>
		public int ReadBuffer(byte[] ac, int ad, int af)
		{
			int ai, aj;
			aj = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(af, GetError(), 87, 'k');
			ArrayCopier.s<System.Array, System.Array>(ac, ad, buffer, dataEnd, aj, 'ƨ', 420);
			host.SendBytesRange(1, ac, ad, aj);
			ai = (WrapIndex(dataEnd, aj));
			dataEnd = ai;
			Reset();
			return aj;
		}

		/// <summary>
		/// Records an index that SetBuffer later passes to SetIndexedBytes and GetPosition returns.
		/// </summary>
		public void WriteBuffer(byte[] ac, int ad, int af, int aj, int an)
		{
			SendOverride(ac, ad, af, aj, true);
			pendingCount = an;
		}
		
		public void SetBuffer(byte[] ac)
		{
			SetIndexedBytes(pendingCount, ac);
		}
		
		public void SetSink(OpmlException ac)
		{
			
		}
		public void Flush()
		{
			
		}
		/// <summary>
		/// Detaches the reader and marks it cancelled so FlushStaged moves staged bytes into the
		/// ring.
		/// </summary>
		public void SetFinal(bool ac)
		{
			object ad;
			ItemForwarder.EnterLock<object>(ad = SyncRoot, 'ͷ', 799);
			try
			{
				isCancelled = true;
				useStaging = false;
				activeHandler = null;
				SocketHelper.J(SyncRoot);
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ad, 855, 863);
			}
			// This runs outside the locked section.
			if (ac && readerState.isValid)
				state = StateWriting;
		}
		
		public void Close()
		{
			host.WaitUntilDeadline();
		}
		
		public IStreamReader GetReader()
		{
			return activeHandler;
		}
		
		public void SetFlagP(bool ac)
		{
			readerState.isValid = ac;
		}
		
		public bool HasFlagP()
		{
			return readerState.isValid;
		}
		
		public void SetFlagO(bool ac)
		{
			flagO = ac;
		}
		
		public bool HasFlagO()
		{
			return flagO;
		}

		/// <summary>
		/// Attaches a reader with a 20480-byte staging buffer and registers this object with it. If
		/// the ring has already been written to, it clears the reentrancy guard and calls Seek at
		/// once.
		/// </summary>
		public void SetReader(IStreamReader ac)
		{
			CachedResultTable.ConfigureSocket<Socket>(activeSocket, true, 806, '͕');
			stagingBuffer = new byte[20480];
			useStaging = !hasWritten;
			isCancelled = false;
			activeHandler = (ac);
			activeHandler.SetBufferStream(this);
			if (hasWritten)
			{
				readerState.isBuffered = false;
				Seek();
			}
		}
		
		/// <summary>
		/// With flagO the reader rewinds itself; otherwise it is detached and its staged bytes are
		/// kept. Either way, the call waits until no reader remains, then restores the socket's
		/// blocking mode.
		/// </summary>
		public void Rewind()
		{
			object ac;
			ItemForwarder.EnterLock<object>(ac = SyncRoot, 'ü', 148);
			try
			{
				if (activeHandler != null)
				{
					if (flagO)
						activeHandler.Rewind();
					else
					{
						activeHandler = null;
						isCancelled = (true);
						useStaging = false;
					}
				}
				while (activeHandler != null)
					host.WaitUntilDeadline();
			}
			finally
			{
				MelmeTro.ApiOps.Delete.ExitMonitor<object>(ac, 487, 495);
			}
			if (activeSocket != null)
				activeSocket.Blocking = (blockingMode);
		}
		
		public bool HasFlagQ()
		{
			return hasWritten;
		}
		
		public void SetFlagQ(bool ac)
		{
			hasWritten = ac;
		}
    }
}
