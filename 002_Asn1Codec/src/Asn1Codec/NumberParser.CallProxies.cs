namespace Asn1Codec
{
  public partial class NumberParser
  {
    /// <summary>Call proxy: the whole number the text holds.</summary>
    internal static long ParseNumber<T>(T text, int key1, int key2) where T : class
    {
      return long.Parse((string)(object)text, System.Globalization.CultureInfo.InvariantCulture);
    }
  }
}
