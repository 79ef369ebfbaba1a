namespace Asn1Codec
{
    internal sealed partial class XmlNamespaceDeclaration
    {
        internal static int E<T0, T1>(T0 text, T1 value, int start, int key1, int key2) where T0 : class where T1 : class {
            return ((string)(object)text).IndexOf((string)(object)value, start);
        }
    }
}
