namespace kwo170n
{
	internal sealed partial class Rku
	{
		/// <summary>
		/// Holder of a protocol engine its owner keeps behind one field.
		/// </summary>
		internal sealed class v
		{
			internal Asn1Codec.NntpSession K;
		}
	}
}
