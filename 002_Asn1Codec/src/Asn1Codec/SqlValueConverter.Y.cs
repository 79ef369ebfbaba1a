namespace Asn1Codec
{
  public partial class SqlValueConverter
  {
    /// <summary>
    /// A value as the dialect writes it in text, the name the date literal handlers and the
    /// paged result set call (006's callers call it FormatValue): FormatAsString.
    /// </summary>
    internal string Y(object value)
    {
      return FormatAsString(value);
    }

    // The result set's names for reading a stored text as a type (with the automatic GMT
    // conversion given or not) and for writing a value in a format (006's ConvertValue,
    // ConvertByTypeCode and FormatValueWithFormat).
    internal object l(string text, int targetType, int length)
    {
      return ConvertValue(text, targetType, length);
    }

    internal object l(string text, int targetType, int length, bool autoGmt)
    {
      return ConvertValueWithFlag(text, targetType, length, autoGmt);
    }

    internal string l(object value, string format)
    {
      return FormatValue(value, format);
    }
  }
}
