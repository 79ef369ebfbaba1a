/*
 * Server-evaluated SQL function whose local Evaluate yields null. GetFormulaDataType picks a
 * result type code for a formula column in a fixed order: first the column's own metadata type,
 * then the argument's value or column metadata, and finally the function's declared return type.
 */
using System;
using EvdeFen.Sql;

namespace Asn1Codec
{
	internal sealed class ColumnTypeFunction : global::Asn1Codec.SqlFunction
	{

		public ColumnTypeFunction(string name, int returnDataType, int minArgs, int maxArgs) : base(name, returnDataType, minArgs, maxArgs)
		{
		}

		public override object Evaluate(object[] parameters)
		{
			return null;
		}

		public override bool IsEvaluatedOnServer()
		{
			return true;
		}

		public int GetFormulaDataType(EvdeFen.Sql.SqlFormulaColumn column, EvdeFen.Sql.SqlExpression argument)
		{
			object meta = column.GetMetadata();
			int dataType;
			if (meta is EvdeFen.Sql.SqlColumnMeta && (meta as EvdeFen.Sql.SqlColumnMeta).GetInfo() != null) {
				dataType = ((EvdeFen.Sql.SqlColumnMeta)meta).GetInfo().GetDataType();
				// A metadata type of -99 counts as unusable, so the search moves on to the
				// argument.
				if (dataType != -99) {
					return dataType;
				}
			}
			if ((object)argument is EvdeFen.Sql.SqlValueExpression) {
				EvdeFen.Sql.ISqlCloneable value = ((EvdeFen.Sql.SqlValueExpression)(object)argument).Evaluate();
				// A literal argument decides the type by the value it evaluates to, whatever the
				// function's name.
				return ((EvdeFen.Sql.SqlValue)(object)value).GetDataType();
			} else if ((object)argument is EvdeFen.Sql.SqlGeneralColumn || (object)argument is EvdeFen.Sql.SqlFormulaColumn) {
				meta = ((EvdeFen.Sql.SqlColumn)(object)argument).GetMetadata();
				if ((EvdeFen.Sql.SqlColumnMeta)meta != null && (meta as EvdeFen.Sql.SqlColumnMeta).GetInfo() != null) {
					// The source type is remapped only when StringUtil.ru passes for the function
					// name and "SUM": source code 2 gives 11, codes 10 and 11 give 12, and any
					// other code is returned unchanged.
					if (global::Asn1Codec.StringUtil.ru(GetName(), "SUM")) {
						dataType = ((EvdeFen.Sql.SqlColumnMeta)meta).GetInfo().GetDataType();
						int sourceType = dataType;
						switch (sourceType) {
							case 2:
								return 11;
							case 10:
							case 11:
								return 12;
							default:
								return dataType;
						}
					}
					// A column argument with metadata under any other function name yields the
					// declared return type.
					return GetReturnDataType();
				}
			}
			return GetReturnDataType();
		}

	}
}
