/*
 * Parses JSON text fed in chunks through AppendText with a character-by-character state machine,
 * and sends whitespace runs, member names, scalar values and close markers to an optional
 * IMessageSink. With buildDom set, parsing grows a tree of PathNode objects that ResolveNode and
 * MoveToPath later walk by slash paths or by paths that PathWalker accepts. Without buildDom, a
 * StringStack of open member names in the context tracks where the parser is. Parse state lives in
 * position, tokenStart, parseState, containerStack and the ParseState context; Reset clears it,
 * and GetCompressionLevel calls Reset before a further document. Navigation needs a finished parse
 * with buildDom set, because MoveToPath throws when no tree exists.
 */
using System.Text;
using System.IO;
using System.Globalization;

using System;

namespace Asn1Codec {
	internal sealed class JsonDomNavigator : ScriptSession {
		public const int ErrorBaseCode = 10000;
		/// <summary>
		/// ParseNext throws ErrorInvalidJson for any markup it rejects, while navigation throws the
		/// literal codes 10233 and 10234, which equal ErrorInvalidXPath and ErrorDomUnavailable.
		/// </summary>
		public const int ErrorUnknownToken = 10231;
		public const int ErrorInvalidJson = 10232;
		public const int ErrorInvalidXPath = 10233;
		public const int ErrorDomUnavailable = 10234;
		public const int FlagsMask = 16;
		public const int KindNone = 0;
		public const int KindText = 1;
		public const int KindArray = 2;
		public const int KindObject = 3;
		public const int KindKeyValue = 4;
		public const int KindMax = 5;
		private const int PathStyleAuto = 0;
		private const int PathStyleXPath = 1;
		private const int PathStyleJsonPath = 2;
		/// <summary>
		/// ParseNext switches on these values as literal numbers: 4 expects a name or '}', 5 a
		/// value, 6 and 7 scan quoted names and strings, 8 and 9 numbers and bare literals, 10 the
		/// colon, 11 a comma or closing bracket, and 13 whatever follows the root; no case handles
		/// 2 or 3.
		/// </summary>
		private const int StateStart = 0;
		private const int StateRoot = 1;
		private const int StateReserved2 = 2;
		private const int StateReserved3 = 3;
		private const int StateObject = 4;
		private const int StateValue = 5;
		private const int StateName = 6;
		private const int StateString = 7;
		private const int StateNumber = 8;
		private const int StateLiteral = 9;
		private const int StateColon = 10;
		private const int StateAfterValue = 11;
		private const int StateEnd = 13;
		/// <summary>
		/// CharClasses yields one of these bits per character, so (num &amp; 5) &gt; 0 tests for
		/// space or delimiter, which ends a number or literal.
		/// </summary>
		private const int CharSpace = 1;
		private const int CharNumber = 2;
		private const int CharDelimiter = 4;
		private const int CharOther = 8;
		protected internal const int ValueNull = 0;
		protected internal const int ValueString = 1;
		protected internal const int ValueArray = 2;
		protected internal const int ValueObject = 3;
		/// <summary>
		/// FlushToken takes these codes as literals: 0 emits a value, 1 a whitespace run, 2 pushes
		/// a member name.
		/// </summary>
		private const int FlushValue = 0;
		private const int FlushSpace = 1;
		private const int FlushName = 2;
		private const string ObjectOpen = "{";
		private const string ObjectClose = "}";
		private const string ArrayOpen = "[";
		private const string ArrayClose = "]";
		private const string RootName = "json";
		/// <summary>
		/// Holds 2 for each open object and 3 for each open array; a closing bracket must pop the
		/// matching code, and an empty stack ends the document.
		/// </summary>
		private IntStack containerStack;
		/// <summary>
		/// During a DOM parse, the node for the member or element being read; OpenContainer creates
		/// it before its name or value, and CloseNode moves back to the parent, so a finished
		/// container parse leaves it on the top node named json.
		/// </summary>
		protected internal PathNode currentNode;
		/// <summary>
		/// Set only by a successful MoveToPath and cleared by Reset; the node getters return empty
		/// results while it is null.
		/// </summary>
		protected internal PathNode selectedNode;
		/// <summary>
		/// Index of the next character of context.Path to read; the scanning loops can move it over
		/// several characters in one ParseNext call.
		/// </summary>
		private int position;
		/// <summary>
		/// Both follow bits of decodeMode and only matter inside Unquote, which runs only when
		/// decodeMode is nonzero.
		/// </summary>
		private bool stripQuotes;
		private bool decodeEscapes;
		private bool buildDom;
		/// <summary>
		/// Set true by the constructor; when true, MoveToPath stores the matched node's own path in
		/// Title rather than the path string given.
		/// </summary>
		private bool useFullPath;
		/// <summary>
		/// Set when the first character after an optional byte order mark is '(', so that one ')'
		/// after the root value is accepted.
		/// </summary>
		private bool inParentheses;
		private bool allowTrailing;
		/// <summary>
		/// When true the whole input stays in context.Path so node offsets can slice it; when false
		/// AppendText drops text before the current token, and GetCurrentText returns empty text.
		/// </summary>
		private bool cacheContent;
		/// <summary>
		/// Shared parse state: Path is the input buffer, Session the name stack, Separator the last
		/// character handled, Index the escape countdown inside quotes, IsOpen a scalar root, Title
		/// the last matched path and Info the sink.
		/// </summary>
		private SessionKeyPacket.ParseState context;

		/// <summary>
		/// ac becomes the sink only when it is an IMessageSink; any other object leaves every Write
		/// method silent.
		/// </summary>
		public JsonDomNavigator(object ac, object ad) : base(ad) {
			this.context = new SessionKeyPacket.ParseState();
			containerStack = new IntStack();
			this.context.Session = null;
			currentNode = null;
			selectedNode = null;
			position = 0;
			parseState = 0;
			this.context.Path = null;
			this.context.Title = "";
			this.context.Index = 0;
			decodeMode = 0;
			stripQuotes = false;
			decodeEscapes = false;
			pathStyle = 0;
			buildDom = false;
			useFullPath = true;
			this.context.Separator = '\0';
			inParentheses = false;
			this.context.IsOpen = false;
			allowTrailing = false;
			this.context.IsHidden = false;
			this.context.IsLocked = false;
			cacheContent = true;
			this.context.IsSelected = false;
			this.context.IsChecked = false;
			this.useRawValues = false;
			this.context.Info = null;
			if (ac is IMessageSink) {
				this.context.Info = ac as IMessageSink;
			}

			Reset();
		}

		/// <summary>
		/// Clears everything tied to one parse, including the tree and the selection, but keeps the
		/// option flags, decodeMode and Title.
		/// </summary>
		private void Reset() {
			this.context.Separator = '\0';
			this.context.Index = 0;
			position = 0;
			parseState = 0;
			inParentheses = false;
			this.context.IsOpen = false;
			containerStack.Clear();
			this.context.Session = null;
			tokenStart = 1;
			this.context.Path = null;
			currentNode = null;
			selectedNode = null;
			SetStoreName("utf-8");
		}

		/// <summary>
		/// A full reset for a new document: Reset, then the last matched path is cleared and
		/// ReportError is called with null.
		/// </summary>
		public void GetCompressionLevel() {
			Reset();
			this.context.Title = "";
			ReportError(null);
		}

		public void GetSignerCertificate() {
			GetCompressionLevel();
		}

		/// <summary>
		/// For the CacheContent key, when ac.t() is true the current flag comes back as "True" or
		/// "False"; otherwise the flag is set from ac.u(). Any other key goes to the base class.
		/// </summary>
		protected internal override string ApplySetting(IConfigReader ac) {
			if (ac.X("CacheContent")) {
				if (ac.t()) {
					return "" + GetIncludeValues();
				}
				SetIncludeValues(ac.u());
			} else {
				return base.ApplySetting(ac);
			}
			return "";
		}

		public bool IsFlagSet() {
			return buildDom;
		}

		public void SetTreeMode(bool ac) {
			buildDom = ac;
		}

		public void SetIncludeValues(bool ac) {
			cacheContent = ac;
		}

		/// <summary>
		/// True only for mode 3 exactly, so modes 1 and 2 read false even though they strip quotes
		/// or decode escapes.
		/// </summary>
		public bool IsArrayMode() {
			return decodeMode == 3;
		}

		public void SetArrayMode(bool ac) {
			SetMode4(ac ? 3 : 0);
		}

		public int GetCompressionId() {
			return decodeMode;
		}

		/// <summary>
		/// Splits the mode into bits: 1 strips surrounding quotes but keeps escapes as written, 2
		/// decodes escapes but keeps quotes, 3 does both.
		/// </summary>
		public void SetMode4(int ac) {
			decodeMode = ac;
			stripQuotes = (decodeMode & 1) == 1;
			decodeEscapes = (decodeMode & 2) == 2;
		}

		public int IsIndenting() {
			return pathStyle;
		}

		public void SetDepth(int ac) {
			pathStyle = ac;
		}

		public bool GetOutputPath() {
			return allowTrailing;
		}

		public void SetPathMatched(bool ac) {
			allowTrailing = ac;
		}

		public bool GetLevel() {
			return this.context.IsHidden;
		}

		public void SetTrimValues(bool ac) {
			this.context.IsHidden = ac;
		}

		public bool GetBuffer() {
			return this.context.IsSelected;
		}

		public void SetOverwrite(bool ac) {
			this.context.IsSelected = ac;
		}

		public bool GetQuoteChar() {
			return this.context.IsLocked;
		}

		public void SetAllowNulls(bool ac) {
			this.context.IsLocked = ac;
		}

		public bool GetAlgorithm() {
			return this.context.IsChecked;
		}

		public void SetActive(bool ac) {
			this.context.IsChecked = ac;
		}

		public bool GetHeaders() {
			return this.useRawValues;
		}

		public void SetSkipRoot(bool ac) {
			this.useRawValues = ac;
		}

		public bool GetIncludeValues() {
			return cacheContent;
		}

		/// <summary>
		/// With a DOM, returns the kind code CloseNode stored on the selected node, or on
		/// currentNode when nothing is selected: 0 object, 1 array, 2 string, 3 number, 4 boolean,
		/// 5 null.
		/// </summary>
		public int GetPosition() {
			if (buildDom) {
				if (selectedNode != null) {
					return selectedNode.GetLevel();
				}

				if (currentNode != null) {
					return currentNode.GetLevel();
				}

				throw new OpmlException(10233, "Invalid XPath.");
			}

			return this.context.Session.GetMark();
		}

		public EntryList GetChildren() {
			return ((selectedNode == null) ? new EntryList() : selectedNode.CloneChildren()) as EntryList;
		}

		public string GetNodeText() {
			return (selectedNode == null) ? "" : selectedNode.GetName();
		}

		/// <summary>
		/// The name of the selected node's parent; empty with no selection or at the top node.
		/// </summary>
		public string GetNodeValue() {
			return (selectedNode == null || selectedNode.GetParent() == null) ? "" : selectedNode.GetParent().GetName();
		}

		public int GetNodeCount() {
			return (selectedNode != null) ? selectedNode.ReadChildCount() : 0;
		}

		/// <summary>
		/// Tests a path without changing the selection; an empty path, "." for slash paths, "@" for
		/// JSONPath, or no tree all give false.
		/// </summary>
		public bool HasNode(string ac) {
			bool ad = IsJsonPath(ac);
			if (ac != null && ac != "" && ac != (ad ? "@" : ".") && currentNode != null && ResolveNode(ac, ad) != null) {
				return true;
			}

			return false;
		}

		public string GetRawValue() {
			return this.context.Title;
		}

		/// <summary>
		/// Unlike TryMoveTo it does not check currentNode first, so without a tree MoveToPath
		/// throws 10234 before any 10233.
		/// </summary>
		public void RequireNode(string ac) {
			bool ad = IsJsonPath(ac);
			if (ac != null && ac != "" && ac != (ad ? "@" : ".") && !MoveToPath(ac, ad)) {
				throw new OpmlException(10233, "Invalid XPath.");
			}
		}

		public bool TryMoveTo(string ac) {
			bool ad = IsJsonPath(ac);
			if (ac != null && ac != "" && ac != (ad ? "@" : ".") && currentNode != null && MoveToPath(ac, ad)) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Always treats the path as slash-separated, whatever pathStyle is.
		/// </summary>
		public bool MoveTo(string ac) {
			return MoveToPath(ac, false);
		}

		/// <summary>
		/// Empty or self paths return false and change nothing; on a miss the selection and Title
		/// stay as they were, and on a hit both change.
		/// </summary>
		public bool MoveToPath(string ac, bool ad) {
			if (ac != null && ac != "" && ac != (ad ? "@" : ".")) {
				if (currentNode == null) {
					throw new OpmlException(10234, "DOM tree unavailable (set BuildDOM to true and reparse).");
				}

				PathNode node;
				if ((node = ResolveNode(ac, ad)) != null) {
					selectedNode = node;
					if (useFullPath) {
						this.context.Title = node.GetPath(ad);
					} else {
						this.context.Title = ac;
					}
				}

				return node != null;
			}

			return false;
		}

		public PathNode FindNode(string ac) {
			return ResolveNode(ac, false);
		}

		public PathNode ResolveNode(string ac, bool ad) {
			object value;
			if (ad) {
				PathWalker walker = new PathWalker();
				walker.SetPath(ac);
				// A path starting with "$", or no current selection, resolves from currentNode;
				// any other path is relative to selectedNode.
				bool num = ac.StartsWith("$") || selectedNode == null;
				value = currentNode;
				if (!num) {
					value = selectedNode;
				}

				// When walker.HasNext() is false, the start node itself is returned.
				if (walker.HasNext() && value as PathNode != null) {
					value = (value as PathNode).ResolveQuery(walker);
				}
			} else {
				// A leading "/" or no selection starts at currentNode, and num2 also tells
				// ResolvePath the path is absolute; IsLocked is passed through unchanged.
				bool num2 = ac.StartsWith("/") || selectedNode == null;
				LineReader2 reader = new LineReader2(ac, "/");
				value = currentNode;
				if (!num2) {
					value = selectedNode;
				}

				if (reader.O() && (PathNode) value != null) {
					value = (value as PathNode).ResolvePath(reader, num2, this.context.IsLocked);
				}
			}

			return value as PathNode;
		}

		/// <summary>
		/// Slices raw input from the node's Index to Marker3, the position when CloseNode ran;
		/// needs cacheContent, since otherwise earlier text may be gone from the buffer.
		/// </summary>
		public string GetCurrentText() {
			return (selectedNode != null && cacheContent) ? SliceText(selectedNode.Index, selectedNode.Marker3) : "";
		}

		public string SliceText(int ac, int ad) {
			return PemEncodingHelper.SubstringRange(this.context.Path, ac, ad);
		}

		/// <summary>
		/// Scalars collect their text in Text through FlushToken; a node with empty Text, when
		/// useRawValues and cacheContent are set and BaseIndex lies past Index, returns raw source
		/// from BaseIndex, the value start recorded in state 5, to Marker3.
		/// </summary>
		public string GetTrailingText() {
			if (selectedNode == null) {
				return "";
			}

			if (this.useRawValues && cacheContent && selectedNode.Text.Length <= 0 && selectedNode.BaseIndex > selectedNode.Index) {
				return PemEncodingHelper.SubstringRange(this.context.Path, selectedNode.BaseIndex, selectedNode.Marker3);
			}

			return selectedNode.Text.ToText();
		}

		public StringStack GetJsonPath() {
			return this.context.Session;
		}

		/// <summary>
		/// Without cacheContent, only text from tokenStart - 1 on is kept, tokenStart becomes 1 and
		/// position the end of the kept part. Example: 100 buffered characters, tokenStart 96, a
		/// 10-character chunk: 5 characters kept from index 95, position 5, loop runs to 15.
		/// </summary>
		public void AppendText(string ac) {
			if (this.context.Path == null) {
				this.context.Path = ac;
			} else if (cacheContent) {
				this.context.Path = this.context.Path + ac;
			} else {
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append(PemEncodingHelper.SubstringFrom(this.context.Path, tokenStart - 1));
				tokenStart = 1;
				position = stringBuilder.Length;
				stringBuilder.Append(ac);
				this.context.Path = stringBuilder.ToString();
			}

			int num;
			// ParseNext can consume several characters per call, so the loop tests position; a
			// chunk ending inside a token leaves the state to carry on with the next chunk.
			for (num = position + ac.Length; position < num; ParseNext()) {
			}
		}

		private void ParseNext() {
			char c = this.context.Path[position];
			// Characters from U+0080 up count as class 8, like any unexpected ASCII character.
			int num = (c >= '\u0080') ? 8 : CharClasses[c];
			position++;
			if (parseState == 0) {
				if (c == '\ufeff') {
					this.context.Separator = c;
					return;
				}

				parseState = 1;
				if (c == '(') {
					inParentheses = true;
					tokenStart = position;
					this.context.Separator = c;
					return;
				}
			}

			switch (parseState) {
			// Root: the whitespace before the first token goes to the sink, then '{' or '[' opens
			// a container; anything else is a scalar root, which sets IsOpen and ends in state 13
			// once read.
			case 1:
				while (num == 1) {
					if (position >= this.context.Path.Length) {
						return;
					}

					c = this.context.Path[position++];
					num = (c >= '\u0080') ? 8 : CharClasses[c];
				}

				FlushToken(1);
				switch (c) {
				case '{':
					OpenContainer(true, 2);
					break;
				case '[':
					OpenContainer(true, 3);
					break;
				default:
					this.context.IsOpen = true;
					tokenStart = position - 1;
					if (c == '"') {
						parseState = 7;
					} else if (num == 2) {
						// At the buffer end position goes one past it so CurrentToken takes in the
						// last digit, then it is clamped back after the flush.
						while (num == 2) {
							if (position >= this.context.Path.Length) {
								position++;
								break;
							}

							c = this.context.Path[position++];
							num = (c >= '\u0080') ? 8 : CharClasses[c];
						}

						FlushToken(0);
						if (position > this.context.Path.Length) {
							position = this.context.Path.Length;
						}
						parseState = 13;
						return;
					} else {
						while (num != 1) {
							if (position >= this.context.Path.Length) {
								position++;
								break;
							}

							c = this.context.Path[position++];
							num = (c >= '\u0080') ? 8 : CharClasses[c];
						}

						// Root literals must match true, false or null exactly, case included,
						// whereas state 9 compares without case.
						string input = CurrentToken();
						if (input == "true" || input == "false" || input == "null") {
							FlushToken(0);
							if (position > this.context.Path.Length) {
								position = this.context.Path.Length;
							}
							parseState = 13;
						} else {
							throw new OpmlException(ErrorInvalidJson, "Invalid JSON markup.");
						}
					}
					break;
				}
				break;
			// After '{' or a comma in an object, a quote starts a member name; '}' switches to
			// state 11 and is read again there, which closes an empty object.
			case 4:
				while (num == 1) {
					if (position >= this.context.Path.Length) {
						return;
					}

					c = this.context.Path[position++];
					num = (c >= '\u0080') ? 8 : CharClasses[c];
				}

				// Index counts escaped characters still to skip inside quotes, so it must start at
				// zero for each name or string.
				this.context.Index = 0;
				FlushToken(1);
				switch (c) {
				case '}':
					parseState = 11;
					position--;
					ParseNext();
					break;
				case '"':
					parseState = 6;
					break;
				default:
					throw new OpmlException(ErrorInvalidJson, "Invalid JSON markup.");
				}
				break;
			case 5:
				while (num == 1) {
					if (position >= this.context.Path.Length) {
						return;
					}

					c = this.context.Path[position++];
					num = (c >= '\u0080') ? 8 : CharClasses[c];
				}

				this.context.Index = 0;
				FlushToken(1);
				// Steps tokenStart back onto the value's first character, so a string token
				// includes its opening quote; the DOM node keeps that offset as BaseIndex.
				tokenStart--;
				if (buildDom) {
					currentNode.BaseIndex = tokenStart;
				}

				// Number characters start a number, a quote a string, '{' or '[' a nested
				// container, ']' closes an empty array via state 11, and anything else is read as
				// a bare literal for state 9 to check.
				if (num == 2) {
					parseState = 8;
				} else {
					switch (c) {
					case '"':
						parseState = 7;
						break;
					case '{':
						OpenContainer(true, 2);
						break;
					case '[':
						OpenContainer(true, 3);
						break;
					case ']':
						parseState = 11;
						position--;
						ParseNext();
						break;
					default:
						parseState = 9;
						break;
					}
				}
				break;
			case 10:
				while (num == 1) {
					if (position >= this.context.Path.Length) {
						return;
					}

					c = this.context.Path[position++];
					num = (c >= '\u0080') ? 8 : CharClasses[c];
				}

				FlushToken(1);
				if (c == ':') {
					parseState = 5;
				} else {
					throw new OpmlException(ErrorInvalidJson, "Invalid JSON markup.");
				}
				break;
			// After a value, a comma opens the next member or element slot in the container on top
			// of containerStack without pushing it again.
			case 11:
				while (num == 1) {
					if (position >= this.context.Path.Length) {
						return;
					}

					c = this.context.Path[position++];
					num = (c >= '\u0080') ? 8 : CharClasses[c];
				}

				FlushToken(1);
				switch (c) {
				case ',':
					OpenContainer(false, containerStack.Peek());
					break;
				case '}': {
					if (containerStack.Pop() != 2) {
						throw new OpmlException(ErrorInvalidJson, "Invalid JSON markup.");
					}

					// A previous character of '{' or a comma means OpenContainer made a node for a
					// member that never came; stepping up leaves that node unattached.
					if (buildDom && (this.context.Separator == '{' || this.context.Separator == ',')) {
						currentNode = currentNode.GetParent();
					}

					// In hidden mode the name stack also holds '{' and '[' markers: PopName("}")
					// drops the object's marker, and if the new top is a member name rather than
					// '[', that name is marked 0 and popped because the object was its value.
					if (this.context.IsHidden) {
						PopName("}");
						if (buildDom) {
							CloseNode(0);
						} else {
							string top = this.context.Session.Peek();
							if (top != "[") {
								this.context.Session.SetMark(0);
								PopName(top);
							}
						}
					} else {
						CloseNode(0);
					}

					if (containerStack.Count() == 0) {
						parseState = 13;
					}
					break;
				}
				case ']': {
					if (containerStack.Pop() != 3) {
						throw new OpmlException(ErrorInvalidJson, "Invalid JSON markup.");
					}

					// An empty array still holds the slot opened with it; outside hidden mode that
					// empty name is popped, and with a DOM the placeholder node is dropped.
					if (this.context.Separator == '[') {
						if (!this.context.IsHidden) {
							PopName("");
						}

						if (buildDom) {
							currentNode = currentNode.GetParent();
						}
					}

					if (this.context.IsHidden) {
						PopName("]");
						if (buildDom) {
							CloseNode(1);
						} else {
							string top = this.context.Session.Peek();
							if (top != "[") {
								if (this.context.IsSelected && this.context.Separator == '"') {
									this.context.Session.IncrementTopCount();
								}

								this.context.Session.SetMark(1);
								PopName(top);
							}
						}
					} else {
						CloseNode(1);
					}

					if (containerStack.Count() == 0) {
						parseState = 13;
					}
					break;
				}
				default:
					throw new OpmlException(ErrorInvalidJson, "Invalid JSON markup.");
				}
				break;
			// Scans up to the first unescaped quote: a backslash sets Index to 1 so the next
			// character is skipped, and a 'u' there sets it to 4 so the hex digits are skipped
			// too, so \" never ends the name.
			case 6:
				while (true) {
					if (this.context.Index == 0) {
						if (c == '\\') {
							this.context.Index = 1;
						} else if (c == '"') {
							if (currentNode != null) {
								// Mode 0 stores the raw text between the quotes; other modes pass
								// it through Unquote.
								currentNode.SetName((decodeMode == 0) ? CurrentToken() : Unquote(this.context.Path, tokenStart, position - 1));
							}

							FlushToken(2);
							parseState = 10;
							break;
						}
					} else {
						this.context.Index--;
						if (c == 'u') {
							this.context.Index = 4;
						}
					}

					if (position >= this.context.Path.Length) {
						return;
					}

					c = this.context.Path[position++];
				}
				break;
			// Same escape scan as names; position is bumped before the flush so the token runs
			// from the opening quote through the closing one, then stepped back so state 11 starts
			// right after the string.
			case 7:
				while (true) {
					if (this.context.Index == 0) {
						if (c == '\\') {
							this.context.Index = 1;
						} else if (c == '"') {
							position++;
							FlushToken(0);
							// A scalar root string ends the document here.
							if (this.context.IsOpen) {
								position--;
								parseState = 13;
								return;
							}

							// In hidden mode without a DOM, values directly inside an array have
							// no name to pop; with IsSelected the array's element count rises
							// instead.
							if (this.context.IsHidden && !buildDom && this.context.Session.Peek() == "[") {
								if (this.context.IsSelected) {
									this.context.Session.IncrementTopCount();
								}

								PopName("");
							} else {
								CloseNode(2);
							}

							parseState = 11;
							position--;
							tokenStart = position;
							break;
						}
					} else {
						this.context.Index--;
						if (c == 'u') {
							this.context.Index = 4;
						}
					}

					if (position >= this.context.Path.Length) {
						return;
					}

					c = this.context.Path[position++];
				}
				break;
			// A space or delimiter ends the number: it is flushed without the terminator, closed
			// as kind 3, and position steps back so state 11 reads the terminator; any character
			// that is neither ends in an error.
			case 8:
				if ((num & 5) > 0) {
					FlushToken(0);
					if (this.context.IsHidden && !buildDom && this.context.Session.Peek() == "[") {
						if (this.context.IsSelected) {
							this.context.Session.IncrementTopCount();
						}

						PopName("");
					} else {
						CloseNode(3);
					}

					parseState = 11;
					position--;
					tokenStart = position;
				} else if (num == 2) {
					do {
						if (position >= this.context.Path.Length) {
							return;
						}

						c = this.context.Path[position++];
						num = (c >= '\u0080') ? 8 : CharClasses[c];
					} while (num == 2);
					// Steps back onto the first non-number character so the next call judges it in
					// this state.
					position--;
				} else {
					throw new OpmlException(ErrorInvalidJson, "Invalid JSON markup.");
				}
				break;
			case 9:
				if ((num & 5) > 0) {
					string token = CurrentToken();
					int kind = 0;
					// true and false close as kind 4 and null as kind 5, compared without regard
					// to case.
					if (PemEncodingHelper.EqualsIgnoreCase(token, "true") || PemEncodingHelper.EqualsIgnoreCase(token, "false")) {
						kind = 4;
					} else if (PemEncodingHelper.EqualsIgnoreCase(token, "null")) {
						kind = 5;
					} else {
						throw new OpmlException(ErrorInvalidJson, "Invalid JSON markup.");
					}

					FlushToken(0);
					if (this.context.IsHidden && !buildDom && this.context.Session.Peek() == "[") {
						if (this.context.IsSelected) {
							this.context.Session.IncrementTopCount();
						}

						PopName("");
					} else {
						CloseNode(kind);
					}

					parseState = 11;
					position--;
					tokenStart = position;
				} else if (position - tokenStart - 1 >= 5) {
					throw new OpmlException(ErrorInvalidJson, "Invalid JSON markup.");
				}
				break;
			// After the root only whitespace is allowed, plus one ')' closing a leading '(',
			// unless allowTrailing is set.
			case 13:
				if (inParentheses && c == ')') {
					inParentheses = false;
				} else if (!allowTrailing && num != 1) {
					throw new OpmlException(ErrorInvalidJson, "Invalid JSON markup.");
				}
				break;
			}

			// Separator keeps the last character handled; the early returns above skip this, so a
			// chunk ending in whitespace leaves the earlier character in place for the
			// empty-container checks.
			this.context.Separator = c;
		}

		/// <summary>
		/// Linear search over [ag, ah); returns -1 when the character is absent or the range is
		/// empty.
		/// </summary>
		private int IndexOfChar(char ac, string ad, int ag, int ah) {
			int i = ag;
			while (i < ah) {
				if (ac == ad[i]) {
					return i;
				}

				i++;
			}

			return -1;
		}

		/// <summary>
		/// Returns the text in [ad, ag), first trimming one quote at each end when stripQuotes is
		/// set; unknown escapes stay as backslash plus character, and a trailing lone backslash is
		/// kept.
		/// </summary>
		private string Unquote(string ac, int ad, int ag) {
			if (stripQuotes && ad < ag && ac[ad] == '"') {
				ad++;
			}

			if (stripQuotes && ad < ag && ac[ag - 1] == '"') {
				ag--;
			}

			if (ag - ad < 1) {
				return "";
			}

			if (!decodeEscapes) {
				return PemEncodingHelper.SubstringRange(ac, ad, ag);
			}

			int num = IndexOfChar('\\', ac, ad, ag);
			if (num < 0) {
				return PemEncodingHelper.SubstringRange(ac, ad, ag);
			}

			TextBuilder2 val = new TextBuilder2();
			do {
				if (ad < num) {
					val.Append(PemEncodingHelper.SubstringRange(ac, ad, num));
				}

				// num moves onto the escape letter and ad just past it, where copying resumes.
				num++;
				ad = num + 1;
				if (num >= ag) {
					val.Append('\\');
					break;
				}

				char c = ac[num];
				switch (c) {
				case '"':
				case '/':
				case '\\':
					val.Append(c);
					break;
				case 'b':
					val.Append('\b');
					break;
				case 'f':
					val.Append('\f');
					break;
				case 'n':
					val.Append('\n');
					break;
				case 'r':
					val.Append('\r');
					break;
				case 't':
					val.Append('\t');
					break;
				default:
					if (c == 'u' && num + 4 < ag) {
						byte[] array = new byte[2];
						array[0] = (byte)(int.Parse(PemEncodingHelper.SubstringRange(ac, num + 1, num + 3), NumberStyles.HexNumber) & 0xFF);
						array[1] = (byte)(int.Parse(PemEncodingHelper.SubstringRange(ac, num + 3, num + 5), NumberStyles.HexNumber) & 0xFF);
						val.Append((char)(((array[0] & 0xFF) << 8) | (array[1] & 0xFF)));
						ad += 4;
						break;
					}

					val.Append('\\');
					val.Append(c);
					break;
				}

				num = IndexOfChar('\\', ac, ad, ag);
			}
			while (num >= 0);
			if (ad < ag) {
				val.Append(PemEncodingHelper.SubstringRange(ac, ad, ag));
			}

			return val.ToText();
		}

		/// <summary>
		/// ac is true for a new '{' or '[' and false after a comma, so only new containers are
		/// pushed on containerStack; the first container also creates the top json node or the name
		/// stack.
		/// </summary>
		private void OpenContainer(bool ac, int ad) {
			if (ac) {
				containerStack.Push(ad);
			}

			if (buildDom) {
				if (currentNode == null) {
					currentNode = new PathNode(currentNode, "json", position - 1);
					PushName("json");
				}
			} else if (this.context.Session == null) {
				this.context.Session = new StringStack();
				PushName("json");
			}

			// With a DOM, a node is made for the first or next member before its name is known;
			// state 6 then names it.
			if (ad == 2) {
				if (buildDom) {
					currentNode = new PathNode(currentNode, position);
				}

				if (this.context.IsHidden && ac) {
					if (!buildDom && this.context.IsSelected && this.context.Session.Peek() == "[") {
						this.context.Session.IncrementTopCount();
					}

					PushName("{");
				}

				parseState = 4;
			} else {
				if (buildDom) {
					currentNode = new PathNode(currentNode, "", position);
				}

				// In hidden mode only new arrays push a '[' marker; otherwise every element,
				// including those after a comma, pushes an empty name that its value's close pops.
				if (this.context.IsHidden) {
					if (ac) {
						if (!buildDom && this.context.IsSelected && this.context.Session.Peek() == "[") {
							this.context.Session.IncrementTopCount();
						}

						PushName("[");
					}
				} else {
					PushName("");
				}

				parseState = 5;
			}

			tokenStart = position;
		}

		/// <summary>
		/// ac is the kind code. A DOM node records its end offset and kind and joins its parent's
		/// children only now, once its value is complete; the top node has no parent and stays
		/// current. Without a DOM the kind is marked on the top name, which is then popped.
		/// </summary>
		private void CloseNode(int ac) {
			if (buildDom) {
				currentNode.Marker3 = position;
				currentNode.SetLevel(ac);
				WriteValue(currentNode.GetName());
				if (currentNode.GetParent() != null) {
					currentNode.GetParent().AppendChild(currentNode);
					currentNode = currentNode.GetParent();
				}
			} else {
				this.context.Session.SetMark(ac);
				PopName(this.context.Session.Peek());
			}
		}

		private string CurrentToken() {
			return PemEncodingHelper.SubstringRange(this.context.Path, tokenStart, position - 1);
		}

		/// <summary>
		/// Emits the text from tokenStart to position - 1 and restarts the token at position. Code
		/// 0 is a value, sent through WriteName and added to the current node's Text; 1 is the
		/// whitespace skipped since the last token, sent through WriteNumber; 2 pushes a member
		/// name. Codes 0 and 1 skip empty tokens.
		/// </summary>
		private void FlushToken(int ac) {
			int num = ac;
			switch (num) {
			case 0:
				if (position - tokenStart > 1) {
					string val2 = (decodeMode != 0) ? Unquote(this.context.Path, tokenStart, position - 1) : CurrentToken();
					WriteName(val2);
					if (currentNode != null) {
						currentNode.Text.Append(val2);
					}
				}

				break;
			case 1:
				if (position - tokenStart > 1) {
					WriteNumber(CurrentToken());
				}

				break;
			case 2:
				PushName(CurrentToken());
				break;
			}

			tokenStart = position;
		}

		/// <summary>
		/// Without a DOM the name goes on the stack, and with IsSelected its count starts at -1 for
		/// an array marker and 0 otherwise; WriteRaw receives it in every case.
		/// </summary>
		private void PushName(string ac) {
			if (!buildDom) {
				this.context.Session.Push(ac);
				if (this.context.IsSelected) {
					this.context.Session.SetTopCount((ac == "[") ? (-1) : 0);
				}
			}

			WriteRaw(ac);
		}

		/// <summary>
		/// Without a DOM, a plain pop removes the top; in hidden mode the top goes only when it
		/// equals ac, when ac is "]" over '[', or when ac is "}" over anything but '['. With
		/// IsChecked, WriteValue runs only inside that branch, so a DOM or empty stack writes
		/// nothing.
		/// </summary>
		private void PopName(string ac) {
			if (!buildDom && this.context.Session.Count() > 0) {
				if (this.context.IsHidden) {
					if (this.context.IsChecked) {
						WriteValue(ac);
					}

					string top = this.context.Session.Peek();
					if (top == ac || (ac == "]" && top == "[") || (ac == "}" && top != "[")) {
						this.context.Session.Pop();
					}
				} else {
					if (this.context.IsChecked) {
						WriteValue(ac);
					}

					this.context.Session.Pop();
				}
			}

			if (!this.context.IsChecked) {
				WriteValue(ac);
			}
		}

		/// <summary>
		/// pathStyle 2 forces JSONPath; otherwise PathWalker.IsValidPath decides for each path
		/// string.
		/// </summary>
		private bool IsJsonPath(string ac) {
			if (pathStyle == 2) {
				return true;
			}

			return PathWalker.IsValidPath(ac);
		}

		/// <summary>
		/// Each Write method forwards to the sink from the constructor and does nothing when there
		/// is none.
		/// </summary>
		public void WriteName(string ac) {
			if (this.context.Info != null) {
				this.context.Info.ForwardEntity(ac);
			}
		}

		public void WriteValue(string ac) {
			if (this.context.Info != null) {
				this.context.Info.ForwardDoctype(ac);
			}
		}

		public override void ReportMessage(int ac, string ad) {
			if (this.context.Info != null) {
				((IMessageSink) this.context.Info).ReportMessage(ac, ad);
			}
		}

		public void WriteNumber(string ac) {
			if (this.context.Info != null) {
				this.context.Info.ForwardComment(ac);
			}
		}

		public void WriteRaw(string ac) {
			if (this.context.Info != null) {
				this.context.Info.ForwardEvdeFen(ac);
			}
		}

		/// <summary>
		/// Class bits per ASCII code: 1 whitespace, 2 characters allowed in a number, 4 delimiters
		/// that end a scalar, 8 everything else.
		/// </summary>
		private static readonly int[] CharClasses = new int[128]
		{
			8, 8, 8, 8, 8, 8, 8, 8, 8, 1,
			1, 8, 1, 1, 8, 8, 8, 8, 8, 8,
			8, 8, 8, 8, 8, 8, 8, 8, 8, 8,
			8, 8, 1, 8, 8, 8, 8, 8, 8, 8,
			8, 8, 8, 2, 4, 2, 2, 8, 2, 2,
			2, 2, 2, 2, 2, 2, 2, 2, 8, 8,
			8, 8, 8, 8, 8, 8, 8, 8, 8, 2,
			8, 8, 8, 8, 8, 8, 8, 8, 8, 8,
			8, 8, 8, 8, 8, 8, 8, 8, 8, 8,
			8, 8, 8, 4, 8, 8, 8, 8, 8, 8,
			8, 2, 8, 8, 8, 8, 8, 8, 8, 8,
			8, 8, 8, 8, 8, 8, 8, 8, 8, 8,
			8, 8, 8, 8, 8, 4, 8, 8
		};
	}
}
