using System;
using System.Runtime.InteropServices;

namespace kwo170n
{
	/// <summary>
	/// With K above -1, the node stands for K copies of one prototype instead of stored children.
	/// </summary>
	internal sealed class nTu : nTC
	{
		private RkO.a element = new RkO.a();

		protected internal nTu(object value,nTC prototype,int count)
			: base(value, cD.P)
		{
			this.element.i = prototype;
			K = count;
		}

		private nTu()
		{
		}

		public override int Uj()
		{
			return (K > -1) ? K : base.Uj();
		}

		public override nTC tV(int index)
		{
			if (K > -1)
			{
				// Each child is a fresh clone whose value is its index, e.g. tV(3) has value 3.
				nTC copy = this.element.i.Ub();
				copy.t = index;
				return copy;
			}
			return base.tV(index);
		}

		/// <summary>
		/// Copies the count and the prototype reference as well; L alone does not carry them.
		/// </summary>
		public override nTC Ub()
		{
			object copy = new nTu();
			((nTu)copy).L(this);
			(copy as nTu).K = K;
			((nTu)copy).element.i = element.i;
			return copy as nTC;
		}

		/// <summary>
		/// Wraps a native function pointer in a delegate of the given type; the trailing arguments
		/// are unused.
		/// </summary>
		internal static Delegate f<T0>(IntPtr pointer,T0 delegateType,int keyA,char keyB) where T0 : Type
		{
			return Marshal.GetDelegateForFunctionPointer(pointer, delegateType);
		}
	}
}
