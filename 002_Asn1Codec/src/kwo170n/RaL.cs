/*
 * Writes XML-style markup (start and end tags, attributes, escaped text, comments, raw text and a
 * declaration) with line breaks and indentation. Output goes to a file opened on the first node,
 * or to a stream given through w; if neither is set, it goes into an in-memory byte buffer that y
 * returns. Every public write passes through BeginNode, which uses the previous node kind in
 * state.k to reject misplaced nodes and to finish any start tag still open for attributes. A stack
 * of RYp elements holds the open elements and their namespace mappings, which CloseStartTag writes
 * as xmlns attributes.
 */
using System;
using System.IO;
namespace kwo170n
{
	internal sealed partial class RaL : RdS
	{
		/// <summary>
		/// x and q equal the codes 401 and 402 that are thrown below for misplaced nodes and
		/// invalid names.
		/// </summary>
		public const int idl = 400;
		public const int x = 401;
		public const int q = 402;
		/// <summary>
		/// These values match the node kinds that BeginNode receives and stores in state.k: 1 start
		/// tag, 2 end tag, 3 attribute, 4 text, 5 comment, 6 section, 7 declaration, 8 raw. 0 means
		/// no node has been written since the last reset.
		/// </summary>
		private const int StateNone = 0;
		private const int StateStartElement = 1;
		private const int StateEndElement = 2;
		private const int StateAttribute = 3;
		private const int StateText = 4;
		private const int StateComment = 5;
		private const int StateEvdeFen = 6;
		private const int StateDeclaration = 7;
		private const int StateRaw = 8;
		private string filePath;
		private string newLine;
		private StreamWrapperBase output;
		private bool closeStream;
		private ByteArrayBuilder buffer;
		private VectorStack elements;
		/// <summary>
		/// Number of open start tags; WriteIndent writes the indent string this many times.
		/// </summary>
		private int depth;
		/// <summary>
		/// Becomes true with the first byte written to the current target, so the first node gets
		/// no leading line break.
		/// </summary>
		private bool hasOutput;
		private W state;
		/// <summary>
		/// If ab is an RYu, it receives the calls passed to YI. The defaults are tab indentation,
		/// CRLF line ends, double quotes, and closing any stream taken from w.
		/// </summary>
		public RaL(object ab, object ac) : base(ac)
		{
			this.state = new W();
			this.filePath = "";
			this.state.y = "\t";
			this.newLine = "\r\n";
			this.state.A = null;
			this.output = null;
			this.closeStream = true;
			this.state.der = true;
			this.buffer = new ByteArrayBuilder();
			this.elements = new VectorStack();
			this.state.k = 0;
			this.depth = 0;
			this.state.t = '"';
			this.hasOutput = false;
			bool flag = ab is RYu;
			if (flag)
			{
				this.state.d = (ab as RYu);
			}
			this.L("utf-8");
		}

		public void K(object ab)
		{
			bool flag = ab is RYu;
			if (flag)
			{
				this.state.d = (ab as RYu);
			}
		}

		public string a()
		{
			return this.filePath;
		}

		/// <summary>
		/// A path that passes the aR.h check drops any stream set by w, and w with a stream clears
		/// the path; BeginNode checks the path first.
		/// </summary>
		public void u(string ab)
		{
			this.filePath = ((ab != null) ? ab : "");
			bool flag = aR.h<string>(this.filePath, '\u0017', 'r') > 0;
			if (flag)
			{
				this.state.A = null;
			}
		}

		public string L()
		{
			return this.state.y;
		}

		public void X(string ab)
		{
			this.state.y = ((ab != null) ? ab : "");
		}

		public string i()
		{
			return this.newLine;
		}

		public void S(string ab)
		{
			this.newLine = ((ab != null) ? ab : "");
		}

		public bool f()
		{
			return this.closeStream;
		}

		public void v(bool ab)
		{
			this.closeStream = ab;
		}

		public char v()
		{
			return this.state.t;
		}

		public void g(char ab)
		{
			this.state.t = ab;
		}

		public byte[] y()
		{
			return (this.buffer.D() as byte[]);
		}

		public int P()
		{
			return this.elements.J();
		}

		/// <summary>
		/// Reads or sets a named option. When ab.a() is true, the current CloseStream or QuoteChar
		/// value is returned as text; otherwise the value carried by ab is applied and "" is
		/// returned. Other names go to the base class.
		/// </summary>
		protected internal override string dx(RTZ ab)
		{
			string result;
			bool flag = ab.y("CloseStream");
			if (flag)
			{
				bool flag2 = ab.a();
				if (flag2)
				{
					result = ConcatProxy.K<object, object>("", this.f(), 'γ', 'ό');
					return result;
				}
				this.v(ab.B());
			}
			else
			{
				bool flag3 = ab.y("QuoteChar");
				if (flag3)
				{
					bool flag4 = ab.a();
					if (flag4)
					{
						result = ConcatProxy.K<object, object>("", this.v(), '˙', 'ʦ');
						return result;
					}
					this.g(RBg.m<string>(ab.C(), 0, 'ȿ', 'ȳ'));
				}
				else
				{
					result = base.dx(ab);
					return result;
				}
			}
			result = "";
			return result;
		}

		/// <summary>
		/// Readies the writer for reuse: it closes the output while ignoring CodedException, calls
		/// y on the byte buffer and N on the element stack, and zeroes the node kind, depth and
		/// hasOutput.
		/// </summary>
		public void r()
		{
			try
			{
				this.CloseOutput();
			}
			catch (CodedException)
			{
			}
			this.buffer.y();
			this.elements.N();
			this.state.k = 0;
			this.depth = 0;
			this.hasOutput = false;
		}

		/// <summary>
		/// Ends every open element, then closes the output even if an end tag threw, and rethrows
		/// that exception only after cleanup. The byte buffer is not touched, so y still returns
		/// what was written to memory.
		/// </summary>
		public void m()
		{
			CodedException ex = null;
			try
			{
				while (this.elements.J() > 0)
				{
					this.Q();
				}
			}
			catch (CodedException caught)
			{
				ex = caught;
			}
			this.CloseOutput();
			this.elements.N();
			this.state.k = 0;
			this.depth = 0;
			if (ex != null)
			{
				throw ex;
			}
		}

		/// <summary>
		/// The stream is adopted at the next BeginNode only while no output is open and the path is
		/// empty. It is closed at the end only if closeStream was true at that moment.
		/// </summary>
		public void w(StreamWrapperBase ab)
		{
			this.state.A = ab;
			bool flag = this.state.A != null;
			if (flag)
			{
				this.filePath = "";
			}
		}

		/// <summary>
		/// Calls bV on the stream from w and turns IOException into CodedException; if no stream
		/// was set, nothing happens.
		/// </summary>
		public void J()
		{
			bool flag = this.state.A != null;
			if (flag)
			{
				try
				{
					this.state.A.bV();
				}
				catch (IOException ex)
				{
					throw new CodedException(ex);
				}
			}
		}

		/// <summary>
		/// Example: f("p:item", "urn:x") writes "&lt;p:item". Unless an open element already maps p
		/// to urn:x, it also records the mapping, so CloseStartTag adds xmlns:p="urn:x".
		/// </summary>
		public void f(string ab, string ac)
		{
			string[] array = new string[1];
			string[] array2 = new string[1];
			this.SplitName(ab, array2, array);
			this.BeginNode(1);
			RYp element = new RYp(array2[0], array[0], ac);
			// The first element gets an empty-prefix, empty-URI mapping that is already marked as
			// written. An unprefixed element with no namespace therefore finds it and needs no
			// xmlns="" declaration.
			bool flag = this.elements.w();
			if (flag)
			{
				element.v("", "").L(true);
			}
			// The element is pushed before FindNamespace runs, so its own mappings are part of the
			// search.
			this.elements.a(element);
			bool flag2 = this.FindNamespace(array2[0], ac, true) == null;
			if (flag2)
			{
				element.v(array2[0], ac);
			}
			this.WriteRaw(TwoPartConcatProxy.B<string, string>("<", ab, 'ʌ', 668));
		}

		/// <summary>
		/// Ends the innermost element: a start tag that is still open becomes " /&gt;"; otherwise
		/// an indented "&lt;/name&gt;" is written. The element is then popped.
		/// </summary>
		public void Q()
		{
			this.BeginNode(2);
			this.elements.Q();
		}

		/// <summary>
		/// Writes an element that holds only text. When Q skips the text, the result is a
		/// self-closing tag such as &lt;a /&gt;.
		/// </summary>
		public void f(string ab, string ac, string ae)
		{
			this.f(ab, ac);
			this.Q(ae);
			this.Q();
		}

		/// <summary>
		/// Writes attribute ab with value ae in namespace ac, and only while a start tag is open.
		/// xml-prefixed names are written as given. xmlns and xmlns:p become mappings on the
		/// current element rather than direct output.
		/// </summary>
		public void P(string ab, string ac, string ae)
		{
			string[] array = new string[1];
			string[] array2 = new string[1];
			this.SplitName(ab, array2, array);
			this.BeginNode(3);
			bool flag = this.IsXmlPrefix(array2[0], array[0]);
			if (flag)
			{
				this.WriteRaw(RvB.J<string, string, string>(" ", ab, "=", '\u030E', 824));
				this.WriteQuoted(ae);
			}
			else
			{
				// For "xmlns:p", array[0] holds "p"; for a bare "xmlns", IsNamespaceDeclaration
				// sets it to "", the default namespace.
				bool flag2 = this.IsNamespaceDeclaration(array2, array);
				if (flag2)
				{
					bool flag3 = this.FindNamespace(array[0], ae, true) == null;
					if (flag3)
					{
						((RYp)this.elements.T()).v(array[0], ae);
					}
				}
				else
				{
					this.WriteRaw(RvB.J<string, string, string>(" ", ab, "=", 'ʕ', 675));
					this.WriteQuoted(ae);
					bool flag4 = this.IsEmpty(array2[0]) && this.IsEmpty(ac);
					if (!flag4)
					{
						// An attribute with a URI but no prefix uses the current element's prefix
						// p for its mapping.
						bool flag5 = this.IsEmpty(array2[0]);
						if (flag5)
						{
							array2[0] = ((RYp)this.elements.T()).p;
						}
						// Passing false makes FindNamespace throw when the element at index 0 maps
						// this prefix to a different URI.
						bool flag6 = this.FindNamespace(array2[0], ac, false) == null;
						if (flag6)
						{
							((RYp)this.elements.T()).v(array2[0], ac);
						}
					}
				}
			}
		}

		/// <summary>
		/// Escaped text; null is ignored. BeginNode marks the element as holding text, which stops
		/// indentation inside it.
		/// </summary>
		public void Q(string ab)
		{
			bool flag = ab != null && aR.h<string>(ab, '˻', 'ʞ') > 0;
			if (flag)
			{
				this.BeginNode(4);
				this.Write(ab, true);
			}
		}

		/// <summary>
		/// Writes ab unescaped as node kind 8. This kind is also allowed when no element is open.
		/// </summary>
		public void r(string ab)
		{
			bool flag = ab != null && aR.h<string>(ab, 'Ⱦ', 'ɛ') > 0;
			if (flag)
			{
				this.BeginNode(8);
				this.Write(ab, false);
			}
		}

		/// <summary>
		/// The comment body is escaped, so any &lt; or &amp; in it appears as an entity.
		/// </summary>
		public void C(string ab)
		{
			bool flag = ab != null && aR.h<string>(ab, 'ʙ', '˼') > 0;
			if (flag)
			{
				this.BeginNode(5);
				this.WriteRaw("<!-- ");
				this.Write(ab, true);
				this.WriteRaw(" -->");
			}
		}

		/// <summary>
		/// Wraps ab in the section markers and writes it unescaped; like text, it stops indentation
		/// inside the current element.
		/// </summary>
		public void Z(string ab)
		{
			bool flag = ab != null && aR.h<string>(ab, 'Ι', 'ϼ') > 0;
			if (flag)
			{
				this.BeginNode(6);
				this.Write(RvB.J<string, string, string>("<![EVDEFEN[", ab, "]]>", '\u0354', 866), false);
			}
		}

		/// <summary>
		/// Adds gfz.r() as the encoding when ac is true, and standalone="yes" when ae is true.
		/// BeginNode allows this only before any node or directly after an end tag.
		/// </summary>
		public void D(string ab, bool ac, bool ae)
		{
			this.BeginNode(7);
			this.WriteRaw("<?xml version=");
			this.WriteQuoted(ab);
			bool flag = ac;
			if (flag)
			{
				this.WriteRaw(" encoding=");
				this.WriteQuoted(gfz.r());
			}
			bool flag2 = ae;
			if (flag2)
			{
				this.WriteRaw(" standalone=");
				this.WriteQuoted("yes");
			}
			this.WriteRaw("?>");
		}

		private bool IsEmpty(string value)
		{
			return value == null || aR.h<string>(value, '͊', '̯') == 0;
		}

		/// <summary>
		/// Both parts are returned through one-slot arrays. Example: "ns:item" gives "ns" and
		/// "item", and "item" gives "" and "item". ":item" (colon at index 0), or any part that
		/// fails IsValidName, throws code 402.
		/// </summary>
		private void SplitName(string name, string[] prefix, string[] localName)
		{
			prefix[0] = "";
			localName[0] = name;
			bool flag = false;
			int num = StringIndexOfProxy.V<string>(name, ':', 'ǘ', 405);
			bool flag2 = num > 0;
			if (flag2)
			{
				prefix[0] = TextByteUtil.Sk(name, 0, num);
				localName[0] = TextByteUtil.BI(name, num + 1);
				flag = (this.IsValidName(prefix[0]) && this.IsValidName(localName[0]));
			}
			else
			{
				bool flag3 = num < 0;
				if (flag3)
				{
					flag = this.IsValidName(localName[0]);
				}
			}
			bool flag4 = !flag;
			if (flag4)
			{
				throw new CodedException(402, RvB.J<string, string, string>("Invalid XML name: \"", name, "\".", 'ȏ', 569));
			}
		}

		/// <summary>
		/// The first character must be an ASCII letter or underscore. Later characters may also be
		/// digits, '-', '.', '·' or any character RnZ.d accepts. Example: "_a-1" passes and "1a"
		/// fails.
		/// </summary>
		private bool IsValidName(string name)
		{
			bool result;
			bool flag = aR.h<string>(name, 'ɪ', 'ȏ') == 0;
			if (flag)
			{
				result = false;
			}
			else
			{
				bool flag2 = !this.IsNameStartChar(RBg.m<string>(name, 0, 'ı', 'Ľ'));
				if (flag2)
				{
					result = false;
				}
				else
				{
					for (int i = 1; i < name.Length; i++)
					{
						char ch = RBg.m<string>(name, i, '`', 'l');
						bool valid = this.IsNameStartChar(ch)
							|| ch == '-' || ch == '.'
							|| (ch >= '0' && ch <= '9')
							|| ch == '·'
							|| RnZ.d(ch, 228, 'Î');
						if (!valid)
						{
							return false;
						}
					}
					result = true;
				}
			}
			return result;
		}

		private bool IsNameStartChar(char ch)
		{
			bool result;
			bool flag = (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || ch == '_';
			if (flag)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		private bool IsNamespaceDeclaration(string[] prefix, string[] localName)
		{
			if (StringEqualsProxy.Q<string, string>(prefix[0], "xmlns", 964, 1022))
			{
				return true;
			}
			if (aR.h<string>(prefix[0], '¬', 'É') == 0 && StringEqualsProxy.Q<string, string>(localName[0], "xmlns", 833, 891))
			{
				localName[0] = "";
				return true;
			}
			return false;
		}

		private bool IsXmlPrefix(string prefix, string localName)
		{
			return StringEqualsProxy.Q<string, string>(prefix, "xml", 246, 204);
		}

		/// <summary>
		/// Opens the output on first use. A path opens a file that is always closed at the end.
		/// Otherwise a stream from w is used and closed only if closeStream allows. With neither,
		/// output stays null and bytes go to the buffer. A start tag stays open while state.k is 1
		/// or 3, so attributes may follow. Any later node closes it with "&gt;", except an end tag,
		/// which closes it with " /&gt;".
		/// </summary>
		private void BeginNode(int node)
		{
			bool flag = this.output == null;
			if (flag)
			{
				bool flag2 = aR.h<string>(this.filePath, 'Η', 'ϲ') > 0;
				if (flag2)
				{
					try
					{
						this.output = new RCd(new RiM(this.filePath));
						this.state.der = true;
						this.hasOutput = false;
					}
					catch (IOException)
					{
						string message = RvB.J<string, string, string>("Cannot open file \"", this.filePath, "\".", '\r', 59);
						throw new CodedException(ComponentCore.s, message);
					}
				}
				else
				{
					bool flag3 = this.state.A != null;
					if (flag3)
					{
						this.output = this.state.A;
						this.state.der = this.closeStream;
						this.hasOutput = false;
					}
				}
			}
			RYp top = this.elements.w() ? null : ((RYp)this.elements.T());
			int num = node;
			switch (num)
			{
				case 1:
				{
					bool flag4 = this.state.k == 1 || this.state.k == 3;
					if (flag4)
					{
						this.CloseStartTag(false);
					}
					// Indenting before depth++ puts a start tag at its parent's depth. Case 2
					// decrements first, so the end tag lines up with its start tag.
					this.WriteIndent();
					this.depth++;
					break;
				}
				case 2:
				{
					bool flag5 = this.elements.w();
					if (flag5)
					{
						throw new CodedException(401, "No elements are currently open.");
					}
					bool flag6 = this.state.k == 1 || this.state.k == 3;
					if (flag6)
					{
						this.CloseStartTag(true);
						this.depth--;
					}
					else
					{
						this.depth--;
						this.WriteIndent();
						this.WriteRaw(RvB.J<string, string, string>("</", top.Q(), ">", 'o', 89));
					}
					break;
				}
				case 3:
				{
					bool flag7 = this.state.k != 1 && this.state.k != 3;
					if (flag7)
					{
						throw new CodedException(401, "Attributes cannot be written at this time.");
					}
					break;
				}
				case 4:
				{
					bool flag8 = this.elements.w();
					if (flag8)
					{
						throw new CodedException(401, "Can't write content text here.");
					}
					bool flag9 = this.state.k == 1 || this.state.k == 3;
					if (flag9)
					{
						this.CloseStartTag(false);
					}
					// While hzz is set on the top element, WriteIndent adds no line breaks or
					// indentation, so the spacing of mixed text and tags is left alone.
					top.hzz = true;
					break;
				}
				case 5:
				{
					bool flag10 = this.state.k == 1 || this.state.k == 3;
					if (flag10)
					{
						this.CloseStartTag(false);
					}
					this.WriteIndent();
					break;
				}
				case 6:
				{
					bool flag11 = this.state.k == 1 || this.state.k == 3;
					if (flag11)
					{
						this.CloseStartTag(false);
					}
					top.hzz = true;
					break;
				}
				case 7:
				{
					bool flag12 = this.state.k != 0 && this.state.k != 2;
					if (flag12)
					{
						throw new CodedException(401, "Cannot write an XML declaration at this time.");
					}
					break;
				}
				case 8:
				{
					bool flag13 = this.state.k == 1 || this.state.k == 3;
					if (flag13)
					{
						this.CloseStartTag(false);
					}
					bool flag14 = top != null;
					if (flag14)
					{
						top.hzz = true;
					}
					break;
				}
			}
			this.state.k = node;
		}

		/// <summary>
		/// Writes each of the top element's mappings that is not yet marked as written, then marks
		/// it. Example: prefix "p" with URI "u" gives xmlns:p="u", and an empty prefix gives
		/// xmlns="u".
		/// </summary>
		private void CloseStartTag(bool empty)
		{
			RYp element = (RYp)this.elements.T();
			for (int i = 0; i < element.T.v(); i++)
			{
				Rag mapping = (Rag)element.T.r(i);
				bool flag = !mapping.E();
				if (flag)
				{
					mapping.L(true);
					this.WriteRaw(" xmlns");
					bool flag2 = aR.h<string>(mapping.K(), 'ơ', 'Ǆ') > 0;
					if (flag2)
					{
						this.WriteRaw(TwoPartConcatProxy.B<string, string>(":", mapping.K(), '\u0001', 17));
					}
					this.WriteRaw("=");
					this.WriteQuoted(mapping.f());
				}
			}
			this.WriteRaw(empty ? " />" : ">");
		}

		/// <summary>
		/// Stops at the first open element, in elements.m order, that maps prefix. If the URI
		/// matches, that mapping is returned and no new declaration is needed. If it differs, null
		/// is returned so the caller declares a new mapping; a non-lenient call throws instead when
		/// that element is at index 0.
		/// </summary>
		private Rag FindNamespace(string prefix, string uri, bool lenient)
		{
			for (int i = 0; i < this.elements.J(); i++)
			{
				RYp element = (RYp)this.elements.m(i);
				RdE rdE = element.f(prefix);
				bool flag = rdE != null;
				if (flag)
				{
					bool flag2 = (rdE as Rag).u(uri);
					if (flag2)
					{
						return rdE as Rag;
					}
					bool flag3 = i != 0 || lenient;
					if (!flag3)
					{
						throw new CodedException(401, EkR.f(new string[]
						{
							"The prefix \"",
							prefix,
							"\" cannot be mapped to namespace \"",
							uri,
							"\" because it has already been mapped to \"",
							(rdE as Rag).f(),
							"\"."
						}, 'Ʌ', 611));
					}
					break;
				}
			}
			return null;
		}

		/// <summary>
		/// Example: depth 2 with a tab indent gives "\r\n\t\t". Nothing is written before the first
		/// output byte or inside an element that holds text.
		/// </summary>
		private void WriteIndent()
		{
			if (!this.hasOutput)
			{
				return;
			}
			bool flag2 = !this.elements.w();
			if (flag2)
			{
				RYp element = (RYp)this.elements.T();
				if (element.hzz)
				{
					return;
				}
			}
			bool flag3 = aR.h<string>(this.newLine, 'Ȅ', 'ɡ') > 0;
			if (flag3)
			{
				this.WriteRaw(this.newLine);
			}
			bool flag4 = aR.h<string>(this.state.y, 'Ο', 'Ϻ') > 0;
			if (flag4)
			{
				for (int i = 0; i < this.depth; i++)
				{
					this.WriteRaw(this.state.y);
				}
			}
		}

		/// <summary>
		/// Escape handles both quote kinds, so the value is correct whichever quote character is
		/// set.
		/// </summary>
		private void WriteQuoted(string value)
		{
			this.WriteRaw(StringConcatProxy.K<object, object, object>(this.state.t, this.Escape(value), this.state.t, '\u035D', 781));
		}

		private void WriteRaw(string text)
		{
			this.Write(text, false);
		}

		private void Write(string text, bool escape)
		{
			bool flag = text != null && aR.h<string>(text, 'ű', 'Ĕ') > 0;
			if (flag)
			{
				string value = escape ? this.Escape(text) : text;
				this.WriteBytes(gfz.S(value));
			}
		}

		/// <summary>
		/// hasOutput is set even when the bytes go to the buffer, so indentation starts after the
		/// first node in either mode.
		/// </summary>
		private void WriteBytes(byte[] data)
		{
			this.hasOutput = true;
			bool flag = this.output != null;
			if (flag)
			{
				try
				{
					this.output.ck(data, 0, data.Length);
				}
				catch (IOException ex)
				{
					throw new CodedException(ex);
				}
			}
			else
			{
				this.buffer.m(data);
			}
		}

		/// <summary>
		/// Closes the target only when state.der says this writer owns it, and ignores IOException.
		/// The stream from w is forgotten in every case, so a later node reopens the path if one is
		/// set, or writes to the buffer.
		/// </summary>
		private void CloseOutput()
		{
			bool flag = this.state.der && this.output != null;
			if (flag)
			{
				try
				{
					this.output.bF();
				}
				catch (IOException)
				{
				}
			}
			this.output = null;
			this.state.A = null;
			this.hasOutput = false;
		}

		/// <summary>
		/// &amp; must be replaced first; otherwise "&lt;" turned into "&amp;lt;" would become
		/// "&amp;amp;lt;".
		/// </summary>
		private string Escape(string text)
		{
			text = jO.G<string, string, string>(text, "&", "&amp;", 186, '¥');
			text = jO.G<string, string, string>(text, "<", "&lt;", 256, 'ğ');
			text = jO.G<string, string, string>(text, ">", "&gt;", 968, 'ϗ');
			text = jO.G<string, string, string>(text, "\"", "&quot;", 468, 'ǋ');
			text = text.Replace("'", "&apos;");
			return text;
		}

		/// <summary>
		/// Without an RYu from the constructor or K, the call does nothing.
		/// </summary>
		public override void YI(int ab, string ac)
		{
			bool flag = this.state.d != null;
			if (flag)
			{
				this.state.d.YI(ab, ac);
			}
		}
	}
}
