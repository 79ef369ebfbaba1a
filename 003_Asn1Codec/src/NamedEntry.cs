/*
 * A sealed TarHeader subclass with no members of its own; each constructor passes its arguments
 * unchanged to the matching base constructor.
 */
using System.Security.Cryptography;
using System.Xml.XPath;
using MelmeTro;
using Asn1Codec;

namespace Asn1Codec
{
	internal sealed class NamedEntry : TarHeader
	{
		public NamedEntry()
		{
		}

		public NamedEntry(string name) : base(name)
		{
		}

		public NamedEntry(string name, string content) : base(name, content)
		{
		}

		public NamedEntry(string name, StreamAdapter content) : base(name, content)
		{
		}
	}
}
