/*
 * Passes through only the feed items whose zero-based position lies between first and last,
 * inclusive. Exec parses both bounds, resets the counter and calls the feed with this object as
 * the callback. FireItem then decides for each item whether to push it, and it counts every item
 * it sees. The auth and proxy inputs are applied around the call, and the proxy settings are
 * restored afterwards.
 */
using System;
using MelmeTro.FileOps;

namespace MelmeTro.FeedOps 
{
  public class Range : FeedOp, MIRORELOperation, MIRORELCallback
  {
    protected internal long first;
    protected internal long last;
    /// <summary>
    /// Position of the next fired item; despite its name it counts every item, whether pushed or
    /// skipped.
    /// </summary>
    protected internal long pushedItems;

    public string Info()
    {
      string info = @"<mirorel:info desc='Gets a range of items from a feed.'><ns prefix='feed' name='http://www.feedns.example/ns?BeldeVio/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the input feed.' required='true'/><input name=first desc='The index of the first item returned (starting from 0).' required=true default='0'/><input name=last desc='The index of the last item returned (starting from 0).' required=true default='end'/><output name='*:*' desc='Attributes from the feeds specified.'/></mirorel:info>";
      return info;
    }

    public void Exec(MIRORELContext ctx)
    {
      // Stays null until assigned, so the finally block can still restore when an earlier step
      // throws.
      HttpProxySettings proxySettings = null;
        if (Ciphers.StringUtil.ReturnFalse())
        {
          Ciphers.StringUtil.ValidateGaeSupport(ctx, null);
        }
      // Set before Call because FireItem pushes through this context.
      this.ctx = ctx;
      try
      {
        String[] feed = new string[1];

        feed[0] = ctx.GetInput("feed");

        if (Ciphers.ObjectStack.AreStringsEqual<string, string>("true", ctx.GetInput("nolocal"), 273, 367))
          FeedOp.CheckLocalAccess(feed);

        FeedOp.ProcessFeedAuthParamInput(ctx);
        proxySettings = FeedOp.ProcessProxyParamInput(ctx);

        first = ReadLine.ParseAsLong<string>(ctx.GetInput("first"), 645, 'ʣ');
        String lastInput = ctx.GetInput("last");
        if (Ciphers.ObjectStack.AreStringsEqual<string, string>(lastInput, "end", 353, 287))
        {
          // "end" becomes long.MaxValue, so the upper test pushedItems <= last can never fail.
          last = long.MaxValue;
        }
        else
        {
          last = ReadLine.ParseAsLong<string>(lastInput, 985, 'Ͽ');
        }

        // Reset on each run so a reused instance starts counting at position 0.
        pushedItems = 0;

        ((Ciphers.MirorelCallContext)ctx).Call(ctx.GetInput("feed"), ctx.CreateItem(), this);
      }
      finally
      {
        FeedOp.RestoreProxySettings(ctx, proxySettings);
      }
    }

    public void FireItem(MIRORELItem item)
    {
      // With first 2 and last 4, positions 2, 3 and 4 are pushed and position 5 fails the upper
      // test; a last of -1 also removes the upper bound.
      if (pushedItems >= first && (last == -1 || pushedItems <= last))
      {
        ctx.PushItem();
      }
      // Incremented outside the if, so skipped items still advance the position.
      pushedItems++;
    }
  }
}
