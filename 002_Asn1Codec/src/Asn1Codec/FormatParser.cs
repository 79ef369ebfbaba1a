/*
 * A character-driven state machine turns a format string into a list of segments: plain text
 * strings and FormatItem objects for bracketed parts. Inside brackets, a name before '.' becomes
 * the source item, a name before '|' or ']' becomes the attribute, and a name before '(' becomes a
 * call. After '|', each formatter name with optional plain or quoted parameters becomes a
 * FormatterInvoker. Nested names and parameters are parsed by new FormatParser instances. Render
 * and Evaluate later join the segments against a RequestContext, and text without brackets is kept
 * as a static value.
 */
using System;

namespace Asn1Codec
{
	internal sealed class FormatParser
	{
		public FormatParser(string c, PathNode2 d) : this(c, d, false)
		{
		}

		/// <summary>
		/// Passing true skips Complete, leaving the parser in its current state with the buffer
		/// unflushed; the two-argument constructor always completes.
		/// </summary>
		public FormatParser(string c, PathNode2 d, bool e)
		{
			this.expression = string.Empty;
			this.currentItem = null;
			this.functionName = string.Empty;
			this.parameters = new ObjectStack2();
			this.staticValue = string.Empty;
			this.bracketDepth = 0;
			this.previousState = StateText;
			this.state = StateText;
			this.buffer = null;
			this.segments = new ObjectStack2();
			this.hasFormatters = false;
			this.node = d;
			this.staticValue = string.Empty;
			this.buffer = new TextBuilder(c.Length + 32);
			this.Parse(c);
			if (!e)
			{
				this.Complete();
			}
		}

		public void Parse(string c)
		{
			// The expression accumulates every chunk, so error messages and ToString show all text
			// seen so far.
			this.expression = this.expression + c;
			if (c.Length == 0)
			{
				return;
			}
			for (int i = 0; i < c.Length; i++)
			{
				char c2 = c[i];
				switch (c2)
				{
				case '[':
					// An opening bracket in text flushes pending literal text as a segment and
					// starts a fresh item; hasFormatters marks the string as needing runtime
					// evaluation.
					if (this.state == StateText)
					{
						this.hasFormatters = true;
						if (this.buffer.Length > 0)
						{
							this.segments.Push(this.buffer.ToString());
						}
						this.currentItem = new FormatItem();
						this.buffer.SetLength(0);
						this.state = StateItem;
					}
					else if (this.state == StateEscape && this.previousState == StateText)
					{
						this.buffer.Append('[');
						this.state = this.previousState;
					}
					else if (this.state == StateAttribute || this.state == StateItem)
					{
						this.buffer.Append('[');
						this.bracketDepth++;
					}
					else if (this.state == StateFormatter)
					{
						throw new SourceSyntaxException("mirorel:format", string.Concat("Malformed formatter, formatter name must be specified. Evaluating ", this.expression), this.node);
					}
					else
					{
						this.AppendCharacter(c2);
					}
					break;
				// In text a backslash starts an escape, while inside quoted parameters it starts a
				// quoted escape that remembers which quote to return to.
				case '\\':
					if (this.state == StateText)
					{
						this.previousState = this.state;
						this.state = StateEscape;
					}
					else if (this.state == StateSingleQuoted || this.state == StateDoubleQuoted)
					{
						this.previousState = this.state;
						this.state = StateQuotedEscape;
					}
					else if (this.state == StateEscape)
					{
						this.state = this.previousState;
						this.buffer.Append('\\');
					}
					else
					{
						this.AppendCharacter(c2);
					}
					break;
				case ']':
					// A ']' after formatters closes the item: the pending formatter name, if any,
					// becomes an invoker with the parameters gathered so far, then the item is
					// stored and parsing returns to text.
					if (this.state == StateFormatter)
					{
						string text = this.buffer.ToString().Trim();
						if (text.Length > 0)
						{
							this.currentItem.Segments.Push(new FormatterInvoker(text, this.parameters, c, this.node));
						}
						this.segments.Push(this.currentItem);
						this.currentItem = new FormatItem();
						this.parameters = new ObjectStack2();
						this.buffer.SetLength(0);
						this.state = StateText;
					}
					else if (this.state == StateAttribute || this.state == StateItem)
					{
						// Closing an item that has no formatters makes the name its attribute and
						// adds a FormatterInvoker built from the node alone as segment 0.
						if (this.bracketDepth == 0)
						{
							if (this.buffer.Length == 0)
							{
								throw new SourceSyntaxException("mirorel:format", "Invalid formatter, attribute name must be specified.", this.node);
							}
							this.currentItem.nestedFormatter = new FormatParser(this.buffer.ToString().Trim(), this.node, false);
							this.currentItem.Segments.Push(new FormatterInvoker(this.node, c));
							this.segments.Push(this.currentItem);
							this.currentItem = new FormatItem();
							this.buffer.SetLength(0);
							this.state = StateText;
						}
						else
						{
							this.bracketDepth--;
							this.buffer.Append(']');
						}
					}
					else if (this.state == StateEscape && this.previousState == StateText)
					{
						this.buffer.Append(']');
						this.state = this.previousState;
					}
					else
					{
						this.AppendCharacter(c2);
					}
					break;
				case '|':
					// A '|' after an item name ends the attribute and begins the formatter chain;
					// at nested depth it stays part of the name.
					if (this.state == StateAttribute || this.state == StateItem)
					{
						if (this.bracketDepth == 0)
						{
							if (this.buffer.Length == 0)
							{
								throw new SourceSyntaxException("mirorel:format", "Invalid formatter, attribute name must be specified.", this.node);
							}
							this.currentItem.nestedFormatter = new FormatParser(this.buffer.ToString().Trim(), this.node, false);
							this.buffer.SetLength(0);
							this.state = StateFormatter;
						}
						else
						{
							this.AppendCharacter(c2);
						}
					}
					else if (this.state == StateFormatter)
					{
						string text = this.buffer.ToString().Trim();
						if (text.Length > 0)
						{
							this.currentItem.Segments.Push(new FormatterInvoker(text, this.parameters, c, this.node));
						}
						this.parameters = new ObjectStack2();
						this.buffer.SetLength(0);
						this.state = StateFormatter;
					}
					else
					{
						this.AppendCharacter(c2);
					}
					break;
				// Inside a text escape, n, r and t become newline, carriage return and tab. Inside
				// quotes they stay as a backslash plus a letter, and the nested parser built from
				// the quoted text then converts them.
				case 'n':
					if (this.state == StateEscape)
					{
						this.buffer.Append('\n');
						this.state = this.previousState;
					}
					else
					{
						this.AppendCharacter(c2);
					}
					break;
				case 'r':
					if (this.state == StateEscape)
					{
						this.buffer.Append('\r');
						this.state = this.previousState;
					}
					else
					{
						this.AppendCharacter(c2);
					}
					break;
				case 't':
					if (this.state == StateEscape)
					{
						this.buffer.Append('\t');
						this.state = this.previousState;
					}
					else
					{
						this.AppendCharacter(c2);
					}
					break;
				case '"':
					// An opening quote in parameter state discards any text before it. The
					// matching closing quote parses the contents as a nested parameter, and a
					// quote of the other kind is kept literally.
					if (this.state == StateParameters)
					{
						this.buffer.SetLength(0);
						this.state = StateDoubleQuoted;
					}
					else if (this.state == StateQuotedEscape)
					{
						this.buffer.Append('"');
						this.state = this.previousState;
					}
					else if (this.state == StateDoubleQuoted)
					{
						this.parameters.Push(new FormatParser(this.buffer.ToString(), this.node, false));
						this.buffer.SetLength(0);
						this.state = StateAfterQuoted;
					}
					else
					{
						this.AppendCharacter(c2);
					}
					break;
				case '\'':
					if (this.state == StateParameters)
					{
						this.buffer.SetLength(0);
						this.state = StateSingleQuoted;
					}
					else if (this.state == StateQuotedEscape)
					{
						this.buffer.Append('\'');
						this.state = this.previousState;
					}
					else if (this.state == StateSingleQuoted)
					{
						this.parameters.Push(new FormatParser(this.buffer.ToString(), this.node, false));
						this.buffer.SetLength(0);
						this.state = StateAfterQuoted;
					}
					else
					{
						this.AppendCharacter(c2);
					}
					break;
				case '(':
					// A '(' after a formatter name starts its parameter list; the name is held in
					// functionName until ')'.
					if (this.state == StateFormatter)
					{
						this.functionName = this.buffer.ToString().Trim();
						this.buffer.SetLength(0);
						this.state = StateParameters;
					}
					else if ((this.state == StateAttribute || this.state == StateItem) && this.bracketDepth == 0)
					{
						if (this.buffer.Length == 0)
						{
							throw new SourceSyntaxException("mirorel:format", "Invalid formatter, class and function name must be specified.", this.node);
						}
						string text = this.buffer.ToString().Trim();
						this.currentItem.ItemKind = FormatItem.KindCall;
						this.currentItem.nestedFormatter = new FormatParser(text, this.node, false);
						this.buffer.SetLength(0);
						this.functionName = "FUNC";
						this.state = StateParameters;
					}
					else
					{
						this.AppendCharacter(c2);
					}
					break;
				case '.':
					// A top-level '.' splits the item name, so "[a.b.c]" has source "a" and
					// attribute "b.c", because in attribute state later dots are ordinary
					// characters.
					if (this.state == StateItem && this.bracketDepth == 0)
					{
						if (this.buffer.Length == 0)
						{
							throw new SourceSyntaxException("mirorel:format", "Invalid formatter, the item name is empty.", this.node);
						}
						if (this.currentItem.sourceFormatter != null)
						{
							throw new SourceSyntaxException("mirorel:format", "Invalid formatter", this.node);
						}
						this.currentItem.sourceFormatter = new FormatParser(this.buffer.ToString().Trim(), this.node, false);
						this.buffer.SetLength(0);
						this.state = StateAttribute;
					}
					else
					{
						this.AppendCharacter(c2);
					}
					break;
				case ',':
					// Unquoted parameters are trimmed, and each one becomes its own nested parser.
					// An empty one between commas still counts, so "f(a,,b)" has three parameters.
					if (this.state == StateParameters)
					{
						this.parameters.Push(new FormatParser(this.buffer.ToString().Trim(), this.node, false));
						this.buffer.SetLength(0);
						this.state = StateParameters;
					}
					else if (this.state == StateAfterQuoted)
					{
						string text = this.buffer.ToString().Trim();
						if (text.Length > 0)
						{
							throw new SourceSyntaxException("mirorel:format", string.Concat("Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating ", this.expression), this.node);
						}
						this.buffer.SetLength(0);
						this.state = StateParameters;
					}
					else
					{
						this.AppendCharacter(c2);
					}
					break;
				case ')':
					// The ')' creates the invoker at once, so a following '|' or ']' with an empty
					// buffer adds nothing more. A trailing empty parameter is dropped, so "f(a,)"
					// has one.
					if (this.state == StateParameters)
					{
						string text = this.buffer.ToString().Trim();
						if (text.Trim().Length > 0)
						{
							this.parameters.Push(new FormatParser(text, this.node, false));
						}
						this.currentItem.Segments.Push(new FormatterInvoker(this.functionName, this.parameters, c, this.node));
						this.functionName = string.Empty;
						this.parameters = new ObjectStack2();
						this.buffer.SetLength(0);
						this.state = StateFormatter;
					}
					else if (this.state == StateAfterQuoted)
					{
						// Here the invoker is pushed before the text after the closing quote is
						// checked.
						this.currentItem.Segments.Push(new FormatterInvoker(this.functionName, this.parameters, c, this.node));
						this.functionName = string.Empty;
						this.parameters = new ObjectStack2();
						if (this.buffer.ToString().Trim().Length > 0)
						{
							throw new SourceSyntaxException("mirorel:format", string.Concat("Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating ", this.expression), this.node);
						}
						this.buffer.SetLength(0);
						this.state = StateFormatter;
					}
					else
					{
						this.AppendCharacter(c2);
					}
					break;
				default:
					this.AppendCharacter(c2);
					break;
				}
			}
		}

		private void AppendCharacter(char c)
		{
			// After a backslash that no case handled, both the backslash and the character are
			// kept, so "\x" stays "\x".
			if (this.state == StateEscape || this.state == StateQuotedEscape)
			{
				this.buffer.Append("\\" + c);
				this.state = this.previousState;
			}
			else
			{
				this.buffer.Append(c);
			}
		}

		/// <summary>
		/// Returns empty text when there are no brackets. Literal text before the first item is
		/// dropped, so for "a[x]b" the result is x's result followed by "b".
		/// </summary>
		public string Evaluate(RequestContext c)
		{
			if (!this.hasFormatters)
			{
				return string.Empty;
			}
			string text = string.Empty;
			bool flag = false;
			for (int i = 0; i < this.segments.GetCount(); i++)
			{
				object obj = this.segments.GetAt(i);
				if (obj is string)
				{
					if (flag)
					{
						text += (string)obj;
					}
				}
				else
				{
					text += ((FormatItem)obj).Resolve(c, this.node);
					flag = true;
				}
			}
			return text;
		}

		/// <summary>
		/// Returns only the literal text before the first item, which for "a[x]b" is "a".
		/// </summary>
		public string GetRawValue()
		{
			if (!this.hasFormatters)
			{
				return this.staticValue;
			}
			string text = string.Empty;
			for (int i = 0; i < this.segments.GetCount(); i++)
			{
				object obj = this.segments.GetAt(i);
				if (!(obj is string))
				{
					break;
				}
				text += (string)obj;
			}
			return text;
		}

		public string Render(RequestContext c)
		{
			string text = string.Empty;
			// A null context is allowed only when there is nothing to resolve.
			if (c == null && this.hasFormatters)
			{
				throw new SourceSyntaxException("mirorel:format", "Strings with formatters can only be evaluated at runtime.", this.node);
			}
			if (!this.hasFormatters)
			{
				return this.staticValue;
			}
			for (int i = 0; i < this.segments.GetCount(); i++)
			{
				object obj = this.segments.GetAt(i);
				if (obj is string)
				{
					text += (string)obj;
				}
				else
				{
					string text2 = ((FormatItem)obj).Resolve(c, this.node);
					// A single-segment expression returns the item's result unchanged, so a null
					// result stays null instead of becoming empty.
					if (this.segments.GetCount() == 1)
					{
						text = text2;
					}
					else if (text2 != null)
					{
						text += text2;
					}
				}
			}
			return text;
		}

		private void Complete()
		{
			// A trailing lone backslash is kept as a literal backslash.
			if (this.state == StateEscape)
			{
				this.buffer.Append('\\');
				this.state = this.previousState;
			}
			// Any other unfinished state, such as an unclosed bracket or quote, is a syntax error.
			if (this.state != StateText)
			{
				throw new SourceSyntaxException("mirorel:format", "Malformed formatter. Evaluating " + this.expression, this.node);
			}
			if (!this.hasFormatters)
			{
				this.staticValue = this.buffer.ToString();
			}
			if (this.buffer.Length > 0)
			{
				this.segments.Push(this.buffer.ToString());
			}
			// Parse must not be called after this point, because it appends to the buffer.
			this.buffer = null;
		}

		public bool IsRuntime()
		{
			return this.hasFormatters;
		}

		public override string ToString()
		{
			return this.expression;
		}

		/// <summary>
		/// These state numbers are only compared for equality, so their order carries no meaning.
		/// </summary>
		private const int StateAttribute = 3;

		private const int StateAfterQuoted = 4;

		private const int StateEscape = 2;

		private const int StateFormatter = 7;

		private const int StateItem = 8;

		private const int StateParameters = 5;

		private const int StateDoubleQuoted = 9;

		private const int StateSingleQuoted = 6;

		private const int StateText = 1;

		private const int StateQuotedEscape = 10;

		private FormatItem currentItem;

		/// <summary>
		/// Holds the parameters for the formatter being read, and is replaced by a new stack once
		/// handed to an invoker.
		/// </summary>
		private ObjectStack2 parameters;

		private bool hasFormatters;

		/// <summary>
		/// Counts unmatched '[' inside the current item name and must be zero for '|', ']', '(' or
		/// '.' to act as delimiters.
		/// </summary>
		private int bracketDepth;

		private PathNode2 node;

		private int state;

		private string expression;

		private string functionName;

		private string staticValue;

		/// <summary>
		/// Holds the state to restore when an escape sequence finishes.
		/// </summary>
		private int previousState;

		private TextBuilder buffer;

		private ObjectStack2 segments;
	}
}
