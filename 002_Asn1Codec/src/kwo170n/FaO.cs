namespace kwo170n {
    using System.Collections.Generic;

    internal class FaO : RQL, Ewa, System.IDisposable {
        public const int t = 0;
        public const int jvf = 1;
        public const int jvg = 2;
        public const int W = 3;
        public const int jvh = 4;
        public const int h = 5;

        private RTg component = null;
        private IOAuthEvents listener = null;
        public FaO (IOAuthEvents b) {
            listener = b;
            try {
                component = new RTg(this, this);
                component.T("");
                component.L("");
                component.u("");
                component.v((int)0);
                component.J("");
                component.pJ((int)0);
                component.N("");
                component.C("");
                component.O("");
                component.K("");
                component.de((int)60);
            } catch (CodedException) {
            }
        }
        public FaO() : this((IOAuthEvents)null) {
        }
        public void Dispose () {
            if (component != null) {
                component.Dispose();
                component = null;
            }
        }
        public void E (IOAuthEvents b) {
            listener = b;
        }
        public string L () {
            return (string)component.K();
        }
        public void g (string b) {
            try {
                component.T(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string f () {
            return (string)component.m();
        }
        public void S (string b) {
            try {
                component.B(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string K () {
            return (string)component.f();
        }
        public void v (string b) {
            try {
                component.L(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string B () {
            return (string)component.C();
        }
        public void L (string b) {
            try {
                component.u(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int u () {
            return component.S();
        }
        public string a () {
            int value;
            try {
                value = u();
                switch (value) {
                    case 0:
                        return "APPLICATION";
                    case 1:
                        return "WEB_SERVER";
                    case 2:
                        return "DEVICE";
                    case 3:
                        return "MOBILE";
                    case 4:
                        return "BROWSER";
                    case 5:
                        return "JWT";
                    default:
                        throw new CodedException("The Enum value '" + value + "' is invalid.");
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void H (int b) {
            try {
                component.v(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void T (string b) {
            try {
                if (b == null) throw new CodedException("The Enum string value can't be null.");
                object text = ResultColumn.F<string>(b, 477, '\u01E0');
                if (text != null) {
                    if (StringSwitchTables.hQ == null) {
                        Dictionary<string, int> map = new Dictionary<string, int>(6);
                        map.Add("APPLICATION", 0);
                        map.Add("WEB_SERVER", 1);
                        map.Add("DEVICE", 2);
                        map.Add("MOBILE", 3);
                        map.Add("BROWSER", 4);
                        map.Add("JWT", 5);
                        StringSwitchTables.hQ = map;
                    }
                    int index;
                    if (StringSwitchTables.hQ.TryGetValue((string)text, out index)) {
                        switch (index) {
                            case 0:
                                {
                                    H(FaO.V);
                                    return;
                                }
                            case 1:
                                {
                                    H(FaO.Y);
                                    return;
                                }
                            case 2:
                                {
                                    H(FaO.o);
                                    return;
                                }
                            case 3:
                                {
                                    H(FaO.W);
                                    return;
                                }
                            case 4:
                                {
                                    H(FaO.jvh);
                                    return;
                                }
                            case 5:
                                {
                                    H(FaO.h);
                                    return;
                                }

                        }
                    }
                }
                throw new CodedException("The Enum string value '" + b + "' is invalid.");
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string E () {
            return (string)component.v();
        }
        public void w (string b) {
            try {
                component.J(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public bool O () {
            return component.mI();
        }
        public void a (bool b) {
            try {
                component.Ft(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Q (int b) {
            RHn.j(component.El(), b, (int)938, '\u03A3');
        }
        public void m () {
            RXH.a(component.El(), (int)61, (int)65);
        }
        public void D () {
            ListAddProxy.R(component.El(), new RHS(), (int)899, (int)992);
        }
        public void w (string b, string c) {
            ListAddProxy.R(component.El(), new RHS(b, c), (int)217, (int)186);
        }
        public int w () {
            return aR.O(component.El(), '\u033A', '\u035F');
        }
        public string B (int b) {
            return (string)((RHS)MM.E(component.El(), b, (int)891, (int)885)).sz();
        }
        public string O (int b) {
            return (string)((RHS)MM.E(component.El(), b, (int)394, (int)388)).sV();
        }
        public string X (int b) {
            return (string)((RHS)MM.E(component.El(), b, (int)648, (int)646)).sM();
        }
        public void P (int b, string c) {
            try {
                ((RHS)MM.E(component.El(), b, (int)32, (int)46)).H(c);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string C (int b) {
            return (string)((RHS)MM.E(component.El(), b, (int)606, (int)592)).hA();
        }
        public bool i (int b) {
            return ((RHS)MM.E(component.El(), b, (int)597, (int)603)).hl();
        }
        public string u (int b) {
            return (string)((RHS)MM.E(component.El(), b, (int)604, (int)594)).sF();
        }
        public void T (int b, string c) {
            try {
                ((RHS)MM.E(component.El(), b, (int)554, (int)548)).O(c);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Z () {
            try {
                component.Fe(null);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void jL () {
            try {
                component.Fe(new RLg());
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public bool jf () {
            return (bool)component.mN().S();
        }
        public void Z (bool b) {
            try {
                component.mN().w(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int jK() {
            return component.mN().m();
        }
        public string jB() {
            int value;
            try {
                value = jK();
                switch (value) {
                    case 0:
                        return "NONE";
                    case 1:
                        return "TUNNEL";
                    case 2:
                        return "SOCKS4";
                    case 3:
                        return "SOCKS5";
                    default:
                        throw new CodedException("The Enum value '" + value + "' is invalid.");
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void nE (int b) {
            try {
                component.mN().v(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void ng (string b) {
            try {
                if (b == null) throw new CodedException("The Enum string value can't be null.");
                object text = ResultColumn.F<string>(b, 882, '\u034F');
                if (text != null) {
                    if (FRC.F((string)text, "NONE", (int)438, (int)399)) {
                        nE(FaO.t);
                        return;
                    }
                    if (FRC.F((string)text, "TUNNEL", (int)978, (int)1003)) {
                        nE(FaO.jvf);
                        return;
                    }
                    if (FRC.F((string)text, "SOCKS4", (int)310, (int)271)) {
                        nE(FaO.jvg);
                        return;
                    }
                    if (FRC.F((string)text, "SOCKS5", (int)956, (int)901)) {
                        nE(FaO.W);
                        return;
                    }
                }
                throw new CodedException("The Enum string value '" + b + "' is invalid.");
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string ju () {
            return (string)component.mN().D();
        }
        public void nS (string b) {
            try {
                component.mN().u(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string ja () {
            return (string)component.mN().B();
        }
        public void nv (string b) {
            try {
                component.mN().X(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int jE () {
            return component.mN().y();
        }
        public void nL (int b) {
            try {
                component.mN().S(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string jO () {
            return (string)component.mN().C();
        }
        public void nH (string b) {
            try {
                component.mN().g(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int jm () {
            return component.KZ();
        }
        public string jD() {
            int value;
            try {
                value = jm();
                switch (value) {
                    case 0:
                        return "NEVER";
                    case 1:
                        return "ALWAYS";
                    case 2:
                        return "SAME_SCHEME";
                    default:
                        throw new CodedException("The Enum value '" + value + "' is invalid.");
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void nT (int b) {
            try {
                component.pJ(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void nw (string b) {
            try {
                if (b == null) throw new CodedException("The Enum string value can't be null.");
                object text = ResultColumn.F<string>(b, 556, '\u0211');
                if (text is string) {
                    if (FRC.F((string)text, "NEVER", (int)190, (int)135)) {
                        nT(FaO.t);
                        return;
                    }
                    if (FRC.F((string)text, "ALWAYS", (int)19, (int)42)) {
                        nT(FaO.jvf);
                        return;
                    }
                    if (FRC.F((string)text, "SAME_SCHEME", (int)631, (int)590)) {
                        nT(FaO.jvg);
                        return;
                    }
                }
                throw new CodedException("The Enum string value '" + b + "' is invalid.");
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public bool jw () {
            return component.lm();
        }
        public string jZ () {
            return (string)component.bo();
        }
        public void na (string b) {
            try {
                component.dn(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string IL () {
            return (string)component.KY();
        }
        public void nQ (string b) {
            try {
                component.pm(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void nB (int b) {
            RHn.j(component.O(), b, (int)200, '\u00C1');
        }
        public void If () {
            RXH.a(component.O(), (int)813, (int)849);
        }
        public void IK () {
            ListAddProxy.R(component.O(), new RTv(), (int)415, (int)508);
        }
        public void C (string b, string c) {
            ListAddProxy.R(component.O(), new RTv(b, c), (int)104, (int)11);
        }
        public int IB () {
            return aR.O(component.O(), '\u0226', '\u0243');
        }
        public string nO (int b) {
            return (string)((RTv)MM.E(component.O(), b, (int)175, (int)161)).T();
        }
        public void D (int b, string c) {
            try {
                ((RTv)MM.E(component.O(), b, (int)236, (int)226)).u(c);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string nX (int b) {
            return (string)((RTv)MM.E(component.O(), b, (int)309, (int)315)).B();
        }
        public void L (int b, string c) {
            try {
                ((RTv)MM.E(component.O(), b, (int)687, (int)673)).E(c);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Iu () {
            try {
                component.bJ(null);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Ia () {
            try {
                component.bJ(new RjL());
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void K (string b, int c) {
            try {
                component.bJ(new RjL(b, c));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void T (string b, int c, string l, string n) {
            try {
                component.bJ(new RjL(b, c, l, n));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int IE () {
            return component.KK().S();
        }
        public string IO() {
            int value;
            try {
                value = IE();
                switch (value) {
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
                        throw new CodedException("The Enum value '" + value + "' is invalid.");
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void nC (int b) {
            try {
                component.KK().B(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void ni (string b) {
            try {
                if (b == null) throw new CodedException("The Enum string value can't be null.");
                object text = ResultColumn.F<string>(b, 763, '\u02C6');
                if (text is string) {
                    if (StringSwitchTables.hP == null) {
                        Dictionary<string, int> map = new Dictionary<string, int>(6);
                        map.Add("BASIC", 0);
                        map.Add("DIGEST", 1);
                        map.Add("PROPRIETARY", 2);
                        map.Add("NONE", 3);
                        map.Add("NTLM", 4);
                        map.Add("NEGOTIATE", 5);
                        StringSwitchTables.hP = map;
                    }
                    int index;
                    if (StringSwitchTables.hP.TryGetValue((string)text, out index)) {
                        switch (index) {
                            case 0:
                                {
                                    nC(FaO.t);
                                    return;
                                }
                            case 1:
                                {
                                    nC(FaO.jvf);
                                    return;
                                }
                            case 2:
                                {
                                    nC(FaO.jvg);
                                    return;
                                }
                            case 3:
                                {
                                    nC(FaO.W);
                                    return;
                                }
                            case 4:
                                {
                                    nC(FaO.jvh);
                                    return;
                                }
                            case 5:
                                {
                                    nC(FaO.h);
                                    return;
                                }

                        }
                    }
                }
                throw new CodedException("The Enum string value '" + b + "' is invalid.");
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public bool Im () {
            return component.KK().u();
        }
        public void nu (bool b) {
            try {
                component.KK().K(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string ID () {
            return (string)component.KK().m();
        }
        public void nZ (string b) {
            try {
                component.KK().u(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int Iw () {
            return component.KK().P();
        }
        public void Ek (int b) {
            try {
                component.KK().v(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string IZ () {
            return (string)component.KK().v();
        }
        public void En (string b) {
            try {
                component.KK().J(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int pL () {
            return component.KK().K();
        }
        public string pf () {
            int value;
            try {
                value = pL();
                switch (value) {
                    case 0:
                        return "AUTOMATIC";
                    case 1:
                        return "ALWAYS";
                    case 2:
                        return "NEVER";
                    case 3:
                        return "TUNNEL";
                    default:
                        throw new CodedException("The Enum value '" + value + "' is invalid.");
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void EE (int b) {
            try {
                component.KK().N(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void ER (string b) {
            try {
                if (b == null) throw new CodedException("The Enum string value can't be null.");
                object text = ResultColumn.F<string>(b, 928, '\u039D');
                if (text is string) {
                    if (FRC.F((string)text, "AUTOMATIC", (int)190, (int)135)) {
                        EE(FaO.t);
                        return;
                    }
                    if (FRC.F((string)text, "ALWAYS", (int)833, (int)888)) {
                        EE(FaO.jvf);
                        return;
                    }
                    if (FRC.F((string)text, "NEVER", (int)427, (int)402)) {
                        EE(FaO.jvg);
                        return;
                    }
                    if (FRC.F((string)text, "TUNNEL", (int)207, (int)246)) {
                        EE(FaO.W);
                        return;
                    }
                }
                throw new CodedException("The Enum string value '" + b + "' is invalid.");
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string pK () {
            return (string)component.KK().T();
        }
        public void EF (string b) {
            try {
                component.KK().C(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string pB () {
            return (string)component.L();
        }
        public void Eg (string b) {
            try {
                component.N(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string pu () {
            return (string)component.i();
        }
        public void Ed (string b) {
            try {
                component.C(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string pa () {
            return (string)component.g();
        }
        public void ES (string b) {
            try {
                component.O(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string pE () {
            return (string)component.B();
        }
        public void Ev (string b) {
            try {
                component.K(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void pO () {
            try {
                component.YN(null);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void pm () {
            try {
                component.YN(new RSS());
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void EL (bool b) {
            try {
                component.YN(new RSS(b));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void EH (string b) {
            try {
                component.YN(new RSS(b));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void r (string b, bool c) {
            try {
                component.YN(new RSS(b, c));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Ep (byte[] b) {
            try {
                component.YN(new RSS((byte[])(b != null ? b.Clone() : null)));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void y (byte[] b, bool c) {
            try {
                component.YN(new RSS((byte[])(b != null ? b.Clone() : null), c));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void B (int b, string c, string l, string n) {
            try {
                component.YN(new RSS(b, c, l, n));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void a (int b, string c, string l, string n, bool q) {
            try {
                component.YN(new RSS(b, c, l, n, q));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void L (int b, string c, string l, byte[] n) {
            try {
                component.YN(new RSS(b, c, l, (byte[])(n != null ? n.Clone() : null)));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void L (int b, string c, string l, byte[] n, bool q) {
            try {
                component.YN(new RSS(b, c, l, (byte[])(n != null ? n.Clone() : null), q));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void u (int b, byte[] c, string l, string n) {
            try {
                component.YN(new RSS(b, (byte[])(c != null ? c.Clone() : null), l, n));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void i (int b, byte[] c, string l, string n, bool q) {
            try {
                component.YN(new RSS(b, (byte[])(c != null ? c.Clone() : null), l, n, q));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void v (int b, byte[] c, string l, byte[] n) {
            try {
                component.YN(new RSS(b, (byte[])(c != null ? c.Clone() : null), l, (byte[])(n != null ? n.Clone() : null)));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void f (int b, byte[] c, string l, byte[] n, bool q) {
            try {
                component.YN(new RSS(b, (byte[])(c != null ? c.Clone() : null), l, (byte[])(n != null ? n.Clone() : null), q));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string pD () {
            return (string)component.mT().DH();
        }
        public byte[] pw () {
            return component.mT().S() as byte[];
        }
        public void ET (byte[] b) {
            try {
                component.mT().a((byte[])(b != null ? b.Clone() : null));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void r (byte[] b, int c, int l) {
            try {
                component.mT().a(TextByteUtil.S(b, (int)c, (int)l));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Ej (string b) {
            try {
                component.mT().a(TextByteUtil.HP(b));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string pZ () {
            return (string)component.mT().DR();
        }
        public string qL () {
            return (string)component.mT().Dw();
        }
        public void Ew (string b) {
            try {
                component.mT().r(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string qf () {
            return (string)component.mT().Ac();
        }
        public string qK () {
            return (string)component.mT().DP();
        }
        public string qB () {
            return (string)component.mT().DI();
        }
        public bool qu () {
            return (bool)component.mT().Do();
        }
        public string qa () {
            return (string)component.mT().Dn();
        }
        public string qE () {
            return (string)component.mT().Dl();
        }
        public string qO () {
            return (string)component.mT().Dz();
        }
        public void EY (string b) {
            try {
                component.mT().L(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int qm () {
            return component.mT().AF();
        }
        public string qD () {
            return (string)component.mT().AD();
        }
        public string qw () {
            return (string)component.mT().AA();
        }
        public byte[] qZ () {
            return component.mT().J() as byte[];
        }
        public void Ea (byte[] b) {
            try {
                component.mT().O((byte[])(b != null ? b.Clone() : null));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void C (byte[] b, int c, int l) {
            try {
                component.mT().O(TextByteUtil.S(b, (int)c, (int)l));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void EQ (string b) {
            try {
                component.mT().O(TextByteUtil.HP(b));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string GL () {
            return (string)component.mT().P();
        }
        public void EB (string b) {
            try {
                component.mT().g(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int Gf () {
            return component.mT().Q();
        }
        public string GK() {
            int value;
            try {
                value = Gf();
                switch (value) {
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
                        throw new CodedException("The Enum value '" + value + "' is invalid.");
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void EO (int b) {
            try {
                component.mT().H(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void EX (string b) {
            try {
                if (b == null) throw new CodedException("The Enum string value can't be null.");
                object text = ResultColumn.F<string>(b, 806, '\u031B');
                if (text is string) {
                    if (StringSwitchTables.hl == null) {
                        Dictionary<string, int> map = new Dictionary<string, int>(18);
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
                        StringSwitchTables.hl = map;
                    }
                    int index;
                    if (StringSwitchTables.hl.TryGetValue((string)text, out index)) {
                        switch (index) {
                            case 0:
                                {
                                    EO(0);
                                    return;
                                }
                            case 1:
                                {
                                    EO(1);
                                    return;
                                }
                            case 2:
                                {
                                    EO(2);
                                    return;
                                }
                            case 3:
                                {
                                    EO(3);
                                    return;
                                }
                            case 4:
                                {
                                    EO(4);
                                    return;
                                }
                            case 5:
                                {
                                    EO(5);
                                    return;
                                }
                            case 6:
                                {
                                    EO(6);
                                    return;
                                }
                            case 7:
                                {
                                    EO(7);
                                    return;
                                }
                            case 8:
                                {
                                    EO(8);
                                    return;
                                }
                            case 9:
                                {
                                    EO(9);
                                    return;
                                }
                            case 10:
                                {
                                    EO(10);
                                    return;
                                }
                            case 11:
                                {
                                    EO(11);
                                    return;
                                }
                            case 12:
                                {
                                    EO(12);
                                    return;
                                }
                            case 13:
                                {
                                    EO(13);
                                    return;
                                }
                            case 14:
                                {
                                    EO(14);
                                    return;
                                }
                            case 15:
                                {
                                    EO(15);
                                    return;
                                }
                            case 16:
                                {
                                    EO(16);
                                    return;
                                }
                            case 17:
                                {
                                    EO(17);
                                    return;
                                }

                        }
                    }
                }
                throw new CodedException("The Enum string value '" + b + "' is invalid.");
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string GB () {
            return (string)component.mT().DG();
        }
        public void EM (string b) {
            try {
                component.mT().J(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Gu () {
            return (string)component.mT().Du();
        }
        public string Ga () {
            return (string)component.mT().Au();
        }
        public string GE () {
            return (string)component.mT().AX();
        }
        public string GO () {
            return (string)component.mT().Ae();
        }
        public string Gm () {
            return (string)component.mT().AK();
        }
        public void EC (string b) {
            try {
                component.mT().Z(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int GD () {
            return component.mT().Aw();
        }
        public void Ei (int b) {
            try {
                component.mT().HK(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Gw () {
            return (string)component.mT().Ay();
        }
        public void GZ () {
            try {
                component.dW(null);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void VL () {
            try {
                component.dW(new RSS());
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Eu (bool b) {
            try {
                component.dW(new RSS(b));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void EZ (string b) {
            try {
                component.dW(new RSS(b));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void X (string b, bool c) {
            try {
                component.dW(new RSS(b, c));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void RE (byte[] b) {
            try {
                component.dW(new RSS((byte[])(b != null ? b.Clone() : null)));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void J (byte[] b, bool c) {
            try {
                component.dW(new RSS((byte[])(b != null ? b.Clone() : null), c));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void J (int b, string c, string l, string n) {
            try {
                component.dW(new RSS(b, c, l, n));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void v (int b, string c, string l, string n, bool q) {
            try {
                component.dW(new RSS(b, c, l, n, q));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void N (int b, string c, string l, byte[] n) {
            try {
                component.dW(new RSS(b, c, l, (byte[])(n != null ? n.Clone() : null)));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void y (int b, string c, string l, byte[] n, bool q) {
            try {
                component.dW(new RSS(b, c, l, (byte[])(n != null ? n.Clone() : null), q));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void C (int b, byte[] c, string l, string n) {
            try {
                component.dW(new RSS(b, (byte[])(c != null ? c.Clone() : null), l, n));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void P (int b, byte[] c, string l, string n, bool q) {
            try {
                component.dW(new RSS(b, (byte[])(c != null ? c.Clone() : null), l, n, q));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void O (int b, byte[] c, string l, byte[] n) {
            try {
                component.dW(new RSS(b, (byte[])(c != null ? c.Clone() : null), l, (byte[])(n != null ? n.Clone() : null)));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void r (int b, byte[] c, string l, byte[] n, bool q) {
            try {
                component.dW(new RSS(b, (byte[])(c != null ? c.Clone() : null), l, (byte[])(n != null ? n.Clone() : null), q));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Vf () {
            return (string)component.bW().DH();
        }
        public byte[] VK () {
            return component.bW().S() as byte[];
        }
        public void Rg (byte[] b) {
            try {
                component.bW().a((byte[])(b != null ? b.Clone() : null));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void H (byte[] b, int c, int l) {
            try {
                component.bW().a(TextByteUtil.S(b, (int)c, (int)l));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void RS (string b) {
            try {
                component.bW().a(TextByteUtil.HP(b));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string VB () {
            return (string)component.bW().DR();
        }
        public string Vu () {
            return (string)component.bW().Dw();
        }
        public void Rv (string b) {
            try {
                component.bW().r(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Va () {
            return (string)component.bW().Ac();
        }
        public string VE () {
            return (string)component.bW().DP();
        }
        public string VO () {
            return (string)component.bW().DI();
        }
        public bool Vm () {
            return component.bW().Do();
        }
        public string VD () {
            return (string)component.bW().Dn();
        }
        public string Vw () {
            return (string)component.bW().Dl();
        }
        public string VZ () {
            return (string)component.bW().Dz();
        }
        public void RL (string b) {
            try {
                component.bW().L(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int tL () {
            return component.bW().AF();
        }
        public string tf () {
            return (string)component.bW().AD();
        }
        public string tK () {
            return (string)component.bW().AA();
        }
        public byte[] tB () {
            return component.bW().J() as byte[];
        }
        public void RH (byte[] b) {
            try {
                component.bW().O((byte[])(b != null ? b.Clone() : null));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void J (byte[] b, int c, int l) {
            try {
                component.bW().O(TextByteUtil.S(b, (int)c, (int)l));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void RT (string b) {
            try {
                component.bW().O(TextByteUtil.HP(b));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string tu () {
            return (string)component.bW().P();
        }
        public void Rw (string b) {
            try {
                component.bW().g(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int ta () {
            return component.bW().Q();
        }
        public string tE() {
            int value;
            try {
                value = ta();
                switch (value) {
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
                        throw new CodedException("The Enum value '" + value + "' is invalid.");
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Ra (int b) {
            try {
                component.bW().H(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void RQ (string b) {
            try {
                if (b == null) throw new CodedException("The Enum string value can't be null.");
                object text = ResultColumn.F<string>(b, 977, '\u03EC');
                if (text is string) {
                    if (StringSwitchTables.hK == null) {
                        Dictionary<string, int> map = new Dictionary<string, int>(18);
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
                        StringSwitchTables.hK = map;
                    }
                    int index;
                    if (StringSwitchTables.hK.TryGetValue((string)text, out index)) {
                        switch (index) {
                            case 0:
                                {
                                    Ra(0);
                                    return;
                                }
                            case 1:
                                {
                                    Ra(1);
                                    return;
                                }
                            case 2:
                                {
                                    Ra(2);
                                    return;
                                }
                            case 3:
                                {
                                    Ra(3);
                                    return;
                                }
                            case 4:
                                {
                                    Ra(4);
                                    return;
                                }
                            case 5:
                                {
                                    Ra(5);
                                    return;
                                }
                            case 6:
                                {
                                    Ra(6);
                                    return;
                                }
                            case 7:
                                {
                                    Ra(7);
                                    return;
                                }
                            case 8:
                                {
                                    Ra(8);
                                    return;
                                }
                            case 9:
                                {
                                    Ra(9);
                                    return;
                                }
                            case 10:
                                {
                                    Ra(10);
                                    return;
                                }
                            case 11:
                                {
                                    Ra(11);
                                    return;
                                }
                            case 12:
                                {
                                    Ra(12);
                                    return;
                                }
                            case 13:
                                {
                                    Ra(13);
                                    return;
                                }
                            case 14:
                                {
                                    Ra(14);
                                    return;
                                }
                            case 15:
                                {
                                    Ra(15);
                                    return;
                                }
                            case 16:
                                {
                                    Ra(16);
                                    return;
                                }
                            case 17:
                                {
                                    Ra(17);
                                    return;
                                }

                        }
                    }
                }
                throw new CodedException("The Enum string value '" + b + "' is invalid.");
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string tO () {
            return (string)component.bW().DG();
        }
        public void RB (string b) {
            try {
                component.bW().J(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string tm () {
            return (string)component.bW().Du();
        }
        public string tD () {
            return (string)component.bW().Au();
        }
        public string tw () {
            return (string)component.bW().AX();
        }
        public string tZ () {
            return (string)component.bW().Ae();
        }
        public string fL () {
            return (string)component.bW().AK();
        }
        public void RO (string b) {
            try {
                component.bW().Z(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int fj () {
            return component.bW().Aw();
        }
        public void RX (int b) {
            try {
                component.bW().HK(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string fI () {
            return (string)component.bW().Ay();
        }
        public string fp () {
            return (string)component.mj().DH();
        }
        public byte[] fq () {
            return component.mj().S() as byte[];
        }
        public void RC (byte[] b) {
            try {
                component.mj().a((byte[])(b != null ? b.Clone() : null));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void f (byte[] b, int c, int l) {
            try {
                component.mj().a(TextByteUtil.S(b, (int)c, (int)l));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Ri (string b) {
            try {
                component.mj().a(TextByteUtil.HP(b));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string fG () {
            return (string)component.mj().DR();
        }
        public string fV () {
            return (string)component.mj().Dw();
        }
        public void Ru (string b) {
            try {
                component.mj().r(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string ft () {
            return (string)component.mj().Ac();
        }
        public string ff () {
            return (string)component.mj().DP();
        }
        public string fY () {
            return (string)component.mj().DI();
        }
        public bool fc () {
            return (bool)component.mj().Do();
        }
        public string fs () {
            return (string)component.mj().Dn();
        }
        public string fx () {
            return (string)component.mj().Dl();
        }
        public string fK () {
            return (string)component.mj().Dz();
        }
        public void RZ (string b) {
            try {
                component.mj().L(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int fB () {
            return component.mj().AF();
        }
        public string fu () {
            return (string)component.mj().AD();
        }
        public string fa () {
            return (string)component.mj().AA();
        }
        public byte[] fR () {
            return component.mj().J() as byte[];
        }
        public void FE (byte[] b) {
            try {
                component.mj().O((byte[])(b != null ? b.Clone() : null));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Q (byte[] b, int c, int l) {
            try {
                component.mj().O(TextByteUtil.S(b, (int)c, (int)l));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Fg (string b) {
            try {
                component.mj().O(TextByteUtil.HP(b));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string fE () {
            return (string)component.mj().P();
        }
        public void FS (string b) {
            try {
                component.mj().g(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int fO () {
            return component.mj().Q();
        }
        public string fm() {
            int value;
            try {
                value = fO();
                switch (value) {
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
                        throw new CodedException("The Enum value '" + value + "' is invalid.");
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Fv (int b) {
            try {
                component.mj().H(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void FL (string b) {
            try {
                if (b == null) throw new CodedException("The Enum string value can't be null.");
                object text = ResultColumn.F<string>(b, 295, '\u011A');
                if (text is string) {
                    if (StringSwitchTables.hZ == null) {
                        Dictionary<string, int> map = new Dictionary<string, int>(18);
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
                        StringSwitchTables.hZ = map;
                    }
                    int index;
                    if (StringSwitchTables.hZ.TryGetValue((string)text, out index)) {
                        switch (index) {
                            case 0:
                                {
                                    Fv(0);
                                    return;
                                }
                            case 1:
                                {
                                    Fv(1);
                                    return;
                                }
                            case 2:
                                {
                                    Fv(2);
                                    return;
                                }
                            case 3:
                                {
                                    Fv(3);
                                    return;
                                }
                            case 4:
                                {
                                    Fv(4);
                                    return;
                                }
                            case 5:
                                {
                                    Fv(5);
                                    return;
                                }
                            case 6:
                                {
                                    Fv(6);
                                    return;
                                }
                            case 7:
                                {
                                    Fv(7);
                                    return;
                                }
                            case 8:
                                {
                                    Fv(8);
                                    return;
                                }
                            case 9:
                                {
                                    Fv(9);
                                    return;
                                }
                            case 10:
                                {
                                    Fv(10);
                                    return;
                                }
                            case 11:
                                {
                                    Fv(11);
                                    return;
                                }
                            case 12:
                                {
                                    Fv(12);
                                    return;
                                }
                            case 13:
                                {
                                    Fv(13);
                                    return;
                                }
                            case 14:
                                {
                                    Fv(14);
                                    return;
                                }
                            case 15:
                                {
                                    Fv(15);
                                    return;
                                }
                            case 16:
                                {
                                    Fv(16);
                                    return;
                                }
                            case 17:
                                {
                                    Fv(17);
                                    return;
                                }

                        }
                    }
                }
                throw new CodedException("The Enum string value '" + b + "' is invalid.");
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string fD () {
            return (string)component.mj().DG();
        }
        public void FH (string b) {
            try {
                component.mj().J(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string fw () {
            return (string)component.mj().Du();
        }
        public string fh () {
            return (string)component.mj().Au();
        }
        public string fn () {
            return (string)component.mj().AX();
        }
        public string fZ () {
            return (string)component.mj().Ae();
        }
        public string YL () {
            return (string)component.mj().AK();
        }
        public void FT (string b) {
            try {
                component.mj().Z(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int Yf () {
            return component.mj().Aw();
        }
        public void Fw (int b) {
            try {
                component.mj().HK(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string YK () {
            return (string)component.mj().Ay();
        }
        public int YB () {
            return ((RdS)component).H();
        }
        public void Fa (int b) {
            try {
                component.de(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public byte[] Yu () {
            return component.EI() as byte[];
        }
        public string Ya () {
            return (string)component.Eb();
        }
        public void Z (string b, string c) {
            try {
                component.v(b, c);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void wF (string b, string c) {
            try {
                component.N(b, c);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string FQ (string b) {
            try {
                return (string)((ComponentCore)component).m(b);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void YE () {
            try {
                component.tP();
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string YO () {
            try {
                return (string)component.xJ();
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Ym () {
            try {
                return (string)component.xw();
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void YD () {
            try {
                component.bx();
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Yw () {
            try {
                component.bp();
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void YZ () {
            try {
                component.xZ();
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void cL () {
            try {
                component.qK();
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public virtual void tG (int b, string c) {
            if (listener != null) listener.GF(b, c);
        }
        public virtual void In (string b, int c, string l) {
            if (listener != null) listener.kk(b, (int)c, l);
        }
        public virtual void td (int b, string c) {
            if (listener != null) listener.GV(b, c);
        }
        public virtual void MI (int b) {
            if (listener != null) listener.lAF(b);
        }
        public virtual void tj (int b, string c) {
            if (listener != null) listener.Gz(b, c);
        }
        public virtual void tb (string b, string c) {
            if (listener != null) listener.dA(b, c);
        }
        public virtual void tq (string[] b, string[] c) {
            if (listener != null) listener.dl(b, c);
        }
        public virtual void Iq (int b, string c, string l) {
            if (listener != null) listener.kt(b, c, l);
        }
        public virtual void ts (string b, bool[] c) {
            if (listener != null) listener.dx(b, c);
        }
        public virtual void xl (string b, string c, string[] l, string[] n) {
            if (listener != null) listener.en(b, c, l, n);
        }
        public virtual void p (string b, string c, string l, string n, string q, bool s) {
            if (listener != null) listener.lR(b, c, l, n, q, s);
        }
        public virtual void j (byte[] b, string c, string l, string n, bool[] q) {
            if (listener != null) listener.xU(b, c, l, n, q);
        }
        public virtual void nU (string b) {
            if (listener != null) listener.lAV(b);
        }
        public virtual void MR (int b) {
            if (listener != null) listener.lAz(b);
        }
        public virtual void Io (string b, int c, string l) {
            if (listener != null) listener.kU(b, (int)c, l);
        }
        public virtual void xx (int b, long c, int l, byte[] n) {
            if (listener != null) listener.eo(b, (long)c, (int)l, n);
        }
        public const int V = 0;
        public const int Y = 1;
        public const int o = 2;
    }
}
