namespace Asn1Codec
{
    internal sealed partial class DefaultCodeBuilder
    {
        /// <summary>Call proxy: the character at index.</summary>
        internal static char J<T0>(T0 builder, int index, int key1, int key2) where T0 : class {
            return ((System.Text.StringBuilder)(object)builder)[index];
        }
    }
}
