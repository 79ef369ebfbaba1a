/*
 * Flags columns and functions that appear in SQL condition nodes as pseudo columns by writing an
 * IsPseudoColumn = "true" entry into their column metadata. The constructor loads configured
 * pseudo-column and pseudo-function name lists and keeps any schema columns in a
 * ColumnInfoCollection. Visit checks the operands of each SqlCriteria node against these sources
 * and marks matches, then traversal continues through base.Visit.
 */
namespace Asn1Codec {
    using EvdeFen.Sql;
    using MelmeTro;

    internal sealed class PseudoColumnModifier : SqlModifier {
        
        private string[] pseudoColumns;

        private RollingFileStream.FileState state = new RollingFileStream.FileState();

        public PseudoColumnModifier(ColumnInfo[] schemaColumns)
                : base() {
            this.pseudoColumns = ConfigReader.i.GetConfigAsStringArray(DbOptions.PseudoColumns, null);
            f = ConfigReader.i.GetConfigAsStringArray(DbOptions.PseudoFunctions, null);
            // A null or empty schema leaves Payload null, so IsPseudoColumn then consults only the
            // configured name list.
            if (((schemaColumns != null) 
                        && (schemaColumns.Length > 0))) {
                this.state.Payload = new ColumnInfoCollection(schemaColumns);
            }
            else {
                this.state.Payload = null;
            }
        }
        
        /// <summary>
        /// Only SqlCriteria nodes are examined. A general column on either side is tested as a
        /// pseudo column, and a formula column on the left is tested as a pseudo function. Every
        /// node, matched or not, still goes to base.Visit.
        /// </summary>
        protected override SqlConditionNode Visit(SqlConditionNode condition) {
            if ((condition is SqlCriteria)) {
                object c = ((SqlCriteria)(condition));
                if ((((SqlCriteria)c).GetLeft() is SqlGeneralColumn)) {
                    MarkPseudoColumn(((SqlGeneralColumn)(((SqlCriteria)c).GetLeft())));
                }
                else {
                    if ((((SqlCriteria)c).GetLeft() is SqlFormulaColumn)) {
                        MarkPseudoFunction(((SqlFormulaColumn)(((SqlCriteria)c).GetLeft())));
                    }
                }
                if ((((SqlCriteria)c).GetRight() is SqlGeneralColumn)) {
                    MarkPseudoColumn(((SqlGeneralColumn)(((SqlCriteria)c).GetRight())));
                }
            }
            return base.Visit(condition);
        }
        
        private void MarkPseudoFunction(SqlFormulaColumn columnMeta) {
            if (IsPseudoFunction(columnMeta.GetColumnName())) {
                SqlColumnMeta c = columnMeta.GetMetadata();
                if ((c == null)) {
                    // A column without metadata gets new metadata built from its name and alias,
                    // attached so the flag below can be stored.
                    c = new SqlColumnMeta(new ColumnInfo(columnMeta.GetColumnName(), columnMeta.GetAlias(), -99, 0));
                    columnMeta.SetMetadata(c);
                }
                ColumnInfo info = c.GetInfo();
                // Existing extra info is kept only when it is an ObjectHashtable; otherwise a
                // fresh table is started, so the result then holds just the flag.
                ObjectHashtable extraInfo = ((object)(info.GetExtraInfo())) as ObjectHashtable;
                if ((extraInfo == null)) {
                    extraInfo = new ObjectHashtable();
                }
                extraInfo.Put("IsPseudoColumn", "true");
                // The metadata receives a new ColumnInfo built from the previous info and the
                // updated extra-info table.
                c.SetInfo(new ColumnInfo(info, extraInfo));
            }
        }
        
        /// <summary>
        /// Same steps as MarkPseudoFunction, but the name is tested with IsPseudoColumn, which also
        /// consults the schema.
        /// </summary>
        private void MarkPseudoColumn(SqlGeneralColumn columnMeta) {
            if (this.IsPseudoColumn(columnMeta.GetColumnName())) {
                SqlColumnMeta c = columnMeta.GetMetadata();
                if ((c == null)) {
                    c = new SqlColumnMeta(new ColumnInfo(columnMeta.GetColumnName(), columnMeta.GetAlias(), -99, 0));
                    columnMeta.SetMetadata(c);
                }
                ColumnInfo info = c.GetInfo();
                ObjectHashtable extraInfo = ((object)(info.GetExtraInfo())) as ObjectHashtable;
                if ((extraInfo == null)) {
                    extraInfo = new ObjectHashtable();
                }
                extraInfo.Put("IsPseudoColumn", "true");
                c.SetInfo(new ColumnInfo(info, extraInfo));
            }
        }
        
        /// <summary>
        /// Configured names are tried first with StringUtil.ru, and the schema collection is
        /// consulted only when none of them matches.
        /// </summary>
        private bool IsPseudoColumn(string name) {
            if ((this.pseudoColumns != null)) {
                foreach (string config in this.pseudoColumns) {
                    if (StringUtil.ru(config, name)) {
                        return true;
                    }
                }
            }
            if ((this.state.Payload != null)) {
                // A MIRORELException raised while reading the schema is swallowed, so that column
                // is reported as not pseudo.
                try {
                    if (this.state.Payload.Q(name)) {
                        if (StringUtil.rg(this.state.Payload.GetKeyName(name, "IsPseudoColumn"), false)) {
                            return true;
                        }
                    }
                }
                catch (MIRORELException ) {
                }
            }
            return false;
        }
        
        /// <summary>
        /// Only the configured function list is checked; when there is no list, no name counts as a
        /// pseudo function.
        /// </summary>
        private bool IsPseudoFunction(string name) {
            if ((f != null)) {
                foreach (string config in f) {
                    if (StringUtil.ru(config, name)) {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
