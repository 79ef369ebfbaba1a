/*
 * Each WriteChunk call receives the field whose length the previous SetCount requested, acts on it
 * by state, and sets the next state and length. A count of zero ends the header, because
 * SlidingBuffer2.Transfer only loops while the count is above zero. The fixed part is three
 * ignored bytes, one flag byte and six skipped bytes. Optional fields then follow for flags 0x04
 * (length-prefixed extra data), 0x08 and 0x10 (each read byte by byte up to a zero byte), and 0x02
 * (two bytes).
 */
using System;

namespace Asn1Codec
{
	/// <summary>
	/// Steps through the fields of a gzip header.
	/// </summary>
	internal sealed class HeaderParser2 : SlidingBuffer2
	{
		/// <summary>
		/// StateLength reads the two-byte size of the extra field, and StateLengthHigh receives
		/// that many bytes of data.
		/// </summary>
		internal const int StateStart = 100;
		internal const int StateFlags = 110;
		internal const int StateHeader = 120;
		internal const int StateLength = 130;
		internal const int StateLengthHigh = 131;
		internal const int StateFlagCheck = 140;
		internal const int StateSkip = 150;
		internal const int StateDone = 160;

		/// <summary>
		/// Flags from the header.
		/// </summary>
		internal int flags = 0;

		/// <summary>
		/// Current state of the parser.
		/// </summary>
		internal int state = StateStart;

		/// <summary>
		/// Helper/buffer.
		/// </summary>
		internal ByteBuffer3 window = new ByteBuffer3();

		/// <summary>
		/// Constructor.
		/// </summary>
		public HeaderParser2()
		{
			SetCount(0x03);
			state = StateStart;
		}

		public override void WriteChunk(byte[] c, int d, int e)
		{
			int h, j, k;
			byte p;
			switch (state)
			{
				case StateStart:
					state = StateFlags;
					SetCount(0x01);
					break;
				case StateFlags:
					flags = c[d];
					state = StateHeader;
					SetCount(0x06);
					break;
				case StateHeader:
					// Flags are tested in header order, so 0x04 is handled before 0x08, 0x10 and
					// 0x02; with none set, the header ends here.
					if ((flags & 0x04) != 0)
					{
						state = StateLength;
						SetCount(0x02);
					}
					else if((flags & 0x08) != 0)
					{
						state = StateFlagCheck;
						SetCount(0x01);
					}
					else if((flags & 0x10) != 0)
					{
						state = StateSkip;
						SetCount(0x01);
					}
					else if((flags & 0x02) != 0)
					{
						state = StateDone;
						SetCount(0x02);
					}
					else
					{
						SetCount(0x00);
					}
					break;
				case StateLength:
					h = c[d] & 0xFF;
					j = c[d+1] & 0xFF;
					// The length is little-endian: bytes 0x05, 0x01 give 5 + (1 << 8) = 261 bytes.
					k = h + (j << 8);
					// A zero length skips StateLengthHigh and moves to the next flagged field.
					if (k > 0)
					{
						state = StateLengthHigh;
						SetCount(k);
					}
					else if((flags & 0x08) != 0)
					{
						state = StateFlagCheck;
						SetCount(0x01);
					}
					else if((flags & 0x10) != 0)
					{
						state = StateSkip;
						SetCount(0x01);
					}
					else if((flags & 0x02) != 0)
					{
						state = StateDone;
						SetCount(0x02);
					}
					else
					{
						SetCount(0x00);
					}
					break;
				case StateLengthHigh:
					SetCount(0x00);
					if ((flags & 0x08) != 0)
					{
						state = StateFlagCheck;
						SetCount(0x01);
					}
					else if((flags & 0x10) != 0)
					{
						state = StateSkip;
						SetCount(0x01);
					}
					else if((flags & 0x02) != 0)
					{
						state = StateDone;
						SetCount(0x02);
					}
					else
					{
						SetCount(0x00);
					}
					break;
				case StateFlagCheck:
					p = (byte)(c[d] & 0xFF);
					// Until the zero byte arrives, the count stays 1 and the state is unchanged,
					// so each next byte returns to this case; StateSkip works the same way.
					if (p == 0x00)
					{
						if ((flags & 0x10) != 0)
						{
							state = StateSkip;
							SetCount(0x01);
						}
						else if((flags & 0x02) != 0)
						{
							state = StateDone;
							SetCount(0x02);
						}
						else
						{
							SetCount(0x00);
						}
					}
					break;
				case StateSkip:
					p = (byte)(c[d] & 0xFF);
					if (p == 0x00)
					{
						if ((flags & 0x02) != 0)
						{
							state = StateDone;
							SetCount(0x02);
						}
						else
						{
							SetCount(0x00);
						}
					}
					break;
				case StateDone:
					SetCount(0x00);
					break;
				default:
					break;
			}
		}
	}
}
