/*
 * Translates between W3C XML Signature and XML Encryption algorithm identifiers and short
 * upper-case names, in both directions, and to small integer codes. It also offers string, list
 * and file helpers built on GrowableByteBuffer. Nearly every comparison goes through the static
 * wi, which passes the left string to a fresh buffer's m and returns that buffer's Sj result for
 * the right string. The text helpers share one scratch buffer, formatBuffer.w, while splitting and
 * joining use local buffers. An optional listener iuh receives log messages and numeric calls;
 * each forwarding method checks it for null first, so without a listener they do nothing or return
 * 0.
 */
using System;

namespace kwo170n
{
    internal class FkS : RYQ
    {
        protected internal const int itd = 600;
        protected internal const int W = 601;
        protected internal const int t = 602;
        protected internal const int ite = 603;
        protected internal const int itf = 604;
        protected internal const int U = 605;
        protected internal const int itg = 606;
        protected internal const int F = 607;
        protected internal const int R = 608;
        protected internal const int ith = 609;
        protected internal const int n = 610;
        protected internal const int e = 611;
        protected internal const int c = 612;
        protected internal const int M = 613;
        protected internal const int x = 614;
        protected internal const int k = 0;
        protected internal const int iti = 1;
        protected internal const int p = 2;
        /// <summary>
        /// Six values 0 to 5, the same range that VG returns and f accepts for the canonicalization
        /// names.
        /// </summary>
        protected internal const int itj = 0;
        protected internal const int Y = 1;
        protected internal const int h = 2;
        protected internal const int itk = 3;
        protected internal const int G = 4;
        protected internal const int d = 5;
        protected internal const int B = 0;
        protected internal const int z = 1;
        protected internal const int WQ = 2;
        protected internal const int WW = 3;
        protected internal const int Wt = 4;
        protected internal const int WJ = 5;
        protected internal const int Wi = 6;
        protected internal const int WU = 7;
        /// <summary>
        /// Namespace identifiers for XML Signature, XML Encryption and XML Encryption 1.1 as
        /// defined by the W3C.
        /// </summary>
        protected internal const string itl = "http://www.w3.org/2000/09/xmldsig#";
        protected internal const string itm = "http://www.w3.org/2001/04/xmlenc#";
        protected internal const string itn = "http://www.w3.org/2009/xmlenc11#";
        /// <summary>
        /// Signature-method identifiers; a and H map four of them to and from the short names
        /// declared further down.
        /// </summary>
        protected internal const string ito = "http://www.w3.org/2001/04/xmldsig-more#rsa-md5";
        protected internal const string itp = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";
        protected internal const string b = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha384";
        protected internal const string V = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha224";
        protected internal const string itq = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
        protected internal const string itr = "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
        protected internal const string its = "http://www.w3.org/2000/09/xmldsig#hmac-sha1";
        protected internal const string itt = "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
        /// <summary>
        /// Transform identifiers: the enveloped-signature and base64 transforms, then inclusive,
        /// 1.1 and exclusive canonicalization, each with and without comments.
        /// </summary>
        protected internal const string itu = "http://www.w3.org/2000/09/xmldsig#enveloped-signature";
        protected internal const string itv = "http://www.w3.org/2000/09/xmldsig#base64";
        protected internal const string itw = "http://www.w3.org/2001/10/xml-exc-c14n#";
        protected internal const string q = "http://www.w3.org/2001/10/xml-exc-c14n#WithComments";
        protected internal const string itx = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315";
        protected internal const string ity = "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments";
        protected internal const string u = "http://www.w3.org/2006/12/xml-c14n11";
        protected internal const string itz = "http://www.w3.org/2006/12/xml-c14n11#WithComments";
        /// <summary>
        /// Mask generation function identifiers used with RSA-OAEP in XML Encryption 1.1.
        /// </summary>
        protected internal const string iua = "http://www.w3.org/2009/xmlenc11#mgf1sha1";
        protected internal const string iub = "http://www.w3.org/2009/xmlenc11#mgf1sha224";
        protected internal const string iuc = "http://www.w3.org/2009/xmlenc11#mgf1sha256";
        protected internal const string s = "http://www.w3.org/2009/xmlenc11#mgf1sha384";
        protected internal const string iud = "http://www.w3.org/2009/xmlenc11#mgf1sha512";
        /// <summary>
        /// Digest-method identifiers, mapped to short names by w and back by T.
        /// </summary>
        public const string iue = "http://www.w3.org/2001/04/xmlenc#sha512";
        public const string Z = "http://www.w3.org/2001/04/xmldsig-more#sha384";
        public const string HK = "http://www.w3.org/2001/04/xmlenc#sha256";
        public const string HH = "http://www.w3.org/2001/04/xmldsig-more#sha224";
        public const string Hc = "http://www.w3.org/2000/09/xmldsig#sha1";
        public const string HY = "http://www.w3.org/2001/04/xmldsig-more#md5";
        /// <summary>
        /// Short names standing in for the URIs above; i, O, a and w produce them, and C, X, H and
        /// T turn them back into URIs.
        /// </summary>
        protected internal const string HO = "RSA-SHA1";
        protected internal const string Hb = "RSA-SHA256";
        protected internal const string HV = "DSA-SHA1";
        protected internal const string He = "HMAC-SHA1";
        protected internal const string Hg = "C14N";
        protected internal const string HJ = "C14N_COMMENTS";
        protected internal const string Ha = "C14N11";
        protected internal const string Hx = "C14N11_COMMENTS";
        protected internal const string Ht = "EXC_C14N";
        protected internal const string Hn = "EXC_C14N_COMMENTS";
        protected internal const string Hq = "ENVELOPED";
        protected internal const string Hi = "BASE64";
        /// <summary>
        /// HD and Hs hold the same text, so comparing against either gives the same answer.
        /// </summary>
        public const string HD = "SHA1";
        public const string Hu = "SHA224";
        public const string HP = "SHA384";
        public const string Hr = "SHA256";
        public const string HW = "SHA512";
        public const string HL = "MD5";
        public const string Hs = "SHA1";
        public const int Wv = 0;
        public const int WF = 1;
        public const int WR = 2;
        public const int WL = 3;
        public const int Wn = 4;
        public const int We = 5;
        /// <summary>
        /// Block-cipher identifiers for CBC and GCM modes, read by Vd and written by g.
        /// </summary>
        public const string HF = "http://www.w3.org/2001/04/xmlenc#aes256-cbc";
        public const string HM = "http://www.w3.org/2001/04/xmlenc#aes128-cbc";
        public const string HZ = "http://www.w3.org/2009/xmlenc11#aes128-gcm";
        public const string cK = "http://www.w3.org/2009/xmlenc11#aes192-gcm";
        public const string cH = "http://www.w3.org/2009/xmlenc11#aes256-gcm";
        public const string cc = "http://www.w3.org/2001/04/xmlenc#aes192-cbc";
        public const string cY = "http://www.w3.org/2001/04/xmlenc#tripledes-cbc";
        public const string cO = "http://www.w3.org/2001/04/xmlenc#des-cbc";
        /// <summary>
        /// Key-transport identifiers; Vs treats the two OAEP forms alike and RSA 1.5 apart.
        /// </summary>
        public const string cb = "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p";
        public const string cV = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
        public const string ce = "http://www.w3.org/2001/04/xmlenc#rsa-1_5";
        /// <summary>
        /// Short cipher names paired one to one with the URIs above by Vd and g.
        /// </summary>
        public const string cg = "3DES";
        public const string cJ = "AES128";
        public const string ca = "AES192";
        public const string cx = "AES256";
        public const string ct = "DES";
        public const string cn = "AES128GCM";
        public const string cq = "AES192GCM";
        public const string ci = "AES256GCM";
        public const int Wc = 0;
        public const int WM = 1;
        /// <summary>
        /// Encryption type identifiers for a whole element or only its content; Vj maps them to 0
        /// and 1 and K maps back.
        /// </summary>
        public const string cD = "http://www.w3.org/2001/04/xmlenc#Element";
        public const string cu = "http://www.w3.org/2001/04/xmlenc#Content";
        /// <summary>
        /// Comma separator, suitable for the list helpers L, i and f.
        /// </summary>
        public const string cP = ",";
        public const int Wx = 0;
        public const int Wk = 1;
        public const int WO = 0;
        public const int Wp = 1;
        public const int WS = 2;
        public const int WY = 3;
        public const int Wh = 0;
        public const int Wa = 1;
        public const int WG = 2;
        public const int Wd = 0;
        public const int WB = 100;
        public const int Wz = 5;
        public const int tQ = 45;
        public const int tW = 50;
        public const int tt = 70;
        public const int tJ = 75;
        public const int ti = 95;
        public const int tU = 0;
        public const int tv = 100;
        public const int tF = 40;
        public const int tR = 80;
        public const int tL = 5;
        public const int tn = 45;
        public const int te = 50;
        public const int tc = 95;
        public const int tM = 10;
        public const int tx = 30;
        public const int tk = 35;
        public const int tO = 65;
        public const int tp = 70;
        public const int tS = 90;
        public const int tY = 5;
        public const int th = 70;
        public const int ta = 75;
        public const int tG = 95;
        public const int td = 5;
        public const int tB = 20;
        public const int tz = 25;
        public const int JQ = 40;
        public const int JW = 45;
        public const int Jt = 55;
        public const int JJ = 60;
        public const int Ji = 95;

        /// <summary>
        /// Two buffers created by the constructor and kept for the lifetime of the instance.
        /// </summary>
        protected internal GrowableByteBuffer iuf;
        protected internal GrowableByteBuffer iug;

        /// <summary>
        /// Optional listener; null until Vh sets it, and every method that forwards to it checks
        /// for null before use.
        /// </summary>
        protected internal Fkw iuh;
        internal Fkp iui;

        /// <summary>
        /// Holds the scratch buffer w that the string helpers reuse; each helper restarts it with
        /// m, so a returned string should be taken before the next helper call on this instance.
        /// </summary>
        private Tu.aau formatBuffer;

        /// <summary>
        /// Creates the scratch buffer and the two field buffers and leaves the listener null; first
        /// and second go to the RYQ base unchanged.
        /// </summary>
        public FkS(object first, object second) : base(first, second)
        {
            formatBuffer = new Tu.aau();

            this.formatBuffer.w = new GrowableByteBuffer();

            this.iuf = new GrowableByteBuffer();
            this.iug = new GrowableByteBuffer();

            iuh = null;
        }

        /// <summary>
        /// Turns a transform or canonicalization URI into its short name; a value matching none of
        /// the eight URIs is passed on unchanged, so result.m is called exactly once.
        /// </summary>
        public void i(string value, GrowableByteBuffer result)
        {
            if (wi(value, FkS.itu))
            {
                result.m(FkS.Hq);
            }
            else if (wi(value, FkS.itv))
            {
                result.m(FkS.Hi);
            }
            else if (wi(value, FkS.itx))
            {
                result.m(FkS.Hg);
            }
            else if (wi(value, FkS.ity))
            {
                result.m(FkS.HJ);
            }
            else if (wi(value, FkS.u))
            {
                result.m(FkS.Ha);
            }
            else if (wi(value, FkS.itz))
            {
                result.m(FkS.Hx);
            }
            else if (wi(value, FkS.itw))
            {
                result.m(FkS.Ht);
            }
            else if (wi(value, FkS.q))
            {
                result.m(FkS.Hn);
            }
            else
            {
                result.m(value);
            }
        }

        /// <summary>
        /// Maps a digest URI to a short name through result.m; input matching none of the five
        /// checks leaves result untouched.
        /// </summary>
        public void w(string value, GrowableByteBuffer result)
        {
            if (wi(value, FkS.Hc))
                result.m("");
            else if (wi(value, FkS.HH))
                result.m(FkS.Hu);
            else if (wi(value, FkS.HK))
                result.m(FkS.Hr);
            else if (wi(value, FkS.Z))
                result.m(FkS.HP);
            else if (wi(value, FkS.iue))
                result.m(FkS.HW);
        }

        /// <summary>
        /// Compares value against several URIs in turn and stops at the first match; when none
        /// matches, result is left untouched.
        /// </summary>
        public void D(string value, GrowableByteBuffer result)
        {
            if (wi(value, FkS.itp))
                result.m("");
            else if (wi(value, FkS.itp))
                result.m(FkS.Hu);
            else if (wi(value, FkS.itq))
                result.m(FkS.Hr);
            else if (wi(value, FkS.s))
                result.m(FkS.HP);
            else if (wi(value, FkS.itp))
                result.m(FkS.HW);
        }

        /// <summary>
        /// Like i but limited to the six canonicalization URIs and with no pass-through, so an
        /// unknown URI leaves result untouched.
        /// </summary>
        public void O(string value, GrowableByteBuffer result)
        {
            if (wi(value, FkS.itx))
                result.m(FkS.Hg);
            else if (wi(value, FkS.ity))
                result.m(FkS.HJ);
            else if (wi(value, FkS.u))
                result.m(FkS.Ha);
            else if (wi(value, FkS.itz))
                result.m(FkS.Hx);
            else if (wi(value, FkS.itw))
                result.m(FkS.Ht);
            else if (wi(value, FkS.q))
                result.m(FkS.Hn);
        }

        /// <summary>
        /// Maps the four signature URIs it knows to RSA-SHA1, RSA-SHA256, DSA-SHA1 or HMAC-SHA1;
        /// anything else leaves result untouched.
        /// </summary>
        public void a(string value, GrowableByteBuffer result)
        {
            if (wi(value, FkS.itr))
                result.m(FkS.HO);
            else if (wi(value, FkS.itq))
                result.m(FkS.Hb);
            else if (wi(value, FkS.itt))
                result.m(FkS.HV);
            else if (wi(value, FkS.its))
                result.m(FkS.He);
        }

        /// <summary>
        /// Inverse of i: a short transform name becomes its URI and any other value is passed on
        /// unchanged, so running C on the output of i gives back the original URI for the eight
        /// known transforms.
        /// </summary>
        public void C(string value, GrowableByteBuffer result)
        {
            if (wi(value, FkS.Hq))
                result.m(FkS.itu);
            else if (wi(value, FkS.Hi))
                result.m(FkS.itv);
            else if (wi(value, FkS.Hg))
                result.m(FkS.itx);
            else if (wi(value, FkS.HJ))
                result.m(FkS.ity);
            else if (wi(value, FkS.Ha))
                result.m(FkS.u);
            else if (wi(value, FkS.Hx))
                result.m(FkS.itz);
            else if (wi(value, FkS.Ht))
                result.m(FkS.itw);
            else if (wi(value, FkS.Hn))
                result.m(FkS.q);
            else
                result.m(value);
        }

        /// <summary>
        /// Inverse of w for short digest names, with MD5 added; an unknown name leaves result
        /// untouched.
        /// </summary>
        public void T(string value, GrowableByteBuffer result)
        {
            if (wi(value, Hc))
                result.m(FkS.Hc);
            else if (wi(value, FkS.Hu))
                result.m(FkS.HH);
            else if (wi(value, FkS.Hr))
                result.m(FkS.HK);
            else if (wi(value, FkS.HP))
                result.m(FkS.Z);
            else if (wi(value, FkS.HW))
                result.m(FkS.iue);
            else if (wi(value, FkS.HL))
                result.m(FkS.HY);
        }

        /// <summary>
        /// Maps a short digest name to a signature-method string; only the SHA224 and SHA384
        /// branches pass a URI constant, and an unknown name leaves result untouched.
        /// </summary>
        public void S(string value, GrowableByteBuffer result)
        {
            if (wi(value, Hc))
                result.m("");
            else if (wi(value, Hu))
                result.m(FkS.V);
            else if (wi(value, Hr))
                result.m("");
            else if (wi(value, HP))
                result.m(FkS.b);
            else if (wi(value, FkS.HW))
                result.m("");
            else if (wi(value, HL))
                result.m("");
        }

        /// <summary>
        /// Inverse of O: short canonicalization name to URI, again with no pass-through for other
        /// values.
        /// </summary>
        public void X(string value, GrowableByteBuffer result)
        {
            if (wi(value, FkS.Hg))
                result.m(FkS.itx);
            else if (wi(value, FkS.HJ))
                result.m(FkS.ity);
            else if (wi(value, FkS.Ha))
                result.m(FkS.u);
            else if (wi(value, FkS.Hx))
                result.m(FkS.itz);
            else if (wi(value, Ht))
                result.m(FkS.itw);
            else if (wi(value, Hn))
                result.m(FkS.q);
        }

        /// <summary>
        /// Inverse of a for the four signature short names; anything else leaves result untouched.
        /// </summary>
        public void H(string value, GrowableByteBuffer result)
        {
            if (wi(value, FkS.HO))
                result.m(FkS.itr);
            else if (wi(value, Hb))
                result.m(FkS.itq);
            else if (wi(value, HV))
                result.m(FkS.itt);
            else if (wi(value, He))
                result.m(FkS.its);
        }

        /// <summary>
        /// Gives the position of a canonicalization short name in the order C14N, C14N_COMMENTS,
        /// C14N11, C14N11_COMMENTS, EXC_C14N, EXC_C14N_COMMENTS; for example EXC_C14N gives 4, and
        /// f(4) yields EXC_C14N again.
        /// </summary>
        public int VG(string value)
        {
            if (wi(value, Hg))
                return 0;
            else if (wi(value, HJ))
                return 1;
            else if (wi(value, Ha))
                return 2;
            else if (wi(value, Hx))
                return 3;
            else if (wi(value, Ht))
                return 4;
            else if (wi(value, Hn))
                return 5;
            // An unknown name gets 0, the same code as C14N, so callers cannot tell the two apart
            // from the return value.
            return 0;
        }

        /// <summary>
        /// Inverse of VG; any index outside 0 to 5, such as -1 or 6, yields C14N, so result always
        /// receives a name.
        /// </summary>
        public void f(int index, GrowableByteBuffer result)
        {
            if (index == 0)
                result.m(FkS.Hg);
            else if (index == 1)
                result.m(FkS.HJ);
            else if (index == 2)
                result.m(FkS.Ha);
            else if (index == 3)
                result.m(FkS.Hx);
            else if (index == 4)
                result.m(FkS.Ht);
            else if (index == 5)
                result.m(FkS.Hn);
            else
                result.m(FkS.Hg);
        }

        /// <summary>
        /// Static so it can be called without an instance; every input leads to one result.m call,
        /// and names other than the four checked fall back to ito.
        /// </summary>
        public static void v(string value, GrowableByteBuffer result)
        {
            if (wi(value, FkS.Hu))
                result.m(FkS.itp);
            else if (wi(value, FkS.Hr))
                result.m(FkS.itq);
            else if (wi(value, FkS.HP))
                result.m(FkS.s);
            else if (wi(value, FkS.HW))
                result.m(FkS.iud);
            else
                result.m(FkS.ito);
        }

        /// <summary>
        /// Turns a block-cipher URI into its short name; unmatched input returns cg, the same 3DES
        /// name that the 3DES URI gives.
        /// </summary>
        public string Vd(string value)
        {
            string name;

            if (wi(value, FkS.cY))
                name = FkS.cg;
            else if (wi(value, FkS.HM))
                name = FkS.cJ;
            else if (wi(value, FkS.cc))
                name = FkS.ca;
            else if (wi(value, FkS.HF))
                name = FkS.cx;
            else if (wi(value, FkS.cO))
                name = FkS.ct;
            else if (wi(value, FkS.HZ))
                name = FkS.cn;
            else if (wi(value, FkS.cK))
                name = FkS.cq;
            else if (wi(value, FkS.cH))
                name = FkS.ci;
            else
                name = FkS.cg;

            return name;
        }

        /// <summary>
        /// Inverse of Vd, but with no default: an unknown name leaves result untouched.
        /// </summary>
        public void g(string value, GrowableByteBuffer result)
        {
            if (wi(value, cg))
                result.m(cY);
            else if (wi(value, cJ))
                result.m(HM);
            else if (wi(value, ca))
                result.m(cc);
            else if (wi(value, cx))
                result.m(HF);
            else if (wi(value, cn))
                result.m(HZ);
            else if (wi(value, cq))
                result.m(cK);
            else if (wi(value, ci))
                result.m(cH);
            else if (wi(value, ct))
                result.m(cO);
        }

        /// <summary>
        /// The Element URI gives 0 and the Content URI gives 1; anything else also gives 0, so
        /// unknown input is treated like Element.
        /// </summary>
        public int Vj(string value)
        {
            if (wi(value, FkS.cD))
                return 0;
            else if (wi(value, FkS.cu))
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Inverse of Vj for 0 and 1; any other index leaves result untouched.
        /// </summary>
        public void K(int index, GrowableByteBuffer result)
        {
            if (index == 0)
                result.m(FkS.cD);
            else if (index == 1)
                result.m(FkS.cu);
        }

        /// <summary>
        /// The RSA-SHA1 URI gives 0, the short names SHA224, SHA256, SHA384 and SHA512 give 1, 2, 3
        /// and 4, and MD5 gives 7.
        /// </summary>
        public int Vb(string value)
        {
            if (wi(value, FkS.itr))
                return 0;
            else if (wi(value, FkS.Hu))
                return 1;
            else if (wi(value, FkS.HP))
                return 3;
            else if (wi(value, FkS.Hr))
                return 2;
            else if (wi(value, FkS.HW))
                return 4;
            else if (wi(value, FkS.HL))
                return 7;
            // Unknown input returns 0, the same code as the RSA-SHA1 URI.
            return 0;
        }

        /// <summary>
        /// Splits a qualified name at the position So reports for the colon; both output buffers
        /// first receive the whole name and are then cut.
        /// </summary>
        public void a(string qualifiedName, GrowableByteBuffer prefix, GrowableByteBuffer localName)
        {
            int separatorIndex;

            localName.m(qualifiedName);
            prefix.m(qualifiedName);

            separatorIndex = localName.So(":");

            // Example: for ds:Signature with the separator at 2, localName is cut with Sk(3) and
            // prefix with H(0, 2).
            if (separatorIndex > 0)
            {
                localName.Sk(separatorIndex + 1);
                prefix.H(0, separatorIndex);
            }
            else if (separatorIndex == 0)
            {
                // A name that starts with the separator has no prefix; localName is cut with Sk(1)
                // and prefix is cleared with D.
                localName.Sk(1);
                prefix.D();
            }
            else
            {
                // No separator: localName keeps the whole name and prefix is cleared with D.
                prefix.D();
            }
        }

        /// <summary>
        /// Splits text on delimiters into items, clearing items first; each token goes through C
        /// and is added only when O is above zero, so empty tokens are dropped.
        /// </summary>
        public void L(string text, string delimiters, Fpv items)
        {
            GrowableByteBuffer token = new GrowableByteBuffer();
            Fpp tokenizer = new Fpp();

            items.C();
            tokenizer.L(text, delimiters);

            while (tokenizer.v())
            {
                token.m(tokenizer.y());
                token.C();

                if (token.O() > 0)
                    items.C(token.i());
            }
        }

        /// <summary>
        /// Same split as L except that tokenizer.P(false) is set before reading and every token is
        /// added, with no length check.
        /// </summary>
        public void i(string text, string delimiters, Fpv items)
        {
            GrowableByteBuffer token = new GrowableByteBuffer();
            Fpp tokenizer = new Fpp();

            items.C();
            tokenizer.L(text, delimiters);
            tokenizer.P(false);

            while (tokenizer.v())
            {
                token.m(tokenizer.y());

                token.C();

                items.C(token.i());
            }
        }

        /// <summary>
        /// Joins items with separator after clearing result; the separator goes only between items,
        /// so a, b and c joined with a comma give a,b,c, and an empty list leaves result cleared.
        /// </summary>
        public void f(Fpv items, string separator, GrowableByteBuffer result)
        {
            result.D();

            for (int index = 0; index < items.r(); index++)
            {
                if (index > 0)
                    result.S(separator);

                result.S(items.w(index));
            }
        }

        /// <summary>
        /// The comparison behind every mapping method; it is static so the static v and Vs can use
        /// it, and its fresh buffer per call keeps it apart from the shared scratch buffer.
        /// </summary>
        public static bool wi(string left, string right)
        {
            GrowableByteBuffer text = new GrowableByteBuffer();

            text.m(left);

            return text.Sj(right);
        }

        /// <summary>
        /// Same shape as wi but returns Sc, again with its own fresh buffer per call.
        /// </summary>
        public bool ww(string left, string right)
        {
            GrowableByteBuffer text = new GrowableByteBuffer();

            text.m(left);

            return text.Sc(right);
        }

        /// <summary>
        /// Uses the shared scratch buffer, which keeps value until the next helper call.
        /// </summary>
        public bool wj(string value, string other)
        {
            formatBuffer.w.m(value);

            return formatBuffer.w.Sv(other);
        }

        /// <summary>
        /// Fills a one-placeholder pattern: format goes to the scratch buffer through m, then uy is
        /// given the {0} marker and arg0.
        /// </summary>
        public string wD(string format, string arg0)
        {
            formatBuffer.w.m(format);
            formatBuffer.w.uy("{0}", arg0);

            return formatBuffer.w.i();
        }

        /// <summary>
        /// Two-placeholder form of wD; {0} is handled before {1}.
        /// </summary>
        public string v(string format, string arg0, string arg1)
        {
            formatBuffer.w.m(format);
            formatBuffer.w.uy("{0}", arg0);
            formatBuffer.w.uy("{1}", arg1);

            return formatBuffer.w.i();
        }

        /// <summary>
        /// Three-placeholder form whose last argument is an int; arg2 is turned into text in a
        /// separate local buffer with T, so the scratch buffer holding format is not involved in
        /// that step.
        /// </summary>
        public string w(string format, string arg0, string arg1, int arg2)
        {
            GrowableByteBuffer number = new GrowableByteBuffer();

            number.T(arg2);
            formatBuffer.w.m(format);
            formatBuffer.w.uy("{0}", arg0);
            formatBuffer.w.uy("{1}", arg1);
            formatBuffer.w.uy("{2}", number.i());

            return formatBuffer.w.i();
        }

        /// <summary>
        /// Three-placeholder form with all arguments as strings, handled in the order {0}, {1},
        /// {2}.
        /// </summary>
        public string Q(string format, string arg0, string arg1, string arg2)
        {
            formatBuffer.w.m(format);
            formatBuffer.w.uy("{0}", arg0);
            formatBuffer.w.uy("{1}", arg1);
            formatBuffer.w.uy("{2}", arg2);

            return formatBuffer.w.i();
        }

        /// <summary>
        /// Returns value followed by suffix, built in the scratch buffer with m and then S.
        /// </summary>
        public string wU(string value, string suffix)
        {
            formatBuffer.w.m(value);
            formatBuffer.w.S(suffix);

            return formatBuffer.w.i();
        }

        /// <summary>
        /// Returns value from position start on; when start is not below the buffer's O(), the
        /// buffer is cleared with D instead of calling Sk, so a start at or past that point never
        /// reaches Sk.
        /// </summary>
        public string wO(string value, int start)
        {
            formatBuffer.w.m(value);

            if (start >= formatBuffer.w.O())
            {
                formatBuffer.w.D();
                return formatBuffer.w.i();
            }
            else
            {
                formatBuffer.w.Sk(start);
                return formatBuffer.w.i();
            }
        }

        /// <summary>
        /// Cuts value with H(start, length); unlike wO, no range check is made before H, so callers
        /// must keep start and length within value.
        /// </summary>
        public string y(string value, int start, int length)
        {
            formatBuffer.w.m(value);
            formatBuffer.w.H(start, length);

            return formatBuffer.w.i();
        }

        /// <summary>
        /// Converts value to text in a local buffer and defers to wD, so it shares wD's use of the
        /// scratch buffer.
        /// </summary>
        public string wb(string format, int value)
        {
            GrowableByteBuffer number = new GrowableByteBuffer();

            number.T(value);

            return wD(format, number.i());
        }

        /// <summary>
        /// Searches value from start by calling O(search, start) on the scratch buffer.
        /// </summary>
        public int P(string value, string search, int start)
        {
            formatBuffer.w.m(value);

            return formatBuffer.w.O(search, start);
        }

        /// <summary>
        /// True for either RSA-OAEP key-transport URI, the mgf1p form or the XML Encryption 1.1
        /// form; RSA 1.5 and all other URIs give false.
        /// </summary>
        public static bool Vs(string uri)
        {
            return wi(uri, FkS.cb) || wi(uri, FkS.cV);
        }

        /// <summary>
        /// Returns the listener set by Vh, or null if none has been set.
        /// </summary>
        public Fkw y()
        {
            return this.iuh;
        }

        public void Vh(Fkw listener)
        {
            this.iuh = listener;
        }

        /// <summary>
        /// Forwards a message and level to the listener's pt; without a listener the message is
        /// dropped.
        /// </summary>
        public void wa(string message, int level)
        {
            if (this.iuh != null)
            {
                iuh.pt(message, level);
            }
        }

        /// <summary>
        /// VM, VF and VV send at levels 1, 2 and 3 respectively through wa.
        /// </summary>
        public void VM(string message)
        {
            this.wa(message, 1);
        }

        public void VF(string message)
        {
            this.wa(message, 2);
        }

        public void VV(string message)
        {
            this.wa(message, 3);
        }

        /// <summary>
        /// Vz and zA forward to VI and VR; both do nothing when no listener is set.
        /// </summary>
        public void Vz(int value)
        {
            if (iuh != null)
            {
                iuh.VI(value);
            }
        }

        public void zA(int value)
        {
            if (iuh != null)
            {
                iuh.VR(value);
            }
        }

        /// <summary>
        /// Returns the listener's FV, or 0 without a listener; a does the same with Fz.
        /// </summary>
        public int P()
        {
            if (iuh != null)
                return iuh.FV();
            else
                return 0;
        }

        public int a()
        {
            if (iuh != null)
                return iuh.Fz();
            else
                return 0;
        }

        /// <summary>
        /// Passes the caller's flags array straight to RM; nothing happens without a listener.
        /// </summary>
        public void r(int first, int second, bool[] flags)
        {
            if (iuh != null)
                iuh.RM(first, second, flags);
        }

        /// <summary>
        /// Hands F the listener's current FF, FV and Fz values plus first and second, with a fresh
        /// two-element flags array whose first entry is false.
        /// </summary>
        public void wC(int first, int second)
        {
            bool[] flags;

            if (iuh != null)
            {
                flags = new bool[2];
                flags[0] = false;

                iuh.F(iuh.FF(), iuh.FV(), iuh.Fz(), first, second, flags);
            }
        }

        /// <summary>
        /// Like wC, but the caller supplies the four values that follow FF.
        /// </summary>
        public void C(int first, int second, int third, int fourth)
        {
            bool[] flags;

            if (iuh != null)
            {
                flags = new bool[2];

                flags[0] = false;
                iuh.F(iuh.FF(), first, second, third, fourth, flags);
            }
        }

        /// <summary>
        /// Vc receives FF plus offset before FF is read again, so RM gets whatever FF returns after
        /// that call; with FF at 100 and offset 20, Vc(120) runs first.
        /// </summary>
        public void wM(long offset, int value)
        {
            bool[] flags;

            if (iuh != null)
            {
                flags = new bool[2];
                flags[0] = false;

                iuh.Vc(iuh.FF() + offset);
                iuh.RM(iuh.FF(), value, flags);
            }
        }

        /// <summary>
        /// Reads attribute from element name only when Xy reports it; XX(name) runs before the
        /// read, and when Xy is false result keeps its content.
        /// </summary>
        public void N(RYQ reader, string name, string attribute, GrowableByteBuffer result)
        {
            if (reader.Xy(name))
            {
                reader.XX(name);
                result.m(reader.T(attribute, true));
            }
        }

        /// <summary>
        /// Same guard as N, passing UE() to result.
        /// </summary>
        public void m(RYQ reader, string name, GrowableByteBuffer result)
        {
            if (reader.Xy(name))
            {
                reader.XX(name);
                result.m(reader.UE());
            }
        }

        /// <summary>
        /// Same guard as N, passing pO() to result.
        /// </summary>
        public void J(RYQ reader, string name, GrowableByteBuffer result)
        {
            if (reader.Xy(name))
            {
                reader.XX(name);
                result.m(reader.pO());
            }
        }

        /// <summary>
        /// If selection.K() already equals value, X is called; otherwise vY(value) is called.
        /// </summary>
        public void wR(FpS selection, int value)
        {
            if (selection.K() == value)
            {
                selection.X();
            }
            else
            {
                selection.vY(value);
            }
        }

        /// <summary>
        /// True if any of three checks holds, tested left to right with short-circuit: aR.h on DG()
        /// above zero, a non-empty S(), or aR.h on DS() above zero.
        /// </summary>
        public bool zl(RSS settings)
        {
            return aR.h<string>(settings.DG(), '˂', 'ʧ') > 0 || settings.S().Length > 0 || aR.h<string>(settings.DS(), 'ŉ', 'Ĭ') > 0;
        }

        /// <summary>
        /// Obtains an RMM from RMM.P with ipw and tmp, reads its path with Z before calling X, then
        /// passes that path to result; taking the path first keeps it available after X.
        /// </summary>
        public void zx(GrowableByteBuffer result)
        {
            RMM tempFile = RMM.P("ipw", "tmp");

            string path = tempFile.Z();

            tempFile.X();
            result.m(path);
        }

        /// <summary>
        /// Returns at once for a null path or when aR.h gives 0; otherwise builds an RMM for the
        /// path and calls X, and any exception from either step is caught and ignored, so callers
        /// get no sign of failure.
        /// </summary>
        public void ze(string path)
        {
            if (path == null || aR.h<string>(path, 'ɝ', 'ȸ') == 0)
                return;
            else
            {
                try
                {
                    RMM file = new RMM(path);
                    file.X();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Same Xy and XX guard as m, but hands UE() to target.vR.
        /// </summary>
        public void Q(RYQ reader, string name, FpS target)
        {
            if (reader.Xy(name))
            {
                reader.XX(name);
                target.vR(reader.UE());
            }
        }

        /// <summary>
        /// As Q, but hands pO() to target.vR.
        /// </summary>
        public void O(RYQ reader, string name, FpS target)
        {
            if (reader.Xy(name))
            {
                reader.XX(name);
                target.vR(reader.pO());
            }
        }

        /// <summary>
        /// Nested holder with a single field x of type npw and an empty constructor.
        /// </summary>
        internal sealed class akb
        {
            internal npw x;

            internal akb()
            {
            }
        }
    }
}
