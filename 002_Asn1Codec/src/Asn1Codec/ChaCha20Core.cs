using System;
using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// This is a keystream generator with 16 state words. It keeps the keystream position across
	/// calls, so input can arrive in pieces of any size.
	/// </summary>
	internal sealed class ChaCha20Core
	{
		public const int WordCount = 16;

		private const int Rounds = 20;

		private uint[] state;

		private byte[] keyStream;

		private ulong length;

		private EntryCache.WordBuffer buffer;

		public ChaCha20Core()
		{
			state = new uint[16];
			buffer.words = new uint[16];
			keyStream = new byte[64];
			// A position of 0 means the next byte needs a freshly generated 64-byte block.
			int position = (buffer.used = 0);
			length = 0uL;
			Reset();
		}

		/// <summary>
		/// This zeroes the key state, the working copy and the buffered keystream, so no key
		/// material stays in memory after a reset.
		/// </summary>
		public void Reset()
		{
			int i = 0;
			while (i < 16)
			{
				state[i] = (buffer.words[i] = 0u);
				i++;
			}
			i = 0;
			while (i < 64)
			{
				keyStream[i] = 0;
				i++;
			}
			int position = (buffer.used = 0);
			length = 0uL;
		}

		public void SetKeyNonce(byte[] key, byte[] nonce, long counter)
		{
			SetupState(state, key, nonce, counter);
			buffer.used = 0;
		}

		/// <summary>
		/// The position advances modulo 64. For example, after 100 bytes it is 36, and the next
		/// call continues inside the same block.
		/// </summary>
		public void Update(byte[] data)
		{
			CryptBytes(data, state, buffer.words, keyStream, buffer.used);
			int position = (buffer.used += data.Length);
			int wrapped = (buffer.used %= 64);
		}

		public void Process(byte[] data)
		{
			CryptBytes(data, state, buffer.words, keyStream, buffer.used);
			int position = (buffer.used += data.Length);
			int wrapped = (buffer.used %= 64);
		}

		public ulong GetLength()
		{
			return length;
		}

		/// <summary>
		/// A value with non-zero high 32 bits fills words 12 and 13 (low, then high). Otherwise
		/// only word 12 is set and word 13 is left unchanged.
		/// </summary>
		public int SetLength(ulong value)
		{
			uint high = (uint)(value >> 32);
			uint low = (uint)value;
			int result;
			if (value > 0 && high != 0)
			{
				state[12] = low;
				state[13] = high;
			}
			else
			{
				state[12] = low;
			}
			length = value;
			result = 0;
			return result;
		}

		/// <summary>
		/// Each loop pass is one double round: four column quarter-rounds, then four diagonal
		/// quarter-rounds. That is why the counter drops by 2, and 20 rounds means 10 passes.
		/// </summary>
		private static void Block(int rounds, uint[] input, uint[] working, byte[] output)
		{
			ArrayCopier.Copy<Array, Array>(input, 0, working, 0, 16, 'έ', 929);
			int round = rounds;
			while (round > 0)
			{
				working[0] += working[4];
				working[12] = RotateLeft(working[12] ^ working[0], 16);
				working[8] += working[12];
				working[4] = RotateLeft(working[4] ^ working[8], 12);
				working[0] += working[4];
				working[12] = RotateLeft(working[12] ^ working[0], 8);
				working[8] += working[12];
				working[4] = RotateLeft(working[4] ^ working[8], 7);
				working[1] += working[5];
				working[13] = RotateLeft(working[13] ^ working[1], 16);
				working[9] += working[13];
				working[5] = RotateLeft(working[5] ^ working[9], 12);
				working[1] += working[5];
				working[13] = RotateLeft(working[13] ^ working[1], 8);
				working[9] += working[13];
				working[5] = RotateLeft(working[5] ^ working[9], 7);
				working[2] += working[6];
				working[14] = RotateLeft(working[14] ^ working[2], 16);
				working[10] += working[14];
				working[6] = RotateLeft(working[6] ^ working[10], 12);
				working[2] += working[6];
				working[14] = RotateLeft(working[14] ^ working[2], 8);
				working[10] += working[14];
				working[6] = RotateLeft(working[6] ^ working[10], 7);
				working[3] += working[7];
				working[15] = RotateLeft(working[15] ^ working[3], 16);
				working[11] += working[15];
				working[7] = RotateLeft(working[7] ^ working[11], 12);
				working[3] += working[7];
				working[15] = RotateLeft(working[15] ^ working[3], 8);
				working[11] += working[15];
				working[7] = RotateLeft(working[7] ^ working[11], 7);
				working[0] += working[5];
				working[15] = RotateLeft(working[15] ^ working[0], 16);
				working[10] += working[15];
				working[5] = RotateLeft(working[5] ^ working[10], 12);
				working[0] += working[5];
				working[15] = RotateLeft(working[15] ^ working[0], 8);
				working[10] += working[15];
				working[5] = RotateLeft(working[5] ^ working[10], 7);
				working[1] += working[6];
				working[12] = RotateLeft(working[12] ^ working[1], 16);
				working[11] += working[12];
				working[6] = RotateLeft(working[6] ^ working[11], 12);
				working[1] += working[6];
				working[12] = RotateLeft(working[12] ^ working[1], 8);
				working[11] += working[12];
				working[6] = RotateLeft(working[6] ^ working[11], 7);
				working[2] += working[7];
				working[13] = RotateLeft(working[13] ^ working[2], 16);
				working[8] += working[13];
				working[7] = RotateLeft(working[7] ^ working[8], 12);
				working[2] += working[7];
				working[13] = RotateLeft(working[13] ^ working[2], 8);
				working[8] += working[13];
				working[7] = RotateLeft(working[7] ^ working[8], 7);
				working[3] += working[4];
				working[14] = RotateLeft(working[14] ^ working[3], 16);
				working[9] += working[14];
				working[4] = RotateLeft(working[4] ^ working[9], 12);
				working[3] += working[4];
				working[14] = RotateLeft(working[14] ^ working[3], 8);
				working[9] += working[14];
				working[4] = RotateLeft(working[4] ^ working[9], 7);
				round -= 2;
			}
			// Adding the input words back after the rounds stops the output from being inverted
			// back to the state.
			round = 0;
			while (round < 16)
			{
				WriteLeUInt32(working[round] + input[round], output, round * 4);
				round++;
			}
		}

		private static uint ReadLeUInt32(byte[] data, int offset)
		{
			// This reads 4 bytes little-endian. For example, bytes 01 02 03 04 give 0x04030201.
			uint result = (uint)(data[offset] & 0xFF) | (uint)((data[offset + 1] << 8) & 0xFF00) | (uint)((data[offset + 2] << 16) & 0xFF0000) | (uint)((data[offset + 3] << 24) & -16777216);
			return result;
		}

		public static void WriteLeUInt32(uint value, byte[] output, int offset)
		{
			output[offset++] = (byte)value;
			output[offset++] = (byte)(value >> 8);
			output[offset++] = (byte)(value >> 16);
			output[offset++] = (byte)(value >> 24);
		}

		/// <summary>
		/// C# masks a uint shift count to 5 bits, so shifting by -bits equals shifting by 32 -
		/// bits. bits must be 1 to 31.
		/// </summary>
		private static uint RotateLeft(uint value, int bits)
		{
			return (value << bits) | (value >> -bits);
		}

		/// <summary>
		/// The key must be at least 32 bytes; it fills words 4 to 11. A 12-byte nonce gets a 32-bit
		/// counter in word 12. An 8-byte nonce gets a 64-bit counter, low half in word 12 and high
		/// half in word 13. Any other nonce length leaves words 12 to 15 unchanged.
		/// </summary>
		public static void SetupState(uint[] input, byte[] key, byte[] nonce, long counter)
		{
			ArrayCopier.Copy<Array, Array>(Sigma, 0, input, 0, 4, 'Q', 93);
			input[4] = ReadLeUInt32(key, 0);
			input[5] = ReadLeUInt32(key, 4);
			input[6] = ReadLeUInt32(key, 8);
			input[7] = ReadLeUInt32(key, 12);
			input[8] = ReadLeUInt32(key, 16);
			// Rounds is 20 here, which is the byte offset of the sixth key word.
			input[9] = ReadLeUInt32(key, Rounds);
			input[10] = ReadLeUInt32(key, 24);
			input[11] = ReadLeUInt32(key, 28);
			if (nonce.Length == 12)
			{
				input[12] = (uint)counter;
				input[13] = ReadLeUInt32(nonce, 0);
				input[14] = ReadLeUInt32(nonce, 4);
				input[15] = ReadLeUInt32(nonce, 8);
			}
			else if (nonce.Length == 8)
			{
				input[12] = (uint)counter;
				input[13] = (uint)((ulong)counter >> 32);
				input[14] = ReadLeUInt32(nonce, 0);
				input[15] = ReadLeUInt32(nonce, 4);
			}
		}

		/// <summary>
		/// A new block is generated only when the position reaches a 64-byte boundary. Bytes are
		/// XORed in place, so the caller's array is overwritten.
		/// </summary>
		internal static void CryptBytes(byte[] data, uint[] input, uint[] working, byte[] stream, int position)
		{
			int i = 0;
			while (i < data.Length)
			{
				int index = (i + position) % 64;
				if (index == 0)
				{
					Block(Rounds, input, working, stream);
					// The counter is incremented after each block. If it wraps to 0, the method
					// throws instead of reusing keystream.
					if (++input[12] == 0)
					{
						throw new CryptographicException("The ChaCha counter overflow.");
					}
				}
				data[i] = (byte)(stream[index] ^ data[i]);
				i++;
			}
		}

		private static uint[] Sigma = new uint[]
		{
			1634760805u, 857760878u, 2036477234u, 1797285236u
		};
	}
}
