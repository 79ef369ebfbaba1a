/*
 * Holds one RLE client, creates it in the constructor and gives it starting values, then exposes
 * its settings as get/set pairs, some reached through the sub-objects returned by mN(), mT(), bW()
 * and mj(). Integer codes have text twins: one method names the current code, another parses a
 * name and stores it through the integer setter. Byte-array settings accept a whole array, a slice
 * cut by TextByteUtil.S, or text converted first, and RSS objects are built from one of fifteen
 * argument shapes and handed to either YN or dW. Entries of the client.L() and client.SW() lists
 * are reached by index through MM.E. The public virtual event methods at the end forward to the
 * listener held in events.i when one is set.
 */
using System;
namespace kwo170n
{
	/// <summary>
	/// Facade over an RLE instance. Setters rethrow CodedException as FpB, so callers only ever see FpB from
	/// them. Plain getters do not wrap and let CodedException through unchanged.
	/// </summary>
	internal class EYp
		: EYH, Ewa, IDisposable
	{
		/// <summary>
		/// The six codes in this group, 0, 1, 2, 4, 6 and 7, are exactly the codes X() names and
		/// r(string) stores through P; 3 and 5 have no constant here, and X() rejects them.
		/// </summary>
		public const int fdd = 0;

		public const int H = 1;

		public const int c = 2;

		public const int Y = 4;

		public const int fde = 6;

		public const int b = 7;

		/// <summary>
		/// Each of the four groups that follow runs 0 to 3, the range used by the four-name
		/// conversions further down (hG, hR, hZ, LX, mh and their parsers); a stored code outside 0
		/// to 3 makes those naming methods throw.
		/// </summary>
		public const int V = 0;

		public const int e = 1;

		public const int fdf = 2;

		public const int fdg = 3;

		public const int fdh = 0;

		public const int x = 1;

		public const int t = 2;

		public const int n = 3;

		public const int q = 0;

		public const int i = 1;

		public const int fdi = 2;

		public const int fdj = 3;

		public const int fdk = 0;

		public const int fdl = 1;

		public const int W = 2;

		public const int fdm = 3;

		/// <summary>
		/// Stays null if the RLE constructor throws CodedException, and is set back to null by
		/// Dispose; members other than Dispose use it with no null check.
		/// </summary>
		private RLE client;

		/// <summary>
		/// Its field i is the listener; u(listener) replaces it, and each event method reads it at
		/// call time, so a change takes effect on the next event.
		/// </summary>
		private FvC.alk events;

		/// <summary>
		/// Chains with a null listener, so every event method does nothing until u(listener)
		/// supplies one.
		/// </summary>
		public EYp()
			: this((IClientConnectionEvents)null)
		{
		}

		public EYp(IClientConnectionEvents listener)
		{
			// The holder and the listener are set before the try, so they survive even when
			// creating or configuring the client fails.
			events = new FvC.alk();
			client = null;
			events.i = listener;
			// A CodedException from any step lands in the empty catch: the steps after the failing
			// one are skipped, and if RLE's own constructor threw, client stays null.
			try
			{
				// This object is passed as both constructor arguments; it implements EYH and Ewa,
				// and its event methods forward whatever reaches them to the listener.
				client = new RLE(this, this);
				// Starting values go straight to the client, not through the wrapping setters:
				// db(0) is what P stores for "USER_PASSWORD", oZ(0), oJ(0) and of(0) are what ur,
				// tP and tS store for "UNSPECIFIED", YX(3) is what Ej stores for "NONE", and
				// de(60) is what EV would store for 60.
				client.db(0);
				client.dH("");
				client.dC("");
				client.oQ("");
				client.YZ("");
				client.oZ(0);
				client.Yf("");
				client.eJ("");
				client.oJ(0);
				client.xC("");
				client.df("");
				client.dJ("");
				client.dr("");
				client.of(0);
				client.YX(3);
				client.dZ("");
				client.de(60);
			}
			catch (CodedException)
			{
			}
		}

		/// <summary>
		/// A second call finds client null and does nothing, so the client's Dispose runs at most
		/// once per instance.
		/// </summary>
		public void Dispose()
		{
			if (client != null)
			{
				client.Dispose();
				client = null;
			}
		}

		/// <summary>
		/// May be called at any time; passing null stops forwarding, since each event method checks
		/// events.i before using it.
		/// </summary>
		public void u(IClientConnectionEvents listener)
		{
			events.i = listener;
		}

		public bool L()
		{
			return client.DR();
		}

		/// <summary>
		/// Pattern for the setters below: one client call inside try, and a CodedException from it
		/// is handed to the FpB constructor as its argument, so the original is kept; other
		/// exception types pass through unchanged.
		/// </summary>
		public void E(bool value)
		{
			try
			{
				client.oC(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Raw code behind X(); called on its own it does not wrap, so a CodedException from
		/// client.r() leaves unchanged.
		/// </summary>
		public int S()
		{
			return client.r();
		}

		/// <summary>
		/// Maps the current code to its name. A code outside 0, 1, 2, 4, 6, 7 raises CodedException, which
		/// leaves as FpB.
		/// </summary>
		public string X()
		{
			try
			{
				// S() runs inside this try, so a CodedException raised while reading the code is
				// also turned into FpB here, unlike a direct call to S().
				int value = S();
				switch (value)
				{
					case 0:
						return "USER_PASSWORD";
					case 1:
						return "CRAMMD5";
					case 2:
						return "NTLM";
					case 4:
						return "SASLPLAIN";
					case 6:
						return "KERBEROS";
					case 7:
						return "XOAUTH2";
					default:
						// Example: a stored code of 3 or 5 lands here; the message holds the code,
						// and StringConcatProxy.K receives its last two arguments as they stand.
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '¤', 244));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void P(int value)
		{
			try
			{
				client.db(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Null is rejected explicitly before matching. The value passes through ResultColumn.F first, and
		/// only its result is compared with the names. Any unmatched text throws, and that is also
		/// rethrown as FpB.
		/// </summary>
		public void r(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// The as-cast yields null if F returns something other than a string; null matches
				// no case and falls through to the throw below.
				switch (ResultColumn.F<string>(value, 714, '˷') as string)
				{
					case "USER_PASSWORD":
						// Each name goes through P, so the value is stored just as the integer
						// setter would store it; for example "NTLM" becomes P(2) and then
						// client.db(2).
						P(0);
						return;
					case "CRAMMD5":
						P(1);
						return;
					case "NTLM":
						P(2);
						return;
					case "SASLPLAIN":
						P(4);
						return;
					case "KERBEROS":
						P(6);
						return;
					case "XOAUTH2":
						P(7);
						return;
				}
				// The message quotes the caller's original text, not the result of ResultColumn.F.
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ͦ', 848));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string m()
		{
			return client.Sy();
		}

		/// <summary>
		/// Writes client.dH, which the constructor started at empty text; the matching read is m(),
		/// which calls client.Sy().
		/// </summary>
		public void a(string value)
		{
			try
			{
				client.dH(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string P()
		{
			return client.SX();
		}

		/// <summary>
		/// Writes client.dC, also started at empty text by the constructor; P() reads client.SX().
		/// </summary>
		public void Q(string value)
		{
			try
			{
				client.dC(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void m(string value)
		{
			try
			{
				client.@or(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public bool v()
		{
			return client.mI();
		}

		public void w(bool value)
		{
			try
			{
				client.Ft(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string K()
		{
			return client.Dk();
		}

		/// <summary>
		/// Writes client.oQ, which the constructor set to empty text; K() reads client.Dk().
		/// </summary>
		public void S(string value)
		{
			try
			{
				client.oQ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// T and u both go through client.Fe: T passes null, u passes a newly created RLg, so each
		/// call to u hands over a new instance.
		/// </summary>
		public void T()
		{
			try
			{
				client.Fe(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void u()
		{
			try
			{
				client.Fe(new RLg());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// From y to uY, every call goes to the object returned by client.mN(), fetched again on
		/// each call rather than held in a field.
		/// </summary>
		public bool y()
		{
			return client.mN().S();
		}

		public void un(bool value)
		{
			try
			{
				client.mN().w(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int Z()
		{
			return client.mN().m();
		}

		/// <summary>
		/// Same shape as X(): Z() runs inside the try, so codes outside 0 to 3 throw and leave as
		/// FpB; for example code 2 returns SOCKS4.
		/// </summary>
		public string hG()
		{
			try
			{
				int value = this.Z();
				switch (value)
				{
					case 0:
						return "NONE";
					case 1:
						return "TUNNEL";
					case 2:
						return "SOCKS4";
					case 3:
						return "SOCKS5";
					default:
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'U', 5));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void uu(int value)
		{
			try
			{
				client.mN().v(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Parser for hG's names; for example "SOCKS5" calls uu(3), which ends in client.mN().v(3).
		/// Null is rejected before ResultColumn.F is called.
		/// </summary>
		public void ut(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				switch (ResultColumn.F<string>(value, 338, 'ů') as string)
				{
					case "NONE":
						this.uu(0);
						return;
					case "TUNNEL":
						this.uu(1);
						return;
					case "SOCKS4":
						this.uu(2);
						return;
					case "SOCKS5":
						this.uu(3);
						return;
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string hh()
		{
			return client.mN().D();
		}

		public void ud(string value)
		{
			try
			{
				client.mN().u(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string hL()
		{
			return client.mN().B();
		}

		public void uE(string value)
		{
			try
			{
				client.mN().X(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int he()
		{
			return client.mN().y();
		}

		public void uP(int value)
		{
			try
			{
				client.mN().S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string hS()
		{
			return client.mN().C();
		}

		public void uY(string value)
		{
			try
			{
				client.mN().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string hX()
		{
			return client.Se();
		}

		/// <summary>
		/// Writes client.YZ, which the constructor set to empty text; hX reads client.Se().
		/// </summary>
		public void uk(string value)
		{
			try
			{
				client.YZ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public bool hm()
		{
			return client.Sc();
		}

		/// <summary>
		/// hj and hR read client.Dc(), while ur and ux write through client.oZ, which the
		/// constructor set to 0, the code ux stores for "UNSPECIFIED".
		/// </summary>
		public int hj()
		{
			return client.Dc();
		}

		/// <summary>
		/// Priority names. An unknown code raises CodedException, which is rethrown as FpB.
		/// </summary>
		public string hR()
		{
			try
			{
				int value = hj();
				switch (value)
				{
					case 0:
						return "UNSPECIFIED";
					case 1:
						return "HIGH";
					case 2:
						return "NORMAL";
					case 3:
						return "LOW";
					default:
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'ŗ', 263));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void ur(int value)
		{
			try
			{
				client.oZ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Example: "LOW" matches after ResultColumn.F and is stored as ur(3), that is
		/// client.oZ(3); unmatched text reaches the throw and leaves as FpB.
		/// </summary>
		public void ux(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				switch (ResultColumn.F<string>(value, 893, '̀') as string)
				{
					case "UNSPECIFIED":
						ur(0);
						return;
					case "HIGH":
						ur(1);
						return;
					case "NORMAL":
						ur(2);
						return;
					case "LOW":
						ur(3);
						return;
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string hn()
		{
			return client.C();
		}

		public string hq()
		{
			return client.bo();
		}

		public void uI(string value)
		{
			try
			{
				client.dn(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int hP()
		{
			return client.SG();
		}

		public void ua(int value)
		{
			try
			{
				client.YQ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string hF()
		{
			return client.So();
		}

		/// <summary>
		/// Writes client.Yf, started at empty text by the constructor; hF reads client.So().
		/// </summary>
		public void uF(string value)
		{
			try
			{
				client.Yf(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public byte[] hv()
		{
			return client.Sb();
		}

		/// <summary>
		/// Three ways to set the same value through client.eH: a whole array here, a slice in
		/// S(buffer, offset, count), or text converted by Rij.T in uQ.
		/// </summary>
		public void uG(byte[] value)
		{
			try
			{
				client.eH(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Only the count bytes starting at offset are taken, through TextByteUtil.S, before being passed to
		/// eH. For example, offset 2 and count 3 take buffer[2..4].
		/// </summary>
		public void S(byte[] buffer, int offset, int count)
		{
			try
			{
				client.eH(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// client.bl() is read at the moment of the call and passed to Rij.T together with the
		/// text; only the converted bytes reach eH.
		/// </summary>
		public void uQ(string value)
		{
			try
			{
				client.eH(Rij.T(value, client.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string hK()
		{
			return client.Su();
		}

		public void um(string value)
		{
			try
			{
				client.dQ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Entry count of client.L(), computed by aR.O; uh, r(int, string), uw and D reach entries
		/// of the same list through MM.E.
		/// </summary>
		public int hI()
		{
			return aR.O<System.Collections.ArrayList>(client.L(), 'Ǭ', 'Ɖ');
		}

		/// <summary>
		/// The index is resolved by MM.E, and the element is cast to RLj. Getters do not wrap
		/// failures; setters wrap only CodedException.
		/// </summary>
		public string uh(int index)
		{
			return ((RLj)MM.E<System.Collections.ArrayList>(client.L(), index, 718, 704)).T();
		}

		/// <summary>
		/// Writes into the RLj entry that MM.E returns for index, the same lookup uh and uw use;
		/// the list itself is passed to MM.E, not replaced.
		/// </summary>
		public void r(int index, string value)
		{
			try
			{
				((RLj)MM.E<System.Collections.ArrayList>(client.L(), index, 629, 635)).T(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string uw(int index)
		{
			return ((RLj)MM.E<System.Collections.ArrayList>(client.L(), index, 584, 582)).v();
		}

		public void D(int index, string value)
		{
			try
			{
				((RLj)MM.E<System.Collections.ArrayList>(client.L(), index, 637, 627)).f(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string ho()
		{
			return client.u();
		}

		public string hd()
		{
			return client.Dj();
		}

		public void uj(string value)
		{
			try
			{
				client.xr(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// From uo to hu, calls reach client.SW() with no try, so a CodedException passes through
		/// unchanged. uo hands the list and count to RHn.j; hc hands the list to RXH.a.
		/// </summary>
		public void uo(int count)
		{
			RHn.j<System.Collections.ArrayList>(client.SW(), count, 730, '˓');
		}

		public void hc()
		{
			RXH.a<System.Collections.ArrayList>(client.SW(), 360, 276);
		}

		/// <summary>
		/// hT, uS and B each hand ListAddProxy.R the list and one new RpQ, built with no arguments,
		/// with a name, or with a name and number; for example B("x", 5) passes new RpQ("x", 5).
		/// </summary>
		public void hT()
		{
			ListAddProxy.R<object, System.Collections.ArrayList>(client.SW(), new RpQ(), 942, 973);
		}

		public void uS(string name)
		{
			ListAddProxy.R<object, System.Collections.ArrayList>(client.SW(), new RpQ(name), 470, 437);
		}

		public void B(string name, int number)
		{
			ListAddProxy.R<object, System.Collections.ArrayList>(client.SW(), new RpQ(name, number), 940, 975);
		}

		/// <summary>
		/// Entry count of client.SW(), through aR.O; the index methods that follow read and write
		/// RpQ entries of that list.
		/// </summary>
		public int hu()
		{
			return aR.O<System.Collections.ArrayList>(client.SW(), 'ƨ', 'Ǎ');
		}

		/// <summary>
		/// Getters for SW() entries cast the MM.E result to RpQ and have no try at all, so any
		/// exception from the lookup or the cast leaves unchanged.
		/// </summary>
		public string uV(int index)
		{
			return ((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 737, 751)).Q();
		}

		/// <summary>
		/// Index setters for SW() entries. Only CodedException is converted to FpB; a failed cast to RpQ or an
		/// index failure is not.
		/// </summary>
		public void y(int index, string value)
		{
			try
			{
				((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 313, 311)).Q(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string ul(int index)
		{
			return ((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 717, 707)).i();
		}

		public void m(int index, string value)
		{
			try
			{
				((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 483, 493)).f(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string uc(int index)
		{
			return ((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 809, 807)).u();
		}

		public void C(int index, string value)
		{
			try
			{
				((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 148, 154)).v(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// ub and g handle the entry's integer through L() and N(int), unlike the string pairs
		/// above them.
		/// </summary>
		public int ub(int index)
		{
			return ((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 440, 438)).L();
		}

		public void g(int index, int value)
		{
			try
			{
				((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 927, 913)).N(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string hW()
		{
			return client.Sm();
		}

		/// <summary>
		/// Writes client.eJ, which the constructor started at empty text; hW reads client.Sm().
		/// </summary>
		public void uz(string value)
		{
			try
			{
				client.eJ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string hA()
		{
			return client.sb();
		}

		public void tu(string value)
		{
			try
			{
				client.er(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string hb()
		{
			return client.Sq();
		}

		public void tE(string value)
		{
			try
			{
				client.YJ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// hy and hZ read client.DD(); tP and tr write client.oJ, which the constructor set to 0,
		/// the code tr stores for "UNSPECIFIED".
		/// </summary>
		public int hy()
		{
			return client.DD();
		}

		/// <summary>
		/// NORMAL is code 1 in this mapping but code 2 in hR, so the two name sets cannot be
		/// swapped for one another.
		/// </summary>
		public string hZ()
		{
			try
			{
				int value = hy();
				switch (value)
				{
					case 0:
						return "UNSPECIFIED";
					case 1:
						return "NORMAL";
					case 2:
						return "URGENT";
					case 3:
						return "NON_URGENT";
					default:
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '˿', 687));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void tP(int value)
		{
			try
			{
				client.oJ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Example: "NON_URGENT" becomes tP(3), that is client.oJ(3); null is rejected before any
		/// matching.
		/// </summary>
		public void tr(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				switch (ResultColumn.F<string>(value, 151, 'ª') as string)
				{
					case "UNSPECIFIED":
						tP(0);
						return;
					case "NORMAL":
						tP(1);
						return;
					case "URGENT":
						tP(2);
						return;
					case "NON_URGENT":
						tP(3);
						return;
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string LG()
		{
			return client.DW();
		}

		/// <summary>
		/// Writes client.xC, which the constructor set to empty text; LG reads client.DW().
		/// </summary>
		public void ta(string value)
		{
			try
			{
				client.xC(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Lh()
		{
			return client.SL();
		}

		/// <summary>
		/// tQ, tm and tw write client.df, client.dJ and client.dr, all started at empty text by the
		/// constructor, and Lh, LL and Le read SL, SN and ST.
		/// </summary>
		public void tQ(string value)
		{
			try
			{
				client.df(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string LL()
		{
			return client.SN();
		}

		public void tm(string value)
		{
			try
			{
				client.dJ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Le()
		{
			return client.ST();
		}

		public void tw(string value)
		{
			try
			{
				client.dr(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// LS and LX read client.DA(); tS and dn write client.of. For example a stored 3 reads as
		/// COMPANY_CONFIDENTIAL, and dn("PRIVATE") stores tS(2).
		/// </summary>
		public int LS()
		{
			return client.DA();
		}

		public string LX()
		{
			try
			{
				int value = this.LS();
				switch (value)
				{
					case 0:
						return "UNSPECIFIED";
					case 1:
						return "PERSONAL";
					case 2:
						return "PRIVATE";
					case 3:
						return "COMPANY_CONFIDENTIAL";
					default:
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'ϊ', 922));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void tS(int value)
		{
			try
			{
				client.of(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void dn(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				switch (ResultColumn.F<string>(value, 794, '̧') as string)
				{
					case "UNSPECIFIED":
						tS(0);
						return;
					case "PERSONAL":
						tS(1);
						return;
					case "PRIVATE":
						tS(2);
						return;
					case "COMPANY_CONFIDENTIAL":
						tS(3);
						return;
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Lm through g(int, byte[], string, byte[], bool) all end in client.YN: Lm passes null,
		/// and each of the others builds a new RSS from whichever arguments that overload takes.
		/// </summary>
		public void Lm()
		{
			try
			{
				client.YN(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Lj()
		{
			try
			{
				client.YN(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void du(bool option)
		{
			try
			{
				client.YN(new RSS(option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void dt(string encoded)
		{
			try
			{
				client.YN(new RSS(encoded));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void S(string encoded, bool option)
		{
			try
			{
				client.YN(new RSS(encoded, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void dd(byte[] encoded)
		{
			try
			{
				// A byte-array argument goes through ndF.T and is cast back to byte[] before RSS
				// receives it; a null argument skips ndF.T and reaches RSS as null.
				client.YN(new RSS(encoded != null ? (byte[])ndF.T<Array>(encoded, '́', 'ͻ') : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void J(byte[] encoded, bool option)
		{
			try
			{
				client.YN(new RSS(encoded != null ? (byte[])ndF.T<Array>(encoded, 'ʑ', 'ʫ') : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Overloads with storeType combine a string or byte[] store with a string subject or
		/// byte[] encoded value, each with or without option, and pass storeType to RSS as given.
		/// </summary>
		public void K(int storeType, string store, string storePassword, string subject)
		{
			try
			{
				client.YN(new RSS(storeType, store, storePassword, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void v(int storeType, string store, string storePassword, string subject, bool option)
		{
			try
			{
				client.YN(new RSS(storeType, store, storePassword, subject, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void m(int storeType, string store, string storePassword, byte[] encoded)
		{
			try
			{
				client.YN(new RSS(storeType, store, storePassword, encoded != null ? (byte[])ndF.T<Array>(encoded, 'ɛ', 'ɡ') : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void O(int storeType, string store, string storePassword, byte[] encoded, bool option)
		{
			try
			{
				client.YN(new RSS(storeType, store, storePassword, encoded != null ? (byte[])ndF.T<Array>(encoded, '˛', 'ˡ') : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void f(int storeType, byte[] store, string storePassword, string subject)
		{
			try
			{
				client.YN(new RSS(storeType, store != null ? (byte[])ndF.T<Array>(store, 'ɉ', 'ɳ') : null, storePassword, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void F(int storeType, byte[] store, string storePassword, string subject, bool option)
		{
			try
			{
				client.YN(new RSS(storeType, store != null ? (byte[])ndF.T<Array>(store, '7', '\r') : null, storePassword, subject, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void C(int storeType, byte[] store, string storePassword, byte[] encoded)
		{
			try
			{
				client.YN(new RSS(storeType, store != null ? (byte[])ndF.T<Array>(store, 'ʿ', 'ʅ') : null, storePassword, encoded != null ? (byte[])ndF.T<Array>(encoded, 'Č', 'Ķ') : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void g(int storeType, byte[] store, string storePassword, byte[] encoded, bool option)
		{
			try
			{
				client.YN(new RSS(storeType, store != null ? (byte[])ndF.T<Array>(store, 'ʴ', 'ʎ') : null, storePassword, encoded != null ? (byte[])ndF.T<Array>(encoded, '̆', '̼') : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// From LR to eT, every call goes to the object returned by client.mT(), fetched anew each
		/// time. The bW() group (eZ to Sy) and the mj() group (XG to XZ) call the same members in
		/// the same order on their own objects.
		/// </summary>
		public string LR()
		{
			return client.mT().DH();
		}

		public byte[] Ln()
		{
			return client.mT().S();
		}

		/// <summary>
		/// Array form of the a(byte[]) setter: the array passes through ndF.T first, while the
		/// slice form below hands TextByteUtil.S's result over directly.
		/// </summary>
		public void dE(byte[] value)
		{
			try
			{
				client.mT().a(value != null ? (byte[])ndF.T<Array>(value, '̓', '̩') : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Takes count bytes from offset via TextByteUtil.S, as in the other buffer overloads.
		/// </summary>
		public void D(byte[] buffer, int offset, int count)
		{
			try
			{
				client.mT().a(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// The text is converted to bytes with TextByteUtil.HP before it is stored.
		/// </summary>
		public void dP(string value)
		{
			try
			{
				client.mT().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Lq()
		{
			return client.mT().DR();
		}

		public string LP()
		{
			return client.mT().Dw();
		}

		public void dY(string value)
		{
			try
			{
				client.mT().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string LF()
		{
			return client.mT().Ac();
		}

		public string Lv()
		{
			return client.mT().DP();
		}

		public string LK()
		{
			return client.mT().DI();
		}

		public bool LI()
		{
			return client.mT().Do();
		}

		public string Lo()
		{
			return client.mT().Dn();
		}

		public string Ld()
		{
			return client.mT().Dl();
		}

		public string Lc()
		{
			return client.mT().Dz();
		}

		public void dk(string value)
		{
			try
			{
				client.mT().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int LT()
		{
			return client.mT().AF();
		}

		public string Lu()
		{
			return client.mT().AD();
		}

		public string LW()
		{
			return client.mT().AA();
		}

		public byte[] LA()
		{
			return client.mT().J();
		}

		/// <summary>
		/// The O(byte[]) setter accepts the same three input forms as a above: array through ndF.T,
		/// slice through TextByteUtil.S, text through TextByteUtil.HP.
		/// </summary>
		public void dr(byte[] value)
		{
			try
			{
				client.mT().O(value != null ? (byte[])ndF.T<Array>(value, 'Ơ', 'ƚ') : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void v(byte[] buffer, int offset, int count)
		{
			try
			{
				client.mT().O(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void dx(string value)
		{
			try
			{
				client.mT().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Lb()
		{
			return client.mT().P();
		}

		public void dI(string value)
		{
			try
			{
				client.mT().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Ly reads Q(); LZ names codes 0 to 17, and da and dF write them through H. Example:
		/// dF("PPKBLOB") stores da(15), and a stored 15 reads back as PPKBLOB.
		/// </summary>
		public int Ly()
		{
			return client.mT().Q();
		}

		public string LZ()
		{
			try
			{
				int value = Ly();
				switch (value)
				{
					case 0:
						return "USER";
					case 1:
						return "MACHINE";
					case 2:
						return "PFXFILE";
					case 3:
						return "PFXBLOB";
					case 4:
						return "JKSFILE";
					case 5:
						return "JKSBLOB";
					case 6:
						return "PEMKEY_FILE";
					case 7:
						return "PEMKEY_BLOB";
					case 8:
						return "PUBLIC_KEY_FILE";
					case 9:
						return "PUBLIC_KEY_BLOB";
					case 10:
						return "SSHPUBLIC_KEY_BLOB";
					case 11:
						return "P7BFILE";
					case 12:
						return "P7BBLOB";
					case 13:
						return "SSHPUBLIC_KEY_FILE";
					case 14:
						return "PPKFILE";
					case 15:
						return "PPKBLOB";
					case 16:
						return "XMLFILE";
					case 17:
						return "XMLBLOB";
					default:
						// Any code below 0 or above 17 arrives here and leaves as FpB.
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '\u0085', 213));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void da(int value)
		{
			try
			{
				client.mT().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void dF(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Only the 18 exact names listed match the result of ResultColumn.F; anything else
				// reaches the throw after the switch.
				switch (ResultColumn.F<string>(value, 924, 'Ρ') as string)
				{
					case "USER":
						this.da(0);
						return;
					case "MACHINE":
						this.da(1);
						return;
					case "PFXFILE":
						this.da(2);
						return;
					case "PFXBLOB":
						this.da(3);
						return;
					case "JKSFILE":
						this.da(4);
						return;
					case "JKSBLOB":
						this.da(5);
						return;
					case "PEMKEY_FILE":
						this.da(6);
						return;
					case "PEMKEY_BLOB":
						this.da(7);
						return;
					case "PUBLIC_KEY_FILE":
						this.da(8);
						return;
					case "PUBLIC_KEY_BLOB":
						this.da(9);
						return;
					case "SSHPUBLIC_KEY_BLOB":
						this.da(10);
						return;
					case "P7BFILE":
						this.da(11);
						return;
					case "P7BBLOB":
						this.da(12);
						return;
					case "SSHPUBLIC_KEY_FILE":
						this.da(13);
						return;
					case "PPKFILE":
						this.da(14);
						return;
					case "PPKBLOB":
						this.da(15);
						return;
					case "XMLFILE":
						this.da(16);
						return;
					case "XMLBLOB":
						this.da(17);
						return;
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'π', 1014));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string eL()
		{
			return client.mT().DG();
		}

		public void dG(string value)
		{
			try
			{
				client.mT().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string eS()
		{
			return client.mT().Du();
		}

		public string eX()
		{
			return client.mT().Au();
		}

		public string em()
		{
			return client.mT().AX();
		}

		public string eP()
		{
			return client.mT().Ae();
		}

		public string ev()
		{
			return client.mT().AK();
		}

		public void dQ(string value)
		{
			try
			{
				client.mT().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int eK()
		{
			return client.mT().Aw();
		}

		public void dm(int value)
		{
			try
			{
				client.mT().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string eT()
		{
			return client.mT().Ay();
		}

		/// <summary>
		/// eu to X(int, byte[], string, byte[], bool) mirror the YN overloads one for one but pass
		/// their result to client.dW; eu passes null.
		/// </summary>
		public void eu()
		{
			try
			{
				client.dW(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void ey()
		{
			try
			{
				client.dW(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void dh(bool option)
		{
			try
			{
				client.dW(new RSS(option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void dw(string encoded)
		{
			try
			{
				client.dW(new RSS(encoded));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void f(string encoded, bool option)
		{
			try
			{
				client.dW(new RSS(encoded, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void dj(byte[] encoded)
		{
			try
			{
				// As with the YN overloads, a non-null array goes through ndF.T and a null one
				// reaches RSS as null.
				client.dW(new RSS(encoded != null ? (byte[])ndF.T<Array>(encoded, 'ʹ', '͎') : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Q(byte[] encoded, bool option)
		{
			try
			{
				client.dW(new RSS(encoded != null ? (byte[])ndF.T<Array>(encoded, 't', 'N') : null, option));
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
				client.dW(new RSS(storeType, store, storePassword, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void M(int storeType, string store, string storePassword, string subject, bool option)
		{
			try
			{
				client.dW(new RSS(storeType, store, storePassword, subject, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void v(int storeType, string store, string storePassword, byte[] encoded)
		{
			try
			{
				client.dW(new RSS(storeType, store, storePassword, encoded != null ? (byte[])ndF.T<Array>(encoded, 'Φ', 'Μ') : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void h(int storeType, string store, string storePassword, byte[] encoded, bool option)
		{
			try
			{
				client.dW(new RSS(storeType, store, storePassword, encoded != null ? (byte[])ndF.T<Array>(encoded, 'Ȕ', 'Ȯ') : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void O(int storeType, byte[] store, string storePassword, string subject)
		{
			try
			{
				client.dW(new RSS(storeType, store != null ? (byte[])ndF.T<Array>(store, 'ʑ', 'ʫ') : null, storePassword, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void u(int storeType, byte[] store, string storePassword, string subject, bool option)
		{
			try
			{
				client.dW(new RSS(storeType, store != null ? (byte[])ndF.T<Array>(store, 'Ʒ', 'ƍ') : null, storePassword, subject, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void L(int storeType, byte[] store, string storePassword, byte[] encoded)
		{
			try
			{
				client.dW(new RSS(storeType, store != null ? (byte[])ndF.T<Array>(store, 'é', 'Ó') : null, storePassword, encoded != null ? (byte[])ndF.T<Array>(encoded, 'õ', 'Ï') : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void X(int storeType, byte[] store, string storePassword, byte[] encoded, bool option)
		{
			try
			{
				client.dW(new RSS(storeType, store != null ? (byte[])ndF.T<Array>(store, 'Δ', 'ή') : null, storePassword, encoded != null ? (byte[])ndF.T<Array>(encoded, 'Ͱ', '͊') : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// bW() group, with the same call sequence as the mT() group; its code and name pair is
		/// SI/So, written back through En and Eu.
		/// </summary>
		public string eZ()
		{
			return client.bW().DH();
		}

		public byte[] SG()
		{
			return client.bW().S();
		}

		public void @do(byte[] value)
		{
			try
			{
				client.bW().a(value != null ? (byte[])ndF.T<Array>(value, '˾', '˄') : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void T(byte[] buffer, int offset, int count)
		{
			try
			{
				client.bW().a(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void dS(string value)
		{
			try
			{
				client.bW().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Sh()
		{
			return client.bW().DR();
		}

		public string SL()
		{
			return client.bW().Dw();
		}

		public void dV(string value)
		{
			try
			{
				client.bW().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Se()
		{
			return client.bW().Ac();
		}

		public string SS()
		{
			return client.bW().DP();
		}

		public string SX()
		{
			return client.bW().DI();
		}

		public bool Sm()
		{
			return client.bW().Do();
		}

		public string Sj()
		{
			return client.bW().Dn();
		}

		public string SR()
		{
			return client.bW().Dl();
		}

		public string Sn()
		{
			return client.bW().Dz();
		}

		public void dl(string value)
		{
			try
			{
				client.bW().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int Sq()
		{
			return client.bW().AF();
		}

		public string SP()
		{
			return client.bW().AD();
		}

		public string SF()
		{
			return client.bW().AA();
		}

		public byte[] Sv()
		{
			return client.bW().J();
		}

		public void dc(byte[] value)
		{
			try
			{
				client.bW().O(value != null ? (byte[])ndF.T<Array>(value, 'Ǣ', 'ǘ') : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void X(byte[] buffer, int offset, int count)
		{
			try
			{
				client.bW().O(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void db(string value)
		{
			try
			{
				client.bW().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string SK()
		{
			return client.bW().P();
		}

		public void dz(string value)
		{
			try
			{
				client.bW().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int SI()
		{
			return client.bW().Q();
		}

		public string So()
		{
			try
			{
				// Read inside the try, so a CodedException from client.bW().Q() also leaves as
				// FpB.
				int value = SI();
				switch (value)
				{
					case 0:
						return "USER";
					case 1:
						return "MACHINE";
					case 2:
						return "PFXFILE";
					case 3:
						return "PFXBLOB";
					case 4:
						return "JKSFILE";
					case 5:
						return "JKSBLOB";
					case 6:
						return "PEMKEY_FILE";
					case 7:
						return "PEMKEY_BLOB";
					case 8:
						return "PUBLIC_KEY_FILE";
					case 9:
						return "PUBLIC_KEY_BLOB";
					case 10:
						return "SSHPUBLIC_KEY_BLOB";
					case 11:
						return "P7BFILE";
					case 12:
						return "P7BBLOB";
					case 13:
						return "SSHPUBLIC_KEY_FILE";
					case 14:
						return "PPKFILE";
					case 15:
						return "PPKBLOB";
					case 16:
						return "XMLFILE";
					case 17:
						return "XMLBLOB";
					default:
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'ù', 169));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void En(int value)
		{
			try
			{
				client.bW().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Eu(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Example: "JKSFILE" matches and becomes En(4), that is client.bW().H(4).
				switch (ResultColumn.F<string>(value, 654, 'ʳ') as string)
				{
					case "USER":
						this.En(0);
						return;
					case "MACHINE":
						this.En(1);
						return;
					case "PFXFILE":
						this.En(2);
						return;
					case "PFXBLOB":
						this.En(3);
						return;
					case "JKSFILE":
						this.En(4);
						return;
					case "JKSBLOB":
						this.En(5);
						return;
					case "PEMKEY_FILE":
						this.En(6);
						return;
					case "PEMKEY_BLOB":
						this.En(7);
						return;
					case "PUBLIC_KEY_FILE":
						this.En(8);
						return;
					case "PUBLIC_KEY_BLOB":
						this.En(9);
						return;
					case "SSHPUBLIC_KEY_BLOB":
						this.En(10);
						return;
					case "P7BFILE":
						this.En(11);
						return;
					case "P7BBLOB":
						this.En(12);
						return;
					case "SSHPUBLIC_KEY_FILE":
						this.En(13);
						return;
					case "PPKFILE":
						this.En(14);
						return;
					case "PPKBLOB":
						this.En(15);
						return;
					case "XMLFILE":
						this.En(16);
						return;
					case "XMLBLOB":
						this.En(17);
						return;
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'Κ', 940));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Sd()
		{
			return client.bW().DG();
		}

		public void Et(string value)
		{
			try
			{
				client.bW().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Sc()
		{
			return client.bW().Du();
		}

		public string ST()
		{
			return client.bW().Au();
		}

		public string Su()
		{
			return client.bW().AX();
		}

		public string SW()
		{
			return client.bW().Ae();
		}

		public string SA()
		{
			return client.bW().AK();
		}

		public void Ed(string value)
		{
			try
			{
				client.bW().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int Sb()
		{
			return client.bW().Aw();
		}

		public void EE(int value)
		{
			try
			{
				client.bW().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Sy()
		{
			return client.bW().Ay();
		}

		public bool SZ()
		{
			return client.bZ();
		}

		/// <summary>
		/// Writes through client.YD; SZ reads client.bZ().
		/// </summary>
		public void EP(bool value)
		{
			try
			{
				client.YD(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// mj() group, with the same call sequence as the mT() and bW() groups; its code pair is
		/// Xo/Xd, written back through EG and EQ.
		/// </summary>
		public string XG()
		{
			return client.mj().DH();
		}

		public byte[] Xh()
		{
			return client.mj().S();
		}

		public void EY(byte[] value)
		{
			try
			{
				client.mj().a(value != null ? (byte[])ndF.T<Array>(value, '˅', '˿') : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void y(byte[] buffer, int offset, int count)
		{
			try
			{
				client.mj().a(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Ek(string value)
		{
			try
			{
				client.mj().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string XL()
		{
			return client.mj().DR();
		}

		public string Xe()
		{
			return client.mj().Dw();
		}

		public void Er(string value)
		{
			try
			{
				client.mj().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string XS()
		{
			return client.mj().Ac();
		}

		public string XX()
		{
			return client.mj().DP();
		}

		public string Xm()
		{
			return client.mj().DI();
		}

		public bool Xj()
		{
			return client.mj().Do();
		}

		public string XR()
		{
			return client.mj().Dn();
		}

		public string Xn()
		{
			return client.mj().Dl();
		}

		public string Xq()
		{
			return client.mj().Dz();
		}

		public void Ex(string value)
		{
			try
			{
				client.mj().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int XP()
		{
			return client.mj().AF();
		}

		public string XF()
		{
			return client.mj().AD();
		}

		public string Xv()
		{
			return client.mj().AA();
		}

		public byte[] XK()
		{
			return client.mj().J();
		}

		public void EI(byte[] value)
		{
			try
			{
				client.mj().O(value != null ? (byte[])ndF.T<Array>(value, 'Ĭ', 'Ė') : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void N(byte[] buffer, int offset, int count)
		{
			try
			{
				client.mj().O(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Ea(string value)
		{
			try
			{
				client.mj().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string XI()
		{
			return client.mj().P();
		}

		public void EF(string value)
		{
			try
			{
				client.mj().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int Xo()
		{
			return client.mj().Q();
		}

		public string Xd()
		{
			try
			{
				int value = Xo();
				switch (value)
				{
					case 0:
						return "USER";
					case 1:
						return "MACHINE";
					case 2:
						return "PFXFILE";
					case 3:
						return "PFXBLOB";
					case 4:
						return "JKSFILE";
					case 5:
						return "JKSBLOB";
					case 6:
						return "PEMKEY_FILE";
					case 7:
						return "PEMKEY_BLOB";
					case 8:
						return "PUBLIC_KEY_FILE";
					case 9:
						return "PUBLIC_KEY_BLOB";
					case 10:
						return "SSHPUBLIC_KEY_BLOB";
					case 11:
						return "P7BFILE";
					case 12:
						return "P7BBLOB";
					case 13:
						return "SSHPUBLIC_KEY_FILE";
					case 14:
						return "PPKFILE";
					case 15:
						return "PPKBLOB";
					case 16:
						return "XMLFILE";
					case 17:
						return "XMLBLOB";
					default:
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '\u0094', 196));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void EG(int value)
		{
			try
			{
				client.mj().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void EQ(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Same 18 names as dF and Eu; for example "XMLFILE" becomes EG(16), that is
				// client.mj().H(16).
				switch (ResultColumn.F<string>(value, 27, '&') as string)
				{
					case "USER":
						EG(0);
						return;
					case "MACHINE":
						EG(1);
						return;
					case "PFXFILE":
						EG(2);
						return;
					case "PFXBLOB":
						EG(3);
						return;
					case "JKSFILE":
						EG(4);
						return;
					case "JKSBLOB":
						EG(5);
						return;
					case "PEMKEY_FILE":
						EG(6);
						return;
					case "PEMKEY_BLOB":
						EG(7);
						return;
					case "PUBLIC_KEY_FILE":
						EG(8);
						return;
					case "PUBLIC_KEY_BLOB":
						EG(9);
						return;
					case "SSHPUBLIC_KEY_BLOB":
						EG(10);
						return;
					case "P7BFILE":
						EG(11);
						return;
					case "P7BBLOB":
						EG(12);
						return;
					case "SSHPUBLIC_KEY_FILE":
						EG(13);
						return;
					case "PPKFILE":
						EG(14);
						return;
					case "PPKBLOB":
						EG(15);
						return;
					case "XMLFILE":
						EG(16);
						return;
					case "XMLBLOB":
						EG(17);
						return;
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ɤ', 594));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Xc()
		{
			return client.mj().DG();
		}

		public void Em(string value)
		{
			try
			{
				client.mj().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string XT()
		{
			return client.mj().Du();
		}

		public string Xu()
		{
			return client.mj().Au();
		}

		public string XW()
		{
			return client.mj().AX();
		}

		public string XA()
		{
			return client.mj().Ae();
		}

		public string Xb()
		{
			return client.mj().AK();
		}

		public void Eh(string value)
		{
			try
			{
				client.mj().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int Xy()
		{
			return client.mj().Aw();
		}

		public void Ew(int value)
		{
			try
			{
				client.mj().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string XZ()
		{
			return client.mj().Ay();
		}

		/// <summary>
		/// mG reads client.br(); Ej writes through client.YX, which the constructor set to 3, the
		/// code Eo stores for "NONE" and mh names NONE.
		/// </summary>
		public int mG()
		{
			return client.br();
		}

		public string mh()
		{
			try
			{
				int value = mG();
				switch (value)
				{
					case 0:
						return "AUTOMATIC";
					case 1:
						return "IMPLICIT";
					case 2:
						return "EXPLICIT";
					case 3:
						return "NONE";
					default:
						// Codes outside 0 to 3 reach this throw and leave as FpB.
						throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '5', 101));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Ej(int value)
		{
			try
			{
				client.YX(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Eo(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				switch (ResultColumn.F<string>(value, 746, '˗') as string)
				{
					case "AUTOMATIC":
						this.Ej(0);
						return;
					case "IMPLICIT":
						this.Ej(1);
						return;
					case "EXPLICIT":
						this.Ej(2);
						return;
					case "NONE":
						this.Ej(3);
						return;
				}
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string mL()
		{
			return client.Sh();
		}

		/// <summary>
		/// Writes client.dZ, which the constructor set to empty text; mL reads client.Sh().
		/// </summary>
		public void ES(string value)
		{
			try
			{
				client.dZ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// The client is viewed as RdS for this read, which is not wrapped; EV writes through
		/// client.de, which the constructor set to 60.
		/// </summary>
		public int me()
		{
			return ((RdS)client).H();
		}

		public void EV(int value)
		{
			try
			{
				client.de(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string mS()
		{
			return client.Sv();
		}

		public void El(string value)
		{
			try
			{
				client.YH(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Called through the ComponentCore view of the client, and returns that call's result.
		/// </summary>
		public string Ec(string value)
		{
			try
			{
				return ((ComponentCore)client).m(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// From mX to Pt, each method makes one client call inside try and converts a
		/// CodedException to FpB; no client state is checked first.
		/// </summary>
		public void mX()
		{
			try
			{
				client.D();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void mm()
		{
			try
			{
				client.v();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void mj()
		{
			try
			{
				client.tP();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Eb(string value)
		{
			try
			{
				client.r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void mR()
		{
			try
			{
				client.bx();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Ez(string value)
		{
			try
			{
				client.C(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Returns what client.H gives back for value, with the same FpB conversion as the void
		/// actions.
		/// </summary>
		public string Pn(string value)
		{
			try
			{
				return client.H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void mn()
		{
			try
			{
				client.bp();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void mq()
		{
			try
			{
				client.T();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void mP()
		{
			try
			{
				client.sd();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void mF()
		{
			try
			{
				client.X();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void mv()
		{
			try
			{
				client.y();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void mK()
		{
			try
			{
				client.N();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// The stream is cast to StreamWrapperBase. A stream of another type fails with InvalidCastException,
		/// which is not converted to FpB.
		/// </summary>
		public void Pu(System.IO.Stream stream)
		{
			try
			{
				client.f((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Pt(string value)
		{
			try
			{
				client.J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		/// <summary>
		/// Event methods from here on read events.i on each call and forward their arguments
		/// unchanged; with no listener set, the event is dropped. Being virtual, a subclass can
		/// override them.
		/// </summary>
		public virtual void ec(string name, int code, string description)
		{
			if (events.i != null)
			{
				events.i.eh(name, code, description);
			}
		}

		public virtual void nz(int direction)
		{
			if (events.i != null)
			{
				events.i.op(direction);
			}
		}

		public virtual void IF(int code, string description)
		{
			if (events.i != null)
			{
				events.i.Rd(code, description);
			}
		}

		public virtual void nF(string text)
		{
			if (events.i != null)
			{
				events.i.on(text);
			}
		}

		public virtual void IM(int code, string description)
		{
			if (events.i != null)
			{
				events.i.Rj(code, description);
			}
		}

		/// <summary>
		/// accept is the same array object the caller passed, so anything the listener writes into
		/// it is visible to the caller afterwards; with no listener its contents are left as they
		/// were.
		/// </summary>
		public virtual void j(byte[] certificate, string subject, string issuer, string status, bool[] accept)
		{
			if (events.i != null)
			{
				events.i.ll(certificate, subject, issuer, status, accept);
			}
		}

		public virtual void nU(string text)
		{
			if (events.i != null)
			{
				events.i.oo(text);
			}
		}

		public virtual void nV(int direction)
		{
			if (events.i != null)
			{
				events.i.oq(direction);
			}
		}

		/// <summary>
		/// direction, bytesTransferred and percentDone reach eM as received; no range check is made
		/// on percentDone here.
		/// </summary>
		public virtual void eI(int direction, long bytesTransferred, int percentDone)
		{
			if (events.i != null)
			{
				events.i.eM(direction, bytesTransferred, percentDone);
			}
		}
	}
}
