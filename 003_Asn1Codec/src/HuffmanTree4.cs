/*
 * Builds a decode table from per-symbol code lengths and decodes one symbol at a time from a
 * BitBuffer. The first 512 entries are indexed by the next 9 input bits, and each holds symbol <<
 * 4 | length. For codes longer than 9 bits the entry is negative and points to a subtable indexed
 * by the bits after the first 9. The two factories build the fixed literal/length and distance
 * codes.
 */
namespace Asn1Codec
{
	internal sealed class HuffmanTree4
	{
		private short[] tree;

		public const int MaxBits = 15;

		internal static HuffmanTree4 CreateFixedLiteralTree()
		{
			HuffmanTree4 result;
			try
			{
				byte[] codeLengths = new byte[288];
				int i;
				// These lengths form a complete code: 144<<8 + 112<<7 + 24<<9 + 8<<8 = 65536, so
				// the check in BuildTree passes.
				for (i = 0; i < 144; i++)
				{
					codeLengths[i] = 8;
				}
				while (i < 256)
				{
					codeLengths[i] = 9;
					i++;
				}
				while (i < 280)
				{
					codeLengths[i] = 7;
					i++;
				}
				while (i < 288)
				{
					codeLengths[i] = 8;
					i++;
				}
				result = new HuffmanTree4(codeLengths);
			}
			catch (OpmlException ex)
			{
				if (ex.GetCode() == 101)
				{
					result = null;
				}
				else
				{
					throw ex;
				}
			}
			return result;
		}

		internal static HuffmanTree4 CreateFixedDistanceTree()
		{
			HuffmanTree4 result;
			try
			{
				byte[] codeLengths = new byte[32];
				for (int i = 0; i < 32; i++)
				{
					codeLengths[i] = 5;
				}
				result = new HuffmanTree4(codeLengths);
			}
			catch (OpmlException ex)
			{
				if (ex.GetCode() == 101)
				{
					result = null;
				}
				else
				{
					throw ex;
				}
			}
			return result;
		}

		internal HuffmanTree4(byte[] codeLengths)
		{
			this.BuildTree(codeLengths);
		}

		private void BuildTree(byte[] codeLengths)
		{
			int[] lengthCounts = new int[16];
			for (int i = 0; i < 16; i++)
			{
				lengthCounts[i] = 0;
			}
			int[] nextCodes = new int[16];
			for (int i = 0; i < 16; i++)
			{
				nextCodes[i] = 0;
			}
			for (int i = 0; i < codeLengths.Length; i++)
			{
				if (codeLengths[i] > 0)
				{
					lengthCounts[(int)codeLengths[i]]++;
				}
			}
			int code = 0;
			int treeSize = 512;
			for (int bits = 1; bits <= 15; bits++)
			{
				nextCodes[bits] = code;
				// Codes are counted left-aligned in 16 bits, so a length-L code takes 1 << (16 -
				// L); 32 five-bit codes take 32 << 11 = 65536.
				code += lengthCounts[bits] << 16 - bits;
				if (bits >= 10)
				{
					// Mask 130944 keeps the first 9 code bits plus bit 16, so each step of 128 is
					// one 9-bit prefix, and each prefix in the range adds a subtable of 1 << (bits
					// - 9) entries; two 10-bit prefixes add 4.
					int start = nextCodes[bits] & 130944;
					int end = code & 130944;
					treeSize += end - start >> 16 - bits;
				}
			}
			// A complete code totals 65536; an empty code (0) or a lone 1-bit code (32768) is also
			// accepted. Any other total means the lengths do not form a valid code.
			if (code != 65536 && code != 0 && !(code == 32768 && lengthCounts[1] == 1))
			{
				throw new OpmlException(101, "Code lengths don't add up ");
			}
			this.tree = new short[treeSize];
			int treePointer = 512;
			// Walking down from 15, a prefix shared by two lengths goes to the longer one, which
			// sets the subtable size; the entry stores -offset << 4 | bits.
			for (int bits = 15; bits >= 10; bits--)
			{
				int end = code & 130944;
				code -= lengthCounts[bits] << 16 - bits;
				int start = code & 130944;
				for (int i = start; i < end; i += 128)
				{
					this.tree[(int)HuffmanTree5.ReverseCode(i)] = (short)(-treePointer << 4 | bits);
					treePointer += 1 << bits - 9;
				}
			}
			for (int i = 0; i < codeLengths.Length; i++)
			{
				int bits = (int)codeLengths[i];
				if (bits != 0)
				{
					code = nextCodes[bits];
					int reversed = HuffmanTree5.ReverseCode(code);
					if (bits <= 9)
					{
						// A code of 9 bits or fewer is copied to every index that shares its low
						// bits, so a 7-bit code fills 4 of the 512 slots.
						do
						{
							this.tree[reversed] = (short)(i << 4 | bits);
							reversed += 1 << bits;
						}
						while (reversed < 512);
					}
					else
					{
						int subTree = (int)this.tree[reversed & 511];
						int subTreeEnd = 1 << (subTree & 15);
						subTree = -(subTree >> 4);
						do
						{
							this.tree[subTree | reversed >> 9] = (short)(i << 4 | bits);
							reversed += 1 << bits;
						}
						while (reversed < subTreeEnd);
					}
					nextCodes[bits] = code + (1 << 16 - bits);
				}
			}
		}

		public int DecodeSymbol(BitBuffer input)
		{
			// Returns -1 without consuming anything when the held bits cannot finish a code, so
			// the caller can retry after more input.
			int lookahead = input.PeekBits(9);
			int result;
			int entry;
			if (lookahead >= 0)
			{
				int node = (int)this.tree[lookahead];
				if (node == 0)
				{
					// An empty entry is a code that an incomplete code set leaves unused.
					throw new OpmlException(101, "Invalid code");
				}
				if (node >= 0)
				{
					input.DropBits(node & 15);
					result = node >> 4;
				}
				else
				{
					int subTree = -(node >> 4);
					entry = (node & 15);
					lookahead = input.PeekBits(entry);
					if (lookahead >= 0)
					{
						node = (int)this.tree[subTree | lookahead >> 9];
						input.DropBits(node & 15);
						result = node >> 4;
					}
					else
					{
						// Near the end of input, fewer bits than the subtable width may remain;
						// the lookup uses what is held and succeeds only if the code it finds fits
						// in those bits.
						int available = input.GetBitCount();
						lookahead = input.PeekBits(available);
						node = (int)this.tree[subTree | lookahead >> 9];
						if ((node & 15) <= available)
						{
							input.DropBits(node & 15);
							result = node >> 4;
						}
						else
						{
							result = -1;
						}
					}
				}
			}
			else
			{
				int available = input.GetBitCount();
				lookahead = input.PeekBits(available);
				entry = (int)this.tree[lookahead];
				if (entry == 0)
				{
					throw new OpmlException(101, "Invalid code");
				}
				if (entry >= 0 && (entry & 15) <= available)
				{
					input.DropBits(entry & 15);
					result = entry >> 4;
				}
				else
				{
					result = -1;
				}
			}
			return result;
		}
	}
}
