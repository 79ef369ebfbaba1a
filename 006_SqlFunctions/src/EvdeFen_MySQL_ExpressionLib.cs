/*
 * Defines four template keywords (case, catch, if and check) and a plain-text console writer for
 * items. Each keyword constructor reads and validates its XML element's attributes and throws a
 * LocatedMirorelException on bad input. After that, a keyword can either Render itself against a
 * RequestContext or Compile itself by writing source text through a DefaultCodeBuilder. Child
 * keywords are found in each child node's UserData and are rendered or compiled in document order.
 * The console writer turns each item passed to ApplySchema into text and flushes it to the
 * request's output stream.
 */
using System;

namespace SqlFunctions
{
	/// <summary>Implements the <MIRORELCaseKeyWord /> key word.</summary>
	internal sealed class CaseElement : KeywordBase
	{
		/// <summary>Regular expression used for the matching process when regex is used.</summary>
		private System.Text.RegularExpressions.Regex regex;

		/// <summary>Value as a template.</summary>
		private FormatTemplate valueTemplate;

		/// <summary>Defines how matching is done. 0 exact, 1 glob and 2 regex.</summary>
		private int matchMode;

		/// <summary>The RSL element corresponding to this case.</summary>
		private XmlElementNode element;

		/// <summary>Constructor.</summary>
		public CaseElement(XmlElementNode node)
		{
			element = node;
			matchMode = 0;
			KeywordFactory.Create(element.GetParent());
			// The parent's prefix must read "mirorel:select". Any other parent is rejected, and
			// its prefix is named in the error message.
			bool skip = element.GetParent().GetPrefix().Equals("mirorel:select");
			if (!skip)
			{
				throw new LocatedMirorelException("mirorel:case", "mirorel:case cannot be within " + element.GetParent().GetPrefix() + ".", element);
			}
			// Attributes are dispatched by local name: "value" becomes the template, "match"
			// selects the mode, and any other name is an error. matchMode starts at 0, so leaving
			// out "match" means exact matching.
			ListEnumerator attributes = element.Attributes.CreateReader();
			while (attributes.HasMore())
			{
				XmlAttributeNode attribute = (XmlAttributeNode)attributes.NextItem();
				string name = attribute.GetLocalName();
				string value = attribute.GetValue();
				skip = !name.Equals("value");
				if (!skip)
				{
					valueTemplate = new FormatTemplate(value, element);
				}
				else
				{
					skip = !name.Equals("match");
					if (!skip)
					{
						skip = !value.Equals("exact");
						if (!skip)
						{
							matchMode = 0;
						}
						else
						{
							skip = !value.Equals("glob");
							if (!skip)
							{
								matchMode = 1;
							}
							else
							{
								skip = !value.Equals("regex");
								if (!skip)
								{
									matchMode = 2;
								}
								else
								{
									throw new LocatedMirorelException("mirorel:case", "The attribute match can only take the values exact, glob and regex.", element);
								}
							}
						}
					}
					else
					{
						throw new LocatedMirorelException("mirorel:case", "Unknown attribute " + name + ".", element);
					}
				}
			}
			// "value" is checked only after the loop, so its position among the attributes does
			// not matter.
			skip = !(valueTemplate == null);
			if (!skip)
			{
				throw new LocatedMirorelException("mirorel:case", "Attribute value must be specified.", element);
			}
			// This runs last because it needs both matchMode and valueTemplate to be set.
			ValidateRegex();
		}

		/// <summary>Verifies that the regular expression is correct, if the value is constant.</summary>
		private void ValidateRegex()
		{
			// Only regex mode with a template that is not deferred is compiled here, using
			// Evaluate(null) with no context. Deferred templates are compiled per call in Matches.
			bool skip = matchMode != 2 || valueTemplate.IsDeferred();
			if (!skip)
			{
				try
				{
					regex = new System.Text.RegularExpressions.Regex(valueTemplate.Evaluate(null));
				}
				catch (NamedException ex)
				{
					// The error is rethrown with the element attached, so the report points at the
					// case element.
					throw new LocatedMirorelException("mirorel:case", ex.GetMessage(), element);
				}
			}
		}

		/// <summary>Renders the children of this case.</summary>
		public void Render(RequestContext context)
		{
			// Settings are flushed and the status code is set to the element depth before any
			// child renders, in the same way as the other keywords here.
			context.FlushSettings();
			context.SetStatusCode(element.Depth);
			ObjectList children = element.GetChildren();
			ListEnumerator enumerator = children.CreateReader();
			while (enumerator.HasMore())
			{
				XmlElementNode child = (XmlElementNode)enumerator.NextItem();
				// The keyword built for a child is kept in its UserData. Children whose UserData
				// is null are skipped.
				KeywordBase keyword = (KeywordBase)child.UserData;
				bool skip = keyword == null;
				if (!skip)
				{
					keyword.Render(context);
				}
			}
		}

		/// <summary>Returns whether the value matches this case.</summary>
		public bool Matches(string value, RequestContext context)
		{
			// Compares value against the evaluated template in the mode chosen at construction.
			// value must not be null, because mode 0 calls Equals on it. Example: with glob mode
			// and template "a*", the result comes from WildcardMatcher2 for "abc" against "a*".
			System.Text.RegularExpressions.Match match;
			bool result;
			int mode = matchMode;
			bool skip;
			switch (mode)
			{
				case 0:
					// string.Equals is ordinal and case-sensitive, so "Yes" against template "yes"
					// gives false.
					skip = !value.Equals(valueTemplate.Evaluate(context));
					if (!skip)
					{
						result = true;
					}
					else
					{
						result = false;
					}
					break;

				case 1:
					result = WildcardMatcher2.IsMatch(value, valueTemplate.Evaluate(context));
					break;

				case 2:
					// The regex is rebuilt when the template is deferred, since its text may
					// differ per request, or when none was built yet. Otherwise the instance from
					// ValidateRegex is reused. Regex.Match searches anywhere in the input, so
					// pattern "ab" matches "xaby".
					skip = !valueTemplate.IsDeferred() && regex != null;
					if (!skip)
					{
						this.regex = new System.Text.RegularExpressions.Regex(valueTemplate.Evaluate(context));
					}

					match = this.regex.Match(value);
					result = match.Success;
					break;

				default:
					result = false;
					break;
			}
			return result;
		}

		/// <summary>
		/// Compiling a case on its own is refused: a DefaultCodeBuilder reaches CompileDefault,
		/// which throws, and other builders get ThrowNotSupported. Case code is produced through
		/// CompileWithTarget instead.
		/// </summary>
		public void Compile(CodeBuilderBase builder)
		{
			bool skip = !(builder is DefaultCodeBuilder);
			if (!skip)
			{
				this.CompileDefault((DefaultCodeBuilder)builder);
			}
			else
			{
				builder.ThrowNotSupported("mirorel:case");
			}
		}

		private void CompileDefault(DefaultCodeBuilder builder)
		{
			throw new NamedException("mirorel:compile", "MIRORELCaseKeyWord only should be compiled via MIRORELSelectKeyWord.");
		}

		/// <summary>
		/// valueVariable and matchedVariable are names of variables in the generated code.
		/// matchedVariable may be null when no flag is wanted.
		/// </summary>
		public void CompileWithTarget(CodeBuilderBase builder, string valueVariable, string matchedVariable)
		{
			bool skip = !(builder is DefaultCodeBuilder);
			if (!skip)
			{
				CompileCase((DefaultCodeBuilder)builder, valueVariable, matchedVariable);
			}
			else
			{
				builder.ThrowNotSupported("mirorel:case");
			}
		}

		private void CompileCase(DefaultCodeBuilder builder, string valueVariable, string matchedVariable)
		{
			builder.WriteComment("mirorel:case").NewLine();
			builder.Write("if (");
			// The generated condition builds a new case keyword from matchMode and valueTemplate
			// and calls matches with the value variable and the current context variable. The
			// match is therefore decided when the generated code runs, not at compile time.
			builder.WriteConstructorCall("MIRORELCaseKeyWord", matchMode, valueTemplate).WriteFormat(".matches({0}, {1})) ", valueVariable, builder.CurrentContextVariable()).Write("{").NewLine().Indent();
			ObjectList children = element.GetChildren();
			ListEnumerator enumerator = children.CreateReader();
			bool skip;
			while (enumerator.HasMore())
			{
				XmlElementNode child = (XmlElementNode)enumerator.NextItem();
				KeywordBase keyword = (KeywordBase)child.UserData;
				skip = keyword == null;
				if (!skip)
				{
					// Children are compiled inside the if body in document order.
					keyword.Compile(builder);
				}
			}
			// When a flag variable is given, the generated body sets it to true after the children
			// run, so the surrounding code can tell that a case matched.
			skip = matchedVariable == null;
			if (!skip)
			{
				builder.WriteFormat("{0} = true", matchedVariable).EndStatement();
			}
			// The Outdent and closing brace balance the Indent and "{" written for the if header.
			builder.Outdent().Write("}").NewLine();
		}
	}

	/// <summary>Implements the <MIRORELCatchKeyWord /> MIROREL key word.</summary>
	internal sealed class CatchElement : KeywordBase
	{
		/// <summary>Filter on error codes this catch should handle.</summary>
		private FormatTemplate codeFilter;

		/// <summary>Filter contained in the resolved form.</summary>
		private string resolvedFilter;

		/// <summary>Replaces the error item.</summary>
		private AttributeItem errorItem;

		/// <summary>The exception triggered.</summary>
		private NamedException exception;

		/// <summary>The RSL element this keyword was created from.</summary>
		private XmlElementNode element;

		/// <summary>Has this catch been triggered?</summary>
		private bool caught = false;

		/// <summary>Variable name.</summary>
		private string variableName = null;

		/// <summary>Constructor.</summary>
		public CatchElement(XmlElementNode node)
		{
			element = node;
			caught = false;
			KeywordFactory.Create(element.GetParent());
			// The parent's namespace URI must be "call", "try", "render" or "script"; otherwise
			// construction fails.
			bool skip = element.GetParent().GetNamespaceUri().Equals("call") || element.GetParent().GetNamespaceUri().Equals("try") || element.GetParent().GetNamespaceUri().Equals("render") || element.GetParent().GetNamespaceUri().Equals("script");
			if (!skip)
			{
				throw new LocatedMirorelException("mirorel:catch", "mirorel:catch is not allowed as a child of " + element.GetParent().GetPrefix() + ".", element);
			}
			// The filter defaults to "*" when no "code" attribute is present. "code" is the only
			// attribute accepted.
			codeFilter = new FormatTemplate("*", element);
			ListEnumerator attributes = element.Attributes.CreateReader();
			while (attributes.HasMore())
			{
				XmlAttributeNode attribute = (XmlAttributeNode)attributes.NextItem();
				string name = attribute.GetLocalName();
				string value = attribute.GetValue();
				skip = !name.Equals("code");
				if (!skip)
				{
					codeFilter = new FormatTemplate(value, element);
				}
				else
				{
					throw new LocatedMirorelException("mirorel:catch", "Unknown attribute " + name + ".", element);
				}
			}
		}

		/// <returns>True if this catch has caught an exception.</returns>
		public bool IsErrorCaught()
		{
			bool result = caught;
			return result;
		}

		/// <summary>Renders the children if the pending exception is caught.</summary>
		public void Render(RequestContext context)
		{
			// Nothing is rendered unless SetError supplied a non-null exception. The result of
			// TryHandleError is stored in caught, which IsErrorCaught reports.
			context.FlushSettings();
			context.SetStatusCode(element.Depth);
			bool skip = !(exception == null);
			if (!skip)
			{
			}
			else
			{
				caught = TryHandleError(this, exception, context);
				skip = !caught;
				if (!skip)
				{
					try
					{
						ObjectList children = element.GetChildren();
						ListEnumerator enumerator = children.CreateReader();
						while (enumerator.HasMore())
						{
							XmlElementNode child = (XmlElementNode)enumerator.NextItem();
							KeywordBase keyword = (KeywordBase)child.UserData;
							skip = keyword == null;
							if (!skip)
							{
								keyword.Render(context);
							}
						}
					}
					finally
					{
						// Cleanup runs in finally, so the error item pushed by TryHandleError is
						// popped even when a child throws.
						Cleanup(this, context);
					}
				}
			}
		}

		/// <summary>Tries to catch an exception.</summary>
		public static bool TryHandleError(CatchElement catcher, NamedException error, RequestContext context)
		{
			// Decides whether this catcher handles error. On a match, it fills the catcher's error
			// item and pushes it as the current output. A null error returns false without
			// touching any state.
			bool handled;
			bool skip = !(error == null);
			if (!skip)
			{
				handled = false;
			}
			else
			{
				// The filter text is evaluated once and kept in resolvedFilter. A deferred
				// template is re-evaluated on every call.
				skip = !catcher.codeFilter.IsDeferred() && catcher.resolvedFilter != null;
				if (!skip)
				{
					catcher.resolvedFilter = catcher.codeFilter.Evaluate(context);
				}
				// The match is case-insensitive whole-string equality between the error category
				// and the filter text. For example, category "IO" matches filter "io".
				skip = !StringHelpers2.EqualsIgnoreCase(error.GetCategory(), catcher.resolvedFilter);
				if (!skip)
				{
					string message = error.GetMessage();
					AttributeItem current = context.PeekOutput();
					// The error item is created on first use under a unique name derived from
					// "_error" and reused after that. Cleanup empties the item instead of
					// discarding it.
					skip = catcher.errorItem != null && catcher.variableName != null;
					if (!skip)
					{
						catcher.variableName = context.GenerateUniqueName("_error");
						catcher.errorItem = context.GetOrAddItem(catcher.variableName);
					}
					// _description and _message both receive the short message, and _details
					// receives the full message.
					catcher.errorItem.SetAttr("_description", message);
					catcher.errorItem.SetAttr("_message", message);
					catcher.errorItem.SetAttr("_code", error.GetCategory());
					catcher.errorItem.SetAttr("_details", error.GetFullMessage());
					// Parenting the item to the previous output and pushing it makes the error
					// item the current output for the children. Cleanup undoes both steps.
					catcher.errorItem.AddParent(current);
					context.PushOutput(catcher.errorItem);
					handled = true;
				}
				else
				{
					handled = false;
				}
			}
			return handled;
		}

		/// <summary>Removes the error item pushed while handling the error.</summary>
		public static void Cleanup(CatchElement catcher, RequestContext context)
		{
			// Pops the output first, then clears attributes and parents so the reused item starts
			// empty. It must follow a successful TryHandleError on the same catcher, whose push
			// this pop undoes.
			context.PopOutput();
			catcher.errorItem.ClearAttr(null);
			catcher.errorItem.ClearParents();
		}

		/// <summary>Sets the exception this catch should handle.</summary>
		public void SetError(NamedException error)
		{
			// Resetting caught makes IsErrorCaught describe only the new exception. Passing null
			// makes Render do nothing.
			caught = false;
			exception = error;
		}

		public void Compile(CodeBuilderBase builder)
		{
			bool skip = !(builder is DefaultCodeBuilder);
			if (!skip)
			{
				this.CompileCatch((DefaultCodeBuilder)builder);
			}
			else
			{
				builder.ThrowNotSupported("mirorel:catch");
			}
		}

		private void CompileCatch(DefaultCodeBuilder builder)
		{
			bool skip = element == null;
			if (!skip)
			{
				builder.WriteDescription(element).NewLine();
			}
			// Declares a catcher variable in the generated code, initialised from codeFilter.
			string catcherVariable = builder.DeclareVariable("MIRORELCatchKeyWord", codeFilter);
			builder.EndStatement();
			// The generated guard tests the caughtEx variable first. In the emitted code, once one
			// catch has set caughtEx, later catches sharing that variable skip the exception held
			// in exr.
			builder.WriteFormat("if (!" + builder.GetVariableName("caughtEx") + " && MIRORELCatchKeyWord.Exec({0}, {1}, {2})) ", catcherVariable, builder.GetVariableName("exr"), builder.CurrentContextVariable()).Write("{").NewLine().Indent();
			builder.Write(builder.GetVariableName("caughtEx")).Write(" = true").EndStatement();
			builder.Write("try {").NewLine().Indent();
			ObjectList children = element.GetChildren();
			ListEnumerator enumerator = children.CreateReader();
			while (enumerator.HasMore())
			{
				XmlElementNode child = (XmlElementNode)enumerator.NextItem();
				KeywordBase keyword = (KeywordBase)child.UserData;
				skip = keyword == null;
				if (!skip)
				{
					keyword.Compile(builder);
				}
			}
			// The generated finally calls Cleanup, mirroring the try/finally in Render.
			builder.Outdent().Write("} finally {").NewLine().Indent();
			builder.WriteFormat("MIRORELCatchKeyWord.Cleanup({0}, {1})", catcherVariable, builder.CurrentContextVariable()).EndStatement();
			builder.Outdent().Write("}").NewLine();
			// The first Outdent closes the finally block and this one closes the guarding if.
			builder.Outdent().Write("}").NewLine();
		}
	}

	/// <summary>Represents the <c>&lt;MIRORELIfKeyWord /></c> key word.</summary>
	internal class IfElement : KeywordBase, CallHandler
	{
		/// <summary>Name of the attribute to test; fully qualified.</summary>
		protected internal FormatTemplate AttrExpr;

		/// <summary>The action to take when the condition is true.</summary>
		protected internal string ActionName;

		/// <summary>Key word to render if the test evaluates to false.</summary>
		protected internal KeywordBase ElseBranch;

		/// <summary>Name of the item containing the first attribute value to compare.</summary>
		protected internal FormatTemplate ItemExpr;

		/// <summary>Value to compare against.</summary>
		protected internal FormatTemplate ValueExpr;

		/// <summary>Expression that should be parsed and evaluated.</summary>
		protected internal FormatTemplate ExpExpr;

		/// <summary>The rsl element this keyword represents.</summary>
		protected internal XmlElementNode Node;

		/// <summary>Defines how the attribute is compared.</summary>
		protected internal string Operator = "notnull";

		/// <summary>
		/// CheckElement relies on this constructor implicitly and sets the fields itself.
		/// </summary>
		public IfElement()
		{
		}

		/// <summary>Constructor class for <c>MIRORELIfKeyWord</c></summary>
		/// <param name="node">the element of the key word</param>
		public IfElement(XmlElementNode node)
		{
			// Attribute names are tested with StringUtil.n. Operator keeps its default "notnull"
			// unless an "operator" attribute is given, which is lower-cased, so "LessThan" becomes
			// "lessthan".
			Node = node;
			ElseBranch = null;
			ListEnumerator attributes = Node.Attributes.CreateReader();
			bool skip;
			while (attributes.HasMore())
			{
				XmlAttributeNode attribute = (XmlAttributeNode)attributes.NextItem();
				string name = attribute.GetLocalName();
				string value = attribute.GetValue();
				skip = !StringUtil.n(name, "attr");
				if (!skip)
				{
					AttrExpr = new FormatTemplate(value, Node);
				}
				else
				{
					skip = !StringUtil.n(name, "value");
					if (!skip)
					{
						ValueExpr = new FormatTemplate(value, Node);
					}
					else
					{
						skip = !StringUtil.n(name, "action");
						if (!skip)
						{
							ActionName = value;
						}
						else
						{
							skip = !StringUtil.n(name, "item");
							if (!skip)
							{
								ItemExpr = new FormatTemplate(value, Node);
							}
							else
							{
								skip = !StringUtil.n(name, "operator");
								if (!skip)
								{
									Operator = value.ToLower();
								}
								else
								{
									skip = !StringUtil.n(name, "exp");
									if (!skip)
									{
										ExpExpr = new FormatTemplate(value, Node);
									}
									else
									{
										throw new LocatedMirorelException("mirorel:if", "Unknown attribute " + name + ".", Node);
									}
								}
							}
						}
					}
				}
			}
			// "attr" or "exp" is required. When "exp" is set, EvaluateCondition uses it and
			// ignores the item and attribute settings.
			skip = AttrExpr != null || ExpExpr != null;
			if (!skip)
			{
				throw new LocatedMirorelException("mirorel:if", "Attribute 'attr' or 'exp' must be specified for mirorel:if.", Node);
			}
		}

		/// <returns>True if the condition is met.</returns>
		private bool Compare(string left, string right)
		{
			// Applies Operator to the two texts. "equals" and "notequals" use ordinal Equals, and
			// "equalsignorecase" uses StringUtil.n. Any other operator goes through the numeric
			// and string ordering branch below.
			bool lessOrGreater = false;
			double leftNumber, rightNumber;
			bool matched;
			bool skip = !Operator.Equals("equals");
			if (!skip)
			{
				matched = left.Equals(right);
			}
			else
			{
				skip = !Operator.Equals("equalsignorecase");
				if (!skip)
				{
					matched = StringUtil.n(left, right);
				}
				else
				{
					skip = !Operator.Equals("notequals");
					if (!skip)
					{
						matched = !left.Equals(right);
					}
					else
					{
						// Both sides are parsed with double.Parse, which follows the current
						// culture. Numerically, "9" lessthan "10" is true, even though "9" sorts
						// after "10" as text.
						try
						{
							leftNumber = double.Parse(left);
							rightNumber = double.Parse(right);
							skip = !Operator.Equals("lessthan");
							if (!skip)
							{
								skip = !(leftNumber < rightNumber);
								if (!skip)
								{
									return true;
								}
							}
							else
							{
								skip = !Operator.Equals("greaterthan");
								if (!skip)
								{
									skip = !(leftNumber > rightNumber);
									if (!skip)
									{
										return true;
									}
								}
							}
						}
						catch (System.Exception)
						{
							// When either side fails to parse, lessthan and greaterthan fall back
							// to string.CompareTo, which is culture-sensitive. For example,
							// "apple" lessthan "banana" is true.
							skip = !Operator.Equals("lessthan");
							if (!skip)
							{
								skip = left.CompareTo(right) >= 0;
								if (!skip)
								{
									lessOrGreater = true;
								}
							}
							else
							{
								skip = !Operator.Equals("greaterthan");
								if (!skip)
								{
									skip = left.CompareTo(right) <= 0;
									if (!skip)
									{
										lessOrGreater = true;
									}
								}
							}
						}
						// lessOrGreater is set only in the string fallback, so a false numeric
						// test or any other operator ends here as false.
						matched = lessOrGreater;
					}
				}
			}
			return matched;
		}

		/// <summary>Renders the children if the condition is met, otherwise the else branch.</summary>
		public virtual void Render(RequestContext context)
		{
			// Flushes settings and sets the status code to the node depth, as the other keywords
			// do, before testing the condition.
			context.FlushSettings();
			context.SetStatusCode(Node.Depth);
			bool skip = !ShouldRender(context);
			if (!skip)
			{
				ObjectList children = Node.GetChildren();
				ListEnumerator enumerator = children.CreateReader();
				while (enumerator.HasMore())
				{
					XmlElementNode child = (XmlElementNode)enumerator.NextItem();
					KeywordBase keyword = (KeywordBase)child.UserData;
					skip = keyword == null;
					if (!skip)
					{
						keyword.Render(context);
					}
				}
				// The action runs only after the children, and only when the condition held.
				// "break" throws BreakOutsideLoopException and "continue" throws BreakException,
				// which unwinds the render up to whatever catches them.
				skip = ActionName == null;
				if (!skip)
				{
					skip = !StringUtil.n(ActionName, "break");
					if (!skip)
					{
						throw new BreakOutsideLoopException(Node);
					}
					skip = !StringUtil.n(ActionName, "continue");
					if (!skip)
					{
						throw new BreakException(Node);
					}
				}
			}
			else
			{
				// ElseBranch is non-null only after AttachElse has taken an ElseTag child.
				skip = ElseBranch == null;
				if (!skip)
				{
					ElseBranch.Render(context);
				}
			}
		}

		/// <returns>True if the condition of this key word is met.</returns>
		protected internal virtual bool ShouldRender(RequestContext context)
		{
			// This is a virtual hook: CheckElement overrides it and falls back to
			// EvaluateCondition when it has no checkValue.
			bool result = EvaluateCondition(this, context);
			return result;
		}

		/// <summary>The check doesn't have to be overridden but can be convenient in some rare cases.</summary>
		public static bool EvaluateCondition(IfElement element, RequestContext context)
		{
			// Uses the "exp" path when ExpExpr is set. Otherwise it resolves an item and attribute
			// name and applies Operator. Any branch that assigns no result returns false.
			bool result = false;
			bool conditionMet;
			bool skip = element.ExpExpr == null;
			if (!skip)
			{
				// The template is evaluated first, so the cache key is the final expression text.
				// ExpressionCache is static and shared by every instance.
				string expression = element.ExpExpr.Evaluate(context);
				skip = !ExpressionCache.ContainsKey(expression);
				if (!skip)
				{
					result = ExpressionCache.Get(expression);
				}
				else
				{
					try
					{
						// The parsed expression is evaluated with null passed as context. The flag
						// value 1 is passed through unchanged.
						Expression2 parsed = Expression2.ParseWithFlags(expression, 1);
						string text;
						try
						{
							text = parsed.EvaluateToString(null);
							try
							{
								// If ParseBool throws LocalizedFailure, any non-empty text counts
								// as true.
								result = Utilities.ParseBool(text, false);
							}
							catch (LocalizedFailure)
							{
								result = !Utilities.IsNullOrEmpty(text);
							}
						}
						catch (ExpressionException evalError)
						{
							ExpressionException error = evalError;
							throw new LocatedMirorelException("mirorel:if", "Failed to eval expression: " + expression + ". Error: " + Utilities.GetMessage(error), element.Node);
						}
						// A result is cached only after evaluation succeeds. Parse and evaluation
						// errors throw and are attempted again on the next call with the same
						// text.
						ExpressionCache.Put(expression, result);
					}
					catch (ExpressionException parseError)
					{
						ExpressionException error = parseError;
						throw new LocatedMirorelException("mirorel:if", "Cannot parse expression: " + expression + ". Error: " + Utilities.GetMessage(error), element.Node);
					}
				}
			}
			else
			{
				AttributeItem item = null;
				string attributeName = null;
				// The item comes from ItemExpr through context.m when one is given.
				skip = element.ItemExpr == null;
				if (!skip)
				{
					item = context.m(element.ItemExpr.Evaluate(context));
				}
				skip = element.AttrExpr == null;
				if (!skip)
				{
					int dotIndex;
					// When the evaluated attr text contains a dot, the part before the first dot
					// names the item and the rest names the attribute, overriding ItemExpr. For
					// example, "order.total" gives item "order" and attribute "total". Without a
					// dot and without ItemExpr, the current output item is used. AttrExpr is
					// re-evaluated for each use here.
					skip = (dotIndex = element.AttrExpr.Evaluate(context).IndexOf('.')) == -1;
					if (!skip)
					{
						item = context.m(element.AttrExpr.Evaluate(context).Substring(0, dotIndex));
						attributeName = element.AttrExpr.Evaluate(context).Substring(dotIndex + 1);
					}
					else
					{
						attributeName = element.AttrExpr.Evaluate(context);
						skip = !(element.ItemExpr == null);
						if (!skip)
						{
							item = context.PeekOutput();
						}
					}
				}
				// When no item is found, "null" gives true and "hasvalue" gives false. "notnull"
				// leaves the result false. Every other operator throws, naming the item or
				// attribute that was tested.
				skip = !(item == null);
				if (!skip)
				{
					skip = !element.Operator.Equals("null");
					if (!skip)
					{
						result = true;
					}
					else
					{
						skip = !element.Operator.Equals("hasvalue");
						if (!skip)
						{
							result = false;
						}
						else
						{
							skip = element.Operator.Equals("notnull");
							if (!skip)
							{
								string subject = "";
								skip = element.ItemExpr == null;
								if (!skip)
								{
									subject = "Item " + element.ItemExpr.Evaluate(context);
								}
								else
								{
									skip = element.AttrExpr == null;
									if (!skip)
									{
										subject = "Attribute " + element.AttrExpr.Evaluate(context);
									}
								}
								throw new LocatedMirorelException("mirorel:if", subject + " does not exist, only null and notnull operators can be evaluated.", element.Node);
							}
						}
					}
				}
				else
				{
					skip = attributeName == null;
					if (!skip)
					{
						string attributeValue = null;
						int valueCount = item.GetAttrCount(attributeName);
						string compareValue = element.ValueExpr != null ? element.ValueExpr.Evaluate(context) : null;
						// When the attribute has at least one value and ValueExpr yields text,
						// Compare decides using the value from GetAttrValue.
						skip = valueCount <= 0 || compareValue == null;
						if (!skip)
						{
							attributeValue = item.GetAttrValue(attributeName);
							result = element.Compare(attributeValue, compareValue);
						}
						else
						{
							// Otherwise the value count decides: "null" is true with zero values,
							// "notnull" with one or more, and "hasvalue" when the value is neither
							// null nor "". For example, hasvalue on an attribute set to "" is
							// false.
							skip = !element.Operator.Equals("null");
							if (!skip)
							{
								skip = !(valueCount == 0);
								if (!skip)
								{
									result = true;
								}
							}
							else
							{
								skip = !element.Operator.Equals("notnull");
								if (!skip)
								{
									skip = valueCount <= 0;
									if (!skip)
									{
										result = true;
									}
								}
								else
								{
									skip = !element.Operator.Equals("hasvalue");
									if (!skip)
									{
										attributeValue = item.GetAttrValue(attributeName);
										skip = attributeValue == null || attributeValue.Equals("");
										if (!skip)
										{
											result = true;
										}
									}
									else
									{
										// Other operators cannot compare here, so an exception is
										// raised, reporting multiple values first.
										skip = valueCount <= 1;
										if (!skip)
										{
											throw new LocatedMirorelException("mirorel:if", "The attribute '" + attributeName + "' has more than one value. It cannot be compared with a single value.", element.Node);
										}
										skip = !(attributeValue == null);
										if (!skip)
										{
											throw new LocatedMirorelException("mirorel:if", "The attribute '" + attributeName + "' does not exist.", element.Node);
										}
										throw new LocatedMirorelException("mirorel:if", "The value '" + element.ValueExpr + "' against which the attribute '" + attributeName + "' was being compared evaluates to null.", element.Node);
									}
								}
							}
						}
					}
					else
					{
						// Without an attribute name, only the item's existence is tested.
						// "notnull" gives true, "null" leaves false because the item exists, and
						// other operators throw.
						skip = !element.Operator.Equals("notnull");
						if (!skip)
						{
							result = true;
						}
						else
						{
							skip = element.Operator.Equals("null");
							if (!skip)
							{
								throw new LocatedMirorelException("mirorel:if", "Only null and notnull operators can be evaluated on items, attribute must be specifed for other operators.", element.Node);
							}
						}
					}
				}
			}
			conditionMet = result;
			return conditionMet;
		}

		public void AttachElse(XmlElementNode node)
		{
			// An ElseTag child is detached from the children, so it is not rendered or compiled as
			// a normal child. It is kept as the branch used when the condition fails.
			bool skip = !(node.UserData is ElseTag);
			if (!skip)
			{
				Node.RemoveChild(node);
				ElseBranch = (ElseTag)node.UserData;
			}
		}

		public void Compile(CodeBuilderBase builder)
		{
			bool skip = !(builder is DefaultCodeBuilder);
			if (!skip)
			{
				CompileIf((DefaultCodeBuilder)builder);
			}
			else
			{
				// Non-default builders are refused, with an empty keyword name passed to
				// ThrowNotSupported.
				builder.ThrowNotSupported("");
			}
		}

		private void CompileIf(DefaultCodeBuilder builder)
		{
			bool skip = Node == null;
			if (!skip)
			{
				builder.WriteDescription(Node).NewLine();
			}
			// EmitIfHeader writes the opening "{" and indents. The closing brace comes at the end,
			// with the else part inserted between.
			EmitIfHeader(builder);
			ObjectList children = Node.GetChildren();
			ListEnumerator enumerator = children.CreateReader();
			while (enumerator.HasMore())
			{
				XmlElementNode child = (XmlElementNode)enumerator.NextItem();
				KeywordBase keyword = (KeywordBase)child.UserData;
				skip = keyword == null;
				if (!skip)
				{
					keyword.Compile(builder);
				}
			}
			// Action statements are emitted after the children, in the same order Render uses.
			skip = ActionName == null;
			if (!skip)
			{
				skip = !StringUtil.n(ActionName, "break");
				if (!skip)
				{
					builder.Write("throw new MIRORELBreakException(null)").EndStatement();
				}
				skip = !StringUtil.n(ActionName, "continue");
				if (!skip)
				{
					builder.Write("throw new MIRORELContinueException(null)").EndStatement();
				}
			}
			skip = ElseBranch == null;
			if (!skip)
			{
				// The Outdent and Indent around "} else {" put the else body at the same depth as
				// the if body.
				builder.Outdent().Write("} else {").NewLine().Indent();
				ElseBranch.Compile(builder);
			}
			builder.Outdent().Write("}").NewLine();
		}

		/// <summary>
		/// Virtual so CheckElement can emit its own Exec call while reusing the body and else
		/// generation in CompileIf. The constructor call carries the six condition fields in a
		/// fixed order.
		/// </summary>
		protected internal virtual void EmitIfHeader(DefaultCodeBuilder builder)
		{
			builder.Write("if (MIRORELIfKeyWord.Exec(");
			builder.WriteConstructorCall("MIRORELIfKeyWord", ItemExpr, AttrExpr, Operator, ValueExpr, ExpExpr, ActionName).Write(", ");
			builder.WriteContext().Write(")) {").NewLine().Indent();
		}

		/// <summary>Cache of evaluated expressions.</summary>
		private static LruCache<string, bool> ExpressionCache = new LruCache<string, bool>();
	}

	/// <summary>An if keyword that instead of an expression and item/attribute attributes
	/// takes a value, or an attribute whose value is checked.</summary>
	internal sealed class CheckElement : IfElement
	{
		/// <summary>
		/// When set, the check tests this value's text directly, and no attribute lookup is done.
		/// </summary>
		private FormatTemplate checkValue = null;

		/// <summary>
		/// Runs the parameterless base constructor and fills the inherited fields itself.
		/// "operator" and "exp" are not accepted here.
		/// </summary>
		public CheckElement(XmlElementNode node)
		{
			Node = node;
			ElseBranch = null;
			ListEnumerator attributes = Node.Attributes.CreateReader();
			bool skip;
			while (attributes.HasMore())
			{
				XmlAttributeNode attribute = (XmlAttributeNode)attributes.NextItem();
				string name = attribute.GetLocalName();
				string value = attribute.GetValue();
				skip = !StringUtil.n(name, "attr");
				if (!skip)
				{
					AttrExpr = new FormatTemplate(value, Node);
				}
				else
				{
					skip = !StringUtil.n(name, "item");
					if (!skip)
					{
						ItemExpr = new FormatTemplate(value, Node);
					}
					else
					{
						skip = !StringUtil.n(name, "action");
						if (!skip)
						{
							ActionName = value;
						}
						else
						{
							skip = !StringUtil.n(name, "value");
							if (!skip)
							{
								checkValue = new FormatTemplate(value, Node);
							}
							else
							{
								throw new LocatedMirorelException("mirorel:check", "Unknown attribute " + name + ".", Node);
							}
						}
					}
				}
			}
			// Operator is forced to "hasvalue" after the loop, so the attr path tests for a
			// non-empty attribute value.
			Operator = "hasvalue";
			skip = AttrExpr != null || checkValue != null;
			if (!skip)
			{
				throw new LocatedMirorelException("mirorel:check", "Attribute 'attr' or 'value' must be specified for mirorel:check.", Node);
			}
			// Exactly one of "attr" and "value" must be present. "item" alone is not enough.
			skip = checkValue == null || AttrExpr == null;
			if (!skip)
			{
				throw new LocatedMirorelException("mirorel:check", "If 'value' is specified 'attr' may not be specfied in mirorel:check.", Node);
			}
		}

		protected internal override bool ShouldRender(RequestContext context)
		{
			bool result = EvaluateCheck(this, context);
			return result;
		}

		/// <summary>
		/// Without checkValue, this reuses EvaluateCondition with the "hasvalue" operator. With
		/// checkValue, the evaluated text is false when it is null or "", or when StringUtil.n
		/// matches it against "false", and true otherwise.
		/// </summary>
		public static bool EvaluateCheck(CheckElement element, RequestContext context)
		{
			bool result;
			bool skip = !(element.checkValue == null);
			if (!skip)
			{
				result = IfElement.EvaluateCondition(element, context);
			}
			else
			{
				string value = element.checkValue.Evaluate(context);
				result = value != null && !value.Equals("") && !StringUtil.n(value, "false");
			}
			return result;
		}

		/// <summary>
		/// Same as the base header, but it calls MIRORELCheckKeyWord.Exec and appends checkValue as
		/// a seventh constructor argument.
		/// </summary>
		protected internal override void EmitIfHeader(DefaultCodeBuilder builder)
		{
			builder.Write("if (MIRORELCheckKeyWord.Exec(");
			builder.WriteConstructorCall("MIRORELCheckKeyWord", ItemExpr, AttrExpr, Operator, ValueExpr, ExpExpr, ActionName, checkValue).Write(", ");
			builder.WriteContext().Write(")) {").NewLine().Indent();
		}
	}

	/// <summary>
	/// Writes items as text to the request output, either as a per-item list of name and value
	/// lines (columnMode 0) or as one table row per item under a header (columnMode 1).
	/// </summary>
	internal sealed class ConsoleResponse : FeedWriterBase, ISchemaApplier
	{
		/// <summary>
		/// Handles one item: it resets the per-item state, builds the row (and the header when
		/// columns are first chosen), writes the header for the first item only, then the row, and
		/// flushes.
		/// </summary>
		public void ApplySchema(RequestContext context, AttributeItem item)
		{
			columnCount = 0;
			itemCount++;
			header = "";
			this.row = "";
			this.AppendItem(item);
			// In list mode the header stays "", so the first item is preceded by an empty line.
			bool skip = !(itemCount == 1);
			if (!skip)
			{
				this.buffer.TO(header + "\n");
			}
			this.buffer.TO(this.row + "\n");
			this.WriteBuffer(context);
		}

		public void Flush(RequestContext context)
		{
			this.WriteBuffer(context);
		}

		private void AppendItem(AttributeItem item)
		{
			// The result of ResolveAttrValues is read as attribute names. The names are sorted
			// with the default string comparer, so columns and lines come out in that order.
			ObjectList names = item.ResolveAttrValues(null, false);
			string[] keys = new string[names.GetCount()];
			int index = 0;
			while (index < names.GetCount())
			{
				keys[index] = (string)names.GetAt(index);
				index++;
			}
			string key;
			ParseState state;
			string name, columnKey;
			bool skip;
			System.Array.Sort<string>(keys);
			// List mode prints "name : values" for each key for which ParseUri returns null. Keys
			// it can parse are skipped.
			skip = !(columnMode == 0);
			if (!skip)
			{
				row = string.Concat(row, "\n  ##### Item ", itemCount, "#####\n");
				index = 0;
				while (index < keys.Length)
				{
					key = keys[index];
					state = StringHelpers2.ParseUri(key);
					skip = !(state == null);
					if (!skip)
					{
					}
					else
					{
						row = row + "\n" + FormatCell(key) + " : " + this.JoinValues(item.FindValues(key, true));
					}
					index++;
				}
			}
			else
			{
				// The first item in table mode fixes columnKeys, which is never reset. Later items
				// are laid out under the same columns, attributes they lack give empty cells, and
				// attributes only they have are not shown.
				skip = !(columnKeys == null);
				if (!skip)
				{
					columnKeys = new ObjectList();
					index = 0;
					while (index < keys.Length)
					{
						name = keys[index];
						state = StringHelpers2.ParseUri(name);
						// Columns are chosen from the ParseUri result of each key, keeping the
						// keys the condition below accepts, such as those whose parsed Key is
						// "rss". Their header cell is the ParentName.
						skip = state != null && (state.Key == null || !state.Key.Equals("rss"));
						if (!skip)
						{
						}
						else
						{
							columnKeys.Add((object)name);
							header += FormatCell(state.ParentName);
							this.row += FormatCell(this.JoinValues(item.FindValues(name, true)));
							columnCount++;
						}
						index++;
					}
					// If no key qualified, every key becomes a column. The header uses ParentName
					// when the key parses and the raw name otherwise.
					skip = !(columnCount == 0);
					if (!skip)
					{
						index = 0;
						while (index < keys.Length)
						{
							name = keys[index];
							state = StringHelpers2.ParseUri(name);
							columnKeys.Add((object)name);
							header += FormatCell(state != null ? state.ParentName : name);
							this.row += FormatCell(this.JoinValues(item.FindValues(name, true)));
							columnCount++;
							index++;
						}
					}
				}
				else
				{
					// Later items fill cells in the order of the stored column keys.
					index = 0;
					while (index < columnKeys.GetCount())
					{
						columnKey = (string)columnKeys.GetAt(index);
						this.row += FormatCell(this.JoinValues(item.FindValues(columnKey, true)));
						index++;
					}
				}
			}
		}

		/// <summary>
		/// Cell width in characters. Configure can change it and raises it to at least 10.
		/// </summary>
		private int columnWidth = 20;

		/// <summary>
		/// 0 means list output with left-aligned cells, 1 means table output with right-aligned
		/// cells.
		/// </summary>
		private int columnMode = 0;

		/// <summary>
		/// Reset for each item; counts the columns chosen while building the first row.
		/// </summary>
		private int columnCount = 0;

		private ObjectList columnKeys = null;

		private TextBuilder buffer = new TextBuilder();

		/// <summary>
		/// Counts items since construction; a value of 1 marks the first item, which gets the
		/// header.
		/// </summary>
		private int itemCount = 0;

		private string header = "";

		private string row = "";

		/// <summary>
		/// Converts the buffered text with ByteConverter.J and passes it to the stream through pj
		/// and pO. Any exception is wrapped in a NamedException.
		/// </summary>
		private void WriteBuffer(RequestContext context)
		{
			try
			{
				byte[] bytes = ByteConverter.J(this.buffer.ToString());
				bool skip = context.outputStream == null;
				if (!skip)
				{
					context.outputStream.pj(bytes);
					context.outputStream.pO();
				}
				// The buffer is replaced even when there is no output stream, so text buffered
				// without a stream is discarded.
				this.buffer = new TextBuilder();
			}
			catch (System.Exception ex)
			{
				throw new NamedException("mirorel:console_repsonse", "Unable to write to the console.The write failed because of the following error." + ErrorFormatter.k(ex));
			}
		}

		/// <summary>
		/// A null or empty list gives "". A single value is returned unchanged. With several
		/// values, commas inside each value become "/" and the values are joined with ",", so
		/// ["a","b,c"] becomes "a,b/c", while a lone "b,c" stays "b,c".
		/// </summary>
		private string JoinValues(ObjectList values)
		{
			string joined = "";
			int index;
			string result;
			bool skip = values == null;
			if (!skip)
			{
				skip = !(values.GetCount() == 1);
				if (!skip)
				{
					joined = (string)values.GetAt(0);
				}
				else
				{
					index = 0;
					while (index < values.GetCount())
					{
						skip = index == 0;
						if (!skip)
						{
							joined = string.Concat(joined, ',');
						}
						string prefix = joined;
						string value = (string)values.GetAt(index);
						char[] separators = new char[1];
						separators[0] = ',';
						joined = prefix + StringHelpers2.ReplaceAnyWith(value, separators, '/');
						index++;
					}
				}
			}
			result = joined;
			return result;
		}

		/// <summary>
		/// Text of columnWidth characters or more is shortened with StringUtil.h to columnWidth - 6
		/// and suffixed with " ...". The alignment width is then applied: with width 20, mode 0
		/// uses "{0,-20}" to pad on the right and mode 1 uses "{0,20}" to pad on the left.
		/// </summary>
		private string FormatCell(string value)
		{
			string format, result;
			bool skip = value.Length <= columnWidth - 1;
			if (!skip)
			{
				value = StringUtil.h(value, 0, columnWidth - 6) + " ...";
			}
			format = "{0,";
			skip = !(columnMode == 0);
			if (!skip)
			{
				format += "-";
			}
			format = format + columnWidth + "}";
			result = string.Format(format, value);
			return result;
		}

		/// <summary>
		/// Rethrows the error so the failure propagates to the caller without any console output.
		/// </summary>
		public void Fail(RequestContext context, NamedException error)
		{
			throw error;
		}

		/// <summary>
		/// When context.response.A is set, table mode is selected. A width text in axp that parses
		/// to a non-zero number replaces the width. Values below 10 are raised to 10, so "5" gives
		/// 10, and a text parsing to 0 keeps the current width.
		/// </summary>
		public void Configure(RequestContext context)
		{
			string widthText;
			int width;
			bool skip = !context.response.A;
			if (!skip)
			{
				columnMode = 1;
			}
			widthText = context.response.axp;
			skip = widthText == null;
			if (!skip)
			{
				width = StringHelpers2.ParseIntOrZero(widthText);
				skip = width == 0;
				if (!skip)
				{
					columnWidth = width;
				}
				skip = columnWidth >= 10;
				if (!skip)
				{
					columnWidth = 10;
				}
			}
		}
	}
}
