using System.Security.Cryptography;
using System;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
	internal sealed partial class CounterCipherWithTime
	{
		internal static DateTime OffsetTime(ref DateTime value, double amount, char key, int check) {
			// Check XOR key minus 114 picks the unit: 0 adds hours, 1 adds minutes, anything else
			// yields default(DateTime).
			switch ((check ^ key) - 114) {
			case 0:
				return value.AddHours(amount);
			case 1:
				return value.AddMinutes(amount);
			default:
				return default(DateTime);
			}
		}
	}
}
