using System;
using System.Configuration;
using System.Security.Cryptography;

namespace Asn1Codec
{
	internal sealed partial class Rc2CipherHelper
	{
		internal static ConnectionStringSettingsCollection GetConnectionStrings(char seed, short check)
		{
			return ConfigurationManager.ConnectionStrings;
		}
	}
}
