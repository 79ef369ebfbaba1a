/*
 * WriteDocument stores the file name through SetName, then runs EndDocument; both turn an
 * OpmlException into AgentWrapperException.
 */
using System.Reflection;

namespace Asn1Codec
{
	public partial class JsonDocumentWriter : JsonWriter3
	{
		public JsonDocumentWriter()
			: this((IParserEventSink)null)
		{
		}

		public JsonDocumentWriter(IParserEventSink iJsonParserEventSink)
			: base(iJsonParserEventSink)
		{
		}

		public void WriteDocument(string fileName)
		{
			SetName(fileName);
			EndDocument();
		}
	}
}
