using System;

namespace Ciphers
{
	internal sealed partial class FrameDecoder
	{
		internal static string DecodeText<T0>(T0 encoding, byte[] bytes, int index, int count, short check1, short check2) where T0 : System.Text.Encoding
		{
			// Decodes only when the two check values XOR to 68; otherwise returns null.
			if ((check1 ^ check2) - 68 != 0)
			{
				return null;
			}
			return encoding.GetString(bytes, index, count);
		}
		internal static int GetMonth(ref DateTime date, short check1, char check2)
		{
			// When the check values do not XOR to 116, returns 4 instead of the month.
			if ((check2 ^ check1) - 116 != 0)
			{
				return 4;
			}
			return date.Month;
		}
		internal static DateTime GetLastWriteTime<T0>(T0 info, short check1, char check2) where T0 : System.IO.FileSystemInfo
		{
			if ((check2 ^ check1) - 116 != 0)
			{
				return default(DateTime);
			}
			return info.LastWriteTime;
		}
	}
}
