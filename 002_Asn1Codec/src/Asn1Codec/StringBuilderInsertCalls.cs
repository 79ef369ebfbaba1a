namespace Asn1Codec
{
    internal static partial class StringBuilderInsertCalls
    {
        /// <summary>Call proxy: inserts characters into a string builder at index.</summary>
        internal static System.Text.StringBuilder T<T0>(T0 builder, int index, char[] chars, int key1, int key2) where T0 : class {
            return ((System.Text.StringBuilder)(object)builder).Insert(index, chars);
        }
    }
}
