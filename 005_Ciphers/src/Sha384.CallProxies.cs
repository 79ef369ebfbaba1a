using System;
using System.Security.Cryptography;
using nsoftware.Sys.Internal.Public;

namespace Ciphers
{
	internal sealed partial class Sha384
	{
		internal static string GetStackTrace<T0>(T0 exception, char key1, char key2) where T0 : Exception {
			return exception.StackTrace;
		}
	}
}
