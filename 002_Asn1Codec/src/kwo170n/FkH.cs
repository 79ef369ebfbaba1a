/*
 * Turns a stream of node events into a normalized text form: start tags are rebuilt with namespace
 * declarations and attributes sorted and escaped, end tags are written plainly, text and
 * processing instructions are normalized, and some node types are kept only in certain modes. Each
 * event enters through lh, which picks a formatter by node type and hands the result to pY; pY
 * adds newline separators around nodes met while base.v() is 0 and then writes through base.tr. In
 * modes 2 and 3 the work runs in two passes switched by Fs. The first pass (p == 0) only records,
 * in a stack of scope records held in state.d, which prefixes each element uses. The second pass
 * reads that stack while rendering. The shared state object also holds the element counter and the
 * newline flags that pY depends on.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace kwo170n
{
	internal sealed class FkH : FkL
	{
		protected internal const int ius = 0;

		protected internal const int iut = 1;

		/// <summary>
		/// Prefix list filled by O; in modes 2 and 3 FilterNamespaces removes each entry once an
		/// element has matched it.
		/// </summary>
		private Fpv inclusivePrefixes;

		/// <summary>
		/// Per-run flags: d is the scope stack, x turns line-break normalization on, L counts node
		/// type 1 events, T marks a pending newline after a node written while base.v() was 0, and
		/// B marks that some nonempty text was already written.
		/// </summary>
		private dbops.EVDEFENDriverDataAccess.adt state;

		/// <summary>
		/// Reset works on state.d, so the stack and prefix list must exist before it runs.
		/// </summary>
		public FkH(Object first, Object second) : base(first, second)
		{
			state = new dbops.EVDEFENDriverDataAccess.adt();
			inclusivePrefixes = new Fpv();
			Object scopeStack = new ObjectVector();
			state.d = scopeStack as ObjectVector;
			Reset();
		}


		public int E()
		{
			int mode = base.H;
			return mode;
		}

		/// <summary>
		/// Each mode change also tells the base, through w, whether the new mode is 2 or 3.
		/// </summary>
		public void E(int mode)
		{
			base.H = mode;
			base.w(IsExclusiveMode());
		}

		public string g()
		{
			Object text = m();
			return (string) text;
		}
		
		public void g(string text)
		{
			P(text);
		}

		/// <summary>
		/// Joins the current prefix list with single spaces through the shared iuf buffer, so
		/// entries already consumed by FilterNamespaces are absent.
		/// </summary>
		public string S()
		{
			f(inclusivePrefixes, " ", iuf);
			Object joined = iuf.i();
			return (string) joined;
		}

		/// <summary>
		/// The list is cleared first, so null or text for which yx gives 0 leaves it empty;
		/// otherwise the text is split on spaces into it.
		/// </summary>
		public void O(string prefixList)
		{
			inclusivePrefixes.C();
			if (prefixList == null || yx(prefixList) == 0)
			{
				return ;
			}
			this.L(prefixList, " ", inclusivePrefixes);
		}

		/// <summary>
		/// This flag decides in lh whether node type 4 reaches the output at all.
		/// </summary>
		public bool v()
		{
			bool withComments = iur;
			return withComments;
		}

		public void r(bool withComments)
		{
			iur = withComments;
		}

		/// <summary>
		/// This flag is read by CanonicalizeText and CanonicalizeProcessingInstruction to decide
		/// whether CR and CR LF become a single LF.
		/// </summary>
		public bool L()
		{
			bool normalize = state.x;
			return normalize;
		}

		public void w(bool normalize)
		{
			state.x = normalize;
		}

		/// <summary>
		/// Returns to mode 0 with both newline flags, the pass counter and the element count at
		/// zero, node type 4 output off and line-break normalization on.
		/// </summary>
		private void Reset()
		{
			base.H = 0;
			state.T = false;
			state.B = false;
			this.p = 0;
			state.L = 0;
			RXH.a<ArrayList>(state.d, 148, 232);
			iur = false;
			state.x = true;
		}

		/// <summary>
		/// Works in three steps: with state.x set, line breaks are normalized so "a\r\nb" and
		/// "a\rb" both become "a\nb"; then character references are decoded; then, only when
		/// base.v() is 0, leading characters accepted by Xf are cut, and text made only of them
		/// gives an empty string.
		/// </summary>
		private string CanonicalizeText(string text)
		{
			GrowableByteBuffer normalized = new GrowableByteBuffer();
			if (state.x)
			{
				int length = yx(text);
				for (int index = 0;index < length;++index)
				{
					char current = RBg.m<string>(text, index, 'ͤ', 'ͨ');
					if (current == '\r')
					{
						// A CR at the very end, or one not followed by LF, is turned into LF.
						if (index + 1 >= length || RBg.m<string>(text, index + 1, 'N', 'B') != '\n')
						{
							current = '\n';
						}
						else
						{
							// The CR of a CR LF pair is skipped here; the LF itself is copied on
							// the next pass of the loop.
							continue;
						}
					}
					normalized.SD(current);
				}
				text = normalized.i();
			}
			GrowableByteBuffer decoded = new GrowableByteBuffer();
			this.DecodeEntities(text, decoded);
			text = decoded.i();
			if (base.v() == 0)
			{
				int start;
				int length = yx(text);
				for (start = 0;start < length && Xf(RBg.m<string>(text, start, 'ˮ', 'ˢ'));start++)
				{
				}
				if (start < length)
				{
					text = TextByteUtil.BI(text, start);
				}
				else
				{
					return "";
				}
			}
			GrowableByteBuffer result = new GrowableByteBuffer();
			{
				int length = yx(text);
				for (int index = 0;index < length;++index)
				{
					// A CR can only survive to here when state.x is off; it is dropped by
					// appending an empty string in its place.
					char current = RBg.m<string>(text, index, 'ǃ', 'Ǐ');
					if (current == '\r')
					{
						result.S("");
					}
					else
					{
						result.SD(current);
					}
				}
			}
			iuf.m(result.i());
			Object canonical = iuf.i();
			return canonical as string;
		}

		/// <summary>
		/// Rewrites an instruction with a phase machine: characters before '&lt;' and between
		/// '&lt;' and '?' are skipped, Xf characters before the target are dropped, a run of them
		/// after it becomes one space or vanishes before '?', and after a line break text is copied
		/// as is up to the next '?'. Anything after the closing '&gt;' is discarded. Writing X for
		/// a character Xf accepts, "&lt;?XpiXXdataX?&gt;" becomes "&lt;?pi data?&gt;".
		/// </summary>
		private string CanonicalizeProcessingInstruction(string instruction)
		{
			GrowableByteBuffer result = new GrowableByteBuffer();
			int phase = 0;
			int length = yx(instruction);
			for (int index = 0;index < length;++index)
			{
				char current = RBg.m<string>(instruction, index, 'ϧ', 'ϫ');
				switch (phase)
				{
					case 0:
						if (current == '<')
						{
							result.SD(current);
							phase = 1;
						}
						break;

					case 1:
						if (current == '?')
						{
							result.SD(current);
							phase = 2;
						}
						break;

					case 2:
						if (Xf(current))
						{
							break;
						}
						result.SD(current);
						if (current == '?')
						{
							phase = 6;
						}
						else
						{
							phase = 3;
						}
						break;

					case 3:
						if (current == '\r')
						{
							// With state.x set a CR LF pair becomes one LF, otherwise both are
							// kept; index++ consumes the LF so it is not handled twice.
							if (length > index + 1 && RBg.m<string>(instruction, index + 1, '̧', '̫') == '\n')
							{
								if (state.x)
								{
									result.SD('\n');
								}
								else
								{
									result.S("\r\n");
								}
								index++;
							}
							else
							{
								result.SD(state.x ? '\n' : current);
							}
							phase = 4;
						}
						else if (current == '\n')
						{
							result.SD(current);
							phase = 4;
						}
						else
						{
							if (Xf(current))
							{
								phase = 5;
							}
							else
							{
								result.SD(current);
							}
						}
						break;

					case 4:
						result.SD(current);
						if (current == '?')
						{
							phase = 6;
						}
						break;

					// A '?' not followed by '>' returns to phase 3, not 4, so collapsing of Xf
					// runs resumes after it.
					case 6:
						result.SD(current);
						if (current == '>')
						{
							phase = 7;
						}
						else
						{
							phase = 3;
						}
						break;

					case 7:
						break;

					case 5:
						if (Xf(current))
						{
							break;
						}
						if (current == '?')
						{
							result.SD(current);
							phase = 6;
						}
						else
						{
							result.SD(' ');
							result.SD(current);
							phase = 3;
						}
						break;
				}
			}
			iuf.m(result.i());
			Object canonical = iuf.i();
			return canonical as string;
		}

		/// <summary>
		/// When ww(sectionName, "EVDEFEN") holds, uy is called with &amp;, &lt; and &gt; paired
		/// with their entity forms, &amp; first, so the entities added for &lt; and &gt; are not
		/// rewritten again; otherwise result.m receives fallback and no escaping happens.
		/// </summary>
		private string FormatSection(string sectionName, string content, string fallback)
		{
			GrowableByteBuffer result = new GrowableByteBuffer();
			result.m(content);
			if (this.ww(sectionName, "EVDEFEN"))
			{
				result.uy("&", "&amp;");
				result.uy("<", "&lt;");
				result.uy(">", "&gt;");
			}
			else
			{
				result.m(fallback);
			}
			iuf.m(result.i());
			Object formatted = iuf.i();
			return (string) formatted;
		}

		/// <summary>
		/// Fills four parallel lists for the current element, so that WriteStartTag can pair each
		/// name with the value at the same index. The order of steps is fixed: names are read, then
		/// filtered, then sorted, and only then are values computed. Doing values before the sorts
		/// would misalign the pairs.
		/// </summary>
		private void CollectAttributes(Fpv namespaceNames, Fpv attributeNames, Fpv namespaceValues, Fpv attributeValues)
		{
			GrowableByteBuffer escaped = new GrowableByteBuffer();
			FkE element = (FkE) this.Q();
			element.L(namespaceNames);
			element.m(attributeNames);
			FilterNamespaces(namespaceNames);
			SortNamespaces(namespaceNames);
			SortAttributes(attributeNames);
			for (int index = 0;index < namespaceNames.r();++index)
			{
				// Names blanked to the empty string by FilterNamespaces get an empty value so
				// indices stay aligned; WriteStartTag skips them.
				if (this.ww(namespaceNames.w(index), ""))
				{
					namespaceValues.C("");
				}
				else
				{
					EscapeAttributeValue(y(namespaceNames.w(index), true), escaped);
					namespaceValues.C(escaped.i());
				}
			}
			for (int index = 0;index < attributeNames.r();++index)
			{
				EscapeAttributeValue(J(attributeNames.w(index)), escaped);
				attributeValues.C(escaped.i());
			}
		}

		private void WriteEndTag(string name, GrowableByteBuffer output)
		{
			output.S("</");
			output.S(name);
			output.S(">");
		}

		/// <summary>
		/// Bubble sort that swaps only when ug gives a positive result, so equal names keep their
		/// order; for ["b","a"] the single comparison swaps and gives ["a","b"].
		/// </summary>
		private void SortNamespaces(Fpv names)
		{
			GrowableByteBuffer left = new GrowableByteBuffer();
			GrowableByteBuffer right = new GrowableByteBuffer();
			for (int pass = 0;pass < names.r() - 1;++pass)
			{
				for (int index = 0;index < names.r() - pass - 1;++index)
				{
					left.m(names.w(index));
					right.m(names.w(index + 1));
					if (GrowableByteBuffer.ug(left.i(), right.i()) <= 0)
					{
						continue;
					}
					names.D(index, right.i());
					names.D(index + 1, left.i());
				}
			}
		}

		/// <summary>
		/// Bubble sort over names split by this.a: names whose prefix passes Sc("") move ahead of
		/// prefixed ones and are ordered by local part; two prefixed names are ordered by y applied
		/// to wU("xmlns:", prefix), then by local part.
		/// </summary>
		private void SortAttributes(Fpv names)
		{
			GrowableByteBuffer firstPrefix = new GrowableByteBuffer();
			GrowableByteBuffer firstLocal = new GrowableByteBuffer();
			GrowableByteBuffer secondPrefix = new GrowableByteBuffer();
			GrowableByteBuffer secondLocal = new GrowableByteBuffer();
			GrowableByteBuffer first = new GrowableByteBuffer();
			GrowableByteBuffer second = new GrowableByteBuffer();
			for (int pass = 0;pass < names.r() - 1;++pass)
			{
				for (int index = 0;index < names.r() - pass - 1;++index)
				{
					first.m(names.w(index));
					second.m(names.w(index + 1));
					this.a(first.i(), firstPrefix, firstLocal);
					this.a(second.i(), secondPrefix, secondLocal);
					if (!firstPrefix.Sc("") && secondPrefix.Sc("") || firstPrefix.Sc("") && secondPrefix.Sc("") && GrowableByteBuffer.ug(firstLocal.i(), secondLocal.i()) > 0)
					{
						names.D(index, second.i());
						names.D(index + 1, first.i());
					}
					// Every case involving an unprefixed name was settled by the swap above, so
					// only two prefixed names go on to the second comparison.
					if (firstPrefix.Sc("") || secondPrefix.Sc(""))
					{
						continue;
					}
					firstPrefix.m(y(wU("xmlns:", firstPrefix.i()), true));
					secondPrefix.m(y(wU("xmlns:", secondPrefix.i()), true));
					if (GrowableByteBuffer.ug(firstPrefix.i(), secondPrefix.i()) <= 0 && (GrowableByteBuffer.ug(firstPrefix.i(), secondPrefix.i()) != 0 || GrowableByteBuffer.ug(firstLocal.i(), secondLocal.i()) <= 0))
					{
						continue;
					}
					names.D(index, second.i());
					names.D(index + 1, first.i());
				}
			}
		}

		/// <summary>
		/// Clears output and decodes references first, so a value that arrives already escaped is
		/// not escaped twice. After that it writes " as &amp;quot; and each character IsControlChar
		/// accepts as a hex reference. For example, a tab (9) becomes &amp;#x9;.
		/// </summary>
		private void EscapeAttributeValue(string value, GrowableByteBuffer output)
		{
			GrowableByteBuffer source = new GrowableByteBuffer();
			GrowableByteBuffer decoded = new GrowableByteBuffer();
			output.D();
			source.m(value);
			DecodeEntities(source.i(), decoded);
			value = decoded.i();
			int length = yx(value);
			for (int index = 0;index < length;++index)
			{
				char current = RBg.m<string>(value, index, 'ʼ', 'ʰ');
				if (current == '"')
				{
					output.S("&quot;");
				}
				else if (IsControlChar(current))
				{
					this.AppendHexReference(output, current);
				}
				else
				{
					output.SD(current);
				}
			}
		}

		/// <summary>
		/// In modes 2 and 3 the names come from the scope recorded for this element's count on the
		/// first pass, or stay empty if none exists, plus any listed prefix that has a value here
		/// or in scope. In other modes declarations are kept only when the element declares them
		/// and no ancestor already declared the same value.
		/// </summary>
		private void FilterNamespaces(Fpv names)
		{
			FkE element = (FkE) this.Q();
			if (this.IsExclusiveMode())
			{
				FkR scope = FindScope(state.L);
				if (scope == null)
				{
					names.C();
				}
				else
				{
					scope.a(names);
				}
				if (inclusivePrefixes.r() > 0)
				{
					GrowableByteBuffer value = new GrowableByteBuffer();
					GrowableByteBuffer prefix = new GrowableByteBuffer();
					Fpv inScope = new Fpv();
					B(inScope);
					Fpv matched = new Fpv();
					for (int index = 0;index < inclusivePrefixes.r();++index)
					{
						prefix.m("");
						prefix.S(inclusivePrefixes.w(index));
						value.D();
						element.T(prefix.i(), value);
						// When the element declares nothing for the prefix but B lists it as in
						// scope, the value falls back to y(prefix, false).
						if (value.O() <= 0)
						{
							int found = inScope.D(prefix.i());
							if (found != -1)
							{
								value.m(y(prefix.i(), false));
							}
						}
						if (value.O() <= 0)
						{
							continue;
						}
						if (names.D(prefix.i()) < 0)
						{
							names.C(prefix.i());
						}
						matched.Q(index);
						if (this.IsExclusiveMode())
						{
							if (scope != null)
								scope.g(prefix.i());
							PruneScopes(prefix.i(), value.i());
						}
					}
					// Matched prefixes are removed from the list by index, so a prefix consumed by
					// this element is not matched again on later ones.
					if (matched.r() > 0)
					{
						Fpv remaining = new Fpv();
						for (int index = 0;index < inclusivePrefixes.r();++index)
						{
							bool used = false;
							for (int position = 0;position < matched.r();++position)
							{
								int matchedIndex = matched.K(position);
								if (matchedIndex == index)
								{
									used = true;
									break;
								}
							}
							if (used)
							{
								continue;
							}
							remaining.C(inclusivePrefixes.w(index));
						}
						inclusivePrefixes.C();
						for (int index = 0;index < remaining.r();++index)
						{
							inclusivePrefixes.C(remaining.w(index));
						}
					}
				}
			}
			else
			{
				// When element.a() holds, every prefix listed by B that the element lacks is
				// declared on it and added to names.
				if (element.a())
				{
					Fpv prefixes = new Fpv();
					B(prefixes);
					for (int index = 0;index < prefixes.r();++index)
					{
						string prefix = prefixes.w(index);
						GrowableByteBuffer declared = new GrowableByteBuffer();
						if (!element.T(prefix, declared))
						{
							element.m(prefix, y(prefix, false));
							names.C(prefix);
						}
					}
				}
				GrowableByteBuffer declaredValue = new GrowableByteBuffer();
				for (int index = 0;index < names.r();++index)
				{
					string name = names.w(index);
					if (element.T(name, declaredValue) && !IsAlreadyDeclared(name, declaredValue.i()))
					{
						continue;
					}
					// Blanking instead of removing keeps the loop index valid and the later value
					// lists aligned.
					names.D(index, "");
				}
			}
		}

		/// <summary>
		/// Returns the index just past a recognized reference and leaves its character in result,
		/// or -1. &amp;apos; and &amp;quot; are matched whole, and &amp;#x...; and &amp;#...; are
		/// read as hex or decimal up to the next ';'. &amp;amp;, &amp;lt; and &amp;gt; give -1 and
		/// stay as written. For "&amp;#x41;" at 0, code is 4*16+1 = 65, so 'A' is produced and 6 is
		/// returned.
		/// </summary>
		private int DecodeEntity(string text, int position, GrowableByteBuffer result)
		{
			// position + 5 < length guarantees the six characters compared are present.
			if (position + 5 < yx(text) && FkS.wi(y(text, position, position + 6), "&apos;"))
			{
				result.m("'");
				return position + 6;
			}
			if (position + 5 < yx(text) && FkS.wi(y(text, position, position + 6), "&quot;"))
			{
				result.m("\"");
				return position + 6;
			}
			// Fewer than four characters from position cannot hold any numeric form, so the rest
			// is skipped.
			if (position + 3 >= yx(text))
			{
				return -1;
			}
			if (FkS.wi(y(text, position, position + 3), "&#x"))
			{
				int end = P(text, ";", position + 3);
				if (end < 0)
				{
					return -1;
				}
				int code = 0;
				for (int index = position + 3;index < end;++index)
				{
					char digit = RBg.m<string>(text, index, '͜', '͐');
					if (digit >= '0' && digit <= '9')
					{
						code = code * 16 + (digit - 48);
					}
					else if (digit >= 'a' && digit <= 'f')
					{
						code = code * 16 + (digit - 97 + 10);
					}
					else if (digit >= 'A' && digit <= 'F')
					{
						code = code * 16 + (digit - 65 + 10);
					}
					else
					{
						return -1;
					}
				}
				// Values above 255 are refused, as are non-digit characters or a missing ';'; an
				// empty digit run such as "&#;" leaves code at 0.
				if (code > 255)
				{
					return -1;
				}
				result.D();
				result.SD((char) code);
				return end + 1;
			}
			if (FkS.wi(y(text, position, position + 2), "&#"))
			{
				int end = P(text, ";", position + 2);
				if (end < 0)
				{
					return -1;
				}
				int code = 0;
				for (int index = position + 2;index < end;++index)
				{
					char digit = RBg.m<string>(text, index, 'İ', 'ļ');
					if (digit >= '0' && digit <= '9')
					{
						code = code * 10 + (digit - 48);
					}
					else
					{
						return -1;
					}
				}
				if (code > 255)
				{
					return -1;
				}
				result.D();
				result.SD((char) code);
				return end + 1;
			}
			return -1;
		}

		/// <summary>
		/// Repeatedly finds the first '&amp;': text before it is copied, then either the decoded
		/// character or a literal '&amp;' follows, and wO shortens text past what was used, so the
		/// loop ends once no '&amp;' remains. For "a&amp;b&amp;#65;" the output is "a&amp;bA".
		/// </summary>
		private void DecodeEntities(string text, GrowableByteBuffer output)
		{
			GrowableByteBuffer entity = new GrowableByteBuffer();
			while (true)
			{
				int ampersand = P(text, "&", 0);
				if (ampersand < 0)
				{
					output.S(text);
					break;
				}
				output.S(y(text, 0, ampersand));
				int next = this.DecodeEntity(text, ampersand, entity);
				if (next < 0)
				{
					output.S("&");
					text = this.wO(text, ampersand + 1);
				}
				else
				{
					output.S(entity.i());
					text = this.wO(text, next);
				}
			}
		}

		/// <summary>
		/// Writes value &amp; 255 in uppercase hex without leading zeros, collecting digits least
		/// significant first and emitting them in reverse: 31 gives F then 1, so "&amp;#x1F;". A
		/// zero value collects no digits and yields "&amp;#x;".
		/// </summary>
		private void AppendHexReference(GrowableByteBuffer output, char value)
		{
			output.S("&#x");
			Fpv digits = new Fpv();
			string[] hexDigits = new string[16];
			hexDigits[0] = "0";
			hexDigits[1] = "1";
			hexDigits[2] = "2";
			hexDigits[3] = "3";
			hexDigits[4] = "4";
			hexDigits[5] = "5";
			hexDigits[6] = "6";
			hexDigits[7] = "7";
			hexDigits[8] = "8";
			hexDigits[9] = "9";
			hexDigits[10] = "A";
			hexDigits[11] = "B";
			hexDigits[12] = "C";
			hexDigits[13] = "D";
			hexDigits[14] = "E";
			hexDigits[15] = "F";
			int remaining = value & 255;
			while (remaining > 0)
			{
				int digit = remaining % 16;
				remaining /= 16;
				digits.C(hexDigits[digit]);
			}
			for (int index = digits.r() - 1;index >= 0;--index)
			{
				output.S(digits.w(index));
			}
			output.S(";");
		}

		/// <summary>
		/// Entries blanked to the empty string are skipped only on the namespace side; attribute
		/// entries are always written, each with the value at the same index.
		/// </summary>
		private void WriteStartTag(string name, Fpv namespaceNames, Fpv attributeNames, Fpv namespaceValues, Fpv attributeValues, GrowableByteBuffer output)
		{
			output.S("<");
			output.S(name);
			for (int index = 0;index < namespaceNames.r();++index)
			{
				if (FkS.wi(namespaceNames.w(index), ""))
				{
					continue;
				}
				output.S(" ");
				output.S(namespaceNames.w(index));
				output.S("=\"");
				output.S(namespaceValues.w(index));
				output.S("\"");
			}
			for (int index = 0;index < attributeNames.r();++index)
			{
				output.S(" ");
				output.S(attributeNames.w(index));
				output.S("=\"");
				output.S(attributeValues.w(index));
				output.S("\"");
			}
			output.S(">");
		}

		/// <summary>
		/// Only the low byte is tested, so 0 through 31 and 127 qualify, and so does U+0109, whose
		/// low byte is 9.
		/// </summary>
		private bool IsControlChar(char value)
		{
			int code = value & 255;
			if (code == 127 || code >= 0 && code <= 31)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Walks ancestors from base.v() - 2 downward; the first one that declares the prefix
		/// decides by comparing its value, and the walk stops after checking the first ancestor for
		/// which a() holds. With no declaring ancestor only an empty value counts as declared, and
		/// an element that itself passes a() gets false at once.
		/// </summary>
		private bool IsAlreadyDeclared(string prefix, string value)
		{
			FkE element = (FkE) this.Q();
			if (element.a())
			{
				return false;
			}
			GrowableByteBuffer declared = new GrowableByteBuffer();
			int start = base.v() - 2;
			bool lastLevel = false;

			for (int level = start; level >= 0; --level)
			{
				if (lastLevel)
				{
					break;
				}

				FkE ancestor = (FkE) N(level);
				if (ancestor.a())
				{
					lastLevel = true;
				}

				if (ancestor.T(prefix, declared))
				{
					return declared.Sc(value);
				}
			}

			if (yx(value) == 0)
				return true;
			else
				return false;
		}

		/// <summary>
		/// Modes 2 and 3 turn on the two-pass scope tracking driven by lh and Fs.
		/// </summary>
		private bool IsExclusiveMode()
		{
			bool exclusive = base.H == 3 || base.H == 2;
			return exclusive;
		}

		/// <summary>
		/// Searches from the top of the stack, so the most recently pushed scope with that count
		/// wins; null when none matches.
		/// </summary>
		private FkR FindScope(int depth)
		{
			int index = state.d.v() - 1;
			while (index >= 0)
			{
				FkR scope = (FkR) state.d.r(index);
				if (scope.u() == depth)
				{
					return scope;
				}
				index--;
			}
			return null;
		}

		/// <summary>
		/// Scopes below the first one for which O(prefix) holds are left alone; in every later one
		/// the prefix is dropped when P yields nothing or the same value. Scopes left with L() at 0
		/// are then deleted, walking downward so removal by index skips nothing.
		/// </summary>
		private void PruneScopes(string prefix, string value)
		{
			FkR scope;
			bool found = false;

			for (int index = 0; index < state.d.v(); index++)
			{
				scope = (FkR) state.d.r(index);

				if (!found)
				{
					if (scope.O(prefix))
					{
						found = true;
					}
				}
				else
				{
					GrowableByteBuffer current = new GrowableByteBuffer();
					scope.P(prefix, current);
					if (current.O() <= 0 || current.Sc(value))
					{
						scope.J(prefix);
					}
				}
			}

			for (int index = state.d.v() - 1; index >= 0; --index)
			{
				scope = (FkR) state.d.r(index);

				if (scope.L() == 0)
				{
					state.d.je(index);
				}
			}
		}

		/// <summary>
		/// Removes only the topmost entry that is the same object as target.
		/// </summary>
		private void RemoveScope(FkR target)
		{
			int index = state.d.v() - 1;
			while (index >= 0)
			{
				FkR scope = (FkR) state.d.r(index);
				if (scope == target)
				{
					state.d.je(index);
					break;
				}
				index--;
			}
		}

		/// <summary>
		/// On node type 1 a new scope is pushed and both it and the element are tagged with the
		/// current count state.L. The scope then records each used prefix that is not already
		/// rendered by an ancestor, plus any declaration naming a listed prefix. On node type 2 the
		/// element's scope is removed when nothing was recorded in it.
		/// </summary>
		private void TrackNamespaces(int nodeType)
		{
			if (nodeType == 1)
			{
				Fpv prefixes = new Fpv();
				FkR scope = new FkR();
				ListAddProxy.R<Object, ArrayList>(state.d, scope, 777, 874);
				FkR current = (FkR) state.d.g();
				FkE element = (FkE) this.Q();
				element.a(state.L);
				current.K(state.L);
				CollectUsedPrefixes(element, prefixes);
				for (int index = 0;index < prefixes.r();++index)
				{
					if (IsPrefixRendered(prefixes.w(index)))
					{
						continue;
					}
					else
					{
						current.g(prefixes.w(index));
					}
				}
				if (inclusivePrefixes.r() > 0)
				{
					Fpv attributes = new Fpv();
					element.L(attributes);
					for (int index = 0;index < attributes.r();++index)
					{
						GrowableByteBuffer name = new GrowableByteBuffer();
						name.m(attributes.w(index));
						if (name.Sv(""))
						{
							name.m(this.wO(name.i(), 5));
							if (name.Sv(":"))
							{
								name.m(this.wO(name.i(), 1));
							}
						}
						if (inclusivePrefixes.D(name.i()) != -1)
						{
							current.g(attributes.w(index));
						}
					}
				}
				current.H(element);
			}
			else
			{
				if (nodeType == 2)
				{
					FkE element = (FkE) this.Q();
					FkR scope = FindScope(element.L());
					if (scope.L() == 0)
					{
						RemoveScope(scope);
					}
				}
			}
		}

		/// <summary>
		/// Collects ":" followed by the prefix part of each attribute name with a colon after
		/// position 0, then the element name's entry, which is the empty string when it has no
		/// colon; the element entry is therefore always present.
		/// </summary>
		private void CollectUsedPrefixes(FkE element, Fpv prefixes)
		{
			GrowableByteBuffer name = new GrowableByteBuffer();
			GrowableByteBuffer prefix = new GrowableByteBuffer();
			Fpv attributes = new Fpv();
			prefixes.C();
			int colon = -1;
			element.m(attributes);
			for (int index = 0;index < attributes.r();++index)
			{
				prefix.m("");
				name.m(attributes.w(index));
				colon = name.So(":");
				if (colon > 0)
				{
					name.H(0, colon);
					prefix.S(":");
					prefix.S(name.i());
					if (prefixes.D(prefix.i()) < 0)
					{
						prefixes.C(prefix.i());
					}
				}
			}
			prefix.m("");
			name.m(element.P());
			colon = name.So(":");
			if (colon > 0)
			{
				name.H(0, colon);
				prefix.S(":");
				prefix.S(name.i());
			}
			if (prefixes.D(prefix.i()) < 0)
			{
				prefixes.C(prefix.i());
			}
		}

		/// <summary>
		/// The nearest ancestor whose scope records the prefix decides by comparing D(prefix,
		/// level) with y(prefix, true); with no such ancestor the prefix counts as rendered only
		/// when ww matches y(prefix, true) with the empty string.
		/// </summary>
		private bool IsPrefixRendered(string prefix)
		{
			for (int level = base.v() - 2;level >= 0;level--)
			{
				FkE ancestor = (FkE) N(level);
				FkR scope = FindScope(ancestor.L());
				if (scope != null)
				{
					if (scope.O(prefix))
					{
						GrowableByteBuffer rendered = new GrowableByteBuffer();
						rendered.m(D(prefix, level));
						return rendered.Sc(y(prefix, true));
					}
				}
			}
			if (this.ww("", y(prefix, true)))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// state.L is advanced before anything else, and Fs restarts it between passes, so both
		/// passes give each element the same number. During the first pass in modes 2 and 3, events
		/// only feed TrackNamespaces. Otherwise the node type chooses the output: 1 start tag, 2
		/// end tag, 5 instruction, 3 unchanged in modes 1, 3 and 5, 0 text, 6 FormatSection, and 4
		/// only with iur set.
		/// </summary>
		protected internal override void lh(int nodeType, string text, string kind, string name, string endName)
		{
			if (nodeType == 1)
			{
				state.L = state.L + 1;
			}
			if (IsExclusiveMode() && this.p == 0)
			{
				TrackNamespaces(nodeType);
			}
			else
			{
				if (nodeType == 1)
				{
					Fpv namespaceNames = new Fpv();
					Fpv attributeNames = new Fpv();
					Fpv namespaceValues = new Fpv();
					Fpv attributeValues = new Fpv();
					GrowableByteBuffer tag = new GrowableByteBuffer();
					this.CollectAttributes(namespaceNames, attributeNames, namespaceValues, attributeValues);
					WriteStartTag(name, namespaceNames, attributeNames, namespaceValues, attributeValues, tag);
					pY(nodeType, tag.i());
				}
				else
				{
					if (nodeType == 2)
					{
						GrowableByteBuffer tag = new GrowableByteBuffer();
						WriteEndTag(endName, tag);
						pY(nodeType, tag.i());
					}
					else
					{
						if (nodeType == 5)
						{
							GrowableByteBuffer instruction = new GrowableByteBuffer();
							instruction.m(CanonicalizeProcessingInstruction(text));
							// Instructions for which SL("xml version") holds are dropped, as are
							// empty results, which is what input without '<' produces.
							if (instruction.SL("xml version"))
							{
								return;
							}
							if (instruction.O() == 0)
							{
								return;
							}
							pY(nodeType, instruction.i());
						}
						else
						{
							if (nodeType == 3)
							{
								if (base.H == 1 || base.H == 3 || base.H == 5)
								{
									pY(nodeType, text);
								}
							}
							else
							{
								if (nodeType == 0)
								{
									pY(nodeType, CanonicalizeText(text));
								}
								else
								{
									if (nodeType == 6)
									{
										pY(nodeType, FormatSection(kind, name, text));
									}
									else
									{
										if (nodeType == 4)
										{
											if (iur)
											{
												pY(nodeType, CanonicalizeText(text));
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
		/// In modes 2 and 3 the first call ends the recording pass, sets p to 1, restarts the count
		/// and runs jf and Z. The next call resets p and the count, passes the stack to RXH.a and
		/// finishes through base.Fs. Other modes finish through base.Fs at once.
		/// </summary>
		protected internal override void Fs()
		{
			if (IsExclusiveMode())
			{
				if (this.p == 0)
				{
					this.p = 1;
					state.L = 0;
					jf();
					Z();
				}
				else
				{
					this.p = 0;
					state.L = 0;
					RXH.a<ArrayList>(state.d, 713, 693);
					base.Fs();
				}
			}
			else
			{
				base.Fs();
			}
		}

		/// <summary>
		/// Node types 5 and 3 met while base.v() is 0 get a leading newline if anything was written
		/// before, and they set T, so the next nonempty write starts with a newline. For an
		/// instruction followed by a start tag the output is the instruction, a newline, then the
		/// tag.
		/// </summary>
		protected internal override void pY(int nodeType, string text)
		{
			if ((nodeType == 5 || nodeType == 3) && base.v() == 0)
			{
				if (state.B)
				{
					base.tr("\n");
				}
				base.tr(text);
				state.T = true;
			}
			else
			{
				if (state.T && yx(text) > 0)
				{
					base.tr("\n");
					state.T = false;
				}
				base.tr(text);
			}
			// B is set by the first nonempty write and is cleared again only by Reset.
			if (state.B == false && yx(text) > 0)
			{
				state.B = true;
			}
		}

		/// <summary>
		/// Runs a step loop whose next step is read from shared tables, and case 7 also writes into
		/// ndg.Dc[30]. Only step 3 reads matches[index]; step 2 returns whatever result holds, cast
		/// to Match, which is null if step 3 never ran.
		/// </summary>
		internal static Match W<T0>(T0 matches, int index, char first, char second) where T0 : MatchCollection
		{
			Group result = null;
			int square = 0;
			int counter = 0;
			int step = 1;
			while (true)
			{
				switch (step)
				{
					case 0:
						result = null;
						step = ndg.Dc[140] - 58443;
						break;

					case 2:
						return (Match) result;

					case 3:
						result = matches[index];
						step = execmodel.SourcePath.Q[77] - 163;
						break;

					case 4:
						step = 7;
						break;

					case 7:
						if ((((first ^ second) - 105) ^ counter) == 0)
						{
							step = 3;
						}
						else
						{
							ndg.Dc[30] = (char) (ndg.Dc[30] * MelmeTro.AppOps.GetUsers.DH[82] & 156);
							step = nYd.t[186] - 154;
						}
						break;

					case 8:
						if (square % 2 != 0)
						{
							step = MelmeTro.AppOps.GetUsers.DH[87] - 235;
						}
						else
						{
							step = 2;
						}
						break;

					case 11:
						counter++;
						square = second * second;
						square = second + square;
						step = 8;
						break;

					default:
						counter = 0;
						step = 7;
						break;
				}
			}
		}
	}
}
