/*
 * Declares an internal pair of read and write chunk callbacks, each given a ByteBuffer3.
 */
namespace Asn1Codec
{
  internal interface IPgpSettings
  {
    void ReadProgressChunk(ByteBuffer3 buffer);

    void WriteProgressChunk(ByteBuffer3 buffer);
  }
}
