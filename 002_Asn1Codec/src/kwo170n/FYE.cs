/*
 * Holds one RdT, created in the constructor with this wrapper passed for both of its arguments,
 * and exposes it through a flat list of members, most of which make one call on component.w or on
 * an object that component.w returns. Nested settings are reached by calling X(), mN(), KK(),
 * mT(), bW(), mj() or SD() again on every access. The El(), L(), v() and EE() lists are handled
 * through static helpers such as MM.E, RHn.j and ListAddProxy.R rather than through direct
 * ArrayList calls. Each name-to-code setter checks a name and then delegates to its numeric
 * setter, so every write of a code ends in a single underlying call. After Dispose clears
 * component.w, any member that touches it throws NullReferenceException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace kwo170n
{
	/// <summary>
	/// Wrapper over the instance held in component.w. Setters and actions turn CodedException into FpB,
	/// numeric option codes are converted to and from names, and the virtual event methods pass
	/// events on to an optional IDriverEventSink listener.
	/// </summary>
	internal class FYE : RaB, Ewa, IDisposable
	{
		/// <summary>
		/// jsk, t, M, x, jsl, jsm and c are the seven consecutive values 0 to 6. This is the same
		/// range of codes that C turns into names and that S accepts.
		/// </summary>
		public const int jsk = 0;
		public const int t = 1;
		public const int M = 2;
		public const int x = 3;
		public const int jsl = 4;
		public const int jsm = 5;
		public const int c = 6;
		/// <summary>
		/// jsn, jso and s are 0, 1 and 2. This is the range that ye, yB, kP, Lj, Im, Ga and Gm turn
		/// into TEXT, HTML and XHTML.
		/// </summary>
		public const int jsn = 0;
		public const int jso = 1;
		public const int s = 2;
		/// <summary>
		/// listener is the only sink the event methods consult. It may be null at any time, because
		/// the parameterless constructor and Q(null) both leave it null.
		/// </summary>
		private IDriverEventSink listener;
		/// <summary>
		/// component.w holds the RdT built in the constructor. It stays null if that construction
		/// throws, and it is set back to null by Dispose.
		/// </summary>
		private nZa.U component;
		/// <summary>
		/// Chains to the other constructor with a null sink, so events are dropped until Q supplies
		/// one.
		/// </summary>
		public FYE() : this((IDriverEventSink)null)
		{
		}
		public FYE(IDriverEventSink listener)
		{
			this.component.w = null;
			this.listener = null;
			// listener is assigned before new RdT(this, this) runs. Any event method called on
			// this wrapper during that construction therefore already forwards to the given sink.
			this.listener = listener;
			// An CodedException thrown while creating or priming the instance is swallowed, so construction
			// never fails with CodedException. If one of the priming calls throws, the calls after it are
			// skipped and their settings keep whatever RdT gave them.
			try
			{
				// The wrapper passes itself for both constructor arguments. If this constructor
				// throws CodedException, component.w is never assigned and stays null, so every
				// later member that reads it fails with NullReferenceException instead of FpB.
				RdT RdT = new RdT(this, this);
				this.component.w = RdT;
				// The eleven priming calls below reach the same underlying members as J,
				// L(string), O, Ua, vW, vL, vh, LY, Lh, MO and MS. Each gets an empty string or a
				// zero, except de, which gets 60.
				this.component.w.YJ("");
				this.component.w.Yf("");
				this.component.w.YX(0);
				this.component.w.pJ(0);
				// Passing a string literal selects the T(string) overload that vW uses, not the
				// T(AtomDocument) overload that m and B use.
				this.component.w.T("");
				this.component.w.Yi("");
				this.component.w.r("");
				this.component.w.de(60);
				this.component.w.UE(0L);
				this.component.w.X("");
				this.component.w.Ym("");
			}
			catch (CodedException)
			{
			}
		}
		/// <summary>
		/// A second call finds component.w null and does nothing. listener is left untouched, so
		/// the event methods keep forwarding after Dispose even though every other member fails.
		/// </summary>
		public void Dispose()
		{
			bool flag = this.component.w != null;
			if (flag)
			{
				this.component.w.Dispose();
				// Clearing the field after disposing is what makes a repeated Dispose skip the
				// inner Dispose call, instead of disposing the same RdT twice.
				this.component.w = null;
			}
		}
		/// <summary>
		/// Each event method reads listener when it runs, so the new sink takes effect from the
		/// next event. Passing null stops forwarding altogether.
		/// </summary>
		public void Q(IDriverEventSink listener)
		{
			this.listener = listener;
		}
		/// <summary>
		/// Plain getters like this one call straight through without a try. An CodedException from the
		/// instance reaches the caller unwrapped, whereas setters and actions convert CodedException into FpB.
		/// </summary>
		public string y()
		{
			return this.component.w.Kg();
		}
		/// <summary>
		/// This is the setter pattern used throughout the class. An CodedException is rethrown as an FpB
		/// wrapping it, and exceptions of any other type pass through unchanged.
		/// </summary>
		public void J(string value)
		{
			try
			{
				// J and the constructor are the only places in this class that reach YJ. The
				// constructor primes it with an empty string.
				this.component.w.YJ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public byte[] P()
		{
			return this.component.w.S();
		}
		/// <summary>
		/// The array goes straight to w.w. This differs from the certificate byte setters further
		/// down, which first send a non-null array through ndF.T.
		/// </summary>
		public void i(byte[] value)
		{
			try
			{
				this.component.w.w(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void m(byte[] data, int start, int length)
		{
			try
			{
				// data, start and length reach TextByteUtil.S unchecked. Any bounds or null failure comes
				// from TextByteUtil.S and is wrapped only if it is an CodedException.
				this.component.w.w(TextByteUtil.S(data, start, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Rij.T receives value together with the result of w.bl(), which is read again on every
		/// call, so the conversion follows that value at the moment of the call. bl, Rij.T and w.w
		/// all run inside the try, so a CodedException from any of them becomes FpB.
		/// </summary>
		public void v(string value)
		{
			try
			{
				this.component.w.w(Rij.T(value, this.component.w.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// The (string) cast on the result of Kx() is outside any try. A non-string result
		/// therefore throws InvalidCastException straight to the caller, and the same holds for
		/// every casting getter in this class.
		/// </summary>
		public string a()
		{
			return (string)this.component.w.Kx();
		}
		/// <summary>
		/// L(string) forwards to Yf, which the constructor primes with an empty string. The
		/// parameterless L() is a separate member that reads KQ.
		/// </summary>
		public void L(string value)
		{
			try
			{
				this.component.w.Yf(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Returns the raw code with no range check. C is the form that rejects codes outside 0 to
		/// 6.
		/// </summary>
		public int L()
		{
			return this.component.w.KQ();
		}
		/// <summary>
		/// Codes 0 to 6 map to BASIC, DIGEST, PROPRIETARY, NONE, NTLM, NEGOTIATE and OAUTH, so NONE
		/// is 3, not 0. Any other code throws. For example, 7 produces CodedException "The Enum value '7' is
		/// invalid.", which the catch below turns into FpB.
		/// </summary>
		public string C()
		{
			int num;
			try
			{
				// L() is called inside this try, so a CodedException from KQ is wrapped in FpB
				// here, even though calling L() directly would let it through unwrapped.
				num = this.L();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "BASIC";
					}
				case 1:
					{
                        return "DIGEST";
					}
				case 2:
					{
                        return "PROPRIETARY";
					}
				case 3:
					{
                        return "NONE";
					}
				case 4:
					{
                        return "NTLM";
					}
				case 5:
					{
                        return "NEGOTIATE";
					}
				case 6:
					{
                        return "OAUTH";
					}
				}
				// Every code without a case falls through to this line, negative codes included.
				// For example, -1 gives "The Enum value '-1' is invalid.", which the catch then
				// turns into FpB.
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// O does no range check of its own. S only ever passes 0 to 6, but a direct caller may
		/// pass any int, and rejecting it is left to YX.
		/// </summary>
		public void O(int value)
		{
			try
			{
				this.component.w.YX(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This is the inverse of C: a name becomes the code passed to O, so "NTLM" leads to O(4).
		/// null is rejected before ResultColumn.F is ever called.
		/// </summary>
		public void S(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Matching is done on what ResultColumn.F returns, not on value itself. A null result skips
				// the lookup and ends in the invalid-value error. That error still quotes the
				// original value, not the ResultColumn.F result.
				object obj = ResultColumn.F<string>(value, 191, '\u0082');
				bool flag2 = obj != null;
				if (flag2)
				{
					// The name table is built on first use and cached in the static StringSwitchTables.rJ, which
					// all instances share. Two threads arriving here together may each build a
					// table. Both hold the same seven entries, so whichever assignment lands last
					// gives the same result.
					bool flag3 = StringSwitchTables.rJ == null;
					if (flag3)
					{
						Dictionary<string, int> dictionary = new Dictionary<string, int>(7);
						dictionary.Add("BASIC", 0);
						dictionary.Add("DIGEST", 1);
						dictionary.Add("PROPRIETARY", 2);
						dictionary.Add("NONE", 3);
						dictionary.Add("NTLM", 4);
						dictionary.Add("NEGOTIATE", 5);
						dictionary.Add("OAUTH", 6);
						StringSwitchTables.rJ = dictionary;
					}
					int num;
					// Dictionary<string, int> is built with the default string comparer. The
					// lookup is therefore ordinal and case-sensitive on the ResultColumn.F result.
					bool flag4 = StringSwitchTables.rJ.TryGetValue((string)obj, out num);
					if (flag4)
					{
						// Each case passes its own table value on to O, so this switch only
						// confirms that the code is one the table holds. The return after each
						// call keeps execution from reaching the invalid-value throw.
						switch (num)
						{
						case 0:
						{
							this.O(0);
							return;
						}
						case 1:
						{
							this.O(1);
							return;
						}
						case 2:
						{
							this.O(2);
							return;
						}
						case 3:
						{
							this.O(3);
							return;
						}
						case 4:
						{
							this.O(4);
							return;
						}
						case 5:
						{
							this.O(5);
							return;
						}
						case 6:
						{
							this.O(6);
							return;
						}
						}
					}
				}
				// This is also reached when the lookup finds no entry, so an unknown name and a
				// null ResultColumn.F result give the same error.
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This passes null to T, whereas B passes a fresh AtomDocument. The two are distinct calls and
		/// should not be treated as the same.
		/// </summary>
		public void m()
		{
			try
			{
				this.component.w.T((AtomDocument)null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This installs a newly built AtomDocument on every call, so nothing from an earlier AtomDocument is carried
		/// over by this class.
		/// </summary>
		public void B()
		{
			try
			{
				this.component.w.T(new AtomDocument());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// yx through JR work on the object returned by X(). X() is called again on every access
		/// and its result is never kept, so each call reaches whatever object X() returns at that
		/// moment.
		/// </summary>
		public string yx()
		{
			return this.component.w.X().y();
		}
		public void a(string value)
		{
			try
			{
				this.component.w.X().u(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// A getter and its setter sit next to each other but call differently named members. For
		/// example, yx reads X().y(), a(string) writes X().u(), yy reads J() and B(string) writes
		/// X().
		/// </summary>
		public string yy()
		{
			return (string)this.component.w.X().J();
		}
		public void B(string value)
		{
			try
			{
				this.component.w.X().X(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yk()
		{
			return this.component.w.X().B();
		}
		public void WQ(string value)
		{
			try
			{
				this.component.w.X().w(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yF()
		{
			return (string)this.component.w.X().N();
		}
		public void WJ(string value)
		{
			try
			{
				this.component.w.X().Q(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ys()
		{
			return this.component.w.X().C();
		}
		public void Wi(string value)
		{
			try
			{
				this.component.w.X().E(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yP()
		{
			return (string)this.component.w.X().H();
		}
		public void Wv(string value)
		{
			try
			{
				this.component.w.X().vR(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yn()
		{
			return (string)this.component.w.X().v();
		}
		public void WL(string value)
		{
			try
			{
				this.component.w.X().vn(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yU()
		{
			return (string)this.component.w.X().L();
		}
		public void WO(string value)
		{
			try
			{
				this.component.w.X().vp(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yq()
		{
			return (string)this.component.w.X().PW();
		}
		public void WS(string value)
		{
			try
			{
				this.component.w.X().vY(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yt()
		{
			return (string)this.component.w.X().PP();
		}
		public void Wa(string value)
		{
			try
			{
				this.component.w.X().vd(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yW()
		{
			return (string)this.component.w.X().Pk();
		}
		public void WB(string value)
		{
			try
			{
				this.component.w.X().vO(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ya()
		{
			return (string)this.component.w.X().Py();
		}
		public void tQ(string value)
		{
			try
			{
				this.component.w.X().vF(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yj()
		{
			return (string)this.component.w.X().Po();
		}
		public void tJ(string value)
		{
			try
			{
				this.component.w.X().vt(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yo()
		{
			return (string)this.component.w.X().PJ();
		}
		public void ti(string value)
		{
			try
			{
				this.component.w.X().vg(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yR()
		{
			return (string)this.component.w.X().PB();
		}
		public void tv(string value)
		{
			try
			{
				this.component.w.X().vA(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yL()
		{
			return (string)this.component.w.X().Pe();
		}
		public void tL(string value)
		{
			try
			{
				this.component.w.X().vj(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yI()
		{
			return (string)this.component.w.X().PM();
		}
		public void tO(string value)
		{
			try
			{
				this.component.w.X().vI(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yG()
		{
			return (string)this.component.w.X().PU();
		}
		public void tS(string value)
		{
			try
			{
				this.component.w.X().vM(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yh()
		{
			return (string)this.component.w.X().PN();
		}
		public void ta(string value)
		{
			try
			{
				this.component.w.X().vb(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yC()
		{
			return (string)this.component.w.X().PG();
		}
		public void tB(string value)
		{
			try
			{
				this.component.w.X().vc(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Returns X().PR() as a raw int with no range check. ye maps that int to a name, and JQ
		/// passes a code to X().vl.
		/// </summary>
		public int yd()
		{
			return this.component.w.X().PR();
		}
		public string ye()
		{
			int num;
			try
			{
				// yd runs inside the try, so a CodedException from PR is wrapped here. For
				// example, a code of 3 has no case and ends in the invalid-value error.
				num = this.yd();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "TEXT";
					}
				case 1:
					{
                        return "HTML";
					}
				case 2:
					{
                        return "XHTML";
					}
				}
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void JQ(int value)
		{
			try
			{
				this.component.w.X().vl(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Each FRC.F call takes the ResultColumn.F result and one name, and the first call that
		/// returns true picks the code. A result that passes the "HTML" test after failing the
		/// "TEXT" test leads to JQ(1).
		/// </summary>
		public void JW(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// null is already rejected above, so ResultColumn.F always receives a non-null string here.
				object obj = ResultColumn.F<string>(value, 357, 'Ř');
				// JW, Ji, JF and cO test obj != null before their (string) casts, while Ui, UB,
				// vp, nL, MQ and Mv test obj is string. For a string result both forms lead to the
				// same FRC.F tests.
				bool flag2 = obj != null;
				if (flag2)
				{
					bool flag3 = FRC.F<string, string>((string)obj, "TEXT", 652, 693);
					if (flag3)
					{
						this.JQ(0);
						return;
					}
					bool flag4 = FRC.F<string, string>((string)obj, "HTML", 978, 1003);
					if (flag4)
					{
						this.JQ(1);
						return;
					}
					bool flag5 = FRC.F<string, string>((string)obj, "XHTML", 821, 780);
					if (flag5)
					{
						this.JQ(2);
						return;
					}
				}
				// This line is reached when all three FRC.F tests return false or when
				// ResultColumn.F returns null. The message quotes the caller's original value.
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yV()
		{
			return (string)this.component.w.X().PC();
		}
		public void Jt(string value)
		{
			try
			{
				this.component.w.X().vh(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int ym()
		{
			return this.component.w.X().Ps();
		}
		/// <summary>
		/// Same mapping as ye, applied to the code that X().Ps() returns. The name setter Ji leads
		/// to JJ, which writes through X().vu.
		/// </summary>
		public string yB()
		{
			int num;
			try
			{
				num = this.ym();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "TEXT";
					}
				case 1:
					{
                        return "HTML";
					}
				case 2:
					{
                        return "XHTML";
					}
				}
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void JJ(int value)
		{
			try
			{
				this.component.w.X().vu(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Same flow as JW, except that a match ends in JJ. The TEXT test runs first, then HTML,
		/// then XHTML.
		/// </summary>
		public void Ji(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(value, 103, 'Z');
				bool flag2 = obj != null;
				if (flag2)
				{
					bool flag3 = FRC.F<string, string>((string)obj, "TEXT", 123, 66);
					if (flag3)
					{
						this.JJ(0);
						return;
					}
					bool flag4 = FRC.F<string, string>((string)obj, "HTML", 433, 392);
					if (flag4)
					{
						this.JJ(1);
						return;
					}
					bool flag5 = FRC.F<string, string>((string)obj, "XHTML", 818, 779);
					if (flag5)
					{
						this.JJ(2);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yz()
		{
			return (string)this.component.w.X().PH();
		}
		public void JU(string value)
		{
			try
			{
				this.component.w.X().vk(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// ky, kP, Jv and JF repeat the code, name and setter pattern a third time, over X().PA and
		/// X().vX.
		/// </summary>
		public int ky()
		{
			return this.component.w.X().PA();
		}
		public string kP()
		{
			int num;
			try
			{
				num = this.ky();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "TEXT";
					}
				case 1:
					{
                        return "HTML";
					}
				case 2:
					{
                        return "XHTML";
					}
				}
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Jv(int value)
		{
			try
			{
				this.component.w.X().vX(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void JF(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(value, 840, '͵');
				bool flag2 = obj != null;
				if (flag2)
				{
					bool flag3 = FRC.F<string, string>((string)obj, "TEXT", 967, 1022);
					if (flag3)
					{
						this.Jv(0);
						return;
					}
					bool flag4 = FRC.F<string, string>((string)obj, "HTML", 340, 365);
					if (flag4)
					{
						this.Jv(1);
						return;
					}
					bool flag5 = FRC.F<string, string>((string)obj, "XHTML", 401, 424);
					if (flag5)
					{
						this.Jv(2);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ka()
		{
			return (string)this.component.w.X().PT();
		}
		public void JR(string value)
		{
			try
			{
				this.component.w.X().vw(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// kL and JL read and write a bool on the instance itself, not through X(). Its value is
		/// not primed in the constructor.
		/// </summary>
		public bool kL()
		{
			return this.component.w.mI();
		}
		public void JL(bool value)
		{
			try
			{
				this.component.w.Ft(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// kC reads w.y() with no arguments. The y(AtomFeedEntry) overload that Lk, LF, La, jx and
		/// J(string, string, string) call is a different member.
		/// </summary>
		public string kC()
		{
			return this.component.w.y();
		}
		public void Jn(string value)
		{
			try
			{
				this.component.w.C(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Je through N(int, string) cover the El() list. El() is fetched on every call and never
		/// cached, so an index refers to the list as it stands at that call. Je hands the list and
		/// index to RHn.j.
		/// </summary>
		public void Je(int index)
		{
			ArrayList arrayList = this.component.w.El();
			RHn.j<ArrayList>(arrayList, index, 856, '͑');
		}
		/// <summary>
		/// Hands the whole El() list to RXH.a, with no index.
		/// </summary>
		public void km()
		{
			ArrayList arrayList = this.component.w.El();
			RXH.a<ArrayList>(arrayList, 720, 684);
		}
		/// <summary>
		/// Each call builds a new RHS, so two calls pass two distinct objects to ListAddProxy.R.
		/// Unlike the setters, this method has no try, so a CodedException is not converted.
		/// </summary>
		public void kB()
		{
			ArrayList arrayList = this.component.w.El();
			ListAddProxy.R<object, ArrayList>(arrayList, new RHS(), 1006, 909);
		}
		/// <summary>
		/// Same as kB, but the new RHS gets name and value through its two-string constructor.
		/// Neither argument is checked here.
		/// </summary>
		public void i(string name, string value)
		{
			ArrayList arrayList = this.component.w.El();
			ListAddProxy.R<object, ArrayList>(arrayList, new RHS(name, value), 468, 439);
		}
		/// <summary>
		/// Returns the result of aR.O for the El() list. The item methods below pass their index to
		/// MM.E against that same list, fetched again on each call.
		/// </summary>
		public int Fy()
		{
			ArrayList arrayList = this.component.w.El();
			return kwo170n.aR.O<ArrayList>(arrayList, 'Ȓ', 'ɷ');
		}
		public string Jc(int index)
		{
			ArrayList arrayList = this.component.w.El();
			// The (RHS) cast throws InvalidCastException for an item of another type. Item getters
			// convert neither that nor CodedException into FpB.
			RHS item = (RHS)MM.E<ArrayList>(arrayList, index, 60, 50);
			return item.sz();
		}
		/// <summary>
		/// Reads sV() from the item and casts it to string. An exception from El(), from MM.E or
		/// from either cast reaches the caller unwrapped, because there is no try.
		/// </summary>
		public string JM(int index)
		{
			ArrayList arrayList = this.component.w.El();
			RHS item = (RHS)MM.E<ArrayList>(arrayList, index, 765, 755);
			return (string)item.sV();
		}
		public string Jx(int index)
		{
			ArrayList arrayList = this.component.w.El();
			RHS item = (RHS)MM.E<ArrayList>(arrayList, index, 653, 643);
			return (string)item.sM();
		}
		/// <summary>
		/// The item lookup sits inside the try, so an CodedException raised while fetching the item is wrapped
		/// in FpB too, not only one raised by the setter.
		/// </summary>
		public void C(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.El();
				RHS item = (RHS)MM.E<ArrayList>(arrayList, index, 906, 900);
				item.H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Jk(int index)
		{
			ArrayList arrayList = this.component.w.El();
			RHS item = (RHS)MM.E<ArrayList>(arrayList, index, 768, 782);
			return (string)item.hA();
		}
		/// <summary>
		/// Returns the item's hl() bool as is. This is the only non-string item getter for the El()
		/// list.
		/// </summary>
		public bool JO(int index)
		{
			ArrayList arrayList = this.component.w.El();
			RHS item = (RHS)MM.E<ArrayList>(arrayList, index, 960, 974);
			return item.hl();
		}
		public string Jp(int index)
		{
			ArrayList arrayList = this.component.w.El();
			RHS item = (RHS)MM.E<ArrayList>(arrayList, index, 665, 663);
			return (string)item.sF();
		}
		/// <summary>
		/// Writes through O on the RHS item, whereas C(int, string) writes through H. The two
		/// setters target different members of the same item.
		/// </summary>
		public void N(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.El();
				RHS item = (RHS)MM.E<ArrayList>(arrayList, index, 164, 170);
				item.O(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This is the same pattern as the El() group, over the L() list, whose items are cast to
		/// AtomFeedEntry.
		/// </summary>
		public void JS(int index)
		{
			ArrayList arrayList = this.component.w.L();
			RHn.j<ArrayList>(arrayList, index, 715, '˂');
		}
		public void FP()
		{
			ArrayList arrayList = this.component.w.L();
			RXH.a<ArrayList>(arrayList, 699, 711);
		}
		/// <summary>
		/// Fa, JY, D and r each add a new AtomFeedEntry built from none, one, two or three strings. LF, La,
		/// jx and J(string, string, string) use the same constructors but hand a single AtomFeedEntry to y
		/// instead.
		/// </summary>
		public void Fa()
		{
			ArrayList arrayList = this.component.w.L();
			ListAddProxy.R<object, ArrayList>(arrayList, new AtomFeedEntry(), 16, 115);
		}
		public void JY(string first)
		{
			ArrayList arrayList = this.component.w.L();
			ListAddProxy.R<object, ArrayList>(arrayList, new AtomFeedEntry(first), 225, 130);
		}
		public void D(string first, string second)
		{
			ArrayList arrayList = this.component.w.L();
			ListAddProxy.R<object, ArrayList>(arrayList, new AtomFeedEntry(first, second), 844, 815);
		}
		public void r(string first, string second, string third)
		{
			ArrayList arrayList = this.component.w.L();
			ListAddProxy.R<object, ArrayList>(arrayList, new AtomFeedEntry(first, second, third), 47, 76);
		}
		public int FL()
		{
			ArrayList arrayList = this.component.w.L();
			return kwo170n.aR.O<ArrayList>(arrayList, 'ͺ', '̟');
		}
		/// <summary>
		/// Jh through jB work in getter and setter pairs on items of the L() list. Each call
		/// fetches the item afresh with MM.E, so the two halves of a read-modify-write can reach
		/// different items if the list changes in between.
		/// </summary>
		public string Jh(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 793, 791);
			return item.C();
		}
		/// <summary>
		/// Calls m on the item. Only the setter path is wrapped in FpB; Jh, which reads the same
		/// item through C(), is not wrapped.
		/// </summary>
		public void B(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 186, 180);
				item.m(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Ja(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 370, 380);
			return item.J();
		}
		public void w(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 1007, 993);
				item.C(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string JG(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 417, 431);
			return (string)item.u();
		}
		public void f(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 182, 184);
				item.g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Jd(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 499, 509);
			return (string)item.S();
		}
		public void y(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 722, 732);
				item.S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string JB(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 212, 218);
			return item.D();
		}
		public void E(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 132, 138);
				item.J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Jz(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 119, 121);
			return item.O();
		}
		public void a(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 182, 184);
				item.f(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string iQ(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 730, 724);
			return item.L();
		}
		public void Q(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 631, 633);
				item.Q(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// iW and li pass a plain int to and from the item, through m() and P(int). No name mapping
		/// is offered for this value on L() items.
		/// </summary>
		public int iW(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 925, 915);
			return item.m();
		}
		public void li(int index, int value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 734, 720);
				item.P(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string it(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 215, 217);
			return item.P();
		}
		public void lC(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 704, 718);
				item.K(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string iJ(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 523, 517);
			return (string)item.K();
		}
		public void lN(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 118, 120);
				item.Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ii(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 670, 656);
			return item.Q();
		}
		public void lD(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 714, 708);
				item.Wr(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string iU(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 811, 805);
			return item.Z();
		}
		public void lB(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 234, 228);
				item.WD(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string iv(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 844, 834);
			return (string)item.fG();
		}
		public void lw(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 992, 1006);
				item.WB(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string iF(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 949, 955);
			return (string)item.fP();
		}
		public void lf(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 384, 398);
				item.jc(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string iR(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 717, 707);
			return item.ff();
		}
		public void ly(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 663, 665);
				item.Wy(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string iL(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 696, 694);
			return (string)item.fw();
		}
		public void lE(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 69, 75);
				item.Wm(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string @in(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 946, 956);
			return item.fI();
		}
		public void la(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 589, 579);
				item.WC(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ie(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 655, 641);
			return (string)item.fC();
		}
		public void lQ(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 662, 664);
				item.Wg(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ic(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 350, 336);
			return (string)item.fV();
		}
		public void ji(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 926, 912);
				item.WS(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string iM(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 22, 24);
			return item.fb();
		}
		public void jl(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 448, 462);
				item.WJ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ix(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 584, 582);
			return item.fe();
		}
		public void jj(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 43, 37);
				item.Wf(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ik(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 441, 439);
			return item.fJ();
		}
		public void jC(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 774, 776);
				item.WQ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string iO(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 649, 647);
			return item.fu();
		}
		public void jk(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 777, 775);
				item.WP(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ip(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 958, 944);
			return (string)item.fh();
		}
		public void jV(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 557, 547);
				item.WK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string iS(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 804, 810);
			return item.fn();
		}
		public void jN(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 988, 978);
				item.WZ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// iY, iG and iB return raw ints from fA, fx and fL. For SD() the same members feed Im, Ga
		/// and Gm, but here on L() items no name mapping exists.
		/// </summary>
		public int iY(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 923, 917);
			return item.fA();
		}
		public void jo(int index, int value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 450, 460);
				item.ro(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ih(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 291, 301);
			return (string)item.fS();
		}
		public void jt(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 981, 987);
				item.rW(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ia(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 129, 143);
			return (string)item.fD();
		}
		public void jR(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 78, 64);
				item.rr(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int iG(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 398, 384);
			return item.fx();
		}
		public void jp(int index, int value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 136, 134);
				item.rh(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string id(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 162, 172);
			return (string)item.fO();
		}
		public void jD(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 448, 462);
				item.rD(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int iB(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 256, 270);
			return item.fL();
		}
		public void js(int index, int value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 115, 125);
				item.re(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string iz(int index)
		{
			ArrayList arrayList = this.component.w.L();
			AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 4, 10);
			return (string)item.fm();
		}
		public void jB(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.L();
				AtomFeedEntry item = (AtomFeedEntry)MM.E<ArrayList>(arrayList, index, 572, 562);
				item.rI(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Passes null to Fe, whereas Fm passes a new RLg. null must be passed explicitly, and the
		/// two calls are distinct.
		/// </summary>
		public void FC()
		{
			try
			{
				this.component.w.Fe(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// A new RLg is built on every call, so this class carries no settings over from an earlier
		/// one.
		/// </summary>
		public void Fm()
		{
			try
			{
				this.component.w.Fe(new RLg());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// FB through US work on the object returned by mN(), which is fetched again on every
		/// access.
		/// </summary>
		public bool FB()
		{
			return this.component.w.mN().S();
		}
		public void UQ(bool value)
		{
			try
			{
				this.component.w.mN().w(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int sy()
		{
			return this.component.w.mN().m();
		}
		/// <summary>
		/// Codes 0 to 3 map to NONE, TUNNEL, SOCKS4 and SOCKS5. SOCKS4 is 2 and SOCKS5 is 3, so the
		/// digit in a name is not its code.
		/// </summary>
		public string sP()
		{
			int num;
			try
			{
				num = this.sy();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "NONE";
					}
				case 1:
					{
                        return "TUNNEL";
					}
				case 2:
					{
                        return "SOCKS4";
					}
				case 3:
					{
                        return "SOCKS5";
					}
				}
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void UJ(int value)
		{
			try
			{
				this.component.w.mN().v(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// The tests run in the order NONE, TUNNEL, SOCKS4, SOCKS5 and lead to UJ(0) through UJ(3).
		/// A non-string result from ResultColumn.F skips every test.
		/// </summary>
		public void Ui(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(value, 12, '1');
				bool flag2 = obj is string;
				if (flag2)
				{
					bool flag3 = FRC.F<string, string>((string)obj, "NONE", 317, 260);
					if (flag3)
					{
						this.UJ(0);
						return;
					}
					bool flag4 = FRC.F<string, string>((string)obj, "TUNNEL", 181, 140);
					if (flag4)
					{
						this.UJ(1);
						return;
					}
					bool flag5 = FRC.F<string, string>((string)obj, "SOCKS4", 977, 1000);
					if (flag5)
					{
						this.UJ(2);
						return;
					}
					bool flag6 = FRC.F<string, string>((string)obj, "SOCKS5", 319, 262);
					if (flag6)
					{
						this.UJ(3);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string sa()
		{
			return (string)this.component.w.mN().D();
		}
		public void Uv(string value)
		{
			try
			{
				this.component.w.mN().u(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string sL()
		{
			return this.component.w.mN().B();
		}
		public void UL(string value)
		{
			try
			{
				this.component.w.mN().X(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// sC and UO pass an int to and from mN() through y() and S(int), with no range check in
		/// either direction.
		/// </summary>
		public int sC()
		{
			return this.component.w.mN().y();
		}
		public void UO(int value)
		{
			try
			{
				this.component.w.mN().S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string sm()
		{
			return (string)this.component.w.mN().C();
		}
		public void US(string value)
		{
			try
			{
				this.component.w.mN().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// sB reads KZ on the instance itself, not through mN(). Px maps that value to a name, and
		/// Ua writes a code.
		/// </summary>
		public int sB()
		{
			return this.component.w.KZ();
		}
		/// <summary>
		/// NEVER is 0 here, whereas Pd maps NEVER to 2 and ALWAYS to 1 over a different value. The
		/// same name therefore does not mean the same code across these properties.
		/// </summary>
		public string Px()
		{
			int num;
			try
			{
				num = this.sB();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "NEVER";
					}
				case 1:
					{
                        return "ALWAYS";
					}
				case 2:
					{
                        return "SAME_SCHEME";
					}
				}
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Ua forwards to pJ, the member the constructor primes with 0. Ua does not check the
		/// range, but UB only passes 0 to 2.
		/// </summary>
		public void Ua(int value)
		{
			try
			{
				this.component.w.pJ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// For example, a value whose ResultColumn.F result passes the SAME_SCHEME test after
		/// failing the NEVER and ALWAYS tests leads to Ua(2).
		/// </summary>
		public void UB(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(value, 261, 'ĸ');
				bool flag2 = obj is string;
				if (flag2)
				{
					bool flag3 = FRC.F<string, string>((string)obj, "NEVER", 656, 681);
					if (flag3)
					{
						this.Ua(0);
						return;
					}
					bool flag4 = FRC.F<string, string>((string)obj, "ALWAYS", 115, 74);
					if (flag4)
					{
						this.Ua(1);
						return;
					}
					bool flag5 = FRC.F<string, string>((string)obj, "SAME_SCHEME", 535, 558);
					if (flag5)
					{
						this.Ua(2);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Py reads lm() on the instance. This class offers no setter for that value.
		/// </summary>
		public bool Py()
		{
			return this.component.w.lm();
		}
		public string Pk()
		{
			return this.component.w.Km();
		}
		public void vQ(string value)
		{
			try
			{
				this.component.w.pO(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Casts the instance to RdH before calling a(). The cast and the call are outside any try,
		/// so an InvalidCastException or a CodedException reaches the caller unwrapped.
		/// </summary>
		public string PF()
		{
			return (string)((RdH)this.component.w).a();
		}
		/// <summary>
		/// vW uses T(string), the overload the constructor primes with an empty string. m and B use
		/// T(AtomDocument), and they need the explicit (AtomDocument) cast on null because both
		/// overloads accept null.
		/// </summary>
		public void vW(string value)
		{
			try
			{
				this.component.w.T(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Ps()
		{
			return (string)this.component.w.bo();
		}
		public void vt(string value)
		{
			try
			{
				this.component.w.dn(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// vJ through jf mirror the El() group over the v() list, whose items are cast to Rag. vJ,
		/// PP, Pn and jG use the same helpers as Je, km, kB and i(string, string).
		/// </summary>
		public void vJ(int index)
		{
			ArrayList arrayList = this.component.w.v();
			RHn.j<ArrayList>(arrayList, index, 635, 'ɲ');
		}
		public void PP()
		{
			ArrayList arrayList = this.component.w.v();
			RXH.a<ArrayList>(arrayList, 273, 365);
		}
		public void Pn()
		{
			ArrayList arrayList = this.component.w.v();
			ListAddProxy.R<object, ArrayList>(arrayList, new Rag(), 70, 37);
		}
		public void jG(string name, string value)
		{
			ArrayList arrayList = this.component.w.v();
			ListAddProxy.R<object, ArrayList>(arrayList, new Rag(name, value), 514, 609);
		}
		public int PU()
		{
			ArrayList arrayList = this.component.w.v();
			return kwo170n.aR.O<ArrayList>(arrayList, '&', 'C');
		}
		public string vi(int index)
		{
			ArrayList arrayList = this.component.w.v();
			Rag item = (Rag)MM.E<ArrayList>(arrayList, index, 33, 47);
			return (string)item.K();
		}
		/// <summary>
		/// On a Rag item, jw writes through B while vi reads K, and jf writes through T while vU
		/// reads f.
		/// </summary>
		public void jw(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.v();
				Rag item = (Rag)MM.E<ArrayList>(arrayList, index, 392, 390);
				item.B(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string vU(int index)
		{
			ArrayList arrayList = this.component.w.v();
			Rag item = (Rag)MM.E<ArrayList>(arrayList, index, 603, 597);
			return (string)item.f();
		}
		public void jf(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.v();
				Rag item = (Rag)MM.E<ArrayList>(arrayList, index, 752, 766);
				item.T(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Pq reads m() and vv writes L(string). These are the one-argument and no-argument forms,
		/// not the L() list getter or the L(string, string) call in Ci.
		/// </summary>
		public string Pq()
		{
			return this.component.w.m();
		}
		public void vv(string value)
		{
			try
			{
				this.component.w.L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// The EE() list is exposed only through Pt and four item accessors on RLj items. This
		/// class has no add, remove or clear method for it.
		/// </summary>
		public int Pt()
		{
			ArrayList arrayList = this.component.w.EE();
			return kwo170n.aR.O<ArrayList>(arrayList, 'ʞ', '˻');
		}
		public string vF(int index)
		{
			ArrayList arrayList = this.component.w.EE();
			RLj item = (RLj)MM.E<ArrayList>(arrayList, index, 246, 248);
			return (string)item.T();
		}
		public void jy(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.EE();
				RLj item = (RLj)MM.E<ArrayList>(arrayList, index, 801, 815);
				item.T(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string vR(int index)
		{
			ArrayList arrayList = this.component.w.EE();
			RLj item = (RLj)MM.E<ArrayList>(arrayList, index, 988, 978);
			return item.v();
		}
		public void jE(int index, string value)
		{
			try
			{
				ArrayList arrayList = this.component.w.EE();
				RLj item = (RLj)MM.E<ArrayList>(arrayList, index, 460, 450);
				item.f(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string PW()
		{
			return (string)this.component.w.Ku();
		}
		public void vL(string value)
		{
			try
			{
				this.component.w.Yi(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Pa passes null to bJ, while Pj, ja and N each build a new RjL from none, two or four
		/// arguments.
		/// </summary>
		public void Pa()
		{
			try
			{
				this.component.w.bJ(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Pj()
		{
			try
			{
				this.component.w.bJ(new RjL());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// host and port reach the RjL constructor without checks here. A port outside the valid
		/// range is left for RjL or bJ to reject.
		/// </summary>
		public void ja(string host, int port)
		{
			try
			{
				this.component.w.bJ(new RjL(host, port));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void N(string host, int port, string user, string password)
		{
			try
			{
				this.component.w.bJ(new RjL(host, port, user, password));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Po through vS work on the object returned by KK(), which is fetched again on every
		/// access.
		/// </summary>
		public int Po()
		{
			return this.component.w.KK().S();
		}
		/// <summary>
		/// The first six names match C code for code, but code 6, which C maps to OAUTH, has no
		/// case here and raises the invalid-value error.
		/// </summary>
		public string PR()
		{
			int num;
			try
			{
				num = this.Po();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "BASIC";
					}
				case 1:
					{
                        return "DIGEST";
					}
				case 2:
					{
                        return "PROPRIETARY";
					}
				case 3:
					{
                        return "NONE";
					}
				case 4:
					{
                        return "NTLM";
					}
				case 5:
					{
                        return "NEGOTIATE";
					}
				}
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// vn does not check the range. ve only ever passes 0 to 5.
		/// </summary>
		public void vn(int value)
		{
			try
			{
				this.component.w.KK().B(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This setter has its own six-entry cache in StringSwitchTables.rf, separate from the StringSwitchTables.rJ table S
		/// uses. "OAUTH" is not accepted here even though S accepts it, so "OAUTH" ends in the
		/// invalid-value error.
		/// </summary>
		public void ve(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(value, 314, 'ć');
				bool flag2 = obj is string;
				if (flag2)
				{
					bool flag3 = StringSwitchTables.rf == null;
					if (flag3)
					{
						Dictionary<string, int> dictionary = new Dictionary<string, int>(6);
						dictionary.Add("BASIC", 0);
						dictionary.Add("DIGEST", 1);
						dictionary.Add("PROPRIETARY", 2);
						dictionary.Add("NONE", 3);
						dictionary.Add("NTLM", 4);
						dictionary.Add("NEGOTIATE", 5);
						StringSwitchTables.rf = dictionary;
					}
					int num;
					bool flag4 = StringSwitchTables.rf.TryGetValue((string)obj, out num);
					if (flag4)
					{
						switch (num)
						{
						case 0:
						{
							this.vn(0);
							return;
						}
						case 1:
						{
							this.vn(1);
							return;
						}
						case 2:
						{
							this.vn(2);
							return;
						}
						case 3:
						{
							this.vn(3);
							return;
						}
						case 4:
						{
							this.vn(4);
							return;
						}
						case 5:
						{
							this.vn(5);
							return;
						}
						}
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// PL and vc read and write a bool on the KK() object, through u() and K(bool).
		/// </summary>
		public bool PL()
		{
			return this.component.w.KK().u();
		}
		public void vc(bool value)
		{
			try
			{
				this.component.w.KK().K(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string PI()
		{
			return (string)this.component.w.KK().m();
		}
		public void vM(string value)
		{
			try
			{
				this.component.w.KK().u(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// PG and vx pass a plain int through KK().P() and KK().v(int), with no name mapping.
		/// </summary>
		public int PG()
		{
			return this.component.w.KK().P();
		}
		public void vx(int value)
		{
			try
			{
				this.component.w.KK().v(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Ph()
		{
			return (string)this.component.w.KK().v();
		}
		public void vk(string value)
		{
			try
			{
				this.component.w.KK().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Codes 0 to 3 map to AUTOMATIC, ALWAYS, NEVER and TUNNEL. PC returns the raw code and vO
		/// writes it through KK().N.
		/// </summary>
		public int PC()
		{
			return this.component.w.KK().K();
		}
		public string Pd()
		{
			int num;
			try
			{
				num = this.PC();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "AUTOMATIC";
					}
				case 1:
					{
                        return "ALWAYS";
					}
				case 2:
					{
                        return "NEVER";
					}
				case 3:
					{
                        return "TUNNEL";
					}
				}
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void vO(int value)
		{
			try
			{
				this.component.w.KK().N(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// The tests run in the order AUTOMATIC, ALWAYS, NEVER, TUNNEL and lead to vO(0) through
		/// vO(3).
		/// </summary>
		public void vp(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(value, 616, 'ɕ');
				bool flag2 = obj is string;
				if (flag2)
				{
					bool flag3 = FRC.F<string, string>((string)obj, "AUTOMATIC", 134, 191);
					if (flag3)
					{
						this.vO(0);
						return;
					}
					bool flag4 = FRC.F<string, string>((string)obj, "ALWAYS", 492, 469);
					if (flag4)
					{
						this.vO(1);
						return;
					}
					bool flag5 = FRC.F<string, string>((string)obj, "NEVER", 30, 39);
					if (flag5)
					{
						this.vO(2);
						return;
					}
					bool flag6 = FRC.F<string, string>((string)obj, "TUNNEL", 836, 893);
					if (flag6)
					{
						this.vO(3);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Pe()
		{
			return (string)this.component.w.KK().T();
		}
		public void vS(string value)
		{
			try
			{
				this.component.w.KK().C(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// PV reads KJ() and vY writes pr(string) on the instance itself.
		/// </summary>
		public string PV()
		{
			return (string)this.component.w.KJ();
		}
		public void vY(string value)
		{
			try
			{
				this.component.w.pr(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Pm reads SS() and vh writes r(string), which the constructor primes with an empty
		/// string.
		/// </summary>
		public string Pm()
		{
			return (string)this.component.w.SS();
		}
		public void vh(string value)
		{
			try
			{
				this.component.w.r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// PB passes null to YN, and the overloads after it each build a new RSS. They differ only
		/// in which RSS constructor they reach: text or bytes, with or without the bool, or a
		/// storeType with a string store or store bytes and with a subject string or encoded bytes.
		/// </summary>
		public void PB()
		{
			try
			{
				this.component.w.YN(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Pz()
		{
			try
			{
				this.component.w.YN(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void va(bool option)
		{
			try
			{
				this.component.w.YN(new RSS(option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void vG(string text)
		{
			try
			{
				this.component.w.YN(new RSS(text));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void jM(string text, bool option)
		{
			try
			{
				this.component.w.YN(new RSS(text, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void vd(byte[] data)
		{
			try
			{
				// A non-null array goes through ndF.T and the result is cast back to byte[]. A
				// null array skips ndF.T and reaches RSS as null, and the same applies to every
				// array argument of the YN and dW overloads.
				this.component.w.YN(new RSS((data != null) ? ((byte[])ndF.T<Array>(data, 'Ā', 'ĺ')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void jh(byte[] data, bool option)
		{
			try
			{
				this.component.w.YN(new RSS((data != null) ? ((byte[])ndF.T<Array>(data, 'ɭ', 'ɗ')) : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// storeType goes to RSS as a plain int. Nothing in this method checks it or any of the
		/// strings.
		/// </summary>
		public void u(int storeType, string store, string storePassword, string subject)
		{
			try
			{
				this.component.w.YN(new RSS(storeType, store, storePassword, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void P(int storeType, string store, string storePassword, string subject, bool option)
		{
			try
			{
				this.component.w.YN(new RSS(storeType, store, storePassword, subject, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void w(int storeType, string store, string storePassword, byte[] encoded)
		{
			try
			{
				this.component.w.YN(new RSS(storeType, store, storePassword, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'Ⱦ', 'Ȅ')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void u(int storeType, string store, string storePassword, byte[] encoded, bool option)
		{
			try
			{
				this.component.w.YN(new RSS(storeType, store, storePassword, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, '̋', '̱')) : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void J(int storeType, byte[] storeData, string storePassword, string subject)
		{
			try
			{
				this.component.w.YN(new RSS(storeType, (storeData != null) ? ((byte[])ndF.T<Array>(storeData, 'ɾ', 'Ʉ')) : null, storePassword, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void L(int storeType, byte[] storeData, string storePassword, string subject, bool option)
		{
			try
			{
				this.component.w.YN(new RSS(storeType, (storeData != null) ? ((byte[])ndF.T<Array>(storeData, 'Ȥ', 'Ȟ')) : null, storePassword, subject, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void D(int storeType, byte[] storeData, string storePassword, byte[] encoded)
		{
			try
			{
				// Each of the two arrays gets its own null test, so one can be null while the
				// other goes through ndF.T.
				this.component.w.YN(new RSS(storeType, (storeData != null) ? ((byte[])ndF.T<Array>(storeData, 'ɡ', 'ɛ')) : null, storePassword, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'ɘ', 'ɢ')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void i(int storeType, byte[] storeData, string storePassword, byte[] encoded, bool option)
		{
			try
			{
				this.component.w.YN(new RSS(storeType, (storeData != null) ? ((byte[])ndF.T<Array>(storeData, '̢', '̘')) : null, storePassword, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'ã', 'Ù')) : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// ny through tC work on the object returned by mT(). The bW() and mj() groups further down
		/// call the same member names in the same order, so the three groups run in parallel.
		/// </summary>
		public string ny()
		{
			return (string)this.component.w.mT().DH();
		}
		public byte[] nP()
		{
			return (byte[])this.component.w.mT().S();
		}
		/// <summary>
		/// The null guard here keeps ndF.T from receiving null. The three-argument and string forms
		/// below have no such guard.
		/// </summary>
		public void vB(byte[] value)
		{
			try
			{
				this.component.w.mT().a((value != null) ? ((byte[])ndF.T<Array>(value, 'Ɲ', 'Ƨ')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Unlike vB, there is no null guard here. data, start and length go straight to TextByteUtil.S.
		/// </summary>
		public void a(byte[] data, int start, int length)
		{
			try
			{
				this.component.w.mT().a(TextByteUtil.S(data, start, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Converts the text with TextByteUtil.HP before passing the result to a(). No null test
		/// comes first, so a null value reaches HP as is.
		/// </summary>
		public void vz(string value)
		{
			try
			{
				this.component.w.mT().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string na()
		{
			return (string)this.component.w.mT().DR();
		}
		public string nL()
		{
			return this.component.w.mT().Dw();
		}
		public void FQ(string value)
		{
			try
			{
				this.component.w.mT().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string nC()
		{
			return (string)this.component.w.mT().Ac();
		}
		public string nm()
		{
			return this.component.w.mT().DP();
		}
		public string nB()
		{
			return (string)this.component.w.mT().DI();
		}
		public bool Uy()
		{
			return this.component.w.mT().Do();
		}
		public string UP()
		{
			return (string)this.component.w.mT().Dn();
		}
		public string Ua()
		{
			return this.component.w.mT().Dl();
		}
		public string UL()
		{
			return (string)this.component.w.mT().Dz();
		}
		public void FJ(string value)
		{
			try
			{
				this.component.w.mT().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int UC()
		{
			return this.component.w.mT().AF();
		}
		public string Um()
		{
			return (string)this.component.w.mT().AD();
		}
		public string UB()
		{
			return this.component.w.mT().AA();
		}
		public byte[] qy()
		{
			return (byte[])this.component.w.mT().J();
		}
		/// <summary>
		/// Fi, i(byte[], int, int) and Fv give O() the same three input forms that vB, a(byte[],
		/// int, int) and vz give a().
		/// </summary>
		public void Fi(byte[] value)
		{
			try
			{
				this.component.w.mT().O((value != null) ? ((byte[])ndF.T<Array>(value, 'ȴ', 'Ȏ')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void i(byte[] data, int start, int length)
		{
			try
			{
				this.component.w.mT().O(TextByteUtil.S(data, start, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Fv(string value)
		{
			try
			{
				this.component.w.mT().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string qP()
		{
			return (string)this.component.w.mT().P();
		}
		public void FL(string value)
		{
			try
			{
				this.component.w.mT().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Codes run from 0 to 17. The order is not alphabetical, and the FILE and BLOB forms are
		/// not always adjacent: SSHPUBLIC_KEY_BLOB is 10 but SSHPUBLIC_KEY_FILE is 13.
		/// </summary>
		public int qa()
		{
			return this.component.w.mT().Q();
		}
		public string qL()
		{
			int num;
			try
			{
				num = this.qa();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "USER";
					}
				case 1:
					{
                        return "MACHINE";
					}
				case 2:
					{
                        return "PFXFILE";
					}
				case 3:
					{
                        return "PFXBLOB";
					}
				case 4:
					{
                        return "JKSFILE";
					}
				case 5:
					{
                        return "JKSBLOB";
					}
				case 6:
					{
                        return "PEMKEY_FILE";
					}
				case 7:
					{
                        return "PEMKEY_BLOB";
					}
				case 8:
					{
                        return "PUBLIC_KEY_FILE";
					}
				case 9:
					{
                        return "PUBLIC_KEY_BLOB";
					}
				case 10:
					{
                        return "SSHPUBLIC_KEY_BLOB";
					}
				case 11:
					{
                        return "P7BFILE";
					}
				case 12:
					{
                        return "P7BBLOB";
					}
				case 13:
					{
                        return "SSHPUBLIC_KEY_FILE";
					}
				case 14:
					{
                        return "PPKFILE";
					}
				case 15:
					{
                        return "PPKBLOB";
					}
				case 16:
					{
                        return "XMLFILE";
					}
				case 17:
					{
                        return "XMLBLOB";
					}
				}
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// FO does not check the range. FS only ever passes 0 to 17.
		/// </summary>
		public void FO(int value)
		{
			try
			{
				this.component.w.mT().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This setter builds its own 18-entry cache in StringSwitchTables.rA. LJ and Lk keep identical tables in
		/// StringSwitchTables.rQ and StringSwitchTables.rP. A new name has to be added to all three tables and all three
		/// switches, or the three setters will disagree.
		/// </summary>
		public void FS(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(value, 340, 'ũ');
				// FS and Lk test obj != null here, while LJ tests obj is string. For a string
				// result the three setters behave the same.
				bool flag2 = obj != null;
				if (flag2)
				{
					bool flag3 = StringSwitchTables.rA == null;
					if (flag3)
					{
						Dictionary<string, int> dictionary = new Dictionary<string, int>(18);
						dictionary.Add("USER", 0);
						dictionary.Add("MACHINE", 1);
						dictionary.Add("PFXFILE", 2);
						dictionary.Add("PFXBLOB", 3);
						dictionary.Add("JKSFILE", 4);
						dictionary.Add("JKSBLOB", 5);
						dictionary.Add("PEMKEY_FILE", 6);
						dictionary.Add("PEMKEY_BLOB", 7);
						dictionary.Add("PUBLIC_KEY_FILE", 8);
						dictionary.Add("PUBLIC_KEY_BLOB", 9);
						dictionary.Add("SSHPUBLIC_KEY_BLOB", 10);
						dictionary.Add("P7BFILE", 11);
						dictionary.Add("P7BBLOB", 12);
						dictionary.Add("SSHPUBLIC_KEY_FILE", 13);
						dictionary.Add("PPKFILE", 14);
						dictionary.Add("PPKBLOB", 15);
						dictionary.Add("XMLFILE", 16);
						dictionary.Add("XMLBLOB", 17);
						StringSwitchTables.rA = dictionary;
					}
					int num;
					bool flag4 = StringSwitchTables.rA.TryGetValue((string)obj, out num);
					if (flag4)
					{
						switch (num)
						{
						case 0:
						{
							this.FO(0);
							return;
						}
						case 1:
						{
							this.FO(1);
							return;
						}
						case 2:
						{
							this.FO(2);
							return;
						}
						case 3:
						{
							this.FO(3);
							return;
						}
						case 4:
						{
							this.FO(4);
							return;
						}
						case 5:
						{
							this.FO(5);
							return;
						}
						case 6:
						{
							this.FO(6);
							return;
						}
						case 7:
						{
							this.FO(7);
							return;
						}
						case 8:
						{
							this.FO(8);
							return;
						}
						case 9:
						{
							this.FO(9);
							return;
						}
						case 10:
						{
							this.FO(10);
							return;
						}
						case 11:
						{
							this.FO(11);
							return;
						}
						case 12:
						{
							this.FO(12);
							return;
						}
						case 13:
						{
							this.FO(13);
							return;
						}
						case 14:
						{
							this.FO(14);
							return;
						}
						case 15:
						{
							this.FO(15);
							return;
						}
						case 16:
						{
							this.FO(16);
							return;
						}
						case 17:
						{
							this.FO(17);
							return;
						}
						}
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string qC()
		{
			return (string)this.component.w.mT().DG();
		}
		public void Fa(string value)
		{
			try
			{
				this.component.w.mT().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string qm()
		{
			return this.component.w.mT().Du();
		}
		public string qB()
		{
			return (string)this.component.w.mT().Au();
		}
		public string ty()
		{
			return (string)this.component.w.mT().AX();
		}
		public string tP()
		{
			return (string)this.component.w.mT().Ae();
		}
		public string ta()
		{
			return (string)this.component.w.mT().AK();
		}
		public void FB(string value)
		{
			try
			{
				this.component.w.mT().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// tL and RQ pass a plain int through mT().Aw() and mT().HK(int), with no name mapping.
		/// </summary>
		public int tL()
		{
			return this.component.w.mT().Aw();
		}
		public void RQ(int value)
		{
			try
			{
				this.component.w.mT().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string tC()
		{
			return this.component.w.mT().Ay();
		}
		/// <summary>
		/// tm through f repeat the YN overload set from PB onward but install the RSS with dW. Each
		/// one has a YN twin with the same RSS constructor, and tm passes null as PB does.
		/// </summary>
		public void tm()
		{
			try
			{
				this.component.w.dW(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void tB()
		{
			try
			{
				this.component.w.dW(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void RJ(bool option)
		{
			try
			{
				this.component.w.dW(new RSS(option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Ri(string text)
		{
			try
			{
				this.component.w.dW(new RSS(text));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void jQ(string text, bool option)
		{
			try
			{
				this.component.w.dW(new RSS(text, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Rv(byte[] data)
		{
			try
			{
				// The null test works as in vd. Only a non-null array is passed through ndF.T
				// before RSS sees it.
				this.component.w.dW(new RSS((data != null) ? ((byte[])ndF.T<Array>(data, 'e', '_')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void jU(byte[] data, bool option)
		{
			try
			{
				this.component.w.dW(new RSS((data != null) ? ((byte[])ndF.T<Array>(data, 'Ƥ', 'ƞ')) : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void S(int storeType, string store, string storePassword, string subject)
		{
			try
			{
				this.component.w.dW(new RSS(storeType, store, storePassword, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void r(int storeType, string store, string storePassword, string subject, bool option)
		{
			try
			{
				this.component.w.dW(new RSS(storeType, store, storePassword, subject, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void P(int storeType, string store, string storePassword, byte[] encoded)
		{
			try
			{
				this.component.w.dW(new RSS(storeType, store, storePassword, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, '͂', '\u0378')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Q(int storeType, string store, string storePassword, byte[] encoded, bool option)
		{
			try
			{
				this.component.w.dW(new RSS(storeType, store, storePassword, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'ȭ', 'ȗ')) : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void O(int storeType, byte[] storeData, string storePassword, string subject)
		{
			try
			{
				this.component.w.dW(new RSS(storeType, (storeData != null) ? ((byte[])ndF.T<Array>(storeData, 'ĩ', 'ē')) : null, storePassword, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void y(int storeType, byte[] storeData, string storePassword, string subject, bool option)
		{
			try
			{
				this.component.w.dW(new RSS(storeType, (storeData != null) ? ((byte[])ndF.T<Array>(storeData, 'ͺ', '̀')) : null, storePassword, subject, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void i(int storeType, byte[] storeData, string storePassword, byte[] encoded)
		{
			try
			{
				this.component.w.dW(new RSS(storeType, (storeData != null) ? ((byte[])ndF.T<Array>(storeData, 'î', 'Ô')) : null, storePassword, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'Ī', 'Đ')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void f(int storeType, byte[] storeData, string storePassword, byte[] encoded, bool option)
		{
			try
			{
				this.component.w.dW(new RSS(storeType, (storeData != null) ? ((byte[])ndF.T<Array>(storeData, 'Ē', 'Ĩ')) : null, storePassword, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'ʅ', 'ʿ')) : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Wy through ah are the bW() counterparts of ny through tC, calling the same member names
		/// on the object bW() returns.
		/// </summary>
		public string Wy()
		{
			return (string)this.component.w.bW().DH();
		}
		public byte[] WP()
		{
			return (byte[])this.component.w.bW().S();
		}
		public void RL(byte[] value)
		{
			try
			{
				this.component.w.bW().a((value != null) ? ((byte[])ndF.T<Array>(value, 'ƒ', 'ƨ')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void X(byte[] data, int start, int length)
		{
			try
			{
				this.component.w.bW().a(TextByteUtil.S(data, start, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void RO(string value)
		{
			try
			{
				this.component.w.bW().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Wa()
		{
			return (string)this.component.w.bW().DR();
		}
		public string WL()
		{
			return this.component.w.bW().Dw();
		}
		public void RS(string value)
		{
			try
			{
				this.component.w.bW().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string WC()
		{
			return (string)this.component.w.bW().Ac();
		}
		public string Wm()
		{
			return this.component.w.bW().DP();
		}
		public string WB()
		{
			return (string)this.component.w.bW().DI();
		}
		public bool ax()
		{
			return this.component.w.bW().Do();
		}
		public string ay()
		{
			return (string)this.component.w.bW().Dn();
		}
		public string ak()
		{
			return this.component.w.bW().Dl();
		}
		public string aF()
		{
			return (string)this.component.w.bW().Dz();
		}
		public void Ra(string value)
		{
			try
			{
				this.component.w.bW().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int @as()
		{
			return this.component.w.bW().AF();
		}
		public string aP()
		{
			return (string)this.component.w.bW().AD();
		}
		public string an()
		{
			return this.component.w.bW().AA();
		}
		public byte[] aU()
		{
			return (byte[])this.component.w.bW().J();
		}
		public void RB(byte[] value)
		{
			try
			{
				this.component.w.bW().O((value != null) ? ((byte[])ndF.T<Array>(value, 'τ', 'Ͼ')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void y(byte[] data, int start, int length)
		{
			try
			{
				this.component.w.bW().O(TextByteUtil.S(data, start, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void LQ(string value)
		{
			try
			{
				this.component.w.bW().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string aq()
		{
			return (string)this.component.w.bW().P();
		}
		public void LW(string value)
		{
			try
			{
				this.component.w.bW().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// at and aW are the bW() counterparts of qa and qL, with the same 18 names for codes 0 to
		/// 17.
		/// </summary>
		public int at()
		{
			return this.component.w.bW().Q();
		}
		public string aW()
		{
			int num;
			try
			{
				num = this.at();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "USER";
					}
				case 1:
					{
                        return "MACHINE";
					}
				case 2:
					{
                        return "PFXFILE";
					}
				case 3:
					{
                        return "PFXBLOB";
					}
				case 4:
					{
                        return "JKSFILE";
					}
				case 5:
					{
                        return "JKSBLOB";
					}
				case 6:
					{
                        return "PEMKEY_FILE";
					}
				case 7:
					{
                        return "PEMKEY_BLOB";
					}
				case 8:
					{
                        return "PUBLIC_KEY_FILE";
					}
				case 9:
					{
                        return "PUBLIC_KEY_BLOB";
					}
				case 10:
					{
                        return "SSHPUBLIC_KEY_BLOB";
					}
				case 11:
					{
                        return "P7BFILE";
					}
				case 12:
					{
                        return "P7BBLOB";
					}
				case 13:
					{
                        return "SSHPUBLIC_KEY_FILE";
					}
				case 14:
					{
                        return "PPKFILE";
					}
				case 15:
					{
                        return "PPKBLOB";
					}
				case 16:
					{
                        return "XMLFILE";
					}
				case 17:
					{
                        return "XMLBLOB";
					}
				}
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Lt(int value)
		{
			try
			{
				this.component.w.bW().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This is the bW() counterpart of FS, with its own cache in StringSwitchTables.rQ and the same 18 names
		/// and codes.
		/// </summary>
		public void LJ(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(value, 512, 'Ƚ');
				bool flag2 = obj is string;
				if (flag2)
				{
					bool flag3 = StringSwitchTables.rQ == null;
					if (flag3)
					{
						Dictionary<string, int> dictionary = new Dictionary<string, int>(18);
						dictionary.Add("USER", 0);
						dictionary.Add("MACHINE", 1);
						dictionary.Add("PFXFILE", 2);
						dictionary.Add("PFXBLOB", 3);
						dictionary.Add("JKSFILE", 4);
						dictionary.Add("JKSBLOB", 5);
						dictionary.Add("PEMKEY_FILE", 6);
						dictionary.Add("PEMKEY_BLOB", 7);
						dictionary.Add("PUBLIC_KEY_FILE", 8);
						dictionary.Add("PUBLIC_KEY_BLOB", 9);
						dictionary.Add("SSHPUBLIC_KEY_BLOB", 10);
						dictionary.Add("P7BFILE", 11);
						dictionary.Add("P7BBLOB", 12);
						dictionary.Add("SSHPUBLIC_KEY_FILE", 13);
						dictionary.Add("PPKFILE", 14);
						dictionary.Add("PPKBLOB", 15);
						dictionary.Add("XMLFILE", 16);
						dictionary.Add("XMLBLOB", 17);
						StringSwitchTables.rQ = dictionary;
					}
					int num;
					bool flag4 = StringSwitchTables.rQ.TryGetValue((string)obj, out num);
					if (flag4)
					{
						switch (num)
						{
						case 0:
						{
							this.Lt(0);
							return;
						}
						case 1:
						{
							this.Lt(1);
							return;
						}
						case 2:
						{
							this.Lt(2);
							return;
						}
						case 3:
						{
							this.Lt(3);
							return;
						}
						case 4:
						{
							this.Lt(4);
							return;
						}
						case 5:
						{
							this.Lt(5);
							return;
						}
						case 6:
						{
							this.Lt(6);
							return;
						}
						case 7:
						{
							this.Lt(7);
							return;
						}
						case 8:
						{
							this.Lt(8);
							return;
						}
						case 9:
						{
							this.Lt(9);
							return;
						}
						case 10:
						{
							this.Lt(10);
							return;
						}
						case 11:
						{
							this.Lt(11);
							return;
						}
						case 12:
						{
							this.Lt(12);
							return;
						}
						case 13:
						{
							this.Lt(13);
							return;
						}
						case 14:
						{
							this.Lt(14);
							return;
						}
						case 15:
						{
							this.Lt(15);
							return;
						}
						case 16:
						{
							this.Lt(16);
							return;
						}
						case 17:
						{
							this.Lt(17);
							return;
						}
						}
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string aa()
		{
			return (string)this.component.w.bW().DG();
		}
		public void Li(string value)
		{
			try
			{
				this.component.w.bW().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string aj()
		{
			return (string)this.component.w.bW().Du();
		}
		public string ao()
		{
			return (string)this.component.w.bW().Au();
		}
		public string aR()
		{
			return (string)this.component.w.bW().AX();
		}
		public string aL()
		{
			return (string)this.component.w.bW().Ae();
		}
		public string aI()
		{
			return (string)this.component.w.bW().AK();
		}
		public void LU(string value)
		{
			try
			{
				this.component.w.bW().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int aG()
		{
			return this.component.w.bW().Aw();
		}
		public void Lv(int value)
		{
			try
			{
				this.component.w.bW().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ah()
		{
			return (string)this.component.w.bW().Ay();
		}
		/// <summary>
		/// aC through RC are the mj() counterparts of the mT() group, calling the same member names
		/// on the object mj() returns.
		/// </summary>
		public string aC()
		{
			return (string)this.component.w.mj().DH();
		}
		public byte[] ad()
		{
			return (byte[])this.component.w.mj().S();
		}
		public void LF(byte[] value)
		{
			try
			{
				this.component.w.mj().a((value != null) ? ((byte[])ndF.T<Array>(value, 'ΰ', 'Ί')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void N(byte[] data, int start, int length)
		{
			try
			{
				this.component.w.mj().a(TextByteUtil.S(data, start, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void LR(string value)
		{
			try
			{
				this.component.w.mj().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ae()
		{
			return (string)this.component.w.mj().DR();
		}
		public string aV()
		{
			return this.component.w.mj().Dw();
		}
		public void LL(string value)
		{
			try
			{
				this.component.w.mj().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string am()
		{
			return (string)this.component.w.mj().Ac();
		}
		public string aB()
		{
			return (string)this.component.w.mj().DP();
		}
		public string az()
		{
			return (string)this.component.w.mj().DI();
		}
		public bool jy()
		{
			return this.component.w.mj().Do();
		}
		public string jP()
		{
			return (string)this.component.w.mj().Dn();
		}
		public string ja()
		{
			return (string)this.component.w.mj().Dl();
		}
		public string jL()
		{
			return (string)this.component.w.mj().Dz();
		}
		public void Ln(string value)
		{
			try
			{
				this.component.w.mj().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int jC()
		{
			return this.component.w.mj().AF();
		}
		public string jm()
		{
			return (string)this.component.w.mj().AD();
		}
		public string jB()
		{
			return (string)this.component.w.mj().AA();
		}
		public byte[] oy()
		{
			return (byte[])this.component.w.mj().J();
		}
		public void Le(byte[] value)
		{
			try
			{
				this.component.w.mj().O((value != null) ? ((byte[])ndF.T<Array>(value, 'b', 'X')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void u(byte[] data, int start, int length)
		{
			try
			{
				this.component.w.mj().O(TextByteUtil.S(data, start, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Lc(string value)
		{
			try
			{
				this.component.w.mj().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string oP()
		{
			return (string)this.component.w.mj().P();
		}
		public void LM(string value)
		{
			try
			{
				this.component.w.mj().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int oa()
		{
			return this.component.w.mj().Q();
		}
		public string oL()
		{
			int num;
			try
			{
				num = this.oa();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "USER";
					}
				case 1:
					{
                        return "MACHINE";
					}
				case 2:
					{
                        return "PFXFILE";
					}
				case 3:
					{
                        return "PFXBLOB";
					}
				case 4:
					{
                        return "JKSFILE";
					}
				case 5:
					{
                        return "JKSBLOB";
					}
				case 6:
					{
                        return "PEMKEY_FILE";
					}
				case 7:
					{
                        return "PEMKEY_BLOB";
					}
				case 8:
					{
                        return "PUBLIC_KEY_FILE";
					}
				case 9:
					{
                        return "PUBLIC_KEY_BLOB";
					}
				case 10:
					{
                        return "SSHPUBLIC_KEY_BLOB";
					}
				case 11:
					{
                        return "P7BFILE";
					}
				case 12:
					{
                        return "P7BBLOB";
					}
				case 13:
					{
                        return "SSHPUBLIC_KEY_FILE";
					}
				case 14:
					{
                        return "PPKFILE";
					}
				case 15:
					{
                        return "PPKBLOB";
					}
				case 16:
					{
                        return "XMLFILE";
					}
				case 17:
					{
                        return "XMLBLOB";
					}
				}
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Lx(int value)
		{
			try
			{
				this.component.w.mj().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This is the mj() counterpart of FS, with its own cache in StringSwitchTables.rP and the same 18 names
		/// and codes.
		/// </summary>
		public void Lk(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(value, 425, 'Ɣ');
				bool flag2 = obj != null;
				if (flag2)
				{
					bool flag3 = StringSwitchTables.rP == null;
					if (flag3)
					{
						Dictionary<string, int> dictionary = new Dictionary<string, int>(18);
						dictionary.Add("USER", 0);
						dictionary.Add("MACHINE", 1);
						dictionary.Add("PFXFILE", 2);
						dictionary.Add("PFXBLOB", 3);
						dictionary.Add("JKSFILE", 4);
						dictionary.Add("JKSBLOB", 5);
						dictionary.Add("PEMKEY_FILE", 6);
						dictionary.Add("PEMKEY_BLOB", 7);
						dictionary.Add("PUBLIC_KEY_FILE", 8);
						dictionary.Add("PUBLIC_KEY_BLOB", 9);
						dictionary.Add("SSHPUBLIC_KEY_BLOB", 10);
						dictionary.Add("P7BFILE", 11);
						dictionary.Add("P7BBLOB", 12);
						dictionary.Add("SSHPUBLIC_KEY_FILE", 13);
						dictionary.Add("PPKFILE", 14);
						dictionary.Add("PPKBLOB", 15);
						dictionary.Add("XMLFILE", 16);
						dictionary.Add("XMLBLOB", 17);
						StringSwitchTables.rP = dictionary;
					}
					int num;
					bool flag4 = StringSwitchTables.rP.TryGetValue((string)obj, out num);
					if (flag4)
					{
						switch (num)
						{
						case 0:
						{
							this.Lx(0);
							return;
						}
						case 1:
						{
							this.Lx(1);
							return;
						}
						case 2:
						{
							this.Lx(2);
							return;
						}
						case 3:
						{
							this.Lx(3);
							return;
						}
						case 4:
						{
							this.Lx(4);
							return;
						}
						case 5:
						{
							this.Lx(5);
							return;
						}
						case 6:
						{
							this.Lx(6);
							return;
						}
						case 7:
						{
							this.Lx(7);
							return;
						}
						case 8:
						{
							this.Lx(8);
							return;
						}
						case 9:
						{
							this.Lx(9);
							return;
						}
						case 10:
						{
							this.Lx(10);
							return;
						}
						case 11:
						{
							this.Lx(11);
							return;
						}
						case 12:
						{
							this.Lx(12);
							return;
						}
						case 13:
						{
							this.Lx(13);
							return;
						}
						case 14:
						{
							this.Lx(14);
							return;
						}
						case 15:
						{
							this.Lx(15);
							return;
						}
						case 16:
						{
							this.Lx(16);
							return;
						}
						case 17:
						{
							this.Lx(17);
							return;
						}
						}
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string oC()
		{
			return (string)this.component.w.mj().DG();
		}
		public void LO(string value)
		{
			try
			{
				this.component.w.mj().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string om()
		{
			return (string)this.component.w.mj().Du();
		}
		public string oB()
		{
			return (string)this.component.w.mj().Au();
		}
		public string Ry()
		{
			return (string)this.component.w.mj().AX();
		}
		public string RP()
		{
			return (string)this.component.w.mj().Ae();
		}
		public string Ra()
		{
			return (string)this.component.w.mj().AK();
		}
		public void Lp(string value)
		{
			try
			{
				this.component.w.mj().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int RL()
		{
			return this.component.w.mj().Aw();
		}
		public void LS(int value)
		{
			try
			{
				this.component.w.mj().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string RC()
		{
			return (string)this.component.w.mj().Ay();
		}
		/// <summary>
		/// Reads through a cast to RdS, while LY writes de on the instance directly. The
		/// constructor primes de with 60.
		/// </summary>
		public int Rm()
		{
			return ((RdS)this.component.w).H();
		}
		public void LY(int value)
		{
			try
			{
				this.component.w.de(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// RB returns the result of EI() cast to byte[]. This class has no matching setter.
		/// </summary>
		public byte[] RB()
		{
			return (byte[])this.component.w.EI();
		}
		/// <summary>
		/// Lx and Lh read and write a long through Ef() and UE(long). The constructor primes UE
		/// with 0L.
		/// </summary>
		public long Lx()
		{
			return this.component.w.Ef();
		}
		public void Lh(long value)
		{
			try
			{
				this.component.w.UE(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Ly reads Eb() on the instance and casts it to string outside any try.
		/// </summary>
		public string Ly()
		{
			return (string)this.component.w.Eb();
		}
		/// <summary>
		/// y(null) and LF's y(new AtomFeedEntry()) are distinct calls.
		/// </summary>
		public void Lk()
		{
			try
			{
				this.component.w.y((AtomFeedEntry)null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Each call hands y a newly built AtomFeedEntry. La, jx and J(string, string, string)
		/// differ only in how many strings reach its constructor.
		/// </summary>
		public void LF()
		{
			try
			{
				this.component.w.y(new AtomFeedEntry());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void La(string first)
		{
			try
			{
				this.component.w.y(new AtomFeedEntry(first));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void jx(string first, string second)
		{
			try
			{
				this.component.w.y(new AtomFeedEntry(first, second));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void J(string first, string second, string third)
		{
			try
			{
				this.component.w.y(new AtomFeedEntry(first, second, third));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// The SD() setters call the same member names that the AtomFeedEntry item setters on the L() list
		/// call. For example, LG calls m as B(int, string) does, and nv calls P as li does.
		/// </summary>
		public string Ls()
		{
			return (string)this.component.w.SD().C();
		}
		public void LG(string value)
		{
			try
			{
				this.component.w.SD().m(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// LP reads J() while Ld writes C(). On L() items, Ja and w(int, string) use the same pair
		/// of members the same way.
		/// </summary>
		public string LP()
		{
			return (string)this.component.w.SD().J();
		}
		public void Ld(string value)
		{
			try
			{
				this.component.w.SD().C(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Ln()
		{
			return (string)this.component.w.SD().u();
		}
		public void LB(string value)
		{
			try
			{
				this.component.w.SD().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string LU()
		{
			return (string)this.component.w.SD().S();
		}
		public void Lz(string value)
		{
			try
			{
				this.component.w.SD().S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Lq()
		{
			return (string)this.component.w.SD().D();
		}
		public void nQ(string value)
		{
			try
			{
				this.component.w.SD().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Lt()
		{
			return (string)this.component.w.SD().O();
		}
		public void nJ(string value)
		{
			try
			{
				this.component.w.SD().f(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string LW()
		{
			return (string)this.component.w.SD().L();
		}
		public void ni(string value)
		{
			try
			{
				this.component.w.SD().Q(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// La returns SD().m() as a raw int. Lj maps it to TEXT, HTML or XHTML, and nv writes a
		/// code.
		/// </summary>
		public int La()
		{
			return this.component.w.SD().m();
		}
		public string Lj()
		{
			int num;
			try
			{
				num = this.La();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "TEXT";
					}
				case 1:
					{
                        return "HTML";
					}
				case 2:
					{
                        return "XHTML";
					}
				}
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void nv(int value)
		{
			try
			{
				this.component.w.SD().P(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// TEXT leads to nv(0), HTML to nv(1) and XHTML to nv(2). Any other name, or a non-string
		/// ResultColumn.F result, is invalid.
		/// </summary>
		public void nL(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(value, 515, 'Ⱦ');
				bool flag2 = obj is string;
				if (flag2)
				{
					bool flag3 = FRC.F<string, string>((string)obj, "TEXT", 201, 240);
					if (flag3)
					{
						this.nv(0);
						return;
					}
					bool flag4 = FRC.F<string, string>((string)obj, "HTML", 890, 835);
					if (flag4)
					{
						this.nv(1);
						return;
					}
					bool flag5 = FRC.F<string, string>((string)obj, "XHTML", 4, 61);
					if (flag5)
					{
						this.nv(2);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Lo()
		{
			return (string)this.component.w.SD().P();
		}
		public void nO(string value)
		{
			try
			{
				this.component.w.SD().K(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string LR()
		{
			return (string)this.component.w.SD().K();
		}
		public void nS(string value)
		{
			try
			{
				this.component.w.SD().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string LL()
		{
			return (string)this.component.w.SD().Q();
		}
		public void na(string value)
		{
			try
			{
				this.component.w.SD().Wr(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string LI()
		{
			return (string)this.component.w.SD().Z();
		}
		public void nB(string value)
		{
			try
			{
				this.component.w.SD().WD(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string LG()
		{
			return (string)this.component.w.SD().fG();
		}
		public void eQ(string value)
		{
			try
			{
				this.component.w.SD().WB(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Lh()
		{
			return (string)this.component.w.SD().fP();
		}
		public void eJ(string value)
		{
			try
			{
				this.component.w.SD().jc(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string LC()
		{
			return (string)this.component.w.SD().ff();
		}
		public void ei(string value)
		{
			try
			{
				this.component.w.SD().Wy(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Ld()
		{
			return (string)this.component.w.SD().fw();
		}
		public void ev(string value)
		{
			try
			{
				this.component.w.SD().Wm(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Le()
		{
			return (string)this.component.w.SD().fI();
		}
		public void eL(string value)
		{
			try
			{
				this.component.w.SD().WC(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string LV()
		{
			return (string)this.component.w.SD().fC();
		}
		public void eO(string value)
		{
			try
			{
				this.component.w.SD().Wg(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Lm()
		{
			return (string)this.component.w.SD().fV();
		}
		public void eS(string value)
		{
			try
			{
				this.component.w.SD().WS(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string LB()
		{
			return (string)this.component.w.SD().fb();
		}
		public void ea(string value)
		{
			try
			{
				this.component.w.SD().WJ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Lz()
		{
			return (string)this.component.w.SD().fe();
		}
		public void eB(string value)
		{
			try
			{
				this.component.w.SD().Wf(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Iy()
		{
			return (string)this.component.w.SD().fJ();
		}
		public void cQ(string value)
		{
			try
			{
				this.component.w.SD().WQ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string IP()
		{
			return (string)this.component.w.SD().fu();
		}
		public void cJ(string value)
		{
			try
			{
				this.component.w.SD().WP(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Ia()
		{
			return (string)this.component.w.SD().fh();
		}
		public void ci(string value)
		{
			try
			{
				this.component.w.SD().WK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string IL()
		{
			return (string)this.component.w.SD().fn();
		}
		public void cv(string value)
		{
			try
			{
				this.component.w.SD().WZ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int IC()
		{
			return this.component.w.SD().fA();
		}
		/// <summary>
		/// IC runs inside the try, so a CodedException from fA becomes FpB here. Any code outside 0
		/// to 2 ends in the invalid-value error.
		/// </summary>
		public string Im()
		{
			int num;
			try
			{
				num = this.IC();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "TEXT";
					}
				case 1:
					{
                        return "HTML";
					}
				case 2:
					{
                        return "XHTML";
					}
				}
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// cL, cB and Mi pass codes to ro, rh and re, the same members that jo, jp and js call on
		/// L() items.
		/// </summary>
		public void cL(int value)
		{
			try
			{
				this.component.w.SD().ro(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void cO(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(value, 165, '\u0098');
				bool flag2 = obj != null;
				if (flag2)
				{
					bool flag3 = FRC.F<string, string>((string)obj, "TEXT", 487, 478);
					if (flag3)
					{
						this.cL(0);
						return;
					}
					bool flag4 = FRC.F<string, string>((string)obj, "HTML", 625, 584);
					if (flag4)
					{
						this.cL(1);
						return;
					}
					bool flag5 = FRC.F<string, string>((string)obj, "XHTML", 525, 564);
					if (flag5)
					{
						this.cL(2);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string IB()
		{
			return (string)this.component.w.SD().fS();
		}
		public void cS(string value)
		{
			try
			{
				this.component.w.SD().rW(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Gy()
		{
			return (string)this.component.w.SD().fD();
		}
		public void ca(string value)
		{
			try
			{
				this.component.w.SD().rr(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int GP()
		{
			return this.component.w.SD().fx();
		}
		/// <summary>
		/// Same mapping as Im, applied to SD().fx(). MQ is the name setter that leads to cB.
		/// </summary>
		public string Ga()
		{
			int num;
			try
			{
				num = this.GP();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "TEXT";
					}
				case 1:
					{
                        return "HTML";
					}
				case 2:
					{
                        return "XHTML";
					}
				}
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void cB(int value)
		{
			try
			{
				this.component.w.SD().rh(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void MQ(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(value, 831, '̂');
				bool flag2 = obj is string;
				if (flag2)
				{
					bool flag3 = FRC.F<string, string>((string)obj, "TEXT", 935, 926);
					if (flag3)
					{
						this.cB(0);
						return;
					}
					bool flag4 = FRC.F<string, string>((string)obj, "HTML", 662, 687);
					if (flag4)
					{
						this.cB(1);
						return;
					}
					bool flag5 = FRC.F<string, string>((string)obj, "XHTML", 674, 667);
					if (flag5)
					{
						this.cB(2);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string GL()
		{
			return (string)this.component.w.SD().fO();
		}
		public void MJ(string value)
		{
			try
			{
				this.component.w.SD().rD(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int GC()
		{
			return this.component.w.SD().fL();
		}
		/// <summary>
		/// Same mapping over SD().fL(). Mv is its name setter, ending in Mi.
		/// </summary>
		public string Gm()
		{
			int num;
			try
			{
				num = this.GC();
				int num2 = num;
				switch (num2)
				{
				case 0:
					{
                        return "TEXT";
					}
				case 1:
					{
                        return "HTML";
					}
				case 2:
					{
                        return "XHTML";
					}
				}
				throw new CodedException("The Enum value '" + num + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Mi(int value)
		{
			try
			{
				this.component.w.SD().re(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Mv(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(value, 378, 'Ň');
				bool flag2 = obj is string;
				if (flag2)
				{
					bool flag3 = FRC.F<string, string>((string)obj, "TEXT", 900, 957);
					if (flag3)
					{
						this.Mi(0);
						return;
					}
					bool flag4 = FRC.F<string, string>((string)obj, "HTML", 810, 787);
					if (flag4)
					{
						this.Mi(1);
						return;
					}
					bool flag5 = FRC.F<string, string>((string)obj, "XHTML", 5, 60);
					if (flag5)
					{
						this.Mi(2);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string GB()
		{
			return (string)this.component.w.SD().fm();
		}
		public void ML(string value)
		{
			try
			{
				this.component.w.SD().rI(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// hy reads SA() and MO writes X(string), which the constructor primes with an empty
		/// string. This X(string) is a separate overload from the X() that returns the nested
		/// object.
		/// </summary>
		public string hy()
		{
			return (string)this.component.w.SA();
		}
		public void MO(string value)
		{
			try
			{
				this.component.w.X(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// hP reads Kv() and MS writes Ym(string), which the constructor primes with an empty
		/// string.
		/// </summary>
		public string hP()
		{
			return (string)this.component.w.Kv();
		}
		public void MS(string value)
		{
			try
			{
				this.component.w.Ym(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Calls w.v with two strings. This is a separate overload from the v() list getter used by
		/// vJ through jf.
		/// </summary>
		public void jz(string first, string second)
		{
			try
			{
				this.component.w.v(first, second);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// w.L is called with two strings here, with one by vv, and with none by the L() list
		/// members, so these are three separate overloads.
		/// </summary>
		public void Ci(string first, string second)
		{
			try
			{
				this.component.w.L(first, second);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This reads through an ComponentCore cast inside the try. An CodedException is wrapped in FpB, but an
		/// InvalidCastException from the cast is not.
		/// </summary>
		public string Ma(string value)
		{
			string result;
			try
			{
				result = (string)((ComponentCore)this.component.w).m(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}
		/// <summary>
		/// MB through xa are one-call actions on the instance that wrap CodedException in FpB. xJ
		/// is the only one of them that returns a value, and its (string) cast is inside the try,
		/// but an InvalidCastException is still not wrapped.
		/// </summary>
		public void MB(string value)
		{
			try
			{
				this.component.w.J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// ha, hL and hC take no arguments and call tP, bx and bp respectively.
		/// </summary>
		public void ha()
		{
			try
			{
				this.component.w.tP();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void xQ(string value)
		{
			try
			{
				this.component.w.wn(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string xJ(string value)
		{
			string result;
			try
			{
				result = (string)this.component.w.Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}
		public void xi(string value)
		{
			try
			{
				this.component.w.wF(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void hL()
		{
			try
			{
				this.component.w.bx();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void xv(string value)
		{
			try
			{
				this.component.w.ww(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void xL(string value)
		{
			try
			{
				this.component.w.jA(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void xO(string value)
		{
			try
			{
				this.component.w.wU(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void xS(string value)
		{
			try
			{
				this.component.w.wP(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void hC()
		{
			try
			{
				this.component.w.bp();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Cl(string first, string second)
		{
			try
			{
				this.component.w.K(first, second);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void xa(string value)
		{
			try
			{
				this.component.w.wI(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// kk through lb are virtual, so a subclass can replace the forwarding. An exception thrown
		/// by the sink is not caught here and reaches whatever raised the event.
		/// </summary>
		public virtual void kk(int code, string text)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.qq(code, text);
			}
		}
		/// <summary>
		/// cM and cV share the signature (string, int, string) but forward to different sink
		/// methods, Yj and Ys, so overriding one does not change the other.
		/// </summary>
		public virtual void cM(string text, int code, string detail)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.Yj(text, code, detail);
			}
		}
		public virtual void kt(int code, string text)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.qG(code, text);
			}
		}
		/// <summary>
		/// hd and hj both take a single int and forward to lAl and lAe respectively.
		/// </summary>
		public virtual void hd(int code)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.lAl(code);
			}
		}
		public virtual void kU(int code, string text)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.qd(code, text);
			}
		}
		/// <summary>
		/// The sink method names do not follow the wrapper's: kW calls qj, kk calls qq and kt calls
		/// qG.
		/// </summary>
		public virtual void kW(string first, string second)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.qj(first, second);
			}
		}
		public virtual void cF(int code, string first, string second)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.Yb(code, first, second);
			}
		}
		/// <summary>
		/// flags is passed as the same array reference, so changes the sink makes to its elements
		/// are visible to the caller after the call returns.
		/// </summary>
		public virtual void kp(string text, bool[] flags)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.qb(text, flags);
			}
		}
		public virtual void k(string first, string second, string third, string fourth, string fifth, bool option)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.ll(first, second, third, fourth, fifth, option);
			}
		}
		/// <summary>
		/// data and flags are passed on as the same array references. Like kp, the sink can change
		/// their elements for the caller.
		/// </summary>
		public virtual void j(byte[] data, string first, string second, string third, bool[] flags)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.lV(data, first, second, third, flags);
			}
		}
		/// <summary>
		/// When listener is null the text is dropped without any check or record.
		/// </summary>
		public virtual void nU(string text)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.lAx(text);
			}
		}
		public virtual void hj(int code)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.lAe(code);
			}
		}
		public virtual void cV(string text, int code, string detail)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.Ys(text, code, detail);
			}
		}
		/// <summary>
		/// count and percent go to ec unchanged, with no range check in this method.
		/// </summary>
		public virtual void lb(int kind, long count, int percent, byte[] data)
		{
			bool flag = this.listener != null;
			if (flag)
			{
				this.listener.ec(kind, count, percent, data);
			}
		}
		/// <summary>
		/// LayoutKind.Auto lets the runtime choose the order of the three vj fields, so no code may
		/// rely on their memory layout, for example in interop.
		/// </summary>
		[StructLayout(LayoutKind.Auto)]
		internal struct h
		{
			internal vj F;
			internal vj g;
			internal vj H;
		}
		/// <summary>
		/// Sealed, with an internal parameterless constructor that sets nothing, so all four fields
		/// start at their default values until something assigns them.
		/// </summary>
		internal sealed class d
		{
			internal ObjectVector j;
			internal FpS t;
			internal Fpv M;
			internal Fku x;
			internal d()
			{
			}
		}
	}
}
