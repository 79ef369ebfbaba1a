/*
 * IA5String element with tag 22, handled exactly like an octet string.
 */
namespace	SqlFunctions
{
	sealed class Asn1Ia5String : Asn1OctetString
	{
		public Asn1Ia5String() : base()
		{
			Tag = 22;
		}
	}
}
