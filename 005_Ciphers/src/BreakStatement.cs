using System;

using MelmeTro;

namespace Ciphers
{
	// <summary>
	// This class is a statement class for the break statement.
	// </summary>
	internal sealed class BreakStatement : Directive
	{
		private FeedNode m_qloc;

		// <summary>
		// Constructor too create a break statement object.
		// </summary>
		public BreakStatement (FeedNode qloc)
		{
			m_qloc = qloc;

			if(qloc.entries != null && qloc.entries.GetCount() != 0)
			{
				throw new LocatedMirorelException("mirorel:break", "mirorel:break should not have any attributes.", m_qloc);
			}
		}

		//-------------------------------------------------+
		// FEATURES FROM DIRECTIVE
		//-------------------------------------------------+
		public void ExecuteBreak(FeedContext each)
		{
			each.NotifyListener();
			each.SetDepth(m_qloc.kind);

			throw new BreakException2(m_qloc);
		}

		public void Accept(CodeBuilder cm)
		{
			if(cm is DefaultCodeBuilder)
			{
				MIRORELBindMethod((DefaultCodeBuilder)cm);
			}
			else
			{
				cm.ThrowUnsupported("mirorel:break");
			}
		}

		private void MIRORELBindMethod(DefaultCodeBuilder cm)
		{
			if(m_qloc != null)
			{
				// Since we are going to generated code, we want to have the currect line...
				cm.WriteExpression(m_qloc).NewLine();
			}

			cm.Write("throw new MIRORELBreakException(null)").EndStatement();
		}

		internal static byte[] ToBytes(int value, int key, short salt)
		{
			return BitConverter.GetBytes(value);
		}
		void Directive.Execute(FeedContext context)
		{
			ExecuteBreak(context);
		}

		void Directive.Compile(CodeBuilder builder)
		{
			Accept(builder);
		}
	}
}
