/*
 * Holds a prefixed name with its namespace URI and a value, and compares it either as
 * prefix-and-local text or by namespace and local name.
 */
using System;

namespace Asn1Codec
{
	internal sealed class QualifiedName : ConnectionBase
	{
		internal string localName;

		internal string namespaceUri;
		internal string prefix;

		internal string value;

		public QualifiedName(string name, string uri, string namePrefix, string attrValue)
		{
			localName = name;
			namespaceUri = uri;
			prefix = namePrefix;
			value = attrValue;
		}

		public QualifiedName()
		{
			localName = "";
			namespaceUri = "";
			prefix = "";
			value = "";
		}

		public string GetLocalName()
		{
			return localName;
		}

		public string GetNamespaceUri()
		{
			return namespaceUri;
		}

		public void SetNamespaceUri(string uri)
		{
			namespaceUri = uri;
		}

		public string GetPrefix()
		{
			return prefix;
		}

		public string GetValue()
		{
			return value;
		}

		/// <summary>
		/// A name with a colon after its first character is compared against prefix:localName, so
		/// "a:b" matches prefix "a" with local "b". Any other name is compared with the local name
		/// alone, so "b" matches whatever the prefix is.
		/// </summary>
		public bool Matches(string name)
		{
			if ((name.IndexOf(":") > 0))
			{
				return string.Equals(name, prefix + ":" + localName);
			}
			else
			{
				return name.Equals(localName);
			}
		}

		/// <summary>
		/// A string is compared through Matches. Another QualifiedName is equal when the namespace
		/// URI and local name match, and its prefix and value are ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is string)
			{
				return Matches((string) obj);
			}
			else if (obj is QualifiedName)
			{
				QualifiedName other = (QualifiedName) obj;
				return (string.Equals(namespaceUri, other.namespaceUri) && string.Equals(localName, other.localName));
			}
			else
			{
				return base.Equals(obj);
			}
		}

		public override int GetHashCode()
		{
			int hash = (namespaceUri == null) ? 0 : namespaceUri.GetHashCode();
			return (hash * 31) + ((localName == null) ? 0 : localName.GetHashCode());
		}

		public override string ToString()
		{
			TextBuilder2 builder = new TextBuilder2();
			if (prefix.Length > 0)
			{
				builder.Append(prefix + ":");
			}

			// Single quotes are used only when the value holds a double quote. The value itself is
			// written unescaped.
			char quoteChar = (value.IndexOf("\"") >= 0) ? '\'' : '"';
			builder.Append(localName + "=" + quoteChar + value + quoteChar);

			return builder.ToText();
		}

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
