/*
 * Reads the header of a dynamic Huffman block as a resumable state machine. It reads the literal
 * count, the distance count and the code-length code count, then 3-bit lengths for that code, then
 * the run-length coded lengths of both main codes. Each step returns false when the BitBuffer runs
 * short, and it keeps state, outputPosition and phase so that a later call resumes where it
 * stopped. Once ReadDynamicHeader returns true, GetLiteralTree and GetDistanceTree build trees
 * from the split lengths.
 */
using System;

namespace Asn1Codec
{
	internal sealed class DynamicBlockReader
	{
		private const int StateLiteralCount = 0;

		private const int StateDistanceCount = 1;

		private const int StateCodeLengthCount = 2;

		private const int StateCodeLengths = 3;

		private const int StateLengths = 4;

		private const int StateDone = 5;

		private const int PhaseSymbol = 6;

		private const int PhaseRepeat = 7;

		private int literalCount;

		internal byte lastValue = 0;

		/// <summary>
		/// Level holds the distance code count, Input holds the combined literal and distance
		/// lengths, and Output holds the 19 code-length code lengths.
		/// </summary>
		private CompressedDataPacket.CompressionState lengths = new CompressedDataPacket.CompressionState();

		private byte[] literalLengths;

		private byte[] distanceLengths;

		private HuffmanTree4 codeLengthTree;

		/// <summary>
		/// The field is static, so every constructor replaces it for all instances; entry n names
		/// which of the 19 lengths the nth 3-bit value sets.
		/// </summary>
		private static int[] codeLengthOrder = new int[19];

		internal int outputPosition;

		internal int symbol;

		internal int state;

		internal int phase;

		internal int codeLengthCount;

		public int[] GetCodeLengthOrder()
		{
			return new int[]
			{
				16,
				17,
				18,
				0,
				8,
				7,
				9,
				6,
				10,
				5,
				11,
				4,
				12,
				3,
				13,
				2,
				14,
				1,
				15
			};
		}

		public DynamicBlockReader()
		{
			DynamicBlockReader.codeLengthOrder = this.GetCodeLengthOrder();
			this.state = 0;
		}

		/// <summary>
		/// Fills output from outputPosition to its end: symbols 0-15 are lengths, 16 repeats the
		/// previous length 3-6 times, 17 writes 3-10 zeros and 18 writes 11-138 zeros. Phase 7
		/// keeps a decoded symbol whose extra bits are still missing, so a later call reads them
		/// without decoding it again.
		/// </summary>
		internal bool DecodeSymbols(BitBuffer input, byte[] output, HuffmanTree4 tree)
		{
			while (this.outputPosition < output.Length)
			{
				if (this.phase == 6)
				{
					this.symbol = tree.DecodeSymbol(input);
					if (this.symbol == -1)
					{
						return false;
					}
					this.phase = 7;
				}
				int current = this.symbol;
				if (current <= 15)
				{
					output[this.outputPosition++] = (byte)this.symbol;
					this.phase = 6;
				}
				else if (current != 16)
				{
					if (current != 17)
					{
						// ReadBits yields -1 when short, so 10 here (and 2 in the other branches)
						// means no bits were read and the symbol waits in phase 7; 7 extra bits of
						// 127 give 138 zeros.
						int repeatCount = 11 + input.ReadBits(7);
						if (repeatCount == 10)
						{
							return false;
						}
						// A run may not pass the end of the length array; such input throws code
						// 101.
						if (repeatCount > output.Length - this.outputPosition)
						{
							throw new OpmlException(101, "Error in file header");
						}
						this.phase = 6;
						int i = 0;
						while (i < repeatCount)
						{
							output[this.outputPosition++] = 0;
							i++;
						}
					}
					else
					{
						int repeatCount = 3 + input.ReadBits(3);
						if (repeatCount == 2)
						{
							return false;
						}
						if (repeatCount > output.Length - this.outputPosition)
						{
							throw new OpmlException(101, "Error in file header");
						}
						this.phase = 6;
						int i = 0;
						while (i < repeatCount)
						{
							output[this.outputPosition++] = 0;
							i++;
						}
					}
				}
				else
				{
					// Code 16 needs a previous length, so it cannot come first.
					if (this.outputPosition == 0)
					{
						throw new OpmlException(101, "Error in file header");
					}
					byte previous = output[this.outputPosition - 1];
					int repeatCount = 3 + input.ReadBits(2);
					if (repeatCount == 2)
					{
						return false;
					}
					if (repeatCount > output.Length - this.outputPosition)
					{
						throw new OpmlException(101, "Error in file header");
					}
					this.phase = 6;
					int i = 0;
					while (i < repeatCount)
					{
						output[this.outputPosition++] = previous;
						i++;
					}
				}
			}
			return true;
		}

		public bool ReadDynamicHeader(BitBuffer input)
		{
			try
			{
				int value;
				if (this.state == 0)
				{
					value = input.TakeBits(5);
					if (value == -1)
					{
						return false;
					}
					this.literalCount = value + 257;
					this.state = 1;
				}
				if (this.state == 1)
				{
					value = input.TakeBits(5);
					if (value == -1)
					{
						return false;
					}
					this.lengths.Level = value + 1;
					this.state = 2;
					this.lengths.Input = new byte[this.literalCount + this.lengths.Level];
				}
				if (this.state == 2)
				{
					value = input.TakeBits(4);
					if (value == -1)
					{
						return false;
					}
					this.codeLengthCount = value + 4;
					this.lengths.Output = new byte[19];
					this.outputPosition = 0;
					this.state = 3;
				}
				if (this.state == 3)
				{
					while (this.outputPosition < this.codeLengthCount)
					{
						// Lengths beyond codeLengthCount stay 0 in the new array, which marks
						// those symbols as unused.
						value = input.ReadBits(3);
						if (value == -1)
						{
							return false;
						}
						this.lengths.Output[DynamicBlockReader.codeLengthOrder[this.outputPosition]] = (byte)value;
						this.outputPosition++;
					}
					this.codeLengthTree = new HuffmanTree4(this.lengths.Output);
					this.outputPosition = 0;
					this.state = 4;
					this.phase = 6;
				}
				if (this.state == 4)
				{
					bool decoded = this.DecodeSymbols(input, this.lengths.Input, this.codeLengthTree);
					if (!decoded)
					{
						return false;
					}
					this.literalLengths = new byte[this.literalCount];
					this.distanceLengths = new byte[this.lengths.Level];
					// The first literalCount entries become the literal/length lengths and the
					// rest the distance lengths; count fields of 29 and 29 give 286 and 30.
					ArrayCopier.F(this.lengths.Input, 0, this.literalLengths, 0, this.literalLengths.Length);
					ArrayCopier.F(this.lengths.Input, this.literalLengths.Length, this.distanceLengths, 0, this.distanceLengths.Length);
				}
			}
			catch (Exception ex)
			{
				// Any other exception is rethrown as OpmlException code 101.
				if (ex is OpmlException)
				{
					throw (OpmlException)ex;
				}
				throw new OpmlException(101, "Error in file header");
			}
			return true;
		}

		public HuffmanTree4 GetLiteralTree()
		{
			return new HuffmanTree4(this.literalLengths);
		}

		public HuffmanTree4 GetDistanceTree()
		{
			return new HuffmanTree4(this.distanceLengths);
		}
	}
}
