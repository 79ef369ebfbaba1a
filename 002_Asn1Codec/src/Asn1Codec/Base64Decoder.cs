/*
 * Turns Base64-style text bytes into binary, four symbols at a time. A static table maps each byte
 * value below 128 to a 6-bit value, to -1 for bytes that are skipped, or to 99 for a padding
 * marker. Decode collects accepted values into quad and, once four are held, appends one to three
 * bytes to a ByteBuilder. Decode never resets quad and count on entry, so a partial group left at
 * the end of one call is completed by the next call on the same instance, and a caller can feed a
 * stream in chunks.
 */
namespace Asn1Codec
{
	internal sealed class Base64Decoder
	{
		/// <summary>
		/// Table values of the group being built; count says how many slots are filled, and it is 0
		/// to 3 between calls.
		/// </summary>
		protected internal sbyte[] quad;
		protected internal int count;
		private static sbyte[] DecodeTable;
		private static int DecodeTableLength;

static Base64Decoder()
		{
			// Indexed directly by input byte value. With only 128 entries, the length check in
			// Decode rejects any byte from 128 up before it is used as an index.
			DecodeTable = new sbyte[128];
			int i = 0;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = 62;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = 63;
			DecodeTable[i++] = 52;
			DecodeTable[i++] = 53;
			DecodeTable[i++] = 54;
			DecodeTable[i++] = 55;
			DecodeTable[i++] = 56;
			DecodeTable[i++] = 57;
			DecodeTable[i++] = 58;
			DecodeTable[i++] = 59;
			DecodeTable[i++] = 60;
			DecodeTable[i++] = 61;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = 99;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = 0;
			DecodeTable[i++] = 1;
			DecodeTable[i++] = 2;
			DecodeTable[i++] = 3;
			DecodeTable[i++] = 4;
			DecodeTable[i++] = 5;
			DecodeTable[i++] = 6;
			DecodeTable[i++] = 7;
			DecodeTable[i++] = 8;
			DecodeTable[i++] = 9;
			DecodeTable[i++] = 10;
			DecodeTable[i++] = 11;
			DecodeTable[i++] = 12;
			DecodeTable[i++] = 13;
			DecodeTable[i++] = 14;
			DecodeTable[i++] = 15;
			DecodeTable[i++] = 16;
			DecodeTable[i++] = 17;
			DecodeTable[i++] = 18;
			DecodeTable[i++] = 19;
			DecodeTable[i++] = 20;
			DecodeTable[i++] = 21;
			DecodeTable[i++] = 22;
			DecodeTable[i++] = 23;
			DecodeTable[i++] = 24;
			DecodeTable[i++] = 25;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = -1;
			DecodeTable[i++] = 26;
			DecodeTable[i++] = 27;
			DecodeTable[i++] = 28;
			DecodeTable[i++] = 29;
			DecodeTable[i++] = 30;
			DecodeTable[i++] = 31;
			DecodeTable[i++] = 32;
			DecodeTable[i++] = 33;
			DecodeTable[i++] = 34;
			DecodeTable[i++] = 35;
			DecodeTable[i++] = 36;
			DecodeTable[i++] = 37;
			DecodeTable[i++] = 38;
			DecodeTable[i++] = 39;
			DecodeTable[i++] = 40;
			DecodeTable[i++] = 41;
			DecodeTable[i++] = 42;
			DecodeTable[i++] = 43;
			DecodeTable[i++] = 44;
			DecodeTable[i++] = 45;
			DecodeTable[i++] = 46;
			DecodeTable[i++] = 47;
			DecodeTable[i++] = 48;
			DecodeTable[i++] = 49;
			DecodeTable[i++] = 50;
			DecodeTable[i++] = 51;
			DecodeTableLength = DecodeTable.Length;
		}
		public Base64Decoder()
		{
			quad = new sbyte[4];
			count = 0;
        }

		public byte[] Decode(byte[] input, int ioff, int ilen)
		{
			int ilength = ioff + ilen;
			ByteBuilder buffer = new ByteBuilder();
			for (int i = ioff; i < ilength;)
			{
				// Bytes mapped to -1 or out of range are dropped without advancing count, so
				// separators inside the text don't shift the grouping.
				if (input[i] < DecodeTableLength && DecodeTable[input[i]] >= 0)
				{
					quad[count++] = DecodeTable[input[i]];
				}
				i++;
				if (count >= 4)
				{
					// A full group yields 3 bytes. If the fourth value is the 99 marker it yields
					// 2, and if the third and fourth both are, it yields 1. A 99 in quad[2] with a
					// real value in quad[3] still takes the 3-byte path.
					int olen = (quad[3] == 99)?((quad[2] == 99)?1:2):3;
					switch (olen)
					{
						case 1:
							// Each output byte joins the high bits of one value with the low bits
							// of the previous one. For values 19, 22, 5, 46: 19<<2 | 22>>4 = 76|1
							// = 77; (22<<4)&0xFF | 5>>2 = 96|1 = 97; (5<<6)&0xFF | 46 = 64|46 =
							// 110.
							buffer.AppendByte((byte)(quad[0] << 2 & 0xFF | quad[1] >> 4 & 0xFF));
							break;
						case 2:
							buffer.AppendByte((byte)(quad[0] << 2 & 0xFF | quad[1] >> 4 & 0xFF));
							buffer.AppendByte((byte)(quad[1] << 4 & 0xFF | quad[2] >> 2 & 0xFF));
							break;
						case 3:
							buffer.AppendByte((byte)(quad[0] << 2 & 0xFF | quad[1] >> 4 & 0xFF));
							buffer.AppendByte((byte)(quad[1] << 4 & 0xFF | quad[2] >> 2 & 0xFF));
							buffer.AppendByte((byte)(quad[2] << 6 & 0xFF | (byte) quad[3] & 0xFF));
							break;
						default:
							break;
					}
					// Starts the next group. Without this reset the next accepted byte would write
					// past the four-slot array.
					count = 0;
				}
			}
			// Holds only bytes from completed groups. Up to three trailing values stay in quad for
			// the next call.
			return buffer.ToArray();
		}
	}
}
