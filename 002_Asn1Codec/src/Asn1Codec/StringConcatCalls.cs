namespace Asn1Codec
{
    internal static partial class StringConcatCalls
    {
        internal static string y<T0, T1, T2>(T0 first, T1 second, T2 third, int key1, int key2)
        {
            return string.Concat(first, second, third);
        }
    }
}
