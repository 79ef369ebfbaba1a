using EvdeFen.Sql;

namespace Asn1Codec
{
	internal sealed partial class AttributeItem
	{
		internal sealed class SqlCondition2
		{
			internal SqlOperationType Operation;
			internal SqlExpression Expression;

			internal SqlCondition2()
			{
			}
		}
	}
}
