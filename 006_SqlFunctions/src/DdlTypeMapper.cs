using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Rewrites a statement for a data source: the catalog and schema qualifiers the source has no
    /// use for are dropped from its tables, and the data types of CREATE TABLE columns are turned
    /// into the source's own (BuildTypeDefinition, which each source's mapper overrides).
    /// </summary>
    internal class DdlTypeMapper : SqlModifier
    {
        private bool supportsCatalogs;
        private bool supportsSchemas;

        public DdlTypeMapper(bool supportsCatalogs, bool supportsSchemas)
        {
            this.supportsCatalogs = supportsCatalogs;
            this.supportsSchemas = supportsSchemas;
        }

        protected override SqlColumn Visit(SqlColumn column)
        {
            if (column is SqlWildcardColumn)
            {
                return new SqlWildcardColumn(this.ApplyScope(((SqlGeneralColumn)column).GetTable()));
            }
            if (column is SqlGeneralColumn)
            {
                SqlGeneralColumn general = (SqlGeneralColumn)column;
                if (general.HasAlias())
                {
                    return new SqlGeneralColumn(this.ApplyScope(general.GetTable()), general.GetColumnName(), general.GetAlias(), general.GetValueExpr());
                }
                return new SqlGeneralColumn(this.ApplyScope(general.GetTable()), general.GetColumnName(), general.GetValueExpr());
            }
            return base.Visit(column);
        }

        protected override SqlTable Visit(SqlTable table)
        {
            return base.Visit(this.ApplyScope(table));
        }

        /// <summary>
        /// A column without a data type keeps its size and scale as they are.
        /// </summary>
        protected override SqlColumnDefinition Visit(SqlColumnDefinition definition)
        {
            if (!Utilities.IsNullOrEmpty(definition.DataType))
            {
                string[] type = this.BuildTypeDefinition(definition.DataType, definition.ColumnSize, definition.Scale, definition.IsKey);
                definition.DataType = type[0];
                definition.ColumnSize = type[1];
                definition.Scale = type[2];
            }
            return base.Visit(definition);
        }

        /// <summary>
        /// Returns {type, length, scale}; the base keeps them as given.
        /// </summary>
        protected virtual string[] BuildTypeDefinition(string typeName, string length, string scale, bool keepLength)
        {
            return new string[] { typeName, length, scale };
        }

        private SqlTable ApplyScope(SqlTable table)
        {
            if (table == null)
            {
                return null;
            }
            string catalog = this.supportsCatalogs ? table.GetCatalog() : null;
            string schema = this.supportsSchemas ? table.GetSchema() : null;
            if (string.Equals(catalog, table.GetCatalog()) && string.Equals(schema, table.GetSchema()))
            {
                return table;
            }
            return new SqlTable(catalog, schema, table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction());
        }
    }
}
