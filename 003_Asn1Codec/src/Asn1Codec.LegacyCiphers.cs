/*
 * Wraps the RC2 and Triple DES ciphers around .NET ICryptoTransform objects for whole-buffer and
 * streamed use, and reads and writes two nested ASN.1 SEQUENCE structures. Each cipher method
 * builds a SymmetricAlgorithm and sets PKCS7 padding, plus the key size for RC2. It then creates a
 * transform from the key and IV through a helper factory, and either runs one TransformFinalBlock
 * call or loops over fixed-size buffers. The RC2 methods refuse to run in FIPS mode, and every RC4
 * entry point throws. The two ASN.1 readers decode their children in a fixed order, stop early on
 * incomplete input, and peek at one tag byte once to decide whether an optional last child is
 * present.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// Every public RC2 method checks SessionBase.IsFipsMode first and throws
	/// CryptographicException before building any algorithm object when that flag is set.
	/// </summary>
	internal sealed class Rc2Helper
	{
		/// <summary>
		/// The whole buffer goes through one TransformFinalBlock call, so data must hold the
		/// complete message, and padding is handled inside that call.
		/// </summary>
		public static byte[] DecryptRc2(byte[] data, byte[] key, byte[] iv, int keySize)
		{
			object transform;
			if (!SessionBase.IsFipsMode)
			{
				SymmetricAlgorithm algorithm = new Rc2Algorithm();
				// Key size and padding are set on the algorithm object before the transform is
				// built from it.
				EncryptingWriter.SetKeySize(algorithm, keySize, 'ζ', 'κ');
				ServerEventForwarder.ApplyPadding(algorithm, PaddingMode.PKCS7, 685, '˺');
				transform = CryptoTransformFactory.CreateTransform(algorithm, key, iv, 388, 385);
				Array result = ((ICryptoTransform)transform).TransformFinalBlock(data, 0, data.Length);
				return result as byte[];
			}
			throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
		}

		/// <summary>
		/// Takes the same steps as DecryptRc2, except that the transform comes from
		/// MemoryBufferStream.CreateDecryptorTransform rather than
		/// CryptoTransformFactory.CreateTransform; the direction each factory yields is decided
		/// inside that factory.
		/// </summary>
		public static byte[] EncryptRc2(byte[] data, byte[] key, byte[] iv, int keySize)
		{
			IDisposable transform;
			if (!SessionBase.IsFipsMode)
			{
				SymmetricAlgorithm algorithm = new Rc2Algorithm();
				EncryptingWriter.SetKeySize(algorithm, keySize, '͵', '\u0379');
				ServerEventForwarder.ApplyPadding(algorithm, PaddingMode.PKCS7, 252, '«');
				transform = MemoryBufferStream.CreateDecryptorTransform(algorithm, key, iv, 57, 116);
				Array result = ((ICryptoTransform)transform).TransformFinalBlock(data, 0, data.Length);
				return result as byte[];
			}
			throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
		}

		/// <summary>
		/// Streams input through the transform in buffers of 1000 blocks. Optional prefix bytes go
		/// in front of the first read, and each non-null hash in hashes is fed the same input
		/// bytes.
		/// </summary>
		public static void DecryptStreamRc2(byte[] prefix, StreamAdapter input, StreamAdapter output, byte[] key, byte[] iv, int keySize, HashAlgorithm[] hashes)
		{
			if (!SessionBase.IsFipsMode)
			{
				SymmetricAlgorithm algorithm = new Rc2Algorithm();
				IDisposable transform = null;
				EncryptingWriter.SetKeySize(algorithm, keySize, '̼', '̰');
				ServerEventForwarder.ApplyPadding(algorithm, PaddingMode.PKCS7, 75, '\u001C');
				transform = CryptoTransformFactory.CreateTransform(algorithm, key, iv, 304, 309);
				// Each buffer holds 1000 blocks, so with an 8-byte block the input buffer is 8000
				// bytes. TransformBlock only ever receives a completely full buffer, which is a
				// whole number of blocks.
				byte[] inputBuffer = new byte[((ICryptoTransform)transform).InputBlockSize * 1000];
				byte[] outputBuffer = new byte[((ICryptoTransform)transform).OutputBlockSize * 1000];
				int count = 0;
				int written = 0;
				// The prefix is placed at the start of the buffer and count starts after it, so
				// the first read only fills the remainder. The prefix is then transformed and
				// hashed together with that first read.
				if (prefix.Length > 0)
				{
					XmlCanonicalWriter.CopyBytes(prefix, inputBuffer, prefix.Length, 689, 761);
					count = prefix.Length;
				}
				// Each non-null hash is reset before any data is fed, so the digests cover only
				// this call's prefix and input; null entries are skipped in every loop.
				for (int j = 0; j < hashes.Length; j++)
				{
					if (hashes[j] != null)
					{
						HashInitializer.InitializeHash(hashes[j], 411, 487);
					}
				}
				// Each read adds to count, and Math.Max stops a negative return from lowering it.
				// The body runs only when the buffer is exactly full, and a short or zero read
				// ends the loop with count holding the leftover bytes. Example: 20000 input bytes
				// with an 8000-byte buffer give two full passes and a final block of 4000 bytes.
				while ((count += Math.Max(0, input.ReadRange(inputBuffer, count, inputBuffer.Length - count))) > 0 && count == inputBuffer.Length)
				{
					written = ((ICryptoTransform)transform).TransformBlock(inputBuffer, 0, count, outputBuffer, 0);
					for (int k = 0; k < hashes.Length; k++)
					{
						if (hashes[k] != null)
						{
							// The hashes are passed the input buffer, not the transformed output,
							// so they digest the bytes as read.
							CbcCipher.TransformHashBlock(hashes[k], inputBuffer, 0, count, inputBuffer, 0, '%', 85);
						}
					}
					output.WriteRange(outputBuffer, 0, written);
					// Count is reset after each full buffer so that the next read refills from
					// index 0.
					count = 0;
				}
				// The leftover bytes, which may be zero, go through TransformFinalBlock, where the
				// PKCS7 padding step happens. The same leftover range then closes each hash.
				output.Write(((ICryptoTransform)transform).TransformFinalBlock(inputBuffer, 0, (count == -1) ? 0 : count));
				for (int l = 0; l < hashes.Length; l++)
				{
					if (hashes[l] != null)
					{
						hashes[l].TransformFinalBlock(inputBuffer, 0, (count == -1) ? 0 : count);
					}
				}
				return;
			}
			throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
		}

		/// <summary>
		/// Reads whole buffers with input.Read and sends each full buffer through TransformBlock; a
		/// short or zero read ends the loop, and the leftover goes to TransformFinalBlock. Unlike
		/// DecryptStreamRc2, this method takes no prefix and does no hashing.
		/// </summary>
		public static void EncryptStreamRc2(StreamAdapter input, StreamAdapter output, byte[] key, byte[] iv, int keySize)
		{
			if (!SessionBase.IsFipsMode)
			{
				SymmetricAlgorithm algorithm = new Rc2Algorithm();
				IDisposable transform = null;
				EncryptingWriter.SetKeySize(algorithm, keySize, '̰', '̼');
				ServerEventForwarder.ApplyPadding(algorithm, PaddingMode.PKCS7, 939, 'ϼ');
				transform = MemoryBufferStream.CreateDecryptorTransform(algorithm, key, iv, 744, 677);
				byte[] inputBuffer = new byte[((ICryptoTransform)transform).InputBlockSize * 1000];
				int count;
				while ((count = input.Read(inputBuffer)) > 0)
				{
					// A new output buffer is allocated on every pass, sized at 1000 output blocks.
					byte[] outputBuffer = new byte[((ICryptoTransform)transform).OutputBlockSize * 1000];
					if (count == inputBuffer.Length)
					{
						int written = ((ICryptoTransform)transform).TransformBlock(inputBuffer, 0, count, outputBuffer, 0);
						output.WriteRange(outputBuffer, 0, written);
					}
					else
					{
						break;
					}
				}
				// A read of -1 also ends the loop and is mapped to an empty final range. When the
				// input length is an exact multiple of the buffer size, the last read returns 0
				// and TransformFinalBlock receives zero bytes.
				output.Write(((ICryptoTransform)transform).TransformFinalBlock(inputBuffer, 0, (count == -1) ? 0 : count));
				return;
			}
			throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
		}

		/// <summary>
		/// Builds a fully configured transform, key and IV included, only to read its
		/// InputBlockSize.
		/// </summary>
		public static int GetRc2BlockSize(byte[] key, byte[] iv, int keySize)
		{
			if (!SessionBase.IsFipsMode)
			{
				IDisposable transform = null;
				SymmetricAlgorithm algorithm = new Rc2Algorithm();
				EncryptingWriter.SetKeySize(algorithm, keySize, '̇', '̋');
				ServerEventForwarder.ApplyPadding(algorithm, PaddingMode.PKCS7, 837, '̒');
				transform = CryptoTransformFactory.CreateTransform(algorithm, key, iv, 767, 762);
				return ((ICryptoTransform)transform).InputBlockSize;
			}
			throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
		}

		public Rc2Helper()
		{
		}

		internal sealed class HandlePair
		{
			internal IntPtr ContextHandle;

			internal IntPtr KeyHandle;

			internal HandlePair()
			{
			}
		}
	}
	/// <summary>
	/// Every member except ConvertToUniversalTime throws a plain Exception at once, whatever its
	/// arguments.
	/// </summary>
	internal sealed class Rc4Unsupported
	{
		public static byte[] EncryptRc4(byte[] data, byte[] key)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}

		public static byte[] DecryptRc4(byte[] data, byte[] key)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}

		public static void EncryptStreamRc4(byte[] prefix, StreamAdapter input, StreamAdapter output, byte[] key, HashAlgorithm[] hashes)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}

		public static void DecryptStreamRc4(StreamAdapter input, StreamAdapter output, byte[] key)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}

		public static int GetRc4BlockSize(byte[] key, byte[] iv)
		{
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}

		/// <summary>
		/// Returns value converted to UTC only when key XOR salt equals 61; any other pair yields
		/// default(DateTime), which is DateTime.MinValue.
		/// </summary>
		internal static DateTime ConvertToUniversalTime(ref DateTime value, char key, short salt)
		{
			if ((key ^ salt) - 61 == 0)
			{
				return value.ToUniversalTime();
			}
			return default(DateTime);
		}
	}
	/// <summary>
	/// Uses the same buffer and loop logic as the RC2 helpers, but has no FIPS check and sets no
	/// key size, and it gets the algorithm from CryptoHelper.CreateSymmetricAlgorithm("3des").
	/// </summary>
	internal sealed class TripleDesHelper
	{
		public static byte[] DecryptTripleDes(byte[] data, byte[] key, byte[] iv)
		{
			IDisposable transform = null;
			SymmetricAlgorithm algorithm = CryptoHelper.CreateSymmetricAlgorithm("3des");
			ServerEventForwarder.ApplyPadding(algorithm, PaddingMode.PKCS7, 603, 'Ȍ');
			// The IV is copied into a new array, and the copy, not the caller's iv array, is
			// handed to the transform factory.
			byte[] ivCopy = new byte[iv.Length];
			ServerEventForwarder.CopyArray(iv, 0, ivCopy, 0, iv.Length, 533, 'ɂ');
			transform = CryptoTransformFactory.CreateTransform(algorithm, key, ivCopy, 856, 861);
			Array result = ((ICryptoTransform)transform).TransformFinalBlock(data, 0, data.Length);
			return result as byte[];
		}

		public static byte[] DecryptTripleDesWithKey(byte[] data, byte[] key, byte[] iv)
		{
			IDisposable transform = null;
			SymmetricAlgorithm algorithm = CryptoHelper.CreateSymmetricAlgorithm("3des");
			ServerEventForwarder.ApplyPadding(algorithm, PaddingMode.PKCS7, 265, 'Ş');
			byte[] ivCopy = new byte[iv.Length];
			ServerEventForwarder.CopyArray(iv, 0, ivCopy, 0, iv.Length, 390, 'Ǒ');
			transform = MemoryBufferStream.CreateDecryptorTransform(algorithm, key, ivCopy, 521, 580);
			Array result = ((ICryptoTransform)transform).TransformFinalBlock(data, 0, data.Length);
			return result as byte[];
		}

		/// <summary>
		/// Follows the same prefix, hash-reset, full-buffer loop and hash-finalisation sequence as
		/// DecryptStreamRc2, with the IV copied first.
		/// </summary>
		public static void DecryptStreamTripleDes(byte[] prefix, StreamAdapter input, StreamAdapter output, byte[] key, byte[] iv, HashAlgorithm[] hashes)
		{
			IDisposable transform = null;
			SymmetricAlgorithm algorithm = CryptoHelper.CreateSymmetricAlgorithm("3des");
			ServerEventForwarder.ApplyPadding(algorithm, PaddingMode.PKCS7, 301, 'ź');
			byte[] ivCopy = new byte[iv.Length];
			ServerEventForwarder.CopyArray(iv, 0, ivCopy, 0, iv.Length, 385, 'ǖ');
			transform = CryptoTransformFactory.CreateTransform(algorithm, key, ivCopy, 536, 541);
			byte[] inputBuffer = new byte[((ICryptoTransform)transform).InputBlockSize * 1000];
			byte[] outputBuffer = new byte[((ICryptoTransform)transform).OutputBlockSize * 1000];
			int count = 0;
			int written = 0;
			if (prefix.Length > 0)
			{
				XmlCanonicalWriter.CopyBytes(prefix, inputBuffer, prefix.Length, 632, 560);
				count = prefix.Length;
			}
			for (int j = 0; j < hashes.Length; j++)
			{
				if (hashes[j] != null)
				{
					HashInitializer.InitializeHash(hashes[j], 51, 79);
				}
			}
			while ((count += Math.Max(0, input.ReadRange(inputBuffer, count, inputBuffer.Length - count))) > 0 && count == inputBuffer.Length)
			{
				written = ((ICryptoTransform)transform).TransformBlock(inputBuffer, 0, count, outputBuffer, 0);
				for (int k = 0; k < hashes.Length; k++)
				{
					if (hashes[k] != null)
					{
						CbcCipher.TransformHashBlock(hashes[k], inputBuffer, 0, count, inputBuffer, 0, 'ǿ', 399);
					}
				}
				output.WriteRange(outputBuffer, 0, written);
				count = 0;
			}
			output.Write(((ICryptoTransform)transform).TransformFinalBlock(inputBuffer, 0, (count == -1) ? 0 : count));
			for (int l = 0; l < hashes.Length; l++)
			{
				if (hashes[l] != null)
				{
					hashes[l].TransformFinalBlock(inputBuffer, 0, (count == -1) ? 0 : count);
				}
			}
		}

		/// <summary>
		/// Uses the same read loop as EncryptStreamRc2: full buffers go through TransformBlock, and
		/// the first short, zero or -1 read sends the leftover to TransformFinalBlock.
		/// </summary>
		public static void EncryptStreamTripleDes(StreamAdapter input, StreamAdapter output, byte[] key, byte[] iv)
		{
			IDisposable transform = null;
			SymmetricAlgorithm algorithm = CryptoHelper.CreateSymmetricAlgorithm("3des");
			ServerEventForwarder.ApplyPadding(algorithm, PaddingMode.PKCS7, 480, 'Ʒ');
			byte[] ivCopy = new byte[iv.Length];
			ServerEventForwarder.CopyArray(iv, 0, ivCopy, 0, iv.Length, 977, 'Ά');
			transform = MemoryBufferStream.CreateDecryptorTransform(algorithm, key, ivCopy, 183, 250);
			byte[] inputBuffer = new byte[((ICryptoTransform)transform).InputBlockSize * 1000];
			int count;
			while ((count = input.Read(inputBuffer)) > 0)
			{
				byte[] outputBuffer = new byte[((ICryptoTransform)transform).OutputBlockSize * 1000];
				if (count == inputBuffer.Length)
				{
					int written = ((ICryptoTransform)transform).TransformBlock(inputBuffer, 0, count, outputBuffer, 0);
					output.WriteRange(outputBuffer, 0, written);
				}
				else
				{
					break;
				}
			}
			output.Write(((ICryptoTransform)transform).TransformFinalBlock(inputBuffer, 0, (count == -1) ? 0 : count));
		}

		/// <summary>
		/// Builds a configured transform, with a copied IV, only to report its InputBlockSize.
		/// </summary>
		public static int GetTripleDesBlockSize(byte[] key, byte[] iv)
		{
			IDisposable transform = null;
			object algorithm = CryptoHelper.CreateSymmetricAlgorithm("3des");
			ServerEventForwarder.ApplyPadding((SymmetricAlgorithm)algorithm, PaddingMode.PKCS7, 1021, 'Ϊ');
			byte[] ivCopy = new byte[iv.Length];
			ServerEventForwarder.CopyArray(iv, 0, ivCopy, 0, iv.Length, 553, 'ɾ');
			transform = CryptoTransformFactory.CreateTransform((SymmetricAlgorithm)algorithm, key, ivCopy, 765, 760);
			return ((ICryptoTransform)transform).InputBlockSize;
		}

		/// <summary>
		/// The value of mode XOR key minus 49 picks the test: 0 means text contains value, 1 means
		/// string equality, 2 means a culture-sensitive StartsWith, and anything else returns true
		/// without comparing. Example: mode 7 and key 54 XOR to 49, so Contains is used. Both
		/// arguments are cast to string.
		/// </summary>
		internal static bool MatchStrings<T0, T1>(T0 text, T1 value, int mode, short key) where T0 : class where T1 : class
		{
			switch ((mode ^ key) - 49)
			{
			case 0:
				return ((string)(object)text).Contains((string)(object)value);
			case 1:
				return (string)(object)text == (string)(object)value;
			case 2:
				return ((string)(object)text).StartsWith((string)(object)value);
			default:
				return true;
			}
		}
	}
	/// <summary>
	/// Reads and writes a SEQUENCE with tag 48 that holds three children, of which the third is
	/// optional.
	/// </summary>
	internal sealed class ChainedCipherTransform : Asn1Reader
	{
		public ChainedCipherTransform()
		{
			// The optionalChecked flag records whether the one-time peek for the third child has
			// happened; it starts false.
			this.optionalChecked = new ProxySettings.ProxyHolder();
			this.FirstStage = new EmptyField();
			this.SecondStage = new ContentInfoCodec();
			this.ThirdStage = new KeyedCipherStage();
			this.optionalChecked.Value = false;
			this.ExpectedTag = 48;
		}

		/// <summary>
		/// The children are encoded into a fresh BerCodec, which is then tagged with ExpectedTag
		/// and written to target. The third child is written only while it is marked valid, so an
		/// absent optional element is left out.
		/// </summary>
		public override void Encode(BerCodec target)
		{
			BerCodec codec = new BerCodec();
			this.FirstStage.Encode(codec);
			this.SecondStage.Encode(codec);
			if (this.ThirdStage.ReadIsValid())
			{
				this.ThirdStage.Encode(codec);
			}
			codec.SetTag((int)this.ExpectedTag);
			target.WriteEncoded(codec.EncodeValue());
		}

		/// <summary>
		/// Each child is decoded in turn from the running offset. If a child reports IsComplete as
		/// false, decoding stops and that offset is returned, so no later child is read.
		/// </summary>
		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.FirstStage.Decode(data, offset);
			int result;
			if (!this.FirstStage.IsComplete)
			{
				result = offset;
			}
			else
			{
				offset = this.SecondStage.Decode(data, offset);
				if (!this.SecondStage.IsComplete)
				{
					result = offset;
				}
				else
				{
					if (!this.optionalChecked.Value)
					{
						// If the data has run out, the method returns without setting
						// optionalChecked, so the peek is tried again on a later call.
						if (offset >= data.Length)
						{
							result = offset;
							return result;
						}
						this.CheckOptionalStage(data, offset);
					}
					if (this.ThirdStage.ReadIsValid())
					{
						offset = this.ThirdStage.Decode(data, offset);
					}
					// The offset after the children goes through the base SkipEndOfContents, and
					// that result is returned.
					offset = base.SkipEndOfContents(data, offset);
					result = offset;
				}
			}
			return result;
		}

		/// <summary>
		/// Peeks at one byte without advancing the offset, and a value of 48 marks the third child
		/// as present. The flag is set either way, so the peek happens once per instance.
		/// </summary>
		private void CheckOptionalStage(byte[] data, int offset)
		{
			if (this.ReadByte(data, offset) == 48)
			{
				this.ThirdStage.SetIsValid(true);
			}
			this.optionalChecked.Value = true;
		}

		internal EmptyField FirstStage;

		internal ContentInfoCodec SecondStage;

		internal KeyedCipherStage ThirdStage;

		private ProxySettings.ProxyHolder optionalChecked;
	}
	/// <summary>
	/// Has the same three-part layout as ChainedCipherTransform, but the optional last child is an
	/// integer detected by tag byte 2, and HasDefinedLength serves as the peek-done flag.
	/// </summary>
	internal sealed class KeyedCipherStage : Asn1Reader
	{
		public KeyedCipherStage()
		{
			this.LeadingStage = new KerberosAuthExtension();
			this.TrailingStage = new Asn1BytesReader();
			this.OptionalStage = new Asn1IntegerReader();
			this.HasDefinedLength = false;
			this.ExpectedTag = 48;
		}

		public override void Encode(BerCodec target)
		{
			BerCodec codec = new BerCodec();
			this.LeadingStage.Encode(codec);
			this.TrailingStage.Encode(codec);
			if (this.OptionalStage.ReadIsValid())
			{
				this.OptionalStage.Encode(codec);
			}
			codec.SetTag((int)this.ExpectedTag);
			target.WriteEncoded(codec.EncodeValue());
		}

		protected internal override int DecodeContent(byte[] data, int offset)
		{
			offset = this.LeadingStage.Decode(data, offset);
			int result;
			if (!this.LeadingStage.IsComplete)
			{
				result = offset;
			}
			else
			{
				offset = this.TrailingStage.Decode(data, offset);
				if (!this.TrailingStage.IsComplete)
				{
					result = offset;
				}
				else
				{
					if (!this.HasDefinedLength)
					{
						if (offset >= data.Length)
						{
							result = offset;
							return result;
						}
						this.CheckOptionalStage(data, offset);
					}
					if (this.OptionalStage.ReadIsValid())
					{
						offset = this.OptionalStage.Decode(data, offset);
					}
					offset = base.SkipEndOfContents(data, offset);
					result = offset;
				}
			}
			return result;
		}

		/// <summary>
		/// Unlike ChainedCipherTransform, this method sets OptionalStage validity to either true or
		/// false, so a byte other than 2 clears any earlier setting.
		/// </summary>
		private void CheckOptionalStage(byte[] data, int offset)
		{
			this.OptionalStage.SetIsValid(this.ReadByte(data, offset) == 2);
			this.HasDefinedLength = true;
		}

		/// <summary>
		/// Exports the DSA parameters only when key XOR salt equals 71; otherwise it returns a
		/// default DSAParameters whose arrays are all null.
		/// </summary>
		internal static DSAParameters ExportDsaParameters<T0>(T0 algorithm, bool includePrivate, short key, short salt) where T0 : DSA
		{
			if ((key ^ salt) - 71 == 0)
			{
				return algorithm.ExportParameters(includePrivate);
			}
			return default(DSAParameters);
		}

		/// <summary>
		/// Returns the minute of value when key XOR salt equals 58, and the fixed value 11
		/// otherwise.
		/// </summary>
		internal static int ExtractMinute(ref DateTime value, char key, char salt)
		{
			if ((key ^ salt) - 58 == 0)
			{
				return value.Minute;
			}
			return 11;
		}

		/// <summary>
		/// Returns the eight bytes of value in machine byte order when salt XOR key equals 59, and
		/// null otherwise.
		/// </summary>
		internal static byte[] ConvertInt64ToBytes(long value, char key, char salt)
		{
			if ((salt ^ key) - 59 == 0)
			{
				return BitConverter.GetBytes(value);
			}
			return null;
		}

		internal KerberosAuthExtension LeadingStage;

		internal Asn1BytesReader TrailingStage;

		internal Asn1IntegerReader OptionalStage;
	}
}
