namespace Asn1Codec
{
	/// <summary>Reads the values of an iCalendar description that has been parsed as XML (one element a line, BEGIN/END as nesting).</summary>
	internal sealed class IcsReader
	{
		/// <summary>The text of the element at path, or "" where there is none.</summary>
		internal string a(XmlParser parser, string path)
		{
			if (!parser.HasXPathMatch(path))
			{
				return "";
			}
			parser.CheckXPath(path);
			return parser.GetNodeNamespace();
		}

		internal string a(XmlParser parser, string path, string child)
		{
			return a(parser, path + child);
		}

		/// <summary>The text at a path with one item index (%i, counted from 0) in it, such as "/multistatus/[%i]/href".</summary>
		internal string r(XmlParser parser, string path, int index)
		{
			return a(parser, path.Replace("%i", (index + 1).ToString()));
		}

		/// <summary>A number property (REPEAT, PRIORITY, SEQUENCE); a missing or unreadable value is 0.</summary>
		internal int a(string value)
		{
			int number;
			return int.TryParse(value, out number) ? number : 0;
		}
	}
}
