/*
 * Concrete node for the JSON element tree built on EaQ, adding deep copy and text output. qV
 * rebuilds a node from its kind, name, text and value kind, then recurses into each child. a
 * writes the node and, recursively, its children into an EF buffer, choosing brackets by node
 * kind: x writes "[" and l writes "{". Pretty mode adds CRLF breaks, a space after each colon and
 * two extra spaces of indent per level.
 */
namespace kwo170n
{
	internal partial class EaO : EaQ<EaO>
	{

		public EaO() : this(EaQ<EaO>.A, null, null, EaQ<EaO>.c)
		{
		}

		public EaO(int kind) : this(kind, null, null, EaQ<EaO>.c)
		{
		}

		public EaO(int kind, string name) : this(kind, name, null, EaQ<EaO>.c)
		{
		}

		public EaO(int kind, string name, string text) : this(kind, name, text, EaQ<EaO>.c)
		{
		}

		public EaO(int kind, string name, string text, int valueKind) : this(kind, name, text, valueKind, null)
		{
		}

		public EaO(int kind, string name, string text, int valueKind, T<EaO> source) : base(kind, name, text, valueKind, source)
		{
		}

		/// <summary>
		/// The copy gets no parent link; children are added with r, which does not set one either.
		/// </summary>
		public override EaO qV(EaO source)
		{
			EaO copy = new EaO(source.v(), source.L(), source.O(), source.a());
			for (int i = 0; i < source.Q().x(); i++)
			{
				copy.r(this.qV(source.f(i)));
			}
			return copy;
		}

		public void a(string indent, EF output, bool pretty)
		{
			bool hasChildren = this.Q().x() > 0;
			string newLine = pretty ? "\r\n" : "";
			// A line break is written only when output already holds text, so the first node gets
			// none.
			if (output.x > 0)
			{
				output.l(newLine);
			}
			// A nameless node of kind A is written as indent plus its rendered text, with no key.
			if (this.v() == EaQ<EaO>.A && StringTools.jd(this.L()))
			{
				output.l(indent);
				output.l(this.S());
			}
			else
			{
				if (output.x > 0)
				{
					// Container nodes get no key when their name fails the aR.h check or their
					// parent has kind x. The name ~empty~ is written as an empty key.
					if ((this.v() == EaQ<EaO>.l || this.v() == EaQ<EaO>.x) && (aR.h<string>(this.L(), '\u00CA', '\u00AF') == 0 || (this.i() != null && this.i().v() == EaQ<EaO>.x)))
					{
						output.l(indent);
					}
					else
					{
						output.l(indent).l("\"");
						if (!StringEqualsProxy.Q<string, string>(this.L(), "~empty~", 88, 98))
						{
							output.l(this.L());
						}
						output.l("\":");
						if (pretty)
						{
							output.l(" ");
						}
					}
				}
				if (this.v() == EaQ<EaO>.x)
				{
					output.l("[");
				}
				else if (this.v() == EaQ<EaO>.l)
				{
					output.l("{");
				}
				// For a leaf, rendered text is written only for kind A or non-null text. An x node
				// closes here only when its text is empty. An l node closes when its text is empty
				// or the '}' lookup is not at the last position.
				if (!hasChildren)
				{
					if (this.v() == EaQ<EaO>.A || this.O() != null)
					{
						output.l(this.S());
					}
					if (this.v() == EaQ<EaO>.x && StringTools.jd(this.O()))
					{
						output.l("]");
					}
					else if (this.v() == EaQ<EaO>.l && (StringTools.jd(this.O()) || CharIndexOfProxy.o<string>(this.O(), '}', 990, 1003) != aR.h<string>(this.O(), '\u013F', '\u015A') - 1))
					{
						output.l("}");
					}
				}
				else
				{
					for (int i = 0; i < this.Q().x(); i++)
					{
						if (i > 0)
						{
							output.l(",");
						}
						if (!pretty)
						{
							this.f(i).a("", output, pretty);
						}
						else
						{
							this.f(i).a(TwoPartConcatProxy.B<string, string>(indent, "  ", '\u0120', 304), output, pretty);
						}
					}
					if (this.v() == EaQ<EaO>.x)
					{
						output.l(newLine).l(indent).l("]");
					}
					else if (this.v() == EaQ<EaO>.l || hasChildren)
					{
						output.l(newLine).l(indent).l("}");
					}
				}
			}
		}
	}
}
