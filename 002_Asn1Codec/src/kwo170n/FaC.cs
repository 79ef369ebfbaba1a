/*
 * Adapts one RTL component to a flat set of methods that read, write and act on it. Plain settings
 * go straight to the component, and grouped settings are reached through sub-objects that are
 * fetched again on every call: v(), mN(), the KK() of the Rdp view, component.KK(), KR(), Kx(),
 * KQ(), mT(), bW() and mj(). Four ArrayLists, from El() and EE() on the Rdp view and from Z() and
 * lf(), are edited and read by position. Integer codes are turned into names and back through
 * switch tables or FRC.F tests, and an unknown code or name raises CodedException, which most
 * setters and actions rethrow as FpB. This object is handed to RTL as both constructor arguments,
 * and its virtual callbacks pass everything on to the current IODataEvents listener.
 */
using System;

namespace kwo170n
{
	/// <summary>
	/// Wraps one RTL instance and passes itself to it twice in the constructor, so this object
	/// receives the callbacks that the th..xc methods forward to the listener. Setters turn an CodedException
	/// into an FpB. Getters and list accessors do not catch anything.
	/// </summary>
	internal class FaC : RQH, Ewa, IDisposable
	{
		/// <summary>
		/// Chains to the listener constructor with null, so every callback is dropped until T()
		/// installs a listener.
		/// </summary>
		public FaC()
			: this(null)
		{
		}
		/// <summary>
		/// The single RTL that nearly every member reaches. The constructor creates it, and Dispose
		/// releases it and sets the field back to null. Members other than Dispose must therefore
		/// be called between construction and Dispose, because they dereference this field
		/// directly.
		/// </summary>
		private RTL component = null;

		/// <summary>
		/// Current callback target. Each forwarding method at the end of the class tests it for
		/// null on every call, so it can be replaced or cleared with T() at any time without
		/// touching the component.
		/// </summary>
		private IODataEvents events = null;

		public FaC(IODataEvents xx)
		{
			this.events = xx;
			// Any CodedException thrown while creating or presetting the component is swallowed, so this
			// constructor never fails because of one. In that case component can stay null, and no
			// member below checks for null.
			try
			{
				this.component = new RTL(this, this);
				// The five presets use the same setters that N, H, pr, Bz and GT expose later. Yf,
				// Yi and Ym get empty strings, YX gets 0 and de gets 60. If one of them throws,
				// the presets after it in this block are skipped, because control jumps straight
				// to the empty catch.
				this.component.Yf("");
				this.component.YX(0);
				this.component.Yi("");
				this.component.de(60);
				this.component.Ym("");
			}
			catch (CodedException)
			{
			}
		}

		public void Dispose()
		{
			// A second Dispose finds null here and does nothing, because the field is cleared
			// right after the component is released.
			bool flag = this.component == null;
			if (!flag)
			{
				this.component.Dispose();
				// Clearing the field is what makes repeated Dispose calls do nothing. The
				// component is released before the reference is dropped, so if its Dispose throws,
				// the field still holds it.
				this.component = null;
			}
		}

		/// <summary>
		/// Replaces the listener used by the callbacks th to xc. Passing null stops forwarding,
		/// since each of them checks the field before calling it.
		/// </summary>
		public void T(IODataEvents xx)
		{
			this.events = xx;
		}
		/// <summary>
		/// The seven constants hold 0 to 6, the codes that B() and B(string) translate. For
		/// example, jvk holds 5, which B() reports as NEGOTIATE, and c holds 6, which B() reports
		/// as OAUTH.
		/// </summary>
		public const int jvi = 0;

		public const int t = 1;

		public const int M = 2;

		public const int x = 3;

		public const int jvj = 4;

		public const int jvk = 5;

		public const int c = 6;

		/// <summary>
		/// The cast to Rdp selects a different Kx() from the one called directly on component in Ur
		/// to Ug. That one returns an object with its own getters, while this one gives the value
		/// that is cast to string here. Nothing here is caught.
		/// </summary>
		public string r()
		{
			object result = ((Rdp) this.component).Kx();
			return (string) result;
		}

		/// <summary>
		/// Goes through Yf, the setter the constructor presets with an empty string. A
		/// CodedException from it is rethrown as FpB that carries the original exception.
		/// </summary>
		public void N(string str)
		{
			try
			{
				this.component.Yf(str);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads the numeric code through the Rdp view. component.KQ() without the cast returns an
		/// object with getters instead (see Uf to BW). This read has no try block, so a
		/// CodedException reaches the caller unwrapped.
		/// </summary>
		public int D()
		{
			int result = ((Rdp) this.component).KQ();
			return result;
		}

		/// <summary>
		/// This is the inverse of B(string). A stored code outside 0 to 6 raises CodedException, which is
		/// rethrown as FpB, rather than returning a default name.
		/// </summary>
		public string B()
		{
			string result;
			try
			{
				// Because D() runs inside the try, a CodedException raised while reading the code
				// is also wrapped in FpB, which a direct call to D() does not do. Example: a code
				// of 4 returns NTLM, and a code of 7 reaches the default branch.
				int num = this.D();
				int num2 = num;
				switch (num2)
				{
				case 0:
					result = "BASIC";
					break;
				case 1:
					result = "DIGEST";
					break;
				case 2:
					result = "PROPRIETARY";
					break;
				case 3:
					result = "NONE";
					break;
				case 4:
					result = "NTLM";
					break;
				case 5:
					result = "NEGOTIATE";
					break;
				case 6:
					result = "OAUTH";
					break;
				default:
					// The message embeds the numeric code through StringConcatProxy.K with two
					// fixed extra arguments. The CodedException thrown here is caught just below
					// and rethrown as FpB.
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'ʊ', 323));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes a numeric code through YX, the setter the constructor presets to 0. No range
		/// check happens here, so any int is passed on unchanged. B(string) reaches this method
		/// after translating a name.
		/// </summary>
		public void H(int n)
		{
			try
			{
				this.component.YX(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// The four constants hold 0 to 3, the same range as the four-name tables in hy, hP, Dt and
		/// eC.
		/// </summary>
		public const int jvl = 0;

		public const int jvm = 1;

		public const int s = 2;

		public const int o = 3;

		/// <summary>
		/// Null is rejected before conversion. The match runs on the value returned by ResultColumn.F, while
		/// the error message quotes the caller's original n. Anything that does not match falls
		/// through to the final throw.
		/// </summary>
		public void B(string n)
		{
			try
			{
				bool flag = n == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// ResultColumn.F receives the caller's string and two fixed arguments and returns
				// an object. Only a string result can match one of the cases below.
				object obj = ResultColumn.F<string>(n, 426, 'Ɨ');
				bool flag2 = obj != null;
				if (flag2)
				{
					// If obj is not a string, obj as string gives null, no case matches, and
					// control reaches the throw. Example: a converted value of DIGEST calls H(1)
					// and returns, and the return stops it from reaching the throw.
					switch (obj as string)
					{
					case "BASIC":
						this.H(0);
						return;
					case "DIGEST":
						this.H(1);
						return;
					case "PROPRIETARY":
						this.H(2);
						return;
					case "NONE":
						this.H(3);
						return;
					case "NTLM":
						this.H(4);
						return;
					case "NEGOTIATE":
						this.H(5);
						return;
					case "OAUTH":
						this.H(6);
						return;
					}
				}
				// Reached for a null, non-string or unmatched conversion result. The message is
				// built by RvB.J from the caller's untouched n, not from the converted value.
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", n, "' is invalid.", 'ʰ', 309));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Passing null clears the AtomDocument setting. m() installs a fresh default AtomDocument instead.
		/// </summary>
		public void y()
		{
			try
			{
				this.component.K((AtomDocument) null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// The installed object is a newly constructed AtomDocument on each call, unlike y(), which
		/// passes null to the same K setter.
		/// </summary>
		public void m()
		{
			try
			{
				this.component.K(new AtomDocument());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Every accessor from here to NY calls component.v() anew instead of keeping the returned
		/// object. Each read or write therefore goes to whatever v() returns at that moment. The
		/// getters in this run cast the result to string and catch nothing.
		/// </summary>
		public string C()
		{
			object result = this.component.v().y();
			return (string) result;
		}

		/// <summary>
		/// Writes through v().u. As in every setter of this run, a CodedException is rethrown as
		/// FpB, and any other exception type passes through unchanged.
		/// </summary>
		public void O(string username)
		{
			try
			{
				this.component.v().u(username);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads v().J(). The matching write in E(string) goes to v().X, a different member.
		/// </summary>
		public string g()
		{
			object result = this.component.v().J();
			return (string) result;
		}

		public void E(string password)
		{
			try
			{
				this.component.v().X(password);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads v().B(). S(string) below writes through v().w. This method and that one share a
		/// name and differ only in their parameters.
		/// </summary>
		public string S()
		{
			object result = this.component.v().B();
			return (string) result;
		}

		public void S(string id)
		{
			try
			{
				this.component.v().w(id);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads v().N(). K(string) writes through v().Q.
		/// </summary>
		public string J()
		{
			object result = this.component.v().N();
			return (string) result;
		}

		public void K(string n)
		{
			try
			{
				this.component.v().Q(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string f()
		{
			object result = this.component.v().C();
			return (string) result;
		}

		/// <summary>
		/// Writes through v().E. Its getter f() reads v().C().
		/// </summary>
		public void r(string b)
		{
			try
			{
				this.component.v().E(b);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Q()
		{
			object result = this.component.v().H();
			return (string) result;
		}

		/// <summary>
		/// Writes the value through v().vR, and Q() above reads v().H(). A failure here is rethrown
		/// as FpB.
		/// </summary>
		public void X(string region)
		{
			try
			{
				this.component.v().vR(region);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string P()
		{
			object result = this.component.v().v();
			return (string) result;
		}

		/// <summary>
		/// Writes through v().vn. Note that v() on the sub-object is its getter, called by P(),
		/// while vn is the setter.
		/// </summary>
		public void v(string b)
		{
			try
			{
				this.component.v().vn(b);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string K()
		{
			object result = this.component.v().L();
			return (string) result;
		}

		/// <summary>
		/// Writes through v().vp, while K() above reads v().L().
		/// </summary>
		public void L(string bucket)
		{
			try
			{
				this.component.v().vp(bucket);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Z()
		{
			object result = this.component.v().PW();
			return (string) result;
		}

		/// <summary>
		/// From here to NS, each getter and setter pair maps one v() read member, such as PW, to
		/// one write member, such as vY. The names do not follow a single pattern, so each pair has
		/// to be matched by hand.
		/// </summary>
		public void NT(string v)
		{
			try
			{
				this.component.v().vY(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Wr()
		{
			object result = this.component.v().PP();
			return (string) result;
		}

		public void NN(string v)
		{
			try
			{
				this.component.v().vd(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string WD()
		{
			object result = this.component.v().Pk();
			return (string) result;
		}

		/// <summary>
		/// Writes through v().vO. Its getter WD reads v().Pk().
		/// </summary>
		public void NH(string query)
		{
			try
			{
				this.component.v().vO(query);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string WB()
		{
			object result = this.component.v().Py();
			return (string) result;
		}

		public void Np(string v)
		{
			try
			{
				this.component.v().vF(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Wy()
		{
			object result = this.component.v().Po();
			return (string) result;
		}

		public void Nc(string v)
		{
			try
			{
				this.component.v().vt(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Wm()
		{
			object result = this.component.v().PJ();
			return (string) result;
		}

		public void Nd(string v)
		{
			try
			{
				this.component.v().vg(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string WC()
		{
			object result = this.component.v().PB();
			return (string) result;
		}

		public void NF(string v)
		{
			try
			{
				this.component.v().vA(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Wg()
		{
			object result = this.component.v().Pe();
			return (string) result;
		}

		/// <summary>
		/// Writes through v().vj. Its getter Wg reads v().Pe().
		/// </summary>
		public void NB(string text)
		{
			try
			{
				this.component.v().vj(text);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string WS()
		{
			object result = this.component.v().PM();
			return (string) result;
		}

		public void NG(string v)
		{
			try
			{
				this.component.v().vI(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string WJ()
		{
			object result = this.component.v().PU();
			return (string) result;
		}

		/// <summary>
		/// Writes through v().vM. Its getter WJ reads v().PU().
		/// </summary>
		public void NO(string saveas)
		{
			try
			{
				this.component.v().vM(saveas);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Wf()
		{
			object result = this.component.v().PN();
			return (string) result;
		}

		public void NE(string v)
		{
			try
			{
				this.component.v().vb(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string WQ()
		{
			object result = this.component.v().PG();
			return (string) result;
		}

		public void NS(string v)
		{
			try
			{
				this.component.v().vc(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Raw code read from v().PR(). WK turns it into TEXT, HTML or XHTML, while Nj writes a
		/// code through a different member, v().vl, and Nq accepts the name form. No range check or
		/// wrapping happens on this read.
		/// </summary>
		public int WP()
		{
			int result = this.component.v().PR();
			return result;
		}

		public string WK()
		{
			string result;
			try
			{
				// Reading WP() inside the try means a failure in the read is also wrapped.
				// Example: code 2 gives XHTML, and 3 or -1 take the default branch and end as FpB.
				int num = this.WP();
				int num2 = num;
				switch (num2)
				{
				case 0:
					result = "TEXT";
					break;
				case 1:
					result = "HTML";
					break;
				case 2:
					result = "XHTML";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'Ŋ', 282));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		/// <summary>
		/// No range check happens here. The int goes straight to v().vl, and only a CodedException
		/// raised there is converted.
		/// </summary>
		public void Nj(int n)
		{
			try
			{
				this.component.v().vl(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Same conversion and null rule as B(string), but the match goes through FRC.F one name at
		/// a time. A non-string result from ResultColumn.F is rejected just like an unknown name.
		/// </summary>
		public void Nq(string n)
		{
			try
			{
				bool flag = n == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(n, 586, 'ɷ');
				// The is-string test means a null or non-string conversion result goes to the else
				// branch and the same invalid-value error.
				bool flag2 = obj is string;
				if (flag2)
				{
					// The names are tried in the order TEXT, HTML, XHTML, each through FRC.F with
					// its own fixed extra arguments. The first test that returns true picks the
					// code, and no later test runs. Example: a match on HTML calls Nj(1).
					bool flag3 = FRC.F<string, string>(obj as string, "TEXT", 25, 32);
					if (flag3)
					{
						this.Nj(0);
					}
					else
					{
						bool flag4 = FRC.F<string, string>(obj as string, "HTML", 622, 599);
						if (flag4)
						{
							this.Nj(1);
						}
						else
						{
							bool flag5 = FRC.F<string, string>(obj as string, "XHTML", 1005, 980);
							if (flag5)
							{
								this.Nj(2);
							}
							else
							{
								// Both failure branches build the same message by plain string
								// concatenation with the caller's original n.
								throw new CodedException("The Enum string value '" + n + "' is invalid.");
							}
						}
					}
				}
				else
				{
					throw new CodedException("The Enum string value '" + n + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads v().PC(). NM writes through v().vh.
		/// </summary>
		public string WZ()
		{
			object result = this.component.v().PC();
			return (string) result;
		}

		public void NM(string v)
		{
			try
			{
				this.component.v().vh(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Second TEXT, HTML and XHTML code, read from v().Ps(). rW names it, NI writes a code
		/// through v().vu, and NK takes the name form.
		/// </summary>
		public int ro()
		{
			int result = this.component.v().Ps();
			return result;
		}

		public string rW()
		{
			string result;
			try
			{
				// Example: Ps returning 1 makes rW return HTML. A failed read or an out-of-range
				// code is rethrown as FpB.
				int num = this.ro();
				int num2 = num;
				switch (num2)
				{
				case 0:
					result = "TEXT";
					break;
				case 1:
					result = "HTML";
					break;
				case 2:
					result = "XHTML";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'Ū', 314));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes the code unchecked through v().vu, and wraps any CodedException raised there.
		/// </summary>
		public void NI(int n)
		{
			try
			{
				this.component.v().vu(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void NK(string n)
		{
			try
			{
				bool flag = n == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(n, 437, 'ƈ');
				// Testing obj as string against null is the same test as obj is string in Nq, so
				// only a string result reaches the FRC.F comparisons.
				bool flag2 = obj as string != null;
				if (flag2)
				{
					// Example: if FRC.F reports a match for TEXT, NI(0) runs. Otherwise HTML and
					// then XHTML are tried, and a result that matches none of them throws.
					bool flag3 = FRC.F<string, string>(obj as string, "TEXT", 17, 40);
					if (flag3)
					{
						this.NI(0);
					}
					else
					{
						bool flag4 = FRC.F<string, string>(obj as string, "HTML", 538, 547);
						if (flag4)
						{
							this.NI(1);
						}
						else
						{
							bool flag5 = FRC.F<string, string>(obj as string, "XHTML", 399, 438);
							if (flag5)
							{
								this.NI(2);
							}
							else
							{
								throw new CodedException("The Enum string value '" + n + "' is invalid.");
							}
						}
					}
				}
				else
				{
					throw new CodedException("The Enum string value '" + n + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads v().PH(). Nr writes through v().vk.
		/// </summary>
		public string rr()
		{
			object result = this.component.v().PH();
			return (string) result;
		}

		public void Nr(string v)
		{
			try
			{
				this.component.v().vk(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Third TEXT, HTML and XHTML code, read from v().PA(). rD names it, NU writes a code
		/// through v().vX, and NW takes the name form.
		/// </summary>
		public int rh()
		{
			int result = this.component.v().PA();
			return result;
		}

		public string rD()
		{
			string result;
			try
			{
				int num = this.rh();
				int num2 = num;
				switch (num2)
				{
				// Example: PA returning 0 gives TEXT.
				case 0:
					result = "TEXT";
					break;
				case 1:
					result = "HTML";
					break;
				case 2:
					result = "XHTML";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'Ō', 284));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void NU(int n)
		{
			try
			{
				this.component.v().vX(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void NW(string n)
		{
			try
			{
				bool flag = n == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// This method has the same structure as Nq and NK. Only the fixed extra arguments
				// of ResultColumn.F and of each FRC.F call differ.
				object obj = ResultColumn.F<string>(n, 52, '\t');
				bool flag2 = obj is string;
				if (flag2)
				{
					bool flag3 = FRC.F<string, string>(obj as string, "TEXT", 853, 876);
					if (flag3)
					{
						this.NU(0);
					}
					else
					{
						bool flag4 = FRC.F<string, string>(obj as string, "HTML", 653, 692);
						if (flag4)
						{
							this.NU(1);
						}
						else
						{
							bool flag5 = FRC.F<string, string>(obj as string, "XHTML", 217, 224);
							if (flag5)
							{
								this.NU(2);
							}
							else
							{
								throw new CodedException("The Enum string value '" + n + "' is invalid.");
							}
						}
					}
				}
				else
				{
					throw new CodedException("The Enum string value '" + n + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads v().PT(). NY writes through v().vw, the last accessor of the v() group.
		/// </summary>
		public string re()
		{
			object result = this.component.v().PT();
			return (string) result;
		}

		public void NY(string v)
		{
			try
			{
				this.component.v().vw(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// El() is reached through the Rdp cast, which returns the ArrayList. The parameterless
		/// component.El() called by nK is a separate action. The list and n go to RHn.j with no try
		/// block, so nothing raised there is converted to FpB.
		/// </summary>
		public void NX(int n)
		{
			RHn.j<System.Collections.ArrayList>(((Rdp) this.component).El(), n, 603, 'ɒ');
		}

		/// <summary>
		/// Passes the same list to RXH.a with fixed arguments. Nothing is returned and nothing is
		/// wrapped.
		/// </summary>
		public void rI()
		{
			RXH.a<System.Collections.ArrayList>(((Rdp) this.component).El(), 866, 798);
		}

		/// <summary>
		/// Hands the list and a new RHS built with no arguments to ListAddProxy.R. E(string,string)
		/// below does the same with an RHS built from an id and an expression.
		/// </summary>
		public void rU()
		{
			ListAddProxy.R<object, System.Collections.ArrayList>(((Rdp) this.component).El(), new RHS(), 895, 796);
		}

		public void E(string xqueryId, string xqueryExpr)
		{
			ListAddProxy.R<object, System.Collections.ArrayList>(((Rdp) this.component).El(), new RHS(xqueryId, xqueryExpr), 265, 362);
		}

		/// <summary>
		/// An int derived from the El() list by aR.O. The index accessors below take n as given and
		/// run no range check of their own.
		/// </summary>
		public int rB()
		{
			int result = aR.O<System.Collections.ArrayList>(((Rdp) this.component).El(), 'ϥ', '\u0380');
			return result;
		}

		/// <summary>
		/// MM.E receives the list and n, and its result is cast to RHS. An element of any other
		/// type raises InvalidCastException, which nothing here catches.
		/// </summary>
		public string Nv(int n)
		{
			object result = ((RHS) MM.E<System.Collections.ArrayList>(((Rdp) this.component).El(), n, 621, 611)).sz();
			return (string) result;
		}

		/// <summary>
		/// Same lookup as Nv, but it reads sV() from the RHS entry.
		/// </summary>
		public string NA(int n)
		{
			object result = ((RHS) MM.E<System.Collections.ArrayList>(((Rdp) this.component).El(), n, 475, 469)).sV();
			return (string) result;
		}

		/// <summary>
		/// Same lookup, reading sM() from the entry.
		/// </summary>
		public string NL(int n)
		{
			object result = ((RHS) MM.E<System.Collections.ArrayList>(((Rdp) this.component).El(), n, 359, 361)).sM();
			return (string) result;
		}

		/// <summary>
		/// Only the write to the entry is guarded. An index fault from MM.E occurs in the same try,
		/// but only CodedException is converted to FpB.
		/// </summary>
		public void g(int n, string str)
		{
			try
			{
				((RHS) MM.E<System.Collections.ArrayList>(((Rdp) this.component).El(), n, 520, 518)).H(str);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Same lookup, reading hA().
		/// </summary>
		public string Nz(int n)
		{
			object result = ((RHS) MM.E<System.Collections.ArrayList>(((Rdp) this.component).El(), n, 451, 461)).hA();
			return (string) result;
		}

		/// <summary>
		/// Same lookup, returning the bool from hl().
		/// </summary>
		public bool HT(int n)
		{
			bool result = ((RHS) MM.E<System.Collections.ArrayList>(((Rdp) this.component).El(), n, 110, 96)).hl();
			return result;
		}

		/// <summary>
		/// Same lookup, reading sF(). O(int,string) below writes the entry through O(v).
		/// </summary>
		public string HN(int n)
		{
			object result = ((RHS) MM.E<System.Collections.ArrayList>(((Rdp) this.component).El(), n, 665, 663)).sF();
			return (string) result;
		}

		/// <summary>
		/// As with g(int,string), a CodedException from the lookup or from the write becomes FpB,
		/// and any other exception passes through unchanged.
		/// </summary>
		public void O(int n, string v)
		{
			try
			{
				((RHS) MM.E<System.Collections.ArrayList>(((Rdp) this.component).El(), n, 629, 635)).O(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads component.Q() with no argument. The one-argument Q(n) is the setter that HK calls,
		/// while HH below writes through y(n).
		/// </summary>
		public string rV()
		{
			object result = this.component.Q();
			return (string) result;
		}

		public void HH(string n)
		{
			try
			{
				this.component.y(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Plain int read through component.g(), with no wrapping.
		/// </summary>
		public int ry()
		{
			int result = this.component.g();
			return result;
		}

		public string rt()
		{
			object result = this.component.m();
			return (string) result;
		}

		/// <summary>
		/// Writes through component.H(p).
		/// </summary>
		public void Hp(string p)
		{
			try
			{
				this.component.H(p);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string rn()
		{
			object result = this.component.u();
			return (string) result;
		}

		public void Hc(string n)
		{
			try
			{
				this.component.w(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads the int from J(), the parameterless form. Hd below writes through the one-argument
		/// J(n).
		/// </summary>
		public int rm()
		{
			int result = this.component.J();
			return result;
		}

		public void Hd(int n)
		{
			try
			{
				this.component.J(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Passes the int parameter unchanged to RHn.j along with the Z() list, the same way NX
		/// does for the El() list.
		/// </summary>
		public void HF(int xml)
		{
			RHn.j<System.Collections.ArrayList>(this.component.Z(), xml, 833, '͈');
		}

		public void rx()
		{
			RXH.a<System.Collections.ArrayList>(this.component.Z(), 965, 953);
		}

		/// <summary>
		/// Hands the Z() list and a new RTO built with no arguments to ListAddProxy.R. Unlike the
		/// El() and lf() lists, no method here builds an RTO from values.
		/// </summary>
		public void rC()
		{
			ListAddProxy.R<object, System.Collections.ArrayList>(this.component.Z(), new RTO(), 589, 558);
		}

		/// <summary>
		/// Int derived from the Z() list by aR.O. HB and HG index into the same list with n.
		/// </summary>
		public int rg()
		{
			int result = aR.O<System.Collections.ArrayList>(this.component.Z(), '̇', '͢');
			return result;
		}

		/// <summary>
		/// MM.E picks the entry by n, and it is cast to RTO. A wrong element type raises
		/// InvalidCastException and is not caught.
		/// </summary>
		public string HB(int n)
		{
			object result = ((RTO) MM.E<System.Collections.ArrayList>(this.component.Z(), n, 753, 767)).y();
			return (string) result;
		}

		public string HG(int n)
		{
			object result = ((RTO) MM.E<System.Collections.ArrayList>(this.component.Z(), n, 915, 925)).P();
			return (string) result;
		}

		/// <summary>
		/// Same operation as HF, but on the lf() list, whose entries are RTX.
		/// </summary>
		public void HO(int xml)
		{
			RHn.j<System.Collections.ArrayList>(this.component.lf(), xml, 189, '´');
		}

		public void rS()
		{
			RXH.a<System.Collections.ArrayList>(this.component.lf(), 841, 821);
		}

		/// <summary>
		/// There are three ways to add to the lf() list: rJ builds an empty RTX, r(string,string)
		/// builds one from an id and XML, and J(string,string,string) also passes a document path.
		/// </summary>
		public void rJ()
		{
			ListAddProxy.R<object, System.Collections.ArrayList>(this.component.lf(), new RTX(), 20, 119);
		}

		public void r(string xpathId, string xml)
		{
			ListAddProxy.R<object, System.Collections.ArrayList>(this.component.lf(), new RTX(xpathId, xml), 853, 822);
		}

		public void J(string xpathId, string xml, string docPath)
		{
			ListAddProxy.R<object, System.Collections.ArrayList>(this.component.lf(), new RTX(xpathId, xml, docPath), 414, 509);
		}

		/// <summary>
		/// Int derived from the lf() list by aR.O.
		/// </summary>
		public int rf()
		{
			int result = aR.O<System.Collections.ArrayList>(this.component.lf(), 'ɩ', 'Ȍ');
			return result;
		}

		public string HE(int n)
		{
			object result = ((RTX) MM.E<System.Collections.ArrayList>(this.component.lf(), n, 538, 532)).y();
			return (string) result;
		}

		/// <summary>
		/// Writes sp(str) on the RTX entry at n. The same RTX is reached again by each accessor
		/// call, through MM.E on a freshly fetched lf() list.
		/// </summary>
		public void w(int n, string str)
		{
			try
			{
				((RTX) MM.E<System.Collections.ArrayList>(this.component.lf(), n, 123, 117)).sp(str);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads the bool f() from the RTX entry at n. m(int,bool) writes through sG.
		/// </summary>
		public bool HS(int n)
		{
			bool result = ((RTX) MM.E<System.Collections.ArrayList>(this.component.lf(), n, 750, 736)).f();
			return result;
		}

		public void m(int n, bool v)
		{
			try
			{
				((RTX) MM.E<System.Collections.ArrayList>(this.component.lf(), n, 866, 876)).sG(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads D() from the entry. i(int,string) writes through sn.
		/// </summary>
		public string Hj(int n)
		{
			object result = ((RTX) MM.E<System.Collections.ArrayList>(this.component.lf(), n, 83, 93)).D();
			return (string) result;
		}

		public void i(int n, string v)
		{
			try
			{
				((RTX) MM.E<System.Collections.ArrayList>(this.component.lf(), n, 966, 968)).sn(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads H() from the entry. f(int,string) writes through sd.
		/// </summary>
		public string Hq(int n)
		{
			object result = ((RTX) MM.E<System.Collections.ArrayList>(this.component.lf(), n, 348, 338)).H();
			return (string) result;
		}

		public void f(int n, string i)
		{
			try
			{
				((RTX) MM.E<System.Collections.ArrayList>(this.component.lf(), n, 598, 600)).sd(i);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads X() from the entry. X(int,string) writes through so.
		/// </summary>
		public string HM(int n)
		{
			object result = ((RTX) MM.E<System.Collections.ArrayList>(this.component.lf(), n, 382, 368)).X();
			return (string) result;
		}

		public void X(int n, string t)
		{
			try
			{
				((RTX) MM.E<System.Collections.ArrayList>(this.component.lf(), n, 207, 193)).so(t);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads C() from the entry. No method here writes it.
		/// </summary>
		public string HI(int n)
		{
			object result = ((RTX) MM.E<System.Collections.ArrayList>(this.component.lf(), n, 840, 838)).C();
			return (string) result;
		}

		/// <summary>
		/// Reads lK(). HK writes through the one-argument Q(n).
		/// </summary>
		public string rA()
		{
			object result = this.component.lK();
			return (string) result;
		}

		public void HK(string n)
		{
			try
			{
				this.component.Q(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads lE(). Hr writes through B(n).
		/// </summary>
		public string rQ()
		{
			object result = this.component.lE();
			return (string) result;
		}

		public void Hr(string n)
		{
			try
			{
				this.component.B(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads lw(). HU writes through m(n), while the parameterless m() is read by rt.
		/// </summary>
		public string rP()
		{
			object result = this.component.lw();
			return (string) result;
		}

		public void HU(string n)
		{
			try
			{
				this.component.m(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Read-only value from lv().
		/// </summary>
		public string rl()
		{
			object result = this.component.lv();
			return (string) result;
		}

		/// <summary>
		/// Reads lu(). HW writes through S(n).
		/// </summary>
		public string rK()
		{
			object result = this.component.lu();
			return (string) result;
		}

		public void HW(string n)
		{
			try
			{
				this.component.S(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Clears the setting by passing null to Fe. hr installs a newly constructed RLg instead.
		/// </summary>
		public void rZ()
		{
			try
			{
				this.component.Fe(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void hr()
		{
			try
			{
				this.component.Fe(new RLg());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Every accessor from here to pT calls component.mN() anew and uses the object it returns
		/// at that moment.
		/// </summary>
		public bool hD()
		{
			bool result = this.component.mN().S();
			return result;
		}

		/// <summary>
		/// Writes the bool through mN().w, and wraps any CodedException.
		/// </summary>
		public void HY(bool bridge)
		{
			try
			{
				this.component.mN().w(bridge);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Raw code read from mN().m(). hy names it, and HX and Hv write it.
		/// </summary>
		public int hB()
		{
			int result = this.component.mN().m();
			return result;
		}

		public string hy()
		{
			string result;
			try
			{
				// Example: code 3 gives SOCKS5, and code 4 takes the default branch and becomes
				// FpB.
				int num = this.hB();
				int num2 = num;
				switch (num2)
				{
				case 0:
					result = "NONE";
					break;
				case 1:
					result = "TUNNEL";
					break;
				case 2:
					result = "SOCKS4";
					break;
				case 3:
					result = "SOCKS5";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", '\u009E', 206));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes the code unchecked through mN().v(n).
		/// </summary>
		public void HX(int n)
		{
			try
			{
				this.component.mN().v(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Hv(string n)
		{
			try
			{
				bool flag = n == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(n, 294, 'ě');
				bool flag2 = obj is string;
				if (flag2)
				{
					// The names are tested in the order NONE, TUNNEL, SOCKS4, SOCKS5, each FRC.F
					// call with its own fixed arguments. Example: a match on SOCKS4 calls HX(2).
					bool flag3 = FRC.F<string, string>(obj as string, "NONE", 559, 534);
					if (flag3)
					{
						this.HX(0);
					}
					else
					{
						bool flag4 = FRC.F<string, string>(obj as string, "TUNNEL", 930, 923);
						if (flag4)
						{
							this.HX(1);
						}
						else
						{
							bool flag5 = FRC.F<string, string>(obj as string, "SOCKS4", 854, 879);
							if (flag5)
							{
								this.HX(2);
							}
							else
							{
								bool flag6 = FRC.F<string, string>(obj as string, "SOCKS5", 297, 272);
								if (flag6)
								{
									this.HX(3);
								}
								else
								{
									throw new CodedException("The Enum string value '" + n + "' is invalid.");
								}
							}
						}
					}
				}
				else
				{
					throw new CodedException("The Enum string value '" + n + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads mN().D(). HA writes through mN().u.
		/// </summary>
		public string hm()
		{
			object result = this.component.mN().D();
			return (string) result;
		}

		public void HA(string host)
		{
			try
			{
				this.component.mN().u(host);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads mN().B(). HL writes through mN().X.
		/// </summary>
		public string hC()
		{
			object result = this.component.mN().B();
			return (string) result;
		}

		public void HL(string n)
		{
			try
			{
				this.component.mN().X(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads the int mN().y(). Hz writes through mN().S(port).
		/// </summary>
		public int hg()
		{
			int result = this.component.mN().y();
			return result;
		}

		public void Hz(int port)
		{
			try
			{
				this.component.mN().S(port);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads mN().C(). pT writes through mN().g.
		/// </summary>
		public string hS()
		{
			object result = this.component.mN().C();
			return (string) result;
		}

		public void pT(string username)
		{
			try
			{
				this.component.mN().g(username);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// The Rdp view's lm() gives a bool here. component.lm() without the cast is read as a
		/// string by Dx.
		/// </summary>
		public bool hJ()
		{
			bool result = ((Rdp) this.component).lm();
			return result;
		}

		/// <summary>
		/// Reads bo(). pN writes through dn(n).
		/// </summary>
		public string hf()
		{
			object result = this.component.bo();
			return (string) result;
		}

		public void pN(string n)
		{
			try
			{
				this.component.dn(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Raw code read from Kl(). hP names it, and pH and pB write a code through DK.
		/// </summary>
		public int hQ()
		{
			int result = this.component.Kl();
			return result;
		}

		public string hP()
		{
			string result;
			try
			{
				// Example: code 2 gives V4, and code 3 gives AUTO.
				int num = this.hQ();
				int num2 = num;
				switch (num2)
				{
				case 0:
					result = "V2";
					break;
				case 1:
					result = "V3";
					break;
				case 2:
					result = "V4";
					break;
				case 3:
					result = "AUTO";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'ȗ', 583));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void pH(int n)
		{
			try
			{
				this.component.DK(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void pB(string n)
		{
			try
			{
				bool flag = n == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(n, 169, '\u0094');
				bool flag2 = obj is string;
				if (flag2)
				{
					// The names are tested in the order V2, V3, V4, AUTO. Example: a match on AUTO
					// calls pH(3).
					bool flag3 = FRC.F<string, string>(obj as string, "V2", 860, 869);
					if (flag3)
					{
						this.pH(0);
					}
					else
					{
						bool flag4 = FRC.F<string, string>(obj as string, "V3", 745, 720);
						if (flag4)
						{
							this.pH(1);
						}
						else
						{
							bool flag5 = FRC.F<string, string>(obj as string, "V4", 811, 786);
							if (flag5)
							{
								this.pH(2);
							}
							else
							{
								bool flag6 = FRC.F<string, string>(obj as string, "AUTO", 230, 223);
								if (flag6)
								{
									this.pH(3);
								}
								else
								{
									throw new CodedException("The Enum string value '" + n + "' is invalid.");
								}
							}
						}
					}
				}
				else
				{
					throw new CodedException("The Enum string value '" + n + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads f(). pO writes through D(n).
		/// </summary>
		public string hK()
		{
			object result = this.component.f();
			return (string) result;
		}

		public void pO(string n)
		{
			try
			{
				this.component.D(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads lQ(). pE writes through component.v(v), the string overload, not the parameterless
		/// v() that returns the sub-object used from C() to NY.
		/// </summary>
		public string hZ()
		{
			object result = this.component.lQ();
			return (string) result;
		}

		public void pE(string v)
		{
			try
			{
				this.component.v(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// The EE() list of the Rdp view, whose entries are RLj. The parameterless component.EE()
		/// called by mW is a separate action.
		/// </summary>
		public int Do()
		{
			int result = aR.O<System.Collections.ArrayList>(((Rdp) this.component).EE(), 'Ȼ', 'ɞ');
			return result;
		}

		/// <summary>
		/// MM.E picks the entry at n, and it is cast to RLj. A wrong element type raises
		/// InvalidCastException and is not caught.
		/// </summary>
		public string pS(int n)
		{
			object result = ((RLj) MM.E<System.Collections.ArrayList>(((Rdp) this.component).EE(), n, 903, 905)).T();
			return (string) result;
		}

		/// <summary>
		/// Writes through the one-argument T(v) on the RLj entry, while pS reads the parameterless
		/// T().
		/// </summary>
		public void J(int n, string v)
		{
			try
			{
				((RLj) MM.E<System.Collections.ArrayList>(((Rdp) this.component).EE(), n, 489, 487)).T(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads v() from the RLj entry at n. bE writes through f(v).
		/// </summary>
		public string pK(int n)
		{
			object result = ((RLj) MM.E<System.Collections.ArrayList>(((Rdp) this.component).EE(), n, 280, 278)).v();
			return (string) result;
		}

		public void bE(int n, string v)
		{
			try
			{
				((RLj) MM.E<System.Collections.ArrayList>(((Rdp) this.component).EE(), n, 984, 982)).f(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads Ku() through the Rdp view, with no wrapping.
		/// </summary>
		public string DW()
		{
			object result = ((Rdp) this.component).Ku();
			return (string) result;
		}

		/// <summary>
		/// Writes through Yi, which the constructor presets with an empty string.
		/// </summary>
		public void pr(string n)
		{
			try
			{
				this.component.Yi(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Clears the setting with bJ(null). Dh, bb and u install a new RjL built with no
		/// arguments, with two arguments, or with host, port, user and a fourth string.
		/// </summary>
		public void Dr()
		{
			try
			{
				this.component.bJ(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Dh()
		{
			try
			{
				this.component.bJ(new RjL());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void bb(string t, int tp)
		{
			try
			{
				this.component.bJ(new RjL(t, tp));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void u(string host, int port, string user, string n)
		{
			try
			{
				this.component.bJ(new RjL(host, port, user, n));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// The KK() reached through the Rdp cast, used from DD to cE, returns an object whose
		/// members differ from those of component.KK() used from DA onward. For example, its K() is
		/// read as an int by Dy, while component.KK().K() is read as a bool by DA.
		/// </summary>
		public int DD()
		{
			int result = ((Rdp) this.component).KK().S();
			return result;
		}

		/// <summary>
		/// This table stops at 5 NEGOTIATE. Unlike the 0 to 6 table used by B(), code 6 raises CodedException
		/// here, and pv accepts no OAUTH.
		/// </summary>
		public string De()
		{
			string result;
			try
			{
				// Example: code 5 gives NEGOTIATE, and 6 goes to the default branch.
				int num = this.DD();
				int num2 = num;
				switch (num2)
				{
				case 0:
					result = "BASIC";
					break;
				case 1:
					result = "DIGEST";
					break;
				case 2:
					result = "PROPRIETARY";
					break;
				case 3:
					result = "NONE";
					break;
				case 4:
					result = "NTLM";
					break;
				case 5:
					result = "NEGOTIATE";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'ǿ', 431));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes the code unchecked through the Rdp view's KK().B(n).
		/// </summary>
		public void pX(int n)
		{
			try
			{
				((Rdp) this.component).KK().B(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Uses the same conversion arguments as B(string), but the final error is built with StringConcatProxy.Q
		/// instead of RvB.J.
		/// </summary>
		public void pv(string n)
		{
			try
			{
				bool flag = n == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// The conversion uses the same fixed arguments as B(string). Example: OAUTH
				// matches no case here and reaches the throw.
				object obj = ResultColumn.F<string>(n, 426, 'Ɨ');
				bool flag2 = obj is string;
				if (flag2)
				{
					switch (obj as string)
					{
					case "BASIC":
						this.pX(0);
						return;
					case "DIGEST":
						this.pX(1);
						return;
					case "PROPRIETARY":
						this.pX(2);
						return;
					case "NONE":
						this.pX(3);
						return;
					case "NTLM":
						this.pX(4);
						return;
					case "NEGOTIATE":
						this.pX(5);
						return;
					}
				}
				throw new CodedException(StringConcatProxy.Q<string>("The Enum string value '", n, "' is invalid.", 'ǯ', 477));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads the bool u() of the Rdp view's KK(). pL writes through K(s), and cT uses the
		/// one-argument u(host).
		/// </summary>
		public bool DI()
		{
			bool result = ((Rdp) this.component).KK().u();
			return result;
		}

		public void pL(bool s)
		{
			try
			{
				((Rdp) this.component).KK().K(s);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads m() from the Rdp view's KK(). cT writes through u(host).
		/// </summary>
		public string DU()
		{
			object result = ((Rdp) this.component).KK().m();
			return (string) result;
		}

		public void cT(string host)
		{
			try
			{
				((Rdp) this.component).KK().u(host);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads the int P() from the Rdp view's KK(). cN writes through v(port).
		/// </summary>
		public int DB()
		{
			int result = ((Rdp) this.component).KK().P();
			return result;
		}

		public void cN(int port)
		{
			try
			{
				((Rdp) this.component).KK().v(port);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads the parameterless v() from the same KK() object, while cN uses the int overload
		/// v(port). cH writes through J(username).
		/// </summary>
		public string DV()
		{
			object result = ((Rdp) this.component).KK().v();
			return (string) result;
		}

		public void cH(string username)
		{
			try
			{
				((Rdp) this.component).KK().J(username);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Raw code read from K() on the Rdp view's KK(). Dt names it, and cB and cO write a code
		/// through N(n).
		/// </summary>
		public int Dy()
		{
			int result = ((Rdp) this.component).KK().K();
			return result;
		}

		public string Dt()
		{
			string result;
			try
			{
				// Example: code 0 gives AUTOMATIC, and code 3 gives TUNNEL.
				int num = this.Dy();
				int num2 = num;
				switch (num2)
				{
				case 0:
					result = "AUTOMATIC";
					break;
				case 1:
					result = "ALWAYS";
					break;
				case 2:
					result = "NEVER";
					break;
				case 3:
					result = "TUNNEL";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", ',', 124));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void cB(int n)
		{
			try
			{
				((Rdp) this.component).KK().N(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void cO(string n)
		{
			try
			{
				bool flag = n == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(n, 290, 'ğ');
				bool flag2 = obj is string;
				if (flag2)
				{
					// The names are tested in the order AUTOMATIC, ALWAYS, NEVER, TUNNEL. Example:
					// a match on NEVER calls cB(2).
					bool flag3 = FRC.F<string, string>(obj as string, "AUTOMATIC", 868, 861);
					if (flag3)
					{
						this.cB(0);
					}
					else
					{
						bool flag4 = FRC.F<string, string>(obj as string, "ALWAYS", 351, 358);
						if (flag4)
						{
							this.cB(1);
						}
						else
						{
							bool flag5 = FRC.F<string, string>(obj as string, "NEVER", 456, 497);
							if (flag5)
							{
								this.cB(2);
							}
							else
							{
								bool flag6 = FRC.F<string, string>(obj as string, "TUNNEL", 725, 748);
								if (flag6)
								{
									this.cB(3);
								}
								else
								{
									throw new CodedException("The Enum string value '" + n + "' is invalid.");
								}
							}
						}
					}
				}
				else
				{
					throw new CodedException("The Enum string value '" + n + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads T() from the Rdp view's KK(). cE writes through C(url).
		/// </summary>
		public string Dn()
		{
			object result = ((Rdp) this.component).KK().T();
			return (string) result;
		}

		public void cE(string url)
		{
			try
			{
				((Rdp) this.component).KK().C(url);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// From here to dT, each getter reads a parameterless member of component and its setter
		/// writes through a differently named one: lg and DF, lm and DD, lJ and DA, la and Du, w
		/// and X, lZ and DX, Kf and De.
		/// </summary>
		public string Dm()
		{
			object result = this.component.lg();
			return (string) result;
		}

		public void cS(string v)
		{
			try
			{
				this.component.DF(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// component.lm() without the Rdp cast, read here as a string. hJ reads the Rdp form as a
		/// bool.
		/// </summary>
		public string Dx()
		{
			object result = this.component.lm();
			return (string) result;
		}

		public void cK(string n)
		{
			try
			{
				this.component.DD(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string DC()
		{
			object result = this.component.lJ();
			return (string) result;
		}

		public void cr(string n)
		{
			try
			{
				this.component.DA(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Dg()
		{
			object result = this.component.la();
			return (string) result;
		}

		public void cX(string n)
		{
			try
			{
				this.component.Du(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string DS()
		{
			object result = this.component.w();
			return (string) result;
		}

		public void cv(string n)
		{
			try
			{
				this.component.X(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string DJ()
		{
			object result = this.component.lZ();
			return (string) result;
		}

		public void cL(string n)
		{
			try
			{
				this.component.DX(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Df()
		{
			object result = this.component.Kf();
			return (string) result;
		}

		public void dT(string n)
		{
			try
			{
				this.component.De(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// The KK() getters from here down have no try block, so any CodedException they throw reaches the
		/// caller unwrapped.
		/// </summary>
		public bool DA()
		{
			bool result = this.component.KK().K();
			return result;
		}

		public string DQ()
		{
			// Casting KK()'s result to RTH selects a P() and, in eK, a C() reached through that
			// type. Without the cast, C() is read as an int by em.
			object result = ((RTH) this.component.KK()).P();
			return (string) result;
		}

		public string DP()
		{
			object result = this.component.KK().r();
			return (string) result;
		}

		public string Dl()
		{
			object result = this.component.KK().D();
			return (string) result;
		}

		public string DK()
		{
			object result = this.component.KK().B();
			return (string) result;
		}

		/// <summary>
		/// Raw code read from KK().y(). er names it, and no setter for it exists in this class.
		/// </summary>
		public int DZ()
		{
			int result = this.component.KK().y();
			return result;
		}

		public string er()
		{
			string result;
			try
			{
				// Example: code 2 gives MANY, and code 3 takes the default branch and becomes FpB.
				int num = this.DZ();
				int num2 = num;
				switch (num2)
				{
				case 0:
					result = "ZERO_ONE";
					break;
				case 1:
					result = "ONE";
					break;
				case 2:
					result = "MANY";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'Ȅ', 596));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public string eD()
		{
			object result = this.component.KK().m();
			return (string) result;
		}

		public string eB()
		{
			object result = this.component.KK().i();
			return (string) result;
		}

		public bool ey()
		{
			bool result = this.component.KK().Z();
			return result;
		}

		/// <summary>
		/// Raw code read from KK().C(). eC names it.
		/// </summary>
		public int em()
		{
			int result = this.component.KK().C();
			return result;
		}

		public string eC()
		{
			string result;
			try
			{
				// Example: code 1 gives CASCADE, and code 3 gives SET_DEFAULT.
				int num = this.em();
				int num2 = num;
				switch (num2)
				{
				case 0:
					result = "NONE";
					break;
				case 1:
					result = "CASCADE";
					break;
				case 2:
					result = "SET_NULL";
					break;
				case 3:
					result = "SET_DEFAULT";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'ƴ', 484));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public string eg()
		{
			object result = this.component.KK().Wr();
			return (string) result;
		}

		/// <summary>
		/// Int read from KK().WD(), without wrapping.
		/// </summary>
		public int eS()
		{
			int result = this.component.KK().WD();
			return result;
		}

		public int eJ()
		{
			int result = this.component.KK().WB();
			return result;
		}

		/// <summary>
		/// The only setter on component.KK() in this run. It writes through X(n), and a
		/// CodedException becomes FpB.
		/// </summary>
		public void dN(int n)
		{
			try
			{
				this.component.KK().X(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string ef()
		{
			object result = this.component.KK().Wy();
			return (string) result;
		}

		public string eQ()
		{
			object result = this.component.KK().Wm();
			return (string) result;
		}

		public string eP()
		{
			object result = this.component.KK().g();
			return (string) result;
		}

		public string eK()
		{
			object result = ((RTH) this.component.KK()).C();
			return (string) result;
		}

		public string eZ()
		{
			object result = this.component.KK().S();
			return (string) result;
		}

		public string Ir()
		{
			object result = this.component.KK().J();
			return (string) result;
		}

		public string ID()
		{
			object result = this.component.KK().f();
			return (string) result;
		}

		/// <summary>
		/// Raw code read from KK().Q(). Iy names it with the same three-name table as er.
		/// </summary>
		public int IB()
		{
			int result = this.component.KK().Q();
			return result;
		}

		public string Iy()
		{
			string result;
			try
			{
				// Example: code 0 gives ZERO_ONE.
				int num = this.IB();
				int num2 = num;
				switch (num2)
				{
				case 0:
					result = "ZERO_ONE";
					break;
				case 1:
					result = "ONE";
					break;
				case 2:
					result = "MANY";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'ǽ', 429));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public string Im()
		{
			object result = this.component.KK().P();
			return (string) result;
		}

		public string IC()
		{
			object result = this.component.KK().WC();
			return (string) result;
		}

		/// <summary>
		/// Reads KE(). IS reads Kt(), and dH writes through Dw(n).
		/// </summary>
		public int Ig()
		{
			int result = this.component.KE();
			return result;
		}

		public int IS()
		{
			int result = this.component.Kt();
			return result;
		}

		public void dH(int n)
		{
			try
			{
				this.component.Dw(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Each call fetches KR() again and reads one of its members. IJ, If and IQ read P(), i()
		/// and C().
		/// </summary>
		public string IJ()
		{
			object result = this.component.KR().P();
			return (string) result;
		}

		public string If()
		{
			object result = this.component.KR().i();
			return (string) result;
		}

		public string IQ()
		{
			object result = this.component.KR().C();
			return (string) result;
		}

		/// <summary>
		/// Reads Kb(). IK reads Kh(), and dB writes through DH(n).
		/// </summary>
		public int IP()
		{
			int result = this.component.Kb();
			return result;
		}

		public int IK()
		{
			int result = this.component.Kh();
			return result;
		}

		public void dB(int n)
		{
			try
			{
				this.component.DH(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads the array from Kp() and returns it as string[].
		/// </summary>
		public string[] IZ()
		{
			object result = this.component.Kp();
			return (string[]) result;
		}

		/// <summary>
		/// component.Kx() without the Rdp cast returns an object. Ur to Ug read T, P, B, i, N, C
		/// and H from it, with B() and N() read as bools.
		/// </summary>
		public string Ur()
		{
			object result = this.component.Kx().T();
			return (string) result;
		}

		public string UD()
		{
			object result = this.component.Kx().P();
			return (string) result;
		}

		public bool UB()
		{
			bool result = this.component.Kx().B();
			return result;
		}

		public string Uy()
		{
			object result = this.component.Kx().i();
			return (string) result;
		}

		public bool Um()
		{
			bool result = this.component.Kx().N();
			return result;
		}

		public string UC()
		{
			object result = this.component.Kx().C();
			return (string) result;
		}

		public string Ug()
		{
			object result = this.component.Kx().H();
			return (string) result;
		}

		/// <summary>
		/// Reads Kw(). UJ reads component.Kv() as an int, while nf reads the Rdp view's Kv() as a
		/// string. dO writes through Dt(n).
		/// </summary>
		public int US()
		{
			int result = this.component.Kw();
			return result;
		}

		public int UJ()
		{
			int result = this.component.Kv();
			return result;
		}

		public void dO(int n)
		{
			try
			{
				this.component.Dt(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// component.KQ() without the Rdp cast returns an object. Uf to BW read from it the same
		/// member names that Ur to Ug read from Kx().
		/// </summary>
		public string Uf()
		{
			object result = this.component.KQ().T();
			return (string) result;
		}

		public string UQ()
		{
			object result = this.component.KQ().P();
			return (string) result;
		}

		public bool UP()
		{
			bool result = this.component.KQ().B();
			return result;
		}

		public string UK()
		{
			object result = this.component.KQ().i();
			return (string) result;
		}

		public bool UZ()
		{
			bool result = this.component.KQ().N();
			return result;
		}

		public string Bo()
		{
			object result = this.component.KQ().C();
			return (string) result;
		}

		public string BW()
		{
			object result = this.component.KQ().H();
			return (string) result;
		}

		/// <summary>
		/// Reads Kg(). Bh reads Kc(), and dE writes through DJ(n).
		/// </summary>
		public int Br()
		{
			int result = this.component.Kg();
			return result;
		}

		public int Bh()
		{
			int result = this.component.Kc();
			return result;
		}

		public void dE(int n)
		{
			try
			{
				this.component.DJ(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads Kd(). dS writes through Dc(body).
		/// </summary>
		public string BD()
		{
			object result = this.component.Kd();
			return (string) result;
		}

		public void dS(string body)
		{
			try
			{
				this.component.Dc(body);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Clears the setting by passing null to YN. The methods from BI to g install a new RSS
		/// built from the given arguments.
		/// </summary>
		public void Be()
		{
			try
			{
				this.component.YN(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void BI()
		{
			try
			{
				this.component.YN(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void dK(bool onlyValidate)
		{
			try
			{
				this.component.YN(new RSS(onlyValidate));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void dr(string password)
		{
			try
			{
				this.component.YN(new RSS(password));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void bY(string password, bool onlyValidate)
		{
			try
			{
				this.component.YN(new RSS(password, onlyValidate));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// A non-null array goes through ndF.T&lt;Array&gt; with two fixed arguments, and the
		/// result is cast back to byte[]. A null array skips that call and reaches RSS as null.
		/// </summary>
		public void dX(byte[] privateKeyBytes)
		{
			try
			{
				this.component.YN(new RSS(privateKeyBytes != null ? (byte[]) ndF.T<System.Array>(privateKeyBytes, '̨', '̒') : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void bp(byte[] privateKeyBytes, bool onlyValidate)
		{
			try
			{
				this.component.YN(new RSS(privateKeyBytes != null ? (byte[]) ndF.T<System.Array>(privateKeyBytes, 'x', 'B') : null, onlyValidate));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Passes keyType and the three strings to RSS without change. K(int,...) adds the
		/// onlyValidate flag.
		/// </summary>
		public void E(int keyType, string privateKeyFile, string password, string f)
		{
			try
			{
				this.component.YN(new RSS(keyType, privateKeyFile, password, f));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void K(int keyType, string privateKeyFile, string password, string saveToFile, bool onlyValidate)
		{
			try
			{
				this.component.YN(new RSS(keyType, privateKeyFile, password, saveToFile, onlyValidate));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Mixes a file path with key bytes. Only the byte array goes through the null test and
		/// ndF.T.
		/// </summary>
		public void P(int keyType, string privateKeyFile, string password, byte[] privateKeyBytes)
		{
			try
			{
				this.component.YN(new RSS(keyType, privateKeyFile, password, privateKeyBytes != null ? (byte[]) ndF.T<System.Array>(privateKeyBytes, 'Ì', 'ö') : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void H(int keyType, string privateKeyFile, string password, byte[] privateKeyBytes, bool onlyValidate)
		{
			try
			{
				this.component.YN(new RSS(keyType, privateKeyFile, password, privateKeyBytes != null ? (byte[]) ndF.T<System.Array>(privateKeyBytes, 'Ƀ', 'ɹ') : null, onlyValidate));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// The key arrives as bytes in pk, which goes through the null test and ndF.T. The other
		/// arguments are passed as given.
		/// </summary>
		public void r(int keyType, byte[] pk, string password, string f)
		{
			try
			{
				this.component.YN(new RSS(keyType, pk != null ? (byte[]) ndF.T<System.Array>(pk, 'G', '}') : null, password, f));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void O(int keyType, byte[] pk, string password, string saveToFile, bool onlyValidate)
		{
			try
			{
				this.component.YN(new RSS(keyType, pk != null ? (byte[]) ndF.T<System.Array>(pk, 'ƪ', 'Ɛ') : null, password, saveToFile, onlyValidate));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Each of the two arrays gets its own null test and its own ndF.T arguments, so either may
		/// be null independently of the other.
		/// </summary>
		public void a(int keyType, byte[] pk, string password, byte[] privateKeyBytes)
		{
			try
			{
				this.component.YN(new RSS(keyType, pk != null ? (byte[]) ndF.T<System.Array>(pk, 'ɼ', 'Ɇ') : null, password, privateKeyBytes != null ? (byte[]) ndF.T<System.Array>(privateKeyBytes, 'à', 'Ú') : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void g(int keyType, byte[] pk, string password, byte[] privateKeyBytes, bool onlyValidate)
		{
			try
			{
				this.component.YN(new RSS(keyType, pk != null ? (byte[]) ndF.T<System.Array>(pk, 'ς', 'ϸ') : null, password, privateKeyBytes != null ? (byte[]) ndF.T<System.Array>(privateKeyBytes, 'ſ', 'Ņ') : null, onlyValidate));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Every member from BU to Vg calls component.mT() anew. bW() and mj() below are used
		/// through exactly the same member names.
		/// </summary>
		public string BU()
		{
			object result = this.component.mT().DH();
			return (string) result;
		}

		/// <summary>
		/// Reads the bytes from mT().S(). dv, v(byte[],int,int) and dL all write through mT().a.
		/// </summary>
		public byte[] BB()
		{
			object result = this.component.mT().S();
			return (byte[]) result;
		}

		/// <summary>
		/// Same null handling as the RSS overloads: a non-null array goes through ndF.T, and null
		/// is passed straight to a().
		/// </summary>
		public void dv(byte[] publicKeyBytes)
		{
			try
			{
				this.component.mT().a(publicKeyBytes != null ? (byte[]) ndF.T<System.Array>(publicKeyBytes, 'Ȃ', 'ȸ') : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Only the range from startPos for length bytes is taken, through TextByteUtil.S. For example,
		/// startPos 4 and length 16 use bytes 4 to 19 of the array.
		/// </summary>
		public void v(byte[] publicKeyBytes, int startPos, int length)
		{
			try
			{
				this.component.mT().a(TextByteUtil.S(publicKeyBytes, startPos, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// The string form is converted with TextByteUtil.HP and then stored through the same a() setter as
		/// the byte overloads.
		/// </summary>
		public void dL(string publicKeyStr)
		{
			try
			{
				this.component.mT().a(TextByteUtil.HP(publicKeyStr));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads mT().DR(). By reads mT().Dw(), and FT writes through mT().r(f).
		/// </summary>
		public string BV()
		{
			object result = this.component.mT().DR();
			return (string) result;
		}

		public string By()
		{
			object result = this.component.mT().Dw();
			return (string) result;
		}

		public void FT(string f)
		{
			try
			{
				this.component.mT().r(f);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Bt()
		{
			object result = this.component.mT().Ac();
			return (string) result;
		}

		public string Bn()
		{
			object result = this.component.mT().DP();
			return (string) result;
		}

		public string Bm()
		{
			object result = this.component.mT().DI();
			return (string) result;
		}

		public bool Bx()
		{
			bool result = this.component.mT().Do();
			return result;
		}

		public string BC()
		{
			object result = this.component.mT().Dn();
			return (string) result;
		}

		public string Bg()
		{
			object result = this.component.mT().Dl();
			return (string) result;
		}

		public string BS()
		{
			object result = this.component.mT().Dz();
			return (string) result;
		}

		/// <summary>
		/// Writes through mT().L(n). Its getter BS reads mT().Dz().
		/// </summary>
		public void FN(string n)
		{
			try
			{
				this.component.mT().L(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int BJ()
		{
			int result = this.component.mT().AF();
			return result;
		}

		public string Bf()
		{
			object result = this.component.mT().AD();
			return (string) result;
		}

		public string BA()
		{
			object result = this.component.mT().AA();
			return (string) result;
		}

		/// <summary>
		/// Reads bytes from mT().J(). The three setters that follow, FH, Q(byte[],int,int) and FB,
		/// all write through mT().O.
		/// </summary>
		public byte[] BQ()
		{
			object result = this.component.mT().J();
			return (byte[]) result;
		}

		public void FH(byte[] b)
		{
			try
			{
				this.component.mT().O(b != null ? (byte[]) ndF.T<System.Array>(b, 'ɥ', 'ɟ') : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// The range is taken through TextByteUtil.S, in the same way v(byte[],int,int) does for
		/// the a() setter. The result lands in the O setter.
		/// </summary>
		public void Q(byte[] b, int startPos, int numBytes)
		{
			try
			{
				this.component.mT().O(TextByteUtil.S(b, startPos, numBytes));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void FB(string b)
		{
			try
			{
				this.component.mT().O(TextByteUtil.HP(b));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads mT().P(). FO writes through mT().g(password).
		/// </summary>
		public string BP()
		{
			object result = this.component.mT().P();
			return (string) result;
		}

		public void FO(string password)
		{
			try
			{
				this.component.mT().g(password);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Raw code read from mT().Q(). BK names it from an 18-entry table, and FE and FS write a
		/// code through mT().H(n).
		/// </summary>
		public int Bl()
		{
			int result = this.component.mT().Q();
			return result;
		}

		public string BK()
		{
			string result;
			try
			{
				// Example: code 10 gives SSHPUBLIC_KEY_BLOB, while SSHPUBLIC_KEY_FILE is 13, so
				// the FILE and BLOB names do not sit in adjacent codes for every kind.
				int num = this.Bl();
				int num2 = num;
				switch (num2)
				{
				case 0:
					result = "USER";
					break;
				case 1:
					result = "MACHINE";
					break;
				case 2:
					result = "PFXFILE";
					break;
				case 3:
					result = "PFXBLOB";
					break;
				case 4:
					result = "JKSFILE";
					break;
				case 5:
					result = "JKSBLOB";
					break;
				case 6:
					result = "PEMKEY_FILE";
					break;
				case 7:
					result = "PEMKEY_BLOB";
					break;
				case 8:
					result = "PUBLIC_KEY_FILE";
					break;
				case 9:
					result = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					result = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					result = "P7BFILE";
					break;
				case 12:
					result = "P7BBLOB";
					break;
				case 13:
					result = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					result = "PPKFILE";
					break;
				case 15:
					result = "PPKBLOB";
					break;
				case 16:
					result = "XMLFILE";
					break;
				case 17:
					result = "XMLBLOB";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'ʢ', 754));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes the code unchecked through mT().H(n).
		/// </summary>
		public void FE(int n)
		{
			try
			{
				this.component.mT().H(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Null is rejected first. Any converted value that is not one of the 18 names falls
		/// through to the StringConcatProxy.Q error after the switch.
		/// </summary>
		public void FS(string n)
		{
			try
			{
				bool flag = n == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(n, 682, 'ʗ');
				bool flag2 = obj is string;
				if (flag2)
				{
					switch (obj as string)
					{
					case "USER":
						this.FE(0);
						return;
					case "MACHINE":
						this.FE(1);
						return;
					case "PFXFILE":
						this.FE(2);
						return;
					case "PFXBLOB":
						this.FE(3);
						return;
					case "JKSFILE":
						this.FE(4);
						return;
					case "JKSBLOB":
						this.FE(5);
						return;
					case "PEMKEY_FILE":
						this.FE(6);
						return;
					case "PEMKEY_BLOB":
						this.FE(7);
						return;
					case "PUBLIC_KEY_FILE":
						this.FE(8);
						return;
					case "PUBLIC_KEY_BLOB":
						this.FE(9);
						return;
					case "SSHPUBLIC_KEY_BLOB":
						this.FE(10);
						return;
					case "P7BFILE":
						this.FE(11);
						return;
					case "P7BBLOB":
						this.FE(12);
						return;
					case "SSHPUBLIC_KEY_FILE":
						this.FE(13);
						return;
					case "PPKFILE":
						this.FE(14);
						return;
					case "PPKBLOB":
						this.FE(15);
						return;
					case "XMLFILE":
						this.FE(16);
						return;
					case "XMLBLOB":
						this.FE(17);
						return;
					}
				}
				throw new CodedException(StringConcatProxy.Q<string>("The Enum string value '", n, "' is invalid.", '̉', 821));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Reads mT().DG(). FK writes through the one-argument mT().J(n), while BQ reads the
		/// parameterless J() as bytes.
		/// </summary>
		public string BZ()
		{
			object result = this.component.mT().DG();
			return (string) result;
		}

		public void FK(string n)
		{
			try
			{
				this.component.mT().J(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Vr()
		{
			object result = this.component.mT().Du();
			return (string) result;
		}

		public string VD()
		{
			object result = this.component.mT().Au();
			return (string) result;
		}

		public string VB()
		{
			object result = this.component.mT().AX();
			return (string) result;
		}

		public string Vy()
		{
			object result = this.component.mT().Ae();
			return (string) result;
		}

		public string Vm()
		{
			object result = this.component.mT().AK();
			return (string) result;
		}

		/// <summary>
		/// Writes through mT().Z(n). Its getter Vm reads mT().AK().
		/// </summary>
		public void Fr(string n)
		{
			try
			{
				this.component.mT().Z(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int VC()
		{
			int result = this.component.mT().Aw();
			return result;
		}

		/// <summary>
		/// Writes the int through mT().HK(n). VC reads it back through mT().Aw().
		/// </summary>
		public void FX(int n)
		{
			try
			{
				this.component.mT().HK(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Vg()
		{
			object result = this.component.mT().Ay();
			return (string) result;
		}

		/// <summary>
		/// The same set of RSS overloads as the group from Be to g, with the same null handling.
		/// Each of them goes to dW instead of YN.
		/// </summary>
		public void VS()
		{
			try
			{
				this.component.dW(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void VJ()
		{
			try
			{
				this.component.dW(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Fv(bool onlyValidate)
		{
			try
			{
				this.component.dW(new RSS(onlyValidate));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void FL(string password)
		{
			try
			{
				this.component.dW(new RSS(password));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void bU(string password, bool onlyValidate)
		{
			try
			{
				this.component.dW(new RSS(password, onlyValidate));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void BT(byte[] privateKeyBytes)
		{
			try
			{
				this.component.dW(new RSS(privateKeyBytes != null ? (byte[]) ndF.T<System.Array>(privateKeyBytes, '̽', '̇') : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void bg(byte[] privateKeyBytes, bool onlyValidate)
		{
			try
			{
				this.component.dW(new RSS(privateKeyBytes != null ? (byte[]) ndF.T<System.Array>(privateKeyBytes, 'Φ', 'Μ') : null, onlyValidate));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Q(int keyType, string privateKeyFile, string password, string f)
		{
			try
			{
				this.component.dW(new RSS(keyType, privateKeyFile, password, f));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void J(int keyType, string privateKeyFile, string password, string saveToFile, bool onlyValidate)
		{
			try
			{
				this.component.dW(new RSS(keyType, privateKeyFile, password, saveToFile, onlyValidate));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void m(int keyType, string privateKeyFile, string password, byte[] privateKeyBytes)
		{
			try
			{
				this.component.dW(new RSS(keyType, privateKeyFile, password, privateKeyBytes != null ? (byte[]) ndF.T<System.Array>(privateKeyBytes, 'ª', '\u0090') : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void a(int keyType, string privateKeyFile, string password, byte[] privateKeyBytes, bool onlyValidate)
		{
			try
			{
				this.component.dW(new RSS(keyType, privateKeyFile, password, privateKeyBytes != null ? (byte[]) ndF.T<System.Array>(privateKeyBytes, 'Ϡ', 'Ϛ') : null, onlyValidate));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void w(int keyType, byte[] pk, string password, string f)
		{
			try
			{
				this.component.dW(new RSS(keyType, pk != null ? (byte[]) ndF.T<System.Array>(pk, 'ɓ', 'ɩ') : null, password, f));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void i(int keyType, byte[] pk, string password, string saveToFile, bool onlyValidate)
		{
			try
			{
				this.component.dW(new RSS(keyType, pk != null ? (byte[]) ndF.T<System.Array>(pk, 'ʗ', 'ʭ') : null, password, saveToFile, onlyValidate));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void S(int keyType, byte[] pk, string password, byte[] privateKeyBytes)
		{
			try
			{
				this.component.dW(new RSS(keyType, pk != null ? (byte[]) ndF.T<System.Array>(pk, 'ƹ', 'ƃ') : null, password, privateKeyBytes != null ? (byte[]) ndF.T<System.Array>(privateKeyBytes, 'm', 'W') : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void D(int keyType, byte[] pk, string password, byte[] privateKeyBytes, bool onlyValidate)
		{
			try
			{
				this.component.dW(new RSS(keyType, pk != null ? (byte[]) ndF.T<System.Array>(pk, 'Ϝ', 'Ϧ') : null, password, privateKeyBytes != null ? (byte[]) ndF.T<System.Array>(privateKeyBytes, 'ˉ', '˳') : null, onlyValidate));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Every member from Vf to yA calls component.bW() and uses the same member names as the
		/// mT() group.
		/// </summary>
		public string Vf()
		{
			object result = this.component.bW().DH();
			return (string) result;
		}

		public byte[] VQ()
		{
			object result = this.component.bW().S();
			return (byte[]) result;
		}

		public void BN(byte[] publicKeyBytes)
		{
			try
			{
				this.component.bW().a(publicKeyBytes != null ? (byte[]) ndF.T<System.Array>(publicKeyBytes, '̦', '̜') : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Range form for the bW() key, taken through TextByteUtil.S and stored through bW().a.
		/// </summary>
		public void X(byte[] publicKeyBytes, int startPos, int length)
		{
			try
			{
				this.component.bW().a(TextByteUtil.S(publicKeyBytes, startPos, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void BH(string publicKeyStr)
		{
			try
			{
				this.component.bW().a(TextByteUtil.HP(publicKeyStr));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string VP()
		{
			object result = this.component.bW().DR();
			return (string) result;
		}

		public string VK()
		{
			object result = this.component.bW().Dw();
			return (string) result;
		}

		public void Bp(string f)
		{
			try
			{
				this.component.bW().r(f);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string VZ()
		{
			object result = this.component.bW().Ac();
			return (string) result;
		}

		public string yo()
		{
			object result = this.component.bW().DP();
			return (string) result;
		}

		public string yW()
		{
			object result = this.component.bW().DI();
			return (string) result;
		}

		public bool yr()
		{
			bool result = this.component.bW().Do();
			return result;
		}

		public string yh()
		{
			object result = this.component.bW().Dn();
			return (string) result;
		}

		public string yD()
		{
			object result = this.component.bW().Dl();
			return (string) result;
		}

		public string ye()
		{
			object result = this.component.bW().Dz();
			return (string) result;
		}

		public void Bc(string n)
		{
			try
			{
				this.component.bW().L(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int yI()
		{
			int result = this.component.bW().AF();
			return result;
		}

		public string yU()
		{
			object result = this.component.bW().AD();
			return (string) result;
		}

		public string yB()
		{
			object result = this.component.bW().AA();
			return (string) result;
		}

		public byte[] yV()
		{
			object result = this.component.bW().J();
			return (byte[]) result;
		}

		public void Bd(byte[] b)
		{
			try
			{
				this.component.bW().O(b != null ? (byte[]) ndF.T<System.Array>(b, 'ͅ', 'Ϳ') : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Range form for bW().O. Bd and BF are the other two ways to write it.
		/// </summary>
		public void a(byte[] b, int startPos, int numBytes)
		{
			try
			{
				this.component.bW().O(TextByteUtil.S(b, startPos, numBytes));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void BF(string b)
		{
			try
			{
				this.component.bW().O(TextByteUtil.HP(b));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string yy()
		{
			object result = this.component.bW().P();
			return (string) result;
		}

		public void BB(string password)
		{
			try
			{
				this.component.bW().g(password);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int yt()
		{
			int result = this.component.bW().Q();
			return result;
		}

		public string yn()
		{
			string result;
			try
			{
				// Example: code 2 gives PFXFILE. Any code above 17 takes the default branch.
				int num = this.yt();
				int num2 = num;
				switch (num2)
				{
				case 0:
					result = "USER";
					break;
				case 1:
					result = "MACHINE";
					break;
				case 2:
					result = "PFXFILE";
					break;
				case 3:
					result = "PFXBLOB";
					break;
				case 4:
					result = "JKSFILE";
					break;
				case 5:
					result = "JKSBLOB";
					break;
				case 6:
					result = "PEMKEY_FILE";
					break;
				case 7:
					result = "PEMKEY_BLOB";
					break;
				case 8:
					result = "PUBLIC_KEY_FILE";
					break;
				case 9:
					result = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					result = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					result = "P7BFILE";
					break;
				case 12:
					result = "P7BBLOB";
					break;
				case 13:
					result = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					result = "PPKFILE";
					break;
				case 15:
					result = "PPKBLOB";
					break;
				case 16:
					result = "XMLFILE";
					break;
				case 17:
					result = "XMLBLOB";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'ƾ', 494));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void BG(int n)
		{
			try
			{
				this.component.bW().H(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void BO(string n)
		{
			try
			{
				bool flag = n == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Null input is rejected before conversion. Example: a converted value of XMLBLOB
				// calls BG(17), and an unmatched one reaches the StringConcatProxy.Q throw.
				object obj = ResultColumn.F<string>(n, 146, '¯');
				bool flag2 = obj is string;
				if (flag2)
				{
					switch (obj as string)
					{
					case "USER":
						this.BG(0);
						return;
					case "MACHINE":
						this.BG(1);
						return;
					case "PFXFILE":
						this.BG(2);
						return;
					case "PFXBLOB":
						this.BG(3);
						return;
					case "JKSFILE":
						this.BG(4);
						return;
					case "JKSBLOB":
						this.BG(5);
						return;
					case "PEMKEY_FILE":
						this.BG(6);
						return;
					case "PEMKEY_BLOB":
						this.BG(7);
						return;
					case "PUBLIC_KEY_FILE":
						this.BG(8);
						return;
					case "PUBLIC_KEY_BLOB":
						this.BG(9);
						return;
					case "SSHPUBLIC_KEY_BLOB":
						this.BG(10);
						return;
					case "P7BFILE":
						this.BG(11);
						return;
					case "P7BBLOB":
						this.BG(12);
						return;
					case "SSHPUBLIC_KEY_FILE":
						this.BG(13);
						return;
					case "PPKFILE":
						this.BG(14);
						return;
					case "PPKBLOB":
						this.BG(15);
						return;
					case "XMLFILE":
						this.BG(16);
						return;
					case "XMLBLOB":
						this.BG(17);
						return;
					}
				}
				throw new CodedException(StringConcatProxy.Q<string>("The Enum string value '", n, "' is invalid.", '˚', 765));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string ym()
		{
			object result = this.component.bW().DG();
			return (string) result;
		}

		public void BE(string n)
		{
			try
			{
				this.component.bW().J(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string yx()
		{
			object result = this.component.bW().Du();
			return (string) result;
		}

		public string yC()
		{
			object result = this.component.bW().Au();
			return (string) result;
		}

		public string yg()
		{
			object result = this.component.bW().AX();
			return (string) result;
		}

		public string yS()
		{
			object result = this.component.bW().Ae();
			return (string) result;
		}

		public string yJ()
		{
			object result = this.component.bW().AK();
			return (string) result;
		}

		public void BS(string n)
		{
			try
			{
				this.component.bW().Z(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int yf()
		{
			int result = this.component.bW().Aw();
			return result;
		}

		public void Bj(int n)
		{
			try
			{
				this.component.bW().HK(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string yA()
		{
			object result = this.component.bW().Ay();
			return (string) result;
		}

		/// <summary>
		/// Every member from yQ to ng calls component.mj() and uses the same member names as the
		/// mT() group.
		/// </summary>
		public string yQ()
		{
			object result = this.component.mj().DH();
			return (string) result;
		}

		public byte[] yP()
		{
			object result = this.component.mj().S();
			return (byte[]) result;
		}

		public void Bq(byte[] publicKeyBytes)
		{
			try
			{
				this.component.mj().a(publicKeyBytes != null ? (byte[]) ndF.T<System.Array>(publicKeyBytes, '¹', '\u0083') : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Range form for mj().a, taken through TextByteUtil.S.
		/// </summary>
		public void N(byte[] publicKeyBytes, int startPos, int length)
		{
			try
			{
				this.component.mj().a(TextByteUtil.S(publicKeyBytes, startPos, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void BM(string publicKeyStr)
		{
			try
			{
				this.component.mj().a(TextByteUtil.HP(publicKeyStr));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string yl()
		{
			object result = this.component.mj().DR();
			return (string) result;
		}

		public string yK()
		{
			object result = this.component.mj().Dw();
			return (string) result;
		}

		public void BI(string f)
		{
			try
			{
				this.component.mj().r(f);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string yZ()
		{
			object result = this.component.mj().Ac();
			return (string) result;
		}

		public string tr()
		{
			object result = this.component.mj().DP();
			return (string) result;
		}

		public string tD()
		{
			object result = this.component.mj().DI();
			return (string) result;
		}

		public bool tB()
		{
			bool result = this.component.mj().Do();
			return result;
		}

		public string ty()
		{
			object result = this.component.mj().Dn();
			return (string) result;
		}

		public string tm()
		{
			object result = this.component.mj().Dl();
			return (string) result;
		}

		public string tC()
		{
			object result = this.component.mj().Dz();
			return (string) result;
		}

		public void BK(string n)
		{
			try
			{
				this.component.mj().L(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int tg()
		{
			int result = this.component.mj().AF();
			return result;
		}

		public string tS()
		{
			object result = this.component.mj().AD();
			return (string) result;
		}

		public string tJ()
		{
			object result = this.component.mj().AA();
			return (string) result;
		}

		public byte[] tf()
		{
			object result = this.component.mj().J();
			return (byte[]) result;
		}

		public void Br(byte[] b)
		{
			try
			{
				this.component.mj().O(b != null ? (byte[]) ndF.T<System.Array>(b, '̱', '̋') : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Range form for mj().O, taken through TextByteUtil.S.
		/// </summary>
		public void T(byte[] b, int startPos, int numBytes)
		{
			try
			{
				this.component.mj().O(TextByteUtil.S(b, startPos, numBytes));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void BU(string b)
		{
			try
			{
				this.component.mj().O(TextByteUtil.HP(b));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string tQ()
		{
			object result = this.component.mj().P();
			return (string) result;
		}

		public void BW(string password)
		{
			try
			{
				this.component.mj().g(password);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int tP()
		{
			int result = this.component.mj().Q();
			return result;
		}

		public string tK()
		{
			string result;
			try
			{
				// Example: code 3 gives PFXBLOB. Values outside 0 to 17 end as FpB.
				int num = this.tP();
				int num2 = num;
				switch (num2)
				{
				case 0:
					result = "USER";
					break;
				case 1:
					result = "MACHINE";
					break;
				case 2:
					result = "PFXFILE";
					break;
				case 3:
					result = "PFXBLOB";
					break;
				case 4:
					result = "JKSFILE";
					break;
				case 5:
					result = "JKSBLOB";
					break;
				case 6:
					result = "PEMKEY_FILE";
					break;
				case 7:
					result = "PEMKEY_BLOB";
					break;
				case 8:
					result = "PUBLIC_KEY_FILE";
					break;
				case 9:
					result = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					result = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					result = "P7BFILE";
					break;
				case 12:
					result = "P7BBLOB";
					break;
				case 13:
					result = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					result = "PPKFILE";
					break;
				case 15:
					result = "PPKBLOB";
					break;
				case 16:
					result = "XMLFILE";
					break;
				case 17:
					result = "XMLBLOB";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'c', 51));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void BY(int n)
		{
			try
			{
				this.component.mj().H(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void BX(string n)
		{
			try
			{
				bool flag = n == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Example: a converted value of PPKFILE calls BY(14). A non-string result skips
				// the switch and throws.
				object obj = ResultColumn.F<string>(n, 683, 'ʖ');
				bool flag2 = obj is string;
				if (flag2)
				{
					switch (obj as string)
					{
					case "USER":
						this.BY(0);
						return;
					case "MACHINE":
						this.BY(1);
						return;
					case "PFXFILE":
						this.BY(2);
						return;
					case "PFXBLOB":
						this.BY(3);
						return;
					case "JKSFILE":
						this.BY(4);
						return;
					case "JKSBLOB":
						this.BY(5);
						return;
					case "PEMKEY_FILE":
						this.BY(6);
						return;
					case "PEMKEY_BLOB":
						this.BY(7);
						return;
					case "PUBLIC_KEY_FILE":
						this.BY(8);
						return;
					case "PUBLIC_KEY_BLOB":
						this.BY(9);
						return;
					case "SSHPUBLIC_KEY_BLOB":
						this.BY(10);
						return;
					case "P7BFILE":
						this.BY(11);
						return;
					case "P7BBLOB":
						this.BY(12);
						return;
					case "SSHPUBLIC_KEY_FILE":
						this.BY(13);
						return;
					case "PPKFILE":
						this.BY(14);
						return;
					case "PPKBLOB":
						this.BY(15);
						return;
					case "XMLFILE":
						this.BY(16);
						return;
					case "XMLBLOB":
						this.BY(17);
						return;
					}
				}
				throw new CodedException(StringConcatProxy.Q<string>("The Enum string value '", n, "' is invalid.", '˘', 870));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string tZ()
		{
			object result = this.component.mj().DG();
			return (string) result;
		}

		public void Bv(string n)
		{
			try
			{
				this.component.mj().J(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string nr()
		{
			object result = this.component.mj().Du();
			return (string) result;
		}

		public string nD()
		{
			object result = this.component.mj().Au();
			return (string) result;
		}

		public string nB()
		{
			object result = this.component.mj().AX();
			return (string) result;
		}

		public string ny()
		{
			object result = this.component.mj().Ae();
			return (string) result;
		}

		public string nm()
		{
			object result = this.component.mj().AK();
			return (string) result;
		}

		public void BA(string n)
		{
			try
			{
				this.component.mj().Z(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int nC()
		{
			int result = this.component.mj().Aw();
			return result;
		}

		public void BL(int n)
		{
			try
			{
				this.component.mj().HK(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string ng()
		{
			object result = this.component.mj().Ay();
			return (string) result;
		}

		/// <summary>
		/// Reads through the RdS view of the component. Bz writes through de(n), which the
		/// constructor presets to 60.
		/// </summary>
		public int nS()
		{
			int result = ((RdS) this.component).H();
			return result;
		}

		public void Bz(int n)
		{
			try
			{
				this.component.de(n);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Returns the bytes from EI() with no wrapping.
		/// </summary>
		public byte[] nJ()
		{
			object result = this.component.EI();
			return (byte[]) result;
		}

		/// <summary>
		/// The Rdp view's Kv(), read as a string, unlike the int read of component.Kv() in UJ.
		/// </summary>
		public string nf()
		{
			object result = ((Rdp) this.component).Kv();
			return (string) result;
		}

		/// <summary>
		/// Writes through Ym, which the constructor presets with an empty string.
		/// </summary>
		public void GT(string s)
		{
			try
			{
				this.component.Ym(s);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// This calls through the ComponentCore view of the component. Any CodedException becomes FpB, and no result is
		/// returned in that case.
		/// </summary>
		public string GN(string v)
		{
			string result;
			try
			{
				result = ((ComponentCore) this.component).m(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		/// <summary>
		/// From here to bd, each method runs one component action and rethrows CodedException as
		/// FpB. GN, GH and GB return a result only when the call succeeds.
		/// </summary>
		public void nQ()
		{
			try
			{
				this.component.KZ();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void m(string n, string v, string p)
		{
			try
			{
				this.component.X(n, v, p);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void nP()
		{
			try
			{
				this.component.Ef();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// The result is assigned inside the try, so a failure leaves nothing to return and
		/// surfaces as FpB.
		/// </summary>
		public string GH(string v)
		{
			string result;
			try
			{
				result = this.component.Dm(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		/// <summary>
		/// Calls component.El() without the Rdp cast. This is not the list getter used by NX to
		/// O(int,string).
		/// </summary>
		public void nK()
		{
			try
			{
				this.component.El();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Returns the bool from AF(v). On a CodedException, FpB is thrown instead of a value.
		/// </summary>
		public bool GB(string v)
		{
			bool result;
			try
			{
				result = this.component.AF(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void nZ()
		{
			try
			{
				this.component.EK();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void mo()
		{
			try
			{
				this.component.bp();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void bO(string b, string f)
		{
			try
			{
				this.component.B(b, f);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void GO(string headerValue)
		{
			try
			{
				this.component.DS(headerValue);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void GE(string reference)
		{
			try
			{
				this.component.Dv(reference);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void GS(string v)
		{
			try
			{
				this.component.Dz(v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Calls component.EE() without the Rdp cast. This is not the list getter used by Do to bE.
		/// </summary>
		public void mW()
		{
			try
			{
				this.component.EE();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void bd(string id, string v)
		{
			try
			{
				this.component.yx(id, v);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// The callbacks from here to the end are virtual, so a subclass can change the forwarding.
		/// Each one checks for a listener and passes its arguments unchanged to a differently named
		/// IODataEvents member, here de. No try surrounds the listener call, so anything it throws
		/// goes back to whoever invoked the callback.
		/// </summary>
		public virtual void th(int num, string text)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.de(num, text);
			}
		}

		/// <summary>
		/// Forwards to events.dc with the same two arguments.
		/// </summary>
		public virtual void tM(int num, string text)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.dc(num, text);
			}
		}

		/// <summary>
		/// Forwards the number to events.llA.
		/// </summary>
		public virtual void Mk(int num)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.llA(num);
			}
		}

		public virtual void MY(string name)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.lll(name);
			}
		}

		/// <summary>
		/// Passes all four strings, in order, to events.eq.
		/// </summary>
		public virtual void xe(string name, string v, string domain, string path)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.eq(name, v, domain, path);
			}
		}

		public virtual void tF(int num, string text)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.dI(num, text);
			}
		}

		public virtual void tV(string text, string userData)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.dR(text, userData);
			}
		}

		/// <summary>
		/// Forwards to events.kW, with the number first and then the text and userData.
		/// </summary>
		public virtual void Ij(int num, string text, string userData)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.kW(num, text, userData);
			}
		}

		/// <summary>
		/// Passes the bMore flag on to events.kp along with the text and userData.
		/// </summary>
		public virtual void IG(string text, string userData, bool bMore)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.kp(text, userData, bMore);
			}
		}

		/// <summary>
		/// All six arguments, including bMore, go to events.lY in the same order.
		/// </summary>
		public virtual void n(string pathFile, string name, string contentType, string submitFilename, string userData, bool bMore)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.lY(pathFile, name, contentType, submitFilename, userData, bMore);
			}
		}

		/// <summary>
		/// parms is an array reference, so any values the listener stores in it during xW can be
		/// seen by the caller of j after this returns.
		/// </summary>
		public virtual void j(byte[] pBytes, string name, string contentType, string submitFilename, bool[] parms)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.xW(pBytes, name, contentType, submitFilename, parms);
			}
		}

		public virtual void nU(string headerName)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.llx(headerName);
			}
		}

		public virtual void Mt(int num)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.lle(num);
			}
		}

		/// <summary>
		/// Forwards the name, number and text to events.kn.
		/// </summary>
		public virtual void Id(string name, int num, string text)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.kn(name, num, text);
			}
		}

		/// <summary>
		/// The long num64 and the byte array pass to events.eG without conversion.
		/// </summary>
		public virtual void xc(int hSocket, long num64, int num, byte[] pBytes)
		{
			bool flag = this.events != null;
			if (flag)
			{
				this.events.eG(hSocket, num64, num, pBytes);
			}
		}
	}
}
