namespace Asn1Codec
{
	internal partial class XmlParser
	{
		/// <summary>Whether a node stands at the XPath (the name the XML security and calendar readers call it by).</summary>
		public bool HasXPathMatch(string xpath)
		{
			return IsValidXPath(xpath);
		}

		/// <summary>Builds the node tree while parsing (the name the XML security and feed readers call it by).</summary>
		public void SetBuildDom(bool value)
		{
			SetBuildDomFlag(value);
		}

		/// <summary>Parses a whole document given as text.</summary>
		public void WriteText(string text)
		{
			ParseElement(text, true);
		}

		/// <summary>The raw markup recorded since the last event (the name the XML writers call it by).</summary>
		public string IsSecurityBypassed()
		{
			return ThrowPendingErrors();
		}
	}
}
