/*
 * Declares an internal one-member write contract; ZipOptionsHandler extends it and accepts another
 * IArchive through SetSink.
 */
namespace Asn1Codec
{
  internal interface IArchive
  {
    void WriteSafely(byte[] buffer, int offset, int count);
  }
}
