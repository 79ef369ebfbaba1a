/*
 * Fetches one feed and pushes its items back in random order. Exec sets Context before the call
 * because FireItem, which the call invokes for each fetched item, uses it to create the copies
 * kept in items. The shuffle then draws from that list. The proxy settings swapped in before the
 * fetch are restored in finally, also when the fetch or the output fails.
 */
using System;
using System.Collections;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.FeedOps {
	public partial class Random : FeedOperationBase,MIRORELOperation,MIRORELCallback {
	    
		///<summary>Returns the info of the operation.</summary>
		public String Info(){
			return ("<mirorel:info desc='Returns the items of a feed in a random order.'><ns prefix='feed' name='http://www.melmetro.com/ns?BeldeVio/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the input feed.' required='true'/><output name='*:*' desc='Attributes from the feeds specified.'/></mirorel:info>");
		}
		
		/// <summary>
		/// Filled by FireItem during the call and emptied by the shuffle.
		/// </summary>
		ArrayList items=new ArrayList();
		System.Random random=new System.Random();
		
		///<summary>Executes the operation.</summary>
		public void Exec(MIRORELContext ctx) {
			// Must be set before Call, because FireItem creates its copies from Context.
			this.Context=ctx;

			if (Utilities2.IsDisabled()) {
				Utilities2.CheckGaeUnsupported(ctx, null);
			}
			Object a = null;
			try {
				String[] l = new String[1];
				ApplyFeedAuth(ctx);
				a = SwapProxySettings(ctx);
				l[0] = ctx.GetInput("feed");
				// Only the exact string "true" turns on the local-feed check.
				if ("true".Equals(ctx.GetInput("nolocal"))) {
					RequireRemoteFeeds(l);
				}
				((OperationContext)ctx).Call(ctx.GetInput("feed"), ctx.CreateItem(), this);
				// The count is taken once because each pass removes one item: with 3 items the
				// indices come from Next(3), Next(2) and then Next(1), which is always 0.
				int d = items.Count;
				for (int i=0;i<d;i++) {
					int j=random.Next(items.Count);
					Object o =(MIRORELItem)items[j];
					ctx.GetOutputItem().CopyFrom((MIRORELItem)o);
					items.Remove(o);
					ctx.PushItem();
				}
			} finally {
				RestoreProxySettings(ctx, (RequestSettings)a);
			}
		}

		public void FireItem(MIRORELItem newitem) {
			Object newo=Context.CreateItem();
			((MIRORELItem)newo).CopyFrom(newitem);
			items.Add((MIRORELItem)newo);
		}
	}
}
