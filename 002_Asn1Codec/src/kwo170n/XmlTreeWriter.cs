/*
 * Serialises a tree of RaF nodes to an XML string by walking it depth-first into an XmlTextWriter
 * over a StringWriter. ToXml owns the writer and always hands it to SchemaDescription.b in its
 * finally block, even when the walk throws.
 */
using System.IO;
using System.Xml;

namespace kwo170n
{
	internal sealed class XmlTreeWriter
	{
		private static XmlWriter CreateWriter(TextWriter output)
		{
			XmlTextWriter writer = new XmlTextWriter(output);
			return writer;
		}

		public static string ToXml(RaF node)
		{
			StringWriter output = new StringWriter();
			XmlWriter writer = CreateWriter(output);
			try
			{
				WriteNode(node, writer);
			}
			finally
			{
				SchemaDescription.b<XmlWriter>(writer, 0, 'q');
			}
			return (string)nXk.Y<object>(output, 964, 'Ή');
		}

		/// <summary>
		/// A node's text from FJ() is written only after all of its children, so in the output the
		/// text follows the child elements. Recursion depth equals tree depth.
		/// </summary>
		private static void WriteNode(RaF node, XmlWriter writer)
		{
			RRR.I<string, XmlWriter, string, string>(writer, node.Q(), node.a(), node.v(), 940, 932);
			for (int i = 0; i < node.p.v(); i++)
			{
				Rak attribute = (Rak)node.p.r(i);
				EBH.l<XmlWriter, string, string>(writer, attribute.R, attribute.A, 300, 286);
			}
			object child = node.m();
			while ((RaF)child != null)
			{
				WriteNode((RaF)child, writer);
				child = (child as RaF).S();
			}
			writer.WriteString(node.FJ());
			writer.WriteEndElement();
		}
	}
}
