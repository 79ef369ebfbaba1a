namespace Asn1Codec
{
	/// <summary>An xmlns:prefix="uri" declaration, built from its prefix and namespace.</summary>
	internal sealed partial class XmlNamespaceDeclaration
	{
		internal string Prefix = null;
		internal string NamespaceUri = null;
		internal string Declaration = null;

		public string BuildDeclaration(string prefix, string uri)
		{
			// An empty prefix or uri gives no declaration and leaves all three fields null.
			this.Prefix = null;
			this.NamespaceUri = null;
			this.Declaration = null;
			if (prefix == null || uri == null || prefix == "" || uri == "")
			{
				return null;
			}
			this.Prefix = prefix;
			this.NamespaceUri = uri;
			// The uri is put between double quotes without escaping.
			this.Declaration = "xmlns:" + prefix + "=\"" + uri + "\"";
			return this.Declaration;
		}
	}
}
