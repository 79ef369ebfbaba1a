namespace Asn1Codec
{
  public partial class FieldCollection
  {
    /// <summary>The writer component's engine and listener (DataClient).</summary>
    internal sealed class FieldSetRefs
    {
      internal OutputWriter fieldCache;
      internal FieldLookup schema;
    }
  }
}
