namespace Ciphers
{
	internal sealed partial class Encoder
	{
		internal static string ExtractSubstring<T0>(T0 text, int start, int length, short check1, char check2) where T0 : class
		{
			if ((check1 ^ check2) - 68 != 0)
			{
				return null;
			}
			return ((string)(object)text).Substring(start, length);
		}
	}
}
