/*
 * Builds the XML text of one feed entry or one channel from an AnnotationSource that holds field
 * names mapped to value lists. BuildEntry drives everything: writeAtom walks the source fields,
 * handing rss: fields to writeRSSAux, turning other prefixed fields into namespaced elements and
 * summary-table rows, and, when useRssFormat is set, first copying the data into atom: keys
 * through toAtom and emitting Atom elements from them. Every element text collects in the shared
 * builder sb, while namespace declarations collect in attributes. The written flags, which are set
 * as elements go out, decide which fallback id, guid, updated and content elements are added at
 * the end.
 */
using System;
using System.Security.Cryptography;
using MelmeTro.FeedOps;

namespace Ciphers
{
    internal sealed class AtomFeedWriter2
    {
        /// <summary>
        /// Same declaration text that writeAtom builds as its fallback when the prefix is "x" and
        /// no namespace declaration is available.
        /// </summary>
        public const string BeldeVioNamespaceDeclaration = "xmlns:x=\"http://www.feeds.example/ns?BeldeVio/v2/anonymous/\"";

        /// <summary>
        /// Set when a content, subtitle or RSS description element has been written, which
        /// suppresses the generated summary and the fallback xhtml content.
        /// </summary>
        public bool contentWritten = false;
        /// <summary>
        /// Set when an id or RSS guid has been written; when clear, writeAtom generates one from a
        /// hash of auxHtml.
        /// </summary>
        public bool idWritten = false;
        /// <summary>
        /// Set when a title element goes out; nothing in this class reads it.
        /// </summary>
        public bool titleWritten = false;
        /// <summary>
        /// When still clear at the end of an Atom-format run, an updated element with the current
        /// timestamp is added.
        /// </summary>
        public bool updatedWritten = false;
        /// <summary>
        /// Lets writeAtom emit auxHtml as a description summary of the custom fields.
        /// </summary>
        public bool summaryEnabled = true;
        /// <summary>
        /// Lets writeAtom add a hash-based guid or id when none was written.
        /// </summary>
        public bool idGenerationEnabled = true;
        /// <summary>
        /// Maps each custom prefix to its xmlns declaration text; BuildEntry writes these values as
        /// attributes of the opening entry or item tag.
        /// </summary>
        private ArgumentTable attributes = new ArgumentTable();
        /// <summary>
        /// When true the output is Atom (entry, id, updated and link elements) built from the atom:
        /// keys that toAtom fills; when false, rss: fields go through writeRSSAux as RSS elements.
        /// </summary>
        public bool useRssFormat = false;
        /// <summary>
        /// True when the source is the channel itself: no entry or item wrapper is written, and
        /// several field mappings change (description becomes subtitle, channel-only RSS fields are
        /// accepted).
        /// </summary>
        public bool processingChannel = false;
        private TextBuilder sb = new TextBuilder();
        /// <summary>
        /// Wraps the custom fields in a content/m:properties block and switches their namespace to
        /// the data services URI.
        /// </summary>
        public bool emitMetadata = false;
        /// <summary>
        /// Only together with emitMetadata adds the metadata and default Atom namespace
        /// declarations to the wrapper tag.
        /// </summary>
        public bool isDataServices = false;

        /// <summary>
        /// Atom view of item, rebuilt by toAtom; it stays empty unless useRssFormat is set.
        /// </summary>
        AnnotationSource atomItem = null;
        /// <summary>
        /// Source of all field names and values; it is only read, never written.
        /// </summary>
        AnnotationSource item = null;
        /// <summary>
        /// HTML table that accumulates one row per value of each custom field; it is later used as
        /// the summary, as the input to the id hash and as the fallback xhtml content. The closing
        /// tag is appended only when the summary is emitted.
        /// </summary>
        string auxHtml = "<table><tr><th>Name</th><th>Value</th></tr>";
        /// <summary>
        /// Declarations already in scope from the caller, keyed by prefix; a prefix whose
        /// declaration matches is not declared again on the wrapper.
        /// </summary>
        ArgumentTable inputNamespaces = null;
        XmlNamespaceDeclaration ns = new XmlNamespaceDeclaration();

        /// <summary>
        /// Only stores its inputs; output is produced later by BuildEntry.
        /// </summary>
        internal AtomFeedWriter2(ArgumentTable namespaces, bool channel, AnnotationSource feed)
        {
            inputNamespaces = namespaces;
            this.processingChannel = channel;
            item = feed;
            atomItem = new AnnotationSource();
        }

        // map the RSS fields to their Atom counterparts
        void toAtom()
        {
            // First pass: copy every source field into atomItem unchanged, so atom: values already
            // present on the item win over the mapped rss: ones below.
            ObjectList items = this.item.GetNames("", false);
            this.atomItem = new AnnotationSource();
            for (int i = 0; i < items.GetCount(); i++)
            {
                string name = (string)items.ItemAt(i);
                this.atomItem.SetValues(name, this.item.GetValues(name, false));
            }

            // Second pass: map rss: fields onto their Atom keys, filling each target only while it
            // is still null.
            items = this.item.GetNames("", false);
            for (int i = 0; i < items.GetCount(); i++)
            {
                // Each field is mapped inside its own try, so a failure on one field skips only
                // that field and the loop goes on.
                try
                {
                    string name = (string)items.ItemAt(i); //field name
                    ObjectList vals = this.item.GetValues(name, false); //field value

                    // Drops the first four characters, so "rss:pubdate" gives "pubdate". The same
                    // cut is applied to names that do not carry the rss: prefix.
                    string tField = ByteConverter.SubstringFromIndex(name, "rss:".Length);

                    if (ObjectStack.AreStringsEqual(tField, "title", 522, 628))
                    {
                        if (this.atomItem.GetValues("atom:title", false) == null)
                        {
                            this.atomItem.SetValues("atom:title", vals);
                        }
                    }
                    else if (ObjectStack.AreStringsEqual(tField, "description", 1, 127))
                    {
                        // An item description becomes atom:content, while a channel description
                        // becomes atom:subtitle.
                        if (!this.processingChannel)
                        {
                            if (this.atomItem.GetValues("atom:content", false) == null)
                            {
                                this.atomItem.SetValues("atom:content", vals);
                            }
                        }
                        else if (this.atomItem.GetValues("atom:subtitle", false) == null)
                        {
                            this.atomItem.SetValues("atom:subtitle", vals);
                        }
                    }
                    else if (ObjectStack.AreStringsEqual(tField, "guid", 826, 836))
                    {
                        if (this.atomItem.GetValues("atom:id", false) == null)
                        {
                            this.atomItem.SetValues("atom:id", vals);
                        }
                    }
                    else if (ObjectStack.AreStringsEqual(tField, "pubdate", 919, 1001))
                    {
                        if (this.atomItem.GetValues("atom:updated", false) == null)
                        {
                            this.atomItem.SetValues("atom:updated", vals);
                        }
                    }
                    else if (ObjectStack.AreStringsEqual(tField, "link", 32, 94))
                    {
                        // Links are mapped only when no atom:link@href exists. Each href is paired
                        // with a rel at the same list position, so writeAtomLink can match them by
                        // index.
                        if (this.atomItem.GetValues("atom:link@href", false) == null)
                        {
                            for (int j = 0; j < vals.GetCount(); j++)
                            {
                                string val = (string)vals.ItemAt(j);
                                this.atomItem.AddValue("atom:link@href", val);
                                this.atomItem.AddValue("atom:link@rel", "alternate");
                            }

                            // Enclosures are read from the unprefixed "enclosure@url" key and are
                            // appended as further links with rel "enclosure". Their length goes to
                            // a key suffixed with the running number, so the first enclosure
                            // writes "atom:link@length#1".
                            vals = this.item.GetValues("enclosure@url", false);
                            if (vals != null)
                            {
                                for (int j = 0; j < vals.GetCount(); j++)
                                {
                                    string val = (string)vals.ItemAt(j);
                                    this.atomItem.AddValue("atom:link@href", val);
                                    this.atomItem.AddValue("atom:link@rel", "enclosure");
                                    string length = (string)this.item.GetValueAt("rss:enclosure@length", j + 1);
                                    this.atomItem.SetValue("atom:link@length#" + (j + 1), length);
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Appends one escaped name/value row per value of the field to auxHtml. For example, a
        /// field holding two values adds two rows with the same name cell.
        /// </summary>
        private void writeFieldAux(string field)
        {
            ObjectList values = this.item.GetValues(field, false);
            for (int i = 0; i < values.GetCount(); i++)
            {
                string val = (string)values.ItemAt(i);
                this.auxHtml = this.auxHtml + "<tr><td>" + StringUtil.EscapeXml(field) + "</td><td>" + StringUtil.EscapeXml(val) + "</td></tr>";
            }
        }

        /// <summary>
        /// Writes one element per value of atom:tag; term, scheme and label are taken from the same
        /// list position when present, and term falls back to "undefined". It is reached only
        /// through writeAtomField after the atom:category lookup has returned non-null.
        /// </summary>
        private void writeAtomCategory(string tag)
        {
            string locTag = "atom:" + tag;
            ObjectList val = this.atomItem.GetValues(locTag, false);
            ObjectList valTerm = this.atomItem.GetValues(locTag + "@term", false);
            ObjectList valSchema = this.atomItem.GetValues(locTag + "@scheme", false);
            ObjectList valLabel = this.atomItem.GetValues(locTag + "@label", false);

            for (int i = 0; i < val.GetCount(); i++)
            {
                string tval = "undefined";
                string sets = StringUtil.EscapeXml((string)val.ItemAt(i));
                if ((valTerm != null) && valTerm.GetCount() > i && valTerm.ItemAt(i) != null) tval = (string)valTerm.ItemAt(i);
                this.sb.AppendString("<" + tag + " term=\"" + StringUtil.EscapeXml(tval) + "\" ");
                if ((valSchema != null) && (valSchema.GetCount() > i) && (valSchema.ItemAt(i) != null)) this.sb.AppendString(" scheme=\"" + StringUtil.EscapeXml((string)valSchema.ItemAt(i)) + "\" ");
                if ((valLabel != null) && (valLabel.GetCount() > i) && (valLabel.ItemAt(i) != null)) this.sb.AppendString(" label=\"" + StringUtil.EscapeXml((string)valLabel.ItemAt(i)) + "\" ");
                this.sb.AppendString(">");
                this.sb.AppendString(sets);
                this.sb.AppendString("</" + tag + ">");
            }
        }

        /// <summary>
        /// Emits the Atom element for one atom: key name with the prefix removed. Only the first
        /// value is used for the simple fields, and names that match no branch, such as "link@rel",
        /// write nothing because their data goes out with the element they belong to.
        /// </summary>
        private void writeAtomField(string field)
        {
            ObjectList values = this.atomItem.GetValues("atom:" + field, false);
            if (values == null) return;

            string val = (string)values.ItemAt(0);
            // Content is written only for items and subtitle only for channels; both set
            // contentWritten, which stops the fallback content in writeAtom.
            if (ObjectStack.AreStringsEqual(field, "content", 379, 261) && !this.processingChannel)
            {
                writeAtomText("content");
                contentWritten = true;
            }
            else if (ObjectStack.AreStringsEqual(field, "subtitle", 56, 70) && this.processingChannel)
            {
                writeAtomText("subtitle");
                contentWritten = true;
            }
            else if (ObjectStack.AreStringsEqual(field, "id", 314, 324) && !this.processingChannel)
            {
                if (!ZipEntryMetadata.EvaluateStringCondition(val, "http://", 688, 705))
                {
                    val = "http://www.feeds.example/" + val;
                }
                this.For("id", val, null, null);
                this.idWritten = true;
            }
            else if (ObjectStack.AreStringsEqual(field, "author_name", 755, 653))
            {
                writeAtomAuthor("author");
            }
            else if (ObjectStack.AreStringsEqual(field, "title", 511, 385))
            {
                writeAtomText("title");
                titleWritten = true;
            }
            else if (ObjectStack.AreStringsEqual(field, "category", 570, 580))
            {
                writeAtomCategory("category");
            }
            else if (ObjectStack.AreStringsEqual(field, "contributor_name", 893, 771))
            {
                writeAtomAuthor("contributor");
            }
            else if (ObjectStack.AreStringsEqual(field, "link@href", 641, 767))
            {
                writeAtomLink("link");
            }
            else if (field.Equals("updated"))
            {
                this.For("updated", val, null, null);
                updatedWritten = true;
            }
        }

        /// <summary>
        /// One self-closing link per href. Each optional attribute is taken from its own list at
        /// the same index and skipped when that list is shorter or the entry is null, so an href at
        /// position 1 with only one rel gets no rel.
        /// </summary>
        private void writeAtomLink(string tag)
        {
            string locTag = "atom:" + tag;
            ObjectList val = this.atomItem.GetValues(locTag + "@href", false);
            ObjectList valRel = this.atomItem.GetValues(locTag + "@rel", false);
            ObjectList valType = this.atomItem.GetValues(locTag + "@type", false);
            ObjectList valLang = this.atomItem.GetValues(locTag + "@hreflang", false);
            ObjectList valtitle = this.atomItem.GetValues(locTag + "@title", false);
            ObjectList valLen = this.atomItem.GetValues(locTag + "@length", false);

            for (int i = 0; i < val.GetCount(); i++)
            {
                this.sb.AppendString("<" + tag + " href=\"" + StringUtil.EscapeXml((string)val.ItemAt(i)) + "\" ");
                if ((valRel != null) && (valRel.GetCount() > i) && (valRel.ItemAt(i) != null)) this.sb.AppendString(" rel=\"" + StringUtil.EscapeXml((string)valRel.ItemAt(i)) + "\" ");
                if ((valType != null) && (valType.GetCount() > i) && (valType.ItemAt(i) != null)) this.sb.AppendString(" type=\"" + StringUtil.EscapeXml((string)valType.ItemAt(i)) + "\" ");
                if ((valLang != null) && (valLang.GetCount() > i) && (valLang.ItemAt(i) != null)) this.sb.AppendString(" hreflang=\"" + StringUtil.EscapeXml((string)valLang.ItemAt(i)) + "\" ");
                if ((valtitle != null) && (valtitle.GetCount() > i) && (valtitle.ItemAt(i) != null)) this.sb.AppendString(" title=\"" + StringUtil.EscapeXml((string)valtitle.ItemAt(i)) + "\" ");
                if ((valLen != null) && (valLen.GetCount() > i) && (valLen.ItemAt(i) != null)) this.sb.AppendString(" length=\"" + StringUtil.EscapeXml((string)valLen.ItemAt(i)) + "\" ");
                this.sb.AppendString("/>");
            }
        }

        /// <summary>
        /// One author or contributor element per name. The uri and email entries are paired with
        /// the name by index, and a null name is written as an empty name element.
        /// </summary>
        private void writeAtomAuthor(string tag)
        {
            string locTag = "atom:" + tag;
            ObjectList val = this.atomItem.GetValues(locTag + "_name", false);
            ObjectList valURI = this.atomItem.GetValues(locTag + "_uri", false);
            ObjectList valMail = this.atomItem.GetValues(locTag + "_email", false);

            for (int i = 0; i < val.GetCount(); i++)
            {
                this.sb.AppendString("<" + tag + ">");

                string name = (string)val.ItemAt(i);
                this.sb.AppendString("<name>" + (name != null ? StringUtil.EscapeXml(name) : "") + "</name>");
                if ((valURI != null) && (valURI.GetCount() > i) && (valURI.ItemAt(i) != null)) this.sb.AppendString("<uri>" + StringUtil.EscapeXml((string)valURI.ItemAt(i)) + "</uri>");
                if ((valMail != null) && (valMail.GetCount() > i) && (valMail.ItemAt(i) != null)) this.sb.AppendString("<email>" + StringUtil.EscapeXml((string)valMail.ItemAt(i)) + "</email>");

                this.sb.AppendString("</" + tag + ">");
            }
        }

        /// <summary>
        /// The type defaults to "html". Any type other than xhtml has its text escaped, while xhtml
        /// text is inserted as raw markup, so it has to be well-formed already.
        /// </summary>
        private void writeAtomText(string tag)
        {
            string locTag = "atom:" + tag;
            string val = this.atomItem.GetValue(locTag, false);
            string type = this.atomItem.GetValue(locTag + "@type", false);
            if (type == null) type = "html";
            if (!ObjectStack.AreStringsEqual(type, "xhtml", 728, 678)) val = StringUtil.EscapeXml(val);

            this.sb.AppendString("<" + tag + " type=\"" + StringUtil.EscapeXml(type) + "\">");
            this.sb.AppendString(val);
            this.sb.AppendString("</" + tag + ">");
        }

        private void writeAtom()
        {
            // The names are taken before toAtom runs, so the loop below sees the original fields,
            // not the atom: copies.
            ObjectList fields = this.item.GetNames(null, false);

            if (this.useRssFormat)
            {
                this.toAtom();
                ObjectList links = this.atomItem.GetNames(null, false);
                for (int i = 0; i < links.GetCount(); i++)
                {
                    // Cuts off the five characters of "atom:", turning "atom:link@href" into
                    // "link@href" for writeAtomField.
                    string field = NativeHelpers.SliceString((string)links.Get(i), "atom:".Length, 970, 929);
                    this.writeAtomField(field);
                }
            }

            // Becomes true once any field with a custom prefix is seen; the summary, guid and
            // fallback content all depend on it.
            bool aCont = false;
            if (fields != null)
            {
                // The field list is passed to SortList before output, so elements appear in the
                // order it leaves.
                UnsetElement.SortList(fields, 'â', 250);
                if (this.emitMetadata)
                {
                    this.sb.AppendString("<content type=\"application/xml\">\n");
                    this.sb.AppendString("\t\t<m:properties>\n");
                }

                for (int i = 0; i < fields.GetCount(); i++)
                {
                    string field = (string)fields.ItemAt(i), prefix = null;
                    string val = null;
                    // Splits at the first ':'. For example, "dc:creator" gives the prefix "dc" and
                    // the name "creator", and a field without a colon, such as "foo", gets the
                    // prefix "x".
                    int ci = DotIndexFinder.Find(field, ':', 770, 868);
                    if (ci != -1)
                    {
                        prefix = ByteConverter.Substring(field, 0, ci);
                        val = ByteConverter.SubstringFromIndex(field, ci + 1);
                    }
                    else
                    {
                        prefix = "x";
                        val = field;
                    }

                    if (prefix != null)
                    {
                        if (ObjectStack.AreStringsEqual(prefix, "rss", 617, 535))
                        {
                            // In Atom mode the rss: fields were already written through toAtom, so
                            // they are skipped here to avoid writing them twice.
                            if (!this.useRssFormat) this.writeRSSAux(val);
                        }
                        else if (ObjectStack.AreStringsEqual(prefix, "atom", 791, 873))
                        {
                            // atom: fields are handled only by the toAtom path above.
                            continue;
                        }
                        else
                        {
                            // Any other prefix is a custom extension field: it marks aCont, gets a
                            // namespace declaration and a summary row, and is written as a
                            // prefixed element.
                            aCont = true;
                            string nsf = "";
                            if (this.emitMetadata)
                            {
                                nsf = this.ns.BuildDeclaration(prefix, "http://schemas.microsoft.com/ado/2007/08/dataservices");
                            }
                            else
                            {
                                nsf = this.ns.BuildDeclaration(prefix, this.item.GetNamespaceUri(prefix));
                            }

                            writeFieldAux(field);

                            // A prefix is declared on the wrapper unless the caller's namespaces
                            // already hold the identical declaration. Later fields with the same
                            // prefix overwrite the same attributes entry, so each prefix is
                            // declared once.
                            if (!((this.inputNamespaces != null) && (this.inputNamespaces.GetValue(prefix) != null) && ObjectStack.AreStringsEqual((string)this.inputNamespaces.GetValue(prefix), nsf, 140, 242)))
                            {
                                if (nsf != null)
                                {
                                    this.attributes.SetValue(prefix, nsf);
                                }
                                else
                                {
                                    this.attributes.SetValue(prefix, "xmlns:" + prefix + "=\"http://www.feeds.example/ns?BeldeVio/v2/anonymous/\"");
                                }
                            }

                            // Fields naming an attribute (containing '@') add a summary row and a
                            // declaration but no element of their own.
                            if (DotIndexFinder.Find(field, '@', 65, 39) == -1)
                            {
                                ObjectList attVals = this.item.GetValues(field, false);
                                for (int j = 0; j < attVals.GetCount(); j++)
                                {
                                    string attVal = (string)attVals.ItemAt(j);
                                    this.For(prefix + ":" + val, attVal, null, null);
                                }
                            }
                        }
                    }
                }

                if (this.emitMetadata)
                {
                    this.sb.AppendString("\t\t</m:properties>\n");
                    this.sb.AppendString("</content>\n");
                }
            }

            // A description summary is added only for items that have custom fields and no content
            // element yet. Closing the table here is what makes auxHtml a complete table.
            if (!this.contentWritten && !this.processingChannel && aCont && this.summaryEnabled)
            {
                this.auxHtml = this.auxHtml + "</table>";
                this.ItemFormat("description", this.auxHtml, true, null, null);
            }

            // Same custom fields give the same auxHtml and so the same hash, which makes the
            // generated guid stable across runs. It is marked isPermaLink="false" because it is
            // not a link.
            if (!this.idWritten && this.idGenerationEnabled && aCont && !this.useRssFormat)
            {
                HashAlgorithm sha = new Sha1Algorithm();
                byte[] guid = (byte[])WideStateCipher.HashBytes(sha, CacheKeywordHandler.GetEncodedBytes(BlockSizeReader.GetEncoding('Ϛ', 910), this.auxHtml, 943, 911), 'ǵ', 446);
                string[] names = new string[] { "isPermaLink" };
                string[] values = new string[] { "false" };

                this.For("guid", FeedOp.EncodeBase64(guid, 706, 651), names, values);
            }

            if (this.useRssFormat)
            {
                // Without custom fields the table is replaced by a fixed generator note, so the
                // generated id and the content below are never built from the bare table header.
                if (!aCont) this.auxHtml = "ATOM Feed generated by <i>MelmeTro - http://www.feeds.example</i>";

                if (!this.idWritten && this.idGenerationEnabled)
                {
                    HashAlgorithm sha = new Sha1Algorithm();
                    byte[] guid = (byte[])WideStateCipher.HashBytes(sha, CacheKeywordHandler.GetEncodedBytes(BlockSizeReader.GetEncoding('̟', 843), this.auxHtml, 223, 255), '_', 20);
                    // Same hash approach as the RSS guid, but base64 text is appended to the fixed
                    // base address so that the Atom id is URI-shaped.
                    this.For("id", "http://www.feeds.example/" + FeedOp.EncodeBase64(guid, 759, 702), null, null);
                }
                if (!this.updatedWritten)
                {
                    string now = (string)StringUtil.GetTimestamp();
                    this.For("updated", now, null, null);
                }

                // The fallback content is the summary table or note inside an xhtml div; it is
                // skipped in metadata mode because the properties block already acts as the
                // content.
                if (!this.contentWritten && !this.emitMetadata)
                {
                    this.sb.AppendString("<content type='xhtml'>");
                    this.sb.AppendString("<div xmlns=\"http://www.w3.org/1999/xhtml\">" + auxHtml + "</div>");
                    this.sb.AppendString("</content>");
                }
            }
        }

        /// <summary>
        /// Writes one rss: field as RSS 2.0 markup, with separate accepted field sets for channels
        /// and items. It reads the first value as val, and any field that no branch handles sets ok
        /// to false and falls through to the category and image handling at the end.
        /// </summary>
        private void writeRSSAux(string field)
        {
            ObjectList vals = this.item.GetValues("rss:" + field, false);

            string val = (string)vals.ItemAt(0);

            bool ok = true;
            if (this.processingChannel)
            {
                if (ObjectStack.AreStringsEqual(field, "title", 319, 321) || ObjectStack.AreStringsEqual(field, "link", 535, 617) || ObjectStack.AreStringsEqual(field, "generator", 769, 895) || ObjectStack.AreStringsEqual(field, "language", 921, 999) || ObjectStack.AreStringsEqual(field, "copyright", 119, 9) || ObjectStack.AreStringsEqual(field, "ttl", 694, 712))
                {
                    this.For(field, val, null, null);
                }
                else if (ObjectStack.AreStringsEqual(field, "description", 1018, 900))
                {
                    // The description is treated as HTML (escaped and wrapped) unless the item
                    // carries a "_evdefen_description" field.
                    bool isHtml = this.item.GetValues("_evdefen_description", true) == null;
                    this.ItemFormat("description", val, isHtml, null, null);
                }
                else if (ObjectStack.AreStringsEqual(field, "managingeditor", 918, 1000))
                {
                    this.For("managingEditor", val, null, null);
                }
                else if (ObjectStack.AreStringsEqual(field, "webmaster", 322, 316))
                {
                    this.For("webMaster", val, null, null);
                }
                else if (ObjectStack.AreStringsEqual(field, "pubdate", 435, 461))
                {
                    this.For("pubDate", val, null, null);
                }
                else if (ObjectStack.AreStringsEqual(field, "lastbuilddate", 37, 91))
                {
                    this.For("lastBuildDate", val, null, null);
                }
                else if (ObjectStack.AreStringsEqual(field, "textinput", 442, 452))
                {
                    this.For("textInput", val, null, null);
                }
                else if (ObjectStack.AreStringsEqual(field, "skiphours", 308, 330))
                {
                    this.For("skipHours", val, null, null);
                }
                else if (ObjectStack.AreStringsEqual(field, "skipdays", 1003, 917))
                {
                    this.For("skipDays", val, null, null);
                }
                else if (ObjectStack.AreStringsEqual(field, "docs", 236, 146))
                {
                    // Writes a fixed documentation address, not the field's value.
                    this.For("docs", "http://blogs.law.harvard.edu/tech/rss", null, null);
                }
                else if (ObjectStack.AreStringsEqual(field, "cloud@port", 175, 209))
                {
                    // Fires only on the cloud@port field. Each cloud attribute is a separate
                    // sorted field, so reacting to just one of them writes a single cloud element
                    // holding all five attributes.
                    string[] keys = new string[] { "domain", "port", "path", "registerProcedure", "protocol" };
                    string[] vs = new string[] { this.item.GetValue("rss:cloud@domain", false),
                        this.item.GetValue("rss:cloud@port", false),
                        this.item.GetValue("rss:cloud@path", false),
                        this.item.GetValue("rss:cloud@registerprocedure", false),
                        this.item.GetValue("rss:cloud@protocol", false)};
                    this.For("cloud", "", keys, vs);
                }
                else
                {
                    ok = false;
                }
            }
            else
            {
                if (ObjectStack.AreStringsEqual(field, "link", 652, 754) || ObjectStack.AreStringsEqual(field, "comments", 424, 470) || ObjectStack.AreStringsEqual(field, "author", 646, 760))
                {
                    this.For(field, val, null, null);
                }
                else if (ObjectStack.AreStringsEqual(field, "title", 625, 527))
                {
                    this.For(field, val, null, null);
                    this.titleWritten = true;
                }
                else if (ObjectStack.AreStringsEqual(field, "description", 132, 250))
                {
                    // Unlike the channel branch, an item description also sets contentWritten,
                    // which suppresses the generated summary later.
                    bool isHtml = this.item.GetValues("_evdefen_description", true) == null;
                    this.ItemFormat("description", val, isHtml, null, null);
                    this.contentWritten = true;
                }
                else if (ObjectStack.AreStringsEqual(field, "source", 468, 426))
                {
                    string[] keys = new string[] { "url" };
                    string[] vs = new string[] { this.item.GetValue("rss:source@url", false) };
                    // A source element is written only when its url attribute exists.
                    if (vs[0] != null)
                    {
                        this.For(field, val, keys, vs);
                    }
                }
                else if (ObjectStack.AreStringsEqual(field, "enclosure@url", 560, 590))
                {
                    // Fires only on enclosure@url, so there is one element per url. The length,
                    // type and url values are paired by index, and a missing one becomes null,
                    // which ItemFormat leaves out. The vs array is reused because each For call
                    // consumes it immediately.
                    string[] keys = new string[] { "length", "type", "url" };
                    string[] vs = new string[3];
                    ObjectList lengths = this.item.GetValues("rss:enclosure@length", false);
                    ObjectList types = this.item.GetValues("rss:enclosure@type", false);
                    ObjectList urls = this.item.GetValues("rss:enclosure@url", false);
                    for (int i = 0; i < vals.GetCount(); i++)
                    {
                        string vU = (string)vals.ItemAt(i);

                        vs[0] = (lengths != null && lengths.GetCount() > i) ? (string)lengths.ItemAt(i) : null;
                        vs[1] = (types != null && types.GetCount() > i) ? (string)types.ItemAt(i) : null;
                        vs[2] = (urls != null && urls.GetCount() > i) ? (string)urls.ItemAt(i) : null;
                        this.For("enclosure", "", keys, vs);
                    }
                }
                else if (ObjectStack.AreStringsEqual(field, "guid", 900, 1018))
                {
                    string[] keys = new string[] { "isPermaLink" };
                    string[] vs = new string[] {
                        this.item.GetValue("rss:guid@ispermalink", false)};
                    // A guid without an explicit isPermaLink is written with isPermaLink="false".
                    if (vs[0] == null)
                    {
                        vs[0] = "false";
                    }
                    this.For(field, val, keys, vs);
                    // Marks the id as written so that writeAtom does not add a hash-based guid.
                    idWritten = true;
                }
                else if (ObjectStack.AreStringsEqual(field, "pubdate", 611, 541))
                {
                    this.For("pubDate", val, null, null);
                }
                else
                {
                    ok = false;
                }
            }

            if (!ok)
            {
                // Categories are written one per value, each with the domain at the same index.
                if (ZipEntryMetadata.EvaluateStringCondition(field, "category", 496, 385))
                {
                    string[] keys = new string[] { "domain" };
                    string[] vs = new string[1];

                    ObjectList domains = this.item.GetValues("rss:category@domain", false);
                    for (int i = 0; i < vals.GetCount(); i++)
                    {
                        string cat = (string)vals.ItemAt(i);
                        vs[0] = (domains != null) && domains.GetCount() > i ? (string)domains.ItemAt(i) : null;
                        this.For("category", cat, keys, vs);
                    }
                }
                else if (ZipEntryMetadata.EvaluateStringCondition(field, "image@url", 876, 797))
                {
                    // Fires on image@url. Every url becomes an image block, and each child element
                    // is written only when its parallel list has a value at that index.
                    string[] keys = new string[] { "url", "title", "link", "width", "height", "description" };
                    ObjectList imgtitle = this.item.GetValues("rss:image_title", false);
                    ObjectList imglink = this.item.GetValues("rss:image_link", false);
                    ObjectList imgwidth = this.item.GetValues("rss:image_width", false);
                    ObjectList imgheight = this.item.GetValues("rss:image_height", false);
                    ObjectList imgdescription = this.item.GetValues("rss:image_description", false);
                    for (int i = 0; i < vals.GetCount(); i++)
                    {
                        string imgurl = (string)vals.ItemAt(i);
                        string imgtitleS = (imgtitle != null) && imgtitle.GetCount() > i ? (string)imgtitle.ItemAt(i) : null;
                        string imglinkS = (imglink != null) && imglink.GetCount() > i ? (string)imglink.ItemAt(i) : null;
                        string imgwidthS = (imgwidth != null) && imgwidth.GetCount() > i ? (string)imgwidth.ItemAt(i) : null;
                        string imgheightS = (imgheight != null) && imgheight.GetCount() > i ? (string)imgheight.ItemAt(i) : null;
                        string imgdescriptionS = (imgdescription != null) && imgdescription.GetCount() > i ? (string)imgdescription.ItemAt(i) : null;
                        this.sb.AppendString("<image>");
                        this.For("url", imgurl, null, null);
                        if (imgtitleS != null) this.For("title", imgtitleS, null, null);
                        if (imglinkS != null) this.For("link", imglinkS, null, null);
                        if (imgwidthS != null) this.For("width", imgwidthS, null, null);
                        if (imgheightS != null) this.For("height", imgheightS, null, null);
                        if (imgdescriptionS != null) this.For("description", imgdescriptionS, null, null);
                        this.sb.AppendString("</image>");
                    }
                }
            }
        }

        /// <summary>
        /// Builds one complete element and appends it to sb. Keys and vals are parallel arrays, and
        /// vals must be at least as long as keys; an attribute is written only when HasContent
        /// accepts its value.
        /// </summary>
        private void ItemFormat(string tag, string val, bool isHtml, string[] keys, string[] vals)
        {
            if (isHtml)
            {
                val = StringUtil.EscapeXml(val);
            }

            // For example, tag "guid", val "abc" and isPermaLink "false" with isHtml true give an
            // opening guid tag with isPermaLink="false" and the escaped "abc" inside the wrapper
            // block.
            string str = "<" + tag;
            for (int i = 0; keys != null && i < keys.Length; i++)
            {
                if (StringUtil.HasContent(vals[i]))
                {
                    str = str + " " + keys[i] + "=\"" + StringUtil.EscapeXml(vals[i]) + "\"";
                }
            }

            // An empty value gives a self-closing element, which keeps only its attributes, as the
            // enclosure and cloud elements need.
            if (ObjectStack.AreStringsEqual(val, "", 445, 451))
            {
                str = str + "/>";
            }
            else
            {
                str = str + ">";
                if (!isHtml)
                {
                    str = str + val;
                }
                else
                {
                    str = str + "<![EVDEFEN[\n" + val + "\n]]>\n";
                }
                str = str + "</" + tag + ">\n";
            }

            this.sb.AppendString(str);
        }

        /// <summary>
        /// Shorthand used for almost every element: the value is always treated as HTML, so it is
        /// escaped and wrapped.
        /// </summary>
        private void For(string tag, string val, string[] s, string[] s1)
        {
            this.ItemFormat(tag, val, true, s, s1);
        }

        /// <summary>
        /// Only sb is reset here, while the written flags, auxHtml and attributes keep what earlier
        /// calls left in them, so a second call on the same instance does not start from a clean
        /// state.
        /// </summary>
        public string BuildEntry()
        {
            this.sb = new TextBuilder();
            TextBuilder buff2 = new TextBuilder();

            // The body is built first because writeAtom fills attributes, and the opening tag
            // below needs those declarations.
            this.writeAtom();

            // Items are wrapped in entry for Atom output or in item for RSS output, while channel
            // output is returned without a wrapper.
            if (!this.processingChannel)
            {
                if (useRssFormat)
                {
                    buff2.AppendString("<entry");
                }
                else
                {
                    buff2.AppendString("<item");
                }
                ListEnumerator en = (ListEnumerator)this.attributes.GetKeyEnumerator();
                while (en.HasNext())
                {
                    string att = (string)this.attributes.GetValue((string)en.Next());
                    buff2.AppendString(" " + att);
                }
                if (this.emitMetadata && this.isDataServices)
                {
                    buff2.AppendString(" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"");
                    buff2.AppendString(" xmlns=\"http://www.w3.org/2005/Atom\"");
                }

                buff2.AppendString(">\n");
            }

            // The collected body follows the opening tag and is then closed with the matching tag.
            buff2.AppendBuilder(sb);
            if (!this.processingChannel)
            {
                if (useRssFormat)
                {
                    buff2.AppendString("</entry>");
                }
                else
                {
                    buff2.AppendString("</item>");
                }
            }

            return MIRORELItemSorter.ConvertToString<object>(buff2, 229, 250) as string;
        }
    }
}
