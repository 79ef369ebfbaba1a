/*
 * Emits a feed's items in random order. Exec stores the context, applies the auth and proxy
 * inputs, and calls the feed with this object as the callback, so each fired item reaches FireItem
 * and a copy is buffered in feeditems. After Call returns, Exec repeatedly draws a random index
 * into the shrinking buffer. It copies that item into the output item, removes it and pushes it,
 * and finally restores the proxy settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using MelmeTro;

namespace MelmeTro.FeedOps 
{
  public class Random : FeedOp, MIRORELOperation, MIRORELCallback
  {
    /// <summary>
    /// FireItem fills this buffer during Call, and the loop in Exec drains it; the whole feed is
    /// held before the first draw.
    /// </summary>
    internal Ciphers.ItemList feeditems = new Ciphers.ItemList();
    private System.Random rand = new System.Random();

    public string Info()
    {
      string info = @"<mirorel:info desc='Returns the items of a feed in a random order.'><ns prefix='feed' name='http://www.feedns.example/ns?BeldeVio/v2/'/><input name=user desc='The user requesting authentication.'/><input name=password desc='The password to use for authentication.'/><input name=auth desc='The authentication scheme to use.' values='BASIC,DIGEST,NTLM'/><input name=authtoken desc='The authentication token to use for authentication.'/><input name=http_headers desc='Other headers to be used with an HTTP request. Separate multiple headers with CRLF.'/><input name=proxy_user desc='The proxy user requesting authentication.'/><input name=proxy_password desc='The proxy password to use for authentication.'/><input name=proxy_server desc='The proxy server to use.'/><input name=proxy_port desc='The proxy port to use.'/><input name=proxy_auto desc='If the proxy settings should automatically be detected from the system.' values='TRUE,FALSE'/><input name=proxy_authscheme desc='The authscheme to be used to authenticate with the proxy.' values='BASIC,DIGEST,NTLM'/><input name=proxy_ssl desc='If SSL should be used while connecting to the proxy.' values='AUTO,ALWAYS,NEVER,TUNNEL'/><input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/><input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/><input name=feed desc='The url of the input feed.' required='true'/><output name='*:*' desc='Attributes from the feeds specified.'/></mirorel:info>";

      return info;
    }

    public void Exec(MIRORELContext ctx)
    {
      // FireItem creates its copies through ctx, so ctx must be set before Call.
      this.ctx = ctx;

      if (Ciphers.StringUtil.ReturnFalse())
      {
        Ciphers.StringUtil.ValidateGaeSupport(ctx, null);
      }

      // Starts as null so the finally block can run even when proxy processing throws before this
      // is assigned.
      HttpProxySettings proxySettings = null;
      try
      {
        String[] feed = new string[1];

        FeedOp.ProcessFeedAuthParamInput(ctx);
        proxySettings = FeedOp.ProcessProxyParamInput(ctx);

        feed[0] = ctx.GetInput("feed");

        if (Ciphers.ObjectStack.AreStringsEqual<string, string>("true", ctx.GetInput("nolocal"), 301, 339))
          FeedOp.CheckLocalAccess(feed);

        ((Ciphers.MirorelCallContext)ctx).Call(ctx.GetInput("feed"), ctx.CreateItem(), this);

        // The count is read once because each pass removes one item; with 5 items the loop runs 5
        // times while the list shrinks from 5 to 0.
        int size = Ciphers.Adler32.GetListCount<System.Collections.ArrayList>(feeditems, 639, 515);
        for (int i = 0; i < size; i++)
        {
          // The upper bound is taken from the current list size, so with 3 items left
          // the index is drawn against 3.
          int index = Ciphers.RandomPicker.NextIndex<System.Random>(rand, Ciphers.Adler32.GetListCount<System.Collections.ArrayList>(feeditems, 639, 515), 'Ⱥ', 571);
          MIRORELItem item = (MIRORELItem)feeditems[index];
          // The chosen item's data goes into the context's output item, which PushItem then emits.
          ctx.GetOutputItem().CopyFrom(item);
          // Removing the item keeps it from being drawn again and lowers the bound for the next
          // draw.
          feeditems.Remove(item);
          ctx.PushItem();
        }
      }
      finally
      {
        // Runs whether or not the fetch or the shuffle loop throws.
        FeedOp.RestoreProxySettings(ctx, proxySettings);
      }
    }

    public void FireItem(MIRORELItem item)
    {
      // A new item from this operation's context receives the fired item's data before it is
      // buffered.
      MIRORELItem newitem = ctx.CreateItem();
      newitem.CopyFrom(item);
      Ciphers.FinallyElement.AppendItem<object, System.Collections.ArrayList>(feeditems, newitem, 332, 'ĉ');
    }

    internal static string ReplaceText<T0, T1, T2>(T0 regex, T1 input, T2 replacement, char d, int e) where T0 : Regex where T1 : class where T2 : class
    {
      // Both arguments are cast with as, so a non-string becomes null, which Regex.Replace rejects
      // with ArgumentNullException.
      return regex.Replace(input as string, replacement as string);
    }
  }
}
