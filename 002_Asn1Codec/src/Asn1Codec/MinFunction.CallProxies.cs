namespace Asn1Codec
{
  internal sealed partial class MinFunction
  {
    /// <summary>Call proxy: the number of bytes of the text in the encoding.</summary>
    internal static int CountBytes<T0, T1>(T0 encoding, T1 text, int key1, int key2) where T0 : System.Text.Encoding
    {
      return encoding.GetByteCount((string)(object)text);
    }
  }
}
