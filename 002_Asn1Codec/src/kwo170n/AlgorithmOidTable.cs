/*
 * Holds object identifier strings for hash, signature, encryption, CMS content types, PKCS#9 and
 * PKCS#12 attributes, X.500 attribute types and X.509 extensions, plus four RSA scheme names, and
 * converts between some of them. T and N translate between hash OIDs and lowercase hash names in
 * both directions and throw CodedException for anything else. H and B pick an RSA encryption or
 * signature scheme name from an OID and fall back to the PKCS#1 v1.5 scheme. O gives the key
 * length in bits for a set of symmetric cipher OIDs, or -1 when the OID is not one of them.
 */
using System.Security.Cryptography;

namespace kwo170n
{
    internal sealed class AlgorithmOidTable
    {
        /// <summary>
        /// The 1.2.840.10040.4 arc holds the DSA identifiers.
        /// </summary>
        public const string x = "1.2.840.10040.4.1";

        public const string y = "1.2.840.10040.4.3";

        /// <summary>
        /// The 1.2.840.113549.1.1 arc holds the PKCS#1 RSA identifiers; q is RSASSA-PSS and o is
        /// RSAES-OAEP, which H, B and AlgorithmIdentifierElement compare against.
        /// </summary>
        public const string k = "1.2.840.113549.1.1.1";

        public const string F = "1.2.840.113549.1.1.2";

        public const string s = "1.2.840.113549.1.1.4";

        public const string P = "1.2.840.113549.1.1.5";

        public const string n = "1.2.840.113549.1.1.8";

        public const string U = "1.2.840.113549.1.1.9";

        public const string q = "1.2.840.113549.1.1.10";

        public const string t = "1.2.840.113549.1.1.11";

        public const string W = "1.2.840.113549.1.1.12";

        public const string a = "1.2.840.113549.1.1.13";

        public const string j = "1.2.840.113549.1.1.14";

        public const string o = "1.2.840.113549.1.1.7";

        /// <summary>
        /// The 1.2.840.10045 arc holds the ANSI X9.62 elliptic curve identifiers: the EC public key
        /// type, then ECDSA signature identifiers.
        /// </summary>
        public const string R = "1.2.840.10045.2.1";

        public const string L = "1.2.840.10045.4.1";

        public const string I = "1.2.840.10045.4.3.1";

        public const string G = "1.2.840.10045.4.3.2";

        public const string h = "1.2.840.10045.4.3.3";

        public const string C = "1.2.840.10045.4.3.4";

        /// <summary>
        /// The 1.2.840.113549.1.7 arc holds the PKCS#7 content types.
        /// </summary>
        public const string d = "1.2.840.113549.1.7.1";

        public const string e = "1.2.840.113549.1.7.3";

        public const string V = "1.2.840.113549.1.7.2";

        public const string m = "1.2.840.113549.1.7.6";

        /// <summary>
        /// The 1.2.840.113549.1.9 arc holds PKCS#9 attribute identifiers.
        /// </summary>
        public const string igx = "1.2.840.113549.1.9.2";

        public const string z = "1.2.840.113549.1.9.3";

        public const string yx = "1.2.840.113549.1.9.4";

        public const string yy = "1.2.840.113549.1.9.5";

        public const string yk = "1.2.840.113549.1.9.8";

        public const string yF = "1.2.840.113549.1.9.15";

        public const string ys = "1.2.840.113549.1.9.16.1.9";

        public const string yP = "1.2.840.113549.1.9.16.3.8";

        public const string yn = "1.2.840.113549.1.9.20";

        public const string yU = "1.2.840.113549.1.9.21";

        public const string yq = "1.2.840.113549.1.9.22.1";

        /// <summary>
        /// The 1.2.840.113549.1.12 arc holds PKCS#12 identifiers.
        /// </summary>
        public const string yt = "1.2.840.113549.1.12.1.1";

        public const string yW = "1.2.840.113549.1.12.1.2";

        public const string ya = "1.2.840.113549.1.12.1.3";

        public const string yj = "1.2.840.113549.1.12.1.4";

        public const string yo = "1.2.840.113549.1.12.1.5";

        public const string yR = "1.2.840.113549.1.12.1.6";

        public const string yL = "1.2.840.113549.1.12.10.1.1";

        public const string yI = "1.2.840.113549.1.12.10.1.2";

        public const string yG = "1.2.840.113549.1.12.10.1.3";

        public const string yh = "1.2.840.113549.2.5";

        public const string yC = "1.2.840.113549.3.2";

        public const string yd = "1.2.840.113549.3.4";

        public const string ye = "1.2.840.113549.3.7";

        public const string yV = "1.3.6.1.4.1.311.17.1";

        public const string ym = "1.3.6.1.4.1.311.20.2.3";

        public const string yB = "1.3.6.1.4.1.311.25.1";

        public const string yz = "1.3.14.3.2.7";

        public const string kx = "1.3.14.3.2.26";

        public const string ky = "1.3.14.3.2.29";

        /// <summary>
        /// The 2.16.840.1.101.3.4.2 arc holds the SHA-2 hash identifiers that T and N map.
        /// </summary>
        public const string kk = "2.16.840.1.101.3.4.2.1";

        public const string kF = "2.16.840.1.101.3.4.2.2";

        public const string ks = "2.16.840.1.101.3.4.2.3";

        public const string kP = "2.16.840.1.101.3.4.2.4";

        /// <summary>
        /// This value is the AES arc itself, not one algorithm; the constants after it are specific
        /// AES-CBC modes.
        /// </summary>
        public const string kn = "2.16.840.1.101.3.4.1";

        public const string kU = "2.16.840.1.101.3.4.1.2";

        public const string kq = "2.16.840.1.101.3.4.1.22";

        public const string kt = "2.16.840.1.101.3.4.1.42";

        /// <summary>
        /// The 2.5.4 arc holds X.500 attribute types used in distinguished names.
        /// </summary>
        public const string kW = "2.5.4.3";

        public const string ka = "2.5.4.4";

        public const string kj = "2.5.4.5";

        public const string ko = "2.5.4.6";

        public const string kR = "2.5.4.7";

        public const string kL = "2.5.4.8";

        public const string kI = "2.5.4.9";

        public const string kG = "2.5.4.10";

        public const string kh = "2.5.4.11";

        public const string kC = "2.5.4.12";

        public const string kd = "2.5.4.17";

        public const string ke = "2.5.4.42";

        public const string kV = "2.5.4.43";

        public const string km = "0.9.2342.19200300.100.1.1";

        public const string kB = "0.9.2342.19200300.100.1.3";

        public const string kz = "1.2.840.113549.1.9.1";

        public const string Fx = "0.9.2342.19200300.100.1.2.25";

        /// <summary>
        /// The 2.5.29 arc holds X.509 certificate extension identifiers.
        /// </summary>
        public const string Fy = "2.5.29.14";

        public const string Fk = "2.5.29.15";

        public const string FF = "2.5.29.17";

        public const string Fs = "2.5.29.19";

        public const string FP = "2.5.29.35";

        public const string Fn = "2.5.29.37";

        public const string FU = "1.2.840.113549.1.9.14";

        /// <summary>
        /// The last four constants are scheme names rather than OIDs; H and B return them.
        /// </summary>
        public const string Fq = "RSAES-OAEP";

        public const string Ft = "RSAES-PKCS1-v1_5";

        public const string FW = "RSASSA-PSS";

        public const string Fa = "RSASSA-PKCS1-v1_5";
        //
        public static string T(string b)
        {
            // Only an exact string match counts, so T("2.16.840.1.101.3.4.2.1") returns "sha256",
            // while any other string, null included, throws.
            if (b == yh)
            {
                return "md5";
            }
            else
            if (b == kx)
            {
                return "sha1";
            }
            else
            if (b == kk)
            {
                return "sha256";
            }
            else
            if (b == kF)
            {
                return "sha384";
            }
            else
            if (b == ks)
            {
                return "sha512";
            }
            else
            if (b == kP)
            {
                return "sha224";
            }
            else
            {
                throw new CodedException("Unknown hash oid:" + b);
            }

        }
        //
        public static string N(string b)
        {
            // The names are matched case-sensitively, so "sha256" maps back to
            // 2.16.840.1.101.3.4.2.1 but "SHA256" throws.
            if (b == "md5")
            {
                return yh;
            }
            else
            if (b == "sha1")
            {
                return kx;
            }
            else
            if (b == "sha256")
            {
                return kk;
            }
            else
            if (b == "sha384")
            {
                return kF;
            }
            else
            if (b == "sha512")
            {
                return ks;
            }
            else
            if (b == "sha224")
            {
                return kP;
            }
            else
            {
                throw new CodedException("Unknown hash oid:" + b);
            }
        }
        //
        public static string H(string b)
        {
            // Any value other than the OAEP OID, including null or the plain RSA encryption OID k,
            // yields RSAES-PKCS1-v1_5.
            if (b == o)
            {
                return Fq;
            }
            else
            {
                return Ft;
            }
        }
        //
        public static string B(string b)
        {
            // Only the PSS OID yields RSASSA-PSS; every other value, such as the SHA-256 with RSA
            // OID t, yields RSASSA-PKCS1-v1_5.
            if (b == q)
            {   
                return FW;
            }
            else
            {  
                return Fa;
            }
        }
        //
        public static int O(string b)
        {
            // Lengths are in bits and count the DES parity bits, so triple DES reports 192 and
            // single DES 64. For example, O(kq) gives 192, while an unknown OID gives -1, which
            // callers must check for.
            if (b == yC)
            {   // cms-Rc2Cbc-128.
                return 128;
            }
            else
            if (b == ye)
            {   // des-ede3-cbc-192
                return 192;
            }
            else
            if (b == yz)
            {   // des-CBC-64
                return 64;
            }
            else
            if (b == yd)
            {   // rc4-128
                return 128;
            }
            else
            if (b == kU)
            {   // aes-128-cbc
                return 128;
            }
            else
            if (b == kq)
            {   // aes-192-cbc
                return 192;
            }
            else
            if (b == kt)
            {   // aes-256-cbc
                return 256;
            }
            else
            {
                return -1;
            }
        }
    }
}
