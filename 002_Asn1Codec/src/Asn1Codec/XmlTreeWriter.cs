/*
 * Serializes a tree of XPathNode objects into an XML string by walking it depth-first with an
 * XmlTextWriter over a StringWriter. Each node becomes an element carrying its prefix, namespace
 * and attributes, followed by its children in sibling order and then its own text.
 */
using System.IO;
using System.Xml;

namespace Asn1Codec
{
    internal sealed class XmlTreeWriter
    {
        private static XmlWriter CreateWriter(TextWriter output)
        {
            return new XmlTextWriter(output);
        }

        public static string ToXmlString(XPathNode node)
        {
            StringWriter output = new StringWriter();
            XmlWriter writer = XmlTreeWriter.CreateWriter(output);
            try
            {
                XmlTreeWriter.WriteNode(node, writer);
            }
            finally
            {
                // This sits in a finally block, so the call on the writer runs whether or not
                // WriteNode throws, before the StringWriter content is converted.
                WebSocketFrame.WriteXmlFrame<XmlWriter>(writer, 935, 911);
            }
            return ValueHelper2.ConvertToString<object>(output, 'ʤ', 647);
        }

        private static void WriteNode(XPathNode node, XmlWriter writer)
        {
            MelmeTro.Formatters.sysutcdatetime.WriteStartElementWithPrefix<string, string, string, XmlWriter>(writer, node.GetPrefix(), node.GetNamespace(), node.GetLocalName(), 119, 127);
            for (int i = 0; i < node.attributes.GetCount(); i++)
            {
                NamedValue attribute = (NamedValue)node.attributes.GetItem(i);
                MelmeTro.Formatters.XmlAttributeFormatter.WriteAttribute<string, string, XmlWriter>(writer, attribute.Name, attribute.Value, 'Τ', 'ϟ');
            }
            XPathNode child = node.GetFirstChild();
            while (child != null)
            {
                XmlTreeWriter.WriteNode(child, writer);
                child = child.GetNextSibling();
            }
            // Text is written after all child elements, so in mixed content the node's text ends
            // up after its children.
            writer.WriteString(node.GetText6());
            writer.WriteEndElement();
        }
    }
}
