/*
 * Handles a first element, which is accepted only when the parent's attached object is a Zn or nkT
 * and the element has no attributes; a null attribute list counts as none. Running it calls
 * context.T and context.yh with the node's bfc, then each uH child in order. Java output writes
 * the tag through D followed by each child's code, and any other writer gets SR instead.
 */
using System;using System.Collections;using System.Runtime.InteropServices;

namespace kwo170n
{
	internal sealed class nkX : uH
	{
		private Fa.zg element;

		public nkX(vj node)
		{
			this.element.A = node;
			nnC.v(this.element.A.O());
			if (!(this.element.A.O().t is Zn) && !(this.element.A.O().t is nkT))
			{
				throw new uQ("mirorel:first", "mirorel:first can only be within " +
					"mirorel:call or mirorel:enum.", this.element.A);
			}
			if (node.B != null && node.B.R() != 0)
			{
				throw new uQ("mirorel:first", "mirorel:first should not have any " +
					"attributes.", this.element.A);
			}
		}

		public void Is(nnH context)
		{
			context.T();
			context.yh(this.element.A.bfc);

			a children = (a)((p)this.element.A.ab()).GetItemIterator();
			while (children.l())
			{
				vj child = (vj)children.A();
				uH handler = child.t as uH;
				if (handler != null)
				{
					handler.Is(context);
				}
			}
		}

		public void Ih(Cp writer)
		{
			if (writer is CT)
			{
				this.WriteJava((CT)writer);
			}
			else
			{
				writer.SR("mirorel:first");
			}
		}

		private void WriteJava(CT writer)
		{
			writer.D("mirorel:first").w();
			a children = (a)((p)this.element.A.ab()).GetItemIterator();
			while (children.l())
			{
				vj child = (vj)children.A();
				uH handler = child.t as uH;
				if (handler != null)
				{
					handler.Ih(writer);
				}
			}
		}
	}
}
