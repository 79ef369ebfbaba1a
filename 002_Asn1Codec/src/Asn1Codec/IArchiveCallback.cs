/*
 * Declares an internal one-member write contract; IChainedArchiveCallback extends it with a
 * SetSink that takes another IArchiveCallback.
 */
using System.Data.Common;
using MelmeTro;

namespace Asn1Codec
{
  internal interface IArchiveCallback
  {
    void TryWrite(byte[] buffer, int offset, int size);
  }
}
