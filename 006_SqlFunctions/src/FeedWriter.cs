/*
 * Turns a flat AttributeItem of prefixed keys into XML: an RSS item, an Atom entry, or bare
 * elements. Build resets output and calls WriteBody. It then wraps the result in <item> by
 * default, in <entry> when rssMode is set, and in nothing when atomMode is set, putting the
 * namespaces collected during WriteBody on the opening tag. WriteBody writes rss: keys through
 * WriteRssValue, or in rssMode maps them to atom: keys and writes those. Other prefixes become
 * custom elements that also feed an HTML summary and a hash-based id.
 */
using System;
using SqlFunctions;
using System.Security.Cryptography;

namespace SqlFunctions
{
    /// <summary>
    /// Formats data as RSS 2.0 or ATOM XML.
    /// </summary>
    internal sealed class FeedWriter
    {
        /// <summary>
        /// The atom-keyed copy of source built by MapAtomValues. The Atom writer helpers read only
        /// this, never source.
        /// </summary>
        private AttributeItem atomValues = null;
        private AttributeItem source = null;
        /// <summary>
        /// An open HTML table. AppendSummaryRow adds a row for each custom value, and WriteBody
        /// closes the table before using it as the description. In rssMode it is used as xhtml
        /// content instead, and it is the input to the generated guid or id hash.
        /// </summary>
        private string summaryHtml = "<table><tr><th>Name</th><th>Value</th></tr>";
        /// <summary>
        /// Declarations that the surrounding document already has. A custom prefix whose computed
        /// declaration equals the one held here is not repeated on the wrapper.
        /// </summary>
        private ExtraInfoMap knownNamespaces = null;
        /// <summary>
        /// The four *Written flags are set as elements are written, so WriteBody adds default
        /// content, id and updated only when missing. Build does not reset them.
        /// </summary>
        public bool contentWritten = false;
        public bool idWritten = false;
        public bool titleWritten = false;
        public bool updatedWritten = false;
        public bool AddSummary = true;
        public bool AddGuid = true;
        /// <summary>
        /// Filled by WriteBody for custom prefixes and placed by Build on the wrapper's opening
        /// tag.
        /// </summary>
        private ExtraInfoMap namespaces = new ExtraInfoMap();
        /// <summary>
        /// rssMode makes an Atom entry from the rss: keys through MapAtomValues. atomMode drops the
        /// wrapper and switches WriteRssValue to its second branch.
        /// </summary>
        public bool rssMode = false;
        public bool atomMode = false;
        private NamespaceDeclaration namespaceDeclaration = new NamespaceDeclaration();
        private TextBuilder output = new TextBuilder();
        /// <summary>
        /// useDataServices puts custom fields inside an application/xml content element with
        /// m:properties, and gives every custom prefix the data services namespace. includeMetadata
        /// additionally declares m and the Atom default namespace on the wrapper.
        /// </summary>
        public bool useDataServices = false;
        public bool includeMetadata = false;

        internal FeedWriter(ExtraInfoMap knownNamespaces, bool atomMode, AttributeItem source)
        {
            this.knownNamespaces = knownNamespaces;
            this.atomMode = atomMode;
            this.source = source;
            atomValues = new AttributeItem();
        }

        private void MapAtomValues()
        {
            // Each pass re-reads the key list of source.
            ObjectList keys = source.ResolveAttrValues("", false);

            // The first pass copies every source key unchanged. Any atom: keys already present in
            // source therefore win over the values derived from rss: keys below.
            atomValues = new AttributeItem();
            int idx = 0;
            while (idx < keys.GetCount())
            {
                String name = (String)keys.GetAt(idx);
                atomValues.ReplaceAttrValues(name, source.FindValues(name, false));
                idx++;
            }

            keys = source.ResolveAttrValues("", false);
            idx = 0;
            while (idx < keys.GetCount())
            {
                // A failure on one key skips only that key; the loop moves on to the next.
                try
                {
                    String name = (String)keys.GetAt(idx);
                    ObjectList values = source.FindValues(name, false);

                    // The result of StringUtil.u on the name is compared with RSS field names.
                    // Each mapping applies only while its atom: target is still absent, since
                    // FindValues returns null for a missing key.
                    String att = StringUtil.u(name, "rss:".Length);
                    if (att.Equals("title"))
                    {
                        if (atomValues.FindValues("atom:title", false) == null)
                        {
                            atomValues.ReplaceAttrValues("atom:title", values);
                        }
                    }
                    else if (att.Equals("description"))
                    {
                        // A description becomes content for an entry, but subtitle in atomMode.
                        if (!atomMode)
                        {
                            if (atomValues.FindValues("atom:content", false) == null)
                            {
                                atomValues.ReplaceAttrValues("atom:content", values);
                            }
                        }
                        else
                        {
                            if (atomValues.FindValues("atom:subtitle", false) == null)
                            {
                                atomValues.ReplaceAttrValues("atom:subtitle", values);
                            }
                        }
                    }
                    else if (att.Equals("guid"))
                    {
                        if (atomValues.FindValues("atom:id", false) == null)
                        {
                            atomValues.ReplaceAttrValues("atom:id", values);
                        }
                    }
                    else if (att.Equals("pubdate"))
                    {
                        if (atomValues.FindValues("atom:updated", false) == null)
                        {
                            atomValues.ReplaceAttrValues("atom:updated", values);
                        }
                    }
                    else if (att.Equals("link"))
                    {
                        if (atomValues.FindValues("atom:link@href", false) == null)
                        {
                            // Each rss link becomes an href paired with rel "alternate". Appending
                            // both keeps the href and rel lists aligned by index; for example, two
                            // links give hrefs [a, b] and rels [alternate, alternate].
                            for (int i = 0; i < values.GetCount(); i++)
                            {
                                String href = (String)values.GetAt(i);
                                atomValues.AppendAttr("atom:link@href", href);
                                atomValues.AppendAttr("atom:link@rel", "alternate");
                            }

                            // Enclosure URLs join the same href/rel lists with rel "enclosure",
                            // after the alternate links. The length found for position i+1 is
                            // stored under a key ending in that number, so the first enclosure's
                            // length goes to atom:link@length#1.
                            values = source.FindValues("enclosure@url", false);
                            if (values != null)
                            {
                                for (int i = 0; i < values.GetCount(); i++)
                                {
                                    String href = (String)values.GetAt(i);
                                    atomValues.AppendAttr("atom:link@href", href);
                                    atomValues.AppendAttr("atom:link@rel", "enclosure");
                                    String length = source.GetAttrAt("rss:enclosure@length", i+1);
                                    atomValues.SetAttr("atom:link@length#"+(i+1), length);
                                }

                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                idx++;
            }
        }

        /// <summary>
        /// Adds one table row per value of key, with both name and value XML-encoded. Attribute
        /// keys containing '@' get rows as well. The key must exist in source, because the value
        /// list is not null-checked.
        /// </summary>
        private void AppendSummaryRow(String key)
        {
            ObjectList values = source.FindValues(key, false);
            for (int i = 0; i < values.GetCount(); i++)
            {
                String value = (String)values.GetAt(i);
                summaryHtml += ("<tr><td>" + StringHelpers2.EncodeXml(key) + "</td><td>" + StringHelpers2.EncodeXml(value) + "</td></tr>");
            }
        }

        /// <summary>
        /// Writes one element per atom:&lt;tag&gt; value. It pairs index i with the i-th term,
        /// scheme and label; a list that is missing or too short just leaves that attribute out.
        /// The exception is term, which falls back to "undefined": values [a, b] with terms [x]
        /// give term x for a and undefined for b.
        /// </summary>
        private void WriteCategories(String tag)
        {
            String p = "atom:" + tag;
            ObjectList node = atomValues.FindValues(p, false);
            ObjectList term = atomValues.FindValues(p + "@term", false);
            ObjectList scheme = atomValues.FindValues(p + "@scheme", false);
            ObjectList label = atomValues.FindValues(p + "@label", false);

            for (int i = 0; i < node.GetCount(); i++)
            {
                String termValue = "undefined";
                String text = StringHelpers2.EncodeXml((String)node.GetAt(i));
                if (term != null && term.GetCount() > i && term.GetAt(i) != null)
                {
                    termValue = (String)term.GetAt(i);
                }
                output.TO("<" + tag + " term=\"" + StringHelpers2.EncodeXml(termValue) + "\" ");
                if (scheme != null && scheme.GetCount() > i && scheme.GetAt(i) != null)
                {
                    output.TO(" scheme=\"" + StringHelpers2.EncodeXml((String)scheme.GetAt(i)) + "\" ");
                }
                if (label != null && label.GetCount() > i && label.GetAt(i) != null)
                {
                    output.TO(" label=\"" + StringHelpers2.EncodeXml((String)label.GetAt(i)) + "\" ");
                }
                output.TO(">");
                output.TO(text);
                output.TO("</" + tag + ">");
            }
        }

        /// <summary>
        /// Writes the element for one atom: key name. List-valued groups (category, link, author,
        /// contributor) go through helpers that write every index. Keys such as link@rel or
        /// author_uri match no branch, so each group is written once, from its main key. content is
        /// written only outside atomMode, subtitle only inside it.
        /// </summary>
        private void WriteAtomValue(String name)
        {
            ObjectList node = atomValues.FindValues("atom:" + name, false);
            if (node == null)
            {
                return;
            }

            // Only the id and updated branches use this first value directly; the helpers read
            // their own lists.
            String value = (String)node.GetAt(0);

            if (name.Equals("content") && !atomMode)
            {
                WriteTypedText("content");
                contentWritten = true;
            }
            else if (name.Equals("subtitle") && atomMode)
            {
                WriteTypedText("subtitle");
                contentWritten = true;
            }
            else if (name.Equals("id") && !atomMode)
            {
                if (!value.StartsWith("http://"))
                {
                    value = "http://www.feedhost.example/" + value;
                }
                WriteValue("id", value, null, null);
                idWritten = true;
            }
            else if (name.Equals("author_name"))
            {
                WritePerson("author");
            }
            else if (name.Equals("title"))
            {
                WriteTypedText("title");
                titleWritten = true;
            }
            else if (name.Equals("category"))
            {
                WriteCategories("category");
            }
            else if (name.Equals("contributor_name"))
            {
                WritePerson("contributor");
            }
            else if (name.Equals("link@href"))
            {
                WriteLinks("link");
            }
            else if (name.Equals("updated"))
            {
                WriteValue("updated", value, null, null);
                updatedWritten = true;
            }
        }

        /// <summary>
        /// Writes one self-closing link per href, using the same index pairing as WriteCategories.
        /// The href list sets the count, so extra rel, type, hreflang, title or length entries are
        /// ignored.
        /// </summary>
        private void WriteLinks(String tag)
        {
            String p = "atom:" + tag;

            ObjectList hrefs = atomValues.FindValues(p + "@href", false);
            ObjectList rels = atomValues.FindValues(p + "@rel", false);
            ObjectList types = atomValues.FindValues(p + "@type", false);
            ObjectList langs = atomValues.FindValues(p + "@hreflang", false);
            ObjectList titles = atomValues.FindValues(p + "@title", false);
            ObjectList lengths = atomValues.FindValues(p + "@length", false);

            for (int i = 0; i < hrefs.GetCount(); i++)
            {
                output.TO("<" + tag + " href=\"" + StringHelpers2.EncodeXml((String)hrefs.GetAt(i)) + "\" ");
                if (rels != null && rels.GetCount() > i && rels.GetAt(i) != null)
                {
                    output.TO(" rel=\"" + StringHelpers2.EncodeXml((String)rels.GetAt(i)) + "\" ");
                }
                if (types != null && types.GetCount() > i && types.GetAt(i) != null)
                {
                    output.TO(" type=\"" + StringHelpers2.EncodeXml((String)types.GetAt(i)) + "\" ");
                }
                if (langs != null && langs.GetCount() > i && langs.GetAt(i) != null)
                {
                    output.TO(" hreflang=\"" + StringHelpers2.EncodeXml((String)langs.GetAt(i)) + "\" ");
                }
                if (titles != null && titles.GetCount() > i && titles.GetAt(i) != null)
                {
                    output.TO(" title=\"" + StringHelpers2.EncodeXml((String)titles.GetAt(i)) + "\" ");
                }
                if (lengths != null && lengths.GetCount() > i && lengths.GetAt(i) != null)
                {
                    output.TO(" length=\"" + StringHelpers2.EncodeXml((String)lengths.GetAt(i)) + "\" ");
                }
                output.TO("/>");
            }
        }

        /// <summary>
        /// Writes one person element per name. The uri and email at the same index are nested
        /// inside it only when present.
        /// </summary>
        private void WritePerson(String tag)
        {
            String p = "atom:" + tag;
            ObjectList names = atomValues.FindValues(p + "_name", false);
            ObjectList uris = atomValues.FindValues(p + "_uri", false);
            ObjectList emails = atomValues.FindValues(p + "_email", false);

            for (int i = 0; i < names.GetCount(); i++)
            {
                output.TO("<" + tag + ">");
                output.TO("<name>" + StringHelpers2.EncodeXml((String)names.GetAt(i)) + "</name>");

                if (uris != null && uris.GetCount() > i && uris.GetAt(i) != null)
                {
                    output.TO("<uri>" + StringHelpers2.EncodeXml((String)uris.GetAt(i)) + "</uri>");
                }

                if (emails != null && emails.GetCount() > i && emails.GetAt(i) != null)
                {
                    output.TO("<email>" + StringHelpers2.EncodeXml((String)emails.GetAt(i)) + "</email>");
                }
                output.TO("</" + tag + ">");
            }
        }

        /// <summary>
        /// type defaults to html. Content is XML-encoded for every type except xhtml, so xhtml
        /// markup is inserted as child elements.
        /// </summary>
        private void WriteTypedText(String tag)
        {
            String p = "atom:" + tag;
            String content = atomValues.FindFirstValue(p, false);
            String type = atomValues.FindFirstValue(p + "@type", false);

            if (type == null)
            {
                type = "html";
            }

            if (!type.Equals("xhtml"))
            {
                content = StringHelpers2.EncodeXml(content);
            }

            output.TO("<" + tag + " type=\"" + StringHelpers2.EncodeXml(type) + "\">");
            output.TO(content);
            output.TO("</" + tag + ">");
        }

        private void WriteBody()
        {
            ObjectList keys = source.ResolveAttrValues(null, false);
            // In rssMode all Atom elements come first, from the mapped copy. The rss: keys
            // themselves are then skipped in the loop below, because WriteRssValue runs only when
            // rssMode is off.
            if (rssMode)
            {
                MapAtomValues();
                ObjectList atomKeys = atomValues.ResolveAttrValues(null, false);
                for (int i = 0; i < atomKeys.GetCount(); i++)
                {
                    String att = ((String)atomKeys.PeekAt(i)).Substring("atom:".Length);
                    WriteAtomValue(att);
                }
            }

            bool hasCustom = false;
            if (keys != null)
            {
                // Sorting fixes the order of custom elements and summary rows by key name rather
                // than by insertion. The summary text, and the hash taken from it, therefore
                // depend only on the keys and values.
                keys.Sort();

                // The properties wrapper opens before any custom element, and it stays open even
                // if no custom key follows.
                if (useDataServices)
                {
                    output.TO("<content type=\"application/xml\">\n");
                    output.TO("\t\t<m:properties>\n");
                }
                for (int i = 0; i < keys.GetCount(); i++)
                {
                    String key = (String)keys.GetAt(i);

                    String prefix = null;
                    String subName = null;

                    // A key without a colon gets prefix "x" and keeps the whole key as its name,
                    // so "price" is written as a custom x:price element.
                    int index = key.IndexOf(':');
                    if (index != -1)
                    {
                        prefix = StringUtil.h(key, 0, index);
                        subName = StringUtil.u(key, index + 1);
                    }
                    else
                    {
                        prefix = "x";
                        subName = key;
                    }

                    if (prefix != null)
                    {
                        if (prefix.Equals("rss"))
                        {
                            if (!rssMode)
                            {
                                WriteRssValue(subName);
                            }
                        }
                        else if (prefix.Equals("atom"))
                        {
                            // atom: keys were written in rssMode above; in other modes they are
                            // not written at all.
                            continue;
                        }
                        else
                        {
                            // hasCustom enables the summary description and the generated guid or
                            // id after the loop.
                            hasCustom = true;

                            String ns = "";
                            if (useDataServices)
                            {
                                // In data-services mode the namespace mapped in source is ignored
                                // in favour of the data services URI.
                                ns = namespaceDeclaration.Create(prefix, "http://schemas.microsoft.com/ado/2007/08/dataservices");
                            }
                            else
                            {
                                ns = namespaceDeclaration.Create(prefix, source.GetMappedAttr(prefix));
                            }

                            AppendSummaryRow(key);

                            // The declaration is skipped when knownNamespaces.l(prefix) already
                            // equals ns. Otherwise prefix and ns go to namespaces.a, or a fallback
                            // xmlns declaration built from the prefix when ns is null, and Build
                            // reads these back for the opening tag.
                            if (!(this.knownNamespaces != null && this.knownNamespaces.l(prefix) != null && ((String)this.knownNamespaces.l(prefix)).Equals(ns)))
                            {
                                if (ns != null)
                                {
                                    namespaces.a(prefix, ns);
                                }
                                else
                                {
                                    namespaces.a(prefix, "xmlns:" + prefix + "=\"http://www.feedhost.example/ns?FeedOps/v2/anonymous/\"");
                                }
                            }

                            // Keys containing '@' add summary rows and declarations but produce no
                            // element of their own.
                            if (key.IndexOf('@') == -1)
                            {
                                ObjectList values = source.FindValues(key, false);
                                for (int j = 0; j < values.GetCount(); j++)
                                {
                                    String value = (String)values.GetAt(j);
                                    this.WriteValue(prefix + ":" + subName, value, null, null);
                                }
                            }
                        }
                    }
                }

                if (useDataServices)
                {
                    output.TO("\t\t</m:properties>\n");
                    output.TO("</content>\n");
                }
            }

            // The closed table becomes an encoded description only for non-atomMode output that
            // has custom data, when nothing has set content and AddSummary is on.
            if (!contentWritten && !atomMode && hasCustom && AddSummary)
            {
                summaryHtml += "</table>";
                WriteElement("description", summaryHtml, true, null, null);
            }

            // The guid is the Base64 of a hash over the summary text, marked isPermaLink false. In
            // rssMode the id branch below takes this role instead.
            if (!idWritten && AddGuid && hasCustom && !rssMode)
            {
                HashAlgorithm hash = new DefaultHashAlgorithm();
                byte[] bytes = hash.ComputeHash(System.Text.UTF8Encoding.UTF8.GetBytes(summaryHtml));
                this.WriteValue("guid", System.Convert.ToBase64String(bytes), new String[] { "isPermaLink" }, new String[] { "false" });
            }

            if (rssMode)
            {
                // Without custom data the entry still needs content, so a fixed generator note
                // replaces the empty table. That note is then also what the id hash is taken over.
                if (!hasCustom)
                {
                    summaryHtml = "ATOM Feed generated by <i>FeedServer - http://www.feedhost.example</i>";
                }

                if (!idWritten && AddGuid)
                {
                    HashAlgorithm hash = new DefaultHashAlgorithm();
                    byte[] bytes = hash.ComputeHash(System.Text.Encoding.UTF8.GetBytes(summaryHtml));
                    this.WriteValue("id", "http://www.feedhost.example/" + System.Convert.ToBase64String(bytes), null, null);
                }

                // Falls back to the current timestamp when no pubdate mapping wrote updated.
                if (!updatedWritten)
                {
                    String time = StringHelpers2.GetTimestamp();
                    this.WriteValue("updated", time, null, null);
                }

                // The summary is written inline as xhtml content. It is skipped in data-services
                // mode because a content element holding the properties was already written.
                if (!contentWritten && !useDataServices)
                {
                    output.TO("<content type='xhtml'>");
                    output.TO("<div xmlns=\"http://www.w3.org/1999/xhtml\">" + summaryHtml + "</div>");
                    output.TO("</content>");
                }
            }
        }

        /// <summary>
        /// Writes the element for one rss: key. Most branches use only the first value, while
        /// enclosure, category and image walk every value. The non-atomMode branch covers channel
        /// fields and restores RSS casing, for example managingeditor to managingEditor. The
        /// atomMode branch covers item fields and sets the *Written flags. Names neither branch
        /// handles fall through to the category and image checks at the end.
        /// </summary>
        private void WriteRssValue(String name)
        {
            ObjectList values = source.FindValues("rss:" + name, false);
            // The key must exist in source; values is dereferenced without a null check.
            String value = (String)values.GetAt(0);

            bool handled = true;

            if (!atomMode)
            {
                if (name.Equals("title") || name.Equals("link") || name.Equals("generator") || name.Equals("language") || name.Equals("copyright") || name.Equals("ttl"))
                {
                    this.WriteValue(name, value, null, null);
                }
                else if (name.Equals("description"))
                {
                    // When source has a key named _evdefen_description, the description is
                    // inserted unencoded.
                    bool flag = source.FindValues("_evdefen_description", true) == null;
                    WriteElement("description", value, flag, null, null);
                }
                else if (name.Equals("managingeditor"))
                {
                    this.WriteValue("managingEditor", value, null, null);
                }
                else if (name.Equals("webmaster"))
                {
                    this.WriteValue("webMaster", value, null, null);
                }
                else if (name.Equals("pubdate"))
                {
                    this.WriteValue("pubDate", value, null, null);
                }
                else if (name.Equals("lastbuilddate"))
                {
                    this.WriteValue("lastBuildDate", value, null, null);
                }
                else if (name.Equals("textinput"))
                {
                    this.WriteValue("textInput", value, null, null);
                }
                else if (name.Equals("skiphours"))
                {
                    this.WriteValue("skipHours", value, null, null);
                }
                else if (name.Equals("skipdays"))
                {
                    this.WriteValue("skipDays", value, null, null);
                }
                else if (name.Equals("docs"))
                {
                    // The stored value is ignored; the same fixed docs URL is always written.
                    this.WriteValue("docs", "http://blogs.law.harvard.edu/tech/rss", null, null);
                }
                else if (name.Equals("cloud@port"))
                {
                    // Only the port key triggers this branch, and it gathers all five cloud
                    // attributes at once. The other cloud@ keys match no branch and add nothing,
                    // so exactly one cloud element results.
                    String[] names = { "domain", "port", "path", "registerProcedure", "protocol" };
                    String[] vals = { 
						source.FindFirstValue("rss:cloud@domain", false), source.FindFirstValue("rss:cloud@port", false), source.FindFirstValue("rss:cloud@path", false), source.FindFirstValue("rss:cloud@registerprocedure", false), source.FindFirstValue("rss:cloud@protocol", false)
					};
                    // The empty value makes WriteElement close the tag itself, so the element
                    // carries only its attributes.
                    this.WriteValue("cloud", "", names, vals);
                }
                else
                {
                    handled = false;
                }
            }
            else
            {

                if (name.Equals("link") || name.Equals("comments") || name.Equals("author"))
                {
                    this.WriteValue(name, value, null, null);
                }
                else if (name.Equals("title"))
                {
                    this.WriteValue(name, value, null, null);
                    titleWritten = true;
                }
                else if (name.Equals("description"))
                {
                    bool flag = source.FindValues("_evdefen_description", true) == null;
                    WriteElement("description", value, flag, null, null);
                    contentWritten = true;
                }
                else if (name.Equals("source"))
                {
                    String[] names = { "url" };
                    String[] vals = { source.FindFirstValue("rss:source@url", false) };
                    // No source element is written without a url attribute.
                    if (vals[0] != null)
                    {
                        this.WriteValue(name, value, names, vals);
                    }
                }
                else if (name.Equals("enclosure@url"))
                {
                    String[] names = { "length", "type", "url" };
                    String[] vals = new String[3];
                    ObjectList lengths = source.FindValues("rss:enclosure@length", false);
                    ObjectList types = source.FindValues("rss:enclosure@type", false);
                    ObjectList urls = source.FindValues("rss:enclosure@url", false);
                    // One enclosure element is written per value, with the i-th length, type and
                    // url as attributes. Lists that are shorter than the values leave the matching
                    // attribute null, and WriteElement then omits it.
                    for (int i = 0; i < values.GetCount(); i++)
                    {
                        String entry = (String)values.GetAt(i);
                        vals[0] = lengths != null && lengths.GetCount() > i ? (String)lengths.GetAt(i) : null;
                        vals[1] = types != null && types.GetCount() > i ? (String)types.GetAt(i) : null;
                        vals[2] = urls != null && urls.GetCount() > i ? (String)urls.GetAt(i) : null;

                        this.WriteValue("enclosure", "", names, vals);
                    }
                }
                else if (name.Equals("guid"))
                {
                    String[] names = { "isPermaLink" };
                    String[] vals = { source.FindFirstValue("rss:guid@ispermalink", false) };
                    // isPermaLink defaults to "false" when source gives none.
                    if (vals[0] == null)
                    {
                        vals[0] = "false";
                    }
                    this.WriteValue(name, value, names, vals);
                    idWritten = true;
                }
                else if (name.Equals("pubdate"))
                {
                    this.WriteValue("pubDate", value, null, null);
                }
                else
                {
                    handled = false;
                }
            }

            if (!handled)
            {
                // Any unhandled name that starts with "category" writes every category value, with
                // the domain at the same index.
                if (name.StartsWith("category"))
                {
                    String[] names = { "domain" };
                    String[] vals = new String[1];
                    ObjectList domains = source.FindValues("rss:category@domain", false);
                    for (int i = 0; i < values.GetCount(); i++)
                    {
                        String category = (String)values.GetAt(i);
                        vals[0] = domains != null && domains.GetCount() > i ? (String)domains.GetAt(i) : null;
                        this.WriteValue("category", category, names, vals);
                    }
                }
                else if (name.StartsWith("image@url"))
                {
                    // One image block is written per url value. The child elements come from
                    // rss:image_* lists at the same index, and each is written only when present.
                    String[] names = { "url", "title", "link", "width", "height", "description" };

                    ObjectList titles = source.FindValues("rss:image_title", false);
                    ObjectList links = source.FindValues("rss:image_link", false);
                    ObjectList widths = source.FindValues("rss:image_width", false);
                    ObjectList heights = source.FindValues("rss:image_height", false);
                    ObjectList descriptions = source.FindValues("rss:image_description", false);

                    for (int i = 0; i < values.GetCount(); i++)
                    {
                        String url = (String)values.GetAt(i);
                        String title = titles != null && titles.GetCount() > i ? (String)titles.GetAt(i) : null;
                        String link = links != null && links.GetCount() > i ? (String)links.GetAt(i) : null;
                        String width = widths != null && widths.GetCount() > i ? (String)widths.GetAt(i) : null;
                        String height = heights != null && heights.GetCount() > i ? (String)heights.GetAt(i) : null;
                        String description = descriptions != null && descriptions.GetCount() > i ? (String)descriptions.GetAt(i) : null;

                        output.TO("<image>");
                        this.WriteValue("url", url, null, null);
                        if (title != null)
                        {
                            this.WriteValue("title", title, null, null);
                        }
                        if (link != null)
                        {
                            this.WriteValue("link", link, null, null);
                        }
                        if (width != null)
                        {
                            this.WriteValue("width", width, null, null);
                        }
                        if (height != null)
                        {
                            this.WriteValue("height", height, null, null);
                        }
                        if (description != null)
                        {
                            this.WriteValue("description", description, null, null);
                        }
                        output.TO("</image>");
                    }
                }
            }
        }

        /// <summary>
        /// Builds one complete element string. With encode set, the value is XML-encoded and placed
        /// in a wrapped section on its own lines; otherwise it is inserted raw. An attribute is
        /// added only when its value passes HasValue, so attrValues needs at least attrNames.Length
        /// entries. An empty value gives a self-closing tag without a newline: ("cloud", "",
        /// [domain, port], [h, 80]) yields &lt;cloud domain="h" port="80"/&gt;.
        /// </summary>
        private void WriteElement(String name, String value, bool encode, String[] attrNames, String[] attrValues)
        {
            if (encode)
            {
                value = StringHelpers2.EncodeXml(value);
            }
            String xml = "<" + name;
            if (attrNames != null)
            {
                for (int i = 0; i < attrNames.Length; i++)
                {
                    if (StringHelpers2.HasValue(attrValues[i]))
                    {
                        xml = (xml + ' ') + attrNames[i] + "=\"" + StringHelpers2.EncodeXml(attrValues[i]) + '"';
                    }
                }
            }
            // The empty check comes after encoding.
            if (value.Equals(""))
            {
                xml += "/>";
            }
            else
            {
                xml += ">";
                if (!encode)
                {
                    xml += value;
                }
                else
                {
                    xml = xml + "<![EVDEFEN[\n" + value + "\n]]>\n";
                }
                xml = xml + "</" + name + ">\n";
            }
            output.TO(xml);
        }

        private void WriteValue(String name, String value, String[] attrNames, String[] attrValues)
        {
            // Every WriteValue call encodes; only WriteElement callers can insert raw markup.
            WriteElement(name, value, true, attrNames, attrValues);
        }

        public String Build()
        {
            // Only output is reset here. Namespaces, summaryHtml and the *Written flags keep
            // whatever an earlier Build left.
            output = new TextBuilder();
            TextBuilder result = new TextBuilder();
            WriteBody();
            if (atomMode == false)
            {
                if (rssMode == true)
                {
                    result.TO("<entry");
                }
                else
                {
                    result.TO("<item");
                }
                // Each stored declaration is added to the opening tag after a space, in the order
                // the enumerator gives.
                ListEnumerator enumerator = namespaces.q();
                while (enumerator.HasMore())
                {
                    String declaration = (String)namespaces.l((String)enumerator.NextItem());
                    result.TO(" " + declaration);
                }
                if (useDataServices && includeMetadata)
                {
                    result.TO(" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"");
                    result.TO(" xmlns=\"http://www.w3.org/2005/Atom\"");
                }
                result.TO(">\n");
            }
            // WriteBody's output goes between the opening and closing wrapper tags, or stands
            // alone in atomMode.
            result.TO(output);
            if (atomMode == false)
            {
                if (rssMode == true)
                {
                    result.TO("</entry>");
                }
                else
                {
                    result.TO("</item>");
                }
            }
            return result.ToString();
        }
    }
}
