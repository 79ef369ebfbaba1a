namespace Asn1Codec
{
  /// <summary>
  /// Shared or exclusive lock.
  /// </summary>
  internal enum LockMode
  {
    Shared,
    Exclusive,
    // The names the replication job factory uses.
    P = Shared,
    J = Exclusive
  }
}
