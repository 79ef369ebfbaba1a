/*
 * INTEGER element holding a 32-bit Value. Encoding writes Value as minimal two's complement, and
 * decoding sign-extends up to four content bytes.
 */
namespace	SqlFunctions
{
	/// <summary>
	/// Implements an ASN1 integer.
	/// </summary>
	
	class Asn1Integer : Asn1Element
	{
		internal int Value;

		
		
		public Asn1Integer()
		{
			Tag = 2;
		}

		public override	void WriteTo(Asn1Stream stream)
		{
			stream.WriteInteger(Value, Tag);
		}

		protected internal override void ParseContent()
		{
			int index;
			bool cmpVal = this.ContentLength <= 4;
			if (!cmpVal)
			{
				throw new AuthException(446, "Error decoding.");
			}
			// Starts at -1 when the first byte's top bit is set, so FF FE decodes to -2.
			Value = ((Content[0] & 128) != 0) ? -1 : 0;
			for (index = 0; index < this.ContentLength; index++)
			{
				Value = (Value << 8) | (Content[index] & 255);
			}
		}


	}
}
