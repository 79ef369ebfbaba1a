/*
 * Declares the aggregate function descriptors whose names AggregateOperator.Prepare matches, and
 * resolves each function's result type in eU. The base eU takes the type from the column's bound
 * metadata first, then a literal's own type, then a bound column behind an EFg expression, and
 * falls back to tx(). COUNT and COUNT_BIG fix their types at construction, SUM widens its fallback
 * type, and AVG and STDEV coerce theirs.
 */
using System;
using execmodel;


namespace kwo170n
{

public class nLk : nvi
{
	protected nLk(string name, int resultType) : base(name, resultType, 1, 1)
	{
	}

	/// <summary>
	/// -99 leaves the result type unset so that eU decides it.
	/// </summary>
	protected nLk(string name) : base(name, -99, 1, 1)
	{
	}

	public override bool tR()
	{
		bool result = true;
		return result;
	}

	public override object kF(object[] arguments)
	{
		object result = null;
		return result;
	}

	public override bool tI()
	{
		bool result = true;
		return result;
	}

	public virtual int eU(EFR column, SqlExpressionNode expression)
	{
		object source = column.a();
		int type;
		object constant;
		bool missing = source as BoundColumnInfo == null || (source as BoundColumnInfo).y() == null;
		if (!missing)
		{
			type = (source as BoundColumnInfo).y().m();
			// -99 means no type is known, so the lookup falls through to the expression.
			if (type != -99)
			{
				return type;
			}
		}
		missing = !(expression is EgM);
		if (!missing)
		{
			constant = ((EgM)expression).nn();
			return (constant as SqlLiteral).Q();
		}
		missing = !(expression is EFg);
		if (!missing)
		{
			source = ((EFg)expression).a();
			missing = !(source is BoundColumnInfo) || (source as BoundColumnInfo).y() == null;
			if (!missing)
			{
				return (source as BoundColumnInfo).y().m();
			}
		}
		return tx();
	}

	public static string Avg = "AVG";

	public static string StDev = "STDEV";

	public static string StDevP = "STDEVP";

	public static string Var = "VAR";

	public static string VarP = "VARP";

	public static string Sum = "SUM";

	public static string Max = "MAX";

	public static string Min = "MIN";

	public static string Count = "COUNT";

	public static string CountBig = "COUNT_BIG";
}

internal sealed class CountFunction : nLk
{
	public CountFunction() : base(nLk.Count, 11)
	{
	}
}

internal sealed class CountBigFunction : nLk
{
	public CountBigFunction() : base(nLk.CountBig, 12)
	{
	}
}

internal sealed class SumFunction : nLk
{
	public SumFunction() : base(nLk.Sum)
	{
	}

	public override int eU(EFR column, SqlExpressionNode expression)
	{
		object source = column.a();
		int type;
		object constant;
		bool missing = source as BoundColumnInfo == null || (source as BoundColumnInfo).y() == null;
		if (!missing)
		{
			type = (source as BoundColumnInfo).y().m();
			if (type != -99)
			{
				return type;
			}
		}
		missing = !(expression is EgM);
		if (!missing)
		{
			constant = ((EgM)expression).nn();
			return (constant as SqlLiteral).Q();
		}
		// Unlike the base method, an EFR expression is also accepted here, and both kinds are read
		// through ERj.
		missing = !(expression is EFg) && !(expression is EFR);
		if (!missing)
		{
			source = ((ERj)expression).a();
			missing = source as BoundColumnInfo == null || (source as BoundColumnInfo).y() == null;
			if (!missing)
			{
				type = (source as BoundColumnInfo).y().m();
				// The widening applies only on this fallback path: a type taken from the column at
				// the top returns unchanged, so 2 stays 2 there but becomes 11 here.
				switch (type)
				{
				case 2:
					return 11;
				case 10:
				case 11:
					return 12;
				default:
					return type;
				}
			}
		}
		return tx();
	}
}

internal class AverageFunction : nLk
{
	public AverageFunction() : base(nLk.Avg)
	{
	}

	protected AverageFunction(string name) : base(name)
	{
	}

	public override int eU(EFR column, SqlExpressionNode expression)
	{
		// Every type other than 7 becomes 8, so 11 yields 8; StdDevFunction inherits this rule.
		int type = base.eU(column, expression);
		if (type != 7)
		{
			type = 8;
		}
		return type;
	}
}

internal sealed class StdDevFunction : AverageFunction
{
	public StdDevFunction() : base(nLk.StDev)
	{
	}
}
}
