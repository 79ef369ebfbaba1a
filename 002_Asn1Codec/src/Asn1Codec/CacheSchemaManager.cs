/*
 * Builds column metadata for a query result directly from an ADO.NET data reader rather than from
 * a stored data schema. The constructor calls the QuerySchemaVisitor base with no data schema, so
 * the base leaves Columns and its table name unset. ReadSchema then walks the reader's schema
 * table row by row, and the resulting ColumnInfo list becomes Columns. Statement visits do nothing
 * here, while column visits fall through to the base class, which resolves them against these
 * Columns.
 */
using System;
using System.Data;
using System.Data.Common;
using Community.CsharpSqlite.SQLiteClient;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed class CacheSchemaManager : QuerySchemaVisitor
	{
		public CacheSchemaManager(ApiServerConnectionBase connection, IDataReader treader, string column)
			: base(connection, column, null, null)
		{
			this.reader = treader;
			object schema;
			try
			{
				schema = ReadSchema(treader);
			}
			catch(Exception ex)
			{
				// Any failure while reading the schema is rethrown as a MIRORELException tagged
				// CacheSchemaMgr, carrying the text from GetExceptionText. This includes a
				// BaseSchemaName or ColumnName read that ReadSchema itself does not catch.
				throw new MelmeTro.MIRORELException("CacheSchemaMgr", MimeCodecException.GetExceptionText(ex));
			}
			// ReadSchema returns a TypedList, which is turned into a ColumnInfo array to build the
			// collection that the base class resolves columns against.
			this.Columns = new ColumnInfoCollection((schema as TypedList<EvdeFen.Sql.ColumnInfo>).ToArrayOf(typeof(EvdeFen.Sql.ColumnInfo)));
		}

		#region Implement QuerySchemaVisitor members

		public override void Visit(EvdeFen.Sql.SqlStatement statement)
		{
		}

		#endregion

		#region Implement internal static methods

		private int ToInt32OrDefault(object value_, int default_)
		{
			// Null and DBNull both mean the attribute has no value for this column and yield
			// default_; any other value goes through RunStateMachine.
			return ((value_ != null) && (value_ != (object)System.DBNull.Value)) ? ConsoleFeedWriter.RunStateMachine<object>(value_, 377, 346) : default_;
		}

		private bool ToBooleanOrDefault(object value_, bool default_)
		{
			// Same rule as ToInt32OrDefault: null or DBNull yields default_, and anything else is
			// handed to ConvertToBool.
			return ((value_ != null) && (value_ != (object)System.DBNull.Value)) ? SignerInfoSet.ConvertToBool<object>(value_, 360, 'Ņ') : default_;
		}

		/// <summary>
		/// Builds the meta data of the input ADO.NET data reader. 
		/// </summary>
		private TypedList<EvdeFen.Sql.ColumnInfo> ReadSchema(IDataReader treader)
		{
			// Each row of the schema table describes one result column, so the loop index also
			// serves as that column's fallback ordinal.
			DataTable schemaTable = treader.GetSchemaTable();
			object columnsMetadata = new TypedList<EvdeFen.Sql.ColumnInfo>();
			for (int colIdx = 0; colIdx < schemaTable.Rows.Count; ++colIdx)
			{
				int pos = colIdx;
				DataRow dr = MelmeTro.publish_rst.J<System.Data.DataRowCollection>(RsaPrivateCrtKeySpec.GetTableRows<System.Data.DataTable>(schemaTable, 619, 617), pos, '4', 96);
				object dataType = (Type)ProcessState.ReadColumnValue<string, DataRow>(dr, "DataType", 934, 938);
				bool isUnique = false;
				// Every optional attribute is read the same way. The row value is read only when
				// the w check on the schema table's columns for that attribute name returns more
				// than -1; otherwise the fallback is used directly. IsKey falls back to false.
				isUnique = (EvdeFen.Sql.SqlModifier.w<DataColumnCollection, string>(EcKeyFromParts.GetColumns<DataTable>(schemaTable, 427, 501), "IsKey", 728, 695) > -1)
					? ToBooleanOrDefault(ProcessState.ReadColumnValue<string, DataRow>(dr, "IsKey", 253, 241), false) : false;
				// A column with no IsNullable value counts as nullable unless it is a key. With
				// IsKey true and IsNullable null, nullable becomes false.
				bool nullable = (EvdeFen.Sql.SqlModifier.w<DataColumnCollection, string>(EcKeyFromParts.GetColumns<DataTable>(schemaTable, 374, 296), "IsNullable", 745, 646) > -1)
					? ToBooleanOrDefault(ProcessState.ReadColumnValue<string, DataRow>(dr, "IsNullable", 881, 893), !isUnique) : !isUnique;

				bool readonly_ = (EvdeFen.Sql.SqlModifier.w<DataColumnCollection, string>(EcKeyFromParts.GetColumns<DataTable>(schemaTable, 415, 449), "IsReadOnly", 368, 287) > -1)
					? ToBooleanOrDefault(ProcessState.ReadColumnValue<string, DataRow>(dr, "IsReadOnly", 959, 947), false) : false;
				bool ai = (EvdeFen.Sql.SqlModifier.w<DataColumnCollection, string>(EcKeyFromParts.GetColumns<DataTable>(schemaTable, 721, 655), "IsAutoIncrement", 725, 698) > -1)
					? ToBooleanOrDefault(ProcessState.ReadColumnValue<string, DataRow>(dr, "IsAutoIncrement", 522, 518), false) : false;
				int columnPrecision = (EvdeFen.Sql.SqlModifier.w<DataColumnCollection, string>(EcKeyFromParts.GetColumns<DataTable>(schemaTable, 741, 699), "NumericPrecision", 65, 46) > -1)
					? ToInt32OrDefault(ProcessState.ReadColumnValue<string, DataRow>(dr, "NumericPrecision", 873, 869), 0) : 0;
				int columnScale = (EvdeFen.Sql.SqlModifier.w<DataColumnCollection, string>(EcKeyFromParts.GetColumns<DataTable>(schemaTable, 469, 395), "NumericScale", 497, 414) > -1)
					? ToInt32OrDefault(ProcessState.ReadColumnValue<string, DataRow>(dr, "NumericScale", 128, 140), 0) : 0;
				int columnSize = (EvdeFen.Sql.SqlModifier.w<DataColumnCollection, string>(EcKeyFromParts.GetColumns<DataTable>(schemaTable, 775, 857), "ColumnSize", 553, 582) > -1)
					? ToInt32OrDefault(ProcessState.ReadColumnValue<string, DataRow>(dr, "ColumnSize", 503, 507), 0) : 0;
				// Position falls back to the row index, so the third schema row gets 2 when
				// Ordinal is unavailable.
				int position = (EvdeFen.Sql.SqlModifier.w<DataColumnCollection, string>(EcKeyFromParts.GetColumns<DataTable>(schemaTable, 727, 649), "Ordinal", 77, 34) > -1)
					? ToInt32OrDefault(ProcessState.ReadColumnValue<string, DataRow>(dr, "Ordinal", 262, 266), colIdx) : colIdx;

				// The DbType and the provider type start from the .NET DataType via
				// ParameterBinder; the SQLite branch below may replace both.
				int columnType = (int)ParameterBinder.M(dataType as Type);
				object providerType = ParameterBinder.h((DbType)columnType);

				object catalogName;
				// Reading BaseCatalogName may throw. In that case the catalog becomes an empty
				// string instead of aborting the whole schema read.
				try
				{
					catalogName = ProcessState.ReadColumnValue<string, DataRow>(dr, "BaseCatalogName", 865, 877) as string;
				}
				catch
				{
					catalogName = "";
				}
				// Unlike the catalog and table reads, BaseSchemaName and ColumnName are read
				// without a catch. A failure here ends ReadSchema and surfaces through the
				// constructor's wrapper.
				object schemaName = ProcessState.ReadColumnValue<string, DataRow>(dr, "BaseSchemaName", 287, 275) as string;
				object tableName = null;
				// TableName is tried first, and BaseTableName only when that leaves null. Errors
				// in either read are swallowed, so the table name can stay null.
				try
				{
					tableName = ProcessState.ReadColumnValue<string, DataRow>(dr, "TableName", 748, 736) as string;
				}
				catch
				{}
				try
				{
					if (tableName == null)
					{
						tableName = ProcessState.ReadColumnValue<string, DataRow>(dr, "BaseTableName", 789, 793) as string;
					}
				}
				catch
				{}
				object columnName = ProcessState.ReadColumnValue<string, DataRow>(dr, "ColumnName", 50, 62) as string;

				// For SQLite readers, the declared type name for this column index is checked with
				// ru against tinyint, integer, bigint, double and decimal, in that order. On the
				// first match the provider type becomes that declared name and the DbType is
				// forced to Byte, Int32, Int64, Double or Decimal respectively. Other names keep
				// the values derived from DataType.
				if (treader is SqliteDataReader)
				{
					System.Data.IDataRecord sqlItemReader = (SqliteDataReader)treader;
					object databaseDataType = DbDataHelper.GetTypeName<System.Data.Common.DbDataReader>((SqliteDataReader)sqlItemReader, colIdx, '\n', 'g');
					if (StringUtil.ru("tinyint", databaseDataType as string))
					{
						providerType = databaseDataType as string;
						columnType = (int)DbType.Byte;
					}
					else if (StringUtil.ru("integer", (string)databaseDataType))
					{
						providerType = databaseDataType as string;
						columnType = (int)DbType.Int32;
					}
					else if (StringUtil.ru("bigint", (string)databaseDataType))
					{
						providerType = (string)databaseDataType;
						columnType = (int)DbType.Int64;
					}
					else if (StringUtil.ru("double", databaseDataType as string))
					{
						providerType = databaseDataType as string;
						columnType = (int)DbType.Double;
					}
					else if (StringUtil.ru("decimal", (string)databaseDataType))
					{
						providerType = (string)databaseDataType;
						columnType = (int)DbType.Decimal;
					}
				}
				((TypedList<EvdeFen.Sql.ColumnInfo>)columnsMetadata).Add(new EvdeFen.Sql.ColumnInfo(position, StringUtil.FM("[{0}][{1}]", new string[]{tableName as string, columnName as string}),
																													catalogName as string, schemaName as string, tableName as string, tableName as string,
																													columnName as string, columnName as string, columnType, columnSize, columnPrecision, columnScale, providerType as string,
																													false, false, false, nullable, readonly_, isUnique, ai, (string)null, (string)null, (ObjectHashtable)null));
			}
			return columnsMetadata as TypedList<EvdeFen.Sql.ColumnInfo>;
		}
		#endregion
		
		#region Implement public members

		public ColumnInfoCollection GetColumnInfos()
		{
			// Returns the collection built by ReadSchema in the constructor, the same one the base
			// GetColumns returns.
			return this.Columns;
		}
		#endregion
	}
}
