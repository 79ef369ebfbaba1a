/*
 * Wraps a System.IO.Stream behind virtual read, write and seek methods. By default every call goes
 * straight to BaseStream; the parameterless, string and byte-array constructors back it with a new
 * MemoryStream. FileReader and SplitFileWriter override these methods to route data through
 * InnerStream, and keep FileName, RenameCount, Path and Attempts for part numbering. The base
 * methods here touch only BaseStream, and implicit conversions let a wrapper and a Stream stand in
 * for each other.
 */
using System;
using System.IO;
using FeedContext = Asn1Codec.RequestContext;

namespace Ciphers
{
	internal class StreamWrapper
	{
		
		/// <summary>
		/// Base Stream object for all internal streams.
		/// </summary>
		protected internal System.IO.Stream BaseStream;  // internal stream

		internal static char[] LookupChars;

		internal byte[] Buffer = null;

		/// <summary>
		/// If true, an existing file may be overwritten.
		/// </summary>
		internal bool Overwrite;

		/// <summary>
		/// File name (pattern) the stream was created with.
		/// </summary>
		internal String FileName = null;

		/// <summary>
		/// Current part number
		/// </summary>
		internal int RenameCount = 0;

		/// <summary>
		/// Stream of the current part.
		/// </summary>
		internal StreamWrapper InnerStream = null;

		/// <summary>
		/// File name used to open further parts.
		/// </summary>
		internal String Path = null;

		/// <summary>
		/// Number of parts opened so far.
		/// </summary>
		internal int Attempts = 0;

		internal ByteReader Owner = null;

		internal int Offset;

		internal int Limit;

		internal int Start2 = 0;

		internal int Step = 0;

		internal bool[] Marks;
		internal int Index = 0;
		internal char[] CharBuffer; 
		
		internal char[] CharScratch;
		
		internal int[] Codes;
		internal int[][] CodeTable;
		internal int[][] Tables;
		internal int Total;
		internal int Count;
		internal int StateFlag;
		internal System.Security.Cryptography.SymmetricAlgorithm Cipher;
		
		internal long Position = (long)0;
		internal int Size = 0;
		
		internal string Label = null;

		internal FeedContext Options = null;
		
		internal StreamWrapper(System.IO.Stream i) {
			
			BaseStream = i;
		}
		
		internal StreamWrapper() : this(new MemoryStream())
		{}
		
		internal StreamWrapper(string i) : this(new MemoryStream())
		{
			// The text is written through the virtual Write(string), which encodes it with
			// ByteConverter.EncodeDefault before it reaches the MemoryStream.
			Write(i);
		}
		
		internal StreamWrapper(byte[] i) : this(new System.IO.MemoryStream())
		{
			Write(i);
		}
		/// <summary> Implicit cast from StreamWrapper to System.IO.Stream
		/// 
		/// </summary>
		public static implicit operator System.IO.Stream(StreamWrapper p1)
		{
			object tempObject;
			// Only BaseStream comes back, so a subclass that overrides the read and write methods
			// is bypassed after this conversion; null maps to null.
			tempObject = (p1 != null)?p1.BaseStream:null;
			return (System.IO.Stream) tempObject;
		}
		/// <summary> Implicit cast from System.IO.Stream to StreamWrapper
		/// 
		/// </summary>
		public static implicit operator StreamWrapper(System.IO.Stream p1)
		{
			object tempObject;
			// Each conversion makes a new wrapper around the same stream, so two conversions of
			// one stream give distinct wrappers.
			tempObject = (p1 == null)?null:new StreamWrapper(p1);
			return (StreamWrapper) tempObject;
		}
		
		public virtual bool CanRead()
		{
			bool tempIsAvailable;
			tempIsAvailable = Md5Hasher.IsStreamSeekable<System.IO.Stream> (BaseStream, 549, 'Ȃ');
			return tempIsAvailable;
		}
		
		public virtual int Available()
		{
			int tempLength;
			// Length minus position is ANDed with 268435455 (the low 28 bits) before the int cast,
			// so the result is never negative.
			tempLength = ((int) (StreamKeyTransform.GetStreamLength<System.IO.Stream> (BaseStream, 'Ϧ', 906) - SubjectAltNameExtension.GetPosition<System.IO.Stream> (BaseStream, 698, 655) & 268435455L));
			return tempLength;
		}
		
		public virtual long Seek(long i)
		{
			long tempSkip;
			// The offset is relative to the current position, not to the start of the stream.
			tempSkip = (PatternFilter.SeekStream<System.IO.Stream>(BaseStream, i, System.IO.SeekOrigin.Current, 716, 699));
			return tempSkip;
		}
		
		public virtual int ReadByte()
		{
			int tempReadInt;
			tempReadInt = (StreamByteReader.ReadStreamByte<System.IO.Stream> (BaseStream, 333, 297));
			
			return tempReadInt;
		}
		
		public virtual int Read(byte[] i)
		{
			int tempReadByteArray;
			tempReadByteArray = ReadBlock(i, 0, i.Length);
			return tempReadByteArray;
		}
		
		public virtual int ReadBlock(byte[] i, int j, int g)
		{
			int tempReadByteArrayIntInt;
			int count = RdnSequenceEncoder.ReadFromStream<System.IO.Stream> (BaseStream, i, j, g, 913, 'ΰ');
			// A read of zero bytes is reported as -1, so callers treat it as end of stream; this
			// includes a request with g = 0.
			tempReadByteArrayIntInt = (count == 0) ? -1 : count;
			return tempReadByteArrayIntInt;
		}
		
		public virtual void Write(string i)
		{
			Write(ByteConverter.EncodeDefault(i));
		}
		
		public virtual void Write(int i)
		{
			// Only the low byte is written: Write(321) writes 65. The long and char overloads
			// below truncate the same way.
			ByteWriter.H<System.IO.Stream> (BaseStream, (byte) i, 316, 'Ź');
		}
		
		public virtual void Write(long i)
		{
			ByteWriter.H<System.IO.Stream> (BaseStream, (byte) i, 894, '̻');
		}
		
		public virtual void Write(char i)
		{
			ByteWriter.H<System.IO.Stream> (BaseStream, (byte) i, 815, 'ͪ');
		}
		
		public virtual void WriteRange(byte[] i, int j, int g)
		{
			// A zero-length array with zero offset and count returns without touching BaseStream.
			if ((i != null) && (i.Length == 0) && (g == 0) && (j == 0))
				return ;
			SequenceState.WriteChunk<System.IO.Stream> (BaseStream, i, j, g, 899, 986);
		}
		
		public virtual void Write(byte[] i)
		{
			WriteRange(i, 0, i.Length);
		}
		
		public virtual byte[] ToArray()
		{
			System.Array tempGetContents;
			// Contents are only available for a MemoryStream; any other BaseStream gives null.
			tempGetContents = ((BaseStream is System.IO.MemoryStream)?ByteBufferStream.ToByteArray<System.IO.MemoryStream> ((System.IO.MemoryStream) BaseStream, 614, 539):null);
			return (byte[]) tempGetContents;
		}
		
		public virtual void Flush()
		{
			if (BaseStream != null)
			{
				// Flush and Finish hand BaseStream to the same CloseStream helper; only Flush
				// skips the call when BaseStream is null.
				MelmeTro.AppOps.Compile.CloseStream<System.IO.Stream>(BaseStream, 818, 884);
			}
		}
		
		public virtual void Finish()
		{
			MelmeTro.AppOps.Compile.CloseStream<System.IO.Stream> (BaseStream, 475, 412);
		}
	}
}
