using System.Security.Cryptography;

namespace Asn1Codec
{
	internal static partial class XmlNavigator
	{
		/// <summary>Call proxy: the hash of the data.</summary>
		internal static object V<T0>(T0 algorithm, byte[] data, char key1, char key2) where T0 : HashAlgorithm
		{
			return algorithm.ComputeHash(data);
		}
	}
}
