
namespace Ciphers
{
	internal sealed partial class FirstElement
	{
        internal static char[] ConvertToChars<T0>(T0 text, short dummy1, char dummy2) where T0 : class {
            return ((string)(object)text).ToCharArray();
        }
	}
}
