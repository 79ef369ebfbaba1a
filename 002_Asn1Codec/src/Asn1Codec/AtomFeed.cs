/*
 * Wraps an Atom feed held as a tree of XPathNode elements under the root node R. It offers string
 * getters and setters for feed fields addressed by short path strings, and serializes the tree as
 * indented XML. A path is a '/'-separated list of element names, optionally ending in '@' and an
 * attribute name, and on write an element step may carry a 1-based '[n]' index. Getters walk the
 * tree with ReadValue and return an empty string for anything missing, SetValue creates missing
 * elements, and RemoveValue prunes elements left empty. The title, subtitle, rights and content
 * kinds are kept both as a type attribute and in fields that act as the default when the attribute
 * is absent.
 */
using System.Collections;
using System.Collections.Generic;

namespace Asn1Codec
{
	internal sealed partial class AtomFeed : KeyBase
	{
		/// <summary>
		/// Starts every type kind at 0, which TypeKindName writes as "text", and gives the root the
		/// "feed" namespace; WriteXml never writes the root itself, only its children.
		/// </summary>
		public AtomFeed()
		{
			this.contentType = new ProviderLimits.ValueHolder();
			this.contentType.Value = 0;
			base.e = 0;
			base.J = 0;
			this.gfp = 0;
			this.IsEnabled = false;
			this.R = new XPathNode();
			this.R.SetNamespace("feed");
		}

		/// <summary>
		/// Replaces the whole tree, so later reads, writes and serialization all go through the new
		/// node.
		/// </summary>
		public void SetRoot(XPathNode p)
		{
			this.R = p;
		}

		public XPathNode GetRoot()
		{
			return this.R;
		}

		/// <summary>
		/// Scans the list in order and returns the first NamedValue whose name matches, or null
		/// when none does, so duplicate names resolve to the earliest entry; each item is cast to
		/// NamedValue, so the list must hold only that type.
		/// </summary>
		protected internal NamedValue FindAttribute(EntryList p, string ac)
		{
			for (int ad = 0; ad < p.GetCount(); ad++)
			{
				bool flag = MelmeTro.unauth_rst.StringsEqual(((NamedValue)p.GetItem(ad)).GetName(), ac, 616, 533);
				if (flag)
				{
					return (NamedValue)p.GetItem(ad);
				}
			}
			return null;
		}

		/// <summary>
		/// Handles only one element level: the part before '@' is looked up with FindChild directly
		/// on R and the part after names the attribute. Returns -1 when the element or attribute is
		/// missing, which callers read as "use the stored default"; otherwise the attribute text
		/// goes through ParseTypeKind.
		/// </summary>
		private int ReadTypeKind(string p)
		{
			KeyBase cDD = this.R;
			string text = "";
			text = BufferHelper.Substring2(p, StringIndexer.N(p, "@", 573, 589) + 1);
			p = BufferHelper.o(p, 0, StringIndexer.N(p, "@", 425, 473));
			cDD = (cDD as XPathNode).FindChild(p);
			bool flag = cDD is XPathNode && this.FindAttribute(((XPathNode)cDD).attributes, text) != null;
			int result;
			if (!flag)
			{
				result = -1;
			}
			else
			{
				result = this.ParseTypeKind(this.FindAttribute(((XPathNode)cDD).attributes, text).GetValue());
			}
			return result;
		}

		/// <summary>
		/// Walks the path one segment at a time from R and returns an empty string as soon as a
		/// step is missing, so callers never get null. The attribute name is remembered across
		/// segments; at the end the element's text is returned when no attribute was named,
		/// otherwise the attribute value or an empty string. Example: "link@href" gives element
		/// "link" and attribute "href".
		/// </summary>
		protected internal string ReadValue(string p)
		{
			string[] array = BufferHelper.hh(p, "/");
			XPathNode node = this.R;
			string text = "";
			for (int i = 0; i < array.Length; i++)
			{
				string text2 = array[i];
				int num = StringIndexer.N(text2, "@", 452, 436);
				// An '@' at position 0 is not taken as a separator; only one later in the segment
				// splits element from attribute.
				if (num > 0)
				{
					// When the character just before the first '@' is '[', that '@' belongs to a
					// bracketed step, so the attribute name is taken after the next '@' and the
					// element part is resolved through ResolvePath instead of FindChild.
					bool flag = MelmeTro.unauth_rst.StringsEqual(BufferHelper.o(text2, num - 1, num), "[", 209, 175);
					if (flag)
					{
						bool flag2 = XmlNamespaceDeclaration.E(text2, "@", num + 1, 292, 348) > num;
						if (flag2)
						{
							num = XmlNamespaceDeclaration.E(text2, "@", num + 1, 294, 350);
							text = BufferHelper.Substring2(text2, num + 1);
							text2 = BufferHelper.o(text2, 0, num);
							StringTokenizer tokenizer = new StringTokenizer(text2, "/");
							if (tokenizer.HasMoreTokens() && node != null)
							{
								node = node.ResolvePath(tokenizer, false);
							}
						}
					}
					else
					{
						text = BufferHelper.Substring2(text2, num + 1);
						text2 = BufferHelper.o(text2, 0, num);
						node = node.FindChild(text2);
					}
				}
				else
				{
					node = node.FindChild(text2);
				}
				if (node == null)
				{
					return "";
				}
			}
			bool flag3 = ValueHelper.MeasureStringLength(text, 603, 590) <= 0;
			string result;
			if (flag3)
			{
				result = node.GetText6();
			}
			else
			{
				bool flag4 = this.FindAttribute(node.attributes, text) == null;
				if (flag4)
				{
					result = "";
				}
				else
				{
					result = this.FindAttribute(node.attributes, text).GetValue();
				}
			}
			return result;
		}

		public string AuthorEmail()
		{
			return this.ReadValue("author/email");
		}

		public string AuthorName()
		{
			return this.ReadValue(AtomFeed.AuthorNamePath);
		}

		public string AuthorUri()
		{
			return this.ReadValue("author/uri");
		}

		public string CategoryLabel()
		{
			return this.ReadValue("category@label");
		}

		public string CategoryScheme()
		{
			return this.ReadValue(AtomFeed.CategorySchemePath);
		}

		public string CategoryTerm()
		{
			return this.ReadValue(AtomFeed.CategoryTermPath);
		}

		/// <summary>
		/// Returns the content element's type attribute when present, otherwise the value last
		/// given to SetContentTypeKind, which is 0 after construction.
		/// </summary>
		public int ContentTypeKind()
		{
			int result = this.ReadTypeKind(AtomFeed.ContentTypePath);
			return (result == -1) ? this.contentType.Value : result;
		}

		public string ContributorEmail()
		{
			return this.ReadValue(AtomFeed.ContributorEmailPath);
		}

		public string GetDivFlag()
		{
			return this.ReadValue("contributor/name");
		}

		public string ContributorUri()
		{
			return this.ReadValue(AtomFeed.ContributorUriPath);
		}

		public string Generator()
		{
			return this.ReadValue(AtomFeed.GeneratorPath);
		}

		public string Icon()
		{
			return this.ReadValue("icon");
		}

		public string Id()
		{
			return this.ReadValue("id");
		}

		public string LinkHref()
		{
			return this.ReadValue("link@href");
		}

		public string LinkHreflang()
		{
			return this.ReadValue("link@hreflang");
		}

		public string LinkLength()
		{
			return this.ReadValue("link@length");
		}

		public string LinkRel()
		{
			return this.ReadValue("link@rel");
		}

		public string LinkTitle()
		{
			return this.ReadValue("link@title");
		}

		public string LinkType()
		{
			return this.ReadValue(AtomFeed.LinkTypePath);
		}

		public string Logo()
		{
			return this.ReadValue("logo");
		}

		public string Rights()
		{
			return this.ReadValue(AtomFeed.RightsPath);
		}

		/// <summary>
		/// Falls back to the kind stored by SetRightsTypeKind when there is no rights@type
		/// attribute; the subtitle and title getters below follow the same rule with their own
		/// fields.
		/// </summary>
		public int RightsTypeKind()
		{
			int result = this.ReadTypeKind("rights@type");
			return (result == -1) ? base.e : result;
		}

		public string Subtitle()
		{
			return this.ReadValue("subtitle");
		}

		public int SubtitleTypeKind()
		{
			int result = this.ReadTypeKind("subtitle@type");
			return (result == -1) ? base.J : result;
		}

		public string Title()
		{
			return this.ReadValue("title");
		}

		public int TitleTypeKind()
		{
			int result = this.ReadTypeKind(AtomFeed.TitleTypePath);
			return (result == -1) ? this.gfp : result;
		}

		public string Updated()
		{
			return this.ReadValue(AtomFeed.UpdatedPath);
		}

		public void SetAuthorEmail(string p)
		{
			this.SetValue("author/email", p);
		}

		public void SetAuthorName(string p)
		{
			this.SetValue(AtomFeed.AuthorNamePath, p);
		}

		public void SetAuthorUri(string p)
		{
			this.SetValue("author/uri", p);
		}

		public void SetCategoryLabel(string p)
		{
			this.SetValue("category@label", p);
		}

		public void SetCategoryScheme(string p)
		{
			this.SetValue(AtomFeed.CategorySchemePath, p);
		}

		public void SetCategoryTerm(string p)
		{
			this.SetValue(AtomFeed.CategoryTermPath, p);
		}

		/// <summary>
		/// The kind is always stored as the fallback, but the attribute is written only when a
		/// content element already exists, since SetTypeAttribute never creates one.
		/// </summary>
		public void SetContentTypeKind(int p)
		{
			this.contentType.Value = p;
			this.SetTypeAttribute(AtomFeed.ContentTypePath, p, false);
		}

		public void SetContributorEmail(string p)
		{
			this.SetValue("contributor/email", p);
		}

		public void SetContributorName(string p)
		{
			this.SetValue("contributor/name", p);
		}

		public void SetContributorUri(string p)
		{
			this.SetValue(AtomFeed.ContributorUriPath, p);
		}

		public void SetGenerator(string p)
		{
			this.SetValue(AtomFeed.GeneratorPath, p);
		}

		public void SetIcon(string p)
		{
			this.SetValue("icon", p);
		}

		public void SetId(string p)
		{
			this.SetValue("id", p);
		}

		public void SetLinkHref(string p)
		{
			this.SetValue("link@href", p);
		}

		public void SetLinkHreflang(string p)
		{
			this.SetValue("link@hreflang", p);
		}

		public void SetLinkLength(string p)
		{
			this.SetValue("link@length", p);
		}

		public void SetLinkRel(string p)
		{
			this.SetValue("link@rel", p);
		}

		public void SetLinkTitle(string p)
		{
			this.SetValue("link@title", p);
		}

		public void SetLinkType(string p)
		{
			this.SetValue(AtomFeed.LinkTypePath, p);
		}

		public void SetLogo(string p)
		{
			this.SetValue("logo", p);
		}

		public void SetRights(string p)
		{
			this.SetValue(AtomFeed.RightsPath, p);
			// Re-applies the type attribute after the text changes so a newly created rights
			// element gets one, using the current kind. With empty text the true flag drops the
			// whole rights element, because RemoveValue keeps an element that still carries its
			// type attribute.
			this.SetTypeAttribute("rights@type", this.RightsTypeKind(), ValueHelper.MeasureStringLength(p, 978, 967) == 0);
		}

		public void SetRightsTypeKind(int p)
		{
			base.e = p;
			this.SetTypeAttribute("rights@type", p, false);
		}

		public void SetSubtitle(string p)
		{
			this.SetValue("subtitle", p);
			this.SetTypeAttribute("subtitle@type", this.SubtitleTypeKind(), ValueHelper.MeasureStringLength(p, 238, 251) == 0);
		}

		public void SetSubtitleTypeKind(int p)
		{
			base.J = p;
			this.SetTypeAttribute("subtitle@type", p, false);
		}

		public void SetTitle(string p)
		{
			this.SetValue("title", p);
			// Same pattern as SetRights: keeps the title's type attribute in step with the text,
			// or removes the title element when the text is empty.
			this.SetTypeAttribute(AtomFeed.TitleTypePath, this.TitleTypeKind(), ValueHelper.MeasureStringLength(p, 928, 949) == 0);
		}

		public void SetTitleTypeKind(int p)
		{
			this.gfp = p;
			this.SetTypeAttribute(AtomFeed.TitleTypePath, p, false);
		}

		public void SetUpdated(string p)
		{
			this.SetValue(AtomFeed.UpdatedPath, p);
		}

		/// <summary>
		/// Splits the path like ReadTypeKind into a root-level element and an attribute name. With
		/// ad set the element is first removed from R, which then makes the method return without
		/// writing. Otherwise the attribute is added or overwritten with the name from
		/// TypeKindName, so an out-of-range kind writes an empty value.
		/// </summary>
		private void SetTypeAttribute(string p, int ac, bool ad)
		{
			KeyBase cDD = this.R;
			string text = "";
			text = BufferHelper.Substring2(p, StringIndexer.N(p, "@", 646, 758) + 1);
			p = BufferHelper.o(p, 0, StringIndexer.N(p, "@", 743, 663));
			bool flag = ad && this.R.FindChild(p) != null;
			if (flag)
			{
				this.R.RemoveChild(p);
			}
			bool flag2 = ((XPathNode)cDD).FindChild(p) == null;
			if (flag2)
			{
				return;
			}
			cDD = ((XPathNode)cDD).FindChild(p);
			NamedValue cDD2 = null;
			cDD2 = this.FindAttribute(((XPathNode)cDD).attributes, text);
			bool flag3 = cDD2 == null;
			if (flag3)
			{
				cDD2 = new NamedValue(text, "", "", this.TypeKindName(ac));
				EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(((XPathNode)cDD).attributes, cDD2, 382, 'Ũ');
			}
			else
			{
				cDD2.Value = this.TypeKindName(ac);
			}
		}

		/// <summary>
		/// An empty value removes the field instead of writing it. Otherwise each segment is found
		/// or created, new plain elements getting the Atom namespace URI, and the last node
		/// receives the value as text, or as the named attribute when the path had one.
		/// </summary>
		public void SetValue(string p, string ac)
		{
			bool flag = ValueHelper.MeasureStringLength(ac, 88, 77) == 0;
			if (flag)
			{
				this.RemoveValue(p);
			}
			else
			{
				string[] array = BufferHelper.hh(p, "/");
				XPathNode node = this.R;
				string text = "";
				for (int i = 0; i < array.Length; i++)
				{
					string text2 = array[i];
					bool flag2 = StringIndexer.N(text2, "@", 969, 953) > 0;
					if (flag2)
					{
						text = BufferHelper.Substring2(text2, StringIndexer.N(text2, "@", 382, 270) + 1);
						text2 = BufferHelper.o(text2, 0, StringIndexer.N(text2, "@", 785, 865));
					}
					// For a bracketed segment FindOrCreateChild can already append elements during
					// this test; a plain segment returns null when absent and falls to the else
					// branch.
					bool flag3 = this.FindOrCreateChild(text2, node) != null;
					if (flag3)
					{
						node = this.FindOrCreateChild(text2, node);
					}
					else
					{
						XPathNode child = new XPathNode();
						child.ResetIdentity("", text2, "http://www.w3.org/2005/Atom/");
						node.AppendChild(child);
						// FindChild finds the element just appended, since the plain lookup above
						// found no child of that name.
						node = node.FindChild(text2);
					}
				}
				bool flag4 = ValueHelper.MeasureStringLength(text, 717, 728) <= 0;
				if (flag4)
				{
					node.SetText(ac);
				}
				else
				{
					NamedValue cDD2 = null;
					cDD2 = this.FindAttribute(node.attributes, text);
					bool flag5 = cDD2 == null;
					if (flag5)
					{
						cDD2 = new NamedValue(text, "", "", ac);
						node.attributes.Add(cDD2);
					}
					else
					{
						cDD2.Value = ac;
					}
				}
			}
		}

		/// <summary>
		/// Walks to the target and returns quietly if any element or the named attribute is
		/// missing. It then prunes upward: a node with no children and no attributes is detached
		/// from its parent, for at most as many levels as the path has segments, so R is never
		/// removed. Example: removing "author/email" deletes email, then author if nothing else is
		/// left in it.
		/// </summary>
		private void RemoveValue(string p)
		{
			string[] array = BufferHelper.hh(p, "/");
			XPathNode node = this.R;
			string text = "";
			for (int i = 0; i < array.Length; i++)
			{
				string text2 = array[i];
				bool flag = StringIndexer.N(text2, "@", 236, 156) > 0;
				if (flag)
				{
					text = BufferHelper.Substring2(text2, StringIndexer.N(text2, "@", 210, 162) + 1);
					text2 = BufferHelper.o(text2, 0, StringIndexer.N(text2, "@", 864, 784));
				}
				bool flag2 = node.FindChild(text2) == null;
				if (flag2)
				{
					return;
				}
				node = node.FindChild(text2);
			}
			bool flag3 = ValueHelper.MeasureStringLength(text, 112, 101) <= 0;
			if (!flag3)
			{
				NamedValue cDD2 = null;
				cDD2 = this.FindAttribute(node.attributes, text);
				bool flag4 = cDD2 == null;
				if (flag4)
				{
					return;
				}
				CountResetter.RemoveFromList<object, ArrayList>(node.attributes, cDD2, 48, 55);
			}
			int num2 = array.Length - 1;
			while (num2 >= 0)
			{
				bool flag5 = node.ChildCount() != 0 || node.attributes.GetCount() != 0;
				if (flag5)
				{
					break;
				}
				XPathNode obj = node;
				node = node.GetParent();
				node.RemoveNode(obj);
				num2--;
			}
		}

		/// <summary>
		/// A segment such as "link[3]" selects the third child, counting from 1, whose IsMatch
		/// accepts "link"; the number is read from between '[' and the last character. If fewer
		/// exist, blanks with an empty namespace URI are appended up to the count and the last one
		/// is returned. Example: with one existing link, num ends at 2, two links are appended and
		/// the second is returned.
		/// </summary>
		private XPathNode FindOrCreateChild(string p, XPathNode ac)
		{
			bool flag = StringIndexer.N(p, "[", 863, 815) > -1;
			if (flag)
			{
				string text = BufferHelper.o(p, 0, StringIndexer.N(p, "[", 784, 864));
				int num = 1;
				int num2 = IntParser.A(BufferHelper.o(p, StringIndexer.N(p, "[", 95, 47) + 1, ValueHelper.MeasureStringLength(p, 988, 969) - 1), 'ª', 149);
				bool flag2 = false;
				for (int i = 0; i < ac.ChildCount(); i++)
				{
					XPathNode cyJ = ac.GetChildAt(i);
					bool flag3 = cyJ.IsMatch(text);
					if (flag3)
					{
						bool flag4 = num == num2;
						if (flag4)
						{
							flag2 = true;
							ac = cyJ;
							break;
						}
						num++;
					}
				}
				bool flag5 = !flag2;
				if (flag5)
				{
					XPathNode created = null;
					while (num <= num2)
					{
						created = new XPathNode();
						created.ResetIdentity("", text, "");
						ac.AppendChild(created);
						num++;
					}
					ac = created;
				}
			}
			else
			{
				// Without brackets this is a plain lookup that may return null.
				ac = ac.FindChild(p);
			}
			return ac;
		}

		/// <summary>
		/// Makes two passes over the root's children: the first writes everything except top-level
		/// "entry" elements, the second only those, so entries always follow the feed's own fields
		/// whatever the insertion order.
		/// </summary>
		public void WriteXml(ByteBuilder p)
		{
			this.WriteNodes(this.R, p, "\t", false);
			this.WriteNodes(this.R, p, "\t", true);
		}

		/// <summary>
		/// Writes each selected child on a new line at the given indent with its attributes. It
		/// then writes "/&gt;" when the child has neither children nor text, or nested children one
		/// tab deeper with the closing tag on its own line, or its text via WriteContent with the
		/// closing tag on the same line. The af filter applies only at root level.
		/// </summary>
		private void WriteNodes(XPathNode p, ByteBuilder ac, string ad, bool af)
		{
			for (int i = 0; i < p.ChildCount(); i++)
			{
				XPathNode obj = p.GetChildAt(i);
				bool flag = (object)p == (object)this.R && !af && BufferHelper.EqualsOrdinal(AtomFeed.EntryElementName, obj.GetFullName());
				if (!flag)
				{
					bool flag2 = (object)p != (object)this.R || !af || BufferHelper.EqualsOrdinal(AtomFeed.EntryElementName, obj.GetFullName());
					if (flag2)
					{
						ac.AppendText(ParameterHandlerBase.ConcatStrings("\r\n", ad, "<", obj.GetFullName(), 'ɜ', 629));
						int num = 0;
						while (num < obj.attributes.GetCount())
						{
							NamedValue obj2 = (NamedValue)obj.attributes.GetItem(num);
							// An attribute name is prefixed with the value of ContributorUri() and
							// a colon when that value is non-empty; values are escaped with quotes
							// turned into &quot;.
							string text = (ValueHelper.MeasureStringLength(obj2.ContributorUri(), 214, 195) > 0) ? MessageFormatter.y<string, string, string>(obj2.ContributorUri(), ":", obj2.GetName(), 'ī', 263) : obj2.GetName();
							ac.AppendText(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
							{
								" ",
								text,
								"=\"",
								AtomFeed.EscapeText(obj2.GetValue(), true),
								"\""
							}, 853, 840));
							num++;
						}
						bool flag3 = obj.ChildCount() == 0 && ValueHelper.MeasureStringLength(obj.GetText6(), 178, 167) == 0;
						if (flag3)
						{
							ac.AppendText("/>");
						}
						else
						{
							ac.AppendText(">");
							bool flag4 = obj.ChildCount() > 0;
							if (flag4)
							{
								this.WriteNodes(obj, ac, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ad, "\t", 192, 'ù'), af);
								ac.AppendText(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
								{
									"\r\n",
									ad,
									"</",
									obj.GetFullName(),
									">"
								}, 323, 350));
							}
							else
							{
								bool flag5 = ValueHelper.MeasureStringLength(obj.GetText6(), 174, 187) > 0;
								if (flag5)
								{
									this.WriteContent(obj, ac);
									ac.AppendText("</" + obj.GetFullName() + ">");
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// With no type attribute, or a kind of 0 or 1, the text is escaped. Kind 2 writes it
		/// unescaped as markup, wrapped in an XHTML div unless it already contains "div" with a
		/// '&gt;' at or after that position.
		/// </summary>
		private void WriteContent(XPathNode p, ByteBuilder ac)
		{
			bool flag = this.FindAttribute(p.attributes, "type") == null;
			if (flag)
			{
				ac.AppendText(AtomFeed.EscapeText(p.GetText6(), false));
			}
			else
			{
				object obj = this.FindAttribute(p.attributes, "type").GetValue();
				switch (this.ParseTypeKind((string)obj))
				{
				case 0:
				case 1:
					ac.AppendText(AtomFeed.EscapeText(p.GetText6(), false));
					break;
				case 2:
				{
					string text = p.GetText6();
					bool flag2 = StringIndexer.N(text, "div", 337, 289) >= 0 && StringIndexer.N(text, ">", 527, 639) >= StringIndexer.N(text, "div", 915, 995);
					if (!flag2)
					{
						text = MessageFormatter.y<string, string, string>("<div xmlns=\"http://www.w3.org/1999/xhtml\">", text, "</div>", 'ē', 319);
					}
					ac.AppendText(text);
					break;
				}
				default:
					ac.AppendText(p.GetText6());
					break;
				}
			}
		}

		/// <summary>
		/// Replaces &lt;, &gt; and &amp; with entity references; a double quote is escaped only
		/// when ac is true, as for attribute values. Example: a"&lt;b becomes a&amp;quot;&amp;lt;b
		/// with ac true and a"&amp;lt;b with ac false.
		/// </summary>
		private static string EscapeText(string p, bool ac)
		{
			TextBuilder2 builder = new TextBuilder2();
			for (int i = 0; i < ValueHelper.MeasureStringLength(p, 536, 525); i++)
			{
				char c = ColumnVisitor.ReadCharAt(p, i, '\u032C', '\u0313');
				switch (c)
				{
				case '<':
					builder.Append("&lt;");
					break;
				case '>':
					builder.Append("&gt;");
					break;
				case '&':
					builder.Append("&amp;");
					break;
				case '"':
					if (ac)
					{
						builder.Append("&quot;");
					}
					else
					{
						builder.Append(c);
					}
					break;
				default:
					builder.Append(c);
					break;
				}
			}
			return builder.ToText();
		}

		/// <summary>
		/// Gives the attribute text written for a kind: 0, 1 and 2 match TextKind, HtmlKind and
		/// XhtmlKind, and any other number yields an empty string.
		/// </summary>
		private string TypeKindName(int p)
		{
			int num = p;
			string text;
			switch (num)
			{
			case 0:
				text = "text";
				break;
			case 1:
				text = "html";
				break;
			case 2:
				text = "xhtml";
				break;
			default:
				text = "";
				break;
			}
			return text;
		}

		/// <summary>
		/// Maps attribute text to a kind by ordinal comparison; the result is always 1, 2 or 0,
		/// with 0 when neither comparison matches.
		/// </summary>
		private int ParseTypeKind(string p)
		{
			bool flag = BufferHelper.EqualsOrdinal(p, "");
			int result;
			if (flag)
			{
				result = 1;
			}
			else
			{
				bool flag2 = BufferHelper.EqualsOrdinal(p, "");
				if (flag2)
				{
					result = 2;
				}
				else
				{
					result = 0;
				}
			}
			return result;
		}

		/// <summary>
		/// MemberwiseClone copies shallowly: the clone shares R and the contentType holder with the
		/// original, so tree edits and SetContentTypeKind on either show in both, while the other
		/// kind fields are copied as plain values.
		/// </summary>
		public override object Clone()
		{
			return base.MemberwiseClone();
		}

		/// <summary>
		/// Top-level element name that WriteNodes holds back until the second pass.
		/// </summary>
		private const string EntryElementName = "entry";

		/// <summary>
		/// Kind numbers shared by TypeKindName, ParseTypeKind and the switch in WriteContent.
		/// </summary>
		private const int TextKind = 0;

		private const int HtmlKind = 1;

		private const int XhtmlKind = 2;

		/// <summary>
		/// Path strings use '/' between elements and '@' before an attribute name; the accessors
		/// pass them to ReadValue, SetValue or the type-kind methods.
		/// </summary>
		public const string AuthorEmailPath = "author/email";

		public const string AuthorNamePath = "author/name";

		public const string AuthorUriPath = "author/uri";

		public const string CategoryLabelPath = "category@label";

		public const string CategorySchemePath = "category@scheme";

		public const string CategoryTermPath = "category@term";

		public const string ContentTypePath = "content@type";

		public const string ContributorEmailPath = "contributor/email";

		public const string ContributorNamePath = "contributor/name";

		public const string ContributorUriPath = "contributor/uri";

		public const string GeneratorPath = "generator";

		public const string IconPath = "icon";

		public const string IdPath = "id";

		public const string LinkHrefPath = "link@href";

		public const string LinkHreflangPath = "link@hreflang";

		public const string LinkLengthPath = "link@length";

		public const string LinkRelPath = "link@rel";

		public const string LinkTitlePath = "link@title";

		public const string LinkTypePath = "link@type";

		public const string LogoPath = "logo";

		public const string RightsPath = "rights";

		public const string RightsTypePath = "rights@type";

		public const string SubtitlePath = "subtitle";

		public const string SubtitleTypePath = "subtitle@type";

		public const string TitlePath = "title";

		public const string TitleTypePath = "title@type";

		public const string UpdatedPath = "updated";

		public bool IsEnabled;

		/// <summary>
		/// Holder for the content kind fallback; as a reference it is shared by clones.
		/// </summary>
		private ProviderLimits.ValueHolder contentType;
	}
}
