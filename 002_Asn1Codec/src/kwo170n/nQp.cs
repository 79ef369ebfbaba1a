/*
 * Executes the statement R with dcy on the provider from base.A.mm(), and hashes a whole stream
 * with a given HashAlgorithm.
 */
using System.IO;
using System.Security.Cryptography;

namespace kwo170n
{
  internal sealed class nQp : nLX
  {
    protected internal override IResultCursor td()
    {
      object request = new ESa(this.R, this.dcy);
      object result = base.A.mm().ExecuteQuery(request as ESa, this.l, this.F);
      return result as IResultCursor;
    }

    internal static byte[] A<T0, T1>(T0 algorithm, T1 stream, char seedA, char seedB)
      where T0 : HashAlgorithm
      where T1 : Stream
    {
      // ComputeHash reads the stream from its current position to the end.
      object hash = (object)algorithm.ComputeHash((Stream)stream);
      return hash as byte[];
    }

    internal sealed class aci
    {
      internal MemoryStream a;
    }
  }
}
