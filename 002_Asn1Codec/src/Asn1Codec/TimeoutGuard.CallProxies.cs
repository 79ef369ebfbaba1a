namespace Asn1Codec
{
  internal sealed partial class TimeoutGuard
  {
    internal static float ParseFloatValue<T0>(T0 text, int key1, int key2) where T0 : class
    {
      return float.Parse((string)(object)text);
    }
  }
}
