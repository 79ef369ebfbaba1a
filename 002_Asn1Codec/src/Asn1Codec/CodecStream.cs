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
		/// The listener is kept only when the source is an XTe. Any other source leaves it null,
		/// and output is then only captured.
		/// </summary>
		public CodecStream(Object source, Object owner) : base(owner) {
			bool notListener;
			this.settings.H = null;
			this.entryName = "";
			settings.O = source as XTe;
			settings.Y = null;
			compressor = null;
			this.jtr = null;
			decompressor = null;
			capturing = false;
			settings.S = new ByteBuilder();
			settings.P = 4;
			settings.J = false;
			notListener = !(source is XTe);
			if (!notListener) {
				(this).settings.O = ((XTe) source) as XTe;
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
			return settings.P;
		}

		   /// <summary>
		   /// Sets the compression level. (Default is 4.)
		   /// </summary>
		   ///
		   /// <param name="level">The compression level.</param>
		   ///
		public void SetLevel(int level)
		{
			this.settings.P = level;
		}

		   /// <summary>
		   /// Returns the flag that is passed on to the created streams.
		   /// </summary>
		   ///
		public bool IsSecurityBypassed()
		{
			return settings.J;
		}

		   /// <summary>
		   /// Sets the flag that is passed on to the created streams.
		   /// </summary>
		   ///
		   /// <param name="value">The flag value.</param>
		   ///
		public void SetSynchronizeEvents(bool value)
		{
			this.settings.J = value;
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
					((InflaterStream)created).SetCloseUnderlying(settings.J);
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
				writer = new XbD((StreamAdapter)output);
			}
			else if (mode == CodecStream.ModeStore)
			{
				writer = new EncryptionStreamBase((StreamAdapter)output);
			}
			// The flushing flag and level apply only to EncryptionStreamBase writers. Other mode
			// values pass a null writer to XbJ.
			if (writer as EncryptionStreamBase != null)
			{
				((EncryptionStreamBase)writer as EncryptionStreamBase).SetFlushing(settings.J);
				((EncryptionStreamBase)writer as EncryptionStreamBase).SetCompressionLevel(settings.P);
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
					if (this.settings.Y == null)
					{
						this.settings.Y = new StreamBuffer() as StreamBuffer;
					}
					this.compressor = CreateCompressor((System.IO.Stream)(StreamAdapter) this.settings.Y);
				}
				// Buffered input is written once and then cleared, so a repeated call does not
				// compress the same bytes twice.
				if ((this.settings.H != null) && (this.settings.H.Length > 0))
				{
					this.compressor.WriteRange(this.settings.H, 0, this.settings.H.Length);
					this.settings.H = null as byte[];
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
				output = this.settings.Y.ToBytes();
				EmitOutput((byte[]) output);
				if (finish) {
					this.settings.Y = null as StreamBuffer;
				} else {
					this.settings.Y.Reset();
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
					// Reaching this point with no buffered data throws, because settings.H.Length
					// is read without a null check.
					consumed = headerParser.Transfer(this.settings.H, 0, this.settings.H.Length);
					if (headerParser.IsEmpty())
					{
						jtr.F(this.settings.H, consumed, this.settings.H.Length);
						this.settings.H = null;
					}
					else
					{
						this.settings.H = null as byte[];
						return;
					}
				}
				if ((this.settings.H != null) && (this.settings.H.Length > 0))
				{
					jtr.i(this.settings.H);
					this.settings.H = null;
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
			this.settings.J = true;
			this.settings.P = 4;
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
			if (this.settings.Y != null)
			{
				try
				{
					this.settings.Y.Close();
				}
				catch (System.IO.IOException) {
				}
				this.settings.Y = null;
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
			this.settings.H = null as byte[];
			this.settings.S.Reset();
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
			this.settings.H = data;
		}

		   /// <summary>
		   /// Gets any data set within the class.
		   /// </summary>
		   ///
		   /// <returns>An array of any buffered bytes.</returns>
		   ///
		public byte[] UpdateDeadline()
		{
			return this.settings.H;
		}

		private void EmitOutput(byte[] data) {
			if ((data != null) && (data.Length > 0))
			{
				if (this.capturing)
				{
					this.settings.S.Append(data);
				}
				if (this.settings.O != null)
				{
					this.settings.O.M(data);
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
					this.settings.S.Append(copy);
				}
				if (this.settings.O != null)
				{
					this.settings.O.U(copy);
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
			System.Object captured = this.settings.S.ToArray();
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
				this.settings.S.Reset();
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
				this.settings.S.Reset();
				this.FlushDecoder();
			} finally {
				this.capturing = false;
			}
		}
	}

	   /// <summary>
	   /// Base class for block coders that read input bytes and write their output through a bit writer.
	   /// </summary>
	   ///
	internal abstract  class CodecBase2
	{
		internal const int StateIdle = 0;
		internal const int StateFinishing = 1;
		internal const int StateDone = 2;
		internal const int StateActive = 3;
		internal const int MaxUShort = 65535;
		internal const int SymbolLimit = 257;
		public const int MaxBlockSize = 1000;
		internal static short EndOfInput = -1;
		internal byte[] history;
		internal int readFlag = 0;
		internal int writeFlag;
		internal byte[] input = null;
		internal int inputPosition = 0;
		internal int inputEnd = 0;
		internal long totalBytes = 0;
		internal BitWriter2 bits;
		internal int state;
		internal int blockSize;
		internal IArchive sink;
		public abstract int ProcessBlock(byte[] buffer, int offset, int count);

		public virtual void ResetState()
		{
			state = 0;
			totalBytes = 0;
			this.bits.ResetBits();
			readFlag = 1;
			writeFlag = 1;
		}

		   /// <summary>
		   /// Returns a count of the amount of data processed
		   /// by the class to date.
		   /// </summary>
		   ///
		   /// <returns>A long indicating the count of processed data.</returns>
		   ///
		public long GetPosition()
		{
			return totalBytes;
		}

		   /// <summary>
		   /// Returns true if all input has been read and no output is pending.
		   /// </summary>
		   ///
		public bool IsAtBlockEnd()
		{
			// Input counts as consumed only when the read position reaches the end and the bit
			// writer holds no written bytes. ReadByte therefore returns -1 while output is still
			// pending, even if input remains.
			return (inputPosition == this.inputEnd) && (this.bits.IsEmpty());
		}

		   /// <summary>
		   /// Returns true if the coder is done and no output is pending.
		   /// </summary>
		   ///
		public bool IsAtFinalState()
		{
			return ((state == 2) && (this.bits.IsEmpty()));
		}

		   /// <summary>
		   /// Returns true if the coder has not started and no output is pending.
		   /// </summary>
		   ///
		public bool IsAtStart()
		{
			return ((state == 0) && (this.bits.IsEmpty()));
		}

		   /// <summary>
		   /// Copies pending output into the given array and counts it.
		   /// </summary>
		   ///
		public int ReadRange(byte[] target, int offset, int count)
		{
			int copied = bits.ReadBytes(target, offset, count);
			totalBytes += copied;
			return copied;
		}

		   /// <summary>
		   /// Closes any partial bit group and copies pending output into the given array.
		   /// </summary>
		   ///
		public int ReadRaw(byte[] target, int offset, int count)
		{
			int copied;
			// When a partial bit group is pending, ReadRaw writes three zero bits, pads to a byte,
			// then writes 0 and 65535 as two 16-bit values. Unlike ReadRange, it does not add to
			// totalBytes.
			if (this.bits.bitCount > 0)
			{
				this.bits.WriteBits(0, 3);
				this.bits.FlushBits();
				this.bits.WriteBits(0, 16);
				this.bits.WriteBits(CodecBase2.MaxUShort, 16);
			}
			copied = bits.ReadBytes(target, offset, count);
			return copied;
		}

		   /// <summary>
		   /// Sets the input data.
		   /// </summary>
		   ///
		   /// <param name="data">The input data.</param>
		   ///
		public void SetInput(byte[] data)
		{
			// A null array throws here when its Length is read.
			this.SetInputRange(data, 0, data.Length);
		}

		   /// <summary>
		   /// Sets the input data.
		   /// </summary>
		   ///
		   /// <param name="data">The input data.</param>
		   ///
		   /// <param name="offset">Where the input starts.</param>
		   ///
		   /// <param name="count">The length of the input.</param>
		   ///
		public void SetInputRange(byte[] data, int offset, int count)
		{
			this.input = data;
			inputPosition = offset;
			// No bounds are checked here. offset + count must stay within data, or ReadByte will
			// index past the array.
			this.inputEnd = offset + count;
		}

		   /// <summary>
		   /// Requests that the stream be finished on the next call.
		   /// </summary>
		   ///
		   public void MarkDecoding()
		{
			state = 1;
		}

		   /// <summary>
		   /// Puts the coder into its active state.
		   /// </summary>
		   ///
		   public void MarkFinished()
		{
			state = CodecBase2.StateActive;
		}

		internal int ReadByte()
		{
			if (!this.IsAtBlockEnd())
			{
				int value;
				// Masking with 0xff keeps byte values in 0..255, so they never equal EndOfInput
				// (-1).
				value = this.input[inputPosition++] & 0xff;
				return value;
			}
			return -1;
		}
	}

	/// <summary>
	/// Encodes input blocks through a content box and writes the result to the sink.
	/// </summary>
	internal  sealed class BlockEncoder2 : CodecBase2, ZipOptionsHandler, IArchive
	{
		private VTimeZone.Wrapper wrapper;

		   /// <summary>
		   /// Will create an empty and ready to use encoder.
		   /// </summary>
		   ///
		   /// <param name="size">An integer specifying the size of the encoder.</param>
		   ///
		public BlockEncoder2(int size) {
			// The value 16 is replaced at once by the size argument.
			this.blockSize = 16;
			wrapper.Content = null;
			sink = null;
			this.blockSize = size;
			state = 0;
			bits = new BitWriter2();
			ResetState();
		}

		   /// <summary>
		   /// Encodes the pending input.
		   /// </summary>
		   ///
		   public override int ProcessBlock(byte[] buffer, int offset, int count) {
			int value;
			Object error;
			int result;
			try
			{
				switch (state)
				{
				case 1:
					if (this.wrapper.Content == null)
					{
						// When finishing without a prior active call, the box is created here with
						// the caller's count, which may be zero.
						this.wrapper.Content = new ContentBox((StreamAdapter) null, blockSize, (IArchive) this, count) as ContentBox;
					}
					this.wrapper.Content.i();
					state = 2;
					result = 0;
					break;
				case 0:
				case 3:
					if (state == 0)
					{
						state = 3;
						// A count of zero or less falls back to 4096 as the size passed to the
						// content box.
						this.wrapper.Content = new ContentBox((StreamAdapter) null, blockSize, (IArchive) this, (count > 0) ? (count) : (4096)) as ContentBox;
					}
					while (!(this.IsAtBlockEnd()))
					{
						if (((value = ReadByte()) == CodecBase2.EndOfInput))
						{
							break;
						}
						this.wrapper.Content.o(value);
					}
					result = 0;
					break;
				default:
					result = 0;
					break;
				}
			} catch (System.Exception ex) {
					error = ex;
					throw new OpmlException(104, "Error encoding data.");
			}
			return result;
		}

		   /// <summary>
		   /// Sets the underlying output.
		   /// </summary>
		   ///
		   /// <param name="target">The output that receives the encoded data.</param>
		   ///
		public void SetSink(IArchive target)
		{
			sink = target;
		}

		   /// <summary>
		   /// Passes encoded data to the output, ignoring its errors, and counts it.
		   /// </summary>
		   ///
		public void WriteSafely(byte[] buffer, int offset, int count)
		{
			Object error;
			if (sink != null)
			{
				try
				{
					sink.WriteSafely(buffer, offset, count);
				}
				catch (System.Exception ex) {
					error = ex;
				}
			}
			// totalBytes is counted even when there is no sink or when the sink throws, so it
			// reflects bytes produced rather than bytes delivered.
			totalBytes += count;
		}
	}

	/// <summary>
	/// A helper class that packs bits into a growable byte buffer.
	/// </summary>
	///
	internal  sealed partial class BitWriter2
	{
		protected internal byte[] buffer;
		internal int readPosition = 0;
		internal int writePosition = 0;
		internal int pendingBits = 0;
		internal int bitCount = 0;
		internal int growLimit;
		public const int InitialSize = 33068;
		public BitWriter2()
		{
			this.buffer = new byte[InitialSize];
			growLimit = BitWriter2.InitialSize - 20;
		}

		   /// <summary>
		   /// This will reset the class values.
		   /// </summary>
		   ///
		   public void ResetBits()
		{
			this.readPosition = 0;
			writePosition = 0;
			bitCount = 0;
		}

		   /// <summary>
		   /// Doubles the capacity of the buffer.
		   /// </summary>
		   ///
		   public void GrowBuffer()
		{
			// Doubling keeps growth amortized. From 33068 the sizes run 66136, 132272 and so on,
			// and growLimit is always the new length minus 20.
			var grown = new byte[this.buffer.Length * 2];
			ArrayCopier2.CopyArray(this.buffer, 0, grown, 0, this.buffer.Length);
			this.buffer = grown;
			growLimit = this.buffer.Length - 20;
		}

		   /// <summary>
		   /// Writes any pending bits to the buffer.
		   /// </summary>
		   ///
		   public void FlushBits()
		{
			// FlushBits can store up to two bytes but only grows when writePosition equals the
			// length, so it relies on the growLimit margin kept by WriteBits.
			if (writePosition == this.buffer.Length)
			{
				this.GrowBuffer();
			}
			if (bitCount > 0) {
				this.buffer[writePosition++] = (byte)(pendingBits);
			}
			// A second byte is written only when more than 8 bits are pending, so a partial group
			// of 9 to 15 bits keeps its high part.
			if (bitCount > 8) {
				this.buffer[writePosition++] = (byte)(pendingBits >> 8);
			}
			pendingBits = 0;
			bitCount = 0;
		}

		   /// <summary>
		   /// Adds a value with the given number of bits.
		   /// </summary>
		   ///
		   /// <param name="value">The value to add.</param>
		   ///
		   /// <param name="width">The number of bits to add.</param>
		   ///
		public void WriteBits(int value, int width) {
			// Bits are packed low-first. With 3 pending bits, writing 5 in 4 bits ORs 5 << 3 into
			// pendingBits and raises bitCount to 7.
			pendingBits |= value << bitCount;
			bitCount += width;
			if (bitCount >= 16) {
				// Each 16-bit group writes two bytes, and growLimit is kept 20 bytes below the
				// length, so the grow check happens before the buffer can overflow.
				if (writePosition > growLimit)
				{
					this.GrowBuffer();
				}
				this.buffer[writePosition++] = (byte)(pendingBits);
				this.buffer[writePosition++] = (byte)(pendingBits >> 8);
				// Only the 16 bits just stored are dropped. Any bits above them stay pending for
				// the next write.
				pendingBits >>= 16;
				bitCount -= 16;
			}
		}

		   /// <summary>
		   /// Returns whether the buffer holds no written bytes.
		   /// </summary>
		   ///
		   /// <returns>True if no bytes are pending.</returns>
		   ///
		public bool IsEmpty()
		{
			return writePosition == 0;
		}

		   /// <summary>
		   /// Copies pending bytes into another array.
		   /// </summary>
		   ///
		   /// <param name="target">The array that receives the bytes.</param>
		   ///
		   /// <param name="offset">Where to start in the target.</param>
		   ///
		   /// <param name="count">The maximum number of bytes to copy.</param>
		   ///
		   /// <returns>The number of bytes copied.</returns>
		   ///
		public int ReadBytes(byte[] target, int offset, int count)
		{
			int copied;
			if (bitCount >= 8)
			{
				this.buffer[writePosition++] = (byte)pendingBits;
				pendingBits >>= 8;
				bitCount -= 8;
			}
			// ReadBytes first moves one whole pending byte into the buffer, so a write such as 8
			// bits then ReadBytes returns that byte without waiting for a full 16-bit group.
			count = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(count, writePosition - this.readPosition, 132, '\u00b8');
			ArrayCopier2.CopyArray(this.buffer, this.readPosition, target, offset, count);
			this.readPosition += count;
			if (this.readPosition == writePosition)
			{
				// When every written byte has been read, both positions go back to zero, so the
				// buffer is reused from the start and IsEmpty reports true again.
				this.readPosition = writePosition = 0;
			}
			copied = count;
			return copied;
		}

		internal sealed class ContextHolder {
			internal FormatParser Parser;
			internal SelectElement2 Element;
			internal ContextHolder() {
			}
		}
	}

	/// <summary>
	/// Encodes input with a PPMd model and writes the result through the bit writer.
	/// </summary>
	internal  sealed class PpmdEncoder2 : CodecBase2 {
		private TagInfo model = null;
		private EntryInfo.DotState settings = new EntryInfo.DotState();

		   /// <summary>
		   /// Creates an encoder with the given model settings.
		   /// </summary>
		   ///
		   /// <param name="order">The model order.</param>
		   ///
		   /// <param name="memory">The model memory size.</param>
		   ///
		public PpmdEncoder2(int order, int memory) {
			settings.H = false;
			// These defaults are overwritten at once by the order and memory arguments.
			settings.K = 16;
			settings.m = 64;
			settings.K = order;
			settings.m = memory;
			bits = new BitWriter2();
			state = 0;
			totalBytes = 0;
			history = new byte[CodecBase2.MaxUShort];
			readFlag = 0;
			writeFlag = 0;
			ResetState();
		}

		   /// <summary>
		   /// This method encodes the incoming data.
		   /// </summary>
		   ///
		   public override int ProcessBlock(byte[] buffer, int offset, int count) {
			int header;
			Object context;
			int status, copied;
			Object error;
			int result;
			try
			{
				switch (state)
				{
				case 1:
					// settings.H is true once a block has gone through the active state. The
					// header is written again here only when no active block has been coded since
					// the last finish.
					if (!settings.H)
					{
						// The header packs order - 1 into the low four bits and memory - 1 from
						// bit 4 up, masked to 16 bits. For example, order 16 and memory 64 give 15
						// | (63 << 4) = 1023, written low byte first as 0xFF then 0x03.
						header = CodecBase2.MaxUShort & (settings.K - 1 | (settings.m - 1 << 4));
						bits.WriteBits(header & 0xff, 8);
						bits.WriteBits((header >> 8) & 0xff, 8);
					}
					if (this.model == null)
					{
						this.model = new TagInfo(settings.K, settings.m);
						if (!model.h(0))
						{
							throw new OpmlException(153, "Memory allocation for PPMd failed!");
						}
					}
					context = new TagInfo.gR();
					this.model.J((TagInfo.gR) context, bits);
					copied = ReadRange(buffer, offset, count);
					state = 2;
					this.settings.H = false;
					result = copied;
					break;
				case 0:
				case 3:
					if (state == 0)
					{
						header = CodecBase2.MaxUShort & (settings.K - 1 | (settings.m - 1 << 4));
						bits.WriteBits(header & 0xff, 8);
						bits.WriteBits((header >> 8) & 0xff, 8);
						this.model = new TagInfo(settings.K, settings.m);
						if (!model.h(0))
						{
							throw new OpmlException(153, "Memory allocation for PPMd failed!");
						}
						state = 3;
					}
					// Setting this flag stops a later finish call from writing a second header.
					this.settings.H = true;
					context = new TagInfo.gR((CodecBase2) this);
					status = this.model.J((TagInfo.gR) context, bits);
					copied = ReadRange(buffer, offset, count);
					// A status of 1 from the model marks the stream as done, so later calls fall
					// through to the default branch and return 0.
					if (status == 1)
					{
						state = 2;
					}
					result = copied;
					break;
				default:
					result = 0;
					break;
				}
			} catch (System.Exception ex) {
					error = ex;
					throw new OpmlException(101, "Error encoding data.");
			}
			return result;
		}

		internal sealed class ModelSettingsHolder {
			internal bool Enabled;
			internal EvdeFen.Sql.SqlTable Table;
			internal ModelSettingsHolder() {
			}
		}

		internal sealed class ResultHolder {
			internal int Count;
			internal EvdeFen.Sql.IResultSet ResultSet;
			internal string Text;
			internal ResultHolder() {
			}
		}
	}
}
