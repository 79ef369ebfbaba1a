namespace kwo170n
{
    /// <summary>
    /// Wraps one RLB client and passes its callbacks to an optional IMimeEvents listener. CodedException failures from
    /// setters and actions are rethrown as FpB with the original as the inner exception. Plain
    /// getters and the list helpers let whatever they throw pass through unchanged.
    /// </summary>
    internal class EwB : EwQ, Ewa, System.IDisposable
    {
        /// <summary>
        /// Login-method codes. They match the mapping in v() and y(): 0 USER_PASSWORD, 1 CRAMMD5, 2
        /// NTLM, 4 SASLPLAIN, 6 KERBEROS, 7 XOAUTH2. Codes 3 and 5 are absent, so those values are
        /// rejected as invalid.
        /// </summary>
        public const int x = 0;
        public const int fbz = 1;
        public const int k = 2;
        public const int F = 4;
        public const int s = 6;
        public const int fca = 7;
        /// <summary>
        /// The next four groups each list the codes 0 to 3 used by the four-valued settings below.
        /// Keep them in step with the string tables in those setters.
        /// </summary>
        public const int n = 0;
        public const int U = 1;
        public const int q = 2;
        public const int t = 3;
        public const int W = 0;
        public const int fcb = 1;
        public const int fcc = 2;
        public const int o = 3;
        public const int R = 0;
        public const int fcd = 1;
        public const int I = 2;
        public const int G = 3;
        public const int h = 0;
        public const int fce = 1;
        public const int d = 2;
        public const int e = 3;

        /// <summary>
        /// Builds an instance with no listener, so every event is dropped until i() sets one.
        /// </summary>
        public EwB() : this(null)
        {
        }

        private RLB client = null;
        private IMimeEvents listener = null;

        /// <summary>
        /// The listener is stored before the client is created, so it is already in place when the
        /// client exists.
        /// </summary>
        public EwB(IMimeEvents events)
        {
            listener = events;
            // Any CodedException thrown while the client is created or seeded is discarded, so this
            // constructor never throws it. If creation itself fails, the client stays null. If a
            // seeding call fails, the settings after it keep whatever RLB gave them.
            try
            {
                client = new RLB(this, this);
                // Seeds the defaults. Login code 0 is USER_PASSWORD, priority, importance and
                // sensitivity code 0 are UNSPECIFIED, and YX(3) is the code that VB maps from
                // "NONE". de(60) is the same call that Vw makes.
                client.db(0);
                client.dH("");
                client.dC("");
                client.oQ("");
                client.YZ("");
                client.oZ(0);
                client.Yf("");
                client.BB("");
                client.BW("");
                client.BN(true);
                client.oJ(0);
                client.xC("");
                client.df("");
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
        /// Safe to call more than once. The null check and reset make later calls do nothing, but
        /// any other member used afterwards finds a null client.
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
        /// Replaces the listener. Passing null silences all forwarded events.
        /// </summary>
        public void i(IMimeEvents events)
        {
            listener = events;
        }

        /// <summary>
        /// Removes the entry at index from the list returned by client.r(). This call does not wrap
        /// list errors into FpB.
        /// </summary>
        public void C(int index)
        {
            RHn.j<System.Collections.ArrayList>(client.r(), index, 37, ',');
        }

        public void T()
        {
            RXH.a<System.Collections.ArrayList>(client.r(), 432, 460);
        }

        /// <summary>
        /// The N, K, u and S overloads append one new RLn entry to client.r(). The count reported
        /// by L() grows by one each time.
        /// </summary>
        public void B()
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(client.r(), new RLn(), 74, 41);
        }

        public void N(string value)
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(client.r(), new RLn(value), 324, 295);
        }

        public void K(string value, string name)
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(client.r(), new RLn(value, name), 112, 19);
        }

        /// <summary>
        /// The stream must be an StreamWrapperBase. Any other Stream fails the cast with InvalidCastException
        /// before the client is reached, and that exception is not turned into FpB.
        /// </summary>
        public void u(string value, System.IO.Stream stream)
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(client.r(), new RLn(value, (StreamWrapperBase)stream), 83, 48);
        }

        public void S(string value, System.IO.Stream stream, string name)
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(client.r(), new RLn(value, (StreamWrapperBase)stream, name), 51, 80);
        }

        public int L()
        {
            return aR.O<System.Collections.ArrayList>(client.r(), 'Q', '4');
        }

        /// <summary>
        /// Indexed readers cast the stored entry to RLn. An index outside the list fails in MM.E,
        /// unwrapped.
        /// </summary>
        public string D(int index)
        {
            return (string)((RLn)MM.E<System.Collections.ArrayList>(client.r(), index, 861, 851)).E();
        }

        public void X(int index, string value)
        {
            try
            {
                ((RLn)MM.E<System.Collections.ArrayList>(client.r(), index, 119, 121)).r(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public System.IO.Stream B(int index)
        {
            return (System.IO.Stream)((RLn)MM.E<System.Collections.ArrayList>(client.r(), index, 777, 775)).g();
        }

        public void S(int index, System.IO.Stream stream)
        {
            try
            {
                ((RLn)MM.E<System.Collections.ArrayList>(client.r(), index, 699, 693)).C((StreamWrapperBase)stream);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string w(int index)
        {
            return (string)((RLn)MM.E<System.Collections.ArrayList>(client.r(), index, 188, 178)).K();
        }

        public void v(int index, string value)
        {
            try
            {
                ((RLn)MM.E<System.Collections.ArrayList>(client.r(), index, 675, 685)).jW(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// Raw login-method code. v() gives its name.
        /// </summary>
        public int u()
        {
            return ((RdH)client).r();
        }

        /// <summary>
        /// Reverse of y(). A stored code outside the table becomes an FpB instead of being returned
        /// as text.
        /// </summary>
        public string v()
        {
            try
            {
                int value = u();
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'Ǳ', 417));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void f(int value)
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
        /// Sets the login method by name. Null is rejected first, because the lookup below cannot
        /// run on it. The text goes through ResultColumn.F before matching, and any name not in the table
        /// throws. For example, "NTLM" stores code 2.
        /// </summary>
        public void y(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (ResultColumn.F<string>(value, 5, '8'))
                {
                    case "USER_PASSWORD":
                        f(0);
                        break;
                    case "CRAMMD5":
                        f(1);
                        break;
                    case "NTLM":
                        f(2);
                        break;
                    case "SASLPLAIN":
                        f(4);
                        break;
                    case "KERBEROS":
                        f(6);
                        break;
                    case "XOAUTH2":
                        f(7);
                        break;
                    default:
                        throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", '̱', 775));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string J()
        {
            return client.Sy() as string;
        }

        public void E(string value)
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

        public string N()
        {
            return (string)client.SX();
        }

        public void a(string value)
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

        public void Q(string value)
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

        public bool C()
        {
            return client.mI();
        }

        public void li(bool value)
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

        public string O()
        {
            return client.Dk() as string;
        }

        public void lC(string value)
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
        /// Clears the setting by passing null. g() below installs a fresh RLg instead.
        /// </summary>
        public void K()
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

        public void g()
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

        public bool H()
        {
            return client.mN().S();
        }

        public void lN(bool value)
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

        public int r()
        {
            return client.mN().m();
        }

        /// <summary>
        /// Reverse of lD's string form: 0 NONE, 1 TUNNEL, 2 SOCKS4, 3 SOCKS5. Any other code
        /// becomes an FpB.
        /// </summary>
        public string BT()
        {
            try
            {
                int value = r();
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '̿', 879));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void lD(int value)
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
        /// Sets the proxy kind by name. If ResultColumn.F returns null, or no name matches, the code falls
        /// through to the invalid-value throw. No setting is changed on failure.
        /// </summary>
        public void lB(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string key = ResultColumn.F<string>(value, 914, 'ί');
                if (key != null)
                {
                    if (FRC.F<string, string>(key, "NONE", 882, 843))
                    {
                        lD(0);
                        return;
                    }

                    if (FRC.F<string, string>(key, "TUNNEL", 472, 481))
                    {
                        lD(1);
                        return;
                    }

                    if (FRC.F<string, string>(key, "SOCKS4", 125, 68))
                    {
                        lD(2);
                        return;
                    }

                    if (FRC.F<string, string>(key, "SOCKS5", 16, 41))
                    {
                        lD(3);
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

        public string BB()
        {
            return client.mN().D() as string;
        }

        public void lw(string value)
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

        public string Bx()
        {
            return (string)client.mN().B();
        }

        public void lf(string value)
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

        public int BL()
        {
            return client.mN().y();
        }

        public void ly(int value)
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

        public string Bd()
        {
            return (string)client.mN().C();
        }

        public void lE(string value)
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

        public string Bu()
        {
            return client.Se() as string;
        }

        public void la(string value)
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

        public string Bv()
        {
            return (string)client.Kd();
        }

        public void lQ(string value)
        {
            try
            {
                client.BE(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public bool BJ()
        {
            return client.Sc();
        }

        /// <summary>
        /// The recipient-style list in client.Kj() follows the same add, remove, count and index
        /// rules as client.r() above. Entries are RLa.
        /// </summary>
        public void ji(int index)
        {
            RHn.j<System.Collections.ArrayList>(client.Kj(), index, 1011, 'Ϻ');
        }

        public void BA()
        {
            RXH.a<System.Collections.ArrayList>(client.Kj(), 529, 621);
        }

        public void BY()
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(client.Kj(), new RLa(), 541, 638);
        }

        public void jl(string value)
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(client.Kj(), new RLa(value), 623, 524);
        }

        public int Bq()
        {
            return aR.O<System.Collections.ArrayList>(client.Kj(), 'Ȝ', 'ɹ');
        }

        public byte[] jj(int index)
        {
            return ((RLa)MM.E<System.Collections.ArrayList>(client.Kj(), index, 359, 361)).r() as byte[];
        }

        /// <summary>
        /// Converts the stored raw value using client.bl(). Unlike the plain indexed getters, a
        /// failure here is wrapped into FpB.
        /// </summary>
        public string jC(int index)
        {
            try
            {
                return (string)Rij.B(((RLa)MM.E<System.Collections.ArrayList>(client.Kj(), index, 368, 382)).r(), client.bl());
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// A null array is passed on as null. A non-null array goes through ndF.T first.
        /// </summary>
        public void g(int index, byte[] data)
        {
            try
            {
                ((RLa)MM.E<System.Collections.ArrayList>(client.Kj(), index, 358, 360)).T(data != null ? (byte[])ndF.T<System.Array>(data, 'ͪ', '͐') : null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// Only the range from offset for count bytes is used, cut out by TextByteUtil.S.
        /// </summary>
        public void a(int index, byte[] data, int offset, int count)
        {
            try
            {
                ((RLa)MM.E<System.Collections.ArrayList>(client.Kj(), index, 667, 661)).T(TextByteUtil.S(data, offset, count));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// Text is turned into bytes by TextByteUtil.HP before it is stored, so it lands in the same field
        /// as the byte overloads.
        /// </summary>
        public void w(int index, string value)
        {
            try
            {
                ((RLa)MM.E<System.Collections.ArrayList>(client.Kj(), index, 55, 57)).T(TextByteUtil.HP(value));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string jk(int index)
        {
            return (string)((RLa)MM.E<System.Collections.ArrayList>(client.Kj(), index, 131, 141)).a();
        }

        public void Q(int index, string value)
        {
            try
            {
                ((RLa)MM.E<System.Collections.ArrayList>(client.Kj(), index, 463, 449)).g(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string jV(int index)
        {
            return (string)((RLa)MM.E<System.Collections.ArrayList>(client.Kj(), index, 111, 97)).B();
        }

        public void r(int index, string value)
        {
            try
            {
                ((RLa)MM.E<System.Collections.ArrayList>(client.Kj(), index, 70, 72)).u(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string jN(int index)
        {
            return ((RLa)MM.E<System.Collections.ArrayList>(client.Kj(), index, 68, 74)).C() as string;
        }

        public void C(int index, string value)
        {
            try
            {
                ((RLa)MM.E<System.Collections.ArrayList>(client.Kj(), index, 137, 135)).m(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int BN()
        {
            return client.Dc();
        }

        /// <summary>
        /// Priority name table: 0 UNSPECIFIED, 1 HIGH, 2 NORMAL, 3 LOW. jt() parses the same names
        /// back to these codes.
        /// </summary>
        public string BC()
        {
            try
            {
                int value = BN();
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'Ő', 256));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void jo(int value)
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
        /// Null is rejected before lookup. Names are compared after ResultColumn.F, and an unmatched name
        /// throws without changing the priority.
        /// </summary>
        public void jt(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string key = ResultColumn.F<string>(value, 254, 'Ã');
                if (key != null)
                {
                    if (FRC.F<string, string>(key, "UNSPECIFIED", 716, 757))
                    {
                        jo(0);
                        return;
                    }

                    if (FRC.F<string, string>(key, "HIGH", 743, 734))
                    {
                        jo(1);
                        return;
                    }

                    if (FRC.F<string, string>(key, "NORMAL", 371, 330))
                    {
                        jo(2);
                        return;
                    }

                    if (FRC.F<string, string>(key, "LOW", 1012, 973))
                    {
                        jo(3);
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

        public string BI()
        {
            return ((RdH)client).C() as string;
        }

        public string Be()
        {
            return (string)client.bo();
        }

        public void jR(string value)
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

        public int BW()
        {
            return client.SG();
        }

        public void jp(int value)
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

        public string BM()
        {
            return client.So() as string;
        }

        public void jD(string value)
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

        public string Bp()
        {
            return client.Su() as string;
        }

        public void js(string value)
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

        public string BO()
        {
            return client.Ku() as string;
        }

        public void jB(string value)
        {
            try
            {
                client.BB(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string BK()
        {
            return (string)client.Dj();
        }

        public void jG(string value)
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
        /// The list in client.SW() holds RpQ entries. The same index rules apply, and its errors
        /// are not wrapped into FpB.
        /// </summary>
        public void jw(int index)
        {
            RHn.j<System.Collections.ArrayList>(client.SW(), index, 355, 'Ū');
        }

        public void Bg()
        {
            RXH.a<System.Collections.ArrayList>(client.SW(), 43, 87);
        }

        public void Bs()
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(client.SW(), new RpQ(), 531, 624);
        }

        public void jf(string value)
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(client.SW(), new RpQ(value), 656, 755);
        }

        /// <summary>
        /// Adds an entry that also carries a number, which jM(index) reads back.
        /// </summary>
        public void Z(string value, int number)
        {
            ListAddProxy.R<object, System.Collections.ArrayList>(client.SW(), new RpQ(value, number), 536, 635);
        }

        public int BH()
        {
            return aR.O<System.Collections.ArrayList>(client.SW(), 'Ć', 'ţ');
        }

        public string jy(int index)
        {
            return ((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 480, 494)).Q() as string;
        }

        public void Ke(int index, string value)
        {
            try
            {
                ((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 970, 964)).Q(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string jE(int index)
        {
            return (string)((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 393, 391)).i();
        }

        public void KK(int index, string value)
        {
            try
            {
                ((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 1000, 998)).f(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string ja(int index)
        {
            return (string)((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 391, 393)).u();
        }

        public void Kj(int index, string value)
        {
            try
            {
                ((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 47, 33)).v(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public int jM(int index)
        {
            return ((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 789, 795)).L();
        }

        public void Ku(int index, int value)
        {
            try
            {
                ((RpQ)MM.E<System.Collections.ArrayList>(client.SW(), index, 405, 411)).N(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string BF()
        {
            return (string)client.Ko();
        }

        public void jh(string value)
        {
            try
            {
                client.BW(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string Br()
        {
            return (string)client.sb();
        }

        public void jQ(string value)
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

        public bool Bz()
        {
            return client.KY();
        }

        public void jU(bool value)
        {
            try
            {
                client.BN(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string xT()
        {
            return (string)client.Sq();
        }

        public void jx(string value)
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

        public int xB()
        {
            return client.DD();
        }

        /// <summary>
        /// Importance name table: 0 UNSPECIFIED, 1 NORMAL, 2 URGENT, 3 NON_URGENT. The order
        /// differs from priority, where 1 is HIGH.
        /// </summary>
        public string xL()
        {
            try
            {
                int value = xB();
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'ȣ', 627));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void jz(int value)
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
        /// Parses the importance names back to the codes of xL(). Null and unknown names throw FpB.
        /// </summary>
        public void Ci(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string key = ResultColumn.F<string>(value, 491, 'ǖ');
                if (key != null)
                {
                    if (FRC.F<string, string>(key, "UNSPECIFIED", 756, 717))
                    {
                        jz(0);
                        return;
                    }

                    if (FRC.F<string, string>(key, "NORMAL", 469, 492))
                    {
                        jz(1);
                        return;
                    }

                    if (FRC.F<string, string>(key, "URGENT", 809, 784))
                    {
                        jz(2);
                        return;
                    }

                    if (FRC.F<string, string>(key, "NON_URGENT", 897, 952))
                    {
                        jz(3);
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

        public string xu()
        {
            return (string)client.DW();
        }

        public void Cl(string value)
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

        public string xv()
        {
            return (string)client.SL();
        }

        public void Cj(string value)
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

        public string xJ()
        {
            return client.ST() as string;
        }

        public void CC(string value)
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

        public int xN()
        {
            return client.DA();
        }

        /// <summary>
        /// Sensitivity name table: 0 UNSPECIFIED, 1 PERSONAL, 2 PRIVATE, 3 COMPANY_CONFIDENTIAL.
        /// </summary>
        public string xC()
        {
            try
            {
                int value = xN();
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", ' ', 112));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Ck(int value)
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

        /// <summary>
        /// Parses the sensitivity names back to the codes of xC(). Null and unknown names throw
        /// FpB.
        /// </summary>
        public void CV(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string key = ResultColumn.F<string>(value, 184, '\u0085');
                if (key != null)
                {
                    if (FRC.F<string, string>(key, "UNSPECIFIED", 550, 543))
                    {
                        this.Ck(0);
                        return;
                    }

                    if (FRC.F<string, string>(key, "PERSONAL", 24, 33))
                    {
                        this.Ck(1);
                        return;
                    }

                    if (FRC.F<string, string>(key, "PRIVATE", 1009, 968))
                    {
                        this.Ck(2);
                        return;
                    }

                    if (FRC.F<string, string>(key, "COMPANY_CONFIDENTIAL", 760, 705))
                    {
                        this.Ck(3);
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

        /// <summary>
        /// The following overloads replace the certificate held through YN. Null clears it. The
        /// others build a new RSS from the given parts, so no earlier part is kept.
        /// </summary>
        public void xO()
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

        public void xK()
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

        public void CN(bool flag)
        {
            try
            {
                client.YN(new RSS(flag));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Co(string value)
        {
            try
            {
                client.YN(new RSS(value));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void KF(string value, bool flag)
        {
            try
            {
                client.YN(new RSS(value, flag));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// Each non-null byte array passes through ndF.T before RSS is built. A null array reaches
        /// RSS as null.
        /// </summary>
        public void Ct(byte[] data)
        {
            try
            {
                client.YN(new RSS(data != null ? (byte[])ndF.T<System.Array>(data, 'ˀ', '˺') : null));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Kd(byte[] data, bool flag)
        {
            try
            {
                client.YN(new RSS(data != null ? (byte[])ndF.T<System.Array>(data, '̟', '̥') : null, flag));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// storeType takes the store codes that Le() names, from 0 USER to 17 XMLBLOB.
        /// </summary>
        public void L(int storeType, string store, string password, string subject)
        {
            try
            {
                client.YN(new RSS(storeType, store, password, subject));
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
                client.YN(new RSS(storeType, store, password, subject, flag));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void i(int storeType, string store, string password, byte[] subject)
        {
            try
            {
                client.YN(new RSS(storeType, store, password, subject != null ? (byte[])ndF.T<System.Array>(subject, 'ǁ', 'ǻ') : null));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void B(int storeType, string store, string password, byte[] subject, bool flag)
        {
            try
            {
                client.YN(new RSS(storeType, store, password, subject != null ? (byte[])ndF.T<System.Array>(subject, 'Ĥ', 'Ğ') : null, flag));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void f(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                client.YN(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, 'ŵ', 'ŏ') : null, password, subject));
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
                client.YN(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, 'Ű', 'Ŋ') : null, password, subject, flag));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void v(int storeType, byte[] store, string password, byte[] subject)
        {
            try
            {
                client.YN(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, 'ʕ', 'ʯ') : null, password, subject != null ? (byte[])ndF.T<System.Array>(subject, 'ɾ', 'Ʉ') : null));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void u(int storeType, byte[] store, string password, byte[] subject, bool flag)
        {
            try
            {
                client.YN(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, 'ĩ', 'ē') : null, password, subject != null ? (byte[])ndF.T<System.Array>(subject, 'Ǜ', 'ǡ') : null, flag));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// Reads from the object returned by client.mT(). The three blocks built on mT(), bW() and
        /// mj() have the same members, so a change to one usually needs the same change in the
        /// other two.
        /// </summary>
        public string xg()
        {
            return (string)client.mT().DH();
        }

        public byte[] xH()
        {
            return (byte[])client.mT().S();
        }

        public void CR(byte[] data)
        {
            try
            {
                client.mT().a(data != null ? (byte[])ndF.T<System.Array>(data, '3', '\t') : null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void D(byte[] data, int offset, int count)
        {
            try
            {
                client.mT().a(TextByteUtil.S(data, offset, count));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Cp(string value)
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

        public string xr()
        {
            return client.mT().DR() as string;
        }

        public string LT()
        {
            return client.mT().Dw() as string;
        }

        public void CD(string value)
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

        public string LB()
        {
            return (string)client.mT().Ac();
        }

        public string Lx()
        {
            return client.mT().DP() as string;
        }

        public string LL()
        {
            return client.mT().DI() as string;
        }

        public bool Ld()
        {
            return client.mT().Do();
        }

        public string Lu()
        {
            return client.mT().Dn() as string;
        }

        public string Lv()
        {
            return client.mT().Dl() as string;
        }

        public string LJ()
        {
            return (string)client.mT().Dz();
        }

        public void Cs(string value)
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

        public int LA()
        {
            return client.mT().AF();
        }

        public string LY()
        {
            return (string)client.mT().AD();
        }

        public string Lq()
        {
            return (string)client.mT().AA();
        }

        public byte[] LN()
        {
            return client.mT().J() as byte[];
        }

        public void CB(byte[] data)
        {
            try
            {
                client.mT().O(data != null ? (byte[])ndF.T<System.Array>(data, 'Ɏ', 'ɴ') : null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void v(byte[] data, int offset, int count)
        {
            try
            {
                client.mT().O(TextByteUtil.S(data, offset, count));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void CG(string value)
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

        public string LC()
        {
            return client.mT().P() as string;
        }

        public void Cw(string value)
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

        public int LI()
        {
            return client.mT().Q();
        }

        /// <summary>
        /// Store-type name table with 18 codes, 0 to 17. Cy(), kf() and Vt() use the same list, so
        /// all four must change together.
        /// </summary>
        public string Le()
        {
            try
            {
                int value = LI();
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '˵', 677));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Cf(int value)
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

        /// <summary>
        /// Null is rejected before lookup. A name outside the 18-entry table throws FpB, and the
        /// store type stays unchanged.
        /// </summary>
        public void Cy(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (ResultColumn.F<string>(value, 62, '\u0003'))
                {
                    case "USER":
                        Cf(0);
                        break;
                    case "MACHINE":
                        Cf(1);
                        break;
                    case "PFXFILE":
                        Cf(2);
                        break;
                    case "PFXBLOB":
                        Cf(3);
                        break;
                    case "JKSFILE":
                        Cf(4);
                        break;
                    case "JKSBLOB":
                        Cf(5);
                        break;
                    case "PEMKEY_FILE":
                        Cf(6);
                        break;
                    case "PEMKEY_BLOB":
                        Cf(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        Cf(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        Cf(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        Cf(10);
                        break;
                    case "P7BFILE":
                        Cf(11);
                        break;
                    case "P7BBLOB":
                        Cf(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        Cf(13);
                        break;
                    case "PPKFILE":
                        Cf(14);
                        break;
                    case "PPKBLOB":
                        Cf(15);
                        break;
                    case "XMLFILE":
                        Cf(16);
                        break;
                    case "XMLBLOB":
                        Cf(17);
                        break;
                    default:
                        throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ř', 367));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string LW()
        {
            return client.mT().DG() as string;
        }

        public void CE(string value)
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

        public string LM()
        {
            return client.mT().Du() as string;
        }

        public string Lp()
        {
            return (string)client.mT().Au();
        }

        public string LO()
        {
            return client.mT().AX() as string;
        }

        public string LK()
        {
            return client.mT().Ae() as string;
        }

        public string Lg()
        {
            return client.mT().AK() as string;
        }

        public void Ca(string value)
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

        public int Ls()
        {
            return client.mT().Aw();
        }

        public void CM(int value)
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

        public string LH()
        {
            return client.mT().Ay() as string;
        }

        /// <summary>
        /// Same overload family as YN above, but it targets the certificate set through dW. Null
        /// clears it.
        /// </summary>
        public void LF()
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

        public void Lr()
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

        public void Ch(bool flag)
        {
            try
            {
                client.dW(new RSS(flag));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void CQ(string value)
        {
            try
            {
                client.dW(new RSS(value));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Ko(string value, bool flag)
        {
            try
            {
                client.dW(new RSS(value, flag));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void CU(byte[] data)
        {
            try
            {
                client.dW(new RSS(data != null ? (byte[])ndF.T<System.Array>(data, '˪', 'ː') : null));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void KY(byte[] data, bool flag)
        {
            try
            {
                client.dW(new RSS(data != null ? (byte[])ndF.T<System.Array>(data, 'ʗ', 'ʭ') : null, flag));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void y(int storeType, string store, string password, string subject)
        {
            try
            {
                client.dW(new RSS(storeType, store, password, subject));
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
                client.dW(new RSS(storeType, store, password, subject, flag));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void P(int storeType, string store, string password, byte[] subject)
        {
            try
            {
                client.dW(new RSS(storeType, store, password, subject != null ? (byte[])ndF.T<System.Array>(subject, '¡', '\u009B') : null));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void J(int storeType, string store, string password, byte[] subject, bool flag)
        {
            try
            {
                client.dW(new RSS(storeType, store, password, subject != null ? (byte[])ndF.T<System.Array>(subject, 'r', 'H') : null, flag));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void r(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                client.dW(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, 'z', '@') : null, password, subject));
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
                client.dW(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, 'ċ', 'ı') : null, password, subject, flag));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void m(int storeType, byte[] store, string password, byte[] subject)
        {
            try
            {
                client.dW(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, 'ʔ', 'ʮ') : null, password, subject != null ? (byte[])ndF.T<System.Array>(subject, 'ɜ', 'ɦ') : null));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void C(int storeType, byte[] store, string password, byte[] subject, bool flag)
        {
            try
            {
                client.dW(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, '̓', '\u0379') : null, password, subject != null ? (byte[])ndF.T<System.Array>(subject, 'ǌ', 'Ƕ') : null, flag));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// Reads from client.bW(). It mirrors the members built on mT().
        /// </summary>
        public string Lz()
        {
            return client.bW().DH() as string;
        }

        public byte[] dT()
        {
            return client.bW().S() as byte[];
        }

        public void Cx(byte[] data)
        {
            try
            {
                client.bW().a(data != null ? (byte[])ndF.T<System.Array>(data, 'Ĳ', 'Ĉ') : null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void T(byte[] data, int offset, int count)
        {
            try
            {
                client.bW().a(TextByteUtil.S(data, offset, count));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Cz(string value)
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

        public string dB()
        {
            return client.bW().DR() as string;
        }

        public string dx()
        {
            return client.bW().Dw() as string;
        }

        public void ki(string value)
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

        public string dL()
        {
            return client.bW().Ac() as string;
        }

        public string dd()
        {
            return client.bW().DP() as string;
        }

        public string du()
        {
            return (string)client.bW().DI();
        }

        public bool dv()
        {
            return client.bW().Do();
        }

        public string dJ()
        {
            return (string)client.bW().Dn();
        }

        public string dA()
        {
            return (string)client.bW().Dl();
        }

        public string dY()
        {
            return client.bW().Dz() as string;
        }

        public void kC(string value)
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

        public int dq()
        {
            return client.bW().AF();
        }

        public string dN()
        {
            return client.bW().AD() as string;
        }

        public string dC()
        {
            return client.bW().AA() as string;
        }

        public byte[] dI()
        {
            return (byte[])client.bW().J();
        }

        public void kN(byte[] data)
        {
            try
            {
                client.bW().O(data != null ? (byte[])ndF.T<System.Array>(data, 'ϴ', 'ώ') : null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void X(byte[] data, int offset, int count)
        {
            try
            {
                client.bW().O(TextByteUtil.S(data, offset, count));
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
                client.bW().O(TextByteUtil.HP(value));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string de()
        {
            return client.bW().P() as string;
        }

        public void kB(string value)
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

        public int dW()
        {
            return client.bW().Q();
        }

        public string dM()
        {
            try
            {
                int value = dW();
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'Ƒ', 449));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void kw(int value)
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

        /// <summary>
        /// Same store-type parsing as Cy(), applied to the bW() block.
        /// </summary>
        public void kf(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (ResultColumn.F<string>(value, 912, 'έ'))
                {
                    case "USER":
                        kw(0);
                        break;
                    case "MACHINE":
                        kw(1);
                        break;
                    case "PFXFILE":
                        kw(2);
                        break;
                    case "PFXBLOB":
                        kw(3);
                        break;
                    case "JKSFILE":
                        kw(4);
                        break;
                    case "JKSBLOB":
                        kw(5);
                        break;
                    case "PEMKEY_FILE":
                        kw(6);
                        break;
                    case "PEMKEY_BLOB":
                        kw(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        kw(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        kw(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        kw(10);
                        break;
                    case "P7BFILE":
                        kw(11);
                        break;
                    case "P7BBLOB":
                        kw(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        kw(13);
                        break;
                    case "PPKFILE":
                        kw(14);
                        break;
                    case "PPKBLOB":
                        kw(15);
                        break;
                    case "XMLFILE":
                        kw(16);
                        break;
                    case "XMLBLOB":
                        kw(17);
                        break;
                    default:
                        throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'Ò', 228));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string dp()
        {
            return (string)client.bW().DG();
        }

        public void ky(string value)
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

        public string dO()
        {
            return (string)client.bW().Du();
        }

        public string dK()
        {
            return client.bW().Au() as string;
        }

        public string dg()
        {
            return client.bW().AX() as string;
        }

        public string ds()
        {
            return client.bW().Ae() as string;
        }

        public string dH()
        {
            return client.bW().AK() as string;
        }

        public void kE(string value)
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

        public int dF()
        {
            return client.bW().Aw();
        }

        public void ka(int value)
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

        public string dr()
        {
            return (string)client.bW().Ay();
        }

        public bool dz()
        {
            return client.bZ();
        }

        public void kQ(bool value)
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
        /// Reads from client.mj(). It mirrors the members built on mT() and bW().
        /// </summary>
        public string uT()
        {
            return (string)client.mj().DH();
        }

        public byte[] uB()
        {
            return (byte[])client.mj().S();
        }

        public void Vi(byte[] data)
        {
            try
            {
                client.mj().a(data != null ? (byte[])ndF.T<System.Array>(data, 'ȱ', 'ȋ') : null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void y(byte[] data, int offset, int count)
        {
            try
            {
                client.mj().a(TextByteUtil.S(data, offset, count));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Vl(string value)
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

        public string ux()
        {
            return client.mj().DR() as string;
        }

        public string uL()
        {
            return client.mj().Dw() as string;
        }

        public void Vj(string value)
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

        public string ud()
        {
            return client.mj().Ac() as string;
        }

        public string uu()
        {
            return client.mj().DP() as string;
        }

        public string uv()
        {
            return client.mj().DI() as string;
        }

        public bool uJ()
        {
            return client.mj().Do();
        }

        public string uA()
        {
            return (string)client.mj().Dn();
        }

        public string uY()
        {
            return client.mj().Dl() as string;
        }

        public string uq()
        {
            return client.mj().Dz() as string;
        }

        public void VC(string value)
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

        public int uN()
        {
            return client.mj().AF();
        }

        public string uC()
        {
            return client.mj().AD() as string;
        }

        public string uI()
        {
            return (string)client.mj().AA();
        }

        public byte[] ue()
        {
            return (byte[])client.mj().J();
        }

        public void Vk(byte[] data)
        {
            try
            {
                client.mj().O(data != null ? (byte[])ndF.T<System.Array>(data, 'ɴ', 'Ɏ') : null);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void N(byte[] data, int offset, int count)
        {
            try
            {
                client.mj().O(TextByteUtil.S(data, offset, count));
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void VV(string value)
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

        public string uW()
        {
            return (string)client.mj().P();
        }

        public void VN(string value)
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

        public int uM()
        {
            return client.mj().Q();
        }

        public string up()
        {
            try
            {
                int value = this.uM();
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '̫', 891));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Vo(int value)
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

        /// <summary>
        /// Same store-type parsing as Cy(), applied to the mj() block.
        /// </summary>
        public void Vt(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                switch (ResultColumn.F<string>(value, 900, 'ι'))
                {
                    case "USER":
                        Vo(0);
                        break;
                    case "MACHINE":
                        Vo(1);
                        break;
                    case "PFXFILE":
                        Vo(2);
                        break;
                    case "PFXBLOB":
                        Vo(3);
                        break;
                    case "JKSFILE":
                        Vo(4);
                        break;
                    case "JKSBLOB":
                        Vo(5);
                        break;
                    case "PEMKEY_FILE":
                        Vo(6);
                        break;
                    case "PEMKEY_BLOB":
                        Vo(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        Vo(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        Vo(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        Vo(10);
                        break;
                    case "P7BFILE":
                        Vo(11);
                        break;
                    case "P7BBLOB":
                        Vo(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        Vo(13);
                        break;
                    case "PPKFILE":
                        Vo(14);
                        break;
                    case "PPKBLOB":
                        Vo(15);
                        break;
                    case "XMLFILE":
                        Vo(16);
                        break;
                    case "XMLBLOB":
                        Vo(17);
                        break;
                    default:
                        throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ɞ', 616));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string uO()
        {
            return client.mj().DG() as string;
        }

        public void VR(string value)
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

        public string uK()
        {
            return (string)client.mj().Du();
        }

        public string ug()
        {
            return client.mj().Au() as string;
        }

        public string us()
        {
            return client.mj().AX() as string;
        }

        public string uH()
        {
            return (string)client.mj().Ae();
        }

        public string uF()
        {
            return client.mj().AK() as string;
        }

        public void Vp(string value)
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

        public int ur()
        {
            return client.mj().Aw();
        }

        public void VD(int value)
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

        public string uz()
        {
            return (string)client.mj().Ay();
        }

        public int vT()
        {
            return client.br();
        }

        /// <summary>
        /// TLS mode names: 0 AUTOMATIC, 1 IMPLICIT, 2 EXPLICIT, 3 NONE. The constructor seeds code
        /// 3.
        /// </summary>
        public string vB()
        {
            try
            {
                int value = this.vT();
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
                        throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'ʻ', 747));
                }
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Vs(int value)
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

        /// <summary>
        /// Parses the TLS mode names back to the codes of vB(). Null and unknown names throw FpB.
        /// </summary>
        public void VB(string value)
        {
            try
            {
                if (value == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string key = ResultColumn.F<string>(value, 498, 'Ǐ');
                if (key != null)
                {
                    if (FRC.F<string, string>(key, "AUTOMATIC", 83, 106))
                    {
                        Vs(0);
                        return;
                    }

                    if (FRC.F<string, string>(key, "IMPLICIT", 672, 665))
                    {
                        Vs(1);
                        return;
                    }

                    if (FRC.F<string, string>(key, "EXPLICIT", 5, 60))
                    {
                        Vs(2);
                        return;
                    }

                    if (FRC.F<string, string>(key, "NONE", 441, 384))
                    {
                        Vs(3);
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

        public string vx()
        {
            return (string)client.Sh();
        }

        public void VG(string value)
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

        public int vL()
        {
            return ((RdS)client).H();
        }

        public void Vw(int value)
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

        public string vd()
        {
            return (string)client.Sv();
        }

        public void Vf(string value)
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

        public void Vy(string value)
        {
            try
            {
                client.y(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public string VE(string value)
        {
            try
            {
                return ((ComponentCore)client).m(value) as string;
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void vu()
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

        public void vv()
        {
            try
            {
                ((RLE)client).v();
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void vJ()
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

        public void vA()
        {
            try
            {
                client.u();
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void Va(string value)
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

        public string VM(string value)
        {
            try
            {
                return (string)client.H(value);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        public void vY()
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

        public void vq()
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

        public void vN()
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

        /// <summary>
        /// The stream must be an StreamWrapperBase. Any other Stream fails the cast before the call, and the
        /// InvalidCastException is not wrapped into FpB.
        /// </summary>
        public void Vh(System.IO.Stream stream)
        {
            try
            {
                client.a((StreamWrapperBase)stream);
            }
            catch (CodedException ex)
            {
                throw new FpB(ex);
            }
        }

        /// <summary>
        /// The callbacks below forward to the listener only when one is set. With no listener the
        /// event is dropped and nothing is returned to the client.
        /// </summary>
        public virtual void xd(string text, int code, string description)
        {
            if (listener != null)
            {
                listener.ek(text, code, description);
            }
        }

        public virtual void np(int code)
        {
            if (listener != null)
            {
                listener.ol(code);
            }
        }

        public virtual void IR(int code, string description)
        {
            if (listener != null)
            {
                listener.Rx(code, description);
            }
        }

        public virtual void IY(int code, string text)
        {
            if (listener != null)
            {
                listener.Re(code, text);
            }
        }

        /// <summary>
        /// The accept array is passed by reference, so an element the listener sets is visible to
        /// the caller that raised the event.
        /// </summary>
        public virtual void j(byte[] data, string subject, string issuer, string status, bool[] accept)
        {
            if (listener != null)
            {
                listener.M(data, subject, issuer, status, accept);
            }
        }

        public virtual void nU(string text)
        {
            if (listener != null)
            {
                listener.ox(text);
            }
        }

        public virtual void nW(int code)
        {
            if (listener != null)
            {
                listener.oe(code);
            }
        }

        /// <summary>
        /// Forwards transfer progress: direction, count and percent are passed through unchanged.
        /// </summary>
        public virtual void xj(int direction, long count, int percent)
        {
            if (listener != null)
            {
                listener.et(direction, count, percent);
            }
        }
    }
}
