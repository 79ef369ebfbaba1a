namespace Asn1Codec
{
    internal partial class MessageFormatter2
    {
        internal static string r<T0, T1, T2>(T0 first, T1 second, T2 third, int key1, int key2)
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

        internal static string ConcatValues<T0, T1, T2>(T0 first, T1 second, T2 third, int key1, int key2)
        {
            return string.Concat(first, second, third);
        }

        internal static string Format<T0, T1, T2>(T0 first, T1 second, T2 third, int key1, int key2)
        {
            return string.Concat(first, second, third);
        }
    }
}
