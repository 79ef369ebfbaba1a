/*
 * INTEGER element whose raw two's-complement bytes stay unparsed in Content.
 */
namespace	SqlFunctions
{
	class Asn1IntegerBytes : Asn1Element
	{
		
		
		public Asn1IntegerBytes()
		{
			Tag = 2;
		}

		public override void WriteTo(Asn1Stream stream)
		{
			stream.WriteTagged(Content, Tag);
		}
	}
}
