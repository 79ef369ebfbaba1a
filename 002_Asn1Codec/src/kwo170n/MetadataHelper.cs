/*
 * Builds the metadata model used by the provider's sys_ tables and .rsd scripts. It holds fixed
 * table and column names, and it holds factories that turn type, length, precision and direction
 * text into table, column, procedure and parameter descriptions. Type text goes through
 * GetDataType and GetBinaryEncoding to integer codes, and nSY.Q turns those codes plus the length
 * and precision text into size, precision and scale. Pseudo-column option strings are parsed once
 * by ParsePseudoColumns, then filtered per table by GetPseudoColumnsForTable and
 * ReturnDynamicMode. Every member is static, and the process-wide options come from
 * ProcessOptions.A.
 */
namespace kwo170n
{
	using System;

	internal class MetadataHelper
	{
		public const string TrialVersionText = "N/A-Trial Version";
		public const string CacheTableSuffix = "#Cache";
		public const string DeletedTableSuffix = "#Deleted";
		public const string TempTableSuffix = "#Temp";
		/// <summary>
		/// Same value as DefaultLength in text form; the shorter CreateColumn overloads pass the
		/// literal "2000" as their length text.
		/// </summary>
		public const string DefaultLengthText = "2000";
		public const int DefaultLength = 2000;
		public const int DefaultNumericPrecision = 18;
		public const int MaxNumericPrecision = 38;
		public const int DefaultNumericScale = 6;

		/// <summary>
		/// CreateColumn uses the literal 255 as the fallback for required string columns when the
		/// option value is not positive, matching these two constants.
		/// </summary>
		public const int DefaultStringLength = 255;

		public const int MaxStringLength = 255;
		/// <summary>
		/// CreateParameter compares with the literals "IN" and "OUT" (plus "INPUT" and "OUTPUT")
		/// and with DirectionInOut.
		/// </summary>
		public const string DirectionIn = "IN";

		public const string DirectionOut = "OUT";

		public const string DirectionInOut = "INOUT";
		// Names for  tables and columns

		public const string SystemTablePrefix = "sys_";

		// Tables

		public const string TableColumnsTable = "sys_tablecolumns";
		/// <summary>
		/// Every sys_ name in this group, except the prefix itself, is one of the names that
		/// IsSubTable matches.
		/// </summary>
		public const string IndexesTable = "sys_indexes";
		public const string ConnectTable = "sys_connect";
		public const string DisconnectTable = "sys_disconnect";
		public const string TablesTable = "sys_tables";
		public const string TablesViewsTable = "sys_tablesviews";
		public const string CallTable = "sys_call";
		public const string SpsTable = "sys_sps";
		public const string SpParamsTable = "sys_spparams";
		public const string ViewsTable = "sys_views";
		public const string DataSystemTable = "sys_data";
		public const string TransactionTable = "sys_transaction";
		public const string CatalogsTable = "sys_catalogs";
		public const string SchemasTable = "sys_schemas";
		public const string ViewColumnsTable = "sys_viewcolumns";
		public const string ProceduresTable = "sys_procedures";
		public const string ProcedureParametersTable = "sys_procedureparameters";
		public const string KeyColumnsTable = "sys_keycolumns";
		public const string ConnectionPropsTable = "sys_connection_props";
		public const string ConnectionPropertiesTable = "sys_connection_properties";
		public const string SqlInfoTable = "sys_sqlinfo";
		public const string QueryStatsTable = "sys_querystats";
		public const string IdentityTable = "sys_identity";
		public const string OptionsTable = "sys_options";
		/// <summary>
		/// GetTableCacheMode and HasDataScript build their script file names with the literal
		/// ".rsd".
		/// </summary>
		public const string RsdExtension = "rsd";
		public const string MirorelExtension = "mirorel";

		/// <summary>
		/// Several groups share the same text, for example "CatalogName", "TableName" and
		/// "Description", so a single result column name can serve more than one sys_ table.
		/// </summary>
		public const string CatalogsCatalogName = "CatalogName";
		public const string SchemasCatalogName = "CatalogName";
		public const string SchemasSchemaName = "SchemaName";
		public const string TablesCatalogName = "CatalogName";
		public const string TablesSchemaName = "SchemaName";
		public const string TablesTableName = "TableName";
		public const string TablesTableType = "TableType";
		public const string TablesDescription = "Description";
		public const string TablesIsUpdateable = "IsUpdateable";
		public const string TablesId = "ID";
		public const string ColumnsCatalogName = "CatalogName";
		public const string ColumnsSchemaName = "SchemaName";
		public const string ColumnsTableName = "TableName";
		public const string ColumnsColumnName = "ColumnName";
		public const string ColumnsDataType = "DataType";
		public const string ColumnsDataTypeName = "DataTypeName";
		public const string ColumnsLength = "Length";
		public const string ColumnsNumericScale = "NumericScale";
		public const string ColumnsIsNullable = "IsNullable";
		public const string ColumnsDescription = "Description";
		public const string ColumnsOrdinal = "Ordinal";
		public const string ColumnsIsAutoIncrement = "IsAutoIncrement";
		public const string ColumnsIsGeneratedColumn = "IsGeneratedColumn";
		public const string ColumnsIsReadOnly = "IsReadOnly";
		public const string ColumnsIsKey = "IsKey";
		public const string ColumnsNumericPrecision = "NumericPrecision";
		public const string ColumnsIsHidden = "IsHidden";
		/// <summary>
		/// These three are upper case with underscores, unlike the other column names in this
		/// group.
		/// </summary>
		public const string ColumnsIsOwnedByDb = "IS_OWNED_BY_DB";
		public const string ColumnsReferences = "REFERENCES";
		public const string ColumnsInternalColumnName = "INTERNAL_COLUMN_NAME";
		public const string KeysCatalogName = "CatalogName";
		public const string KeysSchemaName = "SchemaName";
		public const string KeysTableName = "TableName";
		public const string KeysColumnName = "ColumnName";
		public const string KeysIsKey = "IsKey";
		public const string KeysIsForeignKey = "IsForeignKey";
		public const string KeysPrimaryKeyName = "PrimaryKeyName";
		public const string KeysForeignKeyName = "ForeignKeyName";
		public const string KeysReferencedCatalogName = "ReferencedCatalogName";
		public const string KeysReferencedSchemaName = "ReferencedSchemaName";
		public const string KeysReferencedTableName = "ReferencedTableName";
		public const string KeysReferencedColumnName = "ReferencedColumnName";
		public const string KeysId = "ID";
		public const string ProceduresCatalogName = "CatalogName";
		public const string ProceduresSchemaName = "SchemaName";
		public const string ProceduresProcedureName = "ProcedureName";
		public const string ProceduresDescription = "Description";
		public const string ProceduresParamId = "PARAM_ID";
		public const string ParametersCatalogName = "CatalogName";
		public const string ParametersSchemaName = "SchemaName";
		public const string ParametersProcedureName = "ProcedureName";
		public const string ParametersColumnName = "ColumnName";
		public const string ParametersDirection = "Direction";
		public const string ParametersDataType = "DataType";
		public const string ParametersDataTypeName = "DataTypeName";
		public const string ParametersNumericPrecision = "NumericPrecision";
		public const string ParametersLength = "Length";
		public const string ParametersNumericScale = "NumbericScale";
		public const string ParametersIsNullable = "IsNullable";
		public const string ParametersDescription = "Description";
		public const string ParametersOrdinal = "Ordinal";
		public const string PropsName = "Name";
		public const string PropsShortDescription = "ShortDescription";
		public const string PropsType = "Type";
		public const string PropsValues = "Values";
		public const string PropsDefault = "Default";
		public const string PropsCategory = "Category";
		public const string PropsRequired = "Required";
		public const string PropsValue = "Value";
		public const string PropsIsSessionProperty = "IsSessionProperty";
		public const string PropertyNameColumn = "PropertyName";
		public const string UpperNameColumn = "NAME";
		public const string UpperValueColumn = "VALUE";
		public const string NameColumn = "Name";
		public const string ValueColumn = "Value";
		public const string QueryStatsId = "Id";
		public const string QueryStatsConnectionId = "ConnectionId";
		public const string QueryStatsSql = "Sql";
		public const string QueryStatsIsRunning = "IsRunning";
		public const string QueryStatsStartTime = "StartTime";
		public const string QueryStatsAffectedRows = "AffectedRows";
		public const string ResultId = "Id";
		public const string ResultBatch = "Batch";
		public const string ResultOperation = "Operation";
		public const string ResultMessage = "Message";
		public const string IndexesCatalogName = "CatalogName";
		public const string IndexesSchemaName = "SchemaName";
		public const string IndexesTableName = "TableName";
		public const string IndexesIndexName = "IndexName";
		public const string IndexesColumnName = "ColumnName";
		public const string IndexesIsUnique = "IsUnique";
		public const string IndexesIsPrimary = "IsPrimary";
		public const string IndexesType = "Type";
		public const string IndexesSortOrder = "SortOrder";
		public const string IndexesOrdinalPosition = "OrdinalPosition";
		public const string PrimaryKeySuffix = "_PRIMARYKEY";

		/// <summary>
		/// Public and writable, so a change affects every later ParsePseudoColumns call, which
		/// builds its split string from these characters.
		/// </summary>
		public static char[] PseudoColumnSeparators = new char[] { ';' };

		/// <summary>
		/// Creates Table information
		/// </summary>
		/// <returns>Information</returns>
		public static TableDescription CreateTable(string catalogName, string schemaName, string objectName, nYR objectType, string isUpdatable, string description, bool flag)
		{
			// nYR.l maps to "TABLE" and nYR.K to "VIEW"; any other value, including future enum
			// members, maps to "STORED_PROCEDURE".
			string tableType;
			if (objectType == nYR.l)
				tableType = "TABLE";
			else if (objectType == nYR.K)
				tableType = "VIEW";
			else
				tableType = "STORED_PROCEDURE";

			return new TableDescription(catalogName, schemaName, objectName, tableType, isUpdatable, description, flag, null);
		}

		/// <summary>
		/// Creates Column based on given Parameters
		/// </summary>
		public static ColumnDescription CreateColumn(string catalogName, string schemaName, string tableName, string columnName, int ordinalPosition, string dataType, bool isRequired, bool isReadOnly)
		{
			// Length text "2000" and a null nullableText and isKeyText are passed, so nullability
			// and key status are derived from isRequired and isReadOnly in the full overload.
			return CreateColumn(catalogName, schemaName, tableName, columnName, "2000", ordinalPosition, dataType, isRequired, isReadOnly, null, "", "", "", false, null, false, false, null, null);
		}
		
		public static ColumnDescription CreateColumn(string catalogName, string schemaName, string tableName, string columnName, int ordinalPosition, string dataType, bool isRequired, bool isReadOnly, string description)
		{
			// Same defaults as the overload above, with only the description filled in.
			return CreateColumn(catalogName, schemaName, tableName, columnName, "2000", ordinalPosition, dataType, isRequired, isReadOnly, null, description, "", "", false, null, false, false, null, null);
		}

		public static ColumnDescription CreateColumn(string catalogName, string schemaName, string tableName, string columnName, string length, int ordinalPosition, string dataType, bool isRequired, bool isReadOnly, string nullableText, string description, string shortDescription, string precision, bool isUniqueColumn, string isKeyText, bool hasValuesContraint)
		{
			// Fills the last three arguments with false, null, null, so the column is not
			// auto-increment and has no default value or data object.
			return CreateColumn(catalogName, schemaName, tableName, columnName, length, ordinalPosition, dataType, isRequired, isReadOnly, nullableText, description, shortDescription, precision, isUniqueColumn, isKeyText, hasValuesContraint, false, null, null);
		}
		
		/// <summary>
		/// Creates Complete Column information with all Parameters
		/// </summary>
		public static ColumnDescription CreateColumn(string catalogName, string schemaName, string tableName, string columnName, string length, int ordinalPosition, string dataType, bool isRequired, bool isReadOnly, string nullableText, string description, string shortDescription, string precision, bool isUniqueColumn, string isKeyText, bool hasValuesContraint, bool isAutoIncrement, string defaultValue, nk dataObject)
		{
			var settings = new nnQ(new IFeedElement());
			settings.L(true);

			// Both codes come from the same type text. For example, "binary" alone gives type 1
			// but encoding 0, because GetBinaryEncoding needs a name longer than six characters.
			int type = GetDataType(dataType);
			int encoding = GetBinaryEncoding(dataType);
			// nSY.Q returns an object that must be an int[] with at least three entries; the cast
			// or the indexing throws otherwise.
			int[] defaults = (int[])nSY.Q(type, length, precision);
			int columnSize = defaults[0];
			int numericPrecision = defaults[1];
			int numericScale = defaults[2];

			// Only required columns whose type text passes StringTools.Fb against "string" get
			// their size recomputed; other columns keep the size from nSY.Q.
			if (isRequired && StringTools.Fb("string", dataType))
			{
				// A positive value of option Fs takes priority; zero or a negative value selects
				// the 255 fallback branch.
				int maxLength = ProcessOptions.A.v(OptionKey.Fs);
				if (maxLength > 0)
				{
					columnSize = MathMinProxy.j(maxLength, columnSize, 977, 931);
				}
				else
				{
					columnSize = MathMinProxy.j(255, columnSize, 889, 779);
					// Precision is pulled down only in the fallback branch; for example, precision
					// 2000 with a column size of 255 becomes 255.
					if (numericPrecision > columnSize) numericPrecision = columnSize;
				}
			}

			// Explicit nullable text wins; otherwise the column is nullable exactly when it is not
			// required.
			bool isNullable = nullableText != null ? InputValueParser.a(nullableText) : !isRequired;

			// Explicit key text is read through StringTools.FV with false. Without it, a required
			// read-only column counts as a key, and a required writable one does not.
			bool isKey;
			if (isKeyText != null)
				isKey = StringTools.FV(isKeyText, false);
			else
				isKey = isRequired ? isReadOnly : false;

			// The two bracket pairs of "[{0}][{1}]" take the table and the column, in that order.
			string fullName = StringTools.RO("[{0}][{1}]", new string[] { tableName, columnName });
			// The table and column names are each passed twice, and the type code plus the
			// original type text also go through nSY.ep.
			return new ColumnDescription(ordinalPosition, fullName, catalogName, schemaName, tableName, tableName, columnName, columnName, type, encoding, columnSize, numericPrecision, numericScale, nSY.ep(type, dataType), isUniqueColumn, isKey, hasValuesContraint, isNullable, isReadOnly, isRequired, isAutoIncrement, description, defaultValue, dataObject);
		}

		/// <summary>
		/// Create Fully qualitifed table name
		/// </summary>
		public static string GetFullTableName(string catalogName, string schemaName, string tableName, string aliasName)
		{
			// When StringTools.jd holds for the schema, the catalog takes its place; when it holds
			// for the alias, the table name is used instead.
			string prefix = StringTools.jd(schemaName) ? catalogName : schemaName;
			string name = StringTools.jd(aliasName) ? tableName : aliasName;

			return StringTools.RO("[{0}][{1}]", new string[] { prefix, name });
		}

		/// <summary>
		/// Create Procedure information
		/// </summary>
		/// <returns>Procedure</returns>
		public static ProcedureDescription CreateProcedure(string catalogName, string schemaName, string procedureName, string shortDescription, string description)
		{
			IScriptItem kv = (IScriptItem)nBk.y();
			kv.xz("CatalogName", catalogName);
			kv.xz("SchemaName", schemaName);
			kv.xz("ProcedureName", procedureName);
			kv.xz("Description", description);
			return new ProcedureDescription(catalogName, schemaName, procedureName, shortDescription, description, null);
		}

		/// <summary>
		/// Create Procedure Parameter with all Parameters
		/// </summary>
		/// <returns>Procedure Parameters</returns>
		public static ProcedureParameterDescription CreateParameter(string catalogName, string schemaName, string procedureName, string columnName, string direction, string dataType, string length, string precisionText, string description, int ordinalPosition, nk dataObject)
		{
			// Null or unmatched directions give 0. IN or INPUT give 1, OUT or OUTPUT give 4, and
			// DirectionInOut gives 2; the tests run in that order.
			int directionValue = 0;
			if (direction != null)
			{
				if (Ek.p(direction, "IN") || Ek.p(direction, "INPUT")) directionValue = 1;
				else if (Ek.p(direction, "OUT") || Ek.p(direction, "OUTPUT")) directionValue = 4;
				else if (Ek.p(direction, DirectionInOut)) directionValue = 2;
				else directionValue = 0;
			}
			// Missing type text is replaced by "string" before lookup, so such parameters get type
			// code 16.
			if (StringTools.jd(dataType))
			{
				dataType = "string";
			}

			int type = GetDataType(dataType);
			int[] defaults = (int[])nSY.Q(type, length, precisionText);
			// The three nSY.Q entries are passed to the constructor in index order 0, 1, 2, the
			// same order CreateColumn uses.
			int defaultScale = defaults[0];
			int precision = defaults[1];
			int size = defaults[2];

			int num = ordinalPosition;

			// Pieces of a "[catalog][schema][procedure][@column]" name, which EkR.f turns into the
			// parameter's full name.
			string[] nameParts = new string[] { "[", catalogName, "][", schemaName, "][", procedureName, "][@", columnName, "]" };
			// The flag after the size argument is always true for parameters built here.
			return new ProcedureParameterDescription(num, EkR.f(nameParts, 'ş', 377), catalogName, schemaName, procedureName, columnName, directionValue, type, defaultScale, precision, size, true, nSY.ep(type, dataType), description, dataObject);
		}

		/// <summary>
		/// Determine the binary encoding given in a binary type name
		/// </summary>
		public static int GetBinaryEncoding(string typeName)
		{
			int length = aR.h<string>(typeName, 'Ç', '¢');
			// A name of six characters or fewer, or one whose first six characters fail
			// StringTools.Fb against "binary", is not a binary encoding and gives 0.
			if (length <= 6 || !StringTools.Fb("binary", Ek.M(typeName, 0, 6))) return 0;

			// The text from index 7 on, which skips the one character after "binary", is compared
			// with RAW for 2, STREAM for 3 and BASE64 for 1.
			if (length > 7)
			{
				string encoding = ResultColumn.F<string>(Ek.n(typeName, 7), 711, '˺');
				if (StringEqualsProxy.Q<string, string>(encoding, "RAW", 335, 373)) return 2;
				if (StringEqualsProxy.Q<string, string>(encoding, "STREAM", 97, 91)) return 3;
				if (StringEqualsProxy.Q<string, string>(encoding, "BASE64", 288, 282)) return 1;
			}
			// Any other suffix, and a name exactly seven characters long, gets encoding 1.
			return 1;
		}

		/// <summary>
		/// Gives DataType for the DataType String
		/// </summary>
		/// <returns>DataType</returns>
		public static int GetDataType(string typeName)
		{
			// Null gets code 13. No named branch returns 13, and GetTypeNameByDataType maps it to
			// "string" through its default case.
			if (typeName == null) return 13;
			else
			{
				// An "xs:" prefix is handed to Ek.n with 3, its length. A "System." prefix uses 7,
				// its length, then goes through Http2ConnectionState.T.
				if (Fwa.K<string, string>(typeName, "xs:", 'ʆ', 709)) typeName = Ek.n(typeName, 3);
				else if (Fwa.K<string, string>(typeName, "System.", 'ȡ', 610)) typeName = Http2ConnectionState.T<string>(Ek.n(typeName, 7), 114, 'U');

				// Checks run in order and the first match wins, so "datetime" and "timestamp" are
				// tested before "date" and "time".
				if (Ek.p(typeName, "string")) return 16;
				else if (Ek.p(typeName, "int") || Ek.p(typeName, "integer") || Ek.p(typeName, "int32")) return 11;
				else if (Ek.p(typeName, "long") || Ek.p(typeName, "int64") || Ek.p(typeName, "bigint")) return 12;
				else if (Ek.p(typeName, "short") || Ek.p(typeName, "int16")) return 10;
				else if (Ek.p(typeName, "bool") || Ek.p(typeName, "boolean")) return 3;
				else if (Ek.p(typeName, "float") || Ek.p(typeName, "real")) return 15;
				else if (Ek.p(typeName, "double")) return 8;
				else if (Ek.p(typeName, "decimal")) return 7;
				else if (Ek.p(typeName, "datetime") || Ek.p(typeName, "timestamp")) return 6;
				else if (Ek.p(typeName, "date")) return 5;
				else if (Ek.p(typeName, "time") || Ek.p(typeName, "timespan")) return 17;
				else if (Ek.p(typeName, "binary")) return 1;
				else if(Ek.p(typeName, "uuid")) return 9;
				else if (Ek.p(typeName, "DATA_TYPE_NOT_SPECIFIED")) return -99;
				else
				{
					// Unmatched names still count as binary (code 1) when GetBinaryEncoding
					// returns a positive value, for example "binary:RAW". Everything else falls
					// back to string, code 16.
					int encoding = GetBinaryEncoding(typeName);
					if (encoding > 0) return 1;

					else
						return 16;
				}
			}
		}
		/// <summary>
		/// Reverses GetDataType only in part: "int32" gives 11, which gives back "int". Code 9,
		/// -99, 13 and any unknown code all come back as "string".
		/// </summary>
		public static string GetTypeNameByDataType(int dataType)
		{
			switch (dataType)
			{
				case 16: return "string";

				case 11: return "int";
				case 12: return "long";
				case 10: return "short";
				case 3: return "bool";
				case 15: return "float";
				case 8: return "double";
				case 7: return "decimal";
				case 6: return "datetime";
				case 5: return "date";
				case 17: return "time";
				case 1: return "binary";
				default: return "string";
			}
		}
		/// <summary>
		/// Determine the string's type like decimal/double
		/// </summary>
		/// <param name="text">Text</param>
		/// <returns>Type</returns>
		public static int GetStringDataType(string text)
		{
			// Type text that passes StringTools.Fb against "decimal" or "double" gives 6; any
			// other text gives 0.
			if (StringTools.Fb("decimal", text)
				|| StringTools.Fb("double", text))
			{
				return 6;
			}
			else
			{
				return 0;
			}
		}
		public static int GetDefaultDataType()
		{
			// 16 is the same code that GetDataType returns for "string".
			int defaultType = 16;
			return defaultType;
		}
		public static bool IsStringDataType(int dataType)
		{
			// Only code 16 counts as a string type; binary (1) and the -99 code do not.
			switch (dataType)
			{
				case 16: return true;
				default: return false;
			}
		}
		#region ***** Shared ********

		public static string FixCacheTableName(string tableName)
		{
			// When Egp.D accepts the name it is returned unchanged. CreateTableName tests the same
			// Egp.D condition when removing the #Cache suffix again.
			if (Egp.D(tableName)) return tableName;
			return TwoPartConcatProxy.B<string, string>(tableName, CacheTableSuffix, 'ů', 383);
		}

		public static string FixDeletedTableName(string tableName)
		{
			// Mirrors FixCacheTableName for DeletedTableSuffix, gated by Egp.y instead.
			if (Egp.y(tableName)) return tableName;
			return TwoPartConcatProxy.B<string, string>(tableName, DeletedTableSuffix, 'ư', 416);
		}

		public static string CreateTableName(string tableName)
		{
			// The three branches pair Egp.D, Egp.y and Egp.B with the #Cache, #Deleted and #Temp
			// constants. Ek.M gets start 0 and the name's aR.h value minus the suffix's aR.h
			// value.
			if (Egp.D(tableName))
			{
				return Ek.M(tableName, 0, aR.h<string>(tableName, '\u009C', 'ù') - aR.h<string>("#Cache", 'ə', 'ȼ'));
			}
			else if (Egp.y(tableName))
			{
				return Ek.M(tableName, 0, aR.h<string>(tableName, 'ʇ', 'ˢ') - aR.h<string>(DeletedTableSuffix, 'p', '\u0015'));
			}
			else if (Egp.B(tableName))
			{
				return Ek.M(tableName, 0, aR.h<string>(tableName, 'ȸ', 'ɝ') - aR.h<string>(TempTableSuffix, 'ʤ', 'ˁ'));
			}

			// Option QC defaults to "", which skips the delimiter step. Otherwise the name is cut
			// at the delimiter position when that position is not -1, and it is returned unchanged
			// when the delimiter is not found.
			string delimiter = ProcessOptions.A.L(OptionKey.QC, "");
			if (!StringEqualsProxy.Q<string, string>(delimiter, "", 430, 404))
			{
				var index = MelmeTro.OdataOps.DeleteTable.t<string, string>(tableName, delimiter, 327, 269);
				if (index > -1)
				{
					return Ek.M(tableName, 0, index);
				}
			}

			return tableName;
		}

		#endregion

		public static ng<PseudoColumn> GetPseudoColumnsForTable(string pseudoColumns, string tableName)
		{
			// The whole option string is parsed again on every call, so a malformed string throws
			// here too.
			ng<PseudoColumn> allColumns = ParsePseudoColumns(pseudoColumns);
			var result = new ng<PseudoColumn>();
			var enumerator = allColumns.x();
			try
			{
				while (enumerator.MoveNext())
				{
					PseudoColumn column = enumerator.i;
					// An entry is kept when its Value, the table part of the option, passes
					// StringTools.Fb against tableName, or when the Value is exactly "*".
					if (StringTools.Fb(tableName, column.Value) || StringEqualsProxy.Q<string, string>(column.Value, "*", 774, 828))
					{
						result.Add(column);
					}
				}
			}
			finally
			{
				// The enumerator is disposed in finally, so an early exit or an exception still
				// releases it.
				if (enumerator != null) ((IDisposable)enumerator).Dispose();
			}

			return result;
		}

		public static ng<PseudoColumn> ParsePseudoColumns(string pseudoColumns)
		{
			var result = new ng<PseudoColumn>();
			// A StringTools.jd-empty option string yields an empty list and no exception.
			if (StringTools.jd(pseudoColumns))
			{
				return result;
			}

			// Entries are split on PseudoColumnSeparators; each one is expected to be
			// "table=col1,col2".
			string[] entries = StringTools.lZ(pseudoColumns, true, new string(PseudoColumnSeparators));
			foreach (var entry in entries)
			{
				string[] pair = Ek.C(entry, "=");
				// Any entry that does not give exactly two parts on "=" aborts the whole parse
				// with a ConnectionStringException naming the full option string.
				if (pair.Length != 2)
				{
					throw ProviderMessages.T("ConnectionStringException", "Invalid value for Pseudo Columns connection option [{0}]. Expected 'name=value' pairs.", new object[] { pseudoColumns });
				}

				// A "*" table part adds one "*"/"*" entry of type tableAndValue and returns at
				// once. Entries parsed earlier stay in the list; later entries are never read.
				if (StringEqualsProxy.Q<string, string>(pair[0], "*", 573, 519))
				{
					var allColumns = new PseudoColumn();
					allColumns.ColumnName = "*";
					allColumns.ColumnType = PseudoColumnType.tableAndValue;
					allColumns.Value = "*";
					result.Add(allColumns);

					return result;
				}

				string[] columnNames = StringTools.RN(pair[1], ',');
				foreach (var col in columnNames)
				{
					PseudoColumnType columnType;
					// Within the column list, "*" gives tableAndValue, a column that FRH.f matches
					// with "-" gives value, and any other column gives table.
					if (StringEqualsProxy.Q<string, string>(col, "*", 326, 380))
					{
						columnType = PseudoColumnType.tableAndValue;
					}
					else if (FRH.f<string, string>(col, "-", 227, '¼'))
					{
						columnType = PseudoColumnType.value;
					}
					else
					{
						columnType = PseudoColumnType.table;
					}

					var column = new PseudoColumn();
					// When '-' occurs in the column, the stored name is the result of jO.G with
					// "-" and ""; otherwise the text is kept as given.
					column.ColumnName = StringIndexOfProxy.V<string>(col, '-', '\u001E', 83) > -1 ? jO.G<string, string, string>(col, "-", "", 138, '\u0095') : col;
					column.ColumnType = columnType;
					// Value holds the table part, so GetPseudoColumnsForTable filters on it.
					column.Value = pair[0];

					result.Add(column);
				}
			}

			return result;
		}

		public static bool HasAllColumns(ColumnDescription[] columns, nvL listSchemaReader, EFC query)
		{
			// actualColumnCount stays 0 when the query has no StatementTable, or when f() is
			// empty. In that case the result is true only for an empty columns array.
			int columnCount = columns.Length;
			int actualColumnCount = 0;

			var table = query.nk() as StatementTable;
			if (table != null && !StringTools.jd(table.f()))
			{
				try
				{
					// Column metadata for the statement's table comes from the reader, keyed by
					// the table's y(), v() and f() values.
					npw rsmd = listSchemaReader.m(table.y(), table.v(), table.f());

					for (int i = 0; i < columnCount; i++)
					{
						// Each requested name must pass rsmd.v; the first one that fails returns
						// false before any count is compared.
						if (!rsmd.v(columns[i].P())) return false;
					}
					// Finding every column is not enough: with three requested columns and five in
					// the metadata, the counts differ and the result is false.
					actualColumnCount = rsmd.y();
				}
				catch (Exception ex)
				{
					// Any exception from the metadata lookup is rethrown as a ua with the
					// CBaserResultSetMetadata code and the text from vk.L.
					throw new ua("CBaserResultSetMetadata", vk.L(ex));
				}
			}

			return columnCount == actualColumnCount;
		}

		public static bool WantsAllColumns(EFC query)
		{
			// The loop stops at the first Egi item. If the column list then has more than one
			// entry, the query is rejected with status 400.
			var enumerator = query.nt().g();
			try
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.i is Egi)
					{
						if (query.nt().v() > 1)
							throw nvB.K(400, ProviderMessages.f("'*' must be the only column in the query when used.", new object[0]));
						return true;
					}
				}
			}
			finally
			{
				if (enumerator != null) ((IDisposable)enumerator).Dispose();
			}

			return false;
		}

		/// <summary>
		/// Compares each column's f() value with the name through StringTools.Fb and stops at the
		/// first match.
		/// </summary>
		private static bool ContainsColumn(string name, ng<ERj> columns)
		{
			var enumerator = columns.x();
			try
			{
				while (enumerator.MoveNext())
				{
					ERj column = enumerator.i;
					if (StringTools.Fb(column.f(), name))
					{
						return true;
					}
				}
			}
			finally
			{
				if (enumerator != null) ((IDisposable)enumerator).Dispose();
			}

			return false;
		}

		public static nYE GetTableCacheMode(string scriptLocation, FOg resources, string tableName)
		{
			// Step 1 of a fixed priority order: a non-empty name that Egp.y accepts gives nYE.e
			// before any script lookup.
			if (tableName != null && aR.h<string>(tableName, 'Φ', 'σ') > 0 && Egp.y(tableName))
			{
				return nYE.e;
			}

			// This path is built before any check on scriptLocation, and it is outside the try
			// below.
			string tableColumnsScript = "sys_tablecolumns.rsd";
			string tableColumnsPath = StringTools.T(scriptLocation, tableColumnsScript);

			if (tableName != null && aR.h<string>(tableName, 'Ƀ', 'Ȧ') > 0)
			{
				// Step 2: a table-specific "<table>.rsd" script, found on disk or in resources,
				// gives nYE.j.
				string tableScript = TwoPartConcatProxy.B<string, string>(tableName, ".rsd", 'ϳ', 995);
				string tableScriptPath = "";
				try
				{
					tableScriptPath = StringTools.T(scriptLocation, tableScript);
				}
				catch (Exception)
				{
				}

				if ((aR.h<string>(tableScriptPath, 'ĸ', 'ŝ') > 0 && StringTools.Kj(tableScriptPath)) || resources.B(tableScript))
				{
					return nYE.j;
				}
			}

			// Step 3: a sys_tablecolumns script gives nYE.K. The disk is checked only when a
			// script location is given; resources are checked either way.
			if (!StringTools.jd(scriptLocation))
			{
				if (StringTools.Kj(tableColumnsPath) || resources.B(tableColumnsScript))
					return nYE.K;
			}
			else if (resources.B(tableColumnsScript))
			{
				return nYE.K;
			}

			// Step 4: with none of the above, a sys_data script selects nYE.e, and its absence
			// selects nYE.j.
			return HasDataScript(scriptLocation, resources) ? nYE.e : nYE.j;
		}

		public static bool HasDataScript(string scriptLocation, FOg resources)
		{
			string dataScript = "sys_data.rsd";
			string dataScriptPath = StringTools.T(scriptLocation, dataScript);

			// Disk lookup happens only when a location is set; the resource set is the fallback.
			if (!StringTools.jd(scriptLocation) && StringTools.Kj(dataScriptPath))
			{
				return true;
			}

			return resources.B(dataScript);
		}
		public static bool ReturnDynamicMode(ng<PseudoColumn> pseudoColumns, string tbName)
		{
			var enumerator = pseudoColumns.x();
			try
			{
				while (enumerator.MoveNext())
				{
					PseudoColumn v = enumerator.i;
					// True only for a table-typed entry whose ColumnName matches tbName through
					// StringTools.Fb and whose Value is not "*". Entries from a "*" table part are
					// therefore never counted.
					if (StringTools.Fb(v.ColumnName, tbName) &&
						v.ColumnType == PseudoColumnType.table &&
							!(v.Value == "*"))
					{
						return true;
					}
				}
			}
			finally
			{
				if (enumerator != null) ((IDisposable)enumerator).Dispose();
			}
			return false;
		}

		/// <summary>
		/// Matches a fixed list of 24 constants rather than SystemTablePrefix, so any other name
		/// starting with "sys_" gives false.
		/// </summary>
		public static bool IsSubTable(string tableName)
		{
			// These are the built-in "sys_" tables; names are compared through StringTools.Fb, as
			// elsewhere in this class.
			bool isSubtable = StringTools.Fb(CatalogsTable, tableName)
							  || StringTools.Fb(SchemasTable, tableName)
							  || StringTools.Fb(TablesTable, tableName)
							  || StringTools.Fb(ViewsTable, tableName)
							  || StringTools.Fb(TablesViewsTable, tableName)
							  || StringTools.Fb(TableColumnsTable, tableName)
							  || StringTools.Fb(ViewColumnsTable, tableName)
							  || StringTools.Fb(ProceduresTable, tableName)
							  || StringTools.Fb(ProcedureParametersTable, tableName)
							  || StringTools.Fb(KeyColumnsTable, tableName)
							  || StringTools.Fb(ConnectionPropsTable, tableName)
							  || StringTools.Fb(ConnectionPropertiesTable, tableName)
							  || StringTools.Fb(SqlInfoTable, tableName)
							  || StringTools.Fb(QueryStatsTable, tableName)
							  || StringTools.Fb(OptionsTable, tableName)
							  || StringTools.Fb(IdentityTable, tableName)
							  || StringTools.Fb(IndexesTable, tableName)
							  || StringTools.Fb(CallTable, tableName)
							  || StringTools.Fb(SpsTable, tableName)
							  || StringTools.Fb(SpParamsTable, tableName)
							  || StringTools.Fb(DataSystemTable, tableName)
							  || StringTools.Fb(TransactionTable, tableName)
							  || StringTools.Fb(ConnectTable, tableName)
							  || StringTools.Fb(DisconnectTable, tableName);
			return isSubtable;
		}

		internal static ProcedureParameterDescription[] CloneParameters(ProcedureParameterDescription[] parameters)
		{
			// A null array, or a null element, throws when its Length or bv() is reached. The copy
			// keeps the order and length of the input.
			var copies = new ProcedureParameterDescription[parameters.Length];
			for (int i = 0; i < parameters.Length; i++)
				copies[i] = parameters[i].bv();

			return copies;
		}

		internal static ColumnDescription[] CloneColumns(ColumnDescription[] columns)
		{
			// Same pattern as CloneParameters, with each element copied through ar().
			var copies = new ColumnDescription[columns.Length];
			for (int i = 0; i < columns.Length; i++)
				copies[i] = columns[i].ar();

			return copies;
		}

		internal static ESv[] CloneKeys(ESv[] keys)
		{
			// Same pattern, with each element copied through Wv().
			var copies = new ESv[keys.Length];
			for (int i = 0; i < keys.Length; i++)
				copies[i] = keys[i].Wv();

			return copies;
		}

		internal static SchemaDescription[] CloneForeignKeys(SchemaDescription[] fkeys)
		{
			// Same pattern, with each element copied through X().
			var copies = new SchemaDescription[fkeys.Length];
			for (int i = 0; i < fkeys.Length; i++)
				copies[i] = fkeys[i].X();

			return copies;
		}

		public static void ValidateColumn(string columnName, npw columns, npw row, string tableName)
		{
			// Null names and names with a non-positive aR.h value are accepted without any check.
			if (columnName == null) return;
			if (aR.h<string>(columnName, 'ĩ', 'Ō') <= 0) return;

			// The unqualified form is used both for the lookups and in the error message.
			columnName = GetUnqualifiedColumnName(columnName);

			// A name known to the columns metadata passes at once; otherwise every entry of row is
			// tried.
			if (columns.v(columnName)) return;

			for (int i = 0; i < row.y(); i++)
			{
				var name = row.jL(i) as string;
				if (name == null) continue;
				// A "*" entry in row accepts any column, and non-string entries are skipped.
				if (StringEqualsProxy.Q<string, string>("*", name, 861, 871)) return;

				// For entries that FRC.F matches with "*", a prefix is taken from index 0 up to
				// one less than the entry's aR.h value. A column that Fwa.K matches against that
				// prefix is accepted.
				if (FRC.F<string, string>(name, "*", 281, 291))
				{
					string prefix = Rpj.t<string>(Http2ConnectionState.T<string>(name, 649, 'ʮ'), 0, aR.h<string>(name, 'ɽ', 'Ș') - 1, 230, 'þ');
					if (Fwa.K<string, string>(Http2ConnectionState.T<string>(columnName, 53, '\u0012'), prefix, 'ǅ', 390))
					{
						return;
					}
				}

				if (StringTools.Fb(columnName, name)) return;
			}

			// Reached only when no entry accepted the column.
			throw ProviderMessages.T("QueryException", "Unrecognized column [{0}] in query for table [{1}].", new object[] { columnName, tableName });
		}

		private static string GetUnqualifiedColumnName(string x)
		{
			// The '#' test runs first, so a name holding both characters goes through Ek.M with
			// the '#' position and the '.' is never examined.
			int indexOfHash = CharIndexOfProxy.o<string>(x, '#', 320, 373);
			if (indexOfHash > -1) return Ek.M(x, 0, indexOfHash);

			int indexOfDot = CharIndexOfProxy.o<string>(x, '.', 25, 44);
			// Otherwise Ek.n starts one past the first '.', and a name with neither character is
			// returned unchanged.
			if (indexOfDot > -1) return Ek.n(x, indexOfDot + 1);

			return x;
		}

	}
}
