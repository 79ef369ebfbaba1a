using System;

namespace MelmeTro.Formatters
{
	public partial class odataFilterHasColumn
	{
		/// <summary>
		/// The input is passed by ref but never modified; the sum is returned as a new value, and
		/// seed and salt are unused.
		/// </summary>
		internal static DateTime AddTimeSpanOrDefault
		(ref DateTime value, TimeSpan span, int seed, int salt) {
		    return value.Add(span);
		}
	}
}
