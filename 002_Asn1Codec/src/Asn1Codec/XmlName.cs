using System;
using System.Collections.Generic;
using System.Text;

namespace Asn1Codec
{
	/// <summary>
	/// Represents a qualified XML name with its prefix and namespace.
	/// </summary>
	internal sealed partial class XmlName
	{
		public string LocalName;
		public string Prefix;
		public string NamespaceUri;
		public string QualifiedName;

		string reserved;

		public XmlName()
		{
			LocalName = ""; Prefix = ""; NamespaceUri = ""; QualifiedName = "";
		}
		public XmlName(string c)
		{
			LocalName = c;
			Prefix = "";
			NamespaceUri = "";
			QualifiedName = c;
		}
		public XmlName(string c, string d, string e)
		{
			LocalName = d;
			NamespaceUri = e;
			SetName(c);
		}
		public XmlName(string c, string d, string e, string f)
		{
			LocalName = d;
			Prefix = c;
			NamespaceUri = e;
			QualifiedName = f;
		}
		public XmlName(XmlName c)
		{
			LocalName = c.LocalName;
			Prefix = c.Prefix;
			NamespaceUri = c.NamespaceUri;
			QualifiedName = c.QualifiedName;
		}
		public string BuildPath()
		{
			object c = LocalName;
			IEquatable<string> d;
			if (NamespaceUri.Length > 0 && !(NamespaceUri.EndsWith("/")))
			{
				c = "/" + (string)c;
			}
			c = NamespaceUri + (string)c;
			d = (string)c;
			return (d as string);
		}

		public void SetName(string c)
		{
			Prefix = c;
			if (Prefix.Length > 0)
			{
				QualifiedName = (Prefix + ":" + LocalName);
			}
			else
			{
				QualifiedName = LocalName;
			}
		}

		public void SetLocalName(string c)
		{
			LocalName = c;
			SetName(Prefix);
		}

		public bool Matches(string c)
		{
			return ((string.Equals(QualifiedName, c, StringComparison.OrdinalIgnoreCase) || string.Equals(LocalName, c, StringComparison.OrdinalIgnoreCase)) || string.Equals(c, this.BuildPath(), StringComparison.OrdinalIgnoreCase));
		}
	}
}
