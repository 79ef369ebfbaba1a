using System.Collections;

namespace kwo170n
{
	internal sealed partial class Edd
	{
		/// <summary>
		/// Holder of the FIPS crypto provider's hash list (G) and random-generator list (f).
		/// </summary>
		internal sealed class h
		{
			internal ArrayList G;
			internal ArrayList f;
		}
	}
}
