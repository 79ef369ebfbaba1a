using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// Class executing the select operation
	/// </summary>
	internal sealed class SelectElement : ElementBase, IConditional
	{
		void IConditional.Apply(PathNode2 child) { this.SetChildSelector(child); }
		void ElementBase.Compile(CodeBuilder builder) { this.Generate(builder); }
		#region Member Variables

		/// <summary>
		/// Member attr value
		/// </summary>
		private FormatParser mAttrVal;

		/// <summary>
		/// Script node of the select
		/// </summary>
		private PathNode2 mNode;

		/// <summary>
		/// Member value
		/// </summary>
		private FormatParser mValue;

		/// <summary>
		/// Branch executed when no case matches
		/// </summary>
		private SelectElement2 mDefault;

		#endregion

		/// <summary>
		/// Constructor used to create a select node from the script
		/// </summary>
		/// <param name="node">script node</param>
		public SelectElement(PathNode2 node)
		{
			mNode = node;
			ArrayListEnumerator attributes = mNode.conditions.CreateCursor();
			while (attributes.HasNext())
			{
				SettingEntry attribute = (SettingEntry)attributes.Next();
				string name = attribute.GetKey();
				string value = attribute.GetValue();
				if (ByteConverter.EqualsOrdinalIgnoreCase(name, "value"))
				{
					mValue = new FormatParser(value, mNode);
				}
				else if (ByteConverter.EqualsOrdinalIgnoreCase(name, "attr"))
				{
					mAttrVal = new FormatParser(value, mNode);
				}
				else
				{
					throw new SourceSyntaxException("mirorel:select", "Unknown attribute " + name + ".", mNode);
				}
			}
			if ((mValue == null) && (mAttrVal == null))
			{
				throw new SourceSyntaxException("mirorel:select", "The parameter value OR attr must be specified for mirorel:select.", mNode);
			}
			if ((mValue != null) && (mAttrVal != null))
			{
				throw new SourceSyntaxException("mirorel:select", "Both value OR attr cannot be specified for mirorel:select.", mNode);
			}
		}

		/// <summary>
		/// Execute the operation
		/// </summary>
		/// <param name="context">request context</param>
		public void Execute(RequestContext context)
		{
			bool foundMatch = false;
			context.NotifyExecutor();
			context.SetDepth(mNode.flags);
			string strSelectResult = ResolveValue(this, context);
			try
			{
				if (strSelectResult != null)
				{
					foreach (PathNode2 child in mNode.GetDescendants())
					{
						if (child.tag is CaseKeyword)
						{
							CaseKeyword caseKeyword = (CaseKeyword)child.tag;
							if (caseKeyword.Matches(strSelectResult, context))
							{
								try
								{
									caseKeyword.Execute(context);
								}
								catch (BreakException)
								{
								}
								finally
								{
									foundMatch = true;
								}
							}
						}
					}
				}
				if ((foundMatch == false) && (mDefault != null))
				{
					mDefault.WriteChildren(context);
				}
			}
			catch (BreakOutsideLoopException)
			{
			}
		}

		/// <summary>
		/// This is a helper function to perform a select operation
		/// </summary>
		/// <param name="select">The select whose value is retrieved.</param>
		/// <param name="context">request context</param>
		/// <returns>the selected value</returns>
		public static string ResolveValue(SelectElement select, RequestContext context)
		{
			string selectAttrVal = null;
			if (select.mValue != null)
			{
				selectAttrVal = select.mValue.Render(context);
			}
			else
			{
				string temp = select.mAttrVal.Render(context);
				int seperator = temp.IndexOf('.');
				if (seperator != -1)
				{
					FeedElement item = context.CreateNamedItem(ByteConverter.Substring(temp, 0, seperator));
					selectAttrVal = item.GetAttr(ByteConverter.SubstringFrom(temp, seperator + 1));
				}
				else
				{
					selectAttrVal = context.PeekResultItem().GetAttr(ByteConverter.SubstringFrom(temp, seperator + 1));
				}
			}
			return selectAttrVal;
		}

		/// <summary>
		/// Takes the default branch out of the children
		/// </summary>
		/// <param name="child">child node</param>
		public void SetChildSelector(PathNode2 child)
		{
			if (child.tag is SelectElement2)
			{
				mNode.RemoveChild(child);
				mDefault = (SelectElement2)child.tag;
			}
		}

		/// <summary>
		/// Explicit constructor used to create a select node explicitly -- this is used by Set etc.
		/// </summary>
		/// <param name="value">The value</param>
		/// <param name="attr">The attribute</param>
		public SelectElement(string value, string attr)
		{
			if (value != null)
			{
				mValue = new FormatParser(value, null);
			}
			if (attr != null)
			{
				mAttrVal = new FormatParser(attr, null);
			}
		}

		/// <summary>
		/// Generate code for the select
		/// </summary>
		/// <param name="builder">code builder</param>
		public void Generate(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				GenerateCode((DefaultCodeBuilder)builder);
			}
			else
			{
				builder.ThrowUnsupported("mirorel:select");
			}
		}

		private void GenerateCode(DefaultCodeBuilder builder)
		{
			if (mNode != null)
			{
				builder.WriteCommentFor(mNode).NewLine();
			}
			string foundMatch = null;
			if (mDefault != null)
			{
				foundMatch = builder.DeclareVariable("foundMatch");
				builder.WriteFormat("boolean {0} = false", new string[] { foundMatch }).EndStatement();
			}
			string matchStr = builder.DeclareVariable("matchStr");
			builder.Write("String ").Write(matchStr).Write(" = MIRORELSelectKeyWord.Exec(");
			builder.WriteConstructorCall("MIRORELSelectKeyWord", new object[] { mValue, mAttrVal }).Write(", ");
			builder.WriteContextVariable().Write(")").EndStatement();
			builder.WriteFormat("if ({0} != null) ", new string[] { matchStr }).Write("{").NewLine().Indent();
			foreach (PathNode2 child in mNode.GetDescendants())
			{
				if (child.tag is CaseKeyword)
				{
					((CaseKeyword)child.tag).CompileCase(builder, matchStr, foundMatch);
				}
			}
			builder.Outdent().Write("}").NewLine();
			if (mDefault != null)
			{
				builder.WriteFormat("if (!{0}) ", new string[] { foundMatch }).Write("{").NewLine().Indent();
				mDefault.Accept(builder);
				builder.Outdent().Write("}").NewLine();
			}
		}
	}
}
