namespace Asn1Codec
{
  /// <summary>
  /// Shared or exclusive lock.
  /// </summary>
  internal enum LockMode
  {
    Shared,
    Exclusive
  }
}
