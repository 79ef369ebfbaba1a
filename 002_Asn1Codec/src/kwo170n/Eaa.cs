/*
 * Standalone JSON element with a name, content text, a type code from 0 to 5 and a child list,
 * partly held in a GroupingExpression.a state object. K writes it recursively into an EF buffer.
 * Elements named "Row" write no key of their own, and a parent that is not type D and whose first
 * child is a Row writes "[...]". Type D pairs with "{", type h with empty content pairs with "[",
 * and X renders leaf content.
 */
namespace kwo170n
{
	internal class Eaa
	{
		public static int t = 0;

		public static int fii = 1;

		public static int P = 2;

		public static int W = 3;

		public static int D = 4;

		public static int h = 5;

		private string content;

		/// <summary>
		/// state.i holds the name, state.j the children and state.l the type code.
		/// </summary>
		private GroupingExpression.a state = new GroupingExpression.a();

		public Eaa() : this(null, null, Eaa.W, null)
		{
		}

		public Eaa(string name) : this(name, null, Eaa.W, null)
		{
		}

		public Eaa(string name, string text) : this(name, text, Eaa.W, null)
		{
		}

		public Eaa(string name, string text, int type) : this(name, text, type, null)
		{
		}

		public Eaa(string name, int type, p children) : this(name, null, type, children)
		{
		}

		/// <summary>
		/// Passing a non-empty child list together with a name that StringTools.jd flags throws; a
		/// null list gets a new empty p.
		/// </summary>
		public Eaa(string name, string text, int type, p children)
		{
			this.f(name);
			this.K(text);
			this.E(type);
			if (children == null)
			{
				this.state.j = new p();
			}
			else
			{
				if (StringTools.jd(name) && children.R() > 0)
				{
					throw new ua("JsonElement Error", "You must specify an element name.");
				}
				this.state.j = children;
			}
		}

		public string K()
		{
			return this.state.i as string;
		}

		/// <summary>
		/// Rejects a flagged name once a child list exists; otherwise such names are stored as "".
		/// </summary>
		public void f(string name)
		{
			if (this.state.j != null && StringTools.jd(name))
			{
				throw new ua("JsonElement Error", "You must specify an element name.");
			}
			if (StringTools.jd(name))
			{
				this.state.i = "";
			}
			else
			{
				this.state.i = name;
			}
		}

		public string u()
		{
			return this.content;
		}

		/// <summary>
		/// Text of type t is passed through StringTools.jn unless empty, and an empty t or W text is
		/// written as a pair of quotes so the output stays valid.
		/// </summary>
		public string X()
		{
			object result;
			if (this.state.l == Eaa.t && !StringTools.jd(this.content))
			{
				result = StringTools.jn(this.content);
			}
			else if ((this.state.l == Eaa.t || this.state.l == Eaa.W) && StringEqualsProxy.Q<string, string>("", this.content, 213, 239))
			{
				result = "\"\"";
			}
			else
			{
				result = this.content;
			}
			return result as string;
		}

		public void K(string text)
		{
			this.content = text;
		}

		public int S()
		{
			return this.state.l;
		}

		/// <summary>
		/// Accepts 0 to 5, the six static codes above; anything else throws and leaves the old type
		/// in place.
		/// </summary>
		public void E(int type)
		{
			if (type >= 0 && type <= 5)
			{
				this.state.l = type;
			}
			else
			{
				throw new ua("JsonElement Error", "Invalid JsonElement type.");
			}
		}

		public p v()
		{
			return this.state.j as p;
		}

		public Eaa w(int index)
		{
			return this.state.j.c(index) as Eaa;
		}

		/// <summary>
		/// Children can only be added once the element has a name, so nameless elements stay
		/// leaves.
		/// </summary>
		public void v(Eaa child)
		{
			if (StringTools.jd(this.state.i))
			{
				throw new ua("JsonElement Error", "You must specify an element name when adding children.");
			}
			ListAddProxy.R<object, System.Collections.ArrayList>(this.v(), child, 792, 891);
		}

		public void u(int index)
		{
			nZi.K<System.Collections.ArrayList, object>(this.v(), index, 99, 96);
		}

		public void g()
		{
			RXH.a<System.Collections.ArrayList>(this.v(), 630, 522);
		}

		public void K(string indent, EF output, bool pretty)
		{
			bool hasChildren = this.v().R() > 0;
			string newLine = pretty ? "\r\n" : "";
			if (output.x > 0)
			{
				output.l(newLine);
			}
			// A nameless leaf is written bare, wrapped in quotes only for type t; X is not used on
			// this path.
			if (!hasChildren && StringTools.jd(this.K()))
			{
				output.l(indent);
				if (this.S() == Eaa.t)
				{
					output.l("\"");
				}
				output.l(this.u());
				if (this.S() == Eaa.t)
				{
					output.l("\"");
				}
			}
			else
			{
				// A Row writes "[" when its first child is also a Row, "{" for type D, and
				// otherwise no bracket. In pretty mode, that last case shortens the indent and the
				// output by two through Ek.n and output.j.
				if (StringEqualsProxy.Q<string, string>(this.K(), "Row", 183, 141))
				{
					if (hasChildren && StringEqualsProxy.Q<string, string>(this.w(0).K(), "Row", 200, 242))
					{
						output.l(indent).l("[");
					}
					else if (this.S() == Eaa.D)
					{
						output.l(indent).l("{");
					}
					else if (pretty)
					{
						indent = Ek.n(indent, 2);
						output.j(output.x - 2);
					}
				}
				else
				{
					// Other elements write their key only when output already has text, so the
					// root gets none; ~empty~ becomes an empty key.
					if (output.x > 0)
					{
						output.l(indent).l("\"");
						if (!StringEqualsProxy.Q<string, string>(this.K(), "~empty~", 524, 566))
						{
							output.l(this.K());
						}
						output.l("\":");
						if (pretty)
						{
							output.l(" ");
						}
					}
					// "[" is written for type h with empty content, or for an element that is not
					// type D whose first child is a Row. "{" is written for type D with empty
					// content or content that StringIndexOfProxy.V does not report as starting
					// with '{', and for any element with children.
					if ((this.S() == Eaa.h && StringTools.jd(this.content)) || (this.S() != Eaa.D && hasChildren && StringEqualsProxy.Q<string, string>(this.w(0).K(), "Row", 418, 408)))
					{
						output.l("[");
					}
					else if ((this.S() == Eaa.D && (StringTools.jd(this.u()) || StringIndexOfProxy.V<string>(this.u(), '{', '\u0332', 895) != 0)) || hasChildren)
					{
						output.l("{");
					}
				}
				// Leaf content is rendered through X. Type h with empty content closes with "]".
				// Type D closes with "}" when its content is empty or the '}' lookup is not at the
				// last position.
				if (!hasChildren)
				{
					if (this.content != null)
					{
						output.l(this.X());
					}
					if (this.S() == Eaa.h && StringTools.jd(this.content))
					{
						output.l("]");
					}
					else if (this.S() == Eaa.D && (StringTools.jd(this.u()) || CharIndexOfProxy.o<string>(this.u(), '}', 483, 470) != aR.h<string>(this.u(), '\u02DF', '\u02BA') - 1))
					{
						output.l("}");
					}
				}
				else
				{
					for (int i = 0; i < this.v().R(); i++)
					{
						if (i > 0)
						{
							output.l(",");
						}
						if (!pretty)
						{
							this.w(i).K("", output, pretty);
						}
						else
						{
							this.w(i).K(TwoPartConcatProxy.B<string, string>(indent, "  ", '\u011A', 266), output, pretty);
						}
					}
					// hasChildren is true in this branch, so the closing tests mirror the opening
					// ones and each "[" or "{" written above gets its partner.
					if (StringEqualsProxy.Q<string, string>(this.K(), "Row", 548, 542))
					{
						if (hasChildren && StringEqualsProxy.Q<string, string>(this.w(0).K(), "Row", 451, 505))
						{
							output.l(newLine).l(indent).l("]");
						}
						else if (this.S() == Eaa.D)
						{
							output.l(newLine).l(indent).l("}");
						}
					}
					else
					{
						if ((this.S() == Eaa.h && StringTools.jd(this.content)) || (this.S() != Eaa.D && hasChildren && StringEqualsProxy.Q<string, string>(this.w(0).K(), "Row", 433, 395)))
						{
							output.l(newLine).l(indent).l("]");
						}
						else if (this.S() == Eaa.D || hasChildren)
						{
							output.l(newLine).l(indent).l("}");
						}
					}
				}
			}
		}
	}
}
