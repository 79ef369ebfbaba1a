using System;

namespace Ciphers
{
	internal sealed partial class PpmdEncoderStream
	{
        internal static System.Type ResolveType<T0>(T0 typeName, int key1, int key2) where T0 : class
        {
            return System.Type.GetType((string)(object)typeName);
        }
	}
}
