namespace Asn1Codec
{
    internal sealed partial class TableNameRewriter
    {
        internal static int CompareStrings<T0, T1>(T0 first, T1 second, System.StringComparison comparison, int key1, int key2) where T0 : class where T1 : class {
            return string.Compare((string)(object)first, (string)(object)second, comparison);
        }
    }
}
