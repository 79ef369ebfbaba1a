using System;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
	public partial class JoseCryptoContext
	{
		/// <summary>
		/// Returns null unless check XOR key equals 102. Only after that test passes does it look
		/// up the MAC address, and both arguments must really be strings for the casts to succeed.
		/// </summary>
		internal static string ResolveMacAddress<T0, T1>(T0 adapter, T1 address, short key, char check) where T0 : class where T1 : class
		{
			if (((check ^ key) - 102) != 0)
			{
				return null;
			}
			IEquatable<string> result = SystemIPHlpAPI.GetMacAddress((string)(object)adapter, (string)(object)address);
			return result as string;
		}
	}
}
