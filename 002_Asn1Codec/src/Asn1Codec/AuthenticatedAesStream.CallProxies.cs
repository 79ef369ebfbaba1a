using System;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;

namespace Asn1Codec
{
	internal sealed partial class AuthenticatedAesStream
	{
		internal static bool CheckSuffix<T0, T1>(T1 bufferString, 
			T0 key, int suff, int offset) 
			where T0 : class 
			where T1 : class
		{ 
			return ((string)(object)bufferString).EndsWith(
					(string)(object)key);
		}
	}
}
