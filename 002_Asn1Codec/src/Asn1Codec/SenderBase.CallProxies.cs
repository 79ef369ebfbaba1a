namespace Asn1Codec
{
    internal abstract partial class SenderBase
    {
        /// <summary>Call proxy: length characters of the builder from start.</summary>
        internal static string Extract(System.Text.StringBuilder builder, int start, int length, int key1, int key2) {
            return builder.ToString(start, length);
        }

        /// <summary>Call proxy: length characters of the builder from start.</summary>
        internal static string t<T0>(T0 builder, int start, int length, int key1, int key2) where T0 : class {
            return ((System.Text.StringBuilder)(object)builder).ToString(start, length);
        }
    }
}
