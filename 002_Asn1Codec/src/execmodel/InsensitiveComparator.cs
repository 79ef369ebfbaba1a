/*
 * Orders strings ignoring case, using string.Compare with ignoreCase set to true.
 */
using System.Collections.Generic;

namespace execmodel
{
	public partial class InsensitiveComparator : IComparer<string>
	{
		#region Implementation of IComparer<string>

		public int Compare(string s1, string s2)
		{
			return string.Compare(s1, s2, true);
		}

		#endregion
	}
}
