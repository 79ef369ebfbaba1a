/*
 * Declares an internal single callback that takes a long byte count and no percent.
 */
namespace Asn1Codec
{
  internal interface IPgpEvents
  {
    void UpdateProgress (long bytes);

  }
}
