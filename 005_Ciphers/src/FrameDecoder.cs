/*
 * Parses a header as a state machine over StreamBuffer: each CipherBuffer step reads from buffer
 * at offset, picks the next state and calls SetCount with the size of the next field. After a
 * 3-byte start and 1 flag byte it takes 6 more bytes, then optional sections chosen by flag bits
 * 4, 8, 16 and 2, in that order. SetCount(0) marks the header as finished.
 */
using System;

namespace Ciphers
{
	internal sealed partial class FrameDecoder : StreamBuffer
	{
		internal const int StateStart = 100;
		internal const int StateReadMode = 110;
		internal const int StateReadFlags = 120;
		internal const int StateReadLength = 130;
		internal const int StateReadLengthEnd = 131;
		internal const int StateReadFlagsEnd = 140;
		internal const int StateFinish = 150;
		internal const int StateDone = 160;

		internal int flags = 0;
		internal int state = StateStart;

		public FrameDecoder()
		{
			SetCount(3);
			state = StateStart;
		}

		public override void CipherBuffer(byte[] buffer, int offset, int count)
		{
			switch (state)
			{
				case StateStart:
					state = StateReadMode;
					SetCount(1);
					break;

				case StateReadMode:
					flags = buffer[offset];
					state = StateReadFlags;
					SetCount(6);
					break;

				case StateReadFlags:
					if ((flags & 4) != 0)
					{
						state = StateReadLength;
						SetCount(2);
					}
					else if ((flags & 8) != 0)
					{
						state = StateReadFlagsEnd;
						SetCount(1);
					}
					else if ((flags & 16) != 0)
					{
						state = StateFinish;
						SetCount(1);
					}
					else if ((flags & 2) != 0)
					{
						state = StateDone;
						SetCount(2);
					}
					else
					{
						SetCount(0);
					}
					break;

				case StateReadLength:
					int low = buffer[offset] & 255;
					int high = buffer[offset + 1] & 255;
					// Little-endian 16-bit length: bytes 0x10 and 0x02 give 16 + 512 = 528 bytes
					// to take next.
					int length = low + (high << 8);

					// A zero length goes straight to the next flagged section.
					if (length > 0)
					{
						state = StateReadLengthEnd;
						SetCount(length);
					}
					else if ((flags & 8) != 0)
					{
						state = StateReadFlagsEnd;
						SetCount(1);
					}
					else if ((flags & 16) != 0)
					{
						state = StateFinish;
						SetCount(1);
					}
					else if ((flags & 2) != 0)
					{
						state = StateDone;
						SetCount(2);
					}
					else
					{
						SetCount(0);
					}
					break;

				case StateReadLengthEnd:
					SetCount(0);

					if ((flags & 8) != 0)
					{
						state = StateReadFlagsEnd;
						SetCount(1);
					}
					else if ((flags & 16) != 0)
					{
						state = StateFinish;
						SetCount(1);
					}
					else if ((flags & 2) != 0)
					{
						state = StateDone;
						SetCount(2);
					}
					else
					{
						SetCount(0);
					}
					break;

				case StateReadFlagsEnd:
					int marker = buffer[offset] & 255;

					// A non-zero byte leaves both the state and the count of 1 unchanged, so bytes
					// are taken one at a time until a zero ends the field.
					if (marker == 0)
					{
						if ((flags & 16) != 0)
						{
							state = StateFinish;
							SetCount(1);
						}
						else if ((flags & 2) != 0)
						{
							state = StateDone;
							SetCount(2);
						}
						else
						{
							SetCount(0);
						}
					}
					break;

				case StateFinish:
					int trailer = buffer[offset] & 255;

					if (trailer == 0)
					{
						if ((flags & 2) != 0)
						{
							state = StateDone;
							SetCount(2);
						}
						else
						{
							SetCount(0);
						}
					}
					break;

				// The 2 bytes for flag 2 are taken without checking, and the header ends.
				case StateDone:
					SetCount(0);
					break;
			}
		}



	}
}
