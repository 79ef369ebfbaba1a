/*
 * A list node with two modes. When K is below zero it behaves like a plain node over its real
 * children in Q. When K is zero or more it reports K children and builds each one on request: it
 * clones the stored prototype and sets the clone's value to the requested index. Ub carries K and
 * the prototype over, so a copy keeps the same mode.
 */
using System;
using System.Runtime.InteropServices;

namespace kwo170n
{
	internal sealed class ListTreeNode : ValueTreeNode
	{
		/// <summary>
		/// Holds the prototype that tV clones for each requested index. It can be null when K is
		/// -1, because it is then never read.
		/// </summary>
		private RkO.a element = new RkO.a();

		protected internal ListTreeNode(object value,ValueTreeNode prototype,int count)
			: base(value, cD.P)
		{
			this.element.i = prototype;
			K = count;
		}

		private ListTreeNode()
		{
		}

		public override int Uj()
		{
			return (K > -1) ? K : base.Uj();
		}

		public override ValueTreeNode tV(int index)
		{
			if (K > -1)
			{
				ValueTreeNode copy = this.element.i.Ub();
				copy.t = index;
				return copy;
			}
			return base.tV(index);
		}

		public override ValueTreeNode Ub()
		{
			object copy = new ListTreeNode();
			((ListTreeNode)copy).L(this);
			(copy as ListTreeNode).K = K;
			((ListTreeNode)copy).element.i = element.i;
			return copy as ValueTreeNode;
		}

		internal static Delegate f<T0>(IntPtr pointer,T0 delegateType,int keyA,char keyB) where T0 : Type
		{
			return Marshal.GetDelegateForFunctionPointer(pointer, delegateType);
		}
	}
}
