/*
 * Provides a do-nothing IParserEventSink base: each Fire method is an empty virtual, so a subclass
 * overrides only the parser events it needs.
 */
using System.Xml.Schema;

namespace Asn1Codec
{
	public abstract class ParserEventsBase : IParserEventSink
	{
		public virtual void FireCharacters(string text)
		{
		}

		public virtual void FireEndElement(string element)
		{
		}

		public virtual void FireError(int code, string description)
		{
		}

		public virtual void FireIgnorableWhitespace(string text)
		{
		}

		public virtual void FireJSON(string text)
		{
		}

		public virtual void FireStartElement(string element)
		{
		}

		protected ParserEventsBase()
		{
		}
	}
}
