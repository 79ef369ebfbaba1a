using System.Globalization;
using System.Security.Cryptography;
using System.Security;
using System;

namespace Ciphers
{
	internal sealed partial class RsaKeyParser
	{
        internal static Type GetRuntimeType<T0>(T0 value_, char selector_, short seed_) {
            return value_.GetType();
        }
	}
}
