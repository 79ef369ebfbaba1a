/*
 * Directive for a mirorel:continue node, which may carry no attributes. Executing it notifies the
 * listener, records the node's kind as the depth and then throws a BreakException carrying the
 * node. Compiling it with a DefaultCodeBuilder writes a throw of MIRORELContinueException,
 * optionally preceded by the node's expression.
 */
using MelmeTro;
using System;

namespace Ciphers
{
	internal sealed partial class ContinueHandler : Directive
	{
		private AesKeyDeriver.KeyContext holder = new AesKeyDeriver.KeyContext();

		public ContinueHandler(FeedNode element)
		{
			holder.Context = element;
			// Any attribute entry makes the node invalid; a null entries list counts as none.
			if (element.entries != null && element.entries.GetCount() > 0)
			{
				throw new LocatedMirorelException("mirorel:continue", "mirorel:continue should not have any attributes.", holder.Context);
			}
		}

		public void Process(FeedContext context)
		{
			context.NotifyListener();
			context.SetDepth(holder.Context.kind);
			throw new BreakException(holder.Context);
		}

		/// <summary>
		/// Only DefaultCodeBuilder is handled; any other builder is rejected through
		/// ThrowUnsupported.
		/// </summary>
		public void Emit(CodeBuilder builder)
		{
			if (builder is DefaultCodeBuilder)
			{
				WriteCode((DefaultCodeBuilder)builder);
			}
			else
			{
				builder.ThrowUnsupported("mirorel:continue");
			}
		}

		private void WriteCode(DefaultCodeBuilder builder)
		{
			// The node's expression goes before the throw statement only when a node is held.
			if (holder.Context != null)
			{
				builder.WriteExpression(holder.Context).NewLine();
			}
			builder.Write("throw new MIRORELContinueException(null)").EndStatement();
		}

		void Directive.Execute(FeedContext context)
		{
			Process(context);
		}

		void Directive.Compile(CodeBuilder builder)
		{
			Emit(builder);
		}
	}
}
