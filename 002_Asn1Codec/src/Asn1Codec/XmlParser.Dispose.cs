namespace Asn1Codec
{
	internal partial class XmlParser
	{
		/// <summary>Drops the open elements, the namespace scopes, the attributes, the name table and the node tree (the parser's release, which XMPP's session calls when it is released).</summary>
		public void Dispose()
		{
			openElements = null;
			namespaceStack = null;
			namespaceList = null;
			attributeList = null;
			nameTable = null;
			rootNode = null;
			currentNode = null;
		}
	}
}
