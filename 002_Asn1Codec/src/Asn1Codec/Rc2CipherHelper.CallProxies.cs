using System;
using System.Configuration;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class Rc2CipherHelper
	{
		internal static void SetKey<T0>(T0 algorithm, byte[] key, char seed, short check) where T0 : SymmetricAlgorithm
		{
			algorithm.Key = key;
		}

		internal static ConnectionStringSettingsCollection GetConnectionStrings(char seed, short check)
		{
			return ConfigurationManager.ConnectionStrings;
		}
	}
}
