/*
 * Declares an internal IArchiveCallback that also accepts another IArchiveCallback as its sink, so
 * instances can be linked.
 */
using System.Data.Common;
using MelmeTro;

namespace Asn1Codec
{
  internal interface IChainedArchiveCallback : IArchiveCallback
  {
    void SetSink(IArchiveCallback sink);
  }
}
