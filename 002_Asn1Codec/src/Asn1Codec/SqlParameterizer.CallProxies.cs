using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal sealed partial class SqlParameterizer
	{
		/// <summary>Call proxy: moves the certificate enumerator on.</summary>
		internal static bool C<T0>(T0 enumerator, char key1, int key2)
		{
			return ((X509Certificate2Enumerator)(object)enumerator).MoveNext();
		}
	}
}
