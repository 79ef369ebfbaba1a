using System;
using System.IO;
using System.Net.Sockets;

using MelmeTro.ApiOps;
using MelmeTro.Formatters;
using MelmeTro.includes;


namespace Asn1Codec
{

	internal class FileTransfer2 : TcpProxyControl
	{
		protected internal const int StateIdle = 0;
		protected internal const int StateActive = 1;
		protected internal ByteBuffer6 Buffer = new ByteBuffer6();
		protected internal string ResponseText = null;
		protected internal DataStream SourceStream = null;
		protected internal string SourcePath = "";
		protected internal string TargetPath = "";
		protected internal int FailureMode = 0;
		protected internal DataStream TargetStream = null;
		private LocalFileWriter targetFile = null;
		protected internal int Offset;
		internal long BytesReceived = 0;
		protected internal ProgressTracker[] Segments;
		internal int ExpectedStatus = 0;
		internal int RetryCount3 = 0;
		internal long TotalLength = 0;
		internal bool IsPaused = false;
		internal string Token2 = null;
		internal string Host = null;
		internal string ServiceName = null;
		internal bool IsComplete = false;
		internal int ChunkSize2 = 0;
		internal string Version = null;
		internal string UserName2 = null;
		internal string Password = null;
		internal string Domain2 = null;
		internal string Region = null;
		internal string Endpoint = null;
		internal string Label = null;
		internal bool IsSecure2 = false;
		internal string Description = null;
		internal string Reference = null;
		internal bool IsEnabled = false;
		internal bool IsPending = false;
		internal DigestAuthenticator2 Request = null;
		internal Endpoint Connection = null;
		internal int Timeout = 0;
		internal string Signature = null;
		internal string Hash = null;
		internal long Counter = 0;
		internal int Priority = 0;
		internal Inflater Options = null;
		internal ByteSink Logger = null;
		internal byte[] Payload = null;
		internal bool IsBusy = false;
		internal bool IsCancelled = false;
		internal bool IsFinished = false;
		internal int Revision = 0;
		internal bool IsDirty = false;
		internal FileTransfer2(object owner, object settings) : this(owner, (System.Net.Sockets.Socket) null, settings)
		{
		}
		internal FileTransfer2(object owner, System.Net.Sockets.Socket socket, object settings) : base(owner, socket, settings)
		{
			ProgressTracker[] segments = new ProgressTracker[2];
			segments[0] = new ProgressTracker();
			segments[1] = new ProgressTracker();
			this.Segments = segments;
			this.ExpectedStatus = 0;
			this.SetAttempts(60);
			this.SetSynchronizeEvents(true);
		}
		internal static string JoinText(string first, string second)
		{
			return PemEncodingHelper.GetHeaderValue(first, second);
		}
		internal override void UpdateState()
		{
			base.startMode = this.GetFirewallStartMode();
			if (base.startMode == 0)
			{
				// With no firewall start mode, mode 2 is chosen when nZ() equals ExpectedStatus
				// and mode 1 otherwise.
				base.startMode = ((this.nZ() == this.ExpectedStatus) ? 2 : 1);
			}
		}
		public int GetOffset()
		{
			int value = this.Offset;
			return value;
		}
		public virtual void SetOffset(int value)
		{
			this.Offset = value;
		}
		public string GetThreadCulture()
		{
			return this.ResponseText ?? "";
		}
		public string GetTargetPath()
		{
			return this.TargetPath;
		}
		public void SetTargetPath(string path)
		{
			this.TargetPath = PemEncodingHelper.NullToEmptyString(path);
			// Setting a non-empty path drops any previously set stream, so the path takes over as
			// destination.
			if (ValueHelper.MeasureStringLength<string>(this.TargetPath, 893, 872) != 0)
			{
				this.TargetStream = null;
			}
		}
		public DataStream GetTargetStream()
		{
			return this.TargetStream;
		}
		public void SetTargetStream(DataStream stream)
		{
			this.TargetStream = stream;
		}
		public string GetSourcePath()
		{
			return this.SourcePath;
		}
		public void SetSourcePath(string path)
		{
			this.SourcePath = PemEncodingHelper.NullToEmptyString(path);
			// Same rule as for the target: a non-empty source path clears the source stream.
			if (ValueHelper.MeasureStringLength<string>(this.SourcePath, 667, 654) != 0)
			{
				this.SourceStream = null;
			}
		}
		public DataStream PopThread()
		{
			return this.SourceStream;
		}
		public void SetSourceStream(DataStream stream)
		{
			this.SourceStream = stream;
		}
		internal void ResetState()
		{
			this.CloseForRetry();
			base.connectionPhase = 1;
		}
		internal void SendAndReceive(byte[] data)
		{
			this.WriteAll(data, 1);
			this.WaitForResponse();
		}
		internal void SendCommand(string command, string terminator)
		{
			this.SendFormatted(command, null, terminator);
		}
		internal void SendFormatted(string command, string argument, string terminator)
		{
			if (command != null)
			{
				// The argument is appended after a space only when it is non-empty.
				if (argument != null && ValueHelper.MeasureStringLength<string>(argument, 435, 422) > 0)
				{
					command = StringFormatter.FormatMessage<string, string, string>(command, " ", argument, 'ǳ', 479);
				}
				this.WriteTextDefault(smalldatetimefromparts.ConcatPair<string, string>(command, terminator, 672, 'ʙ'));
			}
			// Waits for a reply even when command is null, which lets a caller read a reply
			// without sending.
			this.WaitForResponse();
		}
		internal void WriteText(string text, int mode)
		{
			this.WriteAll(TextEncoder.x(text), mode);
		}
		internal void WriteTextDefault(string text)
		{
			this.WriteTextTo(text, null);
		}
		internal void WriteTextTo(string text, DataStream target)
		{
			this.WriteBytesTo(TextEncoder.x(text), 1, target);
		}
		internal void WriteBytes3(byte[] data)
		{
			this.WriteAll(data, 1);
		}
		private void WriteAll(byte[] data, int mode)
		{
			this.WriteBlock(data, 0, data.Length, mode, null);
		}
		internal void WriteBytesTo(byte[] data, int mode, DataStream target)
		{
			this.WriteBlock(data, 0, data.Length, mode, target);
		}
		internal void WriteBlock(byte[] data, int offset, int count, int mode, DataStream target)
		{
			if (target != null)
			{
				try
				{
					target.A(data, offset, count);
					// Progress is only raised for modes other than 1; plain command text in mode 1
					// is not counted.
					if (mode != 1)
					{
						this.OnProgress(count, data);
					}
					return;
				}
				catch (IOException ex)
				{
					throw new MimeCodecException(304, OperationDispatcher.GetExceptionMessage<System.Exception>(ex, 'Ÿ', 343));
				}
			}
			this.L(data, offset, count, mode);
		}
		internal void Finish()
		{
			object syncRoot;
			ItemForwarder.EnterLock<object>(syncRoot = this.bcs, 'ͺ', 786);
			try
			{
				if (this.IsConnected3())
				{
					// Returns without stopping reception while still connected.
					return;
				}
				this.SetReceiveEnabled(false);
				this.Buffer.Clear();
				this.U(true, true);
			}
			finally
			{
				Delete.ExitMonitor<object>(syncRoot, 370, 378);
			}
		}
		internal void ReceiveAll()
		{
			object syncRoot;
			ItemForwarder.EnterLock<object>(syncRoot = this.bcs, 'ª', 194);
			try
			{
				this.SetReceiveEnabled(true);
				bool connected;
				do
				{
					this.WaitRemaining();
					connected = this.IsConnected3();
				}
				while (connected);
			}
			finally
			{
				Delete.ExitMonitor<object>(syncRoot, EmptyBytes.I, 313);
			}
		}
		protected internal static string SetThreadUICulture(string text)
		{
			// Null or empty input yields an empty string rather than a bare terminator.
			if (text == null || ValueHelper.MeasureStringLength<string>(text, 2, 23) == 0)
			{
				return "";
			}
			string padded;
			// A reply ending in a lone CR only needs LF CR LF to complete a blank-line terminator;
			// otherwise a full CRLF CRLF is added, so the IndexOf below always finds a match.
			if (AuthenticatedAesStream.CheckSuffix<string, string>(text, "\r", 912, 943))
			{
				padded = smalldatetimefromparts.ConcatPair<string, string>(text, "\n\r\n", 862, 'ͧ');
			}
			else
			{
				padded = smalldatetimefromparts.ConcatPair<string, string>(text, "\r\n\r\n", 418, 'ƛ');
			}
			int end = padded.IndexOf("\r\n\r\n");
			// Keeps the first CRLF of the blank line, so "A\r\nB" gives "A\r\nB\r\n" and anything
			// after the first blank line is dropped.
			return ByteConverter.Substring(padded, 0, end + 2);
		}
		internal byte[] TransformPayload(byte[] challenge, string user, string secret)
		{
			// The challenge is first passed through the codec with operation 1 and no line breaks,
			// and the HMAC key is the secret's encoded bytes.
			TextCodec2 codec = new TextCodec2(null, this.bcs);
			codec.operation = 1;
			codec.SetBase64LineBreak(false);
			codec.SetOutputBytes(challenge);
			codec.Encode();
			byte[] digest = new HmacMd52(PemEncodingHelper.EncodeDefault(secret)).ComputeHash(codec.GetInputBytes());
			string hex = "";
			// Each digest byte becomes two hex digits; a single-digit value such as 0x0A is padded
			// to "0a" so the string is always twice the digest length.
			for (int i = 0; i < digest.Length; i++)
			{
				string part = infoModal_rst.GetPathPart<string>(PemEncodingHelper.FormatHex(digest[i] & 255), 849, 870);
				hex = smalldatetimefromparts.ConcatPair<string, string>(hex, (ValueHelper.MeasureStringLength<string>(part, 0, 21) == 1) ? smalldatetimefromparts.ConcatPair<string, string>("0", part, 518, 'ȿ') : part, 973, 'ϴ');
			}
			// The reply is the user name, a space and the hex digest, run back through the codec's
			// Decode step.
			codec.SetInputBytes(PemEncodingHelper.EncodeDefault(StringFormatter.FormatMessage<string, string, string>(user, " ", hex, 'Ò', 254)));
			codec.Decode();
			return codec.GetOutputBytes();
		}
		protected internal bool GetAbsoluteTimeout()
		{
			bool result = this.TargetStream != null || ValueHelper.MeasureStringLength<string>(this.TargetPath, 297, 316) != 0;
			return result;
		}
		protected internal long GetThreadUICulture()
		{
			long result;
			if (this.SourceStream != null)
			{
				try
				{
					try
					{
						Stream stream = this.SourceStream.o as Stream;
						// Remaining bytes are the stream length minus its position; if that fails
						// with IOException the stream's own value is used, and any other error
						// gives 0.
						return StreamHelper.x<Stream>(stream, 867, 857) - ExplicitElement.GetStreamLength<Stream>(stream, 590, 616);
					}
					catch (IOException)
					{
						result = this.SourceStream.j();
					}
				}
				catch (Exception)
				{
					result = 0L;
				}
				return result;
			}
			if (this.SourcePath != null && ValueHelper.MeasureStringLength<string>(this.SourcePath, 75, 94) > 0)
			{
				FileItem file = new FileItem(this.SourcePath);
				if (!file.IsAccessible())
				{
					// A missing source file is an error; an empty source path instead gives 0.
					throw new MimeCodecException(303, "Specified file does not exist.");
				}
				result = file.Size;
				return result;
			}
			result = 0L;
			return result;
		}
		protected internal virtual void OpenTargetFile(long position)
		{
			try
			{
				// Position 0 means a fresh download, so an existing file is removed first; a
				// positive position resumes by seeking there.
				if (position == 0L)
				{
					FileItem file = new FileItem(this.TargetPath);
					if (file.IsAccessible())
					{
						file.TryRemove();
					}
				}
				this.targetFile = new LocalFileWriter(this.TargetPath, "w");
				this.targetFile.T(position);
				if (position > 0L)
				{
					this.targetFile.H(position);
				}
			}
			catch (IOException)
			{
				MimeCodecException ex = new MimeCodecException(304, "Cannot open/write file \"" + this.TargetPath + "\".");
				// FailureMode 0 throws, 1 passes the error to v, and any other value ignores the
				// open failure.
				int num = this.FailureMode;
				if (num != 0)
				{
					if (num != 1)
					{
						return;
					}
					this.v(ex);
				}
				else
				{
					throw ex;
				}
			}
		}
		protected internal void WriteChunk(byte[] data, byte[] tail)
		{
			this.WriteChunkWithTail(data, 0, data.Length, tail);
		}
		protected internal void WriteChunkWithTail(byte[] data, int offset, int count, byte[] tail)
		{
			if (this.TargetStream != null)
			{
				try
				{
					this.TargetStream.A(data, offset, count);
					if (tail.Length > 0)
					{
						this.TargetStream.u(tail);
					}
					return;
				}
				catch (IOException)
				{
					// Closes the local target before reporting the write failure so the file is
					// not left open.
					this.GetRecordFile();
					throw new MimeCodecException(304, "Cannot write to local stream.");
				}
			}
			if (this.targetFile != null)
			{
				try
				{
					this.targetFile.J(data, offset, count);
					if (tail.Length > 0)
					{
						this.targetFile.l(tail);
					}
					return;
				}
				catch (IOException)
				{
					this.GetRecordFile();
					throw new MimeCodecException(304, "Cannot write file \"" + this.TargetPath + "\".");
				}
			}
		}
		protected internal void GetRecordFile()
		{
			// A caller-supplied stream is closed only when configured to do so; the local file is
			// always closed.
			if (this.TargetStream != null && this.GetCloseStreamAfterTransfer())
			{
				try
				{
					this.TargetStream.y();
				}
				catch (IOException)
				{
				}
				finally
				{
					this.TargetStream = null;
				}
			}
			if (this.targetFile != null)
			{
				try
				{
					this.targetFile.c();
				}
				catch (IOException)
				{
				}
				finally
				{
					this.targetFile = null;
				}
			}
		}
		protected internal void OpenSourceFile(string path, int mode, int format, bool flag)
		{
			this.SendFileTo(path, mode, format, flag, null);
		}
		protected internal void SendFileTo(string path, int mode, int format, bool flag, DataStream target)
		{
			if (this.SourceStream == null)
			{
				this.ReadFile(path, mode, format, flag, target);
				return;
			}
			this.TransferStream(this.SourceStream, mode, format, flag, target);
		}
		protected internal void OpenFileReading(string path, int mode, int format, bool flag)
		{
			this.ReadFile(path, mode, format, flag, null);
		}
		protected internal void ReadFile(string path, int mode, int format, bool flag, DataStream target)
		{
			DataStream reader = null;
			try
			{
				try
				{
					reader = new ContentReader(path);
					if (format == 1)
					{
						// Format 1 wraps the file reader in dot-stuffing before sending.
						reader = new DotStuffingReader(reader);
					}
					this.TransferStream(reader, mode, format, flag, target);
				}
				catch (IOException)
				{
					throw new MimeCodecException(303, StringFormatter.FormatMessage<string, string, string>("Cannot open file \"", path, "\".", '{', 87));
				}
			}
			finally
			{
				try
				{
					// The reader is closed even if opening failed; any error while closing is
					// ignored.
					reader.y();
				}
				catch (Exception)
				{
				}
			}
		}
		protected internal void ReadStream(DataStream source, int mode, int format, bool flag)
		{
			this.TransferStream(source, mode, format, flag, null);
		}
		protected internal void TransferStream(DataStream source, int mode, int format, bool flag, DataStream target)
		{
			try
			{
				this.CopyStream(source, mode, target);
			}
			finally
			{
				// Streams opened here are always closed; the caller's SourceStream only when
				// configured to be.
				if (this.SourceStream == null || this.GetCloseStreamAfterTransfer())
				{
					try
					{
						source.y();
					}
					catch (Exception)
					{
					}
				}
			}
		}
		private void CopyStream(DataStream source, int mode, DataStream target)
		{
			// A zero output buffer size falls back to a default size.
			byte[] buffer = new byte[(this.GetOutBufferSize() == 0) ? EmptyBytes.m : this.GetOutBufferSize()];
			do
			{
				int count;
				try
				{
					count = source.n(buffer, 0, buffer.Length);
				}
				catch (IOException ex)
				{
					throw new MimeCodecException(EmptyBytes.I, OperationDispatcher.GetExceptionMessage<System.Exception>(ex, '͛', 884));
				}
				// A count of -1 marks end of source; each other read is forwarded with its actual
				// length.
				if (count == -1)
				{
					break;
				}
				this.WriteBlock(buffer, 0, count, mode, target);
			}
			while (true);
		}
		internal bool TryReceive()
		{
			return this.SetUseMasterThread(true);
		}
		internal bool SetUseMasterThread(bool consume)
		{
			int index = -1;
			int terminatorLength = 0;
			byte[] terminator = this.GetSslCertBytes();
			// With an empty terminator no reply can be found, and this always returns false.
			if (terminator.Length > 0)
			{
				index = this.Buffer.FindFirst(terminator);
				terminatorLength = terminator.Length;
			}
			// Without consume this only reports whether a complete reply is buffered; the buffer
			// and ResponseText stay untouched.
			if (index != -1 && consume)
			{
				byte[] content = this.Buffer.GetBuffer();
				this.ResponseText = this.DecodeText(content, 0, index);
				// Removes the reply and its terminator together, so bytes of any following reply
				// stay at the front of the buffer.
				this.Buffer.RemoveRange(0, index + terminatorLength);
			}
			return index != -1;
		}
		internal virtual void WaitForResponse()
		{
			this.Z();
			// Cleared first so the loop below waits for a new reply rather than returning a stale
			// one.
			this.ResponseText = null;
			// A reply already buffered from an earlier read is used without waiting on the
			// connection.
			if (this.Buffer.GetLength() > 0 && this.TryReceive())
			{
				return;
			}
			this.SetReceiveEnabled(true);
			this.WaitFor(0);
			while (this.ResponseText == null)
			{
				if (!this.IsConnected3())
				{
					// A stored connection error is rethrown in preference to the generic closed
					// message.
					throw (this.bcq != null) ? this.bcq : new MimeCodecException(TcpProxyControl.ConnectionClosedCode, "Connection closed.");
				}
				this.WaitRemaining();
			}
		}
		internal virtual void ReceiveDrain()
		{
			object syncRoot;
			ItemForwarder.EnterLock<object>(syncRoot = this.bcs, 'ϳ', 923);
			try
			{
				this.Z();
				this.ResponseText = null;
				// Only waits once; unlike WaitForResponse, ResponseText may still be null on
				// return.
				if (this.Buffer.GetLength() <= 0 || !this.TryReceive())
				{
					this.SetReceiveEnabled(true);
					this.WaitRemaining();
					this.SetReceiveEnabled(false);
				}
			}
			finally
			{
				Delete.ExitMonitor<object>(syncRoot, 413, 405);
			}
		}
		protected internal virtual string DecodeText(byte[] data, int offset, int count)
		{
			return PemEncodingHelper.DecodeAsciiRange(data, offset, count);
		}
		public override void RaiseDataReceived(byte[] data, bool complete)
		{
			// A complete chunk arriving into an empty buffer is taken as the whole reply without
			// searching for a terminator.
			if (this.Buffer.GetLength() == 0 && complete)
			{
				this.ResponseText = this.DecodeText(data, 0, data.Length);
			}
			else
			{
				this.Buffer.AssignOrAppend(data);
				if (complete)
				{
					// A complete chunk gets the terminator appended so TryReceive can split it
					// like any other reply.
					this.Buffer.AppendString(PemEncodingHelper.DecodeDefault(this.GetSslCertBytes()));
				}
				if (!this.TryReceive())
				{
					return;
				}
			}
			// Receiving stops once a reply is available; partial data returns early and keeps
			// receiving enabled.
			this.SetReceiveEnabled(false);
		}
		public override void OnProgress(int count, byte[] data)
		{
			// Counting stops once a connection error has been stored.
			if (this.bcq == null)
			{
				this.BytesReceived += (long)count;
				this.OnReceived(0, this.BytesReceived, data);
			}
		}
		internal static int ComputePercent(long done, long total)
		{
			int result;
			// Returns -1 when done exceeds total; a zero total with zero done divides by zero. For
			// 50 of 200 the result is 25.
			if (done <= total)
			{
				result = (int)(done * 100L / total);
			}
			else
			{
				result = -1;
			}
			return result;
		}
		public override void RaiseErrorCode(int code, string message)
		{
		}
		public virtual void OnMessage(int code, string message)
		{
		}
		public virtual void OnRetry(int attempt)
		{
		}
		public virtual void OnChunk(int direction, long total, byte[] data, int offset, int count)
		{
			this.OnReceived(direction, total, PemEncodingHelper.CopyRange(data, offset, count));
		}
		public virtual void OnReceived(int direction, long total, byte[] data)
		{
		}
		public virtual void OnComplete(int code)
		{
		}
		protected internal static byte[] SpaceBytes = PemEncodingHelper.EncodeAsciiOrLatin(" ");
		protected internal static byte[] DashBytes = PemEncodingHelper.EncodeAsciiOrLatin("-");
	}
}
