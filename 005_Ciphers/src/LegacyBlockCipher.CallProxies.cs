using CryptoBridge = Asn1Codec.CryptoHelper3;
using System.Collections;
using System.Data.Common;
using System.Security.Cryptography;
using System;

namespace Ciphers
{
	internal partial class LegacyBlockCipher
	{
		internal static bool ParseBooleanArg<T0>(T0 b, int e, char g) where T0:class
		{
			// The casts through object throw InvalidCastException unless the argument really is a
			// string.
			return MelmeTro.MIRORELUtils.GetAsBool((string)(object)b);
		}
	}
}
