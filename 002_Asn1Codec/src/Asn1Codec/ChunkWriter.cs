namespace Asn1Codec
{
    /// <summary>
    /// A pseudo column of the PseudoColumns option: its column (Label), the table it belongs to
    /// (Description) and its kind (General, Aggregate or Wildcard).
    /// </summary>
    public partial class ChunkWriter
    {
        public string Label;
        public string Description;
        public ChunkSource Payload;
    }
}
