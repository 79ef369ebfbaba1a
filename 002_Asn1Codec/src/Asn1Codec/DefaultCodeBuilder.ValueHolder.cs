namespace Asn1Codec
{
    internal sealed partial class DefaultCodeBuilder
    {
        /// <summary>The message table of a LocalizedMessages: English text to its translation.</summary>
        internal sealed class ValueHolder
        {
            internal TypedHashtable<string, string> Values;
        }
    }
}
