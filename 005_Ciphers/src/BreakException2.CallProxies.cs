using System;
using System.Reflection;
using nsoftware.Sys.Internal.Public;
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class BreakException2
	{
		internal static string JoinParts(object[] parts, short key, char salt)
		{
			return string.Concat(parts);
		}
			internal static MethodInfo FindMethod<T0, T1>(T0 type, T1 name, Type[] types, int key, int salt) where T0 : Type where T1 : class
		{
			return type.GetMethod((string)(object)name, types);
		}
}
}
