namespace Asn1Codec
{
    internal partial class BufferHelper
    {
        /// <summary>The character at the index of the text being built.</summary>
        internal static char hk(TextBuilder2 text, int index)
        {
            return text[index];
        }
    }
}
