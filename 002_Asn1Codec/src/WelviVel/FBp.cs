using kwo170n;
using System;

namespace WelviVel
{
    internal class FBp : RBn, Ewa, IDisposable
    {
        public const int jya = 0;

        public const int jyb = 1;

        public const int jyc = 2;

        public const int V = 3;

        public const int t = 4;

        public const int jyd = 5;

        public const int W = 6;

        public const int M = 0;

        public const int jye = 1;

        public const int jyf = 2;

        private RYC component;

        private dv.b listenerRef;

        public FBp()
            : this((FBL)null)
        {
        }

        public FBp(FBL b)
        {
            listenerRef = new dv.b();
            component = null;
            listenerRef.R = null;
            listenerRef.R = b;
            try
            {
                component = new RYC((RdS)this, (RdH)this);
                component.YJ("");
                component.Yf("");
                component.YX(0);
                component.pJ(0);
                component.T("");
                component.Yi("");
                component.de(60);
                component.UE(0L);
                component.bs("");
                component.Ym("");
            }
            catch (CodedException)
            {
            }
        }

        public void Dispose()
        {
            if (component != null)
            {
                component.Dispose();
                component = null;
            }
        }

        public void m(FBL b)
        {
            listenerRef.R = b;
        }

        public string K()
        {
            return (string)component.Kg();
        }

        public void r(string b)
        {
            try
            {
                component.YJ(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string m()
        {
            return component.Kx() as string;
        }

        public void a(string b)
        {
            try
            {
                component.Yf(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int f()
        {
            int result = component.KQ();
            return result;
        }

        public string C()
        {
            int num = 0;
            try
            {
                num = f();
                switch (num)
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", (object)num, "' is invalid.", 'Ȅ', 596));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void i(int b)
        {
            try
            {
                component.YX(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void X(string b)
        {
            try
            {
                if (b == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string text = ResultColumn.F<string>(b, 1014, 'ϋ');
                if (text is string)
                {
                    if (StringSwitchTables.ef == null)
                    {
                        var dictionary = new System.Collections.Generic.Dictionary<string, int>(7);
                        dictionary.Add("BASIC", 0);
                        dictionary.Add("DIGEST", 1);
                        dictionary.Add("PROPRIETARY", 2);
                        dictionary.Add("NONE", 3);
                        dictionary.Add("NTLM", 4);
                        dictionary.Add("NEGOTIATE", 5);
                        dictionary.Add("OAUTH", 6);
                        StringSwitchTables.ef = dictionary;
                    }

                    int value;
                    if (StringSwitchTables.ef.TryGetValue(text as string, out value))
                    {
                        switch (value)
                        {
                            case 0:
                                this.i(0);
                                return;
                            case 1:
                                this.i(1);
                                return;
                            case 2:
                                this.i(2);
                                return;
                            case 3:
                                this.i(3);
                                return;
                            case 4:
                                this.i(4);
                                return;
                            case 5:
                                this.i(5);
                                return;
                            case 6:
                                this.i(6);
                                return;
                        }
                    }
                }

                throw new CodedException(RvB.J<string, string, string>("The Enum string value '", b, "' is invalid.", '͝', 875));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public bool S()
        {
            return component.mI();
        }

        public void y(bool b)
        {
            try
            {
                component.Ft(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string v()
        {
            return (string)component.Kt();
        }

        public void N(string b)
        {
            try
            {
                component.bz(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void u(int b)
        {
            RHn.j<System.Collections.ArrayList>(component.El(), b, 369, 'Ÿ');
        }

        public void O()
        {
            RXH.a<System.Collections.ArrayList>(component.El(), 362, 278);
        }

        public void L()
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(component.El(), (RHS)new RHS(), 703, 732);
        }

        public void T(string b, string c)
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(component.El(), (RHS)new RHS(b, c), 890, 793);
        }

        public int i()
        {
            return aR.O<System.Collections.ArrayList>(component.El(), 'ǘ', 'ƽ');
        }

        public string J(int b)
        {
            return (string)((RHS)MM.E<System.Collections.ArrayList>(component.El(), b, 40, 38)).sz();
        }

        public string B(int b)
        {
            return ((RHS)MM.E<System.Collections.ArrayList>(component.El(), b, 796, 786)).sV() as string;
        }

        public string K(int b)
        {
            return (string)((RHS)MM.E<System.Collections.ArrayList>(component.El(), b, 738, 748)).sM();
        }

        public void f(int b, string c)
        {
            try
            {
                ((RHS)MM.E<System.Collections.ArrayList>(component.El(), b, 705, 719)).H(c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string E(int b)
        {
            return (string)((RHS)MM.E<System.Collections.ArrayList>(component.El(), b, 569, 567)).hA();
        }

        public bool D(int b)
        {
            return ((RHS)MM.E<System.Collections.ArrayList>(component.El(), b, 789, 795)).hl();
        }

        public string C(int b)
        {
            return ((RHS)MM.E<System.Collections.ArrayList>(component.El(), b, 364, 354)).sF() as string;
        }

        public void Q(int b, string c)
        {
            try
            {
                ((RHS)MM.E<System.Collections.ArrayList>(component.El(), b, 459, 453)).O(c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void H(int b)
        {
            RHn.j<System.Collections.ArrayList>(component.S(), b, 54, '?');
        }

        public void g()
        {
            RXH.a<System.Collections.ArrayList>(component.S(), 402, 494);
        }

        public void B()
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(component.S(), (RLF)new RLF(), 673, 706);
        }

        public void w(string b, string c)
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(component.S(), (RLF)new RLF(b, c), 614, 517);
        }

        public void v(string b, System.IO.Stream c)
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(component.S(), (RLF)new RLF(b, (StreamWrapperBase)c), 614, 517);
        }

        public void O(string b, byte[] c)
        {
            component.S().Add(new RLF(b, (c != null) ? (byte[])ndF.T<System.Array>(c, 'ŵ', 'ŏ') : null));
        }

        public int u()
        {
            return aR.O<System.Collections.ArrayList>(component.S(), 'ȹ', 'ɜ');
        }

        public string L(int b)
        {
            return (string)((RLF)MM.E<System.Collections.ArrayList>(component.S(), b, 658, 668)).P();
        }

        public void m(int b, string c)
        {
            try
            {
                ((RLF)MM.E<System.Collections.ArrayList>(component.S(), b, 821, 827)).jU(c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string Z(int b)
        {
            return ((RLF)MM.E<System.Collections.ArrayList>(component.S(), b, 782, 768)).T() as string;
        }

        public void B(int b, string c)
        {
            try
            {
                ((RLF)MM.E<System.Collections.ArrayList>(component.S(), b, 271, 257)).a(c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void X(int b, byte[] c)
        {
            try
            {
                ((RLF)MM.E<System.Collections.ArrayList>(component.S(), b, 505, 503)).i((c != null) ? (byte[])ndF.T<System.Array>(c, 'ϯ', 'ϕ') : null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void D(int b, byte[] c, int e, int l)
        {
            try
            {
                ((RLF)MM.E<System.Collections.ArrayList>(component.S(), b, 958, 944)).i(TextByteUtil.S(c, e, l));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void K(int b, string c)
        {
            try
            {
                ((RLF)MM.E<System.Collections.ArrayList>(component.S(), b, 647, 649)).i(TextByteUtil.HP(c));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public System.IO.Stream Wm(int b)
        {
            return ((RLF)MM.E<System.Collections.ArrayList>(component.S(), b, 649, 647)).B() as System.IO.Stream;
        }

        public void P(int b, System.IO.Stream c)
        {
            try
            {
                ((RLF)MM.E<System.Collections.ArrayList>(component.S(), b, 105, 103)).L((StreamWrapperBase)c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string Wr(int b)
        {
            return (string)((RLF)MM.E<System.Collections.ArrayList>(component.S(), b, 962, 972)).K();
        }

        public void eT(int b, string c)
        {
            try
            {
                ((RLF)MM.E<System.Collections.ArrayList>(component.S(), b, 577, 591)).jW(c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void D()
        {
            try
            {
                component.Fe(null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void J()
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

        public bool w()
        {
            return component.mN().S();
        }

        public void Wa(bool b)
        {
            try
            {
                component.mN().w(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int Z()
        {
            int result = component.mN().m();
            return result;
        }

        public string xK()
        {
            int num = 0;
            try
            {
                num = Z();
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", (object)num, "' is invalid.", 'ʀ', 720));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB((CodedException)ex);
            }
        }

        public void Wi(int b)
        {
            try
            {
                component.mN().v(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void WX(string b)
        {
            try
            {
                if (b == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string text = ResultColumn.F<string>(b, 258, 'Ŀ');
                if (text is string)
                {
                    if (FRC.F<string, string>(text as string, "NONE", 92, 101))
                    {
                        Wi(0);
                        return;
                    }

                    if (FRC.F<string, string>(text as string, "TUNNEL", 55, 14))
                    {
                        Wi(1);
                        return;
                    }

                    if (FRC.F<string, string>(text as string, "SOCKS4", 469, 492))
                    {
                        Wi(2);
                        return;
                    }

                    if (FRC.F<string, string>(text, "SOCKS5", 329, 368))
                    {
                        Wi(3);
                        return;
                    }
                }

                throw new CodedException("The Enum string value '" + b + "' is invalid.");
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string xm()
        {
            return component.mN().D() as string;
        }

        public void Wy(string b)
        {
            try
            {
                component.mN().u(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string xf()
        {
            return component.mN().B() as string;
        }

        public void WN(string b)
        {
            try
            {
                component.mN().X(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int xC()
        {
            int result = component.mN().y();
            return result;
        }

        public void Wu(int b)
        {
            try
            {
                component.mN().S(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string xS()
        {
            return component.mN().C() as string;
        }

        public void WJ(string b)
        {
            try
            {
                component.mN().g(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int xv()
        {
            int result = component.KZ();
            return result;
        }

        public string xO()
        {
            int num = 0;
            try
            {
                num = xv();
                switch (num)
                {
                    case 0:
                        return "NEVER";
                    case 1:
                        return "ALWAYS";
                    case 2:
                        return "SAME_SCHEME";
                    default:
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", (object)num, "' is invalid.", 'ͦ', 822));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB((CodedException)ex);
            }
        }

        public void WB(int b)
        {
            try
            {
                component.pJ(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void WK(string b)
        {
            try
            {
                if (b == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string text = ResultColumn.F<string>(b, 441, 'Ƅ');
                if (text is string)
                {
                    if (FRC.F<string, string>(text, "NEVER", 952, 897))
                    {
                        WB(0);
                        return;
                    }

                    if (FRC.F<string, string>(text, "ALWAYS", 148, 173))
                    {
                        WB(1);
                        return;
                    }

                    if (FRC.F<string, string>(text as string, "SAME_SCHEME", 272, 297))
                    {
                        WB(2);
                        return;
                    }
                }

                throw new CodedException("The Enum string value '" + b + "' is invalid.");
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void WE(int b)
        {
            RHn.j<System.Collections.ArrayList>(component.f(), b, 270, 'ć');
        }

        public void xL()
        {
            RXH.a<System.Collections.ArrayList>(component.f(), 278, 362);
        }

        public void xi()
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(component.f(), (RLd)new RLd(), 868, 775);
        }

        public void ef(string b, string c)
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(component.f(), (RLd)new RLd(b, c), 641, 738);
        }

        public int xg()
        {
            return aR.O<System.Collections.ArrayList>(component.f(), '\u000E', 'k');
        }

        public string WD(int b)
        {
            return ((RLd)MM.E<System.Collections.ArrayList>(component.f(), b, 137, 135)).P() as string;
        }

        public void eQ(int b, string c)
        {
            try
            {
                ((RLd)MM.E<System.Collections.ArrayList>(component.f(), b, 770, 780)).jU(c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string WC(int b)
        {
            return (string)((RLk)(RLd)MM.E<System.Collections.ArrayList>(component.f(), b, 549, 555)).K();
        }

        public void ew(int b, string c)
        {
            try
            {
                ((RLd)MM.E<System.Collections.ArrayList>(component.f(), b, 53, 59)).jW(c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string WH(int b)
        {
            return (string)((RLd)MM.E<System.Collections.ArrayList>(component.f(), b, 180, 186)).K();
        }

        public void ev(int b, string c)
        {
            try
            {
                ((RLd)MM.E<System.Collections.ArrayList>(component.f(), b, 366, 352)).Q(c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string xB()
        {
            return (string)component.Kc();
        }

        public void WL(string b)
        {
            try
            {
                component.pE(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public bool xu()
        {
            return component.lm();
        }

        public string xD()
        {
            return ((RdH)component).a() as string;
        }

        public void WZ(string b)
        {
            try
            {
                component.T(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string xJ()
        {
            return (string)component.bo();
        }

        public void rm(string b)
        {
            try
            {
                component.dn(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string xw()
        {
            return component.KY() as string;
        }

        public void rW(string b)
        {
            try
            {
                component.pm(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int xZ()
        {
            return aR.O<System.Collections.ArrayList>(component.EE(), '¼', 'Ù');
        }

        public string rr(int b)
        {
            return ((RLj)MM.E<System.Collections.ArrayList>(component.EE(), b, 579, 589)).T() as string;
        }

        public void eO(int b, string c)
        {
            try
            {
                ((RLj)MM.E<System.Collections.ArrayList>(component.EE(), b, 603, 597)).T(c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string ra(int b)
        {
            return ((RLj)MM.E<System.Collections.ArrayList>(component.EE(), b, 460, 450)).v() as string;
        }

        public void em(int b, string c)
        {
            try
            {
                ((RLj)MM.E<System.Collections.ArrayList>(component.EE(), b, 288, 302)).f(c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string qK()
        {
            return component.Ku() as string;
        }

        public void ro(string b)
        {
            try
            {
                component.Yi(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void qm()
        {
            try
            {
                component.bJ(null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void qf()
        {
            try
            {
                component.bJ(new RjL());
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void eB(string b, int c)
        {
            try
            {
                component.bJ(new RjL(b, c));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void u(string b, int c, string e, string l)
        {
            try
            {
                component.bJ(new RjL(b, c, e, l));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int qC()
        {
            int result = component.KK().S();
            return result;
        }

        public string qS()
        {
            int num = 0;
            try
            {
                num = qC();
                switch (num)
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", (object)num, "' is invalid.", 'ǧ', 439));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB((CodedException)ex);
            }
        }

        public void ri(int b)
        {
            try
            {
                component.KK().B(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void rt(string b)
        {
            try
            {
                if (b == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string text = ResultColumn.F<string>(b, 84, 'i');
                if (text != null)
                {
                    if (StringSwitchTables.eA == null)
                    {
                        var dictionary = new System.Collections.Generic.Dictionary<string, int>(6);
                        dictionary.Add("BASIC", 0);
                        dictionary.Add("DIGEST", 1);
                        dictionary.Add("PROPRIETARY", 2);
                        dictionary.Add("NONE", 3);
                        dictionary.Add("NTLM", 4);
                        dictionary.Add("NEGOTIATE", 5);
                        StringSwitchTables.eA = dictionary;
                    }

                    int value;
                    if (StringSwitchTables.eA.TryGetValue(text, out value))
                    {
                        switch (value)
                        {
                            case 0:
                                ri(0);
                                return;
                            case 1:
                                ri(1);
                                return;
                            case 2:
                                ri(2);
                                return;
                            case 3:
                                ri(3);
                                return;
                            case 4:
                                ri(4);
                                return;
                            case 5:
                                ri(5);
                                return;
                        }
                    }
                }

                throw new CodedException(RvB.J<string, string, string>("The Enum string value '", b, "' is invalid.", '£', 149));
            }
            catch (CodedException ex)
            {
                throw new FpB((CodedException)ex);
            }
        }

        public bool qv()
        {
            return component.KK().u();
        }

        public void rX(bool b)
        {
            try
            {
                component.KK().K(b);
            }
            catch (CodedException ex)
            {
                throw new FpB((CodedException)ex);
            }
        }

        public string qO()
        {
            return component.KK().m() as string;
        }

        public void ry(string b)
        {
            try
            {
                component.KK().u(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int qL()
        {
            int result = component.KK().P();
            return result;
        }

        public void rV(int b)
        {
            try
            {
                component.KK().v(b);
            }
            catch (CodedException ex)
            {
                throw new FpB((CodedException)ex);
            }
        }

        public string qi()
        {
            return component.KK().v() as string;
        }

        public void rN(string b)
        {
            try
            {
                component.KK().J(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int qg()
        {
            int result = component.KK().K();
            return result;
        }

        public string qB()
        {
            int num = 0;
            try
            {
                num = qg();
                switch (num)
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", (object)num, "' is invalid.", 'X', 8));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void ru(int b)
        {
            try
            {
                component.KK().N(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void rJ(string b)
        {
            try
            {
                if (b == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string text = ResultColumn.F<string>(b, 618, 'ɗ');
                if (text is string)
                {
                    if (FRC.F<string, string>(text, "AUTOMATIC", 591, 630))
                    {
                        ru(0);
                        return;
                    }

                    if (FRC.F<string, string>(text, "ALWAYS", 234, 211))
                    {
                        ru(1);
                        return;
                    }

                    if (FRC.F<string, string>(text, "NEVER", 725, 748))
                    {
                        ru(2);
                        return;
                    }

                    if (FRC.F<string, string>(text as string, "TUNNEL", 178, 139))
                    {
                        ru(3);
                        return;
                    }
                }

                throw new CodedException("The Enum string value '" + b + "' is invalid.");
            }
            catch (CodedException ex)
            {
                throw new FpB((CodedException)ex);
            }
        }

        public string qu()
        {
            return component.KK().T() as string;
        }

        public void rq(string b)
        {
            try
            {
                component.KK().C(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string qD()
        {
            return component.KJ() as string;
        }

        public void rp(string b)
        {
            try
            {
                component.pr(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void qJ()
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

        public void qw()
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

        public void rB(bool b)
        {
            try
            {
                component.YN(new RSS(b));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void rK(string b)
        {
            try
            {
                component.YN(new RSS(b));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void eX(string b, bool c)
        {
            try
            {
                component.YN(new RSS(b, c));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void rE(byte[] b)
        {
            try
            {
                component.YN(new RSS((b != null) ? (byte[])ndF.T<System.Array>(b, 'ϣ', 'ϙ') : null));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void eK(byte[] b, bool c)
        {
            try
            {
                component.YN(new RSS((b != null) ? (byte[])ndF.T<System.Array>(b, 'ƹ', 'ƃ') : null, c));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void X(int b, string c, string e, string l)
        {
            try
            {
                component.YN(new RSS(b, c, e, l));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void P(int b, string c, string e, string l, bool n)
        {
            try
            {
                component.YN(new RSS(b, c, e, l, n));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void K(int b, string c, string e, byte[] l)
        {
            try
            {
                component.YN(new RSS(b, c, e, (l != null) ? (byte[])ndF.T<System.Array>(l, 'ì', 'Ö') : null));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void u(int b, string c, string e, byte[] l, bool n)
        {
            try
            {
                component.YN(new RSS(b, c, e, (l != null) ? (byte[])ndF.T<System.Array>(l, '®', '\u0094') : null, n));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void w(int b, byte[] c, string e, string l)
        {
            try
            {
                component.YN(new RSS(b, (c != null) ? (byte[])ndF.T<System.Array>(c, 'ʤ', 'ʞ') : null, e, l));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void L(int b, byte[] c, string e, string l, bool n)
        {
            try
            {
                component.YN(new RSS(b, (c != null) ? (byte[])ndF.T<System.Array>(c, 'ϱ', 'ϋ') : null, e, l, n));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void y(int b, byte[] c, string e, byte[] l)
        {
            try
            {
                component.YN(new RSS(b, (c != null) ? (byte[])ndF.T<System.Array>(c, 'ˠ', '˚') : null, e, (l != null) ? (byte[])ndF.T<System.Array>(l, 'Ǟ', 'Ǥ') : null));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void i(int b, byte[] c, string e, byte[] l, bool n)
        {
            try
            {
                component.YN(new RSS(b, (c != null) ? (byte[])ndF.T<System.Array>(c, 'ȱ', 'ȋ') : null, e, (l != null) ? (byte[])ndF.T<System.Array>(l, 'ȼ', 'Ȇ') : null, n));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string qZ()
        {
            return component.mT().DH() as string;
        }

        public byte[] hK()
        {
            return (byte[])component.mT().S();
        }

        public void rD(byte[] b)
        {
            try
            {
                component.mT().a((b != null) ? (byte[])ndF.T<System.Array>(b, 'σ', 'Ϲ') : null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void O(byte[] b, int c, int e)
        {
            try
            {
                component.mT().a(TextByteUtil.S(b, c, e));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void rs(string b)
        {
            try
            {
                component.mT().a(TextByteUtil.HP(b));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string hm()
        {
            return component.mT().DR() as string;
        }

        public string hf()
        {
            return component.mT().Dw() as string;
        }

        public void rC(string b)
        {
            try
            {
                component.mT().r(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string hC()
        {
            return component.mT().Ac() as string;
        }

        public string hS()
        {
            return component.mT().DP() as string;
        }

        public string hv()
        {
            return (string)component.mT().DI();
        }

        public bool hO()
        {
            return component.mT().Do();
        }

        public string hL()
        {
            return (string)component.mT().Dn();
        }

        public string hi()
        {
            return (string)component.mT().Dl();
        }

        public string hg()
        {
            return component.mT().Dz() as string;
        }

        public void rH(string b)
        {
            try
            {
                component.mT().L(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int hB()
        {
            return component.mT().AF();
        }

        public string hu()
        {
            return component.mT().AD() as string;
        }

        public string hD()
        {
            return component.mT().AA() as string;
        }

        public byte[] hJ()
        {
            return component.mT().J() as byte[];
        }

        public void rG(byte[] b)
        {
            try
            {
                component.mT().O((b != null) ? (byte[])ndF.T<System.Array>(b, 'ˋ', '˱') : null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void C(byte[] b, int c, int e)
        {
            try
            {
                component.mT().O(TextByteUtil.S(b, c, e));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void rL(string b)
        {
            try
            {
                component.mT().O(TextByteUtil.HP(b));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string hw()
        {
            return component.mT().P() as string;
        }

        public void rF(string b)
        {
            try
            {
                component.mT().g(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public int hZ()
        {
            return component.mT().Q();
        }

        public string mK()
        {
            int num = 0;
            try
            {
                num = hZ();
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", (object)num, "' is invalid.", 'ó', 163));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB((CodedException)ex);
            }
        }

        public void rZ(int b)
        {
            try
            {
                component.mT().H(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void am(string b)
        {
            try
            {
                if (b == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string text = ResultColumn.F<string>(b, 879, '͒');
                if (text != null)
                {
                    if (StringSwitchTables.eQ == null)
                    {
                        var dictionary = new System.Collections.Generic.Dictionary<string, int>(18);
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
                        StringSwitchTables.eQ = dictionary;
                    }

                    int value;
                    if (StringSwitchTables.eQ.TryGetValue(text as string, out value))
                    {
                        switch (value)
                        {
                            case 0:
                                rZ(0);
                                return;
                            case 1:
                                rZ(1);
                                return;
                            case 2:
                                rZ(2);
                                return;
                            case 3:
                                rZ(3);
                                return;
                            case 4:
                                rZ(4);
                                return;
                            case 5:
                                rZ(5);
                                return;
                            case 6:
                                rZ(6);
                                return;
                            case 7:
                                rZ(7);
                                return;
                            case 8:
                                rZ(8);
                                return;
                            case 9:
                                rZ(9);
                                return;
                            case 10:
                                rZ(10);
                                return;
                            case 11:
                                rZ(11);
                                return;
                            case 12:
                                rZ(12);
                                return;
                            case 13:
                                rZ(13);
                                return;
                            case 14:
                                rZ(14);
                                return;
                            case 15:
                                rZ(15);
                                return;
                            case 16:
                                rZ(16);
                                return;
                            case 17:
                                rZ(17);
                                return;
                        }
                    }
                }

                throw new CodedException(RvB.J<string, string, string>("The Enum string value '", b, "' is invalid.", 'ǋ', 509));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string mx()
        {
            return component.mT().DG() as string;
        }

        public void aW(string b)
        {
            try
            {
                component.mT().J(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string mq()
        {
            return component.mT().Du() as string;
        }

        public string mh()
        {
            return component.mT().Au() as string;
        }

        public string mm()
        {
            return (string)component.mT().AX();
        }

        public string mf()
        {
            return component.mT().Ae() as string;
        }

        public string mC()
        {
            return (string)component.mT().AK();
        }

        public void ar(string b)
        {
            try
            {
                component.mT().Z(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public int mS()
        {
            return component.mT().Aw();
        }

        public void aa(int b)
        {
            try
            {
                component.mT().HK(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string mR()
        {
            return (string)component.mT().Ay();
        }

        public void mv()
        {
            try
            {
                component.dW(null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void mO()
        {
            try
            {
                component.dW(new RSS());
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void ao(bool b)
        {
            try
            {
                component.dW(new RSS(b));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void ai(string b)
        {
            try
            {
                component.dW(new RSS(b));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void eP(string b, bool c)
        {
            try
            {
                component.dW(new RSS(b, c));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void at(byte[] b)
        {
            try
            {
                component.dW(new RSS((b != null) ? (byte[])ndF.T<System.Array>(b, 'μ', 'Ά') : null));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void sA(byte[] b, bool c)
        {
            try
            {
                component.dW(new RSS((b != null) ? (byte[])ndF.T<System.Array>(b, 'ɾ', 'Ʉ') : null, c));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void H(int b, string c, string e, string l)
        {
            try
            {
                component.dW(new RSS(b, c, e, l));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void r(int b, string c, string e, string l, bool n)
        {
            try
            {
                component.dW(new RSS(b, c, e, l, n));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void J(int b, string c, string e, byte[] l)
        {
            try
            {
                component.dW(new RSS(b, c, e, (l != null) ? (byte[])ndF.T<System.Array>(l, 'ζ', 'Ό') : null));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void Q(int b, string c, string e, byte[] l, bool n)
        {
            try
            {
                component.dW(new RSS(b, c, e, (l != null) ? (byte[])ndF.T<System.Array>(l, 'ƶ', 'ƌ') : null, n));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void P(int b, byte[] c, string e, string l)
        {
            try
            {
                component.dW(new RSS(b, (c != null) ? (byte[])ndF.T<System.Array>(c, 'ī', 'đ') : null, e, l));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void y(int b, byte[] c, string e, string l, bool n)
        {
            try
            {
                component.dW(new RSS(b, (c != null) ? (byte[])ndF.T<System.Array>(c, '\\', 'f') : null, e, l, n));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Q(int b, byte[] c, string e, byte[] l)
        {
            try
            {
                component.dW(new RSS(b, (c != null) ? (byte[])ndF.T<System.Array>(c, 'Ș', 'Ȣ') : null, e, (l != null) ? (byte[])ndF.T<System.Array>(l, 'Ɖ', 'Ƴ') : null));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void f(int b, byte[] c, string e, byte[] l, bool n)
        {
            try
            {
                component.dW(new RSS(b, (c != null) ? (byte[])ndF.T<System.Array>(c, '%', '\u001F') : null, e, (l != null) ? (byte[])ndF.T<System.Array>(l, 'j', 'P') : null, n));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string mL()
        {
            return component.bW().DH() as string;
        }

        public byte[] mn()
        {
            return component.bW().S() as byte[];
        }

        public void aX(byte[] b)
        {
            try
            {
                component.bW().a((b != null) ? (byte[])ndF.T<System.Array>(b, 'ń', 'ž') : null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void L(byte[] b, int c, int e)
        {
            try
            {
                component.bW().a(TextByteUtil.S(b, c, e));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void ay(string b)
        {
            try
            {
                component.bW().a(TextByteUtil.HP(b));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string mp()
        {
            return component.bW().DR() as string;
        }

        public string mi()
        {
            return component.bW().Dw() as string;
        }

        public void aV(string b)
        {
            try
            {
                component.bW().r(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string mg()
        {
            return component.bW().Ac() as string;
        }

        public string mB()
        {
            return component.bW().DP() as string;
        }

        public string mu()
        {
            return component.bW().DI() as string;
        }

        public bool mD()
        {
            return component.bW().Do();
        }

        public string mA()
        {
            return (string)component.bW().Dn();
        }

        public string mJ()
        {
            return (string)component.bW().Dl();
        }

        public string me()
        {
            return (string)component.bW().Dz();
        }

        public void aN(string b)
        {
            try
            {
                component.bW().L(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int mY()
        {
            return component.bW().AF();
        }

        public string mw()
        {
            return component.bW().AD() as string;
        }

        public string mt()
        {
            return component.bW().AA() as string;
        }

        public byte[] mZ()
        {
            return component.bW().J() as byte[];
        }

        public void au(byte[] b)
        {
            try
            {
                component.bW().O((b != null) ? (byte[])ndF.T<System.Array>(b, 'Ġ', 'Ě') : null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void B(byte[] b, int c, int e)
        {
            try
            {
                component.bW().O(TextByteUtil.S(b, c, e));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void aJ(string b)
        {
            try
            {
                component.bW().O(TextByteUtil.HP(b));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string fK()
        {
            return (string)component.bW().P();
        }

        public void aq(string b)
        {
            try
            {
                component.bW().g(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int fx()
        {
            int result = component.bW().Q();
            return result;
        }

        public string fq()
        {
            int num = 0;
            try
            {
                num = fx();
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", (object)num, "' is invalid.", 'ˬ', 700));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void ap(int b)
        {
            try
            {
                component.bW().H(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void aB(string b)
        {
            try
            {
                if (b == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string text = ResultColumn.F<string>(b, 104, 'U');
                if (text != null)
                {
                    if (StringSwitchTables.eP == null)
                    {
                        var dictionary = new System.Collections.Generic.Dictionary<string, int>(18);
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
                        StringSwitchTables.eP = dictionary;
                    }

                    int value;
                    if (StringSwitchTables.eP.TryGetValue(text as string, out value))
                    {
                        switch (value)
                        {
                            case 0:
                                this.ap(0);
                                return;
                            case 1:
                                this.ap(1);
                                return;
                            case 2:
                                this.ap(2);
                                return;
                            case 3:
                                this.ap(3);
                                return;
                            case 4:
                                this.ap(4);
                                return;
                            case 5:
                                this.ap(5);
                                return;
                            case 6:
                                this.ap(6);
                                return;
                            case 7:
                                this.ap(7);
                                return;
                            case 8:
                                this.ap(8);
                                return;
                            case 9:
                                this.ap(9);
                                return;
                            case 10:
                                this.ap(10);
                                return;
                            case 11:
                                this.ap(11);
                                return;
                            case 12:
                                this.ap(12);
                                return;
                            case 13:
                                this.ap(13);
                                return;
                            case 14:
                                this.ap(14);
                                return;
                            case 15:
                                this.ap(15);
                                return;
                            case 16:
                                this.ap(16);
                                return;
                            case 17:
                                this.ap(17);
                                return;
                        }
                    }
                }

                throw new CodedException(RvB.J<string, string, string>("The Enum string value '", b, "' is invalid.", '˧', 721));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string fh()
        {
            return component.bW().DG() as string;
        }

        public void aK(string b)
        {
            try
            {
                component.bW().J(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string fm()
        {
            return component.bW().Du() as string;
        }

        public string ff()
        {
            return component.bW().Au() as string;
        }

        public string fC()
        {
            return (string)component.bW().AX();
        }

        public string fS()
        {
            return (string)component.bW().Ae();
        }

        public string fR()
        {
            return component.bW().AK() as string;
        }

        public void aE(string b)
        {
            try
            {
                component.bW().Z(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public int fv()
        {
            return component.bW().Aw();
        }

        public void aD(int b)
        {
            try
            {
                component.bW().HK(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string fO()
        {
            return component.bW().Ay() as string;
        }

        public string fL()
        {
            return (string)component.mj().DH();
        }

        public byte[] fn()
        {
            return component.mj().S() as byte[];
        }

        public void @as(byte[] b)
        {
            try
            {
                component.mj().a((b != null) ? (byte[])ndF.T<System.Array>(b, 'ʫ', 'ʑ') : null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void P(byte[] b, int c, int e)
        {
            try
            {
                component.mj().a(TextByteUtil.S(b, c, e));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void aC(string b)
        {
            try
            {
                component.mj().a(TextByteUtil.HP(b));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string fp()
        {
            return component.mj().DR() as string;
        }

        public string fi()
        {
            return (string)component.mj().Dw();
        }

        public void aH(string b)
        {
            try
            {
                component.mj().r(b);
            }
            catch (CodedException ex)
            {
                throw new FpB((CodedException)ex);
            }
        }

        public string fg()
        {
            return (string)component.mj().Ac();
        }

        public string fB()
        {
            return component.mj().DP() as string;
        }

        public string fu()
        {
            return component.mj().DI() as string;
        }

        public bool fD()
        {
            return component.mj().Do();
        }

        public string fA()
        {
            return component.mj().Dn() as string;
        }

        public string fJ()
        {
            return component.mj().Dl() as string;
        }

        public string fe()
        {
            return component.mj().Dz() as string;
        }

        public void aG(string b)
        {
            try
            {
                component.mj().L(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int fY()
        {
            return component.mj().AF();
        }

        public string fw()
        {
            return component.mj().AD() as string;
        }

        public string ft()
        {
            return component.mj().AA() as string;
        }

        public byte[] fZ()
        {
            return component.mj().J() as byte[];
        }

        public void aL(byte[] b)
        {
            try
            {
                component.mj().O((b != null) ? (byte[])ndF.T<System.Array>(b, 'x', 'B') : null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void S(byte[] b, int c, int e)
        {
            try
            {
                component.mj().O(TextByteUtil.S(b, c, e));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void aF(string b)
        {
            try
            {
                component.mj().O(TextByteUtil.HP(b));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string CK()
        {
            return component.mj().P() as string;
        }

        public void aZ(string b)
        {
            try
            {
                component.mj().g(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public int Cx()
        {
            int result = component.mj().Q();
            return result;
        }

        public string Cq()
        {
            int num = 0;
            try
            {
                num = Cx();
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", (object)num, "' is invalid.", '\u001B', 75));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void om(int b)
        {
            try
            {
                component.mj().H(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void or(string b)
        {
            try
            {
                if (b == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string text = ResultColumn.F<string>(b, 619, 'ɖ');
                if (text is string)
                {
                    if (StringSwitchTables.el == null)
                    {
                        var dictionary = new System.Collections.Generic.Dictionary<string, int>(18);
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
                        StringSwitchTables.el = dictionary;
                    }

                    int value;
                    if (StringSwitchTables.el.TryGetValue(text as string, out value))
                    {
                        switch (value)
                        {
                            case 0:
                                om(0);
                                return;
                            case 1:
                                om(1);
                                return;
                            case 2:
                                om(2);
                                return;
                            case 3:
                                om(3);
                                return;
                            case 4:
                                om(4);
                                return;
                            case 5:
                                om(5);
                                return;
                            case 6:
                                om(6);
                                return;
                            case 7:
                                om(7);
                                return;
                            case 8:
                                om(8);
                                return;
                            case 9:
                                om(9);
                                return;
                            case 10:
                                om(10);
                                return;
                            case 11:
                                om(11);
                                return;
                            case 12:
                                om(12);
                                return;
                            case 13:
                                om(13);
                                return;
                            case 14:
                                om(14);
                                return;
                            case 15:
                                om(15);
                                return;
                            case 16:
                                om(16);
                                return;
                            case 17:
                                om(17);
                                return;
                        }
                    }
                }

                throw new CodedException(RvB.J<string, string, string>("The Enum string value '", b, "' is invalid.", '§', 145));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string Ch()
        {
            return component.mj().DG() as string;
        }

        public void oa(string b)
        {
            try
            {
                component.mj().J(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string Cm()
        {
            return component.mj().Du() as string;
        }

        public string Cf()
        {
            return component.mj().Au() as string;
        }

        public string CC()
        {
            return (string)component.mj().AX();
        }

        public string CS()
        {
            return component.mj().Ae() as string;
        }

        public string CR()
        {
            return component.mj().AK() as string;
        }

        public void oi(string b)
        {
            try
            {
                component.mj().Z(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public int Cv()
        {
            return component.mj().Aw();
        }

        public void oX(int b)
        {
            try
            {
                component.mj().HK(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string CO()
        {
            return (string)component.mj().Ay();
        }

        public string CL()
        {
            return component.Ks() as string;
        }

        public int Cn()
        {
            return ((RdS)component).H();
        }

        public void oy(int b)
        {
            try
            {
                component.de(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public byte[] Cp()
        {
            return (byte[])component.EI();
        }

        public long Ci()
        {
            return component.Ef();
        }

        public void oN(long b)
        {
            try
            {
                component.UE(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string Cg()
        {
            return (string)component.Eb();
        }

        public string CB()
        {
            return (string)component.lJ();
        }

        public void ou(string b)
        {
            try
            {
                component.bs(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string Cu()
        {
            return (string)component.Kv();
        }

        public void oJ(string b)
        {
            try
            {
                component.Ym(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void se(string b, string c)
        {
            try
            {
                component.v(b, c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public void ss(string b, string c)
        {
            try
            {
                component.L(b, c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void sU(string b, string c)
        {
            try
            {
                component.S(b, c);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex as CodedException);
            }
        }

        public string oB(string b)
        {
            try
            {
                return (string)((ComponentCore)component).m(b);
            }
            catch (CodedException ex)
            {
                throw new FpB((CodedException)ex);
            }
        }

        public void CD()
        {
            try
            {
                component.tP();
            }
            catch (CodedException ex)
            {
                throw new FpB((CodedException)ex);
            }
        }

        public void CA()
        {
            try
            {
                component.K();
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void CJ()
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

        public void Ce()
        {
            try
            {
                component.m();
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void oK(string b)
        {
            try
            {
                component.S(b);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public virtual void Wb(int b, string c)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.bl(b, c);
            }
        }

        public virtual void Rq(string b, int c, string e)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.tU(b, c, e);
            }
        }

        public virtual void Ws(int b, string c)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.bx(b, c);
            }
        }

        public virtual void FW(int b)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.lxp(b);
            }
        }

        public virtual void WF(int b, string c)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.be(b, c);
            }
        }

        public virtual void Wh(string b, string c)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.bc(b, c);
            }
        }

        public virtual void Rd(int b, string c, string e)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.tW(b, c, e);
            }
        }

        public virtual void WM(string b, bool[] c)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.bI(b, c);
            }
        }

        public virtual void h(string b, string c, string e, string l, string n, bool o)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.lq(b, c, e, l, n, o);
            }
        }

        public virtual void j(byte[] b, string c, string e, string l, bool[] n)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.xh(b, c, e, l, n);
            }
        }

        public virtual void nU(string b)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.lxn(b);
            }
        }

        public virtual void FU(int b)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.lxo(b);
            }
        }

        public virtual void RG(string b, int c, string e)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.tp(b, c, e);
            }
        }

        public virtual void xn(int b, long c, int e, byte[] l)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.ez(b, c, e, l);
            }
        }

        public virtual void Ft(int b)
        {
            if (listenerRef.R != null)
            {
                listenerRef.R.lxq(b);
            }
        }
    }
}
