/*
 * Passes through a contiguous, zero-based slice of a feed's items. Exec applies the local-feed
 * restriction, authentication and proxy settings, then parses the first and last inputs into
 * FirstIndex and LastIndex. It resets CurrentIndex and calls the feed with this object as the
 * callback. The feed invokes FireItem once per item; FireItem counts items and pushes only those
 * whose index falls inside the inclusive bounds. Proxy settings are restored in the finally block
 * even if the call fails.
 */
using System;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.FeedOps
{
public partial class Range : FeedOperationBase, MIRORELOperation, MIRORELCallback
{
    /// <summary>
    /// Both bounds are inclusive. A LastIndex of long.MaxValue (input "end") or -1 means no upper
    /// limit.
    /// </summary>
    protected internal long FirstIndex = 0;
    protected internal long LastIndex = 0;
    protected internal long CurrentIndex = 0;

    /// <summary>
    /// Returns the operation's descriptor, which lists its accepted inputs and declares first and
    /// last as zero-based.
    /// </summary>
    public string Info()
    {
        string info = @"
<mirorel:info desc='Gets a range of items from a feed.'>
<ns prefix='feed' name='http://www.feedops.example/ns?BeldeVio/v2/'/>
<input name=user desc='The user requesting authentication.'/>
<input name=password desc='The password to use for authentication.'/>
<input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/>
<input name=authtoken desc='The authentication token to use for authentication.'/>
<input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/>
<input name=proxy_user desc='The proxy user requesting authentication.'/>
<input name=proxy_password desc='The proxy password to use for authentication.'/>
<input name=proxy_server desc='The proxy server to use.'/>
<input name=proxy_port desc='The proxy port to use.'/>
<input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/>
<input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/>
<input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/>
<input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/>
<input name=feed desc='The url of the input feed.' required='true'/>
<input name=first desc='The index of the first item returned (starting from 0).' required=true default='0'/>
<input name=last desc='The index of the last item returned (starting from 0).' required=true default='end'/>
<output name='*:*' desc='Attributes from the feeds specified.'/>
</mirorel:info>
            ";
        return (info);
    }

    public void Exec(MIRORELContext ctx)
    {
        // Holds whatever SwapProxySettings returned. If an earlier step throws it stays null, and
        // RestoreProxySettings then receives null.
        object context = null;
        if (Utilities2.IsDisabled())
        {
            Utilities2.CheckGaeUnsupported(ctx, null);
        }
        Context = ctx;

        try {
            string[] feeds = new string[1];
            feeds[0] = ctx.GetInput("feed");
            if ("true".Equals(ctx.GetInput("nolocal")))
            {
                FeedOperationBase.RequireRemoteFeeds(feeds);
            }

            FeedOperationBase.ApplyFeedAuth(ctx);
            context = FeedOperationBase.SwapProxySettings(ctx);

            // Unlike last, first has no "end" keyword and is always parsed as a number.
            FirstIndex = NamespaceParser.ParseLong(ctx.GetInput("first"));
            Object last = ctx.GetInput("last");
            if ("end".Equals(last))
            {
                LastIndex = long.MaxValue;
            }
            else
            {
                LastIndex = NamespaceParser.ParseLong((string) last);
            }
            // Reset before the feed call, so a reused instance counts from zero again.
            CurrentIndex = 0;

            ((OperationContext) ctx).Call(ctx.GetInput("feed"), ctx.CreateItem(), this);
        }
        finally
        {
            FeedOperationBase.RestoreProxySettings(ctx, context as RequestSettings);
        }
    }

    public void FireItem(MIRORELItem item)
    {
        // Example: first=2 and last=4 over seven items pushes indexes 2, 3 and 4; with last="end"
        // it pushes 2 through 6. The counter advances for every item, whether pushed or not.
        if (CurrentIndex >= FirstIndex && (LastIndex == -1 || CurrentIndex <= LastIndex))
        {
            Context.PushItem();
        }
        ++CurrentIndex;
    }
}
}
