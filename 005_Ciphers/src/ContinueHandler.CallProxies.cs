using MelmeTro;
using System;

namespace Ciphers
{
	internal sealed partial class ContinueHandler
	{
		internal static int GetMillisecond(ref DateTime date, int seed1, int seed2)
		{
			return date.Millisecond;
		}
			internal static bool I<T0>(T0 thread, int key1, int key2)
		{
			return ((System.Threading.Thread)(object)thread).IsAlive;
		}
}
}
