namespace Ciphers
{
	/// <summary>
	/// The single-DES steps the DES and triple-DES transforms call. The DES function is 002's
	/// BlowfishRounds (over BouncyCastle): a key schedule holds the two little-endian words of the
	/// key's 8 bytes, and a block travels as two little-endian 32-bit halves.
	/// </summary>
	internal static class TeaBlockOps
	{
		internal static void ExpandKey(byte[] key, int offset, uint[] schedule)
		{
			uint[] words = Asn1Codec.BlowfishRounds.KeyWords(key, offset);
			schedule[0] = words[0];
			schedule[1] = words[1];
		}

		internal static void n(byte[] key, int offset, uint[] schedule)
		{
			ExpandKey(key, offset, schedule);
		}

		/// <summary>DES encryption of the halves, in place.</summary>
		internal static void r(uint[] halves, uint[] schedule)
		{
			Asn1Codec.BlowfishRounds.P(halves, schedule);
		}

		/// <summary>DES decryption of the halves, in place.</summary>
		internal static void x(uint[] halves, uint[] schedule)
		{
			Asn1Codec.BlowfishRounds.B(halves, schedule);
		}

		/// <summary>DES encryption of an 8-byte block, in place.</summary>
		internal static void n(byte[] block, uint[] schedule)
		{
			uint[] halves = Asn1Codec.BlowfishRounds.KeyWords(block, 0);
			r(halves, schedule);
			WriteHalves(halves, block);
		}

		/// <summary>DES decryption of an 8-byte block, in place.</summary>
		internal static void l(byte[] block, uint[] schedule)
		{
			uint[] halves = Asn1Codec.BlowfishRounds.KeyWords(block, 0);
			x(halves, schedule);
			WriteHalves(halves, block);
		}

		private static void WriteHalves(uint[] halves, byte[] block)
		{
			for (int i = 0; i < 8; i++)
			{
				block[i] = (byte)(halves[i >> 2] >> (8 * (i & 3)));
			}
		}
	}
}
