/*
 * Models RSS channel and item elements as a tree of named elements that hold text content,
 * NamedValue attributes and child elements, with the children kept as the items of the EntryList
 * base. Fields are read and written through path strings: the part before "@" names a child
 * element and the part after it names an attribute of that child, and RssChannel and RssItem wrap
 * those paths in typed getters and setters. Output runs WriteStart, WriteContent and
 * WriteClosingTag in that order through WriteTo, escaping content at level 0, while RssChannel
 * writes the image and text-input groups itself. RssItem can also be filled from a parsed XML
 * fragment and keeps the raw item text, regenerating it only after a setter sets isDirty.
 * RangeChecker is a separate inclusive minimum and maximum check.
 */
namespace Asn1Codec
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    internal sealed partial class RangeChecker
    {
        /// <summary>
        /// Inclusive lower bound, read by IsAtLeast.
        /// </summary>
        private int minimum;
        /// <summary>
        /// Inclusive upper bound, kept in a ProviderLimits.ValueHolder whose Value IsAtMost reads.
        /// </summary>
        private ProviderLimits.ValueHolder maximum;

        /// <summary>
        /// The maximum comes first in the parameter list, then the minimum. Both bounds are first
        /// set to 0 and then overwritten with the arguments, so after construction they hold
        /// exactly the passed values; nothing checks that the minimum is at most the maximum.
        /// </summary>
        internal RangeChecker(int maximumValue, int minimumValue)
        {
            this.maximum = new ProviderLimits.ValueHolder();
            int num = 0;
            this.maximum.Value = num;
            this.minimum = 0;
            int num2 = maximumValue;
            this.maximum.Value = num2;
            this.minimum = minimumValue;
        }

        /// <summary>
        /// Inclusive: with a maximum of 10, IsAtMost(10) is true and IsAtMost(11) is false.
        /// </summary>
        public bool IsAtMost(int value)
        {
            return value <= this.maximum.Value;
        }

        /// <summary>
        /// Inclusive: with a minimum of 1, IsAtLeast(1) is true and IsAtLeast(0) is false.
        /// </summary>
        public bool IsAtLeast(int value)
        {
            return value >= this.minimum;
        }

        internal sealed class StringPair
        {
            internal string First;
            internal string Second;
        }
    }

    /// <summary>
    /// Child elements are the items of the EntryList base itself, so base.GetCount and GetItem walk
    /// the children. The GetCount() declared below hides that count and instead answers whether the
    /// element has any body.
    /// </summary>
    internal class RssElement : EntryList
    {
        public const int NoneKind = 0;
        public const int DefaultKind = 1;
        /// <summary>
        /// RssElement does not read Text or Body; RssItem keeps its cached item XML in Text and
        /// extra raw markup in Body.
        /// </summary>
        internal string Text;
        internal string Body;
        private string name = "";
        private string content = "";
        /// <summary>
        /// Set by SetValueByPath and cleared by WriteTo and Reset. RssItem.GetItemXml uses it to
        /// decide whether its cached Text must be regenerated.
        /// </summary>
        internal bool isDirty = false;
        /// <summary>
        /// Holds NamedValue entries. FindAttribute returns the first one whose name matches, so
        /// SetAttribute updates an existing entry in place instead of adding a second one.
        /// </summary>
        internal EntryList attributes = new EntryList();
        internal EntryList children = new EntryList();
        /// <summary>
        /// Selects escaping in WriteContent: at 0 the content is XML-escaped, and at any other
        /// value it is written as is. WriteContent copies the parent's level onto each child before
        /// writing it.
        /// </summary>
        public int Level = 0;

        /// <summary>
        /// Builds an element directly, with no attributes or children. RssChannel, RssItem and
        /// EscapeValue use this form.
        /// </summary>
        public RssElement(string name, string content)
        {
            this.name = name;
            this.content = content;
        }

        /// <summary>
        /// Fills the new element from a parsed node; ReadFrom describes how the name, attributes
        /// and content are taken.
        /// </summary>
        public RssElement(XmlParser parser, PathNode2 node, bool withChildren)
        {
            this.ReadFrom(parser, node, withChildren);
        }

        /// <summary>
        /// Takes the name from the node label, the attributes from node.conditions and the content
        /// from the node's text buffer. When withChildren is true, the raw source text of each
        /// child node is appended to the content, so nested markup becomes text of this element
        /// rather than child RssElements.
        /// </summary>
        protected internal void ReadFrom(XmlParser parser, PathNode2 node, bool withChildren)
        {
            this.name = node.GetDotNetVersionLabel();
            object parent = node.GetParent();
            // A node whose parent label matches "image" gets the "image/" prefix. A parsed image
            // title is therefore stored under "image/title", the same name RssChannel's image
            // getters look up.
            if ((parent is PathNode2) && MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(((PathNode2) parent).GetDotNetVersionLabel(), 530, 549), "image", 368, 269))
            {
                this.name = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("image/", this.name, 87, 'n');
            }
            else if (((PathNode2) parent != null) && MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(((PathNode2) parent).GetDotNetVersionLabel(), 530, 549), "textinput", 952, 965))
            {
                // Children of a textinput element are prefixed the same way, with the camel-cased
                // "textInput/" that the channel's text-input paths use.
                this.name = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("textInput/", this.name, 380, '\u0145');
            }
            // Attributes are replaced wholesale from the node, not merged with any set earlier.
            this.attributes = XPathNode.ToAttributes(node.conditions);
            // The builder starts with room for 16 characters. With children it is sized to
            // cachedValue minus ordinal, the same pair of positions GetNodeSubstring takes for a
            // node.
            int capacity = 16;
            if (withChildren)
            {
                capacity = node.cachedValue - node.ordinal;
            }
            TextBuilder2 builder = new TextBuilder2(capacity);
            builder.Append(ValueHelper2.ConvertToString<object>(node.textBuffer, '\u011A', 313));
            if (withChildren)
            {
                PathNode2 child = node.GetFirstChild();
                while (child != null)
                {
                    // Children are appended in sibling order, each as the source substring between
                    // its ordinal and cachedValue.
                    builder.Append(parser.GetNodeSubstring(child.ordinal, child.cachedValue));
                    child = child.GetNextSibling();
                }
            }
            this.content = builder.ToText();
        }

        /// <summary>
        /// Counts the direct children whose name matches under StringsEqual and returns the count
        /// as text. With two "category" children the result is "2"; with none it is "0".
        /// </summary>
        public string CountByName(string name)
        {
            int count = 0;
            for (int i = 0; i < base.GetCount(); i++)
            {
                RssElement child = this.GetChild(i);
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(child.GetName(), name, 704, 701))
                {
                    count++;
                }
            }
            return ColumnVisitor.ConcatToString<object, object>("", count, 499, 447);
        }

        public string GetValueByPath(string path)
        {
            // Splits on "@": "category@domain" looks up the child "category" and returns its
            // "domain" attribute, while "title" returns the content of the child "title". A
            // missing child gives an empty string, but a missing attribute on an existing child
            // gives null, so callers see both.
            string[] parts = BufferHelper.Split(path, "@", false);
            RssElement child = this.FindChild(parts[0]);
            if (child == null)
            {
                return "";
            }
            if (parts.Length > 1)
            {
                return child.GetAttributeValue(parts[1]);
            }
            return child.GetContent();
        }

        public void SetValueByPath(string path, string value)
        {
            // A missing child is created with empty content and appended as the last child before
            // the value is written. Setting "category@domain" first therefore creates an empty
            // category element that carries only the attribute.
            string[] parts = BufferHelper.Split(path, "@", false);
            RssElement child = this.FindChild(parts[0]);
            if (child == null)
            {
                child = new RssElement(parts[0], "");
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this, child, 32, '6');
            }
            if (parts.Length > 1)
            {
                child.SetAttribute(parts[1], value);
            }
            else
            {
                child.SetContent(value);
            }
            // Only this element is marked dirty; the child that was changed keeps its own flag.
            this.isDirty = true;
        }

        public string GetName()
        {
            return this.name;
        }

        public string GetContent()
        {
            return this.content;
        }

        public void SetContent(string value)
        {
            this.content = value;
        }

        /// <summary>
        /// Returns null, not an empty string, when no attribute of that name exists.
        /// </summary>
        public string GetAttributeValue(string name)
        {
            NamedValue attribute = this.FindAttribute(name);
            if (attribute == null)
            {
                return null;
            }
            return attribute.Value;
        }

        private NamedValue FindAttribute(string name)
        {
            for (int i = 0; i < this.attributes.GetCount(); i++)
            {
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(((NamedValue) this.attributes.GetItem(i)).GetName(), name, 1021, 896))
                {
                    return (NamedValue) this.attributes.GetItem(i);
                }
            }
            return null;
        }

        public void SetAttribute(string name, string value)
        {
            NamedValue attribute = this.FindAttribute(name);
            if (attribute == null)
            {
                attribute = new NamedValue();
                // New attributes are appended at the end, so WriteAttributes writes them in the
                // order they were first set.
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.attributes, attribute, 555, '\u023D');
                attribute.Name = name;
            }
            attribute.Value = value;
        }

        public RssElement GetChild(int index)
        {
            return (RssElement) this.GetItem(index);
        }

        /// <summary>
        /// Scans the children in order. An exact name match wins. Otherwise a name that ends in "]"
        /// and starts with a child's name selects a child by an offset counted from that first
        /// prefix match.
        /// </summary>
        public RssElement FindChild(string name)
        {
            for (int i = 0; i < base.GetCount(); i++)
            {
                RssElement child = this.GetChild(i);
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(child.GetName(), name, 607, 546))
                {
                    return child;
                }
                // Example: with children title, category, category and the name "category[1]", the
                // prefix matches at i = 1. The text between "[" and the final "]" parses to 1, and
                // the child at 1 + 1 = 2, the second category, is returned.
                if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, child.GetName(), 911, 935) && AuthenticatedAesStream.CheckSuffix<string, string>(name, "]", 905, 950))
                {
                    return this.GetChild(i + IntParser.ParseInt<string>(BufferHelper.SubstringBetween(name, StringIndexer.IndexOf<string, string>(name, "[", 428, 476) + 1, ValueHelper.MeasureStringLength<string>(name, 280, 269) - 1), '\u039A', 933));
                }
            }
            // Returns null when nothing matches. GetValueByPath turns that into an empty string,
            // and SetValueByPath turns it into a new child.
            return null;
        }

        /// <summary>
        /// Elements named under "image/", or whose GetPathPart form starts with "textinput/", write
        /// no tags here. RssChannel emits those groups through WriteImage and WriteTextInput
        /// instead.
        /// </summary>
        public void WriteStart(TextBuilder2 output)
        {
            if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(this.name, "image/", 300, 260) && !MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(this.name, 550, 529), "textinput/", 1007, 967))
            {
                output.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("<", this.name, 592, '\u0269'));
                this.WriteAttributes(output);
                // An element with a body gets an open tag. Content follows directly after ">", and
                // an element with only children gets a line break before them. An element with
                // neither is self-closed: an empty title is written as <title/> followed by CRLF.
                if (this.GetCount())
                {
                    output.Append((ValueHelper.MeasureStringLength<string>(this.content, 683, 702) > 0) ? ">" : ">\r\n");
                }
                else
                {
                    output.Append("/>\r\n");
                }
            }
        }

        /// <summary>
        /// True when the content is non-empty or there is at least one child. This hides the
        /// EntryList count, so code that needs the number of children calls base.GetCount() or
        /// casts to EntryList.
        /// </summary>
        public new bool GetCount()
        {
            return ((ValueHelper.MeasureStringLength<string>(this.content, 27, 14) > 0) || (base.GetCount() > 0));
        }

        public void WriteAttributes(TextBuilder2 output)
        {
            for (int i = 0; i < this.attributes.GetCount(); i++)
            {
                NamedValue attribute = (NamedValue) this.attributes.GetItem(i);
                output.Append(" ");
                // A non-empty Path is written before the name with a colon: Path "xml", Name
                // "lang" and Value "en" become xml:lang="en".
                if (ValueHelper.MeasureStringLength<string>(attribute.Path, 794, 783) > 0)
                {
                    output.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(attribute.Path, ":", 404, '\u01AD'));
                }
                // Attribute values are escaped with quotes turned into &quot;, since they sit
                // inside double quotes.
                output.Append(ParameterHandlerBase.ConcatStrings<string, string, string, string>(attribute.Name, "=\"", EscapeXml(attribute.Value, true), "\"", '\u0261', 584));
            }
        }

        /// <summary>
        /// Follows the same conditions as WriteStart, so a self-closed element, or one under
        /// "image/" or "textinput/", gets no closing tag.
        /// </summary>
        public void WriteClosingTag(TextBuilder2 output)
        {
            if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(this.name, "image/", 998, 974) && !MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(this.name, 392, 447), "textinput/", 109, 69))
            {
                if (this.GetCount())
                {
                    output.Append("</" + this.name + ">\r\n");
                }
            }
        }

        /// <summary>
        /// Produces only the body from WriteContent, without this element's own tags.
        /// RssChannel.EscapeValue relies on this to escape a single value.
        /// </summary>
        public string ToXmlString()
        {
            TextBuilder2 output = new TextBuilder2();
            this.WriteContent(output);
            return output.ToText();
        }

        public virtual void WriteContent(TextBuilder2 output)
        {
            if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(this.name, "image/", 732, 756) && !MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(this.name, 905, 958), "textinput/", 318, 278))
            {
                if (this.GetCount())
                {
                    // Content comes before the children, escaped only at level 0.
                    output.Append((this.Level == 0) ? EscapeXml(this.content, false) : this.content);
                    for (int i = 0; i < base.GetCount(); i++)
                    {
                        // Each child takes this element's level before its WriteTo, so the level
                        // on the top element decides escaping for the whole subtree.
                        this.GetChild(i).SetLevel(this.Level);
                        this.GetChild(i).WriteTo(output);
                    }
                }
            }
        }

        /// <summary>
        /// Returns Level as set by SetLevel; 0 means WriteContent escapes content.
        /// </summary>
        public new int IsEmpty()
        {
            return this.Level;
        }

        public void SetLevel(int value)
        {
            this.Level = value;
        }

        /// <summary>
        /// Replaces &amp;, &lt; and &gt; with entities, and the double quote only when inAttribute
        /// is true; every other character, whitespace included, is copied. Example: a&lt;b &amp;
        /// "c" becomes a&amp;lt;b &amp;amp; "c" in content and a&amp;lt;b &amp;amp;
        /// &amp;quot;c&amp;quot; in an attribute.
        /// </summary>
        private static string EscapeXml(string value, bool inAttribute)
        {
            TextBuilder2 builder = new TextBuilder2();
            for (int i = 0; i < ValueHelper.MeasureStringLength<string>(value, 381, 360); i++)
            {
                char ch = ColumnVisitor.ReadCharAt<string>(value, i, '\u0300', '\u036F');
                switch (ch)
                {
                    // Existing entities in the input are escaped again: "&lt;" becomes "&amp;lt;".
                    case '&':
                    {
                        builder.Append("&amp;");
                        continue;
                    }
                    case '<':
                    {
                        builder.Append("&lt;");
                        continue;
                    }
                    case '>':
                    {
                        builder.Append("&gt;");
                        continue;
                    }
                    case '"':
                    {
                        if (inAttribute)
                        {
                            builder.Append("&quot;");
                        }
                        else
                        {
                            builder.Append(ch);
                        }
                        continue;
                    }
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                    {
                        builder.Append(ch);
                        continue;
                    }
                }
                // Characters with no case of their own are copied unchanged.
                builder.Append(ch);
            }
            return builder.ToText();
        }

        /// <summary>
        /// Writes the whole element in the order open tag, body, closing tag, then clears isDirty.
        /// WriteContent is virtual, so an RssItem adds its Body before the closing tag.
        /// </summary>
        public void WriteTo(TextBuilder2 output)
        {
            this.WriteStart(output);
            this.WriteContent(output);
            this.WriteClosingTag(output);
            this.isDirty = false;
        }

        /// <summary>
        /// Empties the child list, attributes and the children list, and clears content and
        /// isDirty. The name is cleared only when it is "item", so an RssItem takes its name from
        /// the next ReadFrom while a channel keeps "channel".
        /// </summary>
        public virtual void Reset()
        {
            TableInfoCollection.ClearList<ArrayList>(this, 908, 939);
            TableInfoCollection.ClearList<ArrayList>(this.attributes, 618, 589);
            TableInfoCollection.ClearList<ArrayList>(this.children, 386, 421);
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.name, "item", 536, 613))
            {
                this.name = "";
            }
            this.content = "";
            this.isDirty = false;
        }

        public override object Clone()
        {
            return base.Clone();
        }
    }

    /// <summary>
    /// A "channel" element whose fields are children addressed by path. Several accessors hide base
    /// members under unrelated names. Calls made inside RssElement, such as FindChild in
    /// GetValueByPath, still bind to the base versions because those members are not virtual.
    /// </summary>
    internal sealed class RssChannel : RssElement
    {
        private const string CategoryKey = "category";
        private const string CategoryDomainKey = "category@domain";
        private const string CopyrightKey = "copyright";
        private const string DescriptionKey = "description";
        private const string DocsKey = "docs";
        private const string GeneratorKey = "generator";
        private const string ImageDescriptionKey = "image/description";
        private const string ImageHeightKey = "image/height";
        private const string ImageLinkKey = "image/link";
        private const string ImageTitleKey = "image/title";
        private const string ImageUrlKey = "image/url";
        private const string ImageWidthKey = "image/width";
        private const string LanguageKey = "language";
        private const string LastBuildDateKey = "lastBuildDate";
        private const string LinkKey = "link";
        private const string ManagingEditorKey = "managingEditor";
        private const string PubDateKey = "pubDate";
        private const string SkipDaysKey = "skipDays";
        private const string SkipHoursKey = "skipHours";
        private const string TextInputDescriptionKey = "textInput/description";
        private const string TextInputLinkKey = "textInput/link";
        private const string TextInputNameKey = "textInput/name";
        private const string TextInputTitleKey = "textInput/title";
        private const string TitleKey = "title";
        private const string TtlKey = "ttl";
        private const string WebMasterKey = "webMaster";

        /// <summary>
        /// Empty title and description still become empty children through the setters.
        /// </summary>
        public RssChannel() : this("", "")
        {
        }

        /// <summary>
        /// Reset runs first and adds the generator and docs children. SetContent here binds to
        /// RssChannel's own method, so the description argument becomes a "description" child while
        /// the element's own content stays empty.
        /// </summary>
        public RssChannel(string title, string description) : base("channel", "")
        {
            this.Reset();
            this.isDirty = true;
            this.SetTitle(title);
            this.SetContent(description);
        }

        /// <summary>
        /// After the base clears everything, the generator child is added again, and the hiding
        /// GetAttributeValue stores the given address as the "docs" value. A reset channel
        /// therefore starts with those two children.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            this.SetGenerator("IP*Works! Version 8.0 RSS Component");
            this.GetAttributeValue("http://backend.userland.com/rss2");
        }

        public string GetCategory()
        {
            return this.GetValueByPath("category");
        }

        public string GetCategoryDomain()
        {
            return this.GetValueByPath("category@domain");
        }

        public string GetCopyright()
        {
            return this.GetValueByPath("copyright");
        }

        public string GetDescription()
        {
            return this.GetValueByPath("description");
        }

        public string GetDocs()
        {
            return this.GetValueByPath("docs");
        }

        /// <summary>
        /// Returns the "generator" value; code holding an RssElement reference gets the element
        /// name instead.
        /// </summary>
        public new string GetName()
        {
            return this.GetValueByPath("generator");
        }

        public string GetImageDescription()
        {
            return this.GetValueByPath("image/description");
        }

        public string GetImageHeight()
        {
            return this.GetValueByPath("image/height");
        }

        /// <summary>
        /// Returns the image link; WriteImage uses it for the &lt;link&gt; element.
        /// </summary>
        public new string GetLastItem()
        {
            return this.GetValueByPath("image/link");
        }

        public string GetImageTitle()
        {
            return this.GetValueByPath("image/title");
        }

        public string GetImageUrl()
        {
            return this.GetValueByPath("image/url");
        }

        /// <summary>
        /// Returns the image width; WriteImage reads it for the &lt;width&gt; element.
        /// </summary>
        public new string ToXmlString()
        {
            return this.GetValueByPath("image/width");
        }

        public string GetLanguage()
        {
            return this.GetValueByPath("language");
        }

        public string GetLastBuildDate()
        {
            return this.GetValueByPath("lastBuildDate");
        }

        public string GetLink()
        {
            return this.GetValueByPath("link");
        }

        public string GetManagingEditor()
        {
            return this.GetValueByPath("managingEditor");
        }

        public string GetPubDate()
        {
            return this.GetValueByPath("pubDate");
        }

        public string GetSkipDays()
        {
            return this.GetValueByPath("skipDays");
        }

        public string GetSkipHours()
        {
            return this.GetValueByPath("skipHours");
        }

        public string GetTextInputDescription()
        {
            return this.GetValueByPath("textInput/description");
        }

        public string GetTextInputLink()
        {
            return this.GetValueByPath("textInput/link");
        }

        public string GetTextInputName()
        {
            return this.GetValueByPath("textInput/name");
        }

        public string GetTextInputTitle()
        {
            return this.GetValueByPath("textInput/title");
        }

        public string GetTitle()
        {
            return this.GetValueByPath("title");
        }

        public string GetTtl()
        {
            return this.GetValueByPath("ttl");
        }

        public string GetWebMaster()
        {
            return this.GetValueByPath("webMaster");
        }

        public void SetCategory(string value)
        {
            this.SetValueByPath("category", value);
        }

        public void SetCategoryDomain(string value)
        {
            this.SetValueByPath("category@domain", value);
        }

        public void SetCopyright(string value)
        {
            this.SetValueByPath("copyright", value);
        }

        /// <summary>
        /// Stores the value as the "description" child, not as element content.
        /// </summary>
        public new void SetContent(string value)
        {
            this.SetValueByPath("description", value);
        }

        /// <summary>
        /// Stores the value as "docs"; Reset calls it.
        /// </summary>
        public new void GetAttributeValue(string value)
        {
            this.SetValueByPath("docs", value);
        }

        public void SetGenerator(string value)
        {
            this.SetValueByPath("generator", value);
        }

        public void SetImageDescription(string value)
        {
            this.SetValueByPath("image/description", value);
        }

        public void SetImageHeight(string value)
        {
            this.SetValueByPath("image/height", value);
        }

        public void SetImageLink(string value)
        {
            this.SetValueByPath("image/link", value);
        }

        /// <summary>
        /// Stores the image title.
        /// </summary>
        public new void CountByName(string value)
        {
            this.SetValueByPath("image/title", value);
        }

        public void SetImageUrl(string value)
        {
            this.SetValueByPath("image/url", value);
        }

        public void SetImageWidth(string value)
        {
            this.SetValueByPath("image/width", value);
        }

        public void SetLanguage(string value)
        {
            this.SetValueByPath("language", value);
        }

        /// <summary>
        /// Stores the lastBuildDate value.
        /// </summary>
        public new void FindChild(string value)
        {
            this.SetValueByPath("lastBuildDate", value);
        }

        public void SetLink(string value)
        {
            this.SetValueByPath("link", value);
        }

        public void SetManagingEditor(string value)
        {
            this.SetValueByPath("managingEditor", value);
        }

        public void SetPubDate(string value)
        {
            this.SetValueByPath("pubDate", value);
        }

        public void SetSkipDays(string value)
        {
            this.SetValueByPath("skipDays", value);
        }

        public void SetSkipHours(string value)
        {
            this.SetValueByPath("skipHours", value);
        }

        public void SetTextInputDescription(string value)
        {
            this.SetValueByPath("textInput/description", value);
        }

        public void SetTextInputLink(string value)
        {
            this.SetValueByPath("textInput/link", value);
        }

        public void SetTextInputName(string value)
        {
            this.SetValueByPath("textInput/name", value);
        }

        public void SetTextInputTitle(string value)
        {
            this.SetValueByPath("textInput/title", value);
        }

        public void SetTitle(string value)
        {
            this.SetValueByPath("title", value);
        }

        public void SetTtl(string value)
        {
            this.SetValueByPath("ttl", value);
        }

        public void SetWebMaster(string value)
        {
            this.SetValueByPath("webMaster", value);
        }

        /// <summary>
        /// The image block is written only when title, url and link are all non-empty; description,
        /// height and width are optional. Height and width are written without escaping.
        /// </summary>
        public void WriteImage(TextBuilder2 output)
        {
            // GetLastItem supplies the image link in this check.
            if ((ValueHelper.MeasureStringLength<string>(this.GetImageTitle(), 554, 575) != 0) && (ValueHelper.MeasureStringLength<string>(this.GetImageUrl(), 647, 658) != 0) && (ValueHelper.MeasureStringLength<string>(this.GetLastItem(), 123, 110) != 0))
            {
                output.Append(MessageFormatter.Concat<string, string, string>("<image>\r\n<title>", EscapeValue(this.GetImageTitle()), "</title>\r\n", '\u0252', 638));
                output.Append(MessageFormatter.Concat<string, string, string>("<url>", EscapeValue(this.GetImageUrl()), "</url>\r\n", '\u039A', 950));
                output.Append(MessageFormatter.Concat<string, string, string>("<link>", EscapeValue(this.GetLastItem()), "</link>\r\n", '\u025C', 624));
                if (ValueHelper.MeasureStringLength<string>(this.GetImageDescription(), 138, 159) > 0)
                {
                    output.Append(MessageFormatter.Concat<string, string, string>("<description>", EscapeValue(this.GetImageDescription()), "</description>\r\n", '\u03CB', 999));
                }
                if (ValueHelper.MeasureStringLength<string>(this.GetImageHeight(), 397, 408) > 0)
                {
                    output.Append("<height>" + this.GetImageHeight() + "</height>\r\n");
                }
                // On a channel, ToXmlString returns the image width.
                if (this.ToXmlString().Length > 0)
                {
                    output.Append("<width>" + this.ToXmlString() + "</width>\r\n");
                }
                output.Append("</image>\r\n");
            }
        }

        /// <summary>
        /// The text-input block needs all four values non-empty; if any is missing, nothing is
        /// written. Values are escaped.
        /// </summary>
        public void WriteTextInput(TextBuilder2 output)
        {
            if ((ValueHelper.MeasureStringLength<string>(this.GetTextInputDescription(), 551, 562) != 0) && (ValueHelper.MeasureStringLength<string>(this.GetTextInputLink(), 337, 324) != 0) && (ValueHelper.MeasureStringLength<string>(this.GetTextInputName(), 70, 83) != 0) && (ValueHelper.MeasureStringLength<string>(this.GetTextInputTitle(), 236, 249) != 0))
            {
                // Elements are written in the order description, link, name, title.
                output.Append(MessageFormatter.Concat<string, string, string>("<textinput>\r\n<description>", EscapeValue(this.GetTextInputDescription()), "</description>\r\n", '\u00F6', 218));
                output.Append(MessageFormatter.Concat<string, string, string>("<link>", EscapeValue(this.GetTextInputLink()), "</link>\r\n", '\u0129', 261));
                output.Append("<name>" + EscapeValue(this.GetTextInputName()) + "</name>\r\n");
                output.Append("<title>" + EscapeValue(this.GetTextInputTitle()) + "</title>\r\n</textinput>\r\n");
            }
        }

        /// <summary>
        /// Escapes through a temporary nameless RssElement. Its ToXmlString runs the base
        /// WriteContent at level 0, so "A &amp; B" comes back as "A &amp;amp; B" and quotes are
        /// left as they are. An empty value yields an empty string because the element then has no
        /// body.
        /// </summary>
        private static string EscapeValue(string value)
        {
            return new RssElement("", value).ToXmlString();
        }

        /// <summary>
        /// The fresh RssChannel already carries generator and docs children from its constructor,
        /// so its list is emptied before copying. Cloneable children go through
        /// ElementReader.CloneList, and others are added as they are. The copy's name, attributes
        /// and isDirty come from the constructor, not from this channel.
        /// </summary>
        public override object Clone()
        {
            RssElement copy = new RssChannel();
            TableInfoCollection.ClearList<ArrayList>(copy, 908, 939);
            // The cast reaches the EntryList count of children rather than the hiding bool
            // GetCount.
            for (int i = 0; i < ((EntryList) this).GetCount(); i++)
            {
                if (this.GetItem(i) is ICloneable)
                {
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(copy, ElementReader.CloneList<ArrayList>((RssElement) this.GetItem(i), 373, '\u013D'), 775, '\u0311');
                }
                else
                {
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(copy, this.GetItem(i), 938, '\u03BC');
                }
            }
            return copy;
        }
    }

    internal sealed partial class RssItem : RssElement
    {
        public const string TitleKey = "title";
        public const string DescriptionKey = "description";
        public const string LinkKey = "link";
        public const string AuthorKey = "author";
        public const string CommentsKey = "comments";
        public const string PubDateKey = "pubDate";
        public const string SourceKey = "source";
        public const string SourceUrlKey = "source@url";
        public const string CategoryKey = "category";
        public const string CategoryDomainKey = "category@domain";
        public const string GuidKey = "guid";
        public const string GuidIsPermaLinkKey = "guid@isPermaLink";
        public const string EnclosureLengthKey = "enclosure@length";
        public const string EnclosureTypeKey = "enclosure@type";
        public const string EnclosureUrlKey = "enclosure@url";
        /// <summary>
        /// Holds the isPermaLink choice, starting at true. SetGuid writes it into the guid
        /// attribute, and IsGuidPermaLink falls back to it.
        /// </summary>
        private execmodel.Debug.AssertState guidPermaLink;

        public RssItem() : this("", "", "")
        {
        }

        public RssItem(string title, string description) : this(title, description, "")
        {
        }

        /// <summary>
        /// FindChild here is RssItem's setter for "description". Empty arguments still create
        /// title, description and link children, and each is written as a self-closed tag until it
        /// gets content.
        /// </summary>
        public RssItem(string title, string description, string link) : base("item", "")
        {
            this.guidPermaLink = new execmodel.Debug.AssertState();
            this.Text = "";
            this.Body = "";
            bool flag = true;
            this.guidPermaLink.IsEnabled = flag;
            this.isDirty = true;
            this.SetTitle(title);
            this.FindChild(description);
            this.SetLink(link);
        }

        /// <summary>
        /// Base construction fills the name, the attributes and content that includes the child
        /// markup. Text is then rebuilt as a standalone item: "&lt;item", one xmlns declaration per
        /// entry of node.attributes, "&gt;", the raw source between the node's ordinal and
        /// cachedValue, and "&lt;/item&gt;".
        /// </summary>
        internal RssItem(XmlParser parser, PathNode2 node, bool withChildren) : base(parser, node, withChildren)
        {
            this.guidPermaLink = new execmodel.Debug.AssertState();
            this.Text = "";
            this.Body = "";
            bool flag = true;
            this.guidPermaLink.IsEnabled = flag;
            TextBuilder2 builder = new TextBuilder2("<item");
            ObjectStack2 namespaces = node.attributes;
            int num2 = 0;
            while (num2 < namespaces.GetCount())
            {
                NameValueAttribute declaration = (NameValueAttribute) namespaces.GetAt(num2);
                // A declaration with prefix p and value v gives xmlns:p="v"; one with an empty
                // prefix gives a default xmlns="v".
                if (ValueHelper.MeasureStringLength<string>(declaration.GetProductLabel(), 769, 788) > 0)
                {
                    builder.Append(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { " xmlns:", declaration.GetProductLabel(), "=\"", declaration.GetValue(), "\"" }, 623, 626));
                }
                else
                {
                    builder.Append(MessageFormatter.Concat<string, string, string>(" xmlns=\"", declaration.GetValue(), "\"", '\u026A', 582));
                }
                num2++;
            }
            // isDirty is left false, so GetItemXml returns this text until a setter runs.
            builder.Append(string.Concat(">", parser.GetNodeSubstring(node.ordinal, node.cachedValue), "</item>"));
            this.Text = builder.ToText();
        }

        /// <summary>
        /// Returns the cached Text unless a setter has marked the item dirty. In that case the item
        /// is written with WriteTo, which clears isDirty, and the result replaces Text.
        /// </summary>
        public string GetItemXml()
        {
            if (this.isDirty)
            {
                TextBuilder2 output = new TextBuilder2();
                this.WriteTo(output);
                this.Text = output.ToText();
            }
            return this.Text;
        }

        /// <summary>
        /// Reset runs first, so the name "item" is cleared and ReadFrom takes the root's label. The
        /// root's own text becomes the content, and each root child becomes an RssElement holding
        /// its nested markup as text, appended in order.
        /// </summary>
        public void ParseXml(string xml)
        {
            this.Reset();
            XmlParser parser = new XmlParser(this, new object());
            parser.SetContentCapture(true);
            parser.ParseElement(xml, true);
            PathNode2 root = parser.rootNode;
            this.ReadFrom(parser, root, false);
            for (PathNode2 child = root.GetFirstChild(); child != null; child = child.GetNextSibling())
            {
                RssElement element = new RssElement(parser, child, true);
                if (element != null)
                {
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this, element, 85, 'C');
                }
            }
            // Text is set to the input and isDirty cleared, so GetItemXml returns the input
            // unchanged until a setter runs.
            this.Text = xml;
            this.isDirty = false;
        }

        public string GetAuthor()
        {
            return this.GetValueByPath("author");
        }

        public string GetCategory()
        {
            return this.GetValueByPath("category");
        }

        public string GetCategoryDomain()
        {
            return this.GetValueByPath("category@domain");
        }

        public string GetComments()
        {
            return this.GetValueByPath("comments");
        }

        /// <summary>
        /// Returns the "description" value, not generated XML.
        /// </summary>
        public new string ToXmlString()
        {
            return this.GetValueByPath("description");
        }

        public string GetEnclosureLength()
        {
            return this.GetValueByPath("enclosure@length");
        }

        public string GetEnclosureType()
        {
            return this.GetValueByPath("enclosure@type");
        }

        public string GetEnclosureUrl()
        {
            return this.GetValueByPath("enclosure@url");
        }

        public string GetGuid()
        {
            return this.GetValueByPath("guid");
        }

        /// <summary>
        /// A non-empty attribute decides and is remembered: "true" gives true, and any other text,
        /// such as "false" or "yes", gives false. A missing guid returns "" and a guid without the
        /// attribute returns null; both fall back to the stored flag, which starts at true.
        /// </summary>
        public bool IsGuidPermaLink()
        {
            string isPermaLink = this.GetValueByPath("guid@isPermaLink");
            if (isPermaLink != null && ValueHelper.MeasureStringLength<string>(isPermaLink, 98, 119) > 0)
            {
                bool flag = MelmeTro.unauth_rst.StringsEqual<string, string>(isPermaLink, "true", 99, 30);
                this.guidPermaLink.IsEnabled = flag;
            }
            return this.guidPermaLink.IsEnabled;
        }

        /// <summary>
        /// Returns the "link" value, not the element's content.
        /// </summary>
        public new string GetContent()
        {
            return this.GetValueByPath("link");
        }

        public string GetPubDate()
        {
            return this.GetValueByPath("pubDate");
        }

        public string GetSource()
        {
            return this.GetValueByPath("source");
        }

        public string GetSourceUrl()
        {
            return this.GetValueByPath("source@url");
        }

        public string GetTitle()
        {
            return this.GetValueByPath("title");
        }

        /// <summary>
        /// Stores the author.
        /// </summary>
        public new void CountByName(string value)
        {
            this.SetValueByPath("author", value);
        }

        public void SetCategory(string value)
        {
            this.SetValueByPath("category", value);
        }

        public void SetCategoryDomain(string value)
        {
            this.SetValueByPath("category@domain", value);
        }

        public void SetComments(string value)
        {
            this.SetValueByPath("comments", value);
        }

        /// <summary>
        /// Stores the description.
        /// </summary>
        public new void FindChild(string value)
        {
            this.SetValueByPath("description", value);
        }

        public void SetEnclosureLength(string value)
        {
            this.SetValueByPath("enclosure@length", value);
        }

        public void SetEnclosureType(string value)
        {
            this.SetValueByPath("enclosure@type", value);
        }

        public void SetEnclosureUrl(string value)
        {
            this.SetValueByPath("enclosure@url", value);
        }

        /// <summary>
        /// Keeps the attribute in step with the guid. An empty guid sets isPermaLink to "", and a
        /// non-empty one writes the stored flag as "true" or "false".
        /// </summary>
        public void SetGuid(string value)
        {
            this.SetValueByPath("guid", value);
            if (ValueHelper.MeasureStringLength<string>(value, 893, 872) == 0)
            {
                this.SetValueByPath("guid@isPermaLink", "");
            }
            else
            {
                this.SetValueByPath("guid@isPermaLink", this.guidPermaLink.IsEnabled ? "true" : "false");
            }
        }

        /// <summary>
        /// Stores the flag and writes it only when a guid already exists; otherwise SetGuid writes
        /// it later. The two setters can therefore be called in either order.
        /// </summary>
        public void SetGuidIsPermaLink(bool value)
        {
            RssItem item = this;
            bool flag = value;
            item.guidPermaLink.IsEnabled = flag;
            if (ValueHelper.MeasureStringLength<string>(this.GetGuid(), 751, 762) > 0)
            {
                this.SetValueByPath("guid@isPermaLink", value ? "true" : "false");
            }
        }

        public void SetLink(string value)
        {
            this.SetValueByPath("link", value);
        }

        public void SetPubDate(string value)
        {
            this.SetValueByPath("pubDate", value);
        }

        public void SetSource(string value)
        {
            this.SetValueByPath("source", value);
        }

        public void SetSourceUrl(string value)
        {
            this.SetValueByPath("source@url", value);
        }

        public void SetTitle(string value)
        {
            this.SetValueByPath("title", value);
        }

        /// <summary>
        /// Body is raw text written after the child elements. Marking the item dirty makes
        /// GetItemXml regenerate it.
        /// </summary>
        public void SetBody(string value)
        {
            this.Body = value;
            this.isDirty = true;
        }

        /// <summary>
        /// Starts from a fresh item, empties the children its constructor added, copies the list
        /// the way RssChannel.Clone does, then carries Body over. The copy's Text and permalink
        /// flag start fresh.
        /// </summary>
        public override object Clone()
        {
            RssElement copy = new RssItem();
            TableInfoCollection.ClearList<ArrayList>(copy, 908, 939);
            for (int i = 0; i < ((EntryList) this).GetCount(); i++)
            {
                if (this.GetItem(i) is ICloneable)
                {
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(copy, ElementReader.CloneList<ArrayList>((RssElement) this.GetItem(i), 546, '\u026A'), 102, 'p');
                }
                else
                {
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(copy, this.GetItem(i), 118, '`');
                }
            }
            ((RssItem) copy).SetBody(this.Body);
            // Body is set through SetBody, so the copy is dirty and its first GetItemXml
            // regenerates the XML.
            return copy;
        }

        /// <summary>
        /// Body follows the base body unescaped with a trailing CRLF, before WriteTo calls
        /// WriteClosingTag. An empty Body adds nothing.
        /// </summary>
        public override void WriteContent(TextBuilder2 output)
        {
            base.WriteContent(output);
            if (ValueHelper.MeasureStringLength<string>(this.Body, 513, 532) > 0)
            {
                output.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.Body, "\r\n", 341, '\u016C'));
            }
        }
    }
}
