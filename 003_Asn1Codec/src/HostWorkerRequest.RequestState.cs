using System;

namespace Asn1Codec
{
  internal sealed partial class HostWorkerRequest
  {
    internal sealed class RequestState
    {
      internal object Owner;
      internal byte[] Buffer;
      internal TlsContext Response;
      internal ByteBuffer Headers;
      internal Certificate Status;
      internal CacheEntry Cache;
      internal bool IsCompleted;
      internal EntryCache Flags;
      internal int Offset;
      internal ByteBuffer Trailers;
      internal int StatusCode;
      internal bool Flushed;
      internal string Reason;
      internal bool Closed;
      internal bool KeepAlive;
      internal EntryList Reader;
      internal EntryList Writer;
      internal string Path;
      internal EntryList Stream;
      internal long Length;
      internal string Query;
      internal IBufferStream Session;
      internal IBaseSink Lock;

      internal RequestState()
      {
      }
    }
  }
}
