/*
 * Implements the mirorel:continue keyword. The constructor rejects any attribute on the element.
 * Execute unwinds by throwing after it flushes settings and records the element depth as the
 * status code. Generate emits a throw statement and works only with DefaultCodeBuilder.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.SqlServer.Server;

namespace SqlFunctions
{
	internal sealed class ContinueStatement : KeywordBase
	{
		private XmlElementNode node;

		public ContinueStatement(XmlElementNode element)
		{
			node = element;
			// A null attribute collection counts the same as an empty one.
			bool noAttributes = element.Attributes == null || element.Attributes.GetCount() == 0;
			if (!noAttributes)
			{
				throw new LocatedMirorelException("mirorel:continue", "mirorel:continue should not have any attributes.", node);
			}
		}

		public void Execute(RequestContext context)
		{
			context.FlushSettings();
			context.SetStatusCode(node.Depth);
			throw new BreakException(node);
		}

		public void Generate(CodeBuilderBase builder)
		{
			bool notDefault = !(builder is DefaultCodeBuilder);
			if (!notDefault)
			{
				GenerateDefault((DefaultCodeBuilder)builder);
			}
			else
			{
				builder.ThrowNotSupported("mirorel:continue");
			}
		}

		private void GenerateDefault(DefaultCodeBuilder builder)
		{
			bool isNull = node == null;
			if (!isNull)
			{
				builder.WriteDescription(node).NewLine();
			}
			// Emitted after the description line, if there is one.
			builder.Write("throw new MIRORELContinueException(null)").EndStatement();
		}
	}
}
