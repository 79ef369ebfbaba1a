/*
 * Wraps one RpH object, held in state.o together with an optional listener in state.W, and exposes
 * its settings and actions through short pass-through members. The constructor builds the RpH with
 * this Fan as both of its arguments and then applies a fixed set of starting values. Dispose
 * releases the RpH and clears the field, so the other instance members have to be called between
 * construction and Dispose. Integer settings that stand for named choices come in groups: a getter
 * that maps the code to a name, and a setter that maps a name back to the code and calls the
 * numeric setter. The objects returned by mT(), bW() and mj() are reached through three parallel
 * groups of members with the same shape. The virtual methods at the end hand their arguments on to
 * the listener when one is set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;
namespace kwo170n
{
	/// <summary>
	/// Thin wrapper around one RpH instance. Setters and operations turn an CodedException into an FpB that
	/// wraps the original, so callers only see FpB from these members. Plain getters have no try
	/// block, so whatever they throw reaches the caller unchanged.
	/// </summary>
	internal class Fan : RQE, Ewa, IDisposable
	{
		/// <summary>
		/// This group holds 0, 1, 2 and 6, the codes K() turns into SIMPLE, DIGEST_MD5, NEGOTIATE
		/// and KERBEROS. The jump from 2 to 6 is kept by a(string), which stores 6 for KERBEROS.
		/// </summary>
		public const int juk = 0;
		public const int p = 1;
		public const int jul = 2;
		public const int jum = 6;
		/// <summary>
		/// These four run from 0 to 3, the range that Fw, RN and YK each accept. Any stored code
		/// outside it makes those getters throw.
		/// </summary>
		public const int t = 0;
		public const int F = 1;
		public const int jun = 2;
		public const int juo = 3;
		/// <summary>
		/// These three run from 0 to 2, the same codes Ra turns into BASE_OBJECT, SINGLE_LEVEL and
		/// WHOLE_SUBTREE.
		/// </summary>
		public const int jup = 0;
		public const int juq = 1;
		public const int M = 2;
		/// <summary>
		/// Another 0 to 3 group, with the same values as the four-code name pairs in this class.
		/// </summary>
		public const int jur = 0;
		public const int x = 1;
		public const int jus = 2;
		public const int jut = 3;

		/// <summary>
		/// Holds the wrapped RpH in o and the listener in W. o is null after Dispose, and every
		/// pass-through member reads it without a null check.
		/// </summary>
		private FnH.F state;

		/// <summary>
		/// Chains to the listener constructor with the default FYZ value. The forwarding methods at
		/// the end therefore find no listener and do nothing until i sets one.
		/// </summary>
		public Fan() : this(default(FYZ))
		{
		}

		public Fan(FYZ listener)
		{
			state = new FnH.F();
			// If the RpH constructor throws CodedException, o stays null here and the catch below rethrows
			// the failure as FpB.
			state.o = null;
			// The listener is stored before RpH is built, because the RpH receives this Fan. Any
			// callback it makes from then on reads state.W.
			state.W = listener;
			try
			{
				// Fan implements both RQE and Ewa, and this same object is handed to RpH for both
				// arguments.
				state.o = new RpH(this, this);
				// The calls below set starting values through the same RpH setters the public
				// members use. db(0) is what K(0) stores, the code K() names SIMPLE. Sb(0) matches
				// Qi(0), the code RN names NEVER. Sp(2) matches Qu(2), named WHOLE_SUBTREE by Ra.
				// YX(3) matches tQ(3), named NONE by YK.
				state.o.db(0);
				// The empty string here, and those given to DR and DD below, are the starting text
				// values that r, Qy and QN later replace.
				state.o.SN("");
				state.o.DA(0);
				state.o.Sb(0);
				// Sm(true) is what QQ(true) would store. It is the only boolean among the starting
				// values.
				state.o.Sm(true);
				state.o.Sp(2);
				// SI(0) and Sz(0) below match QF(0) and QL(0). DS, which QW writes, is not among
				// the starting values.
				state.o.SI(0);
				state.o.Sz(0);
				state.o.DR("");
				state.o.DD("");
				state.o.YX(3);
				// de(60) is what tL(60) would store and is the last starting value. A
				// CodedException in any earlier call skips it, and the constructor fails with FpB.
				state.o.de(60);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				// Only CodedException is caught here. Any other exception type leaves the
				// constructor unchanged.
				throw new FpB(ex2);
			}
		}

		public void Dispose()
		{
			// The null check lets Dispose be called more than once. A second call finds o already
			// cleared and does nothing.
			if (state.o != null)
			{
				state.o.Dispose();
				// Because o is cleared after disposal, a later pass-through call fails with
				// NullReferenceException on the null field rather than reaching the disposed RpH.
				state.o = default(RpH);
			}
		}

		/// <summary>
		/// Replaces the listener at any time. Passing the default value turns off forwarding, since
		/// each forwarding method checks state.W before calling it.
		/// </summary>
		public void i(FYZ listener)
		{
			state.W = listener;
		}

		public bool w()
		{
			bool result = state.o.mr();
			return result;
		}

		public void Q(bool flag)
		{
			try
			{
				// Passes flag straight to u on the RpH, with no check of its own.
				state.o.u(flag);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void u(int value)
		{
			// Passes the list returned by C() and value to RHn.j, along with fixed arguments taken
			// as they stand. There is no try block, so a CodedException from here reaches the
			// caller unwrapped, unlike in the other setters.
			RHn.j(state.o.C(), value, 127, 'v');
		}

		public void Q()
		{
			// Works on the same C() list through RXH.a. Like u(int) it has no try block, so its
			// exceptions pass through unchanged.
			RXH.a(state.o.C(), 531, 623);
		}

		public void C()
		{
			// Appends a new RpT built with no arguments to the C() list. The three overloads that
			// follow differ only in how many of attribute, value and op they give the RpT
			// constructor.
			ListAddProxy.R(state.o.C(), new RpT(), 176, 211);
		}

		public void L(string attribute)
		{
			// Adds an RpT built from the attribute alone. It is unwrapped, so a failure in RpT or
			// ListAddProxy.R is not turned into FpB.
			ListAddProxy.R(state.o.C(), new RpT(attribute), 985, 954);
		}

		public void w(string attribute, string value)
		{
			// Adds an RpT carrying both attribute and value. Null strings are handed on as they
			// are.
			ListAddProxy.R(state.o.C(), new RpT(attribute, value), 896, 995);
		}

		public void P(string attribute, string value, int op)
		{
			// Adds an RpT with attribute, value and op. op is an int code passed through without a
			// check here.
			ListAddProxy.R(state.o.C(), new RpT(attribute, value, op), 531, 624);
		}

		public int N()
		{
			// Returns the count aR.O reports for the C() list. The index-based members below fetch
			// items from that same list through MM.E.
			int result = aR.O(state.o.C(), 'ϻ', 'Ξ');
			return result;
		}

		public string y(int index)
		{
			// Fetches item index from the C() list with MM.E, casts it to RpT and returns its J()
			// value as a string. An item that is not an RpT fails the cast with
			// InvalidCastException, which the class does not wrap.
			object result = ((RpT)MM.E(state.o.C(), index, 810, 804)).J();
			return (string)result;
		}

		/// <summary>
		/// Changes the attribute of an existing item in place. The item is found by index exactly
		/// as in y(int), and the lookup sits inside the try.
		/// </summary>
		public void Q(int index, string attribute)
		{
			try
			{
				((RpT)MM.E(state.o.C(), index, 133, 139)).H(attribute);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int N(int index)
		{
			// Reads the item's Q() code, the int that C(int, int) writes through K.
			int result = ((RpT)MM.E(state.o.C(), index, 882, 892)).Q();
			return result;
		}

		/// <summary>
		/// Writes op into the item found by index. It is the writing half of the pair with N(int).
		/// </summary>
		public void C(int index, int op)
		{
			try
			{
				((RpT)MM.E(state.o.C(), index, 588, 578)).K(op);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public byte[] B(int index)
		{
			// Returns the item's v() array as it is, with no copy on the way out. The byte setters
			// below copy on the way in.
			object result = ((RpT)MM.E(state.o.C(), index, 345, 343)).v();
			return (byte[])result;
		}

		public string J(int index)
		{
			string result;
			try
			{
				// Converts the item's v() bytes to a string with Rij.B, passing state.o.bl() as
				// the second argument. The item lookup, the byte read and the conversion all sit
				// inside the try.
				result = (string)(object)Rij.B(((RpT)MM.E(state.o.C(), index, 890, 884)).v(), state.o.bl());
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
			return result;
		}

		/// <summary>
		/// A non-null array is copied into a new array of the same length before g stores it. Later
		/// changes to the caller's array therefore do not reach the item, and null is passed on as
		/// null. value.Length - 1 + 1 is just the length: a 4-byte input gives new byte[4] and an
		/// empty one gives new byte[0], so the checked block cannot overflow for any length.
		/// </summary>
		public void N(int index, byte[] value)
		{
			try
			{
				((RpT)MM.E(state.o.C(), index, 702, 688)).g(value != null ? (byte[])Utils.CopyArray((Array)value, (Array)new byte[checked(value.Length - 1 + 1)]) : null);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		/// <summary>
		/// Stores the bytes that TextByteUtil.S produces from value, start and endpos. No further
		/// copy is made here, so whatever S returns is stored as is.
		/// </summary>
		public void f(int index, byte[] value, int start, int endpos)
		{
			try
			{
				((RpT)MM.E(state.o.C(), index, 904, 902)).g(TextByteUtil.S(value, start, endpos));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		/// <summary>
		/// Stores the bytes that TextByteUtil.HP produces from the string. All three g setters thus
		/// end in the same item field from different input forms.
		/// </summary>
		public void u(int index, string value)
		{
			try
			{
				((RpT)MM.E(state.o.C(), index, 935, 937)).g(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int u()
		{
			// Reads the login method code through the RdH view of the RpH. K() calls this and maps
			// the result to a name.
			int result = ((RdH)state.o).r();
			return result;
		}

		/// <summary>
		/// Turns the numeric login method into its name. Any code other than 0, 1, 2 or 6 raises
		/// CodedException, which reaches the caller as FpB.
		/// </summary>
		public string K()
		{
			string result2;
			try
			{
				// For a stored 3, 4 or 5 no branch matches. The CodedException then quotes that
				// number, and the catch turns it into FpB.
				int value = this.u();
				int num = value;
				string result;
				if (num == 0)
				{
					result = "SIMPLE";
				}
				else if (num == 1)
				{
					result = "DIGEST_MD5";
				}
				else if (num == 2)
				{
					result = "NEGOTIATE";
				}
				else
				{
					if (num != 6)
					{
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'ͥ', 821));
					}
					result = "KERBEROS";
				}
				result2 = result;
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
			return result2;
		}

		/// <summary>
		/// Hands the code to db with no check here. a(string) can only produce 0, 1, 2 or 6, but
		/// K(int) passes any int on.
		/// </summary>
		public void K(int value)
		{
			try
			{
				state.o.db(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		/// <summary>
		/// Name-to-code setter. Null is rejected first. The input then goes through ResultColumn.F and is
		/// compared exactly (TextCompare: false means binary, case-sensitive). The error message
		/// quotes the caller's original text, not the changed one.
		/// </summary>
		public void a(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				string value2 = ResultColumn.F<string>(value, 149, '¨');
				// Each test is exact, so text such as "simple" or " SIMPLE" fails unless
				// ResultColumn.F turns it into one of the four names.
				if (Operators.CompareString(value2, "SIMPLE", TextCompare: false) != 0)
				{
					if (Operators.CompareString(value2, "DIGEST_MD5", TextCompare: false) != 0)
					{
						if (Operators.CompareString(value2, "NEGOTIATE", TextCompare: false) != 0)
						{
							if (Operators.CompareString(value2, "KERBEROS", TextCompare: false) != 0)
							{
								throw new CodedException("The Enum string value '" + value + "' is invalid.");
							}
							// KERBEROS stores 6, skipping 3 to 5, which is the code K() maps back
							// to KERBEROS.
							K(6);
						}
						else
						{
							K(2);
						}
					}
					else
					{
						K(1);
					}
				}
				else
				{
					K(0);
				}
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public bool a()
		{
			// mI and Ft, and uB and SL below, are bool read and write pairs on the RpH. Only the
			// writing half of each pair is wrapped.
			bool result = state.o.mI();
			return result;
		}

		public void H(bool value)
		{
			try
			{
				state.o.Ft(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public bool D()
		{
			bool result = state.o.uB();
			return result;
		}

		public void S(bool value)
		{
			try
			{
				state.o.SL(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string E()
		{
			// uu returns an object that is cast to string. A null result passes through the cast
			// as null; any other non-string object fails with InvalidCastException.
			object result = state.o.uu();
			return (string)result;
		}

		public void r(string value)
		{
			try
			{
				// SN is the setter the constructor calls with an empty string.
				state.o.SN(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void g()
		{
			try
			{
				// Passes default(RLg) to Fe. T() below passes a newly built RLg instead, and these
				// two are the only calls to Fe in this class.
				state.o.Fe(default(RLg));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void T()
		{
			try
			{
				state.o.Fe(new RLg());
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public bool O()
		{
			// Reads through the sub-object returned by mN(). The members down to pB call mN()
			// again on each access rather than keeping the result.
			bool result = state.o.mN().S();
			return result;
		}

		public void pi(bool value)
		{
			try
			{
				state.o.mN().w(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int Z()
		{
			// Code behind Fw. pQ writes it through the mN() object.
			int result = state.o.mN().m();
			return result;
		}

		/// <summary>
		/// Turns the proxy type into its name. Codes outside 0 to 3 raise CodedException, which reaches the
		/// caller as FpB.
		/// </summary>
		public string Fw()
		{
			string result2;
			try
			{
				// For a stored 4 or higher, or any negative code, the final test fails.
				// CodedException quotes the number and is rethrown as FpB.
				int value = Z();
				int num = value;
				string result;
				if (num == 0)
				{
					result = "NONE";
				}
				else if (num == 1)
				{
					result = "TUNNEL";
				}
				else if (num == 2)
				{
					result = "SOCKS4";
				}
				else
				{
					if (num != 3)
					{
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '*', 122));
					}
					result = "SOCKS5";
				}
				result2 = result;
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
			return result2;
		}

		public void pQ(int value)
		{
			try
			{
				// Stores the code with no check here. pu maps NONE, TUNNEL, SOCKS4 and SOCKS5 to 0
				// through 3 before calling it.
				state.o.mN().v(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		/// <summary>
		/// Same null check, ResultColumn.F transform and exact match as a(string), using the proxy names.
		/// </summary>
		public void pu(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				string value2 = ResultColumn.F<string>(value, 522, 'ȷ');
				if (Operators.CompareString(value2, "NONE", TextCompare: false) != 0)
				{
					if (Operators.CompareString(value2, "TUNNEL", TextCompare: false) != 0)
					{
						if (Operators.CompareString(value2, "SOCKS4", TextCompare: false) != 0)
						{
							if (Operators.CompareString(value2, "SOCKS5", TextCompare: false) != 0)
							{
								throw new CodedException("The Enum string value '" + value + "' is invalid.");
							}
							// SOCKS5 stores 3, the last of the contiguous codes 0 to 3 that Fw
							// maps back.
							pQ(3);
						}
						else
						{
							pQ(2);
						}
					}
					else
					{
						pQ(1);
					}
				}
				else
				{
					pQ(0);
				}
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string FQ()
		{
			// FQ and pL read and write one string of the mN() object, FC and py another, FN and pN
			// an integer, and Fu and pB a further string. In each pair only the setter is wrapped.
			object result = state.o.mN().D();
			return (string)result;
		}

		public void pL(string value)
		{
			try
			{
				state.o.mN().u(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string FC()
		{
			object result = state.o.mN().B();
			return (string)result;
		}

		public void py(string value)
		{
			try
			{
				state.o.mN().X(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int FN()
		{
			int result = state.o.mN().y();
			return result;
		}

		public void pN(int value)
		{
			try
			{
				state.o.mN().S(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string Fu()
		{
			object result = state.o.mN().C();
			return (string)result;
		}

		public void pB(string value)
		{
			try
			{
				state.o.mN().g(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public bool FK()
		{
			// H, Q and L below act on the RpH itself rather than a sub-object. Fa reads the int
			// that pJ writes through L.
			bool result = state.o.H();
			return result;
		}

		public int Fa()
		{
			int result = state.o.Q();
			return result;
		}

		public void pJ(int value)
		{
			try
			{
				state.o.L(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string FD()
		{
			// bo and dn form a string pair. FE and pa use uE and Su, and FT and pS use uP and SF.
			object result = state.o.bo();
			return (string)result;
		}

		public void pK(string value)
		{
			try
			{
				state.o.dn(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int FE()
		{
			int result = state.o.uE();
			return result;
		}

		public void pa(int value)
		{
			try
			{
				state.o.Su(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int Fg()
		{
			// ur pairs with DA, which pH writes and the constructor sets to 0.
			int result = state.o.ur();
			return result;
		}

		public void pH(int value)
		{
			try
			{
				state.o.DA(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string FT()
		{
			object result = state.o.uP();
			return (string)result;
		}

		public void pS(string value)
		{
			try
			{
				state.o.SF(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int FO()
		{
			// Counts the K() list with aR.O, as N() does for the C() list. pr(int) reads items
			// from it by index.
			int result = aR.O(state.o.K(), '˟', 'ʺ');
			return result;
		}

		public string pr(int index)
		{
			// Items in the K() list are cast to Rpj, not RpT, and their v() value is returned as a
			// string. Fan offers no member that adds to this list.
			object result = ((Rpj)MM.E(state.o.K(), index, 1017, 1015)).v();
			return (string)result;
		}

		public int FZ()
		{
			int result = state.o.ug();
			return result;
		}

		public string Rw()
		{
			object result = state.o.ui();
			return (string)result;
		}

		public string RQ()
		{
			object result = state.o.un();
			return (string)result;
		}

		public int RC()
		{
			// Code behind RN. Qi writes it through Sb, which the constructor sets to 0.
			int result = state.o.um();
			return result;
		}

		/// <summary>
		/// Turns the code into its name for four values, 0 to 3. Any other value raises CodedException, which
		/// reaches the caller as FpB.
		/// </summary>
		public string RN()
		{
			string result2;
			try
			{
				// A stored 3 gives ALWAYS. Anything from 4 upward, or below 0, raises
				// CodedException, wrapped as FpB.
				int value = RC();
				int num = value;
				string result;
				if (num == 0)
				{
					result = "NEVER";
				}
				else if (num == 1)
				{
					result = "IN_SEARCHING";
				}
				else if (num == 2)
				{
					result = "FINDING_BASE_OBJECT";
				}
				else
				{
					if (num != 3)
					{
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'ˢ', 690));
					}
					result = "ALWAYS";
				}
				result2 = result;
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
			return result2;
		}

		public void Qi(int value)
		{
			try
			{
				// Stores the code with no check here. Qp is the name-based way in and produces
				// only 0 to 3.
				state.o.Sb(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		/// <summary>
		/// Rejects null, transforms the text with ResultColumn.F and matches it exactly against
		/// NEVER, IN_SEARCHING, FINDING_BASE_OBJECT and ALWAYS, storing 0 to 3 through Qi. For
		/// example, ALWAYS fails the first three tests and calls Qi(3). The error message quotes
		/// the caller's original text.
		/// </summary>
		public void Qp(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				string value2 = ResultColumn.F<string>(value, 180, '\u0089');
				if (Operators.CompareString(value2, "NEVER", TextCompare: false) != 0)
				{
					if (Operators.CompareString(value2, "IN_SEARCHING", TextCompare: false) != 0)
					{
						if (Operators.CompareString(value2, "FINDING_BASE_OBJECT", TextCompare: false) != 0)
						{
							if (Operators.CompareString(value2, "ALWAYS", TextCompare: false) != 0)
							{
								throw new CodedException("The Enum string value '" + value + "' is invalid.");
							}
							Qi(3);
						}
						else
						{
							Qi(2);
						}
					}
					else
					{
						Qi(1);
					}
				}
				else
				{
					Qi(0);
				}
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public bool Ru()
		{
			// uF and Sm form a bool pair. The constructor starts Sm at true.
			bool result = state.o.uF();
			return result;
		}

		public void QQ(bool value)
		{
			try
			{
				state.o.Sm(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int RK()
		{
			// Code behind Ra. Qu writes it through Sp, which the constructor sets to 2.
			int result = state.o.us();
			return result;
		}

		/// <summary>
		/// Maps 0, 1 and 2 to BASE_OBJECT, SINGLE_LEVEL and WHOLE_SUBTREE. Any other code, such as
		/// 3, raises CodedException, which reaches the caller as FpB. This is the only name getter
		/// here with three codes rather than four or more.
		/// </summary>
		public string Ra()
		{
			string result2;
			try
			{
				int value = RK();
				int num = value;
				string result;
				if (num == 0)
				{
					result = "BASE_OBJECT";
				}
				else if (num == 1)
				{
					result = "SINGLE_LEVEL";
				}
				else
				{
					if (num != 2)
					{
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'Ŕ', 260));
					}
					result = "WHOLE_SUBTREE";
				}
				result2 = result;
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
			return result2;
		}

		public void Qu(int value)
		{
			try
			{
				// Stores any int with no check here. Qt limits names to the three codes 0, 1 and
				// 2.
				state.o.Sp(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		/// <summary>
		/// Exact, case-sensitive match against the three scope names after ResultColumn.F.
		/// </summary>
		public void Qt(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				string value2 = ResultColumn.F<string>(value, 292, 'ę');
				if (Operators.CompareString(value2, "BASE_OBJECT", TextCompare: false) != 0)
				{
					if (Operators.CompareString(value2, "SINGLE_LEVEL", TextCompare: false) != 0)
					{
						if (Operators.CompareString(value2, "WHOLE_SUBTREE", TextCompare: false) != 0)
						{
							throw new CodedException("The Enum string value '" + value + "' is invalid.");
						}
						// WHOLE_SUBTREE stores 2, the same value the constructor passes to Sp.
						Qu(2);
					}
					else
					{
						Qu(1);
					}
				}
				else
				{
					Qu(0);
				}
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int RD()
		{
			// uT and SI form an int pair, as do uQ and Sz. The constructor starts both setters at
			// 0.
			int result = state.o.uT();
			return result;
		}

		public void QF(int value)
		{
			try
			{
				state.o.SI(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int RE()
		{
			int result = state.o.uQ();
			return result;
		}

		public void QL(int value)
		{
			try
			{
				state.o.Sz(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string Rg()
		{
			// uH and DR form a string pair, as do uX and DD. The constructor starts both at an
			// empty string.
			object result = state.o.uH();
			return (string)result;
		}

		public void Qy(string value)
		{
			try
			{
				state.o.DR(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int RT()
		{
			int result = state.o.uV();
			return result;
		}

		public void QW(int value)
		{
			try
			{
				// DS is the one setter in this run that the constructor leaves without a starting
				// value.
				state.o.DS(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string RO()
		{
			object result = state.o.uX();
			return (string)result;
		}

		public void QN(string value)
		{
			try
			{
				state.o.DD(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void RZ()
		{
			try
			{
				// Passes default(RSS) to YN. The overloads after it build an RSS from different
				// argument sets and hand it to YN in the same way.
				state.o.YN(default(RSS));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void Qw()
		{
			try
			{
				// Passes an RSS made with no arguments.
				state.o.YN(new RSS());
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void QM(bool value)
		{
			try
			{
				// The bool and string forms below give their arguments to the matching RSS
				// constructor unchanged.
				state.o.YN(new RSS(value));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void QB(string value)
		{
			try
			{
				state.o.YN(new RSS(value));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void K(string value, bool flag)
		{
			try
			{
				state.o.YN(new RSS(value, flag));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void Qx(byte[] value)
		{
			try
			{
				// Byte-array forms copy the array before building the RSS, with the same length
				// arithmetic as N(int, byte[]). The RSS receives the copy rather than the caller's
				// array, and null stays null.
				state.o.YN(new RSS(value != null ? (byte[])Utils.CopyArray((Array)value, (Array)new byte[checked(value.Length - 1 + 1)]) : null));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void a(byte[] value, bool flag)
		{
			try
			{
				state.o.YN(new RSS(value != null ? (byte[])Utils.CopyArray((Array)value, (Array)new byte[checked(value.Length - 1 + 1)]) : null, flag));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void K(int scope, string Dn, string cookie, string atRoot)
		{
			try
			{
				// The four-argument forms carry scope, Dn, cookie and a fourth string. scope is
				// passed on as an int with no check here.
				state.o.YN(new RSS(scope, Dn, cookie, atRoot));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void S(int scope, string Dn, string cookie, string atRoot, bool flag)
		{
			try
			{
				// Same as the four-string form plus the trailing flag.
				state.o.YN(new RSS(scope, Dn, cookie, atRoot, flag));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void E(int scope, string Dn, string cookie, byte[] bytes)
		{
			try
			{
				// Same fields with the fourth value given as bytes, which are copied first.
				state.o.YN(new RSS(scope, Dn, cookie, bytes != null ? (byte[])Utils.CopyArray((Array)bytes, (Array)new byte[checked(bytes.Length - 1 + 1)]) : null));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void D(int scope, string Dn, string cookie, byte[] bytes, bool flag)
		{
			try
			{
				state.o.YN(new RSS(scope, Dn, cookie, bytes != null ? (byte[])Utils.CopyArray((Array)bytes, (Array)new byte[checked(bytes.Length - 1 + 1)]) : null, flag));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void w(int scope, byte[] bytes, string cookie, string atRoot)
		{
			try
			{
				// Here the second argument is bytes instead of Dn, and only bytes is copied.
				// cookie and atRoot pass as they are.
				state.o.YN(new RSS(scope, bytes != null ? (byte[])Utils.CopyArray((Array)bytes, (Array)new byte[checked(bytes.Length - 1 + 1)]) : null, cookie, atRoot));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void v(int scope, byte[] bytes, string cookie, string atRoot, bool flag)
		{
			try
			{
				state.o.YN(new RSS(scope, bytes != null ? (byte[])Utils.CopyArray((Array)bytes, (Array)new byte[checked(bytes.Length - 1 + 1)]) : null, cookie, atRoot, flag));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void v(int scope, byte[] bytes, string cookie, byte[] val)
		{
			try
			{
				// Both byte arrays are copied separately, each into a new array of its own length.
				// Either may be null independently.
				state.o.YN(new RSS(scope, bytes != null ? (byte[])Utils.CopyArray((Array)bytes, (Array)new byte[checked(bytes.Length - 1 + 1)]) : null, cookie, val != null ? (byte[])Utils.CopyArray((Array)val, (Array)new byte[checked(val.Length - 1 + 1)]) : null));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void T(int scope, byte[] bytes, string cookie, byte[] val, bool flag)
		{
			try
			{
				// Same as v(int, byte[], string, byte[]) plus the trailing flag.
				state.o.YN(new RSS(scope, bytes != null ? (byte[])Utils.CopyArray((Array)bytes, (Array)new byte[checked(bytes.Length - 1 + 1)]) : null, cookie, val != null ? (byte[])Utils.CopyArray((Array)val, (Array)new byte[checked(val.Length - 1 + 1)]) : null, flag));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string QF()
		{
			// From here the members work on the object returned by mT(). The bW() and mj() groups
			// further down call the same member names on their own objects, in the same order.
			object result = state.o.mT().DH();
			return (string)result;
		}

		public byte[] QR()
		{
			// Returns S() as the array it is, without copying.
			object result = state.o.mT().S();
			return (byte[])result;
		}

		public void QJ(byte[] value)
		{
			try
			{
				// The three setters that call a take bytes in three forms: a copied array, a slice
				// through TextByteUtil.S, or text through TextByteUtil.HP.
				state.o.mT().a(value != null ? (byte[])Utils.CopyArray((Array)value, (Array)new byte[checked(value.Length - 1 + 1)]) : null);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void u(byte[] value, int start, int endpos)
		{
			try
			{
				// S builds the stored bytes from value, start and endpos. No copy is added on top
				// of what S returns.
				state.o.mT().a(TextByteUtil.S(value, start, endpos));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void QK(string value)
		{
			try
			{
				// HP turns the string into the bytes handed to a.
				state.o.mT().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string QQ()
		{
			// A run of string views of the mT() object. In Fan, only a, r, L, O, g, H, J, Z and HK
			// write to that object.
			object result = state.o.mT().DR();
			return (string)result;
		}

		public string QC()
		{
			object result = state.o.mT().Dw();
			return (string)result;
		}

		public void Qe(string value)
		{
			try
			{
				state.o.mT().r(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string Qj()
		{
			object result = state.o.mT().Ac();
			return (string)result;
		}

		public string Qh()
		{
			object result = state.o.mT().DP();
			return (string)result;
		}

		public string QY()
		{
			object result = state.o.mT().DI();
			return (string)result;
		}

		public bool QN()
		{
			bool result = state.o.mT().Do();
			return result;
		}

		public string QM()
		{
			object result = state.o.mT().Dn();
			return (string)result;
		}

		public string Qu()
		{
			object result = state.o.mT().Dl();
			return (string)result;
		}

		public string QK()
		{
			object result = state.o.mT().Dz();
			return (string)result;
		}

		public void Qa(string value)
		{
			try
			{
				state.o.mT().L(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int Qa()
		{
			int result = state.o.mT().AF();
			return result;
		}

		public string Qx()
		{
			object result = state.o.mT().AD();
			return (string)result;
		}

		public string QV()
		{
			object result = state.o.mT().AA();
			return (string)result;
		}

		public byte[] Qs()
		{
			// Returns J() as the array it is, without copying.
			object result = state.o.mT().J();
			return (byte[])result;
		}

		public void Qc(byte[] value)
		{
			try
			{
				// O takes the same three input forms as a: a copied array, an S slice or HP text.
				state.o.mT().O(value != null ? (byte[])Utils.CopyArray((Array)value, (Array)new byte[checked(value.Length - 1 + 1)]) : null);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void L(byte[] value, int start, int endpos)
		{
			try
			{
				state.o.mT().O(TextByteUtil.S(value, start, endpos));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void Qo(string value)
		{
			try
			{
				state.o.mT().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string QD()
		{
			object result = state.o.mT().P();
			return (string)result;
		}

		public void QH(string value)
		{
			try
			{
				state.o.mT().g(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int QI()
		{
			// Code behind QE. QV writes it through H.
			int result = state.o.mT().Q();
			return result;
		}

		public string QE()
		{
			string result2;
			try
			{
				// Maps codes 0 to 17 to the 18 store names through a switch. For example, 13 gives
				// SSHPUBLIC_KEY_FILE, while 18 or -1 falls to default, raises CodedException and
				// is rethrown as FpB.
				int value = QI();
				int num = value;
				string result;
				switch (num)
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
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '˲', 674));
				}
				result2 = result;
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
			return result2;
		}

		public void QV(int value)
		{
			try
			{
				// Stores any int with no check here. QG produces only 0 to 17.
				state.o.mT().H(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void QG(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Null is rejected before this transform. The changed text is what the cached
				// table looks up, so for PPKFILE the code calls QV(14).
				string value2 = ResultColumn.F<string>(value, 774, '̻');
				// The name-to-code table is built the first time it is needed and kept in StringSwitchTables.hx
				// for later calls. Two threads arriving first at the same moment may each build
				// one; the tables are identical and the last assignment is kept.
				if (StringSwitchTables.hx == null)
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
					StringSwitchTables.hx = dictionary;
				}
				// Only the 18 names in the table succeed. Anything else, including a name that
				// differs only in case, raises CodedException, which is rethrown as FpB.
				if (StringSwitchTables.hx.TryGetValue(value2, out int value3))
				{
					// Each case calls QV with the same number it matched, so the switch has the
					// effect of QV(value3) for the 18 table values.
					switch (value3)
					{
						case 0:
							QV(0);
							break;
						case 1:
							QV(1);
							break;
						case 2:
							QV(2);
							break;
						case 3:
							QV(3);
							break;
						case 4:
							QV(4);
							break;
						case 5:
							QV(5);
							break;
						case 6:
							QV(6);
							break;
						case 7:
							QV(7);
							break;
						case 8:
							QV(8);
							break;
						case 9:
							QV(9);
							break;
						case 10:
							QV(10);
							break;
						case 11:
							QV(11);
							break;
						case 12:
							QV(12);
							break;
						case 13:
							QV(13);
							break;
						case 14:
							QV(14);
							break;
						case 15:
							QV(15);
							break;
						case 16:
							QV(16);
							break;
						case 17:
							QV(17);
							break;
					}
				}
				else
				{
					// This message is built by RvB.J rather than plain concatenation. It still
					// quotes value, the text as given before ResultColumn.F.
					throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'Ϝ', 1002));
				}
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string Qb()
		{
			// DG and J form a string pair of the mT() object. Z is written by Qd, and HK by Qr.
			object result = state.o.mT().DG();
			return (string)result;
		}

		public void QS(string value)
		{
			try
			{
				state.o.mT().J(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string Qg()
		{
			object result = state.o.mT().Du();
			return (string)result;
		}

		public string Qp()
		{
			object result = state.o.mT().Au();
			return (string)result;
		}

		public string Ql()
		{
			object result = state.o.mT().AX();
			return (string)result;
		}

		public string QT()
		{
			object result = state.o.mT().Ae();
			return (string)result;
		}

		public string QO()
		{
			object result = state.o.mT().AK();
			return (string)result;
		}

		public void Qd(string value)
		{
			try
			{
				state.o.mT().Z(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int QZ()
		{
			int result = state.o.mT().Aw();
			return result;
		}

		public void Qr(int value)
		{
			try
			{
				state.o.mT().HK(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string Cw()
		{
			object result = state.o.mT().Ay();
			return (string)result;
		}

		public void CF()
		{
			try
			{
				// CF through the five-argument L below mirror the YN group one for one. They build
				// the same RSS forms and pass them to dW instead.
				state.o.dW(default(RSS));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void CR()
		{
			try
			{
				// Passes an RSS made with no arguments to dW.
				state.o.dW(new RSS());
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void Qz(bool value)
		{
			try
			{
				state.o.dW(new RSS(value));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void ui(string value)
		{
			try
			{
				state.o.dW(new RSS(value));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void D(string value, bool flag)
		{
			try
			{
				state.o.dW(new RSS(value, flag));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void up(byte[] value)
		{
			try
			{
				// Copies the array as Qx does before building the RSS.
				state.o.dW(new RSS(value != null ? (byte[])Utils.CopyArray((Array)value, (Array)new byte[checked(value.Length - 1 + 1)]) : null));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void E(byte[] value, bool flag)
		{
			try
			{
				state.o.dW(new RSS(value != null ? (byte[])Utils.CopyArray((Array)value, (Array)new byte[checked(value.Length - 1 + 1)]) : null, flag));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void u(int scope, string Dn, string cookie, string atRoot)
		{
			try
			{
				// scope, Dn, cookie and atRoot go to the RSS constructor unchanged. Only the
				// byte-array forms below copy anything.
				state.o.dW(new RSS(scope, Dn, cookie, atRoot));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void X(int scope, string Dn, string cookie, string atRoot, bool flag)
		{
			try
			{
				state.o.dW(new RSS(scope, Dn, cookie, atRoot, flag));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void Q(int scope, string Dn, string cookie, byte[] bytes)
		{
			try
			{
				state.o.dW(new RSS(scope, Dn, cookie, bytes != null ? (byte[])Utils.CopyArray((Array)bytes, (Array)new byte[checked(bytes.Length - 1 + 1)]) : null));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void y(int scope, string Dn, string cookie, byte[] bytes, bool flag)
		{
			try
			{
				state.o.dW(new RSS(scope, Dn, cookie, bytes != null ? (byte[])Utils.CopyArray((Array)bytes, (Array)new byte[checked(bytes.Length - 1 + 1)]) : null, flag));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void g(int scope, byte[] bytes, string cookie, string atRoot)
		{
			try
			{
				state.o.dW(new RSS(scope, bytes != null ? (byte[])Utils.CopyArray((Array)bytes, (Array)new byte[checked(bytes.Length - 1 + 1)]) : null, cookie, atRoot));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void N(int scope, byte[] bytes, string cookie, string atRoot, bool flag)
		{
			try
			{
				state.o.dW(new RSS(scope, bytes != null ? (byte[])Utils.CopyArray((Array)bytes, (Array)new byte[checked(bytes.Length - 1 + 1)]) : null, cookie, atRoot, flag));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void m(int scope, byte[] bytes, string cookie, byte[] val)
		{
			try
			{
				// Both arrays are copied, as in the matching YN overload.
				state.o.dW(new RSS(scope, bytes != null ? (byte[])Utils.CopyArray((Array)bytes, (Array)new byte[checked(bytes.Length - 1 + 1)]) : null, cookie, val != null ? (byte[])Utils.CopyArray((Array)val, (Array)new byte[checked(val.Length - 1 + 1)]) : null));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void L(int scope, byte[] bytes, string cookie, byte[] val, bool flag)
		{
			try
			{
				state.o.dW(new RSS(scope, bytes != null ? (byte[])Utils.CopyArray((Array)bytes, (Array)new byte[checked(bytes.Length - 1 + 1)]) : null, cookie, val != null ? (byte[])Utils.CopyArray((Array)val, (Array)new byte[checked(val.Length - 1 + 1)]) : null, flag));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string CQ()
		{
			// The bW() group repeats the mT() members in the same order and calls bW() again on
			// each access.
			object result = state.o.bW().DH();
			return (string)result;
		}

		public byte[] CC()
		{
			object result = state.o.bW().S();
			return (byte[])result;
		}

		public void uQ(byte[] value)
		{
			try
			{
				// The a setter in this group copies a non-null array first, like QJ.
				state.o.bW().a(value != null ? (byte[])Utils.CopyArray((Array)value, (Array)new byte[checked(value.Length - 1 + 1)]) : null);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void i(byte[] value, int start, int endpos)
		{
			try
			{
				// The slice form stores whatever TextByteUtil.S returns.
				state.o.bW().a(TextByteUtil.S(value, start, endpos));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void uu(string value)
		{
			try
			{
				state.o.bW().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string Cj()
		{
			object result = state.o.bW().DR();
			return (string)result;
		}

		public string Ch()
		{
			object result = state.o.bW().Dw();
			return (string)result;
		}

		public void ut(string value)
		{
			try
			{
				state.o.bW().r(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string CY()
		{
			object result = state.o.bW().Ac();
			return (string)result;
		}

		public string CN()
		{
			object result = state.o.bW().DP();
			return (string)result;
		}

		public string CM()
		{
			object result = state.o.bW().DI();
			return (string)result;
		}

		public bool Cu()
		{
			bool result = state.o.bW().Do();
			return result;
		}

		public string CK()
		{
			object result = state.o.bW().Dn();
			return (string)result;
		}

		public string Ca()
		{
			object result = state.o.bW().Dl();
			return (string)result;
		}

		public string Cx()
		{
			object result = state.o.bW().Dz();
			return (string)result;
		}

		public void uF(string value)
		{
			try
			{
				state.o.bW().L(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int CV()
		{
			int result = state.o.bW().AF();
			return result;
		}

		public string Cs()
		{
			object result = state.o.bW().AD();
			return (string)result;
		}

		public string CD()
		{
			object result = state.o.bW().AA();
			return (string)result;
		}

		public byte[] CI()
		{
			object result = state.o.bW().J();
			return (byte[])result;
		}

		public void uL(byte[] value)
		{
			try
			{
				// O in this group takes the same three input forms as a.
				state.o.bW().O(value != null ? (byte[])Utils.CopyArray((Array)value, (Array)new byte[checked(value.Length - 1 + 1)]) : null);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void r(byte[] value, int start, int endpos)
		{
			try
			{
				state.o.bW().O(TextByteUtil.S(value, start, endpos));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void uy(string value)
		{
			try
			{
				state.o.bW().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string CE()
		{
			object result = state.o.bW().P();
			return (string)result;
		}

		public void uW(string value)
		{
			try
			{
				state.o.bW().g(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int Cb()
		{
			// Code behind Cg. uN writes it through H on the bW() object.
			int result = state.o.bW().Q();
			return result;
		}

		public string Cg()
		{
			string result2;
			try
			{
				// Same 0 to 17 mapping as QE, read from the bW() object. 0 gives USER and 17 gives
				// XMLBLOB.
				int value = Cb();
				int num = value;
				string result;
				switch (num)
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
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'ɖ', 518));
				}
				result2 = result;
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
			return result2;
		}

		public void uN(int value)
		{
			try
			{
				// Stores any int with no check here. uM produces only 0 to 17.
				state.o.bW().H(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void uM(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Same flow as QG, but the lookup uses StringSwitchTables.hC and the value is
				// stored through uN. For example, JKSBLOB calls uN(5).
				string value2 = ResultColumn.F<string>(value, 541, 'Ƞ');
				// A separate cached table, StringSwitchTables.hC, is used for this setter. It has the same
				// contents as StringSwitchTables.hx, so a change to one list must be made in all three.
				if (StringSwitchTables.hC == null)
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
					StringSwitchTables.hC = dictionary;
				}
				if (StringSwitchTables.hC.TryGetValue(value2, out int value3))
				{
					// Each case calls uN with its own number, so a match on 9 stores 9.
					switch (value3)
					{
						case 0:
							uN(0);
							break;
						case 1:
							uN(1);
							break;
						case 2:
							uN(2);
							break;
						case 3:
							uN(3);
							break;
						case 4:
							uN(4);
							break;
						case 5:
							uN(5);
							break;
						case 6:
							uN(6);
							break;
						case 7:
							uN(7);
							break;
						case 8:
							uN(8);
							break;
						case 9:
							uN(9);
							break;
						case 10:
							uN(10);
							break;
						case 11:
							uN(11);
							break;
						case 12:
							uN(12);
							break;
						case 13:
							uN(13);
							break;
						case 14:
							uN(14);
							break;
						case 15:
							uN(15);
							break;
						case 16:
							uN(16);
							break;
						case 17:
							uN(17);
							break;
					}
				}
				else
				{
					throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ɤ', 594));
				}
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string Cp()
		{
			object result = state.o.bW().DG();
			return (string)result;
		}

		public void uB(string value)
		{
			try
			{
				state.o.bW().J(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string Cl()
		{
			object result = state.o.bW().Du();
			return (string)result;
		}

		public string CT()
		{
			object result = state.o.bW().Au();
			return (string)result;
		}

		public string CO()
		{
			object result = state.o.bW().AX();
			return (string)result;
		}

		public string CZ()
		{
			object result = state.o.bW().Ae();
			return (string)result;
		}

		public string jw()
		{
			object result = state.o.bW().AK();
			return (string)result;
		}

		public void ux(string value)
		{
			try
			{
				state.o.bW().Z(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int jQ()
		{
			int result = state.o.bW().Aw();
			return result;
		}

		public void uJ(int value)
		{
			try
			{
				state.o.bW().HK(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string jC()
		{
			object result = state.o.bW().Ay();
			return (string)result;
		}

		public bool jN()
		{
			// bZ and YD form a bool pair on the RpH itself, placed between the bW() and mj()
			// groups.
			bool result = state.o.bZ();
			return result;
		}

		public void uK(bool value)
		{
			try
			{
				state.o.YD(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string ju()
		{
			// The mj() group repeats the same member set a third time and calls mj() again on each
			// access.
			object result = state.o.mj().DH();
			return (string)result;
		}

		public byte[] jK()
		{
			object result = state.o.mj().S();
			return (byte[])result;
		}

		public void ue(byte[] value)
		{
			try
			{
				// Copies a non-null array before a stores it, with the same length arithmetic as
				// elsewhere.
				state.o.mj().a(value != null ? (byte[])Utils.CopyArray((Array)value, (Array)new byte[checked(value.Length - 1 + 1)]) : null);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void Q(byte[] value, int start, int endpos)
		{
			try
			{
				state.o.mj().a(TextByteUtil.S(value, start, endpos));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void ua(string value)
		{
			try
			{
				state.o.mj().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string ja()
		{
			object result = state.o.mj().DR();
			return (string)result;
		}

		public string jD()
		{
			object result = state.o.mj().Dw();
			return (string)result;
		}

		public void uc(string value)
		{
			try
			{
				state.o.mj().r(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string jE()
		{
			object result = state.o.mj().Ac();
			return (string)result;
		}

		public string jg()
		{
			object result = state.o.mj().DP();
			return (string)result;
		}

		public string jT()
		{
			object result = state.o.mj().DI();
			return (string)result;
		}

		public bool jO()
		{
			bool result = state.o.mj().Do();
			return result;
		}

		public string jZ()
		{
			object result = state.o.mj().Dn();
			return (string)result;
		}

		public string hw()
		{
			object result = state.o.mj().Dl();
			return (string)result;
		}

		public string hQ()
		{
			object result = state.o.mj().Dz();
			return (string)result;
		}

		public void uo(string value)
		{
			try
			{
				state.o.mj().L(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int hC()
		{
			int result = state.o.mj().AF();
			return result;
		}

		public string hN()
		{
			object result = state.o.mj().AD();
			return (string)result;
		}

		public string hu()
		{
			object result = state.o.mj().AA();
			return (string)result;
		}

		public byte[] hK()
		{
			object result = state.o.mj().J();
			return (byte[])result;
		}

		public void uH(byte[] value)
		{
			try
			{
				// O in this group again takes a copied array, an S slice or HP text.
				state.o.mj().O(value != null ? (byte[])Utils.CopyArray((Array)value, (Array)new byte[checked(value.Length - 1 + 1)]) : null);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void y(byte[] value, int start, int endpos)
		{
			try
			{
				state.o.mj().O(TextByteUtil.S(value, start, endpos));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void uV(string value)
		{
			try
			{
				state.o.mj().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string ha()
		{
			object result = state.o.mj().P();
			return (string)result;
		}

		public void uG(string value)
		{
			try
			{
				state.o.mj().g(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int hD()
		{
			// Code behind hE. uS writes it through H on the mj() object.
			int result = state.o.mj().Q();
			return result;
		}

		public string hE()
		{
			string result2;
			try
			{
				// Third copy of the 0 to 17 mapping, read from mj(). For example, 2 gives PFXFILE.
				int value = hD();
				int num = value;
				string result;
				switch (num)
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
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'Ŝ', 268));
				}
				result2 = result;
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
			return result2;
		}

		public void uS(int value)
		{
			try
			{
				// Stores any int with no check here. ud produces only 0 to 17.
				state.o.mj().H(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void ud(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Null check, then ResultColumn.F, then a lookup in StringSwitchTables.hg and uS
				// with the matched code. For example, XMLFILE calls uS(16).
				string value2 = ResultColumn.F<string>(value, 653, 'ʰ');
				// Third copy of the store-type table, kept in StringSwitchTables.hg for the mj() object.
				if (StringSwitchTables.hg == null)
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
					StringSwitchTables.hg = dictionary;
				}
				if (StringSwitchTables.hg.TryGetValue(value2, out int value3))
				{
					switch (value3)
					{
						case 0:
							uS(0);
							break;
						case 1:
							uS(1);
							break;
						case 2:
							uS(2);
							break;
						case 3:
							uS(3);
							break;
						case 4:
							uS(4);
							break;
						case 5:
							uS(5);
							break;
						case 6:
							uS(6);
							break;
						case 7:
							uS(7);
							break;
						case 8:
							uS(8);
							break;
						case 9:
							uS(9);
							break;
						case 10:
							uS(10);
							break;
						case 11:
							uS(11);
							break;
						case 12:
							uS(12);
							break;
						case 13:
							uS(13);
							break;
						case 14:
							uS(14);
							break;
						case 15:
							uS(15);
							break;
						case 16:
							uS(16);
							break;
						case 17:
							uS(17);
							break;
					}
				}
				else
				{
					throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ƨ', 414));
				}
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string hg()
		{
			object result = state.o.mj().DG();
			return (string)result;
		}

		public void ur(string value)
		{
			try
			{
				state.o.mj().J(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string hT()
		{
			object result = state.o.mj().Du();
			return (string)result;
		}

		public string hO()
		{
			object result = state.o.mj().Au();
			return (string)result;
		}

		public string hZ()
		{
			object result = state.o.mj().AX();
			return (string)result;
		}

		public string Yw()
		{
			object result = state.o.mj().Ae();
			return (string)result;
		}

		public string YQ()
		{
			object result = state.o.mj().AK();
			return (string)result;
		}

		public void uz(string value)
		{
			try
			{
				state.o.mj().Z(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int YC()
		{
			int result = state.o.mj().Aw();
			return result;
		}

		public void ti(int value)
		{
			try
			{
				state.o.mj().HK(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string YN()
		{
			object result = state.o.mj().Ay();
			return (string)result;
		}

		public int Yu()
		{
			// Code behind YK. tQ writes it through YX, which the constructor sets to 3.
			int result = state.o.br();
			return result;
		}

		public string YK()
		{
			string result2;
			try
			{
				// Maps 0 to 3 to AUTOMATIC, IMPLICIT, EXPLICIT and NONE. NONE is 3 here, while Fw
				// uses 0 for NONE, so the same name stands for different codes in different pairs.
				int value = Yu();
				int num = value;
				string result;
				if (num == 0)
				{
					result = "AUTOMATIC";
				}
				else if (num == 1)
				{
					result = "IMPLICIT";
				}
				else if (num == 2)
				{
					result = "EXPLICIT";
				}
				else
				{
					if (num != 3)
					{
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '\u009d', 205));
					}
					result = "NONE";
				}
				result2 = result;
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
			return result2;
		}

		public void tQ(int value)
		{
			try
			{
				// Stores any int with no check here. tu produces only 0 to 3.
				state.o.YX(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void tu(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// The ResultColumn.F output is matched exactly. For example, EXPLICIT fails the
				// first two tests and calls tQ(2), while an unknown name is quoted in its original
				// form.
				string value2 = ResultColumn.F<string>(value, 893, '̀');
				if (Operators.CompareString(value2, "AUTOMATIC", TextCompare: false) != 0)
				{
					if (Operators.CompareString(value2, "IMPLICIT", TextCompare: false) != 0)
					{
						if (Operators.CompareString(value2, "EXPLICIT", TextCompare: false) != 0)
						{
							if (Operators.CompareString(value2, "NONE", TextCompare: false) != 0)
							{
								throw new CodedException("The Enum string value '" + value + "' is invalid.");
							}
							tQ(3);
						}
						else
						{
							tQ(2);
						}
					}
					else
					{
						tQ(1);
					}
				}
				else
				{
					tQ(0);
				}
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public int Ya()
		{
			// Read through the RdS view of the RpH. tL below writes through de, which the
			// constructor sets to 60.
			int result = ((RdS)state.o).H();
			return result;
		}

		public void tL(int value)
		{
			try
			{
				state.o.de(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void ty(int value)
		{
			try
			{
				// ty and the members that follow run RpH operations, each wrapped the same way. Of
				// these, only tN and tB return a value.
				state.o.D(value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void YD()
		{
			try
			{
				state.o.u();
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string tN(string dir)
		{
			string result;
			try
			{
				// The result is cast through object to string; a result that is not a string fails
				// with InvalidCastException, which is outside the CodedException handling.
				result = (string)(object)state.o.S(dir);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
			return result;
		}

		public void YE()
		{
			try
			{
				state.o.B();
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void Yg()
		{
			try
			{
				state.o.E();
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public string tB(string dn)
		{
			object result;
			try
			{
				// Called through the ComponentCore view of state.o.
				result = ((ComponentCore)state.o).m(dn);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
			return (string)result;
		}

		public void YT()
		{
			try
			{
				state.o.P();
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void YO()
		{
			try
			{
				state.o.tP();
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void g(string Dn, byte[] value)
		{
			try
			{
				// Both arguments go to r as given. The array is not copied here, unlike in the
				// byte setters above.
				state.o.r(Dn, value);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void YZ()
		{
			try
			{
				state.o.bx();
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void Nw()
		{
			try
			{
				state.o.g();
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void tJ(string path)
		{
			try
			{
				// tJ, tK and ta each take a path and pass it unchanged to a different RpH
				// operation: v, T and X.
				state.o.v(path);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void tK(string path)
		{
			try
			{
				state.o.T(path);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void NF()
		{
			try
			{
				state.o.bp();
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void ta(string path)
		{
			try
			{
				state.o.X(path);
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public void NR()
		{
			try
			{
				state.o.i();
			}
			catch (CodedException ex)
			{
				CodedException ex2 = ex;
				throw new FpB(ex2);
			}
		}

		public virtual void tx(int statusCode, string statusReason)
		{
			// From here, each virtual method forwards its arguments in the same order to one
			// listener method when state.W is set, and otherwise returns without effect. A
			// subclass can override any of them.
			if (state.W != null)
			{
				state.W.GU(statusCode, statusReason);
			}
		}

		public virtual void It(string protocol, int statusCode, string statusReason)
		{
			if (state.W != null)
			{
				// protocol, statusCode and statusReason go to kc unchanged.
				state.W.kc(protocol, statusCode, statusReason);
			}
		}

		public virtual void te(int statusCode, string statusReason)
		{
			if (state.W != null)
			{
				state.W.GW(statusCode, statusReason);
			}
		}

		public virtual void tc(int statusCode, string statusReason)
		{
			if (state.W != null)
			{
				state.W.Gp(statusCode, statusReason);
			}
		}

		public virtual void W(int action, string errmsg, int Id, string message, string value, byte[] bytes)
		{
			// bytes is forwarded as the same array with no copy, unlike the setters above, which
			// copy inbound arrays.
			if (state.W != null)
			{
				state.W.lI(action, errmsg, Id, message, value, bytes);
			}
		}

		public virtual void IU(int action, string errmsg, string Dn)
		{
			if (state.W != null)
			{
				state.W.kI(action, errmsg, Dn);
			}
		}

		public virtual void lV(int action, string errmsg, int changeType, string mail)
		{
			if (state.W != null)
			{
				state.W.eU(action, errmsg, changeType, mail);
			}
		}

		public virtual void lz(int action, string errmsg, int Id, string administrator)
		{
			if (state.W != null)
			{
				state.W.eW(action, errmsg, Id, administrator);
			}
		}

		public virtual void ld(int action, string errmsg, int Id, string cookie, bool[] vals)
		{
			// The bool array vals is passed on as the same reference, so the listener sees the
			// array the caller holds.
			if (state.W != null)
			{
				state.W.xR(action, errmsg, Id, cookie, vals);
			}
		}

		public virtual void tI(int action, string errmsg)
		{
			if (state.W != null)
			{
				state.W.Gn(action, errmsg);
			}
		}

		public virtual void tR(int action, string errmsg)
		{
			if (state.W != null)
			{
				state.W.Go(action, errmsg);
			}
		}

		public virtual void j(byte[] bytes, string errmsg, string schemaDn, string fileDn, bool[] vals)
		{
			// All five values go to xY in the order received, with both arrays passed by
			// reference.
			if (state.W != null)
			{
				state.W.xY(bytes, errmsg, schemaDn, fileDn, vals);
			}
		}

		public virtual void nU(string errmsg)
		{
			// errmsg alone is forwarded to lAd. As in the others, a missing listener makes the
			// call do nothing.
			if (state.W != null)
			{
				state.W.lAd(errmsg);
			}
		}
	}
}
