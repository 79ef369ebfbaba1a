using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal sealed partial class HtmlFeedFormatter
	{
		/// <summary>Call proxy: the enumerator's current certificate.</summary>
		internal static X509Certificate2 y<T0>(T0 enumerator, int key1, char key2)
		{
			return ((X509Certificate2Enumerator)(object)enumerator).Current;
		}
	}
}
