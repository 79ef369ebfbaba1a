using MelmeTro;
using EvdeFen.Sql;

namespace Asn1Codec
{
	/// <summary>
	/// Answers a select from the one-row DUAL table (IncludeDualTable): its one column DUMMY holds "X".
	/// </summary>
	internal class DualTableStatement : BaseDataStatement
	{
		/// <summary>
		/// The DUMMY column list, built once and shared by every DUAL statement.
		/// </summary>
		private static TypedList<ColumnInfo> dualColumns;

		protected internal static object DualColumnsLock = new object();

		protected internal SqlTable SourceTable;

		private FormulaRegistry formulas;

		/// <summary>
		/// Builds the table's column metadata, expands "*" against it and resolves the select's
		/// columns.
		/// </summary>
		protected internal override void PrepareParser()
		{
			base.PrepareParser();
			SourceTable = GetTable2();
			ColumnMap = BuildTableColumns("", "", SourceTable.GetName(), null);
			formulas = new FormulaRegistry(ConnectionContext);
			formulas.ResolveParser(Parser, ColumnMap);
			if (!StringUtil.IsNullOrEmpty(SourceTable.GetName()) && Parser.GetSelect() != null)
			{
				ReplaceParser(AsteriskExpander.RewriteParser(Parser, this));
			}
			Parser.GetSelect().Accept(new ColumnMetadataResolver(ConnectionContext, (FormulaLookup)formulas, SourceTable.GetCatalog(), SourceTable.GetSchema(), SourceTable.GetName(), ColumnMap));
		}

		protected internal override IResultSet CreateResultSet()
		{
			TypedList<MIRORELItem> rows = new TypedList<MIRORELItem>();
			MIRORELItem row = RowFactory.CreateRow();
			row.SetAttr("DUMMY", "X");
			rows.Add(row);
			return new PagedResultSet(rows, Parser.GetSelect(), ConnectionContext, this);
		}

		/// <summary>
		/// The columns of the named table, keyed by its lower-cased name; only DUAL has columns here.
		/// </summary>
		protected internal virtual TypedHashtable<string, ColumnInfoCollection> BuildTableColumns(string catalog, string schema, string table, TypedList<SqlColumn> columns)
		{
			TypedHashtable<string, ColumnInfoCollection> tables = new TypedHashtable<string, ColumnInfoCollection>();
			if (StringUtil.EqualsIgnoreCase(table, "DUAL"))
			{
				tables.Put(table.ToLower(), CreateDualColumns(catalog, schema, table.ToLower()));
			}
			return tables;
		}

		private ColumnInfoCollection CreateDualColumns(string catalog, string schema, string table)
		{
			lock (DualColumnsLock)
			{
				if (dualColumns == null)
				{
					dualColumns = new TypedList<ColumnInfo>();
					dualColumns.Add(SqlMetadataHelper.CreateColumnInfoFull(catalog, schema, table, "DUMMY", "255", 0, "string", false, true, null, "", "", "", false, null, false));
				}
				return new ColumnInfoCollection(dualColumns.ToArray());
			}
		}
	}
}
