using System;

namespace Asn1Codec
{
	/// <summary>
	/// A canonical Huffman code of deflate (RFC 1951 3.2.2), built from the code length of each
	/// symbol and decoded from an Inflater's input.
	/// </summary>
	internal sealed class HuffmanTree4
	{
		private const int MaxBits = 15;
		private static HuffmanTree4 fixedLiteralTree;
		private static HuffmanTree4 fixedDistanceTree;
		/// <summary>count[n]: how many symbols have a code n bits long.</summary>
		private readonly int[] count = new int[MaxBits + 1];
		/// <summary>The symbols with a code, ordered by code length and then by symbol.</summary>
		private readonly int[] symbols;

		internal HuffmanTree4(byte[] codeLengths)
		{
			int[] offsets = new int[MaxBits + 2];
			for (int s = 0; s < codeLengths.Length; s++)
			{
				if (codeLengths[s] > MaxBits)
					throw new MimeCodecException(101, "Bad code length.");
				count[codeLengths[s]]++;
			}
			count[0] = 0;
			// A code set that uses more codes than its lengths allow cannot be decoded.
			int left = 1;
			for (int n = 1; n <= MaxBits; n++)
			{
				left = (left << 1) - count[n];
				if (left < 0)
					throw new MimeCodecException(101, "Bad code lengths.");
			}
			for (int n = 1; n <= MaxBits; n++)
				offsets[n + 1] = offsets[n] + count[n];
			symbols = new int[offsets[MaxBits + 1]];
			for (int s = 0; s < codeLengths.Length; s++)
			{
				if (codeLengths[s] != 0)
					symbols[offsets[codeLengths[s]]++] = s;
			}
		}

		/// <summary>
		/// The next symbol, or -1 when the input does not yet hold its whole code (nothing is
		/// consumed then).
		/// </summary>
		internal int P(BitReader input)
		{
			int available = Math.Min(input.GetAvailableBits(), MaxBits);
			if (available <= 0)
				return -1;
			int bits = input.a(available);
			int code = 0;
			int first = 0;
			int index = 0;
			for (int len = 1; len <= MaxBits; len++)
			{
				if (len > available)
					return -1;
				// Codes are packed most significant bit first into a stream read from the least
				// significant bit.
				code |= (bits >> (len - 1)) & 1;
				int n = count[len];
				if (code - first < n)
				{
					input.x(len);
					return symbols[index + code - first];
				}
				index += n;
				first = (first + n) << 1;
				code <<= 1;
			}
			throw new MimeCodecException(101, "Bad Huffman code.");
		}

		/// <summary>The fixed literal/length code of block type 1.</summary>
		internal static HuffmanTree4 uC()
		{
			if (fixedLiteralTree == null)
			{
				byte[] lengths = new byte[288];
				int i = 0;
				while (i < 144) lengths[i++] = 8;
				while (i < 256) lengths[i++] = 9;
				while (i < 280) lengths[i++] = 7;
				while (i < 288) lengths[i++] = 8;
				fixedLiteralTree = new HuffmanTree4(lengths);
			}
			return fixedLiteralTree;
		}

		/// <summary>The fixed distance code of block type 1.</summary>
		internal static HuffmanTree4 uW()
		{
			if (fixedDistanceTree == null)
			{
				byte[] lengths = new byte[32];
				for (int i = 0; i < 32; i++)
					lengths[i] = 5;
				fixedDistanceTree = new HuffmanTree4(lengths);
			}
			return fixedDistanceTree;
		}
	}
}
