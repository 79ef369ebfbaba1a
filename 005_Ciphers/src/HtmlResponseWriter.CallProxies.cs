using System;
using System.Collections;
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class HtmlResponseWriter
	{
        internal static DateTime OffsetTime(ref DateTime time, double milliseconds, char dummy1, char dummy2)
        {
            return time.AddMilliseconds(milliseconds);
        }
	}
}
