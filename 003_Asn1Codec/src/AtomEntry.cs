/*
 * Wraps one Atom entry element tree and reads and writes its fields through slash-separated paths,
 * where an "@" suffix on a segment names an attribute of that element. Getters walk the tree
 * through GetValue, while setters go through SetValue, which creates missing elements, or through
 * RemoveValue when the value is empty, which prunes elements left empty. The title, summary,
 * content and rights setters then call SetTypeAttribute, which maps an integer code to a type
 * attribute string through TypeName, with TypeIndex mapping it back. GetXml serializes through
 * WriteEntry and WriteChildren and caches the text while needsRefresh is false. LoadXml parses a
 * string into a new tree and stores that string as the cache.
 */
using System;

namespace Asn1Codec {
internal class AtomEntry : ConnectionBase {
	#region Fields

	public const string AtomNamespace = "http://www.w3.org/2005/Atom/";
	/// <summary>
	/// Integer codes for text constructs. TypeName maps 0 to 3 to "text", "html", "xhtml" and
	/// "application/xml", and TypeIndex maps them back.
	/// </summary>
	protected internal const int TypeText = 0;
	protected internal const int TypeHtml = 1;
	protected internal const int TypeXhtml = 2;
	protected internal const int TypeXml = 3;
	/// <summary>
	/// Segments separated by "/" are element names walked down from the entry element, and
	/// "name@attr" means attribute attr on element name. For example, "author/email" reaches the
	/// email child of author, and "link@href" reads the href attribute of the first link child.
	/// </summary>
	public const string AuthorEmailPath = "author/email";
	public const string AuthorNamePath = "author/name";
	public const string AuthorUriPath = "author/uri";
	public const string CategoryLabelAttr = "category@label";
	public const string CategorySchemeAttr = "category@scheme";
	public const string CategoryTermAttr = "category@term";
	public const string ContentText = "content";
	public const string ContentTypeAttr = "content@type";
	public const string ContributorEmailPath = "contributor/email";
	public const string ContributorNamePath = "contributor/name";
	public const string ContributorUriPath = "contributor/uri";
	public const string CopyrightPath = "copyright";
	public const string CreatedPath = "created";
	public const string IdPath = "id";
	public const string IssuedPath = "issued";
	public const string LinkHrefAttr = "link@href";
	public const string LinkHreflangAttr = "link@hreflang";
	public const string LinkLengthAttr = "link@length";
	public const string LinkRelAttr = "link@rel";
	public const string LinkTitleAttr = "link@title";
	public const string LinkTypeAttr = "link@type";
	public const string ModifiedPath = "modified";
	public const string PublishedPath = "published";
	public const string RightsPath = "rights";
	public const string RightsTypeAttr = "rights@type";
	public const string SourcePath = "source";
	public const string SummaryPath = "summary";
	public const string SummaryTypeAttr = "summary@type";
	public const string TitlePath = "title";
	public const string TitleTypeAttr = "title@type";
	public const string UpdatedPath = "updated";

	/// <summary>
	/// Fallback code that GetSummaryType returns when the summary element has no type attribute. It
	/// is set by SetSummaryType, and content and rights keep their fallbacks in entryState.h and
	/// the inherited BufferSize.
	/// </summary>
	private int summaryTypeDefault;
	private int titleTypeDefault;
	/// <summary>
	/// Position at which LoadXml inserts the parsed element into the parent; -1 means no insertion.
	/// </summary>
	public int entryIndex;
	protected internal XmlElement entryElement;
	/// <summary>
	/// True when cachedXml may no longer match the tree, so GetXml must serialize again.
	/// </summary>
	public bool needsRefresh;
	private string cachedXml;
	private EntityContext.EntryState entryState;
	internal string scratchText;
	internal bool pendingFlag;
	internal int spareCount;
	internal int spareIndex;

	#endregion Fields

	#region Constructors

	public AtomEntry(string title) : this(title, "", "") {
	}
	public AtomEntry(string title, string content) : this(title, content, "") {
	}
	/// <summary>
	/// An empty content or link argument takes the removal path, so no empty element is created.
	/// For example, AtomEntry("T") yields only a title element with text T and type="text", because
	/// the title fallback code is 0.
	/// </summary>
	public AtomEntry(string title, string content, string linkHref) : this(null, null, -1, "") {
		SetTitle(title);
		SetContent(content);
		SetLinkHref(linkHref);
	}
	public AtomEntry() : this(null, null, -1, "") {
	}
	/// <summary>
	/// The field resets here are overwritten by the arguments below. A null element gets a fresh
	/// "entry" element under parent, and a non-empty xml is treated as an already valid
	/// serialization.
	/// </summary>
	public AtomEntry(XmlElement element, XmlElement parent, int index, string xml) : base() {
		entryState = new EntityContext.EntryState();
		entryState.h = 0;
		BufferSize = 0;
		summaryTypeDefault = 0;
		titleTypeDefault = 0;
		entryIndex = -1;
		entryElement = null;
		entryState.epo = null;
		needsRefresh = true;
		cachedXml = "";
		// Holds the entry element's own declarations, which WriteEntry emits on the opening tag.
		base.Headers = new NamespaceList();
		if (element == null) {
			element = new XmlElement(parent, "", "entry", "", "entry", new NamespaceList(), new NamespaceList(), -1, -1);
		}
		entryElement = element;
		entryState.epo = parent;
		entryIndex = index;
		if (!xml.Equals("")) {
			needsRefresh = false;
		}
		cachedXml = xml;
	}

	#endregion Constructors

	#region Properties

	public XmlElement GetElement() {
		return entryElement as XmlElement;
	}
	public XmlElement GetParent() {
		return (XmlElement) entryState.epo;
	}
	public void SetParent(XmlElement parent) {
		entryState.epo = parent as XmlElement;
	}
	public void SetChildren(NamespaceList headers) {
		base.Headers = headers;
	}

	#endregion Properties

	#region Methods

	/// <summary>
	/// Linear search by local name that returns the first match, or null if none matches.
	/// Attributes are kept as QualifiedName items in an element's NamespaceDeclarations list, so
	/// this serves as the attribute lookup.
	/// </summary>
	protected internal QualifiedName FindChild(NamespaceList list, string name) {
		for (int i = 0; i < list.ItemCount(); i++) {
			if (((QualifiedName)list.GetItem(i)).GetLocalName().Equals(name)) {
				return (QualifiedName)list.GetItem(i);
			}
		}
		return null;
	}
	/// <summary>
	/// Splits "element@attr" at the first "@" and looks only one level below the entry element. It
	/// returns -1 when the element or the attribute is missing; otherwise TypeIndex turns the
	/// string into a code, and unrecognised strings give 0.
	/// </summary>
	public int GetAttributeTypeIndex(string path) {
		XmlElement node = entryElement as XmlElement;
		string attribute = "";
		attribute = TextCodec3.SubstringFrom(path, path.IndexOf("@") + 1);
		path = TextCodec3.SubstringRange(path, 0, path.IndexOf("@"));
		if (!((node = (XmlElement) node.FindFirstChild(path)) is XmlElement) || FindChild((((XmlElement) node).NamespaceDeclarations), attribute) == null) {
			return -1;
		}
		else {
			return this.TypeIndex(FindChild(((XmlElement) node).NamespaceDeclarations, attribute).GetValue());
		}
	}
	/// <summary>
	/// Each segment is resolved with FindFirstChild, so repeated elements are ignored past the
	/// first. A missing element at any level yields "", which cannot be told apart from an empty
	/// value. An "@" counts only after position 0, and the attribute is read from the final node.
	/// </summary>
	public string GetValue(string path) {
		Array parts = TextCodec3.SplitString(path, "/");
		XmlElement node = entryElement as XmlElement;
		string attribute = "";
		for (int i = 0; i < parts.Length; i++) {
			string part = (string) ((String []) parts)[i];
			if ((part.IndexOf("@")) > 0) {
				attribute = TextCodec3.SubstringFrom(part, (part.IndexOf("@")) + 1);
				part = TextCodec3.SubstringRange(part, 0, part.IndexOf("@"));
			}
			node = (XmlElement) node.FindFirstChild(part);
			if (node == null) {
				return "";
			}
		}
		if (!attribute.Equals("")) {
			if (FindChild(((XmlElement) node).NamespaceDeclarations, attribute) == null) {
				return "";
			}
			else {
				return FindChild(((XmlElement) node).NamespaceDeclarations, attribute).GetValue();
			}
		}
		else {
			return ((XmlElement) node).GetText();
		}
	}
	public string GetAuthorEmail() {
		return GetValue(AuthorEmailPath);
	}
	public string GetAuthorName() {
		return GetValue(AuthorNamePath);
	}
	public string GetAuthorUri() {
		return GetValue(AuthorUriPath);
	}
	public string GetCategoryLabel() {
		return GetValue(CategoryLabelAttr);
	}
	public string GetCategoryScheme() {
		return (GetValue(CategorySchemeAttr));
	}
	public string GetCategoryTerm() {
		return (GetValue(CategoryTermAttr));
	}
	public string GetContent() {
		return GetValue(ContentText);
	}
	/// <summary>
	/// Returns the attribute's code if the attribute is present, otherwise the value last given to
	/// SetContentType (0 by default).
	/// </summary>
	public int GetContentType() {
		int index = GetAttributeTypeIndex(ContentTypeAttr);
		int result = index == -1 ? entryState.h : index;
		return result;
	}
	public string GetContributorEmail() {
		return GetValue(ContributorEmailPath);
	}
	public string GetContributorName() {
		return GetValue(ContributorNamePath);
	}
	public string GetContributorUri() {
		return GetValue(ContributorUriPath);
	}
	public string GetCopyright() {
		return GetValue(CopyrightPath);
	}
	public string GetCreated() {
		return GetValue(CreatedPath);
	}
	public string GetId() {
		return GetValue(IdPath);
	}
	public string GetIssued() {
		return GetValue(IssuedPath);
	}
	public string GetLinkHref() {
		return GetValue(LinkHrefAttr);
	}
	public string GetLinkHreflang() {
		return GetValue(LinkHreflangAttr);
	}
	public string GetLinkLength() {
		return GetValue(LinkLengthAttr);
	}
	public string GetLinkRel() {
		return (GetValue(AtomEntry.LinkRelAttr));
	}
	public string GetLinkTitle() {
		return (GetValue(LinkTitleAttr));
	}
	public string GetLinkType() {
		return GetValue(LinkTypeAttr);
	}
	public string GetModified() {
		return GetValue(ModifiedPath);
	}
	public string GetPublished() {
		return GetValue(PublishedPath);
	}
	public string GetRights() {
		return GetValue(RightsPath);
	}
	public int GetRightsType() {
		int index = GetAttributeTypeIndex(RightsTypeAttr);
		// Rights keeps its fallback code in the inherited BufferSize.
		int result = index == -1 ? BufferSize : index;
		return result;
	}
	public string GetSource() {
		return GetValue(SourcePath);
	}
	public string GetSummary() {
		return GetValue(SummaryPath);
	}
	public int GetSummaryType() {
		int index = GetAttributeTypeIndex(SummaryTypeAttr);
		int result = index == -1 ? summaryTypeDefault : index;
		return result;
	}
	public string GetTitle() {
		return GetValue(TitlePath);
	}
	public int GetTitleType() {
		int index = GetAttributeTypeIndex(TitleTypeAttr);
		int result = index == -1 ? titleTypeDefault : index;
		return result;
	}
	public string GetUpdated() {
		return GetValue(UpdatedPath);
	}
	public void SetAuthorEmail(string value) {
		SetValue(AuthorEmailPath, value);
	}
	public void SetAuthorName(string value) {
		SetValue(AuthorNamePath, value);
	}
	public void SetAuthorUri(string value) {
		SetValue(AuthorUriPath, value);
	}
	public void SetCategoryLabel(string value) {
		SetValue(CategoryLabelAttr, value);
	}
	public void SetCategoryScheme(string value) {
		SetValue(CategorySchemeAttr, value);
	}
	public void SetCategoryTerm(string value) {
		SetValue(CategoryTermAttr, value);
	}
	/// <summary>
	/// GetContentType is evaluated after SetValue, so it sees the attribute already on the element
	/// or the stored fallback. An empty value removes the content element, and SetTypeAttribute
	/// then finds nothing to tag.
	/// </summary>
	public void SetContent(string value) {
		SetValue(ContentText, value);
		SetTypeAttribute(ContentTypeAttr, GetContentType(), value.Equals(""));
	}
	/// <summary>
	/// Stores the code as the fallback and writes it only if a content element already exists.
	/// Setting the type before the content still works, because SetContent reapplies the stored
	/// fallback.
	/// </summary>
	public void SetContentType(int value) {
		entryState.h = value;
		SetTypeAttribute(ContentTypeAttr, value, false);
	}
	public void SetContributorEmail(string value) {
		SetValue(ContributorEmailPath, value);
	}
	public void SetContributorName(string value) {
		SetValue(ContributorNamePath, value);
	}
	public void SetContributorUri(string value) {
		SetValue(ContributorUriPath, value);
	}
	public void SetCopyright(string value) {
		SetValue(CopyrightPath, value);
	}
	public void SetCreated(string value) {
		SetValue(CreatedPath, value);
	}
	public void SetId(string value) {
		SetValue(IdPath, value);
	}
	public void SetIssued(string value) {
		SetValue(IssuedPath, value);
	}
	public void SetLinkHref(string value) {
		SetValue(LinkHrefAttr, value);
	}
	public void SetLinkHreflang(string value) {
		SetValue(LinkHreflangAttr, value);
	}
	public void SetLinkLength(string value) {
		SetValue(LinkLengthAttr, value);
	}
	public void SetLinkRel(string value) {
		SetValue(AtomEntry.LinkRelAttr, value);
	}
	public void SetLinkTitle(string value) {
		SetValue(LinkTitleAttr, value);
	}
	public void SetLinkType(string value) {
		SetValue(LinkTypeAttr, value);
	}
	public void SetModified(string value) {
		SetValue(ModifiedPath, value);
	}
	public void SetPublished(string value) {
		SetValue(PublishedPath, value);
	}
	public void SetRights(string value) {
		SetValue(RightsPath, value);
		SetTypeAttribute(RightsTypeAttr, GetRightsType(), value.Equals(""));
	}
	public void SetRightsType(int value) {
		BufferSize = value;
		SetTypeAttribute(RightsTypeAttr, value, false);
	}
	public void SetSource(string value) {
		SetValue(SourcePath, value);
	}
	public void SetSummary(string value) {
		SetValue(SummaryPath, value);
		SetTypeAttribute(SummaryTypeAttr, GetSummaryType(), value.Equals(""));
	}
	public void SetSummaryType(int value) {
		summaryTypeDefault = value;
		SetTypeAttribute(SummaryTypeAttr, value, false);
	}
	public void SetTitle(string value) {
		SetValue(TitlePath, value);
		SetTypeAttribute(TitleTypeAttr, GetTitleType(), value.Equals(""));
	}
	public void SetTitleType(int value) {
		titleTypeDefault = value;
		SetTypeAttribute(TitleTypeAttr, value, false);
	}
	public void SetUpdated(string value) {
		SetValue(UpdatedPath, value);
	}
	/// <summary>
	/// With remove set, the whole element is deleted first, so the lookup below fails and nothing
	/// is written. Otherwise the type attribute is added or overwritten with TypeName(type), and a
	/// code outside 0 to 3 writes "".
	/// </summary>
	private void SetTypeAttribute(string path, int type, bool remove) {
		XmlElement node = entryElement as XmlElement;
		string attribute = "";
		attribute = TextCodec3.SubstringFrom(path, path.IndexOf("@") + 1);
		path = TextCodec3.SubstringRange(path, 0, path.IndexOf("@"));
		if (remove) {
			entryElement.RemoveByPath(path);
		}
		if (node.FindFirstChild(path) != null) {
			node = (XmlElement) node.FindFirstChild(path);
		}
		else {
			return;
		}
		QualifiedName name = null;
		name = FindChild(((XmlElement) node).NamespaceDeclarations, attribute);
		if (name == null) {
			name = new QualifiedName(attribute, "", "", this.TypeName(type));
			((XmlElement) node).NamespaceDeclarations.Add(name);
		}
		else {
			name.R = TypeName(type);
		}
		needsRefresh = true;
	}
	/// <summary>
	/// An empty value delegates to RemoveValue, so setting "" deletes rather than storing an empty
	/// element.
	/// </summary>
	public void SetValue(string path, string value) {
		if (value.Equals("")) {
			RemoveValue(path);
			return;
		}
		Array parts = TextCodec3.SplitString(path, "/");
		XmlElement node = entryElement as XmlElement;
		string attribute = "";
		// For example, SetValue("author/name", "X") on a bare entry appends author, then name,
		// both in AtomNamespace, and puts X in the name element's text.
		for (int i = 0; i < ((String []) parts).Length; i++) {
			// find the proper target (walking down the beginning of the path tree)
			string part = (string) ((String []) parts)[i];
			if ((part.IndexOf("@")) > 0) {
				attribute = TextCodec3.SubstringFrom(part, (part.IndexOf("@")) + 1);
				part = TextCodec3.SubstringRange(part, 0, part.IndexOf("@"));
			}
			if (node.FindFirstChild(part) == null) {
				XmlElement child = new XmlElement();
				((XmlElement) child).SetNames("", part, AtomNamespace);
				((XmlElement) node).AppendChild(child);
				node = (XmlElement) ((XmlElement) node).FindFirstChild(part);
			}
			else {
				node = (XmlElement) node.FindFirstChild(part);
			}
		}
		// The attribute is added if absent and overwritten if present. This branch leaves
		// needsRefresh as it is.
		if (!attribute.Equals("")) {
			QualifiedName name = null;
			name = FindChild(((XmlElement) node).NamespaceDeclarations, attribute);
			if (name == null) {
				name = new QualifiedName(attribute, "", "", value);
				((XmlElement) node).NamespaceDeclarations.Add(name);
			}
			else {
				name.R = value;
			}
		}
		else {
			((XmlElement) node).SetText(value);
			needsRefresh = true;
		}
	}
	/// <summary>
	/// Walks without creating anything, so a path that is partly missing leaves the tree and the
	/// cache flag untouched.
	/// </summary>
	private void RemoveValue(string path) {
		Array parts = TextCodec3.SplitString(path, "/");
		XmlElement node = entryElement as XmlElement;
		string attribute = "";
		for (int i = 0; i < ((String []) parts).Length; i++) {
			string part = (string) ((String []) parts)[i];
			if ((part.IndexOf("@")) > 0) {
				attribute = TextCodec3.SubstringFrom(part, (part.IndexOf("@")) + 1);
				part = TextCodec3.SubstringRange(part, 0, part.IndexOf("@"));
			}
			if (node.FindFirstChild(part) != null) {
				node = (XmlElement) node.FindFirstChild(part);
			}
			else {
				return;
			}
		}
		if (!attribute.Equals("")) {
			QualifiedName name = null;
			name = FindChild(((XmlElement) node).NamespaceDeclarations, attribute);
			if (name == null) {
				return;
			}
			((XmlElement) node).NamespaceDeclarations.Remove(name);
		}
		// Climbs at most one level per path segment, so the entry element itself is never removed.
		// A node is unlinked when it has no child elements and either no attributes or only "type"
		// attributes; its own text is not checked. For example, removing "author/name" drops name,
		// then drops author if it has no other children.
		for (int i = ((String []) parts).Length - 1; i >= 0; i--) {
			if (((XmlElement) node).CountChildren() == 0 && ((((XmlElement) node).NamespaceDeclarations.ItemCount() == 0) || this.HasOnlyTypeAttributes(((XmlElement) node).NamespaceDeclarations) )) {
				XmlElement emptied = (XmlElement) node;
				node = ((XmlElement) node).GetParent();
				((XmlElement) node).Unlink(emptied);
			}
			else {
				break;
			}
		}
		needsRefresh = true;
	}
	/// <summary>
	/// Also true for an empty list. Only the local name is compared, so a prefixed "type" attribute
	/// counts as well.
	/// </summary>
	private bool HasOnlyTypeAttributes(NamespaceList list) {
		bool result = true;
		for (int i = 0; i < list.ItemCount(); i++) {
			if (!((QualifiedName) list.GetItemAt(i)).GetLocalName().Equals("type")) {
				result = false;
			}
		}
		return result;
	}
	/// <summary>
	/// An entry without child elements serializes to "", even when a cached string exists. A cache
	/// is reused only when it is non-empty and needsRefresh is false.
	/// </summary>
	public string GetXml() {
		if (entryElement == null || ((XmlElement) entryElement).CountChildren() == 0) {
			return "";
		}
		if (!needsRefresh&&cachedXml!=null&&cachedXml.Length > 0){
			return cachedXml;
		}
		ByteBuffer3 output = null;
		output = new ByteBuffer3();
		this.WriteEntry(output);
		cachedXml = output.a();
		needsRefresh = false;
		return cachedXml;
	}
	/// <summary>
	/// The parsed root replaces entryElement, and the input string becomes the cache, so GetXml
	/// returns it verbatim until a change sets needsRefresh.
	/// </summary>
	public virtual void LoadXml(string xml) {
		MarkupParser parser = null;
		parser = new MarkupParser(this, new Object());
		((MarkupParser) parser).OnXmlDeclaration(AtomNamespace);
		((MarkupParser) parser).WriteElementTag(xml, true, false);
		if (entryIndex > -1) {
			entryState.epo.InsertAtIndex(((MarkupParser) parser).currentNode, entryIndex);
		}
		entryElement = ((MarkupParser) parser).currentNode;
		cachedXml = xml;
		needsRefresh = false;
	}
	/// <summary>
	/// With no parent the entry is written as a standalone document with an XML declaration. Inside
	/// a parent it is indented one tab instead.
	/// </summary>
	public void WriteEntry(ByteBuffer3 output) {
		string indent = "";
		if (entryState.epo == null) {
			output.O("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
		}
		else {
			indent = "\t";
		}
		output.O("\r\n" + indent + "<entry");
		// Each header is written as its tag, unless the tag is "xmlns", followed by its GetOsMajor
		// value in quotes.
		for (int i = 0; i < base.Headers.ItemCount(); i++) {
			ConnectionBase declaration;
			declaration = (XmlAttribute) base.Headers.GetItemAt(i);
			output.O("");
			if (!((XmlAttribute) declaration).GetTag().Equals("xmlns")) {
				output.O(":");
				output.O(((XmlAttribute) declaration).GetTag());
			}
			output.O("=\"");
			output.O(((XmlAttribute) declaration).GetOsMajor());
			output.O("\"");
		}
		output.O(">");
		this.WriteChildren(entryElement, output, indent + "\t");
		output.O("\r\n" + indent + "</entry>");
	}
	/// <summary>
	/// Recurses one tab deeper per level. An element with neither children nor text is self-closed.
	/// With children, the closing tag goes on its own line and the element's text is not written.
	/// With text only, the closing tag follows the text on the same line.
	/// </summary>
	private void WriteChildren(XmlElement parent, ByteBuffer3 output, string indent) {
		for (int i = 0; i < ((XmlElement) parent).CountChildren(); i++) {
			ConnectionBase child = ((XmlElement) parent).GetSiblingAt(i);
			output.O("\r\n" + indent + "<" + ((XmlElement) child).GetLocation());
			for (int j = 0; j < ((XmlElement) child).NamespaceDeclarations.ItemCount(); j++) {
				object attribute = (QualifiedName) ((XmlElement) child).NamespaceDeclarations.GetItem(j);
				string name = (!string.IsNullOrEmpty(((QualifiedName) attribute).GetPrefix())) ? (((QualifiedName) attribute).GetPrefix()) + ":" + ((QualifiedName) attribute).GetLocalName() : ((QualifiedName) attribute).GetLocalName();
				// Attribute values are escaped with quotes included, since they sit inside double
				// quotes.
				output.O(" " + name + "=\"" + EscapeText(((QualifiedName) attribute).GetValue(), true) + "\"");
			}
			if (((XmlElement) child).CountChildren() == 0 && ((XmlElement) child).GetText().Equals("")) {
				output.O("/>");
			}
			else {
				output.O(">");
				if (((XmlElement) child).CountChildren() > 0) {
					this.WriteChildren((XmlElement) child, output, indent + "\t");
					output.O("\r\n" + indent + "</" + ((XmlElement) child).GetLocation() + ">");
				}
				else {
					if (!((XmlElement) child).GetText().Equals("")) {
						this.WriteText((XmlElement) child, output);
						output.O("</" + ((XmlElement) child).GetLocation() + ">");
					}
				}
			}
		}
	}
	/// <summary>
	/// Without a type attribute, or with text or html, the text is entity-escaped, so html content
	/// is written as escaped markup. Because TypeIndex maps unknown strings to 0, the default
	/// branch is reached only for application/xml, which is written raw.
	/// </summary>
	private void WriteText(XmlElement element, ByteBuffer3 output) {
		if (FindChild(((XmlElement) element).NamespaceDeclarations, "type") == null) {
			output.O(EscapeText((((XmlElement) element).GetText()), false));
			return;
		}
		string type = FindChild(((XmlElement) element).NamespaceDeclarations, "type").GetValue();
		switch (this.TypeIndex(type)) {
		case 0:
		case 1:
			output.O(EscapeText((((XmlElement) element).GetText()), false));
			break;
		case 2:
			object text = (string) ((XmlElement) element).GetText();
			// Xhtml is wrapped in an XHTML div unless "div" occurs with no ">" before it. For
			// example, "<div>hi</div>" has div at 1 and ">" at 4, so it is not wrapped, while
			// "<p>div</p>" has ">" at 2 before div at 3, so it is wrapped.
			if (!(((string) text).IndexOf("div") >= 0 && !(((string) text).IndexOf(">") < ((string) text).IndexOf("div")))) {
				text = "<div xmlns=\"http://www.w3.org/1999/xhtml\">" + ((string) text) + "</div>";
			}
			output.O(((string) text));
			break;
		case 3:
		default:
			output.O(((XmlElement) element).GetText());
			break;
		}
	}
	/// <summary>
	/// Always escapes &lt;, &gt; and &amp;. A double quote is escaped only when escapeQuotes is
	/// true, and apostrophes pass through unchanged.
	/// </summary>
	private static string EscapeText(string text, bool escapeQuotes) {
		object builder = new TextBuilder();
		for (int i = 0; i < text.Length; i++) {
			char c = text[i];
			switch (c) {
			case '<':
				((TextBuilder) builder).Append("&lt;");
				break;
			case '>':
				((TextBuilder) builder).Append("&gt;");
				break;
			case '&':
				((TextBuilder) builder).Append("&amp;");
				break;
			case '"':
				if (escapeQuotes) {
					((TextBuilder) builder).Append("&quot;");
				}
				else {
					((TextBuilder) builder).Append(c);
				}
				break;
			default:
				((TextBuilder) builder).Append(c);
				break;
			}
		}
		return ((TextBuilder) builder).ToText();
	}
	private string TypeName(int type) {
		int index = type;
		switch (index) {
		case 0:
			return "text";
		case 1:
			return "html";
		case 2:
			return "xhtml";
		case 3:
			return "application/xml";
		default:
			return "";
		}
	}
	/// <summary>
	/// The comparison ignores case. Any other string, including "text" and "", gives 0.
	/// </summary>
	private int TypeIndex(string type) {
		if (TextCodec3.EqualsIgnoreCase(type, "html")) {
			return 1;
		}
		else {
			if (TextCodec3.EqualsIgnoreCase(type, "xhtml")) {
				return 2;
			}
			else {
				if (TextCodec3.EqualsIgnoreCase(type, "application/xml")) {
					return 3;
				}
			}
		}
		return 0;
	}
	/// <summary>
	/// Shallow copy: the clone shares the same element tree, so edits through either object change
	/// both, while the cache string and flags are copied separately.
	/// </summary>
	public override object Clone() {
		return MemberwiseClone();
	}

	#endregion Methods
}
}
