/*
 * Runs one message operation at a time over byte streams. Going by its error texts, the operations
 * are: encrypting for certificates, producing output with a digital id, decrypting, verifying
 * signatures, or decrypting and verifying together. Options, certificate lists and header lists
 * stay in fields between runs. Pt is the entry point: it clears the digest l, records the
 * operation code in jga, lets BN pick the streams, dispatches to Be, Bf, Bd, BV, BP, BM or BB, and
 * on success lets BR capture in-memory output into base.Y and close the streams it owns. Each
 * operation either hands the streams and both header lists to an FdQ when UseAlternateProcessor is
 * true, or configures an Fdk (codes 2 to 4) or an FdR (codes 5 to 7) from the fields. Results stay
 * in jgo, jhb, p and l for the getters, dx offers many flags under text names, and J, i, Pf and O
 * do similar work without going through Pt.
 */
using System;
using System.Collections;
using System.IO;
using MelmeTro;

namespace kwo170n
{
    /// <summary>
    /// Implements Fdp, so it can serve as an event sink itself; YI, YR and nW at the end pass each
    /// event on to eventSink when one was given.
    /// </summary>
    internal sealed class FdT : ComponentCore, Fdp
    {
        public const int j = 0;

        public const int t = 1;

        public const int M = 2;

        public const int x = 3;

        public const int jft = 4;

        public const int jfu = 5;

        public const int c = 6;

        /// <summary>
        /// The internal values 0 through 8 span the same range as the operation codes that Pt
        /// switches on and that jga records.
        /// </summary>
        internal const int jfv = 0;

        internal const int jfw = 1;

        internal const int s = 2;

        internal const int o = 3;

        internal const int V = 4;

        internal const int jfx = 5;

        internal const int n = 6;

        internal const int jfy = 7;

        internal const int jfz = 8;

        /// <summary>
        /// Operation code of the run in progress. Pt sets it before BN runs, BN and BR compare it
        /// with 8, and it is back at 0 after a successful run or after Bt.
        /// </summary>
        protected internal int jga;

        /// <summary>
        /// Key length in bits that fP derives from the algorithm name; 0 when neither a listed name
        /// nor the id fallback matched.
        /// </summary>
        protected internal int b;

        /// <summary>
        /// Passed to each Fdk y call in Be, Bf, Bd and J. dx exposes it as ApplyB64Encoding, and
        /// setting it there also sets jgc to the opposite value.
        /// </summary>
        protected internal bool jgb;

        /// <summary>
        /// Handed to Fdk.f in Bf, Bd, J and Pf. It starts false, the opposite of jgb's initial
        /// true, and g can set it on its own.
        /// </summary>
        protected internal bool jgc;

        /// <summary>
        /// Hash selector read by fz; r sets it, and Bf and Bd reset it to 0, a value for which fz
        /// stores nothing.
        /// </summary>
        protected internal int d;

        /// <summary>
        /// True only when BN created the input stream itself instead of taking R. It marks that
        /// this object owns that stream and must close it.
        /// </summary>
        protected internal bool jgd;

        /// <summary>
        /// Ownership flag for the output stream. When true, BR copies the output into base.Y
        /// (except for code 8) and closes the stream.
        /// </summary>
        protected internal bool h;

        protected internal bool jge;

        /// <summary>
        /// Exposed by dx as GenerateSignatureTimestamp and passed to Fdk.gg in Bf and Bd.
        /// </summary>
        protected internal bool W;

        protected internal bool jgf;

        /// <summary>
        /// Set by fh, read by tP, and passed to Fdk.gn in Bf and Bd.
        /// </summary>
        protected internal bool v;

        /// <summary>
        /// Exposed by dx as IncludeHeaders. When true, Be, Bf and Bd write the Fdk.Q() header text
        /// into the output instead of jgo, and BV, BP and BM always consume a leading header block
        /// with By.
        /// </summary>
        protected internal bool e;

        /// <summary>
        /// Exposed by dx as IncludeInternalHeaders; Be and Bf pass jgt to Fdk.y only when it is
        /// true and an empty string otherwise.
        /// </summary>
        protected internal bool jgg;

        /// <summary>
        /// Exposed by dx as ParseInternalHeaders and handed to FdR.u in BV and BP.
        /// </summary>
        protected internal bool jgh;

        /// <summary>
        /// Exposed by dx as useOAEP and handed to Fdk.O in Be, Bd and J.
        /// </summary>
        protected internal bool jgi;

        /// <summary>
        /// Exposed by dx as UseOldRSA. The constructor clears it when ComponentCore.K is set, and a
        /// UseFIPSCompliantAPI write sets it to the opposite of the written value.
        /// </summary>
        protected internal bool jgj;

        /// <summary>
        /// Exposed by dx as UsePSS and set by fs. It goes to Fdk.gA in Bf, Bd, J and Pf.
        /// </summary>
        protected internal bool m;

        /// <summary>
        /// Exposed by dx as RequireOAEP and handed to FdR.fh in every FdR-based operation.
        /// </summary>
        protected internal bool U;

        /// <summary>
        /// Exposed by dx as RequirePSS and handed to FdR.fV in every FdR-based operation.
        /// </summary>
        protected internal bool jgk;

        /// <summary>
        /// Exposed by dx as UseRandomFilling, handed to FdR.fb in BV and BM; Bt restores it to
        /// true.
        /// </summary>
        protected internal bool jgl;

        /// <summary>
        /// Exposed by dx as CheckRSADigestInfo and handed to FdR.fY.
        /// </summary>
        protected internal bool jgm;

        /// <summary>
        /// Exposed by dx as WrapDigestInfo through O and ff, and handed to Fdk.gh.
        /// </summary>
        protected internal bool jgn;

        /// <summary>
        /// Input header list. fo and fu render it as header text for FdR and for the content
        /// checks. By adds a header block read from the input to it, and Be, Bf and Bd build the
        /// outgoing content headers from it.
        /// </summary>
        protected internal ObjectVector T;

        /// <summary>
        /// Output header list. fE adds the header text returned by Fdk.Q or FdR.r, and tC, tH, tN
        /// and qN read it back.
        /// </summary>
        protected internal ObjectVector jgo;

        /// <summary>
        /// Encryption certificates as RSS entries. E wraps raw bytes into this list, and Bl
        /// requires at least one entry whose S() array is non-empty.
        /// </summary>
        protected internal ObjectVector jgp;

        /// <summary>
        /// Filled from FdR.vt() by BP, BM and i, passed to FdS.Q by O, and returned by tO.
        /// </summary>
        protected internal ObjectVector p;

        /// <summary>
        /// Plain text values with simple setters and getters (fl/qB, fa/qf, fI/qP); nothing else in
        /// this class reads them.
        /// </summary>
        protected internal string jgq;

        protected internal string Y;

        protected internal string jgr;

        protected internal string jgs;

        /// <summary>
        /// Hash name, normalized by fr. Bt sets "SHA256", O replaces it with what FdS reports, and
        /// Bf, Bd, J and Pf hand it to Fdk.gS.
        /// </summary>
        protected internal string F;

        protected internal string jgt;

        protected internal string jgu;

        /// <summary>
        /// Exposed by dx as RecipientCert, while jgv below is RecipientCertFile. Both are handed to
        /// FdR in BV and BM.
        /// </summary>
        protected internal string A;

        protected internal string jgv;

        protected internal string I;

        protected internal string jgw;

        protected internal string jgx;

        /// <summary>
        /// Digest bytes. Bu resets them at the start of each Pt run, and fz, O and i store new
        /// values; qK returns them base64-encoded.
        /// </summary>
        protected internal byte[] l;

        /// <summary>
        /// Caller-supplied input set by P(StreamWrapperBase); BN takes it ahead of any file or
        /// inputData.
        /// </summary>
        protected internal StreamWrapperBase R;

        /// <summary>
        /// Caller-supplied output set by D; BN takes it ahead of outputFile or an in-memory buffer.
        /// </summary>
        protected internal StreamWrapperBase jgy;

        /// <summary>
        /// Created once in the constructor and reconfigured by every Bf run; fK forwards its flag
        /// here.
        /// </summary>
        protected internal RpB jgz;

        /// <summary>
        /// Digital id. BI requires it to be non-null with Do() true, UseAlternateProcessor inspects
        /// its Dz(), and it goes to Fdk.S and FdR.P.
        /// </summary>
        protected internal RSS jha;

        /// <summary>
        /// Signer certificate. BP, BM and i read it back from FdR.J() and O from FdS, and
        /// GetSignerCertificates adds it to the list offered for verification.
        /// </summary>
        protected internal RSS jhb;

        /// <summary>
        /// Set by u(RSS) and handed to FdR.D in BV only.
        /// </summary>
        protected internal RSS jhc;

        /// <summary>
        /// Set by K(RSS), read by C, and handed to Fdk.g wherever an Fdk carries the digital id.
        /// </summary>
        protected internal RSS k;

        /// <summary>
        /// Returned by w for callers to fill; GetSignerCertificates passes its entries into the
        /// certificate list ahead of jhb.
        /// </summary>
        protected internal ObjectVector jhd;

        /// <summary>
        /// Built in the constructor as a table from attribute OID text to short names such as CN
        /// and OU.
        /// </summary>
        protected internal Hashtable q;

        /// <summary>
        /// Assigned only when the constructor's first argument implements Fdp; otherwise events are
        /// not passed on.
        /// </summary>
        private Fdp eventSink;

        /// <summary>
        /// Fallback input bytes used by BN when no caller stream is set and
        /// TextByteUtil.ca(settings.k) holds; Bt resets it.
        /// </summary>
        private byte[] inputData;

        /// <summary>
        /// Path BN opens for output when no caller stream is set and TextByteUtil.ca(outputFile) is
        /// false; Bt clears it.
        /// </summary>
        private string outputFile;

        private StreamWrapperBase inputStream;

        private StreamWrapperBase outputStream;

        /// <summary>
        /// Exposed by dx as CloseOutputStreamAfterProcess. When true, BR also closes an output
        /// stream the caller supplied.
        /// </summary>
        private bool closeOutputStream;

        /// <summary>
        /// Groups the OAEP names R, S and D, the input path k, the close-input flag dit and the
        /// lazily created alternate processor A.
        /// </summary>
        private nYk.c settings;

        /// <summary>
        /// ab becomes the event sink only if it is an Fdp; ac is passed both to the base and to the
        /// RpB kept in jgz.
        /// </summary>
        public FdT(object ab, object ac) : base(ac)
        {
            this.jgb = true;
            this.jgc = false;
            this.d = 0;
            this.jgd = false;
            this.h = false;
            this.W = true;
            this.v = false;
            this.e = false;
            this.jgg = true;
            this.jgh = true;
            this.jgi = false;
            this.jgj = true;
            this.m = false;
            this.U = false;
            this.jgk = false;
            this.jgl = true;
            this.jgm = true;
            this.jgn = true;
            // Initial OAEP hash name. Bt does not touch settings.R, S or D, so values written
            // through fM, fQ and fg survive later resets.
            this.settings.R = "sha256";
            this.settings.S = "";
            this.settings.D = "";
            this.T = new ObjectVector();
            this.jgo = new ObjectVector();
            this.jgp = new ObjectVector();
            this.p = new ObjectVector();
            this.jgq = "";
            this.Y = "";
            this.jgr = "";
            this.jgs = "";
            this.F = "";
            this.jgt = "";
            this.jgu = "";
            this.A = "";
            this.jgv = "";
            this.I = "";
            this.jgw = "";
            this.jgx = "";
            this.l = ComponentCore.gfr;
            this.R = null;
            this.jgy = null;
            this.jha = null;
            this.jhb = null;
            this.jhc = null;
            this.k = null;
            this.jhd = new ObjectVector();
            this.q = new Hashtable();
            this.settings.A = null;
            this.eventSink = null;
            // An ab that is not an Fdp, null included, leaves eventSink null, and YI, YR and nW
            // then do nothing.
            bool flag = !(ab is Fdp);
            if (!flag)
            {
                this.eventSink = (Fdp)ab;
            }
            // jgz and the three lists must exist before Bt runs, because Bt clears T, jgo and jgp
            // through RXH.a and calls fP and fr.
            this.jgz = new RpB(null, ac);
            this.Bt();
            // The OID table is filled after Bt, once per object. Bt never clears q, so a reset
            // keeps these entries.
            HashtableProxy.w(this.q, "1.2.840.113549.1.9.1", "E");
            HashtableProxy.w(this.q, "2.5.4.3", "CN");
            HashtableProxy.w(this.q, "2.5.4.6", "C");
            HashtableProxy.w(this.q, "2.5.4.7", "L");
            HashtableProxy.w(this.q, "2.5.4.8", "S");
            HashtableProxy.w(this.q, "2.5.4.9", "STREET");
            HashtableProxy.w(this.q, "2.5.4.10", "O");
            HashtableProxy.w(this.q, "2.5.4.11", "OU");
            HashtableProxy.w(this.q, "2.5.4.12", "T");
            HashtableProxy.w(this.q, "2.5.4.17", "PostalCode");
            // When ComponentCore.K is set (the value dx reports for UseFIPSCompliantAPI), the
            // object starts with P(false) and jgj false. This is the same state a
            // UseFIPSCompliantAPI write of true produces in dx.
            flag = !ComponentCore.K;
            if (!flag)
            {
                this.P(false);
                this.jgj = false;
            }
        }

        /// <summary>
        /// Typed wrapper over dx that casts its result to string.
        /// </summary>
        public string f(RTZ ab)
        {
            object obj = this.dx(ab);
            return (string)obj;
        }

        /// <summary>
        /// Tests ab's name with ab.y against a fixed list, in order. In most branches, when ab.a()
        /// is true the current value is returned as text; otherwise the value from ab.B() or ab.m()
        /// is stored and an empty string is returned. Names that match nothing reach base.dx, whose
        /// result is returned.
        /// </summary>
        protected internal override string dx(RTZ ab)
        {
            object obj;
            // Any use of GenerateSignatureTimestamp throws code 204 when base.u() is false, before
            // the read or write form is even checked.
            bool flag = !ab.y("GenerateSignatureTimestamp");
            if (!flag)
            {
                flag = base.u();
                if (!flag)
                {
                    throw new CodedException(204, "Generating timestamps is not configurable when using the Crypto API.");
                }
                flag = !ab.a();
                if (!flag)
                {
                    // Boolean values are rendered through ConcatProxy.K with per-call character
                    // arguments; the same pattern repeats for the later boolean names.
                    obj = ConcatProxy.K<object, object>("", this.W, 'æ', '\u0099');
                }
                else
                {
                    this.W = ab.B();
                    obj = "";
                }
            }
            else
            {
                flag = !ab.y("IncludeHeaders");
                if (!flag)
                {
                    flag = !ab.a();
                    if (!flag)
                    {
                        obj = ConcatProxy.K<object, object>("", this.e, '˃', 'ʼ');
                    }
                    else
                    {
                        this.e = ab.B();
                        obj = "";
                    }
                }
                else
                {
                    flag = !ab.y("UseRandomFilling");
                    if (!flag)
                    {
                        flag = !ab.a();
                        if (!flag)
                        {
                            obj = ConcatProxy.K<object, object>("", this.jgl, 'ɧ', 'Ș');
                        }
                        else
                        {
                            this.jgl = ab.B();
                            obj = "";
                        }
                    }
                    else
                    {
                        flag = !ab.y("RecipientCert");
                        if (!flag)
                        {
                            flag = !ab.a();
                            if (!flag)
                            {
                                obj = this.A;
                            }
                            else
                            {
                                this.A = ab.m();
                                obj = "";
                            }
                        }
                        else
                        {
                            flag = !ab.y("RecipientCertFile");
                            if (!flag)
                            {
                                flag = !ab.a();
                                if (!flag)
                                {
                                    obj = this.jgv;
                                }
                                else
                                {
                                    this.jgv = ab.m();
                                    obj = "";
                                }
                            }
                            else
                            {
                                flag = !ab.y("ApplyB64Encoding");
                                if (!flag)
                                {
                                    flag = !ab.a();
                                    if (!flag)
                                    {
                                        obj = ConcatProxy.K<object, object>("", this.jgb, '\u009D', 'â');
                                    }
                                    else
                                    {
                                        this.jgb = ab.B();
                                        // Keeps jgc the opposite of jgb. For example, writing
                                        // ApplyB64Encoding as false leaves jgb false and jgc true.
                                        this.jgc = !this.jgb;
                                        obj = "";
                                    }
                                }
                                else
                                {
                                    flag = !ab.y("ParseInternalHeaders");
                                    if (!flag)
                                    {
                                        flag = !ab.a();
                                        if (!flag)
                                        {
                                            obj = ConcatProxy.K<object, object>("", this.jgh, 'ʜ', 'ˣ');
                                        }
                                        else
                                        {
                                            this.jgh = ab.B();
                                            obj = "";
                                        }
                                    }
                                    else
                                    {
                                        flag = !ab.y("IncludeInternalHeaders");
                                        if (!flag)
                                        {
                                            flag = !ab.a();
                                            if (!flag)
                                            {
                                                obj = ConcatProxy.K<object, object>("", this.jgg, 'ƛ', 'Ǥ');
                                            }
                                            else
                                            {
                                                this.jgg = ab.B();
                                                obj = "";
                                            }
                                        }
                                        else
                                        {
                                            // InputMessageSigned has only a read form. A write of
                                            // this name fails this test, passes every later name
                                            // test and ends in base.dx.
                                            flag = !ab.y("InputMessageSigned") || !ab.a();
                                            if (!flag)
                                            {
                                                obj = ConcatProxy.K<object, object>("", this.tw(), 'Ǜ', 'Ƥ');
                                            }
                                            else
                                            {
                                                // InputMessageEncrypted is read-only in the same way
                                                // and reports tJ.
                                                flag = !ab.y("InputMessageEncrypted") || !ab.a();
                                                if (!flag)
                                                {
                                                    obj = ConcatProxy.K<object, object>("", this.tJ(), 'ͺ', '̅');
                                                }
                                                else
                                                {
                                                    flag = !ab.y("useOAEP");
                                                    if (!flag)
                                                    {
                                                        flag = !ab.a();
                                                        if (!flag)
                                                        {
                                                            obj = ConcatProxy.K<object, object>("", this.jgi, 'ɻ', 'Ȅ');
                                                        }
                                                        else
                                                        {
                                                            this.jgi = ab.B();
                                                            obj = "";
                                                        }
                                                    }
                                                    else
                                                    {
                                                        flag = !ab.y("OAEPRSAHashAlgorithm");
                                                        if (!flag)
                                                        {
                                                            flag = !ab.a();
                                                            if (!flag)
                                                            {
                                                                return TwoPartConcatProxy.B<string, string>("", this.qw(), 'Ǝ', 414);
                                                            }
                                                            // After fM stores the name, control leaves this
                                                            // chain and reaches base.dx, whose result is
                                                            // returned. OAEPMGF1HashAlgorithm and OAEPParams
                                                            // writes below behave the same way.
                                                            this.fM(ab.m());
                                                        }
                                                        else
                                                        {
                                                            flag = !ab.y("OAEPMGF1HashAlgorithm");
                                                            if (!flag)
                                                            {
                                                                flag = !ab.a();
                                                                if (!flag)
                                                                {
                                                                    return TwoPartConcatProxy.B<string, string>("", this.qJ(), 'ʞ', 654);
                                                                }
                                                                this.fQ(ab.m());
                                                            }
                                                            else
                                                            {
                                                                flag = !ab.y("OAEPParams");
                                                                if (!flag)
                                                                {
                                                                    flag = !ab.a();
                                                                    if (!flag)
                                                                    {
                                                                        return TwoPartConcatProxy.B<string, string>("", this.qS(), 'ʵ', 677);
                                                                    }
                                                                    this.fg(ab.m());
                                                                }
                                                                else
                                                                {
                                                                    // From here each branch returns directly. UseOldRSA
                                                                    // through CheckRSADigestInfo test ab.a() without
                                                                    // negation, so the write happens on the false side.
                                                                    flag = !ab.y("UseOldRSA");
                                                                    if (!flag)
                                                                    {
                                                                        flag = ab.a();
                                                                        if (!flag)
                                                                        {
                                                                            this.jgj = ab.B();
                                                                            return "";
                                                                        }
                                                                        return (string)ConcatProxy.K<object, object>("", this.jgj, 'Ȏ', 'ɱ');
                                                                    }
                                                                    flag = !ab.y("UsePSS");
                                                                    if (!flag)
                                                                    {
                                                                        flag = ab.a();
                                                                        if (!flag)
                                                                        {
                                                                            this.m = ab.B();
                                                                            return "";
                                                                        }
                                                                        return (string)ConcatProxy.K<object, object>("", this.m, 'ɬ', 'ȓ');
                                                                    }
                                                                    flag = !ab.y("RequireOAEP");
                                                                    if (!flag)
                                                                    {
                                                                        flag = ab.a();
                                                                        if (!flag)
                                                                        {
                                                                            this.U = ab.B();
                                                                            return "";
                                                                        }
                                                                        return (string)ConcatProxy.K<object, object>("", this.U, '\u008E', 'ñ');
                                                                    }
                                                                    flag = !ab.y("RequirePSS");
                                                                    if (!flag)
                                                                    {
                                                                        flag = ab.a();
                                                                        if (!flag)
                                                                        {
                                                                            this.jgk = ab.B();
                                                                            return "";
                                                                        }
                                                                        return (string)ConcatProxy.K<object, object>("", this.jgk, '\u0016', 'i');
                                                                    }
                                                                    flag = !ab.y("CheckRSADigestInfo");
                                                                    if (!flag)
                                                                    {
                                                                        flag = ab.a();
                                                                        if (!flag)
                                                                        {
                                                                            this.jgm = ab.B();
                                                                            return "";
                                                                        }
                                                                        return (string)ConcatProxy.K<object, object>("", this.jgm, 'ş', 'Ġ');
                                                                    }
                                                                    flag = !ab.y("WrapDigestInfo");
                                                                    if (!flag)
                                                                    {
                                                                        flag = !ab.a();
                                                                        if (!flag)
                                                                        {
                                                                            return (string)ConcatProxy.K<object, object>("", this.O(), '\u0093', 'ì');
                                                                        }
                                                                        this.ff(ab.B());
                                                                        return "";
                                                                    }
                                                                    flag = !ab.y("CloseInputStreamAfterProcess");
                                                                    if (!flag)
                                                                    {
                                                                        flag = !ab.a();
                                                                        if (!flag)
                                                                        {
                                                                            return (string)ConcatProxy.K<object, object>("", this.settings.dit, 'Ɠ', 'Ǭ');
                                                                        }
                                                                        this.settings.dit = ab.B();
                                                                        return "";
                                                                    }
                                                                    flag = !ab.y("CloseOutputStreamAfterProcess");
                                                                    if (!flag)
                                                                    {
                                                                        flag = !ab.a();
                                                                        if (!flag)
                                                                        {
                                                                            return (string)ConcatProxy.K<object, object>("", this.closeOutputStream, 'ϗ', 'Ψ');
                                                                        }
                                                                        this.closeOutputStream = ab.B();
                                                                        return "";
                                                                    }
                                                                    // SMIMECapabilities, SignatureScheme and
                                                                    // EncryptionPaddingScheme are read-only. BP or O
                                                                    // fill I, O fills jgw, and BV fills jgx.
                                                                    flag = !ab.y("SMIMECapabilities") || !ab.a();
                                                                    if (!flag)
                                                                    {
                                                                        return this.I;
                                                                    }
                                                                    flag = !ab.y("SignatureScheme") || !ab.a();
                                                                    if (!flag)
                                                                    {
                                                                        return this.jgw;
                                                                    }
                                                                    flag = !ab.y("EncryptionPaddingScheme") || !ab.a();
                                                                    if (!flag)
                                                                    {
                                                                        return this.jgx;
                                                                    }
                                                                    // Reports the negation of base.u(), the value
                                                                    // UseInternalSecurityAPI reports directly, and
                                                                    // writes by passing the negated value to P.
                                                                    flag = !ab.y("UseCryptoAPI");
                                                                    if (!flag)
                                                                    {
                                                                        flag = !ab.a();
                                                                        if (!flag)
                                                                        {
                                                                            return (string)ConcatProxy.K<object, object>("", !base.u(), 'μ', 'σ');
                                                                        }
                                                                        this.P(!ab.B());
                                                                        return "";
                                                                    }
                                                                    // Both forms of CSP throw code 204 when base.u() is
                                                                    // true; otherwise jgu is read through qa or written
                                                                    // through fc.
                                                                    flag = !ab.y("CSP");
                                                                    if (!flag)
                                                                    {
                                                                        flag = !base.u();
                                                                        if (!flag)
                                                                        {
                                                                            throw new CodedException(204, "Getting the CSP is not available when not using the Crypto API.");
                                                                        }
                                                                        flag = !ab.a();
                                                                        if (!flag)
                                                                        {
                                                                            return this.qa();
                                                                        }
                                                                        this.fc(ab.C());
                                                                        return "";
                                                                    }
                                                                    flag = !ab.y("UseInternalSecurityAPI");
                                                                    if (!flag)
                                                                    {
                                                                        flag = !ab.a();
                                                                        if (!flag)
                                                                        {
                                                                            return string.Concat((object)"", (object)base.u());
                                                                        }
                                                                        this.P(ab.B());
                                                                        return "";
                                                                    }
                                                                    // Reads ComponentCore.K. The write form changes P
                                                                    // and jgj and then still hands ab to base.dx,
                                                                    // returning its result.
                                                                    flag = !ab.y("UseFIPSCompliantAPI");
                                                                    if (!flag)
                                                                    {
                                                                        flag = !ab.a();
                                                                        if (!flag)
                                                                        {
                                                                            return string.Concat((object)"", (object)ComponentCore.K);
                                                                        }
                                                                        this.P(!ab.B());
                                                                        this.jgj = !ab.B();
                                                                        return base.dx(ab);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        obj = base.dx(ab);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return (string)obj;
        }

        /// <summary>
        /// BN uses this stream in place of a file or inputData. jgd stays false for it, so BR
        /// closes it only when settings.dit is set.
        /// </summary>
        public void P(StreamWrapperBase ab)
        {
            this.R = ab;
        }

        /// <summary>
        /// Because h stays false for a caller output stream, BR neither copies it into base.Y nor
        /// closes it unless closeOutputStream is set.
        /// </summary>
        public void D(StreamWrapperBase ab)
        {
            this.jgy = ab;
        }

        /// <summary>
        /// Wraps the bytes as an RSS and adds it to jgp, the list Bl inspects before encrypting.
        /// </summary>
        public void E(byte[] ab)
        {
            RSS ab2 = new RSS(ab);
            ListAddProxy.R<object, ArrayList>(this.jgp, ab2, 330, 297);
        }

        /// <summary>
        /// Operation starters that only pass a code to Pt. For example u runs Be with code 2 and y
        /// runs BM with code 7, while a uses code 1, which only resets through Bt.
        /// </summary>
        public void u()
        {
            this.Pt(2);
        }

        public void B()
        {
            this.Pt(3);
        }

        public void f()
        {
            this.Pt(4);
        }

        public void P()
        {
            this.Pt(5);
        }

        public void K()
        {
            this.Pt(6);
        }

        public void y()
        {
            this.Pt(7);
        }

        public void a()
        {
            this.Pt(1);
        }

        /// <summary>
        /// Selects the hash that fz uses; values outside 1 to 6 make fz return without touching l.
        /// </summary>
        public void r(int ab)
        {
            this.d = ab;
        }

        public void a(RSS ab)
        {
            this.jha = ab;
        }

        public RSS N()
        {
            return this.jha;
        }

        public void K(RSS ab)
        {
            this.k = ab;
        }

        public RSS C()
        {
            return this.k;
        }

        public void u(RSS ab)
        {
            this.jhc = ab;
        }

        public void Q(RSS ab)
        {
            this.jhb = ab;
        }

        public RSS H()
        {
            return this.jhb;
        }

        public ObjectVector w()
        {
            return this.jhd;
        }

        public void g(bool ab)
        {
            this.jgc = ab;
        }

        public bool J()
        {
            return this.jgc;
        }

        public void ft(bool ab)
        {
            this.jge = ab;
        }

        public bool S()
        {
            return this.jge;
        }

        public void ff(bool ab)
        {
            this.jgn = ab;
        }

        public bool O()
        {
            return this.jgn;
        }

        /// <summary>
        /// Normalizes the name with ResultColumn.F and TextByteUtil.H, derives the key length b
        /// from six known names, then replaces jgs with Fdj.O of that name.
        /// </summary>
        public void fP(string ab)
        {
            ab = ResultColumn.F<string>(ab, 406, 'ƫ');
            this.jgs = TextByteUtil.H(ab);
            bool flag = StringEqualsProxy.Q<string, string>(this.jgs, "RC2CBC40", 410, 416);
            if (flag)
            {
                this.b = 40;
            }
            else
            {
                flag = StringEqualsProxy.Q<string, string>(this.jgs, "RC2CBC64", 813, 791);
                if (flag)
                {
                    this.b = 64;
                }
                else
                {
                    flag = StringEqualsProxy.Q<string, string>(this.jgs, "RC2CBC128", 936, 914);
                    if (flag)
                    {
                        this.b = 128;
                    }
                    else
                    {
                        flag = StringEqualsProxy.Q<string, string>(this.jgs, "AESCBC128", 838, 892);
                        if (flag)
                        {
                            this.b = 128;
                        }
                        else
                        {
                            flag = StringEqualsProxy.Q<string, string>(this.jgs, "AESCBC192", 383, 325);
                            if (flag)
                            {
                                this.b = 192;
                            }
                            else
                            {
                                flag = StringEqualsProxy.Q<string, string>(this.jgs, "AESCBC256", 984, 994);
                                if (flag)
                                {
                                    this.b = 256;
                                }
                                else
                                {
                                    this.b = 0;
                                }
                            }
                        }
                    }
                }
            }
            this.jgs = Fdj.O(this.jgs);
            // An id reached through Fdj.O that equals one of these two and matched no listed name
            // still gets b = 128. For example, Bt's fP("3DES") matches none of the six names, so b
            // stays 0 unless Fdj.O yields one of these ids.
            flag = (StringEqualsProxy.Q<string, string>(this.jgs, "1.2.840.113549.3.2", 146, 168) || this.jgs.Equals("2.16.840.1.101.3.4.1.2")) && this.b == 0;
            if (flag)
            {
                this.b = 128;
            }
        }

        public string tu()
        {
            return this.jgs;
        }

        public void fW(bool ab)
        {
            this.jgf = ab;
        }

        public bool tB()
        {
            return this.jgf;
        }

        /// <summary>
        /// Sets the content header text. Be, Bf and Bd overwrite jgt on each run, so a value set
        /// here matters mainly to J, which passes jgt as is.
        /// </summary>
        public void fD(string ab)
        {
            this.jgt = TextByteUtil.H(ab);
        }

        public string tf()
        {
            return this.jgt;
        }

        public void fh(bool ab)
        {
            this.v = ab;
        }

        public bool tP()
        {
            return this.v;
        }

        public ObjectVector tK()
        {
            return this.T;
        }

        /// <summary>
        /// fo rendering of the input headers, used by BV and BP as the outer header text for FdR.
        /// </summary>
        public string ty()
        {
            return this.fo(this.T);
        }

        public void fV(ObjectVector ab)
        {
            this.T = ab;
        }

        /// <summary>
        /// Adds header text to T through RjM.w; By uses it to store the header block it consumed.
        /// </summary>
        public void fY(string ab)
        {
            RjM.w(this.T, ab);
        }

        public ObjectVector ta()
        {
            return this.jgo;
        }

        /// <summary>
        /// Walks indices 0 up to ab.v(), casting each entry to RLj. When aR.h of its T() is
        /// positive, that text and ":" are joined first; then " ", its v() and CRLF are joined. fu
        /// differs by passing ": " and no separate space.
        /// </summary>
        public string fo(ObjectVector ab)
        {
            object obj = "";
            int num = 0;
            while (true)
            {
                bool flag = num < ab.v();
                if (!flag)
                {
                    break;
                }
                // Entries for which aR.h of T() is not positive contribute only the space, v() and
                // CRLF.
                flag = aR.h<string>(((RLj)ab.i(num)).T(), 'ϼ', 'Ι') > 0;
                if (flag)
                {
                    obj = RvB.J<string, string, string>((string)obj, ((RLj)ab.i(num)).T(), ":", '̩', 799);
                }
                obj = FL.t<string, string, string, string>((string)obj, " ", ((RLj)ab.i(num)).v(), "\r\n", 736, 'ʴ');
                num++;
            }
            return (string)obj;
        }

        public void fb(ObjectVector ab)
        {
            this.jgo = ab;
        }

        public void fE(string ab)
        {
            RjM.w(this.jgo, ab);
        }

        public string tN()
        {
            string result = this.fo(this.jgo);
            return result;
        }

        /// <summary>
        /// Looks at the output headers jgo. It is true when DeleteTable.t gives something other
        /// than -1 for any of the three markers, after the fo text has passed through
        /// Http2ConnectionState.T.
        /// </summary>
        public bool tC()
        {
            object obj = Http2ConnectionState.T<string>(this.fo(this.jgo), 899, 'Τ');
            return MelmeTro.OdataOps.DeleteTable.t<string, string>((string)obj, "application/pkcs7-signature", 245, 191) != -1 || MelmeTro.OdataOps.DeleteTable.t<string, string>((string)obj, "application/x-pkcs7-signature", 400, 474) != -1 || MelmeTro.OdataOps.DeleteTable.t<string, string>((string)obj, "signed-data", 706, 648) != -1;
        }

        /// <summary>
        /// Same kind of test on jgo for "enveloped-data", with Http2ConnectionState.T applied twice
        /// before the search.
        /// </summary>
        public bool tH()
        {
            return MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>((string)Http2ConnectionState.T<string>(this.fo(this.jgo), 667, 'ʼ'), 569, 'Ȟ'), "enveloped-data", 197, 143) != -1;
        }

        /// <summary>
        /// Reported by dx as InputMessageSigned. It uses the same three markers as tC, but on the
        /// input headers T.
        /// </summary>
        public bool tw()
        {
            string text = Http2ConnectionState.T<string>(this.fo(this.T), 359, 'ŀ');
            bool result;
            if (MelmeTro.OdataOps.DeleteTable.t<string, string>(text, "application/pkcs7-signature", 698, 752) == -1)
            {
                if (!(MelmeTro.OdataOps.DeleteTable.t<string, string>(text, "application/x-pkcs7-signature", 545, 619) != -1))
                {
                    result = (MelmeTro.OdataOps.DeleteTable.t<string, string>(text, "signed-data", 681, 739) != -1);
                    return result;
                }
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Reported by dx as InputMessageEncrypted. It is true when either pkcs7-mime marker is
        /// found in the T text; only the enveloped-data test applies Http2ConnectionState.T once
        /// more.
        /// </summary>
        public bool tJ()
        {
            string text = Http2ConnectionState.T<string>(this.fo(this.T), 963, 'Ϥ');
            bool result;
            if (MelmeTro.OdataOps.DeleteTable.t<string, string>(text, "application/pkcs7-mime", 916, 990) == -1)
            {
                if (MelmeTro.OdataOps.DeleteTable.t<string, string>(text, "application/x-pkcs7-mime", 314, 368) == -1)
                {
                    result = (MelmeTro.OdataOps.DeleteTable.t<string, string>(Http2ConnectionState.T<string>(text, 243, 'Ô'), "enveloped-data", 847, 773) != -1);
                    return result;
                }
            }
            result = true;
            return result;
        }

        public void fx(ObjectVector ab)
        {
            this.jgp = ab;
        }

        public ObjectVector tS()
        {
            return this.jgp;
        }

        public ObjectVector tO()
        {
            return this.p;
        }

        public string qu()
        {
            return this.F;
        }

        /// <summary>
        /// Normalizes the hash name through the same ResultColumn.F, TextByteUtil.H and Fdj.O chain
        /// as fP, but derives no key length.
        /// </summary>
        public void fr(string ab)
        {
            ab = ResultColumn.F<string>(ab, 788, '̩');
            this.F = Fdj.O(TextByteUtil.H(ab));
        }

        public string qB()
        {
            return this.jgq;
        }

        public void fl(string ab)
        {
            this.jgq = ab;
        }

        public string qf()
        {
            return this.Y;
        }

        public void fa(string ab)
        {
            this.Y = ab;
        }

        public string qP()
        {
            return this.jgr;
        }

        public void fI(string ab)
        {
            this.jgr = ab;
        }

        /// <summary>
        /// Any exception while encoding l yields null instead of propagating.
        /// </summary>
        public byte[] qK()
        {
            object result;
            try
            {
                result = Asn1Codec.BufferHelper.EncodeBase64(this.l, false);
            }
            catch (Exception)
            {
                result = null;
            }
            return (byte[])result;
        }

        public bool qy()
        {
            return this.jgb;
        }

        public void fj(bool ab)
        {
            this.jgb = ab;
        }

        /// <summary>
        /// Only forwards to jgz, the RpB that Bf configures on each run.
        /// </summary>
        public void fK(bool ab)
        {
            this.jgz.i(ab);
        }

        protected internal string qa()
        {
            return this.jgu;
        }

        protected internal void fc(string ab)
        {
            this.jgu = ab;
        }

        /// <summary>
        /// Same walk as fo with ": " between the parts. This rendering is what Be, Bf, Bd, BB, BM
        /// and i pass on as header text.
        /// </summary>
        public string fu(ObjectVector ab)
        {
            object obj = "";
            int num = 0;
            while (true)
            {
                bool flag = num >= ab.v();
                if (flag)
                {
                    break;
                }
                Asn1Codec.KeyBase rdE = (RLj)ab.i(num);
                flag = aR.h<string>(((RLj)rdE).T(), '$', 'A') > 0;
                if (flag)
                {
                    obj = RvB.J<string, string, string>((string)obj, ((RLj)rdE).T(), ": ", 'ȫ', 541);
                }
                obj = RvB.J<string, string, string>((string)obj, ((RLj)rdE).v(), "\r\n", '\u038B', 957);
                num++;
            }
            return (string)obj;
        }

        public string qN()
        {
            string result = this.fu(this.jgo);
            return result;
        }

        public bool qC()
        {
            return this.jgj;
        }

        public void fn(bool ab)
        {
            this.jgj = ab;
        }

        public bool qH()
        {
            return this.m;
        }

        public void fs(bool ab)
        {
            this.m = ab;
        }

        /// <summary>
        /// OAEP names live in settings; qw, qJ and qS read them back when Be, Bd and J configure an
        /// Fdk, and dx reaches them by name.
        /// </summary>
        public void fM(string ab)
        {
            this.settings.R = ab;
        }

        public string qw()
        {
            return this.settings.R;
        }

        public string qJ()
        {
            return this.settings.S;
        }

        public void fQ(string ab)
        {
            this.settings.S = ab;
        }

        public void fg(string ab)
        {
            this.settings.D = ab;
        }

        public string qS()
        {
            return this.settings.D;
        }

        /// <summary>
        /// Creates the FdQ on first use and keeps it in settings.A. Bt never clears settings.A, so
        /// one FdQ serves all later runs of this object.
        /// </summary>
        private FdQ GetAlternateProcessor()
        {
            bool flag = this.settings.A == null;
            if (flag)
            {
                this.settings.A = new FdQ(this);
            }
            return (FdQ)this.settings.A;
        }

        /// <summary>
        /// Hashes ab with the algorithm selected by d: 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5
        /// sha-384, 6 sha-512. Any other value leaves l unchanged, and a crypto failure is rethrown
        /// as CodedException.
        /// </summary>
        protected internal void fz(byte[] ab)
        {
            string algName = "";
            bool flag = this.d == 2;
            if (flag)
            {
                algName = "md5";
            }
            else
            {
                flag = this.d == 1;
                if (flag)
                {
                    algName = "sha1";
                }
                else
                {
                    flag = this.d == 4;
                    if (flag)
                    {
                        algName = "sha-256";
                    }
                    else
                    {
                        flag = this.d == 5;
                        if (flag)
                        {
                            algName = "sha-384";
                        }
                        else
                        {
                            flag = this.d == 6;
                            if (flag)
                            {
                                algName = "sha-512";
                            }
                            else
                            {
                                flag = this.d == 3;
                                if (flag)
                                {
                                    algName = "sha-224";
                                }
                                else
                                {
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            try
            {
                // l is replaced only when RaQ.L returns. After a CryptographicException, the
                // previous l stays in place.
                this.l = RaQ.L(algName, ab);
            }
            catch (System.Security.Cryptography.CryptographicException ex)
            {
                throw new CodedException(ex);
            }
        }

        /// <summary>
        /// Pt calls this first, so l holds ComponentCore.gfr until the run stores a digest.
        /// </summary>
        internal void Bu()
        {
            this.l = ComponentCore.gfr;
        }

        /// <summary>
        /// Restores inputs and defaults for the next run. Fields not touched here keep their values
        /// across a reset, for example jha, jhb, jhc, k, jhd, p, the OAEP names, the caller streams
        /// R and jgy, and the boolean options other than jgf, jge and jgl.
        /// </summary>
        public void Bt()
        {
            this.jga = 0;
            this.jgf = true;
            this.jge = true;
            this.inputData = ComponentCore.gfr;
            // base.Y, the captured output returned by BJ, is cleared too, so an earlier run's
            // output is gone after a reset.
            base.Y = ComponentCore.gfr;
            RXH.a<ArrayList>(this.T, 284, 352);
            RXH.a<ArrayList>(this.jgo, 298, 342);
            RXH.a<ArrayList>(this.jgp, 409, 485);
            this.P(true);
            // Sets the default algorithm and hash; fP also recomputes b for the new algorithm.
            this.fP("3DES");
            this.fr("SHA256");
            this.jgt = "Content-Type: text/plain\r\n";
            this.settings.k = "";
            this.outputFile = "";
            this.settings.dit = false;
            this.closeOutputStream = false;
            this.jgl = true;
        }

        /// <summary>
        /// Central run. Bu clears l, jga records ab, BN prepares streams for codes other than 0 and
        /// 1, the switch runs the operation, and BR finishes. The order matters because BN and BR
        /// read jga, and UseAlternateProcessor reads jha and jhb.
        /// </summary>
        internal void Pt(int ab)
        {
            this.Bu();
            this.jga = ab;
            // Codes 0 and 1 only reset the object, so they skip stream setup.
            bool flag = ab != 0 && ab != 1;
            if (flag)
            {
                this.BN();
            }
            try
            {
                int num = ab;
                // A code above 8 matches no case, so such a run only opens and then finishes the
                // streams through BN and BR.
                switch (num)
                {
                    // Bt puts jga back to 0, and the return skips BR because no streams were
                    // opened.
                    case 0:
                    case 1:
                        this.Bt();
                        return;
                    case 2:
                        this.Be();
                        break;
                    case 3:
                        this.Bf();
                        break;
                    case 4:
                        this.Bd();
                        break;
                    case 5:
                        this.BV();
                        break;
                    case 6:
                        this.BP();
                        break;
                    case 7:
                        this.BM();
                        break;
                    // Code 8 still goes through BN, but BN and BR leave FdQ alone for it, and BR
                    // does not copy its output into base.Y.
                    case 8:
                        this.BB();
                        break;
                }
            }
            catch (CodedException ex)
            {
                // On an CodedException failure, streams opened here are closed before rethrowing; streams the
                // caller passed in (jgd and h false) are left open for the caller.
                flag = this.UseAlternateProcessor();
                if (flag)
                {
                    // With the alternate processor in use, FdQ.Q does the cleanup and no streams
                    // are closed here.
                    this.GetAlternateProcessor().Q();
                }
                else
                {
                    // Failures while closing are swallowed so that the original CodedException is
                    // the one rethrown. Exceptions of other types skip this block entirely.
                    try
                    {
                        flag = this.jgd;
                        if (flag)
                        {
                            this.inputStream.bF();
                            this.inputStream = null;
                        }
                        flag = this.h;
                        if (flag)
                        {
                            this.outputStream.bF();
                            this.outputStream = null;
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
                throw ex;
            }
            // Reached only on success: BR captures and closes, then jga returns to 0. After a
            // CodedException, jga keeps the code of the failed run.
            this.BR();
            this.jga = 0;
        }

        public void Bq()
        {
            this.Pt(8);
        }

        /// <summary>
        /// Renders T with fu and hands it, together with inputStream, to a new Fdd that reports
        /// through eventSink; nothing is written to outputStream. It relies on BN having set
        /// inputStream, as Pt does for code 8.
        /// </summary>
        public void BB()
        {
            FdT @fdT = this;
            string strHeaders = @fdT.fu(this.T);
            object instance = new Fdd(this.eventSink);
            ((Fdd)instance).r(strHeaders, this.inputStream);
        }

        /// <summary>
        /// Bl runs first, so a missing encryption certificate fails with code 199 before any input
        /// is read. The headers from T become the content header jgt, and an empty list gets a
        /// plain-text Content-Type with 8bit transfer encoding.
        /// </summary>
        public void Be()
        {
            bool flag = this.UseAlternateProcessor();
            if (flag)
            {
                this.GetAlternateProcessor().v(this.inputStream, this.outputStream, this.T, this.jgo);
            }
            else
            {
                this.Bl();
                // The default headers are added to the list gM.u returns only when its v() is 0; a
                // non-empty list is rendered as it stands.
                ObjectVector lstHeaders = (ObjectVector)gM.u<ArrayList>(this.T, 188, 143);
                flag = lstHeaders.v() == 0;
                if (flag)
                {
                    ListAddProxy.R<object, ArrayList>(lstHeaders, new RLj("Content-Type", "text/plain; charset=\"iso-8859-1\""), 865, 770);
                    ListAddProxy.R<object, ArrayList>(lstHeaders, new RLj("Content-Transfer-Encoding", "8bit"), 780, 879);
                }
                this.jgt = this.fu(lstHeaders);
                Fdk streamParameters = new Fdk(base.A);
                ((Fdk)streamParameters).E(this.jgs);
                ((Fdk)streamParameters).v(this.jgp);
                ((Fdk)streamParameters).O(this.jgi);
                ((Fdk)streamParameters).K(this.qw());
                ((Fdk)streamParameters).C(this.qJ());
                ((Fdk)streamParameters).m(this.qS());
                ((Fdk)streamParameters).gj(this.jgj);
                // The three booleans true, false, false fill the slots that J fills with ae, ab
                // and ac. jgt is passed only when jgg is true, else an empty string.
                StreamWrapperBase stream = (StreamWrapperBase)((Fdk)streamParameters).y(this.inputStream, true, false, false, this.jgg ? this.jgt : "", this.jgb, 0);
                try
                {
                    // With e set, the header text from Fdk.Q is written into the output ahead of
                    // the body; otherwise it is added to jgo for the caller to read.
                    flag = this.e;
                    if (flag)
                    {
                        this.outputStream.jY(TextByteUtil.HP(((Fdk)streamParameters).Q()));
                    }
                    else
                    {
                        this.fE(((Fdk)streamParameters).Q());
                    }
                    int num = 0;
                    // Copies the result in chunks of ComponentCore.b bytes until jR returns 0 or less.
                    byte[] buffer = new byte[ComponentCore.b];
                    while (true)
                    {
                        flag = (num = stream.jR(buffer)) <= 0;
                        if (flag)
                        {
                            break;
                        }
                        this.outputStream.ck(buffer, 0, num);
                    }
                }
                catch (IOException ex)
                {
                    // Only an IOException from the copy is wrapped as code 220; a CodedException
                    // from Fdk reaches Pt unchanged.
                    throw new CodedException(220, "Unable to encrypt stream (" + CodedException.T(ex, true) + ").");
                }
            }
        }

        /// <summary>
        /// BI runs first, so a missing digital id fails with code 222. The content header is built
        /// in jgz: with no headers from T, part 0 gets plain-text values with mode 0; otherwise it
        /// gets the fu text with mode 3.
        /// </summary>
        public void Bf()
        {
            bool flag = this.UseAlternateProcessor();
            if (flag)
            {
                this.GetAlternateProcessor().X(this.inputStream, this.outputStream, this.T, this.jgo);
            }
            else
            {
                this.BI();
                // jgz persists between runs, so each run sets QM and K again and adds two RLk
                // entries to uQ() before pL(0) is configured.
                this.jgz.QM(5);
                this.jgz.K("");
                ListAddProxy.R<object, ArrayList>(this.jgz.uQ(), new RLk(), 400, 499);
                ListAddProxy.R<object, ArrayList>(this.jgz.uQ(), new RLk(), 759, 660);
                ObjectVector lstHeaders = (ObjectVector)gM.u<ArrayList>(this.T, 506, 457);
                flag = lstHeaders.v() == 0;
                if (flag)
                {
                    this.jgz.pL(0).Q(0);
                    this.jgz.pL(0).jU("text/plain");
                    this.jgz.pL(0).E("charset=\"iso-8859-1\"");
                }
                else
                {
                    this.jgz.pL(0).Q(3);
                    this.jgz.pL(0).O(this.fu(lstHeaders));
                }
                // jgt takes the header text that part 0 produces, and d is cleared so that a later
                // fz call stores nothing.
                this.jgt = this.jgz.pL(0).i();
                this.d = 0;
                Fdk streamParameters = new Fdk(base.A);
                ((Fdk)streamParameters).f(this.jgc);
                ((Fdk)streamParameters).S(this.jha);
                ((Fdk)streamParameters).g(this.k);
                ((Fdk)streamParameters).gv(this.jge);
                ((Fdk)streamParameters).gg(this.W);
                ((Fdk)streamParameters).gS(this.F);
                ((Fdk)streamParameters).gW(this.jgf);
                ((Fdk)streamParameters).gn(this.v);
                ((Fdk)streamParameters).gh(this.jgn);
                ((Fdk)streamParameters).gj(this.jgj);
                ((Fdk)streamParameters).gA(this.m);
                // The booleans false, false, true fill the slots J fills with ae, ab and ac; the
                // header and output handling that follows matches Be.
                StreamWrapperBase stream = (StreamWrapperBase)((Fdk)streamParameters).y(this.inputStream, false, false, true, this.jgg ? this.jgt : "", this.jgb, 0);
                try
                {
                    flag = this.e;
                    if (flag)
                    {
                        this.outputStream.jY(TextByteUtil.HP(((Fdk)streamParameters).Q()));
                    }
                    else
                    {
                        this.fE(((Fdk)streamParameters).Q());
                    }
                    int num = 0;
                    byte[] buffer = new byte[ComponentCore.b];
                    while (true)
                    {
                        flag = (num = stream.jR(buffer)) <= 0;
                        if (flag)
                        {
                            break;
                        }
                        this.outputStream.ck(buffer, 0, num);
                    }
                }
                catch (IOException ex)
                {
                    throw new CodedException(220, "Unable to encrypt stream (" + CodedException.T(ex, true) + ").");
                }
            }
        }

        /// <summary>
        /// Combines Be's settings (algorithm, encryption certificates, OAEP names) with Bf's
        /// (digital id, hash, signing flags) in one Fdk. Default headers use 7bit transfer encoding
        /// here rather than 8bit.
        /// </summary>
        public void Bd()
        {
            bool flag = this.UseAlternateProcessor();
            if (flag)
            {
                this.GetAlternateProcessor().T(this.inputStream, this.outputStream, this.T, this.jgo);
            }
            else
            {
                ObjectVector lstHeaders = (ObjectVector)gM.u<ArrayList>(this.T, 675, 656);
                flag = lstHeaders.v() == 0;
                if (flag)
                {
                    ListAddProxy.R<object, ArrayList>(lstHeaders, new RLj("Content-Type", "text/plain; charset=\"iso-8859-1\""), 360, 267);
                    ListAddProxy.R<object, ArrayList>(lstHeaders, new RLj("Content-Transfer-Encoding", "7bit"), 662, 757);
                }
                else
                {
                    // A non-empty list whose fo text has no Content-Transfer-Encoding gains an
                    // 8bit one. For example, a list holding only Content-Type: text/html gets it,
                    // while a list that already names an encoding is left as is.
                    flag = MelmeTro.OdataOps.DeleteTable.t<string, string>(this.fo(lstHeaders), "Content-Transfer-Encoding", 972, 902) < 0;
                    if (flag)
                    {
                        ListAddProxy.R<object, ArrayList>(lstHeaders, new RLj("Content-Transfer-Encoding", "8bit"), 473, 442);
                    }
                }
                this.jgt = this.fu(lstHeaders);
                // Bl runs after the header list is prepared but before any input is read.
                this.Bl();
                this.d = 0;
                Fdk streamParameters = new Fdk(base.A);
                ((Fdk)streamParameters).f(this.jgc);
                ((Fdk)streamParameters).S(this.jha);
                ((Fdk)streamParameters).g(this.k);
                ((Fdk)streamParameters).gv(this.jge);
                ((Fdk)streamParameters).E(this.jgs);
                ((Fdk)streamParameters).gg(this.W);
                ((Fdk)streamParameters).gS(this.F);
                ((Fdk)streamParameters).gW(this.jgf);
                ((Fdk)streamParameters).gn(this.v);
                ((Fdk)streamParameters).v(this.jgp);
                ((Fdk)streamParameters).O(this.jgi);
                ((Fdk)streamParameters).K(this.qw());
                ((Fdk)streamParameters).C(this.qJ());
                ((Fdk)streamParameters).m(this.qS());
                ((Fdk)streamParameters).gh(this.jgn);
                ((Fdk)streamParameters).gj(this.jgj);
                ((Fdk)streamParameters).gA(this.m);
                // Unlike Be and Bf, jgt is passed whether or not jgg is set, and the booleans
                // true, false, true fill J's ae, ab and ac slots.
                StreamWrapperBase stream = (StreamWrapperBase)((Fdk)streamParameters).y(this.inputStream, true, false, true, this.jgt, this.jgb, 0);
                try
                {
                    flag = this.e;
                    if (flag)
                    {
                        this.outputStream.jY(TextByteUtil.HP(((Fdk)streamParameters).Q()));
                    }
                    else
                    {
                        this.fE(((Fdk)streamParameters).Q());
                    }
                    int num = 0;
                    byte[] buffer = new byte[ComponentCore.b];
                    while (true)
                    {
                        flag = (num = stream.jR(buffer)) <= 0;
                        if (flag)
                        {
                            break;
                        }
                        this.outputStream.ck(buffer, 0, num);
                    }
                }
                catch (IOException ex)
                {
                    throw new CodedException(220, "Unable to encrypt stream (" + CodedException.T(ex, true) + ").");
                }
            }
        }

        /// <summary>
        /// A leading header block may first be moved from the input into T; then FdR reads the
        /// rest, with the T text as its outer headers, and writes to outputStream.
        /// </summary>
        public void BV()
        {
            bool flag = this.UseAlternateProcessor();
            if (flag)
            {
                this.GetAlternateProcessor().L(this.inputStream, this.outputStream, this.T, this.jgo);
            }
            else
            {
                // Short-circuit order matters. With e true, BG is never called and By always
                // consumes a header block; with e false, BG peeks at the input and By runs only
                // when BG returns true.
                flag = !this.e && !this.BG();
                if (!flag)
                {
                    this.By();
                }
                FdR fdR = new FdR(this.eventSink, base.A, this.outputStream);
                ((FdR)fdR).fb(this.jgl);
                ((FdR)fdR).K(true);
                ((FdR)fdR).fD(this.jgj);
                ((FdR)fdR).fh(this.U);
                ((FdR)fdR).fV(this.jgk);
                ((FdR)fdR).fY(this.jgm);
                ((FdR)fdR).P(this.jha);
                ((FdR)fdR).D(this.jhc);
                ((FdR)fdR).g(this.A);
                ((FdR)fdR).ft(this.jgv);
                ((FdR)fdR).u(this.jgh);
                ((FdR)fdR).P(this.ty(), this.inputStream);
                // Stores the results: FdR.r() header text into jgo, FdR.S() through fP so that jgs
                // and b describe the algorithm found, and FdR.O() into jgx for
                // EncryptionPaddingScheme.
                this.fE(((FdR)fdR).r());
                this.fP(((FdR)fdR).S());
                this.jgx = ((FdR)fdR).O();
                // A true vU() after the call becomes code 192 even though FdR.P returned normally.
                flag = ((FdR)fdR).vU();
                if (flag)
                {
                    throw new CodedException(192, "Unable to decrypt message.");
                }
            }
        }

        /// <summary>
        /// Uses the same header detection as BV. The list from GetSignerCertificates is offered to
        /// FdR, and the signer certificate, FdR.vt() and FdR.E() are stored in jhb, p and I.
        /// </summary>
        public void BP()
        {
            bool flag = this.UseAlternateProcessor();
            if (flag)
            {
                this.GetAlternateProcessor().P(this.inputStream, this.outputStream, this.T, this.jgo);
            }
            else
            {
                flag = !this.e && !this.BG();
                if (!flag)
                {
                    this.By();
                }
                // BG and By run before this try, so their code-0 CodedException reaches Pt without
                // being wrapped as a verification failure.
                try
                {
                    FdR fdR = new FdR(this.eventSink, base.A, this.outputStream);
                    ((FdR)fdR).ff(true);
                    ((FdR)fdR).fD(this.jgj);
                    ((FdR)fdR).fh(this.U);
                    ((FdR)fdR).fV(this.jgk);
                    ((FdR)fdR).fY(this.jgm);
                    ((FdR)fdR).fP(this.GetSignerCertificates());
                    ((FdR)fdR).u(this.jgh);
                    ((FdR)fdR).P(this.ty(), this.inputStream);
                    this.fE(((FdR)fdR).r());
                    this.jhb = ((FdR)fdR).J();
                    this.p = ((FdR)fdR).vt();
                    this.I = ((FdR)fdR).E();
                }
                catch (System.Exception ex)
                {
                    flag = ex is CodedException;
                    if (flag)
                    {
                        int num = (ex as CodedException).T();
                        flag = num != 201;
                        if (flag)
                        {
                            num = 196;
                        }
                        // Error 201 from verification is passed on with its own code; every other
                        // CodedException code, and every non-CodedException exception, becomes 196.
                        throw new SignatureVerificationException(ex, num, "Unable to verify signature: " + CodedException.P(ex));
                    }
                    throw new SignatureVerificationException(ex, 196, "Unable to verify signature: " + CodedException.P(ex));
                }
            }
        }

        public void O(byte[] ab, byte[] ac)
        {
            try
            {
                Fdv fdv = FdS.Q(ab, ac, this.GetSignerCertificates(), this.p, this.jgj, this.jgm, this.jgk);
                this.jhb = fdv.T;
                this.fr(fdv.i);
                this.l = fdv.jfq;
                this.I = fdv.p;
                this.jgw = fdv.Q;
            }
            catch (System.Exception ex)
            {
                bool flag = ex is CodedException;
                if (flag)
                {
                    int num = (ex as CodedException).T();
                    flag = num != 201;
                    if (flag)
                    {
                        num = 196;
                    }
                    throw new SignatureVerificationException(ex, num, "Unable to verify signature: " + CodedException.P(ex));
                }
                throw new SignatureVerificationException(ex, 196, "Unable to verify signature: " + CodedException.P(ex));
            }
        }

        /// <summary>
        /// Builds a new list on each call. When jhd is non-null with positive v(), jhd goes through
        /// L first, then jhb is added when set, so jhb always comes after the jhd entries.
        /// </summary>
        private ObjectVector GetSignerCertificates()
        {
            ObjectVector arrayList = new ObjectVector();
            bool flag = this.jhd != null && this.jhd.v() > 0;
            if (flag)
            {
                arrayList.L(this.jhd);
            }
            flag = this.jhb != null;
            if (flag)
            {
                ListAddProxy.R<object, ArrayList>(arrayList, this.jhb, 704, 675);
            }
            return arrayList;
        }

        /// <summary>
        /// Decrypts and verifies in one pass. Needs a digital id for decryption, and reads the
        /// outer headers from the input header list T.
        /// </summary>
        public void BM()
        {
            bool flag = this.UseAlternateProcessor();
            if (flag)
            {
                this.GetAlternateProcessor().D(this.inputStream, this.outputStream, this.T, this.jgo);
            }
            else
            {
                // BI runs before BG or By, so a missing digital id fails with code 222 before the
                // input is touched.
                this.BI();
                flag = !this.e && !this.BG();
                if (!flag)
                {
                    this.By();
                }
                FdR fdR = new FdR(this.eventSink, base.A, this.outputStream);
                ((FdR)fdR).fb(this.jgl);
                ((FdR)fdR).K(true);
                ((FdR)fdR).ff(true);
                ((FdR)fdR).fD(this.jgj);
                ((FdR)fdR).fh(this.U);
                ((FdR)fdR).fV(this.jgk);
                ((FdR)fdR).fY(this.jgm);
                ((FdR)fdR).P(this.jha);
                ((FdR)fdR).g(this.A);
                ((FdR)fdR).ft(this.jgv);
                ((FdR)fdR).fP(this.GetSignerCertificates());
                ((FdR)fdR).P(this.fu(this.T), this.inputStream);
                // The outer header text given to FdR came from fu(T), while BV and BP pass ty(),
                // the fo rendering.
                this.fE(((FdR)fdR).r());
                this.jhb = ((FdR)fdR).J();
                this.p = ((FdR)fdR).vt();
                flag = ((FdR)fdR).vU();
                if (flag)
                {
                    throw new CodedException(192, "Unable to decrypt message.");
                }
            }
        }

        /// <summary>
        /// Peeks at the input: it reads one buffer through an Fgi wrapper, finds the
        /// ComponentCore.gfu separator with Z, and asks FdR.u whether the text before the separator
        /// qualifies.
        /// </summary>
        public bool BG()
        {
            bool result;
            try
            {
                bool flag = false;
                Fgi fgi = new Fgi(this.inputStream);
                byte[] byteCopyFrom = new byte[4096];
                // This is a single jR call, so fewer than 4096 bytes may arrive. A result of 0 or
                // less skips the check, and the method returns false.
                int num = fgi.jR(byteCopyFrom);
                bool flag2 = num > 0;
                if (flag2)
                {
                    ByteArrayBuilder rYa = new ByteArrayBuilder(byteCopyFrom, 0, num);
                    // A header block counts only if the ComponentCore.gfu separator occurs inside the first
                    // 4096 bytes; a longer header block is reported as false.
                    int encodingHeaderLimit = rYa.Z(ComponentCore.gfu);
                    flag2 = encodingHeaderLimit >= 0 && FdR.u(rYa.f(0, encodingHeaderLimit), true);
                    if (flag2)
                    {
                        flag = true;
                    }
                    // rYa.D() is passed to fgi.a, and inputStream is replaced by fgi even when
                    // nothing was read, so every later reader goes through this wrapper.
                    fgi.a(rYa.D());
                }
                this.inputStream = fgi;
                result = flag;
            }
            catch (IOException ex)
            {
                throw new CodedException(0, "Error reading data:" + CodedException.P(ex));
            }
            return result;
        }

        /// <summary>
        /// Consumes the header block from inputStream one value at a time through bM and adds it to
        /// T with fY; the body stays in the stream for FdR.
        /// </summary>
        public void By()
        {
            try
            {
                ByteArrayBuilder rYa = new ByteArrayBuilder();
                int num = 0;
                while (true)
                {
                    // A value of -1 or less ends the loop, so input without a blank line is taken
                    // whole as header text.
                    bool flag2 = (num = this.inputStream.bM()) <= -1;
                    if (flag2)
                    {
                        break;
                    }
                    rYa.a((int)((byte)num));
                    // An LF ends the block when the next value is LF, or when the next two are CR
                    // and LF. For "A: b\r\n\r\nbody" the buffer ends with "\r\n\r\n" and "body" is
                    // left unread.
                    bool flag = num == 10;
                    if (flag)
                    {
                        num = this.inputStream.bM();
                        rYa.a((int)((byte)num));
                        flag = num == 13;
                        if (flag)
                        {
                            num = this.inputStream.bM();
                            rYa.a((int)((byte)num));
                            flag = num == 10;
                            if (flag)
                            {
                                break;
                            }
                        }
                        else
                        {
                            flag = num == 10;
                            if (flag)
                            {
                                break;
                            }
                        }
                    }
                }
                this.fY(rYa.H());
            }
            catch (IOException ex)
            {
                throw new CodedException(0, "Error reading data:" + CodedException.P(ex));
            }
        }

        /// <summary>
        /// True whenever base.u() is false. Otherwise it is true only when jha's or jhb's Dz()
        /// matches "IdEcPublicKey" per FRC.F, so jha and jhb must be set before a run for the
        /// choice to hold throughout.
        /// </summary>
        private bool UseAlternateProcessor()
        {
            bool result;
            bool flag = !base.u();
            if (flag)
            {
                result = true;
            }
            else
            {
                result = (this.jha != null && FRC.F<string, string>(this.jha.Dz(), "IdEcPublicKey", 686, 663)) || (this.jhb != null && FRC.F<string, string>(this.jhb.Dz(), "IdEcPublicKey", 242, 203));
            }
            return result;
        }

        /// <summary>
        /// Chooses the input and output streams for one run. A caller stream set through P(StreamWrapperBase) or
        /// D(StreamWrapperBase) wins; otherwise input comes from the input file if one is set, else from
        /// inputData, and output goes to the output file if one is set, else to an in-memory MemoryStreamWrapper.
        /// </summary>
        protected internal void BN()
        {
            // Code 8 (BB) never uses FdQ, so FdQ.i is skipped for it.
            bool flag = this.UseAlternateProcessor() && this.jga != 8;
            if (flag)
            {
                this.GetAlternateProcessor().i();
            }
            // Both ownership flags are cleared first, so ownership is decided afresh for this run
            // and a stream from an earlier run is not treated as owned.
            this.jgd = (this.h = false);
            this.inputStream = this.R;
            bool flag2 = this.inputStream == null;
            if (flag2)
            {
                // TextByteUtil.ca(settings.k) chooses between inputData through RiB and the path
                // through RiX and RCg; a FileNotFoundException becomes a CodedException, and Pt's
                // catch then closes whatever this run already owns.
                flag2 = TextByteUtil.ca(this.settings.k);
                if (flag2)
                {
                    this.inputStream = new RiB(this.inputData);
                }
                else
                {
                    try
                    {
                        this.inputStream = new RCg(new RiX(this.settings.k));
                    }
                    catch (FileNotFoundException ex)
                    {
                        throw new CodedException(ex);
                    }
                }
                this.jgd = true;
            }
            this.outputStream = this.jgy;
            flag2 = this.outputStream == null;
            if (flag2)
            {
                flag2 = TextByteUtil.ca(this.outputFile);
                if (flag2)
                {
                    // An in-memory output is what BR later copies into base.Y through
                    // MemoryStreamWrapper.Q.
                    this.outputStream = new MemoryStreamWrapper();
                }
                else
                {
                    try
                    {
                        this.outputStream = new RCd(new RiM(this.outputFile));
                    }
                    catch (FileNotFoundException ex2)
                    {
                        throw new CodedException(ex2);
                    }
                }
                this.h = true;
            }
        }

        /// <summary>
        /// Finishes a run. It calls FdQ.Q for the alternate path unless the code is 8, closes owned
        /// input or any input when settings.dit is set, copies owned output into base.Y unless the
        /// code is 8, and closes owned output or any output when closeOutputStream is set.
        /// </summary>
        protected internal void BR()
        {
            bool flag = this.UseAlternateProcessor() && this.jga != 8;
            if (flag)
            {
                this.GetAlternateProcessor().Q();
            }
            try
            {
                // For example, with a caller stream from P and CloseInputStreamAfterProcess true,
                // jgd is false but the stream is still closed and inputStream becomes null.
                flag = this.jgd || this.settings.dit;
                if (flag)
                {
                    this.inputStream.bF();
                    this.inputStream = null;
                }
                flag = this.h;
                if (flag)
                {
                    flag = this.jga != 8;
                    if (flag)
                    {
                        flag = this.outputStream != null;
                        if (flag)
                        {
                            object innerStream = this.outputStream.F;
                            bool flag2 = innerStream is MemoryStream;
                            if (flag2)
                            {
                                base.Y = nap.A<MemoryStream>(innerStream as MemoryStream, 729, 'ʾ');
                            }
                        }
                        // Checked after the MemoryStream case, so for an MemoryStreamWrapper output its own buffer
                        // is what ends up in base.Y.
                        flag = this.outputStream is MemoryStreamWrapper;
                        if (flag)
                        {
                            base.Y = (this.outputStream as MemoryStreamWrapper).Q();
                        }
                    }
                }
                // The copy into base.Y happens above, while the output is still open, before this
                // close.
                flag = this.h || this.closeOutputStream;
                if (flag)
                {
                    this.outputStream.bF();
                    this.outputStream = null;
                }
            }
            catch (IOException ex)
            {
                throw new CodedException(0, "Error writing data (" + CodedException.T(ex, true) + ").");
            }
        }

        /// <summary>
        /// Fails with code 222 when jha is null or its Do() is false.
        /// </summary>
        protected internal void BI()
        {
            bool flag = this.jha == null || !this.jha.Do();
            if (flag)
            {
                throw new CodedException(222, "No digital id was specified.");
            }
        }

        /// <summary>
        /// Runs Fdk stream processing directly, outside Pt, so Bu is not called and jga keeps its
        /// current value, which BN and BR compare with 8. ae, ab and ac fill the three booleans
        /// that Be fills with true, false, false; af goes last, and jgt is always passed.
        /// </summary>
        public void J(bool ab, bool ac, bool ae, int af)
        {
            this.BN();
            try
            {
                Fdk streamParameters = new Fdk(base.A);
                ((Fdk)streamParameters).f(this.jgc);
                ((Fdk)streamParameters).S(this.jha);
                ((Fdk)streamParameters).g(this.k);
                ((Fdk)streamParameters).gv(this.jge);
                ((Fdk)streamParameters).E(this.jgs);
                ((Fdk)streamParameters).gS(this.F);
                ((Fdk)streamParameters).v(this.jgp);
                ((Fdk)streamParameters).O(this.jgi);
                ((Fdk)streamParameters).K(this.qw());
                ((Fdk)streamParameters).C(this.qJ());
                ((Fdk)streamParameters).m(this.qS());
                ((Fdk)streamParameters).gh(this.jgn);
                ((Fdk)streamParameters).gj(this.jgj);
                ((Fdk)streamParameters).gA(this.m);
                StreamWrapperBase stream = (StreamWrapperBase)((Fdk)streamParameters).y(this.inputStream, ae, ab, ac, this.jgt, this.jgb, af);
                try
                {
                    int num = 0;
                    byte[] buffer = new byte[ComponentCore.b];
                    while (true)
                    {
                        bool flag = (num = stream.jR(buffer)) <= 0;
                        if (flag)
                        {
                            break;
                        }
                        this.outputStream.ck(buffer, 0, num);
                    }
                    // The Fdk stream and the output are closed before Fdk.Q is read and added to
                    // jgo; BR in finally then copies the output and closes the owned streams.
                    stream.bF();
                    this.outputStream.bF();
                    this.fE(((Fdk)streamParameters).Q());
                }
                catch (IOException ex)
                {
                    throw new CodedException(220, "Unable to encrypt stream(" + CodedException.T(ex, true) + ").");
                }
            }
            finally
            {
                this.BR();
            }
        }

        /// <summary>
        /// Configures an Fdk much like J does, but without the OAEP names or jgi, and transforms ab
        /// in memory through gp; no streams, headers or BR are involved.
        /// </summary>
        public byte[] Pf(byte[] ab)
        {
            Fdk streamParameters = new Fdk(base.A);
            ((Fdk)streamParameters).f(this.jgc);
            ((Fdk)streamParameters).S(this.jha);
            ((Fdk)streamParameters).g(this.k);
            ((Fdk)streamParameters).gv(this.jge);
            ((Fdk)streamParameters).E(this.jgs);
            ((Fdk)streamParameters).gS(this.F);
            ((Fdk)streamParameters).v(this.jgp);
            ((Fdk)streamParameters).gh(this.jgn);
            ((Fdk)streamParameters).gj(this.jgj);
            ((Fdk)streamParameters).gA(this.m);
            byte[] result = ((Fdk)streamParameters).gp(ab);
            return result;
        }

        /// <summary>
        /// Short form with ae and af false.
        /// </summary>
        public void i(bool ab, bool ac)
        {
            this.i(ab, ac, false, false);
        }

        /// <summary>
        /// Reads the input through FdR outside Pt. ab goes to FdR.K (which BV and BM set true), ac
        /// to FdR.ff (which BP and BM set true), and ae and af to the constructor. For example,
        /// i(true, true) sets both flags the way BM does. Results land in jgo, jhb, p and l, and BR
        /// runs in finally.
        /// </summary>
        public void i(bool ab, bool ac, bool ae, bool af)
        {
            this.BN();
            try
            {
                FdT @fdT = this;
                FdR streamParameters = new FdR(@fdT.eventSink, base.A, @fdT.outputStream, false, ae, af);
                ((FdR)streamParameters).K(ab);
                ((FdR)streamParameters).ff(ac);
                ((FdR)streamParameters).fD(@fdT.jgj);
                ((FdR)streamParameters).fh(@fdT.U);
                ((FdR)streamParameters).fV(@fdT.jgk);
                ((FdR)streamParameters).fY(@fdT.jgm);
                ((FdR)streamParameters).P(@fdT.jha);
                ((FdR)streamParameters).fP(@fdT.GetSignerCertificates());
                ((FdR)streamParameters).P(@fdT.fu(@fdT.T), @fdT.inputStream);
                @fdT.fE(((FdR)streamParameters).r());
                @fdT.jhb = ((FdR)streamParameters).J();
                @fdT.p = ((FdR)streamParameters).vt();
                @fdT.l = TextByteUtil.u(((FdR)streamParameters).P());
            }
            finally
            {
                this.BR();
            }
        }

        /// <summary>
        /// Counts the jgp entries whose S() array is non-empty.
        /// </summary>
        protected internal void Bl()
        {
            int num = 0;
            int num2 = 0;
            while (true)
            {
                bool flag = num2 < this.jgp.v();
                if (!flag)
                {
                    break;
                }
                flag = ((RSS)this.jgp.i(num2)).S().Length != 0;
                if (flag)
                {
                    num++;
                }
                num2++;
            }
            // A count of zero, which includes an empty jgp, throws code 199.
            bool flag2 = num == 0;
            if (flag2)
            {
                throw new CodedException(199, "An encryption certificate was not specified.");
            }
        }

        /// <summary>
        /// Splits TextByteUtil.i(ab) on CRLF and turns each line into an RLj entry.
        /// </summary>
        private ObjectVector ParseHeaders(string ab)
        {
            ObjectVector arrayList = new ObjectVector();
            string[] array = TextByteUtil.Bv(TextByteUtil.i(ab), "\r\n");
            int num = 0;
            while (true)
            {
                bool flag = num >= array.Length;
                if (!flag)
                {
                    int num2 = MelmeTro.OdataOps.DeleteTable.t<string, string>(array[num], ":", 772, 846);
                    // A line for which DeleteTable.t finds no ":" (-1), or whose first character
                    // is a space or tab, is joined to the previous entry's v() after a CRLF
                    // instead of starting a new entry.
                    bool flag2 = num2 == -1 || RBg.m<string>(array[num], 0, 'ȸ', 'ȴ') == ' ' || RBg.m<string>(array[num], 0, 'ɲ', 'ɾ') == '\t';
                    if (flag2)
                    {
                        RLj last = (RLj)arrayList.g();
                        last.f(last.v() + "\r\n" + array[num]);
                    }
                    else
                    {
                        // Rpj.t receives the line with 0 and the colon position, and RjB.m
                        // receives the position after the colon; SE.V then processes the value.
                        string name = Rpj.t<string>(array[num], 0, num2, 182, '®');
                        string value = SE.V<string>(RjB.m<string>(array[num], num2 + 1, 81, 98), 332, 380);
                        arrayList.Add(new RLj(name, value));
                    }
                    num++;
                    continue;
                }
                break;
            }
            return arrayList;
        }

        /// <summary>
        /// Events are passed on only when eventSink exists; without one they are dropped.
        /// </summary>
        public override void YI(int ab, string ac)
        {
            bool flag = this.eventSink != null;
            if (flag)
            {
                this.eventSink.YI(ab, ac);
            }
        }

        public void YR(string ab, string ac, string ae)
        {
            bool flag = this.eventSink != null;
            if (flag)
            {
                this.eventSink.YR(ab, ac, ae);
            }
        }

        public void nW(string ab, string ac)
        {
            bool flag = this.eventSink != null;
            if (flag)
            {
                this.eventSink.nW(ab, ac);
            }
        }

        /// <summary>
        /// Returns "" when StringEqualsProxy.Q reports either ab or ac as equal to "". Otherwise
        /// Rjn.H receives the prefix ab + ": ", the value ac and ae, and a CRLF is appended.
        /// </summary>
        public static string f(string ab, string ac, int ae)
        {
            bool flag = StringEqualsProxy.Q<string, string>(ac, "", 865, 859) || StringEqualsProxy.Q<string, string>(ab, "", 452, 510);
            string result;
            if (flag)
            {
                result = "";
            }
            else
            {
                result = Rjn.H(ab + ": ", ac, ae, "") + "\r\n";
            }
            return result;
        }

        /// <summary>
        /// Same as f with ae set to 2147483647, int.MaxValue.
        /// </summary>
        public static string L(string ab, string ac)
        {
            return FdT.f(ab, ac, 2147483647);
        }

        public static string D(ObjectVector ab, string ac)
        {
            return Rjn.f(RjM.Q(RjM.N(ab, ac)));
        }

        /// <summary>
        /// BN opens this path for input when no caller stream is set and TextByteUtil.ca does not
        /// hold for it; Bt clears it.
        /// </summary>
        public void PW(string ab)
        {
            this.settings.k = ab;
        }

        public string BC()
        {
            return this.settings.k;
        }

        /// <summary>
        /// Sets the bytes BN reads when neither a caller stream nor an input path applies; Bt
        /// resets them to ComponentCore.gfr.
        /// </summary>
        public void PD(byte[] ab)
        {
            this.inputData = ab;
        }

        public byte[] BH()
        {
            return this.inputData;
        }

        /// <summary>
        /// Sets the path BN opens for output when no caller stream was given through D; Bt clears
        /// it.
        /// </summary>
        public void Ph(string ab)
        {
            this.outputFile = ab;
        }

        public string Bw()
        {
            return this.outputFile;
        }

        /// <summary>
        /// Overwritten by BR after any run that owns its output stream, and cleared by Bt.
        /// </summary>
        public void PV(byte[] ab)
        {
            base.Y = ab;
        }

        /// <summary>
        /// Output copied by BR from an owned output stream. Runs that wrote to a caller stream from
        /// D, or ran code 8, leave it as it was.
        /// </summary>
        public byte[] BJ()
        {
            return base.Y;
        }
    }
}
