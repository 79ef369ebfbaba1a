/*
 * Exchanges delimited text responses over a socket and moves transfer data between the connection
 * and local streams or files. Outgoing text and bytes go through WriteChunk, which writes either
 * to a supplied stream or to the base socket's WriteSegment. Incoming bytes enter through
 * OnDataAvailable and collect in InBuffer. ProcessBuffer then cuts a response at the delimiter
 * from GetOutgoingData into ResponseText2, which WaitForResponse and ReleaseMasterThread wait on.
 * Local output goes to DataSink when one is set, otherwise to the writer CreateFile opens, so
 * CreateFile must run before WriteData writes to a file.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace SqlFunctions
{
	internal class TransferChannel : ProxiedSocketClient
	{
		/// <summary>
		/// Received bytes kept until ProcessBuffer finds a delimiter; cleared when the socket is
		/// reopened.
		/// </summary>
		protected internal ByteBuilder InBuffer;

		/// <summary>
		/// Last decoded response; null means none has arrived, which is the condition
		/// WaitForResponse loops on.
		/// </summary>
		protected internal string ResponseText2;

		protected internal StreamWrapper2 Sink;

		protected internal string LocalPath;

		protected internal string FilePath;

		/// <summary>
		/// Chooses what CreateFile does on an IOException: 0 throws, 1 passes the exception to
		/// ReportResult, any other value ignores it.
		/// </summary>
		protected internal int ErrorMode;

		protected internal int State;

		protected internal StreamWrapper2 DataSink;

		private FileWriter2 fileWriter;

		/// <summary>
		/// Running total that OnReadyData adds to and reports as the position.
		/// </summary>
		internal long BytesReceived;

		protected internal Segment[] Segments;

		protected internal static byte[] SpaceBytes = ByteUtils.wU(" ");

		protected internal static byte[] DashBytes = ByteUtils.wU("-");

		internal int ReadyState;

		internal TransferChannel(object owner, object listener)
			: this(owner, null, listener)
		{
		}

		internal TransferChannel(object owner, Socket socket, object listener)
			: base(owner, socket, listener)
		{
			InBuffer = new ByteBuilder();
			ResponseText2 = null;
			Sink = null;
			LocalPath = "";
			FilePath = "";
			ErrorMode = 0;
			DataSink = null;
			fileWriter = null;
			BytesReceived = 0L;
			Segments = new Segment[2]
			{
				new Segment(),
				new Segment()
			};
			ReadyState = 0;
			SetTimeout(60);
			SetSynchronizeEvents(true);
		}

		internal override void ResolveSslMode()
		{
			EffectiveSslMode = GetSslMode();
			if (EffectiveSslMode == 0)
			{
				// With ReadyState still 0, mode 2 is chosen only when GetRemotePort returns 0.
				EffectiveSslMode = ((GetRemotePort() == ReadyState) ? 2 : 1);
			}
		}

		public virtual void SetSslMode(int value)
		{
			State = value;
		}

		public string GetThreadCulture()
		{
			string result = FilePath;
			return result;
		}

		public void SetFilePath(string path)
		{
			// A non-empty path drops DataSink, because WriteData prefers DataSink over the file
			// writer.
			FilePath = ByteUtils.C(path);
			bool flag = FilePath.Length != 0;
			if (flag)
			{
				DataSink = null;
			}
		}

		public void SetSink(StreamWrapper2 stream)
		{
			Sink = stream;
		}

		internal void GetUseMasterThread()
		{
			ResetHandshake();
			HandshakeState = 1;
		}

		internal void SendTextMode(string text, int mode)
		{
			SendBytesInternal(Options.q(text), mode);
		}

		internal void SendText(string text)
		{
			SendTextTo(text, null);
		}

		internal void SendTextTo(string text, StreamWrapper2 target)
		{
			SendBytesTo(Options.q(text), 1, target);
		}

		internal void SendBytes(byte[] data)
		{
			SendBytesInternal(data, 1);
		}

		private void SendBytesInternal(byte[] data, int mode)
		{
			WriteChunk(data, 0, data.Length, mode, null);
		}

		internal void SendBytesTo(byte[] data, int mode, StreamWrapper2 target)
		{
			WriteChunk(data, 0, data.Length, mode, target);
		}

		internal void WriteChunk(byte[] data, int offset, int count, int mode, StreamWrapper2 target)
		{
			bool flag = target != null;
			if (flag)
			{
				try
				{
					target.WriteRange(data, offset, count);
					// For a target stream, mode 1 only writes; any other mode also reports the
					// count through OnReadyData.
					flag = mode != 1;
					if (!flag)
					{
						return;
					}
					OnReadyData(count, data);
				}
				catch (IOException ex)
				{
					// Stream failures surface as AuthException 304 rather than IOException.
					throw new AuthException(304, ex.Message);
				}
			}
			else
			{
				WriteSegment(data, offset, count, mode);
			}
		}

		internal void GetTransportFlag()
		{
			object obj = SyncRoot;
			Monitor.Enter(obj);
			try
			{
				bool flag = !IsConnected();
				if (flag)
				{
					// Reads are stopped and stale buffered bytes dropped before reconnecting, so a
					// delimiter from an earlier connection cannot be matched.
					SetReadEnabled(false);
					InBuffer.Reset();
					OpenSocket(true, true);
				}
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		protected internal static string SetRecordToFile(string text)
		{
			string padded;
			int index;
			string result;
			if (text == null || text.Length == 0)
			{
				result = "";
			}
			else
			{
				// A text ending in "\r" gets "\n\r\n", so its trailing CR completes a CRLF and the
				// search still finds a blank-line pair; for "X\r" the padded text is "X\r\n\r\n"
				// and index is 1.
				padded = (text.EndsWith("\r") ? (text + "\n\r\n") : (text + "\r\n\r\n"));
				index = padded.IndexOf("\r\n\r\n");
				// For "A\r\nB" the padded text is "A\r\nB\r\n\r\n", index is 4 and 6 is passed, a
				// count reaching just past the first CRLF of the first blank-line pair found.
				result = ByteUtils.B(padded, 0, index + 2);
			}
			return result;
		}

		protected internal bool HasContent()
		{
			bool result = this.DataSink != null || FilePath.Length != 0;
			return result;
		}

		protected internal long GetEncoding()
		{
			long result;
			if (Sink != null)
			{
				try
				{
					try
					{
						Stream stream = Sink.baseStream;
						// Remaining length is counted from the current position, so a partly read
						// stream reports only its unread bytes.
						result = stream.Length - stream.Position;
					}
					catch (IOException)
					{
						result = Sink.GetRemaining();
					}
				}
				catch (Exception)
				{
					// Any other failure, including one from GetRemaining, yields 0.
					result = 0L;
				}
			}
			else if (LocalPath != null && LocalPath.Length > 0)
			{
				FileLocator file = new FileLocator(LocalPath);
				if (!file.l())
				{
					throw new AuthException(303, "Specified file does not exist.");
				}
				result = file.P();
			}
			else
			{
				result = 0L;
			}
			return result;
		}

		protected internal virtual void CreateFile(long length)
		{
			try
			{
				// For a zero length an existing file is handled with m() before reopening; other
				// lengths reuse the path directly.
				if (length == 0L)
				{
					FileLocator file = new FileLocator(FilePath);
					if (file.l())
					{
						file.m();
					}
				}
				fileWriter = new FileWriter2(FilePath, "w");
				fileWriter.J(length);
				if (length > 0)
				{
					fileWriter.l(length);
				}
			}
			catch (IOException)
			{
				switch (ErrorMode)
				{
				case 0:
					// If the FileWriter2 constructor failed, fileWriter stays null under modes 1
					// and others, and WriteData then discards data.
					throw new AuthException(304, "Cannot open/write file \"" + FilePath + "\".");
				case 1:
				{
					AuthException e = new AuthException(304, "Cannot open/write file \"" + FilePath + "\".");
					ReportResult(e);
					break;
				}
				}
			}
		}

		protected internal void WriteData(byte[] data, int offset, int count, byte[] suffix)
		{
			if (DataSink != null)
			{
				try
				{
					DataSink.WriteRange(data, offset, count);
					// suffix must not be null; an empty array means nothing is appended.
					if (suffix.Length > 0)
					{
						DataSink.WriteBytes(suffix);
					}
					return;
				}
				catch (IOException)
				{
					// Outputs are released before the error is thrown, so a failed write leaves no
					// writer open.
					GetPromptUser();
					throw new AuthException(304, "Cannot write to local stream.");
				}
			}
			if (fileWriter == null)
			{
				return;
			}
			try
			{
				fileWriter.I(data, offset, count);
				if (suffix.Length > 0)
				{
					fileWriter.P(suffix);
				}
			}
			catch (IOException)
			{
				GetPromptUser();
				throw new AuthException(304, "Cannot write file \"" + FilePath + "\".");
			}
		}

		protected internal void GetPromptUser()
		{
			// DataSink is closed and cleared only when GetCloseAfterTransfer is true; otherwise it
			// stays attached. Close errors are ignored in both branches.
			if (DataSink != null && GetCloseAfterTransfer())
			{
				try
				{
					DataSink.Close();
				}
				catch (IOException)
				{
				}
				finally
				{
					DataSink = null;
				}
			}
			if (fileWriter == null)
			{
				return;
			}
			try
			{
				fileWriter.V();
			}
			catch (IOException)
			{
			}
			finally
			{
				fileWriter = null;
			}
		}

		internal bool NotifyConnected()
		{
			bool result = ProcessBuffer(true);
			return result;
		}

		internal bool ProcessBuffer(bool consume)
		{
			// An empty delimiter leaves num at -1, so no response is ever found.
			int num = -1;
			int num2 = 0;
			byte[] array = GetOutgoingData();
			if (array.Length > 0)
			{
				num = InBuffer.Find(array);
				num2 = array.Length;
			}
			// With a two-byte delimiter D and buffer "OK" D "More", num is 2: "OK" is decoded and
			// 4 bytes removed, leaving "More". With consume false only the match is reported.
			if (num != -1 && consume)
			{
				byte[] array2 = InBuffer.GetBuffer();
				ResponseText2 = DecodeText(array2, 0, num);
				InBuffer.RemoveRange(0, num + num2);
			}
			bool result = num != -1;
			return result;
		}

		internal virtual void WaitForResponse()
		{
			ThrowPendingError();
			ResponseText2 = null;
			// A response already complete in InBuffer is taken without touching the socket.
			if (InBuffer.Length() > 0 && NotifyConnected())
			{
			}
			else
			{
				SetReadEnabled(true);
				WaitAndPump(0);
				while (ResponseText2 == null)
				{
					bool flag = IsConnected();
					if (!flag)
					{
						// A dropped connection throws the stored Error if any, otherwise
						// AuthException 32000.
						if (Error == null)
						{
							throw new AuthException(32000, "Connection closed.");
						}
						throw Error;
					}
					WaitForTimeout();
				}
			}
		}

		internal virtual void ReleaseMasterThread()
		{
			object obj = SyncRoot;
			Monitor.Enter(obj);
			try
			{
				ThrowPendingError();
				ResponseText2 = null;
				// Unlike WaitForResponse this waits only once under the lock, so ResponseText2 may
				// still be null when it returns.
				if (InBuffer.Length() <= 0 || !NotifyConnected())
				{
					SetReadEnabled(true);
					WaitForTimeout();
					SetReadEnabled(false);
				}
			}
			finally
			{
				Monitor.Exit(obj);
			}
		}

		protected internal virtual string DecodeText(byte[] data, int offset, int count)
		{
			string result = ByteUtils.W(data, offset, count);
			return result;
		}

		public override void OnDataAvailable(byte[] data, bool complete)
		{
			// A complete chunk arriving with nothing buffered becomes the response as a whole,
			// with no delimiter search.
			if (InBuffer.Length() == 0 && complete)
			{
				ResponseText2 = DecodeText(data, 0, data.Length);
				SetReadEnabled(false);
				return;
			}
			InBuffer.AppendOrSet(data);
			if (complete)
			{
				// A complete chunk gets the delimiter appended, so the following ProcessBuffer
				// call can find its end.
				InBuffer.AppendText(ByteUtils.R(GetOutgoingData()));
			}
			if (NotifyConnected())
			{
				SetReadEnabled(false);
			}
		}

		public override void OnReadyData(int count, byte[] data)
		{
			if (Error == null)
			{
				// Counting stops once Error is set. Calls with 100 and then 50 report positions
				// 100 and 150.
				BytesReceived += count;
				OnSegment(0, BytesReceived, data);
			}
		}

		public override void OnResult(int code, string text)
		{
		}

		public virtual void OnStatus(int code, string text)
		{
		}

		public virtual void OnProgress(int percent)
		{
		}

		public virtual void OnBlock(int index, long position, byte[] data, int offset, int count)
		{
			// The slice is copied by ByteUtils.q before OnSegment receives it.
			OnSegment(index, position, ByteUtils.q(data, offset, count));
		}

		public virtual void OnSegment(int index, long position, byte[] data)
		{
		}

		public virtual void OnComplete(int code)
		{
		}
	}
}
