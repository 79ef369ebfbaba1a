namespace Asn1Codec
{
	internal sealed partial class Rc4GeneratorHolders
	{
		/// <summary>
		/// Rc4Generator's state: F is the 256-entry permutation, q holds the two indexes i and j.
		/// </summary>
		internal sealed class RcState
		{
			internal int[] F;
			internal int[] q;
		}
	}
}
