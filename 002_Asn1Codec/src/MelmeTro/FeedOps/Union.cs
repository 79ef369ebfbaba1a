/*
 * Merges several feeds into one output without repeats. Exec builds one FeedFetcher2 per feed
 * input and fetches them in sequence or on workers, always running the first inline. It then
 * replays each fetcher's items through AddItem, which groups them by a key built from the filter
 * attributes. Each group becomes one output item carrying the first matching item plus the count,
 * sources, titles, descriptions and links of every occurrence.
 */
using Asn1Codec;
using MelmeTro;
using unauth_rst = MelmeTro.unauth_rst;

namespace MelmeTro.FeedOps
{
	public partial class Union : FeedOperationBase, MIRORELOperation
	{
		public string Info() 
		{
			// Names ending in # may repeat; Exec reads feed, user, password and auth by the same
			// index, so the nth credentials go with the nth feed.
			return "<mirorel:info desc='Gets the items from all the feeds avoiding repetitions, i.e. the union of the feeds specified.'><ns prefix='feed' name='http://www.melmetro.com/ns?BeldeVio/v2/'/><input name=user# desc='The user requesting authentication.'/><input name=password# desc='The password to use for authentication.'/><input name=auth# desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=http_headers# desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed# desc='The urls of the feeds to compare.' required=true/><input name=filter desc='List of attributes used to determine uniqueness. for e.g. cust:name, cust:email' default='rss:guid' /><input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/><output name='feed:source#' desc='The source feeds of the item.' /><output name='feed:title' desc='The title of the feed that the item belongs to. Note this is the channel title.'/><output name='feed:description' desc='The description of the feed that the item belongs to. Note this is the channel description.'/><output name='feed:link' desc='The link of the feed that the item belongs to. Note this is the channel link.'/><output name='feed:count' desc='The number of repetitions of this item.' /><output name='*:*' desc='Attributes from the feeds specified.'/></mirorel:info>";
		}
		
		//class to hold a unique item together with the feeds it was found in.
		internal sealed class ItemGroup
		{
			/// <summary>
			/// First item seen for this key; later duplicates only add entries to the lists below.
			/// </summary>
			public MIRORELItem Item;
			/// <summary>
			/// Each of these lists grows by one per occurrence, so index i in every list refers to
			/// the same occurrence.
			/// </summary>
			public SortableList Sources = new SortableList();
			public SortableList Links = new SortableList();
			public SortableList Descriptions = new SortableList();
			public SortableList Titles = new SortableList();
		};

		private ObjectHashtable groups = new ObjectHashtable();
		private ObjectStack2 filterAttributes = new ObjectStack2();
		/// <summary>
		/// URL of the feed whose items AddItem is processing; set for each fetcher in Exec.
		/// </summary>
		private string currentSource = "";
		/// <summary>
		/// Position of the item within the current feed, reset for each fetcher and used to key
		/// items that lack a filter attribute.
		/// </summary>
		private int itemCount = 0;

		public void Exec(MIRORELContext mirorelCtx)
		{
			Context = mirorelCtx;
			if(Utilities2.IsDisabled())
			{
				Utilities2.CheckGaeUnsupported(mirorelCtx, null);
			}
			bool parallel;
			int n;
			//Get feeds from the request context
			parallel = execmodel.SelectStatement.ParseBoolFlag<string>(mirorelCtx.GetInput("parallel"), '˯', 731);
			// Filter attributes may be separated by spaces or commas.
			filterAttributes = Utilities2.SplitWords(mirorelCtx.GetInput("filter"), " ,");
			FeedFetcher2[] fetchers = new FeedFetcher2[mirorelCtx.GetInputCount("feed")];
			string[] feedUrls = new string[mirorelCtx.GetInputCount("feed")];
			for(n = 0; n < fetchers.Length; n++) 
			{					
				fetchers[n] = new FeedFetcher2();
				fetchers[n].eventName = mirorelCtx.GetInput("feed", n);
				fetchers[n].context = mirorelCtx;
				fetchers[n].ownerContext = mirorelCtx;
				fetchers[n].User = mirorelCtx.GetInput("user", n);
				fetchers[n].Password = mirorelCtx.GetInput("password", n);
				fetchers[n].AuthScheme = mirorelCtx.GetInput("auth", n);
				feedUrls[n] = mirorelCtx.GetInput("feed", n);
			}
			//Reject local feeds when nolocal is set
			if(unauth_rst.StringsEqual<string,string>("true", mirorelCtx.GetInput("nolocal"), 997, 920) == true)
			{
				// The URL list is checked only when nolocal equals "true".
				RequireRemoteFeeds(feedUrls);
			}
			// Fetch the rest feeds
			for (n= 1; n < fetchers.Length; n++)
			{
				// Fetchers from index 1 on are queued or run in turn; the first always runs
				// afterwards on this thread.
				if (parallel)
					//Fetch each contained feed in its own thread for better performance and scalability.
					QueueWorker(fetchers[n]);
				else
					//Fetch feeds in sequence
					fetchers[n].ExecuteCall();
			} 
			fetchers[0].ExecuteCall();

			// The first fetcher was never queued, so its completed signal is set here before
			// WaitForAll waits on all fetchers.
			fetchers[0].completed.Set();
			if (parallel) WaitForAll(fetchers);
			// Results are merged in input order whatever the fetch mode, so a group's item always
			// comes from the earliest feed that has the key.
			for (n= 0 ; n <  fetchers.Length ; n++) 
			{
				itemCount = 0;
				int i = 0;
				FeedFetcher2 fetcher = fetchers[n];
				currentSource = fetcher.eventName;
				FeedElement channel = ((OperationContext)mirorelCtx).GetSource().PeekItem();
				// Copying the fetcher's Target onto the channel at the top of the source lets
				// AddItem read this feed's title, description and link.
				channel.CopyFrom(fetcher.Target, false);
				while(i < fetcher.Items.CountItems()) 
				{
					MIRORELItem item = (MIRORELItem)fetcher.Items.GetItem(i);
					AddItem(item);
					i++;
				}
			}
			object keys = groups.GetKeyList();
			while (((ArrayListEnumerator)keys).HasNext())
			{
				string key = (string)((ArrayListEnumerator)keys).Next();
				ItemGroup group = (ItemGroup)groups.Get(key);
				// Attributes are cleared first so no earlier group's values remain on the output
				// item.
				mirorelCtx.GetOutputItem().ClearAttrs("*");
				// The count is the number of recorded sources, so repeats inside one feed count
				// too: two matches in feed A and one in feed B give 3.
				mirorelCtx.SetOutput("feed:count", ColumnVisitor.ConcatToString<object, object>("", group.Sources.CountItems(), 153, 213));
				for(n = 0 ; n <  group.Sources.CountItems(); n++)
				{
					mirorelCtx.SetOutput("feed:source", (string)group.Sources.GetItem(n), n);
				}
				for (n = 0 ; n <  group.Links.CountItems(); n++)
				{
					mirorelCtx.SetOutput("feed:link", (string)group.Links.GetItem(n), n);
				}
				for (n = 0; n < group.Descriptions.CountItems(); n++)
				{
					mirorelCtx.SetOutput("feed:description", (string)group.Descriptions.GetItem(n), n);
				}
				for (n = 0 ; n <  group.Titles.CountItems(); n++)
				{
					mirorelCtx.SetOutput("feed:title", (string)group.Titles.GetItem(n), n);
				}
				mirorelCtx.GetOutputItem().CopyFrom(group.Item);
				mirorelCtx.PushItem();
			}
		}

		private void AddItem(MIRORELItem current)
		{
			// Compute a hashvalue from the filter attributes
			// e.g. guid:email
			itemCount++;
			// With filter rss:guid, an item with guid abc gives "rss:guid:abc"; the third item of
			// a feed with no guid gives "rss:guid:3"; several guid values are appended in order.
			string res = "";
			int m = 0;
			while(m < filterAttributes.GetCount()) 
			{
				string value = (string)filterAttributes.GetAt(m);
				res = MessageFormatter.Concat<string, string, string>(res, value, ":", 'ƒ', 446);
				if(current.GetAttrCount(value) == 0)
				{
					res = MessageFormatter2.Concat<object, object, object>(res, "", itemCount, 'L', 'E').ToString();
				}
				for (int i = 0; i < current.GetAttrCount(value); i++) 
				{
					res = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(res, current.GetAttr(value, i), 221, 'ä');
				}
				m++;
			}
			// A new group keeps this item as its representative; an existing group keeps its first
			// item and only gains another occurrence.
			ItemGroup hash = (ItemGroup)groups.Get(res);
			if (hash == null)
			{
				hash = new ItemGroup();
				hash.Item = current;
			}
			EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(hash.Sources, currentSource, 589, 'ɛ'); // This stores the source feed url
			FeedElement channel = ((OperationContext)Context).GetSource().PeekItem();
			// Missing channel values become empty strings so all four lists still grow by one per
			// occurrence.
			string title = channel.FindFirstValue("rss:title", false) == null? "" : channel.FindFirstValue("rss:title", false);
			string description = channel.FindFirstValue("rss:description", false) == null? "" : channel.FindFirstValue("rss:description", false);
			string link = channel.FindFirstValue("rss:link", false) == null? "" : channel.FindFirstValue("rss:link", false);
			EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(hash.Descriptions, description, 758, 'ˠ'); // This stores the source feed description
			hash.Links.Add(link);  // This stores the source feed link
			hash.Titles.Add(title);   // This stores the source feed title
			groups.Put(res, hash);
		}
	}
}
