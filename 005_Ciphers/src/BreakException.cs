/*
 * Exception for a mirorel:break used outside a loop or call, located at the offending node; also
 * holds a helper that returns a date's short date string.
 */
using MelmeTro;
using System;

namespace Ciphers
{
	internal sealed class BreakException : LocatedMirorelException
	{
		public BreakException(FeedNode element)
		  : base("mirorel:break", "mirorel:break can only be used within a loop or call.", element)
		{

		}

		internal static string FormatShortDate(ref DateTime date, short seed1, char seed2)
		{
			return date.ToShortDateString();
		}
	}
}
