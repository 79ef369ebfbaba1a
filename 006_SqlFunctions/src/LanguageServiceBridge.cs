/*
 * Implements the language service by forwarding each call to the request context: output text goes
 * to the context stream, items, attribute formatters and output handlers are looked up by name,
 * and records or operation settings are attached to target paths.
 */
using System;

namespace SqlFunctions
{

internal sealed class LanguageServiceBridge : ILanguageService
{
    private RequestContext ctx = null;

    public LanguageServiceBridge(RequestContext bdg)
    {
        this.ctx = bdg;
    }

    public void SetContent(String log)
    {
        // Without a stream the text is dropped silently; with one it is converted to bytes and
        // flushed at once.
        if (ctx.GetStreamField() != null) {
            ctx.GetStreamField().Write(ByteConverter.ToBytes(log));
            ctx.GetStreamField().Flush();
        }
    }

    public Binding OpenDocument(String path)
    {
        Binding aux = null;
        AttributeItem ad = ctx.LookupItem(path);
        // Returns null when no item is found at path; otherwise the item is wrapped in an RssItem
        // marked open.
        if (ad != (AttributeItem)null) {
            RssItem jo = new RssItem(ad);
            jo.SetOpen(true);
            aux = jo;
        }
        return aux;
    }

    public String FormatAttribute(String name, String[] values, String[] args)
    {
        String output = "";

        // Unknown formatter or handler names yield an empty string rather than an error, as in
        // FormatItem below.
        RssFormatterBase tmp = ctx.FindItem(name);
        if (tmp != (RssFormatterBase)null) {
            output = tmp.Evaluate(values, args);
        }
        return output;
    }

    public String FormatItem(String name, Binding target, String[] args)
    {
        String output = "";

        IOutputHandler tmp1 = ctx.ResolveDocument(name);
        if (tmp1 != (IOutputHandler)null) {
            output = tmp1.FormatNested(target, args);
        }
        return output;
    }

    public String FormatFeed(String name, String feed, String[] args)
    {
        ContentProvider tp = ctx.GetWriter(name);
        throw new NamedException("Not_Implemented", "The formatting for a feed has not yet been implemented in the language service.");
    }

    public void WriteItem(String targetPath, Binding source)
    {
        // source must be an RssItem; its record is added as a parent of the item the context
        // returns for targetPath.
        AttributeItem attrs = ((RssItem)source).GetRecord();
        AttributeItem item  = ctx.GetOrCreateItem(targetPath);

        item.AddParent(attrs);
    }

		public void SetOperationInfo(String targetPath, string key, string value)
		{
				FilterChain aad = ctx.GetFilterChain();
				aad.SetAttribute(targetPath, key, value);
		}
}
}
