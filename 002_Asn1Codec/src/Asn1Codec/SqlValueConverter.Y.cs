namespace Asn1Codec
{
  public partial class SqlValueConverter
  {
    /// <summary>
    /// A date as the dialect writes it in SQL text, the name the date literal handlers call
    /// (006's handlers call it FormatValue): FormatAsString.
    /// </summary>
    internal string Y(FlexDate date)
    {
      return FormatAsString(date);
    }
  }
}
