/*
 * Bit string element with tag 3; encoding checks Content's leading unused-bits byte through
 * WriteBitString.
 */
namespace	SqlFunctions
{
	
	sealed class Asn1BitString : Asn1Element
	{
		
		
		public Asn1BitString()
		{
			Tag = 3;
		}

		public Asn1BitString(byte[] b)
		{
			Tag = 3;
			Content = b;
		}

		public override void WriteTo(Asn1Stream stream)
		{
			stream.WriteBitString(Content, Tag);
		}
	}
}
