/*
 * Turns the nodes reached by a visitor walk into bound column descriptions, taking the type and
 * value details from the parameter at the current position. Only ERj nodes produce a column. The
 * ERE, ERQ and StatementTable overloads do nothing and leave the position unchanged, so the
 * parameter array must line up one to one with the ERj nodes in visit order.
 */
namespace kwo170n
{
	/// <summary>
	/// Builds one BoundColumnInfo column per visited ERj node from the parameters in order; position moves
	/// forward one step per node.
	/// </summary>
	internal sealed class ParameterColumnVisitor:kwo170n.nSg
	{
		public ParameterColumnVisitor(kwo170n.nvL context, kwo170n.nvF[] parameters)
		{
			this.context=context;
			this.parameters.A=parameters;
			position=0;
		}

		public void kt(kwo170n.ERE node) {}

		public void kt(kwo170n.ERj node)
		{
			// The result is read at indexes 0, 1 and 2 below, so it must hold at least three ints.
			object sizes=kwo170n.nSY.Q(parameters.A[position].W, "0", "0");
			object column=new kwo170n.BoundColumnInfo(new
				kwo170n.ColumnDescription(-1, "","","","", parameters.A[position].R,
				parameters.A[position].W, (sizes as int[])[0], (sizes as int[])[1], (sizes as
				int[])[2], kwo170n.nSY.ep(parameters.A[position].W, ""),
				false, false, false, true, true, false, false,(string)null,(string)null,(kwo170n.nk)null
				));
			node.K((column as kwo170n.BoundColumnInfo));
			(column as kwo170n.BoundColumnInfo).dpk=false;
			(column as kwo170n.BoundColumnInfo).j=false;
			(column as kwo170n.BoundColumnInfo).f=parameters.A[position].R;
			if(node is kwo170n.ERi)
			{
				(column as kwo170n.BoundColumnInfo).w=node.nn();
				(column as kwo170n.BoundColumnInfo).dpk=(parameters.A[position].K==null);
			}
			if(node is kwo170n.EFR)
			{
				(column as kwo170n.BoundColumnInfo).T=kwo170n.njn.x(context,null,
					(kwo170n.EFR)(object)node, null, null,
					"Disable");
				(column as kwo170n.BoundColumnInfo).j=true;
			}
			// This check runs after the EFR branch, so a parameter's K value replaces the T
			// computed there.
			if(parameters.A[position].K!=null)
			{
				(column as kwo170n.BoundColumnInfo).T=parameters.A[position].K;
				(column as kwo170n.BoundColumnInfo).j=true;
			}
			position++;
		}

		public void kt(kwo170n.ERQ node) {}
		public void kt(kwo170n.StatementTable node) {}
		private kwo170n.nvL context;
		private int position;
		private kwo170n.EFj.adk parameters;
	}
}
