using System;
using System.Collections;
using System.Collections.Generic;

namespace kwo170n
{
	internal class FBg : RQZ, Ewa, IDisposable
	{
		public const int jxm = 0;

		public const int jxn = 1;

		public const int jxo = 2;

		public const int jxp = 3;

		public const int U = 4;

		public const int jxq = 5;

		public const int jxr = 6;

		public const int jxs = 0;

		public const int jxt = 1;

		public const int M = 2;

		public const int R = 0;

		public const int p = 1;

		public const int l = 2;

		private RYO engine;

		private wn.D events;

		public FBg() : this(null)
		{
		}

		public FBg(FBR c)
		{
			this.events = new wn.D();
			this.engine = null;
			this.events.w = null;
			this.events.w = c;
			try
			{
				this.engine = new RYO(this, this);
				this.engine.YJ("");
				this.engine.Yf("");
				this.engine.YX(0);
				this.engine.i(0);
				this.engine.pJ(0);
				this.engine.T("");
				this.engine.Yi("");
				this.engine.de(60);
				this.engine.UE(0L);
				this.engine.bs("");
				this.engine.Ym("");
			}
			catch (CodedException)
			{
			}
		}

		public void Dispose()
		{
			if (this.engine != null)
			{
				this.engine.Dispose();
				this.engine = null;
			}
		}

		public void P(FBR c)
		{
			this.events.w = c;
		}

		public string i()
		{
			object value = this.engine.Kg();
			return (string)value;
		}

		public void y(string c)
		{
			try
			{
				this.engine.YJ(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string w()
		{
			object value = this.engine.Kx();
			return value as string;
		}

		public void J(string c)
		{
			try
			{
				this.engine.Yf(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int D()
		{
			int value = this.engine.KQ();
			return value;
		}

		public string O()
		{
			try
			{
				int value = this.D();
				IEquatable<string> result;
				switch (value)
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'ο', 1007));
				}
				return result as string;
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void B(int c)
		{
			try
			{
				this.engine.YX(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void N(string c)
		{
			try
			{
				if (c == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				IComparable<string> comparable = ResultColumn.F<string>(c, 987, 'Ϧ');
				if (comparable is string)
				{
					if (StringSwitchTables.eV == null)
					{
						StringSwitchTables.eV = new Dictionary<string, int>(7)
						{
							{ "BASIC", 0 },
							{ "DIGEST", 1 },
							{ "PROPRIETARY", 2 },
							{ "NONE", 3 },
							{ "NTLM", 4 },
							{ "NEGOTIATE", 5 },
							{ "OAUTH", 6 }
						};
					}
					int num;
					if (StringSwitchTables.eV.TryGetValue(comparable as string, out num))
					{
						switch (num)
						{
						case 0:
							this.B(0);
							return;
						case 1:
							this.B(1);
							return;
						case 2:
							this.B(2);
							return;
						case 3:
							this.B(3);
							return;
						case 4:
							this.B(4);
							return;
						case 5:
							this.B(5);
							return;
						case 6:
							this.B(6);
							return;
						}
					}
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", c, "' is invalid.", '͞', 872));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public bool a()
		{
			bool value = this.engine.mI();
			return value;
		}

		public void C(bool c)
		{
			try
			{
				this.engine.Ft(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string C()
		{
			object value = this.engine.Kt();
			return (string)value;
		}

		public void H(string c)
		{
			try
			{
				this.engine.bz(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void T(int c)
		{
			RHn.j<ArrayList>(this.engine.El(), c, 375, 'ž');
		}

		public void T()
		{
			RXH.a<ArrayList>(this.engine.El(), 618, 534);
		}

		public void S()
		{
			ListAddProxy.R<object, ArrayList>(this.engine.El(), new RHS(), 948, 983);
		}

		public void i(string c, string e)
		{
			ListAddProxy.R<object, ArrayList>(this.engine.El(), new RHS(c, e), 105, 10);
		}

		public int X()
		{
			int value = aR.O<ArrayList>(this.engine.El(), '\u0089', 'ì');
			return value;
		}

		public string v(int c)
		{
			object obj = ((RHS)MM.E<ArrayList>(this.engine.El(), c, 127, 113)).sz();
			return (string)obj;
		}

		public string L(int c)
		{
			IEquatable<string> equatable = ((RHS)MM.E<ArrayList>(this.engine.El(), c, 47, 33)).sV();
			return (string)equatable;
		}

		public string PW(int c)
		{
			IComparable comparable = ((RHS)MM.E<ArrayList>(this.engine.El(), c, 714, 708)).sM();
			return comparable as string;
		}

		public void Q(int c, string e)
		{
			try
			{
				((RHS)MM.E<ArrayList>(this.engine.El(), c, 563, 573)).H(e);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string PP(int c)
		{
			IComparable<string> comparable = ((RHS)MM.E<ArrayList>(this.engine.El(), c, 427, 421)).hA();
			return (string)comparable;
		}

		public bool Pk(int c)
		{
			bool value = ((RHS)MM.E<ArrayList>(this.engine.El(), c, 179, 189)).hl();
			return value;
		}

		public string Py(int c)
		{
			object obj = ((RHS)MM.E<ArrayList>(this.engine.El(), c, 12, 2)).sF();
			return obj as string;
		}

		public void u(int c, string e)
		{
			try
			{
				((RHS)MM.E<ArrayList>(this.engine.El(), c, 862, 848)).O(e);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int H()
		{
			int value = this.engine.v();
			return value;
		}

		public string f()
		{
			try
			{
				int value = this.H();
				IConvertible convertible;
				switch (value)
				{
				case 0:
					convertible = "URLENCODING";
					break;
				case 1:
					convertible = "MULTIPART_FORM_DATA";
					break;
				case 2:
					convertible = "QUERY_STRING";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'ʳ', 739));
				}
				return (string)convertible;
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Po(int c)
		{
			try
			{
				this.engine.i(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void PJ(string c)
		{
			try
			{
				if (c == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				IConvertible convertible = ResultColumn.F<string>(c, 613, 'ɘ');
				if (convertible is string)
				{
					if (FRC.F<string, string>(convertible as string, "URLENCODING", 731, 738))
					{
						this.Po(0);
						return;
					}
					if (FRC.F<string, string>(convertible as string, "MULTIPART_FORM_DATA", 836, 893))
					{
						this.Po(1);
						return;
					}
					if (FRC.F<string, string>((string)convertible, "QUERY_STRING", 823, 782))
					{
						this.Po(2);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + c + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void v()
		{
			try
			{
				this.engine.Fe(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void g()
		{
			try
			{
				this.engine.Fe(new RLg());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public bool K()
		{
			bool value = this.engine.mN().S();
			return value;
		}

		public void PB(bool c)
		{
			try
			{
				this.engine.mN().w(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int wi()
		{
			int value = this.engine.mN().m();
			return value;
		}

		public string ww()
		{
			try
			{
				int value = this.wi();
				IComparable<string> result;
				switch (value)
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'Å', 149));
				}
				return result as string;
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Pe(int c)
		{
			try
			{
				this.engine.mN().v(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void PM(string c)
		{
			try
			{
				if (c == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(c, 820, '̉');
				if (obj != null)
				{
					if (FRC.F<string, string>(obj as string, "NONE", 785, 808))
					{
						this.Pe(0);
						return;
					}
					if (FRC.F<string, string>(obj as string, "TUNNEL", 987, 994))
					{
						this.Pe(1);
						return;
					}
					if (FRC.F<string, string>(obj as string, "SOCKS4", 947, 906))
					{
						this.Pe(2);
						return;
					}
					if (FRC.F<string, string>(obj as string, "SOCKS5", 818, 779))
					{
						this.Pe(3);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + c + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string wj()
		{
			IComparable comparable = this.engine.mN().D();
			return (string)comparable;
		}

		public void PU(string c)
		{
			try
			{
				this.engine.mN().u(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string wD()
		{
			IEnumerable enumerable = this.engine.mN().B();
			return (string)enumerable;
		}

		public void PN(string c)
		{
			try
			{
				this.engine.mN().X(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int wU()
		{
			int value = this.engine.mN().y();
			return value;
		}

		public void PG(int c)
		{
			try
			{
				this.engine.mN().S(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string wO()
		{
			IComparable<string> comparable = this.engine.mN().C();
			return (string)comparable;
		}

		public void PR(string c)
		{
			try
			{
				this.engine.mN().g(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int wb()
		{
			int value = this.engine.KZ();
			return value;
		}

		public string wa()
		{
			try
			{
				int value = this.wb();
				IEnumerable enumerable;
				switch (value)
				{
				case 0:
					enumerable = "NEVER";
					break;
				case 1:
					enumerable = "ALWAYS";
					break;
				case 2:
					enumerable = "SAME_SCHEME";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '͚', 778));
				}
				return (string)enumerable;
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void PC(int c)
		{
			try
			{
				this.engine.pJ(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Ps(string c)
		{
			try
			{
				if (c == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				IEnumerable enumerable = ResultColumn.F<string>(c, 190, '\u0083');
				if (enumerable is string)
				{
					if (FRC.F<string, string>((string)enumerable, "NEVER", 299, 274))
					{
						this.PC(0);
						return;
					}
					if (FRC.F<string, string>((string)enumerable, "ALWAYS", 856, 865))
					{
						this.PC(1);
						return;
					}
					if (FRC.F<string, string>(enumerable as string, "SAME_SCHEME", 761, 704))
					{
						this.PC(2);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + c + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void PH(int c)
		{
			RHn.j<ArrayList>(this.engine.g(), c, 484, 'ǭ');
		}

		public void wC()
		{
			RXH.a<ArrayList>(this.engine.g(), 625, 525);
		}

		public void wM()
		{
			ListAddProxy.R<object, ArrayList>(this.engine.g(), new RLd(), 898, 993);
		}

		public void L(string c, string e)
		{
			ListAddProxy.R<object, ArrayList>(this.engine.g(), new RLd(c, e), 1011, 912);
		}

		public int wR()
		{
			int value = aR.O<ArrayList>(this.engine.g(), 'Β', 'Ϸ');
			return value;
		}

		public string PA(int c)
		{
			IComparable<string> comparable = ((RLd)MM.E<ArrayList>(this.engine.g(), c, 885, 891)).P();
			return comparable as string;
		}

		public void y(int c, string e)
		{
			try
			{
				((RLd)MM.E<ArrayList>(this.engine.g(), c, 56, 54)).jU(e);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string PT(int c)
		{
			IConvertible convertible = ((RLk)(RLd)MM.E<ArrayList>(this.engine.g(), c, 901, 907)).K();
			return (string)convertible;
		}

		public void N(int c, string e)
		{
			try
			{
				((RLd)MM.E<ArrayList>(this.engine.g(), c, 681, 679)).jW(e);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string PF(int c)
		{
			IEnumerable enumerable = ((RLd)MM.E<ArrayList>(this.engine.g(), c, 736, 750)).K();
			return enumerable as string;
		}

		public void B(int c, string e)
		{
			try
			{
				((RLd)MM.E<ArrayList>(this.engine.g(), c, 498, 508)).Q(e);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string wp()
		{
			object value = this.engine.Kc();
			return (string)value;
		}

		public void PI(string c)
		{
			try
			{
				this.engine.pE(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public bool wl()
		{
			bool value = this.engine.lm();
			return value;
		}

		public string wT()
		{
			ICloneable cloneable = ((RdH)this.engine).a();
			return cloneable as string;
		}

		public void Pq(string c)
		{
			try
			{
				this.engine.T(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string wS()
		{
			object value = this.engine.bo();
			return value as string;
		}

		public void Pv(string c)
		{
			try
			{
				this.engine.dn(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string wX()
		{
			IComparable comparable = this.engine.KY();
			return (string)comparable;
		}

		public void Pd(string c)
		{
			try
			{
				this.engine.pm(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int wH()
		{
			int value = aR.O<ArrayList>(this.engine.EE(), 'ɞ', 'Ȼ');
			return value;
		}

		public string Px(int c)
		{
			IEnumerable enumerable = ((RLj)MM.E<ArrayList>(this.engine.EE(), c, 856, 854)).T();
			return (string)enumerable;
		}

		public void J(int c, string e)
		{
			try
			{
				((RLj)MM.E<ArrayList>(this.engine.EE(), c, 609, 623)).T(e);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string PL(int c)
		{
			object obj = ((RLj)MM.E<ArrayList>(this.engine.EE(), c, 258, 268)).v();
			return obj as string;
		}

		public void K(int c, string e)
		{
			try
			{
				((RLj)MM.E<ArrayList>(this.engine.EE(), c, 742, 744)).f(e);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string wY()
		{
			IComparable comparable = this.engine.Ku();
			return comparable as string;
		}

		public void Pz(string c)
		{
			try
			{
				this.engine.Yi(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void wf()
		{
			try
			{
				this.engine.bJ(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void we()
		{
			try
			{
				this.engine.bJ(new RjL());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void a(string c, int e)
		{
			try
			{
				this.engine.bJ(new RjL(c, e));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void i(string c, int e, string h, string n)
		{
			try
			{
				this.engine.bJ(new RjL(c, e, h, n));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int wq()
		{
			int value = this.engine.KK().S();
			return value;
		}

		public string wv()
		{
			try
			{
				int value = this.wq();
				IConvertible convertible;
				switch (value)
				{
				case 0:
					convertible = "BASIC";
					break;
				case 1:
					convertible = "DIGEST";
					break;
				case 2:
					convertible = "PROPRIETARY";
					break;
				case 3:
					convertible = "NONE";
					break;
				case 4:
					convertible = "NTLM";
					break;
				case 5:
					convertible = "NEGOTIATE";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'ǿ', 431));
				}
				return (string)convertible;
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void kP(int c)
		{
			try
			{
				this.engine.KK().B(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void ky(string c)
		{
			try
			{
				if (c == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				IEnumerable enumerable = ResultColumn.F<string>(c, 289, 'Ĝ');
				if (enumerable != null)
				{
					if (StringSwitchTables.ey == null)
					{
						StringSwitchTables.ey = new Dictionary<string, int>(6)
						{
							{ "BASIC", 0 },
							{ "DIGEST", 1 },
							{ "PROPRIETARY", 2 },
							{ "NONE", 3 },
							{ "NTLM", 4 },
							{ "NEGOTIATE", 5 }
						};
					}
					int num;
					if (StringSwitchTables.ey.TryGetValue(enumerable as string, out num))
					{
						switch (num)
						{
						case 0:
							this.kP(0);
							return;
						case 1:
							this.kP(1);
							return;
						case 2:
							this.kP(2);
							return;
						case 3:
							this.kP(3);
							return;
						case 4:
							this.kP(4);
							return;
						case 5:
							this.kP(5);
							return;
						}
					}
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", c, "' is invalid.", 'į', 281));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public bool wg()
		{
			bool value = this.engine.KK().u();
			return value;
		}

		public void kJ(bool c)
		{
			try
			{
				this.engine.KK().K(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string wn()
		{
			IEquatable<string> equatable = this.engine.KK().m();
			return (string)equatable;
		}

		public void kB(string c)
		{
			try
			{
				this.engine.KK().u(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int wK()
		{
			int value = this.engine.KK().P();
			return value;
		}

		public void kN(int c)
		{
			try
			{
				this.engine.KK().v(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string wz()
		{
			IEquatable<string> equatable = this.engine.KK().v();
			return (string)equatable;
		}

		public void kC(string c)
		{
			try
			{
				this.engine.KK().J(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int ji()
		{
			int value = this.engine.KK().K();
			return value;
		}

		public string jw()
		{
			try
			{
				int value = this.ji();
				IEnumerable enumerable;
				switch (value)
				{
				case 0:
					enumerable = "AUTOMATIC";
					break;
				case 1:
					enumerable = "ALWAYS";
					break;
				case 2:
					enumerable = "NEVER";
					break;
				case 3:
					enumerable = "TUNNEL";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'c', 51));
				}
				return (string)enumerable;
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void kH(int c)
		{
			try
			{
				this.engine.KK().N(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void kT(string c)
		{
			try
			{
				if (c == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				ICloneable cloneable = ResultColumn.F<string>(c, 393, 'ƴ');
				if (cloneable != null)
				{
					if (FRC.F<string, string>(cloneable as string, "AUTOMATIC", 213, 236))
					{
						this.kH(0);
						return;
					}
					if (FRC.F<string, string>((string)cloneable, "ALWAYS", 238, 215))
					{
						this.kH(1);
						return;
					}
					if (FRC.F<string, string>(cloneable as string, "NEVER", 704, 761))
					{
						this.kH(2);
						return;
					}
					if (FRC.F<string, string>((string)cloneable, "TUNNEL", 229, 220))
					{
						this.kH(3);
						return;
					}
				}
				throw new CodedException("The Enum string value '" + c + "' is invalid.");
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string jD()
		{
			IEnumerable enumerable = this.engine.KK().T();
			return (string)enumerable;
		}

		public void kv(string c)
		{
			try
			{
				this.engine.KK().C(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string jO()
		{
			ICloneable cloneable = this.engine.KJ();
			return cloneable as string;
		}

		public void kL(string c)
		{
			try
			{
				this.engine.pr(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void ja()
		{
			try
			{
				this.engine.YN(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void jC()
		{
			try
			{
				this.engine.YN(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yW(bool c)
		{
			try
			{
				this.engine.YN(new RSS(c));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yP(string c)
		{
			try
			{
				this.engine.YN(new RSS(c));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void H(string c, bool e)
		{
			try
			{
				this.engine.YN(new RSS(c, e));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yk(byte[] c)
		{
			try
			{
				this.engine.YN(new RSS((c != null) ? ((byte[])ndF.T<Array>(c, 'z', '@')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void S(byte[] c, bool e)
		{
			try
			{
				this.engine.YN(new RSS((c != null) ? ((byte[])ndF.T<Array>(c, 'ơ', 'ƛ')) : null, e));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Q(int c, string e, string h, string n)
		{
			try
			{
				this.engine.YN(new RSS(c, e, h, n));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void r(int c, string e, string h, string n, bool q)
		{
			try
			{
				this.engine.YN(new RSS(c, e, h, n, q));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void u(int c, string e, string h, byte[] n)
		{
			try
			{
				this.engine.YN(new RSS(c, e, h, (n != null) ? ((byte[])ndF.T<Array>(n, '˚', 'ˠ')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void D(int c, string e, string h, byte[] n, bool q)
		{
			try
			{
				this.engine.YN(new RSS(c, e, h, (n != null) ? ((byte[])ndF.T<Array>(n, 'ö', 'Ì')) : null, q));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void L(int c, byte[] e, string h, string n)
		{
			try
			{
				this.engine.YN(new RSS(c, (e != null) ? ((byte[])ndF.T<Array>(e, '\u008A', '°')) : null, h, n));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void B(int c, byte[] e, string h, string n, bool q)
		{
			try
			{
				this.engine.YN(new RSS(c, (e != null) ? ((byte[])ndF.T<Array>(e, 'R', 'h')) : null, h, n, q));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void y(int c, byte[] e, string h, byte[] n)
		{
			try
			{
				this.engine.YN(new RSS(c, (e != null) ? ((byte[])ndF.T<Array>(e, '͖', 'ͬ')) : null, h, (n != null) ? ((byte[])ndF.T<Array>(n, 'ô', 'Î')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void y(int c, byte[] e, string h, byte[] n, bool q)
		{
			try
			{
				this.engine.YN(new RSS(c, (e != null) ? ((byte[])ndF.T<Array>(e, '3', '\t')) : null, h, (n != null) ? ((byte[])ndF.T<Array>(n, '|', 'F')) : null, q));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string jT()
		{
			IConvertible convertible = this.engine.mT().DH();
			return (string)convertible;
		}

		public byte[] jS()
		{
			Array array = this.engine.mT().S();
			return (byte[])array;
		}

		public void yy(byte[] c)
		{
			try
			{
				this.engine.mT().a((c != null) ? ((byte[])ndF.T<Array>(c, '̀', '̺')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void v(byte[] c, int e, int h)
		{
			try
			{
				this.engine.mT().a(TextByteUtil.S(c, e, h));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yo(string c)
		{
			try
			{
				this.engine.mT().a(TextByteUtil.HP(c));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string jX()
		{
			IEnumerable enumerable = this.engine.mT().DR();
			return enumerable as string;
		}

		public string jH()
		{
			object value = this.engine.mT().Dw();
			return (string)value;
		}

		public void yJ(string c)
		{
			try
			{
				this.engine.mT().r(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string jf()
		{
			object value = this.engine.mT().Ac();
			return value as string;
		}

		public string jv()
		{
			IConvertible convertible = this.engine.mT().DP();
			return convertible as string;
		}

		public string jg()
		{
			ICloneable cloneable = this.engine.mT().DI();
			return cloneable as string;
		}

		public bool jK()
		{
			bool value = this.engine.mT().Do();
			return value;
		}

		public string Di()
		{
			ICloneable cloneable = this.engine.mT().Dn();
			return cloneable as string;
		}

		public string Dw()
		{
			IComparable<string> comparable = this.engine.mT().Dl();
			return (string)comparable;
		}

		public string Dj()
		{
			object value = this.engine.mT().Dz();
			return value as string;
		}

		public void yB(string c)
		{
			try
			{
				this.engine.mT().L(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int DD()
		{
			int value = this.engine.mT().AF();
			return value;
		}

		public string DU()
		{
			IComparable comparable = this.engine.mT().AD();
			return comparable as string;
		}

		public string DO()
		{
			IComparable comparable = this.engine.mT().AA();
			return (string)comparable;
		}

		public byte[] Db()
		{
			Array array = this.engine.mT().J();
			return array as byte[];
		}

		public void ye(byte[] c)
		{
			try
			{
				this.engine.mT().O((c != null) ? ((byte[])ndF.T<Array>(c, 'ë', 'Ñ')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void P(byte[] c, int e, int h)
		{
			try
			{
				this.engine.mT().O(TextByteUtil.S(c, e, h));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yM(string c)
		{
			try
			{
				this.engine.mT().O(TextByteUtil.HP(c));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Da()
		{
			object value = this.engine.mT().P();
			return value as string;
		}

		public void yU(string c)
		{
			try
			{
				this.engine.mT().g(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int DC()
		{
			int value = this.engine.mT().Q();
			return value;
		}

		public string DM()
		{
			try
			{
				int value = this.DC();
				IEnumerable enumerable;
				switch (value)
				{
				case 0:
					enumerable = "USER";
					break;
				case 1:
					enumerable = "MACHINE";
					break;
				case 2:
					enumerable = "PFXFILE";
					break;
				case 3:
					enumerable = "PFXBLOB";
					break;
				case 4:
					enumerable = "JKSFILE";
					break;
				case 5:
					enumerable = "JKSBLOB";
					break;
				case 6:
					enumerable = "PEMKEY_FILE";
					break;
				case 7:
					enumerable = "PEMKEY_BLOB";
					break;
				case 8:
					enumerable = "PUBLIC_KEY_FILE";
					break;
				case 9:
					enumerable = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					enumerable = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					enumerable = "P7BFILE";
					break;
				case 12:
					enumerable = "P7BBLOB";
					break;
				case 13:
					enumerable = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					enumerable = "PPKFILE";
					break;
				case 15:
					enumerable = "PPKBLOB";
					break;
				case 16:
					enumerable = "XMLFILE";
					break;
				case 17:
					enumerable = "XMLBLOB";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '{', 43));
				}
				return (string)enumerable;
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yN(int c)
		{
			try
			{
				this.engine.mT().H(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yG(string c)
		{
			try
			{
				if (c == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				IComparable<string> comparable = ResultColumn.F<string>(c, 858, 'ͧ');
				if (comparable is string)
				{
					if (StringSwitchTables.et == null)
					{
						StringSwitchTables.et = new Dictionary<string, int>(18)
						{
							{ "USER", 0 },
							{ "MACHINE", 1 },
							{ "PFXFILE", 2 },
							{ "PFXBLOB", 3 },
							{ "JKSFILE", 4 },
							{ "JKSBLOB", 5 },
							{ "PEMKEY_FILE", 6 },
							{ "PEMKEY_BLOB", 7 },
							{ "PUBLIC_KEY_FILE", 8 },
							{ "PUBLIC_KEY_BLOB", 9 },
							{ "SSHPUBLIC_KEY_BLOB", 10 },
							{ "P7BFILE", 11 },
							{ "P7BBLOB", 12 },
							{ "SSHPUBLIC_KEY_FILE", 13 },
							{ "PPKFILE", 14 },
							{ "PPKBLOB", 15 },
							{ "XMLFILE", 16 },
							{ "XMLBLOB", 17 }
						};
					}
					int num;
					if (StringSwitchTables.et.TryGetValue((string)comparable, out num))
					{
						switch (num)
						{
						case 0:
							this.yN(0);
							return;
						case 1:
							this.yN(1);
							return;
						case 2:
							this.yN(2);
							return;
						case 3:
							this.yN(3);
							return;
						case 4:
							this.yN(4);
							return;
						case 5:
							this.yN(5);
							return;
						case 6:
							this.yN(6);
							return;
						case 7:
							this.yN(7);
							return;
						case 8:
							this.yN(8);
							return;
						case 9:
							this.yN(9);
							return;
						case 10:
							this.yN(10);
							return;
						case 11:
							this.yN(11);
							return;
						case 12:
							this.yN(12);
							return;
						case 13:
							this.yN(13);
							return;
						case 14:
							this.yN(14);
							return;
						case 15:
							this.yN(15);
							return;
						case 16:
							this.yN(16);
							return;
						case 17:
							this.yN(17);
							return;
						}
					}
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", c, "' is invalid.", '̈', 830));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string DR()
		{
			ICloneable cloneable = this.engine.mT().DG();
			return (string)cloneable;
		}

		public void yR(string c)
		{
			try
			{
				this.engine.mT().J(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Dp()
		{
			object value = this.engine.mT().Du();
			return (string)value;
		}

		public string Dl()
		{
			IEquatable<string> equatable = this.engine.mT().Au();
			return equatable as string;
		}

		public string DT()
		{
			IComparable<string> comparable = this.engine.mT().AX();
			return (string)comparable;
		}

		public string DS()
		{
			IComparable comparable = this.engine.mT().Ae();
			return (string)comparable;
		}

		public string DX()
		{
			IConvertible convertible = this.engine.mT().AK();
			return convertible as string;
		}

		public void yC(string c)
		{
			try
			{
				this.engine.mT().Z(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int DH()
		{
			int value = this.engine.mT().Aw();
			return value;
		}

		public void ys(int c)
		{
			try
			{
				this.engine.mT().HK(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string DY()
		{
			IComparable<string> comparable = this.engine.mT().Ay();
			return comparable as string;
		}

		public void Df()
		{
			try
			{
				this.engine.dW(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void De()
		{
			try
			{
				this.engine.dW(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yH(bool c)
		{
			try
			{
				this.engine.dW(new RSS(c));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yA(string c)
		{
			try
			{
				this.engine.dW(new RSS(c));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void r(string c, bool e)
		{
			try
			{
				this.engine.dW(new RSS(c, e));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yT(byte[] c)
		{
			try
			{
				this.engine.dW(new RSS((c != null) ? ((byte[])ndF.T<Array>(c, 'ȥ', 'ȟ')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void pi(byte[] c, bool e)
		{
			try
			{
				this.engine.dW(new RSS((c != null) ? ((byte[])ndF.T<Array>(c, 'ͦ', '͜')) : null, e));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void N(int c, string e, string h, string n)
		{
			try
			{
				this.engine.dW(new RSS(c, e, h, n));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void m(int c, string e, string h, string n, bool q)
		{
			try
			{
				this.engine.dW(new RSS(c, e, h, n, q));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void B(int c, string e, string h, byte[] n)
		{
			try
			{
				this.engine.dW(new RSS(c, e, h, (n != null) ? ((byte[])ndF.T<Array>(n, 'î', 'Ô')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void C(int c, string e, string h, byte[] n, bool q)
		{
			try
			{
				this.engine.dW(new RSS(c, e, h, (n != null) ? ((byte[])ndF.T<Array>(n, '\u0017', '-')) : null, q));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void J(int c, byte[] e, string h, string n)
		{
			try
			{
				this.engine.dW(new RSS(c, (e != null) ? ((byte[])ndF.T<Array>(e, '˩', '˓')) : null, h, n));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void g(int c, byte[] e, string h, string n, bool q)
		{
			try
			{
				this.engine.dW(new RSS(c, (e != null) ? ((byte[])ndF.T<Array>(e, 'ô', 'Î')) : null, h, n, q));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void K(int c, byte[] e, string h, byte[] n)
		{
			try
			{
				this.engine.dW(new RSS(c, (e != null) ? ((byte[])ndF.T<Array>(e, 'ϵ', 'Ϗ')) : null, h, (n != null) ? ((byte[])ndF.T<Array>(n, 'ƺ', 'ƀ')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void S(int c, byte[] e, string h, byte[] n, bool q)
		{
			try
			{
				this.engine.dW(new RSS(c, (e != null) ? ((byte[])ndF.T<Array>(e, 'ʽ', 'ʇ')) : null, h, (n != null) ? ((byte[])ndF.T<Array>(n, '\u001E', '$')) : null, q));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Dq()
		{
			IEnumerable<char> enumerable = this.engine.bW().DH();
			return enumerable as string;
		}

		public byte[] Dv()
		{
			Array array = this.engine.bW().S();
			return (byte[])array;
		}

		public void yF(byte[] c)
		{
			try
			{
				this.engine.bW().a((c != null) ? ((byte[])ndF.T<Array>(c, 'Š', 'Ś')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void w(byte[] c, int e, int h)
		{
			try
			{
				this.engine.bW().a(TextByteUtil.S(c, e, h));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yI(string c)
		{
			try
			{
				this.engine.bW().a(TextByteUtil.HP(c));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Dg()
		{
			IEnumerable enumerable = this.engine.bW().DR();
			return enumerable as string;
		}

		public string Dn()
		{
			IEquatable<string> equatable = this.engine.bW().Dw();
			return (string)equatable;
		}

		public void yq(string c)
		{
			try
			{
				this.engine.bW().r(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string DK()
		{
			IEnumerable<char> enumerable = this.engine.bW().Ac();
			return enumerable as string;
		}

		public string Dz()
		{
			object value = this.engine.bW().DP();
			return value as string;
		}

		public string Ui()
		{
			ICloneable cloneable = this.engine.bW().DI();
			return cloneable as string;
		}

		public bool Uw()
		{
			bool value = this.engine.bW().Do();
			return value;
		}

		public string UD()
		{
			object value = this.engine.bW().Dn();
			return value as string;
		}

		public string UO()
		{
			IEnumerable<char> enumerable = this.engine.bW().Dl();
			return enumerable as string;
		}

		public string Ua()
		{
			IComparable comparable = this.engine.bW().Dz();
			return comparable as string;
		}

		public void yv(string c)
		{
			try
			{
				this.engine.bW().L(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int UC()
		{
			int value = this.engine.bW().AF();
			return value;
		}

		public string UT()
		{
			object value = this.engine.bW().AD();
			return value as string;
		}

		public string US()
		{
			object value = this.engine.bW().AA();
			return value as string;
		}

		public byte[] UX()
		{
			object value = this.engine.bW().J();
			return value as byte[];
		}

		public void yd(byte[] c)
		{
			try
			{
				this.engine.bW().O((c != null) ? ((byte[])ndF.T<Array>(c, '͝', 'ͧ')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Q(byte[] c, int e, int h)
		{
			try
			{
				this.engine.bW().O(TextByteUtil.S(c, e, h));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yx(string c)
		{
			try
			{
				this.engine.bW().O(TextByteUtil.HP(c));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string UH()
		{
			IComparable comparable = this.engine.bW().P();
			return (string)comparable;
		}

		public void yL(string c)
		{
			try
			{
				this.engine.bW().g(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int Uf()
		{
			int value = this.engine.bW().Q();
			return value;
		}

		public string Uv()
		{
			try
			{
				int value = this.Uf();
				IEnumerable enumerable;
				switch (value)
				{
				case 0:
					enumerable = "USER";
					break;
				case 1:
					enumerable = "MACHINE";
					break;
				case 2:
					enumerable = "PFXFILE";
					break;
				case 3:
					enumerable = "PFXBLOB";
					break;
				case 4:
					enumerable = "JKSFILE";
					break;
				case 5:
					enumerable = "JKSBLOB";
					break;
				case 6:
					enumerable = "PEMKEY_FILE";
					break;
				case 7:
					enumerable = "PEMKEY_BLOB";
					break;
				case 8:
					enumerable = "PUBLIC_KEY_FILE";
					break;
				case 9:
					enumerable = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					enumerable = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					enumerable = "P7BFILE";
					break;
				case 12:
					enumerable = "P7BBLOB";
					break;
				case 13:
					enumerable = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					enumerable = "PPKFILE";
					break;
				case 15:
					enumerable = "PPKBLOB";
					break;
				case 16:
					enumerable = "XMLFILE";
					break;
				case 17:
					enumerable = "XMLBLOB";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'ϸ', 936));
				}
				return (string)enumerable;
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yz(int c)
		{
			try
			{
				this.engine.bW().H(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void oP(string c)
		{
			try
			{
				if (c == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				IEquatable<string> equatable = ResultColumn.F<string>(c, 704, '˽');
				if (equatable != null)
				{
					if (StringSwitchTables.en == null)
					{
						StringSwitchTables.en = new Dictionary<string, int>(18)
						{
							{ "USER", 0 },
							{ "MACHINE", 1 },
							{ "PFXFILE", 2 },
							{ "PFXBLOB", 3 },
							{ "JKSFILE", 4 },
							{ "JKSBLOB", 5 },
							{ "PEMKEY_FILE", 6 },
							{ "PEMKEY_BLOB", 7 },
							{ "PUBLIC_KEY_FILE", 8 },
							{ "PUBLIC_KEY_BLOB", 9 },
							{ "SSHPUBLIC_KEY_BLOB", 10 },
							{ "P7BFILE", 11 },
							{ "P7BBLOB", 12 },
							{ "SSHPUBLIC_KEY_FILE", 13 },
							{ "PPKFILE", 14 },
							{ "PPKBLOB", 15 },
							{ "XMLFILE", 16 },
							{ "XMLBLOB", 17 }
						};
					}
					int num;
					if (StringSwitchTables.en.TryGetValue((string)equatable, out num))
					{
						switch (num)
						{
						case 0:
							this.yz(0);
							return;
						case 1:
							this.yz(1);
							return;
						case 2:
							this.yz(2);
							return;
						case 3:
							this.yz(3);
							return;
						case 4:
							this.yz(4);
							return;
						case 5:
							this.yz(5);
							return;
						case 6:
							this.yz(6);
							return;
						case 7:
							this.yz(7);
							return;
						case 8:
							this.yz(8);
							return;
						case 9:
							this.yz(9);
							return;
						case 10:
							this.yz(10);
							return;
						case 11:
							this.yz(11);
							return;
						case 12:
							this.yz(12);
							return;
						case 13:
							this.yz(13);
							return;
						case 14:
							this.yz(14);
							return;
						case 15:
							this.yz(15);
							return;
						case 16:
							this.yz(16);
							return;
						case 17:
							this.yz(17);
							return;
						}
					}
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", c, "' is invalid.", 'ĺ', 268));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Ug()
		{
			IComparable<string> comparable = this.engine.bW().DG();
			return (string)comparable;
		}

		public void oy(string c)
		{
			try
			{
				this.engine.bW().J(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string UK()
		{
			ICloneable cloneable = this.engine.bW().Du();
			return cloneable as string;
		}

		public string Oi()
		{
			IEnumerable<char> enumerable = this.engine.bW().Au();
			return enumerable as string;
		}

		public string Ow()
		{
			IEnumerable enumerable = this.engine.bW().AX();
			return enumerable as string;
		}

		public string Oj()
		{
			object value = this.engine.bW().Ae();
			return (string)value;
		}

		public string OD()
		{
			object value = this.engine.bW().AK();
			return value as string;
		}

		public void oJ(string c)
		{
			try
			{
				this.engine.bW().Z(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int OU()
		{
			int value = this.engine.bW().Aw();
			return value;
		}

		public void oB(int c)
		{
			try
			{
				this.engine.bW().HK(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string OO()
		{
			object value = this.engine.bW().Ay();
			return value as string;
		}

		public string Ob()
		{
			IEnumerable enumerable = this.engine.mj().DH();
			return enumerable as string;
		}

		public byte[] Oa()
		{
			object value = this.engine.mj().S();
			return value as byte[];
		}

		public void oN(byte[] c)
		{
			try
			{
				this.engine.mj().a((c != null) ? ((byte[])ndF.T<Array>(c, 'ĺ', 'Ā')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void N(byte[] c, int e, int h)
		{
			try
			{
				this.engine.mj().a(TextByteUtil.S(c, e, h));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void oC(string c)
		{
			try
			{
				this.engine.mj().a(TextByteUtil.HP(c));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string OC()
		{
			object value = this.engine.mj().DR();
			return value as string;
		}

		public string OM()
		{
			IEquatable<string> equatable = this.engine.mj().Dw();
			return (string)equatable;
		}

		public void oH(string c)
		{
			try
			{
				this.engine.mj().r(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string OR()
		{
			IEnumerable enumerable = this.engine.mj().Ac();
			return (string)enumerable;
		}

		public string Op()
		{
			IEquatable<string> equatable = this.engine.mj().DP();
			return equatable as string;
		}

		public string Ol()
		{
			IComparable<string> comparable = this.engine.mj().DI();
			return comparable as string;
		}

		public bool OT()
		{
			bool value = this.engine.mj().Do();
			return value;
		}

		public string OS()
		{
			IComparable<string> comparable = this.engine.mj().Dn();
			return comparable as string;
		}

		public string OX()
		{
			IEnumerable<char> enumerable = this.engine.mj().Dl();
			return enumerable as string;
		}

		public string OH()
		{
			IEnumerable<char> enumerable = this.engine.mj().Dz();
			return (string)enumerable;
		}

		public void oT(string c)
		{
			try
			{
				this.engine.mj().L(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int OY()
		{
			int value = this.engine.mj().AF();
			return value;
		}

		public string Of()
		{
			IEnumerable<char> enumerable = this.engine.mj().AD();
			return (string)enumerable;
		}

		public string Oe()
		{
			IConvertible convertible = this.engine.mj().AA();
			return (string)convertible;
		}

		public byte[] Oq()
		{
			object value = this.engine.mj().J();
			return (byte[])value;
		}

		public void ov(byte[] c)
		{
			try
			{
				this.engine.mj().O((c != null) ? ((byte[])ndF.T<Array>(c, 'ƣ', 'ƙ')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void i(byte[] c, int e, int h)
		{
			try
			{
				this.engine.mj().O(TextByteUtil.S(c, e, h));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void oL(string c)
		{
			try
			{
				this.engine.mj().O(TextByteUtil.HP(c));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Ov()
		{
			IComparable comparable = this.engine.mj().P();
			return comparable as string;
		}

		public void JW(string c)
		{
			try
			{
				this.engine.mj().g(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int Og()
		{
			int value = this.engine.mj().Q();
			return value;
		}

		public string On()
		{
			try
			{
				int value = this.Og();
				IEnumerable<char> enumerable;
				switch (value)
				{
				case 0:
					enumerable = "USER";
					break;
				case 1:
					enumerable = "MACHINE";
					break;
				case 2:
					enumerable = "PFXFILE";
					break;
				case 3:
					enumerable = "PFXBLOB";
					break;
				case 4:
					enumerable = "JKSFILE";
					break;
				case 5:
					enumerable = "JKSBLOB";
					break;
				case 6:
					enumerable = "PEMKEY_FILE";
					break;
				case 7:
					enumerable = "PEMKEY_BLOB";
					break;
				case 8:
					enumerable = "PUBLIC_KEY_FILE";
					break;
				case 9:
					enumerable = "PUBLIC_KEY_BLOB";
					break;
				case 10:
					enumerable = "SSHPUBLIC_KEY_BLOB";
					break;
				case 11:
					enumerable = "P7BFILE";
					break;
				case 12:
					enumerable = "P7BBLOB";
					break;
				case 13:
					enumerable = "SSHPUBLIC_KEY_FILE";
					break;
				case 14:
					enumerable = "PPKFILE";
					break;
				case 15:
					enumerable = "PPKBLOB";
					break;
				case 16:
					enumerable = "XMLFILE";
					break;
				case 17:
					enumerable = "XMLBLOB";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'è', 184));
				}
				return (string)enumerable;
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void JP(int c)
		{
			try
			{
				this.engine.mj().H(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Jk(string c)
		{
			try
			{
				if (c == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object obj = ResultColumn.F<string>(c, 654, 'ʳ');
				if (obj != null)
				{
					if (StringSwitchTables.em == null)
					{
						StringSwitchTables.em = new Dictionary<string, int>(18)
						{
							{ "USER", 0 },
							{ "MACHINE", 1 },
							{ "PFXFILE", 2 },
							{ "PFXBLOB", 3 },
							{ "JKSFILE", 4 },
							{ "JKSBLOB", 5 },
							{ "PEMKEY_FILE", 6 },
							{ "PEMKEY_BLOB", 7 },
							{ "PUBLIC_KEY_FILE", 8 },
							{ "PUBLIC_KEY_BLOB", 9 },
							{ "SSHPUBLIC_KEY_BLOB", 10 },
							{ "P7BFILE", 11 },
							{ "P7BBLOB", 12 },
							{ "SSHPUBLIC_KEY_FILE", 13 },
							{ "PPKFILE", 14 },
							{ "PPKBLOB", 15 },
							{ "XMLFILE", 16 },
							{ "XMLBLOB", 17 }
						};
					}
					int num;
					if (StringSwitchTables.em.TryGetValue(obj as string, out num))
					{
						switch (num)
						{
						case 0:
							this.JP(0);
							return;
						case 1:
							this.JP(1);
							return;
						case 2:
							this.JP(2);
							return;
						case 3:
							this.JP(3);
							return;
						case 4:
							this.JP(4);
							return;
						case 5:
							this.JP(5);
							return;
						case 6:
							this.JP(6);
							return;
						case 7:
							this.JP(7);
							return;
						case 8:
							this.JP(8);
							return;
						case 9:
							this.JP(9);
							return;
						case 10:
							this.JP(10);
							return;
						case 11:
							this.JP(11);
							return;
						case 12:
							this.JP(12);
							return;
						case 13:
							this.JP(13);
							return;
						case 14:
							this.JP(14);
							return;
						case 15:
							this.JP(15);
							return;
						case 16:
							this.JP(16);
							return;
						case 17:
							this.JP(17);
							return;
						}
					}
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", c, "' is invalid.", '\u0381', 951));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string OK()
		{
			object value = this.engine.mj().DG();
			return (string)value;
		}

		public void Jy(string c)
		{
			try
			{
				this.engine.mj().J(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Oz()
		{
			IEnumerable enumerable = this.engine.mj().Du();
			return enumerable as string;
		}

		public string bi()
		{
			ICloneable cloneable = this.engine.mj().Au();
			return cloneable as string;
		}

		public string bw()
		{
			IComparable<string> comparable = this.engine.mj().AX();
			return comparable as string;
		}

		public string bD()
		{
			IEnumerable<char> enumerable = this.engine.mj().Ae();
			return (string)enumerable;
		}

		public string bO()
		{
			IComparable<string> comparable = this.engine.mj().AK();
			return (string)comparable;
		}

		public void Jo(string c)
		{
			try
			{
				this.engine.mj().Z(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int ba()
		{
			int value = this.engine.mj().Aw();
			return value;
		}

		public void JJ(int c)
		{
			try
			{
				this.engine.mj().HK(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string bC()
		{
			IEnumerable<char> enumerable = this.engine.mj().Ay();
			return enumerable as string;
		}

		public string bT()
		{
			IConvertible convertible = this.engine.Ks();
			return (string)convertible;
		}

		public int bS()
		{
			int value = ((RdS)this.engine).H();
			return value;
		}

		public void JB(int c)
		{
			try
			{
				this.engine.de(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public byte[] bX()
		{
			Array array = this.engine.EI();
			return (byte[])array;
		}

		public long bH()
		{
			long value = this.engine.Ef();
			return value;
		}

		public void Je(long c)
		{
			try
			{
				this.engine.UE(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string bf()
		{
			IEnumerable<char> enumerable = this.engine.Eb();
			return enumerable as string;
		}

		public string bv()
		{
			IComparable comparable = this.engine.lJ();
			return comparable as string;
		}

		public void JM(string c)
		{
			try
			{
				this.engine.bs(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string bg()
		{
			ICloneable cloneable = this.engine.Kv();
			return cloneable as string;
		}

		public void JU(string c)
		{
			try
			{
				this.engine.Ym(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void pQ(string c, string e)
		{
			try
			{
				this.engine.v(c, e);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void pu(string c, string e)
		{
			try
			{
				this.engine.D(c, e);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string JN(string c)
		{
			try
			{
				IConvertible convertible = ((ComponentCore)this.engine).m(c);
				return convertible as string;
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void bK()
		{
			try
			{
				this.engine.tP();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void ai()
		{
			try
			{
				this.engine.K();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void aw()
		{
			try
			{
				this.engine.bp();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void aj()
		{
			try
			{
				this.engine.u();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void JG(string c)
		{
			try
			{
				this.engine.m(c);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public virtual void Wt(int index, string value)
		{
			bool flag = this.events.w != null;
			if (flag)
			{
				this.events.w.jd(index, value);
			}
		}

		public virtual void RU(string address, int port, string connectionType)
		{
			bool flag = this.events.w != null;
			if (flag)
			{
				this.events.w.tI(address, port, connectionType);
			}
		}

		public virtual void WU(int index, string value)
		{
			bool flag = this.events.w != null;
			if (flag)
			{
				this.events.w.jj(index, value);
			}
		}

		public virtual void Fk(int quote)
		{
			bool flag = this.events.w != null;
			if (flag)
			{
				this.events.w.lxk(quote);
			}
		}

		public virtual void Wn(int index, string value)
		{
			bool flag = this.events.w != null;
			if (flag)
			{
				this.events.w.jb(index, value);
			}
		}

		public virtual void WW(string scheme, string message)
		{
			bool flag = this.events.w != null;
			if (flag)
			{
				this.events.w.js(scheme, message);
			}
		}

		public virtual void Rp(int status, string message, string description)
		{
			bool flag = this.events.w != null;
			if (flag)
			{
				this.events.w.tR(status, message, description);
			}
		}

		public virtual void Wp(string text, bool[] cancel)
		{
			bool flag = this.events.w != null;
			if (flag)
			{
				this.events.w.jh(text, cancel);
			}
		}

		public virtual void b(string directory, string fileName, string size, string lastModified, string itemType, bool cancel)
		{
			bool flag = this.events.w != null;
			if (flag)
			{
				this.events.w.ln(directory, fileName, size, lastModified, itemType, cancel);
			}
		}

		public virtual void j(byte[] readData, string directory, string fileName, string lastModified, bool[] cancel)
		{
			bool flag = this.events.w != null;
			if (flag)
			{
				this.events.w.xb(readData, directory, fileName, lastModified, cancel);
			}
		}

		public virtual void nU(string result)
		{
			bool flag = this.events.w != null;
			if (flag)
			{
				this.events.w.lxt(result);
			}
		}

		public virtual void FY(int quote)
		{
			bool flag = this.events.w != null;
			if (flag)
			{
				this.events.w.lxU(quote);
			}
		}

		public virtual void RW(string scheme, int recommend, string message)
		{
			bool flag = this.events.w != null;
			if (flag)
			{
				this.events.w.tY(scheme, recommend, message);
			}
		}

		public virtual void xp(int code, long counter, int length, byte[] result)
		{
			bool flag = this.events.w != null;
			if (flag)
			{
				this.events.w.eV(code, counter, length, result);
			}
		}
	}
}
