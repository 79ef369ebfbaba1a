/*
 * Declares a public contract that hands whole byte arrays, with no offsets, to an input handler
 * and an output handler.
 */
using MelmeTro;

namespace Asn1Codec
{
  public interface IBufferSink
  {
    void ProcessInput(byte[] buffer);

    void ProcessOutput(byte[] buffer);
  }
}
