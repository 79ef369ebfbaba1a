/*
 * A decoder subclass of Inflater whose constructor fills the shared static length and distance
 * tables, sets up a BitBuffer and a 65536-byte OutputBuffer2, and starts at state 0.
 */
namespace Asn1Codec
{
	internal sealed class Deflater : Inflater
	{
		public Deflater()
		{
			this.InitCodeTables();
			this.TotalInput = 0;
			this.TotalOutput = 0;
			this.BitInput = new BitBuffer();
			this.OutputWindow = new OutputBuffer2(65536);
			this.State = 0;
		}

		protected internal override void InitCodeTables()
		{
			// Index 28 has base 3 with 16 extra bits, and the distance tables run to 32 codes
			// reaching 49153 with 14 extra bits; index 8 is base 11 plus one extra bit, giving 11
			// or 12.
			Deflater.Fill(Inflater.LengthBase, new int[]
			{
				3, 4, 5, 6, 7, 8, 9, 10, 11, 13, 15, 17, 19, 23, 27, 31,
				35, 43, 51, 59, 67, 83, 99, 115, 131, 163, 195, 227, 3
			});
			Deflater.Fill(Inflater.LengthExtraBits, new int[]
			{
				0, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 1, 2, 2, 2, 2,
				3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 5, 5, 16
			});
			Deflater.Fill(Inflater.DistanceBase, new int[]
			{
				1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
				257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577, 32769, 49153
			});
			Deflater.Fill(Inflater.DistanceExtraBits, new int[]
			{
				0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6,
				7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13, 14, 14
			});
		}

		private static void Fill(int[] table, int[] values)
		{
			for (int i = 0; i < values.Length; i++)
			{
				table[i] = values[i];
			}
		}
	}
}
