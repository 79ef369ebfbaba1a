/*
 * Implements AES-GCM as a staged state machine over a shared HashState, and also provides AES key
 * wrap and a 64-bit-block cipher class. Initialize derives the hash subkey by encrypting a zero
 * block and builds 4-bit multiplication tables. The Offset field then moves from 0 to 1 to 2 as
 * the caller feeds nonce bytes through ProcessAad, additional data through ProcessCiphertext and
 * message bytes through TransformBlocks, and Finish returns it to 0 after writing the tag. Each
 * stage flushes the previous stage's partial block on its first call, so the calls must follow
 * that order. AesKeyWrap wraps and unwraps 8-byte-aligned data with six rounds of AES-ECB and an
 * 8-byte check value, and Cipher64Algorithm sets key, block, mode and padding defaults and hands
 * out its transforms.
 */
using System;
using System.Security.Cryptography;

namespace Asn1Codec {
	/// <summary>
	/// Every routine is static and reads and writes only the HashState passed in, so each message
	/// in progress needs its own HashState.
	/// </summary>
	internal sealed class GcmEngine : AeadTransforms {
		public const int StateNew = 0;

		public const int StateUpdate = 1;

		public const int StateFinished = 2;

		public GcmEngine() {
		}

		/// <summary>
		/// state.State and state.Index must be set before this call, because GenerateTables passes
		/// them to AesEngine.EncryptBlock.
		/// </summary>
		internal static void Initialize(HashState state) {
			state.Message = new byte[16];
			state.Digest = new byte[16];
			state.Pad = new byte[16];
			state.Block = new byte[16];
			state.Counter = 0u;
			state.Offset = 0;
			// IsFirstBlock stays true only while the nonce totals at most 12 bytes.
			state.IsFirstBlock = true;
			state.BitLength = 0UL;
			state.TotalBits = 0UL;
			state.WordBuffer = new ulong[16];
			state.LongBuffer = new ulong[16];
			state.ByteBuffer = null;
			// Rounds is the limit checked by IncrementCounter; starting at -1 it counts further
			// below zero instead of toward it.
			state.Rounds = -1;
			GenerateTables(state);
		}

		/// <summary>
		/// Encrypts an all-zero block to get H, then fills 16-entry tables (low 64 bits in
		/// WordBuffer, high 64 bits in LongBuffer) where entry n is H times the 4-bit value n in
		/// GCM's reflected bit order, so MultiplyH can take four bits per lookup.
		/// </summary>
		private static void GenerateTables(HashState state) {
			byte[] block = new byte[16];
			AesEngine.EncryptBlock(block, state.State, state.Index);
			ulong upper = ReadUInt32(block, 0);
			ulong lower = ReadUInt32(block, 4);
			ulong carry, high = (upper << 32) | lower;
			upper = ReadUInt32(block, 8);
			lower = ReadUInt32(block, 12);
			ulong low = (upper << 32) | lower;
			// H goes in entry 8, whose single set bit comes first in the reflected order.
			state.WordBuffer[8] = low;
			state.LongBuffer[8] = high;
			int i = 4;
			// Each pass multiplies by x, producing entries 4, 2 and 1 in turn. This is a one-bit
			// right shift of the 128-bit pair, and the bit dropped from low is folded back into
			// the top of high through the reduction constant.
			for(; i > 0; i /= 2) {
				carry = (low & 1) * 3774873600UL;
				low = (high << 63) | (low >> 1);
				high = (high >> 1) ^ (carry << 32);
				state.WordBuffer[i] = low;
				state.LongBuffer[i] = high;
			}
			// The other entries are XOR sums. For example, entry 13 = entry 8 ^ entry 5, and entry
			// 5 was built as entry 4 ^ entry 1 in the i = 4 pass. Entry 0 stays zero from the
			// fresh array.
			for(i = 2; i <= 8; i *= 2) {
				low = state.WordBuffer[i];
				high = state.LongBuffer[i];
				for(int j = 0; j < i; j++) {
					state.WordBuffer[i + j] = low ^ state.WordBuffer[j];
					state.LongBuffer[i + j] = high ^ state.LongBuffer[j];
				}
			}
		}

		/// <summary>
		/// Absorbs nonce bytes while Offset is 0 and may be called repeatedly. A partial block is
		/// carried across calls in Block, with Counter holding its length.
		/// </summary>
		public static void ProcessAad(HashState state, byte[] data) {
			if(state.Offset != 0) {
				throw new System.Security.Cryptography.CryptographicException("Invalid call.");
			}
			if(!(state.Counter >= 0u && state.Counter < 16u)) {
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			if(data == null) {
				data = new byte[0];
			}
			// Once the running nonce length passes 12 bytes, the 12-byte shortcut in
			// ProcessCiphertext stays off. For example, Counter 8 plus 5 new bytes gives 13.
			if(data.Length + state.Counter > 12) {
				state.IsFirstBlock = false;
			}
			int i = 0, source = 0;
			// Whole blocks are read straight from data only when nothing is buffered. Otherwise
			// every byte goes through Block so it lines up with the earlier bytes.
			if(state.Counter == 0u) {
				for(i = 0; i < (data.Length & ~0x0F); i += 16) {
					for(int b = 0; b < 16; b++) {
						state.Message[b] ^= data[i + b];
					}
					MultiplyH(state, state.Message);
					state.BitLength += 128UL;
				}
				// source catches up with i so the byte loop resumes after the last whole block.
				source += i;
			}
			for(; i < data.Length; i++) {
				state.Block[state.Counter] = data[source];
				source++;
				state.Counter++;
				if(state.Counter == 16u) {
					for(int b = 0; b < 16; b++) {
						state.Message[b] ^= state.Block[b];
					}
					MultiplyH(state, state.Message);
					state.Counter = 0u;
					state.BitLength += 128UL;
				}
			}
		}

		/// <summary>
		/// Absorbs additional authenticated data. On its first call it first turns the collected
		/// nonce into the initial counter block J0, kept in Digest and Pad.
		/// </summary>
		public static void ProcessCiphertext(HashState state, byte[] data) {
			if(!(state.Counter <= 16u && state.Counter >= 0u)) {
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			if(state.Offset == 0) {
				// A nonce of exactly 12 bytes becomes J0 = nonce || 00 00 00 01 with no hashing.
				// Message is still zero here because under 16 bytes never triggered a multiply.
				if(state.IsFirstBlock && state.Counter == 12u) {
					Array.Copy(state.Block, 0, state.Digest, 0, 12);
					state.Digest[12] = 0;
					state.Digest[13] = 0;
					state.Digest[14] = 0;
					state.Digest[15] = 1;
				} else {
					// Any other nonce length is hashed. The partial block is zero-padded by XORing
					// only Counter bytes, then a block of eight zero bytes plus the nonce length
					// in bits is absorbed; a 16-byte nonce gives 128.
					for(int b = 0; b < state.Counter; b++) {
						state.Message[b] ^= state.Block[b];
					}
					if(state.Counter != 0u) {
						state.BitLength += state.Counter * 8u;
						MultiplyH(state, state.Message);
					}
					for(int b = 0; b < 8; b++) {
						state.Block[b] = 0;
					}
					WriteUInt32((uint)(state.BitLength >> 32), state.Block, 8);
					WriteUInt32((uint)state.BitLength, state.Block, 12);
					for(int b = 0; b < 16; b++) {
						state.Message[b] ^= state.Block[b];
					}
					MultiplyH(state, state.Message);
					Array.Copy(state.Message, 0, state.Digest, 0, 16);
					// Message restarts at zero so the AAD hash does not carry the nonce hash.
					state.Message = new byte[16];
				}
				// Pad keeps J0 for Finish, which encrypts it to mask the tag, while Digest is
				// incremented as the running counter.
				Array.Copy(state.Digest, 0, state.Pad, 0, 16);
				state.Block = new byte[16];
				state.Counter = 0u;
				// From here on BitLength counts AAD bits instead of nonce bits.
				state.BitLength = 0UL;
				state.Offset = 1;
			}
			if(!(state.Offset == 1 && state.Counter < 16u)) {
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			if(data == null) {
				data = new byte[0];
			}
			int i, source = 0;
			i = 0;
			if(state.Counter == 0u) {
				for(i = 0; i < (data.Length & ~0x0F); i += 16) {
					for(int b = 0; b < 16; b++) {
						state.Message[b] ^= data[i + b];
					}
					MultiplyH(state, state.Message);
					state.BitLength += 128UL;
				}
				source += i;
			}
			for(; i < data.Length; i++) {
				// AAD bytes are XORed straight into Message with no Block staging, so a partial
				// block is already zero-padded when TransformBlocks flushes it.
				state.Message[state.Counter] ^= data[source];
				source++;
				state.Counter++;
				if(state.Counter == 16u) {
					MultiplyH(state, state.Message);
					state.Counter = 0u;
					state.BitLength += 128UL;
				}
			}
		}

		/// <summary>
		/// Runs CTR mode while hashing the ciphertext. When encrypt is false, cipher is the input
		/// and plain the output, and in both directions plain.Length sets how many bytes are
		/// processed.
		/// </summary>
		public static void TransformBlocks(HashState state, byte[] plain, byte[] cipher, bool encrypt) {
			if(!(state.Counter <= 16u && state.Counter >= 0u)) {
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			// The first call flushes the AAD partial block, steps the counter past J0 and puts
			// that counter's keystream in Block.
			if(state.Offset == 1) {
				if(state.Counter != 0u) {
					state.BitLength += state.Counter * 8u;
					MultiplyH(state, state.Message);
				}
				IncrementCounter(state);
				Array.Copy(state.Digest, 0, state.Block, 0, 16);
				// From here Block holds the keystream for the current counter, and Counter is how
				// many of its bytes are used, from 0 to 16.
				AesEngine.EncryptBlock(state.Block, state.State, state.Index);
				state.Counter = 0u;
				state.Offset = 2;
			}
			if(state.Offset != 2) {
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			if(plain == null) {
				plain = new byte[0];
			}
			int i = 0;
			if(state.Counter == 0u) {
				if(encrypt) {
					for(i = 0; i < (plain.Length & ~0x0F); i += 16) {
						for(int b = 0; b < 16; b++) {
							// Each ciphertext byte is hashed only after it is written on encrypt,
							// and before the output is written on decrypt. This keeps the hash
							// correct when plain and cipher are one array.
							cipher[i + b] = (byte)(plain[i + b] ^ state.Block[b]);
							state.Message[b] ^= cipher[i + b];
						}
						state.TotalBits += 128UL;
						MultiplyH(state, state.Message);
						// The next keystream block is made at once, so a call that ends on a block
						// boundary leaves Counter 0 with a fresh Block.
						IncrementCounter(state);
						Array.Copy(state.Digest, 0, state.Block, 0, 16);
						AesEngine.EncryptBlock(state.Block, state.State, state.Index);
					}
				} else {
					for(i = 0; i < (plain.Length & ~0x0F); i += 16) {
						for(int b = 0; b < 16; b++) {
							state.Message[b] ^= cipher[i + b];
							plain[i + b] = (byte)(cipher[i + b] ^ state.Block[b]);
						}
						state.TotalBits += 128UL;
						MultiplyH(state, state.Message);
						IncrementCounter(state);
						Array.Copy(state.Digest, 0, state.Block, 0, 16);
						AesEngine.EncryptBlock(state.Block, state.State, state.Index);
					}
				}
			}
			byte value;
			for(; i < plain.Length; i++) {
				// A used-up keystream block is flushed only when the next byte arrives. This is
				// why Counter can be 16 between calls and why the checks allow 16.
				if(state.Counter == 16u) {
					state.TotalBits += 128UL;
					MultiplyH(state, state.Message);
					IncrementCounter(state);
					Array.Copy(state.Digest, 0, state.Block, 0, 16);
					AesEngine.EncryptBlock(state.Block, state.State, state.Index);
					state.Counter = 0u;
				}
				if(encrypt) {
					cipher[i] = (byte)(plain[i] ^ state.Block[state.Counter]);
					value = cipher[i];
				} else {
					value = cipher[i];
					plain[i] = (byte)(cipher[i] ^ state.Block[state.Counter]);
				}
				// Only ciphertext is hashed, whichever direction is running.
				state.Message[state.Counter++] ^= value;
			}
		}

		/// <summary>
		/// Requires Offset 2, so at least one TransformBlocks call, even with no data, must come
		/// first. Writes up to 16 tag bytes, fewer if result is shorter.
		/// </summary>
		public static void Finish(HashState state, byte[] result) {
			if(!(state.Counter <= 16u && state.Counter >= 0u)) {
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			if(state.Offset != 2) {
				throw new System.Security.Cryptography.CryptographicException("Invalid arguments.");
			}
			// Flushes the last partial block; a held Counter of 16 adds 128 bits.
			if(state.Counter != 0u) {
				state.TotalBits += state.Counter * 8u;
				MultiplyH(state, state.Message);
			}
			// The length block holds the AAD bits, then the message bits, each as a 64-bit
			// big-endian number. For example, 20 AAD bytes and 33 message bytes give 160 and 264.
			WriteUInt32((uint)(state.BitLength >> 32), state.Block, 0);
			WriteUInt32((uint)state.BitLength, state.Block, 4);
			WriteUInt32((uint)(state.TotalBits >> 32), state.Block, 8);
			WriteUInt32((uint)state.TotalBits, state.Block, 12);
			for(int b = 0; b < 16; b++) {
				state.Message[b] ^= state.Block[b];
			}
			MultiplyH(state, state.Message);
			// The tag is the encryption of J0 XORed with the final hash.
			Array.Copy(state.Pad, 0, state.Block, 0, 16);
			AesEngine.EncryptBlock(state.Block, state.State, state.Index);
			for(int b = 0; b < 16 && b < result.Length; b++) {
				result[b] = (byte)(state.Block[b] ^ state.Message[b]);
			}
			state.Offset = 0;
		}

		/// <summary>
		/// Reads four bytes big-endian and returns a ulong so callers can shift it left by 32
		/// without losing bits.
		/// </summary>
		private static ulong ReadUInt32(byte[] buffer, int offset) {
			return ((ulong)((uint)(buffer[offset] & 0xFF)) << 24) & 0xFF000000UL |
				((ulong)((uint)(buffer[offset + 1] & 0xFF)) << 16) & 0x00FF0000UL |
				((ulong)((uint)(buffer[offset + 2] & 0xFF)) << 8) & 0x0000FF00UL |
				((ulong)((uint)(buffer[offset + 3] & 0xFF)) << 0) & 0x000000FFUL;
		}

		private static void WriteUInt32(uint value, byte[] buffer, int offset) {
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)(value >> 0);
		}

		/// <summary>
		/// Multiplies block by H in place. It walks bytes 15 down to 0, low nibble before high, and
		/// at each step shifts the 128-bit accumulator right 4 bits, folds the 4 dropped bits back
		/// through ReductionTable and XORs in the table entry for the nibble.
		/// </summary>
		private static void MultiplyH(HashState state, byte[] block) {
			byte lowNibble = (byte)(block[15] & 15);
			byte highNibble;
			ulong low = state.WordBuffer[lowNibble];
			ulong high = state.LongBuffer[lowNibble];
			uint remainder;
			for(int i = 15; i >= 0; i--) {
				lowNibble = (byte)(block[i] & 15);
				highNibble = (byte)((block[i] & 255) >> 4);
				// The accumulator starts from byte 15's low-nibble entry, so that nibble skips the
				// shift.
				if(i != 15) {
					remainder = (uint)(low & 15UL);
					low = (high << 60) | (low >> 4);
					high >>= 4;
					high ^= ReductionTable[remainder] << 48;
					low ^= state.WordBuffer[lowNibble];
					high ^= state.LongBuffer[lowNibble];
				}
				remainder = (uint)(low & 15UL);
				low = (high << 60) | (low >> 4);
				high >>= 4;
				high ^= ReductionTable[remainder] << 48;
				low ^= state.WordBuffer[highNibble];
				high ^= state.LongBuffer[highNibble];
			}
			WriteUInt32((uint)(high >> 32), block, 0);
			WriteUInt32((uint)high, block, 4);
			WriteUInt32((uint)(low >> 32), block, 8);
			WriteUInt32((uint)low, block, 12);
		}

		/// <summary>
		/// Increments only the last four bytes of Digest as a big-endian 32-bit counter. For
		/// example, ..00 00 00 FF becomes ..00 00 01 00, and FF FF FF FF wraps to 00 00 00 00
		/// without touching byte 11.
		/// </summary>
		private static void IncrementCounter(HashState state) {
			if(state.Rounds == 0) {
				throw new System.Security.Cryptography.CryptographicException("Too many blocks.");
			}
			state.Rounds--;
			for(int i = 15; i >= 12; i--) {
				if(++state.Digest[i] != 0) {
					break;
				}
			}
		}

		/// <summary>
		/// Indexed by the four bits shifted out of low in MultiplyH; shifted left 48, each value
		/// lands in the top 16 bits of high.
		/// </summary>
		private static ulong[] ReductionTable = new ulong[] {
			0UL, 7200UL, 14400UL, 9312UL, 28800UL, 27808UL, 18624UL, 21728UL,
			57600UL, 64800UL, 55616UL, 50528UL, 37248UL, 36256UL, 43456UL, 46560UL
		};
	}

	/// <summary>
	/// Wraps data split into 8-byte blocks R1..Rn under an 8-byte check value A; the output is A
	/// followed by the n blocks.
	/// </summary>
	internal sealed class AesKeyWrap {
		private const int BlockSize = 8;

		/// <summary>
		/// Used when iv is null or empty; UnwrapCore compares the recovered check value with it.
		/// </summary>
		private static byte[] DefaultIv = new byte[] { 166, 166, 166, 166, 166, 166, 166, 166 };

		private static void WriteUInt64(ulong value, byte[] buffer, int offset) {
			for(int i = 7; i >= 0; i--) {
				buffer[offset + i] = (byte)(value & 0xFF);
				value >>= 8;
			}
		}

		public byte[] Wrap(byte[] key, byte[] data, int offset, int length) {
			return WrapCore(key, null, data, offset, length);
		}

		public byte[] WrapCore(byte[] key, byte[] iv, byte[] data, int offset, int length) {
			if(iv == null || iv.Length == 0) {
				iv = DefaultIv;
			}
			// At least two 8-byte blocks are needed; for example, 16 bytes of data wrap to 24
			// bytes.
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
			// Six rounds pass over all n blocks, with step t = i + n * round running from 1 to 6n
			// (1 to 12 for n = 2).
			for(int round = 0; round <= 5; round++) {
				for(int i = 1; i <= blocks; i++) {
					Array.Copy(output, 0, block, 0, 8);
					Array.Copy(output, i * 8, block, 8, 8);
					transform.TransformBlock(block, 0, block.Length, block, 0);
					// Writing t and then XORing the encrypted top half gives A = top half XOR t,
					// while the bottom half replaces Ri.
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
			return UnwrapCore(key, null, data, offset, length);
		}

		/// <summary>
		/// Runs the wrap steps backwards, t from 6n down to 1, decrypting (A XOR t) || Ri each
		/// time. length includes the check value, so 24 bytes give n = 2 and a 16-byte result.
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
			// A wrong key, altered data or a different iv all show up here as a check value that
			// differs from iv, and then nothing is returned.
			for(int b = 0; b < 8; b++) {
				if(iv[b] != check[b]) {
					throw new System.Security.Cryptography.CryptographicException("Integrity check failed.");
				}
			}
			return output;
		}
	}

	/// <summary>
	/// Holds a key and an IV in two public arrays, with no checks on them.
	/// </summary>
	internal sealed class KeyMaterial {
		public byte[] KeyBytes;

		public byte[] IvBytes;
	}

	internal partial class Cipher64Algorithm : SymmetricCipherBase {
		/// <summary>
		/// Allows keys of 1 to 448 bits in 1-bit steps and a fixed 64-bit block, with a 128-bit
		/// default key, CBC mode and no padding.
		/// </summary>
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

		/// <summary>
		/// Decryption and encryption use different transform classes, and each gets the current
		/// mode and padding.
		/// </summary>
		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) {
			return new BlowfishPaddedTransform(key, iv, this.ModeValue, this.PaddingValue);
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) {
			return new BlowfishTransform(key, iv, this.ModeValue, this.PaddingValue);
		}

		/// <summary>
		/// The byte count uses integer division, so 128 bits gives 16 bytes and 100 bits would give
		/// 12.
		/// </summary>
		public override void GenerateKey() {
			this.SetKeyBytes(CryptoHelper.GenerateRandomBytes(this.KeySizeValue / 8));
		}

		public override void GenerateIV() {
			// The IV is one block, 8 bytes, whatever the feedback size.
			this.SetIVBytes(CryptoHelper.GenerateRandomBytes(this.BlockSizeValue / 8));
		}

		public override void SetKeyBytes(byte[] key) {
			base.SetKeyBytes(key);
		}
	}
}
