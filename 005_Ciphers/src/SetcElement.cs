/*
 * Variant of SetElement, keyword "mirorel:setc", whose value is taken verbatim: the literal is not
 * rendered, and without one the node's GetSortedNames text replaces executing the child
 * directives.
 */
namespace Ciphers
{
	internal sealed class SetcElement : SetElement
	{
		public SetcElement(FeedNode qm)
			: base(qm)
		{
		}

		public SetcElement(string item, string attr, string value, string ns, string copyfrom)
			: base(item, attr, value, ns, copyfrom)
		{
		}

		protected internal override string GetKeyword()
		{
			return "mirorel:setc";
		}

		protected internal override string ResolveValue(FeedContext test)
		{
			string result = "";
			if (Value != null)
			{
				result = Value;
			}
			else if (Source != null)
			{
				// The children are not executed here, unlike in the base class.
				result = Source.GetSortedNames();
			}
			return result;
		}

		public override void WriteCode(CodeBuilder output)
		{
			if (!(output is DefaultCodeBuilder))
			{
				output.ThrowUnsupported("mirorel:setc");
				return;
			}
			WriteExecCall((DefaultCodeBuilder)output, "MIRORELSetcKeyWord");
		}
	}
}
