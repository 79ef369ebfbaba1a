/*
 * Keeps a circular receive buffer for one socket connection and splits incoming bytes into chunks
 * for OnData. Received bytes enter at writePos through WriteBytes, WriteAndFlush or CompleteWrite,
 * and ProcessInput cuts them out from lineStart as CR/LF lines, as delimiter-terminated blocks, or
 * as whatever is buffered up to a size limit. Setters that change how input is split take syncRoot
 * and, while reading, run the split again at once. Connect and ConnectInternal start or tear down
 * a connection through virtual hooks; in blocking mode the caller waits on the host until phase
 * reaches 1. Outgoing data goes to an attached sink element if there is one, otherwise to OnSend,
 * and a sink can also take incoming bytes in place of the ring.
 */
using ScriptSession = Asn1Codec.ExpectSession;
namespace Ciphers {
    internal abstract partial class BufferedSocketBase : CryptoProviderBase, IConnection {
        /// <summary>
        /// Result codes. The numbers thrown as literals by Connect (104, 1105), ConnectInternal
        /// (1120), SendChunk (1117) and SendInternal (135) equal the matching constants here.
        /// </summary>
        public const int CodeOpen = 100;
        public const int CodeClose = 101;
        public const int CodeReset = 102;
        public const int CodeAlreadyConnected = 104;
        public const int CodeSend = 106;
        public const int CodeWouldBlock = 135;
        public const int CodeTimeout = 5001;
        public const int CodeTimeoutExtended = 5002;
        public const int CodeAlreadyConnecting = 1105;
        public const int CodeNotConnected = 1117;
        public const int CodeDisconnected = 1119;
        public const int CodeDroppedByRemote = 1120;
        public const int RetryLimit = 15;
        /// <summary>
        /// GetCurrentRate restarts its byte count after this many milliseconds, though it uses its
        /// own 60000L literal rather than this constant.
        /// </summary>
        public const long RateWindowMs = 60000L;
        protected const int StateIdle = 0;
        protected const int StateActive = 1;
        protected const int ModeNone = 0;
        protected const int ModeLine = 1;
        protected const int ModeStream = 2;
        protected ScriptSession host;
        protected System.Net.Sockets.Socket socket;
        protected System.Net.Sockets.Socket pendingSocket;
        protected bool skipNextRead;
        protected bool blocking;
        /// <summary>
        /// Set by SendWithAction and passed to OnPacket by SendPending.
        /// </summary>
        protected int lastAction;
        protected bool reading;
        /// <summary>
        /// Ring storage. One slot is always left empty (see GetFreeSpace), so lineStart == writePos
        /// can only mean the ring is empty, never full.
        /// </summary>
        protected byte[] buffer;
        /// <summary>
        /// Start of the bytes not yet handed to OnData. Every delivered chunk moves it up to
        /// readPos.
        /// </summary>
        protected int lineStart;
        /// <summary>
        /// Scan cursor between lineStart and writePos. It keeps its place across passes so a search
        /// resumes where it stopped.
        /// </summary>
        protected int readPos;
        protected int writePos;
        /// <summary>
        /// 0 before connecting, 1 once connected (ConnectInternal polls for it), and 2 after an
        /// empty receive in CompleteWrite or a closing SetSinkAndReset. In phase 2, ProcessInput
        /// closes once the ring is drained.
        /// </summary>
        protected int phase;
        protected bool hasData;
        protected bool dataPending;
        protected System.Threading.Thread worker;
        /// <summary>
        /// Passed to OnClose. ProcessInput clears it after a close caused by the end of the stream.
        /// </summary>
        protected CodecException closeError;
        /// <summary>
        /// Together with closing, this makes ProcessInput's finally block tear the connection down
        /// once no unread bytes remain. MarkClosed clears closing, which cancels that teardown.
        /// </summary>
        protected bool wasClosed;
        protected bool closing;
        protected bool flagV;
        protected bool flagW;
        private bool readEnabled;
        /// <summary>
        /// Largest chunk handed out. Values of 0 or below turn the cap off, because every check
        /// tests limit &gt; 0.
        /// </summary>
        private int bufferLimit;
        private bool flagYValue;
        protected long rateBytes;
        protected long rateStart;
        /// <summary>
        /// Guards ProcessInput against running inside itself, for example when an OnData handler
        /// triggers another pass.
        /// </summary>
        private bool processing;
        /// <summary>
        /// An empty array means no delimiter splitting. In that case ReadAvailable gives out every
        /// buffered byte.
        /// </summary>
        private byte[] delimiter;
        protected bool sinkActive;
        protected bool sinkClosing;
        /// <summary>
        /// While set, outgoing data goes to sink.Fill instead of OnSend, and CompleteWrite passes
        /// received bytes to sink.Append instead of keeping them in the ring.
        /// </summary>
        protected IElement sink;
        protected byte[] sinkBuffer;
        private CallState callState;
        internal int iterations;
        internal int callbackTag;
        internal System.AsyncCallback readCallback;

        public BufferedSocketBase(ScriptSession session, System.Net.Sockets.Socket pending, object lockObject) : base(lockObject) {
            callState = new CallState();
            host = null;
            socket = null;
            pendingSocket = null;
            skipNextRead = false;
            blocking = true;
            lastAction = 0;
            reading = true;
            buffer = null;
            lineStart = 0;
            readPos = 0;
            writePos = 0;
            phase = 0;
            hasData = false;
            dataPending = false;
            worker = null;
            closeError = null;
            wasClosed = false;
            closing = false;
            flagV = false;
            flagW = true;
            callState.u = false;
            callState.Y = false;
            readEnabled = false;
            bufferLimit = 2048;
            readPosition = 0;
            // writePosition holds the terminator byte of the last line ReadLine returned, or -1
            // when there is none. ProcessInput uses a stored 13 to drop a following 10, so CR LF
            // counts as one line end.
            this.writePosition = -1;
            rateBytes = 0L;
            callState.j = 0L;
            callState.t = 0L;
            rateStart = 0L;
            processing = false;
            delimiter = Asn1Codec.SessionBase.EmptyBytes;
            callState.cqz = false;
            isFinished = false;
            sinkActive = false;
            sinkClosing = false;
            sink = null;
            sinkBuffer = null;
            host = session;
            pendingSocket = pending;
            // 65537 slots, of which at most 65536 hold data, because GetFreeSpace always keeps one
            // slot open.
            buffer = new byte[65537];
        }

        public void SetSocketAndClose(object value) {
            // ConnectInternal with false only closes when a socket exists. The old connection is
            // shut down first, then the new socket is kept as pending rather than active.
            ConnectInternal(false, false);
            socket = null;
            pendingSocket = (System.Net.Sockets.Socket)value;
        }

        public void SetSocket(object value) {
            socket = (System.Net.Sockets.Socket)value;
        }

        public object GetSocket() {
            return socket;
        }

        public bool IsSocketNull() {
            return socket == null;
        }

        /// <summary>
        /// Reads the flag under syncRoot so it agrees with ProcessInput passes run from other
        /// setters.
        /// </summary>
        public bool IsReading() {
            bool result;
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, 'N', 65);
            try {
                result = reading;
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 659, 655);
            }
            return result;
        }

        public void SetReading(bool value) {
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, 'ĉ', 262);
            try {
                reading = value;
                // Turning reading back on runs a flush pass at once, so data that piled up while
                // paused reaches OnData without waiting for more input.
                if (value) {
                    FlushAndRetry();
                }
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 905, 917);
            }
        }

        public bool GetUseFlagU() {
            return callState.u;
        }

        public void SetUseFlagU(bool value) {
            callState.u = value;
        }

        public bool GetFlagY() {
            return callState.Y;
        }

        public void SetFlagY(bool value) {
            callState.Y = value;
        }

        public bool IsReadEnabled() {
            return readEnabled;
        }

        /// <summary>
        /// Turns CR/LF line splitting on or off. ProcessInput tries ReadLine first when this is
        /// set.
        /// </summary>
        public void SetReadEnabled(bool value) {
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, 'α', 958);
            try {
                readEnabled = value;
                if (reading) {
                    FlushAndRetry();
                }
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 454, 474);
            }
        }

        public byte[] GetDelimiter() {
            byte[] result;
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, 'ƪ', 421);
            try {
                result = delimiter;
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 503, 491);
            }
            return result;
        }

        /// <summary>
        /// Changing the delimiter takes effect at once: a flush pass re-splits the bytes already
        /// buffered.
        /// </summary>
        public void SetDelimiter(byte[] value) {
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, 'Ľ', Asn1Codec.SessionBase.WriteFailureCode);
            try {
                delimiter = value;
                if (reading) {
                    FlushAndRetry();
                }
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 732, 704);
            }
        }

        public int GetBufferLimit() {
            int result;
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, 'Ȫ', 549);
            try {
                result = bufferLimit;
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 679, 699);
            }
            return result;
        }

        public void SetBufferLimit(int limit) {
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, 'ɵ', 634);
            try {
                // A chunk can never be larger than the ring can hold, so the limit is capped at
                // buffer.Length - 1. For example, 70000 becomes 65536.
                if (limit >= buffer.Length) {
                    limit = buffer.Length - 1;
                }
                bufferLimit = limit;
                if (reading) {
                    FlushAndRetry();
                }
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, ErrorCode508, 480);
            }
        }

        /// <summary>
        /// readPosition is a second chunk cap. When it is positive, ReadDelimited and ReadAvailable
        /// use the smaller of it and the buffer limit.
        /// </summary>
        public int GetVF() {
            int result;
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, '̭', 802);
            try {
                result = readPosition;
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 960, 988);
            }
            return result;
        }

        public void SetVF(int value) {
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, 'Œ', 349);
            try {
                readPosition = value;
                if (reading) {
                    FlushAndRetry();
                }
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 430, 434);
            }
        }

        public bool WasClosed() {
            return wasClosed;
        }

        /// <summary>
        /// Clearing closing here means ProcessInput's deferred teardown will not run, whatever
        /// value wasClosed gets.
        /// </summary>
        public void MarkClosed(bool value) {
            closing = false;
            wasClosed = value;
        }

        public bool GetFlagV() {
            return flagV;
        }

        public void SetFlagV(bool value) {
            flagV = value;
        }

        public int GetLastAction() {
            return lastAction;
        }

        public bool GetFlagYValue() {
            return flagYValue;
        }

        public void SetFlagYValue(bool value) {
            flagYValue = value;
        }

        /// <summary>
        /// callState.j is the cap in bytes per second that IsMonoRuntime enforces. A value of zero
        /// or below turns throttling off.
        /// </summary>
        public long GetRateStart() {
            return callState.j;
        }

        public void SetRateStart(long value) {
            callState.j = value;
        }

        public bool GetFlagW() {
            return flagW;
        }

        public void SetFlagW(bool value) {
            flagW = value;
        }

        /// <summary>
        /// Sets all three input settings without the lock and without a ProcessInput pass. The new
        /// settings apply on the next pass.
        /// </summary>
        public void SetInputState(byte[] newDelimiter, int limit, bool read) {
            delimiter = newDelimiter;
            bufferLimit = limit;
            reading = read;
        }

        public int WriteBytes(byte[] data, int offset, int count) {
            // GetFreeSpace counts only the contiguous run before the array end or before
            // lineStart. A write that would wrap is therefore cut short, and the returned count
            // tells the caller how much the ring took.
            int written = SpecialFolderEntry.Minimum(count, GetFreeSpace(), 799, 776);
            SettingsParser.O<System.Array, System.Array>(data, offset, buffer, writePos, written, 'ɝ', 539);
            // The first argument to host.SendRange is 1 for received bytes and 0 for sent bytes
            // (see SendInternal).
            host.SendRange(1, data, offset, written);
            writePos = WrapIndex(writePos, written);
            this.IsWindowsPlatform();
            return written;
        }

        /// <summary>
        /// A non-flush ProcessInput pass. It runs even in phase 0 and never triggers the
        /// phase-based close or OnReadReady.
        /// </summary>
        public void IsWindowsPlatform() {
            ProcessInput(false);
        }

        /// <summary>
        /// A flush pass. It does nothing in phase 0, can close in phase 2 once drained, and calls
        /// OnReadReady in phase 1.
        /// </summary>
        public void FlushAndRetry() {
            ProcessInput(true);
        }

        public void Connect(bool connect) {
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, 'ɳ', 636);
            try {
                // An existing socket blocks a new connect. AsnPublicKeyAlgorithm.f applied to it
                // decides between code 104 and code 1105.
                if (connect && socket != null) {
                    if (AsnPublicKeyAlgorithm.f<System.Net.Sockets.Socket>(socket, 781, '̯')) {
                        throw new CodecException(104, "Already connected. If you want to reconnect, close the current connection first.");
                    }
                    throw new CodecException(1105, "Already connecting. If you want to reconnect, close the current connection first.");
                }
                // Blocking mode is chosen when host.repeatCount is nonzero.
                ConnectInternal(connect, host.repeatCount != 0);
            } finally {
                System.Threading.Monitor.Exit(gate);
            }
        }

        public void ConnectInternal(bool connect, bool blockingMode) {
            if (connect) {
                // callState.O records the mode for the whole connect. FinishConnect and FailWith
                // read it later.
                callState.O = blockingMode ? 0 : 1;
                skipNextRead = false;
                try {
                    OnConnecting();
                    if (callState.O == 0) {
                        // In blocking mode the caller waits on the host until phase becomes 1. If
                        // the socket is dropped while waiting, this fails with 1120.
                        while (!IsPhaseOne()) {
                            if (socket == null) {
                                throw new CodecException(1120, "Connection dropped by remote host.");
                            }
                            host.WaitForTimeout();
                        }
                    }
                } catch (CodecException) {
                    // Checked before ResetSink runs. If the stream had already ended with unread
                    // bytes left, OnClose is still called before the error is rethrown.
                    bool pending = phase == 2 && this.HasPendingData();
                    ResetSink();
                    if (pending) {
                        OnClose(closeError);
                    }
                    throw;
                }
            } else if (socket != null) {
                ResetSink();
                OnClose(closeError);
            }
        }

        public void SendAll(byte[] data) {
            this.SendChunk(data, 0, data.Length);
        }

        public void SendChunk(byte[] data, int offset, int count) {
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, '˚', 725);
            try {
                // Only the connected check is done under the lock. The send itself runs after the
                // lock is released.
                if (socket == null) {
                    throw new CodecException(1117, "Action impossible while not connected.");
                }
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 940, 944);
            }
            // Uses mode 1 and the current blocking setting. SendWithMode skips the connected check
            // and always sends as blocking.
            SendInternal(data, offset, count, 1, blocking);
        }

        public void SendWithMode(byte[] data, int offset, int count, int mode) {
            SendInternal(data, offset, count, mode, true);
        }

        public void SendInternal(byte[] data, int offset, int count, int mode, bool blockingSend) {
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, 'Ǎ', 450);
            try {
                // A non-blocking send goes ahead only while skipNextRead is set. Every send clears
                // it, so one setting allows exactly one non-blocking send.
                if (!skipNextRead && !blockingSend) {
                    OnWouldBlock();
                    throw new CodecException(135, "Operation would block.");
                }
                skipNextRead = false;
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 42, 54);
            }
            host.SendRange(0, data, offset, count);
            // An attached sink takes over outgoing data completely, and OnSend is not called.
            if (sink != null) {
                sink.Fill(data, offset, count, mode);
            } else {
                this.OnSend(data, offset, count, mode, blockingSend);
            }
        }

        protected void CopyFromBuffer(byte[] destination, int count) {
            // Unread bytes can be contiguous (writePos after lineStart) or wrap past the array
            // end. Only the third case splits the copy: buffer.Length - lineStart bytes from
            // lineStart, then the rest from index 0. For example, with lineStart 65530 and count
            // 10, 7 bytes come from the end and 3 from the start.
            if (writePos > lineStart) {
                SettingsParser.O<System.Array, System.Array>(buffer, lineStart, destination, 0, count, 'ɬ', 554);
            } else if (lineStart + count <= buffer.Length) {
                SettingsParser.O<System.Array, System.Array>(buffer, lineStart, destination, 0, count, 'ǈ', 398);
            } else {
                SettingsParser.O<System.Array, System.Array>(buffer, lineStart, destination, 0, buffer.Length - lineStart, '3', 117);
                int rest = count - (buffer.Length - lineStart);
                System.Array.Copy(buffer, 0, destination, buffer.Length - lineStart, rest);
            }
        }

        protected byte[] ReadDelimited(byte[] separator, ref bool found) {
            int position;
            // Step 0 on the first pass re-checks the position where the last pass stopped. After
            // that the scan moves one byte at a time.
            int step = 0;
            int length = separator.Length;
            byte[] result = null;
            int limit = GetBufferLimit();
            if (GetVF() > 0) {
                limit = SpecialFolderEntry.Minimum(GetVF(), limit, 266, 285);
            }
            // FindPosition stops the scan unless a whole separator's worth of bytes lies ahead.
            // The match loop therefore never reads past writePos, and a partly received separator
            // is simply tried again on a later pass.
            while ((position = this.FindPosition(readPos, step, length)) != -1) {
                readPos = position;
                // If the span from lineStart reaches the limit before a separator is found,
                // exactly limit bytes are returned and found stays unchanged, so the caller
                // reports an incomplete chunk.
                if (limit > 0 && WrapIndex(readPos, -lineStart) == limit) {
                    result = new byte[limit];
                    CopyFromBuffer(result, limit);
                    break;
                }
                int index = readPos;
                int matched = 0;
                while (matched < length && buffer[index] == separator[matched]) {
                    index = WrapIndex(index, 1);
                    matched++;
                }
                if (matched == length) {
                    // The result excludes the separator. For example, with lineStart 0 and data
                    // "ab\r\n" and separator CR LF, the match ends at index 4, size is 4 - 0 - 2 =
                    // 2, and readPos moves past the separator.
                    int size = WrapIndex(index, -lineStart) - length;
                    result = new byte[size];
                    CopyFromBuffer(result, size);
                    readPos = index;
                    found = true;
                    break;
                }
                step = 1;
            }
            return result;
        }

        /// <summary>
        /// Returns position + step (wrapped) if at least required bytes lie between that point and
        /// writePos, otherwise -1. For example, with writePos 10, position 8, step 1 and required
        /// 2: next is 9, only 1 byte remains, so the result is -1. With required 0 the result is
        /// never -1.
        /// </summary>
        protected int FindPosition(int position, int step, int required) {
            int next = WrapIndex(position, step);
            return WrapIndex(writePos, -next) >= required ? next : -1;
        }

        /// <summary>
        /// Wraps only once, so it needs a position inside the array and |delta| below
        /// buffer.Length. Distances such as WrapIndex(writePos, -lineStart) come out right across
        /// the wrap: 2 - 65535 + 65537 = 4.
        /// </summary>
        protected int WrapIndex(int position, int delta) {
            int result = position + delta;
            if (result < 0) {
                result += buffer.Length;
            } else if (result >= buffer.Length) {
                result -= buffer.Length;
            }
            return result;
        }

        protected byte[] ReadLine() {
            int position;
            int step = 0;
            byte[] result = null;
            while ((position = this.FindPosition(readPos, step, 1)) != -1) {
                readPos = position;
                int value = buffer[readPos];
                // A line ends at CR or LF alone. For example, with "hi\n" and lineStart 0, the
                // match is at index 2, readPos becomes 3 and size is 3 - 0 - 1 = 2. A CR LF pair
                // is merged later by ProcessInput, using the terminator stored in writePosition.
                if (value == 10 || value == 13) {
                    readPos = WrapIndex(readPos, 1);
                    int size = WrapIndex(readPos, -lineStart) - 1;
                    result = new byte[size];
                    CopyFromBuffer(result, size);
                    this.writePosition = value;
                    break;
                }
                step = 1;
            }
            return result;
        }

        protected byte[] ReadAvailable() {
            byte[] result;
            int limit = GetBufferLimit();
            if (GetVF() > 0) {
                limit = SpecialFolderEntry.Minimum(GetVF(), limit, 846, 857);
            }
            // Three cases: a full-limit chunk when at least limit bytes are buffered; all buffered
            // bytes when no delimiter is set (this is also how a partial line is given out in line
            // mode); otherwise null, to wait for the delimiter.
            if (limit > 0 && WrapIndex(writePos, -lineStart) >= limit) {
                result = new byte[limit];
                CopyFromBuffer(result, limit);
                readPos = WrapIndex(lineStart, limit);
            } else if (delimiter.Length == 0) {
                int size = WrapIndex(writePos, -lineStart);
                result = new byte[size];
                CopyFromBuffer(result, size);
                readPos = writePos;
            } else {
                result = null;
            }
            return result;
        }

        protected int GetFreeSpace() {
            int free;
            // Gives the contiguous writable run. Before lineStart it stops one slot short. Up to
            // the array end it gives up the last slot only when lineStart is 0, so writePos can
            // never wrap onto lineStart. For example, an empty ring at 0 gives 65536.
            if (writePos < lineStart) {
                free = lineStart - writePos - 1;
            } else {
                free = buffer.Length - writePos;
                if (lineStart == 0) {
                    free--;
                }
            }
            return free;
        }

        protected bool HasPendingData() {
            return lineStart != writePos;
        }

        protected bool IsPhaseOne() {
            bool result;
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, 'Ï', 192);
            try {
                result = phase == 1;
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 357, 377);
            }
            return result;
        }

        protected void ResetSink() {
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, '̴', 827);
            try {
                if (sink != null) {
                    // The sink is detached only while phase is neither 0 nor 2. The sink fields
                    // are cleared either way, and OnResetting runs every time, even without a
                    // sink.
                    if (phase != 0 && phase != 2) {
                        sink.Detach();
                    }
                    sink = null;
                    sinkBuffer = null;
                    sinkClosing = sinkActive = false;
                }
                this.OnResetting();
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 886, 874);
            }
        }

        protected void FinishConnect() {
            // syncRoot goes to NetworkHelpers.ReleaseObject only in blocking mode. The timeout is
            // refreshed with 0, OnError is called with null, and OnConnected runs only if a socket
            // is still set.
            if (callState.O == 0) {
                NetworkHelpers.ReleaseObject(syncRoot);
            }
            host.RefreshTimeout(0);
            OnError((CodecException)null);
            if (socket != null) {
                OnConnected();
            }
        }

        protected void FailWith(CodecException error) {
            // In blocking mode only the first failure is stored in host.lastError. Later errors do
            // not overwrite it, though each one still goes to OnError.
            if (callState.O == 0 && host.lastError == null) {
                host.lastError = error;
            }
            OnError(error);
            NetworkHelpers.ReleaseObject(syncRoot);
        }

        protected void IsMonoRuntime() {
            long rate = GetCurrentRate();
            // A negative rate means no limit is set. Otherwise the caller waits on the host until
            // the measured rate falls to callState.j or below.
            if (rate >= 0L) {
                while (rate > callState.j) {
                    host.WaitForTimeout();
                    rate = GetCurrentRate();
                }
            }
        }

        protected void CompleteWrite(int count) {
            try {
                if (count > 0) {
                    if (sink != null) {
                        // sinkActive is set only when the sink was attached before any data
                        // arrived. The bytes are then taken from the ring at lineStart; otherwise
                        // they come from sinkBuffer. Setting count to 0 keeps the ring from
                        // advancing for bytes the sink has consumed.
                        if (sinkActive) {
                            sink.Append(buffer, lineStart, count);
                            sinkActive = false;
                        } else {
                            sink.Append(sinkBuffer, 0, count);
                        }
                        count = 0;
                    }
                    // A sink that was dropped while a receive was in progress leaves its bytes in
                    // sinkBuffer. They go into the ring at writePos, or are discarded (count 0)
                    // when no sinkBuffer exists, and then the sink state is cleared.
                    if (sinkClosing) {
                        if (sinkBuffer != null) {
                            SettingsParser.O<System.Array, System.Array>(sinkBuffer, 0, buffer, writePos, count, 'ŉ', 271);
                        } else {
                            count = 0;
                        }
                        sinkClosing = false;
                        sink = null;
                        sinkBuffer = null;
                    }
                    if (sink == null) {
                        host.SendRange(1, buffer, writePos, count);
                    }
                    writePos = WrapIndex(writePos, count);
                    hasData = true;
                } else if (phase != 0) {
                    phase = 2;
                }
                FlushAndRetry();
            } catch {
            }
        }

        private void ProcessInput(bool flush) {
            // Flush passes do nothing before connecting, while phase is 0.
            if (flush && phase == 0) {
                return;
            }
            // A pass that is already running, or a call from a thread other than the host's worker
            // thread, only passes syncRoot to NetworkHelpers.ReleaseObject and returns. The
            // running pass or the worker picks up the new state.
            if (processing || (host.workerThread != null && (object)ConfigKeys.GetCurrentThread('Ĥ', 355) != (object)host.workerThread)) {
                NetworkHelpers.ReleaseObject(syncRoot);
                return;
            }
            processing = true;
            try {
                object current = socket;
                // Loops only while the socket is unchanged. An OnData handler that closes or
                // reconnects stops delivery of the old connection's bytes.
                while (current == (object)socket) {
                    if (this.writePosition != -1) {
                        if (!this.HasPendingData()) {
                            break;
                        }
                        // After a line ended in CR, an LF at the next byte is skipped by moving
                        // lineStart and readPos forward. With no bytes pending the loop stops and
                        // keeps the stored CR until more data arrives.
                        if (this.writePosition == 13 && buffer[readPos] == 10) {
                            lineStart = readPos = this.FindPosition(readPos, 1, 0);
                        }
                        this.writePosition = -1;
                    }
                    if (!reading) {
                        break;
                    }
                    // Order matters: a whole line comes first, then a delimited block, then a
                    // plain chunk. Each delivered chunk moves lineStart to readPos, refreshes the
                    // host timeout by its length, and restarts the loop.
                    if (this.HasPendingData()) {
                        byte[] chunk;
                        if (this.IsReadEnabled()) {
                            chunk = this.ReadLine();
                            if (chunk != null) {
                                lineStart = readPos;
                                host.RefreshTimeout(chunk.Length);
                                OnData(chunk, true);
                                continue;
                            }
                        }
                        if (delimiter.Length != 0) {
                            bool found = false;
                            chunk = ReadDelimited(delimiter, ref found);
                            if (chunk != null) {
                                lineStart = readPos;
                                host.RefreshTimeout(chunk.Length);
                                OnData(chunk, found);
                                continue;
                            }
                        }
                        chunk = ReadAvailable();
                        if (chunk != null) {
                            lineStart = readPos;
                            host.RefreshTimeout(chunk.Length);
                            OnData(chunk, false);
                            continue;
                        }
                    }
                    // At end of stream, bytes that no rule can give out are discarded so the close
                    // below can happen.
                    if (flush && phase == 2) {
                        lineStart = readPos = writePos;
                    }
                    break;
                }
            } finally {
                processing = false;
                // Deferred teardown: a close requested while bytes were still unread runs only
                // once they have all been delivered.
                if (wasClosed && closing && !this.HasPendingData()) {
                    closing = false;
                    ConnectInternal(false, false);
                }
            }
            if (flush && phase == 2 && !this.HasPendingData()) {
                ResetSink();
                OnClose(closeError);
                closeError = null;
            }
            if (flush && phase == 1) {
                OnReadReady();
            }
        }

        private long GetCurrentRate() {
            long rate;
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, 'ˇ', 712);
            try {
                long now = ArrayCopier.GetTickCount();
                // Every 60 seconds the window start, the rate start and the byte count all reset
                // to the current time or zero.
                if (now - rateStart > 60000L) {
                    callState.t = now;
                    rateStart = now;
                    rateBytes = 0L;
                }
                // Returns -1 when no limit is set and 0 when no time has passed yet. Otherwise it
                // returns bytes per second: for example, 30000 bytes over 15000 ms gives 2000.
                if (callState.j <= 0L) {
                    rate = -1L;
                } else if (now - callState.t <= 0L) {
                    rate = 0L;
                } else {
                    if (rateBytes < 0L) {
                        rateBytes = 0L;
                    }
                    rate = (long)(rateBytes / ((now - callState.t) / 1000d));
                }
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 466, 462);
            }
            return rate;
        }

        /// <summary>
        /// These virtuals throw NotSupportedException, so a subclass must override them.
        /// OnResetting (called by every ResetSink) and OnReadReady (called by flush passes in phase
        /// 1) are reached during normal use.
        /// </summary>
        protected virtual bool GetSyncRoot() {
            throw new System.NotSupportedException();
        }

        protected virtual void OnConnecting() {
            throw new System.NotSupportedException();
        }

        protected virtual void OnResetting() {
            throw new System.NotSupportedException();
        }

        public virtual void OnReadReady() {
            throw new System.NotSupportedException();
        }

        public virtual void OnSend(byte[] data, int offset, int count, int mode, bool blockingSend) {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Notification hooks with empty bodies. Subclasses override the ones they need.
        /// </summary>
        public virtual void OnError(CodecException error) {
        }

        public virtual void OnClose(CodecException error) {
        }

        public virtual void OnData(byte[] data, bool complete) {
        }

        public virtual void OnFailure(CodecException error) {
        }

        public virtual void OnConnected() {
        }

        public virtual void OnWouldBlock() {
        }

        public virtual void OnPacket(int action, byte[] data) {
        }

        /// <summary>
        /// Same as WriteBytes, except it ends with a flush pass, so it can close the connection in
        /// phase 2 or call OnReadReady in phase 1.
        /// </summary>
        public int WriteAndFlush(byte[] data, int offset, int count) {
            int written = SpecialFolderEntry.Minimum(count, GetFreeSpace(), 578, 597);
            SettingsParser.O<System.Array, System.Array>(data, offset, buffer, writePos, written, 'ħ', 353);
            host.SendRange(1, data, offset, written);
            writePos = WrapIndex(writePos, written);
            FlushAndRetry();
            return written;
        }

        public void SendWithAction(byte[] data, int offset, int count, int mode, int action) {
            // Goes straight to OnSend as blocking, skipping the sink, skipNextRead and
            // host.SendRange. The action is kept for a later SendPending.
            this.OnSend(data, offset, count, mode, true);
            lastAction = action;
        }

        public void SendPending(byte[] data) {
            this.OnPacket(lastAction, data);
        }

        public void OnHostError(CodecException error) {
        }

        public void OnHostReady() {
        }

        public void SetSinkAndReset(bool close) {
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, '˕', 730);
            try {
                // The sink is dropped but marked as closing, so the next CompleteWrite moves any
                // bytes left in sinkBuffer back into the ring.
                sinkClosing = true;
                sinkActive = false;
                sink = null;
                NetworkHelpers.ReleaseObject(syncRoot);
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 107, 119);
            }
            // When cqz is set, a closing reset also ends the stream by moving to phase 2.
            if (close && callState.cqz) {
                phase = 2;
            }
        }

        public void FlushHost() {
            host.WaitForTimeout();
        }

        public IElement GetSink() {
            return sink;
        }

        public void SetFlagCqz(bool value) {
            callState.cqz = value;
        }

        public bool GetFlagCqz() {
            return callState.cqz;
        }

        public void SetFlagAwu(bool value) {
            isFinished = value;
        }

        public bool GetFlagAwu() {
            return isFinished;
        }

        public void AttachSink(IElement element) {
            SocketBlocking.e<System.Net.Sockets.Socket>(socket, true, 323, 367);
            // Incoming bytes for the sink are staged in a 20480-byte buffer. sinkActive is set
            // only when nothing has arrived yet.
            sinkBuffer = new byte[20480];
            sinkActive = !hasData;
            sinkClosing = false;
            sink = element;
            sink.SetOwner(this);
            // If data had already arrived, the ring is handed over at once through OnReadReady
            // rather than waiting for the next receive.
            if (hasData) {
                processing = false;
                OnReadReady();
            }
        }

        public void DetachSink() {
            object gate = syncRoot;
            CodecBase.EnterLock<object>(gate, 'Υ', 938);
            try {
                if (sink != null) {
                    // When isFinished is set, the sink is asked to detach itself. Otherwise it is
                    // dropped and marked as closing, just as SetSinkAndReset does.
                    if (isFinished) {
                        sink.Detach();
                    } else {
                        sink = null;
                        sinkClosing = true;
                        sinkActive = false;
                    }
                }
                // Waits on the host until something clears sink, such as CompleteWrite or
                // ResetSink.
                while (sink != null) {
                    host.WaitForTimeout();
                }
            } finally {
                DefaultCodeBuilder.ReleaseAndSignal<object>(gate, 422, 442);
            }
            if (socket != null) {
                // Restores the socket's blocking mode from the stored blocking setting.
                socket.Blocking = blocking;
            }
        }

        public bool HasData() {
            return hasData;
        }

        public void SetHasData(bool value) {
            hasData = value;
        }

        /// <summary>The flags U and Y, the connect mode O (0 blocking), the rate limit j and its window start t, and cqz (a closing detach ends the stream).</summary>
        private sealed class CallState {
            internal bool u;
            internal bool Y;
            /// <summary>
            /// FinishConnect and FailWith read this value, not the current blocking setting, to
            /// decide how the connect ends.
            /// </summary>
            internal int O;
            /// <summary>
            /// Zero or below turns throttling off: GetCurrentRate then returns -1 and IsMonoRuntime
            /// returns at once.
            /// </summary>
            internal long j;
            internal long t;
            internal bool cqz;
        }

    }
}
