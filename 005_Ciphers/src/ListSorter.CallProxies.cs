using System;

namespace Ciphers
{
    internal sealed partial class ListSorter
    {
        /// <summary>
        /// Reads one certificate field from handle b. The field is chosen by a selector built from
        /// g, e and a pass counter. Returns null when no field was read or the result is not a
        /// string.
        /// </summary>
        internal static string ReadCertificateField(IntPtr b, char e, int g)
        {
            char[] o = ExpandedKeyCipher.Chars, p = XmlInputHandler.Chars, q = FeedWriter.Chars;
            byte[] r = FeedInflater.Bytes, s = HeapRef.Bytes;
            char[] t = MelmeTro.MIRORELDataItem.Delimiters, u = CharLookup.Chars;
            IComparable<string> k = null;
            int m = 2, i = 0;
            for (; ; ) switch (m)
            {
                case 1: case 10: k = null; m = 7; break;
                // Subtraction binds tighter than XOR, so this is ((g ^ e) - '+') ^ i. A selector
                // of 1 reads the signature algorithm.
                case 2: switch ((g ^ e) - '+' ^ i)
                    {
                        case 0: m = p[147] - 43368; break;
                        case 1: m = 3; break;
                        case 2: m = q[362] - 14735; break;
                        default: m = 1; break;
                    } break;
                case 3: k = nsoftware.Sys.Internal.Public.CertLib.GetSignatureAlgorithm(b); m = r[149]; break;
                case 4: k = nsoftware.Sys.Internal.Public.CertLib.GetSerialNumber(b); m = 7; break;
                case 5: m = q[128] - 29380; break;
                case 6: return k as string;
                // e*e + e is e(e+1), a product of consecutive integers, so it is always even and
                // this test always takes the first branch.
                case 7: i++; if ((e * e + e) % 2 == 0) m = t[209] / 3; else m = s[66] - '$'; break;
                case 8: m = r[149]; break;
                case 9: k = nsoftware.Sys.Internal.Public.CertLib.GetSubject(b); m = 7; break;
                case 11: i = 0; m = 2; break;
                case 12: m = u[253] - 24257; break;
                default: m = o[56] - 47280; break;
            }
        }
        internal static void SortList<T0,T1>(T0 b, T1 e, char g, int i) where T0: System.Collections.ArrayList where T1: System.Collections.IComparer
        {
            byte[] o = OperationResolver.Bytes2;
            char[] p = StreamWrapper.FlagChars, q = TbsCertificate.Chars;
            int k = 0, m = 0;
            for (int j = 4; ; ) switch (j)
            {
                // The list is sorted only when ((i ^ g) - '+') ^ k is 0. On the first pass k is 0,
                // so that requires i ^ g == 43.
                case 0: case 7: switch ((i ^ g) - '+' ^ k)
                    {
                        case 0: j = 3; break;
                        default: j = o[16] - o[118]; break;
                    } break;
                case 1: k++; m = g * g; m = g + m; j = 9; break;
                case 2: case 3: b.Sort(e); k++; m = g * g; m = g + m; j = 9; break;
                case 5: case 6: j = p[93]; break;
                case 8: return;
                // g*g + g is always even, so this always returns after the sort.
                case 9: if (m % 2 != 0) j = q[443] - 25503; else j = 8; break;
                default: k = 0; j = 7; break;
            }
        }
    }
}
