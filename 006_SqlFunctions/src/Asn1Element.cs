/*
 * Holds one BER element and decodes it in steps from a byte array. ReadFrom drives decoding:
 * ReadHeader reads the tag and length, VerifyTag can check the tag, ReadContent copies the content
 * bytes, and ParseContent lets subclasses interpret Content once the element is complete.
 * HeaderRead and Complete persist between calls, so when data runs short the offset reached is
 * returned and a later call with more bytes resumes. Encoding runs the other way: ToBytes calls
 * Serialize, which has WriteTo fill a new Asn1Stream and returns its BuildEncoded result.
 */
namespace	SqlFunctions
{

	class Asn1Element
	{
		public	void SetTag(int tag)
		{
			Tag = tag;
		}

		
		///<summary>Sets whether the decoded tag is checked against the expected tag.</summary>
		public void SetCheckTag(bool check)
		{
			CheckTag = check;
		}

		
		///<summary>Sets whether the element uses a definite length.</summary>
		public void SetDefinite(bool definite)
		{
			Definite = definite;
		}

		public	bool IsDefinite()
		{
			bool value = Definite;
			return	value;
		}

		public	virtual	void WriteTo(Asn1Stream stream)
		{
			stream.WriteTagged(Content, Tag);
		}

		/// <summary>
		/// Reads once from offset 0; if the bytes end before the element is complete, this throws
		/// code 447 instead of waiting for more.
		/// </summary>
		public	void Decode(byte[] data)
		{
			ReadFrom(data, 0);
			bool cmpVal = Complete;
			if(!cmpVal)
			{
				throw new AuthException(447, "No more data.");
			}
		}

		/// <summary>
		/// Returns the offset reached. An element that is already complete reads nothing. When the
		/// header or content is still short, Complete stays false and the saved HeaderRead state
		/// lets a later call pick up from there.
		/// </summary>
		public	virtual	int ReadFrom(byte[] data, int offset)
		{
			bool cmpVal = !Complete;
			if (!cmpVal)
			{
				return offset;
			}
			cmpVal = HeaderRead;
			if (!cmpVal)
			{
				offset = ReadHeader(data, offset);
				cmpVal = HeaderRead;
				if (!cmpVal)
				{
					return offset;
				}
				// A zero-length definite element is complete right after its header; ParseContent
				// still runs.
				cmpVal = Indefinite || (this.ContentLength != 0);
				if (!cmpVal)
				{
					Complete = true;
					this.ParseContent();
					return offset;
				}
				// The tag check runs once, right after the header; Asn1Constructed switches it off
				// for its children and adopts their decoded tags instead.
				cmpVal = !CheckTag;
				if (!cmpVal)
				{
					this.VerifyTag();
				}
			}
			offset = ReadContent(data, offset);
			cmpVal = !Complete;
			if (!cmpVal)
			{
				this.ParseContent();
			}
			return offset;
		}

		protected internal virtual int ReadContent(byte[] data, int offset)
		{
			int value;
			bool cmpVal = !Indefinite;
			if (!cmpVal)
			{
				throw new AuthException(702, "Not implemented.");
			}
			// Content is copied only when all ContentLength bytes are present; otherwise nothing
			// is consumed, so the same call can be repeated later.
			cmpVal = !HeaderRead || offset + this.ContentLength > data.Length;
			if (!cmpVal)
			{
				Content = ByteUtils.q(data, offset, this.ContentLength);
				offset += this.ContentLength;
				Complete = true;
			}
			else
			{
				return offset;
			}
			value = ReadEndOfContents(data, offset);
			return value;
		}

		protected internal virtual void ParseContent()
		{
		}
		
		/// <summary>
		/// Accepts only single-byte tags. Example: 04 82 01 00 gives DecodedTag 4, ContentLength
		/// 256 and HeaderLength 4. When fewer than two bytes remain, or the long-form length bytes
		/// are cut off, the returned offset is where the header began.
		/// </summary>
		public int ReadHeader(byte[] data, int offset)
		{
			int lengthByte;
			int headerLength;
			bool cmpVal = data.Length - offset < 2;
			if(cmpVal)
			{
				return offset;
			}
			DecodedTag = ReadByteAt(data, offset++);
			headerLength = 1;
			cmpVal = !((DecodedTag & 31) == 31);
			if(!cmpVal)
			{
				throw new AuthException(305, "Unsupported version.");
			}
			lengthByte = ReadByteAt(data, offset++);
			headerLength++;
			// A tag and a length byte that are zero apart from bit 0x20 mark end-of-contents,
			// which is complete with no length or content.
			Complete = (((DecodedTag & -33) == 0) && ((lengthByte & -33) == 0));
			cmpVal = !Complete;
			if(!cmpVal)
			{
				return offset;
			}
			cmpVal = (lengthByte & 128) > 0;
			if(!cmpVal)
			{
				this.ContentLength = lengthByte;
			}
			else
			{
				lengthByte = (byte) (lengthByte & -129);
				Indefinite = (lengthByte == 0);
				cmpVal = !Indefinite;
				if (!cmpVal)
				{
					HeaderRead = true;
					return offset;
				}
				cmpVal = lengthByte <= 4;
				if (!cmpVal)
				{
					throw new AuthException(446, "Error decoding.");
				}
				this.ContentLength = 0;

				cmpVal = (offset + lengthByte) <= data.Length;
				if (!cmpVal)
				{
					// Rewinds over the tag and first length byte, because the remaining length
					// bytes have not arrived yet.
					return offset - 2;
				}
				for(int index = 0; index < lengthByte; index++)
				{
					this.ContentLength = (this.ContentLength << 8) | ReadByteAt(data, offset++);
					headerLength++;
				}
			}
			HeaderRead = true;
			HeaderLength = headerLength;
			return offset;
		}


		protected internal int ReadByteAt(byte[] data, int offset)
		{
			int value = data[offset] & 255;
			return	value;
		}

		
		
		public	byte[] ToBytes()
		{
			EncodedContent encoded = Serialize();
			byte[] value = encoded.Bytes;
			return	value;
		}

		public	EncodedContent Serialize()
		{
			Asn1Stream stream = new Asn1Stream();
			WriteTo(stream);
			EncodedContent encoded = stream.BuildEncoded();
			return	encoded;
		}

		/// <summary>
		/// Compares with the constructed bit 0x20 cleared, so a found 0x30 matches an expected
		/// 0x10; a mismatch throws code 222 naming both tags.
		/// </summary>
		protected internal void VerifyTag()
		{
			int found = DecodedTag & -33;
			bool cmpVal = (found == (Tag & -33));
			
			if (!cmpVal)
			{
				int value = 222;
				object[] objArray = new object[4];
				objArray[0] = "ASN type mismatch. Expected: ";
				objArray[1] = Tag;
				objArray[2] = " Found: ";
				objArray[3] = DecodedTag;
				throw new AuthException(value, string.Concat(objArray));
			}
		}

		public	void AdoptDecodedTag()
		{
			Tag = DecodedTag;
		}

		
		
		
		/// <summary>
		/// For an indefinite element this needs a 00 00 pair at offset. With fewer than two bytes
		/// left it returns without completing, and any other pair throws 446.
		/// </summary>
		public	int ReadEndOfContents(byte[] data, int offset)
		{
			bool cmpVal = !Indefinite;
			if(!cmpVal)
			{
				cmpVal = ((offset + 1) < data.Length);
				if(!cmpVal)
				{
					return offset;
				}
				cmpVal = ReadByteAt(data, offset) != 0 || ReadByteAt(data, offset + 1) != 0;
				if(!cmpVal)
				{
					offset += 2;
				}
				else
				{
					throw new AuthException(446, "Error decoding.");
				}
			}
			Complete = true;
			return	offset;
		}

		

		internal int Tag = 5;

		internal byte[] Content = new byte[0];

		internal bool CheckTag = true;

		internal bool Definite = true;

		internal int HeaderLength = 0;

		internal int DecodedTag = 0;

		internal int ContentLength = 0;

		internal bool Indefinite = false;

		internal bool HeaderRead = false;

		internal bool Complete = false;

	}
}
