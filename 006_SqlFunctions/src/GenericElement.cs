/*
 * Plain element that keeps every Asn1Element default, starting with tag 5.
 */
namespace	SqlFunctions
{
	
	class GenericElement : Asn1Element
	{
		public GenericElement()
		{
		}
	}
}
