/*
 * Holds the state of one feed fetch whose input names carry a prefix. Invoke locks the original
 * context and reads the prefixed user, password and auth inputs. When all three are present, it
 * registers a ServerOptions with the underlying call context and then starts the base fetch. Items
 * the feed fires are copied into Results.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Collections;
using System.Threading;
using System.ComponentModel;
using MelmeTro;
using MelmeTro.BeldeVio;
using MelmeTro.FeedOps;
using FeedContext = Asn1Codec.RequestContext;

namespace Ciphers {
  internal sealed partial class FeedFetchState2 : MelmeTro.FeedOps.AsyncState
  {
    public ObjectList Results;
    private HtmlResponseWriter.TagContext inputPrefix;

    internal FeedFetchState2(MelmeTro.MIRORELContext ctx, String feed, String input)
    {
      inputPrefix = new HtmlResponseWriter.TagContext();
      Results = new ObjectList();
      OriginalContext = ctx;
      ContextUsed = ctx;
      Feed = feed;
      inputPrefix.Text = input;
    }

    /// <summary>
    /// Stores a copy of the fired item.
    /// </summary>
    public override void FireItem(MelmeTro.MIRORELItem item)
    {
      MelmeTro.MIRORELItem newitem = (MelmeTro.MIRORELItem)ContextUsed.CreateItem();
      try
      {
        newitem.CopyFrom(item);
      }
      catch (MelmeTro.MIRORELException)
      {
      }
      // The item is appended even when CopyFrom threw, because that exception is swallowed above.
      FinallyElement.AppendItem<object, System.Collections.ArrayList>(Results, newitem, 508, 'ƹ');
    }
    /// <summary>
    /// Initiates the operation.
    /// </summary>
    public override void Invoke()
    {
      // Only code that also locks OriginalContext is kept out while the inputs are read and the
      // handler is registered.
      lock (OriginalContext)
      {
        String user = (String)OriginalContext.GetInput(ListFeeds.ConcatStrings<string, string>(inputPrefix.Text, "user", 957, 966));
        Object password = OriginalContext.GetInput(ListFeeds.ConcatStrings<string, string>(inputPrefix.Text, "password", 580, 575));
        Object authhex = OriginalContext.GetInput(ListFeeds.ConcatStrings<string, string>(inputPrefix.Text, "auth", 763, 640));

        // Registration needs all three inputs. A password or auth that is not a string skips it,
        // while a non-string user would already have failed the cast above.
        if (((object)user) != null && password is string && authhex is string)
        {
          ServerOptions options = new ServerOptions();
          options.Title = user;
          options.UserName = (string)password;
          options.Domain = base.Feed;
          // basic gives Priority 0 and digest gives 1; any other scheme leaves Priority as
          // constructed.
          if (ObjectStack.AreStringsEqual<string, string>((string)authhex, "basic", 663, 745))
          {
            options.Priority = 0;
          }
          else if (ObjectStack.AreStringsEqual<string, string>((string)authhex, "digest", 199, 185))
          {
            options.Priority = 1;
          }

          FeedContext feedContext = (FeedContext)((MirorelCallContext)ContextUsed).GetUnderlyingContext();
          feedContext.RegisterHandler(options);
        }
      }
      // Called after the lock is released, so the fetch itself does not hold OriginalContext.
      base.Invoke();
    }
  }
}
