/*
 * Collects all items of a feed, orders them by one or more attributes, and pushes them out in that
 * order. Exec calls the feed with this object as callback, and FireItem stores a copy of each item
 * in items. Exec then turns the sort and type inputs into the parallel arrays an ItemComparer
 * needs, insertion-sorts the stored items, and copies each one into the output item before pushing
 * it. Because sorting needs the complete list, no item is pushed until the feed call has returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.FeedOps
{
public partial class Sort : FeedOperationBase, MIRORELOperation, MIRORELCallback
{
    public string Info()
    {
        string info = @"
<mirorel:info desc='Sort the items of a feed based on a particular item element.'>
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
<input name=feed desc='The url of a feed to call and sort.' required='true' default=''/>
<input name=sort desc='List of attributes to sort by, use the prefix + for ascending sort and - for descending. for e.g (+rss:pubdate, -rss:title) would sort by pudate ascending and title descending.' required='true' default='rss:title'/>
<input name=type desc='The type of the sort:  text, date, textnocase, or numeric for e.g. date, text.' values='date, text, numeric' default='text'/>
<output name='*:*' desc='Attributes from the feeds specified.'/>
</mirorel:info>
        ";
        return (info);
    }

    public void Exec(MIRORELContext ctx)
    {
        // Set first because FireItem uses Context to create the copies it stores.
        Context = ctx;
        if (Utilities2.IsDisabled())
        {
            Utilities2.CheckGaeUnsupported(ctx, null);
        }
        Object context = null;
        try
        {
            string[] feeds = new string[1];
            feeds[0] = ctx.GetInput("feed");
            if ("true".Equals(ctx.GetInput("nolocal")))
            {
                FeedOperationBase.RequireRemoteFeeds(feeds);
            }

            FeedOperationBase.ApplyFeedAuth(ctx);
            ((OperationContext) ctx).Call(ctx.GetInput("feed"), ctx.CreateItem(), this);
            context = FeedOperationBase.SwapProxySettings(ctx);

            // Both lists are split on spaces and commas, so "+rss:pubdate, -rss:title" yields two
            // sort keys.
            ObjectStack2 sort = Utilities2.SplitWords(ctx.GetInput("sort"), " ,");
            ObjectStack2 def = Utilities2.SplitWords(ctx.GetInput("type"), " ,");

            string[] sort1 = new string[sort.GetCount()];
            bool[] asc = new bool[sort.GetCount()];
            int[] defs = new int[sort.GetCount()];

            // Each key defaults to ascending Text. A leading '-' makes it descending, a leading
            // '+' keeps it ascending, and either sign is removed from the attribute name.
            for (int i = 0; i < sort.GetCount(); ++i)
            {
                bool dir = true;
                int type = ItemComparer.Text;
                Object sel = (string) sort.GetAt(i);
                if ((ColumnVisitor.ReadCharAt((string) sel, 0, '\u026E', '\u0201') == '-'))
                {
                    dir = false;
                    sel = ByteConverter.SubstringFrom((string) sel, 1);
                }
                else
                {
                    if ((ColumnVisitor.ReadCharAt((string) sel, 0, '\u00C2', '\u00AD') == '+'))
                    {
                        dir = true;
                        sel = ByteConverter.SubstringFrom((string) sel, 1);
                    }
                }

                // Types pair with keys by position. A key with no matching type entry, or with an
                // unrecognised type word, stays Text. Example: sort "-rss:pubdate rss:title" with
                // type "date" gives rss:pubdate descending as Date and rss:title ascending as
                // Text.
                if (def.GetCount() > i)
                {
                    Object definition = (string) def.GetAt(i);
                    if ("date".Equals(MelmeTro.includes.infoModal_rst.GetPathPart((string) definition, 1020, 971)))
                    {
                        type = ItemComparer.Date;
                    }
                    else
                    {
                        if ("numeric".Equals(MelmeTro.includes.infoModal_rst.GetPathPart((string) definition, 222, 233)))
                        {
                            type = ItemComparer.Numeric;
                        }
                        else
                        {
                            if ("textnocase".Equals(MelmeTro.includes.infoModal_rst.GetPathPart((string) definition, 882, 837)))
                            {
                                type = ItemComparer.TextNoCase;
                            }
                        }
                    }
                }

                sort1[i] = (string) sel;
                asc[i] = dir;
                defs[i] = type;
            }

            // InsertionSort reorders items using the comparer, and the resulting order is the
            // order in which items are pushed.
            Object sc = new ItemComparer(sort1, asc, defs);
            items.InsertionSort((ItemComparer) sc);

            // The single output item is refilled by CopyFrom from each sorted item before PushItem
            // emits it.
            for (int i = 0; i < items.CountItems(); ++i)
            {
                Object o = (MIRORELItem) items.GetItem(i);
                ctx.GetOutputItem().CopyFrom((MIRORELItem) o);
                ctx.PushItem();
            }


        }
        finally
        {
            FeedOperationBase.RestoreProxySettings(ctx, context as RequestSettings);
        }
    }

    public void FireItem(MIRORELItem item)
    {
        // A fresh item from the context is filled by CopyFrom, so the stored entry is a different
        // object from the one the feed passed in.
        Object i = Context.CreateItem();
        ((MIRORELItem) i).CopyFrom(item);
        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(items, (MIRORELItem) i, 508, '\u01EA');
    }

    /// <summary>
    /// Holds every item the feed fired, in arrival order until InsertionSort runs.
    /// </summary>
    private SortableList items = new SortableList();
}
}
