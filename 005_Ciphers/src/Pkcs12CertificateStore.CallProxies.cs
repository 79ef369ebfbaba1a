using System.Collections;
using System.Security.Cryptography;
using System;

namespace Ciphers
{
	internal sealed partial class Pkcs12CertificateStore
	{
		internal static object ReadArrayListItem<T0>(T0 list, int index, char key1, char key2) where T0 : ArrayList
		{
			return ((ArrayList)list)[index];
		}
	}
}
