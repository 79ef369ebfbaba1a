namespace Ciphers
{
	/// <summary>
	/// Receives the events of the SGML/XML parser.
	/// </summary>
	internal interface ConnectionHandler
	{
		void FireCharacters(string text);
		void FireComment(string text);
		void FireEndElement(string ns, string element, string qname, bool isEmpty);
		void FireEndPrefixMapping(string prefix);
		void FireError(int code, string description);
		void FireEvalEntity(string entity, string[] value);
		void FireIgnorableWhitespace(string text);
		void FireMeta(string text);
		void FirePI(string text);
		void FireSpecialSection(string sectionId, string text);
		void FireStartElement(string ns, string element, string qname, bool isEmpty);
		void FireStartPrefixMapping(string prefix, string uri);
	}
}
