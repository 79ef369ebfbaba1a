namespace Asn1Codec
{
	internal partial class XmlParser
	{
		/// <summary>The folder of the parsed script, where its libraries are looked up first.</summary>
		internal string LibraryPath { get { return emptyText; } }
	}
}
