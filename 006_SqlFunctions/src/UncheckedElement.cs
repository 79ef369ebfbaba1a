/*
 * Element of any tag: tag checking is off, and the decoded tag is adopted.
 */
namespace	SqlFunctions
{
	
	sealed class UncheckedElement : Asn1Element
	{
		public UncheckedElement()
		{ 
			CheckTag = false;
		}

		
		
		protected internal override void ParseContent()
		{
			this.AdoptDecodedTag();
		}
	}
}
