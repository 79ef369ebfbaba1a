using System.Text;

namespace kwo170n
{
	internal abstract partial class DesEvents
	{
		internal static string S<T0>(T0 encoding, byte[] data, int offset, int count, int key, int check) where T0 : Encoding
		{
			return encoding.GetString(data, offset, count);
		}
	}
}
