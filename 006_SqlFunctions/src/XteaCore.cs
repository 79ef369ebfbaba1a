using System;

namespace SqlFunctions
{
	internal sealed class XteaCore:XteaCipher
	{
		private static uint ReadWord(byte[] c, int e)
		{
			// Words are big-endian: byte e is the top eight bits.
			uint h = (uint)((c[e] << 24 & 0xFF000000) | (c[e + 1] << 16 & 0x00FF0000) | (c[e + 2] << 8 & 0x0000FF00) | (c[e + 3] & 0x000000FF));
			return h;
		}
		
		private static void WriteWord(uint c, byte[] e, int h)
		{
			e[h] = (byte) (c >> 24);
			e[h + 1] = (byte) (c >> 16);
			e[h + 2] = (byte) (c >> 8);
			e[h + 3] = (byte) c;
		}
		
		/// <summary>
		///      * Convert the key bytes to four big-endian words.
		///      
		/// </summary>
		
		internal static void LoadKey(byte[] c, uint[] e)
		{
			for (int h = 0; h < 4; h++)
			{
				e[h] = ReadWord(c, h * 4);
			}
		}
		
		internal static void EncryptBlock(byte[] c, uint[] e, int h)
		{
			uint i = 0x9E3779B9; // golden ratio constant
			
			uint l = 0;
			
			uint m = ReadWord(c, 0); // first four bytes
			uint p = ReadWord(c, 4); // second four bytes
			
			for (int r = 0; r < h; r++)
			{
				// The sum is advanced before each pair of half-rounds. Decryption undoes this in
				// reverse by subtracting it afterwards.
				l += i;
				
				m += ((p << 04) + e[00]) ^((p + l) ^((p >> 05) + e[01]));
				p += ((m << 04) + e[02]) ^((m + l) ^((m >> 05) + e[03]));
			}
			
			WriteWord(m, c, 0);
			WriteWord(p, c, 4);
		}
		
		internal static void DecryptBlock(byte[] c, uint[] e, int h)
		{
			uint i = 0x9E3779B9; // golden ratio constant
			// The sum must equal the encryptor's final sum: delta times rounds, wrapping mod 2^32.
			// 0xC6EF3720 is the result for 32 rounds.
			uint l = (uint) (h == 32?0xC6EF3720:i * h); // sum after all rounds
			
			uint m = ReadWord(c, 0); // first four bytes
			uint p = ReadWord(c, 4); // second four bytes
			
			for (int r = 0; r < h; r++)
			{
				// Halves are undone in reverse order, p before m.
				p -= ((m << 04) + e[02]) ^((m + l) ^((m >> 05) + e[03]));
				m -= ((p << 04) + e[00]) ^((p + l) ^((p >> 05) + e[01]));
				
				l -= i;
			}
			
			WriteWord(m, c, 0);
			WriteWord(p, c, 4);
		}
	}
}
