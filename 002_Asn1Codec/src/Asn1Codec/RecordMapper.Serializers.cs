using EvdeFen.Sql;

namespace Asn1Codec
{
	// The cache rows of ChainedDataAccess's metadata tables, one serializer per kind (006's twins
	// are TableInfoMapper, ColumnInfoMapper, SpInfoMapper and SpParameterInfoMapper): GetFields,
	// GetValues and ReadRecord agree on the column order.
	internal sealed class TableInfoSerializer : RecordMapper {
		public static FieldDescriptor CatalogNameField = new FieldDescriptor("CatalogName", 0);
		public static FieldDescriptor SchemaNameField = new FieldDescriptor("SchemaName", 1);
		public static FieldDescriptor TableNameField = new FieldDescriptor("TableName", 2);
		public static FieldDescriptor TableTypeField = new FieldDescriptor("TableType", 3);
		public static FieldDescriptor PropertiesField = new FieldDescriptor("Properties", 4);
		public static FieldDescriptor RemarkField = new FieldDescriptor("Remark", 5);
		public static FieldDescriptor IsHiddenField = new FieldDescriptor("IsHidden", 6);
		/// <summary>
		/// ExtraInfo holds serialized XML, so it gets a larger column of 65535 instead of the
		/// default 2000.
		/// </summary>
		public static FieldDescriptor ExtraInfoField = new FieldDescriptor("ExtraInfo", 7, "string", 65535);
		public static FieldDescriptor[] AllFields = new FieldDescriptor[] { CatalogNameField, SchemaNameField, TableNameField, TableTypeField, PropertiesField, RemarkField, IsHiddenField, ExtraInfoField };
		public override FieldDescriptor[] GetFields() {
			return AllFields;
		}
		public override ObjectStack2 GetValues(object item) {
			TableInfo info = (TableInfo)item;
			ObjectStack2 row = new ObjectStack2();
			row.Add(info.GetCatalogName());
			row.Add(info.GetSchemaName());
			row.Add(info.GetTableName());
			row.Add(info.GetTableType());
			row.Add(info.GetProperties());
			row.Add(info.GetRemark());
			row.Add(info.GetIsHidden());
			row.Add(SerializeInfo(info.GetExtraInfo()));
			return row;
		}
		public override object ReadRecord(QueryConnection session) {
			string catalogName = GetStringValue(session, TableInfoSerializer.CatalogNameField.Ordinal, null);
			string schemaName = GetStringValue(session, TableInfoSerializer.SchemaNameField.Ordinal, null);
			string tableName = GetStringValue(session, TableInfoSerializer.TableNameField.Ordinal, null);
			string tableType = GetStringValue(session, TableInfoSerializer.TableTypeField.Ordinal, null);
			string properties = GetStringValue(session, TableInfoSerializer.PropertiesField.Ordinal, null);
			string remark = GetStringValue(session, TableInfoSerializer.RemarkField.Ordinal, null);
			bool isHidden = GetBoolValue(session, TableInfoSerializer.IsHiddenField.Ordinal, false);
			ObjectHashtable extraInfo = LoadInfoDocument(GetStringValue(session, TableInfoSerializer.ExtraInfoField.Ordinal, null));
			return new TableInfo(catalogName, schemaName, tableName, tableType, properties, remark, isHidden, extraInfo);
		}
	}
	internal sealed class ColumnInfoSerializer : RecordMapper {
		public static FieldDescriptor OrdinalField = new FieldDescriptor("Ordinal", 0);
		public static FieldDescriptor IdField = new FieldDescriptor("Id", 1);
		public static FieldDescriptor CatalogNameField = new FieldDescriptor("CatalogName", 2);
		public static FieldDescriptor SchemaNameField = new FieldDescriptor("SchemaName", 3);
		public static FieldDescriptor TableNameField = new FieldDescriptor("TableName", 4);
		public static FieldDescriptor TableAliasField = new FieldDescriptor("TableAlias", 5);
		public static FieldDescriptor ColumnNameField = new FieldDescriptor("ColumnName", 6);
		public static FieldDescriptor ColumnAliasField = new FieldDescriptor("ColumnAlias", 7);
		public static FieldDescriptor DataTypeField = new FieldDescriptor("DataType", 8);
		public static FieldDescriptor ColumnSizeField = new FieldDescriptor("ColumnSize", 9);
		public static FieldDescriptor PrecisionField = new FieldDescriptor("Precision", 10);
		public static FieldDescriptor ScaleField = new FieldDescriptor("Scale", 11);
		public static FieldDescriptor DataTypeNameField = new FieldDescriptor("DataTypeName", 12);
		public static FieldDescriptor IsDbGeneratedField = new FieldDescriptor("IsDbGenerated", 13);
		public static FieldDescriptor IsOwnedByDbField = new FieldDescriptor("IsOwnedByDB", 14);
		public static FieldDescriptor IsHiddenField = new FieldDescriptor("IsHidden", 15);
		public static FieldDescriptor IsNullableField = new FieldDescriptor("IsNullable", 16);
		public static FieldDescriptor IsReadonlyField = new FieldDescriptor("IsReadonly", 17);
		public static FieldDescriptor IsKeyField = new FieldDescriptor("IsKey", 18);
		public static FieldDescriptor IsAutoIncrementField = new FieldDescriptor("IsAutoIncrement", 19);
		public static FieldDescriptor DescriptionField = new FieldDescriptor("Description", 20);
		public static FieldDescriptor ReferenceField = new FieldDescriptor("Reference", 21);
		public static FieldDescriptor ExtraInfoField = new FieldDescriptor("ExtraInfo", 22, "string", 65535);
		public static FieldDescriptor[] AllFields = new FieldDescriptor[] { OrdinalField, IdField, CatalogNameField, SchemaNameField, TableNameField, TableAliasField, ColumnNameField, ColumnAliasField, DataTypeField, ColumnSizeField, PrecisionField, ScaleField, DataTypeNameField, IsDbGeneratedField, IsOwnedByDbField, IsHiddenField, IsNullableField, IsReadonlyField, IsKeyField, IsAutoIncrementField, DescriptionField, ReferenceField, ExtraInfoField };
		public override FieldDescriptor[] GetFields() {
			return AllFields;
		}
		public override ObjectStack2 GetValues(object item) {
			ColumnInfo info = (ColumnInfo)item;
			ObjectStack2 row = new ObjectStack2();
			row.Add(info.GetOrdinal());
			row.Add(info.GetId());
			row.Add(info.GetCatalogName());
			row.Add(info.GetSchemaName());
			row.Add(info.GetTableName());
			row.Add(info.GetTableAlias());
			row.Add(info.GetColumnName());
			row.Add(info.GetColumnAlias());
			row.Add(info.GetDataType());
			row.Add(info.GetColumnSize());
			row.Add(info.GetPrecision());
			row.Add(info.GetScale());
			row.Add(info.GetDataTypeName());
			row.Add(info.GetIsDbGenerated());
			row.Add(info.GetIsOwnedByDB());
			row.Add(info.GetIsHidden());
			row.Add(info.GetIsNullable());
			row.Add(info.GetIsReadonly());
			row.Add(info.GetIsKey());
			row.Add(info.GetIsAutoIncrement());
			row.Add(info.GetDescription());
			row.Add(info.GetReference());
			row.Add(SerializeInfo(info.GetExtraInfo()));
			return row;
		}
		public override object ReadRecord(QueryConnection session) {
			// The column position is read from the stored Ordinal field, not from the row order.
			int ordinal = GetIntValue(session, ColumnInfoSerializer.OrdinalField.Ordinal, 0);
			string id = GetStringValue(session, ColumnInfoSerializer.IdField.Ordinal, null);
			string catalogName = GetStringValue(session, ColumnInfoSerializer.CatalogNameField.Ordinal, null);
			string schemaName = GetStringValue(session, ColumnInfoSerializer.SchemaNameField.Ordinal, null);
			string tableName = GetStringValue(session, ColumnInfoSerializer.TableNameField.Ordinal, null);
			string tableAlias = GetStringValue(session, ColumnInfoSerializer.TableAliasField.Ordinal, null);
			string columnName = GetStringValue(session, ColumnInfoSerializer.ColumnNameField.Ordinal, null);
			string columnAlias = GetStringValue(session, ColumnInfoSerializer.ColumnAliasField.Ordinal, null);
			// Defaults apply only when the stored value is null. A missing data type becomes 16,
			// size and precision become 255, and a missing nullability becomes true.
			int dataType = GetIntValue(session, ColumnInfoSerializer.DataTypeField.Ordinal, 16);
			int columnSize = GetIntValue(session, ColumnInfoSerializer.ColumnSizeField.Ordinal, 255);
			int precision = GetIntValue(session, ColumnInfoSerializer.PrecisionField.Ordinal, 255);
			int scale = GetIntValue(session, ColumnInfoSerializer.ScaleField.Ordinal, 0);
			string dataTypeName = GetStringValue(session, ColumnInfoSerializer.DataTypeNameField.Ordinal, null);
			bool isDbGenerated = GetBoolValue(session, ColumnInfoSerializer.IsDbGeneratedField.Ordinal, false);
			bool isOwnedByDb = GetBoolValue(session, ColumnInfoSerializer.IsOwnedByDbField.Ordinal, false);
			bool isHidden = GetBoolValue(session, ColumnInfoSerializer.IsHiddenField.Ordinal, false);
			bool isNullable = GetBoolValue(session, ColumnInfoSerializer.IsNullableField.Ordinal, true);
			bool isReadonly = GetBoolValue(session, ColumnInfoSerializer.IsReadonlyField.Ordinal, false);
			bool isKey = GetBoolValue(session, ColumnInfoSerializer.IsKeyField.Ordinal, false);
			bool isAutoIncrement = GetBoolValue(session, ColumnInfoSerializer.IsAutoIncrementField.Ordinal, false);
			string description = GetStringValue(session, ColumnInfoSerializer.DescriptionField.Ordinal, null);
			string reference = GetStringValue(session, ColumnInfoSerializer.ReferenceField.Ordinal, null);
			ObjectHashtable extraInfo = LoadInfoDocument(GetStringValue(session, ColumnInfoSerializer.ExtraInfoField.Ordinal, null));
			return new ColumnInfo(ordinal, id, catalogName, schemaName, tableName, tableAlias, columnName, columnAlias, dataType, columnSize, precision, scale, dataTypeName, isDbGenerated, isOwnedByDb, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, extraInfo);
		}
	}
	internal sealed class SpInfoSerializer : RecordMapper {
		public static FieldDescriptor CatalogNameField = new FieldDescriptor("CatalogName", 0);
		public static FieldDescriptor SchemaNameField = new FieldDescriptor("SchemaName", 1);
		public static FieldDescriptor ProcedureNameField = new FieldDescriptor("ProcedureName", 2);
		public static FieldDescriptor ProcedureTypeField = new FieldDescriptor("ProcedureType", 3);
		public static FieldDescriptor DescriptionField = new FieldDescriptor("Description", 4);
		public static FieldDescriptor ExtraInfoField = new FieldDescriptor("ExtraInfo", 5, "string", 65535);
		public static FieldDescriptor[] AllFields = new FieldDescriptor[] { CatalogNameField, SchemaNameField, ProcedureNameField, ProcedureTypeField, DescriptionField, ExtraInfoField };
		public override FieldDescriptor[] GetFields() {
			return AllFields;
		}
		public override ObjectStack2 GetValues(object item) {
			SpInfo info = (SpInfo)item;
			ObjectStack2 row = new ObjectStack2();
			row.Add(info.GetCatalogName());
			row.Add(info.GetSchemaName());
			row.Add(info.GetProcedureName());
			row.Add(info.GetProcedureType());
			row.Add(info.GetDescription());
			row.Add(SerializeInfo(info.GetExtraInfo()));
			return row;
		}
		public override object ReadRecord(QueryConnection session) {
			string catalogName = GetStringValue(session, SpInfoSerializer.CatalogNameField.Ordinal, null);
			string schemaName = GetStringValue(session, SpInfoSerializer.SchemaNameField.Ordinal, null);
			string procedureName = GetStringValue(session, SpInfoSerializer.ProcedureNameField.Ordinal, null);
			string procedureType = GetStringValue(session, SpInfoSerializer.ProcedureTypeField.Ordinal, null);
			string description = GetStringValue(session, SpInfoSerializer.DescriptionField.Ordinal, null);
			ObjectHashtable extraInfo = LoadInfoDocument(GetStringValue(session, SpInfoSerializer.ExtraInfoField.Ordinal, null));
			return new SpInfo(catalogName, schemaName, procedureName, procedureType, description, extraInfo);
		}
	}
	internal sealed class SpParameterInfoSerializer : RecordMapper {
		public static FieldDescriptor OrdinalField = new FieldDescriptor("Ordinal", 0);
		public static FieldDescriptor IdField = new FieldDescriptor("Id", 1);
		public static FieldDescriptor CatalogNameField = new FieldDescriptor("CatalogName", 2);
		public static FieldDescriptor SchemaNameField = new FieldDescriptor("SchemaName", 3);
		public static FieldDescriptor ProcedureNameField = new FieldDescriptor("ProcedureName", 4);
		public static FieldDescriptor ParameterNameField = new FieldDescriptor("ParameterName", 5);
		public static FieldDescriptor ParamTypeField = new FieldDescriptor("ParamType", 6);
		public static FieldDescriptor DataTypeField = new FieldDescriptor("DataType", 7);
		public static FieldDescriptor ColumnSizeField = new FieldDescriptor("ColumnSize", 8);
		public static FieldDescriptor PrecisionField = new FieldDescriptor("Precision", 9);
		public static FieldDescriptor ScaleField = new FieldDescriptor("Scale", 10);
		public static FieldDescriptor IsNullableField = new FieldDescriptor("IsNullable", 11);
		public static FieldDescriptor DataTypeNameField = new FieldDescriptor("DataTypeName", 12);
		public static FieldDescriptor DescriptionField = new FieldDescriptor("Description", 13);
		public static FieldDescriptor ExtraInfoField = new FieldDescriptor("ExtraInfo", 14, "string", 65535);
		public static FieldDescriptor[] AllFields = new FieldDescriptor[] { OrdinalField, IdField, CatalogNameField, SchemaNameField, ProcedureNameField, ParameterNameField, ParamTypeField, DataTypeField, ColumnSizeField, PrecisionField, ScaleField, IsNullableField, DataTypeNameField, DescriptionField, ExtraInfoField };
		public override FieldDescriptor[] GetFields() {
			return AllFields;
		}
		public override ObjectStack2 GetValues(object item) {
			SpParameterInfo info = (SpParameterInfo)item;
			ObjectStack2 row = new ObjectStack2();
			row.Add(info.GetOrdinal());
			row.Add(info.GetId());
			row.Add(info.GetCatalogName());
			row.Add(info.GetSchemaName());
			row.Add(info.GetProcedureName());
			row.Add(info.GetParameterName());
			row.Add(info.GetParamType());
			row.Add(info.GetDataType());
			row.Add(info.GetColumnSize());
			row.Add(info.GetPrecision());
			row.Add(info.GetScale());
			row.Add(info.GetIsNullable());
			row.Add(info.GetDataTypeName());
			row.Add(info.GetDescription());
			row.Add(SerializeInfo(info.GetExtraInfo()));
			return row;
		}
		public override object ReadRecord(QueryConnection session) {
			int ordinal = GetIntValue(session, SpParameterInfoSerializer.OrdinalField.Ordinal, 0);
			string id = GetStringValue(session, SpParameterInfoSerializer.IdField.Ordinal, null);
			string catalogName = GetStringValue(session, SpParameterInfoSerializer.CatalogNameField.Ordinal, null);
			string schemaName = GetStringValue(session, SpParameterInfoSerializer.SchemaNameField.Ordinal, null);
			string procedureName = GetStringValue(session, SpParameterInfoSerializer.ProcedureNameField.Ordinal, null);
			string parameterName = GetStringValue(session, SpParameterInfoSerializer.ParameterNameField.Ordinal, null);
			int paramType = GetIntValue(session, SpParameterInfoSerializer.ParamTypeField.Ordinal, 0);
			int dataType = GetIntValue(session, SpParameterInfoSerializer.DataTypeField.Ordinal, 16);
			int columnSize = GetIntValue(session, SpParameterInfoSerializer.ColumnSizeField.Ordinal, 255);
			int precision = GetIntValue(session, SpParameterInfoSerializer.PrecisionField.Ordinal, 255);
			int scale = GetIntValue(session, SpParameterInfoSerializer.ScaleField.Ordinal, 0);
			bool isNullable = GetBoolValue(session, SpParameterInfoSerializer.IsNullableField.Ordinal, true);
			string dataTypeName = GetStringValue(session, SpParameterInfoSerializer.DataTypeNameField.Ordinal, null);
			string description = GetStringValue(session, SpParameterInfoSerializer.DescriptionField.Ordinal, null);
			ObjectHashtable extraInfo = LoadInfoDocument(GetStringValue(session, SpParameterInfoSerializer.ExtraInfoField.Ordinal, null));
			return new SpParameterInfo(ordinal, id, catalogName, schemaName, procedureName, parameterName, paramType, dataType, columnSize, precision, scale, isNullable, dataTypeName, description, extraInfo);
		}
	}
}
