/*
 * Abstract base for codecs that write a long into a byte range and read it back; ResolveType finds
 * a named type in an assembly.
 */
using System;
using System.Reflection;

namespace Asn1Codec
{
	internal abstract class StreamCodec
	{
		public abstract void WriteBlock(long value, byte[] buffer, int offset, int count);

		public abstract long ReadValue(byte[] buffer, int offset, int count);

		internal static Type ResolveType<T0, T1>(T0 assembly, T1 typeName, char keyChar, int keyValue) where T0 : Assembly where T1 : class
		{
			return ((Assembly)assembly).GetType((string)(object)typeName);
		}
	}
}
