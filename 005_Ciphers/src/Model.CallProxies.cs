using System.IO;
using System;

namespace Ciphers
{
	internal partial class Model
	{
		internal static System.Security.Cryptography.RSAParameters i<T0>(T0 rsa, bool includePrivateParameters, int key1, int key2) where T0 : System.Security.Cryptography.RSA
		{
			return rsa.ExportParameters(includePrivateParameters);
		}
	}
}
