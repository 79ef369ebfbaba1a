using System;
using System.Collections;
using System.Collections.Generic;

using execmodel;

namespace kwo170n
{
	internal class FYg : RaO, Ewa, IDisposable
	{
		public const int R = 0;

		public const int jsp = 1;

		public const int jsq = 2;

		public const int A = 3;

		public const int k = 4;

		public const int c = 5;

		public const int jsr = 6;

		public const int W = 0;

		public const int jss = 1;

		public const int q = 2;

		public const int o = 3;

		public const int G = 0;

		public const int e = 1;

		public const int jst = 2;

		public const int jsu = 3;

		public const int jsv = 0;

		public const int jsw = 1;

		public const int jsx = 2;

		private RdZ calDav;

		private ICalDavEvents eventSink;

		public FYg() : this(null)
		{
		}

		public FYg(ICalDavEvents listener)
		{
			this.calDav = null;
			this.eventSink = null;
			this.eventSink = listener;
			try
			{
				this.calDav = new RdZ(this, this);
				this.calDav.ff("");
				this.calDav.Yf("");
				this.calDav.YX(0);
				this.calDav.fP("");
				this.calDav.fW("");
				this.calDav.fD("");
				this.calDav.fh("");
				this.calDav.J(0);
				this.calDav.fV("");
				this.calDav.K("");
				this.calDav.fo("");
				this.calDav.fY("");
				this.calDav.fb("");
				this.calDav.fn("");
				this.calDav.Q(0);
				this.calDav.pJ(0);
				this.calDav.fE("");
				this.calDav.fx("");
				this.calDav.fr("");
				this.calDav.P("");
				this.calDav.g(0);
				this.calDav.ft(0);
				this.calDav.fl("");
				this.calDav.fa("");
				this.calDav.fI("");
				this.calDav.de(60);
				this.calDav.fj("");
				this.calDav.fK("");
				this.calDav.fc("");
				this.calDav.N("");
			}
			catch (CodedException)
			{
			}
		}

		public void Dispose()
		{
			if (this.calDav != null)
			{
				this.calDav.Dispose();
				this.calDav = null;
			}
		}

		public void a(ICalDavEvents listener)
		{
			this.eventSink = listener;
		}

		public void m(int count)
		{
			RHn.j<ArrayList>(this.calDav.g(), count, 264, 'ā');
		}

		public void y()
		{
			RXH.a<ArrayList>(this.calDav.g(), 928, 988);
		}

		public void P()
		{
			ListAddProxy.R<object, ArrayList>(this.calDav.g(), new RdC(), 1004, 911);
		}

		public void P(string value, int number)
		{
			ListAddProxy.R<object, ArrayList>(this.calDav.g(), new RdC(value, number), 289, 322);
		}

		public int a()
		{
			int result = kwo170n.aR.O<ArrayList>(this.calDav.g(), 'é', '\u008C');
			return result;
		}

		public int B(int index)
		{
			int result = ((RdC)MM.E<ArrayList>(this.calDav.g(), index, 956, 946)).v();
			return result;
		}

		public void y(int index, int value)
		{
			try
			{
				((RdC)MM.E<ArrayList>(this.calDav.g(), index, 211, 221)).f(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string X(int index)
		{
			string result = (string)((RdC)MM.E<ArrayList>(this.calDav.g(), index, 383, 369)).Q();
			return result;
		}

		public void J(int index, string value)
		{
			try
			{
				((RdC)MM.E<ArrayList>(this.calDav.g(), index, 487, 489)).w(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string D(int index)
		{
			string result = (string)((RdC)MM.E<ArrayList>(this.calDav.g(), index, 76, 66)).X();
			return result;
		}

		public void B(int index, string value)
		{
			try
			{
				((RdC)MM.E<ArrayList>(this.calDav.g(), index, 558, 544)).C(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string C(int index)
		{
			string result = ((RdC)MM.E<ArrayList>(this.calDav.g(), index, 683, 677)).a() as string;
			return result;
		}

		public void N(int index, string value)
		{
			try
			{
				((RdC)MM.E<ArrayList>(this.calDav.g(), index, 275, 285)).J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string y(int index)
		{
			string result = ((RdC)MM.E<ArrayList>(this.calDav.g(), index, 41, 39)).N() as string;
			return result;
		}

		public void C(int index, string value)
		{
			try
			{
				((RdC)MM.E<ArrayList>(this.calDav.g(), index, 35, 45)).u(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string E(int index)
		{
			string result = ((RdC)MM.E<ArrayList>(this.calDav.g(), index, 590, 576)).T() as string;
			return result;
		}

		public void H(int index, string value)
		{
			try
			{
				((RdC)MM.E<ArrayList>(this.calDav.g(), index, 382, 368)).S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int Q(int index)
		{
			int result = ((RdC)MM.E<ArrayList>(this.calDav.g(), index, 649, 647)).S();
			return result;
		}

		public void T(int index, int value)
		{
			try
			{
				((RdC)MM.E<ArrayList>(this.calDav.g(), index, 877, 867)).L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string H(int index)
		{
			string result = ((RdC)MM.E<ArrayList>(this.calDav.g(), index, 874, 868)).m() as string;
			return result;
		}

		public void v(int index, string value)
		{
			try
			{
				((RdC)MM.E<ArrayList>(this.calDav.g(), index, 504, 502)).D(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string L(int index)
		{
			string result = ((RdC)MM.E<ArrayList>(this.calDav.g(), index, 727, 729)).u() as string;
			return result;
		}

		public void L(int index, string value)
		{
			try
			{
				((RdC)MM.E<ArrayList>(this.calDav.g(), index, 589, 579)).O(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string L()
		{
			object obj = this.calDav.Z();
			return obj as string;
		}

		public void u(string value)
		{
			try
			{
				this.calDav.ff(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string C()
		{
			string result = this.calDav.Kx() as string;
			return result;
		}

		public void S(string value)
		{
			try
			{
				this.calDav.Yf(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int m()
		{
			int result = this.calDav.KQ();
			return result;
		}

		public string B()
		{
			string result;
			try
			{
				int num = this.m();
				switch (num)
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", '\u008F', 223));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void O(int value)
		{
			try
			{
				this.calDav.YX(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void w(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object normalized = ResultColumn.F<string>(value, 476, 'ǡ');
				if (normalized is string)
				{
					if (StringSwitchTables.rl == null)
					{
						StringSwitchTables.rl = new Dictionary<string, int>(7)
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
					int code;
					if (StringSwitchTables.rl.TryGetValue(normalized as string, out code))
					{
						switch (code)
						{
						case 0:
							this.O(0);
							return;
						case 1:
							this.O(1);
							return;
						case 2:
							this.O(2);
							return;
						case 3:
							this.O(3);
							return;
						case 4:
							this.O(4);
							return;
						case 5:
							this.O(5);
							return;
						case 6:
							this.O(6);
							return;
						}
					}
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ɵ', 579));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string yx()
		{
			string result = this.calDav.Oq() as string;
			return result;
		}

		public void ma(string value)
		{
			try
			{
				this.calDav.fP(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string yy()
		{
			string result = this.calDav.OO() as string;
			return result;
		}

		public void mm(string value)
		{
			try
			{
				this.calDav.fW(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string yk()
		{
			string result = this.calDav.OV() as string;
			return result;
		}

		public void mB(string value)
		{
			try
			{
				this.calDav.fD(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public bool yF()
		{
			bool result = this.calDav.mI();
			return result;
		}

		public void mX(bool value)
		{
			try
			{
				this.calDav.Ft(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void mk(int count)
		{
			RHn.j<ArrayList>(this.calDav.El(), count, 1020, 'ϵ');
		}

		public void ys()
		{
			RXH.a<ArrayList>(this.calDav.El(), 400, 492);
		}

		public void yP()
		{
			ListAddProxy.R<object, ArrayList>(this.calDav.El(), new RHS(), 417, 450);
		}

		public void PW(string name, string value)
		{
			ListAddProxy.R<object, ArrayList>(this.calDav.El(), new RHS(name, value), 417, 450);
		}

		public int yn()
		{
			int result = kwo170n.aR.O<ArrayList>(this.calDav.El(), '˾', 'ʛ');
			return result;
		}

		public string mD(int index)
		{
			string result = ((RHS)MM.E<ArrayList>(this.calDav.El(), index, 501, 507)).sz() as string;
			return result;
		}

		public string mC(int index)
		{
			string result = ((RHS)MM.E<ArrayList>(this.calDav.El(), index, 315, 309)).sV() as string;
			return result;
		}

		public string my(int index)
		{
			object obj = ((RHS)MM.E<ArrayList>(this.calDav.El(), index, 219, 213)).sM();
			return obj as string;
		}

		public void PP(int index, string value)
		{
			try
			{
				((RHS)MM.E<ArrayList>(this.calDav.El(), index, 427, 421)).H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string mE(int index)
		{
			string result = ((RHS)MM.E<ArrayList>(this.calDav.El(), index, 686, 672)).hA() as string;
			return result;
		}

		public bool mp(int index)
		{
			bool result = ((RHS)MM.E<ArrayList>(this.calDav.El(), index, 31, 17)).hl();
			return result;
		}

		public string mQ(int index)
		{
			string result = ((RHS)MM.E<ArrayList>(this.calDav.El(), index, 340, 346)).sF() as string;
			return result;
		}

		public void Pk(int index, string value)
		{
			try
			{
				((RHS)MM.E<ArrayList>(this.calDav.El(), index, 59, 53)).O(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string yU()
		{
			string result = this.calDav.Oi() as string;
			return result;
		}

		public void mV(string value)
		{
			try
			{
				this.calDav.fh(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void mR(int count)
		{
			RHn.j<ArrayList>(this.calDav.K(), count, 931, 'Ϊ');
		}

		public void yq()
		{
			RXH.a<ArrayList>(this.calDav.K(), 887, 779);
		}

		public void yt()
		{
			ListAddProxy.R<object, ArrayList>(this.calDav.K(), new Rdi(), 647, 740);
		}

		public void Py(string name, string value)
		{
			ListAddProxy.R<object, ArrayList>(this.calDav.K(), new Rdi(name, value), 320, 291);
		}

		public void g(string name, string value, string nameSpace)
		{
			ListAddProxy.R<object, ArrayList>(this.calDav.K(), new Rdi(name, value, nameSpace), 953, 986);
		}

		public int yW()
		{
			int result = kwo170n.aR.O<ArrayList>(this.calDav.K(), 'ȶ', 'ɓ');
			return result;
		}

		public string mF(int index)
		{
			string result = ((Rdi)MM.E<ArrayList>(this.calDav.K(), index, 49, 63)).P() as string;
			return result;
		}

		public void Po(int index, string value)
		{
			try
			{
				((Rdi)MM.E<ArrayList>(this.calDav.K(), index, 101, 107)).w(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string mI(int index)
		{
			string result = ((Rdi)MM.E<ArrayList>(this.calDav.K(), index, 263, 265)).J() as string;
			return result;
		}

		public void PJ(int index, string value)
		{
			try
			{
				((Rdi)MM.E<ArrayList>(this.calDav.K(), index, 839, 841)).N(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string mt(int index)
		{
			string result = ((Rdi)MM.E<ArrayList>(this.calDav.K(), index, 439, 441)).i() as string;
			return result;
		}

		public void PB(int index, string value)
		{
			try
			{
				((Rdi)MM.E<ArrayList>(this.calDav.K(), index, 668, 658)).u(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int ya()
		{
			int result = this.calDav.Q();
			return result;
		}

		public string yj()
		{
			string result;
			try
			{
				int num = this.ya();
				switch (num)
				{
				case 0:
					result = "UNSPECIFIED";
					break;
				case 1:
					result = "RESOURCE_ONLY";
					break;
				case 2:
					result = "IMMEDIATE_CHILDREN";
					break;
				case 3:
					result = "INFINITY";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'Ʀ', 502));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void mH(int value)
		{
			try
			{
				this.calDav.J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void mn(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object normalized = ResultColumn.F<string>(value, 525, 'Ȱ');
				if (normalized is string)
				{
					if (FRC.F<string, string>(normalized as string, "UNSPECIFIED", 773, 828))
					{
						this.mH(0);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "RESOURCE_ONLY", 571, 514))
					{
						this.mH(1);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "IMMEDIATE_CHILDREN", 528, 553))
					{
						this.mH(2);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "INFINITY", 362, 339))
					{
						this.mH(3);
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

		public string yo()
		{
			string result = this.calDav.OL() as string;
			return result;
		}

		public void mL(string value)
		{
			try
			{
				this.calDav.fV(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string yR()
		{
			string result = this.calDav.B() as string;
			return result;
		}

		public void mu(string value)
		{
			try
			{
				this.calDav.K(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string yL()
		{
			string result = this.calDav.OD() as string;
			return result;
		}

		public void mG(string value)
		{
			try
			{
				this.calDav.fo(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string yI()
		{
			string result = this.calDav.OW() as string;
			return result;
		}

		public void mS(string value)
		{
			try
			{
				this.calDav.fY(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string yG()
		{
			string result = this.calDav.OX() as string;
			return result;
		}

		public void mO(string value)
		{
			try
			{
				this.calDav.fb(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string yh()
		{
			string result = this.calDav.Oj() as string;
			return result;
		}

		public void mw(string value)
		{
			try
			{
				this.calDav.fn(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int yC()
		{
			int result = this.calDav.u();
			return result;
		}

		public string yd()
		{
			string result;
			try
			{
				int num = this.yC();
				switch (num)
				{
				case 0:
					result = "EVENT";
					break;
				case 1:
					result = "TODO";
					break;
				case 2:
					result = "JOURNAL";
					break;
				case 3:
					result = "FREE_BUSY";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", '̀', 848));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void mj(int value)
		{
			try
			{
				this.calDav.Q(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void mz(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object normalized = ResultColumn.F<string>(value, 860, '͡');
				if (normalized is string)
				{
					if (FRC.F<string, string>(normalized as string, "EVENT", 625, 584))
					{
						this.mj(0);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "TODO", 1022, 967))
					{
						this.mj(1);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "JOURNAL", 891, 834))
					{
						this.mj(2);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "FREE_BUSY", 901, 956))
					{
						this.mj(3);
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

		public void ye()
		{
			try
			{
				this.calDav.Fe(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yV()
		{
			try
			{
				this.calDav.Fe(new RLg());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public bool ym()
		{
			bool result = this.calDav.mN().S();
			return result;
		}

		public void Ba(bool value)
		{
			try
			{
				this.calDav.mN().w(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int yB()
		{
			int result = this.calDav.mN().m();
			return result;
		}

		public string yz()
		{
			string result;
			try
			{
				int num = this.yB();
				switch (num)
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", '%', 117));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void Bm(int value)
		{
			try
			{
				this.calDav.mN().v(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void BB(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object normalized = ResultColumn.F<string>(value, 396, 'Ʊ');
				if (normalized is string)
				{
					if (FRC.F<string, string>(normalized as string, "NONE", 1, 56))
					{
						this.Bm(0);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "TUNNEL", 342, 367))
					{
						this.Bm(1);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "SOCKS4", 14, 55))
					{
						this.Bm(2);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "SOCKS5", 580, 637))
					{
						this.Bm(3);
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

		public string ky()
		{
			string result = this.calDav.mN().D() as string;
			return result;
		}

		public void BX(string value)
		{
			try
			{
				this.calDav.mN().u(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string kP()
		{
			string result = this.calDav.mN().B() as string;
			return result;
		}

		public void Bk(string value)
		{
			try
			{
				this.calDav.mN().X(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int ka()
		{
			int result = this.calDav.mN().y();
			return result;
		}

		public void BD(int value)
		{
			try
			{
				this.calDav.mN().S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string kL()
		{
			string result = this.calDav.mN().C() as string;
			return result;
		}

		public void BC(string value)
		{
			try
			{
				this.calDav.mN().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int kC()
		{
			int result = this.calDav.KZ();
			return result;
		}

		public string km()
		{
			string result;
			try
			{
				int num = this.kC();
				switch (num)
				{
				case 0:
					result = "NEVER";
					break;
				case 1:
					result = "ALWAYS";
					break;
				case 2:
					result = "SAME_SCHEME";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'ŵ', 293));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void By(int value)
		{
			try
			{
				this.calDav.pJ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void BE(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object normalized = ResultColumn.F<string>(value, 530, 'ȯ');
				if (normalized is string)
				{
					if (FRC.F<string, string>(normalized as string, "NEVER", 16, 41))
					{
						this.By(0);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "ALWAYS", 628, 589))
					{
						this.By(1);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "SAME_SCHEME", 1019, 962))
					{
						this.By(2);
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

		public int kB()
		{
			int result = kwo170n.aR.O<ArrayList>(this.calDav.P(), 'Ζ', 'ϳ');
			return result;
		}

		public string Bp(int index)
		{
			string result = ((RSk)MM.E<ArrayList>(this.calDav.P(), index, 788, 794)).P() as string;
			return result;
		}

		public string BQ(int index)
		{
			string result = (string)((RSk)MM.E<ArrayList>(this.calDav.P(), index, 436, 442)).y();
			return result;
		}

		public bool Fy()
		{
			bool result = this.calDav.lm();
			return result;
		}

		public string FP()
		{
			string result = this.calDav.Oe() as string;
			return result;
		}

		public void BV(string value)
		{
			try
			{
				this.calDav.fE(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Fa()
		{
			string result = this.calDav.bo() as string;
			return result;
		}

		public void BR(string value)
		{
			try
			{
				this.calDav.dn(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string FL()
		{
			string result = this.calDav.Og() as string;
			return result;
		}

		public void BF(string value)
		{
			try
			{
				this.calDav.fx(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void FC()
		{
			try
			{
				this.calDav.f(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Fm()
		{
			try
			{
				this.calDav.f(new RSn());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string FB()
		{
			string result = this.calDav.i().m() as string;
			return result;
		}

		public void BI(string value)
		{
			try
			{
				this.calDav.i().v(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string sy()
		{
			string result = this.calDav.i().y() as string;
			return result;
		}

		public void Bt(string value)
		{
			try
			{
				this.calDav.i().S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string sP()
		{
			string result = (string)this.calDav.i().B();
			return result;
		}

		public void BH(string value)
		{
			try
			{
				this.calDav.i().X(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int sa()
		{
			int result = this.calDav.i().C();
			return result;
		}

		public void Bn(int value)
		{
			try
			{
				this.calDav.i().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string sL()
		{
			string result = this.calDav.i().D() as string;
			return result;
		}

		public void BL(string value)
		{
			try
			{
				this.calDav.i().u(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string sC()
		{
			string result = this.calDav.OK() as string;
			return result;
		}

		public void Bu(string value)
		{
			try
			{
				this.calDav.fr(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string sm()
		{
			string result = this.calDav.w() as string;
			return result;
		}

		public void BG(string value)
		{
			try
			{
				this.calDav.Q(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int sB()
		{
			int result = kwo170n.aR.O<ArrayList>(this.calDav.EE(), 'ȗ', 'ɲ');
			return result;
		}

		public string BS(int index)
		{
			string result = ((RLj)MM.E<ArrayList>(this.calDav.EE(), index, 571, 565)).T() as string;
			return result;
		}

		public void Pe(int index, string value)
		{
			try
			{
				((RLj)MM.E<ArrayList>(this.calDav.EE(), index, 432, 446)).T(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string BO(int index)
		{
			string result = (string)((RLj)MM.E<ArrayList>(this.calDav.EE(), index, 478, 464)).v();
			return result;
		}

		public void PM(int index, string value)
		{
			try
			{
				((RLj)MM.E<ArrayList>(this.calDav.EE(), index, 750, 736)).f(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Px()
		{
			string result = (string)((Rdu)this.calDav).N();
			return result;
		}

		public void Bw(string value)
		{
			try
			{
				this.calDav.P(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int Py()
		{
			int result = this.calDav.m();
			return result;
		}

		public void Bj(int value)
		{
			try
			{
				this.calDav.g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Pk()
		{
			try
			{
				this.calDav.bJ(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void PF()
		{
			try
			{
				this.calDav.bJ(new RjL());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void PU(string host, int port)
		{
			try
			{
				this.calDav.bJ(new RjL(host, port));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void C(string host, int port, string user, string password)
		{
			try
			{
				this.calDav.bJ(new RjL(host, port, user, password));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int Ps()
		{
			int result = this.calDav.KK().S();
			return result;
		}

		public string PP()
		{
			string result;
			try
			{
				int num = this.Ps();
				switch (num)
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'ɉ', 537));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void Bz(int value)
		{
			try
			{
				this.calDav.KK().B(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Xa(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object normalized = ResultColumn.F<string>(value, 55, '\n');
				if (normalized is string)
				{
					if (StringSwitchTables.rK == null)
					{
						StringSwitchTables.rK = new Dictionary<string, int>(6)
						{
							{ "BASIC", 0 },
							{ "DIGEST", 1 },
							{ "PROPRIETARY", 2 },
							{ "NONE", 3 },
							{ "NTLM", 4 },
							{ "NEGOTIATE", 5 }
						};
					}
					int code;
					if (StringSwitchTables.rK.TryGetValue(normalized as string, out code))
					{
						switch (code)
						{
						case 0:
							this.Bz(0);
							return;
						case 1:
							this.Bz(1);
							return;
						case 2:
							this.Bz(2);
							return;
						case 3:
							this.Bz(3);
							return;
						case 4:
							this.Bz(4);
							return;
						case 5:
							this.Bz(5);
							return;
						}
					}
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", '̓', 805));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public bool Pn()
		{
			bool result = this.calDav.KK().u();
			return result;
		}

		public void Xm(bool value)
		{
			try
			{
				this.calDav.KK().K(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string PU()
		{
			string result = this.calDav.KK().m() as string;
			return result;
		}

		public void XB(string value)
		{
			try
			{
				this.calDav.KK().u(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int Pq()
		{
			int result = this.calDav.KK().P();
			return result;
		}

		public void XX(int value)
		{
			try
			{
				this.calDav.KK().v(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Pt()
		{
			string result = this.calDav.KK().v() as string;
			return result;
		}

		public void Xk(string value)
		{
			try
			{
				this.calDav.KK().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int PW()
		{
			int result = this.calDav.KK().K();
			return result;
		}

		public string Pa()
		{
			string result;
			try
			{
				int num = this.PW();
				switch (num)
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'ô', 164));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void XD(int value)
		{
			try
			{
				this.calDav.KK().N(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void XC(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object normalized = ResultColumn.F<string>(value, 1016, 'υ');
				if (normalized is string)
				{
					if (FRC.F<string, string>(normalized as string, "AUTOMATIC", 454, 511))
					{
						this.XD(0);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "ALWAYS", 736, 729))
					{
						this.XD(1);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "NEVER", 955, 898))
					{
						this.XD(2);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "TUNNEL", 355, 346))
					{
						this.XD(3);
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

		public string Pj()
		{
			string result = this.calDav.KK().T() as string;
			return result;
		}

		public void Xy(string value)
		{
			try
			{
				this.calDav.KK().C(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Po()
		{
			try
			{
				this.calDav.D((RSE)null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void PR()
		{
			try
			{
				this.calDav.D(new RSE());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string PL()
		{
			string result = this.calDav.D().H() as string;
			return result;
		}

		public void XE(string value)
		{
			try
			{
				this.calDav.D().S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string PI()
		{
			string result = this.calDav.D().O() as string;
			return result;
		}

		public void Xp(string value)
		{
			try
			{
				this.calDav.D().D(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string PG()
		{
			string result = this.calDav.D().g() as string;
			return result;
		}

		public void XQ(string value)
		{
			try
			{
				this.calDav.D().v(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Ph()
		{
			string result = this.calDav.D().J() as string;
			return result;
		}

		public void XV(string value)
		{
			try
			{
				this.calDav.D().T(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string PC()
		{
			string result = this.calDav.D().a() as string;
			return result;
		}

		public void XR(string value)
		{
			try
			{
				this.calDav.D().X(value);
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
				this.calDav.P((CalendarReportFilter)null);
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
				this.calDav.P(new CalendarReportFilter());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string PV()
		{
			string result = this.calDav.L().w() as string;
			return result;
		}

		public void XF(string value)
		{
			try
			{
				this.calDav.L().i(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Pm()
		{
			string result = this.calDav.L().P() as string;
			return result;
		}

		public void XI(string value)
		{
			try
			{
				this.calDav.L().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string PB()
		{
			string result = this.calDav.L().O() as string;
			return result;
		}

		public void Xt(string value)
		{
			try
			{
				this.calDav.L().WQ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Pz()
		{
			string result = this.calDav.L().f() as string;
			return result;
		}

		public void XH(string value)
		{
			try
			{
				this.calDav.L().S(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int ny()
		{
			int result = this.calDav.L().r();
			return result;
		}

		public string nP()
		{
			string result;
			try
			{
				int num = this.ny();
				switch (num)
				{
				case 0:
					result = "EVENT";
					break;
				case 1:
					result = "TODO";
					break;
				case 2:
					result = "JOURNAL";
					break;
				case 3:
					result = "FREE_BUSY";
					break;
				case 4:
					result = "ALL";
					break;
				default:
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'Ğ', 334));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void Xn(int value)
		{
			try
			{
				this.calDav.L().WJ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void XL(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object normalized = ResultColumn.F<string>(value, 462, 'ǳ');
				if (normalized is string)
				{
					if (FRC.F<string, string>(normalized as string, "EVENT", 458, 499))
					{
						this.Xn(0);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "TODO", 986, 995))
					{
						this.Xn(1);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "JOURNAL", 13, 52))
					{
						this.Xn(2);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "FREE_BUSY", 798, 807))
					{
						this.Xn(3);
						return;
					}
					if (FRC.F<string, string>(normalized as string, "ALL", 199, 254))
					{
						this.Xn(4);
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

		public string na()
		{
			string result = this.calDav.L().K() as string;
			return result;
		}

		public void Xu(string value)
		{
			try
			{
				this.calDav.L().a(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string nL()
		{
			string result = this.calDav.L().N() as string;
			return result;
		}

		public void XG(string value)
		{
			try
			{
				this.calDav.L().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string nC()
		{
			string result = (string)this.calDav.L().Q();
			return result;
		}

		public void XS(string value)
		{
			try
			{
				this.calDav.L().v(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public bool nm()
		{
			bool result = this.calDav.L().v();
			return result;
		}

		public void XO(bool value)
		{
			try
			{
				this.calDav.L().Q(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string nB()
		{
			string result = this.calDav.L().i() as string;
			return result;
		}

		public void Xw(string value)
		{
			try
			{
				this.calDav.L().O(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Uy()
		{
			string result = (string)this.calDav.L().S();
			return result;
		}

		public void Xj(string value)
		{
			try
			{
				this.calDav.L().B(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int UP()
		{
			int result = this.calDav.N();
			return result;
		}

		public void Xz(int value)
		{
			try
			{
				this.calDav.ft(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Ua()
		{
			try
			{
				this.calDav.YN(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void UL()
		{
			try
			{
				this.calDav.YN(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void ka(bool value)
		{
			try
			{
				this.calDav.YN(new RSS(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void km(string encoded)
		{
			try
			{
				this.calDav.YN(new RSS(encoded));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void PN(string encoded, bool option)
		{
			try
			{
				this.calDav.YN(new RSS(encoded, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void kB(byte[] encoded)
		{
			try
			{
				this.calDav.YN(new RSS((encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'ȓ', 'ȩ')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void PG(byte[] encoded, bool option)
		{
			try
			{
				this.calDav.YN(new RSS((encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'ȡ', 'ț')) : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Q(int storeType, string store, string password, string subject)
		{
			try
			{
				this.calDav.YN(new RSS(storeType, store, password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void P(int storeType, string store, string password, string subject, bool option)
		{
			try
			{
				this.calDav.YN(new RSS(storeType, store, password, subject, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void N(int storeType, string store, string password, byte[] encoded)
		{
			try
			{
				this.calDav.YN(new RSS(storeType, store, password, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, '˻', 'ˁ')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void u(int storeType, string store, string password, byte[] encoded, bool option)
		{
			try
			{
				this.calDav.YN(new RSS(storeType, store, password, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, '\u0014', '.')) : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void i(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				this.calDav.YN(new RSS(storeType, (store != null) ? ((byte[])ndF.T<Array>(store, 'ʳ', 'ʉ')) : null, password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void L(int storeType, byte[] store, string password, string subject, bool option)
		{
			try
			{
				this.calDav.YN(new RSS(storeType, (store != null) ? ((byte[])ndF.T<Array>(store, 'ǫ', 'Ǒ')) : null, password, subject, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void w(int storeType, byte[] store, string password, byte[] encoded)
		{
			try
			{
				this.calDav.YN(new RSS(storeType, (store != null) ? ((byte[])ndF.T<Array>(store, 'β', 'Έ')) : null, password, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'Ɉ', 'ɲ')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void i(int storeType, byte[] store, string password, byte[] encoded, bool option)
		{
			try
			{
				this.calDav.YN(new RSS(storeType, (store != null) ? ((byte[])ndF.T<Array>(store, '͢', '͘')) : null, password, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'ɗ', 'ɭ')) : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string UC()
		{
			string result = this.calDav.mT().DH() as string;
			return result;
		}

		public byte[] Um()
		{
			object obj = this.calDav.mT().S();
			return obj as byte[];
		}

		public void kX(byte[] value)
		{
			try
			{
				this.calDav.mT().a((value != null) ? ((byte[])ndF.T<Array>(value, 'ͳ', '͉')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void m(byte[] data, int offset, int length)
		{
			try
			{
				this.calDav.mT().a(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void kD(string value)
		{
			try
			{
				this.calDav.mT().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string UB()
		{
			string result = (string)this.calDav.mT().DR();
			return result;
		}

		public string qy()
		{
			string result = this.calDav.mT().Dw() as string;
			return result;
		}

		public void kC(string value)
		{
			try
			{
				this.calDav.mT().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string qP()
		{
			string result = this.calDav.mT().Ac() as string;
			return result;
		}

		public string qa()
		{
			string result = this.calDav.mT().DP() as string;
			return result;
		}

		public string qL()
		{
			string result = this.calDav.mT().DI() as string;
			return result;
		}

		public bool qC()
		{
			bool result = this.calDav.mT().Do();
			return result;
		}

		public string qm()
		{
			string result = this.calDav.mT().Dn() as string;
			return result;
		}

		public string qB()
		{
			string result = this.calDav.mT().Dl() as string;
			return result;
		}

		public string ty()
		{
			string result = this.calDav.mT().Dz() as string;
			return result;
		}

		public void ky(string value)
		{
			try
			{
				this.calDav.mT().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int tP()
		{
			int result = this.calDav.mT().AF();
			return result;
		}

		public string ta()
		{
			string result = this.calDav.mT().AD() as string;
			return result;
		}

		public string tL()
		{
			string result = this.calDav.mT().AA() as string;
			return result;
		}

		public byte[] tC()
		{
			byte[] result = this.calDav.mT().J() as byte[];
			return result;
		}

		public void kE(byte[] value)
		{
			try
			{
				this.calDav.mT().O((value != null) ? ((byte[])ndF.T<Array>(value, '˗', '˭')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void T(byte[] data, int offset, int length)
		{
			try
			{
				this.calDav.mT().O(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void kQ(string value)
		{
			try
			{
				this.calDav.mT().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string tm()
		{
			string result = this.calDav.mT().P() as string;
			return result;
		}

		public void kH(string value)
		{
			try
			{
				this.calDav.mT().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int tB()
		{
			int result = this.calDav.mT().Q();
			return result;
		}

		public string Wy()
		{
			string result;
			try
			{
				int num = this.tB();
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'u', 37));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void kL(int value)
		{
			try
			{
				this.calDav.mT().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void ku(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object normalized = ResultColumn.F<string>(value, 732, 'ˡ');
				if (normalized is string)
				{
					if (StringSwitchTables.rZ == null)
					{
						StringSwitchTables.rZ = new Dictionary<string, int>(18)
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
					int code;
					if (StringSwitchTables.rZ.TryGetValue(normalized as string, out code))
					{
						switch (code)
						{
						case 0:
							this.kL(0);
							return;
						case 1:
							this.kL(1);
							return;
						case 2:
							this.kL(2);
							return;
						case 3:
							this.kL(3);
							return;
						case 4:
							this.kL(4);
							return;
						case 5:
							this.kL(5);
							return;
						case 6:
							this.kL(6);
							return;
						case 7:
							this.kL(7);
							return;
						case 8:
							this.kL(8);
							return;
						case 9:
							this.kL(9);
							return;
						case 10:
							this.kL(10);
							return;
						case 11:
							this.kL(11);
							return;
						case 12:
							this.kL(12);
							return;
						case 13:
							this.kL(13);
							return;
						case 14:
							this.kL(14);
							return;
						case 15:
							this.kL(15);
							return;
						case 16:
							this.kL(16);
							return;
						case 17:
							this.kL(17);
							return;
						}
					}
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ò', 196));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string WP()
		{
			string result = this.calDav.mT().DG() as string;
			return result;
		}

		public void kS(string value)
		{
			try
			{
				this.calDav.mT().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Wa()
		{
			string result = this.calDav.mT().Du() as string;
			return result;
		}

		public string WL()
		{
			string result = this.calDav.mT().Au() as string;
			return result;
		}

		public string WC()
		{
			string result = this.calDav.mT().AX() as string;
			return result;
		}

		public string Wm()
		{
			string result = this.calDav.mT().Ae() as string;
			return result;
		}

		public string WB()
		{
			string result = this.calDav.mT().AK() as string;
			return result;
		}

		public void kO(string value)
		{
			try
			{
				this.calDav.mT().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int ax()
		{
			int result = this.calDav.mT().Aw();
			return result;
		}

		public void kw(int value)
		{
			try
			{
				this.calDav.mT().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string ay()
		{
			object obj = this.calDav.mT().Ay();
			return obj as string;
		}

		public void ak()
		{
			try
			{
				this.calDav.dW(null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void aF()
		{
			try
			{
				this.calDav.dW(new RSS());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Da(bool value)
		{
			try
			{
				this.calDav.dW(new RSS(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Dm(string encoded)
		{
			try
			{
				this.calDav.dW(new RSS(encoded));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void PR(string encoded, bool option)
		{
			try
			{
				this.calDav.dW(new RSS(encoded, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void DB(byte[] encoded)
		{
			try
			{
				this.calDav.dW(new RSS((encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'Ɗ', 'ư')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void PC(byte[] encoded, bool option)
		{
			try
			{
				this.calDav.dW(new RSS((encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'P', 'j')) : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void u(int storeType, string store, string password, string subject)
		{
			try
			{
				this.calDav.dW(new RSS(storeType, store, password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void r(int storeType, string store, string password, string subject, bool option)
		{
			try
			{
				this.calDav.dW(new RSS(storeType, store, password, subject, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void O(int storeType, string store, string password, byte[] encoded)
		{
			try
			{
				this.calDav.dW(new RSS(storeType, store, password, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'â', 'Ø')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Q(int storeType, string store, string password, byte[] encoded, bool option)
		{
			try
			{
				this.calDav.dW(new RSS(storeType, store, password, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'Ã', 'ù')) : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void T(int storeType, byte[] store, string password, string subject)
		{
			try
			{
				this.calDav.dW(new RSS(storeType, (store != null) ? ((byte[])ndF.T<Array>(store, 'Έ', 'β')) : null, password, subject));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void y(int storeType, byte[] store, string password, string subject, bool option)
		{
			try
			{
				this.calDav.dW(new RSS(storeType, (store != null) ? ((byte[])ndF.T<Array>(store, 'Å', 'ÿ')) : null, password, subject, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void a(int storeType, byte[] store, string password, byte[] encoded)
		{
			try
			{
				this.calDav.dW(new RSS(storeType, (store != null) ? ((byte[])ndF.T<Array>(store, '\u0086', '¼')) : null, password, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'H', 'r')) : null));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void f(int storeType, byte[] store, string password, byte[] encoded, bool option)
		{
			try
			{
				this.calDav.dW(new RSS(storeType, (store != null) ? ((byte[])ndF.T<Array>(store, '͊', 'Ͱ')) : null, password, (encoded != null) ? ((byte[])ndF.T<Array>(encoded, 'ŧ', 'ŝ')) : null, option));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string @as()
		{
			string result = this.calDav.bW().DH() as string;
			return result;
		}

		public byte[] aP()
		{
			object obj = this.calDav.bW().S();
			return obj as byte[];
		}

		public void DX(byte[] value)
		{
			try
			{
				this.calDav.bW().a((value != null) ? ((byte[])ndF.T<Array>(value, 'ˁ', '˻')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void H(byte[] data, int offset, int length)
		{
			try
			{
				this.calDav.bW().a(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Dk(string value)
		{
			try
			{
				this.calDav.bW().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string an()
		{
			string result = this.calDav.bW().DR() as string;
			return result;
		}

		public string aU()
		{
			string result = this.calDav.bW().Dw() as string;
			return result;
		}

		public void DD(string value)
		{
			try
			{
				this.calDav.bW().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string aq()
		{
			string result = this.calDav.bW().Ac() as string;
			return result;
		}

		public string at()
		{
			string result = this.calDav.bW().DP() as string;
			return result;
		}

		public string aW()
		{
			string result = this.calDav.bW().DI() as string;
			return result;
		}

		public bool aa()
		{
			bool result = this.calDav.bW().Do();
			return result;
		}

		public string aj()
		{
			string result = this.calDav.bW().Dn() as string;
			return result;
		}

		public string ao()
		{
			string result = (string)this.calDav.bW().Dl();
			return result;
		}

		public string aR()
		{
			string result = this.calDav.bW().Dz() as string;
			return result;
		}

		public void DC(string value)
		{
			try
			{
				this.calDav.bW().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int aL()
		{
			int result = this.calDav.bW().AF();
			return result;
		}

		public string aI()
		{
			string result = this.calDav.bW().AD() as string;
			return result;
		}

		public string aG()
		{
			string result = (string)this.calDav.bW().AA();
			return result;
		}

		public byte[] ah()
		{
			byte[] result = this.calDav.bW().J() as byte[];
			return result;
		}

		public void Dy(byte[] value)
		{
			try
			{
				this.calDav.bW().O((value != null) ? ((byte[])ndF.T<Array>(value, ' ', '\u001a')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void P(byte[] data, int offset, int length)
		{
			try
			{
				this.calDav.bW().O(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void DE(string value)
		{
			try
			{
				this.calDav.bW().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string aC()
		{
			string result = this.calDav.bW().P() as string;
			return result;
		}

		public void Dp(string value)
		{
			try
			{
				this.calDav.bW().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int ad()
		{
			int result = this.calDav.bW().Q();
			return result;
		}

		public string ae()
		{
			string result;
			try
			{
				int num = this.ad();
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'Đ', 320));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void DQ(int value)
		{
			try
			{
				this.calDav.bW().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void DV(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object normalized = ResultColumn.F<string>(value, 523, 'ȶ');
				if (normalized is string)
				{
					if (StringSwitchTables.ho == null)
					{
						StringSwitchTables.ho = new Dictionary<string, int>(18)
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
					int code;
					if (StringSwitchTables.ho.TryGetValue(normalized as string, out code))
					{
						switch (code)
						{
						case 0:
							this.DQ(0);
							return;
						case 1:
							this.DQ(1);
							return;
						case 2:
							this.DQ(2);
							return;
						case 3:
							this.DQ(3);
							return;
						case 4:
							this.DQ(4);
							return;
						case 5:
							this.DQ(5);
							return;
						case 6:
							this.DQ(6);
							return;
						case 7:
							this.DQ(7);
							return;
						case 8:
							this.DQ(8);
							return;
						case 9:
							this.DQ(9);
							return;
						case 10:
							this.DQ(10);
							return;
						case 11:
							this.DQ(11);
							return;
						case 12:
							this.DQ(12);
							return;
						case 13:
							this.DQ(13);
							return;
						case 14:
							this.DQ(14);
							return;
						case 15:
							this.DQ(15);
							return;
						case 16:
							this.DQ(16);
							return;
						case 17:
							this.DQ(17);
							return;
						}
					}
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'l', 90));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string aV()
		{
			string result = this.calDav.bW().DG() as string;
			return result;
		}

		public void DR(string value)
		{
			try
			{
				this.calDav.bW().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string am()
		{
			string result = this.calDav.bW().Du() as string;
			return result;
		}

		public string aB()
		{
			string result = this.calDav.bW().Au() as string;
			return result;
		}

		public string az()
		{
			string result = this.calDav.bW().AX() as string;
			return result;
		}

		public string jy()
		{
			string result = this.calDav.bW().Ae() as string;
			return result;
		}

		public string jP()
		{
			string result = this.calDav.bW().AK() as string;
			return result;
		}

		public void DF(string value)
		{
			try
			{
				this.calDav.bW().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int ja()
		{
			int result = this.calDav.bW().Aw();
			return result;
		}

		public void DI(int value)
		{
			try
			{
				this.calDav.bW().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string jL()
		{
			string result = this.calDav.bW().Ay() as string;
			return result;
		}

		public string jC()
		{
			string result = this.calDav.mj().DH() as string;
			return result;
		}

		public byte[] jm()
		{
			object obj = this.calDav.mj().S();
			return (byte[])obj;
		}

		public void Dt(byte[] value)
		{
			try
			{
				this.calDav.mj().a((value != null) ? ((byte[])ndF.T<Array>(value, 'ϥ', 'ϟ')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void K(byte[] data, int offset, int length)
		{
			try
			{
				this.calDav.mj().a(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void DH(string value)
		{
			try
			{
				this.calDav.mj().a(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string jB()
		{
			string result = this.calDav.mj().DR() as string;
			return result;
		}

		public string oy()
		{
			string result = this.calDav.mj().Dw() as string;
			return result;
		}

		public void Dn(string value)
		{
			try
			{
				this.calDav.mj().r(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string oP()
		{
			string result = this.calDav.mj().Ac() as string;
			return result;
		}

		public string oa()
		{
			string result = this.calDav.mj().DP() as string;
			return result;
		}

		public string oL()
		{
			string result = this.calDav.mj().DI() as string;
			return result;
		}

		public bool oC()
		{
			bool result = this.calDav.mj().Do();
			return result;
		}

		public string om()
		{
			string result = (string)this.calDav.mj().Dn();
			return result;
		}

		public string oB()
		{
			string result = this.calDav.mj().Dl() as string;
			return result;
		}

		public string Ry()
		{
			string result = this.calDav.mj().Dz() as string;
			return result;
		}

		public void DL(string value)
		{
			try
			{
				this.calDav.mj().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int RP()
		{
			int result = this.calDav.mj().AF();
			return result;
		}

		public string Ra()
		{
			string result = (string)this.calDav.mj().AD();
			return result;
		}

		public string RL()
		{
			string result = this.calDav.mj().AA() as string;
			return result;
		}

		public byte[] RC()
		{
			byte[] result = this.calDav.mj().J() as byte[];
			return result;
		}

		public void Du(byte[] value)
		{
			try
			{
				this.calDav.mj().O((value != null) ? ((byte[])ndF.T<Array>(value, '΅', 'ο')) : null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void i(byte[] data, int offset, int length)
		{
			try
			{
				this.calDav.mj().O(TextByteUtil.S(data, offset, length));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void DG(string value)
		{
			try
			{
				this.calDav.mj().O(TextByteUtil.HP(value));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Rm()
		{
			string result = this.calDav.mj().P() as string;
			return result;
		}

		public void DS(string value)
		{
			try
			{
				this.calDav.mj().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int RB()
		{
			int result = this.calDav.mj().Q();
			return result;
		}

		public string Lx()
		{
			string result;
			try
			{
				int num = this.RB();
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
					throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", num, "' is invalid.", 'ϭ', 957));
				}
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void DO(int value)
		{
			try
			{
				this.calDav.mj().H(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Dw(string value)
		{
			try
			{
				if (value == null)
				{
					throw new CodedException("The Enum string value can't be null.");
				}
				object normalized = ResultColumn.F<string>(value, 136, 'µ');
				if (normalized is string)
				{
					if (StringSwitchTables.hW == null)
					{
						StringSwitchTables.hW = new Dictionary<string, int>(18)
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
					int code;
					if (StringSwitchTables.hW.TryGetValue(normalized as string, out code))
					{
						switch (code)
						{
						case 0:
							this.DO(0);
							return;
						case 1:
							this.DO(1);
							return;
						case 2:
							this.DO(2);
							return;
						case 3:
							this.DO(3);
							return;
						case 4:
							this.DO(4);
							return;
						case 5:
							this.DO(5);
							return;
						case 6:
							this.DO(6);
							return;
						case 7:
							this.DO(7);
							return;
						case 8:
							this.DO(8);
							return;
						case 9:
							this.DO(9);
							return;
						case 10:
							this.DO(10);
							return;
						case 11:
							this.DO(11);
							return;
						case 12:
							this.DO(12);
							return;
						case 13:
							this.DO(13);
							return;
						case 14:
							this.DO(14);
							return;
						case 15:
							this.DO(15);
							return;
						case 16:
							this.DO(16);
							return;
						case 17:
							this.DO(17);
							return;
						}
					}
				}
				throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", '~', 72));
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Ly()
		{
			string result = this.calDav.mj().DG() as string;
			return result;
		}

		public void Dj(string value)
		{
			try
			{
				this.calDav.mj().J(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Lk()
		{
			string result = this.calDav.mj().Du() as string;
			return result;
		}

		public string LF()
		{
			string result = this.calDav.mj().Au() as string;
			return result;
		}

		public string Ls()
		{
			string result = this.calDav.mj().AX() as string;
			return result;
		}

		public string LP()
		{
			string result = this.calDav.mj().Ae() as string;
			return result;
		}

		public string Ln()
		{
			string result = this.calDav.mj().AK() as string;
			return result;
		}

		public void Dz(string value)
		{
			try
			{
				this.calDav.mj().Z(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int LU()
		{
			int result = this.calDav.mj().Aw();
			return result;
		}

		public void Ca(int value)
		{
			try
			{
				this.calDav.mj().HK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Lq()
		{
			string result = this.calDav.mj().Ay() as string;
			return result;
		}

		public string Lt()
		{
			string result = this.calDav.OP() as string;
			return result;
		}

		public void Cm(string value)
		{
			try
			{
				this.calDav.fl(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string LW()
		{
			string result = (string)this.calDav.OA();
			return result;
		}

		public void CB(string value)
		{
			try
			{
				this.calDav.fa(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string La()
		{
			string result = this.calDav.Ks() as string;
			return result;
		}

		public string Lj()
		{
			string result = this.calDav.Os() as string;
			return result;
		}

		public void CX(string value)
		{
			try
			{
				this.calDav.fI(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public int Lo()
		{
			int result = ((RdS)this.calDav).H();
			return result;
		}

		public void Ck(int value)
		{
			try
			{
				this.calDav.de(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string LR()
		{
			string result = this.calDav.OB() as string;
			return result;
		}

		public void CD(string value)
		{
			try
			{
				this.calDav.fj(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void LL()
		{
			try
			{
				this.calDav.E((RSF)null);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void LI()
		{
			try
			{
				this.calDav.E(new RSF());
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string LG()
		{
			string result = this.calDav.X().Qm() as string;
			return result;
		}

		public void CC(string value)
		{
			try
			{
				this.calDav.X().vY(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Lh()
		{
			string result = this.calDav.X().Qx() as string;
			return result;
		}

		public void Cy(string value)
		{
			try
			{
				this.calDav.X().Q(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string LC()
		{
			string result = this.calDav.X().QN() as string;
			return result;
		}

		public void CE(string value)
		{
			try
			{
				this.calDav.X().w(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Ld()
		{
			string result = (string)this.calDav.X().Qp();
			return result;
		}

		public void Cp(string value)
		{
			try
			{
				this.calDav.X().C(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Le()
		{
			string result = this.calDav.X().Qv() as string;
			return result;
		}

		public void CQ(string value)
		{
			try
			{
				this.calDav.X().u(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string LV()
		{
			string result = this.calDav.X().r() as string;
			return result;
		}

		public void CV(string value)
		{
			try
			{
				this.calDav.X().L(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Lm()
		{
			string result = this.calDav.X().QQ() as string;
			return result;
		}

		public void CR(string value)
		{
			try
			{
				this.calDav.X().g(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string LB()
		{
			string result = this.calDav.X().L() as string;
			return result;
		}

		public void CF(string value)
		{
			try
			{
				this.calDav.X().a(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Lz()
		{
			string result = (string)this.calDav.X().Qf();
			return result;
		}

		public void CI(string value)
		{
			try
			{
				this.calDav.X().i(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Iy()
		{
			string result = this.calDav.X().S() as string;
			return result;
		}

		public void Ct(string value)
		{
			try
			{
				this.calDav.X().f(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string IP()
		{
			string result = this.calDav.X().T() as string;
			return result;
		}

		public void CH(string value)
		{
			try
			{
				this.calDav.X().D(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Ia()
		{
			string result = this.calDav.X().N() as string;
			return result;
		}

		public void Cn(string value)
		{
			try
			{
				this.calDav.X().X(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string IL()
		{
			string result = this.calDav.X().w() as string;
			return result;
		}

		public void CL(string value)
		{
			try
			{
				this.calDav.X().P(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string IC()
		{
			string result = this.calDav.OH() as string;
			return result;
		}

		public void Cu(string value)
		{
			try
			{
				this.calDav.fK(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Im()
		{
			string result = this.calDav.Ou() as string;
			return result;
		}

		public void CG(string value)
		{
			try
			{
				this.calDav.fc(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string IB()
		{
			string result = this.calDav.y() as string;
			return result;
		}

		public string Gy()
		{
			string result = (string)this.calDav.C();
			return result;
		}

		public void CS(string value)
		{
			try
			{
				this.calDav.N(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Ps(string name, string value)
		{
			try
			{
				((Rdp)this.calDav).v(name, value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void PH(string first, string second)
		{
			try
			{
				this.calDav.T(first, second);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string CO(string value)
		{
			string result;
			try
			{
				result = ((ComponentCore)this.calDav).m(value) as string;
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void PA(string first, string second)
		{
			try
			{
				this.calDav.H(first, second);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Cw(string value)
		{
			try
			{
				this.calDav.fM(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void Cj(string value)
		{
			try
			{
				this.calDav.PD(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void GP()
		{
			try
			{
				this.calDav.tP();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public string Ga()
		{
			string result;
			try
			{
				result = this.calDav.Om() as string;
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
			return result;
		}

		public void Cz(string value)
		{
			try
			{
				this.calDav.fg(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void ya(string value)
		{
			try
			{
				this.calDav.fz(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void ym(string value)
		{
			try
			{
				this.calDav.Pt(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yB(string value)
		{
			try
			{
				this.calDav.Pf(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yX(string value)
		{
			try
			{
				this.calDav.Ph(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void GL()
		{
			try
			{
				this.calDav.bx();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yk(string value)
		{
			try
			{
				this.calDav.PW(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void PT(string first, string second)
		{
			try
			{
				this.calDav.u(first, second);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yD(string value)
		{
			try
			{
				this.calDav.fQ(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void GC()
		{
			try
			{
				this.calDav.ON();
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public void yC(string value)
		{
			try
			{
				this.calDav.PP(value);
			}
			catch (CodedException ex)
			{
				throw new FpB(ex);
			}
		}

		public virtual void ko(int code, string text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.qs(code, text);
			}
		}

		public virtual void cz(string name, int code, string text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.Yh(name, code, text);
			}
		}

		public virtual void kq(int code, string text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.qh(code, text);
			}
		}

		public virtual void hs(int code)
		{
			if (this.eventSink != null)
			{
				this.eventSink.lAc(code);
			}
		}

		public virtual void kj(int code, string text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.qM(code, text);
			}
		}

		public virtual void ls(string first, string second, string third, string fourth)
		{
			if (this.eventSink != null)
			{
				this.eventSink.eI(first, second, third, fourth);
			}
		}

		public virtual void kn(string name, string value)
		{
			if (this.eventSink != null)
			{
				this.eventSink.qF(name, value);
			}
		}

		public virtual void kG(string name, string value)
		{
			if (this.eventSink != null)
			{
				this.eventSink.qV(name, value);
			}
		}

		public virtual void Il(int code, string name, string text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.YM(code, name, text);
			}
		}

		public virtual void kd(string text, bool[] accept)
		{
			if (this.eventSink != null)
			{
				this.eventSink.qz(text, accept);
			}
		}

		public virtual void t(string first, string second, string third, string fourth, string fifth, bool option)
		{
			if (this.eventSink != null)
			{
				this.eventSink.lx(first, second, third, fourth, fifth, option);
			}
		}

		public virtual void j(byte[] certEncoded, string subject, string issuer, string status, bool[] accept)
		{
			if (this.eventSink != null)
			{
				this.eventSink.lz(certEncoded, subject, issuer, status, accept);
			}
		}

		public virtual void nU(string text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.lAI(text);
			}
		}

		public virtual void hb(int code)
		{
			if (this.eventSink != null)
			{
				this.eventSink.lAR(code);
			}
		}

		public virtual void IA(string name, int code, string text)
		{
			if (this.eventSink != null)
			{
				this.eventSink.YF(name, code, text);
			}
		}

		public virtual void lh(int direction, long count, int percent, byte[] data)
		{
			if (this.eventSink != null)
			{
				this.eventSink.eR(direction, count, percent, data);
			}
		}

		internal sealed class F
		{
			internal ISortedRowKey Q;

			internal F()
			{
			}
		}
	}
}
