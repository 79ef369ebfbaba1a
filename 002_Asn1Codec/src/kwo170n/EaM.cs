/*
 * Turns a JSON string into rows that go to an operation context. The setup method a builds an EYg
 * parser that calls back into this object, and sorts the requested paths into R and the wildcard
 * list fiq. L then feeds the data, and f resets fir and rethrows. While parsing, Wt pushes "/name"
 * segments onto the path buffer h, and WI captures each value into M. WR pops segments, hands
 * values to fir through GA, and calls EmitRows to build one context item per ready row. Exceptions
 * raised inside callbacks are stored in d and surface only when T runs.
 */
using System;

namespace kwo170n
{
	internal class EaM : EaX, nXi
	{
		protected internal nk fip;

		protected internal bool F;

		protected internal nF R;

		protected internal nF fiq;

		protected internal EQn fir;

		protected internal EF M;

		protected internal bool g;

		protected internal EF h;

		/// <summary>
		/// Index of the top slot in the inherited int array y, which holds the h.x value saved
		/// before each segment push; -1 means the stack is empty.
		/// </summary>
		private int stackTop;

		protected internal bool fis;

		protected internal bool fit;

		protected internal IOperationContext y;

		protected internal EYg W;

		protected internal Eap x;

		protected internal bool fiu;

		protected internal bool fiv;

		internal int fiw;

		internal int t;

		/// <summary>
		/// Starts with a 64-slot stack that GrowStack doubles on demand. A null context throws ua,
		/// so no instance is returned without one.
		/// </summary>
		public EaM(IOperationContext context)
		{
			this.fip = null;
			this.F = true;
			this.R = new nF();
			this.fiq = new nF();
			this.fir = new EQn();
			this.M = new EF();
			this.g = true;
			this.h = new EF(1024);
			base.y = new int[64];
			this.stackTop = -1;
			this.fis = false;
			this.fit = false;
			this.fiu = false;
			this.fiv = false;
			if (context == null)
			{
				throw new ua("JsonStream", "The context must be specified for JsonStream to create items.");
			}
			this.y = context;
		}

		/// <summary>
		/// Shortcut for m with "/json" as the only row path.
		/// </summary>
		public void r(string data)
		{
			this.m(data, "/json");
		}

		/// <summary>
		/// When the aR.h check on path is not positive, the list stays empty and a falls back to
		/// "/json".
		/// </summary>
		public void m(string data, string path)
		{
			ng<string> paths = new ng<string>();
			if (aR.h<string>(path, '[', '>') > 0)
			{
				paths.Add(path);
			}
			this.N(data, paths);
		}

		/// <summary>
		/// The order matters: a must create W before L feeds data, and f clears fir and rethrows
		/// any error the callbacks stored in d.
		/// </summary>
		public void N(string data, ng<string> paths)
		{
			this.a(paths);
			this.L(data);
			this.f();
		}

		/// <summary>
		/// Sets up paths and the parser without parsing, so L and f must follow.
		/// </summary>
		public void C(string path)
		{
			ng<string> paths = new ng<string>();
			if (aR.h<string>(path, '\u0305', '\u0360') > 0)
			{
				paths.Add(path);
			}
			this.a(paths);
		}

		/// <summary>
		/// Each call replaces W with a new parser bound to this instance. R and fiq are only
		/// appended to, never cleared, so repeated calls accumulate paths.
		/// </summary>
		public virtual void a(ng<string> paths)
		{
			this.W = new EYg(this);
			this.W.m(false);
			this.W.xf("CacheContent=False");
			this.W.xf("TrackNameStackIndexes=True");
			this.W.xf("FireEndElementBeforeStackUpdate=True");
			this.W.xf(TwoPartConcatProxy.B<string, string>("Charset=", this.fin, '\u035A', 842));
			if (paths.h() == 0)
			{
				ListAddProxy.R<object, System.Collections.ArrayList>(this.R, "/json", 226, 129);
			}
			else
			{
				object enumerator = paths.x();
				try
				{
					while ((enumerator as nS<string>).MoveNext())
					{
						string path = EaX.Q((enumerator as nS<string>).i);
						if (FRC.F<string, string>(path, "/*", 254, 196))
						{
							ListAddProxy.R<object, System.Collections.ArrayList>(this.fiq, Ek.M(path, 0, aR.h<string>(path, '\u0350', '\u0335') - 2), 862, 829);
						}
						else
						{
							ListAddProxy.R<object, System.Collections.ArrayList>(this.R, path, 892, 799);
						}
					}
				}
				finally
				{
					if (enumerator as nS<string> != null)
					{
						((IDisposable)(enumerator as nS<string>)).Dispose();
					}
				}
			}
			this.fir.i();
			this.W.xf("FireEventsOnBrackets=True");
			// fis and fit record whether the field map and the wildcard list have entries, so GA
			// and Wt can skip the lookups when they are empty.
			this.fis = (this.fip != null && this.fip.x() > 0);
			this.fit = (this.fiq != null && this.fiq.t() > 0);
		}

		public void L(string data)
		{
			// Throws first if an earlier run left an error in d. During W.f and W.xg the callbacks
			// store errors in d instead of throwing.
			this.T();
			this.W.f(data);
			this.W.xg();
		}

		public void f()
		{
			this.fir.i();
			this.T();
		}

		/// <summary>
		/// Always throws; flattening is not offered by this type.
		/// </summary>
		public virtual nn<string, string> dU()
		{
			throw new ua("JsonStream", "Use JsonStreamFlatten for flattening functionality.");
		}

		/// <summary>
		/// With a handler set, EmitRows passes the context to it instead of calling IF on the
		/// context.
		/// </summary>
		public void J(Eap handler)
		{
			this.x = handler;
		}

		/// <summary>
		/// Keys are normalized through L using flag k, while fis is taken from the count of the
		/// original map.
		/// </summary>
		public virtual void qz(nk map)
		{
			this.fip = this.L(map, this.k);
			this.fis = (map != null && map.x() > 0);
		}

		/// <summary>
		/// When false, GA forwards values only for paths found in the field map fip.
		/// </summary>
		public void H(bool include)
		{
			this.F = include;
		}

		public void u(bool value)
		{
			this.fir.L(value);
		}

		public void v(int value)
		{
			this.fir.a(value);
		}

		public void O(char value)
		{
			this.fir.i(value);
		}

		public void T(string value)
		{
			this.fir.f(value);
		}

		/// <summary>
		/// Non-null text is run through StringTools.jw, quote-stripped by EaX.w and appended to M.
		/// The literal null only sets g, which makes GA pass null instead of M's text. Does nothing
		/// once d holds an error.
		/// </summary>
		public virtual void WI(string value)
		{
			if (this.d != null)
			{
				return;
			}
			try
			{
				if (!StringEqualsProxy.Q<string, string>(value, "null", 104, 82))
				{
					this.M.l(EaX.w(StringTools.jw(value)));
					this.g = false;
				}
				else
				{
					this.g = true;
				}
			}
			catch (Exception ex)
			{
				this.d = ex;
			}
		}

		public virtual void Wt(string name)
		{
			if (this.d != null)
			{
				return;
			}
			try
			{
				// Grow before pushing, because Q writes to slot stackTop + 1.
				if (this.stackTop == base.y.Length - 1)
				{
					this.GrowStack();
				}
				this.fiu = false;
				this.fiv = false;
				if (StringEqualsProxy.Q<string, string>(name, "{", 81, 107))
				{
					this.fiu = true;
				}
				else if (StringEqualsProxy.Q<string, string>(name, "[", 453, 511))
				{
					this.fiv = true;
				}
				else
				{
					if (this.fit && RXu.K<System.Collections.ArrayList, object>(this.fiq, nXk.Y<object>(this.h, 786, '\u035F'), '\u0241', 631))
					{
						this.fir.P(TwoPartConcatProxy.B<string, string>(nXk.Y<object>(this.h, 594, '\u021F'), "/*", '?', 47));
						name = "*";
					}
					this.Q(TwoPartConcatProxy.B<string, string>("/", name, '\u0146', 342));
				}
				// An opening bracket first flushes pending rows unless fir.O() is true. It then
				// calls fir.P when the current path is listed in R.
				if (this.fiu || this.fiv)
				{
					if (!this.fir.O())
					{
						this.EmitRows();
					}
					string path = nXk.Y<object>(this.h, 990, '\u0393') as string;
					if (RXu.K<System.Collections.ArrayList, object>(this.R, path, '\u0278', 590))
					{
						this.fir.P(path);
					}
				}
				// Reset so that a name with no following value reaches GA as null.
				this.g = true;
			}
			catch (Exception ex)
			{
				this.d = ex;
			}
		}

		/// <summary>
		/// depth is one less than W.xi(). A closing bracket or an end at depth 0 first calls fir.L
		/// when fir.O() holds and fir.m() equals the current path. At depth 0, rows are then
		/// flushed and the path is popped.
		/// </summary>
		public virtual void WR(string token)
		{
			if (this.d != null)
			{
				return;
			}
			bool isEmpty = false;
			int depth = this.W.xi() - 1;
			if (StringEqualsProxy.Q<string, string>(token, "}", 912, 938) || StringEqualsProxy.Q<string, string>(token, "]", 309, 271) || depth == 0)
			{
				if (this.fir.O() && StringEqualsProxy.Q<string, string>(nXk.Y<object>(this.h, 129, '\u00CC'), this.fir.m(), 121, 67))
				{
					try
					{
						this.fir.L();
					}
					catch (Exception ex)
					{
						this.d = ex;
					}
				}
				if (depth == 0)
				{
					try
					{
						this.EmitRows();
						this.w();
					}
					catch (Exception ex)
					{
						this.d = ex;
					}
				}
			}
			else
			{
				if (StringTools.jd(token))
				{
					isEmpty = true;
				}
				// A non-empty token while W.w() is 0 or 1 only pops the path. Otherwise the value
				// goes to GA, and M and g are reset for the next value.
				if (!isEmpty && (this.W.w() == 1 || this.W.w() == 0))
				{
					this.w();
				}
				else
				{
					try
					{
						this.GA(token);
					}
					catch (Exception ex)
					{
						this.d = ex;
					}
					this.M.j(0);
					this.g = true;
					// An empty token whose W.xS(depth) is "[" does not pop; every other case here
					// pops the segment pushed in Wt.
					if (!isEmpty || !this.W.xS(depth).Equals("["))
					{
						this.w();
					}
				}
			}
		}

		public void cA(int position, string name)
		{
		}

		public void WY(string value)
		{
		}

		public void Wk(string value)
		{
		}

		/// <summary>
		/// A path present in the field map comes first: with fis set, fir.v receives the path, its
		/// mapped name and the value. Otherwise fir.f gets the value, but only when F is on and
		/// fir.O() is true. g chooses null over M's text.
		/// </summary>
		protected internal virtual void GA(string token)
		{
			string path = nXk.Y<object>(this.h, 490, '\u01A7') as string;
			if (this.fis && OrdinalKeyList.b<object, System.Collections.Hashtable>(this.fip, path, 918, '\u0392'))
			{
				this.fir.v(path, (string)this.fip.K(path), this.g ? null : nXk.Y<object>(this.M, 733, '\u0290'));
			}
			else if (this.F && this.fir.O())
			{
				this.fir.f(path, this.g ? null : this.M.ToString());
			}
		}

		/// <summary>
		/// Saves h.x before appending the segment, so w can pass the saved value back to h.j and
		/// undo exactly this push. Every Q must be paired with one w.
		/// </summary>
		protected internal void Q(string segment)
		{
			this.stackTop++;
			base.y[this.stackTop] = this.h.x;
			this.h.l(segment);
		}

		protected internal void w()
		{
			this.h.j(base.y[this.stackTop]);
			this.stackTop--;
		}

		/// <summary>
		/// Builds one context item for each time fir.S() is true, filled from fir.v() and fir.f();
		/// each is handed on by IF or by the handler x.
		/// </summary>
		private void EmitRows()
		{
			while (this.fir.S())
			{
				object item = this.y.Is();
				(item as IScriptItem).Yp(true);
				(item as IScriptItem).Yo(this.fir.v());
				(item as IScriptItem).Yn(this.fir.f());
				if (this.x == null)
				{
					this.y.IF();
				}
				else
				{
					this.x.w(this.y);
				}
			}
		}

		/// <summary>
		/// Doubles the capacity, for example from 64 to 128, copying only slots 0 through stackTop.
		/// </summary>
		private void GrowStack()
		{
			int size = base.y.Length * 2;
			int[] grown = new int[size];
			for (int i = 0; i <= this.stackTop; i++)
			{
				grown[i] = base.y[i];
			}
			base.y = grown;
		}

		public static int S = EQn.x;

		public static int B = EQn.fjc;
	}
}
