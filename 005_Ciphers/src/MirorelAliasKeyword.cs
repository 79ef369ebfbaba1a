/*
 * Holds a keyword name and a map of alias names to FormatTemplate values, filled from a FeedNode's
 * entries or from name/value string pairs. When executed as a Directive, it renders every template
 * against the feed context, sets the results on a new item tied to the current row, and calls the
 * function named by KeywordName with that item. When compiled, it emits code that rebuilds the
 * same keyword from its name and pairs, then passes it with the context to
 * MIRORELAliasKeyWord.Exec.
 */
using System;
using System.Threading;
using MelmeTro;

namespace Ciphers
{
	internal sealed partial class MirorelAliasKeyword : Directive
	{
		private FeedNode node;

		public MirorelAliasKeyword(FeedNode source)
		{
			this.node = source;
			this.KeywordName = (string)FeedSession.GetOperationTable().x(this.node.GetId());
			try
			{
				ListEnumerator entries = (ListEnumerator)source.entries.CreateEnumerator();
				while (entries.HasNext())
				{
					NamedValue entry = (NamedValue)entries.Next();
					this.AliasMap.I(entry.GetLocalName(), new FormatTemplate(entry.GetContent(), this.node));
				}
			}
			catch (MIRORELException ex)
			{
				// A MIRORELException raised while reading the entries is rethrown with the keyword
				// name and the node, so the error carries its location.
				throw new LocatedMirorelException("mirorel:" + this.KeywordName, "Unable to parse keyword: " + ex.Message, this.node);
			}
		}

		/// <summary>
		/// pairs alternate name and value, so an odd count makes pairs[i + 1] throw
		/// IndexOutOfRangeException. The node field stays null for instances made this way.
		/// </summary>
		public MirorelAliasKeyword(string keywordName, params string[] pairs)
		{
			this.KeywordName = keywordName;
			if (pairs != null && pairs.Length > 0)
			{
				for (int i = 0; i < pairs.Length; i += 2)
				{
					this.AliasMap.I(pairs[i], new FormatTemplate(pairs[i + 1], this.node));
				}
			}
		}

		public void WriteKeywordDefinition(FeedContext context)
		{
			context.NotifyListener();
			context.SetDepth(this.node.kind);
			MirorelAliasKeyword.WriteAliasProperties(this, context);
		}

		public static void WriteAliasProperties(MirorelAliasKeyword keyword, FeedContext context)
		{
			AnnotationSource row = (AnnotationSource)context.GetCurrentRow();
			AnnotationSource item = (AnnotationSource)context.NewItem();
			ListEnumerator names = (ListEnumerator)ExpressionEvaluator.dI<string, FormatTemplate>(keyword.AliasMap);
			while (names.HasNext())
			{
				string name = (string)names.Next();
				FormatTemplate template = (FormatTemplate)keyword.AliasMap.I(name);
				item.kT(name, template.Render(context));
			}
			item.vN(row);
			context.CallFunction(keyword.KeywordName, item, null, null, null);
		}

		public void ApplyKeyword(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				this.WriteExecCall((DefaultCodeBuilder)builder);
			}
			else
			{
				builder.ThrowUnsupported("mirorel:alias");
			}
		}

		private void WriteExecCall(DefaultCodeBuilder builder)
		{
			// The array has one slot for the keyword name plus two per alias. With two aliases it
			// is [name, a1, v1, a2, v2], the layout that the pairs constructor reads back.
			object[] args = new object[this.AliasMap.O() * 2 + 1];
			args[0] = this.KeywordName;
			int index = 1;
			ListEnumerator names = (ListEnumerator)ExpressionEvaluator.dI<string, FormatTemplate>(this.AliasMap);
			while (names.HasNext())
			{
				string name = (string)names.Next();
				string value = this.AliasMap.I(name).ToString();
				args[index++] = name;
				args[index++] = value;
			}
			builder.Write("MIRORELAliasKeyWord.Exec(");
			builder.WriteConstructorCall("MIRORELAliasKeyWord", args).Write(", ");
			builder.WriteContext().Write(")").EndStatement();
		}



		protected internal KeyValueMap<string, FormatTemplate> AliasMap = new KeyValueMap<string, FormatTemplate>();

		protected internal string KeywordName = "";

		internal sealed class AliasInfo
		{
			internal string Name;

			internal string Value;

			internal EventQueue Owner;

			internal int Index;
		}
		void Directive.Execute(FeedContext context)
		{
			WriteKeywordDefinition(context);
		}

		void Directive.Compile(CodeBuilder builder)
		{
			ApplyKeyword(builder);
		}
	}
}
