using System;
using System.Collections.Generic;
using System.IO;
namespace kwo170n
{
	/// <summary>
	/// Adapter over the Rjv component: every setter and operation catches CodedException and rethrows it
	/// wrapped in FpB. Component callbacks are passed on to the IPop3Events listener when one is set.
	/// </summary>
	internal class EYv : EYS, Ewa, IDisposable
	{
		/// <summary>
		/// Values 0 to 6 follow the order of the authentication names used in J() and f(string), so
		/// each constant matches one name.
		/// </summary>
		public const int fcw = 0;
		public const int t = 1;
		public const int fcx = 2;
		public const int x = 3;
		public const int fcy = 4;
		public const int fcz = 5;
		public const int c = 6;
		/// <summary>
		/// Values 0 to 3 follow the order of the firewall names used in a() and Q(string): NONE,
		/// TUNNEL, SOCKS4, SOCKS5.
		/// </summary>
		public const int fda = 0;
		public const int fdb = 1;
		public const int s = 2;
		public const int o = 3;

		private IPop3Events listener;
		private ELi.B holder;

		/// <summary>
		/// Creates the adapter with no listener. Events are dropped until y() sets one.
		/// </summary>
		public EYv() : this((IPop3Events)null)
		{
		}
		public EYv(IPop3Events listener)
		{
			this.holder = new ELi.B();
			this.holder.Q = null;
			this.listener = listener;
			try
			{
				// The adapter passes itself as both arguments, so the component calls back into
				// this class for its events.
				this.holder.Q = new Rjv(this, this);
				// These are the starting settings applied to every new instance. Later setters
				// change them on the same component.
				this.holder.Q.db(0);
				this.holder.Q.Sc(false);
				this.holder.Q.T("");
				this.holder.Q.m("");
				this.holder.Q.Sk(0);
				this.holder.Q.SA(1);
				this.holder.Q.SD("");
				// A value of 3 is the index of NONE in Fv(), so TLS starts switched off.
				this.holder.Q.YX(3);
				// Starts at 60. FF() reads this value back.
				this.holder.Q.de(60);
				this.holder.Q.SS("");
			}
			catch (CodedException)
			{
			}
		}
		/// <summary>
		/// Setting holder.Q to null means a second Dispose call does nothing.
		/// </summary>
		public void Dispose()
		{
			if (this.holder.Q != null)
			{
				this.holder.Q.Dispose();
				this.holder.Q = null;
			}
		}
		/// <summary>
		/// Replaces the event listener. Passing null stops all forwarding.
		/// </summary>
		public void y(IPop3Events value)
		{
			this.listener = value;
		}
		public int Q()
		{
			return ((RdH)this.holder.Q).r();
		}
		/// <summary>
		/// Turns the authentication code into its name. A code outside 0 to 6 throws, and the error
		/// is wrapped as FpB.
		/// </summary>
		public string J()
		{
			int num;
			try
			{
				num = this.Q();
				switch (num)
				{
				case 0:
					return "USER_PASSWORD";
				case 1:
					return "CRAMMD5";
				case 2:
					return "NTLM";
				case 3:
					return "APOP";
				case 4:
					return "SASLPLAIN";
				case 5:
					return "SASLDIGEST_MD5";
				case 6:
					return "KERBEROS";
				default:
					throw new CodedException("The Enum value '" + num.ToString() + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void v(int value)
		{
			try
			{
				this.holder.Q.db(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Parses an authentication name, matched exactly and case-sensitively. A null or unknown
		/// name throws FpB.
		/// </summary>
		public void f(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = value;
				if (obj != null)
				{
					// The name table is built once on first use and stored in the shared field
					// StringSwitchTables.kin, so every instance reads the same table.
					if (StringSwitchTables.kin == null)
					{
						Dictionary<string, int> dictionary = new Dictionary<string, int>(7);
						dictionary.Add("USER_PASSWORD", 0);
						dictionary.Add("CRAMMD5", 1);
						dictionary.Add("NTLM", 2);
						dictionary.Add("APOP", 3);
						dictionary.Add("SASLPLAIN", 4);
						dictionary.Add("SASLDIGEST_MD5", 5);
						dictionary.Add("KERBEROS", 6);
						StringSwitchTables.kin = dictionary;
					}
					int num;
					// Each table value is the code passed to v(int). A new name needs both a table
					// entry and a switch case, or it falls through to the invalid-name error.
					if (StringSwitchTables.kin.TryGetValue((string)obj, out num))
					{
						switch (num)
						{
						case 0:
							this.v(0);
							return;
						case 1:
							this.v(1);
							return;
						case 2:
							this.v(2);
							return;
						case 3:
							this.v(3);
							return;
						case 4:
							this.v(4);
							return;
						case 5:
							this.v(5);
							return;
						case 6:
							this.v(6);
							return;
						}
					}
				}
				throw new CodedException("The Enum string value '" + value.ToString() + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void N(string value)
		{
			try
			{
				this.holder.Q.Sj(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Getters like this one are not wrapped. An CodedException thrown here reaches the caller unchanged.
		/// </summary>
		public bool i()
		{
			return this.holder.Q.mI();
		}
		public void S(bool value)
		{
			try
			{
				this.holder.Q.Ft(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Passing null clears the object set through Fe. L() installs a new default RLg instead.
		/// </summary>
		public void v()
		{
			try
			{
				this.holder.Q.Fe(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void L()
		{
			try
			{
				this.holder.Q.Fe(new RLg());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public bool O()
		{
			return this.holder.Q.mN().S();
		}
		public void J(bool value)
		{
			try
			{
				this.holder.Q.mN().w(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int S()
		{
			return this.holder.Q.mN().m();
		}
		/// <summary>
		/// Turns the firewall code into its name. A code outside 0 to 3 throws FpB.
		/// </summary>
		public string a()
		{
			int num;
			try
			{
				num = this.S();
				switch (num)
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
					throw new CodedException("The Enum value '" + num.ToString() + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void u(int value)
		{
			try
			{
				this.holder.Q.mN().v(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Firewall names are compared with ==, which is exact and case-sensitive. Anything else
		/// throws FpB.
		/// </summary>
		public void Q(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				string text = value;
				if (text == "NONE")
				{
					this.u(0);
				}
				else
				{
					if (!(text == "TUNNEL"))
					{
						if (text != "SOCKS4")
						{
							if (!(text == "SOCKS5"))
							{
								throw new CodedException("The Enum string value '" + value + "' is invalid.");
							}
							this.u(3);
						}
						else
						{
							this.u(2);
						}
					}
					else
					{
						this.u(1);
					}
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string B()
		{
			return this.holder.Q.mN().D();
		}
		public void L(string value)
		{
			try
			{
				this.holder.Q.mN().u(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string WQ()
		{
			return this.holder.Q.mN().B();
		}
		public void P(string value)
		{
			try
			{
				this.holder.Q.mN().X(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int WJ()
		{
			return this.holder.Q.mN().y();
		}
		public void r(int value)
		{
			try
			{
				this.holder.Q.mN().S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Wi()
		{
			return this.holder.Q.mN().C();
		}
		public void E(string value)
		{
			try
			{
				this.holder.Q.mN().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public bool Wv()
		{
			return this.holder.Q.X();
		}
		public bool WL()
		{
			return this.holder.Q.ac();
		}
		public void yd(bool value)
		{
			try
			{
				this.holder.Q.Sc(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string WO()
		{
			return this.holder.Q.C();
		}
		public string WS()
		{
			return ((RdH)this.holder.Q).a();
		}
		public void yy(string value)
		{
			try
			{
				this.holder.Q.T(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Wa()
		{
			return this.holder.Q.bo();
		}
		public void yA(string value)
		{
			try
			{
				this.holder.Q.dn(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int WB()
		{
			return this.holder.Q.ae();
		}
		public void yW(int value)
		{
			try
			{
				this.holder.Q.SR(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string tQ()
		{
			return this.holder.Q.av();
		}
		public void yk(string value)
		{
			try
			{
				this.holder.Q.m(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int tJ()
		{
			return this.holder.Q.at();
		}
		public void yt(int value)
		{
			try
			{
				this.holder.Q.Sk(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Returns the component's array directly, without a copy.
		/// </summary>
		public byte[] ti()
		{
			return this.holder.Q.ak();
		}
		public string tv()
		{
			return this.holder.Q.az();
		}
		public int tL()
		{
			return this.holder.Q.ar();
		}
		public string tO()
		{
			return this.holder.Q.aX();
		}
		public string tS()
		{
			return this.holder.Q.aO();
		}
		/// <summary>
		/// The count bounds the index accepted by yG, v(int,string), yv and P(int,string). An index
		/// outside 0 to count-1 fails in the list indexer, and that error is not wrapped.
		/// </summary>
		public int ta()
		{
			return this.holder.Q.aQ().Count;
		}
		public string yG(int index)
		{
			// The list element is cast to RLj. An element of another type throws
			// InvalidCastException, which is not wrapped.
			return ((RLj)this.holder.Q.aQ()[index]).T();
		}
		public void v(int index, string value)
		{
			try
			{
				((RLj)this.holder.Q.aQ()[index]).T(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yv(int index)
		{
			return ((RLj)this.holder.Q.aQ()[index]).v();
		}
		public void P(int index, string value)
		{
			try
			{
				((RLj)this.holder.Q.aQ()[index]).f(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string tB()
		{
			return this.holder.Q.ad();
		}
		public int JQ()
		{
			return this.holder.Q.aU();
		}
		public void yM(int value)
		{
			try
			{
				this.holder.Q.SA(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// The count bounds the index accepted by the RpQ accessors below. An out-of-range index is
		/// not wrapped as FpB.
		/// </summary>
		public int JW()
		{
			return this.holder.Q.aW().Count;
		}
		public string yf(int index)
		{
			// The element's value is cast to string. A value of another type throws
			// InvalidCastException.
			return (string)((RpQ)this.holder.Q.aW()[index]).Q();
		}
		public void w(int index, string value)
		{
			try
			{
				((RpQ)this.holder.Q.aW()[index]).Q(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yN(int index)
		{
			return ((RpQ)this.holder.Q.aW()[index]).i();
		}
		public void Q(int index, string value)
		{
			try
			{
				((RpQ)this.holder.Q.aW()[index]).f(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string yS(int index)
		{
			return ((RpQ)this.holder.Q.aW()[index]).u();
		}
		public void N(int index, string value)
		{
			try
			{
				((RpQ)this.holder.Q.aW()[index]).v(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int yh(int index)
		{
			return ((RpQ)this.holder.Q.aW()[index]).L();
		}
		public void i(int index, int value)
		{
			try
			{
				((RpQ)this.holder.Q.aW()[index]).N(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Jt()
		{
			return this.holder.Q.Lb();
		}
		public int JJ()
		{
			return this.holder.Q.aJ();
		}
		public string Ji()
		{
			return this.holder.Q.aG();
		}
		public string JU()
		{
			return this.holder.Q.@as();
		}
		public string Jv()
		{
			return this.holder.Q.La();
		}
		public string JF()
		{
			return this.holder.Q.aP();
		}
		public string JR()
		{
			return this.holder.Q.an();
		}
		public void yJ(string value)
		{
			try
			{
				this.holder.Q.SD(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// These overloads each replace the whole RSS set through YN. JL passes null to clear it.
		/// </summary>
		public void JL()
		{
			try
			{
				this.holder.Q.YN(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Jn()
		{
			try
			{
				this.holder.Q.YN(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void yu(bool flag)
		{
			try
			{
				this.holder.Q.YN(new RSS(flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void yQ(string text)
		{
			try
			{
				this.holder.Q.YN(new RSS(text));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void f(string text, bool flag)
		{
			try
			{
				this.holder.Q.YN(new RSS(text, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void yL(byte[] data)
		{
			try
			{
				// The array is cloned, so changes the caller makes afterwards do not reach the
				// component. A null array stays null.
				this.holder.Q.YN(new RSS((data != null) ? ((byte[])data.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void K(byte[] data, bool flag)
		{
			try
			{
				this.holder.Q.YN(new RSS((data != null) ? ((byte[])data.Clone()) : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// The store is given as a string here. The overloads that take byte[] clone the store and
		/// the subject before passing them on.
		/// </summary>
		public void T(int storeType, string store, string password, string subject)
		{
			try
			{
				this.holder.Q.YN(new RSS(storeType, store, password, subject));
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
				this.holder.Q.YN(new RSS(storeType, store, password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void B(int storeType, string store, string password, byte[] subject)
		{
			try
			{
				this.holder.Q.YN(new RSS(storeType, store, password, (subject != null) ? ((byte[])subject.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void O(int storeType, string store, string password, byte[] subject, bool flag)
		{
			try
			{
				this.holder.Q.YN(new RSS(storeType, store, password, (subject != null) ? ((byte[])subject.Clone()) : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void L(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				this.holder.Q.YN(new RSS(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void F(int storeType, byte[] store, string password, string subject, bool flag)
		{
			try
			{
				this.holder.Q.YN(new RSS(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void u(int storeType, byte[] store, string password, byte[] subject)
		{
			try
			{
				this.holder.Q.YN(new RSS(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, (subject != null) ? ((byte[])subject.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void g(int storeType, byte[] store, string password, byte[] subject, bool flag)
		{
			try
			{
				this.holder.Q.YN(new RSS(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, (subject != null) ? ((byte[])subject.Clone()) : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// These accessors read from the object returned by mT(). They assume mT() does not return
		/// null.
		/// </summary>
		public string Je()
		{
			return this.holder.Q.mT().DH();
		}
		public byte[] Jc()
		{
			return this.holder.Q.mT().S();
		}
		public void yI(byte[] value)
		{
			try
			{
				this.holder.Q.mT().a((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Only the given range of the array is passed through TextByteUtil.S, not the whole array.
		/// </summary>
		public void v(byte[] data, int offset, int length)
		{
			try
			{
				this.holder.Q.mT().a(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// The string is converted by TextByteUtil.HP before it is stored in the same slot that yI() writes
		/// to.
		/// </summary>
		public void yP(string value)
		{
			try
			{
				this.holder.Q.mT().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string JM()
		{
			return this.holder.Q.mT().DR();
		}
		public string Jx()
		{
			return this.holder.Q.mT().Dw();
		}
		public void yb(string value)
		{
			try
			{
				this.holder.Q.mT().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Jk()
		{
			return this.holder.Q.mT().Ac();
		}
		public string JO()
		{
			return this.holder.Q.mT().DP();
		}
		public string Jp()
		{
			return this.holder.Q.mT().DI();
		}
		public bool JS()
		{
			return this.holder.Q.mT().Do();
		}
		public string JY()
		{
			return this.holder.Q.mT().Dn();
		}
		public string Jh()
		{
			return this.holder.Q.mT().Dl();
		}
		public string Ja()
		{
			return this.holder.Q.mT().Dz();
		}
		public void yc(string value)
		{
			try
			{
				this.holder.Q.mT().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int JG()
		{
			return this.holder.Q.mT().AF();
		}
		public string Jd()
		{
			return this.holder.Q.mT().AD();
		}
		public string JB()
		{
			return this.holder.Q.mT().AA();
		}
		public byte[] Jz()
		{
			return this.holder.Q.mT().J();
		}
		public void yx(byte[] value)
		{
			try
			{
				this.holder.Q.mT().O((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void O(byte[] data, int offset, int length)
		{
			try
			{
				this.holder.Q.mT().O(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void yr(string value)
		{
			try
			{
				this.holder.Q.mT().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string iQ()
		{
			return this.holder.Q.mT().P();
		}
		public void yE(string value)
		{
			try
			{
				this.holder.Q.mT().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int iW()
		{
			return this.holder.Q.mT().Q();
		}
		/// <summary>
		/// Store-type names are indexed 0 to 17. The same order is used in yz(), UL()/Au() and
		/// vG()/Wv(), so the lists must stay in step.
		/// </summary>
		public string it()
		{
			int num;
			try
			{
				num = this.iW();
				switch (num)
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
					throw new CodedException("The Enum value '" + num.ToString() + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void yo(int value)
		{
			try
			{
				this.holder.Q.mT().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Parses a store-type name through the shared cache StringSwitchTables.kio. An unmatched name throws FpB.
		/// </summary>
		public void yz(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = value;
				if (obj != null)
				{
					if (StringSwitchTables.kio == null)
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
						StringSwitchTables.kio = dictionary;
					}
					int num;
					if (StringSwitchTables.kio.TryGetValue((string)obj, out num))
					{
						switch (num)
						{
						case 0:
							this.yo(0);
							return;
						case 1:
							this.yo(1);
							return;
						case 2:
							this.yo(2);
							return;
						case 3:
							this.yo(3);
							return;
						case 4:
							this.yo(4);
							return;
						case 5:
							this.yo(5);
							return;
						case 6:
							this.yo(6);
							return;
						case 7:
							this.yo(7);
							return;
						case 8:
							this.yo(8);
							return;
						case 9:
							this.yo(9);
							return;
						case 10:
							this.yo(10);
							return;
						case 11:
							this.yo(11);
							return;
						case 12:
							this.yo(12);
							return;
						case 13:
							this.yo(13);
							return;
						case 14:
							this.yo(14);
							return;
						case 15:
							this.yo(15);
							return;
						case 16:
							this.yo(16);
							return;
						case 17:
							this.yo(17);
							return;
						}
					}
				}
				throw new CodedException("The Enum string value '" + value.ToString() + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string iJ()
		{
			return this.holder.Q.mT().DG();
		}
		public void Ad(string value)
		{
			try
			{
				this.holder.Q.mT().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ii()
		{
			return this.holder.Q.mT().Du();
		}
		public string iU()
		{
			return this.holder.Q.mT().Au();
		}
		public string iv()
		{
			return this.holder.Q.mT().AX();
		}
		public string iF()
		{
			return this.holder.Q.mT().Ae();
		}
		public string iR()
		{
			return this.holder.Q.mT().AK();
		}
		public void Ay(string value)
		{
			try
			{
				this.holder.Q.mT().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int iL()
		{
			return this.holder.Q.mT().Aw();
		}
		public void AA(int value)
		{
			try
			{
				this.holder.Q.mT().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string @in()
		{
			return this.holder.Q.mT().Ay();
		}
		/// <summary>
		/// This group mirrors the YN group but writes through dW and bW(). The two are set
		/// independently.
		/// </summary>
		public void ie()
		{
			try
			{
				this.holder.Q.dW(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void ic()
		{
			try
			{
				this.holder.Q.dW(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void AW(bool flag)
		{
			try
			{
				this.holder.Q.dW(new RSS(flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Ak(string text)
		{
			try
			{
				this.holder.Q.dW(new RSS(text));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void S(string text, bool flag)
		{
			try
			{
				this.holder.Q.dW(new RSS(text, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void At(byte[] data)
		{
			try
			{
				this.holder.Q.dW(new RSS((data != null) ? ((byte[])data.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void O(byte[] data, bool flag)
		{
			try
			{
				this.holder.Q.dW(new RSS((data != null) ? ((byte[])data.Clone()) : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void v(int storeType, string store, string password, string subject)
		{
			try
			{
				this.holder.Q.dW(new RSS(storeType, store, password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void M(int storeType, string store, string password, string subject, bool flag)
		{
			try
			{
				this.holder.Q.dW(new RSS(storeType, store, password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void J(int storeType, string store, string password, byte[] subject)
		{
			try
			{
				this.holder.Q.dW(new RSS(storeType, store, password, (subject != null) ? ((byte[])subject.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void h(int storeType, string store, string password, byte[] subject, bool flag)
		{
			try
			{
				this.holder.Q.dW(new RSS(storeType, store, password, (subject != null) ? ((byte[])subject.Clone()) : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void N(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				this.holder.Q.dW(new RSS(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void u(int storeType, byte[] store, string password, string subject, bool flag)
		{
			try
			{
				this.holder.Q.dW(new RSS(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, subject, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void C(int storeType, byte[] store, string password, byte[] subject)
		{
			try
			{
				this.holder.Q.dW(new RSS(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, (subject != null) ? ((byte[])subject.Clone()) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void X(int storeType, byte[] store, string password, byte[] subject, bool flag)
		{
			try
			{
				this.holder.Q.dW(new RSS(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, (subject != null) ? ((byte[])subject.Clone()) : null, flag));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string iM()
		{
			return this.holder.Q.bW().DH();
		}
		public byte[] ix()
		{
			return this.holder.Q.bW().S();
		}
		public void AG(byte[] value)
		{
			try
			{
				this.holder.Q.bW().a((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void g(byte[] data, int offset, int length)
		{
			try
			{
				this.holder.Q.bW().a(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Av(string value)
		{
			try
			{
				this.holder.Q.bW().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ik()
		{
			return this.holder.Q.bW().DR();
		}
		public string iO()
		{
			return this.holder.Q.bW().Dw();
		}
		public void AM(string value)
		{
			try
			{
				this.holder.Q.bW().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string ip()
		{
			return this.holder.Q.bW().Ac();
		}
		public string iS()
		{
			return this.holder.Q.bW().DP();
		}
		public string iY()
		{
			return this.holder.Q.bW().DI();
		}
		public bool ih()
		{
			return this.holder.Q.bW().Do();
		}
		public string ia()
		{
			return this.holder.Q.bW().Dn();
		}
		public string iG()
		{
			return this.holder.Q.bW().Dl();
		}
		public string id()
		{
			return this.holder.Q.bW().Dz();
		}
		public void Af(string value)
		{
			try
			{
				this.holder.Q.bW().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int iB()
		{
			return this.holder.Q.bW().AF();
		}
		public string iz()
		{
			return this.holder.Q.bW().AD();
		}
		public string UQ()
		{
			return this.holder.Q.bW().AA();
		}
		public byte[] UJ()
		{
			return this.holder.Q.bW().J();
		}
		public void AN(byte[] value)
		{
			try
			{
				this.holder.Q.bW().O((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void u(byte[] data, int offset, int length)
		{
			try
			{
				this.holder.Q.bW().O(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void AS(string value)
		{
			try
			{
				this.holder.Q.bW().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Ui()
		{
			return this.holder.Q.bW().P();
		}
		public void Ah(string value)
		{
			try
			{
				this.holder.Q.bW().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int Uv()
		{
			return this.holder.Q.bW().Q();
		}
		public string UL()
		{
			int num;
			try
			{
				num = this.Uv();
				switch (num)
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
					throw new CodedException("The Enum value '" + num.ToString() + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void AJ(int value)
		{
			try
			{
				this.holder.Q.bW().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Au(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = value;
				if (obj != null)
				{
					if (StringSwitchTables.kip == null)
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
						StringSwitchTables.kip = dictionary;
					}
					int num;
					// This lookup uses obj.ToString() where the sibling parsers cast to string.
					// For a string the two give the same result.
					if (StringSwitchTables.kip.TryGetValue(obj.ToString(), out num))
					{
						switch (num)
						{
						case 0:
							this.AJ(0);
							return;
						case 1:
							this.AJ(1);
							return;
						case 2:
							this.AJ(2);
							return;
						case 3:
							this.AJ(3);
							return;
						case 4:
							this.AJ(4);
							return;
						case 5:
							this.AJ(5);
							return;
						case 6:
							this.AJ(6);
							return;
						case 7:
							this.AJ(7);
							return;
						case 8:
							this.AJ(8);
							return;
						case 9:
							this.AJ(9);
							return;
						case 10:
							this.AJ(10);
							return;
						case 11:
							this.AJ(11);
							return;
						case 12:
							this.AJ(12);
							return;
						case 13:
							this.AJ(13);
							return;
						case 14:
							this.AJ(14);
							return;
						case 15:
							this.AJ(15);
							return;
						case 16:
							this.AJ(16);
							return;
						case 17:
							this.AJ(17);
							return;
						}
					}
				}
				throw new CodedException("The Enum string value '" + value.ToString() + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string UO()
		{
			return this.holder.Q.bW().DG();
		}
		public void AQ(string value)
		{
			try
			{
				this.holder.Q.bW().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string US()
		{
			return this.holder.Q.bW().Du();
		}
		public string Ua()
		{
			return this.holder.Q.bW().Au();
		}
		public string UB()
		{
			return this.holder.Q.bW().AX();
		}
		public string vQ()
		{
			return this.holder.Q.bW().Ae();
		}
		public string vW()
		{
			return this.holder.Q.bW().AK();
		}
		public void AL(string value)
		{
			try
			{
				this.holder.Q.bW().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int vt()
		{
			return this.holder.Q.bW().Aw();
		}
		public void AI(int value)
		{
			try
			{
				this.holder.Q.bW().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string vJ()
		{
			return this.holder.Q.bW().Ay();
		}
		/// <summary>
		/// The group below works on mj(), a third certificate slot with the same members as mT()
		/// and bW().
		/// </summary>
		public bool vi()
		{
			return this.holder.Q.bZ();
		}
		public void AP(bool value)
		{
			try
			{
				this.holder.Q.YD(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string vU()
		{
			return this.holder.Q.mj().DH();
		}
		public byte[] vv()
		{
			return this.holder.Q.mj().S();
		}
		public void Ab(byte[] value)
		{
			try
			{
				this.holder.Q.mj().a((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void X(byte[] data, int offset, int length)
		{
			try
			{
				this.holder.Q.mj().a(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Ac(string value)
		{
			try
			{
				this.holder.Q.mj().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string vF()
		{
			return this.holder.Q.mj().DR();
		}
		public string vR()
		{
			return this.holder.Q.mj().Dw();
		}
		public void Ax(string value)
		{
			try
			{
				this.holder.Q.mj().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string vL()
		{
			return this.holder.Q.mj().Ac();
		}
		public string vn()
		{
			return this.holder.Q.mj().DP();
		}
		public string ve()
		{
			return this.holder.Q.mj().DI();
		}
		public bool vc()
		{
			return this.holder.Q.mj().Do();
		}
		public string vM()
		{
			return this.holder.Q.mj().Dn();
		}
		public string vx()
		{
			return this.holder.Q.mj().Dl();
		}
		public string vk()
		{
			return this.holder.Q.mj().Dz();
		}
		public void Ar(string value)
		{
			try
			{
				this.holder.Q.mj().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int vO()
		{
			return this.holder.Q.mj().AF();
		}
		public string vp()
		{
			return this.holder.Q.mj().AD();
		}
		public string vS()
		{
			return this.holder.Q.mj().AA();
		}
		public byte[] vY()
		{
			return this.holder.Q.mj().J();
		}
		public void AE(byte[] value)
		{
			try
			{
				this.holder.Q.mj().O((value != null) ? ((byte[])value.Clone()) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void w(byte[] data, int offset, int length)
		{
			try
			{
				this.holder.Q.mj().O(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Ao(string value)
		{
			try
			{
				this.holder.Q.mj().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string vh()
		{
			return this.holder.Q.mj().P();
		}
		public void Az(string value)
		{
			try
			{
				this.holder.Q.mj().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int va()
		{
			return this.holder.Q.mj().Q();
		}
		public string vG()
		{
			int num;
			try
			{
				num = this.va();
				switch (num)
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
					throw new CodedException("The Enum value '" + num.ToString() + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Wy(int value)
		{
			try
			{
				this.holder.Q.mj().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Wv(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = value;
				if (obj != null)
				{
					if (StringSwitchTables.kiq == null)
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
						StringSwitchTables.kiq = dictionary;
					}
					int num;
					if (StringSwitchTables.kiq.TryGetValue((string)obj, out num))
					{
						switch (num)
						{
						case 0:
							this.Wy(0);
							return;
						case 1:
							this.Wy(1);
							return;
						case 2:
							this.Wy(2);
							return;
						case 3:
							this.Wy(3);
							return;
						case 4:
							this.Wy(4);
							return;
						case 5:
							this.Wy(5);
							return;
						case 6:
							this.Wy(6);
							return;
						case 7:
							this.Wy(7);
							return;
						case 8:
							this.Wy(8);
							return;
						case 9:
							this.Wy(9);
							return;
						case 10:
							this.Wy(10);
							return;
						case 11:
							this.Wy(11);
							return;
						case 12:
							this.Wy(12);
							return;
						case 13:
							this.Wy(13);
							return;
						case 14:
							this.Wy(14);
							return;
						case 15:
							this.Wy(15);
							return;
						case 16:
							this.Wy(16);
							return;
						case 17:
							this.Wy(17);
							return;
						}
					}
				}
				throw new CodedException("The Enum string value '" + value.ToString() + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string vd()
		{
			return this.holder.Q.mj().DG();
		}
		public void Wf(string value)
		{
			try
			{
				this.holder.Q.mj().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string vB()
		{
			return this.holder.Q.mj().Du();
		}
		public string vz()
		{
			return this.holder.Q.mj().Au();
		}
		public string FQ()
		{
			return this.holder.Q.mj().AX();
		}
		public string FW()
		{
			return this.holder.Q.mj().Ae();
		}
		public string Ft()
		{
			return this.holder.Q.mj().AK();
		}
		public void WN(string value)
		{
			try
			{
				this.holder.Q.mj().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int FJ()
		{
			return this.holder.Q.mj().Aw();
		}
		public void WS(int value)
		{
			try
			{
				this.holder.Q.mj().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Fi()
		{
			return this.holder.Q.mj().Ay();
		}
		public int FU()
		{
			return this.holder.Q.br();
		}
		/// <summary>
		/// TLS mode names: AUTOMATIC is 0, IMPLICIT is 1, EXPLICIT is 2 and NONE is 3. A code
		/// outside 0 to 3 throws FpB.
		/// </summary>
		public string Fv()
		{
			int num;
			try
			{
				num = this.FU();
				switch (num)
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
					throw new CodedException("The Enum value '" + num.ToString() + "' is invalid.");
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void WJ(int value)
		{
			try
			{
				this.holder.Q.YX(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// The second null check after the first can never be true. Matching is exact and
		/// case-sensitive.
		/// </summary>
		public void Wu(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				string obj = value;
				if (obj == null)
				{
					throw new CodedException("The Enum string value '" + value + "' is invalid.");
				}
				if (obj != "AUTOMATIC")
				{
					if (obj != "IMPLICIT")
					{
						if (obj != "EXPLICIT")
						{
							if (!(obj == "NONE"))
							{
								throw new CodedException("The Enum string value '" + value + "' is invalid.");
							}
							this.WJ(3);
						}
						else
						{
							this.WJ(2);
						}
					}
					else
					{
						this.WJ(1);
					}
				}
				else
				{
					this.WJ(0);
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public int FF()
		{
			return ((RdS)this.holder.Q).H();
		}
		public void WQ(int value)
		{
			try
			{
				this.holder.Q.de(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public long FR()
		{
			return this.holder.Q.am();
		}
		public string FL()
		{
			return this.holder.Q.ay();
		}
		public void WL(string value)
		{
			try
			{
				this.holder.Q.SS(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Returns the component's result, or throws FpB. The value is never wrapped or changed.
		/// </summary>
		public string WP(string value)
		{
			string result;
			try
			{
				result = ((ComponentCore)this.holder.Q).m(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}
		/// <summary>
		/// The operations below only forward to the component and wrap CodedException. They add no state
		/// checks of their own.
		/// </summary>
		public void Fn()
		{
			try
			{
				this.holder.Q.a();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Fe()
		{
			try
			{
				this.holder.Q.L();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Fc()
		{
			try
			{
				this.holder.Q.i();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void FM()
		{
			try
			{
				this.holder.Q.tP();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Fx()
		{
			try
			{
				this.holder.Q.bx();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void Fk()
		{
			try
			{
				this.holder.Q.y();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void FO()
		{
			try
			{
				this.holder.Q.P();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public string Wr(string value)
		{
			string result;
			try
			{
				result = this.holder.Q.S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}
		public void Fp()
		{
			try
			{
				this.holder.Q.bp();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void FS()
		{
			try
			{
				this.holder.Q.f();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		public void FY()
		{
			try
			{
				this.holder.Q.v();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// The stream is cast to StreamWrapperBase. Any other Stream throws InvalidCastException, which is not
		/// wrapped as FpB.
		/// </summary>
		public void WE(Stream stream)
		{
			try
			{
				this.holder.Q.D((StreamWrapperBase)stream);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}
		/// <summary>
		/// Each callback below is dropped silently when no listener is set. Otherwise its arguments
		/// are forwarded unchanged.
		/// </summary>
		public virtual void ex(string name, int number, string text)
		{
			if (this.listener != null)
			{
				this.listener.eb(name, number, text);
			}
		}
		public virtual void nM(int code)
		{
			if (this.listener != null)
			{
				this.listener.ot(code);
			}
		}
		public virtual void Ih(int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.Ro(code, text);
			}
		}
		public virtual void Ib(string name, string text)
		{
			if (this.listener != null)
			{
				this.listener.Rq(name, text);
			}
		}
		public virtual void ee(int code, string text, int number)
		{
			if (this.listener != null)
			{
				this.listener.es(code, text, number);
			}
		}
		public virtual void Is(int code, string text)
		{
			if (this.listener != null)
			{
				this.listener.RG(code, text);
			}
		}
		/// <summary>
		/// The accept array is passed by reference, so a listener can write its decision into it
		/// for the component to read.
		/// </summary>
		public virtual void j(byte[] data, string first, string second, string third, bool[] accept)
		{
			if (this.listener != null)
			{
				this.listener.z(data, first, second, third, accept);
			}
		}
		public virtual void nU(string text)
		{
			if (this.listener != null)
			{
				this.listener.oU(text);
			}
		}
		public virtual void nh(int code)
		{
			if (this.listener != null)
			{
				this.listener.oW(code);
			}
		}
		/// <summary>
		/// The data array is forwarded without a copy. The listener sees the same buffer the
		/// component passed in.
		/// </summary>
		public virtual void b(int code, long position, int count, byte[] data, bool flag)
		{
			if (this.listener != null)
			{
				this.listener.lA(code, position, count, data, flag);
			}
		}
	}
}
