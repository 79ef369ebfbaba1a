/*
 * Keeps Atom feed metadata as a tree of RaF elements under a root created in the constructor, and
 * reads and writes values through slash-separated paths such as "author/name" or "link@href",
 * where the text after '@' names an attribute. Getters go through g and return an empty string
 * when any step is absent. Setters go through L, which creates missing elements along the way and,
 * for an empty value, removes the attribute or element instead. The title, subtitle, rights and
 * content types are kept both in fields and in "type" attributes, and SetTypeAttribute keeps the
 * two in step whenever text or type changes. vE then writes the tree as indented markup, with
 * non-entry elements first and entry elements after.
 */
using System;

namespace kwo170n {
	internal sealed partial class AtomDocument : RdE {
		private const string EntryName = "entry";
		private const int TextType = 0;
		private const int HtmlType = 1;
		private const int XhtmlType = 2;
		public const string l = "author/email";
		public const string x = "author/name";
		public const string e = "author/uri";
		public const string c = "category@label";
		public const string I = "category@scheme";
		public const string R = "category@term";
		public const string glr = "content@type";
		public const string k = "contributor/email";
		public const string t = "contributor/name";
		public const string U = "contributor/uri";
		public const string W = "generator";
		public const string p = "icon";
		public const string n = "id";
		public const string o = "link@href";
		public const string q = "link@hreflang";
		public const string G = "link@length";
		public const string d = "link@rel";
		public const string j = "link@title";
		public const string b = "link@type";
		public const string s = "logo";
		public const string h = "rights";
		public const string M = "rights@type";
		public const string F = "subtitle";
		public const string V = "subtitle@type";
		public const string z = "title";
		public const string lA = "title@type";
		public const string ll = "updated";
		/// <summary>
		/// Fallback type codes (0, 1 or 2) that the type getters return when the element has no
		/// type attribute in the tree; rights keeps its fallback in base.b and title keeps it in
		/// titleState.A.
		/// </summary>
		private int contentType;
		private int subtitleType;
		private RaF root;
		public bool glv;
		private JsonWriterState.q titleState;
		/// <summary>
		/// Sets every stored type to 0, so a type attribute written later reads as "text" until a
		/// setter changes it, and gives the document a root before any path call uses it.
		/// </summary>
		public AtomDocument() {
			this.titleState = new JsonWriterState.q();
			this.contentType = 0;
			base.b = 0;
			this.subtitleType = 0;
			var titleType = 0;
			this.titleState.A = titleType;
			this.root = null;
			this.glv = false;
			this.root = new RaF();
			this.root.Q("feed");
		}
		/// <summary>
		/// Replaces the tree that every path method and vE works on.
		/// </summary>
		public void v(RaF feed) {
			this.root = feed;
		}
		public RaF P() {
			return this.root as RaF;
		}
		/// <summary>
		/// Linear search by attribute name in which the first match wins; null means absent, and
		/// callers use that to choose between updating and adding.
		/// </summary>
		protected internal Rak a(ObjectVector attributes, string name) {
			for (int i = 0; i < attributes.v(); i++) {
				if (StringEqualsProxy.Q<string, string>(((Rak)attributes.i(i)).y(), name, 846, 884)) {
					return (Rak)attributes.i(i);
				}
			}
			return null;
		}
		/// <summary>
		/// Splits the path at its '@' into an element path and an attribute name. It returns the
		/// parsed code of that attribute, or -1 when the element or attribute is missing, so the
		/// caller falls back to its stored field.
		/// </summary>
		private int GetAttributeType(string path) {
			RaF node = this.root;
			string attribute = "";
			int startIndex = MelmeTro.OdataOps.DeleteTable.t<string, string>(path, "@", 833, 779) + 1;
			attribute = path.Substring(startIndex);
			startIndex = 0;
			int length = MelmeTro.OdataOps.DeleteTable.t<string, string>(path, "@", 279, 349);
			path = path.Substring(startIndex, length);
			node = node.FJ(path);
			if (node != null && this.a(node.p, attribute) != null) {
				return this.ParseType(this.a(node.p, attribute).C());
			}
			return -1;
		}
		/// <summary>
		/// Walks the path one slash-separated step at a time from the root and returns "" as soon
		/// as a step finds nothing, so a missing author reads as "" rather than null. An '@' in a
		/// step marks the attribute to read at the end; without one, the last element's text is
		/// returned.
		/// </summary>
		protected internal string g(string path) {
			string[] array = path.Split('/');
			RaF node = this.root;
			string attribute = "";
			for (int i = 0; i < array.Length; i++) {
				string text = array[i];
				int num = MelmeTro.OdataOps.DeleteTable.t<string, string>(text, "@", 295, 365);
				if (num > 0) {
					// A step whose character just before the '@' is '[' is handled as a bracketed
					// form. The attribute name is taken after a second '@', and the part before it
					// is tokenized on '/' and resolved through D. Without a second '@', the node
					// is left unchanged.
					if (TextByteUtil.Sk(text, num - 1, num).Equals("[")) {
						if (EZn.y<string, string>(text, "@", num + 1, 488, 411) > num) {
							num = EZn.y<string, string>(text, "@", num + 1, 28, 111);
							attribute = text.Substring(num + 1, text.Length - (num + 1));
							text = text.Substring(0, num);
							Asn1Codec.StringTokenizer filter = new Asn1Codec.StringTokenizer(text, "/");
							if (filter.HasMoreTokens() && node != null) {
								node = node.D(filter, false) as RaF;
							}
						}
					} else {
						attribute = text.Substring(num + 1, text.Length - (num + 1));
						text = text.Substring(0, num);
						node = node.FJ(text);
					}
				} else {
					node = node.FJ(text);
				}
				if (node == null) {
					return "";
				}
			}
			// Only the attribute on the last node reached is read.
			if (attribute.Length > 0) {
				if (this.a(node.p, attribute) == null) {
					return "";
				}
				return this.a(node.p, attribute).C();
			}
			return node.FJ();
		}
		/// <summary>
		/// Each string getter below passes its fixed path to g, so an absent value reads as an
		/// empty string.
		/// </summary>
		public string y() {
			string text = this.g("author/email");
			return text;
		}
		public string J() {
			string text = this.g("author/name");
			return text;
		}
		public string B() {
			string text = this.g("author/uri");
			return text;
		}
		public string N() {
			string text = this.g("category@label");
			return text;
		}
		public string C() {
			string text = this.g("category@scheme");
			return text;
		}
		public string H() {
			string text = this.g("category@term");
			return text;
		}
		/// <summary>
		/// Each type getter prefers the type attribute in the tree and uses the stored field only
		/// when GetAttributeType returns -1; for example, after vv(1) with no content element, T()
		/// returns 1.
		/// </summary>
		public int T() {
			int num = this.GetAttributeType("content@type");
			int result = num == -1 ? this.contentType : num;
			return result;
		}
		public string v() {
			string text = this.g("contributor/email");
			return text;
		}
		public string L() {
			string text = this.g("contributor/name");
			return text;
		}
		public string PW() {
			string text = this.g("contributor/uri");
			return text;
		}
		public string PP() {
			string text = this.g("generator");
			return text;
		}
		public string Pk() {
			string text = this.g("icon");
			return text;
		}
		public string Py() {
			string text = this.g("id");
			return text;
		}
		public string Po() {
			string text = this.g("link@href");
			return text;
		}
		public string PJ() {
			string text = this.g("link@hreflang");
			return text;
		}
		public string PB() {
			string text = this.g("link@length");
			return text;
		}
		public string Pe() {
			string text = this.g("link@rel");
			return text;
		}
		public string PM() {
			string text = this.g("link@title");
			return text;
		}
		public string PU() {
			string text = this.g("link@type");
			return text;
		}
		public string PN() {
			string text = this.g("logo");
			return text;
		}
		public string PG() {
			string text = this.g("rights");
			return text;
		}
		public int PR() {
			int num = this.GetAttributeType("rights@type");
			int result = num == -1 ? base.b : num;
			return result;
		}
		public string PC() {
			string text = this.g("subtitle");
			return text;
		}
		public int Ps() {
			int num = this.GetAttributeType("subtitle@type");
			int result = num == -1 ? this.subtitleType : num;
			return result;
		}
		public string PH() {
			string text = this.g("title");
			return text;
		}
		public int PA() {
			int num = this.GetAttributeType("title@type");
			int result = num == -1 ? this.titleState.A : num;
			return result;
		}
		public string PT() {
			string text = this.g("updated");
			return text;
		}
		/// <summary>
		/// Each string setter below delegates to L with its fixed path, and an empty value deletes
		/// instead of storing.
		/// </summary>
		public void u(string value) {
			this.L("author/email", value);
		}
		public void X(string value) {
			this.L("author/name", value);
		}
		public void w(string value) {
			this.L("author/uri", value);
		}
		public void Q(string value) {
			this.L("category@label", value);
		}
		public void E(string value) {
			this.L("category@scheme", value);
		}
		public void vR(string value) {
			this.L("category@term", value);
		}
		/// <summary>
		/// Each int type setter stores the code as the fallback first and then updates the
		/// attribute only if the element already exists, because SetTypeAttribute never creates
		/// elements.
		/// </summary>
		public void vv(int value) {
			this.contentType = value;
			this.SetTypeAttribute("content@type", value, false);
		}
		public void vn(string value) {
			this.L("contributor/email", value);
		}
		public void vp(string value) {
			this.L("contributor/name", value);
		}
		public void vY(string value) {
			this.L("contributor/uri", value);
		}
		public void vd(string value) {
			this.L("generator", value);
		}
		public void vO(string value) {
			this.L("icon", value);
		}
		public void vF(string value) {
			this.L("id", value);
		}
		public void vt(string value) {
			this.L("link@href", value);
		}
		public void vg(string value) {
			this.L("link@hreflang", value);
		}
		public void vA(string value) {
			this.L("link@length", value);
		}
		public void vj(string value) {
			this.L("link@rel", value);
		}
		public void vI(string value) {
			this.L("link@title", value);
		}
		public void vM(string value) {
			this.L("link@type", value);
		}
		public void vb(string value) {
			this.L("logo", value);
		}
		/// <summary>
		/// After writing the text, this setter re-applies the current type: vk-style calls with
		/// type 0 leave the element carrying type="text". For an empty value, RemovePath keeps the
		/// element while it still holds its type attribute, so the remove flag deletes it through
		/// FR.
		/// </summary>
		public void vc(string value) {
			this.L("rights", value);
			this.SetTypeAttribute("rights@type", this.PR(), value.Length == 0);
		}
		public void vl(int value) {
			base.b = value;
			this.SetTypeAttribute("rights@type", value, false);
		}
		public void vh(string value) {
			this.L("subtitle", value);
			this.SetTypeAttribute("subtitle@type", this.Ps(), value.Length == 0);
		}
		public void vu(int value) {
			this.subtitleType = value;
			this.SetTypeAttribute("subtitle@type", value, false);
		}
		public void vk(string value) {
			this.L("title", value);
			this.SetTypeAttribute("title@type", this.PA(), value.Length == 0);
		}
		public void vX(int value) {
			int type = value;
			this.titleState.A = type;
			this.SetTypeAttribute("title@type", value, false);
		}
		public void vw(string value) {
			this.L("updated", value);
		}
		/// <summary>
		/// Applies a type code to the attribute of the element named before the '@'. When remove is
		/// set, the element is deleted, and the method then stops because the lookup fails. An
		/// existing attribute is overwritten; otherwise a new one is added, and codes outside 0..2
		/// give an empty value.
		/// </summary>
		private void SetTypeAttribute(string path, int type, bool remove) {
			RaF node = this.root;
			string text = "";
			int startIndex = MelmeTro.OdataOps.DeleteTable.t<string, string>(path, "@", 927, 981) + 1;
			text = path.Substring(startIndex);
			startIndex = 0;
			int length = MelmeTro.OdataOps.DeleteTable.t<string, string>(path, "@", 325, 271);
			path = path.Substring(startIndex, length);
			if (remove && this.root.FJ(path) != null) {
				this.root.FR(path);
			}
			if (node.FJ(path) != null) {
				node = node.FJ(path);
			} else {
				return;
			}
			Rak attribute = this.a(node.p, text);
			if (attribute != null) {
				attribute.A = this.TypeName(type);
				return;
			}
			attribute = new Rak(text, "", "", this.TypeName(type));
			node.p.Add(attribute);
		}
		public void L(string path, string value) {
			if (value.Length == 0) {
				this.RemovePath(path);
				return;
			}
			string[] array = path.Split('/');
			RaF node = this.root;
			string text = "";
			for (int i = 0; i < array.Length; i++) {
				string part = array[i];
				// An '@' in a step splits off the attribute name, and the part before it is the
				// element name to find or create.
				if (MelmeTro.OdataOps.DeleteTable.t<string, string>(part, "@", 833, 779) > 0) {
					text = part.Substring(MelmeTro.OdataOps.DeleteTable.t<string, string>(part, "@", 36, 110) + 1);
					part = part.Substring(0, MelmeTro.OdataOps.DeleteTable.t<string, string>(part, "@", 599, 541));
				}
				if (this.FindChild(part, node) != null) {
					node = this.FindChild(part, node);
				} else {
					RaF child = new RaF();
					child.f("", part, "http://www.w3.org/2005/Atom/");
					node.E(child);
					node = node.FJ(part);
				}
			}
			if (text.Length > 0) {
				Rak attribute = null;
				attribute = this.a(node.p, text);
				if (attribute != null) {
					attribute.A = value;
					return;
				}
				attribute = new Rak(text, "", "", value);
				node.p.Add(attribute);
				return;
			}
			else
			{
				node.FI(value);
			}
		}
		/// <summary>
		/// Follows the path without creating anything and returns quietly when a step is missing. A
		/// trailing attribute is removed, and then empty elements are pruned upward. Each iteration
		/// detaches the current node only while it has no children and no attributes, so at most
		/// one node per step goes, and a parent such as author stays while it holds another child.
		/// </summary>
		private void RemovePath(string path) {
			string[] array = path.Split('/');
			RaF node = this.root;
			string attributeName = "";
			for (int i = 0; i < array.Length; i++) {
				string text = array[i];
				if (MelmeTro.OdataOps.DeleteTable.t<string, string>(text, "@", 167, 237) > 0) {
					attributeName = text.Substring(MelmeTro.OdataOps.DeleteTable.t<string, string>(text, "@", 79, 5) + 1);
					text = text.Substring(0, MelmeTro.OdataOps.DeleteTable.t<string, string>(text, "@", 802, 872));
				}
				if (node.FJ(text) != null) {
					node = node.FJ(text);
				} else {
					return;
				}
			}
			if (attributeName.Length > 0) {
				Rak attribute = null;
				attribute = this.a(node.p, attributeName);
				if (attribute == null) {
					return;
				}
				node.p.Remove(attribute);
			}
			for (int i = array.Length - 1; i >= 0; i--) {
				if (node.T() != 0 || node.p.v() != 0) {
					return;
				}
				RaF child = node;
				node = (RaF)node.Z();
				node.FF(child);
			}
		}
		/// <summary>
		/// A name such as "link[2]" picks the second child named link, counting from 1 in child
		/// order, and appends new link elements with an empty namespace until that position exists.
		/// A name without '[' uses a plain FJ lookup, which may return null.
		/// </summary>
		private RaF FindChild(string name, RaF parent) {
			if (MelmeTro.OdataOps.DeleteTable.t<string, string>(name, "[", 260, 334) > -1) {
				string text = TextByteUtil.Sk(name, 0, MelmeTro.OdataOps.DeleteTable.t<string, string>(name, "[", 868, 814));
				int i = 1;
				int position = aR.h<string>(TextByteUtil.Sk(name, MelmeTro.OdataOps.DeleteTable.t<string, string>(name, "[", 583, 525) + 1, name.Length - 1), 'ò', '\u0094');
				bool flag = false;
				for (int j = 0; j < parent.T(); j++) {
					RaF child = parent.FG(j) as RaF;
					if (child.m(text)) {
						if (i == position) {
							flag = true;
							parent = child;
							break;
						}
						i++;
					}
				}
				// For position 3 with one existing link, i reaches 2 after the scan, so two
				// elements are appended and the last one is returned. For a position below 1,
				// nothing is created and null is returned.
				if (!flag) {
					RaF created = null;
					while (i <= position) {
						created = new RaF();
						created.f("", text, "");
						parent.E(created);
						i++;
					}
					parent = created;
				}
			}
			else
			{
				parent = parent.FJ(name);
			}
			return parent;
		}
		/// <summary>
		/// Writes the root's children in two passes, non-entry elements first and entry elements
		/// second, so feed metadata precedes entries whatever order they were added in. The root
		/// element itself is not written.
		/// </summary>
		public void vE(ByteArrayBuilder writer) {
			this.WriteElements(this.root, writer, "\t", false);
			this.WriteElements(this.root, writer, "\t", true);
		}
		private void WriteElements(RaF parent, ByteArrayBuilder writer, string indent, bool entries) {
			for (int i = 0; i < parent.T(); i++) {
				RaF child = parent.FG(i) as RaF;
				// The entry filtering applies only to direct children of the root; deeper levels
				// are written in full on either pass.
				if (parent != this.root || entries || !TextByteUtil.Be(EntryName, child.J())) {
					if (parent != this.root || !entries || TextByteUtil.Be(EntryName, child.J())) {
						writer.g("\r\n" + indent + "<" + child.J());
						for (int j = 0; j < child.p.v(); j++) {
							Rak attribute = (Rak)child.p.i(j);
							// An attribute with a prefix is written as prefix:name, and its value
							// is escaped with double quotes turned into &quot;.
							string text = attribute.X().Length > 0 ? RvB.J<string, string, string>(attribute.X(), ":", attribute.y(), 'Ƀ', 629) : attribute.y();
							writer.g(" " + text + "=\"" + Escape(attribute.C(), true) + "\"");
						}
						// An element with no children and empty text is self-closed. One with
						// children gets its closing tag on a new indented line, while text content
						// closes on the same line.
						if (child.T() == 0 && child.FJ().Length == 0) {
							writer.g("/>");
						}
						else
						{
							writer.g(">");
							if (child.T() > 0) {
								this.WriteElements(child, writer, indent + "\t", entries);
								writer.g("\r\n" + indent + "</" + child.J() + ">");
							}
							else if (child.FJ().Length > 0)
							{
								this.WriteContent(child, writer);
								writer.g("</" + child.J() + ">");
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Text and html content are escaped as plain text. Xhtml content is written raw and
		/// wrapped in an XHTML-namespace div when "div" is absent or a '&gt;' comes before the
		/// first "div". For "&lt;div&gt;x&lt;/div&gt;", '&gt;' is at 4 and "div" at 1, so it is not
		/// wrapped; "&lt;p&gt;div&lt;/p&gt;" is wrapped.
		/// </summary>
		private void WriteContent(RaF element, ByteArrayBuilder writer) {
			if (this.a(element.p, "type") == null) {
				writer.g(Escape(element.FJ(), false));
				return;
			}
			string text = this.a(element.p, "type").C();
			switch (this.ParseType(text)) {
			case 0:
			case 1:
				writer.g(Escape(element.FJ(), false));
				return;
			case 2:
			{
				string content = element.FJ();
				if (MelmeTro.OdataOps.DeleteTable.t<string, string>(content, "div", 675, 745) < 0 || MelmeTro.OdataOps.DeleteTable.t<string, string>(content, ">", 548, 622) < MelmeTro.OdataOps.DeleteTable.t<string, string>(content, "div", 134, 204)) {
					content = RvB.J<string, string, string>("<div xmlns=\"http://www.w3.org/1999/xhtml\">", content, "</div>", 'ϫ', 989);
				}
				writer.g(content);
				return;
			}
			}
			writer.g(element.FJ());
		}
		/// <summary>
		/// Always replaces &lt;, &gt; and &amp;, and replaces the double quote only when quotes is
		/// true, which is the attribute-value case; every other character is copied unchanged.
		/// </summary>
		private static string Escape(string text, bool quotes) {
			Riw builder = new Riw();
			for (int i = 0; i < text.Length; i++) {
				char ch = RBg.m<string>(text, i, 'ȿ', 'ȳ');
				switch (ch) {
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
					if (quotes) {
						builder.Fz("&quot;");
					} else {
						builder.Fz(ch);
					}
					break;
				default:
					builder.Fz(ch);
					break;
				}
			}
			return builder.B();
		}
		/// <summary>
		/// Maps codes 0, 1 and 2 to the Atom type names text, html and xhtml, and any other code to
		/// an empty string.
		/// </summary>
		private string TypeName(int type) {
			int num = type;
			string result;
			switch (num) {
			case 0:
				result = "text";
				break;
			case 1:
				result = "html";
				break;
			case 2:
				result = "xhtml";
				break;
			default:
				result = "";
				break;
			}
			return result;
		}
		/// <summary>
		/// Turns an attribute value back into a type code for the getters and WriteContent;
		/// anything unmatched reads as 0, the text code.
		/// </summary>
		private int ParseType(string type) {
			int result;
			if (TextByteUtil.Be(type, "")) {
				result = 1;
			}
			else if (TextByteUtil.Be(type, ""))
			{
				result = 2;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// MemberwiseClone is shallow, so the copy shares the same root tree, and path setters on
		/// either object change both.
		/// </summary>
		public override object Clone() {
			object obj = this.MemberwiseClone();
			return obj;
		}
		/// <summary>
		/// Runs a state machine whose transitions depend on the two arguments and on values in
		/// shared tables. It returns whatever result holds when state 3 is reached: 0, 6 or the
		/// stream's Length.
		/// </summary>
		internal static long r<T0>(T0 stream, char first, short second) where T0 : System.IO.Stream {
			long result = 0L;
			int step = 0;
			int left = 0;
			int right = 0;
			char[] keyChars = npL.P;
			char[] stateChars = ndg.Dc;
			byte[] stateBytes = FvF.e;
			byte[] table = ETd.gW.DI;
			int state = 8;
			while (true) {
				switch (state) {
				case 0:
					result = 6L;
					state = 1;
					break;
				case 1:
					step++;
					left = 3556;
					right = 809;
					state = 7;
					break;
				case 2:
				case 5:
					// When this expression is nonzero the next state is 0, which sets result to 6;
					// the other branch takes its target from a table value.
					state = ((second ^ first) - 32 ^ step) == 0 ? stateChars[414] - 510 : 0;
					break;
				case 3:
					return result;
				case 6:
					result = stream.Length;
					state = 1;
					break;
				case 7:
					state = 889 < left / 4 - right ? table[155] - 127 : stateBytes[106] - stateBytes[104];
					break;
				case 10:
					state = 2;
					break;
				default:
					step = 0;
					state = keyChars[321] - 14539;
					break;
				}
			}
		}
		/// <summary>
		/// Runs a state machine that either reads socket.RemoteEndPoint or sets null and moves on
		/// through a table value. It returns the end point held when state 1 is reached.
		/// </summary>
		internal static System.Net.EndPoint m<T0>(T0 socket, short first, int second) where T0 : System.Net.Sockets.Socket {
			System.Net.EndPoint endPoint = null;
			int step = 0;
			int value = 0;
			byte[] table = ETd.gW.DI;
			int state = 5;
			while (true) {
				switch (state) {
				case 0:
				case 6:
					state = 10;
					break;
				case 1:
					return endPoint;
				case 2:
					value = first + value;
					state = 7;
					break;
				case 3:
					step++;
					value = first * first;
					state = 2;
					break;
				case 4:
					endPoint = socket.RemoteEndPoint;
					state = 3;
					break;
				case 7:
					// The exit to state 1 is taken when first * first + first is even, which holds
					// for every short first, so reading the end point always leads to a return.
					state = value % 2 == 0 ? 1 : 10;
					break;
				case 8:
				case 9:
					endPoint = null;
					state = table[61] / 7;
					break;
				case 10:
					state = ((second ^ first) - 117 ^ step) == 0 ? 4 : 8;
					break;
				default:
					step = 0;
					state = 10;
					break;
				}
			}
		}
	}
}
