using System.Text;

namespace Asn1Codec
{
	internal static partial class KeyStoreWrapper
	{
		internal static Encoding GetEncoding<T0>(T0 name, int key1, int key2)
		{
			return Encoding.GetEncoding((string)(object)name);
		}
	}
}
