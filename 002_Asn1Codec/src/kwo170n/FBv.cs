using System.Collections;

namespace kwo170n
{
	internal sealed partial class FBv
	{
		/// <summary>
		/// Holder of a cache's entries (v) and its size limit (R).
		/// </summary>
		internal sealed class d
		{
			internal int R;
			internal Hashtable v;
		}
	}
}
