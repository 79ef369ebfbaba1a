/*
 * Filters a stream of markup events so that only chosen subtrees reach the output, or all but
 * those subtrees do. It keeps a stack of open elements, pushed on start events and popped on end
 * events, and each element records its attributes. Every filter is updated as elements open, and
 * the first filter that matches records its text in matchedFilter. matchedFilter is cleared when
 * the element that set it closes. ShouldSkip reads matchedFilter and filterMode to decide whether
 * each event is forwarded to lh.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
namespace kwo170n
{
	internal class FkL : Fkv
	{
		[StructLayout(LayoutKind.Auto)]
		internal struct WriterState
		{
			internal bool Enabled;
			internal RTn Connection;
			internal byte[] Buffer;
			internal string Name;
			internal ByteArrayBuilder Source;
			internal ByteArrayBuilder Target;
			internal RHu Handler;
			internal bool IsOpen;
			internal StreamWrapperBase Stream;
			internal bool IsXml;
			internal bool IsStarted;
			internal RSS Settings;
			internal TlsSessionCache Encoder;
			internal string Location;
			internal bool IsTemporary;
			internal string Format;
			internal RSS Attributes;
			internal int Count;
			internal bool IsWritten;
			internal bool IsQuoted;
			internal bool IsBinary;
			internal bool IsReady;
			internal bool IsIndented;
			internal string Prefix;
			internal EYn Context;
			internal int Size;
			internal string Key;
			internal string Kind;
			internal bool KeepOpen;
		}
		[StructLayout(LayoutKind.Auto)]
		internal struct NodeEntry
		{
			internal nij Value;
		}
		private int filterMode;
		internal Fkv innerWriter;
		internal RSS currentItem;
		internal FpS pathParts;
		internal bool inFilter;
		internal int depth;
		internal bool started;
		internal FkX reader;
		internal ObjectVector items;
		internal ObjectVector attributes;
		internal FpS names;
		internal RSS lastItem;
		internal int count;
		internal int level;
		internal bool done;
		internal int position;
		/// <summary>
		/// The base constructor has already run Fx through the override. That works because Fx only
		/// touches filterMode, which is not among the collections created here.
		/// </summary>
		public FkL(object ab, object ac) : base(ab, ac)
		{
			this.elements = new ObjectVector();
			this.filters = new ObjectVector();
			this.matchedFilter = new GrowableByteBuffer();
			try
			{
				this.Fx();
			}
			catch (CodedException)
			{
			}
		}
		/// <summary>
		/// Joins the text of the filters with commas in the shared iuf buffer. With two filters
		/// whose texts are "a" and "b", this gives "a,b". The comma is added only once the buffer
		/// already holds text.
		/// </summary>
		public string m()
		{
			this.iuf.D();
			int num = 0;
			while (num < this.filters.v())
			{
				object filter = this.filters.r(num);
				if (this.iuf.O() > 0)
				{
					this.iuf.S(",");
				}
				this.iuf.S(((Fkd)filter).S());
				num++;
			}
			return (string)this.iuf.i();
		}
		public string N()
		{
			return (string)this.matchedFilter.i();
		}
		public int u()
		{
			return this.filterMode;
		}
		/// <summary>
		/// Splits the argument on commas and builds one Fkd per piece, in order, appending each to
		/// filters after the RXH call on the list.
		/// </summary>
		public void P(string ab)
		{
			object obj = new Fpv();
			this.L(ab, ",", (Fpv)obj);
			RXH.a<ArrayList>(this.filters, 314, 326);
			int num = 0;
			while (num < ((Fpv)obj).r())
			{
				Fkd fkd = new Fkd();
				fkd.T(((Fpv)obj).w(num));
				ListAddProxy.R<Fkd, ArrayList>(this.filters, fkd, 173, 206);
				num++;
			}
		}
		/// <summary>
		/// Sets the mode that ShouldSkip reads: 0 forwards only events inside a matched element, 1
		/// forwards only events outside one, and 2 or any other value forwards everything.
		/// </summary>
		public void y(int ab)
		{
			this.filterMode = ab;
		}
		public int v()
		{
			return this.elements.v();
		}
		/// <summary>
		/// Resolves the argument against the innermost open element only, writing into iuf. It
		/// returns the empty buffer text when no element is open.
		/// </summary>
		public string J(string ab)
		{
			this.iuf.D();
			if (this.elements.v() > 0)
			{
				FkE fkE = this.Q();
				fkE.C(ab, this.iuf);
			}
			return (string)this.iuf.i();
		}
		/// <summary>
		/// Walks the open elements from the innermost outward and returns the first result that T
		/// resolves. When ac is false the walk starts at the parent, so the innermost element is
		/// left out. If nothing resolves, it returns whatever iuf holds.
		/// </summary>
		public string y(string ab, bool ac)
		{
			this.iuf.D();
			int num = ac ? (this.elements.v() - 1) : (this.elements.v() - 2);
			while (num >= 0)
			{
				FkE fkE = (FkE)this.elements.r(num);
				if (fkE.T(ab, this.iuf))
				{
					return (string)this.iuf.i();
				}
				num--;
			}
			return (string)this.iuf.i();
		}
		/// <summary>
		/// Same walk as the overload above, but it starts at index ac. The caller must pass an
		/// index below the stack size.
		/// </summary>
		public string D(string ab, int ac)
		{
			this.iuf.D();
			int num = ac;
			while (num >= 0)
			{
				FkE fkE = (FkE)this.elements.r(num);
				if (fkE.T(ab, this.iuf))
				{
					return (string)this.iuf.i();
				}
				num--;
			}
			return (string)this.iuf.i();
		}
		/// <summary>
		/// Calls X on every open element from the parent of the innermost one down to the root, so
		/// the innermost element is never included.
		/// </summary>
		public void B(Fpv ab)
		{
			int num = this.elements.v() - 2;
			while (num >= 0)
			{
				FkE fkE = (FkE)this.elements.r(num);
				fkE.X(ab, true);
				num--;
			}
		}
		public FkE Q()
		{
			object result;
			if (this.elements.v() == 0)
			{
				result = null;
			}
			else
			{
				result = (FkE)this.elements.g();
			}
			return result as FkE;
		}
		/// <summary>
		/// Returns null only when the stack is empty. Otherwise ab must be a valid index.
		/// </summary>
		public FkE N(int ab)
		{
			object result;
			if (this.elements.v() == 0)
			{
				result = null;
			}
			else
			{
				result = (FkE)this.elements.r(ab);
			}
			return (FkE)result;
		}
		/// <summary>
		/// Splits the qualified name ab into prefix and local part with a. It builds ":prefix", or
		/// just ":" when there is no prefix, and resolves that key from the innermost element
		/// outward. The result is true only when the local part equals ac and ww accepts the
		/// resolved value against ae.
		/// </summary>
		public bool O(string ab, string ac, string ae)
		{
			object obj = new GrowableByteBuffer();
			object obj2 = new GrowableByteBuffer();
			object obj3 = new GrowableByteBuffer();
			this.a(ab, (GrowableByteBuffer)obj3, (GrowableByteBuffer)obj2);
			bool result;
			if (((GrowableByteBuffer)obj3).O() > 0)
			{
				((GrowableByteBuffer)obj).m(":");
				((GrowableByteBuffer)obj).S((string)(obj3 as GrowableByteBuffer).i());
			}
			else
			{
				((GrowableByteBuffer)obj).m(":");
			}
			if ((obj2 as GrowableByteBuffer).Sc(ac) && this.ww(this.y((string)(obj as GrowableByteBuffer).i(), true), ae))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		public override void Fx()
		{
			base.Fx();
			this.filterMode = 0;
		}
		/// <summary>
		/// Reads the pending element attributes and fills two parallel lists, names into ab and
		/// values into ac. A name is "prefix:local" when the prefix is non-empty, otherwise the
		/// bare local name.
		/// </summary>
		private void CollectAttributes(Fpv ab, Fpv ac)
		{
			int num = this.elementAttributes.v();
			int num2 = 0;
			while (num2 < num)
			{
				GrowableByteBuffer fpd = new GrowableByteBuffer();
				Rak rak = (Rak)this.elementAttributes.r(num2);
				string prefix = rak.X() as string;
				string text = (string)rak.y();
				string text2 = rak.C() as string;
				fpd.m(prefix);
				if (fpd.O() > 0)
				{
					fpd.S(":");
				}
				fpd.S(text);
				ab.C((string)fpd.i());
				ac.C(text2);
				num2++;
			}
		}
		/// <summary>
		/// Attributes whose names pass wj against "xmlns" go to m on the element, and all others go
		/// to g, keeping their original order.
		/// </summary>
		private void ApplyAttributes(FkE ab, string ac)
		{
			object obj = new Fpv();
			object obj2 = new Fpv();
			ab.y(ac);
			this.CollectAttributes((Fpv)obj, (Fpv)obj2);
			int num = 0;
			while (num < ((Fpv)obj).r())
			{
				object left = ((Fpv)obj).w(num);
				object right = ((Fpv)obj2).w(num);
				if (this.wj(left as string, "xmlns"))
				{
					ab.m(left as string, right as string);
				}
				else
				{
					ab.g((string)left, right as string);
				}
				num++;
			}
		}
		/// <summary>
		/// Every filter is updated with the new element and its parent (null at the root) before
		/// any match is tested. This lets filters track depth even while a match is active. When
		/// matchedFilter already holds text, nested elements cannot start a new match. Otherwise
		/// the first filter in list order whose B accepts the element wins.
		/// </summary>
		private bool MatchFilters(FkE ab)
		{
			int num = 0;
			while (num < this.filters.v())
			{
				FkE parent;
				if (this.elements.v() < 2)
				{
					parent = null;
				}
				else
				{
					parent = (FkE)this.elements.r(this.elements.v() - 2);
				}
				Fkd filter = (Fkd)this.filters.r(num);
				filter.v(parent, ab);
				num++;
			}
			bool result;
			if (this.matchedFilter.O() > 0)
			{
				result = false;
			}
			else
			{
				num = 0;
				while (num < this.filters.v())
				{
					Fkd filter = (Fkd)this.filters.r(num);
					if (filter.B(ab))
					{
						this.matchedFilter.m(filter.S());
						result = true;
						return result;
					}
					num++;
				}
				result = false;
			}
			return result;
		}
		/// <summary>
		/// With no filters configured, no event is skipped, whatever the mode.
		/// </summary>
		private bool ShouldSkip()
		{
			bool result;
			if (this.filters.v() <= 0)
			{
				result = false;
			}
			else
			{
				switch (this.filterMode)
				{
				case 0:
					result = (this.matchedFilter.O() == 0);
					break;
				case 1:
					result = (this.matchedFilter.O() > 0);
					break;
				case 2:
					result = false;
					break;
				default:
					result = false;
					break;
				}
			}
			return result;
		}
		/// <summary>
		/// Event type 1 opens an element and type 2 closes it, and every other type is forwarded or
		/// skipped as a single event. On a start, the match happens before the skip test, so in
		/// mode 0 the matching element's own start tag is forwarded. On an end, the event is
		/// forwarded before matchedFilter is cleared, so the same element's end tag follows the
		/// same rule.
		/// </summary>
		protected internal override void ls(int ab, string ac, string ae, string af, string ah)
		{
			if (ab == 1)
			{
				object obj = new FkE();
				ListAddProxy.R<FkE, ArrayList>(this.elements, (FkE)obj, 785, 882);
				object current = this.Q();
				this.ApplyAttributes((FkE)current, af);
				if (this.MatchFilters((FkE)current))
				{
					(current as FkE).P(true);
				}
				if (!this.ShouldSkip())
				{
					this.lh(ab, ac, ae, af, ah);
				}
			}
			else
			{
				if (ab == 2)
				{
					if (!this.ShouldSkip())
					{
						this.lh(ab, ac, ae, af, ah);
					}
					object current = this.Q();
					// Only the element flagged when it matched clears matchedFilter. Nested
					// elements that close inside the match leave it set.
					if ((current as FkE).a())
					{
						this.matchedFilter.D();
					}
					// The innermost element is popped after the end event has been handled,
					// keeping the stack in step with the nesting.
					this.elements.je(this.elements.v() - 1);
				}
				else
				{
					if (!this.ShouldSkip())
					{
						this.lh(ab, ac, ae, af, ah);
					}
				}
			}
		}
	}
}
