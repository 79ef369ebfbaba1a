using System;
using System.Collections;
using System.IO;
namespace Asn1Codec
{
	internal sealed partial class SettingEntry : ProtocolBase
	{
		internal string Name3;
		internal string Category;
		internal string Scope;
		internal string Value;
		public SettingEntry(string name, string category, string scope, string value)
		{
			Name3 = name;
			Category = category;
			Scope = scope;
			Value = value;
		}
		public SettingEntry()
		{
			Name3 = "";
			Category = "";
			Scope = "";
			Value = "";
		}
		public string GetKey()
		{
			return Name3;
		}
		public string GetCategory()
		{
			return Category;
		}
		public string GetOperatingSystemMajor()
		{
			return Scope;
		}
		public string GetValue()
		{
			return Value;
		}
		public bool MatchesKey(string key)
		{
			if (ResponseState.FindCharIndex<string>(key, ':', '\u025C', '\u0260') > 0)
				return MelmeTro.unauth_rst.StringsEqual<string, string>(key, MessageFormatter.FormatMessage<string, string, string>(Scope, ":", Name3, '\u01F2', 478), 277, 360);
			return key.Equals(Name3);
		}
		public override bool Equals(object obj)
		{
			if (obj is string)
				return MatchesKey((string)obj);
			if (obj is SettingEntry)
			{
				SettingEntry other = (SettingEntry)obj;
				return MelmeTro.unauth_rst.StringsEqual<string, string>(Category, other.Category, 1001, 916) && MelmeTro.unauth_rst.StringsEqual<string, string>(Name3, other.Name3, 14, 115);
			}
			return base.Equals(obj);
		}
		public override int GetHashCode()
		{
			int hash = (Category == null) ? 0 : Category.GetHashCode();
			return (hash * 31) + ((Name3 == null) ? 0 : Name3.GetHashCode());
		}
		public override string ToString()
		{
			TextBuilder builder = new TextBuilder();
			if (ValueHelper.MeasureStringLength<string>(Scope, 38, 51) > 0)
				builder.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(Scope, ":", 260, '\u013D'));
			char quote = ResponseState.FindCharIndex<string>(Value, '"', '\u0001', '=') > 0 ? '\'' : '"';
			builder.Append(string.Concat(new object[] { Name3, "=", quote, Value, quote }));
			return builder.ToString();
		}
		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
	// -----------------------------------------------------------
	internal sealed class SettingsWriter
	{
		public const byte SignatureFirst = 7;
		public const byte SignatureSecond = 2;
		public void Save(XmlParser parser, string path)
		{
			OutputStream stream = null;
			try
			{
				stream = (OutputStream)(Stream)new FileStream(path, FileMode.Create);
				WriteSignature(stream);
				object root = parser.rootNode;
				WriteNode(stream, (PathNode2)root);
			}
			catch (Exception ex)
			{
				throw new MimeCodecException(ex);
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.Close();
					}
					catch (IOException)
					{
					}
				}
			}
		}
		private void WriteSignature(OutputStream stream)
		{
			byte[] signature = new byte[2]{ 7, 2 };
			stream.Write(signature, 0, signature.Length);
		}
		private void WriteNode(OutputStream stream, PathNode2 node)
		{
			WriteString(stream, node.GetDotNetVersionLabel());
			WriteString(stream, node.GetText());
			WriteString(stream, ValueHelper2.ConvertToString<object>(node.textBuffer, '#', 0));
			WriteInt(stream, node.conditions.GetCount());
			for (int i = 0; i < node.conditions.GetCount(); i++)
				WriteAttribute(stream, (SettingEntry)node.conditions.ReadAt(i));
			WriteInt(stream, node.GetChildTotal());
			for (PathNode2 child = node.GetFirstChild(); child != null; child = child.GetNextSibling())
				WriteNode(stream, child);
		}
		private void WriteAttribute(OutputStream stream, SettingEntry entry)
		{
			object prefix = entry.GetOperatingSystemMajor();
			if (prefix is string && ValueHelper.MeasureStringLength<string>((string)prefix, 143, 154) > 0)
				WriteString(stream, MessageFormatter2.Concat<object, object, object>((string)prefix, ':', entry.GetKey(), '\u0310', '\u0319'));
			else
				WriteString(stream, entry.GetKey());
			WriteString(stream, entry.GetCategory());
			WriteString(stream, entry.GetValue());
		}
		private void WriteString(OutputStream stream, string text)
		{
			if (text == null || ValueHelper.MeasureStringLength<string>(text, 17, 4) == 0)
				WriteInt(stream, 0);
			else
			{
				WriteInt(stream, ValueHelper.MeasureStringLength<string>(text, 16, 5));
				byte[] bytes = PemEncodingHelper.EncodeDefault(text);
				stream.Write(bytes, 0, bytes.Length);
			}
		}
		private void WriteInt(OutputStream stream, int value)
		{
			byte[] bytes = PemEncodingHelper.ToBytes32(value);
			stream.Write(bytes, 0, bytes.Length);
		}
	}
	// -----------------------------------------------------------
	internal sealed class SettingsReader
	{
		internal const int IntSize = 4;
		public void Load(XmlParser parser, string path)
		{
			OutputStream stream = null;
			try
			{
				stream = (OutputStream)(Stream)new FileStream(path, FileMode.Open);
				ReadSignature(stream);
				parser.ResetDocument();
				parser.SetBuildDomFlag(true);
				parser.rootNode = ReadNode(stream, parser, null);
			}
			catch (Exception ex)
			{
				throw new MimeCodecException(ex);
			}
			finally
			{
				if (stream != null)
				{
					try
					{
						stream.Close();
					}
					catch (IOException)
					{
					}
				}
			}
		}
		private void ReadSignature(OutputStream stream)
		{
			byte[] signature = new byte[2];
			int read = stream.Read(signature, 0, signature.Length);
			bool valid = read == signature.Length;
			if (valid)
				valid = signature[0] == 7 && signature[1] == 2;
			if (!valid)
				throw new MimeCodecException(204, "Invalid signature found in file");
		}
		private PathNode2 ReadNode(OutputStream stream, XmlParser parser, PathNode2 parent)
		{
			PathNode2 root = ReadElement(stream, parser, parent);
			Stack nodes = new Stack();
			Stack remaining = new Stack();
			nodes.Push(root);
			remaining.Push(ReadInt(stream));
			while (nodes.Count > 0)
			{
				int left = (int)remaining.Pop();
				if (left <= 0)
				{
					PathNode2 done = (PathNode2)nodes.Pop();
					if (nodes.Count > 0)
						((PathNode2)nodes.Peek()).AppendChild(done);
					continue;
				}
				remaining.Push(left - 1);
				PathNode2 child = ReadElement(stream, parser, (PathNode2)nodes.Peek());
				nodes.Push(child);
				remaining.Push(ReadInt(stream));
			}
			return root;
		}
		private PathNode2 ReadElement(OutputStream stream, XmlParser parser, PathNode2 parent)
		{
			string qualifiedName = ReadString(stream);
			string namespaceUri = ReadString(stream);
			XmlName name = ResolveName(parser, qualifiedName, namespaceUri);
			string text = ReadString(stream);
			ObjectStack2 attributes = ReadAttributes(stream, parser);
			PathNode2 node = new PathNode2(parent, name, attributes, namespaces, 0, 0, parser, -1);
			node.textBuffer.Append(text);
			return node;
		}
		private ObjectStack2 ReadAttributes(OutputStream stream, XmlParser parser)
		{
			int count = ReadInt(stream);
			ObjectStack2 attributes = new ObjectStack2();
			for (int i = 0; i < count; i++)
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(attributes, ReadAttribute(stream, parser), 98, 't');
			return attributes;
		}
		private SettingEntry ReadAttribute(OutputStream stream, XmlParser parser)
		{
			string qualifiedName = ReadString(stream);
			string namespaceUri = ReadString(stream);
			XmlName name = ResolveName(parser, qualifiedName, namespaceUri);
			string value = ReadString(stream);
			return new SettingEntry(name.LocalName, name.NamespaceUri, name.Prefix, value);
		}
		private string ReadString(OutputStream stream)
		{
			int length = ReadInt(stream);
			if (length == 0)
				return "";
			byte[] chunk = new byte[Math.Min(length, 8192)];
			MemoryStream buffer = new MemoryStream();
			int left = length;
			while (left > 0)
			{
				int read = stream.Read(chunk, 0, Math.Min(left, chunk.Length));
				if (read <= 0)
					break;
				buffer.Write(chunk, 0, read);
				left -= read;
			}
			return PemEncodingHelper.DecodeRangeDefault(buffer.GetBuffer(), 0, (int)buffer.Length);
		}
		private XmlName ResolveName(XmlParser parser, string qualifiedName, string namespaceUri)
		{
			string localName = qualifiedName;
			int index = ResponseState.FindCharIndex<string>(qualifiedName, ':', '\u02FB', '\u02C7');
			string prefix = "";
			if (index > 0)
			{
				prefix = ByteConverter.Substring(qualifiedName, 0, index);
				localName = ByteConverter.SubstringFrom(qualifiedName, index + 1);
			}
			RegisterNamespace(prefix, namespaceUri);
			return parser.RegisterElement(qualifiedName, prefix, localName, namespaceUri);
		}
		private void RegisterNamespace(string prefix, string namespaceUri)
		{
			for (int i = 0; i < namespaces.GetCount(); i++)
			{
				NameValueAttribute item = (NameValueAttribute)namespaces.ReadAt(i);
				if (MelmeTro.unauth_rst.StringsEqual<string, string>(prefix, item.GetProductLabel(), 568, 581) && MelmeTro.unauth_rst.StringsEqual<string, string>(namespaceUri, item.GetValue(), 504, 389))
					return;
			}
			namespaces.Add(new NameValueAttribute(namespaceUri, prefix));
		}
		private int ReadInt(OutputStream stream)
		{
			int total = 0;
			while (total < 4)
			{
				int read = stream.Read(intBuffer, total, 4 - total);
				if (read <= 0)
					throw new EndOfStreamException();
				total += read;
			}
			return PemEncodingHelper.ReadUnsignedIntBE(intBuffer, 0, 4);
		}
		private byte[] intBuffer = new byte[4];
		private ObjectStack2 namespaces = new ObjectStack2();
	}
}
