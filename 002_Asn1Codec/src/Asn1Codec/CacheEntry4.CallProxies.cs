namespace Asn1Codec
{
  public partial class CacheEntry4
  {
    /// <summary>Call proxy: appends a character to a string builder.</summary>
    internal static System.Text.StringBuilder I<T0>(T0 builder, char value, int key1, int key2) where T0 : class
    {
      return ((System.Text.StringBuilder)(object)builder).Append(value);
    }
  }
}
