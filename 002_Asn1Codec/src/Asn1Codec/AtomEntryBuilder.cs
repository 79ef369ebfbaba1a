/*
 * Builds the XML text of one feed entry, channel or item from a FeedElement whose values are keyed
 * by strings such as "rss:title", "atom:link@href" or "prefix:name". GetEntryXml resets the body
 * buffer and calls WriteFields, which goes one of two ways. In the Atom way (UseRssItem) it maps
 * the RSS fields into a second FeedElement with MapRssToAtom and writes Atom elements. In the RSS
 * way it writes RSS elements directly. Both ways write custom-prefixed fields as plain elements
 * and collect their namespace declarations and an HTML summary table. The written flags that the
 * writers set then decide which fallback description, content, id or updated elements are still
 * added, and GetEntryXml wraps the body in an entry or item tag that carries the collected
 * namespaces.
 */
namespace Asn1Codec
{ 
    using System;
    using System.Collections;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>Holds the Atom document an entry builder fills.</summary>
    internal partial class ColumnFinder
    {
        /// <summary>
        /// Wraps the FeedElement in Q so the builder can swap in a fresh Atom-side store, as
        /// MapRssToAtom does, without changing the holder reference.
        /// </summary>
        internal sealed class AtomDocumentHolder
        {
            internal FeedElement Q;
        }
    }

    internal sealed class AtomEntryBuilder
    {
        /// <summary>
        /// Declares prefix x with the anonymous namespace URI, and x is the prefix WriteFields
        /// gives keys that have no colon. The fallback in WriteFields uses the same URI for any
        /// prefix whose declaration cannot be built.
        /// </summary>
        public const string MirorelNamespaceDeclaration = "xmlns:x=\"http://www.feedengine.example/ns?BeldeVio/v2/anonymous/\"";

        /// <summary>
        /// Source fields for this entry, which every writer except the Atom-side ones reads.
        /// </summary>
        private FeedElement item = null;
        /// <summary>
        /// The HTML summary table, grown one row per custom value by AppendSummaryRow. It has no
        /// closing tag until WriteFields appends one just before the table is used as a description
        /// or content.
        /// </summary>
        private string summaryHtml = "<table><tr><th>Name</th><th>Value</th></tr>";
        /// <summary>
        /// Declarations the enclosing document already carries, keyed by prefix; a custom prefix
        /// whose declaration matches one here is not declared again on the entry.
        /// </summary>
        private ObjectHashtable knownNamespaces = null;

        /// <summary>
        /// Set by the content, subtitle and RSS description writers; when it stays false,
        /// WriteFields adds the summary table as a description or content instead.
        /// </summary>
        public bool ContentWritten = false;
        /// <summary>
        /// Set when an id or guid is written; while false and GenerateIds is on, WriteFields
        /// derives an id from summaryHtml.
        /// </summary>
        public bool IdWritten = false;
        public bool TitleWritten = false;
        /// <summary>
        /// Only the Atom way reads this: when false, WriteFields writes the current time as the
        /// updated element.
        /// </summary>
        public bool UpdatedWritten = false;
        public bool IncludeDescription = true;
        public bool GenerateIds = true;

        /// <summary>
        /// Declarations to put on the opening tag, keyed by prefix so a prefix seen several times
        /// is declared once.
        /// </summary>
        private ObjectHashtable namespaces = new ObjectHashtable();
        /// <summary>
        /// True selects Atom output wrapped in an entry tag; false selects RSS output wrapped in an
        /// item tag.
        /// </summary>
        public bool UseRssItem = false;
        /// <summary>
        /// True means the fields belong to the feed or channel itself. Then no wrapper tag is
        /// written, description maps to subtitle, and ids are neither written from atom:id nor
        /// prefixed.
        /// </summary>
        public bool IsAtomSource = false;
        private XmlNamespaceDeclaration declaration = new XmlNamespaceDeclaration();
        /// <summary>
        /// Element text gathered by the writers; GetEntryXml replaces it with a fresh buffer on
        /// each call.
        /// </summary>
        private TextBuilder body = new TextBuilder();
        /// <summary>
        /// When set, custom fields are written inside a content element of type application/xml
        /// with an m:properties block, and their prefixes are bound to the data services namespace.
        /// </summary>
        public bool UseMetadata = false;
        public bool EmitNamespaces = false;
        /// <summary>
        /// Atom-side field store filled by MapRssToAtom and read by WriteAtomElement, WriteLinks,
        /// WritePersons, WriteCategories and WriteTextConstruct.
        /// </summary>
        private ColumnFinder.AtomDocumentHolder atomDocument;

        /// <summary>
        /// Starts with an empty Atom-side store; nothing is written until GetEntryXml is called.
        /// </summary>
        internal AtomEntryBuilder (ObjectHashtable knownNamespaces, bool isAtomSource, FeedElement item) 
        {
            this.atomDocument = new ColumnFinder.AtomDocumentHolder();
            this.knownNamespaces = knownNamespaces;
            this.IsAtomSource = isAtomSource;
            this.item = item;
            this.atomDocument.Q = new FeedElement();
        }

        /// <summary>
        /// Fills a fresh Atom-side store from the item. The first pass copies every field under its
        /// own key, so any atom: value the item already has wins. The second pass fills an Atom key
        /// only when it is still empty.
        /// </summary>
        private void MapRssToAtom() 
        {
            object names = item.SelectItems("", false);
            this.atomDocument.Q = new FeedElement();
            for (int i = 0; i < ((ObjectStack2)names).GetCount(); i++) 
            {
                string name = (string)((ObjectStack2)names).GetAt(i);
                this.atomDocument.Q.AssignAttributeValues(name, item.FindValues(name, false));
            }

            names = item.SelectItems("", false);
            for (int i = 0; i < ((ObjectStack2)names).GetCount(); i++) 
            {
                try 
                {
                    string name = (string)((ObjectStack2)names).GetAt(i);
                    ArrayList values = item.FindValues(name, false) as ArrayList;
                    // Drops the first four characters, the length of "rss:"; for "rss:pubdate"
                    // this gives "pubdate". The branches below test only the resulting suffix.
                    string field = ByteConverter.SubstringFrom(name, "rss:".Length);
                    if ((field.Equals("title"))) 
                    {
                        if (atomDocument.Q.FindValues("atom:title", false) == null) 
                        {
                            atomDocument.Q.AssignAttributeValues("atom:title", (ObjectStack2)values);
                        }
                    }
                    else if ((field.Equals("description"))) 
                    {
                        // An item description becomes Atom content, while a channel description
                        // becomes the feed subtitle.
                        if (!(this.IsAtomSource)) 
                        {
                            if (atomDocument.Q.FindValues("atom:content", false) == null) 
                            {
                                atomDocument.Q.AssignAttributeValues("atom:content", (ObjectStack2)values);
                            }							
                        }
                        else 
                        {
                            if (atomDocument.Q.FindValues("atom:subtitle", false) == null) 
                            {
                                atomDocument.Q.AssignAttributeValues("atom:subtitle", (ObjectStack2)values);
                            }
                        }
                    }
                    else if ((field.Equals("guid"))) 
                    {
                        if (atomDocument.Q.FindValues("atom:id", false) == null) 
                        {
                            atomDocument.Q.AssignAttributeValues("atom:id", (ObjectStack2)values);
                        }
                    }
                    else if ((field.Equals("pubdate"))) 
                    {
                        if (atomDocument.Q.FindValues("atom:updated", false) == null) 
                        {
                            atomDocument.Q.AssignAttributeValues("atom:updated", (ObjectStack2)values);
                        }
                    }
                    else if ((field.Equals("link"))) 
                    {
                        // Links are mapped only when the store has no atom:link@href yet. Every
                        // RSS link is then added as an alternate link, followed by the enclosures
                        // as enclosure links.
                        if (atomDocument.Q.FindValues("atom:link@href", false) == null) 
                        {
                            for (int t = 0; t < ((ObjectStack2)values).GetCount(); t++) 
                            {
                                string href = (string)((ObjectStack2)values).GetAt(t);
                                atomDocument.Q.SetAttributeValue("atom:link@href", href);
                                atomDocument.Q.SetAttributeValue("atom:link@rel", "alternate");
                            }

                            ArrayList enclosures = item.FindValues("enclosure@url", false) as ArrayList;
                            if ((enclosures != null)) 
                            {
                                for (int t = 0; t < ((ObjectStack2)enclosures).GetCount(); t++) 
                                {
                                    string href = (string)((ObjectStack2)enclosures).GetAt(t);
                                    atomDocument.Q.SetAttributeValue("atom:link@href", href);
                                    atomDocument.Q.SetAttributeValue("atom:link@rel", "enclosure");
                                    // Each enclosure length is stored under a numbered key; the
                                    // first enclosure (t = 0) gives "atom:link@length#1", read
                                    // with position t + 1.
                                    object length = item.GetValueAt("rss:enclosure@length", t + 1);
                                    atomDocument.Q.SetAttribute("atom:link@length#" + (t + 1), (string)length);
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
        /// Adds one table row per value of the named field, with name and value XML-escaped. The
        /// field must exist, since its value list is used without a null check.
        /// </summary>
        private void AppendSummaryRow(string name) 
        {
            object values = item.FindValues(name, false);
            for (int i = 0; i < ((ObjectStack2)values).GetCount(); i++) 
            {
                object value = (string)((ObjectStack2)values).GetAt(i);
                this.summaryHtml = summaryHtml + "<tr><td>" + Utilities2.XmlEscape(name) + "</td><td>" + Utilities2.XmlEscape((string)value) + "</td></tr>";
            }
        }

        private void WriteCategories(string element) 
        {
            string key = "atom:" + element;
            ArrayList values = (System.Collections.ArrayList)atomDocument.Q.FindValues(key, false);
            ArrayList terms = (System.Collections.ArrayList)atomDocument.Q.FindValues(key + "@term", false);
            ArrayList schemes = (System.Collections.ArrayList)atomDocument.Q.FindValues(key + "@scheme", false);
            ArrayList labels = (System.Collections.ArrayList)atomDocument.Q.FindValues(key + "@label", false);

            for (int t = 0; t < ((ObjectStack2)values).GetCount(); t++) 
            {
                string term = "undefined";
                string text = Utilities2.XmlEscape((string)((ObjectStack2)values).GetAt(t));
                if ((((object)terms is ObjectStack2) && (((ObjectStack2)terms).GetCount() > t && ((ObjectStack2)terms).GetAt(t) != null))) 
                {
                    term = (string)((ObjectStack2)terms).GetAt(t);
                }

                body.Append("<" + element + " term=\"" + Utilities2.XmlEscape(term) + "\" ");
                if ((((object)schemes is ObjectStack2) && (((ObjectStack2)schemes).GetCount() > t && ((ObjectStack2)schemes).GetAt(t) != null))) 
                {
                    body.Append(" scheme=\"" + Utilities2.XmlEscape((string)((ObjectStack2)schemes).GetAt(t)) + "\" ");
                }

                if (((labels != null) && (((ObjectStack2)labels).GetCount() > t && ((ObjectStack2)labels).GetAt(t) != null))) 
                {
                    body.Append(" label=\"" + Utilities2.XmlEscape((string)((ObjectStack2)labels).GetAt(t)) + "\" ");
                }

                body.Append(">");
                body.Append(text);
                body.Append("</" + element + ">");
            }
        }

        /// <summary>
        /// Writes the Atom element for one field name, using the first value as the scalar. Nothing
        /// is written when the store has no values for the name, and unknown names are ignored.
        /// Multi-valued names hand off to the list writers, which read all their own parallel
        /// lists.
        /// </summary>
        private void WriteAtomElement(string name) 
        {
            object values = atomDocument.Q.FindValues("atom:" + name, false);
            if ((values != null)) 
            {
                string value = (string)((ObjectStack2)values).GetAt(0);
                if (name.Equals("content") && !(this.IsAtomSource)) 
                {
                    this.WriteTextConstruct("content");
                    this.ContentWritten = true;
                } 
                else if (name.Equals("subtitle") && (this.IsAtomSource)) 
                {
                    this.WriteTextConstruct("subtitle");
                    this.ContentWritten = true;
                } 
                else if ((name.Equals("id")) && !(this.IsAtomSource)) 
                {
                    if (value == null || !value.StartsWith("http://")) 
                    {
                        value = "http://www.feedengine.example/" + value;
                    }
                    this.WriteElement("id", value, null, null);
                    this.IdWritten = true;
                } 
                else if (name.Equals("author_name")) 
                {
                    this.WritePersons("author");
                } 
                else if (name.Equals("title")) 
                {
                    this.WriteTextConstruct("title");
                    this.TitleWritten = true;
                } 
                else if (name.Equals("category")) 
                {
                    this.WriteCategories("category");
                } 
                else if (name.Equals("contributor_name")) 
                {
                    this.WritePersons("contributor");
                } 
                else if ((name.Equals("link@href"))) 
                {
                    this.WriteLinks("link");
                } 
                else if (name.Equals("updated")) 
                {
                    this.WriteElement("updated", value, null, null);
                    this.UpdatedWritten = true;
                }
            }
        }

        /// <summary>
        /// The href list drives the loop, one self-closing link per href. The rel, type, hreflang,
        /// title and length lists are matched to it by index, so with two hrefs and one rel the
        /// second link has no rel. The href list must exist.
        /// </summary>
        private void WriteLinks(string element) 
        {
            string key = "atom:" + element;
            ArrayList hrefs = atomDocument.Q.FindValues(key + "@href", false) as ArrayList;
            ArrayList rels = atomDocument.Q.FindValues(key + "@rel", false) as ArrayList;
            ArrayList types = atomDocument.Q.FindValues(key + "@type", false) as ArrayList;
            ArrayList hreflangs = atomDocument.Q.FindValues(key + "@hreflang", false) as ArrayList;
            ArrayList titles = atomDocument.Q.FindValues(key + "@title", false) as ArrayList;
            ArrayList lengths = atomDocument.Q.FindValues(key + "@length", false) as ArrayList;

            for (int w = 0; w < ((ObjectStack2)hrefs).GetCount(); w++) 
            {
                body.Append("<" + element + " href=\"" + Utilities2.XmlEscape((string)((ObjectStack2)hrefs).GetAt(w)) + "\" ");

                if ((((object)rels is ObjectStack2) && (((ObjectStack2)rels).GetCount() > w && ((ObjectStack2)rels).GetAt(w) != null))) 
                {
                    body.Append(" rel=\"" + Utilities2.XmlEscape((string)((ObjectStack2)rels).GetAt(w)) + "\" ");
                }

                if ((((object)types is ObjectStack2) && (((ObjectStack2)types).GetCount() > w && ((ObjectStack2)types).GetAt(w) != null))) 
                {
                    body.Append(" type=\"" + Utilities2.XmlEscape((string)((ObjectStack2)types).GetAt(w)) + "\" ");
                }

                if ((((object)hreflangs is ObjectStack2) && (((ObjectStack2)hreflangs).GetCount() > w && ((ObjectStack2)hreflangs).GetAt(w) != null))) 
                {
                    body.Append(" hreflang=\"" + Utilities2.XmlEscape((string)((ObjectStack2)hreflangs).GetAt(w)) + "\" ");
                }

                if ((((object)titles is ObjectStack2) && (((ObjectStack2)titles).GetCount() > w && ((ObjectStack2)titles).GetAt(w) != null))) 
                {
                    body.Append(" title=\"" + Utilities2.XmlEscape((string)((ObjectStack2)titles).GetAt(w)) + "\" ");
                }

                if ((((object)lengths is ObjectStack2) && (((ObjectStack2)lengths).GetCount() > w && ((ObjectStack2)lengths).GetAt(w) != null))) 
                {
                    body.Append(" length=\"" + Utilities2.XmlEscape((string)((ObjectStack2)lengths).GetAt(w)) + "\" ");
                }

                body.Append("/>");
            }
        }

        /// <summary>
        /// One element per atom:{element}_name value, with the optional uri and email children
        /// matched by index. The name list must exist.
        /// </summary>
        private void WritePersons(string element) 
        {
            string key = "atom:" + element;
            ArrayList names = atomDocument.Q.FindValues(key + "_name", false) as ArrayList;
            ArrayList uris = atomDocument.Q.FindValues(key + "_uri", false) as ArrayList;
            ArrayList emails = atomDocument.Q.FindValues(key + "_email", false) as ArrayList;
            for (int q = 0; q < ((ObjectStack2)names).GetCount(); q++) 
            {
                body.Append("<" + element + ">");
                body.Append("<name>" + Utilities2.XmlEscape((string)((ObjectStack2)names).GetAt(q)) + "</name>");
                if ((((object)uris is ObjectStack2) && (((ObjectStack2)uris).GetCount() > q && ((ObjectStack2)uris).GetAt(q) != null))) 
                {
                    body.Append("<uri>" + Utilities2.XmlEscape((string)((ObjectStack2)uris).GetAt(q)) + "</uri>");
                }

                if ((((object)emails is ObjectStack2) && (((ObjectStack2)emails).GetCount() > q && ((ObjectStack2)emails).GetAt(q) != null))) 
                {
                    body.Append("<email>" + Utilities2.XmlEscape((string)((ObjectStack2)emails).GetAt(q)) + "</email>");
                }

                body.Append("</" + element + ">");
            }
        }

        private void WriteTextConstruct(string element) 
        {
            string key = "atom:" + element;
            string text = atomDocument.Q.ResolveValue(key, false);
            string type = atomDocument.Q.ResolveValue(key + "@type", false);
            if ((type == null)) 
            {
                type = "html";
            }

            if (!(type.Equals("xhtml"))) 
            {
                text = Utilities2.XmlEscape(text);
            }

            body.Append("<" + element + " type=\"" + Utilities2.XmlEscape(type) + "\">");
            body.Append(text);
            body.Append("</" + element + ">");
        }

        /// <summary>
        /// Writes every field into body and then adds the fallbacks. The fallback checks read the
        /// written flags, so they must run after all the element writers.
        /// </summary>
        private void WriteFields() 
        {
            ArrayList names = item.SelectItems(null, false);
            if ((UseRssItem)) 
            {
                // The RSS fields are first turned into Atom keys, and each Atom key, stripped of
                // "atom:", goes to WriteAtomElement. Because of this, rss: fields are skipped in
                // the loop below.
                this.MapRssToAtom();
                ArrayList atomNames = atomDocument.Q.SelectItems(null, false);

                for (int j = 0; j < ((ObjectStack2)atomNames).GetCount(); j++) 
                {
                    string name = ByteConverter.SubstringFrom((string)((ObjectStack2)atomNames).ReadAt(j), "atom:".Length);
                    this.WriteAtomElement(name);
                }
            }

            bool hasCustomFields = false;
            if ((names != null)) 
            {
                MelmeTro.Formatters.sysdatetime.SortList<ArrayList>(names, '\u0112', 279);
                if (UseMetadata)
                {
                    body.Append("<content type=\"application/xml\">\n");
                    body.Append("\t\t<m:properties>\n");
                }

                for (int j = 0; j < ((ObjectStack2)names).GetCount(); j++) 
                {
                    string key = (string)((ObjectStack2)names).GetAt(j);
                    string prefix = null;
                    string name = null;

                    // Splits the key at the first colon: "dc:creator" gives prefix "dc" and name
                    // "creator", while a colon-less "price" gives prefix "x" and name "price".
                    int colon = key.IndexOf(':');
                    if ((colon != (-1))) 
                    {
                        prefix = ByteConverter.Substring(key, 0, colon);
                        name = ByteConverter.SubstringFrom(key, colon + 1);
                    }
                    else 
                    {
                        prefix = "x";
                        name = key;
                    }

                    if ((prefix != null)) 
                    {
                        if ((prefix.Equals("rss"))) 
                        {
                            if ((!(UseRssItem))) 
                            {
                                this.WriteRssElement(name);
                            }
                        } 
                        else if ((prefix.Equals("atom"))) 
                        {
                            // atom: keys are never written by this loop; in the Atom way they were
                            // already written through the mapped store.
                            continue;
                        } 
                        else 
                        {
                            // Any other prefix is a custom field. It marks that the summary table
                            // has content, adds its values to the table and registers a namespace
                            // declaration.
                            hasCustomFields = true;
                            string nsDeclaration = "";
                            if ((UseMetadata)) 
                            {
                                nsDeclaration = declaration.BuildDeclaration(prefix, "http://schemas.microsoft.com/ado/2007/08/dataservices");
                            }
                            else 
                            {
                                nsDeclaration = declaration.BuildDeclaration(prefix, item.LookupAttribute(prefix));
                            }
                            this.AppendSummaryRow(key);  
                            // The declaration is registered unless the enclosing document already
                            // has exactly the same one for this prefix; a null declaration gets
                            // the anonymous namespace instead.
                            if ((!((knownNamespaces != null) && (knownNamespaces.Get(prefix) != null && ((string)knownNamespaces.Get(prefix)).Equals(nsDeclaration))))) 
                            {
                                if ((nsDeclaration != null)) 
                                {
                                    namespaces.Put(prefix, nsDeclaration);
                                } 
                                else 
                                {
                                    namespaces.Put(prefix, "xmlns:" + prefix + "=\"http://www.feedengine.example/ns?BeldeVio/v2/anonymous/\"");
                                }
                            }

                            // Keys with '@' are attribute values. They still count as custom
                            // fields, add table rows and register their namespace, but they
                            // produce no element of their own.
                            if ((key.IndexOf('@') == (-1))) 
                            {
                                object values = item.FindValues(key, false);
                                for (int z = 0; z < ((ObjectStack2)values).GetCount(); z++) 
                                {
                                    string value = (string)((ObjectStack2)values).GetAt(z);
                                    this.WriteElement(prefix + ":" + name, value, null, null);
                                }
                            }
                        }	
                    }
                }
                if (UseMetadata)
                {
                    body.Append("\t\t</m:properties>\n");
                    body.Append("</content>\n");
                }
            }

            // In the RSS way, an item with custom fields and no description of its own gets the
            // closed summary table as an escaped description.
            if ((!(ContentWritten) && !(this.IsAtomSource) && (hasCustomFields) && (IncludeDescription))) 
            {
                this.summaryHtml = summaryHtml + "</table>";
                this.WriteElement("description", this.summaryHtml, true, null, null);
            }

            // In the RSS way, an item with custom fields and no guid gets a non-permalink guid. It
            // is the Base64 text of a hash over summaryHtml, computed after the table is closed
            // when the description step above ran.
            if ((!(this.IdWritten) && (this.GenerateIds) && (hasCustomFields) && !(UseRssItem))) 
            {
                HashAlgorithm hasher = new Sha1Hash();
                object hash = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hasher, MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, Encoding>(CryptoHelper2.SelectEncoding('\u028E', '\u02F7'), this.summaryHtml, 491, 483), 239, 229);
                string[] attributeNames = new string[] {"isPermaLink"};
                string[] attributeValues = new string[] {"false"};
                this.WriteElement("guid", EvdeFen.Sql.ProxyIDataAccess.ToBase64Text((byte[])hash, 228, '\u0093'), attributeNames, attributeValues);
            }

            if ((UseRssItem)) 
            {
                if ((!(hasCustomFields))) 
                {
                    // With no custom fields, the table is replaced by fixed text, so the generated
                    // id and content below come from that text.
                    this.summaryHtml = "ATOM Feed generated by <i>MelmeTro - http://www.feedengine.example</i>";
                }

                if ((!(this.IdWritten) && (this.GenerateIds))) 
                {
                    HashAlgorithm hasher = new Sha1Hash();
                    // The hash here is taken before the table may be closed further down, so the
                    // id comes from the table text as it stands at this point.
                    object hash = ReplaySocket.ComputeKeyedHash<HashAlgorithm>(hasher, MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, Encoding>(CryptoHelper2.SelectEncoding('\u0326', '\u035F'), this.summaryHtml, 813, 805), 336, 346);
                    this.WriteElement("id", "http://www.feedengine.example/" + EvdeFen.Sql.ProxyIDataAccess.ToBase64Text((byte[])hash, 366, '\u0119'), null, null);
                }

                if ((!(this.UpdatedWritten))) 
                {
                    object updated = Utilities2.GetIsoTimestamp();
                    this.WriteElement("updated", (string)updated, null, null);
                }

                // The summary is written as xhtml content. The table is closed here only if the
                // description step did not already close it, that is for a channel or when
                // IncludeDescription is off.
                if ((!(this.ContentWritten) && !(UseMetadata))) 
                {
                    if ((hasCustomFields) && ((this.IsAtomSource) || !(IncludeDescription)))
                        this.summaryHtml = summaryHtml + "</table>";
                    body.Append("<content type='xhtml'>");
                    body.Append("<div xmlns=\"http://www.w3.org/1999/xhtml\">" + this.summaryHtml + "</div>");
                    body.Append("</content>");
                }
            }
        }

        /// <summary>
        /// Writes one RSS element for the field "rss:{name}", first lowercase keys mapped to the
        /// RSS element names, such as "managingeditor" to managingEditor. The name must come from
        /// the item's own keys, since its first value is read with no null check. Channel fields
        /// and item fields are handled by separate branches, and names neither branch knows fall
        /// through to the category and image writers.
        /// </summary>
        private void WriteRssElement(string name) 
        {
            ArrayList values = item.FindValues("rss:" + name, false) as ArrayList;
            string value = (string)((ObjectStack2)values).GetAt(0);
            bool handled = true;

            if ((this.IsAtomSource)) 
            {
                if (name.Equals("title") || name.Equals("link") || name.Equals("generator") || name.Equals("language") || name.Equals("copyright") || name.Equals("ttl")) 
                {
                    this.WriteElement(name, value, null, null);
                } 
                else if ((name.Equals("description"))) 
                {
                    // The description is escaped only when the item has no "_evdefen_description"
                    // value; otherwise it is written unescaped inside the bracketed section of
                    // WriteElement.
                    this.WriteElement("description", value, ((item.FindValues("_evdefen_description", true)) == null), null, null);
                } 
                else if (name.Equals("managingeditor")) 
                {
                    this.WriteElement("managingEditor", value, null, null);
                } 
                else if (name.Equals("webmaster")) 
                {
                    this.WriteElement("webMaster", value, null, null);
                } 
                else if (name.Equals("pubdate")) 
                {
                    this.WriteElement("pubDate", value, null, null);
                } 
                else if (name.Equals("lastbuilddate")) 
                {
                    this.WriteElement("lastBuildDate", value, null, null);
                } 
                else if (name.Equals("textinput")) 
                {
                    this.WriteElement("textInput", value, null, null);
                } 
                else if (name.Equals("skiphours")) 
                {
                    this.WriteElement("skipHours", value, null, null);
                } 
                else if (name.Equals("skipdays")) 
                {
                    this.WriteElement("skipDays", value, null, null);
                } 
                else if (name.Equals("docs")) 
                {
                    // The docs element always gets the fixed documentation URL, whatever value the
                    // field holds.
                    this.WriteElement("docs", "http://blogs.law.harvard.edu/tech/rss", null, null);
                }
                else if (name.Equals("cloud@port")) 
                {
                    string[] attributeNames = new string[] {"domain", "port", "path", "registerProcedure", "protocol"};
                    string[] attributeValues = new string[] {item.ResolveValue("rss:cloud@domain", false), item.ResolveValue("rss:cloud@port", false), item.ResolveValue("rss:cloud@path", false), item.ResolveValue("rss:cloud@registerprocedure", false), item.ResolveValue("rss:cloud@protocol", false)};
                    this.WriteElement("cloud", "", attributeNames, attributeValues);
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
                    this.WriteElement(name, value, null, null);
                } 
                else if (name.Equals("title")) 
                {
                    this.WriteElement(name, value, null, null);
                    this.TitleWritten = true;
                } 
                else if (name.Equals("description")) 
                {
                    this.WriteElement("description", value, ((item.FindValues("_evdefen_description", true)) == null), null, null);
                    this.ContentWritten = true;
                } 
                else if (name.Equals("source")) 
                {
                    string[] attributeNames = new string[] {"url"};
                    string[] attributeValues = new string[] {item.ResolveValue("rss:source@url", false)};
                    // A source element is written only when it has a url attribute.
                    if (attributeValues[0] != null)
                        this.WriteElement(name, value, attributeNames, attributeValues);
                } 
                else if (name.Equals("enclosure@url")) 
                {
                    string[] attributeNames = new string[] {"length", "type", "url"};
                    string[] attributeValues = new string[3];
                    object lengths = item.FindValues("rss:enclosure@length", false);
                    object types = item.FindValues("rss:enclosure@type", false);
                    object urls = item.FindValues("rss:enclosure@url", false);

                    // One enclosure per url value, with length and type matched by index; a
                    // missing or shorter list leaves that attribute null.
                    for (int t = 0; t < ((ObjectStack2)values).GetCount(); t++) 
                    {
                        attributeValues[0] = ((lengths is ObjectStack2) && (((ObjectStack2)lengths).GetCount() > t) ? (string)((ObjectStack2)lengths).GetAt(t) : null);
                        attributeValues[1] = ((types is ObjectStack2) && (((ObjectStack2)types).GetCount() > t) ? (string)((ObjectStack2)types).GetAt(t) : null);
                        attributeValues[2] = ((urls is ObjectStack2) && (((ObjectStack2)urls).GetCount() > t) ? (string)((ObjectStack2)urls).GetAt(t) : null);
                        this.WriteElement("enclosure", "", attributeNames, attributeValues);
                    }
                } 
                else if (name.Equals("guid")) 
                {
                    string[] attributeNames = new string[] {"isPermaLink"};
                    string[] attributeValues = new string[] {item.ResolveValue("rss:guid@ispermalink", false)};
                    // A guid without an isPermaLink attribute is marked "false".
                    if (attributeValues[0] == null)
                        attributeValues[0] = "false";
                    this.WriteElement(name, value, attributeNames, attributeValues);
                    this.IdWritten = true;
                } 
                else if (name.Equals("pubdate")) 
                {
                    this.WriteElement("pubDate", value, null, null);
                } 
                else 
                {
                    handled = false;
                }
            }

            if (!handled) 
            {
                // Categories and images are checked by prefix after both branches. A category's
                // domain is matched to its value by index.
                if (name.StartsWith("category")) 
                {
                    string[] attributeNames = new string[] {"domain"};
                    string[] attributeValues = new string[1];
                    ArrayList domains = item.FindValues("rss:category@domain", false) as ArrayList;
                    for (int t = 0; t < ((ObjectStack2)values).GetCount(); t++) 
                    {
                        string category = (string)((ObjectStack2)values).GetAt(t);
                        attributeValues[0] = (((object)domains is ObjectStack2) && (((ObjectStack2)domains).GetCount() > t) ? (string)((ObjectStack2)domains).GetAt(t) : null);
                        this.WriteElement("category", category, attributeNames, attributeValues);
                    }
                } 
                else if (name.StartsWith("image@url")) 
                {
                    // Each image url gets an image block whose title, link, width, height and
                    // description children are matched by index and left out when absent.
                    string[] imageValues = new string[5];
                    ArrayList titles = item.FindValues("rss:image_title", false) as ArrayList;
                    ArrayList links = item.FindValues("rss:image_link", false) as ArrayList;
                    ArrayList widths = item.FindValues("rss:image_width", false) as ArrayList;
                    ArrayList heights = item.FindValues("rss:image_height", false) as ArrayList;
                    ArrayList descriptions = item.FindValues("rss:image_description", false) as ArrayList;

                    for (int t = 0; t < ((ObjectStack2)values).GetCount(); t++) 
                    {
                        string url = (string)((ObjectStack2)values).GetAt(t);
                        imageValues[0] = ((titles != null) && (((ObjectStack2)titles).GetCount() > t)) ? (string)((ObjectStack2)titles).GetAt(t) : null;
                        imageValues[1] = ((links != null) && (((ObjectStack2)links).GetCount() > t)) ? (string)((ObjectStack2)links).GetAt(t) : null;
                        imageValues[2] = (((object)widths is ObjectStack2) && (((ObjectStack2)widths).GetCount() > t)) ? (string)((ObjectStack2)widths).GetAt(t) : null;
                        imageValues[3] = ((heights != null) && (((ObjectStack2)heights).GetCount() > t)) ? (string)((ObjectStack2)heights).GetAt(t) : null;
                        imageValues[4] = ((descriptions != null) && (((ObjectStack2)descriptions).GetCount() > t)) ? (string)((ObjectStack2)descriptions).GetAt(t) : null;
                        body.Append("<image>");
                        this.WriteElement("url", url, null, null);
                        if ((imageValues[0] != null)) 
                        {
                            this.WriteElement("title", imageValues[0], null, null);
                        }

                        if ((imageValues[1] != null)) 
                        {
                            this.WriteElement("link", imageValues[1], null, null);
                        }

                        if ((imageValues[2] != null)) 
                        {
                            this.WriteElement("width", imageValues[2], null, null);
                        }

                        if ((imageValues[3] != null)) 
                        {
                            this.WriteElement("height", imageValues[3], null, null);
                        }

                        if ((imageValues[4] != null)) 
                        {
                            this.WriteElement("description", imageValues[4], null, null);
                        }

                        body.Append("</image>");
                    }
                }
            }
        }

        /// <summary>
        /// Builds one element and appends it to body. The attribute pairs are matched by index, so
        /// attributeValues must be at least as long as attributeNames. Empty text gives a
        /// self-closing tag. Escaped text is written inline, and unescaped text is wrapped in the
        /// bracketed section below so markup inside it is kept.
        /// </summary>
        private void WriteElement(string element, string text, bool escape, string[] attributeNames, string[] attributeValues) 
        {
            if ((escape)) 
            {
                text = Utilities2.XmlEscape(text);
            }

            string xml = "<" + element;
            if ((attributeNames != null)) 
            {
                for (int t = 0; t < attributeNames.Length; t++) 
                {
                    if ((Utilities2.IsBlank(attributeValues[t]))) 
                    {
                        xml = xml + " " + attributeNames[t] + "=\"" + Utilities2.XmlEscape(attributeValues[t]) + "\"";
                    }
                }
            }

            if ((string.Equals(text, ""))) 
            {
                xml = xml + "/>";
            } 
            else 
            {
                xml = xml + ">";
                if ((escape)) 
                {
                    xml = xml + text;
                } 
                else 
                {
                    xml = xml + "<![EVDEFEN[\n" + text + "\n]]>\n";
                }
                xml = xml + "</" + element + ">\n";
            }

            body.Append(xml);
        }

        /// <summary>
        /// Writes with escaping turned on.
        /// </summary>
        private void WriteElement(string element, string text, string[] attributeNames, string[] attributeValues) 
        {
            WriteElement(element, text, true, attributeNames, attributeValues);
        }

        /// <summary>
        /// Builds the whole output. WriteFields runs first because it fills body and the namespace
        /// table that the opening tag needs. Only body is reset; the flags, summaryHtml and
        /// namespaces keep their state from any earlier call. A channel (IsAtomSource) is returned
        /// as bare body text with no wrapper.
        /// </summary>
        public string GetEntryXml() 
        {
            body = new TextBuilder();
            TextBuilder output = new TextBuilder();
            this.WriteFields();
            if ((!this.IsAtomSource)) 
            {
                if ((UseRssItem))
                    output.Append("<entry");
                else
                    output.Append("<item");

                ArrayListEnumerator keys = namespaces.GetKeyList();
                while (keys.HasNext()) 
                {
                    string nsDeclaration = (string)namespaces.Get((string)keys.Next());
                    output.Append(" " + nsDeclaration);
                }
                // The metadata prefix and the default Atom namespace are declared only when both
                // UseMetadata and EmitNamespaces are set.
                if (UseMetadata && EmitNamespaces)
                {
                    output.Append(" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"");
                    output.Append(" xmlns=\"http://www.w3.org/2005/Atom\"");
                }
                output.Append(">\n");
            }
            output.Append(body);
            if ((!this.IsAtomSource)) 
            {
                if ((UseRssItem))
                    output.Append("</entry>");
                else
                    output.Append("</item>");
            }

            return ValueHelper2.ConvertToString<object>(output, '\u01D5', 502);
        }
    }
}
