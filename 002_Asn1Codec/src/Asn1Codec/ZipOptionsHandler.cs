/*
 * Declares an internal IArchive extension that accepts another IArchive through SetSink, so
 * writers can be chained.
 */
using Asn1Codec;

namespace Asn1Codec
{
  internal interface ZipOptionsHandler : IArchive
  {
    void SetSink (IArchive sink);
  }
}
