namespace Asn1Codec
{
	internal static partial class SchemaDataAccess
	{
		/// <summary>The state of SignedXmlProcessor: the signature it reads and writes, the signature's XPath, its references and the component that gets its events.</summary>
		internal sealed class SessionBundle
		{
			internal SignatureGenerator Reader;
			internal ByteBuffer3 Writer;
			internal EntryList Options;
			internal XmlSecurityBase Logger;
		}
	}
}
