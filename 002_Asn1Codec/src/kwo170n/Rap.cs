/*
 * Holds internal helpers for an XML stream session and file transfers. Rap splits an address
 * string at "/" and "@" into parts and rebuilds combined forms from them. RaT counts element depth
 * in a streamed XML document and reports the root open, each closed direct child of the root and
 * the root close to a RaH handler. Raj holds the source and destination streams of one transfer
 * and counts the bytes that pass through. Raw, RaY and Raa are value holders, RaQ hashes arrays or
 * streams with a HashAlgorithm, and RBF runs a symmetric transform over arrays or streams in
 * chunks. RaQ and RBF both refuse work while ComponentCore.K is set, with messages naming FIPS
 * compliance mode.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using MelmeTro.OdataOps;

namespace kwo170n
{
    /// <summary>
    /// Splits an address into three parts and keeps two forms built from them; L fills all five
    /// fields together, and equality and hashing look only at j.
    /// </summary>
    internal sealed class Rap
    {
        /// <summary>
        /// Form built from M and x without P; Equals and GetHashCode use only this field, so two
        /// instances that differ only in P are equal.
        /// </summary>
        internal string j = "";

        /// <summary>
        /// j followed by "/" and P when P's aR.h check is non-zero, otherwise the same text as j.
        /// </summary>
        internal string t = "";

        /// <summary>
        /// Holds jid itself when neither separator is located; otherwise L derives it from jid
        /// around the separator positions found.
        /// </summary>
        internal string M = "";

        /// <summary>
        /// Takes defaultDomain when "@" is not located in M; otherwise TextByteUtil.BI derives it
        /// from M starting at position num + 1.
        /// </summary>
        internal string x = "";

        /// <summary>
        /// Takes defaultResource when "/" is not located in jid; otherwise TextByteUtil.BI derives
        /// it from jid starting at position num + 1.
        /// </summary>
        internal string P = "";

        /// <summary>
        /// The shorter constructors pass empty strings for the missing defaults to L.
        /// </summary>
        internal Rap(string jid)
        {
            L(jid, "", "");
        }
        
        internal Rap(string jid, string defaultDomain)
        {
            L(jid, defaultDomain, "");
        }

        internal Rap(string jid, string defaultDomain, string defaultResource)
        {
            L(jid, defaultDomain, defaultResource);
        }

        public void w()
        {
            P = "";
            x = "";
            M = "";
            t = "";
            j = "";
        }

        /// <summary>
        /// Parses in two passes: the "/" search on jid chooses P and what stays in M, then the "@"
        /// search on M chooses x and narrows M again. Each search result is used as a position, and
        /// a negative result means that separator is absent, so the matching default is used
        /// instead. j and t are built last because they depend on all three parts.
        /// </summary>
        public void L(string jid, string defaultDomain, string defaultResource)
        {
            w();
            // Only the sign of the result chooses the branch. A non-negative value is passed as
            // num + 1 and num to the two TextByteUtil calls, and a negative value leaves M holding
            // all of jid.
            int num = DeleteTable.t<string, string>(jid, "/", 675, 745);
            bool flag2 = num >= 0;
            if (flag2)
            {
                P = TextByteUtil.BI(jid, num + 1);
                M = TextByteUtil.Sk(jid, 0, num);
            }
            else
            {
                P = defaultResource;
                M = jid;
            }
            // This search runs on M as left by the "/" step, not on jid.
            num = DeleteTable.t<string, string>(M, "@", 619, 545);
            flag2 = num >= 0;
            if (flag2)
            {
                x = TextByteUtil.BI(M, num + 1);
                M = TextByteUtil.Sk(M, 0, num);
            }
            else
            {
                x = defaultDomain;
            }
            // Picks one of three cases: when M's check is zero, j is x alone; when x's check is
            // zero, j is M alone; otherwise RvB.J combines M, "@" and x. Q rebuilds the same three
            // cases with plain concatenation.
            flag2 = !(aR.h<string>(M, 'Ǿ', 'ƛ') == 0);
            if (flag2)
            {
                flag2 = !(aR.h<string>(x, '͟', '̺') == 0);
                if (flag2)
                {
                    j = RvB.J<string, string, string>(M, "@", x, 'ǆ', 496);
                }
                else
                {
                    j = M;
                }
            }
            else
            {
                j = x;
            }
            // For example, j "a@b" and P "r" give t "a@b/r".
            flag2 = !(aR.h<string>(P, 'g', '\u0002') == 0);
            if (flag2)
            {
                t = j + "/" + P;
            }
            else
            {
                t = j;
            }
        }

        public string Q()
        {
            IComparable obj;
            bool flag2 = aR.h<string>(M, '̄', '͡') == 0;
            if (flag2)
            {
                obj = x;
            }
            else
            {
                flag2 = aR.h<string>(x, 'Ʈ', 'ǋ') == 0;
                if (flag2)
                {
                    obj = M;
                }
                else
                {
                    obj = M + "@" + x;
                }
            }
            return obj as string;
        }
        
        /// <summary>
        /// Follows the same choice L makes for t, but starts from Q. Fields changed directly after
        /// L therefore show up here but not in t.
        /// </summary>
        public string C()
        {
            IComparable<string> left = Q();
            IConvertible obj;
            bool flag2 = aR.h<string>(P, 'ɩ', 'Ȍ') == 0;
            if (flag2)
            {
                obj = (string)left;
            }
            else
            {
                obj = RvB.J<string, string, string>(left as string, "/", P, 'ϕ', 995);
            }
            return obj as string;
        }
        
        /// <summary>
        /// Accepts another Rap or a plain string and compares it with j through TextByteUtil.Be.
        /// Any other type, null included, gives false.
        /// </summary>
        public override bool Equals(object other)
        {
            bool result;
            bool flag2 = other is Rap;
            if (flag2)
            {
                result = TextByteUtil.Be(j, ((Rap)other).j);
            }
            else
            {
                flag2 = other is string;
                if (flag2)
                {
                    result = TextByteUtil.Be(j, (string)other);
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// The hash comes from the bare form j, so instances that Equals treats as equal hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            int result = j == null ? 0 : j.ToLowerInvariant().GetHashCode();
            return result;
        }
    }

    /// <summary>
    /// Extends RYQ and counts element depth so it can tell apart the root element, its direct
    /// children and the root close. Depth and text collection only work when a RaH handler is
    /// given. Without one, text still reaches the base, but nothing is reported.
    /// </summary>
    internal sealed class RaT : RYQ
    {
        /// <summary>
        /// The root open and close tags must have the local name "stream" in this namespace, the
        /// root of an XMPP stream.
        /// </summary>
        private const string StreamsNamespace = "http://etherx.jabber.org/streams";

        private RaH handler;

        /// <summary>
        /// Exists only when handler is non-null. Every TakeText call sits inside a handler check,
        /// so it never sees a null buffer.
        /// </summary>
        private Riw textBuffer;

        /// <summary>
        /// depth.A counts open elements: 0 before the root, 1 inside the root, and 2 or more inside
        /// a child of the root.
        /// </summary>
        private JsonWriterState.q depth;

        /// <summary>
        /// depth starts at 0. textBuffer stays null when streamHandler is null, which turns off
        /// reporting in ld and lj.
        /// </summary>
        public RaT(RaH streamHandler, object context) : base(null, context)
        {
            bool flag;
            depth = new JsonWriterState.q();
            handler = null;
            int num = 0;
            depth.A = num;
            textBuffer = null;
            Du(false);
            handler = streamHandler;
            flag = (streamHandler == null);
            if (!flag)
            {
                textBuffer = new Riw();
            }
        }
        
        /// <summary>
        /// Passes text to the base one character at a time, calling B after each one, and also adds
        /// every character to textBuffer. Null text, or text whose aR.h check is zero, is ignored.
        /// For "ab" the base gets "a", then B runs, then "b", then B runs again.
        /// </summary>
        public override void hU(string text)
        {
            int i;
            char ch;
            bool flag2 = text == null || aR.h<string>(text, 'Ǖ', 'ư') == 0;
            if (flag2)
            {
                return;
            }
            for (i = 0; i < text.Length; i++)
            {
                ch = text[i];
                flag2 = (textBuffer != null);
                if (flag2)
                {
                    textBuffer.Fz(ch);
                }
                base.hU(TextByteUtil.Sk(text, i, i + 1));
                B();
            }
        }

        /// <summary>
        /// Sets depth back to 0 and calls O(0) on textBuffer before the base Fe, so the next open
        /// tag is checked again as the root.
        /// </summary>
        public override void Fe()
        {
            RaT raT = this;
            bool flag2;
            int num = 0;
            raT.depth.A = num;
            flag2 = (textBuffer != null);
            if (flag2)
            {
                textBuffer.O(0);
            }
            base.Fe();
        }

        /// <summary>
        /// Reads textBuffer.B() first and then calls O(0) on the buffer, the same call Fe makes.
        /// </summary>
        private string TakeText()
        {
            IEquatable<string> left = textBuffer.B();
            textBuffer.O(0);
            IEnumerable<char> obj = left as string;
            return obj as string;
        }

        /// <summary>
        /// At depth 0 the tag must be the stream root. A mismatch is passed to dl as CodedException
        /// 603 rather than thrown here, and handler.CM still runs afterwards. Every open tag then
        /// raises depth by one, so the root takes it from 0 to 1.
        /// </summary>
        public override void ld(string namespaceUri, string localName, string qualifiedName, bool selfClosing)
        {
            IEnumerable obj;
            bool flag2 = handler != null;
            if (flag2)
            {
                flag2 = (depth.A == 0);
                if (flag2)
                {
                    flag2 = (TextByteUtil.Be(localName, "stream") && TextByteUtil.Be(namespaceUri, StreamsNamespace));
                    if (!flag2)
                    {
                        obj = RvB.J<string, string, string>("XML data is invalid: expected \"stream\" open tag but found \"", localName, "\".", 'Ɓ', 439);
                        dl(new CodedException(603, (object)obj as string));
                    }
                    handler.CM(TakeText());
                }
                RaT raT = this;
                int num = raT.depth.A + 1;
                raT.depth.A = num;
            }
        }

        /// <summary>
        /// Lowers depth first, and the new value decides the report: 0 means the root closed
        /// (checked like in ld, then reported through Ch), and 1 means a direct child of the root
        /// closed (reported through CQ). For
        /// &lt;stream&gt;&lt;a&gt;&lt;b&gt;&lt;/b&gt;&lt;/a&gt;&lt;/stream&gt; depth runs
        /// 0,1,2,3,2,1,0. CQ fires once, when a closes.
        /// </summary>
        public override void lj(string namespaceUri, string localName, string qualifiedName, bool selfClosing)
        {
            ICloneable obj;
            bool flag2 = handler != null;
            if (flag2)
            {
                RaT raT = this;
                int num = raT.depth.A - 1;
                raT.depth.A = num;
                flag2 = (depth.A == 0);
                if (flag2)
                {
                    flag2 = (TextByteUtil.Be(localName, "stream") && TextByteUtil.Be(namespaceUri, StreamsNamespace));
                    if (!flag2)
                    {
                        obj = RvB.J<string, string, string>("XML data is invalid: expected \"stream\" close tag but found \"", localName, "\".", 'ͺ', 844);
                        dl(new CodedException(603, (string)obj));
                    }
                    handler.Ch(TakeText());
                }
                else
                {
                    flag2 = (depth.A == 1);
                    if (flag2)
                    {
                        handler.CQ(TakeText());
                    }
                }
            }
        }
        
        /// <summary>
        /// Sets XmlResolver to null before LoadXml, so external resources named in the XML are not
        /// fetched while parsing. xml must be a string at run time, or the cast throws
        /// InvalidCastException.
        /// </summary>
        internal static void r<T0, T1>(T0 document, T1 xml, short keyA, short keyB) where T0 : XmlDocument where T1 : class
        {
            document.XmlResolver = null;
            document.LoadXml((string)(object)xml);
        }
    }

    /// <summary>
    /// Pairs a destination stream ign with a source stream W for one transfer, and counts in t
    /// every byte passed through Q or read through J. T and N record whether this object created
    /// each stream itself, which decides whether i calls bF on it without force.
    /// </summary>
    internal sealed class Raj : RHQ
    {
        internal sealed class S
        {
            internal RaT l;

            internal RYQ p;

            internal RYQ Y;

            internal bool d;

            internal bool e;

            internal bool o;

            internal bool x;

            internal bool b;

            internal bool V;

            internal bool A;

            internal bool M;

            internal Rap r;

            internal string s;

            internal string C;

            internal string I;

            internal string[] H;

            internal string[] k;

            internal ObjectVector W;

            internal System.Collections.Hashtable J;

            internal string G;

            internal string f;

            internal string Q;

            internal bool U;

            internal bool t;

            internal FSp n;

            internal string Z;

            internal bool pl;

            internal string pp;

            internal StreamWrapperBase pY;

            internal bool pd;

            internal int pe;

            internal S()
            {
            }
        }

        internal string f = "";

        internal string l = "";

        internal StreamWrapperBase ign = null;

        internal bool T = false;

        internal StreamWrapperBase W = null;

        internal bool N = false;

        internal long t = 0L;

        /// <summary>
        /// Joined to the directory in K and set by H. H uses "unnamedfile" when a stream is given
        /// without a name that passes the check.
        /// </summary>
        internal string transferFileName = "";

        /// <summary>
        /// Filled by H only for path sources, from the file's FileInfo, using a pattern that ends
        /// in a literal Z.
        /// </summary>
        internal string E = "";

        internal int igp = 0;

        internal int igq = 0;

        internal bool igr = false;
        
        internal Raj(int value)
        {
            igq = value;
        }
        
        /// <summary>
        /// A stream that is passed in is used as is, with T false. Otherwise, when directory and
        /// transferFileName both pass their checks, a file target is built from directory and
        /// transferFileName and T is set. When overwrite is false, RMM(...).i() is checked first,
        /// and CodedException 613 is thrown when it is true. K reads transferFileName, so call H
        /// first when the name should come from the source. If neither branch applies, ign stays
        /// unchanged.
        /// </summary>
        public void K(string directory, StreamWrapperBase stream, bool overwrite)
        {
            object obj;
            bool flag2;
            flag2 = (stream != null);
            if (flag2)
            {
                T = false;
                ign = stream;
            }
            else
            {
                flag2 = (directory != null && aR.h<string>(directory, 'Γ', '϶') > 0 && transferFileName != null && aR.h<string>(transferFileName, 'Ν', 'ϸ') > 0);
                if (flag2)
                {
                    T = true;
                    // When FRC.F returns false for directory and "/", "/" is joined onto directory
                    // before either full path is built.
                    flag2 = FRC.F<string, string>(directory, "/", 852, 878);
                    if (!flag2)
                    {
                        directory = TwoPartConcatProxy.B<string, string>(directory, "/", 'ϒ', 962);
                    }
                    flag2 = (!overwrite && new RMM(TwoPartConcatProxy.B<string, string>(directory, transferFileName, 'ʟ', 655)).i());
                    if (flag2)
                    {
                        throw new CodedException(613, "LocalFile exists and Overwrite is set to False.");
                    }
                    // An IOException while building the file target is rethrown inside a
                    // CodedException, and ign keeps its earlier value.
                    try
                    {
                        ign = new RCd(new RiM(TwoPartConcatProxy.B<string, string>(directory, transferFileName, 'ʅ', 661)));
                    }
                    catch (IOException ex)
                    {
                        obj = ex;
                        throw new CodedException((Exception) obj);
                    }
                }
            }
        }
        
        /// <summary>
        /// A stream that is passed in becomes W with N false. Otherwise a path that passes its
        /// check gets a file source with N true, and transferFileName and E come from its FileInfo.
        /// A null stream with an unusable path leaves W as it was, so the final y(W.bh()) runs only
        /// if a W exists from this call or an earlier one.
        /// </summary>
        public void H(string path, StreamWrapperBase stream, string fileName)
        {
            bool flag2 = stream != null;
            if (flag2)
            {
                N = false;
                W = stream;
                flag2 = (fileName == null || !(aR.h<string>(fileName, ';', '^') > 0));
                if (flag2)
                {
                    transferFileName = "unnamedfile";
                }
                else
                {
                    transferFileName = fileName;
                }
            }
            else
            {
                flag2 = (path == null || !(aR.h<string>(path, 'Œ', 'ķ') > 0));
                if (!flag2)
                {
                    N = true;
                    W = new RCg(new RiX(path));
                    FileSystemInfo left = new FileInfo(path);
                    transferFileName = FgO.x<FileSystemInfo>(left as FileInfo, 897, '\u038B');
                    this.E = RdQ.r(RRO.t<FileSystemInfo>((FileInfo)left, 'ʠ', 755), "yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'");
                }
            }
            flag2 = (W != null);
            if (flag2)
            {
                y(W.bh());
            }
        }

        /// <summary>
        /// Null or empty data changes nothing. Otherwise t grows by data.Length even when ign is
        /// null, so the count can include bytes that were not written anywhere.
        /// </summary>
        public void Q(byte[] data)
        {
            bool flag2;
            flag2 = (data != null && data.Length > 0);
            if (flag2)
            {
                t += data.Length;
                flag2 = ign != null;
                if (flag2)
                {
                    ign.jY(data);
                }
            }
        }

        /// <summary>
        /// W must already be set by H. Only positive results add to t, so a zero or negative result
        /// leaves the count alone. Reading 4096 bytes and then 0 raises t by 4096.
        /// </summary>
        public int J(byte[] buffer)
        {
            int result;
            int num = W.jR(buffer);
            bool flag2 = num > 0;
            if (flag2)
            {
                t += num;
            }
            result = num;
            return result;
        }

        /// <summary>
        /// Calls bF on ign when K created it (T) or when force is set, and on W likewise with N.
        /// With force false, streams passed in by the caller are not touched.
        /// </summary>
        public void i(bool force)
        {
            bool flag2;
            flag2 = (ign != null && (T || force));
            if (flag2)
            {
                ign.bF();
            }
            flag2 = (W != null && (N || force));
            if (flag2)
            {
                W.bF();
            }
        }
        
        /// <summary>
        /// Same as i, but an IOException is swallowed; other exceptions still propagate.
        /// </summary>
        public void v(bool force)
        {
            try
            {
                i(force);
            }
            catch (IOException ex)
            {
                object obj = ex;
            }
        }

        /// <summary>
        /// Passes the running byte count t to u and returns what u gives back.
        /// </summary>
        public int v()
        {
            int result = u(t);
            return result;
        }
    }

    internal sealed partial class Raw : Asn1Codec.KeyBase
    {
        internal sealed class aiz
        {
            internal Rpi K;

            internal int H;

            internal string c;

            internal bool Y;

            internal byte[] O;

            internal byte[] b;

            internal long V;

            internal bool e;

            internal bool g;

            internal ObjectVector J;

            internal RQF a;

            internal bool x;

            internal string t;

            internal aiz()
            {
            }
        }

        /// <summary>
        /// Equals and GetHashCode depend only on this field. It is null after the handler
        /// constructors, so calling H on such an instance throws NullReferenceException.
        /// </summary>
        internal Rap igs = null;

        internal string A = "";

        internal string l = "";

        internal int f = 0;

        internal string x = "";

        internal string e = "";

        internal int Q = 0;

        internal string c = "Available.";

        /// <summary>
        /// When set, y reports each change of x to it through CV.
        /// </summary>
        internal RaH igt = null;

        /// <summary>
        /// jid is parsed by Rap with empty defaults for the domain and resource parts.
        /// </summary>
        public Raw(string state, string jid, string name, string group, int order)
        {
            x = state;
            igs = new Rap(jid);
            l = name;
            A = group;
            f = order;
        }
        
        /// <summary>
        /// Leaves igs null. GetHashCode maps that to 0, and Equals passes the null on to EwT.t.
        /// </summary>
        public Raw(RaH handler)
        {
            x = "";
            igs = null;
            l = "";
            A = "";
            f = 0;
            igt = handler;
        }

        public Raw() : this((RaH)null)
        {
        }
        
        /// <summary>
        /// Compares igs with another Raw's igs, or directly with a Rap, through EwT.t. Any other
        /// type gives false.
        /// </summary>
        public override bool Equals(object other)
        {
            bool result;
            bool flag2 = other is Raw;
            if (flag2)
            {
                result = EwT.t<object, object>(igs, ((Raw)other).igs, 107, 86);
            }
            else
            {
                flag2 = other is Rap;
                if (flag2)
                {
                    result = EwT.t<object, object>(igs, other, 745, 724);
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        public override int GetHashCode()
        {
            int result = igs == null ? 0 : igs.GetHashCode();
            return result;
        }

        public string T()
        {
            IComparable<string> left = e;
            return (string)left;
        }

        public string N()
        {
            IEquatable<string> left = x;
            return left as string;
        }

        /// <summary>
        /// Returns igs.t, the form that includes P.
        /// </summary>
        public string H()
        {
            IConvertible left = igs.t;
            return (string)left;
        }

        public string B()
        {
            IComparable<string> left = l;
            return left as string;
        }

        public string O()
        {
            IEquatable<string> left = A;
            return left as string;
        }

        public int E()
        {
            int result = f;
            return result;
        }

        /// <summary>
        /// Stores the value before notifying igt, so the handler reads the new state through N.
        /// </summary>
        public void y(string value)
        {
            x = value;
            bool flag2 = igt != null;
            if (flag2)
            {
                igt.CV(this);
            }
        }

        public void P(string value)
        {
            l = value;
        }

        /// <summary>
        /// MemberwiseClone copies references, so the clone shares igs and igt with the original.
        /// </summary>
        public override object Clone()
        {
            object result = MemberwiseClone();
            return result;
        }
        
    }

    /// <summary>
    /// Holds two strings: m and Q read and write f, and N and J read and write d. Clone is a
    /// memberwise copy.
    /// </summary>
    internal sealed class RaY : Asn1Codec.KeyBase
    {
        internal string f;

        internal string d;

        public RaY() : this("", "")
        {
        }
        
        public RaY(string name, string value)
        {
            f = name;
            d = value;
        }
        
        public string m()
        {
            object result = f;
            return result as string;
        }

        public string N()
        {
            IComparable left = d;
            return left as string;
        }

        public void Q(string value)
        {
            f = value;
        }

        public void J(string value)
        {
            d = value;
        }

        public override object Clone()
        {
            object result = MemberwiseClone();
            return result;
        }
    }

    /// <summary>
    /// Holds values split between its own string fields and the members of F. Getter and setter
    /// names do not match: f() reads F.U while f(string) writes A; S() reads A while S(string)
    /// writes F.C; u() reads F.M while u(string) writes igu; and N() reads F.P while N(int) writes
    /// F.O.
    /// </summary>
    internal sealed class Raa
    {
        private string A;

        private string t;

        private string G;

        private string igu;

        private string M;

        private string h;

        private DsaPublicKeyValues.n F;
        /// <summary>
        /// Every value gets a starting state: strings empty, F.O 0, F.B false, F.P a new
        /// ObjectVector, and F.h the array reference held in ComponentCore.gfr.
        /// </summary>
        internal Raa()
        {
            object left = ComponentCore.gfr;
            F.h = (byte[])left;
            int num = 0;
            F.O = num;
            IEnumerable left2 = "";
            F.d = (string)left2;
            IComparable left3 = "";
            F.U = left3 as string;
            A = "";
            IComparable<string> left4 = "";
            F.C = left4 as string;
            ICloneable left5 = "";
            F.M = left5 as string;
            t = "";
            G = "";
            igu = "";
            this.M = "";
            IEnumerable<char> left6 = "";
            F.t = (string)left6;
            IEquatable<string> left7 = "";
            F.j = left7 as string;
            ICloneable left8 = "";
            F.L = left8 as string;
            h = "";
            bool value = false;
            F.B = value;
            object value2 = new ObjectVector();
            F.P = (ObjectVector)value2;
        }
        
        public byte[] y()
        {
            object left = F.h;
            return (byte[])left;
        }

        /// <summary>
        /// Stores the result of TextByteUtil.J(value) rather than value itself, and y returns that
        /// stored result.
        /// </summary>
        public void a(byte[] value)
        {
            Raa raa = this;
            object left = TextByteUtil.J(value);
            raa.F.h = (byte[])left;
        }
        
        public string v()
        {
            IComparable left = F.d;
            return (string)left;
        }

        public void B(string value)
        {
            Raa raa = this;
            IConvertible left = value;
            raa.F.d = left as string;
        }
        
        public string f()
        {
            object left = F.U;
            return (string)left;
        }

        public void w(string value)
        {
            Raa raa = this;
            IEnumerable left = value;
            raa.F.U = (string)left;
        }

        public ObjectVector N()
        {
            object left = F.P;
            return (ObjectVector)left;
        }

        public void O(ObjectVector value)
        {
            Raa raa = this;
            object left = value;
            raa.F.P = left as ObjectVector;
        }
        
        public string S()
        {
            IComparable<string> left = A;
            return left as string;
        }

        public void f(string value)
        {
            A = value;
        }

        public string J()
        {
            object left = F.C;
            return left as string;
        }

        public void S(string value)
        {
            Raa raa = this;
            ICloneable left = value;
            raa.F.C = (string)left;
        }
        
        public string u()
        {
            IComparable left = F.M;
            return (string)left;
        }

        public void i(string value)
        {
            Raa raa = this;
            IEquatable<string> left = value;
            raa.F.M = (string)left;
        }

        public int Q()
        {
            int result = F.O;
            return result;
        }

        public void N(int value)
        {
            Raa raa = this;
            int left = value;
            raa.F.O = left;
        }

        public string L()
        {
            IEnumerable left = t;
            return (string)left;
        }

        public void L(string value)
        {
            t = value;
        }

        public string P()
        {
            IComparable<string> left = G;
            return (string)left;
        }

        public void T(string value)
        {
            G = value;
        }

        public string r()
        {
            IEnumerable<char> left = igu;
            return left as string;
        }

        public void u(string value)
        {
            igu = value;
        }

        public string E()
        {
            object left = this.M;
            return (string)left;
        }

        public void Z(string value)
        {
            this.M = value;
        }

        public string yd()
        {
            object left = F.t;
            return left as string;
        }

        public void ah(string value)
        {
            Raa raa = this;
            IEquatable<string> left = value;
            raa.F.t = left as string;
        }

        public string yy()
        {
            IEquatable<string> left = F.j;
            return (string)left;
        }

        public void aa(string value)
        {
            Raa raa = this;
            ICloneable left = value;
            raa.F.j = left as string;
        }

        public string yA()
        {
            IEnumerable left = h;
            return left as string;
        }

        public void aB(string value)
        {
            h = value;
        }

        public string yW()
        {
            IConvertible left = F.L;
            return (string)left;
        }

        public void aj(string value)
        {
            Raa raa = this;
            object left = value;
            raa.F.L = left as string;
        }

        public bool yk()
        {
            bool result = F.B;
            return result;
        }

        public void aG(bool value)
        {
            Raa raa = this;
            bool left = value;
            raa.F.B = left;
        }
    }

    /// <summary>
    /// The static methods hash a whole array (L, with g as a shortcut for a fixed algorithm) or a
    /// stream (E). An instance wraps one HashAlgorithm from EZd.yW and is fed through O, H and Q,
    /// with C giving the result.
    /// </summary>
    internal sealed class RaQ
    {
        /// <summary>
        /// Any exception from L is swallowed, and the zero-length array set beforehand is returned
        /// instead, so a zero-length result marks a failure.
        /// </summary>
        public static byte[] g(byte[] data)
        {
            Array array = new byte[0];
            try
            {
                array = L("sha1", data);
            }
            catch (Exception ex)
            {
                object obj = ex;
            }
            byte[] array2 = array as byte[];
            return (byte[])array2;
        }

        /// <summary>
        /// A null algorithm, or one whose aR.h check is not positive, returns null without hashing.
        /// The name goes through ResultColumn.F first, and the FIPS test runs on that result. When
        /// ComponentCore.K is set and Fwa.K matches the name against "MD", CryptographicException
        /// is thrown, not CodedException.
        /// </summary>
        public static byte[] L(string algorithm, byte[] data)
        {
            Array array;
            bool flag2 = algorithm != null && aR.h<string>(algorithm, 'ƍ', 'Ǩ') > 0;
            if (flag2)
            {
                algorithm = ResultColumn.F<string>(algorithm, 892, '́');
                flag2 = (ComponentCore.K && Fwa.K<string, string>(algorithm, "MD", '0', 115));
                if (flag2)
                {
                    throw new CryptographicException(RvB.J<string, string, string>("Hash algorithm \"", algorithm, "\" is not supported in FIPS compliance mode.", 'ƅ', 435));
                }
                array = EZd.yn(algorithm, data);
            }
            else
            {
                array = null;
            }
            return array as byte[];
        }

        /// <summary>
        /// Same checks as L, then HashAlgorithm.ComputeHash reads the stream from its current
        /// position to the end. An IOException is wrapped in CodedException, but a
        /// CryptographicException from this call is not.
        /// </summary>
        public static byte[] E(string algorithm, StreamWrapperBase stream)
        {
            object obj;
            bool flag2 = algorithm != null && aR.h<string>(algorithm, 'ʃ', '˦') > 0;
            if (flag2)
            {
                algorithm = ResultColumn.F<string>(algorithm, 842, 'ͷ');
                flag2 = (ComponentCore.K && Fwa.K<string, string>(algorithm, "MD", 'M', 14));
                if (flag2)
                {
                    throw new CryptographicException(RvB.J<string, string, string>("Hash algorithm \"", algorithm, "\" is not supported in FIPS compliance mode.", 'ɔ', 610));
                }
                try
                {
                    obj = EZd.yW(algorithm).ComputeHash(stream);
                }
                catch (IOException ex)
                {
                    object obj2 = ex;
                    throw new CodedException((Exception) obj2);
                }
            }
            else
            {
                obj = null;
            }
            return (byte[])obj;
        }
        
        /// <summary>
        /// Set once by the constructor; every instance method works on this object.
        /// </summary>
        internal System.Security.Cryptography.HashAlgorithm G = null;
        /// <summary>
        /// O runs right away, so a new instance needs no separate O call. The RSn.x call inside O
        /// is the same one RBF.h makes on each hash before feeding it.
        /// </summary>
        public RaQ(string algorithm)
        {
            G = EZd.yW(algorithm);
            O();
        }
        
        public void O()
        {
            try
            {
                RSn.x<HashAlgorithm>(G, 887, 771);
            }
            catch (CryptographicException ex)
            {
                object obj = ex;
                throw new CodedException((Exception) (obj as CryptographicException));
            }
        }

        /// <summary>
        /// Passes data as both the input and the output buffer to ETd.W. Null data throws
        /// NullReferenceException at data.Length, outside the CryptographicException wrapping.
        /// </summary>
        public void H(byte[] data)
        {
            try
            {
                ETd.W<HashAlgorithm>(G, data, 0, data.Length, data, 0, 'ʅ', 640);
            }
            catch (CryptographicException ex)
            {
                SystemException obj = ex;
                throw new CodedException((Exception)(CryptographicException)(object) obj);
            }
        }

        /// <summary>
        /// Like H, but over count bytes starting at offset; the output offset stays 0.
        /// </summary>
        public void Q(byte[] data, int offset, int count)
        {
            try
            {
                ETd.W<HashAlgorithm>(G, data, offset, count, data, 0, '̟', 794);
            }
            catch (CryptographicException ex)
            {
                SystemException obj = ex;
                throw new CodedException((Exception)(CryptographicException)(object) obj);
            }
        }

        /// <summary>
        /// Passes a zero-length array to RYO.l before reading the result through Ov.h. A
        /// CryptographicException from either call becomes a CodedException.
        /// </summary>
        public byte[] C()
        {
            Array array;
            object obj;
            object result;
            try
            {
                array = new byte[0];
                RYO.l<HashAlgorithm>(G, array as byte[], 0, 0, 'Ŋ', 332);
                result = Ov.h<HashAlgorithm>(G, 736, 754);
            }
            catch (CryptographicException ex)
            {
                obj = ex;
                throw new CodedException((Exception)(CryptographicException) obj);
            }
            return (byte[])result;
        }
    }

    /// <summary>
    /// Every method first throws CryptographicException when ComponentCore.K is set, then builds an
    /// Rnu with keySize and PKCS7 padding. P, h and C get their transform from
    /// CreateEncryptorProxy.C, and both y overloads get theirs from ColumnDescription.I.
    /// </summary>
    internal sealed class RBF
    {
        /// <summary>
        /// Sends the whole array through a single TransformFinalBlock call, so PKCS7 padding is
        /// handled there with no TransformBlock calls before it.
        /// </summary>
        public static byte[] P(byte[] data, byte[] key, byte[] iv, int keySize)
        {
            if (ComponentCore.K)
            {
                throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
            }
            IDisposable disposable = null;
            Rnu rnu = new Rnu();
            nSM.R<SymmetricAlgorithm>(rnu, keySize, 981, 958);
            nCX.R<SymmetricAlgorithm>(rnu, PaddingMode.PKCS7, 'Ɉ', 571);
            disposable = CreateEncryptorProxy.C<SymmetricAlgorithm>(rnu, key, iv, 'ȟ', 638);
            object result = ((ICryptoTransform)disposable).TransformFinalBlock(data, 0, data.Length);
            return (byte[])result;
        }

        /// <summary>
        /// Same as P except for how the transform is obtained.
        /// </summary>
        public static byte[] y(byte[] data, byte[] key, byte[] iv, int keySize)
        {
            if (ComponentCore.K)
            {
                throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
            }
            IDisposable disposable = null;
            Rnu rnu = new Rnu();
            nSM.R<SymmetricAlgorithm>(rnu, keySize, 885, 798);
            nCX.R<SymmetricAlgorithm>(rnu, PaddingMode.PKCS7, 'ƣ', 464);
            disposable = ColumnDescription.I<SymmetricAlgorithm>(rnu, key, iv, 860, 887);
            object result = ((ICryptoTransform)disposable).TransformFinalBlock(data, 0, data.Length);
            return result as byte[];
        }

        /// <summary>
        /// Runs input through the transform in chunks of 1000 input blocks, writes each transformed
        /// chunk to output, and feeds the same untransformed bytes from array to every non-null
        /// hash. prefix must be non-null because its Length is read. With an 8-byte block the
        /// buffer holds 8000 bytes; if each read fills what it can, a 20000-byte input gives two
        /// full chunks through TransformBlock, then 4000 bytes in the final call.
        /// </summary>
        public static void h(byte[] prefix, StreamWrapperBase input, StreamWrapperBase output, byte[] key, byte[] iv, int keySize, HashAlgorithm[] hashes)
        {
            bool flag = false;
            if (ComponentCore.K)
            {
                throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
            }
            object obj = null;
            Rnu rnu = new Rnu();
            nSM.R<SymmetricAlgorithm>(rnu, keySize, 595, 568);
            nCX.R<SymmetricAlgorithm>(rnu, PaddingMode.PKCS7, 'Ê', 185);
            obj = CreateEncryptorProxy.C<SymmetricAlgorithm>(rnu, key, iv, 'Ͼ', 927);
            byte[] array = new byte[((ICryptoTransform)obj).InputBlockSize * 1000];
            byte[] array2 = new byte[((ICryptoTransform)obj).OutputBlockSize * 1000];
            int num = 0;
            int num2 = 0;
            // A non-empty prefix is passed to RRi.N with array, and num starts at prefix.Length,
            // so the first read fills array from that offset.
            flag = (prefix.Length > 0);
            if (flag)
            {
                RRi.N<Array, Array>(prefix, array, prefix.Length, 731, 'ˬ');
                num = prefix.Length;
            }
            for (int i = 0; i < hashes.Length; i++)
            {
                flag = (hashes[i] != null);
                if (flag)
                {
                    RSn.x<HashAlgorithm>(hashes[i], 865, 789);
                }
            }
            // The non-negative part of cY's result is added to num, so num counts the bytes held
            // in array, prefix included. The loop ends when num is 0, or breaks on a partial
            // buffer, which the final call after the loop then handles.
            while ((num = num + Math.Max(0, input.cY(array, num, array.Length - num))) > 0)
            {
                flag = (num == array.Length);
                if (!flag)
                {
                    break;
                }
                num2 = ((ICryptoTransform)obj).TransformBlock(array, 0, num, array2, 0);
                for (int j = 0; j < hashes.Length; j++)
                {
                    flag = (hashes[j] != null);
                    if (flag)
                    {
                        ETd.W<HashAlgorithm>(hashes[j], array, 0, num, array, 0, 'Ş', 347);
                    }
                }
                output.ck(array2, 0, num2);
                // num is reset after each full chunk, so if the next read returns nothing, the
                // loop ends with num 0 and the final call gets zero bytes.
                num = 0;
            }
            output.jY(((ICryptoTransform)obj).TransformFinalBlock(array, 0, (num == -1) ? 0 : num));
            for (int k = 0; k < hashes.Length; k++)
            {
                flag = (hashes[k] != null);
                if (flag)
                {
                    // Each hash is finished over the same leftover bytes that went into the final
                    // transform.
                    hashes[k].TransformFinalBlock(array, 0, (num == -1) ? 0 : num);
                }
            }
        }

        /// <summary>
        /// Like h, but without a prefix or hashes, and with a new output buffer for each chunk. num
        /// comes straight from jR here, so a -1 result is turned into 0 for the final call.
        /// </summary>
        public static void y(StreamWrapperBase input, StreamWrapperBase output, byte[] key, byte[] iv, int keySize)
        {
            bool flag = false;
            if (ComponentCore.K)
            {
                throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
            }
            object obj = null;
            Rnu rnu = new Rnu();
            nSM.R<SymmetricAlgorithm>(rnu, keySize, 10, 97);
            nCX.R<SymmetricAlgorithm>(rnu, PaddingMode.PKCS7, 'ι', 970);
            obj = ColumnDescription.I<SymmetricAlgorithm>(rnu, key, iv, 639, 596);
            byte[] array = new byte[((ICryptoTransform)obj).InputBlockSize * 1000];
            int num;
            while ((num = input.jR(array)) > 0)
            {
                byte[] array2 = new byte[((ICryptoTransform)obj).OutputBlockSize * 1000];
                flag = (num == array.Length);
                if (!flag)
                {
                    break;
                }
                int length = ((ICryptoTransform)obj).TransformBlock(array, 0, num, array2, 0);
                output.ck(array2, 0, length);
            }
            output.jY(((ICryptoTransform)obj).TransformFinalBlock(array, 0, (num == -1) ? 0 : num));
        }

        /// <summary>
        /// Builds the same setup as P only to read the transform's InputBlockSize.
        /// </summary>
        public static int C(byte[] key, byte[] iv, int keySize)
        {
            if (ComponentCore.K)
            {
                throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
            }
            IDisposable disposable = null;
            Rnu rnu = new Rnu();
            nSM.R<SymmetricAlgorithm>(rnu, keySize, 357, 270);
            nCX.R<SymmetricAlgorithm>(rnu, PaddingMode.PKCS7, 'ƀ', 499);
            disposable = CreateEncryptorProxy.C<SymmetricAlgorithm>(rnu, key, iv, 'Ʌ', 548);
            int result = ((ICryptoTransform)disposable).InputBlockSize;
            return result;
        }
    }
}
