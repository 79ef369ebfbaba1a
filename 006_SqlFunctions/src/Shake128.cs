/*
 * Shake128 and Shake256 choose the rate (168 or 136 bytes), the default output length and the
 * security level; ShakeBase does the padding and the squeezing.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	// following classes are for different implementation strength

	
	internal sealed class Shake128:ShakeBase
	{
		public Shake128()
		{
			HashSizeValue = 256;
			BlockSize = 168;
			SecurityBits = 128;
		}
	}
	
	internal sealed class Shake256:ShakeBase
	{
		public Shake256()
		{
			HashSizeValue = 512;
			BlockSize = 136;
			SecurityBits = 256;
		}
	}
}
