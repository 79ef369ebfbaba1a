using System;
using System.Reflection;

namespace Asn1Codec
{
	internal sealed partial class EncryptionWriter
	{
		/// <summary>Call proxy: a type's assembly.</summary>
		internal static Assembly ResolveAssembly<T0>(T0 type, int key1, int key2) where T0 : Type
		{
			return type.Assembly;
		}
	}
}
