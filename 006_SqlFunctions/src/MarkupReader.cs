/*
 * Parses markup one character at a time: ProcessChar hands each character to Step, a state machine
 * keyed by the integer state field. Step gathers text, tag names, attribute names and values, and
 * entity names in separate TextBuilder buffers, and at each boundary it reports text, elements,
 * comments, declarations and sections through the Handle methods to an optional IMarkupHandler.
 * The state and all buffers survive between calls, so ParseString can take a document in pieces,
 * and Reset clears them between documents. Namespace prefixes resolve against ElementStack, a
 * stack of per-element scopes pushed in BeginElement and popped in EmitEndElement, and resolved
 * names are cached in NamespaceTable. With buildDom set, start tags create XmlElementNode objects
 * chained through CurrentNode, which SelectNode and TrySelectNode later walk by slash-separated
 * paths.
 */
using System;

namespace SqlFunctions
{
	internal sealed class MarkupReader:ReaderBase
	{
		/// <summary>
		/// A handler that is not an IMarkupHandler leaves markupHandler null, and then every Handle
		/// method does nothing. Initialize must run here because ResetState works on the buffers
		/// and lists it creates.
		/// </summary>
		public MarkupReader(Object handler, Object settings):base(settings)
		{
			if (handler is IMarkupHandler)
			{
				markupHandler = (IMarkupHandler) handler;
			}
			Initialize();
		}

		/// <summary>
		/// Each named option is tried in turn. When request.V() is true the current value is turned
		/// into the result string, so a bool comes back as "True" or "False". Otherwise the option
		/// is set from request.q() or request.J(). Names not matched here fall through to
		/// base.GetFeature.
		/// </summary>
		protected internal override string GetFeature(ConfigRequest request)
		{
			string result = "";
			if (request.J("IgnoreBadAttributePrefixes"))
			{
				if (request.V())
				{
					result = ("" + GetIgnoreBadAttributePrefixes());
				}
				else
				{
					SetIgnoreBadAttributePrefixes(request.q());
				}
			}
			else
			{
				if (request.J("IgnoreBadElementPrefixes"))
				{
					if (request.V())
					{
						result = ("" + GetIgnoreBadElementPrefixes());
					}
					else
					{
						SetIgnoreBadElementPrefixes(request.q());
					}
				}
				else
				{
					if (request.J("CacheContent"))
					{
						if (request.V())
						{
							result = ("" + IsCapturing());
						}
						else
						{
							SetCapture(request.q());
						}
					}
					else
					{
						if (request.J("HTMLComments"))
						{
							if (request.V())
							{
								result = ("" + htmlComments);
							}
							else
							{
								htmlComments = request.q();
							}
						}
						else
						{
							if (request.J("ResolveXPathOnSet"))
							{
								if (request.V())
								{
									result = ("" + resolveXPathOnSet);
								}
								else
								{
									resolveXPathOnSet = request.q();
								}
							}
							else
							{
								if (request.J("CustomNamespace"))
								{
									if (request.V())
									{
										// A declaration added through CustomNamespace cannot be
										// read back, so reading this option always gives an empty
										// string.
										result = "";
									}
									else
									{
										AddNamespace(request.J());
									}
								}
								else
								{
									if (request.J("PreserveWhitespace"))
									{
										if (request.V())
										{
											result = ("" + preserveWhitespace);
										}
										else
										{
											preserveWhitespace = request.q();
										}
									}
									else
									{
										if (request.J("ErrorOnEmptyAttr"))
										{
											if (request.V())
											{
												result = ("" + errorOnEmptyAttr);
											}
											else
											{
												errorOnEmptyAttr = request.q();
											}
										}
										else
										{
											// HasXPath is only answered when request.V() is false,
											// and its path comes from request.J(). With
											// request.V() true the request goes on down the chain
											// and, unless it also matches CheckPendingException,
											// reaches base.GetFeature.
											if (request.J("HasXPath") && !request.V())
											{
												result = ("" + HasXPathNode(request.J()));
											}
											else
											{
												if (request.J("CheckPendingException"))
												{
													if (request.V())
													{
														result = ("" + checkPendingException);
													}
													else
													{
														checkPendingException = request.q();
													}
												}
												else
												{
													result = base.GetFeature(request);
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
			return result;
		}
		/// <summary>
		/// An existing capture buffer is kept when enable is true, unlike SetCapture, which always
		/// replaces it and so drops text already captured.
		/// </summary>
		public void EnableCapture(bool enable)
		{
			if (enable && CaptureBuffer == null)
			{
				CaptureBuffer = new TextBuilder();
			}
			else
			{
				if (!enable)
				{
					CaptureBuffer = null;
				}
			}
		}

		/// <summary>
		/// The declaration is split at its first colon into prefix and URI. For example "x:urn:a"
		/// gives prefix "x" and URI "urn:a". A declaration without a colon is ignored.
		/// </summary>
		public void AddNamespace(string declaration)
		{
			int colon = declaration.IndexOf(":");
			if (colon > - 1)
			{
				var prefix = StringUtil.h(declaration, 0, colon);
				var namespaceUri = StringUtil.u(declaration, colon + 1);
				var namespaceDecl = new XmlNamespaceDecl(namespaceUri, prefix);
				if (trackNamespaces)
				{
					NamespaceDecls.Add(namespaceDecl);
				}
				// When LockHelper.m reports entries in NamespaceTable, only cached routes with
				// this prefix and an empty BaseAddress get the URI, and no scope entry is made.
				// Otherwise the declaration goes into the innermost ElementStack scope.
				if (LockHelper.m(NamespaceTable) > 0)
				{
					for (var keys = LockHelper.C(NamespaceTable); keys.MoveNext(); )
					{
						var key = (string) keys.Current;
						var route = (UrlRoute) LockHelper.E(NamespaceTable, key);
						if (route.Name.Equals(prefix) && route.BaseAddress.Equals(""))
						{
							route.BaseAddress = namespaceUri;
						}
					}
				}
				else
				{
					// Before any element has opened the stack is empty, so a root slot is pushed.
					// FindNamespace searches this slot last.
					if (ElementStack.GetCount() == 0)
					{
						ElementStack.Add(null);
					}
					var index = ElementStack.GetCount() - 1;
					var scope = (ObjectList) ElementStack.PeekAt(index);
					if (scope == null)
					{
						scope = new ObjectList();
						ElementStack.Overwrite(scope, index);
					}
					scope.Add(namespaceDecl);
				}
			}
		}

		/// <summary>
		/// Bit 1 holds the attribute flag and bit 2 the element flag. With the default value 3,
		/// setting attributes to false gives 3 &amp; ~1 = 2, which leaves the element flag on.
		/// </summary>
		public void SetIgnoreBadAttributePrefixes(bool value)
		{
			prefixFlags = value ? (prefixFlags | 1) : (prefixFlags & ~ 1);
		}

		public bool GetIgnoreBadAttributePrefixes()
		{
			var result = ((prefixFlags & 1) != 0);
			return result;
		}

		public void SetIgnoreBadElementPrefixes(bool value)
		{
			prefixFlags = value ? (prefixFlags | 2) : (prefixFlags & ~ 2);
		}

		public bool GetIgnoreBadElementPrefixes()
		{
			var result = ((prefixFlags & 2) != 0);
			return result;
		}

		public bool HasMirrorBuffer()
		{
			var result = (mirrorBuffer != null);
			return result;
		}

		/// <summary>
		/// The four TextBuilder buffers and four lists are created once here. ResetState only
		/// resets them afterwards.
		/// </summary>
		private void Initialize()
		{
			textBuffer = new TextBuilder();
			entityBuffer = new TextBuilder(16);
			tokenBuffer = new TextBuilder(16);
			entityValue = new TextBuilder(16);
			OpenElements = new ObjectList();
			ElementStack = new ObjectList();
			Attributes = new ObjectList();
			NamespaceDecls = new ObjectList();
			ResetState();
		}

		/// <summary>
		/// Returns parsing to plain text (state 0) with empty names, no open elements or scopes,
		/// and no tree. NamespaceTable is not touched, so names resolved during earlier documents
		/// stay cached.
		/// </summary>
		private void ResetState()
		{
			state = 0;
			previousChar = ' ';
			charBeforePrevious = ' ';
			inScript = false;
			textBuffer.h(0);
			entityBuffer.h(0);
			tokenBuffer.h(0);
			entityValue.h(0);
			elementName = "";
			attributeName = "";
			Position = 0;
			elementStart = 0;
			OpenElements.Clear();
			ElementStack.Clear();
			CurrentNode = null;
			ContextNode = null;
			Attributes.Clear();
			NamespaceDecls.Clear();
			defaultNamespace = emptyNamespace;
			if (CaptureBuffer != null)
			{
				CaptureBuffer.h(0);
			}
			if (mirrorBuffer != null)
			{
				mirrorBuffer.h(0);
			}
			D("utf-8");
		}

		/// <summary>
		/// These accessors index whatever list Attributes currently refers to. After a successful
		/// TrySelectNode that is the selected node's list, not the list being filled by the parser.
		/// </summary>
		internal int GetAttributeCount()
		{
			var count = Attributes.GetCount();
			return count;
		}

		internal string GetAttributeValue(int index)
		{
			var attribute = (XmlAttributeNode) Attributes.GetAt(index);
			var result = attribute.GetLocalName();
			return result;
		}

		internal string GetAttributeName(int index)
		{
			var attribute = (XmlAttributeNode) Attributes.GetAt(index);
			var result = attribute.GetValue();
			return result;
		}

		public void ParseText(string text)
		{
			ParseString(text);
		}

		public void Restart()
		{
			Reset();
		}

		/// <summary>
		/// A true value always installs a new buffer, so any text captured before is lost.
		/// </summary>
		public void SetCapture(bool capture)
		{
			CaptureBuffer = capture?new TextBuilder(65536):null;
		}

		public bool IsCapturing()
		{
			var result = (CaptureBuffer != null);
			return result;
		}

		internal void AddAttribute(string localName, string namespaceUri, string prefix, string value)
		{
			Attributes.Add(new XmlAttributeNode(localName, namespaceUri, prefix, value));
		}

		public int GetNamespaceCount()
		{
			var count = NamespaceDecls.GetCount();
			return count;
		}

		/// <summary>
		/// The value is stored in buildDom. namespaceAware is only ever switched on here and never
		/// back off.
		/// </summary>
		public void SetNamespaceAware(bool value)
		{
			buildDom = value;
			if (value)
			{
				namespaceAware = true;
			}
		}

		public int GetPosition()
		{
			var result = Position;
			return result;
		}

		/// <summary>
		/// Characters are pushed one at a time with no end-of-input step. Text still held in
		/// textBuffer when the string ends is not reported until a later boundary or Reset.
		/// </summary>
		public void ParseString(string text)
		{
			var length = text.Length;
			for (var index = 0; index < length; index++)
			{
				ProcessChar(text[index]);
			}
		}

		/// <summary>
		/// FlushText(0) runs before ResetState, so pending text still reaches the handler instead
		/// of being dropped.
		/// </summary>
		public void Reset()
		{
			FlushText(0);
			ResetState();
			xpath = "";
			n(null);
		}

		/// <summary>
		/// Offsets are counted in the characters ProcessChar appended to CaptureBuffer, the same
		/// count Position keeps.
		/// </summary>
		public string GetCapturedText(int start, int length)
		{
			var result = ByteConverter.t(CaptureBuffer, start, length);
			return result;
		}

		/// <summary>
		/// Stays empty until TrySelectNode sets ContextNode, and again after ResetState clears it.
		/// </summary>
		public string GetCurrentName()
		{
			string result;
			if (ContextNode == null)
			{
				result = "";
			}
			else
			{
				result = ContextNode.GetPrefix();
			}
			return result;
		}

		public string GetCurrentValue()
		{
			string result;
			if (ContextNode == null)
			{
				result = "";
			}
			else
			{
				result = ContextNode.TextBuffer.ToString();
			}
			return result;
		}

		/// <summary>
		/// Unlike TrySelectNode, this neither throws when no tree exists nor moves ContextNode.
		/// </summary>
		public bool HasXPathNode(string path)
		{
			bool result;
			if (path == null || path.Equals("") || path.Equals("."))
			{
				result = false;
			}
			else
			{
				if (CurrentNode == null)
				{
					result = false;
				}
				else
				{
					result = (this.SelectNode(path) != null);
				}
			}
			return result;
		}

		/// <summary>
		/// A leading '/' makes the path absolute and starts from CurrentNode. The outermost element
		/// keeps CurrentNode after its end tag, so CurrentNode is the root once parsing ends.
		/// Relative paths start from ContextNode when one has been selected.
		/// </summary>
		public XmlElementNode SelectNode(string path)
		{
			var absolute = false;
			if (path.StartsWith("/"))
			{
				absolute = true;
				path = StringUtil.u(path, 1);
			}
			XmlElementNode node = null;
			if (absolute || ContextNode == null)
			{
				node = CurrentNode;
			}
			else
			{
				node = ContextNode;
			}
			// The path is split on '/'. If nothing is left, for example when the path is just "/",
			// the start node itself is returned.
			var tokens = new StringTokenizer(path, "/");
			if (tokens.HasMoreTokens() && node != null)
			{
				node = node.Select(tokens, absolute);
			}
			var result = node;
			return result;
		}

		/// <summary>
		/// An empty path or "." is accepted without changing the selection. Any other path must
		/// select a node, or error 207 is thrown.
		/// </summary>
		public void ValidateXPath(string path)
		{
			if (path == null || path.Equals("") || path.Equals("."))
			{

			}
			else
			{
				var found = TrySelectNode(path);
				if (!found)
				{
					throw new ErrorFormatter(207,"Invalid XPath.");
				}
			}
		}

		/// <summary>
		/// Requires a built tree, or error 210 is thrown. On success ContextNode moves to the found
		/// node and the attribute and namespace lists are switched to that node's own lists.
		/// </summary>
		public bool TrySelectNode(string path)
		{
			bool result;
			if (path == null || path.Equals("") || path.Equals("."))
			{
				result = false;
			}
			else
			{
				if (CurrentNode == null)
				{
					throw new ErrorFormatter(210,"DOM tree unavailable (set BuildDOM to true and reparse).");
				}
				var node = this.SelectNode(path);
				if (node != null)
				{
					ContextNode = node;
					Attributes = ContextNode.Attributes;
					NamespaceDecls = ContextNode.Namespaces;
					// With resolveXPathOnSet true, the stored xpath is the node's own path from
					// GetPath rather than the path that was passed in.
					if (resolveXPathOnSet)
					{
						path = node.GetPath();
					}
					xpath = path;
				}
				result = (node != null);
			}
			return result;
		}

		public void SetPrefixFilter(string prefix)
		{
			prefixFilter = prefix;
		}

		/// <summary>
		/// Space, tab, line feed, carriage return and form feed count as whitespace, as does any
		/// character listed in extraWhitespaceChars.
		/// </summary>
		protected internal bool IsWhitespaceChar(char c)
		{
			var result = (c == ' ' || c == (char) 9 || c == (char) 10 || c == (char) 13 || c == (char) 12 || (extraWhitespaceChars.IndexOf(c) != - 1));
			return result;
		}

		protected internal bool IsNameChar(char c)
		{
			var result = (IsNameStartChar(c) || c == '-' || c == '.' || (c >= '0' && c <= '9') || c == (char) 183 || (c >= (char) 768 && c <= (char) 879) || (c >= (char) 8255 && c <= (char) 8256) || (extraNameChars.IndexOf(c) != - 1));
			return result;
		}

		/// <summary>
		/// The ranges follow XML name-start characters, limited to single UTF-16 code units. ':' is
		/// accepted, which lets prefixed names such as "x:a" reach the namespace code whole.
		/// </summary>
		protected internal bool IsNameStartChar(char c)
		{
			var result = (c == ':' || (c >= 'A' && c <= 'Z') || c == '_' || (c >= 'a' && c <= 'z') || (c >= (char) 192 && c <= (char) 214) || (c >= (char) 216 && c <= (char) 246) || (c >= (char) 248 && c <= (char) 767) || (c >= (char) 880 && c <= (char) 893) || (c >= (char) 895 && c <= (char) 8191) || (c >= (char) 8204 && c <= (char) 8205) || (c >= (char) 8304 && c <= (char) 8591) || (c >= (char) 11264 && c <= (char) 12271) || (c >= (char) 12289 && c <= (char) 55295) || (c >= (char) 63744 && c <= (char) 64975) || (c >= (char) 65008 && c <= (char) 65533));
			return result;
		}

		/// <summary>
		/// A null filter accepts every name. Otherwise a tag name must start with prefixFilter, or
		/// the whole tag is put back into the text. For example, with filter "x:" the input
		/// "&lt;y&gt;" becomes text.
		/// </summary>
		private bool MatchesPrefixFilter(TextBuilder name)
		{
			bool result;
			if (prefixFilter == null || name.ToString().StartsWith(prefixFilter))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		private void AppendChar(char c)
		{
			textBuffer.TO(c);
		}

		private void AppendText(string text)
		{
			textBuffer.TO(text);
		}

		/// <summary>
		/// The mode decides where buffered text goes. Mode 0 sends it all to HandleText, and mode 1
		/// sends it all to HandleProcessing. Mode 2 splits trailing whitespace off to
		/// HandleProcessing, and mode 3 holds it back in the buffer. Nothing happens when
		/// textBuffer.W() is 0.
		/// </summary>
		private void FlushText(int mode)
		{
			if (textBuffer.W() == 0)
			{

			}
			else
			{
				switch (mode)
				{
					case 0:
						var text = textBuffer.ToString();
						HandleText(text);
						if (buildDom && CurrentNode != null)
						{
							CurrentNode.TextBuffer.TO(text);
						}
						break;
					case 1:
						HandleProcessing(textBuffer.ToString());
						break;
					// Used before a tag. end counts down while IsWhitespaceChar accepts
					// ByteConverter.y(textBuffer, end - 1), so for "ab  " end stops at 2.
					case 2:
						var end = textBuffer.W();
						while (end > 0 && (IsWhitespaceChar(ByteConverter.y(textBuffer, end - 1))))
						{
							end--;
						}
						// Preserving whitespace sets end back to the full count, so everything
						// goes to HandleText and the HandleProcessing branch below is skipped.
						if (preserveWhitespace)
						{
							end = textBuffer.W();
						}
						if (end > 0)
						{
							text = ByteConverter.t(textBuffer, 0, end);
							HandleText(text);
							if (buildDom && CurrentNode != null)
							{
								CurrentNode.TextBuffer.TO(text);
							}
						}
						if (end < textBuffer.W())
						{
							HandleProcessing(ByteConverter.E(textBuffer, end));
						}
						break;
					// Used on each newline when splitLines is set. The text before the trailing
					// whitespace is reported now.
					case 3:
						end = textBuffer.W();
						while (end > 0 && (IsWhitespaceChar(ByteConverter.y(textBuffer, end - 1))))
						{
							end--;
						}
						if (end > 0)
						{
							text = ByteConverter.t(textBuffer, 0, end);
							HandleText(text);
							if (buildDom && CurrentNode != null)
							{
								CurrentNode.TextBuffer.TO(text);
							}
						}
						// textBuffer is rebuilt from the part from end onward, and the early
						// return skips the reset at the bottom, so that whitespace stays pending
						// and joins the next text.
						textBuffer = new TextBuilder(ByteConverter.E(textBuffer, end));
						return;
				}
				textBuffer.h(0);
			}
		}

		/// <summary>
		/// Turns the name in entityBuffer into entityValue and reports it through HandleEntity,
		/// which may replace it. Pending text is flushed first so that the entity's event comes
		/// after the text before it.
		/// </summary>
		private void ResolveEntity(char c)
		{
			FlushText(0);
			entityValue.h(0);
			var name = entityBuffer.ToString();
			// Only with buildDom are the five predefined names and numeric references turned into
			// characters. Without it every reference takes the raw fallback below.
			if (buildDom)
			{
				if (name.Equals("lt"))
				{
					entityValue.TO("<");
				}
				else
				{
					if (name.Equals("gt"))
					{
						entityValue.TO(">");
					}
					else
					{
						if (name.Equals("amp"))
						{
							entityValue.TO("&");
						}
						else
						{
							if (name.Equals("apos"))
							{
								entityValue.TO("'");
							}
							else
							{
								if (name.Equals("quot"))
								{
									entityValue.TO("\"");
								}
								else
								{
									if (name.StartsWith("#"))
									{
										// A reference that int.Parse rejects, such as "#12a", or a
										// code point that char.ConvertFromUtf32 refuses, throws
										// into the empty catch before anything is added.
										try
										{
											long ch;
											if (name.StartsWith("#x"))
											{
												ch = ByteConverter.R(ByteConverter.V(name, 2));
											}
											else
											{
												// A decimal reference above 65535 is written as a
												// surrogate pair. For example "#65" gives 'A'.
												ch = int.Parse(ByteConverter.V(name, 1));
											}
											entityValue.TO(ch > 0xFFFF ? char.ConvertFromUtf32((int) ch) : ((char) ch).ToString());
										}
										catch (System.Exception)
										{

										}
									}
								}
							}
						}
					}
				}
			}
			// Unknown or failed references are rebuilt as written: "&", the name, and ";" only if
			// that was the terminator. For example "&foo;" stays "&foo;".
			if (entityValue.W() == 0)
			{
				entityValue.TO('&');
				entityValue.TO(name);
				if (c == ';')
				{
					entityValue.TO(c);
				}
			}
			HandleEntity(name, entityValue);
			entityBuffer.h(0);
		}


		/// <summary>
		/// The tag name is taken from tokenBuffer and a namespace scope slot is pushed for every
		/// element, even when namespaces are off, so that each PopNamespaceScope in EmitEndElement
		/// has a matching push.
		/// </summary>
		private void BeginElement()
		{
			FlushText(0);
			elementName = tokenBuffer.ToString();
			tokenBuffer.h(0);
			attributeName = "";
			PushNamespaceScope();
			if (namespaceAware)
			{
				OpenElements.AddItem(elementName);
			}
		}

		private void EndAttributeName()
		{
			attributeName = tokenBuffer.ToString();
			tokenBuffer.h(0);
		}

		/// <summary>
		/// Runs when an attribute ends, with the name in attributeName and the value in
		/// tokenBuffer. In namespace mode an "xmlns" or "xmlns:p" attribute becomes a declaration
		/// in the current element's scope instead of an attribute. A bare "xmlns" gives prefix "".
		/// </summary>
		private void CompleteAttribute()
		{
			if (namespaceAware && attributeName.StartsWith("xmlns"))
			{
				var prefix = "";
				var colon = attributeName.IndexOf(':');
				if (colon > 0)
				{
					prefix = StringUtil.u(attributeName, colon + 1);
				}
				var namespaceUri = tokenBuffer.ToString();
				var namespaceDecl = new XmlNamespaceDecl(namespaceUri, prefix);
				if (prefix.Equals("xmlns"))
				{
					defaultNamespace = namespaceDecl;
				}
				if (trackNamespaces)
				{
					NamespaceDecls.Add(namespaceDecl);
				}
				AddNamespaceDecl(namespaceDecl);
				HandleNamespace(prefix, namespaceUri);
			}
			else
			{
				// If name resolution throws ErrorFormatter, the attribute is still kept under a
				// plain UrlRoute built from its raw name.
				UrlRoute route = null;
				try
				{
					route = ResolveAttributeName(attributeName);
				}
				catch (ErrorFormatter)
				{
					route = new UrlRoute(attributeName);
				}
				AddAttribute(route.RelativePath, route.BaseAddress, route.Name, tokenBuffer.ToString());
			}
			attributeName = "";
			tokenBuffer.h(0);
		}

		/// <summary>
		/// The name is copied into tokenBuffer because EmitEndElement reads the closing name from
		/// there.
		/// </summary>
		private void EmitEmptyElement()
		{
			tokenBuffer.h(0);
			tokenBuffer.TO(elementName);
			EmitStartElement(EmptyTag);
			EmitEndElement(EmptyTag);
		}

		/// <summary>
		/// Resolves the name only in namespace mode, reports the start tag, and with buildDom
		/// creates a child of CurrentNode that becomes the new CurrentNode.
		/// </summary>
		private void EmitStartElement(bool isEmpty)
		{
			UrlRoute route = null;
			if (namespaceAware)
			{
				route = ResolveElementName(elementName);
			}
			else
			{
				route = new UrlRoute(elementName);
			}
			// A six-character name that StringUtil.n matches against "SCRIPT" sets inScript, and
			// then HandleTagNameChar treats any further start tag as text.
			if (elementName.Length == 6 && StringUtil.n(elementName, "SCRIPT"))
			{
				inScript = true;
			}
			HandleStartElement(route.BaseAddress, route.RelativePath, elementName, isEmpty);
			if (buildDom)
			{
				// The new node takes over the current attribute and namespace lists. For that
				// reason fresh attribute and namespace lists are created right after.
				CurrentNode = new XmlElementNode(CurrentNode, route, Attributes, NamespaceDecls, elementStart, Position, this, LineNumber);
				NamespaceDecls = new ObjectList();
			}
			Attributes = new ObjectList();
			elementName = "";
		}

		/// <summary>
		/// Closes the element named in tokenBuffer: reports it, links the DOM node into its parent,
		/// checks nesting in namespace mode, then drops the element's namespace scope.
		/// </summary>
		private void EmitEndElement(bool isEmpty)
		{
			FlushText(0);
			var name = tokenBuffer.ToString();
			UrlRoute route = null;
			if (namespaceAware)
			{
				route = ResolveElementName(name);
			}
			else
			{
				route = new UrlRoute(name);
			}
			if (inScript && StringUtil.n(name, "SCRIPT"))
			{
				inScript = false;
			}
			this.HandleEndElement(route.BaseAddress, route.RelativePath, name, isEmpty);
			if (buildDom && CurrentNode != null)
			{
				CurrentNode.Flags = Position;
				if (isEmpty)
				{
					CurrentNode.Ordinal = CurrentNode.SourceColumn;
				}
				else
				{
					CurrentNode.Ordinal = elementStart;
				}
				// The outermost node has no parent, so CurrentNode stays on it. That is how
				// SelectNode later finds the root.
				if (CurrentNode.GetParent() != null)
				{
					CurrentNode.GetParent().AppendChild(CurrentNode);
					CurrentNode = CurrentNode.GetParent();
				}
			}
			if (namespaceAware)
			{
				// An end tag that does not match the last open start tag, or one with nothing
				// open, fails with error 201. For example "<a></b>" fails.
				if (OpenElements.IsEmpty() || !name.Equals(OpenElements.GetLast()))
				{
					throw new ErrorFormatter(201,"Unbalanced element tag: " + name);
				}
				OpenElements.SetSize(OpenElements.GetCount() - 1);
				// Each declaration made in the closing element's scope is reported to
				// HandleAttributeName with its URI before the scope is popped.
				var scope = (ObjectList) ElementStack.PeekAt(ElementStack.GetCount() - 1);
				if (scope != null)
				{
					for (var index = 0; index < scope.GetCount(); index++)
					{
						var namespaceDecl = (XmlNamespaceDecl) scope.PeekAt(index);
						HandleAttributeName(namespaceDecl.GetNamespaceUri());
					}
				}
			}
			PopNamespaceScope();
			// After the pop the default namespace is looked up again, so an inner xmlns no longer
			// applies outside its element.
			defaultNamespace = FindNamespace("");
			tokenBuffer.h(0);
		}

		private void EmitComment()
		{
			FlushText(0);
			HandleComment(tokenBuffer.ToString());
			tokenBuffer.h(0);
		}

		/// <summary>
		/// Handles "&lt;?...?&gt;". The text after the first space is matched against
		/// DeclarationPattern. For example "xml version=\"1.0\" encoding=\"utf-8\"" gives the pairs
		/// version/1.0 and encoding/utf-8, and an encoding value is also passed to D. The pairs are
		/// put in Attributes only for the handler call and cleared afterwards.
		/// </summary>
		private void EmitDeclaration()
		{
			FlushText(0);
			var declaration = tokenBuffer.ToString();
			var space = declaration.IndexOf(' ');
			if (space > - 1)
			{
				var pairs = StringUtil.u(declaration, space + 1);
				var parser = DeclarationPattern.h(pairs);
				if (parser.xs())
				{
					do
					{
						var key = parser.P(1);
						var value = parser.P(3);
						if (StringUtil.n(key, "encoding")) {
							D (value);
						}
						Attributes.Add(new XmlAttributeNode(key, "", "", value));
					}
					while (parser.xj());
				}
			}
			HandleXmlDeclaration(declaration);
			Attributes.Clear();
			tokenBuffer.h(0);
		}

		private void EmitDocType()
		{
			FlushText(0);
			HandleDocType(tokenBuffer.ToString());
			tokenBuffer.h(0);
		}

		/// <summary>
		/// The section name is trimmed for the handler, but it is added to the node text only when
		/// the untrimmed name is exactly "EVDEFEN".
		/// </summary>
		private void EmitSection()
		{
			HandleAttribute(tokenBuffer.ToString().Trim(), textBuffer.ToString());
			if (buildDom && tokenBuffer.ToString().Equals("EVDEFEN") && CurrentNode != null)
			{
				CurrentNode.TextBuffer.TO(textBuffer);
			}
			tokenBuffer.h(0);
			textBuffer.h(0);
		}

		/// <summary>
		/// Returns a cached route when one exists, but if the prefix now maps to a different URI,
		/// for example after a redeclaration, a route for that URI is fetched or created instead.
		/// </summary>
		private UrlRoute ResolveElementName(string qualifiedName)
		{
			var route = FindName(qualifiedName);
			if (route != null)
			{
				var namespaceUri = GetElementNamespace(route.Name);
				if (namespaceUri != route.BaseAddress)
				{
					route = this.GetOrAddName(qualifiedName, route.Name, route.RelativePath, namespaceUri);
				}
			}
			else
			{
                // Without a colon IndexOf gives -1, so localName is the whole name from index 0
                // and the prefix stays "". For example "a" resolves with the default namespace of
                // prefix "".
                var name = qualifiedName;
				var colon = name.IndexOf(':');
				var localName = StringUtil.u(name, colon+1);
                string prefix  ="";
				if (colon > 0) {
					prefix = StringUtil.h (name, 0, colon);
				}
				var namespaceUri = GetElementNamespace (prefix);
				route = this.GetOrAddName (qualifiedName, prefix, localName, namespaceUri);
			}
			var result = route;
			return result;
		}

		/// <summary>
		/// An unknown prefix throws error 202 unless the element ignore bit is set. In that case
		/// the error goes to q and the name gets an empty URI.
		/// </summary>
		private string GetElementNamespace(string prefix)
		{
			var namespaceDecl = FindNamespace(prefix);
			string namespaceUri;
			if (namespaceDecl == null)
			{
				var error = new ErrorFormatter(202,"Unknown element prefix (can't find namespace).");
				if (!GetIgnoreBadElementPrefixes())
				{
					throw error;
				}
				q(error);
				namespaceUri = "";
			}
			else
			{
				namespaceUri = namespaceDecl.GetNamespaceUri();
			}
			return namespaceUri;
		}

		/// <summary>
		/// An unprefixed attribute always gets an empty URI and never the default namespace.
		/// Unknown prefixes behave as for elements, but with error 203 and the attribute ignore
		/// bit.
		/// </summary>
		private string GetAttributeNamespace(string prefix)
		{
			XmlNamespaceDecl namespaceDecl;
		    string namespaceUri;
		    if (prefix != null && prefix.Length != 0)
			{
				namespaceDecl = FindNamespace(prefix);
				if (namespaceDecl == null)
				{
					var error = new ErrorFormatter(203,"Unknown attribute prefix (can't find namespace).");
					if (!GetIgnoreBadAttributePrefixes())
					{
						throw error;
					}
					q(error);
					namespaceUri = "";
				}
				else
				{
					namespaceUri = namespaceDecl.GetNamespaceUri();
				}
			}
			else
			{
				namespaceUri = "";
			}
			return namespaceUri;
		}

		private UrlRoute FindName(string qualifiedName)
		{
			var route = (UrlRoute) LockHelper.E(NamespaceTable, qualifiedName);
			return route;
		}

		/// <summary>
		/// Routes are stored under the qualified name plus ":" and the URI, and also under the bare
		/// qualified name when a URI exists. For example "x:a" in "urn:a" is stored as "x:a:urn:a"
		/// and as "x:a", so a later FindName("x:a") finds it.
		/// </summary>
		internal UrlRoute GetOrAddName(string qualifiedName, string prefix, string localName, string namespaceUri)
		{
			var key = qualifiedName;
			if (namespaceUri != null && namespaceUri.Length > 0)
			{
				key = key + ":" + namespaceUri;
			}
			var route = (UrlRoute) LockHelper.E(NamespaceTable, key);
			if (route == null)
			{
				route = new UrlRoute(prefix, localName, namespaceUri, qualifiedName);
				LockHelper.P(NamespaceTable, key, route);
				if (namespaceUri != null && namespaceUri.Length > 0)
				{
					LockHelper.P(NamespaceTable, qualifiedName, route);
				}
			}
			var result = route;
			return result;
		}

		/// <summary>
		/// A pop on an empty stack is ignored, so a stray end tag with namespaces off does not fail
		/// here.
		/// </summary>
		private void PopNamespaceScope()
		{
			if (ElementStack.GetCount() > 0)
			{
				ElementStack.SetSize(ElementStack.GetCount() - 1);
			}
		}

		private void PushNamespaceScope()
		{
			ElementStack.Add(null);
		}

		private void AddNamespaceDecl(XmlNamespaceDecl namespaceDecl)
		{
			var index = ElementStack.GetCount() - 1;
			var scope = (ObjectList) ElementStack.PeekAt(index);
			if (scope == null)
			{
				scope = new ObjectList();
				ElementStack.Overwrite(scope, index);
			}
			scope.Add(namespaceDecl);
		}

		/// <summary>
		/// Scopes are searched from the innermost outward, so an inner declaration hides an outer
		/// one with the same prefix. A null prefix is searched as "".
		/// </summary>
		private XmlNamespaceDecl FindNamespace(string prefix)
		{
			prefix = prefix == null?"":prefix;
			for (var level = ElementStack.GetCount() - 1; level >= 0; level--)
			{
				var scope = (ObjectList) ElementStack.PeekAt(level);
				if (scope != null)
				{
					for (var index = 0; index < scope.GetCount(); index++)
					{
						var namespaceDecl = (XmlNamespaceDecl) scope.PeekAt(index);
						if (prefix.Equals(namespaceDecl.GetPrefix()))
						{
							var result = namespaceDecl;
							return result;
						}
					}
				}
			}
			return null;
		}

		private UrlRoute ResolveAttributeName(string qualifiedName)
		{
			var route = FindName(qualifiedName);
			string namespaceUri;
			if (route != null)
			{
				namespaceUri = GetAttributeNamespace(route.Name);
				if (namespaceUri != route.BaseAddress)
				{
					route = this.GetOrAddName(qualifiedName, route.Name, route.RelativePath, namespaceUri);
				}
			}
			else
			{
				var localName = qualifiedName;
				var attributeUri = "";
                string prefix = "";
				var colon = qualifiedName.IndexOf(':');
				if (colon > 0)
				{
                    prefix = StringUtil.h(qualifiedName, 0, colon);
					// The "xml" prefix is bound to the fixed XML namespace without any
					// declaration. Every other prefix is looked up in the scopes.
					if (prefix.Equals("xml"))
					{
						attributeUri = "http://www.w3.org/XML/1998/namespace";
					}
					localName = StringUtil.u(qualifiedName, colon + 1);
				}
				if (attributeUri.Length == 0)
				{
					attributeUri = GetAttributeNamespace(prefix);
				}
				route = this.GetOrAddName(qualifiedName, prefix, localName, attributeUri);
			}
			var result = route;
			return result;
		}

		/// <summary>
		/// Each input character is captured and counted once, before state handling. Characters
		/// that Step reprocesses through recursion are not counted again. Position is the number of
		/// characters read so far, including this one.
		/// </summary>
		protected internal void ProcessChar(char c)
		{
			if (CaptureBuffer != null)
			{
				CaptureBuffer.TO(c);
			}
			if (this.mirrorBuffer != null)
			{
				this.mirrorBuffer.TO(c);
			}
			if (c == '\n')
			{
				LineNumber++;
			}
			Position++;
			Step(c);
		}

		/// <summary>
		/// A terminator that also starts the next construct is handled again by calling Step
		/// recursively and then returning. Since the inner call already updated previousChar, the
		/// return keeps the update at the end from happening twice.
		/// </summary>
		private void Step(char c)
		{
			switch (state)
			{
				case 0:
					HandleTextChar(c);
					break;
				case 1:
					if (!HandleTagNameChar(c))
					{
						return;
					}
					break;
				// State 2 follows "<". If the next character cannot start a tag, the "<" becomes
				// literal text and the character is handled as text. For example "a < b" stays
				// text.
				case 2:
					// elementStart points back at the "<". For "<a>", the "<" sets Position to 1
					// and the "a" sets it to 2, so elementStart is 0.
					elementStart = Position - 2;
					if (!(IsNameStartChar(c) || c == '/' || c == '?' || c == '!'))
					{
						AppendChar('<');
						state = 0;
						Step(c);
						return;
					}
					state = 1;
					if (!HandleTagNameChar(c))
					{
						return;
					}
					break;
				// State 3 is inside a start tag between attributes. A "/" is skipped here but
				// stays in previousChar, so a following ">" makes CloseStartTag emit an empty
				// element.
				case 3:
					if (IsWhitespaceChar(c) || c == '/')
					{
						break;
					}
					if (c == '>')
					{
						CloseStartTag();
						break;
					}
					tokenBuffer.TO(c);
					state = 4;
					break;
				// State 4 collects an attribute name up to whitespace, "=", "/" or ">".
				case 4:
					if (IsWhitespaceChar(c) || c == '>' || c == '=' || c == '/')
					{
						EndAttributeName();
						if (IsWhitespaceChar(c))
						{
							state = 5;
							break;
						}
						if (c != '=')
						{
							CompleteAttribute();
						}
						if (c == '>')
						{
							CloseStartTag();
							break;
						}
						// '=' leads to value parsing. '/' goes to state 3, and the attribute has
						// already been completed as a name without a value.
						state = c == '=' ? 6 : 3;
					}
					else
					{
						tokenBuffer.TO(c);
					}
					break;
				// State 5 follows whitespace after a name. A new name means the previous attribute
				// had no value, so that attribute is completed first.
				case 5:
					if (IsWhitespaceChar(c))
					{
						break;
					}
					switch (c)
					{
						case '>':
							CompleteAttribute();
							CloseStartTag();
							break;
						case '=':
							state = 6;
							break;
						default:
							CompleteAttribute();
							tokenBuffer.TO(c);
							state = 4;
							break;
					}
					break;
				// State 6 follows "=" and chooses the value form: single-quoted (11),
				// double-quoted (12), an entity that starts the unquoted value (15), or unquoted
				// (7). A ">" here is an error in namespace mode and an empty value otherwise.
				case 6:
					if (IsWhitespaceChar(c))
					{
						break;
					}
					switch (c)
					{
						case '>':
							if (namespaceAware)
							{
								throw new ErrorFormatter(204, "Invalid XML markup.");
							}
							CompleteAttribute();
							CloseStartTag();
							break;
						case '\'':
							state = 11;
							break;
						case '"':
							state = 12;
							break;
						case '&':
							entityBuffer.h(0);
							state = 15;
							break;
						default:
							tokenBuffer.TO(c);
							state = 7;
							break;
					}
					break;
				// State 7 is an unquoted value that ends at whitespace or ">". In "a=b/>" the "/"
				// has already been added to the value, so it is removed before completing, and the
				// element closes as empty.
				case 7:
					if (c == '&')
					{
						entityBuffer.h(0);
						state = 15;
					}
					else if (IsWhitespaceChar(c) || c == '>')
					{
						if (c == '>' && previousChar == '/')
						{
							tokenBuffer.h(tokenBuffer.W() - 1);
						}
						CompleteAttribute();
						if (c == '>')
						{
							CloseStartTag();
						}
						else
						{
							state = 3;
						}
					}
					else
					{
						tokenBuffer.TO(c);
					}
					break;
				// State 8 follows a tag. Whitespace collects in textBuffer. The first other
				// character sends that whitespace to HandleProcessing, unless whitespace is
				// preserved and the character is not "<"; in that case the whitespace stays and
				// joins the following text.
				case 8:
					if (IsWhitespaceChar(c))
					{
						AppendChar(c);
						break;
					}
					if (c == '<' || !preserveWhitespace)
					{
						FlushText(1);
					}
					state = 0;
					HandleTextChar(c);
					break;
				// States 11 and 12 collect quoted values until the matching quote. Whitespace and
				// ">" inside are kept as part of the value.
				case 11:
					switch (c)
					{
						case '&':
							entityBuffer.h(0);
							state = 16;
							break;
						case '\'':
							CompleteAttribute();
							state = 3;
							break;
						default:
							tokenBuffer.TO(c);
							break;
					}
					break;
				case 12:
					switch (c)
					{
						case '&':
							entityBuffer.h(0);
							state = 17;
							break;
						case '"':
							CompleteAttribute();
							state = 3;
							break;
						default:
							tokenBuffer.TO(c);
							break;
					}
					break;
				// State 13 collects an end tag name after "</". If the first character cannot
				// start a name, "</" is put back as text. Any other character that ends the name
				// moves to state 29 and is handled there.
				case 13:
					if (previousChar == '/' && !IsNameStartChar(c))
					{
						AppendText("</");
						state = 0;
						Step(c);
					}
					else if (IsNameChar(c))
					{
						tokenBuffer.TO(c);
					}
					else
					{
						state = 29;
						Step(c);
					}
					break;
				// State 14 collects an entity name found in text.
				case 14:
					if (IsNameChar(c) || c == '#')
					{
						entityBuffer.TO(c);
					}
					else
					{
						// When a mirror buffer exists, entities in text are not resolved. The '&',
						// name and terminator are appended as they stand, as in state 16.
						if (!HasMirrorBuffer())
						{
							ResolveEntity(c);
							AppendText(entityValue.ToString());
						}
						else
						{
							AppendChar('&');
							AppendText(entityBuffer.ToString());
							AppendChar(c);
							entityBuffer.h(0);
						}
						state = 0;
						// A terminator other than ';' belongs to the following content, so it is
						// reprocessed in the new state rather than consumed. For example "&amp<"
						// still opens a tag.
						if (c != ';')
						{
							Step(c);
							return;
						}
					}
					break;
				// States 15 to 17 resolve entities inside attribute values and return to the value
				// state they came from: 15 to 7, 16 to 11, 17 to 12.
				case 15:
					if (IsNameChar(c) || c == '#')
					{
						entityBuffer.TO(c);
					}
					else
					{
						ResolveEntity(c);
						tokenBuffer.TO(entityValue.ToString());
						state = 7;
						if (c != ';')
						{
							Step(c);
							return;
						}
					}
					break;
				case 16:
					if (IsNameChar(c) || c == '#')
					{
						entityBuffer.TO(c);
					}
					else
					{
						if (!HasMirrorBuffer())
						{
							ResolveEntity(c);
							tokenBuffer.TO(entityValue.ToString());
						}
						else
						{
							tokenBuffer.TO("&");
							tokenBuffer.TO(entityBuffer.ToString());
							tokenBuffer.TO(c);
							entityBuffer.h(0);
						}
						state = 11;
						if (c != ';')
						{
							Step(c);
							return;
						}
					}
					break;
				case 17:
					if (IsNameChar(c) || c == '#')
					{
						entityBuffer.TO(c);
					}
					else
					{
						ResolveEntity(c);
						tokenBuffer.TO(entityValue.ToString());
						state = 12;
						if (c != ';')
						{
							Step(c);
							return;
						}
					}
					break;
				// State 18 skips anything between an end tag's name and its ">". In namespace mode
				// anything there is an error.
				case 18:
					if (namespaceAware)
					{
						throw new ErrorFormatter(204, "Invalid XML markup.");
					}
					if (c == '>')
					{
						state = 0;
					}
					break;
				// States 19 and 20 follow "<!-". A second "-" starts the comment body in state 20,
				// and any other character moves to the DOCTYPE state 23 instead.
				case 19:
					if (c == '-')
					{
						tokenBuffer.h(0);
						state = 20;
					}
					else
					{
						state = 23;
						tokenBuffer.TO(c);
					}
					break;
				case 20:
					if (c == '-')
					{
						state = 30;
					}
					else
					{
						tokenBuffer.TO(c);
					}
					break;
				// State 21 collects "<?...", and the "?" added on the step before ">" is cut off
				// before EmitDeclaration.
				case 21:
					if (c == '>' && previousChar == '?')
					{
						if (tokenBuffer.W() > 0)
						{
							tokenBuffer.h(tokenBuffer.W() - 1);
						}
						EmitDeclaration();
						state = 8;
					}
					else
					{
						tokenBuffer.TO(c);
					}
					break;
				// State 22 follows "<!": "[" starts a section name (25), "-" may start a comment,
				// ">" ends an empty declaration, and anything else starts a DOCTYPE.
				case 22:
					if (c == '[')
					{
						state = 25;
					}
					else if (c == '-')
					{
						tokenBuffer.TO(c);
						state = 19;
					}
					else if (c == '>')
					{
						state = 8;
					}
					else
					{
						state = 23;
						tokenBuffer.TO(c);
					}
					break;
				// State 23 collects a DOCTYPE until ">". Inside quotes (26, 27) or a bracketed
				// subset (28), ">" does not end it.
				case 23:
					if (c == '>')
					{
						state = 8;
						EmitDocType();
						break;
					}
					if (c == '[')
					{
						state = 28;
					}
					else if (c == '"')
					{
						state = 27;
					}
					else if (c == '\'')
					{
						state = 26;
					}
					tokenBuffer.TO(c);
					break;
				// State 24 collects section content in textBuffer. For "<![CDATA[x]]>" the name
				// "CDATA" comes from state 25, the content reaches "x]]", and the closing ">" cuts
				// the two brackets before EmitSection. Text before "<!" was already flushed, so
				// textBuffer holds only the content.
				case 24:
					if (c == '>' && previousChar == ']' && charBeforePrevious == ']')
					{
						textBuffer.h(textBuffer.W() - 2);
						EmitSection();
						state = 0;
					}
					else
					{
						textBuffer.TO(c);
					}
					break;
				// State 25 collects a section name after "<![". A ">" right after "]" emits the
				// section with no content.
				case 25:
					if (c == '[')
					{
						state = 24;
					}
					else if (c == '>' && previousChar == ']')
					{
						tokenBuffer.h(tokenBuffer.W() - 1);
						EmitSection();
						state = 0;
					}
					else
					{
						tokenBuffer.TO(c);
					}
					break;
				case 26:
					if (c == '\'')
					{
						state = 23;
					}
					tokenBuffer.TO(c);
					break;
				case 27:
					if (c == '"')
					{
						state = 23;
					}
					tokenBuffer.TO(c);
					break;
				case 28:
					if (c == ']')
					{
						state = 23;
					}
					tokenBuffer.TO(c);
					break;
				// State 29 waits past whitespace after an end tag name. The tag is emitted only if
				// it passes the prefix filter; otherwise it is put back into the text.
				case 29:
					if (!IsWhitespaceChar(c))
					{
						if (!MatchesPrefixFilter(tokenBuffer))
						{
							AppendText("</");
							AppendText(tokenBuffer.ToString());
							state = 0;
							Step(c);
							return;
						}
						EmitEndElement(OpenTag);
						state = c != '>' ? 18 : 8;
					}
					break;
				// State 30 follows a "-" inside a comment. A second "-" ends the body, and
				// otherwise the held "-" and this character go back into the body. Without a
				// mirror buffer the comment is reported here, before its ">" is checked.
				case 30:
					if (c == '-')
					{
						if (!HasMirrorBuffer())
						{
							EmitComment();
						}
						state = 31;
					}
					else
					{
						tokenBuffer.TO(previousChar);
						tokenBuffer.TO(c);
						state = 20;
					}
					break;
				// After "--" only ">" may follow. In htmlComments mode, extra dashes and
				// whitespace are skipped first, so "-- >" and "--->" are accepted.
				case 31:
					if (htmlComments)
					{
						if (c == '-')
						{
							break;
						}
						if (char.IsWhiteSpace(c))
						{
							break;
						}
					}
					if (c != '>')
					{
						throw new ErrorFormatter(204, "Invalid XML: extra characters in comment declaration.");
					}
					if (HasMirrorBuffer())
					{
						EmitComment();
					}
					state = 8;
					break;
				default:
					break;
			}
			// These two fields let states 7, 13, 21, 24, 25, 30 and CloseStartTag look back at
			// earlier characters. For example "]]>" is found through both fields.
			charBeforePrevious = previousChar;
			previousChar = c;
			// When checkPendingException is on, base.t() runs after every character.
			if (checkPendingException)
			{
				base.t();
			}
		}

		/// <summary>
		/// Handles one character of plain text, also used by states 8 and 14 when they return to
		/// text.
		/// </summary>
		private void HandleTextChar(char c)
		{
			switch (c)
			{
				case '&':
					entityBuffer.h(0);
					state = 14;
					break;
				// Whitespace before a tag is split off by mode 2 and reported apart from the text.
				case '<':
					elementStart = Position - 1;
					FlushText(2);
					tokenBuffer.h(0);
					state = 2;
					break;
				// With splitLines on, every newline flushes the finished line, so handlers get
				// text line by line.
				case '\n':
					AppendChar(c);
					if (splitLines)
					{
						FlushText(3);
					}
					break;
				default:
					AppendChar(c);
					break;
			}
		}

		/// <summary>
		/// Returns false only when the tag was put back into the text and the character was already
		/// reprocessed. The caller then returns at once so that previousChar is not updated twice.
		/// </summary>
		private bool HandleTagNameChar(char c)
		{
			if (IsNameChar(c))
			{
				tokenBuffer.TO(c);
				return true;
			}
			if (c == '!')
			{
				tokenBuffer.h(0);
				FlushText(0);
				state = 22;
				return true;
			}
			if (c == '?')
			{
				tokenBuffer.h(0);
				FlushText(0);
				state = 21;
				return true;
			}
			// End tags are recognised before the inScript check, so "</script>" still reaches
			// EmitEndElement and clears inScript.
			if (c == '/' && previousChar == '<')
			{
				state = 13;
				return true;
			}
			if (inScript || !MatchesPrefixFilter(tokenBuffer))
			{
				AppendChar('<');
				AppendText(tokenBuffer.ToString());
				state = 0;
				Step(c);
				return false;
			}
			BeginElement();
			if (c == '>')
			{
				CloseStartTag();
			}
			else
			{
				state = 3;
			}
			return true;
		}

		/// <summary>
		/// previousChar is "/" for "&lt;a/&gt;" and for "&lt;a b='c'/&gt;", because state 3 skips
		/// the "/".
		/// </summary>
		private void CloseStartTag()
		{
			if (previousChar == '/')
			{
				EmitEmptyElement();
			}
			else
			{
				EmitStartElement(OpenTag);
			}
			state = 8;
		}

		/// <summary>
		/// Each Handle method forwards one event to markupHandler and does nothing when no handler
		/// was supplied.
		/// </summary>
		public void HandleText(string text)
		{
			if (markupHandler != null)
			{
				markupHandler.HM(text);
			}
		}

		public void HandleNamespace(string prefix, string namespaceUri)
		{
			if (markupHandler != null)
			{
				markupHandler.jj(prefix, namespaceUri);
			}
		}

		public void HandleAttributeName(string namespaceUri)
		{
			if (markupHandler != null)
			{
				markupHandler.HQ(namespaceUri);
			}
		}

		public void HandleProcessing(string text)
		{
			if (markupHandler != null)
			{
				markupHandler.HL(text);
			}
		}

		/// <summary>
		/// The handler gets the value in a one-element array and may replace it. value is then
		/// rebuilt from whatever the array holds, so callers read the handler's result.
		/// </summary>
		public void HandleEntity(string name, TextBuilder value)
		{
			if (markupHandler != null)
			{
				string[] resolved = new string[1];
				resolved[0] = value.ToString();
				markupHandler.jG(name, resolved);
				value.h(0);
				value.TO(resolved[0]);
			}
		}

		public void HandleStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (markupHandler != null)
			{
				markupHandler.A(namespaceUri, localName, qualifiedName, isEmpty);
			}
		}

		public void HandleEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (markupHandler != null)
			{
				markupHandler.L(namespaceUri, localName, qualifiedName, isEmpty);
			}
		}

		public void HandleXmlDeclaration(string text)
		{
			if (markupHandler != null)
			{
				markupHandler.Hb(text);
			}
		}

		public void HandleComment(string text)
		{
			if (markupHandler != null)
			{
				markupHandler.Hw(text);
			}
		}

		public void HandleAttribute(string name, string text)
		{
			if (markupHandler != null)
			{
				markupHandler.js(name, text);
			}
		}

		public void HandleDocType(string text)
		{
			if (markupHandler != null)
			{
				markupHandler.HA(text);
			}
		}

		/// <summary>
		/// Error codes and messages go to the handler. With no handler they are dropped here.
		/// </summary>
		public override void OnError(int code, string message)
		{
			if (markupHandler != null)
			{
				markupHandler.sZ(code, message);
			}
		}

		/// <summary>
		/// Named values for the isEmpty arguments of EmitStartElement and EmitEndElement.
		/// </summary>
		private static bool EmptyTag = true;

		private static bool OpenTag = false;

		/// <summary>
		/// Group 1 is the name and group 2 an optional opening quote. Group 3 is the value: up to
		/// the closing quote of the same kind, or a run of word characters when there is no quote.
		/// </summary>
		private static AlgorithmNamePattern DeclarationPattern = new AlgorithmNamePattern("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
		private XmlNamespaceDecl emptyNamespace = new XmlNamespaceDecl("", "");
		/// <summary>
		/// The current Step state. 0 is plain text, 8 follows a tag, and the other numbers are the
		/// tag, attribute, entity, comment and section states handled in Step.
		/// </summary>
		private int state = 0;
		private char previousChar = '\0';
		private char charBeforePrevious = '\0';
		private TextBuilder textBuffer = null;
		private TextBuilder entityBuffer = null;
		private TextBuilder tokenBuffer = null;
		private TextBuilder entityValue = null;
		private TextBuilder mirrorBuffer = null;
		protected internal TextBuilder CaptureBuffer = null;
		private string elementName = null;
		private string attributeName = null;
		private bool namespaceAware = false;
		private bool buildDom = false;
		private bool htmlComments = false;
		protected internal ObjectList OpenElements = null;
		/// <summary>
		/// Holds one slot per open element. A slot stays null until its element declares a
		/// namespace, and then it holds an ObjectList of XmlNamespaceDecl.
		/// </summary>
		protected internal ObjectList ElementStack = null;
		protected internal ObjectList NamespaceDecls = null;
		/// <summary>
		/// The cache of resolved routes used by FindName and GetOrAddName. ResetState does not
		/// clear it.
		/// </summary>
		protected internal ExtraInfoMap NamespaceTable = new ExtraInfoMap();
		private bool trackNamespaces = true;
		private string xpath = "";
		private bool resolveXPathOnSet = true;
		protected internal ObjectList Attributes = null;
		protected internal XmlElementNode CurrentNode = null;
		protected internal XmlElementNode ContextNode = null;
		private XmlNamespaceDecl defaultNamespace = null;
		private string extraNameChars = "";
		private string extraWhitespaceChars = "";
		/// <summary>
		/// 3 sets both bits, so by default unknown element and attribute prefixes go to q with an
		/// empty URI instead of throwing.
		/// </summary>
		private int prefixFlags = 3;
		private bool splitLines = true;
		private bool inScript = false;
		private bool preserveWhitespace = false;
		private bool errorOnEmptyAttr = false;
		/// <summary>
		/// Counts characters since the last ResetState. elementStart and the DOM node offsets are
		/// measured in the same count.
		/// </summary>
		internal int Position = 0;
		private int elementStart = 0;
		private IMarkupHandler markupHandler = null;
		private bool checkPendingException = true;
		internal int LineNumber = 1;
		internal int PendingDepth = 0;
		internal int LineStart = 0;
		internal string DefaultText = "string-data";
		internal string PendingText = "";
		private string prefixFilter = null;
	}
}
