/*
 * UTF8String element with tag 12; Content is written unchanged as raw bytes.
 */
namespace	SqlFunctions
{
	sealed class Asn1Utf8String : Asn1Element
	{
		public Asn1Utf8String()
		{
			Tag = 12;
		}

		public override	void WriteTo(Asn1Stream stream)
		{
			stream.WriteTagged(Content, Tag);
		}
	}
}
