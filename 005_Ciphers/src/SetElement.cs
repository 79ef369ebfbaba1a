/*
 * Turns a node's item, attr, value, ns and copyfrom attributes into templates, then applies them
 * to a target item when executed, or writes equivalent code when compiled. At run time the target
 * is either a named item or the context's pending row. ApplySet can set one attribute, add a
 * namespace declaration and copy another item into the target, in that order. The value comes from
 * ResolveValue, which renders the literal value or captures what the child directives write.
 * WriteCode emits source that constructs a keyword object with the same settings and calls its
 * Exec with the context.
 */
namespace Ciphers
{
	internal class SetElement : Directive
	{
		private FormatTemplate _item;

		private FormatTemplate _attr;

		private FormatTemplate _copyfrom;

		/// <summary>
		/// Its Selector stays null unless an ns attribute is given, and ApplySet skips the
		/// namespace step while it is null.
		/// </summary>
		private MirorelSelectWriter.SelectorHolder _ns = new MirorelSelectWriter.SelectorHolder();

		/// <summary>
		/// Stays null when the string constructor is used, so ResolveValue then falls back to an
		/// empty string and WriteExecCall writes no node expression.
		/// </summary>
		protected internal FeedNode Source;

		protected internal string Value;

		public SetElement(FeedNode node)
		{
			Source = node;
			string item = null;
			string attr = null;
			string value = null;
			string ns = null;
			string copyfrom = null;
			// Attributes are matched by local name, and any other name throws before Initialize
			// runs, so validation only ever sees the known five.
			for (ListEnumerator enumerator = Source.entries.CreateEnumerator(); enumerator.HasNext();)
			{
				NamedValue att = (NamedValue)enumerator.Next();
				string attname = att.GetLocalName();
				object o2 = att.GetContent();
				if (ObjectStack.AreStringsEqual(attname, "item", 667, 741))
				{
					// A direct cast here and for value throws if the content is not a string,
					// while the `as` casts turn such content into null, which then counts as
					// absent.
					item = (string)o2;
				}
				else if (ObjectStack.AreStringsEqual(attname, "attr", 775, 889))
				{
					attr = o2 as string;
				}
				else if (ObjectStack.AreStringsEqual(attname, "value", 914, 1004))
				{
					value = (string)o2;
				}
				else if (ObjectStack.AreStringsEqual(attname, "ns", 955, 965))
				{
					ns = o2 as string;
				}
				else if (ObjectStack.AreStringsEqual(attname, "copyfrom", 140, 242))
				{
					copyfrom = o2 as string;
				}
				else
				{
					throw new LocatedMirorelException(GetKeyword(), "Unknown attribute \"" + attname + "\".", Source);
				}
			}
			Initialize(item, attr, value, ns, copyfrom);
		}

		public SetElement(string item, string attr, string value, string ns, string copyfrom)
		{
			// Source is not assigned on this path, so every template is built with a null Source.
			Initialize(item, attr, value, ns, copyfrom);
		}

		/// <summary>
		/// Only non-null arguments become templates, and Value is kept raw because ResolveValue
		/// decides later whether to render it. At least one of attr or item is required, and
		/// copyfrom cannot be combined with attr.
		/// </summary>
		private void Initialize(string item, string attr, string value, string ns, string copyfrom)
		{
			if (item != null)
			{
				_item = new FormatTemplate(item, Source);
			}
			if (attr != null)
			{
				_attr = new FormatTemplate(attr, Source);
			}
			if (value != null)
			{
				Value = value;
			}
			if (ns != null)
			{
				_ns.Selector = new FormatTemplate(ns, Source);
			}
			if (copyfrom != null)
			{
				_copyfrom = new FormatTemplate(copyfrom, Source);
			}
			if (_attr == null && _item == null)
			{
				throw new LocatedMirorelException(GetKeyword(), "The 'attr' or the 'item' parameter  must be specified.", Source);
			}
			if (_copyfrom != null && _attr != null)
			{
				throw new LocatedMirorelException(GetKeyword(), "You cannot copy an item into an attribute.", Source);
			}
		}

		public void Generate(FeedContext test)
		{
			test.NotifyListener();
			// The listener is notified and the depth set from the node's kind before any item is
			// touched.
			test.SetDepth(Source.kind);
			ApplySet(this, test);
		}

		public static void ApplySet(SetElement set, FeedContext test)
		{
			AnnotationSource item = null;
			if (set._item != null)
			{
				// The rendered item name is looked up or created through the context, and
				// otherwise the pending row is the target.
				item = test.CreateNamedItem(set._item.Render(test)) as AnnotationSource;
			}
			else
			{
				item = test.GetPendingRow() as AnnotationSource;
			}
			string value = null;
			if (set._attr != null)
			{
				value = set._attr.Render(test);
			}
			// With no attr the value is never resolved, so only the namespace and copy steps can
			// run.
			if (value != null)
			{
				// The value is resolved before the dot check, so child directives run even when
				// the check then throws.
				string set_value = set.ResolveValue(test);
				int index = value.IndexOf('.');
				if (set._item != null && index != -1)
				{
					string message = "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is " + set._item.Render(test) + " and attr parameter specified is " + value + ".";
					throw new LocatedMirorelException(set.GetKeyword(), message, set.Source);
				}
				// Only the first dot splits: attr "row.a.b" gives index 3, so the value goes under
				// key "a.b" on the item named "row" and the target item is not used.
				if (index != -1)
				{
					AnnotationSource obj = test.CreateNamedItem(ByteConverter.Substring(value, 0, index)) as AnnotationSource;
					obj.Add(ByteConverter.SubstringFromIndex(value, index + 1), set_value);
				}
				else
				{
					item.Add(value, set_value);
				}
			}
			if (set._ns.Selector != null)
			{
				// The rendered ns text is parsed as a namespace declaration, and its prefix and
				// URI are added to the target item.
				XmlNamespaceDeclaration declaration = new XmlNamespaceDeclaration(set._ns.Selector.Render(test));
				item.AddNamespace(declaration.Prefix, declaration.Uri);
			}
			if (set._copyfrom != null)
			{
				AnnotationSource object2 = test.GetItemByName(set._copyfrom.Render(test)) as AnnotationSource;
				if (object2 == null)
				{
					// The template is rendered a second time for the message.
					throw new LocatedMirorelException(set.GetKeyword(), "The item " + set._copyfrom.Render(test) + " does not exist.", set.Source);
				}
				item.CopyFrom(object2, true);
			}
		}

		protected internal virtual string GetKeyword()
		{
			return "mirorel:set";
		}

		/// <summary>
		/// When both Value and Source are null the result is the empty string.
		/// </summary>
		protected internal virtual string ResolveValue(FeedContext test)
		{
			string text = "";
			if (Value != null)
			{
				// The literal is rendered as a template on every call, so it can depend on the
				// current context.
				text = new FormatTemplate(Value, Source).Render(test);
			}
			else if (Source != null)
			{
				StreamWrapper previousStream = null;
				try
				{
					ExecBuffer memoryStream2 = new ExecBuffer();
					previousStream = test.GetBaseStream();
					// Child output is redirected into a fresh buffer, and the finally block
					// restores the previous stream even if a child directive throws.
					test.SetBaseStream(memoryStream2);
					for (ListEnumerator enumerator = Source.GetChildren().CreateEnumerator(); enumerator.HasNext();)
					{
						FeedNode child = (FeedNode)enumerator.Next();
						Directive directive = (Directive)child.tag;
						if (directive != null)
						{
							directive.Execute(test);
						}
					}
					text = Asn1Codec.PemEncodingHelper.DecodeTrimmedNull(memoryStream2.GetBytes());
				}
				finally
				{
					test.SetBaseStream(previousStream);
				}
			}
			return text;
		}

		/// <summary>
		/// Only a DefaultCodeBuilder is supported, and any other builder gets ThrowUnsupported.
		/// </summary>
		public virtual void WriteCode(CodeBuilder output)
		{
			if (!(output is DefaultCodeBuilder))
			{
				output.ThrowUnsupported("mirorel:set");
				return;
			}
			WriteExecCall((DefaultCodeBuilder)output, "MIRORELSetKeyWord");
		}

		/// <summary>
		/// The emitted code follows ResolveValue: with Source but no literal value it swaps the
		/// template stream, compiles the children, reads the captured string and restores the
		/// stream in a finally block. If Value and Source are both null, nothing is written.
		/// </summary>
		protected internal void WriteExecCall(DefaultCodeBuilder output, string funcName)
		{
			if (Source != null)
			{
				output.WriteExpression(Source).NewLine();
			}
			if (Value == null && Source != null)
			{
				// A fresh variable name holds the saved stream, so nested sets in the emitted code
				// do not clash.
				string obj = output.NextVariableIndex("");
				output.Write("OutputStream " + obj + " = null").EndStatement();
				output.Write("try {").NewLine().Indent();
				output.Write("ByteArrayOutputStream memStream = new ByteArrayOutputStream()").EndStatement();
				output.Write(obj + " = ");
				output.WriteContext().Write(".getTemplateStream()").EndStatement();
				output.WriteContext().Write(".setTemplateStream(memStream)").EndStatement();
				for (ListEnumerator enumerator = Source.GetChildren().CreateEnumerator(); enumerator.HasNext();)
				{
					FeedNode child = (FeedNode)enumerator.Next();
					Directive directive = (Directive)child.tag;
					if (directive != null)
					{
						directive.Compile(output);
					}
				}
				CipherInitializer streamValue = new CipherInitializer();
				streamValue.Suffix = "streamVal";
				output.Write("String streamVal = Utilities.getString(memStream.toByteArray())").EndStatement();
				output.Write("MIRORELSetcKeyWord").Write(".Exec(");
				// The captured text is passed to MIRORELSetcKeyWord rather than funcName, whose
				// value is used verbatim and is not rendered again.
				output.WriteConstructorCall("MIRORELSetcKeyWord", new object[] { _item, _attr, streamValue, _ns.Selector, _copyfrom }).Write(", ");
				output.WriteContext().Write(")").EndStatement().Outdent();
				output.Write("} finally {").NewLine().Indent();
				output.WriteContext().Write(".setTemplateStream(" + obj + ")").EndStatement().Outdent();
				output.Write("}").NewLine();
			}
			else if (Value != null)
			{
				output.Write(funcName).Write(".Exec(");
				output.WriteConstructorCall(funcName, new object[] { _item, _attr, Value, _ns.Selector, _copyfrom }).Write(", ");
				output.WriteContext().Write(")").EndStatement();
			}
		}
		void Directive.Execute(FeedContext context)
		{
			Generate(context);
		}

		void Directive.Compile(CodeBuilder builder)
		{
			WriteCode(builder);
		}
	}
}
