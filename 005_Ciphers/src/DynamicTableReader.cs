/*
 * Reads the header of a DEFLATE dynamic block in resumable steps. ReadHeader moves `state` from 0
 * to 4: it reads the literal count, the distance count and the code-length-code count, then the
 * 3-bit code lengths in codeLengthOrder. It builds a tree from those lengths and gives it to
 * DecodeLengths, which fills allLengths. When input runs short, a step returns false and keeps its
 * progress in fields, so the caller can append input and call again. GetLiteralTree and
 * GetDistanceTree read tables.V and distanceLengths, which only the last step sets.
 */
using System;
namespace Ciphers
{
	/// <summary>
	/// Reads the code length header of a dynamic Huffman block.
	/// </summary>
	internal sealed class DynamicTableReader
	{
		private const int HeaderLiteralCount = 0;
		private const int HeaderDistanceCount = 1;
		private const int HeaderCodeLengthCount = 2;
		private const int HeaderCodeLengths = 3;
		private const int HeaderLengths = 4;
		private const int HeaderDone = 5;
		private const int SymbolPending = 6;
		private const int SymbolRead = 7;

		private int distanceCount = 0;
		private byte[] distanceLengths = null;
		private byte[] allLengths = null;
		private byte[] codeLengthLengths = null;
		private static int[] codeLengthOrder = new int[19];

		/// <summary>
		/// Returns a new array on each call. It holds the DEFLATE order in which code-length-code
		/// lengths arrive, so the i-th 3-bit value read belongs to symbol result[i].
		/// </summary>
		public int[] GetCodeLengthOrder()
		{
			System.Object result = new int[19]
			{
				(int) (byte) 16, 
				(int) (byte) 17,
				(int) (byte) 18,
				(int) (byte) 0, 
				(int) (byte) 8, 
				(int) (byte) 7, 
				(int) (byte) 9, 
				(int) (byte) 6,
				(int) (byte) 10, 
				(int) (byte) 5, 
				(int) (byte) 11, 
				(int) (byte) 4, 
				(int) (byte) 12, 
				(int) (byte) 3,
				(int) (byte) 13, 
				(int) (byte) 2, 
				(int) (byte) 14, 
				(int) (byte) 1, 
				(int) (byte) 15
			};
			object a = (int[]) result;
			return (a as int[]);
		}

		internal int fillIndex = 0;
		internal int symbol = 0;
		internal int state = 0;
		internal int lengthState = 0;
		internal int codeLengthCount = 0;
		internal byte pendingBits = 0;
		private FileStreamWrapper.I tables = new FileStreamWrapper.I();

		public DynamicTableReader()
		{
			codeLengthOrder = GetCodeLengthOrder();
			state = 0;
		}

		/// <summary>
		/// Fills lengths from fillIndex to the end with symbols decoded by tree. Symbols 0 to 15
		/// are stored as lengths. Symbol 16 repeats the previous length 3 to 6 times, 17 writes 3
		/// to 10 zeros, and 18 writes 11 to 138 zeros. For example, symbol 18 with extra bits 5
		/// writes 16 zeros. lengthState 6 means a new symbol must be decoded; 7 means a symbol is
		/// already held in `symbol`.
		/// </summary>
		internal bool DecodeLengths(ByteReader input, byte[] lengths, HuffmanTree2 tree)
		{
			while (fillIndex < lengths.Length)
			{
				if (lengthState == 6)
				{
					symbol = tree.DecodeSymbol(input);
					if (symbol == -1)
					{
						return false;
					}
					lengthState = 7;
				}
				int num;
				int num2;
				switch (symbol)
				{
				case 16:
					num = lengths[fillIndex - 1];
					num2 = 3 + input.p(2);
					// A value of 2 means p returned -1. The method then returns false with
					// lengthState still 7, so the next call reuses the held symbol instead of
					// decoding it again.
					if (num2 == 2)
					{
						return false;
					}
					lengthState = 6;
					for (int j = 0; j < num2; j++)
					{
						lengths[fillIndex++] = (byte)num;
					}
					break;
				case 17:
					num2 = 3 + input.p(3);
					if (num2 == 2)
					{
						return false;
					}
					lengthState = 6;
					for (int k = 0; k < num2; k++)
					{
						lengths[fillIndex++] = 0;
					}
					break;
				case 18:
					num2 = 11 + input.p(7);
					if (num2 == 10)
					{
						return false;
					}
					lengthState = 6;
					for (int l = 0; l < num2; l++)
					{
						lengths[fillIndex++] = 0;
					}
					break;
				default:
					lengths[fillIndex++] = (byte)symbol;
					lengthState = 6;
					break;
				}
			}
			return true;
		}

		public bool ReadHeader(ByteReader input)
		{
			try
			{
				if (state == 0)
				{
					// Five bits plus 257 gives 257 to 288 literal/length codes, which are kept in
					// tables.b.
					int num = input.O(5);
					if (num == -1)
					{
						return false;
					}
					int num2 = num + 257;
					tables.b = num2;
					state = 1;
				}
				if (state == 1)
				{
					int num3 = input.O(5);
					if (num3 == -1)
					{
						return false;
					}
					// One array holds the literal and distance lengths back to back, so a single
					// DecodeLengths pass fills both.
					distanceCount = num3 + 1;
					state = 2;
					allLengths = new byte[tables.b + distanceCount];
				}
				if (state == 2)
				{
					int num4 = input.O(4);
					if (num4 == -1)
					{
						return false;
					}
					// 4 to 19 code-length codes are read; any entries not sent stay 0 in the fresh
					// 19-entry array.
					codeLengthCount = num4 + 4;
					codeLengthLengths = new byte[19];
					fillIndex = 0;
					state = 3;
				}
				if (state == 3)
				{
					while (fillIndex < codeLengthCount)
					{
						int num5 = input.p(3);
						if (num5 == -1)
						{
							return false;
						}
						// For example, the first value read goes to slot 16 and the fourth goes to
						// slot 0.
						codeLengthLengths[codeLengthOrder[fillIndex]] = (byte)num5;
						fillIndex++;
					}
					object obj = new HuffmanTree2(codeLengthLengths);
					tables.K = (obj as HuffmanTree2);
					fillIndex = 0;
					state = 4;
					lengthState = 6;
				}
				if (state == 4)
				{
					bool flag = DecodeLengths(input, allLengths, tables.K);
					if (!flag)
					{
						return false;
					}
					object obj2 = new byte[tables.b];
					tables.V = (obj2 as byte[]);
					distanceLengths = new byte[distanceCount];
					// The first tables.b entries become the literal lengths and the rest become
					// the distance lengths, so 258 literal codes means entries 0 to 257.
					ArrayUtil.m(allLengths, 0, tables.V, 0, tables.V.Length);
					ArrayUtil.m(allLengths, tables.V.Length, distanceLengths, 0, distanceLengths.Length);
				}
			}
			catch (Exception ex)
			{
				
				// Exceptions other than CodecException are replaced with code 101; a
				// CodecException is rethrown unchanged.
				bool flag2 = !(ex is CodecException);
				if (flag2)
				{
					throw new CodecException(101, "Error in file header");
				}
				throw (CodecException)ex;
			}
			return true;
		}

		public HuffmanTree2 GetLiteralTree()
		{
			object obj = new HuffmanTree2(tables.V);
			return (obj as HuffmanTree2);
		}

		public HuffmanTree2 GetDistanceTree()
		{
			object obj = new HuffmanTree2(distanceLengths);
			return (obj as HuffmanTree2);
		}
	}
}
