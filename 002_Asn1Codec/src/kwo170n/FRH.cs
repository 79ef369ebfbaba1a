using System.Collections;

namespace kwo170n
{
	internal sealed partial class FRH
	{
		/// <summary>
		/// Holder of a crypto provider's asymmetric-algorithm list (F) and random-generator list (D).
		/// </summary>
		internal sealed class ProviderAlgorithmLists
		{
			internal ArrayList F;
			internal ArrayList D;
		}
	}
}
