using System;
using MelmeTro;
using Ciphers;

namespace MelmeTro.FeedOps
{
	/// <summary>
	/// <p>This operation compares two feeds and returns the items that are present in one but not the other.</p>
	/// <p/>
	/// <p>The following is an example:</p>
	/// <p/>
	/// <p>Feed oracle_updates contains the guids aaa and bbb.<br/>
	/// Feed sql_updates contains the guids bbb and ccc.
	/// </p>
	/// <p/>
	/// <p>The feedUnion of the two feeds will contain three distinct items with guids aaa, bbb and ccc.<br/>
	/// The feedIntersect of the two feeds will contain the guid bbb.<br/>
	/// The feedDiff of oracle_updates with sql_updates (in that order) will return the guid aaa.<br/>
	/// The feedDiff of sql_updates with oracle_updates will return the guid ccc.
	/// </p>
	/// </summary>
	public class Diff : FeedOp, MIRORELOperation 
	{
		/// <summary>
		/// Keys are the match keys built in FireItem; after both feeds are read, only items unique
		/// to the first feed remain.
		/// </summary>
		private ArgumentTable feeditems = new ArgumentTable();
		private ObjectList diffby = new ObjectList();
		private string feed1="",feed2="";
		private int itemCount = 0;
		/// <summary>
		/// True while items from "feed" are read and false for "base"; FireItem adds entries only
		/// while true and removes them only while false.
		/// </summary>
		internal bool feedSuper = true;

		internal sealed class Record
		{
			public MIRORELItem item;
			public ItemList source = new ItemList();
		}

		/// <summary>
		/// <p>Returns XML documentation about the routing.</p>
		/// </summary>
		public string Info() 
		{
			return 
			"<mirorel:info desc='"+
			"Gets the difference between two feeds, returning items that are present in feed but not in base.'>"+
			"<ns prefix='feed' name='http://www.feeds.example/ns?BeldeVio/v2/'/>"+
			"<input name=proxy_user desc='The proxy user requesting authentication.'/>"+
			"<input name=proxy_password desc='The proxy password to use for authentication.'/>"+
			"<input name=proxy_server desc='The proxy server to use.'/>"+
			"<input name=proxy_port desc='The proxy port to use.'/>"+
			"<input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/>"+
			"<input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/>"+
			"<input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/>"+
			"<input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/>"+
			"<input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/>"+
			"<input name=feed desc='The url of the feed that is the superset.' required=true/>"+
			"<input name=base desc='The url of the feed that is the subset.' required=true/>"+
			"<input name=feed:user desc='The user requesting authentication.'/>"+
			"<input name=feed:password desc='The password to use for authentication.'/>"+
			"<input name=feed:auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/>"+
			"<input name=base:user desc='The user requesting authentication.'/>"+
			"<input name=base:password desc='The password to use for authentication.'/>"+
			"<input name=base:auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/>"+
			"<input name=filter desc='A comma separated list of attributes used to determine commonality. for e.g. cust:name, cust:email' default='rss:guid' />"+
			"<input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/>"+
			"<output name='feed:source' desc='The source feed of the item.' />"+
			"<output name='*:*' desc='Attributes from the feeds specified.'/>"+
			"</mirorel:info>";
		}

		/// <summary>
		/// <p>Executes the operation and writes the result to the <code>MIRORELExec</code> input object.</p>
		/// </summary>
		/// <param name="ctx">Provides execution details about the communication with RSS Bus.</param>
		public void Exec(MIRORELContext ctx) 
		{
			if( StringUtil.ReturnFalse() )
				StringUtil.ValidateGaeSupport(ctx, null);

			string[] feeds = new string[2];

			// Parsed once here, the flag decides whether base is fetched on another thread while
			// feed is fetched on this one.
			bool parallel = LegacyBlockCipher.ParseBooleanArg(ctx.GetInput("parallel"), 815, '\u0318');
			// Space or comma separated attribute names that form each item's match key.
			diffby = StringUtil.SplitTokens(ctx.GetInput("filter"), " ,");

			FeedCall pcs = new FeedCall();
			pcs.ContextUsed = pcs.OriginalContext = ctx;
			pcs.Feed = feed1 = ctx.GetInput("feed");
			pcs.FeedPrefix = "feed:";

			FeedCall pcs1 = new FeedCall();
			pcs1.ContextUsed = pcs1.OriginalContext = ctx;
			pcs1.Feed = feed2 = ctx.GetInput("base");
			pcs1.FeedPrefix = "base:";

			feeds[0] = feed1;
			feeds[1] = feed2;
			// Both URLs are checked before either fetch starts, so a rejected local feed causes no
			// request.
			if( ObjectStack.AreStringsEqual("true", ctx.GetInput("nolocal"), 10, 116) )
				CheckLocalAccess(feeds);


			if( parallel ) {
				// In parallel mode, base starts fetching first so it overlaps with the fetch of
				// feed below.
				FeedOp.CallAsync(pcs1);
			} else {
				pcs1.Invoke();
			}

			// Feed is always fetched on this thread; its items must be keyed before base items so
			// that base can remove them.
			pcs.Invoke();
			
			// Only the parallel path checks pcs1 for a stored failure; in the serial path a
			// failure surfaces from Invoke directly.
			if( parallel && pcs1.LastException != null )
				throw new MIRORELException("feed:diff", CodecException.GetMessage(pcs1.LastException) );

			for( int i = 0; i < pcs.Items.Size(); i++ ) {
				MIRORELItem item = (MIRORELItem)pcs.Items.Get(i); //an individual item.
				FireItem( item );
			}

			// The base items must not be read until the background fetch has signalled completion.
			if( parallel )
				pcs1.DoneEvent.WaitOne();

			// Resetting the counter makes base items with a missing filter attribute get keys like
			// "rss:guid:1", the same as feed items in that position, so they can remove each
			// other.
			this.itemCount = 0;
			// From here on, FireItem removes matching keys and never adds new ones.
			this.feedSuper = false;
			for( int i = 0; i < pcs1.Items.Size(); i++ ) {
				MIRORELItem item = (MIRORELItem)pcs1.Items.Get(i);
				FireItem( item );
			}

			ListEnumerator T = feeditems.GetNames();
			while(T.HasNext()) {

				// Clears attributes left from the previous pushed item so they do not leak into
				// this one.
				ctx.GetOutputItem().ClearAttrs("*");

				String OI = (string)T.Next();
				
				Diff.Record r= (Diff.Record)feeditems.Get(OI);
				// Every record here is built only from feed, so the count is always 1.
				ctx.SetOutput("feed:count", ""+r.source.Size());
				for(int i = 0; i < r.source.Size(); i++) {
					ctx.SetOutput("feed:source", (String)r.source.Get(i), i);
				}

				ctx.GetOutputItem().CopyFrom(r.item);
				ctx.PushItem();
			}
		}

		public void FireItem(MIRORELItem item) 
		{
			MIRORELItem record = item;
			
			string key = "";
			itemCount++;
			// The key joins each filter name, a colon and all of that attribute's values; for
			// filter "rss:guid" and guid aaa the key is "rss:guid:aaa".
			for(int i = 0; i < diffby.GetCount();i++) 
			{
				string extraInfack2Match = (string)diffby.ItemAt(i);
				
				key+=extraInfack2Match+":";
				// An item without the attribute gets its running position instead, so it only
				// matches the item in the same position of the other feed.
				if(item.GetAttrCount(extraInfack2Match) == 0) 
				{
					key+=itemCount; // in case the output does not contain the ack2match string, just make sure that key is unique
				}
				for(int j = 0; j < item.GetAttrCount(extraInfack2Match);j++) 
				{
					key+=item.GetAttr(extraInfack2Match,j);
				}
			}
			
			Diff.Record storedItem = (Diff.Record)feeditems.Get(key);
			
			// if the above item is not present in the list of output items yet.. 
			// add it..

			if(storedItem == null)
			{
				// A key seen only in base is ignored, since the result holds only items from feed.
				if(feedSuper) {
					storedItem = new Diff.Record();
					storedItem.item = record;
					storedItem.source.Add(feed1);
					feeditems.Put(key, storedItem);
				}
			}
			else 
			{
				//if the item is present in the list, we should undo the
				// addition of the item (or remove it) since it is present
				// in both feeds..
				if(!feedSuper)
					feeditems.Remove(key);
			}
		}
	}
}
