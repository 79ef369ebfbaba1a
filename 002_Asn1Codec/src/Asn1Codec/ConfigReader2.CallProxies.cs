using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
    internal static partial class ConfigReader2
    {
        internal static object GetConnectionString<T0, T1>(T1 settings, T0 name, int key1, int key2) where T0 : class {
            return ((System.Configuration.ConnectionStringSettingsCollection)(object)settings)[(string)(object)name];
        }

		/// <summary>Call proxy: the key as XML text, with or without its private part.</summary>
		internal static string O<T0>(T0 key, bool includePrivate, int key1, int key2)
		{
			return ((AsymmetricAlgorithm)(object)key).ToXmlString(includePrivate);
		}
    }
}
