using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{	
	/// <summary>
	/// Mutable text holder built around the StringBuilder kept in builder.Text; every Append,
	/// Insert, Remove and Replace method returns this so that calls can be chained.
	/// </summary>
	class TextBuffer
	{
		public int Length { 
			get {
				return IpAddressParser.r<StringBuilder>(builder.Text ,  463 , 404 ) ;
			}
			set {
				KeyDeriver.N<StringBuilder>(builder.Text , value ,  'Ġ' , 277  ) ;
			}
		}
		[System.Runtime.CompilerServices.IndexerName("Chars")]
		public char this[int index]
		{
			get
			{
				return SubjectAltName.j<StringBuilder>(builder.Text, index,  517 , 'ɰ' ) ;
			}
		}
		
		/// <summary>
		/// Chains to the parameterless constructor first so that builder.Text exists before
		/// AppendBytes writes into it.
		/// </summary>
		public TextBuffer(byte[] bytes) : this()
		{
			this.AppendBytes(bytes);
		}
		
		public TextBuffer(string text) : this()
		{
			this.AppendString(text);
		}
		/// <summary>
		/// The field initializer runs before every constructor body, including the capacity
		/// constructor that does not chain to this().
		/// </summary>
		private Accumulator.TextBuffer builder = new  Accumulator.TextBuffer();
		public TextBuffer()
		{
			builder.Text = new System.Text.StringBuilder();
		}
		
		public TextBuffer(int capacity)
		{
			builder.Text = new System.Text.StringBuilder(capacity);
		}
		
		public void SetLength(int length)
		{
			this.Length = length;
		}
		
		public virtual TextBuffer AppendByte(byte value)
		{
			VersionedDataSequence.S<StringBuilder>(builder.Text , value ,  'ț' , 'Ȑ' ) ;
			
			return this;
		}
		
		public virtual TextBuffer AppendObject(object value)
		{
			return this.AppendString(PrimaryChannel.ConvertToString<object>(value, 850, '̙'));
		}
		
		public virtual TextBuffer AppendBuffer(TextBuffer value)
		{
			return this.AppendString(PrimaryChannel.ConvertToString<object>(value, 386, 'ǉ'));
		}
		
		public virtual TextBuffer AppendBytes(byte[] bytes)
		{
			
			return (TextBuffer)this.AppendByteRange(bytes, 0,  bytes.Length );
		}
		
		/// <summary>
		/// Each call decodes only its own range with the default encoding's GetChars, so no decoder
		/// state is carried from one call to the next.
		/// </summary>
		public virtual TextBuffer AppendByteRange(byte[] bytes, int offset, int count)
		{
			builder.Text.Append(TextCodec.DefaultEncoding().GetChars(bytes, offset, count));
			
			return (TextBuffer)this;
		}
		
		public virtual TextBuffer AppendString(string value)
		{
			GcmCipher.M<string , StringBuilder>(builder.Text , value , '˒' ,  706  ) ;
			return this;
		}
		
		public virtual TextBuffer AppendChar(char value)
		{
			CharAppender.D<StringBuilder>(builder.Text , value , 'è' , 136 ) ;
			return this;
		}
		
		public virtual TextBuffer InsertString(int index, string value)
		{
			ConfigSet.E<StringBuilder, string>(builder.Text , index , value , 'ƭ' , 'ǁ' ) ;
			return this;
		}
		
		/// <summary>
		/// end is exclusive; the call is given a start and a count, so Remove(2, 5) passes count 3.
		/// </summary>
		public virtual TextBuffer Remove(int start, int end)
		{
			SafeBag.K<StringBuilder>(builder.Text ,  start , end - start , 437 , 'Ǘ' ) ;
			return this;
		}
		
		public virtual TextBuffer AppendCharRange(char[] chars , int offset, int count)
		{
			builder.Text.Append(chars , offset , count);
			return (TextBuffer)this;
		}
		
		public char CharAt(int index)
		{
			
			return SubjectAltName.j<StringBuilder>(builder.Text ,  index ,  579 , 'ȶ' ) ;
		}
		
		public void SetCharAt(int index, char value)
		{
			PgpMessageUtil.t<StringBuilder>(builder.Text, index, value, 748, 682);
		}
		
		public virtual byte[] ToBytes()
		{
			
			return (byte[])TextCodec.EncodeDefault(this.ToString());
		}
		
		public override string ToString()
		{
			
			return builder.Text.ToString();
		}
		
		/// <summary>
		/// The copy is built from a new string, so the duplicate gets its own builder and later
		/// edits to either buffer do not reach the other.
		/// </summary>
		public TextBuffer Duplicate()
		{
			char[] chars = builder.Text.ToString().ToCharArray();
			Asn1StatusWriter.s<Array>(chars, '¢', 147);
			return new TextBuffer( new String(chars));
		}
		
		/// <summary>
		/// Unlike Remove, start and end are passed through as given rather than turned into a
		/// count.
		/// </summary>
		public string Substring(int start, int end)
		{
			return PgpRevocation.T<StringBuilder>(builder.Text, start, end, 153, '\u0093') as string;
		}
		
		/// <summary>
		/// Each search first builds a full string from the builder; not-found results come back as
		/// -1 from string.IndexOf.
		/// </summary>
		public int IndexOf(string value)
		{
			return builder.Text.ToString().IndexOf(value);
		}
		
		public int LastIndexOf(string value)
		{
			return builder.Text.ToString().LastIndexOf(value);
		}
		
		public int IndexOfFrom(string value, int startIndex)
		{
			return builder.Text.ToString().IndexOf(value, startIndex);
		}
		
		/// <summary>
		/// Acts only when 0 &lt;= start &lt; end &lt;= Length, and otherwise returns unchanged
		/// without an error; for example, on a 6-character buffer ReplaceRange(1, 3, "XY") passes
		/// count 2 to the removal call and then gives start 1 and "XY" to the insert call. Because
		/// start must be below end, the method cannot be used for a pure insert.
		/// </summary>
		public TextBuffer ReplaceRange(int start, int end, string value)
		{
			if (start >= 0 && start < end && end <= builder.Text.Length)
			{
				SafeBag.K<StringBuilder>(builder.Text, start, end - start, 226, '\u0080');
				ConfigSet.E<StringBuilder, string>(builder.Text, start, value, 'ɯ', 'ȃ');
			}
			return this;
		}

        /// <summary>
        /// Both values are cast through object to string, so a non-string argument throws
        /// InvalidCastException.
        /// </summary>
        internal static bool MatchesPattern<T0, T1>(T1 input, T0 pattern, RegexOptions options, char check1, short check2) where T0 : class where T1 : class
        {
			return Regex.IsMatch((string)(object)input, (string)(object)pattern, options);
		}
		
	}
}

namespace Asn1Codec
{
	/// <summary>
	/// Thin wrapper over a Stream; the buffer and position fields are left unused here and are used
	/// by ReadAheadStream for its own read-ahead bytes.
	/// </summary>
	class StreamBase
	{
		protected internal Stream stream;
		internal byte[] buffer;
		internal int position;
		
		internal StreamBase(Stream source)
		{
			this.stream = source;
		}
		
		/// <summary>
		/// The default backing store is a MemoryStream, which is what lets ToArray return content.
		/// </summary>
		internal StreamBase() : this(new MemoryStream())
		{
		}
		
		/// <summary>
		/// After the write the stream position sits at the end of the written bytes, so Size
		/// returns 0 until the position is moved back.
		/// </summary>
		internal StreamBase(string text) : this(new MemoryStream())
		{
			this.WriteString(text);
		}
		
		internal StreamBase(byte[] bytes) : this(new MemoryStream())
		{
			this.WriteBytes(bytes);
		}
		
		/// <summary>
		/// Both conversions map null to null; a non-null StreamBase converts to the Stream it
		/// wraps, and a non-null Stream converts to a new wrapper.
		/// </summary>
		public static implicit operator Stream(StreamBase source)
		{
			Stream result;
			if (source != null)
			{
				result = source.stream;
			}
			else
			{
				
				result =  null;
			}
			
			return result;
		}
		
		public static implicit operator StreamBase(Stream source)
		{
			StreamBase result;
			if (source == null)
			{
				result =  null;
			}
			else
			{
				result = new StreamBase(source);
			}
			return result;
		}
		
		public virtual bool HasData()
		{
			
			return EncryptedDataWriter.IsStreamSeekable<Stream>(stream, 'é', '\u008A');
		}
		
		public virtual int Size()
		{
			// Remaining unread bytes: Length 100 and Position 40 give 60. The AND with 268435455
			// is applied before the cast to int.
			return (int)(stream.Length - stream.Position & 268435455L);
		}
		
		public virtual long Seek(long offset)
		{
			
			// The offset is relative to the current position, so Seek(-4) moves back four bytes.
			return stream.Seek(offset, SeekOrigin.Current);
		}
		
		public virtual int ReadByte()
		{
			return stream.ReadByte();
		}
		
		public virtual int Read(byte[] bytes)
		{
			return this.ReadBytes(bytes, 0, bytes.Length);
		}
		
		/// <summary>
		/// A zero-byte read is reported as -1, so callers test for -1 rather than 0 to detect the
		/// end.
		/// </summary>
		public virtual int ReadBytes(byte[] bytes, int offset, int count)
		{
			int num = stream.Read(bytes, offset, count);
			return (num == 0) ? -1 : num;
		}
		
		public virtual void WriteString(string text)
		{
			this.WriteBytes(TextCodec.EncodeDefault(text));
		}
		
		/// <summary>
		/// The cast keeps only the low 8 bits, so 0x1FF is written as 0xFF, and a long of 256 in
		/// WriteLongAsByte is written as 0.
		/// </summary>
		public virtual void WriteIntAsByte(int value)
		{
			stream.WriteByte((byte)value);
		}

		public virtual void WriteLongAsByte(long value)
		{
			stream.WriteByte((byte)value);
		}

		public virtual void WriteCharAsByte(char value)
		{
			stream.WriteByte((byte)value);
		}

		public virtual void WriteRange(byte[] bytes, int offset, int count)
		{
			stream.Write(bytes, offset, count);
		}
		
		public virtual void WriteBytes(byte[] bytes)
		{
			this.WriteRange(bytes, 0, bytes.Length);
		}
		
		public virtual byte[] ToArray()
		{
			// Returns the whole MemoryStream content regardless of the current position; any other
			// kind of stream gives null.
			return (stream is MemoryStream) ? ((MemoryStream)stream).ToArray() : null;
		}
		
		public virtual void Close()
		{
			if (stream != null)
			{
				stream.Close();
			}
		}
		
		public virtual void Flush()
		{
			stream.Flush();
		}

		internal static int NegotiateSecurityContext<T0>( byte[] input, SecBuffer[] buffers,  uint flags, T0 credentials, bool isServer, int dataRep, int count, ref SecBuffer output, ref SecHandle context, ref uint contextAttributes, ref ulong expiry, short check1,  char check2) where T0 : SecHandle
		{
			return SSLSockFilter.GetSecurityContext(input, buffers, flags, credentials, isServer, dataRep, count, ref output, ref context, ref contextAttributes, ref expiry);
		}
	}
}

namespace Asn1Codec
{   
	/// <summary>
	/// MemoryStream over the caller's array: writes land in that array and cannot grow past its
	/// length.
	/// </summary>
	internal sealed class ByteArrayStream : StreamBase
	{
		internal ByteArrayStream(byte[] bytes) : base(new MemoryStream(bytes))
		{
		}
		
		internal ByteArrayStream(byte[] bytes, int offset, int count) : base(new MemoryStream(bytes, offset, count))
		{
		}
		
		internal sealed class Segment
		{
			internal int Offset;
			internal int Count;
		}
	}
}

namespace Asn1Codec
{
	sealed class FileReadStream : StreamBase
	{
		internal FileReadStream(FileSource source) : this(source.Ab())
		{
		}
		
		internal FileReadStream(string path)
		{
			try
			{
				this.stream = FileSource.O(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			catch (Exception ex)
			{
				// Any failure while opening is rethrown as IOException, keeping the original
				// message and the original exception as the inner exception.
				throw new System.IO.IOException(ex.Message, ex);
			}
		}
	}
}

namespace Asn1Codec
{
	/// <summary>
	/// Keeps pushed-in bytes in buffer, starting at position with count bytes unread; reads take
	/// from these bytes before they touch the stream.
	/// </summary>
	sealed class ReadAheadStream : StreamBase
	{
		private int count;
		
		internal ReadAheadStream(StreamBase source) : this(source, 1024)
		{
		}
		
		/// <summary>
		/// source reaches the base constructor through the implicit conversion to Stream, so reads
		/// go straight to its underlying stream and not through any overrides on source.
		/// </summary>
		internal ReadAheadStream(StreamBase source, int size) : base(source)
		{
			base.buffer = new byte[size];
			this.position = 0;
			this.count = 0;
		}
		
		public override int ReadByte()
		{
			int result;
			if (this.count > 0)
			{
				result = this.ReadBufferedByte();
			}
			else
			{
				result = base.ReadByte();
			}
			return result;
		}
		
		/// <summary>
		/// While buffered bytes remain, a read is served only from them and is not topped up from
		/// the stream, so it can return fewer bytes than asked for.
		/// </summary>
		public override int ReadBytes(byte[] bytes, int offset,  int length)
		{
			int result;
			if (this.count > 0)
			{
				result = this.ReadBuffered(bytes, offset, length);
			}
			else
			{
				result = base.ReadBytes(bytes, offset, length);
			}
			return result;
		}
		
		/// <summary>
		/// Counts the unread buffered bytes plus the bytes left in the stream.
		/// </summary>
		public override int Size()
		{
			return count + base.Size();
		}
		
		private int ReadBufferedByte()
		{
			this.count--;
			int result;
			result = base.buffer[ this.position++ ] ;
			return (int)result;
		}
		
		private int ReadBuffered(byte[] bytes, int offset, int length)
		{
			length = ClampHelper.d(count , length , '͘' , 881 ) ;
			ServerEventForwarder.o<Array, Array>(base.buffer, this.position, bytes, offset, length, 996, '\u03b3');
			// position and count move by the length returned from the call above, so buffered
			// bytes are consumed in order.
			this.position += length;
			count -= length;
			return (int)length;
		}
		
		public int WriteSingle(int value)
		{
			int result;
			byte[] single = new byte[1];
			single[0] = (byte)value;
			this.WriteBuffer(single);
			// Returns the argument unchanged, not the stored byte: 300 is stored as 44 but 300 is
			// returned.
			result = value;
			return result;
		}
		
		public int WriteBuffer(byte[] bytes)
		{
			return this.FillBuffer(bytes, 0, bytes.Length);
		}

		public int FillBuffer(byte[] bytes, int offset, int length)
		{
			// The first call is given the count unread bytes at position with destination offset
			// 0, which is why position is then reset to 0; the second call is given destination
			// offset count, so new bytes follow the unread ones.
			ServerEventForwarder.o<Array, Array>(base.buffer, this.position, base.buffer, 0, count, 278, 'Ł');
			this.position = 0;
			ServerEventForwarder.o<Array, Array>(bytes, offset, base.buffer, count, length, 486, 'Ʊ');
			count += length;
			int result = length;
			return result;

		}

        internal static void PutByte<T0>(T0 target, byte value, char check1, short check2) where T0 : Stream
        {
			target.WriteByte(value);
		}

        internal static void ClearPrefixes<T0>(T0 prefixes, char check1, short check2) where T0 : HttpListenerPrefixCollection
        {
			prefixes.Clear();
		}
	}
}

namespace Asn1Codec
{
	internal sealed class ResettableStream : StreamBase
	{
		internal static int[] IntTable;

		public ResettableStream()
		{
		}
		
		public long Length()
		{
			return stream.Length;
		}
		
		/// <summary>
		/// Hides the base Flush and returns the stream contents; a call through a StreamBase
		/// reference still reaches the base Flush.
		/// </summary>
		public new byte[] Flush()
		{
			return ToArray();
		}
		
		public void Reset()
		{
			// Moving to position 0 and truncating to length 0 means the next write starts a fresh,
			// empty content.
			stream.Seek(0L, SeekOrigin.Begin);
			stream.SetLength(0L);
		}
	}
}

namespace Asn1Codec
{
	internal sealed class TextStream : StreamBase
	{
		internal TextStream()
		{
		}
		
		public override string ToString()
		{
			
			// Decodes the whole written content with the default encoding, whatever the current
			// position is.
			byte[] bytes = ToArray();
			return (string)TextCodec.DefaultEncoding().GetString(bytes, 0, bytes.Length);
		}

        internal static bool IsDaylight<T0>(T0 zone, DateTime time, short check1,  char check2) where T0 : TimeZone
        {
			return zone.IsDaylightSavingTime(time);
		}

        internal static void CloseSocket<T0>(T0 socket, short check1, short check2) where T0 : Socket
        {
			socket.Close();
		}
	}
}

namespace Asn1Codec
{
	internal sealed class CharArrayReader
	{
        private int position = 0;
		private VersionedDataSequence.CharBuffer buffer = new  VersionedDataSequence.CharBuffer();

		public CharArrayReader(string text)
		{
			
			// A null text becomes an empty array, so every read then reports the end at once.
			buffer.Characters = text != null ? text.ToCharArray() : new char[0];
		}
		
		public int Length()
		{
			
			return buffer.Characters.Length;
		}
		
		private int ReadChars(char[] chars, int offset, int count)
		{
            int result;
			if (position >= buffer.Characters.Length)
			{
				result = -1;
			}
			else
			{
				// Shortens the request to what remains; for example, 10 characters at position 7
				// with count 5 gives count 3.
				if (position + count > buffer.Characters.Length)
				{
					count = buffer.Characters.Length - position;
				}

				ServerEventForwarder.o<Array, Array>(buffer.Characters, position, chars, offset, count, 234, '½');
				position += count;
				result = count;
			}
			return result;
		}
		
		public int ReadInto(byte[] bytes, int offset, int count)
		{
			char[] array = new char[count];
			// At the end nothing is passed on and -1 is returned; otherwise the chars that were
			// read, and only that many, are given to the call below together with the byte array.
			count = this.ReadChars(array, 0, count);
            int result;
			if (count == -1)
			{
				result = -1;
			}
			else
			{
				ServerEventForwarder.o<Array, Array>(array, 0, bytes, offset, count, 215, '\u0080');
				result = count;
			}
			return result;
		}
		
		public int ReadByte()
		{
			// Keeps only the low 8 bits of each char, so 'é' (233) stays 233 while U+0141 becomes
			// 65; -1 marks the end.
			return (position < buffer.Characters.Length) ? ( buffer.Characters[position++] & 255) : -1;
		}

		internal sealed class ReaderState
		{
			internal EcDomainParameters state;

			internal ReaderState()
			{
			}
		}
	}
}
