namespace Asn1Codec
{
	internal partial class XmlParser
	{
		/// <summary>The text of the current node (the name the OData schema readers call it by).</summary>
		public string GetNodeNamespace()
		{
			return GetNodeContent();
		}

		/// <summary>The number of attributes of the current element (the name EdmProperty calls it by).</summary>
		public int Sign()
		{
			return GetAttributeCount();
		}
	}
}
