namespace Asn1Codec
{
	internal partial class XmlParser
	{
		/// <summary>The XPath of the current node (the name the schema readers call it by).</summary>
		public string GetCurrentName()
		{
			return GetXPathValue();
		}

		/// <summary>Makes the node at the XPath the current one; false if there is none.</summary>
		public bool SelectAndSetNode(string xpath)
		{
			return SelectNode(xpath);
		}
	}
}
