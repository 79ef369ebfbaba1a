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
	}
}
