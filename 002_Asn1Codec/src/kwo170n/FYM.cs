/*
 * Wraps a single RHj instance and passes almost every setting and operation on to it, either
 * directly or through the sub-objects that mN(), mT(), bW() and the RdL view's mj() return, and
 * through the lists returned by BB(), BF(), mj(), Ba() and mG(), which are read by index. The
 * constructor creates the RHj and applies start values through the same calls that the setters
 * use. Setters and operations catch CodedException and rethrow it as FpB, while plain getters let
 * every exception through. Several int settings have a name reader and a name writer that turn
 * codes into fixed names and back. The virtual methods at the end forward callbacks to an optional
 * IImapEvents listener. Dispose releases the RHj and leaves inner.j null.
 */
#pragma warning disable 1591

namespace kwo170n
{
	/// <summary>
	/// Wraps one RHj instance, held in inner.j, and exposes its settings and operations. Setters
	/// and operations rethrow CodedException as FpB. Getters let errors through unwrapped. The events listener
	/// may be null, and then the callbacks do nothing.
	/// </summary>
	internal class FYM : RaZ, Ewa, System.IDisposable
	{
		/// <summary>
		/// Codes 0, 1, 2, 4, 5, 6 and 7 belong to the seven names that O() returns and T(string)
		/// accepts. No constant and no name uses 3, so if v() reports 3, O() ends in FpB.
		/// </summary>
		public const int juc = 0;
		public const int jud = 1;
		public const int jue = 2;
		public const int juf = 4;
		public const int d = 5;
		public const int jug = 6;
		public const int juh = 7;
		/// <summary>
		/// Four codes, 0 to 3. This is the same range that the four-name switches in vv and An
		/// cover and that O(string) and TO send.
		/// </summary>
		public const int jui = 0;
		public const int A = 1;
		public const int Y = 2;
		public const int q = 3;
		/// <summary>
		/// Listener read afresh by each event method, so a replacement takes effect on the next
		/// callback. It may be null, and then every event method does nothing. It is set by the
		/// constructor and can be changed later through m(IImapEvents).
		/// </summary>
		private IImapEvents events;
		/// <summary>
		/// Holder whose j field carries the RHj that all members forward to. The holder is created
		/// before j is filled, so inner itself is never null even when j is.
		/// </summary>
		private RSH.ahy inner;
		/// <summary>
		/// Chains to the handler constructor with a null listener, so callbacks stay silent until
		/// m(IImapEvents) supplies one.
		/// </summary>
		public FYM()
			: this((IImapEvents)null)
		{
		}
		public FYM(IImapEvents handler)
		{
			// inner must exist before anything else, because the assignment and every default
			// below go through inner.j.
			inner = new RSH.ahy();
			object empty = null;
			inner.j = empty as RHj;
			events = null;
			events = handler;
			// Exceptions of type CodedException thrown while the defaults are applied are swallowed.
			// Construction never fails on them, but the defaults after the one that failed stay
			// unset.
			try
			{
				FYM self = this;
				// This wrapper is passed as both constructor arguments. inner.j is assigned before
				// any default is applied, so a CodedException from a later default still leaves a
				// usable instance. If the RHj constructor itself throws CodedException, inner.j
				// stays null and Dispose later does nothing.
				object created = new RHj(this, this);
				self.inner.j = (RHj)created;
				// Each default below goes through the same call that a public setter uses: db is
				// used by g(int), QQ by C(bool), T on the RdH view by bm, and xN by bT. The value
				// 0 here is the code that O() names USER_PASSWORD.
				inner.j.db(0);
				inner.j.QQ(false);
				((RdH)inner.j).T("");
				// "Inbox" goes through xN, the call that bT makes.
				inner.j.xN("Inbox");
				// The empty string goes through xv, the call that bw makes.
				inner.j.xv("");
				inner.j.QC("");
				inner.j.QR(false);
				inner.j.QG("");
				inner.j.QY("");
				// The value 3 goes through YX, the call that Tq makes. An names code 3 NONE, and
				// TO sends 3 for "NONE".
				inner.j.YX(3);
				// The value 60 goes through de, the call that Tl makes.
				inner.j.de(60);
				// The last default, applied through Qw, the call that TI makes. If any earlier
				// default throws, this one is never reached.
				inner.j.Qw("");
			}
			catch (CodedException)
			{
			}
		}
		/// <summary>
		/// Disposes the object.
		/// </summary>
		public void Dispose()
		{
			// inner.j is tested first, so calling Dispose a second time finds null and returns
			// without touching anything.
			bool missing = inner.j == null;
			if (!missing)
			{
				// inner.j is disposed before the reference is cleared. From then on every
				// forwarding member dereferences null and throws NullReferenceException, and no
				// catch here converts that.
				inner.j.Dispose();
				FYM self = this;
				RdH none = null;
				self.inner.j = (object)none as RHj;
			}
		}
		/// <summary>
		/// Replaces the listener at any time. Passing null silences all event methods from the next
		/// callback on.
		/// </summary>
		public void m(IImapEvents handler)
		{
			events = handler;
		}
		public int v()
		{
			// Returns r's code unchecked and outside any try. O() is the range-checked view of the
			// same value.
			int result = inner.j.r();
			return result;
		}
		/// <summary>
		/// Reads the code through v() and maps it to one of seven names. Because v() runs inside
		/// the try, a CodedException from r also becomes FpB here, unlike a direct call to v(). For
		/// example, code 4 yields "SASLPLAIN", and code 3 falls to the default case.
		/// </summary>
		public string O()
		{
			int code;
			object outcome;
			object name;
			try
			{
				code = v();
				int selector = code;
				switch (selector)
				{
				case 0:
					name = "USER_PASSWORD";
					break;
				case 1:
					name = "CRAMMD5";
					break;
				case 2:
					name = "NTLM";
					break;
				case 4:
					name = "SASLPLAIN";
					break;
				case 5:
					name = "SASLDIGEST_MD5";
					break;
				case 6:
					name = "KERBEROS";
					break;
				case 7:
					name = "XOAUTH2";
					break;
				default:
					// This CodedException is caught by the handler just below and surfaces as FpB.
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", (object)code, "' is invalid.", 'ǧ', 439));
				}
				// outcome holds the name on success and the caught exception on failure. Only the
				// success path reaches the return, so the final as string cast yields the name.
				outcome = name;
			}
			catch (CodedException error)
			{
				outcome = (CodedException)error;
				throw new FpB((CodedException)outcome);
			}
			// The default branch always throws, so a null return cannot come from an unknown code.
			return outcome as string;
		}
		/// <summary>
		/// Passes any int to db with no range check of its own. Of the callers here, only T(string)
		/// limits values to the seven listed codes.
		/// </summary>
		public void g(int value)
		{
			try
			{
				inner.j.db(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		/// <summary>
		/// Sets the code by name. A null name, or one not in the map, throws FpB. The lookup uses
		/// the string returned by ResultColumn.F, while the error message quotes the raw input.
		/// </summary>
		public void T(string value)
		{
			System.Exception cause;
			try
			{
				// A null name is rejected before ResultColumn.F is called, so F never receives
				// null from this method.
				bool valid = !(value == null);
				if (!valid)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object normalized = ResultColumn.F<string>(value, 88, 'e');
				// The is string test also rejects a null result, so TryGetValue is never given a
				// null key, which Dictionary would refuse.
				if (normalized is string)
				{
					// The map is built once on first use and kept in StringSwitchTables.hy for all
					// later calls. Its values are positions 0 to 6, not codes.
					if (StringSwitchTables.hy == null)
					{
						System.Collections.Generic.Dictionary<string, int> map = new System.Collections.Generic.Dictionary<string, int>(7);
						map.Add("USER_PASSWORD", 0);
						map.Add("CRAMMD5", 1);
						map.Add("NTLM", 2);
						map.Add("SASLPLAIN", 3);
						map.Add("SASLDIGEST_MD5", 4);
						map.Add("KERBEROS", 5);
						map.Add("XOAUTH2", 6);
						StringSwitchTables.hy = map;
					}
					int index;
					if (StringSwitchTables.hy.TryGetValue((string)normalized, out index))
					{
						// Positions turn into codes by skipping 3. Position 3 ("SASLPLAIN") calls
						// g(4), and position 6 ("XOAUTH2") calls g(7). These are the codes that
						// O() maps back to the same names.
						switch (index)
						{
						case 0:
							// Each branch goes through g rather than straight to db, so setting by
							// name and setting by number reach db the same way.
							this.g(0);
							return;
						case 1:
							this.g(1);
							return;
						case 2:
							this.g(2);
							return;
						case 3:
							this.g(4);
							return;
						case 4:
							this.g(5);
							return;
						case 5:
							this.g(6);
							return;
						case 6:
							this.g(7);
							return;
						}
					}
				}
				// Also reached when ResultColumn.F returns something that is not a string.
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'υ', 1011));
			}
			catch (CodedException error)
			{
				cause = (System.Exception)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public bool g()
		{
			// Plain read of Bj with no try, so an exception from it reaches the caller
			// unconverted.
			bool result = inner.j.Bj();
			return result;
		}
		/// <summary>
		/// Forwards to QQ, the call that the constructor uses to apply false.
		/// </summary>
		public void C(bool value)
		{
			try
			{
				inner.j.QQ(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		/// <summary>
		/// Forwards to xQ. Only CodedException is converted to FpB, and any other exception type
		/// passes through unchanged.
		/// </summary>
		public void S(string value)
		{
			try
			{
				inner.j.xQ(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public bool u()
		{
			// Reads mI through inner.j cast to RdL. The cast runs on every call and, like the
			// read, sits outside any try.
			bool result = ((RdL)inner.j).mI();
			return result;
		}
		/// <summary>
		/// Forwards to Ft, converting only CodedException.
		/// </summary>
		public void X(bool value)
		{
			try
			{
				inner.j.Ft(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public long X()
		{
			// Returns mn's long unchanged.
			long result = inner.j.mn();
			return result;
		}
		/// <summary>
		/// Passes the long to L with no bounds check here.
		/// </summary>
		public void N(long value)
		{
			try
			{
				inner.j.L(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		/// <summary>
		/// w() and Q() both call Fe. w() passes null and Q() passes a new RLg built with no
		/// arguments.
		/// </summary>
		public void w()
		{
			try
			{
				inner.j.Fe(null);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void Q()
		{
			try
			{
				// A fresh RLg is created on every call, so repeated calls never pass the same
				// instance.
				inner.j.Fe(new RLg());
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public bool E()
		{
			// From here to Z(string), members work on the object that mN() returns. mN() is called
			// again on every access rather than cached.
			bool result = inner.j.mN().S();
			return result;
		}
		public void w(bool value)
		{
			try
			{
				inner.j.mN().w(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public int vR()
		{
			// Raw code read by m on the mN() object. vv gives it a name.
			int result = inner.j.mN().m();
			return result;
		}
		/// <summary>
		/// Maps 0 to 3 onto NONE, TUNNEL, SOCKS4 and SOCKS5 with the same try pattern as O(). Any
		/// other code, or a CodedException while reading it, ends as FpB. For example, 2 gives
		/// "SOCKS4".
		/// </summary>
		public string vv()
		{
			int code;
			object outcome;
			System.ICloneable name;
			try
			{
				code = vR();
				int selector = code;
				switch (selector)
				{
				case 0:
					name = "NONE";
					break;
				case 1:
					name = "TUNNEL";
					break;
				case 2:
					name = "SOCKS4";
					break;
				case 3:
					name = "SOCKS5";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", (object)code, "' is invalid.", '̑', 833));
				}
				outcome = (object)name;
			}
			catch (CodedException error)
			{
				outcome = (CodedException)error;
				throw new FpB(outcome as CodedException);
			}
			return (string)outcome;
		}
		/// <summary>
		/// Passes the code to v on the mN() object. O(string) sends every accepted name through
		/// here.
		/// </summary>
		public void K(int value)
		{
			try
			{
				inner.j.mN().v(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void O(string value)
		{
			System.Exception cause;
			try
			{
				bool valid = !(value == null);
				if (!valid)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Unlike T(string), no dictionary is used. FRC.F tests the four names one after
				// another, and the first match picks the code.
				object normalized = ResultColumn.F<string>(value, 130, '¿');
				if (normalized is string)
				{
					// The comparison is made on the string returned by ResultColumn.F, not on the raw
					// value.
					if (!FRC.F<string, string>(normalized as string, "NONE", 1000, 977))
					{
						if (!FRC.F<string, string>((string)normalized, "TUNNEL", 533, 556))
						{
							if (!FRC.F<string, string>(normalized as string, "SOCKS4", 60, 5))
							{
								// The last candidate. When all four comparisons fail, control
								// falls through to the throw below.
								if (FRC.F<string, string>((string)normalized, "SOCKS5", 678, 671))
								{
									K(3);
									return;
								}
							}
							else
							{
								// The checks run in the order NONE, TUNNEL, SOCKS4, SOCKS5, giving
								// K(0) to K(3). For example, "SOCKS4" fails the first two tests
								// and lands here with 2.
								K(2);
								return;
							}
						}
						else
						{
							K(1);
							return;
						}
					}
					else
					{
						K(0);
						return;
					}
				}
				// The message is built by plain concatenation of the raw input. A null input never
				// gets here, because it threw earlier.
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException error)
			{
				cause = (System.Exception)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public string vn()
		{
			System.Collections.IEnumerable result = inner.j.mN().D();
			// (string) throws InvalidCastException if D returns something that is not a string,
			// whereas getters that use as string return null in that case.
			return (string)result;
		}
		public void P(string value)
		{
			try
			{
				// The mN() setters write strings through u, X and g, and an int through S, each
				// converting only CodedException.
				inner.j.mN().u(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public string vp()
		{
			System.IComparable result = inner.j.mN().B();
			return (string)result;
		}
		public void D(string value)
		{
			try
			{
				inner.j.mN().X(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public int vY()
		{
			int result = inner.j.mN().y();
			return result;
		}
		public void r(int value)
		{
			try
			{
				inner.j.mN().S(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public string vd()
		{
			System.IComparable result = inner.j.mN().C();
			return (object)result as string;
		}
		public void Z(string value)
		{
			try
			{
				inner.j.mN().g(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public bool vO()
		{
			// Back to a direct read on inner.j, no longer through mN().
			bool result = inner.j.XS();
			return result;
		}
		public string vF()
		{
			// vF and vt read through the RdH view, which the constructor and bm also use for T.
			System.IComparable result = ((RdH)inner.j).C();
			return (string)result;
		}
		public string vt()
		{
			System.Collections.Generic.IEnumerable<char> result = ((RdH)inner.j).a();
			return (string)result;
		}
		/// <summary>
		/// Forwards to T on the RdH view. The constructor applies "" through this same call.
		/// </summary>
		public void bm(string value)
		{
			try
			{
				((RdH)inner.j).T(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public string vg()
		{
			System.IComparable<string> result = inner.j.bo();
			return (string)result;
		}
		/// <summary>
		/// Forwards to dn.
		/// </summary>
		public void bg(string value)
		{
			try
			{
				inner.j.dn(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public string vA()
		{
			System.IComparable<string> result = inner.j.mL();
			return (object)result as string;
		}
		/// <summary>
		/// Same xN call that the constructor uses to apply "Inbox".
		/// </summary>
		public void bT(string value)
		{
			try
			{
				inner.j.xN(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public string vj()
		{
			System.IComparable result = inner.j.mu();
			return (object)result as string;
		}
		public int vI()
		{
			// Counts the BB() list through aR.O. bC, bS and bX then read entries of that same list
			// by index.
			int result = aR.O<System.Collections.ArrayList>(inner.j.BB(), '͘', '̽');
			return result;
		}
		/// <summary>
		/// Fetches the entry through MM.E and casts it to Rpw, with no try. Whatever MM.E throws
		/// for a bad index, and InvalidCastException for an entry that is not Rpw, reach the caller
		/// unconverted.
		/// </summary>
		public string bC(int index)
		{
			System.IComparable<string> result = ((Rpw)MM.E<System.Collections.ArrayList>(inner.j.BB(), index, 464, 478)).a();
			return (string)result;
		}
		public string bS(int index)
		{
			// Same lookup as bC, reading y instead of a. BB() is fetched again on each call, so a
			// change to the list between calls is seen.
			System.IComparable result = ((Rpw)MM.E<System.Collections.ArrayList>(inner.j.BB(), index, 530, 540)).y();
			return (object)result as string;
		}
		public string bX(int index)
		{
			System.Collections.IEnumerable result = ((Rpw)MM.E<System.Collections.ArrayList>(inner.j.BB(), index, 384, 398)).P();
			return (string)result;
		}
		public int vM()
		{
			// Raw int from Bk. bN writes through xD.
			int result = inner.j.Bk();
			return result;
		}
		public void bN(int value)
		{
			try
			{
				inner.j.xD(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public string vb()
		{
			System.Collections.Generic.IEnumerable<char> result = inner.j.BD();
			return (object)result as string;
		}
		/// <summary>
		/// Same xv call that the constructor uses to apply "".
		/// </summary>
		public void bw(string value)
		{
			try
			{
				inner.j.xv(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public byte[] vc()
		{
			// Direct cast, so a result that is not a byte array throws InvalidCastException. Nu
			// receives values from three setters: a whole array, a slice and a converted string.
			object result = inner.j.Xw();
			return (byte[])result;
		}
		/// <summary>
		/// The array goes to Nu as received, without the ndF.T step that the RSS-building overloads
		/// further down apply.
		/// </summary>
		public void bK(byte[] value)
		{
			try
			{
				inner.j.Nu(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		/// <summary>
		/// Only the slice of data from offset to offset + count is passed on, after being built by
		/// TextByteUtil.S. Errors from TextByteUtil.S are wrapped only if they are CodedException.
		/// </summary>
		public void K(byte[] data, int offset, int count)
		{
			try
			{
				inner.j.Nu(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void bO(string value)
		{
			try
			{
				// Converts the string with Rij.T, passing it the value that bl reads from the same
				// instance, so the bytes depend on inner.j's current state. The result then goes
				// to Nu like the array setters.
				inner.j.Nu(Rij.T(value, inner.j.bl()));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public string vl()
		{
			System.IComparable<string> result = inner.j.BC();
			return (string)result;
		}
		public string vh()
		{
			System.IEquatable<string> result = inner.j.By();
			return (object)result as string;
		}
		public int vu()
		{
			int result = inner.j.BE();
			return result;
		}
		public string vk()
		{
			System.IEquatable<string> result = inner.j.Bp();
			return (object)result as string;
		}
		public string vX()
		{
			System.IComparable<string> result = inner.j.BQ();
			return (object)result as string;
		}
		public string vw()
		{
			System.IComparable<string> result = inner.j.BV();
			return (object)result as string;
		}
		public void bP(string value)
		{
			try
			{
				// Forwards to xL.
				inner.j.xL(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public string vQ()
		{
			object result = inner.j.BR();
			return result as string;
		}
		public void bD(int index)
		{
			// bD, vE, vs and K(string, string) act on the BF() list with no try, so nothing these
			// helpers throw is converted to FpB.
			RHn.j<System.Collections.ArrayList>(inner.j.BF(), index, 59, '2');
		}
		public void vE()
		{
			// Hands only the BF() list to RXH.a, with no item or index.
			RXH.a<System.Collections.ArrayList>(inner.j.BF(), 486, 410);
		}
		public void vs()
		{
			// Gives ListAddProxy.R the BF() list and a new RLj built with no arguments. K(string,
			// string) below does the same with an RLj built from field and value.
			ListAddProxy.R<object, System.Collections.ArrayList>(inner.j.BF(), new RLj(), 554, 585);
		}
		public void K(string field, string value)
		{
			ListAddProxy.R<object, System.Collections.ArrayList>(inner.j.BF(), new RLj(field, value), 967, 932);
		}
		public int vz()
		{
			// Counts the BF() list. br, m(int, string), bZ and f(int, string) address entries of
			// the same list by index.
			int result = aR.O<System.Collections.ArrayList>(inner.j.BF(), '\u0080', 'å');
			return result;
		}
		public string br(int index)
		{
			System.IComparable result = ((RLj)MM.E<System.Collections.ArrayList>(inner.j.BF(), index, 526, 512)).T();
			return (object)result as string;
		}
		public void m(int index, string value)
		{
			try
			{
				((RLj)MM.E<System.Collections.ArrayList>(inner.j.BF(), index, 735, 721)).T(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public string bZ(int index)
		{
			System.Collections.Generic.IEnumerable<char> result = ((RLj)MM.E<System.Collections.ArrayList>(inner.j.BF(), index, 504, 502)).v();
			return (object)result as string;
		}
		public void f(int index, string value)
		{
			try
			{
				((RLj)MM.E<System.Collections.ArrayList>(inner.j.BF(), index, 325, 331)).f(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public string nv()
		{
			System.IConvertible result = inner.j.BI();
			return (object)result as string;
		}
		public void mA(string value)
		{
			try
			{
				// Forwards to xK.
				inner.j.xK(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public string nO()
		{
			System.ICloneable result = inner.j.Bt();
			return (object)result as string;
		}
		public int ng()
		{
			// Counts the mj() list. The next six getters read RpY entries from it by index.
			int result = aR.O<System.Collections.ArrayList>(inner.j.mj(), '$', 'A');
			return result;
		}
		public string mb(int index)
		{
			System.IEquatable<string> result = ((RpY)MM.E<System.Collections.ArrayList>(inner.j.mj(), index, 413, 403)).T();
			return (string)result;
		}
		public string mm(int index)
		{
			System.IEquatable<string> result = ((RpY)MM.E<System.Collections.ArrayList>(inner.j.mj(), index, 844, 834)).P();
			return (string)result;
		}
		public string mg(int index)
		{
			System.IComparable<string> result = ((RpY)MM.E<System.Collections.ArrayList>(inner.j.mj(), index, 359, 361)).H();
			return (object)result as string;
		}
		public string mT(int index)
		{
			System.IComparable<string> result = ((RpY)MM.E<System.Collections.ArrayList>(inner.j.mj(), index, 77, 67)).g();
			return (string)result;
		}
		public long mF(int index)
		{
			// The only reader of an RpY entry that returns a long, taken from K.
			long result = ((RpY)MM.E<System.Collections.ArrayList>(inner.j.mj(), index, 0, 14)).K();
			return result;
		}
		public string mj(int index)
		{
			// This mj takes an index and returns a field of one RpY entry, while the parameterless
			// inner.j.mj() that it calls returns the list. They are separate members on different
			// objects.
			object result = ((RpY)MM.E<System.Collections.ArrayList>(inner.j.mj(), index, 542, 528)).m();
			return result as string;
		}
		public string nu()
		{
			System.IComparable<string> result = inner.j.BH();
			return (string)result;
		}
		public string nX()
		{
			object result = inner.j.Bn();
			return (string)result;
		}
		public int nw()
		{
			// Counts the Ba() list. The following nine getters each read one member of an Rpa
			// entry.
			int result = aR.O<System.Collections.ArrayList>(inner.j.Ba(), 'r', '\u0017');
			return result;
		}
		public string mU(int index)
		{
			System.IConvertible result = ((Rpa)MM.E<System.Collections.ArrayList>(inner.j.Ba(), index, 310, 312)).S();
			return (object)result as string;
		}
		public string mC(int index)
		{
			System.Collections.IEnumerable result = ((Rpa)MM.E<System.Collections.ArrayList>(inner.j.Ba(), index, 881, 895)).v();
			return (object)result as string;
		}
		public string me(int index)
		{
			object result = ((Rpa)MM.E<System.Collections.ArrayList>(inner.j.Ba(), index, 171, 165)).K();
			return result as string;
		}
		public string mS(int index)
		{
			System.IConvertible result = ((Rpa)MM.E<System.Collections.ArrayList>(inner.j.Ba(), index, 456, 454)).P();
			return (object)result as string;
		}
		public string mX(int index)
		{
			System.IComparable<string> result = ((Rpa)MM.E<System.Collections.ArrayList>(inner.j.Ba(), index, 744, 742)).w();
			return (object)result as string;
		}
		public string mN(int index)
		{
			System.Collections.Generic.IEnumerable<char> result = ((Rpa)MM.E<System.Collections.ArrayList>(inner.j.Ba(), index, 957, 947)).Q();
			return (object)result as string;
		}
		public string mw(int index)
		{
			System.IEquatable<string> result = ((Rpa)MM.E<System.Collections.ArrayList>(inner.j.Ba(), index, 923, 917)).N();
			return (string)result;
		}
		public string mV(int index)
		{
			System.IComparable result = ((Rpa)MM.E<System.Collections.ArrayList>(inner.j.Ba(), index, 837, 843)).i();
			return (object)result as string;
		}
		public long mh(int index)
		{
			// The only Rpa reader here that returns a long, taken from f.
			long result = ((Rpa)MM.E<System.Collections.ArrayList>(inner.j.Ba(), index, 353, 367)).f();
			return result;
		}
		public int nQ()
		{
			// Counts the mG() list. Unlike the other lists, its RpQ entries also have setters in
			// this class.
			int result = aR.O<System.Collections.ArrayList>(inner.j.mG(), '˥', 'ʀ');
			return result;
		}
		public string mK(int index)
		{
			System.IComparable result = ((RpQ)MM.E<System.Collections.ArrayList>(inner.j.mG(), index, 31, 17)).Q();
			return (string)result;
		}
		public void C(int index, string value)
		{
			try
			{
				((RpQ)MM.E<System.Collections.ArrayList>(inner.j.mG(), index, 835, 845)).Q(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public string mq(int index)
		{
			System.Collections.IEnumerable result = ((RpQ)MM.E<System.Collections.ArrayList>(inner.j.mG(), index, 701, 691)).i();
			return (string)result;
		}
		public void S(int index, string value)
		{
			try
			{
				((RpQ)MM.E<System.Collections.ArrayList>(inner.j.mG(), index, 883, 893)).f(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public string mO(int index)
		{
			System.IComparable result = ((RpQ)MM.E<System.Collections.ArrayList>(inner.j.mG(), index, 974, 960)).u();
			return (string)result;
		}
		public void v(int index, string value)
		{
			try
			{
				((RpQ)MM.E<System.Collections.ArrayList>(inner.j.mG(), index, 651, 645)).v(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public int mY(int index)
		{
			// mY and O(int, int) read L and write N on the same entry type, both as ints.
			int result = ((RpQ)MM.E<System.Collections.ArrayList>(inner.j.mG(), index, 448, 462)).L();
			return result;
		}
		public void O(int index, int value)
		{
			try
			{
				((RpQ)MM.E<System.Collections.ArrayList>(inner.j.mG(), index, 259, 269)).N(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public string nE()
		{
			System.IConvertible result = inner.j.BL();
			return (string)result;
		}
		public string pv()
		{
			System.IComparable<string> result = inner.j.Bu();
			return (string)result;
		}
		public string pO()
		{
			System.ICloneable result = inner.j.BG();
			return (object)result as string;
		}
		public void ml(string value)
		{
			try
			{
				// Same QC call that the constructor uses to apply "".
				inner.j.QC(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public long pg()
		{
			long result = inner.j.BS();
			return result;
		}
		public string pu()
		{
			System.IConvertible result = inner.j.BO();
			return (object)result as string;
		}
		public string pX()
		{
			object result = inner.j.Bw();
			return result as string;
		}
		public void mP(string value)
		{
			try
			{
				// Forwards to Qx.
				inner.j.Qx(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public bool pw()
		{
			bool result = inner.j.Xa();
			return result;
		}
		public void mI(bool value)
		{
			try
			{
				// Same QR call that the constructor uses to apply false.
				inner.j.QR(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public string pQ()
		{
			System.ICloneable result = inner.j.XB();
			return (string)result;
		}
		public void mD(string value)
		{
			try
			{
				// Same QG call that the constructor uses to apply "".
				inner.j.QG(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public bool pE()
		{
			bool result = inner.j.mF();
			return result;
		}
		public void mr(bool value)
		{
			try
			{
				// Forwards to a on inner.j itself, not to the a on the mT() object used further
				// down.
				inner.j.a(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public int Yv()
		{
			int result = inner.j.XX();
			return result;
		}
		public string YO()
		{
			System.Collections.IEnumerable result = inner.j.Xk();
			return (string)result;
		}
		public void mZ(string value)
		{
			try
			{
				// Same QY call that the constructor uses to apply "".
				inner.j.QY(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void Yg()
		{
			try
			{
				// The methods from Yg to f(int, byte[], string, byte[], bool) each hand one value
				// to YN. Yg passes null, and the others pass a new RSS built from the constructor
				// overload that matches their arguments.
				inner.j.YN(null);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void Yu()
		{
			try
			{
				// A fresh RSS with no arguments. Building RSS and calling YN both run inside the
				// try, so a CodedException from either becomes FpB.
				inner.j.YN(new RSS());
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void gA(bool value)
		{
			try
			{
				inner.j.YN(new RSS(value));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void gb(string value)
		{
			try
			{
				inner.j.YN(new RSS(value));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void L(string value, bool option)
		{
			try
			{
				inner.j.YN(new RSS(value, option));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void gm(byte[] value)
		{
			try
			{
				// A null array reaches RSS as null. A non-null one first goes through ndF.T and is
				// cast back to byte[].
				inner.j.YN(new RSS((value != null) ? ((byte[])ndF.T<System.Array>(value, 'ļ', 'Ć')) : null));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void i(byte[] value, bool option)
		{
			try
			{
				inner.j.YN(new RSS((value != null) ? ((byte[])ndF.T<System.Array>(value, 'È', 'ò')) : null, option));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void T(int storeType, string store, string password, string subject)
		{
			try
			{
				// The four-argument form with a string store and a string subject. The overloads
				// that follow swap either of them for a byte array and may add a trailing bool.
				inner.j.YN(new RSS(storeType, store, password, subject));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void a(int storeType, string store, string password, string subject, bool option)
		{
			try
			{
				inner.j.YN(new RSS(storeType, store, password, subject, option));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void B(int storeType, string store, string password, byte[] subject)
		{
			try
			{
				inner.j.YN(new RSS(storeType, store, password, (subject != null) ? ((byte[])ndF.T<System.Array>(subject, 'Ę', 'Ģ')) : null));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void L(int storeType, string store, string password, byte[] subject, bool option)
		{
			try
			{
				inner.j.YN(new RSS(storeType, store, password, (subject != null) ? ((byte[])ndF.T<System.Array>(subject, '«', '\u0091')) : null, option));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void L(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				// Here store is a byte array. As with subject, null skips ndF.T.
				inner.j.YN(new RSS(storeType, (store != null) ? ((byte[])ndF.T<System.Array>(store, 'p', 'J')) : null, password, subject));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void i(int storeType, byte[] store, string password, string subject, bool option)
		{
			try
			{
				inner.j.YN(new RSS(storeType, (store != null) ? ((byte[])ndF.T<System.Array>(store, 'ϗ', 'ϭ')) : null, password, subject, option));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void u(int storeType, byte[] store, string password, byte[] subject)
		{
			try
			{
				// Both store and subject are arrays. Each goes through ndF.T on its own only when
				// it is non-null, so one can be null while the other is converted.
				inner.j.YN(new RSS(storeType, (store != null) ? ((byte[])ndF.T<System.Array>(store, 'Β', 'Ψ')) : null, password, (subject != null) ? ((byte[])ndF.T<System.Array>(subject, '\u0098', '¢')) : null));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void f(int storeType, byte[] store, string password, byte[] subject, bool option)
		{
			try
			{
				inner.j.YN(new RSS(storeType, (store != null) ? ((byte[])ndF.T<System.Array>(store, '\u0019', '#')) : null, password, (subject != null) ? ((byte[])ndF.T<System.Array>(subject, 'ɬ', 'ɖ')) : null, option));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public string YX()
		{
			// From here to OM, members go through the object that mT() returns, fetched again on
			// each call. bW() further down and the RdL view's mj() expose the same member names,
			// so the three groups run in parallel.
			System.Collections.IEnumerable result = inner.j.mT().DH();
			return (string)result;
		}
		public byte[] Yw()
		{
			object result = inner.j.mT().S();
			// Read through as byte[], so a result that is not a byte array gives null rather than
			// an exception.
			return result as byte[];
		}
		public void gg(byte[] value)
		{
			try
			{
				// Three writers feed a on the mT() object: a whole array through ndF.T with null
				// kept as null, a slice through TextByteUtil.S, and a string through
				// TextByteUtil.HP.
				inner.j.mT().a((value != null) ? ((byte[])ndF.T<System.Array>(value, 'Ͽ', 'υ')) : null);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void u(byte[] data, int offset, int count)
		{
			try
			{
				inner.j.mT().a(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		/// <summary>
		/// The string is converted by TextByteUtil.HP before it is stored. gC, gY, gD, Tj and TS do the
		/// same.
		/// </summary>
		public void gT(string value)
		{
			try
			{
				inner.j.mT().a(TextByteUtil.HP(value));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public string YQ()
		{
			System.Collections.IEnumerable result = inner.j.mT().DR();
			return (object)result as string;
		}
		public string YE()
		{
			object result = inner.j.mT().Dw();
			return result as string;
		}
		public void gF(string value)
		{
			try
			{
				// Writes r on the mT() object.
				inner.j.mT().r(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public string dv()
		{
			System.IComparable result = inner.j.mT().Ac();
			return (object)result as string;
		}
		public string dO()
		{
			System.IComparable<string> result = inner.j.mT().DP();
			return (string)result;
		}
		public string dg()
		{
			System.IComparable result = inner.j.mT().DI();
			return (object)result as string;
		}
		public bool du()
		{
			bool result = inner.j.mT().Do();
			return result;
		}
		public string dX()
		{
			System.IComparable<string> result = inner.j.mT().Dn();
			return (object)result as string;
		}
		public string dw()
		{
			object result = inner.j.mT().Dl();
			return (string)result;
		}
		public string dQ()
		{
			System.Collections.Generic.IEnumerable<char> result = inner.j.mT().Dz();
			return (object)result as string;
		}
		public void gj(string value)
		{
			try
			{
				// Writes L on the mT() object.
				inner.j.mT().L(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public int dE()
		{
			int result = inner.j.mT().AF();
			return result;
		}
		public string OR()
		{
			System.IComparable<string> result = inner.j.mT().AD();
			return (object)result as string;
		}
		public string Ov()
		{
			System.Collections.Generic.IEnumerable<char> result = inner.j.mT().AA();
			return (object)result as string;
		}
		public byte[] On()
		{
			// Second byte field of the mT() object, read from J. gU, X(byte[], int, int) and gC
			// write it through O, in the same three forms used for a.
			System.Array result = inner.j.mT().J();
			return (object)result as byte[];
		}
		public void gU(byte[] value)
		{
			try
			{
				inner.j.mT().O((value != null) ? ((byte[])ndF.T<System.Array>(value, 'ͭ', '͗')) : null);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void X(byte[] data, int offset, int count)
		{
			try
			{
				inner.j.mT().O(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void gC(string value)
		{
			try
			{
				inner.j.mT().O(TextByteUtil.HP(value));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public string Op()
		{
			System.Collections.Generic.IEnumerable<char> result = inner.j.mT().P();
			return (object)result as string;
		}
		public void ge(string value)
		{
			try
			{
				// Writes g on the mT() object.
				inner.j.mT().g(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public int OY()
		{
			// Raw int code from Q on the mT() object. Od gives it a name.
			int result = inner.j.mT().Q();
			return result;
		}
		/// <summary>
		/// Names codes 0 to 17 with the same try pattern as O(). Code 6 gives "PEMKEY_FILE", while
		/// 18 or a negative code ends as FpB.
		/// </summary>
		public string Od()
		{
			int code;
			object outcome;
			System.IEquatable<string> name;
			try
			{
				code = OY();
				int selector = code;
				switch (selector)
				{
				case 0:
					name = "USER";
					break;
				case 1:
					name = "MACHINE";
					break;
				case 2:
					name = "PFXFILE";
					break;
				case 3:
					name = "PFXBLOB";
					break;
				case 4:
					name = "JKSFILE";
					break;
				case 5:
					name = "JKSBLOB";
					break;
				case 6:
					name = "PEMKEY_FILE";
					break;
				case 7:
					name = "PEMKEY_BLOB";
					break;
				case 8:
					name = "PUBLIC_KEY_FILE";
					break;
				case 9:
					name = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					name = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					name = "P7BFILE";
					break;
				case 12:
					name = "P7BBLOB";
					break;
				case 13:
					name = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					name = "PPKFILE";
					break;
				case 15:
					name = "PPKBLOB";
					break;
				case 16:
					name = "XMLFILE";
					break;
				case 17:
					name = "XMLBLOB";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", (object)code, "' is invalid.", '\u0383', 979));
				}
				outcome = (object)name;
			}
			catch (CodedException error)
			{
				outcome = (CodedException)error;
				throw new FpB((CodedException)outcome);
			}
			return outcome as string;
		}
		public void gS(int value)
		{
			try
			{
				// Passes the code to H on the mT() object. gX sends every accepted name through
				// here.
				inner.j.mT().H(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void gX(string value)
		{
			System.Exception cause;
			try
			{
				bool valid = !(value == null);
				if (!valid)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// A null result from ResultColumn.F skips the lookup and falls through to the
				// invalid-value throw below.
				System.IEquatable<string> normalized = ResultColumn.F<string>(value, 534, 'ȫ');
				if ((string)normalized != null)
				{
					// Built once and kept in StringSwitchTables.ht. Its positions equal the codes,
					// so "PEMKEY_FILE" maps to 6 and calls gS(6), the code that Od turns back into
					// the same name.
					if (StringSwitchTables.ht == null)
					{
						System.Collections.Generic.Dictionary<string, int> map = new System.Collections.Generic.Dictionary<string, int>(18);
						map.Add("USER", 0);
						map.Add("MACHINE", 1);
						map.Add("PFXFILE", 2);
						map.Add("PFXBLOB", 3);
						map.Add("JKSFILE", 4);
						map.Add("JKSBLOB", 5);
						map.Add("PEMKEY_FILE", 6);
						map.Add("PEMKEY_BLOB", 7);
						map.Add("PUBLIC_KEY_FILE", 8);
						map.Add("PUBLIC_KEY_BLOB", 9);
						map.Add("SSHPUBLIC_KEY_BLOB", 10);
						map.Add("P7BFILE", 11);
						map.Add("P7BBLOB", 12);
						map.Add("SSHPUBLIC_KEY_FILE", 13);
						map.Add("PPKFILE", 14);
						map.Add("PPKBLOB", 15);
						map.Add("XMLFILE", 16);
						map.Add("XMLBLOB", 17);
						StringSwitchTables.ht = map;
					}
					int index;
					if (StringSwitchTables.ht.TryGetValue((object)normalized as string, out index))
					{
						// One-to-one: position n calls gS(n). Unlike T(string), no code is
						// skipped.
						switch (index)
						{
						case 0:
							this.gS(0);
							return;
						case 1:
							this.gS(1);
							return;
						case 2:
							this.gS(2);
							return;
						case 3:
							this.gS(3);
							return;
						case 4:
							this.gS(4);
							return;
						case 5:
							this.gS(5);
							return;
						case 6:
							this.gS(6);
							return;
						case 7:
							this.gS(7);
							return;
						case 8:
							this.gS(8);
							return;
						case 9:
							this.gS(9);
							return;
						case 10:
							this.gS(10);
							return;
						case 11:
							this.gS(11);
							return;
						case 12:
							this.gS(12);
							return;
						case 13:
							this.gS(13);
							return;
						case 14:
							this.gS(14);
							return;
						case 15:
							this.gS(15);
							return;
						case 16:
							this.gS(16);
							return;
						case 17:
							this.gS(17);
							return;
						}
					}
				}
				// Reached when the name is missing from the map. The message quotes the value as
				// the caller passed it.
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ǐ', 486));
			}
			catch (CodedException error)
			{
				cause = (System.Exception)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public string OO()
		{
			System.IComparable result = inner.j.mT().DG();
			return (string)result;
		}
		public void gN(string value)
		{
			try
			{
				// Writes J on the mT() object.
				inner.j.mT().J(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public string OF()
		{
			System.Collections.IEnumerable result = inner.j.mT().Du();
			return (object)result as string;
		}
		public string Ot()
		{
			System.IConvertible result = inner.j.mT().Au();
			return (string)result;
		}
		public string Og()
		{
			System.IEquatable<string> result = inner.j.mT().AX();
			return (string)result;
		}
		public string OA()
		{
			object result = inner.j.mT().Ae();
			return (string)result;
		}
		public string Oj()
		{
			object result = inner.j.mT().AK();
			return result as string;
		}
		public void gw(string value)
		{
			try
			{
				// Writes Z on the mT() object.
				inner.j.mT().Z(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public int OI()
		{
			int result = inner.j.mT().Aw();
			return result;
		}
		public void gV(int value)
		{
			try
			{
				// Writes HK on the mT() object, the setter that matches OI's Aw read by position
				// only.
				inner.j.mT().HK(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public string OM()
		{
			System.ICloneable result = inner.j.mT().Ay();
			return (object)result as string;
		}
		public void Ob()
		{
			try
			{
				// The methods from Ob to r(int, byte[], string, byte[], bool) mirror the YN family
				// above but pass their value to dW. Ob passes null, and the others pass a new RSS,
				// with each array run through ndF.T when it is not null.
				inner.j.dW(null);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void Oc()
		{
			try
			{
				// A new RSS with no arguments, built on every call.
				inner.j.dW(new RSS());
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void gh(bool value)
		{
			try
			{
				inner.j.dW(new RSS(value));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void gK(string value)
		{
			try
			{
				inner.j.dW(new RSS(value));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void g(string value, bool option)
		{
			try
			{
				inner.j.dW(new RSS(value, option));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void gq(byte[] value)
		{
			try
			{
				inner.j.dW(new RSS((value != null) ? ((byte[])ndF.T<System.Array>(value, 'ʲ', 'ʈ')) : null));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void B(byte[] value, bool option)
		{
			try
			{
				inner.j.dW(new RSS((value != null) ? ((byte[])ndF.T<System.Array>(value, 'ȼ', 'Ȇ')) : null, option));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void v(int storeType, string store, string password, string subject)
		{
			try
			{
				inner.j.dW(new RSS(storeType, store, password, subject));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void v(int storeType, string store, string password, string subject, bool option)
		{
			try
			{
				inner.j.dW(new RSS(storeType, store, password, subject, option));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void J(int storeType, string store, string password, byte[] subject)
		{
			try
			{
				inner.j.dW(new RSS(storeType, store, password, (subject != null) ? ((byte[])ndF.T<System.Array>(subject, 'ɤ', 'ɞ')) : null));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void y(int storeType, string store, string password, byte[] subject, bool option)
		{
			try
			{
				inner.j.dW(new RSS(storeType, store, password, (subject != null) ? ((byte[])ndF.T<System.Array>(subject, 'Ŝ', 'Ŧ')) : null, option));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void N(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				inner.j.dW(new RSS(storeType, (store != null) ? ((byte[])ndF.T<System.Array>(store, '\u038D', 'η')) : null, password, subject));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void P(int storeType, byte[] store, string password, string subject, bool option)
		{
			try
			{
				inner.j.dW(new RSS(storeType, (store != null) ? ((byte[])ndF.T<System.Array>(store, 'ų', 'ŉ')) : null, password, subject, option));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void C(int storeType, byte[] store, string password, byte[] subject)
		{
			try
			{
				inner.j.dW(new RSS(storeType, (store != null) ? ((byte[])ndF.T<System.Array>(store, 'Ȓ', 'Ȩ')) : null, password, (subject != null) ? ((byte[])ndF.T<System.Array>(subject, 'ʔ', 'ʮ')) : null));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void r(int storeType, byte[] store, string password, byte[] subject, bool option)
		{
			try
			{
				inner.j.dW(new RSS(storeType, (store != null) ? ((byte[])ndF.T<System.Array>(store, 'd', '^')) : null, password, (subject != null) ? ((byte[])ndF.T<System.Array>(subject, 'ξ', '΄')) : null, option));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public string Ol()
		{
			// From here to tE, members use the bW() object, matching the mT() group member for
			// member.
			System.IComparable<string> result = inner.j.bW().DH();
			return (string)result;
		}
		public byte[] Oh()
		{
			object result = inner.j.bW().S();
			return (byte[])result;
		}
		public void gO(byte[] value)
		{
			try
			{
				// Null stays null, and any other array goes through ndF.T before a receives it.
				inner.j.bW().a((value != null) ? ((byte[])ndF.T<System.Array>(value, 'δ', 'Ύ')) : null);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void S(byte[] data, int offset, int count)
		{
			try
			{
				inner.j.bW().a(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void gY(string value)
		{
			try
			{
				inner.j.bW().a(TextByteUtil.HP(value));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public string Ou()
		{
			System.IComparable result = inner.j.bW().DR();
			return (string)result;
		}
		public string Ok()
		{
			System.ICloneable result = inner.j.bW().Dw();
			return (string)result;
		}
		public void gl(string value)
		{
			try
			{
				inner.j.bW().r(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public string OX()
		{
			System.ICloneable result = inner.j.bW().Ac();
			return (string)result;
		}
		public string Ow()
		{
			System.IComparable<string> result = inner.j.bW().DP();
			return (object)result as string;
		}
		public string OQ()
		{
			System.Collections.IEnumerable result = inner.j.bW().DI();
			return (string)result;
		}
		public bool OE()
		{
			bool result = inner.j.bW().Do();
			return result;
		}
		public string Os()
		{
			System.IConvertible result = inner.j.bW().Dn();
			return (string)result;
		}
		public string Oz()
		{
			object result = inner.j.bW().Dl();
			return result as string;
		}
		public string Fv()
		{
			System.ICloneable result = inner.j.bW().Dz();
			return (object)result as string;
		}
		public void gP(string value)
		{
			try
			{
				inner.j.bW().L(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public int FO()
		{
			int result = inner.j.bW().AF();
			return result;
		}
		public string Fg()
		{
			System.Collections.IEnumerable result = inner.j.bW().AD();
			return (string)result;
		}
		public string Fu()
		{
			System.Collections.Generic.IEnumerable<char> result = inner.j.bW().AA();
			return (object)result as string;
		}
		public byte[] FX()
		{
			System.Array result = inner.j.bW().J();
			return (object)result as byte[];
		}
		public void gI(byte[] value)
		{
			try
			{
				inner.j.bW().O((value != null) ? ((byte[])ndF.T<System.Array>(value, '˺', 'ˀ')) : null);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void v(byte[] data, int offset, int count)
		{
			try
			{
				inner.j.bW().O(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void gD(string value)
		{
			try
			{
				inner.j.bW().O(TextByteUtil.HP(value));
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public string Fw()
		{
			System.IComparable result = inner.j.bW().P();
			return (string)result;
		}
		public void gr(string value)
		{
			try
			{
				inner.j.bW().g(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public int FQ()
		{
			int result = inner.j.bW().Q();
			return result;
		}
		/// <summary>
		/// Same 18-name table as Od, applied to the code from FQ. Here the name goes straight into
		/// outcome. For example, 17 gives "XMLBLOB".
		/// </summary>
		public string FE()
		{
			int code;
			System.Exception cause;
			object outcome;
			try
			{
				code = FQ();
				int selector = code;
				switch (selector)
				{
				case 0:
					outcome = "USER";
					break;
				case 1:
					outcome = "MACHINE";
					break;
				case 2:
					outcome = "PFXFILE";
					break;
				case 3:
					outcome = "PFXBLOB";
					break;
				case 4:
					outcome = "JKSFILE";
					break;
				case 5:
					outcome = "JKSBLOB";
					break;
				case 6:
					outcome = "PEMKEY_FILE";
					break;
				case 7:
					outcome = "PEMKEY_BLOB";
					break;
				case 8:
					outcome = "PUBLIC_KEY_FILE";
					break;
				case 9:
					outcome = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					outcome = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					outcome = "P7BFILE";
					break;
				case 12:
					outcome = "P7BBLOB";
					break;
				case 13:
					outcome = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					outcome = "PPKFILE";
					break;
				case 15:
					outcome = "PPKBLOB";
					break;
				case 16:
					outcome = "XMLFILE";
					break;
				case 17:
					outcome = "XMLBLOB";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", (object)code, "' is invalid.", 'ʵ', 741));
				}
			}
			catch (CodedException error)
			{
				cause = (System.Exception)error;
				throw new FpB((CodedException)(object)cause);
			}
			return outcome as string;
		}
		public void gZ(int value)
		{
			try
			{
				// Passes the code to H on the bW() object. TA calls it for each accepted name.
				inner.j.bW().H(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void TA(string value)
		{
			System.Exception cause;
			try
			{
				bool valid = !(value == null);
				if (!valid)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				string normalized = ResultColumn.F<string>(value, 698, 'ʇ');
				if ((object)normalized != null)
				{
					// Kept in StringSwitchTables.hn, separate from gX's ht table though its
					// contents are identical. Each table is filled on its own first use.
					if (StringSwitchTables.hn == null)
					{
						System.Collections.Generic.Dictionary<string, int> map = new System.Collections.Generic.Dictionary<string, int>(18);
						map.Add("USER", 0);
						map.Add("MACHINE", 1);
						map.Add("PFXFILE", 2);
						map.Add("PFXBLOB", 3);
						map.Add("JKSFILE", 4);
						map.Add("JKSBLOB", 5);
						map.Add("PEMKEY_FILE", 6);
						map.Add("PEMKEY_BLOB", 7);
						map.Add("PUBLIC_KEY_FILE", 8);
						map.Add("PUBLIC_KEY_BLOB", 9);
						map.Add("SSHPUBLIC_KEY_BLOB", 10);
						map.Add("P7BFILE", 11);
						map.Add("P7BBLOB", 12);
						map.Add("SSHPUBLIC_KEY_FILE", 13);
						map.Add("PPKFILE", 14);
						map.Add("PPKBLOB", 15);
						map.Add("XMLFILE", 16);
						map.Add("XMLBLOB", 17);
						StringSwitchTables.hn = map;
					}
					int index;
					// For example, "MACHINE" is found at 1 and leads to gZ(1). A name that is not
					// found falls to the throw below.
					if (StringSwitchTables.hn.TryGetValue((string)normalized, out index))
					{
						switch (index)
						{
						case 0:
							this.gZ(0);
							return;
						case 1:
							this.gZ(1);
							return;
						case 2:
							this.gZ(2);
							return;
						case 3:
							this.gZ(3);
							return;
						case 4:
							this.gZ(4);
							return;
						case 5:
							this.gZ(5);
							return;
						case 6:
							this.gZ(6);
							return;
						case 7:
							this.gZ(7);
							return;
						case 8:
							this.gZ(8);
							return;
						case 9:
							this.gZ(9);
							return;
						case 10:
							this.gZ(10);
							return;
						case 11:
							this.gZ(11);
							return;
						case 12:
							this.gZ(12);
							return;
						case 13:
							this.gZ(13);
							return;
						case 14:
							this.gZ(14);
							return;
						case 15:
							this.gZ(15);
							return;
						case 16:
							this.gZ(16);
							return;
						case 17:
							this.gZ(17);
							return;
						}
					}
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'û', 205));
			}
			catch (CodedException error)
			{
				cause = (System.Exception)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public string tv()
		{
			object result = inner.j.bW().DG();
			return result as string;
		}
		public void Tb(string value)
		{
			try
			{
				inner.j.bW().J(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public string tO()
		{
			System.Collections.Generic.IEnumerable<char> result = inner.j.bW().Du();
			return (string)result;
		}
		public string tg()
		{
			System.IEquatable<string> result = inner.j.bW().Au();
			return (object)result as string;
		}
		public string tu()
		{
			System.Collections.IEnumerable result = inner.j.bW().AX();
			return (string)result;
		}
		public string tX()
		{
			System.ICloneable result = inner.j.bW().Ae();
			return (object)result as string;
		}
		public string tw()
		{
			System.IConvertible result = inner.j.bW().AK();
			return (string)result;
		}
		public void Tm(string value)
		{
			try
			{
				inner.j.bW().Z(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public int tQ()
		{
			int result = inner.j.bW().Aw();
			return result;
		}
		public void Tg(int value)
		{
			try
			{
				inner.j.bW().HK(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public string tE()
		{
			System.Collections.Generic.IEnumerable<char> result = inner.j.bW().Ay();
			return (object)result as string;
		}
		public bool gR()
		{
			// bZ is read directly on inner.j, outside the bW() group.
			bool result = inner.j.bZ();
			return result;
		}
		public void TT(bool value)
		{
			try
			{
				// Forwards to YD.
				inner.j.YD(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public string gv()
		{
			// From here to AR, members go through ((RdL)inner.j).mj(), a third object with the
			// same member names as the mT() and bW() groups. The RdL cast runs on every call.
			object result = ((RdL)inner.j).mj().DH();
			return (string)result;
		}
		public byte[] gn()
		{
			System.Array result = ((RdL)inner.j).mj().S();
			return (object)result as byte[];
		}
		public void TF(byte[] value)
		{
			try
			{
				((RdL)inner.j).mj().a((value != null) ? ((byte[])ndF.T<System.Array>(value, 'ǵ', 'Ǐ')) : null);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void g(byte[] data, int offset, int count)
		{
			try
			{
				((RdL)inner.j).mj().a(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void Tj(string value)
		{
			try
			{
				((RdL)inner.j).mj().a(TextByteUtil.HP(value));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public string gp()
		{
			System.IConvertible result = ((RdL)inner.j).mj().DR();
			return (object)result as string;
		}
		public string gY()
		{
			System.IComparable result = ((RdL)inner.j).mj().Dw();
			return (string)result;
		}
		public void TU(string value)
		{
			try
			{
				((RdL)inner.j).mj().r(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public string gd()
		{
			System.IEquatable<string> result = ((RdL)inner.j).mj().Ac();
			return (string)result;
		}
		public string gO()
		{
			System.IConvertible result = ((RdL)inner.j).mj().DP();
			return (string)result;
		}
		public string gF()
		{
			System.Collections.Generic.IEnumerable<char> result = ((RdL)inner.j).mj().DI();
			return (object)result as string;
		}
		public bool gt()
		{
			bool result = ((RdL)inner.j).mj().Do();
			return result;
		}
		public string gg()
		{
			System.Collections.Generic.IEnumerable<char> result = ((RdL)inner.j).mj().Dn();
			return (string)result;
		}
		public string gA()
		{
			System.Collections.Generic.IEnumerable<char> result = ((RdL)inner.j).mj().Dl();
			return (object)result as string;
		}
		public string gj()
		{
			System.IComparable result = ((RdL)inner.j).mj().Dz();
			return (string)result;
		}
		public void TC(string value)
		{
			try
			{
				((RdL)inner.j).mj().L(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public int gI()
		{
			int result = ((RdL)inner.j).mj().AF();
			return result;
		}
		public string gM()
		{
			System.Collections.IEnumerable result = ((RdL)inner.j).mj().AD();
			return (object)result as string;
		}
		public string gb()
		{
			System.IComparable<string> result = ((RdL)inner.j).mj().AA();
			return (object)result as string;
		}
		public byte[] gc()
		{
			object result = ((RdL)inner.j).mj().J();
			return (byte[])result;
		}
		public void Te(byte[] value)
		{
			try
			{
				((RdL)inner.j).mj().O((value != null) ? ((byte[])ndF.T<System.Array>(value, 'ú', 'À')) : null);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void w(byte[] data, int offset, int count)
		{
			try
			{
				((RdL)inner.j).mj().O(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void TS(string value)
		{
			try
			{
				((RdL)inner.j).mj().O(TextByteUtil.HP(value));
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public string gl()
		{
			System.Collections.Generic.IEnumerable<char> result = ((RdL)inner.j).mj().P();
			return (string)result;
		}
		public void TX(string value)
		{
			try
			{
				((RdL)inner.j).mj().g(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public int gh()
		{
			int result = ((RdL)inner.j).mj().Q();
			return result;
		}
		/// <summary>
		/// The 18-name table once more, applied to the code that gh reads through the RdL view.
		/// </summary>
		public string gu()
		{
			int code;
			object outcome;
			object name;
			try
			{
				code = gh();
				int selector = code;
				switch (selector)
				{
				case 0:
					name = "USER";
					break;
				case 1:
					name = "MACHINE";
					break;
				case 2:
					name = "PFXFILE";
					break;
				case 3:
					name = "PFXBLOB";
					break;
				case 4:
					name = "JKSFILE";
					break;
				case 5:
					name = "JKSBLOB";
					break;
				case 6:
					name = "PEMKEY_FILE";
					break;
				case 7:
					name = "PEMKEY_BLOB";
					break;
				case 8:
					name = "PUBLIC_KEY_FILE";
					break;
				case 9:
					name = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					name = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					name = "P7BFILE";
					break;
				case 12:
					name = "P7BBLOB";
					break;
				case 13:
					name = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					name = "PPKFILE";
					break;
				case 15:
					name = "PPKBLOB";
					break;
				case 16:
					name = "XMLFILE";
					break;
				case 17:
					name = "XMLBLOB";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", (object)code, "' is invalid.", 'Χ', 1015));
				}
				outcome = name;
			}
			catch (CodedException error)
			{
				outcome = (CodedException)error;
				throw new FpB((CodedException)outcome);
			}
			return (string)outcome;
		}
		public void TN(int value)
		{
			try
			{
				((RdL)inner.j).mj().H(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		/// <summary>
		/// The third string setter for the 18 names. It keeps its own table in
		/// StringSwitchTables.hm and calls TN, which writes H on the RdL view's mj() object.
		/// </summary>
		public void Tw(string value)
		{
			object cause;
			try
			{
				bool valid = !(value == null);
				if (!valid)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				System.IComparable<string> normalized = ResultColumn.F<string>(value, 887, '͊');
				if ((string)normalized != null)
				{
					if (StringSwitchTables.hm == null)
					{
						System.Collections.Generic.Dictionary<string, int> map = new System.Collections.Generic.Dictionary<string, int>(18);
						map.Add("USER", 0);
						map.Add("MACHINE", 1);
						map.Add("PFXFILE", 2);
						map.Add("PFXBLOB", 3);
						map.Add("JKSFILE", 4);
						map.Add("JKSBLOB", 5);
						map.Add("PEMKEY_FILE", 6);
						map.Add("PEMKEY_BLOB", 7);
						map.Add("PUBLIC_KEY_FILE", 8);
						map.Add("PUBLIC_KEY_BLOB", 9);
						map.Add("SSHPUBLIC_KEY_BLOB", 10);
						map.Add("P7BFILE", 11);
						map.Add("P7BBLOB", 12);
						map.Add("SSHPUBLIC_KEY_FILE", 13);
						map.Add("PPKFILE", 14);
						map.Add("PPKBLOB", 15);
						map.Add("XMLFILE", 16);
						map.Add("XMLBLOB", 17);
						StringSwitchTables.hm = map;
					}
					int index;
					// For example, "PPKBLOB" gives 15 and calls TN(15).
					if (StringSwitchTables.hm.TryGetValue((object)normalized as string, out index))
					{
						switch (index)
						{
						case 0:
							TN(0);
							return;
						case 1:
							TN(1);
							return;
						case 2:
							TN(2);
							return;
						case 3:
							TN(3);
							return;
						case 4:
							TN(4);
							return;
						case 5:
							TN(5);
							return;
						case 6:
							TN(6);
							return;
						case 7:
							TN(7);
							return;
						case 8:
							TN(8);
							return;
						case 9:
							TN(9);
							return;
						case 10:
							TN(10);
							return;
						case 11:
							TN(11);
							return;
						case 12:
							TN(12);
							return;
						case 13:
							TN(13);
							return;
						case 14:
							TN(14);
							return;
						case 15:
							TN(15);
							return;
						case 16:
							TN(16);
							return;
						case 17:
							TN(17);
							return;
						}
					}
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ˌ', 762));
			}
			catch (CodedException error)
			{
				cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public string gk()
		{
			System.IComparable result = ((RdL)inner.j).mj().DG();
			return (string)result;
		}
		public void TV(string value)
		{
			try
			{
				((RdL)inner.j).mj().J(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public string gX()
		{
			System.ICloneable result = ((RdL)inner.j).mj().Du();
			return (string)result;
		}
		public string gw()
		{
			object result = ((RdL)inner.j).mj().Au();
			return result as string;
		}
		public string gQ()
		{
			System.Collections.Generic.IEnumerable<char> result = ((RdL)inner.j).mj().AX();
			return (string)result;
		}
		public string gE()
		{
			System.Collections.Generic.IEnumerable<char> result = ((RdL)inner.j).mj().Ae();
			return (object)result as string;
		}
		public string gs()
		{
			System.IConvertible result = ((RdL)inner.j).mj().AK();
			return (object)result as string;
		}
		public void Th(string value)
		{
			try
			{
				((RdL)inner.j).mj().Z(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public int gz()
		{
			int result = ((RdL)inner.j).mj().Aw();
			return result;
		}
		public void TK(int value)
		{
			try
			{
				((RdL)inner.j).mj().HK(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public string AR()
		{
			System.IConvertible result = ((RdL)inner.j).mj().Ay();
			return (string)result;
		}
		public int Av()
		{
			// Raw code from br. An gives it a name.
			int result = inner.j.br();
			return result;
		}
		/// <summary>
		/// Maps 0 to 3 onto AUTOMATIC, IMPLICIT, EXPLICIT and NONE. Anything else, or a
		/// CodedException while reading it, ends as FpB.
		/// </summary>
		public string An()
		{
			int code;
			object outcome;
			System.IConvertible name;
			try
			{
				code = Av();
				int selector = code;
				switch (selector)
				{
				case 0:
					name = "AUTOMATIC";
					break;
				case 1:
					name = "IMPLICIT";
					break;
				case 2:
					name = "EXPLICIT";
					break;
				case 3:
					name = "NONE";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", (object)code, "' is invalid.", 'Ĭ', 380));
				}
				outcome = (object)name;
			}
			catch (CodedException error)
			{
				outcome = (CodedException)error;
				throw new FpB(outcome as CodedException);
			}
			return (string)outcome;
		}
		public void Tq(int value)
		{
			try
			{
				// Passes the code to YX, the call the constructor uses for its default of 3.
				inner.j.YX(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void TO(string value)
		{
			object cause;
			try
			{
				bool valid = !(value == null);
				if (!valid)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				string normalized = ResultColumn.F<string>(value, 713, '˴');
				if ((object)normalized != null)
				{
					// Same approach as O(string): FRC.F tests AUTOMATIC, IMPLICIT, EXPLICIT and
					// NONE in that order and sends 0 to 3 to Tq. For example, "EXPLICIT" fails two
					// tests and calls Tq(2).
					if (!FRC.F<string, string>((string)normalized, "AUTOMATIC", 156, 165))
					{
						if (!FRC.F<string, string>((string)normalized, "IMPLICIT", 799, 806))
						{
							if (!FRC.F<string, string>((string)normalized, "EXPLICIT", 132, 189))
							{
								if (FRC.F<string, string>((string)normalized, "NONE", 537, 544))
								{
									Tq(3);
									return;
								}
							}
							else
							{
								Tq(2);
								return;
							}
						}
						else
						{
							Tq(1);
							return;
						}
					}
					else
					{
						Tq(0);
						return;
					}
				}
				// Reached when no name matched. The raw input is quoted by plain concatenation.
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException error)
			{
				cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public long Ap()
		{
			long result = inner.j.mH();
			return result;
		}
		public void TY(long value)
		{
			try
			{
				// Forwards the long to v on inner.j, which is a different call from K(int)'s v on
				// the mN() object.
				inner.j.v(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public int AY()
		{
			// Reads H through the RdS view. Tl writes through de, the call the constructor uses
			// with 60.
			int result = ((RdS)inner.j).H();
			return result;
		}
		public void Tl(int value)
		{
			try
			{
				inner.j.de(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public bool Ad()
		{
			bool result = inner.j.XD();
			return result;
		}
		public void TP(bool value)
		{
			try
			{
				// Forwards to Qi.
				inner.j.Qi(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public string AO()
		{
			System.Collections.Generic.IEnumerable<char> result = inner.j.XC();
			return (string)result;
		}
		public string AF()
		{
			System.ICloneable result = inner.j.Xy();
			return (object)result as string;
		}
		public void TI(string value)
		{
			try
			{
				// Same Qw call that the constructor uses to apply "".
				inner.j.Qw(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void TD(string value)
		{
			try
			{
				// From here to Ig, each operation forwards one call to inner.j under the same try
				// and catch. Only TD, Tr, TZ, Fm, Fg, FT, FC, FS, u(string, string) and FX pass
				// arguments.
				inner.j.u(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void At()
		{
			try
			{
				inner.j.X();
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void Ag()
		{
			try
			{
				inner.j.D();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void AA()
		{
			try
			{
				inner.j.C();
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public string Tr(string value)
		{
			System.Exception cause;
			System.Collections.Generic.IEnumerable<char> result;
			try
			{
				// The call sits in the try, but the (string) cast runs after it, so a result that
				// is not a string throws InvalidCastException unconverted.
				result = ((ComponentCore)inner.j).m(value);
			}
			catch (CodedException error)
			{
				cause = (System.Exception)error;
				throw new FpB((object)cause as CodedException);
			}
			return (string)result;
		}
		public void Aj()
		{
			try
			{
				inner.j.y();
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void AI()
		{
			try
			{
				inner.j.E();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void AM()
		{
			try
			{
				inner.j.Q();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void Ab()
		{
			try
			{
				inner.j.L();
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void Ac()
		{
			try
			{
				inner.j.H();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void TZ(string value)
		{
			try
			{
				// TZ calls C with a string, while AA above calls the parameterless C. They are
				// separate overloads.
				inner.j.C(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void Al()
		{
			try
			{
				inner.j.O();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void Ah()
		{
			try
			{
				inner.j.tP();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void Au()
		{
			try
			{
				inner.j.w();
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void Ak()
		{
			try
			{
				inner.j.ma();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void AX()
		{
			try
			{
				inner.j.mm();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void Aw()
		{
			try
			{
				inner.j.mB();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void Fm(string value)
		{
			try
			{
				// Passes the string to Q. AM calls the parameterless Q.
				inner.j.Q(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void Fg(string value)
		{
			try
			{
				inner.j.T(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void AQ()
		{
			try
			{
				inner.j.mX();
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void AE()
		{
			try
			{
				inner.j.u();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void As()
		{
			try
			{
				inner.j.bx();
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void Az()
		{
			try
			{
				inner.j.mk();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void jv()
		{
			try
			{
				inner.j.mD();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public string FT(string value)
		{
			object cause;
			object result;
			try
			{
				// The result of N is converted with as string after the try, so a result that is
				// not a string gives null rather than an exception.
				result = inner.j.N(value);
			}
			catch (CodedException error)
			{
				cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
			return result as string;
		}
		public void jO()
		{
			try
			{
				inner.j.mC();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void jg()
		{
			try
			{
				inner.j.my();
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void FC(string value)
		{
			try
			{
				inner.j.i(value);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void ju()
		{
			try
			{
				inner.j.bp();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void jX()
		{
			try
			{
				inner.j.mE();
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void FS(string value)
		{
			try
			{
				inner.j.w(value);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void jw()
		{
			try
			{
				inner.j.mp();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void u(string source, string target)
		{
			try
			{
				// source and target are passed to f in that order.
				inner.j.f(source, target);
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		/// <summary>
		/// The stream must actually be an StreamWrapperBase. Any other Stream throws InvalidCastException, which
		/// the CodedException catch does not convert.
		/// </summary>
		public void FX(System.IO.Stream stream)
		{
			try
			{
				inner.j.O((StreamWrapperBase)stream);
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void jQ()
		{
			try
			{
				inner.j.m();
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((CodedException)(object)cause);
			}
		}
		public void jE()
		{
			try
			{
				inner.j.B();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB((CodedException)cause);
			}
		}
		public void Iv()
		{
			try
			{
				inner.j.mQ();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public void IO()
		{
			try
			{
				inner.j.mV();
			}
			catch (CodedException error)
			{
				System.Exception cause = (CodedException)error;
				throw new FpB((object)cause as CodedException);
			}
		}
		public void Ig()
		{
			try
			{
				inner.j.mR();
			}
			catch (CodedException error)
			{
				object cause = (CodedException)error;
				throw new FpB(cause as CodedException);
			}
		}
		public virtual void IR(string connectionEvent, int statusCode, string description)
		{
			// The event methods are virtual, so a subclass can replace them. Each tests events at
			// call time and forwards its arguments unchanged to the matching IImapEvents member.
			// When events is null, it does nothing.
			bool noHandler = events == null;
			if (!noHandler)
			{
				events.kl(connectionEvent, statusCode, description);
			}
		}
		public virtual void MA(int direction)
		{
			bool noHandler = events == null;
			if (!noHandler)
			{
				events.lAo(direction);
			}
		}
		public virtual void tA(int errorCode, string description)
		{
			bool noHandler = events == null;
			if (!noHandler)
			{
				events.GR(errorCode, description);
			}
		}
		public virtual void kV(string field, string value)
		{
			bool noHandler = events == null;
			if (!noHandler)
			{
				events.GY(field, value);
			}
		}
		public virtual void tl(string message, bool[] cancel)
		{
			// cancel is an array, so any element a handler writes changes the array the caller
			// holds. With no handler, the array is left as it was.
			bool noHandler = events == null;
			if (!noHandler)
			{
				events.Gk(message, cancel);
			}
		}
		public virtual void IY(string mailbox, string user, string rights)
		{
			bool noHandler = events == null;
			if (!noHandler)
			{
				events.kx(mailbox, user, rights);
			}
		}
		public virtual void Ik(string mailbox, string separator, string flags)
		{
			bool noHandler = events == null;
			if (!noHandler)
			{
				events.ke(mailbox, separator, flags);
			}
		}
		public virtual void U(string messageId, string subject, string messageDate, string from, string flags, long size)
		{
			bool noHandler = events == null;
			if (!noHandler)
			{
				// All six values, size included, reach lc in the order received.
				events.lc(messageId, subject, messageDate, from, flags, size);
			}
		}
		public virtual void x(string partId, long size, string contentType, string fileName, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition)
		{
			bool noHandler = events == null;
			if (!noHandler)
			{
				// The nine arguments go to k in their received order, with no checks or
				// conversions.
				events.k(partId, size, contentType, fileName, contentEncoding, parameters, multipartMode, contentId, contentDisposition);
			}
		}
		public virtual void kz(int direction, string message)
		{
			bool noHandler = events == null;
			if (!noHandler)
			{
				events.Gt(direction, message);
			}
		}
		public virtual void j(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			// As with tl, the caller sees any element a handler writes into accept. certEncoded is
			// passed as the same array reference.
			bool noHandler = events == null;
			if (!noHandler)
			{
				events.xI(certEncoded, certSubject, certIssuer, status, accept);
			}
		}
		public virtual void nU(string message)
		{
			bool noHandler = events == null;
			if (!noHandler)
			{
				events.lAq(message);
			}
		}
		public virtual void hz(int direction)
		{
			bool noHandler = events == null;
			if (!noHandler)
			{
				events.lAG(direction);
			}
		}
		public virtual void lF(int direction, long bytesTransferred, int percentDone, string text)
		{
			// The progress values go to et unchanged. percentDone is not range checked here.
			bool noHandler = events == null;
			if (!noHandler)
			{
				events.et(direction, bytesTransferred, percentDone, text);
			}
		}
	}
}

#pragma warning restore 1591
