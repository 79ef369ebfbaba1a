/*
 * Wraps a System.IO.Stream so codec code reads and writes through virtual methods that forward to
 * BaseStream. Derived adapters such as BufferedStreamReader override these methods and use the
 * shared fields declared here. Implicit conversions move between adapters, Streams and
 * OutputStreams, with null kept as null. The parameterless, string and byte[] constructors back
 * the adapter with a new MemoryStream, which ToArray needs in order to return anything.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace Asn1Codec
{
	internal partial class StreamAdapter
	{
		
		public static implicit operator System.IO.Stream(StreamAdapter n)
		{
			return n != null ? n.BaseStream : null;
		}
		
		/// <summary>
		/// Each conversion wraps the stream in a new adapter, so converting the same Stream twice
		/// gives two adapters sharing one stream.
		/// </summary>
		public static implicit operator StreamAdapter(System.IO.Stream n)
		{
			return n == null ? null : new StreamAdapter(n);
		}
		
		/// <summary>
		/// The codec streams (OutputStream) take an adapter through AdapterOutputStream; the
		/// explicit conversion gives the adapter back.
		/// </summary>
		public static implicit operator OutputStream(StreamAdapter n)
		{
			return n == null ? null : new AdapterOutputStream(n);
		}

		public static explicit operator StreamAdapter(OutputStream n)
		{
			// Any OutputStream that is not an AdapterOutputStream throws InvalidCastException
			// here.
			return n == null ? null : ((AdapterOutputStream)n).adapter;
		}

		public virtual bool IsAvailable()
		{
			return BitWriter2.l(this.BaseStream, 1014, 935);
		}
		
		public virtual int ReadLength()
		{
			// The difference of the two stream values is masked with 0x7FFFFFFF, so the result is
			// never negative: 800 stays 800, while -1 becomes 2147483647.
			int n = (int)(StreamHelper.x<Stream>(this.BaseStream, 421, 415) - (long)((ulong)(ExplicitElement.GetStreamLength(this.BaseStream, 197, 227))) & 2147483647);
			return n;
		}
		
		public virtual long Seek(long n)
		{
			return execmodel.ScalarSubQuery.SeekStream<Stream>(this.BaseStream, n, SeekOrigin.Current, 'á', 206);
		}
		
		public virtual int ReadByte()
		{
			return PassthroughInputStream.K(this.BaseStream, 207, '§');
		}
		
		public virtual int Read(byte[] n)
		{
			return ReadBlock(n, 0, n.Length);
		}
		
		public virtual int ReadBlock(byte[] n, int o, int v)
		{
			int z = StreamFileHelper.ReadBlock(this.BaseStream, n, o, v, 968, 924);
			// A zero count becomes -1, which BufferedStreamReader treats as end of data.
			return z == 0 ? -1 : z;
		}
		
		public virtual void WriteString(string n)
		{
			WriteBytes(BufferHelper.Ux(n));
		}
		
		public virtual void WriteByte(int n)
		{
			// The cast keeps only the low 8 bits, so 300 is written as 44.
			StoreEntry.WriteByteTo(this.BaseStream, (byte)n, '\u001B', 53);
		}
		
		public virtual void WriteLong(long n)
		{
			StoreEntry.WriteByteTo(this.BaseStream, (byte)n, '\u001E', 48);
		}
		
		public virtual void WriteChar(char n)
		{
			// Only the low byte of the char is written, so characters above U+00FF lose their high
			// byte.
			StoreEntry.WriteByteTo(this.BaseStream, (byte)n, 'ͺ', 852);
		}
		
		public virtual void WriteRange(byte[] n, int o, int v)
		{
			ChunkWriter.WriteChunks(this.BaseStream, n, o, v, 772, 861);
		}
		
		public virtual void WriteBytes(byte[] n)
		{
			WriteRange(n, 0, n.Length);
		}
		
		public virtual byte[] ToArray()
		{
			// Null unless BaseStream is a MemoryStream.
			System.Array n = (object)this.BaseStream is System.IO.MemoryStream ? PreferredHashAlgorithmsPacket.y((System.IO.MemoryStream)((System.IO.Stream)this.BaseStream), 72, 40) : (System.Array)null;
			return (object)n as byte[];
		}
		
		public virtual void Close()
		{
			// A null BaseStream makes Close do nothing.
			bool n = this.BaseStream == null;
			if (!n)
			{
				Guard.Close(this.BaseStream, 767, 741);
			}
		}
		
		public virtual void Flush()
		{
			ValueHelper2.FlushStream(this.BaseStream, 'ɓ', 624);
		}

		internal static void WriteText<T0, T1>(T0 n, T1 o, char v, int z) where T0 : System.IO.TextWriter where T1 : class
		{
			n.Write((string)(object)o);
		}

		protected internal System.IO.Stream BaseStream;

		/// <summary>
		/// InnerStream, Buffer, BufferLength and BufferPosition hold the wrapped adapter and the
		/// refill buffer state of BufferedStreamReader.
		/// </summary>
		internal StreamAdapter InnerStream;

		internal byte[] Buffer;

		internal int BufferLength;

		internal int BufferPosition;

		internal StreamAdapter Successor;

		internal int Mark;

		internal int Remaining;

		internal long Position;

		internal long StreamLength;

		internal MimeMultipartWriter Codec;

		internal bool IsFinished;

		internal int Mode;

		internal byte[] Key;

		internal long Digest;

		internal StreamAdapter Sibling;

		internal ICryptoTransform Transform;

		internal byte[] InitVector;

		internal int Offset;

		internal int Capacity;

		internal bool IsReading;

		internal StreamAdapter Chained;

		internal byte[] Scratch;

		internal int Pending;

		internal int Counter;

		internal CompressedDataPacket Handler;

		internal int Depth;

		internal int Step;

		internal bool IsEof;

		internal int Index;

		internal byte[] Table;

		internal Base64Decoder Reader;

		internal StreamAdapter Wrapper;

		internal int Shift;

		internal string Name;

		internal bool IsEncrypted;

		internal bool IsCompressed;

		internal byte[] Header;

		internal IStreamFinalizer Profile;

		internal int Width;

		internal char[] Chars;

		internal int[][] Tables;

		internal StreamAdapter Owner;
		
		internal StreamAdapter(System.IO.Stream n)
		{
			BaseStream = n;
		}
		
		internal StreamAdapter() : this(new System.IO.MemoryStream())
		{
		}
		
		internal StreamAdapter(string n) : this(new System.IO.MemoryStream())
		{
			WriteString(n);
		}
		
		/// <summary>
		/// Copies n into a new MemoryStream through WriteBytes, so a null n throws when n.Length is
		/// read.
		/// </summary>
		internal StreamAdapter(byte[] n) : this(new System.IO.MemoryStream())
		{
			WriteBytes(n);
		}
	}
}
