/*
 * Writes the items of a feed as RSS into a file, up to an optional limit, and reports the file
 * name, item count and size. Exec opens the file through the request's file.service, attaches an
 * RssWriter to the stream, applies auth and proxy settings, and calls the feed with this object as
 * callback. FireItem counts each item in __sent and hands it to the writer while the count is
 * within the limit held in sent. The finally block completes the writer, closes the stream and
 * restores proxy settings, in that order. I/O and operation failures are rewrapped as savefeed
 * errors.
 */
using System;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.FeedOps
{
public class Save : MIRORELOperation, MIRORELCallback
{
    public string Info()
    {
        string info = @"
<mirorel:info desc='Saves a feed to a file.'>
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
<input name=proxy_type desc='The type of firewall or proxy.' values='HTTP,TUNNEL,SOCKS4,SOCKS5' defaul='HTTP'/>
<input name='nolocal' desc='Prevent access to local feeds, operations, and files.' def='false' values='true, false'/>
<input name=feed desc='The url of the feed to save.' required=true/>
<input name=file desc='The file that the feed will be saved to.' required='true'/>
<input name=maxitems desc='Maximum number of items to save to the file.' default='-1'/>
<output name=file desc='The name of the file that the feed was saved to.'/>
<output name=items desc='The number of items saved in the file.'/>
<output name=size desc='The size of the file.'/>
</mirorel:info>
        ";
        return (info);
    }

    public void Exec(MIRORELContext ctx)
    {
        Object myout = null;
        if (Utilities2.IsDisabled())
        {
            // When Utilities2.IsDisabled is true, the operation stops with an exception before
            // reading any input.
            throw new MIRORELException("", "Oops! This operation doesn't work in GAE platform.");
        }
        string file = ctx.GetInput("file");
        Object context = null;
        doc = ((OperationContext) ctx).GetSource();
        try
        {
            string[] feeds = new string[1];
            feeds[0] = ctx.GetInput("feed");
            if ("true".Equals(ctx.GetInput("nolocal")))
            {
                FeedOperationBase.RequireRemoteFeeds(feeds);
            }
            // A missing or non-numeric maxitems is swallowed and becomes -1, which means no limit.
            sent = -1;
            try
            {
                sent = NamespaceParser.ParseLong(ctx.GetInput("maxitems"));
            }
            catch (Exception ex)
            {
                sent = -1;
            }
            MIRORELFileService service = (MIRORELFileService) doc.GetService("file.service");
            // The file is opened before the feed call. If OpenWrite throws, myout stays null and
            // the finally block skips the close.
            myout = (OutputStream) service.OpenWrite(file, "wf", true);

            FeedOperationBase.ApplyFeedAuth(ctx);
            context = FeedOperationBase.SwapProxySettings(ctx);

            // The writer targets the file stream, so each entry FireItem writes goes to the file.
            writer = new RssWriter();
            writer.responseStream = (OutputStream) myout;
            writer.SetResponseHeaders(doc);

            ((OperationContext) ctx).Call(ctx.GetInput("feed"), ctx.CreateItem(), this);

            ctx.GetOutputItem().ClearAttrs("mirorel");

            FileItem len = new FileItem(file);

            ctx.SetOutput("file", file);
            // Reports the smaller of the limit and the number of items fired: maxitems=5 with 8
            // feed items gives 5, while maxitems=-1 gives 8.
            ctx.SetOutput("items", "" + ((sent != -1 && sent < __sent)?sent:__sent) + "");
            ctx.SetOutput("size", "" + len.Size + "");
            ctx.PushItem("Feed " +ctx.GetInput("feed")+ " saved to file " +file, null);
        }
        catch (System.IO.IOException exc)
        {
            throw new MIRORELException("mirorel:savefeed", "Could not save the feed to the file '" + file + "' because of the following error." + MimeCodecException.GetExceptionText(exc));
        }
        catch (MIRORELException exc)
        {
            throw new MIRORELException("mirorel:savefeed", MimeCodecException.GetExceptionText(exc));
        }
        finally
        {
            // The writer is completed before the stream it writes to is closed. writer is still
            // null if the failure happened before it was created.
            if (writer != null)
            {
                writer.CompleteWriting(doc);
            }
            if (myout is OutputStream)
            {
                // A close failure is reported as a savefeed error. Because it is thrown from
                // finally, it replaces any exception already propagating.
                try
                {
                    ((OutputStream) myout).Close();
                }
                catch (System.IO.IOException exc)
                {
                    throw new MIRORELException("mirorel:savefeed", "Could not save the feed to the file '" + file + "' because of the following error." + MimeCodecException.GetExceptionText(exc));
                }
            }

            FeedOperationBase.RestoreProxySettings(ctx, context as RequestSettings);
        }
    }

    public void FireItem(MIRORELItem item)
    {
        // __sent is incremented before the check, so it counts from 1. With sent=2 the first two
        // items are written, and later items only raise the count.
        ++__sent;
        if (sent == -1 || sent >= __sent)
        {
            object newItem = ((AttributeItem) item).GetNode();
            writer.WriteEntry(doc, (FeedElement) newItem);
        }
    }

    /// <summary>
    /// __sent counts every fired item; sent is the parsed maxitems, with -1 meaning unlimited.
    /// </summary>
    private int __sent = 0;
    private long sent = -1;
    private RssWriter writer = null;
    private RequestContext doc = null;
}
}
