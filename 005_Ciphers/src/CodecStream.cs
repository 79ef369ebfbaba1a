/*
 * Runs byte blocks through one of three modes (0 none, 1 deflate, 2 gzip). For encoding, SetBuffer
 * stores pending bytes and FinishBlock writes them to a lazily opened output stream over an
 * ExecBuffer, passing the produced bytes to EmitEncoded. For decoding, DrainOutput feeds pending
 * bytes to a mode-specific header filter, appends the rest to a ByteBufferStream and reads decoded
 * blocks out through EmitDecoded. Both emitters send data to the optional sink and, while
 * capturing is set, into a buffer returned by ThrowPendingErrors. GetWorkerThread closes every
 * stream and restores defaults.
 */
using System;

namespace Ciphers
{
	internal sealed class CodecStream : ScriptSession
	{
		public static int ModeNone = 0;
		public static int ModeDeflate = 1;
		public static int ModeGzip = 2;

		private string fileName;
		private IDataSink sink;

		public int Mode;
		private ExecBuffer execBuffer;
		private bool capturing = false;
		private bool closing = false;
		private CacheEntryWriter.CacheEntryState state = new CacheEntryWriter.CacheEntryState();

		public CodecStream(object target, object owner) : base(owner)
		{
			this.Mode = 0;
			state.Bytes = null;
			fileName = "";
			this.sink = null;
			this.execBuffer = null;
			state.Stream = null;
			state.D = null;
			state.Context = null;
			capturing = false;
			state.Buffer = (ByteBuffer)new ByteBuffer();
			// Level 4 is the default passed to ProcessSymbol when an output stream opens;
			// GetWorkerThread restores it.
			state.Length = 4;
			closing = false;

			// Any other target leaves sink null, so emitted bytes then reach only the capture
			// buffer.
			if (target is IDataSink)
				this.sink = (IDataSink)target;
		}

		public int GetSynchronizeEvents()
		{
			return state.Length;
		}

		public void SetLevel(int level)
		{
			state.Length = level;
		}

		public bool GetIntProperty()
		{
			return closing;
		}

		public void SetClosing(bool value)
		{
			this.closing = value;
		}

		public int ShouldSkipPlatformApi()
		{
			return this.Mode;
		}

		public void SetMode(int mode)
		{
			this.Mode = mode;
		}

		private CompressionInputStream OpenInputStream(System.IO.Stream input)
		{
			object decoder = null;

			try
			{
				decoder = null;

				if (this.Mode == ModeGzip)
				{
					decoder = new GzipInputStream((StreamWrapper)input);
				}
				else if (this.Mode == ModeDeflate)
				{
					decoder = new EncryptingWriter((StreamWrapper)input, false);
					((EncryptingWriter)decoder).D(true);
				}
				else if (this.Mode == ModeNone)
				{
					decoder = new CompressionInputStream((StreamWrapper)input);
				}

				// A Mode other than 0, 1 or 2 leaves decoder null, and null is returned.
				if (decoder != null)
				{
					((CompressionInputStream)decoder).SetLeaveOpen(this.closing);
				}
			}
			catch (System.IO.IOException ex)
			{
				throw new CodecException(ex);
			}
			return decoder as CompressionInputStream;
		}

		public System.IO.Stream WrapOutput(System.IO.Stream stream)
		{
			StreamWrapper wrapper = new StreamWrapper(stream);
			StreamWrapper decoder = this.OpenInputStream(wrapper);

			// IOExceptions from ReadHeader or F are swallowed, so the wrapper is still returned.
			if (decoder is GzipInputStream)
			{
				try {
					((GzipInputStream)decoder).ReadHeader(fileName);
				} catch (System.IO.IOException) {
				}
			}
			else if (decoder is EncryptingWriter)
			{
				try {
					((EncryptingWriter)decoder).F();
				} catch (System.IO.IOException) {
				}
			}

			object wrapped = new WriterWrapper(decoder as CompressionInputStream);
			return (System.IO.Stream)wrapped;
		}

		private StreamWrapper OpenOutputStream(System.IO.Stream output)
		{
			StreamWrapper writer = null;

			if (this.Mode == ModeGzip)
			{
				writer = new GzipOutputStream((StreamWrapper)output);
			}
			else if (this.Mode == ModeDeflate)
			{
				writer = new ZlibCompressor((StreamWrapper)output);
			}
			else if (this.Mode == ModeNone)
			{
				writer = new CompressionOutputStream((StreamWrapper)output);
			}

			if (writer != null)
			{
				((CompressionOutputStream)writer).SetFinalFlag(closing);
				((CompressionOutputStream)writer).ProcessSymbol(state.Length);
			}
			object wrapped = new GroupAccess((CompressionOutputStream)writer);
			return (StreamWrapper)wrapped;
		}

		public System.IO.Stream CreateReadStream(System.IO.Stream output)
		{
			object writer = this.OpenOutputStream(output);
			return (System.IO.Stream)((StreamWrapper)writer);
		}

		public void FinishBlock(bool final)
		{
			try
			{
				// The output stream and its ExecBuffer persist across non-final calls, so one
				// stream spans several blocks.
				if (state.Stream == null)
				{
					if (this.execBuffer == null)
					{
						this.execBuffer = new ExecBuffer();
					}

					state.Stream = this.OpenOutputStream(this.execBuffer);
				}

				if (state.Bytes != null && state.Bytes.Length > 0)
				{
					state.Stream.WriteRange(state.Bytes, 0, state.Bytes.Length);
					state.Bytes = null;
				}

				// Finish and Flush run before the ExecBuffer is read so the final bytes are
				// included; clearing Stream makes the next call open a new one.
				if (final)
				{
					state.Stream.Finish();
					state.Stream.Flush();
					state.Stream = null;
				}

				byte[] data = this.execBuffer.p();
				
				this.EmitEncoded(data);

				// A final call drops the ExecBuffer; a non-final call keeps it and calls H on it.
				if (final)
				{
					this.execBuffer = null;
				}
				else
				{
					this.execBuffer.H();
				}
			}
			catch (System.IO.IOException e)
			{
				throw new CodecException(e);
			}
		}

		public void DrainOutput()
		{
			try
			{
				if (state.D == null)
				{
					state.D = new ByteBufferStream();
				}

				// The filter is chosen once per session (FrameDecoder for gzip, IdleFilter for
				// deflate, a plain StreamBuffer otherwise) and takes the leading bytes before any
				// data reaches the decoder.
				if (state.Settings == null)
				{
					if (ModeGzip == this.Mode)
					{
						state.Settings = new FrameDecoder();
					}
					else if (ModeDeflate == this.Mode)
					{
						state.Settings = new IdleFilter();
					}
					else
					{
						state.Settings = new StreamBuffer();
					}
				}

				// While the filter still wants bytes, it takes what it can; if it then reports
				// empty, the bytes from consumed onward go to D, otherwise the whole chunk was
				// filter input and the call returns early.
				if (!state.Settings.IsEmpty())
				{
					int consumed = state.Settings.Feed(state.Bytes, 0, state.Bytes.Length);

					if (state.Settings.IsEmpty())
					{
						state.D.AppendRange(state.Bytes, consumed, state.Bytes.Length);
						state.Bytes = null;
					}
					else
					{
						state.Bytes = null;
						return;
					}
				}

				if (state.Bytes != null && state.Bytes.Length > 0)
				{
					state.D.AppendBytes(state.Bytes);
					state.Bytes = null;
				}

				// The decoder is opened once over D, so it reads data appended across many calls.
				if (state.Context == null)
				{
					state.Context = this.OpenInputStream(state.D);
					state.Context.SetHeaderFlag(true);
					state.Context.RequestFinish(true);
				}

				byte[] buffer = new byte[Asn1Codec.SessionBase.MaxBufferSize];
				int length;
				// Reading stops when Available reports nothing or a read returns no bytes.
				while (state.Context.Available() > 0)
				{
					length = state.Context.ReadBlock(buffer, 0, buffer.Length);
					if (length <= 0)
					{
						break;
					}

					EmitDecoded(buffer, 0, length);
				}
				state.D.FlushBuffer();
			}
			catch (System.IO.IOException e)
			{
				throw new CodecException(e);
			}
		}

		/// <summary>
		/// Restores mode 0, level 4 and closing false, then flushes and drops each open stream,
		/// swallowing IOExceptions so cleanup reaches every field.
		/// </summary>
		public void GetWorkerThread()
		{
			this.closing = false;
			state.Length = 4;
			this.Mode = 0;

			if (state.Stream != null)
			{
				try
				{
					state.Stream.Flush();
				}
				catch (System.IO.IOException) {}
				state.Stream = null;
			}

			if (this.execBuffer != null)
			{
				try
				{
					this.execBuffer.A();
				}
				catch (System.IO.IOException) {}
				this.execBuffer = null;
			}

			if (state.Context != null)
			{
				try
				{
					state.Context.Flush();
				}
				catch (System.IO.IOException) {}
				state.Context = null;
			}

			if (state.D != null)
			{
				try
				{
					MelmeTro.AppOps.Compile.CloseStream(state.D, 704, 646);
				}
				catch (System.IO.IOException) {}
				state.D = null;
			}

			state.Bytes = null;
			state.Settings = null;
			state.Buffer.O();
			capturing = false;
		}

		public void SetBuffer(byte[] data)
		{
			state.Bytes = data;
		}

		public byte[] GetBuffer()
		{
			return state.Bytes;
		}

		private void EmitEncoded(byte[] data)
		{
			if (data != null && data.Length > 0)
			{
				if (this.capturing)
				{
					state.Buffer.I(data);
				}

				if (this.sink != null)
				{
					this.sink.O(data);
				}
			}
		}

		private void EmitDecoded(byte[] data, int offset, int count)
		{
			// Zero counts are ignored; the copy keeps sinks and the capture buffer from seeing
			// later reuse of the shared read buffer.
			if (data != null && data.Length > 0 && count > 0)
			{
				byte[] copy = new byte[count];
				ArrayUtil.m(data, offset, copy, 0, count);

				if (this.capturing)
				{
					state.Buffer.I(copy);
				}

				if (this.sink != null)
				{
					this.sink.V(copy);
				}
			}
		}

		public byte[] ThrowPendingErrors()
		{
			return (byte[])state.Buffer.B();
		}

		/// <summary>
		/// The buffer is cleared first so it holds only this call's output, and capturing is reset
		/// in finally even if FinishBlock throws.
		/// </summary>
		public void SyncFlush()
		{
			try
			{
				this.capturing = true;
				state.Buffer.O();
				this.FinishBlock(true);
			}
			finally
			{
				this.capturing = false;
			}
		}

		/// <summary>
		/// Same capture pattern as SyncFlush but around DrainOutput, so ThrowPendingErrors then
		/// returns this call's decoded bytes.
		/// </summary>
		public void IsWindowsPlatform()
		{
			try
			{
				this.capturing = true;
				state.Buffer.O();
				this.DrainOutput();
			}
			finally
			{
				this.capturing = false;
			}
		}
	}
}
