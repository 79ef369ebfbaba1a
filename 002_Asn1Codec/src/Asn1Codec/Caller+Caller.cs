using System;
using System.Security.Cryptography;

namespace Asn1Codec {
	internal sealed class GcmEngine : AeadTransforms {
		public const int StateNew = 0;

		public const int StateUpdate = 1;

		public const int StateFinished = 2;

		public GcmEngine() {
		}

		/// <summary>
		/// Resets every buffer so the state starts in the associated-data phase (blockLength 0).
		/// isFinal starts true and stays true only while the input seen so far could be a 12-byte
		/// nonce. index -1 lets IncrementCounter count down without reaching zero for a very long
		/// time.
		/// </summary>
		internal static void Initialize(KeyScheduleState state) {
			state.digest = new byte[16];
			state.key = new byte[16];
			state.iv = new byte[16];
			state.tag = new byte[16];
			state.counter = 0u;
			state.blockLength = 0;
			state.isFinal = true;
			state.bitCount = 0UL;
			state.totalLength = 0UL;
			state.wordBuffer = new ulong[16];
			state.stateWords = new ulong[16];
			state.output = null;
			state.index = -1;
			GenerateTables(state);
		}

		/// <summary>
		/// Encrypts an all-zero block to get the hash subkey and stores it at index 8. It then
		/// fills indices 4, 2 and 1 by repeated one-bit shifts, and builds the remaining entries as
		/// XORs of those, so entry n is the product for nibble n.
		/// </summary>
		private static void GenerateTables(KeyScheduleState state) {
			byte[] block = new byte[16];
			AesEngine.EncryptBlock(block, state.tableWords, state.position);
			ulong upper = ReadUInt32(block, 0);
			ulong lower = ReadUInt32(block, 4);
			ulong carry, high = (upper << 32) | lower;
			upper = ReadUInt32(block, 8);
			lower = ReadUInt32(block, 12);
			ulong low = (upper << 32) | lower;
			state.wordBuffer[8] = low;
			state.stateWords[8] = high;
			int i = 4;
			// Each pass halves i, so it runs for i = 4, 2, 1. Each shift step folds the dropped
			// low bit back into the high word.
			for(; i > 0; i /= 2) {
				carry = (low & 1) * 3774873600UL;
				low = (high << 63) | (low >> 1);
				high = (high >> 1) ^ (carry << 32);
				state.wordBuffer[i] = low;
				state.stateWords[i] = high;
			}
			// Combines the power-of-two entries: for example, entry 6 is entry 4 XOR entry 2.
			// Index 0 stays zero.
			for(i = 2; i <= 8; i *= 2) {
				low = state.wordBuffer[i];
				high = state.stateWords[i];
				for(int j = 0; j < i; j++) {
					state.wordBuffer[i + j] = low ^ state.wordBuffer[j];
					state.stateWords[i + j] = high ^ state.stateWords[j];
				}
			}
		}

		/// <summary>
		/// Feeds nonce or associated-data bytes into the hash. It is only allowed before any data
		/// block. Whole 16-byte blocks go straight through only when no partial block is pending;
		/// leftover bytes wait in tag until 16 have gathered.
		/// </summary>
		public static void ProcessAad(KeyScheduleState state, byte[] data) {
			if(state.blockLength != 0) {
				throw new System.Security.Cryptography.CryptographicException("Invalid call.");
			}
			if(!(state.counter >= 0u && state.counter < 16u)) {
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			if(data == null) {
				data = new byte[0];
			}
			// More than 12 bytes in total means the input cannot be used directly as the counter
			// block.
			if(data.Length + state.counter > 12) {
				state.isFinal = false;
			}
			int i = 0, source = 0;
			if(state.counter == 0u) {
				for(i = 0; i < (data.Length & ~0x0F); i += 16) {
					for(int b = 0; b < 16; b++) {
						state.digest[b] ^= data[i + b];
					}
					MultiplyH(state, state.digest);
					state.bitCount += 128UL;
				}
				source += i;
			}
			for(; i < data.Length; i++) {
				state.tag[state.counter] = data[source];
				source++;
				state.counter++;
				if(state.counter == 16u) {
					for(int b = 0; b < 16; b++) {
						state.digest[b] ^= state.tag[b];
					}
					MultiplyH(state, state.digest);
					state.counter = 0u;
					state.bitCount += 128UL;
				}
			}
		}

		/// <summary>
		/// On the first call, turns the bytes gathered by ProcessAad into the initial counter
		/// block. Exactly 12 bytes are used as they are, with the 32-bit counter set to 1. Any
		/// other length is hashed with its bit length. The result is copied to iv for the tag mask,
		/// and the hash and counts are reset for the next phase.
		/// </summary>
		public static void ProcessCiphertext(KeyScheduleState state, byte[] data) {
			if(!(state.counter <= 16u && state.counter >= 0u)) {
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			if(state.blockLength == 0) {
				if(state.isFinal && state.counter == 12u) {
					Array.Copy(state.tag, 0, state.key, 0, 12);
					state.key[12] = 0;
					state.key[13] = 0;
					state.key[14] = 0;
					state.key[15] = 1;
				} else {
					for(int b = 0; b < state.counter; b++) {
						state.digest[b] ^= state.tag[b];
					}
					if(state.counter != 0u) {
						// Only the bytes actually present are counted: 5 pending bytes add 40
						// bits.
						state.bitCount += state.counter * 8u;
						MultiplyH(state, state.digest);
					}
					for(int b = 0; b < 8; b++) {
						state.tag[b] = 0;
					}
					WriteUInt32((uint)(state.bitCount >> 32), state.tag, 8);
					WriteUInt32((uint)state.bitCount, state.tag, 12);
					for(int b = 0; b < 16; b++) {
						state.digest[b] ^= state.tag[b];
					}
					MultiplyH(state, state.digest);
					Array.Copy(state.digest, 0, state.key, 0, 16);
					state.digest = new byte[16];
				}
				Array.Copy(state.key, 0, state.iv, 0, 16);
				state.tag = new byte[16];
				state.counter = 0u;
				state.bitCount = 0UL;
				state.blockLength = 1;
			}
			// A call after data blocks have started (blockLength 2) lands here and throws.
			if(!(state.blockLength == 1 && state.counter < 16u)) {
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			if(data == null) {
				data = new byte[0];
			}
			int i, source = 0;
			i = 0;
			if(state.counter == 0u) {
				for(i = 0; i < (data.Length & ~0x0F); i += 16) {
					for(int b = 0; b < 16; b++) {
						state.digest[b] ^= data[i + b];
					}
					MultiplyH(state, state.digest);
					state.bitCount += 128UL;
				}
				source += i;
			}
			for(; i < data.Length; i++) {
				state.digest[state.counter] ^= data[source];
				source++;
				state.counter++;
				if(state.counter == 16u) {
					MultiplyH(state, state.digest);
					state.counter = 0u;
					state.bitCount += 128UL;
				}
			}
		}

		/// <summary>
		/// Encrypts or decrypts with counter mode and hashes the ciphertext in both directions. The
		/// first call closes the associated-data phase and makes the first keystream block. cipher
		/// must be at least as long as plain.
		/// </summary>
		public static void TransformBlocks(KeyScheduleState state, byte[] plain, byte[] cipher, bool encrypt) {
			if(!(state.counter <= 16u && state.counter >= 0u)) {
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			if(state.blockLength == 1) {
				if(state.counter != 0u) {
					state.bitCount += state.counter * 8u;
					MultiplyH(state, state.digest);
				}
				// The counter is stepped before the first keystream block, so the block whose
				// counter ends in 1 stays unused and only masks the tag in Finish.
				IncrementCounter(state);
				Array.Copy(state.key, 0, state.tag, 0, 16);
				AesEngine.EncryptBlock(state.tag, state.tableWords, state.position);
				state.counter = 0u;
				state.blockLength = 2;
			}
			if(state.blockLength != 2) {
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			if(plain == null) {
				plain = new byte[0];
			}
			int i = 0;
			// Whole blocks take the fast path only when the previous call ended on a block
			// boundary.
			if(state.counter == 0u) {
				if(encrypt) {
					for(i = 0; i < (plain.Length & ~0x0F); i += 16) {
						for(int b = 0; b < 16; b++) {
							cipher[i + b] = (byte)(plain[i + b] ^ state.tag[b]);
							state.digest[b] ^= cipher[i + b];
						}
						state.totalLength += 128UL;
						MultiplyH(state, state.digest);
						IncrementCounter(state);
						Array.Copy(state.key, 0, state.tag, 0, 16);
						AesEngine.EncryptBlock(state.tag, state.tableWords, state.position);
					}
				} else {
					for(i = 0; i < (plain.Length & ~0x0F); i += 16) {
						for(int b = 0; b < 16; b++) {
							state.digest[b] ^= cipher[i + b];
							plain[i + b] = (byte)(cipher[i + b] ^ state.tag[b]);
						}
						state.totalLength += 128UL;
						MultiplyH(state, state.digest);
						IncrementCounter(state);
						Array.Copy(state.key, 0, state.tag, 0, 16);
						AesEngine.EncryptBlock(state.tag, state.tableWords, state.position);
					}
				}
			}
			byte value;
			for(; i < plain.Length; i++) {
				// The next keystream block is made only when another byte needs it, so a call that
				// ends exactly on a boundary leaves counter at 16 for Finish.
				if(state.counter == 16u) {
					state.totalLength += 128UL;
					MultiplyH(state, state.digest);
					IncrementCounter(state);
					Array.Copy(state.key, 0, state.tag, 0, 16);
					AesEngine.EncryptBlock(state.tag, state.tableWords, state.position);
					state.counter = 0u;
				}
				if(encrypt) {
					cipher[i] = (byte)(plain[i] ^ state.tag[state.counter]);
					value = cipher[i];
				} else {
					value = cipher[i];
					plain[i] = (byte)(cipher[i] ^ state.tag[state.counter]);
				}
				state.digest[state.counter++] ^= value;
			}
		}

		/// <summary>
		/// Hashes the final length block and writes the tag, up to 16 bytes, into result. A shorter
		/// result gets a truncated tag. blockLength returns to 0, so a further data call fails
		/// until the state is reinitialized.
		/// </summary>
		public static void Finish(KeyScheduleState state, byte[] result) {
			if(!(state.counter <= 16u && state.counter >= 0u)) {
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			if(state.blockLength != 2) {
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			if(state.counter != 0u) {
				state.totalLength += state.counter * 8u;
				MultiplyH(state, state.digest);
			}
			// The length block holds the associated-data bit count in the first 8 bytes and the
			// data bit count in the last 8 bytes.
			WriteUInt32((uint)(state.bitCount >> 32), state.tag, 0);
			WriteUInt32((uint)state.bitCount, state.tag, 4);
			WriteUInt32((uint)(state.totalLength >> 32), state.tag, 8);
			WriteUInt32((uint)state.totalLength, state.tag, 12);
			for(int b = 0; b < 16; b++) {
				state.digest[b] ^= state.tag[b];
			}
			MultiplyH(state, state.digest);
			Array.Copy(state.iv, 0, state.tag, 0, 16);
			AesEngine.EncryptBlock(state.tag, state.tableWords, state.position);
			for(int b = 0; b < 16 && b < result.Length; b++) {
				result[b] = (byte)(state.tag[b] ^ state.digest[b]);
			}
			state.blockLength = 0;
		}

		private static ulong ReadUInt32(byte[] buffer, int offset) {
			ulong result =
				((ulong)((uint)(buffer[offset] & 0xFF)) << 24) & 0xFF000000UL |
				((ulong)((uint)(buffer[offset + 1] & 0xFF)) << 16) & 0x00FF0000UL |
				((ulong)((uint)(buffer[offset + 2] & 0xFF)) << 8) & 0x0000FF00UL |
				((ulong)((uint)(buffer[offset + 3] & 0xFF)) << 0) & 0x000000FFUL;
			return result;
		}

		private static void WriteUInt32(uint value, byte[] buffer, int offset) {
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)(value >> 0);
		}

		/// <summary>
		/// Multiplies the 16-byte block in place by the hash subkey, four bits at a time from the
		/// last byte to the first, using the 16-entry tables built by GenerateTables. The result is
		/// written back big-endian, high word first.
		/// </summary>
		private static void MultiplyH(KeyScheduleState state, byte[] block) {
			byte lowNibble = (byte)(block[15] & 15);
			byte highNibble;
			ulong low = state.wordBuffer[lowNibble];
			ulong high = state.stateWords[lowNibble];
			uint remainder;
			for(int i = 15; i >= 0; i--) {
				lowNibble = (byte)(block[i] & 15);
				highNibble = (byte)((block[i] & 255) >> 4);
				if(i != 15) {
					remainder = (uint)(low & 15UL);
					low = (high << 60) | (low >> 4);
					high >>= 4;
					high ^= ReductionTable[remainder] << 48;
					low ^= state.wordBuffer[lowNibble];
					high ^= state.stateWords[lowNibble];
				}
				remainder = (uint)(low & 15UL);
				low = (high << 60) | (low >> 4);
				high >>= 4;
				high ^= ReductionTable[remainder] << 48;
				low ^= state.wordBuffer[highNibble];
				high ^= state.stateWords[highNibble];
			}
			WriteUInt32((uint)(high >> 32), block, 0);
			WriteUInt32((uint)high, block, 4);
			WriteUInt32((uint)(low >> 32), block, 8);
			WriteUInt32((uint)low, block, 12);
		}

		/// <summary>
		/// Steps only the last four bytes as a big-endian counter, wrapping within them. It throws
		/// once index reaches zero.
		/// </summary>
		private static void IncrementCounter(KeyScheduleState state) {
			if(state.index == 0) {
				throw new System.Security.Cryptography.CryptographicException("Too many blocks.");
			}
			state.index--;
			for(int i = 15; i >= 12; i--) {
				if(++state.key[i] != 0) {
					break;
				}
			}
		}

		private static ulong[] ReductionTable = new ulong[] {
			0UL, 7200UL, 14400UL, 9312UL, 28800UL, 27808UL, 18624UL, 21728UL,
			57600UL, 64800UL, 55616UL, 50528UL, 37248UL, 36256UL, 43456UL, 46560UL
		};
	}

	internal sealed class AesKeyWrap {
		private const int BlockSize = 8;

		private static byte[] DefaultIv = new byte[] { 166, 166, 166, 166, 166, 166, 166, 166 };

		private static void WriteUInt64(ulong value, byte[] buffer, int offset) {
			for(int i = 7; i >= 0; i--) {
				buffer[offset + i] = (byte)(value & 0xFF);
				value >>= 8;
			}
		}

		/// <summary>
		/// Wraps with the default eight-byte IV.
		/// </summary>
		public byte[] Wrap(byte[] key, byte[] data, int offset, int length) {
			byte[] result = WrapCore(key, null, data, offset, length);
			return result;
		}

		/// <summary>
		/// Six rounds over n 64-bit blocks. length must be a multiple of 8 and at least 16, and the
		/// output is 8 bytes longer. For example, 16 bytes of input give 24 bytes of output, and
		/// the step counter t runs from 1 to 12.
		/// </summary>
		public byte[] WrapCore(byte[] key, byte[] iv, byte[] data, int offset, int length) {
			if(iv == null || iv.Length == 0) {
				iv = DefaultIv;
			}
			if(!(length >= 16 && length % 8 == 0 && iv.Length == 8)) {
				throw new System.Security.Cryptography.CryptographicException("Invalid length.");
			}
			AesManagedCipher aes = new AesManagedCipher();
			aes.Padding = System.Security.Cryptography.PaddingMode.None;
			aes.Mode = System.Security.Cryptography.CipherMode.ECB;
			aes.SetKeyBytes(key);
			ICryptoTransform transform = aes.CreateEncryptor();
			byte[] output = new byte[length + 8];
			byte[] block = new byte[16];
			int blocks = length / 8;
			Array.Copy(iv, 0, output, 0, 8);
			Array.Copy(data, offset, output, 8, length);
			for(int round = 0; round <= 5; round++) {
				for(int i = 1; i <= blocks; i++) {
					Array.Copy(output, 0, block, 0, 8);
					Array.Copy(output, i * 8, block, 8, 8);
					transform.TransformBlock(block, 0, block.Length, block, 0);
					// The step number t = i + n*round is written big-endian and XORed into the top
					// half.
					WriteUInt64((ulong)(i + blocks * round), output, 0);
					for(int b = 0; b < 8; b++) {
						output[b] ^= block[b];
					}
					Array.Copy(block, 8, output, i * 8, 8);
				}
			}
			return output;
		}

		public byte[] Unwrap(byte[] key, byte[] data, int offset, int length) {
			byte[] result = UnwrapCore(key, null, data, offset, length);
			return result;
		}

		/// <summary>
		/// Runs the wrap steps in reverse: t counts down from 6n to 1. It then compares the
		/// recovered top half with the IV and throws on any mismatch, so wrong keys or altered
		/// input produce an exception, not data.
		/// </summary>
		public byte[] UnwrapCore(byte[] key, byte[] iv, byte[] data, int offset, int length) {
			if(iv == null || iv.Length == 0) {
				iv = DefaultIv;
			}
			if(!(length >= 16 && length % 8 == 0 && iv.Length == 8)) {
				throw new System.Security.Cryptography.CryptographicException("Invalid length.");
			}
			AesManagedCipher aes = new AesManagedCipher();
			aes.Padding = System.Security.Cryptography.PaddingMode.None;
			aes.Mode = System.Security.Cryptography.CipherMode.ECB;
			aes.SetKeyBytes(key);
			ICryptoTransform transform = aes.CreateDecryptor();
			byte[] output = new byte[length - 8];
			byte[] check = new byte[8];
			byte[] block = new byte[16];
			// n here excludes the 8-byte check block: a 24-byte input gives n = 2.
			int blocks = (length / 8) - 1;
			Array.Copy(data, offset, check, 0, 8);
			Array.Copy(data, offset + 8, output, 0, output.Length);
			for(int round = 5; round >= 0; round--) {
				for(int i = blocks; i > 0; i--) {
					WriteUInt64((ulong)(i + (blocks * round)), block, 0);
					for(int b = 0; b < 8; b++) {
						block[b] ^= check[b];
					}
					Array.Copy(output, (i - 1) * 8, block, 8, 8);
					transform.TransformBlock(block, 0, block.Length, block, 0);
					Array.Copy(block, 0, check, 0, 8);
					Array.Copy(block, 8, output, (i - 1) * 8, 8);
				}
			}
			for(int b = 0; b < 8; b++) {
				if(iv[b] != check[b]) {
					throw new System.Security.Cryptography.CryptographicException("Integrity check failed.");
				}
			}
			return output;
		}
	}

	internal sealed class KeyMaterial {
		public byte[] KeyBytes;

		public byte[] IvBytes;
	}

	/// <summary>
	/// 64-bit block cipher. Keys may be 1 to 448 bits in 1-bit steps. Defaults are a 128-bit key,
	/// CBC mode and no padding.
	/// </summary>
	internal class Cipher64Algorithm : SymmetricCipherBase {
		public Cipher64Algorithm() {
			this.LegalKeySizesValue = new KeySizes[] {
				new KeySizes(1, 448, 1)
			};
			this.LegalBlockSizesValue = new KeySizes[] {
				new KeySizes(64, 64, 0)
			};
			this.BlockSizeValue = 64;
			this.FeedbackSizeValue = 64;
			this.KeySizeValue = 128;
			this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
			this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
		}

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
			// Decryption and encryption use different transform classes.
			return new BlowfishPaddedTransform(key, iv, this.ModeValue, this.PaddingValue);
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
			return new BlowfishTransform(key, iv, this.ModeValue, this.PaddingValue);
		}

		public override void GenerateKey() {
			this.SetKeyBytes(CryptoHelper.GenerateRandomBytes(this.KeySizeValue / 8));
		}

		public override void GenerateIV() {
			// The IV length follows FeedbackSizeValue, which is 8 bytes here.
			this.SetIVBytes(CryptoHelper.GenerateRandomBytes(this.FeedbackSizeValue / 8));
		}

		public override void SetKeyBytes(byte[] key) {
			base.SetKeyBytes(key);
		}
	}
}
