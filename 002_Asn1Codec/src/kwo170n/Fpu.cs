using System;

namespace kwo170n
{
	internal static class Fpu
	{
		internal static long t<T0, T1>(T0 text, T1 provider, char key, int check) where T1 : IFormatProvider
		{
			return long.Parse((string) (object) text, provider);
		}
	}
}
