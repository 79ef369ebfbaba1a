/*
 * Declares an internal single getter that returns a long input position.
 */
namespace Asn1Codec
{
  internal interface IReadableStream
  {
    long GetInputPosition ();
  }
}
