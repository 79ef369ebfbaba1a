/*
 * Generic base for tree nodes that hold a kind, name, text, value kind, child list and parent. The
 * setters check kind against e and value kind against t, and S renders the text according to the
 * value kind. The full constructor can deep-copy a source child list through the abstract qV,
 * which each subclass supplies.
 */
namespace kwo170n
{
	internal abstract class EaQ<EaB>
	{
		private int nodeKind;

		private string nodeName;

		private string nodeText;

		private int textKind;

		private T<EaB> children;

		private EaB parent;

		public abstract EaB qV(EaB p0);

		public EaQ() : this(EaQ<EaB>.A, null, null, EaQ<EaB>.c)
		{
		}

		public EaQ(int kind) : this(kind, null, null, EaQ<EaB>.c)
		{
		}

		public EaQ(int kind, string name) : this(kind, name, null, EaQ<EaB>.c)
		{
		}

		public EaQ(int kind, string name, string text) : this(kind, name, text, EaQ<EaB>.c)
		{
		}

		public EaQ(int kind, string name, string text, int valueKind) : this(kind, name, text, valueKind, null)
		{
		}

		/// <summary>
		/// qV runs from this constructor before any subclass constructor body, so an override must
		/// not depend on subclass state.
		/// </summary>
		public EaQ(int kind, string name, string text, int valueKind, T<EaB> source)
		{
			this.m(kind);
			this.S(name);
			this.E(text);
			this.g(valueKind);
			this.children = new T<EaB>();
			if (source != null)
			{
				for (int i = 0; i < source.x(); i++)
				{
					EaB copy = this.qV(source.x(i));
					ListAddProxy.R<object, System.Collections.ArrayList>(this.children, copy, 290, 321);
				}
			}
		}

		public T<EaB> Q()
		{
			return this.children as T<EaB>;
		}

		public EaB f(int index)
		{
			EaB result = this.children.x(index);
			return result;
		}

		/// <summary>
		/// Adds the child without setting its parent; call L on the child to set it.
		/// </summary>
		public void r(EaB child)
		{
			ListAddProxy.R<object, System.Collections.ArrayList>(this.Q(), child, 832, 803);
		}

		public void X(int index)
		{
			this.Q().k(index);
		}

		public void J()
		{
			RXH.a<System.Collections.ArrayList>(this.Q(), 765, 641);
		}

		public void L(EaB owner)
		{
			this.parent = owner;
		}

		public EaB i()
		{
			return this.parent;
		}

		public int v()
		{
			return this.nodeKind;
		}

		public void m(int kind)
		{
			// With EaY's values this accepts kinds 0, 1 and 2.
			if (kind < 0 || kind >= EaQ<EaB>.e)
			{
				throw new ua("JsonElement Error", "Invalid JsonElement node type.");
			}
			this.nodeKind = kind;
		}

		public string L()
		{
			return this.nodeName as string;
		}

		public void S(string name)
		{
			// Names flagged by StringTools.jd are stored as "", so L returns "" rather than null
			// for them.
			if (StringTools.jd(name))
			{
				this.nodeName = "";
			}
			else
			{
				this.nodeName = name;
			}
		}

		public string O()
		{
			return this.nodeText as string;
		}

		public string S()
		{
			object result;
			if (this.textKind == EaQ<EaB>.k || this.nodeText == null)
			{
				result = "null";
			}
			else if (this.textKind == EaQ<EaB>.I && !StringTools.jd(this.nodeText))
			{
				result = StringTools.jn(this.nodeText);
			}
			else if ((this.textKind == EaQ<EaB>.I || this.nodeKind == EaQ<EaB>.A) && StringEqualsProxy.Q<string, string>("", this.nodeText, 541, 551))
			{
				result = "\"\"";
			}
			else
			{
				result = this.nodeText;
			}
			return result as string;
		}

		public void E(string text)
		{
			this.nodeText = text;
		}

		public int a()
		{
			return this.textKind;
		}

		public void g(int valueKind)
		{
			// With EaY's values this accepts 0 through 4.
			if (valueKind < 0 || valueKind >= EaQ<EaB>.t)
			{
				throw new ua("JsonElement Error", "Invalid JsonElement value type.");
			}
			this.textKind = valueKind;
		}

		public static int A = EaY.e;

		public static int l = EaY.K;

		public static int x = EaY.j;

		public static int e = EaY.u;

		public static int c = EaY.F;

		public static int I = EaY.d;

		public static int R = EaY.o;

		public static int Y = EaY.Y;

		public static int k = EaY.M;

		public static int t = EaY.X;
	}
}
