namespace kwo170n {
    /// <summary>
    /// This class keeps one inner component, which it creates and owns, and an optional listener
    /// that receives its events. Setters and actions rethrow the component's CodedException errors wrapped in
    /// FpB. Plain getters do not catch, so their errors reach the caller unchanged.
    /// </summary>
    internal class EYw : EYj, Ewa, System.IDisposable {
        /// <summary>
        /// These public constants come in three runs that each start at 0: R through k for 0 to 4,
        /// c through q for 0 to 4, and o through fdu for 0 to 3. Renumbering any of them changes
        /// what callers pass as codes.
        /// </summary>
        public const int R = 0;
        public const int fdp = 1;
        public const int fdq = 2;
        public const int fdr = 3;
        public const int k = 4;
        public const int c = 0;
        public const int fds = 1;
        public const int W = 2;
        public const int fdt = 3;
        public const int q = 4;
        public const int o = 0;
        public const int G = 1;
        public const int e = 2;
        public const int fdu = 3;
        /// <summary>
        /// This holds the inner component in field f and the listener in field Q. Every member
        /// reaches the component through f.
        /// </summary>
        private E.A state;
        /// <summary>
        /// With this constructor no listener is set, so events raised before J is called are
        /// dropped.
        /// </summary>
        public EYw() : this((IXmppEvents)null) {
        }
        /// <summary>
        /// The sink may be null. Every event forwarder checks Q before use, so a null sink only
        /// means events are ignored.
        /// </summary>
        public EYw(IXmppEvents sink) {
            this.state = new E.A();
            // f is cleared before the try block so that a failed creation leaves a known null, not
            // a stale reference.
            this.state.f = null;
            this.state.Q = sink;
            // The defaults are applied in this order right after the component is built. Because
            // an CodedException is caught and swallowed, this constructor never fails with CodedException. Any defaults
            // after the failing call are simply not applied.
            try {
                // The component gets this object twice, so this object serves as both of the roles
                // the constructor takes. Events therefore come back through the virtual forwarders
                // at the end of this class.
                this.state.f = new RaH(this, this);
                this.state.f.w("");
                this.state.f.lC("*");
                // The default port is 5222; SA reads it back and ii changes it.
                this.state.f.lB(5222);
                this.state.f.lD("");
                this.state.f.jC("");
                this.state.f.ji("");
                this.state.f.lw("");
                this.state.f.f("");
                this.state.f.y("IP*Works! XMPP Agent");
                this.state.f.B("");
                // The default of 3 shows as "NONE" in jj, because case 3 of that mapping is
                // "NONE".
                this.state.f.YX(3);
                // The default is 60; Cn changes it later.
                this.state.f.de(60);
                this.state.f.N("");
                this.state.f.D("");
            } catch (CodedException) {
            }
        }
        /// <summary>
        /// Dispose can be called more than once: f is set to null after the first call, and later
        /// calls find nothing to dispose. After that, every other member dereferences a null f and
        /// throws NullReferenceException, which is not wrapped in FpB.
        /// </summary>
        public void Dispose() {
            if (this.state.f != null) {
                this.state.f.Dispose();
                this.state.f = null;
            }
        }
        /// <summary>
        /// The listener can be replaced or cleared at any time. Forwarders read Q on each event, so
        /// the change applies to the next event raised.
        /// </summary>
        public void J(IXmppEvents sink) {
            this.state.Q = sink;
        }
        public string S() {
            return this.state.f.w();
        }
        /// <summary>
        /// This is the only setter for the value that the constructor cleared with an empty string;
        /// S reads it back.
        /// </summary>
        public void i(string value) {
            try {
                this.state.f.w(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string D() {
            return this.state.f.Kj();
        }
        public void P(string value) {
            try {
                this.state.f.lC(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// This is the number of entries in the component's list that the index-based members below
        /// read.
        /// </summary>
        public int v() {
            return aR.O<System.Collections.ArrayList>(this.state.f.KA(), 'Œ', 'ķ');
        }
        /// <summary>
        /// The index must fall within the count from v. What an out-of-range index does depends on
        /// the helper, and it is not caught here.
        /// </summary>
        public string C(int index) {
            return ((Raw)MM.E<System.Collections.ArrayList>(this.state.f.KA(), index, 947, 957)).N();
        }
        /// <summary>
        /// This writes into an existing entry of the list. No entry is added, so the index must
        /// already exist.
        /// </summary>
        public void K(int index, string value) {
            try {
                ((Raw)MM.E<System.Collections.ArrayList>(this.state.f.KA(), index, 621, 611)).y(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string H(int index) {
            return ((Raw)MM.E<System.Collections.ArrayList>(this.state.f.KA(), index, 23, 25)).H();
        }
        public string E(int index) {
            return ((Raw)MM.E<System.Collections.ArrayList>(this.state.f.KA(), index, 899, 909)).B();
        }
        public void m(int index, string value) {
            try {
                ((Raw)MM.E<System.Collections.ArrayList>(this.state.f.KA(), index, 400, 414)).P(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string g(int index) {
            return ((Raw)MM.E<System.Collections.ArrayList>(this.state.f.KA(), index, 745, 743)).O();
        }
        public int X(int index) {
            return ((Raw)MM.E<System.Collections.ArrayList>(this.state.f.KA(), index, 273, 287)).E();
        }
        public bool T() {
            return this.state.f.mI();
        }
        public void D(bool value) {
            try {
                this.state.f.jf(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// Passing null to Fe clears the current setting rather than setting an empty one; y below
        /// installs a new default RLg instead.
        /// </summary>
        public void X() {
            try {
                this.state.f.Fe(null);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void y() {
            try {
                this.state.f.Fe(new RLg());
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public bool N() {
            return this.state.f.mN().S();
        }
        public void a(bool value) {
            try {
                this.state.f.mN().w(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int L() {
            return this.state.f.mN().m();
        }
        /// <summary>
        /// The number-to-name mapping must stay in step with v(string) below: 0 NONE, 1 TUNNEL, 2
        /// SOCKS4, 3 SOCKS5. For example, L() returning 2 gives "SOCKS4".
        /// </summary>
        public string u() {
            try {
                int value = this.L();
                switch (value) {
                case 0:
                    return "NONE";
                case 1:
                    return "TUNNEL";
                case 2:
                    return "SOCKS4";
                case 3:
                    return "SOCKS5";
                // An unknown code is raised as CodedException inside the try, so the caller sees it wrapped
                // in FpB like any other component error.
                default:
                    throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'c', 51));
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void u(int value) {
            try {
                this.state.f.mN().v(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// This is the reverse of u(): it parses the name and stores its code through u(int). Null
        /// is rejected up front, before the string is passed to ResultColumn.F.
        /// </summary>
        public void v(string value) {
            try {
                if (value == null) {
                    throw new CodedException("The Enum string value can't be null.");
                }
                // The switch compares the result of ResultColumn.F, not the raw value, so the accepted
                // spellings depend on that helper. The error message still quotes the caller's
                // original text.
                switch (ResultColumn.F<string>(value, 479, 'Ǣ')) {
                case "NONE":
                    u(0);
                    break;
                case "TUNNEL":
                    u(1);
                    break;
                case "SOCKS4":
                    u(2);
                    break;
                case "SOCKS5":
                    u(3);
                    break;
                // The name is checked against the same four entries as u(). A name added to only
                // one of the two switches would not round-trip.
                default:
                    throw new CodedException("The Enum string value '" + value + "' is invalid.");
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string m() {
            return this.state.f.mN().D();
        }
        public void m(string value) {
            try {
                this.state.f.mN().u(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string SR() {
            return this.state.f.mN().B();
        }
        public void S(string value) {
            try {
                this.state.f.mN().X(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int SS() {
            return this.state.f.mN().y();
        }
        public void Z(int value) {
            try {
                this.state.f.mN().S(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string SD() {
            return this.state.f.mN().C();
        }
        public void iJ(string value) {
            try {
                this.state.f.mN().g(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int SA() {
            return this.state.f.Kd();
        }
        public void ii(int value) {
            try {
                this.state.f.lB(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Sk() {
            return this.state.f.KF();
        }
        public void iP(string value) {
            try {
                this.state.f.lD(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Sc() {
            return this.state.f.Kg();
        }
        public void iC(string value) {
            try {
                this.state.f.jC(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Sj() {
            return this.state.f.Kt();
        }
        public void iH(string value) {
            try {
                this.state.f.ji(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string SW() {
            return this.state.f.bo();
        }
        public void it(string value) {
            try {
                this.state.f.dn(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Sv() {
            return this.state.f.Kh();
        }
        public void iE(string value) {
            try {
                this.state.f.lQ(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Sq() {
            return this.state.f.Ko();
        }
        public void ig(string value) {
            try {
                this.state.f.lw(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string So() {
            return this.state.f.KM();
        }
        public void il(string value) {
            try {
                this.state.f.ly(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string SG() {
            return this.state.f.KS();
        }
        public void ik(string value) {
            try {
                this.state.f.la(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Se() {
            return this.state.f.KY();
        }
        public void iF(string value) {
            try {
                this.state.f.lf(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int ST() {
            return this.state.f.KX();
        }
        public string SX() {
            try {
                int value = this.ST();
                switch (value) {
                case 0:
                    return "NORMAL";
                case 1:
                    return "CHAT";
                case 2:
                    return "GROUP_CHAT";
                case 3:
                    return "HEADLINE";
                case 4:
                    return "ERROR";
                default:
                    throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'ʔ', 708));
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void iX(int value) {
            try {
                this.state.f.lE(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void @in(string value) {
            try {
                if (value == null) {
                    throw new CodedException("The Enum string value can't be null.");
                }
                switch (ResultColumn.F<string>(value, 712, '˵')) {
                case "NORMAL":
                    this.iX(0);
                    break;
                case "CHAT":
                    this.iX(1);
                    break;
                case "GROUP_CHAT":
                    this.iX(2);
                    break;
                case "HEADLINE":
                    this.iX(3);
                    break;
                case "ERROR":
                    this.iX(4);
                    break;
                default:
                    throw new CodedException("The Enum string value '" + value + "' is invalid.");
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Sy() {
            return this.state.f.Q();
        }
        public void iD(string value) {
            try {
                this.state.f.f(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int SN() {
            return this.state.f.Z();
        }
        /// <summary>
        /// The mapping is 0 OFFLINE, 1 CHAT, 2 AWAY, 3 XA, 4 DND, and it must match iR below.
        /// "CHAT" appears here and in SX, but with separate codes in separate fields.
        /// </summary>
        public string SL() {
            try {
                int value = SN();
                switch (value) {
                case 0:
                    return "OFFLINE";
                case 1:
                    return "CHAT";
                case 2:
                    return "AWAY";
                case 3:
                    return "XA";
                case 4:
                    return "DND";
                default:
                    throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'ƒ', 450));
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void ia(int value) {
            try {
                this.state.f.a(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// This reverses SL. For example, "XA" stores 3 through ia.
        /// </summary>
        public void iR(string value) {
            try {
                if (value == null) {
                    throw new CodedException("The Enum string value can't be null.");
                }
                switch (ResultColumn.F<string>(value, 592, 'ɭ')) {
                case "OFFLINE":
                    this.ia(0);
                    break;
                case "CHAT":
                    this.ia(1);
                    break;
                case "AWAY":
                    this.ia(2);
                    break;
                case "XA":
                    this.ia(3);
                    break;
                case "DND":
                    this.ia(4);
                    break;
                default:
                    throw new CodedException("The Enum string value '" + value + "' is invalid.");
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Su() {
            return this.state.f.r();
        }
        public void iY(string value) {
            try {
                this.state.f.y(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Sh() {
            return this.state.f.g();
        }
        public void iu(string value) {
            try {
                this.state.f.B(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// A null RSS clears this slot. Sb stores an empty RSS object instead, which is a different
        /// state from clearing it.
        /// </summary>
        public void SF() {
            try {
                this.state.f.YN(null);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Sb() {
            try {
                this.state.f.YN(new RSS());
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// The overloads from here on each build a new RSS from their arguments and replace the
        /// whole slot. None of them changes an RSS that is already there.
        /// </summary>
        public void io(bool flag) {
            try {
                this.state.f.YN(new RSS(flag));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void iv(string encoded) {
            try {
                this.state.f.YN(new RSS(encoded));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void f(string encoded, bool flag) {
            try {
                this.state.f.YN(new RSS(encoded, flag));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// A null array passes to RSS as null without going through ndF.T. Only non-null arrays are
        /// run through that helper first.
        /// </summary>
        public void iq(byte[] encoded) {
            try {
                this.state.f.YN(new RSS(encoded != null ? (byte[])ndF.T<System.Array>(encoded, '˷', 'ˍ') : null));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void C(byte[] encoded, bool flag) {
            try {
                this.state.f.YN(new RSS(encoded != null ? (byte[])ndF.T<System.Array>(encoded, 'z', '@') : null, flag));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// The storeType value uses the codes listed in DT: 0 USER through 17 XMLBLOB.
        /// </summary>
        public void f(int storeType, string store, string password, string subject) {
            try {
                this.state.f.YN(new RSS(storeType, store, password, subject));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void f(int storeType, string store, string password, string subject, bool flag) {
            try {
                this.state.f.YN(new RSS(storeType, store, password, subject, flag));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Q(int storeType, string store, string password, byte[] encoded) {
            try {
                this.state.f.YN(new RSS(storeType, store, password, encoded != null ? (byte[])ndF.T<System.Array>(encoded, 'ϼ', 'φ') : null));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Q(int storeType, string store, string password, byte[] encoded, bool flag) {
            try {
                this.state.f.YN(new RSS(storeType, store, password, encoded != null ? (byte[])ndF.T<System.Array>(encoded, 'ŉ', 'ų') : null, flag));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// In this group the store itself is given as bytes rather than as a path or name. The same
        /// null rule applies: a null store is passed on as null.
        /// </summary>
        public void v(int storeType, byte[] store, string password, string subject) {
            try {
                this.state.f.YN(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, 'Ɠ', 'Ʃ') : null, password, subject));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void v(int storeType, byte[] store, string password, string subject, bool flag) {
            try {
                this.state.f.YN(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, 'Ƈ', 'ƽ') : null, password, subject, flag));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// A non-null store and a non-null encoded array each go through ndF.T on their own. A null
        /// in one does not affect the other.
        /// </summary>
        public void N(int storeType, byte[] store, string password, byte[] encoded) {
            try {
                this.state.f.YN(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, '4', '\u000E') : null, password, encoded != null ? (byte[])ndF.T<System.Array>(encoded, '̰', '̊') : null));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void N(int storeType, byte[] store, string password, byte[] encoded, bool flag) {
            try {
                this.state.f.YN(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, 'ħ', 'ĝ') : null, password, encoded != null ? (byte[])ndF.T<System.Array>(encoded, 'ã', 'Ù') : null, flag));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// The members from here to Db read and write the object returned by mT(). They reach it
        /// again on every call rather than keeping a reference, so any replacement made through YN
        /// is seen on the next access.
        /// </summary>
        public string Sm() {
            return this.state.f.mT().DH();
        }
        public byte[] Sp() {
            return this.state.f.mT().S();
        }
        public void iW(byte[] value) {
            try {
                this.state.f.mT().a(value != null ? (byte[])ndF.T<System.Array>(value, 'ƿ', 'ƅ') : null);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// Only the given range of data, from offset for count bytes, is taken, through TextByteUtil.S.
        /// Range checking depends on that helper; any CodedException it raises is wrapped.
        /// </summary>
        public void K(byte[] data, int offset, int count) {
            try {
                this.state.f.mT().a(TextByteUtil.S(data, offset, count));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// The string form goes through TextByteUtil.HP before it is stored, so this, iW and the range
        /// overload all end in the same setter, a.
        /// </summary>
        public void im(string value) {
            try {
                this.state.f.mT().a(TextByteUtil.HP(value));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string SI() {
            return this.state.f.mT().DR();
        }
        public string Sz() {
            return this.state.f.mT().Dw();
        }
        public void ib(string value) {
            try {
                this.state.f.mT().r(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string DR() {
            return this.state.f.mT().Ac();
        }
        public string DS() {
            return this.state.f.mT().DP();
        }
        public string DD() {
            return this.state.f.mT().DI();
        }
        public bool DA() {
            return this.state.f.mT().Do();
        }
        public string Dk() {
            return this.state.f.mT().Dn();
        }
        public string Dc() {
            return this.state.f.mT().Dl();
        }
        public string Dj() {
            return this.state.f.mT().Dz();
        }
        public void iS(string value) {
            try {
                this.state.f.mT().L(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int DW() {
            return this.state.f.mT().AF();
        }
        public string Dv() {
            return this.state.f.mT().AD();
        }
        public string Dq() {
            return this.state.f.mT().AA();
        }
        public byte[] Do() {
            return this.state.f.mT().J();
        }
        public void iZ(byte[] value) {
            try {
                this.state.f.mT().O(value != null ? (byte[])ndF.T<System.Array>(value, 'Ü', 'æ') : null);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// This has the same range rule as the other byte-range overloads, but it targets the
        /// second byte setter, O, of the same object.
        /// </summary>
        public void u(byte[] data, int offset, int count) {
            try {
                this.state.f.mT().O(TextByteUtil.S(data, offset, count));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void PJ(string value) {
            try {
                this.state.f.mT().O(TextByteUtil.HP(value));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string DG() {
            return this.state.f.mT().P();
        }
        public void Pi(string value) {
            try {
                this.state.f.mT().g(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int De() {
            return this.state.f.mT().Q();
        }
        /// <summary>
        /// The 18 names map to codes 0 to 17 in the order shown. They must stay in step with PC and
        /// with the copies in Ay and cN, because storeType arguments elsewhere use the same codes.
        /// For example, 2 gives "PFXFILE" and 17 gives "XMLBLOB".
        /// </summary>
        public string DT() {
            try {
                int value = De();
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
                    throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '\u0012', 66));
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void PP(int value) {
            try {
                this.state.f.mT().H(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// This reverses DT. For example, "PEMKEY_BLOB" stores 7 through PP.
        /// </summary>
        public void PC(string value) {
            try {
                if (value == null) {
                    throw new CodedException("The Enum string value can't be null.");
                }
                switch (ResultColumn.F<string>(value, 804, '̙')) {
                case "USER":
                    PP(0);
                    break;
                case "MACHINE":
                    PP(1);
                    break;
                case "PFXFILE":
                    PP(2);
                    break;
                case "PFXBLOB":
                    PP(3);
                    break;
                case "JKSFILE":
                    PP(4);
                    break;
                case "JKSBLOB":
                    PP(5);
                    break;
                case "PEMKEY_FILE":
                    PP(6);
                    break;
                case "PEMKEY_BLOB":
                    PP(7);
                    break;
                case "PUBLIC_KEY_FILE":
                    PP(8);
                    break;
                case "PUBLIC_KEY_BLOB":
                    PP(9);
                    break;
                case "SSHPUBLIC_KEY_BLOB":
                    PP(10);
                    break;
                case "P7BFILE":
                    PP(11);
                    break;
                case "P7BBLOB":
                    PP(12);
                    break;
                case "SSHPUBLIC_KEY_FILE":
                    PP(13);
                    break;
                case "PPKFILE":
                    PP(14);
                    break;
                case "PPKBLOB":
                    PP(15);
                    break;
                case "XMLFILE":
                    PP(16);
                    break;
                case "XMLBLOB":
                    PP(17);
                    break;
                // Unlike the shorter parsers, this message is built through RvB.J rather than by
                // string concatenation. It is still raised as CodedException and wrapped.
                default:
                    throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'Ψ', 926));
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string DX() {
            return this.state.f.mT().DG();
        }
        public void PH(string value) {
            try {
                this.state.f.mT().J(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Dy() {
            return this.state.f.mT().Du();
        }
        public string DN() {
            return this.state.f.mT().Au();
        }
        public string DL() {
            return this.state.f.mT().AX();
        }
        public string Du() {
            return this.state.f.mT().Ae();
        }
        public string Dh() {
            return this.state.f.mT().AK();
        }
        public void Pt(string value) {
            try {
                this.state.f.mT().Z(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int DF() {
            return this.state.f.mT().Aw();
        }
        public void PE(int value) {
            try {
                this.state.f.mT().HK(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Db() {
            return this.state.f.mT().Ay();
        }
        /// <summary>
        /// This is the second certificate slot. It works like the YN group above, but every
        /// overload replaces the RSS through dW. Null clears the slot.
        /// </summary>
        public void Dm() {
            try {
                this.state.f.dW(null);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Dp() {
            try {
                this.state.f.dW(new RSS());
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Pg(bool flag) {
            try {
                this.state.f.dW(new RSS(flag));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Pl(string encoded) {
            try {
                this.state.f.dW(new RSS(encoded));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void S(string encoded, bool flag) {
            try {
                this.state.f.dW(new RSS(encoded, flag));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Pk(byte[] encoded) {
            try {
                this.state.f.dW(new RSS(encoded != null ? (byte[])ndF.T<System.Array>(encoded, 'ɇ', 'ɽ') : null));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void v(byte[] encoded, bool flag) {
            try {
                this.state.f.dW(new RSS(encoded != null ? (byte[])ndF.T<System.Array>(encoded, '&', '\u001C') : null, flag));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// The overloads here use the same argument patterns and null rules as the YN group, and
        /// the same storeType codes.
        /// </summary>
        public void m(int storeType, string store, string password, string subject) {
            try {
                this.state.f.dW(new RSS(storeType, store, password, subject));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void m(int storeType, string store, string password, string subject, bool flag) {
            try {
                this.state.f.dW(new RSS(storeType, store, password, subject, flag));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void r(int storeType, string store, string password, byte[] encoded) {
            try {
                this.state.f.dW(new RSS(storeType, store, password, encoded != null ? (byte[])ndF.T<System.Array>(encoded, 'ɍ', 'ɷ') : null));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void r(int storeType, string store, string password, byte[] encoded, bool flag) {
            try {
                this.state.f.dW(new RSS(storeType, store, password, encoded != null ? (byte[])ndF.T<System.Array>(encoded, 'û', 'Á') : null, flag));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void w(int storeType, byte[] store, string password, string subject) {
            try {
                this.state.f.dW(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, '˼', 'ˆ') : null, password, subject));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void w(int storeType, byte[] store, string password, string subject, bool flag) {
            try {
                this.state.f.dW(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, 'Ė', 'Ĭ') : null, password, subject, flag));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void T(int storeType, byte[] store, string password, byte[] encoded) {
            try {
                this.state.f.dW(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, 'İ', 'Ċ') : null, password, encoded != null ? (byte[])ndF.T<System.Array>(encoded, 'Û', 'á') : null));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void T(int storeType, byte[] store, string password, byte[] encoded, bool flag) {
            try {
                this.state.f.dW(new RSS(storeType, store != null ? (byte[])ndF.T<System.Array>(store, 'ä', 'Þ') : null, password, encoded != null ? (byte[])ndF.T<System.Array>(encoded, '̰', '̊') : null, flag));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// The members from here to Ap mirror the mT group, but on the object returned by bW(). A
        /// change here does not touch mT's object.
        /// </summary>
        public string DI() {
            return this.state.f.bW().DH();
        }
        public byte[] Dz() {
            return this.state.f.bW().S();
        }
        public void PF(byte[] value) {
            try {
                this.state.f.bW().a(value != null ? (byte[])ndF.T<System.Array>(value, '̳', '̉') : null);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void X(byte[] data, int offset, int count) {
            try {
                this.state.f.bW().a(TextByteUtil.S(data, offset, count));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void PX(string value) {
            try {
                this.state.f.bW().a(TextByteUtil.HP(value));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string AR() {
            return this.state.f.bW().DR();
        }
        public string AS() {
            return this.state.f.bW().Dw();
        }
        public void Pn(string value) {
            try {
                this.state.f.bW().r(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string AD() {
            return this.state.f.bW().Ac();
        }
        public string AA() {
            return this.state.f.bW().DP();
        }
        public string Ak() {
            return this.state.f.bW().DI();
        }
        public bool Ac() {
            return this.state.f.bW().Do();
        }
        public string Aj() {
            return this.state.f.bW().Dn();
        }
        public string AW() {
            return this.state.f.bW().Dl();
        }
        public string Av() {
            return this.state.f.bW().Dz();
        }
        public void PD(string value) {
            try {
                this.state.f.bW().L(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int Aq() {
            return this.state.f.bW().AF();
        }
        public string Ao() {
            return this.state.f.bW().AD();
        }
        public string AG() {
            return this.state.f.bW().AA();
        }
        public byte[] Ae() {
            return this.state.f.bW().J();
        }
        public void Pa(byte[] value) {
            try {
                this.state.f.bW().O(value != null ? (byte[])ndF.T<System.Array>(value, 'ȑ', 'ȫ') : null);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void S(byte[] data, int offset, int count) {
            try {
                this.state.f.bW().O(TextByteUtil.S(data, offset, count));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void PR(string value) {
            try {
                this.state.f.bW().O(TextByteUtil.HP(value));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string AT() {
            return this.state.f.bW().P();
        }
        public void PY(string value) {
            try {
                this.state.f.bW().g(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int AX() {
            return this.state.f.bW().Q();
        }
        /// <summary>
        /// This is the same code-to-name table as DT, applied to bW's type code. All three copies
        /// of the table have to change together.
        /// </summary>
        public string Ay() {
            try {
                int value = AX();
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
                    throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", 'Υ', 1013));
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Pu(int value) {
            try {
                this.state.f.bW().H(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// This reverses Ay, using the same 18 names and codes as PC.
        /// </summary>
        public void Po(string value) {
            try {
                if (value == null) {
                    throw new CodedException("The Enum string value can't be null.");
                }
                switch (ResultColumn.F<string>(value, 376, 'Ņ')) {
                case "USER":
                    Pu(0);
                    break;
                case "MACHINE":
                    Pu(1);
                    break;
                case "PFXFILE":
                    Pu(2);
                    break;
                case "PFXBLOB":
                    Pu(3);
                    break;
                case "JKSFILE":
                    Pu(4);
                    break;
                case "JKSBLOB":
                    Pu(5);
                    break;
                case "PEMKEY_FILE":
                    Pu(6);
                    break;
                case "PEMKEY_BLOB":
                    Pu(7);
                    break;
                case "PUBLIC_KEY_FILE":
                    Pu(8);
                    break;
                case "PUBLIC_KEY_BLOB":
                    Pu(9);
                    break;
                case "SSHPUBLIC_KEY_BLOB":
                    Pu(10);
                    break;
                case "P7BFILE":
                    Pu(11);
                    break;
                case "P7BBLOB":
                    Pu(12);
                    break;
                case "SSHPUBLIC_KEY_FILE":
                    Pu(13);
                    break;
                case "PPKFILE":
                    Pu(14);
                    break;
                case "PPKBLOB":
                    Pu(15);
                    break;
                case "XMLFILE":
                    Pu(16);
                    break;
                case "XMLBLOB":
                    Pu(17);
                    break;
                default:
                    throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ʒ', 676));
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string AN() {
            return this.state.f.bW().DG();
        }
        public void Pv(string value) {
            try {
                this.state.f.bW().J(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string AL() {
            return this.state.f.bW().Du();
        }
        public string Au() {
            return this.state.f.bW().Au();
        }
        public string Ah() {
            return this.state.f.bW().AX();
        }
        public string AF() {
            return this.state.f.bW().Ae();
        }
        public string Ab() {
            return this.state.f.bW().AK();
        }
        public void Pq(string value) {
            try {
                this.state.f.bW().Z(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int Am() {
            return this.state.f.bW().Aw();
        }
        public void PW(int value) {
            try {
                this.state.f.bW().HK(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Ap() {
            return this.state.f.bW().Ay();
        }
        public bool AI() {
            return this.state.f.bZ();
        }
        public void Pm(bool value) {
            try {
                this.state.f.YD(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// The members from here to jk mirror the mT and bW groups, but on the object returned by
        /// mj().
        /// </summary>
        public string Az() {
            return this.state.f.mj().DH();
        }
        public byte[] kS() {
            return this.state.f.mj().S();
        }
        public void Pb(byte[] value) {
            try {
                this.state.f.mj().a(value != null ? (byte[])ndF.T<System.Array>(value, '&', '\u001C') : null);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void v(byte[] data, int offset, int count) {
            try {
                this.state.f.mj().a(TextByteUtil.S(data, offset, count));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void PS(string value) {
            try {
                this.state.f.mj().a(TextByteUtil.HP(value));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string kD() {
            return this.state.f.mj().DR();
        }
        public string kv() {
            return this.state.f.mj().Dw();
        }
        public void PZ(string value) {
            try {
                this.state.f.mj().r(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string kT() {
            return this.state.f.mj().Ac();
        }
        public string kX() {
            return this.state.f.mj().DP();
        }
        public string ky() {
            return this.state.f.mj().DI();
        }
        public bool kN() {
            return this.state.f.mj().Do();
        }
        public string kL() {
            return this.state.f.mj().Dn();
        }
        public string ku() {
            return this.state.f.mj().Dl();
        }
        public string km() {
            return this.state.f.mj().Dz();
        }
        public void CJ(string value) {
            try {
                this.state.f.mj().L(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int cS() {
            return this.state.f.mj().AF();
        }
        public string cD() {
            return this.state.f.mj().AD();
        }
        public string cv() {
            return this.state.f.mj().AA();
        }
        public byte[] cT() {
            return this.state.f.mj().J();
        }
        public void Ci(byte[] value) {
            try {
                this.state.f.mj().O(value != null ? (byte[])ndF.T<System.Array>(value, 'ƺ', 'ƀ') : null);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void g(byte[] data, int offset, int count) {
            try {
                this.state.f.mj().O(TextByteUtil.S(data, offset, count));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void CP(string value) {
            try {
                this.state.f.mj().O(TextByteUtil.HP(value));
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string cX() {
            return this.state.f.mj().P();
        }
        public void CC(string value) {
            try {
                this.state.f.mj().g(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int cy() {
            return this.state.f.mj().Q();
        }
        /// <summary>
        /// This is the third copy of the 0 to 17 store-type table, for mj's type code.
        /// </summary>
        public string cN() {
            try {
                int value = cy();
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
                    throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '̕', 837));
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void CH(int value) {
            try {
                this.state.f.mj().H(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// This reverses cN, using the same name order as the other two store-type parsers.
        /// </summary>
        public void Ct(string value) {
            try {
                if (value == null) {
                    throw new CodedException("The Enum string value can't be null.");
                }
                switch (ResultColumn.F<string>(value, 190, '\u0083')) {
                case "USER":
                    this.CH(0);
                    break;
                case "MACHINE":
                    this.CH(1);
                    break;
                case "PFXFILE":
                    this.CH(2);
                    break;
                case "PFXBLOB":
                    this.CH(3);
                    break;
                case "JKSFILE":
                    this.CH(4);
                    break;
                case "JKSBLOB":
                    this.CH(5);
                    break;
                case "PEMKEY_FILE":
                    this.CH(6);
                    break;
                case "PEMKEY_BLOB":
                    this.CH(7);
                    break;
                case "PUBLIC_KEY_FILE":
                    this.CH(8);
                    break;
                case "PUBLIC_KEY_BLOB":
                    this.CH(9);
                    break;
                case "SSHPUBLIC_KEY_BLOB":
                    this.CH(10);
                    break;
                case "P7BFILE":
                    this.CH(11);
                    break;
                case "P7BBLOB":
                    this.CH(12);
                    break;
                case "SSHPUBLIC_KEY_FILE":
                    this.CH(13);
                    break;
                case "PPKFILE":
                    this.CH(14);
                    break;
                case "PPKBLOB":
                    this.CH(15);
                    break;
                case "XMLFILE":
                    this.CH(16);
                    break;
                case "XMLBLOB":
                    this.CH(17);
                    break;
                default:
                    throw new CodedException(RvB.J<string, string, string>("The Enum string value '", value, "' is invalid.", 'ɲ', 580));
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string cL() {
            return this.state.f.mj().DG();
        }
        public void CE(string value) {
            try {
                this.state.f.mj().J(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string cu() {
            return this.state.f.mj().Du();
        }
        public string cm() {
            return this.state.f.mj().Au();
        }
        public string jR() {
            return this.state.f.mj().AX();
        }
        public string jS() {
            return this.state.f.mj().Ae();
        }
        public string jD() {
            return this.state.f.mj().AK();
        }
        public void Cg(string value) {
            try {
                this.state.f.mj().Z(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public int jA() {
            return this.state.f.mj().Aw();
        }
        public void Cl(int value) {
            try {
                this.state.f.mj().HK(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string jk() {
            return this.state.f.mj().Ay();
        }
        public int jc() {
            return this.state.f.br();
        }
        /// <summary>
        /// The mapping is 0 AUTOMATIC, 1 IMPLICIT, 2 EXPLICIT, 3 NONE, and it must match CF. The
        /// constructor's YX(3) therefore reads back as "NONE".
        /// </summary>
        public string jj() {
            try {
                int value = jc();
                switch (value) {
                case 0:
                    return "AUTOMATIC";
                case 1:
                    return "IMPLICIT";
                case 2:
                    return "EXPLICIT";
                case 3:
                    return "NONE";
                default:
                    throw new CodedException(StringConcatProxy.K<object, object, object>("The Enum value '", value, "' is invalid.", '"', 114));
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Ck(int value) {
            try {
                this.state.f.YX(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// This reverses jj and stores the code through Ck, which sets the same value as the
        /// constructor's YX call.
        /// </summary>
        public void CF(string value) {
            try {
                if (value == null) {
                    throw new CodedException("The Enum string value can't be null.");
                }
                switch (ResultColumn.F<string>(value, 545, 'Ȝ')) {
                case "AUTOMATIC":
                    this.Ck(0);
                    break;
                case "IMPLICIT":
                    this.Ck(1);
                    break;
                case "EXPLICIT":
                    this.Ck(2);
                    break;
                case "NONE":
                    this.Ck(3);
                    break;
                default:
                    throw new CodedException("The Enum string value '" + value + "' is invalid.");
                }
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string jW() {
            return this.state.f.KK();
        }
        public void CX(string value) {
            try {
                this.state.f.li(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// This reads through a cast of the component to RdS. If the component does not have that
        /// type, the cast throws InvalidCastException, which is neither caught nor wrapped here.
        /// </summary>
        public int jv() {
            return ((RdS)this.state.f).H();
        }
        public void Cn(int value) {
            try {
                this.state.f.de(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string jq() {
            return this.state.f.S();
        }
        public void CD(string value) {
            try {
                this.state.f.N(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string jo() {
            return this.state.f.v();
        }
        public void Ca(string value) {
            try {
                this.state.f.D(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// The members from here to L act on the Hashtable returned by K(). The first two take no
        /// try block, so whatever the helpers raise reaches the caller unwrapped.
        /// </summary>
        public void CR(object key) {
            EFX.l<object, System.Collections.Hashtable>(this.state.f.K(), key, 286, 321);
        }
        public void jG() {
            FLS.K<System.Collections.Hashtable>(this.state.f.K(), 948, 963);
        }
        /// <summary>
        /// This stores a new, empty RaY under the key; w below stores one built from two strings.
        /// Neither checks for an existing entry, so what happens on a duplicate key depends on
        /// FSX.T.
        /// </summary>
        public void CY(object key) {
            FSX.T<object, System.Collections.Hashtable, object>(this.state.f.K(), key, new RaY(), 368, 'Ĺ');
        }
        public void w(object key, string first, string second) {
            FSX.T<object, System.Collections.Hashtable, object>(this.state.f.K(), key, new RaY(first, second), 395, 'ǂ');
        }
        /// <summary>
        /// The array size comes from the key count, and the keys are then copied into it. If the
        /// table changes between the two reads, CopyTo can fail or leave the array only partly
        /// filled. An empty table gives an empty array.
        /// </summary>
        public object[] je() {
            object[] keys = new object[EFZ.p<System.Collections.Hashtable>(this.state.f.K(), 768, '͞').Count];
            EFZ.p<System.Collections.Hashtable>(this.state.f.K(), 697, '˧').CopyTo(keys, 0);
            return keys;
        }
        /// <summary>
        /// The lookup result is cast to RaY straight away. A key that is absent, or that maps to
        /// another type, fails at this point and is not wrapped.
        /// </summary>
        public string Cu(object key) {
            return ((RaY)Log10Formatter.S<System.Collections.Hashtable, object>(this.state.f.K(), key, 'ɞ', 616)).m();
        }
        /// <summary>
        /// Only the setter is wrapped in the CodedException catch. The lookup and cast before it still fail
        /// unwrapped when the key is missing.
        /// </summary>
        public void O(object key, string value) {
            try {
                ((RaY)Log10Formatter.S<System.Collections.Hashtable, object>(this.state.f.K(), key, 'ʖ', 672)).Q(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Co(object key) {
            return ((RaY)Log10Formatter.S<System.Collections.Hashtable, object>(this.state.f.K(), key, 'Χ', 913)).N();
        }
        public void L(object key, string value) {
            try {
                ((RaY)Log10Formatter.S<System.Collections.Hashtable, object>(this.state.f.K(), key, '^', 104)).J(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Q(string first, string second, string third) {
            try {
                this.state.f.B(first, second, third);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Cv(string value) {
            try {
                this.state.f.Cj(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Cq(string value) {
            try {
                this.state.f.Co(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void i(int code, string value) {
            try {
                this.state.f.S(code, value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// This call goes through a cast of the component to ComponentCore. A failed cast is not an CodedException, so
        /// it escapes unwrapped.
        /// </summary>
        public string CW(string value) {
            try {
                return ((ComponentCore)this.state.f).m(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void g(string first, string second) {
            try {
                this.state.f.w(first, second);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void jT() {
            try {
                this.state.f.Kr();
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void jX() {
            try {
                this.state.f.tP();
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void jy() {
            try {
                this.state.f.bx();
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Cm(string value) {
            try {
                this.state.f.Ct(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void Cb(string value) {
            try {
                this.state.f.jy(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void CS(string value) {
            try {
                this.state.f.jE(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void r(string first, string second, string third) {
            try {
                this.state.f.L(first, second, third);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void jN() {
            try {
                this.state.f.bp();
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void jL() {
            try {
                this.state.f.jv();
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void CZ(string value) {
            try {
                this.state.f.Ci(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void HJ(string value) {
            try {
                this.state.f.CR(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public string Hi(string value) {
            try {
                return this.state.f.jQ(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// The stream must really be an StreamWrapperBase. Any other Stream fails the cast with
        /// InvalidCastException, which the CodedException catch does not intercept.
        /// </summary>
        public void HP(System.IO.Stream stream) {
            try {
                this.state.f.Cp((StreamWrapperBase)stream);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// The same cast rule as HP applies: only an StreamWrapperBase stream is accepted.
        /// </summary>
        public void B(System.IO.Stream stream, string value) {
            try {
                this.state.f.i((StreamWrapperBase)stream, value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void u(string first, string second) {
            try {
                this.state.f.O(first, second);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void HC(string value) {
            try {
                this.state.f.CC(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void ju() {
            try {
                this.state.f.KZ();
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        public void HH(string value) {
            try {
                this.state.f.Ck(value);
            } catch (CodedException ex) {
                throw new FpB(ex);
            }
        }
        /// <summary>
        /// The component calls back into the members from here to the end through this object. Each
        /// one forwards to the listener unchanged when one is set, and does nothing otherwise. They
        /// are virtual, so a subclass can intercept an event before the listener sees it.
        /// </summary>
        public virtual void oA(int code) {
            if (this.state.Q != null) {
                this.state.Q.oG(code);
            }
        }
        public virtual void IV(int code, string text) {
            if (this.state.Q != null) {
                this.state.Q.Rb(code, text);
            }
        }
        public virtual void eR(string first, int code, string second) {
            if (this.state.Q != null) {
                this.state.Q.eF(first, code, second);
            }
        }
        public virtual void Iz(int code, string text) {
            if (this.state.Q != null) {
                this.state.Q.Rs(code, text);
            }
        }
        public virtual void lx(int code, string first, string second, bool flag) {
            if (this.state.Q != null) {
                this.state.Q.lc(code, first, second, flag);
            }
        }
        public virtual void RA(int code, string text) {
            if (this.state.Q != null) {
                this.state.Q.Rh(code, text);
            }
        }
        /// <summary>
        /// The flags array is passed on as the same reference, so whatever the listener writes into
        /// it is visible to the component after the call.
        /// </summary>
        public virtual void h(string first, string second, string third, string fourth, bool[] flags) {
            if (this.state.Q != null) {
                this.state.Q.lx(first, second, third, fourth, flags);
            }
        }
        public virtual void x(string a1, string a2, string a3, string a4, int code, string a6, string a7, string a8, string a9, string a10) {
            if (this.state.Q != null) {
                this.state.Q.e(a1, a2, a3, a4, code, a6, a7, a8, a9, a10);
            }
        }
        public virtual void Rl(int code, string text) {
            if (this.state.Q != null) {
                this.state.Q.RM(code, text);
            }
        }
        public virtual void s(string first, string second, string third, int code, string fifth) {
            if (this.state.Q != null) {
                this.state.Q.le(first, second, third, code, fifth);
            }
        }
        public virtual void qn() {
            if (this.state.Q != null) {
                this.state.Q.qG();
            }
        }
        /// <summary>
        /// The data and flags arrays are handed over without copying. Changes the listener makes to
        /// either array are seen by the caller that raised the event.
        /// </summary>
        public virtual void j(byte[] data, string first, string second, string third, bool[] flags) {
            if (this.state.Q != null) {
                this.state.Q.lc(data, first, second, third, flags);
            }
        }
        public virtual void nU(string text) {
            if (this.state.Q != null) {
                this.state.Q.od(text);
            }
        }
        /// <summary>
        /// This overload and the one below share the name A and differ only in their parameter
        /// lists. Changing either signature can make calls bind to the other one.
        /// </summary>
        public virtual void A(int code, string a2, string a3, string a4, string a5, string[] list, string a7, long size, bool[] flags) {
            if (this.state.Q != null) {
                this.state.Q.l(code, a2, a3, a4, a5, list, a7, size, flags);
            }
        }
        public virtual void eY(string first, string second, bool[] flags) {
            if (this.state.Q != null) {
                this.state.Q.eV(first, second, flags);
            }
        }
        public virtual void qo() {
            if (this.state.Q != null) {
                this.state.Q.qd();
            }
        }
        /// <summary>
        /// The data and flags arrays pass straight through to the listener. Writes the listener
        /// makes to flags can reach the component that raised the event.
        /// </summary>
        public virtual void A(int code, string first, string second, long size, int count, byte[] data, bool[] flags) {
            if (this.state.Q != null) {
                this.state.Q.l(code, first, second, size, count, data, flags);
            }
        }
    }
}
