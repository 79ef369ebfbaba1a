/*
 * Serializes an XmlElement tree to a string: SerializeToString sets up an XmlTextWriter over a
 * StringWriter, and WriteElement recurses through each element's children in sibling order.
 */
using System.Xml;
namespace Asn1Codec
{
	internal sealed class XmlExporter
	{
		public XmlExporter()
		{
		}

		public static string SerializeToString(XmlElement element)
		{
			string result;
			using (System.IO.StringWriter stringWriter = new System.IO.StringWriter())
			{
				using (XmlWriter xmlWriter = XmlExporter.CreateWriter(stringWriter))
				{
					XmlExporter.WriteElement(element, xmlWriter);
				}
				// Read only after the inner using has disposed the XmlWriter, which flushes its
				// pending output into the StringWriter.
				result = stringWriter.ToString();
			}
			return result;
		}

		private static XmlWriter CreateWriter(System.IO.TextWriter tw)
		{
			return new XmlTextWriter(tw);
		}

		private static void WriteElement(XmlElement element, XmlWriter writer)
		{
			writer.WriteStartElement(element.GetRawName(), element.GetLocalName(), element.GetOsMajor());
			for (int i = 0; i < element.NamespaceDeclarations.Q(); i++)
			{
				QualifiedName qualifiedName = (QualifiedName)element.NamespaceDeclarations.G(i);
				writer.WriteAttributeString(qualifiedName.localName, qualifiedName.R);
			}
			for (XmlElement child = element.GetFirstChild(); child != null; child = child.GetNextSibling())
			{
				XmlExporter.WriteElement(child, writer);
			}
			// Text is written after all children, so it appears after the child elements in the
			// output.
			writer.WriteString(element.GetText());
			writer.WriteEndElement();
		}
	}
}
