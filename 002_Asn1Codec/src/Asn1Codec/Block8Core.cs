using System.Reflection;

namespace Asn1Codec
{
	/// <summary>
	/// CAST-128 (CAST5, RFC 2144), the 64-bit block cipher of Block8Transform and
	/// Block8PaddedTransform: g expands a key of up to 16 bytes into the masking subkeys (Km) and
	/// rotation subkeys (Kr) and gives the round count (12 for keys of 80 bits or less, else 16);
	/// e encrypts and h decrypts one 8-byte block in place. The eight S-boxes are the standard's,
	/// as BouncyCastle's CAST5 engine holds them.
	/// </summary>
	internal static class Block8Core
	{
		private static readonly uint[] S1 = SBox("S1"), S2 = SBox("S2"), S3 = SBox("S3"), S4 = SBox("S4");
		private static readonly uint[] S5 = SBox("S5"), S6 = SBox("S6"), S7 = SBox("S7"), S8 = SBox("S8");

		private static uint[] SBox(string name)
		{
			FieldInfo field = typeof(Org.BouncyCastle.Crypto.Engines.Cast5Engine).GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
			return (uint[])field.GetValue(null);
		}

		internal static int g(byte[] key, uint[] masking, byte[] rotation)
		{
			byte[] x = new byte[16];
			System.Array.Copy(key, 0, x, 0, System.Math.Min(key.Length, 16));
			uint[] k = new uint[32];
			uint x0 = Word(x, 0), x1 = Word(x, 4), x2 = Word(x, 8), x3 = Word(x, 12);
			for (int half = 0; half < 32; half += 16)
			{
				uint z0 = x0 ^ S5[B(x3, 1)] ^ S6[B(x3, 3)] ^ S7[B(x3, 0)] ^ S8[B(x3, 2)] ^ S7[B(x2, 0)];
				uint z1 = x2 ^ S5[B(z0, 0)] ^ S6[B(z0, 2)] ^ S7[B(z0, 1)] ^ S8[B(z0, 3)] ^ S8[B(x2, 2)];
				uint z2 = x3 ^ S5[B(z1, 3)] ^ S6[B(z1, 2)] ^ S7[B(z1, 1)] ^ S8[B(z1, 0)] ^ S5[B(x2, 1)];
				uint z3 = x1 ^ S5[B(z2, 2)] ^ S6[B(z2, 1)] ^ S7[B(z2, 3)] ^ S8[B(z2, 0)] ^ S6[B(x2, 3)];
				k[half + 0] = S5[B(z2, 0)] ^ S6[B(z2, 1)] ^ S7[B(z1, 3)] ^ S8[B(z1, 2)] ^ S5[B(z0, 2)];
				k[half + 1] = S5[B(z2, 2)] ^ S6[B(z2, 3)] ^ S7[B(z1, 1)] ^ S8[B(z1, 0)] ^ S6[B(z1, 2)];
				k[half + 2] = S5[B(z3, 0)] ^ S6[B(z3, 1)] ^ S7[B(z0, 3)] ^ S8[B(z0, 2)] ^ S7[B(z2, 1)];
				k[half + 3] = S5[B(z3, 2)] ^ S6[B(z3, 3)] ^ S7[B(z0, 1)] ^ S8[B(z0, 0)] ^ S8[B(z3, 0)];
				x0 = z2 ^ S5[B(z1, 1)] ^ S6[B(z1, 3)] ^ S7[B(z1, 0)] ^ S8[B(z1, 2)] ^ S7[B(z0, 0)];
				x1 = z0 ^ S5[B(x0, 0)] ^ S6[B(x0, 2)] ^ S7[B(x0, 1)] ^ S8[B(x0, 3)] ^ S8[B(z0, 2)];
				x2 = z1 ^ S5[B(x1, 3)] ^ S6[B(x1, 2)] ^ S7[B(x1, 1)] ^ S8[B(x1, 0)] ^ S5[B(z0, 1)];
				x3 = z3 ^ S5[B(x2, 2)] ^ S6[B(x2, 1)] ^ S7[B(x2, 3)] ^ S8[B(x2, 0)] ^ S6[B(z0, 3)];
				k[half + 4] = S5[B(x0, 3)] ^ S6[B(x0, 2)] ^ S7[B(x3, 0)] ^ S8[B(x3, 1)] ^ S5[B(x2, 0)];
				k[half + 5] = S5[B(x0, 1)] ^ S6[B(x0, 0)] ^ S7[B(x3, 2)] ^ S8[B(x3, 3)] ^ S6[B(x3, 1)];
				k[half + 6] = S5[B(x1, 3)] ^ S6[B(x1, 2)] ^ S7[B(x2, 0)] ^ S8[B(x2, 1)] ^ S7[B(x0, 3)];
				k[half + 7] = S5[B(x1, 1)] ^ S6[B(x1, 0)] ^ S7[B(x2, 2)] ^ S8[B(x2, 3)] ^ S8[B(x1, 3)];
				z0 = x0 ^ S5[B(x3, 1)] ^ S6[B(x3, 3)] ^ S7[B(x3, 0)] ^ S8[B(x3, 2)] ^ S7[B(x2, 0)];
				z1 = x2 ^ S5[B(z0, 0)] ^ S6[B(z0, 2)] ^ S7[B(z0, 1)] ^ S8[B(z0, 3)] ^ S8[B(x2, 2)];
				z2 = x3 ^ S5[B(z1, 3)] ^ S6[B(z1, 2)] ^ S7[B(z1, 1)] ^ S8[B(z1, 0)] ^ S5[B(x2, 1)];
				z3 = x1 ^ S5[B(z2, 2)] ^ S6[B(z2, 1)] ^ S7[B(z2, 3)] ^ S8[B(z2, 0)] ^ S6[B(x2, 3)];
				k[half + 8] = S5[B(z0, 3)] ^ S6[B(z0, 2)] ^ S7[B(z3, 0)] ^ S8[B(z3, 1)] ^ S5[B(z2, 1)];
				k[half + 9] = S5[B(z0, 1)] ^ S6[B(z0, 0)] ^ S7[B(z3, 2)] ^ S8[B(z3, 3)] ^ S6[B(z3, 0)];
				k[half + 10] = S5[B(z1, 3)] ^ S6[B(z1, 2)] ^ S7[B(z2, 0)] ^ S8[B(z2, 1)] ^ S7[B(z0, 2)];
				k[half + 11] = S5[B(z1, 1)] ^ S6[B(z1, 0)] ^ S7[B(z2, 2)] ^ S8[B(z2, 3)] ^ S8[B(z1, 2)];
				x0 = z2 ^ S5[B(z1, 1)] ^ S6[B(z1, 3)] ^ S7[B(z1, 0)] ^ S8[B(z1, 2)] ^ S7[B(z0, 0)];
				x1 = z0 ^ S5[B(x0, 0)] ^ S6[B(x0, 2)] ^ S7[B(x0, 1)] ^ S8[B(x0, 3)] ^ S8[B(z0, 2)];
				x2 = z1 ^ S5[B(x1, 3)] ^ S6[B(x1, 2)] ^ S7[B(x1, 1)] ^ S8[B(x1, 0)] ^ S5[B(z0, 1)];
				x3 = z3 ^ S5[B(x2, 2)] ^ S6[B(x2, 1)] ^ S7[B(x2, 3)] ^ S8[B(x2, 0)] ^ S6[B(z0, 3)];
				k[half + 12] = S5[B(x2, 0)] ^ S6[B(x2, 1)] ^ S7[B(x1, 3)] ^ S8[B(x1, 2)] ^ S5[B(x0, 3)];
				k[half + 13] = S5[B(x2, 2)] ^ S6[B(x2, 3)] ^ S7[B(x1, 1)] ^ S8[B(x1, 0)] ^ S6[B(x1, 3)];
				k[half + 14] = S5[B(x3, 0)] ^ S6[B(x3, 1)] ^ S7[B(x0, 3)] ^ S8[B(x0, 2)] ^ S7[B(x2, 0)];
				k[half + 15] = S5[B(x3, 2)] ^ S6[B(x3, 3)] ^ S7[B(x0, 1)] ^ S8[B(x0, 0)] ^ S8[B(x3, 1)];
			}
			for (int i = 0; i < 16; i++)
			{
				masking[i] = k[i];
				rotation[i] = (byte)(k[16 + i] & 31);
			}
			return key.Length <= 10 ? 12 : 16;
		}

		internal static void e(byte[] block, uint[] masking, byte[] rotation, int rounds)
		{
			uint left = Word(block, 0), right = Word(block, 4);
			for (int i = 0; i < rounds; i++)
			{
				uint next = left ^ F(i % 3, right, masking[i], rotation[i]);
				left = right;
				right = next;
			}
			Put(right, block, 0);
			Put(left, block, 4);
		}

		internal static void h(byte[] block, uint[] masking, byte[] rotation, int rounds)
		{
			uint left = Word(block, 0), right = Word(block, 4);
			for (int i = rounds - 1; i >= 0; i--)
			{
				uint next = left ^ F(i % 3, right, masking[i], rotation[i]);
				left = right;
				right = next;
			}
			Put(right, block, 0);
			Put(left, block, 4);
		}

		// the three round functions of RFC 2144 section 2.2, by round type
		private static uint F(int type, uint data, uint km, int kr)
		{
			uint i;
			if (type == 0)
			{
				i = Rotate(km + data, kr);
				return ((S1[i >> 24] ^ S2[(i >> 16) & 255]) - S3[(i >> 8) & 255]) + S4[i & 255];
			}
			if (type == 1)
			{
				i = Rotate(km ^ data, kr);
				return ((S1[i >> 24] - S2[(i >> 16) & 255]) + S3[(i >> 8) & 255]) ^ S4[i & 255];
			}
			i = Rotate(km - data, kr);
			return ((S1[i >> 24] + S2[(i >> 16) & 255]) ^ S3[(i >> 8) & 255]) - S4[i & 255];
		}

		private static uint Rotate(uint value, int bits)
		{
			return bits == 0 ? value : (value << bits) | (value >> (32 - bits));
		}

		// byte n (0 = most significant) of a word
		private static int B(uint word, int n)
		{
			return (int)(word >> (24 - 8 * n)) & 255;
		}

		private static uint Word(byte[] data, int offset)
		{
			return (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
		}

		private static void Put(uint word, byte[] data, int offset)
		{
			data[offset] = (byte)(word >> 24);
			data[offset + 1] = (byte)(word >> 16);
			data[offset + 2] = (byte)(word >> 8);
			data[offset + 3] = (byte)word;
		}
	}
}
