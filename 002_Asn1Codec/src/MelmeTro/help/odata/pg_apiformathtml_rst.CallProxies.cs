using System;

namespace MelmeTro.help.odata
{
	internal sealed partial class pg_apiformathtml_rst
	{
		/// <summary>
		/// Returns the smaller of first and second. For example, 7 and 3 give 3. The third and fourth
		/// parameters do not affect the result.
		/// </summary>
		internal static int MinimumOf(int first, int second, int unused, char marker) {
		  return Math.Min(first, second);
		}
	}
}
