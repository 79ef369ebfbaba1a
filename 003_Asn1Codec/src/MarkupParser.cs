/*
 * Incremental markup parser. Text arrives through OnWriteName, WriteChars, ParseStream or
 * ParseFile and is appended to textBuffer. Parse then runs a character state machine over only the
 * newly added characters, so input may be split at any point and scanning resumes from the saved
 * parserState. Recognised text, whitespace, elements, attributes, comments, declarations and
 * processing instructions are reported through the virtual On* methods, which forward to the
 * IPathHandler given to the constructor or SetHandler. In strict mode, element names and namespace
 * scopes are kept on stacks so that end tags must balance and prefixes resolve. With DOM building
 * on, each element becomes an XPathNode whose buffer offsets later serve XPath selection and the
 * node getters.
 */
namespace Asn1Codec {
	
	internal class MarkupParser : SessionBase
	{
		
		/// <summary>
		/// Characters read per chunk by ParseFile; ParseStream uses its own 4096-char buffer.
		/// </summary>
		public const int ReadBufferSize = 10000;
		
		/// <summary>
		/// Error codes passed to OpmlException and ReportMessage; several throw sites use the
		/// literal numbers 202, 204 and 210 instead of these names.
		/// </summary>
		public const int UnbalancedTagError = 201;
		
		public const int InvalidIndexError = 202;
		
		public const int UnknownAttributePrefixError = 203;
		
		public const int InvalidMarkupError = 204;
		
		public const int InvalidEndStateError = 205;
		
		public const int UnbalancedElementError = 206;
		
		public const int InvalidXPathError = 207;
		
		public const int InvalidDeclarationError = 208;
		
		public const int InvalidNamespaceError = 209;
		
		public const int DomUnavailableError = 210;
		
		public const int AttributeMissingError = 107;
		
		public const int ParseErrorBase = 10201;
		
		/// <summary>
		/// Modes for FlushText, selecting how the pending text (the slice GetPendingText returns)
		/// is reported.
		/// </summary>
		private const int FlushModeText = 0;
		
		private const int FlushModeWhitespace = 1;
		
		private const int FlushModeTrimmed = 2;
		
		private const int FlushModeLine = 3;
		
		/// <summary>
		/// States of the Parse machine held in parserState; the values only need to be distinct,
		/// because they are compared by equality and switch, never by order.
		/// </summary>
		private const int StateText = 0;
		
		private const int StateTagName = 1;
		
		private const int StateTagOpen = 2;
		
		private const int StateInTag = 3;
		
		private const int StateAttributeName = 4;
		
		private const int StateAfterAttributeName = 5;
		
		private const int StateAfterEquals = 6;
		
		private const int StateUnquotedValue = 7;
		
		private const int StateAfterMarkup = 8;
		
		private const int StateReserved9 = 9;
		
		private const int StateReserved10 = 10;
		
		private const int StateSingleQuotedValue = 11;
		
		private const int StateDoubleQuotedValue = 12;
		
		private const int StateEndTagOpen = 13;
		
		private const int StateEndTagName = 29;
		
		private const int StateTextEntity = 14;
		
		private const int StateUnquotedEntity = 15;
		
		private const int StateSingleQuotedEntity = 16;
		
		private const int StateDoubleQuotedEntity = 17;
		
		private const int StateAfterEndTag = 18;
		
		private const int StateCommentOpen = 19;
		
		private const int StateComment = 20;
		
		private const int StateCommentDash = 30;
		
		private const int StateCommentEnd = 31;
		
		private const int StateProcessingInstruction = 21;
		
		private const int StateBang = 22;
		
		private const int StateDeclaration = 23;
		
		private const int StateEvdeFen = 24;
		
		private const int StateEvdeFenOpen = 25;
		
		private const int StateDeclSingleQuote = 26;
		
		private const int StateDeclDoubleQuote = 27;
		
		private const int StateDeclBracket = 28;
		
		/// <summary>
		/// Bit flags stored in the class table. A character may carry several, and every name-start
		/// character also carries the name-char bit, so a name-char test also accepts start
		/// characters.
		/// </summary>
		private const byte CharWhitespace = 1;
		
		private const byte CharNameStart = 2;
		
		private const byte CharNameChar = 4;
		
		/// <summary>
		/// Bits of options. The constructor sets both (value 3), so by default unknown element and
		/// attribute prefixes are reported through ReportMessage instead of thrown.
		/// </summary>
		private const int OptionIgnoreAttributePrefixes = 1;
		
		private const int OptionIgnoreElementPrefixes = 2;
		
		protected internal const int ModeNone = 0;
		
		protected internal const int ModeFragment = 1;
		
		/// <summary>
		/// Matched case-insensitively by StartElement and EndElement to enter and leave script
		/// mode. In that mode ScanTagName sends any tag other than an end tag, '&lt;!' or '&lt;?'
		/// back to text.
		/// </summary>
		private const string ScriptTag = "SCRIPT";
		
		private const string XmlnsPrefix = "xmlns";
		
		private const string UnbalancedTagMessage = "Unbalanced element tag: ";
		
		/// <summary>
		/// Pulls name=value pairs out of an XML declaration: group 1 is the name, group 2 the
		/// optional opening quote, group 3 the value without quotes, and the backreference \2
		/// requires the same closing quote.
		/// </summary>
		private static PatternMatcher AttributePattern;
		
		/// <summary>
		/// Shared 65536-entry table indexed by UTF-16 code unit; each instance reads it through
		/// charClasses until CopyCharClasses gives that instance a private copy.
		/// </summary>
		public static byte[] CharClassTable;

		/// <summary>
		/// Either the shared table or this instance's private copy; the customising setters write
		/// only to the copy.
		/// </summary>
		private byte[] charClasses;

		private int parserState;
		
		private string elementName;
		
		private string attributeName;
		
		/// <summary>
		/// Holds the input text; every offset field indexes into it. When content caching is off,
		/// AppendText cuts consumed text from the front and shifts all offsets down by the same
		/// amount.
		/// </summary>
		protected internal System.Text.StringBuilder textBuffer;
		
		/// <summary>
		/// Strict mode, turned on by SetBuildDom(true) or SetUnbalancedAllowed. It enables end-tag
		/// balance checks and namespace scopes, and makes malformed tag endings throw error 204.
		/// </summary>
		private bool strict;
		
		/// <summary>
		/// Relaxes the check after '--' in a comment: extra '-' characters, and characters passing
		/// the CharClassifier test, are skipped before the '&gt;'.
		/// </summary>
		private bool htmlComments;
		
		/// <summary>
		/// Names of open elements, recorded only in strict mode; EndElement requires the closing
		/// name to equal the last entry.
		/// </summary>
		protected internal EntryList openElementNames;
		
		/// <summary>
		/// Per-element namespace declarations. In strict mode BeginElementName pushes a scope and
		/// EndElement pops it; prefix lookups search it.
		/// </summary>
		private NamespaceScopeStack scopeStack;
		
		/// <summary>
		/// Declarations seen so far, collected only while namespacesEnabled is set; TrySelectNode
		/// replaces it with a collection taken from the selected node.
		/// </summary>
		protected internal EntryList namespaceList;
		
		private bool namespacesEnabled;
		
		protected internal EntryList attributeList;
		
		/// <summary>
		/// During DOM building this is the innermost open element. After the document closes it is
		/// the root, because EndElement only moves up to a parent that exists.
		/// </summary>
		protected internal XPathNode currentNode;
		
		/// <summary>
		/// Node chosen by the last successful TrySelectNode; relative paths and the node getters
		/// start from it.
		/// </summary>
		protected internal XPathNode contextNode;
		
		private string extraNameChars;

		private int options;

		private bool preserveWhitespace;
		
		private bool errorOnEmptyAttr;
		
		/// <summary>
		/// Start of text not yet consumed by a callback; AppendText may discard everything before
		/// it.
		/// </summary>
		private int tokenStart;
		
		/// <summary>
		/// Start of the pending text that FlushText reports.
		/// </summary>
		private int textStart;
		
		/// <summary>
		/// Index just after '&amp;', where the current entity name begins.
		/// </summary>
		private int entityStart;
		
		/// <summary>
		/// Assembles an attribute value piece by piece once an entity has appeared in it; plain
		/// values are read straight from the buffer instead.
		/// </summary>
		private TextBuilder2 attributeValue;
		
		/// <summary>
		/// Index of the '&lt;' of the tag being scanned, set by ScanTagOpen for start and end tags
		/// alike.
		/// </summary>
		private int elementStart;
		
		/// <summary>
		/// When false, element names are reported without their prefix outside strict mode.
		/// </summary>
		private bool keepPrefixes;
		
		private bool entityDecodingDisabled;
		
		/// <summary>
		/// When set, attributes and declaration pairs go to OnAttributeValue instead of being
		/// collected, and StartElement does not start a new attribute list.
		/// </summary>
		private bool fragmentMode;
		
		/// <summary>
		/// Set by DetectEncoding from a byte-order mark or the first bytes, and overwritten by
		/// EndXmlDeclaration when the declaration has an encoding pseudo-attribute.
		/// </summary>
		private string detectedEncoding;
		
		/// <summary>
		/// Resolved names of open elements in strict mode, so that an end tag reuses the namespace
		/// bound at its start tag; SetPassword also fills in unbound entries here.
		/// </summary>
		private System.Collections.Generic.Stack<XmlName> elementNameStack;

		private QQW.ts context;
		
		internal TextBuilder2 pendingEntity;
		
		internal int pendingStart;
		
		internal int pendingEnd;
		
		internal EntryList pendingAttributes;
		
		internal EntryList pendingNamespaces;
		
		/// <summary>
		/// Fills the shared table. Space, tab, LF, CR and form feed get the whitespace bit. ':',
		/// '_', ASCII letters and the listed ranges get both name bits, following the XML 1.0
		/// NameStartChar ranges within the Basic Multilingual Plane.
		/// </summary>
		static MarkupParser()
		{
			AttributePattern = new PatternMatcher("(\\w*)=(\"|')?((?:(?<=\')[^\']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
			CharClassTable = new byte[65536];
			CharClassTable[32] = ((byte)(CharClassTable[32] | 1));
			CharClassTable[9] = ((byte)(CharClassTable[9] | 1));
			CharClassTable[10] = ((byte)(CharClassTable[10] | 1));
			CharClassTable[13] = ((byte)(CharClassTable[13] | 1));
			CharClassTable[12] = ((byte)(CharClassTable[12] | 1));
			CharClassTable[58] = ((byte)((CharClassTable[58] | 2) | 4));
			CharClassTable[95] = ((byte)((CharClassTable[95] | 2) | 4));
			for (int c = 65; (c <= 90); c = (c + 1))
			{
				CharClassTable[c] = ((byte)((CharClassTable[c] | 2) | 4));
			}
			for (int c = 97; (c <= 122); c = (c + 1))
			{
				CharClassTable[c] = ((byte)((CharClassTable[c] | 2) | 4));
			}
			for (int c = 192; (c <= 214); c = (c + 1))
			{
				CharClassTable[c] = ((byte)((CharClassTable[c] | 2) | 4));
			}
			for (int c = 216; (c <= 246); c = (c + 1))
			{
				CharClassTable[c] = ((byte)((CharClassTable[c] | 2) | 4));
			}
			for (int c = 248; (c <= 767); c = (c + 1))
			{
				CharClassTable[c] = ((byte)((CharClassTable[c] | 2) | 4));
			}
			for (int c = 880; (c <= 893); c = (c + 1))
			{
				CharClassTable[c] = ((byte)((CharClassTable[c] | 2) | 4));
			}
			for (int c = 895; (c <= 8191); c = (c + 1))
			{
				CharClassTable[c] = ((byte)((CharClassTable[c] | 2) | 4));
			}
			for (int c = 8204; (c <= 8205); c = (c + 1))
			{
				CharClassTable[c] = ((byte)((CharClassTable[c] | 2) | 4));
			}
			for (int c = 8304; (c <= 8591); c = (c + 1))
			{
				CharClassTable[c] = ((byte)((CharClassTable[c] | 2) | 4));
			}
			for (int c = 11264; (c <= 12271); c = (c + 1))
			{
				CharClassTable[c] = ((byte)((CharClassTable[c] | 2) | 4));
			}
			for (int c = 12289; (c <= 55295); c = (c + 1))
			{
				CharClassTable[c] = ((byte)((CharClassTable[c] | 2) | 4));
			}
			for (int c = 63744; (c <= 64975); c = (c + 1))
			{
				CharClassTable[c] = ((byte)((CharClassTable[c] | 2) | 4));
			}
			for (int c = 65008; (c <= 65533); c = (c + 1))
			{
				CharClassTable[c] = ((byte)((CharClassTable[c] | 2) | 4));
			}
			// Name-char-only characters ('-', '.', U+00B7, digits and combining ranges) may appear
			// inside a name but not first, so a digit cannot start a tag name unless
			// SetLeadingDigitAllowed adds the start bit.
			CharClassTable[45] = ((byte)(CharClassTable[45] | 4));
			CharClassTable[46] = ((byte)(CharClassTable[46] | 4));
			CharClassTable[183] = ((byte)(CharClassTable[183] | 4));
			for (int c = 48; (c <= 57); c = (c + 1))
			{
				CharClassTable[c] = ((byte)(CharClassTable[c] | 4));
			}
			for (int c = 768; (c <= 879); c = (c + 1))
			{
				CharClassTable[c] = ((byte)(CharClassTable[c] | 4));
			}
			for (int c = 8255; (c <= 8256); c = (c + 1))
			{
				CharClassTable[c] = ((byte)(CharClassTable[c] | 4));
			}
		}
		
		/// <summary>
		/// Sets the defaults: content caching, buffer mode and XPath resolution on, and both
		/// prefix-ignore options on. The handler is stored only when it implements IPathHandler;
		/// other objects are ignored. InitializeCollections then builds the lists and resets the
		/// scan state.
		/// </summary>
		public MarkupParser(object handler, object owner) : 
				base(owner)
		{
			this.context = new QQW.ts();
			this.charClasses = CharClassTable;
			this.parserState = 0;
			this.context.k = null;
			this.elementName = null;
			this.attributeName = null;
			this.textBuffer = null;
			this.strict = false;
			this.context.a = false;
			this.context.N = true;
			this.htmlComments = false;
			this.openElementNames = null;
			this.namespaceList = null;
			this.namespacesEnabled = true;
			this.context.j = "";
			this.context.D = true;
			this.attributeList = null;
			this.currentNode = null;
			this.contextNode = null;
			this.options = 3;
			this.context.m = true;
			this.context.Q = false;
			this.preserveWhitespace = false;
			this.errorOnEmptyAttr = false;
			this.PQ = 0;
			this.attributeValue = new TextBuilder2();
			this.context.x = false;
			this.context.V = null;
			this.I = true;
			this.context.w = false;
			this.context.g = false;
			this.keepPrefixes = true;
			this.entityDecodingDisabled = false;
			this.fragmentMode = false;
			this.Pv = 0;
			this.detectedEncoding = "";
			this.elementNameStack = new System.Collections.Generic.Stack<XmlName>();
			if (handler is IPathHandler)
			{
				this.context.V = (IPathHandler)handler;
			}
			this.InitializeCollections();
		}
		
		/// <summary>
		/// Releases the buffers, lists and DOM references before passing the change to the base
		/// class.
		/// </summary>
		public override void OnOpenChanged(bool open)
		{
			this.openElementNames = null;
			this.scopeStack = null;
			this.attributeList = null;
			this.namespaceList = null;
			this.context.k = null;
			this.currentNode = null;
			this.contextNode = null;
			this.textBuffer = null;
			base.OnOpenChanged(open);
		}
		
		public void SetHandler(object handler)
		{
			if (handler is IPathHandler)
			{
				this.context.V = (IPathHandler)handler;
			}
		}
		
		/// <summary>
		/// Handles named settings. In each paired branch, a true t() returns the current value as a
		/// string; otherwise the flag is assigned from u() and "" is returned. HasXPath is answered
		/// only when t() is false, and XContents and RawText only when it is true; in the other
		/// cases, and for unmatched names, the base class decides.
		/// </summary>
		protected internal override string ApplySetting(IConfigReader setting)
		{
			if (setting.X("IgnoreBadAttributePrefixes"))
			{
				if (setting.t())
				{
					return "" + this.GetSignerCertificate();
				}
				this.SetIgnoreBadAttributePrefixes(setting.u());
			}
			else if (setting.X("IgnoreBadElementPrefixes"))
			{
				if (setting.t())
				{
					return "" + this.IsFlagSet();
				}
				this.SetIgnoreBadElementPrefixes(setting.u());
			}
			else if (setting.X("CacheContent"))
			{
				if (setting.t())
				{
					return "" + this.IsCachingContent();
				}
				this.SetCachingContent(setting.u());
			}
			else if (setting.X("HTMLComments"))
			{
				if (setting.t())
				{
					return "" + this.htmlComments;
				}
				this.htmlComments = setting.u();
			}
			else if (setting.X("ResolveXPathOnSet"))
			{
				if (setting.t())
				{
					return "" + this.context.D;
				}
				this.context.D = setting.u();
			}
			else if (setting.X("CustomNamespace"))
			{
				if (setting.t())
				{
					return "";
				}
				this.SetPassword(setting.W());
			}
			else if (setting.X("PreserveWhitespace"))
			{
				if (setting.t())
				{
					return "" + this.preserveWhitespace;
				}
				this.preserveWhitespace = setting.u();
			}
			else if (setting.X("ErrorOnEmptyAttr"))
			{
				if (setting.t())
				{
					return "" + this.errorOnEmptyAttr;
				}
				this.errorOnEmptyAttr = setting.u();
			}
			else
			{
				if (setting.X("HasXPath") && !setting.t())
				{
					return "" + this.HasXPathNode(setting.W());
				}
				if (setting.X("CheckPendingException"))
				{
					if (setting.t())
					{
						return "" + this.I;
					}
					this.I = setting.u();
				}
				else if (setting.X("AllowLeadingDigit"))
				{
					if (setting.t())
					{
						return "" + this.IsLeadingDigitAllowed();
					}
					this.SetLeadingDigitAllowed(setting.u());
				}
				else
				{
					if (setting.X("XContents") && setting.t())
					{
						return this.GetNodeValue();
					}
					if (setting.X("RawText") && setting.t())
					{
						return this.GetCurrentText();
					}
					return base.ApplySetting(setting);
				}
			}
			return "";
		}
		
		protected internal bool IsPreservingWhitespace()
		{
			return this.preserveWhitespace;
		}
		
		protected internal void SetPreserveWhitespace(bool value)
		{
			this.preserveWhitespace = value;
		}
		
		protected internal bool GetAlgorithm()
		{
			return this.context.g;
		}
		
		/// <summary>
		/// When true, '&amp;' in text and in quoted attribute values is taken literally instead of
		/// starting an entity.
		/// </summary>
		protected internal void SetEntityCheck(bool value)
		{
			this.context.g = value;
		}
		
		protected internal bool IsCaseSensitive()
		{
			return this.keepPrefixes;
		}
		
		/// <summary>
		/// Sets keepPrefixes; false makes non-strict element names lose their prefix through
		/// StripPrefix.
		/// </summary>
		protected internal void SetVerifying(bool value)
		{
			this.keepPrefixes = value;
		}
		
		protected internal bool IsEntityDecodingDisabled()
		{
			return this.entityDecodingDisabled;
		}
		
		protected internal void SetEntityDecodingDisabled(bool value)
		{
			this.entityDecodingDisabled = value;
		}
		
		protected internal bool IsFragmentMode()
		{
			return this.fragmentMode;
		}
		
		protected internal void SetFragmentMode(bool value)
		{
			this.fragmentMode = value;
		}
		
		protected internal int GetCompressionId()
		{
			return this.Pv;
		}
		
		/// <summary>
		/// ResolveEntity decodes the built-in entities when this value is 1, even without DOM
		/// building.
		/// </summary>
		protected internal void SetCurrentPosition(int value)
		{
			this.Pv = value;
		}
		
		/// <summary>
		/// Binds a prefix given as "prefix:uri", split at the first colon, so "a:urn:x" binds "a"
		/// to "urn:x"; a value without a colon does nothing. While elements are open, stacked names
		/// whose RawName equals the prefix and whose namespace is empty get the URI. Otherwise the
		/// declaration goes into the current scope for later lookups.
		/// </summary>
		public void SetPassword(string value)
		{
			int index = value.IndexOf(":");
			if (index >= 0)
			{
				string prefix = value.Substring(0, index);
				string uri = value.Substring((index + 1));
				NameValueAttribute declaration = new NameValueAttribute(uri, prefix);
				if (this.namespacesEnabled)
				{
					this.namespaceList.Add(declaration);
				}
				if (this.elementNameStack.Count > 0)
				{
					foreach (XmlName name in this.elementNameStack)
					{
						if (name.RawName == prefix && name.Directory == "")
						{
							name.Directory = uri;
						}
					}
				}
				else
				{
					this.scopeStack.AddAttribute(declaration);
				}
			}
		}
		
		public bool IsResolveXPathOnSet()
		{
			return this.context.D;
		}
		
		public void SetResolveXPathOnSet(bool value)
		{
			this.context.D = value;
		}
		
		public void OnXmlDeclaration(string value)
		{
		}
		
		/// <summary>
		/// When false, the mask -2 clears only the lowest bit, so options 3 becomes 2 and the
		/// element-prefix bit is kept.
		/// </summary>
		public void SetIgnoreBadAttributePrefixes(bool value)
		{
			this.options = ((value ? (this.options | OptionIgnoreAttributePrefixes) : (this.options & -2)));
		}
		
		public bool GetSignerCertificate()
		{
			return ((this.options & OptionIgnoreAttributePrefixes) != 0);
		}
		
		/// <summary>
		/// When false, the mask -3 clears only bit 2, so options 3 becomes 1.
		/// </summary>
		public void SetIgnoreBadElementPrefixes(bool value)
		{
			this.options = ((value ? (this.options | OptionIgnoreElementPrefixes) : (this.options & -3)));
		}
		
		public bool IsFlagSet()
		{
			return ((this.options & OptionIgnoreElementPrefixes) != 0);
		}
		
		public void SetNamespacesEnabled(bool value)
		{
			this.namespacesEnabled = value;
		}
		
		/// <summary>
		/// Slice from tokenStart up to PW, the end offset the scanner moves past each recognised
		/// token.
		/// </summary>
		public string GetCurrentText()
		{
			return this.textBuffer.ToString(this.tokenStart, (this.PW - this.tokenStart));
		}
		
		public string GetPendingText()
		{
			return this.textBuffer.ToString(this.textStart, (this.PD - this.textStart));
		}
		
		public string GetCurrentName()
		{
			return this.textBuffer.ToString(this.Py, (this.context.t - this.Py));
		}
		
		/// <summary>
		/// Once an entity has appeared in the value (context.x), the earlier pieces are already in
		/// attributeValue, so only the raw tail from Py to context.t is appended. Otherwise the
		/// value is the raw slice, or "" when the range is empty, as for a valueless attribute.
		/// </summary>
		public string GetAttributeValue()
		{
			if (this.context.x)
			{
				if (this.Py < this.context.t)
				{
					this.attributeValue.Append(this.textBuffer.ToString(this.Py, (this.context.t - this.Py)));
				}
				return this.attributeValue.ToText();
			}
			return ((this.context.t <= this.Py) ? "" : this.textBuffer.ToString(this.Py, (this.context.t - this.Py)));
		}
		
		public string GetSlice(int start, int end)
		{
			return this.textBuffer.ToString(start, (end - start));
		}
		
		private void InitializeCollections()
		{
			this.openElementNames = new EntryList();
			this.scopeStack = new NamespaceScopeStack();
			this.attributeList = new EntryList();
			this.namespaceList = new EntryList();
			this.ResetState();
		}
		
		/// <summary>
		/// Returns the scanner to text state at offset zero with a fresh buffer and intern pool,
		/// clears every stack, list and DOM reference, and sets the store name back to utf-8.
		/// Unflushed text is lost, so callers that want it reported flush first, as CompleteNode
		/// does.
		/// </summary>
		private void ResetState()
		{
			this.parserState = 0;
			this.context.Q = false;
			this.elementName = "";
			this.attributeName = "";
			this.PQ = 0;
			this.elementStart = 0;
			this.tokenStart = 0;
			this.PW = 0;
			this.textStart = 0;
			this.PD = 0;
			this.Py = 0;
			this.context.t = 0;
			this.entityStart = 0;
			this.context.I = 0;
			this.openElementNames.Clear();
			this.elementNameStack.Clear();
			this.scopeStack.Reset();
			this.currentNode = null;
			this.contextNode = null;
			this.attributeList.Clear();
			this.namespaceList.Clear();
			this.context.k = new StringInternPool();
			this.textBuffer = new System.Text.StringBuilder();
			this.SetStoreName("utf-8");
		}
		
		internal int GetAttributeCount()
		{
			return this.attributeList.ItemCount();
		}
		
		internal string GetAttributeNameAt(int index)
		{
			SettingEntry attribute = (SettingEntry)(this.attributeList.GetItem(index));
			return attribute.GetLocalName();
		}
		
		internal string GetAttributeValueAt(int index)
		{
			SettingEntry attribute = (SettingEntry)(this.attributeList.GetItem(index));
			return attribute.GetValue();
		}
		
		/// <summary>
		/// The first matching local name wins when names repeat. A missing name throws error 107
		/// only when errorOnEmptyAttr is set; otherwise it yields "".
		/// </summary>
		internal string GetAttributeValueByName(string name)
		{
			for (int i = 0; i < this.attributeList.ItemCount(); i++)
			{
				SettingEntry attribute = (SettingEntry)(this.attributeList.GetItem(i));
				if (attribute.GetLocalName() == name)
				{
					return attribute.GetValue();
				}
			}
			if (this.errorOnEmptyAttr)
			{
				throw new OpmlException(AttributeMissingError, "Attribute does not exist.");
			}
			return "";
		}
		
		/// <summary>
		/// Case-insensitive form of the same search, with the same rule for a missing name.
		/// </summary>
		internal string FindAttributeValue(string name, bool ignoreCase)
		{
			if (!ignoreCase)
			{
				return this.GetAttributeValueByName(name);
			}
			for (int i = 0; i < this.attributeList.ItemCount(); i++)
			{
				SettingEntry attribute = (SettingEntry)(this.attributeList.GetItem(i));
				if (PemEncodingHelper.EqualsIgnoreCase(attribute.GetLocalName(), name))
				{
					return attribute.GetValue();
				}
			}
			if (this.errorOnEmptyAttr)
			{
				throw new OpmlException(AttributeMissingError, "Attribute does not exist.");
			}
			return "";
		}
		
		public string GetAttributeOrEmpty(string name)
		{
			return this.GetAttributeValueByName(name);
		}
		
		public void EndDocument()
		{
			this.ValidateDocumentEnd(true);
		}
		
		public void WriteName(string text)
		{
			this.OnWriteName(text);
		}
		
		/// <summary>
		/// Prefers the selected node, then the current DOM node, and returns "" when neither
		/// exists.
		/// </summary>
		public string GetXPathValue(string name)
		{
			if (this.contextNode != null)
			{
				return this.contextNode.GetAttributeValue(name);
			}
			if (this.currentNode != null)
			{
				return this.currentNode.GetAttributeValue(name);
			}
			return "";
		}
		
		/// <summary>
		/// Consumes the start of the stream to choose an encoding, then decodes the bytes up to the
		/// first '&gt;' with it and feeds that text to the parser. A UTF-8 mark returns after three
		/// bytes and a UTF-32 mark after four, feeding nothing. After a UTF-16 mark, the two bytes
		/// that follow are kept as content. Without a mark, all four bytes are kept; '&lt;?'
		/// encoded as UTF-16 selects that encoding, and UTF-8 is the fallback.
		/// </summary>
		private void DetectEncoding(StreamAdapter stream)
		{
			this.detectedEncoding = "";
			bool twoByteMark = false;
			ByteBuffer3 header = new ByteBuffer3();
			int b0 = (stream.ReadByte() & 255);
			int b1 = (stream.ReadByte() & 255);
			int b2 = (stream.ReadByte() & 255);
			if (b0 == 239 && b1 == 187 && b2 == 191)
			{
				this.detectedEncoding = "UTF-8";
				return;
			}
			int b3 = (stream.ReadByte() & 255);
			// The UTF-32LE mark is tested before the UTF-16LE one because both begin with FF FE.
			if (b0 == 0 && b1 == 0 && b2 == 254 && b3 == 255)
			{
				this.detectedEncoding = "UTF-32BE";
			}
			else if (b0 == 255 && b1 == 254 && b2 == 0 && b3 == 0)
			{
				this.detectedEncoding = "UTF-32LE";
			}
			else if (b0 == 254 && b1 == 255)
			{
				this.detectedEncoding = "UTF-16BE";
				twoByteMark = true;
			}
			else if (b0 == 255 && b1 == 254)
			{
				this.detectedEncoding = "UTF-16LE";
				twoByteMark = true;
			}
			if (!PemEncodingHelper.IsNullOrShort(this.detectedEncoding))
			{
				if (!twoByteMark)
				{
					return;
				}
				header.K(new byte[] { (byte)b2, (byte)b3 });
			}
			else
			{
				if (b0 == 0 && b1 == 60 && b2 == 0 && b3 == 63)
				{
					this.detectedEncoding = "UTF-16BE";
				}
				else if (b0 == 60 && b1 == 0 && b2 == 63 && b3 == 0)
				{
					this.detectedEncoding = "UTF-16LE";
				}
				else
				{
					this.detectedEncoding = "UTF-8";
				}
				header.K(new byte[] { (byte)b0, (byte)b1, (byte)b2, (byte)b3 });
			}
			// Bytes are read up to 0x3E or the end of the stream. In UTF-16LE, '>' is 3E 00, so
			// stopping at 3E leaves half a character; the second loop keeps reading until the
			// decoded text really ends with '>'.
			byte value;
			do
			{
				value = ((byte)(stream.ReadByte() & 255));
				header.u(value);
			}
			while (value != 62 && stream.GetLength() > 0);
			string text = PemEncodingHelper.DecodeWithCharset(header.r(), this.detectedEncoding);
			while (!text.EndsWith(">") && stream.GetLength() > 0)
			{
				header.u((byte)(stream.ReadByte() & 255));
				text = PemEncodingHelper.DecodeWithCharset(header.r(), this.detectedEncoding);
			}
			// The header goes through the normal input path, so the XML declaration is parsed like
			// any other text.
			this.OnWriteName(text);
		}
		
		/// <summary>
		/// After DetectEncoding has consumed the header, the rest of the stream is decoded and fed
		/// through WriteChars in 4096-char chunks; I/O errors become OpmlException 305.
		/// </summary>
		public void ParseStream(StreamAdapter stream)
		{
			try
			{
				this.DetectEncoding(stream);
				this.SetStoreName(this.detectedEncoding);
				System.IO.TextReader reader = new System.IO.StreamReader((System.IO.Stream)(stream), System.Text.Encoding.GetEncoding(this.GetEncoding()));
				char[] buffer = new char[4096];
				int count;
				while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
				{
					this.WriteChars(buffer, 0, count);
				}
			}
			catch (System.IO.IOException ex) {
				throw new OpmlException(ex, 305, OpmlException.GetErrorText(ex));
			}
		}
		
		/// <summary>
		/// Works like ParseStream but with a ReadBufferSize buffer and its own append step. After
		/// the last chunk, a built DOM is selected at the root so the node getters work at once.
		/// The reader is closed in finally, and errors from closing are ignored.
		/// </summary>
		public void ParseFile(string path)
		{
			System.IO.TextReader reader = null;
			this.context.b = "";
			try
			{
				FileStreamReader file = new FileStreamReader(path);
				this.DetectEncoding(file);
				this.SetStoreName(this.detectedEncoding);
				reader = HashtableUtil.u((StreamAdapter)((System.IO.Stream)new InputStreamAdapter((System.IO.Stream)(file))), this.GetEncoding()) as System.IO.TextReader;
				char[] buffer = new char[ReadBufferSize];
				int count;
				while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
				{
					if (this.context.N)
					{
						this.textBuffer.Append(new string(buffer, 0, count));
					}
					else
					{
						this.AppendText(new string(buffer, 0, count));
					}
					// Only the characters just added are scanned; Parse stops at this end and
					// resumes from its saved state with the next chunk.
					this.ProcessTo(this.PQ + count);
					if (this.I)
					{
						base.IsFlagSet();
					}
				}
				if (this.currentNode != null)
				{
					this.ValidateXPath("/");
				}
			}
			catch (System.IO.IOException ex) {
				throw new OpmlException(ex, SessionBase.t, ("Could not parse XML file: " + OpmlException.GetErrorText(ex)));
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
		}
		
		public virtual void FinishNode()
		{
			this.CompleteNode();
		}
		
		public void LoadText(string text)
		{
			LicenseReader reader = new LicenseReader();
			reader.Load(this, text);
		}
		
		public void LoadStream(StreamAdapter stream)
		{
			LicenseReader reader = new LicenseReader();
			reader.LoadFrom(this, stream, false);
		}
		
		public bool HasElement(string xpath)
		{
			return this.HasXPathNode(xpath);
		}
		
		/// <summary>
		/// Unlike HasXPathNode, a successful check also selects the node, which changes contextNode
		/// and the attribute lists.
		/// </summary>
		public bool HasXPathTarget(string xpath)
		{
			if (xpath == null || xpath == "" || xpath == ".")
			{
				return false;
			}
			if (this.currentNode == null)
			{
				return false;
			}
			return this.TrySelectNode(xpath);
		}
		
		/// <summary>
		/// Requires a DOM built during parsing; throws error 210 otherwise.
		/// </summary>
		public void CaptureNode(string path)
		{
			if (!(this.context.a && this.currentNode != null))
			{
				throw new OpmlException(210, "BuildDOM must have been enabled when parsing the file");
			}
			LicenseWriter writer = new LicenseWriter();
			writer.Save(this, path);
		}
		
		public void SetCachingContent(bool value)
		{
			this.context.N = value;
		}
		
		public bool IsCachingContent()
		{
			return this.context.N;
		}
		
		/// <summary>
		/// Returns the list the attribute getters read: the selected node's collection after
		/// TrySelectNode, otherwise the one being collected for the current tag.
		/// </summary>
		public EntryList GetNodeList()
		{
			return ((this.contextNode != null) ? this.contextNode.NamespaceDeclarations : this.attributeList);
		}
		
		internal void AddAttribute(string localName, string namespaceUri, string prefix, string value)
		{
			this.attributeList.Add(new SettingEntry(localName, namespaceUri, prefix, value));
		}
		
		public XPathNode GetElementAt(int index)
		{
			this.CheckElementIndex(index);
			return this.contextNode.GetSiblingAt(index) as XPathNode;
		}
		
		internal void CheckElementIndex(int index)
		{
			if (!(index >= 0 && index < this.contextNode.CountChildren()))
			{
				throw new OpmlException(202, "Invalid ElementIndex.");
			}
		}
		
		public EntryList GetChildNodes()
		{
			System.Collections.ArrayList nodes;
			if (this.contextNode == null)
			{
				nodes = new EntryList();
			}
			else
			{
				nodes = this.contextNode.GetChildNodes();
			}
			return nodes as EntryList;
		}
		
		public int GetChildCount()
		{
			if (this.contextNode == null)
			{
				return 0;
			}
			return this.contextNode.CountChildren();
		}
		
		public NameValueAttribute GetNamespaceAt(int index)
		{
			this.CheckNamespaceIndex(index);
			return (NameValueAttribute)(this.namespaceList.GetItem(index));
		}
		
		internal void CheckNamespaceIndex(int index)
		{
			if (!(index >= 0 && index < this.namespaceList.ItemCount()))
			{
				throw new OpmlException(202, "Invalid NamespaceIndex.");
			}
		}
		
		public EntryList GetNamespaceList()
		{
			return this.namespaceList;
		}
		
		public int GetNamespaceCount()
		{
			return this.namespaceList.ItemCount();
		}
		
		public string GetSourceUri()
		{
			return ((base.b == null) ? "" : base.b);
		}
		
		/// <summary>
		/// Gives every character of the value both the name-start and the name-char bit (2 | 4 = 6)
		/// in this instance's table, and stores the string in base.b; a null or empty value changes
		/// nothing.
		/// </summary>
		public void SetSourceUri(string value)
		{
			if (value == null || value.Length == 0)
			{
				return;
			}
			this.CopyCharClasses();
			for (int i = 0; i < value.Length; i++)
			{
				this.charClasses[value[i]] |= 6;
			}
			base.b = value;
		}
		
		public string GetExtraNameChars()
		{
			return ((this.extraNameChars == null) ? "" : this.extraNameChars);
		}
		
		/// <summary>
		/// Adds only the name-char bit, so these characters may follow the first character of a
		/// name but cannot begin it.
		/// </summary>
		public void SetExtraNameChars(string value)
		{
			if (value == null || value.Length == 0)
			{
				return;
			}
			this.CopyCharClasses();
			for (int i = 0; i < value.Length; i++)
			{
				this.charClasses[value[i]] |= 4;
			}
			this.extraNameChars = value;
		}
		
		public bool IsLeadingDigitAllowed()
		{
			return this.context.w;
		}
		
		/// <summary>
		/// Allowing gives the digits 0 to 9 the name-start bit in the private table.
		/// </summary>
		public void SetLeadingDigitAllowed(bool allow)
		{
			if (allow)
			{
				this.CopyCharClasses();
				for (int c = 48; c < 58; c++)
				{
					this.charClasses[c] |= 2;
				}
			}
			this.context.w = allow;
		}
		
		public int GetOptions()
		{
			return this.options;
		}
		
		public void SetOptions(int value)
		{
			this.options = value;
		}
		
		public bool IsBufferMode()
		{
			return this.context.m;
		}
		
		public void SetBufferMode(bool value)
		{
			this.context.m = value;
		}
		
		public bool IsBuildingDom()
		{
			return this.context.a;
		}
		
		/// <summary>
		/// DOM offsets index into the whole textBuffer, so building a DOM forces content caching on
		/// (no front trimming) and strict mode on for namespace and balance tracking; turning it
		/// off stops caching.
		/// </summary>
		public void SetBuildDom(bool value)
		{
			this.context.a = value;
			if (value)
			{
				this.strict = true;
				this.context.N = true;
			}
			else
			{
				this.context.N = false;
			}
		}
		
		public bool IsUnbalancedAllowed()
		{
			return this.strict;
		}
		
		public void SetUnbalancedAllowed(bool value)
		{
			this.strict = value;
		}
		
		public int GetElementDepth()
		{
			return this.PQ;
		}
		
		public void WriteElement(string text, bool requireDom)
		{
			this.WriteElementTag(text, requireDom, true);
		}
		
		/// <summary>
		/// Parses a complete document given as text. It optionally resets first, enables DOM
		/// building, feeds the text, checks the end state and selects the root; ValidateXPath
		/// throws if no root was built.
		/// </summary>
		public void WriteElementTag(string text, bool requireDom, bool reset)
		{
			if (reset)
			{
				this.CompleteNode();
			}
			this.SetBuildDom(true);
			this.OnWriteName(text);
			this.ValidateDocumentEnd(requireDom);
			this.ValidateXPath("/");
		}
		
		public virtual void OnWriteName(string text)
		{
			// SelectNode reuses its last result when the path equals context.b, and new input may
			// make that result stale, so the cached path is cleared.
			this.context.b = "";
			if (this.context.N)
			{
				this.textBuffer.Append(text);
			}
			else
			{
				this.AppendText(text);
			}
			this.ProcessTo(this.PQ + text.Length);
		}
		
		/// <summary>
		/// Null buffers and negative offsets are ignored, and a count that would run past the array
		/// is cut to what remains.
		/// </summary>
		public virtual void WriteChars(char[] buffer, int offset, int count)
		{
			if (buffer == null || offset < 0)
			{
				return;
			}
			this.context.b = "";
			if ((offset + count) > buffer.Length)
			{
				count = (buffer.Length - offset);
			}
			if (this.context.N)
			{
				this.textBuffer.Append(new string(buffer, offset, count));
			}
			else
			{
				this.AppendText(new string(buffer, offset, count));
			}
			this.context.b = "";
			this.ProcessTo(this.PQ + count);
		}
		
		public void EndTextNode(bool flush)
		{
			if (flush)
			{
				this.FlushText(0);
			}
		}
		
		public void EndTextNodeAndReset(bool flush)
		{
			if (flush)
			{
				this.FlushText(0);
			}
			this.ResetState();
		}
		
		/// <summary>
		/// Ends the current input. Pending text is flushed unchanged (mode 0), all state is reset,
		/// the stored path and cached selection are cleared, and ReportError is called with null.
		/// </summary>
		public virtual void CompleteNode()
		{
			// When no text is pending and the scanner sits in a text state, everything from
			// textStart to the current position is made pending, so text after the last markup is
			// still reported; inside markup the offsets are left alone.
			bool pending = (this.textStart < this.PD || (this.parserState != StateAfterMarkup && this.parserState != StateText && this.parserState != StateTextEntity));
			if (!pending)
			{
				this.PD = this.PQ;
			}
			this.FlushText(0);
			this.ResetState();
			this.context.j = "";
			this.context.b = "";
			this.context.R = null;
			this.ReportError(null);
		}
		
		/// <summary>
		/// Flushes trailing text with its whitespace split off (mode 2) before any check, so
		/// handlers receive it even if a check then throws. It throws 206 for elements still open
		/// in strict mode, 210 when a DOM was wanted but no element was seen, and 205 when input
		/// ended inside markup or an entity.
		/// </summary>
		internal void ValidateDocumentEnd(bool requireDom)
		{
			this.PW = this.PQ;
			bool pending = (this.textStart < this.PD || (this.parserState != StateAfterMarkup && this.parserState != StateText && this.parserState != StateTextEntity));
			if (!pending)
			{
				this.PD = this.PQ;
			}
			this.FlushText(2);
			if (this.strict && this.openElementNames.ItemCount() > 0)
			{
				throw new OpmlException(206, "Document contains unbalanced elements.");
			}
			if (this.context.a && requireDom && this.currentNode == null)
			{
				throw new OpmlException(210, "DOM tree unavailable: no XML markup was found in input text.");
			}
			if (!(this.parserState == StateText || this.parserState == StateAfterMarkup))
			{
				throw new OpmlException(205, "Invalid end state for parser.");
			}
		}
		
		/// <summary>
		/// Node offsets refer to the untrimmed buffer, so both slice getters return "" unless
		/// content caching is on. EndElement sets Mark just past the closing '&gt;'.
		/// </summary>
		public string GetNodeText()
		{
			if (this.contextNode != null && this.context.N)
			{
				return this.GetSubstringAt(this.contextNode.Ordinal, this.contextNode.Mark);
			}
			return "";
		}
		
		/// <summary>
		/// EndElement sets Weight to the '&lt;' of the end tag, or to Rank for an empty element, so
		/// an element written '&lt;a/&gt;' yields "".
		/// </summary>
		public string GetNodeValue()
		{
			if (this.contextNode != null && this.context.N)
			{
				return this.GetSubstringAt(this.contextNode.Rank, this.contextNode.Weight);
			}
			return "";
		}
		
		public string GetSubstringAt(int start, int end)
		{
			return this.textBuffer.ToString(start, (end - start));
		}
		
		public string GetNodeLocalName()
		{
			if (this.contextNode == null)
			{
				return "";
			}
			return this.contextNode.GetFullPath();
		}
		
		public string GetNodePrefix()
		{
			if (this.contextNode == null)
			{
				return "";
			}
			return this.contextNode.GetLocation();
		}
		
		public string GetNodeDetail()
		{
			if (this.contextNode == null)
			{
				return "";
			}
			return this.contextNode.GetLocalName();
		}
		
		public string GetNodeUri()
		{
			if (this.contextNode == null)
			{
				return "";
			}
			return this.contextNode.GetOsMajor();
		}
		
		public string GetNodeContent()
		{
			if (this.contextNode != null && this.contextNode.GetParent() != null)
			{
				return this.contextNode.GetParent().GetLocation();
			}
			return "";
		}
		
		public int GetNodeIndex()
		{
			if (this.contextNode == null)
			{
				return 0;
			}
			return this.contextNode.GetChildCount();
		}
		
		public string GetNodeKey()
		{
			if (this.contextNode == null)
			{
				return "";
			}
			return this.contextNode.GetRawName();
		}
		
		public string GetNodeAttributes()
		{
			if (this.contextNode == null)
			{
				return "";
			}
			return System.Convert.ToString(this.contextNode.Text);
		}
		
		public string GetCurrentXPath()
		{
			return this.context.j;
		}
		
		public bool HasXPathNode(string xpath)
		{
			if (xpath == null || xpath == "" || xpath == ".")
			{
				return false;
			}
			if (this.currentNode == null)
			{
				return false;
			}
			return (this.SelectNode(xpath) != null);
		}
		
		/// <summary>
		/// When the first helper test passes, the path is treated as absolute, its first character
		/// is dropped and resolution starts at the root. Otherwise it starts at the selected node,
		/// or at the root when nothing is selected. The path and result are cached in context.b and
		/// context.R and reused only for the same path when a further helper test passes.
		/// </summary>
		public XPathNode SelectNode(string xpath)
		{
			if (xpath == this.context.b && TripleDesHelper.MatchStrings<string, string>(this.context.b, "/", 818, 769))
			{
				return this.context.R;
			}
			this.context.b = xpath;
			bool absolute = false;
			if (TripleDesHelper.MatchStrings<string, string>(xpath, "", 494, 477))
			{
				absolute = true;
				xpath = xpath.Substring(1);
			}
			XPathNode node;
			if (absolute || this.contextNode == null)
			{
				node = this.currentNode;
			}
			else
			{
				node = this.contextNode;
			}
			// When path.O() is false, or there is no start node, the start node itself is returned
			// unchanged.
			LineReader2 path = new LineReader2(xpath, "/");
			if (path.O() && node != null)
			{
				node = node.ResolvePath(path, absolute);
			}
			this.context.R = node;
			return node;
		}
		
		/// <summary>
		/// Null, empty and "." are accepted without changing the selection; any other path must
		/// select a node, or error 207 is thrown.
		/// </summary>
		public void ValidateXPath(string xpath)
		{
			if (xpath == null || xpath == "" || xpath == ".")
			{
				return;
			}
			if (!this.TrySelectNode(xpath))
			{
				throw new OpmlException(InvalidXPathError, "Invalid XPath.");
			}
		}
		
		/// <summary>
		/// Throws 210 when no DOM exists. On success, the node becomes contextNode and its
		/// collections replace attributeList and namespaceList, so the index and name getters read
		/// that element. The stored path is the node's own GetPath when ResolveXPathOnSet is on,
		/// otherwise the text given. A failed selection changes nothing.
		/// </summary>
		public bool TrySelectNode(string xpath)
		{
			if (xpath == null || xpath == "" || xpath == ".")
			{
				return false;
			}
			if (this.currentNode == null)
			{
				throw new OpmlException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
			}
			XPathNode node = this.SelectNode(xpath);
			if (node != null)
			{
				this.contextNode = node;
				this.attributeList = this.contextNode.NamespaceDeclarations;
				this.namespaceList = this.contextNode.Attributes;
				if (this.context.D)
				{
					xpath = node.GetPath();
				}
				this.context.j = xpath;
			}
			return (node != null);
		}
		
		/// <summary>
		/// target.K() runs first. When the path exists, it is selected and the named attribute's
		/// value is passed to target.i. Any exception, including a missing attribute under
		/// errorOnEmptyAttr, is swallowed.
		/// </summary>
		public void LoadNodeInto(string xpath, string attribute, ByteBuffer2 target)
		{
			try
			{
				target.K();
				if (this.HasXPathNode(xpath))
				{
					this.ValidateXPath(xpath);
					target.i(this.GetAttributeValueByName(attribute));
				}
			}
			catch (System.Exception)
			{
			}
		}
		
		/// <summary>
		/// Same pattern, passing the selected node's Text instead of an attribute.
		/// </summary>
		public void LoadNodeValue(string xpath, ByteBuffer2 target)
		{
			try
			{
				target.K();
				if (this.HasXPathNode(xpath))
				{
					this.ValidateXPath(xpath);
					target.i(this.GetNodeAttributes());
				}
			}
			catch (System.Exception)
			{
			}
		}
		
		/// <summary>
		/// These read the per-instance table, so characters added by SetExtraNameChars,
		/// SetSourceUri or SetLeadingDigitAllowed are seen here.
		/// </summary>
		protected internal bool IsNameStartChar(char c)
		{
			return ((this.charClasses[(int)(c)] & 1) != 0);
		}
		
		protected internal bool IsNameChar(char c)
		{
			return ((this.charClasses[(int)(c)] & 4) != 0);
		}
		
		protected internal bool IsDigitChar(char c)
		{
			return ((this.charClasses[(int)(c)] & 2) != 0);
		}
		
		/// <summary>
		/// Reports a resolved entity as ordinary text and appends it to the DOM node. It then moves
		/// tokenStart and textStart past the entity so it is not reported again with the text that
		/// follows. An empty result reports nothing and leaves the offsets unchanged.
		/// </summary>
		private void AppendEntityText(string text)
		{
			if (text.Length > 0)
			{
				this.OnEntity(text);
				if (this.context.a && this.currentNode != null)
				{
					this.currentNode.Text = this.currentNode.Text + text;
				}
				this.tokenStart = this.PW;
				this.textStart = this.PD;
			}
		}
		
		/// <summary>
		/// Reports pending text in one of four ways and, except in line mode, marks it consumed by
		/// moving tokenStart and textStart to the end offsets. With nothing pending, textStart
		/// moves to the current position, except right after markup without whitespace
		/// preservation. There it stays at the start of the whitespace run that ScanAfterMarkup
		/// reports.
		/// </summary>
		private void FlushText(int mode)
		{
			string text;
			int end;
			if (this.textStart >= this.PD)
			{
				if (this.preserveWhitespace || this.parserState != StateAfterMarkup)
				{
					this.textStart = this.PQ;
				}
				return;
			}
			switch (mode)
			{
			// Mode 0: all pending text goes to OnEntity and is appended to the DOM node's Text.
			case FlushModeText:
				text = this.GetPendingText();
				this.OnEntity(text);
				if (this.context.a && this.currentNode != null)
				{
					this.currentNode.Text = this.currentNode.Text + text;
				}
				break;
			// Mode 1: the run goes to OnWhitespace and is not added to the DOM.
			case FlushModeWhitespace:
				this.OnWhitespace(this.GetPendingText());
				break;
			// Mode 2: unless whitespace is preserved, trailing whitespace is split off. For
			// pending "ab \n", OnEntity gets "ab" and OnWhitespace gets " \n".
			case FlushModeTrimmed:
				end = this.PD;
				if (!this.preserveWhitespace)
				{
					while (end > this.textStart && (this.charClasses[this.textBuffer[end - 1]] & CharWhitespace) != 0)
					{
						end = (end - 1);
					}
				}
				if (end > this.textStart)
				{
					text = this.textBuffer.ToString(this.textStart, (end - this.textStart));
					this.OnEntity(text);
					if (this.context.a && this.currentNode != null)
					{
						this.currentNode.Text = this.currentNode.Text + text;
					}
				}
				if (end < this.PD)
				{
					this.OnWhitespace(this.textBuffer.ToString(end, (this.PD - end)));
				}
				break;
			// Mode 3, used at each newline in buffer mode, reports the text before its trailing
			// whitespace. textStart stops at that whitespace, so it stays pending and joins the
			// next text: for "ab \n" then "cd<", the newline reports "ab" and the '<' later
			// reports " \ncd".
			case FlushModeLine:
				end = this.PD;
				while (end > this.textStart && (this.charClasses[this.textBuffer[end - 1]] & CharWhitespace) != 0)
				{
					end = (end - 1);
				}
				if (end > this.textStart)
				{
					text = this.textBuffer.ToString(this.textStart, (end - this.textStart));
					this.OnEntity(text);
					this.tokenStart = this.PW;
					if (this.context.a && this.currentNode != null)
					{
						this.currentNode.Text = this.currentNode.Text + text;
					}
				}
				this.textStart = end;
				return;
			}
			this.tokenStart = this.PW;
			this.textStart = this.PD;
		}
		
		/// <summary>
		/// Writes the character for one of the five predefined names (lt, gt, amp, apos, quot),
		/// compared character by character, or for a numeric reference: "#x41" is read as hex and
		/// "#65" as decimal, both giving 'A'. Code points above 0xFFFF become a surrogate pair
		/// through ConvertFromUtf32. Unknown names and failed parses write nothing, and
		/// ResolveEntity then keeps the raw text.
		/// </summary>
		private void DecodeBuiltInEntity(System.Text.StringBuilder buffer, int start, int end, TextBuilder2 output)
		{
			int length = (end - start);
			if (length == 2 && buffer[start] == 'l' && buffer[start + 1] == 't')
			{
				output.Append('<');
			}
			else if (length == 2 && buffer[start] == 'g' && buffer[start + 1] == 't')
			{
				output.Append('>');
			}
			else if (length == 3 && buffer[start] == 'a' && buffer[start + 1] == 'm' && buffer[start + 2] == 'p')
			{
				output.Append('&');
			}
			else if (length == 4 && buffer[start] == 'a' && buffer[start + 1] == 'p' && buffer[start + 2] == 'o' && buffer[start + 3] == 's')
			{
				output.Append('\'');
			}
			else if (length == 4 && buffer[start] == 'q' && buffer[start + 1] == 'u' && buffer[start + 2] == 'o' && buffer[start + 3] == 't')
			{
				output.Append('"');
			}
			else if (length > 0 && buffer[start] == '#')
			{
				try
				{
					long code = buffer[start + 1] == 'x' ? PemEncodingHelper.ParseHexLong(buffer.ToString((start + 2), (end - (start + 2)))) : int.Parse(buffer.ToString((start + 1), (end - (start + 1))));
					if (code > 0xFFFF)
					{
						output.Append(char.ConvertFromUtf32((int)code));
					}
					else
					{
						output.Append((char)code);
					}
				}
				catch (System.Exception)
				{
				}
			}
		}
		
		/// <summary>
		/// Decodes only when building a DOM or when Pv is 1. Otherwise, or when decoding fails, the
		/// entity is rebuilt as written: '&amp;', the name, and ';' only if ';' ended it, so
		/// "&amp;foo;" stays "&amp;foo;" and "&amp;amp&lt;" without decoding gives "&amp;amp".
		/// Unless entityDecodingDisabled is set, OnCharacterEntity then lets the handler replace
		/// the result.
		/// </summary>
		private string ResolveEntity(char terminator)
		{
			TextBuilder2 result = new TextBuilder2(16);
			if (this.context.a || this.Pv == 1)
			{
				this.DecodeBuiltInEntity(this.textBuffer, this.entityStart, this.context.I, result);
			}
			if (result.Length == 0)
			{
				string name = this.GetSlice(this.entityStart, this.context.I);
				result.Append('&');
				result.Append(name);
				if (terminator == ';')
				{
					result.Append(terminator);
				}
			}
			if (!this.entityDecodingDisabled)
			{
				string name = this.GetSlice(this.entityStart, this.context.I);
				this.OnCharacterEntity(name, result);
			}
			return result.ToText();
		}
		
		/// <summary>
		/// Interns the name between Py and context.t and moves Py to the current position for the
		/// attributes. In strict mode it also opens a namespace scope and records the name for the
		/// balance check. The scope must exist before EndAttribute adds this element's own
		/// declarations to it.
		/// </summary>
		private void BeginElementName()
		{
			this.elementName = this.context.k.Atomize(this.textBuffer, this.Py, this.context.t);
			this.Py = this.PQ;
			this.attributeName = "";
			if (this.strict)
			{
				this.scopeStack.Push();
				this.openElementNames.AddItem(this.elementName);
			}
		}
		
		private void EndAttributeName()
		{
			this.attributeName = this.context.k.Atomize(this.textBuffer, this.Py, this.context.t);
			this.Py = this.PQ;
		}
		
		/// <summary>
		/// Finishes one attribute. In strict mode, a name that passes the helper test is handled as
		/// a namespace declaration: the prefix is the text after the first colon ("p:q" gives "q",
		/// no colon gives ""), and the value becomes the namespace. The declaration enters the
		/// current scope and namespaceList, attributes collected earlier in the same tag with that
		/// prefix get it, and OnDirective reports it. Otherwise fragment mode forwards the pair, or
		/// the name is resolved and stored; an unresolvable prefix falls back to the raw name.
		/// </summary>
		private void EndAttribute()
		{
			if (this.strict && TripleDesHelper.MatchStrings<string, string>(this.attributeName, "", 338, 353))
			{
				string prefix = "";
				int index = this.attributeName.IndexOf(":");
				if (index > 0)
				{
					prefix = this.attributeName.Substring((index + 1));
				}
				string uri = this.GetCurrentName();
				NameValueAttribute declaration = new NameValueAttribute(uri, prefix);
				if (this.namespacesEnabled)
				{
					this.namespaceList.Add(declaration);
				}
				this.scopeStack.AddAttribute(declaration);
				for (int i = 0; i < this.attributeList.ItemCount(); i++)
				{
					SettingEntry attribute = (SettingEntry)(this.attributeList.GetItemAt(i));
					if (attribute != null && prefix == attribute.GetPrefix())
					{
						attribute.SetNamespaceUri(uri);
					}
				}
				this.OnDirective(prefix, uri);
			}
			else if (this.fragmentMode)
			{
				this.OnAttributeValue(this.attributeName, this.GetAttributeValue());
			}
			else
			{
				XmlName name;
				try
				{
					name = this.ResolveAttributeName(this.attributeName);
				}
				catch (OpmlException)
				{
					name = new XmlName(this.attributeName);
				}
				this.AddAttribute(name.LocalName, name.Directory, name.RawName, this.GetAttributeValue());
			}
			// Clearing the name, Py and the entity flag makes the next attribute start with a
			// raw-slice value.
			this.attributeName = "";
			this.Py = this.PQ;
			this.context.x = false;
		}
		
		/// <summary>
		/// Reports the start and end of an element written as '&lt;a/&gt;', with no text between
		/// them.
		/// </summary>
		private void CompleteEmptyElement()
		{
			this.StartElement(true);
			this.EndElement(true);
		}
		
		/// <summary>
		/// Reports the start of the element named by BeginElementName; outside DOM and strict mode
		/// its namespace is always "". With a DOM, a new XPathNode under currentNode takes the
		/// attributes collected for this tag and becomes currentNode. A fresh attributeList is then
		/// created, so the node keeps the old list while the next tag fills the new one.
		/// </summary>
		private void StartElement(bool empty)
		{
			if (this.elementName.Length == 6 && PemEncodingHelper.EqualsIgnoreCase(ScriptTag, this.elementName))
			{
				this.context.Q = true;
			}
			if (this.context.a || this.strict)
			{
				XmlName name;
				if (this.strict)
				{
					name = this.ResolveElementName(this.elementName, true);
				}
				else
				{
					name = new XmlName(this.keepPrefixes ? this.elementName : this.StripPrefix(this.elementName));
				}
				this.OnStartElement(name.Directory, name.LocalName, this.elementName, empty);
				if (this.context.a)
				{
					this.currentNode = new XPathNode(this.currentNode, name, this.attributeList, this.namespaceList, this.elementStart, this.PQ);
				}
			}
			else
			{
				this.OnStartElement("", (this.keepPrefixes ? this.elementName : this.StripPrefix(this.elementName)), this.elementName, empty);
			}
			this.tokenStart = this.PW;
			if (!this.fragmentMode)
			{
				this.attributeList = new EntryList();
			}
		}
		
		/// <summary>
		/// Closes an element. Pending text is flushed first so that it belongs to this element,
		/// then the end is reported. An end tag's name is read from the buffer; for '&lt;a/&gt;'
		/// the start tag's name is reused.
		/// </summary>
		private void EndElement(bool empty)
		{
			this.FlushText(0);
			string name = empty ? this.elementName : this.context.k.Atomize(this.textBuffer, this.Py, this.context.t);
			if (this.context.Q && PemEncodingHelper.EqualsIgnoreCase(name, ScriptTag))
			{
				this.context.Q = false;
			}
			if (this.context.a || this.strict)
			{
				XmlName qualified;
				if (this.strict)
				{
					qualified = this.ResolveElementName(name, false);
				}
				else
				{
					qualified = new XmlName(this.keepPrefixes ? name : this.StripPrefix(name));
				}
				this.OnStartElementRaw(qualified.Directory, qualified.LocalName, name, empty);
				// In the DOM, Mark is set past the '>' and Weight to the end tag's '<'
				// (elementStart), or to Rank for an empty element. The node is then attached to
				// its parent and the parent becomes current; the root has no parent, so it stays
				// currentNode after the document closes.
				if (this.context.a && this.currentNode != null)
				{
					this.currentNode.Mark = this.PQ;
					if (empty)
					{
						this.currentNode.Weight = this.currentNode.Rank;
					}
					else
					{
						this.currentNode.Weight = this.elementStart;
					}
					// With whitespace preserved, whitespace between tags goes to OnWhitespace and
					// never reaches the node. An element whose only content is whitespace
					// therefore gets that whitespace set here as its text.
					if (this.preserveWhitespace && this.currentNode.GetText().Length == 0)
					{
						if (this.currentNode.Weight > this.currentNode.Rank)
						{
							bool allWhitespace = true;
							int i = this.currentNode.Rank;
							while (allWhitespace && i < this.currentNode.Weight)
							{
								if ((this.charClasses[this.textBuffer[i]] & CharWhitespace) == 0)
								{
									allWhitespace = false;
								}
								i = (i + 1);
							}
							string text = this.GetSubstringAt(this.currentNode.Rank, this.currentNode.Weight);
							if (allWhitespace)
							{
								this.currentNode.SetText(text);
							}
						}
					}
					XPathNode parent = this.currentNode.GetParent() as XPathNode;
					if (parent != null)
					{
						parent.AppendChild(this.currentNode);
						this.currentNode = parent;
					}
				}
				// Strict balance: the end name must equal the last open name, or error 201 is
				// thrown. OnCloseTag then reports the namespace value of each declaration made on
				// this element before its scope is popped.
				if (this.strict)
				{
					if (this.openElementNames.IsEmpty() || !object.Equals(name, this.openElementNames.GetLast()))
					{
						throw new OpmlException(UnbalancedTagError, (UnbalancedTagMessage + name));
					}
					this.openElementNames.RemoveAtIndex((this.openElementNames.ItemCount() - 1));
					System.Collections.Generic.List<NameValueAttribute> scope = (System.Collections.Generic.List<NameValueAttribute>)this.scopeStack.GetCurrentScope();
					if (scope != null)
					{
						for (int i = 0; i < scope.Count; i++)
						{
							this.OnCloseTag(scope[i].GetOsMajor());
						}
					}
					this.scopeStack.Pop();
				}
			}
			else
			{
				this.OnStartElementRaw("", (this.keepPrefixes ? name : this.StripPrefix(name)), name, empty);
			}
			this.Py = this.PQ;
			this.tokenStart = this.PW;
		}
		
		/// <summary>
		/// The comment text runs from Py to context.t, between '&lt;!--' and the closing '--'.
		/// </summary>
		private void EndComment()
		{
			this.FlushText(0);
			this.OnComment(this.GetCurrentName());
			this.tokenStart = this.PW;
		}
		
		/// <summary>
		/// Handles every '&lt;?...?&gt;'. The inner text is split at its first space and the
		/// remainder is parsed with AttributePattern, so "xml version="1.0" encoding="utf-8""
		/// yields version and encoding. An encoding value overwrites detectedEncoding. The pairs
		/// are held as attributes only for the OnProcessingDeclaration call and cleared afterwards;
		/// fragment mode forwards them one by one instead.
		/// </summary>
		private void EndXmlDeclaration()
		{
			this.FlushText(0);
			string text;
			if (this.Py < this.context.t)
			{
				text = this.GetSlice(this.Py, this.context.t);
			}
			else
			{
				text = "";
			}
			int index = text.IndexOf(" ");
			if (index > -1)
			{
				string attributes = text.Substring((index + 1));
				MatchEnumerator match = AttributePattern.S(attributes) as MatchEnumerator;
				if (match.IsDone())
				{
					do
					{
						string name = match.GetGroupValue(1);
						string value = match.GetGroupValue(3);
						if (PemEncodingHelper.EqualsIgnoreCase(name, "encoding"))
						{
							this.detectedEncoding = value;
						}
						if (this.fragmentMode)
						{
							this.OnAttributeValue(name, value);
						}
						else
						{
							this.attributeList.Add(new SettingEntry(name, "", "", value));
						}
					}
					while (match.Advance());
				}
			}
			this.OnProcessingDeclaration(text);
			if (!this.fragmentMode)
			{
				this.attributeList.Clear();
			}
			this.tokenStart = this.PW;
			this.Py = this.PQ;
		}
		
		/// <summary>
		/// Reports a '&lt;!...&gt;' declaration's text from after '!' to before the final '&gt;',
		/// including any quoted or bracketed parts.
		/// </summary>
		private void EndProcessingInstruction()
		{
			this.FlushText(0);
			this.OnProcessingInstruction(this.GetCurrentName());
			this.tokenStart = this.PW;
		}
		
		/// <summary>
		/// Reports a '&lt;![name[content]]&gt;' section. For "&lt;![X[abc]]&gt;", the name is "X"
		/// (between the two '[') and the content is "abc" (from after the second '[' to the first
		/// ']' of ']]&gt;'). Only a name of exactly "EVDEFEN" adds the content to the DOM node's
		/// text.
		/// </summary>
		private void EndEvdeFen()
		{
			string name = this.GetCurrentName();
			string content = "";
			if (this.PD > this.textStart)
			{
				content = this.GetPendingText();
			}
			this.OnEvdeFen(name.Trim(), content);
			if (this.context.a && name == "EVDEFEN" && this.currentNode != null)
			{
				this.currentNode.Text = this.currentNode.Text + content;
			}
			this.tokenStart = this.PW;
			this.textStart = this.PQ;
			this.Py = this.PQ;
		}
		
		/// <summary>
		/// A start tag splits the name, resolves its prefix in the current scope and pushes the
		/// result. An end tag reuses and pops the pushed name when the qualified text matches, so
		/// it gets the namespace bound at its start tag. A mismatch resolves the name again without
		/// popping and leaves the balance error to EndElement; an empty stack gives error 201.
		/// </summary>
		private XmlName ResolveElementName(string qualifiedName, bool isStart)
		{
			XmlName name = null;
			if (isStart)
			{
				name = this.SplitName(qualifiedName);
				this.elementNameStack.Push(name);
			}
			else
			{
				try
				{
					name = this.elementNameStack.Peek();
				}
				catch (System.Exception)
				{
					throw new OpmlException(UnbalancedTagError, (UnbalancedTagMessage + qualifiedName));
				}
				if (name.Location == qualifiedName)
				{
					this.elementNameStack.Pop();
				}
				else
				{
					name = this.SplitName(qualifiedName);
				}
			}
			return name;
		}
		
		/// <summary>
		/// Splits at the first colon only when the colon is not the first character, so ":a" has no
		/// prefix. The empty prefix is passed to the lookup as well.
		/// </summary>
		private XmlName SplitName(string qualifiedName)
		{
			int index = qualifiedName.IndexOf(':');
			string localName;
			string prefix;
			if (index > 0)
			{
				localName = qualifiedName.Substring((index + 1));
				prefix = qualifiedName.Substring(0, index);
			}
			else
			{
				localName = qualifiedName;
				prefix = "";
			}
			string uri = this.LookupElementNamespace(prefix);
			return new XmlName(prefix, localName, uri, qualifiedName);
		}
		
		/// <summary>
		/// An unknown prefix throws 202 unless the ignore-element-prefixes option is on; in that
		/// case it is reported through ReportMessage and resolves to "".
		/// </summary>
		private string LookupElementNamespace(string prefix)
		{
			NameValueAttribute declaration = (NameValueAttribute)this.scopeStack.FindAttribute(prefix);
			if (declaration == null)
			{
				string message = "Unknown element prefix (can\'t find namespace).";
				if (!this.IsFlagSet())
				{
					throw new OpmlException(202, message);
				}
				this.ReportMessage(202, message);
				return "";
			}
			return declaration.GetOsMajor();
		}
		
		/// <summary>
		/// Unprefixed attributes get no namespace and are never looked up. An unknown prefix throws
		/// 203 unless ignore-attribute-prefixes is on, in which case it is reported and resolves to
		/// "".
		/// </summary>
		private string LookupAttributeNamespace(string prefix)
		{
			if (!(prefix != null && prefix.Length != 0))
			{
				return "";
			}
			NameValueAttribute declaration = (NameValueAttribute)this.scopeStack.FindAttribute(prefix);
			if (declaration == null)
			{
				string message = "Unknown attribute prefix (can\'t find namespace).";
				if (!this.GetSignerCertificate())
				{
					throw new OpmlException(203, message);
				}
				this.ReportMessage(203, message);
				return "";
			}
			return declaration.GetOsMajor();
		}
		
		private string StripPrefix(string qualifiedName)
		{
			int index = qualifiedName.IndexOf(':');
			if (index > 0)
			{
				return qualifiedName.Substring((index + 1));
			}
			return qualifiedName;
		}
		
		/// <summary>
		/// Used when content caching is off. Before the append, consumed text is cut from the front
		/// and every offset is shifted down by the cut, clamping at zero. In text state with
		/// pending text older than tokenStart, the cut stops at textStart so that text survives:
		/// tokenStart 50 and textStart 40 removes 40 characters, and textStart becomes 0.
		/// </summary>
		private void AppendText(string text)
		{
			if (this.parserState == StateText && this.textStart < this.tokenStart)
			{
				this.textBuffer.Remove(0, this.textStart);
				this.tokenStart = this.textStart;
			}
			else if (this.tokenStart > 0)
			{
				this.textBuffer.Remove(0, ((this.tokenStart < this.textBuffer.Length) ? this.tokenStart : this.textBuffer.Length));
			}
			if (this.tokenStart > 0)
			{
				this.Py = ((this.Py < this.tokenStart) ? 0 : (this.Py - this.tokenStart));
				this.context.t = ((this.context.t < this.tokenStart) ? 0 : (this.context.t - this.tokenStart));
				this.textStart = ((this.textStart < this.tokenStart) ? 0 : (this.textStart - this.tokenStart));
				this.PD = ((this.PD < this.tokenStart) ? 0 : (this.PD - this.tokenStart));
				this.PW = ((this.PW < this.tokenStart) ? 0 : (this.PW - this.tokenStart));
				this.PQ = ((this.PQ < this.tokenStart) ? 0 : (this.PQ - this.tokenStart));
				this.entityStart = ((this.entityStart < this.tokenStart) ? 0 : (this.entityStart - this.tokenStart));
				this.context.I = ((this.context.I < this.tokenStart) ? 0 : (this.context.I - this.tokenStart));
				this.tokenStart = 0;
			}
			this.textBuffer.Append(text);
		}
		
		/// <summary>
		/// The 'xml' prefix is bound to its fixed namespace without a scope lookup; other prefixes
		/// go through LookupAttributeNamespace.
		/// </summary>
		private XmlName ResolveAttributeName(string qualifiedName)
		{
			string localName = qualifiedName;
			string uri = "";
			string prefix = "";
			int index = qualifiedName.IndexOf(':');
			if (index > 0)
			{
				prefix = qualifiedName.Substring(0, index);
				if (prefix == "xml")
				{
					uri = "http://www.w3.org/XML/1998/namespace";
				}
				localName = qualifiedName.Substring((index + 1));
			}
			if (uri.Length == 0)
			{
				uri = this.LookupAttributeNamespace(prefix);
			}
			return new XmlName(prefix, localName, uri, qualifiedName);
		}
		
		private void ProcessTo(int end)
		{
			this.Parse(end);
			if (this.I)
			{
				base.IsFlagSet();
			}
		}
		
		/// <summary>
		/// Main scanner: reads one character at a time from the current index up to end and
		/// dispatches on parserState. States that loop internally return when they reach end,
		/// keeping parserState and the token offsets, so the next call continues mid-token. A state
		/// steps the index back by one only when another state must handle the same character.
		/// </summary>
		private void Parse(int end)
		{
			while (this.PQ != end)
			{
				char c = this.textBuffer[this.PQ];
				this.PQ++;
				switch (this.parserState)
				{
				case StateAfterMarkup:
					if (!this.ScanAfterMarkup(c, end))
					{
						return;
					}
					break;
				case StateText:
					if (!this.ScanText(c, end))
					{
						return;
					}
					break;
				case StateTextEntity:
					// An entity name runs over name characters and '#', and the first other
					// character ends it. Pending text before '&' is flushed, then the entity is
					// reported. If the ending character is not ';', the index steps back so text
					// scanning sees it; in "&amp<" the '<' still opens a tag.
					while (this.parserState == StateTextEntity)
					{
						if ((this.charClasses[c] & CharNameChar) == 0 && c != '#')
						{
							this.PW = this.PQ;
							this.context.I = (this.PQ - 1);
							this.FlushText(0);
							string entity = this.ResolveEntity(c);
							// Pending text now ends just after the entity, and AppendEntityText
							// marks that point as consumed.
							this.PD = (c == ';') ? this.PQ : (this.PQ - 1);
							this.AppendEntityText(entity);
							this.parserState = StateText;
							if (c != ';')
							{
								this.PQ = (this.PQ - 1);
							}
						}
						else
						{
							if (this.PQ == end)
							{
								return;
							}
							c = this.textBuffer[this.PQ++];
						}
					}
					break;
				case StateUnquotedEntity:
					// Attribute entities append the raw text before '&' and then the resolved
					// entity to attributeValue. After ';' the raw slice restarts past it; any
					// other terminator is rescanned as part of the value.
					while (this.parserState == StateUnquotedEntity)
					{
						if ((this.charClasses[c] & CharNameChar) == 0 && c != '#')
						{
							this.PW = this.PQ;
							this.context.I = (this.PQ - 1);
							string entity = this.ResolveEntity(c);
							if (this.context.t > this.Py)
							{
								this.attributeValue.Append(this.GetSlice(this.Py, this.context.t));
							}
							this.attributeValue.Append(entity);
							this.parserState = StateUnquotedValue;
							if (c != ';')
							{
								this.PQ = (this.PQ - 1);
							}
							else
							{
								this.Py = this.PQ;
							}
						}
						else
						{
							if (this.PQ == end)
							{
								return;
							}
							c = this.textBuffer[this.PQ++];
						}
					}
					break;
				case StateSingleQuotedEntity:
					while (this.parserState == StateSingleQuotedEntity)
					{
						if ((this.charClasses[c] & CharNameChar) == 0 && c != '#')
						{
							this.PW = this.PQ;
							this.context.I = (this.PQ - 1);
							string entity = this.ResolveEntity(c);
							this.attributeValue.Append(this.GetSlice(this.Py, this.context.t));
							this.attributeValue.Append(entity);
							this.parserState = StateSingleQuotedValue;
							if (c != ';')
							{
								this.PQ = (this.PQ - 1);
							}
							else
							{
								this.Py = this.PQ;
							}
						}
						else
						{
							if (this.PQ == end)
							{
								return;
							}
							c = this.textBuffer[this.PQ++];
						}
					}
					break;
				case StateDoubleQuotedEntity:
					while (this.parserState == StateDoubleQuotedEntity)
					{
						if ((this.charClasses[c] & CharNameChar) == 0 && c != '#')
						{
							this.PW = this.PQ;
							this.context.I = (this.PQ - 1);
							string entity = this.ResolveEntity(c);
							this.attributeValue.Append(this.GetSlice(this.Py, this.context.t));
							this.attributeValue.Append(entity);
							this.parserState = StateDoubleQuotedValue;
							if (c != ';')
							{
								this.PQ = (this.PQ - 1);
							}
							else
							{
								this.Py = this.PQ;
							}
						}
						else
						{
							if (this.PQ == end)
							{
								return;
							}
							c = this.textBuffer[this.PQ++];
						}
					}
					break;
				case StateProcessingInstruction:
					// Runs until '?>', checking the previous character. The text from after '<?'
					// to before '?' goes to EndXmlDeclaration, so every processing instruction is
					// searched for pseudo-attributes.
					while (this.parserState == StateProcessingInstruction)
					{
						if (c == '>' && this.textBuffer[this.PQ - 2] == '?')
						{
							this.PW = this.PQ;
							this.context.t = (this.PQ - 2);
							this.EndXmlDeclaration();
							this.parserState = StateAfterMarkup;
						}
						else
						{
							if (this.PQ == end)
							{
								return;
							}
							c = this.textBuffer[this.PQ++];
						}
					}
					break;
				// Reached after '<!-': a second '-' starts a comment, and anything else is treated
				// as a declaration.
				case StateCommentOpen:
					if (c == '-')
					{
						this.Py = this.PQ;
						this.parserState = StateComment;
					}
					else
					{
						this.parserState = StateDeclaration;
					}
					break;
				case StateComment:
					while (this.parserState == StateComment)
					{
						if (c == '-')
						{
							this.parserState = StateCommentDash;
						}
						else
						{
							if (this.PQ == end)
							{
								return;
							}
							c = this.textBuffer[this.PQ++];
						}
					}
					break;
				// Two dashes always end the comment: for "<!-- a --" the text is " a ", and the
				// next character must be '>'. PW is set one past the current index to cover that
				// '>'.
				case StateCommentDash:
					if (c == '-')
					{
						this.PW = (this.PQ + 1);
						this.context.t = (this.PQ - 2);
						this.EndComment();
						this.parserState = StateCommentEnd;
					}
					else
					{
						this.parserState = StateComment;
					}
					break;
				case StateCommentEnd:
					// In HTML comment mode, extra '-' characters and characters passing the
					// CharClassifier test are skipped; any other character except '>' is error
					// 204.
					if (this.htmlComments)
					{
						if (c == '-')
						{
							break;
						}
						if (CharClassifier.j(c, '\u0299', 737))
						{
							break;
						}
					}
					if (c != '>')
					{
						throw new OpmlException(204, "Invalid XML: extra characters in comment declaration.");
					}
					this.textStart = this.PQ;
					this.parserState = StateAfterMarkup;
					break;
				// After '<![', a second '[' ends the name (context.t) and starts the content
				// (textStart); ']>' without it ends a section that has only a name.
				case StateEvdeFenOpen:
					while (this.parserState == StateEvdeFenOpen)
					{
						if (c == '[')
						{
							this.parserState = StateEvdeFen;
							this.textStart = this.PQ;
							this.context.t = (this.PQ - 1);
						}
						else if (c == '>' && this.textBuffer[this.PQ - 2] == ']')
						{
							this.PW = this.PQ;
							this.context.t = (this.PQ - 2);
							this.EndEvdeFen();
							this.parserState = StateText;
						}
						else
						{
							if (this.PQ == end)
							{
								return;
							}
							c = this.textBuffer[this.PQ++];
						}
					}
					break;
				case StateEvdeFen:
					while (this.parserState == StateEvdeFen)
					{
						if (c == '>' && this.textBuffer[this.PQ - 2] == ']' && this.textBuffer[this.PQ - 3] == ']')
						{
							this.PW = this.PQ;
							this.PD = (this.PQ - 3);
							this.EndEvdeFen();
							this.parserState = StateText;
						}
						else
						{
							if (this.PQ == end)
							{
								return;
							}
							c = this.textBuffer[this.PQ++];
						}
					}
					break;
				// After '<!': '[' opens a bracketed section, '-' a possible comment, '>' an empty
				// '<!>' that is dropped, and anything else a declaration.
				case StateBang:
					switch (c)
					{
					case '[':
						this.Py = this.PQ;
						this.parserState = StateEvdeFenOpen;
						break;
					case '-':
						this.parserState = StateCommentOpen;
						break;
					case '>':
						this.textStart = this.PQ;
						this.parserState = StateAfterMarkup;
						break;
					default:
						this.parserState = StateDeclaration;
						break;
					}
					break;
				// A declaration ends at '>', but quoted strings and a bracketed subset are
				// skipped, so a '>' inside '[...]' or quotes, as in an internal DOCTYPE subset,
				// does not end it.
				case StateDeclaration:
					while (this.parserState == StateDeclaration)
					{
						switch (c)
						{
						case '>':
							this.PW = this.PQ;
							this.context.t = (this.PQ - 1);
							this.EndProcessingInstruction();
							this.parserState = StateAfterMarkup;
							break;
						case '[':
							this.parserState = StateDeclBracket;
							break;
						case '"':
							this.parserState = StateDeclDoubleQuote;
							break;
						case '\'':
							this.parserState = StateDeclSingleQuote;
							break;
						default:
							if (this.PQ == end)
							{
								return;
							}
							c = this.textBuffer[this.PQ++];
							break;
						}
					}
					break;
				case StateDeclBracket:
					while (this.parserState == StateDeclBracket)
					{
						if (c == ']')
						{
							this.parserState = StateDeclaration;
						}
						else
						{
							if (this.PQ == end)
							{
								return;
							}
							c = this.textBuffer[this.PQ++];
						}
					}
					break;
				case StateDeclSingleQuote:
					while (this.parserState == StateDeclSingleQuote)
					{
						if (c == '\'')
						{
							this.parserState = StateDeclaration;
						}
						else
						{
							if (this.PQ == end)
							{
								return;
							}
							c = this.textBuffer[this.PQ++];
						}
					}
					break;
				case StateDeclDoubleQuote:
					while (this.parserState == StateDeclDoubleQuote)
					{
						if (c == '"')
						{
							this.parserState = StateDeclaration;
						}
						else
						{
							if (this.PQ == end)
							{
								return;
							}
							c = this.textBuffer[this.PQ++];
						}
					}
					break;
				case StateTagOpen:
					if (!this.ScanTagOpen(c, end))
					{
						return;
					}
					break;
				case StateTagName:
					if (!this.ScanTagName(c, end))
					{
						return;
					}
					break;
				// Between attributes, whitespace and '/' are skipped. At '>' the element starts,
				// as an empty element when the character before '>' is '/'; any other character
				// begins an attribute name.
				case StateInTag:
					while ((this.charClasses[c] & CharWhitespace) != 0 || c == '/')
					{
						this.textStart = this.PQ;
						if (this.PQ == end)
						{
							return;
						}
						c = this.textBuffer[this.PQ++];
					}
					if (c == '>')
					{
						this.PW = this.PQ;
						this.textStart = this.PQ;
						if (this.textBuffer[this.PQ - 2] == '/')
						{
							this.CompleteEmptyElement();
						}
						else
						{
							this.StartElement(false);
						}
						this.parserState = StateAfterMarkup;
					}
					else
					{
						this.Py = (this.PQ - 1);
						this.parserState = StateAttributeName;
					}
					break;
				// A name ends at whitespace, '=', '/' or '>'. At '/' or '>' the attribute has no
				// value, and EndAttribute stores "" because the value range ends before Py, so "<a
				// b>" gives b="".
				case StateAttributeName:
					while (true)
					{
						bool isWhitespace = ((this.charClasses[c] & CharWhitespace) != 0);
						bool isClose = (c == '>');
						bool isEquals = (c == '=');
						bool isSlash = (c == '/');
						if (isWhitespace || isClose || isEquals || isSlash)
						{
							this.context.t = (this.PQ - 1);
							this.EndAttributeName();
							if (isWhitespace)
							{
								this.parserState = StateAfterAttributeName;
								this.Py = this.PQ;
							}
							else if (isEquals)
							{
								this.parserState = StateAfterEquals;
							}
							else
							{
								this.context.t = (this.PQ - 1);
								this.EndAttribute();
								if (isClose)
								{
									this.textStart = this.PQ;
									if (this.textBuffer[this.PQ - 2] == '/')
									{
										this.CompleteEmptyElement();
									}
									else
									{
										this.StartElement(false);
									}
									this.parserState = StateAfterMarkup;
								}
								else
								{
									this.parserState = StateInTag;
								}
							}
							break;
						}
						if (this.PQ == end)
						{
							return;
						}
						c = this.textBuffer[this.PQ++];
					}
					break;
				// After a name and whitespace, '=' expects a value and '>' ends a valueless
				// attribute and the tag. Any other character ends the previous attribute with ""
				// and starts a new name there, so "<a b c=1>" gives b="" and c="1".
				case StateAfterAttributeName:
					while ((this.charClasses[c] & CharWhitespace) != 0)
					{
						if (this.PQ == end)
						{
							return;
						}
						c = this.textBuffer[this.PQ++];
					}
					this.Py = (this.PQ - 1);
					switch (c)
					{
					case '>':
						this.PW = this.PQ;
						this.context.t = (this.PQ - 1);
						this.EndAttribute();
						if (this.textBuffer[this.PQ - 2] == '/')
						{
							this.CompleteEmptyElement();
						}
						else
						{
							this.StartElement(false);
						}
						this.parserState = StateAfterMarkup;
						break;
					case '=':
						this.parserState = StateAfterEquals;
						break;
					default:
						this.context.t = (this.PQ - 1);
						this.EndAttribute();
						this.Py = (this.PQ - 1);
						this.parserState = StateAttributeName;
						break;
					}
					break;
				// Strict mode rejects '>' right after '=' with error 204; otherwise the value is
				// empty. A quote opens a quoted value starting after it, '&' starts an entity at
				// once, and anything else starts an unquoted value that includes that character.
				case StateAfterEquals:
					while ((this.charClasses[c] & CharWhitespace) != 0)
					{
						if (this.PQ == end)
						{
							return;
						}
						c = this.textBuffer[this.PQ++];
					}
					switch (c)
					{
					case '>':
						if (this.strict)
						{
							throw new OpmlException(204, "Invalid XML markup.");
						}
						this.PW = this.PQ;
						this.context.t = (this.PQ - 1);
						this.EndAttribute();
						if (this.textBuffer[this.PQ - 2] == '/')
						{
							this.CompleteEmptyElement();
						}
						else
						{
							this.StartElement(false);
						}
						this.parserState = StateAfterMarkup;
						break;
					case '\'':
						this.parserState = StateSingleQuotedValue;
						this.Py = this.PQ;
						break;
					case '"':
						this.parserState = StateDoubleQuotedValue;
						this.Py = this.PQ;
						break;
					case '&':
						this.parserState = StateUnquotedEntity;
						this.entityStart = this.PQ;
						this.context.x = true;
						this.attributeValue.SetLength(0);
						break;
					default:
						this.Py = (this.PQ - 1);
						this.parserState = StateUnquotedValue;
						break;
					}
					break;
				// An unquoted value ends at whitespace or '>'. When '/' comes just before '>', it
				// is left out of the value and the element is empty, so "<a b=1/>" gives b="1".
				case StateUnquotedValue:
					while (true)
					{
						bool isClose = (c == '>');
						if (c == '&')
						{
							if (!this.context.x)
							{
								this.context.x = true;
								this.attributeValue.SetLength(0);
							}
							this.context.t = (this.PQ - 1);
							this.parserState = StateUnquotedEntity;
							this.entityStart = this.PQ;
							break;
						}
						if ((this.charClasses[c] & CharWhitespace) != 0 || isClose)
						{
							this.context.t = (this.PQ - 1);
							bool selfClosing = (this.textBuffer[this.PQ - 2] == '/');
							if (isClose && selfClosing)
							{
								this.context.t = (this.PQ - 2);
							}
							this.PW = this.PQ;
							this.EndAttribute();
							if (isClose)
							{
								this.textStart = this.PQ;
								if (selfClosing)
								{
									this.CompleteEmptyElement();
								}
								else
								{
									this.StartElement(false);
								}
								this.parserState = StateAfterMarkup;
							}
							else
							{
								this.parserState = StateInTag;
							}
							break;
						}
						if (this.PQ == end)
						{
							return;
						}
						c = this.textBuffer[this.PQ++];
					}
					break;
				case StateSingleQuotedValue:
					while (true)
					{
						// Unless '&' is literal (context.g), an entity inside quotes switches to
						// the entity state, and the pieces are then assembled in attributeValue.
						// Only the matching quote ends the value; the other quote character is
						// ordinary text.
						if (c == '&' && !this.context.g)
						{
							if (!this.context.x)
							{
								this.context.x = true;
								this.attributeValue.SetLength(0);
							}
							this.context.t = (this.PQ - 1);
							this.entityStart = this.PQ;
							this.parserState = StateSingleQuotedEntity;
							break;
						}
						if (c == '\'')
						{
							this.context.t = (this.PQ - 1);
							this.EndAttribute();
							this.parserState = StateInTag;
							break;
						}
						if (this.PQ == end)
						{
							return;
						}
						c = this.textBuffer[this.PQ++];
					}
					break;
				case StateDoubleQuotedValue:
					while (true)
					{
						if (c == '&' && !this.context.g)
						{
							if (!this.context.x)
							{
								this.context.x = true;
								this.attributeValue.SetLength(0);
							}
							this.context.t = (this.PQ - 1);
							this.entityStart = this.PQ;
							this.parserState = StateDoubleQuotedEntity;
							break;
						}
						if (c == '"')
						{
							this.context.t = (this.PQ - 1);
							this.EndAttribute();
							this.parserState = StateInTag;
							break;
						}
						if (this.PQ == end)
						{
							return;
						}
						c = this.textBuffer[this.PQ++];
					}
					break;
				case StateEndTagOpen:
					if (!this.ScanEndTagOpen(c, end))
					{
						return;
					}
					break;
				// Whitespace after an end-tag name keeps this state; the first other character
				// closes the element.
				case StateEndTagName:
					this.CloseEndTag(c);
					break;
				// Reached when an end-tag name is followed by something other than whitespace or
				// '>'. Strict mode throws 204; otherwise characters are skipped up to '>'.
				case StateAfterEndTag:
					if (this.strict)
					{
						throw new OpmlException(204, "Invalid XML markup.");
					}
					if (c == '>')
					{
						this.parserState = StateText;
					}
					break;
				default:
					break;
				}
			}
		}
		
		/// <summary>
		/// Skips whitespace after markup. If a tag follows, or whitespace is not preserved, that
		/// run is reported through OnWhitespace (mode 1); with preservation and text following, it
		/// stays pending as part of the text. Scanning then continues in text state with the
		/// current character.
		/// </summary>
		private bool ScanAfterMarkup(char c, int end)
		{
			while ((this.charClasses[c] & CharWhitespace) != 0)
			{
				if (this.PQ == end)
				{
					return false;
				}
				c = this.textBuffer[this.PQ++];
			}
			if (c == '<' || !this.preserveWhitespace)
			{
				this.PW = (this.PQ - 1);
				this.PD = (this.PQ - 1);
				this.Py = (this.PQ - 1);
				this.FlushText(1);
			}
			this.parserState = StateText;
			return this.ScanText(c, end);
		}
		
		/// <summary>
		/// Scans text until '&amp;' or '&lt;', with the pending text ending just before either.
		/// Before a tag, it is flushed with trailing whitespace split off (mode 2). In buffer mode
		/// each newline flushes in line mode, so text is delivered line by line; when '&amp;' is
		/// literal it stays in the text.
		/// </summary>
		private bool ScanText(char c, int end)
		{
			while (true)
			{
				if (c == '&')
				{
					if (!this.context.g)
					{
						this.PD = (this.PQ - 1);
						this.entityStart = this.PQ;
						this.parserState = StateTextEntity;
						return true;
					}
				}
				else if (c == '<')
				{
					this.PW = (this.PQ - 1);
					this.PD = (this.PQ - 1);
					this.Py = this.PQ;
					this.FlushText(2);
					this.parserState = StateTagOpen;
					return true;
				}
				else if (c == '\n')
				{
					if (this.context.m)
					{
						this.PW = this.PQ;
						this.PD = this.PQ;
						this.FlushText(3);
					}
				}
				if (this.PQ == end)
				{
					return false;
				}
				c = this.textBuffer[this.PQ++];
			}
		}
		
		/// <summary>
		/// Records the position of '&lt;'. When the next character is not a name start, '/', '?' or
		/// '!', the '&lt;' is taken back as text and the index steps back, so "a &lt; b" stays
		/// text.
		/// </summary>
		private bool ScanTagOpen(char c, int end)
		{
			this.elementStart = (this.PQ - 2);
			if ((this.charClasses[c] & CharNameStart) == 0 && c != '/' && c != '?' && c != '!')
			{
				this.textStart = (this.PQ - 2);
				this.parserState = StateText;
				this.PQ = (this.PQ - 1);
				return true;
			}
			this.parserState = StateTagName;
			return this.ScanTagName(c, end);
		}
		
		/// <summary>
		/// Reads the rest of the name, then dispatches on the character that stopped it: '!' and
		/// '?' start declarations and processing instructions, and '/' right after '&lt;' starts an
		/// end tag. In script mode any other tag returns to text. Otherwise the name is fixed;
		/// '&gt;' starts the element and anything else enters attribute scanning. For "&lt;a/&gt;"
		/// the name stops at '/', which does not follow '&lt;', so InTag skips it and sees '/&gt;'
		/// as an empty element.
		/// </summary>
		private bool ScanTagName(char c, int end)
		{
			while ((this.charClasses[c] & CharNameChar) != 0)
			{
				if (this.PQ == end)
				{
					return false;
				}
				c = this.textBuffer[this.PQ++];
			}
			this.PW = this.PQ;
			if (c == '!')
			{
				this.Py = this.PQ;
				this.FlushText(0);
				this.parserState = StateBang;
				return true;
			}
			if (c == '?')
			{
				this.Py = this.PQ;
				this.FlushText(0);
				this.parserState = StateProcessingInstruction;
				return true;
			}
			if (c == '/' && this.textBuffer[this.PQ - 2] == '<')
			{
				this.parserState = StateEndTagOpen;
				this.Py = this.PQ;
				return true;
			}
			if (this.context.Q)
			{
				this.textStart = (this.textStart - 1);
				this.parserState = StateText;
				this.PQ = (this.PQ - 1);
				return true;
			}
			this.context.t = (this.PQ - 1);
			this.BeginElementName();
			if (c == '>')
			{
				this.textStart = this.PQ;
				if (this.textBuffer[this.PQ - 2] == '/')
				{
					this.CompleteEmptyElement();
				}
				else
				{
					this.StartElement(false);
				}
				this.parserState = StateAfterMarkup;
			}
			else
			{
				this.parserState = StateInTag;
			}
			return true;
		}
		
		/// <summary>
		/// '&lt;/' not followed by a name-start character is taken back as text; otherwise the name
		/// is read and its end passed to CloseEndTag.
		/// </summary>
		private bool ScanEndTagOpen(char c, int end)
		{
			if (this.textBuffer[this.PQ - 2] == '/' && (this.charClasses[c] & CharNameStart) == 0)
			{
				this.textStart = (this.textStart - 1);
				this.parserState = StateText;
				this.PQ = (this.PQ - 1);
				return true;
			}
			while ((this.charClasses[c] & CharNameChar) != 0)
			{
				if (this.PQ == end)
				{
					return false;
				}
				c = this.textBuffer[this.PQ++];
			}
			this.parserState = StateEndTagName;
			this.context.t = (this.PQ - 1);
			this.CloseEndTag(c);
			return true;
		}
		
		/// <summary>
		/// Whitespace is ignored here, so the element closes at the first other character after the
		/// name; the name range was fixed when the name ended.
		/// </summary>
		private void CloseEndTag(char c)
		{
			if ((this.charClasses[c] & CharWhitespace) == 0)
			{
				this.PW = this.PQ;
				this.EndElement(false);
				this.parserState = ((c != '>') ? StateAfterEndTag : StateAfterMarkup);
			}
		}
		
		/// <summary>
		/// Copies on the first write only, so the shared table is never changed and later
		/// customisations reuse the same private array.
		/// </summary>
		private void CopyCharClasses()
		{
			if (object.ReferenceEquals(this.charClasses, CharClassTable))
			{
				this.charClasses = new byte[CharClassTable.Length];
				ArrayCopier.F(CharClassTable, 0, this.charClasses, 0, CharClassTable.Length);
			}
		}
		
		/// <summary>
		/// Each On* callback forwards to the handler stored by the constructor or SetHandler and
		/// does nothing when none is set; subclasses may override them to intercept events.
		/// </summary>
		public virtual void OnEntity(string text)
		{
			if (this.context.V != null)
			{
				this.context.V.ForwardEntity(text);
			}
		}
		
		public virtual void OnDirective(string prefix, string uri)
		{
			if (this.context.V != null)
			{
				this.context.V.WriteAttributeValue(prefix, uri);
			}
		}
		
		public virtual void OnCloseTag(string uri)
		{
			if (this.context.V != null)
			{
				this.context.V.WriteEvdeFen(uri);
			}
		}
		
		public virtual void OnWhitespace(string text)
		{
			if (this.context.V != null)
			{
				this.context.V.ForwardComment(text);
			}
		}
		
		/// <summary>
		/// The handler receives the text in a one-element array and may replace it; the entity
		/// result is rebuilt from that element.
		/// </summary>
		public virtual void OnCharacterEntity(string name, TextBuilder2 text)
		{
			if (this.context.V != null)
			{
				string[] values = new string[1];
				values[0] = text.ToText();
				this.context.V.WriteArray(name, values);
				text.SetLength(0);
				text.Append(values[0]);
			}
		}
		
		public virtual void OnStartElement(string namespaceUri, string localName, string qualifiedName, bool empty)
		{
			if (this.context.V != null)
			{
				this.context.V.WriteEntity(namespaceUri, localName, qualifiedName, empty);
			}
		}
		
		public virtual void OnStartElementRaw(string namespaceUri, string localName, string qualifiedName, bool empty)
		{
			if (this.context.V != null)
			{
				this.context.V.WriteStartElement(namespaceUri, localName, qualifiedName, empty);
			}
		}
		
		/// <summary>
		/// Empty by default, so fragment-mode attributes and declaration pairs are dropped unless a
		/// subclass overrides this.
		/// </summary>
		public virtual void OnAttributeValue(string name, string value)
		{
		}
		
		public virtual void OnProcessingDeclaration(string text)
		{
			if (this.context.V != null)
			{
				this.context.V.AddProcessingInstruction(text);
			}
		}
		
		public virtual void OnComment(string text)
		{
			if (this.context.V != null)
			{
				this.context.V.WriteAttribute(text);
			}
		}
		
		public virtual void OnEvdeFen(string name, string content)
		{
			if (this.context.V != null)
			{
				this.context.V.WriteDeclaration(name, content);
			}
		}
		
		public virtual void OnProcessingInstruction(string text)
		{
			if (this.context.V != null)
			{
				this.context.V.WriteComment(text);
			}
		}
		
		public override void ReportMessage(int code, string message)
		{
			if (this.context.V != null)
			{
				this.context.V.ReportMessage(code, message);
			}
		}
	}
}
