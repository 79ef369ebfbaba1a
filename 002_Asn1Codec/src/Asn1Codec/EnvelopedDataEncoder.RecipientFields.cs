namespace Asn1Codec
{
    internal sealed partial class EnvelopedDataEncoder
    {
        /// <summary>
        /// The fields RecordEntry keeps apart from its base: its label, version and description.
        /// </summary>
        internal sealed class RecipientFields
        {
            internal string Identifier;
            internal long Serial;
            internal string KeyValue;
        }
    }
}
