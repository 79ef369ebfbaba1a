/*
 * Represents one Atom feed entry as a tree of element nodes, read and written through short path
 * strings such as "author/name" or "link@href". Getters walk the path with y() and setters with
 * K(), creating missing elements on write and pruning emptied ones on clear. Every change sets
 * XmlStale, so the next call to fP() serializes the tree again through rV() and its helpers;
 * otherwise fP() returns the cached text. jc() goes the other way, parsing XML into a new tree and
 * putting it back in the parent at index R.
 */
using System;
using System.Collections;

namespace kwo170n
{

	internal partial class AtomFeedEntry : RdE
	{
		public const string glw = "http://www.w3.org/2005/Atom/";
		
		/// <summary>
		/// Type codes for the text constructs, mapped to and from the "type" attribute value by
		/// TypeToString and TypeFromString.
		/// </summary>
		protected internal const int G = 0;
		protected internal const int h = 1;
		protected internal const int glx = 2;
		
		protected internal const int e = 3;
		
		/// <summary>
		/// Path constants: segments split by '/' name nested elements under the entry node, and a
		/// part after '@' names an attribute on the last element.
		/// </summary>
		public const string gly = "author/email";
		
		public const string v = "author/name";
		
		public const string p = "author/uri";
		
		public const string x = "category@label";
		
		public const string N = "category@scheme";
		
		public const string glz = "category@term";
		
		public const string k = "content";
		
		public const string c = "content@type";
		
		public const string gma = "contributor/email";
		
		public const string gmb = "contributor/name";
		
		public const string j = "contributor/uri";
		
		public const string b = "copyright";
		
		public const string Y = "created";
		
		public const string o = "id";
		
		public const string d = "issued";
		
		public const string A = "link@href";
		
		public const string U = "link@hreflang";
		
		public const string T = "link@length";
		
		public const string gmc = "link@rel";
		
		public const string gmd = "link@title";
		
		public const string gme = "link@type";
		
		public const string gmf = "modified";
		
		public const string I = "published";
		
		public const string gmg = "rights";
		
		public const string z = "rights@type";
		
		public const string Qf = "source";
		
		public const string QQ = "summary";
		
		public const string Qv = "summary@type";
		
		public const string Qp = "title";
		
		public const string Qx = "title@type";
		
		public const string QN = "updated";

		/// <summary>
		/// Stored type codes, returned by the type getters only when the matching "type" attribute
		/// is absent.
		/// </summary>
		private int contentType;

		private int rightsType;

		private int summaryType;

		private int titleType;

		/// <summary>
		/// Position of this entry in its parent node; -1 means the entry is not attached, and jc()
		/// then skips the replace in the parent.
		/// </summary>
		public int R;

		protected internal RaF entryNode;

		/// <summary>
		/// When set, fP() rebuilds the cached XML before returning it; every tree edit sets it.
		/// </summary>
		public bool XmlStale;

		private EdY.SharedText cache;

		internal ObjectVector gmm;

		internal string F;
		
		internal int gmn;

		internal string entitySetName;
		
		public AtomFeedEntry(string title) : this(title, "", "")
		{
		}
		
		public AtomFeedEntry(string title, string content) : this(title, content, "")
		{
		}
		
		/// <summary>
		/// An empty title, content or link goes through K() to RemovePath, so no element is created
		/// for it.
		/// </summary>
		public AtomFeedEntry(string title, string content, string link) : this((RaF)null, (RaF)null, -1, "")
		{
			this.rD(title);
			this.Q(content);
			this.WC(link);
		}

		public AtomFeedEntry() : this((RaF)null, (RaF)null, -1, "")
		{
		}
		
		public AtomFeedEntry(RaF root, RaF parent, int index, string xml)
		{
			this.cache = new EdY.SharedText();
			this.contentType = 0;
			this.rightsType = 0;
			this.summaryType = 0;
			this.titleType = 0;
			this.R = -1;
			this.entryNode = null;
			base.O = null;
			// XmlStale stays true unless XML text is passed, so an entry built without text is
			// serialized on first request.
			this.XmlStale = true;
			this.cache.F = "";
			this.i = new ObjectVector();
			if (root == null)
			{
				// Without a given root, a fresh "entry" node with empty child and attribute lists
				// becomes the tree that the path methods walk.
				root = new RaF(parent, "", "entry", "", "entry", new ObjectVector(), new ObjectVector(), -1, -1);
			}
			this.entryNode = root;
			base.O = parent;
			this.R = index;
			if (aR.h<string>(xml, 'ǅ', 'Ơ') > 0)
			{
				this.XmlStale = false;
			}
			this.cache.F = xml;
		}

		public RaF f()
		{
			return this.entryNode;
		}

		public RaF w()
		{
			return base.O as RaF;
		}

		public void r(RaF parent)
		{
			base.O = parent;
		}

		/// <summary>
		/// Replaces the namespace list that rV() writes into the opening entry tag.
		/// </summary>
		public void D(ObjectVector namespaces)
		{
			this.i = namespaces;
		}
		
		/// <summary>
		/// Linear search by attribute name; returns the first match, or null when the list is empty
		/// or nothing matches.
		/// </summary>
		protected internal Rak f(ObjectVector attributes, string name)
		{
			int index = 0;
			while (index < attributes.v())
			{
				if (StringEqualsProxy.Q<string, string>(((Rak)attributes.i(index)).y(), name, 548, 542))
				{
					return (Rak)attributes.i(index);
				}
				index++;
			}
			return null;
		}
		
		/// <summary>
		/// Splits the path at '@' into element path and attribute name, and converts that
		/// attribute's value to a type code; -1 means the element or attribute is missing, which
		/// lets callers fall back to a stored code.
		/// </summary>
		public int B(string path)
		{
			RaF node = this.entryNode;
			string attribute = TextByteUtil.BI(path, MelmeTro.OdataOps.DeleteTable.t<string, string>(path, "@", 30, 84) + 1);
			path = TextByteUtil.Sk(path, 0, MelmeTro.OdataOps.DeleteTable.t<string, string>(path, "@", 571, 625));
			node = node.FJ(path);
			if (node == null || this.f(node.p, attribute) == null)
			{
				return -1;
			}
			return this.TypeFromString(this.f(node.p, attribute).C());
		}

		/// <summary>
		/// Walks one child per '/' segment; a segment holding '@' after its first character also
		/// sets the attribute name. For "category@term" this finds the category element and returns
		/// its term attribute, and for "author/name" the text of the name element; any missing
		/// segment or attribute gives "".
		/// </summary>
		public string y(string path)
		{
			string[] parts = (string[])TextByteUtil.Bv(path, "/");
			RaF node = this.entryNode;
			string attribute = "";
			int index = 0;
			while (index < parts.Length)
			{
				string part = parts[index];
				if (MelmeTro.OdataOps.DeleteTable.t<string, string>(part, "@", 749, 679) > 0)
				{
					attribute = TextByteUtil.BI(part, MelmeTro.OdataOps.DeleteTable.t<string, string>(part, "@", 884, 830) + 1);
					part = TextByteUtil.Sk(part, 0, MelmeTro.OdataOps.DeleteTable.t<string, string>(part, "@", 264, 322));
				}
				node = node.FJ(part);
				if (node == null)
				{
					return "";
				}
				index++;
			}
			if (aR.h<string>(attribute, 'Ʉ', 'ȡ') > 0)
			{
				if (this.f(node.p, attribute) == null)
				{
					return "";
				}
				return this.f(node.p, attribute).C();
			}
			return node.FJ();
		}
		
		public string C()
		{
			return this.y("author/email");
		}
		
		public string J()
		{
			return this.y("author/name");
		}
		
		public string u()
		{
			return this.y(AtomFeedEntry.p);
		}

		public string S()
		{
			return this.y(AtomFeedEntry.x);
		}
		
		public string D()
		{
			return this.y(AtomFeedEntry.N);
		}

		public string O()
		{
			return this.y(AtomFeedEntry.glz);
		}

		public string L()
		{
			return this.y(AtomFeedEntry.k);
		}

		/// <summary>
		/// Returns the "type" attribute of content when present, else the code last set through
		/// P().
		/// </summary>
		public int m()
		{
			int type = this.B(AtomFeedEntry.c);
			return type == -1 ? this.contentType : type;
		}
		
		public string P()
		{
			return this.y("contributor/email");
		}

		public string K()
		{
			return this.y("contributor/name");
		}

		public string Q()
		{
			return this.y("contributor/uri");
		}

		public string Z()
		{
			return this.y(AtomFeedEntry.b);
		}

		public string fG()
		{
			return this.y(AtomFeedEntry.Y);
		}

		public string ff()
		{
			return this.y(AtomFeedEntry.o);
		}
		
		public string fw()
		{
			return this.y(AtomFeedEntry.d);
		}
		
		public string fI()
		{
			return this.y(AtomFeedEntry.A);
		}
		
		public string fC()
		{
			return this.y(AtomFeedEntry.U);
		}
		
		public string fV()
		{
			return this.y(AtomFeedEntry.T);
		}
		
		public string fb()
		{
			return this.y(AtomFeedEntry.gmc);
		}

		public string fe()
		{
			return this.y(AtomFeedEntry.gmd);
		}

		public string fJ()
		{
			return this.y(AtomFeedEntry.gme);
		}

		public string fu()
		{
			return this.y(AtomFeedEntry.gmf);
		}

		public string fh()
		{
			return this.y(AtomFeedEntry.I);
		}

		public string fn()
		{
			return this.y(AtomFeedEntry.gmg);
		}
		
		public int fA()
		{
			int type = this.B(AtomFeedEntry.z);
			return type == -1 ? this.rightsType : type;
		}
		
		public string fS()
		{
			return this.y(AtomFeedEntry.Qf);
		}

		public string fD()
		{
			return this.y(AtomFeedEntry.QQ);
		}

		public int fx()
		{
			int type = this.B(AtomFeedEntry.Qv);
			return type == -1 ? this.summaryType : type;
		}

		public string fO()
		{
			return this.y(AtomFeedEntry.Qp);
		}

		public int fL()
		{
			int type = this.B(AtomFeedEntry.Qx);
			return type == -1 ? this.titleType : type;
		}

		public string fm()
		{
			return this.y(AtomFeedEntry.QN);
		}
		
		public void m(string value)
		{
			this.K("author/email", value);
		}

		public void C(string value)
		{
			this.K("author/name", value);
		}

		public void g(string value)
		{
			this.K("author/uri", value);
		}

		public void S(string value)
		{
			this.K("category@label", value);
		}

		public void J(string value)
		{
			this.K("category@scheme", value);
		}

		public void f(string value)
		{
			this.K(AtomFeedEntry.glz, value);
		}
		
		/// <summary>
		/// Any old content element is cleared when value is empty; otherwise the current type, read
		/// back through m(), is written as the content element's type attribute.
		/// </summary>
		public void Q(string value)
		{
			this.K(AtomFeedEntry.k, value);
			this.SetType(AtomFeedEntry.c, this.m(), aR.h<string>(value, 'ŏ', 'Ī') == 0);
		}

		/// <summary>
		/// Stores the code as fallback and writes it onto an existing content element; with no
		/// content element only the fallback changes.
		/// </summary>
		public void P(int type)
		{
			this.contentType = type;
			this.SetType(AtomFeedEntry.c, type, false);
		}

		public void K(string value)
		{
			this.K("contributor/email", value);
		}

		public void Z(string value)
		{
			this.K("contributor/name", value);
		}

		public void Wr(string value)
		{
			this.K("contributor/uri", value);
		}

		public void WD(string value)
		{
			this.K(AtomFeedEntry.b, value);
		}

		public void WB(string value)
		{
			this.K(AtomFeedEntry.Y, value);
		}

		public void Wy(string value)
		{
			this.K(AtomFeedEntry.o, value);
		}

		public void Wm(string value)
		{
			this.K(AtomFeedEntry.d, value);
		}

		public void WC(string value)
		{
			this.K(AtomFeedEntry.A, value);
		}

		public void Wg(string value)
		{
			this.K(AtomFeedEntry.U, value);
		}

		public void WS(string value)
		{
			this.K(AtomFeedEntry.T, value);
		}

		public void WJ(string value)
		{
			this.K(AtomFeedEntry.gmc, value);
		}

		public void Wf(string value)
		{
			this.K(AtomFeedEntry.gmd, value);
		}

		public void WQ(string value)
		{
			this.K(AtomFeedEntry.gme, value);
		}

		public void WP(string value)
		{
			this.K(AtomFeedEntry.gmf, value);
		}

		public void WK(string value)
		{
			this.K(AtomFeedEntry.I, value);
		}

		/// <summary>
		/// Same pattern as Q(string): rights text first, then its type attribute from fA().
		/// </summary>
		public void WZ(string value)
		{
			this.K(AtomFeedEntry.gmg, value);
			this.SetType(AtomFeedEntry.z, this.fA(), aR.h<string>(value, 'ʖ', '˳') == 0);
		}

		public void ro(int type)
		{
			this.rightsType = type;
			this.SetType(AtomFeedEntry.z, type, false);
		}

		public void rW(string value)
		{
			this.K(AtomFeedEntry.Qf, value);
		}

		public void rr(string value)
		{
			this.K(AtomFeedEntry.QQ, value);
			this.SetType(AtomFeedEntry.Qv, this.fx(), aR.h<string>(value, 'ɤ', 'ȁ') == 0);
		}

		public void rh(int type)
		{
			this.summaryType = type;
			this.SetType(AtomFeedEntry.Qv, type, false);
		}

		public void rD(string value)
		{
			this.K(AtomFeedEntry.Qp, value);
			this.SetType(AtomFeedEntry.Qx, this.fL(), aR.h<string>(value, 'Á', '¤') == 0);
		}

		public void re(int type)
		{
			this.titleType = type;
			this.SetType(AtomFeedEntry.Qx, type, false);
		}

		public void rI(string value)
		{
			this.K(AtomFeedEntry.QN, value);
		}
		
		/// <summary>
		/// Adds or updates the attribute named after '@' in path on the element before it. With
		/// remove set, the element is first removed through FR, after which the lookup fails and
		/// nothing more is done.
		/// </summary>
		private void SetType(string path, int type, bool remove)
		{
			RaF node = this.entryNode;
			string attribute = TextByteUtil.BI(path, MelmeTro.OdataOps.DeleteTable.t<string, string>(path, "@", 598, 540) + 1);
			path = TextByteUtil.Sk(path, 0, MelmeTro.OdataOps.DeleteTable.t<string, string>(path, "@", 965, 911));
			if (remove)
			{
				this.entryNode.FR(path);
			}
			// Returns before XmlStale is set, so a call with no matching element leaves the cache
			// as it was.
			if (node.FJ(path) == null)
			{
				return;
			}
			node = node.FJ(path);
			Rak typeAttribute = this.f(node.p, attribute);
			if (typeAttribute == null)
			{
				typeAttribute = new Rak(attribute, "", "", this.TypeToString(type));
				ListAddProxy.R<object, ArrayList>(node.p, typeAttribute, 903, 996);
			}
			else
			{
				typeAttribute.A = this.TypeToString(type);
			}
			this.XmlStale = true;
		}
		
		/// <summary>
		/// An empty value clears the path instead of storing an empty string. Missing segments are
		/// created in order under the Atom namespace, so setting "author/email" on an empty entry
		/// builds author then email, then stores the value as the email element's text.
		/// </summary>
		public void K(string path, string value)
		{
			if (aR.h<string>(value, '\u0336', '\u0353') == 0)
			{
				this.RemovePath(path);
			}
			else
			{
				string[] parts = (string[])TextByteUtil.Bv(path, "/");
				RaF node = this.entryNode;
				string attribute = "";
				int index = 0;
				while (index < parts.Length)
				{
					string part = parts[index];
					if (MelmeTro.OdataOps.DeleteTable.t<string, string>(part, "@", 39, 109) > 0)
					{
						attribute = TextByteUtil.BI(part, MelmeTro.OdataOps.DeleteTable.t<string, string>(part, "@", 576, 522) + 1);
						part = TextByteUtil.Sk(part, 0, MelmeTro.OdataOps.DeleteTable.t<string, string>(part, "@", 646, 716));
					}
					if (node.FJ(part) != null)
					{
						node = node.FJ(part);
					}
					else
					{
						RaF child = new RaF();
						child.f("", part, "http://www.w3.org/2005/Atom/");
						node.E(child);
						node = node.FJ(part);
					}
					index++;
				}
				// With an attribute name, the value goes onto the last element as that attribute;
				// otherwise it replaces the element's text.
				if (aR.h<string>(attribute, '\0', 'e') > 0)
				{
					Rak found = this.f(node.p, attribute);
					if (found == null)
					{
						found = new Rak(attribute, "", "", value);
						ListAddProxy.R<object, ArrayList>(node.p, found, 976, 947);
					}
					else
					{
						found.A = value;
					}
					this.XmlStale = true;
				}
				else
				{
					node.FI(value);
					this.XmlStale = true;
				}
			}
		}
		
		/// <summary>
		/// Quietly returns if any segment or the named attribute is missing.
		/// </summary>
		private void RemovePath(string path)
		{
			string[] parts = (string[])TextByteUtil.Bv(path, "/");
			RaF node = this.entryNode;
			string attribute = "";
			int index = 0;
			while (index < parts.Length)
			{
				string part = parts[index];
				if (MelmeTro.OdataOps.DeleteTable.t<string, string>(part, "@", 822, 892) > 0)
				{
					attribute = TextByteUtil.BI(part, MelmeTro.OdataOps.DeleteTable.t<string, string>(part, "@", 547, 617) + 1);
					part = TextByteUtil.Sk(part, 0, MelmeTro.OdataOps.DeleteTable.t<string, string>(part, "@", 853, 799));
				}
				if (node.FJ(part) == null)
				{
					return;
				}
				node = node.FJ(part);
				index++;
			}
			if (aR.h<string>(attribute, 'Ǌ', 'Ư') > 0)
			{
				Rak found = this.f(node.p, attribute);
				if (found == null)
				{
					return;
				}
				nZi.K<ArrayList, object>(node.p, found, 723, 720);
			}
			// Prunes upward from the last element: each node with no child elements and no
			// attributes other than "type" is detached from its parent, so clearing "author/email"
			// also drops author when it has nothing else. Stops at the first node still holding
			// children or other attributes, and climbs at most one level per path segment.
			index = parts.Length - 1;
			while (index >= 0)
			{
				if (node.T() != 0 || node.p.v() != 0 && !this.HasOnlyTypeAttributes(node.p))
				{
					break;
				}
				RaF child = node;
				node = (RaF)node.Z();
				node.FF(child);
				index--;
			}
			this.XmlStale = true;
		}
		
		/// <summary>
		/// True when every attribute is named "type", and also for an empty list.
		/// </summary>
		private bool HasOnlyTypeAttributes(ObjectVector attributes)
		{
			bool result = true;
			int index = 0;
			while (index < attributes.v())
			{
				if (!StringEqualsProxy.Q<string, string>(((Rak)attributes.r(index)).y(), "type", 684, 662))
				{
					result = false;
				}
				index++;
			}
			return result;
		}

		/// <summary>
		/// Returns "" when there is no tree or it has no child elements, without touching the
		/// cache.
		/// </summary>
		public string fP()
		{
			if (this.entryNode == null || this.entryNode.T() == 0)
			{
				return "";
			}
			if (this.XmlStale || this.cache.F == null || aR.h<string>(this.cache.F, '+', 'N') <= 0)
			{
				ByteArrayBuilder writer = new ByteArrayBuilder();
				this.rV(writer);
				this.cache.F = writer.H();
			}
			this.XmlStale = false;
			return this.cache.F;
		}
		
		/// <summary>
		/// The parser is set to the Atom namespace; after parsing, the new tree replaces the old
		/// one at index R of the parent when the entry is attached, then becomes entryNode, and the
		/// passed text becomes the cache without a rebuild.
		/// </summary>
		public virtual void jc(string xml)
		{
			RYQ reader = new RYQ(this, new object());
			reader.J("http://www.w3.org/2005/Atom/");
			reader.f(xml, true, false);
			if (this.R > -1)
			{
				base.O.K(reader.currentDomNode, this.R);
			}
			this.entryNode = reader.currentDomNode;
			this.cache.F = xml;
			this.XmlStale = false;
		}
		
		/// <summary>
		/// An entry with no parent gets an XML declaration and no indent; an attached one is
		/// indented by one tab. Child elements are indented one tab deeper than the entry tag.
		/// </summary>
		public void rV(ByteArrayBuilder writer)
		{
			string indent = "";
			if (base.O == null)
			{
				writer.g("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			}
			else
			{
				indent = "\t";
			}
			writer.g(RvB.J<string, string, string>("\r\n", indent, "<entry", 'Ȁ', 566));
			int index = 0;
			// Each namespace in the list is written into the opening tag from its prefix K() and
			// URI f().
			while (index < this.i.v())
			{
				Rag ns = (Rag)this.i.r(index);
				writer.g("");
				if (!StringEqualsProxy.Q<string, string>(ns.K(), "xmlns", 105, 83))
				{
					writer.g(":");
					writer.g(ns.K());
				}
				writer.g("=\"");
				writer.g(ns.f());
				writer.g("\"");
				index++;
			}
			writer.g(">");
			this.WriteElements(this.entryNode, writer, TwoPartConcatProxy.B<string, string>(indent, "\t", 'Ɩ', 390));
			writer.g("\r\n" + indent + "</entry>");
		}

		/// <summary>
		/// Recursive: each child element gets its own line at the given indent, and its attributes
		/// are written with a "prefix:" when X() is non-empty, with values escaped including
		/// quotes.
		/// </summary>
		private void WriteElements(RaF parent, ByteArrayBuilder writer, string indent)
		{
			int index = 0;
			while (index < parent.T())
			{
				RaF element = (RaF)parent.FG(index);
				writer.g(FL.t<string, string, string, string>("\r\n", indent, "<", element.J(), 993, 'ε'));
				int attributeIndex = 0;
				while (attributeIndex < element.p.v())
				{
					Rak attribute = (Rak)element.p.i(attributeIndex);
					string name = aR.h<string>(attribute.X(), 'ĝ', 'Ÿ') > 0 ? RvB.J<string, string, string>(attribute.X(), ":", attribute.y(), 'į', 281) : attribute.y();
					string[] pieces = new string[5];
					pieces[0] = " ";
					pieces[1] = name;
					pieces[2] = "=\"";
					pieces[3] = EscapeXml(attribute.C(), true);
					pieces[4] = "\"";
					writer.g(EkR.f(pieces, '\u0301', 807));
					attributeIndex++;
				}
				// An element with no children and no text is written self-closing.
				if (element.T() == 0 && aR.h<string>(element.FJ(), 'Ə', 'Ǫ') == 0)
				{
					writer.g("/>");
				}
				else
				{
					writer.g(">");
					// When an element has children, only the children are written and its own text
					// is not; the closing tag then goes on its own line.
					if (element.T() > 0)
					{
						this.WriteElements(element, writer, TwoPartConcatProxy.B<string, string>(indent, "\t", '\u0010', 0));
						string[] pieces = new string[5];
						pieces[0] = "\r\n";
						pieces[1] = indent;
						pieces[2] = "</";
						pieces[3] = element.J();
						pieces[4] = ">";
						writer.g(EkR.f(pieces, '\u0306', 800));
					}
					else if (aR.h<string>(element.FJ(), 'Ò', '·') > 0)
					{
						this.WriteContent(element, writer);
						writer.g("</" + element.J() + ">");
					}
				}
				index++;
			}
		}
		
		/// <summary>
		/// Without a type attribute, and for codes 0 and 1, the text is escaped. Code 2 is written
		/// raw and wrapped in an XHTML div unless it contains "div" and its first "&gt;" does not
		/// come before that "div": "&lt;div&gt;hi&lt;/div&gt;" has "&gt;" at 4 and "div" at 1, so
		/// it stays; "&lt;p&gt;div&lt;/p&gt;" has "&gt;" at 2 before "div" at 3 and gets wrapped.
		/// Any other code is written unescaped.
		/// </summary>
		private void WriteContent(RaF element, ByteArrayBuilder writer)
		{
			if (this.f(element.p, "type") == null)
			{
				writer.g(EscapeXml(element.FJ(), false));
			}
			else
			{
				string type = this.f(element.p, "type").C();
				switch (this.TypeFromString(type))
				{
				case 0:
				case 1:
					writer.g(EscapeXml(element.FJ(), false));
					break;
				case 2:
					string content = element.FJ();
					bool wrapped = MelmeTro.OdataOps.DeleteTable.t<string, string>(content, "div", 836, 782) >= 0 && !(MelmeTro.OdataOps.DeleteTable.t<string, string>(content, ">", 657, 731) < MelmeTro.OdataOps.DeleteTable.t<string, string>(content, "div", 478, 404));
					if (!wrapped)
					{
						content = RvB.J<string, string, string>("<div xmlns=\"http://www.w3.org/1999/xhtml\">", content, "</div>", 'ʜ', 682);
					}
					writer.g(content);
					break;
				default:
					writer.g(element.FJ());
					break;
				}
			}
		}
		
		/// <summary>
		/// Replaces &lt;, &gt; and &amp; with entity references; a double quote is escaped only
		/// when escapeQuotes is set, which attribute values use and element text does not.
		/// </summary>
		private static string EscapeXml(string text, bool escapeQuotes)
		{
			Riw builder = new Riw();
			int index = 0;
			while (index < aR.h<string>(text, 'Ċ', 'ů'))
			{
				char ch = RBg.m<string>(text, index, '\u0092', '\u009E');
				switch (ch)
				{
				case '<':
					builder.Fz("&lt;");
					break;
				case '>':
					builder.Fz("&gt;");
					break;
				case '&':
					builder.Fz("&amp;");
					break;
				case '"':
					if (escapeQuotes)
					{
						builder.Fz("&quot;");
					}
					else
					{
						builder.Fz(ch);
					}
					break;
				default:
					builder.Fz(ch);
					break;
				}
				index++;
			}
			return builder.B();
		}

		private string TypeToString(int type)
		{
			switch (type)
			{
			case 0:
				return "text";
			case 1:
				return "html";
			case 2:
				return "xhtml";
			case 3:
				return "application/xml";
			default:
				return "";
			}
		}

		/// <summary>
		/// Checked in order html, xhtml, application/xml; any other value, including empty, gives
		/// 0.
		/// </summary>
		private int TypeFromString(string type)
		{
			if (TextByteUtil.Be(type, "html"))
			{
				return 1;
			}
			if (TextByteUtil.Be(type, "xhtml"))
			{
				return 2;
			}
			if (TextByteUtil.Be(type, "application/xml"))
			{
				return 3;
			}
			return 0;
		}
		
		/// <summary>
		/// MemberwiseClone copies only references, so the copy shares entryNode, cache and the
		/// namespace vector with the original, and tree edits through one show in the other.
		/// </summary>
		public override object Clone()
		{
			object copy = base.MemberwiseClone();
			return copy;
		}
		
		/// <summary>
		/// Writes only when token XOR seed minus 68 is zero; for example token 70 and seed 2 give
		/// 68, so the value is printed. The cast needs value to be a string, or it throws.
		/// </summary>
		internal static void H<T0>(T0 value, int token, short seed) where T0 : class
		{
			if (((token ^ seed) - 68) == 0)
			{
				Console.Write((string)(object)value);
			}
		}
	}
}
