using System.Security.Cryptography.X509Certificates;

namespace Asn1Codec
{
    internal static class MessageFormatter
    {
        internal static string y<T0, T1, T2>(T0 first, T1 second, T2 third, int key1, int key2)
        {
            return string.Concat(first, second, third);
        }

        internal static string FormatMessage<T0, T1, T2>(T0 first, T1 second, T2 third, int key1, int key2)
        {
            return string.Concat(first, second, third);
        }

        internal static string Concat<T0, T1, T2>(T0 first, T1 second, T2 third, int key1, int key2)
        {
            return string.Concat(first, second, third);
        }

        internal static string Concat3<T0, T1, T2>(T0 first, T1 second, T2 third, int key1, int key2)
        {
            return string.Concat(first, second, third);
        }

        internal static string ConcatThree<T0, T1, T2>(T0 first, T1 second, T2 third, int key1, int key2)
        {
            return string.Concat(first, second, third);
        }

        internal static string r<T0, T1, T2>(T0 first, T1 second, T2 third, int key1, int key2)
        {
            return string.Concat(first, second, third);
        }

        internal static X509Certificate2Enumerator f<T>(T certificates, int key1, int key2) where T : X509Certificate2Collection
        {
            return certificates.GetEnumerator();
        }
    }
}
