/*
 * Sequential BER reader and buffered writer in one class. The reader constructors wrap a byte
 * array. ReadHeader and ReadLength set Tag, Length and Indefinite for the element at Position, and
 * the Read decoders consume its content, throwing code 447 when bytes run out before Limit and 446
 * on malformed content. OpenNested and SkipEndMarker work as a pair to walk indefinite-length
 * constructed elements, with the nested reader passing its position back to Parent. The
 * parameterless constructor makes a writer whose Write methods append to an in-memory buffer,
 * which BuildEncoded can wrap in a tagValue header.
 */
using	System;
using	System.Text;

namespace	SqlFunctions
{
    
    /// <summary>
    /// Reads and writes ASN.1 BER encoded data.
    /// </summary>
	
    sealed class Asn1Stream
	{
		/// <summary>
		/// Bytes being read; Compact swaps in only the current element's content.
		/// </summary>
		protected internal byte[] Data = SessionBase.EmptyBytes;

		protected internal int Position = 0;

		/// <summary>
		/// skipOffset and skipIndex record where SkipElements last stopped, so moving to a higher
		/// index skips only the elements in between.
		/// </summary>
		private int skipOffset = 0;

		private int skipIndex = 0;

		/// <summary>
		/// Reads stop at Limit rather than at Data.Length; OpenNested narrows it to the end of a
		/// definite-length parent.
		/// </summary>
		protected internal int Limit = 0;

		protected internal int Tag = 0;

		protected internal int Length = 0;

		protected internal bool Indefinite = false;

		/// <summary>
		/// Copied from the parent's Indefinite when a nested reader is opened. It decides whether
		/// SkipEndMarker steps over a 00 00 marker and how HasNextElement checks bounds.
		/// </summary>
		protected internal bool ParentIndefinite = false;

		protected internal bool IsEndOfContents = false;

		/// <summary>
		/// Tag that BuildEncoded and WriteElement wrap around the written buffer; 0 means no header
		/// is added.
		/// </summary>
		private int tagValue = 0;

		/// <summary>
		/// Only the parameterless writer constructor creates this; reader instances leave it null.
		/// </summary>
		private MemoryBuffer buffer = null;

		protected internal Asn1Stream Parent = null;

		internal bool Definite = true;

		/// <summary>
		/// Becomes positive once an indefinite-length block has been written, which forces
		/// BuildEncoded to use an indefinite header too.
		/// </summary>
		internal int ExtraLength = 0;

		
		///<summary>Creates a reader over the given data that belongs to a parent reader.</summary>
		internal Asn1Stream(byte[] data,int tag,Asn1Stream parent)
		{
			Data = data;
			tagValue = tag;
			ParentIndefinite = parent.Indefinite;
			Limit = data.Length;
			this.Parent = parent;
		}

		internal Asn1Stream(byte[] data, int tag)
		{
			Data = data;
			tagValue = tag;
			Limit = data.Length;
		}
		
		internal Asn1Stream(byte[] data)
		{
			Data = data;
			Limit = data.Length;
		}
		
		internal int GetTagValue()
		{
			int value = tagValue;
			return	value;
		}

		///<returns>The tag of the element last read.</returns>
		internal int GetTag()
		{
			int value = Tag;
			return	value;
		}
		
		/// <summary>
		/// True when HasNextElement finds no further element; ReadContentBytes loops while this is
		/// false.
		/// </summary>
		internal bool HasMore()
		{
			bool value = !this . HasNextElement ();
			return	value;
		}
		
		///<summary>Checks whether a further element follows, without moving the read position.</summary>
		
		protected internal bool HasNextElement()
		{
            // Position, Length and Tag are saved here and restored below, so the probe does not
            // move those.
            int position = Position;
            int length = Length;
            int tag = Tag;
			bool result;
			try
			{
				bool cmpVal = Position >= Limit;
				if(!cmpVal)
				{
					ReadHeader();
					cmpVal = !IsEndOfContents;
					if(!cmpVal)
					{
						result = false;
					}
					else
					{
						// Inside an indefinite parent, any header that is not a marker counts.
						// Otherwise the content must fit in Data: Position 10 with Length 5 needs
						// Data.Length of at least 15.
						cmpVal = !ParentIndefinite;
						if(!cmpVal)
						{
							result = true;
						}
						else
						{
							result = (Position + Length - 1 < Data.Length);
						}
					}
				}
				else
				{
					result = false;
				}
			}
			catch (AuthException exception)
			{
				// Running out of data (code 447) only means no element follows; any other decoding
				// error propagates.
				bool cmpVal = !(exception.GetCode() == 447);
				if(!cmpVal)
				{
					result = false;
				}
				else
				{
					throw exception;
				}
			}

			Position = position;
			Length = length;
			Tag = tag;

			bool hasNext = result;

			return hasNext;

		}

		
		///<summary>Replaces the data with the content of the current element.</summary>
		
		internal	void	Compact()
		{
			// Afterwards Position 0 is the first nested element, and the skip cache restarts from
			// there.
			ReadHeader();
			byte[] content;
			bool cmpVal = ((Position + Length) <= Data.Length);
			if(!cmpVal)
			{
				throw new AuthException(447, "No more data.");
			}
			content = new byte[Length];
			ArrayUtils.g(Data, Position, content, 0, Length);
			Data = content;
			Limit = Length;
			Position = skipOffset = skipIndex = 0;
		}

		
		
		///<summary>Converts an array of integers to an OID string separated by dots.</summary>
		
		
		internal	static	string	FormatOid(int[] arcs)
		{
            StringBuilder sb = new StringBuilder();
			int num = arcs.Length;
			int index;
			for (index = 0; index < num; index++)
			{
				// Arcs print as unsigned 32-bit numbers, so -1 appears as 4294967295; {1, 2, 840}
				// becomes "1.2.840".
				sb.Append(((long) ((ulong) arcs[index])) & 4294967295L);
				bool cmpVal = index < (num - 1);
				if(cmpVal)
				{
					sb.Append('.');
				}
			}
			string value = sb.ToString();
			return	value;
		}

		
		///<summary>Reads the content of the current element as a new reader.</summary>
		
		internal	Asn1Stream	ReadSubStream()
		{
			Asn1Stream value = new Asn1Stream(this.ReadContentBytes(), Tag);
			return	value;
		}

		
		///<summary>Reads the content of the element at the given index as a new reader.</summary>
		
		internal	Asn1Stream	ReadChunk(int index)
		{
			Asn1Stream value = new Asn1Stream(this.ReadElementBytes(index), Tag);
			return	value;
		}

		
		///<summary>Decodes the current element as an integer of up to 4 bytes.</summary>
		
		internal int ReadInteger()
		{
			// Longer content is accepted only when the extra leading bytes are zero, so 00 00 00
			// 00 FF reads as 255. The sign then comes from the first of the last four bytes.
			this.ReadHeader();

			int index;
			int number;
			int result;

			bool cmpVal = Length <= 4;

			if(!cmpVal)
			{
				for(index=0;index < (Length - 4);index++)
				{
					cmpVal = (this.ReadByte() == 0);
	
					if(!cmpVal)
					{
						throw new AuthException(446, "Error decoding.");
					}
				}
			}

			number = (((this.PeekByte() & 128) != 0) ? -1 : 0);
	
			for(index = 0;index < Math.Min(Length, 4);index++)
			{
				number = (number << 8) | this.ReadByte();
			}

			result = number;

			return result;
		}
		
		///<summary>Reads the content bytes of the element at the given index.</summary>
		
		internal	byte[]	ReadElementBytes(int index)
		{
			this.SkipElements(index);
			byte[] value = this.ReadContentBytes();
			return	value;
		}

		
		///<summary>Opens a reader over the elements nested in the current constructed element.</summary>
		
		protected internal	Asn1Stream	OpenNested()
		{
			ReadHeader();
			Asn1Stream nested = null;
			// The nested reader shares Data and starts at this element's content. For indefinite
			// length its Limit stays at the end of Data, so the end marker must be found by
			// reading.
			nested = new Asn1Stream(Data, Tag, this);

			nested.Position = Position;
			Asn1Stream value;
			bool cmpVal = this.Indefinite;
			if(!cmpVal)
			{
				nested.Limit = Position + Length;
			}

			value = nested;

			return	value;
		}
		///<summary>Skips the end-of-contents marker of an indefinite-length element.</summary>
		protected internal	void	SkipEndMarker()
		{
			// Precondition: no element may remain before the marker. HasMore's probe leaves
			// Position at the marker.
			bool cmpVal = this.HasMore();
			if(!cmpVal)
			{
				throw new AuthException(446, "Error decoding.");
			}
			cmpVal = !ParentIndefinite;
			if(!cmpVal)
			{
				// Only a reader opened inside an indefinite element steps over the two marker
				// bytes.
				Position += 2;
			}
			cmpVal = this.Parent == null;
			if(!cmpVal)
			{
				// Passes the position back so the parent continues after the whole constructed
				// element.
				this.Parent.Position = Position;
			}
		}

		
		///<summary>Decodes the current element as an octet string.</summary>
		
		internal byte[] ReadContentBytes()
		{
			ReadHeader();
			byte[] content;
			Asn1Stream nested;
			ByteBuilder builder;
			byte[] result;



			bool cmpVal = this.Indefinite;
			if(!cmpVal)
			{
				cmpVal = ((Position + Length) <= (Data.Length));

				if(!cmpVal)
				{
					throw new AuthException(447, "No more data.");
				}

				content = new byte[Length];
				ArrayUtils.g(Data, Position, content, 0, Length);
				Position += Length;

				result = content;
			}
			else
			{
				cmpVal = !((Tag | 32) == 0);

				if(!cmpVal)
				{
					throw new AuthException(446, "Error decoding.");
				}

				// Steps back over the two-byte indefinite header (the tag and 0x80) so OpenNested
				// can read it again and open a reader over its segments.
				Position -= 2;

				nested = this.OpenNested();

				builder = new ByteBuilder();

				// Segments are joined in order until the end marker, and then SkipEndMarker moves
				// the readers past it.
				while (!nested.HasMore())
				{
					builder.AppendBytes(nested.ReadContentBytes());
				}

				nested.SkipEndMarker();

				result = builder.ToArray();
				
			}
			return result;
		}
		
		///<summary>Decodes the current element as a bit string.</summary>
		internal	byte[]	ReadBitStringBytes()
		{
			byte[] content = this.ReadContentBytes();
			byte[] value;
			// The first content byte counts unused bits and must be 0 to 7; the returned content
			// includes that byte.
			bool cmpVal = Length != 0 && !(content[0] > 7);
			if(!cmpVal)
			{
				throw new AuthException(446, "Error decoding.");
			}
			value = content;
			return value;
		}

		
		///<summary>Decodes the element at the given index as OID arcs.</summary>
		
		internal	int[]	ReadArcs(int index)
		{
			this.SkipElements(index);
			int[] value = this.ReadArcArray();
			return value;
		}

		
		///<summary>Decodes the current element as an OID string.</summary>
		
		internal	string	ReadOidText()
		{
			string value = Asn1Stream.FormatOid(this.ReadArcArray());
			return value;
		}

		
		///<summary>Decodes the current element as OID arcs.</summary>
		
		internal int[] ReadArcArray()
		{
			int arc;
			int count = 1;
			int[] arcs = new int[255];
			this.ReadHeader();
			int remaining;

			int current;

			int[] value;

			// Empty content yields a single arc of 0 instead of an error.
			bool cmpVal = !(Length == 0);

			if(!cmpVal)
			{
				int[] blank = new int[1];
				value =	blank;
			}
			else
			{
				remaining = Length;
				while(remaining > 0)
				{
					arc = 0;
					do
					{
						current = this.ReadByte();

						// The top seven bits must be clear before another 7-bit group is shifted
						// in, so each arc fits in 32 bits.
						cmpVal = (arc & 4261412864L) == 0L;
		
						if(!cmpVal)
						{
							throw new AuthException(446, "Error decoding: subidentifier too long.");
						}
						arc = (arc << 7) + (current & -129);
						remaining--;
					}
					while((current & 128) != 0);

					// Slot 0 is kept for the first split arc, so at most 254 subidentifiers fit in
					// the 255-entry array.
					cmpVal = (count != 255);
					if(!cmpVal)
					{
					  throw new AuthException(446, "Error decoding: MaxObjID value (" + 255 + ") has been reached.");
					}

					arcs[count++] = arc;
				}
				int[] result = new int[count];
				ArrayUtils.g(arcs, 0, result, 0, count);
				// The first subidentifier holds two arcs: 42 splits into 42 / 40 = 1 and 42 % 40 =
				// 2, so 2A 86 48 decodes to 1.2.840.
				arc = result[1];
				result[0] = arc / 40;
				result[1] = arc % 40;
				value = result;
			}

			return value;
		}

		
		///<summary>Decodes the element at the given index as an OID string.</summary>
		internal	string	ReadOidTextAt(int index)
		{
			string value = Asn1Stream.FormatOid(ReadArcs(index));
			return	value;
		}

		///<summary>Decodes the current element as a NULL.</summary>
		
		internal	void	ReadNull()
		{
			ReadHeader();

			bool cmpVal = Length == 0;

			if(!cmpVal)
			{
				throw new AuthException(446, "Error decoding: malformed NULL.");
			}
		}

		

		internal	void	ReadHeader()
		{
			// Only single-byte tags are read. Low bits of 31, the multi-byte tag form, are
			// rejected with code 305.
			Tag = this.ReadByte();

			bool cmpVal = !((Tag & 31) == 31);

			if(!cmpVal)
			{
				throw new AuthException(305, "Unsupported version.");
			}

			this.ReadLength();
		}

		

		internal	void	ReadLength()
		{
			
			int lengthByte = this.ReadByte();

			// A zero tag and a length byte of 0, with bit 0x20 ignored in both, mark
			// end-of-contents; Length and Indefinite then keep their previous values.
			IsEndOfContents = (((Tag & -33) == 0) && ((lengthByte & -33) == 0));

			bool cmpVal = !IsEndOfContents;

			if(!cmpVal) return;	

			cmpVal = (lengthByte & 128) <= 0;
			if(!cmpVal)
			{
				// Long form: the low seven bits count the length bytes that follow, up to four,
				// and 0 means indefinite. Example: 82 01 2C gives Length 300.
				lengthByte = (byte) (lengthByte & -129);
				this.Indefinite = lengthByte == 0;
				cmpVal = !this.Indefinite;
				if(!cmpVal) return;
				cmpVal = lengthByte <= 4;
				if(!cmpVal)
				{
					throw new AuthException(446, "Error decoding.");
				}

				Length = 0;

				for(int index=0;index<lengthByte;index++)
				{
					this.Length = this.Length << 8 | this.ReadByte();
				}
			}
			else
			{
				this.Indefinite = false;
				Length = lengthByte;
			}

			// Four length bytes with the top bit set overflow into a negative Length, which is
			// rejected.
			cmpVal = this.Length >= 0;

			if(!cmpVal)
			{
				throw new AuthException(446, "Error decoding.");
			}
		}

		
		
		protected internal	int	PeekByte()
		{
			int value;
			bool cmpVal = this.Position < this.Limit;

			if(cmpVal)
			{
				value = this.Data[this.Position] & 255;
				return	value;
			}

			throw new AuthException(447, "No more data.");
		}

		
		
		///<summary>Reads a byte and moves the read position one forward.</summary>
		///<returns>The byte read.</returns>
		
		internal	int	ReadByte()
		{
			int value;
			// The bound is Limit, not Data.Length. Going past it throws code 447, which
			// HasNextElement treats as no further element.
			bool cmpVal = this.Position < this.Limit;

			if(cmpVal)
			{
				value = this.Data[this.Position++] & 255;
				return	value;
			}
			throw new AuthException(447, "No more data.");
		}

		
		
		///<summary>Moves the read position to the element at the given index.</summary>
		internal	void	SkipElements(int index)
		{
			// A smaller index than last time restarts from offset 0, or else skipping resumes at
			// the cached offset. Offsets count from the start of Data, and each skip adds only
			// Length, so skipped elements need definite lengths.
			bool cmpVal = index < this.skipIndex;
			if(cmpVal)
			{
				this.skipOffset = (this.skipIndex = 0);
			}
			this.Position = this.skipOffset;
			for(; this.skipIndex < index;this.skipIndex++)
			{
				this.ReadHeader();
				this.Position += this.Length;
			}
			this.skipOffset = this.Position;
		}

		internal	Asn1Stream()
		{
			// Writer constructor; it is the only one that allocates the output buffer.
			buffer = new MemoryBuffer();
		}

		


		///<summary>Parses the numbers of a dotted OID string.</summary>
		
		internal	static	int[]	ParseOidArcs(string	text)
		{
			int[] arcs = new int[255];
			int count = 0;
			int start = 0;
			int end = 0;
			int length = text.Length;

			while (end < length)
			{
				start = end;
				// Any run of non-digits separates numbers, so "1.2.840" and "1 2 840" both give
				// {1, 2, 840}.
				while (start < length && !Char.IsDigit(text[start]))
				{
					start += 1;
				}
				end = start;
				while (end < length && Char.IsDigit(text[end]))
				{
					end += 1;
				}
				bool cmpVal = start == end;
				if(!cmpVal)
				{
					// Parsed as a long and cast to int, so values above int.MaxValue wrap to
					// negative ints, which FormatOid prints back as unsigned.
					arcs[count++] = (int) long.Parse(ByteUtils.B(text, start, end));
				}
			}

			int[] result = new int[count];
			ArrayUtils.g(arcs, 0, result, 0, count);
			return result;
		}
		
		internal	void	SetTagValue(int tag)
		{
			this.tagValue = tag;
		}

		
		
		internal	void	WriteBlock(EncodedContent block)
		{

			bool cmpVal = block.TrailerLength <= 0;

			if(!cmpVal)
			{
				// Records the trailer still owed by an indefinite block, plus the bytes already
				// buffered before it.
				this.ExtraLength = block.TrailerLength + (int) this.buffer.n();
			}
			try
			{
				buffer.Write(block.Bytes);
			}
			catch(System.IO.IOException exception)
			{
				throw new AuthException(exception);
			}

		}
		
		internal	void	WriteBytes(byte[] bytes)
		{
			try
			{
				buffer.Write(bytes);
			}
			catch(System.IO.IOException exception)
			{
				throw new AuthException(exception);
			}
		}
		///<summary>Encodes the value as an INTEGER.</summary>
		internal	void	WriteIntegerValue(int value)
		{
			this.WriteInteger(value, 2);
		}

		
		///<summary>Encodes a NULL.</summary>
		
		internal	void	WriteNull()
		{
			this.WriteTagHeader(5);
		}

		
		
		///<summary>Encodes the data as OID.</summary>
		///<param name="text">OID-string</param>
		
		internal	void	WriteOidText(string text, int tag)
		{
			this.WriteOidArcs(ParseOidArcs(text), tag);
		}

		///<summary>Encodes an OID.</summary>
		internal	void	WriteOid(string text)
		{
			WriteOidArcs(ParseOidArcs(text), 6);
		}
		
		internal	void	BeginSequence()
		{
			// 48 is a constructed SEQUENCE tag, so BuildEncoded wraps everything written in a
			// SEQUENCE header.
			tagValue = 48;
		}

		
		
		internal	void	WriteInteger(int value, int tag)
		{
			uint mask = 4286578688u;
			int count = 4;

			// Drops a leading byte while the top nine bits are all 0 or all 1, keeping at least
			// one byte: 127 encodes as 7F, 128 as 00 80 and -1 as FF.
			while ((((value & mask) == 0) || (value & mask) == mask) && (count > 1))
			{
				count--;
				value <<= 8;
			}
			try
			{
				WriteHeader(this.buffer, tag, count);
			}
			catch(System.IO.IOException exception)
			{
				throw new AuthException(exception);
			}

			mask = 4278190080u;

			while ((count > 0))
			{
				// Bytes come off the top of the shifted value, most significant first.
				this.buffer.Write((int) (byte) ((value & (int) mask) >> 24));
				value <<= 8;
				count--;
			}

		}
		
		internal	void	WriteTagged(byte[] content,int tag)
		{
			bool cmpVal = !(content == null);

			if(!cmpVal)
			{
				throw new AuthException(445, "Error encoding.");
			}

			try
			{
				WriteHeader(this.buffer, tag, content.Length);
				this.buffer.Write(content);
			}
			catch(System.IO.IOException exception)
			{
				throw new AuthException(exception);
			}
		}
		
		///<summary>Encodes the given bit string.</summary>
		internal	void	WriteBitString(byte[] content, int tag)
		{
			// Content must be non-empty, and its first byte (the unused-bit count) must be 0 to 7.
			bool cmpVal = content != null && content.Length != 0 && content[0] <= 7;
			if(!cmpVal)
			{
				throw new AuthException(445, "Error encoding.");
			}
			else
			{
				WriteTagged(content, tag);
			}
		}

		
		///<summary>Encodes an element of length 0.</summary>
		///<param name="tag">the tag number</param>

		internal	void	WriteTagHeader(int tag)
		{
			try
			{
				WriteHeader(this.buffer, tag, 0);
			}
			catch(System.IO.IOException exception)
			{
				throw new AuthException(exception);
			}

		}

		
		///<summary>Encodes OID arcs.</summary>
		 
		private	void	WriteOidArcs(int[] arcs, int tag)
		{
			int count = arcs.Length;
			int index = 0;
			uint value;
			uint mask;
			uint probe;
			int shift;
			int probeShift;
			MemoryBuffer encoded = new MemoryBuffer();
			byte[] bytes;

			// With two or more arcs, the first two share one byte as 40 * first + second. With
			// fewer, a single 0 byte is written and a lone arc is skipped.
			bool cmpVal = count >= 2;

			if(!cmpVal)
			{
				encoded.Write(0);
				index++;
			}
			else
			{
				encoded.Write(40 * arcs[0] + arcs[1]);
				index += 2;
			}

			while (index < count)
			{
				value = (uint) arcs[index++];
				// Values below 127 fit in one byte; larger ones go through the group loops below.
				cmpVal = 0u > value || !(value < 127u);
				if(!cmpVal)
				{
					encoded.Write((long) value);
				}
				else
				{
					mask = 127u;
					shift = 0;
					probe = 127u;
					probeShift = 0;
					// Finds the highest 7-bit group that holds a set bit; its mask and shift start
					// the output.
					for(; probe != 0u;probe <<= 7,probeShift += 7)
					{
						cmpVal = (value & probe) == 0u;
						if(!cmpVal)
						{
							mask = probe;
							shift = probeShift;
						}
					}
					for(; mask != 127u;shift -= 7)
					{
						// The fifth probe, 127 << 28, is cut to 0xF0000000, and shifting that
						// right by 7 gives 31457280 instead of 127 << 21, so the mask is widened
						// back to the full group. Example: 840 emits 86, then 48.
						cmpVal = !(mask == 31457280u);
						if(!cmpVal)
						{
							mask = 266338304u;
						}
						encoded.Write((long) ((value & mask) >> shift | 128u));
						mask >>= 7;
					}
					encoded.Write((long) (value & mask));
				}
			}
			bytes = encoded.GetBytes();
			try
			{
				WriteHeader(this.buffer, tag, bytes.Length);
				this.buffer.Write(bytes);
			}
			catch(System.IO.IOException exception)
			{
				throw new AuthException(exception);
			}
		}

		


		
		/// <summary>
		/// Appends another writer's bytes. A non-zero tagValue wraps them in a definite header
		/// sized to that writer's buffer; otherwise they are copied as they are.
		/// </summary>
		internal void WriteElement(Asn1Stream other)
		{
			try
			{
				bool cmpVal = other.tagValue != 0;
				if (cmpVal)
				{
					WriteHeader(buffer, other.tagValue, (int)other.buffer.n());
				}
				buffer.Write(other.buffer.GetBytes());
			}
			catch (System.IO.IOException exception)
			{
				throw new AuthException(exception);
			}
		}

		
		private	static	void WriteHeader(StreamWrapper stream, int tag, int length)
		{
			stream.Write(tag);
			Asn1Stream.WriteLength(stream, length);
		}

		static	void	WriteIndefiniteHeader(StreamWrapper stream, int tag)
		{
			stream.Write(tag);
			stream.Write(128);
		}
		
		/// <summary>
		/// Uses the short form below 128; otherwise writes 0x80 plus the count of significant
		/// bytes, then those bytes big-endian. Example: 300 gives 82 01 2C.
		/// </summary>
		private	static	void	WriteLength(StreamWrapper stream, int length)
		{
			int count;
			int index;

			bool cmpVal = length < 128;

			if(cmpVal)
			{
				stream.Write(length);
			}
			else
			{
				count = 0;

				for (index = 0; index < 4; index++)
				{
                    // count ends as the highest byte index with a non-zero value, so zero bytes
                    // inside the length are kept.
                    cmpVal = (length >> 8 * index) != 0;
					if(cmpVal)
					{
						count = (index + 1);
					}
				}

				stream.Write(count | 128);

				for (index = count; index > 0; index--)
				{
					stream.Write((long) (uint) ((length >> (8 * index - 8)) & 255));
				}
			}
		}
		
		internal	void	SetDefinite(bool definite)
		{
			this.Definite = definite;
		}

		
		internal	byte[]	GetEncodedBytes()
		{
			EncodedContent encoded = this.BuildEncoded();
			byte[] value = encoded.Bytes;
			return value;
		}

		

		/// <summary>
		/// Without a wrapper tag, the buffer is returned raw and the owed trailer is passed up in
		/// TrailerLength. With one, ExtraLength above 0 or Definite false selects an indefinite
		/// header plus a closing 00 00, and TrailerLength becomes ExtraLength + 2; otherwise a
		/// definite header carries the buffer length.
		/// </summary>
		internal	EncodedContent	BuildEncoded()
		{
			EncodedContent encoded = new EncodedContent();
			MemoryBuffer output;
			EncodedContent result;
			bool cmpVal = tagValue == 0;
			if(!cmpVal)
			{
				output = new MemoryBuffer();
				try
				{
					cmpVal = ExtraLength <= 0 && this.Definite;
					if(!cmpVal)
					{
						WriteIndefiniteHeader(output, tagValue);
						encoded.TrailerLength = ExtraLength + 2;
					}
					else
					{
						WriteHeader(output, tagValue, (int) buffer.n());
					}
					output.Write(buffer.GetBytes());
					cmpVal = encoded.TrailerLength == 0;
					if(!cmpVal)
					{
						output.Write(new byte[2]);
					}
					encoded.Bytes = output.GetBytes();
				}
				catch(System.IO.IOException exception)
				{
					throw new AuthException(exception);
				}
			}
			else
			{
				encoded.Bytes = buffer.GetBytes();
				encoded.TrailerLength = ExtraLength;
			}
			result = encoded;
			return result;
		}

		
		

		/// <summary>
		/// Checks structure only. Byte ranges wait in a work list, and each must start with a
		/// readable header that holds its content. Constructed contents (bit 0x20) are queued for
		/// the same check, and the bytes after an element are queued as its siblings. Any
		/// exception, including on empty input, gives false.
		/// </summary>
		public static	bool	IsWellFormed(byte[] data)
		{
			NodeList pending = new NodeList();
			pending.Add(data);

			while (pending.C() > 0)
			{
				byte[] current = (byte[]) pending.f(0);
				pending.q(0);
				try
				{
					Asn1Stream stream = new Asn1Stream(current);
					stream.ReadHeader();
					int length = stream.Length;
					byte[] inner = null;
					byte[] rest = null;
					bool cmpVal = !stream.Indefinite;
					if(!cmpVal)
					{
						bool found = false;
						int position = stream.Position;
						// For indefinite length, the first byte pair that is zero apart from bit
						// 0x20 is taken as the end marker; without one the data is rejected.
						while (position < (stream.Limit - 1))
						{
							byte first = stream.Data[position];
							byte second = stream.Data[position + 1];
							found = (((first & -33) == 0) && ((second & -33) == 0));

							if(found)
							{
								cmpVal = !((stream.Tag & 32) == 32);
								if(!cmpVal)
								{
									inner = ByteUtils.q(stream.Data, stream.Position, position - stream.Position);
								}
								cmpVal = (position + 2) >= stream.Limit;
								if(!cmpVal)
								{
									rest = ByteUtils.q(stream.Data, position + 2, stream.Limit - position - 2);
								}
								break;
							}
							position++;
						}
						if(!found)
						{
							return false;
						}
					}
					else
					{
						// Definite content that runs past its range makes the data ill-formed.
						cmpVal = ((stream.Position + length) > stream.Limit);
						if(!cmpVal)
						{
							cmpVal = !((stream.Tag & 32) == 32);
							if (!cmpVal)
							{
								inner = ByteUtils.q(stream.Data, stream.Position, length);
							}
							cmpVal = ((stream.Position + length) >= stream.Limit);
							if(!cmpVal)
							{
								rest = ByteUtils.q(stream.Data, stream.Position + length, stream.Limit - stream.Position - length);
							}
						}
						else
						{
							return false;
						}
					}

					cmpVal = inner == null;

					if(!cmpVal)
					{
						pending.Add(inner);
					}
					cmpVal = rest == null;

					if(!cmpVal)
					{
						pending.Add(rest);
					}
				}
				catch(System.Exception)
				{
					return false;
				}
			}

			return true;
		}
		
	}
}
