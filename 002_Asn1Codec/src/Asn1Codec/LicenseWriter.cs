using System;
using System.Xml.Serialization;



using MelmeTro;

using EvdeFen.Functions;

namespace Asn1Codec
{
    internal sealed partial class LicenseWriter
    {
		public const byte SignatureFirst = 7;

		public const byte SignatureSecond = 2;


		public void Save(XmlParser parser, string path)
		{
			StreamAdapter stream = null;
			try
			{
				try
				{
					stream = (StreamAdapter)FileNode.OpenStream(path, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read);
					this.WriteSignature(stream);
					this.WriteNode(stream, (XPathNode)(object)parser.rootNode);
				}
				catch (System.Exception ex)
				{
					throw new OpmlException(ex);
				}
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.Close();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
		}

		public void Initialize(XmlParser parser, StreamAdapter stream)
		{
		}

		private void WriteSignature(StreamAdapter stream)
		{
			byte[] buffer = new byte[]
			{
				7,
				2
			};
			stream.WriteRange(buffer, 0, buffer.Length);
		}

		private void WriteNode(StreamAdapter stream, XPathNode node)
		{
			this.WriteString(stream, node.GetFullName());
			this.WriteString(stream, node.GetLocalName());
			this.WriteString(stream, Convert.ToString(node.text));
			this.WriteInt(stream, node.attributes.GetCount());
			for (int index = 0; index < node.attributes.GetCount(); index++)
			{
				NamedValue attribute = (NamedValue)node.attributes.PeekItem(index);
				this.WriteAttribute(stream, attribute);
			}
			this.WriteInt(stream, node.CountChildren());
			object child = node.GetFirstChild();
			while (child as XPathNode != null)
			{
				this.WriteNode(stream, (XPathNode)child);
				child = ((XPathNode)child).GetNextSibling();
			}
		}

		private void WriteAttribute(StreamAdapter stream, NamedValue attribute)
		{
			string prefix = attribute.ContributorUri();
			if (prefix != null && prefix.Length > 0)
			{
				this.WriteString(stream, prefix + ":" + attribute.GetName());
			}
			else
			{
				this.WriteString(stream, attribute.GetName());
			}
			this.WriteString(stream, attribute.GetContext());
			this.WriteString(stream, attribute.GetValue());
		}

		private void WriteString(StreamAdapter stream, string value)
		{
			bool hasValue = value != null && value.Length != 0;
			if (!hasValue)
			{
				this.WriteInt(stream, 0);
			}
			else
			{
				this.WriteInt(stream, value.Length);
				byte[] buffer = BufferHelper.Ux(value);
				stream.WriteRange(buffer, 0, buffer.Length);
			}
		}

		private void WriteInt(StreamAdapter stream, int value)
		{
			byte[] buffer = BufferHelper.tt(value);
			stream.WriteRange(buffer, 0, buffer.Length);
		}
	};
}
