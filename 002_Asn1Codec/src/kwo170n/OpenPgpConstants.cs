/*
 * Collects fixed numeric codes, strings and small lookup tables shared across the namespace; the
 * class keeps no instance state. Several byte groups are followed by a constant equal to the
 * group's size. The four static arrays supply the default byte lists that FRj writes and reads.
 */
using System;
using kwo170n;
using System.Security.Principal;
using System.Security;
using System.Windows.Forms;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.Web.Hosting;

namespace kwo170n
{
    internal sealed class OpenPgpConstants
    {
        #region Constants

        /// <summary>
        /// Forty-two consecutive codes, from 100 (i) to 141 (pe), each one apart.
        /// </summary>
        public const Int32 i = 100;

        public const Int32 p = 101;

        public const Int32 Q = 102;

        public const Int32 u = 103;

        public const Int32 t = 104;

        public const Int32 F = 105;

        public const Int32 L = 106;

        public const Int32 y = 107;

        public const Int32 W = 108;

        public const Int32 N = 109;

        public const Int32 M = 110;

        public const Int32 B = 111;

        public const Int32 x = 112;

        public const Int32 J = 113;

        public const Int32 K = 114;

        public const Int32 e = 115;

        public const Int32 a = 116;

        public const Int32 c = 117;

        public const Int32 o = 118;

        public const Int32 H = 119;

        public const Int32 V = 120;

        public const Int32 G = 121;

        public const Int32 S = 122;

        public const Int32 d = 123;

        public const Int32 r = 124;

        public const Int32 z = 125;

        public const Int32 pi = 126;

        public const Int32 pp = 127;

        public const Int32 pQ = 128;

        public const Int32 pu = 129;

        public const Int32 pt = 130;

        public const Int32 pF = 131;

        public const Int32 pL = 132;

        public const Int32 py = 133;

        public const Int32 pW = 134;

        public const Int32 pN = 135;

        public const Int32 pM = 136;

        public const Int32 pB = 137;

        public const Int32 px = 138;

        public const Int32 pJ = 139;

        public const Int32 pK = 140;

        public const Int32 pe = 141;

        public const string T = "IPWorks! OpenPGP 2016";

        public const Int32 pa = 0;

        /// <summary>
        /// A .NET custom date format: two-digit day, abbreviated month name, four-digit year, then
        /// 24-hour time with seconds. Month names follow the formatting culture.
        /// </summary>
        public const string jbo = "dd-MMM-yyyy HH:mm:ss";

        public const string jbp = "*";

        /// <summary>
        /// Bare file names with no directory part.
        /// </summary>
        public const string jbq = "pubring.gpg";

        public const string jbr = "secring.gpg";

        /// <summary>
        /// Codes 0 through 14, then 17 through 20; 15 and 16 are not defined in this run.
        /// </summary>
        public const Int32 pc = 0;

        public const Int32 po = 1;

        public const Int32 pH = 2;

        public const Int32 pV = 3;

        public const Int32 pG = 4;

        public const Int32 pS = 5;

        public const Int32 pd = 6;

        public const Int32 pr = 7;

        public const Int32 pz = 8;

        public const Int32 Qi = 9;

        public const Int32 Qp = 10;

        public const Int32 QQ = 11;

        public const Int32 Qu = 12;

        public const Int32 Qt = 13;

        public const Int32 QF = 14;

        public const Int32 QL = 17;

        public const Int32 Qy = 18;

        public const Int32 QW = 19;

        public const Int32 QN = 20;

        public const Int32 QM = 0;

        public const Int32 QB = 2;

        public const Int32 Qx = 3;

        public const Int32 QJ = 4;

        public const Int32 QK = 5;

        public const Int32 Qe = 6;

        public const Int32 Qa = 7;

        public const Int32 Qc = 9;

        public const Int32 Qo = 10;

        public const Int32 QH = 11;

        public const Int32 QV = 12;

        public const Int32 QG = 16;

        public const Int32 QS = 20;

        public const Int32 Qd = 21;

        public const Int32 Qr = 22;

        public const Int32 Qz = 23;

        public const Int32 ui = 24;

        public const Int32 up = 25;

        public const Int32 uQ = 26;

        public const Int32 uu = 27;

        public const Int32 ut = 28;

        public const Int32 uF = 29;

        public const Int32 uL = 30;

        public const Int32 uy = 31;

        public const Int32 uW = 32;

        /// <summary>
        /// This run includes 32 and 40, the same values that FRa.g and FRw.g compare against L() as
        /// literals.
        /// </summary>
        public const Int32 uN = 0;

        public const Int32 uM = 1;

        public const Int32 uB = 2;

        public const Int32 ux = 16;

        public const Int32 uJ = 17;

        public const Int32 uK = 18;

        public const Int32 ue = 19;

        public const Int32 ua = 24;

        public const Int32 uc = 25;

        public const Int32 uo = 31;

        public const Int32 uH = 32;

        public const Int32 uV = 40;

        public const Int32 uG = 48;

        public const Int32 uS = 64;

        public const Int32 ud = 80;

        /// <summary>
        /// Seven byte codes (1, 2, 3, 8, 9, 10 and 11), the same set as HashAlgorithmIds in a
        /// different order. ur equals that count.
        /// </summary>
        public const Byte h = 0x01;

        public const Byte O = 0x02;

        public const Byte jbs = 0x03;

        public const Byte U = 0x08;

        public const Byte C = 0x09;

        public const Byte jbt = 0x0a;

        public const Byte jbu = 0x0b;

        public const Int32 ur = 7;

        /// <summary>
        /// Six byte codes ending in 0xff. uz, which follows them, equals 3, the length of jck.
        /// </summary>
        public const Byte j = 0x01;

        public const Byte jbv = 0x02;

        public const Byte jbw = 0x03;

        public const Byte P = 0x10;

        public const Byte jbx = 0x11;

        public const Byte I = 0xff;

        public const Int32 uz = 3;

        /// <summary>
        /// Nine byte codes: 0 through 4 and 7 through 10. The eight non-zero ones are exactly the
        /// entries of k, whose length ti equals.
        /// </summary>
        public const Byte jby = 0x00;

        public const Byte jbz = 0x01;

        public const Byte jca = 0x02;

        public const Byte jcb = 0x03;

        public const Byte jcc = 0x04;

        public const Byte jcd = 0x07;

        public const Byte jce = 0x08;

        public const Byte E = 0x09;

        public const Byte n = 0x0a;

        public const Int32 ti = 8;

        /// <summary>
        /// Four codes, 0 to 3, the same set as CompressionAlgorithmIds; tp equals their count.
        /// </summary>
        public const Byte jcf = 0x00;

        public const Byte jcg = 0x01;

        public const Byte jch = 0x02;

        public const Byte jci = 0x03;

        public const Int32 tp = 4;

        /// <summary>
        /// Single-bit values from 1 to 128, with 64 absent, plus tL = 12 = tt | tF. These can be
        /// combined with bitwise OR and tested with AND.
        /// </summary>
        public const Int32 tQ = 1;

        public const Int32 tu = 2;

        public const Int32 tt = 4;

        public const Int32 tF = 8;

        public const Int32 tL = 12;

        public const Int32 ty = 16;

        public const Int32 tW = 32;

        public const Int32 tN = 128;

        public const Int32 tM = 98;

        public const Int32 tB = 116;

        public const Int32 tx = 117;

        public const Int32 tJ = 108;

        public const Int32 tK = 4;

        public const Int32 te = 8;

        public const Int32 ta = 20;

        /// <summary>
        /// tc and tV equal 131072, the buffer size FRp uses as a literal. to is 12 times that,
        /// 1572864.
        /// </summary>
        public const Int32 tc = 131072;

        public const Int32 to = 1572864;

        public const Int32 tH = 17;

        public const Int32 tV = 131072;

        /// <summary>
        /// Several small enumerations start at 0 and count up by one: tG..tz, Fp..FQ, Fu..FL,
        /// Fy..FM, Fx..Fe and Fa..Fo.
        /// </summary>
        public const Int32 tG = 0;

        public const Int32 tS = 1;

        public const Int32 td = 2;

        public const Int32 tr = 3;

        public const Int32 tz = 4;

        public const Int32 Fi = 11994318;

        public const Int32 Fp = 0;

        public const Int32 FQ = 1;

        public const Int32 Fu = 0;

        public const Int32 Ft = 1;

        public const Int32 FF = 2;

        public const Int32 FL = 3;

        public const Int32 Fy = 0;

        public const Int32 FW = 1;

        public const Int32 FN = 2;

        public const Int32 FM = 3;

        public const Int32 FB = 32;

        public const Int32 Fx = 0;

        public const Int32 FJ = 1;

        public const Int32 FK = 2;

        public const Int32 Fe = 3;

        public const Int32 Fa = 0;

        public const Int32 Fc = 1;

        public const Int32 Fo = 2;

        #endregion


        /// <summary>
        /// Instances carry no data, since every member is a constant or a static.
        /// </summary>
        public OpenPgpConstants() {}


        # region Static fields

        /// <summary>
        /// Array lengths here are relied on: FRj.L writes all 7 entries when FFn.Q reports true for
        /// its primary, and FRj.K takes entry 0 (value 2). These are public static fields, so an
        /// element write is seen by every reader.
        /// </summary>
        public static byte[] HashAlgorithmIds = new byte[] { 2, 8, 9, 10, 11, 1, 3 };

        /// <summary>
        /// Three entries, matching uz.
        /// </summary>
        public static byte[] jck = new byte[] { 1, 16, 17 };

        /// <summary>
        /// FRj.u writes all 8 entries when FFn.Q reports true for its primary.
        /// </summary>
        public static byte[] k = new byte[] { 3, 2, 9, 8, 7, 4, 10, 1 };

        /// <summary>
        /// FRj.i writes all 4 entries in the same case.
        /// </summary>
        public static byte[] CompressionAlgorithmIds = new byte[] { 1, 2, 3, 0 };

        #endregion
    }
}
