namespace Asn1Codec
{
	internal sealed partial class TryElement
	{
		internal sealed class TryFilter
		{
		    internal EvdeFen.Sql.SqlLogicalOperator Operator;
		    internal EvdeFen.Sql.SqlExpression Expression;
		}
	}
}
