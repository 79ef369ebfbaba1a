/*
 * Declares a public contract of four Process members that share one shape, a byte range given as
 * buffer, offset and size plus a bool named last, and a SetContent string setter.
 */
using System.Data.Common;
using MelmeTro;

namespace Asn1Codec
{
  public interface CursorSource
  {
    void ProcessDecryptChunk(byte[] buffer, int offset, int size, bool last);

    void ProcessDecompressChunk(byte[] buffer, int offset, int size, bool last);

    void ProcessVerifyChunk(byte[] buffer, int offset, int size, bool last);

    void ProcessOutputChunk(byte[] buffer, int offset, int size, bool last);

    void SetContent(string content);
  }
}
