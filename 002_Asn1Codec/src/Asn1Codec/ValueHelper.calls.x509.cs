using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal sealed partial class ValueHelper
	{
		/// <summary>Call proxy: the extension enumerator's current extension.</summary>
		internal static X509Extension A<T0>(T0 enumerator, int key1, char key2)
		{
			return ((X509ExtensionEnumerator)(object)enumerator).Current;
		}
	}
}
