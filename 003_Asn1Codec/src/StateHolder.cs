using System.IO;
using System.Xml;

namespace Asn1Codec
{
	/// <summary>
	/// The XML document the server's settings (ZalroRex.XmlConfig) are read with: a path "/Root/" selects the
	/// root element, "/Root/[n]" its n-th child element (from 1), "/Root/name" its first child of that name.
	/// </summary>
	internal sealed partial class StateHolder
	{
		private XmlDocument document;
		private XmlElement current;
		private bool validate;

		/// <summary>Whether Parse fails on text that is not well-formed XML (else it leaves an empty document).</summary>
		public void SetValidate(bool value)
		{
			validate = value;
		}

		public void Parse(string text)
		{
			document = new XmlDocument();
			try
			{
				document.LoadXml(text);
			}
			catch (XmlException)
			{
				if (validate)
				{
					throw;
				}
				document = new XmlDocument();
			}
			current = document.DocumentElement;
		}

		public void SetXPath(string path)
		{
			XmlElement node = null;
			foreach (string step in path.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				XmlNode parent = node == null ? (XmlNode)document : node;
				XmlElement next = null;
				int count = 0;
				int index = step.StartsWith("[") && step.EndsWith("]") ? int.Parse(step.Substring(1, step.Length - 2)) : 1;
				foreach (XmlNode child in parent.ChildNodes)
				{
					if (child is XmlElement && (step.StartsWith("[") || child.Name == step) && ++count == index)
					{
						next = (XmlElement)child;
						break;
					}
				}
				if (next == null)
				{
					throw new XmlException("No element at " + path + ".");
				}
				node = next;
			}
			current = node;
		}

		public int GetChildCount()
		{
			int count = 0;
			foreach (XmlNode child in current.ChildNodes)
			{
				if (child is XmlElement)
				{
					count++;
				}
			}
			return count;
		}

		public string GetElementName()
		{
			return current.Name;
		}

		public string GetElementText()
		{
			return current.InnerText;
		}

		/// <summary>Call proxy: the folder holding a file.</summary>
		internal static DirectoryInfo GetDirectory<T0>(T0 file, int key1, int key2) where T0 : FileSystemInfo
		{
			return ((FileInfo)(FileSystemInfo)file).Directory;
		}
	}
}
