/*
 * Holds the column metadata that a parsed query is checked against and attaches it to each visited
 * column. One constructor builds the metadata through a ScriptedDataProvider on the given
 * connection from a list of data-schema items. The other takes a ready ColumnInfoCollection. Both
 * fix a single table name, taken from the metadata or else from the fallback argument.
 * Visit(SqlColumn) looks up the column's name and alias in Columns and sets metadata on it, while
 * table, statement and condition visits do nothing unless overridden.
 */
using System;
using System.Data;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
	internal class QuerySchemaVisitor : ISqlQueryVisitor
	{
		private TypedList<MelmeTro.MIRORELItem> columnAttributes;
		private string tableName;

		/// <summary>
		/// Set by the constructors, or left null by the first one when no data schema is given, so
		/// a subclass can fill it. GetColumns and column visits read it.
		/// </summary>
		protected internal ColumnInfoCollection Columns;
		internal IDataReader reader;

		public QuerySchemaVisitor(ApiServerConnectionBase connection, string schema, TypedList<MelmeTro.MIRORELItem> colAttrSchema_,
			TypedList<MelmeTro.MIRORELItem> dataSchema_)
		{
			this.columnAttributes = colAttrSchema_;
			object tableName = null;
			if(dataSchema_ != null)
			{
				// The loop ends at the first item whose TableName attribute is not null. When none
				// has one, or aR holds on it, the schema argument is used instead.
				for(int idx = 0; idx < dataSchema_.GetCount(); ++idx)
				{
					if(tableName == null)
					{
						tableName = dataSchema_.Get(idx).GetAttr("TableName");
					}
					else
					{
						break;
					}
				}
				if (StringUtil.aR(tableName as string))
				{
					tableName = schema;
				}
				object columnManager = new ScriptedDataProvider(null);
				((ScriptedDataProvider)columnManager).SetConnection(connection);
				// The BuildColumns output is rebuilt one column at a time, with the position as
				// ordinal. The data schema item at the same index must exist, and its
				// BaseColumnName attribute, when present, replaces the provider's column name.
				object tempCols = ((ScriptedDataProvider)columnManager).BuildColumns(tableName as string, dataSchema_, false);
				EvdeFen.Sql.ColumnInfo[] columnInfoArray = new EvdeFen.Sql.ColumnInfo[((EvdeFen.Sql.ColumnInfo[])tempCols).Length];
				for (int idx = 0; idx < ((EvdeFen.Sql.ColumnInfo[])tempCols).Length; ++idx)
				{
					EvdeFen.Sql.ColumnInfo tempCol = ((EvdeFen.Sql.ColumnInfo[])tempCols)[idx];
					System.Collections.Generic.IEnumerable<char> baseColumnName = dataSchema_.Get(idx).GetAttr("BaseColumnName");
					if(baseColumnName == null)
					{
						baseColumnName = tempCol.GetColumnName();
					}
					columnInfoArray[idx] = new EvdeFen.Sql.ColumnInfo(idx, tempCol.GetTableName(),
						tempCol.GetTableAlias(), (string)baseColumnName,
						tempCol.GetColumnAlias(),
						tempCol);
				}
				this.Columns = new ColumnInfoCollection(columnInfoArray);
			}
			this.tableName = tableName as string;
		}

		public QuerySchemaVisitor(string currentTable, TypedList<MelmeTro.MIRORELItem> colAttrSchema,
			ColumnInfoCollection columnsMetadata)
		{
			this.columnAttributes = colAttrSchema;
			object tableName = null;
			// columnsMetadata must not be null. When it is empty, or aR holds on its first table
			// name, currentTable is used.
			if(columnsMetadata.Count() > 0)
			{
				tableName = columnsMetadata.TableNameAt(0);
			}
			if(StringUtil.aR((string)tableName))
			{
				tableName = currentTable;
			}
			this.Columns = columnsMetadata;
			this.tableName = (string)tableName;
		}

		public ColumnInfoCollection GetColumns()
		{
			return this.Columns;
		}

		public TypedHashtable<string, ColumnInfoCollection> GetColumnsByTable()
		{
			object meta = new TypedHashtable<string, ColumnInfoCollection>();
			// At most one entry is produced, keyed by GetPathPart of the stored table name and
			// mapping to all columns. When aR holds on the table name the map stays empty.
			if (!StringUtil.aR(this.tableName))
			{
				((TypedHashtable<string, ColumnInfoCollection>)meta).Put(MelmeTro.includes.infoModal_rst.GetPathPart<string>(this.tableName, 833, 886), GetColumns());
			}
			return (TypedHashtable<string, ColumnInfoCollection>)meta;
		}

		public TypedList<MelmeTro.MIRORELItem> GetItems()
		{
			return this.columnAttributes;
		}

		#region Implement EvdeFen.Sql.ISqlQueryVisitor members

		public virtual void Visit(EvdeFen.Sql.SqlTable table)
		{
		}

		public virtual void Visit(EvdeFen.Sql.SqlStatement statement)
		{
		}

		public virtual void Visit(EvdeFen.Sql.SqlColumn column)
		{
			// ResolveMetadata runs first so that the null check below sees what it set.
			this.ResolveMetadata(column, this.Columns);
			if (column.GetMetadata() == null)
			{
				throw ErrorFactory2.Y("MetadataSchemaMgr", "Unrecognized column [{0}] in query for table [{1}].", new object[]{column.GetColumnName(), ""});
			}
		}

		public virtual void Visit(EvdeFen.Sql.SqlConditionNode condition)
		{
		}

		private void ResolveMetadata(EvdeFen.Sql.SqlColumn column, ColumnInfoCollection cols)
		{
			System.IComparable baseName = column.GetColumnName();
			object columnAlias = column.GetAlias();
			// A null collection or no match by name and alias gives a bare ColumnInfo built from
			// the column's own name and alias, rather than an error.
			if ((cols != null) && (cols.HasColumn((string)baseName, (string)columnAlias)))
			{
				column.SetMetadata(CreateColumnMeta(baseName as string, (string)columnAlias, cols));
			}
			else
			{
				column.SetMetadata(new EvdeFen.Sql.SqlColumnMeta(new EvdeFen.Sql.ColumnInfo((string)baseName, column.GetAlias())));
			}
		}

		private EvdeFen.Sql.SqlColumnMeta CreateColumnMeta(string baseName, string columnAlias, ColumnInfoCollection cols)
		{
			// Called only after HasColumn succeeded for the same name and alias. OriginalName
			// takes the matched column's alias.
			object baseCol = cols.FindColumn(baseName, columnAlias);
			object meta = new EvdeFen.Sql.SqlColumnMeta(baseCol as EvdeFen.Sql.ColumnInfo);
			((EvdeFen.Sql.SqlColumnMeta)meta).OriginalName = ((EvdeFen.Sql.ColumnInfo)baseCol).GetColumnAlias();
			return (EvdeFen.Sql.SqlColumnMeta)meta;
		}
		#endregion
	}
}
