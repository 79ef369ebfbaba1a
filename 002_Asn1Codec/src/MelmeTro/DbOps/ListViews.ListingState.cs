namespace MelmeTro.DbOps {
  public partial class ListViews {

    /// <summary>
    /// Plain field holder with a no-argument constructor; Asn1Codec.MimeMessageBuilder keeps its
    /// message settings in one.
    /// </summary>
    internal sealed class ListingState {
      internal int RowLimit;
      internal bool IsFiltered;
      internal bool IncludeSystem;
      internal bool IsCached;
      internal bool IsReadOnly;
      internal string SchemaName;
      internal Asn1Codec.EntryList SourceFilter;
      internal Asn1Codec.EntryList TargetFilter;
      internal string CatalogName;
      internal string TableName;
      internal int Timeout;
      internal string QueryText;
      internal Asn1Codec.XmlParser QueryOptions;

      internal ListingState() {
      }
    }
  }
}
