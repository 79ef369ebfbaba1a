using System.IO;
using System;

namespace Ciphers
{
	internal sealed partial class DateTimeProvider
	{
		// the current time in UTC
		internal static DateTime I(int key1, int key2)
		{
			return DateTime.UtcNow;
		}
	}
}
