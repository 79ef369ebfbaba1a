/*
 * Compiles a script set element that sets an attribute on an item, adds a namespace declaration to
 * it, or copies another item into it, either by running it directly against a request context or
 * by emitting equivalent code. The node constructor reads the node's attributes, and Initialize
 * turns each one given into a FormatParser and checks the allowed combinations. ApplyTo renders
 * those parsers, picks the target item and applies the attribute, the namespace and the copy in
 * that order. GetValue supplies the attribute value, and SetCopyElement overrides it to use the
 * node's raw buffered text.
 */
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// Sets an attribute, namespace or copy of an item.
	/// </summary>
	internal partial class SetElement : ElementBase
	{
		/// <summary>
		/// Routes compilation to the virtual Generate, so SetCopyElement's override is used for
		/// that subclass.
		/// </summary>
		void ElementBase.Compile(CodeBuilder builder) { this.Generate(builder); }
		private FormatParser mAttr;
		private FormatParser mCopyFrom;
		private FormatParser mItem;
		private FormatParser mNs;
		protected internal PathNode2 ownerNode;
		protected internal string valueText;

		public SetElement(PathNode2 node)
		{
			ownerNode = node;
			string item = null;
			string attr = null;
			string value = null;
			string ns = null;
			string copyFrom = null;
			// Each attribute of the node is matched by name; if a name repeats, the last value
			// wins, and any other name stops construction with a syntax error.
			ArrayListEnumerator attributes = ownerNode.conditions.CreateCursor();
			while (attributes.HasNext())
			{
				SettingEntry attribute = (SettingEntry)attributes.Next();
				string name = attribute.GetKey();
				string attrValue = attribute.GetValue();
				if (unauth_rst.StringsEqual<string, string>(name, "item", 135, 250))
				{
					item = attrValue;
				}
				else if (unauth_rst.StringsEqual<string, string>(name, "attr", 98, 31))
				{
					attr = attrValue;
				}
				else if (unauth_rst.StringsEqual<string, string>(name, "value", 426, 471))
				{
					value = attrValue;
				}
				else if (unauth_rst.StringsEqual<string, string>(name, "ns", 519, 634))
				{
					ns = attrValue;
				}
				else if (unauth_rst.StringsEqual<string, string>(name, "copyfrom", 211, 174))
				{
					copyFrom = attrValue;
				}
				else
				{
					throw new SourceSyntaxException(GetElementName(), "Unknown attribute \"" + name + "\".", ownerNode);
				}
			}
			Initialize(item, attr, value, ns, copyFrom);
		}

		/// <summary>
		/// Builds the element without a script node, so ownerNode stays null and GetValue returns
		/// an empty string when no value is given.
		/// </summary>
		public SetElement(string item, string attr, string value, string ns, string copyFrom)
		{
			Initialize(item, attr, value, ns, copyFrom);
		}

		/// <summary>
		/// Only the parameters that are given get a parser; the value is stored as raw text and
		/// rendered on each use in GetValue.
		/// </summary>
		private void Initialize(string item, string attr, string value, string ns, string copyFrom)
		{
			if (item != null)
				mItem = new FormatParser(item, ownerNode);
			if (attr != null)
				mAttr = new FormatParser(attr, ownerNode);
			if (value != null)
				valueText = value;
			if (ns != null)
				mNs = new FormatParser(ns, ownerNode);
			if (copyFrom != null)
				mCopyFrom = new FormatParser(copyFrom, ownerNode);
			// At least one of attr and item is required, and copyfrom cannot be combined with
			// attr.
			if (mAttr == null && mItem == null)
				throw new SourceSyntaxException(GetElementName(), "The 'attr' or the 'item' parameter  must be specified.", ownerNode);
			if (mCopyFrom != null && mAttr != null)
				throw new SourceSyntaxException(GetElementName(), "You cannot copy an item into an attribute.", ownerNode);
		}

		public void Execute(RequestContext context)
		{
			context.NotifyExecutor();
			context.SetDepth(ownerNode.flags);
			ApplyTo(this, context);
		}

		public static void ApplyTo(SetElement set, RequestContext context)
		{
			FeedElement target = null;
			// With no item parameter, the target is the item on top of the context's source stack.
			if (set.mItem != null)
				target = context.CreateNamedItem(set.mItem.Render(context));
			else
				target = context.PeekSource();

			string attr = null;
			if (set.mAttr != null)
				attr = set.mAttr.Render(context);

			if (attr != null)
			{
				string value = set.GetValue(context);
				int dotIndex = attr.IndexOf('.');
				// An item can be named either by the item parameter or by a dotted attr, but not
				// by both.
				if (set.mItem != null && dotIndex != -1)
				{
					throw new SourceSyntaxException(set.GetElementName(), "You can either specify an item name using the item parameter or as part of the attr not both. Item parameter specified is "
						+ set.mItem.Render(context) + " and attr parameter specified is " + attr + ".", set.ownerNode);
				}
				// A dotted attr names both parts, so "feed.title" sets the attribute "title" on
				// the named item "feed", splitting at the first dot.
				if (dotIndex != -1)
				{
					FeedElement item = context.CreateNamedItem(ByteConverter.Substring(attr, 0, dotIndex));
					item.SetAttribute(ByteConverter.SubstringFrom(attr, dotIndex + 1), value);
				}
				else
				{
					target.SetAttribute(attr, value);
				}
			}

			// The namespace text is parsed into a prefix and URI and added to the target as an
			// attribute entry.
			if (set.mNs != null)
			{
				XmlNamespaceDeclaration ns = new XmlNamespaceDeclaration(set.mNs.Render(context));
				target.AddAttributeEntry(ns.Prefix, ns.NamespaceUri);
			}

			if (set.mCopyFrom != null)
			{
				FeedElement source = context.FindItem(set.mCopyFrom.Render(context));
				// A copyfrom name that matches no item is reported as a syntax error.
				if (source == null)
				{
					throw new SourceSyntaxException(set.GetElementName(), "The item " + set.mCopyFrom.Render(context) + " does not exist.", set.ownerNode);
				}
				target.CopyFrom(source, true);
			}
		}

		protected internal virtual string GetElementName()
		{
			return "mirorel:set";
		}

		protected internal virtual string GetValue(RequestContext context)
		{
			string val = "";
			// With no literal value, the value is the output the child elements write; the
			// context's buffer is swapped for a memory stream while they run.
			if (valueText == null && ownerNode != null)
			{
				OutputStream curStream = null;
				try
				{
					OutputStream memStream = new OutputStream();
					curStream = context.GetBuffer();
					context.SetBuffer(memStream);

					// Now run the children into the buffer
					foreach (PathNode2 child in ownerNode.GetDescendants())
					{
						ElementBase element = (ElementBase)child.tag;
						if (element != null)
						{
							element.Execute(context);
						}
					}

					val = PemEncodingHelper.DecodeTrimmedNull(memStream.ToArray());
				}
				finally
				{
					// The previous buffer is restored even if a child throws, so later output goes
					// back to the original stream.
					context.SetBuffer(curStream);
				}
			}
			else if (valueText != null)
			{
				// A literal value is rendered against the context on every call, so the same
				// element can yield different text per request.
				val = new FormatParser(valueText, ownerNode).Render(context);
			}
			return val;
		}

		public virtual void Generate(CodeBuilder builder)
		{
			// Only DefaultCodeBuilder can emit this element; any other builder reports it as
			// unsupported.
			if (builder is DefaultCodeBuilder)
			{
				EmitExec((DefaultCodeBuilder)builder, "MIRORELSetKeyWord");
			}
			else
			{
				builder.ThrowUnsupported("mirorel:set");
			}
		}

		protected internal void EmitExec(DefaultCodeBuilder builder, string keyWord)
		{
			if (ownerNode != null)
			{
				builder.WriteCommentFor(ownerNode).NewLine();
			}
			// The emitted code follows the same steps as GetValue: it saves the template stream,
			// redirects it to a memory stream, runs the compiled children, reads back the text,
			// calls Exec and restores the stream in a finally block. When both valueText and
			// ownerNode are null, only the branch below can apply, and with no value it emits
			// nothing.
			if (valueText == null && ownerNode != null)
			{
				string curStream = builder.DeclareVariable("");
				builder.Write("OutputStream " + curStream + " = null").EndStatement();
				builder.Write("try {").NewLine().Indent();
				builder.Write("ByteArrayOutputStream memStream = new ByteArrayOutputStream()").EndStatement();
				builder.Write(curStream + " = ");
				builder.WriteContextVariable().Write(".getTemplateStream()").EndStatement();
				builder.WriteContextVariable().Write(".setTemplateStream(memStream)").EndStatement();
				foreach (PathNode2 child in ownerNode.GetDescendants())
				{
					ElementBase element = (ElementBase)child.tag;
					if (element != null)
					{
						element.Compile(builder);
					}
				}
				TextHolder streamVal = new TextHolder();
				streamVal.Text = "streamVal";
				builder.Write("String streamVal = Utilities.getString(memStream.toByteArray())").EndStatement();
				builder.Write("MIRORELSetcKeyWord").Write(".Exec(");
				builder.WriteConstructorCall("MIRORELSetcKeyWord", new object[] { mItem, mAttr, streamVal, mNs, mCopyFrom }).Write(", ");
				builder.WriteContextVariable().Write(")").EndStatement().Outdent();
				builder.Write("} finally {").NewLine().Indent();
				builder.WriteContextVariable().Write(".setTemplateStream(" + curStream + ")").EndStatement().Outdent();
				builder.Write("}").NewLine();
			}
			else if (valueText != null)
			{
				builder.Write(keyWord).Write(".Exec(");
				builder.WriteConstructorCall(keyWord, new object[] { mItem, mAttr, valueText, mNs, mCopyFrom }).Write(", ");
				builder.WriteContextVariable().Write(")").EndStatement();
			}
		}
	}

	/// <summary>
	/// Sets an attribute from the raw text of its content.
	/// </summary>
	internal sealed class SetCopyElement : SetElement
	{
		public SetCopyElement(PathNode2 node)
			: base(node)
		{
		}

		public SetCopyElement(string item, string attr, string value, string ns, string copyFrom)
			: base(item, attr, value, ns, copyFrom)
		{
		}

		protected internal override string GetElementName()
		{
			return "mirorel:setc";
		}

		/// <summary>
		/// Unlike the base class, this neither runs the child elements nor renders a literal value;
		/// it uses the node's buffered text, or the value text unchanged.
		/// </summary>
		protected internal override string GetValue(RequestContext context)
		{
			string val = "";
			if (valueText == null && ownerNode != null)
			{
				val = ownerNode.GetBufferedText();
			}
			else if (valueText != null)
			{
				val = valueText;
			}
			return val;
		}

		public override void Generate(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				EmitExec((DefaultCodeBuilder)builder, "MIRORELSetcKeyWord");
			}
			else
			{
				builder.ThrowUnsupported("mirorel:setc");
			}
		}
	}
}
