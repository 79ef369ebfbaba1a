using System;
using System.Xml.Serialization;



using MelmeTro;

using EvdeFen.Functions;

namespace Asn1Codec
{
    internal sealed class LicenseReader
    {
		internal const int HeaderLength = 4;

		private EntryList namespaces;

		private MelmeTro.OdataOps.InstallLicense.ByteHolder lengthBuffer;

		public void Load(XmlParser parser, string path)
		{
			StreamAdapter stream = null;
			try
			{
				stream = (StreamAdapter)FileNode.OpenStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			}
			catch (System.Exception ex)
			{
				throw new OpmlException(ex);
			}
			this.ReadFrom(parser, stream, true);
		}

		public void ReadFrom(XmlParser parser, StreamAdapter stream, bool closeStream)
		{
			try
			{
				try
				{
					this.ReadSignature(stream);
					parser.CloseDocument();
					parser.SetBuildDom(true);
					parser.rootNode = this.ReadNode(stream, parser, null);
				}
				catch (System.Exception ex)
				{
					throw new OpmlException(ex);
				}
			}
			finally
			{
				if (closeStream && stream != null)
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

		private void ReadSignature(StreamAdapter stream)
		{
			byte[] signature = new byte[2];
			int read = stream.ReadBlock(signature, 0, signature.Length);
			bool valid = read == signature.Length;
			if (valid)
			{
				valid = (signature[0] == 7 && signature[1] == 2);
			}
			if (!valid)
			{
				throw new OpmlException(204, "Invalid signature found in file");
			}
		}

		private XPathNode ReadNode(StreamAdapter stream, XmlParser parser, XPathNode parent)
		{
			string name = this.ReadString(stream);
			string namespaceUri = this.ReadString(stream);
			NodeIdentity identity = this.CreateIdentity(parser, name, namespaceUri);
			string text = this.ReadString(stream);
			EntryList attributes = this.ReadAttributes(stream, parser);
			XPathNode node = new XPathNode(parent, identity, attributes, this.namespaces, 0, 0);
			node.text = node.text + text;
			int count = this.ReadInt(stream);
			for (int index = 0; index < count; index++)
			{
				XPathNode child = this.ReadNode(stream, parser, node);
				node.AppendChild(child);
			}
			return node;
		}

		private EntryList ReadAttributes(StreamAdapter stream, XmlParser parser)
		{
			int count = this.ReadInt(stream);
			EntryList attributes = new EntryList(count);
			for (int index = 0; index < count; index++)
			{
				attributes.Add(this.ReadAttribute(stream, parser));
			}
			return attributes;
		}

		private NamedValue ReadAttribute(StreamAdapter stream, XmlParser parser)
		{
			string name = this.ReadString(stream);
			string namespaceUri = this.ReadString(stream);
			NodeIdentity identity = this.CreateIdentity(parser, name, namespaceUri);
			string value = this.ReadString(stream);
			return new NamedValue(identity.NamespaceUri, identity.LocalName, identity.Prefix, value);
		}

		private string ReadString(StreamAdapter stream)
		{
			int length = this.ReadInt(stream);
			if (length == 0)
			{
				return "";
			}
			byte[] buffer = new byte[Math.Min(length, 8192)];
			int total = 0;
			while (total < length)
			{
				if (total == buffer.Length)
				{
					Array.Resize(ref buffer, (int)Math.Min((long)length, (long)buffer.Length * 2));
				}
				int read = stream.ReadBlock(buffer, total, buffer.Length - total);
				if (read <= 0)
				{
					break;
				}
				total += read;
			}
			return BufferHelper.z(buffer, 0, total);
		}

		private int ReadFully(StreamAdapter stream, byte[] buffer, int offset, int count)
		{
			int total = 0;
			while (total < count)
			{
				int read = stream.ReadBlock(buffer, offset + total, count - total);
				if (read <= 0)
				{
					break;
				}
				total += read;
			}
			return total;
		}

		private NodeIdentity CreateIdentity(XmlParser parser, string fullName, string namespaceUri)
		{
			string localName = fullName;
			int index = fullName.IndexOf(':');
			string prefix = "";
			if (index > 0)
			{
				prefix = BufferHelper.o(fullName, 0, index);
				localName = BufferHelper.Substring2(fullName, index + 1);
			}
			this.RegisterNamespace(prefix, namespaceUri);
			return new NodeIdentity(prefix, localName, namespaceUri, fullName);
		}

		private void RegisterNamespace(string prefix, string namespaceUri)
		{
			for (int index = 0; index < this.namespaces.GetCount(); index++)
			{
				NamespaceDeclaration declaration = (NamespaceDeclaration)this.namespaces.PeekItem(index);
				if (string.Equals(prefix, declaration.GetPrefixName()) && string.Equals(namespaceUri, declaration.GetNamespaceUri()))
				{
					return;
				}
			}
			this.namespaces.Add(new NamespaceDeclaration(namespaceUri, prefix));
		}

		private int ReadInt(StreamAdapter stream)
		{
			int read = this.ReadFully(stream, this.lengthBuffer.Bytes, 0, 4);
			if (read != 4)
			{
				throw new OpmlException(204, "Unexpected end of file");
			}
			int result = BufferHelper.P(this.lengthBuffer.Bytes, 0, 4);
			if (result < 0)
			{
				throw new OpmlException(204, "Invalid length found in file");
			}
			return result;
		}

		public LicenseReader()
		{
			this.lengthBuffer = new MelmeTro.OdataOps.InstallLicense.ByteHolder();
			this.lengthBuffer.Bytes = new byte[4];
			this.namespaces = new EntryList();
		}
	};
}
