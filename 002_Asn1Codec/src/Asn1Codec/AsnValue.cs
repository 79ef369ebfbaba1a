using System;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;

namespace Asn1Codec
{
	#region AesCtrKeystream class

	// Produces an AES keystream in counter mode.
	// The counter block starts at one and is incremented
	// after every keystream block, so the state is kept
	// between calls.

    internal sealed class AesCtrKeystream
	{
        internal SymmetricAlgorithm cipher = null;			// The actual algorithm
        internal ICryptoTransform encryptor = null; // The transform itself
        internal byte[] counterBlock = new byte[16];	// Counter block
        internal int blockSize = 16;				// Cryptographic block size

        public AesCtrKeystream(byte[] key)
		{
			// Fetch an AES algorithm
			cipher = CryptoHelper3.CreateSymmetricAlgorithm("aes");

			// Counter mode needs only the raw block cipher: each counter block is encrypted on its
			// own and XORed with the data, so ECB without chaining gives the keystream. The zero
			// IV passed below has no effect in ECB.
			CryptoHelper3.SetCipherMode(cipher, CipherMode.ECB);
			
			// Use straight AES ECB to do the crypto
			encryptor = DsaEncodedKey.CreateTransform<SymmetricAlgorithm>(cipher, key, new byte[blockSize], 752, 'ʠ');

			// Initialize the counter block
			int ctr;
			// Byte 0 is the least significant byte of the counter, so the first keystream block
			// comes from the value one, and decryption must start from the same value.
			for(ctr = 1; ctr < counterBlock.Length; ++ctr)
				counterBlock[ctr] = (byte)0;
			counterBlock[0] = (byte)1;
		}

		public int GetBlockSize()
		{
			return blockSize;
		}

		// Increments the counter block by one.
		private void Increment()
		{
			int ctr;		// Iterates through counter block
			// The carry runs from byte 0 upward, so the counter is little-endian. For example, FF
			// 00 … becomes 00 01 …. The loop stops at the first byte that does not wrap to zero.
			for(ctr = 0; ctr < counterBlock.Length; ++ctr)
			{
				counterBlock[ctr]++;
				counterBlock[ctr] &= 0xFF;
				if(counterBlock[ctr] != 0)
					break;
			}
		}

		// Encrypts the counter block to get the next
		// keystream block, then increments the counter.
		public byte[] NextKeystreamBlock()
		{
			// Generated XOR bytes store here
			byte[] genBytes = new byte[counterBlock.Length];

			// Manually transform each block
			encryptor.TransformBlock(counterBlock, 0, 16, genBytes, 0);

			// Increment the block counter
			Increment();

			// Done.
			return genBytes;
		}
		
		// XORs the 16-byte buffer given with the next keystream block.
		public void XorKeystream(byte[] data)
		{
			// Make sure the buffer is 16-bytes in size
			if(data.Length != counterBlock.Length)
				throw new System.IO.IOException("Wrong data size for AES encryption.");

			// Declarations
			byte[] keyStreamBuffer;	// Stores buffer for block
			// Accepts exactly one 16-byte block and uses up one keystream block. Mixing this with
			// TransformRange keeps a single shared counter sequence.
			int ctr;				// Iterators through data
			
			try
			{
				// Fetch encryption data
				keyStreamBuffer = NextKeystreamBlock();

				// Encrypt data
				for (ctr = 0; ctr < data.Length; ++ctr)
					data[ctr] ^= keyStreamBuffer[ctr];
			}
			catch(Exception)
			{
                // Any failure from the transform is reported as an IOException, so callers only
                // have to handle stream errors.
                throw new System.IO.IOException("Unable to get keystream block.");
			}
		}

		// Bulk-transforms data in 16-byte blocks.
		public void TransformAll(byte[] data)
		{
			TransformRange(data, 0, data.Length);
		}

		// Bulk-transforms data in 16-byte blocks
		public void TransformRange(byte[] data, int off, int len)
		{
			// Declarations
			byte[] myBuf;			// Stores keystream data
			// Each pass XORs a whole block, so len must be a multiple of 16 and off + len must
			// stay within data.
			int ctr;				// Iterates through buffer
			
			// Make sure the length is a multiple of the block size
			if (len % blockSize != 0)
				throw new System.IO.IOException(
					"EncryptData: Block size mismatch.");

			// Encrypt it
			try
			{	
				// Encrypt data in block-size chunks
				while(len > 0)
				{
					// Fetch encryption data
					myBuf = NextKeystreamBlock();

					// Encrypt data
					for(ctr = 0; ctr < myBuf.Length; ++ctr)
						data[off + ctr] ^= myBuf[ctr];
					
					// Update pointers
					off += this.blockSize;
					len -= this.blockSize;
				}
			}
			catch(Exception)
			{
				throw new System.IO.IOException(
					"EncryptData: Unable to encrypt data.");
			}
		}
		
	}

	#endregion
	
	#region AuthenticatedAesStream class

	// Decrypts AES data in counter mode and checks its HMAC footer.
	
	internal sealed partial class AuthenticatedAesStream : OutputStream
	{
		#region Constants

		/// <summary>
		/// Only this many leading bytes of the HMAC are stored after the ciphertext and compared.
		/// </summary>
		internal const int FooterLength = 10;

		#endregion

		#region Variables

		internal OutputStream	innerStream;
		internal byte[]	header = null;
		internal byte[]	passwordCheck = new byte[2];
		internal byte[]	key = null;
		internal byte[]	authKey = null;
		internal AesCtrKeystream	aesDecryptor = null;
		internal AesKeyStrength2	headerReader = null;
		/// <summary>
		/// Ciphertext is read into this buffer and decrypted in place. Bytes from bufferPos to
		/// bufferEnd are already decrypted and not yet delivered.
		/// </summary>
		internal byte[]	buffer = new byte[16000];
		internal int	bufferPos = 0;
		internal int	bufferEnd = 0;
		internal bool	finalBlock = false;
		/// <summary>
		/// plainLength covers the whole stored entry: salt, two check bytes, ciphertext and footer.
		/// </summary>
		internal long	plainLength = 0;
		/// <summary>
		/// position counts consumed bytes on the same scale as plainLength, so it starts after the
		/// salt and the check bytes.
		/// </summary>
		internal long	position = 0;
		internal byte[]	footer = null;
		internal HmacSha12	authHash = null;
		
		#endregion

		#region Constructor

		public AuthenticatedAesStream(OutputStream inputStream, byte[] password, int keyStrength, 
			long size, EncryptionKeys kdfDetails)
		{
			try
			{
				// Set the input stream
				this.innerStream = inputStream;
				this.footer = new byte[FooterLength];
				this.headerReader = new AesKeyStrength2(keyStrength);

				// Fetch the salt from the stream
                this.header = new byte[headerReader.GetHalfKeyLength()];
                // The salt is half the key length for the chosen strength and has to be read
                // before the check bytes, in the order they were written.
                inputStream.Read(this.header, 0, headerReader.GetHalfKeyLength());

				// Fetch two check bytes
				inputStream.Read(this.passwordCheck, 0, 2);

				// Generate the encryption key
				kdfDetails.DeriveKeys(password, this.header, headerReader);
				key = kdfDetails.GetEncryptionKey();
				authKey = kdfDetails.GetHmacKey();

				// Make sure we have the correct checksum
				byte[] buffer = kdfDetails.GetPasswordVerifier();
                // The two verifier bytes come out of the same key derivation as the keys. A
                // mismatch is rejected before any data is decrypted.
                if (!PemEncodingHelper.BytesEqual(buffer, this.passwordCheck))
					throw new MimeCodecException(105, "The password is missing or incorrect.");

				// Create the AES keystream from the encryption key
				aesDecryptor = new AesCtrKeystream(key);

				// Create the HMAC instance
				authHash = new HmacSha12(authKey);
				HashDigestField.InitializeHash<HashAlgorithm>(
					authHash, 46, 's');
			}
			catch(CryptographicException)
			{
				// Key setup failures are turned into a codec error with its own code, kept apart
				// from the wrong-password case.
				throw new MimeCodecException(199,
					"Error creating keys.");
			}

			// Set size of the data stream
			plainLength = size;

			// Bytes of the stream already consumed
            long contentLength = this.header.Length + passwordCheck.Length;
			// Example: with a 16-byte salt, position starts at 18. If plainLength is 1000, then
			// 1000 - 18 - 10 = 972 ciphertext bytes lie between the header and the footer.
			position = contentLength;
		}

		#endregion

		#region Private methods
		
		// Rounds an integer up to a multiple of the block size
		private int RoundUp(int x, int y)
		{
			// Example: x = 20, y = 16 gives 32, and x = 32 gives 32.
			int xp = ((x + (y - 1)) / y) * y;
			return xp;
		}

		// Reads a decrypted block - returns the number of bytes available in the
		// buffer or -1 on end of file.
		private int ReadDecryptedBlock(int wanted)
		{
			// Once every buffered byte has been delivered and the buffer is full, the buffer
			// starts over at zero. The full check happens in this order so that no undelivered
			// bytes are dropped.
			if (bufferPos == buffer.Length)
			{
				bufferPos = 0;
				bufferEnd = 0;
			}
			// Bytes before this index have already been hashed and decrypted. Only bytes read past
			// it in this call are new ciphertext.
			int currAvailable = bufferEnd;
			int extras = bufferEnd - bufferPos;
			if (extras >= wanted)
			{
				return wanted;
			}

			// After the footer has been read, no more bytes come from the inner stream. Anything
			// left over is delivered, then -1 signals the end.
			if (this.finalBlock)
			{
				if (extras > 0)
				{
					// We have some stuff left over from earlier which we deliver
					return extras;
				}
				return -1;
			}

			// Now read as many blocks as possible
			int incr = 0;
			bool last = false;
			if (bufferEnd < buffer.Length)
			{
				// Buffer is not maxed out
				incr = 1024;
				if (wanted > (incr + extras))
				{
					// Round the wanted bytes to the nearest x blocks to speed
					// things up and reduce the chance of unneeded reads close to
					// the end of the data
					incr = RoundUp(wanted - extras, aesDecryptor.GetBlockSize());
				}

				// Fix the range of the reads so it does not exceed the buffer
				if (incr > (buffer.Length - bufferEnd))
				{
					incr = buffer.Length - bufferEnd;
				}

				// Special case if we are at the end of the data
				// as we want the last read to stop before the footer
				if ((position + extras + FooterLength + incr) >= plainLength)
				{
					incr = (int)(plainLength - extras - FooterLength - position);
					last = true;
				}
			}
			
			// The inner stream may return fewer bytes than asked for, so reading repeats until the
			// planned amount has arrived.
			while(incr > 0)
			{
				// Read a block
				int len = this.innerStream.Read(buffer, bufferEnd, incr);
				if (len == -1)
				{
					// This should not happen
					throw new System.IO.IOException(
						"Unexpected EOF; AES footer not found.");
				}

				// Move onto the next buffer
				incr -= len;
				bufferEnd += len;
			}

			// Clipped Length - of our decrypted data
			int clipLen = bufferEnd - currAvailable;
			if (last)
			{
				this.finalBlock = true;

				// We are using Encrypt Then Mac
				// so we should read the Mac now
				clipLen = RoundUp(clipLen, this.aesDecryptor.GetBlockSize());

				// Read the footer
                for (int f = 0; f < FooterLength; f++)
				{
                    // The footer is read byte by byte right after the ciphertext and is never
                    // hashed or decrypted.
                    int b = this.innerStream.ReadByte();

					// Make sure we got the data
					if(b == -1)
						throw new System.IO.IOException(
							"Unexpected end of AES data: could not read footer.");

					// Save HMAC
					footer[f] = (byte)b;
				}
			}
			
			// Authenticate the data
			try
			{
				// Add the new data to the hMac
				CacheEntry4.TransformBlocks<HashAlgorithm>(authHash, buffer, currAvailable,
					bufferEnd - currAvailable, buffer, currAvailable,
					'Ά', 1013);

				// If this is the last block of data...
				if (last)
				{
					MelmeTro.Formatters.nchar.TransformFinal<HashAlgorithm>(authHash, new byte[0],
						0, 0, 1018, 904);

					byte[] result = CryptoHelper3.GetHashValue(authHash);

					// Compare the hmacs
					for (int si = 0; si < footer.Length; si++)
					{
						// Only the first FooterLength bytes of the HMAC are compared. Any
						// difference makes the read fail.
						if (footer[si] != result[si])
							throw new IOException(
								"Authentication code mismatch in AES block.");
					}
				}
			}
			catch(Exception e)
			{
				// Hash errors and authentication failures both reach callers as IOException.
				throw new System.IO.IOException(MimeCodecException.GetExceptionText(e));
			}

			// Decrypt all blocks in bulk
			this.aesDecryptor.TransformRange(buffer, currAvailable, clipLen);

			// Now recalculate the amount of decrypted data available
			extras = bufferEnd - bufferPos;
			// Returns at most the amount asked for. Less means fewer bytes were available, and -1
			// means the end of the data.
			if (extras >= wanted)
			{
				return wanted;
			}
			return extras;
		}

		#endregion

		#region Public methods
		public override int ReadByte()
		{
			if (ReadDecryptedBlock(1) == -1)
			{
				return -1;
			}
			// Stops once all bytes before the footer have been consumed.
			if ((this.position + FooterLength) == plainLength)
			{
				return -1;
			}
			position++;
            return buffer[bufferPos++];
		}

		public override int Read(byte[] buffer, int off, int len)
		{
			// Check for end of data
            if (len == 0)
            {
                return 0;
            }
            int readBytes = this.ReadDecryptedBlock(len);
            // The end of the data is reported as -1, not as 0.
            if (readBytes == -1)
            {
                return -1;
            }
            Array.Copy(this.buffer, this.bufferPos, buffer, off, readBytes);
            // Update the buffer
            this.bufferPos += readBytes;
            // Update the count
            this.position += (long)readBytes;
            return readBytes;
		}
		#endregion

	}
	#endregion
	
	#region ASN.1 Class Library Implementation

	#region AsnValue base class

    // Basic element of an ASN.1 data structure in BER encoding.
    internal class AsnValue
    {
		#region constants
		
		public const int MismatchCode = 222;
		
		#endregion
        
        internal int tagClass;
        internal bool isConstructed;
        internal bool isPrimitive;
        internal bool isLengthKnown;
        internal bool isIndefinite;
        internal bool hasContents;

		// Sets the expected ASN.1 tag of this element.
        public void SetExpectedTag(int tag)
        {
            this.expectedTag = tag;
        }
        
		// Sets whether the decoded tag is checked against the expected tag.
        public void SetDefinite(bool _method)
        {
            this.definite = _method;
        }
        
        public void SetFlag(bool done)
        {
            this.flag = done;
        }

        public bool GetFlag()
        {
            return this.flag;
        }

		// Writes the contents with the expected tag.
        public virtual void Encode(BerStream _eData)
        {
            _eData.WriteSizedBytes(this.contents, this.expectedTag);
        }

		// Decodes the whole element from the given bytes.
        public void DecodeAll(byte[] _data)
        {
            this.DecodeContents(_data, 0);
            if (this.complete != true)
                throw new MimeCodecException(447, "No more data.");
        }

		// Decodes the header, then the contents, starting at offset.
		// Returns the offset after the decoded bytes.
        public virtual int DecodeContents(byte[] _data, int offset)
        {
            if (this.complete == true)
                return offset;

            if (this.headerRead == false)
            {
                offset = this.DecodeHeader(_data, offset);
                if (this.headerRead == false)
                    return offset;

                // A definite zero-length element completes here without running DecodeValue or
                // CheckTag; OnDecoded still runs.
                if (this.indefinite == false && this.contentLength == 0)
                {
                    this.complete = true;
                    this.OnDecoded();
                    return offset;
                }
                if (this.definite == true)
                    this.CheckTag();
            }

            offset = this.DecodeValue(_data, offset);
            if (this.complete == true)
                this.OnDecoded();

            return offset;
        }

		// Copies the content bytes once they are all available.
        protected internal virtual int DecodeValue(byte[] _data, int offset)
        {
            if (this.indefinite == true)
                throw new MimeCodecException(
					702,
                    "Not implemented.");

            // If not all content bytes are present yet, the offset stays unchanged and the element
            // stays incomplete, so it can be fed again.
            if (this.headerRead == true && this.contentLength <= _data.Length - offset)
            {
                this.contents = PemEncodingHelper.CopyRange(_data, offset, this.contentLength);
                offset += this.contentLength;
                this.complete = true;
            }
            else
            {
                return offset;
            }

            offset = this.DecodeEndOfContents(_data, offset);
            return offset;
        }

        protected internal virtual void OnDecoded()
        {
        }

		// Decodes the tag and the length header.
        public int DecodeHeader(byte[] _data, int offset_0)
        {
            int offset;
            int p1;
            int u;
            int v2;

            if (_data.Length - offset_0 >= 2)
            {
                this.decodedTag = this.ReadByteAt(_data, offset_0++);
                u = 1;
                // A tag with all low five bits set uses the multi-byte tag form, which is
                // rejected.
                if ((this.decodedTag & 31) == 31)
                    throw new MimeCodecException(305, 
                        "Unsupported version.");

                v2 = this.ReadByteAt(_data, offset_0++);
                u++;

                // A zero tag and zero length (ignoring bit 0x20) form an end-of-contents marker.
                // It counts as a complete element with no contents.
                this.complete = (this.decodedTag & -33) == 0 && (v2 & -33) == 0;
                if (this.complete)
                    offset = offset_0;
                else
                {
                    // Long length form: the low seven bits give the number of length bytes.
                    // Example: 82 01 00 gives length 256. A count of zero means indefinite length.
                    if ((v2 & 128) > 0)
                    {
                        v2 = (byte)(v2 & -129);
                        this.indefinite = v2 == 0;
                        if (this.indefinite == true)
                        {
                            this.headerRead = true;
                            return offset_0;
                        }
                        // More than four length bytes cannot fit in an int.
                        if (v2 > 4)
                        {
                            throw new MimeCodecException(
                                446,
                                "Error decoding.");
                        }
                        this.contentLength = 0;
                        // If the length bytes are not all present yet, the offset goes back to the
                        // tag so a later call can decode the header again with more data.
                        if (offset_0 + v2 > _data.Length)
                            return offset_0 - 2;
                        for (p1 = 0; p1 < v2; ++p1)
                        {
                            this.contentLength = this.contentLength << 8 | this.ReadByteAt(_data, offset_0++);
                            ++u;
                        }
                        // A negative result means four length bytes overflowed into the sign bit.
                        if (this.contentLength < 0)
                        {
                            throw new MimeCodecException(
                                446,
                                "Error decoding.");
                        }
                    }
                    else
                        this.contentLength = v2;

                    this.headerRead = true;
                    headerSize = u;
                    offset = offset_0;
                }
            }
            else
                offset = offset_0;

            return offset;
        }

        protected internal int ReadByteAt(byte[] _data, int _n)
        {
            return _data[_n] & 0xFF;
        }

        public byte[] GetBytes()
        {
            EncodedValue localNu = this.BuildElement();
            return localNu.Content;
        }
		
		// Encodes this element into a new stream and returns the result.
        public EncodedValue BuildElement()
        {
            BerStream stream = new BerStream();
            this.Encode(stream);
            return stream.ReadValue();
        }

		// Checks whether the expected tag and the decoded tag match.
        protected internal void CheckTag()
        {
            // Bit 0x20 (constructed) is masked out, so primitive and constructed forms of the same
            // tag match.
            int io = decodedTag & ~0x20;
            if (io != (expectedTag & ~0x20))
            {
				int staticStrLLhsBH = AsnValue.MismatchCode;
                object[] text = new object[4];
				text[0] = "ASN type mismatch. Expected: ";
                text[1] = expectedTag;
                text[2] = " Found: ";
                text[3] = this.decodedTag;
                throw new MimeCodecException(staticStrLLhsBH, 
                    string.Concat(text));
            }
        }

		// Takes the decoded tag as the tag of this element.
        public void SetTagFromDecoded()
        {
            this.expectedTag = this.decodedTag;
        }

		// Reads the end-of-contents octets of an indefinite-length element.
        public int DecodeEndOfContents(byte[] data, int n)
        {
            if (this.indefinite != false)
            {
                if (n + 1 >= data.Length)
                    return n;

                // An indefinite-length element must end with two zero bytes.
                if (this.ReadByteAt(data, n) != 0 || this.ReadByteAt(data, n + 1) != 0)
                    throw new MimeCodecException(446, "Error decoding.");

                n += 2;
            }

            this.complete = true;
            return n;
        }

		#region fields
        internal int expectedTag = 5;
        // content, stripped of header+length
        internal byte[] contents = new byte[0];
        internal bool definite = true;
        internal bool flag = true;
        internal int headerSize = 0;
        internal int decodedTag = 0;
        internal int contentLength = 0;
        internal bool indefinite = false;
        internal bool headerRead = false;
        internal bool complete = false;
		#endregion

        public AsnValue()
        {
        }
    }
	#endregion
	
	#region AsnConstructed class

	internal sealed class AsnConstructed : AsnValue
	{
		public AsnConstructed()
		{
			// No tag check is done. The element takes whatever tag was decoded.
			this.definite = false;
		}
		
		protected internal override void OnDecoded()
		{
			this.SetTagFromDecoded();
		}

		internal static object[] GetAttributes<T0>(T0 asm, bool b, 
			int len, char char_)
			where T0 : System.Reflection.Assembly
		{
			return asm.GetCustomAttributes(b);
		}
	}
	#endregion

	#region AsnNamedValue class

	internal class AsnNamedValue : AsnValue
	{
		internal bool isNamed;

        public AsnNamedValue()
		{
		}

		internal static string GetNamedString<T0>(T0 ExR, int OuiFg, 
			char MiOJ, short VXg7w)
			where T0 : System.Collections.Specialized.NameValueCollection
		{
			return ExR.Get(OuiFg);
		}
	}

	#endregion

	#region AsnNull class

	internal sealed partial class AsnNull : AsnValue
	{
		public AsnNull()
		{
			this.expectedTag = 5;
		}

		// A NULL has no content.
		public override void Encode(BerStream BISWv)
		{
			BISWv.WriteEmpty(this.expectedTag);
		}

		protected internal override int DecodeValue(byte[] data, int n)
		{
			if(contentLength != 0)
				throw new MimeCodecException(446, 
					"Error decoding: malformed NULL.");
			return n;
		}

		internal static double NextRandomDouble<T0>(T0 random, short g6M8NN, 
			char obchK7) where T0 : System.Random
		{
			return random.NextDouble();
		}

	}
			
	#endregion

	#region AsnInteger class

	// ASN.1 INTEGER of up to four content bytes.
	
	internal partial class AsnInteger : AsnValue
	{
		#region constants
        private const int MaxContentLength = 4;
		#endregion
		
		#region privates variables
		internal int value;
		#endregion
		
		#region Constructor
        public AsnInteger()
        {
            this.expectedTag = 2;
        }
        #endregion

		public override void Encode(BerStream _eData)
        {
            _eData.WriteSizedInteger(this.value, this.expectedTag);
        }

        protected internal override void OnDecoded()
        {
            int i;

            if (this.contentLength > 4 || this.contentLength <= 0 || this.contents.Length < this.contentLength)
                throw new MimeCodecException(
                    446,
                    "Error decoding.");

            // The high bit of the first byte sets the sign. Example: contents FF 7F decode to
            // -129, and 7F decodes to 127.
            value = (this.contents[0] & 0x80) != 0 ? -1 : 0;

            for (i = 0; i < contentLength; i++)
                value = (value << 8) | this.contents[i] & 0xff;
        }
    }
	#endregion

	#region AsnBigInteger class

	internal class AsnBigInteger : AsnValue
	{
		public BigNumber ToBigInteger()
		{
			return new BigNumber(1, contents);
		}

        public AsnBigInteger()
        {
            expectedTag = 2;
        }

        public override void Encode(BerStream eng)
        {
            eng.WriteSizedBytes(this.contents, this.expectedTag);
        }
    }
    #endregion

	#region AsnObjectIdentifier class

	internal class AsnObjectIdentifier : AsnValue
	{
		#region Privates variables
		internal string oid;
		#endregion

		public AsnObjectIdentifier()
		{
			this.expectedTag = 6;
		}

		public override void Encode(BerStream d)
		{
			d.WriteObjectIdentifierTagged(this.oid, this.expectedTag);
		}

		protected internal override void OnDecoded()
		{
			this.oid = FormatOid(this.ReadSubidentifiers());
		}
		
		// Reads the subidentifiers from the content bytes.
		private int[] ReadSubidentifiers()
		{
			int a, 
                recId = 1;
			// Index 0 is left free so the first encoded value can later be split into two arcs.
			// This allows at most 254 encoded values.
			int[] sida = new int[255];
			int I, m, u;

			if (contentLength == 0)
				throw new MimeCodecException(446, 
                    "Error decoding.");

            I = 0;
			m = this.contentLength;

			while (m > 0)
			{
				a = 0;
				do
				{
					if (I >= this.contents.Length)
						throw new MimeCodecException(446,
							"Error decoding: truncated subidentifier.");

					u = this.contents[I++] & 0xFF;
					// If any of the top seven bits are set, the next shift by seven would overflow
					// an int.
					if ((a & 0xFE000000L) != 0)
						throw new MimeCodecException(446,
							"Error decoding: subidentifier too loong.");

					// Each byte adds seven bits, and the high bit means another byte follows.
					a = (a << 7) + (u & ~0x80);
					--m;
				}
				while ((u & 0x80) != 0);
		
				if (recId == 0xFF)
					throw new MimeCodecException(446,
						"Error decoding: MaxObjID value (" + 0xFF
						+ ") has been reached.");

                sida[recId++] = a;
            }
			
			// Copy the values and recover the first two arcs
			int[] result = new int[recId];
			Array.Copy(sida, 0, result, 0, recId);
			// The first encoded value holds the first two arcs as first*40 + second. Example: 2A
			// (42) gives 1.2.
			a = result[1];
			result[0] = a / 40;
			result[1] = a % 40;

			return result;
		}

		// Converts array of ints containing an oid into a dotted oid string.
		
		private static string FormatOid(int[] ia)
		{
			System.Text.StringBuilder a = 
				new System.Text.StringBuilder();

			int n = ia.Length;
			int ctr = 0;
			while (ctr < n)
			{
				// The mask prints each arc as an unsigned 32-bit value.
				a.Append(4294967295L & ia[ctr]);
				if (ctr < n - 1)
					a.Append('.');
                ctr++;
			}
			return a.ToString();
		}

		internal static void DecodeCertInfo(byte[] UUq2, 
			ref nsoftware.Sys.Internal.Public.CERT_INFO zhC1, 
			int e, char kvQLy)
		{
			nsoftware.Sys.Internal.Public.CertMgrLib.SetCertInfoSignatureAlg(UUq2, ref zhC1);
		}
    }
	#endregion

	#region AsnPrintableString class
	
	internal sealed class AsnPrintableString : AsnValue
	{
		#region Privates variables
		internal string text = "";
		#endregion
		
		public AsnPrintableString()
		{
            expectedTag = 19;
		}

		public AsnPrintableString(string s)
		{
            expectedTag = 19;
			this.text = s;
		}
		
		public override void Encode(BerStream eng)
		{
			eng.WriteSizedBytes(PemEncodingHelper.EncodeDefault(text), expectedTag);
		}

		protected internal override void OnDecoded()
		{
			text = PemEncodingHelper.DecodeDefault(contents);
		}
	}
	#endregion
	
    #region AsnUtcTime class

    internal sealed class AsnUtcTime : AsnValue
    {
        #region Privates variables
        internal string timeText = "";
        #endregion

        #region constructor
        public AsnUtcTime()
        {
            this.expectedTag = 23;
            // No tag check is done, so both the UTCTime tag 23 and the GeneralizedTime tag 24 are
            // accepted. OnDecoded keeps the decoded tag.
            this.SetDefinite(false);
        }

        public AsnUtcTime(string s)
        {
            this.expectedTag = 23;
            this.timeText = s;
            this.SetDefinite(false);
        }
        #endregion

        // Sets the current time and picks the ASN.1 tag to match its length.
        public void SetTimeNow()
        {
            timeText = FormatCurrentTime();
            // yyMMddHHmmssZ is 13 characters and is written as UTCTime (23). The 15-character
            // four-digit-year form uses tag 24.
            if (ValueHelper.MeasureStringLength<string>(timeText, 854, 835) == 13)
                this.expectedTag = 23;
            else
                this.expectedTag = 24;
        }

        // Get a UTC time
        private static string FormatCurrentTime()
        {
            string shortTime = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(
                SystemClock.GetUtcNow('Ĉ', 286).ToString("yyMMddHHmmss", (IFormatProvider)CertificateEncoder.GetInvariantFormat(470, 'Ƹ')),
                "Z", 133, '¼');

            // UTCTime will work for years 1950-2049; later years need the four-digit form.
            string longTime = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(
                SystemClock.GetUtcNow('͵', 867).ToString("yyyyMMddHHmmss", (IFormatProvider)CertificateEncoder.GetInvariantFormat(828, '͒')),
                "Z", 966, 'Ͽ');

            // The two-digit form covers years 1950-2049, so from 2050 on the four-digit form is
            // used.
            return (SystemClock.GetUtcNow('ɳ', 613).Year >= 2050) ? longTime :
                shortTime;
        }

        public override void Encode(BerStream eng)
        {
            eng.WriteSizedBytes(PemEncodingHelper.EncodeDefault(timeText), expectedTag);
        }

        protected internal override void OnDecoded()
        {
            timeText = PemEncodingHelper.DecodeDefault(base.contents);
            // The decoded tag is kept so that encoding again writes the same time type.
            expectedTag = this.decodedTag;
        }
    }
    #endregion
	
	#endregion
}
