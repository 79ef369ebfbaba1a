/*
 * Converts one record of tag values into an RSS item or Atom entry XML fragment, or into bare
 * channel-level elements when isDetail is set. The caller fills the public flags and calls
 * convert, which resets the output buffer and runs write_entry. write_entry sends rss-prefixed
 * keys to write_rss, or, for Atom, first builds an atom-keyed copy in getatom and writes it
 * through write_feed. Keys with any other prefix become elements of their own and also rows of an
 * HTML table kept in feed. That table can become a fallback description or content, and its hash
 * can become a generated id; the namespace declarations collected along the way go on the wrapper
 * element.
 */
#pragma warning disable 108

using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

namespace CDataconverters {
  
    /// <summary>
    /// All output goes into entryDataSB through ItemWriter or direct appends, so one instance holds
    /// the state of one conversion; only entryDataSB is reset on each convert call.
    /// </summary>
    internal sealed class AtomConverter {
        /// <summary>
        /// Declaration string for the "x" prefix; write_entry gives "x" to keys without a colon and
        /// builds the same pattern inline for undeclared prefixes.
        /// </summary>
        public const string XMLNS_EXTERNAL = "xmlns:x=\"http://www.feedhub.example/ns?FeedOps/v2/anonymous/\"";

        /// <summary>
        /// Atom-keyed view of tags built by getatom: every source key copied, plus Atom equivalents
        /// filled in from RSS keys that have no Atom value yet.
        /// </summary>
        private TagHashtable atomTags;

        /// <summary>
        /// Set once a description, content or subtitle element has been written; while false,
        /// write_entry may add the HTML table as a fallback description or xhtml content.
        /// </summary>
        public bool hasDescription = false;

        /// <summary>
        /// Set once an id or guid has been written; while false and generateId is on, write_entry
        /// writes one derived from a hash of feed.
        /// </summary>
        public bool hasId = false;

        public bool hasTitle = false;

        /// <summary>
        /// Set when an Atom updated element is written; while false, Atom output gets the current
        /// time as updated.
        /// </summary>
        public bool hasPubdate = false;

        /// <summary>
        /// Allows the HTML table of extra elements to be written as a fallback description for RSS
        /// items.
        /// </summary>
        public bool expandEntryData = true;

        public bool generateId = true;

        /// <summary>
        /// Namespace declarations keyed by prefix, collected in write_entry and written as
        /// attributes of the wrapper element in convert; a later Set for the same prefix is
        /// expected to replace the earlier one.
        /// </summary>
        private NamespaceTable namespaces;

        /// <summary>
        /// Selects Atom output (entry wrapper and the atomTags path) over RSS output (item wrapper
        /// and write_rss).
        /// </summary>
        public bool isAtom = false;

        /// <summary>
        /// True for channel or feed level data: convert writes no wrapper element, RSS keys map to
        /// channel elements, and an RSS description maps to an Atom subtitle rather than content.
        /// </summary>
        public bool isDetail = false;

        private StringBuilder entryDataSB;

        /// <summary>
        /// When true, non-feed elements are wrapped in content and m:properties, and their prefixes
        /// are declared with the data services namespace.
        /// </summary>
        public bool is_write_nsatom = false;

        /// <summary>
        /// Only together with is_write_nsatom does this add the m and default Atom namespace
        /// declarations to the wrapper.
        /// </summary>
        public bool is_write_nsapp = false;

        /// <summary>
        /// Source values: each key (for example "rss:title", "rss:enclosure@url" or "dc:creator")
        /// maps to a list of strings, one per occurrence.
        /// </summary>
        private TagHashtable tags;

        /// <summary>
        /// Starts as an HTML table header; add_table_row appends one row per value of each non-feed
        /// key, and write_entry closes it before using it as a description, content or hash input.
        /// </summary>
        private string feed;

        /// <summary>
        /// Declarations already made by the enclosing header, compared against each prefix's
        /// resolved declaration so that one is not repeated on the item.
        /// </summary>
        private NamespaceTable headerElements;

        private NamespaceResolver namespaceResolver;

        /// <summary>
        /// hmap supplies header declarations, newrecord becomes isDetail, and tabs is the source
        /// tag table; the field resets before these assignments leave every flag at its declared
        /// default.
        /// </summary>
        internal AtomConverter(NamespaceTable hmap, bool newrecord, TagHashtable tabs) {
            this.atomTags = null;
            this.tags = null;
            this.feed = "<table><tr><th>Name</th><th>Value</th></tr>";
            this.headerElements = null;
            this.hasDescription = false;
            this.hasId = false;
            this.hasTitle = false;
            this.hasPubdate = false;
            this.expandEntryData = true;
            this.generateId = true;
            this.namespaces = new NamespaceTable();
            this.isAtom = false;
            this.isDetail = false;
            this.namespaceResolver = new NamespaceResolver();

            this.entryDataSB = new StringBuilder();

            this.is_write_nsatom = false;
            this.is_write_nsapp = false;
            
            this.headerElements = hmap;
            this.isDetail = newrecord;
            this.tags = tabs;
            this.atomTags = new TagHashtable();
        }

        /// <summary>
        /// Copies all keys of tags into a new atomTags, then for each key fills in the Atom
        /// equivalent of an RSS name only where atomTags has no value yet, so an explicit Atom
        /// value always wins. For example, tags holding rss:title ["A"] and no atom:title gives
        /// atom:title ["A"]; holding both keeps the Atom list.
        /// </summary>
        private void getatom() {
            /* different element (in different namespaces) mapping to atom; rss always to atom */
            ArrayList list = this.tags.CurrentKeys("", false);
            this.atomTags = new TagHashtable();
            int pos = 0;
            while (pos < list.Count) {
                String key = (String)list[pos];
                this.atomTags.ReplaceKey(key, this.tags.GetH(key, false));
                pos = pos + 1;
            }

            list = this.tags.CurrentKeys("", false);
            pos = 0;
            while (pos < list.Count) {
                try {
                    String key = (String)list[pos];
                    ArrayList val = this.tags.GetH(key, false);
                    // Stripping "rss:" lets both "rss:title" and a bare "title" match below, while
                    // an "atom:title" key stays unchanged and matches nothing.
                    String nm = key.Replace("rss:", "");

                    if (nm == "title") {
                        if (this.atomTags.GetH("atom:title", false) == null) {
                            this.atomTags.ReplaceKey("atom:title", val);
                        }
                    } else {
                        // An item description becomes Atom content; a channel description
                        // (isDetail) becomes the subtitle.
                        if (nm == "description") {
                            if (this.isDetail == false) {
                                if (this.atomTags.GetH("atom:content", false) == null) {
                                    this.atomTags.ReplaceKey("atom:content", val);
                                }
                            } else {
                                if (this.atomTags.GetH("atom:subtitle", false) == null) {
                                    this.atomTags.ReplaceKey("atom:subtitle", val);
                                }
                            }
                        } else {
                            if (nm == "guid") {
                                if (this.atomTags.GetH("atom:id", false) == null) {
                                    this.atomTags.ReplaceKey("atom:id", val);
                                }
                            } else {
                                if (nm == "pubdate") {
                                    if (this.atomTags.GetH("atom:updated", false) == null) {
                                        this.atomTags.ReplaceKey("atom:updated", val);
                                    }
                                } else {
                                    // Each RSS link is added as an href with rel "alternate", then
                                    // each enclosure URL is added after it with rel "enclosure",
                                    // the calls made in pairs so that index i of the href and rel
                                    // lists describes the same link.
                                    if (nm == "link") {
                                        if (this.atomTags.GetH("atom:link@href", false) == null) {
                                            int pos2 = 0;
                                            while (pos2 < val.Count) {
                                                String o = (String)val[pos2];
                                                this.atomTags.AddH("atom:link@href", o);
                                                this.atomTags.AddH("atom:link@rel", "alternate");
                                                pos2 = pos2 + 1;
                                            }

                                            val = this.tags.GetH("rss:enclosure@url", false);
                                            if ((val != null)) {
                                                pos2 = 0;
                                                while (pos2 < val.Count) {
                                                    String o = (String)val[pos2];
                                                    this.atomTags.AddH("atom:link@href", o);
                                                    this.atomTags.AddH("atom:link@rel", "enclosure");
                                                    // Enclosure lengths are fetched by a position one
                                                    // above the zero-based loop index and stored under a
                                                    // key carrying that same position as a "#" suffix.
                                                    Object o4 = this.tags.GetHAt("rss:enclosure@length", pos2 + 1);
                                                    this.atomTags.SetH(("atom:link@length#" + (pos2 + 1)), o4 as String);
                                                    pos2 = pos2 + 1;
                                                }

                                            }

                                        }

                                    }

                                }
                            }
                        }
                    }
                } catch (Exception) {
                }
                pos = pos + 1;
            }
        }

        /// <summary>
        /// Appends one row per value of the element to feed; the value is escaped but the element
        /// name is written as it stands.
        /// </summary>
        private void add_table_row(String element) {
            ArrayList val = this.tags.GetH(element, false);
            int pos = 0;
            while (pos < val.Count) {
                String value = (String)val[pos];
                this.feed = this.feed + "<tr><td>" + element + "</td><td>" + Utilities.toXML(value) + "</td></tr>";
                pos += 1;
            }
        }

        /// <summary>
        /// Writes one category element per value of atom:&lt;element&gt;, taking term, scheme and
        /// label from the lists at the same index. The term falls back to "undefined" when missing,
        /// while scheme and label are omitted when missing or null.
        /// </summary>
        private void render_category(string element) {
            ArrayList values = this.atomTags.GetH(("atom:" + element), false);
            ArrayList term = this.atomTags.GetH(("atom:" + element + "@term"), false);
            ArrayList scheme = this.atomTags.GetH(("atom:" + element + "@scheme"), false);
            ArrayList label = this.atomTags.GetH(("atom:" + element + "@label"), false);

            for (int i = 0; i < values.Count; i++ ) {
                string type = "undefined";
                String val = Utilities.toXML((String)values[i]);

                if (term != null && term.Count > i && term[i] != null) {
                    type = (String)term[i];
                }

                entryDataSB.Append("<" + element + " term=\"" + Utilities.toXML(type) + "\" ");
                if (scheme != null && scheme.Count > i && scheme[i] != null) {
                    entryDataSB.Append(" scheme=\"" + Utilities.toXML((String)scheme[i]) + "\" ");
                }
                if (label != null && label.Count > i && label[i] != null) {
                    entryDataSB.Append(" label=\"" + Utilities.toXML((String)label[i]) + "\" ");
                }
                entryDataSB.Append(">");
                entryDataSB.Append(val);

                entryDataSB.Append("</" + element + ">");
            }
        }

        /// <summary>
        /// Writes one self-closing link element per href; rel, type, hreflang, title and length
        /// come from their lists at the same index and are left out when absent, so links keep the
        /// order in which getatom added them.
        /// </summary>
        private void render_link(String element) {
            String fullelement = "atom:" + element;
            ArrayList href = this.atomTags.GetH(fullelement + "@href", false);
            ArrayList rel = this.atomTags.GetH(fullelement + "@rel", false);
            ArrayList type = this.atomTags.GetH(fullelement + "@type", false);
            ArrayList hreflang = this.atomTags.GetH(fullelement + "@hreflang", false);
            ArrayList title = this.atomTags.GetH(fullelement + "@title", false);
            ArrayList length = this.atomTags.GetH(fullelement + "@length", false);

            // The "is ArrayList" tests below act as null checks, like the != null tests beside
            // them.
            for (int i = 0; i < href.Count; i++) {
                entryDataSB.Append("<" + element + " href=\"" + Utilities.toXML((String)href[i]) + "\" ");
                if (rel is ArrayList && rel.Count > i && rel[i] != null) {
                    entryDataSB.Append(" rel=\"" + Utilities.toXML((String)rel[i]) + "\" ");
                }
                if (type is ArrayList && type.Count > i && type[i] != null) {
                    entryDataSB.Append(" type=\"" + Utilities.toXML((String)type[i]) + "\" ");
                }
                if (hreflang != null && hreflang.Count > i && hreflang[i] != null) {
                    entryDataSB.Append(" hreflang=\"" + Utilities.toXML((String)hreflang[i]) + "\" ");
                }
                if (title is ArrayList && title.Count > i && title[i] != null) {
                    entryDataSB.Append(" title=\"" + Utilities.toXML((String)title[i]) + "\" ");
                }
                if (length != null && length.Count > i && length[i] != null) {
                    entryDataSB.Append(" length=\"" + Utilities.toXML((String)length[i]) + "\" ");
                }
                entryDataSB.Append("/>");
            }
            
        }

        /// <summary>
        /// Writes one person element per name in atom:&lt;element&gt;_name, with name always
        /// present (empty text if null) and uri and email added from the same index when present.
        /// </summary>
        private void write_people(String element) {
            String fullelement = "atom:";
            fullelement = fullelement + element;
            ArrayList name = this.atomTags.GetH(fullelement + "_name", false);
            ArrayList uri = this.atomTags.GetH(fullelement + "_uri", false);
            ArrayList email = this.atomTags.GetH(fullelement + "_email", false);
            int i = 0;
            while (i < name.Count) {
                this.entryDataSB.Append("<" + element + ">");
                this.entryDataSB.Append("<name>" + escapeOrEmpty((String)name[i]) + "</name>");
                if (uri is ArrayList && uri.Count > i && uri[i] != null) {
                    this.entryDataSB.Append("<uri>" + Utilities.toXML((String)uri[i]) + "</uri>");
                }
                if (email != null && email.Count > i && email[i] != null) {
                    this.entryDataSB.Append("<email>" + Utilities.toXML((String)email[i]) + "</email>");
                }

                this.entryDataSB.Append("</" + element + ">");
                i = i + 1;
            }

        }

        private void writeElement(String element) {
            String ftag = "atom:" + element;
            String value = this.atomTags.GetHFirst(ftag, false);
            String type = this.atomTags.GetHFirst(ftag + "@type", false);
            if (type == null) {
                type = "html";
            }

            if (type != "xhtml") {
                value = Utilities.toXML(value);
            }

            this.entryDataSB.Append("<" + element + " type=\"" + Utilities.toXML(type) + "\">");
            this.entryDataSB.Append(value);
            this.entryDataSB.Append("</" + element + ">");
        }

        /// <summary>
        /// Builds the entry body in a fixed order: Atom feed elements first, then all source keys
        /// in sorted order, then generated fallbacks. The fallbacks read the has* flags set by the
        /// earlier steps, so the order cannot change without duplicating or losing description and
        /// id elements.
        /// </summary>
        private void write_entry() {
            // The key list is taken before getatom runs, so the Atom keys added by getatom are not
            // seen by the loop below.
            ArrayList keys = this.tags.CurrentKeys(null, false);
            if (this.isAtom == true) {
                this.getatom();
                ArrayList atomKeys = this.atomTags.CurrentKeys(null, false);
                // Each Atom key is passed without its "atom:" prefix; write_feed ignores the names
                // it does not handle, including the copied non-Atom keys.
                for (int pos = 0; pos < atomKeys.Count; pos++) {
                    this.write_feed(((String)atomKeys[pos]).Replace("atom:", ""));
                }
            }

            bool hasOtherElements = false;
            if (keys != null) {
                // Sorting gives a stable element order whatever order the tag table returns keys
                // in.
                keys.Sort();
                if (this.is_write_nsatom == true) {
                    entryDataSB.Append("<content type=\"application/xml\">\n");
                    entryDataSB.Append("\t\t<m:properties>\n");
                }

                for (int pos = 0; pos < keys.Count; pos++) {
                    String key = (String)keys[pos];
                    String prefix = null;
                    String name = null;
                    // The prefix is split at the first colon: "dc:creator" gives prefix "dc" and
                    // name "creator", and a key with no colon such as "foo" gets prefix "x" and
                    // name "foo".
                    int idx = key.IndexOf(':');
                    if (idx != -1) {
                        prefix = key.Substring(0, idx);
                        name = key.Substring(idx + 1);
                    } else {
                        prefix = "x";
                        name = key;
                    }

                    if (prefix == null) {
                        continue;
                    }

                    // RSS keys are written only for RSS output; for Atom output they were already
                    // mapped by getatom.
                    if (prefix == "rss") {
                        if (this.isAtom == false) {
                            this.write_rss(name);
                        }
                        continue;
                    }

                    if (prefix == "atom") {
                        continue;
                    }

                    // Any key reaching here is neither rss nor atom, so it counts as an extra
                    // element that can trigger the generated description and id below.
                    hasOtherElements = true;
                    String ns = "";
                    if (this.is_write_nsatom == true) {
                        ns = this.namespaceResolver.GetDeclaration(prefix, "http://schemas.microsoft.com/ado/2007/08/dataservices");
                    } else {
                        ns = this.namespaceResolver.GetDeclaration(prefix, this.tags.GetNamespace(prefix));
                    }

                    // Attribute keys containing "@" are still added to the HTML table, even though
                    // they are not written as elements below.
                    this.add_table_row(key);
                    // A prefix is skipped only when the header already holds exactly the same
                    // declaration; otherwise the resolved declaration, or a fallback built from
                    // the prefix and a fixed namespace URI when none is resolved, is recorded for
                    // the wrapper.
                    bool declared = this.headerElements != null && this.headerElements.Get(prefix) != null && (String)this.headerElements.Get(prefix) == ns;
                    if (declared == false) {
                        if (ns != null) {
                            this.namespaces.Set(prefix, ns);
                        } else {
                            this.namespaces.Set(prefix, "xmlns:" + prefix + "=\"http://www.feedhub.example/ns?FeedOps/v2/anonymous/\"");
                        }
                    }

                    // Keys with "@" name attributes of another element, so only plain keys produce
                    // elements, one per value, all escaped.
                    if (key.IndexOf('@') == -1) {
                        ArrayList vals = this.tags.GetH(key, false);
                        for (int i = 0; i < vals.Count; i++) {
                            this.ItemWriter(prefix + ":" + name, (String)vals[i], null, null);
                        }
                    }
                }

                if (this.is_write_nsatom == true) {
                    entryDataSB.Append("\t\t</m:properties>\n");
                    entryDataSB.Append("</content>\n");
                }
            }

            // For RSS-style items with extra elements and no description yet, the closed HTML
            // table is written as the description without escaping, so it goes through the
            // marker-wrapped branch of ItemWriter.
            if (this.hasDescription == false && this.isDetail == false && hasOtherElements == true && this.expandEntryData == true) {
                this.feed = this.feed + "</table>";
                this.ItemWriter("description", this.feed, true, null, null);
            }

            // The RSS guid is the hex of a ContentHash over feed with isPermaLink "false", so
            // identical extra-element data yields an identical guid.
            if (this.hasId == false && this.generateId == true && hasOtherElements == true && this.isAtom == false) {
                HashAlgorithm hash = new ContentHash();
                byte[] digest = hash.ComputeHash(Encoding.UTF8.GetBytes(this.feed));
                this.ItemWriter("guid", Utilities.toHex(digest), new String[]{"isPermaLink"}, new String[]{"false"});
            }

            // Atom entries always end with an id, an updated and, unless already present, xhtml
            // content, each filled from feed when no source value exists.
            if (this.isAtom == true) {
                if (hasOtherElements == false) {
                    // With no extra elements, the table is replaced by a fixed notice, which then
                    // serves as both hash input and content.
                    this.feed = "ATOM Feed generated by <i>FeedHub - http://www.feedhub.example</i>";
                }

                if (this.hasId == false && this.generateId == true) {
                    HashAlgorithm hash = new ContentHash();
                    byte[] digest = hash.ComputeHash(Encoding.UTF8.GetBytes(this.feed));
                    // The Atom id is a fixed base URI followed by the hex digest of feed.
                    this.ItemWriter("id", "http://www.feedhub.example/" + Utilities.toHex(digest), null, null);
                }

                if (this.hasPubdate == false) {
                    this.ItemWriter("updated", Utilities.getDateTimeNow(), null, null);
                }

                if (this.hasDescription == false && this.is_write_nsatom == false) {
                    // The table or notice goes inside an XHTML div as raw markup; with
                    // is_write_nsatom the content element is already used for m:properties, so it
                    // is not written again.
                    entryDataSB.Append("<content type='xhtml'>");
                    entryDataSB.Append("<div xmlns=\"http://www.w3.org/1999/xhtml\">" + this.feed + "</div>");
                    entryDataSB.Append("</content>");
                }
            }
        }

        /// <summary>
        /// Writes the Atom element for one atomTags key given without its "atom:" prefix, and sets
        /// the has* flags that stop write_entry from generating duplicates. Keys with no list
        /// return at once, and names not handled here write nothing.
        /// </summary>
        private void write_feed(String value) {
            String key = "atom:" + value;
            ArrayList val = this.atomTags.GetH(key, false);
            if (val == null) {
                return;
            }

            // Only the first value is used for id and updated; content, subtitle and title reread
            // their first value in writeElement.
            String v = (String)val[0];
            if ((value == "content") && (this.isDetail == false)) {
                this.writeElement("content");
                this.hasDescription = true;
            } else {
                if ((value == "subtitle") && (this.isDetail == true)) {
                    this.writeElement("subtitle");
                    this.hasDescription = true;
                } else {
                    if ((value == "id") && this.isDetail == false) {
                        if (v.StartsWith("http://") == false) {
                            v = ("http://www.feedhub.example/" + v);
                        }

                        ItemWriter("id", v, null, null);
                        this.hasId = true;
                    } else {
                        // The _name key triggers writing every author, with their uri and email
                        // lists read in write_people.
                        if (value == "author_name") {
                            this.write_people("author");
                        } else {
                            if (value == "title") {
                                this.writeElement("title");
                                this.hasTitle = true;
                            } else {
                                if (value == "category") {
                                    this.render_category("category");
                                } else {
                                    if (value == "contributor_name") {
                                        this.write_people("contributor");
                                    } else {
                                        // Only the link@href key triggers writing all links, so
                                        // the @rel, @type and other link attribute keys are
                                        // ignored here.
                                        if (value == "link@href") {
                                            this.render_link("link");
                                        } else {
                                            if (value.Equals("updated")) {
                                                ItemWriter("updated", v, null, null);
                                                this.hasPubdate = true;
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Writes the RSS element for one key given without its "rss:" prefix, using the channel
        /// mapping when isDetail is set and the item mapping otherwise. Names matched by neither
        /// set fall through to the shared category and image handling at the end.
        /// </summary>
        private void write_rss(String value) {
            ArrayList vals = this.tags.GetH("rss:" + value, false);
            String v = (String)vals[0];
            bool write_no_element = true;
            if (this.isDetail == true) {
                // These channel names are already in their RSS spelling; the branches below
                // restore mixed case for the others, such as "managingeditor" becoming
                // "managingEditor".
                if (value == "title" || value == "link" || value == "generator" || value == "language" || value == "copyright" || value == "ttl") {
                    this.ItemWriter(value, v, null, null);
                } else {
                    if (value == "description") {
                        // The presence of any "_evdefen_description" entry turns escaping off, so
                        // the description is written raw inside the marker wrapping in ItemWriter.
                        bool shouldEscape = this.tags.GetH("_evdefen_description", true) != null ? false : true;
                        this.ItemWriter("description", v, shouldEscape, null, null);
                    } else {
                        if (value == "managingeditor") {
                            this.ItemWriter("managingEditor", v, null, null);
                        } else {
                            if (value == "webmaster") {
                                this.ItemWriter("webMaster", v, null, null);
                            } else {
                                if (value == "pubdate") {
                                    this.ItemWriter("pubDate", v, null, null);
                                } else {
                                    if (value == "lastbuilddate") {
                                        this.ItemWriter("lastBuildDate", v, null, null);
                                    } else {
                                        if (value == "textinput") {
                                            this.ItemWriter("textInput", v, null, null);
                                        } else {
                                            if (value == "skiphours") {
                                                this.ItemWriter("skipHours", v, null, null);
                                            } else {
                                                if (value == "skipdays") {
                                                    this.ItemWriter("skipDays", v, null, null);
                                                } else {
                                                    if (value == "docs") {
                                                        // The docs element always gets a fixed URI, whatever
                                                        // value was supplied.
                                                        this.ItemWriter("docs", "http://blogs.law.harvard.edu/tech/rss", null, null);
                                                    } else {
                                                        // Only the port key triggers the cloud element, so
                                                        // it is written once; its five attributes come from
                                                        // the first values of the cloud keys, and the empty
                                                        // element value makes ItemWriter close it as a
                                                        // self-closing tag.
                                                        if (value == "cloud@port") {
                                                            this.ItemWriter("cloud", "", new String[]{"domain", "port", "path", "registerProcedure", "protocol" }, new String[]{
                                                                    this.tags.GetHFirst("rss:cloud@domain", false), 
                                                                    this.tags.GetHFirst("rss:cloud@port", false), 
                                                                    this.tags.GetHFirst("rss:cloud@path", false), 
                                                                    this.tags.GetHFirst("rss:cloud@registerprocedure", false), 
                                                                    this.tags.GetHFirst("rss:cloud@protocol", false) } );
                                                        } else {
                                                            // Marks that no channel element was written, so the
                                                            // category and image handling below is tried.
                                                            write_no_element = false;
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }

                                }

                            }

                        }

                    }

                }

            } else {
                if (value == "link" || value == "comments" || value == "author") {
                    this.ItemWriter(value, v, null, null);
                } else {
                    if (value == "title") {
                        this.ItemWriter(value, v, null, null);
                        this.hasTitle = true;
                    } else {
                        if (value == "description") {
                            bool shouldEscape = this.tags.GetH("_evdefen_description", true) != null ? false : true;
                            this.ItemWriter("description", v, shouldEscape, null, null);
                            this.hasDescription = true;
                        } else {
                            // A source element is written only when a source URL exists.
                            if (value == "source") {
                                String[] akeys = new String[]{"url"};
                                String[] avals = new String[1];
                                avals[0] = this.tags.GetHFirst("rss:source@url", false);
                                if (avals[0] != null) {
                                    this.ItemWriter(value, v, akeys, avals);
                                }

                            } else {
                                // One self-closing enclosure per URL, taking length, type and url
                                // from the same index; avals is reused on each pass, which works
                                // because ItemWriter uses it before the next pass overwrites it.
                                if (value == "enclosure@url") {
                                    String[] akeys = new String[]{"length", "type", "url"};
                                    String[] avals = new String[3];
                                    ArrayList lens = this.tags.GetH("rss:enclosure@length", false);
                                    ArrayList types = this.tags.GetH("rss:enclosure@type", false);
                                    ArrayList urls = this.tags.GetH("rss:enclosure@url", false);
                                    for (int i = 0; i < vals.Count; i++) {
                                        String val = (String)vals[i];
                                        avals[0] = (lens is ArrayList && lens.Count > i) ? (String)lens[i] : null;
                                        avals[1] = (types is ArrayList && types.Count > i) ? (String)types[i] : null;
                                        avals[2] = (urls is ArrayList && urls.Count > i) ? (String)urls[i] : null;
                                        this.ItemWriter("enclosure", "", akeys, avals);
                                    }

                                } else {
                                    if (value == "guid") {
                                        String[] akeys = new String[]{"isPermaLink"};
                                        String[] avals = new String[1];
                                        // isPermaLink is "false" unless the source supplies a
                                        // value.
                                        avals[0] = this.tags.GetHFirst("rss:guid@ispermalink", false);
                                        if (avals[0] == null) {
                                            avals[0] = "false";
                                        }

                                        this.ItemWriter(value, (String)v, akeys, avals);
                                        this.hasId = true;
                                    } else {
                                        if (value == "pubdate") {
                                            this.ItemWriter("pubDate", (String)v, null, null);
                                        } else {
                                            write_no_element = false;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached when no branch above matched, for both channel and item data.
            if (write_no_element == false) {
                // Each category value gets its domain from the same index, and ItemWriter leaves
                // out a null domain.
                if (value.StartsWith("category")) {
                    String[] akeys = new String[]{"domain"};
                    String[] avals = new String[1];
                    ArrayList domains = this.tags.GetH("rss:category@domain", false);
                    for (int i = 0; i < vals.Count; i++) {
                        String val = (String)vals[i];
                        avals[0] = (domains is ArrayList && domains.Count > i) ? (String)domains[i] : null;
                        this.ItemWriter("category", (String)val, akeys, avals);
                    }

                } else {
                    // Each image URL gets an image element with url and whichever of title, link,
                    // width, height and description exist at the same index as child elements.
                    if (value.StartsWith("image@url")) {
                        String[] akeys = new String[]{"url", "title", "link", "width", "height", "description"};
                        ArrayList titles = this.tags.GetH("rss:image_title", false);
                        ArrayList links = this.tags.GetH("rss:image_link", false);
                        ArrayList widths = this.tags.GetH("rss:image_width", false);
                        ArrayList heights = this.tags.GetH("rss:image_height", false);
                        ArrayList descriptions = this.tags.GetH("rss:image_description", false);
                        for (int i = 0; i < vals.Count; i++) {
                            String o = (String)vals[i];
                            String title = (titles is ArrayList && titles.Count > i) ? (String)titles[i] : null;
                            String link = (links != null && links.Count > i) ? (String)links[i] : null;
                            String width = (widths != null && widths.Count > i) ? (String)widths[i] : null;
                            String height = (heights is ArrayList && heights.Count > i) ? (String)heights[i] : null;
                            String descr = (descriptions != null && descriptions.Count > i) ? (String)descriptions[i] : null;

                            this.entryDataSB.Append("<image>");
                            this.ItemWriter("url", o, null, null);
                            if (title!=null)this.ItemWriter("title", title, null, null);
                            if (link!=null)this.ItemWriter("link", link, null, null);
                            if (width!=null)this.ItemWriter("width", width, null, null);
                            if (height!=null)this.ItemWriter("height", height, null, null);
                            if (descr!=null)this.ItemWriter("description", descr, null, null);
                            this.entryDataSB.Append("</image>");
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Writes one element with optional attributes. When shouldEscape is set, the value is
        /// escaped and inserted directly; otherwise it is inserted unescaped inside the marker
        /// sequence shown. attrKeys and attrValues are parallel arrays, and attributes whose value
        /// Utilities.isEmptyString reports as empty are left out.
        /// </summary>
        private void ItemWriter(String name, String value, bool shouldEscape, String[] attrKeys, String[] attrValues) {
            if ((shouldEscape == true)) {
                value = Utilities.toXML(value);
            }

            StringBuilder atts = new StringBuilder();

            atts.Append("<" + name);
            if (attrKeys != null) {
                for (int i = 0; i < attrKeys.Length; i++) {
                    if (!Utilities.isEmptyString(attrValues[i])) {
                        atts.Append(" " + attrKeys[i] + "=\"" + escapeOrEmpty(attrValues[i]) + "\"");
                    }
                }
            }

            // An empty value gives a self-closing element carrying only attributes, which is how
            // cloud and enclosure are written.
            if (value == "") {
                atts.Append(("/>"));
            } else {
                atts.Append(">");
                if ((shouldEscape == true)) {
                    atts.Append((value));
                } else {
                    atts.Append((((("<![EVDEFEN[\n" + value) + "\n") + "]]>\n")));
                }
                atts.Append((((("</" + name) + ">\n"))));
            }

            entryDataSB.Append(atts.ToString());
        }

        /// <summary>
        /// Shorthand that always escapes the value.
        /// </summary>
        private void ItemWriter(String name, String value, String[] attrKeys, String[] attrValues) {
            this.ItemWriter(name, value, true, attrKeys, attrValues);
        }

        /// <summary>
        /// Maps null to empty text so that a missing name or attribute value still yields valid
        /// output.
        /// </summary>
        private static String escapeOrEmpty(String s) {
            return s == null ? "" : Utilities.toXML(s);
        }

        /// <summary>
        /// Resets the body buffer, runs write_entry, then wraps the body in an entry or item
        /// element unless isDetail is set. The wrapper's namespace attributes are read only after
        /// write_entry has filled namespaces, so that call must come first. feed, namespaces and
        /// the has* flags are not reset here and keep the values left by earlier calls.
        /// </summary>
        public String convert() {
            entryDataSB = new StringBuilder();
            StringBuilder xbounds = new StringBuilder();
            this.write_entry();

            if (this.isDetail == false) {
                if (this.isAtom == true) {
                    xbounds.Append("<entry");
                } else {
                    xbounds.Append("<item");
                }

                IEnumerator akeys = this.namespaces.GetKeys();
                while (akeys.MoveNext()) {
                    // Each stored value is a complete declaration such as xmlns:prefix="...", so
                    // it is appended as it stands.
                    String o = (String)this.namespaces.Get((String)akeys.Current);
                    xbounds.Append((" " + o));
                }

                if (this.is_write_nsatom == true && this.is_write_nsapp == true) {
                    xbounds.Append(" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"");
                    xbounds.Append(" xmlns=\"http://www.w3.org/2005/Atom\"");
                }

                xbounds.Append((">\n"));
            }

            xbounds.Append(this.entryDataSB.ToString());
            if (this.isDetail == false) {
                if (this.isAtom == true) {
                    xbounds.Append("</entry>");
                } else {
                    xbounds.Append("</item>");
                }
            }
            return xbounds.ToString();
        }
    }
}
