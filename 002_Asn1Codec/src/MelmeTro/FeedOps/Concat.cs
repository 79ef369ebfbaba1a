/*
 * Concatenates the listed feeds into one output stream, tagging each item with its feed's URL and
 * channel title, description and link. Exec builds one ItemForwarder per feed with its own
 * maxitems limit and a shared lock. It runs all but the last either inline or on the thread pool
 * according to the parallel flag, and always runs the last inline. In parallel mode it waits for
 * all forwarders and rethrows the first recorded error as feed:concat.
 */
using System;
using System.Threading;
using MelmeTro;
using System.Security.Cryptography.X509Certificates;

namespace MelmeTro.FeedOps
{
	public class Concat : Asn1Codec.FeedOperationBase, MIRORELOperation
	{
		public string Info()
		{
			var f = 
				"<mirorel:info desc='Concatenates the feeds specified.'><ns prefix='feed' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>" +
				AuthHeaderInputSchema + ProxyInputSchema +
				Asn1Codec.FeedOperationBase.NoLocalInputSchema+
				"<input name=feed# desc='The urls of the feeds to be concatenated.' required=true />"+
			  "<input name=maxitems# desc='The maximum number of items to picked from each feed, use -1 for all.' default='-1'/>"+
				Asn1Codec.FeedOperationBase.ParallelInputSchema +
				"<output name='feed:source' desc='The feed that the item belongs to.'/>"+
				"<output name='feed:title' desc='The title of the feed that the item belongs to. Note this is the channel title.'/>"+
				"<output name='feed:description' desc='The description of the feed that the item belongs to. Note this is the channel description.'/>"+
				"<output name='feed:link' desc='The link of the feed that the item belongs to. Note this is the channel link.'/><output name='*:*' desc='Attributes from the feeds specified.'/></mirorel:info>";
			return (object) f as string;
		}
		public void Exec(MIRORELContext af)
		{
			long j = -1L;
			if( Asn1Codec.Utilities2.IsDisabled() )
			{
				Asn1Codec.Utilities2.CheckGaeUnsupported(af, null);
			}
			var k = new Asn1Codec.ItemForwarder[af.GetInputCount("feed")];
			var ppm = new string[af.GetInputCount("feed")];
			for(int m = 0; m < k.Length; m++)
			{
				// maxitems is read per feed index; a missing or unparsable value becomes -1, which
				// ItemForwarder treats as no limit. Example: "5" caps that feed at 5 items, while
				// "abc" falls back to -1.
				var n = af.GetInput("maxitems", m);
				if(n == null)
				{
					j = -1L;
				}
				else
				{
					try
					{
						j = long.Parse(n);
					}
					catch(Exception)
					{
						j = -1L;
					}
				}
				var p = new Asn1Codec.ItemForwarder();
				p.context = af;
				p.ownerContext = af;
				p.eventName = af.GetInput("feed", m);
				p.Limit = j;
				// All forwarders share one lock object, so pushes onto the single output context
				// do not interleave.
				p.syncRoot = itemLock;
				k[m] = p;
				ppm[m] = af.GetInput("feed", m);
			}
			if("true" == af.GetInput("nolocal"))
			{
				Asn1Codec.FeedOperationBase.RequireRemoteFeeds(ppm);
			}
			bool q = execmodel.SelectStatement.ParseBoolFlag<string>(af.GetInput("parallel"), 'đ', 293);
			for(int m = 0; m < k.Length - 1; m++)
			{
				Asn1Codec.ItemForwarder s = k[m];
				if(q)
				{
					Asn1Codec.FeedOperationBase.QueueWorker(s);
				}
				else
				{
					s.ExecuteCall();
				}
			}
			k[k.Length - 1].ExecuteCall();
			// The last forwarder ran on this thread, so its handle is set here; otherwise
			// WaitForAll would block on it.
			k[k.Length - 1].completed.Set();
			if(q)
			{
				Asn1Codec.FeedOperationBase.WaitForAll(k);
				// Only queued forwarders store an error; the inline one and any sequential run let
				// their exceptions propagate directly.
				for(int m = 0; m < k.Length - 1; m++)
				{
					var s = k[m];
					if(s.error != null)
					{
						throw new MIRORELException("feed:concat", Asn1Codec.MimeCodecException.GetExceptionText(s.error));
					}
				}
			}
		}
		private object itemLock = new object();
		public Concat()
		{
			
		}
	}
}

namespace Asn1Codec
{
	internal sealed partial class ItemForwarder : CallbackBase2
	{
		public object syncRoot;
		public override void FireItem(MIRORELItem c)
		{
			// The count rises before the lock and for skipped items too. Example: with Limit 2,
			// items 1 and 2 are pushed; item 3 makes itemCount 3 and is dropped.
			itemCount = itemCount + 1;
			if(Limit != -1 && itemCount > Limit)
			{
				return;
			}
			var n = syncRoot;
			Monitor.Enter(n);
			try
			{
				// These differ only when RunWorker replaced ownerContext with a sub-context;
				// inline runs share af and skip the copy.
				if(context != ownerContext)
				{
					context.GetOutputItem().CopyFrom(c);
				}
				var d = ((OperationContext) ownerContext).GetSource().PeekItem();
				var e = (object) ((d.nt("rss:title", false)) == null ? "" : d.nt("rss:title", false));
				IEquatable<string> f = ((d.nt("rss:description", false)) == null ? "" : d.nt("rss:description", false));
				var h = (object) ((d.nt("rss:link", false)) == null ? "" : d.nt("rss:link", false));
				context.SetOutput("feed:title", (string)e);
				context.SetOutput("feed:description", (object) f as string);
				context.SetOutput("feed:link", (string)h);
				context.SetOutput("feed:source", eventName);
				context.PushItem();
			}
			finally
			{
				Monitor.Exit(n);
			}
		}
		public long Limit = -1L;
		public int itemCount = 0;
	}
}
