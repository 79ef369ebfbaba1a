using System.IO;
using System.Security.Cryptography;
using System;

namespace Ciphers
{
	internal sealed partial class ZipEntryMetadata
	{
		internal static byte[] FinalizeTransform<T0>(T0 transform, byte[] input, int offset, int count, short key1, int key2) where T0 : HashAlgorithm
		{
			return transform.TransformFinalBlock(input, offset, count);
		}
		internal static bool EvaluateStringCondition<T0, T1>(T0 text, T1 prefix, int key1, int key2) where T0 : class where T1 : class
		{
			return ((string)(object)text).StartsWith((string)(object)prefix);
		}
	}
}
