/*
 * Holds an Atom entry as an XPathNode tree rooted at Node and reads or edits it through path
 * strings such as "author/name" or "category@term". The part before '@' names nested elements and
 * the part after it names an attribute on the last one. GetValue and GetTypeCode walk these paths
 * read-only. SetElementValue creates missing elements on the way, and RemoveValue deletes a value
 * and then prunes elements left empty. Every edit sets IsDirty, and GetXmlText uses that flag to
 * choose between the cached m_raw and a fresh serialization by WriteEntry, WriteContent and
 * WriteContentString. The Set*Type methods keep the element "type" attributes in step with
 * fallback fields.
 */
namespace Asn1Codec
{
    ////////////////////////////////////////////////////////////////////////
    //
    //		This class represents an Atom entry element, either at 
    //		the root or in a feed.
    //

    using System;
    using System.Collections;

    using EvdeFen;
    using MelmeTro;

    internal partial class AtomEntry : KeyBase
    {
        /// <summary>
        /// Namespace given to every element that SetElementValue creates for a missing step of a
        /// path.
        /// </summary>
        public const string AtomNamespace = "http://www.w3.org/2005/Atom/";

        // Entry field values.
        protected internal const int TextType = 0;
        /// <summary>
        /// Internal codes for Atom "type" attributes; GetContentTypeFromRSSType and
        /// GetRSSTypeFromContentType map them to and from their attribute strings.
        /// </summary>
        protected internal const int HtmlType = 1;
        protected internal const int XhtmlType = 2;
        protected internal const int XmlType = 3;

        /// <summary>
        /// A '/' separates nested element names below the entry root, and '@' marks the attribute
        /// on the last element; a path without '@' addresses that element's text.
        /// </summary>
        public const string AuthorEmailPath = "author/email";
        public const string AuthorNamePath = "author/name";
        public const string AuthorUriPath = "author/uri";
        public const string CategoryLabelPath = "category@label";
        public const string CategorySchemePath = "category@scheme";
        public const string CategoryTermPath = "category@term";
        public const string ContentPath = "content";
        public const string ContentTypePath = "content@type";
        public const string ContributorEmailPath = "contributor/email";
        public const string ContributorNamePath = "contributor/name";
        public const string ContributorUriPath = "contributor/uri";
        public const string CopyrightPath = "copyright";
        public const string CreatedPath = "created";
        public const string IdPath = "id";
        public const string IssuedPath = "issued";
        public const string LinkHrefPath = "link@href";
        public const string LinkHreflangPath = "link@hreflang";
        public const string LinkLengthPath = "link@length";
        public const string LinkRelPath = "link@rel";
        public const string LinkTitlePath = "link@title";
        public const string LinkTypePath = "link@type";
        public const string ModifiedPath = "modified";
        public const string PublishedPath = "published";
        public const string RightsPath = "rights";
        public const string RightsTypePath = "rights@type";
        public const string SourcePath = "source";
        public const string SummaryPath = "summary";
        public const string SummaryTypePath = "summary@type";
        public const string TitlePath = "title";
        public const string TitleTypePath = "title@type";
        public const string UpdatedPath = "updated";

        // Entry...
        private int m_rights_type = TextType;
        /// <summary>
        /// Fallback type codes returned by the Get*Type methods when the element or its "type"
        /// attribute is absent; the Set*Type methods store them, so a type chosen before the
        /// element exists is applied once the element is created.
        /// </summary>
        private int m_summary_type = TextType;
        private int m_title_type = TextType;

        /// <summary>
        /// Starts as TextType, so new content gets type="text" unless SetContentType chose
        /// otherwise.
        /// </summary>
        private int m_content_type = TextType;

        // Index of this entry within the owning document, or -1.
        public int InsertIndex;

        // The root node inthe DOM tree for this object.
        protected internal XPathNode Node;

        /// <summary>
        /// Owning document node; WriteEntry writes an XML declaration only when it is null, and
        /// LoadFromXml inserts into it at InsertIndex.
        /// </summary>
        private XPathNode m_xml_document;
        /// <summary>
        /// Namespace declarations that WriteEntry writes onto the entry start tag.
        /// </summary>
        private EntryList m_namespaces = new EntryList();

        // Detects changes to member data.
        public bool IsDirty = true;
        /// <summary>
        /// Cached serialized text; GetXmlText returns it as is while IsDirty is false and it is
        /// nonempty.
        /// </summary>
        private string m_raw;

        internal string Fragment;

        public AtomEntry(string title)
            : this(title, "", "")
        {
        }

        public AtomEntry(string title, string content)
            : this(title, content, "")
        {
        }

        /// <summary>
        /// Each setter below removes its element when given an empty string, so AtomEntry("T") ends
        /// up with only a title element carrying type="text".
        /// </summary>
        public AtomEntry(string title, string content, string href)
            : this((XPathNode)null, (XPathNode)null, -1, "")
        {
            SetTitle(title);
            SetContent(content);
            SetLinkHref(href);
        }

        public AtomEntry()
            : this((XPathNode)null, (XPathNode)null, -1, "")
        {
        }

        /// <summary>
        /// With a null root, a bare "entry" node is created under document. Passing nonempty raw
        /// marks the entry clean, so GetXmlText returns raw unchanged until the first edit.
        /// </summary>
        public AtomEntry(XPathNode root, XPathNode document, int index, string raw)
        {
            if (null == root)
            {
                root = new XPathNode(document, "", "entry", "", "entry", new EntryList(), new EntryList(), -1, -1);
            }

            Node = root;
            m_xml_document = document;
            InsertIndex = index;

            // An empty or null raw leaves IsDirty true, which forces GetXmlText to serialize from
            // Node.
            if (ValueHelper.MeasureStringLength<string>(raw, 824, 813) > 0)
            {
                IsDirty = false;
            }
            m_raw = raw;
        }

        public XPathNode GetNode()
        {
            return Node;
        }

        public XPathNode GetOwner()
        {
            return m_xml_document;
        }

        public void SetOwner(XPathNode document)
        {
            m_xml_document = document;
        }

        public void SetNamespaces(EntryList namespaces)
        {
            m_namespaces = namespaces;
        }

        /// <summary>
        /// Linear scan over an attribute list that returns the first NamedValue with a matching
        /// name, or null; with duplicate names, later ones are never seen.
        /// </summary>
        protected internal NamedValue FindChild(EntryList attributes, string attribute)
        {
            for (int k = 0; k < attributes.GetCount(); k++)
            {
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(((NamedValue)attributes.GetItem(k)).GetName(), attribute, 58, 71))
                {
                    return (NamedValue)attributes.GetItem(k);
                }
            }

            return null;
        }

        /// <summary>
        /// Reads a "type" attribute and converts it to a type code. It returns -1 when the element
        /// or the attribute is missing, which is what lets the Get*Type callers fall back to their
        /// stored field.
        /// </summary>
        public int GetTypeCode(string attribute)
        {
            XPathNode node = Node;
            string attribute_name = "";

            attribute_name = BufferHelper.Substring2(attribute, StringIndexer.N<string, string>(attribute, "@", 845, 829) + 1);
            attribute = BufferHelper.o(attribute, 0, StringIndexer.N<string, string>(attribute, "@", 847, 831));

            // The lookup covers a single level below Node, which is enough for the one-step type
            // paths such as TitleTypePath.
            node = node.FindChild(attribute);
            if (null == node || null == FindChild(node.attributes, attribute_name))
            {
                return -1;
            }

            // Any attribute string that is not recognised maps to TextType, so -1 only ever means
            // "absent".
            return GetRSSTypeFromContentType(FindChild(node.attributes, attribute_name).GetValue());
        }

        /// <summary>
        /// Walks the path one element at a time from Node. It returns "" as soon as a step is
        /// missing, so callers cannot tell an absent value from an empty one.
        /// </summary>
        public string GetValue(string path)
        {
            string[] items = BufferHelper.hh(path, "/");

            XPathNode node = Node;

            string attribute_name = "";

            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i];
                // attribute_name keeps the last name found, so only an '@' in the final item
                // matters for the read at the end.
                if (StringIndexer.N<string, string>(item, "@", 1012, 900) > 0)
                {
                    attribute_name = BufferHelper.Substring2(item, StringIndexer.N<string, string>(item, "@", 140, 252) + 1);
                    item = BufferHelper.o(item, 0, StringIndexer.N<string, string>(item, "@", 134, 246));
                }

                node = node.FindChild(item);
                if (null == node)
                {
                    return "";
                }
            }

            // With an attribute in the path, the attribute value is returned, or "" if the element
            // lacks it; otherwise the element's text is returned.
            if (ValueHelper.MeasureStringLength<string>(attribute_name, 727, 706) > 0)
            {
                if (null == FindChild(node.attributes, attribute_name))
                {
                    return "";
                }

                return FindChild(node.attributes, attribute_name).GetValue();
            }

            return node.GetText6();
        }

        public string GetAuthorEmail()
        {
            string result;
            result = GetValue(AuthorEmailPath);
            return result;
        }

        //the author's name
        public string GetDivFlag()
        {
            // Reads AuthorNamePath through GetValue and returns "" when there is no author name.
            object result;
            result = GetValue(AuthorNamePath);
            return result as string;
        }

        // The author's url
        public string GetAuthorUri()
        {
            string result;
            result = GetValue(AuthorUriPath);
            return result;
        }

        //Category type label
        public string GetCategoryLabel()
        {
            string result;
            result = GetValue(CategoryLabelPath);
            return result;
        }

        //Category type scheme
        public string GetCategoryScheme()
        {
            object result;
            result = GetValue(CategorySchemePath);
            return result as string;
        }

        //Category type term
        public string GetPassword()
        {
            // Reads the term attribute of the category element through CategoryTermPath.
            object result;
            result = GetValue(CategoryTermPath);
            return result as string;
        }

        public string GetContent()
        {
            string result;
            result = GetValue(ContentPath);
            return result;
        }

        //either text, html, xhtml or xml
        public int GetContentType()
        {
            // For example, after SetContentType(HtmlType) on an entry with no content element,
            // this returns 1 from m_content_type, because GetTypeCode finds nothing and gives -1.
            int type;
            type = GetTypeCode(ContentTypePath);
            return (type == -1) ? m_content_type : type;
        }

        public string GetContributorEmail()
        {
            object result;
            result = GetValue(ContributorEmailPath);
            return result as string;
        }

        public string GetContributorName()
        {
            string result;
            result = GetValue(ContributorNamePath);
            return result;
        }

        public string GetContributorUri()
        {
            object result;
            result = GetValue(ContributorUriPath);
            return result as string;
        }

        public string GetCopyright()
        {
            string result;
            result = GetValue(CopyrightPath);
            return result;
        }

        public string GetCreated()
        {
            object result;
            result = GetValue(CreatedPath);
            return result as string;
        }

        //The id of the node
        public string GetId()
        {
            string result;
            result = GetValue(IdPath);
            return result;
        }

        public string GetIssued()
        {
            string result;
            result = GetValue(IssuedPath);
            return result;
        }

        //The link attribues 
        // the href of the link tag
        public string GetLinkHref()
        {
            object result;
            result = GetValue(LinkHrefPath);
            return result as string;
        }

        public string GetLinkHreflang()
        {
            string result;
            result = GetValue(LinkHreflangPath);
            return result;
        }

        public string GetLinkLength()
        {
            string result;
            result = GetValue(LinkLengthPath);
            return result;
        }

        public string GetLinkRel()
        {
            string result;
            result = GetValue(LinkRelPath);
            return result;
        }

        public string GetLinkTitle()
        {
            string result;
            result = GetValue(LinkTitlePath);
            return result;
        }

        public string GetLinkType()
        {
            string result;
            result = GetValue(LinkTypePath);
            return result;
        }

        public string GetModified()
        {
            object result;
            result = GetValue(ModifiedPath);
            return result as string;
        }

        public string GetPublished()
        {
            object result;
            result = GetValue(PublishedPath);
            return result as string;
        }

        public string GetRights()
        {
            string result;
            result = GetValue(RightsPath);
            return result;
        }

        //The type of the rights data content
        public int GetRightsType()
        {
            int type;
            type = GetTypeCode(RightsTypePath);
            return (type == -1) ? m_rights_type : type;
        }

        public string GetSource()
        {
            string result;
            result = GetValue(SourcePath);
            return result;
        }

        public string GetSummary()
        {
            object result;
            result = GetValue(SummaryPath);
            return result as string;
        }

        //The type of the summary data content
        public int GetSummaryType()
        {
            int type;
            type = GetTypeCode(SummaryTypePath);
            return (type == -1) ? m_summary_type : type;
        }

        public string GetTitle()
        {
            string result;
            result = GetValue(TitlePath);
            return result;
        }

        //The type of the title data content
        public int GetTitleType()
        {
            int type;
            type = GetTypeCode(TitleTypePath);
            return (type == -1) ? m_title_type : type;
        }

        public string GetUpdated()
        {
            object result;
            result = GetValue(UpdatedPath);
            return result as string;
        }

        public void SetAuthorEmail(string email)
        {
            SetElementValue(AuthorEmailPath, email);
        }

        // Sets the author's name for the entry.
        public void SetAuthorName(string name)
        {
            SetElementValue(AuthorNamePath, name);
        }

        // Sets the author's url for the entry.
        public void SetAuthorUri(string url)
        {
            SetElementValue(AuthorUriPath, url);
        }

        //sets the category's label attribute in the entry
        public void SetCategoryLabel(string l)
        {
            SetElementValue(CategoryLabelPath, l);
        }

        //the category's scheme in the entry
        public void SetCategoryScheme(string schemeURI)
        {
            SetElementValue(CategorySchemePath, schemeURI);
        }

        //sets the category's term in the entry 
        public void SetCategoryTerm(string t)
        {
            SetElementValue(CategoryTermPath, t);
        }

        //sets the content in the Atom enrty
        public void SetContent(string content)
        {
            SetElementValue(ContentPath, content);
            // When content is empty, the content element is dropped outright. Otherwise the
            // current type code, which falls back to m_content_type, is written as the "type"
            // attribute. SetContentType(HtmlType) followed by SetContent("x") therefore yields
            // content with type="html".
            SetTypeAttribute(ContentTypePath, GetContentType(), ValueHelper.MeasureStringLength<string>(content, 432, 421) == 0);
        }

        //sets the content type of the entry to either text, html, xhtml or xml
        public void SetContentType(int contentType)
        {
            // The field is stored even when no content element exists yet; SetTypeAttribute then
            // writes nothing, and the stored code is applied by the next SetContent.
            m_content_type = contentType;
            SetTypeAttribute(ContentTypePath, contentType, false);
        }

        public void SetContributorEmail(string email)
        {
            SetElementValue(ContributorEmailPath, email);
        }

        public void SetContributorName(string name)
        {
            SetElementValue(ContributorNamePath, name);
        }

        public void SetContributorUri(string url)
        {
            SetElementValue(ContributorUriPath, url);
        }

        public void SetCopyright(string copyright)
        {
            SetElementValue(CopyrightPath, copyright);
        }

        public void SetCreated(string date)
        {
            SetElementValue(CreatedPath, date);
        }

        public void SetId(string id)
        {
            SetElementValue(IdPath, id);
        }

        public void SetIssued(string date)
        {
            SetElementValue(IssuedPath, date);
        }

        public void SetLinkHref(string href)
        {
            SetElementValue(LinkHrefPath, href);
        }

        public void SetLinkHreflang(string hreflang)
        {
            SetElementValue(LinkHreflangPath, hreflang);
        }

        public void SetLinkLength(string length)
        {
            SetElementValue(LinkLengthPath, length);
        }

        public void SetLinkRel(string rel)
        {
            SetElementValue(LinkRelPath, rel);
        }

        public void SetLinkTitle(string title)
        {
            SetElementValue(LinkTitlePath, title);
        }

        public void SetLinkType(string type)
        {
            SetElementValue(LinkTypePath, type);
        }

        public void SetModified(string modified)
        {
            SetElementValue(ModifiedPath, modified);
        }

        public void SetPublished(string date)
        {
            SetElementValue(PublishedPath, date);
        }

        public void SetRights(string rights)
        {
            SetElementValue(RightsPath, rights);
            // Same pattern as SetContent: an empty value removes the rights element, and a
            // nonempty one has its type attribute refreshed from GetRightsType.
            SetTypeAttribute(RightsTypePath, GetRightsType(), ValueHelper.MeasureStringLength<string>(rights, 776, 797) == 0);
        }

        public void SetRightsType(int type)
        {
            m_rights_type = type;
            SetTypeAttribute(RightsTypePath, type, false);
        }

        public void SetSource(string content)
        {
            SetElementValue(SourcePath, content);
        }

        public void SetSummary(string content)
        {
            SetElementValue(SummaryPath, content);
            // An empty summary removes the element; otherwise the type code from GetSummaryType is
            // written to its "type" attribute.
            SetTypeAttribute(SummaryTypePath, GetSummaryType(), ValueHelper.MeasureStringLength<string>(content, 7, 18) == 0);
        }

        public void SetSummaryType(int type)
        {
            m_summary_type = type;
            SetTypeAttribute(SummaryTypePath, type, false);
        }

        public void SetTitle(string title)
        {
            SetElementValue(TitlePath, title);
            // The constructors rely on this to give a new titled entry a type="text" title.
            SetTypeAttribute(TitleTypePath, GetTitleType(), ValueHelper.MeasureStringLength<string>(title, 162, 183) == 0);
        }

        public void SetTitleType(int type)
        {
            m_title_type = type;
            SetTypeAttribute(TitleTypePath, type, false);
        }

        public void SetUpdated(string updated)
        {
            SetElementValue(UpdatedPath, updated);
        }

        //Sets the attributes for the feeds and entries

        private void SetTypeAttribute(string attribute, int type, bool remove)
        {
            // Splits a one-level type path into an element and an attribute name. With remove set,
            // it deletes that element first, so the lookup that follows finds nothing and no
            // attribute is written. Otherwise it adds or overwrites the attribute on an existing
            // element. IsDirty changes only when that element exists.
            XPathNode root = Node;
            string attribute_name = "";

            attribute_name = BufferHelper.Substring2(attribute, StringIndexer.N<string, string>(attribute, "@", 323, 307) + 1);
            attribute = BufferHelper.o(attribute, 0, StringIndexer.N<string, string>(attribute, "@", 458, 442));

            if (remove)
            {
                Node.RemoveChild(attribute);
            }

            XPathNode content_node = root.FindChild(attribute);

            if (null != content_node)
            {
                root = content_node;
                NamedValue attribute_node = FindChild(root.attributes, attribute_name);
                if (null == attribute_node)
                {
                    // The code is written as its string form; a code outside 0 to 3 becomes "".
                    attribute_node = new NamedValue(attribute_name, "", "", GetContentTypeFromRSSType(type));
                    EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(root.attributes, attribute_node, 895, 'ͩ');
                }
                else
                {
                    attribute_node.Value = GetContentTypeFromRSSType(type);
                }

                IsDirty = true;
            }
        }

        public void SetElementValue(string path, string value)
        {
            // An empty value means removal, so setting "" never leaves an empty element or
            // attribute behind.
            if (ValueHelper.MeasureStringLength<string>(value, 135, 146) == 0)
            {
                RemoveValue(path);
                return;
            }

            // Unlike GetValue, this walk creates each missing element. On a fresh entry,
            // "author/email" creates author and then email beneath it.
            string[] items = BufferHelper.hh(path, "/");

            XPathNode node = Node;

            string attribute_name = "";

            int i = 0;

            while (i < items.Length)
            {
                string item = items[i];
                if (StringIndexer.N<string, string>(item, "@", 466, 418) > 0)
                {
                    attribute_name = BufferHelper.Substring2(item, StringIndexer.N<string, string>(item, "@", 490, 410) + 1);
                    item = BufferHelper.o(item, 0, StringIndexer.N<string, string>(item, "@", 217, 169));
                }

                XPathNode content = node.FindChild(item);
                if (null == content)
                {
                    content = new XPathNode();

                    content.ResetIdentity("", item, AtomNamespace);

                    node.AppendChild(content);

                    // The child is looked up again after AppendChild, so node refers to whatever
                    // instance the tree holds for that name.
                    content = node.FindChild(item);
                }

                node = content;

                i++;
            }

            // For an '@' path the attribute is added or overwritten on the last element, and that
            // element's text is left alone; otherwise the element's text is replaced.
            if (ValueHelper.MeasureStringLength<string>(attribute_name, 478, 459) > 0)
            {
                NamedValue attribute = FindChild(node.attributes, attribute_name);
                if (null == attribute)
                {
                    attribute = new NamedValue(attribute_name, "", "", value);
                    EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(node.attributes, attribute, 749, '˻');
                }
                else
                {
                    attribute.Value = value;
                }

                IsDirty = true;
            }
            else
            {
                node.SetText(value);
                IsDirty = true;
            }
        }

        private void RemoveValue(string path)
        {
            // Does nothing, and leaves IsDirty untouched, when any element on the path is missing.
            // A missing attribute also returns early.
            string[] items = BufferHelper.hh(path, "/");

            XPathNode node = Node;

            string attribute_name = "";

            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i];
                if (StringIndexer.N<string, string>(item, "@", 649, 761) > 0)
                {
                    attribute_name = BufferHelper.Substring2(item, StringIndexer.N<string, string>(item, "@", 698, 714) + 1);
                    item = BufferHelper.o(item, 0, StringIndexer.N<string, string>(item, "@", 642, 754));
                }

                if (null == node.FindChild(item))
                {
                    return;
                }

                node = node.FindChild(item);
            }

            if (ValueHelper.MeasureStringLength<string>(attribute_name, 524, 537) > 0)
            {
                NamedValue attribute = FindChild(node.attributes, attribute_name);
                if (null == attribute)
                {
                    return;
                }

                // For an attribute path, only the attribute is removed here; the loop below then
                // decides whether the element itself goes.
                CountResetter.RemoveFromList<object, System.Collections.ArrayList>(node.attributes, attribute, 592, 599);
            }

            // Remove the elements along the path that are left empty.
            for (int i = items.Length - 1; i >= 0; i--)
            {
                // Climbs at most items.Length levels, so the entry root Node is never removed. An
                // element counts as empty when it has no children and only "type" attributes or
                // none. For "author/name" with a lone name, name is removed and then author.
                if (node.ChildCount() != 0 || (node.attributes.GetCount() != 0 && !HasOnlyTypeAttributes(node.attributes)))
                {
                    break;
                }

                XPathNode empty = node;
                // The parent is taken before removal, so the walk continues upward from the node
                // that held the removed element.
                node = node.GetParent();
                node.RemoveNode(empty);
            }

            IsDirty = true;
        }

        private bool HasOnlyTypeAttributes(EntryList attributes)
        {
            // Also true for an empty list; every attribute must be named "type".
            bool result = true;
            for (int i = 0; i < attributes.GetCount(); i++)
            {
                if (!MelmeTro.unauth_rst.StringsEqual<string, string>(((NamedValue)attributes.PeekItem(i)).GetName(), "type", 940, 977))
                {
                    result = false;
                }
            }

            return result;
        }

        public string GetXmlText()
        {
            // An entry with no child elements serializes to "", even if it was built from nonempty
            // raw.
            if (null == Node || Node.ChildCount() == 0)
            {
                return "";
            }

            // m_raw is rebuilt only when an edit has set IsDirty or no cached text exists.
            // Otherwise text loaded or passed in raw is returned unchanged.
            if (IsDirty || null == m_raw || ValueHelper.MeasureStringLength<string>(m_raw, 557, 568) <= 0)
            {
                ByteBuilder output = new ByteBuilder();
                WriteEntry(output);

                m_raw = output.ToText();
            }

            IsDirty = false;

            return m_raw;
        }

        public virtual void LoadFromXml(string raw)
        {
            // Parses raw into a fresh tree that replaces Node entirely. The caller's raw text
            // becomes the cache, and IsDirty is cleared, so GetXmlText returns it verbatim.
            XmlParser document = new XmlParser(this, new object());

            document.WriteElement(raw, true, false);
            XPathNode parsed = XPathNode.FromParsed(document.rootNode, null);
            // When InsertIndex is not -1, m_xml_document must be set, because the parsed node is
            // inserted into it at that position.
            if (InsertIndex > -1)
            {
                // Update the index of this child within the DOM tree.
                m_xml_document.InsertAt(parsed, InsertIndex);
            }

            Node = parsed;
            m_raw = raw;

            IsDirty = false;
        }

        public void WriteEntry(ByteBuilder str)
        {
            EntryList entryNamespaces = this.m_namespaces;
            int j = entryNamespaces.GetCount();
            string sep = "";

            // A stand-alone entry gets an XML declaration and no indent. An entry inside a
            // document is indented one tab, and its children two.
            if (null == m_xml_document) // a new entry
            {
                str.AppendText("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            }
            else
            {
                sep = "\t";
            }

            str.AppendText(MessageFormatter.y<string, string, string>("\r\n", sep, "<entry", 'Ȱ', 540));

            // Each declaration in m_namespaces is appended inside the start tag as an attribute
            // with its URI in double quotes.
            for (int k = 0; k < j; k++)
            {
                NamespaceDeclaration attribute = (NamespaceDeclaration)entryNamespaces.PeekItem(k);
                str.AppendText(" ");
                if (!MelmeTro.unauth_rst.StringsEqual<string, string>(attribute.GetPrefixName(), "xmlns", 808, 853))
                {
                    str.AppendText(":");
                    str.AppendText(attribute.GetPrefixName());
                }
                str.AppendText("=\"");
                str.AppendText(attribute.GetNamespaceUri());
                str.AppendText("\"");
            }

            str.AppendText(">");

            // Children are written one tab deeper than the entry tag, and the closing tag goes
            // back on its own line at the entry's indent.
            WriteContent(Node, str, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(sep, "\t", 541, 'Ȥ'));
            str.AppendText("\r\n" + sep + "</entry>");
        }

        private void WriteContent(XPathNode node, ByteBuilder str, string sep)
        {
            // Recursive writer. Each child starts on a new line at indent sep, its attributes are
            // escaped for attribute context, and each level of recursion adds one tab. For
            // example, author/name "A" under a stand-alone entry is written as "\t<author>",
            // "\t\t<name>A</name>" and "\t</author>" on separate lines.
            for (int i = 0; i < node.ChildCount(); i++)
            {
                XPathNode Child = node.GetChildAt(i);

                str.AppendText(ParameterHandlerBase.ConcatStrings<string, string, string, string>("\r\n", sep, "<", Child.GetFullName(), '$', 13));

                for (int j = 0; j < Child.attributes.GetCount(); j++)
                {
                    NamedValue attribute = (NamedValue)Child.attributes.GetItem(j);
                    // An attribute whose ContributorUri() is nonempty is written as that value,
                    // ':' and its name; otherwise the bare name is used.
                    String attributeName = (ValueHelper.MeasureStringLength<string>(attribute.ContributorUri(), 27, 14) > 0) ? MessageFormatter.y<string, string, string>(attribute.ContributorUri(), ":", attribute.GetName(), '4', 24) : attribute.GetName();
                    str.AppendText(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { " ", attributeName, "=\"", EscapeText(attribute.GetValue(), true), "\"" }, 654, 659));
                }
                // An element with neither children nor text is written self-closed, so an empty
                // element never gets a separate closing tag.
                if (Child.ChildCount() == 0 && ValueHelper.MeasureStringLength<string>(Child.GetText6(), 352, 373) == 0)
                {
                    str.AppendText("/>");
                    continue;
                }
                else
                {
                    str.AppendText(">");
                }

                // Child elements take precedence: an element with children has only those written,
                // and its closing tag goes on its own indented line. A text-only element is closed
                // on the same line.
                if (Child.ChildCount() > 0)
                {
                    WriteContent(Child, str, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(sep, "\t", 153, '\u00A0'));
                    str.AppendText(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { "\r\n", sep, "</", Child.GetFullName(), ">" }, 450, 479));
                }
                else if (ValueHelper.MeasureStringLength<string>(Child.GetText6(), 310, 291) > 0)
                {
                    WriteContentString(Child, str);
                    str.AppendText("</" + Child.GetFullName() + ">");
                }
            }

        }

        private void WriteContentString(XPathNode node, ByteBuilder str)
        {
            // Text without a "type" attribute, or with text or html, is entity-escaped. xhtml and
            // application/xml text is written unescaped, so it must already be well-formed markup.
            NamedValue nodeContentType = FindChild(node.attributes, "type");
            if (null == nodeContentType)
            {
                str.AppendText(EscapeText(node.GetText6(), false));
            }
            else
            {
                string type = FindChild(node.attributes, "type").GetValue();

                switch (GetRSSTypeFromContentType(type))
                {
                    case TextType:
                    case HtmlType:
                        str.AppendText(EscapeText(node.GetText6(), false));
                        break;
                    case XhtmlType:
                        string html = node.GetText6();
                        // Unless the text passes the "div" and '>' checks, it is wrapped in an
                        // XHTML div element before being written.
                        if (!(StringIndexer.N<string, string>(html, "div", 582, 566) >= 0
                                && StringIndexer.N<string, string>(html, ">", 926, 1006) >= StringIndexer.N<string, string>(html, "div", 78, 62)))
                        {
                            html = MessageFormatter.y<string, string, string>("<div xmlns=\"http://www.w3.org/1999/xhtml\">", html, "</div>", 'ń', 360);
                        }
                        str.AppendText(html);
                        break;
                    // The xml case and the default case write the text as stored, with no
                    // escaping.
                    case XmlType:
                        str.AppendText(node.GetText6());
                        break;
                    default:
                        str.AppendText(node.GetText6());
                        break;
                }
            }
        }

        /// <summary>
        /// Replaces '&lt;', '&gt;' and '&amp;' with entities everywhere, and '"' only when in_attr
        /// is set. For example, a&lt;b "c" becomes a&amp;lt;b "c" as element text but a&amp;lt;b
        /// &amp;quot;c&amp;quot; as an attribute value.
        /// </summary>
        private static string EscapeText(string s, bool in_attr)
        {
            TextBuilder2 output;
            output = new TextBuilder2();
            for (int i = 0; i < ValueHelper.MeasureStringLength<string>(s, 277, 256); i++)
            {
                char c = ColumnVisitor.ReadCharAt<string>(s, i, 'ˎ', 'ʡ');
                switch (c)
                {
                    case '<':
                        output.Append("&lt;");
                        break;
                    case '>':
                        output.Append("&gt;");
                        break;
                    case '&':
                        output.Append("&amp;");
                        break;
                    case '"':
                        if (in_attr)
                        {
                            output.Append("&quot;");
                        }
                        else
                        {
                            output.Append(c);
                        }
                        break;
                    default:
                        output.Append(c);
                        break;
                }
            }

            return output.ToText();
        }

        /// <summary>
        /// Maps a type code to the string written in a "type" attribute. An unknown code yields "",
        /// so such an attribute reads back as TextType.
        /// </summary>
        private string GetContentTypeFromRSSType(int contentType)
        {
            string result;
            switch (contentType)
            {
                case TextType:
                    result = "text";
                    break;

                case HtmlType:
                    result = "html";
                    break;

                case XhtmlType:
                    result = "xhtml";
                    break;

                case XmlType:
                    result = "application/xml";
                    break;

                default:
                    result = "";
                    break;

            }
            return result;

        }

        /// <summary>
        /// Inverse of GetContentTypeFromRSSType for the three non-text strings; every other string,
        /// including "text" and "", gives TextType. For example, "application/xml" becomes 3 and
        /// round-trips to the same string.
        /// </summary>
        private int GetRSSTypeFromContentType(string contentType)
        {
            int result;
            if (BufferHelper.EqualsOrdinal(contentType, "html"))
            {
                result = HtmlType;
            }
            else if (BufferHelper.EqualsOrdinal(contentType, "xhtml"))
            {
                result = XhtmlType;
            }
            else if (BufferHelper.EqualsOrdinal(contentType, "application/xml"))
            {
                result = XmlType;
            }
            else
            {
                result = TextType;
            }

            return result;
        }

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares Node, m_xml_document and m_namespaces with
        /// the original, so a path edit through either one changes both trees, while IsDirty and
        /// m_raw are copied separately.
        /// </summary>
        public override object Clone()
        {
            return base.MemberwiseClone();
        }
    }
}
