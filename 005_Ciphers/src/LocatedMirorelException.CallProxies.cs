using System;
using System.Reflection;
using nsoftware.Sys.Internal.Public;
using MelmeTro;

namespace Ciphers
{
	internal partial class LocatedMirorelException
	{
		internal static CRYPT_BLOB ExtractBlob<T0>(T0 blob, short key, short salt)
		{
			return ((CAPIBlob)(object)blob).GetBlob();
		}
	}
}
