using System;
using System.Collections;
using System.IO;

namespace kwo170n
{
	#region Class EwM

	internal class EwM : EwX, Ewa, IDisposable
	{
		#region Constructors

		/// <summary>
		/// Initialize a new instance of the EwM class if no argument is given.
		/// </summary>
		public EwM() : this (null)
		{
		}

		private Rdp m_WrappedObject = null;

		private IHttpTransferEvents m_DelegatingData = null;

		public const int fch = 0;

		public const int fci = 1;

		public const int x = 2;

		public const int fcj = 3;

		public const int d = 4;

		public const int fck = 5;

		public const int fcl = 6;

		public const int fcm = 0;

		public const int A = 1;

		public const int Y = 2;


		public EwM(IHttpTransferEvents delegatingData)
		{
			m_DelegatingData = delegatingData;
      try
      {
			m_WrappedObject = new Rdp(this,this);

			m_WrappedObject.YJ("");
			m_WrappedObject.Yg(false);
			m_WrappedObject.Yf("");
			m_WrappedObject.YX(0);
			m_WrappedObject.pJ(0);
			m_WrappedObject.T("");
			m_WrappedObject.Yi("");
			m_WrappedObject.g("");
			m_WrappedObject.de(60);
			m_WrappedObject.UE(0L);
			m_WrappedObject.bs("");
			m_WrappedObject.Ym("");
			}
		catch (CodedException)
      {
      }
		}

		#endregion

		public void Dispose()
		{
		if (m_WrappedObject != null)
			{
			m_WrappedObject.Dispose();
			m_WrappedObject = null;
		}
		}
		public void Q(IHttpTransferEvents delegatingData)
		{
			m_DelegatingData = delegatingData;
		}
	
		public string T()
		{
		object result = m_WrappedObject.Kg();
		return (string)result;
		}
		public void T(string aValue)
		{
		try
		{
			m_WrappedObject.YJ(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public bool v()
		{
		bool result = m_WrappedObject.Kh();
		return result;
		}
		public void J(bool aValue)
		{
		try
		{
			m_WrappedObject.Yg(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string L()
		{
		object result = ((RdH)m_WrappedObject).J();
		return result as string;
		}
		public void w(string aValue)
		{
		try
		{
			m_WrappedObject.L(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string P()
		{
		object result = m_WrappedObject.Kx();
		return (string)result;
		}
		public void N(string aValue)
		{
		try
		{
			m_WrappedObject.Yf(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int r()
		{
		int result = m_WrappedObject.KQ();
		return result;
		}
		public string E()
		{
		try
		{
			int result2 = this.r();
			switch (result2)
			{
				case 0:
					return "BASIC";
				case 1:
					return "DIGEST";
				case 2:
					return "PROPRIETARY";
				case 3:
					return "NONE";
				case 4:
					return "NTLM";
				case 5:
					return "NEGOTIATE";
				case 6:
					return "OAUTH";
				default:
					throw new CodedException("The Enum value '" + result2 + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void P(int aValue)
		{
		try
		{
			m_WrappedObject.YX(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void g(string eValue)
		{
		try
		{
			if (eValue == null)
				throw new CodedException("The Enum string value can't be null.");
			switch (ResultColumn.F<string>(eValue, 162, '\u009F'))
			{
				case "BASIC":
					P(0);
					break;
				case "DIGEST":
					P(1);
					break;
				case "PROPRIETARY":
					P(2);
					break;
				case "NONE":
					P(3);
					break;
				case "NTLM":
					P(4);
					break;
				case "NEGOTIATE":
					P(5);
					break;
				case "OAUTH":
					P(6);
					break;
				default:
					throw new CodedException("The Enum string value '" + eValue + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public bool u()
		{
		bool result = m_WrappedObject.mI();
		return result;
		}
		public void m(bool aValue)
		{
		try
		{
			m_WrappedObject.Ft(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string y()
		{
		object result = m_WrappedObject.Kt();
		return result as string;
		}
		public void a(string aValue)
		{
		try
		{
			m_WrappedObject.bz(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void X(int index)
		{
		RHn.j<ArrayList>(m_WrappedObject.El(), index, 882, 'ͻ');
		}
		public void a()
		{
		RXH.a<ArrayList>(m_WrappedObject.El(), 409, 485);
		}
		public void S()
		{
		ListAddProxy.R<object, ArrayList>(m_WrappedObject.El(), new RHS(), 535, 628);
		}
		public void f(string aName, string aValue)
		{
		ListAddProxy.R<object, ArrayList>(m_WrappedObject.El(), new RHS(aName, aValue), 660, 759);
		}
		public int f()
		{
		int result = aR.O<ArrayList>(m_WrappedObject.El(), '̗', 'Ͳ');
		return result;
		}
		public string K(int index)
		{
		object result = ((RHS)MM.E<ArrayList>(m_WrappedObject.El(), index, 312, 310)).sz();
		return (string)result;
		}
		public string r(int index)
		{
		object result = ((RHS)MM.E<ArrayList>(m_WrappedObject.El(), index, 90, 84)).sV();
		return (string)result;
		}
		public string i(int index)
		{
		object result = ((RHS)MM.E<ArrayList>(m_WrappedObject.El(), index, 206, 192)).sM();
		return (string)result;
		}
		public void r(int index, string aValue)
		{
		try
		{
			((RHS)MM.E<ArrayList>(m_WrappedObject.El(), index, 152, 150)).H(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string y(int index)
		{
		object result = ((RHS)MM.E<ArrayList>(m_WrappedObject.El(), index, 140, 130)).hA();
		return (string)result;
		}
		public bool Z(int index)
		{
		bool result = ((RHS)MM.E<ArrayList>(m_WrappedObject.El(), index, 786, 796)).hl();
		return result;
		}
		public string TQ(int index)
		{
		object result = ((RHS)MM.E<ArrayList>(m_WrappedObject.El(), index, 260, 266)).sF();
		return (string)result;
		}
		public void X(int index, string aValue)
		{
		try
		{
			((RHS)MM.E<ArrayList>(m_WrappedObject.El(), index, 928, 942)).O(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void w()
		{
		try
		{
			m_WrappedObject.Fe(null);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void O()
		{
		try
		{
			m_WrappedObject.Fe(new RLg());
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public bool H()
		{
		bool result = m_WrappedObject.mN().S();
		return result;
		}
		public void TT(bool aValue)
		{
		try
		{
			m_WrappedObject.mN().w(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int N()
		{
		int result = m_WrappedObject.mN().m();
		return result;
		}
		public string Z()
		{
		try
		{
			int result2 = this.N();
			switch (result2)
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
					throw new CodedException("The Enum value '" + result2 + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Tc(int aValue)
		{
		try
		{
			m_WrappedObject.mN().v(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void TV(string eValue)
		{
		try
		{
			if (eValue == null)
				throw new CodedException("The Enum string value can't be null.");
			switch (ResultColumn.F<string>(eValue, 466, 'ǯ'))
			{
				case "NONE":
					Tc(0);
					break;
				case "TUNNEL":
					Tc(1);
					break;
				case "SOCKS4":
					Tc(2);
					break;
				case "SOCKS5":
					Tc(3);
					break;
				default:
					throw new CodedException("The Enum string value '" + eValue + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string qT()
		{
		object result = m_WrappedObject.mN().D();
		return (string)result;
		}
		public void TJ(string aValue)
		{
		try
		{
			m_WrappedObject.mN().u(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string qq()
		{
		object result = m_WrappedObject.mN().B();
		return result as string;
		}
		public void Tw(string aValue)
		{
		try
		{
			m_WrappedObject.mN().X(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int qb()
		{
		int result = m_WrappedObject.mN().y();
		return result;
		}
		public void Tb(int aValue)
		{
		try
		{
			m_WrappedObject.mN().S(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string qv()
		{
		object result = m_WrappedObject.mN().C();
		return (string)result;
		}
		public void Td(string aValue)
		{
		try
		{
			m_WrappedObject.mN().g(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int qj()
		{
		int result = m_WrappedObject.KZ();
		return result;
		}
		public string qL()
		{
		try
		{
			int result2 = this.qj();
			switch (result2)
			{
				case 0:
					return "NEVER";
				case 1:
					return "ALWAYS";
				case 2:
					return "SAME_SCHEME";
				default:
					throw new CodedException("The Enum value '" + result2 + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void TN(int aValue)
		{
		try
		{
			m_WrappedObject.pJ(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void TP(string eValue)
		{
		try
		{
			if (eValue == null)
				throw new CodedException("The Enum string value can't be null.");
			switch (ResultColumn.F<string>(eValue, 697, 'ʄ'))
			{
				case "NEVER":
					TN(0);
					break;
				case "ALWAYS":
					TN(1);
					break;
				case "SAME_SCHEME":
					TN(2);
					break;
				default:
					throw new CodedException("The Enum string value '" + eValue + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string qM()
		{
		object result = m_WrappedObject.Kc();
		return (string)result;
		}
		public void Ts(string aValue)
		{
		try
		{
			m_WrappedObject.pE(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string qP()
		{
		object result = m_WrappedObject.ER();
		return result as string;
		}
		public void Tg(string aValue)
		{
		try
		{
			m_WrappedObject.Um(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string qr()
		{
		object result = m_WrappedObject.Ko();
		return result as string;
		}
		public void TF(string aValue)
		{
		try
		{
			m_WrappedObject.pX(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public bool qE()
		{
		bool result = m_WrappedObject.lm();
		return result;
		}
		public string qu()
		{
		object result = m_WrappedObject.Km();
		return (string)result;
		}
		public void Tm(string aValue)
		{
		try
		{
			m_WrappedObject.pO(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string qG()
		{
		object result = ((RdH)m_WrappedObject).a();
		return (string)result;
		}
		public void Th(string aValue)
		{
		try
		{
			m_WrappedObject.T(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string qy()
		{
		object result = m_WrappedObject.bo();
		return result as string;
		}
		public void To(string aValue)
		{
		try
		{
			m_WrappedObject.dn(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string qa()
		{
		object result = m_WrappedObject.KY();
		return result as string;
		}
		public void Ta(string aValue)
		{
		try
		{
			m_WrappedObject.pm(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int qS()
		{
		int result = aR.O<ArrayList>(m_WrappedObject.EE(), 'Ă', 'ŧ');
		return result;
		}
		public string Tl(int index)
		{
		object result = ((RLj)MM.E<ArrayList>(m_WrappedObject.EE(), index, 787, 797)).T();
		return result as string;
		}
		public void L(int index, string aValue)
		{
		try
		{
			((RLj)MM.E<ArrayList>(m_WrappedObject.EE(), index, 811, 805)).T(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string TX(int index)
		{
		object result = ((RLj)MM.E<ArrayList>(m_WrappedObject.EE(), index, 52, 58)).v();
		return result as string;
		}
		public void m(int index, string aValue)
		{
		try
		{
			((RLj)MM.E<ArrayList>(m_WrappedObject.EE(), index, 123, 117)).f(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string qf()
		{
		object result = m_WrappedObject.Ku();
		return result as string;
		}
		public void TK(string aValue)
		{
		try
		{
			m_WrappedObject.Yi(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public byte[] qd()
		{
		object result = m_WrappedObject.KE();
		return result as byte[];
		}
		public void Tr(byte[] aValue)
		{
		try
		{
			m_WrappedObject.bc(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void f(byte[] aValue, int index, int length)
		{
		try
		{
			m_WrappedObject.bc(TextByteUtil.S(aValue, index, length));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void TU(string aValue)
		{
		try
		{
			m_WrappedObject.bc(Rij.T(aValue, m_WrappedObject.bl()));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string qw()
		{
		object result = m_WrappedObject.Ka();
		return result as string;
		}
		public void Ti(string aValue)
		{
		try
		{
			m_WrappedObject.pw(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void qO()
		{
		try
		{
			m_WrappedObject.bJ(null);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void qH()
		{
		try
		{
			m_WrappedObject.bJ(new RjL());
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void S(string aName, int aFlags)
		{
		try
		{
			m_WrappedObject.bJ(new RjL(aName, aFlags));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void T(string aName, int aFlags, string aText1, string aText2)
		{
		try
		{
			m_WrappedObject.bJ(new RjL(aName, aFlags, aText1, aText2));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int qN()
		{
		int result = m_WrappedObject.KK().S();
		return result;
		}
		public string qZ()
		{
		try
		{
			int result2 = this.qN();
			switch (result2)
			{
				case 0:
					return "BASIC";
				case 1:
					return "DIGEST";
				case 2:
					return "PROPRIETARY";
				case 3:
					return "NONE";
				case 4:
					return "NTLM";
				case 5:
					return "NEGOTIATE";
				default:
					throw new CodedException("The Enum value '" + result2 + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Te(int aValue)
		{
		try
		{
			m_WrappedObject.KK().B(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Ty(string eValue)
		{
		try
		{
			if (eValue == null)
				throw new CodedException("The Enum string value can't be null.");
			switch (ResultColumn.F<string>(eValue, 158, '£'))
			{
				case "BASIC":
					Te(0);
					break;
				case "DIGEST":
					Te(1);
					break;
				case "PROPRIETARY":
					Te(2);
					break;
				case "NONE":
					Te(3);
					break;
				case "NTLM":
					Te(4);
					break;
				case "NEGOTIATE":
					Te(5);
					break;
				default:
					throw new CodedException("The Enum string value '" + eValue + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public bool xT()
		{
		bool result = m_WrappedObject.KK().u();
		return result;
		}
		public void TZ(bool aValue)
		{
		try
		{
			m_WrappedObject.KK().K(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string xv()
		{
		object result = m_WrappedObject.KK().m();
		return (string)result;
		}
		public void cQ(string aValue)
		{
		try
		{
			m_WrappedObject.KK().u(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int xL()
		{
		int result = m_WrappedObject.KK().P();
		return result;
		}
		public void cT(int aValue)
		{
		try
		{
			m_WrappedObject.KK().v(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string xP()
		{
		object result = m_WrappedObject.KK().v();
		return result as string;
		}
		public void cJ(string aValue)
		{
		try
		{
			m_WrappedObject.KK().J(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int xr()
		{
		int result = m_WrappedObject.KK().K();
		return result;
		}
		public string xE()
		{
		try
		{
			int result2 = this.xr();
			switch (result2)
			{
				case 0:
					return "AUTOMATIC";
				case 1:
					return "ALWAYS";
				case 2:
					return "NEVER";
				case 3:
					return "TUNNEL";
				default:
					throw new CodedException("The Enum value '" + result2 + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void cw(int aValue)
		{
		try
		{
			m_WrappedObject.KK().N(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void cN(string eValue)
		{
		try
		{
			if (eValue == null)
				throw new CodedException("The Enum string value can't be null.");
			switch (ResultColumn.F<string>(eValue, 143, '²'))
			{
				case "AUTOMATIC":
					cw(0);
					break;
				case "ALWAYS":
					cw(1);
					break;
				case "NEVER":
					cw(2);
					break;
				case "TUNNEL":
					cw(3);
					break;
				default:
					throw new CodedException("The Enum string value '" + eValue + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string xu()
		{
		object result = m_WrappedObject.KK().T();
		return result as string;
		}
		public void cP(string aValue)
		{
		try
		{
			m_WrappedObject.KK().C(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string xy()
		{
		object result = m_WrappedObject.E();
		return (string)result;
		}
		public void cg(string aValue)
		{
		try
		{
			m_WrappedObject.g(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string xa()
		{
		object result = m_WrappedObject.KJ();
		return (string)result;
		}
		public void cm(string aValue)
		{
		try
		{
			m_WrappedObject.pr(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void xS()
		{
		try
		{
			m_WrappedObject.YN(null);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void xf()
		{
		try
		{
			m_WrappedObject.YN(new RSS());
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void ca(bool aFlag)
		{
		try
		{
			m_WrappedObject.YN(new RSS(aFlag));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void cX(string aText)
		{
		try
		{
			m_WrappedObject.YN(new RSS(aText));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void E(string aText, bool aFlag)
		{
		try
		{
			m_WrappedObject.YN(new RSS(aText, aFlag));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void cK(byte[] aData)
		{
		try
		{
			m_WrappedObject.YN(new RSS(aData != null ? (byte[]) ndF.T<System.Array>(aData, '̗', '̭') : null));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void g(byte[] aData, bool aFlag)
		{
		try
		{
			m_WrappedObject.YN(new RSS(aData != null ? (byte[]) ndF.T<System.Array>(aData, '¸', '\u0082') : null, aFlag));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void B(int aCode, string aText1, string aText2, string aText3)
		{
		try
		{
			m_WrappedObject.YN(new RSS(aCode, aText1, aText2, aText3));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void T(int aCode, string aText1, string aText2, string aText3, bool aFlag)
		{
		try
		{
			m_WrappedObject.YN(new RSS(aCode, aText1, aText2, aText3, aFlag));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void L(int aCode, string aText1, string aText2, byte[] aData)
		{
		try
		{
			m_WrappedObject.YN(new RSS(aCode, aText1, aText2, aData != null ? (byte[]) ndF.T<System.Array>(aData, 'ɔ', 'ɮ') : null));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void B(int aCode, string aText1, string aText2, byte[] aData, bool aFlag)
		{
		try
		{
			m_WrappedObject.YN(new RSS(aCode, aText1, aText2, aData != null ? (byte[]) ndF.T<System.Array>(aData, '˵', 'ˏ') : null, aFlag));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void u(int aCode, byte[] aData, string aText1, string aText2)
		{
		try
		{
			m_WrappedObject.YN(new RSS(aCode, aData != null ? (byte[]) ndF.T<System.Array>(aData, 'ĭ', 'ė') : null, aText1, aText2));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void L(int aCode, byte[] aData, string aText1, string aText2, bool aFlag)
		{
		try
		{
			m_WrappedObject.YN(new RSS(aCode, aData != null ? (byte[]) ndF.T<System.Array>(aData, 'Ū', 'Ő') : null, aText1, aText2, aFlag));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void v(int aCode, byte[] aData, string aText, byte[] aData2)
		{
		try
		{
			m_WrappedObject.YN(new RSS(aCode, aData != null ? (byte[]) ndF.T<System.Array>(aData, 'ϡ', 'ϛ') : null, aText, aData2 != null ? (byte[]) ndF.T<System.Array>(aData2, 'Ȭ', 'Ȗ') : null));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void u(int aCode, byte[] aData, string aText, byte[] aData2, bool aFlag)
		{
		try
		{
			m_WrappedObject.YN(new RSS(aCode, aData != null ? (byte[]) ndF.T<System.Array>(aData, 'ʇ', 'ʽ') : null, aText, aData2 != null ? (byte[]) ndF.T<System.Array>(aData2, 'Ɔ', 'Ƽ') : null, aFlag));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string xw()
		{
		object result = m_WrappedObject.mT().DH();
		return (string)result;
		}
		public byte[] xO()
		{
		object result = m_WrappedObject.mT().S();
		return (byte[])result;
		}
		public void cr(byte[] aValue)
		{
		try
		{
			m_WrappedObject.mT().a(aValue != null ? (byte[]) ndF.T<System.Array>(aValue, 'Ŧ', 'Ŝ') : null);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Q(byte[] aValue, int index, int length)
		{
		try
		{
			m_WrappedObject.mT().a(TextByteUtil.S(aValue, index, length));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void ci(string aValue)
		{
		try
		{
			m_WrappedObject.mT().a(TextByteUtil.HP(aValue));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string xH()
		{
		object result = m_WrappedObject.mT().DR();
		return (string)result;
		}
		public string xN()
		{
		object result = m_WrappedObject.mT().Dw();
		return result as string;
		}
		public void cy(string aValue)
		{
		try
		{
			m_WrappedObject.mT().r(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string xZ()
		{
		object result = m_WrappedObject.mT().Ac();
		return result as string;
		}
		public string bT()
		{
		object result = m_WrappedObject.mT().DP();
		return (string)result;
		}
		public string bq()
		{
		object result = m_WrappedObject.mT().DI();
		return (string)result;
		}
		public bool bx()
		{
		bool result = m_WrappedObject.mT().Do();
		return result;
		}
		public string bb()
		{
		object result = m_WrappedObject.mT().Dn();
		return (string)result;
		}
		public string bv()
		{
		object result = m_WrappedObject.mT().Dl();
		return result as string;
		}
		public string bj()
		{
		object result = m_WrappedObject.mT().Dz();
		return (string)result;
		}
		public void cZ(string aValue)
		{
		try
		{
			m_WrappedObject.mT().L(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int bL()
		{
		int result = m_WrappedObject.mT().AF();
		return result;
		}
		public string bM()
		{
		object result = m_WrappedObject.mT().AD();
		return (string)result;
		}
		public string bP()
		{
		object result = m_WrappedObject.mT().AA();
		return (string)result;
		}
		public byte[] br()
		{
		object result = m_WrappedObject.mT().J();
		return result as byte[];
		}
		public void VQ(byte[] aValue)
		{
		try
		{
			m_WrappedObject.mT().O(aValue != null ? (byte[]) ndF.T<System.Array>(aValue, 'ώ', 'ϴ') : null);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void v(byte[] aValue, int index, int length)
		{
		try
		{
			m_WrappedObject.mT().O(TextByteUtil.S(aValue, index, length));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void VT(string aValue)
		{
		try
		{
			m_WrappedObject.mT().O(TextByteUtil.HP(aValue));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string bc()
		{
		object result = m_WrappedObject.mT().P();
		return (string)result;
		}
		public void Vc(string aValue)
		{
		try
		{
			m_WrappedObject.mT().g(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int bE()
		{
		int result = m_WrappedObject.mT().Q();
		return result;
		}
		public string bk()
		{
		try
		{
			int result2 = this.bE();
			switch (result2)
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
					throw new CodedException("The Enum value '" + result2 + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void VV(int aValue)
		{
		try
		{
			m_WrappedObject.mT().H(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void VJ(string eValue)
		{
		try
		{
			if (eValue == null)
				throw new CodedException("The Enum string value can't be null.");
			switch (ResultColumn.F<string>(eValue, 793, '̤'))
			{
				case "USER":
					VV(0);
					break;
				case "MACHINE":
					VV(1);
					break;
				case "PFXFILE":
					VV(2);
					break;
				case "PFXBLOB":
					VV(3);
					break;
				case "JKSFILE":
					VV(4);
					break;
				case "JKSBLOB":
					VV(5);
					break;
				case "PEMKEY_FILE":
					VV(6);
					break;
				case "PEMKEY_BLOB":
					VV(7);
					break;
				case "PUBLIC_KEY_FILE":
					VV(8);
					break;
				case "PUBLIC_KEY_BLOB":
					VV(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					VV(10);
					break;
				case "P7BFILE":
					VV(11);
					break;
				case "P7BBLOB":
					VV(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					VV(13);
					break;
				case "PPKFILE":
					VV(14);
					break;
				case "PPKBLOB":
					VV(15);
					break;
				case "XMLFILE":
					VV(16);
					break;
				case "XMLBLOB":
					VV(17);
					break;
				default:
					throw new CodedException("The Enum string value '" + eValue + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string bu()
		{
		object result = m_WrappedObject.mT().DG();
		return result as string;
		}
		public void Vw(string aValue)
		{
		try
		{
			m_WrappedObject.mT().J(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string bG()
		{
		object result = m_WrappedObject.mT().Du();
		return result as string;
		}
		public string by()
		{
		object result = m_WrappedObject.mT().Au();
		return (string)result;
		}
		public string bI()
		{
		object result = m_WrappedObject.mT().AX();
		return (string)result;
		}
		public string ba()
		{
		object result = m_WrappedObject.mT().Ae();
		return result as string;
		}
		public string bS()
		{
		object result = m_WrappedObject.mT().AK();
		return (string)result;
		}
		public void Vb(string aValue)
		{
		try
		{
			m_WrappedObject.mT().Z(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int bf()
		{
		int result = m_WrappedObject.mT().Aw();
		return result;
		}
		public void Vd(int aValue)
		{
		try
		{
			m_WrappedObject.mT().HK(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string bd()
		{
		object result = m_WrappedObject.mT().Ay();
		return (string)result;
		}
		public void bw()
		{
		try
		{
			m_WrappedObject.dW(null);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void bO()
		{
		try
		{
			m_WrappedObject.dW(new RSS());
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void VN(bool aFlag)
		{
		try
		{
			m_WrappedObject.dW(new RSS(aFlag));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void VP(string aText)
		{
		try
		{
			m_WrappedObject.dW(new RSS(aText));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void C(string aText, bool aFlag)
		{
		try
		{
			m_WrappedObject.dW(new RSS(aText, aFlag));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Vs(byte[] aData)
		{
		try
		{
			m_WrappedObject.dW(new RSS(aData != null ? (byte[]) ndF.T<System.Array>(aData, 'Ř', 'Ţ') : null));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void a(byte[] aData, bool aFlag)
		{
		try
		{
			m_WrappedObject.dW(new RSS(aData != null ? (byte[]) ndF.T<System.Array>(aData, 'Ŗ', 'Ŭ') : null, aFlag));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void J(int aCode, string aText1, string aText2, string aText3)
		{
		try
		{
			m_WrappedObject.dW(new RSS(aCode, aText1, aText2, aText3));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void v(int aCode, string aText1, string aText2, string aText3, bool aFlag)
		{
		try
		{
			m_WrappedObject.dW(new RSS(aCode, aText1, aText2, aText3, aFlag));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void N(int aCode, string aText1, string aText2, byte[] aData)
		{
		try
		{
			m_WrappedObject.dW(new RSS(aCode, aText1, aText2, aData != null ? (byte[]) ndF.T<System.Array>(aData, 'Ļ', 'ā') : null));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void J(int aCode, string aText1, string aText2, byte[] aData, bool aFlag)
		{
		try
		{
			m_WrappedObject.dW(new RSS(aCode, aText1, aText2, aData != null ? (byte[]) ndF.T<System.Array>(aData, 'Ξ', 'Τ') : null, aFlag));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void C(int aCode, byte[] aData, string aText1, string aText2)
		{
		try
		{
			m_WrappedObject.dW(new RSS(aCode, aData != null ? (byte[]) ndF.T<System.Array>(aData, 'Λ', 'Ρ') : null, aText1, aText2));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void N(int aCode, byte[] aData, string aText1, string aText2, bool aFlag)
		{
		try
		{
			m_WrappedObject.dW(new RSS(aCode, aData != null ? (byte[]) ndF.T<System.Array>(aData, 'Ƶ', 'Ə') : null, aText1, aText2, aFlag));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void O(int aCode, byte[] aData, string aText, byte[] aData2)
		{
		try
		{
			m_WrappedObject.dW(new RSS(aCode, aData != null ? (byte[]) ndF.T<System.Array>(aData, 'e', '_') : null, aText, aData2 != null ? (byte[]) ndF.T<System.Array>(aData2, 'ȶ', 'Ȍ') : null));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void C(int aCode, byte[] aData, string aText, byte[] aData2, bool aFlag)
		{
		try
		{
			m_WrappedObject.dW(new RSS(aCode, aData != null ? (byte[]) ndF.T<System.Array>(aData, '\u001C', '&') : null, aText, aData2 != null ? (byte[]) ndF.T<System.Array>(aData2, 'h', 'R') : null, aFlag));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string bH()
		{
		object result = m_WrappedObject.bW().DH();
		return (string)result;
		}
		public byte[] bN()
		{
		object result = m_WrappedObject.bW().S();
		return (byte[])result;
		}
		public void Vg(byte[] aValue)
		{
		try
		{
			m_WrappedObject.bW().a(aValue != null ? (byte[]) ndF.T<System.Array>(aValue, 'ɹ', 'Ƀ') : null);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void N(byte[] aValue, int index, int length)
		{
		try
		{
			m_WrappedObject.bW().a(TextByteUtil.S(aValue, index, length));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void VF(string aValue)
		{
		try
		{
			m_WrappedObject.bW().a(TextByteUtil.HP(aValue));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string bZ()
		{
		object result = m_WrappedObject.bW().DR();
		return (string)result;
		}
		public string vT()
		{
		object result = m_WrappedObject.bW().Dw();
		return result as string;
		}
		public void Vm(string aValue)
		{
		try
		{
			m_WrappedObject.bW().r(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string vq()
		{
		object result = m_WrappedObject.bW().Ac();
		return (string)result;
		}
		public string vx()
		{
		object result = m_WrappedObject.bW().DP();
		return (string)result;
		}
		public string vb()
		{
		object result = m_WrappedObject.bW().DI();
		return (string)result;
		}
		public bool vv()
		{
		bool result = m_WrappedObject.bW().Do();
		return result;
		}
		public string vj()
		{
		object result = m_WrappedObject.bW().Dn();
		return (string)result;
		}
		public string vL()
		{
		object result = m_WrappedObject.bW().Dl();
		return (string)result;
		}
		public string vM()
		{
		object result = m_WrappedObject.bW().Dz();
		return result as string;
		}
		public void Vh(string aValue)
		{
		try
		{
			m_WrappedObject.bW().L(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int vP()
		{
		int result = m_WrappedObject.bW().AF();
		return result;
		}
		public string vr()
		{
		object result = m_WrappedObject.bW().AD();
		return (string)result;
		}
		public string vc()
		{
		object result = m_WrappedObject.bW().AA();
		return result as string;
		}
		public byte[] vE()
		{
		object result = m_WrappedObject.bW().J();
		return (byte[])result;
		}
		public void Vo(byte[] aValue)
		{
		try
		{
			m_WrappedObject.bW().O(aValue != null ? (byte[]) ndF.T<System.Array>(aValue, 'ϒ', 'Ϩ') : null);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void m(byte[] aValue, int index, int length)
		{
		try
		{
			m_WrappedObject.bW().O(TextByteUtil.S(aValue, index, length));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Va(string aValue)
		{
		try
		{
			m_WrappedObject.bW().O(TextByteUtil.HP(aValue));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string vk()
		{
		object result = m_WrappedObject.bW().P();
		return (string)result;
		}
		public void Vl(string aValue)
		{
		try
		{
			m_WrappedObject.bW().g(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int vu()
		{
		int result = m_WrappedObject.bW().Q();
		return result;
		}
		public string vG()
		{
		try
		{
			int result2 = this.vu();
			switch (result2)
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
					throw new CodedException("The Enum value '" + result2 + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void VX(int aValue)
		{
		try
		{
			m_WrappedObject.bW().H(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void VK(string eValue)
		{
		try
		{
			if (eValue == null)
				throw new CodedException("The Enum string value can't be null.");
			switch (ResultColumn.F<string>(eValue, 92, 'a'))
			{
				case "USER":
					VX(0);
					break;
				case "MACHINE":
					VX(1);
					break;
				case "PFXFILE":
					VX(2);
					break;
				case "PFXBLOB":
					VX(3);
					break;
				case "JKSFILE":
					VX(4);
					break;
				case "JKSBLOB":
					VX(5);
					break;
				case "PEMKEY_FILE":
					VX(6);
					break;
				case "PEMKEY_BLOB":
					VX(7);
					break;
				case "PUBLIC_KEY_FILE":
					VX(8);
					break;
				case "PUBLIC_KEY_BLOB":
					VX(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					VX(10);
					break;
				case "P7BFILE":
					VX(11);
					break;
				case "P7BBLOB":
					VX(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					VX(13);
					break;
				case "PPKFILE":
					VX(14);
					break;
				case "PPKBLOB":
					VX(15);
					break;
				case "XMLFILE":
					VX(16);
					break;
				case "XMLBLOB":
					VX(17);
					break;
				default:
					throw new CodedException("The Enum string value '" + eValue + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string vy()
		{
		object result = m_WrappedObject.bW().DG();
		return (string)result;
		}
		public void Vr(string aValue)
		{
		try
		{
			m_WrappedObject.bW().J(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string vI()
		{
		object result = m_WrappedObject.bW().Du();
		return (string)result;
		}
		public string va()
		{
		object result = m_WrappedObject.bW().Au();
		return result as string;
		}
		public string vS()
		{
		object result = m_WrappedObject.bW().AX();
		return (string)result;
		}
		public string vf()
		{
		object result = m_WrappedObject.bW().Ae();
		return result as string;
		}
		public string vd()
		{
		object result = m_WrappedObject.bW().AK();
		return (string)result;
		}
		public void VU(string aValue)
		{
		try
		{
			m_WrappedObject.bW().Z(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int vw()
		{
		int result = m_WrappedObject.bW().Aw();
		return result;
		}
		public void Vi(int aValue)
		{
		try
		{
			m_WrappedObject.bW().HK(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string vO()
		{
		object result = m_WrappedObject.bW().Ay();
		return (string)result;
		}
		public string vH()
		{
		object result = m_WrappedObject.mj().DH();
		return result as string;
		}
		public byte[] vN()
		{
		object result = m_WrappedObject.mj().S();
		return result as byte[];
		}
		public void Ve(byte[] aValue)
		{
		try
		{
			m_WrappedObject.mj().a(aValue != null ? (byte[]) ndF.T<System.Array>(aValue, 'ϔ', 'Ϯ') : null);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void r(byte[] aValue, int index, int length)
		{
		try
		{
			m_WrappedObject.mj().a(TextByteUtil.S(aValue, index, length));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Vy(string aValue)
		{
		try
		{
			m_WrappedObject.mj().a(TextByteUtil.HP(aValue));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string vZ()
		{
		object result = m_WrappedObject.mj().DR();
		return (string)result;
		}
		public string jT()
		{
		object result = m_WrappedObject.mj().Dw();
		return (string)result;
		}
		public void VZ(string aValue)
		{
		try
		{
			m_WrappedObject.mj().r(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string jq()
		{
		object result = m_WrappedObject.mj().Ac();
		return (string)result;
		}
		public string jx()
		{
		object result = m_WrappedObject.mj().DP();
		return (string)result;
		}
		public string jb()
		{
		object result = m_WrappedObject.mj().DI();
		return result as string;
		}
		public bool jv()
		{
		bool result = m_WrappedObject.mj().Do();
		return result;
		}
		public string jj()
		{
		object result = m_WrappedObject.mj().Dn();
		return (string)result;
		}
		public string jL()
		{
		object result = m_WrappedObject.mj().Dl();
		return result as string;
		}
		public string jM()
		{
		object result = m_WrappedObject.mj().Dz();
		return (string)result;
		}
		public void JQ(string aValue)
		{
		try
		{
			m_WrappedObject.mj().L(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int jP()
		{
		int result = m_WrappedObject.mj().AF();
		return result;
		}
		public string jr()
		{
		object result = m_WrappedObject.mj().AD();
		return result as string;
		}
		public string jc()
		{
		object result = m_WrappedObject.mj().AA();
		return (string)result;
		}
		public byte[] jE()
		{
		object result = m_WrappedObject.mj().J();
		return result as byte[];
		}
		public void JT(byte[] aValue)
		{
		try
		{
			m_WrappedObject.mj().O(aValue != null ? (byte[]) ndF.T<System.Array>(aValue, 'Ɂ', 'ɻ') : null);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void w(byte[] aValue, int index, int length)
		{
		try
		{
			m_WrappedObject.mj().O(TextByteUtil.S(aValue, index, length));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Jc(string aValue)
		{
		try
		{
			m_WrappedObject.mj().O(TextByteUtil.HP(aValue));
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string jk()
		{
		object result = m_WrappedObject.mj().P();
		return result as string;
		}
		public void JV(string aValue)
		{
		try
		{
			m_WrappedObject.mj().g(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int ju()
		{
		int result = m_WrappedObject.mj().Q();
		return result;
		}
		public string jG()
		{
		try
		{
			int result2 = this.ju();
			switch (result2)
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
					throw new CodedException("The Enum value '" + result2 + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void JJ(int aValue)
		{
		try
		{
			m_WrappedObject.mj().H(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Jw(string eValue)
		{
		try
		{
			if (eValue == null)
				throw new CodedException("The Enum string value can't be null.");
			switch (ResultColumn.F<string>(eValue, 87, 'j'))
			{
				case "USER":
					JJ(0);
					break;
				case "MACHINE":
					JJ(1);
					break;
				case "PFXFILE":
					JJ(2);
					break;
				case "PFXBLOB":
					JJ(3);
					break;
				case "JKSFILE":
					JJ(4);
					break;
				case "JKSBLOB":
					JJ(5);
					break;
				case "PEMKEY_FILE":
					JJ(6);
					break;
				case "PEMKEY_BLOB":
					JJ(7);
					break;
				case "PUBLIC_KEY_FILE":
					JJ(8);
					break;
				case "PUBLIC_KEY_BLOB":
					JJ(9);
					break;
				case "SSHPUBLIC_KEY_BLOB":
					JJ(10);
					break;
				case "P7BFILE":
					JJ(11);
					break;
				case "P7BBLOB":
					JJ(12);
					break;
				case "SSHPUBLIC_KEY_FILE":
					JJ(13);
					break;
				case "PPKFILE":
					JJ(14);
					break;
				case "PPKBLOB":
					JJ(15);
					break;
				case "XMLFILE":
					JJ(16);
					break;
				case "XMLBLOB":
					JJ(17);
					break;
				default:
					throw new CodedException("The Enum string value '" + eValue + "' is invalid.");
			}
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string jy()
		{
		object result = m_WrappedObject.mj().DG();
		return (string)result;
		}
		public void Jb(string aValue)
		{
		try
		{
			m_WrappedObject.mj().J(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string jI()
		{
		object result = m_WrappedObject.mj().Du();
		return (string)result;
		}
		public string ja()
		{
		object result = m_WrappedObject.mj().Au();
		return result as string;
		}
		public string jS()
		{
		object result = m_WrappedObject.mj().AX();
		return (string)result;
		}
		public string jf()
		{
		object result = m_WrappedObject.mj().Ae();
		return (string)result;
		}
		public string jd()
		{
		object result = m_WrappedObject.mj().AK();
		return (string)result;
		}
		public void Jd(string aValue)
		{
		try
		{
			m_WrappedObject.mj().Z(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int jw()
		{
		int result = m_WrappedObject.mj().Aw();
		return result;
		}
		public void JN(int aValue)
		{
		try
		{
			m_WrappedObject.mj().HK(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string jO()
		{
		object result = m_WrappedObject.mj().Ay();
		return (string)result;
		}
		public string jH()
		{
		object result = m_WrappedObject.Ks();
		return (string)result;
		}
		public int jN()
		{
		int result = ((RdS)m_WrappedObject).H();
		return result;
		}
		public void JP(int aValue)
		{
		try
		{
			m_WrappedObject.de(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public byte[] jZ()
		{
		object result = m_WrappedObject.EI();
		return result as byte[];
		}
		public long LT()
		{
		long result = m_WrappedObject.Ef();
		return result;
		}
		public void Js(long aValue)
		{
		try
		{
			m_WrappedObject.UE(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string Lq()
		{
		object result = m_WrappedObject.Eb();
		return result as string;
		}
		public string Lx()
		{
		object result = m_WrappedObject.lJ();
		return result as string;
		}
		public void SetTargetUrl(string aValue)
		{
		try
		{
			m_WrappedObject.bs(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string Lb()
		{
		object result = m_WrappedObject.Kl();
		return result as string;
		}
		public void JF(string aValue)
		{
		try
		{
			m_WrappedObject.bh(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public int Lv()
		{
		int result = m_WrappedObject.Kf();
		return result;
		}
		public void Jm(int aValue)
		{
		try
		{
			m_WrappedObject.bA(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string Lj()
		{
		object result = m_WrappedObject.la();
		return (string)result;
		}
		public void Jh(string aValue)
		{
		try
		{
			m_WrappedObject.bl(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string LL()
		{
		object result = m_WrappedObject.lZ();
		return (string)result;
		}
		public void Jo(string aValue)
		{
		try
		{
			m_WrappedObject.bV(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string LM()
		{
		object result = m_WrappedObject.Kv();
		return result as string;
		}
		public void Ja(string aValue)
		{
		try
		{
			m_WrappedObject.Ym(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void i(string aName, string aValue)
		{
		try
		{
			m_WrappedObject.v(aName, aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public string ConfigSetting(string value)
		{
		object result6;
		try
		{
			result6 = ((ComponentCore)m_WrappedObject).m(value);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		return result6 as string;
		}
		public void JX(string aValue)
		{
		try
		{
			m_WrappedObject.dM(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void LP()
		{
		try
		{
			m_WrappedObject.tP();
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void JK(string aValue)
		{
		try
		{
			m_WrappedObject.dF(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Jr(string aValue)
		{
		try
		{
			m_WrappedObject.dV(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Lr()
		{
		try
		{
			m_WrappedObject.bx();
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void JU(string aValue)
		{
		try
		{
			m_WrappedObject.dz(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Ji(string aValue)
		{
		try
		{
			m_WrappedObject.jA(aValue);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Lc()
		{
		try
		{
			m_WrappedObject.bp();
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void LE()
		{
		try
		{
			m_WrappedObject.g();
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Je(System.IO.Stream sinkStream)
		{
		try
		{
			m_WrappedObject.X((StreamWrapperBase) sinkStream);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
		public void Jy(System.IO.Stream sinkStream)
		{
		try
		{
			m_WrappedObject.f((StreamWrapperBase) sinkStream);
		}
		catch (CodedException ex)
		{
			throw new FpB(ex);
		}
		}
	    public virtual void Ik(int aIndex, string aText)
		{
		if (m_DelegatingData != null)
		    m_DelegatingData.Rc(aIndex, aText);
		}
	    public virtual void xb(string aText, int aCode, string aDescription)
		{
		if (m_DelegatingData != null)
		    m_DelegatingData.eU(aText, aCode, aDescription);
		}
	    public virtual void It(int aIndex, string aText)
		{
		if (m_DelegatingData != null)
		    m_DelegatingData.RI(aIndex, aText);
		}
	    public virtual void nn(int aCount)
		{
		if (m_DelegatingData != null)
		    m_DelegatingData.oc(aCount);
		}
	    public virtual void IU(int aIndex, string aText)
		{
		if (m_DelegatingData != null)
		    m_DelegatingData.RR(aIndex, aText);
		}
	    public virtual void IW(string aName, string aValue)
		{
		if (m_DelegatingData != null)
		    m_DelegatingData.RY(aName, aValue);
		}
	    public virtual void xs(int aCode, string aText1, string aText2)
		{
		if (m_DelegatingData != null)
		    m_DelegatingData.eW(aCode, aText1, aText2);
		}
	    public virtual void Ip(string aText, bool[] aFlags)
		{
		if (m_DelegatingData != null)
		    m_DelegatingData.Rk(aText, aFlags);
		}
	    public virtual void e(string aText1, string aText2, string aText3, string aText4, string aText5, bool aFlag)
		{
		if (m_DelegatingData != null)
		    m_DelegatingData.I(aText1, aText2, aText3, aText4, aText5, aFlag);
		}
	    public virtual void j(byte[] aData, string aText1, string aText2, string aText3, bool[] aFlags)
		{
		if (m_DelegatingData != null)
		    m_DelegatingData.F(aData, aText1, aText2, aText3, aFlags);
		}
	    public virtual void nU(string aText)
		{
		if (m_DelegatingData != null)
		    m_DelegatingData.oI(aText);
		}
	    public virtual void no(int aCode)
		{
		if (m_DelegatingData != null)
		    m_DelegatingData.oR(aCode);
		}
	    public virtual void xh(string aText, int aCode, string aDescription)
		{
		if (m_DelegatingData != null)
		    m_DelegatingData.ep(aText, aCode, aDescription);
		}
	    public virtual void ll(int aCount, long aTotal, int aLength, byte[] aData)
		{
		if (m_DelegatingData != null)
		    m_DelegatingData.le(aCount, aTotal, aLength, aData);
		}
	}

	#endregion
}
