/*
 * UTCTime element: Text is written as bytes and, on decode, read back from Content. Tag checking
 * is off, and the decoded tag replaces Tag.
 */
namespace	SqlFunctions
{
	/// <summary>
	/// Implements an ASN UTCTime.
	/// </summary>
	
	sealed class Asn1UtcTime : Asn1Element
	{
		internal string Text = "";

		
		
		public Asn1UtcTime()
		{
			Tag = 23;
			SetCheckTag(false);
		}

		
		public override void WriteTo(Asn1Stream stream)
		{
			stream.WriteTagged(ByteUtils.wy(Text), Tag);
		}

		
		protected internal override void ParseContent()
		{
			Text = ByteUtils.R(Content);
			Tag = DecodedTag;
		}


	}
}
