/*
 * Builds an EC key from a curve OID plus a caller-supplied public point and private value, then
 * validates it like the parsed key forms.
 */
using System;

namespace Asn1Codec 
{

	internal sealed partial class EcKeyFromParts : EcKeyBase 
	{
		public EcKeyFromParts(String curveName, AffinePoint publicPoint, BigNumber privateValue, String provider) 
		{
			this.DomainParameters = EcKeyBase.GetDomainParameters(curveName);
			PublicPoint = publicPoint;
			PrivateValue = privateValue;
			ValidateKey(provider);
		}
	}
}
