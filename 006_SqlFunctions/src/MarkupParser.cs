/*
 * Incremental, push-style markup tokenizer. Callers feed chunks through AppendString or
 * WriteChars, which add them to textBuffer and then run Parse from the saved position to the new
 * end of the buffer. Parse is a character state machine whose integer state and offset fields
 * persist between calls, so a tag, attribute or entity may be split across chunks. As each
 * construct completes, it is reported through the Notify methods to an optional ITextWriter; with
 * buildDomTree on, ElementNode trees are also built, which SelectNode and SelectXPath navigate.
 * CloseDocument flushes pending text and resets all state; with captureContent off,
 * CompactAndAppend drops consumed text and shifts every offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SqlFunctions
{
	/// <summary>
	/// SessionBase subclass: ApplyConfig, DisposeCore and OnResult override the base, and settings
	/// this class does not recognise are passed down to base.ApplyConfig.
	/// </summary>
	internal sealed class MarkupParser : SessionBase
	{
		/// <summary>
		/// Used only by HandleXmlDeclaration: group 1 is the pseudo-attribute name, group 2 an
		/// optional opening quote that the backreference requires again at the end, and group 3 the
		/// quoted text or a bare word value.
		/// </summary>
		private static PatternMatcher attributePattern;
		/// <summary>
		/// One flag byte per UTF-16 code unit, shared by every instance. Parse and FlushText read
		/// bit 1 as whitespace, bit 2 as a character that may start a tag name, and bit 4 as one
		/// that may continue a name or an entity reference.
		/// </summary>
		public static byte[] charClassTable;
		/// <summary>
		/// Stack of namespace scopes: EndElementName pushes one for each start tag and HandleEndTag
		/// pops it, so prefix lookups see the declarations of every open element.
		/// </summary>
		private NamespaceScopeStack namespaceScopes;
		/// <summary>
		/// Only record what the setters were given, for the getters; the parsing effect lives in
		/// charClasses.
		/// </summary>
		private string extraNameStartChars, extraNameChars;
		/// <summary>
		/// Cache for SelectNode; AppendString and WriteChars clear lastXPath so that a cached node
		/// never outlives new input.
		/// </summary>
		private ElementNode lastSelectedNode;
		private string lastXPath;
		/// <summary>
		/// Offsets into textBuffer: raw* bound the last whole construct, text* pending character
		/// data, token* the current name or value, entity* the name between '&amp;' and its
		/// terminator, and tagStart the '&lt;' of the current tag. CompactAndAppend shifts all of
		/// them together.
		/// </summary>
		private int rawStart, rawEnd, textStart, textEnd, tokenStart, tokenEnd, entityStart, entityEnd, tagStart;

		static MarkupParser()
		{
			attributePattern = new PatternMatcher("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
			charClassTable = new byte[65536];
			charClassTable[32] |= (byte)1;
			charClassTable[9] |= (byte)1;
			charClassTable[10] |= (byte)1;
			charClassTable[13] |= (byte)1;
			charClassTable[12] |= (byte)1;
			// Bits 2 and 4 together: a character that may start a name may also continue one.
			charClassTable[58] |= (byte)(2 | 4);
			charClassTable[95] |= (byte)(2 | 4);
			// Letters and the listed code-point ranges get both name bits; each loop bound is
			// inclusive.
			int c = 65;
			while (c <= 90) { charClassTable[c] |= (byte)(2 | 4); c++; }
			c = 97;
			while (c <= 122) { charClassTable[c] |= (byte)(2 | 4); c++; }
			c = 192;
			while (c <= 214) { charClassTable[c] |= (byte)(2 | 4); c++; }
			c = 216;
			while (c <= 246) { charClassTable[c] |= (byte)(2 | 4); c++; }
			c = 248;
			while (c <= 767) { charClassTable[c] |= (byte)(2 | 4); c++; }
			c = 880;
			while (c <= 893) { charClassTable[c] |= (byte)(2 | 4); c++; }
			c = 895;
			while (c <= 8191) { charClassTable[c] |= (byte)(2 | 4); c++; }
			c = 8204;
			while (c <= 8205) { charClassTable[c] |= (byte)(2 | 4); c++; }
			c = 8304;
			while (c <= 8591) { charClassTable[c] |= (byte)(2 | 4); c++; }
			c = 11264;
			while (c <= 12271) { charClassTable[c] |= (byte)(2 | 4); c++; }
			c = 12289;
			while (c <= 55295) { charClassTable[c] |= (byte)(2 | 4); c++; }
			c = 63744;
			while (c <= 64975) { charClassTable[c] |= (byte)(2 | 4); c++; }
			c = 65008;
			while (c <= 65533) { charClassTable[c] |= (byte)(2 | 4); c++; }
			// Only bit 4 from here on: these characters may continue a name but not start one, so
			// for example a digit directly after '<' leaves the '<' as plain text unless
			// SetAllowLeadingDigit adds bit 2.
			charClassTable[45] |= (byte)4;
			charClassTable[46] |= (byte)4;
			charClassTable[183] |= (byte)4;
			c = 48;
			while (c <= 57) { charClassTable[c] |= (byte)4; c++; }
			c = 768;
			while (c <= 879) { charClassTable[c] |= (byte)4; c++; }
			c = 8255;
			while (c <= 8256) { charClassTable[c] |= (byte)4; c++; }
		}

		/// <summary>
		/// Starts as a reference to the shared table; EnsureOwnCharClasses switches it to a private
		/// array before any per-instance change.
		/// </summary>
		private byte[] charClasses = charClassTable;
		/// <summary>
		/// Current Parse state; 0 is character data. It is kept between chunks so that scanning
		/// resumes where the last chunk stopped.
		/// </summary>
		private int state = 0;
		private StringCache stringCache = null;
		private string elementName = null;
		private string attributeName = null;
		/// <summary>
		/// Holds all input since the last reset, or since the last compaction when captureContent
		/// is off; every offset field indexes into it.
		/// </summary>
		protected internal StringBuilder textBuffer = null;
		/// <summary>
		/// namespacesEnabled turns on prefix resolution and the end-tag balance checks;
		/// buildDomTree makes start tags create ElementNode objects.
		/// </summary>
		private bool namespacesEnabled = false, buildDomTree = false;
		/// <summary>
		/// When true the buffer keeps every character, so node spans recorded as offsets stay
		/// readable; when false, consumed text is discarded on each append.
		/// </summary>
		private bool captureContent = true;
		private bool htmlComments = false;
		/// <summary>
		/// In namespace mode EndElementName adds each element name here, and HandleEndTag checks
		/// every end tag against it.
		/// </summary>
		protected internal NodeList openElements = null;
		protected internal NodeList namespaceDeclarations = null;
		private bool collectNamespaceDeclarations = true;
		private string xpathResult = "";
		private bool resolveXPath = true;
		protected internal NodeList attributes = null;
		protected internal ElementNode currentNode = null;
		protected internal ElementNode selectedNode = null;
		/// <summary>
		/// Bit 1 ignores unknown attribute prefixes and bit 2 ignores unknown element prefixes; 3
		/// starts with both on, reporting through OnResult instead of throwing.
		/// </summary>
		private int prefixFlags = 3;
		private bool keepNewlines = true, inScript = false, preserveWhitespace = false, errorOnEmptyAttr = false;
		/// <summary>
		/// Index of the next character Parse will read.
		/// </summary>
		private int position = 0;
		/// <summary>
		/// Collects the pieces of an attribute value that contains entity references: literal runs
		/// and decoded entity text, in order.
		/// </summary>
		private SpecWriter valueBuilder = new SpecWriter();
		/// <summary>
		/// Tells GetValueText to read the value from valueBuilder rather than straight from the
		/// token span.
		/// </summary>
		private bool hasEntityValue = false;
		/// <summary>
		/// Receives every parse event; when null, events are dropped while parsing and tree
		/// building go on.
		/// </summary>
		private ITextWriter writer = null;
		private bool checkPendingException = true, allowLeadingDigit = false, skipEntities = false, keepPrefixes = true, rawEntities = false, collectAttributes = false;
		/// <summary>
		/// When set to 1, entities are decoded even without a DOM tree.
		/// </summary>
		private int entityMode = 0;
		/// <summary>
		/// Receives the value of an encoding pseudo-attribute found in an XML declaration.
		/// </summary>
		private string declaredEncoding = "";
		/// <summary>
		/// Qualified names of the open elements in namespace mode; ResolveElementName pairs end
		/// tags with it and AddNamespaceDeclaration patches its entries.
		/// </summary>
		private Stack<QualifiedName> nameStack = new Stack<QualifiedName>();

		/// <summary>
		/// The first argument becomes the event writer only if it implements ITextWriter;
		/// Initialize must run before any other call because it creates the lists that ResetState
		/// clears.
		/// </summary>
		public MarkupParser(object c, object i) : base(i) { if (c is ITextWriter) writer = (ITextWriter)c; this.Initialize(); }

		/// <summary>
		/// Drops the parser's references to its lists, nodes and buffer before the base disposal
		/// runs.
		/// </summary>
		public override void DisposeCore(bool c)
		{
			openElements = null; namespaceScopes = null; attributes = null; namespaceDeclarations = null; stringCache = null; currentNode = null; selectedNode = null;
			textBuffer = null; base.DisposeCore(c);
		}

		/// <summary>
		/// A bare key returns the current setting as a string, for example "True" for HTMLComments,
		/// while a key with a value sets it and returns "". HasXPath works only with a value,
		/// XContents and RawText only as bare keys, and any other name goes to the base class.
		/// </summary>
		protected internal override string ApplyConfig(AttributeParser c)
		{
			if (c.NameEquals("IgnoreBadAttributePrefixes"))
			{ if (c.IsBareKey()) return "" + IsIgnoreBadAttributePrefixes(); else SetIgnoreBadAttributePrefixes(c.AsBool()); }
			else if (c.NameEquals("IgnoreBadElementPrefixes"))
			{ if (c.IsBareKey()) return "" + IsIgnoreBadElementPrefixes(); else SetIgnoreBadElementPrefixes(c.AsBool()); }
			else if (c.NameEquals("CacheContent"))
			{ if (c.IsBareKey()) return "" + IsCaptureContent(); else SetCaptureContent(c.AsBool()); }
			else if (c.NameEquals("HTMLComments"))
			{ if (c.IsBareKey()) return "" + htmlComments; else htmlComments = c.AsBool(); }
			else if (c.NameEquals("ResolveXPathOnSet"))
			{ if (c.IsBareKey()) return "" + resolveXPath; else resolveXPath = c.AsBool(); }
			else if (c.NameEquals("CustomNamespace"))
			{ if (c.IsBareKey()) return ""; else AddNamespaceDeclaration(c.GetValue()); }
			else if (c.NameEquals("PreserveWhitespace"))
			{ if (c.IsBareKey()) return "" + preserveWhitespace; else preserveWhitespace = c.AsBool(); }
			else if (c.NameEquals("ErrorOnEmptyAttr"))
			{ if (c.IsBareKey()) return "" + errorOnEmptyAttr; else errorOnEmptyAttr = c.AsBool(); }
			else if (c.NameEquals("HasXPath") && !c.IsBareKey()) return "" + HasXPathNode(c.GetValue());
			else if (c.NameEquals("CheckPendingException"))
			{ if (c.IsBareKey()) return "" + checkPendingException; else checkPendingException = c.AsBool(); }
			else if (c.NameEquals("AllowLeadingDigit"))
			{ if (c.IsBareKey()) return "" + IsAllowLeadingDigit(); else SetAllowLeadingDigit(c.AsBool()); }
			else if (c.NameEquals("XContents") && c.IsBareKey()) return GetSelectedContent();
			else if (c.NameEquals("RawText") && c.IsBareKey()) return IsSecurityBypassed();
			else return base.ApplyConfig(c);
			// Reached after any setter branch.
			return "";
		}

		protected internal bool IsPreserveWhitespace() { bool c = preserveWhitespace; return c; }
		/// <summary>
		/// Writes the same preserveWhitespace flag that IsPreserveWhitespace reads.
		/// </summary>
		protected internal void SetSuppressed(bool c) { preserveWhitespace = c; }
		protected internal bool IsKeepPrefixes() { bool c = keepPrefixes; return c; }
		protected internal void SetKeepPrefixes(bool c) { keepPrefixes = c; }
		protected internal bool IsRawEntities() { bool c = rawEntities; return c; }
		protected internal void SetRawEntities(bool c) { rawEntities = c; }
		protected internal bool IsCollectAttributes() { bool c = collectAttributes; return c; }
		protected internal void SetCollectAttributes(bool c) { collectAttributes = c; }
		protected internal int GetEntityMode() { int c = entityMode; return c; }
		protected internal void SetEntityMode(int c) { entityMode = c; }

		/// <summary>
		/// A string without a colon is ignored. Otherwise the two parts around the first colon
		/// serve as prefix z and URI ag of a new declaration.
		/// </summary>
		public void AddNamespaceDeclaration(string c)
		{
			int i = c.IndexOf(":"); if (i <= -1) return;
			string z = ByteUtils.B(c, 0, i), ag = ByteUtils.V(c, i + 1);
			NamespaceDeclaration2 ah = new NamespaceDeclaration2(ag, z);
			if (collectNamespaceDeclarations) namespaceDeclarations.Add(ah);
			// While elements are open in namespace mode, the URI is filled into each open element
			// whose prefix matches and whose URI is still empty; with none open, it goes into the
			// current scope for later lookups.
			int ai = nameStack.Count;
			if (ai > 0)
			{
				IEnumerator al = nameStack.GetEnumerator();
				while (al.MoveNext())
				{
					QualifiedName am = (QualifiedName)al.Current;
					if (am.namePrefix.Equals(z) && am.baseUri.Equals("")) am.baseUri = ag;
				}
			}
			else namespaceScopes.AddDeclaration(ah);
		}

		public bool IsResolveXPath() { bool c = resolveXPath; return c; }
		public void SetResolveXPath(bool c) { resolveXPath = c; }
		/// <summary>
		/// AND with -2 clears only bit 1 and AND with -3 clears only bit 2, leaving the other flag
		/// intact.
		/// </summary>
		public void SetIgnoreBadAttributePrefixes(bool c) { prefixFlags = c ? prefixFlags | 1 : prefixFlags & -2; }
		public bool IsIgnoreBadAttributePrefixes() { bool c = !((prefixFlags & 1) == 0); return c; }
		public void SetIgnoreBadElementPrefixes(bool c) { prefixFlags = c ? prefixFlags | 2 : prefixFlags & -3; }
		public bool IsIgnoreBadElementPrefixes() { bool c = !((prefixFlags & 2) == 0); return c; }
		/// <summary>
		/// Returns the raw span of the last complete construct; ApplyConfig exposes it as RawText.
		/// </summary>
		public string IsSecurityBypassed() { string c = textBuffer.ToString(rawStart, rawEnd - rawStart); return c; }
		public string GetContentText() { string c = textBuffer.ToString(textStart, textEnd - textStart); return c; }
		public string GetNameText() { string c = textBuffer.ToString(tokenStart, tokenEnd - tokenStart); return c; }

		/// <summary>
		/// With an entity in the value, the literal tail after the last entity is added before
		/// reading valueBuilder. Otherwise the token span is used, and an empty or inverted span
		/// yields "", as for an attribute written without '='.
		/// </summary>
		public string GetValueText()
		{
			string c;
			if (hasEntityValue)
			{
				if (tokenStart < tokenEnd) valueBuilder.wb(textBuffer.ToString(tokenStart, tokenEnd - tokenStart));
				c = valueBuilder.P();
			}
			else c = tokenEnd <= tokenStart ? "" : textBuffer.ToString(tokenStart, tokenEnd - tokenStart);
			return c;
		}

		public string GetTextBetween(int c, int i) { string z = textBuffer.ToString(c, i - c); return z; }

		private void Initialize()
		{ openElements = new NodeList(); namespaceScopes = new NamespaceScopeStack(); attributes = new NodeList(); namespaceDeclarations = new NodeList(); ResetState(); }

		/// <summary>
		/// Returns every offset and flag to the start of a document and creates a fresh buffer and
		/// string cache, so no offset from an earlier document stays valid.
		/// </summary>
		private void ResetState()
		{
			state = 0; inScript = false; elementName = ""; attributeName = ""; position = 0; tagStart = 0;
			rawStart = 0; rawEnd = 0; textStart = 0; textEnd = 0; tokenStart = 0; tokenEnd = 0; entityStart = 0; entityEnd = 0;
			openElements.Clear(); nameStack.Clear(); namespaceScopes.ResetScopes(); currentNode = null;
			selectedNode = null; attributes.Clear(); namespaceDeclarations.Clear(); stringCache = new StringCache();
			textBuffer = new StringBuilder(); SetEncoding("utf-8");
		}

		public void AppendText(string c) { AppendString(c); }
		/// <summary>
		/// Only calls CloseDocument.
		/// </summary>
		public void IsMonoRuntime() { CloseDocument(); }
		public void SetCaptureContent(bool c) { captureContent = c; }
		public bool IsCaptureContent() { bool c = captureContent; return c; }
		/// <summary>
		/// After SelectXPath succeeds, attributes already points at the selected node's childNodes,
		/// so both branches report the selected element's list.
		/// </summary>
		public NodeList GetCurrentAttributes() { NodeList c = selectedNode != null ? selectedNode.childNodes : attributes; return c; }

		internal void AddAttribute(string c, string i, string z, string ag)
		{ attributes.Add(new AttributeNode(c, i, z, ag)); }

		/// <summary>
		/// With no selected node, an empty list is returned.
		/// </summary>
		public NodeList GetChildNodes() { if (selectedNode == null) return new NodeList(); return selectedNode.GetChildList(); }
		public NodeList GetNamespaceDeclarations() { NodeList c = namespaceDeclarations; return c; }
		public string GetExtraNameStartChars() { string c = extraNameStartChars == null ? "" : extraNameStartChars; return c; }

		/// <summary>
		/// Null or empty input is ignored. Each character gets both name bits, and characters added
		/// by earlier calls keep their bits.
		/// </summary>
		public void SetExtraNameStartChars(string c)
		{
			if (c == null || c.Length == 0) return;
			EnsureOwnCharClasses();
			for (int i = 0; i < c.Length; i++) charClasses[c[i]] |= 2 | 4;
			extraNameStartChars = c;
		}

		public string GetExtraNameChars() { string c = extraNameChars == null ? "" : extraNameChars; return c; }

		/// <summary>
		/// Null or empty input leaves the table as it is.
		/// </summary>
		public void SetExtraNameChars(string c)
		{
			if (c == null || c.Length == 0) return;
			EnsureOwnCharClasses();
			// Marks the characters with bit 4, which the state machine reads as name continuation.
			for (int i = 0; i < c.Length; i++) charClasses[c[i]] |= 4;
			extraNameChars = c;
		}

		public bool IsAllowLeadingDigit() { bool c = allowLeadingDigit; return c; }

		/// <summary>
		/// When enabled, ASCII digits gain the name-start bit, so a tag name may begin with a
		/// digit.
		/// </summary>
		public void SetAllowLeadingDigit(bool c)
		{
			if (c)
			{
				EnsureOwnCharClasses();
				for (int i = 48; i < 58; i++) charClasses[i] |= 2;
			}
			allowLeadingDigit = c;
		}

		public bool IsKeepNewlines() { bool c = keepNewlines; return c; }
		public void SetKeepNewlines(bool c) { keepNewlines = c; }

		/// <summary>
		/// Turning the tree on also forces namespace mode and content capture, because node spans
		/// are read back from textBuffer. Turning it off disables capture but leaves
		/// namespacesEnabled unchanged.
		/// </summary>
		public void SetBuildDomTree(bool c)
		{ buildDomTree = c; if (c) { namespacesEnabled = true; captureContent = true; } else captureContent = false; }

		public void SetNamespacesEnabled(bool c) { namespacesEnabled = c; }
		public int GetPosition() { int c = position; return c; }

		/// <summary>
		/// position is read only after CompactAndAppend, which may have shifted it, so the scan end
		/// matches the compacted buffer; for example, position 10 plus a 5-character chunk scans up
		/// to index 15.
		/// </summary>
		public void AppendString(string c)
		{ lastXPath = ""; if (captureContent) textBuffer.Append(c); else CompactAndAppend(c); int i = c.Length; Process(position + i); }

		/// <summary>
		/// A null array or a negative offset is ignored, and the count is clipped to the array end:
		/// for a 10-element array, offset 8 with count 5 appends 2 characters.
		/// </summary>
		public void WriteChars(char[] c, int i, int z)
		{
			if (c == null || i < 0) return;
			lastXPath = "";
			if (i + z > c.Length) z = c.Length - i;
			if (captureContent) textBuffer.Append(new string(c, i, z)); else CompactAndAppend(new string(c, i, z));
			lastXPath = "";
			Process(position + z);
		}

		/// <summary>
		/// When no text is pending and the parser sits in text, entity or post-markup state,
		/// everything from textStart up to position becomes text to flush. The rest of the call
		/// then clears the DOM, selection, XPath cache and error.
		/// </summary>
		public void CloseDocument()
		{
			if (textEnd <= textStart && (state == 8 || state == 0 || state == 14)) textEnd = position;
			FlushText(0); ResetState(); xpathResult = ""; lastXPath = ""; lastSelectedNode = null; SetError(null);
		}

		/// <summary>
		/// Returns the span from cos to level, where HandleEndTag sets level to the position just
		/// past the end tag. Capture must be on, since compaction would move the text under those
		/// offsets.
		/// </summary>
		public string GetSelectedValue()
		{ string c; if (selectedNode == null || !captureContent) c = ""; else c = GetSpanText(selectedNode.cos, selectedNode.level); return c; }

		/// <summary>
		/// Returns the span from endIndex to ordinal. HandleEndTag sets ordinal to the '&lt;' of
		/// the end tag, or to endIndex for an empty element, which makes the result "".
		/// </summary>
		public string GetSelectedContent()
		{ string c; if (selectedNode == null || !captureContent) c = ""; else c = GetSpanText(selectedNode.endIndex, selectedNode.ordinal); return c; }

		public string GetSpanText(int c, int i) { string z = textBuffer.ToString(c, i - c); return z; }

		public string GetSelectedName()
		{ string c; if (selectedNode == null) c = ""; else c = selectedNode.GetPath(); return c; }

		public string GetSelectedTag()
		{ string c; if (selectedNode == null) c = ""; else c = selectedNode.GetBaseUri(); return c; }

		public string GetParentName()
		{ string c; if (selectedNode == null || selectedNode.GetParent() == null) c = ""; else c = selectedNode.GetParent().GetPath(); return c; }

		public string GetSelectedKey()
		{ string c; if (selectedNode == null) c = ""; else c = selectedNode.Describe(); return c; }

		public string GetSelectedInnerText()
		{ string c; if (selectedNode == null) c = ""; else c = selectedNode.textContent.ToString(); return c; }

		public string GetXPathResult() { string c = xpathResult; return c; }

		/// <summary>
		/// Empty, "." or a missing tree gives false without throwing. Otherwise SelectNode runs,
		/// which updates its cache but leaves the current selection alone.
		/// </summary>
		public bool HasXPathNode(string c)
		{
			if (c == null || c.Equals("") || c.Equals(".")) return false;
			if (currentNode == null) return false;
			return SelectNode(c) != null;
		}

		/// <summary>
		/// A cached result is reused only for the same absolute path, because a relative path
		/// depends on selectedNode. A leading '/' is removed and resolution starts at currentNode;
		/// after the closing tag of the top element, currentNode stays on that element because it
		/// has no parent. Relative paths start at selectedNode when one exists. If the PathStep
		/// check fails, the start node itself is returned.
		/// </summary>
		public ElementNode SelectNode(string c)
		{
			if (c.Equals(lastXPath) && lastXPath.StartsWith("/")) return lastSelectedNode;
			lastXPath = c;
			bool i = false;
			if (c.StartsWith("/")) { i = true; c = ByteUtils.V(c, 1); }
			ElementNode z = null;
			if (!i && selectedNode != null) z = selectedNode; else z = currentNode;
			PathStep ag = new PathStep(c, "/");
			if (ag.S() && z != null) z = z.ResolvePath(ag, i);
			lastSelectedNode = z;
			return z;
		}

		/// <summary>
		/// Empty or "." is accepted without change; any other path that selects nothing throws 207.
		/// </summary>
		public void ValidateXPath(string c)
		{
			if (c == null || c.Equals("") || c.Equals(".")) return;
			if (!SelectXPath(c)) throw new AuthException(207, "Invalid XPath.");
		}

		/// <summary>
		/// On success, attributes and namespaceDeclarations are redirected to the node's lists, and
		/// xpathResult becomes the node's full path when resolveXPath is on, or the path as given
		/// otherwise. On failure the previous selection stays. A missing tree throws 210.
		/// </summary>
		public bool SelectXPath(string c)
		{
			if (c == null || c.Equals("") || c.Equals(".")) return false;
			if (currentNode == null) throw new AuthException(210, "DOM tree unavailable (set BuildDOM to true and reparse).");
			ElementNode i = SelectNode(c);
			if (i != null)
			{
				selectedNode = i; attributes = selectedNode.childNodes; namespaceDeclarations = selectedNode.attributes;
				if (resolveXPath) c = i.GetFullPath();
				xpathResult = c;
			}
			return i != null;
		}

		/// <summary>
		/// Moving textStart up to textEnd marks the entity text as consumed, so a later FlushText
		/// does not report it again as plain text.
		/// </summary>
		private void EmitEntityText(string c)
		{
			if (c.Length <= 0) return;
			NotifyText(c);
			if (buildDomTree && currentNode != null) currentNode.textContent += c;
			rawStart = rawEnd; textStart = textEnd;
		}

		/// <summary>
		/// Mode 0 reports pending text as text. Mode 1 reports it as processing, for whitespace
		/// between markup. Mode 2 reports text with trailing whitespace split off as processing
		/// unless preserveWhitespace is set: pending "ab  " gives text "ab" and processing "  ".
		/// Mode 3 emits text without its trailing whitespace and keeps that whitespace pending.
		/// </summary>
		private void FlushText(int c)
		{
			if (textStart < textEnd)
			{
				switch (c)
				{
				case 0:
					{
						string i = GetContentText(); NotifyText(i);
						if (buildDomTree && currentNode != null) currentNode.textContent += i;
						break;
					}
				case 1:
					NotifyProcessing(GetContentText());
					break;
				case 2:
					{
						int z = textEnd;
						if (!preserveWhitespace) while (z > textStart && (charClasses[textBuffer[z - 1]] & 1) != 0) z--;
						if (z > textStart)
						{
							string i = textBuffer.ToString(textStart, z - textStart); NotifyText(i);
							if (buildDomTree && currentNode != null) currentNode.textContent += i;
						}
						if (z < textEnd) NotifyProcessing(textBuffer.ToString(z, textEnd - z));
						break;
					}
				case 3:
					{
						int z = textEnd;
						while (z > textStart && (charClasses[textBuffer[z - 1]] & 1) != 0) z--;
						if (z > textStart)
						{
							string i = textBuffer.ToString(textStart, z - textStart); NotifyText(i); rawStart = rawEnd;
							if (buildDomTree && currentNode != null) currentNode.textContent += i;
						}
						// Mode 3 returns early, so the trimmed whitespace stays pending as the
						// start of the next text run.
						textStart = z;
						return;
					}
				}
				rawStart = rawEnd; textStart = textEnd;
			}
			else if (preserveWhitespace || state != 8) textStart = position;
		}

		/// <summary>
		/// Only the five predefined names and numeric references produce output; anything else
		/// leaves ag empty, which ResolveEntity treats as undecoded. An 'x' after '#' selects
		/// hexadecimal, otherwise int.Parse reads decimal: "#65" yields the character with code 65.
		/// </summary>
		private void DecodeEntity(StringBuilder c, int i, int z, SpecWriter ag)
		{
			int ah = z - i;
			if (ah == 2 && c[i] == 'l' && c[i + 1] == 't') ag.wb('<');
			else if (ah == 2 && c[i] == 'g' && c[i + 1] == 't') ag.wb('>');
			else if (ah == 3 && c[i] == 'a' && c[i + 1] == 'm' && c[i + 2] == 'p') ag.wb('&');
			else if (ah == 4 && c[i] == 'a' && c[i + 1] == 'p' && c[i + 2] == 'o' && c[i + 3] == 's') ag.wb('\'');
			else if (ah == 4 && c[i] == 'q' && c[i + 1] == 'u' && c[i + 2] == 'o' && c[i + 3] == 't') ag.wb('"');
			else if (ah > 0 && c[i] == '#')
			{
				try
				{
					// Hex or decimal values above 0xFFFF are written as their surrogate pair;
					// parse errors are swallowed.
					long v = c[i + 1] == 'x' ? ByteUtils.wn(c.ToString(i + 2, z - (i + 2))) : int.Parse(c.ToString(i + 1, z - (i + 1)));
					if (v > 0xFFFF) foreach (char u in char.ConvertFromUtf32((int)v)) ag.wb(u);
					else ag.wb((char)v);
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Decoding happens only with a DOM tree or entityMode 1. When nothing is decoded, the
		/// reference is rebuilt literally, adding ';' only if that was the terminator, so
		/// "&amp;foo;" passes through unchanged. Unless rawEntities is set, the writer sees the
		/// result and may replace it before it is returned.
		/// </summary>
		private string ResolveEntity(char c)
		{
			SpecWriter i = new SpecWriter(16);
			if (buildDomTree || entityMode == 1) DecodeEntity(textBuffer, entityStart, entityEnd, i);
			if (i.J() == 0)
			{
				string z = GetTextBetween(entityStart, entityEnd); i.wb('&'); i.wb(z);
				if (c == ';') i.wb(c);
			}
			if (!rawEntities) { string ag = GetTextBetween(entityStart, entityEnd); NotifyEntity(ag, i); }
			string ah = i.P(); return ah;
		}

		/// <summary>
		/// Interns the tag name. In namespace mode it also opens the element's namespace scope and
		/// records the name for the end-tag balance check.
		/// </summary>
		private void EndElementName()
		{
			elementName = stringCache.Intern(textBuffer, tokenStart, tokenEnd); tokenStart = position; attributeName = "";
			if (namespacesEnabled) { namespaceScopes.PushScope(); openElements.S(elementName); }
		}

		private void EndAttributeName()
		{ attributeName = stringCache.Intern(textBuffer, tokenStart, tokenEnd); tokenStart = position; }

		/// <summary>
		/// In namespace mode, xmlns and xmlns:p attributes become declarations with prefix "" or
		/// "p", and attributes already collected in the same tag with that prefix get the URI.
		/// Other attributes go to the writer when collectAttributes is set, otherwise to
		/// attributes. An unknown prefix, when it throws, keeps the attribute under its unparsed
		/// name.
		/// </summary>
		private void EndAttribute()
		{
			if (namespacesEnabled && attributeName.StartsWith("xmlns"))
			{
				string c = ""; int i = attributeName.IndexOf(":");
				if (i > 0) c = ByteUtils.V(attributeName, i + 1);
				string z = GetNameText();
				NamespaceDeclaration2 ag = new NamespaceDeclaration2(z, c);
				if (collectNamespaceDeclarations) namespaceDeclarations.Add(ag);
				namespaceScopes.AddDeclaration(ag);
				for (int ah = 0; ah < attributes.C(); ah++)
				{
					AttributeNode ai = (AttributeNode)attributes.f(ah);
					if (ai != null && c.Equals(ai.GetPrefix())) ai.SetValue(z);
				}
				NotifyNamespaceDeclaration(c, z);
			}
			else if (collectAttributes) NotifyDeclarationAttribute(attributeName, GetValueText());
			else
			{
				QualifiedName al;
				try { al = ParseAttributeName(attributeName); }
				catch (AuthException) { al = new QualifiedName(attributeName); }
				AddAttribute(al.localName, al.baseUri, al.namePrefix, GetValueText());
			}
			attributeName = ""; tokenStart = position; hasEntityValue = false;
		}

		/// <summary>
		/// The end half reuses elementName, because an empty tag has no separate end-tag token.
		/// </summary>
		private void HandleEmptyElement() { HandleStartTag(true); HandleEndTag(true); }

		/// <summary>
		/// A six-character name matched against "SCRIPT" sets inScript, after which state 1 treats
		/// '&lt;' not followed by '/' as text. A new ElementNode takes the collected attributes,
		/// declarations and tag span, so a fresh list is created afterwards to avoid sharing it
		/// with the next element.
		/// </summary>
		private void HandleStartTag(bool c)
		{
			if (elementName.Length == 6 && ByteUtils.S("SCRIPT", elementName)) inScript = true;
			if (buildDomTree || namespacesEnabled)
			{
				QualifiedName i;
				if (namespacesEnabled) i = ResolveElementName(elementName, true);
				else i = new QualifiedName(keepPrefixes ? elementName : StripPrefix(elementName));
				NotifyStartTag(i.baseUri, i.localName, elementName, c);
				if (buildDomTree) currentNode = new ElementNode(currentNode, i, attributes, namespaceDeclarations, tagStart, position);
			}
			else NotifyStartTag("", keepPrefixes ? elementName : StripPrefix(elementName), elementName, c);
			rawStart = rawEnd;
			if (!collectAttributes) attributes = new NodeList();
		}

		/// <summary>
		/// Pending text is flushed first, so it belongs to the element being closed. In the tree,
		/// level marks the end of the end tag and ordinal its '&lt;'. With preserveWhitespace,
		/// whitespace-only content becomes the node's text. The node is attached to its parent and
		/// currentNode moves up; a top-level node has no parent and stays current.
		/// </summary>
		private void HandleEndTag(bool c)
		{
			FlushText(0);
			string text = c ? elementName : stringCache.Intern(textBuffer, tokenStart, tokenEnd);
			if (inScript && ByteUtils.S(text, "SCRIPT")) inScript = false;
			if (buildDomTree || namespacesEnabled)
			{
				QualifiedName name;
				if (namespacesEnabled) name = ResolveElementName(text, false);
				else name = new QualifiedName(keepPrefixes ? text : StripPrefix(text));
				NotifyEndTag(name.baseUri, name.localName, text, c);
				if (buildDomTree && currentNode != null)
				{
					currentNode.level = position;
					if (c) currentNode.ordinal = currentNode.endIndex; else currentNode.ordinal = tagStart;
					if (preserveWhitespace && currentNode.GetText().Length == 0 && currentNode.ordinal > currentNode.endIndex)
					{
						bool blank = true;
						for (int k = currentNode.endIndex; blank && k < currentNode.ordinal; k++)
							if ((charClasses[textBuffer[k]] & 1) == 0) blank = false;
						string content = GetSpanText(currentNode.endIndex, currentNode.ordinal);
						if (blank) currentNode.SetText(content);
					}
					ElementNode parent = currentNode.GetParent();
					if (parent != null) { parent.AppendChild(currentNode); currentNode = parent; }
				}
				// A tag that fails the balance check against openElements throws 201. Each URI
				// declared in the closing scope is reported before the scope is popped.
				if (namespacesEnabled)
				{
					if (openElements.V() || !text.Equals(openElements.q())) throw new AuthException(201, "Unbalanced element tag: " + text);
					openElements.q(openElements.C() - 1);
					List<NamespaceDeclaration2> scope = namespaceScopes.GetCurrentScope();
					if (scope != null)
						for (int k = 0; k < scope.Count; k++) NotifyAttributeValue(scope[k].GetUri());
					namespaceScopes.PopScope();
				}
			}
			else NotifyEndTag("", keepPrefixes ? text : StripPrefix(text), text, c);
			tokenStart = position; rawStart = rawEnd;
		}

		private void HandleComment() { FlushText(0); NotifyComment(GetNameText()); rawStart = rawEnd; }

		/// <summary>
		/// Token text lies between "&lt;?" and "?&gt;". Pseudo-attributes are read from after its
		/// first space: "xml version='1.0' encoding='utf-8'" yields two pairs and sets
		/// declaredEncoding. They live in attributes only until the writer has been notified.
		/// </summary>
		private void HandleXmlDeclaration()
		{
			FlushText(0);
			string c; if (tokenStart < tokenEnd) c = GetTextBetween(tokenStart, tokenEnd); else c = "";
			int i = c.IndexOf(" ");
			if (i > -1)
			{
				string z = ByteUtils.V(c, i + 1); RegexReplacer ag = attributePattern.Match(z);
				if (ag.HasMatch()) do
				{
					string ah = ag.GetGroupValue(1), ai = ag.GetGroupValue(3);
					if (ByteUtils.S(ah, "encoding")) declaredEncoding = ai;
					if (collectAttributes) NotifyDeclarationAttribute(ah, ai); else attributes.Add(new AttributeNode(ah, "", "", ai));
				} while (ag.MoveNext());
			}
			NotifyXmlDeclaration(c); if (!collectAttributes) attributes.Clear(); rawStart = rawEnd; tokenStart = position;
		}

		private void HandleDocType() { FlushText(0); NotifyDocType(GetNameText()); rawStart = rawEnd; }

		/// <summary>
		/// c is the section name found between the brackets and i its content; only a section named
		/// EVDEFEN adds its content to the current node's text.
		/// </summary>
		private void HandleEvdefen()
		{
			string c = GetNameText(), i = ""; if (textEnd > textStart) i = GetContentText();
			NotifyEvdefenSection(c.Trim(), i);
			if (buildDomTree && c.Equals("EVDEFEN") && currentNode != null) currentNode.textContent += i;
			rawStart = rawEnd; textStart = position; tokenStart = position;
		}

		/// <summary>
		/// A start tag pushes its parsed name. An end tag pops the stack only when its text equals
		/// the top entry's path; a mismatch is parsed afresh, leaving the stack as it is. An empty
		/// stack makes Peek throw, which becomes error 201.
		/// </summary>
		private QualifiedName ResolveElementName(string c, bool i)
		{
			QualifiedName z = null;
			if (i) { z = ParseElementName(c); nameStack.Push(z); }
			else
			{
				try { z = nameStack.Peek(); }
				catch (Exception) { throw new AuthException(201, "Unbalanced element tag: " + c); }
				if (z.path.Equals(c)) nameStack.Pop(); else z = ParseElementName(c);
			}
			return z;
		}

		/// <summary>
		/// The prefix is split off only when a colon follows at least one character, so a leading
		/// colon leaves the name unprefixed and a lookup runs for the empty prefix.
		/// </summary>
		private QualifiedName ParseElementName(string c)
		{
			string i = c; int z = i.IndexOf(':'); string ag, ah, ai;
			if (z > 0) { ag = ByteUtils.V(i, z + 1); ah = ByteUtils.B(i, 0, z); }
			else { ag = i; ah = ""; }
			ai = LookupElementNamespace(ah);
			QualifiedName al = new QualifiedName(ah, ag, ai, c); return al;
		}

		/// <summary>
		/// An unknown prefix yields the URI "", either after reporting error 202 through OnResult
		/// or by throwing 202, depending on bit 2 of prefixFlags.
		/// </summary>
		private string LookupElementNamespace(string c)
		{
			NamespaceDeclaration2 i = namespaceScopes.FindDeclaration(c); string z, ag;
			if (i == null)
			{
				z = "Unknown element prefix (can't find namespace).";
				if (IsIgnoreBadElementPrefixes()) OnResult(202, z); else throw new AuthException(202, z);
				ag = "";
			}
			else ag = i.GetUri();
			return ag;
		}

		/// <summary>
		/// An unprefixed attribute gets "" without any lookup; an unknown prefix behaves like
		/// LookupElementNamespace, with error 203 and bit 1.
		/// </summary>
		private string LookupAttributeNamespace(string c)
		{
			NamespaceDeclaration2 i; string z, ag;
			if (c == null || c.Length == 0) ag = "";
			else
			{
				i = namespaceScopes.FindDeclaration(c);
				if (i == null)
				{
					z = "Unknown attribute prefix (can't find namespace).";
					if (IsIgnoreBadAttributePrefixes()) OnResult(203, z); else throw new AuthException(203, z);
					ag = "";
				}
				else ag = i.GetUri();
			}
			return ag;
		}

		private string StripPrefix(string c)
		{ int i = c.IndexOf(':'); string z; if (i > 0) z = ByteUtils.V(c, i + 1); else z = c; return z; }

		/// <summary>
		/// In text state with pending text that starts before rawStart, only the text before
		/// textStart is dropped, so the pending text survives. Otherwise the buffer is cut at
		/// rawStart, clamped to its length. Every offset then shifts down by the same amount and
		/// clamps at 0: with rawStart 10, tokenStart 14 and position 20, they become 4 and 10.
		/// </summary>
		private void CompactAndAppend(string c)
		{
			if (state == 0 && textStart < rawStart) { textBuffer.Remove(0, textStart); rawStart = textStart; }
			else if (rawStart > 0) textBuffer.Remove(0, rawStart < textBuffer.Length ? rawStart : textBuffer.Length);
			if (rawStart > 0)
			{
				tokenStart = tokenStart < rawStart ? 0 : tokenStart - rawStart; tokenEnd = tokenEnd < rawStart ? 0 : tokenEnd - rawStart;
				textStart = textStart < rawStart ? 0 : textStart - rawStart; textEnd = textEnd < rawStart ? 0 : textEnd - rawStart;
				rawEnd = rawEnd < rawStart ? 0 : rawEnd - rawStart; position = position < rawStart ? 0 : position - rawStart;
				entityStart = entityStart < rawStart ? 0 : entityStart - rawStart; entityEnd = entityEnd < rawStart ? 0 : entityEnd - rawStart;
				rawStart = 0;
			}
			textBuffer.Append(c);
		}

		/// <summary>
		/// The xml prefix is bound to its fixed namespace without a lookup; other prefixes,
		/// including none, go through LookupAttributeNamespace.
		/// </summary>
		private QualifiedName ParseAttributeName(string c)
		{
			string i = c, z = "", ag = ""; int ah = c.IndexOf(':');
			if (ah > 0)
			{
				ag = ByteUtils.B(c, 0, ah);
				if (ag.Equals("xml")) z = "http://www.w3.org/XML/1998/namespace";
				i = ByteUtils.V(c, ah + 1);
			}
			if (!ag.Equals("xml")) z = LookupAttributeNamespace(ag);
			QualifiedName ai = new QualifiedName(ag, i, z, c); return ai;
		}

		/// <summary>
		/// Once the chunk is scanned, any error recorded meanwhile is thrown unless
		/// checkPendingException is off.
		/// </summary>
		private void Process(int c) { Parse(c); if (checkPendingException) ThrowPendingError(); }

		/// <summary>
		/// Each state loop returns when position reaches end and keeps its state, so the next chunk
		/// resumes mid-token. States: 0 text, 14 entity in text, 2 and 1 tag opening and name, 3 to
		/// 7 attributes, 11 and 12 quoted values, 15 to 17 entities in values, 13, 29 and 18 end
		/// tags, 8 whitespace after markup, 21 the "&lt;?" form, 22 to 31 "&lt;!" forms.
		/// </summary>
		private void Parse(int end)
		{
			while (position != end)
			{
				char c = textBuffer[position++];
				switch (state)
				{
				// Whitespace after markup is reported as processing when '<' follows or whitespace
				// is not preserved; otherwise it stays as the start of text. The non-whitespace
				// character is reread in state 0.
				case 8:
					while ((charClasses[c] & 1) != 0) { if (position == end) return; c = textBuffer[position++]; }
					if (c == '<' || !preserveWhitespace) { rawEnd = position - 1; textEnd = position - 1; tokenStart = position - 1; FlushText(1); }
					state = 0; position--;
					break;
				// With keepNewlines, text is flushed at each newline through mode 3, which keeps
				// the trailing whitespace pending.
				case 0:
					while (state == 0)
					{
						if (c == '&' && !skipEntities) { textEnd = position - 1; entityStart = position; state = 14; }
						else if (c == '<') { rawEnd = position - 1; textEnd = position - 1; tokenStart = position; FlushText(2); state = 2; }
						else
						{
							if (c == '\n' && keepNewlines) { rawEnd = position; textEnd = position; FlushText(3); }
							if (position == end) return; c = textBuffer[position++];
						}
					}
					break;
				// The reference ends at the first character that is neither a name character nor
				// '#'. Text before '&' is flushed, then the resolved text is emitted. A terminator
				// other than ';' is reread as text: "a&amp;b" gives "a", then "&" when decoding is
				// on, then "b".
				case 14:
					while (state == 14)
					{
						if ((charClasses[c] & 4) == 0 && c != '#')
						{
							rawEnd = position; entityEnd = position - 1; FlushText(0);
							string text = ResolveEntity(c); textEnd = c == ';' ? position : position - 1; EmitEntityText(text);
							state = 0; if (c != ';') position--;
						}
						else { if (position == end) return; c = textBuffer[position++]; }
					}
					break;
				// Entity in an unquoted value: the literal run before '&', then the resolved text,
				// go into valueBuilder. After ';' a new literal run begins; any other terminator
				// is reread in state 7.
				case 15:
					while (state == 15)
					{
						if ((charClasses[c] & 4) == 0 && c != '#')
						{
							rawEnd = position; entityEnd = position - 1; string text = ResolveEntity(c);
							if (tokenEnd > tokenStart) valueBuilder.wb(GetTextBetween(tokenStart, tokenEnd));
							valueBuilder.wb(text); state = 7;
							if (c != ';') position--; else tokenStart = position;
						}
						else { if (position == end) return; c = textBuffer[position++]; }
					}
					break;
				// Same as state 15 for single-quoted values, returning to state 11.
				case 16:
					while (state == 16)
					{
						if ((charClasses[c] & 4) == 0 && c != '#')
						{
							rawEnd = position; entityEnd = position - 1; string text = ResolveEntity(c);
							valueBuilder.wb(GetTextBetween(tokenStart, tokenEnd)); valueBuilder.wb(text); state = 11;
							if (c != ';') position--; else tokenStart = position;
						}
						else { if (position == end) return; c = textBuffer[position++]; }
					}
					break;
				// Same as state 15 for double-quoted values, returning to state 12.
				case 17:
					while (state == 17)
					{
						if ((charClasses[c] & 4) == 0 && c != '#')
						{
							rawEnd = position; entityEnd = position - 1; string text = ResolveEntity(c);
							valueBuilder.wb(GetTextBetween(tokenStart, tokenEnd)); valueBuilder.wb(text); state = 12;
							if (c != ';') position--; else tokenStart = position;
						}
						else { if (position == end) return; c = textBuffer[position++]; }
					}
					break;
				// Runs until a '>' directly after '?'; the token starts after "<?" and excludes
				// "?>".
				case 21:
					while (state == 21)
					{
						if (c == '>' && textBuffer[position - 2] == '?') { rawEnd = position; tokenEnd = position - 2; HandleXmlDeclaration(); state = 8; }
						else { if (position == end) return; c = textBuffer[position++]; }
					}
					break;
				// A second '-' after "<!" opens a comment; anything else is handled as a
				// declaration in state 23.
				case 19:
					if (c == '-') { tokenStart = position; state = 20; } else state = 23;
					break;
				case 20:
					while (state == 20)
					{
						if (c == '-') state = 30;
						else { if (position == end) return; c = textBuffer[position++]; }
					}
					break;
				// Two dashes end the comment text; rawEnd already counts the '>' that state 31
				// expects.
				case 30:
					if (c == '-') { rawEnd = position + 1; tokenEnd = position - 2; HandleComment(); state = 31; }
					else state = 20;
					break;
				// In HTML-comment mode extra dashes and whitespace before '>' are skipped;
				// otherwise any character other than '>' throws 204.
				case 31:
					if (htmlComments && (c == '-' || char.IsWhiteSpace(c))) break;
					if (c != '>') throw new AuthException(204, "Invalid XML: extra characters in comment declaration.");
					textStart = position; state = 8;
					break;
				// "<![name[content]]>" ends in state 24, while a '>' right after ']' with no
				// second '[' ends the section with its name only. Both return to state 0 rather
				// than 8.
				case 25:
					while (state == 25)
					{
						if (c == '[') { state = 24; textStart = position; tokenEnd = position - 1; }
						else if (c == '>' && textBuffer[position - 2] == ']') { rawEnd = position; tokenEnd = position - 2; HandleEvdefen(); state = 0; }
						else { if (position == end) return; c = textBuffer[position++]; }
					}
					break;
				case 24:
					while (state == 24)
					{
						if (c == '>' && textBuffer[position - 2] == ']' && textBuffer[position - 3] == ']') { rawEnd = position; textEnd = position - 3; HandleEvdefen(); state = 0; }
						else { if (position == end) return; c = textBuffer[position++]; }
					}
					break;
				// Dispatch on the character after "<!": '[' bracket section, '-' comment, '>'
				// empty declaration, anything else a declaration such as a doctype.
				case 22:
					switch (c)
					{
					case '[': tokenStart = position; state = 25; break;
					case '-': state = 19; break;
					case '>': textStart = position; state = 8; break;
					default: state = 23; break;
					}
					break;
				// Scans to a '>' outside brackets and quotes. The token began after '!', so
				// "<!DOCTYPE html>" reports "DOCTYPE html". States 28, 26 and 27 skip bracketed
				// and quoted parts and then return here.
				case 23:
					while (state == 23)
					{
						switch (c)
						{
						case '>': rawEnd = position; tokenEnd = position - 1; HandleDocType(); state = 8; break;
						case '[': state = 28; break;
						case '"': state = 27; break;
						case '\'': state = 26; break;
						default: if (position == end) return; c = textBuffer[position++]; break;
						}
					}
					break;
				case 28:
					while (state == 28)
					{
						if (c == ']') state = 23;
						else { if (position == end) return; c = textBuffer[position++]; }
					}
					break;
				case 26:
					while (state == 26)
					{
						if (c == '\'') state = 23;
						else { if (position == end) return; c = textBuffer[position++]; }
					}
					break;
				case 27:
					while (state == 27)
					{
						if (c == '"') state = 23;
						else { if (position == end) return; c = textBuffer[position++]; }
					}
					break;
				// tagStart is the index of '<'. If the next character cannot start a tag, the '<'
				// is kept as text: "a < b" stays one text run.
				case 2:
					tagStart = position - 2;
					if ((charClasses[c] & 2) == 0 && c != '/' && c != '?' && c != '!') { textStart = position - 2; state = 0; position--; break; }
					state = 1; position--;
					break;
				// Name characters are consumed; the first other character decides the construct:
				// '!' and '?' declarations, '/' right after '<' an end tag. Otherwise the name
				// ends, and '>' closes a start tag while other characters lead to attributes.
				case 1:
					while (state == 1)
					{
						if ((charClasses[c] & 4) != 0) { if (position == end) return; c = textBuffer[position++]; continue; }
						rawEnd = position;
						if (c == '!') { tokenStart = position; FlushText(0); state = 22; }
						else if (c == '?') { tokenStart = position; FlushText(0); state = 21; }
						else if (c == '/' && textBuffer[position - 2] == '<') { state = 13; tokenStart = position; }
						else if (inScript) { textStart--; state = 0; position--; }
						else
						{
							tokenEnd = position - 1; EndElementName();
							if (c == '>')
							{
								textStart = position;
								if (textBuffer[position - 2] == '/') HandleEmptyElement(); else HandleStartTag(false);
								state = 8;
							}
							else state = 3;
						}
					}
					break;
				// Whitespace and '/' between attributes are skipped. At '>', a '/' just before it
				// makes the element empty; any other character starts an attribute name.
				case 3:
					while ((charClasses[c] & 1) != 0 || c == '/') { textStart = position; if (position == end) return; c = textBuffer[position++]; }
					if (c == '>')
					{
						rawEnd = position; textStart = position;
						if (textBuffer[position - 2] == '/') HandleEmptyElement(); else HandleStartTag(false);
						state = 8;
					}
					else { tokenStart = position - 1; state = 4; }
					break;
				// The name ends at whitespace, '=', '/' or '>'. Without '=', the value span is
				// empty, so "<input checked>" gives checked an empty value.
				case 4:
					while (state == 4)
					{
						bool isSpace = (charClasses[c] & 1) != 0, isEnd = c == '>', isEquals = c == '=', isSlash = c == '/';
						if (!isSpace && !isEnd && !isEquals && !isSlash) { if (position == end) return; c = textBuffer[position++]; continue; }
						tokenEnd = position - 1; EndAttributeName();
						if (isSpace) { state = 5; tokenStart = position; }
						else if (isEquals) state = 6;
						else
						{
							tokenEnd = position - 1; EndAttribute();
							if (isEnd)
							{
								textStart = position;
								if (textBuffer[position - 2] == '/') HandleEmptyElement(); else HandleStartTag(false);
								state = 8;
							}
							else state = 3;
						}
					}
					break;
				// After a name and whitespace, '=' introduces the value; any other character ends
				// the attribute without a value and starts the next name or closes the tag.
				case 5:
					while ((charClasses[c] & 1) != 0) { if (position == end) return; c = textBuffer[position++]; }
					tokenStart = position - 1;
					switch (c)
					{
					case '>':
						rawEnd = position; tokenEnd = position - 1; EndAttribute();
						if (textBuffer[position - 2] == '/') HandleEmptyElement(); else HandleStartTag(false);
						state = 8;
						break;
					case '=':
						state = 6;
						break;
					default:
						tokenEnd = position - 1; EndAttribute(); tokenStart = position - 1; state = 4;
						break;
					}
					break;
				// A '>' right after '=' throws 204 in namespace mode, otherwise it ends the
				// attribute with an empty value. Quotes start quoted values with the token after
				// the quote, and '&' starts a value that begins with an entity.
				case 6:
					while ((charClasses[c] & 1) != 0) { if (position == end) return; c = textBuffer[position++]; }
					switch (c)
					{
					case '>':
						if (namespacesEnabled) throw new AuthException(204, "Invalid XML markup.");
						rawEnd = position; tokenEnd = position - 1; EndAttribute();
						if (textBuffer[position - 2] == '/') HandleEmptyElement(); else HandleStartTag(false);
						state = 8;
						break;
					case '\'': state = 11; tokenStart = position; break;
					case '"': state = 12; tokenStart = position; break;
					case '&': state = 15; entityStart = position; hasEntityValue = true; valueBuilder.q(0); break;
					default: tokenStart = position - 1; state = 7; break;
					}
					break;
				// The value ends at whitespace or '>'; a '/' right before '>' is excluded and
				// makes the element empty: "<a b=c/>" gives b the value "c".
				case 7:
					while (state == 7)
					{
						bool isEnd = c == '>';
						if (c == '&')
						{
							if (!hasEntityValue) { hasEntityValue = true; valueBuilder.q(0); }
							tokenEnd = position - 1; state = 15; entityStart = position;
						}
						else if ((charClasses[c] & 1) != 0 || isEnd)
						{
							tokenEnd = position - 1; bool selfClosing = textBuffer[position - 2] == '/';
							if (isEnd && selfClosing) tokenEnd = position - 2;
							rawEnd = position; EndAttribute();
							if (isEnd)
							{
								textStart = position;
								if (selfClosing) HandleEmptyElement(); else HandleStartTag(false);
								state = 8;
							}
							else state = 3;
						}
						else { if (position == end) return; c = textBuffer[position++]; }
					}
					break;
				// Single-quoted value: runs to the next single quote, double quotes included;
				// entities branch to state 16.
				case 11:
					while (state == 11)
					{
						if (c == '&' && !skipEntities)
						{
							if (!hasEntityValue) { hasEntityValue = true; valueBuilder.q(0); }
							tokenEnd = position - 1; entityStart = position; state = 16;
						}
						else if (c == '\'') { tokenEnd = position - 1; EndAttribute(); state = 3; }
						else { if (position == end) return; c = textBuffer[position++]; }
					}
					break;
				// Double-quoted value: runs to the next double quote; entities branch to state 17.
				case 12:
					while (state == 12)
					{
						if (c == '&' && !skipEntities)
						{
							if (!hasEntityValue) { hasEntityValue = true; valueBuilder.q(0); }
							tokenEnd = position - 1; entityStart = position; state = 17;
						}
						else if (c == '"') { tokenEnd = position - 1; EndAttribute(); state = 3; }
						else { if (position == end) return; c = textBuffer[position++]; }
					}
					break;
				// If no name-start character follows "</", both characters are kept as text.
				// Otherwise the name is read, and its terminator is reread in state 29.
				case 13:
					if (textBuffer[position - 2] == '/' && (charClasses[c] & 2) == 0) { textStart--; state = 0; position--; break; }
					while ((charClasses[c] & 4) != 0) { if (position == end) return; c = textBuffer[position++]; }
					state = 29; tokenEnd = position - 1; position--;
					break;
				// Whitespace after the name is skipped. The first other character completes the
				// end tag; anything but '>' goes to state 18, which skips to '>'.
				case 29:
					if ((charClasses[c] & 1) == 0) { rawEnd = position; HandleEndTag(false); state = c != '>' ? 18 : 8; }
					break;
				// Extra content in an end tag throws 204 in namespace mode; otherwise it is
				// skipped up to '>', after which text resumes in state 0.
				case 18:
					if (namespacesEnabled) throw new AuthException(204, "Invalid XML markup.");
					if (c == '>') state = 0;
					break;
				default:
					break;
				}
			}
		}

		/// <summary>
		/// Runs before any per-instance change to the character flags, giving this parser its own
		/// array so charClassTable stays unchanged for other instances.
		/// </summary>
		private void EnsureOwnCharClasses()
		{ if (charClasses == charClassTable) { charClasses = new byte[charClassTable.Length]; ArrayUtils.g(charClassTable, 0, charClasses, 0, charClassTable.Length); } }

		/// <summary>
		/// Each Notify method forwards one event to the writer and does nothing without one.
		/// </summary>
		public void NotifyText(string c)
		{ if (writer != null) writer.WriteLine(c); }
		public void NotifyNamespaceDeclaration(string c, string i)
		{ if (writer != null) writer.WritePair(c, i); }
		public void NotifyAttributeValue(string c)
		{ if (writer != null) writer.WriteHeader(c); }
		public void NotifyProcessing(string c)
		{ if (writer != null) writer.WriteQuoted(c); }
		/// <summary>
		/// The decoded text goes to the writer in a one-element array, and that element, which the
		/// writer may replace, is written back into the builder, so ResolveEntity returns the
		/// writer's version.
		/// </summary>
		public void NotifyEntity(string c, SpecWriter i)
		{
			if (writer != null)
			{
				string[] z; string[] ag = new string[1]; ag[0] = i.P(); z = ag; writer.WriteValues(c, z); i.q(0);
				i.wb(z[0]);
			}
		}
		public void NotifyStartTag(string c, string i, string z, bool ag)
		{ if (writer != null) writer.WriteNamedField(c, i, z, ag); }
		public void NotifyEndTag(string c, string i, string z, bool ag)
		{ if (writer != null) writer.WriteField(c, i, z, ag); }
		/// <summary>
		/// Has no body: with collectAttributes on, attributes routed here are not kept.
		/// </summary>
		public void NotifyDeclarationAttribute(string c, string i)
		{ }
		public void NotifyXmlDeclaration(string c)
		{ if (writer != null) writer.WriteFooter(c); }
		public void NotifyComment(string c)
		{ if (writer != null) writer.WriteRaw(c); }
		public void NotifyEvdefenSection(string c, string i)
		{ if (writer != null) writer.WriteKeyValue(c, i); }
		public void NotifyDocType(string c)
		{ if (writer != null) writer.WriteComment(c); }
		/// <summary>
		/// Receives the non-fatal prefix errors 202 and 203 when the ignore flags are set, and
		/// passes them to the writer.
		/// </summary>
		public override void OnResult(int c, string i)
		{ if (writer != null) writer.OnResult(c, i); }
	}
}
