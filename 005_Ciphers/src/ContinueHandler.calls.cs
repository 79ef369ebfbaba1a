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
	}
}
