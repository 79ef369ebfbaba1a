/*
 * Compiles a template string into an ordered list of literal text pieces and bracketed formatter
 * parts, then renders it against a feed context. Parse runs a character-by-character state
 * machine. The shared state record holds the current state, the escape return state, the source
 * text and the pending formatter name, while buffer collects the current token. Each bracketed
 * part records a name, an optional item name and a chain of formatter invocations, and these names
 * and arguments are parsed as nested templates. Finish must run after the last Parse call, and
 * then Render or EvaluateWith walk the parts.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Web.UI;
using MelmeTro;

namespace Ciphers
{
internal sealed class FormatTemplate
{
	/// <summary>
	/// Parser states held in state.Flags, which Parse compares against the same numbers written as
	/// literals: 1 text, 2 escape in text, 8 item name after '[', 3 attribute after '.', 7 after a
	/// name, 5 argument list, 6 and 9 inside single or double quotes, 4 after a closing quote, 10
	/// escape inside quotes.
	/// </summary>
	private const int StateAttribute = 3;
	private const int StateAfterQuote = 4;
	private const int StateEscape = 2;
	private const int StateAfterFormatter = 7;
	private const int StateItemName = 8;
	private const int StateArguments = 5;
	private const int StateDoubleQuoted = 9;
	private const int StateSingleQuoted = 6;
	private const int StateText = 1;
	private const int StateQuotedEscape = 10;
	private FormatPart currentPart;
	/// <summary>
	/// Arguments for the invocation being parsed; a fresh list is started after each invocation is
	/// created, so lists are never shared.
	/// </summary>
	private ObjectList arguments;
	private bool hasFormatters;
	/// <summary>
	/// Ordered output pieces: strings for literal text and FormatPart objects for bracketed
	/// formatters.
	/// </summary>
	private ObjectList parts;
	/// <summary>
	/// Plain text result, filled by Finish only when no '[' was seen.
	/// </summary>
	private string literal;
	/// <summary>
	/// Count of unmatched '[' inside a name, so in [a[b]] only the outer ']' closes the part.
	/// </summary>
	private int depth;
	private TextBuilder buffer;
	/// <summary>
	/// Key accumulates all source passed to Parse, Value is the pending formatter name, Size is the
	/// state to return to after an escape, Flags is the current state, and Owner is the node
	/// reported in errors.
	/// </summary>
	private SpecialFolderEntry.EntryRecord state;
	public FormatTemplate(string b, FeedNode e)
		: this(b, e, false)
	{
	}

	/// <summary>
	/// When i is true Finish is skipped, so trailing text stays buffered and the parse state is
	/// kept for further Parse calls.
	/// </summary>
	public FormatTemplate(string b, FeedNode e, bool i)
	{
		state = new SpecialFolderEntry.EntryRecord();
		state.Key = "";
		currentPart = null;
		state.Value = "";
		arguments = new ObjectList();
		literal = "";
		depth = 0;
		state.Size = 1;
		state.Flags = 1;
		buffer = null;
		parts = new ObjectList();
		hasFormatters = false;
		state.Owner = e;
		literal = "";
		buffer = new TextBuilder(b.Length + 32);
		Parse(b);
		if (!i)
		{
			Finish();
		}
	}

	/// <summary>
	/// Appends b to state.Key even when b is empty. Example: "Hi [name|upper]" stores "Hi " as
	/// text, makes "name" the fallback on '|', and on ']' adds an invocation named "upper" before
	/// storing the part.
	/// </summary>
	public void Parse(string b)
	{
		state.Key = state.Key + b;
		if (b.Length == 0)
		{
			return;
		}
		for (int i = 0; i < b.Length; i++)
		{
			char c = b[i];
			switch (c)
			{
			case '[':
				// An opening bracket in text flushes pending literal text as its own part and
				// begins an item-name token.
				if (state.Flags == 1)
				{
					hasFormatters = true;
					if (buffer.Length > 0)
					{
						parts.AddItem(buffer.ToString());
					}
					currentPart = new FormatPart();
					buffer.SetLength(0);
					state.Flags = 8;
				}
				else if (state.Flags == 2 && state.Size == 1)
				{
					buffer.AppendChar('[');
					state.Flags = state.Size;
				}
				else if (state.Flags == 3 || state.Flags == 8)
				{
					buffer.AppendChar('[');
					depth++;
				}
				else if (state.Flags == 7)
				{
					throw new LocatedMirorelException("mirorel:format", "Malformed formatter, formatter name must be specified. Evaluating " + state.Key, state.Owner);
				}
				else
				{
					AppendLiteral(c);
				}
				break;
			case ']':
				if (state.Flags == 7)
				{
					// Any trimmed name left in the buffer becomes the last invocation. An empty
					// one, as in "[x|]", adds nothing, and a part with no invocations evaluates to
					// "".
					string value = buffer.ToString().Trim();
					if (value.Length > 0)
					{
						currentPart.arguments.AddItem(new FormatterInvocation(value, arguments, b, state.Owner));
					}
					parts.AddItem(currentPart);
					currentPart = new FormatPart();
					arguments = new ObjectList();
					buffer.SetLength(0);
					state.Flags = 1;
				}
				else if (state.Flags == 3 || state.Flags == 8)
				{
					if (depth == 0)
					{
						if (buffer.Length == 0)
						{
							throw new LocatedMirorelException("mirorel:format", "Invalid formatter, attribute name must be specified.", state.Owner);
						}
						// At depth 0 the buffer is the name; a default invocation is added so a
						// plain [name] still has one step to evaluate.
						currentPart.fallback = new FormatTemplate(buffer.ToString().Trim(), state.Owner, false);
						currentPart.arguments.AddItem(new FormatterInvocation(state.Owner, b));
						parts.AddItem(currentPart);
						currentPart = new FormatPart();
						buffer.SetLength(0);
						state.Flags = 1;
					}
					else
					{
						depth--;
						buffer.AppendChar(']');
					}
				}
				else if (state.Flags == 2 && state.Size == 1)
				{
					buffer.AppendChar(']');
					state.Flags = state.Size;
				}
				else
				{
					AppendLiteral(c);
				}
				break;
			case '|':
				// '|' closes the name without a default invocation, so the first named formatter
				// after it receives the item lookup in FormatPart.Evaluate.
				if ((state.Flags == 3 || state.Flags == 8) && depth == 0)
				{
					if (buffer.Length == 0)
					{
						throw new LocatedMirorelException("mirorel:format", "Invalid formatter, attribute name must be specified.", state.Owner);
					}
					currentPart.fallback = new FormatTemplate(buffer.ToString().Trim(), state.Owner, false);
					buffer.SetLength(0);
					state.Flags = 7;
				}
				else if (state.Flags == 7)
				{
					// A formatter without parentheses, such as "upper" in "[x|upper|trim]",
					// becomes an invocation with no arguments, and the state stays 7 for the next
					// name.
					string value = buffer.ToString().Trim();
					if (value.Length > 0)
					{
						currentPart.arguments.AddItem(new FormatterInvocation(value, arguments, b, state.Owner));
					}
					arguments = new ObjectList();
					buffer.SetLength(0);
					state.Flags = 7;
				}
				else
				{
					AppendLiteral(c);
				}
				break;
			case 'n':
				// \n, \r and \t become control characters only in plain text; inside quotes state
				// 10 routes them to AppendLiteral, which keeps the backslash.
				if (state.Flags == 2)
				{
					buffer.AppendChar('\n');
					state.Flags = state.Size;
				}
				else
				{
					AppendLiteral(c);
				}
				break;
			case 'r':
				if (state.Flags == 2)
				{
					buffer.AppendChar('\r');
					state.Flags = state.Size;
				}
				else
				{
					AppendLiteral(c);
				}
				break;
			case 't':
				if (state.Flags == 2)
				{
					buffer.AppendChar('\t');
					state.Flags = state.Size;
				}
				else
				{
					AppendLiteral(c);
				}
				break;
			case '\\':
				if (state.Flags == 1)
				{
					state.Size = state.Flags;
					state.Flags = 2;
				}
				else if (state.Flags == 6 || state.Flags == 9)
				{
					state.Size = state.Flags;
					state.Flags = 10;
				}
				else if (state.Flags == 2)
				{
					state.Flags = state.Size;
					buffer.AppendChar('\\');
				}
				else
				{
					AppendLiteral(c);
				}
				break;
			case '(':
				if (state.Flags == 7)
				{
					state.Value = buffer.ToString().Trim();
					buffer.SetLength(0);
					state.Flags = 5;
				}
				else if ((state.Flags == 3 || state.Flags == 8) && depth == 0)
				{
					// '(' directly after the name marks a function call named "FUNC" whose buffer
					// is the function name; for "[a.b(x)]" itemName is "a" and fallback is "b".
					if (buffer.Length == 0)
					{
						throw new LocatedMirorelException("mirorel:format", "Invalid formatter, class and function name must be specified.", state.Owner);
					}
					currentPart.callKind = 1;
					currentPart.fallback = new FormatTemplate(buffer.ToString().Trim(), state.Owner, false);
					buffer.SetLength(0);
					state.Value = "FUNC";
					state.Flags = 5;
				}
				else
				{
					AppendLiteral(c);
				}
				break;
			case '.':
				// Only the first '.' splits item from attribute, since state 3 sends later dots to
				// literal text.
				if (state.Flags == 8 && depth == 0)
				{
					if (buffer.Length == 0)
					{
						throw new LocatedMirorelException("mirorel:format", "Invalid formatter, the item name is empty.", state.Owner);
					}
					if (currentPart.itemName != null)
					{
						throw new LocatedMirorelException("mirorel:format", "Invalid formatter", state.Owner);
					}
					currentPart.itemName = new FormatTemplate(buffer.ToString().Trim(), state.Owner, false);
					buffer.SetLength(0);
					state.Flags = 3;
				}
				else
				{
					AppendLiteral(c);
				}
				break;
			case ',':
				if (state.Flags == 5)
				{
					// Unquoted arguments are trimmed and parsed as templates, so they can contain
					// formatters.
					arguments.AddItem(new FormatTemplate(buffer.ToString().Trim(), state.Owner, false));
					buffer.SetLength(0);
					state.Flags = 5;
				}
				else if (state.Flags == 4)
				{
					string x = buffer.ToString().Trim();
					if (x.Length > 0)
					{
						throw new LocatedMirorelException("mirorel:format", "Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating " + state.Key, state.Owner);
					}
					buffer.SetLength(0);
					state.Flags = 5;
				}
				else
				{
					AppendLiteral(c);
				}
				break;
			case ')':
				if (state.Flags == 5)
				{
					string value = buffer.ToString().Trim();
					// An empty final argument is dropped: "f()" has none, "f(a,)" has one.
					if (value.Trim().Length > 0)
					{
						arguments.AddItem(new FormatTemplate(value, state.Owner, false));
					}
					currentPart.arguments.AddItem(new FormatterInvocation(state.Value, arguments, b, state.Owner));
					state.Value = "";
					arguments = new ObjectList();
					buffer.SetLength(0);
					state.Flags = 7;
				}
				else if (state.Flags == 4)
				{
					currentPart.arguments.AddItem(new FormatterInvocation(state.Value, arguments, b, state.Owner));
					state.Value = "";
					arguments = new ObjectList();
					if (buffer.ToString().Trim().Length > 0)
					{
						throw new LocatedMirorelException("mirorel:format", "Parameter to an evaluator if quoted, should not have any other characters following it. Evaluating " + state.Key, state.Owner);
					}
					buffer.SetLength(0);
					state.Flags = 7;
				}
				else
				{
					AppendLiteral(c);
				}
				break;
			case '\'':
				if (state.Flags == 5)
				{
					buffer.SetLength(0);
					state.Flags = 6;
				}
				else if (state.Flags == 10)
				{
					buffer.AppendChar('\'');
					state.Flags = state.Size;
				}
				else if (state.Flags == 6)
				{
					// Quoted arguments keep inner whitespace but are still parsed as templates.
					arguments.AddItem(new FormatTemplate(buffer.ToString(), state.Owner, false));
					buffer.SetLength(0);
					state.Flags = 4;
				}
				else
				{
					AppendLiteral(c);
				}
				break;
			case '"':
				if (state.Flags == 5)
				{
					buffer.SetLength(0);
					state.Flags = 9;
				}
				else if (state.Flags == 10)
				{
					buffer.AppendChar('"');
					state.Flags = state.Size;
				}
				else if (state.Flags == 9)
				{
					arguments.AddItem(new FormatTemplate(buffer.ToString(), state.Owner, false));
					buffer.SetLength(0);
					state.Flags = 4;
				}
				else
				{
					AppendLiteral(c);
				}
				break;
			default:
				AppendLiteral(c);
				break;
			}
		}
	}

	/// <summary>
	/// Unknown escapes keep the backslash, so "\x" stays "\x", and the state returns to the one
	/// saved in Size.
	/// </summary>
	private void AppendLiteral(char c)
	{
		if (state.Flags == 2 || state.Flags == 10)
		{
			buffer.AppendString("\\" + c);
			state.Flags = state.Size;
		}
		else
		{
			buffer.AppendChar(c);
		}
	}

	/// <summary>
	/// Literal text before the first formatter part is dropped: parts "a", [x], "b" yield x's value
	/// followed by "b".
	/// </summary>
	public string EvaluateWith(FeedContext b)
	{
		if (!hasFormatters)
		{
			return "";
		}
		string text = "";
		bool started = false;
		for (int i = 0; i < parts.GetCount(); i++)
		{
			object obj = parts.ItemAt(i);
			if (obj is string)
			{
				if (started)
				{
					text += (string)obj;
				}
				continue;
			}
			text += ((FormatPart)obj).Evaluate(b, state.Owner);
			started = true;
		}
		return text;
	}

	/// <summary>
	/// Returns the leading literal text up to the first formatter part.
	/// </summary>
	public string FormatText()
	{
		if (!hasFormatters)
		{
			return literal;
		}
		string text = "";
		for (int i = 0; i < parts.GetCount(); i++)
		{
			object obj = parts.ItemAt(i);
			if (obj is string)
			{
				text += (string)obj;
				continue;
			}
			break;
		}
		return text;
	}

	/// <summary>
	/// A single-part template returns that part's value as is, even null; with more parts null
	/// values are skipped, so "a[x]" gives "a".
	/// </summary>
	public string Render(FeedContext b)
	{
		if (b == null && hasFormatters)
		{
			throw new LocatedMirorelException("mirorel:format", "Strings with formatters can only be evaluated at runtime.", state.Owner);
		}
		if (!hasFormatters)
		{
			return literal;
		}
		string text = "";
		for (int i = 0; i < parts.GetCount(); i++)
		{
			object obj = parts.ItemAt(i);
			if (obj is string)
			{
				text = text + (string)obj;
			}
			else
			{
				string text3 = ((FormatPart)obj).Evaluate(b, state.Owner);
				if (parts.GetCount() == 1)
				{
					text = text3;
				}
				else if (text3 != null)
				{
					text = text + text3;
				}
			}
		}
		return text;
	}

	/// <summary>
	/// An unclosed '[' or quote throws here, and a trailing lone backslash is kept as text. The
	/// buffer is released, so Parse cannot continue afterward.
	/// </summary>
	private void Finish()
	{
		if (state.Flags != 1 && state.Flags != 2)
		{
			throw new LocatedMirorelException("mirorel:format", "Malformed formatter. Evaluating " + state.Key, state.Owner);
		}
		if (state.Flags == 2)
		{
			buffer.AppendChar('\\');
		}
		if (!hasFormatters)
		{
			literal = buffer.ToString();
		}
		if (buffer.Length > 0)
		{
			parts.AddItem(buffer.ToString());
		}
		buffer = null;
	}

	public bool HasFormatters()
	{
		return hasFormatters;
	}

	public override string ToString()
	{
		return state.Key;
	}

	/// <summary>
	/// Casts b to string and splits it on e with options i; k and l are not used.
	/// </summary>
	internal static string[] SplitString<T0>(T0 b, char[] e, StringSplitOptions i, short k, char l) where T0 : class
	{
		return ((string)(object)b).Split(e, i);
	}

	/// <summary>
	/// Atomically stores e in b when b equals i and returns b's prior value; k and l are not used.
	/// </summary>
	internal static int ExchangeIfEqual(ref int b, int e, int i, int k, int l)
	{
		return Interlocked.CompareExchange(ref b, e, i);
	}

	internal static IEnumerator GetItemEnumerator<T0>(T0 b, char e, short i) where T0 : ControlCollection
	{
		return b.GetEnumerator();
	}
}
internal sealed partial class FormatPart
{
	internal const int KindLiteral = 0;

	internal const int KindEvaluated = 1;

	/// <summary>
	/// Attribute name, or function name when callKind is 1, rendered at evaluation time.
	/// </summary>
	internal FormatTemplate fallback;

	/// <summary>
	/// Item to read from; null means the current row.
	/// </summary>
	internal FormatTemplate itemName;

	internal int callKind = 0;

	internal ObjectList arguments = new ObjectList();

	/// <summary>
	/// Runs invocations as a pipeline: the first looks up the value, and each later one receives
	/// the previous text through EvaluateValueOf. For [x|upper|trim], upper reads x and trim gets
	/// upper's result.
	/// </summary>
	public string Evaluate(FeedContext b, FeedNode e)
	{
		string text = "";
		for (int i = 0; i < arguments.GetCount(); i++)
		{
			FormatterInvocation invocation = (FormatterInvocation)arguments.ItemAt(i);
			if (i == 0)
			{
				object obj = (fallback != null) ? fallback.Render(b) : null;
				if (callKind == 0)
				{
					AnnotationSource source = null;
					int channelType = 2;
					bool flag = false;
					if (itemName == null)
					{
						flag = true;
						source = b.GetCurrentRow();
						// A name starting with '@' reads from the "_feeds" item with channel type
						// 4, passing the name without its first character.
						if (obj is string && ((string)obj).Length > 0 && ((string)obj)[0] == '@')
						{
							channelType = 4;
							source = b.GetOrCreateItem("_feeds");
						}
					}
					else
					{
						string text2 = itemName.Render(b);
						// The flag is set for the current row, or when this check of the rendered
						// item name against "_" succeeds.
						if (ZipEntryMetadata.EvaluateStringCondition<string, string>(text2, "_", 986, 939))
						{
							flag = true;
						}
						source = b.TryGetItem(itemName.Render(b));
						if (source == null)
						{
							throw new LocatedMirorelException("mirorel:format", "Item " + itemName.Render(b) + " specified in the formatter, does not exist.", e);
						}
					}
					if (channelType == 4)
					{
						text = invocation.EvaluateNode(b, source, flag, ByteConverter.SubstringFromIndex(obj as string, 1), 4);
					}
					else
					{
						text = invocation.EvaluateNode(b, source, flag, obj as string, channelType);
					}
				}
				else if (callKind == 1)
				{
					object obj2 = null;
					if (itemName != null)
					{
						obj2 = itemName.Render(b);
					}
					// The rendered item name, if any, and the rendered function name go to the
					// static call.
					text = invocation.EvaluateStatic(b, obj2 as string, (string)obj);
				}
			}
			else
			{
				text = invocation.EvaluateValueOf(b, text);
			}
		}
		return text;
	}


	/// <summary>
	/// Returns the certificate at index e; g and i are not used.
	/// </summary>
	internal static X509Certificate2 PickCertificate<T0>(T0 b, int e, int g, int i)
		where T0 : X509Certificate2Collection
	{
		return b[e];
	}

}
}
