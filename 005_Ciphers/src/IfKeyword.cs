/*
 * Implements a conditional directive. A condition comes either from an exp expression, evaluated
 * once per rendered text and kept in a shared LRU cache, or from looking up an item and attribute
 * and applying an operator such as null, notnull, hasvalue, equals, notequals, lessthan or
 * greaterthan. Execute runs the children when the condition holds, then throws a break or continue
 * exception if action asks for it; otherwise it runs an else branch attached through SetElse. Emit
 * writes matching if/else code, passing all six settings to a constructor call in the generated
 * condition.
 */
using MelmeTro;
using MelmeTro.BeldeVio;
using System;

namespace Ciphers
{
	internal class IfKeyword : Directive, ICallNode
	{
		/// <summary>
		/// Shared by all instances and keyed by the rendered expression text, so equal text from
		/// different elements reuses one result.
		/// </summary>
		private static SqlFunctions.LruCache<string, bool> cache = new SqlFunctions.LruCache<string, bool>();
		protected internal FormatTemplate attributeName;
		protected internal FormatTemplate itemName;
		protected internal FormatTemplate valueName;
		protected internal FormatTemplate expression;
		protected internal string action;
		/// <summary>
		/// Without an operator attribute an if tests that the target is not null.
		/// </summary>
		protected internal string operatorName = "notnull";
		protected internal FeedNode element;
		protected internal Directive elseBranch;

		public IfKeyword()
		{
		}

		public IfKeyword(FeedNode b)
		{
			element = b;
			elseBranch = null;
			ListEnumerator entries = element.entries.CreateEnumerator();
			while (entries.HasNext()) {
				NamedValue entry = (NamedValue)entries.Next();
				string name = entry.GetLocalName();
				string value = entry.GetContent();
				// Attribute names match case-insensitively; a repeated attribute overwrites the
				// earlier one, and an unknown name throws.
				if (ByteConverter.EqualsIgnoreCase(name, "attr")) {
					attributeName = new FormatTemplate(value, element);
				} else if (ByteConverter.EqualsIgnoreCase(name, "value")) {
					this.valueName = new FormatTemplate(value, element);
				} else if (ByteConverter.EqualsIgnoreCase(name, "action")) {
					this.action = value;
				} else if (ByteConverter.EqualsIgnoreCase(name, "item")) {
					this.itemName = new FormatTemplate(value, element);
				} else if (ByteConverter.EqualsIgnoreCase(name, "operator")) {
					operatorName = CsvWriter.TransformValue<string>(value, 693, 687);
				} else {
					if (!ByteConverter.EqualsIgnoreCase(name, "exp")) {
						throw new LocatedMirorelException("mirorel:if", Pbkdf2.JoinStrings<string, string, string>("Unknown attribute ", name, ".", '©', '¡'), element);
					}
					this.expression = new FormatTemplate(value, element);
				}
			}
			// At least one of attr or exp is required; item alone is not enough.
			if (attributeName == null && this.expression == null) {
				throw new LocatedMirorelException("mirorel:if", "Attribute 'attr' or 'exp' must be specified for mirorel:if.", element);
			}
		}

		/// <summary>
		/// String operators return at once; other operators parse both sides as numbers, and if
		/// parsing throws they fall back to string CompareTo. For "10" lessthan "9" the numbers
		/// give false; for "abc" lessthan "abd" parsing fails and CompareTo gives true. Unknown
		/// operators return false.
		/// </summary>
		private bool Compare(string b, string e)
		{
			bool num = false;
			if (ObjectStack.AreStringsEqual<string, string>(operatorName, "equals", 858, 804)) {
				return ObjectStack.AreStringsEqual<string, string>(b, e, 148, 234);
			}
			if (ObjectStack.AreStringsEqual<string, string>(operatorName, "equalsignorecase", 934, 984)) {
				return ByteConverter.EqualsIgnoreCase(b, e);
			}
			if (ObjectStack.AreStringsEqual<string, string>(operatorName, "notequals", 887, 777)) {
				return !ObjectStack.AreStringsEqual<string, string>(b, e, 489, 407);
			}
			try {
				double startRange = BufferedInt64Codec.ParseDouble<string>(b, 520, 'ɒ');
				double num2 = BufferedInt64Codec.ParseDouble<string>(e, 706, 'ʘ');
				if (ObjectStack.AreStringsEqual<string, string>(operatorName, "lessthan", 68, 58)) {
					if (startRange < num2) {
						return true;
					}
				} else if (ObjectStack.AreStringsEqual<string, string>(operatorName, "greaterthan", 605, 547)) {
					if (startRange > num2) {
						return true;
					}
				}
			}
			catch (Exception)
			{
				if (ObjectStack.AreStringsEqual<string, string>(operatorName, "lessthan", 945, 975)) {
					if (b.CompareTo(e) < 0) {
						num = true;
					}
				} else if (operatorName.Equals("greaterthan")) {
					if (b.CompareTo(e) > 0) {
						num = true;
					}
				}
			}
			return num;
		}

		public virtual void Execute(FeedContext b)
		{
			b.NotifyListener();
			b.SetDepth(element.kind);
			if (Check(b)) {
				ListEnumerator children = ((ObjectList)element.GetChildren()).CreateEnumerator();
				while (children.HasNext()) {
					FeedNode child = (FeedNode)children.Next();
					Directive directive = (Directive)child.tag;
					if (directive != null) {
						directive.Execute(b);
					}
				}
				// The action is applied only after all children ran, and only when the condition
				// held.
				if (this.action != null) {
					if (ByteConverter.EqualsIgnoreCase(this.action, "break")) {
						// break throws BreakException2 and continue throws BreakException, both
						// carrying this element for the enclosing loop to handle.
						throw new BreakException2(element);
					}
					if (ByteConverter.EqualsIgnoreCase(this.action, "continue")) {
						throw new BreakException(element);
					}
				}
			} else if (this.elseBranch != null) {
				this.elseBranch.Execute(b);
			}
		}

		protected internal virtual bool Check(FeedContext b)
		{
			return IfKeyword.Evaluate(this, b);
		}

		public static bool Evaluate(IfKeyword b, FeedContext e)
		{
			bool result = false;
			// When exp is set it decides alone; item, attr, value and operator are ignored.
			if (b.expression != null) {
				string text = b.expression.Render(e);
				if (cache.ContainsKey(text)) {
					result = cache.Get(text);
				} else {
					try {
						// The rendered text is parsed, evaluated without a context and read as a
						// boolean; if that read throws DataException, any non-empty result counts
						// as true.
						ExpressionNode expressionNode = ExpressionNode.ParseExpression(text, 1);
						try {
							object obj = expressionNode.EvaluateText(null);
							try {
								result = ExpressionEvaluator.ParseBoolean(obj as string, false);
							} catch (DataException) {
								result = !ExpressionEvaluator.IsNullOrEmpty((string)obj);
							}
						} catch (ExpressionException ex) {
							throw new LocatedMirorelException("mirorel:if", IdleFilter.ConcatStrings<string, string, string, string>("Failed to eval expression: ", text, ". Error: ", ExpressionEvaluator.FormatError(ex), 286, 317), b.element);
						}
						// Only results that evaluate without error are cached, so failing
						// expressions are retried each time.
						cache.Put(text, result);
					} catch (ExpressionException ex) {
						throw new LocatedMirorelException("mirorel:if", IdleFilter.ConcatStrings<string, string, string, string>("Cannot parse expression: ", text, ". Error: ", ExpressionEvaluator.FormatError(ex), 728, 763), b.element);
					}
				}
				return result;
			}
			object obj2 = null;
			string attribute = null;
			if (b.itemName != null) {
				obj2 = e.TryGetItem(b.itemName.Render(e));
			}
			if (b.attributeName != null) {
				int num;
				// A dotted attr splits at its first dot: "order.total" looks up item "order" and
				// attribute "total", overriding any item attribute.
				if ((num = DotIndexFinder.IndexOf<string>(b.attributeName.Render(e), '.', 75, 45)) != -1) {
					obj2 = e.TryGetItem(Encoder.ExtractSubstring<string>(b.attributeName.Render(e), 0, num, 673, '˥'));
					attribute = NativeHelpers.SliceString<string>(b.attributeName.Render(e), num + 1, 312, 339);
				} else {
					attribute = b.attributeName.Render(e);
					// A plain attr with no item reads from the current row.
					if (b.itemName == null) {
						obj2 = e.GetCurrentRow();
					}
				}
			}
			AnnotationSource item = obj2 as AnnotationSource;
			// A missing item makes null true and hasvalue and notnull false; every other operator
			// throws with a message naming the item or attribute.
			if (item == null) {
				if (ObjectStack.AreStringsEqual<string, string>(b.operatorName, "null", 976, 942)) {
					result = true;
				} else if (ObjectStack.AreStringsEqual<string, string>(b.operatorName, "hasvalue", 1023, 897)) {
					result = false;
				} else if (!ObjectStack.AreStringsEqual<string, string>(b.operatorName, "notnull", 766, 640)) {
					string text = "";
					if (b.itemName != null) {
						text = ListFeeds.ConcatStrings<string, string>("Item ", b.itemName.Render(e), 615, 540);
					} else if (b.attributeName != null) {
						text = ListFeeds.ConcatStrings<string, string>("Attribute ", b.attributeName.Render(e), 193, 186);
					}
					throw new LocatedMirorelException("mirorel:if", ListFeeds.ConcatStrings<string, string>(text, " does not exist, only null and notnull operators can be evaluated.", 327, 316), b.element);
				}
			}
			else if (attribute != null) {
				string text2 = null;
				int num2 = item.GetValueCount(attribute);
				string ro3 = ((b.valueName != null) ? b.valueName.Render(e) : null);
				// With at least one value and a rendered comparison value, the operator goes to
				// Compare even if it is null or notnull; operator "null" with value "x" then gives
				// false.
				if (num2 > 0 && ro3 != null) {
					text2 = item.GetValue(attribute);
					result = b.Compare(text2, ro3);
				} else if (ObjectStack.AreStringsEqual<string, string>(b.operatorName, "null", 550, 600)) {
					if (num2 == 0) {
						result = true;
					}
				} else if (ObjectStack.AreStringsEqual<string, string>(b.operatorName, "notnull", 592, 558)) {
					if (num2 > 0) {
						result = true;
					}
				} else if (ObjectStack.AreStringsEqual<string, string>(b.operatorName, "hasvalue", 463, 433)) {
					text2 = item.GetValue(attribute);
					if (text2 != null && !ObjectStack.AreStringsEqual<string, string>(text2, "", 208, 174)) {
						result = true;
					}
				} else {
					if (num2 > 1) {
						throw new LocatedMirorelException("mirorel:if", Pbkdf2.JoinStrings<string, string, string>("The attribute '", attribute, "' has more than one value. It cannot be compared with a single value.", 'Ǹ', 'ǰ'), b.element);
					}
					if (num2 == 0) {
						throw new LocatedMirorelException("mirorel:if", Pbkdf2.JoinStrings<string, string, string>("The attribute '", attribute, "' does not exist.", 'c', 'k'), b.element);
					}
					throw new LocatedMirorelException("mirorel:if", string.Concat(new object[]{ "The value '", b.valueName, "' against which the attribute '", attribute, "' was being compared evaluates to null." }), b.element);
				}
			}
			else {
				// An item with no attribute only supports notnull (true) and null (false).
				if (b.operatorName.Equals("notnull")) {
					result = true;
				} else if (!b.operatorName.Equals("null")) {
					throw new LocatedMirorelException("mirorel:if", "Only null and notnull operators can be evaluated on items, attribute must be specifed for other operators.", b.element);
				}
			}
			return result;
		}

		public void SetElse(FeedNode b)
		{
			// Only a node tagged with an ElseHandler is taken; it is removed from this element's
			// children so it does not also run as an ordinary child.
			if (b.tag is ElseHandler) {
				element.RemoveNode(b);
				this.elseBranch = (ElseHandler)b.tag;
			}
		}

		/// <summary>
		/// Arguments are item, attr, operator, value, exp and action, the order EmitHeader writes
		/// them; null leaves each setting at its default.
		/// </summary>
		public IfKeyword(string b, string e, string g, string i, string k, string l)
		{
			if (b != null) {
				this.itemName = new FormatTemplate(b, null);
			}
			if (e != null) {
				attributeName = new FormatTemplate(e, null);
			}
			if (g != null) {
				operatorName = g;
			}
			if (i != null) {
				this.valueName = new FormatTemplate(i, null);
			}
			if (k != null) {
				this.expression = new FormatTemplate(k, null);
			}
			if (l != null) {
				this.action = l;
			}
		}

		public void Emit(CodeBuilder b)
		{
			if (b is DefaultCodeBuilder) {
				this.EmitCode((DefaultCodeBuilder)b);
				return;
			}
			b.ThrowUnsupported("");
		}

		void Directive.Compile(CodeBuilder b)
		{
			Emit(b);
		}

		/// <summary>
		/// EmitHeader opens the if block, the children and any action throw fill it, and an else
		/// branch reopens it before the final brace.
		/// </summary>
		private void EmitCode(DefaultCodeBuilder b)
		{
			if (element != null) {
				b.WriteExpression(element).NewLine();
			}
			EmitHeader(b);
			ListEnumerator children = ((ObjectList)element.GetChildren()).CreateEnumerator();
			while (children.HasNext()) {
				FeedNode child = (FeedNode)children.Next();
				Directive directive = (Directive)child.tag;
				if (directive != null) {
					directive.Compile(b);
				}
			}
			if (this.action != null) {
				if (ByteConverter.EqualsIgnoreCase(this.action, "break")) {
					b.Write("throw new MIRORELBreakException(null)").EndStatement();
				}
				if (ByteConverter.EqualsIgnoreCase(this.action, "continue")) {
					b.Write("throw new MIRORELContinueException(null)").EndStatement();
				}
			}
			if (this.elseBranch != null) {
				b.Outdent().Write("} else {").NewLine().Indent();
				this.elseBranch.Compile(b);
			}
			b.Outdent().Write("}").NewLine();
		}

		/// <summary>
		/// Writes the condition and opening brace; virtual so a subclass can write a different
		/// header while EmitCode writes the body.
		/// </summary>
		protected internal virtual void EmitHeader(DefaultCodeBuilder b)
		{
			b.Write("if (MIRORELIfKeyWord.Exec(");
			DefaultCodeBuilder g = b;
			string i = "MIRORELIfKeyWord";
			object e = new object[6] {
				itemName,
				attributeName,
				operatorName,
				valueName,
				expression,
				action
			};
			g.WriteConstructorCall(i, (object[])e).Write(", ");
			b.WriteContext().Write(")) {").NewLine().Indent();
		}
		/// <summary>
		/// Each child node offered here goes through SetElse, so only else handlers are kept.
		/// </summary>
		void ICallNode.AddChild(FeedNode child)
		{
			SetElse(child);
		}
	}
}
