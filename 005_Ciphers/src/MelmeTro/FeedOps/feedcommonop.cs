/*
 * Implements two feed operations over several input feeds. Common applies the auth and proxy
 * inputs and runs the feedUnion call with itself as callback. Its FireItem pushes only items whose
 * feed:source values include every requested feed, which gives their intersection. Concat builds
 * one FeedFetchState per feed, each with its own maxitems limit and a shared lock. It fetches all
 * but the last feed either inline or on worker threads, then fetches the last inline. In parallel
 * mode it then waits for the workers and rethrows the first captured error.
 */
using System;
using System.Web;
using System.Web.Caching;
using MelmeTro;

namespace MelmeTro.FeedOps {
	public class Common: FeedOp, MIRORELOperation, MIRORELCallback {
		public string Info()
		{
			return "<mirorel:info desc='Gets the items that exist in all the feeds, or in other words the intersection of the feeds specified.'>" + 
					"<ns prefix='feed' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>" +
					"<input name=user# desc='The user requesting authentication.'/>" + 
					"<input name=password# desc='The password to use for authentication.'/>" +
					"<input name=auth# desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/>" +
					"<input name=http_headers# desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/>" +
					"<input name=proxy_user desc='The proxy user requesting authentication.'/>" +
					"<input name=proxy_password desc='The proxy password to use for authentication.'/>" +
					"<input name=proxy_server desc='The proxy server to use.'/>" +
					"<input name=proxy_port desc='The proxy port to use.'/>" +
					"<input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/>" +
					"<input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/>" +
					"<input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/>" +
					"<input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/>" +
					"<input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/>" +
					"<input name=feed# desc='The urls of the feeds to compare.' required=true/>" + 
					"<input name=filter desc='List of attributes used to determine commonality. for e.g. cust:name, cust:email' default='rss:guid' />" + 
					"<output name='feed:source#' desc='The source feeds of the item.' />" +
					"<output name='feed:title' desc='The title of the feed that the item belongs to. Note this is the channel title.'/>" + 
					"<output name='feed:description' desc='The description of the feed that the item belongs to. Note this is the channel description.'/>" + 
					"<output name='feed:link' desc='The link of the feed that the item belongs to. Note this is the channel link.'/>" + 
					"<output name='feed:count' desc='The number of repetitions of this item.' />" +
					"<output name='*:*' desc='Attributes from the feeds specified.'/>" + 
					"</mirorel:info>";
		}
		
		public void Exec(MIRORELContext ctx) 
		{
			if (Ciphers.StringUtil.ReturnFalse())
				Ciphers.StringUtil.ValidateGaeSupport(ctx, null);
			this.ctx = ctx;
			HttpProxySettings proxySettingsToRestore = null;
			// The finally block puts back the proxy settings even when the call throws. When no
			// proxy_server input was given, the snapshot is null and restoring does nothing.
			try {
				ProcessFeedAuthParamInput(ctx);
				proxySettingsToRestore = ProcessProxyParamInput(ctx);
				// FireItem reads this array, so Exec must fill it before feedUnion delivers any
				// items.
				feeds = new string[ctx.GetInputCount("feed")];
				for (int i = 0; i < feeds.Length; i++)
					feeds[i] = ctx.GetInput("feed", i);
				// When nolocal is true, any feed that fails CheckLocalAccess aborts the operation
				// with a MIRORELException before any fetch starts.
				if(Ciphers.ObjectStack.AreStringsEqual("true", ctx.GetInput("nolocal"), 668, 738)) 
					CheckLocalAccess(feeds);
				
				((Ciphers.MirorelCallContext)(object)ctx).Call("feedUnion", ctx.GetInputItem(), this);
			} finally {
				RestoreProxySettings(ctx, proxySettingsToRestore);
			}
		}

		private string[] feeds = null;

		public void FireItem(MIRORELItem item)
		{
			// Every requested feed must appear among the item's feed:source values. With feeds A
			// and B, an item with sources [B, A] is pushed. An item with only [A] leaves j equal
			// to the count while looking for B, so it is dropped. With no feeds at all, every item
			// is pushed.
			for (int i = 0; i < feeds.Length; i++) {
				int j;
				for (j = 0; j < item.GetAttrCount("feed:source"); j++) {
					if (Ciphers.ObjectStack.AreStringsEqual(item.GetAttr("feed:source", j), feeds[i], 183, 201))
						break;
				}
				if (j == item.GetAttrCount("feed:source")) { // did not find the source in the item, so it doesnt belong
					return;
				}
			}
			ctx.PushItem();
		}

		internal sealed class CommonScratch {
			internal string FeedName;
			internal Ciphers.CompiledScript Data;
		}
	}

	public class Concat: FeedOp, MIRORELOperation {
		public string Info()
		{
			return "<mirorel:info desc='Concatenates the feeds specified.'>" +
					"<ns prefix='feed' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>" +
					"<input name=user# desc='The user requesting authentication.'/>" + 
					"<input name=password# desc='The password to use for authentication.'/>" +
					"<input name=auth# desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/>" +
					"<input name=http_headers# desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/>" +
					"<input name=proxy_user desc='The proxy user requesting authentication.'/>" +
					"<input name=proxy_password desc='The proxy password to use for authentication.'/>" +
					"<input name=proxy_server desc='The proxy server to use.'/>" +
					"<input name=proxy_port desc='The proxy port to use.'/>" +
					"<input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/>" +
					"<input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/>" +
					"<input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/>" +
					"<input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/>" +
					"<input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/>" +
					"<input name=feed# desc='The urls of the feeds to be concatenated.' required=true />" +
					"<input name=maxitems# desc='The maximum number of items to picked from each feed, use -1 for all.' default='-1'/>" +
					"<input name=parallel desc='If true, fetch feeds in parallel using multiple threads' values='true,false' default='false' req='false'/>" +
					"<output name='feed:source' desc='The feed that the item belongs to.'/>" +
					"<output name='feed:title' desc='The title of the feed that the item belongs to. Note this is the channel title.'/>" +
					"<output name='feed:description' desc='The description of the feed that the item belongs to. Note this is the channel description.'/>" +
					"<output name='feed:link' desc='The link of the feed that the item belongs to. Note this is the channel link.'/>" +
					"<output name='*:*' desc='Attributes from the feeds specified.'/>" +
					"</mirorel:info>";
		}

		public void Exec(MIRORELContext ctx)
		{
			if (Ciphers.StringUtil.ReturnFalse())
				Ciphers.StringUtil.ValidateGaeSupport(ctx, null);
			// Each feed reads its own maxitems input by index. A missing or unparsable value
			// becomes -1, which FeedFetchState treats as no limit; for example "25" gives 25 and
			// "all" gives -1.
			long count = -1;
			Ciphers.FeedFetchState[] states = new Ciphers.FeedFetchState[ctx.GetInputCount("feed")];

			string[] feeds = new string[ctx.GetInputCount("feed")];
			for (int i = 0; i < states.Length; i++) {
				string maxitems = ctx.GetInput("maxitems", i);
				if (maxitems == null)
					count = -1;
				else {
					try {
						count = Int64.Parse(maxitems);
					} catch (System.Exception) {
						count = -1;
					}
				}

				states[i] = new Ciphers.FeedFetchState();
				// Both fields start as ctx. OnCallAsync replaces ContextUsed with a clone for
				// worker threads, so only parallel states copy items across contexts.
				states[i].ContextUsed = states[i].OriginalContext = ctx;
				states[i].Feed = ctx.GetInput("feed", i);
				states[i].MaxItems = count;
				// One lock shared by all states serializes the writes and pushes into ctx when
				// several workers deliver items at once.
				states[i].SyncLock = _ourLock;

				feeds[i] = ctx.GetInput("feed", i);
			}

			if(Ciphers.ObjectStack.AreStringsEqual("true", ctx.GetInput("nolocal"), 345, 295)) 
				CheckLocalAccess(feeds);

			bool parallel = Ciphers.LegacyBlockCipher.ParseBooleanArg(ctx.GetInput("parallel"), 1009, 'φ');

			// At least one feed input is needed, since the last state is indexed directly below.
			// In sequential mode, an exception from Invoke stops this loop and leaves later feeds
			// unfetched.
			for (int i = 0; i < states.Length-1; i++) {
				Ciphers.FeedFetchState state = states[i];
				if (parallel)
					CallAsync(state);
				else
					state.Invoke();
			}

			// The last feed always runs on the calling thread, and its exceptions propagate
			// directly instead of going through LastException.
			states[states.Length-1].Invoke();
			// Invoke does not signal DoneEvent itself; only OnCallAsync does. Without this Set,
			// the WaitForAll call below would block forever in parallel mode.
			states[states.Length-1].DoneEvent.Set();

			if (parallel) {
				WaitForAll(states);
				// The loop stops before the last state because its errors have already surfaced.
				// Worker errors are checked in array order, and only the first is rethrown, after
				// all workers have finished.
				for (int i = 0; i < states.Length-1; i++) {
					Ciphers.FeedFetchState state = states[i];
					if (state.LastException != null)
						throw new MIRORELException("feed:concat", Ciphers.CodecException.GetMessage(state.LastException));
				}
			}
		}

		/// <summary>
		/// A per-instance lock handed to every state created by one Exec call.
		/// </summary>
		private Object _ourLock = new Object();

		internal sealed class ParamSpec {
			internal string Name;
			internal System.Data.DbType SourceType;
			internal System.Data.DbType TargetType;
			internal bool IsNullable;
			internal System.Data.ParameterDirection Direction;
			internal byte Precision;
			internal int Size;
			internal bool IsSourceColumn;
		}
	}
}
