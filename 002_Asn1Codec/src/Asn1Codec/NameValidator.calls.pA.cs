namespace Asn1Codec
{
    internal sealed partial class NameValidator
    {
        internal static bool IsNullOrEmpty<T0>(T0 text, int key1, int key2) where T0 : class {
            return string.IsNullOrEmpty((string)(object)text);
        }
    }
}
