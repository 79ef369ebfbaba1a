namespace kwo170n
{
	internal sealed partial class nCu
	{
		/// <summary>
		/// Holder of one big integer a key spec keeps behind one field.
		/// </summary>
		internal sealed class acx
		{
			internal Asn1Codec.BigNumber n;
		}
	}
}
