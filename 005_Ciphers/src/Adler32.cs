/*
 * Provides the building blocks for reading AES-encrypted payloads and reading and writing
 * BER/ASN.1 values. Adler32 keeps a running checksum. AesKeyStrength maps a strength level to key
 * and salt sizes. AesKeyDeriver runs PBKDF2 and splits its output into an encryption key, an
 * authentication key and a 2-byte verifier, caching the inputs so repeated calls skip the work.
 * AesDecryptStream reads the salt and verifier, checks the password, then buffers ciphertext,
 * feeds it to HMAC-SHA1 and decrypts it in place with the AesCtrCipher keystream, comparing the
 * 10-byte footer at the end. The Asn1Element family decodes tag-length-value headers incrementally
 * and encodes through BerStream.
 */
using System;
using System.Globalization;
using System.Text;
using MelmeTro;
using CryptoBridge = Asn1Codec.CryptoHelper3;
using IMetadataHandler = Asn1Codec.DateBound;
using AnnotationSource = Asn1Codec.FeedElement;
using Sha1Hash = Asn1Codec.HmacSha12;

namespace Ciphers
{
	partial class Adler32 : Checksum
	{
		/// <summary>
		/// Running byte sum, started at 1 by the constructor and always reduced below Modulus.
		/// </summary>
		internal int SumA;

		/// <summary>
		/// Running sum of every SumA value seen so far, also reduced below Modulus.
		/// </summary>
		internal int SumB;

		internal int Modulus = 65521;

		public Adler32()
		{
			SumA = 1;
			SumB = 0;
		}

		/// <summary>
		/// Reduces after every byte so neither sum can overflow an int; a count of 0 leaves the
		/// state unchanged. Example: from a fresh instance, the single byte 97 gives SumA = 98 and
		/// SumB = 98.
		/// </summary>
		public void Update(byte[] data, int offset, int count)
		{
			for (int k = offset; k < offset + count; k++)
			{
				SumA = (SumA + (data[k] & 0xFF)) % Modulus;
				SumB = (SumB + SumA) % Modulus;
			}
		}

		/// <summary>
		/// Packs SumB into the high 16 bits and SumA into the low 16; after the single byte 97 this
		/// gives (98 &lt;&lt; 16) + 98 = 6422626.
		/// </summary>
		public long GetValue()
		{
			long num = ((long)SumB << 16) + SumA;
			return num;
		}

		/// <summary>
		/// Big-endian: step i shifts by 24 - 8i, so the top byte comes first; 0x00620062 becomes 00
		/// 62 00 62.
		/// </summary>
		public byte[] ToBytes()
		{
			long num = GetValue();
			byte[] array = new byte[4];
			for (int i = 0; i < 4; i++)
			{
				array[i] = (byte)(num >> 24 - 8 * i & 0xFF);
			}
			return array;
		}
	}
	/// <summary>
	/// Level 1, 2 or 3 selects a key length of 16, 24 or 32 bytes with a salt half as long (8, 12
	/// or 16); any other level throws IOException.
	/// </summary>
	class AesKeyStrength
	{
		private EcKeySpec.CoordinatePair lengths;

		public int GetKeyLength()
		{
			int keyLength = lengths.first;
			return keyLength;
		}

		public int GetSaltLength()
		{
			int saltLength = lengths.second;
			return saltLength;
		}

		public AesKeyStrength(int level)
		{
			lengths.first = 0;
			lengths.second = 0;
			if (level == 3)
			{
				lengths.first = 32;
			}
			else if (level == 2)
			{
				lengths.first = 24;
			}
			else
			{
				if (level != 1)
				{
					throw new System.IO.IOException("Unknown level of AES encryption strength.");
				}
				lengths.first = 16;
			}
			lengths.second = lengths.first / 2;
		}
	}
	partial class AesKeyDeriver
	{
		internal byte[] EncryptionKey = null;

		internal byte[] AuthenticationKey = null;

		internal byte[] PasswordVerifier = null;

		internal int CachedKeyLength = 0;

		internal byte[] CachedNonce = new byte[0];

		internal byte[] CachedSalt = new byte[0];

		internal bool Initialized = false;

		public AesKeyDeriver()
		{
		}

		public void SetInitialized(bool value)
		{
			Initialized = value;
		}

		public byte[] GetEncryptionKey()
		{
			byte[] result = EncryptionKey;
			return result;
		}

		public byte[] GetAuthenticationKey()
		{
			byte[] result = AuthenticationKey;
			return result;
		}

		public byte[] GetPasswordVerifier()
		{
			byte[] result = PasswordVerifier;
			return result;
		}

		public byte[] GetCachedNonce()
		{
			byte[] result = CachedNonce;
			return result;
		}

		/// <summary>
		/// Compares password against CachedSalt and salt against CachedNonce, and re-derives only
		/// when either differs or the key length changed. PBKDF2 with 1000 iterations yields 2 + 2n
		/// bytes: bytes 0..n-1 form the encryption key, n..2n-1 the authentication key and the last
		/// two the verifier. For level 1 (n = 16) that is 34 bytes, split 0-15, 16-31 and 32-33.
		/// </summary>
		public void DeriveKeys(byte[] password, byte[] salt, AesKeyStrength strength)
		{
			if (!Asn1Codec.PemEncodingHelper.BytesEqual(password, CachedSalt) || !Asn1Codec.PemEncodingHelper.BytesEqual(salt, CachedNonce) || CachedKeyLength != strength.GetKeyLength())
			{
				Pbkdf2 pbkdf2 = new Pbkdf2(password, salt, 1000);
				int num = strength.GetKeyLength();
				byte[] array = pbkdf2.DeriveKey(2 + 2 * num);
				EncryptionKey = new byte[num];
				AuthenticationKey = new byte[num];
				PasswordVerifier = new byte[2];
				Array.Copy(array, 0, EncryptionKey, 0, num);
				Array.Copy(array, num, AuthenticationKey, 0, num);
				Array.Copy(array, num * 2, PasswordVerifier, 0, 2);
				// The caller's array references are cached, so later changes to those arrays
				// affect the next comparison.
				CachedSalt = password;
				CachedNonce = salt;
				CachedKeyLength = strength.GetKeyLength();
			}
		}

		/// <summary>
		/// Reuses CachedNonce as the salt only when Initialized is set and its length matches the
		/// strength; otherwise it draws fresh random bytes of the salt length. Afterwards
		/// GetCachedNonce returns the salt that was used.
		/// </summary>
		public void EnsureKeys(byte[] password, AesKeyStrength strength)
		{
			byte[] array = null;
			if (Initialized && CachedNonce.Length == strength.GetSaltLength())
			{
				array = CachedNonce;
			}
			else
			{
				array = CryptoBridge.GenerateRandomBytes(strength.GetSaltLength());
			}
			DeriveKeys(password, array, strength);
		}

		internal sealed class KeyContext
		{
			internal FeedNode Context;

			internal KeyContext()
			{
			}
		}

		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
		internal struct ItemWrapper
		{
			internal MIRORELDataItem Item;
		}
		/// <summary>
		/// The result depends only on first and second through object.Equals, which also returns
		/// true when both are null.
		/// </summary>
		internal static bool ObjectsEqual<T0, T1>(T0 first, T1 second, int key1, int key2)
		{
			return object.Equals(first, second);
		}
	}
	/// <summary>
	/// Builds a CTR keystream by encrypting a 16-byte counter with AES in ECB mode; XOR with the
	/// keystream both encrypts and decrypts.
	/// </summary>
	class AesCtrCipher
	{
		internal System.Security.Cryptography.SymmetricAlgorithm Aes = null;

		internal System.Security.Cryptography.ICryptoTransform Encryptor = null;

		internal byte[] Counter = new byte[16];

		internal int BlockSize = 16;

		public AesCtrCipher(byte[] key)
		{
			Aes = CryptoBridge.CreateSymmetricAlgorithm("aes");
			CryptoBridge.SetCipherMode(Aes, System.Security.Cryptography.CipherMode.ECB);
			// ECB uses no IV, so the zero vector passed here has no effect on the output.
			Encryptor = Aes.CreateEncryptor(key, new byte[BlockSize]);
			int num = 1;
			while (num < Counter.Length)
			{
				Counter[num] = 0;
				num++;
			}
			// The counter is little-endian and starts at 1, so the first keystream block comes
			// from counter value 1.
			Counter[0] = 1;
		}

		public int GetBlockSize()
		{
			int num = BlockSize;
			return num;
		}

		/// <summary>
		/// Little-endian increment with carry: byte 0 gains 1 and only a wrap to 0 carries into the
		/// next byte, so [FF, 00, ...] becomes [00, 01, ...].
		/// </summary>
		private void IncrementCounter()
		{
			for (int i = 0; i < Counter.Length; i++)
			{
				Counter[i] = (byte)(Counter[i] + 1 & 0xFF);
				if (Counter[i] != 0)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Encrypts the current counter and only then advances it, so each counter value is used
		/// exactly once.
		/// </summary>
		public byte[] GenerateKeystreamBlock()
		{
			byte[] block = new byte[Counter.Length];
			Encryptor.TransformBlock(Counter, 0, 16, block, 0);
			IncrementCounter();
			return block;
		}

		/// <summary>
		/// The size check sits outside the try, so its own message survives; any failure inside is
		/// rethrown as a generic IOException.
		/// </summary>
		public void ApplyKeystreamBlock(byte[] data)
		{
			if (data.Length != Counter.Length)
			{
				throw new System.IO.IOException("Wrong data size for AES encryption.");
			}
			try
			{
				byte[] keystream = GenerateKeystreamBlock();
				for (int i = 0; i < data.Length; i++)
				{
					data[i] ^= keystream[i];
				}
			}
			catch (Exception)
			{
				throw new System.IO.IOException("Unable to get keystream block.");
			}
		}

		public void ApplyKeystream(byte[] data)
		{
			ApplyKeystreamSpan(data, 0, data.Length);
		}

		/// <summary>
		/// count must be a multiple of 16 and each pass consumes one keystream block; a count of 0
		/// does nothing. An index past the array end is reported as an IOException.
		/// </summary>
		public void ApplyKeystreamSpan(byte[] data, int offset, int count)
		{
			if (count % BlockSize != 0)
			{
				throw new System.IO.IOException("EncryptData: Block size mismatch.");
			}
			try
			{
				while (count > 0)
				{
					byte[] keystream = GenerateKeystreamBlock();
					for (int j = 0; j < keystream.Length; j++)
					{
						data[offset + j] ^= keystream[j];
					}
					offset += BlockSize;
					count -= BlockSize;
				}
			}
			catch (Exception)
			{
				throw new System.IO.IOException("EncryptData: Unable to encrypt data.");
			}
		}
	}
	/// <summary>
	/// Expects the base stream to hold, in order, the salt, a 2-byte password verifier, the
	/// ciphertext and a 10-byte authentication footer, with PayloadLength covering all of them.
	/// </summary>
	class AesDecryptStream : StreamWrapper
	{
		internal const int AuthCodeLength = 10;

		internal StreamWrapper BaseStream;

		internal byte[] Salt = null;

		internal byte[] VerifierBuffer = new byte[2];

		internal byte[] EncryptionKey = null;

		internal byte[] AuthenticationKey = null;

		internal AesCtrCipher Decryptor = null;

		internal AesKeyStrength KeyStrength = null;

		internal byte[] Buffer2 = new byte[16000];

		internal int BufferPosition = 0;

		internal int BufferLength = 0;

		internal bool FooterReached = false;

		internal long PayloadLength = 0L;

		internal long BytesRead = 0L;

		internal byte[] Footer = null;

		internal Sha1Hash Hmac = null;

		/// <summary>
		/// A wrong password is caught at the 2-byte verifier comparison, before any payload is
		/// read, and raises CodecException 105; a CryptographicException during setup becomes code
		/// 199.
		/// </summary>
		public AesDecryptStream(StreamWrapper stream, byte[] password, int strength, long payloadLength, AesKeyDeriver keyDeriver)
		{
			try
			{
				BaseStream = stream;
				Footer = new byte[10];
				KeyStrength = new AesKeyStrength(strength);
				Salt = new byte[KeyStrength.GetSaltLength()];
				stream.ReadBlock(Salt, 0, KeyStrength.GetSaltLength());
				stream.ReadBlock(VerifierBuffer, 0, 2);
				keyDeriver.DeriveKeys(password, Salt, KeyStrength);
				EncryptionKey = keyDeriver.GetEncryptionKey();
				AuthenticationKey = keyDeriver.GetAuthenticationKey();
				byte[] verifier = keyDeriver.GetPasswordVerifier();
				if (!Asn1Codec.PemEncodingHelper.BytesEqual(verifier, VerifierBuffer))
				{
					throw new CodecException(105, "The password is missing or incorrect.");
				}
				Decryptor = new AesCtrCipher(EncryptionKey);
				Hmac = new Sha1Hash(AuthenticationKey);
				Hmac.Initialize();
			}
			catch (System.Security.Cryptography.CryptographicException)
			{
				throw new CodecException(199, "Error creating keys.");
			}
			PayloadLength = payloadLength;
			// The salt and verifier already consumed count toward PayloadLength, so BytesRead
			// starts past them.
			BytesRead = Salt.Length + 2;
		}

		/// <summary>
		/// Rounds up to the next multiple: RoundUp(20, 16) = 35 / 16 * 16 = 32, while RoundUp(32,
		/// 16) stays 32.
		/// </summary>
		private int RoundUp(int value, int multiple)
		{
			int result = (value + (multiple - 1)) / multiple * multiple;
			return result;
		}

		/// <summary>
		/// Tries to make count decrypted bytes available at BufferPosition and returns how many are
		/// ready (at most count), or -1 once the footer has been handled and nothing is left. The
		/// buffer restarts only when BufferPosition reaches the end of the 16000-byte array. Reads
		/// default to 1024 bytes but are capped so the footer never enters the buffer. Example:
		/// PayloadLength 100 with an 8-byte salt gives BytesRead 10; with nothing buffered, 10 + 0
		/// + 10 + 1024 &gt;= 100, so toRead = 100 - 0 - 10 - 10 = 80 and this becomes the last
		/// chunk.
		/// </summary>
		private int FillBuffer(int count)
		{
			int result;
			if (BufferPosition == Buffer2.Length)
			{
				BufferPosition = 0;
				BufferLength = 0;
			}
			int start = BufferLength;
			int available = BufferLength - BufferPosition;
			if (available >= count)
			{
				result = count;
			}
			else if (FooterReached)
			{
				if (available > 0)
				{
					result = available;
				}
				else
				{
					result = -1;
				}
			}
			else
			{
				int toRead = 0;
				bool lastChunk = false;
				if (BufferLength < Buffer2.Length)
				{
					toRead = 1024;
					if (count > toRead + available)
					{
						toRead = RoundUp(count - available, Decryptor.GetBlockSize());
					}
					if (toRead > Buffer2.Length - BufferLength)
					{
						toRead = Buffer2.Length - BufferLength;
					}
					if (BytesRead + available + 10L + toRead >= PayloadLength)
					{
						toRead = (int)(PayloadLength - available - 10L - BytesRead);
						lastChunk = true;
					}
				}
				while (toRead > 0)
				{
					int read = BaseStream.ReadBlock(Buffer2, BufferLength, toRead);
					if (read == -1)
					{
						throw new System.IO.IOException("Unexpected EOF; AES footer not found.");
					}
					toRead -= read;
					BufferLength += read;
				}
				// Only the bytes added by this call are authenticated and decrypted; earlier bytes
				// were handled by earlier calls.
				int decryptLength = BufferLength - start;
				if (lastChunk)
				{
					FooterReached = true;
					// The final ciphertext may end mid-block, so the decrypt span is rounded up to
					// 16; bytes beyond BufferLength are never returned.
					decryptLength = RoundUp(decryptLength, Decryptor.GetBlockSize());
					for (int i = 0; i < 10; i++)
					{
						int value = BaseStream.ReadByte();
						if (value == -1)
						{
							throw new System.IO.IOException("Unexpected end of AES data: could not read footer.");
						}
						Footer[i] = (byte)value;
					}
				}
				try
				{
					// The HMAC runs over the ciphertext before the in-place decryption below, so
					// this order must not be swapped.
					Hmac.TransformBlock(Buffer2, start, BufferLength - start, Buffer2, start);
					if (lastChunk)
					{
						Hmac.TransformFinalBlock(Asn1Codec.SessionBase.EmptyBytes, 0, 0);
						byte[] hash = CryptoBridge.GetHashValue((System.Security.Cryptography.HashAlgorithm)Hmac);
						// Only the first 10 bytes of the HMAC-SHA1 digest are compared with the
						// footer; any exception here, including a mismatch, is rewrapped as an
						// IOException carrying its message.
						for (int j = 0; j < Footer.Length; j++)
						{
							if (Footer[j] != hash[j])
							{
								throw new System.IO.IOException("Authentication code mismatch in AES block.");
							}
						}
					}
				}
				catch (Exception ex)
				{
					throw new System.IO.IOException(CodecException.GetMessage(ex));
				}
				Decryptor.ApplyKeystreamSpan(Buffer2, start, decryptLength);
				available = BufferLength - BufferPosition;
				if (available < count)
				{
					result = available;
				}
				else
				{
					result = count;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns -1 once every byte before the footer has been consumed (BytesRead + 10 ==
		/// PayloadLength) or when FillBuffer reports the end.
		/// </summary>
		public override int ReadByte()
		{
			int result = 0;
			if (FillBuffer(1) == -1)
			{
				result = -1;
			}
			else if (BytesRead + 10L == PayloadLength)
			{
				result = -1;
			}
			else
			{
				BytesRead++;
				byte[] array = Buffer2;
				int position = BufferPosition;
				BufferPosition = position + 1;
				result = array[position];
			}
			return result;
		}

		/// <summary>
		/// May return fewer bytes than requested when the buffer holds less; a count of 0 returns 0
		/// without touching the base stream.
		/// </summary>
		public override int ReadBlock(byte[] buffer, int offset, int count)
		{
			int result;
			if (count == 0)
			{
				result = 0;
			}
			else
			{
				int num = FillBuffer(count);
				if (num == -1)
				{
					result = -1;
				}
				else
				{
					Array.Copy(Buffer2, BufferPosition, buffer, offset, num);
					BufferPosition += num;
					BytesRead += num;
					result = num;
				}
			}
			return result;
		}
	}
	/// <summary>
	/// Decodes a BER element in steps: when data is too short, the read methods return the offset
	/// without advancing and keep IsComplete and IsDone, so a later call with more data resumes.
	/// Subclasses refine ReadValue, AfterRead and Encode.
	/// </summary>
	class Asn1Element
	{
		public const int DefaultErrorCode = 222;

		internal int Tag = 5;

		internal byte[] Value = new byte[0];

		internal bool ValidateTag = true;

		internal bool HasValue;

		internal bool IsTagged;

		internal bool IsBer = true;

		internal int HeaderLength = 0;

		internal int Identifier = 0;

		internal int Length = 0;

		internal bool IsEndMarked = false;

		internal bool IsComplete = false;

		internal bool IsDone = false;

		internal bool IsContinued;

		internal bool IsIndefinite;

		public void SetTag(int tag)
		{
			Tag = tag;
		}

		public void SetValidateTag(bool value)
		{
			ValidateTag = value;
		}

		public void SetBer(bool value)
		{
			IsBer = value;
		}

		public bool GetBer()
		{
			bool isBer = IsBer;
			return isBer;
		}

		public virtual void Encode(BerStream stream)
		{
			stream.WriteRawOctets(Value, Tag);
		}

		/// <summary>
		/// Requires the whole element to be present in data; otherwise it throws CodecException
		/// 447.
		/// </summary>
		public void ReadExact(byte[] data)
		{
			ReadElement(data, 0);
			if (!IsDone)
			{
				throw new CodecException(447, "No more data.");
			}
		}

		/// <summary>
		/// Reads the header first, finishes at once on a definite zero length, checks the tag when
		/// ValidateTag is set, then reads the value; AfterRead runs only once the element is done.
		/// </summary>
		public virtual int ReadElement(byte[] data, int offset)
		{
			if (IsDone)
			{
				return offset;
			}
			if (!IsComplete)
			{
				offset = ReadHeader(data, offset);
				if (!IsComplete)
				{
					return offset;
				}
				// A definite length of 0 finishes the element with Value left empty; AfterRead still
				// runs.
				if (!IsEndMarked && Length == 0)
				{
					IsDone = true;
					AfterRead();
					return offset;
				}
				if (ValidateTag)
				{
					ThrowIfTagMismatch();
				}
			}
			offset = ReadValue(data, offset);
			if (IsDone)
			{
				AfterRead();
			}
			return offset;
		}

		/// <summary>
		/// Copies Value only when all Length bytes are present; otherwise it returns the same
		/// offset so the call can be retried. Indefinite-length values throw 702.
		/// </summary>
		protected internal virtual int ReadValue(byte[] data, int offset)
		{
			if (IsEndMarked)
			{
				throw new CodecException(702, "Not implemented.");
			}
			if (IsComplete && offset + Length <= data.Length)
			{
				Value = Asn1Codec.PemEncodingHelper.CopyRange(data, offset, Length);
				offset += Length;
				IsDone = true;
			}
			else
			{
				return offset;
			}
			offset = SkipEndMarker(data, offset);
			return offset;
		}

		protected internal virtual void AfterRead()
		{
		}

		/// <summary>
		/// Needs at least two bytes. High-tag-number identifiers (low five bits all set) are
		/// rejected with 305. In long form the low seven bits give the count of length octets: 0
		/// means indefinite and more than 4 is rejected. Example: 30 82 01 2C gives Length 0x012C =
		/// 300 and HeaderLength 4.
		/// </summary>
		public int ReadHeader(byte[] data, int offset)
		{
			if (data.Length - offset < 2)
			{
				return offset;
			}
			Identifier = ReadUnsignedByte(data, offset++);
			int headerLength = 1;
			if ((Identifier & 0x1F) == 31)
			{
				throw new CodecException(305, "Unsupported version.");
			}
			int lengthByte = ReadUnsignedByte(data, offset++);
			headerLength++;
			// Identifier and length bytes that are each 0x00 or 0x20 mark an end-of-contents pair,
			// which completes the element.
			IsDone = ((Identifier & -33) == 0 && (lengthByte & -33) == 0);
			if (IsDone)
			{
				return offset;
			}
			if ((lengthByte & 0x80) > 0)
			{
				lengthByte = (byte)(lengthByte & 0x7F);
				IsEndMarked = (lengthByte == 0);
				if (IsEndMarked)
				{
					IsComplete = true;
					return offset;
				}
				if (lengthByte > 4)
				{
					throw new CodecException(446, "Error decoding.");
				}
				Length = 0;
				if (offset + lengthByte > data.Length)
				{
					// Too few length octets: steps back over both consumed bytes so the header is
					// read again next time.
					return offset - 2;
				}
				for (int i = 0; i < lengthByte; i++)
				{
					Length = (Length << 8) | ReadUnsignedByte(data, offset++);
					headerLength++;
				}
			}
			else
			{
				Length = lengthByte;
			}
			IsComplete = true;
			HeaderLength = headerLength;
			return offset;
		}

		protected internal int ReadUnsignedByte(byte[] data, int offset)
		{
			int result = data[offset] & 0xFF;
			return result;
		}

		/// <summary>
		/// Returns the element's own encoding: Decode writes it through Encode into a new BerStream
		/// and returns the built segment.
		/// </summary>
		public byte[] DecodeValue()
		{
			BerSegment segment = Decode();
			return (byte[])segment.bytes;
		}

		public BerSegment Decode()
		{
			BerStream stream = new BerStream();
			Encode(stream);
			BerSegment segment = stream.BuildEncoded();
			return segment;
		}

		/// <summary>
		/// Ignores bit 0x20 (constructed) on both sides, so an identifier of 0x30 matches a Tag of
		/// 0x10.
		/// </summary>
		protected internal void ThrowIfTagMismatch()
		{
			int num = Identifier & -33;
			if (num != (Tag & -33))
			{
				int errorCode = 222;
				throw new CodecException(errorCode, "ASN type mismatch. Expected: " + Tag + " Found: " + Identifier);
			}
		}

		public void CaptureTag()
		{
			Tag = Identifier;
		}

		/// <summary>
		/// For indefinite length, requires a 00 00 pair and skips it; with fewer than two bytes
		/// left it returns without setting IsDone.
		/// </summary>
		public int SkipEndMarker(byte[] data, int offset)
		{
			if (IsEndMarked)
			{
				if (offset + 1 >= data.Length)
				{
					return offset;
				}
				if (ReadUnsignedByte(data, offset) != 0 || ReadUnsignedByte(data, offset + 1) != 0)
				{
					throw new CodecException(446, "Error decoding.");
				}
				offset += 2;
			}
			IsDone = true;
			return offset;
		}
	}
	/// <summary>
	/// Accepts any tag and adopts the identifier it read, so encoding it again writes the same tag.
	/// </summary>
	class Asn1ConstructedElement : Asn1Element
	{
		public Asn1ConstructedElement()
		{
			ValidateTag = false;
		}

		protected internal override void AfterRead()
		{
			CaptureTag();
		}
	}
	class Asn1GenericElement : Asn1Element
	{
	}
	class Asn1NullElement : Asn1Element
	{
		public Asn1NullElement()
		{
			Tag = 5;
		}

		public override void Encode(BerStream stream)
		{
			stream.WriteEmpty(Tag);
		}

		/// <summary>
		/// ReadElement already finishes a definite zero-length element before calling this, so a
		/// definite length that reaches here is nonzero and is rejected.
		/// </summary>
		protected internal override int ReadValue(byte[] data, int offset)
		{
			if (Length != 0)
			{
				throw new CodecException(446, "Error decoding: malformed NULL.");
			}
			return offset;
		}
	}
	class Asn1IntegerElement : Asn1Element
	{
		private const int MaxLength = 4;

		internal int IntValue;

		public Asn1IntegerElement()
		{
			Tag = 2;
		}

		public override void Encode(BerStream stream)
		{
			stream.WriteInt(IntValue, Tag);
		}

		/// <summary>
		/// Decodes up to four big-endian two's-complement bytes, seeding with -1 when the first
		/// byte's top bit is set. Example: FF 7F gives -1, then (-1 &lt;&lt; 8) | 0xFF = -1, then
		/// (-1 &lt;&lt; 8) | 0x7F = -129.
		/// </summary>
		protected internal override void AfterRead()
		{
			if (Length > 4)
			{
				throw new CodecException(446, "Error decoding.");
			}
			IntValue = (((Value[0] & 0x80) != 0) ? (-1) : 0);
			for (int i = 0; i < Length; i++)
			{
				IntValue = (IntValue << 8) | (Value[i] & 0xFF);
			}
		}
	}
	class Asn1BitStringElement : Asn1Element
	{
		internal sealed class ElementGroup
		{
			internal CipherKey FirstElement;

			internal CipherKey SecondElement;

			internal CipherKey ThirdElement;

			internal CipherKey FourthElement;

			internal ElementGroup()
			{
			}
		}

		internal sealed class NameGroup
		{
			internal string[] Names;

			internal IMetadataHandler Header;

			internal AnnotationSource Details;

			internal NameGroup()
			{
			}
		}

		public CipherKey GetBitString()
		{
			CipherKey key = new CipherKey(1, Value);
			return key;
		}

		public Asn1BitStringElement()
		{
			Tag = 2;
		}

		public override void Encode(BerStream stream)
		{
			stream.WriteRawOctets(Value, Tag);
		}
	}
	class Asn1ObjectIdElement : Asn1Element
	{
		internal string OidText;

		// OidText under the names the certificate and key writers set it by.
		internal string P { get { return OidText; } set { OidText = value; } }

		internal string Oid { get { return OidText; } set { OidText = value; } }

		public Asn1ObjectIdElement()
		{
			Tag = 6;
		}

		public override void Encode(BerStream stream)
		{
			stream.WriteObjectIdTagged(OidText, Tag);
		}

		/// <summary>
		/// Converts the raw subidentifiers into dotted text once the value has been read.
		/// </summary>
		protected internal override void AfterRead()
		{
			OidText = JoinComponents(DecodeComponents());
		}

		/// <summary>
		/// Reads base-128 subidentifiers in which a set high bit means more bytes follow, storing
		/// them from index 1; the first one is then split into two arcs, value / 40 and value % 40.
		/// Example: 2A 86 48 gives 42 and (6 &lt;&lt; 7) + 72 = 840, producing 1, 2, 840.
		/// </summary>
		private int[] DecodeComponents()
		{
			int component;
			int count = 1;
			int[] components = new int[255];
			if (Length == 0)
			{
				throw new CodecException(446, "Error decoding.");
			}
			int index = 0;
			int remaining = Length;
			while (remaining > 0)
			{
				component = 0;
				int octet;
				do
				{
					octet = (Value[index++] & 0xFF);
					// Rejects a subidentifier whose top seven bits are already set, since the next
					// 7-bit shift would overflow 32 bits.
					if ((component & 4261412864L) != 0L)
					{
						throw new CodecException(446, "Error decoding: subidentifier too loong.");
					}
					component = (component << 7) + (octet & -129);
					remaining--;
				}
				while ((octet & 0x80) != 0);
				// Index 0 is reserved for the split, so at most 254 subidentifiers fit.
				if (count == 255)
				{
					throw new CodecException(446, "Error decoding: MaxObjID value (" + 255 + ") has been reached.");
				}
				components[count++] = component;
			}
			int[] result = new int[count];
			Array.Copy(components, 0, result, 0, count);
			component = result[1];
			result[0] = component / 40;
			result[1] = component % 40;
			return result;
		}

		private static string JoinComponents(int[] components)
		{
			StringBuilder builder = new StringBuilder();
			int num = components.Length;
			for (int i = 0; i < num; i++)
			{
				// Each component is printed as unsigned, so one with its top bit set still prints
				// as a positive number.
				builder.Append((uint)(0xFFFFFFFFu & components[i]));
				if (i < num - 1)
				{
					builder.Append('.');
				}
			}
			return builder.ToString();
		}
	}
	class Asn1StringElement : Asn1Element
	{
		internal string Text = "";

		public Asn1StringElement()
		{
			Tag = 19;
		}

		public Asn1StringElement(string text)
		{
			Tag = 19;
			Text = text;
		}

		public override void Encode(BerStream stream)
		{
			// Writes the text as UTF-8 octets under the current Tag, which defaults to 19.
			stream.WriteRawOctets(EncodingUtilities.EncodeUtf8(Text), Tag);
		}

		protected internal override void AfterRead()
		{
			Text = Asn1Codec.PemEncodingHelper.DecodeDefault(Value);
		}
	}
	class Asn1TimeElement : Asn1Element
	{
		internal string TimeText = "";

		public Asn1TimeElement()
		{
			Tag = 23;
			SetValidateTag(false);
		}

		public Asn1TimeElement(string text)
		{
			Tag = 23;
			TimeText = text;
			SetValidateTag(false);
		}

		/// <summary>
		/// Replaces TimeText with the current UTC time; a 13-character text (12 digits plus Z) is
		/// tagged UTCTime (23) and the longer form GeneralizedTime (24).
		/// </summary>
		public void ResolveTimeTag()
		{
			TimeText = GetCurrentTimeText();
			if (TimeText.Length == 13)
			{
				Tag = 23;
			}
			else
			{
				Tag = 24;
			}
		}

		/// <summary>
		/// Uses the two-digit-year form while the UTC year is below the cutoff in the code and the
		/// four-digit form after it.
		/// </summary>
		private static string GetCurrentTimeText()
		{
			string shortForm = DateTime.Now.ToUniversalTime().ToString("yyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
			string longForm = DateTime.Now.ToUniversalTime().ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
			if (DateTime.Now.ToUniversalTime().Year < 2050)
			{
				return shortForm;
			}
			return longForm;
		}

		public override void Encode(BerStream stream)
		{
			stream.WriteRawOctets(EncodingUtilities.EncodeUtf8(TimeText), Tag);
		}

		/// <summary>
		/// Tag validation is off for this type, so the tag actually read (23 or 24) is kept and
		/// reused when the element is encoded again.
		/// </summary>
		protected internal override void AfterRead()
		{
			TimeText = Asn1Codec.PemEncodingHelper.DecodeDefault(Value);
			Tag = Identifier;
		}
	}
}
