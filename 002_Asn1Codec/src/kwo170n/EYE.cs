/*
 * Exposes one RdL component through flat getter, setter and action methods, plus name-based forms
 * of several integer codes: a proxy type (0 to 3), a store type on each of the objects returned by
 * mT, bW and mj (0 to 17), and a start mode (0 to 3). Every member reads the component field at
 * call time, so the constructor must have created it and Dispose must not have run yet. Each
 * code-to-name getter and its name-to-code setter share one table of names, and every name setter
 * ends by calling the matching integer setter. Events raised by the component arrive at the
 * virtual methods near the end and go on to the EYC listener held in handler.t, which the
 * constructor or nG sets. Several overloads share a name but drive different component members, so
 * they are told apart only by signature.
 */
using kwo170n;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
namespace kwo170n
{
	/// <summary>
	/// Wraps one RdL instance and hands it this object twice, so the component's events come back
	/// through the virtual methods at the end of this class. Setters and actions catch CodedException and
	/// rethrow it as FpB. Plain getters have no try block, so an CodedException raised while reading a value
	/// reaches the caller unwrapped.
	/// </summary>
	internal class EYE : EYn, Ewa, IDisposable
	{
		/// <summary>
		/// Four public constants with values 0 to 3, the same range that yy, nz, PR and Gc accept
		/// for their codes.
		/// </summary>
		public const int fcp = 0;
		public const int l = 1;
		public const int fcq = 2;
		public const int fcr = 3;
		/// <summary>
		/// The single RdL that every member delegates to. Dispose sets it to null, and any member
		/// call after that dereferences null and throws NullReferenceException, which no catch in
		/// this class handles.
		/// </summary>
		private RdL component;
		/// <summary>
		/// Only its t field is used here: it holds the EYC listener, which the constructor and nG
		/// write and every event method reads.
		/// </summary>
		private MelmeTro.AppOps.GetConnections.R handler;
		/// <summary>
		/// Builds an instance with no listener, so events from the component are dropped until nG
		/// supplies one.
		/// </summary>
		public EYE()
			: this(null)
		{
		}
		/// <summary>
		/// callbacks may be null; it is only stored, and each event method checks for null before
		/// using it.
		/// </summary>
		public EYE(EYC callbacks)
		{
			component = null;
			// handler.t is cleared first and then set from callbacks; a null callbacks, as the
			// parameterless constructor passes, leaves it null.
			object none = null;
			handler.t = (EYC)none;
			object listener = callbacks;
			handler.t = listener as EYC;
			try
			{
				// The listener is stored before the component exists, so an event raised while the
				// component is built or while the defaults below run already reaches it.
				component = new RdL(this, this);
				// These defaults are applied one after another on the new component. If any call
				// throws CodedException, the catch below ends the sequence there, and the later defaults are
				// not applied.
				component.Fr(new byte[0]);
				// Fr above and the calls from here on are the same component calls the public
				// setters make: Fr as nh, jW as oc, Fv as oI, @do as oY, Fk as ot, FP as oU, YX as
				// Ge and de as GI. A caller can therefore change any of these starting values
				// later through those setters.
				component.jW(false);
				component.Fv(true);
				component.@do(0);
				component.Fk("");
				component.FP(0);
				// Gc maps the name NONE to 3 and passes it to Ge, which calls YX, so this default
				// is the code Gc would send for NONE.
				component.YX(3);
				component.de(60);
			}
			catch (CodedException)
			{
			}
		}
		public void Dispose()
		{
			// The null check and the reset below make a second Dispose call do nothing, so the
			// component is never disposed twice by this method.
			bool created = component != null;
			if (created)
			{
				component.Dispose();
				component = null;
			}
		}
		public void nG(EYC callbacks)
		{
			// The listener can be replaced at any time; passing null turns every event method at
			// the end of the class into a no-op.
			handler.t = callbacks;
		}
		public bool y()
		{
			return component.mr();
		}
		public void nd(bool value)
		{
			try
			{
				component.Fh(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int P()
		{
			return component.gb();
		}
		public bool a()
		{
			return component.mI();
		}
		public void nj(bool value)
		{
			try
			{
				component.Ft(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// nb, L(byte[], int, int) and ns all store through FU; they differ only in how their
		/// argument becomes the byte array FU receives.
		/// </summary>
		public void nb(byte[] data)
		{
			try
			{
				component.FU(data);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// The slice is built by TextByteUtil.S from the given offset and count before it is stored.
		/// </summary>
		public void L(byte[] data, int offset, int count)
		{
			try
			{
				component.FU(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void ns(string text)
		{
			try
			{
				// bl() is read from the component on every call and passed to Rij.T with the text,
				// so the conversion follows whatever that value is at the moment of the call.
				component.FU(Rij.T(text, component.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public byte[] L()
		{
			// The as cast returns null when mZ gives anything other than a byte array; getters
			// below that use a direct cast throw InvalidCastException in that case instead.
			return component.mZ() as byte[];
		}
		/// <summary>
		/// nh, f and nM mirror nb, L and ns but write through Fr, the call the constructor makes
		/// with an empty array.
		/// </summary>
		public void nh(byte[] data)
		{
			try
			{
				component.Fr(data);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void f(byte[] data, int offset, int count)
		{
			try
			{
				component.Fr(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void nM(string text)
		{
			try
			{
				component.Fr(Rij.T(text, component.bl()));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// C passes null to Fe, while m() below passes a new RLg; the C overloads with an int first
		/// argument call dW instead.
		/// </summary>
		public void C()
		{
			try
			{
				component.Fe(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This m takes no arguments; m(byte[], bool) calls YN and m(int, string, string, byte[])
		/// calls dW, so overloads of one name reach different component members.
		/// </summary>
		public void m()
		{
			try
			{
				component.Fe(new RLg());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// mN() is called again by every proxy member rather than kept in a field, so each read or
		/// write goes to whatever object the component returns at that moment.
		/// </summary>
		public bool B()
		{
			return component.mN().S();
		}
		public void nF(bool value)
		{
			try
			{
				component.mN().w(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int yx()
		{
			return component.mN().m();
		}
		/// <summary>
		/// This maps the proxy code from yx to its name. A code outside 0 to 3 raises CodedException, which
		/// the catch turns into FpB, so callers never get a name for an unknown code.
		/// </summary>
		public string yy()
		{
			try
			{
				// yx runs inside this try, so a CodedException from mN().m() is wrapped as FpB
				// here, though yx called alone lets it through unwrapped. For example a code of 2
				// returns SOCKS4.
				int proxyType = yx();
				switch (proxyType)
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", proxyType, "' is invalid.", '\n', 90));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void nV(int value)
		{
			try
			{
				component.mN().v(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This turns a proxy-type name into its code, the reverse of yy: NONE gives 0, TUNNEL 1,
		/// SOCKS4 2 and SOCKS5 3. A null name, or one that matches none of these, throws CodedException inside
		/// the try block, so it reaches the caller as FpB.
		/// </summary>
		public void nz(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// The name is passed through ResultColumn.F before it is compared. If the result is not a
				// string, every match is skipped and the invalid-value error is raised.
				object converted = ResultColumn.F<string>(value, 354, 'ş');
				string name = converted as string;
				if (name != null)
				{
					// Names are tried in code order and the first match calls nV and returns, so a
					// successful call makes one nV call; a failure inside nV arrives already
					// wrapped by nV's own catch.
					if (FRC.F<string, string>(name, "NONE", 680, 657))
					{
						nV(0);
						return;
					}
					if (FRC.F<string, string>(name, "TUNNEL", 397, 436))
					{
						nV(1);
						return;
					}
					if (FRC.F<string, string>(name, "SOCKS4", 717, 756))
					{
						nV(2);
						return;
					}
					if (FRC.F<string, string>(name, "SOCKS5", 929, 920))
					{
						nV(3);
						return;
					}
				}
				// value, not the converted name, goes into the message, so the caller sees the
				// text they passed.
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yk()
		{
			// This direct cast throws InvalidCastException if D() returns a non-string, and no
			// catch here handles it; yF and yP use as and return null instead.
			return (string)(object)component.mN().D();
		}
		/// <summary>
		/// yk and oA, yF and ol, ys and ox, and yP and oe each pair a read and a write on the mN()
		/// object, with the read and write calls there named differently.
		/// </summary>
		public void oA(string value)
		{
			try
			{
				component.mN().u(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yF()
		{
			return component.mN().B() as string;
		}
		public void ol(string value)
		{
			try
			{
				component.mN().X(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int ys()
		{
			return component.mN().y();
		}
		public void ox(int value)
		{
			try
			{
				component.mN().S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yP()
		{
			return component.mN().C() as string;
		}
		public void oe(string value)
		{
			try
			{
				component.mN().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public bool yn()
		{
			return component.gS();
		}
		/// <summary>
		/// oc writes through jW, which the constructor also calls with false.
		/// </summary>
		public void oc(bool value)
		{
			try
			{
				component.jW(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public bool yU()
		{
			return component.gj();
		}
		/// <summary>
		/// oI writes through Fv, which the constructor calls with true.
		/// </summary>
		public void oI(bool value)
		{
			try
			{
				component.Fv(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yq()
		{
			return (string)(object)component.bo();
		}
		public void oR(string value)
		{
			try
			{
				component.dn(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int yt()
		{
			return component.bq();
		}
		public void oY(int value)
		{
			try
			{
				component.@do(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public bool yW()
		{
			return component.gm();
		}
		public int ya()
		{
			return component.gT();
		}
		public void ok(int value)
		{
			try
			{
				component.FN(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yj()
		{
			return component.mV() as string;
		}
		/// <summary>
		/// ot writes through Fk, which the constructor calls with an empty string; the
		/// parameterless Fk() of this class is a different member that reads the mT() object.
		/// </summary>
		public void ot(string value)
		{
			try
			{
				component.Fk(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int yo()
		{
			return component.mK();
		}
		/// <summary>
		/// oU writes through FP, which the constructor calls with 0; the parameterless FP() of this
		/// class reads the mT() object instead.
		/// </summary>
		public void oU(int value)
		{
			try
			{
				component.FP(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public bool yR()
		{
			return component.bV();
		}
		public void oW(bool value)
		{
			try
			{
				component.WN(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// yL passes null to YN; the overloads from yI to u each build a new RSS from their own
		/// arguments and pass it to YN.
		/// </summary>
		public void yL()
		{
			try
			{
				component.YN(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void yI()
		{
			try
			{
				component.YN(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void op(bool flag)
		{
			try
			{
				component.YN(new RSS(flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void on(string value)
		{
			try
			{
				component.YN(new RSS(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void g(string value, bool flag)
		{
			try
			{
				component.YN(new RSS(value, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void oo(byte[] data)
		{
			try
			{
				// A null array skips ndF.T and reaches RSS as null; only a non-null array passes
				// through ndF.T first. The YN and dW overloads and the whole-array certificate
				// setters all follow this pattern.
				component.YN(new RSS(((data == null) ? null : ((byte[])ndF.T<Array>(data, 'ơ', 'ƛ')))));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void m(byte[] data, bool flag)
		{
			try
			{
				component.YN(new RSS(((data == null) ? null : ((byte[])ndF.T<Array>(data, 'ĩ', 'ē'))), flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This y takes four arguments and feeds YN; the parameterless y() near the top reads mr()
		/// instead.
		/// </summary>
		public void y(int storeType, string store, string password, string subject)
		{
			try
			{
				component.YN(new RSS(storeType, store, password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void T(int storeType, string store, string password, string subject, bool flag)
		{
			try
			{
				component.YN(new RSS(storeType, store, password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void P(int storeType, string store, string password, byte[] encoded)
		{
			try
			{
				component.YN(new RSS(storeType, store, password, ((encoded == null) ? null : ((byte[])ndF.T<Array>(encoded, 'ʺ', 'ʀ')))));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void B(int storeType, string store, string password, byte[] encoded, bool flag)
		{
			try
			{
				component.YN(new RSS(storeType, store, password, ((encoded == null) ? null : ((byte[])ndF.T<Array>(encoded, 'ƹ', 'ƃ'))), flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// From here the store is taken as a byte array rather than a string, and it goes through
		/// the same null check before ndF.T.
		/// </summary>
		public void a(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				component.YN(new RSS(storeType, ((store == null) ? null : ((byte[])ndF.T<Array>(store, 'ā', 'Ļ'))), password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void L(int storeType, byte[] store, string password, string subject, bool flag)
		{
			try
			{
				component.YN(new RSS(storeType, ((store == null) ? null : ((byte[])ndF.T<Array>(store, 'ͫ', '͑'))), password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void L(int storeType, byte[] store, string password, byte[] encoded)
		{
			try
			{
				// store and encoded are checked for null separately, so either one can be null
				// while the other still passes through ndF.T.
				component.YN(new RSS(storeType, ((store == null) ? null : ((byte[])ndF.T<Array>(store, 'ω', 'ϳ'))), password, ((encoded == null) ? null : ((byte[])ndF.T<Array>(encoded, 'Ŧ', 'Ŝ')))));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void u(int storeType, byte[] store, string password, byte[] encoded, bool flag)
		{
			try
			{
				component.YN(new RSS(storeType, ((store == null) ? null : ((byte[])ndF.T<Array>(store, '˱', 'ˋ'))), password, ((encoded == null) ? null : ((byte[])ndF.T<Array>(encoded, 'ʺ', 'ʀ'))), flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// From here to Ft each member reaches the object returned by mT() on every call. The
		/// blocks starting at Fj (bW()) and so (mj()) repeat this member list one for one, for
		/// example yG, Fj and so all read DH.
		/// </summary>
		public string yG()
		{
			return component.mT().DH() as string;
		}
		public byte[] yh()
		{
			return (byte[])(object)component.mT().S();
		}
		/// <summary>
		/// oq, K and oG all write through a: oq with the whole array, K with a slice built by
		/// TextByteUtil.S, and oG with text turned into bytes.
		/// </summary>
		public void oq(byte[] data)
		{
			try
			{
				component.mT().a(((data == null) ? null : ((byte[])ndF.T<Array>(data, 'ő', 'ū'))));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void K(byte[] data, int offset, int count)
		{
			try
			{
				component.mT().a(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void oG(string text)
		{
			try
			{
				// The text is turned into bytes by TextByteUtil.HP before it is stored as the certificate
				// data.
				component.mT().a(TextByteUtil.HP(text));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yC()
		{
			return(string)(object)component.mT().DR();
		}
		public string yd()
		{
			return (string)(object)component.mT().Dw();
		}
		public void od(string value)
		{
			try
			{
				component.mT().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ye()
		{
			return (string)(object)component.mT().Ac();
		}
		public string yV()
		{
			return (string)(object)component.mT().DP();
		}
		public string ym()
		{
			return (string)(object)component.mT().DI();
		}
		public bool yB()
		{
			return component.mT().Do();
		}
		public string yz()
		{
			return (string)(object)component.mT().Dn();
		}
		public string ky()
		{
			return (string)(object)component.mT().Dl();
		}
		public string kP()
		{
			return(string)(object)component.mT().Dz();
		}
		public void oj(string value)
		{
			try
			{
				component.mT().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int ka()
		{
			return component.mT().AF();
		}
		public string kL()
		{
			return (string)(object)component.mT().AD();
		}
		public string kC()
		{
			return component.mT().AA() as string;
		}
		public byte[] km()
		{
			return (byte[])(object)component.mT().J();
		}
		/// <summary>
		/// ob, B(byte[], int, int) and os feed O the same three ways that oq, K and oG feed a.
		/// </summary>
		public void ob(byte[] data)
		{
			try
			{
				component.mT().O(((data == null) ? null : ((byte[])ndF.T<Array>(data, 'ǉ', 'ǳ'))));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void B(byte[] data, int offset, int count)
		{
			try
			{
				component.mT().O(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void os(string text)
		{
			try
			{
				component.mT().O(TextByteUtil.HP(text));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string kB()
		{
			return (string)(object)component.mT().P();
		}
		public void oh(string value)
		{
			try
			{
				component.mT().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int Fx()
		{
			return component.mT().Q();
		}
		/// <summary>
		/// Names follow the codes 0 to 17 in order; for example a code of 6 returns PEMKEY_FILE.
		/// The same table appears in sF and Ps and in the three name dictionaries, so adding a code
		/// means updating all six.
		/// </summary>
		public string Fy()
		{
			try
			{
				// Fx runs inside this try, so a CodedException from Q() comes out as FpB here,
				// though Fx alone lets it pass unwrapped.
				int storeType = Fx();
				switch (storeType)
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", storeType, "' is invalid.", 'Ͻ', 941));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void oM(int value)
		{
			try
			{
				component.mT().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void oF(string value)
		{
			try
			{
				// A null name is rejected before conversion; ResultColumn.F is then applied, and
				// only a string result reaches the dictionary.
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object name = ResultColumn.F<string>(value, 935, 'Κ');
				if (name is string)
				{
					// The dictionary is built once, on the first call that reaches this point, and
					// kept in StringSwitchTables.kik for later calls; qp uses kil and qz uses kim,
					// each built the same way.
					if (StringSwitchTables.kik == null)
					{
						StringSwitchTables.kik = new Dictionary<string, int>(18)
						{
							{
								"USER",
								0
							},
							{
								"MACHINE",
								1
							},
							{
								"PFXFILE",
								2
							},
							{
								"PFXBLOB",
								3
							},
							{
								"JKSFILE",
								4
							},
							{
								"JKSBLOB",
								5
							},
							{
								"PEMKEY_FILE",
								6
							},
							{
								"PEMKEY_BLOB",
								7
							},
							{
								"PUBLIC_KEY_FILE",
								8
							},
							{
								"PUBLIC_KEY_BLOB",
								9
							},
							{
								"SSHPUBLIC_KEY_BLOB",
								10
							},
							{
								"P7BFILE",
								11
							},
							{
								"P7BBLOB",
								12
							},
							{
								"SSHPUBLIC_KEY_FILE",
								13
							},
							{
								"PPKFILE",
								14
							},
							{
								"PPKBLOB",
								15
							},
							{
								"XMLFILE",
								16
							},
							{
								"XMLBLOB",
								17
							}
						};
					}
					int code;
					// The lookup uses the dictionary's default comparer, which is ordinal and
					// case-sensitive, so whatever ResultColumn.F returned must match a key
					// exactly; for example USER finds 0.
					if (StringSwitchTables.kik.TryGetValue((string)name, out code))
					{
						// Every value in the table, 0 to 17, has a case that calls oM and returns,
						// so a successful lookup never reaches the throw below. Each code passes
						// straight through, so PFXBLOB sets 3.
						switch (code)
						{
						case 0:
							oM(0);
							return;
						case 1:
							oM(1);
							return;
						case 2:
							oM(2);
							return;
						case 3:
							oM(3);
							return;
						case 4:
							oM(4);
							return;
						case 5:
							oM(5);
							return;
						case 6:
							oM(6);
							return;
						case 7:
							oM(7);
							return;
						case 8:
							oM(8);
							return;
						case 9:
							oM(9);
							return;
						case 10:
							oM(10);
							return;
						case 11:
							oM(11);
							return;
						case 12:
							oM(12);
							return;
						case 13:
							oM(13);
							return;
						case 14:
							oM(14);
							return;
						case 15:
							oM(15);
							return;
						case 16:
							oM(16);
							return;
						case 17:
							oM(17);
							return;
						}
					}
				}
				// This CodedException is raised inside the try block, so the catch below wraps it. Callers
				// only ever see FpB for a bad name.
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ħ', 273));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This Fk reads DG on the mT() object; it is not the component's own Fk that ot calls.
		/// </summary>
		public string Fk()
		{
			return (string)(object)component.mT().DG();
		}
		public void oV(string value)
		{
			try
			{
				component.mT().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string FF()
		{
			return (string)(object)component.mT().Du();
		}
		public string Fs()
		{
			return (string)(object)component.mT().Au();
		}
		/// <summary>
		/// FP and FU here read AX and AK on the mT() object; they share names with the component
		/// calls that oU and the nb family use.
		/// </summary>
		public string FP()
		{
			return (string)(object)component.mT().AX();
		}
		public string Fn()
		{
			return (string)(object)component.mT().Ae();
		}
		public string FU()
		{
			return (string)(object)component.mT().AK();
		}
		public void oz(string value)
		{
			try
			{
				component.mT().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int Fq()
		{
			return component.mT().Aw();
		}
		public void qA(int value)
		{
			try
			{
				component.mT().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Ft()
		{
			return (string)(object)component.mT().Ay();
		}
		/// <summary>
		/// FW to C(int, byte[], string, byte[], bool) repeat the YN overload set argument for
		/// argument, but pass the RSS, or null for FW, to dW instead.
		/// </summary>
		public void FW()
		{
			try
			{
				component.dW(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Fa()
		{
			try
			{
				component.dW(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void ql(bool flag)
		{
			try
			{
				component.dW(new RSS(flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void qx(string value)
		{
			try
			{
				component.dW(new RSS(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This T takes a string and a flag for dW; T(int, string, string, string, bool) above
		/// sends five arguments to YN.
		/// </summary>
		public void T(string value, bool flag)
		{
			try
			{
				component.dW(new RSS(value, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void qe(byte[] data)
		{
			try
			{
				component.dW(new RSS(((data == null) ? null : ((byte[])ndF.T<Array>(data, 'Ϥ', 'Ϟ')))));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void H(byte[] data, bool flag)
		{
			try
			{
				component.dW(new RSS(((data == null) ? null : ((byte[])ndF.T<Array>(data, 'ŧ', 'ŝ'))), flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void C(int storeType, string store, string password, string subject)
		{
			try
			{
				component.dW(new RSS(storeType, store, password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void v(int storeType, string store, string password, string subject, bool flag)
		{
			try
			{
				component.dW(new RSS(storeType, store, password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void m(int storeType, string store, string password, byte[] encoded)
		{
			try
			{
				component.dW(new RSS(storeType, store, password, ((encoded == null) ? null : ((byte[])ndF.T<Array>(encoded, 'ȋ', 'ȱ')))));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void J(int storeType, string store, string password, byte[] encoded, bool flag)
		{
			try
			{
				component.dW(new RSS(storeType, store, password, ((encoded == null) ? null : ((byte[])ndF.T<Array>(encoded, 'Ʉ', 'ɾ'))), flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void B(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				component.dW(new RSS(storeType, ((store == null) ? null : ((byte[])ndF.T<Array>(store, 'ĩ', 'ē'))), password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void N(int storeType, byte[] store, string password, string subject, bool flag)
		{
			try
			{
				component.dW(new RSS(storeType, ((store == null) ? null : ((byte[])ndF.T<Array>(store, 'ě', 'ġ'))), password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This yx overload feeds dW; the parameterless yx() returns the proxy code.
		/// </summary>
		public void yx(int storeType, byte[] store, string password, byte[] encoded)
		{
			try
			{
				component.dW(new RSS(storeType, ((store == null) ? null : ((byte[])ndF.T<Array>(store, 'ȷ', 'ȍ'))), password, ((encoded == null) ? null : ((byte[])ndF.T<Array>(encoded, 'Ũ', 'Œ')))));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void C(int storeType, byte[] store, string password, byte[] encoded, bool flag)
		{
			try
			{
				component.dW(new RSS(storeType, ((store == null) ? null : ((byte[])ndF.T<Array>(store, 'ʺ', 'ʀ'))), password, ((encoded == null) ? null : ((byte[])ndF.T<Array>(encoded, 'ó', 'É'))), flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Fj to sa mirror yG to Ft member for member, but on the object bW() returns.
		/// </summary>
		public string Fj()
		{
			return (string)(object)component.bW().DH();
		}
		public byte[] Fo()
		{
			return (byte[])(object)component.bW().S();
		}
		public void qc(byte[] data)
		{
			try
			{
				component.bW().a(((data == null) ? null : ((byte[])ndF.T<Array>(data, '\u0088', '²'))));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void u(byte[] data, int offset, int count)
		{
			try
			{
				component.bW().a(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void qI(string text)
		{
			try
			{
				component.bW().a(TextByteUtil.HP(text));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string FR()
		{
			return (string)(object)component.bW().DR();
		}
		public string FL()
		{
			return (string)(object)component.bW().Dw();
		}
		public void qR(string value)
		{
			try
			{
				component.bW().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string FI()
		{
			return component.bW().Ac() as string;
		}
		public string FG()
		{
			return (string)(object)component.bW().DP();
		}
		public string Fh()
		{
			return (string)(object)component.bW().DI();
		}
		public bool FC()
		{
			return component.bW().Do();
		}
		public string Fd()
		{
			return (string)(object)component.bW().Dn();
		}
		public string Fe()
		{
			return (string)(object)component.bW().Dl();
		}
		public string FV()
		{
			return (string)(object)component.bW().Dz();
		}
		public void qY(string value)
		{
			try
			{
				component.bW().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int Fm()
		{
			return component.bW().AF();
		}
		public string FB()
		{
			return (string)(object)component.bW().AD();
		}
		public string Fz()
		{
			return (string)(object)component.bW().AA();
		}
		public byte[] sx()
		{
			return (byte[])(object)component.bW().J();
		}
		public void qk(byte[] data)
		{
			try
			{
				component.bW().O(((data == null) ? null : ((byte[])ndF.T<Array>(data, 'Ť', 'Ş'))));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void a(byte[] data, int offset, int count)
		{
			try
			{
				component.bW().O(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void qt(string text)
		{
			try
			{
				component.bW().O(TextByteUtil.HP(text));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string sy()
		{
			return (string)(object)component.bW().P();
		}
		public void qU(string value)
		{
			try
			{
				component.bW().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int sk()
		{
			return component.bW().Q();
		}
		public string sF()
		{
			try
			{
				// Same table as Fy, read through sk so the call to Q() sits inside this try and
				// its CodedException is wrapped.
				int storeType = sk();
				switch (storeType)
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", storeType, "' is invalid.", 'ϳ', 931));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void qW(int value)
		{
			try
			{
				component.bW().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void qp(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Same steps as oF, with the dictionary kept in kil and each hit sent to qW.
				object name = ResultColumn.F<string>(value, 912, 'έ');
				if (name is string)
				{
					if (StringSwitchTables.kil == null)
					{
						StringSwitchTables.kil = new Dictionary<string, int>(18)
						{
							{
								"USER",
								0
							},
							{
								"MACHINE",
								1
							},
							{
								"PFXFILE",
								2
							},
							{
								"PFXBLOB",
								3
							},
							{
								"JKSFILE",
								4
							},
							{
								"JKSBLOB",
								5
							},
							{
								"PEMKEY_FILE",
								6
							},
							{
								"PEMKEY_BLOB",
								7
							},
							{
								"PUBLIC_KEY_FILE",
								8
							},
							{
								"PUBLIC_KEY_BLOB",
								9
							},
							{
								"SSHPUBLIC_KEY_BLOB",
								10
							},
							{
								"P7BFILE",
								11
							},
							{
								"P7BBLOB",
								12
							},
							{
								"SSHPUBLIC_KEY_FILE",
								13
							},
							{
								"PPKFILE",
								14
							},
							{
								"PPKBLOB",
								15
							},
							{
								"XMLFILE",
								16
							},
							{
								"XMLBLOB",
								17
							}
						};
					}
					int code;
					if (StringSwitchTables.kil.TryGetValue((string)name, out code))
					{
						switch (code)
						{
						case 0:
							qW(0);
							return;
						case 1:
							qW(1);
							return;
						case 2:
							qW(2);
							return;
						case 3:
							qW(3);
							return;
						case 4:
							qW(4);
							return;
						case 5:
							qW(5);
							return;
						case 6:
							qW(6);
							return;
						case 7:
							qW(7);
							return;
						case 8:
							qW(8);
							return;
						case 9:
							qW(9);
							return;
						case 10:
							qW(10);
							return;
						case 11:
							qW(11);
							return;
						case 12:
							qW(12);
							return;
						case 13:
							qW(13);
							return;
						case 14:
							qW(14);
							return;
						case 15:
							qW(15);
							return;
						case 16:
							qW(16);
							return;
						case 17:
							qW(17);
							return;
						}
					}
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ƥ', 403));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ss()
		{
			return (string)(object)component.bW().DG();
		}
		public void qn(string value)
		{
			try
			{
				component.bW().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string sP()
		{
			return component.bW().Du() as string;
		}
		public string sn()
		{
			return (string)(object)component.bW().Au();
		}
		public string sU()
		{
			return(string)(object)component.bW().AX();
		}
		public string sq()
		{
			return (string)(object)component.bW().Ae();
		}
		public string st()
		{
			return component.bW().AK() as string;
		}
		public void qo(string value)
		{
			try
			{
				component.bW().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int sW()
		{
			return component.bW().Aw();
		}
		public void qq(int value)
		{
			try
			{
				component.bW().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string sa()
		{
			return component.bW().Ay() as string;
		}
		/// <summary>
		/// sj reads bZ and qG writes YD on the component itself, not on the bW() or mj() objects
		/// around them.
		/// </summary>
		public bool sj()
		{
			return component.bZ();
		}
		public void qG(bool value)
		{
			try
			{
				component.YD(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// so to Pj mirror yG to Ft once more, on the object mj() returns.
		/// </summary>
		public string so()
		{
			return (string)(object)component.mj().DH();
		}
		public byte[] sR()
		{
			return (byte[])(object)component.mj().S();
		}
		public void qd(byte[] data)
		{
			try
			{
				component.mj().a(((data == null) ? null : ((byte[])ndF.T<Array>(data, '˷', 'ˍ'))));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void E(byte[] data, int offset, int count)
		{
			try
			{
				component.mj().a(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void qj(string text)
		{
			try
			{
				component.mj().a(TextByteUtil.HP(text));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string sL()
		{
			return component.mj().DR() as string;
		}
		public string sI()
		{
			return (string)(object)component.mj().Dw();
		}
		public void qb(string value)
		{
			try
			{
				component.mj().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string sG()
		{
			return component.mj().Ac() as string;
		}
		public string sh()
		{
			return (string)(object)component.mj().DP();
		}
		public string sC()
		{
			return (string)(object)component.mj().DI();
		}
		public bool sd()
		{
			return component.mj().Do();
		}
		public string se()
		{
			return (string)(object)component.mj().Dn();
		}
		public string sV()
		{
			return(string)(object)component.mj().Dl();
		}
		public string sm()
		{
			return(string)(object)component.mj().Dz();
		}
		public void qs(string value)
		{
			try
			{
				component.mj().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int sB()
		{
			return component.mj().AF();
		}
		public string sz()
		{
			return (string)(object)component.mj().AD();
		}
		public string Px()
		{
			return (string)(object)component.mj().AA();
		}
		public byte[] Py()
		{
			return (byte[])(object)component.mj().J();
		}
		public void qh(byte[] data)
		{
			try
			{
				component.mj().O(((data == null) ? null : ((byte[])ndF.T<Array>(data, '˄', '˾'))));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void O(byte[] data, int offset, int count)
		{
			try
			{
				component.mj().O(TextByteUtil.S(data, offset, count));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void qM(string text)
		{
			try
			{
				component.mj().O(TextByteUtil.HP(text));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Pk()
		{
			return (string)(object)component.mj().P();
		}
		public void qF(string value)
		{
			try
			{
				component.mj().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int PF()
		{
			return component.mj().Q();
		}
		public string Ps()
		{
			try
			{
				int storeType = PF();
				switch (storeType)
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", storeType, "' is invalid.", 'Ǜ', 395));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void qV(int value)
		{
			try
			{
				component.mj().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void qz(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				// Same steps as oF, with the dictionary kept in kim and each hit sent to qV.
				object name = ResultColumn.F<string>(value, 71, 'z');
				if (name is string)
				{
					if (StringSwitchTables.kim == null)
					{
						StringSwitchTables.kim = new Dictionary<string, int>(18)
						{
							{
								"USER",
								0
							},
							{
								"MACHINE",
								1
							},
							{
								"PFXFILE",
								2
							},
							{
								"PFXBLOB",
								3
							},
							{
								"JKSFILE",
								4
							},
							{
								"JKSBLOB",
								5
							},
							{
								"PEMKEY_FILE",
								6
							},
							{
								"PEMKEY_BLOB",
								7
							},
							{
								"PUBLIC_KEY_FILE",
								8
							},
							{
								"PUBLIC_KEY_BLOB",
								9
							},
							{
								"SSHPUBLIC_KEY_BLOB",
								10
							},
							{
								"P7BFILE",
								11
							},
							{
								"P7BBLOB",
								12
							},
							{
								"SSHPUBLIC_KEY_FILE",
								13
							},
							{
								"PPKFILE",
								14
							},
							{
								"PPKBLOB",
								15
							},
							{
								"XMLFILE",
								16
							},
							{
								"XMLBLOB",
								17
							}
						};
					}
					int code;
					if (StringSwitchTables.kim.TryGetValue((string)name, out code))
					{
						switch (code)
						{
						case 0:
							qV(0);
							return;
						case 1:
							qV(1);
							return;
						case 2:
							qV(2);
							return;
						case 3:
							qV(3);
							return;
						case 4:
							qV(4);
							return;
						case 5:
							qV(5);
							return;
						case 6:
							qV(6);
							return;
						case 7:
							qV(7);
							return;
						case 8:
							qV(8);
							return;
						case 9:
							qV(9);
							return;
						case 10:
							qV(10);
							return;
						case 11:
							qV(11);
							return;
						case 12:
							qV(12);
							return;
						case 13:
							qV(13);
							return;
						case 14:
							qV(14);
							return;
						case 15:
							qV(15);
							return;
						case 16:
							qV(16);
							return;
						case 17:
							qV(17);
							return;
						}
					}
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ȿ', 521));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string PP()
		{
			return (string)(object)component.mj().DG();
		}
		public void GA(string value)
		{
			try
			{
				component.mj().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Pn()
		{
			return (string)(object)component.mj().Du();
		}
		public string PU()
		{
			return (string)(object)component.mj().Au();
		}
		public string Pq()
		{
			return component.mj().AX() as string;
		}
		public string Pt()
		{
			return (string)(object)component.mj().Ae();
		}
		public string PW()
		{
			return (string)(object)component.mj().AK();
		}
		public void Gl(string value)
		{
			try
			{
				component.mj().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int Pa()
		{
			return component.mj().Aw();
		}
		public void Gx(int value)
		{
			try
			{
				component.mj().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Pj()
		{
			return (string)(object)component.mj().Ay();
		}
		public int Po()
		{
			return component.br();
		}
		/// <summary>
		/// Codes 0 to 3 name AUTOMATIC, IMPLICIT, EXPLICIT and NONE in order; Gc is the reverse map
		/// and writes through Ge.
		/// </summary>
		public string PR()
		{
			try
			{
				// Po runs inside this try, so a CodedException from br() is wrapped here even
				// though Po alone does not wrap it.
				int startMode = Po();
				switch (startMode)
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", startMode, "' is invalid.", 'ȧ', 631));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Ge(int value)
		{
			try
			{
				component.YX(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Gc(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object converted = ResultColumn.F<string>(value, 752, 'ˍ');
				string name = converted as string;
				if (name != null)
				{
					// Names are tried in code order and the first match calls Ge and returns; for
					// example EXPLICIT sends 2 through Ge to YX.
					if (FRC.F<string, string>(name, "AUTOMATIC", 195, 250))
					{
						Ge(0);
						return;
					}
					if (FRC.F<string, string>(name, "IMPLICIT", 118, 79))
					{
						Ge(1);
						return;
					}
					if (FRC.F<string, string>(name, "EXPLICIT", 860, 869))
					{
						Ge(2);
						return;
					}
					if (FRC.F<string, string>(name, "NONE", 400, 425))
					{
						Ge(3);
						return;
					}
				}
				// value, not the converted text, goes into the message.
				throw new CodedException("The Enum string value '" + value + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int PL()
		{
			return component.H();
		}
		/// <summary>
		/// GI writes through de, which the constructor calls with 60; PL above reads H.
		/// </summary>
		public void GI(int value)
		{
			try
			{
				component.de(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// GR reads a named value through ComponentCore.m, while P(string, int) below writes one
		/// through component.J.
		/// </summary>
		public string GR(string name)
		{
			try
			{
				// The component is read through its ComponentCore view for this lookup. The result is cast
				// directly to string, so a non-string value throws InvalidCastException instead of
				// coming back null.
				return (string)((ComponentCore)component).m(name);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// This sets a named integer value on the component, with CodedException wrapped as FpB.
		/// </summary>
		public void P(string name, int value)
		{
			try
			{
				component.J(name, value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// PI down to Pe each pass straight to one component call; only CodedException is
		/// translated, so other exceptions from those calls reach the caller as they are.
		/// </summary>
		public void PI()
		{
			try
			{
				component.me();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void PG()
		{
			try
			{
				component.tP();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Ph is a read, yet unlike the plain getters it sits in a try, so a CodedException from
		/// mS() arrives as FpB; a non-string result comes back as null through the as cast.
		/// </summary>
		public string Ph()
		{
			try
			{
				return component.mS() as string;
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void PC()
		{
			try
			{
				component.bx();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Pd()
		{
			try
			{
				component.bp();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// GY, Gk and Gt pass their argument through unchanged with no null check here, so null
		/// handling is left to FF, FL and Fj.
		/// </summary>
		public void GY(byte[] data)
		{
			try
			{
				component.FF(data);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Gk(string path)
		{
			try
			{
				component.FL(path);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Gt(string path)
		{
			try
			{
				component.Fj(path);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void GU(Stream stream)
		{
			try
			{
				// A Stream that is not an StreamWrapperBase fails this cast with InvalidCastException. Only CodedException
				// is caught here, so that error reaches the caller as it is, not as FpB.
				component.Fo((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void GW(Stream stream)
		{
			try
			{
				// The same rule applies as in GU: the Stream must be an StreamWrapperBase, or the cast throws
				// outside the CodedException catch.
				component.Fi((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Pe()
		{
			try
			{
				component.mb();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Io and the methods after it are the callbacks the component calls on this object; each
		/// forwards its arguments unchanged to one EYC method when a listener is set and does
		/// nothing otherwise. They are virtual, so a subclass can override one to handle an event
		/// without any listener.
		/// </summary>
		public virtual void Io(int code, string description)
		{
			bool hasListener = handler.t != null;
			if (hasListener)
			{
				handler.t.RU(code, description);
			}
		}
		/// <summary>
		/// The name argument is forwarded along with code and description, in the same order, to
		/// ej.
		/// </summary>
		public virtual void el(string name, int code, string description)
		{
			bool hasListener = handler.t != null;
			if (hasListener)
			{
				handler.t.ej(name, code, description);
			}
		}
		/// <summary>
		/// data and flag are handed on as received, so RW gets the same array object the component
		/// passed.
		/// </summary>
		public virtual void Iq(byte[] data, bool flag)
		{
			bool hasListener = handler.t != null;
			if (hasListener)
			{
				handler.t.RW(data, flag);
			}
		}
		public virtual void IG(int code, string description)
		{
			bool hasListener = handler.t != null;
			if (hasListener)
			{
				handler.t.Rp(code, description);
			}
		}
		public virtual void Id(int code, string description)
		{
			bool hasListener = handler.t != null;
			if (hasListener)
			{
				handler.t.Rn(code, description);
			}
		}
		/// <summary>
		/// This qp takes no arguments and forwards to qq; it is unrelated to qp(string), the
		/// store-type setter for the bW() object.
		/// </summary>
		public virtual void qp()
		{
			bool hasListener = handler.t != null;
			if (hasListener)
			{
				handler.t.qq();
			}
		}
		/// <summary>
		/// accept is an array, so any element the listener sets inside V is visible to whoever
		/// passed the array once this returns.
		/// </summary>
		public virtual void j(byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
		{
			bool hasListener = handler.t != null;
			if (hasListener)
			{
				handler.t.V(certEncoded, subject, issuer, status, accept);
			}
		}
		/// <summary>
		/// The text is forwarded as received to ok.
		/// </summary>
		public virtual void nU(string text)
		{
			bool hasListener = handler.t != null;
			if (hasListener)
			{
				handler.t.ok(text);
			}
		}
		/// <summary>
		/// Both arguments are cast to string, so a non-string throws InvalidCastException, a null
		/// text throws NullReferenceException and a null suffix throws ArgumentNullException. For
		/// example text "cert.pem", suffix ".PEM" and OrdinalIgnoreCase return true.
		/// </summary>
		internal static bool U<T0, T1>(T0 text, T1 suffix, StringComparison comparison, short key, char check) where T0 : class where T1 : class
		{
			return ((string)(object)text).EndsWith((string)(object)suffix, comparison);
		}
		/// <summary>
		/// A plain holder with no logic; its two fields are assigned directly by whoever creates
		/// it.
		/// </summary>
		internal sealed class t
		{
			/// <summary>
			/// An X509Store and a string kept together so they can travel as one object.
			/// </summary>
			internal X509Store A;
			internal string l;
			internal t()
			{
			}
		}
	}
}
