namespace Asn1Codec
{
	/// <summary>
	/// The DES steps of the 8-byte-block transforms, over BlowfishRounds (002's single-DES steps):
	/// B keeps the 8 key bytes at offset as the two key words BlowfishRounds takes, in the first
	/// words of the schedule array; R encrypts and L decrypts one block in place.
	/// </summary>
	internal static class Block8Engine
	{
		internal static void B(byte[] key, int offset, uint[] schedule)
		{
			BlowfishRounds.KeyWords(key, offset).CopyTo(schedule, 0);
		}

		internal static void R(byte[] block, uint[] schedule)
		{
			Run(block, schedule, true);
		}

		internal static void L(byte[] block, uint[] schedule)
		{
			Run(block, schedule, false);
		}

		private static void Run(byte[] block, uint[] schedule, bool encrypt)
		{
			// The block travels as two little-endian halves, as TripleDesCore hands them over.
			uint[] halves = BlowfishRounds.KeyWords(block, 0);
			if (encrypt)
			{
				BlowfishRounds.P(halves, schedule);
			}
			else
			{
				BlowfishRounds.B(halves, schedule);
			}
			BlowfishRounds.ToBytes(halves).CopyTo(block, 0);
		}
	}
}
