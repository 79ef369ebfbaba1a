/*
 * Returns only the items found in every listed feed. Exec registers per-feed credentials and proxy
 * settings, records the feed URLs, checks them when nolocal is "true", and runs feedUnion with
 * this object as the callback; the proxy snapshot is restored in finally even if the call throws.
 * FireItem then receives each union item and pushes the current output only when the item's
 * feed:source values include every recorded URL.
 */
using System;
using MelmeTro;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace MelmeTro.FeedOps
{
	public class Common : Asn1Codec.FeedOperationBase, MIRORELOperation, MIRORELCallback
	{
		public string Info()
		{
			var f = "<mirorel:info desc='Gets the items that exist in all the feeds, or in other words the intersection of the feeds specified.'><ns prefix='feed' name='http://www.melmetro.com/ns?BeldeVio/v2/'/><input name=user# desc='The user requesting authentication.'/><input name=password# desc='The password to use for authentication.'/><input name=auth# desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=http_headers# desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed# desc='The urls of the feeds to compare.' required=true/><input name=filter desc='List of attributes used to determine commonality. for e.g. cust:name, cust:email' default='rss:guid' /><output name='feed:source#' desc='The source feeds of the item.' /><output name='feed:title' desc='The title of the feed that the item belongs to. Note this is the channel title.'/><output name='feed:description' desc='The description of the feed that the item belongs to. Note this is the channel description.'/><output name='feed:link' desc='The link of the feed that the item belongs to. Note this is the channel link.'/><output name='feed:count' desc='The number of repetitions of this item.' /><output name='*:*' desc='Attributes from the feeds specified.'/></mirorel:info>";
			return (object) f as string;
		}
		public void Exec(MIRORELContext af)
		{
			if( Asn1Codec.Utilities2.IsDisabled() )
			{
				Asn1Codec.Utilities2.CheckGaeUnsupported(af, null);
			}
			this.Context = af;
			Asn1Codec.RequestSettings j = null;
			try
			{
				Asn1Codec.FeedOperationBase.ApplyFeedAuth(af);
				j = Asn1Codec.FeedOperationBase.SwapProxySettings(af);
				// Filled before the call because FireItem compares against these URLs for every
				// item it receives.
				feedUrls = new string[af.GetInputCount("feed")];
				for(int k = 0; k < feedUrls.Length; k++)
				{
					feedUrls[k] = af.GetInput("feed", k);
				}
				// String == compares by value against exactly "true", so "TRUE" or "True" does not
				// enable the check.
				if("true" == af.GetInput("nolocal"))
				{
					Asn1Codec.FeedOperationBase.RequireRemoteFeeds(feedUrls);
				}
				((Asn1Codec.OperationContext) af).Call("feedUnion", af.GetInputItem(), this);
			}
			finally
			{
				Asn1Codec.FeedOperationBase.RestoreProxySettings(af, j);
			}
		}
		public void FireItem(MIRORELItem c)
		{
			// Each feed URL must equal one feed:source value exactly. Example: feeds A and B, item
			// sources [A]; for B the inner loop runs to the end, f equals the count, and the
			// method returns without pushing.
			for(int d = 0; d < feedUrls.Length; d++)
			{
				IEquatable<string> j;
				int f;
				for(f = 0; f < c.GetAttrCount("feed:source"); f++)
				{
					j = c.GetAttr("feed:source", f);
					if((j as string == feedUrls[d]))
					{
						break;
					}
				}
				// The inner loop only ends with f equal to the count when no source matched this
				// URL.
				if((f == c.GetAttrCount("feed:source")))
				{
					return;
				}
			}
			// Pushes the context's current output item; c itself is not passed along here.
			Context.PushItem();
		}
		private string[] feedUrls = null;
	}
}
