/*
 * Keeps the parameters of one curve domain in mutable instance fields and fills them from a
 * built-in catalog of hex strings keyed by small int ids. Static tables map those ids to and from
 * identifier byte arrays. Md picks one of two field forms: j keeps FieldPrime as plain bytes,
 * while fxa rebuilds FieldPrime from four integer terms whenever a term setter runs, so Md must be
 * set before the terms. H records an id and its table, then T drives O, g, u and the term setters
 * and pads values with the static D parser. The static w and r encode and decode points using
 * prefix bytes, and L checks a filled domain.
 */
using System;

namespace kwo170n {
    /// <summary>
    /// Instances are mutable and carry no locking. A change through g, J, a, i, D or u can rewrite
    /// FieldPrime, so coefficients and point coordinates that T padded to FieldPrime.Length are
    /// only consistent with the field that was in place when they were assigned.
    /// </summary>
    sealed class EZM {
        /// <summary>
        /// e and fwz share 0x6000. fwz is the starting value of both Md and MF. A domain whose Md
        /// is still fwz fails L, makes w throw when compress is true, and makes r return false for
        /// compressed input.
        /// </summary>
        public const int e = 0x6000;
        public const int fwz = 0x6000;

        /// <summary>
        /// Md value for a field kept as plain bytes. With j, u only stores FieldPrime, u() counts
        /// its bits with L, and w and r take the coordinate width from FieldPrime.Length.
        /// </summary>
        public const int j = 0x6001;
        /// <summary>
        /// Md value for a field rebuilt from fieldBits and three terms. With fxa, every term setter
        /// calls UpdatePolynomial, u derives the terms back from bytes through EZC.i, and w and r
        /// take the width from fieldBits.
        /// </summary>
        public const int fxa = 0x6002;

        public const int F = 0x6003;
        /// <summary>
        /// Field id that O accepts without touching the field, so callers such as T can set Md and
        /// FieldPrime themselves afterwards. It is also the lower bound L enforces on MF. o and Y
        /// share this value.
        /// </summary>
        public const int d = 0x6100;

        public const int o = 0x6100;
        public const int Y = 0x6100;

        /// <summary>
        /// X, h, v, l and t are the field ids that O maps to the prime strings, setting Md to j.
        /// </summary>
        public const int X = 0x6101;
        public const int h = 0x6102;

        public const int v = 0x6103;
        public const int l = 0x6104;

        public const int t = 0x6105;
        /// <summary>
        /// fxb, n, fxc, Q and fxd are the field ids that O maps to the poly strings, setting Md to
        /// fxa. fxd, which b shares, is the upper bound L enforces on MF.
        /// </summary>
        public const int fxb = 0x6106;

        public const int n = 0x6107;
        public const int fxc = 0x6108;

        public const int Q = 0x6109;
        public const int b = 0x610a;

        public const int fxd = 0x610a;
        public const int I = 0;

        public const int p = 0;
        /// <summary>
        /// C and Z are catalog curve ids 1 and 2. p is id 0 for the same group. All of them are
        /// case labels in r and T, so their values must stay distinct from every other id used
        /// there.
        /// </summary>
        public const int C = 1;

        public const int Z = 2;
        /// <summary>
        /// Ke and KK are catalog ids 78 and 79, the highest in use. They are still below FA (80),
        /// so L's range check on curveInfo.D passes for them.
        /// </summary>
        public const int Ke = 78;

        public const int KK = 79;
        /// <summary>
        /// Kj through KZ are consecutive catalog ids 5 to 28. P returns them and r and T switch on
        /// them, so renumbering one means each of those methods must still agree.
        /// </summary>
        public const int Kj = 5;

        public const int Ku = 6;
        public const int KF = 7;

        public const int Kd = 8;
        public const int Ko = 9;

        public const int KY = 10;
        public const int KM = 11;

        public const int KX = 12;
        public const int KS = 13;

        public const int Kh = 14;
        public const int Kv = 15;

        public const int Kl = 16;
        public const int Kt = 17;

        public const int Kg = 18;
        public const int KA = 19;

        public const int Kn = 20;
        public const int Kw = 21;

        public const int KQ = 22;
        public const int Kb = 23;

        public const int Kr = 24;
        public const int KI = 25;

        public const int Kp = 26;
        public const int KC = 27;

        public const int KZ = 28;
        public const int je = 29;

        public const int jK = 30;
        public const int jj = 31;

        public const int ju = 32;
        /// <summary>
        /// jF equals KM (11). A switch cannot repeat a label, so r and T have no case of their own
        /// for jF, and an id P returns as jF is served by KM's case.
        /// </summary>
        public const int jF = 11;

        /// <summary>
        /// jd through jX are catalog ids 33 to 37. r returns tables for them, but T has no cases
        /// for them and throws "Unknown curve".
        /// </summary>
        public const int jd = 33;
        public const int jo = 34;

        public const int jY = 35;
        public const int jM = 36;

        public const int jX = 37;
        /// <summary>
        /// jS equals p (0), so in r an id P returns as jS is handled by p's case.
        /// </summary>
        public const int jS = 0;

        /// <summary>
        /// jh through uF are catalog ids 38 to 57. P and r map them to tables, but T has no cases
        /// for them, so H with one of these ids throws after it has recorded the id.
        /// </summary>
        public const int jh = 38;
        public const int jv = 39;

        public const int jl = 40;
        public const int jt = 41;

        public const int jg = 42;
        public const int jA = 43;

        public const int jn = 44;
        public const int jw = 45;

        public const int jQ = 46;
        public const int jb = 47;

        public const int jr = 48;
        public const int jI = 49;

        public const int jp = 50;
        public const int jC = 51;

        public const int jZ = 52;
        public const int ue = 53;

        public const int uK = 54;
        public const int uj = 55;

        public const int uu = 56;
        public const int uF = 57;

        public const int ud = 11;
        public const int uo = 13;

        public const int uY = 0;
        public const int uM = 1;

        public const int uX = 2;
        public const int uS = 21;

        public const int uh = 25;
        public const int uv = 28;

        public const int ul = 30;
        public const int ut = 32;

        public const int ug = 19;
        public const int uA = 24;

        public const int un = 27;
        public const int uw = 29;

        public const int uQ = 31;
        /// <summary>
        /// ub through Fl are catalog ids 58 to 77. T fills each of them with an explicit g(j)
        /// followed by O(d).
        /// </summary>
        public const int ub = 58;

        public const int ur = 59;
        public const int uI = 60;

        public const int up = 61;
        public const int uC = 62;

        public const int uZ = 63;
        public const int Fe = 64;

        public const int FK = 65;
        public const int Fj = 66;

        public const int Fu = 67;
        public const int FF = 68;

        public const int Fd = 69;
        public const int Fo = 70;

        public const int FY = 71;
        public const int FM = 72;

        public const int FX = 73;
        public const int FS = 74;

        public const int Fh = 75;
        public const int Fv = 76;

        public const int Fl = 77;
        /// <summary>
        /// Ft and Fg are catalog ids 3 and 4. They are handled by T's last two cases and, in r, are
        /// paired with kV and kb.
        /// </summary>
        public const int Ft = 3;

        public const int Fg = 4;
        /// <summary>
        /// FA (80) is the id for no curve. Both constructors start curveInfo.D at it, T's FA case
        /// clears the field to empty bytes, L allows it as the top of the id range, and r has no
        /// case for it and returns null.
        /// </summary>
        public const int FA = 0x50;

        /// <summary>
        /// Fn has the same value as FA. P returns it when no table matches, so an unknown
        /// identifier leads to the same id T treats as no curve.
        /// </summary>
        public const int Fn = 0x50;
        public const int Fw = 1;

        public const int FQ = 4;
        public const int Fb = 1;

        public const int Fr = 4;
        public const int FI = 1;

        public const int Fp = 1;
        public const int FC = 1;

        public const int FZ = 1;
        public const int de = 1;

        public const int dK = 1;
        public const int dj = 1;

        public const int du = 1;
        public const int dF = 1;

        public const int dd = 1;
        public const int @do = 1;

        public const int dY = 9;
        public const int dM = 2;

        public const int dX = 9;
        public const int dS = 2;

        public const int dh = 2;
        public const int dv = 3;

        public const int dl = 8;
        public const int dt = 2;

        public const int dg = 2;
        public const int dA = 3;

        public const int dn = 8;
        public const int dw = 2;

        public const int dQ = 3;
        public const int db = 6;

        public const int dr = 7;
        public const int dI = 2;

        public const int dp = 3;
        public const int dC = 6;

        public const int dZ = 7;
        public const int oe = 2;

        public const int oK = 3;
        public const int oj = 6;

        public const int ou = 7;
        public const int oF = 2;

        public const int od = 15;
        public const int oo = 2;

        public const int oY = 15;
        public const int oM = 2;

        public const int oX = 74;
        public const int oS = 4;

        public const int oh = 74;
        public const int ov = 2;

        public const int ol = 158;
        public const int ot = 4;

        public const int og = 5;
        public const int oA = 7;

        public const int on = 12;
        public const int ow = 4;

        public const int oQ = 5;
        public const int ob = 7;

        public const int or = 12;
        public const int oI = 2;

        public const int op = 0x57;
        public const int oC = 4;

        public const int oZ = 0x57;
        public const int Ye = 2;

        public const int YK = 2;
        public const int Yj = 5;

        public const int Yu = 10;
        public const int YF = 4;

        public const int Yd = 2;
        public const int Yo = 5;

        public const int YY = 10;
        public const int YM = 2;

        public const int YX = 1;
        public const int YS = 1;

        public const int Yh = 1;
        public const int Yv = 1;

        public const int Yl = 1;
        public const int Yt = 1;

        public const int Yg = 1;
        public const int YA = 1;

        public const int Yn = 1;
        public const int Yw = 1;

        public const int YQ = 1;
        public const int Yb = 1;

        public const int Yr = 1;
        public const int YI = 1;

        public const int Yp = 8;
        public const int YC = 4;
        /// <summary>
        /// One shared zero-length array. T(FA) uses it to clear the field, and r hands it out for
        /// both coordinates when the prefix byte is 0, so every such result is this same instance.
        /// </summary>
        private static byte[] emptyBytes = new byte[0];
        /// <summary>
        /// Prebuilt domain named "secp256r1" whose seven arrays come from TextByteUtil.v over
        /// TextByteUtil.HP. It never goes through T, so Md stays fwz and curveInfo.D stays FA.
        /// Static initializers run in the order written, so the hex strings and tables further down
        /// are still null while x, y and k are built.
        /// </summary>
        public static EZM x = new EZM (TextByteUtil.v (8, TextByteUtil.HP ("")), TextByteUtil.v (
                8, TextByteUtil.HP ("")), TextByteUtil.v (8, TextByteUtil.HP ("")),
            TextByteUtil.v (8, TextByteUtil.HP ("")), TextByteUtil.v (8,
                TextByteUtil.HP ("")), TextByteUtil.v (8, TextByteUtil.HP ("")), TextByteUtil.v (
                8, TextByteUtil.HP ("")), "secp256r1");

        /// <summary>
        /// Built like x with the name "secp384r1". It is not filled through T either, so its Md is
        /// fwz.
        /// </summary>
        public static EZM y = new EZM (TextByteUtil.v (8, TextByteUtil.HP ("")), TextByteUtil.v (
                8, TextByteUtil.HP ("")), TextByteUtil.v (8, TextByteUtil.HP ("")),
            TextByteUtil.v (8, TextByteUtil.HP ("")), TextByteUtil.v (8,
                TextByteUtil.HP ("")), TextByteUtil.v (8, TextByteUtil.HP ("")), TextByteUtil.v (
                8, TextByteUtil.HP ("")), "secp384r1");

        /// <summary>
        /// Built like x with the name "secp521r1". As with x and y, it is not filled through T.
        /// </summary>
        public static EZM k = new EZM (TextByteUtil.v (8, TextByteUtil.HP ("")), TextByteUtil.v (
                8, TextByteUtil.HP ("")), TextByteUtil.v (8, TextByteUtil.HP ("")),
            TextByteUtil.v (8, TextByteUtil.HP ("")), TextByteUtil.v (8,
                TextByteUtil.HP ("")), TextByteUtil.v (8, TextByteUtil.HP ("")), TextByteUtil.v (
                8, TextByteUtil.HP ("")), "secp521r1");


        /// <summary>
        /// The private prime strings are read only by O and T. They go through D with length 0, so
        /// each becomes exactly half as many bytes as it has hex digits. For example, prime112's 28
        /// digits become the 14-byte FieldPrime that Ke and KK then pad their coefficients to.
        /// </summary>
        private static string prime112 = "DB7C2ABF62E35E668076BEAD208B";

        private static string prime128 =
            "FFFFFFFDFFFFFFFFFFFFFFFFFFFFFFFF";

        private static string prime160k =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFAC73";

        private static string prime160r1 =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF7FFFFFFF";

        private static string prime192k1 =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFEE37";

        private static string prime192 =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFF";

        private static string prime224k1 =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFE56D";

        private static string prime224 =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF000000000000000000000001";

        private static string prime256k1 =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFC2F";

        private static string prime256 =
            "FFFFFFFF00000001000000000000000000000000FFFFFFFFFFFFFFFFFFFFFFFF";

        private static string prime384 =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFF0000000000000000FFFFFFFF";

        private static string prime521 =
            "1FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";

        /// <summary>
        /// The poly strings are used only by O for the fxa field ids. O sets Md to fxa before
        /// calling u, which is required for u to run EZC.i and fill fieldBits and the three terms
        /// from these bytes.
        /// </summary>
        private static string poly163 = "0800000000000000000000000000000000000000C9";

        private static string poly233 =
            "020000000000000000000000000000000000000004000000000000000001";

        private static string poly283 =
            "0800000000000000000000000000000000000000000000000000000000000000000010A1";

        private static string poly409 =
            "02000000000000000000000000000000000000000000000000000000000000000000000000000000008000000000000000000001";

        private static string poly571 =
            "080000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000425";

        /// <summary>
        /// The public hex strings below are read by T in groups, one group per catalog case.
        /// Coefficient and coordinate strings are padded to FieldPrime.Length, while order and seed
        /// strings pass with length 0 and keep their own width. They are public and not readonly,
        /// so any reassignment changes what T builds later.
        /// </summary>
        public static string fxy = "DB7C2ABF62E35E668076BEAD2088";

        public static string fxz =
            "659EF8BA043916EEDE8911702B22";

        public static string s = "DB7C2ABF62E35E7628DFAC6561C5";

        public static string fya =
            "09487239995A5EE76B55F9C2F098";

        public static string fyb =
            "A89CE5AF8724C0A23E0E0FF77500";

        public static string z =
            "00F50B028E4D696E676875615175290472783FB1";

        public static string ft = "6127C24C05F38A0AAAF65C0EF02C";
        public static string ff = "51DEF1815DB5ED74FCC34C85D709";

        public static string fP =
            "36DF0AAFD8B8D7597CA10520D04B";

        public static string fW =
            "4BA30AB5E892B4E1649DD0928643";

        public static string fD =
            "ADCD46F5882E3747DEF36E956E97";

        public static string fh =
            "002757A1114D696E6768756151755316C05E0BD4";

        public static string fV =
            "FFFFFFFDFFFFFFFFFFFFFFFFFFFFFFFC";

        public static string fY =
            "E87579C11079F43DD824993C2CEE5ED3";

        public static string fo =
            "FFFFFFFE0000000075A30D1B9038A115";

        public static string fb =
            "161FF7528B899B2D0C28607CA52C5B86";

        public static string fE =
            "CF5AC8395BAFEB13C02DA292DDED7A83";

        public static string fx =
            "000E0D4D696E6768756151750CC03A4473D03679";

        public static string fr =
            "D6031998D1B3BBFEBF59CC9BBFF9AEE1";

        public static string fl =
            "5EEEFCA380D02919DC2C6558BB6D8A5D";

        public static string fa =
            "3FFFFFFF7FFFFFFFBE0024720613B5A3";

        public static string fI =
            "7B6AA5D85E572983E6FB32A7CDEBC140";

        public static string fj =
            "27B6916A894D3AEE7106FE805FC34B44";

        public static string fK =
            "004D696E67687561517512D8F03431FCE63B88F4";

        /// <summary>
        /// Short values like this rely on D's padding. For KF, prime160k has 40 hex digits, so
        /// FieldPrime is 20 bytes; "00" is one byte long, so D makes a 20-byte array with 19
        /// leading zeros and the parsed byte last.
        /// </summary>
        public static string fc = "00";

        public static string fu = "07";

        public static string fn =
            "0100000000000000000001B8FA16DFAB9ACA16B6B3";

        public static string fs =
            "3B4C382CE37AA192A4019E763036F4F5DD4D7EBB";

        public static string fM =
            "938CF935318FDCED6BC28286531733C3F03C4FEE";

        public static string fQ =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF7FFFFFFC";

        public static string fg =
            "1C97BEFC54BD7A8B65ACF89F81D4D4ADC565FA45";

        public static string fz =
            "0100000000000000000001F4C8F927AED3CA752257";

        public static string Pt =
            "4A96B5688EF573284664698968C38BB913CBFC82";

        public static string Pf =
            "23A628553168947D59DCC912042351377AC5FB32";

        public static string PP =
            "1053CDE42C14D696E67687561517533BF3F83345";

        public static string PW =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFAC70";

        public static string PD =
            "B4E134D3FB59EB8BAB57274904664D5AF50388BA";

        public static string Ph =
            "0100000000000000000000351EE786A818F3A1A16B";

        public static string PV =
            "52DCB034293A117E1F4FF11B30F7199D3144CE6D";

        public static string PY =
            "FEAFFEF2E331F296E071FA0DF9982CFEA7D43F2E";

        public static string Po =
            "B99B99B099B323E02709A4D696E6768756151751";

        public static string Pb = "00";
        public static string PE = "03";

        public static string Px =
            "FFFFFFFFFFFFFFFFFFFFFFFE26F2FC170F69466A74DEFD8D";

        public static string Pr =
            "DB4FF10EC057E9AE26B07D0280B7F4341DA5D1B1EAE06C7D";

        public static string Pl =
            "9B2F2F6D9C5628A7844163D015BE86344082AA88D95E2F9D";

        public static string Pa =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFC";

        public static string PI =
            "64210519E59C80E70FA7E9AB72243049FEB8DEECC146B9B1";

        public static string Pj =
            "FFFFFFFFFFFFFFFFFFFFFFFF99DEF836146BC9B1B4D22831";

        public static string PK =
            "188DA80EB03090F67CBF20EB43A18800F4FF0AFD82FF1012";

        public static string Pc =
            "07192B95FFC8DA78631011ED6B24CDD573F977A11E794811";

        public static string Pu =
            "3045AE6FC8422F64ED579528D38120EAE12196D5";

        public static string Pn = "00";
        public static string Ps = "05";

        public static string PM =
            "010000000000000000000000000001DCE8D2EC6184CAF0A971769FB1F7";

        public static string PQ =
            "A1455B334DF099DF30FC28A169A467E9E47075A90F7E650EB6B7A45C";

        public static string Pg =
            "7E089FED7FBA344282CAFBD6F7E319F7C0B0BD59E2CA4BDB556D61A5";

        public static string Pz =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFFFFFFFFFE";

        public static string Wt =
            "B4050A850C04B3ABF54132565044B0B7D7BFD8BA270B39432355FFB4";

        public static string Wf =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFF16A2E0B8F03E13DD29455C5C2A3D";

        public static string WP =
            "B70E0CBD6BB4BF7F321390B94A03C1D356C21122343280D6115C1D21";

        public static string WW =
            "BD376388B5F723FB4C22DFE6CD4375A05A07476444D5819985007E34";

        public static string WD =
            "BD71344799D5C7FCDC45B59FA3B9AB8F6A948BC5";

        public static string Wh = "00";
        public static string WV = "07";

        public static string WY =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEBAAEDCE6AF48A03BBFD25E8CD0364141";

        public static string Wo =
            "79BE667EF9DCBBAC55A06295CE870B07029BFCDB2DCE28D959F2815B16F81798";

        public static string Wb =
            "483ADA7726A3C4655DA4FBFC0E1108A8FD17B448A68554199C47D08FFB10D4B8";

        public static string WE =
            "FFFFFFFF00000001000000000000000000000000FFFFFFFFFFFFFFFFFFFFFFFC";

        public static string Wx =
            "5AC635D8AA3A93E7B3EBBD55769886BC651D06B0CC53B0F63BCE3C3E27D2604B";

        public static string Wr =
            "FFFFFFFF00000000FFFFFFFFFFFFFFFFBCE6FAADA7179E84F3B9CAC2FC632551";

        public static string Wl =
            "6B17D1F2E12C4247F8BCE6E563A440F277037D812DEB33A0F4A13945D898C296";

        public static string Wa =
            "4FE342E2FE1A7F9B8EE7EB4A7C0F9E162BCE33576B315ECECBB6406837BF51F5";

        public static string WI =
            "C49D360886E704936A6678E1139D26B7819F7E90";

        public static string Wj =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFF0000000000000000FFFFFFFC";

        public static string WK =
            "B3312FA7E23EE7E4988E056BE3F82D19181D9C6EFE8141120314088F5013875AC656398D8A2ED19D2A85C8EDD3EC2AEF";

        public static string Wc =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFC7634D81F4372DDF581A0DB248B0A77AECEC196ACCC52973";

        public static string Wu =
            "AA87CA22BE8B05378EB1C71EF320AD746E1D3B628BA79B9859F741E082542A385502F25DBF55296C3A545E3872760AB7";

        public static string Wn =
            "3617DE4A96262C6F5D9E98BF9292DC29F8F41DBD289A147CE9DA3113B5F0B8C00A60B1CE1D7E819D7A431D7C90EA0E5F";

        public static string Ws =
            "A335926AA319A27A1D00896A6773A4827ACDAC73";

        public static string WM =
            "1FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFC";

        public static string WQ =
            "051953EB9618E1C9A1F929A21A0B68540EEA2DA725B99B315F3B8B489918EF109E156193951EC7E937B1652C0BD3BB1BF073573DF883D2C34F1EF451FD46B503F00";

        public static string Wg =
            "1FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFA51868783BF2F966B7FCC0148F709A5D03BB5C9B8899C47AEBB6FB71E91386409";

        public static string Wz =
            "0C6858E06B70404E9CD9E3ECB662395B4429C648139053FB521F828AF606B4D3DBAA14B5E77EFE75928FE1DC127A2FFA8DE3348B3C1856A429BF97E7E31C2E5BD66";

        public static string Dt =
            "11839296A789A3BC0045C8A5FB42C7D1BD998F54449579B446817AFBD17273E662C97EE72995EF42640C550B9013FAD0761353C7086A272C24088BE94769FD16650";

        public static string Df =
            "D09E8800291CB85396CC6717393284AAA0DA64BA";

        public static string DP =
            "003088250CA6E7C7FE649CE85820F7";

        public static string DW =
            "00E8BEE4D3E2260744188BE0E9C723";

        public static string DD =
            "0100000000000000D9CCEC8A39E56F";

        public static string Dh =
            "009D73616F35F4AB1407D73562C10F";

        public static string DV =
            "00A52830277958EE84D1315ED31886";

        public static string DY =
            "10E723AB14D696E6768756151756FEBF8FCB49A9";

        public static string Do =
            "00689918DBEC7E5A0DD6DFC0AA55C7";

        public static string Db =
            "0095E9A9EC9B297BD4BF36E059184F";

        public static string DE =
            "010000000000000108789B2496AF93";

        public static string Dx =
            "01A57A6A7B26CA5EF52FCDB8164797";

        public static string Dr =
            "00B3ADC94ED1FE674C06E695BABA1D";

        public static string Dl =
            "10C0FB15760860DEF1EEF4D696E676875615175D";

        public static string Da =
            "07A11B09A76B562144418FF3FF8C2570B8";

        public static string DI =
            "0217C05610884B63B9C6C7291678F9D341";

        public static string Dj =
            "0400000000000000023123953A9464B54D";

        public static string DK =
            "0081BAF91FDF9833C40F9C181343638399";

        public static string Dc =
            "078C6E7EA38C001F73C8134B1B4EF9E150";

        public static string Du =
            "4D696E676875615175985BD3ADBADA21B43A97E2";

        public static string Dn =
            "03E5A88919D7CAFCBF415F07C2176573B2";

        public static string Ds =
            "04B8266A46C55657AC734CE38F018F2192";

        public static string DM =
            "0400000000000000016954A233049BA98F";

        public static string DQ =
            "0356DCD8F2F95031AD652D23951BB366A8";

        public static string Dg =
            "0648F06D867940A5366D9E265DE9EB240F";

        public static string Dz =
            "985BD3ADBAD4D696E676875615175A21B43A97E3";

        public static string ht = "01";

        public static string hf = "01";

        public static string hP =
            "04000000000000000000020108A2E0CC0D99F8A5EF";

        public static string hW =
            "02FE13C0537BBC11ACAA07D793DE4E6D5E5C94EEE8";

        public static string hD =
            "0289070FB05D38FF58321F2E800536D538CCDAA3D9";

        public static string hh =
            "07B6882CAAEFA84F9554FF8428BD88E246D2782AE2";

        public static string hV =
            "0713612DCDDCB40AAB946BDA29CA91F73AF958AFD9";

        public static string hY =
            "03FFFFFFFFFFFFFFFFFFFF48AAB689C29CA710279B";

        public static string ho =
            "0369979697AB43897789566789567F787A7876A654";

        public static string hb =
            "00435EDB42EFAFB2989D51FEFCE3C80988F41FF883";

        public static string hE =
            "24B7B137C8A14D696E6768756151756FD0DA2E5C";

        public static string hx = "01";

        public static string hr =
            "020A601907B8C953CA1481EB10512F78744A3205FD";

        public static string hl =
            "040000000000000000000292FE77E70C12A4234C33";

        public static string ha =
            "03F0EBA16286A2D57EA0991168D4994637E8343E36";

        public static string hI =
            "D51FBC6C71A0094FA2CDD545B11C5C0C797324F1";

        public static string hj =
            "85E25BFE5C86226CDB12016F7553F9D0E693A268";

        public static string hK =
            "0017858FEB7A98975169E171F77B4087DE098AC8A911DF7B01";

        public static string hc =
            "00FDFB49BFE6C3A89FACADAA7A1E5BBC7CC1C2E5D831478814";

        public static string hu =
            "01000000000000000000000000C7F34A778F443ACC920EBA49";

        public static string hn =
            "01F481BC5F0FF84A74AD6CDF6FDEF4BF6179625372D8C0C5E1";

        public static string hs =
            "0025E399F2903712CCF3EA9E3A1AD17FB0B3201B6AF7CE1B05";

        public static string hM =
            "103FAEC74D696E676875615175777FC5B191EF30";

        public static string hQ =
            "0163F35A5137C2CE3EA6ED8667190B0BC43ECD69977702709B";

        public static string hg =
            "00C9BB9E8927D4D64C377E2AB2856A5B16E3EFB7F61D4316AE";

        public static string hz =
            "010000000000000000000000015AAB561B005413CCD4EE99D5";

        public static string Vt =
            "00D9B67D192E0367C803F39E1A7E82CA14A651350AAE617E8F";

        public static string Vf =
            "01CE94335607C304AC29E7DEFBD9CA01F596F927224CDECF6C";

        public static string VP =
            "10B7B4D696E676875615175137C8A16FD0DA2211";

        public static string VW =
            "00";

        public static string VD = "01";

        public static string Vh =
            "8000000000000000000000000000069D5BB915BCD46EFB1AD5F173ABDF";

        public static string VV =
            "017232BA853A7E731AF129F22FF4149563A419C26BF50A4C9D6EEFAD6126";

        public static string VY =
            "01DB537DECE819B7F70F555A67C427A8CD9BF18AEB9B56E0C11056FAE6A3";

        public static string Vo = "01";

        public static string Vb =
            "66647EDE6C332C7F8C0923BB58213B333B20E9CE4281FE115F7D8F90AD";

        public static string VE =
            "01000000000000000000000000000013E974E72F8A6922031D2603CFE0D7";

        public static string Vx =
            "FAC9DFCBAC8313BB2139F1BB755FEF65BC391F8B36F8F8EB7371FD558B";

        public static string Vr =
            "01006A08A41903350678E58528BEBF8A0BEFF867A7CA36716F7E01F81052";

        public static string Vl =
            "74D59FF07F6B413D0EA14B344B20A2DB049B50C3";

        public static string Va = "00";

        public static string VI = "01";

        public static string Vj =
            "2000000000000000000000000000005A79FEC67CB6E91F1C1DA800E478A5";

        public static string VK =
            "29A0B6A887A983E9730988A68727A8B2D126C44CC2CC7B2A6555193035DC";

        public static string Vc =
            "76310804F12E549BDB011C103089E73510ACB275FC312A5DC6B76553F0CA";

        public static string Vu = "00";

        public static string Vn = "01";

        public static string Vs =
            "01FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFE9AE2ED07577265DFF7F94451E061E163C61";

        public static string VM =
            "0503213F78CA44883F1A3B8162F188E553CD265F23C1567A16876913B0C2AC2458492836";

        public static string VQ =
            "01CCDA380F1C9E318D90F95D07E5426FE87E45C0E8184698E45962364E34116177DD2259";

        public static string Vg = "01";

        public static string Vz =
            "027B680AC8B8596DA5A4AF8A19A0303FCA97FD7645309FA2A581485AF6263E313B79A2F5";

        public static string fyc =
            "03FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEF90399660FC938A90165B042A7CEFADB307";

        public static string Yf =
            "05F939258DB7DD90E1934F8C70B0DFEC2EED25B8557EAC9C80E2E198F8CDBECD86B12053";

        public static string YP =
            "03676854FE24141CB98FE6D4B20D02B4516FF702350EDDB0826779C813F0DF45BE8112F4";

        public static string YW =
            "77E2B07370EB0F832A6DD5B62DFC88CD06BB84BE";

        public static string YD = "00";

        public static string fyd = "01";

        public static string YV =
            "007FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFE5F83B2D4EA20400EC4557D5ED3E3E7CA5B4B5C83B8E01E5FCF";

        public static string fye =
            "0060F05F658F49C1AD3AB1890F7184210EFD0987E307C84C27ACCFB8F9F67CC2C460189EB5AAAA62EE222EB1B35540CFE9023746";

        public static string fyf =
            "01E369050B7C4E42ACBA1DACBF04299C3460782F918EA427E6325165E9EA10E3DA5F6C42E9C55215AA9CA27A5863EC48D8E0286B";

        public static string fyg = "01";

        public static string YE =
            "0021A5C2C8EE9FEB5C4B9A753B7B476B7FD6422EF1F3DD674761FA99D6AC27C8A9A197B272822F6CD57A55AA4F50AE317B13545F";

        public static string Yx =
            "010000000000000000000000000000000000000000000000000001E2AAD6A612F33307BE5FA47C3C9E052F838164CD37D9A21173";

        public static string fyh =
            "015D4860D088DDB3496B0C6064756260441CDE4AF1771D4DB01FFE5B34E59703DC255A868A1180515603AEAB60794E54BB7996A7";

        public static string fyi =
            "0061B1CFAB6BE5F32BBFA78324ED106A7636B9C5A7BD198D0158AA4F5488D08F38514F1FDF4B4F40D2181B3681C364BA0273C706";

        public static string Ya =
            "4099B5A457F9D69F79213D094C4BCD4D4262210B";

        public static string fyj = "00";

        public static string fyk = "01";

        public static string fyl =
            "020000000000000000000000000000000000000000000000000000000000000000000000131850E1F19A63E4B391A8DB917F4138B630D84BE5D639381E91DEB45CFE778F637C1001";

        public static string Yc =
            "026EB7A859923FBC82189631F8103FE4AC9CA2970012D5D46024804801841CA44370958493B205E647DA304DB4CEB08CBBD1BA39494776FB988B47174DCA88C7E2945283A01C8972";

        public static string fym =
            "0349DC807F4FBF374F4AEADE3BCA95314DD58CEC9F307A54FFC61EFC006D8A2C9D4979C0AC44AEA74FBEBBB9F772AEDCB620B01A7BA7AF1B320430C8591984F601CD4C143EF1C7A3";

        public static string fyn = "01";

        public static string Ys =
            "02F40E7E2221F295DE297117B7F3D62F5C6A97FFCB8CEFF1CD6BA8CE4A9A18AD84FFABBD8EFA59332BE7AD6756A66E294AFD185A78FF12AA520E4DE739BACA0C7FFEFF7F2955727A";

        public static string fyo =
            "03FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFE661CE18FF55987308059B186823851EC7DD9CA1161DE93D5174D66E8382E9BB2FE84E47";

        public static string fyp =
            "0303001D34B856296C16C0D40D3CD7750A93D1D2955FA80AA5F40FC8DB7B2ABDBDE53950F4C0D293CDD711A35B67FB1499AE60038614F1394ABFA3B4C850D927E1E7769C8EEC2D19";

        public static string fyq =
            "037BF27342DA639B6DCCFFFEB73D69D78C6C27A6009CBBCA1980F8533921E8A684423E43BAB08A576291AF8F461BB2A8B3531D2F0485C19B16E2F1516E23DD3C1A4827AF1B8AC15B";

        public static string Yz =
            "2AA058F73A0E33AB486B0F610410C53A7F132310";

        public static string fyr = "07";

        public static string of =
            "5FBFF498AA938CE739B8E022FBAFEF40563F6E6A3472FC2A514C0CE9DAE23B7E";

        public static string oP =
            "8000000000000000000000000000000000000000000000000000000000000431";

        public static string oW =
            "8000000000000000000000000000000150FE8A1892976154C59CFC193ACCF5B3";

        public static string oD =
            "0000000000000000000000000000000000000000000000000000000000000002";

        public static string fys =
            "08E2A8A0E65147D4BD6316030E16D19C85C97F0A9CA267122B96ABBCEA7E8FC8";

        public static string oV =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFD94";

        public static string fyt = "A6";

        public static string fyu =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFD97";

        public static string fyv =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF6C611070995AD10045841B09B761B893";

        public static string oE =
            "0000000000000000000000000000000000000000000000000000000000000001";

        public static string ox =
            "8D91E471E0989CDA27DF505A453F2B7635294F2DDF23E3B122ACC99C9E9F1E14";

        public static string fyw =
            "8000000000000000000000000000000000000000000000000000000000000C96";

        public static string fyx =
            "3E1AF419A269A5F866A7D3C25C3DF80AE979259373FF2B182F49D4CE7E1BBC8B";

        public static string oa =
            "8000000000000000000000000000000000000000000000000000000000000C99";

        public static string fyy =
            "800000000000000000000000000000015F700CFFF1A624E5E497161BCC8A198F";

        public static string fyz =
            "0000000000000000000000000000000000000000000000000000000000000001";

        public static string fza =
            "3FA8124359F96680B83D1C3EB2C070E5C545C9858D03ECFB744BF8D717717EFC";

        public static string oc =
            "9B9F605F5A858107AB1EC85E6B41C8AACF846E86789051D37998F7B9022D7598";

        /// <summary>
        /// For the up case, fzc's 64 digits give a 32-byte FieldPrime. fzb's four digits give 2
        /// bytes, so D returns 32 bytes with 30 leading zeros. Any short constant used as a
        /// coefficient widens the same way.
        /// </summary>
        public static string fzb = "805A";

        public static string fzc =
            "9B9F605F5A858107AB1EC85E6B41C8AACF846E86789051D37998F7B9022D759B";

        public static string os =
            "9B9F605F5A858107AB1EC85E6B41C8AA582CA3511EDDFB74F02F3A6598980BB9";

        public static string fzd =
            "0000000000000000000000000000000000000000000000000000000000000000";

        public static string fze =
            "41ECE55743711A8C3CBF3783CD08C0EE4D4DC440D4641A8F366E550DFDB3BB67";

        public static string fzf =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFD94";

        public static string oz = "A6";

        public static string bt =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFD97";

        public static string bf =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF6C611070995AD10045841B09B761B893";

        public static string bP =
            "0000000000000000000000000000000000000000000000000000000000000001";

        public static string bW =
            "8D91E471E0989CDA27DF505A453F2B7635294F2DDF23E3B122ACC99C9E9F1E14";

        public static string bD =
            "9B9F605F5A858107AB1EC85E6B41C8AACF846E86789051D37998F7B9022D7598";

        public static string bh = "805A";

        public static string bV =
            "9B9F605F5A858107AB1EC85E6B41C8AACF846E86789051D37998F7B9022D759B";

        public static string bY =
            "9B9F605F5A858107AB1EC85E6B41C8AA582CA3511EDDFB74F02F3A6598980BB9";

        public static string bo =
            "0000000000000000000000000000000000000000000000000000000000000000";

        public static string bb =
            "41ECE55743711A8C3CBF3783CD08C0EE4D4DC440D4641A8F366E550DFDB3BB67";

        public static string bE =
            "340E7BE2A280EB74E2BE61BADA745D97E8F7C300";

        public static string bx =
            "1E589A8595423412134FAA2DBDEC95C8D8675E58";

        public static string br =
            "E95E4A5F737059DC60DFC7AD95B3D8139515620F";

        public static string bl =
            "E95E4A5F737059DC60DF5991D45029409E60FC09";

        public static string ba =
            "BED5AF16EA3F6A4F62938C4631EB5AF7BDBCDBC3";

        public static string bI =
            "1667CB477A1A8EC338F94741669C976316DA6321";

        public static string bj =
            "E95E4A5F737059DC60DFC7AD95B3D8139515620C";

        public static string bK =
            "7A556B6DAE535B7B51ED2C4D7DAA7A0B5C55F380";

        public static string bc =
            "E95E4A5F737059DC60DFC7AD95B3D8139515620F";

        public static string bu =
            "E95E4A5F737059DC60DF5991D45029409E60FC09";

        public static string bn =
            "B199B13B9B34EFC1397E64BAEB05ACC265FF2378";

        public static string bs =
            "ADD6718B7C7C1961F0991B842443772152C9E0AD";

        public static string bM =
            "6A91174076B1E0E19C39C031FE8685C1CAE040E5C69A28EF";

        public static string bQ =
            "469A28EF7C28CCA3DC721D044F4496BCCA7EF4146FBF25C9";

        public static string bg =
            "C302F41D932A36CDA7A3463093D18DB78FCE476DE1A86297";

        public static string bz =
            "C302F41D932A36CDA7A3462F9E9E916B5BE8F1029AC4ACC1";

        public static string Et =
            "C0A0647EAAB6A48753B033C56CB0F0900A2F5C4853375FD6";

        public static string Ef =
            "14B690866ABD5BB88B5F4828C1490002E6773FA2FA299B8F";

        public static string EP =
            "C302F41D932A36CDA7A3463093D18DB78FCE476DE1A86294";

        public static string EW =
            "13D56FFAEC78681E68F9DEB43B35BEC2FB68542E27897B79";

        public static string ED =
            "C302F41D932A36CDA7A3463093D18DB78FCE476DE1A86297";

        public static string Eh =
            "C302F41D932A36CDA7A3462F9E9E916B5BE8F1029AC4ACC1";

        public static string EV =
            "3AE9E58C82F63C30282E1FE7BBF43FA72C446AF6F4618129";

        public static string EY =
            "097E2C5667C2223A902AB5CA449D0084B7E5B3DE7CCC01C9";

        public static string Eo =
            "68A5E62CA9CE6C1C299803A6C1530B514E182AD8B0042A59CAD29F43";

        public static string Eb =
            "2580F63CCFE44138870713B1A92369E33E2135D266DBB372386C400B";

        public static string EE =
            "D7C134AA264366862A18302575D1D787B09F075797DA89F57EC8C0FF";

        public static string Ex =
            "D7C134AA264366862A18302575D0FB98D116BC4B6DDEBCA3A5A7939F";

        public static string Er =
            "0D9029AD2C7E5CF4340823B2A87DC68C9E4CE3174C1E6EFDEE12C07D";

        public static string El =
            "58AA56F772C0726F24C6B89E4ECDAC24354B9E99CAA3F6D3761402CD";

        public static string Ea =
            "D7C134AA264366862A18302575D1D787B09F075797DA89F57EC8C0FC";

        public static string EI =
            "4B337D934104CD7BEF271BF60CED1ED20DA14C08B3BB64F18A60888D";

        public static string Ej =
            "D7C134AA264366862A18302575D1D787B09F075797DA89F57EC8C0FF";

        public static string EK =
            "D7C134AA264366862A18302575D0FB98D116BC4B6DDEBCA3A5A7939F";

        public static string Ec =
            "6AB1E344CE25FF3896424E7FFE14762ECB49F8928AC0C76029B4D580";

        public static string Eu =
            "0374E9F5143E568CD23F3F4D7C0D4B1E41C8CC0D1C6ABD5F1A46DB4C";

        public static string En =
            "7D5A0975FC2C3057EEF67530417AFFE7FB8055C126DC5C6CE94A4B44F330B5D9";

        public static string Es =
            "26DC5C6CE94A4B44F330B5D9BBD77CBF958416295CF7E1CE6BCCDC18FF8C07B6";

        public static string EM =
            "A9FB57DBA1EEA9BC3E660A909D838D726E3BF623D52620282013481D1F6E5377";

        public static string EQ =
            "A9FB57DBA1EEA9BC3E660A909D838D718C397AA3B561A6F7901E0E82974856A7";

        public static string Eg =
            "8BD2AEB9CB7E57CB2C4B482FFC81B7AFB9DE27E1E3BD23C23A4453BD9ACE3262";


        public static string Ez =
            "547EF835C3DAC4FD97F8461A14611DC9C27745132DED8E545C1D54C72F046997";

        public static string xt =
            "A9FB57DBA1EEA9BC3E660A909D838D726E3BF623D52620282013481D1F6E5374";

        public static string xf =
            "662C61C430D84EA4FE66A7733D0B76B7BF93EBC4AF2F49256AE58101FEE92B04";

        public static string xP =
            "A9FB57DBA1EEA9BC3E660A909D838D726E3BF623D52620282013481D1F6E5377";

        public static string xW =
            "A9FB57DBA1EEA9BC3E660A909D838D718C397AA3B561A6F7901E0E82974856A7";

        public static string xD =
            "A3E8EB3CC1CFE7B7732213B23A656149AFA142C47AAFBC2B79A191562E1305F4";

        public static string xh =
            "2D996C823439C56D7F7B22E14644417E69BCB6DE39D027001DABE8F35B25C9BE";

        public static string xV =
            "3EE30B568FBAB0F883CCEBD46D3F3BB8A2A73513F5EB79DA66190EB085FFA9F492F375A97D860EB4";

        public static string xY =
            "520883949DFDBC42D3AD198640688A6FE13F41349554B49ACC31DCCD884539816F5EB4AC8FB1F1A6";

        public static string xo =
            "D35E472036BC4FB7E13C785ED201E065F98FCFA6F6F40DEF4F92B9EC7893EC28FCD412B1F1B32E27";

        public static string xb =
            "D35E472036BC4FB7E13C785ED201E065F98FCFA5B68F12A32D482EC7EE8658E98691555B44C59311";

        public static string xE =
            "43BD7E9AFB53D8B85289BCC48EE5BFE6F20137D10A087EB6E7871E2A10A599C710AF8D0D39E20611";

        public static string xx =
            "14FDD05545EC1CC8AB4093247F77275E0743FFED117182EAA9C77877AAAC6AC7D35245D1692E8EE1";

        public static string xr =
            "D35E472036BC4FB7E13C785ED201E065F98FCFA6F6F40DEF4F92B9EC7893EC28FCD412B1F1B32E24";

        public static string xl =
            "A7F561E038EB1ED560B3D147DB782013064C19F27ED27C6780AAF77FB8A547CEB5B4FEF422340353";

        public static string xa =
            "D35E472036BC4FB7E13C785ED201E065F98FCFA6F6F40DEF4F92B9EC7893EC28FCD412B1F1B32E27";

        public static string xI =
            "D35E472036BC4FB7E13C785ED201E065F98FCFA5B68F12A32D482EC7EE8658E98691555B44C59311";

        public static string xj =
            "925BE9FB01AFC6FB4D3E7D4990010F813408AB106C4F09CB7EE07868CC136FFF3357F624A21BED52";

        public static string xK =
            "63BA3A7A27483EBF6671DBEF7ABB30EBEE084E58A0B077AD42A5A0989D1EE71B1B9BC0455FB0D2C3";

        public static string xc =
            "7BC382C63D8C150C3C72080ACE05AFA0C2BEA28E4FB22787139165EFBA91F90F8AA5814A503AD4EB04A8C7DD22CE2826";

        public static string xu =
            "04A8C7DD22CE28268B39B55416F0447C2FB77DE107DCD2A62E880EA53EEB62D57CB4390295DBC9943AB78696FA504C11";

        public static string xn =
            "8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B412B1DA197FB71123ACD3A729901D1A71874700133107EC53";

        public static string xs =
            "8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B31F166E6CAC0425A7CF3AB6AF6B7FC3103B883202E9046565";

        public static string xM =
            "1D1C64F068CF45FFA2A63A81B7C13F6B8847A3E77EF14FE3DB7FCAFE0CBD10E8E826E03436D646AAEF87B2E247D4AF1E";

        public static string xQ =
            "8ABE1D7520F9C2A45CB1EB8E95CFD55262B70B29FEEC5864E19C054FF99129280E4646217791811142820341263C5315";

        public static string xg =
            "8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B412B1DA197FB71123ACD3A729901D1A71874700133107EC50";

        public static string xz =
            "7F519EADA7BDA81BD826DBA647910F8C4B9346ED8CCDC64E4B1ABD11756DCE1D2074AA263B88805CED70355A33B471EE";

        public static string rt =
            "8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B412B1DA197FB71123ACD3A729901D1A71874700133107EC53";

        public static string rf =
            "8CB91E82A3386D280F5D6F7E50E641DF152F7109ED5456B31F166E6CAC0425A7CF3AB6AF6B7FC3103B883202E9046565";

        public static string rP =
            "18DE98B02DB9A306F2AFCD7235F72A819B80AB12EBD653172476FECD462AABFFC4FF191B946A5F54D8D0AA2F418808CC";

        public static string rW =
            "25AB056962D30651A114AFD2755AD336747F93475B7A1FCA3B88F2B6A208CCFE469408584DC2B2912675BF5B9E582928";

        public static string rD =
            "7830A3318B603B89E2327145AC234CC594CBDD8D3DF91610A83441CAEA9863BC2DED5D5AA8253AA10A2EF1C98B9AC8B57F1117A72BF2C7B9E7C1AC4D77FC94CA";

        public static string rh =
            "3DF91610A83441CAEA9863BC2DED5D5AA8253AA10A2EF1C98B9AC8B57F1117A72BF2C7B9E7C1AC4D77FC94CADC083E67984050B75EBAE5DD2809BD638016F723";


        public static string rV =
            "AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA703308717D4D9B009BC66842AECDA12AE6A380E62881FF2F2D82C68528AA6056583A48F3";


        public static string rY =
            "AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA70330870553E5C414CA92619418661197FAC10471DB1D381085DDADDB58796829CA90069";


        public static string ro =
            "81AEE4BDD82ED9645A21322E9C4C6A9385ED9F70B5D916C1B43B62EEF4D0098EFF3B1F78E2D0D48D50D1687B93B97D5F7C6D5047406A5E688B352209BCB9F822";


        public static string rb =
            "7DDE385D566332ECC0EABFA9CF7822FDF209F70024A57B1AA000C55B881F8111B2DCDE494A5F485E5BCA4BD88A2763AED1CA2B2FA8F0540678CD1E0F3AD80892";


        public static string rE =
            "AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA703308717D4D9B009BC66842AECDA12AE6A380E62881FF2F2D82C68528AA6056583A48F0";


        public static string rx =
            "7CBBBCF9441CFAB76E1890E46884EAE321F70C0BCB4981527897504BEC3E36A62BCDFA2304976540F6450085F2DAE145C22553B465763689180EA2571867423E";


        public static string rr =
            "AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA703308717D4D9B009BC66842AECDA12AE6A380E62881FF2F2D82C68528AA6056583A48F3";


        public static string rl =
            "AADD9DB8DBE9C48B3FD4E6AE33C9FC07CB308DB3B3C9D20ED6639CCA70330870553E5C414CA92619418661197FAC10471DB1D381085DDADDB58796829CA90069";


        public static string ra =
            "640ECE5C12788717B9C1BA06CBC2A6FEBA85842458C56DDE9DB1758D39C0313D82BA51735CDB3EA499AA77A7D6943A64F7A3F25FE26F06B51BAA2696FA9035DA";


        public static string rI =
            "5B534BD595F5AF0FA2C892376C84ACE1BB4E3019B71634C01131159CAE03CEE9D9932184BEEF216BD71DF2DADF86A627306ECFF96DBB8BACE198B61E00F8B332";


        public static string rj =
            "2AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA984914A144";

        public static string rK =
            "7B425ED097B425ED097B425ED097B425ED097B425ED097B4260B5E9C7710C864";

        public static string rc =
            "7FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFED";

        public static string ru =
            "1000000000000000000000000000000014DEF9DEA2F79CD65812631A5CF5D3ED";

        public static string rn =
            "2AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAD245A";

        public static string rs =
            "20AE19A1B8A086B4E01EDD2C7748D14C923D4D7E6D7C61B229E9C5A27ECED3D9";

        public static string rM = "0262A6";
        public static string rQ = "01";

        public static string rg =
            "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFEFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";

        public static string rz =
            "3FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF7CCA23E9C44EDB49AED63690216CC2728DC58F552378C292AB5844F3";

        public static string lt = "05";

        public static string lf =
            "7D235D1295F5B1F66C98AB6E58326FCECBAE5D34F55545D060F75DC28DF3F6EDB8027E2346430D211312C4B150677AF76FD7223D457B5B1A";

        /// <summary>
        /// Identifier byte tables. P matches an input against them and r returns them by curve id.
        /// They are public writable arrays and r returns these very instances, so writing into one
        /// changes every later match and lookup.
        /// </summary>
        public static byte[] fzg = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x01 };
        public static byte[] fzh = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x02 };
        public static byte[] fzi = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x03 };
        public static byte[] fzj = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x04 };
        public static byte[] fzk = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x05 };
        public static byte[] fzl = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x06 };
        public static byte[] fzm = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x07 };
        public static byte[] fzn = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x08 };
        public static byte[] fzo = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x09 };
        public static byte[] q = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x0A };
        public static byte[] fzp = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x0B };
        public static byte[] fzq = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x0C };
        public static byte[] fzr = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x0D };
        public static byte[] uN = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x0E };
        public static byte[] fzs = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x0F };
        public static byte[] uc = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x10 };
        public static byte[] uk = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x11 };
        public static byte[] fzt = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x12 };
        public static byte[] uJ = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x13 };
        public static byte[] uD = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x00, 0x14 };
        public static byte[] fzu = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x01 };
        public static byte[] uP = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x02 };
        public static byte[] uO = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x03 };
        public static byte[] ui = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x04 };
        public static byte[] ua = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x05 };
        public static byte[] uf = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x06 };
        public static byte[] fzv = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x07 };
        public static byte[] fzw = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x06 };
        public static byte[] uL = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x07 };
        public static byte[] fzx = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x1C };
        public static byte[] uV = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x1D };
        public static byte[] uT = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x09 };
        public static byte[] uH = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x08 };
        public static byte[] uy = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x1E };
        public static byte[] fzy = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x1F };
        /// <summary>
        /// uq holds the same bytes as fzu. P tests fzu first and returns jF, and jF equals KM (11);
        /// r(KM) returns uq. Either way the id is 11, and the table handed back for it is uq.
        /// </summary>
        public static byte[] uq = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x01 };
        public static byte[] fzz = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x20 };
        public static byte[] gaa = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x21 };
        public static byte[] gab = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x0A };
        /// <summary>
        /// cN holds the same bytes as fzv. P tests fzv first and returns jS, and jS equals p (0),
        /// while r(0) returns cN. Both tables therefore stand for id 0.
        /// </summary>
        public static byte[] cN = new byte[] { 0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x03, 0x01, 0x07 };
        public static byte[] cu = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x22 };
        public static byte[] cc = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x23 };
        public static byte[] ck = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x04 };
        public static byte[] cw = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x05 };
        public static byte[] cJ = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x16 };
        public static byte[] cD = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x17 };
        public static byte[] cS = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x01 };
        public static byte[] cP = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x02 };
        public static byte[] cO = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x0F };
        public static byte[] ci = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x18 };
        public static byte[] ca = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x19 };
        public static byte[] cf = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x1A };
        public static byte[] cr = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x1B };
        public static byte[] cg = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x03 };
        public static byte[] cL = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x10 };
        public static byte[] cb = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x11 };
        public static byte[] cV = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x24 };
        public static byte[] cT = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x25 };
        public static byte[] cH = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x26 };
        public static byte[] cy = new byte[] { 0x2B, 0x81, 0x04, 0x00, 0x27 };
        public static byte[] cM = new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x23, 0x00 };
        public static byte[] cq = new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x23, 0x01 };
        public static byte[] cX = new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x23, 0x02 };
        public static byte[] ce = new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x23, 0x03 };
        public static byte[] cZ = new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x24, 0x00 };
        public static byte[] kN = new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x24, 0x01 };
        public static byte[] ku = new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x01 };
        public static byte[] kc = new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x02 };
        public static byte[] kk = new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x03 };
        public static byte[] kw = new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x04 };
        public static byte[] kJ = new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x05 };
        public static byte[] kD = new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x06 };
        public static byte[] kS = new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x07 };
        public static byte[] kP = new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x08 };
        public static byte[] kO = new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x09 };
        public static byte[] ki = new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0A };
        public static byte[] ka = new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0B };
        public static byte[] kf = new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0C };
        public static byte[] kr = new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0D };
        public static byte[] kg = new byte[] { 0x2B, 0x24, 0x03, 0x03, 0x02, 0x08, 0x01, 0x01, 0x0E };

        public static byte[] kL = new byte[]
            { 0x01, 0x03, 0x06, 0x01, 0x04, 0x01, 0x1E, 0x1D, 0x01, 0x05, 0x01 };
        /// <summary>
        /// r returns kV for Ft and kb for Fg. P tests kV and kb after every other table.
        /// </summary>
        public static byte[] kb = new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0xDA, 0x47, 0x0F, 0x02 };
        public static byte[] kV = new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0xDA, 0x47, 0x0F, 0x01 };
        public static byte[] kT = new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0xDA, 0x47, 0x0F, 0x03 };
        public static byte[] kH = new byte[] { 0x2B, 0x06, 0x01, 0x04, 0x01, 0xDA, 0x47, 0x0F, 0x04 };
        public static byte[] ky = new byte[] { 0x2B, 0x65, 0x64 };
        public static byte[] kM = new byte[] { 0x2B, 0x65, 0x65 };
        public static byte[] kq = new byte[] { 0x2B, 0x65, 0x6E };
        public static byte[] kX = new byte[] { 0x2B, 0x65, 0x6F };
        public static byte[] ke = new byte[] { 0x2B, 0x65, 0x70 };
        public static byte[] kZ = new byte[] { 0x2B, 0x65, 0x71 };
        public static byte[] wN = new byte[] { 0x2B, 0x65, 0x72 };
        public static byte[] wu = new byte[] { 0x2B, 0x65, 0x73 };

        /// <summary>
        /// For j domains this holds the field bytes that u stored. For fxa domains UpdatePolynomial
        /// overwrites it each time a term setter runs, so a value assigned directly is lost at the
        /// next setter call. w and r read its Length as the coordinate width when Md is j.
        /// </summary>
        public byte[] FieldPrime;
        /// <summary>
        /// Coefficient that r loads into the Rnv named a, widened by S to the field's word count,
        /// and passes to EZC.F or EZC.o together with CurveCoefficientB. T pads it to
        /// FieldPrime.Length.
        /// </summary>
        public byte[] c;
        public byte[] CurveCoefficientB;
        public byte[] BasePointX;
        public byte[] BasePointY;
        /// <summary>
        /// T assigns CurveOrder and CurveSeed without padding, so their length follows their own
        /// hex strings, not the field. L requires CurveOrder to be non-empty but does not check
        /// CurveSeed.
        /// </summary>
        public byte[] CurveOrder;
        public byte[] CurveSeed;
        /// <summary>
        /// Per-curve integer that T sets for every catalog entry (1, 2, 4 or 8 there). K copies it,
        /// and both constructors start it at 1.
        /// </summary>
        public int YZ;
        /// <summary>
        /// Name string. Only the eight-argument constructor sets it, from its last argument. K does
        /// not copy it, so a target keeps its own name.
        /// </summary>
        public string fxk;

        /// <summary>
        /// Together with curveInfo.y these four ints describe an fxa field. UpdatePolynomial passes
        /// them to EZC.L, and u refills them from EZC.i. For fxa domains fieldBits also sets the
        /// width in w and r: 113 bits gives (113 + 7) &gt;&gt; 3 = 15 bytes.
        /// </summary>
        int fieldBits;
        int term1;
        int term3;

        /// <summary>
        /// MF is the field id O records, and only after its switch succeeds. L requires it to lie
        /// between d and fxd, and w and r pass it to the EZC calls.
        /// </summary>
        public int MF;
        /// <summary>
        /// Md is the representation selector (j, fxa or the starting fwz). It decides whether term
        /// setters rebuild FieldPrime, how u() counts bits and how w and r size a coordinate.
        /// </summary>
        public int Md;
        /// <summary>
        /// curveInfo.D holds the curve id set by H (FA when unset), curveInfo.X holds the table r
        /// returned for that id, and curveInfo.y is the middle term beside term1 and term3 in every
        /// fxa rebuild.
        /// </summary>
        EEZ.L curveInfo;

        /// <summary>
        /// Starts an empty domain. All arrays are null, so L must not run before they are filled,
        /// because it reads their Length. Md and MF are fwz and the curve id is FA.
        /// </summary>
        public EZM ()
        {
            this.FieldPrime = null;
            this.c = null;
            this.CurveCoefficientB = null;
            this.BasePointX = null;
            this.BasePointY = null;
            this.CurveOrder = null;
            this.CurveSeed = null;
            this.YZ = 1;
            this.fxk = "";
            this.term3 = 0;
            // Assignment runs right to left, so term3's 0 is copied into curveInfo.y, term1 and
            // fieldBits. All four terms start at zero.
            this.fieldBits = this.term1 = this.curveInfo.y = this.term3;
            this.MF = EZM.fwz;
            this.Md = EZM.fwz;
            this.curveInfo.D = EZM.FA;
            this.curveInfo.X = null as byte [];
        }

        /// <summary>
        /// Builds a domain from raw parts, passing each array through TextByteUtil.J. u is not
        /// called, so fieldBits and the terms stay 0 whatever prime holds. Md stays fwz, so L
        /// rejects the result until g picks j or fxa.
        /// </summary>
        public EZM (byte[] prime, byte[] a, byte[] b, byte[] gx, byte[] gy,
            byte[] order, byte[] seed, string name)
        {
            this.FieldPrime = null;
            this.c = null;
            this.CurveCoefficientB = null;
            this.BasePointX = null;
            this.BasePointY = null;
            this.CurveOrder = null;
            this.CurveSeed = null;
            this.YZ = 1;
            this.fxk = "";
            this.term3 = 0;
            this.fieldBits = this.term1 = this.curveInfo.y = this.term3;
            this.MF = EZM.fwz;
            this.Md = EZM.fwz;
            this.curveInfo.D = EZM.FA;
            this.curveInfo.X = null as byte [];
            this.FieldPrime = TextByteUtil.J (prime);
            this.c = TextByteUtil.J (a);
            this.CurveCoefficientB = TextByteUtil.J (b);
            this.BasePointX = TextByteUtil.J (gx);
            this.BasePointY = TextByteUtil.J (gy);
            this.CurveOrder = TextByteUtil.J (order);
            this.CurveSeed = TextByteUtil.J (seed);
            this.fxk = name;
        }

        /// <summary>
        /// Writes this domain's state into target. Each array field is assigned from ndF.T only
        /// when the source is non-null, so a null field here leaves target's own array in place
        /// instead of clearing it.
        /// </summary>
        protected void K (EZM target)
        {
            if (this.FieldPrime != null)
                target.FieldPrime =
                    (byte[]) ndF.T<System.
                        Array> (this.FieldPrime, ';', '\u0344');

            if (this.c != null)
                target.c =
                    (byte[]) ndF.T<System.
                        Array> (this.c, 'Ͻ', 'χ');

            if (this.CurveCoefficientB != null)
                target.CurveCoefficientB =
                    (byte[]) ndF.T<System.
                        Array> (this.CurveCoefficientB, 'e', '_');

            if (this.BasePointX != null)
                target.BasePointX =
                    (byte[]) ndF.T<System.
                        Array> (this.BasePointX, 'ź', 'ŀ');

            if (this.BasePointY != null)
                target.BasePointY =
                    (byte[]) ndF.T<System.
                        Array> (this.BasePointY, '˩', '˓');

            if (this.CurveOrder != null)
                target.CurveOrder =
                    (byte[]) ndF.T<System.
                        Array> (this.CurveOrder, 'Ü', 'æ');

            if (this.CurveSeed != null)
                target.CurveSeed =
                    (byte[]) ndF.T<System.
                        Array> (this.CurveSeed, '\u034F', '͵');

            // The int settings are copied after the arrays and without calling any setter, so no
            // UpdatePolynomial runs and target's FieldPrime is the one taken above. fxk and
            // curveInfo.X are not assigned here.
            target.YZ = this.YZ;
            target.fieldBits = this.fieldBits;
            target.term1 = this.term1;
            target.curveInfo.y = this.curveInfo.y;
            target.term3 = this.term3;
            target.MF = this.MF;
            target.Md = this.Md;
            target.curveInfo.D = this.curveInfo.D;
        }

        /// <summary>
        /// Selects a catalog curve by id. curveInfo.D and curveInfo.X are written before T runs, so
        /// when T throws for an id it has no case for, they stay changed while the other fields
        /// keep their old values.
        /// </summary>
        public void H (int curve)
        {
            this.curveInfo.D = curve;
            // For an id with no case in r, such as FA or any unknown value, this stores null.
            this.curveInfo.X = r (curve);
            T (curve, this);
        }

        /// <summary>
        /// Returns the id last given to H, or FA if H was never called. K copies the id too.
        /// </summary>
        public int P ()
        {
            return this.curveInfo.D;
        }

        /// <summary>
        /// Sets the field from a field id. The prime ids give a byte field (Md = j) and the poly
        /// ids give a term field (Md = fxa). d leaves the field and Md alone, and any other id
        /// throws before MF or anything else is changed.
        /// </summary>
        public void O (int fieldId)
        {
            switch (fieldId) {
                case X:
                    // g runs before u in every case. For the poly ids this order is required: u
                    // reads Md to decide whether to derive fieldBits and the terms through EZC.i.
                    // For prime ids u only stores the bytes.
                    g (j);
                    u (D (prime192, false, 0));
                    break;
                case h:
                    g (j);
                    u (D (prime224, false, 0));
                    break;
                case v:
                    g (j);
                    u (D (prime256, false, 0));
                    break;
                case l:
                    g (j);
                    u (D (prime384, false, 0));
                    break;
                case t:
                    g (j);
                    u (D (prime521, false, 0));
                    break;
                case fxb:
                    g (fxa);
                    u (D (poly163, false, 0));
                    break;
                case n:
                    g (fxa);
                    u (D (poly233, false, 0));
                    break;
                case fxc:
                    g (fxa);
                    u (D (poly283, false, 0));
                    break;
                case Q:
                    g (fxa);
                    u (D (poly409, false, 0));
                    break;
                case fxd:
                    g (fxa);
                    u (D (poly571, false, 0));
                    break;
                // No field change here. T relies on this when it calls O(d) and then sets Md and
                // FieldPrime itself; MF still becomes d below.
                case d:
                    break;
                default:
                    throw new
                        System.Security.Cryptography.CryptographicException
                        ("Unknown curve");
            }

            // MF is reached only when the switch did not throw, so a rejected id leaves the
            // previous MF in place.
            this.MF = fieldId;
        }

        /// <summary>
        /// Only stores Md. Changing it does not rebuild or convert FieldPrime; a switch to fxa
        /// takes effect at the next J, a, i or D call.
        /// </summary>
        public void g (int value)
        {
            this.Md = value;
        }

        /// <summary>
        /// Unlike a, i and D, this has no negative check, so any value is stored. For fxa domains
        /// it rebuilds FieldPrime at once using the current three terms.
        /// </summary>
        public void J (int value)
        {
            this.fieldBits = value;
            if (this.Md == fxa)
                this.UpdatePolynomial ();
        }

        /// <summary>
        /// A negative value is dropped silently, and no rebuild happens. Zero is accepted, which T
        /// relies on when it passes 0.
        /// </summary>
        public void a (int value)
        {
            if (value < 0)
                return;
            this.term1 = value;

            if (this.Md == fxa)
                this.UpdatePolynomial ();
        }

        /// <summary>
        /// Same rule as a: a negative value is dropped and 0 is stored. The value goes into
        /// curveInfo.y, which serves as the second term.
        /// </summary>
        public void i (int value)
        {
            if (value < 0)
                return;
            this.curveInfo.y = value;
            if (this.Md == fxa)
                this.UpdatePolynomial ();
        }

        /// <summary>
        /// Shares its name with the static hex parser D(string, bool, int). Calls are told apart by
        /// their arguments, so target.D(0) in T reaches this setter, not the parser.
        /// </summary>
        public void D (int value)
        {
            if (value < 0)
                return;
            this.term3 = value;

            if (this.Md == fxa)
                this.UpdatePolynomial ();
        }

        /// <summary>
        /// Sets the field from bytes, passing them through TextByteUtil.J. The byte form is always
        /// stored, whatever Md holds; only fxa domains also get their four ints derived from it.
        /// </summary>
        public void u (byte[] prime)
        {
            this.FieldPrime = TextByteUtil.J (prime);
            // An empty field resets fieldBits and all three terms to 0 and returns before any EZC
            // call. T(FA) uses this through emptyBytes.
            if (this.FieldPrime.Length == 0) {
                this.fieldBits = this.term1 = this.curveInfo.y = this.term3 = 0;
                return;
            }
            if (this.Md == fxa) {
                Rnv polynomial = new Rnv ();
                Rnv.a (this.FieldPrime, polynomial);
                // EZC.i returns its results through one-element arrays. Each is seeded with the
                // current value and read back below, so whatever EZC.i leaves in element 0 becomes
                // the new field setting.
                int[] bitsOut =
                    new int[1] {
                        this.fieldBits
                    };
                int[] term1Out =
                    new int[1] {
                        this.term1
                    };
                int[] term2Out =
                    new int[1] {
                        this.curveInfo.y
                    };
                int[] term3Out =
                    new int[1] {
                        this.term3
                    };
                kwo170n.EZC.i (polynomial, bitsOut,
                    term1Out, term2Out, term3Out);
                // The results are written straight to the fields without calling J, a, i or D, so
                // FieldPrime is not rebuilt again here.
                this.fieldBits = bitsOut[0];
                this.term1 = term1Out[0];
                this.curveInfo.y = term2Out[0];
                this.term3 = term3Out[0];
            }
        }

        /// <summary>
        /// Returns the field size in bits. fxa domains report the stored fieldBits; other domains
        /// count the significant bits of FieldPrime with L. For example, {0x01, 0xFF} gives 9.
        /// </summary>
        public int u ()
        {
            if (this.Md == fxa)
                return this.fieldBits;
            return L (this.FieldPrime);
        }

        /// <summary>
        /// Checks that a domain is usable without checking any values against each other. The id
        /// must be within range, Md must be j or fxa, MF must be a field id O accepts, and six
        /// arrays must be non-empty. Each array is read for its Length, so they must all be
        /// non-null first.
        /// </summary>
        public bool L ()
        {
            // FA (80) itself passes, so a domain still carrying the no-curve id can be valid if
            // its arrays were filled another way.
            if (this.curveInfo.D < 0 || this.curveInfo.D > FA)
                return false;
            if (this.Md != j && this.Md != fxa)
                return false;

            // This relies on the field ids being consecutive from d (0x6100) to fxd (0x610a); a
            // new field id outside that range would fail here.
            if (this.MF < d || this.MF > fxd)
                return false;

            // CurveSeed is not required, which suits the catalog entries T leaves without a seed.
            if (this.c.Length == 0 || this.CurveCoefficientB.Length == 0 ||
                this.FieldPrime.Length == 0 ||
                this.CurveOrder.Length == 0 || this.BasePointX.Length == 0 ||
                this.BasePointY.Length == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Rebuilds FieldPrime from fieldBits and the three terms through EZC.L. It is called by
        /// each term setter when Md is fxa, so a run of setters rebuilds it once per call and only
        /// the last result is kept.
        /// </summary>
        void UpdatePolynomial ()
        {
            Rnv polynomial = new Rnv ();
            kwo170n.EZC.L (polynomial,
                this.fieldBits, this.term1, this.curveInfo.y, this.term3);
            // Rounds the value from Rnv.yk up to whole bytes before EZC.vv writes the bytes out.
            // For example, a result of 114 gives (114 + 7) / 8 = 15.
            int length = (Rnv.yk (polynomial) + 7) / 8;
            this.FieldPrime =
                kwo170n.EZC.vv (polynomial, length);
        }

        /// <summary>
        /// Maps an identifier table to a curve id. oid is tested against each static table with
        /// TextByteUtil.Bx in a fixed order, and the id paired with the first table that passes is
        /// returned. Order only matters where two tables hold the same bytes.
        /// </summary>
        public static int P (byte[] oid)
        {
            if (TextByteUtil.Bx (oid, EZM.fzg))
                return jh;
            if (TextByteUtil.Bx (oid, EZM.fzh))
                return jv;
            if (TextByteUtil.Bx (oid, EZM.fzi))
                return jl;
            if (TextByteUtil.Bx (oid, EZM.fzj))
                return jt;
            if (TextByteUtil.Bx (oid, EZM.fzk))
                return jg;
            if (TextByteUtil.Bx (oid, EZM.fzl))
                return jA;
            if (TextByteUtil.Bx (oid, EZM.fzm))
                return jn;
            if (TextByteUtil.Bx (oid, EZM.fzn))
                return jw;
            if (TextByteUtil.Bx (oid, EZM.fzo))
                return jQ;
            if (TextByteUtil.Bx (oid, EZM.q))
                return jb;
            if (TextByteUtil.Bx (oid, EZM.fzp))
                return jr;
            if (TextByteUtil.Bx (oid, EZM.fzq))
                return jI;
            if (TextByteUtil.Bx (oid, EZM.fzr))
                return jp;
            if (TextByteUtil.Bx (oid, EZM.uN))
                return jC;
            if (TextByteUtil.Bx (oid, EZM.fzs))
                return jZ;
            if (TextByteUtil.Bx (oid, EZM.uc))
                return ue;
            if (TextByteUtil.Bx (oid, EZM.uk))
                return uK;
            if (TextByteUtil.Bx (oid, EZM.fzt))
                return uj;
            if (TextByteUtil.Bx (oid, EZM.uJ))
                return uu;
            if (TextByteUtil.Bx (oid, EZM.uD))
                return uF;
            // fzu is tested before uq, which holds the same bytes. fzu returns jF, and jF equals
            // KM, so the id is 11 either way.
            if (TextByteUtil.Bx (oid, EZM.fzu))
                return jF;
            if (TextByteUtil.Bx (oid, EZM.uP))
                return jd;
            if (TextByteUtil.Bx (oid, EZM.uO))
                return jo;
            if (TextByteUtil.Bx (oid, EZM.ui))
                return jY;
            if (TextByteUtil.Bx (oid, EZM.ua))
                return jM;
            if (TextByteUtil.Bx (oid, EZM.uf))
                return jX;
            // fzv is tested before cN, which holds the same bytes. fzv returns jS, and jS equals
            // p, so the id is 0 either way.
            if (TextByteUtil.Bx (oid, EZM.fzv))
                return jS;
            if (TextByteUtil.Bx (oid, EZM.fzw))
                return Ke;
            if (TextByteUtil.Bx (oid, EZM.uL))
                return KK;
            if (TextByteUtil.Bx (oid, EZM.fzx))
                return Kj;
            if (TextByteUtil.Bx (oid, EZM.uV))
                return Ku;
            if (TextByteUtil.Bx (oid, EZM.uT))
                return KF;
            if (TextByteUtil.Bx (oid, EZM.uH))
                return Kd;
            if (TextByteUtil.Bx (oid, EZM.uy))
                return Ko;
            if (TextByteUtil.Bx (oid, EZM.uq))
                return KM;
            if (TextByteUtil.Bx (oid, EZM.fzy))
                return KY;
            if (TextByteUtil.Bx (oid, EZM.fzz))
                return KX;
            if (TextByteUtil.Bx (oid, EZM.gaa))
                return KS;
            if (TextByteUtil.Bx (oid, EZM.cN))
                return p;
            if (TextByteUtil.Bx (oid, EZM.gab))
                return Kh;
            if (TextByteUtil.Bx (oid, EZM.cu))
                return C;
            if (TextByteUtil.Bx (oid, EZM.cc))
                return Z;
            if (TextByteUtil.Bx (oid, EZM.ck))
                return Kv;
            if (TextByteUtil.Bx (oid, EZM.cw))
                return Kl;
            if (TextByteUtil.Bx (oid, EZM.cJ))
                return Kt;
            if (TextByteUtil.Bx (oid, EZM.cD))
                return Kg;
            if (TextByteUtil.Bx (oid, EZM.cS))
                return KA;
            if (TextByteUtil.Bx (oid, EZM.cP))
                return Kn;
            if (TextByteUtil.Bx (oid, EZM.cO))
                return Kw;
            if (TextByteUtil.Bx (oid, EZM.ci))
                return KQ;
            if (TextByteUtil.Bx (oid, EZM.ca))
                return Kb;
            if (TextByteUtil.Bx (oid, EZM.cf))
                return Kr;
            if (TextByteUtil.Bx (oid, EZM.cr))
                return KI;
            if (TextByteUtil.Bx (oid, EZM.cg))
                return Kp;
            if (TextByteUtil.Bx (oid, EZM.cL))
                return KC;
            if (TextByteUtil.Bx (oid, EZM.cb))
                return KZ;
            if (TextByteUtil.Bx (oid, EZM.cV))
                return je;
            if (TextByteUtil.Bx (oid, EZM.cT))
                return jK;
            if (TextByteUtil.Bx (oid, EZM.cH))
                return jj;
            if (TextByteUtil.Bx (oid, EZM.cy))
                return ju;
            if (TextByteUtil.Bx (oid, EZM.cM))
                return ub;
            if (TextByteUtil.Bx (oid, EZM.cq))
                return ur;
            if (TextByteUtil.Bx (oid, EZM.cX))
                return uI;
            if (TextByteUtil.Bx (oid, EZM.ce))
                return up;
            if (TextByteUtil.Bx (oid, EZM.cZ))
                return uC;
            if (TextByteUtil.Bx (oid, EZM.kN))
                return uZ;
            if (TextByteUtil.Bx (oid, EZM.ku))
                return Fe;
            if (TextByteUtil.Bx (oid, EZM.kc))
                return FK;
            if (TextByteUtil.Bx (oid, EZM.kk))
                return Fj;
            if (TextByteUtil.Bx (oid, EZM.kw))
                return Fu;
            if (TextByteUtil.Bx (oid, EZM.kJ))
                return FF;
            if (TextByteUtil.Bx (oid, EZM.kD))
                return Fd;
            if (TextByteUtil.Bx (oid, EZM.kS))
                return Fo;
            if (TextByteUtil.Bx (oid, EZM.kP))
                return FY;
            if (TextByteUtil.Bx (oid, EZM.kO))
                return FM;
            if (TextByteUtil.Bx (oid, EZM.ki))
                return FX;
            if (TextByteUtil.Bx (oid, EZM.ka))
                return FS;
            if (TextByteUtil.Bx (oid, EZM.kf))
                return Fh;
            if (TextByteUtil.Bx (oid, EZM.kr))
                return Fv;
            if (TextByteUtil.Bx (oid, EZM.kg))
                return Fl;
            if (TextByteUtil.Bx (oid, EZM.kV))
                return Ft;
            if (TextByteUtil.Bx (oid, EZM.kb))
                return Ft;
            // No table matched. Fn equals FA, so passing this result to H selects the no-curve
            // entry instead of throwing.
            return Fn;
        }

        /// <summary>
        /// Returns the static table for a curve id, the reverse of P. The array returned is the
        /// shared static one, not a copy. Ids that are not case labels get null, among them FA.
        /// </summary>
        public static byte[] r (int curve)
        {
            switch (curve) {
                case Ke:
                    return EZM.fzw;
                case KK:
                    return EZM.uL;
                case Kj:
                    return EZM.fzx;
                case Ku:
                    return EZM.uV;
                case KF:
                    return EZM.uT;
                case Kd:
                    return EZM.uH;
                case Ko:
                    return EZM.uy;
                case KY:
                    return EZM.fzy;
                // Also serves jF, which has the same value (11); the table returned is uq, not
                // fzu.
                case KM:
                    return EZM.uq;
                case KX:
                    return EZM.fzz;
                case KS:
                    return EZM.gaa;
                case Kh:
                    return EZM.gab;
                // Also serves jS, which has the same value (0); the table returned is cN, not fzv.
                case p:
                    return EZM.cN;
                case C:
                    return EZM.cu;
                case Z:
                    return EZM.cc;
                case Kv:
                    return EZM.ck;
                case Kl:
                    return EZM.cw;
                case Kt:
                    return EZM.cJ;
                case Kg:
                    return EZM.cD;
                case KA:
                    return EZM.cS;
                case Kn:
                    return EZM.cP;
                case Kw:
                    return EZM.cO;
                case KQ:
                    return EZM.ci;
                case Kb:
                    return EZM.ca;
                case Kr:
                    return EZM.cf;
                case KI:
                    return EZM.cr;
                case Kp:
                    return EZM.cg;
                case KC:
                    return EZM.cL;
                case KZ:
                    return EZM.cb;
                case je:
                    return EZM.cV;
                case jK:
                    return EZM.cT;
                case jj:
                    return EZM.cH;
                case ju:
                    return EZM.cy;
                case jd:
                    return EZM.uP;
                case jo:
                    return EZM.uO;
                case jY:
                    return EZM.ui;
                case jM:
                    return EZM.ua;
                case jX:
                    return EZM.uf;
                case jh:
                    return EZM.fzg;
                case jv:
                    return EZM.fzh;
                case jl:
                    return EZM.fzi;
                case jt:
                    return EZM.fzj;
                case jg:
                    return EZM.fzk;
                case jA:
                    return EZM.fzl;
                case jn:
                    return EZM.fzm;
                case jw:
                    return EZM.fzn;
                case jQ:
                    return EZM.fzo;
                case jb:
                    return EZM.q;
                case jr:
                    return EZM.fzp;
                case jI:
                    return EZM.fzq;
                case jp:
                    return EZM.fzr;
                case jC:
                    return EZM.uN;
                case jZ:
                    return EZM.fzs;
                case ue:
                    return EZM.uc;
                case uK:
                    return EZM.uk;
                case uj:
                    return EZM.fzt;
                case uu:
                    return EZM.uJ;
                case uF:
                    return EZM.uD;
                case ub:
                    return EZM.cM;
                case ur:
                    return EZM.cq;
                case uI:
                    return EZM.cX;
                case up:
                    return EZM.ce;
                case uC:
                    return EZM.cZ;
                case uZ:
                    return EZM.kN;
                case Fe:
                    return EZM.ku;
                case FK:
                    return EZM.kc;
                case Fj:
                    return EZM.kk;
                case Fu:
                    return EZM.kw;
                case FF:
                    return EZM.kJ;
                case Fd:
                    return EZM.kD;
                case Fo:
                    return EZM.kS;
                case FY:
                    return EZM.kP;
                case FM:
                    return EZM.kO;
                case FX:
                    return EZM.ki;
                case FS:
                    return EZM.ka;
                case Fh:
                    return EZM.kf;
                case Fv:
                    return EZM.kr;
                case Fl:
                    return EZM.kg;
                case Ft:
                    return EZM.kV;
                case Fg:
                    return EZM.kb;
                // Includes FA and every id above it, so H stores a null curveInfo.X for them.
                default:
                    return null;
            }
        }

        /// <summary>
        /// Encodes a point with a prefix byte. Each coordinate takes num bytes, from
        /// FieldPrime.Length for j domains or fieldBits rounded up to bytes otherwise. compress
        /// drops y and keeps one bit of it in the prefix; hybrid keeps y and the bit. hybrid has no
        /// effect unless compress is true.
        /// </summary>
        public static byte[] w (byte[] xCoord, byte[] yCoord, EZM domain, bool compress,
            bool hybrid)
        {
            if (compress && domain == null)
                throw new
                    System.Security.Cryptography.CryptographicException ("Invalid domain parameters");
            int num;

            // For fxa domains, 113 field bits give (113 + 7) >> 3 = 15 bytes. For j domains the
            // width is exactly FieldPrime.Length, including any leading zero bytes it carries.
            if (domain.Md == j)
                num = domain.FieldPrime.Length;
            else
                num = (domain.fieldBits + 7) >> 3;

            int length1 = xCoord.Length;
            int length2 = yCoord.Length;
            // Empty coordinates and coordinates wider than num are rejected. Shorter coordinates
            // are accepted and right-aligned below.
            if (length1 <= 0 || length2 <= 0 || length1 > num ||
                length2 > num)
                throw new
                    System.Security.Cryptography.CryptographicException ("Invalid point");
            int length3;

            // With num = 32, compressed output is 33 bytes. Uncompressed and hybrid output are
            // both 65 bytes.
            if (compress && !hybrid)
                length3 = 1 + num;
            else
                length3 = 1 + (num << 1);
            int num2 = 0;

            // For j domains the kept bit is the lowest bit of y's last byte; for example, a y
            // ending in 0x3B gives 1. fxa domains take the bit from EZC.HH with x, y, the field
            // and MF. Any other Md throws.
            if (compress)
                if (domain.Md == j)
                    num2 = (yCoord [yCoord.Length - 1] & 1);
                else if (domain.Md == fxa) {
                    Rnv xValue = new Rnv ();
                    Rnv yValue = new Rnv ();
                    Rnv polynomial = new Rnv ();
                    Rnv.a (xCoord, xValue);
                    Rnv.a (yCoord, yValue);
                    Rnv.a (domain.FieldPrime, polynomial);
                    num2 =
                        kwo170n.EZC.HH (xValue, yValue, polynomial,
                            domain.MF);
                } else
                    throw new
                        System.Security.Cryptography.
                        CryptographicException
                        ("Unsupported domain parameters");
            else
                num2 = 0;

            // Prefix values: uncompressed is 4, compressed is 2 plus the bit (2 or 3), and hybrid
            // is 6 plus the bit (6 or 7). r accepts exactly these values, plus 0.
            if (!compress)
                num2 = 4;
            else if (!hybrid)
                num2 += 2;
            else
                num2 += 6;
            byte[] array = new byte[length3];
            array[0] = (byte) num2;
            // New C# arrays start zeroed, so the bytes ahead of a short x are zero either way.
            for (int index = 1; index < num - length1; ++index)
                array[index] = 0;

            // The target offset 1 + num − length1 right-aligns x in the num bytes after the
            // prefix. With num = 32 and a 31-byte x, x starts at index 2 and index 1 stays zero.
            nFj.x<System.Array, System.Array> (xCoord, 0, array, 1 + num - length1,
                length1, 809, 889);
            // Only uncompressed and hybrid output carry y. It goes in the second num-byte slot,
            // which starts at index num + 1.
            if (!compress || hybrid) {
                for (int index = 1; index < num - length2; ++index)
                    array[num + index] = 0;

                // length3 − length2 right-aligns y at the end of the array. For example, 65 − 30 =
                // 35 leaves indexes 33 and 34 zero.
                nFj.x<System.Array, System.Array> (yCoord, 0, array,
                    length3 - length2, length2, 318, 366);
            }

            return array;
        }

        /// <summary>
        /// Splits an encoded point into x and y, each returned in element 0 of its output array, so
        /// both arrays need at least one slot. Length and prefix problems return false instead of
        /// throwing. The width rule is the same as in w.
        /// </summary>
        public static bool r (byte[] encoded, EZM domain, byte[][] xOut, byte[][] yOut)
        {
            int length = encoded.Length;
            int num;

            if (domain.Md == j)
                num = domain.FieldPrime.Length;
            else
                num = (domain.fieldBits + 7) >> 3;

            // An empty input is rejected before its first byte is read.
            if (length < 1)
                return false;
            int index = encoded [0];
            // A prefix of 0 succeeds whatever follows and returns the shared emptyBytes for both
            // coordinates. Writes into those outputs would affect every other user of that array.
            if (index == 0) {
                xOut [0] = EZM.emptyBytes;
                yOut [0] = EZM.emptyBytes;
                return true;
            }

            switch (index) {
                case 4:
                case 6:
                case 7:
                    // Uncompressed and hybrid forms are a prefix plus two equal halves, so an even
                    // length cannot split evenly.
                    if ((length & 1) != 1)
                        return false;
                    // Shift binds more loosely than subtraction, so this computes (length − 1) /
                    // 2. A 65-byte input with a 32-byte field gives 32 and passes.
                    int num2 = length - 1 >> 1;
                    if (num2 != num)
                        return false;
                    xOut [0] = new byte[num];
                    yOut [0] = new byte[num];
                    // x is read from bytes 1 to num and y from the num bytes after them. Prefixes
                    // 6 and 7 are split in the same way as 4.
                    nFj.x<System.Array, System.Array> (encoded, 1, xOut [0], 0, num, 96, 48);
                    nFj.x<System.Array, System.Array> (encoded, num + 1, yOut [0],
                        0, num, 255, 175);
                    return true;
                case 2:
                case 3:
                    // Compressed input carries only x. A 32-byte field therefore needs exactly 33
                    // bytes.
                    int num3 = length - 1;
                    if (num3 != num)
                        return false;
                    // S widens a, b and x to the word count of the field's Rnv, so all of them
                    // span the same number of words when handed to EZC.F.
                    if (domain.Md == j) {
                        Rnv prime = new Rnv ();
                        Rnv xValue = new Rnv ();
                        Rnv yValue = new Rnv ();
                        Rnv a = new Rnv ();
                        Rnv b = new Rnv ();
                        // The field itself is loaded with a null modulus, so it keeps the word
                        // count Rnv.T gives it; the other values are sized to that count.
                        S (domain.FieldPrime, null, ref prime);
                        S (domain.c, prime, ref a);
                        S (domain.CurveCoefficientB, prime, ref b);
                        byte[] array = new byte[num3];
                        nFj.x<System.Array, System.Array> (encoded, 1, array, 0, num, 172, 252);
                        S (array, prime, ref xValue);

                        // index − 2 turns prefix 2 or 3 into 0 or 1, the bit w put in the prefix.
                        if (kwo170n.EZC.F (index - 2, xValue, a, b, prime,
                                domain.MF, ref yValue)) {
                            // On success y comes back through EZC.vv at the full num width. x is
                            // taken from the stripped input bytes, not from the Rnv.
                            yOut [0] = kwo170n.EZC.vv (yValue, num);
                            xOut [0] = new byte[num];
                            nFj.x<System.Array, System.Array> (array, 0, xOut [0], 0,
                                num, 990, 910);
                            return true;
                        }

                        return false;
                    }

                    // Same steps as the j branch, but with the fxa field and EZC.o. It also takes
                    // MF and the 0-or-1 value derived from the prefix.
                    if (domain.Md == fxa) {
                        Rnv polynomial = new Rnv ();
                        Rnv xValue = new Rnv ();
                        Rnv yValue = new Rnv ();
                        Rnv a = new Rnv ();
                        Rnv b = new Rnv ();

                        S (domain.FieldPrime, null, ref polynomial);
                        S (domain.c, polynomial, ref a);
                        S (domain.CurveCoefficientB, polynomial, ref b);
                        byte[] array3 = new byte[num];
                        nFj.x<System.Array, System.Array> (encoded, 1, array3,
                            0, num, 455, 407);
                        S (array3, polynomial, ref xValue);

                        if (kwo170n.EZC.o (index - 2, xValue, a, b, polynomial,
                                domain.MF, ref yValue)) {
                            yOut [0] = kwo170n.EZC.vv (yValue, num);
                            xOut [0] = new byte[num];
                            System.Array.Copy (array3, 0,
                                xOut [0], 0, num);
                            return true;
                        }

                        return false;
                    }

                    // Compressed input for a domain whose Md is neither j nor fxa, such as fwz,
                    // cannot be handled and returns false.
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Loads data into result through Rnv.T. With a modulus, the digit words from result's
        /// current count up to modulus.N are zeroed and N is set to modulus.N, so both values span
        /// the same number of words. Zeroing is needed because only the words below the old N were
        /// written by Rnv.T.
        /// </summary>
        public static void S (byte[] data, Rnv modulus, ref Rnv result)
        {
            Rnv.T (data, 0, data.Length, result);
            if (modulus != null) {
                for (int index = result.N; index < modulus.N; ++index)
                    result.DigitWords [index] = 0u;

                result.N = modulus.N;
            }
        }

        /// <summary>
        /// Fills target with one catalog curve. Each case sets the field first and then assigns
        /// coefficients and the base point padded to FieldPrime.Length, so that padding always
        /// follows the field just set. Unknown ids throw before target is changed.
        /// </summary>
        public static void T (int curve, EZM target)
        {
            switch (curve) {
                // The no-curve entry: MF becomes d, Md goes back to fwz, and u with the empty
                // array zeroes fieldBits and the terms. Coefficients, point, order and seed keep
                // whatever target held.
                case FA:
                    target.O (d);
                    target.g (fwz);
                    target.u (emptyBytes);
                    break;
                // The usual byte-field order. O(d) only sets MF, g(j) makes u store the prime
                // without deriving terms, and u sets FieldPrime so the D calls below can pad to
                // its length.
                case Ke:
                    target.O (d);
                    target.g (j);
                    target.u (D (EZM.prime112, false, 0));
                    // Padding to FieldPrime.Length gives each coefficient and coordinate the same
                    // width w and r expect for this field, even when its hex string is shorter.
                    target.c = D (EZM.fxy, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.fxz, false, target.FieldPrime.Length);
                    // Length 0 means no padding, so the order keeps its own width and may be
                    // longer or shorter than the field.
                    target.CurveOrder = D (EZM.s, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.fya, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.fyb, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.z, false, 0);
                    break;
                case KK:
                    target.O (d);
                    target.g (j);
                    target.u (D (EZM.prime112, false, 0));
                    target.c = D (EZM.ft, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.ff, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.fP, false, 0);
                    target.YZ = 4;
                    target.BasePointX = D (EZM.fW, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.fD, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.fh, false, 0);
                    break;
                case Kj:
                    target.O (d);
                    target.g (j);
                    target.u (D (EZM.prime128, false, 0));
                    target.c = D (EZM.fV, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.fY, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.fo, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.fb, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.fE, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.fx, false, 0);
                    break;
                case Ku:
                    target.O (d);
                    target.g (j);
                    target.u (D (EZM.prime128, false, 0));
                    target.c = D (EZM.fr, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.fl, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.fa, false, 0);
                    target.YZ = 4;
                    target.BasePointX = D (EZM.fI, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.fj, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.fK, false, 0);
                    break;
                // This case assigns no CurveSeed, so target keeps whatever seed it had. L does not
                // require one. KY, KX, Kh, KA, Kr, Kp, KC, je, jj and every case from ub onward
                // behave the same way.
                case KF:
                    target.O (d);
                    target.g (j);
                    target.u (D (EZM.prime160k, false, 0));
                    target.c = D (EZM.fc, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.fu, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.fn, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.fs, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.fM, false, target.FieldPrime.Length);
                    break;
                case Kd:
                    target.O (d);
                    target.g (j);
                    target.u (D (EZM.prime160r1, false, 0));
                    target.c = D (EZM.fQ, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.fg, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.fz, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.Pt, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Pf, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.PP, false, 0);
                    break;
                case Ko:
                    target.O (d);
                    target.g (j);
                    target.u (D (EZM.prime160k, false, 0));
                    target.c = D (EZM.PW, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.PD, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.Ph, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.PV, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.PY, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.Po, false, 0);
                    break;
                case KY:
                    target.O (d);
                    target.g (j);
                    target.u (D (EZM.prime192k1, false, 0));
                    target.c = D (EZM.Pb, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.PE, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.Px, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.Pr, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Pl, false, target.FieldPrime.Length);
                    break;
                // O(X) sets Md to j and stores the field itself, so no separate g or u call is
                // needed here. The later cases for h, v, l and t use the same shortcut.
                case KM:
                    target.O (X);
                    target.c = D (EZM.Pa, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.PI, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.Pj, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.PK, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Pc, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.Pu, false, 0);
                    break;
                case KX:
                    target.O (d);
                    target.g (j);
                    target.u (D (EZM.prime224k1, false, 0));
                    target.c = D (EZM.Pn, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.Ps, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.PM, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.PQ, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Pg, false, target.FieldPrime.Length);
                    break;
                case KS:
                    target.O (h);
                    target.c = D (EZM.Pz, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.Wt, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.Wf, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.WP, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.WW, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.WD, false, 0);
                    break;
                case Kh:
                    target.O (d);
                    target.g (j);
                    target.u (D (EZM.prime256k1, false, 0));
                    target.c = D (EZM.Wh, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.WV, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.WY, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.Wo, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Wb, false, target.FieldPrime.Length);
                    break;
                case p:
                    target.O (v);
                    target.c = D (EZM.WE, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.Wx, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.Wr, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.Wl, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Wa, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.WI, false, 0);
                    break;
                case C:
                    target.O (l);
                    target.c = D (EZM.Wj, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.WK, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.Wc, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.Wu, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Wn, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.Ws, false, 0);
                    break;
                case Z:
                    target.O (t);
                    target.c = D (EZM.WM, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.WQ, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.Wg, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.Wz, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Dt, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.Df, false, 0);
                    break;
                // Term-field order. g(fxa) must come first so that each of J, a, i and D rebuilds
                // FieldPrime. O(d) then sets MF without touching the field. The first three
                // rebuilds use whatever term values target already had; only the rebuild after D
                // is kept.
                case Kv:
                    target.g (fxa);
                    target.O (d);
                    // Field described by 113 bits with middle term 9. i(0) and D(0) are still
                    // stored and trigger a rebuild, because 0 passes the negative check.
                    target.J (113);
                    target.a (9);
                    target.i (0);
                    target.D (0);
                    // Padding uses the FieldPrime.Length from the last rebuild, which is why these
                    // assignments come after all four setters.
                    target.c = D (EZM.DP, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.DW, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.DD, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.Dh, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.DV, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.DY, false, 0);
                    break;
                case Kl:
                    target.g (fxa);
                    target.O (d);
                    target.J (113);
                    target.a (9);
                    target.i (0);
                    target.D (0);
                    target.c = D (EZM.Do, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.Db, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.DE, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.Dx, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Dr, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.Dl, false, 0);
                    break;
                case Kt:
                    target.g (fxa);
                    target.O (d);
                    target.J (131);
                    target.a (2);
                    target.i (3);
                    target.D (8);
                    target.c = D (EZM.Da, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.DI, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.Dj, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.DK, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Dc, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.Du, false, 0);
                    break;
                case Kg:
                    target.g (fxa);
                    target.O (d);
                    target.J (131);
                    target.a (2);
                    target.i (3);
                    target.D (8);
                    target.c = D (EZM.Dn, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.Ds, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.DM, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.DQ, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Dg, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.Dz, false, 0);
                    break;
                // O(fxb) sets Md to fxa and loads the whole field through u, and EZC.i fills the
                // terms from it. No term setter is called here.
                case KA:
                    target.O (fxb);
                    target.c = D (EZM.ht, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.hf, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.hP, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.hW, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.hD, false, target.FieldPrime.Length);
                    break;
                case Kn:
                    target.O (fxb);
                    target.c = D (EZM.hh, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.hV, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.hY, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.ho, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.hb, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.hE, false, 0);
                    break;
                case Kw:
                    target.O (fxb);
                    target.c = D (EZM.hx, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.hr, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.hl, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.ha, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.hI, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.hj, false, 0);
                    break;
                case KQ:
                    target.g (fxa);
                    target.O (d);
                    target.J (193);
                    target.a (15);
                    target.i (0);
                    target.D (0);
                    target.c = D (EZM.hK, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.hc, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.hu, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.hn, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.hs, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.hM, false, 0);
                    break;
                case Kb:
                    target.g (fxa);
                    target.O (d);
                    target.J (193);
                    target.a (15);
                    target.i (0);
                    target.D (0);
                    target.c = D (EZM.hQ, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.hg, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.hz, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.Vt, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Vf, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.VP, false, 0);
                    break;
                case Kr:
                    target.O (n);
                    target.c = D (EZM.VW, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.VD, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.Vh, false, 0);
                    target.YZ = 4;
                    target.BasePointX = D (EZM.VV, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.VY, false, target.FieldPrime.Length);
                    break;
                case KI:
                    target.O (n);
                    target.c = D (EZM.Vo, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.Vb, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.VE, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.Vx, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Vr, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.Vl, false, 0);
                    break;
                case Kp:
                    target.g (fxa);
                    target.O (d);
                    target.J (239);
                    target.a (158);
                    target.i (0);
                    target.D (0);
                    target.c = D (EZM.Va, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.VI, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.Vj, false, 0);
                    target.YZ = 4;
                    target.BasePointX = D (EZM.VK, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Vc, false, target.FieldPrime.Length);
                    break;
                case KC:
                    target.O (fxc);
                    target.c = D (EZM.Vu, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.Vn, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.Vs, false, 0);
                    target.YZ = 4;
                    target.BasePointX = D (EZM.VM, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.VQ, false, target.FieldPrime.Length);
                    break;
                case KZ:
                    target.O (fxc);
                    target.c = D (EZM.Vg, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.Vz, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.fyc, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.Yf, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.YP, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.YW, false, 0);
                    break;
                case je:
                    target.O (Q);
                    target.c = D (EZM.YD, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.fyd, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.YV, false, 0);
                    target.YZ = 4;
                    target.BasePointX = D (EZM.fye, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.fyf, false, target.FieldPrime.Length);
                    break;
                case jK:
                    target.O (Q);
                    target.c = D (EZM.fyg, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.YE, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.Yx, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.fyh, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.fyi, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.Ya, false, 0);
                    break;
                case jj:
                    target.O (fxd);
                    target.c = D (EZM.fyj, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.fyk, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.fyl, false, 0);
                    target.YZ = 4;
                    target.BasePointX = D (EZM.Yc, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.fym, false, target.FieldPrime.Length);
                    break;
                case ju:
                    target.O (fxd);
                    target.c = D (EZM.fyn, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.Ys, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.fyo, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.fyp, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.fyq, false, target.FieldPrime.Length);
                    target.CurveSeed = D (EZM.Yz, false, 0);
                    break;
                // Here g(j) comes before O(d). The order does not matter, because O(d) touches
                // neither Md nor FieldPrime; u must still come after g.
                case ub:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.oP, false, 0));
                    target.c = D (EZM.fyr, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.of, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.oW, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.oD, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.fys, false, target.FieldPrime.Length);
                    break;
                case ur:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.fyu, false, 0));
                    target.c = D (EZM.oV, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.fyt, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.fyv, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.oE, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.ox, false, target.FieldPrime.Length);
                    break;
                case uI:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.oa, false, 0));
                    target.c = D (EZM.fyw, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.fyx, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.fyy, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.fyz, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.fza, false, target.FieldPrime.Length);
                    break;
                case up:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.fzc, false, 0));
                    target.c = D (EZM.oc, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.fzb, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.os, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.fzd, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.fze, false, target.FieldPrime.Length);
                    break;
                case uC:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.bt, false, 0));
                    target.c = D (EZM.fzf, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.oz, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.bf, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.bP, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.bW, false, target.FieldPrime.Length);
                    break;
                case uZ:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.bV, false, 0));
                    target.c = D (EZM.bD, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.bh, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.bY, false, 0);
                    target.YZ = 2;
                    target.BasePointX = D (EZM.bo, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.bb, false, target.FieldPrime.Length);
                    break;
                case Fe:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.br, false, 0));
                    target.c = D (EZM.bE, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.bx, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.bl, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.ba, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.bI, false, target.FieldPrime.Length);
                    break;
                case FK:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.bc, false, 0));
                    target.c = D (EZM.bj, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.bK, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.bu, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.bn, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.bs, false, target.FieldPrime.Length);
                    break;
                case Fj:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.bg, false, 0));
                    target.c = D (EZM.bM, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.bQ, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.bz, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.Et, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Ef, false, target.FieldPrime.Length);
                    break;
                case Fu:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.ED, false, 0));
                    target.c = D (EZM.EP, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.EW, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.Eh, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.EV, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.EY, false, target.FieldPrime.Length);
                    break;
                case FF:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.EE, false, 0));
                    target.c = D (EZM.Eo, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.Eb, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.Ex, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.Er, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.El, false, target.FieldPrime.Length);
                    break;
                case Fd:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.Ej, false, 0));
                    target.c = D (EZM.Ea, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.EI, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.EK, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.Ec, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Eu, false, target.FieldPrime.Length);
                    break;
                case Fo:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.EM, false, 0));
                    target.c = D (EZM.En, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.Es, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.EQ, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.Eg, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.Ez, false, target.FieldPrime.Length);
                    break;
                case FY:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.xP, false, 0));
                    target.c = D (EZM.xt, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.xf, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.xW, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.xD, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.xh, false, target.FieldPrime.Length);
                    break;
                case FM:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.xo, false, 0));
                    target.c = D (EZM.xV, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.xY, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.xb, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.xE, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.xx, false, target.FieldPrime.Length);
                    break;
                case FX:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.xa, false, 0));
                    target.c = D (EZM.xr, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.xl, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.xI, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.xj, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.xK, false, target.FieldPrime.Length);
                    break;
                case FS:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.xn, false, 0));
                    target.c = D (EZM.xc, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.xu, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.xs, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.xM, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.xQ, false, target.FieldPrime.Length);
                    break;
                case Fh:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.rt, false, 0));
                    target.c = D (EZM.xg, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.xz, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.rf, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.rP, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.rW, false, target.FieldPrime.Length);
                    break;
                case Fv:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.rV, false, 0));
                    target.c = D (EZM.rD, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.rh, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.rY, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.ro, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.rb, false, target.FieldPrime.Length);
                    break;
                case Fl:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.rr, false, 0));
                    target.c = D (EZM.rE, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.rx, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.rl, false, 0);
                    target.YZ = 1;
                    target.BasePointX = D (EZM.ra, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.rI, false, target.FieldPrime.Length);
                    break;
                case Ft:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.rc, false, 0));
                    target.c = D (EZM.rj, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.rK, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.ru, false, 0);
                    // YZ is 8 only for this entry; every other case uses 1, 2 or 4.
                    target.YZ = 8;
                    target.BasePointX = D (EZM.rn, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.rs, false, target.FieldPrime.Length);
                    break;
                case Fg:
                    target.g (j);
                    target.O (d);
                    target.u (D (EZM.rg, false, 0));
                    target.c = D (EZM.rM, false, target.FieldPrime.Length);
                    target.CurveCoefficientB = D (EZM.rQ, false, target.FieldPrime.Length);
                    target.CurveOrder = D (EZM.rz, false, 0);
                    target.YZ = 4;
                    target.BasePointX = D (EZM.lt, false, target.FieldPrime.Length);
                    target.BasePointY = D (EZM.lf, false, target.FieldPrime.Length);
                    break;
                // The throw happens before any assignment, so target is unchanged. H, though, has
                // already recorded the id.
                default:
                    throw new
                        System.Security.Cryptography.
                        CryptographicException
                        ("Unknown curve");
            }
        }

        /// <summary>
        /// Turns a hex string into bytes and left-pads with zeros to length when that is larger.
        /// option is not read. Each output byte is TextByteUtil.Hs applied to the two-character
        /// piece Rpj.t takes at an even position.
        /// </summary>
        public static byte[] D (string hex, bool option, int length)
        {
            // When the count aR.h reports for hex is odd, ConcatProxy.K is given '0' and hex. The
            // result replaces hex, so the walk in steps of two below ends on a full pair.
            if ((aR.h<string> (hex, 'ɚ', 'ȿ') & 1) != 0)
                hex = ConcatProxy.K<object, object> ('0', hex, 'Ⱥ', 'Ʌ');
            int index1 = 0;
            int num1 = aR.h<string> (hex, 'ñ', '\u0094') >> 1;
            byte[] array;

            // Extra zeros go in front. With num1 = 2 and length = 4, indexes 0 and 1 are zeroed
            // and index1 ends at 2, where the first parsed byte is written. When length ≤ num1,
            // the array is num1 bytes and writing starts at 0.
            if (length > num1) {
                array = new byte[length];
                for (index1 = 0; index1 < length - num1; ++index1)
                    array [index1] = 0;
            } else
                array = new byte[num1];

            // index1 carries over from the padding loop, so parsed bytes fill the array from the
            // first non-padding slot onward.
            for (int index2 = 0; index2 < hex.Length; index2 += 2)
                array [index1++] =
                    (byte) TextByteUtil.Hs (Rpj.t<string> (hex, index2, 2, 892, 'ͤ'));

            return array;
        }

        /// <summary>
        /// Counts significant bits. Leading zero bytes are skipped, each byte after the first
        /// nonzero one adds 8, and that first byte adds its own bit length. Null or empty input
        /// gives 0.
        /// </summary>
        public static int L (byte[] data)
        {
            if (data == null || data.Length == 0)
                return 0;
            int length = data.Length;
            int index = 0;
            // The scan stops at the last byte even if it is zero. An all-zero array therefore ends
            // with num1 = 0 and a count of 0.
            for (;
                index < length - 1 && (data [index] == 0);
                ++index) {
            }

            int num1 = data [index] & 255;
            // Shift binds more loosely than subtraction, so this is (length − index − 1) × 8. For
            // {0x00, 0x05}, index is 1, so it gives 0, and the loop below adds the three bits of
            // 5, returning 3.
            int num2 = length - index - 1 << 3;
            // Each halving of the top byte adds one bit. 0x80 needs eight passes and 0x01 needs
            // one.
            while (num1 > 0) {
                ++num2;
                num1 = num1 >> 1;
            }

            return num2;
        }
    }
}
