using System;
using System.IO;

namespace Asn1Codec {
	/// <summary>
	/// Wraps the compression and decompression streams of the supported formats
	/// and passes buffered data through them.
	/// </summary>
	internal  sealed partial class CodecStream : ScriptSession
	{
		public static int ModeStore = 0;
		public static int ModeLoad = 1;
		public static int ModeNone6 = 2;

		public int mode = 0;
		string entryName;

		private StreamAdapter compressor = null;
		private InflaterStream decompressor = null;
		private bool capturing = false;

		private SlidingBuffer2 headerParser;
		private OperationIterator.ResumeState settings;

		/// <summary>
		/// The listener is kept only when the source is an ICodecOutputListener. Any other source leaves it null,
		/// and output is then only captured.
		/// </summary>
		public CodecStream(Object source, Object owner) : base(owner) {
			bool notListener;
			this.settings.Data = null;
			this.entryName = "";
			settings.Source = source as ICodecOutputListener;
			settings.Buffer = null;
			compressor = null;
			this.jtr = null;
			decompressor = null;
			capturing = false;
			settings.Builder = new ByteBuilder();
			settings.Count = 4;
			settings.Done = false;
			notListener = !(source is ICodecOutputListener);
			if (!notListener) {
				(this).settings.Source = ((ICodecOutputListener) source) as ICodecOutputListener;
			}
		}



		   /// <summary>
		   /// Returns the compression level.
		   /// </summary>
		   ///
		   /// <returns>Returns the compression level.</returns>
		   ///
		public int GetLevel()
		{
			return settings.Count;
		}

		   /// <summary>
		   /// Sets the compression level. (Default is 4.)
		   /// </summary>
		   ///
		   /// <param name="level">The compression level.</param>
		   ///
		public void SetLevel(int level)
		{
			this.settings.Count = level;
		}

		   /// <summary>
		   /// Returns the flag that is passed on to the created streams.
		   /// </summary>
		   ///
		public bool IsSecurityBypassed()
		{
			return settings.Done;
		}

		   /// <summary>
		   /// Sets the flag that is passed on to the created streams.
		   /// </summary>
		   ///
		   /// <param name="value">The flag value.</param>
		   ///
		public void SetSynchronizeEvents(bool value)
		{
			this.settings.Done = value;
		}

		public int GetMode() {
			return this.mode;
		}

		public void SetMode(int value) {
			mode = value;
		}

		private InflaterStream CreateDecompressor(System.IO.Stream input) {
			Object created, error;
			StreamAdapter result;
			try
			{
				created = null;
				if (mode == CodecStream.ModeNone6)
				{
					created = new GZipInputStream((StreamAdapter)input);
				}
				else if (mode == CodecStream.ModeLoad)
				{
					created = new XbN((StreamAdapter)input, false);
					((XbN)created).U(true);
				}
				else if (mode == CodecStream.ModeStore)
				{
					created = new InflaterStream((StreamAdapter)input);
				}
				// An unknown mode leaves created null, and the caller gets a null stream.
				if (created != null)
				{
					((InflaterStream)created).SetCloseUnderlying(settings.Done);
				}
				result = (InflaterStream)created;
			}
			catch (System.IO.IOException ex) {
					error = ex;
					throw new OpmlException((System.Exception)error);
			}
			return result as InflaterStream;

		}

		public System.IO.Stream Decode(System.IO.Stream input) {
			Object adapter = new StreamAdapter(input);
			Object reader = this.CreateDecompressor((System.IO.Stream) adapter);
			// Header read errors are ignored here, so a stream with a bad or missing header is
			// still returned for reading.
			if (reader as GZipInputStream is GZipInputStream)
			{
				try
				{
					((GZipInputStream)reader).ReadHeader(this.entryName);
				}
				catch (System.IO.IOException ex) {
					Object ignored = ex;
				}
			}
			else if (reader as XbN is XbN)
			{
				try
				{
					((XbN)reader).v();
				}
				catch (System.IO.IOException ex) {
					Object ignored = ex;
				}
			}
			Object wrapped = new XbF((InflaterStream)reader);
			return wrapped as System.IO.Stream;
		}

		private StreamAdapter CreateCompressor(System.IO.Stream output) {
			StreamAdapter writer = null;
			Object wrapped;
			if (mode == CodecStream.ModeNone6)
			{
				writer = new GZipOutputStream((StreamAdapter)output);
			}
			else if (mode == CodecStream.ModeLoad)
			{
				writer = new ZlibOutputStream((StreamAdapter)output);
			}
			else if (mode == CodecStream.ModeStore)
			{
				writer = new EncryptionStreamBase((StreamAdapter)output);
			}
			// The flushing flag and level apply only to EncryptionStreamBase writers. Other mode
			// values pass a null writer to XbJ.
			if (writer as EncryptionStreamBase != null)
			{
				((EncryptionStreamBase)writer as EncryptionStreamBase).SetFlushing(settings.Done);
				((EncryptionStreamBase)writer as EncryptionStreamBase).SetCompressionLevel(settings.Count);
			}
			wrapped = new XbJ((EncryptionStreamBase)writer) as StreamAdapter;
			return (StreamAdapter)wrapped;
		}

		   /// <summary>
		   /// Returns a compression stream that writes to the given stream.
		   /// </summary>
		   ///
		   /// <param name="output">The stream that receives the compressed data.</param>
		   ///
		   /// <returns>A stream that compresses the data written to it.</returns>
		   ///
		public System.IO.Stream Encode(System.IO.Stream output) {
			Object writer = this.CreateCompressor(output);
			return (System.IO.Stream)writer as System.IO.Stream;
		}

		   /// <summary>
		   /// Compresses any buffered data and passes the output on.
		   /// </summary>
		   ///
		   /// <param name="finish">Whether to close the compression stream afterwards.</param>
		   ///
		   public void SetUseCustomEventQueue(bool finish)
		{
			System.Object output;
			try
			{
				if (this.compressor == null)
				{
					if (this.settings.Buffer == null)
					{
						this.settings.Buffer = new StreamBuffer() as StreamBuffer;
					}
					this.compressor = CreateCompressor((System.IO.Stream)(StreamAdapter) this.settings.Buffer);
				}
				// Buffered input is written once and then cleared, so a repeated call does not
				// compress the same bytes twice.
				if ((this.settings.Data != null) && (this.settings.Data.Length > 0))
				{
					this.compressor.WriteRange(this.settings.Data, 0, this.settings.Data.Length);
					this.settings.Data = null as byte[];
				}
				// On finish, the compressor is closed before the output is taken, so the closing
				// bytes are part of what gets emitted. Without finish, only the bytes flushed so
				// far are passed on and the buffer is reset.
				if (finish)
				{
					this.compressor.Flush();
					this.compressor.Close();
					this.compressor = null;
				}
				output = this.settings.Buffer.ToBytes();
				EmitOutput((byte[]) output);
				if (finish) {
					this.settings.Buffer = null as StreamBuffer;
				} else {
					this.settings.Buffer.Reset();
				}
			} catch (System.IO.IOException ex) {
					throw new OpmlException(ex as System.IO.IOException);
			}
		}

		   /// <summary>
		   /// Decompresses any buffered data and passes the output on.
		   /// </summary>
		   ///
		   public void FlushDecoder()
		{
			Object error;
			int consumed;
			byte[] chunk;
			int read;
			try
			{
				if (jtr == null)
				{
					jtr = new DoubleParser();
				}
				if (headerParser == null)
				{
					if (ModeNone6 == mode)
					{
						headerParser = new HeaderParser2();
					}
					else if (ModeLoad == mode)
					{
						headerParser = new CountResetter();
					}
					else
					{
						headerParser = new SlidingBuffer2();
					}
				}
				// Until the format header has been fully taken in, incoming bytes go to the header
				// parser. Bytes left over after the header is complete are passed on from the
				// consumed offset. If the header is still incomplete, the buffer is dropped and
				// the call returns without decoding.
				if (!headerParser.IsEmpty())
				{
					// Reaching this point with no buffered data throws, because settings.Data.Length
					// is read without a null check.
					consumed = headerParser.Transfer(this.settings.Data, 0, this.settings.Data.Length);
					if (headerParser.IsEmpty())
					{
						jtr.F(this.settings.Data, consumed, this.settings.Data.Length);
						this.settings.Data = null;
					}
					else
					{
						this.settings.Data = null as byte[];
						return;
					}
				}
				if ((this.settings.Data != null) && (this.settings.Data.Length > 0))
				{
					jtr.i(this.settings.Data);
					this.settings.Data = null;
				}
				if (decompressor == null)
				{
					// The decompressor is created once and then reused across calls, reading from
					// jtr, which accumulates the input.
					decompressor = CreateDecompressor(jtr);
					decompressor.SetEndOfInput(true);
					decompressor.MarkInputComplete(true);
				}
				chunk = new byte[SessionBase.MaxBufferSize];
				// Output is emitted in chunks of at most SessionBase.MaxBufferSize, and the loop
				// stops on the first non-positive read.
				while (decompressor.ReadLength() > 0)
				{
					read = decompressor.ReadBlock(chunk, 0, chunk.Length);
					if (read <= 0)
					{
						break;
					}
					EmitOutputRange(chunk, 0, read);
				}
				jtr.U();
			} catch (System.IO.IOException ex) {
					error = ex;
					throw new OpmlException(error as System.IO.IOException);
			}
		}

		   /// <summary>
		   /// Resets the status of the class to begin again.
		   /// </summary>
		   ///
		   public void GetPollInterval()
		{
			// After a reset, the flag is on, the level is 4 and the mode is 0, so this differs
			// from the constructor, which leaves the flag false.
			this.settings.Done = true;
			this.settings.Count = 4;
			mode = 0;
			if (this.compressor != null)
			{
				try
				{
					this.compressor.Close();
				}
				catch (System.IO.IOException) {
				}
				this.compressor = null;
			}
			if (this.settings.Buffer != null)
			{
				try
				{
					this.settings.Buffer.Close();
				}
				catch (System.IO.IOException) {
				}
				this.settings.Buffer = null;
			}
			if (this.decompressor != null)
			{
				try
				{
					this.decompressor.Close();
				}
				catch (System.IO.IOException) {
				}
				this.decompressor = null;
			}
			if (this.jtr != null)
			{
				try
				{
					// Close errors are swallowed so that every resource is still released and
					// nulled.
					Guard.l<System.IO.Stream>(jtr, 638, 612);
				}
				catch (System.IO.IOException) {
				}
				this.jtr = null as DoubleParser;
			}
			this.settings.Data = null as byte[];
			this.settings.Builder.Reset();
			this.capturing = false;
		}

		   /// <summary>
		   /// Sets the data to process.
		   /// </summary>
		   ///
		   /// <param name="data">An array of bytes to process.</param>
		   ///
		public void SetBuffer(byte[] data)
		{
			this.settings.Data = data;
		}

		   /// <summary>
		   /// Gets any data set within the class.
		   /// </summary>
		   ///
		   /// <returns>An array of any buffered bytes.</returns>
		   ///
		public byte[] UpdateDeadline()
		{
			return this.settings.Data;
		}

		private void EmitOutput(byte[] data) {
			if ((data != null) && (data.Length > 0))
			{
				if (this.capturing)
				{
					this.settings.Builder.Append(data);
				}
				if (this.settings.Source != null)
				{
					this.settings.Source.M(data);
				}
			}
		}

		private void EmitOutputRange(byte[] data, int offset, int count) {
			byte[] copy;
			if ((data != null) && (data.Length > 0) && (count > 0))
			{
				// Each range is copied into its own array, so the listener and the capture buffer
				// never share the reusable chunk array, which the next read overwrites.
				copy = new byte[count];
				ArrayCopier2.CopyArray(data, offset, copy, 0, count);
				if (this.capturing)
				{
					this.settings.Builder.Append(copy);
				}
				if (this.settings.Source != null)
				{
					this.settings.Source.U(copy);
				}
			}
		}

		   /// <summary>
		   /// Gets the output captured by the last direct compression or decompression.
		   /// </summary>
		   ///
		   /// <returns>An array of the captured bytes.</returns>
		   ///
		public byte[] GetThreadCulture()
		{
			System.Object captured = this.settings.Builder.ToArray();
			return (byte[])captured;
		}


		   /// <summary>
		   /// Compresses the buffered data directly and captures the output.
		   /// </summary>
		   ///
		public void IsRunningOnMono()
		{
			try
			{
				// Capturing stays on only for this one call, and finally turns it off even when
				// compression throws.
				this.capturing = true;
				this.settings.Builder.Reset();
				this.SetUseCustomEventQueue(true);
			} finally {
				this.capturing = false;
			}
		}


		   /// <summary>
		   /// Decompresses the buffered data directly and captures the output.
		   /// </summary>
		   ///
		public void AcquireMasterThread()
		{
			try
			{
				this.capturing = true;
				this.settings.Builder.Reset();
				this.FlushDecoder();
			} finally {
				this.capturing = false;
			}
		}
	}
}
