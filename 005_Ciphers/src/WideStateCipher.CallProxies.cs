using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
	internal sealed partial class WideStateCipher
	{
		internal static byte[] HashBytes<THash>(THash algorithm, byte[] data, char key, int check) where THash: HashAlgorithm {
			return algorithm.ComputeHash(data);
		}
	}
}
