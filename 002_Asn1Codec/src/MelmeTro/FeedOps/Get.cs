/*
 * Fetches a feed through a file-backed FeedCache and writes it out. The first cached element is
 * merged into the meta item, and each later element is merged into the source's current node and
 * pushed as an item. The push input chooses all items or only new ones, and new requires a
 * cachefile. Authentication and proxy inputs are applied before the fetch, and the previous proxy
 * settings are restored in a finally block. An error code or message on the first element is
 * raised after the items are pushed.
 */
using System;
using EvdeFen.Functions;

using Asn1Codec;

namespace MelmeTro.FeedOps {
	public class Get : MIRORELOperation {
		public String Info() {
			IComparable result = 
@"<mirorel:info desc='Gets a feed.'><ns prefix='feed' name='http://www.feedhub.example/ns?BeldeVio/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the feed to fetch. This may also be the name of an operation.' required=true/><input name=cachefile desc='The cache to be used for this feed, if specified the feed is fetched and cached.'/><input name=uselink desc='If new items are requested and GUID is not available link will be used to determine if the item is available in the cached feed.' default='true'/><input name=push desc='The desired output, options being all and new. The options new is applicable only if a cachefile is also specified.' default='all' values='all,new'/><output name='*:*' desc='Attributes from the feeds specified.'/></mirorel:info>";
			return (String) result;
		}

		public void Exec(MIRORELContext context) {
			RequestContext ro = ((OperationContext) context).GetSource();

			if (Utilities2.IsDisabled())
				Utilities2.CheckGaeUnsupported(context, new String[] {"cachefile"});

			RequestSettings _context = null;
			try {
				String[] feeds = new String[1];
				String feedpath = context.GetMetaItem().GetAttr("_path");
				int timeout = (int) NamespaceParser.ParseLong(context.GetInput("timeout"));
            IConvertible i = context.GetInput("cachefile");
				// xq is the same array as feeds, so storing the feed here also fills feeds for the
				// nolocal check.
				String[] xq = feeds;
				xq[0] = context.GetInput("feed");
				IConvertible feed = xq[0];
				IComparable push = context.GetInput("push");
				
				FeedOperationBase.ApplyFeedAuth(context);
				_context = FeedOperationBase.SwapProxySettings(context);

				if ("true".Equals(context.GetInput("nolocal")))
					FeedOperationBase.RequireRemoteFeeds(feeds);

				// New items can only be found against a cache, so this request is rejected before
				// any fetch.
				if ("new".Equals((String) push) && (String) i == null)
					throw new MIRORELException("feed:get", "Please specify a cache-file. A feed has to be cached to get 'new' items.");
				   
				bool uselink = execmodel.SelectStatement.ParseBoolFlag(context.GetInput("uselink"), 'ɐ', 612);

				FeedCache ca = new FeedCache(feedpath, (String) feed);
				ca.FileName = context.MapPath((String) i);
				ca.CacheMode = FeedCache.ModeFile;
				// The values all and new pick the cache state. Any other push value leaves the
				// state the FeedCache was built with.
				if ("all".Equals(push)) {
					ca.State = FeedCache.StateDefault;
				}
				else if ("new".Equals(push)) {
					ca.State = FeedCache.StateIdle;
				}
				
				// Merge fills the cache from the request source. The code then treats element 0 as
				// the feed itself and the remaining elements as its items.
				ca.Merge(ro);
				
				FeedElement result = ((AttributeItem) context.GetMetaItem()).GetNode();
				// Existing attributes on the meta item are removed first, so only the fetched
				// feed's values remain after the merge.
				result.RemoveAttribute("*");

				FeedElement _item = ca.GetItem(0);
				result.MergeChildren(_item, false);
				
				// Starts at 1 because element 0 was already merged into the meta item. Each pushed
				// item is the source's current node after the cached element is merged into it.
				for (int j = 1; j < ca.GetCount(); j++) {
					FeedElement item = ro.PeekSource();
					item.MergeChildren(ca.GetItem(j), false);
					context.PushItem();
				}
            
				object ecode = _item.GetValue("mirorel:ecode");
				IComparable emessage = _item.GetValue("mirorel:emessage");
				// Either value alone raises the error, and the missing one gets a default. The
				// check runs only after all items were pushed, so output may already exist when it
				// throws.
				if (ecode != null || emessage != null) {
					if (ecode == null)
						ecode = "feed:get";
					if (emessage == null)
						emessage = "Error in retrieving feed " + (String) feed;
					throw new MIRORELException(ecode as String, emessage as String);
				}
			}
			finally {
				// Restores the proxy settings even when the fetch or the error check throws.
				FeedOperationBase.RestoreProxySettings(context, _context);
			}
		}

		public Get() {}
	}
}
