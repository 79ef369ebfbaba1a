/*
 * Serializes XML nodes in a canonical form by overriding the node dispatch of NamespaceXmlWriter,
 * with one branch per node kind in DispatchNode. Start tags get their namespace declarations and
 * attributes selected, sorted and escaped. Text and processing instructions have their line breaks
 * normalized and entities decoded, and newline placement around nodes outside the root is decided
 * in WriteRawText. In modes 2 and 3, while depthCount is 0, nodes only build XmlNamespaceScope
 * records. FinishDocument then sets depthCount to 1 and calls CloseFile and FlushPending, and a
 * later FinishDocument clears the scopes. The shared state is the state object plus depthCount,
 * nodeDepth and hasPendingNamespace.
 */
namespace Asn1Codec {
	internal sealed class XmlCanonicalWriter : NamespaceXmlWriter {
		/// <summary>
		/// Matches the nodeType 0 branch of DispatchNode, whose value is passed through
		/// CanonicalizeText.
		/// </summary>
		protected internal const int TextKind = 0;

		/// <summary>
		/// Matches the nodeType 1 branch of DispatchNode, which bumps nodeDepth and builds a start
		/// tag.
		/// </summary>
		protected internal const int StartTagKind = 1;

		/// <summary>
		/// Depth holds the mode, and values 2 and 3 count as exclusive. Reader holds the prefix
		/// list set by AppendBufferText, and Handler holds the XmlNamespaceScope objects. IsOpen
		/// and IsClosed drive newline insertion, and IsBuffered gates nodeType 4.
		/// </summary>
		private ExtendedDataInfo.ParseState state;

		/// <summary>
		/// Reader and Handler must be assigned before ResetState, because ResetState calls Clear on
		/// Handler.
		/// </summary>
		public XmlCanonicalWriter(object writer, object settings) : base (writer, settings) {
			state = new ExtendedDataInfo.ParseState();
			state.Reader = new FormVariableList();
			state.Handler = new NamespaceList();
			ResetState();
		}

		/// <summary>
		/// Returns the mode value stored in state.Depth.
		/// </summary>
		public int GetNamespaceText() {
			return state.Depth;
		}

		/// <summary>
		/// Keeps SetAlwaysWrite in step with the mode: modes 2 and 3 pass true, every other mode
		/// passes false.
		/// </summary>
		public void SetMode(int mode) {
			state.Depth = mode;
			SetAlwaysWrite(IsExclusive());
		}

		public string GetStateName() {
			return GetOverwrite();
		}

		public void WriteEndElement(string name) {
			AddNamespaces(name);
		}

		/// <summary>
		/// Hands state.Reader and a single-space separator to e, then returns dqk.Q(), so the
		/// result is whatever e left in dqk.
		/// </summary>
		public string GetCharCount() {
			this.e(state.Reader, " ", dqk);
			return dqk.Q();
		}

		/// <summary>
		/// Always calls K on state.Reader first. Only a non-null prefixList with a nonzero
		/// SetInputString result is then passed, with a space separator, to W.
		/// </summary>
		public void AppendBufferText(string prefixList) {
			state.Reader.K();
			if (prefixList != null && SetInputString(prefixList) != 0) {
				this.W(prefixList, " ", state.Reader);
			}
		}

		/// <summary>
		/// Returns IsBuffered, which decides whether DispatchNode writes nodeType 4 at all.
		/// </summary>
		public bool GetIndent() {
			return state.IsBuffered;
		}

		public void SetInAttribute(bool value) {
			state.IsBuffered = value;
		}

		/// <summary>
		/// hasPendingNamespace acts as the line-break normalization switch for CanonicalizeText and
		/// CanonicalizeProcessingInstruction.
		/// </summary>
		public bool GetFileName() {
			return hasPendingNamespace;
		}

		public void SetIndenting(bool value) {
			hasPendingNamespace = value;
		}

		/// <summary>
		/// Restores defaults: mode 0, both newline flags off, both counters zero, no scopes,
		/// IsBuffered off and line-break normalization on.
		/// </summary>
		private void ResetState() {
			state.Depth = 0;
			state.IsOpen = false;
			state.IsClosed = false;
			depthCount = 0;
			nodeDepth = 0;
			state.Handler.Clear();
			state.IsBuffered = false;
			hasPendingNamespace = true;
		}

		/// <summary>
		/// Works in three stages. The first normalizes line breaks when hasPendingNamespace is set,
		/// and the second decodes entities. The third, used only outside any element, strips
		/// leading characters for which YA holds. Example: with normalization on, "a\r\nb\rc"
		/// becomes "a\nb\nc" before decoding.
		/// </summary>
		private string CanonicalizeText(string text) {
			ByteBuffer2 normalized = new ByteBuffer2();
			if (hasPendingNamespace) {
				int length = SetInputString(text);
				for (int i = 0; i < length; i++) {
					char c = text[i];
					if (c == '\r') {
						// A CR directly followed by LF is skipped, so only the LF survives. A lone
						// CR is turned into LF.
						if (i + 1 < length && text[i + 1] == '\n') {
							continue;
						}
						c = '\n';
					}
					normalized.P(c);
				}
				text = normalized.Q();
			}
			ByteBuffer2 decoded = new ByteBuffer2();
			DecodeEntities(text, decoded);
			text = decoded.Q();
			// At element count 0 the text lies outside the root. Leading characters for which YA
			// holds are dropped, and text made only of such characters yields "".
			if (GetElementCount() == 0) {
				int length = SetInputString(text);
				int start = 0;
				while (start < length && YA(text[start])) {
					start++;
				}
				if (start >= length) {
					return "";
				}
				text = TextCodec3.SubstringFrom(text, start);
			}
			ByteBuffer2 output = new ByteBuffer2();
			int count = SetInputString(text);
			for (int i = 0; i < count; i++) {
				char c = text[i];
				// Any CR still present, which only happens when normalization was off, goes to
				// O("") instead of being passed to P.
				if (c == '\r') {
					output.O("");
				}
				else {
					output.P(c);
				}
			}
			dqk.i(output.Q());
			return dqk.Q();
		}

		/// <summary>
		/// Runs a phase machine over the instruction. Phase 0 drops everything before '&lt;', phase
		/// 1 waits for '?', and phase 2 skips YA characters before the target. Phase 3 copies
		/// characters until a YA character (phase 5) or a line break (phase 4). Phase 6 follows a
		/// '?' and phase 7 ignores the rest. Example with normalization on: "x&lt;?a\r\nb?&gt;"
		/// gives "&lt;?a\nb?&gt;".
		/// </summary>
		private string CanonicalizeProcessingInstruction(string text) {
			ByteBuffer2 output = new ByteBuffer2();
			int phase = 0;
			int length = SetInputString(text);
			for (int i = 0; i < length; i++) {
				char c = text[i];
				switch (phase) {
				case 0: 
					if (c == '<') {
						output.P(c);
						phase = 1;
					}
					break;
				case 1: 
					if (c == '?') {
						output.P(c);
						phase = 2;
					}
					break;
				case 2: 
					if (YA(c)) {
						break;
					}
					output.P(c);
					// A '?' right after "<?" jumps straight to phase 6, so it can close an empty
					// instruction.
					phase = c == '?' ? 6 : 3;
					break;
				case 3: 
					// With normalization on, CRLF and a lone CR both become LF; otherwise CRLF is
					// kept as is. The i++ consumes the LF of the pair.
					if (c == '\r') {
						if (i + 1 < length && text[i + 1] == '\n') {
							if (hasPendingNamespace) {
								output.P('\n');
							}
							else {
								output.O("\r\n");
							}
							i++;
						}
						else {
							output.P(hasPendingNamespace ? '\n' : c);
						}
						phase = 4;
					}
					else if (c == '\n') {
						output.P(c);
						phase = 4;
					}
					else if (YA(c)) {
						phase = 5;
					}
					else {
						output.P(c);
					}
					break;
				// After the first line break the rest of the data is copied verbatim until a '?'.
				case 4: 
					output.P(c);
					if (c == '?') {
						phase = 6;
					}
					break;
				case 6: 
					output.P(c);
					// A '?' not followed by '>' returns to phase 3, so a '?' inside the data does
					// not end the instruction.
					phase = c == '>' ? 7 : 3;
					break;
				case 7: 
					break;
				case 5: 
					if (YA(c)) {
						break;
					}
					if (c == '?') {
						output.P(c);
						phase = 6;
					}
					else {
						output.P(' ');
						output.P(c);
						phase = 3;
					}
					break;
				}
			}
			dqk.i(output.Q());
			return dqk.Q();
		}

		/// <summary>
		/// Loads text into buffer. Only when jj(kind, "EVDEFEN") holds is fG called with &amp;,
		/// &lt; and &gt; and their entity forms, in that order; otherwise fallback is given to
		/// buffer.i. The result is routed through dqk like the other canonicalizers.
		/// </summary>
		private string FormatSection(string kind, string text, string fallback) {
			ByteBuffer2 buffer = new ByteBuffer2();
			buffer.i(text);
			if (this.jj(kind, "EVDEFEN")) {
				buffer.fG("&", "&amp;");
				buffer.fG("<", "&lt;");
				buffer.fG(">", "&gt;");
			}
			else {
				buffer.i(fallback);
			}
			dqk.i(buffer.Q());
			return dqk.Q();
		}

		/// <summary>
		/// Fills two pairs of parallel lists, in which entry i of a value list belongs to entry i
		/// of its name list. Namespace values come from FindPrefix(name, true) and attribute values
		/// from AppendValueText, and both are escaped. The names are selected and sorted before any
		/// value is computed.
		/// </summary>
		private void CollectAttributes(FormVariableList namespaceNames, FormVariableList attributeNames, FormVariableList namespaceValues, FormVariableList attributeValues) {
			ByteBuffer2 escaped = new ByteBuffer2();
			KeyIndex element = (KeyIndex) PeekElement();
			element.CopyValuesTo(namespaceNames);
			element.CopyAlternates(attributeNames);
			SelectNamespaces(namespaceNames);
			SortNames(namespaceNames);
			SortAttributes(attributeNames);
			for (int i = 0; i < namespaceNames.r(); i++) {
				// Names blanked by SelectNamespaces get an empty value. This keeps both lists the
				// same length, and WriteStartTag later skips them.
				if (this.jj(namespaceNames.a(i), "")) {
					namespaceValues.j("");
				}
				else {
					EscapeAttributeValue(FindPrefix(namespaceNames.a(i), true), escaped);
					namespaceValues.j(escaped.Q());
				}
			}
			for (int i = 0; i < attributeNames.r(); i++) {
				EscapeAttributeValue(AppendValueText(attributeNames.a(i)), escaped);
				attributeValues.j(escaped.Q());
			}
		}

		private void WriteEndTag(string name, ByteBuffer2 output) {
			output.O("</");
			output.O(name);
			output.O(">");
		}

		/// <summary>
		/// Bubble sort that swaps neighbours only when fX returns a positive result, so equal names
		/// keep their order. Lists of zero or one entry run no passes.
		/// </summary>
		private void SortNames(FormVariableList names) {
			ByteBuffer2 first = new ByteBuffer2();
			ByteBuffer2 second = new ByteBuffer2();
			for (int pass = 0; pass < names.r() - 1; pass++) {
				for (int i = 0; i < names.r() - pass - 1; i++) {
					first.i(names.a(i));
					second.i(names.a(i + 1));
					if (ByteBuffer2.fX(first.Q(), second.Q()) > 0) {
						names.l(i, second.Q());
						names.l(i + 1, first.Q());
					}
				}
			}
		}

		/// <summary>
		/// Bubble sort over names split by a into a prefix and a local part. The first test orders
		/// by whether jj("") holds for each prefix, and by fX on the local parts when it holds for
		/// both. When it holds for neither, a second test compares the values FindPrefix returns
		/// for "xmlns:" plus each prefix, then the local parts.
		/// </summary>
		private void SortAttributes(FormVariableList names) {
			ByteBuffer2 firstPrefix = new ByteBuffer2();
			ByteBuffer2 firstLocal = new ByteBuffer2();
			ByteBuffer2 secondPrefix = new ByteBuffer2();
			ByteBuffer2 secondLocal = new ByteBuffer2();
			ByteBuffer2 first = new ByteBuffer2();
			ByteBuffer2 second = new ByteBuffer2();
			for (int pass = 0; pass < names.r() - 1; pass++) {
				for (int i = 0; i < names.r() - pass - 1; i++) {
					first.i(names.a(i));
					second.i(names.a(i + 1));
					a(first.Q(), firstPrefix, firstLocal);
					a(second.Q(), secondPrefix, secondLocal);
					bool inOrder = (firstPrefix.jj("") || !secondPrefix.jj("")) && (!firstPrefix.jj("") || !secondPrefix.jj("") || ByteBuffer2.fX(firstLocal.Q(), secondLocal.Q()) <= 0);
					if (!inOrder) {
						names.l(i, second.Q());
						names.l(i + 1, first.Q());
					}
					if (!(firstPrefix.jj("") || secondPrefix.jj(""))) {
						firstPrefix.i(FindPrefix(this.jc("xmlns:", firstPrefix.Q()), true));
						secondPrefix.i(FindPrefix(this.jc("xmlns:", secondPrefix.Q()), true));
						inOrder = ByteBuffer2.fX(firstPrefix.Q(), secondPrefix.Q()) <= 0 && (ByteBuffer2.fX(firstPrefix.Q(), secondPrefix.Q()) != 0 || ByteBuffer2.fX(firstLocal.Q(), secondLocal.Q()) <= 0);
						if (!inOrder) {
							names.l(i, second.Q());
							names.l(i + 1, first.Q());
						}
					}
				}
			}
		}

		/// <summary>
		/// Decodes entities before escaping, so an input "&amp;quot;" comes out once as
		/// "&amp;quot;". The '"' character and control characters are escaped; '&amp;' and '&lt;'
		/// are passed through. Example: "a&amp;#x9;b" decodes to a tab between a and b, and the tab
		/// is written back as "&amp;#x9;".
		/// </summary>
		private void EscapeAttributeValue(string value, ByteBuffer2 output) {
			ByteBuffer2 source = new ByteBuffer2();
			ByteBuffer2 decoded = new ByteBuffer2();
			output.K();
			source.i(value);
			DecodeEntities(source.Q(), decoded);
			value = decoded.Q();
			int length = SetInputString(value);
			for (int i = 0; i < length; i++) {
				char c = value[i];
				if (c == '"') {
					output.O("&quot;");
				}
				else if (IsControlChar(c)) {
					AppendCharReference(output, c);
				}
				else {
					output.P(c);
				}
			}
		}

		/// <summary>
		/// Builds the list of namespace declarations to render for the current element, with
		/// separate rules for exclusive and non-exclusive modes.
		/// </summary>
		private void SelectNamespaces(FormVariableList names) {
			KeyIndex element = (KeyIndex) PeekElement();
			// In exclusive mode the list starts from the scope recorded for this element's id.
			// Then each pending entry of state.Reader that resolves to a value with positive S()
			// is added once and recorded in handled.
			if (IsExclusive()) {
				XmlNamespaceScope scope = FindScope(nodeDepth);
				if (scope == null) {
					names.K();
				}
				else {
					scope.CopyNamespacesTo(names);
				}
				if (state.Reader.r() > 0) {
					ByteBuffer2 value = new ByteBuffer2();
					ByteBuffer2 prefix = new ByteBuffer2();
					FormVariableList declared = new FormVariableList();
					ApplyNamespaces(declared);
					FormVariableList handled = new FormVariableList();
					for (int i = 0; i < state.Reader.r(); i++) {
						prefix.i("");
						prefix.O(state.Reader.a(i));
						value.K();
						element.TryFindValue(prefix.Q(), value);
						if (value.S() <= 0) {
							if (declared.V(prefix.Q()) != -1) {
								value.i(FindPrefix(prefix.Q(), false));
							}
						}
						if (value.S() > 0) {
							if (names.V(prefix.Q()) < 0) {
								names.j(prefix.Q());
							}
							handled.N(i);
							if (IsExclusive()) {
								if (scope != null) {
									scope.AddUsedNamespace(prefix.Q());
								}
								UpdateScopes(prefix.Q(), value.Q());
							}
						}
					}
					// state.Reader is rebuilt without the handled entries, so each listed prefix
					// is taken at most at the first element that resolves it.
					if (handled.r() > 0) {
						FormVariableList remaining = new FormVariableList();
						for (int i = 0; i < state.Reader.r(); i++) {
							bool found = false;
							for (int j = 0; j < handled.r(); j++) {
								if (handled.Q(j) == i) {
									found = true;
									break;
								}
							}
							if (!found) {
								remaining.j(state.Reader.a(i));
							}
						}
						state.Reader.K();
						for (int i = 0; i < remaining.r(); i++) {
							state.Reader.j(remaining.a(i));
						}
					}
				}
			}
			else {
				// In non-exclusive mode, an active element first gains every declaration from
				// ApplyNamespaces that it lacks, with values from FindPrefix(name, false).
				if (element.GetIsActive()) {
					FormVariableList declared = new FormVariableList();
					ApplyNamespaces(declared);
					for (int i = 0; i < declared.r(); i++) {
						string name = declared.a(i);
						ByteBuffer2 existing = new ByteBuffer2();
						if (!element.TryFindValue(name, existing)) {
							element.AddEntry(name, FindPrefix(name, false));
							names.j(name);
						}
					}
				}
				ByteBuffer2 value = new ByteBuffer2();
				for (int i = 0; i < names.r(); i++) {
					string name = names.a(i);
					// Names with no value, or already rendered identically by an ancestor, are
					// blanked to "" rather than removed, so indices stay aligned with the value
					// list built later.
					if (!element.TryFindValue(name, value) || IsNamespaceRendered(name, value.Q())) {
						names.l(i, "");
					}
				}
			}
		}

		/// <summary>
		/// Recognizes "&amp;apos;", "&amp;quot;", and hexadecimal or decimal character references
		/// ending in ';'. It returns the index just past the reference, or -1 on a non-digit, a
		/// missing ';' or a code above 255. Named references such as "&amp;amp;" also return -1.
		/// Example: "&amp;#x41;" accumulates 4*16+1 = 65 and returns 6.
		/// </summary>
		private int DecodeEntity(string text, int start, ByteBuffer2 result) {
			if (start + 5 < SetInputString(text) && PipeBase.jO(b(text, start, start + 6), "&apos;")) {
				result.i("'");
				return start + 6;
			}
			if (start + 5 < SetInputString(text) && PipeBase.jO(b(text, start, start + 6), "&quot;")) {
				result.i("\"");
				return start + 6;
			}
			// Text too short to hold "&#x" plus one more character is rejected before the numeric
			// checks.
			if (start + 3 >= SetInputString(text)) {
				return -1;
			}
			if (PipeBase.jO(b(text, start, start + 3), "&#x")) {
				int end = G(text, ";", start + 3);
				if (end < 0) {
					return -1;
				}
				int code = 0;
				for (int i = start + 3; i < end; i++) {
					char c = text[i];
					if (c >= '0' && c <= '9') {
						code = code * 16 + (c - '0');
					}
					else if (c >= 'a' && c <= 'f') {
						code = code * 16 + (c - 'a' + 10);
					}
					else if (c >= 'A' && c <= 'F') {
						code = code * 16 + (c - 'A' + 10);
					}
					else {
						return -1;
					}
				}
				// Codes above 255 fail, so DecodeEntities leaves such references in place with
				// their '&' kept.
				if (code > 255) {
					return -1;
				}
				result.K();
				result.P((char) code);
				return end + 1;
			}
			if (PipeBase.jO(b(text, start, start + 2), "&#")) {
				int end = G(text, ";", start + 2);
				if (end < 0) {
					return -1;
				}
				int code = 0;
				for (int i = start + 2; i < end; i++) {
					char c = text[i];
					if (c >= '0' && c <= '9') {
						code = code * 10 + (c - '0');
					}
					else {
						return -1;
					}
				}
				if (code > 255) {
					return -1;
				}
				result.K();
				result.P((char) code);
				return end + 1;
			}
			return -1;
		}

		/// <summary>
		/// Copies the text before each '&amp;', then either the decoded entity or a literal '&amp;'
		/// when DecodeEntity returns -1. It then continues after the reference or after the
		/// '&amp;'.
		/// </summary>
		private void DecodeEntities(string text, ByteBuffer2 output) {
			ByteBuffer2 entity = new ByteBuffer2();
			while (true) {
				int index = G(text, "&", 0);
				if (index < 0) {
					output.O(text);
					return;
				}
				output.O(b(text, 0, index));
				int next = DecodeEntity(text, index, entity);
				if (next < 0) {
					output.O("&");
					text = this.jk(text, index + 1);
				}
				else {
					output.O(entity.Q());
					text = this.jk(text, next);
				}
			}
		}

		/// <summary>
		/// Writes "&amp;#x", then the low 8 bits of c in uppercase hex with no leading zeros, then
		/// ';'. Example: 31 gives digits F then 1, written reversed as "&amp;#x1F;".
		/// </summary>
		private void AppendCharReference(ByteBuffer2 output, char c) {
			output.O("&#x");
			FormVariableList digits = new FormVariableList();
			string[] hexDigits = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D", "E", "F" };
			int value = c & 255;
			while (value > 0) {
				int digit = value % 16;
				value /= 16;
				digits.j(hexDigits[digit]);
			}
			// Digits are collected least significant first, so they are emitted in reverse.
			for (int i = digits.r() - 1; i >= 0; i--) {
				output.O(digits.a(i));
			}
			output.O(";");
		}

		/// <summary>
		/// Values arrive already escaped. Blank namespace names are skipped, but every attribute is
		/// written.
		/// </summary>
		private void WriteStartTag(string name, FormVariableList namespaceNames, FormVariableList attributeNames, FormVariableList namespaceValues, FormVariableList attributeValues, ByteBuffer2 output) {
			output.O("<");
			output.O(name);
			for (int i = 0; i < namespaceNames.r(); i++) {
				if (!PipeBase.jO(namespaceNames.a(i), "")) {
					output.O(" ");
					output.O(namespaceNames.a(i));
					output.O("=\"");
					output.O(namespaceValues.a(i));
					output.O("\"");
				}
			}
			for (int i = 0; i < attributeNames.r(); i++) {
				output.O(" ");
				output.O(attributeNames.a(i));
				output.O("=\"");
				output.O(attributeValues.a(i));
				output.O("\"");
			}
			output.O(">");
		}

		private bool IsControlChar(char c) {
			int code = c;
			// Treats code points 0 through 31 and 127 as control characters, which become hex
			// references.
			return code == 127 || code >= 0 && code <= 31;
		}

		/// <summary>
		/// Returns false for an active element. Otherwise the nearest ancestor that binds the
		/// prefix decides, by jj against uri. With no binding ancestor, it returns true only when
		/// SetInputString(uri) is 0.
		/// </summary>
		private bool IsNamespaceRendered(string prefix, string uri) {
			KeyIndex element = (KeyIndex) PeekElement();
			if (element.GetIsActive()) {
				return false;
			}
			ByteBuffer2 value = new ByteBuffer2();
			bool stop = false;
			// Starts at count minus 2 to skip the current element. The walk goes up to and
			// including the first active ancestor and no further.
			for (int i = GetElementCount() - 2; i >= 0; i--) {
				if (stop) {
					break;
				}
				KeyIndex ancestor = (KeyIndex) GetElementAt(i);
				if (ancestor.GetIsActive()) {
					stop = true;
				}
				if (ancestor.TryFindValue(prefix, value)) {
					return value.jj(uri);
				}
			}
			return SetInputString(uri) == 0;
		}

		private bool IsExclusive() {
			return state.Depth == 3 || state.Depth == 2;
		}

		/// <summary>
		/// Searches from the newest scope, so the latest scope with that id wins; returns null if
		/// there is none.
		/// </summary>
		private XmlNamespaceScope FindScope(int elementId) {
			for (int i = state.Handler.ItemCount() - 1; i >= 0; i--) {
				XmlNamespaceScope scope = (XmlNamespaceScope) state.Handler.GetItemAt(i);
				if (scope.GetElementId() == elementId) {
					return scope;
				}
			}
			return null;
		}

		/// <summary>
		/// After the first scope that has the prefix, each later scope drops the prefix when its
		/// stored value has non-positive S() or matches uri. Scopes left with no used namespaces
		/// are then removed.
		/// </summary>
		private void UpdateScopes(string prefix, string uri) {
			bool found = false;
			for (int i = 0; i < state.Handler.ItemCount(); i++) {
				XmlNamespaceScope scope = (XmlNamespaceScope) state.Handler.GetItemAt(i);
				if (!found) {
					if (scope.HasNamespace(prefix)) {
						found = true;
					}
				}
				else {
					ByteBuffer2 value = new ByteBuffer2();
					scope.ContainsNamespace(prefix, value);
					if (value.S() <= 0 || value.jj(uri)) {
						scope.RemoveUsedNamespace(prefix);
					}
				}
			}
			// The removal loop runs backwards so that RemoveAtIndex does not shift entries not yet
			// visited.
			for (int i = state.Handler.ItemCount() - 1; i >= 0; i--) {
				XmlNamespaceScope scope = (XmlNamespaceScope) state.Handler.GetItemAt(i);
				if (scope.GetUsedNamespaceCount() == 0) {
					state.Handler.RemoveAtIndex(i);
				}
			}
		}

		private void RemoveScope(XmlNamespaceScope scope) {
			for (int i = state.Handler.ItemCount() - 1; i >= 0; i--) {
				XmlNamespaceScope current = (XmlNamespaceScope) state.Handler.GetItemAt(i);
				if ((object) current == (object) scope) {
					state.Handler.RemoveAtIndex(i);
					return;
				}
			}
		}

		/// <summary>
		/// First-pass bookkeeping. A start node pushes a scope tagged with the nodeDepth id, and
		/// stores the same id on the element so the end node can find that scope. The scope records
		/// prefixes that are used but not inherited unchanged, plus declared namespaces listed in
		/// state.Reader. At an end node, the scope is removed if it recorded nothing.
		/// </summary>
		private void TrackNamespaces(int nodeType) {
			if (nodeType == 1) {
				FormVariableList prefixes = new FormVariableList();
				state.Handler.Add(new XmlNamespaceScope());
				XmlNamespaceScope scope = (XmlNamespaceScope) state.Handler.GetLast();
				KeyIndex element = (KeyIndex) PeekElement();
				element.SetSelectedIndex(nodeDepth);
				scope.SetElementId(nodeDepth);
				CollectUsedPrefixes(element, prefixes);
				for (int i = 0; i < prefixes.r(); i++) {
					if (!IsPrefixInherited(prefixes.a(i))) {
						scope.AddUsedNamespace(prefixes.a(i));
					}
				}
				if (state.Reader.r() > 0) {
					FormVariableList declared = new FormVariableList();
					element.CopyValuesTo(declared);
					for (int i = 0; i < declared.r(); i++) {
						ByteBuffer2 prefix = new ByteBuffer2();
						prefix.i(declared.a(i));
						if (prefix.jc("")) {
							prefix.i(this.jk(prefix.Q(), 5));
							if (prefix.jc(":")) {
								prefix.i(this.jk(prefix.Q(), 1));
							}
						}
						if (state.Reader.V(prefix.Q()) != -1) {
							scope.AddUsedNamespace(declared.a(i));
						}
					}
				}
				scope.ApplyNamespaces(element);
			}
			else if (nodeType == 2) {
				KeyIndex element = (KeyIndex) PeekElement();
				XmlNamespaceScope scope = FindScope(element.GetSelectedIndex());
				if (scope.GetUsedNamespaceCount() == 0) {
					RemoveScope(scope);
				}
			}
		}

		/// <summary>
		/// Scans each attribute name and then the element payload. A name with ':' past its first
		/// position yields ':' plus name.Q() after N(0, index), and duplicates are skipped. An
		/// element name without such a colon contributes the entry left by prefix.i("").
		/// </summary>
		private void CollectUsedPrefixes(KeyIndex element, FormVariableList prefixes) {
			ByteBuffer2 name = new ByteBuffer2();
			ByteBuffer2 prefix = new ByteBuffer2();
			FormVariableList attributes = new FormVariableList();
			prefixes.K();
			int index = -1;
			element.CopyAlternates(attributes);
			for (int i = 0; i < attributes.r(); i++) {
				prefix.i("");
				name.i(attributes.a(i));
				index = name.jS(":");
				if (index > 0) {
					name.N(0, index);
					prefix.O(":");
					prefix.O(name.Q());
					if (prefixes.V(prefix.Q()) < 0) {
						prefixes.j(prefix.Q());
					}
				}
			}
			prefix.i("");
			name.i(element.GetPayload());
			index = name.jS(":");
			if (index > 0) {
				name.N(0, index);
				prefix.O(":");
				prefix.O(name.Q());
			}
			if (prefixes.V(prefix.Q()) < 0) {
				prefixes.j(prefix.Q());
			}
		}

		/// <summary>
		/// Finds the nearest ancestor whose scope has the prefix, and compares that ancestor's
		/// binding with the current one. With no such ancestor, the prefix counts as inherited only
		/// when jj holds between "" and the current binding.
		/// </summary>
		private bool IsPrefixInherited(string prefix) {
			for (int i = GetElementCount() - 2; i >= 0; i--) {
				KeyIndex ancestor = (KeyIndex) GetElementAt(i);
				XmlNamespaceScope scope = FindScope(ancestor.GetSelectedIndex());
				if (scope != null && scope.HasNamespace(prefix)) {
					ByteBuffer2 value = new ByteBuffer2();
					value.i(FindPrefixAt(prefix, i));
					return value.jj(FindPrefix(prefix, true));
				}
			}
			return this.jj("", FindPrefix(prefix, true));
		}

		/// <summary>
		/// nodeDepth rises on every start node and is never lowered here. It therefore numbers
		/// start nodes in order, and since FinishDocument resets it before the second pass, the
		/// same start node gets the same id in both passes.
		/// </summary>
		protected internal override void DispatchNode(int nodeType, string value, string qualifier, string name, string closingName) {
			if (nodeType == 1) {
				nodeDepth++;
			}
			// Exclusive mode with depthCount 0 is the first pass, which only records scopes and
			// writes nothing.
			if (IsExclusive() && depthCount == 0) {
				TrackNamespaces(nodeType);
				return;
			}
			if (nodeType == 1) {
				FormVariableList namespaceNames = new FormVariableList();
				FormVariableList attributeNames = new FormVariableList();
				FormVariableList namespaceValues = new FormVariableList();
				FormVariableList attributeValues = new FormVariableList();
				ByteBuffer2 tag = new ByteBuffer2();
				CollectAttributes(namespaceNames, attributeNames, namespaceValues, attributeValues);
				WriteStartTag(name, namespaceNames, attributeNames, namespaceValues, attributeValues, tag);
				WriteRawText(nodeType, tag.Q());
			}
			else if (nodeType == 2) {
				ByteBuffer2 tag = new ByteBuffer2();
				WriteEndTag(closingName, tag);
				WriteRawText(nodeType, tag.Q());
			}
			else if (nodeType == 5) {
				ByteBuffer2 instruction = new ByteBuffer2();
				instruction.i(CanonicalizeProcessingInstruction(value));
				// An instruction for which jR("xml version") holds is dropped, and so is one whose
				// result has zero S().
				if (instruction.jR("xml version")) {
					return;
				}
				if (instruction.S() == 0) {
					return;
				}
				WriteRawText(nodeType, instruction.Q());
			}
			else if (nodeType == 3) {
				// nodeType 3 is written unchanged, and only in modes 1, 3 and 5.
				if (state.Depth == 1 || state.Depth == 3 || state.Depth == 5) {
					WriteRawText(nodeType, value);
				}
			}
			else if (nodeType == 0) {
				WriteRawText(nodeType, CanonicalizeText(value));
			}
			else if (nodeType == 6) {
				// qualifier selects the escaping branch, name is the section text and value the
				// fallback.
				WriteRawText(nodeType, FormatSection(qualifier, name, value));
			}
			else if (nodeType == 4) {
				if (state.IsBuffered) {
					WriteRawText(nodeType, CanonicalizeText(value));
				}
			}
		}

		/// <summary>
		/// In exclusive mode the first call switches to the second pass and triggers CloseFile and
		/// FlushPending. The next call clears the scopes and finishes through the base. Other modes
		/// finish directly.
		/// </summary>
		protected internal override void FinishDocument() {
			if (IsExclusive()) {
				if (depthCount == 0) {
					depthCount = 1;
					nodeDepth = 0;
					CloseFile();
					FlushPending();
				}
				else {
					depthCount = 0;
					nodeDepth = 0;
					state.Handler.Clear();
					base.FinishDocument();
				}
			}
			else {
				base.FinishDocument();
			}
		}

		/// <summary>
		/// Places newlines around nodeType 5 and 3 outside any element. Such a node gets a leading
		/// newline if earlier output was non-empty. It also sets IsOpen, so the next non-empty
		/// output written inside an element begins with a newline. Example: "&lt;?p?&gt;" before
		/// the root, then "&lt;r&gt;" is written as "\n&lt;r&gt;".
		/// </summary>
		protected internal override void WriteRawText(int nodeType, string text) {
			if ((nodeType == 5 || nodeType == 3) && GetElementCount() == 0) {
				if (state.IsClosed) {
					WriteOutput("\n");
				}
				WriteOutput(text);
				state.IsOpen = true;
			}
			else {
				if (state.IsOpen && SetInputString(text) > 0) {
					WriteOutput("\n");
					state.IsOpen = false;
				}
				WriteOutput(text);
			}
			// IsClosed becomes true at the first non-empty write and stays true until ResetState.
			if (!state.IsClosed && SetInputString(text) > 0) {
				state.IsClosed = true;
			}
		}

		/// <summary>
		/// Holds two byte arrays, keys and values, with no behaviour of its own.
		/// </summary>
		internal sealed class ByteTablePair {
			internal byte[] ByteKeys;

			internal byte[] ByteValues;

			internal ByteTablePair() {
			}
		}

		/// <summary>
		/// Holds a count and an ArrayList; nothing in this class keeps the two in step.
		/// </summary>
		internal sealed class ItemList {
			internal int Count;

			internal System.Collections.ArrayList Items;

			internal ItemList() {
			}
		}
	}
}
