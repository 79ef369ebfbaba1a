using System.Text;

namespace kwo170n
{
	internal static class EncodingWebNameProxy
	{
		internal static string h<T0>(T0 encoding, int key, int check) where T0 : Encoding
		{
			return encoding.WebName;
		}
	}
}
