using System;

namespace Ciphers {
    partial class ZipArchiveFile {
		internal static uint ParseUInt32<T0>(T0 text, short i, short k) where T0 : class
		{
			return uint.Parse(text as System.String);
		}
    }
}
