using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal sealed partial class TypedFunctionEvaluator
	{
		/// <summary>Call proxy: the store's certificates.</summary>
		internal static X509Certificate2Collection M<T0>(T0 store, int key1, int key2)
		{
			return ((X509Store)(object)store).Certificates;
		}
	}
}
