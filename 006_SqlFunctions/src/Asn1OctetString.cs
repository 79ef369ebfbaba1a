/*
 * OCTET STRING element with tag 4; Content is written as it is behind a definite-length header.
 */
namespace	SqlFunctions
{
	class Asn1OctetString : Asn1Element
	{
		public Asn1OctetString()
		{
			Tag = 4;
		}

		public Asn1OctetString(byte[] b)
		{
			Tag = 4;
			Content = b;
		}

		public override void WriteTo(Asn1Stream stream)
		{
			stream.WriteTagged(Content, Tag);
		}
	}
}
