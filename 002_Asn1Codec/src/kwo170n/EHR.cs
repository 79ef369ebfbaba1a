/*
 * Unary operator node: if L accepts the operand value, code 11 negates it, 12 gives 1 only for
 * values at or below zero, and 13 complements the truncated int (5 gives -6); in every other case
 * it returns G.
 */
namespace kwo170n
{
	internal sealed class EHR : EHk
	{
		private int op;

		private EHk operand;

		public EHR(int kind, EHk inner, int position)
			: base(position)
		{
			op = kind;
			operand = inner;
		}

		protected internal override object pG(string[] args)
		{
			object obj = operand.pG(args);
			if (L(obj))
			{
				double num = O(obj);
				switch (op)
				{
				case 11:
					return 0.0 - num;
				case 12:
					return (!(num > 0.0)) ? 1 : 0;
				case 13:
				{
					int num2 = (int)num;
					return ~num2;
				}
				}
			}
			return G;
		}

		public override int oq()
		{
			int result = operand.oq();
			return result;
		}
	}
}
