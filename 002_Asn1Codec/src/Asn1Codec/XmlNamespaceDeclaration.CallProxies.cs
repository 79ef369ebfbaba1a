namespace Asn1Codec
{
    internal sealed partial class XmlNamespaceDeclaration
    {
        /// <summary>Call proxy: the index of value in text from start on.</summary>
        internal static int IndexOfFrom<T0, T1>(T0 text, T1 value, int start, int key1, int key2) where T0 : class where T1 : class {
            return ((string)(object)text).IndexOf((string)(object)value, start);
        }

        internal static int E<T0, T1>(T0 text, T1 value, int start, int key1, int key2) where T0 : class where T1 : class {
            return ((string)(object)text).IndexOf((string)(object)value, start);
        }
    }
}
