/*
 * Declares an internal single getter returning a long; IReadableStream has the same shape.
 */
namespace Asn1Codec
{
  internal interface IInflaterStream
  {
    long GetTotalIn ();

  }
}
