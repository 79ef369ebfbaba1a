/*
 * Runs a command-and-reply session over a socket connection: it sends command lines and byte
 * blocks, then blocks until a reply line ending in a terminator arrives. Outgoing commands pass
 * from SendCommandArgs through SendStringTo to WriteBlock. WriteBlock writes to a given
 * StreamWrapper, or otherwise passes the bytes to the base connection. WriteRecordedBytes and
 * SendCommandArgs then call ShouldSkipPlatformApi, which waits until RaiseDataReceived and
 * SetSynchronizeEvents have cut a line from ReceiveBuffer into ReceivedText. File transfers read
 * from SourceStream or LocalPath and write to OutputStream or to the file opened by PrepareOutput;
 * setting a non-empty path clears the matching stream.
 */
using System;
using System.Reflection;
using System.IO;
using System.Net.Sockets;
namespace Ciphers
{
    internal class TransferSession : Asn1Codec.TcpProxyControl
    {
        protected internal const int ModeIdle = 0;

        protected internal const int ModeBusy = 1;

        /// <summary>
        /// Collects incoming bytes until a full terminated line can be cut from the front;
        /// SetSynchronizeEvents removes each consumed line together with its terminator.
        /// </summary>
        protected internal ByteBuffer ReceiveBuffer = new ByteBuffer();

        /// <summary>
        /// The last complete reply line without its terminator; it is cleared before each wait, so
        /// a non-null value means a new line has arrived.
        /// </summary>
        protected internal string ReceivedText = null;

        /// <summary>
        /// Upload source; when it is non-null, SendFileWith reads from it and ignores the path
        /// argument.
        /// </summary>
        protected internal StreamWrapper SourceStream = null;

        /// <summary>
        /// Upload path; ParseIntegerOrZero sets it and clears SourceStream when it is non-empty.
        /// </summary>
        protected internal string LocalPath = "";

        /// <summary>
        /// Download path used by PrepareOutput; GetLastError returns this value.
        /// </summary>
        protected internal string OutputPath = "";

        /// <summary>
        /// Chooses what PrepareOutput does when the file cannot be opened: 0 throws, 1 reports
        /// through ReportResult, and any other value ignores the error.
        /// </summary>
        protected internal int ErrorMode = 0;

        /// <summary>
        /// Download target supplied by the caller; WriteData prefers it over the file opened by
        /// PrepareOutput.
        /// </summary>
        protected internal StreamWrapper OutputStream = null;

        protected internal int Stage = 0;

        /// <summary>
        /// Running byte total that OnProgress adds to and passes to OnData; no method in this class
        /// resets it.
        /// </summary>
        internal long BytesReceived = 0L;

        protected internal ProgressTracker[] Chunks = new ProgressTracker[] { new ProgressTracker(), new ProgressTracker() };

        internal int Retries = 0;

        /// <summary>
        /// Its context holds the file opened by PrepareOutput, and GetAbsoluteTimeout sets it back
        /// to null.
        /// </summary>
        private MatchEnumerator.MatchState outputState;

        internal int BufferSize = 0;

        internal int ChunkSize;

        internal bool IsChunked = false;

        internal bool IsSecure = false;

        internal bool IsConnected2 = false;

        internal string ServerName = null;

        internal string AccountName = null;

        internal Transcoder Encoder = null;

        internal bool IsCompleted = false;

        internal int ErrorCode = 0;

        internal string RemoteDirectory = null;

        internal string RemoteFileName = null;

        internal string HostName = null;

        internal string ProxyAddress = null;

        internal string Command = null;

        internal bool UseProxy = false;

        internal string Account = null;

        internal string Description = null;

        internal bool IsFinished = false;

        internal bool IsAborted = false;

        internal DigestAuthenticator Credentials = null;

        internal AsnPublicKeyAlgorithm Options = null;

        internal int Attempts = 0;

        internal byte[] HeaderBytes = null;

        internal string ContentType = null;

        internal string Charset = null;

        internal string Cookie = null;

        internal string Referrer;

        internal ByteBuffer ResponseBuffer = null;

        internal ByteBuffer RequestBuffer = null;

        internal Logger Logger = null;

        internal int Port = 0;

        internal int Flags = 0;

        internal bool KeepAlive = false;

        internal int MaxLength = 0;

        internal bool IsSuspended = false;

        internal string UserAgent;

        internal int ReadTimeout = 0;

        internal PropertyInfo TargetProperty;

        /// <summary>
        /// Encoded once and shared by every instance.
        /// </summary>
        protected internal static byte[] SpaceBytes = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(" ");

        protected internal static byte[] DashBytes = Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin("-");

        internal TransferSession(object owner, object options) : this(owner, null, options)
        {
        }

        /// <summary>
        /// Starts with no open output file and a retry count of 60. It calls the base-class
        /// SetSynchronizeEvents directly, not this class's method with the same signature.
        /// </summary>
        internal TransferSession(object owner, Socket socket, object options) : base(owner, socket, options)
        {
            outputState.context = null;
            SetRetryCount(60);
            base.SetSynchronizeEvents(true);
        }

        internal static string Combine(string value, string separator)
        {
            return Asn1Codec.PemEncodingHelper.GetHeaderValue(value, separator);
        }

        /// <summary>
        /// If GetConnectMode returns 0, the mode is chosen from the remote port: 2 when the port
        /// equals Retries, otherwise 1.
        /// </summary>
        internal override void UpdateState()
        {
            ConnectMode = GetConnectMode();
            if (ConnectMode == 0)
            {
                ConnectMode = GetRemotePort() == Retries ? 2 : 1;
            }
        }

        public int GetStage()
        {
            return Stage;
        }

        public virtual void SetIntProperty(int value)
        {
            Stage = value;
        }

        /// <summary>
        /// Returns "" instead of null when no line has been received since the last wait started.
        /// </summary>
        public string GetReceivedText()
        {
            return ReceivedText != null ? ReceivedText : "";
        }

        /// <summary>
        /// Returns the download path, not an error message.
        /// </summary>
        public string GetLastError()
        {
            return OutputPath;
        }

        /// <summary>
        /// Null becomes "". A non-empty path drops any stream set earlier, so the file is used; an
        /// empty path leaves the current OutputStream in place.
        /// </summary>
        public void SetOutputPath(string path)
        {
            OutputPath = Asn1Codec.PemEncodingHelper.NullToEmptyString(path);
            if (OutputPath.Length != 0)
            {
                OutputStream = null;
            }
        }

        public StreamWrapper GetWorkerThread()
        {
            return OutputStream;
        }

        public void SetOutputStream(StreamWrapper stream)
        {
            OutputStream = stream;
        }

        public string GetLocalPath()
        {
            return LocalPath;
        }

        /// <summary>
        /// Sets the upload path in the same way that SetOutputPath sets the download path: a
        /// non-empty value clears SourceStream so the file is read.
        /// </summary>
        public void ParseIntegerOrZero(string path)
        {
            LocalPath = Asn1Codec.PemEncodingHelper.NullToEmptyString(path);
            if (LocalPath.Length != 0)
            {
                SourceStream = null;
            }
        }

        public StreamWrapper GetSourceStream()
        {
            return SourceStream;
        }

        public void SetSourceStream(StreamWrapper stream)
        {
            SourceStream = stream;
        }

        /// <summary>
        /// Resets the connection, then sets the attempt counter back to 1.
        /// </summary>
        internal void Complete()
        {
            ResetConnection();
            ConnectAttempts = 1;
        }

        /// <summary>
        /// Sends the bytes with mode 1, so no progress event is raised when a target stream is
        /// used, then blocks until a reply line arrives.
        /// </summary>
        internal void WriteRecordedBytes(byte[] data)
        {
            SendBuffer(data, 1);
            ShouldSkipPlatformApi();
        }

        internal void SendCommand(string command, string terminator)
        {
            SendCommandArgs(command, null, terminator);
        }

        /// <summary>
        /// Arguments are added after one space only when they are non-empty, so "CMD" with "x" and
        /// "\r\n" sends "CMD x\r\n". With a null command nothing is sent, but the method still
        /// waits for a reply line.
        /// </summary>
        internal void SendCommandArgs(string command, string arguments, string terminator)
        {
            if (command != null)
            {
                if (arguments != null && arguments.Length > 0)
                {
                    command = command + " " + arguments;
                }
                SetThreadCulture(command + terminator);
            }
            ShouldSkipPlatformApi();
        }

        /// <summary>
        /// Converts the text with stateLock.g and sends it with the given mode; unlike
        /// SetThreadCulture, it does not wait for a reply.
        /// </summary>
        internal void SendStringChunk(string text, int mode)
        {
            SendBuffer(stateLock.g(text), mode);
        }

        /// <summary>
        /// Sends the text to the connection itself, because the target is null.
        /// </summary>
        internal void SetThreadCulture(string text)
        {
            SendStringTo(text, null);
        }

        internal void SendStringTo(string text, StreamWrapper target)
        {
            WriteBufferTo(stateLock.g(text), 1, target);
        }

        internal void SendChunk(byte[] data)
        {
            SendBuffer(data, 1);
        }

        private void SendBuffer(byte[] data, int mode)
        {
            WriteBlock(data, 0, data.Length, mode, null);
        }

        internal void WriteBufferTo(byte[] data, int mode, StreamWrapper target)
        {
            WriteBlock(data, 0, data.Length, mode, target);
        }

        /// <summary>
        /// With a target, the bytes go straight to that stream, and OnProgress runs only when mode
        /// is not 1; an IOException becomes a CodecException with the record-write code. Without a
        /// target, J receives the bytes and the mode.
        /// </summary>
        internal void WriteBlock(byte[] data, int offset, int count, int mode, StreamWrapper target)
        {
            if (target != null)
            {
                try
                {
                    target.WriteRange(data, offset, count);
                    if (mode != 1)
                    {
                        OnProgress(count, data);
                    }
                }
                catch (IOException ex)
                {
                    throw new CodecException(Asn1Codec.SessionBase.RecordWriteErrorCode, ex.Message);
                }
            }
            else
            {
                J(data, offset, count, mode);
            }
        }

        /// <summary>
        /// Under syncRoot, does nothing once the connection is gone; otherwise it turns receiving
        /// off before calling O on the buffer and C.
        /// </summary>
        internal void UpdateEndTicks()
        {
            lock (syncRoot)
            {
                if (!IsConnected())
                {
                    return;
                }
                SetReceiveEnabled(false);
                ReceiveBuffer.O();
                C(true, true);
            }
        }

        /// <summary>
        /// Holds syncRoot with receiving turned on and keeps waiting until the connection is no
        /// longer connected.
        /// </summary>
        internal void IsWindowsPlatform()
        {
            lock (syncRoot)
            {
                SetReceiveEnabled(true);
                do
                {
                    WaitForTimeout();
                } while (IsConnected());
            }
        }

        /// <summary>
        /// A blank-line terminator is appended so that IndexOf always finds one, and the result
        /// runs up to and including the first line break. For "A: b\r\n\r\nbody" the index is 4, so
        /// "A: b\r\n" is returned. A text ending in "\r" gets "\n\r\n" instead, so "X\r" gives
        /// "X\r\n".
        /// </summary>
        protected internal static string ExtractHeader(string response)
        {
            if (response == null || response.Length == 0)
            {
                return "";
            }
            string text = response.EndsWith("\r") ? response + "\n\r\n" : response + "\r\n\r\n";
            int index = text.IndexOf("\r\n\r\n");
            return ByteConverter.Substring(text, 0, index + 2);
        }

        /// <summary>
        /// Builds the reply as the user name, one space, and the hex HMAC-MD5 of the transcoder's
        /// output, keyed with the UTF-8 password. This is the form a CRAM-MD5 reply takes. The
        /// transcoder runs with format 1 and without line breaks for both the challenge and the
        /// reply.
        /// </summary>
        internal byte[] SignPayload(byte[] challenge, string user, string password)
        {
            Transcoder transcoder = new Transcoder(null, syncRoot);
            transcoder.format = 1;
            transcoder.SetBreakAfterLine(false);
            transcoder.t(challenge);
            transcoder.GetStringProperty();
            byte[] hash = new HmacMd5(EncodingUtilities.EncodeUtf8(password)).ComputeHash(transcoder.UpdateEndTicks());
            string hex = "";
            // Each byte is formatted as hex, and single-digit results get a leading "0", so every
            // byte adds exactly two characters.
            for (int i = 0; i < hash.Length; i++)
            {
                string digit = CsvWriter.TransformValue<string>(Asn1Codec.PemEncodingHelper.FormatHex(hash[i] & 255), 486, Asn1Codec.SessionBase.SetupFailureCode);
                hex = hex + (digit.Length == 1 ? "0" + digit : digit);
            }
            transcoder.M(EncodingUtilities.EncodeUtf8(user + " " + hex));
            transcoder.DecodeMode();
            return transcoder.L() as byte[];
        }

        /// <summary>
        /// True when a download target is set, either as a stream or as a non-empty path.
        /// </summary>
        protected internal bool GetIntProperty()
        {
            return OutputStream != null || OutputPath.Length != 0;
        }

        /// <summary>
        /// Returns the number of bytes left to upload. For a stream this is Length minus Position;
        /// on an IOException it falls back to Available(), and any other exception gives 0. For a
        /// path it is the file size, and a missing file throws code 303. With neither set it
        /// returns 0.
        /// </summary>
        protected internal long UpdateStartTicks()
        {
            if (SourceStream != null)
            {
                try
                {
                    try
                    {
                        Stream stream = SourceStream.BaseStream;
                        return stream.Length - stream.Position;
                    }
                    catch (IOException)
                    {
                    }
                    return SourceStream.Available();
                }
                catch (Exception)
                {
                    return 0L;
                }
            }
            if (LocalPath != null && LocalPath.Length > 0)
            {
                Asn1Codec.FileItem entry = new Asn1Codec.FileItem(LocalPath);
                if (!entry.IsAccessible())
                {
                    throw new CodecException(303, "Specified file does not exist.");
                }
                return entry.Size;
            }
            return 0L;
        }

        /// <summary>
        /// An offset of 0 deletes any existing file first, giving a fresh download. A positive
        /// offset keeps the file but truncates it to the offset, so a 5000-byte file resumed at
        /// 1000 is cut to 1000 and writing continues there.
        /// </summary>
        protected internal virtual void PrepareOutput(long offset)
        {
            try
            {
                if (offset == 0L)
                {
                    Asn1Codec.FileItem entry = new Asn1Codec.FileItem(OutputPath);
                    if (entry.IsAccessible())
                    {
                        entry.TryRemove();
                    }
                }
                outputState.context = new FileAccessor(OutputPath, "w");
                outputState.context.Seek(offset);
                if (offset > 0L)
                {
                    outputState.context.SetLength(offset);
                }
            }
            catch (IOException)
            {
                // Built before ErrorMode is checked, but only modes 0 and 1 use it.
                CodecException error = new CodecException(Asn1Codec.SessionBase.RecordWriteErrorCode, "Cannot open/write file \"" + OutputPath + "\".");
                switch (ErrorMode)
                {
                    case 0:
                        throw error;
                    case 1:
                        ReportResult(error);
                        break;
                }
            }
        }

        protected internal void WriteAll(byte[] data, byte[] suffix)
        {
            WriteData(data, 0, data.Length, suffix);
        }

        /// <summary>
        /// OutputStream takes precedence over the opened file, and if neither is set nothing is
        /// written. The suffix, which must not be null, is written after the data when it is
        /// non-empty. A write failure closes the output before the CodecException is thrown.
        /// </summary>
        protected internal void WriteData(byte[] data, int offset, int count, byte[] suffix)
        {
            if (OutputStream != null)
            {
                try
                {
                    OutputStream.WriteRange(data, offset, count);
                    if (suffix.Length > 0)
                    {
                        OutputStream.Write(suffix);
                    }
                }
                catch (IOException)
                {
                    GetAbsoluteTimeout();
                    throw new CodecException(Asn1Codec.SessionBase.RecordWriteErrorCode, "Cannot write to local stream.");
                }
            }
            else if (outputState.context != null)
            {
                try
                {
                    outputState.context.WriteRange(data, offset, count);
                    if (suffix.Length > 0)
                    {
                        outputState.context.Write(suffix);
                    }
                }
                catch (IOException)
                {
                    GetAbsoluteTimeout();
                    throw new CodecException(Asn1Codec.SessionBase.RecordWriteErrorCode, "Cannot write file \"" + OutputPath + "\".");
                }
            }
        }

        /// <summary>
        /// A caller's OutputStream is flushed and released only when GetCloseStreamAfterTransfer is
        /// true; otherwise it is kept. The file opened by PrepareOutput is always flushed and
        /// dropped. Flush errors are ignored, and the finally blocks clear the references anyway.
        /// </summary>
        protected internal void GetAbsoluteTimeout()
        {
            if (OutputStream != null && GetCloseStreamAfterTransfer())
            {
                try
                {
                    OutputStream.Flush();
                }
                catch (IOException)
                {
                }
                finally
                {
                    OutputStream = null;
                }
            }
            if (outputState.context != null)
            {
                try
                {
                    outputState.context.FlushOutput();
                }
                catch (IOException)
                {
                }
                finally
                {
                    outputState.context = null;
                }
            }
        }

        protected internal void SendFile(string path, int mode, int format, bool closeAfter)
        {
            SendFileWith(path, mode, format, closeAfter, null);
        }

        /// <summary>
        /// A set SourceStream takes precedence, and the path is then ignored.
        /// </summary>
        protected internal void SendFileWith(string path, int mode, int format, bool closeAfter, StreamWrapper target)
        {
            if (SourceStream == null)
            {
                TransferFile(path, mode, format, closeAfter, target);
            }
            else
            {
                TransferStream(SourceStream, mode, format, closeAfter, target);
            }
        }

        protected internal void SendFileAt(string path, int mode, int format, bool closeAfter)
        {
            TransferFile(path, mode, format, closeAfter, null);
        }

        /// <summary>
        /// Format 1 wraps the file reader in a DotUnstuffStream. An IOException that reaches this
        /// method becomes code 303, and the reader is always flushed afterwards with errors
        /// ignored.
        /// </summary>
        protected internal void TransferFile(string path, int mode, int format, bool closeAfter, StreamWrapper target)
        {
            StreamWrapper input = null;
            try
            {
                try
                {
                    input = new ByteStreamReader(path);
                    if (format == 1)
                    {
                        input = new DotUnstuffStream(input);
                    }
                    TransferStream(input, mode, format, closeAfter, target);
                }
                catch (IOException)
                {
                    throw new CodecException(303, "Cannot open file \"" + path + "\".");
                }
            }
            finally
            {
                try
                {
                    input.Flush();
                }
                catch (Exception)
                {
                }
            }
        }

        protected internal void SendStream(StreamWrapper source, int mode, int format, bool closeAfter)
        {
            TransferStream(source, mode, format, closeAfter, null);
        }

        /// <summary>
        /// After the copy, the source is flushed only when no SourceStream was set, or when
        /// GetCloseStreamAfterTransfer allows it, so a caller's stream stays usable by default.
        /// </summary>
        protected internal void TransferStream(StreamWrapper source, int mode, int format, bool closeAfter, StreamWrapper target)
        {
            try
            {
                CopyStream(source, mode, target);
            }
            finally
            {
                if (SourceStream == null || GetCloseStreamAfterTransfer())
                {
                    try
                    {
                        source.Flush();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The buffer size comes from GetOutBufferSize, or the default ChunkSize when that is 0.
        /// Blocks are read until ReadBlock returns -1, and each block is written with the given
        /// mode and target; a read IOException becomes code 305.
        /// </summary>
        private void CopyStream(StreamWrapper source, int mode, StreamWrapper target)
        {
            byte[] buffer = new byte[GetOutBufferSize() == 0 ? Asn1Codec.SessionBase.ChunkSize : GetOutBufferSize()];
            while (true)
            {
                int read;
                try
                {
                    read = source.ReadBlock(buffer, 0, buffer.Length);
                }
                catch (IOException ex)
                {
                    throw new CodecException(305, ex.Message);
                }
                if (read == -1)
                {
                    break;
                }
                WriteBlock(buffer, 0, read, mode, target);
            }
        }

        /// <summary>
        /// Checks for a complete line and removes it from the buffer if one is found.
        /// </summary>
        internal bool IsMonoRuntime()
        {
            return SetSynchronizeEvents(true);
        }

        /// <summary>
        /// An empty terminator from GetReceiveBuffer makes this return false. When the index is not
        /// -1 and consume is true, ReceivedText takes the bytes before the index, and i gets a
        /// count that also covers the terminator; an index of 6 with a two-byte terminator passes
        /// 8.
        /// </summary>
        internal bool SetSynchronizeEvents(bool consume)
        {
            int index = -1;
            int length = 0;
            byte[] terminator = GetReceiveBuffer();
            if (terminator.Length > 0)
            {
                index = ReceiveBuffer.aN(terminator);
                length = terminator.Length;
            }
            if (index != -1 && consume)
            {
                byte[] data = ReceiveBuffer.t();
                ReceivedText = BytesToString(data, 0, index);
                ReceiveBuffer.i(0, index + length);
            }
            return index != -1;
        }

        /// <summary>
        /// Pending errors are thrown first. A line already in the buffer is taken without waiting.
        /// Otherwise it waits until ReceivedText is set, and a dropped connection throws lastError
        /// or a "Connection closed." error.
        /// </summary>
        internal virtual void ShouldSkipPlatformApi()
        {
            ThrowPendingErrors();
            ReceivedText = null;
            if (ReceiveBuffer.U() > 0 && IsMonoRuntime())
            {
                return;
            }
            SetReceiveEnabled(true);
            WaitMilliseconds(0);
            while (ReceivedText == null)
            {
                if (!IsConnected())
                {
                    throw lastError == null ? new CodecException(iP, "Connection closed.") : lastError;
                }
                WaitForTimeout();
            }
        }

        /// <summary>
        /// Like ShouldSkipPlatformApi, but it waits only once under syncRoot and then turns
        /// receiving off, so ReceivedText may still be null afterwards.
        /// </summary>
        internal virtual void ReceiveOnce()
        {
            lock (syncRoot)
            {
                ThrowPendingErrors();
                ReceivedText = null;
                if (ReceiveBuffer.U() > 0 && IsMonoRuntime())
                {
                    return;
                }
                SetReceiveEnabled(true);
                WaitForTimeout();
                SetReceiveEnabled(false);
            }
        }

        protected internal virtual string BytesToString(byte[] data, int offset, int count)
        {
            return Asn1Codec.PemEncodingHelper.DecodeAsciiRange(data, offset, count) as string;
        }

        public override void RaiseDataReceived(byte[] data, bool complete)
        {
            // When nothing is buffered and the chunk is complete, the whole chunk becomes
            // ReceivedText without passing through the buffer.
            if (ReceiveBuffer.U() == 0 && complete)
            {
                ReceivedText = BytesToString(data, 0, data.Length);
            }
            else
            {
                ReceiveBuffer.O(data);
                // For a complete chunk, the decoded terminator is passed to Q before the line
                // check.
                if (complete)
                {
                    ReceiveBuffer.Q(Asn1Codec.PemEncodingHelper.DecodeDefault(GetReceiveBuffer()));
                }
                // If no full line is present yet, receiving stays on so that the wait loops keep
                // collecting data.
                if (!IsMonoRuntime())
                {
                    return;
                }
            }
            SetReceiveEnabled(false);
        }

        /// <summary>
        /// Ignored once lastError is set. Otherwise the count is added to the running total, and
        /// OnData gets the new total with direction 0.
        /// </summary>
        public override void OnProgress(int count, byte[] data)
        {
            if (lastError == null)
            {
                BytesReceived += count;
                OnData(0, BytesReceived, data);
            }
        }

        /// <summary>
        /// Multiplies before dividing so that integer division keeps precision: 50 of 200 gives 25.
        /// A total of 0 or less, or a received count above the total, gives -1.
        /// </summary>
        internal static int ComputePercent(long received, long total)
        {
            return total > 0L && received <= total ? (int)(received * 100L / total) : -1;
        }

        /// <summary>
        /// Empty: error codes raised here are dropped.
        /// </summary>
        public override void RaiseErrorCode(int code, string text)
        {
        }

        public virtual void OnNotice(int code, string text)
        {
        }

        public virtual void OnProgress(int percent)
        {
        }

        /// <summary>
        /// Copies only the given range before passing it to OnData, so the handler never sees bytes
        /// outside it.
        /// </summary>
        public virtual void OnBlockReceived(int direction, long position, byte[] data, int offset, int count)
        {
            OnData(direction, position, Asn1Codec.PemEncodingHelper.CopyRange(data, offset, count));
        }

        /// <summary>
        /// Empty hook: this class does nothing with the data it receives here.
        /// </summary>
        public virtual void OnData(int direction, long position, byte[] data)
        {
        }

        /// <summary>
        /// Empty hook: completion codes are not used in this class.
        /// </summary>
        public virtual void OnCompleted(int code)
        {
        }
    }
}
