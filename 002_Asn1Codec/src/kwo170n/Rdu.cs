/*
 * Runs WebDAV requests (LOCK, UNLOCK, MKCOL, COPY, MOVE, DELETE, PROPFIND, PROPPATCH and others)
 * on top of Rdp, building their headers and XML bodies from this object's state. Headers start
 * from otherHeaders in FN and gain Depth, Timeout, If, Lock-Token, Destination or Overwrite lines
 * as each verb needs. XML bodies take their element prefix from sA and their namespace
 * declarations from Z, both read from the namespace list A, while property requests are built from
 * the property list in state.U. Each request first calls Fa, which resets the base but keeps the
 * URL, the values in state.F and gle, and a clone of the KK() headers. While parseState is 1,
 * incoming data with a status starting with "2" is decoded and fed to state.i. Listing entries
 * reach L and are kept in resources up to the MaxResources limit, and the event overrides forward
 * to events only when the session is an RQu.
 */
namespace kwo170n
{
    using uC;

    internal class Rdu : Rdp
    {
        /// <summary>
        /// Sets every field to a default before bp runs Fh, whose CodedException is swallowed, so
        /// construction never fails on the reset; state.i is created last, after that reset.
        /// </summary>
        public Rdu(object Session, object Out) : base(Session, Out)
        {
            state = new abt();
            otherHeaders = "";
            state.Q = "";
            state.W = "";
            state.t = "";
            lockType = "write";
            state.J = "";
            lockTimeout = "";
            W = false;
            depth = 0;
            parseState = 0;
            state.i = null;
            A = new ObjectVector();
            state.U = new ObjectVector();
            resources = new ObjectVector();
            state.v = -1;
            base.P = false;
            goe = "";
            state.F = "";
            gle = "";
            events = null;
            // events stays null for any other session type, and every event override below then
            // does nothing.
            if (Session is RQu)
            {
                events = (RQu)Session;
            }
            try
            {
                bp();
            }
            catch (CodedException)
            {
            }
            UE(0);
            state.i = new RYB(this, Out);
        }
        /// <summary>
        /// Disposes state.i, when one exists, before the base class runs its own GV.
        /// </summary>
        public override void GV(bool Flag)
        {
            if (state.i != null)
            {
                state.i.Dispose();
            }
            base.GV(Flag);
        }

        /// <summary>
        /// Error codes for CodedException: 471 when MKCOL, DELETE, COPY or MOVE gets "207", 476
        /// (gnm) when a LOCK reply has no lock token, 477 (c) for PROPPATCH with no operations, and
        /// t (9999) for a LOCK reply other than "200"; TP throws the literal 472.
        /// </summary>
        public const int gnj = 471;

        public const int gnk = 472;

        public const int h = 473;

        public const int q = 474;

        public const int gnl = 475;

        public const int gnm = 476;

        public const int c = 477;

        public const int t = 9999;

        /// <summary>
        /// Property operation codes, read from Rva.O(); they index operationNames, and code 0 means
        /// the property is left out of a PROPPATCH body.
        /// </summary>
        private const int OperationNone = 0;

        private const int OperationSet = 1;

        private const int OperationRemove = 2;

        protected internal const string gno = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";

        private const string PropfindElement = "propfind";

        private const string PropertyUpdateElement = "propertyupdate";

        private const string PropElement = "prop";

        private const string LockInfoElement = "lockinfo";

        private const string LockScopeElement = "lockscope";

        private const string LockTypeElement = "locktype";

        private const string OwnerElement = "owner";

        private const string HrefElement = "href";

        private const string PropNameElement = "propname";

        private const string AllPropElement = "allprop";

        /// <summary>
        /// The WebDAV namespace URI; bz and sA compare with the same "DAV:" literal.
        /// </summary>
        protected internal const string gnu = "DAV:";

        private const string XmlnsPrefix = "xmlns";

        private const string LockScopeExclusive = "exclusive";

        private const string LockScopeShared = "shared";

        private const string LockTypeWrite = "write";

        /// <summary>
        /// Values for parseState; only Q(url, method, body) sets it to 1, and only for the length
        /// of its request.
        /// </summary>
        private const int StateIdle = 0;

        private const int StateReadingProperties = 1;

        private static string[] operationNames;

        static Rdu()
        {
            // Index 0 is empty because operation 0 never produces an element.
            operationNames = new string[] { "", "set", "remove" };
        }

        /// <summary>
        /// Extra header text, already passed through TextByteUtil.i; FN seeds every request's
        /// headers with it.
        /// </summary>
        private string otherHeaders;

        private string lockType;

        /// <summary>
        /// Kept in header form: "", "Infinite" or "Second-N"; y and g convert to and from integers.
        /// </summary>
        private string lockTimeout;

        /// <summary>
        /// True only while Tr is running.
        /// </summary>
        public bool W;

        /// <summary>
        /// Codes 1, 2 and 3 become Depth 0, 1 and infinity in WriteDepthHeader; any other value
        /// sends no Depth header.
        /// </summary>
        private int depth;

        private int parseState;

        protected internal ObjectVector A;

        /// <summary>
        /// Entries gathered by L during a listing, capped by state.v; Tr clears it, Fh does not.
        /// </summary>
        private ObjectVector resources;

        /// <summary>
        /// Handed to base.T in Th and to L in To before their requests; m and a clear it once a
        /// stream is supplied.
        /// </summary>
        protected internal string goe;

        private RQu events;

        private abt state;

        internal string gog;

        internal string V;

        internal string goh;

        internal string j;

        internal string z;

        internal string ma;

        internal string mm;

        internal string mX;

        internal string mD;

        internal string mp;

        internal int goi;

        public void Q(string value)
        {
            otherHeaders = TextByteUtil.i(value);
        }

        protected internal void T(string value)
        {
            pm(value);
        }

        public string w()
        {
            return otherHeaders;
        }

        public void J(int value)
        {
            depth = value;
        }

        public int Q()
        {
            return depth;
        }

        /// <summary>
        /// Maps the depth code to a header line, so depth 3 appends "Depth: infinity\r\n" and depth
        /// 0 appends nothing.
        /// </summary>
        private void WriteDepthHeader(Riw headers)
        {
            switch (depth)
            {
                case 1:
                    headers.Fz("Depth: 0\r\n");
                    break;
                case 2:
                    headers.Fz("Depth: 1\r\n");
                    break;
                case 3:
                    headers.Fz("Depth: infinity\r\n");
                    break;
            }
        }

        public string C()
        {
            return state.F;
        }

        public void N(string value)
        {
            state.F = TextByteUtil.H(value);
        }

        public string N()
        {
            return gle;
        }

        public void P(string value)
        {
            gle = TextByteUtil.H(value);
        }

        public string u()
        {
            return goe;
        }

        public void g(string value)
        {
            // Holds the lock on ComponentCore.A while it writes goe.
            lock (((ComponentCore)this).A)
            {
                goe = TextByteUtil.H(value);
            }
        }

        /// <summary>
        /// Clears goe only when a non-null stream was passed to X.
        /// </summary>
        public void m(StreamWrapperBase value)
        {
            X(value);
            if (value != null)
            {
                goe = "";
            }
        }

        /// <summary>
        /// Clears goe only when localOutputStream is non-null after f has run.
        /// </summary>
        public void a(StreamWrapperBase value)
        {
            f(value);
            if (localOutputStream != null)
            {
                goe = "";
            }
        }

        /// <summary>
        /// state.W holds the lock token, and null becomes "" so the Length checks in Tg and
        /// SendCopyOrMove never see null.
        /// </summary>
        public void X(string value)
        {
            state.W = (value != null ? value : "");
        }

        public string K()
        {
            return state.W;
        }

        public void K(string value)
        {
            state.t = (value != null ? value : "");
        }

        public string a()
        {
            return state.t;
        }

        public void r(string value)
        {
            lockType = (value != null ? value : "");
        }

        public string D()
        {
            return lockType;
        }

        public void i(string value)
        {
            state.J = (value != null ? value : "");
        }

        public string E()
        {
            return state.J;
        }

        /// <summary>
        /// 0 clears the timeout, -1 becomes "Infinite" and 600 becomes "Second-600".
        /// </summary>
        public void y(int value)
        {
            lockTimeout = value == 0 ? "" : value == -1 ? "Infinite" : "Second-" + value;
        }

        /// <summary>
        /// Reverses y, ignoring case: "Second-600" gives 600, "Infinite" gives -1 and anything else
        /// gives 0; Convert.ToInt32 throws when the text after "second-" is not a number.
        /// </summary>
        public int g()
        {
            if (lockTimeout.ToLower().StartsWith("second-"))
            {
                return System.Convert.ToInt32(TextByteUtil.BI(lockTimeout, "second-".Length));
            }
            if (lockTimeout.ToLower().Equals("infinite"))
            {
                return -1;
            }
            return 0;
        }

        public ObjectVector T()
        {
            return A;
        }

        public int O()
        {
            return A.v();
        }

        public void Z(Rag value)
        {
            A.Add(value);
        }

        /// <summary>
        /// Matches on K(), the member that sA and PrefixFor treat as the prefix.
        /// </summary>
        public void TQ(string value)
        {
            for (int i = 0; i < A.v(); i++)
            {
                if (((Rag)A.i(i)).K().Equals(value))
                {
                    A.je(i);
                }
            }
        }

        /// <summary>
        /// Adds the default entry, with prefix "xmlns", only when no entry already has the
        /// namespace "DAV:"; sA and PrefixFor skip that prefix.
        /// </summary>
        protected internal virtual void bz()
        {
            for (int i = 0; i < A.v(); i++)
            {
                if ("DAV:".Equals(((Rag)A.r(i)).f()))
                {
                    return;
                }
            }
            A.Add(new Rag("DAV:", "xmlns"));
        }

        /// <summary>
        /// Builds the attribute text for a root start tag, with a leading space before each entry's
        /// ToString(); bz runs first so the DAV namespace is always declared, and a CodedException
        /// leaves only the entries appended so far.
        /// </summary>
        protected internal string Z()
        {
            Riw result = new Riw();
            bz();
            try
            {
                for (int i = 0; i < A.v(); i++)
                {
                    Rag ns = (Rag)A.i(i);
                    result.Fz(" " + ns.ToString());
                }
            }
            catch (CodedException)
            {
            }
            return result.B();
        }

        /// <summary>
        /// Tc fills an empty slot first, so the cast never meets null.
        /// </summary>
        public Rva TT(int index)
        {
            Tc(index);
            return (Rva)state.U.i(index);
        }

        /// <summary>
        /// Throws 202 outside 0..count-1 and puts a new Rva into a null slot at that index.
        /// </summary>
        internal void Tc(int index)
        {
            if (index < 0 || index >= state.U.v())
            {
                throw new CodedException(202, "Invalid DAVPropertyIndex.");
            }
            if (state.U.i(index) == null)
            {
                state.U.f(new Rva(), index);
            }
        }

        internal void Fw()
        {
            state.U.Clear();
        }

        public ObjectVector FF()
        {
            return state.U;
        }

        public int FR()
        {
            return state.U.v();
        }

        /// <summary>
        /// Grows by appending new Rva entries, so count 5 over 3 entries adds 2; a count at or
        /// below the current size is handed to P instead.
        /// </summary>
        internal void TV(int count)
        {
            if (count <= state.U.v())
            {
                state.U.P(count);
                return;
            }
            for (int i = state.U.v(); i < count; i++)
            {
                state.U.u(new Rva());
            }
        }

        public void TJ(Rva value)
        {
            state.U.Add(value);
        }

        public void Tw(int index)
        {
            state.U.je(index);
        }

        public RvQ Tb(int index)
        {
            EnsureResource(index);
            return (RvQ)resources.i(index);
        }

        /// <summary>
        /// Same check and fill as Tc, but for resources, with message "Invalid DAVResourceIndex.".
        /// </summary>
        private void EnsureResource(int index)
        {
            if (index < 0 || index >= FC())
            {
                throw new CodedException(202, "Invalid DAVResourceIndex.");
            }
            if (resources.i(index) == null)
            {
                resources.f(new RvQ(), index);
            }
        }

        public ObjectVector FQ()
        {
            return resources;
        }

        public int FC()
        {
            return resources.v();
        }

        /// <summary>
        /// "MaxResources" is read as state.v when setting.a() is true, and otherwise set from yx()
        /// with "" returned; "IsDir" is read only, for the resource at setting.y(), and every other
        /// name goes to the base.
        /// </summary>
        protected internal override string dx(RTZ setting)
        {
            string result = null;
            if (setting.y("MaxResources"))
            {
                if (setting.a())
                {
                    result = "" + state.v;
                }
                else
                {
                    state.v = setting.yx();
                    result = "";
                }
            }
            else if (setting.y("IsDir") && setting.a())
            {
                int index = setting.y();
                EnsureResource(index);
                result = "" + ((RvQ)resources.r(index)).m();
            }
            else
            {
                result = base.dx(setting);
            }
            return result;
        }

        /// <summary>
        /// Returns the first index whose name matches under TextByteUtil.Be, or -1; TT also creates
        /// entries for any null slots it passes.
        /// </summary>
        public int TN(string name)
        {
            for (int i = 0; i < state.U.v(); i++)
            {
                if (TextByteUtil.Be(name, TT(i).w()))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same scan as Fj, but it starts at start so v can step past nameless entries that still
        /// hold a value.
        /// </summary>
        private int NextNameless(int start)
        {
            for (int i = start; i < state.U.v(); i++)
            {
                if (TextByteUtil.Be("", TT(i).w()))
                {
                    return i;
                }
            }
            return -1;
        }

        public int Fj()
        {
            for (int i = 0; i < state.U.v(); i++)
            {
                if (TextByteUtil.Be("", TT(i).w()))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Reuses, in order: the entry with this name, then the first nameless entry with an empty
        /// value, then a newly appended entry. With entries ("a"), ("", "x") and ("", ""), the name
        /// "b" skips index 1 because its value is "x" and fills index 2.
        /// </summary>
        public void v(string name, string value)
        {
            int index;
            index = TN(name);
            if (index == -1)
            {
                int candidate;
                candidate = 0;
                while (candidate < state.U.v())
                {
                    candidate = NextNameless(candidate);
                    if (candidate == -1)
                    {
                        break;
                    }
                    if (TT(candidate).C().Equals(""))
                    {
                        index = candidate;
                        break;
                    }
                    candidate++;
                }
            }
            if (index == -1)
            {
                // Appends a new Rva built from "DAV:", the name and the value.
                state.U.u(new Rva("DAV:", name, 0, "", value, ""));
            }
            else
            {
                TT(index).u(name);
                TT(index).Q(value);
            }
        }

        /// <summary>
        /// The arguments go to Rag in the opposite order: namespace first, prefix second.
        /// </summary>
        public void P(string prefix, string namespaceUri)
        {
            A.Add(new Rag(namespaceUri, prefix));
        }

        /// <summary>
        /// Unlike TN, this uses exact Equals, and it throws 472 when no entry matches.
        /// </summary>
        public string TP(string name)
        {
            for (int i = 0; i < state.U.v(); i++)
            {
                if (TT(i).w().Equals(name))
                {
                    return TT(i).C();
                }
            }
            throw new CodedException(472, "No such property: " + name + ".");
        }

        public override void bp()
        {
            Fh();
        }

        /// <summary>
        /// Runs base.bb and then clears the lock, header, timeout, depth, overwrite, property and
        /// namespace state; state.F, gle, resources and state.v keep their values.
        /// </summary>
        protected internal void Fh()
        {
            base.bb();
            lockTimeout = state.J = lockType = state.t = state.W = state.Q = otherHeaders = "";
            goe = "";
            depth = 0;
            base.P = false;
            state.U.Clear();
            A.Clear();
        }

        public void Ts(bool value)
        {
            base.P = value;
        }

        public bool FY()
        {
            return base.P;
        }

        /// <summary>
        /// LOCK request. With no stored token it sends a lockinfo body; with a token it sends only
        /// the If header and no body, which turns the call into a refresh.
        /// </summary>
        public void Tg(string url)
        {
            Riw headers = FN();
            WriteDepthHeader(headers);
            if (lockTimeout.Length > 0)
            {
                headers.Fz("Timeout: " + lockTimeout + "\r\n");
            }
            if (state.W.Length > 0)
            {
                headers.Fz("If: (<" + state.W + ">)\r\n");
            }
            this.Fa();
            bs(url);
            Um("LOCK");
            pm(headers.B());
            if (state.W.Length == 0)
            {
                bc(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(BuildLockBody()));
            }
            // The verb and body given to Um and bc are replaced in finally, so they are reset even
            // when bq throws.
            try
            {
                bq(2);
            }
            finally
            {
                Um("");
                bc(ComponentCore.gfr);
            }
            // Only "200" is accepted. Lock type and scope come from the first child element
            // through pm(), while owner, timeout and token come through UE(), and a missing value
            // becomes "".
            if (br(Ks()).Equals("200"))
            {
                RYQ response = new RYQ(null, ((ComponentCore)this).A);
                response.J(gfz.K(EI()), true);
                if (response.Xy("/prop/lockdiscovery/activelock/locktype/[1]"))
                {
                    response.XX("/prop/lockdiscovery/activelock/locktype/[1]");
                    lockType = response.pm();
                }
                else
                {
                    lockType = "";
                }
                if (response.Xy("/prop/lockdiscovery/activelock/lockscope/[1]"))
                {
                    response.XX("/prop/lockdiscovery/activelock/lockscope/[1]");
                    state.t = response.pm();
                }
                else
                {
                    state.t = "";
                }
                if (response.Xy("/prop/lockdiscovery/activelock/owner/href"))
                {
                    response.XX("/prop/lockdiscovery/activelock/owner/href");
                    state.J = response.UE();
                }
                else
                {
                    state.J = "";
                }
                if (response.Xy("/prop/lockdiscovery/activelock/timeout"))
                {
                    response.XX("/prop/lockdiscovery/activelock/timeout");
                    // The server's timeout text, such as "Second-3600", is stored as it arrives,
                    // so g can read it back as 3600.
                    lockTimeout = response.UE();
                }
                else
                {
                    lockTimeout = "";
                }
                if (response.Xy("/prop/lockdiscovery/activelock/locktoken/href"))
                {
                    response.XX("/prop/lockdiscovery/activelock/locktoken/href");
                    state.W = response.UE();
                }
                else
                {
                    // A lock reply without a token is an error even though the status was "200".
                    throw new CodedException(476, "Server did not return a locktokens value.");
                }
            }
            else
            {
                throw new CodedException(t, "Unknown server response: " + Ks() + ".");
            }
        }

        /// <summary>
        /// UNLOCK, sending the stored token in angle brackets; the status is not checked.
        /// </summary>
        public void TF(string url)
        {
            Riw headers = FN();
            if (state.W.Length > 0)
            {
                headers.Fz("Lock-Token: <" + state.W + ">\r\n");
            }
            this.Fa();
            pm(headers.B());
            bs(url);
            Um("UNLOCK");
            try
            {
                bq(2);
            }
            finally
            {
                Um("");
            }
        }

        /// <summary>
        /// MKCOL. Only a "207" reply is turned into error 471; other codes are not checked here.
        /// </summary>
        public void Tm(string url)
        {
            this.Fa();
            pm(FN().B());
            bs(url);
            Um("MKCOL");
            try
            {
                bq(2);
            }
            finally
            {
                Um("");
            }
            if (br(Ks()).Equals("207"))
            {
                throw new CodedException(471, "Server error: " + Ks());
            }
        }

        public void Th(string url)
        {
            // goe goes to base.T for this request and is reset to "" in finally.
            try
            {
                this.Fa();
                base.T(goe);
                pm(FN().B());
                bs(url);
                bq(1);
            }
            finally
            {
                base.T("");
            }
        }

        /// <summary>
        /// The data is handed to bc, then replaced with ComponentCore.gfr once base.dz returns or
        /// throws.
        /// </summary>
        public void w(string url, byte[] data)
        {
            this.Fa();
            bc(data);
            pm(FN().B());
            try
            {
                base.dz(url);
            }
            finally
            {
                bc(ComponentCore.gfr);
            }
        }

        public void To(string url)
        {
            // goe is passed to L for this request and "" is restored in finally.
            try
            {
                this.Fa();
                this.L(goe);
                pm(FN().B());
                base.jA(url);
            }
            finally
            {
                this.L("");
            }
        }

        public void Q(string source, string destination)
        {
            SendCopyOrMove("COPY", source, destination);
        }

        public void N(string source, string destination)
        {
            SendCopyOrMove("MOVE", source, destination);
        }

        /// <summary>
        /// DELETE, which fails with 471 when the reply is "207".
        /// </summary>
        public void Ta(string url)
        {
            this.Fa();
            pm(FN().B());
            bs(url);
            Um("DELETE");
            try
            {
                bq(2);
            }
            finally
            {
                Um("");
            }
            if (br(Ks()).Equals("207"))
            {
                throw new CodedException(471, "Server error: " + Ks());
            }
        }

        /// <summary>
        /// PROPFIND asking for property names only; with no DAV prefix the body is &lt;propfind
        /// ...&gt;&lt;propname/&gt;&lt;/propfind&gt;.
        /// </summary>
        public void Tl(string url)
        {
            string prefix;
            prefix = sA();
            Q(url, "PROPFIND", "<?xml version=\"1.0\" encoding=\"utf-8\"?><" + prefix + "propfind" + Z() + "><" + prefix + "propname/></" + prefix + "propfind>");
        }

        public void TX(string url)
        {
            Q(url, "PROPFIND", BuildPropfindBody());
        }

        public void TK(string url)
        {
            Q(url, "PROPPATCH", BuildPropertyUpdateBody());
        }

        /// <summary>
        /// PROPFIND with an empty body; resources is cleared first so L starts a fresh list, and W
        /// is true while the call runs.
        /// </summary>
        public void Tr(string url)
        {
            W = true;
            resources.Clear();
            Q(url, "PROPFIND", "");
            W = false;
        }

        /// <summary>
        /// Each call returns a new Riw seeded with otherHeaders, plus Cache-Control: no-cache
        /// whenever KK().v() is positive.
        /// </summary>
        protected internal Riw FN()
        {
            Riw headers;
            headers = new Riw(otherHeaders);
            if (KK().v() > 0)
            {
                headers.Fz("Cache-Control: no-cache\r\n");
            }
            return headers;
        }

        /// <summary>
        /// Shared by COPY and MOVE: Destination, Depth and Overwrite T or F come from base.P (set
        /// by Ts), an If header is added when a lock token is held, and "207" becomes error 471.
        /// </summary>
        private void SendCopyOrMove(string method, string source, string destination)
        {
            Riw headers;
            headers = FN();
            headers.Fz("Destination: " + destination + "\r\n");
            WriteDepthHeader(headers);
            if (base.P)
            {
                headers.Fz("Overwrite: " + "T" + "\r\n");
            }
            else
            {
                headers.Fz("Overwrite: " + "F" + "\r\n");
            }
            if (state.W.Length > 0)
            {
                headers.Fz("If: (<" + state.W + ">)\r\n");
            }
            if (state.Q.Length > 0)
            {
                bc(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(state.Q));
            }
            this.Fa();
            Um(method);
            bs(source);
            pm(headers.B());
            try
            {
                bq(2);
            }
            finally
            {
                Um("");
            }
            if (br(Ks()).Equals("207"))
            {
                throw new CodedException(471, "Server error: " + Ks());
            }
        }

        /// <summary>
        /// Known scope and type values get the DAV prefix and any other value is written as given.
        /// With prefix "D:" and scope "exclusive" this emits
        /// &lt;D:lockscope&gt;&lt;D:exclusive/&gt;&lt;/D:lockscope&gt;; the owner element is
        /// written even when state.J is empty.
        /// </summary>
        private string BuildLockBody()
        {
            Riw body;
            string element = null;
            body = new Riw();
            string prefix = sA();
            body.Fz("<?xml version=\"1.0\" encoding=\"utf-8\"?>").Fz("<" + prefix + "lockinfo" + Z() + ">");
            if (state.t.Length > 0)
            {
                element = state.t;
                if (element.Equals("exclusive") || element.Equals(LockScopeShared))
                {
                    element = prefix + element;
                }
                body.Fz("<" + prefix + "lockscope>").Fz("<" + element + "/>").Fz("</" + prefix + "lockscope>");
            }
            if (lockType.Length > 0)
            {
                element = lockType;
                if (element.Equals("write"))
                {
                    element = prefix + element;
                }
                body.Fz("<" + prefix + "locktype>").Fz("<" + element + "/>").Fz("</" + prefix + "locktype>");
            }
            body.Fz("<" + prefix + "owner>").Fz("<" + prefix + "href>").Fz(state.J).Fz("</" + prefix + "href>").Fz("</" + prefix + "owner>");
            body.Fz("</" + prefix + "lockinfo>");
            return body.B();
        }

        /// <summary>
        /// The last entry with namespace "DAV:" and a real prefix wins, so ("DAV:", "D") gives
        /// "D:". With none, it returns "" and elements fall under the xmlns default from bz.
        /// </summary>
        protected internal virtual string sA()
        {
            string prefix = null;
            prefix = "";
            for (int i = 0; i < A.v(); i++)
            {
                Rag ns = (Rag)A.r(i);
                if (!ns.f().Equals("DAV:") || ns.K().Length == 0 || ns.K().Equals("xmlns"))
                {
                    continue;
                }
                prefix = ((Rag)A.r(i)).K() + ":";
            }
            return prefix;
        }

        /// <summary>
        /// An empty property list gives &lt;allprop/&gt;. Otherwise each property is named under
        /// the prefix of its own namespace, or under the DAV prefix when it has no namespace.
        /// </summary>
        private string BuildPropfindBody()
        {
            Riw body;
            body = new Riw();
            body.Fz("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            string prefix = sA();
            body.Fz("<" + prefix + "propfind" + Z() + ">");
            if (state.U.v() == 0)
            {
                body.Fz("<" + prefix + "allprop/>");
            }
            else
            {
                body.Fz("<" + prefix + "prop>");
                for (int i = 0; i < state.U.v(); i++)
                {
                    Rva property = TT(i);
                    body.Fz("<").Fz(property.D().Length > 0 ? PrefixFor(property.D()) : prefix).Fz(property.w() + "/>");
                }
                body.Fz("</" + prefix + "prop>");
            }
            body.Fz("</" + prefix + "propfind>");
            return body.B();
        }

        /// <summary>
        /// Returns the first non-"xmlns" prefix declared for the URI, or "" when none is declared,
        /// so the element is written without a prefix.
        /// </summary>
        private string PrefixFor(string namespaceUri)
        {
            for (int i = 0; i < A.v(); i++)
            {
                Rag ns = (Rag)A.r(i);
                if (ns.f().Equals(namespaceUri) && !ns.K().Equals("xmlns"))
                {
                    return ns.K() + ":";
                }
            }
            return "";
        }

        /// <summary>
        /// Each property whose operation is non-zero gets its own set or remove block. Property
        /// "displayname" with value "Doc", operation 1 and prefix "D:" gives
        /// &lt;D:set&gt;&lt;D:prop&gt;&lt;D:displayname&gt;Doc&lt;/D:displayname&gt;&lt;/D:prop&gt;&lt;/D:set&gt;,
        /// and an empty value gives a self-closing element.
        /// </summary>
        private string BuildPropertyUpdateBody()
        {
            Riw body;
            int operation;
            bool hasOperations;
            Rva property;
            body = new Riw();
            string prefix = sA();
            body.Fz("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            body.Fz("<" + prefix + "propertyupdate" + Z() + ">");
            hasOperations = false;
            for (int i = 0; i < state.U.v(); i++)
            {
                operation = TT(i).O();
                if (operation == 0)
                {
                    continue;
                }
                hasOperations = true;
                property = TT(i);
                body.Fz("<" + prefix + operationNames[operation] + ">").Fz("<" + prefix + "prop>").Fz("<" + (property.D().Length > 0 ? PrefixFor(property.D()) : prefix) + property.w());
                if (property.C().Length > 0)
                {
                    body.Fz(">" + property.C() + "</").Fz(property.D().Length > 0 ? PrefixFor(property.D()) : prefix).Fz(property.w() + ">");
                }
                else
                {
                    body.Fz("/>");
                }
                body.Fz("</" + prefix + "prop>").Fz("</" + prefix + operationNames[operation] + ">");
            }
            // Throws c (477) when every property has operation 0, before the body is closed.
            if (!hasOperations)
            {
                throw new CodedException(c, "PatchProperties cannot be performed when no property operations are specified.");
            }
            body.Fz("</" + prefix + "propertyupdate>");
            return body.B();
        }

        /// <summary>
        /// The caller builds the body before this runs, so emptying the property and namespace
        /// lists here does not change what is sent. parseState 1 lets cc feed the reply to state.i,
        /// which is prepared with Fe first.
        /// </summary>
        protected internal void Q(string url, string method, string body)
        {
            this.Fa();
            Riw headers;
            headers = FN();
            WriteDepthHeader(headers);
            pm(headers.B());
            bz("text/xml; charset=\"utf-8\"");
            Um(method);
            bs(url);
            bc(Asn1Codec.PemEncodingHelper.EncodeAsciiOrLatin(body));
            parseState = 1;
            state.U.P(0);
            A.Clear();
            state.i.Fe();
            try
            {
                bq(2);
            }
            finally
            {
                bc(ComponentCore.gfr);
                Um("");
                parseState = 0;
            }
        }

        /// <summary>
        /// Saves the URL and a clone of the KK() headers, with a failed clone leaving them unsaved,
        /// then resets the base with bb and restores the URL, state.F, gle and the saved headers.
        /// </summary>
        protected internal void Fa()
        {
            RjL savedHeaders = null;
            string url = base.w();
            try
            {
                savedHeaders = (RjL)KK().Clone();
            }
            catch (System.Exception)
            {
            }
            base.bb();
            this.O(url);
            Ym(state.F);
            this.Yi(gle);
            if (savedHeaders != null)
            {
                bJ(savedHeaders);
            }
        }

        /// <summary>
        /// Always forwards the data to events first. It then parses only direction 1 while
        /// parseState is 1 and the status starts with "2", so a "207" body is parsed and a "404"
        /// body is not; parse errors go to B and are never thrown out.
        /// </summary>
        public override void cc(int direction, long position, byte[] data)
        {
            if (events != null)
            {
                events.xW(direction, position, gja[direction].u(position), data);
            }
            try
            {
                if (direction == 1 && parseState == 1 && br(Ks()).StartsWith("2"))
                {
                    try
                    {
                        string text = TextByteUtil.Hu(data);
                        state.i.hU(text);
                    }
                    catch (CodedException error)
                    {
                        B(error);
                    }
                }
            }
            catch (CodedException)
            {
            }
        }

        public override void lY(string name, int code, string description, string detail)
        {
            if (events != null)
            {
                events.RY(name, code, description);
            }
        }

        public override void YY(int code, string description)
        {
            if (events != null)
            {
                events.We(code, description);
            }
        }

        public override void YU(int code, string description)
        {
            base.YU(code, description);
            if (events != null)
            {
                events.Wc(code, description);
            }
        }

        public override void Yp(string name, string value)
        {
            // Forwarded only while gga is null.
            if (events != null && gga == null)
            {
                events.WI(name, value);
            }
        }

        public override void Yn(string name, bool[] flags)
        {
            if (events != null)
            {
                events.WR(name, flags);
            }
        }

        public override void cI(string name, int code, string description)
        {
            if (events != null)
            {
                events.Rk(name, code, description);
            }
        }

        public override void cR(int code, string name, string description)
        {
            if (events != null)
            {
                events.Rt(code, name, description);
            }
        }

        public override void ds(int direction)
        {
            if (events != null)
            {
                events.FI(direction);
            }
        }

        public override void dh(int direction)
        {
            if (events != null)
            {
                events.FR(direction);
            }
        }

        public override void YI(int level, string message)
        {
            if (events != null)
            {
                events.Wk(level, message);
            }
        }

        public override void Y(string first, string second, string third, string fourth, string fifth, bool Flag)
        {
            // Like Yp, forwarded only while gga is null.
            if (events != null && gga == null)
            {
                events.d(first, second, third, fourth, fifth, Flag);
            }
        }

        public void i(string name, string value)
        {
            if (events != null)
            {
                events.WY(name, value);
            }
        }

        /// <summary>
        /// Stores the entry when state.v is -1, which means no limit, or when state.v is positive
        /// and not yet reached; with state.v 2 a third entry is dropped, and 0 stores none. The
        /// event fires either way, without Flag.
        /// </summary>
        public virtual void L(string uri, string displayName, string contentLength, string contentType, string lastModified, string etag, bool Flag)
        {
            RvQ resource;
            if (state.v == -1 || (state.v > 0 && resources.v() < state.v))
            {
                resource = new RvQ(uri, displayName, contentLength, contentType, lastModified, etag, Flag);
                resources.u(resource);
            }
            if (events != null)
            {
                events.j(uri, displayName, contentLength, contentType, lastModified, etag);
            }
        }
    }
}
