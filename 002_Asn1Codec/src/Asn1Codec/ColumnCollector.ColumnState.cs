namespace Asn1Codec
{
    internal sealed partial class ColumnCollector
    {
        /// <summary>The state of NameValidator: the window it reads into, its read cursor and the settings it asks for data.</summary>
        internal sealed class ColumnState
        {
            internal byte[] Key;
            internal int Length;
            internal IPgpSettings Payload;
        }
    }
}
