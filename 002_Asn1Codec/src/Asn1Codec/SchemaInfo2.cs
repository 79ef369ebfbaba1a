/*
 * Holds the column layouts and type helpers that turn result-set metadata into
 * System.Data.DataTable schema tables. The ColumnMapping arrays describe one schema collection
 * each: tables, views, columns, procedures, parameters, indexes, foreign keys, data types and
 * others. Each entry pairs an output column name with two numbers and, in most entries, a second
 * string that is a field name, a quoted literal or an expression; some entries also carry one of
 * the IFormula instances declared above the arrays. CreateSchemaTable copies the rows of an
 * IResultSet into a DataTable, converting date and time values through ToDateTime and ToTimeSpan.
 * BuildColumnsTable turns an array of ColumnInfo into one descriptive row per column, and
 * GetColumnSizes fills in blank size, precision and scale through GetDefaultSize, GetPrecisionOf
 * and GetScaleOf. Every member is static, so the arrays and the cached type list are shared by all
 * callers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using EvdeFen.Sql;

namespace Asn1Codec {
    public partial class SchemaInfo2 {
        /// <summary>
        /// String constants for boolean text, a Unicode marker and the IN, OUT and INOUT parameter
        /// directions.
        /// </summary>
        internal const string BoolTrue = "TRUE";
        internal const string BoolFalse = "FALSE";
        internal const string UnicodeFlag = "UNICODE";
        internal const string ParamInDirection = "IN";
        internal const string ParamOutDirection = "OUT";
        internal const string ParamInOutDirection = "INOUT";
        /// <summary>
        /// The short names TABLE_CAT and TABLE_SCHEM sit beside the longer TABLE_CATALOG and
        /// TABLE_SCHEMA names that the mapping arrays below use.
        /// </summary>
        internal const string TableCatShortName = "TABLE_CAT";
        internal const string TableSchemShortName = "TABLE_SCHEM";
        internal const string TableCatalogColumn = "TABLE_CATALOG";
        internal const string TableSchemaColumn = "TABLE_SCHEMA";
        internal const string TableNameColumn = "TABLE_NAME";
        internal const string TableTypeColumn = "TABLE_TYPE";
        /// <summary>
        /// These key names hold the same text as the matching column constants above, so a lookup
        /// through either constant reaches the same column.
        /// </summary>
        internal const string TableCatalogKeyName = "TABLE_CATALOG";
        internal const string TableSchemaKeyName = "TABLE_SCHEMA";
        internal const string TableNameKeyName = "TABLE_NAME";
        internal const string CheckOptionColumn = "CHECK_OPTION";
        internal const string IsUpdateableColumn = "IS_UPDATEABLE";
        internal const string SpecificCatalogColumn = "SPECIFIC_CATALOG";
        internal const string SpecificSchemaColumn = "SPECIFIC_SCHEMA";
        internal const string SpecificNameColumn = "SPECIFIC_NAME";
        internal const string RoutineCatalogColumn = "ROUTINE_CATALOG";
        internal const string RoutineSchemaColumn = "ROUTINE_SCHEMA";
        internal const string RoutineNameColumn = "ROUTINE_NAME";
        internal const string RoutineTypeColumn = "ROUTINE_TYPE";
        /// <summary>
        /// These hold the SPECIFIC_* names, so ProcedureParametersColumns starts with the same
        /// three column names as ProceduresColumns.
        /// </summary>
        internal const string ProcCatalogColumn = "SPECIFIC_CATALOG";
        internal const string ProcSchemaColumn = "SPECIFIC_SCHEMA";
        internal const string ProcNameColumn = "SPECIFIC_NAME";
        internal const string OrdinalPositionColumn = "ORDINAL_POSITION";
        internal const string ParameterModeColumn = "PARAMETER_MODE";
        internal const string ParameterNameColumn = "PARAMETER_NAME";
        internal const string DataTypeColumn = "DATA_TYPE";
        internal const string CharMaxLengthColumn = "CHARACTER_MAXIMUM_LENGTH";
        internal const string CharSetNameColumn = "CHARACTER_SET_NAME";
        internal const string NumericPrecisionColumn = "NUMERIC_PRECISION";
        internal const string NumericScaleColumn = "NUMERIC_SCALE";
        internal const string DateTimePrecisionColumn = "DATETIME_PRECISION";
        internal const string ProcDescriptionColumn = "PROCEDURE_DESCRIPTION";
        internal const string ProviderTypeSchemaColumn = "PROVIDER_TYPE";
        /// <summary>
        /// Unlike the Proc*Column constants, these key names use the PROCEDURE_ prefix.
        /// </summary>
        internal const string ProcCatalogKeyName = "PROCEDURE_CATALOG";
        internal const string ProcSchemaKeyName = "PROCEDURE_SCHEMA";
        internal const string ProcNameKeyName = "PROCEDURE_NAME";
        /// <summary>
        /// In both index layouts the table column is TABLE_NAME, and the INDEX_* key names equal
        /// the INDEX_* column names.
        /// </summary>
        internal const string IndexCatalogColumn = "INDEX_CATALOG";
        internal const string IndexSchemaColumn = "INDEX_SCHEMA";
        internal const string IndexTableNameColumn = "TABLE_NAME";
        internal const string IndexNameColumn = "INDEX_NAME";
        internal const string UniqueColumn = "UNIQUE";
        internal const string PrimaryColumn = "PRIMARY";
        internal const string IndexTypeColumn = "TYPE";
        internal const string CommentColumn = "COMMENT";
        internal const string IndexCatalogKeyName = "INDEX_CATALOG";
        internal const string IndexSchemaKeyName = "INDEX_SCHEMA";
        internal const string IndexNameKeyName = "INDEX_NAME";
        internal const string IdxTableNameColumn = "TABLE_NAME";
        internal const string ColumnNameColumn = "COLUMN_NAME";
        internal const string ColumnOrdinalColumn = "ORDINAL_POSITION";
        internal const string SortOrderColumn = "SORT_ORDER";
        internal const string ConstraintCatalogColumn = "CONSTRAINT_CATALOG";
        internal const string ConstraintSchemaColumn = "CONSTRAINT_SCHEMA";
        internal const string ConstraintNameColumn = "CONSTRAINT_NAME";
        /// <summary>
        /// Foreign key rows reuse the TABLE_* names for the owning table, while the CONSTRAINT_*
        /// names identify the key itself.
        /// </summary>
        internal const string FkCatalogColumn = "TABLE_CATALOG";
        internal const string FkSchemaColumn = "TABLE_SCHEMA";
        internal const string FkTableNameColumn = "TABLE_NAME";
        internal const string ConstraintTypeColumn = "CONSTRAINT_TYPE";
        internal const string IsDeferrableColumn = "IS_DEFERRABLE";
        internal const string InitiallyDeferredColumn = "INITIALLY_DEFERRED";
        /// <summary>
        /// Column names for the data source information layout in DataSourceInfoColumns.
        /// </summary>
        internal const string CollectionNameText = "CollectionName";
        internal const string NumberOfRestrictionsText = "NumberOfRestrictions";
        internal const string NumberOfIdentifierPartsText = "NumberOfIdentifierParts";
        /// <summary>
        /// Upper-case names for the full columns layout; ColumnsFullDefinition also lists the
        /// PascalCase fields below, so both spellings appear there as separate columns.
        /// </summary>
        internal const string ColCatalogColumn = "TABLE_CATALOG";
        internal const string ColSchemaColumn = "TABLE_SCHEMA";
        internal const string ColTableNameColumn = "TABLE_NAME";
        internal const string ColNameColumn = "COLUMN_NAME";
        internal const string ColOrdinalColumn = "ORDINAL_POSITION";
        internal const string ColDefaultColumn = "COLUMN_DEFAULT";
        internal const string IsNullableColumn = "IS_NULLABLE";
        internal const string ColDataTypeColumn = "DATA_TYPE";
        internal const string ColCharMaxLengthColumn = "CHARACTER_MAXIMUM_LENGTH";
        internal const string ColNumericPrecisionColumn = "NUMERIC_PRECISION";
        internal const string ColNumericScaleColumn = "NUMERIC_SCALE";
        internal const string ColDateTimePrecisionColumn = "DATETIME_PRECISION";
        internal const string ColCharSetNameColumn = "CHARACTER_SET_NAME";
        internal const string ColCommentColumn = "COLUMN_COMMENT";
        internal const string IsKeyColumn = "IS_KEY";
        internal const string IsReadOnlyColumn = "IS_READONLY";
        internal const string ProviderTypeColumn = "PROVIDER_TYPE";
        /// <summary>
        /// PascalCase field names, used both as DataTable column names in BuildColumnsTable and as
        /// source names in the mapping arrays.
        /// </summary>
        internal const string ColumnNameField = "ColumnName";
        internal const string ColumnOrdinalField = "ColumnOrdinal";
        internal const string TableNameField = "TableName";
        internal const string ColumnSizeField = "ColumnSize";
        internal const string IsLongField = "IsLong";
        internal const string IsKeyField = "IsKey";
        internal const string IsRowVersionField = "IsRowVersion";
        internal const string DataTypeField = "DataType";
        internal const string IsExpressionField = "IsExpression";
        internal const string IsHiddenField = "IsHidden";
        internal const string IsReadOnlyField = "IsReadOnly";
        internal const string DescriptionField = "Description";
        internal const string IsAutoIncrementField = "IsAutoIncrement";
        internal const string IsUniqueField = "IsUnique";
        internal const string NonVersionedProviderTypeField = "NonVersionedProviderType";
        internal const string AllowDBNullField = "AllowDBNull";
        internal const string ProviderTypeField = "ProviderType";
        internal const string CompactDataTypeField = "CompactDataType";
        internal const string BaseServerNameField = "BaseServerName";
        internal const string BaseSchemaNameField = "BaseSchemaName";
        internal const string BaseCatalogNameField = "BaseCatalogName";
        internal const string BaseTableNameField = "BaseTableName";
        internal const string BaseColumnNameField = "BaseColumnName";
        internal const string NumericScaleField = "NumericScale";
        internal const string NumericPrecisionField = "NumericPrecision";
        /// <summary>
        /// Id is the column BuildColumnsTable passes as key to KeyColumnValidator.SetPrimaryKey.
        /// ORDINAL_POSITION is Ordinal plus one, both in BuildColumnsTable and in
        /// ColumnsFullDefinition.
        /// </summary>
        internal const string IdField = "Id";
        internal const string OrdinalField = "Ordinal";
        internal const string IsDbGeneratedField = "IsDBGenerated";
        internal const string SystemDataTypeField = "SystemDataType";
        internal const string IsNullableField = "IsNullable";
        internal const string ReferencedColumnNameField = "ReferencedColumnName";
        internal const string IsOwnedByDbField = "IsOwnedByDB";
        internal const string PropertiesField = "Properties";
        internal const string ReferencesField = "References";
        internal const string IsForeignKeyField = "IsForeignKey";
        internal const string ReferencedTableNameField = "ReferencedTableName";
        /// <summary>
        /// VIEW_NAME is added only by AllColumnsDefinition, where it reads from TableName.
        /// </summary>
        internal const string ViewNameColumn = "VIEW_NAME";
        /// <summary>
        /// Field names for the reserved words and metadata collection layouts.
        /// </summary>
        internal const string ReservedWordField = "ReservedWord";
        internal const string NameField = "Name";
        internal const string ShortDescriptionField = "ShortDescription";
        internal const string TypeField = "Type";
        internal const string ValuesField = "Values";
        internal const string DefaultField = "Default";
        internal const string CategoryField = "Category";
        internal const string RequiredField = "Required";
        internal const string ValueField = "Value";
        /// <summary>
        /// Formula instances attached to mapping entries. They are declared before the arrays
        /// because static field initializers run in textual order, and an array built above them
        /// would capture null.
        /// </summary>
        private static IFormula parameterDirectionFormula = new ParameterDirectionFormula();
        private static IFormula tableTypeFormula = new TableTypeFormula();
        private static IFormula numericPrecisionFormula = new NumericPrecisionFormula();
        private static IFormula numericScaleFormula = new NumericScaleFormula();
        private static IFormula defaultPrecisionFormula = new DefaultPrecisionFormula();
        private static IFormula decimalPrecisionFormula = new DecimalPrecisionFormula();
        private static IFormula columnScaleFormula = new ColumnScaleFormula();
        private static IFormula fallbackPrecisionFormula = new FallbackPrecisionFormula();
        private static IFormula characterLengthFormula = new CharacterLengthFormula();
        private static IFormula unicodeTypeNameFormula = new UnicodeTypeNameFormula();
        /// <summary>
        /// One comparer instance shared by every user of the class.
        /// </summary>
        internal static ColumnOrdinalComparer SchemaStateField = new ColumnOrdinalComparer();

        /// <summary>
        /// SchemaTableName is neither const nor readonly, so any code in the assembly can reassign
        /// it.
        /// </summary>
        internal static string SchemaTableName = "SchemaTable";
        /// <summary>
        /// Key names for the data type information layout. The keys assigned from constants carry
        /// the same text as those constants; for example, ColumnSizeKey equals ColumnSizeField.
        /// </summary>
        internal static readonly string TypeNameKey = "TypeName";
        internal static readonly string ProviderDbTypeKey = "ProviderDbType";
        internal static readonly string ColumnSizeKey = SchemaInfo2.ColumnSizeField;
        internal static readonly string CreateFormatKey = "CreateFormat";
        internal static readonly string CreateParametersKey = "CreateParameters";
        internal static readonly string DataTypeKey = SchemaInfo2.DataTypeField;
        internal static readonly string IsAutoIncrementableKey = "IsAutoIncrementable";
        internal static readonly string IsBestMatchKey = "IsBestMatch";
        internal static readonly string IsCaseSensitiveKey = "IsCaseSensitive";
        internal static readonly string IsConcurrencyTypeKey = "IsConcurrencyType";
        internal static readonly string IsFixedLengthKey = "IsFixedLength";
        internal static readonly string IsFixedPrecisionScaleKey = "IsFixedPrecisionScale";
        internal static readonly string IsLiteralSupportedKey = "IsLiteralSupported";
        internal static readonly string IsLongKey = SchemaInfo2.IsLongField;
        internal static readonly string IsNullableKey = SchemaInfo2.IsNullableField;
        internal static readonly string IsSearchableKey = "IsSearchable";
        internal static readonly string IsSearchableWithLikeKey = "IsSearchableWithLike";
        internal static readonly string IsUnsignedKey = "IsUnsigned";
        internal static readonly string LiteralPrefixKey = "LiteralPrefix";
        internal static readonly string LiteralSuffixKey = "LiteralSuffix";
        internal static readonly string MaximumScaleKey = "MaximumScale";
        internal static readonly string MinimumScaleKey = "MinimumScale";
        /// <summary>
        /// CollectionNameKey equals CollectionNameText, so both CollectionColumns and
        /// DataSourceInfoColumns start with a CollectionName column.
        /// </summary>
        internal static readonly string CollectionNameKey = SchemaInfo2.CollectionNameText;
        internal static readonly string RestrictionNameKey = "RestrictionName";
        internal static readonly string RestrictionDefaultKey = "RestrictionDefault";
        internal static readonly string RestrictionNumberKey = "RestrictionNumber";
        /// <summary>
        /// Cache filled on the first GetDataTypes call.
        /// </summary>
        private static Type[] dataTypes;
        /// <summary>
        /// Tables layout: the TABLE_* names read from CatalogName, SchemaName, TableName and
        /// TableType, and only the table type passes through tableTypeFormula.
        /// </summary>
        internal static ColumnMapping[] TablesColumns = new ColumnMapping[] { new ColumnMapping("TABLE_CATALOG", "CatalogName", 255, 16),
             new ColumnMapping(SchemaInfo2.TableSchemaColumn, "SchemaName", 255, 16),
             new ColumnMapping(SchemaInfo2.TableNameColumn, SchemaInfo2.TableNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.TableTypeColumn, "TableType", 255, 16, tableTypeFormula) };
        /// <summary>
        /// Views layout: CHECK_OPTION reads the quoted literal 'NONE', and IS_UPDATEABLE is a CASE
        /// expression that yields 'YES' when IsUpdateable is true and 'NO' otherwise.
        /// </summary>
        internal static ColumnMapping[] ViewsColumns = new ColumnMapping[] { new ColumnMapping(SchemaInfo2.TableCatalogColumn, "CatalogName", 255, 16),
             new ColumnMapping(SchemaInfo2.TableSchemaColumn, "SchemaName", 255, 16),
             new ColumnMapping(SchemaInfo2.TableNameColumn, SchemaInfo2.TableNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.CheckOptionColumn, "'NONE'", 255, 16),
             new ColumnMapping(SchemaInfo2.IsUpdateableColumn, "CASE WHEN IsUpdateable = true THEN 'YES' ELSE 'NO' END", 10, 16) };
        /// <summary>
        /// Shape of the table BuildColumnsTable returns. These entries have a name and two numbers
        /// but no source text. BuildColumnsTable types SystemDataType and DataType as System.Type
        /// and types each other column by what ToClrType gives for the entry's Scale. The last
        /// three entries add upper-case columns that repeat the ordinal, table alias and column
        /// alias.
        /// </summary>
        internal static ColumnMapping[] ColumnsMetadataDefinition = new ColumnMapping[] { new ColumnMapping(SchemaInfo2.IdField, 255, 16),
             new ColumnMapping(SchemaInfo2.ColumnNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.ColumnOrdinalField, 255, 11),
             new ColumnMapping(SchemaInfo2.OrdinalField, 255, 11),
             new ColumnMapping(SchemaInfo2.TableNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.BaseServerNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.BaseSchemaNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.BaseCatalogNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.BaseTableNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.BaseColumnNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.IsDbGeneratedField, 255, 3),
             new ColumnMapping(SchemaInfo2.ColumnSizeField, 255, 11),
             new ColumnMapping(SchemaInfo2.IsLongField, 255, 3),
             new ColumnMapping(SchemaInfo2.IsKeyField, 255, 3),
             new ColumnMapping(SchemaInfo2.IsRowVersionField, 255, 3),
             new ColumnMapping(SchemaInfo2.SystemDataTypeField, 255, 1001),
             new ColumnMapping(SchemaInfo2.DataTypeField, 255, 1001),
             new ColumnMapping(SchemaInfo2.IsNullableField, 255, 3),
             new ColumnMapping(SchemaInfo2.IsExpressionField, 255, 3),
             new ColumnMapping(SchemaInfo2.IsHiddenField, 255, 3),
             new ColumnMapping(SchemaInfo2.IsReadOnlyField, 255, 3),
             new ColumnMapping(SchemaInfo2.DescriptionField, 255, 16),
             new ColumnMapping(SchemaInfo2.IsAutoIncrementField, 255, 3),
             new ColumnMapping(SchemaInfo2.IsUniqueField, 255, 3),
             new ColumnMapping(SchemaInfo2.NonVersionedProviderTypeField, 255, 11),
             new ColumnMapping(SchemaInfo2.AllowDBNullField, 255, 3),
             new ColumnMapping(SchemaInfo2.ProviderTypeField, 255, 11),
             new ColumnMapping(SchemaInfo2.NumericScaleField, 255, 11),
             new ColumnMapping(SchemaInfo2.NumericPrecisionField, 255, 11),
             new ColumnMapping(SchemaInfo2.CompactDataTypeField, 255, 16),
             new ColumnMapping("ORDINAL_POSITION", 255, 11),
             new ColumnMapping(SchemaInfo2.TableNameColumn, 255, 16),
             new ColumnMapping(SchemaInfo2.ColumnNameColumn, 255, 16) };
        /// <summary>
        /// Full columns layout: upper-case names first, then PascalCase fields that mostly read a
        /// source of the same name. Several values are computed. ORDINAL_POSITION is Ordinal plus
        /// one, so Ordinal 0 gives 1. IS_NULLABLE becomes 'YES' or 'NO'; IsLong, IsRowVersion and
        /// IsExpression read the text FALSE; IsUnique reads IsKey. The length, precision, scale,
        /// datetime precision and character set entries carry formulas.
        /// </summary>
        internal static ColumnMapping[] ColumnsFullDefinition = new ColumnMapping[] { new ColumnMapping(SchemaInfo2.TableCatalogColumn, "CatalogName", 255, 16),
             new ColumnMapping(SchemaInfo2.TableSchemaColumn, "SchemaName", 255, 16),
             new ColumnMapping(SchemaInfo2.TableNameColumn, SchemaInfo2.TableNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.ColumnNameColumn, SchemaInfo2.ColumnNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.ColumnOrdinalColumn, "CAST(EXPR(Ordinal + 1) AS INT)", 255, 11),
             new ColumnMapping(SchemaInfo2.ColDefaultColumn, "''", 255, 16),
             new ColumnMapping(SchemaInfo2.IsNullableColumn, "CASE WHEN IsNullable = 1 THEN 'YES' ELSE 'NO' END", 255, 16),
             new ColumnMapping(SchemaInfo2.ColDataTypeColumn, "DataTypeName", 255, 16),
             new ColumnMapping(SchemaInfo2.ColCharMaxLengthColumn, "Length", 255, 11, characterLengthFormula),
             new ColumnMapping(SchemaInfo2.ColNumericPrecisionColumn, SchemaInfo2.NumericPrecisionField, 255, 11, numericPrecisionFormula),
             new ColumnMapping(SchemaInfo2.ColNumericScaleColumn, SchemaInfo2.NumericScaleField, 255, 11, numericScaleFormula),
             new ColumnMapping(SchemaInfo2.ColDateTimePrecisionColumn, "0", 255, 11, defaultPrecisionFormula),
             new ColumnMapping(SchemaInfo2.ColCharSetNameColumn, "''", 255, 16, unicodeTypeNameFormula),
             new ColumnMapping(SchemaInfo2.ColCommentColumn, SchemaInfo2.DescriptionField, 255, 16),
             new ColumnMapping(SchemaInfo2.IsKeyColumn,SchemaInfo2.IsKeyField, 255, 3),
             new ColumnMapping(SchemaInfo2.IsReadOnlyColumn, SchemaInfo2.IsReadOnlyField, 255, 3),
             new ColumnMapping(SchemaInfo2.ProviderTypeColumn, SchemaInfo2.DataTypeField, 255, 1001),
             new ColumnMapping(SchemaInfo2.TableNameField, SchemaInfo2.TableNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.ColumnNameField, SchemaInfo2.ColumnNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.ColumnOrdinalField, SchemaInfo2.OrdinalField, 255, 11),
             new ColumnMapping(SchemaInfo2.BaseServerNameField, SchemaInfo2.BaseServerNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.BaseSchemaNameField, SchemaInfo2.BaseSchemaNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.BaseCatalogNameField, SchemaInfo2.BaseCatalogNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.BaseTableNameField, SchemaInfo2.BaseTableNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.BaseColumnNameField, SchemaInfo2.BaseColumnNameField, 255, 16),
             new ColumnMapping(SchemaInfo2.IsAutoIncrementField, "CAST(IsAutoIncrement AS BOOL)", 255, 3),
             new ColumnMapping(SchemaInfo2.ColumnSizeField, "Length", 255, 11),
             new ColumnMapping(SchemaInfo2.IsUniqueField, SchemaInfo2.IsKeyField, 255, 3),
             new ColumnMapping(SchemaInfo2.IsLongField, "FALSE", 255, 3),
             new ColumnMapping(SchemaInfo2.IsKeyField, SchemaInfo2.IsKeyField, 255, 3),
             new ColumnMapping(SchemaInfo2.IsRowVersionField, "FALSE", 255, 3),
             new ColumnMapping(SchemaInfo2.DataTypeField, SchemaInfo2.DataTypeField, 255, 1001),
             new ColumnMapping(SchemaInfo2.NonVersionedProviderTypeField, SchemaInfo2.DataTypeField, 255, 1001),
             new ColumnMapping(SchemaInfo2.AllowDBNullField, "CAST(IsNullable AS BOOL)", 255, 3),
             new ColumnMapping(SchemaInfo2.ProviderTypeField, SchemaInfo2.DataTypeField, 255, 1001),
             new ColumnMapping(SchemaInfo2.IsExpressionField, "FALSE", 255, 3),
             new ColumnMapping(SchemaInfo2.IsHiddenField, SchemaInfo2.IsHiddenField, 255, 3),
             new ColumnMapping(SchemaInfo2.IsReadOnlyField, SchemaInfo2.IsReadOnlyField, 255, 3),
             new ColumnMapping(SchemaInfo2.DescriptionField, SchemaInfo2.DescriptionField, 255, 16),
             new ColumnMapping(SchemaInfo2.CompactDataTypeField, SchemaInfo2.DataTypeField, 255, 11),
             new ColumnMapping(SchemaInfo2.NumericScaleField, SchemaInfo2.NumericScaleField, 255, 11),
             new ColumnMapping(SchemaInfo2.NumericPrecisionField, SchemaInfo2.NumericPrecisionField, 255, 11) };
        /// <summary>
        /// Procedures layout: the SPECIFIC_* and ROUTINE_* triples both read CatalogName,
        /// SchemaName and ProcedureName, so each pair holds equal values, and ROUTINE_TYPE reads
        /// the literal 'PROCEDURE'.
        /// </summary>
        internal static ColumnMapping[] ProceduresColumns = new ColumnMapping[] { new ColumnMapping(SchemaInfo2.SpecificCatalogColumn, "CatalogName", 255, 16),
                 new ColumnMapping(SchemaInfo2.SpecificSchemaColumn, "SchemaName", 255, 16),
                 new ColumnMapping(SchemaInfo2.SpecificNameColumn, "ProcedureName", 255, 16),
                 new ColumnMapping(SchemaInfo2.RoutineCatalogColumn, "CatalogName", 255, 16),
                 new ColumnMapping(SchemaInfo2.RoutineSchemaColumn, "SchemaName", 255, 16),
                 new ColumnMapping(SchemaInfo2.RoutineNameColumn, "ProcedureName", 255, 16),
                 new ColumnMapping(SchemaInfo2.RoutineTypeColumn, "'PROCEDURE'", 255, 16), };
        /// <summary>
        /// Procedure parameters layout: PARAMETER_MODE reads Direction through
        /// parameterDirectionFormula and PARAMETER_NAME reads ColumnName. The character set,
        /// precision, scale and datetime precision entries each go through their own formula.
        /// </summary>
        internal static ColumnMapping[] ProcedureParametersColumns = new ColumnMapping[] { new ColumnMapping(SchemaInfo2.ProcCatalogColumn, "CatalogName", 255, 16),
                 new ColumnMapping(SchemaInfo2.ProcSchemaColumn, "SchemaName", 255, 16),
                 new ColumnMapping(SchemaInfo2.ProcNameColumn, "ProcedureName", 255, 16),
                 new ColumnMapping(SchemaInfo2.OrdinalPositionColumn, SchemaInfo2.OrdinalField, 255, 16),
                 new ColumnMapping(SchemaInfo2.ParameterModeColumn, "Direction", 255, 16, parameterDirectionFormula),
                 new ColumnMapping(SchemaInfo2.ParameterNameColumn, SchemaInfo2.ColumnNameField, 255, 16),
                 new ColumnMapping(SchemaInfo2.DataTypeColumn, "DataTypeName", 255, 16),
                 new ColumnMapping(SchemaInfo2.CharMaxLengthColumn, "Length", 255, 11),
                 new ColumnMapping(SchemaInfo2.CharSetNameColumn, "''", 255, 16,unicodeTypeNameFormula),
                 new ColumnMapping(SchemaInfo2.NumericPrecisionColumn, SchemaInfo2.NumericPrecisionField, 255, 11,decimalPrecisionFormula),
                 new ColumnMapping(SchemaInfo2.NumericScaleColumn, "NumbericScale", 255, 11,columnScaleFormula),
                 new ColumnMapping(SchemaInfo2.DateTimePrecisionColumn, "''", 255, 11,fallbackPrecisionFormula),
                 new ColumnMapping(SchemaInfo2.ProcDescriptionColumn, SchemaInfo2.DescriptionField, 255, 16),
                 new ColumnMapping(SchemaInfo2.ProviderTypeSchemaColumn, SchemaInfo2.DataTypeField, 255, 1001), };
        /// <summary>
        /// Indexes layout: UNIQUE reads IsUnique, PRIMARY reads IsPrimary and TYPE reads Type, next
        /// to the catalog, schema, index and table names.
        /// </summary>
        internal static ColumnMapping[] IndexesColumns = new ColumnMapping[] { new ColumnMapping(SchemaInfo2.IndexCatalogColumn, "CatalogName", 255, 16),
                 new ColumnMapping(SchemaInfo2.IndexSchemaColumn, "SchemaName", 255, 16),
                 new ColumnMapping(SchemaInfo2.IndexNameColumn, "IndexName", 255, 16),
                 new ColumnMapping(SchemaInfo2.IndexTableNameColumn, SchemaInfo2.TableNameField, 255, 16),
                 new ColumnMapping(SchemaInfo2.UniqueColumn, SchemaInfo2.IsUniqueField, 255, 3),
                 new ColumnMapping(SchemaInfo2.PrimaryColumn, "IsPrimary",255,3),
                 new ColumnMapping(SchemaInfo2.IndexTypeColumn, SchemaInfo2.TypeField, 255,10),
                 new ColumnMapping(SchemaInfo2.CommentColumn, "", 255,16), };
        /// <summary>
        /// Index columns layout: one row per indexed column, named by the INDEX_* keys, with
        /// ORDINAL_POSITION from OrdinalPosition and SORT_ORDER from SortOrder.
        /// </summary>
        internal static ColumnMapping[] IndexColumnsColumns = new ColumnMapping[] {
                 new ColumnMapping(SchemaInfo2.IndexCatalogKeyName, "CatalogName", 255, 16),
                 new ColumnMapping(SchemaInfo2.IndexSchemaKeyName, "SchemaName", 255, 16),
                 new ColumnMapping(SchemaInfo2.IndexNameKeyName, "IndexName", 255, 16),
                 new ColumnMapping(SchemaInfo2.IdxTableNameColumn, SchemaInfo2.TableNameField, 255, 16),
                 new ColumnMapping(SchemaInfo2.ColumnNameColumn, SchemaInfo2.ColumnNameField, 255, 16),
                 new ColumnMapping(SchemaInfo2.ColumnOrdinalColumn, "OrdinalPosition", 255, 10),
                 new ColumnMapping(SchemaInfo2.SortOrderColumn, "SortOrder", 255, 16),
        };
        /// <summary>
        /// Foreign keys layout: the constraint catalog and schema read empty quoted literals, the
        /// key name comes from ForeignKeyName, CONSTRAINT_TYPE reads 'FOREIGN KEY', and both
        /// deferral columns read 'NO'.
        /// </summary>
        internal static ColumnMapping[] ForeignKeysColumns = new ColumnMapping[] { new ColumnMapping(SchemaInfo2.ConstraintCatalogColumn, "''", 255, 16),
                 new ColumnMapping(SchemaInfo2.ConstraintSchemaColumn, "''", 255, 16),
                 new ColumnMapping(SchemaInfo2.ConstraintNameColumn, "ForeignKeyName", 255, 16),
                 new ColumnMapping(SchemaInfo2.FkCatalogColumn, "CatalogName", 255, 16),
                 new ColumnMapping(SchemaInfo2.FkSchemaColumn, "SchemaName", 255, 16),
                 new ColumnMapping(SchemaInfo2.FkTableNameColumn, SchemaInfo2.TableNameField, 255, 16),
                 new ColumnMapping(SchemaInfo2.ConstraintTypeColumn, "'FOREIGN KEY'", 255, 16),
                 new ColumnMapping(SchemaInfo2.IsDeferrableColumn, "'NO'",255, 16),
                 new ColumnMapping(SchemaInfo2.InitiallyDeferredColumn, "'NO'", 255, 16) };
        /// <summary>
        /// Layouts for the collection list and its restrictions; like ColumnsMetadataDefinition,
        /// these entries carry only a name and two numbers.
        /// </summary>
        internal static ColumnMapping[] DataSourceInfoColumns = new ColumnMapping[] { new ColumnMapping(SchemaInfo2.CollectionNameText, 255, 16),
                 new ColumnMapping(SchemaInfo2.NumberOfRestrictionsText, 255, 11),
                 new ColumnMapping(SchemaInfo2.NumberOfIdentifierPartsText, 255, 11) };
        internal static ColumnMapping[] CollectionColumns = new ColumnMapping[] { new ColumnMapping(SchemaInfo2.CollectionNameKey,255, 16),
                 new ColumnMapping(SchemaInfo2.RestrictionNameKey, 255, 16),
                 new ColumnMapping(SchemaInfo2.RestrictionDefaultKey, 255, 16),
                 new ColumnMapping(SchemaInfo2.RestrictionNumberKey, 255, 11) };
        /// <summary>
        /// Metadata collection layout in which every column reads from a source of the same name.
        /// </summary>
        internal static ColumnMapping[] MetaDataCollectionColumns = new ColumnMapping[] { new ColumnMapping(SchemaInfo2.NameField, SchemaInfo2.NameField, 255, 16),
                 new ColumnMapping(SchemaInfo2.ShortDescriptionField, SchemaInfo2.ShortDescriptionField, 255, 16),
                 new ColumnMapping(SchemaInfo2.TypeField, SchemaInfo2.TypeField, 255, 16),
                 new ColumnMapping(SchemaInfo2.ValuesField, SchemaInfo2.ValuesField, 255, 16),
                 new ColumnMapping(SchemaInfo2.DefaultField, SchemaInfo2.DefaultField, 255, 16),
                 new ColumnMapping(SchemaInfo2.CategoryField, SchemaInfo2.CategoryField, 255, 16),
                 new ColumnMapping(SchemaInfo2.RequiredField, SchemaInfo2.RequiredField, 255, 16),
                 new ColumnMapping(SchemaInfo2.ValueField, SchemaInfo2.ValueField, 255, 16) };
        internal static ColumnMapping[] ReservedWordsColumns = new ColumnMapping[] { new ColumnMapping(SchemaInfo2.ReservedWordField, 255, 16) };
        /// <summary>
        /// Data type information layout with one entry per key declared above, in the same order as
        /// those declarations.
        /// </summary>
        internal static ColumnMapping[] DataTypeInfoColumns = new ColumnMapping[] { new ColumnMapping(SchemaInfo2.TypeNameKey, 255, 16),
                 new ColumnMapping(SchemaInfo2.ProviderDbTypeKey, 255, 11),
                 new ColumnMapping(SchemaInfo2.ColumnSizeKey, 255, 11),
                 new ColumnMapping(SchemaInfo2.CreateFormatKey, 255, 16),
                 new ColumnMapping(SchemaInfo2.CreateParametersKey, 255, 16),
                 new ColumnMapping(SchemaInfo2.DataTypeKey, 255, 16),
                 new ColumnMapping(SchemaInfo2.IsAutoIncrementableKey, 255, 3),
                 new ColumnMapping(SchemaInfo2.IsBestMatchKey, 255, 3),
                 new ColumnMapping(SchemaInfo2.IsCaseSensitiveKey, 255, 3),
                 new ColumnMapping(SchemaInfo2.IsConcurrencyTypeKey, 255, 3),
                 new ColumnMapping(SchemaInfo2.IsFixedLengthKey, 255, 3),
                 new ColumnMapping(SchemaInfo2.IsFixedPrecisionScaleKey, 255, 3),
                 new ColumnMapping(SchemaInfo2.IsLiteralSupportedKey, 255, 3),
                 new ColumnMapping(SchemaInfo2.IsLongKey, 255, 3),
                 new ColumnMapping(SchemaInfo2.IsNullableKey, 255, 3),
                 new ColumnMapping(SchemaInfo2.IsSearchableKey, 255, 3),
                 new ColumnMapping(SchemaInfo2.IsSearchableWithLikeKey, 255, 3),
                 new ColumnMapping(SchemaInfo2.IsUnsignedKey, 255, 3),
                 new ColumnMapping(SchemaInfo2.LiteralPrefixKey, 255, 16),
                 new ColumnMapping(SchemaInfo2.LiteralSuffixKey, 255, 16),
                 new ColumnMapping(SchemaInfo2.MaximumScaleKey, 255, 11),
                 new ColumnMapping(SchemaInfo2.MinimumScaleKey, 255, 11) };
        /// <summary>
        /// Data source information layout built from the SchemaKeys names, one column per key
        /// listed.
        /// </summary>
        internal static ColumnMapping[] ColumnNameDefinitions = new ColumnMapping[] { new ColumnMapping(SchemaKeys.SupportsAnsi92Sql, 255, 3),
                 new ColumnMapping(SchemaKeys.SupportsQuotedIdentifierParts, 255, 3),
                 new ColumnMapping(SchemaKeys.IdentifierOpenQuote, 255, 16),
                 new ColumnMapping(SchemaKeys.IdentifierCloseQuote, 255, 16),
                 new ColumnMapping(SchemaKeys.ParameterPrefix, 255, 16),
                 new ColumnMapping(SchemaKeys.ParameterPrefixInName, 255, 3),
                 new ColumnMapping(SchemaKeys.SupportsVerifySql, 255, 3),
                 new ColumnMapping(SchemaKeys.ColumnAliasSupported, 255, 3),
                 new ColumnMapping(SchemaKeys.TableAliasSupported, 255, 3),
                 new ColumnMapping(SchemaKeys.TableSupported, 255, 3),
                 new ColumnMapping(SchemaKeys.UserSupported, 255, 3),
                 new ColumnMapping(SchemaKeys.SchemaSupported, 255, 3),
                 new ColumnMapping(SchemaKeys.CatalogSupported, 255, 3),
                 new ColumnMapping(SchemaKeys.SupportedJoinOperators, 255, 11),
                 new ColumnMapping(SchemaKeys.ParameterNamePattern, 255, 16),
                 new ColumnMapping(SchemaKeys.ParameterMarkerFormat, 255, 16),
                 new ColumnMapping(SchemaKeys.ParameterNameMaxLength, 255, 11),
                 new ColumnMapping(SchemaKeys.DataSourceProductName, 255, 16),
                 new ColumnMapping(SchemaKeys.DataSourceProductVersion, 255, 16),
                 new ColumnMapping(SchemaKeys.NumberOfIdentifierParts, 255, 11),
                 new ColumnMapping(SchemaKeys.GroupByBehavior, 255, 11),
                 new ColumnMapping(SchemaKeys.Dialect, 255, 16) };
        /// <summary>
        /// A copy of ColumnsFullDefinition with a trailing VIEW_NAME column read from TableName.
        /// ColumnsFullDefinition is declared earlier in this file, so its initializer has already
        /// run and the copy is filled. Any column added there also appears here, ahead of
        /// VIEW_NAME.
        /// </summary>
        internal static ColumnMapping[] AllColumnsDefinition =
            new System.Collections.Generic.List<ColumnMapping>(ColumnsFullDefinition) {
                new ColumnMapping(SchemaInfo2.ViewNameColumn, SchemaInfo2.TableNameField, 255, 16)
            }.ToArray();
        /// <summary>
        /// Returns the CLR types used for schema values. The first call fills dataTypes, and later
        /// calls return that same array instance, so a caller that writes into it changes it for
        /// all other callers.
        /// </summary>
        internal static Type[] GetDataTypes() {
            if (dataTypes == null) {
                dataTypes = new Type[] { typeof(byte),
                                typeof(sbyte),
                                typeof(short),
                                typeof(ushort),
                                typeof(int),
                                typeof(uint), typeof(long), typeof(ulong),
                                typeof(float), typeof(double), typeof(decimal), typeof(System.DateTime), typeof(System.Guid), typeof(string), typeof(object), typeof(bool),
                                typeof(System.TimeSpan)};
            }
            return dataTypes;
        }
        /// <summary>
        /// Finds one column by name and reads its value with the given option. Any object that is
        /// not an IResultSet, null included, yields null. A name FindIndex cannot match also yields
        /// null, because a negative index skips GetValue. A new ColumnInfoCollection is built from
        /// the metadata on every call, so repeated lookups repeat that work.
        /// </summary>
        internal static object GetColumnValue(object resultSet, string columnName, int option) {
            object value;
            if (resultSet is IResultSet) {
                ColumnInfoCollection columns = new ColumnInfoCollection(((IResultSet)resultSet).GetMetadata());
                int index = columns.FindIndex(columnName, (string)(null));
                value = index > -1 ? ((IResultSet)resultSet).GetValue(index, option) : (object)(null);
            }
            else {
                value = null;
            }
            return value;
        }
        /// <summary>
        /// Copies rows of resultSet into a new DataTable named tableName. It first adds one
        /// DataColumn per metadata entry, named by its alias and typed through ToClrType, and keeps
        /// each entry's type code for the row loop. It then reads rows until Next returns false, so
        /// a result set with no rows gives a table with columns but no rows.
        /// </summary>
        internal static System.Data.DataTable CreateSchemaTable(IResultSet resultSet, string tableName) {
            System.Data.DataTable table = new System.Data.DataTable();
            DataTableConfigurator.SetTableName<System.Data.DataTable, string>(table, tableName, 896, 907);
            ColumnInfo[] metadata = resultSet.GetMetadata();
            // One type code per metadata column, so the row loop can convert values without asking
            // the metadata again.
            int[] dataTypeCodes = new int[metadata.Length];
            for (int index = 0; index < metadata.Length; index++) {
                string alias = metadata[index].GetColumnAlias();
                int dataType = metadata[index].GetDataType();
                dataTypeCodes[index] = dataType;
                RecordListenerBase2.AddColumn<string, Type, DataColumnCollection>(EcKeyFromParts.GetColumns<System.Data.DataTable>(table, 985, 903), alias, ToClrType(dataType), 953, 998);
            }
            // columnCount is read from the table's column collection after all columns have been
            // added. The row loop uses it to index dataTypeCodes, which has one slot per metadata
            // entry.
            int columnCount = EncryptedDataDecryptor.ComputeSignature<InternalDataCollectionBase>(EcKeyFromParts.GetColumns<System.Data.DataTable>(table, 998, 952), 407, 415);
            object[] row = null;
            object value;
            while (resultSet.Next()) {
                row = new object[columnCount];
                for (int index = 0; index < columnCount; index++) {
                    // Values are read by position, in the same order in which the columns were
                    // created above.
                    value = resultSet.GetValue(index);
                    // A null value is stored as null with no conversion, so ToDateTime and
                    // ToTimeSpan never receive null from this loop.
                    if (value == null) {
                        row[index] = null;
                    }
                    else {
                        // Codes 5 and 6, which GetSqlTypeName names date and datetime, become
                        // DateTime through ToDateTime. Code 17, named time there, becomes TimeSpan
                        // through ToTimeSpan. Every other value is stored as returned.
                        switch (dataTypeCodes[index]) {
                            case 5:
                            case 6:
                                row[index] = ToDateTime(value);
                                break;
                            case 17:
                                row[index] = ToTimeSpan(value);
                                break;
                            default:
                                row[index] = value;
                                break;
                        }
                    }
                }
                table.Rows.Add(row);
            }
            return table;
        }
        /// <summary>
        /// Builds a table that describes columns rather than holding their data. It creates the
        /// column set from ColumnsMetadataDefinition, sets Id as the key, then adds one row per
        /// ColumnInfo. A null columns array returns a table that has its name but no columns or
        /// rows.
        /// </summary>
        internal static System.Data.DataTable BuildColumnsTable(ColumnInfo[] columns, string tableName) {
            System.Data.DataTable table = new System.Data.DataTable();
            DataTableConfigurator.SetTableName<System.Data.DataTable, string>(table, tableName, 352, 363);
            if (columns == null) {
                return table;
            }
            // Columns follow the order of ColumnsMetadataDefinition. The row code below sets
            // values by name, so reordering that array changes only the column positions.
            for (int index = 0; index < ColumnsMetadataDefinition.Length; index++) {
                ColumnMapping mapping = ColumnsMetadataDefinition[index];
                string name = mapping.Name;
                // SystemDataType and DataType are matched ignoring case and typed System.Type,
                // because the rows store the Type object ToClrType returns. Every other column
                // takes the CLR type ToClrType gives for mapping.Scale.
                if (SettingEntry.MatchesWithComparison<string, string>(name, SchemaInfo2.SystemDataTypeField, System.StringComparison.InvariantCultureIgnoreCase, '|', 'g') || SettingEntry.MatchesWithComparison<string, string>(name, SchemaInfo2.DataTypeField, System.StringComparison.InvariantCultureIgnoreCase, 'ǋ', 'ǐ')) {
                    RecordListenerBase2.AddColumn<string, Type, DataColumnCollection>(EcKeyFromParts.GetColumns<System.Data.DataTable>(table, 1001, 951), name, typeof(Type), 712, 663);
                }
                else {
                    RecordListenerBase2.AddColumn<string, Type, DataColumnCollection>(EcKeyFromParts.GetColumns<System.Data.DataTable>(table, 781, 851), mapping.Name, ToClrType(mapping.Scale), 944, 1007);
                }
            }
            // Id is looked up after all columns exist and is passed as the single key column to
            // KeyColumnValidator.SetPrimaryKey before any row is added.
            System.Data.DataColumn[] keyColumns = new System.Data.DataColumn[] { ColumnFinder.Find<string, DataColumnCollection>(EcKeyFromParts.GetColumns<System.Data.DataTable>(table, 1019, 933), SchemaInfo2.IdField, 974, 1008) };
            KeyColumnValidator.SetPrimaryKey<System.Data.DataTable>(table, keyColumns, '3', '\u0013');
            for (int index = 0; index < columns.Length; index++) {
                // Each row maps one ColumnInfo: aliases, base names, flags, size and type.
                // BaseServerName gets an empty string, and IsLong, IsRowVersion and IsExpression
                // get the text FALSE rather than a value read from the column.
                System.Data.DataRow row = (System.Data.DataRow)DatabaseSettingsStorage.CreateDataRow<System.Data.DataTable>(table, 880, 874);
                ColumnInfo column = columns[index];
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.IdField, column.GetId(), 'G', 62);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.ColumnNameField, column.GetColumnAlias(), 'Ř', 289);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.ColumnOrdinalField, column.GetOrdinal(), 'Ʈ', 471);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.OrdinalField, column.GetOrdinal(), 'Ʉ', 573);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.TableNameField, column.GetTableAlias(), '\u009A', 227);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.BaseServerNameField, "", '\u0084', 253);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.BaseSchemaNameField, column.GetSchemaName(), '\u0001', 120);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.BaseCatalogNameField, column.GetCatalogName(), 'ɂ', 571);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.BaseTableNameField, column.GetTableName(), '̡', 856);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.BaseColumnNameField, column.GetColumnName(), 'Ã', 186);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.IsDbGeneratedField, column.GetIsDbGenerated(), '\u0004', 125);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.ColumnSizeField, column.GetColumnSize(), 'Ɗ', 499);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.IsLongField, "FALSE", 'ψ', 945);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.IsKeyField, column.GetIsKey(), 'Ē', 363);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.IsRowVersionField, "FALSE", 'Ő', 297);
                // Both type columns receive the same Type object, derived from the column's data
                // type code.
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.SystemDataTypeField, ToClrType(column.GetDataType()), 'ğ', 358);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.DataTypeField, ToClrType(column.GetDataType()), 'Ɨ', 494);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.IsNullableField, column.GetIsNullable(), 'Ă', 379);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.IsExpressionField, "FALSE", 'π', 953);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.IsHiddenField, column.GetIsHidden(), 'Ȭ', 597);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.IsReadOnlyField, column.GetIsReadonly(), 'Ā', 377);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.DescriptionField, column.GetDescription(), 'ʪ', 723);
                TextHelper.SetRowValue<string, object, System.Data.DataRow>(row, SchemaInfo2.IsAutoIncrementField, column.GetIsAutoIncrement(), 'ʎ', 759);
                // IsUnique copies IsKey and AllowDBNull copies IsNullable, so every key column is
                // reported as unique.
                row[SchemaInfo2.IsUniqueField] = column.GetIsKey();
                row[SchemaInfo2.NonVersionedProviderTypeField] = column.GetDataType();
                row[SchemaInfo2.AllowDBNullField] = column.GetIsNullable();
                // ProviderType comes from the column's extra info entry named ProviderType,
                // converted by StringUtil.ToInt with the data type code as second argument.
                // NonVersionedProviderType and CompactDataType keep the data type code itself.
                int providerType = StringUtil.ToInt(column.GetExtraInfo(SchemaInfo2.ProviderTypeField), column.GetDataType());
                row[SchemaInfo2.ProviderTypeField] = providerType;
                row[SchemaInfo2.NumericScaleField] = column.GetScale();
                row[SchemaInfo2.NumericPrecisionField] = column.GetPrecision();
                row[SchemaInfo2.CompactDataTypeField] = column.GetDataType();
                row[SchemaInfo2.CompactDataTypeField] = column.GetDataType();
                // The upper-case columns repeat data in another form: ORDINAL_POSITION is the
                // ordinal plus one, so ordinal 0 gives 1, and TABLE_NAME and COLUMN_NAME carry the
                // aliases, not the base names.
                row["ORDINAL_POSITION"] = (column.GetOrdinal() + 1);
                row["TABLE_NAME"] = column.GetTableAlias();
                row["COLUMN_NAME"] = column.GetColumnAlias();
                table.Rows.Add(row);
            }

            return table;
        }
        /// <summary>
        /// Returns size, precision and scale, in that order. A null or zero-length sizeText takes
        /// the type's default size and default precision; otherwise the parsed size goes through
        /// AdjustForLength to get the precision. A blank scaleText takes GetScaleOf. Precision and
        /// scale then go to MinimumOf, and its result becomes the returned scale. For example, type
        /// 7 with both texts blank gives size 38, precision 38 and scale 6 before that call.
        /// </summary>
        public static int[] GetColumnSizes(int dataType, string sizeText, string scaleText) {
            int size;
            int precision;
            if (sizeText == null || ValueHelper.MeasureStringLength<string>(sizeText, 491, 510) <= 0) {
                size = GetDefaultSize(dataType);
                precision = GetPrecisionOf(dataType, size);
            }
            else {
                size = StringUtil.ParseInt(sizeText);
                precision = AdjustForLength(dataType, size);
            }
            int scale;
            if (scaleText == null || ValueHelper.MeasureStringLength<string>(scaleText, 239, 250) <= 0) {
                scale = GetScaleOf(dataType);
            }
            else {
                scale = StringUtil.ParseInt(scaleText);
            }
            scale = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(precision, scale, 697, 'ʅ');
            return new int[] { size, precision, scale };
        }
        /// <summary>
        /// Default size per type code when the caller gives none. Code 16 and every unlisted code,
        /// 15 among them, fall back to 2000, so GetColumnSizes pairs size 2000 with precision 7 for
        /// code 15.
        /// </summary>
        public static int GetDefaultSize(int dataType) {
            switch (dataType) {
                case 11:
                    return 11;
                case 10:
                    return 6;
                case 12:
                    return 20;
                case 8:
                    return 22;
                case 7:
                    return 38;
                case 3:
                    return 1;
                case 5:
                    return 10;
                case 17:
                    return 16;
                case 6:
                    return 16;
                case 16:
                    return 2000;
                default:
                    return 2000;
            }
        }
        /// <summary>
        /// Default precision per type code. Code 7, named decimal by GetSqlTypeName, is the only
        /// case that depends on size: it returns size unchanged, so a blank decimal size gives
        /// precision 38. Code 16 and unlisted codes give 255.
        /// </summary>
        public static int GetPrecisionOf(int dataType, int size) {
            switch (dataType) {
                case 11:
                    return 10;
                case 10:
                    return 5;
                case 12:
                    return 19;
                case 15:
                    return 7;
                case 8:
                    return 15;
                case 7:
                    return size;
                case 3:
                    return 1;
                case 5:
                    return 10;
                case 17:
                    return 16;
                case 6:
                    return 8;
                case 16:
                    return 255;
                default:
                    return 255;
            }
        }
        /// <summary>
        /// Default scale per type code: 6 for code 7, 7 for code 17 and 0 for all others. The
        /// listed zero cases return the same value as the default branch.
        /// </summary>
        public static int GetScaleOf(int dataType) {
            switch (dataType) {
                case 3:
                case 5:
                case 6:
                case 8:
                case 10:
                case 11:
                case 12:
                    return 0;
                case 7:
                    return 6;
                case 17:
                    return 7;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Maps a type code to a SQL type name, such as bigint for 12 or uuid for 9. Any unlisted
        /// code, 4 for example, returns defaultName unchanged, so the result is null when the
        /// caller passes null.
        /// </summary>
        public static string GetSqlTypeName(int dataType, string defaultName) {
            switch (dataType) {
                case 12:
                    return "bigint";
                case 1:
                    return "binary";
                case 3:
                    return "bool";
                case 2:
                    return "tinyint";
                case 5:
                    return "date";
                case 7:
                    return "decimal";
                case 8:
                    return "real";
                case 11:
                    return "int";
                case 15:
                    return "float";
                case 10:
                    return "smallint";
                case 17:
                    return "time";
                case 6:
                    return "datetime";
                case 16:
                    return "varchar";
                case 9:
                    return "uuid";
                default:
                    return defaultName;
            }
        }
        /// <summary>
        /// Converts a stored date value to DateTime. A FlexDate is converted, and when
        /// GetDateTimeKind reports Unspecified, ApplyKind is called with DateTimeKind.Local. A
        /// DateTime passes through with its kind untouched. Anything else, null included, becomes
        /// new DateTime(0), which equals DateTime.MinValue.
        /// </summary>
        public static System.DateTime ToDateTime(object value) {
            System.DateTime result;
            if (value is FlexDate) {
                result = ((FlexDate)(value)).ToDateTime();
                if (ProxyResultSet.GetDateTimeKind(ref result, 336, 'Č') == System.DateTimeKind.Unspecified) {
                    result = MelmeTro.Formatters.now.ApplyKind(result, System.DateTimeKind.Local, '̦', '̰');
                }
                return result;
            }
            else if (value is System.DateTime) {
                return (System.DateTime)(value);
            }
            else {
                return new System.DateTime(0L);
            }
        }
        /// <summary>
        /// Converts a time value to TimeSpan. A FlexDate becomes a DateTime whose ticks, read
        /// through CommandBase.GetTicks, are reduced by the fixed 621355968000000000 before the
        /// TimeSpan is built. A TimeSpan passes through, and anything else, null included, gives
        /// TimeSpan.Zero.
        /// </summary>
        public static System.TimeSpan ToTimeSpan(object value) {
            if (value is FlexDate) {
                System.DateTime dateTime = ((FlexDate)value).ToDateTime();
                return new System.TimeSpan(CommandBase.GetTicks(ref dateTime, 813, '̪') - 621355968000000000L);
            }
            else if (value is System.TimeSpan) {
                return (System.TimeSpan)value;
            }
            else {
                return System.TimeSpan.Zero;
            }
        }
        /// <summary>
        /// Builds a Guid from a 16-byte array or from text. Bytes 0-3 are read big-endian into the
        /// int field, bytes 4-5 and 6-7 big-endian into the two short fields, and bytes 8-15 are
        /// copied in order. For bytes 00 11 22 33 44 55 66 77 this gives fields 0x00112233, 0x4455
        /// and 0x6677. Arrays of any other length and other types give Guid.Empty.
        /// </summary>
        public static System.Guid ToGuid(object value) {
            if (value is byte[] && ((byte[])value).Length == 16) {
                byte[] bytes = (byte[])value;
                // The shift of bytes[0] happens in int, so a byte of 0x80 or more gives a negative
                // value. Its sign-extended long is masked back to the top byte by 4278190080L, and
                // the final cast to int restores the sign bit.
                int first = (int)(4278190080L & (long)(bytes[0] << 24) | 16711680 & (bytes[1] << 16) | 65280 & (bytes[2] << 8) | 255 & (bytes[3]));
                int second = (int)(65280 & (bytes[4] << 8) | 255 & (bytes[5]));
                int third = (int)(65280 & (bytes[6] << 8) | 255 & (bytes[7]));
                byte[] rest = new byte[8];
                ArrayCopier.Copy<System.Array, System.Array>(bytes, 8, rest, 0, 8, 'Ŝ', 336);
                // The short casts keep the low 16 bits, so bytes 80 00 become a negative short.
                // The field values are the same ones the byte reading above produced.
                return new System.Guid(first, (short)(second), (short)(third), rest);
            }
            else if (value is string) {
                // A string is parsed by the Guid constructor, which throws FormatException on text
                // it cannot parse.
                return new System.Guid((string)(value));
            }
            else {
                return default(System.Guid);
            }
        }
    }
}
