using System;
using System.IO;

namespace Asn1Codec
{
	/// <summary>
	/// Decodes quoted-printable content chunk by chunk (MimePartWriter's "quoted-printable" parts):
	/// "=XY" gives the byte XY, "=" at a line end is a soft break and gives nothing, other bytes
	/// pass unchanged. An escape cut by the end of a chunk waits for the next one.
	/// </summary>
	internal sealed class QuotedPrintableStreamDecoder
	{
		private byte[] pending = new byte[0];

		internal byte[] a(byte[] data, int offset, int length)
		{
			byte[] input = new byte[pending.Length + length];
			Buffer.BlockCopy(pending, 0, input, 0, pending.Length);
			Buffer.BlockCopy(data, offset, input, pending.Length, length);
			pending = new byte[0];
			MemoryStream output = new MemoryStream(input.Length);
			int i = 0;
			while (i < input.Length)
			{
				byte b = input[i];
				if (b != '=')
				{
					output.WriteByte(b);
					i++;
					continue;
				}
				int left = input.Length - i;
				if (left < 3)
				{
					// "=", "=\r" or "=X" at the chunk's end: wait for the rest.
					if (left == 1 || input[i + 1] == '\r' || Hex(input[i + 1]) >= 0)
					{
						pending = new byte[left];
						Buffer.BlockCopy(input, i, pending, 0, left);
						break;
					}
				}
				if (input[i + 1] == '\n')
				{
					i += 2;
				}
				else if (input[i + 1] == '\r' && input[i + 2] == '\n')
				{
					i += 3;
				}
				else if (Hex(input[i + 1]) >= 0 && Hex(input[i + 2]) >= 0)
				{
					output.WriteByte((byte)(Hex(input[i + 1]) * 16 + Hex(input[i + 2])));
					i += 3;
				}
				else
				{
					output.WriteByte(b);
					i++;
				}
			}
			return output.ToArray();
		}

		private static int Hex(byte c)
		{
			if (c >= '0' && c <= '9') return c - '0';
			if (c >= 'A' && c <= 'F') return c - 'A' + 10;
			if (c >= 'a' && c <= 'f') return c - 'a' + 10;
			return -1;
		}
	}
}
