namespace Asn1Codec
{
	internal sealed partial class XmlNamespaceDeclaration
	{
		public XmlNamespaceDeclaration()
		{
		}

		/// <summary>The declaration taken apart from its text, xmlns:prefix="uri".</summary>
		public XmlNamespaceDeclaration(string text)
		{
			this.Parse(text);
		}

		/// <summary>
		/// Parse replaces any earlier state. On null, empty or unparseable text all three fields
		/// end up null.
		/// </summary>
		public void Parse(string text)
		{
			this.Prefix = null;
			this.NamespaceUri = null;
			this.Declaration = null;
			if (text == null || text == "")
			{
				return;
			}
			int length = text.Length;
			// Only text longer than the six-character "xmlns:" prefix is parsed.
			if (length > 6 && text.Substring(0, 6) == "xmlns:")
			{
				bool inPrefix = true;
				// inPrefix switches to false at the first '=' and never switches back.
				for (int i = 6; i < length; i++)
				{
					char ch = text[i];
					if (ch == '=' && inPrefix)
					{
						if (i + 1 < length && text[i + 1] == '"')
						{
							i++;
							// Stepping past the opening quote also shortens the scan by one, so the
							// closing quote at the end of the text is not added to the namespace.
							length--;
						}
						inPrefix = false;
					}
					else if (inPrefix)
					{
						if (this.Prefix == null)
						{
							this.Prefix = "";
						}
						// Upper-case ASCII letters are lowered, so "xmlns:Ab" yields the prefix "ab".
						if (ch >= 'A' && ch <= 'Z')
						{
							this.Prefix = this.Prefix + (char)(ch + 32);
						}
						else if ((ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
						{
							this.Prefix = this.Prefix + ch;
						}
						else
						{
							// Any other character in the prefix ends the scan.
							break;
						}
					}
					else
					{
						this.NamespaceUri = (this.NamespaceUri == null ? "" : this.NamespaceUri) + ch;
					}
				}
				// A declaration counts only when both parts were seen.
				if (this.Prefix == null || this.NamespaceUri == null)
				{
					this.Prefix = null;
					this.NamespaceUri = null;
				}
				else
				{
					this.Declaration = "xmlns:" + this.Prefix + "=\"" + this.NamespaceUri + "\"";
				}
			}
		}
	}
}
