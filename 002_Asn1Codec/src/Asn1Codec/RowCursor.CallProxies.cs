namespace Asn1Codec
{
    internal partial class RowCursor
    {
        internal static int O<T0, T1>(T0 text, T1 value, int key1, int key2) where T0 : class where T1 : class {
            return ((string)(object)text).IndexOf((string)(object)value, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
