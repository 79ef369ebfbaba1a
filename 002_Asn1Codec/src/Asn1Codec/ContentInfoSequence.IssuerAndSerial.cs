namespace Asn1Codec
{
	internal sealed partial class ContentInfoSequence
	{
		/// <summary>The two numbers an RSA key spec or key of the key factory holds (modulus and exponent).</summary>
		internal struct IssuerAndSerial
		{
			internal BigNumber O;
			internal BigNumber k;
		}
	}
}
