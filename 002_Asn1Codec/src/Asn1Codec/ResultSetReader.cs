using System.Collections.Generic;
using System.Xml;

namespace Asn1Codec
{
	/// <summary>
	/// Reads the info document RecordMapper.SerializeInfo writes (&lt;Root&gt;&lt;Info
	/// name="key"&gt;value&lt;/Info&gt;&lt;/Root&gt;; 006's twin is ExtraInfoDocument): the name
	/// attribute and text of each element on the paths added. The first value for a name is kept;
	/// an element without a name is skipped.
	/// </summary>
	internal sealed class ResultSetReader
	{
		private List<string> paths = new List<string>();

		private ObjectHashtable names = new ObjectHashtable();

		public void AddItem(string path)
		{
			paths.Add(path);
		}

		public void Connect(string document)
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(document);
			foreach (string path in paths)
			{
				foreach (XmlNode node in xml.SelectNodes(path))
				{
					XmlAttribute name = node.Attributes == null ? null : node.Attributes["name"];
					if (name != null && name.Value.Length > 0 && !names.ContainsKey(name.Value))
					{
						names.Put(name.Value, node.InnerText);
					}
				}
			}
		}

		public ObjectHashtable GetNames()
		{
			return names;
		}
	}
}
