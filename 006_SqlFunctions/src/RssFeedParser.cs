/*
 * Reads RSS or Atom markup through a MarkupReader that calls back into this class, flattening each
 * finished item element into attributes on the context's PeekMeta item and passing it to the
 * context's current handler. OnStartElement detects the feed type from the first channel, feed or
 * entry element, setting the item and container names and the prefix. After each item the
 * attributes are cleared for the next one. A break, a handler error or an error element in the
 * feed stops all later items, and GetErrorCode and GetErrorMessage report what was recorded.
 */
using System;

namespace SqlFunctions
{

/**
 * <p>Parses RSS and Atom feeds and passes each item to the current handler
 * of the request context.</p>
 */
internal sealed class RssFeedParser : IMarkupHandler
{
    private String containerName;
    private RequestContext context;
    /// <summary>
    /// Element name marking an item, "item" for RSS or "entry" for Atom; while it is null, before
    /// detection, no end element counts as an item.
    /// </summary>
    private String itemElement;
    private MarkupReader reader;
    /// <summary>
    /// Holds EVDEFEN text by element name; it is cleared after each item is processed.
    /// </summary>
    private ExtraInfoMap evdefenValues = new ExtraInfoMap();
    private bool stopped = false;
    private String errorCode = null;
    private String errorMessage = null;
    public String NamespacePrefix = "rss:";
    /// <summary>
    /// -1 until detected, 1 for RSS, 2 for Atom; the Atom-only rules in AddElement test for 2.
    /// </summary>
    private int feedType = -1;
    private long itemCount = 0L;
    private long maxItems = -1L;
    public bool IsEnabled = true;

    internal RssFeedParser()
    {
        context = null;
        reader = new MarkupReader(this, this);
        reader.SetNamespaceAware(true);
    }

    internal RssFeedParser(RequestContext context)
    {
        this.context = context;
        reader = new MarkupReader(this, this);
        reader.SetNamespaceAware(true);
    }

    public void Feed(String text)
    {
        try
        {
            // Once the item cap is reached, an error is recorded or processing has stopped,
            // further text is ignored without parsing.
            if (!((maxItems == -1L || itemCount < maxItems) && errorCode == null && !this.stopped))
            {
                return;
            }
            reader.ParseString(text);
        }
        catch (ErrorFormatter e)
        {
            // Only ErrorFormatter failures are caught; they are recorded with the reader's line
            // number instead of thrown, so callers must check GetErrorCode.
            errorCode = "mirorel:parse";
            this.errorMessage = "Could not parse the incoming feed, error on line :" + reader.LineNumber + " Error: " + ErrorFormatter.Describe(e);
        }
    }

    public void ProcessChildren(AttributeItem item, XmlElementNode node)
    {
        ObjectList children = node.GetChildren();
        for (int i = 0; i < children.GetCount(); i++)
        {
            XmlElementNode child = (XmlElementNode)children.GetAt(i);
            this.AddElement("", item, child);
        }
    }

    public void ParseItem(AttributeItem item, String text)
    {
        try
        {
            MarkupReader itemReader = new MarkupReader(null, new Object());
            itemReader.SetNamespaceAware(true);
            itemReader.ParseString(text);
            XmlElementNode root = itemReader.SelectNode("/");
            // A root whose GetPrefix is "entry" switches this parser into Atom mode with no
            // container name, for later calls as well.
            if (root.GetPrefix().Equals("entry"))
            {
                feedType = 2;
                itemElement = "entry";
                containerName = "";
                this.NamespacePrefix = "atom:";
            }
            ProcessChildren(item, root);
        }
        catch (Exception)
        {
            // Any failure, including one raised while flattening, is replaced by this generic
            // feed-parser error.
            throw new NamedException("mirorel:feed_parser", "MelmeTro feed parser could not parse an item in the feed.");
        }
    }

    private void AddElement(String prefix, AttributeItem item, XmlElementNode node)
    {
        // A NamedException stops only this element; attributes already appended stay, and the
        // caller carries on with the next sibling.
        try
        {
            bool addValue = true;
            String childPrefix = "";
            bool addAttributes = true;
            String name = "";
            int colon = node.GetPrefix().IndexOf(':');
            // Top-level names are NamespacePrefix plus GetNamespaceUri, or GetPrefix itself when
            // it contains a colon, with the part before the colon registered through AddMapping.
            // Nested names are the parent's name, "_" and GetNamespaceUri, so under "atom:" values
            // author then name give atom:author and atom:author_name.
            if (prefix.Equals(""))
            {
                if (colon == -1)
                {
                    name = this.NamespacePrefix + node.GetNamespaceUri();
                }
                else
                {
                    name = node.GetPrefix();
                    String nsPrefix = StringUtil.Substring(name, 0, colon);
                    item.AddMapping(nsPrefix, node.GetLocalName());
                }
            }
            else
            {
                name = prefix + node.GetNamespaceUri();
            }
            String text = node.TextBuffer.ToString();
            childPrefix = name + "_";
            // Atom content_properties stores neither its value nor its attributes, and its
            // children are named as top-level elements because their prefix is empty.
            if (feedType == 2 && name.Equals("atom:content_properties"))
            {
                addValue = false;
                addAttributes = false;
                childPrefix = "";
            }
            // This first pass decides suppression before anything is written: Atom content of type
            // application/xml, or an Atom element with null="true" in any case, keeps its own text
            // and attributes out but still has its children processed.
            for (int i = 0; i < node.Attributes.GetCount(); i++)
            {
                XmlAttributeNode attr = (XmlAttributeNode)node.Attributes.PeekAt(i);
                String attrName = attr.LocalName;
                String attrValue = attr.Value;
                if (feedType == 2 && name.Equals("atom:content") && attrName.Equals("type") && attrValue.Equals("application/xml"))
                {
                    addValue = false;
                    addAttributes = false;
                }
                else if (feedType == 2 && StringUtil.EqualsIgnoreCase(attrName, "null") && StringUtil.EqualsIgnoreCase(attrValue, "true"))
                {
                    addValue = false;
                    addAttributes = false;
                }
            }
            for (int i = 0; addAttributes && i < node.Attributes.GetCount(); i++)
            {
                XmlAttributeNode attr = (XmlAttributeNode)node.Attributes.PeekAt(i);
                String attrName = attr.LocalName;
                String attrValue = attr.Value;
                if (attrName != null && attrValue != null)
                {
                    // Attributes are stored under name@attrName; pairs with a null name or value
                    // are skipped.
                    item.AppendAttr(name + "@" + attrName, attrValue);
                }
            }
            ObjectList children = node.GetChildren();
            if (children.GetCount() > 0)
            {
                for (int i = 0; i < children.GetCount(); i++)
                {
                    XmlElementNode child = (XmlElementNode)children.GetAt(i);
                    // Children are written before this element's own text, so a parent's value is
                    // appended after its descendants' attributes.
                    this.AddElement(childPrefix, item, child);
                }
            }
            if (addValue)
            {
                item.AppendAttr(name, text);
            }
        }
        catch (NamedException)
        {
        }
    }

    public void OnComment(String text)
    {
    }

    public void OnProcessingInstruction(String text)
    {
    }

    public void OnEndElement(String qName, String localName, String uri, bool isEmpty)
    {
        XmlElementNode node = reader.CurrentNode;
        // Item attributes go to whatever the context's PeekMeta returns when the element ends.
        AttributeItem item = context.PeekMeta();
        String name = node.GetNamespaceUri();
        String nsUri = node.GetLocalName();
        item.AddMapping("atom", "http://www.w3.org/2005/Atom/");
        if (name.Equals(itemElement))
        {
            // Items past the cap, an error or a stop are ignored entirely; itemCount counts only
            // items handed on, so with a cap of 3 the fourth item is dropped.
            if ((maxItems == -1L || itemCount < maxItems) && errorCode == null && !this.stopped)
            {
                itemCount++;
                ObjectList children = node.GetChildren();
                for (int i = 0; i < children.GetCount(); i++)
                {
                    XmlElementNode child = (XmlElementNode)children.GetAt(i);
                    this.AddElement("", item, child);
                }
                this.evdefenValues.Clear();
                try
                {
                    context.ProcessWithCurrentHandler(item);
                }
                catch (BreakOutsideLoopException)
                {
                    // A break from the handler ends processing for all later items without
                    // recording an error.
                    this.stopped = true;
                }
                catch (NamedException ex)
                {
                    // A handler error is recorded, and since errorCode is now set, later items are
                    // skipped.
                    errorCode = ex.GetCategory();
                    errorMessage = ex.GetMessage();
                }
                try
                {
                    // Clearing every attribute keeps one item's values out of the next; a
                    // NamedException from the clear is ignored.
                    item.ClearAttr("*");
                }
                catch (NamedException)
                {
                }
            }
        }
        else if (StringUtil.EqualsIgnoreCase(name, "ecode") && StringUtil.EqualsIgnoreCase(nsUri, "http://www.melmetro.com/ns?BeldeVio/v2/"))
        {
            // ecode and emessage elements in this namespace, compared without case, record an
            // error carried inside the feed; a code also stops later items.
            errorCode = node.TextBuffer.ToString();
        }
        else if (StringUtil.EqualsIgnoreCase(name, "emessage") && StringUtil.EqualsIgnoreCase(nsUri, "http://www.melmetro.com/ns?BeldeVio/v2/"))
        {
            errorMessage = node.TextBuffer.ToString();
        }
        else if (node.GetParent() != null && node.GetParent().GetNamespaceUri().Equals(containerName))
        {
            // Elements directly under the container go to the context's info item: info elements
            // through AddInfo, others flattened like item children.
            AttributeItem info = context.GetInfoItem();
            if (node.GetPrefix().Equals("info"))
            {
                this.AddInfo(info, node);
            }
            else
            {
                this.AddElement("", info, node);
            }
        }
    }

    private void AddInfo(AttributeItem item, XmlElementNode node)
    {
        for (int i = 0; i < node.Attributes.GetCount(); i++)
        {
            XmlAttributeNode attr = (XmlAttributeNode)node.Attributes.PeekAt(i);
            String attrName = attr.LocalName;
            String attrValue = attr.Value;
            // Each attribute of the info element is written with ReplaceAttr as
            // info:operation@attrName.
            item.ReplaceAttr("info:operation@" + attrName, attrValue);
        }
        ObjectList children = node.GetChildren();
        for (int i = 0; i < children.GetCount(); i++)
        {
            XmlElementNode child = (XmlElementNode)children.GetAt(i);
            // Only input, output and attr children are read, five attributes each with defaults,
            // so an input child without key yields info:input@key = false and without xs:type
            // yields info:input@xs:type = string.
            if (child.GetNamespaceUri().Equals("input") || child.GetNamespaceUri().Equals("output") || child.GetNamespaceUri().Equals("attr"))
            {
                ExtraInfoMap values = new ExtraInfoMap();
                String prefix = "info:" + child.GetNamespaceUri();
                CopyAttribute("name", child.Attributes, "", values, prefix);
                CopyAttribute("description", child.Attributes, "", values, prefix);
                CopyAttribute("default", child.Attributes, "", values, prefix);
                CopyAttribute("xs:type", child.Attributes, "string", values, prefix);
                CopyAttribute("key", child.Attributes, "false", values, prefix);
                ListEnumerator keys = values.Keys();
                while (keys.HasMore())
                {
                    String key = (String)keys.NextItem();
                    String value = (String)values.Get(key);
                    item.UpdateAttr(key, value);
                }
            }
        }
    }

    private void CopyAttribute(String name, ObjectList attributes, String defaultValue, ExtraInfoMap values, String prefix)
    {
        int i = 0;
        for (i = 0; i < attributes.GetCount(); i++)
        {
            XmlAttributeNode attr = (XmlAttributeNode)attributes.GetAt(i);
            if (attr.GetLocalName().Equals(name))
            {
                values.Put(prefix + "@" + name, attr.GetValue());
                break;
            }
        }
        // The loop index shows whether the attribute was found: break leaves it below the count,
        // while a full pass or an empty list reaches it and stores the default.
        if (i >= attributes.GetCount())
        {
            values.Put(prefix + "@" + name, defaultValue);
        }
    }

    public void OnEntityDeclaration(String text)
    {
    }

    public void OnSkippedEntity(int code, String name)
    {
    }

    public void OnDocType(String name, String[] ids)
    {
    }

    public void OnEvdefenStart(String text)
    {
    }

    public void OnEvdefenEnd(String text)
    {
    }

    public void OnEntityReference(String text)
    {
    }

    public void OnText(String type, String text)
    {
        // Only EVDEFEN text is kept, keyed by the current node's GetNamespaceUri; a later section
        // in the same element overwrites an earlier one.
        if (type.Equals("EVDEFEN"))
        {
            this.evdefenValues.Put(reader.CurrentNode.GetNamespaceUri(), text);
        }
    }

    public void OnStartElement(String qName, String localName, String uri, bool isEmpty)
    {
        // Detection happens once: the first element named channel, feed or entry fixes the mode,
        // and elements before it with other names are passed over.
        if (feedType == -1)
        {
            if (localName.Equals("channel"))
            {
                feedType = 1;
                itemElement = "item";
                containerName = "channel";
            }
            else if (localName.Equals("feed"))
            {
                feedType = 2;
                itemElement = "entry";
                containerName = "feed";
                this.NamespacePrefix = "atom:";
            }
            else if (localName.Equals("entry"))
            {
                feedType = 2;
                itemElement = "entry";
                containerName = "";
                this.NamespacePrefix = "atom:";
            }
        }
    }

    public void OnAttribute(String name, String value)
    {
    }

    public String GetErrorCode()
    {
        String code = errorCode;
        return code;
    }

    public String GetErrorMessage()
    {
        String message = errorMessage;
        return message;
    }
}
}
