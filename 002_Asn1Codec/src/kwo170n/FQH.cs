/*
 * Wraps one RwY object, built in the constructor and kept in _holder.Q, behind a flat set of
 * members that read, write or act on it and on the sub-objects returned by its mN, mT, bW and mj
 * methods. The setters and actions catch CodedException and rethrow it as FpB, while most plain
 * getters call straight through. Several members turn integer settings into names and back using
 * fixed tables, and every name is first passed through ResultColumn.F. The object hands itself to
 * RwY at construction and forwards five callbacks to an optional IServerEventHandler that T can
 * replace. Dispose releases the RwY and clears the reference.
 */
using System;
using kwo170n;

namespace kwo170n
{
    /// <summary>
    /// The class is handed to RwY as both constructor arguments, so RwY can reach it through RQQ
    /// and Ewa. The five virtual methods at the end pass whatever they receive on to _listener.
    /// </summary>
    class FQH : RQQ, Ewa, IDisposable
    {
        public const int Q = 0;
        public const int W = 1;
        public const int t = 2;
        public const int J = 3;

        /// <summary>
        /// The handler is optional. It starts as the constructor argument and can be replaced with
        /// T. Each forwarding method checks it for null on every call, so with no handler set,
        /// events are dropped.
        /// </summary>
        private IServerEventHandler _listener;
        /// <summary>
        /// Every member below reaches the RwY through this holder's Q field, and Dispose sets that
        /// field back to null. Members that call through Q need it set: construction must have
        /// produced the RwY, and Dispose must not have run.
        /// </summary>
        private Rkn.P _holder;

        /// <summary>
        /// Chains to the main constructor with a null handler, so events are dropped until T
        /// supplies one.
        /// </summary>
        public FQH() : this(null) {}
        public FQH(IServerEventHandler m)
        {
            // Q is set to null before the try block, so if the RwY constructor throws CodedException, Q stays
            // null and Dispose does nothing.
            this._holder = new Rkn.P();
            this._holder.Q = null;
            _listener = m;
        
            // Suppose RwY is built but one of the setup calls after it throws. Then Q stays
            // assigned with the earlier calls applied, the remaining calls are skipped, and the
            // catch swallows the exception.
            try
            {
                _holder.Q = new RwY(this, this);
                // The four empty strings go through the same RwY calls that N, NT, NN and NH make,
                // namely E, Q, w and u. So those four settings start out empty.
                _holder.Q.E("");
                _holder.Q.Q("");
                _holder.Q.w("");
                _holder.Q.u("");
                // YX is the call HX makes, so the starting value 3 is the one Hv stores for the
                // name NONE. de is the call HA makes, and it starts here at 60.
                _holder.Q.YX(3); 
                _holder.Q.de(60);
            }
            catch (CodedException)
            {
                /// NOP
            }
        }

        /// <summary>
        /// Calling Dispose more than once is harmless. The null check skips the later calls, and
        /// clearing Q keeps the released object from being reached through _holder again.
        /// </summary>
        public void Dispose()
        {
            if (_holder.Q != null)
            {
                _holder.Q.Dispose();
                _holder.Q = null;
            }
        }

        /// <summary>
        /// The next forwarding call reads the new handler. Passing null makes later events be
        /// dropped.
        /// </summary>
        public void T(IServerEventHandler m)
        {
            _listener = m;
        }

        /// <summary>
        /// y reads vd directly, so a failure here reaches the caller as it was thrown, not as FpB.
        /// </summary>
        public string y()
        {
            return _holder.Q.vd();
        }

        /// <summary>
        /// Setters wrap CodedException in FpB, so callers only see FpB. Getters such as y do not wrap, so
        /// their failures reach the caller unchanged.
        /// </summary>
        public void N(string p)
        {
            // Only CodedException is wrapped. Any other exception type thrown by E passes through
            // unchanged.
            try
            {
                _holder.Q.E(p); 
            } 
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// H writes its string through vR on the RwY. As with N, the only behaviour it adds is the
        /// FpB wrapping.
        /// </summary>
        public void H(string p)
        {
            try
            {
                _holder.Q.vR(p); 
            } 
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public bool P()
        {
            return _holder.Q.mI();
        }

        public void B(bool p)
        {
            try
            {
                // B(bool) is the setter beside P. It writes through Ft, while P reads mI.
                _holder.Q.Ft(p);
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// a and L both go through Fe. a passes null, and L passes a newly made RLg, so each call
        /// to L supplies a fresh object rather than reusing one.
        /// </summary>
        public void a()
        {
            try
            {
                _holder.Q.Fe(null);
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public void L()
        {
            try
            {
                _holder.Q.Fe(new RLg());
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        /// <summary>
        /// C through yF each work on the object mN returns. It is fetched again on every call
        /// rather than kept in a field.
        /// </summary>
        public bool C()
        {
            return _holder.Q.mN().S();
        }

        public void O(bool p)
        {
            try
            {
                _holder.Q.mN().w(p);
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public int m()
        {
            return _holder.Q.mN().m();
        }

        /// <summary>
        /// B reads the number through m and maps it with a fixed table. For example, if m returns 2
        /// the result is SOCKS4. S uses the same four names with the same indices, so a change to
        /// one table needs the same change in the other.
        /// </summary>
        public string B()
        {
            try
            {
                string s;
                int e = m();

                switch (e)
                {
                    case 0                    : s = "NONE"; break;
                    case 1                    : s = "TUNNEL"; break;
                    case 2                    : s = "SOCKS4"; break;
                    case 3                    : s = "SOCKS5"; break;
                    // The CodedException thrown here is caught just below and rethrown as FpB, so an
                    // out-of-range value such as 4 reaches the caller as FpB.
                    default                   : throw new CodedException("The Enum value '" + e + "' is invalid.");
                }

                return s;
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public void E(int p)
        {
            try
            {
                // E is also the target of S, so a value set by name arrives here as 0, 1, 2 or 3.
                _holder.Q.mN().v(p);
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }
        
        /// <summary>
        /// Null is rejected before ResultColumn.F is called. Matching is done on the value ResultColumn.F returns,
        /// but the error message shows the caller's original string.
        /// </summary>
        public void S(string p)
        {
            try
            {
                if (p == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                // The switch compares ResultColumn.F's result, not p itself, so a name passes only if that
                // result equals one of the listed names.
                string u = ResultColumn.F<string>(p, 547, '\u021E');
                switch (u)
                {
                    // Each arm calls E, which turns its own CodedException into FpB before it
                    // leaves E.
                    case "NONE"               : { this.E(0); break; }
                    case "TUNNEL"             : { this.E(1); break; }
                    case "SOCKS4"             : { this.E(2); break; }
                    case "SOCKS5"             : { this.E(3); break; }
                    // This throws an unknown name as CodedException, and the outer catch converts it to FpB
                    // like every other failure here.
                    default                   : throw new CodedException("The Enum string value '" + p + "' is invalid."); 
                }
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        /// <summary>
        /// yx, yy and yk each read one value from mN's object. Their setters K, r and X write
        /// through u, X and S on that same object.
        /// </summary>
        public string yx()
        {
            return _holder.Q.mN().D();
        }

        public void K(string p)
        {
            try
            {
                // K writes through u on mN's object. This is a different target from the u call
                // the constructor makes on the RwY itself.
                _holder.Q.mN().u(p);
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        } 

        public string yy()
        {
            return _holder.Q.mN().B();
        }

        public void r(string p)
        {
            try
            {
                _holder.Q.mN().X(p);
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public int yk()
        {
            return _holder.Q.mN().y();
        }

        /// <summary>
        /// X(int) writes through S on mN's object, and it is different from Np, which calls X on
        /// the RwY.
        /// </summary>
        public void X(int p)
        {
            try
            {
                _holder.Q.mN().S(p);
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public string yF()
        {
            return _holder.Q.mN().C();
        }

        public void v(string p)
        {
            try
            { 
                _holder.Q.mN().g(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// ys, yP, yn, yU, yq and yt read directly from the RwY without wrapping. yU, yq and yt sit
        /// beside NT, NN and NH, the setters whose targets the constructor fills with empty
        /// strings.
        /// </summary>
        public bool ys()
        {
            return _holder.Q.E();
        }

        public string yP()
        {
            return _holder.Q.C();
        }

        public string yn()
        {
            return _holder.Q.bo();
        }

        /// <summary>
        /// L has four overloads with different targets. L() goes to Fe, L(string) goes to dn,
        /// L(string, bool) goes to dW, and L(int, byte[], ...) goes to YN.
        /// </summary>
        public void L(string p)
        {
            try
            { 
                _holder.Q.dn(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public string yU()
        {
            return _holder.Q.vY();
        }

        public void NT(string p)
        {
            try
            { 
                // NT writes through Q on the RwY. This is the same call the constructor makes with
                // an empty string.
                _holder.Q.Q(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public string yq()
        {
            return _holder.Q.vp();
        }

        public void NN(string p)
        {
            try
            {
                _holder.Q.w(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public string yt()
        {
            return _holder.Q.vv();
        }

        public void NH(string p)
        {
            try
            {
                _holder.Q.u(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public int yW()
        {
            return _holder.Q.vn();
        }

        /// <summary>
        /// Np passes the integer to X on the RwY itself. This is a different target from this
        /// class's X(int p), which writes to mN's object.
        /// </summary>
        public void Np(int p)
        {
            try
            {
                _holder.Q.X(p);
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        /// <summary>
        /// ya, yj and the overloads after them all feed YN. ya passes null, yj passes a default
        /// RSS, and the rest pass an RSS built from their arguments.
        /// </summary>
        public void ya()
        {
            try
            {
                _holder.Q.YN(null);
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public void yj()
        {
            try
            {
                _holder.Q.YN(new RSS());
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// Nc and Nd pass their single argument to the bool and string RSS constructors. The
        /// argument type alone decides which one is used.
        /// </summary>
        public void Nc(bool p)
        {
            try
            {
                _holder.Q.YN(new RSS(p));
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void Nd(string p)
        {
            try
            {
                _holder.Q.YN(new RSS(p)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void T(string s, bool o)
        {
            try
            {
                _holder.Q.YN(new RSS(s, o)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// Cloning gives RSS its own copy, so later changes the caller makes to d do not reach the
        /// stored value, and a null array stays null. The conditional is typed byte[], so the
        /// byte[] RSS overload is chosen even for null.
        /// </summary>
        public void NF(byte[] d)
        {
            try
            {
                _holder.Q.YN(new RSS(d != null ? (byte[])d.Clone() : null)); 
            } 
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        /// <summary>
        /// The same copy rule as NF applies here. co goes to RSS unchanged.
        /// </summary>
        public void B(byte[] d, bool co)
        {
            try
            {
                _holder.Q.YN(new RSS(d != null ? (byte[])d.Clone() : null, co));
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        /// <summary>
        /// l, s, sp and v go to RSS in this order. The overloads that follow differ only in which
        /// RSS constructor they reach.
        /// </summary>
        public void m(int l, string s, string sp, string v)
        {
            try
            {
                _holder.Q.YN(new RSS(l, s, sp, v)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// This adds the flag c after the three strings. The strings are passed as given, without
        /// any copying.
        /// </summary>
        public void y(int l, string s, string sp, string v, bool c)
        {
            try
            { 
                _holder.Q.YN(new RSS(l, s, sp, v, c)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// Only the trailing byte array is cloned here. The strings are passed as given.
        /// </summary>
        public void g(int l, string s, string sp, byte[] d)
        {
            try
            {
                _holder.Q.YN(new RSS(l, s, sp, d != null ? (byte[])d.Clone() : null));
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void P(int l, string s, string sp, byte[] d, bool c)
        {
            try
            {
                _holder.Q.YN(new RSS(l, s, sp, d != null ? (byte[])d.Clone() : null, c));
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// Here the byte array comes second, before the strings. That selects a different RSS
        /// constructor from g, which takes the same kinds of values in another order.
        /// </summary>
        public void T(int l, byte[] d, string s, string v)
        {
            try
            {
                _holder.Q.YN(new RSS(l, d != null ? (byte[])d.Clone() : null, s, v));
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void a(int l, byte[] d, string s, string v, bool c)
        {
            try
            {
                _holder.Q.YN(new RSS(l, d != null ? (byte[])d.Clone() : null, s, v, c));
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// Both arrays are cloned separately, so the RSS holds its own copies of d and p.
        /// </summary>
        public void C(int l, byte[] d, string s, byte[] p)
        {
            try
            {
                _holder.Q.YN(new RSS(l, d != null ? (byte[])d.Clone() : null, s, p != null ? (byte[])p.Clone() : null)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void L(int l, byte[] d, string s, byte[] p, bool c)
        {
            try
            {
                _holder.Q.YN(new RSS(l, d != null ? (byte[])d.Clone() : null, s, p != null ? (byte[])p.Clone() : null, c));
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// yo through Fm work on the object mT returns, fetched again on every call. The bW and mj
        /// groups below call methods with the same names in the same layout, so the three groups
        /// mirror one another.
        /// </summary>
        public string yo()
        {
            return _holder.Q.mT().DH();
        }

        public byte[] yR()
        {
            return _holder.Q.mT().S();
        }

        /// <summary>
        /// NB, f and NG all store through a. NB passes a cloned copy of d, f passes TextByteUtil.S
        /// over part of d, and NG passes TextByteUtil.HP of a string.
        /// </summary>
        public void NB(byte[] d)
        {
            try
            {
                _holder.Q.mT().a(d != null ? (byte[])d.Clone() : null); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void f(byte[] d, int i, int l)
        {
            try
            {
                // TextByteUtil.S receives d, i and l, so the stored value is built from that offset and
                // length rather than from the whole array.
                _holder.Q.mT().a(TextByteUtil.S(d, i, l)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void NG(string s)
        {
            try
            {
                // TextByteUtil.HP turns the string into the value given to a, and this has the same target
                // as NB and f.
                _holder.Q.mT().a(TextByteUtil.HP(s)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public string yL()
        {
            return _holder.Q.mT().DR();
        }

        public string yI()
        {
            return _holder.Q.mT().Dw();
        }

        public void NO(string p)
        {
            try
            {
                // NO writes through r on mT's object. This r is a method of that object and is
                // unrelated to this class's r(string) or r(byte[], int, int).
                _holder.Q.mT().r(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public string yG()
        {
            return _holder.Q.mT().Ac();
        }

        public string yh()
        {
            return _holder.Q.mT().DP();
        }

        public string yC()
        {
            return _holder.Q.mT().DI();
        }

        public bool yd()
        {
            return _holder.Q.mT().Do();
        }

        public string ye()
        {
            return _holder.Q.mT().Dn();
        }

        public string yV()
        {
            return _holder.Q.mT().Dl();
        }

        public string ym()
        {
            return _holder.Q.mT().Dz();
        }

        public void NE(string p)
        {
            try
            {
                // NE writes through L on mT's object. The same name L is also used for several
                // overloads in this class.
                _holder.Q.mT().L(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public int yB()
        {
            return _holder.Q.mT().AF();
        }

        public string yz()
        {
            return _holder.Q.mT().AD();
        }

        public string ky()
        {
            return _holder.Q.mT().AA();
        }

        public byte[] kP()
        {
            return _holder.Q.mT().J();
        }

        /// <summary>
        /// NS, P(byte[], int, int) and Nj give O the same three kinds of input that NB, f and NG
        /// give a.
        /// </summary>
        public void NS(byte[] p)
        {
            try
            {
                _holder.Q.mT().O(p != null ? (byte[])p.Clone() : null); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// Here s is the offset and p the length passed to TextByteUtil.S, in the same positions as
        /// i and l in f.
        /// </summary>
        public void P(byte[] d, int s, int p)
        {
            try
            {
                _holder.Q.mT().O(TextByteUtil.S(d, s, p)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public void Nj(string s)
        {
            try
            {
                _holder.Q.mT().O(TextByteUtil.HP(s)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public string ka()
        {
            return _holder.Q.mT().P();
        }

        /// <summary>
        /// Nq writes through g on mT's object, beside ka, which reads P.
        /// </summary>
        public void Nq(string p)
        {
            try
            {
                _holder.Q.mT().g(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// kL returns the raw number. kC converts it with an 18-entry table, for example 7 to
        /// PEMKEY_BLOB, and an unknown value such as 18 becomes FpB.
        /// </summary>
        public int kL()
        {
            return _holder.Q.mT().Q();
        }

        public string kC()
        {
            try
            {
                string s;
                int e = kL();

                switch (e)
                {
                    case 0                    : s = "USER"; break;
                    case 1                    : s = "MACHINE"; break;
                    case 2                    : s = "PFXFILE"; break;
                    case 3                    : s = "PFXBLOB"; break;
                    case 4                    : s = "JKSFILE"; break;
                    case 5                    : s = "JKSBLOB"; break;
                    case 6                    : s = "PEMKEY_FILE"; break;
                    case 7                    : s = "PEMKEY_BLOB"; break;
                    case 8                    : s = "PUBLIC_KEY_FILE"; break;
                    case 9                    : s = "PUBLIC_KEY_BLOB"; break;
                    case 10                   : s = "SSHPUBLIC_KEY_BLOB"; break;
                    case 11                   : s = "P7BFILE"; break;
                    case 12                   : s = "P7BBLOB"; break;
                    case 13                   : s = "SSHPUBLIC_KEY_FILE"; break;
                    case 14                   : s = "PPKFILE"; break;
                    case 15                   : s = "PPKBLOB"; break;
                    case 16                   : s = "XMLFILE"; break;
                    case 17                   : s = "XMLBLOB"; break;
                    default                   : throw new CodedException("The Enum value '" + e + "' is invalid.");
                }

                return s;
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        /// <summary>
        /// NI calls NM for each matched name, so both the numeric path and the named path end in H
        /// on mT's object.
        /// </summary>
        public void NM(int p)
        {
            try
            {
                _holder.Q.mT().H(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// This uses the same null check and the same ResultColumn.F-then-match steps as S, with the 18
        /// names from kC mapped to 0 through 17.
        /// </summary>
        public void NI(string p)
        {
            try
            {
                if (p == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string u = ResultColumn.F<string>(p, 711, '\u02FA');
                switch (u)
                {
                    // The indices mirror kC's table. For example, PPKFILE is 14 in both.
                    case "USER"               : { this.NM(0); break; }
                    case "MACHINE"            : { this.NM(1); break; }
                    case "PFXFILE"            : { this.NM(2); break; }
                    case "PFXBLOB"            : { this.NM(3); break; }
                    case "JKSFILE"            : { this.NM(4); break; }
                    case "JKSBLOB"            : { this.NM(5); break; }
                    case "PEMKEY_FILE"        : { this.NM(6); break; }
                    case "PEMKEY_BLOB"        : { this.NM(7); break; }
                    case "PUBLIC_KEY_FILE"    : { this.NM(8); break; }
                    case "PUBLIC_KEY_BLOB"    : { this.NM(9); break; }
                    case "SSHPUBLIC_KEY_BLOB" : { this.NM(10); break; }
                    case "P7BFILE"            : { this.NM(11); break; }
                    case "P7BBLOB"            : { this.NM(12); break; }
                    case "SSHPUBLIC_KEY_FILE" : { this.NM(13); break; }
                    case "PPKFILE"            : { this.NM(14); break; }
                    case "PPKBLOB"            : { this.NM(15); break; }
                    case "XMLFILE"            : { this.NM(16); break; }
                    case "XMLBLOB"            : { this.NM(17); break; }
                    default                   : throw new CodedException("The Enum string value '" + p + "' is invalid."); 
                }
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        /// <summary>
        /// km and NK pair DG with J(string) on mT's object. J with no argument, which kP uses,
        /// returns a byte array instead.
        /// </summary>
        public string km()
        {
            return _holder.Q.mT().DG();
        }

        public void NK(string p)
        {
            try
            {
                _holder.Q.mT().J(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public string kB()
        {
            return _holder.Q.mT().Du();
        }

        public string Fy()
        {
            return _holder.Q.mT().Au();
        }

        public string FP()
        {
            return _holder.Q.mT().AX();
        }

        public string Fa()
        {
            return _holder.Q.mT().Ae();
        }

        public string FL()
        {
            return _holder.Q.mT().AK();
        }

        public void Nr(string p)
        {
            try
            {
                _holder.Q.mT().Z(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// FC reads Aw and NU writes through HK on mT's object. That HK is a method of the
        /// sub-object, not this class's HK(int), which works on mj's object.
        /// </summary>
        public int FC()
        {
            return _holder.Q.mT().Aw();
        }

        public void NU(int p)
        {
            try
            {
                _holder.Q.mT().HK(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public string Fm()
        {
            return _holder.Q.mT().Ay();
        }

        /// <summary>
        /// FB through yx(int, ...) repeat the YN overload set but send the RSS to dW instead. FB
        /// passes null, and sy passes a default RSS.
        /// </summary>
        public void FB()
        {
            try
            {
                _holder.Q.dW(null);
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public void sy()
        {
            try
            {
                _holder.Q.dW(new RSS());
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void NW(bool p)
        {
            try
            {
                _holder.Q.dW(new RSS(p));
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void NY(string p)
        {
            try
            {
                _holder.Q.dW(new RSS(p));
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// L(string, bool) goes to dW, while T(string, bool), with the same parameter types, goes
        /// to YN.
        /// </summary>
        public void L(string s, bool o)
        {
            try
            {
                _holder.Q.dW(new RSS(s, o)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void NX(byte[] d)
        {
            try
            {
                _holder.Q.dW(new RSS(d != null ? (byte[])d.Clone() : null)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void u(byte[] d, bool co)
        {
            try
            {
                _holder.Q.dW(new RSS(d != null ? (byte[])d.Clone() : null, co)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// This S(int, ...) is unrelated to S(string), the name parser. The compiler picks between
        /// them by argument types.
        /// </summary>
        public void S(int l, string s, string sp, string v)
        {
            try
            {
                _holder.Q.dW(new RSS(l, s, sp, v)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void C(int l, string s, string sp, string v, bool c)
        {
            try
            { 
                _holder.Q.dW(new RSS(l, s, sp, v, c)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void X(int l, string s, string sp, byte[] d)
        {
            try
            {
                _holder.Q.dW(new RSS(l, s, sp, d != null ? (byte[])d.Clone() : null)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void m(int l, string s, string sp, byte[] d, bool c)
        {
            try
            {
                _holder.Q.dW(new RSS(l, s, sp, d != null ? (byte[])d.Clone() : null, c));
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void N(int l, byte[] d, string s, string v)
        {
            try
            {
                _holder.Q.dW(new RSS(l, d != null ? (byte[])d.Clone() : null, s, v));
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// This form passes its two strings and the flag after the cloned array, as a(int, byte[],
        /// string, string, bool) does for YN.
        /// </summary>
        public void B(int l, byte[] d, string s, string sp, bool c)
        {
            try
            {
                _holder.Q.dW(new RSS(l, d != null ? (byte[])d.Clone() : null, s, sp, c));
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void w(int l, byte[] d, string s, byte[] p)
        {
            try
            {
                _holder.Q.dW(new RSS(l, d != null ? (byte[])d.Clone() : null, s, p != null ? (byte[])p.Clone() : null)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// yx with these arguments stores through dW, whereas yx() with no arguments reads a string
        /// from mN's object.
        /// </summary>
        public void yx(int l, byte[] d, string s, byte[] p, bool c)
        {
            try
            {
                _holder.Q.dW(new RSS(l, d != null ? (byte[])d.Clone() : null, s, p != null ? (byte[])p.Clone() : null, c)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// sP through PC mirror the mT members above but act on the object bW returns. Each call
        /// fetches that object again.
        /// </summary>
        public string sP()
        {
            return _holder.Q.bW().DH();
        }

        public byte[] sa()
        {
            return _holder.Q.bW().S();
        }

        /// <summary>
        /// As with NB, the array is cloned before a receives it, and null is passed on as null.
        /// </summary>
        public void Nv(byte[] p)
        {
            try
            {
                _holder.Q.bW().a(p != null ? (byte[])p.Clone() : null); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// Like f for mT, D passes the offset i and the length l to TextByteUtil.S.
        /// </summary>
        public void D(byte[] d, int i, int l)
        {
            try
            {
                _holder.Q.bW().a(TextByteUtil.S(d, i, l)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void NA(string s)
        {
            try
            {
                _holder.Q.bW().a(TextByteUtil.HP(s));
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public string sL()
        {
            return _holder.Q.bW().DR();
        }

        public string sC()
        {
            return _holder.Q.bW().Dw();
        }

        public void NL(string p)
        {
            try
            {
                _holder.Q.bW().r(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public string sm()
        {
            return _holder.Q.bW().Ac();
        }

        public string sB()
        {
            return _holder.Q.bW().DP();
        }

        public string Px()
        {
            return _holder.Q.bW().DI();
        }

        public bool Py()
        {
            return _holder.Q.bW().Do();
        }

        public string Pk()
        {
            return _holder.Q.bW().Dn();
        }

        public string PF()
        {
            return _holder.Q.bW().Dl();
        }

        public string Ps()
        {
            return _holder.Q.bW().Dz();
        }

        public void Nz(string p)
        {
            try
            {
                _holder.Q.bW().L(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public int PP()
        {
            return _holder.Q.bW().AF();
        }

        public string Pn()
        {
            return _holder.Q.bW().AD();
        }

        public string PU()
        {
            return _holder.Q.bW().AA();
        }

        public byte[] Pq()
        {
            return _holder.Q.bW().J();
        }

        public void HT(byte[] p)
        {
            try
            {
                _holder.Q.bW().O(p != null ? (byte[])p.Clone() : null); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// E(byte[], int, int) is different from E(int), which sets mN's value. Here the slice goes
        /// to O on bW's object.
        /// </summary>
        public void E(byte[] d, int i, int l)
        {
            try
            {
                _holder.Q.bW().O(TextByteUtil.S(d, i, l)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void HN(string s)
        {
            try
            {
                _holder.Q.bW().O(TextByteUtil.HP(s)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public string Pt()
        {
            return _holder.Q.bW().P();
        }

        public void HH(string p)
        {
            try
            {
                _holder.Q.bW().g(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public int PW()
        {
            return _holder.Q.bW().Q();
        }

        /// <summary>
        /// Pa uses the same 18 names as kC but reads PW, so it reports bW's value. For example, 11
        /// gives P7BFILE.
        /// </summary>
        public string Pa()
        {
            try
            {
                string s;
                int e = PW();

                switch (e)
                {
                    case 0                    : s = "USER"; break;
                    case 1                    : s = "MACHINE"; break;
                    case 2                    : s = "PFXFILE"; break;
                    case 3                    : s = "PFXBLOB"; break;
                    case 4                    : s = "JKSFILE"; break;
                    case 5                    : s = "JKSBLOB"; break;
                    case 6                    : s = "PEMKEY_FILE"; break;
                    case 7                    : s = "PEMKEY_BLOB"; break;
                    case 8                    : s = "PUBLIC_KEY_FILE"; break;
                    case 9                    : s = "PUBLIC_KEY_BLOB"; break;
                    case 10                   : s = "SSHPUBLIC_KEY_BLOB"; break;
                    case 11                   : s = "P7BFILE"; break;
                    case 12                   : s = "P7BBLOB"; break;
                    case 13                   : s = "SSHPUBLIC_KEY_FILE"; break;
                    case 14                   : s = "PPKFILE"; break;
                    case 15                   : s = "PPKBLOB"; break;
                    case 16                   : s = "XMLFILE"; break;
                    case 17                   : s = "XMLBLOB"; break;
                    default                   : throw new CodedException("The Enum value '" + e + "' is invalid.");
                }

                return s;
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        /// <summary>
        /// Hc calls Hp for each matched name, so both paths end in H on bW's object.
        /// </summary>
        public void Hp(int p)
        {
            try
            {
                _holder.Q.bW().H(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        /// <summary>
        /// This uses the same null-then-ResultColumn.F steps as NI, calling Hp with the index of the matched
        /// name.
        /// </summary>
        public void Hc(string p)
        {
            try
            {
                if (p == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string u = ResultColumn.F<string>(p, 835, '\u037E');
                switch (u)
                {
                    case "USER"               : { this.Hp(0); break; }
                    case "MACHINE"            : { this.Hp(1); break; }
                    case "PFXFILE"            : { this.Hp(2); break; }
                    case "PFXBLOB"            : { this.Hp(3); break; }
                    case "JKSFILE"            : { this.Hp(4); break; }
                    case "JKSBLOB"            : { this.Hp(5); break; }
                    case "PEMKEY_FILE"        : { this.Hp(6); break; }
                    case "PEMKEY_BLOB"        : { this.Hp(7); break; }
                    case "PUBLIC_KEY_FILE"    : { this.Hp(8); break; }
                    case "PUBLIC_KEY_BLOB"    : { this.Hp(9); break; }
                    case "SSHPUBLIC_KEY_BLOB" : { this.Hp(10); break; }
                    case "P7BFILE"            : { this.Hp(11); break; }
                    case "P7BBLOB"            : { this.Hp(12); break; }
                    case "SSHPUBLIC_KEY_FILE" : { this.Hp(13); break; }
                    case "PPKFILE"            : { this.Hp(14); break; }
                    case "PPKBLOB"            : { this.Hp(15); break; }
                    case "XMLFILE"            : { this.Hp(16); break; }
                    case "XMLBLOB"            : { this.Hp(17); break; }
                    default                   : throw new CodedException("The Enum string value '" + p + "' is invalid."); 
                }
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public string Pj()
        {
            return _holder.Q.bW().DG();
        }

        /// <summary>
        /// Hd writes through J(string) on bW's object, beside Pj, which reads DG.
        /// </summary>
        public void Hd(string p)
        {
            try
            {
                _holder.Q.bW().J(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public string Po()
        {
            return _holder.Q.bW().Du();
        }

        public string PR()
        {
            return _holder.Q.bW().Au();
        }

        public string PL()
        {
            return _holder.Q.bW().AX();
        }

        public string PI()
        {
            return _holder.Q.bW().Ae();
        }

        public string PG()
        {
            return _holder.Q.bW().AK();
        }

        public void HF(string p)
        {
            try
            {
                _holder.Q.bW().Z(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public int Ph()
        {
            return _holder.Q.bW().Aw();
        }

        public void HB(int p)
        {
            try
            {
                _holder.Q.bW().HK(p);
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public string PC()
        {
            return _holder.Q.bW().Ay();
        }

        /// <summary>
        /// Pd reads bZ and HG writes YD directly on the RwY, as P and B do with mI and Ft.
        /// </summary>
        public bool Pd()
        {
            return _holder.Q.bZ();
        }

        public void HG(bool p)
        {
            try
            {
                _holder.Q.YD(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// Pe through qB mirror the mT group member for member, acting on the object mj returns.
        /// </summary>
        public string Pe()
        {
            return _holder.Q.mj().DH();
        }

        public byte[] PV()
        {
            return _holder.Q.mj().S();
        }

        /// <summary>
        /// The clone keeps the caller's array apart from what mj's object stores.
        /// </summary>
        public void HO(byte[] p)
        {
            try
            {
                _holder.Q.mj().a(p != null ? (byte[])p.Clone() : null); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// r(byte[], int, int) sends the slice to a on mj's object. r(string) above writes to mN's
        /// object instead.
        /// </summary>
        public void r(byte[] d, int i, int l)
        {
            try
            {
                _holder.Q.mj().a(TextByteUtil.S(d, i, l)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public void HE(string s)
        {
            try
            {
                _holder.Q.mj().a(TextByteUtil.HP(s)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public string Pm()
        {
            return _holder.Q.mj().DR();
        }

        public string PB()
        {
            return _holder.Q.mj().Dw();
        }

        public void HS(string p)
        {
            try
            {
                _holder.Q.mj().r(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public string Pz()
        {
            return _holder.Q.mj().Ac();
        }

        public string ny()
        {
            return _holder.Q.mj().DP();
        }

        public string nP()
        {
            return _holder.Q.mj().DI();
        }

        public bool na()
        {
            return _holder.Q.mj().Do();
        }

        public string nL()
        {
            return _holder.Q.mj().Dn();
        }

        public string nC()
        {
            return _holder.Q.mj().Dl();
        }

        public string nm()
        {
            return _holder.Q.mj().Dz();
        }

        public void Hj(string p)
        {
            try
            {
                _holder.Q.mj().L(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public int nB()
        {
            return _holder.Q.mj().AF();
        }

        public string Uy()
        {
            return _holder.Q.mj().AD();
        }

        public string UP()
        {
            return _holder.Q.mj().AA();
        }

        public byte[] Ua()
        {
            return _holder.Q.mj().J();
        }

        public void Hq(byte[] p)
        {
            try
            {
                _holder.Q.mj().O(p != null ? (byte[])p.Clone() : null); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// Three members here are named a. a() clears Fe, a(int, byte[], ...) feeds YN, and this
        /// one sends a slice to O on mj's object.
        /// </summary>
        public void a(byte[] d, int i, int l)
        {
            try
            {
                _holder.Q.mj().O(TextByteUtil.S(d, i, l)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void HM(string s)
        {
            try
            {
                _holder.Q.mj().O(TextByteUtil.HP(s)); 
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public string UL()
        {
            return _holder.Q.mj().P();
        }

        public void HI(string p)
        {
            try
            {
                _holder.Q.mj().g(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public int UC()
        {
            return _holder.Q.mj().Q();
        }

        /// <summary>
        /// Um reads UC and uses the same 18-name table as kC and Pa. Any change to the names needs
        /// the same change in all three and in NI, Hc and Hr.
        /// </summary>
        public string Um()
        {
            try
            {
                string s;
                int e = UC();

                switch (e)
                {
                    case 0                    : s = "USER"; break;
                    case 1                    : s = "MACHINE"; break;
                    case 2                    : s = "PFXFILE"; break;
                    case 3                    : s = "PFXBLOB"; break;
                    case 4                    : s = "JKSFILE"; break;
                    case 5                    : s = "JKSBLOB"; break;
                    case 6                    : s = "PEMKEY_FILE"; break;
                    case 7                    : s = "PEMKEY_BLOB"; break;
                    case 8                    : s = "PUBLIC_KEY_FILE"; break;
                    case 9                    : s = "PUBLIC_KEY_BLOB"; break;
                    case 10                   : s = "SSHPUBLIC_KEY_BLOB"; break;
                    case 11                   : s = "P7BFILE"; break;
                    case 12                   : s = "P7BBLOB"; break;
                    case 13                   : s = "SSHPUBLIC_KEY_FILE"; break;
                    case 14                   : s = "PPKFILE"; break;
                    case 15                   : s = "PPKBLOB"; break;
                    case 16                   : s = "XMLFILE"; break;
                    case 17                   : s = "XMLBLOB"; break;
                    default                   : throw new CodedException("The Enum value '" + e + "' is invalid.");
                }

                return s;
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        /// <summary>
        /// Hr calls this class's setter HK(int) for mj's value. The HK method on the sub-objects,
        /// which NU, HB and HY call, only shares the name.
        /// </summary>
        public void HK(int p)
        {
            try
            {
                _holder.Q.mj().H(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void Hr(string p)
        {
            try
            {
                if (p == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                // Hr follows the same null-then-ResultColumn.F steps as NI and Hc, and each match
                // ends in HK.
                string u = ResultColumn.F<string>(p, 323, '\u017E');
                switch (u)
                {
                    case "USER"               : { this.HK(0); break; }
                    case "MACHINE"            : { this.HK(1); break; }
                    case "PFXFILE"            : { this.HK(2); break; }
                    case "PFXBLOB"            : { this.HK(3); break; }
                    case "JKSFILE"            : { this.HK(4); break; }
                    case "JKSBLOB"            : { this.HK(5); break; }
                    case "PEMKEY_FILE"        : { this.HK(6); break; }
                    case "PEMKEY_BLOB"        : { this.HK(7); break; }
                    case "PUBLIC_KEY_FILE"    : { this.HK(8); break; }
                    case "PUBLIC_KEY_BLOB"    : { this.HK(9); break; }
                    case "SSHPUBLIC_KEY_BLOB" : { this.HK(10); break; }
                    case "P7BFILE"            : { this.HK(11); break; }
                    case "P7BBLOB"            : { this.HK(12); break; }
                    case "SSHPUBLIC_KEY_FILE" : { this.HK(13); break; }
                    case "PPKFILE"            : { this.HK(14); break; }
                    case "PPKBLOB"            : { this.HK(15); break; }
                    case "XMLFILE"            : { this.HK(16); break; }
                    case "XMLBLOB"            : { this.HK(17); break; }
                    default                   : throw new CodedException("The Enum string value '" + p + "' is invalid."); 
                }
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public string UB()
        {
            return _holder.Q.mj().DG();
        }

        public void HU(string p)
        {
            try
            {
                _holder.Q.mj().J(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }
        
        public string qy()
        {
            return _holder.Q.mj().Du();
        }

        public string qP()
        {
            return _holder.Q.mj().Au();
        }

        public string qa()
        {
            return _holder.Q.mj().AX();
        }

        public string qL()
        {
            return _holder.Q.mj().Ae();
        }

        public string qC()
        {
            return _holder.Q.mj().AK();
        }

        public void HW(string p)
        {
            try
            {
                _holder.Q.mj().Z(p); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public int qm()
        {
            return _holder.Q.mj().Aw();
        }

        /// <summary>
        /// HY writes through the sub-object's HK on mj's object, beside qm, which reads Aw.
        /// </summary>
        public void HY(int p)
        {
            try
            {
                _holder.Q.mj().HK(p);
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public string qB()
        {
            return _holder.Q.mj().Ay();
        }

        /// <summary>
        /// ty returns br from the RwY. tP maps it with a four-name table, for example 1 to
        /// IMPLICIT, and throws FpB for anything above 3.
        /// </summary>
        public int ty()
        {
            return _holder.Q.br();
        }

        public string tP()
        {
            try
            {
                string s;
                int e = ty();

                switch (e)
                {
                    case 0                     : s = "AUTOMATIC"; break;
                    case 1                     : s = "IMPLICIT"; break;
                    case 2                     : s = "EXPLICIT"; break;
                    case 3                     : s = "NONE"; break;
                    default                    : throw new CodedException("The Enum value '" + e + "' is invalid.");
                }

                return s;
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        /// <summary>
        /// HX writes through YX, the same call the constructor makes with 3.
        /// </summary>
        public void HX(int p)
        {
            try
            {
                _holder.Q.YX(p);
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }
         
        /// <summary>
        /// This rejects null first, then matches the ResultColumn.F result against the four names and calls
        /// HX with indices 0 to 3.
        /// </summary>
        public void Hv(string p)
        {
            try
            {
                if (p == null)
                {
                    throw new CodedException("The Enum string value can't be null.");
                }

                string u = ResultColumn.F<string>(p, 913, '\u03AC');
                switch (u)
                {
                    case "AUTOMATIC"             : { this.HX(0); break; }
                    case "IMPLICIT"              : { this.HX(1); break; }
                    case "EXPLICIT"              : { this.HX(2); break; }
                    case "NONE"                  : { this.HX(3); break; }
                    default                      : throw new CodedException("The Enum string value '" + p + "' is invalid."); 
                }
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        /// <summary>
        /// ta reads H through a cast to RdS and has no try block. A failed cast, or a
        /// CodedException thrown by H, reaches the caller unwrapped.
        /// </summary>
        public int ta()
        {
            return ((RdS)_holder.Q).H();
        }

        /// <summary>
        /// HA writes through de, the same call the constructor makes with 60.
        /// </summary>
        public void HA(int p)
        {
            try
            {
                _holder.Q.de(p);
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        } 

        /// <summary>
        /// This casts to ComponentCore, and only the CodedException raised by m is turned into FpB. A failed cast is not
        /// caught here.
        /// </summary>
        public string HL(string p)
        {
            try
            {
                return ((ComponentCore)_holder.Q).m(p);
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// tL through WP each trigger one RwY method that takes no arguments, and any
        /// CodedException it throws becomes FpB.
        /// </summary>
        public void tL()
        {
            try
            {
                _holder.Q.v();
            }
            catch (CodedException e)
            {
                throw new FpB(e);
            }
        }

        public void tC()
        {
            try
            {
                _holder.Q.O();
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// tm calls the RwY's own tP method, not this class's tP name formatter.
        /// </summary>
        public void tm()
        {
            try
            {
                _holder.Q.tP(); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void tB()
        {
            try
            {
                _holder.Q.bx(); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void Wy()
        {
            try
            {
                _holder.Q.bp();
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        public void WP()
        {
            try
            {
                _holder.Q.g(); 
            }
            catch (CodedException e)
            {
                throw new FpB(e); 
            }
        }

        /// <summary>
        /// The callback methods are virtual, so a subclass can override them. The base versions
        /// call the matching method on _listener and do nothing when it is null.
        /// </summary>
        public virtual void RA(string s, int l, string p)
        {
            if (_listener != null)
            {
                _listener.kh(s, l, p);
            }
        }

        /// <summary>
        /// UG and Ud take the same arguments but reach different handler methods, dV and dz.
        /// </summary>
        public virtual void UG(int l, string s)
        { 
            if (_listener != null)
            {
                _listener.dV(l, s);
            }
        }

        public virtual void Ud(int l, string s)
        {
            if (_listener != null)
            {
                _listener.dz(l, s);
            }
        }

        /// <summary>
        /// The caller's c array itself is passed on, so values the handler writes into it are seen
        /// by whoever called j. d is passed without cloning, unlike the arrays the setters take.
        /// </summary>
        public virtual void j(byte[] d, string s, string sp, string v, bool[] c) 
        {
            if (_listener != null)
            {
                _listener.xq(d, s, sp, v, c);
            }
        }

        /// <summary>
        /// nU forwards its single string to the handler's lld method.
        /// </summary>
        public virtual void nU(string m1)
        {
            if (_listener != null)
            {
                _listener.lld(m1);
            }
        }
    }
}
