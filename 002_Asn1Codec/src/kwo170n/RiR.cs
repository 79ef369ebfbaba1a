namespace kwo170n
{
	internal sealed partial class RiR
	{
		/// <summary>
		/// Holder of two big integers an RSA key spec keeps behind one field (modulus and exponent).
		/// </summary>
		internal sealed class BigNumberPair
		{
			internal Asn1Codec.BigNumber i;
			internal Asn1Codec.BigNumber w;
		}
	}
}
