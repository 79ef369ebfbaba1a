using System.Security.Cryptography;

namespace Ciphers
{
	internal sealed partial class EntrySource
	{
	internal static object F<T0>(T0 hash, int key1, int key2) where T0 : System.Security.Cryptography.HashAlgorithm
	{
		return hash.Hash;
	}
	}
}
