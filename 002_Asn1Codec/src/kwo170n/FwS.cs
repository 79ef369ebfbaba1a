/*
 * Exposes one RZC instance, held in inner, through flat methods that reach it directly or through
 * the object returned by inner.vd, vF, vO, vt, vA or vg. Byte data for most targets arrives in
 * three forms: a whole array, a buffer range passed through TextByteUtil.S, or a string passed
 * through TextByteUtil.HP or Rij.T. Paired methods convert integer codes and names both ways, as
 * OV with Oi and tP, or OA with Os and tQ. Listener callbacks pz and nA forward to whatever
 * listener listenerHolder holds at that moment. inner is usable only between a successful
 * constructor and Dispose.
 */
using System;
using System.IO;

namespace kwo170n
{
	/// <summary>
	/// Wraps a single RZC instance. Setters and actions catch CodedException and rethrow it as an FpO built
	/// from the original. Most plain getters have no handler, so an CodedException raised by one of them
	/// reaches the caller unchanged. Whole-array arguments are cloned before they are handed on, so
	/// a caller can reuse its buffer afterwards.
	/// </summary>
	internal class FwS : FEd, IDisposable
	{
		/// <summary>
		/// Nine constants, x through q, hold 0 to 8 in order, and no method in this class reads
		/// them. Their range matches the codes Os names and tQ passes to tr, but nothing here ties
		/// the two together.
		/// </summary>
		public const int x = 0;

		public const int jrm = 1;

		public const int k = 2;

		public const int F = 3;

		public const int s = 4;

		public const int jrn = 5;

		public const int n = 6;

		public const int U = 7;

		public const int q = 8;

		/// <summary>
		/// The wrapped instance. It is null if RZC's constructor threw, and again after Dispose. In
		/// either case every method that dereferences it fails with NullReferenceException, which
		/// the CodedException handlers do not catch, so that failure is not turned into FpO.
		/// </summary>
		private RZC inner;

		/// <summary>
		/// Holds the current listener in its t field. It is created before the constructor's try
		/// and never reassigned, so pz and nA can read t without checking the holder itself for
		/// null.
		/// </summary>
		private NamedTreeNode.R listenerHolder;

		/// <summary>
		/// Passes a null listener, so pz and nA do nothing until P stores one.
		/// </summary>
		public FwS() : this(null)
		{
		}

		/// <summary>
		/// Builds inner with this object passed for both arguments, then gives it a fixed starting
		/// state: hash code 2, empty byte arrays and strings, and both flags false. An CodedException from any
		/// step is swallowed, so the constructor never fails on it. The steps after the failing one
		/// are skipped, and if RZC itself throws, inner stays null.
		/// </summary>
		public FwS(IRsaEvents listener) : base()
		{
			listenerHolder = new NamedTreeNode.R();
			inner = null;
			listenerHolder.t = null;
			listenerHolder.t = listener;
			try
			{
				inner = new RZC(this, this);
				// inner.w is the same setter tr uses, so the starting code is 2. If OA later
				// reports that value, Os names it "SHA256".
				inner.w(2);
				// Each of the next five calls uses a setter that a public method also wraps:
				// inner.P as ty, inner.v as tH, inner.f as ta, inner.i as tw and inner.K as xf.
				// These lines therefore give those values their starting state.
				inner.P(new byte[0]);
				inner.v(new byte[0]);
				inner.f("");
				inner.i(new byte[0]);
				inner.K("");
				// inner.S is the setter xH wraps and inner.O is the one cw wraps, so both flags
				// start false before any caller changes them.
				inner.S(false);
				inner.O(false);
			}
			catch (CodedException)
			{
			}
		}

		/// <summary>
		/// A second call finds inner null and does nothing. Clearing inner means later calls fail
		/// with NullReferenceException instead of reaching a disposed RZC. The listener in
		/// listenerHolder is left in place.
		/// </summary>
		public void Dispose()
		{
			if (inner != null)
			{
				inner.Dispose();
				inner = null;
			}
		}

		/// <summary>
		/// Replaces the listener. Null is allowed and makes pz and nA drop their events. The holder
		/// object itself stays the same, so the change takes effect on the next callback.
		/// </summary>
		public void P(IRsaEvents listener)
		{
			listenerHolder.t = listener;
		}

		/// <summary>
		/// The cast gives null the type RSS, so the call binds to the inner.E overload that takes
		/// an RSS, not the parameterless inner.E that Ou reads. Every method from here through T
		/// passes one RSS to that overload; they differ only in which RSS constructor they call.
		/// </summary>
		public void O()
		{
			try
			{
				inner.E((RSS)null);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void i()
		{
			try
			{
				// Builds an RSS with no arguments, unlike O, which passes no RSS object at all.
				inner.E(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void u(bool flag)
		{
			try
			{
				// u, L and K pass a bool, a string or both into RSS unchanged.
				inner.E(new RSS(flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void L(string value)
		{
			try
			{
				inner.E(new RSS(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void K(string value, bool flag)
		{
			try
			{
				inner.E(new RSS(value, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void i(byte[] value)
		{
			try
			{
				// The clone is taken before the RSS is built, so the RSS never holds the caller's
				// array. A null argument is passed on as null rather than cloned.
				inner.E(new RSS(value != null ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void m(byte[] value, bool flag)
		{
			try
			{
				inner.E(new RSS(value != null ? ((byte[])value.Clone()) : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// storeType goes to RSS unchecked; no code table in this class is applied to it. Strings
		/// are immutable in .NET, which is why store, password and subject need no clone while byte
		/// arrays get one.
		/// </summary>
		public void w(int storeType, string store, string password, string subject)
		{
			try
			{
				inner.E(new RSS(storeType, store, password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void S(int storeType, string store, string password, string subject, bool flag)
		{
			try
			{
				inner.E(new RSS(storeType, store, password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Q(int storeType, string store, string password, byte[] data)
		{
			try
			{
				// Only data is cloned here, because store is a string in this overload. The flag
				// variant D below differs only by the extra bool.
				inner.E(new RSS(storeType, store, password, (byte[])(data != null ? ((byte[])data.Clone()) : null)));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void D(int storeType, string store, string password, byte[] data, bool flag)
		{
			try
			{
				inner.E(new RSS(storeType, store, password, (byte[])(data != null ? ((byte[])data.Clone()) : null), flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void C(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				// In this overload store is a byte array and is cloned, while subject stays a
				// string.
				inner.E(new RSS(storeType, (byte[])(store != null ? ((byte[])store.Clone()) : null), password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void v(int storeType, byte[] store, string password, string subject, bool flag)
		{
			try
			{
				inner.E(new RSS(storeType, (byte[])(store != null ? ((byte[])store.Clone()) : null), password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void N(int storeType, byte[] store, string password, byte[] data)
		{
			try
			{
				// store and data are cloned separately, so passing the same array for both still
				// yields two independent copies.
				inner.E(new RSS(storeType, (byte[])(store != null ? ((byte[])store.Clone()) : null), password, (byte[])(data != null ? ((byte[])data.Clone()) : null)));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void T(int storeType, byte[] store, string password, byte[] data, bool flag)
		{
			try
			{
				inner.E(new RSS(storeType, (byte[])(store != null ? ((byte[])store.Clone()) : null), password, (byte[])(data != null ? ((byte[])data.Clone()) : null), flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// There is no handler here, so an CodedException from inner reaches the caller as CodedException, not FpO. The
		/// direct cast throws InvalidCastException if inner returns a non-string.
		/// </summary>
		public string L()
		{
			return (string)inner.vd().DH();
		}

		public byte[] D()
		{
			// Returns whatever byte array inner.vd().S() gives, cast directly. No copy is made on
			// the way out, unlike the clone on the way in at r.
			return (byte[])inner.vd().S();
		}

		public void r(byte[] value)
		{
			try
			{
				// r is the whole-array entry to inner.vd().a; K and Q are the range and string
				// entries to the same setter.
				inner.vd().a((byte[])(value != null ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void K(byte[] buffer, int offset, int count)
		{
			try
			{
				// The whole-array form r clones its argument. This range form passes the result of
				// TextByteUtil.S on directly, with no clone here.
				inner.vd().a(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Q(string value)
		{
			try
			{
				// The text goes through TextByteUtil.HP first and then to the same setter that r and K use.
				inner.vd().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string X()
		{
			// Direct cast: a result of another type throws InvalidCastException, while a null
			// result comes back as null.
			return (string)inner.vd().DR();
		}

		public string g()
		{
			return (string)inner.vd().Dw();
		}

		public void y(string value)
		{
			try
			{
				// The string is passed through as given, with no conversion; only byte inputs are
				// copied or converted.
				inner.vd().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string K()
		{
			return (string)inner.vd().Ac();
		}

		public string P()
		{
			return (string)inner.vd().DP();
		}

		public string B()
		{
			return (string)inner.vd().DI();
		}

		public bool H()
		{
			// Returns the bool unchanged. There is no handler, so an CodedException escapes
			// unwrapped.
			return inner.vd().Do();
		}

		public string u()
		{
			return (string)inner.vd().Dn();
		}

		public string m()
		{
			return (string)inner.vd().Dl();
		}

		public string N()
		{
			// as string turns a result of any other type into null instead of throwing. This
			// getter and the direct-cast ones therefore fail differently on the same unexpected
			// type.
			object obj = inner.vd().Dz();
			return obj as string;
		}

		public void f(string value)
		{
			try
			{
				// As with y, the string goes to inner.vd() unchanged, and only an CodedException
				// from the call is converted.
				inner.vd().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int y()
		{
			return inner.vd().AF();
		}

		public string r()
		{
			return (string)inner.vd().AD();
		}

		public string Z()
		{
			return (string)inner.vd().AA();
		}

		public byte[] Oq()
		{
			// A result that is not a byte array becomes null here rather than an exception.
			object obj = inner.vd().J();
			return obj as byte[];
		}

		public void H(byte[] value)
		{
			try
			{
				// H(byte[]), H(buffer, offset, count) and E(string) all end in inner.vd().O, and
				// only this whole-array form clones.
				inner.vd().O((byte[])(value != null ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void H(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vd().O(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void E(string value)
		{
			try
			{
				// E turns the text into bytes with TextByteUtil.HP before the call, the same
				// conversion Q uses for inner.vd().a.
				inner.vd().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string OO()
		{
			return (string)inner.vd().P();
		}

		public void a(string value)
		{
			try
			{
				inner.vd().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int OV()
		{
			// This getter does no range check; only Oi rejects codes outside 0 to 17.
			return inner.vd().Q();
		}

		/// <summary>
		/// Maps OV's code back to its name. A code outside 0 to 17 raises CodedException inside the try, which
		/// the caller receives as FpO. For example, 18 gives "The Enum value '18' is invalid."
		/// wrapped in FpO. Case 1 comes last, but the order of cases does not change the result.
		/// </summary>
		public string Oi()
		{
			try
			{
				// OV has no handler of its own, but it runs inside this try, so an CodedException
				// from reading the code also leaves Oi as FpO.
				int value = OV();
				switch (value)
				{
				case 0:
					return "USER";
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
				case 1:
					return "MACHINE";
				}
				throw new CodedException("The Enum value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void w(int value)
		{
			try
			{
				// w only forwards the number. tP is the route that limits the value to 0 to 17.
				inner.vd().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Turns a name from the table Oi uses into its code and passes that code to w. Null and
		/// unknown names raise CodedException inside the try, so the caller only ever sees them as FpO.
		/// </summary>
		public void tP(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// The switch compares the result of ResultColumn.F, not the raw input, but the error
				// message below quotes the raw input. Null is rejected before ResultColumn.F is reached.
				switch (ResultColumn.F<string>(value, 207, 'ò'))
				{
				case "USER":
					// A match calls the public w, so inner's error passes through w's own handler
					// before reaching this one.
					w(0);
					break;
				case "MACHINE":
					w(1);
					break;
				case "PFXFILE":
					w(2);
					break;
				case "PFXBLOB":
					w(3);
					break;
				case "JKSFILE":
					w(4);
					break;
				case "JKSBLOB":
					w(5);
					break;
				case "PEMKEY_FILE":
					w(6);
					break;
				case "PEMKEY_BLOB":
					w(7);
					break;
				case "PUBLIC_KEY_FILE":
					w(8);
					break;
				case "PUBLIC_KEY_BLOB":
					w(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					w(10);
					break;
				case "P7BFILE":
					w(11);
					break;
				case "P7BBLOB":
					w(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					w(13);
					break;
				case "PPKFILE":
					w(14);
					break;
				case "PPKBLOB":
					w(15);
					break;
				case "XMLFILE":
					w(16);
					break;
				case "XMLBLOB":
					w(17);
					break;
				default:
					throw new CodedException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string OL()
		{
			return (string)inner.vd().DG();
		}

		public void tu(string value)
		{
			try
			{
				inner.vd().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string OW()
		{
			object obj = inner.vd().Du();
			return obj as string;
		}

		public string OD()
		{
			object obj = inner.vd().Au();
			return obj as string;
		}

		public string OX()
		{
			object obj = inner.vd().AX();
			// OX casts directly while OW and OD use as, so an unexpected type throws here but
			// yields null there.
			return (string)obj;
		}

		public string Oe()
		{
			object obj = inner.vd().Ae();
			return (string)obj;
		}

		public string Og()
		{
			object obj = inner.vd().AK();
			return obj as string;
		}

		public void tL(string value)
		{
			try
			{
				inner.vd().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int OK()
		{
			return inner.vd().Aw();
		}

		public void ti(int value)
		{
			try
			{
				// The int is forwarded as is, with no range check here.
				inner.vd().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string OP()
		{
			return (string)inner.vd().Ay();
		}

		public int OA()
		{
			// Reads inner.g() on inner itself, not through inner.vd(). tr writes through inner.w,
			// the call the constructor makes with 2.
			return inner.g();
		}

		public string Os()
		{
			try
			{
				// As in Oi, reading the code is inside the try. For example, 3 gives "SHA384",
				// while 9 or -1 reach the throw below and leave as FpO.
				int value = OA();
				switch (value)
				{
				case 0:
					return "SHA1";
				case 1:
					return "SHA224";
				case 2:
					return "SHA256";
				case 3:
					return "SHA384";
				case 4:
					return "SHA512";
				case 5:
					return "RIPEMD160";
				case 6:
					return "MD2";
				case 7:
					return "MD5";
				case 8:
					return "MD5SHA1";
				}
				throw new CodedException("The Enum value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void tr(int value)
		{
			try
			{
				// This is the inner.w call the constructor makes with 2. There is no range check
				// here, so only tQ limits values to 0 to 8.
				inner.w(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void tQ(string value)
		{
			try
			{
				// Null is rejected first so ResultColumn.F is never called with null, and the
				// message then comes out as FpO.
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// As in tP, the lookup uses the converted value and the error message uses the raw
				// one.
				switch (ResultColumn.F<string>(value, 572, 'ȁ'))
				{
				case "SHA1":
					// Each name sends its code through tr, so a successful lookup sets the value
					// by the same path as a direct tr call.
					tr(0);
					break;
				case "SHA224":
					tr(1);
					break;
				case "SHA256":
					tr(2);
					break;
				case "SHA384":
					tr(3);
					break;
				case "SHA512":
					tr(4);
					break;
				case "RIPEMD160":
					tr(5);
					break;
				case "MD2":
					tr(6);
					break;
				case "MD5":
					tr(7);
					break;
				case "MD5SHA1":
					tr(8);
					break;
				default:
					throw new CodedException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] OB()
		{
			// Direct cast, with no copy on the way out.
			return (byte[])inner.O();
		}

		public void ty(byte[] value)
		{
			try
			{
				// Unlike r, Mu and most other whole-array setters, ty hands the caller's array to
				// inner.P with no clone of its own.
				inner.P(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void O(byte[] buffer, int offset, int count)
		{
			try
			{
				// Range form for inner.P, built with TextByteUtil.S and passed on without a clone
				// here.
				inner.P(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void tf(string value)
		{
			try
			{
				// Rij.T takes the string together with inner.bl(), so the value handed on depends
				// on inner's state at the time of the call. The other string setters use TextByteUtil.HP,
				// which takes no such second input.
				inner.P(Rij.T(value, inner.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] OH()
		{
			// as byte[] returns null for a result that is not an array. tH, g and tE are the
			// setters that feed inner.v.
			object obj = inner.v();
			return obj as byte[];
		}

		public void tH(byte[] value)
		{
			try
			{
				// As with ty, no clone is made here before inner.v receives the array.
				inner.v(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void g(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.v(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void tE(string value)
		{
			try
			{
				// Same conversion as tf: Rij.T with inner.bl(), read at the moment of the call, so
				// the bytes passed depend on inner's state then.
				inner.v(Rij.T(value, inner.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string Ou()
		{
			// Reads the parameterless inner.E(), the overload distinct from the RSS setter that O
			// through T use.
			object obj = inner.E();
			return obj as string;
		}

		public void ta(string value)
		{
			try
			{
				// Passes the string unchanged to inner.f, which the constructor called with an
				// empty string.
				inner.f(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] Oj()
		{
			// Null is returned for a result that is not a byte array.
			object obj = inner.w();
			return obj as byte[];
		}

		public void tw(byte[] value)
		{
			try
			{
				// No clone is made here either, as in ty and tH rather than the cloning setters.
				inner.i(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void J(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.i(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void MP(string value)
		{
			try
			{
				// String form for inner.i, using the same Rij.T conversion as tf and tE.
				inner.i(Rij.T(value, inner.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Om()
		{
			try
			{
				// Passes null to inner.Z; ON, f and K build an RZu from no arrays, two arrays or
				// six arrays instead.
				inner.Z(null);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void ON()
		{
			try
			{
				inner.Z(new RZu());
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void f(byte[] first, byte[] second)
		{
			try
			{
				// Each array is cloned separately and a null one stays null, so the RZu never
				// holds the caller's arrays.
				inner.Z(new RZu((byte[])((first != null) ? ((byte[])first.Clone()) : null), (byte[])((second != null) ? ((byte[])second.Clone()) : null)));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void K(byte[] part1, byte[] part2, byte[] part3, byte[] part4, byte[] part5, byte[] part6)
		{
			try
			{
				// Six arrays, each cloned or left null on its own, passed in the order given.
				inner.Z(new RZu((byte[])((part1 != null) ? ((byte[])part1.Clone()) : null), (byte[])((part2 != null) ? ((byte[])part2.Clone()) : null), (byte[])((part3 != null) ? ((byte[])part3.Clone()) : null), (byte[])((part4 != null) ? ((byte[])part4.Clone()) : null), (byte[])((part5 != null) ? ((byte[])part5.Clone()) : null), (byte[])((part6 != null) ? ((byte[])part6.Clone()) : null)));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// The methods from here through xy work on the result of inner.vt() in blocks: a getter, a
		/// cloning whole-array setter, a range setter through TextByteUtil.S and a string setter
		/// through TextByteUtil.HP. Two plain string getter and setter pairs sit among them.
		/// </summary>
		public byte[] Ot()
		{
			object obj = inner.vt().u();
			// The long form of as byte[]: anything that is not a byte array becomes null.
			return (byte[])((obj is byte[]) ? obj : null);
		}

		public void Mu(byte[] value)
		{
			try
			{
				inner.vt().J((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void a(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vt().J(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void ML(string value)
		{
			try
			{
				inner.vt().J(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] Oc()
		{
			// Direct cast, so a result that is not an array throws InvalidCastException here,
			// unlike Ot and Oy.
			return (byte[])inner.vt().r();
		}

		public void Mi(byte[] value)
		{
			try
			{
				inner.vt().y((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void i(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vt().y(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Mr(string value)
		{
			try
			{
				inner.vt().y(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] Oy()
		{
			object obj = inner.vt().a();
			return (byte[])((obj is byte[]) ? obj : null);
		}

		public void MQ(byte[] value)
		{
			try
			{
				inner.vt().N((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void D(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vt().N(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void My(string value)
		{
			try
			{
				inner.vt().N(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] Or()
		{
			object obj = inner.vt().f();
			// Or casts directly. Neighbouring byte getters mix direct casts with null-returning
			// tests, so check which form a getter uses before relying on a null result.
			return (byte[])obj;
		}

		public void Mf(byte[] value)
		{
			try
			{
				inner.vt().i((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void u(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vt().i(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void MH(string value)
		{
			try
			{
				inner.vt().i(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] OF()
		{
			return (byte[])inner.vt().K();
		}

		public void ME(byte[] value)
		{
			try
			{
				inner.vt().B((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void P(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vt().B(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Ma(string value)
		{
			try
			{
				inner.vt().B(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] OZ()
		{
			object obj = inner.vt().P();
			return obj as byte[];
		}

		public void Mw(byte[] value)
		{
			try
			{
				inner.vt().Q((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void r(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vt().Q(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void xP(string value)
		{
			try
			{
				inner.vt().Q(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] VO()
		{
			object obj = inner.vt().E();
			return obj as byte[];
		}

		public void xu(byte[] value)
		{
			try
			{
				inner.vt().L((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void L(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vt().L(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void xL(string value)
		{
			try
			{
				inner.vt().L(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string Vi()
		{
			// ft supplies the string and xi sets it through H; neither direction converts the
			// value.
			object obj = inner.vt().ft();
			return obj as string;
		}

		public void xi(string value)
		{
			try
			{
				inner.vt().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string VL()
		{
			object obj = inner.vt().g();
			return obj as string;
		}

		public void xr(string value)
		{
			try
			{
				inner.vt().a(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] VD()
		{
			object obj = inner.vt().D();
			return (byte[])obj;
		}

		public void xQ(byte[] value)
		{
			try
			{
				inner.vt().u((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Z(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vt().u(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void xy(string value)
		{
			try
			{
				inner.vt().u(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string VX()
		{
			object obj = inner.vR();
			return obj as string;
		}

		public void xf(string value)
		{
			try
			{
				// inner.K is the setter the constructor called with an empty string.
				inner.K(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] Vg()
		{
			// Direct cast with no copy. The value comes from inner.Q() on inner itself.
			return (byte[])inner.Q();
		}

		public bool VK()
		{
			// Reads the parameterless inner.vv(). The same name with an RZu argument is the setter
			// that iN through u use.
			return inner.vv();
		}

		public void xH(bool flag)
		{
			try
			{
				// inner.S is the setter the constructor called with false.
				inner.S(flag);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// The methods from here through L repeat the O through T set, with the same RSS
		/// constructors and the same clones, but hand the RSS to inner.B instead of inner.E. Here
		/// inner.B gets an untyped null.
		/// </summary>
		public void VP()
		{
			try
			{
				inner.B(null);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void VB()
		{
			try
			{
				inner.B(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void xE(bool flag)
		{
			try
			{
				inner.B(new RSS(flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void xa(string value)
		{
			try
			{
				inner.B(new RSS(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void C(string value, bool flag)
		{
			try
			{
				inner.B(new RSS(value, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void xw(byte[] value)
		{
			try
			{
				// Cloned before the RSS is built, as in i(byte[]), so later changes to the
				// caller's array do not reach this RSS.
				inner.B(new RSS((byte[])((value != null) ? ((byte[])value.Clone()) : null)));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void S(byte[] value, bool flag)
		{
			try
			{
				inner.B(new RSS((byte[])((value != null) ? ((byte[])value.Clone()) : null), flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void u(int storeType, string store, string password, string subject)
		{
			try
			{
				inner.B(new RSS(storeType, store, password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void X(int storeType, string store, string password, string subject, bool flag)
		{
			try
			{
				inner.B(new RSS(storeType, store, password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void K(int storeType, string store, string password, byte[] data)
		{
			try
			{
				// Only data is cloned, because store is a string here, matching Q in the inner.E
				// set.
				inner.B(new RSS(storeType, store, password, (byte[])(data != null ? ((byte[])data.Clone()) : null)));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void y(int storeType, string store, string password, byte[] data, bool flag)
		{
			try
			{
				inner.B(new RSS(storeType, store, password, (byte[])(data != null ? ((byte[])data.Clone()) : null), flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void a(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				inner.B(new RSS(storeType, (byte[])(store != null ? ((byte[])store.Clone()) : null), password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void N(int storeType, byte[] store, string password, string subject, bool flag)
		{
			try
			{
				inner.B(new RSS(storeType, (byte[])(store != null ? ((byte[])store.Clone()) : null), password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void D(int storeType, byte[] store, string password, byte[] data)
		{
			try
			{
				// Both arrays are cloned independently, as in N of the inner.E set.
				inner.B(new RSS(storeType, (byte[])(store != null ? ((byte[])store.Clone()) : null), password, (byte[])(data != null ? ((byte[])data.Clone()) : null)));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void L(int storeType, byte[] store, string password, byte[] data, bool flag)
		{
			try
			{
				inner.B(new RSS(storeType, (byte[])(store != null ? ((byte[])store.Clone()) : null), password, (byte[])(data != null ? ((byte[])data.Clone()) : null), flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// The methods from here through im mirror the vd group, calling the same member names on
		/// inner.vF(). Their mix of as and direct casts differs from the vd group's, so the same
		/// member can return null here and throw there.
		/// </summary>
		public string VH()
		{
			object obj = inner.vF().DH();
			return obj as string;
		}

		public byte[] Vu()
		{
			object obj = inner.vF().S();
			return (byte[])((obj is byte[]) ? obj : null);
		}

		public void Pj(byte[] value)
		{
			try
			{
				// Whole-array setter: cloned, unlike the range form HK and the string form Pt,
				// which pass on the result of TextByteUtil.S or TextByteUtil.HP.
				inner.vF().a((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void HK(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vF().a(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Pt(string value)
		{
			try
			{
				inner.vF().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string Vm()
		{
			return (string)inner.vF().DR();
		}

		public string VN()
		{
			return (string)inner.vF().Dw();
		}

		public void PM(string value)
		{
			try
			{
				inner.vF().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string Vy()
		{
			object obj = inner.vF().Ac();
			return obj as string;
		}

		public string Vr()
		{
			object obj = inner.vF().DP();
			return obj as string;
		}

		public string VZ()
		{
			object obj = inner.vF().DI();
			return obj as string;
		}

		public bool iq()
		{
			return inner.vF().Do();
		}

		public string iO()
		{
			object obj = inner.vF().Dn();
			return obj as string;
		}

		public string iV()
		{
			object obj = inner.vF().Dl();
			return obj as string;
		}

		public string ii()
		{
			object obj = inner.vF().Dz();
			return obj as string;
		}

		public void Px(string value)
		{
			try
			{
				inner.vF().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int iL()
		{
			return inner.vF().AF();
		}

		public string iW()
		{
			object obj = inner.vF().AD();
			return obj as string;
		}

		public string iD()
		{
			object obj = inner.vF().AA();
			return (string)obj;
		}

		public byte[] iX()
		{
			object obj = inner.vF().J();
			return (byte[])obj;
		}

		public void PP(byte[] value)
		{
			try
			{
				inner.vF().O((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void HH(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vF().O(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Pu(string value)
		{
			try
			{
				inner.vF().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string ie()
		{
			object obj = inner.vF().P();
			return (string)obj;
		}

		public void Pc(string value)
		{
			try
			{
				inner.vF().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int ig()
		{
			return inner.vF().Q();
		}

		/// <summary>
		/// Same code table as Oi, written with a result variable and a default case, and read from
		/// ig inside the try. For example, 5 gives "JKSBLOB", while 18 throws inside the try and
		/// leaves as FpO.
		/// </summary>
		public string iK()
		{
			try
			{
				int value = ig();
				string result;
				switch (value)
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
					throw new CodedException("The Enum value '" + value + "' is invalid.");
				}
				return result;
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void PL(int value)
		{
			try
			{
				// No range check here; Pi is the route that limits codes to 0 to 17.
				inner.vF().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Pi(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// As in tP, the switch tests the ResultColumn.F result while the error message quotes the
				// raw input.
				switch (ResultColumn.F<string>(value, 209, 'ì'))
				{
				case "USER":
					// If ResultColumn.F returns "USER", 0 goes through PL to inner.vF().H.
					PL(0);
					break;
				case "MACHINE":
					PL(1);
					break;
				case "PFXFILE":
					PL(2);
					break;
				case "PFXBLOB":
					PL(3);
					break;
				case "JKSFILE":
					PL(4);
					break;
				case "JKSBLOB":
					PL(5);
					break;
				case "PEMKEY_FILE":
					PL(6);
					break;
				case "PEMKEY_BLOB":
					PL(7);
					break;
				case "PUBLIC_KEY_FILE":
					PL(8);
					break;
				case "PUBLIC_KEY_BLOB":
					PL(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					PL(10);
					break;
				case "P7BFILE":
					PL(11);
					break;
				case "P7BBLOB":
					PL(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					PL(13);
					break;
				case "PPKFILE":
					PL(14);
					break;
				case "PPKBLOB":
					PL(15);
					break;
				case "XMLFILE":
					PL(16);
					break;
				case "XMLBLOB":
					PL(17);
					break;
				default:
					throw new CodedException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string iP()
		{
			object obj = inner.vF().DG();
			return obj as string;
		}

		public void Ps(string value)
		{
			try
			{
				inner.vF().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string iA()
		{
			object obj = inner.vF().Du();
			return obj as string;
		}

		public string @is()
		{
			object obj = inner.vF().Au();
			return (string)obj;
		}

		public string iB()
		{
			object obj = inner.vF().AX();
			return obj as string;
		}

		public string iH()
		{
			object obj = inner.vF().Ae();
			return obj as string;
		}

		public string iu()
		{
			return (string)inner.vF().AK();
		}

		public void Po(string value)
		{
			try
			{
				inner.vF().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int ij()
		{
			return inner.vF().Aw();
		}

		public void PV(int value)
		{
			try
			{
				inner.vF().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string im()
		{
			return (string)inner.vF().Ay();
		}

		/// <summary>
		/// The cast makes null an RZu, so the call binds to the inner.vv overload that takes one,
		/// not the parameterless inner.vv that VK reads.
		/// </summary>
		public void iN()
		{
			try
			{
				inner.vv((RZu)null);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void it()
		{
			try
			{
				inner.vv(new RZu());
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void v(byte[] first, byte[] second)
		{
			try
			{
				// Two arrays are cloned separately into a new RZu for inner.vv, as f does for
				// inner.Z.
				inner.vv(new RZu((byte[])((first != null) ? ((byte[])first.Clone()) : null), (byte[])((second != null) ? ((byte[])second.Clone()) : null)));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void u(byte[] part1, byte[] part2, byte[] part3, byte[] part4, byte[] part5, byte[] part6)
		{
			try
			{
				inner.vv(new RZu((byte[])((part1 != null) ? ((byte[])part1.Clone()) : null), (byte[])((part2 != null) ? ((byte[])part2.Clone()) : null), (byte[])((part3 != null) ? ((byte[])part3.Clone()) : null), (byte[])((part4 != null) ? ((byte[])part4.Clone()) : null), (byte[])((part5 != null) ? ((byte[])part5.Clone()) : null), (byte[])((part6 != null) ? ((byte[])part6.Clone()) : null)));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// The blocks from here through ux follow the vt layout on inner.vA(): getter, cloning
		/// setter, range setter and HP string setter, with the same setter names J, y, N, i, B, Q,
		/// L and u, plus the H and a string setters.
		/// </summary>
		public byte[] ic()
		{
			object obj = inner.vA().u();
			return obj as byte[];
		}

		public void Pr(byte[] value)
		{
			try
			{
				inner.vA().J((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Hc(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vA().J(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Pn(string value)
		{
			try
			{
				inner.vA().J(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] iy()
		{
			object obj = inner.vA().r();
			return obj as byte[];
		}

		public void PQ(byte[] value)
		{
			try
			{
				inner.vA().y((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void HY(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vA().y(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Py(string value)
		{
			try
			{
				inner.vA().y(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] ir()
		{
			object obj = inner.vA().a();
			return obj as byte[];
		}

		public void Pf(byte[] value)
		{
			try
			{
				inner.vA().N((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void HO(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vA().N(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Pb(string value)
		{
			try
			{
				inner.vA().N(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] iF()
		{
			object obj = inner.vA().f();
			return (byte[])obj;
		}

		public void Pd(byte[] value)
		{
			try
			{
				inner.vA().i((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Hb(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vA().i(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void PH(string value)
		{
			try
			{
				inner.vA().i(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] iZ()
		{
			object obj = inner.vA().K();
			return obj as byte[];
		}

		public void Pk(byte[] value)
		{
			try
			{
				inner.vA().B((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void HV(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vA().B(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void PE(string value)
		{
			try
			{
				inner.vA().B(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] Lq()
		{
			object obj = inner.vA().P();
			return (byte[])obj;
		}

		public void Pa(byte[] value)
		{
			try
			{
				inner.vA().Q((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void He(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vA().Q(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void PG(string value)
		{
			try
			{
				inner.vA().Q(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] LO()
		{
			object obj = inner.vA().E();
			return (byte[])obj;
		}

		public void Pw(byte[] value)
		{
			try
			{
				inner.vA().L((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Hg(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vA().L(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Pz(string value)
		{
			try
			{
				inner.vA().L(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string LV()
		{
			object obj = inner.vA().ft();
			return (string)obj;
		}

		public void uj(string value)
		{
			try
			{
				inner.vA().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string Li()
		{
			object obj = inner.vA().g();
			return obj as string;
		}

		public void ut(string value)
		{
			try
			{
				inner.vA().a(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] LL()
		{
			return (byte[])inner.vA().D();
		}

		public void uM(byte[] value)
		{
			try
			{
				inner.vA().u((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void HJ(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vA().u(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void ux(string value)
		{
			try
			{
				inner.vA().u(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// LW through SS repeat the RSS set a third time, now targeting inner.J, and LW passes an
		/// untyped null.
		/// </summary>
		public void LW()
		{
			try
			{
				inner.J(null);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void LD()
		{
			try
			{
				inner.J(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void uP(bool flag)
		{
			try
			{
				inner.J(new RSS(flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void uu(string value)
		{
			try
			{
				inner.J(new RSS(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void O(string value, bool flag)
		{
			try
			{
				inner.J(new RSS(value, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void uc(byte[] value)
		{
			try
			{
				inner.J(new RSS((byte[])((value != null) ? ((byte[])value.Clone()) : null)));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void L(byte[] value, bool flag)
		{
			try
			{
				// Cloned before RSS receives it; a null array goes on as null.
				inner.J(new RSS((byte[])((value != null) ? ((byte[])value.Clone()) : null), flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void E(int storeType, string store, string password, string subject)
		{
			try
			{
				inner.J(new RSS(storeType, store, password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void u(int storeType, string store, string password, string subject, bool flag)
		{
			try
			{
				inner.J(new RSS(storeType, store, password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void g(int storeType, string store, string password, byte[] data)
		{
			try
			{
				inner.J(new RSS(storeType, store, password, (byte[])(data != null ? ((byte[])data.Clone()) : null)));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void m(int storeType, string store, string password, byte[] data, bool flag)
		{
			try
			{
				inner.J(new RSS(storeType, store, password, (byte[])(data != null ? ((byte[])data.Clone()) : null), flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void T(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				inner.J(new RSS(storeType, (byte[])(store != null ? ((byte[])store.Clone()) : null), password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void SR(int storeType, byte[] store, string password, string subject, bool flag)
		{
			try
			{
				inner.J(new RSS(storeType, (byte[])(store != null ? ((byte[])store.Clone()) : null), password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void O(int storeType, byte[] store, string password, byte[] data)
		{
			try
			{
				inner.J(new RSS(storeType, (byte[])(store != null ? ((byte[])store.Clone()) : null), password, (byte[])(data != null ? ((byte[])data.Clone()) : null)));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void SS(int storeType, byte[] store, string password, byte[] data, bool flag)
		{
			try
			{
				inner.J(new RSS(storeType, (byte[])(store != null ? ((byte[])store.Clone()) : null), password, (byte[])(data != null ? ((byte[])data.Clone()) : null), flag));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// From here through WK the vd layout repeats once more on inner.vO(), again with its own
		/// mix of casts.
		/// </summary>
		public string LX()
		{
			object obj = inner.vO().DH();
			return (string)obj;
		}

		public byte[] Le()
		{
			return (byte[])inner.vO().S();
		}

		public void uL(byte[] value)
		{
			try
			{
				// Whole-array entry to inner.vO().a; Ha and ui feed the same setter from a range
				// and a string.
				inner.vO().a((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Ha(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vO().a(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void ui(string value)
		{
			try
			{
				inner.vO().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string Lg()
		{
			object obj = inner.vO().DR();
			return (string)obj;
		}

		public string LK()
		{
			return (string)inner.vO().Dw();
		}

		public void us(string value)
		{
			try
			{
				inner.vO().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string LP()
		{
			object obj = inner.vO().Ac();
			return obj as string;
		}

		public string LA()
		{
			object obj = inner.vO().DP();
			return obj as string;
		}

		public string Ls()
		{
			return (string)inner.vO().DI();
		}

		public bool LB()
		{
			return inner.vO().Do();
		}

		public string LH()
		{
			return (string)inner.vO().Dn();
		}

		public string Lu()
		{
			object obj = inner.vO().Dl();
			return obj as string;
		}

		public string Lj()
		{
			return (string)inner.vO().Dz();
		}

		public void uo(string value)
		{
			try
			{
				inner.vO().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int Lm()
		{
			return inner.vO().AF();
		}

		public string LN()
		{
			object obj = inner.vO().AD();
			return obj as string;
		}

		public string Lt()
		{
			object obj = inner.vO().AA();
			return obj as string;
		}

		public byte[] Lc()
		{
			object obj = inner.vO().J();
			return (byte[])obj;
		}

		public void uV(byte[] value)
		{
			try
			{
				inner.vO().O((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Hx(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vO().O(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void ur(string value)
		{
			try
			{
				inner.vO().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string Ly()
		{
			object obj = inner.vO().P();
			return obj as string;
		}

		public void un(string value)
		{
			try
			{
				inner.vO().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int Lr()
		{
			return inner.vO().Q();
		}

		/// <summary>
		/// Same table as iK, read from Lr inside the try, so a failure to read the code also leaves
		/// as FpO.
		/// </summary>
		public string LF()
		{
			try
			{
				int value = Lr();
				string result;
				switch (value)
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
					throw new CodedException("The Enum value '" + value + "' is invalid.");
				}
				return result;
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void uQ(int value)
		{
			try
			{
				inner.vO().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void uy(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// As in tP and Pi, null is stopped first, and the lookup uses ResultColumn.F's
				// result while the message quotes the raw input.
				switch (ResultColumn.F<string>(value, 46, '\u0013'))
				{
				case "USER":
					uQ(0);
					break;
				case "MACHINE":
					uQ(1);
					break;
				case "PFXFILE":
					uQ(2);
					break;
				case "PFXBLOB":
					uQ(3);
					break;
				case "JKSFILE":
					uQ(4);
					break;
				case "JKSBLOB":
					uQ(5);
					break;
				case "PEMKEY_FILE":
					uQ(6);
					break;
				case "PEMKEY_BLOB":
					uQ(7);
					break;
				case "PUBLIC_KEY_FILE":
					uQ(8);
					break;
				case "PUBLIC_KEY_BLOB":
					uQ(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					uQ(10);
					break;
				case "P7BFILE":
					uQ(11);
					break;
				case "P7BBLOB":
					uQ(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					uQ(13);
					break;
				case "PPKFILE":
					uQ(14);
					break;
				case "PPKBLOB":
					uQ(15);
					break;
				case "XMLFILE":
					uQ(16);
					break;
				case "XMLBLOB":
					uQ(17);
					break;
				default:
					throw new CodedException("The Enum string value '" + value + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string LZ()
		{
			object obj = inner.vO().DG();
			return obj as string;
		}

		public void uf(string value)
		{
			try
			{
				inner.vO().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string WO()
		{
			return (string)inner.vO().Du();
		}

		public string Wi()
		{
			object obj = inner.vO().Au();
			return obj as string;
		}

		public string WL()
		{
			return (string)inner.vO().AX();
		}

		public string WD()
		{
			object obj = inner.vO().Ae();
			return (string)obj;
		}

		public string WX()
		{
			object obj = inner.vO().AK();
			return obj as string;
		}

		public void ub(string value)
		{
			try
			{
				inner.vO().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public int Wg()
		{
			return inner.vO().Aw();
		}

		public void ud(int value)
		{
			try
			{
				inner.vO().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string WK()
		{
			object obj = inner.vO().Ay();
			return obj as string;
		}

		/// <summary>
		/// The typed null again selects the inner.vt overload that takes an RZu. The parameterless
		/// inner.vt() is the accessor Ot through xy read from.
		/// </summary>
		public void WP()
		{
			try
			{
				inner.vt((RZu)null);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void WB()
		{
			try
			{
				inner.vt(new RZu());
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void i(byte[] first, byte[] second)
		{
			try
			{
				inner.vt(new RZu((byte[])((first != null) ? ((byte[])first.Clone()) : null), (byte[])((second != null) ? ((byte[])second.Clone()) : null)));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void X(byte[] part1, byte[] part2, byte[] part3, byte[] part4, byte[] part5, byte[] part6)
		{
			try
			{
				inner.vt(new RZu((byte[])((part1 != null) ? ((byte[])part1.Clone()) : null), (byte[])((part2 != null) ? ((byte[])part2.Clone()) : null), (byte[])((part3 != null) ? ((byte[])part3.Clone()) : null), (byte[])((part4 != null) ? ((byte[])part4.Clone()) : null), (byte[])((part5 != null) ? ((byte[])part5.Clone()) : null), (byte[])((part6 != null) ? ((byte[])part6.Clone()) : null)));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// The blocks from here through ca follow the same layout on inner.vg(), with each
		/// whole-array setter cloning and each range or string setter passing on its converted
		/// result.
		/// </summary>
		public byte[] WH()
		{
			object obj = inner.vg().u();
			return (byte[])((obj is byte[]) ? obj : null);
		}

		public void uH(byte[] value)
		{
			try
			{
				inner.vg().J((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Ht(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vg().J(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void uk(string value)
		{
			try
			{
				inner.vg().J(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] Wu()
		{
			object obj = inner.vg().r();
			return (byte[])obj;
		}

		public void uE(byte[] value)
		{
			try
			{
				inner.vg().y((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Hn(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vg().y(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void ua(string value)
		{
			try
			{
				inner.vg().y(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] Wm()
		{
			object obj = inner.vg().a();
			return obj as byte[];
		}

		public void uG(byte[] value)
		{
			try
			{
				inner.vg().N((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Hq(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vg().N(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void uw(string value)
		{
			try
			{
				inner.vg().N(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] WN()
		{
			object obj = inner.vg().f();
			return (byte[])((obj is byte[]) ? obj : null);
		}

		public void uz(byte[] value)
		{
			try
			{
				inner.vg().i((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Hi(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vg().i(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void cP(string value)
		{
			try
			{
				inner.vg().i(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] Wy()
		{
			object obj = inner.vg().K();
			return (byte[])obj;
		}

		public void cu(byte[] value)
		{
			try
			{
				inner.vg().B((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void HD(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vg().B(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void cL(string value)
		{
			try
			{
				inner.vg().B(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] Wr()
		{
			object obj = inner.vg().P();
			return obj as byte[];
		}

		public void ci(byte[] value)
		{
			try
			{
				inner.vg().Q((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Hu(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vg().Q(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void cr(string value)
		{
			try
			{
				inner.vg().Q(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] WZ()
		{
			object obj = inner.vg().E();
			return obj as byte[];
		}

		public void cQ(byte[] value)
		{
			try
			{
				inner.vg().L((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void HP(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vg().L(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void cy(string value)
		{
			try
			{
				inner.vg().L(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string Dq()
		{
			object obj = inner.vg().ft();
			return (string)obj;
		}

		public void cf(string value)
		{
			try
			{
				inner.vg().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public string DO()
		{
			object obj = inner.vg().g();
			return obj as string;
		}

		public void cH(string value)
		{
			try
			{
				inner.vg().a(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public byte[] DV()
		{
			object obj = inner.vg().D();
			return obj as byte[];
		}

		public void cE(byte[] value)
		{
			try
			{
				inner.vg().u((byte[])((value != null) ? ((byte[])value.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void Hr(byte[] buffer, int offset, int count)
		{
			try
			{
				inner.vg().u(TextByteUtil.S(buffer, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void ca(string value)
		{
			try
			{
				inner.vg().u(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Unwrapped like the other plain getters, so an CodedException comes through as CodedException.
		/// </summary>
		public bool Di()
		{
			return inner.vn();
		}

		public void cw(bool flag)
		{
			try
			{
				// inner.O is the setter the constructor called with false.
				inner.O(flag);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// The cast of inner to ComponentCore throws InvalidCastException, which the CodedException handler does not
		/// catch, so that failure is not turned into FpO.
		/// </summary>
		public string Lj(string value)
		{
			try
			{
				return (string)((ComponentCore)inner).m(value);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void DL()
		{
			try
			{
				// An CodedException from this and the other no-argument actions DW, DD, DX and De
				// leaves as FpO. A NullReferenceException after Dispose escapes unwrapped.
				inner.vj();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void DW()
		{
			try
			{
				inner.vM();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void DD()
		{
			try
			{
				inner.vb();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void DX()
		{
			try
			{
				inner.vI();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// The Stream is cast to StreamWrapperBase before the call. Any other Stream type throws
		/// InvalidCastException, which is not an CodedException, so it reaches the caller unwrapped. A null
		/// Stream casts to null and is passed on.
		/// </summary>
		public void Lt(Stream stream)
		{
			try
			{
				inner.vP((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Follows the same cast rule as Lt: only an StreamWrapperBase gets through, and a failed cast escapes as
		/// InvalidCastException rather than FpO.
		/// </summary>
		public void LM(Stream stream)
		{
			try
			{
				inner.vU((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		public void De()
		{
			try
			{
				inner.vc();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Unlike the plain getters, this one is wrapped, so an CodedException from it surfaces as FpO.
		/// </summary>
		public bool Dg()
		{
			try
			{
				return inner.vl();
			}
			catch (CodedException ex)
			{
				throw new FpO(ex);
			}
		}

		/// <summary>
		/// Virtual, so a subclass can replace the forwarding. The listener is read from the holder
		/// at each call, so the latest value stored by P is used, and with no listener the event is
		/// dropped without error.
		/// </summary>
		public virtual void pz(int code, string text)
		{
			if (listenerHolder.t != null)
			{
				listenerHolder.t.qx(code, text);
			}
		}

		/// <summary>
		/// Forwards count and progress unchanged to qe, under the same null check as pz.
		/// </summary>
		public virtual void nA(long count, int progress)
		{
			if (listenerHolder.t != null)
			{
				listenerHolder.t.qe(count, progress);
			}
		}
	}
}
