using System;

namespace Asn1Codec
{
	/// <summary>
	/// Reads the code tables that start a dynamic Huffman block (block type 2, RFC 1951 3.2.7):
	/// the counts, the code length code, then the literal/length and distance code lengths. l can
	/// be called again as input arrives; it returns true once the tables are complete.
	/// </summary>
	internal sealed class DynamicTableReader
	{
		private static readonly int[] CodeLengthOrder = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };
		private static readonly int[] RepeatBits = { 2, 3, 7 };
		private static readonly int[] RepeatMin = { 3, 3, 11 };

		private int step;
		private int literalCount;
		private int distanceCount;
		private int codeLengthCount;
		private int index;
		private int repeatSymbol;
		private readonly byte[] codeLengthLengths = new byte[19];
		private HuffmanTree4 codeLengthTree;
		private byte[] lengths;

		internal bool l(BitReader input)
		{
			while (true)
			{
				switch (step)
				{
					case 0:
						literalCount = input.U(5);
						if (literalCount < 0)
							return false;
						literalCount += 257;
						step = 1;
						goto case 1;
					case 1:
						distanceCount = input.U(5);
						if (distanceCount < 0)
							return false;
						distanceCount += 1;
						step = 2;
						goto case 2;
					case 2:
						codeLengthCount = input.U(4);
						if (codeLengthCount < 0)
							return false;
						codeLengthCount += 4;
						index = 0;
						step = 3;
						goto case 3;
					case 3:
						while (index < codeLengthCount)
						{
							int len = input.U(3);
							if (len < 0)
								return false;
							codeLengthLengths[CodeLengthOrder[index++]] = (byte)len;
						}
						codeLengthTree = new HuffmanTree4(codeLengthLengths);
						lengths = new byte[literalCount + distanceCount];
						index = 0;
						step = 4;
						goto case 4;
					case 4:
						while (index < lengths.Length)
						{
							int symbol = codeLengthTree.P(input);
							if (symbol < 0)
								return false;
							if (symbol < 16)
							{
								lengths[index++] = (byte)symbol;
								continue;
							}
							repeatSymbol = symbol - 16;
							step = 5;
							goto case 5;
						}
						return true;
					case 5:
						{
							int extra = input.U(RepeatBits[repeatSymbol]);
							if (extra < 0)
								return false;
							int repeat = RepeatMin[repeatSymbol] + extra;
							if (index + repeat > lengths.Length)
								throw new MimeCodecException(101, "Bad repeat code.");
							byte value = 0;
							// Code 16 repeats the previous length; 17 and 18 repeat zero.
							if (repeatSymbol == 0)
							{
								if (index == 0)
									throw new MimeCodecException(101, "Bad repeat code.");
								value = lengths[index - 1];
							}
							while (repeat-- > 0)
								lengths[index++] = value;
							step = 4;
							break;
						}
				}
			}
		}

		/// <summary>The literal/length code read.</summary>
		internal HuffmanTree4 h()
		{
			byte[] literal = new byte[literalCount];
			Array.Copy(lengths, 0, literal, 0, literalCount);
			return new HuffmanTree4(literal);
		}

		/// <summary>The distance code read.</summary>
		internal HuffmanTree4 i()
		{
			byte[] distance = new byte[distanceCount];
			Array.Copy(lengths, literalCount, distance, 0, distanceCount);
			return new HuffmanTree4(distance);
		}
	}
}
