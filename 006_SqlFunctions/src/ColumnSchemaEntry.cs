/*
 * Holds the description of one column: its name, a SchemaHelper.ColumnRole, the ColumnInfo details
 * and an optional expression list of string values. The public fields and the get/set pairs read
 * and write the same storage, so either path can be used interchangeably.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
	internal class ColumnSchemaEntry : ColumnMetadataBase {
		public string ColumnName = "";
		public SchemaHelper.ColumnRole Role = SchemaHelper.ColumnRole.None;
		public ColumnInfo ColumnDetails = null;
		/// <summary>
		/// Starts as null, as ColumnDetails does, so callers must check both before use; Role
		/// starts as None and ColumnName as empty text.
		/// </summary>
		public ExpressionList<string> ValueList = null;

		public string GetColumnName() {
			string value = ColumnName;
			return value;
		}

		public SchemaHelper.ColumnRole GetRole() {
			SchemaHelper.ColumnRole value = Role;
			return value;
		}

		public ColumnInfo GetColumnDetails() {
			ColumnInfo value = ColumnDetails;
			return value;
		}

		public ExpressionList<string> GetValueList() {
			ExpressionList<string> value = ValueList;
			return value;
		}

		public void SetColumnName(string value) {
			ColumnName = value;
		}

		public void SetRole(SchemaHelper.ColumnRole value) {
			Role = value;
		}

		public void SetColumnDetails(ColumnInfo value) {
			ColumnDetails = value;
		}

		public void SetValueList(ExpressionList<string> value) {
			ValueList = value;
		}
	}
}
