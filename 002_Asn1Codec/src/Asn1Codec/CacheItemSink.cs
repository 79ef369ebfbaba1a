/*
 * Wraps each written feed element in a writable AttributeItem and passes it to the callback given
 * at construction; with a null callback, writes do nothing.
 */
using MelmeTro;

namespace Asn1Codec
{
  sealed class CacheItemSink : DateBound
  {
    private MIRORELCallback callback = null;

    public CacheItemSink(MIRORELCallback c) {
      callback = c;
    }

    public void WriteEntry(RequestContext x, FeedElement ns){
      if(callback != null){
      	MIRORELItem ss = new AttributeItem(ns);
					((AttributeItem) (ss)).SetWritable(true);
					callback.FireItem((MelmeTro.MIRORELItem) (AttributeItem) (ss));
      }
    }
  }
}
