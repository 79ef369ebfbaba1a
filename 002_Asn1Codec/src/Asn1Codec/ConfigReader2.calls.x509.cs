using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
	internal static partial class ConfigReader2
	{
		/// <summary>Call proxy: the key as XML text, with or without its private part.</summary>
		internal static string O<T0>(T0 key, bool includePrivate, int key1, int key2)
		{
			return ((AsymmetricAlgorithm)(object)key).ToXmlString(includePrivate);
		}
	}
}
